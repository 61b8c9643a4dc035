/*
 * Maps one line of an order in the DetalleOrdenPago table to an object. A line is identified by
 * codorden, codempresa and registro, and carries an account code, debit and credit amounts and
 * codimp. The key constructor loads a row through DBAccess.DBDatos, and Agregar or Modificar write
 * the fields back as SQL text built from them. The remaining methods count, list, test or delete
 * rows by the keys passed in, without using the instance state.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Entidades
{
    public class DetalleOrdenPago
    {
        int pcodorden;
        int pcodempresa, pregistro;
        string pcodcuenta,pcodimp;
        double pdebe,phaber;

        public int codorden
        {
            set { pcodorden = value; }
            get { return pcodorden; }
        }
        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }
        public int registro
        {
            set { pregistro = value; }
            get { return pregistro; }
        }
        public string codcuenta
        {
            set { pcodcuenta = value; }
            get { return pcodcuenta; }
        }
        public double debe
        {
            set { pdebe = value; }
            get { return pdebe; }
        }
        public double haber
        {
            set { phaber = value; }
            get { return phaber; }
        }
        public string codimp
        {
            set { pcodimp = value; }
            get { return pcodimp; }
        }

        #region Constructores

        public DetalleOrdenPago()
        { }
        /// <summary>
        /// Loads the line matching all three keys; registro is compared as a quoted literal while
        /// codorden and codempresa go in as bare numbers. When no row comes back, every field is
        /// reset to zero or an empty string, so a missing line leaves codorden at 0 and codcuenta
        /// empty rather than null.
        /// </summary>
        public DetalleOrdenPago(int registro, int codorden, int codempresa )   
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = clsdatos.RegistroTabla("SELECT codorden,codempresa,registro,codcuenta,debe,haber,codimp FROM DetalleOrdenPago where registro='" + registro + "' and codorden=" + codorden + " and codempresa=" + codempresa);
            if (dr != null)
            {
                // DBNull converts to an empty string, so a NULL in codorden, codempresa, registro,
                // debe or haber makes the matching Parse call throw FormatException.
                pcodorden = int.Parse(dr["codorden"].ToString());
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pregistro = int.Parse(dr["registro"].ToString());
                pcodcuenta = dr["codcuenta"].ToString();
                pdebe = double.Parse(dr["debe"].ToString());
                phaber = double.Parse(dr["haber"].ToString());
                pcodimp = dr["codimp"].ToString();
            }
            else
            {
                pcodorden = 0;
                pcodempresa = 0;
                pregistro = 0;
                pcodcuenta = "";
                pdebe = 0;
                phaber = 0;
                pcodimp = "";
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Counts the lines of one order within one company; count(*) gives 0 when there are none,
        /// so the parsed result is 0 rather than an error.
        /// </summary>
        public int CantReg(int codorden, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleOrdenPago where codorden=" + codorden + " and codempresa=" + codempresa)["cantreg"].ToString());
        }

        /// <summary>
        /// Returns every line of the order sorted by registro, with the same columns the key
        /// constructor reads.
        /// </summary>
        public DataTable ObtenerTodos(int codorden, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT codorden,codempresa,registro,codcuenta,debe,haber,codimp FROM DetalleOrdenPago where codorden=" + codorden + " and codempresa=" + codempresa+ " order by registro");
        }

        /// <summary>
        /// True when at least one row has all three keys, using the same quoted registro comparison
        /// as the constructor.
        /// </summary>
        public bool ExisteReg(int registro, int codorden, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            if (int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleOrdenPago where registro='" + registro + "' and codorden=" + codorden + " and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the current field values as a new line. codcuenta and codimp must be non-null
        /// because Replace is called on them directly. Doubling single quotes keeps a value such as
        /// a'b inside its SQL literal as a''b. debe and haber swap a comma for a dot, so under a
        /// culture that writes 12,5 the SQL receives 12.5.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "insert into DetalleOrdenPago(codorden,codempresa,registro,codcuenta,debe,haber,codimp) Values(" + codorden+ "," + codempresa + "," + registro + ",'" + pcodcuenta.Replace("'", "''") + "'," + pdebe.ToString().Replace(",", ".") + "," + phaber.ToString().Replace(",", ".") + ",'" + pcodimp.Replace("'","''") + "')";
            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// The where clause uses the same key fields that the set clause writes back, so only
        /// codcuenta, debe, haber and codimp actually change. Moving a line to another registro or
        /// order needs Eliminar followed by Agregar.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "update DetalleOrdenPago set " +
                         " codorden = " + pcodorden + "," +
                         " codempresa = " + pcodempresa + "," +
                         " registro = " + pregistro + "," +
                         "codcuenta='" + pcodcuenta.Replace("'", "''") + "'," +
                         "debe=" + pdebe.ToString().Replace(",", ".") + "," +
                         "haber=" + phaber.ToString().Replace(",", ".") + "," +
                         "codimp='" + pcodimp.Replace("'","''") + "' " +
                         "where registro = '" + pregistro + "'  and codorden=" + pcodorden + " and codempresa=" + pcodempresa;

            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Deletes one line by its three keys.
        /// </summary>
        public void Eliminar(int registro, int codorden, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete DetalleOrdenPago where registro='" + registro + "' and codorden=" + codorden + " and codempresa=" + codempresa;
            clsdatos.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Deletes every line of the order in that company.
        /// </summary>
        public void Eliminar(int codorden, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete DetalleOrdenPago where codorden=" + codorden + " and codempresa=" + codempresa;
            clsdatos.ActualizarTabla(strsql);
        }

        #endregion







    }






}
