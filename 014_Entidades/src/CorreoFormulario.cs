/*
 * Maps one row of the CorreoFormulario table onto four string fields and can also list the whole
 * table. The keyed constructor runs a single SELECT through DBAccess.DBDatos and copies each
 * column as text, while ObtenerTodos returns every row ordered by codformulario; nothing here
 * writes back.
 */
using System;
using System.Data;


namespace Entidades
{
   public class CorreoFormulario
    {
        #region Variables
        string pcodformulario;
        string pnombre;
        string pdescripcion;
        string pmodulo;
        #endregion

        #region Atributos
        public string codformulario
        {
            get { return pcodformulario; }
            set { pcodformulario = value; }
        }
        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        public string modulo
        {
            get { return pmodulo; }
            set { pmodulo = value; }
        }
        #endregion

        #region Constructor
        public CorreoFormulario()
        {
        }
        /// <summary>
        /// Loads the row whose codformulario matches. A null key becomes "" and single quotes are
        /// doubled so the value stays inside the SQL literal, e.g. a'b is sent as a''b. When no row
        /// comes back, all four fields become "" rather than null, so codformulario == "" signals
        /// not found.
        /// </summary>
        public CorreoFormulario(string codformulario)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("SELECT codformulario,nombre,descripcion,modulo FROM CorreoFormulario where  codformulario='" + (codformulario ?? "").Replace("'", "''") + "'");

            if (registro != null)
            {
                this.pcodformulario = registro["codformulario"].ToString();
                this.pnombre = registro["nombre"].ToString();
                this.pdescripcion = registro["descripcion"].ToString();
                this.pmodulo = registro["modulo"].ToString();
            }
            else
            {
                this.pcodformulario = "";
                this.pnombre = "";
                this.pdescripcion = "";
                this.pmodulo = "";
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Uses none of the instance fields; each call opens a new DBDatos and returns the full
        /// table.
        /// </summary>
        public DataTable ObtenerTodos()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT codformulario,nombre,descripcion,modulo FROM CorreoFormulario order by codformulario");
        }
        #endregion
    }
}
