/*
 * Client-side remission record that mirrors RemisionDto field by field and forwards each operation
 * to ServiceLocator.Remision, both as async methods and as blocking wrappers that call
 * GetAwaiter().GetResult(). Instances load through CreateAsync or the two-argument constructor.
 * Both copy the Top1 result only when it is non-null, so a missing record keeps the parameterless
 * constructor's defaults. ToDto snapshots the current properties for Agregar, Modificar and the
 * atomic save, and a successful save writes the server-assigned numbers back into the instance.
 * Table responses become DataTables through ToDt, which uses all object columns, or ToDtTipado,
 * which infers string or object columns, and the paged grid response becomes a two-table DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Remision
    {
        /// <summary>
        /// The async members await the service with ConfigureAwait(false), so their continuations
        /// do not resume on the caller's synchronization context. ObtenerTodosAsync types its table
        /// with ToDtTipado, while InfoSerie_TipoFacturacionAsync uses the untyped ToDt.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa) { return await ServiceLocator.Remision.CantRegAsync(codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa) { return ToDtTipado(await ServiceLocator.Remision.ObtenerTodosAsync(codempresa).ConfigureAwait(false)); }
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(long codremision, int codempresa) { return await ServiceLocator.Remision.ExisteRegAsync(codremision, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<bool> ExisteRegSerAsync(string serie, int codempresa) { return await ServiceLocator.Remision.ExisteRegSerAsync(serie, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task AgregarAsync() { await ServiceLocator.Remision.AgregarAsync(ToDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa) { return await ServiceLocator.Remision.ObtenerNumeroAsync(codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task ModificarAsync() { await ServiceLocator.Remision.ModificarAsync(ToDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task EliminarAsync(long codremision, int codempresa) { await ServiceLocator.Remision.EliminarAsync(codremision, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<string> ExisteGuiaAsync(int codempresa, string nrocomp) { return await ServiceLocator.Remision.ExisteGuiaAsync(codempresa, nrocomp).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task CrearAjustePorGuiaAsync(int codremision, int codempresa) { await ServiceLocator.Remision.CrearAjustePorGuiaAsync(codremision, codempresa).ConfigureAwait(false); }
        /// <summary>
        /// The two overloads differ only in how the record is identified: a string key goes to
        /// ActualizarStatusSRIPorClaveAsync, and an integer id goes to
        /// ActualizarStatusSRIPorIdAsync.
        /// </summary>
        public async System.Threading.Tasks.Task ActualizarStatusSRIAsync(string status, string clave, int codempresa) { await ServiceLocator.Remision.ActualizarStatusSRIPorClaveAsync(status, clave, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task ActualizarStatusSRIAsync(string status, int codnotacredito, int codempresa) { await ServiceLocator.Remision.ActualizarStatusSRIPorIdAsync(status, codnotacredito, codempresa).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task ActualizarGuiaAsync(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion) { await ServiceLocator.Remision.ActualizarGuiaAsync(codretencion, codempresa, serie, retencion, nroautorizacion).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<DataTable> InfoSerie_TipoFacturacionAsync(int codguia, int codempresa) { return ToDt(await ServiceLocator.Remision.InfoSerie_TipoFacturacionAsync(codguia, codempresa).ConfigureAwait(false)); }
        /// <summary>
        /// Sends the header, details and additional info as one request. Null lists become empty
        /// lists, and the fiscal series loses its dashes and is trimmed, so "001-002 " becomes
        /// "001002".
        /// </summary>
        public async System.Threading.Tasks.Task<RemisionResultadoGuardadoDto> GuardarAtomicoAsync(List<DetalleRemisionDto> detalles, List<RemisionInfoAdicionalDto> infoAdicional, string facturaNrocomp, string serieFiscal)
        {
            RemisionGuardarDto dto = new RemisionGuardarDto
            {
                Encabezado = ToDto(),
                Detalles = detalles ?? new List<DetalleRemisionDto>(),
                InfoAdicional = infoAdicional ?? new List<RemisionInfoAdicionalDto>(),
                FacturaNrocomp = facturaNrocomp,
                SerieFiscal = (serieFiscal ?? "").Replace("-", "").Trim()
            };
            // The DTO's IdempotencyKey travels both inside the DTO and as a separate argument.
            RemisionResultadoGuardadoDto result = await ServiceLocator.Remision.GuardarAtomicoAsync(dto, dto.IdempotencyKey).ConfigureAwait(false);
            // Only a successful result copies the assigned code, guide document and authorization
            // number into this instance, with null strings turned into empty ones, and then
            // acknowledges the operation. The server's key is preferred, and the request key is
            // used when that one is blank. A null or failed result leaves the instance untouched
            // and is returned as is.
            if (result != null && result.Exito)
            {
                codremision = result.Codremision;
                guiadoc = result.GuiadocAsignado ?? "";
                nroautorizacion = result.NroautorizacionAsignada ?? "";
                DurableHttpOperationAcknowledger.MarkApplied(
                        string.IsNullOrWhiteSpace(result.IdempotencyKey) ? dto.IdempotencyKey : result.IdempotencyKey);
            }
            return result;
        }
        public async System.Threading.Tasks.Task<DataSet> ObtenerTodoGridControlPaginadoAsync(FiltroRemisionPaginado filtro, int codempresa)
        {
            // A null filter is replaced by a default one, and a null service result by an empty
            // result, so PaginadoToDs always receives an object.
            RemisionPaginadoFiltroDto dtoFiltro = (filtro ?? new FiltroRemisionPaginado()).ToDto();
            return PaginadoToDs(await ServiceLocator.Remision.ObtenerTodoGridControlPaginadoAsync(dtoFiltro, codempresa).ConfigureAwait(false) ?? new RemisionPaginadoResultDto());
        }
        public async System.Threading.Tasks.Task<string> ObtenerFacturaVinculadaInfoAsync(int codempresa, long codremision) { return await ServiceLocator.Remision.ObtenerFacturaVinculadaInfoAsync(codempresa, codremision).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<RemisionAnularResultDto> AnularRemisionAsync(int codempresa, long codremision, string usuario) { return await ServiceLocator.Remision.AnularRemisionAsync(codempresa, codremision, usuario).ConfigureAwait(false); }

        /// <summary>
        /// When no record comes back, the instance keeps the constructor's defaults.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(int codremision, int codempresa)
        {
            RemisionDto one = await ServiceLocator.Remision.Top1Async(codremision, codempresa).ConfigureAwait(false);
            if (one != null) Copy(one);
        }
        /// <summary>
        /// Async factory, because a constructor cannot await the load.
        /// </summary>
        public static async System.Threading.Tasks.Task<Remision> CreateAsync(int codremision, int codempresa)
        {
            Remision instance = new Remision();
            await instance.InitializeFromApiAsync(codremision, codempresa).ConfigureAwait(false);
            return instance;
        }

        public long codremision { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecini { get; set; }
        public DateTime fecfin { get; set; }
        public string tipo { get; set; }
        public string nroauto { get; set; }
        public string nrocomp { get; set; }
        public string nrodecla { get; set; }
        public string codmotivo { get; set; }
        public string puntopart { get; set; }
        public string puntolleg { get; set; }
        public string codtransportista { get; set; }
        public string placa { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string iddestinatario { get; set; }
        public string nombredestinatario { get; set; }
        public string guiadoc { get; set; }
        public string nroautorizacion { get; set; }
        public string ruta { get; set; }
        public string status { get; set; }
        public string tipodestinatario { get; set; }

        /// <summary>
        /// Dates start at 1901-01-01 and strings start empty. Copy overwrites all of them with
        /// whatever the DTO holds.
        /// </summary>
        public Remision() { fecemis = new DateTime(1901, 1, 1); fecini = new DateTime(1901, 1, 1); fecfin = new DateTime(1901, 1, 1); tipo = ""; nroauto = ""; nrocomp = ""; nrodecla = ""; codmotivo = ""; puntopart = ""; puntolleg = ""; codtransportista = ""; placa = ""; observacion = ""; iddestinatario = ""; nombredestinatario = ""; guiadoc = ""; nroautorizacion = ""; ruta = ""; status = ""; tipodestinatario = ""; }
        /// <summary>
        /// Blocking counterpart of CreateAsync that holds the calling thread until Top1Async
        /// completes.
        /// </summary>
        public Remision(int codremision, int codempresa) : this() { RemisionDto one = ServiceLocator.Remision.Top1Async(codremision, codempresa).GetAwaiter().GetResult(); if (one != null) Copy(one); }

        /// <summary>
        /// Copies every property listed by ToDto, so a new field must be added to Copy, ToDto and
        /// the constructor defaults together.
        /// </summary>
        private void Copy(RemisionDto d)
        {
            codremision = d.codremision; fecemis = d.fecemis; fecini = d.fecini; fecfin = d.fecfin; tipo = d.tipo; nroauto = d.nroauto; nrocomp = d.nrocomp; nrodecla = d.nrodecla; codmotivo = d.codmotivo; puntopart = d.puntopart; puntolleg = d.puntolleg; codtransportista = d.codtransportista; placa = d.placa; observacion = d.observacion; codempresa = d.codempresa; iddestinatario = d.iddestinatario; nombredestinatario = d.nombredestinatario; guiadoc = d.guiadoc; nroautorizacion = d.nroautorizacion; ruta = d.ruta; status = d.status; tipodestinatario = d.tipodestinatario;
        }
        /// <summary>
        /// The blocking wrappers use GetAwaiter().GetResult(), which rethrows the task's own
        /// exception instead of wrapping it in an AggregateException.
        /// </summary>
        public int CantReg(int codempresa) { return ServiceLocator.Remision.CantRegAsync(codempresa).GetAwaiter().GetResult(); }
        public DataTable ObtenerTodos(int codempresa) { return ToDtTipado(ServiceLocator.Remision.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult()); }
        /// <summary>
        /// The page count comes from a separate count call made after the page fetch, using integer
        /// division. For 25 records at 10 per page, (24)/10+1 = 3. For 0 records it is (-1)/10+1 =
        /// 1, because division truncates toward zero. A page size of zero or less gives 0 pages.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas) { DataTable d = ToDtTipado(ServiceLocator.Remision.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult()); int reg = ServiceLocator.Remision.CantRegAsync(codempresa).GetAwaiter().GetResult(); totalpaginas = registrospagina > 0 ? (reg - 1) / registrospagina + 1 : 0; return d; }
        /// <summary>
        /// Delegates to BusquedaSeguraApiClient with the table "remision" and the fixed column
        /// names "codremision" and "fecemis". The caller's SQL fragments are passed through
        /// unchanged.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            return new BusquedaSeguraApiClient(null).ObtenerPaginadaLegacy(
                "remision", strsql, strsql2, "codremision", "fecemis", codempresa,
                paginasolicitada, registrospagina, out totalpaginas);
        }
        /// <summary>
        /// A null position from the service yields page 0 and row 0.
        /// </summary>
        public void ObtenerPosicion(long codremision, int codempresa, int registrospagina, out int pagina, out int fila) { var pos = ServiceLocator.Remision.ObtenerPosicionAsync(codremision, codempresa, registrospagina).GetAwaiter().GetResult(); pagina = pos?.Pagina ?? 0; fila = pos?.Fila ?? 0; }
        public bool ExisteReg(long codremision, int codempresa) { return ServiceLocator.Remision.ExisteRegAsync(codremision, codempresa).GetAwaiter().GetResult(); }
        public bool ExisteRegSer(string serie, int codempresa) { return ServiceLocator.Remision.ExisteRegSerAsync(serie, codempresa).GetAwaiter().GetResult(); }
        public void Agregar() { ServiceLocator.Remision.AgregarAsync(ToDto()).GetAwaiter().GetResult(); }
        public int ObtenerNumero(int codempresa) { return ServiceLocator.Remision.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult(); }
        public void Modificar() { ServiceLocator.Remision.ModificarAsync(ToDto()).GetAwaiter().GetResult(); }
        public void Eliminar(long codremision, int codempresa) { ServiceLocator.Remision.EliminarAsync(codremision, codempresa).GetAwaiter().GetResult(); }
        public string ExisteGuia(int codempresa, string nrocomp) { return ServiceLocator.Remision.ExisteGuiaAsync(codempresa, nrocomp).GetAwaiter().GetResult(); }
        public void CrearAjustePorGuia(int codremision, int codempresa) { ServiceLocator.Remision.CrearAjustePorGuiaAsync(codremision, codempresa).GetAwaiter().GetResult(); }
        public void ActualizarStatusSRI(string status, string clave, int codempresa) { ServiceLocator.Remision.ActualizarStatusSRIPorClaveAsync(status, clave, codempresa).GetAwaiter().GetResult(); }
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa) { ServiceLocator.Remision.ActualizarStatusSRIPorIdAsync(status, codnotacredito, codempresa).GetAwaiter().GetResult(); }
        public void ActualizarGuia(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion) { ServiceLocator.Remision.ActualizarGuiaAsync(codretencion, codempresa, serie, retencion, nroautorizacion).GetAwaiter().GetResult(); }
        public DataTable InfoSerie_TipoFacturacion(int codguia, int codempresa) { return ToDt(ServiceLocator.Remision.InfoSerie_TipoFacturacionAsync(codguia, codempresa).GetAwaiter().GetResult()); }
        /// <summary>
        /// Blocking counterpart of GuardarAtomicoAsync, with the same series normalization,
        /// empty-list defaults and write-back on success.
        /// </summary>
        public RemisionResultadoGuardadoDto GuardarAtomico(List<DetalleRemisionDto> detalles, List<RemisionInfoAdicionalDto> infoAdicional, string facturaNrocomp, string serieFiscal)
        {
            RemisionGuardarDto dto = new RemisionGuardarDto
            {
                Encabezado = ToDto(),
                Detalles = detalles ?? new List<DetalleRemisionDto>(),
                InfoAdicional = infoAdicional ?? new List<RemisionInfoAdicionalDto>(),
                FacturaNrocomp = facturaNrocomp,
                SerieFiscal = (serieFiscal ?? "").Replace("-", "").Trim()
            };
            RemisionResultadoGuardadoDto result = ServiceLocator.Remision.GuardarAtomicoAsync(dto, dto.IdempotencyKey).GetAwaiter().GetResult();
            if (result != null && result.Exito)
            {
                codremision = result.Codremision;
                guiadoc = result.GuiadocAsignado ?? "";
                nroautorizacion = result.NroautorizacionAsignada ?? "";
                DurableHttpOperationAcknowledger.MarkApplied(
                        string.IsNullOrWhiteSpace(result.IdempotencyKey) ? dto.IdempotencyKey : result.IdempotencyKey);
            }
            return result;
        }
        public DataSet ObtenerTodoGridControlPaginado(FiltroRemisionPaginado filtro, int codempresa)
        {
            RemisionPaginadoFiltroDto dtoFiltro = (filtro ?? new FiltroRemisionPaginado()).ToDto();
            return PaginadoToDs(ServiceLocator.Remision.ObtenerTodoGridControlPaginadoAsync(dtoFiltro, codempresa).GetAwaiter().GetResult() ?? new RemisionPaginadoResultDto());
        }
        /// <summary>
        /// Documentos is added first and Metadatos second, so they sit at indexes 0 and 1. Missing
        /// sections pass nulls to TypedTableMaterializer.Build through the null-conditional chains.
        /// </summary>
        private static DataSet PaginadoToDs(RemisionPaginadoResultDto result)
        {
            DataSet ds = new DataSet();
            DataTable docs = TypedTableMaterializer.Build(result?.Documentos?.Columnas,
                result?.Documentos?.Filas, TipoColumnaRemisionGrid, "Documentos");
            DataTable metadata = TypedTableMaterializer.Build(result?.Metadatos?.Columnas,
                result?.Metadatos?.Filas, TypedTableMaterializer.PaginationMetadataType, "Metadatos");
            ds.Tables.Add(docs); ds.Tables.Add(metadata);
            return ds;
        }
        /// <summary>
        /// Chooses a column type from the normalized name. Any other column gets null, which leaves
        /// its type to TypedTableMaterializer.Build.
        /// </summary>
        private static Type TipoColumnaRemisionGrid(string nombre)
        {
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "CODREMISION": return typeof(long);
                case "CODEMPRESA": return typeof(int);
                case "FECEMIS": case "FECINI": case "FECFIN": return typeof(DateTime);
                default: return null;
            }
        }
        public string ObtenerFacturaVinculadaInfo(int codempresa, long codremision) { return ServiceLocator.Remision.ObtenerFacturaVinculadaInfoAsync(codempresa, codremision).GetAwaiter().GetResult(); }
        public RemisionAnularResultDto AnularRemision(int codempresa, long codremision, string usuario) { return ServiceLocator.Remision.AnularRemisionAsync(codempresa, codremision, usuario).GetAwaiter().GetResult(); }

        private RemisionDto ToDto() { return new RemisionDto { codremision = codremision, fecemis = fecemis, fecini = fecini, fecfin = fecfin, tipo = tipo, nroauto = nroauto, nrocomp = nrocomp, nrodecla = nrodecla, codmotivo = codmotivo, puntopart = puntopart, puntolleg = puntolleg, codtransportista = codtransportista, placa = placa, observacion = observacion, codempresa = codempresa, iddestinatario = iddestinatario, nombredestinatario = nombredestinatario, guiadoc = guiadoc, nroautorizacion = nroautorizacion, ruta = ruta, status = status, tipodestinatario = tipodestinatario }; }

        /// <summary>
        /// Every column is typed object, and names go through AddDedup. Values beyond the column
        /// count are dropped, and cells not reached in a short row keep the new row's default. Null
        /// values, including JSON null after Unwrap, are stored as DBNull.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            DataTable t = new DataTable();
            if (dto == null) return t;
            foreach (string c in dto.Columnas) t.Columns.AddDedup(c, typeof(object));
            foreach (List<object> row in dto.Filas)
            {
                DataRow r = t.NewRow();
                for (int i = 0; i < row.Count && i < t.Columns.Count; i++) r[i] = Unwrap(row[i]) ?? DBNull.Value;
                t.Rows.Add(r);
            }
            return t;
        }

        /// <summary>
        /// Works in two passes. The first unwraps every row so that each column's type can come
        /// from its first non-null value, and the second fills the table. A string first value, or
        /// a column with no values at all, gives a string column; any other value gives an object
        /// column. For example, a column holding null and then "abc" is string, while one starting
        /// with 5L is object. A date-like string has already become a DateTime, so its column is
        /// object.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            DataTable dt = new DataTable();
            if (src == null) return dt;
            int ncol = src.Columnas.Count;
            List<object[]> rows = new List<object[]>();
            foreach (List<object> fila in src.Filas)
            {
                // Short rows leave their trailing slots null, and these become DBNull later.
                object[] vals = new object[ncol];
                for (int i = 0; i < ncol && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                rows.Add(vals);
            }
            for (int i = 0; i < ncol; i++)
            {
                bool encontrado = false;
                bool esTexto = false;
                foreach (object[] vals in rows)
                    if (vals[i] != null) { encontrado = true; esTexto = vals[i] is string; break; }
                dt.Columns.AddDedup(src.Columnas[i], (esTexto || !encontrado) ? typeof(string) : typeof(object));
            }
            foreach (object[] vals in rows)
            {
                DataRow r = dt.NewRow();
                for (int i = 0; i < ncol; i++) r[i] = vals[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            // Marks the loaded rows as unchanged, so they are not reported as pending additions.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns JsonElement values from System.Text.Json deserialization into CLR values, and
        /// returns any other object unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        {
                            string s = je.GetString();
                            DateTime dt;
                            // A string that TryGetDateTime accepts in ISO 8601 form becomes a
                            // DateTime, and any other string stays as text.
                            return je.TryGetDateTime(out dt) ? (object)dt : s;
                        }
                    case System.Text.Json.JsonValueKind.Number:
                        {
                            long l;
                            // Integers that fit in Int64 become long, so 42 becomes 42L.
                            // Fractional numbers such as 4.5 become double, and anything neither
                            // accepts is returned as its raw text.
                            if (je.TryGetInt64(out l)) return l;
                            double d;
                            return je.TryGetDouble(out d) ? (object)d : je.GetRawText();
                        }
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects and arrays come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
