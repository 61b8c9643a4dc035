/*
 * Describes how to read a bank statement file: file format, delimiter, encoding, rows to skip, the
 * column positions of each value, how the amount is laid out, and the number separators. It is
 * stored as one row of ExtractoBancoPlantilla. A new instance starts with defaults and
 * codplantilla 0, while the int constructor loads an existing row. Guardar inserts while
 * codplantilla is 0 and then keeps the new key, so later calls update that row. Anular
 * soft-deletes the row, and the two list methods return only active templates of an account. Char
 * values go through EscaparChar and strings have their quotes doubled before being concatenated
 * into SQL.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{
    public class ExtractoBancoPlantilla
    {
        /// <summary>
        /// Bank codes stored in tipobanco. TIPO_OTROS is the default for new instances and the
        /// fallback when the stored value is empty.
        /// </summary>
        public const char TIPO_PICHINCHA = 'P';
        public const char TIPO_PACIFICO = 'B';
        public const char TIPO_OTROS = 'O';

        /// <summary>
        /// Codes stored in modomonto. MODO_SIGNO is the default for new instances and the fallback
        /// when the stored value is empty.
        /// </summary>
        public const char MODO_SIGNO = 'S';
        public const char MODO_DEB_CRED = 'D';
        public const char MODO_TIPO_MONTO = 'T';

        /// <summary>
        /// Each field is exposed by a plain get/set property below with no validation. Any value,
        /// including a column number of 0 or a negative one, is saved exactly as set.
        /// </summary>
        private int pcodplantilla;
        private int pcodempresa;
        private string pcodctabco;
        private char ptipobanco;
        private string pnombre;
        private string pformatoarch;
        private char pdelimitador;
        private string pencoding;
        private int pfilaencab;
        private int pomitirinicio;
        private int pomitirfinal;
        private int pcolfecha;
        private string pformatofecha;
        private int pcoldocumento;
        private int pcoldescripcion;
        private char pmodomonto;
        private int pcolmonto;
        private int pcoldebito;
        private int pcolcredito;
        private int pcoltipo;
        private string pvalordebito;
        private int pcolsaldo;
        private char pdecimalsep;
        private char pmilessep;
        private char pestado;

        public int codplantilla { get { return pcodplantilla; } set { pcodplantilla = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string codctabco { get { return pcodctabco; } set { pcodctabco = value; } }
        public char tipobanco { get { return ptipobanco; } set { ptipobanco = value; } }
        public string nombre { get { return pnombre; } set { pnombre = value; } }
        public string formatoarch { get { return pformatoarch; } set { pformatoarch = value; } }
        public char delimitador { get { return pdelimitador; } set { pdelimitador = value; } }
        public string encoding { get { return pencoding; } set { pencoding = value; } }
        public int filaencab { get { return pfilaencab; } set { pfilaencab = value; } }
        public int omitirinicio { get { return pomitirinicio; } set { pomitirinicio = value; } }
        public int omitirfinal { get { return pomitirfinal; } set { pomitirfinal = value; } }
        public int colfecha { get { return pcolfecha; } set { pcolfecha = value; } }
        public string formatofecha { get { return pformatofecha; } set { pformatofecha = value; } }
        public int coldocumento { get { return pcoldocumento; } set { pcoldocumento = value; } }
        public int coldescripcion { get { return pcoldescripcion; } set { pcoldescripcion = value; } }
        public char modomonto { get { return pmodomonto; } set { pmodomonto = value; } }
        public int colmonto { get { return pcolmonto; } set { pcolmonto = value; } }
        public int coldebito { get { return pcoldebito; } set { pcoldebito = value; } }
        public int colcredito { get { return pcolcredito; } set { pcolcredito = value; } }
        public int coltipo { get { return pcoltipo; } set { pcoltipo = value; } }
        public string valordebito { get { return pvalordebito; } set { pvalordebito = value; } }
        public int colsaldo { get { return pcolsaldo; } set { pcolsaldo = value; } }
        public char decimalsep { get { return pdecimalsep; } set { pdecimalsep = value; } }
        public char milessep { get { return pmilessep; } set { pmilessep = value; } }
        public char estado { get { return pestado; } set { pestado = value; } }

        /// <summary>
        /// Constructor por defecto con valores iniciales.
        /// </summary>
        public ExtractoBancoPlantilla()
        {
            // A codplantilla of 0 marks the template as unsaved, so Guardar inserts it. Fields not
            // set here (codempresa, omitirinicio, omitirfinal and all column numbers) keep their
            // int default of 0.
            this.pcodplantilla = 0;
            this.ptipobanco = TIPO_OTROS;
            this.pformatoarch = "CSV";
            this.pdelimitador = ',';
            this.pencoding = "UTF8";
            this.pfilaencab = 1;
            this.pformatofecha = "dd/MM/yyyy";
            this.pmodomonto = MODO_SIGNO;
            this.pvalordebito = "D";
            this.pdecimalsep = '.';
            this.pmilessep = ',';
            this.pestado = 'A';
            this.pcodctabco = "";
            this.pnombre = "";
        }

        /// <summary>
        /// Carga una plantilla existente desde la bd.
        /// </summary>
        public ExtractoBancoPlantilla(int codplantilla)
        {
            // This constructor does not chain to the default one, so it does not start from those
            // defaults.
            DBDatos db = new DBDatos();
            string mysql = "SELECT codplantilla, codempresa, codctabco, tipobanco, nombre, formatoarch, delimitador, encoding, " +
                "filaencab, omitirinicio, omitirfinal, colfecha, formatofecha, coldocumento, coldescripcion, modomonto, colmonto, " +
                "coldebito, colcredito, coltipo, valordebito, colsaldo, decimalsep, milessep, estado " +
                "FROM ExtractoBancoPlantilla WHERE codplantilla = " + codplantilla.ToString();
            System.Data.DataRow dr = db.RegistroTabla(mysql);
            // When no row matches, codplantilla is 0 and every other field keeps its type default:
            // null strings and '\0' chars. A later Guardar would then insert, using its own
            // fallbacks for the null strings.
            if (dr == null)
            {
                this.pcodplantilla = 0;
                return;
            }
            this.pcodplantilla = Convert.ToInt32(dr["codplantilla"]);
            this.pcodempresa = Convert.ToInt32(dr["codempresa"]);
            this.pcodctabco = dr["codctabco"].ToString();
            // Char columns are read as the first character of their text. DBNull converts to an
            // empty string, so both NULL and empty values fall back to the default.
            this.ptipobanco = string.IsNullOrEmpty(dr["tipobanco"].ToString()) ? TIPO_OTROS : dr["tipobanco"].ToString()[0];
            this.pnombre = dr["nombre"].ToString();
            // formatoarch and encoding have no fallback here; a NULL column loads as an empty
            // string.
            this.pformatoarch = dr["formatoarch"].ToString();
            this.pdelimitador = string.IsNullOrEmpty(dr["delimitador"].ToString()) ? ',' : dr["delimitador"].ToString()[0];
            this.pencoding = dr["encoding"].ToString();
            // Int columns have no fallback, so Convert.ToInt32 throws if any of them is NULL.
            this.pfilaencab = Convert.ToInt32(dr["filaencab"]);
            this.pomitirinicio = Convert.ToInt32(dr["omitirinicio"]);
            this.pomitirfinal = Convert.ToInt32(dr["omitirfinal"]);
            this.pcolfecha = Convert.ToInt32(dr["colfecha"]);
            this.pformatofecha = dr["formatofecha"].ToString();
            this.pcoldocumento = Convert.ToInt32(dr["coldocumento"]);
            this.pcoldescripcion = Convert.ToInt32(dr["coldescripcion"]);
            this.pmodomonto = string.IsNullOrEmpty(dr["modomonto"].ToString()) ? MODO_SIGNO : dr["modomonto"].ToString()[0];
            this.pcolmonto = Convert.ToInt32(dr["colmonto"]);
            this.pcoldebito = Convert.ToInt32(dr["coldebito"]);
            this.pcolcredito = Convert.ToInt32(dr["colcredito"]);
            this.pcoltipo = Convert.ToInt32(dr["coltipo"]);
            this.pvalordebito = dr["valordebito"].ToString();
            this.pcolsaldo = Convert.ToInt32(dr["colsaldo"]);
            this.pdecimalsep = string.IsNullOrEmpty(dr["decimalsep"].ToString()) ? '.' : dr["decimalsep"].ToString()[0];
            this.pmilessep = string.IsNullOrEmpty(dr["milessep"].ToString()) ? ',' : dr["milessep"].ToString()[0];
            this.pestado = string.IsNullOrEmpty(dr["estado"].ToString()) ? 'A' : dr["estado"].ToString()[0];
        }

        /// <summary>
        /// Inserta (codplantilla==0) o actualiza (codplantilla!=0). Retorna codplantilla.
        /// </summary>
        public int Guardar(string usuariocrea)
        {
            DBDatos db = new DBDatos();
            // Null strings fall back to the same values the default constructor uses. Quotes are
            // then doubled so each value stays inside its SQL literal.
            string nombreEsc = (this.pnombre ?? "").Replace("'", "''");
            string formatoEsc = (this.pformatoarch ?? "CSV").Replace("'", "''");
            string encEsc = (this.pencoding ?? "UTF8").Replace("'", "''");
            string formatoFechaEsc = (this.pformatofecha ?? "dd/MM/yyyy").Replace("'", "''");
            string valorDebEsc = (this.pvalordebito ?? "D").Replace("'", "''");
            string ctabcoEsc = (this.pcodctabco ?? "").Replace("'", "''");
            string usuarioEsc = (usuariocrea ?? "").Replace("'", "''");

            // The choice between insert and update depends only on codplantilla. An instance
            // loaded with an unknown key therefore inserts a new row instead of failing.
            if (this.pcodplantilla == 0)
            {
                string mysql = "INSERT INTO ExtractoBancoPlantilla (codempresa, codctabco, tipobanco, nombre, formatoarch, " +
                    "delimitador, encoding, filaencab, omitirinicio, omitirfinal, colfecha, formatofecha, coldocumento, " +
                    "coldescripcion, modomonto, colmonto, coldebito, colcredito, coltipo, valordebito, colsaldo, decimalsep, " +
                    "milessep, estado, usuariocrea) VALUES (" +
                    this.pcodempresa.ToString() + ", '" + ctabcoEsc + "', '" + EscaparChar(this.ptipobanco) + "', '" + nombreEsc + "', '" + formatoEsc + "', " +
                    "'" + EscaparChar(this.pdelimitador) + "', '" + encEsc + "', " + this.pfilaencab.ToString() + ", " + this.pomitirinicio.ToString() + ", " +
                    this.pomitirfinal.ToString() + ", " + this.pcolfecha.ToString() + ", '" + formatoFechaEsc + "', " + this.pcoldocumento.ToString() + ", " +
                    this.pcoldescripcion.ToString() + ", '" + EscaparChar(this.pmodomonto) + "', " + this.pcolmonto.ToString() + ", " + this.pcoldebito.ToString() + ", " +
                    this.pcolcredito.ToString() + ", " + this.pcoltipo.ToString() + ", '" + valorDebEsc + "', " + this.pcolsaldo.ToString() + ", " +
                    "'" + EscaparChar(this.pdecimalsep) + "', '" + EscaparChar(this.pmilessep) + "', '" + EscaparChar(this.pestado) + "', '" + usuarioEsc + "');" +
                    "SELECT CAST(SCOPE_IDENTITY() AS INT) AS id";
                // The key is stored on the instance only when a value comes back. Otherwise
                // codplantilla stays 0, Guardar returns 0, and a later call tries to insert again.
                DataRow dr = db.RegistroTabla(mysql);
                if (dr != null && dr[0] != DBNull.Value)
                {
                    this.pcodplantilla = Convert.ToInt32(dr[0]);
                }
            }
            else
            {
                // The UPDATE does not change codempresa, codctabco or usuariocrea, so a template
                // stays tied to the company and account it was created for.
                string mysql = "UPDATE ExtractoBancoPlantilla SET tipobanco = '" + EscaparChar(this.ptipobanco) + "', " +
                    "nombre = '" + nombreEsc + "', formatoarch = '" + formatoEsc + "', delimitador = '" + EscaparChar(this.pdelimitador) + "', " +
                    "encoding = '" + encEsc + "', filaencab = " + this.pfilaencab.ToString() + ", omitirinicio = " + this.pomitirinicio.ToString() + ", " +
                    "omitirfinal = " + this.pomitirfinal.ToString() + ", colfecha = " + this.pcolfecha.ToString() + ", formatofecha = '" + formatoFechaEsc + "', " +
                    "coldocumento = " + this.pcoldocumento.ToString() + ", coldescripcion = " + this.pcoldescripcion.ToString() + ", " +
                    "modomonto = '" + EscaparChar(this.pmodomonto) + "', colmonto = " + this.pcolmonto.ToString() + ", coldebito = " + this.pcoldebito.ToString() + ", " +
                    "colcredito = " + this.pcolcredito.ToString() + ", coltipo = " + this.pcoltipo.ToString() + ", valordebito = '" + valorDebEsc + "', " +
                    "colsaldo = " + this.pcolsaldo.ToString() + ", decimalsep = '" + EscaparChar(this.pdecimalsep) + "', milessep = '" + EscaparChar(this.pmilessep) + "', " +
                    "estado = '" + EscaparChar(this.pestado) + "' WHERE codplantilla = " + this.pcodplantilla.ToString();
                db.ActualizarTabla(mysql);
            }
            // After an insert this is the new key; after an update it is the unchanged existing
            // key.
            return this.pcodplantilla;
        }

        /// <summary>
        /// UPDATE estado = 'I' (soft delete).
        /// </summary>
        public void Anular()
        {
            // An unsaved template has no row to update, so the call does nothing.
            if (this.pcodplantilla == 0)
            {
                return;
            }
            DBDatos db = new DBDatos();
            string mysql = "UPDATE ExtractoBancoPlantilla SET estado = 'I' WHERE codplantilla = " + this.pcodplantilla.ToString();
            db.ActualizarTabla(mysql);
            // Keeps the instance in step with the row, so a later Guardar writes 'I' again rather
            // than reactivating the template.
            this.pestado = 'I';
        }

        /// <summary>
        /// Lista plantillas activas de una cuenta + tipo de banco.
        /// </summary>
        public DataTable ObtenerPorCuentaYBanco(int codempresa, string codctabco, char tipobanco)
        {
            DBDatos db = new DBDatos();
            string ctabcoEsc = (codctabco ?? "").Replace("'", "''");
            // The bank type is compared exactly here, with no "all" value. Results are sorted by
            // name.
            string mysql = "SELECT codplantilla, nombre, formatoarch, tipobanco FROM ExtractoBancoPlantilla " +
                "WHERE codempresa = " + codempresa.ToString() + " AND codctabco = '" + ctabcoEsc + "' AND tipobanco = '" + EscaparChar(tipobanco) + "' AND estado = 'A' ORDER BY nombre";
            return db.DatosTabla(mysql);
        }

        /// <summary>
        /// Lista plantillas activas de una cuenta en general.
        /// </summary>
        public DataTable ObtenerPorCuenta(int codempresa, string codctabco)
        {
            DBDatos db = new DBDatos();
            string ctabcoEsc = (codctabco ?? "").Replace("'", "''");
            // Sorting by tipobanco first groups the templates of each bank, then orders them by
            // name within each group.
            string mysql = "SELECT codplantilla, nombre, tipobanco, formatoarch FROM ExtractoBancoPlantilla " +
                "WHERE codempresa = " + codempresa.ToString() + " AND codctabco = '" + ctabcoEsc + "' AND estado = 'A' ORDER BY tipobanco, nombre";
            return db.DatosTabla(mysql);
        }

        /// <summary>
        /// The char counterpart of the string Replace used elsewhere. For example, 'P' becomes the
        /// literal 'P', while a quote character used as delimiter becomes the four-character
        /// literal ''''.
        /// </summary>
        private static string EscaparChar(char c)
        {
            if (c == '\'') return "''";  // para meter un apostrofe como valor char en SQL, se dobla
            return c.ToString();
        }
    }
}
