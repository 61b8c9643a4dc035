/*
 * Adapts the DUI expense catalog service into DataTables with Codigo and Nombre string columns for
 * binding. All three public entry points fetch the list from ServiceLocator.DuiGastos and convert
 * it through CboToDt. Only CboGasto blocks the caller while waiting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DuiGastos
    {
        public string codgasto { get; set; } = "";
        public string descripcion { get; set; } = "";

        public DuiGastos() { }

        /// <summary>Compatibilidad sync: evitar en UI; preferir <see cref="CboGastoAsync"/>.</summary>
        public DataTable CboGasto()
        {
            // Blocks the calling thread until the request finishes, and rethrows its exception
            // directly instead of wrapping it in an AggregateException.
            var lista = ServiceLocator.DuiGastos.CboGasto().GetAwaiter().GetResult();
            return CboToDt(lista);
        }

        public async Task<DataTable> CboGastoLegacyAsync()
        {
            var lista = await ServiceLocator.DuiGastos.CboGasto().ConfigureAwait(false);
            return CboToDt(lista);
        }

        public async Task<DataTable> CboGastoAsync()
        {
            var lista = await ServiceLocator.DuiGastos.CboGasto().ConfigureAwait(false);
            return CboToDt(lista);
        }

        private static DataTable CboToDt(List<DuiGastosCboDto>? lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            // A null list still returns the table with both columns and no rows, and null fields
            // in an item become empty strings.
            if (lista is not null)
            {
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }
            return dt;
        }

        internal static DataTable MovBancoCatalogo_ToDataTable(List<DuiGastosCboDto>? lista) => CboToDt(lista);
    }
}
