/*
 * Keeps ten numeric renta values for each group code and company in ArticuloRent_Grupo. The keyed
 * constructor loads them through DBDatos, and the procedures write them back with hand-built SQL.
 * Agregar always inserts, while Modificar sends one batch that updates when exactly one matching
 * row exists and inserts otherwise. Doubles become SQL literals through the current culture's
 * ToString, with any comma replaced by a period.
 */
using System;
using DBAccess;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Entidades
{
    public class ArticuloRent_Grupo
    {
        /// <summary>
        /// pcodgrupo stays null after the parameterless constructor; the SQL builders substitute an
        /// empty string for it.
        /// </summary>
        private string pcodgrupo;
        private double prenta1, prenta2, prenta3, prenta4, prenta5, prenta6, prenta7, prenta8, prenta9, prenta10;
        private int pcodempresa;
        
        public string codgrupo 
        {
          get { return pcodgrupo; } 
          set { pcodgrupo= value; } 
        } 
        public double renta1
        {
            get { return prenta1; }
            set { prenta1 = value; }
        }
        public double renta2
        {
            get { return prenta2; }
            set { prenta2 = value; }
        }
        public double renta3
        {
            get { return prenta3; }
            set { prenta3 = value; }
        }
        public double renta4
        {
            get { return prenta4; }
            set { prenta4 = value; }
        }
        public double renta5
        {
            get { return prenta5; }
            set { prenta5 = value; }
        }
        public double renta6
        {
            get { return prenta6; }
            set { prenta6 = value; }
        }
        public double renta7
        {
            get { return prenta7; }
            set { prenta7 = value; }
        }
        public double renta8
        {
            get { return prenta8; }
            set { prenta8 = value; }
        }
        public double renta9
        {
            get { return prenta9; }
            set { prenta9 = value; }
        }
        public double renta10
        {
            get { return prenta10; }
            set { prenta10 = value; }
        }        
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        /// <summary>
        /// Leaves every field at its default: null codgrupo, zero rentas and codempresa 0.
        /// Properties must be set before Agregar or Modificar.
        /// </summary>
        public ArticuloRent_Grupo()
        {

        }

        /// <summary>
        /// codempresa is taken from the argument in both branches. On a miss, the requested
        /// codgrupo is kept and all rentas are 0, so a following Modificar inserts a row under that
        /// key.
        /// </summary>
        public ArticuloRent_Grupo(string codgrupo, int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            // Quotes in codgrupo are doubled so the literal stays closed.
            DataRow dsRegistro = dbCls.RegistroTabla("SELECT codgrupo,renta1,renta2,renta3,renta4,renta5,renta6,renta7,renta8,renta9,renta10 " +
                 "FROM ArticuloRent_Grupo where codempresa="+codempresa+" and codgrupo='"+(codgrupo ?? "").Replace("'", "''")+"'");
            pcodempresa = codempresa;
            if (dsRegistro != null)
            {
                pcodgrupo = dsRegistro["codgrupo"].ToString();
                // ToString and Double.Parse both use the current culture, so the stored number
                // comes back with the same value.
                renta1 = Double.Parse(dsRegistro["renta1"].ToString());
                renta2 = Double.Parse(dsRegistro["renta2"].ToString());
                renta3 = Double.Parse(dsRegistro["renta3"].ToString());
                renta4 = Double.Parse(dsRegistro["renta4"].ToString());
                renta5 = Double.Parse(dsRegistro["renta5"].ToString());
                renta6 = Double.Parse(dsRegistro["renta6"].ToString());
                renta7 = Double.Parse(dsRegistro["renta7"].ToString());
                renta8 = Double.Parse(dsRegistro["renta8"].ToString());
                renta9 = Double.Parse(dsRegistro["renta9"].ToString());
                renta10 = Double.Parse(dsRegistro["renta10"].ToString());
            }
            else
            {
                pcodgrupo = codgrupo;
                prenta1 = 0;
                prenta2 = 0;
                prenta3 = 0;
                prenta4 = 0;
                prenta5 = 0;
                prenta6 = 0;
                prenta7 = 0;
                prenta8 = 0;
                prenta9 = 0;
                prenta10 = 0;
            }
        }
        #region "procedimientos"

        /// <summary>
        /// Inserts with no existence check; Modificar is the method that looks for a matching row
        /// first.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbCls = new DBDatos();
            string sqlStr;
            // ToString followed by Replace(",", ".") gives a period decimal. Under a comma
            // culture, 12.5 prints as 12,5 and is sent as 12.5, and the default format adds no
            // group separators, so no other comma appears.
            sqlStr = "insert into ArticuloRent_Grupo(codgrupo, renta1, renta2, renta3, renta4, renta5, renta6, renta7, renta8, renta9, renta10, codempresa ) " +
               "values('" + (pcodgrupo ?? "").Replace("'", "''") + "'," + prenta1.ToString().Replace(",", ".") + "," + prenta2.ToString().Replace(",", ".") + "," + prenta3.ToString().Replace(",", ".") + "," + prenta4.ToString().Replace(",", ".") +
               "," + prenta5.ToString().Replace(",", ".") + "," + prenta6.ToString().Replace(",", ".") + "," + prenta7.ToString().Replace(",", ".") + "," + prenta8.ToString().Replace(",", ".") +
               "," + prenta9.ToString().Replace(",", ".") + "," + prenta10.ToString().Replace(",", ".") + "," + pcodempresa + ")";
            dbCls.ActualizarTabla(sqlStr);
        }

        public void Modificar()
        {
            DBDatos dbCls = new DBDatos();
            // The escaped code is computed once and reused in the IF test, the UPDATE filter and
            // the INSERT values.
            string codgrupoSql = (pcodgrupo ?? "").Replace("'", "''");
            // The IF compares the count to exactly 1. Zero matching rows take the insert branch,
            // and so do two or more. The whole IF/ELSE goes to the server as one batch in a single
            // ActualizarTabla call.
            string sqlStr = " if (select count(*) from ArticuloRent_Grupo where codempresa=" + pcodempresa + " and codgrupo='" + codgrupoSql + "')=1 " +
                " update ArticuloRent_Grupo set " +
                " renta1 = " + prenta1.ToString().Replace(",", ".") + ", renta2 = " + prenta2.ToString().Replace(",", ".") + ", renta3 = " + prenta3.ToString().Replace(",", ".") + ", renta4 = " + prenta4.ToString().Replace(",", ".") +
                ", renta5 = " + prenta5.ToString().Replace(",", ".") + ", renta6 = " + prenta6.ToString().Replace(",", ".") + ", renta7 = " + prenta7.ToString().Replace(",", ".") + ", renta8 = " + prenta8.ToString().Replace(",", ".") +
                ", renta9 = " + prenta9.ToString().Replace(",", ".") + ", renta10 = " + prenta10.ToString().Replace(",", ".") + " where codempresa=" + pcodempresa + " and codgrupo='" + codgrupoSql + "' " +
                " else " +
                " insert into ArticuloRent_Grupo(codgrupo, renta1, renta2, renta3, renta4, renta5, renta6, renta7, renta8, renta9, renta10, codempresa ) " +
               "values('" + codgrupoSql + "'," + prenta1.ToString().Replace(",", ".") + "," + prenta2.ToString().Replace(",", ".") + "," + prenta3.ToString().Replace(",", ".") + "," + prenta4.ToString().Replace(",", ".") +
               "," + prenta5.ToString().Replace(",", ".") + "," + prenta6.ToString().Replace(",", ".") + "," + prenta7.ToString().Replace(",", ".") + "," + prenta8.ToString().Replace(",", ".") +
               "," + prenta9.ToString().Replace(",", ".") + "," + prenta10.ToString().Replace(",", ".") + "," + pcodempresa + ")";
            
            dbCls.ActualizarTabla(sqlStr);
        }
        
        #endregion
    }
}
