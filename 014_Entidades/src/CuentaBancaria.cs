/*
 * Reads and writes bank accounts kept per company under codcuenta plus codempresa. It also handles
 * each account's link to a ledger account in CuentaBancariaCuenta, cheque-number checks against
 * payments, and bank reconciliation headers and lines. Each method that touches the database
 * creates its own DBDatos and sends its SQL through RegistroTabla (one DataRow), DatosTabla (a
 * DataTable), ActualizarTabla (writes) or DatosTablaParametrizada (the two balance calculations),
 * so consecutive calls share no unit of work. Instance state is only the ten private fields: the
 * lookup constructors or the setters fill them, and Agregar, Modificar and GuardarMaestroAtomico
 * write them back.
 */
using DBAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Entidades
{
    /// <summary>
    /// An instance built with the parameterless constructor starts with null string fields. Agregar
    /// and GuardarMaestroAtomico call Replace on every string field, and Modificar guards only
    /// ciudad, so all string properties must be set before those writes.
    /// </summary>
    public class CuentaBancaria
    {
        /// <summary>
        /// Account code within a company; together with pcodempresa it is the key that lookups,
        /// updates and deletes use.
        /// </summary>
        private string pcodcuenta;
        private string pcuenta;
        private string pcodbanco;
        private int pcodempresa;
        private string ptipocuenta;
        private string psucursal;
        /// <summary>
        /// Both balances are doubles here; the writes turn them into SQL literals by swapping a
        /// comma decimal separator for a dot.
        /// </summary>
        private double psaldoconciliado;
        private double psaldobanco;
        /// <summary>
        /// Held and sent as a plain number, not a bool.
        /// </summary>
        private int pinactiva;
        private string pciudad;

        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }
        public string cuenta
        {
            get { return pcuenta; }
            set { pcuenta = value; }
        }
        public string codbanco
        {
            get { return pcodbanco; }
            set { pcodbanco = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string tipocuenta
        {
            get { return ptipocuenta; }
            set { ptipocuenta = value; }
        }
        public string sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }
        public double saldoconciliado
        {
            get { return psaldoconciliado; }
            set { psaldoconciliado = value; }
        }
        public double saldobanco
        {
            get { return psaldobanco; }
            set { psaldobanco = value; }
        }
        public int inactiva
        {
            get { return pinactiva; }
            set { pinactiva = value; }
        }
        public string ciudad
        {
            get { return pciudad; }
            set { pciudad = value; }
        }

        public CuentaBancaria() { }

        /// <summary>
        /// Fills the fields from the row matching codcuenta and codempresa. Doubling quotes keeps
        /// the code inside the SQL literal, so AB'1 becomes AB''1, and a null code becomes an empty
        /// literal. When no row matches, every field is set to an empty string or zero instead of
        /// null, so callers can detect the miss by an empty codcuenta and still pass the object to
        /// the write methods.
        /// </summary>
        public CuentaBancaria(string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            DataRow dr = Datos.RegistroTabla("SELECT codcuenta,cuenta,codbanco,codempresa,tipocuenta,sucursal,saldoconciliado,saldobanco,inactiva,ciudad FROM CuentaBancaria where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa);
            if (dr != null)
            {
                this.pcodcuenta = dr["codcuenta"].ToString();
                this.pcuenta = dr["cuenta"].ToString();
                this.pcodbanco = dr["codbanco"].ToString();
                // Numeric columns are read through ToString and parsed. A NULL cell becomes an
                // empty string and makes int.Parse or double.Parse throw FormatException.
                // Formatting and parsing both use the current culture, so a value such as 1500,75
                // round-trips under a comma-decimal culture.
                this.pcodempresa = int.Parse(dr["codempresa"].ToString());
                this.ptipocuenta = dr["tipocuenta"].ToString();
                this.psucursal = dr["sucursal"].ToString();
                this.psaldoconciliado = double.Parse(dr["saldoconciliado"].ToString());
                this.psaldobanco = double.Parse(dr["saldobanco"].ToString());
                this.pinactiva = int.Parse(dr["inactiva"].ToString());
                this.pciudad = dr["ciudad"].ToString();
                
            }
            else
            {
                this.pcodcuenta = "";
                this.pcuenta = "";
                this.pcodbanco = "";
                this.pcodempresa = 0;
                this.ptipocuenta = "";
                this.psucursal = "";
                this.psaldoconciliado = 0;
                this.psaldobanco = 0;
                this.pinactiva = 0;
                this.pciudad = "";
                
            }
        }

        /// <summary>
        /// Loads the same way as the two-argument constructor, but matches on the cuenta column
        /// instead of codcuenta. The first parameter is never read; without it, this constructor's
        /// (string, int) signature would clash with the other lookup constructor.
        /// </summary>
        public CuentaBancaria(string vacio, string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            DataRow dr = Datos.RegistroTabla("SELECT codcuenta,cuenta,codbanco,codempresa,tipocuenta,sucursal,saldoconciliado,saldobanco,inactiva,ciudad FROM CuentaBancaria where cuenta='" + (cuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa);
            if (dr != null)
            {
                this.pcodcuenta = dr["codcuenta"].ToString();
                this.pcuenta = dr["cuenta"].ToString();
                this.pcodbanco = dr["codbanco"].ToString();
                this.pcodempresa = int.Parse(dr["codempresa"].ToString());
                this.ptipocuenta = dr["tipocuenta"].ToString();
                this.psucursal = dr["sucursal"].ToString();
                this.psaldoconciliado = double.Parse(dr["saldoconciliado"].ToString());
                this.psaldobanco = double.Parse(dr["saldobanco"].ToString());
                this.pinactiva = int.Parse(dr["inactiva"].ToString());
                this.pciudad = dr["ciudad"].ToString();
                
            }
            else
            {
                this.pcodcuenta = "";
                this.pcuenta = "";
                this.pcodbanco = "";
                this.pcodempresa = 0;
                this.ptipocuenta = "";
                this.psucursal = "";
                this.psaldoconciliado = 0;
                this.psaldobanco = 0;
                this.pinactiva = 0;
                this.pciudad = "";
                
            }
        }

        /// <summary>
        /// Counts the company's accounts. COUNT(*) is never NULL, so the row always holds a number.
        /// It is parsed as a double and then as an int through its text, e.g. 12 → "12" → 12.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            double final;
            string sSql;
            sSql = "select isnull(count(*),0) as cantreg FROM CuentaBancaria where codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR["cantreg"].ToString());
            return int.Parse(final.ToString());
        }

        /// <summary>
        /// UNION adds a fixed row with codcuenta 'N/A' and cuenta 'No Aplica', and also drops
        /// duplicate rows. ORDER BY codcuenta then sorts that row among the real codes. NombreBanco
        /// is NULL when the bank lookup finds nothing, because SQL Server's default concatenation
        /// with NULL yields NULL. The five union literals must stay aligned with the five columns
        /// selected from CuentaBancaria.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta,cuenta,cuenta + ' - ' + codcuenta as descripcioncuenta, " +
                    "'NombreBanco' = cuenta + ' ' + tipocuenta + ' ' + (select top 1 b.nombre from banco b where b.codbanco=CuentaBancaria.codbanco),ciudad FROM CuentaBancaria where codempresa=" + codempresa + " union select 'N/A', 'No Aplica', 'N/A','N/A','' order by codcuenta ";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Returns the code as Cuenta and a Nombre built from number, type and bank name, sorted by
        /// code. It covers every account of the company, because inactiva is not filtered.
        /// </summary>
        public DataTable CboCuenta(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Cuenta, 'Nombre' = cuenta + ' ' + tipocuenta + ' ' + (select top 1 b.nombre from banco b where b.codbanco=CuentaBancaria.codbanco)  FROM CuentaBancaria where codempresa=" + codempresa + " order by codcuenta ";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Same shape as CboCuenta, limited to the account coded '001'; the table is empty when the
        /// company has no such code.
        /// </summary>
        public DataTable CboCuentaPronosticos(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Cuenta, 'Nombre' = cuenta + ' ' + tipocuenta + ' ' + (select top 1 b.nombre from banco b where b.codbanco=CuentaBancaria.codbanco)  FROM CuentaBancaria where codempresa=" + codempresa + " and codcuenta='001' order by codcuenta ";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }


        /// <summary>
        /// Sends the same statement as CboCuenta.
        /// </summary>
        public DataTable CboCuenta2(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Cuenta, 'Nombre' = cuenta + ' ' + tipocuenta + ' ' + (select top 1 b.nombre from banco b where b.codbanco=CuentaBancaria.codbanco)  FROM CuentaBancaria where codempresa=" + codempresa + " order by codcuenta ";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Returns the ledger account codes linked to the given bank account code, or an empty
        /// table when there is no link. codempresa is sent as a quoted literal.
        /// </summary>
        public DataTable BuscaCuentaContable(string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select codcuentaactivo1 from CuentaBancariaCuenta where codcuentabancaria='" + (cuenta ?? "").Replace("'", "''") + "' and codempresa='" + codempresa + "'";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// SqlQuery is placed verbatim between "where " and " codempresa=". It must therefore be
        /// empty or a condition ending in a connective, e.g. "inactiva=0 and " yields "where
        /// inactiva=0 and  codempresa=3".
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta,codbanco,tipocuenta,saldoconciliado,saldobanco,sucursal,inactiva,cuenta,cuenta + ' - ' +codcuenta as descripcioncuenta  FROM CuentaBancaria where " + SqlQuery + " codempresa=" + codempresa;
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Returns the company's highest codcuenta parsed as an int, or 0 when it has none. The
        /// ordering is on the column as stored: if codcuenta is text, '9' sorts above '10', so only
        /// fixed-width codes make the result the numeric maximum. A non-numeric top code makes
        /// Int32.Parse throw.
        /// </summary>
        public int ObtenerUltnum(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select top 1 codcuenta from CuentaBancaria where codempresa=" + codempresa + " order by codcuenta desc";
            DataRow dr = Datos.RegistroTabla(sSql);
            if (dr == null)
            {
                return 0;
            }
            else
            {
                return Int32.Parse(dr[0].ToString());
            }
        }

        /// <summary>
        /// Lists only current accounts (tipocuenta 'COR'). The label appends "Emisión desde" and
        /// the city when ciudad is non-empty; an empty or NULL ciudad fails the &lt;&gt; test and
        /// takes the ELSE text. When the bank subquery finds no name, the whole label is NULL.
        /// </summary>
        public DataTable ObtenerTodosCorriente(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta,cuenta + ' - ' +(select top 1 nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") + case when ciudad <>'' then '  Emisión desde ' + ciudad else ' No cuenta con ciudad de emisión' end as cuenta FROM CuentaBancaria where codempresa=" + codempresa + " and tipocuenta ='COR'"; DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Narrows the current-account list to accounts with at least one Chequera row of status
        /// 'A' for the same code and company, and adds a NombreBanco column. UNION ALL appends the
        /// 'N/A' row unconditionally, and with no ORDER BY the row order is whatever SQL Server
        /// returns.
        /// </summary>
        public DataTable ObtenerTodosCorrienteActiva(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta,cuenta + ' - ' +(select top 1 nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") + case when ciudad <>'' then '  Emisión desde ' + ciudad else ' No cuenta con ciudad de emisión' end as cuenta,'NombreBanco'= cuenta +' - '+ (select top 1 b.nombre from banco b where b.codbanco=CuentaBancaria.codbanco) FROM CuentaBancaria where codempresa=" + codempresa + " and tipocuenta ='COR' and 'A' in (select [status] from Chequera where Chequera.codcuentabancaria=CuentaBancaria.codcuenta and Chequera.codempresa=CuentaBancaria.codempresa) union all select 'N/A','No aplica','N/A'";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }
        /// <summary>
        /// Returns the columns needed to fill the account fields plus descripcioncuenta. The
        /// bank-name subquery has no TOP, so more than one matching banco row makes SQL Server
        /// raise a subquery error instead of returning data.
        /// </summary>
        public DataTable ObtenerTodos2(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta,codbanco,tipocuenta,saldoconciliado,saldobanco,sucursal,inactiva,cuenta,cuenta + ' - ' +(select nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") as descripcioncuenta,ciudad FROM CuentaBancaria where codempresa=" + codempresa + " ";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Returns code, a label of number, bank name and type, and saldobanco as Saldo. Any
        /// tipocuenta other than 'AHO', NULL included, is labelled CORRIENTE.
        /// </summary>
        public DataTable ObtenerTodosMov(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Cod, cuenta + ' - ' +(select nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") + ' ' + case when tipocuenta='AHO' then 'AHORRO' else 'CORRIENTE' END as Cuenta, saldobanco as Saldo  FROM CuentaBancaria where codempresa=" + codempresa;
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Same columns as ObtenerTodosMov for one account code; the table has no rows when the
        /// code is unknown.
        /// </summary>
        public DataTable CuentaBcaria(string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Cod, cuenta + ' - ' +(select nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") + ' ' + case when tipocuenta='AHO' then 'AHORRO' else 'CORRIENTE' END as Cuenta, saldobanco as Saldo  FROM CuentaBancaria where codempresa=" + codempresa + " and codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "'";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Like ObtenerTodosMov, but with no separator between number and bank name and with
        /// four-letter types: number 123, bank Alfa and 'AHO' give "123Alfa AHOR".
        /// </summary>
        public DataTable ObtenerCuentas(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Cod, cuenta + (select nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") + ' ' + case when tipocuenta='AHO' then 'AHOR' else 'CORR' END as Cuenta, saldobanco as Saldo  FROM CuentaBancaria where codempresa=" + codempresa ;
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Same label as ObtenerCuentas with full type words, under the column names Codigo and
        /// Nombre, and with no balance column.
        /// </summary>
        public DataTable Cbo(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "SELECT codcuenta as Codigo, cuenta + (select nombre from banco bc where bc.codbanco=CuentaBancaria.codbanco and codempresa=" + codempresa + ") + ' ' + case when tipocuenta='AHO' then 'AHORRO' else 'CORRIENTE' END as Nombre  FROM CuentaBancaria where codempresa=" + codempresa;
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// True when at least one account with this code exists in the company. The int overload
        /// further down checks reconciliation lines instead, so the argument type decides which
        /// table is read.
        /// </summary>
        public bool ExisteReg(string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            double final;
            string sSql;
            sSql = "select isnull(count(*),0) as cantreg FROM CuentaBancaria where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR["cantreg"].ToString());
            if (int.Parse(final.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks for the account code in the company's detallecobroforma rows, not in
        /// MovimientoBanco; true when any row exists.
        /// </summary>
        public bool ExistenMovimientos(string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            double final;
            string sSql;
            sSql = "select isnull(count(*),0) as cantreg FROM detallecobroforma where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR["cantreg"].ToString());
            if (int.Parse(final.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts payment-form lines with this account and the cheque number as text whose payment
        /// has anulado&lt;&gt;1. Payments with NULL anulado fail that test, and lines of voided
        /// payments are ignored. A cheque number whose only use was on a voided payment therefore
        /// returns false.
        /// </summary>
        public bool ChequeRegistrado(int cheque,string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            double final;
            string sSql;
            sSql = "SELECT isnull(count(*),0) as cantreg FROM DetallePagoForma WHERE codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and nrodocumento='" + cheque.ToString() + "' and codempresa=" + codempresa + "  and DetallePagoForma.codpago in (select codpago from pago where codempresa=DetallePagoForma.codempresa and anulado<>1)";
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR["cantreg"].ToString());
            if (int.Parse(final.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// One query returns two counts for the same account and cheque number: lines on payments
        /// with anulado = 1, and lines on payments with anulado &lt;&gt; 1. Each out flag becomes 1
        /// when its count is above zero. Both are 1 when the number was voided and then issued
        /// again on a live payment. The answer comes only through the out parameters.
        /// </summary>
        public int ChequeRegistradoAnulado(int cheque, string codcuenta, int codempresa, out int Anulado, out int Reemitido)
        {
            Anulado = 0;
            Reemitido = 0;
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = " select  " +
                        "(SELECT isnull(count(*), 0) as cantreg FROM DetallePagoForma WHERE codcuenta = '" + (codcuenta ?? "").Replace("'", "''") + "' and nrodocumento = '" + cheque.ToString() + "' and codempresa = " + codempresa + " and  DetallePagoForma.codpago in (select codpago from pago where codempresa = DetallePagoForma.codempresa and anulado = 1))" + " as Anulado,  " +
                        "(SELECT isnull(count(*), 0) as cantreg FROM DetallePagoForma WHERE codcuenta = '" + (codcuenta ?? "").Replace("'", "''") + "' and nrodocumento = '" + cheque.ToString() + "' and codempresa = " + codempresa + " and  DetallePagoForma.codpago in (select codpago from pago where codempresa = DetallePagoForma.codempresa and anulado <> 1))" + " as Reemitido";
            DataRow DR = Datos.RegistroTabla(sSql);
            

            // A SELECT made only of scalar subqueries yields one row even with no matches; both
            // counts are then 0 and the flags stay 0.
            if (DR != null)
            {
                Anulado = 0;
                Reemitido = 0;
                if (Convert.ToInt32(DR["Anulado"]) > 0)
                {
                    Anulado = 1;
                }
                if (Convert.ToInt32(DR["Reemitido"]) > 0)
                {
                    Reemitido = 1;
                }
            }
            else
            {
                Anulado = 0;
                Reemitido = 0;
            }
            return 0;
        }

        /// <summary>
        /// Inserts the fields as a new row without checking for an existing key; ExisteReg checks
        /// that. Quotes in text are doubled. Doubles go through ToString with the comma swapped for
        /// a dot: 1500.75 prints as 1500,75 under a comma-decimal culture and is sent as 1500.75.
        /// codempresa and inactiva are read through properties that return the same fields.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "insert into CuentaBancaria(codcuenta,cuenta,codbanco,codempresa,tipocuenta,sucursal,saldoconciliado,saldobanco,inactiva,ciudad)"
                    + " Values('" + this.pcodcuenta.Replace("'", "''") + "','" + this.pcuenta.Replace("'", "''") + "','" + this.pcodbanco.Replace("'", "''") + "'," + codempresa
                    + ",'" + this.ptipocuenta.Replace("'", "''") + "','" + this.psucursal.Replace("'", "''") + "'," + this.psaldoconciliado.ToString().Replace(",", ".") + "," + this.psaldobanco.ToString().Replace(",", ".")
                    + "," + this.inactiva + ",'" + this.pciudad.Replace("'", "''") + "')";
            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Adds a link from a bank account code to a ledger code without checking for an existing
        /// link. ObtenerSaldosCierreConciliacion demands exactly one link per account, so a second
        /// insert for the same account makes that method throw.
        /// </summary>
        public void AgregarCuenta(string codcuentabancaria, string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "INSERT INTO CuentaBancariaCuenta" +
                                "(codcuentabancaria," +
                                "codcuentaactivo1," +
                                "codempresa)" +
                    "VALUES('" + codcuentabancaria.Replace("'", "''") + "'," +
                    "'" + cuenta.Replace("'", "''") + "'," +
                    "" + codempresa + ")";
            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Repoints every link row of the bank account to the new ledger code; nothing changes when
        /// the account has no link yet.
        /// </summary>
        public void ModificarCuenta(string codcuentabancaria, string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "update CuentaBancariaCuenta set " +
                    "codcuentaactivo1='" + cuenta.Replace("'", "''") + "'" +
                    " where codcuentabancaria= '" + codcuentabancaria.Replace("'", "''") + "' and codempresa=" + codempresa;
            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// The cuenta argument is compared with codcuentabancaria, so it is a bank account code;
        /// true when a ledger link exists.
        /// </summary>
        public bool ExisteCuenta(string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            double final;
            string sSql;
            sSql = "select isnull(count(*),0) as cantreg"
                    + " from CuentaBancariaCuenta"
                    + " where codcuentabancaria= '" + cuenta.Replace("'", "''") + "' and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR["cantreg"].ToString());
            if (int.Parse(final.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when the account exists in the company and has at least one Chequera with status
        /// 'A', the same condition ObtenerTodosCorrienteActiva uses.
        /// </summary>
        public bool ExisteCuentaConChequera(string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select isnull(count(*),0) as cantreg"
                    + " from CuentaBancaria"
                    + " where codcuenta= '" + cuenta.Replace("'", "''") + "' and 'A' in (select [status] from Chequera where Chequera.codcuentabancaria=CuentaBancaria.codcuenta and Chequera.codempresa=CuentaBancaria.codempresa) " + " and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            double final = double.Parse(DR["cantreg"].ToString());
            if (int.Parse(final.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the linked ledger code as text, or "0" when no link row is found.
        /// </summary>
        public string ObtenerCuenta(string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select codcuentaactivo1"
                    + " from CuentaBancariaCuenta"
                    + " where codcuentabancaria= '" + cuenta.Replace("'", "''") + "' and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            if (DR == null)
            {
                return "0";
            }
            else
            {
                return DR[0].ToString();
            }
        }

        /// <summary>
        /// Asks dbo.FSaldoCuenta for the linked ledger account's balance at the server's current
        /// time. The inner lookup is a scalar subquery, so it must yield at most one link; with no
        /// link the function receives NULL. The outer ISNULL turns a NULL result into 0, and the
        /// value comes back as text.
        /// </summary>
        public string ObtenerSdoCuenta(string cuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select isnull(dbo.FSaldoCuenta((select codcuentaactivo1  FROM CuentaBancariaCuenta where codcuentabancaria= '" + cuenta.Replace("'", "''") + "' and codempresa=" + codempresa + "),(getdate())," + codempresa + "),0)";
            DataRow DR = Datos.RegistroTabla(sSql);
            if (DR == null)
            {
                return "0";
            }
            else
            {
                return DR[0].ToString();
            }
        }

        /// <summary>
        /// Same as ObtenerSdoCuenta, but for a date range. The dates are sent as yyyyMMdd literals,
        /// which SQL Server reads the same under any language or date-format setting; the time of
        /// day is dropped.
        /// </summary>
        public string ObtenerSdoCuentaBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select isnull(dbo.FSaldoCuentaBetween((select codcuentaactivo1  FROM CuentaBancariaCuenta where codcuentabancaria= '" + cuenta.Replace("'", "''") + "' and codempresa=" + codempresa + "),'" + fini.ToString("yyyyMMdd") + "','" + ffin.ToString("yyyyMMdd") + "'," + codempresa + "),0)";
            DataRow DR = Datos.RegistroTabla(sSql);
            if (DR == null)
            {
                return "0";
            }
            else
            {
                return DR[0].ToString();
            }
        }

        /// <summary>
        /// Unlike ObtenerSdoCuentaBetween, this hands the bank account code itself to
        /// dbo.FSaldoCuentaBancaria instead of resolving its ledger account first.
        /// </summary>
        public string ObtenerSdoCuentaBancoBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select isnull(dbo.FSaldoCuentaBancaria(('" + cuenta.Replace("'", "''") + "'),'" + fini.ToString("yyyyMMdd") + "','" + ffin.ToString("yyyyMMdd") + "'," + codempresa + "),0)";
            DataRow DR = Datos.RegistroTabla(sSql);
            
            if (DR == null)
            {
                return "0";
            }
            else
            {
                return DR[0].ToString();
            }
        }

        /// <summary>
        /// Computes the bank closing balance and two ledger balances for one account at a cut-off
        /// date. A blank code is rejected before any query. The result row is then checked, so that
        /// an account without exactly one ledger link, or with bank movements whose type has no +
        /// or - operation, raises InvalidOperationException instead of returning balances.
        /// </summary>
        public SaldosCierreConciliacion ObtenerSaldosCierreConciliacion(string cuenta, DateTime fechaCorte, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(cuenta))
            {
                throw new ArgumentException("Debe seleccionar una cuenta bancaria.", nameof(cuenta));
            }

            // The batch derives its bounds from @fechaCorte. @diaSiguiente is the exclusive upper
            // limit and @inicioPeriodo is the first day of that month. @finFuncion is one minute
            // before the next day as smalldatetime, so FSaldoCuentaBetween covers the cut-off day
            // up to 23:59. The link count and MIN(codcuentaactivo1) are read first.
            string sql;
            // A reconciliation of this account dated from the start of the cut-off month up to the
            // cut-off day supplies its saved saldoBancos. Movements then start at @diaSiguiente,
            // an empty range, so the closing balance equals that snapshot. Otherwise the latest
            // earlier reconciliation gives the base and movements start the day after it: base 500
            // plus +50 and -20 since then closes at 530. With no reconciliation, the base is
            // master saldobanco minus the net of all non-voided movements, and movements start in
            // 1900.
            sql = @"
DECLARE @diaSiguiente datetime = DATEADD(day, 1, CONVERT(date, @fechaCorte));
DECLARE @inicioPeriodo date = DATEFROMPARTS(YEAR(@fechaCorte), MONTH(@fechaCorte), 1);
DECLARE @finFuncion smalldatetime = DATEADD(minute, -1, CONVERT(smalldatetime, @diaSiguiente));
DECLARE @inicioFuncion smalldatetime = CONVERT(smalldatetime, '19000101', 112);
DECLARE @cantidadMapeos int;
DECLARE @codCuentaContable varchar(30);
DECLARE @saldoBancoActual decimal(18,2);
DECLARE @saldoBancoBase decimal(18,2);
DECLARE @fechaCierreBancoAnterior date;
DECLARE @usaCierrePeriodoActual bit = 0;
DECLARE @inicioMovimientosBanco datetime;
DECLARE @netoBancoTotal decimal(18,2);
DECLARE @netoBancoPeriodo decimal(18,2);
DECLARE @movimientosSinOperacion int;
DECLARE @saldoMayorCierre decimal(18,2);
DECLARE @saldoMayorOperativo decimal(18,2);
DECLARE @cantidadMovimientosContables int;

SELECT
    @cantidadMapeos = COUNT(*),
    @codCuentaContable = MIN(codcuentaactivo1)
FROM dbo.CuentaBancariaCuenta
WHERE codempresa = @codempresa
  AND codcuentabancaria = @cuenta;

SELECT @saldoBancoActual = CONVERT(decimal(18,2), ISNULL(saldobanco, 0))
FROM dbo.CuentaBancaria
WHERE codempresa = @codempresa
  AND codcuenta = @cuenta;

-- Al reabrir/regrabar una conciliación existente se conserva su snapshot.
-- Así el primer cierre histórico de una cuenta no se reconstruye desde un
-- saldo maestro que pudo cambiar después.
SELECT TOP (1)
    @fechaCierreBancoAnterior = CONVERT(date, fecha),
    @saldoBancoBase = CONVERT(decimal(18,2), saldoBancos)
FROM dbo.ConciliacionBancaria
WHERE codempresa = @codempresa
  AND codctabco = @cuenta
  AND fecha >= @inicioPeriodo
  AND fecha < @diaSiguiente
ORDER BY fecha DESC, codconciliacion DESC;

IF @fechaCierreBancoAnterior IS NOT NULL
    SET @usaCierrePeriodoActual = 1;

IF @fechaCierreBancoAnterior IS NULL
BEGIN
    SELECT TOP (1)
        @fechaCierreBancoAnterior = CONVERT(date, fecha),
        @saldoBancoBase = CONVERT(decimal(18,2), saldoBancos)
    FROM dbo.ConciliacionBancaria
    WHERE codempresa = @codempresa
      AND codctabco = @cuenta
      AND fecha < @inicioPeriodo
    ORDER BY fecha DESC, codconciliacion DESC;
END;

-- La diferencia entre el cierre bancario anterior y el Mayor no bloquea el
-- cálculo ni el guardado; queda expuesta para ser explicada por la conciliación.

IF @fechaCierreBancoAnterior IS NOT NULL
BEGIN
    SET @inicioMovimientosBanco = CASE
        WHEN @usaCierrePeriodoActual = 1 THEN @diaSiguiente
        ELSE DATEADD(day, 1, @fechaCierreBancoAnterior)
    END;
END
ELSE
BEGIN
    -- Primera conciliación de la cuenta: conserva el saldo inicial implícito
    -- del maestro, pero no vuelve a usar el saldo vivo para periodos que ya
    -- tienen un cierre bancario anterior verificado.
    ;WITH TodosLosMovimientosTipados AS
    (
        SELECT CONVERT(decimal(18,2), m.monto) AS monto, tipo.operacion
        FROM dbo.MovimientoBanco m
        OUTER APPLY
        (
            SELECT TOP (1) t.operacion
            FROM dbo.TipoMovimientoBanco t
            WHERE t.codtipo = m.codtipo
        ) tipo
        WHERE m.codempresa = @codempresa
          AND m.codcuentabancaria = @cuenta
          AND ISNULL(m.anulado, 0) = 0
    )
    SELECT @netoBancoTotal = ISNULL(SUM
    (
        CASE operacion WHEN '+' THEN monto WHEN '-' THEN -monto ELSE 0 END
    ), 0)
    FROM TodosLosMovimientosTipados;

    SET @saldoBancoBase = ISNULL(@saldoBancoActual, 0) - ISNULL(@netoBancoTotal, 0);
    SET @inicioMovimientosBanco = CONVERT(datetime, '19000101', 112);
END;

;WITH MovimientosTipados AS
(
    SELECT m.fecha, CONVERT(decimal(18,2), m.monto) AS monto, tipo.operacion
    FROM dbo.MovimientoBanco m
    OUTER APPLY
    (
        SELECT TOP (1) t.operacion
        FROM dbo.TipoMovimientoBanco t
        WHERE t.codtipo = m.codtipo
    ) tipo
    WHERE m.codempresa = @codempresa
      AND m.codcuentabancaria = @cuenta
      AND ISNULL(m.anulado, 0) = 0
)
SELECT
    @netoBancoPeriodo = ISNULL(SUM
    (
        CASE operacion WHEN '+' THEN monto WHEN '-' THEN -monto ELSE 0 END
    ), 0),
    @movimientosSinOperacion = ISNULL(SUM
    (
        CASE WHEN operacion NOT IN ('+', '-') OR operacion IS NULL THEN 1 ELSE 0 END
    ), 0)
FROM MovimientosTipados
WHERE fecha >= @inicioMovimientosBanco
  AND fecha < @diaSiguiente;

SET @saldoMayorCierre = CASE
    WHEN @cantidadMapeos = 1 THEN CONVERT(decimal(18,2), ISNULL(dbo.FSaldoCuentaBetween
    (
        @codCuentaContable, @inicioFuncion, @finFuncion, @codempresa
    ), 0))
    ELSE 0
END;

SELECT
    @cantidadMovimientosContables = COUNT(*),
    @saldoMayorOperativo = CONVERT(decimal(18,2), ISNULL(SUM
    (
        CASE
            WHEN LEFT(@codCuentaContable, 1) IN ('1','3','5','7')
                THEN ISNULL(d.debe, 0) - ISNULL(d.haber, 0)
            ELSE ISNULL(d.haber, 0) - ISNULL(d.debe, 0)
        END
    ), 0))
FROM dbo.DetalleComprobante d
INNER JOIN dbo.Comprobante c
  ON c.codempresa = d.codempresa
 AND c.numerocomprobante = d.numerocomprobante
WHERE d.codempresa = @codempresa
  AND d.codcuenta = @codCuentaContable
  AND c.fecha >= @inicioFuncion
  AND c.fecha < @diaSiguiente;

SELECT
    @cuenta AS CuentaBancaria,
    ISNULL(@codCuentaContable, '') AS CuentaContable,
    CONVERT(date, @fechaCorte) AS FechaCorte,
    CONVERT(decimal(18,2), ISNULL(@saldoBancoBase, 0) + ISNULL(@netoBancoPeriodo, 0)) AS SaldoBancoCierre,
    ISNULL(@saldoMayorCierre, 0) AS SaldoMayorCierre,
    ISNULL(@saldoMayorOperativo, 0) AS SaldoMayorOperativo,
    ISNULL(@cantidadMapeos, 0) AS CantidadMapeosContables,
    ISNULL(@movimientosSinOperacion, 0) AS MovimientosSinOperacion,
    ISNULL(@cantidadMovimientosContables, 0) AS CantidadMovimientosContables;";

            // Example for a first reconciliation: master saldobanco is 1000, and non-voided
            // movements net +200 overall, with +300 dated up to the cut-off and -100 after it.
            // That gives a base of 800 and SaldoBancoCierre of 1100. A movement whose type lacks
            // '+' or '-', or has no type row at all through OUTER APPLY, adds nothing and is
            // counted in MovimientosSinOperacion.
            DBAccess.DBDatos datos = new DBDatos();
            // @cuenta is trimmed before matching and typed VarChar(20), and fechaCorte.Date drops
            // the time before the batch builds its bounds.
            System.Data.DataTable tabla = datos.DatosTablaParametrizada(sql, new SqlParameter[]
            {
                new SqlParameter("@cuenta", SqlDbType.VarChar, 20) { Value = cuenta.Trim() },
                new SqlParameter("@fechaCorte", SqlDbType.DateTime) { Value = fechaCorte.Date },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            });

            // The batch's final SELECT yields one row, so a null or empty table means no result
            // set came back from the call.
            if (tabla == null || tabla.Rows.Count == 0)
            {
                throw new InvalidOperationException("No se pudieron calcular los saldos de cierre de la conciliación.");
            }

            System.Data.DataRow r = tabla.Rows[0];
            // SaldoMayorCierre is FSaldoCuentaBetween from 1900 to the cut-off when there is
            // exactly one link, otherwise 0. SaldoMayorOperativo sums comprobante lines up to the
            // cut-off. Ledger codes starting 1, 3, 5 or 7 add debe minus haber; others add haber
            // minus debe. So debe 200 and haber 50 give 150 on '1105' and -150 on '2105'.
            SaldosCierreConciliacion resultado = new SaldosCierreConciliacion
            {
                CuentaBancaria = Convert.ToString(r["CuentaBancaria"]),
                CuentaContable = Convert.ToString(r["CuentaContable"]),
                FechaCorte = Convert.ToDateTime(r["FechaCorte"]),
                SaldoBancoCierre = Convert.ToDecimal(r["SaldoBancoCierre"]),
                SaldoMayorCierre = Convert.ToDecimal(r["SaldoMayorCierre"]),
                SaldoMayorOperativo = Convert.ToDecimal(r["SaldoMayorOperativo"]),
                CantidadMapeosContables = Convert.ToInt32(r["CantidadMapeosContables"]),
                MovimientosSinOperacion = Convert.ToInt32(r["MovimientosSinOperacion"]),
                CantidadMovimientosContables = Convert.ToInt32(r["CantidadMovimientosContables"])
            };

            // This check runs before the operation check, so an account with zero or several links
            // reports that first. With several links, SaldoMayorCierre was already 0 and MIN chose
            // the one code used for the operative sum.
            if (resultado.CantidadMapeosContables != 1)
            {
                throw new InvalidOperationException("La cuenta bancaria debe tener exactamente una cuenta contable asociada. Mapeos encontrados: " + resultado.CantidadMapeosContables.ToString() + ".");
            }

            // These movements added nothing to either bank sum, so their count is reported instead
            // of returning a closing balance that leaves them out.
            if (resultado.MovimientosSinOperacion > 0)
            {
                throw new InvalidOperationException("Existen " + resultado.MovimientosSinOperacion.ToString() + " movimientos bancarios cuyo tipo no tiene operación +/-. Corrija el catálogo antes de conciliar.");
            }

            return resultado;
        }

        /// <summary>
        /// Returns the opening balance for a reconciliation. When editing an existing one
        /// (codconciliacionActual &gt; 0), it reverses that reconciliation: saved saldoConciliado
        /// minus the net of its lines with conciliado = 1. For example, 1200 with conciliated +300
        /// and -100 gives 1000. Failing that, it uses saldoConciliado of the latest other
        /// reconciliation of this account before the cut-off day, then the master saldoconciliado,
        /// then 0.
        /// </summary>
        public decimal ObtenerSaldoBaseConciliacion(string cuenta, DateTime fechaCorte, int codconciliacionActual, int codempresa)
        {
            string sql;
            // The lines read here are those the line overload of AgregarConciliacion writes; only
            // '+' and '-' lines marked 1 count. The first branch finds the header by number and
            // company only. A header whose saldoConciliado is NULL leaves @base NULL, so the next
            // source is tried.
            sql = @"
DECLARE @base decimal(18,2);

IF @codconciliacionActual > 0
BEGIN
    SELECT @base = CONVERT(decimal(18,2), h.saldoConciliado) - ISNULL
    (
        (
            SELECT SUM
            (
                CASE
                    WHEN d.conciliado = 1 AND d.operacion = '+' THEN CONVERT(decimal(18,2), d.monto)
                    WHEN d.conciliado = 1 AND d.operacion = '-' THEN -CONVERT(decimal(18,2), d.monto)
                    ELSE 0
                END
            )
            FROM dbo.CuentaBancariaConciliacion d
            WHERE d.codempresa = h.codempresa
              AND d.codconciliacion = h.codconciliacion
        ), 0
    )
    FROM dbo.ConciliacionBancaria h
    WHERE h.codempresa = @codempresa
      AND h.codconciliacion = @codconciliacionActual;
END;

IF @base IS NULL
BEGIN
    SELECT TOP (1) @base = CONVERT(decimal(18,2), h.saldoConciliado)
    FROM dbo.ConciliacionBancaria h
    WHERE h.codempresa = @codempresa
      AND h.codctabco = @cuenta
      AND h.fecha < CONVERT(date, @fechaCorte)
      AND h.codconciliacion <> @codconciliacionActual
    ORDER BY h.fecha DESC, h.codconciliacion DESC;
END;

IF @base IS NULL
BEGIN
    SELECT @base = CONVERT(decimal(18,2), ISNULL(saldoconciliado, 0))
    FROM dbo.CuentaBancaria
    WHERE codempresa = @codempresa
      AND codcuenta = @cuenta;
END;

SELECT ISNULL(@base, 0) AS SaldoBase;";

            DBAccess.DBDatos datos = new DBDatos();
            // Unlike ObtenerSaldosCierreConciliacion, a null code is sent here as an empty string
            // rather than rejected.
            System.Data.DataTable tabla = datos.DatosTablaParametrizada(sql, new SqlParameter[]
            {
                new SqlParameter("@cuenta", SqlDbType.VarChar, 20) { Value = (cuenta ?? "").Trim() },
                new SqlParameter("@fechaCorte", SqlDbType.DateTime) { Value = fechaCorte.Date },
                new SqlParameter("@codconciliacionActual", SqlDbType.Int) { Value = codconciliacionActual },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            });

            if (tabla == null || tabla.Rows.Count == 0)
            {
                throw new InvalidOperationException("No se pudo determinar el saldo base de la conciliación.");
            }

            return Convert.ToDecimal(tabla.Rows[0]["SaldoBase"]);
        }

        /// <summary>
        /// Writes one reconciliation line. registro holds the bank movement number, which
        /// EliminarConciliacionDetalle joins to MovimientoBanco.codmovimiento. operacion and
        /// conciliado decide how ObtenerSaldoBaseConciliacion later nets the line. The date is sent
        /// as yyyyMMdd and monto with a dot decimal separator.
        /// </summary>
        public void AgregarConciliacion(int codconciliacion, string cuentabco, int registro, DateTime fecha, string tipo, string documento, string descripcion, string operacion, double monto, int conciliado, int guardado, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "INSERT INTO CuentaBancariaConciliacion(codconciliacion,cuentabco,registro,fecha,tipo,documento,descripcion,operacion,monto,conciliado,guardado,codempresa)VALUES(" +
                      "" + codconciliacion + ",'" + cuentabco.Replace("'", "''") + "'," + registro + ",'" + fecha.ToString("yyyyMMdd") + "','" + tipo.Replace("'", "''") + "','" + documento.Replace("'", "''") + "','" + descripcion.Replace("'", "''") + "'," + 
                      "'" + operacion.Replace("'", "''") + "'," + monto.ToString().Replace(",", ".") + "," + conciliado + "," + guardado + "," + codempresa + ")";

            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Hands deletion to the stored procedure spConciliacionEliminar, passing the number and
        /// the company as integer arguments.
        /// </summary>
        public void EliminarConciliacion(int codconciliacion, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;


            sqlStat = " exec spConciliacionEliminar " + codconciliacion + "," + codempresa;

            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Runs spcorreConciliacion and takes the first column of its first row as the number,
        /// through a double parse followed by an int parse of the text.
        /// </summary>
        public int ObtenerNumeroConciliacion(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string sSql;
            double final;
            sSql = "exec spcorreConciliacion " + codempresa + " ";
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR[0].ToString());
            return int.Parse(final.ToString());
        }

        /// <summary>
        /// Starts from the lines table and groups by reconciliation number and account. A header
        /// with no lines is therefore not listed, while lines without a header still appear with
        /// NULL fecha and balances through the LEFT JOIN.
        /// </summary>
        public DataTable ObtenerConciliaciones(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select d.codconciliacion, 'cuenta'=(select top 1 cuenta + ' - ' + (select nombre from Banco where codbanco=CuentaBancaria.codbanco) as cuenta from CuentaBancaria where CuentaBancaria.codcuenta=d.cuentabco and codempresa=" + codempresa + "), 'Banco'=(select top 1 (select nombre from Banco where codbanco=CuentaBancaria.codbanco) from CuentaBancaria where CuentaBancaria.codcuenta=d.cuentabco and codempresa=" + codempresa + "), c.fecha,c.saldoBancos,c.saldoMayor,d.cuentabco " +
                    " From CuentaBancariaConciliacion d left join ConciliacionBancaria c on c.codconciliacion=d.codconciliacion and c.codempresa=d.codempresa where d.codempresa=" + codempresa + " group by d.codconciliacion,d.cuentabco,c.fecha,c.saldoBancos,c.saldoMayor";
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Returns the lines of one reconciliation, renaming registro to codmovimiento and tipo to
        /// codtipo, with fecha as char(10) text in style 103 (dd/mm/yyyy).
        /// </summary>
        public DataTable ObtenerTodosConciliacion(int codconciliacion, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select registro as codmovimiento,CONVERT (char(10),fecha, 103) as fecha,tipo as codtipo,documento,descripcion,operacion,monto,conciliado " +
                   "from CuentaBancariaConciliacion where codempresa=" + codempresa + " and codconciliacion=" + codconciliacion;
            DataTable dt = Datos.DatosTabla(sSql);
            return dt;
        }

        /// <summary>
        /// Rewrites the row found by the current codcuenta and codempresa. The same fields feed
        /// both SET and WHERE, so this call cannot change an account's code or company. Only
        /// saldoconciliado is written, not saldobanco, and ciudad is the only field that tolerates
        /// null.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "update CuentaBancaria set " +
                      " codcuenta ='" + this.pcodcuenta.Replace("'", "''") + "', " +
                      "cuenta='" + this.pcuenta.Replace("'", "''") + "'," + 
                      "codbanco='" + this.pcodbanco.Replace("'", "''") + "', " +
                      "codempresa = " + this.pcodempresa + ", " +
                      "tipocuenta='" + this.ptipocuenta.Replace("'", "''") + "', " +
                      "sucursal ='" + this.psucursal.Replace("'", "''") + "', " +                     
                      "inactiva = " + this.pinactiva + "," +
                      "ciudad = '" + (pciudad ?? "").Replace("'", "''") + "'," +
                      "saldoconciliado=" + this.psaldoconciliado.ToString().Replace(",",".") + "" +
                      " where codcuenta='" + this.pcodcuenta.Replace("'", "''") + "' and codempresa=" + this.pcodempresa;
            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Sends all account fields, a ledger code, a cheque-book action with its range and count,
        /// and a cheque-book status to dbo.spGuardarCuentaBancariaMaestro in one exec. The
        /// procedure therefore decides what is written together. The three optional texts are
        /// coalesced to empty strings; the account's string fields, pciudad included, must be
        /// non-null.
        /// </summary>
        public void GuardarMaestroAtomico(string operacion, string codcuentaactivo1, int chequeraOp, string codchequera, int nroprimercheque, int nroultimocheque, int cantidadcheques, string chequeraStatus)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "exec dbo.spGuardarCuentaBancariaMaestro @operacion='" + operacion.Replace("'", "''") + "'" +
                      ",@codcuenta='" + this.pcodcuenta.Replace("'", "''") + "'" +
                      ",@cuenta='" + this.pcuenta.Replace("'", "''") + "'" +
                      ",@codbanco='" + this.pcodbanco.Replace("'", "''") + "'" +
                      ",@codempresa=" + this.pcodempresa +
                      ",@tipocuenta='" + this.ptipocuenta.Replace("'", "''") + "'" +
                      ",@sucursal='" + this.psucursal.Replace("'", "''") + "'" +
                      ",@saldoconciliado=" + this.psaldoconciliado.ToString().Replace(",", ".") +
                      ",@saldobanco=" + this.psaldobanco.ToString().Replace(",", ".") +
                      ",@inactiva=" + this.pinactiva +
                      ",@ciudad='" + this.pciudad.Replace("'", "''") + "'" +
                      ",@codcuentaactivo1='" + (codcuentaactivo1 ?? "").Replace("'", "''") + "'" +
                      ",@chequeraOp=" + chequeraOp + "" +
                      ",@codchequera='" + (codchequera ?? "").Replace("'", "''") + "'" +
                      ",@nroprimercheque=" + nroprimercheque + "" +
                      ",@nroultimocheque=" + nroultimocheque + "" +
                      ",@cantidadcheques=" + cantidadcheques + "" +
                      ",@chequeraStatus='" + (chequeraStatus ?? "").Replace("'", "''") + "'";

            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Deletes only the master row; the ledger link in CuentaBancariaCuenta is removed
        /// separately by EliminarCuenta.
        /// </summary>
        public void Eliminar(string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "Delete CuentaBancaria where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
            Datos.ActualizarTabla(sqlStat);
        }

        public void EliminarCuenta(string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "Delete CuentaBancariaCuenta where codcuentabancaria='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
            Datos.ActualizarTabla(sqlStat);
        }

        public void ActualizarSaldo(string accion, string operacion, double monto, string codcuenta, int codempresa)
             
        {
        }

        public void ActualizarSaldoConTransaccion(string accion, string operacion, double monto, string codcuenta, int codempresa)
              
        {
        }

        /// <summary>
        /// Adjusts saldoconciliado in place. ACTIVAR adds a '+' amount and subtracts a '-' amount,
        /// and DESACTIVAR does the reverse: a '+' line of 50 under DESACTIVAR lowers the balance by
        /// 50. Matching is exact and case-sensitive; any other accion or operacion builds no UPDATE
        /// statement.
        /// </summary>
        public void ActualizarSaldoConciliacion(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "";

            if (accion == "DESACTIVAR")
            {
                if (operacion == "+")
                {
                    sqlStat = "update CuentaBancaria set saldoconciliado=saldoconciliado-" + monto.ToString().Replace(",", ".") + " where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
                }
                if (operacion == "-")
                {
                    sqlStat = "update CuentaBancaria set saldoconciliado=saldoconciliado+" + monto.ToString().Replace(",", ".") + " where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
                }
            }
            if (accion == "ACTIVAR")
            {
                if (operacion == "+")
                {
                    sqlStat = "update CuentaBancaria set saldoconciliado=saldoconciliado+" + monto.ToString().Replace(",", ".") + " where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
                }
                if (operacion == "-")
                {
                    sqlStat = "update CuentaBancaria set saldoconciliado=saldoconciliado-" + monto.ToString().Replace(",", ".") + " where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa=" + codempresa;
                }
            }

            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Reads correConciliacion straight from the company's Empresa row instead of running
        /// spcorreConciliacion, which ObtenerNumeroConciliacion uses.
        /// </summary>
        public int ObtenerUltimaConciliacion(int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            int final;
            sSql = "select cd.correConciliacion from Empresa cd  where codempresa=" + codempresa + " ";
            DataRow DR = Datos.RegistroTabla(sSql);
            final = System.Convert.ToInt32(DR[0].ToString());
            return final;
        }

        /// <summary>
        /// Reconciliation-number overload of ExisteReg: true when the number already has lines in
        /// CuentaBancariaConciliacion, whether or not a header exists.
        /// </summary>
        public bool ExisteReg(int codconciliacion, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            double final;
            string sSql;
            sSql = "select isnull(count(*),0) as cantreg FROM CuentaBancariaConciliacion where codconciliacion=" + codconciliacion + " and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            final = double.Parse(DR["cantreg"].ToString());
            if (int.Parse(final.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Header overload. It inserts the header when no row has this number for the company and
        /// otherwise updates it. The update changes the account and the three balances but keeps
        /// the fecha first saved. Dates go as yyyyMMdd and doubles with a dot separator.
        /// </summary>
        public void AgregarConciliacion(int codconciliacion, string cuentabco, double saldoConciliado, DateTime fecha, int codempresa, double saldoBancos, double saldoMayor)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = " if(select count(*) from ConciliacionBancaria where codempresa=" + codempresa + " and codconciliacion=" + codconciliacion + ")=0 " +
                      " INSERT INTO conciliacionbancaria " +
                      "(codconciliacion,codctabco,saldoConciliado,fecha,codempresa,saldoBancos,saldoMayor)" +
                " VALUES (" + codconciliacion + ",'" + cuentabco.Replace("'", "''") + "'," +
                saldoConciliado.ToString().Replace(",", ".") + ",'" + fecha.ToString("yyyyMMdd") + "'," + codempresa + "," + saldoBancos.ToString().Replace(",", ".") + "," + saldoMayor.ToString().Replace(",", ".") + ") else update ConciliacionBancaria set codctabco='" + cuentabco.Replace("'", "''") + "',  saldoConciliado=" + saldoConciliado.ToString().Replace(",", ".") + ", saldoBancos=" + saldoBancos.ToString().Replace(",", ".") + ", saldoMayor=" + saldoMayor.ToString().Replace(",", ".") + "   where codempresa=" + codempresa + " and codconciliacion=" + codconciliacion;
            Datos.ActualizarTabla(sqlStat);
        }

        /// <summary>
        /// Reads saldoConciliado of a reconciliation of this account whose fecha falls anywhere in
        /// the given month and year, or returns "0" when there is none.
        /// </summary>
        public string ObtenerSdoConciliado(string cuenta, int mes, int año, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sSql;
            sSql = "select saldoConciliado from conciliacionbancaria where codctabco='" + (cuenta ?? "").Replace("'", "''") + "' and month(fecha)=" + mes + " and year(fecha)=" + año + " and codempresa=" + codempresa;
            DataRow DR = Datos.RegistroTabla(sSql);
            if (DR == null)
            {
                return "0";
            }
            else
            {
                return DR[0].ToString();
            }
        }

        /// <summary>
        /// Returns the number of a reconciliation of the company in the month, or -1 when there is
        /// none. The account is not considered, so a reconciliation of any account counts.
        /// </summary>
        public int ExisteReg2(int mes, int año, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            int final;
            string sSql;
            sSql = "declare @dsda int =  isnull((select top 1 codconciliacion from ConciliacionBancaria where month(fecha)=" + mes + " and year(fecha)=" + año + " and codempresa=" + codempresa + "),-1) " +
                  " select @dsda as cantreg";
            DataRow DR = Datos.RegistroTabla(sSql);
            final = int.Parse(DR["cantreg"].ToString());
            return final;
        }

        /// <summary>
        /// Account-specific counterpart of ExisteReg2. It returns a reconciliation number for this
        /// account in the month, or -1. It also returns -1 instead of throwing when no row comes
        /// back or the value is not an integer.
        /// </summary>
        public int ExistePeriodoConciliado(string codcuenta, int mes, int año, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string cuentaEscapada = (codcuenta ?? string.Empty).Replace("'", "''");
            string sSql;
            sSql = "select isnull((select top 1 codconciliacion from ConciliacionBancaria where codctabco='" + cuentaEscapada + "' and month(fecha)=" + mes + " and year(fecha)=" + año + " and codempresa=" + codempresa + "),-1) as cantreg";
            DataRow DR = Datos.RegistroTabla(sSql);
            if (DR == null)
            {
                return -1;
            }

            int final;
            if (!int.TryParse(DR["cantreg"].ToString(), out final))
            {
                return -1;
            }

            return final;
        }

        /// <summary>
        /// Undoes a reconciliation's effect on bank movements: each MovimientoBanco matched by a
        /// line's registro loses both conciliado flags and gets a fixed fechaconciliado. The update
        /// must run before the delete below, because its join needs the lines; in the other order,
        /// no movement would be reset.
        /// </summary>
        public void EliminarConciliacionDetalle(int codconciliacion, int codempresa)
        {
            DBAccess.DBDatos Datos = new DBDatos();
            string sqlStat;
            sqlStat = "update mb set mb.conciliado=0, mb.conciliado2=0, mb.fechaconciliado=convert(datetime,'01/01/1901') from MovimientoBanco mb inner join CuentaBancariaConciliacion cc on cc.registro=mb.codmovimiento and cc.codempresa=mb.codempresa " +
                      "where cc.codconciliacion=" + codconciliacion + " and cc.codempresa=" +
                          codempresa;
            Datos.ActualizarTabla(sqlStat);

            string sqlStat2;
            // Only the lines are deleted; the ConciliacionBancaria header row is left in place.
            sqlStat2 = "delete CuentaBancariaConciliacion where codconciliacion =" + codconciliacion + " and codempresa=" + codempresa;
            Datos.ActualizarTabla(sqlStat2);
        }
    }
}
