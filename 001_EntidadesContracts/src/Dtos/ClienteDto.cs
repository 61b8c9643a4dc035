using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ClienteDto
    {
        /// <summary>
        /// Indica si el cliente es un remitente (arrastrado desde guía de remisión).
        /// En este caso RUC/CI y TpIdCliente son editables según tipoIdentificacionRemitente.
        /// </summary>
        public bool esRemitente { get; set; } = false;

        /// <summary>
        /// Indicador que determina si el RUC/CI es de un extranjero o identificación alterna
        /// Al estar en true, deshabilita las validaciones de RUC/CI por parte del sistema y permite la digitación libre
        /// Y además en el caso de ser persona natural el campo nombre es dividido en 1er apellido, 2do apellido y nombres.
        /// </summary>
        public bool identificacionAlterna { get; set; } = false;
        public string tipoIdentificacionRemitente { get; set; }

        // Código - VarChar(10) PK
        public string codcliente { get; set; }

        // nombre - VarChar(250)
        public string nombre { get; set; }

        // razon - VarChar(280) - Nombre Comercial
        public string razon { get; set; }

        // Direccion - VarChar(500)
        public string direccion { get; set; }

        // Direccion2 - VarChar(500)
        public string direccion2 { get; set; }

        // Telefono - VarChar(70)
        public string tlf { get; set; }

        // RUC - VarChar(15)
        public string ruc { get; set; }

        // Auxiliar (Codigo de la cuenta contable) - VarChar(10) FK codCuenta
        public string aux { get; set; }

        // Tipo de Persona - VarChar(1) - Natural o Juridica N, J
        public string tipopersona { get; set; }

        // Es Contribuyente
        public bool contribuyente { get; set; }

        // Es Contribuyente Especial
        public bool contribuyenteespecial { get; set; }

        // Porentaje Resto - float
        public double porcretencion { get; set; }

        // Correo electronico - VarChar(100)
        public string correoelectronico { get; set; }

        // Detalles - VarChar(200)
        public string detalles { get; set; }

        // Codciudad - Int(4) - Ciudad
        public string codciudad { get; set; }

        // Empresa - Int(4) A la que pertenece el registro
        public int codempresa { get; set; }

        // Tabulador de Retencion ISLR - FK  Varchar(10) null
        public string codtabuladorislr { get; set; }
        public string codlista { get; set; }

        // Tabulador de Retencion Impuesto Municipal - FK  Varchar(10) null
        public string codtabuladorimun { get; set; }

        // C:Cédula R:Ruc P:Pasaporte
        public string tpidcliente { get; set; }

        // L - Local E - Exportacion
        public string tipocliente { get; set; }

        // Credito: 1: Vencido, 0: No Vencido - Int
        public int credito { get; set; }

        public string codalmacen { get; set; }

        // Monto
        public double monto { get; set; }

        // Bloqueo para no emitir comprobantes de  ventas
        // Si o No esta bloqueado 0=No 1=Si
        public int bloqueo { get; set; }

        // Borrado logico: si true, el cliente no aparece en listados ni estadisticas
        public bool eliminadoLogico { get; set; }

        // Saldo actual (total CxC) - campo calculado con formula: -1*SUM(haber-debe)
        public double saldo { get; set; }

        public string cat1 { get; set; }
        public string cat2 { get; set; }
        public string codruta { get; set; }

        /// <summary>
        /// CRM AutoMO: subcuenta explícita de ingreso para el arrastre de OT.
        /// Si viene poblada, prevalece sobre el mapeo derivado de <see cref="codruta"/>
        /// en el asistente de contabilización de arrastres.
        /// </summary>
        public string codcuentaIngresoRuta { get; set; }
    }

    public class ClienteCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public double CxC { get; set; }
    }

    public class ClienteConsumidorFinalDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Ruc { get; set; }
    }

    public class ClienteBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class ClienteBuscarDto
    {
        public string codcliente { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string tlf { get; set; }
        public string ruc { get; set; }
        public string aux { get; set; }
        public string tipopersona { get; set; }
        public bool contribuyente { get; set; }
        public bool contribuyenteespecial { get; set; }
        public double porcretencion { get; set; }
        public string descripcioncliente { get; set; }
        public string correoelectronico { get; set; }
        public string detalles { get; set; }
        public string codciudad { get; set; }
        public string codtabuladorislr { get; set; }
        public string codlista { get; set; }
        public string codtabuladorimun { get; set; }
        public string tpIdCliente { get; set; }
        public string tipocliente { get; set; }
        public int credito { get; set; }
        public double monto { get; set; }
    }

    public class ClienteGridDevDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Direccion { get; set; }
        public string Telefono { get; set; }
        public string RucCi { get; set; }
        public string Correo { get; set; }
        public decimal monto { get; set; }
        public string Categoria { get; set; }
    }

    public class ClienteCorreoDto
    {
        public int Registro { get; set; }
        public string Destinatario { get; set; }
        public string Correo { get; set; }
    }

    public class ClienteAutomoDto
    {
        public string codproveedor { get; set; }
        public string codvendedor { get; set; }
        public string entidadFinanciera { get; set; }
        public string referidopor { get; set; }
        public string comentario { get; set; }
        public decimal monto { get; set; }
        public string norden { get; set; }
        public DateTime fecemis { get; set; }
        public string score { get; set; }
        public int Verificado { get; set; }
        public int Contactado { get; set; }
        public int Recopilando { get; set; }
        public int Excepcion { get; set; }
        public int Rechazado { get; set; }
        public int Enviado { get; set; }
        public int Desistido { get; set; }
        public int Aprovado { get; set; }
        public int Desembolsado { get; set; }
        public int Pagado { get; set; }
    }

    public class ClienteFacturaDto
    {
        public string Ruc { get; set; }
        public string Nombre { get; set; }
    }

    public class ClienteAutomoFechasDto
    {
        public string norden { get; set; }
        public DateTime? FVerificado { get; set; }
        public DateTime? FContactado { get; set; }
        public DateTime? FRecopilando { get; set; }
        public DateTime? FExcepcion { get; set; }
        public DateTime? FRechazado { get; set; }
        public DateTime? FEnviado { get; set; }
        public DateTime? FDesistido { get; set; }
        public DateTime? FAprovado { get; set; }
        public DateTime? FDesembolsado { get; set; }
        public DateTime? FFactura { get; set; }
        public DateTime? FPagado { get; set; }
    }

    public class ClienteFiltroColumnaDto
    {
        public string Campo { get; set; } = "";
        public string Valor { get; set; } = "";
    }

    public class ClientePaginadoFiltroDto
    {
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "Nombre";
        public string OrdenDireccion { get; set; } = "ASC";
        public string FiltroGlobal { get; set; }
        public List<ClienteFiltroColumnaDto> Filtros { get; set; } = new List<ClienteFiltroColumnaDto>();
    }

    public class ClientePaginadoInputDto
    {
        public int Codempresa { get; set; }
        public ClientePaginadoFiltroDto Filtro { get; set; } = new ClientePaginadoFiltroDto();
    }

    public class ClientePaginadoResultDto
    {
        public List<ClienteGridDevDto> Datos { get; set; } = new List<ClienteGridDevDto>();
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int PaginaActual { get; set; }
        public int TamanoPagina { get; set; }
    }

    public class ClienteVersionDto
    {
        public string VersionRelease { get; set; }
        public string FileVersion { get; set; }

        // Huella del ejecutable del cliente (SHA-256 en Base64).
        public string ExeSha256 { get; set; }
        // Nombre del ejecutable en ejecución y equipo NetBIOS: identifican la sesión (sin IP).
        public string NombreExe { get; set; }
        public string Equipo { get; set; }

        // Estado del Updater.
        public string VersionUpdater { get; set; }
        public string CanalUpdater { get; set; }
        public string IdEquipo { get; set; }

        /// <summary>
        /// Señal explícita de capacidad: true si Updater.exe está en disco.
        /// </summary>
        public bool UpdaterPresente { get; set; }
    }

    /// <summary>
    /// Codigo del aviso de actualizacion que el servidor empuja al cliente sin que este lo pida.
    /// Distingue <c>DESACTUALIZADA</c> (release normal: "hay una version mas nueva", se omite con
    /// "No Deseo Actualizar") de <c>INCOMPATIBLE</c> (sin ella no se puede operar y no
    /// admite saltar).
    /// </summary>
    public static class CodigoAvisoActualizacion
    {
        public const string Desactualizada = "DESACTUALIZADA";
        public const string Incompatible = "INCOMPATIBLE";

        public static bool EsValido(string codigo) =>
            string.Equals(codigo, Desactualizada, StringComparison.Ordinal) ||
            string.Equals(codigo, Incompatible, StringComparison.Ordinal);
    }

    /// <summary>
    /// Contrato del aviso de actualizacion empujado al cliente.
    /// </summary>
    public class ActualizacionRequeridaPayload
    {
        /// <summary>Correlacion del evento: server <-> cliente y auditoria.</summary>
        public string EventoId { get; set; }

        /// <summary>
        /// Codigo del aviso: <see cref="CodigoAvisoActualizacion.Desactualizada"/> o
        /// <see cref="CodigoAvisoActualizacion.Incompatible"/>.
        /// </summary>
        public string Codigo { get; set; }

        public string VersionRequerida { get; set; }

        public DateTime? FechaLimiteUtc { get; set; }

        public DateTime? Fecha { get; set; }
    }

    public class VersionAvisoEstadoDto
    {
        public string EventoId { get; set; }

        /// <summary>
        /// Estado: <c>PENDIENTE</c>/<c>MOSTRADO</c> los escribe el servidor al empujar;
        /// <c>ABIERTO</c>/<c>ACEPTADO</c>/<c>DIFERIDO</c>/<c>ACTUALIZANDO</c> los reporta el cliente.
        /// </summary>
        public string Estado { get; set; }
    }

    /// <summary>
    /// Vista de las sesiones para el panel de versiones de clientes.
    /// </summary>
    public class VersionClienteSesionDto
    {
        public Guid SesionId { get; set; }
        public string BaseAlias { get; set; }
        public int Codempresa { get; set; }
        public string Usuario { get; set; }
        public string Equipo { get; set; }
        public string IdEquipo { get; set; }
        public string NombreExe { get; set; }
        public string VersionRelease { get; set; }
        public string FileVersion { get; set; }
        public string VersionUpdater { get; set; }
        public string CanalUpdater { get; set; }
        public bool UpdaterPresente { get; set; }
        public DateTime PrimerVistoUtc { get; set; }
        public DateTime UltimoVistoUtc { get; set; }
        /// <summary>CONECTADO o RECIENTE.</summary>
        public string Estado { get; set; }
        public string VersionFeed { get; set; }
        public string VersionMinima { get; set; }
        /// <summary>
        /// Resultado del ultimo AvisarVersion para esta sesion. Null mientras la sesion no tenga avisos.
        /// </summary>
        public string UltimoAvisoEstado { get; set; }
        public DateTime? UltimoAvisoUtc { get; set; }
    }

    /// <summary>Panel de versiones de clientes: sesiones paginadas + feed por canal.</summary>
    public class VersionClienteListaDto
    {
        public int Total { get; set; }
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public List<VersionClienteSesionDto> Filas { get; set; } = new List<VersionClienteSesionDto>();
        public Dictionary<string, string> VersionFeedPorCanal { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>Distribucion del parque y version actual del feed por canal.</summary>
    public class VersionClienteResumenDto
    {
        public Dictionary<string, int> PorEstado { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> PorVersion { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, string> VersionFeedPorCanal { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> VersionMinimaPorCanal { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Avisar imperativo desde el panel, a un alias completo o a una sola sesión.
    /// </summary>
    public class AvisarVersionRequestDto
    {
        /// <summary>ALIAS o UNO (solo la sesion indicada).</summary>
        public string Destino { get; set; }
        /// <summary>Requerido con Destino=UNO.</summary>
        public Guid? SesionId { get; set; }
        /// <summary>Requerido con Destino=ALIAS.</summary>
        public string Alias { get; set; }
        /// <summary>Rama dentro del alias.</summary>
        public int? Codempresa { get; set; }
        /// <summary>Código del aviso que se envía: DESACTUALIZADA (sugerido, se puede omitir) o
        /// INCOMPATIBLE (bloqueante, sin omitir).</summary>
        public string Codigo { get; set; }
    }

    /// <summary>
    /// Resultado de AvisarVersion.
    /// </summary>
    public class AvisarVersionResultDto
    {
        public string EventoId { get; set; }
        public int Enviados { get; set; }
        public int Omitidos { get; set; }
        public string Mensaje { get; set; }
    }

    /// <summary>
    /// Cobertura del despliegue: compara cada sesion activa (plazo <see cref="DiasVentana"/>)
    /// contra la version publicada en su canal.
    /// </summary>
    public class VersionClienteCoberturaDto
    {
        public string Canal { get; set; }
        /// <summary>Version release publicada; null si el canal aun no tiene release.</summary>
        public string VersionPublicada { get; set; }
        public DateTime? PublicadaUtc { get; set; }
        public DateTime? DetectadaUtc { get; set; }
        public string ModoAnuncio { get; set; }
        public bool AvisoAutomatico { get; set; }
        public int DiasVentana { get; set; }
        public int TotalEquipos { get; set; }
        public int EquiposAlDia { get; set; }
        public int EquiposAtrasados { get; set; }
        public int EquiposSinDato { get; set; }
        public List<VersionClienteEquipoDto> Equipos { get; set; } = new List<VersionClienteEquipoDto>();
    }

    public class VersionClienteEquipoDto
    {
        public string IdEquipo { get; set; }
        /// <summary>Etiqueta cambiante; no es identificador.</summary>
        public string Equipo { get; set; }
        public string BaseAlias { get; set; }
        public int Codempresa { get; set; }
        public string Usuario { get; set; }
        public string VersionRelease { get; set; }
        public string VersionUpdater { get; set; }
        public bool UpdaterPresente { get; set; }
        /// <summary>CONECTADO | RECIENTE | ATRASADO | SIN_DATO.</summary>
        public string Estado { get; set; }
        public bool AlDia { get; set; }
        public int? HorasAtraso { get; set; }
        public DateTime UltimoVistoUtc { get; set; }
        // Resultado del último AvisarVersion, Null si nunca se le avisó.
        public string UltimoAvisoEstado { get; set; }
        public DateTime? UltimoAvisoUtc { get; set; }
        // Por qué el equipo no puede actualizarse: código y leyenda legible.
        public string MotivoCodigo { get; set; }
        public string Motivo { get; set; }
        /// <summary>Sesiones agrupadas bajo esta fila.</summary>
        public int Sesiones { get; set; }
    }
}
