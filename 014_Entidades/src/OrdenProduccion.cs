/*
 * Holds one production order of the OrdenProduccion table and reads or writes it through DBDatos.
 * It uses concatenated SQL text, plus stored procedures for numbering, paging, position lookup and
 * spCrearAjustePorOrdenProduccion. Rows are keyed by codempresa and codOrdenProduccion. The key
 * constructor fills the fields from a row, and Agregar and Modificar write them back. In this
 * class, status changes only through AnularOrdenProduccion and procesada only through
 * ActualizaHojaProcesada. ObtenerLote and ActualizaHojaProcesada act together on a client and
 * article's orders that still have procesada=0.
 */
using System;

using System.Data;
using System.Linq;
using DBAccess;
namespace Entidades
{
    public class OrdenProduccion
    {
		private int pcodOrdenProduccion;
		public int codOrdenProduccion { get { return pcodOrdenProduccion; } set { pcodOrdenProduccion = value; } }

		private DateTime pfecemis;
		public DateTime fecemis { get { return pfecemis; } set { pfecemis = value; } }

		private string pdescripcion;
		public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }

		private int pcodempresa;
		public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }


		/// <summary>
		/// These two properties back the codtipoajusteentrada and codtipoajustesalida columns.
		/// </summary>
		private string pcodtipoajusteentrada;
		public string codtiopoajusteentrada { get { return pcodtipoajusteentrada; } set { pcodtipoajusteentrada = value; } }
		
		private string pcodtipoajustesalida;
		public string codtiopoajustesalida { get { return pcodtipoajustesalida; } set { pcodtipoajustesalida = value; } }

		private int pcodajuste;
		public int codajuste { get { return pcodajuste; } set { pcodajuste = value; } }

		private string pstatus;
		public string status { get { return pstatus; } set { pstatus = value; } }


		private string ppedido;
		public string pedido { get { return ppedido; } set { ppedido = value; } }

		
		private string plote;
		public string lote { get { return plote; } set { plote = value; } }
		
		private DateTime pelaboracion;
		public DateTime elaboracion { get { return pelaboracion; } set { pelaboracion = value; } }

		private DateTime pvencimiento;
		public DateTime vencimiento { get { return pvencimiento; } set { pvencimiento = value; } }

		private string pcodalmacen;
		public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }

		private string pcodcliente;
		public string codcliente { get { return pcodcliente; } set { pcodcliente = value; } }

		private double pprecio;
		public double precio { get { return pprecio; } set { pprecio = value; } }

		private double prentabilidad;
		public double rentabilidad { get { return prentabilidad; } set { prentabilidad = value; } }

		private string pcodarticulo;
		public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }

		private double pcantidadprod;
		public double cantidadprod { get { return pcantidadprod; } set { pcantidadprod = value; } }

		private double pcostouni;
		public double costouni { get { return pcostouni; } set { pcostouni = value; } }

		private double pcostototal;
		public double costototal { get { return pcostototal; } set { pcostototal = value; } }

		private int psinformula;
		public int sinformula { get { return psinformula; } set { psinformula = value; } }

		public OrdenProduccion()

		{
		}

        /// <summary>
        /// Null becomes an empty string and each single quote is doubled for use inside a quoted
        /// SQL literal.
        /// </summary>
        private static string Escapar(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Loads the order matching both keys. When no row is found, only codajuste, fecemis,
        /// descripcion, codempresa, the two adjustment type codes and sinformula are set. The other
        /// fields keep their type defaults: 0, null or DateTime.MinValue.
        /// </summary>
        public OrdenProduccion(int codOrdenProduccion, int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            DataRow dataRow = dBDatos.RegistroTabla("SELECT codOrdenProduccion,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,status,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula from OrdenProduccion where codOrdenProduccion=" + codOrdenProduccion.ToString() + " and codempresa=" + codempresa.ToString());
            if ((dataRow != null))
            {
                pcodOrdenProduccion = int.Parse(dataRow["codOrdenProduccion"].ToString());
                // An empty text, as a NULL column gives, becomes 01/01/1901, which parses the same
                // whether the culture puts the day or the month first.
                if (dataRow["fecemis"].ToString() == "")
                { pfecemis = Convert.ToDateTime("01/01/1901"); }
                else { pfecemis = Convert.ToDateTime(dataRow["fecemis"].ToString()); }


                pdescripcion = dataRow["descripcion"].ToString();
                pcodempresa = int.Parse(dataRow["codempresa"].ToString());
                pcodtipoajusteentrada = dataRow["codtipoajusteentrada"].ToString();
                pcodtipoajustesalida = dataRow["codtipoajustesalida"].ToString();
                // Integer columns are parsed from their text, so they must hold a value for the
                // parse to succeed.
                psinformula = int.Parse(dataRow["sinformula"].ToString());
                pcodajuste = int.Parse(dataRow["codajuste"].ToString());
                pstatus = dataRow["status"].ToString();
                ppedido = dataRow["pedido"].ToString();
                plote = dataRow["lote"].ToString();
                if (dataRow["elaboracion"].ToString() == "")
                { pelaboracion = Convert.ToDateTime("01/01/1901"); }
                else { pelaboracion = Convert.ToDateTime(dataRow["elaboracion"].ToString()); }

                if (dataRow["vencimiento"].ToString() == "")
                { pvencimiento = Convert.ToDateTime("01/01/1901"); }
                else { pvencimiento = Convert.ToDateTime(dataRow["vencimiento"].ToString()); }

                pcodalmacen = dataRow["codalmacen"].ToString();
                pcodcliente = dataRow["codcliente"].ToString();
                // double.Parse reads the text that ToString produced in the same current culture,
                // so the decimal separator matches.
                pprecio = double.Parse(dataRow["precio"].ToString());
                prentabilidad = double.Parse(dataRow["rentabilidad"].ToString());
                pcodarticulo = dataRow["codarticulo"].ToString();
                pcantidadprod = double.Parse(dataRow["cantidadprod"].ToString());
                pcostouni = double.Parse(dataRow["costouni"].ToString());
                pcostototal = double.Parse(dataRow["costototal"].ToString());
            }
            else
            {
                pcodajuste = 0;
                pfecemis = Convert.ToDateTime("01/01/1901");
                pdescripcion = "";
                pcodempresa = 0;
                pcodempresa = 0;
                pcodtipoajusteentrada = "";
                pcodtipoajustesalida = "";
                psinformula = 0;
               

            }
        }
        /// <summary>
        /// Counts the company's orders; the result is 0 when there are none.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            return int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM OrdenProduccion where codempresa=" + codempresa.ToString())["cantreg"].ToString());


        }

        /// <summary>
        /// Leaves the fields untouched. Unlike the constructor, it also selects Supervisor and
        /// lists codcliente, codarticulo and codalmacen a second time.
        /// </summary>
        public DataTable Top1(int codOrdenProduccion, int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();

            string raizSQL = "select codOrdenProduccion,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,status,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula,codcliente,codarticulo,codalmacen,Supervisor from OrdenProduccion where codOrdenProduccion=" + codOrdenProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            return dBDatos.DatosTabla(raizSQL);
        }


        public DataTable ObtenerTodos(int codempresa)
        {
            string raizSQL = "SELECT codOrdenProduccion,fecemis,descripcion,codtipoajusteentrada,codtipoajustesalida,codajuste,status,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula FROM OrdenProduccion where  codempresa=" + codempresa.ToString() + " order by codOrdenProduccion";

            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            DataTable dataTable = dBDatos.DatosTabla(raizSQL);
            return dataTable;
        }

        /// <summary>
        /// Returns Codigo and Nombre for the company's orders whose status differs from the one
        /// passed in.
        /// </summary>
        public DataTable ObtenerOPpendiente(int codempresa, string status)
        {
            string raizSQL = "SELECT codordenproduccion as Codigo,descripcion AS Nombre FROM OrdenProduccion where  codempresa=" + codempresa.ToString() + " and [status] <>'" + Escapar(status) + "' order by codordenproduccion";

            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            DataTable dataTable = dBDatos.DatosTabla(raizSQL);
            return dataTable;
        }

        /// <summary>
        /// Passes only the company to spOrdenProduccionpaginado and returns the table it yields.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            return dBDatos.DatosTabla("exec spOrdenProduccionpaginado  " + codempresa.ToString());
        }


        /// <summary>
        /// strsql sits right after where and before codempresa, so it must be empty or end in a
        /// connector such as "status='PDE' and ". strsql2 goes between single quotes as the
        /// procedure's first argument, so quotes inside it must already be doubled. registrospagina
        /// must be positive.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql,string strsql2, int codempresa, int paginasolicitada,int registrospagina,out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            // Integer division: 25 rows at 10 per page give (24)/10+1 = 3, and 30 rows give
            // 29/10+1 = 3. For 0 rows, SQL Server truncates (-1)/10 to 0, so an empty set still
            // reports 1 page.
            DataRow dataRow = dBDatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM OrdenProduccion where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dataRow["totalpaginas"].ToString());
            return dBDatos.DatosTabla("exec spOrdenProduccionpaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }


        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Returns at most 50 orders in status PDE where criterio appears in the number,
            // description, client code, client name, or fecemis as dd/mm/yyyy (CONVERT style 103).
            // Newest code comes first. criterio must not be null because Replace is called on it
            // directly. elige is the constant text 'False' on every row.
            string raizSQL = "SELECT top 50 codOrdenProduccion,fecemis,descripcion,codcliente,costototal, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,'False' as elige FROM OrdenProduccion p where (status='PDE') and (codOrdenProduccion like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codOrdenProduccion desc";

            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();

            return dBDatos.DatosTabla(raizSQL);
        }

        /// <summary>
        /// True when at least one row has this number in the company.
        /// </summary>
        public bool ExisteReg(int codOrdenProduccion, int codempresa)
        {


            string raizSQL = "select isnull(count(*),0) as cantreg FROM OrdenProduccion where codOrdenProduccion=" + codOrdenProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            if (int.Parse(dBDatos.RegistroTabla(raizSQL)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            { return false; }

        }

        /// <summary>
        /// True when any of the company's orders refers to adjustment codajuste.
        /// </summary>
        public bool ExisteRegAjuste(int codajuste, int codempresa)
        {


            string raizSQL = "select isnull(count(*),0) as cantreg FROM OrdenProduccion where codajuste=" + codajuste.ToString()  + " and codempresa=" + codempresa.ToString();

            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            if (int.Parse(dBDatos.RegistroTabla(raizSQL)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            { return false; }

        }

        /// <summary>
        /// pcodOrdenProduccion is inserted as set, so the number must be chosen beforehand. status,
        /// procesada and Supervisor are not written. descripcion, codalmacen, codcliente and
        /// codarticulo call Replace directly instead of Escapar, so they must be non-null.
        /// </summary>
        public void Agregar()

		{
			string comandoSQL;
		
				
			// Dates go out as yyyyMMdd, which SQL Server reads the same under any language
			// setting. Doubles have any comma swapped for a period.
			comandoSQL = "insert into OrdenProduccion(codOrdenProduccion,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula) values (" + pcodOrdenProduccion.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") +  "','" + pdescripcion.Replace("'", "''") +  "', "+pcodempresa.ToString()+ ", '"+Escapar(pcodtipoajusteentrada)+ "','"  + Escapar(pcodtipoajustesalida) + "',"+pcodajuste.ToString()+ ",'"+Escapar(ppedido) + "','" + Escapar(plote) + "','" + pelaboracion.ToString("yyyyMMdd") + "','" + pvencimiento.ToString("yyyyMMdd") + "','" +pcodalmacen.ToString().Replace("'", "''")+ "','" +pcodcliente.ToString().Replace("'", "''")+ "',"+pprecio.ToString().Replace(",",".")+ "," +prentabilidad .ToString().Replace(",", ".") + ",'" +pcodarticulo.Replace("'","''")+ "'," +pcantidadprod .ToString().Replace(",", ".") + "," +pcostouni .ToString().Replace(",", ".") + "," +pcostototal .ToString().Replace(",", ".") + "," +psinformula.ToString()+ ")";
		

			DBDatos dBDatos = new DBDatos();
			dBDatos.ActualizarTabla(comandoSQL);
		}

        /// <summary>
        /// Parses the first column of the row spcorreOrdenProduccion returns as an integer.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();

            string raizSQL = "exec spcorreOrdenProduccion " + codempresa.ToString()+" ";
            return int.Parse(dBDatos.RegistroTabla(raizSQL)[0].ToString());
        }

        /// <summary>
        /// The procedure's first column becomes pagina and its second becomes fila, for the given
        /// page size.
        /// </summary>
        public void ObtenerPosicion(int codOrdenProduccion, int codempresa, int registrospagina, out int pagina, out int fila)
        {

            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            DataRow dataRow = dBDatos.RegistroTabla("exec dbo.spOrdenProduccionUbicacionPaginado " + codempresa.ToString() + "," + codOrdenProduccion.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(dataRow[0].ToString());
            fila = int.Parse(dataRow[1].ToString());

        }


        /// <summary>
        /// The WHERE uses the same pcodOrdenProduccion and pcodempresa values the SET writes, so
        /// the key columns keep their values and an order cannot be renumbered or moved to another
        /// company here. status is not written, so edits keep it.
        /// </summary>
        public void Modificar()

        {
            string comandoSQL;

            comandoSQL = "update OrdenProduccion set codOrdenProduccion=" + pcodOrdenProduccion.ToString() + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', codempresa=  "+pcodempresa.ToString()+ ",codtipoajusteentrada='"+Escapar(pcodtipoajusteentrada)+ "',codtipoajustesalida='"+Escapar(pcodtipoajustesalida)+ "',codajuste=" +pcodajuste.ToString()+ ",pedido='" + Escapar(ppedido) + "',lote='" + Escapar(plote) + "',elaboracion='" + pelaboracion.ToString("yyyyMMdd") + "',vencimiento='" + pvencimiento.ToString("yyyyMMdd") + "',codalmacen='" + pcodalmacen.Replace("'","''")+ "',codcliente='" + pcodcliente.Replace("'", "''") + "',precio=" +pprecio.ToString().Replace(",",".")+ ",rentabilidad=" +prentabilidad .ToString().Replace(",", ".") + ",codarticulo='" +pcodarticulo.Replace("'","''")+ "',cantidadprod=" +pcantidadprod .ToString().Replace(",", ".") + ",costouni=" +pcostouni .ToString().Replace(",", ".") + ",costototal=" +pcostototal .ToString().Replace(",", ".") + ",sinformula=" +psinformula.ToString()+ " where codOrdenProduccion="+pcodOrdenProduccion.ToString()+ " and codempresa="+pcodempresa.ToString();

            DBDatos dBDatos = new DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);
        }

        /// <summary>
        /// Deletes only from OrdenProduccion, by both keys.
        /// </summary>
        public void Eliminar(int codOrdenProduccion, int codempresa)
        {
            string comandoSQL;

            comandoSQL= "Delete OrdenProduccion where codOrdenProduccion=" + codOrdenProduccion.ToString()+ " and codempresa="+codempresa.ToString();
            DBDatos dBDatos = new DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);
        }


        /// <summary>
        /// Runs the procedure through RegistroTabla and discards any row it returns.
        /// </summary>
        public void CrearAjustePorOrdenProduccion(int codOrdenProduccion, int codempresa)
        {
            DBAccess.DBDatos dBDatos = new DBAccess.DBDatos();
            dBDatos.RegistroTabla("exec dbo.spCrearAjustePorOrdenProduccion "+ codOrdenProduccion.ToString()+"," +codempresa .ToString());

        }



        /// <summary>
        /// Writes whatever status text it is given. Any value other than PDE removes the order from
        /// ObtenerTodosCriterio.
        /// </summary>
        public void AnularOrdenProduccion(int codOrdenProduccion, string status, int codempresa)
        {
            string comandoSQL;

            comandoSQL = "update OrdenProduccion set status ='" + Escapar(status) + "' where codOrdenProduccion=" + codOrdenProduccion.ToString() + " and codempresa=" + codempresa.ToString();
            DBDatos dBDatos = new DBDatos();
            dBDatos.ActualizarTabla(comandoSQL);
        }


        /// <summary>
        /// Takes the lote of a still-unprocessed order for this client and article, ordered newest
        /// fechainc first. A NULL lote comes back as '', while no matching order returns a single
        /// space, so the two cases stay distinct.
        /// </summary>
        public string ObtenerLote(string codcliente, string codarticulo, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            string raizSql;
            raizSql = "select isnull(lote,'') as lote from OrdenProduccion where codempresa=" + codempresa.ToString() + " and codarticulo='" + Escapar(codarticulo) + "' and codcliente='" + Escapar(codcliente) + "'  and procesada=0 order by fechainc desc ";
            DataRow dataRow = dBDatos.RegistroTabla(raizSql);
            if (dataRow == null)
            {
                return " ";
            }
            else
            {
                return dataRow[0].ToString();
            }
        }


        /// <summary>
        /// Marks every unprocessed order for this client and article with procesada=1, after which
        /// ObtenerLote no longer finds them.
        /// </summary>
        public void ActualizaHojaProcesada(string codcliente, string codarticulo, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            string raizSql;
            raizSql = "update  OrdenProduccion set procesada =" +1.ToString()+ " where procesada=0 and codarticulo='" + Escapar(codarticulo) + "' and codcliente='" + Escapar(codcliente) + "' and codempresa=" + codempresa.ToString();
            dBDatos.ActualizarTabla(raizSql);

        }





    }
}
