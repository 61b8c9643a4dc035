/*
 * Maps one row of the detalleHojadeProduccion table onto an object and back, building each SQL
 * statement as concatenated text that a new DBDatos instance runs on every call. The keyed
 * constructor loads a single line by registro, sheet code and company, and Agregar and Modificar
 * write the object's fields back. CantReg, the two list methods, ExisteReg and Eliminar work only
 * from their arguments and leave the object's state alone. Text values pass through Texto and
 * doubles have any comma turned into a dot before they enter the SQL.
 */
using System;
using System.Data;
using DBAccess;
namespace Entidades
{
    public class DetalleHojadeProduccion
    {
        private string pcodarticulo;
        private double pcantidad;
        private double pcantidadf;
        private double pcosto;
        private double ptotal;
        private int pregistro;
        private int pcodHojadeProduccion;
        private string pcodmedida;
        private string pcodalmacen;
        private int pcodempresa;
        private string ptipoMovimiento;
        private double ppesoneto;
        private double ppesobruto;
        /// <summary>
        /// Extra line attributes beyond quantities and costs. The keyed constructor fills all of
        /// them, and Agregar writes all of them except fechainc2, which it takes from the server
        /// clock instead.
        /// </summary>
        private DateTime pfecemis2; private DateTime pfechainc2; private string pestado; private string pusuario; private string pcodcliente2; private int pcolor; private int plotemarcado; private string ptalla; private string ptallaM;
        public DateTime fecemis2 { get { return pfecemis2; } set { pfecemis2 = value; } } public DateTime fechainc2 { get { return pfechainc2; } set { pfechainc2 = value; } }
        public string estado { get { return pestado; } set { pestado = value; } } public string usuario { get { return pusuario; } set { pusuario = value; } } public string codcliente2 { get { return pcodcliente2; } set { pcodcliente2 = value; } } public int color { get { return pcolor; } set { pcolor = value; } }
        public int lotemarcado { get { return plotemarcado; } set { plotemarcado = value; } } public string talla { get { return ptalla; } set { ptalla = value; } } public string tallaM { get { return ptallaM; } set { ptallaM = value; } }
        public string codarticulo { set { pcodarticulo = value; }
            get { return pcodarticulo; } }
        public double cantidad { set { pcantidad = value; }
            get { return pcantidad; } }
        public double cantidadf { set { pcantidadf = value; }
            get { return pcantidadf; } }
        public double costo { set { pcosto = value; }
            get { return pcosto; } }
        public double total { set { ptotal = value; }
            get { return ptotal; } }
        public int registro { set { pregistro = value; }
            get { return pregistro; } }
        public int codHojadeProduccion { set { pcodHojadeProduccion = value; }
            get { return pcodHojadeProduccion; } }
        public string codmedida { set { pcodmedida = value; }
            get { return pcodmedida; } }
        public string codalmacen { set { pcodalmacen = value; }
            get { return pcodalmacen; } }
        public string tipoMovimiento { set { ptipoMovimiento = value; }
            get { return ptipoMovimiento; } }
        public int codempresa { set { pcodempresa = value; }
            get { return pcodempresa; } }
        public double pesoneto { set { ppesoneto = value; } get { return ppesoneto; } }
        public double pesobruto { set { ppesobruto = value; } get { return ppesobruto; } }
        /// <summary>
        /// Prepares text for a single-quoted SQL literal by doubling each apostrophe, so a'b is
        /// written as 'a''b'. A null becomes empty text, so the literal is written as '' and no
        /// null reference is hit.
        /// </summary>
        private static string Texto(string valor) { return valor == null ? "" : valor.Replace("'", "''"); }
        public DetalleHojadeProduccion() { }
        /// <summary>
        /// Loads the line whose registro, sheet code and company all match. If the lookup yields no
        /// row, every field is reset to fixed values instead of throwing, so a miss shows as
        /// registro 0 and an empty codarticulo.
        /// </summary>
        public DetalleHojadeProduccion(int registro, int codHojadeProduccion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            DataRow fila = dbdatos.RegistroTabla("SELECT codarticulo,cantidad,cantidadf,costo,total,registro,codHojadeProduccion,codempresa,codalmacen,codmedida,pesoneto,pesobruto,fechainc2,fecemis2,estado,usuario,codcliente2,color,lotemarcado,talla,tallaM FROM DetalleHojadeProduccion where registro=" + registro.ToString() + "  and codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (fila != null)
            {
                // Numbers are read back as text and parsed with double.Parse under the current
                // culture, the same culture the column's ToString used, so the value round-trips.
                // A NULL column gives empty text, which double.Parse rejects with a
                // FormatException.
                pcodarticulo = fila["codarticulo"].ToString(); pcantidad = double.Parse(fila["cantidad"].ToString()); pcantidadf = double.Parse(fila["cantidadf"].ToString());
                pcosto = double.Parse(fila["costo"].ToString()); ptotal = double.Parse(fila["total"].ToString()); ppesoneto = double.Parse(fila["pesoneto"].ToString()); ppesobruto = double.Parse(fila["pesobruto"].ToString());
                pregistro = registro; pcodempresa = codempresa; pcodHojadeProduccion = codHojadeProduccion; pcodmedida = fila["codmedida"].ToString();
                // A NULL date reads as empty text, and the fixed literal date is used in its place
                // so the DateTime field always holds a value.
                pcodalmacen = fila["codalmacen"].ToString(); if (fila["fechainc2"].ToString() == "") { pfechainc2 = Convert.ToDateTime("01/01/2000"); } else { pfechainc2 = Convert.ToDateTime(fila["fechainc2"].ToString()); }
                if (fila["fecemis2"].ToString() == "") { pfecemis2 = Convert.ToDateTime("01/01/2000"); } else { pfecemis2 = Convert.ToDateTime(fila["fecemis2"].ToString()); } pestado = fila["estado"].ToString();
                pusuario = fila["usuario"].ToString(); pcodcliente2 = fila["codcliente2"].ToString(); pcolor = int.Parse(fila["color"].ToString());
                plotemarcado = int.Parse(fila["lotemarcado"].ToString()); ptalla = fila["talla"].ToString(); ptallaM = fila["tallaM"].ToString();
            }
            else
            {
                // When no row matches, strings become empty, numbers become 0 and both dates take
                // the fixed literal date. Only color starts at 48 rather than 0.
                pcodarticulo = ""; pcantidad = 0; pcantidadf = 0; pcosto = 0; ptotal = 0; ppesoneto = 0; ppesobruto = 0; pregistro = 0; pcodempresa = 0;
                pcodHojadeProduccion = 0; pcodmedida = ""; pcodalmacen = ""; pfechainc2 = Convert.ToDateTime("01/01/2000"); pfecemis2 = Convert.ToDateTime("01/01/2000");
                pestado = ""; pusuario = ""; pcodcliente2 = ""; pcolor = 48; plotemarcado = 0; ptalla = ""; ptallaM = "";
            }
        }
        public int CantReg(int codHojadeProduccion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos(); DataRow fila;
            // Counts every line of the sheet for the company, whatever its tipoMovimiento.
            // count(*) yields 0 when nothing matches, so the returned row always carries a number
            // for int.Parse.
            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleHojadeProduccion where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString() + "");
            return int.Parse(fila["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codHojadeProduccion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            // Lists only lines with tipoMovimiento 'S', ordered by registro, so CantReg can exceed
            // this table's row count. nombrearticulo comes from the first article with the same
            // code and company, and is NULL when no article matches.
            return dbdatos.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=detalleHojadeProduccion.codarticulo and p.codempresa=detalleHojadeProduccion.codempresa), codalmacen,codmedida,cantidad,cantidadf,costo,total,registro,pesobruto,pesoneto  FROM detalleHojadeProduccion where  codHojadeProduccion= " + codHojadeProduccion.ToString() + "  and codempresa=" + codempresa.ToString() + " and tipoMovimiento='S' order by registro");
        }
        public DataTable ObtenerTodosParaBuscar(int codhojadeproduccion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            // Reads HojadeProduccion itself rather than its lines, keeping rows with facturada = 0
            // and tipoMovimiento 'S'. Each row takes the shape of the note search lists. registro
            // is the constant 1 and seleccion a decimal 0. precio, porcdescuento, pendiente and
            // totalsindesc are 0. cantidad comes from cantidadprod and total from costototal.
            // codimp and codmedida are looked up on the matching article.
            return dbdatos.DatosTabla("SELECT 1 as registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=HojadeProduccion.codarticulo and p.codempresa=HojadeProduccion.codempresa),codalmacen,'codimp'=( select top 1 codimp from Articulo art where art.codarticulo=HojadeProduccion.codarticulo and art.codempresa=HojadeProduccion.codempresa ),0 as porcdescuento,'codmedida'=( select top 1 codmedida from Articulo art where art.codarticulo=HojadeProduccion.codarticulo and art.codempresa=HojadeProduccion.codempresa ),cantidadprod as cantidad,0 as precio,costototal as total,0 as pendiente,0 as totalsindesc FROM HojadeProduccion where facturada=0 and codhojadeproduccion= " + codhojadeproduccion.ToString() + "  and codempresa=" + codempresa.ToString() + " and tipoMovimiento='S' order by registro");
        }
        public bool ExisteReg(int registro, string codHojadeProduccion, int codempresa)
        {
            DBDatos dbdatos = new DBDatos(); DataRow fila; int cantReg;
            // The sheet code arrives as text, so it is escaped and quoted, unlike the numeric
            // keys. Any count above 0 gives true; a key stored twice counts 2 and still returns
            // true.
            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detalleHojadeProduccion where registro=" + registro.ToString() + " and codHojadeProduccion='" + Texto(codHojadeProduccion) + "' and codempresa=" + codempresa.ToString() + "");
            cantReg = int.Parse(fila["cantreg"].ToString());
            if (cantReg > 0) { return true; } else { return false; }
        }
        /// <summary>
        /// Inserts a new row from the current fields. fechainc2 is set by the server's getdate(),
        /// so whatever the object holds in fechainc2 is not written. ExisteReg is the separate way
        /// to learn whether the key is already taken.
        /// </summary>
        public void Agregar()
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // double.ToString follows the current culture; where the decimal mark is a comma, 12,5
            // would read in SQL as two values, so the comma is swapped for a dot and 12.5 is
            // written. fecemis2 is written as yyyyMMdd, a date-only format SQL Server reads the same
            // way whatever the culture.
            strSQL = "insert into detalleHojadeProduccion(codarticulo,cantidad,cantidadf,costo,total,registro,codHojadeProduccion,codempresa,codalmacen,codmedida,tipoMovimiento,pesoneto,pesobruto,fecemis2,fechainc2,estado,usuario,codcliente2,color,lotemarcado,talla,tallaM) values('" + Texto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pcantidadf.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodHojadeProduccion.ToString() + "," + pcodempresa.ToString() + ",'" + Texto(pcodalmacen) + "','" + Texto(pcodmedida) + "','" + Texto(ptipoMovimiento) + "'," + ppesoneto.ToString().Replace(",", ".") + "," + ppesobruto.ToString().Replace(",", ".") + ",'" + pfecemis2.ToString("yyyyMMdd") + "',getdate(),'" + Texto(pestado) + "','" + Texto(pusuario) + "','" + Texto(pcodcliente2) + "'," + pcolor.ToString() + "," + plotemarcado.ToString() + ",'" + Texto(ptalla) + "','" + Texto(ptallaM) + "')";
            dbdatos.ActualizarTabla(strSQL);
        }
        public void Modificar()
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // Targets the row matching the current registro, sheet code and company. Because the
            // SET clause writes those same values back, changing them selects a different row
            // rather than re-keying one. Only the article, quantities, cost, total, warehouse,
            // unit and tipoMovimiento are written. Weights, dates, estado, usuario, cliente,
            // color, lote and sizes stay as stored.
            strSQL = "update detalleHojadeProduccion set codarticulo='" + Texto(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",cantidadf=" + pcantidadf.ToString().Replace(",", ".") + ",costo=" + pcosto.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codHojadeProduccion=" + pcodHojadeProduccion.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + Texto(pcodalmacen) + "',codmedida='" + Texto(pcodmedida) + "',tipoMovimiento='" + Texto(ptipoMovimiento) + "' where registro=" + pregistro.ToString() + " and codHojadeProduccion=" + pcodHojadeProduccion.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            dbdatos.ActualizarTabla(strSQL);
        }
        public void Eliminar(int codHojadeProduccion, int codempresa)
        {
            string strSQL;
            DBDatos dbdatos = new DBDatos();
            // Removes every line of the given sheet and company in one statement, whatever their
            // registro. The object's own fields are neither read nor cleared.
            strSQL = "Delete detalleHojadeProduccion where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            dbdatos.ActualizarTabla(strSQL);
        }
    }
}
