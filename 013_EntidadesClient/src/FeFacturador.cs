/*
 * Turns the invoicing service's results into System.Data.DataTable objects for two kinds of
 * caller: awaitable methods and blocking methods that wait on the same remote calls. Each call
 * goes to ServiceLocator.FeFacturador, which returns a column-and-row DTO (or a plain string).
 * ToDt rebuilds that DTO as a DataTable with object-typed columns, and Unwrap turns each
 * JsonElement cell into an ordinary CLR value. The comprobante configuration queries take one more
 * step: AplicarLogoVpsAsync fetches a logo path and writes it into a d_logo column on every row.
 * The class has no fields; every method works only through the static service locator and its
 * arguments.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Holds no state, so any instance behaves the same and calls can run in any order; each method
    /// is a separate remote round trip.
    /// </summary>
    public class FeFacturador
    {
        // =====================================================================
        // Versiones Task<DataTable> para Electron API.
        // Devuelven el DataTable directo (sin Result) para compatibilidad con
        // el patrón await ... serializar({Consulta : ...}) que usan los repos.
        // Las versiones sync (líneas más abajo) siguen disponibles
        // para Windows Forms.
        // =====================================================================
        public async Task<DataTable> ConfigComprobanteLegacyAsync(string serie, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ConfigComprobante(serie, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Like every DataTable wrapper here, this awaits the DTO with ConfigureAwait(false) and
        /// passes it to ToDt. If the service returns null, the result is an empty table with no
        /// columns and no rows, so callers that read Rows[0] must check Rows.Count first.
        /// </summary>
        public async Task<DataTable> InfoSerieFacturaAsync(int codfactura, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.InfoSerieFactura(codfactura, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ICEporFacturaAsync(int codfactura, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ICEporFactura(codfactura, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Returns the server's columns as they are; nothing is added or renamed on the client
        /// side.
        /// </summary>
        public async Task<DataTable> InfoAdicionalFacturaAsync(int codfactura, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.InfoAdicionalFactura(codfactura, codempresa).ConfigureAwait(false));
        public async Task<DataTable> InfoAdicional2FacturaAsync(int codfactura, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.InfoAdicional2Factura(codfactura, codempresa).ConfigureAwait(false));
        // La UI lee la columna 'd_logo' de la primera fila. Inyectamos el campo en el DataTable.
        public async Task<DataTable> ConfigComprobante_UNICOAsync(string serie, int codempresa)
            => await AplicarLogoVpsAsync(
                    ToDt(await ServiceLocator.FeFacturador.ConfigComprobante_UNICO(serie, codempresa).ConfigureAwait(false)),
                    codempresa)
               .ConfigureAwait(false);

        /// <summary>
        /// Produces no table; whatever the service call throws reaches the caller directly.
        /// </summary>
        public async Task AgregarAsync(int codempresa)
            => await ServiceLocator.FeFacturador.Agregar(codempresa).ConfigureAwait(false);
        /// <summary>
        /// Makes the same call and conversion as ObtenerRutaAutorizadosAsync further down, so the
        /// two return equal tables for the same codempresa.
        /// </summary>
        public async Task<DataTable> ObtenerRutaAutorizadosLegacyAsync(int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerRutaAutorizados(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerRutaAutorizados_UnicoAsync(int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerRutaAutorizados_Unico(codempresa).ConfigureAwait(false));
        public async Task<DataTable> FormaPagoRetAsync(int ss, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.FormaPagoRet(ss, codempresa).ConfigureAwait(false));
        /// <summary>
        /// The only query here that takes no codempresa, so its result does not depend on which
        /// company is active.
        /// </summary>
        public async Task<DataTable> ObtenserieAsync()
            => ToDt(await ServiceLocator.FeFacturador.Obtenserie().ConfigureAwait(false));
        public async Task<DataTable> ObtenerConfigCorreoAsync(int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerConfigCorreo(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerEmailClienteAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerEmailCliente(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerEmailClienteTEMPORALAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerEmailClienteTEMPORAL(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosEmisorAsync(string serie, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosEmisor(serie, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosClienteAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosCliente(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTEMPORALDatosClienteAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerTEMPORALDatosCliente(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosClientePronosticosAsync(int codretencion, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosClientePronosticos(codretencion, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Turns the service's string answer into a bool through an exact ordinal comparison.
        /// </summary>
        public async Task<bool> EsPremioPronosticoAsync(int codretencion, int codempresa)
        {
            var r = await ServiceLocator.FeFacturador.EsPremioPronostico(codretencion, codempresa).ConfigureAwait(false);
            // Only the exact text "1" gives true; "0", null, " 1" or "true" all give false.
            return r == "1";
        }
        public async Task<DataTable> ObtenerDatosFacturarAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosFacturar(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerEstablecimientoAsync(string serie, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerEstablecimiento(serie, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerFacturaSinIvaAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerFacturaSinIva(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosFacturaAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosFactura(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosFactura_UnicoAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosFactura_Unico(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosLiquidacionAsync(int codcompra, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatosLiquidacion(codcompra, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Passes the service's string through unchanged, with no date parsing;
        /// ObtenerFechaAutAsync below returns the same value.
        /// </summary>
        public async Task<string> ObtenerFechaAutLegacyAsync(string claveAcceso, int codempresa)
            => await ServiceLocator.FeFacturador.ObtenerFechaAut(claveAcceso, codempresa).ConfigureAwait(false);
        public async Task<DataTable> ObtenerRucAsync(string sRUC, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerRuc(sRUC, codempresa).ConfigureAwait(false));
        /// <summary>
        /// The answer stays a raw string, so any parsing is left to the caller.
        /// </summary>
        public async Task<string> ObtenerRespuestaAsync(int tipoop, int Documento, int codempresa)
            => await ServiceLocator.FeFacturador.ObtenerRespuesta(tipoop, Documento, codempresa).ConfigureAwait(false);
        public async Task<DataTable> ObtenerFormaPagoAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerFormaPago(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerFormaPagoLiquidacionAsync(int piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerFormaPagoLiquidacion(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerFormaPagoRetAsync(int piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerFormaPagoRet(piDocto, codempresa).ConfigureAwait(false));
        /// <summary>
        /// TipoOp comes first here, whereas the customer and e-mail queries take piTipoOp after
        /// piDocto; keep the argument order the service expects.
        /// </summary>
        public async Task<DataTable> ObtenerDetalleFacturaAsync(int TipoOp, string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleFactura(TipoOp, piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDetalleLiquidacionAsync(int TipoOp, string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleLiquidacion(TipoOp, piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDetalleFacturaNCreditoAsync(int TipoOp, string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleFacturaNCredito(TipoOp, piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDetalleSerieAsync(string codarticulo, string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleSerie(codarticulo, piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDatosAsync(int TipoOp, string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDatos(TipoOp, piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDetalleGuiaAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleGuia(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDestinatarioAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDestinatario(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDetalleRetencionAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleRetencion(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTipoDocSustentoPorRetencionAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerTipoDocSustentoPorRetencion(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTEMPORALDetalleRetencionAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerTEMPORALDetalleRetencion(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerDetalleRetencionPronosticosAsync(string piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerDetalleRetencionPronosticos(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerSustentoRetencionAsync(int piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerSustentoRetencion(piDocto, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerImpuestoSustentoAsync(int piDocto, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerImpuestoSustento(piDocto, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Existence is reported as a table, not a bool, so callers decide by looking at the rows
        /// that come back.
        /// </summary>
        public async Task<DataTable> ExisteNoComprobantAsync(int piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ExisteNoComprobant(piDocto, piTipoOp, codempresa).ConfigureAwait(false));
        /// <summary>
        /// Last async wrapper; the blocking counterparts below mirror these methods one-to-one,
        /// except where noted.
        /// </summary>
        public async Task<DataTable> ObtenerImpNotaCreditoAsync(string piDocto, int piTipoOp, int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerImpNotaCredito(piDocto, piTipoOp, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Rebuilds a DTO as a DataTable. Columns come from Columnas in order and are typed object,
        /// so a cell of any type fits. Each entry in Filas becomes one row, with cells placed by
        /// position. For example, Columnas ["a","b"] and a row [1, null, 3] give a=1 and b=DBNull;
        /// the third value is dropped because there is no third column.
        /// </summary>
        private static DataTable ToDt(FeFacturadorTablaDto? src)
        {
            var dt = new DataTable();
            // A null DTO gives an empty table rather than null, so every wrapper can return ToDt's
            // result without checking it.
            if (src is null) return dt;
            // Columns are added through AddDedup, in the order given by the DTO; row cells are
            // matched to them by index only, never by name.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in src.Filas)
            {
                var row = dt.NewRow();
                // The loop stops at whichever is shorter, the row or the column list. Extra cells
                // are ignored, and columns with no cell keep the default value of a new row,
                // DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? System.DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every row Unchanged, so the table does not report pending added rows to
            // callers that inspect GetChanges or RowState.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// A cell deserialized as object arrives as a JsonElement. This maps it to a CLR value; any
        /// other value is returned as it is.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            // A string that TryGetDateTime accepts, meaning ISO 8601 form, becomes a DateTime; any
            // other text stays a string. Numbers try the narrowest type first: 42 becomes int,
            // 3000000000 becomes long, 12.5 becomes decimal, and only numbers that decimal cannot
            // hold fall back to double. Objects and arrays become their raw JSON text.
            if (v is JsonElement je) return je.ValueKind switch
            {
                JsonValueKind.String => je.TryGetDateTime(out var d) ? (object)d : je.GetString(),
                JsonValueKind.Number => je.TryGetInt32(out var i) ? (object)i :
                                        je.TryGetInt64(out var l) ? l :
                                        je.TryGetDecimal(out var dec) ? dec : je.GetDouble(),
                JsonValueKind.True or JsonValueKind.False => je.GetBoolean(),
                JsonValueKind.Null                          => null,
                _                                           => je.ToString()
            };
            // Values that are not JsonElement, including null and already-typed values, pass
            // through unchanged.
            return v;
        }

        /// <summary>
        /// Adds the company's logo path to the table and returns the same instance it was given,
        /// now changed. The path is looked up once per call and written into d_logo on every row.
        /// If the lookup throws, or returns null, every row gets an empty string, so the table is
        /// still usable without a logo.
        /// </summary>
        private static async Task<DataTable> AplicarLogoVpsAsync(DataTable tabla, int codempresa)
        {
            if (tabla == null) tabla = new DataTable();
            string ruta = "";
            try
            {
                // A new CatalogoConfigApiClient is created on each call, on top of the shared
                // HttpFactory.Instance.
                var http = Entidades.Client.HttpFactory.Instance;
                var api  = new CatalogoConfigApiClient(http);
                // The null-coalesce means a lookup that finds no logo gives "" instead of null, so
                // the column never holds null from this path.
                ruta = await api.ObtenerRutaLogoCacheAsync(codempresa).ConfigureAwait(false) ?? "";
            }
            catch (Exception) { /* mejor sin logo que sin XML */ }

            // If the server table already has a d_logo column, it is kept and its values are
            // overwritten below. Otherwise a string column is added, which also happens on an
            // empty table with no rows.
            if (!tabla.Columns.Contains("d_logo"))
                tabla.Columns.Add("d_logo", typeof(string));
            // Every row gets the same path; a table with zero rows ends up with the column but no
            // values.
            foreach (System.Data.DataRow row in tabla.Rows)
                row["d_logo"] = ruta;
            // Writing d_logo turned the rows from Unchanged to Modified; accepting the changes
            // again makes the injected value look like part of the loaded data.
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Blocking form used by the synchronous configuration methods. The calling thread waits
        /// until the logo lookup finishes; lookup failures are already caught inside, so this
        /// throws only for errors outside that try block.
        /// </summary>
        private static DataTable AplicarLogoVps(DataTable tabla, int codempresa)
            => AplicarLogoVpsAsync(tabla, codempresa).GetAwaiter().GetResult();

        // ===================== Métodos síncronos para Windows Forms (Form1.cs, etc.) =====================
        // Wrapper sync sobre las Task ya existentes. Mantienen compatibilidad con
        // paquetes que esperan DataTable directa (no Task).
        // ConfigComprobante y ConfigComprobante_UNICO siempre aplican d_logo.
        public System.Data.DataTable ConfigComprobante(string serie, int codempresa)
            => AplicarLogoVps(ToDt(ServiceLocator.FeFacturador.ConfigComprobante(serie, codempresa).GetAwaiter().GetResult()), codempresa);

        /// <summary>
        /// Async counterpart of ConfigComprobante: the server table is built first, and the logo is
        /// then applied to that same instance, so the result matches the blocking form's table.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> ConfigComprobanteAsync(string serie, int codempresa)
        {
            var tablaCruda = ToDt(await ServiceLocator.FeFacturador.ConfigComprobante(serie, codempresa).ConfigureAwait(false));
            var tabla = await AplicarLogoVpsAsync(tablaCruda, codempresa).ConfigureAwait(false);
            return tabla;
        }

        /// <summary>
        /// Blocking wrappers like this one wait with GetAwaiter().GetResult(), which rethrows the
        /// service's original exception instead of wrapping it in an AggregateException.
        /// </summary>
        public System.Data.DataTable InfoSerieFactura(int codfactura, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.InfoSerieFactura(codfactura, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ICEporFactura(int codfactura, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ICEporFactura(codfactura, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable InfoAdicionalFactura(int codfactura, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.InfoAdicionalFactura(codfactura, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable InfoAdicional2Factura(int codfactura, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.InfoAdicional2Factura(codfactura, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Also goes through AplicarLogoVps, so its result matches ConfigComprobante_UNICOAsync,
        /// with d_logo filled.
        /// </summary>
        public System.Data.DataTable ConfigComprobante_UNICO(string serie, int codempresa)
            => AplicarLogoVps(ToDt(ServiceLocator.FeFacturador.ConfigComprobante_UNICO(serie, codempresa).GetAwaiter().GetResult()), codempresa);

        /// <summary>
        /// Blocks until the remote Agregar finishes; a failure is rethrown to the caller.
        /// </summary>
        public void Agregar(int codempresa)
            => ServiceLocator.FeFacturador.Agregar(codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerRutaAutorizados(int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerRutaAutorizados(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Same result as ObtenerRutaAutorizadosLegacyAsync: the same service call converted by
        /// ToDt, with no logo step.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerRutaAutorizadosAsync(int codempresa)
            => ToDt(await ServiceLocator.FeFacturador.ObtenerRutaAutorizados(codempresa).ConfigureAwait(false));

        /// <summary>
        /// The _Unico variant makes a separate service call; its columns can differ from
        /// ObtenerRutaAutorizados, because each table comes from whatever the service returns.
        /// </summary>
        public System.Data.DataTable ObtenerRutaAutorizados_Unico(int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerRutaAutorizados_Unico(codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable FormaPagoRet(int ss, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.FormaPagoRet(ss, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable Obtenserie()
            => ToDt(ServiceLocator.FeFacturador.Obtenserie().GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerConfigCorreo(int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerConfigCorreo(codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerEmailCliente(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerEmailCliente(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerEmailClienteTEMPORAL(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerEmailClienteTEMPORAL(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDatosEmisor(string serie, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosEmisor(serie, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDatosCliente(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosCliente(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTEMPORALDatosCliente(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerTEMPORALDatosCliente(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDatosClientePronosticos(int codretencion, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosClientePronosticos(codretencion, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking form of EsPremioPronosticoAsync, with the same rule: true only when the
        /// returned string is exactly "1".
        /// </summary>
        public bool EsPremioPronostico(int codretencion, int codempresa)
        {
            var r = ServiceLocator.FeFacturador.EsPremioPronostico(codretencion, codempresa).GetAwaiter().GetResult();
            return r == "1";
        }

        public System.Data.DataTable ObtenerDatosFacturar(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosFacturar(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerEstablecimiento(string serie, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerEstablecimiento(serie, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerFacturaSinIva(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerFacturaSinIva(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDatosFactura(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosFactura(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDatosFactura_Unico(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosFactura_Unico(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDatosLiquidacion(int codcompra, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatosLiquidacion(codcompra, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// The raw string from the service is returned without parsing.
        /// </summary>
        public string ObtenerFechaAut(string claveAcceso, int codempresa)
            => ServiceLocator.FeFacturador.ObtenerFechaAut(claveAcceso, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Returns the service task directly, without an async state machine, so exceptions surface
        /// when the caller awaits the task.
        /// </summary>
        public System.Threading.Tasks.Task<string> ObtenerFechaAutAsync(string claveAcceso, int codempresa)
            => ServiceLocator.FeFacturador.ObtenerFechaAut(claveAcceso, codempresa);

        public System.Data.DataTable ObtenerRuc(string sRUC, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerRuc(sRUC, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking form of ObtenerRespuestaAsync; the answer string is not interpreted here.
        /// </summary>
        public string ObtenerRespuesta(int tipoop, int Documento, int codempresa)
            => ServiceLocator.FeFacturador.ObtenerRespuesta(tipoop, Documento, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerFormaPago(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerFormaPago(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerFormaPagoLiquidacion(int piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerFormaPagoLiquidacion(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerFormaPagoRet(int piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerFormaPagoRet(piDocto, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// As in every blocking table method, null from the service still gives an empty table
        /// through ToDt, never null.
        /// </summary>
        public System.Data.DataTable ObtenerDetalleFactura(int TipoOp, string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleFactura(TipoOp, piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDetalleLiquidacion(int TipoOp, string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleLiquidacion(TipoOp, piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDetalleFacturaNCredito(int TipoOp, string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleFacturaNCredito(TipoOp, piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDetalleSerie(string codarticulo, string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleSerie(codarticulo, piDocto, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Takes TipoOp before piDocto, the same argument order as the async ObtenerDatosAsync.
        /// </summary>
        public System.Data.DataTable ObtenerDatos(int TipoOp, string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDatos(TipoOp, piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDetalleGuia(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleGuia(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDestinatario(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDestinatario(piDocto, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Cell types in this and the other retention tables follow Unwrap's rules, so small whole
        /// amounts arrive as int and fractional ones as decimal.
        /// </summary>
        public System.Data.DataTable ObtenerDetalleRetencion(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleRetencion(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTipoDocSustentoPorRetencion(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerTipoDocSustentoPorRetencion(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTEMPORALDetalleRetencion(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerTEMPORALDetalleRetencion(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerDetalleRetencionPronosticos(string piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerDetalleRetencionPronosticos(piDocto, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Takes piDocto as an int here, while the other retention queries above take it as a
        /// string.
        /// </summary>
        public System.Data.DataTable ObtenerSustentoRetencion(int piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerSustentoRetencion(piDocto, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerImpuestoSustento(int piDocto, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerImpuestoSustento(piDocto, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking form of ExisteNoComprobantAsync; callers decide existence from the rows that
        /// come back.
        /// </summary>
        public System.Data.DataTable ExisteNoComprobant(int piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ExisteNoComprobant(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Like its async counterpart, this returns the server table without a logo column.
        /// </summary>
        public System.Data.DataTable ObtenerImpNotaCredito(string piDocto, int piTipoOp, int codempresa)
            => ToDt(ServiceLocator.FeFacturador.ObtenerImpNotaCredito(piDocto, piTipoOp, codempresa).GetAwaiter().GetResult());
    }
}
