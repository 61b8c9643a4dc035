/*
 * Manages the half-month payroll header for a company. It loads a header by key and lists or
 * searches the headers of a period. It checks whether a half (quincena 1 or 2) may be generated
 * and whether a month may be booked. Generation, saving, payment, reversal, booking and
 * provisioning go through stored procedures. Each method creates its own DBDatos, and PuedeGenerar
 * opens its own SqlConnection, so calls share no connection state. The checks set the order of
 * work: quincena 2 needs an active quincena 1, and booking needs both halves active and paid.
 * Activation is an entero1 flag under code QUIN_ACT in RhAuxiliares, gated by PuedeActivar.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Cabecera del Rol de Quincena (RhRolQuincena).
    /// Genera / guarda la quincena con sp, maneja el pago y revierte.
    /// </summary>
    public class RhRolQuincena
    {
        /// <summary>
        /// Key of the header row; 0 means no row was loaded. BuscarActivo returns such an object
        /// when nothing matches.
        /// </summary>
        private int pcodRolQuincena;
        private int pcodempresa;
        private int pmes;
        private int panio;
        private int pquincena;
        /// <summary>
        /// Cut-off day passed to the generate and save procedures; the default constructor sets it
        /// to 15.
        /// </summary>
        private int pdiaCorte;
        private DateTime pfechaDesde;
        private DateTime pfechaHasta;
        private DateTime pfecha;
        private double ptotal;
        /// <summary>
        /// The status fields contabilizado, anulado and pagado are ints. Every query in this class
        /// treats 0 as no and 1 as yes.
        /// </summary>
        private int pcontabilizado;
        private int pnumeroComprobante;
        private string ptipo;
        private int panulado;
        private string pusuario;
        private int ppagado;
        private DateTime pfechaPago;

        public int codRolQuincena { get { return pcodRolQuincena; } set { pcodRolQuincena = value; } }
        public int codempresa     { get { return pcodempresa;     } set { pcodempresa = value; } }
        public int mes            { get { return pmes;            } set { pmes = value; } }
        public int anio           { get { return panio;           } set { panio = value; } }
        public int quincena       { get { return pquincena;       } set { pquincena = value; } }
        public int diaCorte       { get { return pdiaCorte;       } set { pdiaCorte = value; } }
        public DateTime fechaDesde { get { return pfechaDesde; } set { pfechaDesde = value; } }
        public DateTime fechaHasta { get { return pfechaHasta; } set { pfechaHasta = value; } }
        public DateTime fecha      { get { return pfecha;      } set { pfecha = value; } }
        public double total        { get { return ptotal;      } set { ptotal = value; } }
        public int contabilizado   { get { return pcontabilizado;   } set { pcontabilizado = value; } }
        public int numeroComprobante { get { return pnumeroComprobante; } set { pnumeroComprobante = value; } }
        public string tipo         { get { return ptipo;       } set { ptipo = value; } }
        public int anulado         { get { return panulado;    } set { panulado = value; } }
        public string usuario      { get { return pusuario;    } set { pusuario = value; } }
        public int pagado          { get { return ppagado;     } set { ppagado = value; } }
        public DateTime fechaPago  { get { return pfechaPago;  } set { pfechaPago = value; } }

        // ---------------------------------------------------------------
        // Constructores
        // ---------------------------------------------------------------
        public RhRolQuincena()
        {
            // Every date field starts at a fixed sentinel date, not DateTime.MinValue, and
            // ParseFecha returns that same date for missing values. A default object and a loaded
            // row with null dates therefore look alike.
            pcodRolQuincena = 0;
            pcodempresa = 0;
            pmes = 0;
            panio = 0;
            pquincena = 0;
            pdiaCorte = 15;
            pfechaDesde = Convert.ToDateTime("01/01/1901");
            pfechaHasta = Convert.ToDateTime("01/01/1901");
            pfecha = Convert.ToDateTime("01/01/1901");
            ptotal = 0;
            pcontabilizado = 0;
            pnumeroComprobante = 0;
            ptipo = "";
            panulado = 0;
            pusuario = "";
            ppagado = 0;
            pfechaPago = Convert.ToDateTime("01/01/1901");
        }

        /// <summary>
        /// Chains to the default constructor first, so if no row matches the key, every field keeps
        /// its default and codRolQuincena stays 0.
        /// </summary>
        public RhRolQuincena(int codRolQuincena) : this()
        {
            DBDatos dbdatos = new DBDatos();
            string sentencia =
                "SELECT codRolQuincena, codempresa, mes, anio, quincena, diaCorte, " +
                "fechaDesde, fechaHasta, fecha, total, contabilizado, numeroComprobante, " +
                "tipo, anulado, usuario, pagado, fechaPago " +
                "FROM RhRolQuincena WHERE codRolQuincena=" + codRolQuincena;
            // A null DataRow is taken to mean no header with that key.
            DataRow drc = dbdatos.RegistroTabla(sentencia);
            if (drc != null)
            {
                pcodRolQuincena = Convert.ToInt32(drc["codRolQuincena"]);
                pcodempresa = Convert.ToInt32(drc["codempresa"]);
                pmes = Convert.ToInt32(drc["mes"]);
                panio = Convert.ToInt32(drc["anio"]);
                pquincena = Convert.ToInt32(drc["quincena"]);
                pdiaCorte = Convert.ToInt32(drc["diaCorte"]);
                pfechaDesde = ParseFecha(drc["fechaDesde"]);
                pfechaHasta = ParseFecha(drc["fechaHasta"]);
                pfecha = ParseFecha(drc["fecha"]);
                ptotal = Convert.ToDouble(drc["total"]);
                pcontabilizado = Convert.ToInt32(drc["contabilizado"]);
                pnumeroComprobante = Convert.ToInt32(drc["numeroComprobante"]);
                // DBNull.ToString() yields an empty string, so a NULL tipo or usuario becomes "".
                ptipo = drc["tipo"].ToString();
                panulado = Convert.ToInt32(drc["anulado"]);
                pusuario = drc["usuario"].ToString();
                ppagado = Convert.ToInt32(drc["pagado"]);
                pfechaPago = ParseFecha(drc["fechaPago"]);
            }
        }

        /// <summary>
        /// Turns a database value into a DateTime. Null, DBNull and empty text give the sentinel
        /// date; anything else is turned to text and parsed back with Convert.ToDateTime under the
        /// current culture. Because of that round trip, a stored DateTime loses its fractional
        /// seconds.
        /// </summary>
        private static DateTime ParseFecha(object v)
        {
            if (v == null || v == DBNull.Value)
                return Convert.ToDateTime("01/01/1901");
            String s = v.ToString();
            if (!String.IsNullOrEmpty(s))
                return Convert.ToDateTime(s);
            return Convert.ToDateTime("01/01/1901");
        }

        // ---------------------------------------------------------------
        // Consultas
        // ---------------------------------------------------------------
        public DataTable ObtenerTodos(int codempresa)
        {
            // Returns every header of the company, annulled ones included, newest key first.
            // Columns are renamed with aliases such as Rol, Pagado and Comprobante, and those are
            // the column names of the returned table.
            DBDatos dbdatos = new DBDatos();
            string sentencia =
                "SELECT codRolQuincena AS Rol, mes AS Mes, anio AS Anio, quincena AS Quincena, " +
                "diaCorte AS DiaCorte, fecha AS Fecha, total AS Total, pagado AS Pagado, " +
                "contabilizado AS Contabilizado, numeroComprobante AS Comprobante, " +
                "anulado AS Anulado " +
                "FROM RhRolQuincena WHERE codempresa=" + codempresa +
                " ORDER BY codRolQuincena DESC";
            return dbdatos.DatosTabla(sentencia);
        }

        /// <summary>Quincena activa (no anulada) de un período/quincena; retorna vacía si no existe.</summary>
        public RhRolQuincena BuscarActivo(int codempresa, int mes, int anio, int quincena)
        {
            DBDatos dbdatos = new DBDatos();
            string sentencia =
                "SELECT codRolQuincena FROM RhRolQuincena WHERE codempresa=" + codempresa +
                " AND mes=" + mes + " AND anio=" + anio + " AND quincena=" + quincena +
                " AND anulado=0";
            // Only the key is read here; the full row is then loaded through the int constructor,
            // which costs a second query.
            DataRow dr = dbdatos.RegistroTabla(sentencia);
            // When no active header exists for the period and half, the result is a default
            // object, so callers test codRolQuincena == 0 instead of null.
            if (dr == null)
                return new RhRolQuincena();
            return new RhRolQuincena(Convert.ToInt32(dr["codRolQuincena"]));
        }

        /// <summary>
        /// Pre-validación: no duplica quincena activa y bloquea
        /// generar Q2 sin Q1 ACTIVA.
        /// </summary>
        public bool PuedeGenerar(int codempresa, int mes, int anio, int quincena, out string motivo)
        {
            // Cleared first so a true result always comes with an empty reason.
            motivo = "";
            // Uses its own parameterized command on a dedicated connection, both disposed by the
            // using blocks.
            using (SqlConnection cn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(
                "SELECT " +
                " SUM(CASE WHEN quincena=@q AND anulado=0 THEN 1 ELSE 0 END) AS misma," +
                " SUM(CASE WHEN quincena=1 AND anulado=0 THEN 1 ELSE 0 END) AS primera" +
                " FROM dbo.RhRolQuincena WHERE codempresa=@ce AND mes=@mes AND anio=@anio",
                cn))
            {
                cmd.Parameters.Add("@ce", SqlDbType.Int).Value = codempresa;
                cmd.Parameters.Add("@mes", SqlDbType.Int).Value = mes;
                cmd.Parameters.Add("@anio", SqlDbType.Int).Value = anio;
                cmd.Parameters.Add("@q", SqlDbType.Int).Value = quincena;
                cn.Open();
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    // An aggregate with no GROUP BY always returns exactly one row, so the result
                    // of Read is not checked.
                    r.Read();
                    int misma = r.IsDBNull(0) ? 0 : Convert.ToInt32(r[0]);
                    int primera = r.IsDBNull(1) ? 0 : Convert.ToInt32(r[1]);
                    // The duplicate check runs first. Example: one active Q1 and one annulled Q2
                    // in the month. Asking for quincena 1 gives misma=1 and is refused. Asking for
                    // quincena 2 gives misma=0 and primera=1, and is allowed.
                    if (misma > 0)
                    {
                        motivo = "Ya existe un rol activo para ese período y quincena. " +
                                 "Selecciónelo de la lista o reviértalo antes de regenerar.";
                        return false;
                    }
                    // Only quincena 2 needs an active quincena 1. Quincena 1, or any other number,
                    // is blocked only by a duplicate.
                    if (quincena == 2 && primera == 0)
                    {
                        motivo = "No puede generar el rol de fin de mes porque no existe la primera " +
                                 "quincena activa del mismo período. Genere y guarde primero la primera quincena.";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Pre-validación de la contabilización mensual: debe haber EXACTAMENTE una Q1 y una Q2
        /// activas y ambas PAGADAS, y el período NO estar ya contabilizado.
        /// Retorna false con motivo si no.
        /// </summary>
        public bool PuedeContabilizar(int codempresa, int mes, int anio, out string motivo)
        {
            // Reason starts empty; each failed check below sets it and returns false at once.
            motivo = "";
            DBDatos dbdatos = new DBDatos();
            // Six counters over the company's rows for the month, each counting only non-annulled
            // rows: active, paid and booked, split by half.
            string sentencia =
                "SELECT " +
                " q1  = SUM(CASE WHEN quincena=1 AND anulado=0 THEN 1 ELSE 0 END)," +
                " q2  = SUM(CASE WHEN quincena=2 AND anulado=0 THEN 1 ELSE 0 END)," +
                " q1p = SUM(CASE WHEN quincena=1 AND anulado=0 AND pagado=1 THEN 1 ELSE 0 END)," +
                " q2p = SUM(CASE WHEN quincena=2 AND anulado=0 AND pagado=1 THEN 1 ELSE 0 END)," +
                " q1c = SUM(CASE WHEN quincena=1 AND anulado=0 AND contabilizado=1 THEN 1 ELSE 0 END)," +
                " q2c = SUM(CASE WHEN quincena=2 AND anulado=0 AND contabilizado=1 THEN 1 ELSE 0 END) " +
                "FROM RhRolQuincena WHERE codempresa=" + codempresa + " AND mes=" + mes + " AND anio=" + anio;
            DataRow r = dbdatos.RegistroTabla(sentencia);
            // ValInt turns a missing row, a missing column or a NULL sum into 0, so an empty month
            // reads as all counters at zero.
            int q1 = ValInt(r, "q1"), q2 = ValInt(r, "q2");
            int q1p = ValInt(r, "q1p"), q2p = ValInt(r, "q2p");
            int q1c = ValInt(r, "q1c"), q2c = ValInt(r, "q2c");

            // The checks run in a fixed order: duplicates, then missing halves, then an already
            // booked half, then unpaid halves. Example: q1=1, q2=1, q1c=0, q2c=0, q1p=1, q2p=0
            // passes the first three checks and stops at the payment check.
            if (q1 > 1 || q2 > 1)
            { motivo = "Hay quincenas ACTIVAS duplicadas para el período. Reviértalas antes de contabilizar."; return false; }
            if (q1 < 1 || q2 < 1)
            { motivo = "Deben existir Q1 y Q2 activas y pagadas para el período antes de contabilizar."; return false; }
            if (q1c > 0 || q2c > 0)
            { motivo = "El período ya tiene una quincena contabilizada."; return false; }
            if (q1p < 1 || q2p < 1)
            { motivo = "Q1 y Q2 deben estar PAGADAS antes del cierre contable."; return false; }
            return true;
        }

        /// <summary>
        /// Reads an integer column defensively. A null row, an absent column or a NULL value gives
        /// 0. Any other value goes through Convert.ToInt32, which throws if the value is not
        /// numeric.
        /// </summary>
        private static int ValInt(DataRow r, string col)
        {
            if (r == null || !r.Table.Columns.Contains(col) || r[col] == null || r[col] == DBNull.Value) return 0;
            return Convert.ToInt32(r[col]);
        }

        /// <summary>
        /// Comprobante (origen QUI) del ÚLTIMO rol activo del período, o null si no existe.
        /// </summary>
        public DataRow ObtenerCierreQuincena(int codempresa, int mes, int anio)
        {
            DBDatos dbdatos = new DBDatos();
            // MAX picks the highest key among the month's non-annulled headers, whatever half it
            // belongs to.
            DataRow rid = dbdatos.RegistroTabla(
                "SELECT n = MAX(codRolQuincena) FROM RhRolQuincena WHERE codempresa=" + codempresa +
                " AND mes=" + mes + " AND anio=" + anio + " AND anulado=0");
            // With no active header, MAX is NULL, ValInt returns 0, and the method returns null
            // before querying Comprobante.
            int idRol = ValInt(rid, "n");
            if (idRol <= 0) return null;
            // Looks up the voucher whose origen is 'QUI' and whose nroorigen equals that header
            // key. The result can also be null when RegistroTabla finds no voucher.
            return dbdatos.RegistroTabla(
                "SELECT TOP 1 numerocomprobante, nroorigen, fecha FROM Comprobante WHERE codempresa=" +
                codempresa + " AND origen='QUI' AND nroorigen=" + idRol);
        }

        // ---------------------------------------------------------------
        // Generación (no persiste aún) y guardado
        // ---------------------------------------------------------------
        /// <summary>
        /// Genera la planilla desde spRhConsultaRolQuincena (sin persistir). Retorna la tabla.
        /// </summary>
        public DataTable GenerarQuincena(int codempresa, int mes, int anio, int quincena, int diaCorte)
        {
            // Sends the five int values to spRhConsultaRolQuincena and returns its result table.
            // This method writes nothing itself.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes", SqlDbType.Int){Value=mes},
                new SqlParameter("@anio", SqlDbType.Int){Value=anio},
                new SqlParameter("@quincena", SqlDbType.Int){Value=quincena},
                new SqlParameter("@diaCorte", SqlDbType.Int){Value=diaCorte}
            };
            return dbdatos.EjecutarSPTabla("spRhConsultaRolQuincena", parametros);
        }

        /// <summary>
        /// Genera la planilla desde spRhConsultaRolQuincenaV2 (sin persistir). Retorna la tabla.
        /// </summary>
        public DataTable GenerarQuincenaV2(int codempresa, int mes, int anio, int quincena, int diaCorte)
        {
            // Same parameters as GenerarQuincena; only the procedure name differs.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes", SqlDbType.Int){Value=mes},
                new SqlParameter("@anio", SqlDbType.Int){Value=anio},
                new SqlParameter("@quincena", SqlDbType.Int){Value=quincena},
                new SqlParameter("@diaCorte", SqlDbType.Int){Value=diaCorte}
            };
            return dbdatos.EjecutarSPTabla("spRhConsultaRolQuincenaV2", parametros);
        }

        public int GuardarQuincena(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
        {
            // A null usuario is sent as "". The new key is read from whatever the procedure
            // returns.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes", SqlDbType.Int){Value=mes},
                new SqlParameter("@anio", SqlDbType.Int){Value=anio},
                new SqlParameter("@quincena", SqlDbType.Int){Value=quincena},
                new SqlParameter("@diaCorte", SqlDbType.Int){Value=diaCorte},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){Value=usuario??""}
            };
            // The key is taken from the result sets rather than from an output parameter, so the
            // procedure has to select it.
            DataSet ds = dbdatos.EjecutarSP("spRhGuardarRolQuincena", parametros);
            // A return of 0 means no key could be read from the result.
            return LeerCodRolQuincena(ds);
        }

        public int GuardarQuincenaV2(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario)
        {
            // Same parameters and key reading as GuardarQuincena; only the procedure name differs.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes", SqlDbType.Int){Value=mes},
                new SqlParameter("@anio", SqlDbType.Int){Value=anio},
                new SqlParameter("@quincena", SqlDbType.Int){Value=quincena},
                new SqlParameter("@diaCorte", SqlDbType.Int){Value=diaCorte},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){Value=usuario??""}
            };
            DataSet ds = dbdatos.EjecutarSP("spRhGuardarRolQuincenaV2", parametros);
            return LeerCodRolQuincena(ds);
        }

        /// <summary>
        /// Extrae el codRolQuincena de un DataSet de sp: primero busca una columna con ese nombre
        /// y, si no la hay, toma la primera celda entera de la última tabla.
        /// </summary>
        private static int LeerCodRolQuincena(DataSet ds)
        {
            // A null DataSet gives 0, the same value as "no key found".
            if (ds == null) return 0;
            // Tables are scanned in order. The first one that has a codRolQuincena column, at
            // least one row and a non-NULL value in its first row wins. A NULL there lets the loop
            // go on to later tables.
            foreach (DataTable tbl in ds.Tables)
            {
                if (tbl.Columns.Contains("codRolQuincena") && tbl.Rows.Count > 0)
                {
                    object v = tbl.Rows[0]["codRolQuincena"];
                    // Convert.ToInt32 throws if the value is not numeric; the fallback below uses
                    // TryParse instead.
                    if (v != null && v != DBNull.Value) return Convert.ToInt32(v);
                }
            }
            // fallback: última tabla del set, primera celda entera
            if (ds.Tables.Count > 0)
            {
                // Example: if the only table has a column named id with the value 57, the loop
                // finds nothing and this returns 57. If the last table's first cell is text such
                // as OK, TryParse fails and the result is 0.
                DataTable last = ds.Tables[ds.Tables.Count - 1];
                if (last.Rows.Count > 0 && last.Columns.Count > 0)
                {
                    object v = last.Rows[0][0];
                    int id;
                    if (v != null && v != DBNull.Value && int.TryParse(v.ToString(), out id))
                        return id;
                }
            }
            return 0;
        }

        // ---------------------------------------------------------------
        // Pago de la quincena
        // ---------------------------------------------------------------
        /// <summary>
        /// Marca la quincena como pagada (spRhPagarRolQuincena). Retorna el DataSet del sp.
        /// </summary>
        public DataSet PagarQuincena(int codRolQuincena, string forma, string cuenta,
                                     string codcuentaingresoegreso, DateTime? fechaCorte, string usuario)
        {
            // Null strings become "", and a null fechaCorte is sent as DBNull so the procedure
            // receives SQL NULL.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codRolQuincena", SqlDbType.Int){Value=codRolQuincena},
                new SqlParameter("@forma", SqlDbType.VarChar, 6){Value=forma??""},
                new SqlParameter("@cuenta", SqlDbType.VarChar, 6){Value=cuenta??""},
                new SqlParameter("@codcuentaingresoegreso", SqlDbType.VarChar, 6){Value=codcuentaingresoegreso??""},
                new SqlParameter("@fechaCorte", SqlDbType.SmallDateTime){Value=(object)fechaCorte??DBNull.Value},
                new SqlParameter("@usuario", SqlDbType.VarChar, 20){Value=usuario??""}
            };
            return dbdatos.EjecutarSP("spRhPagarRolQuincena", parametros);
        }

        /// <summary>Lee los empleados con pago pendiente (netoPagado>0, sin movimiento) del rol de quincena.</summary>
        public DataTable ObtenerEmpleadosParaPago(int codRolQuincena, int codempresa)
        {
            // Lists only lines with a positive net amount and codMovimientoPago = 0, so a line
            // already given a payment movement drops out of the list. Rows are sorted by the name
            // alias.
            DBDatos dbdatos = new DBDatos();
            string sentencia =
                "SELECT g.id AS IdPago,g.codempleado AS Codigo,e.apellidos+' '+e.nombres AS Nombres," +
                "g.netoPagado AS Valor,'' AS Documento,'' AS FormaPago,'' AS Cuenta,'' AS Comentario " +
                "FROM RhRolQuincenaGeneral g " +
                "INNER JOIN RhEmpleado e ON e.codempresa=g.codempresa AND e.codempleado=g.codempleado " +
                "WHERE g.codRolQuincena=" + codRolQuincena + " AND g.codempresa=" + codempresa +
                " AND g.netoPagado>0 AND g.codMovimientoPago=0 ORDER BY Nombres";
            return dbdatos.DatosTabla(sentencia);
        }

        /// <summary>
        /// Paga la quincena empleado por empleado a partir de una DataTable de pagos
        /// (IdPago, FormaPago, Cuenta, Documento, Comentario), enviada al sp como XML.
        /// Retorna el DataSet del sp.
        /// </summary>
        public DataSet PagarQuincenaDetallado(int codRolQuincena, DataTable pagos,
                                              string codcuentaingresoegreso, string usuario)
        {
            // Builds the XML by hand, one Pago element per table row. Every text attribute goes
            // through SecurityElement.Escape, which escapes the characters <, >, &, " and '.
            // Example: IdPago 12 with Documento A&B gives <Pago id="12" forma="" cuenta=""
            // documento="A&amp;B" comentario="" />.
            StringBuilder sb = new StringBuilder("<Pagos>");
            foreach (DataRow r in pagos.Rows)
            {
                // All five columns must exist in pagos, and IdPago must convert to an int. A
                // DBNull in a text column becomes an empty attribute.
                sb.Append("<Pago id=\"").Append(Convert.ToInt32(r["IdPago"])).Append("\" ")
                  .Append("forma=\"").Append(System.Security.SecurityElement.Escape(r["FormaPago"].ToString())).Append("\" ")
                  .Append("cuenta=\"").Append(System.Security.SecurityElement.Escape(r["Cuenta"].ToString())).Append("\" ")
                  .Append("documento=\"").Append(System.Security.SecurityElement.Escape(r["Documento"].ToString())).Append("\" ")
                  .Append("comentario=\"").Append(System.Security.SecurityElement.Escape(r["Comentario"].ToString())).Append("\" />");
            }
            // An empty table still produces a well-formed empty <Pagos></Pagos> document.
            sb.Append("</Pagos>");

            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codRolQuincena", SqlDbType.Int){Value=codRolQuincena},
                new SqlParameter("@pagos", SqlDbType.Xml){Value=sb.ToString()},
                new SqlParameter("@codcuentaingresoegreso", SqlDbType.VarChar, 6){Value=codcuentaingresoegreso??""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 20){Value=usuario??""}
            };
            DataSet ds = dbdatos.EjecutarSP("spRhPagarRolQuincenaDetallado", parametros);
            return ds;
        }

        public DataSet PagarQuincenaDetalladoV2(int codRolQuincena, DataTable pagos,
                                                string codcuentaingresoegreso, string usuario)
        {
            // Builds the same XML as PagarQuincenaDetallado, under the same rules for columns and
            // escaping; only the procedure called below differs.
            StringBuilder sb = new StringBuilder("<Pagos>");
            foreach (DataRow r in pagos.Rows)
            {
                sb.Append("<Pago id=\"").Append(Convert.ToInt32(r["IdPago"])).Append("\" ")
                  .Append("forma=\"").Append(System.Security.SecurityElement.Escape(r["FormaPago"].ToString())).Append("\" ")
                  .Append("cuenta=\"").Append(System.Security.SecurityElement.Escape(r["Cuenta"].ToString())).Append("\" ")
                  .Append("documento=\"").Append(System.Security.SecurityElement.Escape(r["Documento"].ToString())).Append("\" ")
                  .Append("comentario=\"").Append(System.Security.SecurityElement.Escape(r["Comentario"].ToString())).Append("\" />");
            }
            sb.Append("</Pagos>");

            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codRolQuincena", SqlDbType.Int){Value=codRolQuincena},
                new SqlParameter("@pagos", SqlDbType.Xml){Value=sb.ToString()},
                new SqlParameter("@codcuentaingresoegreso", SqlDbType.VarChar, 6){Value=codcuentaingresoegreso??""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 20){Value=usuario??""}
            };
            DataSet ds = dbdatos.EjecutarSP("spRhPagarRolQuincenaDetalladoV2", parametros);
            return ds;
        }

        // ---------------------------------------------------------------
        // Reversión
        // ---------------------------------------------------------------
        /// <summary>
        /// Revierte la quincena (spRhRevertirRolQuincena). Retorna el DataSet del sp.
        /// </summary>
        public DataSet RevertirQuincena(int codRolQuincena, string usuario)
        {
            // Passes only the key and the user; the reversal itself is done by
            // spRhRevertirRolQuincena.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codRolQuincena", SqlDbType.Int){Value=codRolQuincena},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){Value=usuario??""}
            };
            return dbdatos.EjecutarSP("spRhRevertirRolQuincena", parametros);
        }

        public DataSet RevertirQuincenaV2(int codRolQuincena, string usuario)
        {
            // Same parameters as RevertirQuincena, sent to the V2 procedure.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] parametros = new SqlParameter[]{
                new SqlParameter("@codRolQuincena", SqlDbType.Int){Value=codRolQuincena},
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){Value=usuario??""}
            };
            return dbdatos.EjecutarSP("spRhRevertirRolQuincenaV2", parametros);
        }
        // ---------------------------------------------------------------
        // Helper para el formulario: leer el detalle de una quincena ya guardada.
        // ---------------------------------------------------------------
        public DataTable ObtenerQuincena(int codRolQuincena, int codempresa)
        {
            // Reads the detail of a saved header by handing it to
            // RhRolQuincenaGeneral.ObtenerRolQuincena.
            RhRolQuincenaGeneral rqg = new RhRolQuincenaGeneral();
            return rqg.ObtenerRolQuincena(codRolQuincena, codempresa);
        }

        // =============================================================
        // Contabilización / Provisión / Activación
        // =============================================================

        /// <summary>
        /// Contabiliza el mes por quincena (spRhContabilizarRolMensualQuincena).
        /// Retorna el DataSet del sp.
        /// </summary>
        public DataSet ContabilizarMensualQuincena(int codempresa, int mes, int anio, int ejercicio,
                                                   string codtipocomprobante, string codcentrocostos,
                                                   string numeracion, string auxiliarc, string usuario)
        {
            // Books the month through a stored procedure that takes the company, period, ejercicio
            // and voucher settings. PuedeContabilizar holds the conditions checked before this
            // call.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes", SqlDbType.Int){Value=mes},
                new SqlParameter("@anio", SqlDbType.Int){Value=anio},
                new SqlParameter("@ejercicio", SqlDbType.Int){Value=ejercicio},
                new SqlParameter("@codtipocomprobante", SqlDbType.VarChar, 5){Value=codtipocomprobante??""},
                new SqlParameter("@codcentrocostos", SqlDbType.VarChar, 5){Value=(String.IsNullOrEmpty(codcentrocostos)?(object)DBNull.Value:(object)codcentrocostos)},
                new SqlParameter("@numeracion", SqlDbType.VarChar, 10){Value=numeracion??""},
                new SqlParameter("@auxiliarc", SqlDbType.VarChar, 50){Value=auxiliarc??""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 20){Value=usuario??""}
            };
            return dbdatos.EjecutarSP("spRhContabilizarRolMensualQuincena", p);
        }

        /// <summary>
        /// Provisiona el mes por quincena (spRhProvisionarRolMensualQuincena).
        /// Retorna el DataSet del sp.
        /// </summary>
        public DataSet ProvisionarMensualQuincena(int codempresa, int mes, int anio, int ejercicio,
                                                   string codtipocomprobante, string codcentrocostos,
                                                   string numeracion, string auxiliarc, string usuario)
        {
            // Takes the same nine parameters as ContabilizarMensualQuincena, with the same NULL
            // handling for the cost center, but calls the provisioning procedure.
            DBDatos dbdatos = new DBDatos();
            SqlParameter[] p = new SqlParameter[]{
                new SqlParameter("@codempresa", SqlDbType.Int){Value=codempresa},
                new SqlParameter("@mes", SqlDbType.Int){Value=mes},
                new SqlParameter("@anio", SqlDbType.Int){Value=anio},
                new SqlParameter("@ejercicio", SqlDbType.Int){Value=ejercicio},
                new SqlParameter("@codtipocomprobante", SqlDbType.VarChar, 5){Value=codtipocomprobante??""},
                new SqlParameter("@codcentrocostos", SqlDbType.VarChar, 5){Value=(String.IsNullOrEmpty(codcentrocostos)?(object)DBNull.Value:(object)codcentrocostos)},
                new SqlParameter("@numeracion", SqlDbType.VarChar, 10){Value=numeracion??""},
                new SqlParameter("@auxiliarc", SqlDbType.VarChar, 50){Value=auxiliarc??""},
                new SqlParameter("@usuario", SqlDbType.VarChar, 20){Value=usuario??""}
            };
            return dbdatos.EjecutarSP("spRhProvisionarRolMensualQuincena", p);
        }

        /// <summary>Lee un parámetro desde RhAuxiliares (tipo='PARM', codigo igual) para una empresa.</summary>
        public int LeerParametro(int codempresa, string codigo)
        {
            DBDatos dbdatos = new DBDatos();
            // Single quotes are doubled so that a code containing an apostrophe stays inside the
            // SQL string literal.
            string c = codigo == null ? "" : codigo.Replace("'", "''");
            string sentencia = "SELECT TOP 1 entero1 FROM RhAuxiliares WHERE tipo='PARM' AND codigo='" + c +
                               "' AND codempresa=" + codempresa;
            DataRow dr = dbdatos.RegistroTabla(sentencia);
            // A missing row and a NULL entero1 both give 0, so an absent parameter reads the same
            // as one stored as 0.
            if (dr == null || dr[0] == null || dr[0] == DBNull.Value) return 0;
            return Convert.ToInt32(dr[0]);
        }

        /// <summary>True si el rol de quincena está activo para la empresa (QUIN_ACT=1).</summary>
        public bool EstaActivo(int codempresa)
        {
            // Only a stored value of exactly 1 counts as active; a missing QUIN_ACT row reads as 0
            // and gives false.
            return LeerParametro(codempresa, "QUIN_ACT") == 1;
        }

        /// <summary>Graba el estado activo/inactivo del rol de quincena (parámetro de la empresa).</summary>
        public void GuardarActivacion(int codempresa, bool activo)
        {
            // Writes 1 or 0 into entero1 of the company's QUIN_ACT row.
            DBDatos dbdatos = new DBDatos();
            int v = activo ? 1 : 0;
            // One batch inserts the row with a descriptive name and default values in the other
            // columns when it is absent, and otherwise only updates entero1.
            string sentencia =
                "IF NOT EXISTS (SELECT 1 FROM RhAuxiliares WHERE tipo='PARM' AND codigo='QUIN_ACT' AND codempresa=" + codempresa + ") " +
                "INSERT INTO RhAuxiliares (tipo,codigo,nombre,valor1,parametro1,entero1,codempresa,codigoSRI_IESS,Inicio) " +
                "VALUES ('PARM','QUIN_ACT','Activa el rol de quincena para la empresa (0=inactivo, 1=activo)',0,''," + v + "," + codempresa + ",'',GETDATE()); " +
                "ELSE UPDATE RhAuxiliares SET entero1=" + v + " WHERE tipo='PARM' AND codigo='QUIN_ACT' AND codempresa=" + codempresa + ";";
            dbdatos.ActualizarTabla(sentencia);
        }

        /// <summary>True si existe algún rol de quincena activo pero sin contabilizar.</summary>
        public bool ExisteQuincenaPendiente(int codempresa)
        {
            // Counts every non-annulled header not yet booked, paid or not, in any period of the
            // company. COUNT returns one row even when no header matches.
            DBDatos dbdatos = new DBDatos();
            string sentencia =
                "SELECT ISNULL(COUNT(*),0) AS c FROM RhRolQuincena WHERE codempresa=" + codempresa +
                " AND anulado=0 AND contabilizado=0";
            DataRow dr = dbdatos.RegistroTabla(sentencia);
            return dr != null && Convert.ToInt32(dr["c"]) > 0;
        }

        /// <summary>
        /// Valida las precondiciones para ACTIVAR el rol de quincena en una empresa:
        /// 1) no puede haber una quincena activa sin contabilizar;
        /// 2) el rol mensual del MES ANTERIOR debe estar generado y contabilizado.
        /// </summary>
        public bool PuedeActivar(int codempresa, out string motivo)
        {
            // The pending-half check runs first; the previous-month check runs only if it passes.
            motivo = "";
            if (ExisteQuincenaPendiente(codempresa))
            {
                motivo = "Existe al menos un rol de quincena guardado/pagado SIN contabilizar " +
                         "(cierre de fin de mes pendiente). Contabilice o revierta esas quincenas antes de activar.";
                return false;
            }
            // The previous month is taken from today's date, not from any stored period. Example:
            // on the 31st of March, AddMonths(-1) lands on the last day of February, so Month is
            // 2. In January it gives month 12 of the year before.
            DateTime hoy = DateTime.Today;
            DateTime mesAnterior = hoy.AddMonths(-1);
            RhRol rolAnterior = new RhRol(mesAnterior.Month, mesAnterior.Year, codempresa);
            // A header whose codRol is 0 or less counts as not found. The previous month must have
            // a monthly payroll with contabilizado equal to 1.
            if (rolAnterior.codRol <= 0 || rolAnterior.contabilizado != 1)
            {
                // The month is printed with two digits, so month 3 shows as 03.
                motivo = "El mes anterior (" + mesAnterior.Month.ToString("00") + "/" + mesAnterior.Year +
                         ") no esta cerrado con rol mensual contabilizado. " +
                         "Genere y contabilice el rol de fin de mes anterior antes de activar.";
                return false;
            }
            return true;
        }
    }
}
