/*
 * Holds one import purchase line and moves it to and from DetalleCompraImp, following the same
 * pattern as DetalleCompra: each method opens a DBDatos, builds one SQL text and runs it. The
 * instance fields carry a line between the key constructor or the setters and Agregar, Modificar
 * and ModificarCostoReal. The list methods return lines either by purchase or by the
 * numeroplanillaimp of the CompraImp header. costo and costo2 are separate columns, and
 * ModificarCostoReal copies the in-memory costo into the stored costo2.
 */
using System;
using System.Linq;
using DBAccess;
using System.Data;

namespace Entidades
{
    public class DetalleCompraImp
    {
       private string pcodarticulo;
       private double pcantidad;
       private double pcosto;
       /// <summary>
       /// Second cost column. It is loaded as 0 when NULL, written by Agregar and Modificar, and
       /// replaced with costo by ModificarCostoReal.
       /// </summary>
       private double pcosto2;
       private double ptotal;
       private int pregistro;
       private Int32 pcodcompra;
       private string pcodmedida;
       private string pcodalmacen;
       private string pcodimp;
       private double pporcdescuento;
       private Int32 pcodempresa;
       private string ptipoorigen;
       private Int32 pnroorigen;
       private int prenglonorigen;
       private double ppendiente;
       /// <summary>
       /// Loaded by the key constructor and written by Agregar and Modificar. A null
       /// tipoBaseGalvefen is stored as "".
       /// </summary>
       private string ptipoBaseGalvefen;
       private double pmontoIceGalvefen;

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
            set { pcosto= value; }
        }
        public double costo2
        {
            get { return pcosto2; }
            set { pcosto2 = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal= value; }
        }
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public Int32 codcompra
        {
            get { return pcodcompra; }
            set { pcodcompra = value; }
        }
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida= value; }
        }
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen= value; }
        }
        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp= value; }
        }
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento= value; }
        }
        public Int32 codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { ptipoorigen = value; }
        }
        public Int32 nroorigen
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
            set { ppendiente= value; }
        }

        public string tipoBaseGalvefen
        {
            get { return ptipoBaseGalvefen; }
            set { ptipoBaseGalvefen = value; }
        }

        public double montoIceGalvefen
        {
            get { return pmontoIceGalvefen; }
            set { pmontoIceGalvefen = value; }
        }
        #endregion
        
        public DetalleCompraImp()
        {
        }

        /// <summary>
        /// Loads one import line, including costo2, so Modificar writes back the stored value
        /// unless the caller changes costo2.
        /// </summary>
        public DetalleCompraImp(int registro, int codcompra, int codempresa) 
        {
            DBDatos dbmanager = new DBDatos();
            DataRow fila = dbmanager.RegistroTabla("SELECT codarticulo,cantidad,costo,costo2,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,tipoBaseGalvefen,montoIceGalvefen " +
                                                    " FROM DetalleCompraImp where registro=" + registro + "  and codcompra=" + codcompra + " and codempresa=" + codempresa);

            if (fila != null)
            {
                pcodarticulo =fila["codarticulo"].ToString();
                pcantidad = double.Parse(fila["cantidad"].ToString());
                pcosto = double.Parse(fila["costo"].ToString());
                // The DBNull check makes a NULL costo2 load as 0 instead of making Parse throw.
                // The other numeric columns, montoIceGalvefen included, have no such check and
                // throw FormatException on NULL.
                pcosto2 = fila["costo2"] is DBNull ? 0.00 : double.Parse(fila["costo2"].ToString());
                ptotal = double.Parse(fila["total"].ToString());
                pporcdescuento = double.Parse(fila["porcdescuento"].ToString());
                pregistro = registro;
                pcodempresa =codempresa;
                pcodcompra = codcompra;
                pcodmedida = fila["codmedida"].ToString();
                pcodalmacen = fila["codalmacen"].ToString();
                pcodimp = fila["codimp"].ToString();
                ptipoorigen = fila["tipoorigen"].ToString();
                pnroorigen = int.Parse(fila["nroorigen"].ToString());
                prenglonorigen =  int.Parse(fila["renglonorigen"].ToString());
                ppendiente = double.Parse(fila["pendiente"].ToString());
                ptipoBaseGalvefen = fila["tipoBaseGalvefen"].ToString();
                pmontoIceGalvefen = double.Parse(fila["montoIceGalvefen"].ToString());
            }
            else
            {
                // Miss branch: the key fields are reset to 0 rather than keeping the requested
                // values, and pcosto2 keeps its default of 0.
                pcodarticulo = "";
                pcantidad = 0.00;
                pcosto = 0.00;
                ptotal = 0.00;
                pporcdescuento = 0.00;
                pregistro = 0;
                pcodempresa = 0;
                pcodcompra = 0;
                pcodmedida = "";
                pcodalmacen = "";
                pcodimp = "";
                ptipoorigen = "";
                pnroorigen = 0 ;
                prenglonorigen = 0;
                ppendiente = 0.00;
                ptipoBaseGalvefen = "";
                pmontoIceGalvefen = 0.00;
            }

        }

        /// <summary>
        /// Returns 0 for a purchase with no import lines.
        /// </summary>
        public int CantReg(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            return  int.Parse(dbmanager.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                      " FROM detallecompraImp where codcompra=" + codcompra + " and codempresa=" + codempresa)["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();



            // nombrearticulo comes from a correlated subquery: it is NULL when no article matches,
            // and top 1 picks one row when several match.
            return dbmanager.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detallecompraImp.codarticulo and p.codempresa=detallecompraImp.codempresa),codalmacen,codimp, "+
                                        " porcdescuento,codmedida,cantidad,costo,costo2,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,tipoBaseGalvefen,montoIceGalvefen " +
                                        " FROM detallecompraImp where  codcompra= " + codcompra + "  and codempresa=" + codempresa + " order by registro");
        }

        public DataTable ObtenerTodosPorDUI(string dui, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            // Joins the lines to every CompraImp header with the given numeroplanillaimp, leaving
            // out headers with status ANU. Several purchases can share one planilla value, and the
            // ordering is only by registro within it, so lines from different purchases with the
            // same registro can sit next to each other.
            return dbmanager.DatosTabla("SELECT d.codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=d.codarticulo and p.codempresa=d.codempresa),d.codalmacen,d.codimp, " +
                                        " d.porcdescuento,d.codmedida,d.cantidad,d.costo,d.costo2,d.total,d.tipoorigen,d.nroorigen,d.renglonorigen,d.pendiente,d.registro,d.tipoBaseGalvefen,d.montoIceGalvefen " +
                                        " FROM detallecompraImp d,CompraImp co where  d.codempresa=" + codempresa + " and co.codempresa=" + codempresa + " and co.numeroplanillaimp='" + Escapar(dui) +  "' and d.codcompra=co.codcompra and co.[status]<>'ANU' order by co.numeroplanillaimp ,d.registro");
        }

        /// <summary>
        /// codcompra is text and is quoted; the server converts it to match the column. The result
        /// is true when at least one row matches.
        /// </summary>
        public bool ExisteReg(int registro,string codcompra, int codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            if (int.Parse(dbmanager.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                    " FROM detallecompraImp where registro=" + registro + " and codcompra='" + Escapar(codcompra) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;

            }
            return false;
        }
        #region Agregar, modificar, eliminar
        /// <summary>
        /// Inserts every column, including costo2 and the two GALVEFEN fields. A null tipoBaseGalvefen is
        /// stored as an empty string.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "insert into detallecompraImp(codarticulo,cantidad,costo,costo2,total,registro,codcompra,codempresa,codalmacen,codmedida,codimp,porcdescuento,tipoorigen,nroorigen,renglonorigen,pendiente,tipoBaseGalvefen,montoIceGalvefen) " +
                             " values('" + Escapar(pcodarticulo) + "'," + pcantidad.ToString().Replace(',', '.') + "," + pcosto.ToString().Replace(',', '.') + "," + pcosto2.ToString().Replace(',', '.') + "," + ptotal.ToString().Replace(',', '.') + "," + pregistro +
                             "," + pcodcompra + "," + pcodempresa + ",'" + Escapar(pcodalmacen)+"','" + Escapar(pcodmedida) + "','" + Escapar(pcodimp) + "'," + pporcdescuento.ToString().Replace(',', '.') +
                             ",'" + Escapar(ptipoorigen) + "'," + pnroorigen + "," + prenglonorigen + "," + ppendiente.ToString().Replace(',', '.') + ",'" + (ptipoBaseGalvefen ?? "").Replace("'","''") + "'," + pmontoIceGalvefen.ToString().Replace(',','.') + ")";
            dbmanager.ActualizarTabla(comando);
        }

        /// <summary>
        /// Finds the row by the key fields and rewrites them with the same values. Unlike
        /// DetalleCompra.Modificar, this also writes costo2 and both Galvefen columns. pendiente is
        /// not in the SET list and keeps its stored value.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "update detallecompraImp set codarticulo='" + Escapar(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(',', '.') + ",costo=" + pcosto.ToString().Replace(',', '.') +
                             ",costo2=" + pcosto2.ToString().Replace(',', '.') +
                             ",total=" + ptotal.ToString().Replace(',', '.') + ",registro=" + pregistro + ",codcompra=" + pcodcompra + ",codempresa=" + pcodempresa +
                             ",codalmacen='" + Escapar(pcodalmacen) + "',codmedida='" + Escapar(pcodmedida) + "' ,codimp='" + Escapar(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(',', '.') + " ,tipoorigen='" + Escapar(ptipoorigen) +
                             "' ,nroorigen=" + pnroorigen + ",renglonorigen='" + prenglonorigen + "',tipoBaseGalvefen='" + (ptipoBaseGalvefen ?? "").Replace("'","''") + "',montoIceGalvefen=" + pmontoIceGalvefen.ToString().Replace(',','.') + 
                             " where registro=" + pregistro + " and codcompra=" + pcodcompra + " and codempresa=" + pcodempresa; 
                             
            dbmanager.ActualizarTabla(comando);
        }

        /// <summary>
        /// Needs only the key fields and costo. The in-memory costo is written into the costo2
        /// column; for example, costo 15.75 makes costo2 15.75, and the stored costo column is left
        /// as it is.
        /// </summary>
        public void ModificarCostoReal()
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "update detallecompraImp set costo2=" + pcosto.ToString().Replace(',', '.') +
                             " where registro=" + pregistro + " and codcompra=" + pcodcompra + " and codempresa=" + pcodempresa; 
                             
            dbmanager.ActualizarTabla(comando);
        }

        /// <summary>
        /// Deletes every import line of the given purchase and ignores the instance fields.
        /// </summary>
        public void Eliminar(Int32 codcompra, Int32 codempresa)
        {
            DBDatos dbmanager = new DBDatos();
            string comando = "Delete detallecompraImp where codcompra=" + codcompra + " and codempresa=" + codempresa;
            dbmanager.ActualizarTabla(comando);
        }
        #endregion 

        /// <summary>
        /// Doubles apostrophes and maps null to "", so a value such as D'Arco stays inside its SQL
        /// literal as D''Arco.
        /// </summary>
        private static string Escapar(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }

}
