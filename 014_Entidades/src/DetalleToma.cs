/*
 * Keeps one detalletoma row in memory and moves it to and from the database by building SQL text
 * and handing it to a new DBDatos in each method. A line is identified by the triple registro,
 * codtoma and codempresa. The loading constructor, Modificar and ExisteReg match on that triple,
 * while CantReg, ObtenerTodos and Eliminar cover every line of one codtoma within a company. To
 * store a line, fill the properties and then call Agregar or Modificar. No state is kept between
 * calls beyond the fields.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleToma
    {

        //Privados
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        /// <summary>
        /// Position of the line inside its codtoma. With pcodtoma and pcodempresa it forms the key
        /// that every single-line query matches on.
        /// </summary>
        private int pregistro;
        private int pcodtoma;
        private string pcodmedida;
        private string pcodalmacen;
        private int pcodempresa;

        //Publicos

        public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }
        public double cantidad { get { return pcantidad; } set { pcantidad = value; } }
        public double costo { get { return pcosto; } set { pcosto = value; } }
        public double total { get { return ptotal; } set { ptotal = value; } }
        public int registro { get { return pregistro; } set { pregistro = value; } }
        public int codtoma { get { return pcodtoma; } set { pcodtoma = value; } }
        public string codmedida { get { return pcodmedida; } set { pcodmedida = value; } }
        public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }



        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. A null value is written as an empty string, not as the text null.
        /// </summary>
        private static string Comillas(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public DetalleToma()
        {


        }

        /// <summary>
        /// Loads one line by its key. The three key fields are copied from the arguments, not read
        /// from the row. When RegistroTabla returns null, every field is reset, keys included, so a
        /// failed load leaves registro at 0 and the strings empty.
        /// </summary>
        public DetalleToma(int registro, int codtoma,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            DataRow row;
            row = datos.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codtoma,codempresa,codalmacen,codmedida FROM DetalleToma where registro=" + registro.ToString() + "  and codtoma=" + codtoma.ToString()+ " and codempresa=" + codempresa.ToString());
            if (row != null)
            {
                this.pcodarticulo = row["codarticulo"].ToString();
                this.pcantidad = Double.Parse(row["cantidad"].ToString());
                this.pcosto = Double.Parse(row["costo"].ToString());
                this.ptotal = Double.Parse(row["total"].ToString());
                this.pregistro = registro;
                this.pcodempresa=codempresa;
                this.pcodtoma = codtoma;
                this.pcodmedida = row["codmedida"].ToString();
                this.pcodalmacen = row["codalmacen"].ToString();
            }
            else
            {
                this.pcodarticulo = "";
                this.pcantidad = 0;
                this.pcosto = 0;
                this.ptotal = 0;
                this.pregistro = 0;
                this.pcodempresa = 0;
                this.pcodtoma = 0;
                this.pcodmedida = "";
                this.pcodalmacen = "";
            }

        }

        public int CantReg(Int32 codtoma, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            DataRow row;
            // count(*) without a GROUP BY yields one row even when the toma has no lines, so the
            // row is read without a null check. The value is the number of lines.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalletoma where codtoma=" + codtoma.ToString()+ " and codempresa=" + codempresa.ToString());
            return Int32.Parse(row["cantreg"].ToString());
        }


        public DataTable ObtenerTodos(Int32 codtoma, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // The article name is fetched for each line from articulo by code and company. top 1
            // keeps the subquery to one value if a code repeats, and a line whose article is
            // missing gets a null name.
            return datos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalletoma.codarticulo and p.codempresa=detalletoma.codempresa),codalmacen,codmedida,cantidad,costo,total,registro FROM detalletoma where  codtoma= " + codtoma.ToString()+ "  and codempresa=" + codempresa.ToString() + " order by registro");

        }
        public Boolean ExisteReg(Int32 registro, String codtoma, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            Int32 reg;
            DataRow row;
            // codtoma arrives here as text and is passed through Comillas into a quoted literal.
            // The method returns true when at least one line has this key.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalletoma where registro=" + registro.ToString() + " and codtoma='" + Comillas(codtoma) + "' and codempresa=" + codempresa.ToString());
            reg = Int32.Parse(row["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts the current field values as a new line. estado and usuario come from the
        /// arguments and are written only here, so Modificar leaves them untouched.
        /// </summary>
        public void Agregar(DateTime fecemis2,string estado, string usuario, String codcliente2)
        {
            // registro 
            DBDatos datos;
            datos = new DBDatos();
            string sentencia;
            // Double.ToString follows the current culture, so the comma is swapped for a point:
            // 12,5 reaches SQL as 12.5 instead of splitting into two values. fecemis2 goes out as
            // yyyyMMdd. fechainc2 copies fechainc from the toma row with the same company and
            // code, and falls back to getdate() when there is no such row or its fechainc is null.
            sentencia = "insert into detalletoma(codarticulo,cantidad,costo,total,registro,codtoma,codempresa,codalmacen,codmedida,fecemis2,fechainc2,estado,usuario) values('"
                + Comillas(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodtoma.ToString() + "," + pcodempresa.ToString() + ",'" + Comillas(pcodalmacen) + "','" + Comillas(pcodmedida)
                 + "','" + fecemis2.ToString("yyyyMMdd")
                + "',isnull((select fechainc from toma where codempresa=" + pcodempresa.ToString() +" and codtoma =" + codtoma.ToString() + "),getdate())"
                + ",'" + Comillas(estado)
                + "','" + Comillas(usuario)
               

                + "')";

            datos.ActualizarTabla(sentencia);

        }
        public void Modificar()
        {
            DBDatos datos;
            datos = new DBDatos();
            string sentencia;

            // The key columns in the SET list receive the same values they are matched on, so this
            // cannot move a line to another key. fecemis2, fechainc2, estado and usuario keep what
            // Agregar wrote.
            sentencia = "update detalletoma set codarticulo='" + Comillas(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codtoma=" + pcodtoma.ToString()
                       + ",codempresa=" + pcodempresa.ToString()
                       + ",codalmacen='" + Comillas(pcodalmacen)
                       + "',codmedida='" + Comillas(pcodmedida)
                       
                       + "' where registro=" + pregistro.ToString() + " and codtoma=" + pcodtoma.ToString()
                       + " and codempresa=" + pcodempresa.ToString();

            datos.ActualizarTabla(sentencia);
        }
        public void Eliminar(Int32 codtoma, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            string sentencia;
            // Removes every line of the codtoma for the company, not a single registro.
            sentencia = "Delete detalletoma where codtoma=" + codtoma.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(sentencia);
        }

    }
}
