/*
 * Maps one row of the arqueo table onto an object and gathers the SQL statements and
 * stored-procedure calls that read and change arqueo rows and related tables such as ArqueoAux,
 * ArqueoAux2, ArqueoReportado, ArqueoPrestamo and Auxiliar. Every database method opens a new
 * DBDatos and builds its command as one concatenated string. Text values go through Texto so
 * embedded single quotes are doubled, dates are written as yyyyMMdd or yyyyMMdd HH:mm:ss.fff, and
 * most doubles are written with the invariant culture. The two-argument constructor loads an
 * existing row, Agregar inserts the object's own fields, and every other method takes all its
 * inputs as parameters without touching the fields.
 */
using System;
using System.Data;
using DBAccess;
using System.Globalization;

namespace Entidades
{
    public class Arqueo
    {
        /// <summary>
        /// Together with pcodempresa this identifies an arqueo row: the loading constructor and
        /// every UPDATE of the arqueo table in this class filter on both codarqueo and codempresa.
        /// </summary>
        private int pcodarqueo;

        public int codarqueo
        {
            get { return pcodarqueo; }
            set { pcodarqueo = value; }
        }
        /// <summary>
        /// Holds the arqueo date; the loading constructor sets it to the fixed 01/01/1901 value
        /// when the column is empty or when no row is found.
        /// </summary>
        private DateTime pfecha;

        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }
        private String pusuario;

        public String usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }
        private String pcodcaja;

        public String codcaja
        {
            get { return pcodcaja; }
            set { pcodcaja = value; }
        }
        private double pmontotarjeta;

        public double montotarjeta
        {
            get { return pmontotarjeta; }
            set { pmontotarjeta = value; }
        }
        private double pmontocheque;

        public double montocheque
        {
            get { return pmontocheque; }
            set { pmontocheque = value; }
        }
        private double pmontocaja;

        public double montocaja
        {
            get { return pmontocaja; }
            set { pmontocaja = value; }
        }
        private double pmontorecuento;

        public double montorecuento
        {
            get { return pmontorecuento; }
            set { pmontorecuento = value; }
        }
        private double pdiferencia;

        public double diferencia
        {
            get { return pdiferencia; }
            set { pdiferencia = value; }
        }
        /// <summary>
        /// Filled from the apertura column by the loading constructor. It is a separate field from
        /// pApertura further down, which that constructor does not set.
        /// </summary>
        private double papertura;

        public double apertura
        {
            get { return papertura; }
            set { papertura = value; }
        }
        private double ptotal;

        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        /// <summary>
        /// Loaded from the montotrans column, which ActualizarObservacionMontos writes from its
        /// montoTransferencia argument; the pmontoTransferencia field below is a different field
        /// that the constructor leaves unset.
        /// </summary>
        private double pmontotrans;

        public double montotrans
        {
            get { return pmontotrans; }
            set { pmontotrans = value; }
        }
        private double pbasefinal;

        public double basefinal
        {
            get { return pbasefinal; }
            set { pbasefinal = value; }
        }
        /// <summary>
        /// Agregar stores this and pfechafin with time down to milliseconds, unlike pfecha, which
        /// it stores as a date only.
        /// </summary>
        private DateTime pfechaini;

        public DateTime fechaini
        {
            get { return pfechaini; }
            set { pfechaini = value; }
        }

        private DateTime pfechafin;

        public DateTime fechafin
        {
            get { return pfechafin; }
            set { pfechafin = value; }
        }

        private int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        /// <summary>
        /// Text fields such as this one go through Texto when Agregar writes them, so a null value
        /// is stored as an empty string.
        /// </summary>
        private String pobservacion;

        public String observacion
        {
            get { return pobservacion; }
            set { pobservacion = value; }
        }
        private String pequipo;

        public String equipo
        {
            get { return pequipo; }
            set { pequipo = value; }
        }
        private String psucursal;

        public String sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }
        private String pvendedor;

        public String vendedor
        {
            get { return pvendedor; }
            set { pvendedor = value; }
        }
        private double pmontoTransferencia;

        public double montoTransferencia
        {
            get { return pmontoTransferencia; }
            set { pmontoTransferencia = value; }
        }
        /// <summary>
        /// Not set by the loading constructor, which fills pvalorDeposito from the valorDeposito
        /// column instead.
        /// </summary>
        private double pmontoDeposito;

        public double montoDeposito
        {
            get { return pmontoDeposito; }
            set { pmontoDeposito = value; }
        }
        private double pvalorDeposito;

        public double valorDeposito
        {
            get { return pvalorDeposito; }
            set { pvalorDeposito = value; }
        }
        private double pmontoegreso;

        public double montoegreso
        {
            get { return pmontoegreso; }
            set { pmontoegreso = value; }
        }
        private double pApertura;

        public double Apertura
        {
            get { return pApertura; }
            set { pApertura = value; }
        }
        private double pCierre;

        public double Cierre
        {
            get { return pCierre; }
            set { pCierre = value; }
        }
        private double pCasino;

        public double Casino
        {
            get { return pCasino; }
            set { pCasino = value; }
        }
        private double pOtrosIngresos;

        public double OtrosIngresos
        {
            get { return pOtrosIngresos; }
            set { pOtrosIngresos = value; }
        }
        private double pRetirosEfectivo;

        public double RetirosEfectivo
        {
            get { return pRetirosEfectivo; }
            set { pRetirosEfectivo = value; }
        }
        /// <summary>
        /// Loaded from the estado column; the queries below compare it with 'C' and with the empty
        /// string. When no row is found the constructor does not assign it, so it stays null.
        /// </summary>
        private String pestado;

        public String estado
        {
            get { return pestado; }
            set { pestado = value; }
        }
        /// <summary>
        /// Loaded with int.Parse; Agregar writes it through the same comma-to-dot replacement as
        /// the amounts, which leaves an integer unchanged.
        /// </summary>
        private int pturno;

        public int turno
        {
            get { return pturno; }
            set { pturno = value; }
        }
        private String psupervisor;

        public String supervisor
        {
            get { return psupervisor; }
            set { psupervisor = value; }
        }
        /// <summary>
        /// This and the next three flags are integers that the loading constructor does not set;
        /// AprobarArqueo writes the AprobadoG column and the montos updates write revisadoS, both
        /// directly in the table rather than through these fields.
        /// </summary>
        private int previsadoS;

        public int revisadoS
        {
            get { return previsadoS; }
            set { previsadoS = value; }
        }
        private int pEnviadoS;

        public int EnviadoS
        {
            get { return pEnviadoS; }
            set { pEnviadoS = value; }
        }
        private int pRecibidoG;

        public int RecibidoG
        {
            get { return pRecibidoG; }
            set { pRecibidoG = value; }
        }
        private int pAprobadoG;

        public int AprobadoG
        {
            get { return pAprobadoG; }
            set { pAprobadoG = value; }
        }

        /// <summary>
        /// Prepares a value for a single-quoted SQL literal: null becomes the empty string and each
        /// single quote is doubled, so a'b becomes a''b. Callers still add the surrounding quotes
        /// themselves.
        /// </summary>
        private static String Texto(String valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Leaves every field at its default: zero for numbers, null for strings and
        /// DateTime.MinValue for dates, so Agregar on a fresh object writes empty strings for the
        /// text columns.
        /// </summary>
        public Arqueo()
        {

        }
        //constructor 2
        public Arqueo(int codarqueo, int codempresa)
        {
            // Loads the arqueo identified by codarqueo and codempresa through one SELECT and
            // copies the columns into the fields. If RegistroTabla gives no row, the loaded fields
            // are reset to zero, empty string or 01/01/1901 instead, so codarqueo reads 0 when
            // nothing was found.
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("SELECT codarqueo,fecha,usuario,codcaja,montotarjeta,montocheque,montocaja,montorecuento,diferencia,fechaini,fechafin,codempresa,observacion,equipo,apertura,sucursal,vendedor,total,montoTransferencia,montoDeposito,montoegreso,Apertura,Cierre,OtrosIngresos,RetirosEfectivo,estado,turno,supervisor,revisadoS,EnviadoS,RecibidoG,AprobadoG,montotrans,valorDeposito,casino,BaseFinal  from arqueo where codarqueo=" + codarqueo + " and codempresa=" + codempresa);
            if (fila != null)
            {
                pcodarqueo = int.Parse(fila["codarqueo"].ToString());
                // A NULL column comes back as DBNull, whose string form is empty, so an empty text
                // here means a missing date; it is replaced by 01/01/1901 rather than being passed
                // to Convert.ToDateTime.
                if (fila["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    // Converting through the string form means the stored value is formatted and
                    // parsed again under the current culture.
                    pfecha = Convert.ToDateTime(fila["fecha"].ToString());
                }
                // estado is copied as text with no conversion, so any string, including the empty
                // one, is kept as it is.
                pestado = fila["estado"].ToString();
                pusuario = fila["usuario"].ToString();
                pcodcaja = fila["codcaja"].ToString();
                // Unlike the dates, the integer and double columns have no empty-string branch, so
                // they must hold values that int.Parse and double.Parse accept under the current
                // culture.
                pturno = int.Parse(fila["turno"].ToString());
                pmontotarjeta = double.Parse(fila["montotarjeta"].ToString());
                pmontocheque = double.Parse(fila["montocheque"].ToString());
                pmontocaja = double.Parse(fila["montocaja"].ToString());
                pmontorecuento = double.Parse(fila["montorecuento"].ToString());
                pdiferencia = double.Parse(fila["diferencia"].ToString());
                ptotal = double.Parse(fila["total"].ToString());
                pmontotrans = double.Parse(fila["montotrans"].ToString());
                pvalorDeposito = double.Parse(fila["valorDeposito"].ToString());
                pOtrosIngresos = double.Parse(fila["OtrosIngresos"].ToString());
                pRetirosEfectivo = double.Parse(fila["RetirosEfectivo"].ToString());
                pCasino = double.Parse(fila["casino"].ToString());
                pbasefinal = double.Parse(fila["BaseFinal"].ToString());
                if (fila["fechaini"].ToString() == "")
                {
                    pfechaini = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechaini = Convert.ToDateTime(fila["fechaini"].ToString());
                }
                if (fila["fechafin"].ToString() == "")
                {
                    pfechafin = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechafin = Convert.ToDateTime(fila["fechafin"].ToString());
                }

                papertura = double.Parse(fila["apertura"].ToString());
                pcodempresa = int.Parse(fila["codempresa"].ToString());
                pobservacion = fila["observacion"].ToString();
                pequipo = fila["equipo"].ToString();
                psucursal = fila["sucursal"].ToString();
                pvendedor = fila["vendedor"].ToString();
            }
            else
            {
                // Not-found branch: the same defaults as the empty-date case are used, and pestado
                // is not assigned, so it stays null.
                pcodarqueo = 0;
                pfecha = Convert.ToDateTime("01/01/1901");
                pusuario = "";
                pcodcaja = "";
                pturno = 0;
                pmontotarjeta = 0;
                pmontocheque = 0;
                pmontocaja = 0; pmontorecuento = 0; pdiferencia = 0; ptotal = 0; pmontotrans = 0; pvalorDeposito = 0; pOtrosIngresos = 0;
                pRetirosEfectivo = 0;
                pCasino = 0;
                pbasefinal = 0;
                pfechaini = Convert.ToDateTime("01/01/1901");
                pfechafin = Convert.ToDateTime("01/01/1901");
                pcodempresa = 0;
                papertura = 0;
                pobservacion = "";
                pequipo = "";
                psucursal = "";
                pvendedor = "";
            }
        }
        //Guarda los datos del objeto en una fila de la tabla en la BD
        public void Agregar()
        {
            // Builds one INSERT from the object's fields. Only 17 columns are written, so fields
            // such as papertura, ptotal or pestado are not stored. codarqueo is inserted exactly
            // as it stands on the object; nothing here generates it.
            DBDatos baseDatos = new DBDatos();
            String sql;
            // Doubles are formatted with the current culture and then commas are swapped for dots,
            // so 1234,5 under a comma-decimal culture becomes 1234.5. pfecha is written as
            // yyyyMMdd and pfechaini and pfechafin as yyyyMMdd HH:mm:ss.fff.
            sql = "insert into Arqueo(codarqueo,fecha,sucursal,usuario,codcaja,montotarjeta,montocheque,turno,montocaja,montorecuento,diferencia,fechaini,fechafin,codempresa,observacion,vendedor,equipo) " +
                  "values (" + pcodarqueo + ",'" + pfecha.ToString("yyyyMMdd") + "','" + Texto(psucursal) + "','" + Texto(pusuario) + "','" + Texto(pcodcaja) + "'," + pmontotarjeta.ToString().Replace(",", ".") + "," + pmontocheque.ToString().Replace(",", ".") + "," + pturno.ToString().Replace(",", ".") + "," + pmontocaja.ToString().Replace(",", ".") + "," + pmontorecuento.ToString().Replace(",", ".") + "," + pdiferencia.ToString().Replace(",", ".") + ",'" + pfechaini.ToString("yyyyMMdd HH:mm:ss.fff") + "','" + pfechafin.ToString("yyyyMMdd HH:mm:ss.fff") + "' ," + pcodempresa + ",'" + Texto(pobservacion) + "','" + Texto(pvendedor) + "','" + Texto(pequipo) + "')";

            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Overwrites estado, observacion, the payment amounts, total, revisadoS, Casino,
        /// ventaNegativa, BaseFinal and fechafin of one arqueo row in a single UPDATE. Parameter
        /// names do not always match columns: montoDeposito goes to valordeposito,
        /// montoTransferencia to montotrans and corregido to revisadoS.
        /// </summary>
        public void ActualizarObservacionMontos(String estado, String supervisor,
            String parobservacion, double parmontotarjeta, double parmontocheque, double montoTransferencia, double montoDeposito, double montocaja, double RetirosEfectivo, double otrosingresos, double total, DateTime parfechafin, int parcodarqueo, int corregido, int parcodempresa, double casino, double ventaNegativa, double BaseFinal)
        {

            // Escaped inline in the same way Texto does: null becomes empty and single quotes are
            // doubled.
            String estado1 = (estado ?? "").Replace("'", "''");
            String parobservacion1 = (parobservacion ?? "").Replace("'", "''");

            DBDatos baseDatos = new DBDatos();
            String sql;
            // The invariant culture keeps a dot as the decimal separator whatever the machine
            // culture, so 1500.75 is sent as 1500.75. fechafin keeps its time down to
            // milliseconds.
            sql = "update arqueo set estado ='" + estado1 + "', observacion='" + parobservacion1 + "', " +
                  " montocheque=" + parmontocheque.ToString(CultureInfo.InvariantCulture) + ", " +
                  " valordeposito=" + montoDeposito.ToString(CultureInfo.InvariantCulture) + ", " +
                  " montotrans =" + montoTransferencia.ToString(CultureInfo.InvariantCulture) + ", " +
                  " montotarjeta=" + parmontotarjeta.ToString(CultureInfo.InvariantCulture) + ", " +
                  " montocaja=" + montocaja.ToString(CultureInfo.InvariantCulture) + ", " +
                  " total=" + total.ToString(CultureInfo.InvariantCulture) + ", " +
                  " RetirosEfectivo=" + RetirosEfectivo.ToString(CultureInfo.InvariantCulture) + ", " +
                  " otrosingresos=" + otrosingresos.ToString(CultureInfo.InvariantCulture) + ", " +
                  " revisadoS=" + corregido.ToString(CultureInfo.InvariantCulture) + ", " +
                  " Casino=" + casino.ToString(CultureInfo.InvariantCulture) + ", " +
                  " ventaNegativa=" + ventaNegativa.ToString(CultureInfo.InvariantCulture) + ", " +
                  " BaseFinal=" + BaseFinal.ToString(CultureInfo.InvariantCulture) + ", " +
                  " fechafin='" + parfechafin.ToString("yyyyMMdd HH:mm:ss.fff") + "'  where codarqueo=" + parcodarqueo + " and codempresa=" + parcodempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Same UPDATE as ActualizarObservacionMontos except that observacion is left untouched, so
        /// a correction changes estado and the amounts while keeping the stored note.
        /// </summary>
        public void ActualizarObservacionMontos_Correccion(String estado,
            double parmontotarjeta, double parmontocheque, double montoTransferencia, double montoDeposito, double montocaja, double RetirosEfectivo, double otrosingresos, double total, DateTime parfechafin, int parcodarqueo, int corregido, int parcodempresa, double casino, double ventaNegativa, double BaseFinal)
        {

            String estado1 = (estado ?? "").Replace("'", "''");


            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueo set estado ='" + estado1 + "', " +
                  " montocheque=" + parmontocheque.ToString(CultureInfo.InvariantCulture) + ", " +
                  " valordeposito=" + montoDeposito.ToString(CultureInfo.InvariantCulture) + ", " +
                  " montotrans =" + montoTransferencia.ToString(CultureInfo.InvariantCulture) + ", " +
                  " montotarjeta=" + parmontotarjeta.ToString(CultureInfo.InvariantCulture) + ", " +
                  " montocaja=" + montocaja.ToString(CultureInfo.InvariantCulture) + ", " +
                  " total=" + total.ToString(CultureInfo.InvariantCulture) + ", " +
                  " RetirosEfectivo=" + RetirosEfectivo.ToString(CultureInfo.InvariantCulture) + ", " +
                  " otrosingresos=" + otrosingresos.ToString(CultureInfo.InvariantCulture) + ", " +
                  " revisadoS=" + corregido.ToString(CultureInfo.InvariantCulture) + ", " +
                  " Casino=" + casino.ToString(CultureInfo.InvariantCulture) + ", " +
                  " ventaNegativa=" + ventaNegativa.ToString(CultureInfo.InvariantCulture) + ", " +
                  " BaseFinal=" + BaseFinal.ToString(CultureInfo.InvariantCulture) + ", " +
                  " fechafin='" + parfechafin.ToString("yyyyMMdd HH:mm:ss.fff") + "'  where codarqueo=" + parcodarqueo + " and codempresa=" + parcodempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Writes the sucursalP column of one arqueo row; that column is not among those the
        /// loading constructor reads.
        /// </summary>
        public void ActualizaSucursalPrestamo(String sucursalP, int parcodarqueo, int parcodempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueo set sucursalP='" + Texto(sucursalP) + "' where codarqueo=" + parcodarqueo + " and codempresa=" + parcodempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Targets the arqueoPrestamo table, not arqueo, and sets saldo to zero on every row there
        /// with this codarqueo and codempresa, which may be more than one row.
        /// </summary>
        public void ActualizaSucursalPrestamo_Devuelto(int parcodarqueo, int parcodempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueoPrestamo set saldo=" + 0 + " where codarqueo=" + parcodarqueo + " and codempresa=" + parcodempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Sets the integer valija column of one arqueo row; Venta_Deposito only considers rows
        /// whose valija is 0.
        /// </summary>
        public void ActualizaValija(int valija, int parcodarqueo, int parcodempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueo set valija=" + valija + " where codarqueo=" + parcodarqueo + " and codempresa=" + parcodempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Passes amount, codarqueo and codempresa to spActualizaTransferenciaArqueo in that order
        /// through RegistroTabla; any row it returns is discarded.
        /// </summary>
        public void ActualizaTransferencia(double montoTransferencia, int parcodarqueo, int parcodempresa)
        {
            DBDatos baseDatos = new DBDatos();
            // The amount goes into the exec text through the invariant culture, so the procedure
            // always receives a dot as the decimal separator.
            baseDatos.RegistroTabla("exec spActualizaTransferenciaArqueo " + montoTransferencia.ToString(CultureInfo.InvariantCulture) + ", " + parcodarqueo + ", " + parcodempresa);
        }
        /// <summary>
        /// Updates observacion, vendedor, sucursal and Apertura of one arqueo row; the efectivo
        /// argument is the value that lands in the Apertura column.
        /// </summary>
        public void ActualizarObservacion(String parobservacion,
            int parcodarqueo, double efectivo, int parcodempresa, string vendedor, int turno, string sucursal)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            // efectivo is formatted with the current culture and then commas are swapped for dots,
            // unlike the invariant formatting used in ActualizarObservacionMontos.
            sql = "update arqueo set observacion='" + Texto(parobservacion) + "', vendedor='" + Texto(vendedor) + "',Apertura=" + efectivo.ToString().Replace(",", ".") + ",sucursal='" + Texto(sucursal) + "' where codarqueo = " + parcodarqueo + " and codempresa=" + parcodempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Asks spcorreArqueo for a number for this company and returns column 0 of the row it
        /// gives back; the procedure must return a row whose first value parses as an Int32.
        /// </summary>
        public Int32 ObtenerNumero(int codempresa)
        {
            DBDatos BaseDatos = new DBDatos();
            DataRow fila;
            fila = BaseDatos.RegistroTabla("exec spcorreArqueo " + codempresa + " ");
            return Int32.Parse(fila[0].ToString());
        }
        /// <summary>
        /// Runs dbo.spCalcularArqueo for one arqueo; the returned row is discarded, so the method's
        /// only effect is what the procedure does in the database.
        /// </summary>
        public void CalcularArqueo(int codarqueo, int codempresa)
        {
            DBDatos BaseDatos = new DBDatos();
            DataRow fila;
            fila = BaseDatos.RegistroTabla("exec dbo.spCalcularArqueo " + codarqueo + ", " + codempresa + " ");
        }
        /// <summary>
        /// Reads the database server's clock with getdate() rather than the local machine's. The
        /// value goes through its default string form and back, so it is parsed in the current
        /// culture and fractions of a second are lost.
        /// </summary>
        public DateTime FechaServidor()
        {
            DBDatos BaseDatos = new DBDatos();
            DataRow fila;
            fila = BaseDatos.RegistroTabla("Select getdate()");
            return Convert.ToDateTime(fila[0].ToString());
        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable SaldoBaseAnterior(string sucursal, DateTime fecha, int codempresa)
        {

            // Looks up saldoBase in ArqueoAux for the highest codarqueo that the sucursal has on
            // that date. If there is no arqueo that day, the inner MAX is NULL, the equality
            // matches nothing, and the returned table is empty rather than holding a zero.
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " select saldoBase from ArqueoAux where codempresa=" + codempresa +
                  " and codarqueo= (select max(codarqueo) from Arqueo where sucursal='" + Texto(sucursal) + "' and fecha='" + fecha.ToString("yyyyMMdd") + "' and codempresa=" + codempresa + ")";
            return baseDatos.DatosTabla(sql);

        }
        /// <summary>
        /// Returns up to 250 rows for the company, newest fechafin first, with a constant extra
        /// column named boton that always holds '...'.
        /// </summary>
        public DataTable Obtener100ultimos(int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "SELECT top 250 codarqueo,codcaja,usuario,fechaini,fechafin,'...' as boton FROM arqueo where  codempresa=" + codempresa + " order by fechafin desc";
            return baseDatos.DatosTabla(sql);

        }
        /// <summary>
        /// Returns one row with two unnamed columns: the number of arqueos with estado 'C' for this
        /// sucursal and date, and the sucursal's multiturnos value, or 0 when the Sucursal row is
        /// missing or that value is NULL.
        /// </summary>
        public DataTable ArqueosDiarios(string sucursal, DateTime fecha, int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            // Escaped once here because the value is pasted into two places in the query.
            sucursal = Texto(sucursal);
            sql = "select COUNT(*),isnull((select multiturnos from Sucursal where codempresa=" + codempresa + " and codsucursal='" + sucursal + "'),0)  from arqueo where codempresa=" + codempresa + " and Sucursal='" + sucursal + "' and fecha='" + fecha.ToString("yyyyMMdd") + "'  and estado='C'";
            return baseDatos.DatosTabla(sql);

        }
        /// <summary>
        /// Returns at most one row for the user and date: codarqueo plus two 0/1 flags. Cerrado is
        /// 1 only for estado 'C'; Abierto is 1 for estado '' or 'C' and 0 for anything else, so a
        /// 'C' row has both flags set. An empty table means the user has no arqueo that day.
        /// </summary>
        public DataTable EstadoArqueo(DateTime fecha, string usuario, int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "select top 1 codarqueo,case when estado='C' then 1 else 0 end as Cerrado, case when estado='' then 1  when estado='C' then 1 else 0 end as Abierto from Arqueo where codempresa=" + codempresa + " and fecha='" + fecha.ToString("yyyyMMdd") + "' and usuario='" + Texto(usuario) + "'";
            return baseDatos.DatosTabla(sql);

        }

        /// <summary>
        /// Passes the filters to spArqueoConsulta by position: codempresa, supervisor, the four
        /// review flags, the two dates as yyyyMMdd and then the sucursal. The order here must match
        /// the procedure's parameter order.
        /// </summary>
        public DataTable RecorrerArqueos(DateTime fecha, DateTime fecha1, string supervisor, int revisadoS, int enviadoS,
            int resividoG, int aprovadoG, int codempresa, string sucursal)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " exec spArqueoConsulta " + codempresa + ",'" + Texto(supervisor) + "'," + revisadoS + "," + enviadoS +
                   "," + resividoG + "," + aprovadoG + ",'" + fecha.ToString("yyyyMMdd") + "','" + fecha1.ToString("yyyyMMdd") + "','" + Texto(sucursal) + "'";

            return baseDatos.DatosTabla(sql);
        }
        /// <summary>
        /// saldos is sent second, before the dates, whereas the other consulta procedures receive
        /// the dates directly after codempresa.
        /// </summary>
        public DataTable CuentasPendientes(DateTime fecha1, DateTime fecha2, int codempresa, string sucursal, string sucursal2, int saldos)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " exec spArqueoConsulta_Ctas " + codempresa + "," + saldos + ",'" + fecha1.ToString("yyyyMMdd") + "','" + fecha2.ToString("yyyyMMdd") + "','" + Texto(sucursal) + "','" + Texto(sucursal2) + "'";

            return baseDatos.DatosTabla(sql);
        }
        /// <summary>
        /// Provisiones and Diferencias share one argument shape, codempresa, start date, end date
        /// and sucursal, and differ only in the procedure they call.
        /// </summary>
        public DataTable Provisiones(DateTime fecha1, DateTime fecha2, int codempresa, string sucursal)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " exec spArqueoConsulta_Provisiones " + codempresa + ",'" + fecha1.ToString("yyyyMMdd") + "','" + fecha2.ToString("yyyyMMdd") + "','" + Texto(sucursal) + "'";
            return baseDatos.DatosTabla(sql);
        }
        public DataTable Diferencias(DateTime fecha1, DateTime fecha2, int codempresa, string sucursal)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " exec spArqueoConsulta_Diferencias " + codempresa + ",'" + fecha1.ToString("yyyyMMdd") + "','" + fecha2.ToString("yyyyMMdd") + "','" + Texto(sucursal) + "'";
            return baseDatos.DatosTabla(sql);
        }
        /// <summary>
        /// Returns a one-cell table with the next codrevision for the company: the current maximum
        /// plus one, so 41 gives 42, and a company with no rows yet gets ISNULL(NULL,0)+1 = 1.
        /// AgregarReportado takes codrevision as a parameter and inserts it as given.
        /// </summary>
        public DataTable UltimoArqueoReportado(int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "SELECT ISNULL((MAX(codrevision)),0)+1 FROM dbo.ArqueoReportado where codempresa=" + codempresa;
            return baseDatos.DatosTabla(sql);

        }

        /// <summary>
        /// Same MAX-plus-one pattern on codtransaccion of arqueoprestamo, so an empty table gives
        /// 1; AgregarPrestamo inserts codtransaccion exactly as passed.
        /// </summary>
        public DataTable UltimoArqueoPrestamo(int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " SELECT ISNULL((MAX(codtransaccion)),0)+1 FROM arqueoprestamo where codempresa=" + codempresa;
            return baseDatos.DatosTabla(sql);
        }
        /// <summary>
        /// Inserts one ArqueoReportado row. The date is stored as a date only, and monto and the
        /// four other amounts use invariant formatting. The column is spelled supervidor in the
        /// table as well as in the parameter.
        /// </summary>
        public void AgregarReportado(int codrevision, int codarqueo, int codempresa, DateTime fecha, string codsucursal, Double monto, string supervidor,
            int corregido, Double provisionIVA, Double provisionArriendo, Double provisionPrestamo, Double depositoBase)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "insert into ArqueoReportado(codrevision,codarqueo,codempresa,fecha,codsucursal,monto,supervidor,corregido,provisionIVA,provisionArriendo,provisionPrestamo,depositoBase) " +
                  " values (" + codrevision + "," + codarqueo + "," + codempresa + ",'" + fecha.ToString("yyyyMMdd") + "','" + Texto(codsucursal) + "'," + monto.ToString(CultureInfo.InvariantCulture) + ",'" + Texto(supervidor) + "'," + corregido + "," + provisionIVA.ToString(CultureInfo.InvariantCulture) + "," + provisionArriendo.ToString(CultureInfo.InvariantCulture) + "," + provisionPrestamo.ToString(CultureInfo.InvariantCulture) + "," + depositoBase.ToString(CultureInfo.InvariantCulture) + ")";

            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Writes the Estado integer into the AprobadoG column of one arqueo row.
        /// </summary>
        public void AprobarArqueo(string supervisor, int Estado, int codarqueo, int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueo set AprobadoG =" + Estado + " where codarqueo=" + codarqueo + " and codempresa=" + codempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Writes the Estado integer into the OtrosIngresos column of one arqueo row, replacing
        /// whatever amount that column held.
        /// </summary>
        public void Arqueo_AnularporRobo(int Estado, int codarqueo, int codempresa)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueo set OtrosIngresos =" + Estado + " where codarqueo=" + codarqueo + " and codempresa=" + codempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Sets depositado and supervisor together on one arqueo row.
        /// </summary>
        public void ActualizarDepositoBase(string supervisor, int depositado, int codarqueo, int codempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update arqueo set depositado =" + depositado + ",supervisor='" + Texto(supervisor) + "' where codarqueo=" + codarqueo + " and codempresa=" + codempresa;
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Runs spCrearMovimientoCaja_por_Prestamo with transaction, company, origin sucursal and
        /// destination sucursal. As in the other void procedure calls in this class, the row from
        /// RegistroTabla is not used, so the work is done entirely in the database.
        /// </summary>
        public void MovimientoCaja_Prestamo(int transaccion, int codempresa, string sucursalOrigen, string sucursalDestino)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_por_Prestamo " + transaccion + ", " + codempresa + ",'" +
                                           Texto(sucursalOrigen) + "','" + Texto(sucursalDestino) + "'");
        }
        /// <summary>
        /// Here codempresa comes first and the arqueo second, the reverse of AgregarPrestamoCacino;
        /// tipo1 is passed as quoted text.
        /// </summary>
        public void MovimientoCaja_RestarDeducibles(int codempresa, int arqueo, string tipo1)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_RestarDeducibles " + codempresa + ", " +
                                           arqueo + ",'" + Texto(tipo1) + "'");
        }
        /// <summary>
        /// Passes a codrevision and codempresa to the procedure, not a codarqueo.
        /// </summary>
        public void AgregarSobresAdministracion(int codrevision, int codempresa)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_RecepcionAdm " + codrevision + "," + codempresa);
        }

        /// <summary>
        /// Both amounts are sent with the invariant culture so the exec text keeps dot decimals;
        /// for example, 250.5 and -30 stay 250.5 and -30.
        /// </summary>
        public void AgregarPrestamoCacino(int arqueo, int codempresa, Double prestamo, Double casino_negativo)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_Deposito_Prestamo " + arqueo + "," + codempresa + "," + prestamo.ToString(CultureInfo.InvariantCulture) + "," + casino_negativo.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sends arqueo and company followed by account, reference, amount, type and codmov, in
        /// that order, to add one deposit detail.
        /// </summary>
        public void AgregarReferenciaDeposito(int arqueo, int codempresa, string cuenta, string referencia, Double valor, string tipo, int codmov)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_DetalleDeposito " + arqueo + "," + codempresa + ",'" + Texto(cuenta) + "','" + Texto(referencia) + "'," + valor.ToString(CultureInfo.InvariantCulture) + ",'" + Texto(tipo) + "'," + codmov);
        }

        /// <summary>
        /// Unlike the void procedure calls, this one returns the procedure's result set to the
        /// caller as a DataTable.
        /// </summary>
        public DataTable BorrarMovimientos(int movimiento, int codempresa, string origen, int nroorigen)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "exec spCrearMovimientoCaja_EliminarMov " + movimiento + "," + codempresa + ",'" + Texto(origen) + "'," + nroorigen;
            return baseDatos.DatosTabla(sql);
        }

        /// <summary>
        /// The two ActualizarSaldoCaja overloads run the same procedure with the same arguments.
        /// This one, with caja first, returns the result set, while the (int, string) overload
        /// further down discards it.
        /// </summary>
        public DataTable ActualizarSaldoCaja(string caja, int codempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "exec spCrearMovimientoCaja_AjustaSaldoCaja " + codempresa + ",'" + Texto(caja) + "'";
            return baseDatos.DatosTabla(sql);
        }
        /// <summary>
        /// Sends transaction, company and origin sucursal only; the _Administracion variant below
        /// adds an amount as a fourth argument.
        /// </summary>
        public void MovimientoCaja_Deposito_A_Base(int transaccion, int codempresa, string sucursalOrigen)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_Deposito_a_Base " + transaccion + ", " + codempresa + ",'" +
                Texto(sucursalOrigen) + "'");
        }
        /// <summary>
        /// Same shape as MovimientoCaja_Deposito_A_Base plus valor, written with the invariant
        /// culture, and it calls the procedure for deposits coming from an administration sale.
        /// </summary>
        public void MovimientoCaja_Deposito_A_Base_Administracion(int transaccion, int codempresa, string sucursalOrigen, double valor)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_Deposito_a_Base_desdeVentaAdmin " + transaccion + ", " + codempresa + ",'" +
                Texto(sucursalOrigen) + "'," + valor.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Same four arguments as the method above, but it calls the procedure that moves a sale
        /// deposit to administration.
        /// </summary>
        public void MovimientoCaja_DepositoVEnta_A_Administracion(int transaccion, int codempresa, string sucursalOrigen, double valor)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_DepositoVenta_a_Administracion " + transaccion + ", " + codempresa + ",'" +
                Texto(sucursalOrigen) + "'," + valor.ToString(CultureInfo.InvariantCulture));

        }
        /// <summary>
        /// Runs spCrearMovimientoCaja_RestaVentaNegaticaAutomatica with sucursal, company and date,
        /// in that order, and returns its result. CalcularBaseMultiTurno3 below differs only in
        /// calling the procedure whose name ends in 3.
        /// </summary>
        public DataTable CalcularBaseMultiTurno(DateTime fecha, int codempresa, string sucursal)
        {
            DBDatos BaseDatos = new DBDatos();
            string query = "exec spCrearMovimientoCaja_RestaVentaNegaticaAutomatica '" + Texto(sucursal) + "'," + codempresa + " ,'" + fecha.ToString("yyyyMMdd") + "'";
            return BaseDatos.DatosTabla(query);
        }
        public DataTable CalcularBaseMultiTurno3(DateTime fecha, int codempresa, string sucursal)
        {
            DBDatos BaseDatos = new DBDatos();
            string query = "exec spCrearMovimientoCaja_RestaVentaNegaticaAutomatica3 '" + Texto(sucursal) + "'," + codempresa + " ,'" + fecha.ToString("yyyyMMdd") + "'";
            return BaseDatos.DatosTabla(query);
        }
        /// <summary>
        /// Returns a single row with three named columns for arqueos with estado 'C' of that
        /// sucursal and date. For example, closed rows with ventaNegativa -10, 0 and 5 give
        /// CierresNegativos 1, CantidadCierres 3 and VentaNegativa -5; with no closed rows, SUM is
        /// NULL and ISNULL turns all three into 0.
        /// </summary>
        public DataTable Respuestas(DateTime fecha, int codempresa, string sucursal)
        {
            DBDatos BaseDatos = new DBDatos();
            // The filter values are declared once as T-SQL variables. @sucursal is varchar(5), so
            // a longer sucursal value is cut to its first five characters when it is assigned.
            string query = "declare  @sucursal varchar(5)='" + Texto(sucursal) + "',@codempresa int=" + codempresa + " ,@fechaArqueo datetime='" + fecha.ToString("yyyyMMdd") + "' " +
                            " Select isnull((select COUNT(*) from Arqueo where codempresa=@codempresa and fecha=@fechaArqueo and sucursal=@sucursal and estado='C' and ventaNegativa<0),0) as CierresNegativos," +
                            "isnull((select COUNT(*) from Arqueo where codempresa=@codempresa and fecha=@fechaArqueo and sucursal=@sucursal and estado='C'),0) as CantidadCierres, " +
                            "isnull((select sum(ventaNegativa) from Arqueo where codempresa=@codempresa and fecha=@fechaArqueo and sucursal=@sucursal and estado='C'),0) as VentaNegativa ";

            return BaseDatos.DatosTabla(query);
        }

        /// <summary>
        /// Inserts one ArqueoAux2 detail row. tipo and tipo2 are the keys that BorrarDetallesAux,
        /// ModificarDeducible and the ObtenerDeducible queries later filter on.
        /// </summary>
        public void AgregarDeducible(int codarqueo, int codempresa, string codigo, string tipo, string sucursal, Double valor, Double recarga, Double saldoAnterior, Double total, string tipo2)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "insert into ArqueoAux2(codarqueo,codigo,tipo,sucursal,valor,recarga,saldoAnterior,total,codempresa,tipo2) " +
                  " values (" + codarqueo + ",'" + Texto(codigo) + "','" + Texto(tipo) + "','" + Texto(sucursal) + "'," + valor.ToString(CultureInfo.InvariantCulture) + "," + recarga.ToString(CultureInfo.InvariantCulture) + "," + saldoAnterior.ToString(CultureInfo.InvariantCulture) + "," + total.ToString(CultureInfo.InvariantCulture) + "," + codempresa + ",'" + Texto(tipo2) + "')";
            baseDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Only rows whose tipo is the fixed value 'sp' are touched; codigo and tipo2 pick the
        /// entry whose saldoAnterior is replaced.
        /// </summary>
        public void ModificarDeducible(int codarqueo, int codempresa, string codigo, string tipo2_inicio_o_final, Double saldo)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "update ArqueoAux2 set saldoAnterior=" + saldo.ToString(CultureInfo.InvariantCulture) + " where codempresa=" + codempresa + " and codarqueo=" + codarqueo + " and tipo='sp' and codigo='" + Texto(codigo) + "' and tipo2='" + Texto(tipo2_inicio_o_final) + "'";
            baseDatos.ActualizarTabla(sql);
        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable ObtenerDeducibleOLD(string tipoA, string tipo, int codarqueo, int codempresa)
        {
            // Lists the ArqueoAux2 rows of one arqueo and tipo, adding Nombre from the first
            // Auxiliar row with the same codigo, company and tipo1 equal to tipoA, or '' when none
            // matches.
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = " select codarqueo,codigo,isnull((SELECT top 1 Nombre FROM Auxiliar where tipo1='" + Texto(tipoA) + "' and codempresa=arqueoaux2.codempresa and codigo=ArqueoAux2.codigo),'') as Nombre, " +
                  " tipo,valor,recarga,saldoAnterior,total,codempresa,fechainc,sucursal " +
                  " From ArqueoAux2 where codempresa= " + codempresa + " and codarqueo =" + codarqueo + " and tipo='" + Texto(tipo) + "'";
            return baseDatos.DatosTabla(sql);
        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable ObtenerDeducible(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            // Starts from Auxiliar instead of ArqueoAux2, so every codigo with tipo1 equal to
            // tipoA appears even when the arqueo has no detail for it. Each of the four amounts is
            // the first matching ArqueoAux2 value, or 0.
            DBDatos baseDatos = new DBDatos();
            String sql;
            // The parameters are escaped once up front because each one is pasted into the query
            // several times.
            tipoA = Texto(tipoA);
            tipo = Texto(tipo);
            sucursal = Texto(sucursal);
            tipo1 = Texto(tipo1);

            // With a positive codarqueo, the values come from that arqueo. Otherwise they come
            // from the highest codarqueo the sucursal has with estado 'c'; when there is none,
            // ISNULL turns it into 0 and the lookups search for arqueo 0.
            if (codarqueo > 0)
            {
                sql = "SELECT distinct Codigo,Nombre, isnull((SELECT top 1 valor          " +
                      " FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as valor, " +
                      " isnull((SELECT top 1 recarga        FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as recarga, " +
                      " isnull((SELECT top 1 saldoAnterior  FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as saldoanterior, " +
                      " isnull((SELECT top 1 total          FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as Total  " +
                      " FROM Auxiliar where tipo1='" + tipoA + "' and codempresa=" + codempresa;
            }
            else
            {
                // The subquery that finds the latest closed arqueo is repeated inside each of the
                // four column lookups.
                sql = " SELECT distinct Codigo,Nombre, isnull((SELECT top 1 valor          " +
                       " FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as valor, " +
                       " isnull((SELECT top 1 recarga        FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as recarga, " +
                       " isnull((SELECT top 1 saldoAnterior  FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as saldoanterior, " +
                       " isnull((SELECT top 1 total          FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as Total  " +
                       " FROM Auxiliar where tipo1='" + tipoA + "' and codempresa=" + codempresa;
            }
            return baseDatos.DatosTabla(sql);
        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable ObtenerPlataformas(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            // Same two branches as ObtenerDeducible, plus a filter that drops every codigo listed
            // in AuxiliarPermisos for this tipoA, tipo2 'sp' and aux equal to the sucursal. If
            // AuxiliarPermisos holds codigo X for this sucursal, X does not appear in the result.
            DBDatos baseDatos = new DBDatos();
            String sql;
            tipoA = Texto(tipoA);
            tipo = Texto(tipo);
            sucursal = Texto(sucursal);
            tipo1 = Texto(tipo1);

            if (codarqueo > 0)
            {
                sql = "SELECT distinct Codigo,Nombre, isnull((SELECT top 1 valor          " +
                      " FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as valor, " +
                      " isnull((SELECT top 1 recarga        FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as recarga, " +
                      " isnull((SELECT top 1 saldoAnterior  FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as saldoanterior, " +
                      " isnull((SELECT top 1 total          FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as Total  " +
                      " FROM Auxiliar where tipo1='" + tipoA + "' and codempresa=" + codempresa + " and auxiliar.codigo not in (select codigo from AuxiliarPermisos where tipo1='" + tipoA + "' and tipo2='sp' and codempresa=auxiliar.codempresa and aux='" + sucursal + "')";
            }
            else
            {
                sql = " SELECT distinct Codigo,Nombre, isnull((SELECT top 1 valor          " +
                      " FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as valor, " +
                       " isnull((SELECT top 1 recarga        FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as recarga, " +
                       " isnull((SELECT top 1 saldoAnterior  FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as saldoanterior, " +
                       " isnull((SELECT top 1 total          FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=isnull((select MAX(CODARQUEO) from Arqueo where codempresa=" + codempresa + " AND sucursal='" + sucursal + "' AND estado='c'),0) and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as Total  " +
                       " FROM Auxiliar where tipo1='" + tipoA + "' and codempresa=" + codempresa + " and auxiliar.codigo not in (select codigo from AuxiliarPermisos where tipo1='" + tipoA + "' and tipo2='sp' and codempresa=auxiliar.codempresa and aux='" + sucursal + "')";
            }
            return baseDatos.DatosTabla(sql);
        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable ObtenerPlataformasCorrijeAdmin(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            // Always reads the given codarqueo, with no fallback to the latest closed arqueo and
            // no AuxiliarPermisos filter, so every Auxiliar codigo with tipo1 equal to tipoA is
            // listed.
            DBDatos baseDatos = new DBDatos();
            String sql;
            tipoA = Texto(tipoA);
            tipo = Texto(tipo);
            tipo1 = Texto(tipo1);

            sql = "SELECT distinct Codigo,Nombre, isnull((SELECT top 1 valor          " +
                      " FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as valor, " +
                      " isnull((SELECT top 1 recarga        FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as recarga, " +
                      " isnull((SELECT top 1 saldoAnterior  FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as saldoanterior, " +
                      " isnull((SELECT top 1 total          FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as Total  " +
                      " FROM Auxiliar where tipo1='" + tipoA + "' and codempresa=" + codempresa;
            return baseDatos.DatosTabla(sql);
        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable ObtenerDeducible_Inicial(string tipoA, string tipo, int codarqueo, int codempresa, string sucursal, string tipo1)
        {
            // Reads the given codarqueo directly, as ObtenerPlataformasCorrijeAdmin does, but
            // keeps the AuxiliarPermisos exclusion for the sucursal. A codarqueo of 0 or less is
            // used as it is and is not redirected to the latest closed arqueo.
            DBDatos baseDatos = new DBDatos();
            String sql;
            tipoA = Texto(tipoA);
            tipo = Texto(tipo);
            sucursal = Texto(sucursal);
            tipo1 = Texto(tipo1);

            sql = "SELECT distinct Codigo,Nombre, isnull((SELECT top 1 valor          " +
                  " FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as valor, " +
                  " isnull((SELECT top 1 recarga        FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as recarga, " +
                  " isnull((SELECT top 1 saldoAnterior  FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as saldoanterior, " +
                  " isnull((SELECT top 1 total          FROM ArqueoAux2 where ArqueoAux2.codempresa=" + codempresa + " and ArqueoAux2.codarqueo=" + codarqueo + " and ArqueoAux2.codigo=Auxiliar.codigo and tipo='" + tipo + "' and tipo2='" + tipo1 + "'),0) as Total  " +
                  " FROM Auxiliar where tipo1='" + tipoA + "' and codempresa=" + codempresa + "  and auxiliar.codigo not in (select codigo from AuxiliarPermisos where tipo1='" + tipoA + "' and tipo2='sp' and codempresa=auxiliar.codempresa and aux='" + sucursal + "') ";
            return baseDatos.DatosTabla(sql);

        }
        //devulve la tabla con los datos pedidos segun la condicion en la cadena sql
        public DataTable ObtenerDeducibleN(string sucursal, string tipoA, int codempresa)
        {
            // Takes valor for each Auxiliar codigo with tipo1 equal to tipoA from the scalar
            // function dbo.fn_ObtenerUltimoValorArqueoAux2_Scalar, called with company, sucursal
            // and codigo. recarga, saldoanterior and Total are fixed at 0, so the columns line up
            // with ObtenerDeducible.
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "SELECT Codigo,Nombre, (SELECT dbo.fn_ObtenerUltimoValorArqueoAux2_Scalar(" + codempresa + ", '" + Texto(sucursal) + "',Auxiliar.codigo)) as valor, 0 as recarga, 0 as saldoanterior, 0 as Total  FROM Auxiliar where tipo1='" + Texto(tipoA) + "' and codempresa=" + codempresa;
            return baseDatos.DatosTabla(sql);

        }
        /// <summary>
        /// Inserts one ArqueoPrestamo row: efectivo is an int, valor and saldo use invariant
        /// formatting, and fecha is stored as a date only. ActualizaSucursalPrestamo_Devuelto later
        /// sets saldo to 0 on such rows by codarqueo.
        /// </summary>
        public void AgregarPrestamo(int codtransaccion, string codsucursalOrigen, string codsucursalDestino, int codempresa, int codarqueo, int efectivo, Double valor, Double saldo, string supervisor, DateTime fecha)
        {

            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "insert into ArqueoPrestamo (codtransaccion,codsucursalOrigen,codsucursalDestino,codempresa,codarqueo,efectivo,valor,saldo,supervisor,fecha) " +
                  "values (" + codtransaccion + ",'" + Texto(codsucursalOrigen) + "','" + Texto(codsucursalDestino) + "'," + codempresa + "," + codarqueo + "," + efectivo + "," + valor.ToString(CultureInfo.InvariantCulture) + "," + saldo.ToString(CultureInfo.InvariantCulture) + ",'" + Texto(supervisor) + "','" + fecha.ToString("yyyyMMdd") + "')";

            baseDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes the ArqueoAux2 details of one arqueo for a given tipo and tipo2 pair, the same
        /// keys AgregarDeducible writes; DELETE without FROM is accepted by T-SQL.
        /// </summary>
        public void BorrarDetallesAux(string tipo, string tipo2, int codarqueo, int codempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;
            sql = "delete ArqueoAux2 where codarqueo=" + codarqueo + " and tipo='" + Texto(tipo) + "' and tipo2='" + Texto(tipo2) + "' and codempresa=" + codempresa;
            baseDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes nothing itself: it sends spCrearMovimientoCaja_EliminarDepositos_del_Arqueo to
        /// ActualizarTabla, with codempresa before codarqueo.
        /// </summary>
        public void BorrarDetallesAux3(int codarqueo, int codempresa)
        {
            DBDatos baseDatos = new DBDatos();
            String sql;

            sql = "exec spCrearMovimientoCaja_EliminarDepositos_del_Arqueo " + codempresa + ", " + codarqueo;
            baseDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Runs the _Reversar counterpart of the procedure used by MovimientoCaja_RestarDeducibles,
        /// with codempresa and then codarqueo but without the tipo1 argument.
        /// </summary>
        public void EliminaMovimientosCajaDeducibles(int codempresa, int codarqueo)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_RestarDeducibles_Reversar " + codempresa + ", " + codarqueo);
        }
        /// <summary>
        /// Same procedure and arguments as ActualizarSaldoCaja(string, int), but the row that comes
        /// back is discarded.
        /// </summary>
        public void ActualizarSaldoCaja(int codempresa, string caja)
        {
            DBDatos baseDatos = new DBDatos();
            DataRow fila;
            fila = baseDatos.RegistroTabla("exec spCrearMovimientoCaja_AjustaSaldoCaja " + codempresa + ",'" + Texto(caja) + "'");
        }
        /// <summary>
        /// Returns at most one row: the highest codarqueo of the sucursal with estado '' and valija
        /// 0, together with its fecha and total. ActualizaValija changes valija and so decides
        /// whether a row still qualifies here.
        /// </summary>
        public DataTable Venta_Deposito(string sucursal, int codempresa)
        {
            DBDatos BaseDatos = new DBDatos();
            string query = "select top 1 codarqueo,fecha,total from Arqueo where codempresa=" + codempresa + " and sucursal='" + Texto(sucursal) + "'  and estado='' and valija=0 order by codarqueo desc";
            return BaseDatos.DatosTabla(query);
        }
    }
}
