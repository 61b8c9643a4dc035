using System;
using System.Data;
using DBAccess;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Clase HojadeProduccion
    /// </summary>
    public class HojadeProduccion
    {
        private int pcodHojadeProduccion;
        private System.DateTime pfecemis;
        private string pdescripcion;
        private int pcodempresa;
        private string pcodtipoajusteentrada;
        private string pcodtipoajustesalida;
        private int pcodajuste;
        private string pstatus; 
        private string ppedido;
        private string plote;
        private System.DateTime pelaboracion;
        private System.DateTime pvencimiento;
        private string pcodalmacen;
        private string pcodcliente;
        private double pprecio;
        private double prentabilidad;
        private string pcodarticulo;
        private double pcantidadprod;
        private double pcostouni;
        private double pcostototal;
        private int psinformula;
        private int pcodop;

        #region Métodos PROPIEDADES PUBLICAS

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public int codHojadeProduccion
        {
            get { return this.pcodHojadeProduccion; }
            set { this.pcodHojadeProduccion = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public System.DateTime fecemis
        {
            get { return this.pfecemis; }
            set { this.pfecemis = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string descripcion
        {
            get { return this.pdescripcion; }
            set { this.pdescripcion = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public int codempresa
        {
            get { return this.pcodempresa; }
            set { this.pcodempresa = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string codtiopoajusteentrada
        {
            get { return this.pcodtipoajusteentrada; }
            set { this.pcodtipoajusteentrada = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string codtiopoajustesalida
        {
            get { return this.pcodtipoajustesalida; }
            set { this.pcodtipoajustesalida = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public int codajuste
        {
            get { return this.pcodajuste; }
            set { this.pcodajuste = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string status
        {
            get { return this.pstatus; }
            set { this.pstatus = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string pedido
        {
            get { return this.ppedido; }
            set { this.ppedido = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string lote
        {
            get { return this.plote; }
            set { this.plote = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public System.DateTime elaboracion
        {
            get { return this.pelaboracion; }
            set { this.pelaboracion = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public System.DateTime vencimiento
        {
            get { return this.pvencimiento; }
            set { this.pvencimiento = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string codalmacen
        {
            get { return this.pcodalmacen; }
            set { this.pcodalmacen = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string codcliente
        {
            get { return this.pcodcliente; }
            set { this.pcodcliente = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public double precio
        {
            get { return this.pprecio; }
            set { this.pprecio = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public double rentabilidad
        {
            get { return this.prentabilidad; }
            set { this.prentabilidad = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public string codarticulo
        {
            get { return this.pcodarticulo; }
            set { this.pcodarticulo = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public double cantidadprod
        {
            get { return this.pcantidadprod; }
            set { this.pcantidadprod = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public double costouni
        {
            get { return this.pcostouni; }
            set { this.pcostouni = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public double costototal
        {
            get { return this.pcostototal; }
            set { this.pcostototal = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public int sinformula
        {
            get { return this.psinformula; }
            set { this.psinformula = value; }
        }

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public int codop
        {
            get { return this.pcodop; }
            set { this.pcodop = value; }
        }
        #endregion

        #region Métodos CONSTRUCTORES DE LA CLASE

        /// <summary>
        /// Método CONSTRUCTOR de la clase
        /// </summary>
        public HojadeProduccion()
		{
		}

        /// <summary>
        /// Método CONSTRUCTOR de la clase
        /// </summary>
        public HojadeProduccion(int codHojadeProduccion, int codempresa)
        {
            string strSQL;
            DataRow dr;
            DBDatos conexion = new DBDatos();

            strSQL = "SELECT codHojadeProduccion,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,status,pedido,lote,elaboracion,vencimiento, codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula,codop from HojadeProduccion where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            dr = conexion.RegistroTabla(strSQL);
            if (dr != null)
            {
                pcodHojadeProduccion = int.Parse(dr["codHojadeProduccion"].ToString());
				if (dr["fecemis"].ToString() == "")
					pfecemis =System.Convert.ToDateTime("01/01/1901");
				else
					pfecemis = System.Convert.ToDateTime(dr["fecemis"].ToString());
				pdescripcion=dr["descripcion"].ToString();
				pcodempresa=int.Parse(dr["codempresa"].ToString());
				pcodtipoajusteentrada=dr["codtipoajusteentrada"].ToString();
				pcodtipoajustesalida=dr["codtipoajustesalida"].ToString();
				psinformula=int.Parse(dr["sinformula"].ToString());
				pcodop=int.Parse(dr["codop"].ToString());
                pcodajuste = int.Parse(dr["codajuste"].ToString());
                pstatus = dr["status"].ToString();
                ppedido = dr["pedido"].ToString();
                plote = dr["lote"].ToString();
                if (dr["elaboracion"].ToString() == "")
                    pelaboracion = System.Convert.ToDateTime("01/01/1901");
                else
                    pelaboracion = System.Convert.ToDateTime(dr["elaboracion"].ToString());
                if (dr["vencimiento"].ToString() == "")
                    pvencimiento = System.Convert.ToDateTime("01/01/1901");
                else
                    pvencimiento = System.Convert.ToDateTime(dr["vencimiento"].ToString());
                pcodalmacen = dr["codalmacen"].ToString();
                pcodcliente = dr["codcliente"].ToString();
                pprecio = double.Parse(dr["precio"].ToString());
                prentabilidad =  double.Parse(dr["rentabilidad"].ToString());
                pcodarticulo = dr["codarticulo"].ToString();
                pcantidadprod = double.Parse(dr["cantidadprod"].ToString());
                pcostouni = double.Parse(dr["costouni"].ToString());
                pcostototal = double.Parse(dr["costototal"].ToString());
            }
            else
            {
                pcodajuste = 0;
                pfecemis =System.Convert.ToDateTime("01/01/1901");
				pdescripcion="";
                pcodempresa = 0;
                pcodempresa = 0;
                pcodtipoajusteentrada = "";
                pcodtipoajustesalida = "";
                psinformula = 0;
				pcodop=0;
            }
        }

        /// <summary>
        /// Duplica las comillas simples de un valor de texto para la cadena SQL
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Cantidad de registros existente
        /// </summary>
        public int CantReg(int codempresa)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataRow dr;

            strSQL = "select isnull(count(*),0) as cantreg FROM HojadeProduccion where codempresa=" + codempresa.ToString();

            dr = conn.RegistroTabla(strSQL);

            return int.Parse(dr["cantreg"].ToString());
        }

        /// <summary>
        /// Selecionar a registro
        /// </summary>
        /// <returns>Retorna un DATABLE con los registros seleccionados</returns>
        public DataTable Top1(int codHojadeProduccion, int codempresa)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "select codHojadeProduccion,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,status,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula,codcliente,codarticulo,codalmacen,Supervisor,codop from HojadeProduccion where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }
        #endregion

        #region Métodos OBTENER TODOS Y OBTENER TODOS PAGINADOS

        /// <summary>
        /// Listado de todos los registros existentes de la clase HojadeProduccion
        /// </summary>
        /// <returns>Retorna un DATATABLE con los registros existentes</returns>
        public DataTable ObtenerTodos(int codempresa)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codHojadeProduccion,fecemis,descripcion,codtipoajusteentrada,codtipoajustesalida,codajuste,status,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula FROM HojadeProduccion where  codempresa=" + codempresa.ToString() + " order by codHojadeProduccion";

            dt= conn.DatosTabla(strSQL);

            return( dt);
        }

        /// <summary>
        /// Listado de todos los registros existentes de la clase HojadeProduccion con paginación
        /// </summary>
        /// <returns>Retorna un DataTable con los registros existentes</returns>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            string strSQL;

            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "exec spHojadeProduccionpaginado  " + codempresa.ToString();
            
            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        /// <summary>
        /// Listado de todos los registros existentes de la clase HojadeProduccion con paginación
        /// </summary>
        /// <returns>Retorna un DataTable con los registros existentes</returns>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            string cadenatotalpaginas;

            totalpaginas = 0;

            DBDatos conn = new DBDatos();
            DataTable dt;
            DataRow dr;

            cadenatotalpaginas = "select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM HojadeProduccion where " + strsql + " codempresa=" + codempresa.ToString();
            
            dr = conn.RegistroTabla(cadenatotalpaginas);
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            
            strsql2 = "exec spHojadeProduccionpaginadobusqueda '" + Escapar(strsql2) + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString();

            dt = conn.DatosTabla(strsql2);

            return (dt);
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT top 50 codhojadeproduccion,fecemis,descripcion,codcliente,costototal, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,'False' as elige FROM HojadeProduccion p where (status='PDE') and (codhojadeproduccion like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codhojadeproduccion desc";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }
        #endregion

        #region Métodos ExisteReg ExisteRegAjuste Agregar Modificar Eliminar ObtenerNumero ObtenerPosicion
        /// <summary>
        /// Metodo que valida si la condicion existe
        /// </summary>
        /// <returns>Retorna un BOOL</returns>
        public bool ExisteReg(int codHojadeProduccion, int codempresa)
        {

            string strSQL;
            DataRow dr;
            DBDatos c = new DBDatos();

            //--------- Creando la Cadena ------
            strSQL = "select isnull(count(*),0) as cantreg FROM HojadeProduccion where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            dr = c.RegistroTabla(strSQL);
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            {
                return (true);
            }
            else
            {
                return (false);
            }

        }

        /// <summary>
        /// Condicion existente por ajuste
        /// </summary>
        public bool ExisteRegAjuste(int codajuste, int codempresa)
        {

            string strSQL;
            DataRow dr;
            DBDatos c = new DBDatos();

            //--------- Creando la Cadena ------
            strSQL = "select isnull(count(*),0) as cantreg FROM HojadeProduccion where codajuste=" + codajuste.ToString() + " and codempresa=" + codempresa.ToString();

            dr = c.RegistroTabla(strSQL);
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            {
                return (true);
            }
            else
            {
                return (false);
            }

        }

        /// <summary>
        /// Metodo para aguregar los registros a la tabla de la BD
        /// </summary>
        public void Agregar()
        {
            string strSQL;
            DBDatos conn = new DBDatos();

            strSQL = "insert into HojadeProduccion(codHojadeProduccion,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,pedido,lote,elaboracion,vencimiento,codalmacen,codcliente,precio,rentabilidad,codarticulo,cantidadprod,costouni,costototal,sinformula,codop) values (" + pcodHojadeProduccion.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "', " + pcodempresa.ToString() + ", '" + Escapar(pcodtipoajusteentrada) + "','" + Escapar(pcodtipoajustesalida) + "'," + pcodajuste.ToString() + ",'" + Escapar(ppedido) + "','" + Escapar(plote) + "','" + pelaboracion.ToString("yyyyMMdd") + "','" + pvencimiento.ToString("yyyyMMdd") + "','" + Escapar(pcodalmacen) + "','" + Escapar(pcodcliente) + "'," + pprecio.ToString().Replace(",", ".") + "," + prentabilidad.ToString().Replace(",", ".") + ",'" + pcodarticulo.Replace("'", "''") + "'," + pcantidadprod.ToString().Replace(",", ".") + "," + pcostouni.ToString().Replace(",", ".") + "," + pcostototal.ToString().Replace(",", ".") + "," + psinformula.ToString() + "," + pcodop.ToString() + ")";

            conn.ActualizarTabla(strSQL);
        }


        /// <summary>
        /// Metodo que devuelve la cantidad existente
        /// </summary>	
        public int ObtenerNumero(int codempresa)
        {
            string strSQL;
            int retornar;

            DBDatos conn = new DBDatos();
            DataRow dr;

            strSQL = "exec spcorreHojadeProduccion " + codempresa.ToString() + " ";

            dr = conn.RegistroTabla(strSQL);

            retornar = int.Parse(dr[0].ToString());

            return (retornar);
        }

        public void ObtenerPosicion(int codHojadeProduccion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos conn = new DBDatos();

            DataRow dr = conn.RegistroTabla("exec dbo.spHojadeProduccionUbicacionPaginado " + codempresa.ToString() + "," + codHojadeProduccion.ToString() + "," + registrospagina.ToString());

            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }

        /// <summary>
        /// Metodo que Modifica un registro en la base de datos
        /// </summary>
        public void Modificar()
        {

            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "update HojadeProduccion set codHojadeProduccion=" + pcodHojadeProduccion.ToString() + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + ",codtipoajusteentrada='" + Escapar(pcodtipoajusteentrada) + "',codtipoajustesalida='" + Escapar(pcodtipoajustesalida) + "',codajuste=" + pcodajuste.ToString() + ",pedido='" + Escapar(ppedido) + "',lote='" + Escapar(plote) + "',elaboracion='" + pelaboracion.ToString("yyyyMMdd") + "',vencimiento='" + pvencimiento.ToString("yyyyMMdd") + "',codalmacen='" + pcodalmacen.Replace("'", "''") + "',codcliente='" + pcodcliente.Replace("'", "''") + "',precio=" + pprecio.ToString().Replace(",", ".") + ",rentabilidad=" + prentabilidad.ToString().Replace(",", ".") + ",codarticulo='" + pcodarticulo.Replace("'", "''") + "',cantidadprod=" + pcantidadprod.ToString().Replace(",", ".") + ",costouni=" + pcostouni.ToString().Replace(",", ".") + ",costototal=" + pcostototal.ToString().Replace(",", ".") + ",sinformula=" + psinformula.ToString() + ",codop=" + pcodop.ToString() + " where codHojadeProduccion=" + pcodHojadeProduccion.ToString() + " and codempresa=" + pcodempresa.ToString();

            conn.ActualizarTabla(strSQL);

        }

        /// <summary>
        /// Metodo que Elimina un registro en la base de datos
        /// </summary>
        public void Eliminar(int codHojadeProduccion, int codempresa)
        {

            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "Delete HojadeProduccion where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            conn.ActualizarTabla(strSQL);

        }
        #endregion

        /// <summary>
        /// Metodo que crea un ajuste de entrada para la producción
        /// </summary>
        public void CrearAjustePorHojadeProduccion(int codHojadeProduccion, int codempresa)
        {
            DBDatos conn = new DBDatos();

            DataRow dr = conn.RegistroTabla("exec dbo.spCrearAjustePorHojadeProduccion " + codHojadeProduccion.ToString() + "," + codempresa.ToString());
        }

        /// <summary>
        /// Metodo que anula una HojadeProduccion
        /// </summary>
        public void AnularHojadeProduccion(int codHojadeProduccion, string status, int codempresa)
        {
            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "update HojadeProduccion set status ='" + Escapar(status) + "' where codHojadeProduccion=" + codHojadeProduccion.ToString() + " and codempresa=" + codempresa.ToString();

            conn.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Metodo que recupera el lote de la produccion
        /// </summary>
        public string ObtenerLote(string codcliente, string codarticulo, int codempresa)
        {
            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "select isnull(lote,'') as lote from HojadeProduccion where codempresa=" + codempresa.ToString() + " and codarticulo='" + Escapar(codarticulo) + "' and codcliente='" + Escapar(codcliente) + "'  and procesada=0 order by fechainc desc ";

            DataRow dr = conn.RegistroTabla(strSQL);

            if (dr == null)
            {
                return " ";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Metodo que marca como procesadas las hojas de produccion pendientes
        /// </summary>
        public void ActualizaHojaProcesada(string codcliente, string codarticulo, int codempresa)
        {
            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "update  HojadeProduccion set procesada =" + 1.ToString() + " where procesada=0 and codarticulo='" + Escapar(codarticulo) + "' and codcliente='" +  Escapar(codcliente) + "' and codempresa=" + codempresa.ToString();

            conn.ActualizarTabla(strSQL);
        }
    }
}
