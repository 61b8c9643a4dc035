/*
 * Reads and writes the parameter rows of a report in the DetalleReporte table, where each row is
 * one registro under a codreporte. Each method opens its own DBAccess.DBDatos and runs a
 * concatenated SQL statement, with text passed through Escapar. The codreporte constructor loads a
 * single row into the properties and ObtenerTodos lists all rows of a report in registro order.
 * Agregar and Modificar write the properties back, while Eliminar and ExisteReg act on the whole
 * report rather than on one registro.
 */
using System;
using System.Data;

namespace Entidades
{
    public class DetalleReporte
    {

        private string pcodreporte;

        public string codreporte
        {
            get { return pcodreporte; }
            set { pcodreporte = value; }
        }

        private int pregistro;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        private string pparametro;

        public string parametro
        {
            get { return pparametro; }
            set { pparametro = value; }
        }
        private string ptitulo;

        public string titulo
        {
            get { return ptitulo; }
            set { ptitulo = value; }
        }
        private string pcodlista;

        public string codlista
        {
            get { return pcodlista; }
            set { pcodlista = value; }
        }

        private string pcodtabla;
        public string codtabla
        {
            get { return pcodtabla; }
            set { pcodtabla = value; }
        }

        private string pdeshabilitar;
        public string deshabilitar
        {
            get { return pdeshabilitar; }
            set { pdeshabilitar = value; }
        }

        private string pvalordefecto;
        public string valordefecto
        {
            get { return pvalordefecto; }
            set { pvalordefecto = value; }
        }

        /// <summary>
        /// Doubles single quotes for a SQL string literal, so it's becomes it''s; null gives an
        /// empty string.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public DetalleReporte(){}
        /// <summary>
        /// Loads by codreporte alone. The query has no ORDER BY, so when the report has several
        /// registro rows, the query does not fix which one fills the properties.
        /// </summary>
        public DetalleReporte(string codreporte) {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            DataRow dr = micon.RegistroTabla("SELECT codreporte,registro,parametro,titulo,codlista,codtabla,deshabilitar,valordefecto FROM DetalleReporte where codreporte='" + Escapar(codreporte) + "'");

            if (dr!=null)
            {
                this.codreporte = dr["codreporte"].ToString();
                // registro must hold a number, because int.Parse throws on NULL or non-numeric
                // text.
                registro = int.Parse(dr["registro"].ToString());
                parametro = dr["parametro"].ToString();
                titulo = dr["titulo"].ToString();
                codlista = dr["codlista"].ToString();
                codtabla = dr["codtabla"].ToString();
                deshabilitar = dr["deshabilitar"].ToString();
            valordefecto= dr["valordefecto"].ToString();
            }
            else
            {
                // No row: every string is blanked and registro set to 0, so callers see empty
                // values instead of nulls.
                this.codreporte = "";
                registro = 0;
                parametro = "";
                titulo = "";
                codlista = "";
                codtabla = "";
                deshabilitar = "";
               valordefecto= "";
            }
        }
        
        public int CantReg() {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Counts every row in the table across all reports; no filter is applied.
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleReporte ")["cantreg"].ToString());
            return cantreg;
            
        }

        public DataTable ObtenerTodos(string codreporte)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // All parameter rows of one report, ordered by registro so they come back in a stable
            // sequence.
            DataTable dt = micon.DatosTabla("SELECT codreporte,registro,parametro,titulo,codlista,codtabla,deshabilitar,valordefecto FROM DetalleReporte where codreporte='" + Escapar(codreporte) + "' order by registro");
            return dt;
        }
        public bool ExisteReg(string codreporte)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // True when the report has any parameter row at all, whatever its registro.
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleReporte where codreporte='" + Escapar(codreporte) + "' ")["cantreg"].ToString());
            if (cantreg>0)
            {
                return true;
            }
            else { 
                return false;
            }
        }
        public void Agregar()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // All columns are inserted; null strings are stored as empty text.
            string SQL = "insert into DetalleReporte(codreporte,registro,parametro,titulo,codlista,codtabla,deshabilitar,valordefecto) Values('"+Escapar(codreporte)+"',"+registro.ToString()+",'"+Escapar(parametro)+"','"+Escapar(titulo)+"','"+Escapar(codlista)+"','"+Escapar(codtabla)+"','"+Escapar(deshabilitar)+"','"+Escapar(valordefecto)+"')";
            micon.ActualizarTabla(SQL);
        }
        public void Modificar()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Keyed on codreporte and registro, so only that parameter row of the report
            // gets the new parametro, titulo and codlista.
            string SQL = "update DetalleReporte set codreporte='"+codreporte.Replace("'","''")+"', registro = "+registro.ToString()+",parametro='"+parametro.Replace("'","''")+"',titulo='"+titulo.Replace("'","''")+"',codlista='"+codlista.Replace("'","''")+"' where codreporte = '" + Escapar(codreporte) + "' and registro = " + registro.ToString() + " ";
            micon.ActualizarTabla(SQL);
        }
        public void Eliminar(string codreporte)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Deletes every parameter row of the report in one statement, not only the current
            // registro.
            string SQL = "Delete DetalleReporte where codreporte='" + Escapar(codreporte) + "' ";
            micon.ActualizarTabla(SQL);
        }
        
    }
}
