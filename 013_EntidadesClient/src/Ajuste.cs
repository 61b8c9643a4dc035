/*
 * Wraps the adjustment service reached through ServiceLocator.Ajuste as a header object plus
 * DataTable and DataSet helpers. The header properties are filled from Top1, either by the
 * blocking constructor or by CreateAsync. The add and modify methods copy those same properties
 * into DTOs, so the properties must be set before Agregar or Modificar. Most operations exist
 * twice: an async form that awaits the service and a synchronous form that blocks on
 * GetAwaiter().GetResult(). List results become DataTables with fixed columns, and the paged query
 * turns dictionary rows holding JsonElement values into plain CLR values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Ajuste
    {
        // ── Async (principal) ─────────────────────────────────────────────────

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var lista = await ServiceLocator.Ajuste.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            // Column order must match the argument order of Rows.Add below, because values are
            // placed by position; null strings become empty strings before insertion.
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo",      typeof(string));
            dt.Columns.AddDedup("codajuste", typeof(int));
            dt.Columns.AddDedup("fecemis",   typeof(DateTime));
            dt.Columns.AddDedup("Nombre",    typeof(string));
            dt.Columns.AddDedup("Guia",      typeof(string));
            dt.Columns.AddDedup("Total",     typeof(double));
            // A null list from the service gives a table that has its columns but no rows.
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.Tipo ?? "", x.codajuste, x.fecemis, x.Nombre ?? "", x.Guia ?? "", x.Total);
            return dt;
        }

        public async Task<DataTable> ObtenerAuxAsync(int codajuste, int codempresa)
        {
            var lista = await ServiceLocator.Ajuste.ObtenerAux(codajuste, codempresa).ConfigureAwait(false);
            // Same columns and positional order as the blocking ObtenerAux, so both forms return
            // identical tables for the same data.
            var dt = new DataTable();
            dt.Columns.AddDedup("rucPrestamo", typeof(string));
            dt.Columns.AddDedup("origen",      typeof(string));
            dt.Columns.AddDedup("Tipo",        typeof(string));
            dt.Columns.AddDedup("Fecha",       typeof(DateTime));
            dt.Columns.AddDedup("Guia",        typeof(string));
            dt.Columns.AddDedup("codguia",     typeof(int));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.rucPrestamo ?? "", x.origen ?? "", x.Tipo ?? "", x.Fecha, x.Guia ?? "", x.codguia);
            return dt;
        }
        /// <summary>
        /// Thin pass-through: the boolean comes straight from the service with no local check.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int codajuste, int codempresa)
            => await ServiceLocator.Ajuste.ExisteReg(codajuste, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The number comes straight from the service; nothing here stores it into codajuste, so
        /// the caller must assign it before AgregarAsync.
        /// </summary>
        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Ajuste.ObtenerNumero(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends only codajuste, fecemis, descripcion, automatico and codempresa from the instance;
        /// RUC, tipo, origen, estado and the annulment fields are not part of the DTO.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Ajuste.Agregar(new AjusteAgregarDto
            {
                codajuste   = this.codajuste,
                fecemis     = this.fecemis,
                descripcion = this.descripcion,
                automatico  = this.automatico,
                codempresa  = this.codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Unlike AgregarAsync, every field comes from the parameters and the instance's properties
        /// are ignored, so any instance can add detail rows for any adjustment.
        /// </summary>
        public async Task AgregarAuxAsync(int codajuste, int codempresa, string rucPrestamo,
                                          string origen, string tipo, DateTime Fecha,
                                          string guia, int codguia)
            => await ServiceLocator.Ajuste.AgregarAux(new AjusteAgregarAuxDto
            {
                codajuste   = codajuste,
                codempresa  = codempresa,
                rucPrestamo = rucPrestamo,
                origen      = origen,
                tipo        = tipo,
                Fecha       = Fecha,
                guia        = guia,
                codguia     = codguia
            }).ConfigureAwait(false);

        /// <summary>
        /// Sends the same five header fields as AgregarAsync, wrapped in the modify DTO.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.Ajuste.Modificar(new AjusteModificarDto
            {
                codajuste   = this.codajuste,
                fecemis     = this.fecemis,
                descripcion = this.descripcion,
                automatico  = this.automatico,
                codempresa  = this.codempresa
            }).ConfigureAwait(false);

        public async Task EliminarAsync(int codajuste, int codempresa)
            => await ServiceLocator.Ajuste.Eliminar(codajuste, codempresa).ConfigureAwait(false);

        /// <summary>
        /// When the registered service is the concrete AjusteApiClient, annulment goes through its
        /// atomic call with the user, this machine's name and the reason, and the returned result
        /// is discarded. Any other implementation gets a plain Eliminar, and usuario and motivo are
        /// not passed on.
        /// </summary>
        public async Task AnularAsync(int codajuste, int codempresa, string usuario, string motivo)
        {
            if (ServiceLocator.Ajuste is AjusteApiClient atomic)
            {
                await atomic.AnularAsync(
                    codajuste,
                    codempresa,
                    usuario,
                    Environment.MachineName,
                    motivo).ConfigureAwait(false);
                // Returning here keeps the fallback deletion below from running a second time.
                return;
            }

            await ServiceLocator.Ajuste.Eliminar(codajuste, codempresa).ConfigureAwait(false);
        }

        // ── Propiedades del documento (cabecera) ──────────────────────────────

        public int    codajuste    { get; set; }
        public int    codempresa   { get; set; }
        public int    automatico   { get; set; }
        public DateTime fecemis    { get; set; } = new DateTime(1901, 1, 1);
        public string descripcion  { get; set; } = "";
        public string RUC          { get; set; } = "";
        public string tipo         { get; set; } = "";
        public string origen       { get; set; } = "";
        public string estado       { get; set; } = "";
        public DateTime? fecha_anulacion      { get; set; }
        public string usuario_anulacion       { get; set; } = "";
        public string motivo_anulacion        { get; set; } = "";
        /// <summary>
        /// Trims and compares case-insensitively, so " anu " counts as annulled, while a null or
        /// empty estado gives false.
        /// </summary>
        public bool Anulado => string.Equals((estado ?? "").Trim(), "ANU", StringComparison.OrdinalIgnoreCase);

        // ── Constructores ─────────────────────────────────────────────────────

        /// <summary>Sin parámetros: no carga cabecera. Soporta new Ajuste() { codempresa = x }.</summary>
        public Ajuste() { }

        /// <summary>
        /// Síncrono: espera la respuesta del API bloqueando el hilo que lo invoca.
        /// No llamar desde el hilo UI — usar CreateAsync().
        /// </summary>
        public Ajuste(int codajuste, int codempresa)
        {
            // Blocks until Top1 completes. When it returns null (the API client maps 404 and 400
            // to null), every property keeps its initializer, so codajuste and codempresa stay 0.
            var dto = ServiceLocator.Ajuste.Top1(codajuste, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codajuste            = dto.codajuste;
                // A default date from the service is replaced by the same fallback as the property
                // initializer, so an unloaded header and a loaded one without a date look alike.
                this.fecemis              = dto.fecemis == default ? new DateTime(1901, 1, 1) : dto.fecemis;
                // Each string property is coalesced to empty, so the strings stay non-null after
                // loading.
                this.descripcion          = dto.descripcion ?? "";
                this.automatico           = dto.automatico;
                this.codempresa           = dto.codempresa;
                this.RUC                  = dto.RUC ?? "";
                this.tipo                 = dto.Tipo ?? "";
                this.origen               = dto.Origen ?? "";
                this.estado               = dto.estado ?? "";
                this.fecha_anulacion      = dto.fecha_anulacion;
                this.usuario_anulacion    = dto.usuario_anulacion ?? "";
                this.motivo_anulacion     = dto.motivo_anulacion ?? "";
            }
        }

        /// <summary>Inicialización asíncrona recomendada desde WinForms.</summary>
        public static async Task<Ajuste> CreateAsync(int codajuste, int codempresa)
        {
            // Starts from the empty constructor so no blocking call runs, then loads
            // asynchronously. The instance is returned even when no record exists, and then it
            // holds only defaults.
            var instance = new Ajuste();
            await instance.InitializeFromApiAsync1(codajuste, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(int codajuste, int codempresa)
        {
            // Same mapping as the blocking constructor; a change to one must be mirrored in the
            // other to keep both creation paths equivalent.
            var dto = await ServiceLocator.Ajuste.Top1(codajuste, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codajuste            = dto.codajuste;
                this.fecemis              = dto.fecemis == default ? new DateTime(1901, 1, 1) : dto.fecemis;
                this.descripcion          = dto.descripcion ?? "";
                this.automatico           = dto.automatico;
                this.codempresa           = dto.codempresa;
                this.RUC                  = dto.RUC ?? "";
                this.tipo                 = dto.Tipo ?? "";
                this.origen               = dto.Origen ?? "";
                this.estado               = dto.estado ?? "";
                this.fecha_anulacion      = dto.fecha_anulacion;
                this.usuario_anulacion    = dto.usuario_anulacion ?? "";
                this.motivo_anulacion     = dto.motivo_anulacion ?? "";
            }
        }

        // ── Consultas que devuelven DataTable/DataSet ─────────────────────────

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Blocking twin of ObtenerTodosCriterioAsync with identical columns; it waits on the
            // calling thread, so the warning on the blocking constructor applies here too.
            var lista = ServiceLocator.Ajuste.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo",      typeof(string));
            dt.Columns.AddDedup("codajuste", typeof(int));
            dt.Columns.AddDedup("fecemis",   typeof(DateTime));
            dt.Columns.AddDedup("Nombre",    typeof(string));
            dt.Columns.AddDedup("Guia",      typeof(string));
            dt.Columns.AddDedup("Total",     typeof(double));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.Tipo ?? "", x.codajuste, x.fecemis, x.Nombre ?? "", x.Guia ?? "", x.Total);
            return dt;
        }

        public DataSet ObtenerPaginadoNuevo(int codempresa, int page, int pageSize,
                                            out int totalRecords, out int totalPages,
                                            string search = null,
                                            DateTime? desde = null, DateTime? hasta = null,
                                            string sortColumn = "codajuste", string sortDir = "desc")
        {
            // Null search, desde and hasta are forwarded as they are; the API client adds them to
            // the query only when present.
            var r = ServiceLocator.Ajuste.ObtenerPaginadoNuevo(codempresa, page, pageSize,
                        search, desde, hasta, sortColumn, sortDir).GetAwaiter().GetResult();
            // If the service returns null, both counts fall back to 0 and the data table comes out
            // empty.
            totalRecords = r?.totalRecords ?? 0;
            totalPages   = r?.totalPages   ?? 0;
            // Callers get two tables: the data rows at index 0 and a one-row metadata table at
            // index 1.
            var ds = new DataSet();
            ds.Tables.Add(DicListToDt(r?.data));
            var dtMeta = new DataTable();
            dtMeta.Columns.AddDedup("totalRecords", typeof(int));
            dtMeta.Columns.AddDedup("page",         typeof(int));
            dtMeta.Columns.AddDedup("pageSize",     typeof(int));
            dtMeta.Columns.AddDedup("totalPages",   typeof(int));
            // Page and size echo the server's values when present and the requested ones
            // otherwise; a null response with page 3 and pageSize 20 gives the row 0, 3, 20, 0.
            dtMeta.Rows.Add(totalRecords, r?.page ?? page, r?.pageSize ?? pageSize, totalPages);
            ds.Tables.Add(dtMeta);
            return ds;
        }

        public DataTable ObtenerAux(int codajuste, int codempresa)
        {
            // Blocking twin of ObtenerAuxAsync with the same columns and null handling.
            var lista = ServiceLocator.Ajuste.ObtenerAux(codajuste, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("rucPrestamo", typeof(string));
            dt.Columns.AddDedup("origen",      typeof(string));
            dt.Columns.AddDedup("Tipo",        typeof(string));
            dt.Columns.AddDedup("Fecha",       typeof(DateTime));
            dt.Columns.AddDedup("Guia",        typeof(string));
            dt.Columns.AddDedup("codguia",     typeof(int));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.rucPrestamo ?? "", x.origen ?? "", x.Tipo ?? "", x.Fecha, x.Guia ?? "", x.codguia);
            return dt;
        }

        public bool ExisteReg(int codajuste, int codempresa)
            => ServiceLocator.Ajuste.ExisteReg(codajuste, codempresa).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Ajuste.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        public void ObtenerPosicion(int codajuste, int codempresa, int registrospagina,
                                    out int pagina, out int fila)
        {
            // Out parameters must be assigned on every path, hence the 0 fallbacks when the
            // service returns null.
            var r = ServiceLocator.Ajuste.ObtenerPosicion(codajuste, codempresa, registrospagina)
                                          .GetAwaiter().GetResult();
            pagina = r?.pagina ?? 0;
            fila   = r?.fila   ?? 0;
        }

        // ── Operaciones de escritura ──────────────────────────────────────────

        public void Agregar()
            => ServiceLocator.Ajuste.Agregar(new AjusteAgregarDto
            {
                codajuste   = this.codajuste,
                fecemis     = this.fecemis,
                descripcion = this.descripcion,
                automatico  = this.automatico,
                codempresa  = this.codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of AgregarAuxAsync; the parameters, not the instance properties, supply
        /// every field.
        /// </summary>
        public void AgregarAux(int codajuste, int codempresa, string rucPrestamo,
                                string origen, string tipo, DateTime Fecha,
                                string guia, int codguia)
            => ServiceLocator.Ajuste.AgregarAux(new AjusteAgregarAuxDto
            {
                codajuste   = codajuste,
                codempresa  = codempresa,
                rucPrestamo = rucPrestamo,
                origen      = origen,
                tipo        = tipo,
                Fecha       = Fecha,
                guia        = guia,
                codguia     = codguia
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of ModificarAsync; GetAwaiter().GetResult() rethrows the service's
        /// original exception instead of wrapping it in an AggregateException.
        /// </summary>
        public void Modificar()
            => ServiceLocator.Ajuste.Modificar(new AjusteModificarDto
            {
                codajuste   = this.codajuste,
                fecemis     = this.fecemis,
                descripcion = this.descripcion,
                automatico  = this.automatico,
                codempresa  = this.codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking delete; with the API client registered this goes through the atomic delete
        /// endpoint rather than a plain POST.
        /// </summary>
        public void Eliminar(int codajuste, int codempresa)
            => ServiceLocator.Ajuste.Eliminar(codajuste, codempresa).GetAwaiter().GetResult();

        // ── Convertidor ───────────────────────────────────────────────────────

        private static DataTable DicListToDt(List<Dictionary<string, object>> lista)
        {
            // Returns a table with no columns for a null or empty list, so callers must not assume
            // any column exists.
            var dt = new DataTable();
            if (lista == null || lista.Count == 0) return dt;
            // Columns come only from the first row's keys and are typed object because value types
            // vary; keys that appear only in later rows are skipped by the Contains check below.
            foreach (var k in lista[0].Keys) dt.Columns.AddDedup(k, typeof(object));
            foreach (var row in lista)
            {
                var dr = dt.NewRow();
                foreach (var kv in row)
                    if (dt.Columns.Contains(kv.Key))
                        dr[kv.Key] = Unwrap(kv.Value) ?? (object)DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Converts a JsonElement, which is what System.Text.Json places in a Dictionary&lt;string,
        /// object&gt;, into a CLR value; any other value is returned unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
                switch (je.ValueKind)
                {
                    // A string that parses as a date becomes DateTime, so date fields arrive
                    // typed; any other string stays a string.
                    case JsonValueKind.String: { var s = je.GetString(); return je.TryGetDateTime(out var dt) ? (object)dt : s; }
                    // Whole numbers become long. A value with a fraction, such as 2.5, or one
                    // outside the long range becomes double, and the raw JSON text comes back only
                    // if neither conversion works.
                    case JsonValueKind.Number: return je.TryGetInt64(out long l) ? (object)l : (je.TryGetDouble(out double d) ? (object)d : je.GetRawText());
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null:  return null;
                }
            // Arrays and objects have no case above and fall through, so the JsonElement itself is
            // returned.
            return v;
        }
    }
}
