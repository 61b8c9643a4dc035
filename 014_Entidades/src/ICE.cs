/*
 * Reads and writes rows of the ICE table, each scoped by a codempresa company number. An instance
 * holds one row in its five fields: the (codICE, codempresa) constructor loads them, and Agregar
 * or Modificar write them back, so the properties must be set before either call. The other
 * methods ignore the fields. They build SQL text from their arguments, escape string values with
 * SqlTexto, and run it on a new DBAccess.DBDatos created for that call. They return DataTables,
 * counts, codes or yes/no answers.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DBAccess;


namespace Entidades
{
    public class ICE
    {
        #region "propiedades" //Atributos

        private string pcodICE;
        private string pnombre;
        private double pporcentaje;
        /// <summary>
        /// When tasa is above zero, ObtenerTodos labels the row by its tasa; otherwise it labels it
        /// by porcentaje.
        /// </summary>
        private double ptasa;
        private int pcodempresa;
      



        public string codICE
        {
            set { pcodICE = value; }
            get { return pcodICE; }
        }

        public string nombre
        {
            set { pnombre = value; }
            get { return pnombre; }
        }

        public double porcentaje
        {
            set { pporcentaje = value; }
            get { return pporcentaje; }
        }
        public double tasa
        {
            set { ptasa = value; }
            get { return ptasa; }
        }

        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }



        #endregion "propiedades" 
        #region "Metodos Generales"
        public ICE()
        {
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. Null becomes empty text, so unset fields can be passed without a check.
        /// </summary>
        private static string SqlTexto(string texto)
        {
            return texto == null ? "" : texto.Replace("'", "''");
        }


        /// <summary>
        /// Loads one ICE row by code and company. When no row matches, all five fields are reset
        /// (text to empty, numbers to zero) instead of throwing, so the object is usable but holds
        /// no row.
        /// </summary>
        public ICE(string codICE, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow Fila = datos.RegistroTabla("SELECT codICE,nombre,porcentaje,tasa,codempresa FROM ICE where codICE='" + SqlTexto(codICE) + "' and codempresa=" + codempresa + "");

            if (Fila != null)
            {
                pnombre = Fila["nombre"].ToString();
                // codICE is taken from the argument rather than the row; the WHERE clause makes
                // the two equal.
                pcodICE = codICE;
                pporcentaje = double.Parse(Fila["porcentaje"].ToString());
                ptasa = double.Parse(Fila["tasa"].ToString());
                pcodempresa = int.Parse(Fila["codempresa"].ToString());
              
            }
            else
            {
                pnombre = "";
                pcodICE = "";
                pporcentaje = 0;
                ptasa = 0;
                pcodempresa = 0;
            }
        }

        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Returns the number of ICE rows for the company. count(*) yields 0, not null, when
            // there are none, so the parse does not fail on an empty table.
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ICE where codempresa=" + codempresa + "")["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Builds a display label per row. A row with tasa 5 and nombre X shows as 'Tasa 5 -
            // X'; a row with tasa 0 and porcentaje 12 shows as 'Porc. 12 - X'. The label is
            // aliased Nombre and takes the place of the plain name column, and rows come sorted by
            // codICE.
            return datos.DatosTabla("SELECT codICE,case when tasa>0 then 'Tasa ' + convert(varchar,tasa) + ' - ' + nombre else 'Porc. ' + convert(varchar,porcentaje) + ' - ' + nombre end AS Nombre,porcentaje, porcentaje,tasa FROM ICE where  codempresa=" + codempresa + " order by codICE");
        }

        public DataTable CboSubGrupo(int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // Returns only code and name, aliased Codigo and Nombre, for the company, ordered by
            // code.
            return datos.DatosTabla("SELECT codICE as Codigo,Nombre FROM ICE where  codempresa=" + codempresa + " order by codICE");
        }

        /// <summary>
        /// Sorts the company's codes in descending order and returns column 0 of the row
        /// RegistroTabla gives back. It returns "0" when the company has no ICE rows.
        /// </summary>
        public string ObtenerUltnum(int codempresa, string nombre)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow fila = datos.RegistroTabla("select codICE from ICE where codempresa= " + codempresa + "  order by codICE desc");
            if (fila == null)
            {
                return "0";
            }
            else
            {
                return fila[0].ToString();
            }
        }



        /// <summary>
        /// Looks up a code by its porcentaje, which is compared as a quoted literal, and returns
        /// "0" when no row matches. No ORDER BY is given, so when several rows share the
        /// percentage, which code comes back is not fixed.
        /// </summary>
        public string ObtCodigo(string porcentaje, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataRow fila = datos.RegistroTabla("select codICE FROM ICE where porcentaje='" + SqlTexto(porcentaje) + "' and codempresa=" + codempresa + "");
            if (fila == null)
            {
                return "0";
            }
            else
            {
                return fila[0].ToString();
            }
        }


        /// <summary>
        /// Same columns as CboSubGrupo, narrowed to rows whose nombre matches exactly.
        /// </summary>
        public DataTable CboSubGrupoUnico(string nombre, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("SELECT codICE as Codigo,Nombre FROM ICE where  codempresa=" + codempresa + " and nombre='" + SqlTexto(nombre) + "' order by codICE");
        }

        public DataTable ObtenerTodosGrupo(string nombre, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("SELECT codICE,nombre,porcentaje, porcentaje FROM ICE where  codempresa=" + codempresa + " and nombre='" + SqlTexto(nombre) + "' order by codICE");
        }

        /// <summary>
        /// SqlQuery is pasted verbatim between WHERE and the company filter, so it must be empty or
        /// end with AND. For example, "nombre like 'A%' and " gives WHERE nombre like 'A%' and
        /// codempresa=3.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            return datos.DatosTabla("SELECT codICE,nombre,porcentaje, tasa FROM ICE where " + SqlQuery + " codempresa=" + codempresa + " order by codICE");
        }


        public bool ExisteReg(string codICE, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ICE where codICE='" + SqlTexto(codICE) + "' and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Counts Articulo rows of the same company that carry this codICE; true means the code is
        /// in use there. Eliminar does not consult this.
        /// </summary>
        public bool ExistenMovimientos(string codICE, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo where codICE='" + SqlTexto(codICE) + "' and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Requires porcentaje and nombre to match together, so the same name with a different
        /// percentage counts as a different record.
        /// </summary>
        public bool ExisteRegDescri(string nombre, string porcentaje, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ICE where porcentaje='" + SqlTexto(porcentaje) + "' and nombre='" + SqlTexto(nombre) + "' and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Like ExisteReg, but the name must match as well as the code.
        /// </summary>
        public bool ExisteReg2(string nombre, string codICE, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ICE where nombre='" + SqlTexto(nombre) + "' and codICE='" + SqlTexto(codICE) + "' and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Agregar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string query;
            // Numbers are formatted with InvariantCulture, so the decimal separator is always a
            // dot: 12.5 stays 12.5 even where the local culture writes 12,5. Text fields pass
            // through SqlTexto.
            query = "insert into ICE(codICE,nombre,porcentaje,tasa,codempresa) values('" + SqlTexto(pcodICE) + "','" + SqlTexto(pnombre) + "'," + pporcentaje.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''") + "," + ptasa.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''") + "," + pcodempresa + ")";
            datos.ActualizarTabla(query);
        }

        public void Modificar()
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string query;
                // The row is found by the object's own codICE and codempresa, and those same two
                // values are written back. Only nombre, porcentaje and tasa can change, so a code
                // cannot be renamed through this method.
                query = "update ICE set codICE='" + SqlTexto(pcodICE) + "',nombre='" + SqlTexto(pnombre) + "', porcentaje=" + pporcentaje.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''") + ", tasa=" + ptasa.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''") + ",codempresa=" + pcodempresa + " where codICE='" + SqlTexto(pcodICE) + "' and codempresa=" + pcodempresa + "";
            datos.ActualizarTabla(query);
        }

        public void Eliminar(string codICE, int codempresa)
        {
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            string query;
            // Removes the row for this code and company; no check against Articulo is made here.
            query = "Delete ICE where codICE='" + SqlTexto(codICE) + "' and codempresa=" + codempresa + "";
            datos.ActualizarTabla(query);
        }

        #endregion


    }
}
