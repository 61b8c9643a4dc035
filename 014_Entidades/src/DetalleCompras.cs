/*
 * Maps three detail tables (cheque deposit lines, card deposit lines and formula ingredient lines)
 * to objects and moves their data to and from the database as SQL text sent through DBDatos. Each
 * class follows one pattern: a constructor taking the composite key (registro, parent code,
 * codempresa) loads a row or falls back to defaults, properties expose the fields, and Agregar,
 * Modificar and Eliminar write back with concatenated statements. Read helpers return DataTables
 * or counts. Every method creates its own DBDatos, so no connection state is shared between calls.
 * Callers must set properties before Agregar or Modificar, since those read the fields as they
 * stand.
 */
using DBAccess;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Entidades
{
    /// <summary>
    /// One line of a cheque deposit, identified by registro within coddepositocheq and codempresa.
    /// These three values locate the row in the loading constructor, in ExisteReg and in the WHERE
    /// of Modificar.
    /// </summary>
    public class DetalleDepositocheq
    {

        private int pregistro;
        private int pcoddepositocheq;
        private string ptipodoc;
        private string pnrodocumento;
        private string pnrotarjeta;
        private int pmovimiento;
        private string pcodcaja;
        private string pcodcuenta;
        /// <summary>
        /// Amount held as double. Every write turns it into SQL text through ToString and then
        /// swaps a comma for a dot.
        /// </summary>
        private double pmonto;
        private int pcodempresa;
        private string plote;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public int coddepositocheq
        {
            get { return pcoddepositocheq; }
            set { pcoddepositocheq = value; }
        }
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        public string nrodocumento
        {
            get { return pnrodocumento; }
            set { pnrodocumento = value; }
        }
        public string nrotarjeta
        {
            get { return pnrotarjeta; }
            set { pnrotarjeta = value; }
        }

        public string codcaja
        {
            get { return pcodcaja; }
            set { pcodcaja = value; }
        }
        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }
        public double monto
        {
            get { return pmonto; }
            set { pmonto = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public int movimiento
        {
            get { return pmovimiento; }
            set { pmovimiento = value; }
        }
        public String lote
        {
            get { return plote; }
            set { plote = value; }
        }


        public DetalleDepositocheq()
        {
        }
        /// <summary>
        /// Loads one line by its key. When RegistroTabla gives back null, every field resets to
        /// zero or an empty string while codempresa keeps the argument, so a miss shows as registro
        /// and coddepositocheq both being 0. Numeric columns go through ToString and then Parse, so
        /// a NULL in a numeric column becomes an empty string and Parse throws FormatException.
        /// </summary>
        public DetalleDepositocheq(int registro, int coddepositocheq, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow miRow = Database.RegistroTabla("SELECT  registro,coddepositocheq,tipodoc,nrodocumento,nrotarjeta,codcaja,codcuenta,monto,codempresa,movimiento,lote FROM detalleDepositocheq where registro=" + registro.ToString() + "  and coddepositocheq=" + coddepositocheq.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (miRow != null)
            {
                pcoddepositocheq = int.Parse(miRow["coddepositocheq"].ToString());
                pregistro = int.Parse(miRow["registro"].ToString());
                ptipodoc = miRow["tipodoc"].ToString();
                pnrodocumento = miRow["nrodocumento"].ToString();
                pnrotarjeta = miRow["nrotarjeta"].ToString();
                pcodcaja = miRow["codcaja"].ToString();
                pcodcuenta = miRow["codcuenta"].ToString();
                // double.Parse uses the current culture, which matches the text that the row
                // value's own ToString produced under that same culture.
                pmonto = double.Parse(miRow["monto"].ToString());
                pmovimiento = int.Parse(miRow["movimiento"].ToString());
                // codempresa is copied from the argument rather than the row, because the WHERE
                // clause already forces the two to be equal.
                pcodempresa = codempresa;
                plote = miRow["lote"].ToString();
            }
            else
            {
                pcoddepositocheq = 0;
                pregistro = 0;
                ptipodoc = "";
                pnrodocumento = "";
                pnrotarjeta = "";
                pcodcaja = "";
                pcodcuenta = "";
                pmonto = 0;
                pmovimiento = 0;
                pcodempresa = codempresa;
                plote = "";
            }
        }


        /// <summary>
        /// Counts the lines of one deposit. An aggregate query returns one row even when nothing
        /// matches, so an empty deposit yields 0 rather than no row.
        /// </summary>
        public int CantReg(int coddepositocheq, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow dtRegistro = Database.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleDepositocheq where coddepositocheq=" + coddepositocheq.ToString() + " and codempresa=" + codempresa.ToString() + "");
            int pcantreg = int.Parse(dtRegistro["cantreg"].ToString());
            return pcantreg;
        }
        /// <summary>
        /// Returns every line of a deposit with the same columns the constructor reads, sorted by
        /// registro so the lines come back in key order.
        /// </summary>
        public DataTable ObtenerTodos(int coddepositocheq, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataTable dataTable = Database.DatosTabla("SELECT registro,coddepositocheq,tipodoc,nrodocumento,nrotarjeta,codcaja,codcuenta,monto,codempresa,movimiento,lote  from detalleDepositocheq d where coddepositocheq= " + coddepositocheq.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dataTable;
        }
        //registros de Depositos Bancarios
        public DataTable ObtenerMovimientosBco(int nroorigen,int codempresa)
        {
            DBDatos bd=new DBDatos();
            // Filters by origen 'DCH' and nroorigen, so only bank movements whose origin points at
            // deposit number nroorigen come back. Only the codmovimiento column is selected.
            DataTable  miDataTable = bd.DatosTabla("select codmovimiento from MovimientoBanco where codempresa=" + codempresa.ToString() + " and origen='DCH' and nroorigen=" + nroorigen.ToString() +" ");
            return miDataTable;
        }

        //registros de Depositos en Caja
        public DataTable ObtenerMovimientosCja(int nroorigen, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Uses the same filter as ObtenerMovimientosBco but reads MovimientoCaja. Calling both
            // gives the bank and the cash movements tied to one deposit.
            DataTable miDataTable = bd.DatosTabla("select codmovimiento from MovimientoCaja  where codempresa=" + codempresa.ToString() + " and origen='DCH' and nroorigen=" + nroorigen.ToString() + " ");
            return miDataTable;
        }
        /// <summary>
        /// Runs CantReg's count with registro added to the filter and reduces it to count &gt; 0.
        /// For example, a count of 1 gives true and a count of 0 gives false.
        /// </summary>
        public bool ExisteReg(int registro, int coddepositocheq, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow dtRegistro = Database.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleDepositocheq where registro=" + registro.ToString() + " and coddepositocheq='" + coddepositocheq.ToString() + "' and codempresa=" + codempresa.ToString() + "");
            int pcantreg = int.Parse(dtRegistro["cantreg"].ToString());
            if (pcantreg > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Inserts the current field values as a new line. Every string field is read through
        /// Replace, so tipodoc, nrodocumento, nrotarjeta, codcaja, codcuenta and lote must all be
        /// set first. After the parameterless constructor they are null, and Replace then throws
        /// NullReferenceException. No duplicate-key check is made here.
        /// </summary>
        public void Agregar()
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            // Single quotes inside text are doubled so they stay within the literal: a'b is
            // written as 'a''b'. monto's ToString follows the current culture, so a comma decimal
            // is swapped for a dot; for example, 1500,75 becomes 1500.75.
            sql3 = "insert into detalleDepositocheq(coddepositocheq,registro,tipodoc,nrodocumento,nrotarjeta,movimiento,codcaja,codcuenta,monto,codempresa,lote) " +
                "values(" + pcoddepositocheq.ToString() + "," + pregistro.ToString() + ",'" + ptipodoc.Replace("'", "''") + "','" + pnrodocumento.Replace("'", "''") + "','" + pnrotarjeta.Replace("'", "''") +
                "'," + pmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodcuenta.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ",'" + plote.Replace("'", "''") + "')";
            Database.ActualizarTabla(sql3);

        }


        /// <summary>
        /// Updates the row whose key equals the current registro, coddepositocheq and codempresa,
        /// and writes those same values back in SET. The key therefore cannot be changed through
        /// this method. If registro is changed to 5 before the call, the line with registro 5 is
        /// updated, not the one that was loaded.
        /// </summary>
        public void Modificar()
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            sql3 = "update detalleDepositocheq set coddepositocheq=" + pcoddepositocheq.ToString() + ",registro=" + pregistro.ToString() + ",nrodocumento='" +
             pnrodocumento.Replace("'", "''") + "',nrotarjeta='" + pnrotarjeta.Replace("'", "''") + "',movimiento= " + pmovimiento.ToString() + ",codcaja='" + pcodcaja.Replace("'", "''") +
             "',codcuenta='" + pcodcuenta.Replace("'", "''") + "',monto=" + pmonto.ToString().Replace(",", ".") + ",codempresa=" + pcodempresa.ToString() + ",lote='" + plote.Replace("'", "''") +
             "'  where registro=" + pregistro.ToString() + " and coddepositocheq=" + pcoddepositocheq.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            Database.ActualizarTabla(sql3);
        }
        /// <summary>
        /// Passes the company, deposit, line, new amount and montoAnterior to
        /// spCorrijeDepositoUnico, with both amounts formatted with a dot decimal.
        /// corregirMov_SI_NO is sent as the integer given. Fields other than these four values are
        /// not sent, so the procedure alone decides what changes.
        /// </summary>
        public void ModificarValor(decimal montoAnterior,int corregirMov_SI_NO)
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            sql3 = " exec spCorrijeDepositoUnico "+pcodempresa.ToString()+","+ pcoddepositocheq.ToString() + "," + pregistro.ToString() + "," + pmonto.ToString().Replace(",", ".") +","+montoAnterior.ToString().Replace(",", ".") + "," + corregirMov_SI_NO.ToString();
            Database.ActualizarTabla(sql3);
        }

        /// <summary>
        /// Removes all lines of one deposit in a single statement. No method here deletes a single
        /// registro.
        /// </summary>
        public void Eliminar(int coddepositocheq, int codempresa)
        {
            DBDatos Database = new DBDatos();
            string sql3 = "Delete detalleDepositocheq where coddepositocheq=" + coddepositocheq.ToString() + " and codempresa=" + codempresa.ToString() + "";
            Database.ActualizarTabla(sql3);
        }
    }

    /// <summary>
    /// A card deposit line. It mirrors DetalleDepositocheq field for field, with coddepositotarj as
    /// the parent key, and has no movement lookups or amount-correction call.
    /// </summary>
    public class DetalleDepositoTarj
    {

        private int pregistro;
        private int pcoddepositotarj;
        private string ptipodoc;
        private string pnrodocumento;
        private string pnrotarjeta;
        private int pmovimiento;
        private string pcodcaja;
        private string pcodcuenta;
        /// <summary>
        /// The same amount rule as the cheque line applies: double in memory, dot-formatted text on
        /// every write.
        /// </summary>
        private double pmonto;
        private int pcodempresa;
        private string plote;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public int coddepositotarj
        {
            get { return pcoddepositotarj; }
            set { pcoddepositotarj = value; }
        }
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        public string nrodocumento
        {
            get { return pnrodocumento; }
            set { pnrodocumento = value; }
        }
        public string nrotarjeta
        {
            get { return pnrotarjeta; }
            set { pnrotarjeta = value; }
        }

        public string codcaja
        {
            get { return pcodcaja; }
            set { pcodcaja = value; }
        }
        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }
        public double monto
        {
            get { return pmonto; }
            set { pmonto = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public int movimiento
        {
            get { return pmovimiento; }
            set { pmovimiento = value; }
        }
        public String lote
        {
            get { return plote; }
            set { plote = value; }
        }

        public DetalleDepositoTarj()
        {
        }
        /// <summary>
        /// Follows the same load rule as the cheque line. A miss zeroes or empties every field
        /// except codempresa, which keeps the argument, and a NULL numeric column makes Parse
        /// throw.
        /// </summary>
        public DetalleDepositoTarj(int registro, int coddepositotarj, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow miRow = Database.RegistroTabla("SELECT  registro,coddepositotarj,tipodoc,nrodocumento,nrotarjeta,codcaja,codcuenta,monto,codempresa,movimiento,lote,codbanco FROM detalleDepositoTarj where registro=" + registro.ToString() + "  and coddepositotarj=" + coddepositotarj.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (miRow != null)
            {
                pcoddepositotarj = int.Parse(miRow["coddepositotarj"].ToString());
                pregistro = int.Parse(miRow["registro"].ToString());
                ptipodoc = miRow["tipodoc"].ToString();
                pnrodocumento = miRow["nrodocumento"].ToString();
                pnrotarjeta = miRow["nrotarjeta"].ToString();
                pcodcaja = miRow["codcaja"].ToString();
                pcodcuenta = miRow["codcuenta"].ToString();
                pmonto = double.Parse(miRow["monto"].ToString());
                pmovimiento = int.Parse(miRow["movimiento"].ToString());
                pcodempresa = codempresa;
                plote = miRow["lote"].ToString();
            }
            else
            {
                pcoddepositotarj = 0;
                pregistro = 0;
                ptipodoc = "";
                pnrodocumento = "";
                pnrotarjeta = "";
                pcodcaja = "";
                pcodcuenta = "";
                pmonto = 0;
                pmovimiento = 0;
                pcodempresa = codempresa;
                plote = "";
            }
        }

        /// <summary>
        /// The aggregate count always returns one row, so a deposit without card lines gives 0.
        /// </summary>
        public int CantReg(int coddepositotarj, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow dtRegistro = Database.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleDepositoTarj where coddepositotarj=" + coddepositotarj.ToString() + " and codempresa=" + codempresa.ToString() + "");
            int pcantreg = int.Parse(dtRegistro["cantreg"].ToString());
            return pcantreg;
        }
        /// <summary>
        /// All card lines of a deposit, sorted by registro.
        /// </summary>
        public DataTable ObtenerTodos(int coddepositotarj, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataTable dataTable = Database.DatosTabla("SELECT registro,coddepositotarj,tipodoc,nrodocumento,nrotarjeta,codcaja,codcuenta,monto,codempresa,movimiento,lote  from detalleDepositoTarj d where coddepositotarj= " + coddepositotarj.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dataTable;
        }

        /// <summary>
        /// Returns true when the key count is above zero; for example, a count of 2 gives true and
        /// a count of 0 gives false.
        /// </summary>
        public bool ExisteReg(int registro, int coddepositotarj, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow dtRegistro = Database.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleDepositoTarj where registro=" + registro.ToString() + " and coddepositotarj='" + coddepositotarj.ToString() + "' and codempresa=" + codempresa.ToString() + "");
            int pcantreg = int.Parse(dtRegistro["cantreg"].ToString());
            if (pcantreg > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Same requirement as the cheque insert: each string field must be non-null, or Replace
        /// throws. Quotes are doubled and monto is dot-formatted.
        /// </summary>
        public void Agregar()
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            sql3 = "insert into detalleDepositoTarj(coddepositotarj,registro,tipodoc,nrodocumento,nrotarjeta,movimiento,codcaja,codcuenta,monto,codempresa,lote) " +
                "values(" + pcoddepositotarj.ToString() + "," + pregistro.ToString() + ",'" + ptipodoc.Replace("'", "''") + "','" + pnrodocumento.Replace("'", "''") + "','" + pnrotarjeta.Replace("'", "''") +
                "'," + pmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodcuenta.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ",'" + plote.Replace("'", "''") + "')";
            Database.ActualizarTabla(sql3);
        }


        /// <summary>
        /// Locates the row by the current key fields and rewrites those same values in SET, so the
        /// line matched is the one named by the present values, not the one originally loaded.
        /// </summary>
        public void Modificar()
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            sql3 = "update detalleDepositoTarj set coddepositotarj=" + pcoddepositotarj.ToString() + ",registro=" + pregistro.ToString() + ",nrodocumento='" +
             pnrodocumento.Replace("'", "''").ToString() + "',nrotarjeta='" + pnrotarjeta.Replace("'", "''") + "',movimiento= " + pmovimiento.ToString() + ",codcaja='" + pcodcaja.Replace("'", "''") +
             "',codcuenta='" + pcodcuenta.Replace("'", "''") + "',monto=" + pmonto.ToString().Replace(",", ".") + ",codempresa=" + pcodempresa.ToString() + ",lote='" + plote.Replace("'", "''") +
             "'  where registro=" + pregistro.ToString() + " and coddepositotarj=" + pcoddepositotarj.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            Database.ActualizarTabla(sql3);
        }

        /// <summary>
        /// Deletes every card line of the deposit at once.
        /// </summary>
        public void Eliminar(int coddepositotarj, int codempresa)
        {
            DBDatos Database = new DBDatos();
            string sql3 = "Delete detalleDepositoTarj where coddepositotarj=" + coddepositotarj.ToString() + " and codempresa=" + codempresa.ToString() + "";
            Database.ActualizarTabla(sql3);
        }
    }




    /// <summary>
    /// One ingredient line of a formula: an article with quantity, cost and total, plus a measure
    /// unit and a warehouse, keyed by registro, codFormula and codempresa. Unlike the deposit
    /// classes, writes treat null strings as empty through ??, and the constructor zeroes
    /// codempresa on a miss.
    /// </summary>
    public class DetalleFormula
    {
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        /// <summary>
        /// Stored exactly as assigned. Nothing here computes it from cantidad and costo, so callers
        /// keep it consistent before Agregar or Modificar.
        /// </summary>
        private double ptotal;
        private int pregistro;
        private int pcodFormula;
        private string pcodmedida;
        private string pcodalmacen;
        private int pcodempresa;

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        public double cantidad
        {
            get { return pcantidad; }
            set { pcantidad = value; }
        }
        public double costo
        {
            get { return pcosto; }
            set { pcosto = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        public int codFormula
        {
            get { return pcodFormula; }
            set { pcodFormula = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public DetalleFormula()
        {
        }
        /// <summary>
        /// On a hit, registro, codFormula and codempresa come from the arguments and the other
        /// fields come from the row. On a miss every field, including codempresa, becomes zero or
        /// an empty string. A NULL cantidad, costo or total makes double.Parse throw
        /// FormatException.
        /// </summary>
        public DetalleFormula(int registro, int codFormula, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow miRow = Database.RegistroTabla(
                @"SELECT codarticulo,cantidad,costo,total,registro,codFormula,codempresa,codalmacen,codmedida FROM DetalleFormula where registro=" + registro.ToString() + "  and codFormula=" + codFormula.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (miRow != null)
            {
                pcodarticulo = miRow["codarticulo"].ToString();
                pcantidad = double.Parse(miRow["cantidad"].ToString());
                pcosto = double.Parse(miRow["costo"].ToString());
                ptotal = double.Parse(miRow["total"].ToString());
                pregistro = registro;
                pcodempresa = codempresa;
                pcodFormula = codFormula;
                pcodmedida = miRow["codmedida"].ToString();
                pcodalmacen = miRow["codalmacen"].ToString();
            }
            else
            {
                pcodarticulo = "";
                pcantidad = 0;
                pcosto = 0;
                ptotal = 0;
                pregistro = 0;
                pcodempresa = 0;
                pcodFormula = 0;
                pcodmedida = "";
                pcodalmacen = "";
            }
        }


        /// <summary>
        /// Counts the ingredient lines of one formula. The single aggregate row gives 0 when the
        /// formula has no lines.
        /// </summary>
        public int CantReg(int codFormula, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow dtRegistro = Database.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleFormula where codFormula=" + codFormula.ToString() + " and codempresa=" + codempresa.ToString() + "");
            int pcantreg = int.Parse(dtRegistro["cantreg"].ToString());
            return pcantreg;
        }
        /// <summary>
        /// Selects lines by the aux column, not by codFormula, and returns display columns named
        /// Artículo, Cantidad and Costo. A null codigo is treated as an empty string. An article
        /// that is absent from articulo for this company leaves Artículo null, because the subquery
        /// returns no value.
        /// </summary>
        public DataTable ObtenerReceta(string codigo, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataTable dataTable = Database.DatosTabla(@"select (select nombre from articulo where articulo.codarticulo=detalleformula.codarticulo and articulo.codempresa=" + codempresa.ToString() + ") as Artículo,Cantidad,Costo  FROM detalleformula WHERE codempresa=" + codempresa.ToString() + " and detalleformula.aux='" + (codigo ?? "").Replace("'", "''") + "' ");
            return dataTable;
        }
        public DataTable ObtenerTodos(int codFormula, int codempresa)
        {
            DBDatos Database = new DBDatos();
            // nombrearticulo uses top 1, so the subquery yields at most one name per line even if
            // several articulo rows match.
            DataTable dataTable = Database.DatosTabla(@"SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleFormula.codarticulo and p.codempresa=detalleFormula.codempresa),codalmacen,codmedida,cantidad,costo,total,registro FROM detalleFormula where  codFormula= " + codFormula.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dataTable;
        }
        /// <summary>
        /// Finds the ingredients of a finished article. formula is joined on codformula and
        /// filtered by its own codarticulo, and both sides are restricted to codempresa. Each line
        /// then carries its stockactual from stalma in the given warehouse. Null codarticulo or
        /// almacen is treated as empty text.
        /// </summary>
        public DataTable ObtenerFormula(string codarticulo, int codempresa,string almacen)
        {
            DBDatos Database = new DBDatos();
            // isnull turns a missing stalma row into 0; for example, an ingredient never stocked
            // in almacen shows Stock 0. StockFaltante is a constant 0 column in every row.
            DataTable dataTable = Database.DatosTabla(@"SELECT dt.codarticulo as codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=dt.codarticulo and p.codempresa=dt.codempresa),dt.codalmacen as codalmacen,dt.codmedida as codmedida,dt.cantidad as cantidad, dt.costo,dt.total as total,dt.registro as registro," +
                " isnull((select top 1 stockactual  from stalma         where codempresa=dt.codempresa and codarticulo=dt.codarticulo and codalmacen='"+ (almacen ?? "").Replace("'", "''") + "'),0) as Stock,0 as StockFaltante " +
                " FROM DetalleFormula  dt inner join formula fo " +
                " on fo.codformula=dt.codformula " +
                " where fo.codarticulo='" + (codarticulo ?? "").Replace("'", "''") + "' and dt.codempresa=" + codempresa.ToString() + "" +
                " and fo.codempresa=" + codempresa.ToString() + "" +
                "  order by registro");
            return dataTable;
        }

        /// <summary>
        /// Unlike the key constructor, codFormula arrives here as a string. It is quoted and
        /// escaped, and null becomes an empty string. The method returns true when the count is
        /// above zero.
        /// </summary>
        public bool ExisteReg(int registro,string codFormula, int codempresa)
        {
            DBDatos Database = new DBDatos();
            DataRow dtRegistro = Database.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleFormula where registro=" + registro.ToString() + " and codFormula='" + (codFormula ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + "");
            int pcantreg = int.Parse(dtRegistro["cantreg"].ToString());
            if (pcantreg > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Null string fields are written as empty text through ??, so a line built with the
        /// parameterless constructor inserts without a NullReferenceException. Numbers are
        /// dot-formatted; for example, cantidad 2,5 under a comma-decimal culture is written as
        /// 2.5.
        /// </summary>
        public void Agregar()
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            sql3 = "insert into detalleFormula(codarticulo,cantidad,costo,total,registro,codFormula,codempresa,codalmacen,codmedida) " +
                "values('" + (pcodarticulo ?? "").Replace("'", "''") + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodFormula.ToString() + "," + pcodempresa.ToString() + ",'" + (pcodalmacen ?? "").Replace("'", "''") + "','" + (pcodmedida ?? "").Replace("'", "''") + "')";
            Database.ActualizarTabla(sql3);
        }

        /// <summary>
        /// The WHERE uses the current registro, codFormula and codempresa, which SET also writes
        /// back unchanged. Changing any of them before the call redirects the update to a different
        /// row instead of re-keying the loaded one.
        /// </summary>
        public void Modificar()
        {
            DBDatos Database = new DBDatos();
            string sql3 = string.Empty;
            sql3 = "update detalleFormula set codarticulo='" + (pcodarticulo ?? "").Replace("'", "''") + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codFormula=" + pcodFormula.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + (pcodalmacen ?? "").Replace("'", "''") + "',codmedida='" + (pcodmedida ?? "").Replace("'", "''") + "' " +
                "where registro=" + pregistro.ToString() + " and codFormula=" + pcodFormula.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            Database.ActualizarTabla(sql3);
        }

        /// <summary>
        /// Deletes every ingredient line of the formula for that company in one statement.
        /// </summary>
        public void Eliminar(int codFormula, int codempresa)
        {
            DBDatos Database = new DBDatos();
            string sql3 = "Delete detalleFormula where codFormula=" + codFormula.ToString() + " and codempresa=" + codempresa.ToString() + "";
            Database.ActualizarTabla(sql3);
        }
    }
}
