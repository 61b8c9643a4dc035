/*
 * Wraps a remote service, reached through ServiceLocator.ArticuloProv3, in a class that keeps item
 * properties and hands results back as DataTable objects. Every call passes its arguments to one
 * service method, usually packed into a DTO, and turns each null string into an empty string
 * first. Most operations come in two forms: an async one that awaits with ConfigureAwait(false),
 * and a blocking one that waits with GetAwaiter().GetResult(). Tabular results go through
 * TablaToDt, which uses Unwrap to turn each cell into a plain value. Single-record results are
 * built into tables with fixed columns and at most one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Facade que conserva la firma minima de ArticuloProv3 (propiedades + ctor +
    /// DataTable outputs) y delega todos los metodos al <see cref="IArticuloProv3Service"/>.
    /// </summary>
    public class ArticuloProv3
    {
        /// <summary>
        /// Builds the DTO from the current values of this instance's properties plus the pc and
        /// usuario arguments, so set the properties before calling. Each null string becomes "" so
        /// the service never receives null text; the decimals and codempresa are copied unchanged.
        /// </summary>
        public async Task AgregarAsync(string pc, string usuario)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context; nothing runs after the await here.
            await ServiceLocator.ArticuloProv3.Agregar(new ArticuloProv3Dto
            {
                codarticulo = codarticulo ?? "",
                codarticulo2 = codarticulo2 ?? "",
                nombre = nombre ?? "",
                cantidad = cantidad,
                costo = costo,
                descuento = descuento,
                tarifa = tarifa ?? "",
                costoSinImpuesto = costoSinImpuesto,
                codempresa = codempresa,
                pc = pc ?? "",
                usuario = usuario ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The codempresa parameter hides the codempresa property, so this call uses the argument,
        /// not the instance's value.
        /// </summary>
        public async Task EliminarAsync(string pc, string usuario, int codempresa)
        {
            await ServiceLocator.ArticuloProv3.Eliminar(pc ?? "", usuario ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The service result goes through TablaToDt, so a null result comes back as an empty
        /// DataTable with no columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string pc, string usuario, int codempresa)
        {
            var t = await ServiceLocator.ArticuloProv3.ObtenerTodos(pc ?? "", usuario ?? "", codempresa).ConfigureAwait(false);
            return TablaToDt(t);
        }

        /// <summary>
        /// Returns a table with six string columns and at most one row. When the service returns
        /// null, the columns still exist but there are no rows, so callers must check Rows.Count,
        /// not whether a column exists.
        /// </summary>
        public async Task<DataTable> ObtenerArticuloParametrizado_ConDatosAsync(int codempresa)
        {
            var m = await ServiceLocator.ArticuloProv3.ObtenerArticuloParametrizado_ConDatos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("articuloCero", typeof(string));
            dt.Columns.AddDedup("medidaCero", typeof(string));
            dt.Columns.AddDedup("ubicacionCero", typeof(string));
            dt.Columns.AddDedup("articuloIVA", typeof(string));
            dt.Columns.AddDedup("medidaIva", typeof(string));
            dt.Columns.AddDedup("ubicacionIva", typeof(string));
            if (m is not null)
            {
                // Each null field becomes "" so the row always holds strings; the column order
                // matches the AddDedup calls above.
                dt.Rows.Add(m.articuloCero ?? "", m.medidaCero ?? "", m.ubicacionCero ?? "", m.articuloIVA ?? "", m.medidaIva ?? "", m.ubicacionIva ?? "");
            }
            // AcceptChanges marks the new row as Unchanged, so code that later reads the table's
            // changes does not count it as an added row.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Dates arrive as strings and go to the service without parsing or checks. Total and IVA
        /// go through as doubles, and bloquear goes through as given.
        /// </summary>
        public async Task AgregarProv4Async(string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa,
            string Factura, string xml, double IVA, int bloquear)
        {
            await ServiceLocator.ArticuloProv3.AgregarProv4(new ArticuloProv4InsertDto
            {
                comprobante = comprobante ?? "",
                Documento = Documento ?? "",
                Ruc = Ruc ?? "",
                Emisor = Emisor ?? "",
                FechaEmi = FechaEmi ?? "",
                FechaAut = FechaAut ?? "",
                ClaveAac = ClaveAac ?? "",
                Receptor = Receptor ?? "",
                Total = Total,
                codempresa = codempresa,
                Factura = Factura ?? "",
                xml = xml ?? "",
                IVA = IVA,
                bloquear = bloquear
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the four article strings and codempresa are sent; null strings are replaced by "".
        /// </summary>
        public async Task AgregarArticuloParametrizadoAsync(string articuloCero, string articuloIVA,
            string articuloAux1, string articuloAux2, int codempresa)
        {
            await ServiceLocator.ArticuloProv3.AgregarArticuloParametrizado(new ArticuloParametrizadoDto
            {
                articuloCero = articuloCero ?? "",
                articuloIVA = articuloIVA ?? "",
                articuloAux1 = articuloAux1 ?? "",
                articuloAux2 = articuloAux2 ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Forwards the bloqueo flag and the key; only the key gets the null-to-"" step.
        /// </summary>
        public async Task BloquearAsync(int bloqueo, string clave, int codempresa)
        {
            await ServiceLocator.ArticuloProv3.Bloquear(bloqueo, clave ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Packs the three account strings and centro into one DTO, replacing nulls with "", for
        /// the document given by clave.
        /// </summary>
        public async Task CargarCuentasAsync(string clave, string cuenta, string cuenta2, string cuenta3,
            string centro, int codempresa)
        {
            await ServiceLocator.ArticuloProv3.CargarCuentas(new ArticuloProv3CargarCuentasInputDto
            {
                clave = clave ?? "",
                cuenta = cuenta ?? "",
                cuenta2 = cuenta2 ?? "",
                cuenta3 = cuenta3 ?? "",
                centro = centro ?? "",
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// A null or empty list returns at once without calling the service. Otherwise the batch
        /// codempresa comes from the first item, while each item's DTO keeps its own codempresa.
        /// For example, items with codempresa 3 and 5 give a batch value of 3 and item values 3 and
        /// 5. pc and usuario are shared by every item.
        /// </summary>
        public async Task AgregarLoteAsync(List<ArticuloProv3> items, string pc, string usuario)
        {
            if (items == null || items.Count == 0) return;
            await ServiceLocator.ArticuloProv3.AgregarLote(new ArticuloProv3AgregarLoteInputDto
            {
                codempresa = items[0].codempresa,
                items = items.ConvertAll(x => new ArticuloProv3Dto
                {
                    codarticulo = x.codarticulo ?? "",
                    codarticulo2 = x.codarticulo2 ?? "",
                    nombre = x.nombre ?? "",
                    cantidad = x.cantidad,
                    costo = x.costo,
                    descuento = x.descuento,
                    tarifa = x.tarifa ?? "",
                    costoSinImpuesto = x.costoSinImpuesto,
                    codempresa = x.codempresa,
                    pc = pc ?? "",
                    usuario = usuario ?? ""
                })
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same shape as AgregarLoteAsync: nothing is sent for a null or empty list, and the batch
        /// codempresa comes from items[0]. Each entry is turned into its own DTO with empty strings
        /// in place of nulls.
        /// </summary>
        public async Task CargarCuentasLoteAsync(List<ArticuloProv3CuentaItem> items)
        {
            if (items == null || items.Count == 0) return;
            await ServiceLocator.ArticuloProv3.CargarCuentasLote(new ArticuloProv3CargarCuentasLoteInputDto
            {
                codempresa = items[0].codempresa,
                items = items.ConvertAll(x => new ArticuloProv3CargarCuentasInputDto
                {
                    clave = x.clave ?? "",
                    cuenta = x.cuenta ?? "",
                    cuenta2 = x.cuenta2 ?? "",
                    cuenta3 = x.cuenta3 ?? "",
                    centro = x.centro ?? "",
                    codempresa = x.codempresa
                })
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns four string columns and an int codempresa column, with at most one row. The
        /// codempresa in the row comes from the service result, not from the argument.
        /// </summary>
        public async Task<DataTable> ObtenerArticuloParametrizadoAsync(int codempresa)
        {
            var m = await ServiceLocator.ArticuloProv3.ObtenerArticuloParametrizado(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("articuloCero", typeof(string));
            dt.Columns.AddDedup("articuloIVA", typeof(string));
            dt.Columns.AddDedup("articuloAux1", typeof(string));
            dt.Columns.AddDedup("articuloAux2", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            if (m is not null)
            {
                dt.Rows.Add(m.articuloCero ?? "", m.articuloIVA ?? "", m.articuloAux1 ?? "", m.articuloAux2 ?? "", m.codempresa);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// A negative value from the service gives a table with the bloquear column and no rows;
        /// zero or more gives one row. For example, -1 gives zero rows and 1 gives a single row
        /// with bloquear = 1.
        /// </summary>
        public async Task<DataTable> RevisarEstadoFacturaAsync(string ClaveAac, int codempresa)
        {
            var bloquear = await ServiceLocator.ArticuloProv3.RevisarEstadoFactura(ClaveAac ?? "", codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("bloquear", typeof(int));
            if (bloquear >= 0) dt.Rows.Add(bloquear);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Only the Documento string is sent, with no company code.
        /// </summary>
        public async Task DeleteProv4Async(string Documento)
        {
            await ServiceLocator.ArticuloProv3.DeleteProv4(Documento ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// Packs company, comprobante, month and year into one DTO; mes and anio are sent without
        /// range checks.
        /// </summary>
        public async Task DeleteProv4AllAsync(int codempresa, string comprobante, int mes, int anio)
        {
            await ServiceLocator.ArticuloProv3.DeleteProv4All(new ArticuloProv3DeleteProv4AllInputDto
            {
                codempresa = codempresa,
                comprobante = comprobante ?? "",
                mes = mes,
                anio = anio
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Both text keys become "" when null before the call.
        /// </summary>
        public async Task DeleteAsync(int codempresa, string documento, string ruc)
        {
            await ServiceLocator.ArticuloProv3.Delete(codempresa, documento ?? "", ruc ?? "").ConfigureAwait(false);
        }

        public async Task EliminarFacturaAsync(string factura, int codempresa)
        {
            await ServiceLocator.ArticuloProv3.EliminarFactura(factura ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the company code; any further work happens in the service.
        /// </summary>
        public async Task ActualizayEliminaAsync(int codempresa)
        {
            await ServiceLocator.ArticuloProv3.ActualizayElimina(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// These listing methods differ only in which service query they call. Each one replaces a
        /// null comprobante with "" and converts the result through TablaToDt.
        /// </summary>
        public async Task<DataTable> ObtenerProv4Async(int codempresa, string comprobante)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerProv4(codempresa, comprobante ?? "").ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerProv5Async(int codempresa, string comprobante)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerProv5(codempresa, comprobante ?? "").ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerProv_ComprasAsync(int codempresa, string comprobante)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerProv_Compras(codempresa, comprobante ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// fechaDesde and fechaHasta are passed on without checking their order or time part.
        /// </summary>
        public async Task<DataTable> ObtenerProv_Compras_PorRangoFechasAsync(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerProv_Compras_PorRangoFechas(codempresa, comprobante ?? "", fechaDesde, fechaHasta).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerProv4_PorRangoFechasAsync(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerProv4_PorRangoFechas(codempresa, comprobante ?? "", fechaDesde, fechaHasta).ConfigureAwait(false));
        }

        /// <summary>
        /// Returns the service's string as it is, with no null-to-"" step on the result.
        /// </summary>
        public async Task<string> ObtenerNombreAsync(string ruc)
        {
            return await ServiceLocator.ArticuloProv3.ObtenerNombre(ruc ?? "").ConfigureAwait(false);
        }

        /// <summary>
        /// pc and usuario default to "", which matches the blocking ObtenerSimilares overload when
        /// they are left out.
        /// </summary>
        public async Task<DataTable> ObtenerSimilaresAsync(int codempresa, string pc = "", string usuario = "")
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerSimilares(codempresa, pc ?? "", usuario ?? "").ConfigureAwait(false));
        }

        /// <summary>
        /// Returns the stored XML text as the service gives it; only ClaveAac is changed, from null
        /// to "".
        /// </summary>
        public async Task<string> ObtenerXMLAsync(string ClaveAac, int codempresa)
        {
            return await ServiceLocator.ArticuloProv3.ObtenerXML(ClaveAac ?? "", codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Calls the same service method as ObtenerRetencion and ObtenerRetencionAsync, so all
        /// three give the same table.
        /// </summary>
        public async Task<DataTable> ObtenerRetencionLegacyAsync(string factura, string tipoRetencion, int codempresa)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerRetencion(factura ?? "", tipoRetencion ?? "", codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// The input DTO goes through untouched, with no null replacement, and the result DTO is
        /// returned as is.
        /// </summary>
        public async Task<ArticuloProv3ImportarXmlLoteResultDto> ImportarXmlLoteAsync(ArticuloProv3ImportarXmlLoteInputDto input)
        {
            return await ServiceLocator.ArticuloProv3.ImportarXmlLote(input).ConfigureAwait(false);
        }

        // ============================================================
        // Propiedades
        // ============================================================

        public string codarticulo { get; set; }
        public string codarticulo2 { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// cantidad, costo, descuento and costoSinImpuesto are decimal here and are copied into the
        /// DTOs without rounding.
        /// </summary>
        public decimal cantidad { get; set; }
        public decimal costo { get; set; }
        public decimal descuento { get; set; }
        public string tarifa { get; set; }
        public decimal costoSinImpuesto { get; set; }
        /// <summary>
        /// Used by Agregar and AgregarAsync for a single item. In a batch, the first item's value
        /// also becomes the batch codempresa.
        /// </summary>
        public int codempresa { get; set; }

        /// <summary>
        /// Sets the string properties to "" so a new instance reads as empty text rather than null;
        /// the decimals and codempresa keep their default of 0.
        /// </summary>
        public ArticuloProv3()
        {
            codarticulo = "";
            codarticulo2 = "";
            nombre = "";
            tarifa = "";
        }

        // ============================================================
        // Sobrecargas sync para callers legacy (bloqueantes).
        // ============================================================

        public void Agregar(string pc, string usuario)
        {
            // Blocking form of AgregarAsync: GetAwaiter().GetResult() holds the calling thread
            // until the service call ends and rethrows its exception directly, not wrapped in an
            // AggregateException.
            ServiceLocator.ArticuloProv3.Agregar(new ArticuloProv3Dto
            {
                codarticulo = codarticulo ?? "",
                codarticulo2 = codarticulo2 ?? "",
                nombre = nombre ?? "",
                cantidad = cantidad,
                costo = costo,
                descuento = descuento,
                tarifa = tarifa ?? "",
                costoSinImpuesto = costoSinImpuesto,
                codempresa = codempresa,
                pc = pc ?? "",
                usuario = usuario ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// As in the async form, the codempresa argument hides the property.
        /// </summary>
        public void Eliminar(string pc, string usuario, int codempresa)
        {
            ServiceLocator.ArticuloProv3.Eliminar(pc ?? "", usuario ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks for the service table, then converts it with the same TablaToDt as the async
        /// form.
        /// </summary>
        public DataTable ObtenerTodos(string pc, string usuario, int codempresa)
        {
            var t = ServiceLocator.ArticuloProv3.ObtenerTodos(pc ?? "", usuario ?? "", codempresa).GetAwaiter().GetResult();
            return TablaToDt(t);
        }

        /// <summary>
        /// Builds the same six-column table as the async form, with no row when the service returns
        /// null.
        /// </summary>
        public DataTable ObtenerArticuloParametrizado_ConDatos(int codempresa)
        {
            var m = ServiceLocator.ArticuloProv3.ObtenerArticuloParametrizado_ConDatos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("articuloCero", typeof(string));
            dt.Columns.AddDedup("medidaCero", typeof(string));
            dt.Columns.AddDedup("ubicacionCero", typeof(string));
            dt.Columns.AddDedup("articuloIVA", typeof(string));
            dt.Columns.AddDedup("medidaIva", typeof(string));
            dt.Columns.AddDedup("ubicacionIva", typeof(string));
            if (m is not null)
            {
                dt.Rows.Add(m.articuloCero ?? "", m.medidaCero ?? "", m.ubicacionCero ?? "", m.articuloIVA ?? "", m.medidaIva ?? "", m.ubicacionIva ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking twin of AgregarProv4Async, with the same field mapping and null handling.
        /// </summary>
        public void AgregarProv4(string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa,
            string Factura, string xml, double IVA, int bloquear)
        {
            ServiceLocator.ArticuloProv3.AgregarProv4(new ArticuloProv4InsertDto
            {
                comprobante = comprobante ?? "",
                Documento = Documento ?? "",
                Ruc = Ruc ?? "",
                Emisor = Emisor ?? "",
                FechaEmi = FechaEmi ?? "",
                FechaAut = FechaAut ?? "",
                ClaveAac = ClaveAac ?? "",
                Receptor = Receptor ?? "",
                Total = Total,
                codempresa = codempresa,
                Factura = Factura ?? "",
                xml = xml ?? "",
                IVA = IVA,
                bloquear = bloquear
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking only, with no async form. It sends the document together with its tax bases by
        /// rate, IVA, IVA5 and the ICE amounts, then reports the service's outcome through
        /// resultado and mensaje.
        /// </summary>
        public void AgregarProv5(string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa,
            string Factura, string xml, double IVA, double IVA5, double baseIVA15, double baseIVA5,
            double baseIVACero, double baseIVA14, double baseIVA13, double baseIVA8, double ICE,
            double baseICE, out int resultado, out string mensaje)
        {
            var r = ServiceLocator.ArticuloProv3.AgregarProv5(new ArticuloProv5InsertDto
            {
                comprobante = comprobante ?? "",
                Documento = Documento ?? "",
                Ruc = Ruc ?? "",
                Emisor = Emisor ?? "",
                FechaEmi = FechaEmi ?? "",
                FechaAut = FechaAut ?? "",
                ClaveAac = ClaveAac ?? "",
                Receptor = Receptor ?? "",
                Total = Total,
                codempresa = codempresa,
                Factura = Factura ?? "",
                xml = xml ?? "",
                IVA = IVA,
                IVA5 = IVA5,
                baseIVA15 = baseIVA15,
                baseIVA5 = baseIVA5,
                baseIVACero = baseIVACero,
                baseIVA14 = baseIVA14,
                baseIVA13 = baseIVA13,
                baseIVA8 = baseIVA8,
                ICE = ICE,
                baseICE = baseICE
            }).GetAwaiter().GetResult();
            // The out values are set only after the service returns; if the call throws, the
            // exception reaches the caller and the outs are never read.
            resultado = r.Resultado;
            mensaje = r.Mensaje;
        }

        /// <summary>
        /// Takes the same ArticuloProv5InsertDto with the same mapping as AgregarProv5, but calls
        /// AgregarProvEMI on the service and reports its Resultado and Mensaje the same way.
        /// </summary>
        public void AgregarProvEMI(string comprobante, string Documento, string Ruc, string Emisor,
            string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa,
            string Factura, string xml, double IVA, double IVA5, double baseIVA15, double baseIVA5,
            double baseIVACero, double baseIVA14, double baseIVA13, double baseIVA8, double ICE,
            double baseICE, out int resultado, out string mensaje)
        {
            var r = ServiceLocator.ArticuloProv3.AgregarProvEMI(new ArticuloProv5InsertDto
            {
                comprobante = comprobante ?? "",
                Documento = Documento ?? "",
                Ruc = Ruc ?? "",
                Emisor = Emisor ?? "",
                FechaEmi = FechaEmi ?? "",
                FechaAut = FechaAut ?? "",
                ClaveAac = ClaveAac ?? "",
                Receptor = Receptor ?? "",
                Total = Total,
                codempresa = codempresa,
                Factura = Factura ?? "",
                xml = xml ?? "",
                IVA = IVA,
                IVA5 = IVA5,
                baseIVA15 = baseIVA15,
                baseIVA5 = baseIVA5,
                baseIVACero = baseIVACero,
                baseIVA14 = baseIVA14,
                baseIVA13 = baseIVA13,
                baseIVA8 = baseIVA8,
                ICE = ICE,
                baseICE = baseICE
            }).GetAwaiter().GetResult();
            resultado = r.Resultado;
            mensaje = r.Mensaje;
        }

        /// <summary>
        /// Blocking twin of AgregarArticuloParametrizadoAsync.
        /// </summary>
        public void AgregarArticuloParametrizado(string articuloCero, string articuloIVA,
            string articuloAux1, string articuloAux2, int codempresa)
        {
            ServiceLocator.ArticuloProv3.AgregarArticuloParametrizado(new ArticuloParametrizadoDto
            {
                articuloCero = articuloCero ?? "",
                articuloIVA = articuloIVA ?? "",
                articuloAux1 = articuloAux1 ?? "",
                articuloAux2 = articuloAux2 ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking twin of BloquearAsync; the bloqueo value goes through unchanged.
        /// </summary>
        public void Bloquear(int bloqueo, string clave, int codempresa)
        {
            ServiceLocator.ArticuloProv3.Bloquear(bloqueo, clave ?? "", codempresa).GetAwaiter().GetResult();
        }

        public void CargarCuentas(string clave, string cuenta, string cuenta2, string cuenta3,
            string centro, int codempresa)
        {
            ServiceLocator.ArticuloProv3.CargarCuentas(new ArticuloProv3CargarCuentasInputDto
            {
                clave = clave ?? "",
                cuenta = cuenta ?? "",
                cuenta2 = cuenta2 ?? "",
                cuenta3 = cuenta3 ?? "",
                centro = centro ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same rules as AgregarLoteAsync: an early return for a null or empty list, and the batch
        /// codempresa from the first item.
        /// </summary>
        public void AgregarLote(List<ArticuloProv3> items, string pc, string usuario)
        {
            if (items == null || items.Count == 0) return;
            ServiceLocator.ArticuloProv3.AgregarLote(new ArticuloProv3AgregarLoteInputDto
            {
                codempresa = items[0].codempresa,
                items = items.ConvertAll(x => new ArticuloProv3Dto
                {
                    codarticulo = x.codarticulo ?? "",
                    codarticulo2 = x.codarticulo2 ?? "",
                    nombre = x.nombre ?? "",
                    cantidad = x.cantidad,
                    costo = x.costo,
                    descuento = x.descuento,
                    tarifa = x.tarifa ?? "",
                    costoSinImpuesto = x.costoSinImpuesto,
                    codempresa = x.codempresa,
                    pc = pc ?? "",
                    usuario = usuario ?? ""
                })
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same rules as CargarCuentasLoteAsync, but the call blocks.
        /// </summary>
        public void CargarCuentasLote(List<ArticuloProv3CuentaItem> items)
        {
            if (items == null || items.Count == 0) return;
            ServiceLocator.ArticuloProv3.CargarCuentasLote(new ArticuloProv3CargarCuentasLoteInputDto
            {
                codempresa = items[0].codempresa,
                items = items.ConvertAll(x => new ArticuloProv3CargarCuentasInputDto
                {
                    clave = x.clave ?? "",
                    cuenta = x.cuenta ?? "",
                    cuenta2 = x.cuenta2 ?? "",
                    cuenta3 = x.cuenta3 ?? "",
                    centro = x.centro ?? "",
                    codempresa = x.codempresa
                })
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same five-column, at-most-one-row table as ObtenerArticuloParametrizadoAsync.
        /// </summary>
        public DataTable ObtenerArticuloParametrizado(int codempresa)
        {
            var m = ServiceLocator.ArticuloProv3.ObtenerArticuloParametrizado(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("articuloCero", typeof(string));
            dt.Columns.AddDedup("articuloIVA", typeof(string));
            dt.Columns.AddDedup("articuloAux1", typeof(string));
            dt.Columns.AddDedup("articuloAux2", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            if (m is not null)
            {
                dt.Rows.Add(m.articuloCero ?? "", m.articuloIVA ?? "", m.articuloAux1 ?? "", m.articuloAux2 ?? "", m.codempresa);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same rule as the async form: a negative service value gives an empty table, and any
        /// other value gives one row.
        /// </summary>
        public DataTable RevisarEstadoFactura(string ClaveAac, int codempresa)
        {
            var bloquear = ServiceLocator.ArticuloProv3.RevisarEstadoFactura(ClaveAac ?? "", codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("bloquear", typeof(int));
            if (bloquear >= 0) dt.Rows.Add(bloquear);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Only forwards to RevisarEstadoFactura, so it returns the same single bloquear column,
        /// not account data.
        /// </summary>
        public DataTable Cuentas(string ClaveAac, int codempresa)
        {
            return RevisarEstadoFactura(ClaveAac, codempresa);
        }

        public void DeleteProv4(string Documento)
        {
            ServiceLocator.ArticuloProv3.DeleteProv4(Documento ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking twin of DeleteProv4AllAsync, with the same DTO fields.
        /// </summary>
        public void DeleteProv4All(int codempresa, string comprobante, int mes, int anio)
        {
            ServiceLocator.ArticuloProv3.DeleteProv4All(new ArticuloProv3DeleteProv4AllInputDto
            {
                codempresa = codempresa,
                comprobante = comprobante ?? "",
                mes = mes,
                anio = anio
            }).GetAwaiter().GetResult();
        }

        public void Delete(int codempresa, string documento, string ruc)
        {
            ServiceLocator.ArticuloProv3.Delete(codempresa, documento ?? "", ruc ?? "").GetAwaiter().GetResult();
        }

        public void EliminarFactura(string factura, int codempresa)
        {
            ServiceLocator.ArticuloProv3.EliminarFactura(factura ?? "", codempresa).GetAwaiter().GetResult();
        }

        public void ActualizayElimina(int codempresa)
        {
            ServiceLocator.ArticuloProv3.ActualizayElimina(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The blocking listing methods below mirror their async twins; only the way they wait
        /// differs.
        /// </summary>
        public DataTable ObtenerProv4(int codempresa, string comprobante)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerProv4(codempresa, comprobante ?? "").GetAwaiter().GetResult());
        }

        public DataTable ObtenerProv5(int codempresa, string comprobante)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerProv5(codempresa, comprobante ?? "").GetAwaiter().GetResult());
        }

        public DataTable ObtenerProv_Compras(int codempresa, string comprobante)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerProv_Compras(codempresa, comprobante ?? "").GetAwaiter().GetResult());
        }

        public DataTable ObtenerProv_Compras_PorRangoFechas(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerProv_Compras_PorRangoFechas(codempresa, comprobante ?? "", fechaDesde, fechaHasta).GetAwaiter().GetResult());
        }

        public DataTable ObtenerProv4_PorRangoFechas(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerProv4_PorRangoFechas(codempresa, comprobante ?? "", fechaDesde, fechaHasta).GetAwaiter().GetResult());
        }

        public string ObtenerNombre(string ruc)
        {
            return ServiceLocator.ArticuloProv3.ObtenerNombre(ruc ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Always sends "" for pc and usuario, so it matches ObtenerSimilaresAsync called without
        /// those arguments.
        /// </summary>
        public DataTable ObtenerSimilares(int codempresa)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerSimilares(codempresa, "", "").GetAwaiter().GetResult());
        }

        public string ObtenerXML(string ClaveAac, int codempresa)
        {
            return ServiceLocator.ArticuloProv3.ObtenerXML(ClaveAac ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task directly instead of awaiting it, so no ConfigureAwait is
        /// applied and any failure shows up only when the caller awaits. It makes the same call as
        /// ObtenerXMLAsync.
        /// </summary>
        public Task<string> ObtenerXmlAsync(string claveAcceso, int codempresa)
        {
            return ServiceLocator.ArticuloProv3.ObtenerXML(claveAcceso ?? "", codempresa);
        }

        /// <summary>
        /// Returns the service task directly without awaiting it. Null key, pc and usuario values
        /// are replaced with "" before the DTO is sent.
        /// </summary>
        public Task<ArticuloProv3PrepararHomologacionResultDto> PrepararHomologacionAsync(string claveAcceso, int codempresa, string pc, string usuario)
        {
            return ServiceLocator.ArticuloProv3.PrepararHomologacion(new ArticuloProv3PrepararHomologacionInputDto
            {
                ClaveAcceso = claveAcceso ?? "",
                codempresa = codempresa,
                pc = pc ?? "",
                usuario = usuario ?? ""
            });
        }

        /// <summary>
        /// Like PrepararHomologacionAsync, but it sends the XML text itself instead of an access
        /// key; null text becomes "".
        /// </summary>
        public Task<ArticuloProv3PrepararHomologacionResultDto> PrepararHomologacionDesdeTextoAsync(string xmlTexto, int codempresa, string pc, string usuario)
        {
            return ServiceLocator.ArticuloProv3.PrepararHomologacionDesdeTexto(new ArticuloProv3PrepararHomologacionXmlInputDto
            {
                XmlTexto = xmlTexto ?? "",
                codempresa = codempresa,
                pc = pc ?? "",
                usuario = usuario ?? ""
            });
        }

        /// <summary>
        /// Blocking form of the retention lookup; its result matches both async forms.
        /// </summary>
        public DataTable ObtenerRetencion(string factura, string tipoRetencion, int codempresa)
        {
            return TablaToDt(ServiceLocator.ArticuloProv3.ObtenerRetencion(factura ?? "", tipoRetencion ?? "", codempresa).GetAwaiter().GetResult());
        }

        public async Task<DataTable> ObtenerRetencionAsync(string factura, string tipoRetencion, int codempresa)
        {
            return TablaToDt(await ServiceLocator.ArticuloProv3.ObtenerRetencion(factura ?? "", tipoRetencion ?? "", codempresa).ConfigureAwait(false));
        }

        // ============================================================
        // Helpers
        // ============================================================

        private static DataTable TablaToDt(ArticuloProv3TablaDto t)
        {
            // Turns the service's column list and row lists into a DataTable. A null DTO gives an
            // empty table with no columns. Columnas and Filas must not be null when the DTO is not
            // null, because the foreach loops read them directly.
            var dt = new DataTable();
            if (t is null) return dt;
            foreach (var col in t.Columnas)
            {
                // Columns are typed object because cells can hold different kinds, such as long,
                // double, bool, DateTime or string, even within one column.
                dt.Columns.AddDedup(col, typeof(object));
            }
            foreach (var fila in t.Filas)
            {
                // Each row array is sized to the column count. A row shorter than that leaves its
                // last slots null; a longer row loses its extra cells. For example, with 3 columns
                // a 2-value row leaves the third slot null, and a 4-value row drops the fourth
                // value.
                var valores = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                {
                    // Each cell goes through Unwrap so the DataTable holds plain values instead of
                    // JSON wrapper objects.
                    valores[i] = Unwrap(fila[i]);
                }
                dt.Rows.Add(valores);
            }
            // AcceptChanges leaves every row Unchanged, so the returned table shows no pending
            // inserts.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Turns a null cell into DBNull.Value, the value DataTable uses for database null.
            if (v is null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                // For a JsonElement, the JSON kind decides what .NET value comes back.
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Number:
                        // A number that fits in Int64 comes back as long; anything else comes back
                        // as double. For example, 42 gives 42L, 3.5 gives 3.5, and 1e20 is too
                        // large for long, so it gives a double.
                        if (je.TryGetInt64(out long l)) return l;
                        return je.GetDouble();
                    case System.Text.Json.JsonValueKind.String:
                        // A string that TryGetDateTime can parse, such as an ISO 8601 timestamp,
                        // comes back as DateTime; any other string, such as "ABC", stays a string.
                        // A null result from GetString becomes "".
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return je.GetString() ?? "";
                    default:
                        // Objects, arrays and any other kind come back as their raw JSON text, so
                        // nested data reaches the table as a string.
                        return je.GetRawText() ?? "";
                }
            }
            // Values that are not JsonElement go through unchanged.
            return v;
        }
    }
}
