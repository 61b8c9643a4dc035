using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Modelo que viaja por la API hacia el front (crudo, sin UI).
    /// Refleja la tabla ruta.
    /// </summary>
    public class RutaDto
    {
        public int idruta { get; set; }
        public string codruta { get; set; } = string.Empty;
        public string descripcion { get; set; } = string.Empty;
        public string estado { get; set; } = "A";
        public DateTime? fecha_apertura { get; set; }
        public DateTime? fecha_cierre { get; set; }
        public string correo { get; set; } = string.Empty;
        public int codempresa { get; set; }

        // Conteo de agentes (clientes con cat2 = codruta).
        // No es columna de la tabla; el SELECT lo calcula con subconsulta.
        // El combo de formulario ignora este campo.
        public int agentes { get; set; }
    }

    public class RutaUsoDto
    {
        public string codruta { get; set; } = string.Empty;
        public int Documentos { get; set; }
        public int Agentes { get; set; }
        public int Historial { get; set; }
        public List<RutaUsoTablaDto> Tablas { get; set; } = new List<RutaUsoTablaDto>();
    }

    public class RutaUsoTablaDto
    {
        public string Tabla { get; set; } = string.Empty;
        public int Filas { get; set; }
    }

    // Un agente de una ruta, para la grilla del formulario.
    public class RutaAgenteDto
    {
        public string codcliente { get; set; } = string.Empty;
        public string nombre { get; set; } = string.Empty;
        public string cat1 { get; set; } = string.Empty;
        public string codcuentaIngreso { get; set; } = string.Empty;
        public bool tienePredespachos { get; set; }
    }

    public class RutaAgenteSinRutaDto
    {
        public string codcliente { get; set; } = string.Empty;
        public string nombre { get; set; } = string.Empty;
        public string cat1 { get; set; } = string.Empty;
        public int predespachos { get; set; }
    }

    /// <summary>
    /// Codigo y nombre para el combo. Solo lo usa el endpoint cbo;
    /// el grid usa DynGridX y no pasa por aqui.
    /// </summary>
    public class RutaCboDto
    {
        public string Codigo { get; set; } = string.Empty;
        public string Nombre { get; set; } = string.Empty;
    }

    /// <summary>
    /// Lo que viaja del front al backend al guardar o editar.
    /// Es exactamente la forma de los campos que usa sp_RutaInsertar y
    /// sp_RutaActualizar salvo codempresa, que entra por el header.
    /// </summary>
    public class RutaWriteDto
    {
        public int idruta { get; set; }
        public string codruta { get; set; } = string.Empty;
        public string descripcion { get; set; } = string.Empty;
        public string estado { get; set; } = "A";
        public DateTime? fecha_apertura { get; set; }
        public DateTime? fecha_cierre { get; set; }
        public string correo { get; set; } = string.Empty;
        public int codempresa { get; set; }
        public string usuario { get; set; } = string.Empty;
    }

    // Resultado de guardar. idruta y codruta llegan desde el SQL para que
    // el front no invente el codigo en pantalla.
    public class RutaGuardarResultadoDto
    {
        public bool Ok { get; set; }
        public int idruta { get; set; }
        public string codruta { get; set; } = string.Empty;
        public string Codigo { get; set; } = string.Empty;
        public string Mensaje { get; set; } = string.Empty;
    }

    /// <summary>
    /// Movimiento asignado a una ruta. Si esta anulado viaja igual,
    /// marcado con Anulado.
    /// </summary>
    public class RutaMovimientoDto
    {
        public string Comentario { get; set; } = string.Empty;
        public DateTime? Fecha { get; set; }
        public decimal? Ingresos { get; set; }
        public decimal? Egresos { get; set; }
        public bool Anulado { get; set; }
        public bool Traslado { get; set; }
        public string Documento { get; set; } = string.Empty;
        public int Codmovimiento { get; set; }
        public string Tabla { get; set; } = string.Empty;
        public string Origen { get; set; } = string.Empty;
        public int? Nroorigen { get; set; }
    }

    /// <summary>
    /// Totales del reporte de ruta.
    /// </summary>
    public class RutaTotalesDto
    {
        public decimal TotalIngresos { get; set; }
        public decimal TotalEgresos { get; set; }
        public decimal Total { get; set; }
        public int Filas { get; set; }
        public int Anulados { get; set; }
        public int Traslados { get; set; }
    }

    // El cuerpo del reporte de ruta, que ademas trae los totales.
    public class RutaReporteDto
    {
        public List<RutaMovimientoDto> Filas { get; set; } = new List<RutaMovimientoDto>();
        public RutaTotalesDto Totales { get; set; } = new RutaTotalesDto();
    }

    // Resultado de reasignar los movimientos de una ruta a otra ruta.
    public class RutaReasignacionResultadoDto
    {
        public bool Ok { get; set; }
        public string Resultado { get; set; } = string.Empty;
        public string RutaAnterior { get; set; } = string.Empty;
        public string RutaNueva { get; set; } = string.Empty;
        public int Cabecera { get; set; }
        public int MovimientosCaja { get; set; }
        public int MovimientosBanco { get; set; }
        public int DocumentosOrigen { get; set; }
        public string DetalleOrigen { get; set; } = string.Empty;
        public string Mensaje { get; set; } = string.Empty;
    }

    // Respuesta de la validacion de ruta.
    // La pantalla del solicitante solo debe poder seleccionar rutas vigentes.
    public class RutaVigenciaDto
    {
        public bool Existe { get; set; }
        public bool Vigente { get; set; }
        public string codruta { get; set; } = string.Empty;
        public string descripcion { get; set; } = string.Empty;
        public string Motivo { get; set; } = string.Empty;
    }
}
