using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Una marcación normalizada de un reloj, producida por el agente de
    /// sincronización costado tienda a partir de los registros AttLog/iclock.
    /// El agente hace el push de datos crudos; el cálculo del periodo queda
    /// en backend. HashDedupe es la clave anti-duplicados estable que
    /// re-validará el backend antes de insertar.
    /// </summary>
    public class RhMarcacionImportItemDto
    {
        public string PinEnReloj { get; set; }

        // Mantiene la hora recibida como venga en RawLine (tal cual del reloj).
        public DateTime FechaHora { get; set; }

        // Campos opcionales del formato ZKTeco; el backend acepta nulos si el
        // agente no pudo normalizarlos.
        public int? VerifyType { get; set; }
        public int? StatusCode { get; set; }
        public int? WorkCode { get; set; }
        public string RawLine { get; set; }
        public string HashDedupe { get; set; }

        public int DispositivoId { get; set; }
        public int TiendaId { get; set; }
        public string SerialNumber { get; set; }

        // La costura de tienda llena explícitamente la empresa de NÓMINA y la
        // hora ya normalizada a GMT-5 Ecuador. Si no se envían, se usa el
        // codempresa del contexto y FechaHora.
        public int? codempresaDispositivo { get; set; }
        public DateTime? HoraEcuador { get; set; }

        // Hora de trabajo (GMT-5 Ecuador) sobre la que aplica nómina/RH; si no
        // llega HoraEcuador se usa FechaHora.
        public DateTime HoraNomina => HoraEcuador ?? FechaHora;
    }

    /// <summary>
    /// Lote importado por el agente de tienda. El backend devuelve contadores
    /// de lo recibido/insertado/deduplicado/omitido.
    /// </summary>
    public class RhMarcacionImportInputDto
    {
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public System.Collections.Generic.List<RhMarcacionImportItemDto> Items { get; set; }
    }

    public class RhMarcacionImportResultDto
    {
        public int recibidas { get; set; }
        public int insertadas { get; set; }
        public int duplicadas { get; set; }
        public int omitidas { get; set; }
    }

    /// <summary>
    /// Fila calculada del periodo de marcaciones (preview). Ligera a propósito:
    /// no incluye `RawLine` ni detalle por dispositivo.
    /// </summary>
    public class RhMarcacionPreviewItemDto
    {
        public string codempleado { get; set; }
        public string empleado { get; set; }
        public string PinEnReloj { get; set; }
        public DateTime fecha { get; set; }
        public DateTime? entrada { get; set; }
        public DateTime? salida { get; set; }
        public int nMarc { get; set; }
        public bool mapeado { get; set; }
        public string anomalia { get; set; }
    }

    /// <summary>
    /// Envelope RECEP del motor de origen centralizado de marcaciones.
    /// </summary>
    public class RhMarcacionOrigenImportInputDto
    {
        public int codempresaImporta { get; set; }
        public System.Collections.Generic.List<RhMarcacionImportItemDto> Items { get; set; }
        public bool promoverAutomatico { get; set; } = true;
    }

    public class RhMarcacionOrigenPromocionDto
    {
        public int codempresaDestino { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int promovidas { get; set; }
        public int duplicadas { get; set; }
        public int bloqueadas { get; set; }
        public string estado { get; set; }
        public string mensaje { get; set; }
    }

    public class RhMarcacionOrigenRetencionDto
    {
        public int sinVincular { get; set; }
        public int ambiguas { get; set; }
        public int empleadoInactivo { get; set; }
        public int sinDispositivo { get; set; }
        public int dispositivoDesconocido { get; set; }
        public int periodoFueraDeVentana { get; set; }
        public int periodoCalculado { get; set; }
        public int pendientesAsignacion { get; set; }
    }

    public class RhMarcacionOrigenImportResultDto
    {
        public int recibidas { get; set; }
        public int nuevas { get; set; }
        public int duplicadas { get; set; }
        public int omitidas { get; set; }
        public int reprocesadas { get; set; }
        public string advertencia { get; set; }
        public System.Collections.Generic.List<RhMarcacionOrigenPromocionDto> promociones
        { get; set; } = new System.Collections.Generic.List<RhMarcacionOrigenPromocionDto>();
        public RhMarcacionOrigenRetencionDto retenidas { get; set; } = new RhMarcacionOrigenRetencionDto();
    }

    public class RhMarcacionOrigenResumenDto
    {
        public int recibidas { get; set; }
        public int asignadasActual { get; set; }
        public int enrutadasOtras { get; set; }
        public int sinVinculo { get; set; }
        public int ambiguas { get; set; }
        public int sinDispositivo { get; set; }
        public int dispDesconocido { get; set; }
        public int empleadoInactivo { get; set; }
        public int estadoInvalido { get; set; }
        public int promovibles { get; set; }
        public int yaPromovidas { get; set; }
    }

    public class RhMarcacionOrigenDetalleDto
    {
        public long id { get; set; }
        public int empresaReloj { get; set; }
        public int? dispositivo { get; set; }
        public string serial { get; set; }
        public string pin { get; set; }
        public DateTime fechaHora { get; set; }
        public int empresaImporta { get; set; }
        public int? empresaDestino { get; set; }
        public string empleado { get; set; }
        public string nombreEmpleado { get; set; }
        public string estado { get; set; }
        public string mensaje { get; set; }
        public int promovida { get; set; }
    }

    public class RhMarcacionOrigenPreviewDto
    {
        public RhMarcacionOrigenResumenDto resumen { get; set; } = new RhMarcacionOrigenResumenDto();
        public System.Collections.Generic.List<RhMarcacionOrigenDetalleDto> detalle
        { get; set; } = new System.Collections.Generic.List<RhMarcacionOrigenDetalleDto>();
    }

    public class RhPinConflictoDto
    {
        public string tipo { get; set; }
        public string valor { get; set; }
        public int empresas { get; set; }
        public int empleados { get; set; }
        public string detalle { get; set; }
        public int marcasRetenidas { get; set; }
    }
}
