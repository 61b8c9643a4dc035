/*
 * Turns guia-sub service lists into DataTables with fixed, typed schemas for WinForms forms, in
 * async and blocking variants. Each method declares its columns, then adds one row per DTO with
 * the values in exactly the column order, replacing null strings with empty strings. A null list
 * yields a table that has the columns but no rows.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Guia_sub
    {
        /// <summary>
        /// String properties default to empty strings, and the dates default to a fixed early date
        /// instead of DateTime.MinValue. The methods below read only their arguments and the
        /// service results, not these properties.
        /// </summary>
        public int codigo { get; set; }
        public int codempresa { get; set; }
        public decimal lbtotal { get; set; }
        public decimal lbpendientes { get; set; }
        public decimal totalVenta { get; set; }
        public string codaerolinea { get; set; } = "";
        public string codguiaM { get; set; } = "";
        public DateTime emision { get; set; } = new(1901, 1, 1);
        public DateTime final { get; set; } = new(1901, 1, 1);
        public string invoice { get; set; } = "";
        public DateTime fechainvoice { get; set; } = new(1901, 1, 1);
        public string estado { get; set; } = "";

        /// <summary>
        /// Builds the guide list for one company in a 12-column table. AcceptChanges is not called,
        /// so the rows stay in the Added state.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresaArg)
        {
            var lista = await ServiceLocator.GuiaSub.ObtenerTodos(codempresaArg).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(int));
            dt.Columns.AddDedup("Guia", typeof(string));
            dt.Columns.AddDedup("lbtotal", typeof(decimal));
            dt.Columns.AddDedup("lbpendientes", typeof(decimal));
            dt.Columns.AddDedup("totalVenta", typeof(decimal));
            dt.Columns.AddDedup("estado", typeof(string));
            dt.Columns.AddDedup("emision", typeof(DateTime));
            dt.Columns.AddDedup("final", typeof(DateTime));
            dt.Columns.AddDedup("invoice", typeof(string));
            dt.Columns.AddDedup("fechainvoice", typeof(DateTime));
            dt.Columns.AddDedup("codaerolinea", typeof(string));
            dt.Columns.AddDedup("codguiaM", typeof(string));
            if (lista is not null)
            {
                // Rows.Add is positional. If a column above is reordered or inserted, this
                // argument list must change the same way, or values land in the wrong column or
                // fail type conversion.
                foreach (var g in lista)
                    dt.Rows.Add(g.codigo, g.Guia ?? "", g.lbtotal, g.lbpendientes, g.totalVenta,
                                g.estado ?? "", g.emision, g.final, g.invoice ?? "", g.fechainvoice,
                                g.codaerolinea ?? "", g.codguiaM ?? "");
            }
            return dt;
        }

        /// <summary>
        /// Builds the selection lines for one quotation and company in a 15-column table, following
        /// the same positional-add rule.
        /// </summary>
        public async Task<DataTable> ObtenerTodosSeleccionAsync(int codcotizacion, int codempresaArg)
        {
            var lista = await ServiceLocator.GuiaSub
                .ObtenerTodosSeleccion(codcotizacion, codempresaArg)
                .ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codfactura", typeof(int));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(int));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("preciosec", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("totalsec", typeof(decimal));
            dt.Columns.AddDedup("codvendedordetalle", typeof(string));
            dt.Columns.AddDedup("descripciondetalle", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codlista", typeof(string));
            if (lista is not null)
            {
                // Example: a DTO with Nombre null and cantidad 3 yields a row with Nombre "" and
                // cantidad 3.
                foreach (var s in lista)
                    dt.Rows.Add(s.registro, s.codfactura, s.codarticulo ?? "", s.Nombre ?? "",
                                s.codalmacen ?? "", s.codmedida ?? "", s.cantidad, s.codimp ?? "",
                                s.preciosec, s.descuento, s.totalsec, s.codvendedordetalle ?? "",
                                s.descripciondetalle ?? "", s.porcdescuento, s.codlista ?? "");
            }
            return dt;
        }

        // Wrappers síncronos para los forms legacy de WinForms.
        public DataTable ObtenerTodos(int codempresaArg)
        {
            var lista = ServiceLocator.GuiaSub.ObtenerTodos(codempresaArg).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(int));
            dt.Columns.AddDedup("Guia", typeof(string));
            dt.Columns.AddDedup("lbtotal", typeof(decimal));
            dt.Columns.AddDedup("lbpendientes", typeof(decimal));
            dt.Columns.AddDedup("totalVenta", typeof(decimal));
            dt.Columns.AddDedup("estado", typeof(string));
            dt.Columns.AddDedup("emision", typeof(DateTime));
            dt.Columns.AddDedup("final", typeof(DateTime));
            dt.Columns.AddDedup("invoice", typeof(string));
            dt.Columns.AddDedup("fechainvoice", typeof(DateTime));
            dt.Columns.AddDedup("codaerolinea", typeof(string));
            dt.Columns.AddDedup("codguiaM", typeof(string));
            if (lista is not null)
            {
                foreach (var g in lista)
                    dt.Rows.Add(g.codigo, g.Guia ?? "", g.lbtotal, g.lbpendientes, g.totalVenta,
                                g.estado ?? "", g.emision, g.final, g.invoice ?? "", g.fechainvoice,
                                g.codaerolinea ?? "", g.codguiaM ?? "");
            }
            return dt;
        }

        /// <summary>
        /// Blocking copy of ObtenerTodosSeleccionAsync, with the same 15-column schema and the same
        /// row mapping.
        /// </summary>
        public DataTable ObtenerTodosSeleccion(int codcotizacion, int codempresaArg)
        {
            var lista = ServiceLocator.GuiaSub
                .ObtenerTodosSeleccion(codcotizacion, codempresaArg)
                .GetAwaiter()
                .GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codfactura", typeof(int));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(int));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("preciosec", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("totalsec", typeof(decimal));
            dt.Columns.AddDedup("codvendedordetalle", typeof(string));
            dt.Columns.AddDedup("descripciondetalle", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codlista", typeof(string));
            if (lista is not null)
            {
                // Null strings become "" here as well, which keeps the blocking and async tables
                // interchangeable.
                foreach (var s in lista)
                    dt.Rows.Add(s.registro, s.codfactura, s.codarticulo ?? "", s.Nombre ?? "",
                                s.codalmacen ?? "", s.codmedida ?? "", s.cantidad, s.codimp ?? "",
                                s.preciosec, s.descuento, s.totalsec, s.codvendedordetalle ?? "",
                                s.descripciondetalle ?? "", s.porcdescuento, s.codlista ?? "");
            }
            return dt;
        }
    }
}
