/*
 * Plain data contracts for the CRM module. Inputs cover updating leads, changing lead status,
 * updating opportunities, saving pipelines and stages, linking and unlinking documents, and
 * recording a sent quote. Outputs cover an opportunity's documents and a sales report with
 * forecast, funnel and loss reasons. The types hold no logic. Every string property starts as an
 * empty string and every list as an empty list, so a new object has no null strings or collections
 * unless a caller assigns null. Every input type carries CodEmpresa, and the lead and opportunity
 * update inputs also carry VersionEsperada next to the new values.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public sealed class CrmLeadActualizarInputDto
    {
        public int CodEmpresa { get; set; }
        /// <summary>
        /// VersionEsperada is the version number the caller sends with the changes; nothing in this
        /// type compares it to anything, it only travels with the new values.
        /// </summary>
        public int VersionEsperada { get; set; }
        public string Nombre { get; set; } = "";
        public string Empresa { get; set; } = "";
        public string Correo { get; set; } = "";
        public string Telefono { get; set; } = "";
        public string Identificacion { get; set; } = "";
        public string Fuente { get; set; } = "";
        public string Campania { get; set; } = "";
        public string UsuarioResponsable { get; set; } = "";
        /// <summary>
        /// Nullable, so the input can carry no next-action date at all instead of a default
        /// DateTime; the Utc suffix is only a name, since the type does not enforce DateTimeKind.
        /// </summary>
        public DateTime? ProximaAccionUtc { get; set; }
    }

    public sealed class CrmLeadEstadoInputDto
    {
        public int CodEmpresa { get; set; }
        public int VersionEsperada { get; set; }
        public string Estado { get; set; } = "";
        public string Motivo { get; set; } = "";
    }

    public sealed class CrmOportunidadActualizarInputDto
    {
        public int CodEmpresa { get; set; }
        public int VersionEsperada { get; set; }
        public string Titulo { get; set; } = "";
        public decimal ValorEstimado { get; set; }
        public DateTime? FechaCierreEsperada { get; set; }
        public string UsuarioResponsable { get; set; } = "";
        /// <summary>
        /// Nullable so the input can carry no contact at all, which is distinct from sending
        /// Guid.Empty.
        /// </summary>
        public Guid? CrmContactoId { get; set; }
        public string ProximaAccion { get; set; } = "";
        public DateTime? ProximaAccionUtc { get; set; }
        public string Motivo { get; set; } = "";
    }

    public sealed class CrmPipelineGuardarInputDto
    {
        public int CodEmpresa { get; set; }
        public string Nombre { get; set; } = "";
        public bool EsPredeterminado { get; set; }
        /// <summary>
        /// Defaults to true, so a pipeline built without setting Activo is active, while
        /// EsPredeterminado defaults to false.
        /// </summary>
        public bool Activo { get; set; } = true;
    }

    public sealed class CrmEtapaGuardarInputDto
    {
        public int CodEmpresa { get; set; }
        /// <summary>
        /// Orden is a short, so it is limited to the range -32768 to 32767.
        /// </summary>
        public short Orden { get; set; }
        public string Nombre { get; set; } = "";
        /// <summary>
        /// Starts as "ABIERTA"; other closing types are plain strings, with no enum here to
        /// restrict them.
        /// </summary>
        public string TipoCierre { get; set; } = "ABIERTA";
        /// <summary>
        /// Plain decimal with no declared range; nothing here limits it to 0–100 or 0–1.
        /// </summary>
        public decimal ProbabilidadPredeterminada { get; set; }
        public bool Activa { get; set; } = true;
    }

    public sealed class CrmOportunidadDocumentoDto
    {
        /// <summary>
        /// Nullable, so a document row can appear without a relation id.
        /// </summary>
        public Guid? CrmRelacionDocumentoId { get; set; }
        public string Tipo { get; set; } = "";
        public int OrigenId { get; set; }
        public string Numero { get; set; } = "";
        public DateTime? Fecha { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Saldo is nullable while Total is not, so a row can report a total with no balance at
        /// all.
        /// </summary>
        public decimal? Saldo { get; set; }
        public string Estado { get; set; } = "";
        public bool Sugerido { get; set; }
        /// <summary>
        /// Optional quote number; null means the row carries none.
        /// </summary>
        public int? CotizacionOrigen { get; set; }
        public string EstadoCorreo { get; set; } = "";
        public DateTime? FechaCorreoUtc { get; set; }
    }

    public sealed class CrmOportunidadDocumentosDto
    {
        public Guid CrmOportunidadId { get; set; }
        public string CodCliente { get; set; } = "";
        public bool SugerirGanada { get; set; }
        public List<CrmOportunidadDocumentoDto> Documentos { get; set; } = new();
    }

    public sealed class CrmVincularDocumentoInputDto
    {
        public int CodEmpresa { get; set; }
        public string Tipo { get; set; } = "";
        public int OrigenId { get; set; }
        /// <summary>
        /// Defaults to false when the caller does not send it.
        /// </summary>
        public bool ActualizarValor { get; set; }
    }

    public sealed class CrmDesligarDocumentoInputDto
    {
        public int CodEmpresa { get; set; }
        public string Motivo { get; set; } = "";
    }

    public sealed class CrmRegistrarEnvioCotizacionInputDto
    {
        public int CodEmpresa { get; set; }
        public int CodCotizacion { get; set; }
        public string Destinatarios { get; set; } = "";
        /// <summary>
        /// A long, unlike the int ids beside it.
        /// </summary>
        public long CorreoSolicitudId { get; set; }
    }

    public sealed class CrmPronosticoMesDto
    {
        public int Anio { get; set; }
        public int Mes { get; set; }
        public int Oportunidades { get; set; }
        public decimal Valor { get; set; }
        public decimal ValorPonderado { get; set; }
    }

    public sealed class CrmEmbudoEtapaDto
    {
        public int CrmEtapaId { get; set; }
        public string Etapa { get; set; } = "";
        public short Orden { get; set; }
        public string TipoCierre { get; set; } = "";
        public int Oportunidades { get; set; }
        public decimal Valor { get; set; }
    }

    public sealed class CrmMotivoPerdidaDto
    {
        public string Motivo { get; set; } = "";
        public int Cantidad { get; set; }
        public decimal Valor { get; set; }
    }

    public sealed class CrmReporteVentasDto
    {
        public int CodEmpresa { get; set; }
        public bool SoloMias { get; set; }
        public int MesesHistoricos { get; set; }
        public int Ganadas { get; set; }
        public int Perdidas { get; set; }
        public decimal ValorGanado { get; set; }
        public decimal TasaConversion { get; set; }
        /// <summary>
        /// Nullable, so the report can carry no average cycle at all instead of zero;
        /// TasaConversion next to it is a plain decimal.
        /// </summary>
        public decimal? CicloPromedioDias { get; set; }
        public List<CrmPronosticoMesDto> Pronostico { get; set; } = new();
        public List<CrmEmbudoEtapaDto> Embudo { get; set; } = new();
        public List<CrmMotivoPerdidaDto> MotivosPerdida { get; set; } = new();
    }
}
