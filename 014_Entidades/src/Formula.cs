using System;
using System.Data;
using DBAccess;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Clase Formula
    /// </summary>
    public class Formula
    {
        private int pcodFormula;
        private System.DateTime pfecemis;
        private string pdescripcion;
        private int pcodempresa;
        private string pcodtipoajusteentrada;
        private string pcodtipoajustesalida;
        private int pcodajuste;
        private string pcodarticulo;
        private double pcantidadprod;
        private double pcostouni;
        private double pcostototal;
        private string pcodcliente;

        /// <summary>
        /// Metodo PROPIEDAD PUBLICA que envia o recibe valores de los campos correspondientes
        /// </summary>
        public int codFormula
        {
            get { return this.pcodFormula; }
            set { this.pcodFormula = value; }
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
        public string codcliente
        {
            get { return this.pcodcliente; }
            set { this.pcodcliente = value; }
        }

        /// <summary>
        /// Método CONSTRUCTOR de la clase
        /// </summary>
        public  Formula()
		{
		}

        /// <summary>
        /// Método CONSTRUCTOR de la clase
        /// </summary>
        public Formula(int codFormula, int codempresa)
        {
            string strSQL;
            DataRow dr;
            DBDatos conexion = new DBDatos();

            strSQL = "SELECT codFormula,codcliente,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,codarticulo,cantidadprod,costouni,costototal from Formula where codFormula=" + codFormula.ToString() + " and codempresa=" + codempresa.ToString();

            dr = conexion.RegistroTabla(strSQL);
            if (dr != null)
            {
                pcodFormula = int.Parse(dr["codFormula"].ToString());
				if (dr["fecemis"].ToString() == "")
					pfecemis =System.Convert.ToDateTime("01/01/1901");
				else
					pfecemis = System.Convert.ToDateTime(dr["fecemis"].ToString());
				pdescripcion=dr["descripcion"].ToString();
				pcodempresa=int.Parse(dr["codempresa"].ToString());
				pcodtipoajusteentrada=dr["codtipoajusteentrada"].ToString();
				pcodtipoajustesalida=dr["codtipoajustesalida"].ToString();
				pcodajuste = dr["codajuste"] == DBNull.Value ? 0 : System.Convert.ToInt32(dr["codajuste"]);
				pcodarticulo = dr["codarticulo"].ToString();
				pcantidadprod = dr["cantidadprod"] == DBNull.Value ? 0 : System.Convert.ToDouble(dr["cantidadprod"]);
				pcostouni = dr["costouni"] == DBNull.Value ? 0 : System.Convert.ToDouble(dr["costouni"]);
				pcostototal = dr["costototal"] == DBNull.Value ? 0 : System.Convert.ToDouble(dr["costototal"]);
				pcodcliente = dr["codcliente"].ToString();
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
                pcodcliente = "";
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

            strSQL = "select isnull(count(*),0) as cantreg FROM Formula where codempresa=" + codempresa.ToString();

            dr = conn.RegistroTabla(strSQL);

            return int.Parse(dr["cantreg"].ToString());
        }

        /// <summary>
        /// Listado de todos los registros existentes de la clase Formula
        /// </summary>
        /// <returns>Retorna un DATATABLE con los registros existentes</returns>
        public DataTable ObtenerTodos(int codempresa)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codformula,codcliente,fecemis,descripcion,codtipoajusteentrada,codtipoajustesalida,codajuste,status,codarticulo,cantidadprod,costouni,costototal FROM Formula where  codempresa=" + codempresa.ToString() + " order by codajuste";

            dt= conn.DatosTabla(strSQL);

            return( dt);
        }

        /// <summary>
        /// Seleccionar registro 
        /// </summary>
        /// <returns>Retorna un DATABLE con los registros seleccionados</returns>
        public DataTable Top1(int codformula, int codempresa)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codformula,codcliente,fecemis,descripcion,codtipoajusteentrada,codtipoajustesalida,codajuste,status,codarticulo,cantidadprod,costouni,costototal FROM Formula where codformula=" + codformula.ToString() + " and codempresa=" + codempresa.ToString() + " order by codformula";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        /// <summary>
        /// Listado de todos los registros existentes de la clase Formula con paginación
        /// </summary>
        /// <returns>Retorna un DataTable con los registros existentes</returns>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            string strSQL;

            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "exec spFormulapaginado  " + codempresa.ToString();
            
            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        /// <summary>
        /// Listado de todos los registros existentes de la clase Formula con paginación
        /// </summary>
        /// <returns>Retorna un DataTable con los registros existentes</returns>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            string cadenatotalpaginas;

            totalpaginas = 0;

            DBDatos conn = new DBDatos();
            DataTable dt;
            DataRow dr;

            cadenatotalpaginas = "select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Formula where " + strsql + " codempresa=" + codempresa.ToString();
            
            dr = conn.RegistroTabla(cadenatotalpaginas);
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            
            strsql2 = "exec spFormulapaginadobusqueda '" + Escapar(strsql2) + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString();

            dt = conn.DatosTabla(strsql2);

            return (dt);
        }

        /// <summary>
        /// Metodo que valida si la condicion existe
        /// </summary>
        /// <returns>Retorna un BOOL</returns>
        public bool ExisteReg(int codformula, int codempresa)
        {

            string strSQL;
            DataRow dr;
            DBDatos c = new DBDatos();

            //--------- Creando la Cadena ------
            strSQL = "select isnull(count(*),0) as cantreg FROM Formula where codformula=" + codformula.ToString() + " and codempresa=" + codempresa.ToString();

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
        /// Metodo que valida si la condicion existe
        /// </summary>
        /// <returns>Retorna un BOOL</returns>
        public bool ExisteFormula(string codarticulo, int codempresa)
        {

            string strSQL;
            DataRow dr;
            DBDatos c = new DBDatos();

            //--------- Creando la Cadena ------
            strSQL = "select isnull(count(*),0) as cantreg FROM Formula where codarticulo='" + Escapar(codarticulo) + "' and codempresa=" + codempresa.ToString();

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

            strSQL = "insert into Formula(codFormula,fecemis,descripcion,codempresa,codtipoajusteentrada,codtipoajustesalida,codajuste,codarticulo,cantidadprod,costouni,costototal,codcliente) values (" + pcodFormula.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'","''") + "', " + pcodempresa.ToString() + ", '" + Escapar(pcodtipoajusteentrada) + "','" + Escapar(pcodtipoajustesalida) + "'," + pcodajuste.ToString() + ",'" + pcodarticulo.Replace("'","''") + "'," + pcantidadprod.ToString().Replace(",",".") + "," + pcostouni.ToString().Replace(",",".") + "," + pcostototal.ToString().Replace(",",".") + ",'" + pcodcliente.Replace("'","''") + "')";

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

            strSQL = "exec spcorreFormula " + codempresa.ToString() + " ";

            dr = conn.RegistroTabla(strSQL);

            retornar = int.Parse(dr[0].ToString());

            return (retornar);
        }

        public void ObtenerPosicion(int codFormula, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos conn = new DBDatos();

            DataRow dr = conn.RegistroTabla("exec dbo.spFormulaUbicacionPaginado " + codempresa.ToString() + "," + codFormula.ToString() + "," + registrospagina.ToString());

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

            strSQL = "update Formula set codFormula=" + pcodFormula.ToString() + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'","''") + "', codempresa=  " + pcodempresa.ToString() + ",codtipoajusteentrada='" + Escapar(pcodtipoajusteentrada) + "',codtipoajustesalida='" + Escapar(pcodtipoajustesalida) + "',codajuste=" + pcodajuste.ToString() + ",codarticulo='" + pcodarticulo.Replace("'","''")+"'"+",cantidadprod=" + pcantidadprod.ToString().Replace(",",".")+",costouni=" +pcostouni.ToString().Replace(",",".")+",costototal="+pcostototal.ToString().Replace(",",".")+",codcliente='"+pcodcliente.Replace("'","''") + "' where codFormula='" + pcodFormula.ToString() + "' and codempresa=" + pcodempresa.ToString();

            conn.ActualizarTabla(strSQL);

        }

        /// <summary>
        /// Metodo que Elimina un registro en la base de datos
        /// </summary>
        public void Eliminar(int codFormula, int codempresa)
        {

            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "Delete Formula where codFormula=" + codFormula.ToString() + " and codempresa=" + codempresa.ToString();

            conn.ActualizarTabla(strSQL);

        }

        /// <summary>
        /// Metodo que anula una formula
        /// </summary>
        public void AnularFormula(int codFormula, string status, int codempresa)
        {

            DBDatos conn = new DBDatos();
            string strSQL;

            strSQL = "update Formula set status ='" + Escapar(status) + "' where codFormula=" + codFormula.ToString() + " and codempresa=" + codempresa.ToString();

            conn.ActualizarTabla(strSQL);

        }


        /// <summary>
        /// Listado de todos los registros existentes de la articulos
        /// </summary>
        /// <returns>Retorna un DATATABLE con los registros existentes</returns>
        public DataTable ObtenerTodosCriterio( int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,codmedida,stockactual,precio1,codimp FROM Articulo where  codempresa=" + codempresa.ToString() + " and tipoarticulo in ('" + Escapar(tipoarticulo) + "','" + Escapar(tipoarticulo2) + "')  and codalmacen='" + Escapar(codalmacen) + "'  order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        public DataTable ObtenerTodosCriterio2(int codempresa, string codalmacen)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,codmedida,stockactual,precio1,codimp FROM Articulo where  codempresa=" + codempresa.ToString() + " and codalmacen='" + Escapar(codalmacen) + "'  order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        /// <summary>
        /// Listado de todos los registros existentes de la articulos
        /// </summary>
        /// <returns>Retorna un DATATABLE con los registros existentes</returns>
        public DataTable ObtenerTodosCriterioC(int codempresa,  string tipoarticulo, string tipoarticulo2)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,codmedida,stockactual,codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo.codempresa and codarticulo=Articulo.codarticulo and codmarca=Articulo.codmarca),'') FROM Articulo where  codempresa=" + codempresa.ToString() + " and tipoarticulo in ('" + Escapar(tipoarticulo) + "','" + Escapar(tipoarticulo2) + "') and estado<>'I' order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return dt;
        }

        /// <summary>
        /// Listado de todos los registros existentes de la articulos
        /// </summary>
        /// <returns>Retorna un DATATABLE con los registros existentes</returns>
        public DataTable ObtenerTodosArticulos(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= articulo.codgrupo and gr.codempresa=articulo.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2, 'nombrearticulo'=(nombre),codigobarra,codimp FROM Articulo where  codempresa=" + codempresa.ToString() + " and tipoarticulo in ('" + Escapar(tipoarticulo) + "','" + Escapar(tipoarticulo2) + "')  and codalmacen='" + Escapar(codalmacen) + "'  order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        public DataTable ObtenerTodosArticulosForms(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= articulo.codgrupo and gr.codempresa=articulo.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion,imagen, " +
                     "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,codalmacen FROM Articulo where  codempresa=" + codempresa.ToString() + "  and tipoarticulo in ('" + Escapar(tipoarticulo) + "','" + Escapar(tipoarticulo2) + "') and codalmacen='" + Escapar(codalmacen) + "'  order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        public DataTable ObtenerTodosArticulosConFormula(int codempresa, string tipoarticulo, string tipoarticulo2, string codalmacen)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= articulo.codgrupo and gr.codempresa=articulo.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion,imagen, " +
                     "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,codalmacen FROM Articulo where  codempresa=" + codempresa.ToString() + "  and tipoarticulo in ('" + Escapar(tipoarticulo) + "','" + Escapar(tipoarticulo2) + "') and codalmacen='" + Escapar(codalmacen) + "' and codarticulo in (select f.codarticulo from Formula f where f.codempresa=articulo.codempresa)  order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }

        public DataTable ObtenerTodosArticulosForms2(int codempresa, string codalmacen)
        {
            string strSQL;
            DBDatos conn = new DBDatos();
            DataTable dt;

            strSQL = "SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= articulo.codgrupo and gr.codempresa=articulo.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion,imagen, " +
                     "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,codalmacen FROM Articulo where  codempresa=" + codempresa.ToString() + "  and codalmacen='" + Escapar(codalmacen) + "'  order by codarticulo";

            dt = conn.DatosTabla(strSQL);

            return (dt);
        }
    }

}
