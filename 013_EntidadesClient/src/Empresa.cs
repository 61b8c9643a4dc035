/*
 * Client-side company object that forwards its queries and mutations to the service behind
 * ServiceLocator.Empresa and reshapes the replies into DataTables or its own properties. Most
 * operations exist twice. The async form awaits the service with ConfigureAwait(false), and the
 * sync form blocks on the same call through GetAwaiter().GetResult(). Table replies arrive as
 * GalvefenTablaDto and pass through ToDt or ToDtTipado, which both turn JSON cells into CLR values
 * via Unwrap. Instance data comes from the Top1 DTO through CopyFrom, by way of the int
 * constructor, CreateAsync or ObtenerAsync, and a few leftover members are inert stubs that return
 * empty or fixed values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Empresa
    {
        /// <summary>
        /// Each thread gets its own copy, starting at false. A report issued from inside LogError
        /// that calls LogError again on the same thread returns at once instead of recursing, while
        /// other threads can still log at the same time.
        /// </summary>
        [ThreadStatic] private static bool _enLog;   // guard anti-recursión de LogError

        /// <summary>
        /// Passes null as licencia to the same service call the overload below uses. The reply goes
        /// through ToDtTipado, so each column's type follows its first non-null value.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync()
        {
            return ToDtTipado(await ServiceLocator.Empresa.ObtenerTodosAsync(null).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(string licencia)
        {
            return ToDtTipado(await ServiceLocator.Empresa.ObtenerTodosAsync(licencia).ConfigureAwait(false));
        }

        /// <summary>
        /// Unlike the other queries, this builds a fixed two-column table (dtnm, nombre) itself. It
        /// has zero rows when the service returns null and exactly one row otherwise, with null
        /// fields stored as "".
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> Top2Async(int codempresa)
        {
            var v = await ServiceLocator.Empresa.Top2(codempresa).ConfigureAwait(false);
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("dtnm", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            if (v != null) dt.Rows.Add(v.dtnm ?? "", v.nombre ?? "");
            return dt;
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerAccesoAsync()
        {
            return ToDtTipado(await ServiceLocator.Empresa.ObtenerAccesoAsync(null).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerAccesoAsync(string licencia)
        {
            return ToDtTipado(await ServiceLocator.Empresa.ObtenerAccesoAsync(licencia).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerAcceso2Async()
        {
            return ToDtTipado(await ServiceLocator.Empresa.ObtenerAcceso2Async(null).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerAcceso2Async(string licencia)
        {
            return ToDtTipado(await ServiceLocator.Empresa.ObtenerAcceso2Async(licencia).ConfigureAwait(false));
        }

        /// <summary>
        /// Same conversion path as ObtenerTodosAsync: service table reply, then ToDtTipado.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObteberPendientesAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Empresa.DocumentosPendientesAsync(codempresa).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerPendientesConteoAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Empresa.DocumentosPendientesConteoAsync(codempresa).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObteberPendientesAsync(string tipo, int codempresa)
        {
            // The service takes codempresa before tipo, the reverse of this method's parameter
            // order.
            return ToDtTipado(await ServiceLocator.Empresa.DocumentosPendientesFEAsync(codempresa, tipo).ConfigureAwait(false));
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerPendientesLegacyAsync(int coddoc, string tipo, int codempresa)
        {
            // Arguments are reordered to coddoc, codempresa, tipo for the service call.
            return ToDtTipado(await ServiceLocator.Empresa.DocumentosPendientesUnicoAsync(coddoc, codempresa, tipo).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegLegacyAsync(int codempresa)
            => await ServiceLocator.Empresa.ExisteRegAsync(codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<string> ObtenerrucAsync(int codempresa)
            => await ServiceLocator.Empresa.ObtenerRucAsync(codempresa).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<bool> ExisteDatosTribAsync(int codempresa)
            => await ServiceLocator.Empresa.ExisteDatosTribAsync(codempresa).ConfigureAwait(false);
        /// <summary>
        /// Uses ToDt rather than ToDtTipado, so every column is typed object and the rows are left
        /// in the Added state.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerDatosTribLegacyAsync(int codempresa)
            => ToDt(await ServiceLocator.Empresa.ObtenerDatosTribTablaAsync(codempresa).ConfigureAwait(false));

        public async System.Threading.Tasks.Task<int> CantRegAsync()
            => await ServiceLocator.Empresa.CantRegAsync().ConfigureAwait(false);

        /// <summary>
        /// The atomic create/modify/add/delete calls hand the input DTO to the service and return
        /// its result DTO unchanged, with no local state touched.
        /// </summary>
        public async System.Threading.Tasks.Task<AsistenteCrearEmpresaResultDto> CrearEmpresaConTribAtomicoAsync(AsistenteCrearEmpresaInputDto input)
            => await ServiceLocator.Empresa.CrearEmpresaConTribAtomicoAsync(input).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<EmpresaModificarMaestroResultDto> ModificarEmpresaMaestroAtomicoAsync(EmpresaModificarMaestroInputDto input)
            => await ServiceLocator.Empresa.ModificarEmpresaMaestroAtomicoAsync(input).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<EmpresaAgregarMaestroResultDto> AgregarEmpresaMaestroAtomicoAsync(EmpresaAgregarMaestroInputDto input)
            => await ServiceLocator.Empresa.AgregarEmpresaMaestroAtomicoAsync(input).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<EmpresaEliminarResultDto> EliminarEmpresaAtomicoAsync(int codempresa)
            => await ServiceLocator.Empresa.EliminarEmpresaAtomicoAsync(codempresa).ConfigureAwait(false);

        // impl interna async (carga configuración por API).
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int codempresa)
        {
            // A non-positive id skips the service call and leaves every property at its
            // initializer: "" for strings, 0 for counters, null for logo.
            if (codempresa <= 0) return;
            var d = await ServiceLocator.Empresa.Top1(codempresa).ConfigureAwait(false);
            // When the service finds nothing, codempresa stays 0 even if a positive id was
            // requested, which lets callers detect a miss.
            if (d != null) CopyFrom(d);
        }

        /// <summary>Constructor asíncrono real: carga los datos maestros por API.</summary>
        public static async System.Threading.Tasks.Task<Empresa> CreateAsync(int codempresa)
        {
            // Gives the same result as ObtenerAsync; both return a new instance filled through
            // CopyFrom.
            var inst = new Empresa();
            await inst.InitializeFromApiAsync1(codempresa).ConfigureAwait(false);
            return inst;
        }

        public int codempresa { get; set; }
        public string nombre { get; set; } = "";
        public string direccion { get; set; } = "";
        public string tlf { get; set; } = "";
        public string ruc { get; set; } = "";
        /// <summary>
        /// CopyFrom never assigns logo, so it stays null unless a caller sets it.
        /// </summary>
        public Image logo { get; set; }
        public int correcxcISLR { get; set; }
        public int correcxcFACT { get; set; }
        public int correcxcIMUN { get; set; }
        public int correcxcRIVA { get; set; }
        public int correcxcNDB { get; set; }
        public int correcxcNCR { get; set; }
        public int correcxcAJNM { get; set; }
        public int correcxcAJPM { get; set; }
        public int correcxcADEL { get; set; }
        public int correcxcCOBR { get; set; }
        public int correcxcCOTI { get; set; }
        public int correcxcDEVO { get; set; }
        public int correcxcPEDI { get; set; }
        public int correcxcDESP { get; set; }
        public int correcxcENT { get; set; }
        public int correcxpISLR { get; set; }
        public int correcxpFACT { get; set; }
        public int correcxpIMUN { get; set; }
        public int correcxpRIVA { get; set; }
        public int correcxpNDB { get; set; }
        public int correcxpNCR { get; set; }
        public int correcxpAJNM { get; set; }
        public int correcxpAJPM { get; set; }
        public int correcxpADEL { get; set; }
        public int correcxpCOMP { get; set; }
        public int correcxpPAGO { get; set; }
        public int correcxpDEVO { get; set; }
        public int correcxpORDE { get; set; }
        public int correcxpIMP { get; set; }
        public int correcxpPREV { get; set; }
        public int correinvAJUSTE { get; set; }
        public int corremovBANC { get; set; }
        public int corremovCAJA { get; set; }
        public int corremovORDEN { get; set; }
        public int correTOMA { get; set; }
        public int correARQUEO { get; set; }
        /// <summary>
        /// Alias over correARQUEO with no storage of its own; writing either property changes both.
        /// </summary>
        public int correArqueo { get { return correARQUEO; } set { correARQUEO = value; } }
        public int aplicaarqueo { get; set; }
        public int correrequi { get; set; }
        public int correrecepcion { get; set; }
        public int corretraslado { get; set; }
        /// <summary>
        /// The only counter declared as long; the others are int.
        /// </summary>
        public long correremision { get; set; }
        public int correConciliacion { get; set; }
        public int contabilidadenlinea { get; set; }
        public string aux { get; set; } = "";
        public string dtnm { get; set; } = "";
        public string dtnm1 { get; set; } = "";
        public string leu { get; set; } = "";
        public string GarantiaInfoAdicional { get; set; } = "";
        public string titulotributario1 { get; set; } = "";
        public string titulotributario2 { get; set; } = "";
        public string codmoneda { get; set; } = "";
        public string correoelectronico { get; set; } = "";

        public Empresa() { }

        /// <summary>
        /// Blocks the calling thread until Top1 completes. GetResult rethrows the service's own
        /// exception rather than an AggregateException, so a failure escapes the constructor
        /// directly.
        /// </summary>
        public Empresa(int codempresa)
        {
            if (codempresa <= 0) return;
            var d = ServiceLocator.Empresa.Top1(codempresa).GetAwaiter().GetResult();
            if (d != null) CopyFrom(d);
        }

        public static async Task<Empresa> ObtenerAsync(int codempresa)
        {
            var e = new Empresa();
            // Returns the blank instance for ids of 0 or below, as the int constructor does.
            if (codempresa <= 0) return e;
            var d = await ServiceLocator.Empresa.Top1(codempresa).ConfigureAwait(false);
            if (d != null) e.CopyFrom(d);
            return e;
        }

        /// <summary>
        /// String fields are coalesced to "" so they keep the non-null values their initializers
        /// give them, and numeric fields are copied as they are. codempresa is overwritten with the
        /// DTO's own value, not the id that was requested.
        /// </summary>
        private void CopyFrom(EmpresaDto d)
        {
            codempresa = d.codempresa;
            nombre = d.nombre ?? "";
            direccion = d.direccion ?? "";
            tlf = d.tlf ?? "";
            ruc = d.ruc ?? "";
            aux = d.aux ?? "";
            dtnm = d.dtnm ?? "";
            dtnm1 = d.dtnm1 ?? "";
            leu = d.leu ?? "";
            GarantiaInfoAdicional = d.GarantiaInfoAdicional ?? "";
            correcxcISLR = d.correcxcISLR; correcxcFACT = d.correcxcFACT; correcxcIMUN = d.correcxcIMUN;
            correcxcRIVA = d.correcxcRIVA; correcxcNDB = d.correcxcNDB; correcxcNCR = d.correcxcNCR;
            correcxcAJNM = d.correcxcAJNM; correcxcAJPM = d.correcxcAJPM; correcxcADEL = d.correcxcADEL;
            correcxcCOBR = d.correcxcCOBR; correcxcCOTI = d.correcxcCOTI; correcxcDEVO = d.correcxcDEVO;
            correcxcPEDI = d.correcxcPEDI; correcxcDESP = d.correcxcDESP; correcxcENT = d.correcxcENT;
            correcxpISLR = d.correcxpISLR; correcxpFACT = d.correcxpFACT; correcxpIMUN = d.correcxpIMUN;
            correcxpRIVA = d.correcxpRIVA; correcxpNDB = d.correcxpNDB; correcxpNCR = d.correcxpNCR;
            correcxpAJNM = d.correcxpAJNM; correcxpAJPM = d.correcxpAJPM; correcxpADEL = d.correcxpADEL;
            correcxpCOMP = d.correcxpCOMP; correcxpPAGO = d.correcxpPAGO; correcxpDEVO = d.correcxpDEVO;
            correcxpORDE = d.correcxpORDE; correcxpIMP = d.correcxpIMP; correcxpPREV = d.correcxpPREV;
            correinvAJUSTE = d.correinvAJUSTE; corremovBANC = d.corremovBANC; corremovCAJA = d.corremovCAJA;
            corremovORDEN = d.corremovORDEN; correTOMA = d.correTOMA; correARQUEO = d.correARQUEO;
            aplicaarqueo = d.aplicaarqueo; correrequi = d.correrequi; correrecepcion = d.correrecepcion;
            corretraslado = d.corretraslado; correremision = d.correremision; correConciliacion = d.correConciliacion;
            contabilidadenlinea = d.contabilidadenlinea;
            titulotributario1 = d.titulotributario1 ?? "";
            titulotributario2 = d.titulotributario2 ?? "";
            codmoneda = d.codmoneda ?? "";
            correoelectronico = d.correoelectronico ?? "";
        }

        // Legacy: convierte bytes→Image (API).
        internal static Image BytesToImage(byte[] bytes)
        {
            // Null or empty input yields null, and any decoding failure is swallowed and also
            // yields null. The MemoryStream is not disposed, since an Image built from a stream
            // needs that stream open for as long as the image is used.
            if (bytes == null || bytes.Length == 0) return null;
            try { return Image.FromStream(new MemoryStream(bytes)); } catch { return null; }
        }

        /// <summary>
        /// The attribute only raises a compile-time warning, and any call still throws
        /// NotSupportedException at run time.
        /// </summary>
        [Obsolete("El SQL libre desde el cliente fue deshabilitado. Use un método tipado de Entidades.Client.")]
        public DataTable ConsultaTrivial(string trivial)
            => throw new NotSupportedException("ConsultaTrivial fue deshabilitado por seguridad. Use un endpoint API tipado.");

        /// <summary>
        /// Always returns an empty string, whatever the connection state.
        /// </summary>
        public string ObtenerNombreDB()
            => string.Empty;

        /// <summary>
        /// Severity 0 is replaced by 3 and any other value passes through, so 0 is reported as 3
        /// and 2 as 2. The user and machine names are taken from the local environment at call
        /// time.
        /// </summary>
        public void LogError(string mensaje, string stack, string app, string origen, byte severidad)
        {
            // Set below while reporting, so a nested call on this thread ends here silently.
            if (_enLog) return;
            try
            {
                _enLog = true;
                DiagnosticoReporter.Reportar(new LogErrorInputDto
                {
                    Mensaje = mensaje, StackTrace = stack, App = app, Origen = origen,
                    Severidad = severidad == 0 ? (byte)3 : severidad,
                    Usuario = Environment.UserName, Maquina = Environment.MachineName
                });
            }
            catch { /* best-effort a nivel de llamada completa */ }
            finally { _enLog = false; }
        }

        /// <summary>
        /// Both return a fresh empty DataSet on every call; nothing is loaded into it.
        /// </summary>
        public DataSet DataSetBuff() => new DataSet();
        public Task<DataSet> DartSet2Async() => System.Threading.Tasks.Task.FromResult(new DataSet()); // infraestructura SQL local deshabilitada

        /// <summary>
        /// Sync twin of ObtenerTodosAsync; it blocks on the same service call and converts the
        /// result the same way.
        /// </summary>
        public DataTable ObtenerTodos()
        {
            return ToDtTipado(ServiceLocator.Empresa.ObtenerTodosAsync(null).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos(string licencia)
        {
            return ToDtTipado(ServiceLocator.Empresa.ObtenerTodosAsync(licencia).GetAwaiter().GetResult());
        }

        public DataTable Top2(int codempresa)
        {
            // Same fixed two-column, zero-or-one-row table as Top2Async, built after a blocking
            // call.
            var v = ServiceLocator.Empresa.Top2(codempresa).GetAwaiter().GetResult();
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("dtnm", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            if (v != null) dt.Rows.Add(v.dtnm ?? "", v.nombre ?? "");
            return dt;
        }

        public DataTable ObtenerAcceso()
        {
            return ToDtTipado(ServiceLocator.Empresa.ObtenerAccesoAsync(null).GetAwaiter().GetResult());
        }
        public DataTable ObtenerAcceso(string licencia)
        {
            return ToDtTipado(ServiceLocator.Empresa.ObtenerAccesoAsync(licencia).GetAwaiter().GetResult());
        }
        public DataTable ObtenerAcceso2()
        {
            return ToDtTipado(ServiceLocator.Empresa.ObtenerAcceso2Async(null).GetAwaiter().GetResult());
        }
        public DataTable ObtenerAcceso2(string licencia)
        {
            return ToDtTipado(ServiceLocator.Empresa.ObtenerAcceso2Async(licencia).GetAwaiter().GetResult());
        }

        public DataTable ObteberPendientes(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Empresa.DocumentosPendientesAsync(codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerPendientesConteo(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Empresa.DocumentosPendientesConteoAsync(codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObteberPendientes(string tipo, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Empresa.DocumentosPendientesFEAsync(codempresa, tipo).GetAwaiter().GetResult());
        }
        public DataTable ObtenerPendientes(int coddoc, string tipo, int codempresa)
        {
            return ToDtTipado(ServiceLocator.Empresa.DocumentosPendientesUnicoAsync(coddoc, codempresa, tipo).GetAwaiter().GetResult());
        }
        /// <summary>
        /// Does the same work as ObtenerPendientesLegacyAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerPendientesAsync(int coddoc, string tipo, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Empresa.DocumentosPendientesUnicoAsync(coddoc, codempresa, tipo).ConfigureAwait(false));
        }

        public bool ExisteReg(int codempresa)
            => ServiceLocator.Empresa.ExisteRegAsync(codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Hands back the service task as it is, with no await, unlike ExisteRegLegacyAsync, which
        /// awaits it.
        /// </summary>
        public System.Threading.Tasks.Task<bool> ExisteRegAsync(int codempresa)
            => ServiceLocator.Empresa.ExisteRegAsync(codempresa);
        public string Obtenerruc(int codempresa)
            => ServiceLocator.Empresa.ObtenerRucAsync(codempresa).GetAwaiter().GetResult();

        public bool ExisteDatosTrib(int codempresa)
            => ServiceLocator.Empresa.ExisteDatosTribAsync(codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerDatosTrib(int codempresa)
            => ToDt(ServiceLocator.Empresa.ObtenerDatosTribTablaAsync(codempresa).GetAwaiter().GetResult());
        public async System.Threading.Tasks.Task<DataTable> ObtenerDatosTribAsync(int codempresa)
            => ToDt(await ServiceLocator.Empresa.ObtenerDatosTribTablaAsync(codempresa).ConfigureAwait(false));

        public int CantReg()
            => ServiceLocator.Empresa.CantRegAsync().GetAwaiter().GetResult();

        public AsistenteCrearEmpresaResultDto CrearEmpresaConTribAtomico(AsistenteCrearEmpresaInputDto input)
            => ServiceLocator.Empresa.CrearEmpresaConTribAtomicoAsync(input).GetAwaiter().GetResult();
        public EmpresaModificarMaestroResultDto ModificarEmpresaMaestroAtomico(EmpresaModificarMaestroInputDto input)
            => ServiceLocator.Empresa.ModificarEmpresaMaestroAtomicoAsync(input).GetAwaiter().GetResult();
        public EmpresaAgregarMaestroResultDto AgregarEmpresaMaestroAtomico(EmpresaAgregarMaestroInputDto input)
            => ServiceLocator.Empresa.AgregarEmpresaMaestroAtomicoAsync(input).GetAwaiter().GetResult();
        public EmpresaEliminarResultDto EliminarEmpresaAtomico(int codempresa)
            => ServiceLocator.Empresa.EliminarEmpresaAtomicoAsync(codempresa).GetAwaiter().GetResult();

        // Legacy: convierte Image→bytes para el envío a API.
        internal static byte[] Image2Bytes(Image img)
        {
            // A null image gives an empty array, not null. Fed back to BytesToImage, that empty
            // array becomes null again.
            if (img == null) return new byte[0];
            // DeleteOnClose removes the temp file when fs is closed, and OpenOrCreate opens the
            // empty file GetTempFileName has just created.
            FileStream fs = new FileStream(Path.GetTempFileName(), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            // Always encodes as PNG, whatever format the image was loaded from.
            img.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
            // Rewinds so the read below starts at the bytes Save just wrote.
            fs.Position = 0;
            // Convert.ToInt32 throws OverflowException if the encoded length exceeds int.MaxValue.
            int len = Convert.ToInt32(fs.Length);
            byte[] bits = new byte[len];
            fs.Read(bits, 0, len);
            fs.Close();
            return bits;
        }

        /// <summary>
        /// A null dto gives an empty table with no columns. Otherwise every column is typed object,
        /// in the order the DTO lists them.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var col in dto.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Short rows leave their trailing columns as DBNull, and extra cells are dropped.
                // With 3 columns, a 2-cell row leaves column 3 empty and a 4-cell row loses its
                // 4th cell.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++) row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // Variante tipada por columna: columnas sin valores o de texto -> string, resto -> object.
        private static DataTable ToDtTipado(GalvefenTablaDto dto)
        {
            // Two passes are needed because a column's type must be fixed before the column is
            // added. All cells are unwrapped into a buffer first, then inspected per column, and
            // only then copied into rows.
            var dt = new DataTable();
            if (dto == null) return dt;
            int n = dto.Columnas.Count;
            var cells = new System.Collections.Generic.List<object[]>();
            foreach (var fila in dto.Filas)
            {
                var vals = new object[n];
                // Works like ToDt's bounds: cells past n are ignored, and missing cells stay null
                // in the buffer.
                for (int i = 0; i < n && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                cells.Add(vals);
            }
            for (int i = 0; i < n; i++)
            {
                // Only the first non-null value in each column decides its type. A string or an
                // all-null column becomes string, and anything else becomes object. A column
                // reading null, 5, "x" gets object because 5 came first, while "a", 7 gets string.
                bool isNull = true, isStr = false;
                foreach (var vals in cells)
                    if (vals[i] != null) { isNull = false; isStr = vals[i] is string; break; }
                dt.Columns.AddDedup(dto.Columnas[i], (isStr || isNull) ? typeof(string) : typeof(object));
            }
            foreach (var vals in cells)
            {
                var row = dt.NewRow();
                // Null buffer entries are stored as DBNull, so a DataTable with an empty cell
                // reads DBNull, not null.
                for (int i = 0; i < n; i++) row[i] = vals[i] ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every row Unchanged, so GetChanges on these tables reports nothing pending.
            // ToDt skips this step, so its rows stay Added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Values that are not a JsonElement come back as they are. JSON values are mapped to plain
        /// CLR values so DataTable cells hold strings, numbers, DateTime or bool.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        string s = je.GetString();
                        // A string that TryGetDateTime accepts, meaning an ISO 8601 date-time,
                        // becomes a DateTime. Every other string stays text.
                        if (je.TryGetDateTime(out DateTime dtp)) return dtp;   // fechas del servidor -> DateTime
                        return s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come out as long. A fraction or an integer beyond long's range
                        // falls to double, so 42 gives 42L and 4.5 gives 4.5d, with the raw text
                        // as the last fallback.
                        if (je.TryGetInt64(out long lv)) return lv;
                        return je.TryGetDouble(out double dv) ? (object)dv : je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // JSON null becomes null, which the table builders store as DBNull.
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Arrays, objects and other kinds are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }

        // ==================================================================
        //  RESIDUAL sync-only / infraestructura deshabilitada.
        // ==================================================================
        public void IniciarBatch() { /* infraestructura SQL local deshabilitada */ }
        /// <summary>
        /// Returns a new empty DataSet on every call.
        /// </summary>
        public DataSet DartSetBatch() { return new DataSet(); }
        /// <summary>
        /// Always returns "1" and clears nothing.
        /// </summary>
        public string Limpiar() { return "1"; }
        /// <summary>
        /// Always returns false, setting mensaje to a fixed text, and the connection is never
        /// changed.
        /// </summary>
        public static bool CambiarConexionPorAlias(string alias, out string mensaje)
        { mensaje = "El cambio de conexión SQL local está deshabilitado. Seleccione el entorno mediante la configuración segura del API."; return false; }
    }
}
