/*
 * Wraps two tables reached through DBDatos: Sucursal (branches) together with the branch-user and
 * auxiliary permission tables, and CompraSerie (serial numbers of purchased articles). Each method
 * opens its own DBDatos, builds SQL text with values spliced in, text values escaped by S, and
 * runs it with RegistroTabla for one row, DatosTabla for a table, or ActualizarTabla for writes.
 * Sucursal's keyed constructor fills its fields from one row, and Agregar and Modificar send those
 * fields back. CompraSerie uses codfactura 0 to mark serials not yet tied to an invoice, and its
 * lookups switch between free, invoiced and all serials by that column.
 */
using System;
using System.Data;
using System.Linq;
using DBAccess;

using System.Data.SqlClient;
using System.Data.Sql;
using System.Globalization;

namespace Entidades
{
    /// <summary>
    /// One branch row of a company; codsucursal plus codempresa identify it.
    /// </summary>
    public class Sucursal
    {
        private string pcodsucursal;
        private string psucursal;
        private int pcodempresa;
        private int pmultiturnos;
        private string pserie;
        private string pcodalmacen;
        private string pcodalmacen2;
        private string pcodcajafija;

        public string codsucursal
        {
            get { return pcodsucursal; }
            set { pcodsucursal = value; }
        }

        public string sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public int multiturnos
        {
            get { return pmultiturnos; }
            set { pmultiturnos = value; }
        }

        public string serie
        {
            get { return pserie; }
            set { pserie = value; }
        }

        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        public string codalmacen2
        {
            get { return pcodalmacen2; }
            set { pcodalmacen2 = value; }
        }
        public string codcajafija
        {
            get { return pcodcajafija; }
            set { pcodcajafija = value; }
        }

        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal; null becomes an empty string.
        /// </summary>
        private static string S(string v)
        {
            return (v ?? "").Replace("'", "''");
        }

        public Sucursal()
        {

        }
       
        /// <summary>
        /// Loads one branch; codsucursal is copied from the argument, not from the row.
        /// </summary>
        public Sucursal(string codsucursal,int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("SELECT codsucursal,sucursal,codempresa,serie,codalmacen,codalmacen2,multiturnos,codcajafija FROM Sucursal where codsucursal='" + S(codsucursal) + "' and codempresa=" + codempresa);
            if (dr != null)
            {
                pcodsucursal    = codsucursal;
                psucursal = dr["sucursal"].ToString();
                pserie = dr["serie"].ToString();
                pcodalmacen = dr["codalmacen"].ToString();
                pcodalmacen2 = dr["codalmacen2"].ToString();
                pcodcajafija = dr["codcajafija"].ToString();
                // int.Parse of ToString means a NULL codempresa or multiturnos becomes "" and
                // throws FormatException.
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pmultiturnos = int.Parse(dr["multiturnos"].ToString());
            }
            else
            {
                // With no matching row the main fields become empty or zero; codalmacen2 and
                // codcajafija are not set here and stay null.
                pcodsucursal = ""; psucursal = ""; pserie = ""; pcodalmacen = ""; pcodempresa = 0; pmultiturnos = 0;
            }
        }
        /// <summary>
        /// Returns the given branch as a table, adding the name of its warehouse from almacen as
        /// Almacen; that column is NULL when no warehouse matches.
        /// </summary>
        public DataTable Top1(string sucursal, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal,sucursal,codempresa,serie,codalmacen,(select nombre from almacen where codempresa=Sucursal.codempresa and codalmacen=Sucursal.codalmacen) as Almacen,multiturnos " +
                " FROM Sucursal where codsucursal='" + S(sucursal) + "' and codempresa=" + codempresa + " order by codsucursal");
            return tb;
        }
     
        /// <summary>
        /// All branches of the company with the warehouse name, plus a constant empty permiso
        /// column.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal,sucursal,codempresa,serie,codalmacen,(select nombre from almacen where codempresa=Sucursal.codempresa and codalmacen=Sucursal.codalmacen) as Almacen,multiturnos,'' as permiso " +
                " FROM Sucursal where  codempresa=" + codempresa + " order by codsucursal");
            return tb;
        }
        /// <summary>
        /// True when the branch code exists in the company.
        /// </summary>
        public bool ExisteReg(string codsucursal, int codempresa)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM Sucursal where codsucursal='" + S(codsucursal) + "' and codempresa=" + codempresa);
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }
        /// <summary>
        /// Counts Factura rows whose ruccliente equals the given code within the company and
        /// reports whether any exist.
        /// </summary>
        public bool ExistenMovimientos(string codsucursal, int codempresa)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg From Factura where ruccliente ='"+S(codsucursal)+"' and codempresa="+codempresa);
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }
        /// <summary>
        /// Branches the user is granted in PermisosSucursal, matched within the same company and
        /// sorted by code.
        /// </summary>
        public DataTable ObtenerSucursales(string usuario,int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal,sucursal,codempresa,serie,codalmacen  FROM Sucursal where codempresa=" + codempresa + "" +
                " and codsucursal  in (select codsucursal from PermisosSucursal where codempresa=" + codempresa + " and usuario='" + S(usuario) + "') order by codsucursal");
            return tb;
        }
        /// <summary>
        /// Returns the branch with its second warehouse and fixed cash register columns, which Top1
        /// and ObtenerTodos leave out.
        /// </summary>
        public DataTable ObtenerSucursal(string codsucursal, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal,sucursal,codempresa,serie,codalmacen,codalmacen2,codcajafija  FROM Sucursal where codempresa=" + codempresa + " and codsucursal='" + S(codsucursal) + "'");
            return tb;
        }
        /// <summary>
        /// Lists the auxiliar rows of one tipo1/tipo2 pair and sets permiso to 1 when
        /// AuxiliarPermisos holds a row with the same company, pair, codigo and aux, otherwise 0.
        /// </summary>
        public DataTable ObtenerPermisoPlataforma(string Aux,string tipo1, string tipo2, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT Codigo,Nombre, 'permiso' = (case when(select count(*) from AuxiliarPermisos where codempresa= ss.codempresa and tipo1='"+S(tipo1)+"' and tipo2='"+S(tipo2)+"' and codigo = ss.codigo and aux='" + S(Aux) + "')> 0 then 1 else 0 end)  FROM auxiliar ss " +
                "where codempresa =" + codempresa + " and tipo1='"+S(tipo1)+"' and tipo2='"+S(tipo2)+"' ");
            return tb;
        }
        /// <summary>
        /// Adds one grant row of the kind ObtenerPermisoPlataforma looks up; nothing here stops
        /// duplicates.
        /// </summary>
        public void AgregarPermisosAuxiliar(string codigo,string tipo1,string tipo2,string aux,int codempresa)
        {
            DBDatos bd = new DBDatos();
            string sql = "insert into AuxiliarPermisos(codempresa,codigo,tipo1,tipo2,aux) values(" + codempresa + ",'" + S(codigo) + "','"+S(tipo1)+"','"+S(tipo2) +"','" + S(aux) + "')";
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Removes every grant for this aux in the company, whatever its tipo1, tipo2 or codigo.
        /// </summary>
        public void EliminarPermisoAuxiliar(string codsucursal, int codempresa)
        {
            DBDatos bd = new DBDatos();
            string sql = "Delete AuxiliarPermisos where aux='" + S(codsucursal) + "' and codempresa=" + codempresa;
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Branches whose code is not yet used as codalmacen in the serie table, shaped as
        /// Codigo/Nombre for a combo box.
        /// </summary>
        public DataTable CboSucursalNuevo(int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal as Codigo,sucursal as Nombre FROM Sucursal where codempresa=" + codempresa + " and codsucursal not in (select codalmacen from serie where codempresa=" + codempresa + ")");
            return tb;
        }
        /// <summary>
        /// Every branch of the company as Codigo/Nombre, with no permission filter.
        /// </summary>
        public DataTable CboSucursalRRUU(int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal as Codigo,sucursal as Nombre FROM Sucursal where codempresa=" + codempresa );
            return tb;
        }
        /// <summary>
        /// Branches the user may use, as Codigo/Nombre.
        /// </summary>
        public DataTable CboSucursalEstatico(string usuario, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal as Codigo,sucursal as Nombre FROM Sucursal where codempresa=" + codempresa +
                " and codsucursal in (select codsucursal from PermisosSucursal where codempresa=" + codempresa + " and usuario='" + S(usuario) + "')");
            return tb;
        }
        /// <summary>
        /// Runs the same query as CboSucursalEstatico.
        /// </summary>
        public DataTable CboSucursalSerie(string usuario, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal as Codigo,sucursal as Nombre FROM Sucursal where codempresa=" + codempresa +
                " and codsucursal in (select codsucursal from PermisosSucursal where codempresa=" + codempresa + " and usuario='" + S(usuario) + "')");
            return tb;
        }
        /// <summary>
        /// Spans all companies: a branch is returned when the user holds a permission for that code
        /// in the branch's own company.
        /// </summary>
        public DataTable CboSucursalEstaticoPronosticos( string usuario)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal as Codigo,sucursal as Nombre FROM Sucursal where " +
                " codsucursal in (select codsucursal from PermisosSucursal where usuario='" + S(usuario) + "' and codempresa=Sucursal.codempresa)");
            return tb;
        }
        /// <summary>
        /// Returns the PresupuestoVentaSucursal rows of the company; the rows are not filtered by
        /// user.
        /// </summary>
        public DataTable PresupuestoDiario(string usuario, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codsucursal,codempresa,presupuestoVentaDiario,presupuestoVentaMes,provisioniva,provisionarriendo,provisionprestamo FROM PresupuestoVentaSucursal where codempresa=" + codempresa +" ");
            return tb;
        }
        /// <summary>
        /// Returns the highest branch code by the column's sort order, or "0" when the company has
        /// no branches.
        /// </summary>
        public string ObtenerUltimoCod(int codempresa)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select top 1 codsucursal from Sucursal where codempresa=" + codempresa + " order by codsucursal desc ");
            if (dr != null)
            {
                return dr["codsucursal"].ToString();
            }
            else
            { return "0"; }
        }
        /// <summary>
        /// Inserts code, name, series, warehouse, company and multiturnos; codalmacen2 and
        /// codcajafija are not written.
        /// </summary>
        public void Agregar()
        {
            DBDatos bd = new DBDatos();
            // Only codsucursal goes through S; sucursal, serie and codalmacen call Replace
            // directly, so those must not be null.
            string sql = "insert into Sucursal(codsucursal,sucursal,serie,codalmacen,codempresa,multiturnos) values" +
               "('" + S(pcodsucursal) + "','" + sucursal.Replace("'", "''") + "','" + pserie.Replace("'", "''") + "','" + pcodalmacen.Replace("'", "''") + "'," + pcodempresa +","+multiturnos+")";
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Updates through the stored procedure sp_ModificarSucursal, passing positionally the
        /// code, series, multiturnos, warehouse, the code again and the company; the branch name is
        /// not sent.
        /// </summary>
        public void Modificar()
        {
            DBDatos bd = new DBDatos();
            string sql = "exec sp_ModificarSucursal '" + pcodsucursal.Replace("'", "''") + "', '" + pserie.Replace("'", "''") + "', " + pmultiturnos + ", '" + codalmacen.Replace("'", "''") + "', '"+S(pcodsucursal)+"' ," + pcodempresa ;
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Updates only the series, through sp_ModificarSucursal_serie.
        /// </summary>
        public void ModificarSerie()
        {
            DBDatos bd = new DBDatos();
            string sql = "exec sp_ModificarSucursal_serie '" + pcodsucursal.Replace("'", "''") + "', '" + pserie.Replace("'", "''") + "' ," + pcodempresa ;
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Deletes the branch row only; grant rows in AuxiliarPermisos and PermisosSucursal are
        /// left as they are.
        /// </summary>
        public void Eliminar(string codsucursal, int codempresa)
        {
            DBDatos bd = new DBDatos();
            string sql = "Delete Sucursal where codsucursal='" + S(codsucursal) + "' and codempresa=" + codempresa;
            bd.ActualizarTabla(sql);
        }
    }
    /// <summary>
    /// One serial-number record of an article in a purchase; codfactura 0 marks it as not yet
    /// assigned to an invoice.
    /// </summary>
    public class CompraSerie
    {
        private string pcodarticulo;
        private int pcodcompra;
        private double pstock;
        private string pserie;
        private DateTime pcaducidad;
        private string pmodelo;
        private int pregistro;
        private int pcodfactura;
        private int pcodempresa;

        public string codarticulo { get => pcodarticulo; set => pcodarticulo = value; }
        public int codcompra { get => pcodcompra; set => pcodcompra = value; }
        public double stock { get => pstock; set => pstock = value; }
        public string serie { get => pserie; set => pserie = value; }
        public DateTime caducidad { get => pcaducidad; set => pcaducidad = value; }
        public string modelo { get => pmodelo; set => pmodelo = value; }
        public int registro { get => pregistro; set => pregistro = value; }
        public int codfactura { get => pcodfactura; set => pcodfactura = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }

        private static string S(string v) => (v ?? "").Replace("'", "''");

        public CompraSerie()
        {
        }
        /// <summary>
        /// Serials of one article from one purchase, including the codempresa column, ordered by
        /// registro.
        /// </summary>
        public DataTable ObtenerTodos(string codarticulo, int codempresa,int codcompra)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codarticulo,codcompra,stock,serie,caducidad,modelo,registro,codfactura,codempresa FROM CompraSerie where  codempresa=" + codempresa +
                " and codarticulo='"+S(codarticulo)+"' and codcompra = "+codcompra+" order by registro");
            return tb;
        }
        /// <summary>
        /// Free serials of the article, those with codfactura 0, across all purchases.
        /// </summary>
        public DataTable ObtenerTodos(string codarticulo, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codarticulo,codcompra,stock,serie,caducidad,modelo,registro,codfactura FROM CompraSerie where  codempresa=" + codempresa +
                " and codarticulo='"+S(codarticulo)+"' and codfactura = 0 order by registro");
            return tb;
        }
        /// <summary>
        /// All serials of the article, free or invoiced.
        /// </summary>
        public DataTable ObtenerTodos2(string codarticulo, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("SELECT codarticulo,codcompra,stock,serie,caducidad,modelo,registro,codfactura FROM CompraSerie where  codempresa=" + codempresa +
                " and codarticulo='" + S(codarticulo) + "' order by registro");
            return tb;
        }
        /// <summary>
        /// True when this serial text is already recorded for the article in the company.
        /// </summary>
        public bool ExisteSerie(string codarticulo, int codempresa,string serie)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM CompraSerie where codarticulo='"+S(codarticulo)+"' and codempresa=" + codempresa+ " and serie = '"+S(serie)+"'");
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }
        /// <summary>
        /// True when the article has any serial from the given purchase.
        /// </summary>
        public bool ExisteReg(string codarticulo, int codempresa,int codcompra)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM CompraSerie where codarticulo='"+S(codarticulo)+"' and codempresa=" + codempresa + " and codcompra = "+codcompra);
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }
        /// <summary>
        /// True when the article has serials whose codfactura equals the given value.
        /// </summary>
        public bool ExisteRegFactura(string codarticulo, int codempresa,int random)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM CompraSerie where codarticulo='"+S(codarticulo)+"' and codempresa=" + codempresa + " and codfactura = "+random );
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }
        /// <summary>
        /// True when at least one serial of the article is still free.
        /// </summary>
        public bool ExisteRegLibre(string codarticulo, int codempresa)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM CompraSerie where codarticulo='"+S(codarticulo)+"' and codempresa=" + codempresa + " and codfactura = 0");
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }
        /// <summary>
        /// Counts the article's serials tied to the given codfactura.
        /// </summary>
        public int CantRegFactura(string codarticulo,int codempresa,int codfactura)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM CompraSerie where codarticulo='" + S(codarticulo) + "' and codempresa=" + codempresa + " and codfactura = " + codfactura);
            return int.Parse(dr["cantreg"].ToString());
        }
        /// <summary>
        /// Inserts the current fields; stock is written with the invariant culture so its decimal
        /// point is a period, and caducidad as yyyyMMdd text.
        /// </summary>
        public void Agregar()
        {
            DBDatos bd = new DBDatos();
            // codarticulo calls Replace directly, so it must not be null, unlike serie and modelo,
            // which go through S.
            string sql = "insert into CompraSerie(codarticulo,codcompra,stock,serie,caducidad,modelo,registro,codfactura,codempresa) values" +
               "('" + pcodarticulo.Replace("'", "''") + "'," + pcodcompra + "," + pstock.ToString(CultureInfo.InvariantCulture) + ",'" + S(pserie) + "','" + pcaducidad.ToString("yyyyMMdd") + "','" + S(pmodelo) + "'," + registro + "," + pcodfactura + "," + codempresa + ")";
            bd.ActualizarTabla(sql);
        }

        /// <summary>
        /// Rewrites the mutable columns of the serial picked by codarticulo, registro and
        /// codempresa; registro itself is never changed.
        /// </summary>
        public void Modificar()
        {
            DBDatos bd = new DBDatos();
            string sql = "update CompraSerie set codcompra="+pcodcompra+",stock="+pstock.ToString(CultureInfo.InvariantCulture)+",serie='"+S(pserie)+"',caducidad='"+pcaducidad.ToString("yyyyMMdd")+"',modelo='"+ S(pmodelo)+"',codfactura="+pcodfactura+" where codarticulo='"+S(pcodarticulo)+"' and registro="+pregistro+ "and codempresa=" + pcodempresa;
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Sets only codfactura, matching the row by codarticulo, registro, codempresa and
        /// codcompra.
        /// </summary>
        public void ModificarFactura()
        {
            DBDatos bd = new DBDatos();
            string sql = "update CompraSerie set codfactura ="+ pcodfactura+ " where codarticulo ='" + S(pcodarticulo) + "' and registro = "+ pregistro+ "and codempresa =" + pcodempresa +"and codcompra =" + codcompra;
            bd.ActualizarTabla(sql);
        }
        /// <summary>
        /// Moves every serial in the company whose codfactura equals random to codfactura, whatever
        /// the article, so rows tagged with one temporary number can be passed to a final invoice
        /// code in a single statement.
        /// </summary>
        public void ModificarFacturaRandom(int codfactura,int random,int codempresa)
        {
            DBDatos bd = new DBDatos();
            string sql = "update CompraSerie set codfactura=" + codfactura + " where codfactura=" + random + "and codempresa=" + codempresa;
            bd.ActualizarTabla(sql);
        }
    }
}
