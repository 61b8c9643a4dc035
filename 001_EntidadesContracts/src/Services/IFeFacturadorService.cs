/*
 * Declares asynchronous queries that gather data for electronic document issuing. They cover
 * series configuration, issuer and client data, invoice, liquidation, credit-note, guide and
 * retention details, payment forms, and email settings. Almost all return FeFacturadorTablaDto
 * tables, and the few scalar results come back as strings. Documents are usually chosen by a
 * string piDocto with an int piTipoOp or TipoOp, and most calls also take codempresa. This file
 * uses a block-scoped namespace, unlike the others here.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IFeFacturadorService
    {
        /// <summary>
        /// The series-based methods (ConfigComprobante, ConfigComprobante_UNICO,
        /// ObtenerDatosEmisor, ObtenerEstablecimiento) take the series string and the company.
        /// </summary>
        Task<FeFacturadorTablaDto> ConfigComprobante(string serie, int codempresa);
        /// <summary>
        /// These invoice lookups take codfactura as an int rather than the piDocto string used
        /// elsewhere.
        /// </summary>
        Task<FeFacturadorTablaDto> InfoSerieFactura(int codfactura, int codempresa);
        Task<FeFacturadorTablaDto> ICEporFactura(int codfactura, int codempresa);
        Task<FeFacturadorTablaDto> InfoAdicionalFactura(int codfactura, int codempresa);
        Task<FeFacturadorTablaDto> InfoAdicional2Factura(int codfactura, int codempresa);
        Task<FeFacturadorTablaDto> ConfigComprobante_UNICO(string serie, int codempresa);
        /// <summary>
        /// Takes only the company and returns no value.
        /// </summary>
        Task Agregar(int codempresa);
        Task<FeFacturadorTablaDto> ObtenerRutaAutorizados(int codempresa);
        Task<FeFacturadorTablaDto> ObtenerRutaAutorizados_Unico(int codempresa);
        Task<FeFacturadorTablaDto> FormaPagoRet(int ss, int codempresa);
        /// <summary>
        /// Takes no arguments at all, not even the company.
        /// </summary>
        Task<FeFacturadorTablaDto> Obtenserie();
        Task<FeFacturadorTablaDto> ObtenerConfigCorreo(int codempresa);
        /// <summary>
        /// The client, email and invoice-data queries take the piDocto, piTipoOp, codempresa triple
        /// in that order. The TEMPORAL variants and the _Unico variant keep the same signature.
        /// </summary>
        Task<FeFacturadorTablaDto> ObtenerEmailCliente(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerEmailClienteTEMPORAL(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatosEmisor(string serie, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatosCliente(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerTEMPORALDatosCliente(string piDocto, int piTipoOp, int codempresa);
        /// <summary>
        /// Selects by codretencion. EsPremioPronostico takes the same arguments but returns a
        /// string instead of a table.
        /// </summary>
        Task<FeFacturadorTablaDto> ObtenerDatosClientePronosticos(int codretencion, int codempresa);
        Task<string> EsPremioPronostico(int codretencion, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatosFacturar(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerEstablecimiento(string serie, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerFacturaSinIva(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatosFactura(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatosFactura_Unico(string piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatosLiquidacion(int codcompra, int codempresa);
        /// <summary>
        /// Takes claveAcceso and returns the result as a string.
        /// </summary>
        Task<string> ObtenerFechaAut(string claveAcceso, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerRuc(string sRUC, int codempresa);
        /// <summary>
        /// Takes tipoop first and an int Documento, unlike the string piDocto used by most other
        /// methods, and returns a string.
        /// </summary>
        Task<string> ObtenerRespuesta(int tipoop, int Documento, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerFormaPago(string piDocto, int codempresa);
        /// <summary>
        /// ObtenerFormaPago takes piDocto as a string, while the Liquidacion and Ret variants take
        /// it as an int.
        /// </summary>
        Task<FeFacturadorTablaDto> ObtenerFormaPagoLiquidacion(int piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerFormaPagoRet(int piDocto, int codempresa);
        /// <summary>
        /// The detail queries place TipoOp before piDocto, the reverse of the piDocto, piTipoOp
        /// order used by the data queries.
        /// </summary>
        Task<FeFacturadorTablaDto> ObtenerDetalleFactura(int TipoOp, string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDetalleLiquidacion(int TipoOp, string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDetalleFacturaNCredito(int TipoOp, string piDocto, int codempresa);
        /// <summary>
        /// Selects by codarticulo and document for serial detail.
        /// </summary>
        Task<FeFacturadorTablaDto> ObtenerDetalleSerie(string codarticulo, string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDatos(int TipoOp, string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDetalleGuia(string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDestinatario(string piDocto, int codempresa);
        /// <summary>
        /// The retention queries take piDocto and the company. ObtenerSustentoRetencion and
        /// ObtenerImpuestoSustento take piDocto as an int.
        /// </summary>
        Task<FeFacturadorTablaDto> ObtenerDetalleRetencion(string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerTipoDocSustentoPorRetencion(string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerTEMPORALDetalleRetencion(string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerDetalleRetencionPronosticos(string piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerSustentoRetencion(int piDocto, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerImpuestoSustento(int piDocto, int codempresa);
        /// <summary>
        /// Despite the Existe name, this returns a table rather than a bool.
        /// </summary>
        Task<FeFacturadorTablaDto> ExisteNoComprobant(int piDocto, int piTipoOp, int codempresa);
        Task<FeFacturadorTablaDto> ObtenerImpNotaCredito(string piDocto, int piTipoOp, int codempresa);
    }
}
