/*
 * Adjustment types as a row, a combo option, a search input and result, and an atomic save that
 * carries an account together with the type.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoAjusteDto
    {
        /// <summary>
        /// descripciontipoajuste sits beside the raw fields as an extra display string.
        /// </summary>
        public  string codtipoajuste  {get;set;}
        public   string nombre  {get;set;}
        public   string tipo  {get;set;}
        public   int codempresa  {get;set;}
        public string descripciontipoajuste { get; set; }
    }

    /// <summary>Opción cmbtipoajuste (get_tipoajustecbo GeneraCxP.aspx.vb).</summary>
    public class TipoAjusteCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Tipo is kept in the combo option so the caller can act on the adjustment kind without
        /// another lookup.
        /// </summary>
        public string Tipo { get; set; }
    }

    /// <summary>Entrada get_tipoajusteactivo.</summary>
    public class TipoAjusteBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    /// <summary>vw_tipoajustebuscar (codtipoajuste, nombre, tipo, descripciontipoajuste).</summary>
    public class TipoAjusteBuscarDto
    {
        public string codtipoajuste { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
        public string descripciontipoajuste { get; set; }
    }

    /// <summary>Atómico get_guardartipoajuste + inserccuentaconta/modifcuentaconta/borracuentaconta
    /// (mantenimiento TipoAjuste.aspx.vb).</summary>
    public class TipoAjusteGuardarAtomicoInputDto
    {
        /// <summary>
        /// EsNuevo selects insert or update. cuenta travels in the same request so the type and its
        /// account are saved together as one unit, as the class name indicates.
        /// </summary>
        public bool EsNuevo { get; set; }
        public string codtipoajuste { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
        public string cuenta { get; set; }
        public int codempresa { get; set; }
    }

    public class TipoAjusteGuardarAtomicoResultDto
    {
        /// <summary>
        /// Same failure shape as the other save results: PasoQueFallo names the step that failed,
        /// and Retryable signals whether a retry may succeed.
        /// </summary>
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
