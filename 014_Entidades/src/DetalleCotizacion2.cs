/*
 * Maps one detail line of a quotation, a row of table DetalleCotizacion2 keyed by registro,
 * codcotizacion and codempresa, onto an object with one private field per column. The keyed
 * constructor loads such a row, and several methods return all lines of one quotation and company
 * as DataTables. The Agregar variants, Modificar and the Eliminar variants build SQL text from the
 * fields or arguments and hand it to DBDatos. Callers must fill the properties before calling an
 * insert or Modificar, because those methods read only the fields. Every query and write method
 * creates its own DBDatos instance, so no connection state is kept between calls.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class DetalleCotizacion2
    {


        private string pcodarticulo;
        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }

        private double pcantidad;
        public double cantidad
        {
            get { return pcantidad; }
            set { pcantidad = value; }
        }

        private double pprecio;
        public double precio
        {
            get { return pprecio; }
            set { pprecio = value; }
        }

        private double ptotal;
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }


        /// <summary>
        /// Together with codcotizacion and codempresa this forms the key that the keyed
        /// constructor, ExisteReg and Modificar's WHERE clause match on. None of the insert methods
        /// generate it, so the caller must assign a value that is unique within the quotation
        /// before inserting.
        /// </summary>
        private int pregistro;
        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }


        private int pcodcotizacion;
        public int codcotizacion
        {
            get { return pcodcotizacion; }
            set { pcodcotizacion = value; }
        }

        private string pcodmedida;
        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }

        private string pcodalmacen;
        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }

        private string pcodimp;
        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp = value; }
        }
        

        private double pporcdescuento;
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }


        private double pdescuento;
        public double descuento
        {
            get { return pdescuento; }
            set { pdescuento = value; }
        }


        private double ptotalsindesc;
        public double totalsindesc
        {
            get { return ptotalsindesc; }
            set { ptotalsindesc = value; }
        }

        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        private string ptipoorigen;
        public string tipoorigen
        {
            get { return ptipoorigen; }
            set { ptipoorigen = value; }
        }

        private int pnroorigen;
        public int nroorigen
        {
            get { return pnroorigen; }
            set { pnroorigen = value; }
        }

        private int prenglonorigen;
        public int renglonorigen
        {
            get { return prenglonorigen; }
            set { prenglonorigen = value; }
        }


        /// <summary>
        /// Inserted by every Agregar variant and loaded by the keyed constructor, but Modificar
        /// never sets it, so an update leaves the stored value as it was.
        /// </summary>
        private double ppendiente;
        public double pendiente
        {
            get { return ppendiente; }
            set { ppendiente = value; }
        }

        /// <summary>
        /// Written only by AgregarM and AgregarMConTransaccion. The keyed constructor does not
        /// select it, so on a loaded object it stays at its default of 0.
        /// </summary>
        private double pcosto;
        public double costo
        {
            get { return pcosto; }
            set { pcosto = value; }
        }

        private double pvalorsec;
        public double valorsec
        {
            get { return pvalorsec; }
            set { pvalorsec = value; }
        }

        private double pcontenidosec;
        public double contenidosec
        {
            get { return pcontenidosec; }
            set { pcontenidosec = value; }
        }

        private string pcodmedidasec;
        public string codmedidasec
        {
            get { return pcodmedidasec; }
            set { pcodmedidasec = value; }
        }

        private double pcantidadsec;
        public double cantidadsec
        {
            get { return pcantidadsec; }
            set { pcantidadsec = value; }
        }

        private double ppreciosec;
        public double preciosec
        {
            get { return ppreciosec; }
            set { ppreciosec = value; }
        }

        private double ptotalsec;
        public double totalsec
        {
            get { return ptotalsec; }
            set { ptotalsec = value; }
        }

        private string pdescripciondetalle;
        public string descripciondetalle
        {
            get { return pdescripciondetalle; }
            set { pdescripciondetalle = value; }
        }

        private string pcodvendedordetalle;
        public string codvendedordetalle
        {
            get { return pcodvendedordetalle; }
            set { pcodvendedordetalle = value; }
        }

        private double pporcrentabilidad;
        public double porcrentabilidad
        {
            get { return pporcrentabilidad; }
            set { pporcrentabilidad = value; }
        }
        


        private double pprecioreal;
        public double precioreal
        {
            get { return pprecioreal; }
            set { pprecioreal = value; }
        }


        /// <summary>
        /// Written only by the M and FM insert variants, and returned only by ObtenerTodosM. The
        /// keyed constructor does not load it, so it stays 0 after a load.
        /// </summary>
        private double ppreciouni;
        public double preciouni
        {
            get { return ppreciouni; }
            set { ppreciouni = value; }
        }


        private string pcodlista;
        public string codlista
        {
            get { return pcodlista; }
            set { pcodlista = value; }
        }

        /// <summary>
        /// Loaded by the keyed constructor, inserted only by the M variants and updated by
        /// Modificar. Agregar and AgregarFM omit the column.
        /// </summary>
        private double pice;
        public double ice
        {
            get { return pice; }
            set { pice = value; }
        }
        

       /// <summary>
       /// Leaves every string field null and every numeric field 0. The insert methods pass most
       /// strings through SqlTexto, which writes a null as an empty literal ''. Properties must be
       /// set before any write method is called.
       /// </summary>
       public DetalleCotizacion2()
       {
       }

        /// <summary>
        /// Loads the single row matching all three key parts and copies its columns into the
        /// fields, stopping at the first return when a row exists. Each numeric column is read
        /// through ToString and Double.Parse or int.Parse, so it must hold a value that parses
        /// under the current culture. costo and preciouni are not in the SELECT list and stay 0.
        /// </summary>
        public DetalleCotizacion2(int registro, int codcotizacion, int codempresa) 
        {
            DBDatos db = new DBDatos();
            DataRow RegTabla = db.RegistroTabla("SELECT codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,porcdescuento,descuento,totalsindesc,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,ice     FROM DetalleCotizacion2 where registro=" + registro.ToString() + "  and codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString());
			
			// RegTabla is null when no row matched. The branch below is taken only for an existing
			// row.
			if (RegTabla!=null)
			{
				pcodarticulo=RegTabla["codarticulo"].ToString();
				pcantidad=Double.Parse(RegTabla["cantidad"].ToString());
                pprecio = Double.Parse(RegTabla["precio"].ToString());
                ptotal = Double.Parse(RegTabla["total"].ToString());
                pporcdescuento = Double.Parse(RegTabla["porcdescuento"].ToString());
                pdescuento = Double.Parse(RegTabla["descuento"].ToString());
                ptotalsindesc = Double.Parse(RegTabla["totalsindesc"].ToString());
				// The key fields come from the arguments rather than the row. They are assigned
				// only in this branch, because the not-found path zeroes them instead.
				pregistro=registro;
				pcodempresa=codempresa;
				pcodcotizacion=codcotizacion;
                pcodmedida = RegTabla["codmedida"].ToString();
                pcodalmacen = RegTabla["codalmacen"].ToString();
                pcodimp = RegTabla["codimp"].ToString();
                ptipoorigen = RegTabla["tipoorigen"].ToString();
                pnroorigen = int.Parse(RegTabla["nroorigen"].ToString());
                prenglonorigen = int.Parse(RegTabla["renglonorigen"].ToString());
                ppendiente = Double.Parse(RegTabla["pendiente"].ToString());
                pvalorsec = Double.Parse(RegTabla["valorsec"].ToString());
                pcontenidosec = Double.Parse(RegTabla["contenidosec"].ToString());
                pcodmedidasec = RegTabla["codmedidasec"].ToString();
                pcantidadsec = Double.Parse(RegTabla["cantidadsec"].ToString());
                ppreciosec = Double.Parse(RegTabla["preciosec"].ToString());
                ptotalsec = Double.Parse(RegTabla["totalsec"].ToString());
                pdescripciondetalle = RegTabla["descripciondetalle"].ToString();
                pcodvendedordetalle = RegTabla["codvendedordetalle"].ToString();
                pporcrentabilidad = Double.Parse(RegTabla["porcrentabilidad"].ToString());
                pcodlista = RegTabla["codlista"].ToString();
                pprecioreal = Double.Parse(RegTabla["precioreal"].ToString());
                pice = Double.Parse(RegTabla["ice"].ToString());
				return;
			}
			
			// When no row matched, every string ends empty and every number 0. The key fields are
			// zeroed rather than kept, so new DetalleCotizacion2(3, 10, 1) with no stored line
			// gives registro 0, and a caller can use that to tell a missing line from a loaded
			// one. Fields not reset here (descuento, totalsindesc, costo, preciouni) still hold
			// the default 0 from construction.
			pcodarticulo="";
			pcantidad=0;
            pprecio=0;
            ptotal=0;
            pporcdescuento=0;
			pregistro=0;
			pcodempresa=0;
			pcodcotizacion=0;
            pcodmedida = "";
            pcodalmacen = "";
            pcodimp = "";
            ptipoorigen = "";
            pnroorigen = 0;
            prenglonorigen = 0;
            ppendiente = 0;
            pvalorsec = 0;
            pcontenidosec = 0;
            pcodmedidasec = "";
            pcantidadsec = 0;
            ppreciosec = 0;
            ptotalsec = 0;
            pdescripciondetalle = "";
            pcodvendedordetalle = "";
            pporcrentabilidad = 0;
            pcodlista = "";
            pprecioreal = 0;
            pice = 0;
        }

        /// <summary>
        /// Prepares a string for placement between single quotes in SQL text. Each single quote is
        /// doubled, so a'b becomes a''b and the literal stays closed at the intended place. A null
        /// input becomes an empty string, so it is written as '' rather than NULL.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
		
		/// <summary>
		/// Returns the number of lines stored for one quotation and company. count(*) returns 0 for
		/// no matches, so the value is 0 rather than missing, and RegistroTabla still yields a row
		/// whose cantreg column is parsed as an int.
		/// </summary>
		public int CantReg(int codcotizacion, int codempresa) 
		{
			DBDatos db = new DBDatos();			
			return(int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleCotizacion2 where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()));
		}


        /// <summary>
        /// Returns every line of the quotation ordered by registro, with an article name added per
        /// row. The name comes from a subquery taking the first articulo row with the same
        /// codarticulo and codempresa, and it is NULL when no such article exists. Compared with
        /// ObtenerTodos this set lacks cantidadsec and codmedidasec.
        /// </summary>
        public System.Data.DataTable ObtenerTodosN(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice     FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }


        /// <summary>
        /// Same row set and order as ObtenerTodosN, with cantidadsec and codmedidasec appended
        /// after ice, so readers can reach the secondary quantity and unit by column name.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,descripciondetalle,codvendedordetalle,totalsindesc,codlista,ice,cantidadsec,codmedidasec     FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }


        /// <summary>
        /// Widest read of the table. It adds valorsec, contenidosec, the secondary unit, quantity,
        /// price and total, porcrentabilidad, precioreal and preciouni, which the keyed constructor
        /// does not fully return. Like the other list methods it yields an empty table when the
        /// quotation has no lines.
        /// </summary>
        public System.Data.DataTable ObtenerTodosM(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,tipoorigen,nroorigen,renglonorigen,pendiente,registro,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,precioreal,preciouni,totalsindesc,ice    FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }


        /// <summary>
        /// Puts registro first and adds seleccion, a decimal(18,4) column set to 0 on every row.
        /// The returned DataTable therefore carries a numeric column the caller can fill per line,
        /// with pendiente read from the stored column.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,pendiente,totalsindesc     FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }


        /// <summary>
        /// Same layout as ObtenerTodosParaBuscar plus ice, except that pendiente is not the stored
        /// column. It is computed per row by the database function dbo.FPendienteDevolverFactura,
        /// called with the row's registro, codcotizacion and codempresa, so its value depends on
        /// that function at query time.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar2(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,'pendiente'=(select dbo.FPendienteDevolverFactura(registro,codcotizacion,codempresa)),totalsindesc,ice     FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }

        /// <summary>
        /// Returns lines under renamed columns: codcotizacion is exposed as codfactura,
        /// codmedidasec as codmedida and cantidadsec as cantidad. A consumer reading codmedida or
        /// cantidad from this table therefore gets the secondary unit and quantity, not the primary
        /// ones that the other list methods return under those names.
        /// </summary>
        public System.Data.DataTable ObtenerTodosSeleccion(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("select registro,codcotizacion as codfactura,codarticulo,(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa) as Nombre,codalmacen,codmedidasec as codmedida,cantidadsec as cantidad,codimp,preciosec,descuento,totalsec,codvendedordetalle,descripciondetalle,porcdescuento,codlista from DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }

        /// <summary>
        /// Same layout as ObtenerTodosParaBuscar without totalsindesc, and pendiente is the
        /// constant 0 for every row rather than a stored or computed value.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscar3(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedida,cantidad,precio,total,0 as pendiente      FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }

        /// <summary>
        /// Like ObtenerTodosParaBuscar, but the primary codmedida, cantidad and precio are replaced
        /// by codmedidasec, cantidadsec and preciosec under their own names. total, pendiente and
        /// totalsindesc are still the primary stored columns.
        /// </summary>
        public System.Data.DataTable ObtenerTodosParaBuscarFactM(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            return (bd.DatosTabla("SELECT registro, convert(decimal(18,4),0) as seleccion, codarticulo,'nombrearticulo'=(select top 1 p.nombre from articulo p where p.codarticulo=DetalleCotizacion2.codarticulo and p.codempresa=DetalleCotizacion2.codempresa),codalmacen,codimp, porcdescuento,codmedidasec,cantidadsec,preciosec,total,pendiente,totalsindesc     FROM DetalleCotizacion2 where  codcotizacion= " + codcotizacion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }


        /// <summary>
        /// Reports whether a line with this registro exists in the given quotation and company, by
        /// counting matches and testing for more than zero. Here codcotizacion arrives as a string
        /// and is written as a quoted literal after SqlTexto, while every other method takes it as
        /// an int and writes it bare.
        /// </summary>
        public Boolean ExisteReg(int registro, String codcotizacion, int codempresa) 
        {
            DBDatos db = new DBDatos();
            if (Int32.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleCotizacion2 where registro=" + registro.ToString() + " and codcotizacion='" + SqlTexto(codcotizacion) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;

        }



        /// <summary>
        /// Inserts the current field values as a new line. It supplies 21 columns, and the value
        /// list must stay in the same order as the column list. Numbers pass through ToString with
        /// each comma replaced by a dot, so 1234.5 formatted as 1234,5 under a comma-decimal
        /// culture is written as 1234.5. costo, the secondary measure columns, precioreal,
        /// preciouni and ice are not supplied, so their stored values come from the table
        /// definition.
        /// </summary>
        public void Agregar() 
        {
            DBDatos db = new DBDatos();
            String consulta;

            // codlista is escaped inline with Replace rather than through SqlTexto, so it is the
            // one string here that is not turned from null into ''.
            consulta = "insert into DetalleCotizacion2(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista) values('" + SqlTexto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodcotizacion.ToString() + "," + pcodempresa.ToString() + ",'" + SqlTexto(pcodalmacen) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ",'" + SqlTexto(pdescripciondetalle) + "','" + SqlTexto(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + " ,'" + pcodlista.Replace("'", "''") + "')";
            db.ActualizarTabla(consulta);

		}

        /// <summary>
        /// Builds the same 21-column INSERT text as Agregar, character for character, and differs
        /// only in passing it to ActualizarTablaTransaccion instead of ActualizarTabla. Any change
        /// to one statement has to be repeated in the other.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBDatos db = new DBDatos();
            String consulta;

            consulta = "insert into DetalleCotizacion2(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista) values('" + SqlTexto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodcotizacion.ToString() + "," + pcodempresa.ToString() + ",'" + SqlTexto(pcodalmacen) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + ",'" + SqlTexto(pdescripciondetalle) + "','" + SqlTexto(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + " ,'" + pcodlista.Replace("'", "''") + "')";
            db.ActualizarTablaTransaccion(consulta);

        }

        /// <summary>
        /// Inserts 31 columns: the 17 that Agregar writes through pendiente, then costo, the
        /// secondary value, content, unit, quantity, price and total, then descripciondetalle,
        /// codvendedordetalle, porcrentabilidad, codlista, precioreal, preciouni and ice. This is
        /// the only insert path for costo and ice.
        /// </summary>
        public void AgregarM()
        {
            DBDatos db = new DBDatos();
            String consulta;

            consulta = "insert into DetalleCotizacion2(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,costo,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni,ice) values('" + SqlTexto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodcotizacion.ToString() + "," + pcodempresa.ToString() + ",'" + SqlTexto(pcodalmacen) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + ",'" + SqlTexto(pdescripciondetalle) + "','" + SqlTexto(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + ")";
            db.ActualizarTabla(consulta);

        }

        /// <summary>
        /// Same 31-column statement as AgregarM, sent through ActualizarTablaTransaccion. Both
        /// copies must be kept in step when columns change.
        /// </summary>
        public void AgregarMConTransaccion()
        {
            DBDatos db = new DBDatos();
            String consulta;

            consulta = "insert into DetalleCotizacion2(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,costo,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni,ice) values('" + SqlTexto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodcotizacion.ToString() + "," + pcodempresa.ToString() + ",'" + SqlTexto(pcodalmacen) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pcosto.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + ",'" + SqlTexto(pdescripciondetalle) + "','" + SqlTexto(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + ")";
            db.ActualizarTablaTransaccion(consulta);

        }

        /// <summary>
        /// Inserts 29 columns, the AgregarM list without costo and ice. Those two are left to the
        /// table definition, while the secondary measure fields, precioreal and preciouni are
        /// written.
        /// </summary>
        public void AgregarFM()
        {
            DBDatos db = new DBDatos();
            String consulta;

            consulta = "insert into DetalleCotizacion2(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni) values('" + SqlTexto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodcotizacion.ToString() + "," + pcodempresa.ToString() + ",'" + SqlTexto(pcodalmacen) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + ",'" + SqlTexto(pdescripciondetalle) + "','" + SqlTexto(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + ")";
            db.ActualizarTabla(consulta);

        }

        /// <summary>
        /// Same 29-column statement as AgregarFM, passed to ActualizarTablaTransaccion instead of
        /// ActualizarTabla.
        /// </summary>
        public void AgregarFMConTransaccion()
        {
            DBDatos db = new DBDatos();
            String consulta;

            consulta = "insert into DetalleCotizacion2(codarticulo,cantidad,precio,total,registro,codcotizacion,codempresa,codalmacen,codmedida,codimp,porcdescuento,descuento,totalsindesc,tipoorigen,nroorigen,renglonorigen,pendiente,valorsec,contenidosec,codmedidasec,cantidadsec,preciosec,totalsec,descripciondetalle,codvendedordetalle,porcrentabilidad,codlista,precioreal,preciouni) values('" + SqlTexto(pcodarticulo) + "'," + pcantidad.ToString().Replace(",", ".") + "," + pprecio.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + pregistro.ToString() + "," + pcodcotizacion.ToString() + "," + pcodempresa.ToString() + ",'" + SqlTexto(pcodalmacen) + "','" + SqlTexto(pcodmedida) + "','" + SqlTexto(pcodimp) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + ptotalsindesc.ToString().Replace(",", ".") + " ,'" + SqlTexto(ptipoorigen) + "'," + pnroorigen.ToString() + "," + prenglonorigen.ToString() + "," + ppendiente.ToString().Replace(",", ".") + "," + pvalorsec.ToString().Replace(",", ".") + "," + pcontenidosec.ToString().Replace(",", ".") + ",'" + SqlTexto(pcodmedidasec) + "'," + pcantidadsec.ToString().Replace(",", ".") + "," + ppreciosec.ToString().Replace(",", ".") + "," + ptotalsec.ToString().Replace(",", ".") + ",'" + SqlTexto(pdescripciondetalle) + "','" + SqlTexto(pcodvendedordetalle) + "'," + pporcrentabilidad.ToString().Replace(",", ".") + ",'" + pcodlista.Replace("'", "''") + "'," + pprecioreal.ToString().Replace(",", ".") + "," + ppreciouni.ToString().Replace(",", ".") + ")";
            db.ActualizarTablaTransaccion(consulta);

        }


        /// <summary>
        /// Rewrites one line, located by the WHERE clause built from the current registro,
        /// codcotizacion and codempresa fields. Those fields must therefore still hold the row's
        /// stored key when this runs. The SET list assigns the key columns to those same values, so
        /// the key does not change. Only the listed columns are updated; pendiente,
        /// porcrentabilidad, codlista, costo, the secondary measure columns, precioreal and
        /// preciouni keep their stored values.
        /// </summary>
        public void Modificar()
        {
            DBDatos db = new DBDatos();
            String consulta;
            consulta = "update DetalleCotizacion2 set codarticulo='" + SqlTexto(pcodarticulo) + "',cantidad=" + pcantidad.ToString().Replace(",", ".") + ",precio=" + pprecio.ToString().Replace(",", ".") + ",total=" + ptotal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",codcotizacion=" + pcodcotizacion.ToString() + ",codempresa=" + pcodempresa.ToString() + ",codalmacen='" + SqlTexto(pcodalmacen) + "',codmedida='" + SqlTexto(pcodmedida) + "' ,codimp='" + SqlTexto(pcodimp) + "' ,porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + " ,descuento=" + pdescuento.ToString().Replace(",", ".") + " ,totalsindesc=" + ptotalsindesc.ToString().Replace(",", ".") + " ,tipoorigen='" + SqlTexto(ptipoorigen) + "' ,nroorigen=" + pnroorigen.ToString() + ",renglonorigen='" + prenglonorigen.ToString() + "' ,descripciondetalle='" + SqlTexto(pdescripciondetalle) +  "',codvendedordetalle='" + SqlTexto(pcodvendedordetalle)  + "',ice=" + pice.ToString().Replace(",", ".") + "     where registro=" + pregistro.ToString() + " and codcotizacion=" + pcodcotizacion.ToString() + " and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(consulta);

        }

        /// <summary>
        /// Deletes every line of the quotation for the company, not a single registro, because the
        /// WHERE clause has no registro condition. On a quotation with no lines the statement
        /// matches nothing.
        /// </summary>
        public void Eliminar(int codcotizacion, int codempresa) 
        {
            DBDatos db = new DBDatos();
            String consulta;
            consulta = "Delete DetalleCotizacion2 where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);

		}

        /// <summary>
        /// Same DELETE as Eliminar, removing all lines of the quotation for the company, but handed
        /// to ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(int codcotizacion, int codempresa)
        {
            DBDatos db = new DBDatos();
            String consulta;
            consulta = "Delete DetalleCotizacion2 where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            db.ActualizarTablaTransaccion(consulta);

        }
    }
}
