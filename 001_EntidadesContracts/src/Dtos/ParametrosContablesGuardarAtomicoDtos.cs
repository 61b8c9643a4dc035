/*
 * Request and result for saving all accounting-parameter grids of a company in one call. The
 * request holds one list per grid (banks, cash boxes, documents, concepts, taxes, adjustment
 * types, article types and document-origin voucher types). It also holds a single general-accounts
 * item and a flag for clearing document-origin voucher types. The result reports success, the
 * failed step and the error text.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Los 8 grids legacy comparten .js (parametrosdocumentos.js); el front arma esta lista completa en el
    // orden del foreach legacy y este DTO la replica 1:1, seccion por seccion via CoddocsGrilla.
    public class ParametrosContablesGuardarAtomicoInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// Unlike every other list here, CoddocsGrilla has no initializer, so it is null when the
        /// sender omits it.
        /// </summary>
        public List<string> CoddocsGrilla { get; set; }
        /// <summary>
        /// Each grid list starts empty, so an omitted grid arrives as an empty list rather than
        /// null.
        /// </summary>
        public List<ParamBancoCuentaItemDto> Bancos { get; set; } = new();
        public List<ParamCajaCuentaItemDto> Cajas { get; set; } = new();
        public List<ParamDocumentoCuentaItemDto> Documentos { get; set; } = new();
        public List<ParamConceptoCuentaItemDto> Conceptos { get; set; } = new();
        public List<ParamImpuestoCuentaItemDto> Impuestos { get; set; } = new();
        public List<ParamTipoAjusteCuentaItemDto> TipoAjustes { get; set; } = new();
        public List<ParamTipoArticuloItemDto> TipoArticulos { get; set; } = new();
        public List<ParamTipoComprobDocOrigenItemDto> TipoComprobDocOrigen { get; set; } = new();
        /// <summary>
        /// Generales is a single object, not a list, and stays null when not sent.
        /// </summary>
        public ParamGeneralesItemDto Generales { get; set; }
        public bool EliminarTipoComprobDocOrigen { get; set; }
    }

    public class ParametrosContablesGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string PasoQueFallo { get; set; }
        public string Error { get; set; }
    }

    public class ParamBancoCuentaItemDto
    {
        /// <summary>
        /// Bank rows map codcuenta to one asset account.
        /// </summary>
        public string codcuenta { get; set; } = "";
        public string codcuentaactivo1 { get; set; } = "";
    }

    public class ParamCajaCuentaItemDto
    {
        /// <summary>
        /// Cash-box rows map codcaja to one asset account.
        /// </summary>
        public string codcaja { get; set; } = "";
        public string codcuentaactivo1 { get; set; } = "";
    }

    public class ParamDocumentoCuentaItemDto
    {
        /// <summary>
        /// Document rows, like concept rows, carry four account slots, codcuenta1 to codcuenta4.
        /// </summary>
        public string tipodoc { get; set; } = "";
        public string codcuenta1 { get; set; } = "";
        public string codcuenta2 { get; set; } = "";
        public string codcuenta3 { get; set; } = "";
        public string codcuenta4 { get; set; } = "";
    }

    public class ParamConceptoCuentaItemDto
    {
        public string codconcepto { get; set; } = "";
        public string codcuenta1 { get; set; } = "";
        public string codcuenta2 { get; set; } = "";
        public string codcuenta3 { get; set; } = "";
        public string codcuenta4 { get; set; } = "";
    }

    public class ParamImpuestoCuentaItemDto
    {
        /// <summary>
        /// Tax rows carry one asset and one liability account per codimp.
        /// </summary>
        public string codimp { get; set; } = "";
        public string codcuentaactivo1 { get; set; } = "";
        public string codcuentapasivo1 { get; set; } = "";
    }

    public class ParamTipoAjusteCuentaItemDto
    {
        /// <summary>
        /// Adjustment-type rows carry two accounts.
        /// </summary>
        public string codtipoajuste { get; set; } = "";
        public string codcuenta1 { get; set; } = "";
        public string codcuenta2 { get; set; } = "";
    }

    public class ParamTipoArticuloItemDto
    {
        /// <summary>
        /// Article-type rows carry income, inventory and cost accounts next to codigo and
        /// tipoarticulo.
        /// </summary>
        public string codigo { get; set; } = "";
        public string tipoarticulo { get; set; } = "";
        public string codcuentaingreso1 { get; set; } = "";
        public string codcuentainventario { get; set; } = "";
        public string codcuentacosto { get; set; } = "";
    }

    public class ParamTipoComprobDocOrigenItemDto
    {
        /// <summary>
        /// Links a source document code to a voucher type and a cost centre.
        /// </summary>
        public string coddoc { get; set; } = "";
        public string codtipocomprobante { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
    }

    public class ParamGeneralesItemDto
    {
        /// <summary>
        /// Every general account is a string defaulting to empty, so an unset account arrives as ""
        /// rather than null.
        /// </summary>
        public string clientes { get; set; } = "";
        public string proveedores { get; set; } = "";
        public string tarjetas { get; set; } = "";
        public string cheques { get; set; } = "";
        // Plantilla de caja: el front maneja "fkcaja" y el DTO expone "caja" - el handler lee de ambos.
        public string caja { get; set; } = "";
        public string retir { get; set; } = "";
        public string retiva { get; set; } = "";
        public string proveedorExt { get; set; } = "";
        public string ImportacionTrans { get; set; } = "";
        public string clientes9 { get; set; } = "";
    }
}
