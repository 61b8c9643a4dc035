/*
 * Imports and maintains one company's chart of accounts (PlanContable) and the tables that map
 * banks, cash boxes, documents, taxes, adjustments, withholding concepts and article types to
 * accounts, using SQL strings run through DBDatos. The upload runs in two stages:
 * EnriquecerConInferencia validates a minimal sheet and fills tipo_pat, monetario and naturaleza
 * either from the file or from InferidorPlan, marking each source in fuente_* columns.
 * CargarPlanEnriquecido then writes that sheet, letting those markers decide which columns an
 * existing account gets overwritten with. CargarPlan with UpsertCuenta is a simpler load with
 * fixed defaults and no inference. Each mapping pairs a "ParaParametrizar" read with an Upsert
 * that deletes and reinserts the row for one key. The repair, count and summary methods check the
 * result afterwards; every query is scoped by codempresa, each database method creates its own
 * DBDatos, and the only shared field is the read-only MONETARIOS_VALIDOS set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Acceso a datos para "Parametrizar contabilidad".
    /// </summary>
    public class CargaPlanContable
    {
        // =================================================================
        // PlanContable
        // =================================================================

        public class ResultadoCarga
        {
            /// <summary>
            /// Per-row outcome counters filled by CargarPlan and CargarPlanEnriquecido. Mensajes
            /// holds the skip and error texts; in CargarPlanEnriquecido a row skipped for an empty
            /// code is counted in Saltadas without a message.
            /// </summary>
            public int Insertadas;
            public int Actualizadas;
            public int Saltadas;
            public int Errores;
            public List<string> Mensajes = new List<string>();
        }

        /// <summary>
        /// Outcome of RepararTipoPatVacios. Detail lines are capped at 50 entries, plus the
        /// configuration message when that path returns early.
        /// </summary>
        public class ResultadoReparacion
        {
            /// <summary>
            /// Total counts rows found with an empty tipo_pat. Reparadas counts the UPDATEs issued
            /// for them, so it equals Total unless an update throws. QuedaronEn0 counts rows left
            /// at '0' whose code is longer than Nivel1.
            /// </summary>
            public int Total;
            public int Reparadas;
            public int QuedaronEn0;
            public List<string> Detalle = new List<string>();
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example
        /// a'b becomes a''b. Null becomes an empty string, so an omitted argument is stored as ''.
        /// </summary>
        static string Esc(string s)
        {
            return (s ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Normalizes its inputs and sends one batch that updates the row matching (codcuenta,
        /// codempresa) or inserts it. It returns the "update" or "insert" the batch selects, a
        /// "skip:..." text when the code or description is empty, or "error" when no row comes
        /// back. CargarPlan classifies its counters by these strings.
        /// </summary>
        public string UpsertCuenta(string codcuenta, string descripcion,
                                   string monetario, string tipo_pat,
                                   string naturaleza,
                                   int inutilizado, int manejaauxiliar,
                                   int exc_pat, string centro, int requiere_centrocosto,
                                   int codempresa)
        {
            // The code is trimmed and uppercased before both the existence test and the write, so
            // " 1101a" and "1101A" address the same row.
            string c = (codcuenta ?? "").Trim().ToUpper();
            string d = (descripcion ?? "").Trim();
            // Empty inputs take fixed defaults: monetario "NUL", tipo_pat "0" and naturaleza "D".
            string m = string.IsNullOrEmpty(monetario) ? "NUL" : monetario.Trim();
            string t = string.IsNullOrEmpty(tipo_pat) ? "0" : tipo_pat.Trim();
            string n = string.IsNullOrEmpty(naturaleza) ? "D" : naturaleza.Trim().ToUpper();
            string w = (centro ?? "").Trim();
            // Only an exact 1 sets a flag; any other value, such as 2 or -1, is stored as 0.
            int rcc = requiere_centrocosto == 1 ? 1 : 0;
            int iu = inutilizado == 1 ? 1 : 0;
            int ma = manejaauxiliar == 1 ? 1 : 0;
            int ep = exc_pat == 1 ? 1 : 0;

            // Both skip checks run before any connection object is created, so skipped rows never
            // reach the database.
            if (c == "") return "skip:codcuenta vacio";
            if (d == "") return "skip:descripcion vacia (" + c + ")";
            // Any other naturaleza, for example "C", falls back to "D", so after this line n is
            // only "D" or "A".
            if (n != "D" && n != "A") n = "D";

            DBDatos obj = new DBDatos();
            // The UPDATE branch changes only the columns passed in. The INSERT branch fills the
            // others with constants: uso, tipoCentro, aux and aux2 empty, es_cuenta_puente 0,
            // dias_alerta_saldo 7, requiere_proyecto 0, acepta_movimiento 1 and moneda 'USD'.
            string sql =
              "IF EXISTS (SELECT 1 FROM PlanContable WHERE codcuenta='" + Esc(c) + "' AND codempresa=" + codempresa + ") " +
              "BEGIN " +
              "  UPDATE PlanContable SET " +
              "    descripcion='" + d.Replace("'", "''") + "', " +
              "    monetario='" + Esc(m) + "', " +
              "    tipo_pat='" + Esc(t) + "', " +
              "    naturaleza='" + n + "', " +
              "    inutilizado=" + iu + ", " +
              "    manejaauxiliar=" + ma + ", " +
              "    exc_pat=" + ep + ", " +
              "    centro='" + Esc(w) + "', " +
              "    requiere_centrocosto=" + rcc + " " +
              "  WHERE codcuenta='" + Esc(c) + "' AND codempresa=" + codempresa + "; " +
              "  SELECT 'update' AS accion; " +
              "END ELSE BEGIN " +
              "  INSERT INTO PlanContable(" +
              "    codcuenta, descripcion, inutilizado, codempresa, exc_pat, monetario, " +
              "    tipo_pat, manejaauxiliar, uso, centro, tipoCentro, aux, aux2, " +
              "    es_cuenta_puente, dias_alerta_saldo, requiere_centrocosto, " +
              "    requiere_proyecto, acepta_movimiento, naturaleza, moneda) " +
              "  VALUES(" +
              "    '" + Esc(c) + "', '" + d.Replace("'", "''") + "', " + iu + ", " + codempresa + ", " + ep + ", '" + Esc(m) + "', " +
              "    '" + Esc(t) + "', " + ma + ", '', '" + Esc(w) + "', '', '', '', " +
              "    0, 7, " + rcc + ", " +
              "    0, 1, '" + n + "', 'USD'); " +
              "  SELECT 'insert' AS accion; " +
              "END";
            // The batch ends with a one-row SELECT naming the branch taken. A null row is reported
            // as "error" rather than throwing.
            DataRow r = obj.RegistroTabla(sql);
            return r == null ? "error" : r["accion"].ToString();
        }

        /// <summary>
        /// Loads raw rows through UpsertCuenta without inference or parent checks. A null or empty
        /// table returns a result with all counters at zero.
        /// </summary>
        public ResultadoCarga CargarPlan(DataTable filas, int codempresa)
        {
            var res = new ResultadoCarga();
            if (filas == null || filas.Rows.Count == 0) return res;

            // Rows are copied and sorted by code length, then ordinally. Shorter codes, which are
            // the parents, are therefore written first: "12","1","1101","11" becomes
            // "1","11","12","1101".
            var ordenadas = new List<DataRow>();
            foreach (DataRow r in filas.Rows) ordenadas.Add(r);
            ordenadas.Sort(delegate(DataRow a, DataRow b)
            {
                // A DBNull cell turns into "" here, so rows with no code sort first; UpsertCuenta
                // then skips them.
                string na = (a["codcuenta"] ?? "").ToString().Trim();
                string nb = (b["codcuenta"] ?? "").ToString().Trim();
                int di = na.Length.CompareTo(nb.Length);
                if (di != 0) return di;
                return string.Compare(na, nb, StringComparison.Ordinal);
            });

            foreach (DataRow row in ordenadas)
            {
                // Each row has its own try, so an exception is counted in Errores and the loop
                // goes on with the next row.
                try
                {
                    // Col returns "" for a missing column, so a sheet without the optional columns
                    // still loads, using UpsertCuenta's defaults.
                    string cod = Col(row, "codcuenta");
                    string desc = Col(row, "descripcion");
                    string tipo = Col(row, "tipo_pat");
                    string mon = Col(row, "monetario");
                    string nat = Col(row, "naturaleza");
                    string cec = Col(row, "centro");
                    int inu = ColInt(row, "inutilizado");
                    int man = ColInt(row, "manejaauxiliar");
                    int exc = ColInt(row, "exc_pat");
                    int rcc = ColInt(row, "requiere_centrocosto");

                    string acc = UpsertCuenta(cod, desc, mon, tipo, nat,
                                              inu, man, exc, cec, rcc, codempresa);
                    // Any return value other than insert, update or skip, in practice "error", is
                    // counted as an error together with the code.
                    if (acc == "insert") res.Insertadas++;
                    else if (acc == "update") res.Actualizadas++;
                    else if (acc.StartsWith("skip"))
                    {
                        res.Saltadas++;
                        res.Mensajes.Add(acc);
                    }
                    else
                    {
                        res.Errores++;
                        res.Mensajes.Add("error:" + cod + " " + acc);
                    }
                }
                catch (Exception ex)
                {
                    res.Errores++;
                    res.Mensajes.Add("excepcion:" + ex.Message);
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the trimmed text of a cell. A missing column, null or DBNull all give "", which
        /// callers treat as "not provided".
        /// </summary>
        static string Col(DataRow r, string nombre)
        {
            if (!r.Table.Columns.Contains(nombre)) return "";
            object v = r[nombre];
            if (v == null || v == DBNull.Value) return "";
            return v.ToString().Trim();
        }

        /// <summary>
        /// An empty or unparsable cell gives 0; for example "1.0" or "si" read as 0, so the flag is
        /// off.
        /// </summary>
        static int ColInt(DataRow r, string nombre)
        {
            string v = Col(r, nombre);
            if (v == "") return 0;
            int n;
            return int.TryParse(v, out n) ? n : 0;
        }

        /// <summary>
        /// Lists the company's usable accounts for a lookup, ordered by code, with
        /// descripcionCompuesta built as "code - description". Rows with monetario 'GENE' or
        /// inutilizado other than 0 are excluded. Under SQL comparison rules a NULL monetario also
        /// fails the &lt;&gt; test, so those rows are left out too.
        /// </summary>
        public DataTable CuentasHojaParaLookup(int codempresa)
        {
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT codcuenta, descripcion, " +
              "       (codcuenta + ' - ' + descripcion) AS descripcionCompuesta " +
              "FROM PlanContable " +
              "WHERE codempresa=" + codempresa + " " +
              "  AND monetario <> 'GENE' " +
              "  AND inutilizado=0 " +
              "ORDER BY codcuenta";
            return obj.DatosTabla(sql);
        }

        // =================================================================
        // ParametrizacionContable + tablas hijas
        // =================================================================

        public DataTable BancosParaParametrizar(int codempresa)
        {
            // Returns one row per bank account of the company with the columns clave, nombre,
            // cuenta and nombreCuenta, the same shape CajasParaParametrizar uses. cuenta comes
            // from a TOP 1 without ORDER BY over CuentaBancariaCuenta, and nombreCuenta passes
            // that code to dbo.FNombrecuenta. Both read '' when there is no mapping.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT cb.codcuenta AS clave, cb.cuenta AS nombre, " +
              "       ISNULL((SELECT TOP 1 codcuentaactivo1 FROM CuentaBancariaCuenta cbc " +
              "               WHERE cbc.codcuentabancaria=cb.codcuenta AND cbc.codempresa=cb.codempresa),'') AS cuenta, " +
              "       ISNULL(dbo.FNombrecuenta( " +
              "        (SELECT TOP 1 codcuentaactivo1 FROM CuentaBancariaCuenta cbc " +
              "          WHERE cbc.codcuentabancaria=cb.codcuenta AND cbc.codempresa=cb.codempresa), cb.codempresa),'') AS nombreCuenta " +
              "FROM CuentaBancaria cb " +
              "WHERE cb.codempresa=" + codempresa + " " +
              "ORDER BY cb.codcuenta";
            return obj.DatosTabla(sql);
        }

        public DataTable CajasParaParametrizar(int codempresa)
        {
            // Same shape as the bank list, for cash boxes (Caja) and their CajaCuenta mapping.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT c.codcaja AS clave, c.nombre AS nombre, " +
              "       ISNULL((SELECT TOP 1 codcuentaactivo1 FROM CajaCuenta cc " +
              "               WHERE cc.codcaja=c.codcaja AND cc.codempresa=c.codempresa),'') AS cuenta, " +
              "       ISNULL(dbo.FNombrecuenta( " +
              "        (SELECT TOP 1 codcuentaactivo1 FROM CajaCuenta cc " +
              "          WHERE cc.codcaja=c.codcaja AND cc.codempresa=c.codempresa), c.codempresa),'') AS nombreCuenta " +
              "FROM Caja c WHERE c.codempresa=" + codempresa + " " +
              "ORDER BY c.codcaja";
            return obj.DatosTabla(sql);
        }

        public DataTable DocumentosParaParametrizar(int codempresa)
        {
            // Tipodoccc is not filtered by company, so every document type is listed; only the
            // four mapped accounts are scoped by codempresa. Each column is a separate TOP 1
            // subquery. Since UpsertDocumentoCuenta deletes before inserting, writes made through
            // this class leave at most one row per type.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT t.coddoc AS clave, t.descripcion AS nombre, t.operacion, " +
              "       ISNULL((SELECT TOP 1 codcuenta1 FROM DocumentoCuenta dc WHERE dc.tipodoc=t.coddoc AND dc.codempresa=" + codempresa + "),'') AS cuenta1, " +
              "       ISNULL((SELECT TOP 1 codcuenta2 FROM DocumentoCuenta dc WHERE dc.tipodoc=t.coddoc AND dc.codempresa=" + codempresa + "),'') AS cuenta2, " +
              "       ISNULL((SELECT TOP 1 codcuenta3 FROM DocumentoCuenta dc WHERE dc.tipodoc=t.coddoc AND dc.codempresa=" + codempresa + "),'') AS cuenta3, " +
              "       ISNULL((SELECT TOP 1 codcuenta4 FROM DocumentoCuenta dc WHERE dc.tipodoc=t.coddoc AND dc.codempresa=" + codempresa + "),'') AS cuenta4 " +
              "FROM Tipodoccc t " +
              "ORDER BY t.coddoc";
            return obj.DatosTabla(sql);
        }

        public DataTable ImpuestosParaParametrizar(int codempresa)
        {
            // Lists every tax type, unfiltered by company, with its asset and liability accounts
            // from ImpuestoCuenta, or '' when none is mapped.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT ti.codimp AS clave, ti.descripcion AS nombre, " +
              "       ISNULL((SELECT TOP 1 codcuentaactivo1 FROM ImpuestoCuenta ic WHERE ic.codimp=ti.codimp AND ic.codempresa=" + codempresa + "),'') AS cuentaActivo, " +
              "       ISNULL((SELECT TOP 1 codcuentapasivo1 FROM ImpuestoCuenta ic WHERE ic.codimp=ti.codimp AND ic.codempresa=" + codempresa + "),'') AS cuentaPasivo " +
              "FROM TipoImpuesto ti " +
              "ORDER BY ti.codimp";
            return obj.DatosTabla(sql);
        }

        public DataTable TipoAjusteParaParametrizar(int codempresa)
        {
            // Unlike documents and taxes, adjustment types are filtered by company. Their mapping
            // is matched on the adjustment's own codempresa.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT ta.codtipoajuste AS clave, ta.nombre AS nombre, ta.tipo, " +
              "       ISNULL((SELECT TOP 1 codcuenta1 FROM TipoAjusteCuenta tac WHERE tac.codtipoajuste=ta.codtipoajuste AND tac.codempresa=ta.codempresa),'') AS cuenta1, " +
              "       ISNULL((SELECT TOP 1 codcuenta2 FROM TipoAjusteCuenta tac WHERE tac.codtipoajuste=ta.codtipoajuste AND tac.codempresa=ta.codempresa),'') AS cuenta2 " +
              "FROM TipoAjuste ta WHERE ta.codempresa=" + codempresa + " " +
              "ORDER BY ta.codtipoajuste";
            return obj.DatosTabla(sql);
        }

        public DataTable ConceptosRetencionParaParametrizar(int codempresa)
        {
            // Withholding concepts are not filtered by company; only their four mapped accounts
            // are.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT cr.codconcepto AS clave, cr.descripcion AS nombre, " +
              "       ISNULL((SELECT TOP 1 codcuenta1 FROM ConceptoCuenta cc WHERE cc.codconcepto=cr.codconcepto AND cc.codempresa=" + codempresa + "),'') AS cuenta1, " +
              "       ISNULL((SELECT TOP 1 codcuenta2 FROM ConceptoCuenta cc WHERE cc.codconcepto=cr.codconcepto AND cc.codempresa=" + codempresa + "),'') AS cuenta2, " +
              "       ISNULL((SELECT TOP 1 codcuenta3 FROM ConceptoCuenta cc WHERE cc.codconcepto=cr.codconcepto AND cc.codempresa=" + codempresa + "),'') AS cuenta3, " +
              "       ISNULL((SELECT TOP 1 codcuenta4 FROM ConceptoCuenta cc WHERE cc.codconcepto=cr.codconcepto AND cc.codempresa=" + codempresa + "),'') AS cuenta4 " +
              "FROM ConceptoRetencion cr " +
              "ORDER BY cr.codconcepto";
            return obj.DatosTabla(sql);
        }

        public DataTable TipoArticuloParaParametrizar(int codempresa)
        {
            // Reads the mapping table TipoArticuloCuenta directly. Only article types that already
            // have a row for the company appear, with each missing account shown as ''.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT codigo AS clave, TipoArticulo AS nombre, " +
              "       ISNULL(codcuentaingreso1,'') AS cuentaIngreso, " +
              "       ISNULL(codcuentainventario,'') AS cuentaInventario, " +
              "       ISNULL(codcuentacosto,'') AS cuentaCosto " +
              "FROM TipoArticuloCuenta WHERE codempresa=" + codempresa + " " +
              "ORDER BY codigo";
            return obj.DatosTabla(sql);
        }

        public DataTable CuentasGeneralesParaParametrizar(int codempresa)
        {
            // Returns the company's general accounts row. The result table is empty when the
            // company has none; EnsureCuentasGenerales creates it.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT clientes, proveedores, tarjetas, cheques, caja, retir, retiva, " +
              "       ProveedorExt, ImportacionTrans, clientes9 " +
              "FROM CuentasGenerales WHERE codempresa=" + codempresa;
            return obj.DatosTabla(sql);
        }

        public void UpsertBancoCuenta(string codcuentabancaria, string codcuentaactivo1, int codempresa)
        {
            // A null or empty key returns without touching the database. The DELETE and the
            // optional INSERT go in one batch. An account that is empty after trimming leaves only
            // the DELETE, which clears the bank's mapping.
            if (string.IsNullOrEmpty(codcuentabancaria)) return;
            string c = (codcuentaactivo1 ?? "").Trim();
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM CuentaBancariaCuenta WHERE codcuentabancaria='" + Esc(codcuentabancaria) + "' AND codempresa=" + codempresa + "; " +
              (c == "" ? "" : "INSERT INTO CuentaBancariaCuenta(codcuentabancaria, codcuentaactivo1, codempresa) VALUES('" + Esc(codcuentabancaria) + "', '" + Esc(c) + "', " + codempresa + ");");
            obj.ActualizarTabla(sql);
        }

        public void UpsertCajaCuenta(string codcaja, string codcuentaactivo1, int codempresa)
        {
            // Same delete-then-insert pattern as UpsertBancoCuenta, keyed by codcaja. An empty
            // account removes the mapping.
            if (string.IsNullOrEmpty(codcaja)) return;
            string c = (codcuentaactivo1 ?? "").Trim();
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM CajaCuenta WHERE codcaja='" + Esc(codcaja) + "' AND codempresa=" + codempresa + "; " +
              (c == "" ? "" : "INSERT INTO CajaCuenta(codcaja, codcuentaactivo1, codempresa) VALUES('" + Esc(codcaja) + "', '" + Esc(c) + "', " + codempresa + ");");
            obj.ActualizarTabla(sql);
        }

        public void UpsertDocumentoCuenta(string tipodoc,
                                          string c1, string c2, string c3, string c4,
                                          int codempresa)
        {
            // Unlike the bank and cash versions, this always reinserts, even when all four
            // accounts are empty. Esc stores a null account as ''.
            if (string.IsNullOrEmpty(tipodoc)) return;
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM DocumentoCuenta WHERE tipodoc='" + Esc(tipodoc) + "' AND codempresa=" + codempresa + "; " +
              "INSERT INTO DocumentoCuenta(tipodoc, codcuenta1, codcuenta2, codcuenta3, codcuenta4, codempresa) " +
              "VALUES('" + Esc(tipodoc) + "', '" + Esc(c1) + "', '" + Esc(c2) + "', '" + Esc(c3) + "', '" + Esc(c4) + "', " + codempresa + ");";
            obj.ActualizarTabla(sql);
        }

        public void UpsertImpuestoCuenta(string codimp, string cuentaActivo, string cuentaPasivo, int codempresa)
        {
            // Replaces the tax's mapping with a single row; null accounts are stored as ''.
            if (string.IsNullOrEmpty(codimp)) return;
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM ImpuestoCuenta WHERE codimp='" + Esc(codimp) + "' AND codempresa=" + codempresa + "; " +
              "INSERT INTO ImpuestoCuenta(codimp, codcuentaactivo1, codcuentapasivo1, codempresa) " +
              "VALUES('" + Esc(codimp) + "', '" + Esc(cuentaActivo) + "', '" + Esc(cuentaPasivo) + "', " + codempresa + ");";
            obj.ActualizarTabla(sql);
        }

        public void UpsertTipoAjusteCuenta(string codtipoajuste, string c1, string c2, int codempresa)
        {
            // Replaces the adjustment type's mapping with a single row holding two accounts.
            if (string.IsNullOrEmpty(codtipoajuste)) return;
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM TipoAjusteCuenta WHERE codtipoajuste='" + Esc(codtipoajuste) + "' AND codempresa=" + codempresa + "; " +
              "INSERT INTO TipoAjusteCuenta(codtipoajuste, codcuenta1, codcuenta2, codempresa) " +
              "VALUES('" + Esc(codtipoajuste) + "', '" + Esc(c1) + "', '" + Esc(c2) + "', " + codempresa + ");";
            obj.ActualizarTabla(sql);
        }

        public void UpsertConceptoRetencionCuenta(string codconcepto,
                                                  string c1, string c2, string c3, string c4,
                                                  int codempresa)
        {
            // Replaces the concept's mapping with a single row holding four accounts, following
            // the same pattern as UpsertDocumentoCuenta.
            if (string.IsNullOrEmpty(codconcepto)) return;
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM ConceptoCuenta WHERE codconcepto='" + Esc(codconcepto) + "' AND codempresa=" + codempresa + "; " +
              "INSERT INTO ConceptoCuenta(codconcepto, codcuenta1, codcuenta2, codcuenta3, codcuenta4, codempresa) " +
              "VALUES('" + Esc(codconcepto) + "', '" + Esc(c1) + "', '" + Esc(c2) + "', '" + Esc(c3) + "', '" + Esc(c4) + "', " + codempresa + ");";
            obj.ActualizarTabla(sql);
        }

        public void UpsertTipoArticuloCuenta(string codigo, string tipoarticulo,
                                             string ingreso, string inventario, string costo,
                                             int codempresa)
        {
            // tipoarticulo is quoted inline in the same way Esc does it, so a null name is stored
            // as ''.
            if (string.IsNullOrEmpty(codigo)) return;
            DBDatos obj = new DBDatos();
            string sql =
              "DELETE FROM TipoArticuloCuenta WHERE codigo='" + Esc(codigo) + "' AND codempresa=" + codempresa + "; " +
              "INSERT INTO TipoArticuloCuenta(codigo, tipoarticulo, codcuentaingreso1, codcuentainventario, codcuentacosto, codempresa) " +
              "VALUES('" + Esc(codigo) + "', '" + (tipoarticulo ?? "").Replace("'", "''") + "', '" + Esc(ingreso) + "', '" + Esc(inventario) + "', '" + Esc(costo) + "', " + codempresa + ");";
            obj.ActualizarTabla(sql);
        }

        public void EnsureCuentasGenerales(string clientes, string proveedores, string tarjetas,
                                           string cheques, string caja, string retir, string retiva,
                                           string proveedorExt, string importacionTrans, string clientes9,
                                           int codempresa)
        {
            // Keeps a single CuentasGenerales row per company: it updates all ten columns when the
            // row exists and inserts it otherwise. Every argument is written, so passing null
            // clears that column to ''.
            DBDatos obj = new DBDatos();
            string sql =
              "IF EXISTS (SELECT 1 FROM CuentasGenerales WHERE codempresa=" + codempresa + ") " +
              "  UPDATE CuentasGenerales SET " +
              "    clientes='" + Esc(clientes) + "', proveedores='" + Esc(proveedores) + "', " +
              "    tarjetas='" + Esc(tarjetas) + "', cheques='" + Esc(cheques) + "', " +
              "    caja='" + Esc(caja) + "', retir='" + Esc(retir) + "', retiva='" + Esc(retiva) + "', " +
              "    ProveedorExt='" + Esc(proveedorExt) + "', ImportacionTrans='" + Esc(importacionTrans) + "', " +
              "    clientes9='" + Esc(clientes9) + "' " +
              "  WHERE codempresa=" + codempresa + " " +
              "ELSE " +
              "  INSERT INTO CuentasGenerales(codempresa, clientes, proveedores, tarjetas, cheques, caja, retir, retiva, ProveedorExt, ImportacionTrans, clientes9) " +
              "  VALUES(" + codempresa + ", '" + Esc(clientes) + "', '" + Esc(proveedores) + "', '" + Esc(tarjetas) + "', '" + Esc(cheques) + "', '" + Esc(caja) + "', '" + Esc(retir) + "', '" + Esc(retiva) + "', '" + Esc(proveedorExt) + "', '" + Esc(importacionTrans) + "', '" + Esc(clientes9) + "');";
            obj.ActualizarTabla(sql);
        }

        // =================================================================
        // Reparacion y diagnostico de PlanContable
        // =================================================================

        /// <summary>
        /// Recalcula tipo_pat para cada fila de PlanContable con tipo_pat vacio,
        /// ahora si que la ConfiguracionContable de la empresa esta cargada.
        /// Politica:
        ///   1) intentar el padre segun la jerarquia de ConfiguracionContable;
        ///   2) si ese padre no existe en BD, usar el prefijo existente mas largo
        ///      (las cuentas legacy a veces tienen longitudes distintas a Nivel3/4);
        ///   3) si aun asi no hay padre valido, tipo_pat = '0' y se cuenta en QuedaronEn0.
        /// </summary>
        public ResultadoReparacion RepararTipoPatVacios(int codempresa)
        {
            // The inferrer is built first because both the level lengths and the parent inference
            // come from it. Without configuration nothing is read or written.
            var rep = new ResultadoReparacion();
            InferidorPlan inf = new InferidorPlan(codempresa);
            if (!inf.Configurado)
            {
                rep.Detalle.Add("ConfiguracionContable de empresa " + codempresa + " no tiene niveles 1..4 definidos.");
                return rep;
            }

            DBDatos obj = new DBDatos();
            // ISNULL over LTRIM/RTRIM folds NULL and blank tipo_pat into '', so both count as
            // empty, matching ContarTipoPatVacios.
            DataTable dtaux = obj.DatosTabla(
                "SELECT codcuenta, ISNULL(LTRIM(RTRIM(tipo_pat)),'') AS tp " +
                "FROM PlanContable WHERE codempresa=" + codempresa);
            // A null table from DBDatos returns an empty result, with no error detail.
            if (dtaux == null) return rep;

            // The set holds every code of the company, including those whose own tipo_pat is
            // empty, so they can still serve as parents for other rows.
            var codigosBD = new HashSet<string>(StringComparer.Ordinal);
            foreach (DataRow rr in dtaux.Rows)
                codigosBD.Add((rr["codcuenta"] ?? "").ToString());

            foreach (DataRow r in dtaux.Rows)
            {
                string cod = (r["codcuenta"] ?? "").ToString();
                string tp = (r["tp"] ?? "").ToString().Trim();
                if (tp != "") continue;

                rep.Total++;
                // When the inferred parent is not '0' or empty and is absent from the database,
                // the longest existing proper prefix is used instead. Example: for "110105", with
                // "1101" missing but "11" present, the loop tries "11010", "1101", "110" and then
                // "11", and picks "11"; with no match the result is '0'.
                string calc = inf.InferirTipoPat(cod);
                if (calc != "0" && calc != "" && !codigosBD.Contains(calc))
                {
                    string candidato = "";
                    int nIni = cod.Length - 1;
                    for (int n = nIni; n >= 1; n--)
                    {
                        string pref = cod.Substring(0, n);
                        if (codigosBD.Contains(pref)) { candidato = pref; break; }
                    }
                    if (candidato != "") calc = candidato;
                    else calc = "0";
                }
                if (calc == "") calc = "0";

                // Each row is updated with its own statement and no transaction, so an exception
                // stops the method with the earlier rows already changed.
                obj.ActualizarTabla(
                    "UPDATE PlanContable SET tipo_pat='" + calc.Replace("'", "''") +
                    "' WHERE codcuenta='" + cod.Replace("'", "''") + "' AND codempresa=" + codempresa);
                rep.Reparadas++;
                // A '0' on a code no longer than Nivel1 is not counted as left unresolved.
                if (calc == "0" && cod.Length > inf.Nivel1)
                    rep.QuedaronEn0++;

                // Only the first 50 changes are listed, keeping the detail readable for large
                // charts.
                if (rep.Detalle.Count < 50)
                    rep.Detalle.Add("[" + cod + "] -> tipo_pat='" + calc + "'");
            }

            return rep;
        }

        /// <summary>Cuenta cuantas filas de PlanContable tienen tipo_pat vacio.</summary>
        public int ContarTipoPatVacios(int codempresa)
        {
            // Counts rows whose tipo_pat is NULL or blank, the same rows RepararTipoPatVacios
            // treats as empty.
            DBDatos obj = new DBDatos();
            DataRow r = obj.RegistroTabla(
                "SELECT COUNT(*) AS cant FROM PlanContable " +
                "WHERE codempresa=" + codempresa +
                "  AND (tipo_pat IS NULL OR LTRIM(RTRIM(tipo_pat))='')");
            // A null row from RegistroTabla yields 0 instead of throwing.
            return r != null ? int.Parse(r["cant"].ToString()) : 0;
        }

        /// <summary>Cuenta movimientos contables ya cargados en DetalleComprobante.</summary>
        public int ContarMovimientosContables(int codempresa)
        {
            // Counts every DetalleComprobante row of the company, returning 0 when no row comes
            // back.
            DBDatos obj = new DBDatos();
            DataRow r = obj.RegistroTabla(
                "SELECT COUNT(*) AS cant FROM DetalleComprobante WHERE codempresa=" + codempresa);
            return r != null ? int.Parse(r["cant"].ToString()) : 0;
        }

        /// <summary>
        /// Inserta/actualiza PlanContable a partir de la planilla ya enriquecida
        /// (DataTable <c>dtEnriquecido</c>); en cuentas existentes solo actualiza
        /// monetario y naturaleza cuando vienen del archivo.
        /// </summary>
        public ResultadoCarga CargarPlanEnriquecido(DataTable dtEnriquecido, int codempresa)
        {
            // Writes the output of EnriquecerConInferencia. A null or empty table returns zero
            // counts. Values are written as received; naturaleza and monetario are not normalized
            // here.
            var res = new ResultadoCarga();
            if (dtEnriquecido == null || dtEnriquecido.Rows.Count == 0) return res;

            var ordenadas = new List<DataRow>();
            foreach (DataRow r in dtEnriquecido.Rows) ordenadas.Add(r);
            // Same parent-first ordering as CargarPlan: length first, then ordinal.
            ordenadas.Sort(delegate(DataRow a, DataRow b)
            {
                string ca = Col(a, "codcuenta");
                string cb = Col(b, "codcuenta");
                int di = ca.Length.CompareTo(cb.Length);
                if (di != 0) return di;
                return string.Compare(ca, cb, StringComparison.Ordinal);
            });

            // One DBDatos instance serves every row here, unlike the other methods, which each
            // create their own.
            var obj = new DBDatos();
            foreach (DataRow row in ordenadas)
            {
                try
                {
                    string cod = Col(row, "codcuenta").ToUpper();
                    // A row with no code is counted in Saltadas and adds no message.
                    if (cod == "") { res.Saltadas++; continue; }

                    string desc = Col(row, "descripcion");
                    string tipo = Col(row, "tipo_pat");
                    string mon = Col(row, "monetario");
                    string nat = Col(row, "naturaleza");
                    int inu = ColInt(row, "inutilizado");
                    int man = ColInt(row, "manejaauxiliar");
                    int exc = ColInt(row, "exc_pat");
                    string cec = Col(row, "centro");
                    int rcc = ColInt(row, "requiere_centrocosto");
                    // Only "archivo" triggers an overwrite of monetario or naturaleza on an
                    // existing account. Values marked "inferido" never replace what is stored,
                    // although an insert always uses them.
                    bool mFile = Col(row, "fuente_monetario") == "archivo";
                    bool nFile = Col(row, "fuente_naturaleza") == "archivo";

                    // The existence check and the write that follows are separate statements,
                    // unlike UpsertCuenta's single IF EXISTS batch.
                    DataRow existe = obj.RegistroTabla(
                        "SELECT 1 AS x FROM PlanContable WHERE codcuenta='" + cod.Replace("'", "''") + "' AND codempresa=" + codempresa);

                    if (existe != null)
                    {
                        // descripcion, tipo_pat, the flags and centro are always overwritten. Only
                        // monetario and naturaleza depend on their source.
                        StringBuilder set = new StringBuilder();
                        set.Append("descripcion='").Append(desc.Replace("'", "''")).Append("'");
                        set.Append(", tipo_pat='").Append(Esc(tipo)).Append("'");
                        if (mFile) set.Append(", monetario='").Append(Esc(mon)).Append("'");
                        if (nFile) set.Append(", naturaleza='").Append(Esc(nat)).Append("'");
                        set.Append(", inutilizado=").Append(inu);
                        set.Append(", manejaauxiliar=").Append(man);
                        set.Append(", exc_pat=").Append(exc);
                        set.Append(", centro='").Append(Esc(cec)).Append("'");
                        set.Append(", requiere_centrocosto=").Append(rcc);

                        obj.ActualizarTabla(
                            "UPDATE PlanContable SET " + set +
                            " WHERE codcuenta='" + cod.Replace("'", "''") + "' AND codempresa=" + codempresa);
                        res.Actualizadas++;
                    }
                    else
                    {
                        // The constant columns (uso, tipoCentro, aux, aux2, es_cuenta_puente 0,
                        // dias_alerta_saldo 7, requiere_proyecto 0, acepta_movimiento 1, moneda
                        // 'USD') match UpsertCuenta's insert.
                        string insSql =
                            "INSERT INTO PlanContable(codcuenta,descripcion,inutilizado,codempresa,exc_pat,monetario,tipo_pat,manejaauxiliar,uso,centro,tipoCentro,aux,aux2,es_cuenta_puente,dias_alerta_saldo,requiere_centrocosto,requiere_proyecto,acepta_movimiento,naturaleza,moneda) " +
                            "VALUES('" + Esc(cod) + "','" + desc.Replace("'", "''") + "'," +
                            inu + "," + codempresa + "," + exc + ",'" + Esc(mon) + "','" + Esc(tipo) + "'," + man +
                            ",'','" + Esc(cec) + "','','','',0,7," + rcc + ",0,1,'" + Esc(nat) + "','USD')";
                        obj.ActualizarTabla(insSql);
                        res.Insertadas++;
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is recorded and the loop continues with the next row.
                    res.Errores++;
                    res.Mensajes.Add("excepcion: " + ex.Message);
                }
            }

            return res;
        }
        // =================================================================
        // ENRIQUECIMIENTO LOGICO EN C# (sin DB)
        // =================================================================

        /// <summary>
        /// Lista de valores validos para la columna monetario en la BD.
        /// </summary>
        private static readonly HashSet<string> MONETARIOS_VALIDOS =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "GENE", "NUL" };

        /// <summary>Resultado de enriquecer la planilla logica.</summary>
        public class ResultadoEnriquecimiento
        {
            /// <summary>Planilla enriquecida.</summary>
            public DataTable Datos;
            /// <summary>True si no se detectaron errores bloqueantes en la planilla.</summary>
            public bool Ok => Errores.Count == 0;
            /// <summary>Errores bloqueantes que deben visualizarse al usuario.</summary>
            public List<string> Errores = new List<string>();
            /// <summary>Advertencias que el usuario puede revisar pero no son bloqueantes.</summary>
            public List<string> Advertencias = new List<string>();
        }

        /// <summary>
        /// Construye la tabla vacia lista para llenar la planilla enriquecida.
        /// </summary>
        private static DataTable NuevaTablaEnriquecida()
        {
            // Columns added by name are typed string, so the flag columns hold the raw text from
            // the file. The fuente_* columns take "archivo", "inferido" or "inferido*".
            return new DataTable("PlanEnriquecido")
            {
                Columns =
                {
                    "codcuenta", "descripcion", "tipo_pat", "monetario", "naturaleza",
                    "inutilizado", "manejaauxiliar", "exc_pat", "centro",
                    "requiere_centrocosto",
                    "fuente_tipo_pat", "fuente_monetario", "fuente_naturaleza"
                }
            };
        }

        /// <summary>
        /// Recibe la planilla MINIMALISTA (codcuenta, descripcion, ...) y devuelve:
        ///   1) la planilla enriquecida lista para insertar en PlanContable,
        ///   2) los errores y advertencias del wizard.
        ///
        /// Reglas:
        ///   - tipo_pat del archivo GANA sobre la inferencia.
        ///   - monetario del archivo GANA si esta en {GENE,NUL}; caso contrario inferencia.
        ///   - naturaleza del archivo GANA si esta presente.
        ///   - El padre del tipo_pat debe existir en el mismo archivo (o en BD).
        /// </summary>
        public ResultadoEnriquecimiento EnriquecerConInferencia(DataTable filasMinimas, int codempresa)
        {
            // Reads the company configuration through InferidorPlan, then validates and completes
            // every uploaded row. Each accepted row is added to Datos; each rejected row adds one
            // message to Errores.
            var res = new ResultadoEnriquecimiento();
            InferidorPlan inf = new InferidorPlan(codempresa);

            if (!inf.Configurado)
            {
                res.Errores.Add("ConfiguracionContable de la empresa " + codempresa +
                                " no tiene niveles 1..4 definidos.");
                // Even on failure Datos is an empty table with the full column set, never null.
                res.Datos = NuevaTablaEnriquecida();
                return res;
            }

            DataTable dest = NuevaTablaEnriquecida();

            // Cuentas presentes en el archivo
            var existentesExcel = new HashSet<string>(StringComparer.Ordinal);
            // Codes are uppercased here and gathered from every row, including rows rejected
            // later. A parent present in the file therefore passes the parent check even if its
            // own row fails validation.
            if (filasMinimas != null)
            {
                foreach (DataRow rg in filasMinimas.Rows)
                {
                    string c = Col(rg, "codcuenta").ToUpper();
                    if (c != "") existentesExcel.Add(c);
                }
            }

            // Tambien necesitamos saber si el padre ya existe en BD (caso tipico de re-upload)
            var existentesBD = new HashSet<string>(StringComparer.Ordinal);
            DBDatos obj = new DBDatos();
            // Database codes are added as stored, without uppercasing, and compared ordinally.
            DataTable dtaux = obj.DatosTabla(
                "SELECT codcuenta FROM PlanContable WHERE codempresa=" + codempresa);
            if (dtaux != null)
                foreach (DataRow r in dtaux.Rows)
                    existentesBD.Add((r["codcuenta"] ?? "").ToString());

            // Orden topologico para validacion del padre (padres antes que hijos).
            var ordenadas = new List<DataRow>();
            if (filasMinimas != null)
                foreach (DataRow r in filasMinimas.Rows) ordenadas.Add(r);
            // The existence sets are filled before this loop, so the sort fixes the order of rows
            // in Datos rather than the validation outcome; CargarPlanEnriquecido sorts the same
            // way again.
            ordenadas.Sort(delegate(DataRow a, DataRow b)
            {
                string ca = Col(a, "codcuenta");
                string cb = Col(b, "codcuenta");
                int di = ca.Length.CompareTo(cb.Length);
                if (di != 0) return di;
                return string.Compare(ca, cb, StringComparison.Ordinal);
            });

            foreach (DataRow row in ordenadas)
            {
                // Rows with no code are dropped without any message.
                string cod = Col(row, "codcuenta").ToUpper();
                string desc = Col(row, "descripcion");
                if (cod == "") continue;

                // -- descripcion
                if (desc == "") { res.Errores.Add("[" + cod + "] descripcion vacia"); continue; }
                // The limits of 30 characters for the code and 450 for the description are checked
                // after uppercasing and trimming.
                if (cod.Length > 30) { res.Errores.Add("[" + cod + "] codcuenta excede 30 caracteres"); continue; }
                if (desc.Length > 450) { res.Errores.Add("[" + cod + "] descripcion excede 450 caracteres"); continue; }

                // -- valida que la longitud de cod coincida con uno de los niveles configurados
                int len = cod.Length;
                // A length is accepted when it equals a configured level or exceeds Nivel4. With
                // levels 1/2/4/6, a length of 3 or 5 is rejected while 8 passes.
                if (len != inf.Nivel1 && len != inf.Nivel2 && len != inf.Nivel3 && len != inf.Nivel4 && len <= inf.Nivel4)
                {
                    res.Errores.Add("[" + cod + "] longitud " + len +
                                    " no coincide con ningun nivel configurado (" +
                                    inf.Nivel1 + "/" + inf.Nivel2 + "/" + inf.Nivel3 + "/" + inf.Nivel4 + ")");
                    continue;
                }

                // -- tipo_pat
                string tipoExcel = Col(row, "tipo_pat");
                // A tipo_pat from the file is used as given, neither uppercased nor checked
                // against levels, but it must still pass the existence check further down.
                string tipoPat = tipoExcel != "" ? tipoExcel : inf.InferirTipoPat(cod);
                string fuenteTipoPat = tipoExcel != "" ? "archivo" : "inferido";

                // -- Fallback: si el tipo_pat teorico no existe ni en Excel ni en BD,
                // se usa el prefijo existente mas largo
                // (sirve para cuentas legacy cuyo padre no coincide con la jerarquia configurada).
                if (tipoExcel == "" && tipoPat != "" && tipoPat != "0"
                    && !existentesExcel.Contains(tipoPat) && !existentesBD.Contains(tipoPat))
                {
                    // The prefix search runs only for inferred parents, trying lengths from the
                    // code's length minus 1 down to 1 and taking the first hit in the file or the
                    // database.
                    string candidato = "";
                    int nIni = cod.Length - 1;
                    for (int n = nIni; n >= 1; n--)
                    {
                        string pref = cod.Substring(0, n);
                        if (existentesExcel.Contains(pref) || existentesBD.Contains(pref))
                        { candidato = pref; break; }
                    }
                    if (candidato != "")
                    {
                        tipoPat = candidato;
                        fuenteTipoPat = "inferido*"; // (*) marcado por relleno con nivel real
                    }
                }
                // This check also covers parents taken from the file. Only '0' is exempt, so an
                // empty inferred parent is reported as missing.
                if (tipoPat != "0" && !existentesExcel.Contains(tipoPat) && !existentesBD.Contains(tipoPat))
                {
                    res.Errores.Add("[" + cod + "] padre '" + tipoPat +
                                    "' no existe en Excel ni en BD");
                    continue;
                }

                // -- monetario
                string monExcel = Col(row, "monetario");
                string monetario;
                string fuenteMon;
                // The set ignores case, so "gene" is accepted and stored uppercased.
                if (monExcel != "" && MONETARIOS_VALIDOS.Contains(monExcel))
                {
                    monetario = monExcel.ToUpper();
                    fuenteMon = "archivo";
                }
                else
                {
                    // A warning is added only when the file supplied an invalid value; an empty
                    // cell is inferred silently.
                    monetario = inf.InferirMonetario(cod);
                    fuenteMon = "inferido";
                    if (monExcel != "")
                        res.Advertencias.Add("[" + cod + "] monetario '" + monExcel +
                                             "' del archivo no esta en {GENE, NUL}; se uso inferencia '" + monetario + "'");
                }

                // -- naturaleza
                string natExcel = Col(row, "naturaleza").ToUpper();
                // A naturaleza from the file is uppercased and must be D or A. Any other value is
                // replaced by inference and produces a warning.
                if (natExcel != "" && natExcel != "D" && natExcel != "A")
                {
                    res.Advertencias.Add("[" + cod + "] naturaleza '" + natExcel +
                                         "' del archivo no esta en {D, A}; se uso inferencia");
                    natExcel = "";
                }
                // The source is "archivo" only for a file value that survived the D/A check.
                string naturaleza = natExcel != "" ? natExcel : inf.InferirNaturaleza(cod);
                string fuenteNat = natExcel != "" ? "archivo" : "inferido";

                // -- flags booleanos: copiar tal cual, NO inferir
                DataRow nf = dest.NewRow();
                // Flags and centro are copied unchanged as text. CargarPlanEnriquecido later turns
                // the flags into numbers with ColInt, so unparsable text becomes 0.
                nf["codcuenta"] = cod;
                nf["descripcion"] = desc;
                nf["tipo_pat"] = tipoPat;
                nf["monetario"] = monetario;
                nf["naturaleza"] = naturaleza;
                nf["inutilizado"] = Col(row, "inutilizado");
                nf["manejaauxiliar"] = Col(row, "manejaauxiliar");
                nf["exc_pat"] = Col(row, "exc_pat");
                nf["centro"] = Col(row, "centro");
                nf["requiere_centrocosto"] = Col(row, "requiere_centrocosto");
                nf["fuente_tipo_pat"] = fuenteTipoPat;
                nf["fuente_monetario"] = fuenteMon;
                nf["fuente_naturaleza"] = fuenteNat;
                dest.Rows.Add(nf);
            }

            // Rejected rows are absent from Datos. Ok is false whenever any error was recorded,
            // and it is up to the caller whether to load the remaining rows.
            res.Datos = dest;
            return res;
        }

        // =================================================================
        // Diagnostico post-carga (resumen)
        // =================================================================

        /// <summary>Devuelve un resumen (1 fila por tabla destino) para mostrar al usuario.</summary>
        public DataTable ResumenParametrizacion(int codempresa)
        {
            // Returns one row per table in the listed order. The column names tabla and filas come
            // from the first SELECT of the UNION ALL.
            DBDatos obj = new DBDatos();
            string sql =
              "SELECT 'PlanContable' AS tabla, COUNT(*) AS filas FROM PlanContable WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'CuentaBancariaCuenta', COUNT(*) FROM CuentaBancariaCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'CajaCuenta', COUNT(*) FROM CajaCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'DocumentoCuenta', COUNT(*) FROM DocumentoCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'ImpuestoCuenta', COUNT(*) FROM ImpuestoCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'TipoAjusteCuenta', COUNT(*) FROM TipoAjusteCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'ConceptoCuenta', COUNT(*) FROM ConceptoCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'TipoArticuloCuenta', COUNT(*) FROM TipoArticuloCuenta WHERE codempresa=" + codempresa + " " +
              "UNION ALL SELECT 'CuentasGenerales', COUNT(*) FROM CuentasGenerales WHERE codempresa=" + codempresa;
            return obj.DatosTabla(sql);
        }
    }
}
