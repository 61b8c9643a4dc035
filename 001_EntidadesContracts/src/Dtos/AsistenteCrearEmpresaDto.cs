/*
 * Input and result for a create-company wizard. The input names a new codempresa and a source
 * company to copy from, using integer copiar* switches. It also carries the fiscal year bounds, up
 * to three invoice series with their numbering and billing types, tax data, and a nested list of
 * establishments with their emission points. The result carries the usual Success, Code, TraceId,
 * Retryable and PasoQueFallo fields, plus payroll preparation status, pending account counts,
 * IdempotencyKey, Codempresa and Dtnm1.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class AsistenteCrearEmpresaInputDto
    {
        public int codempresanueva { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public string telefono { get; set; }
        public string ruc { get; set; }
        public int codempresaorigen { get; set; }
        /// <summary>
        /// These switches are int rather than bool, so the type itself allows any integer, not only
        /// 0 and 1.
        /// </summary>
        public int copiarplan { get; set; }
        public int copiarconfi { get; set; }
        public int copiarcentro { get; set; }
        public int copiartipo { get; set; }
        public int crearejercicio { get; set; }
        public int ano1 { get; set; }
        public int ano2 { get; set; }
        public string serie { get; set; }
        public int numerofact { get; set; }
        public string tipofacturacion { get; set; }
        /// <summary>
        /// The first series uses a string serie and its own numerofact, while the second and third
        /// use int serie2 and serie3 with uso_ flags, so the series fields do not share one type.
        /// </summary>
        public int uso_serie2 { get; set; }
        public int uso_serie3 { get; set; }
        public int numerofact2 { get; set; }
        public int numerofact3 { get; set; }
        public int serie2 { get; set; }
        public int serie3 { get; set; }
        public string tipofacturacion2 { get; set; }
        public string tipofacturacion3 { get; set; }
        public string dtnm { get; set; }
        public string codcuentaclientes { get; set; }
        public string codcuentacaja { get; set; }
        public string modalidadNomina { get; set; }
        public string IdempotencyKey { get; set; }
        public EmpresaTribInputDto Tributario { get; set; }
        /// <summary>
        /// Nullable, so a missing value can be told apart from an explicit false.
        /// </summary>
        public bool? masIva { get; set; }
        /// <summary>
        /// Has no initializer, so both this list and each establishment's puntos are null unless
        /// set; readers must check before iterating.
        /// </summary>
        public List<AsistenteEstablecimientoDto> establecimientos { get; set; }
    }

    public class AsistenteEstablecimientoDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
        public string direccion { get; set; }
        public List<AsistentePuntoEmisionDto> puntos { get; set; }
    }

    public class AsistentePuntoEmisionDto
    {
        public string codigo { get; set; }
        public string tipofacturacion { get; set; }
        /// <summary>
        /// Held as long, while the wizard's own numerofact fields are int, so a point's starting
        /// number can exceed the int range.
        /// </summary>
        public long numeroInicial { get; set; }
    }

    public class AsistenteCrearEmpresaResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string Mensaje { get; set; }
        public string ModalidadNomina { get; set; }
        public string EstadoPreparacionNomina { get; set; }
        public int CuentasRolPendientes { get; set; }
        public int CuentasCiePendientes { get; set; }
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public string Dtnm1 { get; set; }
    }
}
