/*
 * Holds one expense code and its description, and reads or writes the DuiGastos table with SQL
 * text built by joining strings, with single quotes doubled in each value. CboGasto lists every
 * row. Agregar and Modificar send the current field values, so codgasto and descripcion must be
 * set before either is called.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows;


namespace Entidades
{
    public class DuiGastos
    {
        //Campos
        private string pcodgasto;
        private string pdescripcion;
        //__________________________ Propiedades ______________________________
        public string codgasto
        {
            get { return pcodgasto; }
            set { pcodgasto = value; }
        }
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        //________________________ Fin de Propiedades _________________________

        //____________________________ Metodos ________________________________
        public DataTable CboGasto()
        {
            DBAccess.DBDatos bd = new DBAccess.DBDatos();
            // Columns are renamed to Codigo and Nombre, so code that binds this table must use
            // those names and not the table's own column names.
            return bd.DatosTabla("SELECT codgasto as Codigo,descripcion as Nombre FROM DuiGastos ");
        }

        public void Agregar()
        {
            DBAccess.DBDatos bd = new DBAccess.DBDatos();
            // Each quote is doubled, so a value such as a'b is sent as 'a''b'. A null code becomes
            // empty text, but a null descripcion throws when Replace is called on it.
            String Consulta = "insert into DuiGastos(codgasto,descripcion) " +
            "values('" + (pcodgasto ?? "").Replace("'", "''") + "'," +
            "'" + pdescripcion.Replace("'","''") + "')"; 
            bd.ActualizarTabla(Consulta);
        }

        public void Modificar()
        {
            DBAccess.DBDatos bd = new DBAccess.DBDatos();
            // The WHERE clause matches the same pcodgasto that the SET writes, so the row keeps
            // its code and only descripcion changes.
            String Consulta = "update DuiGastos set codgasto='" + (pcodgasto ?? "").Replace("'", "''") +  "',descripcion='" + pdescripcion.Replace("'", "''") + "' " +
            "where codgasto='" + (pcodgasto ?? "").Replace("'", "''") +  "'"; 
            bd.ActualizarTabla(Consulta);
        }

        //________________________ Fin de Metodos _____________________________
    }
}
