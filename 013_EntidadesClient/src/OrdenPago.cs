/*
 * Client-side model of a payment order: a mutable set of public properties plus calls that pass
 * through to ServiceLocator.OrdenPago. Most calls exist twice, as an async method and as a
 * blocking twin that waits with GetAwaiter().GetResult(). A record is loaded either by the
 * constructor that takes codorden and codempresa or by CreateAsync; both call Top1 and then either
 * copy the result through Fill or reset every field to blank values. Agregar and Modificar take no
 * arguments and send the instance's current properties through the mapper methods, so the
 * properties must be set first. Listing calls turn the service's column/row DTO into a DataTable
 * through ToDt or ToDtTipado, with Unwrap converting JSON elements to plain values.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class OrdenPago
    {
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.OrdenPago.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses ToDtTipado, so text columns come back typed as string. The paginated methods below
        /// use ToDt, where every column is object.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var dto = await ServiceLocator.OrdenPago.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.OrdenPago.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAsync(int codorden, int codempresa)
        {
            return await ServiceLocator.OrdenPago.ExisteReg(codorden, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Calls the same service method as ChequeUsado and ChequeUsadoAsync; only the name
        /// differs.
        /// </summary>
        public async Task<bool> ChequeUsadoLegacyAsync(int codorden, int nrocheque, string codcuentabancaria, int codempresa)
        {
            return await ServiceLocator.OrdenPago.ChequeUsado(codorden, nrocheque, codcuentabancaria, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the current properties as mapped by ToAgregarDto. The instance is not updated
        /// afterwards, so its properties stay as they were before the call.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.OrdenPago.Agregar(ToAgregarDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike AgregarAsync, this takes an explicit input DTO and ignores the instance's
        /// properties.
        /// </summary>
        public async Task<OrdenPagoAtomicoResultDto> AgregarOrdenPagoAtomicoAsync(OrdenPagoAtomicoInputDto input)
        {
            return await ServiceLocator.OrdenPago.AgregarOrdenPagoAtomicoAsync(input).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.OrdenPago.Modificar(ToModificarDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codorden, int codempresa)
        {
            await ServiceLocator.OrdenPago.Eliminar(codorden, codempresa).ConfigureAwait(false);
        }

        public async Task AnularOrdenPagoAsync(int codorden, int codempresa)
        {
            await ServiceLocator.OrdenPago.AnularOrdenPago(codorden, codempresa).ConfigureAwait(false);
        }

        public async Task PagarOrdenPagoAsync(int codorden, int codempresa)
        {
            await ServiceLocator.OrdenPago.PagarOrdenPago(codorden, codempresa).ConfigureAwait(false);
        }

        public async Task AutorizarOrdenPagoAsync(int codorden, int codempresa, string usuarioAutoriza)
        {
            await ServiceLocator.OrdenPago.AutorizarOrdenPago(codorden, codempresa, usuarioAutoriza).ConfigureAwait(false);
        }

        public async Task RevertirOrdenPagoAsync(int codorden, int codempresa)
        {
            await ServiceLocator.OrdenPago.RevertirOrdenPago(codorden, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// codempresa is stored before Top1 so that Fill can fall back to it when the returned DTO
        /// carries 0. A null reply or one with Top1Found false counts as not found. In that case
        /// the fields are reset, codempresa included, so a missing order leaves codorden and
        /// codempresa at 0. usuarioAutoriza and fechaAutoriza are not part of the reset and keep
        /// their current values.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codorden, int codempresa)
        {
            this.codempresa = codempresa;

            var d = await ServiceLocator.OrdenPago.Top1(codorden, codempresa).ConfigureAwait(false);
            if (d != null && d.Top1Found) Fill(d);
            else
            {
                this.codorden = 0; status = ""; fecha = Convert.ToDateTime("01/01/1901"); codbeneficiario = ""; descripcion = "";
                codtipo = ""; fechapago = Convert.ToDateTime("01/01/1901"); codcuentabancaria = ""; codcaja = "";
                codcuentaingresoegreso = ""; codmovimiento = 0; monto = 0; montoretencion = 0; montomenosretencion = 0;
                codimp = ""; montoiva = 0; this.codempresa = 0; nrocheque = 0;
            }
        }

        /// <summary>
        /// Async way to load, needed because a constructor cannot await. The instance is returned
        /// only after Top1 has completed and its fields are filled or reset.
        /// </summary>
        public static async Task<OrdenPago> CreateAsync(int codorden, int codempresa)
        {
            var instance = new OrdenPago();
            await instance.InitializeFromApiAsync1(codorden, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// The initializers give an unloaded instance empty strings, zeros and the same fixed
        /// sentinel date that the not-found reset assigns.
        /// </summary>
        public int codorden { get; set; }
        public string status { get; set; } = "";
        public System.DateTime fecha { get; set; } = new DateTime(1901, 1, 1);
        public string codbeneficiario { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codtipo { get; set; } = "";
        public System.DateTime fechapago { get; set; } = new DateTime(1901, 1, 1);
        public string codcuentabancaria { get; set; } = "";
        public string codcaja { get; set; } = "";
        public string codcuentaingresoegreso { get; set; } = "";
        public int codmovimiento { get; set; }
        public double monto { get; set; }
        public double montoretencion { get; set; }
        public double montomenosretencion { get; set; }
        public string codimp { get; set; } = "";
        public double montoiva { get; set; }
        public int codempresa { get; set; }
        public int nrocheque { get; set; }
        public string usuarioAutoriza { get; set; } = "";
        public System.DateTime fechaAutoriza { get; set; } = new DateTime(1901, 1, 1);

        /// <summary>
        /// Leaves every property at its default. Set the fields before calling Agregar, or use only
        /// the methods that take codes as arguments.
        /// </summary>
        public OrdenPago() { }

        /// <summary>
        /// Blocking counterpart of CreateAsync: it waits on Top1 inside the constructor, so
        /// creating the object makes a service call. Found and not-found cases are handled the same
        /// way as in InitializeFromApiAsync1.
        /// </summary>
        public OrdenPago(int codorden, int codempresa)
        {
            this.codempresa = codempresa;
            var d = ServiceLocator.OrdenPago.Top1(codorden, codempresa).GetAwaiter().GetResult();
            if (d != null && d.Top1Found) Fill(d);
            else
            {
                this.codorden = 0; status = ""; fecha = Convert.ToDateTime("01/01/1901"); codbeneficiario = ""; descripcion = "";
                codtipo = ""; fechapago = Convert.ToDateTime("01/01/1901"); codcuentabancaria = ""; codcaja = "";
                codcuentaingresoegreso = ""; codmovimiento = 0; monto = 0; montoretencion = 0; montomenosretencion = 0;
                codimp = ""; montoiva = 0; this.codempresa = 0; nrocheque = 0;
            }
        }

        /// <summary>
        /// Copies the DTO field by field, replacing null strings with empty ones and trimming
        /// status so padding does not affect comparisons. codempresa keeps the caller's value when
        /// the DTO reports 0; loading with company 3 and a DTO codempresa of 0 leaves codempresa at
        /// 3, while a DTO value of 5 gives 5.
        /// </summary>
        private void Fill(OrdenPagoDto d)
        {
            codorden = d.codorden; status = (d.status ?? "").Trim(); fecha = d.fecha; codbeneficiario = d.codbeneficiario ?? "";
            descripcion = d.descripcion ?? ""; codtipo = d.codtipo ?? ""; fechapago = d.fechapago; codcuentabancaria = d.codcuentabancaria ?? "";
            codcaja = d.codcaja ?? ""; codcuentaingresoegreso = d.codcuentaingresoegreso ?? ""; codmovimiento = d.codmovimiento;
            monto = d.monto; montoretencion = d.montoretencion; montomenosretencion = d.montomenosretencion; codimp = d.codimp ?? "";
            montoiva = d.montoiva; codempresa = d.codempresa != 0 ? d.codempresa : codempresa; nrocheque = d.nrocheque;
            usuarioAutoriza = d.usuarioAutoriza ?? "";
            fechaAutoriza = d.fechaAutoriza;
        }

        /// <summary>
        /// From here on, the methods block on the same service calls as the async ones.
        /// GetAwaiter().GetResult() rethrows the service's exception itself rather than an
        /// AggregateException.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.OrdenPago.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            var dto = ServiceLocator.OrdenPago.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        /// <summary>
        /// When the service returns null, totalpaginas is 0 and ToDt receives a newly built table
        /// DTO instead of null.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.OrdenPago.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = r?.TotalPaginas ?? 0;
            return ToDt(r?.Tabla ?? new OrdenPagoTablaDto());
        }

        /// <summary>
        /// Passes the two caller-supplied query strings unchanged to ObtenerTodosPaginadoBusqueda;
        /// a null reply is handled as in the overload above.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.OrdenPago.ObtenerTodosPaginadoBusqueda(strsql, strsql2, codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = r?.TotalPaginas ?? 0;
            return ToDt(r?.Tabla ?? new OrdenPagoTablaDto());
        }

        /// <summary>
        /// Both outputs are set to 0 when the service returns null.
        /// </summary>
        public void ObtenerPosicion(int codorden, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var r = ServiceLocator.OrdenPago.ObtenerPosicion(codorden, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r?.Pagina ?? 0; fila = r?.Fila ?? 0;
        }

        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.OrdenPago.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteReg(int codorden, int codempresa)
        {
            return ServiceLocator.OrdenPago.ExisteReg(codorden, codempresa).GetAwaiter().GetResult();
        }

        public bool ChequeUsado(int codorden, int nrocheque, string codcuentabancaria, int codempresa)
        {
            return ServiceLocator.OrdenPago.ChequeUsado(codorden, nrocheque, codcuentabancaria, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task without awaiting it, so the caller does the awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<bool> ChequeUsadoAsync(int codorden, int nrocheque, string codcuentabancaria, int codempresa)
        {
            return ServiceLocator.OrdenPago.ChequeUsado(codorden, nrocheque, codcuentabancaria, codempresa);
        }

        public void Agregar()
        {
            ServiceLocator.OrdenPago.Agregar(ToAgregarDto()).GetAwaiter().GetResult();
        }

        public OrdenPagoAtomicoResultDto AgregarOrdenPagoAtomico(OrdenPagoAtomicoInputDto input)
        {
            return ServiceLocator.OrdenPago.AgregarOrdenPagoAtomicoAsync(input).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.OrdenPago.Modificar(ToModificarDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codorden, int codempresa)
        {
            ServiceLocator.OrdenPago.Eliminar(codorden, codempresa).GetAwaiter().GetResult();
        }

        public void AnularOrdenPago(int codorden, int codempresa)
        {
            ServiceLocator.OrdenPago.AnularOrdenPago(codorden, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// resultado is 0 when the service returns null; otherwise it carries the reply's
        /// Resultado.
        /// </summary>
        public void ActivarOrdenPago(int codorden, int codempresa, out int resultado)
        {
            var r = ServiceLocator.OrdenPago.ActivarOrdenPago(codorden, codempresa).GetAwaiter().GetResult();
            resultado = r?.Resultado ?? 0;
        }

        public void PagarOrdenPago(int codorden, int codempresa)
        {
            ServiceLocator.OrdenPago.PagarOrdenPago(codorden, codempresa).GetAwaiter().GetResult();
        }

        public void AutorizarOrdenPago(int codorden, int codempresa, string usuarioAutoriza)
        {
            ServiceLocator.OrdenPago.AutorizarOrdenPago(codorden, codempresa, usuarioAutoriza).GetAwaiter().GetResult();
        }

        public void RevertirOrdenPago(int codorden, int codempresa)
        {
            ServiceLocator.OrdenPago.RevertirOrdenPago(codorden, codempresa).GetAwaiter().GetResult();
        }

        // ------- mappers -------
        private OrdenPagoAgregarInputDto ToAgregarDto() => new OrdenPagoAgregarInputDto
        {
            codorden = codorden, status = status ?? "", fecha = fecha, codbeneficiario = codbeneficiario ?? "", descripcion = descripcion ?? "",
            codtipo = codtipo ?? "", fechapago = fechapago, codcuentabancaria = codcuentabancaria ?? "", codcaja = codcaja ?? "",
            codcuentaingresoegreso = codcuentaingresoegreso ?? "", codmovimiento = codmovimiento, monto = monto, montoretencion = montoretencion,
            montomenosretencion = montomenosretencion, codimp = codimp ?? "", montoiva = montoiva, codempresa = codempresa, nrocheque = nrocheque
        };
        /// <summary>
        /// Sends the same fields as ToAgregarDto except status, which this DTO does not include.
        /// Neither mapper sends usuarioAutoriza or fechaAutoriza, and both send null strings as
        /// empty strings.
        /// </summary>
        private OrdenPagoModificarInputDto ToModificarDto() => new OrdenPagoModificarInputDto
        {
            codorden = codorden, fecha = fecha, codbeneficiario = codbeneficiario ?? "", descripcion = descripcion ?? "",
            codtipo = codtipo ?? "", fechapago = fechapago, codcuentabancaria = codcuentabancaria ?? "", codcaja = codcaja ?? "",
            codcuentaingresoegreso = codcuentaingresoegreso ?? "", codmovimiento = codmovimiento, monto = monto, montoretencion = montoretencion,
            montomenosretencion = montomenosretencion, codimp = codimp ?? "", montoiva = montoiva, codempresa = codempresa, nrocheque = nrocheque
        };

        // Convierte la tabla del backend a DataTable. Columnas SIEMPRE tipo object:
        // evita 'dato was of wrong type' cuando hay duplicados.
        private static DataTable ToDt(OrdenPagoTablaDto src)
        {
            var dt = new DataTable();
            // Only a null DTO is checked; when src is not null, its Columnas and Filas are
            // iterated directly, so both must be set.
            if (src == null) return dt;
            foreach (var c in src.Columnas) DataColumnDedupExtensions.AddDedup(dt.Columns, c, typeof(object));
            foreach (var fila in src.Filas)
            {
                var row = dt.NewRow();
                // Cells are matched by position: extras past the column count are ignored, and
                // missing trailing cells keep the DBNull that NewRow starts with. Unwrap returns
                // null for JSON null, and the ?? turns that into DBNull.Value for the row.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks the rows as unchanged rather than added.
            dt.AcceptChanges();
            return dt;
        }

        // Como ToDt, pero cada columna es string si su primer valor no nulo es
        // string o si no tiene valores; en otro caso es object.
        private static DataTable ToDtTipado(OrdenPagoTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int n = src.Columnas.Count;
            // Every row is unwrapped into an array first, so each column's type can be chosen from
            // the data before any column is created. n comes from the column count, so longer rows
            // are cut and shorter ones leave nulls.
            var filas = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var values = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++)
                    values[i] = Unwrap(fila[i]);
                filas.Add(values);
            }
            for (int i = 0; i < n; i++)
            {
                // Only the first non-null value in a column decides its type. For example, [null,
                // "abc", 5] gives string, [null, 7] gives object, and a column of nulls only gives
                // string. Because Unwrap turns date-like strings into DateTime, a column whose
                // first value parses as a date becomes object.
                bool hayValor = false, esTexto = false;
                foreach (var values in filas)
                {
                    if (values[i] != null) { hayValor = true; esTexto = values[i] is string; break; }
                }
                DataColumnDedupExtensions.AddDedup(dt.Columns, src.Columnas[i], esTexto || !hayValor ? typeof(string) : typeof(object));
            }
            foreach (var values in filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < n; i++)
                    row[i] = values[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            dt.AcceptChanges();
            return dt;
        }

        // Convierte los valores que llegan por la API (JsonElement) al tipo
        // nativo: DateTime, número, bool, string, o null.
        private static object Unwrap(object v)
        {
            // Returns null, not DBNull.Value, for both a null reference and a JSON null; ToDt and
            // ToDtTipado make the DBNull conversion themselves.
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return null;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.String:
                        // Any string that TryGetDateTime accepts, such as an ISO 8601 timestamp,
                        // comes back as a DateTime, so text that looks like a date no longer
                        // arrives as a string.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return je.GetString();
                    case System.Text.Json.JsonValueKind.Number:
                        // An integer that fits a long comes back as long and other numbers as
                        // double, so 12 becomes 12L and 12.5 becomes 12.5. Anything neither
                        // accepts, and any object or array, is returned as raw JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    default: return je.GetRawText();
                }
            }
            // Values that are not a JsonElement are passed through unchanged.
            return v;
        }
    }
}
