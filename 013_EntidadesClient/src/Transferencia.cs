/*
 * Client-side wrapper for a transfer record that forwards each operation to
 * ServiceLocator.Transferencia and adapts the results for table-based callers. Most operations
 * come in two forms: an async form that awaits with ConfigureAwait(false), and a sync form that
 * blocks on the same service task with GetAwaiter().GetResult(). Record-level calls send or fill
 * the eight public properties through ToDto and Copy, so those properties are the state shared
 * between loading and saving. List calls get a generic column-and-row table from the service and
 * turn it into a DataTable through ToDtTipado, or through ToDt for Top1, with Unwrap converting
 * raw JSON values on the way.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
namespace Entidades.Client
{
    public class Transferencia
    {
        #region Métodos puente asíncronos (estilo del proyecto)

        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.Transferencia.CantRegAsync(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Uses Top1ParaGuiaAsync and the untyped ToDt, so every column comes back as object,
        /// unlike the list methods that go through ToDtTipado.
        /// </summary>
        public async Task<DataTable> Top1Async(int codtransfer, int codempresa) => ToDt(await ServiceLocator.Transferencia.Top1ParaGuiaAsync(codtransfer, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosCriterio2Async(int codempresa) => ToDtTipado(await ServiceLocator.Transferencia.ObtenerTodosCriterio2Async(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina, int inicio)
        {
            var tbl = await ServiceLocator.Transferencia.ObtenerTodosPaginadoAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(tbl);
        }

        public async Task<bool> ExisteRegAsync(int codtransferencia, int codempresa) => await ServiceLocator.Transferencia.ExisteRegAsync(codtransferencia, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends the current property values as built by ToDto, so all properties should be set
        /// before calling; the sync Agregar sends the same shape.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.Transferencia.AgregarAsync(ToDto()).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa) => await ServiceLocator.Transferencia.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa) => ToDtTipado(await ServiceLocator.Transferencia.ObtenerTodosCriterioAsync(criterio, codempresa).ConfigureAwait(false));

        public async Task ModificarAsync() => await ServiceLocator.Transferencia.ModificarAsync(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codtransferencia, int codempresa) => await ServiceLocator.Transferencia.EliminarAsync(codtransferencia, codempresa).ConfigureAwait(false);

        public async Task AnularTransferenciaAsync(int codtransferencia, int codempresa) => await ServiceLocator.Transferencia.AnularTransferenciaAsync(codtransferencia, codempresa).ConfigureAwait(false);

        public async Task UpdateAsync(string status, int codtransferencia, int codempresa) => await ServiceLocator.Transferencia.UpdateAsync(status, codtransferencia, codempresa).ConfigureAwait(false);

        public async Task<DataTable> TransferenciaAutomaticaAsync(string bodgaori, string bodegades, int codempresa, int dias)
        {
            var tbl = await ServiceLocator.Transferencia.TransferenciaAutomaticaAsync(bodgaori, bodegades, codempresa, dias).ConfigureAwait(false);
            return ToDtTipado(tbl);
        }

        public async Task ProcesarTransferenciaAsync(int codtransferencia, int codempresa) => await ServiceLocator.Transferencia.ProcesarTransferenciaAsync(codtransferencia, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Flattens the caller's grid into the confirmation input. Each row must have registro and
        /// recibido columns, cantidad_recibida is read only when recibido is true, and observacion
        /// is optional. The service's reply comes back as a typed table.
        /// </summary>
        public async Task<DataTable> ConfirmarTransferenciaDetAsync(int codempresa, int codtransferencia, DataTable detalles, string usuario, string pc)
        {
            var input = new TransferenciaConfirmarDetalleInputDto { codempresa = codempresa, codtransferencia = codtransferencia, usuario = usuario, pc = pc };
            foreach (DataRow r in detalles.Rows)
            {
                var reg = Convert.ToInt32(r["registro"]);
                var recibido = Convert.ToBoolean(r["recibido"]);
                // An unreceived line sends 0 whatever the grid holds: recibido false with
                // cantidad_recibida 7 is sent as 0, and that cell is not even read.
                var cant = recibido ? Convert.ToDecimal(r["cantidad_recibida"]) : 0m;
                // The column check lets grids without an observacion column work; a missing column
                // and a DBNull cell both send an empty string.
                var obs = (r.Table.Columns.Contains("observacion") && r["observacion"] != DBNull.Value) ? r["observacion"].ToString() : "";
                input.detalles.Add(new TransferenciaConfirmarDetalleItemDto { registro = reg, cantidad_recibida = cant, recibido = recibido, observacion = obs });
            }
            var tbl = await ServiceLocator.Transferencia.ConfirmarTransferenciaDetAsync(input).ConfigureAwait(false);
            return ToDtTipado(tbl);
        }
        #endregion

        /// <summary>
        /// Uses Top1Async, which returns a TransferenciaDto rather than a table; a null answer
        /// leaves the constructor defaults in place.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codtransferencia, int codempresa)
        {
            var dto = await ServiceLocator.Transferencia.Top1Async(codtransferencia, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        /// <summary>Factory async: crea la instancia y la carga desde la API.</summary>
        public static async Task<Transferencia> CreateAsync(int codtransferencia, int codempresa)
        {
            var instance = new Transferencia();
            // The parameterless constructor has already run, so a missing record yields an
            // instance with empty strings and the default fecemis rather than nulls.
            await instance.InitializeFromApiAsync1(codtransferencia, codempresa).ConfigureAwait(false);
            return instance;
        }
        public int codtransferencia { get; set; }

        public DateTime fecemis { get; set; }

        public string? descripcion { get; set; }

        public int codempresa { get; set; }

        public string? codalmacenorigen { get; set; }

        public string? codalmacendestino { get; set; }

        public string? status { get; set; }

        public string? codop { get; set; }
        #region Constructor
        public Transferencia()
        {
            // Every string starts empty and fecemis starts at a fixed value, so an instance that
            // was never loaded still yields a complete DTO from ToDto.
            fecemis = new DateTime(1901, 1, 1);
            descripcion = "";
            codalmacenorigen = "";
            codalmacendestino = "";
            status = "";
            codop = "";
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Chains to the parameterless constructor so the defaults survive when Top1Async returns
        /// null; the calling thread is blocked until the service answers.
        /// </summary>
        public Transferencia(int codtransferencia, int codempresa) : this()
        {
            var dto = ServiceLocator.Transferencia.Top1Async(codtransferencia, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }
        /// <summary>
        /// Overwrites all eight properties from the DTO, including codtransferencia and codempresa,
        /// so the stored keys are the service's values, not the lookup arguments.
        /// </summary>
        private void Copy(TransferenciaDto d)
        {
            this.codtransferencia = d.codtransferencia;
            this.fecemis = d.fecemis;
            this.descripcion = d.descripcion;
            this.codempresa = d.codempresa;
            this.codalmacenorigen = d.codalmacenorigen;
            this.codalmacendestino = d.codalmacendestino;
            this.status = d.status;
            this.codop = d.codop;
        }
        public int CantReg(int codempresa)
        {
            return ServiceLocator.Transferencia.CantRegAsync(codempresa).GetAwaiter().GetResult();
        }
        public DataTable Top1(int codtransfer, int codempresa)
        {
            var dto = ServiceLocator.Transferencia.Top1ParaGuiaAsync(codtransfer, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }
        public DataTable ObtenerTodosCriterio2(int codempresa) => ToDtTipado(ServiceLocator.Transferencia.ObtenerTodosCriterio2Async(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio)
        {
            var tbl = ServiceLocator.Transferencia.ObtenerTodosPaginadoAsync(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(tbl);
        }
        /// <summary>
        /// Paged search over the caller's SQL fragments through BusquedaSeguraApiClient, passing
        /// fixed table and column names for transfers; totalpaginas is whatever that call reports.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            return new BusquedaSeguraApiClient(null).ObtenerPaginadaLegacy("transferencia", strsql, strsql2, "codtransferencia", "fecemis", codempresa, paginasolicitada, registrospagina, out totalpaginas);
        }
        public void ObtenerPosicion(int codtralado, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var p = ServiceLocator.Transferencia.ObtenerPosicionAsync(codtralado, codempresa, registrospagina).GetAwaiter().GetResult();
            // A null answer from the service gives pagina 0 and fila 0.
            pagina = p?.Pagina ?? 0;
            fila = p?.Fila ?? 0;
        }
        public bool ExisteReg(int codtransferencia, int codempresa)
        {
            return ServiceLocator.Transferencia.ExisteRegAsync(codtransferencia, codempresa).GetAwaiter().GetResult();
        }
        public void Agregar() => ServiceLocator.Transferencia.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa) => ServiceLocator.Transferencia.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) => ToDtTipado(ServiceLocator.Transferencia.ObtenerTodosCriterioAsync(criterio, codempresa).GetAwaiter().GetResult());
        public void Modificar() => ServiceLocator.Transferencia.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codtransferencia, int codempresa) => ServiceLocator.Transferencia.EliminarAsync(codtransferencia, codempresa).GetAwaiter().GetResult();
        public void AnularTransferencia(int codtransferencia, int codempresa) => ServiceLocator.Transferencia.AnularTransferenciaAsync(codtransferencia, codempresa).GetAwaiter().GetResult();
        public void Update(string status, int codtransferencia, int codempresa) => ServiceLocator.Transferencia.UpdateAsync(status, codtransferencia, codempresa).GetAwaiter().GetResult();
        public DataTable TransferenciaAutomatica(string bodgaori, string bodegades, int codempresa, int dias)
        {
            var t = ServiceLocator.Transferencia.TransferenciaAutomaticaAsync(bodgaori, bodegades, codempresa, dias).GetAwaiter().GetResult();
            return ToDtTipado(t);
        }
        public void ProcesarTransferencia(int codtransferencia, int codempresa) => ServiceLocator.Transferencia.ProcesarTransferenciaAsync(codtransferencia, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Uses the same row mapping as ConfirmarTransferenciaDetAsync; keep the two in step when
        /// the grid columns change.
        /// </summary>
        public DataTable ConfirmarTransferenciaDet(int codempresa, int codtransferencia, DataTable detalles, string usuario, string pc)
        {
            var input = new TransferenciaConfirmarDetalleInputDto { codempresa = codempresa, codtransferencia = codtransferencia, usuario = usuario, pc = pc };
            foreach (DataRow r in detalles.Rows)
            {
                var reg = Convert.ToInt32(r["registro"]);
                var recibido = Convert.ToBoolean(r["recibido"]);
                var cant = recibido ? Convert.ToDecimal(r["cantidad_recibida"]) : 0m;
                var obs = (r.Table.Columns.Contains("observacion") && r["observacion"] != DBNull.Value) ? r["observacion"].ToString() : "";
                input.detalles.Add(new TransferenciaConfirmarDetalleItemDto { registro = reg, cantidad_recibida = cant, recibido = recibido, observacion = obs });
            }
            return ToDtTipado(ServiceLocator.Transferencia.ConfirmarTransferenciaDetAsync(input).GetAwaiter().GetResult());
        }
        /// <summary>
        /// Copies the eight properties one to one; Agregar and Modificar, in both their sync and
        /// async forms, all send this shape.
        /// </summary>
        private TransferenciaDto ToDto() => new TransferenciaDto { codtransferencia = this.codtransferencia, fecemis = this.fecemis, descripcion = this.descripcion, codempresa = this.codempresa, codalmacenorigen = this.codalmacenorigen, codalmacendestino = this.codalmacendestino, status = this.status, codop = this.codop };
        /// <summary>Convierte la tabla de la API a DataTable con todas las columnas de tipo object.</summary>
        private static DataTable ToDt(GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            // A null result gives an empty table with no columns instead of an exception.
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas!)
            {
                var row = dt.NewRow();
                // Stops at the shorter of the row and the column list: extra cells are dropped,
                // and missing cells keep the new row's default, DBNull.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Tabla de la API → DataTable: cada columna es string si su primer valor no-null es cadena
        /// (o si no tiene valores), y object en otro caso.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto? src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int n = src.Columnas.Count;
            // Rows are unwrapped once into arrays of exactly n slots, so the type pass and the
            // fill pass see the same converted values; short rows leave null in the tail.
            var filas = new List<object?[]>();
            foreach (var fila in src.Filas!)
            {
                var vals = new object?[n];
                for (int i = 0; i < n && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                filas.Add(vals);
            }
            for (int ci = 0; ci < n; ci++)
            {
                bool found = false, strHint = false;
                foreach (var f in filas)
                {
                    // Only the first non-null value decides. For example, a column holding null, 5
                    // and "x" unwraps to null, 5L and "x"; 5L is not a string, so the column
                    // becomes object, while a column of nulls only becomes string. A string that
                    // parses as a date has already become DateTime in Unwrap, so such a column is
                    // object as well.
                    if (f[ci] != null) { found = true; strHint = f[ci] is string; break; }
                }
                DataColumnDedupExtensions.AddDedup(dt.Columns, src.Columnas[ci], (strHint || !found) ? typeof(string) : typeof(object));
            }
            foreach (var f in filas)
            {
                var row = dt.NewRow();
                // Nulls are stored as DBNull, which both string and object columns accept.
                for (int i = 0; i < n; i++) row[i] = f[i] ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every row Unchanged, so callers start from a table with no pending additions.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Turns System.Text.Json elements into plain values, and anything else passes through
        /// unchanged. Strings that parse as dates become DateTime, and integers that fit in long
        /// become long (42 gives 42L). Other numbers become double, booleans and null map directly,
        /// and objects or arrays fall back to their raw JSON text.
        /// </summary>
        private static object? Unwrap(object? v) => v is System.Text.Json.JsonElement j ? j.ValueKind switch
        {
            System.Text.Json.JsonValueKind.String => j.TryGetDateTime(out var dt) ? (object)dt : j.GetString(),
            System.Text.Json.JsonValueKind.Number => j.TryGetInt64(out var i64) ? (object)i64 : (j.TryGetDouble(out var d) ? (object)d : j.GetRawText()),
            System.Text.Json.JsonValueKind.True => true,
            System.Text.Json.JsonValueKind.False => false,
            System.Text.Json.JsonValueKind.Null => null,
            _ => j.GetRawText(),
        } : v;
        #endregion
    }
}
