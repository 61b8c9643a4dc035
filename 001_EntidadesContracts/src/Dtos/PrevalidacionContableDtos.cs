/*
 * Data carriers with no behaviour. The input names a company, an operation, an origin, a requester
 * and a document context, and holds proposed lines plus concept rows. The result returns a
 * validity flag and an Estado string, a list of account issue records, the projected lines and
 * user-facing flags. Every list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // 1 - PrevalidacionContableInputDto
    public class PrevalidacionContableInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Operacion defaults to "OTRO" when a caller leaves it unset; the other strings default to
        /// empty.
        /// </summary>
        public string Operacion { get; set; } = "OTRO";
        public string OrigenContable { get; set; } = "";
        public string UsuarioSolicitante { get; set; } = "";
        public string ReferenciaTemporal { get; set; } = "";
        public string ContextoDocumento { get; set; } = "";
        public List<DetalleComprobanteLineaInputDto> LineasPropuestas { get; set; } = new();
        public List<ConceptoContableInputDto> Conceptos { get; set; } = new();
    }

    // 2 - ConceptoContableInputDto
    public class ConceptoContableInputDto
    {
        public string CodArticulo { get; set; } = "";
        public string TipoArticulo { get; set; } = "";
        public string Concepto { get; set; } = "";
        public string Tercero { get; set; } = "";
        public decimal Monto { get; set; }
        /// <summary>
        /// Registro defaults to -1 rather than 0, so an unset value can be told apart from a real
        /// 0.
        /// </summary>
        public int Registro { get; set; } = -1;
    }

    // 3 - PrevalidacionContableResultDto
    public class PrevalidacionContableResultDto
    {
        public bool EsValido { get; set; }
        /// <summary>
        /// A new result pairs EsValido false with Estado "VALIDO", so code that builds it must set
        /// both fields together to keep them consistent.
        /// </summary>
        public string Estado { get; set; } = "VALIDO";
        public List<IncidenciaCuentaContableDto> Incidencias { get; set; } = new();
        public List<DetalleComprobanteLineaInputDto> LineasProyectadas { get; set; } = new();
        /// <summary>
        /// IdSolicitud is nullable and stays null until a caller assigns a value.
        /// </summary>
        public long? IdSolicitud { get; set; }
        public string MensajeUsuario { get; set; } = "";
        public bool PuedeCorregir { get; set; }
        /// <summary>
        /// ModoValidacionCuentasAplicado starts at 1 and is a plain int with no range check here.
        /// </summary>
        public int ModoValidacionCuentasAplicado { get; set; } = 1;
        public bool SePermitioConAdvertencias { get; set; }
    }

    // 4 - IncidenciaCuentaContableDto
    public class IncidenciaCuentaContableDto
    {
        public string Operacion { get; set; } = "";
        public string OrigenContable { get; set; } = "";
        public string CodArticulo { get; set; } = "";
        public string Concepto { get; set; } = "";
        public string Tercero { get; set; } = "";
        public string TipoArticulo { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string FuenteConfiguracion { get; set; } = "";
        public string CampoConfiguracion { get; set; } = "";
        public string CuentaActual { get; set; } = "";
        public string Motivo { get; set; } = "";
        public string NaturalezaCuenta { get; set; } = "";
        public string CuentaSugerida { get; set; } = "";
        /// <summary>
        /// Registro uses the same -1 default as ConceptoContableInputDto.Registro, so the value can
        /// be copied across unchanged.
        /// </summary>
        public int Registro { get; set; } = -1;
        /// <summary>
        /// Impacto is an int that defaults to 0, while EsAdvertencia defaults to false.
        /// </summary>
        public int Impacto { get; set; }
        public bool EsAdvertencia { get; set; }
    }
}
