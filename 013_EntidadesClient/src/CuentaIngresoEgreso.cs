/*
 * Holds one record keyed by a code and a company number, and hands every read and write for such
 * records to ServiceLocator.CuentaIngresoEgreso, turning the DTOs it gets back into DataTable or
 * DataSet objects for callers. Each operation comes in a pair: the plain method blocks on the
 * service task with GetAwaiter().GetResult(), while the Async twin awaits it with
 * ConfigureAwait(false), and both share the same shaping code. The instance properties are the
 * shared state: the loading constructor or CreateAsync fill them through CopyFrom, and Agregar and
 * Modificar send them back through ToUpsertDto, so the properties must be set before those calls.
 * Generic tables from the service pass through Unwrap, which turns JSON elements into plain .NET
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// An instance carries one record's fields and also serves as the entry point for queries, but
    /// the query methods ignore the instance state and take the company number and code as
    /// arguments.
    /// </summary>
    public class CuentaIngresoEgreso
    {
        #region propiedades & init

        /// <summary>
        /// The string properties start empty, and CopyFrom and ToUpsertDto both replace null with
        /// an empty string, so a loaded record or an outgoing upsert carries empty text rather than
        /// null.
        /// </summary>
        public string codcuentaingresoegreso { get; set; } = "";
        public string nombre { get; set; } = "";
        public string codcuenta { get; set; } = "";
        public string codtipo { get; set; } = "";
        /// <summary>
        /// ctaempleado and pagoproveedor are copied in and sent out as plain integers, with no
        /// range check anywhere in this class.
        /// </summary>
        public int ctaempleado { get; set; }
        public int pagoproveedor { get; set; }
        /// <summary>
        /// codempresa stays 0 until a load succeeds; the loading constructor and
        /// InitializeFromApiAsync treat 0 or a negative value as no company and skip the lookup.
        /// </summary>
        public int codempresa { get; set; }

        /// <summary>
        /// Leaves every property at its default, empty strings and zeros, and makes no service
        /// call; CreateAsync starts from this constructor and fills it afterwards.
        /// </summary>
        public CuentaIngresoEgreso() { }

        /// <summary>
        /// Loads synchronously: a blank code or a company number of 0 or less returns early, and a
        /// null result from the service also leaves the defaults, so a missing record is not
        /// reported and callers simply see empty fields.
        /// </summary>
        public CuentaIngresoEgreso(string codcuentaingresoegreso, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcuentaingresoegreso) || codempresa <= 0)
                return;
            // Blocks the calling thread until Top1 completes; an exception thrown by the service
            // task is rethrown here directly rather than wrapped in an AggregateException.
            var dto = ServiceLocator.CuentaIngresoEgreso.Top1(codcuentaingresoegreso, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                CopyFrom(dto);
        }

        /// <summary>
        /// Same guard and copy as the loading constructor, but awaited; it is private and reached
        /// only through CreateAsync.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(string codcuentaingresoegreso, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codcuentaingresoegreso) || codempresa <= 0)
                return;
            var dto = await ServiceLocator.CuentaIngresoEgreso.Top1(codcuentaingresoegreso, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Async counterpart of the loading constructor: it builds an empty instance and then fills
        /// it, because a constructor cannot await. With a blank code or codempresa 0 the returned
        /// object keeps its defaults.
        /// </summary>
        public static async System.Threading.Tasks.Task<CuentaIngresoEgreso> CreateAsync(string codcuentaingresoegreso, int codempresa)
        {
            var instance = new CuentaIngresoEgreso();
            await instance.InitializeFromApiAsync(codcuentaingresoegreso, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion

        #region consultas

        /// <summary>
        /// Lists the company's records as a nine-column table. Values go in by position, so the
        /// column order declared here must match the argument order in Rows.Add. A null list gives
        /// a table with columns and no rows, and the rows stay in the Added state because
        /// AcceptChanges is not called.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.CuentaIngresoEgreso.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuentaingresoegreso", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("nombrecuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            dt.Columns.AddDedup("ctaempleado", typeof(int));
            dt.Columns.AddDedup("pagoproveedor", typeof(int));
            if (lista != null)
            {
                foreach (var d in lista)
                {
                    // Nine values for nine columns, in declaration order; null strings become
                    // empty so the string columns hold no DBNull.
                    dt.Rows.Add(
                        d.codcuentaingresoegreso ?? "",
                        d.nombre ?? "",
                        d.codcuenta ?? "",
                        d.codtipo ?? "",
                        d.nombrecuenta ?? "",
                        d.codempresa,
                        d.descripcioncuenta ?? "",
                        d.ctaempleado,
                        d.pagoproveedor
                    );
                }
            }
            return dt;
        }

        /// <summary>
        /// Same schema and rules as ObtenerTodos; when one of the two changes, the other has to
        /// change with it, or sync and async callers get different tables.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaIngresoEgreso.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuentaingresoegreso", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("nombrecuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("descripcioncuenta", typeof(string));
            dt.Columns.AddDedup("ctaempleado", typeof(int));
            dt.Columns.AddDedup("pagoproveedor", typeof(int));
            if (lista != null)
            {
                foreach (var d in lista)
                {
                    dt.Rows.Add(
                        d.codcuentaingresoegreso ?? "",
                        d.nombre ?? "",
                        d.codcuenta ?? "",
                        d.codtipo ?? "",
                        d.nombrecuenta ?? "",
                        d.codempresa,
                        d.descripcioncuenta ?? "",
                        d.ctaempleado,
                        d.pagoproveedor
                    );
                }
            }
            return dt;
        }

        /// <summary>
        /// Movement rows keep the Tipo column (incluyeTipo is true); the employee variant below
        /// leaves it out.
        /// </summary>
        public DataTable ObtenerTodosMovimientos(int codempresa)
        {
            var lista = ServiceLocator.CuentaIngresoEgreso.ObtenerTodosMovimientos(codempresa).GetAwaiter().GetResult();
            return MovToDt(lista, true);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosMovimientosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaIngresoEgreso.ObtenerTodosMovimientos(codempresa).ConfigureAwait(false);
            return MovToDt(lista, true);
        }

        /// <summary>
        /// Shaped by MovToDt with incluyeTipo false, so the table has four columns: CodCta, Nombre,
        /// Cuenta and NombreCta.
        /// </summary>
        public DataTable ObtenerTodosMovimientosEmpleados(int codempresa)
        {
            var lista = ServiceLocator.CuentaIngresoEgreso.ObtenerTodosMovimientosEmpleados(codempresa).GetAwaiter().GetResult();
            return MovToDt(lista, false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosMovimientosEmpleadosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaIngresoEgreso.ObtenerTodosMovimientosEmpleados(codempresa).ConfigureAwait(false);
            return MovToDt(lista, false);
        }

        /// <summary>
        /// Returns only code, name and account columns for the records the service matches on
        /// nombre; this class does no filtering of its own.
        /// </summary>
        public DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            var lista = ServiceLocator.CuentaIngresoEgreso.ObtenerTodosNombre(nombre, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuentaingresoegreso", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            if (lista != null)
            {
                foreach (var d in lista)
                    dt.Rows.Add(d.codcuentaingresoegreso ?? "", d.nombre ?? "", d.codcuenta ?? "");
            }
            return dt;
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosNombreAsync(string nombre, int codempresa)
        {
            var lista = await ServiceLocator.CuentaIngresoEgreso.ObtenerTodosNombre(nombre, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codcuentaingresoegreso", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            if (lista != null)
            {
                foreach (var d in lista)
                    dt.Rows.Add(d.codcuentaingresoegreso ?? "", d.nombre ?? "", d.codcuenta ?? "");
            }
            return dt;
        }

        /// <summary>
        /// ExisteReg and the two ExistenMovimientos pairs below return the service's answer
        /// unchanged and add no local checks on the code or the company number.
        /// </summary>
        public bool ExisteReg(string codcuentaingresoegreso, int codempresa)
        {
            return ServiceLocator.CuentaIngresoEgreso.ExisteReg(codcuentaingresoegreso, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codcuentaingresoegreso, int codempresa)
        {
            return await ServiceLocator.CuentaIngresoEgreso.ExisteReg(codcuentaingresoegreso, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Each of these asks a separate service query for the given code and company and relays
        /// its boolean result.
        /// </summary>
        public bool ExistenMovimientosCja(string codcuentaingresoegreso, int codempresa)
        {
            return ServiceLocator.CuentaIngresoEgreso.ExistenMovimientosCja(codcuentaingresoegreso, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<bool> ExistenMovimientosCjaAsync(string codcuentaingresoegreso, int codempresa)
        {
            return await ServiceLocator.CuentaIngresoEgreso.ExistenMovimientosCja(codcuentaingresoegreso, codempresa).ConfigureAwait(false);
        }

        public bool ExistenMovimientosBco(string codcuentaingresoegreso, int codempresa)
        {
            return ServiceLocator.CuentaIngresoEgreso.ExistenMovimientosBco(codcuentaingresoegreso, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<bool> ExistenMovimientosBcoAsync(string codcuentaingresoegreso, int codempresa)
        {
            return await ServiceLocator.CuentaIngresoEgreso.ExistenMovimientosBco(codcuentaingresoegreso, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// The string from the service is returned as it comes, with no parsing or null handling
        /// here.
        /// </summary>
        public string ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.CuentaIngresoEgreso.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<string> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.CuentaIngresoEgreso.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Column types in the result are inferred by ToDtTipado from the returned values, so a
        /// given column may come back as string or object depending on the data.
        /// </summary>
        public DataTable SugerirVinculacionNomina(int codempresa)
        {
            return ToDtTipado(ServiceLocator.CuentaIngresoEgreso.SugerirVinculacionNomina(codempresa).GetAwaiter().GetResult());
        }

        public async System.Threading.Tasks.Task<DataTable> SugerirVinculacionNominaAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.CuentaIngresoEgreso.SugerirVinculacionNomina(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Searches by termino and returns six columns. Unlike ObtenerTodos it calls AcceptChanges
        /// at the end, so rows arrive in the Unchanged state and GetChanges only reports edits made
        /// after the search.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.CuentaIngresoEgreso.Buscar(new CuentaIngresoEgresoBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();

            var d = new DataTable();
            d.Columns.AddDedup("codcuentaingresoegreso", typeof(string));
            d.Columns.AddDedup("nombre", typeof(string));
            d.Columns.AddDedup("codcuenta", typeof(string));
            d.Columns.AddDedup("nombrecuenta", typeof(string));
            d.Columns.AddDedup("codempresa", typeof(int));
            d.Columns.AddDedup("descripcioncuenta", typeof(string));

            foreach (var dto in lista)
            {
                d.Rows.Add(
                    dto.codcuentaingresoegreso ?? "",
                    dto.nombre ?? "",
                    dto.codcuenta ?? "",
                    dto.nombrecuenta ?? "",
                    dto.codempresa,
                    dto.descripcioncuenta ?? ""
                );
            }
            d.AcceptChanges();
            return d;
        }

        public async System.Threading.Tasks.Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var lista = await ServiceLocator.CuentaIngresoEgreso.Buscar(new CuentaIngresoEgresoBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).ConfigureAwait(false);

            var d = new DataTable();
            d.Columns.AddDedup("codcuentaingresoegreso", typeof(string));
            d.Columns.AddDedup("nombre", typeof(string));
            d.Columns.AddDedup("codcuenta", typeof(string));
            d.Columns.AddDedup("nombrecuenta", typeof(string));
            d.Columns.AddDedup("codempresa", typeof(int));
            d.Columns.AddDedup("descripcioncuenta", typeof(string));
            foreach (var dto in lista)
            {
                d.Rows.Add(
                    dto.codcuentaingresoegreso ?? "",
                    dto.nombre ?? "",
                    dto.codcuenta ?? "",
                    dto.nombrecuenta ?? "",
                    dto.codempresa,
                    dto.descripcioncuenta ?? ""
                );
            }
            d.AcceptChanges();
            return d;
        }

        /// <summary>
        /// The count comes straight from the service; nothing is cached between calls.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.CuentaIngresoEgreso.CantReg(codempresa).GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.CuentaIngresoEgreso.CantReg(codempresa).ConfigureAwait(false);
        }

        // Helpers
        private static DataTable MovToDt(System.Collections.Generic.List<CuentaIngresoEgresoMovDto> lista, bool incluyeTipo)
        {
            // Fills cells by column name rather than by position, so the optional Tipo column can
            // be skipped without shifting the others. These columns use capitalized names, unlike
            // the lower-case names of the other tables in this class.
            var dt = new DataTable();
            dt.Columns.AddDedup("CodCta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Cuenta", typeof(string));
            dt.Columns.AddDedup("NombreCta", typeof(string));
            // Creating the column and writing its cell are both gated by incluyeTipo; writing
            // row["Tipo"] without the column would throw.
            if (incluyeTipo)
                dt.Columns.AddDedup("Tipo", typeof(string));
            if (lista != null)
            {
                foreach (var d in lista)
                {
                    var row = dt.NewRow();
                    row["CodCta"] = d.CodCta ?? "";
                    row["Nombre"] = d.Nombre ?? "";
                    row["Cuenta"] = d.Cuenta ?? "";
                    row["NombreCta"] = d.NombreCta ?? "";
                    if (incluyeTipo)
                        row["Tipo"] = d.Tipo ?? "";
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        /// <summary>
        /// Copies the DTO into the properties, turning null strings into empty ones; d must not be
        /// null, and both callers check that before calling.
        /// </summary>
        private void CopyFrom(CuentaIngresoEgresoDto d)
        {
            codcuentaingresoegreso = d.codcuentaingresoegreso ?? "";
            nombre = d.nombre ?? "";
            codcuenta = d.codcuenta ?? "";
            codtipo = d.codtipo ?? "";
            ctaempleado = d.ctaempleado;
            pagoproveedor = d.pagoproveedor;
            codempresa = d.codempresa;
        }

        #endregion


        #region State mutation

        /// <summary>
        /// Sends the current property values as an upsert DTO to create a record; nothing is
        /// validated here, so a blank code or company 0 reaches the service as is.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.CuentaIngresoEgreso.Agregar(ToUpsertDto()).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await ServiceLocator.CuentaIngresoEgreso.Agregar(ToUpsertDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same DTO as Agregar from the current properties; only the service call
        /// differs.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.CuentaIngresoEgreso.Modificar(ToUpsertDto()).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task ModificarAsync()
        {
            await ServiceLocator.CuentaIngresoEgreso.Modificar(ToUpsertDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by the code and company passed in, not by the instance properties, so the object
        /// does not need to be loaded first.
        /// </summary>
        public void Eliminar(string codcuentaingresoegreso, int codempresa)
        {
            ServiceLocator.CuentaIngresoEgreso.Eliminar(codcuentaingresoegreso, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task EliminarAsync(string codcuentaingresoegreso, int codempresa)
        {
            await ServiceLocator.CuentaIngresoEgreso.Eliminar(codcuentaingresoegreso, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps each row of sugerencias to a suggestion DTO by column name, so a table lacking a
        /// column still works: a missing or DBNull Orden gives 0, and a missing text column gives
        /// "". A DBNull text cell also gives "", since DBNull converts to an empty string. Orden
        /// "7" becomes 7, while text that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        public DataSet AplicarVinculacionNomina(int codempresa, DataTable sugerencias)
        {
            var dto = new CuentaIngresoEgresoAplicarNominaInputDto { codempresa = codempresa };
            // With a null sugerencias the request still goes out, carrying only the company
            // number.
            if (sugerencias != null)
            {
                foreach (DataRow r in sugerencias.Rows)
                    dto.Sugerencias.Add(new CuentaIngresoEgresoNominaSugRowDto
                    {
                        Orden = r.Table.Columns.Contains("Orden") && r["Orden"] != DBNull.Value ? Convert.ToInt32(r["Orden"]) : 0,
                        ConceptoLogico = r.Table.Columns.Contains("ConceptoLogico") ? (r["ConceptoLogico"]?.ToString() ?? "") : "",
                        Nombre = r.Table.Columns.Contains("Nombre") ? (r["Nombre"]?.ToString() ?? "") : "",
                        Codigo = r.Table.Columns.Contains("Codigo") ? (r["Codigo"]?.ToString() ?? "") : "",
                        CodCuenta = r.Table.Columns.Contains("CodCuenta") ? (r["CodCuenta"]?.ToString() ?? "") : ""
                    });
            }
            var resp = ServiceLocator.CuentaIngresoEgreso.AplicarVinculacionNomina(dto).GetAwaiter().GetResult();
            var ds = new DataSet();
            // Each table in the response becomes one DataTable in the DataSet, in the order
            // received; a null response or null Tablas gives an empty DataSet.
            if (resp?.Tablas != null)
            {
                foreach (var t in resp.Tablas)
                    ds.Tables.Add(ToDtDinamico(t));
            }
            return ds;
        }

        /// <summary>
        /// Same row mapping and response handling as AplicarVinculacionNomina; the two copies must
        /// change together.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> AplicarVinculacionNominaAsync(int codempresa, DataTable sugerencias)
        {
            var dto = new CuentaIngresoEgresoAplicarNominaInputDto { codempresa = codempresa };
            if (sugerencias != null)
            {
                foreach (DataRow r in sugerencias.Rows)
                    dto.Sugerencias.Add(new CuentaIngresoEgresoNominaSugRowDto
                    {
                        Orden = r.Table.Columns.Contains("Orden") && r["Orden"] != DBNull.Value ? Convert.ToInt32(r["Orden"]) : 0,
                        ConceptoLogico = r.Table.Columns.Contains("ConceptoLogico") ? (r["ConceptoLogico"]?.ToString() ?? "") : "",
                        Nombre = r.Table.Columns.Contains("Nombre") ? (r["Nombre"]?.ToString() ?? "") : "",
                        Codigo = r.Table.Columns.Contains("Codigo") ? (r["Codigo"]?.ToString() ?? "") : "",
                        CodCuenta = r.Table.Columns.Contains("CodCuenta") ? (r["CodCuenta"]?.ToString() ?? "") : ""
                    });
            }
            var resp = await ServiceLocator.CuentaIngresoEgreso.AplicarVinculacionNomina(dto).ConfigureAwait(false);
            var ds = new DataSet();
            if (resp?.Tablas != null)
            {
                foreach (var t in resp.Tablas)
                    ds.Tables.Add(ToDtDinamico(t));
            }
            return ds;
        }

        #endregion

        // Helpers
        private CuentaIngresoEgresoUpsertDto ToUpsertDto() => new()
        {
            codcuentaingresoegreso = codcuentaingresoegreso ?? "",
            nombre = nombre ?? "",
            codcuenta = codcuenta ?? "",
            codtipo = codtipo ?? "",
            ctaempleado = ctaempleado,
            codempresa = codempresa,
            pagoproveedor = pagoproveedor
        };

        private static DataTable ToDt(GalvefenTablaDto? dto)
        {
            var d = new DataTable();
            if (dto == null) return d;
            foreach (var c in dto.Columnas)
                d.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var r = d.NewRow();
                for (int i = 0; i < fila.Count && i < d.Columns.Count; i++)
                    r[i] = Unwrap(fila[i]) ?? DBNull.Value;
                d.Rows.Add(r);
            }
            return d;
        }

        /// <summary>
        /// Builds a typed table in two passes. First every row is unwrapped into an object array of
        /// exactly nCols slots, so a short row leaves trailing nulls and a long row is cut. Then
        /// each column gets a type, and the cells are copied in.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null)
                return dt;
            int nCols = src.Columnas.Count;
            var filas = new System.Collections.Generic.List<object[]>();
            foreach (var filaJson in src.Filas)
            {
                var arr = new object[nCols];
                for (int i = 0; i < nCols && i < filaJson.Count; i++)
                    arr[i] = Unwrap(filaJson[i]);
                filas.Add(arr);
            }
            // Only the first non-null value in column i decides its type: [null, "A", 5] gives
            // string, [null, null] gives string, and [42L, "B"] gives object. An object column can
            // hold the longs, doubles, dates and booleans that Unwrap returns.
            for (int i = 0; i < nCols; i++)
            {
                bool tieneValor = false;
                bool esString = false;
                foreach (var arr in filas)
                    if (arr[i] != null)
                    {
                        tieneValor = true;
                        esString = arr[i] is string;
                        break;
                    }
                dt.Columns.AddDedup(src.Columnas[i], esString || !tieneValor ? typeof(string) : typeof(object));
            }
            foreach (var arr in filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < nCols; i++)
                    r[i] = arr[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a System.Text.Json element into a plain value. Anything that is not a JsonElement
        /// comes back unchanged, as do JSON objects, arrays and undefined elements, because no case
        /// handles those kinds.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        {
                            var s = je.GetString();
                            // A string becomes a DateTime only if it has at least ten characters,
                            // '-' at index 4 and 7, and parses under the invariant culture.
                            // RoundtripKind keeps the kind the text implies, so a trailing Z gives
                            // a UTC value. Text like "ABCD-EF-GH" passes the shape check, fails
                            // TryParse and stays a string.
                            if (s != null && s.Length >= 10 && s[4] == '-' && s[7] == '-'
                                && DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture,
                                    System.Globalization.DateTimeStyles.RoundtripKind, out var dt))
                                return dt;
                            return s;
                        }
                    case System.Text.Json.JsonValueKind.Number:
                        // A whole number that fits in 64 bits comes back as long, so 42 becomes
                        // 42L. 1.5 fails TryGetInt64 and becomes a double, and the raw text is the
                        // last fallback.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var dbl)) return dbl;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // JSON null maps to null, which the table builders then store as DBNull.
                    case System.Text.Json.JsonValueKind.Null: return null;
                }
            }
            return v;
        }

        /// <summary>
        /// Unlike ToDtTipado, every column is typed object and values go straight in without
        /// inference. Cells beyond the header are dropped, missing ones stay DBNull, and the rows
        /// keep the Added state because AcceptChanges is not called.
        /// </summary>
        private static DataTable ToDtDinamico(GalvefenTablaDto? src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var arr in src.Filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < arr.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(arr[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }
    }
}
