/*
 * Maps rows of the DetalleRequisicion table to objects and back, where one instance holds one
 * requisition line keyed by registro, codrequisicion and codempresa. It follows the same pattern
 * as DetalleOrden: a keyed constructor loads a row, Agregar and Modificar write the fields as
 * concatenated SQL, and query methods return DataTables. ObtenerTodos2 adds stock and measure
 * lookups for each line, and ObtenerReposiscion delegates to a stored procedure. Fields reach the
 * database only when a write method is called.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// One requisition line held in memory; the write methods read the private fields directly.
    /// </summary>
    public class DetalleRequisicion
    {
        /// <summary>
        /// Each field backs the property with the same name minus the leading p.
        /// </summary>
        private string pcodarticulo;
        private double pcantidad;
        private double pcosto;
        private double ptotal;
        private int pregistro; 
        private int pcodrequisicion;
        private string pcodmedida;
        private string pcodalmacen;
        private string pcodimp;
        private double pporcdescuento;
        private int pcodempresa;
        private string ptipoorigen;
        private int pnroorigen;
        private int prenglonorigen;
        private double ppendiente;
        private double pcostoiva;
        private double ptotaliva;
        #region Propiedades

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        public double cantidad
        {
            get { return pcantidad; }
            set { pcantidad = value; }
        }
        public double costo
        {
            get { return pcosto; }
            set { pcosto = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public int codrequisicion
        {
            get { return pcodrequisicion; }
            set { pcodrequisicion = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }

        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp = value; }
        }
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { ptipoorigen = value; }
        }
        public int nroorigen
        {
            get { return pnroorigen; }
            set { pnroorigen = value; }
        }
        public int renglonorigen
        {
            get { return prenglonorigen; }
            set { prenglonorigen = value; }
        }
        public double pendiente
        {
            get { return ppendiente; }
            set { ppendiente = value; }
        }
        public double costoiva
        {
            get { return pcostoiva; }
            set { pcostoiva = value; }
        }
        public double totaliva
        {
            get { return ptotaliva; }
            set { ptotaliva = value; }
        }
        #endregion

        #region Constructor
        public DetalleRequisicion()
        {

        }
        /// <summary>
        /// Loads one line by its three-part key, or resets the fields when nothing matches.
        /// </summary>
        public DetalleRequisicion(int registro, int codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // The key values are integers and are concatenated unquoted into the WHERE clause.
            DataRow fila = datos.RegistroTabla("SELECT codarticulo,cantidad,costo,total,registro,codrequisicion,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,costoiva,totaliva FROM DetalleRequisicion where registro=" + registro + "  and codrequisicion=" + codrequisicion + " and codempresa=" + codempresa + "");
            if (fila != null)
            {
                pcodarticulo = fila["codarticulo"].ToString();
                // Apart from costoiva and totaliva, the numeric columns must be non-NULL, because
                // their empty text would not parse.
                pcantidad = double.Parse(fila["cantidad"].ToString());
                pcosto = double.Parse(fila["costo"].ToString());
                ptotal = double.Parse(fila["total"].ToString());
                pporcdescuento = double.Parse(fila["porcdescuento"].ToString());
                // The key fields come from the arguments, which equal the row's values because the
                // WHERE clause filtered on them.
                pregistro = registro;
                pcodempresa = codempresa;
                pcodrequisicion = codrequisicion;
                pcodmedida = fila["codmedida"].ToString();
                pcodalmacen = fila["codalmacen"].ToString();
                pcodimp = fila["codimp"].ToString();
                ptipoorigen = fila["tipoorigen"].ToString();
                pnroorigen = int.Parse(fila["nroorigen"].ToString());
                prenglonorigen = int.Parse(fila["renglonorigen"].ToString());
                // costoiva and totaliva are read from the row as well; a NULL in either of them
                // leaves its default of 0 after loading.
                ppendiente = double.Parse(fila["pendiente"].ToString());
                pcostoiva = fila["costoiva"] == DBNull.Value ? 0 : double.Parse(fila["costoiva"].ToString());
                ptotaliva = fila["totaliva"] == DBNull.Value ? 0 : double.Parse(fila["totaliva"].ToString());
            }
            else
            {
                // Not-found branch: strings become "" and numbers 0. costoiva and totaliva are not
                // reset here and keep their default of 0 on a new object.
                pcodarticulo = "";
                pcantidad = 0;
                pcosto = 0;
                ptotal = 0;
                pporcdescuento = 0;
                pregistro = 0;
                pcodempresa = 0;
                pcodrequisicion = 0;
                pcodmedida = "";
                pcodalmacen = "";
                pcodimp = "";
                ptipoorigen = "";
                pnroorigen = 0;
                prenglonorigen = 0;
                ppendiente = 0;
            }
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Same helper as in DetalleOrden: null becomes "" and each single quote is doubled for use
        /// inside a quoted SQL literal.
        /// </summary>
        private static string Texto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns the number of lines in the requisition, which is 0 when it has none.
        /// </summary>
        public int CantReg(int codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleRequisicion where codrequisicion=" + codrequisicion + " and codempresa=" + codempresa + "")["cantreg"].ToString());
        }

        /// <summary>
        /// One row per line, ordered by registro, with nombrearticulo looked up in articulo for the
        /// same company; it is NULL when no article matches.
        /// </summary>
        public DataTable ObtenerTodos(int codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleRequisicion.codarticulo and p.codempresa=detalleRequisicion.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,costoiva,totaliva FROM detalleRequisicion where  codrequisicion= " + codrequisicion + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// Returns one row per line with article data gathered by correlated subqueries, each
        /// wrapped in isnull so a missing match gives '' or 0.
        /// </summary>
        public DataTable ObtenerTodos2(int codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // stockventa and stockcompra read STAlma for two fixed warehouse codes. Factor is the
            // contenido of the base measure, and Standard is the contenido of a fixed measure
            // code. stockcomprome sums pendiente over every requisition of the company for that
            // article, not just this one. costo is returned as costo1, and with no ORDER BY the
            // row order is left to the server.
            return datos.DatosTabla(" select   'estado'          = isnull((select estado      from Articulo       where codempresa = " + codempresa + " and codarticulo=detre.codarticulo ),''),codarticulo, 'nombre'          = isnull((select nombre      from Articulo       where codempresa = " + codempresa + " and codarticulo = detre.codarticulo), ''),codmedida,cantidad,codimp,costo as costo1, 'stockactual'     = isnull((select stockactual from Articulo       where codempresa = " + codempresa + " and codarticulo = detre.codarticulo),0), 'stockventa'      = isnull((select stockactual from STAlma         where codempresa = " + codempresa + " and codarticulo = detre.codarticulo and codalmacen = 'a1'),0), 'stockcompra'     = isnull((select stockactual from STAlma         where codempresa = " + codempresa + " and codarticulo = detre.codarticulo and codalmacen = 'b1'),0), 'Factor'          = isnull((select contenido   from articulomedida where codempresa = " + codempresa + " and codarticulo = detre.codarticulo and esbase = 1),0),  'Standard'        = isnull((select contenido   from articulomedida where codempresa = " + codempresa + " and codarticulo = detre.codarticulo and codmedida = 'stan'), 0), 'stockcomprome'   = isnull((select sum(pendiente) as pendiente from DetalleRequisicion where codempresa = " + codempresa + " and codarticulo = detre.codarticulo),0), 'codigopedido'    = isnull((select nrocontrol  from Requisicion    where codempresa = " + codempresa + " and codrequisicion=detre.codrequisicion), ''), 'proveedor_'      = isnull((select codproveedor from proveedor where codempresa = " + codempresa + " and codproveedor=(select codproveedor from requisicion where codrequisicion=detre.codrequisicion and codempresa=" + codempresa + ")), '')   from DetalleRequisicion detre where codempresa = " + codempresa + " and codrequisicion = " + codrequisicion + "");
        }

        /// <summary>
        /// Runs spCrearRequisicionReposicion with the company, the provider and tipodecosto in that
        /// order; the columns returned are whatever the procedure produces.
        /// </summary>
        public DataTable ObtenerReposiscion(int codempresa, string codproveedor, int tipodecosto)
        {
            DBDatos datos = new DBDatos();
            // The provider code is escaped and quoted, while the two integers are passed as they
            // are.
            return datos.DatosTabla("exec spCrearRequisicionReposicion " + codempresa + ", '" + Texto(codproveedor) + "'," + tipodecosto + "");
        }

        /// <summary>
        /// Rows for a selection grid: seleccion is a decimal(18,4) zero for the caller to fill.
        /// Unlike DetalleOrden, pendiente is the stored value here.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleRequisicion.codarticulo and p.codempresa=detalleRequisicion.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,costo,total,pendiente FROM detalleRequisicion where  codrequisicion= " + codrequisicion + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// codrequisicion arrives as a string and is escaped and quoted. The result is true for any
        /// count above zero.
        /// </summary>
        public bool ExisteReg(int registro, string codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleRequisicion where registro=" + registro + " and codrequisicion='" + Texto(codrequisicion) + "' and codempresa=" + codempresa + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the 17 listed columns from the fields; each double has its decimal comma
        /// replaced by a point, e.g. "3,75" becomes "3.75".
        /// </summary>
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            string consulta = "insert into detalleRequisicion(codarticulo,cantidad,costo,total,registro,codrequisicion,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,costoiva,totaliva) values('" + Texto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro + "," + pcodrequisicion + "," + pcodempresa + ",'" + Texto(pcodalmacen) + "','" + Texto(pcodmedida) + "','" + Texto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + ",'" + Texto(ptipoorigen) + "'," + pnroorigen + "," + prenglonorigen + "," + ppendiente.ToString().Replace(",", ".") + "," + pcostoiva.ToString().Replace(",", ".") + "," + ptotaliva.ToString().Replace(",", ".") + ")";
            datos.ActualizarTabla(consulta);
        }
        /// <summary>
        /// Rewrites one line found by the key in the fields. Unlike DetalleOrden.Modificar, it also
        /// updates costoiva and totaliva, but pendiente keeps its stored value. If no row matches,
        /// nothing changes.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            // The key columns are set to the same values used in the WHERE clause, so the row
            // keeps its identity.
            string consulta = "update detalleRequisicion set codarticulo='" + Texto(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro + ",codrequisicion=" + pcodrequisicion + ",codempresa=" + pcodempresa + ",codalmacen='" + Texto(pcodalmacen) + "',codmedida='" + Texto(pcodmedida) + "' ,codimp='" + Texto(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ",tipoorigen='" + Texto(ptipoorigen) + "' ,nroorigen=" + pnroorigen + ",renglonorigen='" + prenglonorigen + "'," +
                "costoiva=" + pcostoiva.ToString().Replace(",", ".") + ",totaliva=" + ptotaliva.ToString().Replace(",", ".") + " where registro=" + pregistro + " and codrequisicion=" + pcodrequisicion + " and codempresa=" + pcodempresa + "";
            datos.ActualizarTabla(consulta);
        }
        /// <summary>
        /// Deletes every line of the given requisition for that company, not a single registro.
        /// </summary>
        public void Eliminar(int codrequisicion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string consulta = "Delete detalleRequisicion where codrequisicion=" + codrequisicion + " and codempresa=" + codempresa + "";
            datos.ActualizarTabla(consulta);
        }
        #endregion
    }
}
