/*
 * Holds the servidorftp, cuentaftp, claveftp, destinoftp, claveseguridadzip and subir values from
 * the ServidorRemoto table, which is treated as one settings row. The constructor loads whatever
 * row RegistroTabla returns, or empty values when it returns null. Agregar and Modificar write the
 * fields back. Modificar and Eliminar have no WHERE clause, so they act on every row in the table.
 */
using System;
using System.Data;
namespace Entidades
{
    #region ServidorRemoto
    public class ServidorRemoto
    {
        private string pservidorftp;

        public string servidorftp
        {
            get { return pservidorftp; }
            set { pservidorftp = value; }
        }
        
        private string pcuentaftp;

        public string cuentaftp
        {
            get { return pcuentaftp; }
            set { pcuentaftp = value; }
        }
        
        private string pclaveftp;

        public string claveftp
        {
            get { return pclaveftp; }
            set { pclaveftp = value; }
        }  
        
        private string pdestinoftp;

        public string destinoftp
        {
            get { return pdestinoftp ; }
            set { pdestinoftp = value; }
        }
        
        private string pclaveseguridadzip;

        public string claveseguridadzip
        {
            get { return pclaveseguridadzip; }
            set { pclaveseguridadzip = value; }
        }

        private int psubir;

        public int subir
        {
            get { return psubir; }
            set { psubir = value; }
        }
        /// <summary>
        /// Unlike most entity constructors, this one queries the database right away. It reads the
        /// table without a filter, so if the table has several rows, the SQL does not fix which one
        /// is loaded.
        /// </summary>
        public ServidorRemoto()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            DataRow drTabla = objDB.RegistroTabla("SELECT servidorftp,cuentaftp,claveftp,destinoftp,claveseguridadzip,subir FROM ServidorRemoto");

            if (drTabla != null)
            {
                pservidorftp = drTabla["servidorftp"].ToString();
                pcuentaftp = drTabla["cuentaftp"].ToString();
                pclaveftp = drTabla["claveftp"].ToString();
                pdestinoftp = drTabla["destinoftp"].ToString();
                pclaveseguridadzip = drTabla["claveseguridadzip"].ToString();
                // int.Parse throws if subir is NULL, because it would arrive as an empty string.
                psubir = int.Parse(drTabla["subir"].ToString());
                return;
            }

            pservidorftp = "";
            pcuentaftp = "";
            pclaveftp = "";
            pdestinoftp = "";
            pclaveseguridadzip = "";
            psubir = 0;
            return;
        }
        /// <summary>
        /// Lets callers choose between Agregar and Modificar. A count of 0 means there is nothing
        /// for Modificar to update.
        /// </summary>
        public int CantReg()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return int.Parse(objDB.RegistroTabla("select isnull(count(*),0) as cantreg FROM ServidorRemoto")["cantreg"].ToString());
        }

        /// <summary>
        /// Every string field goes through Replace, so each one must be non-null. The default
        /// constructor sets them to "" when no row exists.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string strsql = "insert into ServidorRemoto(servidorftp,cuentaftp,claveftp,destinoftp,claveseguridadzip,subir) values('" + pservidorftp.Replace("'","''") + "','" + pcuentaftp.Replace("'", "''") + "','" + pclaveftp.Replace("'", "''") + "','" + pdestinoftp.Replace("'", "''") + "','" + pclaveseguridadzip.Replace("'", "''") + "'," + psubir.ToString() + ")";
            objDB.ActualizarTabla(strsql);
        }

        public void Modificar()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // With no WHERE clause, every row of ServidorRemoto gets these values.
            string strsql = "update ServidorRemoto set servidorftp='" + pservidorftp.Replace("'", "''") + "',cuentaftp='" + pcuentaftp.Replace("'", "''") + "',claveftp='" + pclaveftp.Replace("'", "''") + "',destinoftp='" + pdestinoftp.Replace("'", "''") + "',claveseguridadzip='" + pclaveseguridadzip.Replace("'", "''") + "',subir=" + psubir.ToString();
            objDB.ActualizarTabla(strsql);
        }

        public void Eliminar()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // Removes every row of ServidorRemoto, not only the one that was loaded.
            string strsql = "Delete ServidorRemoto";
            objDB.ActualizarTabla(strsql);
        }
    }
    #endregion
}
