/*
 * Wraps ServiceLocator.Impuesto for tax rates and tax account settings. Most operations come in
 * both a blocking form, which calls GetAwaiter().GetResult(), and an async form. Lists returned by
 * the service are converted into DataTables whose column names and types are fixed by the private
 * converters. The properties inicio, fecha, tasa and codimp are used only by Agregar, through
 * BuildDto; every other method works from its parameters. The five-percent and eight-percent
 * account lookups swallow any exception and return "".
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Impuesto
    {
        public DateTime inicio { get; set; }
        public DateTime fecha { get; set; }
        public double tasa { get; set; }
        /// <summary>
        /// Starts as "" so BuildDto sends an empty code instead of null unless a caller assigns
        /// null.
        /// </summary>
        public string codimp { get; set; } = "";

        public Impuesto() { }

        /// <summary>
        /// Blocks on the service call and returns a table with the columns Codigo, Porc and
        /// Descripcion.
        /// </summary>
        public DataTable ObtenerTarifa_IVA()
        {
            return TarifaIvaToDt(ServiceLocator.Impuesto.ObtenerTarifa_IVA().GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTarifa_IVAAsync()
        {
            return TarifaIvaToDt(await ServiceLocator.Impuesto.ObtenerTarifa_IVA().ConfigureAwait(false));
        }

        /// <summary>
        /// Same service call and same table as ObtenerTarifa_IVAAsync under a second name, so both
        /// names must stay in step.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTarifaIvaAsync()
        {
            return TarifaIvaToDt(await ServiceLocator.Impuesto.ObtenerTarifa_IVA().ConfigureAwait(false));
        }

        /// <summary>
        /// Filtering by date gives the columns codimp, tasa and descripcion. The string overload
        /// instead gives codimp, tasa, inicio and fecha. The fecha parameter here is used, not the
        /// fecha property.
        /// </summary>
        public DataTable ObtenerTodos(DateTime fecha)
        {
            return VigenteToDt(ServiceLocator.Impuesto.ObtenerTodosPorFecha(fecha).GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(DateTime fecha)
        {
            return VigenteToDt(await ServiceLocator.Impuesto.ObtenerTodosPorFecha(fecha).ConfigureAwait(false));
        }

        /// <summary>
        /// Same call and same table as ObtenerTodosAsync(DateTime) under another name.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosLegacyAsync(DateTime fecha)
        {
            return VigenteToDt(await ServiceLocator.Impuesto.ObtenerTodosPorFecha(fecha).ConfigureAwait(false));
        }

        /// <summary>
        /// Filtering by code produces the full table built by FullToDt, including both DateTime
        /// columns.
        /// </summary>
        public DataTable ObtenerTodos(string codimp)
        {
            return FullToDt(ServiceLocator.Impuesto.ObtenerTodosPorCodimp(codimp).GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(string codimp)
        {
            return FullToDt(await ServiceLocator.Impuesto.ObtenerTodosPorCodimp(codimp).ConfigureAwait(false));
        }

        public double ObtenerTasa(DateTime fecha, string codimp)
        {
            return ServiceLocator.Impuesto.ObtenerTasa(fecha, codimp).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task without awaiting it, so no continuation is added and any
        /// failure is observed when the caller awaits.
        /// </summary>
        public System.Threading.Tasks.Task<double> ObtenerTasaAsync(DateTime fecha, string codimp)
        {
            return ServiceLocator.Impuesto.ObtenerTasa(fecha, codimp);
        }

        public async System.Threading.Tasks.Task<double> ObtenerTasaLegacyAsync(DateTime fecha, string codimp)
        {
            return await ServiceLocator.Impuesto.ObtenerTasa(fecha, codimp).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the service's int result through unchanged; its meaning is set by the service.
        /// </summary>
        public int Existe(DateTime fecha, string codimp)
        {
            return ServiceLocator.Impuesto.Existe(fecha, codimp).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<int> ExisteAsync(DateTime fecha, string codimp)
        {
            return await ServiceLocator.Impuesto.Existe(fecha, codimp).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the current property values, so callers must set codimp, tasa, inicio and fecha
        /// before calling.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Impuesto.Agregar(BuildDto()).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await ServiceLocator.Impuesto.Agregar(BuildDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes codimp before fecha, the reverse of Existe and ObtenerTasa, and does not read the
        /// instance properties.
        /// </summary>
        public void Eliminar(string codimp, DateTime fecha)
        {
            ServiceLocator.Impuesto.Eliminar(codimp, fecha).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task EliminarAsync(string codimp, DateTime fecha)
        {
            await ServiceLocator.Impuesto.Eliminar(codimp, fecha).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocks and returns five string columns, ending with CtaIva5porc.
        /// </summary>
        public DataTable ObtenerCuentaIvaCompra(int codempresa)
        {
            return CuentaIvaCompraToDt(ServiceLocator.Impuesto.ObtenerCuentaIvaCompra(codempresa).GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerCuentaIvaCompraAsync(int codempresa)
        {
            return CuentaIvaCompraToDt(await ServiceLocator.Impuesto.ObtenerCuentaIvaCompra(codempresa).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerCuentaIvaCompraLegacyAsync(int codempresa)
        {
            return CuentaIvaCompraToDt(await ServiceLocator.Impuesto.ObtenerCuentaIvaCompra(codempresa).ConfigureAwait(false));
        }

        public DataTable ObtenerCuentaICE(int codempresa)
        {
            return CuentaICEToDt(ServiceLocator.Impuesto.ObtenerCuentaICE(codempresa).GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerCuentaIceAsync(int codempresa)
        {
            return CuentaICEToDt(await ServiceLocator.Impuesto.ObtenerCuentaICE(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Same call and same table as ObtenerCuentaIceAsync; the two names differ only in the
        /// casing of ICE.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerCuentaICEAsync(int codempresa)
        {
            return CuentaICEToDt(await ServiceLocator.Impuesto.ObtenerCuentaICE(codempresa).ConfigureAwait(false));
        }

        public string ObtenerCuentaIvaPrincipalParam(int codempresa)
        {
            // A null result becomes "". Exceptions are not caught here, unlike the five-percent
            // lookup.
            return ServiceLocator.Impuesto.ObtenerCuentaIvaPrincipalParam(codempresa).GetAwaiter().GetResult() ?? "";
        }

        public string ObtenerCuentaIvaCincoPorcParam(int codempresa)
        {
            try
            {
                // The bare catch turns any failure, including HTTP and deserialization errors,
                // into "". A caller therefore cannot tell a failed lookup from an unset parameter.
                return ServiceLocator.Impuesto.ObtenerCuentaIvaCincoPorcParam(codempresa).GetAwaiter().GetResult() ?? "";
            }
            catch { return ""; }
        }

        public async System.Threading.Tasks.Task<string> ObtenerCuentaIvaPrincipalParamAsync(int codempresa)
        {
            // Async form of the principal account lookup; null becomes "" and errors still
            // propagate.
            return await ServiceLocator.Impuesto.ObtenerCuentaIvaPrincipalParam(codempresa).ConfigureAwait(false) ?? "";
        }

        public async System.Threading.Tasks.Task<string> ObtenerCuentaIvaCincoPorcParamAsync(int codempresa)
        {
            try { return await ServiceLocator.Impuesto.ObtenerCuentaIvaCincoPorcParam(codempresa).ConfigureAwait(false) ?? ""; }
            catch { return ""; }
        }

        public async System.Threading.Tasks.Task<string> ObtenerCuentaIvaOchoPorcParamAsync(int codempresa)
        {
            // Handles failures the same way as the five-percent lookup: a null result or any
            // exception yields "".
            try { return await ServiceLocator.Impuesto.ObtenerCuentaIvaOchoPorcParam(codempresa).ConfigureAwait(false) ?? ""; }
            catch { return ""; }
        }

        public void GuardarCuentaImpuesto(int codempresa, string codimp, string codcuentaactivo1)
        {
            // Blocks until the service stores the account code codcuentaactivo1 for the given tax
            // code and company.
            ServiceLocator.Impuesto.GuardarCuentaImpuesto(codempresa, codimp, codcuentaactivo1).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task GuardarCuentaImpuestoAsync(int codempresa, string codimp, string codcuentaactivo1)
        {
            await ServiceLocator.Impuesto.GuardarCuentaImpuesto(codempresa, codimp, codcuentaactivo1).ConfigureAwait(false);
        }

        // --- Helpers DataTable ---

        private ImpuestoDto BuildDto()
        {
            // Copies the four instance properties as they are at call time; no validation happens
            // in this class.
            return new ImpuestoDto { codimp = codimp, tasa = tasa, inicio = inicio, fecha = fecha };
        }

        private static DataTable TarifaIvaToDt(List<ImpuestoTarifaIvaDto> lista)
        {
            var dt = new DataTable();
            // Rows.Add assigns values by position, so the order of these columns must match the
            // order of the values added to each row below.
            DataColumnDedupExtensions.AddDedup(dt.Columns, "Codigo", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "Porc", typeof(double));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "Descripcion", typeof(string));
            // A null list still yields a table with all three columns and no rows, so code that
            // binds by column name keeps working.
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Porc, x.Descripcion ?? "");
            return dt;
        }

        private static DataTable VigenteToDt(List<ImpuestoVigenteDto> lista)
        {
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codimp", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "tasa", typeof(double));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripcion", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.codimp ?? "", x.tasa, x.descripcion ?? "");
            return dt;
        }

        private static DataTable FullToDt(List<ImpuestoDto> lista)
        {
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codimp", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "tasa", typeof(double));
            // The DateTime columns receive x.inicio and x.fecha exactly as the DTO carries them.
            DataColumnDedupExtensions.AddDedup(dt.Columns, "inicio", typeof(DateTime));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "fecha", typeof(DateTime));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.codimp ?? "", x.tasa, x.inicio, x.fecha);
            return dt;
        }

        private static DataTable CuentaIvaCompraToDt(List<ImpuestoCuentaIvaCompraDto> lista)
        {
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codcuentaactivo1", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "cuentaactivo1", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descuento", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "cuentadescuento", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "CtaIva5porc", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.codcuentaactivo1 ?? "", x.cuentaactivo1 ?? "", x.descuento ?? "", x.cuentadescuento ?? "", x.CtaIva5porc ?? "");
            return dt;
        }

        private static DataTable CuentaICEToDt(List<ImpuestoCuentaICEDto> lista)
        {
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codcuentaactivo1", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "cuentaactivo1", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.codcuentaactivo1 ?? "", x.cuentaactivo1 ?? "");
            return dt;
        }
    }
}
