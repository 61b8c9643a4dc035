/*
 * Defines the shapes that link business operations to chat threads. They cover an operation
 * summary with its files, notification policies and their save form, the catalog of notifiable
 * transactions and its save form, note summaries, a document link, an access check, a balance
 * snapshot request, the people involved, and pending items with action buttons and their action
 * request. Most strings default to "" and lists to empty lists, so new instances start without
 * nulls. The exceptions are ChatPendienteBotonDto, ChatPendienteDto and ChatPendienteAccionDto,
 * whose strings have no initializer, and Creador. Read shapes carry catalog and audit fields that
 * the matching save shapes leave out.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Carries one file reference in StorageFileId, NombreArchivo and ContentType, next to a
    /// separate Archivos list of ChatOperacionArchivoDto entries.
    /// </summary>
    public sealed class ChatOperacionDto
    {
        public int Codempresa { get; set; }
        public string ThreadId { get; set; } = "";
        public string Tipo { get; set; } = "";
        public string OrigenId { get; set; } = "";
        public string NumeroVisible { get; set; } = "";
        public string Titulo { get; set; } = "";
        public string Estado { get; set; } = "";
        /// <summary>
        /// Monto and Fecha are nullable, so an operation can carry neither amount nor date.
        /// </summary>
        public decimal? Monto { get; set; }
        public DateTime? Fecha { get; set; }
        public bool AccesoTemporal { get; set; }
        /// <summary>
        /// Nullable expiry that sits beside the AccesoTemporal flag.
        /// </summary>
        public DateTime? AccesoExpira { get; set; }
        public bool PuedeDescargar { get; set; }

        public string StorageFileId { get; set; } = "";
        public string NombreArchivo { get; set; } = "";
        public string ContentType { get; set; } = "";

        public List<ChatOperacionArchivoDto> Archivos { get; set; } =
            new List<ChatOperacionArchivoDto>();
    }

    /// <summary>
    /// Tamano is a long, so file sizes above the int range fit; Sha256 is a string that defaults to
    /// "".
    /// </summary>
    public sealed class ChatOperacionArchivoDto
    {
        public string FileId { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string ContentType { get; set; } = "";
        public long Tamano { get; set; }
        public string Sha256 { get; set; } = "";
    }

    /// <summary>
    /// Policy read shape. When not set, TipoEvento is "CREADO", Categoria "GENERAL",
    /// EstadoImplementacion "PLANIFICADA", SalaDestino "general", Silenciosa true and
    /// SeveridadMinima 1, while Activa and every bool without an initializer stay false.
    /// </summary>
    public sealed class ChatNotificacionPoliticaDto
    {
        public int Codempresa { get; set; }
        public string TipoOperacion { get; set; } = "";
        public string TipoEvento { get; set; } = "CREADO";
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Categoria { get; set; } = "GENERAL";
        public string EstadoImplementacion { get; set; } = "PLANIFICADA";
        public string SalaDestino { get; set; } = "general";
        public bool Activa { get; set; }
        public bool MostrarMonto { get; set; }
        public bool AdjuntarComprobante { get; set; }
        public bool MencionarResponsables { get; set; }
        public bool Silenciosa { get; set; } = true;
        /// <summary>
        /// A byte, so any value from 0 to 255 fits and a negative severity cannot be stored.
        /// </summary>
        public byte SeveridadMinima { get; set; } = 1;
        /// <summary>
        /// Here the mention roles are a single string; the save shape sends them as a
        /// List&lt;string&gt;.
        /// </summary>
        public string RolesMencion { get; set; } = "";
        public string ModificadoPor { get; set; } = "";
        public DateTime? FechaModificacion { get; set; }
        public int? CodFormulario { get; set; }
        public bool ActivaCatalogo { get; set; }
        public bool SoportadaCodigo { get; set; }
        public bool PuedeActivar { get; set; }
        public bool PermiteMonto { get; set; }
        public bool PermiteComprobante { get; set; }
        public bool PermiteMenciones { get; set; }
    }

    /// <summary>
    /// Save shape for a policy. It keeps only the editable settings and drops Nombre, Descripcion,
    /// the catalog flags, the Permite flags and the modification audit.
    /// </summary>
    public sealed class ChatNotificacionPoliticaGuardarDto
    {
        public int Codempresa { get; set; }
        public string TipoOperacion { get; set; } = "";
        public string TipoEvento { get; set; } = "CREADO";
        public string SalaDestino { get; set; } = "general";
        public bool Activa { get; set; }
        public bool MostrarMonto { get; set; }
        public bool AdjuntarComprobante { get; set; }
        public bool MencionarResponsables { get; set; }
        public byte SeveridadMinima { get; set; } = 1;
        /// <summary>
        /// Starts as an empty list, so saving with no roles sends an empty list and not null.
        /// </summary>
        public List<string> RolesMencion { get; set; } = new List<string>();
    }

    /// <summary>
    /// Catalog entry read shape. Its defaults differ from the policy: SalaPredeterminada is
    /// "operaciones", not "general", PermiteMenciones starts true while PermiteMonto and
    /// PermiteComprobante start false, and Orden starts at 100.
    /// </summary>
    public sealed class ChatTransaccionNotificableDto
    {
        public string TipoOperacion { get; set; } = "";
        public string TipoEvento { get; set; } = "";
        public int? CodFormulario { get; set; }
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Categoria { get; set; } = "GENERAL";
        public string EstadoImplementacion { get; set; } = "PLANIFICADA";
        public bool ActivaPorDefecto { get; set; }
        public string SalaPredeterminada { get; set; } = "operaciones";
        public bool Silenciosa { get; set; } = true;
        public byte SeveridadPredeterminada { get; set; } = 1;
        public bool PermiteMonto { get; set; }
        public bool PermiteComprobante { get; set; }
        public bool PermiteMenciones { get; set; } = true;
        public bool ActivaCatalogo { get; set; }
        public bool SoportadaCodigo { get; set; }
        /// <summary>
        /// A short, so values run from -32768 to 32767.
        /// </summary>
        public short Orden { get; set; } = 100;
        public string ModificadoPor { get; set; } = "";
        public DateTime? FechaModificacion { get; set; }
    }

    /// <summary>
    /// Save shape for a catalog entry. It adds Codempresa and omits SoportadaCodigo, ModificadoPor
    /// and FechaModificacion from the read shape.
    /// </summary>
    public sealed class ChatTransaccionNotificableGuardarDto
    {
        public int Codempresa { get; set; }
        public string TipoOperacion { get; set; } = "";
        public string TipoEvento { get; set; } = "";
        public int? CodFormulario { get; set; }
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Categoria { get; set; } = "GENERAL";
        public string EstadoImplementacion { get; set; } = "PLANIFICADA";
        public bool ActivaPorDefecto { get; set; }
        public string SalaPredeterminada { get; set; } = "operaciones";
        public bool Silenciosa { get; set; } = true;
        public byte SeveridadPredeterminada { get; set; } = 1;
        public bool PermiteMonto { get; set; }
        public bool PermiteComprobante { get; set; }
        public bool PermiteMenciones { get; set; } = true;
        public bool ActivaCatalogo { get; set; }
        public short Orden { get; set; } = 100;
    }

    /// <summary>
    /// Notes summary for one ThreadId. UltimaFechaUtc is nullable, so a thread with no notes can
    /// report a null date.
    /// </summary>
    public sealed class ChatOperacionNotasResumenDto
    {
        public string ThreadId { get; set; } = "";
        public int TotalNotas { get; set; }
        public DateTime? UltimaFechaUtc { get; set; }
        public string UltimoMensajeId { get; set; } = "";
    }

    /// <summary>
    /// Document link that starts as not available, with Modo "NINGUNO", Clave "" and zero TipoOp,
    /// IdDoc and Formulario.
    /// </summary>
    public sealed class ChatOperacionDocumentoDto
    {
        public bool Disponible { get; set; }
        public string Modo { get; set; } = "NINGUNO";
        public string Clave { get; set; } = "";
        public int TipoOp { get; set; }
        public int IdDoc { get; set; }
        public string Documento { get; set; } = "";
        public bool PuedeAbrirForm { get; set; }
        public int Formulario { get; set; }
    }

    /// <summary>
    /// Access result that starts as not permitted, with Motivo "" and no expiry.
    /// </summary>
    public sealed class ChatOperacionAccesoDto
    {
        public bool Permitido { get; set; }
        public bool AccesoTemporal { get; set; }
        public DateTime? Expira { get; set; }
        public string Motivo { get; set; } = "";
    }

    /// <summary>
    /// Snapshot request whose Estado defaults to "GENERADO"; Monto and FechaCorte are nullable.
    /// </summary>
    public sealed class ChatBalanceSnapshotCrearDto
    {
        public int Codempresa { get; set; }
        public string StorageFileId { get; set; } = "";
        public string NumeroVisible { get; set; } = "";
        public string Titulo { get; set; } = "";
        public string Estado { get; set; } = "GENERADO";
        public decimal? Monto { get; set; }
        public DateTime? FechaCorte { get; set; }
    }

    /// <summary>
    /// Creador has no initializer and stays null until set. Modificadores and UsuariosChat start as
    /// empty lists.
    /// </summary>
    public sealed class ChatOperacionInvolucradosDto
    {
        public ChatOperacionInvolucradoDto Creador { get; set; }
        public List<ChatOperacionInvolucradoDto> Modificadores { get; set; }
            = new List<ChatOperacionInvolucradoDto>();
        public List<string> UsuariosChat { get; set; } = new List<string>();
    }

    public sealed class ChatOperacionInvolucradoDto
    {
        public string Usuario { get; set; } = "";
        public string Nombre { get; set; } = "";
        public DateTime? Fecha { get; set; }
        public string Fuente { get; set; } = "";
    }

    /// <summary>
    /// Button data has no defaults, so Accion, Etiqueta and Opcion are null until assigned.
    /// </summary>
    public sealed class ChatPendienteBotonDto
    {
        public string Accion { get; set; }
        public string Etiqueta { get; set; }
        public string Opcion { get; set; }
    }

    /// <summary>
    /// Pending item keyed by a Guid PendienteId and a CodEmpresa. CreacionUtc is required, while
    /// VencimientoUtc and RealizadoUtc are nullable. Botones starts as an empty list.
    /// </summary>
    public sealed class ChatPendienteDto
    {
        public int CodEmpresa { get; set; }
        public Guid PendienteId { get; set; }
        public string Tipo { get; set; }
        public string OrigenId { get; set; }
        public string Empresa { get; set; }
        public string Titulo { get; set; }
        public string Detalle { get; set; }
        public string Sala { get; set; }
        public string Estado { get; set; }
        public string Destinatario { get; set; }
        public DateTime CreacionUtc { get; set; }
        public DateTime? VencimientoUtc { get; set; }
        public bool Vencido { get; set; }
        public bool Obligatorio { get; set; }
        public bool Sonar { get; set; }
        public string AvisoId { get; set; }
        public bool ConFormulario { get; set; }
        public List<ChatPendienteBotonDto> Botones { get; set; } = new List<ChatPendienteBotonDto>();
        public string RealizadoPor { get; set; }
        public DateTime? RealizadoUtc { get; set; }
        public string MensajeId { get; set; }
    }

    /// <summary>
    /// Action request on a pending item. Unlike the centro de costos write shapes, its
    /// IdempotencyKey has no initializer and is null when unset.
    /// </summary>
    public sealed class ChatPendienteAccionDto
    {
        public int CodEmpresa { get; set; }
        public Guid PendienteId { get; set; }
        public string Accion { get; set; }
        public string Opcion { get; set; }
        public string Motivo { get; set; }
        public string IdempotencyKey { get; set; }
    }
}
