/*
 * Maps rows of the ArticuloAuxiliar table to an object and back, identifying a row by codigo,
 * tipo1 and codempresa together. Every constructor and method builds its SQL text by concatenation
 * and opens a new DBDatos for it. Single-row reads go through RegistroTabla, listings through
 * DatosTabla, and writes through ActualizarTabla. Text arguments pass through TextoSql before
 * being placed between quotes, except the free condition given to ObtenerTodosBusqueda. To save,
 * fill the properties or load them through a constructor, then call Agregar or Modificar, which
 * read only the private fields.
 */
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ArticuloAuxiliar
    {
        /// <summary>
        /// With tipo1 and codempresa, one of the three values that Modificar, Eliminar, ExisteReg
        /// and the loading constructors use to find a row.
        /// </summary>
        private string pcodigo;
        public string codigo
        {
            get { return pcodigo; }
            set { pcodigo = value ; }
        }

        private string pnombre;
        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value ; }
        }

        /// <summary>
        /// valor1 and valor2 are parsed with the current culture when loading, and written back
        /// with a dot as the decimal separator.
        /// </summary>
        private double pvalor1;
        public double valor1
        {
            get { return pvalor1; }
            set { pvalor1 = value ; }
        }

        private double pvalor2;
        public double valor2
        {
            get { return pvalor2; }
            set { pvalor2 = value ; }
        }

        /// <summary>
        /// Stored as a number and compared unquoted in most WHERE clauses; part of the row key.
        /// </summary>
        private int ptipo1;
        public int tipo1
        {
            get { return ptipo1; }
            set { ptipo1 = value ; }
        }

        /// <summary>
        /// Only the four-argument constructor and ObtenerTodos2/ObtenerTodos3 filter on this value;
        /// the other queries ignore it.
        /// </summary>
        private string ptipo2;
        public string tipo2
        {
            get { return ptipo2; }
            set { ptipo2 = value ; }
        }

        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value ; }
        }


        /// <summary>
        /// Leaves strings null and numbers zero, so the caller must set every property before
        /// Agregar.
        /// </summary>
        public ArticuloAuxiliar()
        {

        }

        /// <summary>
        /// Loads the row matching all three keys. When found, ptipo1 is first set from the argument
        /// and then overwritten by the row's value. When not found, strings become empty and
        /// numbers zero, while pcodempresa keeps its default of 0. A NULL valor1 or valor2 reaches
        /// double.Parse as empty text and throws.
        /// </summary>
        public ArticuloAuxiliar(string codigo ,int tipo1 ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            DataRow dr = BD.RegistroTabla("SELECT codigo,nombre,valor1,valor2,tipo1,tipo2,codempresa FROM ArticuloAuxiliar where codigo='" + TextoSql(codigo) + "' and tipo1=" + tipo1.ToString() + " and codempresa=" + codempresa.ToString());
            if (dr !=  null)
            {
                ptipo1 = tipo1;
                pcodigo = codigo;
				pnombre = dr["nombre"].ToString();
				pvalor1 = double.Parse(dr["valor1"].ToString());
				pvalor2 = double.Parse(dr["valor2"].ToString());
				ptipo1 = int.Parse(dr["tipo1"].ToString());
				pcodempresa = codempresa;
				ptipo2 = dr["tipo2"].ToString();
			}
			else
			{
                ptipo1 = 0;
                pcodigo = "";
				pnombre = "";
				pvalor1 = 0;
				pvalor2 = 0;
				ptipo1 = 0;
				ptipo2 = "";
			}
        }

        /// <summary>
        /// Same lookup with tipo2 added to the filter; here tipo1 comes from the argument and is
        /// not read back from the row.
        /// </summary>
        public ArticuloAuxiliar(string codigo ,int tipo1 ,string tipo2 ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            DataRow dr = BD.RegistroTabla("SELECT codigo,nombre,valor1,valor2,tipo1,tipo2,codempresa FROM ArticuloAuxiliar where codigo='" + TextoSql(codigo) + "' and tipo1=" + tipo1.ToString() + " and tipo2='" + TextoSql(tipo2) + "' and codempresa=" + codempresa.ToString());
            if (dr !=  null)
            {
                ptipo1 = tipo1;
                pcodigo = codigo;
				pnombre = dr["nombre"].ToString();
				pvalor1 = double.Parse(dr["valor1"].ToString());
				pvalor2 = double.Parse(dr["valor2"].ToString());
				ptipo2 = dr["tipo2"].ToString();
				pcodempresa = codempresa;
			}
			else
			{
                ptipo1 = 0;
                pcodigo = "";
				pnombre = "";
				pvalor1 = 0;
				pvalor2 = 0;
				ptipo2 = "";
			}
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns
        /// null into an empty string; d'oro becomes d''oro.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// The count comes back in a one-row column named cantreg, which is turned into text and
        /// parsed to int.
        /// </summary>
        public int CantReg(int tipo1, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloAuxiliar where tipo1=" + tipo1.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
        }

        /// <summary>
        /// Returns true when the cantreg count of rows with this codigo, tipo1 and codempresa is
        /// above zero.
        /// </summary>
        public bool ExisteReg(string codigo ,int tipo1 ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            if (int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloAuxiliar where codigo='" + TextoSql(codigo) + "' and tipo1=" + tipo1.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts matching rows in MovimientoCaja rather than in ArticuloAuxiliar, so a true result
        /// means that table holds rows with this Codigo, tipo1 and company.
        /// </summary>
        public bool ExistenMovimientos(string codigo ,int tipo1 ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            if (int.Parse(BD.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoCaja where Codigo='" + TextoSql(codigo) + "' and tipo1 = " + tipo1.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public DataTable ObtenerTodos(int tipo1, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("SELECT Codigo,Nombre,valor1,valor2,tipo1,tipo2,codempresa FROM ArticuloAuxiliar where tipo1='" + tipo1.ToString() + "' and codempresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// SqlQuery is inserted verbatim between WHERE and the company filter, so it must be empty
        /// or end with a connector. For example, "tipo1=2 and " yields WHERE tipo1=2 and
        /// codempresa=N order by codigo.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("SELECT codigo,nombre,valor1,valor2,tipo1,tipo2,codempresa FROM ArticuloAuxiliar where " + SqlQuery + " codempresa=" + codempresa.ToString()+" order by codigo");
        }

        public DataTable ObtenerTodos2(int tipo1, string tipo2, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("SELECT Codigo,Nombre,valor1,valor2,tipo1,tipo2,codempresa FROM ArticuloAuxiliar where tipo1='" + tipo1.ToString() + "' and tipo2='" + TextoSql(tipo2) + "' and codempresa=" + codempresa.ToString() + "");
        }

        public DataTable ObtenerTodos3(int tipo1, string tipo2, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("SELECT Codigo,Nombre,valor1,valor2,tipo1,tipo2,codempresa FROM ArticuloAuxiliar where tipo1=" + tipo1.ToString() + " and tipo2='" + TextoSql(tipo2) + "' and codempresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Returns only the Codigo and Nombre columns for one tipo1 and company.
        /// </summary>
        public DataTable Cbo1(int tipo1, int codempresa)
        {
            DBDatos BD = new DBDatos();
            return BD.DatosTabla("SELECT Codigo,Nombre FROM ArticuloAuxiliar where tipo1=" + tipo1.ToString() + " and codempresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Inserts the current fields as a new row. Doubles use ToString() with any comma swapped
        /// for a dot, so 12,5 under a comma-decimal culture appears as 12.5 in the SQL.
        /// </summary>
        public void Agregar()
        {
            DBDatos BD = new DBDatos();
            string SqlQuery = "INSERT INTO dbo.ArticuloAuxiliar (codigo,nombre,valor1,valor2,tipo1,tipo2,codempresa) VALUES ('" + TextoSql(pcodigo) + "','" + TextoSql(pnombre) + "'," + pvalor1.ToString().Replace(",", ".") + "," + pvalor2.ToString().Replace(",", ".") + "," + ptipo1.ToString() + ",'" + TextoSql(ptipo2) + "'," + pcodempresa.ToString() + ")";
            BD.ActualizarTabla(SqlQuery);
        }

        /// <summary>
        /// The WHERE clause uses the same fields as the SET clause. Changing codigo, tipo1 or
        /// codempresa before the call therefore makes it target a different row rather than rename
        /// this one. Only nombre, valor1, valor2 and tipo2 can effectively change.
        /// </summary>
        public void Modificar()
        {
            DBDatos BD = new DBDatos();
            string SqlQuery;
            SqlQuery = "UPDATE ArticuloAuxiliar SET " +
            "codigo = '" + TextoSql(pcodigo) + "' " +
			",nombre = '" + TextoSql(pnombre) + "' " +
			",valor1 = " + pvalor1.ToString().Replace(",", ".") + " " +
			",valor2 = " + pvalor2.ToString().Replace(",", ".") + " " +
			",tipo1 = '" + ptipo1.ToString() + "' " +
			",tipo2 = '" + TextoSql(ptipo2) + "' " +
			",codempresa = " + pcodempresa.ToString() +
			" WHERE " +
					" codigo='" + TextoSql(pcodigo) + "' and tipo1=" + ptipo1.ToString() + " and codempresa=" + pcodempresa.ToString();
            BD.ActualizarTabla(SqlQuery);
        }

        /// <summary>
        /// Works from its arguments only; the object's fields are neither read nor cleared.
        /// </summary>
        public void Eliminar(string codigo ,int tipo1 ,int codempresa)
        {
            DBDatos BD = new DBDatos();
            string SqlQuery;
            SqlQuery = "Delete ArticuloAuxiliar where codigo='" + TextoSql(codigo) + "' and tipo1=" + tipo1.ToString() + " and codempresa=" + codempresa.ToString();
            BD.ActualizarTabla(SqlQuery);
        }

        /// <summary>
        /// Returns the first codigo when the codes for this tipo1 and company are sorted descending
        /// by the column's own ordering, or "0" when no row exists.
        /// </summary>
        public string ObtenerUltnum(int tipo1,int codempresa)
        {
            DBDatos BD = new DBDatos();
            DataRow dr = BD.RegistroTabla("select codigo from ArticuloAuxiliar where tipo1=" + tipo1.ToString() + " and codempresa= " + codempresa.ToString() + " order by codigo desc");
            if (dr == null)
            {
                return "0";
            }
            else
            { return dr[0].ToString(); }
        }
    }
}
