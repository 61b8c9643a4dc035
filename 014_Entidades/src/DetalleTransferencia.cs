/*
 * Keeps one DetalleTransferencia row in memory and moves it to and from the database by building
 * SQL text for a new DBDatos in each method. A line is keyed by registro, codtransferencia and
 * codempresa. The loading constructor, Modificar, ModificarOP and ExisteReg work on one line,
 * while CantReg, Eliminar and the four list queries cover every line of one codtransferencia. The
 * list queries return the same lines in different shapes, adding constant columns that start at
 * fixed values. Each line carries two warehouse codes, codalmacen and codalmacenD, and both are
 * saved and loaded with the rest.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class DetalleTransferencia
    {

        //Privados
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        private int pregistro;
        private int pcodtransferencia;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodalmacenD;
        /// <summary>
        /// Free text kept in the aux column. Agregar and Modificar write it with the whole line,
        /// and ModificarOP can overwrite it on its own.
        /// </summary>
        private string paux;
        private int pcodempresa;

        //Publicos

        public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }
        public double cantidad { get { return pcantidad; } set { pcantidad = value; } }
        public double costo { get { return pcosto; } set { pcosto = value; } }
        public double total { get { return ptotal; } set { ptotal = value; } }
        public int registro { get { return pregistro; } set { pregistro = value; } }
        public int codtransferencia { get { return pcodtransferencia; } set { pcodtransferencia = value; } }
        public string codmedida { get { return pcodmedida; } set { pcodmedida = value; } }
        public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }
        public string codalmacenD { get { return pcodalmacenD; } set { pcodalmacenD = value; } }
        public string aux { get { return paux; } set { paux = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }



        /// <summary>
        /// Escapes single quotes by doubling them for use inside a quoted literal, e.g. a'b becomes
        /// a''b. A null value becomes an empty string.
        /// </summary>
        private static string Comillas(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public DetalleTransferencia()
        {


        }

        /// <summary>
        /// Loads one line. registro, codtransferencia and codempresa are taken from the arguments
        /// and the other columns from the row. When RegistroTabla returns null, the keys, amounts
        /// and codes are reset to 0 or empty.
        /// </summary>
        public DetalleTransferencia(int registro, int codtransferencia,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            DataRow row;
            row = datos.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codtransferencia,codempresa,codalmacen,codalmacenD,codmedida,aux FROM DetalleTransferencia where registro=" + registro.ToString() + "  and codtransferencia=" + codtransferencia.ToString()+ " and codempresa=" + codempresa.ToString());
            if (row != null)
            {
                this.pcodarticulo = row["codarticulo"].ToString();
                this.pcantidad = Double.Parse(row["cantidad"].ToString());
                this.pcosto = Double.Parse(row["costo"].ToString());
                this.ptotal = Double.Parse(row["total"].ToString());
                this.pregistro = registro;
                this.pcodempresa=codempresa;
                this.pcodtransferencia = codtransferencia;
                this.pcodmedida = row["codmedida"].ToString();
                this.pcodalmacen = row["codalmacen"].ToString();
                this.pcodalmacenD = row["codalmacenD"].ToString();
                this.paux = row["aux"].ToString();
            }
            else
            {
                this.pcodarticulo = "";
                this.pcantidad = 0;
                this.pcosto = 0;
                this.ptotal = 0;
                this.pregistro = 0;
                this.pcodempresa = 0;
                this.pcodtransferencia = 0;
                this.pcodmedida = "";
                this.pcodalmacen = "";
                this.pcodalmacenD = "";
            }

        }

        public int CantReg(Int32 codtransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            DataRow row;
            // The aggregate always returns one row, so the count of lines for the codtransferencia
            // can be read directly, and it is 0 for none.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleTransferencia where codtransferencia=" + codtransferencia.ToString()+ " and codempresa=" + codempresa.ToString());
            return Int32.Parse(row["cantreg"].ToString());
        }


        public DataTable ObtenerTodos(Int32 codtransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // Lists every line with its article name looked up by code and company, both warehouse
            // codes and aux, in registro order. A line with no matching article gets a null name.
            return datos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleTransferencia.codarticulo and p.codempresa=DetalleTransferencia.codempresa),codalmacen,codalmacenD,codmedida,cantidad,costo,total,registro, aux FROM DetalleTransferencia where  codtransferencia= " + codtransferencia.ToString()+ "  and codempresa=" + codempresa.ToString() + " order by registro");

        }

        public DataTable ObtenerTodosParaBuscar(Int32 codTransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // seleccion is cast to decimal(18,4) so the column is typed decimal rather than
            // integer, although it starts at 0. pendiente is a plain 0. codalmacenD and aux are
            // left out of this shape.
            return datos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleTransferencia.codarticulo and p.codempresa=DetalleTransferencia.codempresa), codalmacen, codmedida,cantidad,costo,total,0 as pendiente  FROM DetalleTransferencia   where  codTransferencia= " + codTransferencia.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");

        }

        public DataTable ObtenerParaConfirmar(Int32 codtransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();

            // Each row starts with cantidad_recibida equal to cantidad_enviada, recibido at bit 1
            // and an empty observacion typed varchar(200). For example, a line with cantidad 4
            // comes back with 4 in both quantity columns. The int arguments are concatenated
            // directly, which gives the same text as ToString.
            return datos.DatosTabla(
                "SELECT registro, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleTransferencia.codarticulo and p.codempresa=DetalleTransferencia.codempresa)," +
                "codmedida, cantidad as cantidad_enviada,convert(decimal(18,4), cantidad) as cantidad_recibida,convert(bit, 1) as recibido,convert(varchar(200), '') as observacion,costo " +
                "FROM DetalleTransferencia " +
                "WHERE codtransferencia=" + codtransferencia + " and codempresa=" + codempresa + " " +
                "ORDER BY registro");
        }


        public Boolean ExisteReg(Int32 registro, String codtransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            Int32 reg;
            DataRow row;
            // codtransferencia arrives as text and goes through Comillas into a quoted literal.
            // The result is true when at least one line has this key.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleTransferencia where registro=" + registro.ToString() + " and codtransferencia='" + Comillas(codtransferencia) + "' and codempresa=" + codempresa.ToString());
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

        public DataTable ObtenerTodosParaBuscar3(Int32 codTransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // Same lines as ObtenerTodosParaBuscar, but costo is returned under the name precio.
            // Each row also gains codimp from its article (null when the article is missing) and a
            // porcdescuento fixed at 0.
            return datos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleTransferencia.codarticulo and p.codempresa=DetalleTransferencia.codempresa),codalmacen,codimp =(select top 1 codimp from articulo where codempresa=DetalleTransferencia.codempresa and codarticulo=DetalleTransferencia.codarticulo),0 as porcdescuento,codmedida,cantidad,costo as precio,total,0 as pendiente      FROM DetalleTransferencia where  codTransferencia= " + codTransferencia.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");

        }

        /// <summary>
        /// Inserts the current fields as a new line. estado, usuario and codcliente2 come from the
        /// arguments and are written only here.
        /// </summary>
        public void Agregar(DateTime fecemis2,string estado, string usuario, String codcliente2)
        {
            // registro 
            DBDatos datos;
            datos = new DBDatos();
            
            string sentencia;
            // Amounts get a point as decimal separator whatever the culture, e.g. 3,75 becomes
            // 3.75. fecemis2 is written as yyyyMMdd. fechainc2 copies fechainc from the
            // transferencia row with the same company and code, or uses getdate() when that row is
            // missing or its fechainc is null.
            sentencia = "insert into DetalleTransferencia(codarticulo,cantidad,costo,total,registro,codtransferencia,codempresa,codalmacen,codalmacenD,codmedida,fecemis2,fechainc2,estado,usuario,codcliente2,aux) values("

                + "'" + Comillas(pcodarticulo)
                + "'," + pcantidad.ToString().Replace(",", ".")
                + "," + pcosto.ToString().Replace(",", ".")
                + "," + ptotal.ToString().Replace(",", ".")
                + "," + pregistro.ToString()
                + "," + pcodtransferencia.ToString()
                + "," + pcodempresa.ToString()
                + ",'" + Comillas(pcodalmacen)
                + "','" + Comillas(pcodalmacenD)
                + "','" + Comillas(pcodmedida)
                + "','" + fecemis2.ToString("yyyyMMdd")
                + "',isnull((select fechainc from transferencia where codempresa=" + pcodempresa.ToString() + " and codtransferencia =" + pcodtransferencia.ToString()
                + "),getdate())"
                + ",'" + Comillas(estado)
                + "','" + Comillas(usuario)
                + "','" + Comillas(codcliente2)
                + "','" + Comillas(paux) + "'"
                +")";

            datos.ActualizarTabla(sentencia);

        }
        public void Modificar()
        {
            DBDatos datos;
            datos = new DBDatos();
            string sentencia;

            // Rewrites every column of the line matched by the current key. The key columns in SET
            // get the same values as the WHERE, so the key cannot change here. fecemis2,
            // fechainc2, estado, usuario and codcliente2 keep what Agregar stored.
            sentencia = "update DetalleTransferencia set codarticulo='" + Comillas(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codtransferencia=" + pcodtransferencia.ToString()
                        + ",codempresa=" + pcodempresa.ToString()
                        + ",codalmacen='" + Comillas(pcodalmacen)
                        + "',codalmacenD='" + Comillas(pcodalmacenD)
                        + "',codmedida='" + Comillas(pcodmedida)
                        + "',aux='" + Comillas(paux)
                        + "' where registro=" + pregistro.ToString()+" and codtransferencia=" + pcodtransferencia.ToString()
                        + " and codempresa=" + pcodempresa.ToString();

            datos.ActualizarTabla(sentencia);
        }

        public void ModificarOP(String op, int registro, Int32 codtransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            string sentencia;
            // Changes only aux on one line. The key comes from the arguments instead of the
            // fields, so no line has to be loaded first.
            sentencia = "update DetalleTransferencia set aux='" + Comillas(op) + "' where registro=" + registro.ToString() + " and codtransferencia=" + codtransferencia.ToString()
                        + " and codempresa=" + codempresa.ToString();

            datos.ActualizarTabla(sentencia);
        }

        public void Eliminar(Int32 codtransferencia, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            string sentencia;
            // Deletes every line of the codtransferencia for the company at once.
            sentencia = "Delete DetalleTransferencia where codtransferencia=" + codtransferencia.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(sentencia);
        }

    }
}
