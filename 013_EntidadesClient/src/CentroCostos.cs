/*
 * Wraps the cost-center remote service for callers that work with DataTables and plain instance
 * properties. Each read method awaits or blocks on a call to ServiceLocator.CentroCostos and
 * copies the returned DTO list into a new DataTable, turning null string fields into empty
 * strings. All combo-style lists pass through CboToDataTable. Most async members have a blocking
 * twin that waits with GetAwaiter().GetResult(). An instance is loaded by key through the
 * constructor or CreateAsync, which fill the properties via CopyFrom; Agregar and Modificar send
 * those same properties back through ToWriteDto, so they must be set before writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Centro de costos (capa Client).
    /// Acceso a datos mediante llamadas al API a través de
    /// ServiceLocator.CentroCostos. La firma y la forma de
    /// retorno (DataTable para los listados, bool/int para los escalares)
    /// se conservan para no romper los consumidores WinForms.
    /// </summary>
    public class CentroCostos
    {
        // ==========================================================
        // PATRÓN ASYNC
        // Naming: ObtenerXAsync, GuardarAsync, EliminarAsync, etc.
        // ==========================================================


            public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            {
                // ConfigureAwait(false) lets the table building below run off the caller's
                // captured context, such as a WinForms UI thread.
                var lista = await ServiceLocator.CentroCostos
                    .ObtenerTodos(codempresa).ConfigureAwait(false);

                // Column order here must match the Rows.Add argument order below: code,
                // description, dui.
                var dt = new DataTable();
                dt.Columns.AddDedup("codcentrocostos", typeof(string));
                dt.Columns.AddDedup("descripcion", typeof(string));
                dt.Columns.AddDedup("dui", typeof(string));

                // A null list yields an empty table that still has all three columns, so bound
                // grids keep their layout.
                if (lista != null)
                {
                    foreach (var d in lista)
                    {
                        // Null DTO strings become empty strings, so these cells never hold DBNull;
                        // rows stay in the Added state because AcceptChanges is not called.
                        dt.Rows.Add(
                            d.codcentrocostos ?? string.Empty,
                            d.descripcion ?? string.Empty,
                            d.dui ?? string.Empty
                        );
                    }
                }
                return dt;
            }


            public async Task<DataTable> CboAsync(int codempresa)
            {
                var lista = await ServiceLocator.CentroCostos
                    .Cbo(codempresa).ConfigureAwait(false);
                // Shares CboToDataTable with Cbo and the other combo loaders, giving the same
                // Codigo and Nombre columns.
                return CboToDataTable(lista);
            }


            public async Task<DataTable> CboCentrosLegacyAsync(int codempresa)
            {
                // Calls the same CboCentros service method as CboCentrosAsync and CboCentros; only
                // the method name differs.
                var lista = await ServiceLocator.CentroCostos
                    .CboCentros(codempresa).ConfigureAwait(false);
                return CboToDataTable(lista);
            }


            public async Task<DataTable> ObtenerCentrosAsync(int codempresa)
            {
                var lista = await ServiceLocator.CentroCostos
                    .ObtenerCentros(codempresa).ConfigureAwait(false);

                // Uses the same Codigo and Nombre DTO fields as the combo lists, but exposes them
                // under the columns codcentrocostos and Centro.
                var dt = new DataTable();
                dt.Columns.AddDedup("codcentrocostos", typeof(string));
                dt.Columns.AddDedup("Centro", typeof(string));

                if (lista != null)
                {
                    foreach (var d in lista)
                    {
                        dt.Rows.Add(d.Codigo ?? string.Empty, d.Nombre ?? string.Empty);
                    }
                }
                return dt;
            }


            public async Task<DataTable> ObtenerTodosGridControlAsync(int codempresa)
            {
                var lista = await ServiceLocator.CentroCostos
                    .ObtenerTodosGridControl(codempresa).ConfigureAwait(false);

                // Conteo and Valor are typed int and double columns, so DataTable converts each
                // DTO value to that type when the row is added.
                var dt = new DataTable();
                dt.Columns.AddDedup("Codigo", typeof(string));
                dt.Columns.AddDedup("Nombre", typeof(string));
                dt.Columns.AddDedup("Conteo", typeof(int));
                dt.Columns.AddDedup("Valor", typeof(double));

                if (lista != null)
                {
                    foreach (var d in lista)
                    {
                        dt.Rows.Add(
                            d.Codigo ?? string.Empty,
                            d.Nombre ?? string.Empty,
                            d.Conteo,
                            d.Valor
                        );
                    }
                }
                return dt;
            }


            public async Task<bool> ExisteRegAsync(string codcentrocostos, int codempresa)
            {
                // Returns the service's answer unchanged, with no local check of the code or
                // company.
                return await ServiceLocator.CentroCostos
                    .ExisteReg(codcentrocostos, codempresa).ConfigureAwait(false);
            }


            public async Task<DataTable> BuscarAsync(int codempresa, string termino)
            {
                // The search is sent as one DTO carrying the company and the raw search term.
                var lista = await ServiceLocator.CentroCostos.Buscar(new CentroCostosBuscarInputDto
                {
                    codempresa = codempresa,
                    termino = termino
                }).ConfigureAwait(false);

                var dt = new DataTable();
                dt.Columns.AddDedup("codcentrocostos", typeof(string));
                dt.Columns.AddDedup("descripcion", typeof(string));
                dt.Columns.AddDedup("dui", typeof(string));

                foreach (var d in lista)
                {
                    dt.Rows.Add(
                        d.codcentrocostos ?? string.Empty,
                        d.descripcion ?? string.Empty,
                        d.dui ?? string.Empty
                    );
                }
                // AcceptChanges marks every added row Unchanged, so GetChanges on this table
                // returns null until the rows are edited; the other list builders leave rows as
                // Added.
                dt.AcceptChanges();
                return dt;
            }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.CentroCostos
                .CantReg(codempresa).ConfigureAwait(false);
        }

            // ---------- ESCRITURA ----------
            public async Task AgregarAsync()
            {
                // ToWriteDto snapshots the property values at call time, so codcentrocostos,
                // codempresa, descripcion and dui must be filled first.
                await ServiceLocator.CentroCostos.Agregar(ToWriteDto()).ConfigureAwait(false);
            }

            public async Task ModificarAsync()
            {
                // Sends the same snapshot as AgregarAsync, only to the service's Modificar call.
                await ServiceLocator.CentroCostos.Modificar(ToWriteDto()).ConfigureAwait(false);
            }

            public async Task EliminarAsync(string codcentrocostos, int codempresa)
            {
                // Deletes by the explicit key arguments; the instance's own properties are neither
                // used nor cleared.
                await ServiceLocator.CentroCostos.Eliminar(codcentrocostos, codempresa).ConfigureAwait(false);
            }



            /// <summary>
            /// Inicializa la instancia en async a partir de la API.
            /// Uso: <c>var obj = await CentroCostos.CreateAsync(codcentrocostos, codempresa)</c>.
            /// PATRÓN TAP: análogo al constructor "CentroCostos(args)" pero async real.
            /// </summary>
            private async Task InitializeFromApiAsync1(string codcentrocostos, int codempresa)
                {
                    // A blank code or a company of zero or less skips the call and leaves the
                    // instance at its defaults: empty strings and codempresa 0.
                    if (string.IsNullOrWhiteSpace(codcentrocostos) || codempresa <= 0)
                        return;

                    // A null result also leaves the defaults, so a missing record and skipped
                    // input look the same to the caller.
                    var d = await ServiceLocator.CentroCostos.Top1(codcentrocostos, codempresa).ConfigureAwait(false);

                    if (d != null)
                        CopyFrom(d);
                }
///<summary>
/// Patrón factory async que reemplaza el ctor con argumentos.
/// Uso: <c>var obj = await CentroCostos.CreateAsync(codigo, codempresa)</c>
/// </summary>
public static async Task<CentroCostos> CreateAsync(string codcentrocostos, int codempresa)
{
    // The empty constructor is used so no blocking call is made; loading happens only in the
    // awaited initializer.
    var instance = new CentroCostos();
    await instance.InitializeFromApiAsync1(codcentrocostos, codempresa).ConfigureAwait(false);
    return instance;
}












        /// <summary>
        /// Company number; stays 0 until set or loaded and is sent as is by ToWriteDto.
        /// </summary>
        public int codempresa { get; set; }
        /// <summary>
        /// String properties start empty rather than null, matching what CopyFrom stores for null
        /// DTO fields.
        /// </summary>
        public string codcentrocostos { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string dui { get; set; } = "";

        public CentroCostos() { }

        /// <summary>
        /// Blocking counterpart of CreateAsync with the same validation and Top1 lookup; the
        /// calling thread waits for the response and any failure is thrown from the constructor.
        /// </summary>
        public CentroCostos(string codcentrocostos, int codempresa)
        {
            // Validación defensiva de parámetros
            if (string.IsNullOrWhiteSpace(codcentrocostos) || codempresa <= 0)
                return;

            var d = ServiceLocator.CentroCostos.Top1(codcentrocostos, codempresa).GetAwaiter().GetResult();

            if (d != null)
                CopyFrom(d);
        }

        // ---------- LECTURA ----------------------------------------------
        public DataTable ObtenerTodos(int codempresa)
        {
            // GetAwaiter().GetResult() blocks until the call finishes and rethrows its exception
            // directly, not wrapped in AggregateException.
            var lista = ServiceLocator.CentroCostos
                .ObtenerTodos(codempresa).GetAwaiter().GetResult();

            // Mantengo misma forma de DataTable para no romper UI
            var dt = new DataTable();
            // Same columns and null handling as ObtenerTodosAsync, so both return interchangeable
            // tables.
            dt.Columns.AddDedup("codcentrocostos", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("dui", typeof(string));

            if (lista != null)
            {
                foreach (var d in lista)
                {
                    dt.Rows.Add(
                        d.codcentrocostos ?? string.Empty,
                        d.descripcion ?? string.Empty,
                        d.dui ?? string.Empty
                    );
                }
            }
            return dt;
        }


        public DataTable Cbo(int codempresa)
        {
            var lista = ServiceLocator.CentroCostos
                .Cbo(codempresa).GetAwaiter().GetResult();
            // DTO {Codigo,Nombre} -> DataTable (columnas Codigo|string, Nombre|string)
            return CboToDataTable(lista);
        }


        public DataTable CboCentros(int codempresa)
        {
            var lista = ServiceLocator.CentroCostos
                .CboCentros(codempresa).GetAwaiter().GetResult();
            return CboToDataTable(lista);
        }


        /// <summary>
        /// Identical in behavior to CboCentrosLegacyAsync.
        /// </summary>
        public async Task<DataTable> CboCentrosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CentroCostos
                .CboCentros(codempresa).ConfigureAwait(false);
            return CboToDataTable(lista);
        }


        public DataTable ObtenerCentros(int codempresa)
        {
            // Blocking version of ObtenerCentrosAsync with the same codcentrocostos and Centro
            // columns.
            var lista = ServiceLocator.CentroCostos
                .ObtenerCentros(codempresa).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("codcentrocostos", typeof(string));
            dt.Columns.AddDedup("Centro", typeof(string));

            if (lista != null)
            {
                foreach (var d in lista)
                {
                    dt.Rows.Add(d.Codigo ?? string.Empty, d.Nombre ?? string.Empty);
                }
            }
            return dt;
        }


        public DataTable ObtenerTodosGridControl(int codempresa)
        {
            // Blocking version of ObtenerTodosGridControlAsync; column names and types match it.
            var lista = ServiceLocator.CentroCostos
                .ObtenerTodosGridControl(codempresa).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Conteo", typeof(int));
            dt.Columns.AddDedup("Valor", typeof(double));

            if (lista != null)
            {
                foreach (var d in lista)
                {
                    dt.Rows.Add(
                        d.Codigo ?? string.Empty,
                        d.Nombre ?? string.Empty,
                        d.Conteo,
                        d.Valor
                    );
                }
            }
            return dt;
        }


        public bool ExisteReg(string codcentrocostos, int codempresa)
        {
            return ServiceLocator.CentroCostos
                .ExisteReg(codcentrocostos, codempresa).GetAwaiter().GetResult();
        }


        public DataTable Buscar(int codempresa, string termino)
        {
            // Blocking form of BuscarAsync, with the same input DTO and the same AcceptChanges
            // step.
            var lista = ServiceLocator.CentroCostos.Buscar(new CentroCostosBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("codcentrocostos", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("dui", typeof(string));

            foreach (var d in lista)
            {
                dt.Rows.Add(
                    d.codcentrocostos ?? string.Empty,
                    d.descripcion ?? string.Empty,
                    d.dui ?? string.Empty
                );
            }
            dt.AcceptChanges();
            return dt;
        }


        // ---------- Helpers privados ----------

        private void CopyFrom(CentroCostosDto d)
        {
            // Each null string from the DTO becomes an empty string; a DTO with descripcion null
            // leaves descripcion as empty, while codempresa is copied as is.
            this.codcentrocostos = d.codcentrocostos ?? "";
            this.descripcion = d.descripcion ?? "";
            this.codempresa = d.codempresa;
            this.dui = d.dui ?? "";
        }

        /// <summary>
        /// Convierte List&lt;CentroCostosCboDto&gt; a DataTable con columnas "Codigo" y "Nombre".
        /// </summary>
        private static DataTable CboToDataTable(List<CentroCostosCboDto> lista)
        {
            // Builds the two-column Codigo/Nombre table for every combo loader here; a null list
            // gives an empty table with both columns.
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));

            if (lista != null)
            {
                foreach (var d in lista)
                {
                    dt.Rows.Add(d.Codigo ?? string.Empty, d.Nombre ?? string.Empty);
                }
            }
            return dt;
        }
    

        public int CantReg(int codempresa)
        {
            return ServiceLocator.CentroCostos
                .CantReg(codempresa).GetAwaiter().GetResult();
        }

        // ---------- ESCRITURA ----------

        public void Agregar()
        {
            // Blocks until the service finishes the write; a failure surfaces here as the
            // service's exception.
            ServiceLocator.CentroCostos
                .Agregar(ToWriteDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.CentroCostos
                .Modificar(ToWriteDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Like EliminarAsync, uses only the given key and not the instance properties.
        /// </summary>
        public void Eliminar(string codcentrocostos, int codempresa)
        {
            ServiceLocator.CentroCostos
                .Eliminar(codcentrocostos, codempresa).GetAwaiter().GetResult();
        }


        // ---------- Helpers de escritura ----------

        private CentroCostosWriteDto ToWriteDto()
        {
            // The null guards cover null assigned through the public setters; dui set to null is
            // sent as an empty string.
            return new CentroCostosWriteDto
            {
                codcentrocostos = this.codcentrocostos ?? string.Empty,
                descripcion = this.descripcion ?? string.Empty,
                codempresa = this.codempresa,
                dui = this.dui ?? string.Empty
            };
        }


        /// <summary>
        /// Exposes CboToDataTable to other classes in the assembly; the result has the same
        /// Codigo/Nombre layout.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(List<CentroCostosCboDto> lista)
        {
            return CboToDataTable(lista);
        }
    }

}
