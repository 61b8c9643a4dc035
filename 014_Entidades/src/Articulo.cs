/*
 * Holds one Articulo row as properties and runs the article queries and updates through
 * DBAccess.DBDatos. The two loading constructors fill the properties from a single row. Methods
 * such as Agregar, Modificar and their FM variants send the private fields back as exec
 * statements, so those fields must be set before they are called. The other methods take their
 * inputs as arguments and return a DataTable, DataSet, scalar text or number for grids, searches,
 * stock, pagination and images. Database methods create a fresh DBDatos per call and share no
 * state except the object's fields. The company code codempresa scopes most queries.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
namespace Entidades
{
    /// <summary>
    /// Each property is a plain get/set over a private field with a p prefix. The write methods
    /// read those fields directly, so setting a property or the field has the same effect.
    /// </summary>
    public class Articulo
    {
        /// <summary>
        /// Together with pcodempresa this is the lookup key the code constructor uses. Agregar,
        /// AgregarFM, ModificarFM and Modificar() send it first; Modificar(string) sends it second,
        /// after the code passed as an argument.
        /// </summary>
        private string pcodarticulo;

        public string codarticulo
        {
            get { return pcodarticulo; }
            set { pcodarticulo = value; }
        }
        private string pnombre;

        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        private string pmodelo;

        public string modelo
        {
            get { return pmodelo; }
            set { pmodelo = value; }
        }
        private string pcodgrupo;

        public string codgrupo
        {
            get { return pcodgrupo; }
            set { pcodgrupo = value; }
        }
        private string pcodsubgrupo;

        public string codsubgrupo
        {
            get { return pcodsubgrupo; }
            set { pcodsubgrupo = value; }
        }
        private string pcodmedida;

        public string codmedida
        {
            get { return pcodmedida; }
            set { pcodmedida = value; }
        }
        private string ptipoarticulo;

        public string tipoarticulo
        {
            get { return ptipoarticulo; }
            set { ptipoarticulo = value; }
        }
        /// <summary>
        /// Loaded as 01/01/1901 when the column comes back empty. Both Modificar overloads and
        /// ModificarFM send it as yyyyMMdd text; Agregar and AgregarFM do not send it.
        /// </summary>
        private DateTime pfechaingreso;

        public DateTime fechaingreso
        {
            get { return pfechaingreso; }
            set { pfechaingreso = value; }
        }
        /// <summary>
        /// Loaded by both constructors but not sent by any of the exec calls built from the fields.
        /// Stock changes go through the ActualizarStock and StockCero procedures instead.
        /// </summary>
        private double pstockactual;

        public double stockactual
        {
            get { return pstockactual; }
            set { pstockactual = value; }
        }
        private double pstockmin;

        public double stockmin
        {
            get { return pstockmin; }
            set { pstockmin = value; }
        }
        private double pstockmax;

        public double stockmax
        {
            get { return pstockmax; }
            set { pstockmax = value; }
        }

        private double pprecio1;

        public double precio1
        {
            get { return pprecio1; }
            set { pprecio1 = value; }
        }
        private double pprecio2;

        public double precio2
        {
            get { return pprecio2; }
            set { pprecio2 = value; }
        }
        private double pcosto1;

        public double costo1
        {
            get { return pcosto1; }
            set { pcosto1 = value; }
        }
        private double pcosto2;

        public double costo2
        {
            get { return pcosto2; }
            set { pcosto2 = value; }
        }
        /// <summary>
        /// Read by both constructors but not sent by Agregar, AgregarFM or any Modificar variant,
        /// so a change made here is not written back by them.
        /// </summary>
        private double pcostoFOB;

        public double costoFOB
        {
            get { return pcostoFOB; }
            set { pcostoFOB = value; }
        }
        private string pobservacion;

        public string observacion
        {
            get { return pobservacion; }
            set { pobservacion = value; }
        }
        /// <summary>
        /// Scopes the writes built from fields. AgregarAuxiliar also reads this field instead of
        /// taking a company argument, so it must be set on the instance before that call.
        /// </summary>
        private int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private string pcodigobarra;

        public string codigobarra
        {
            get { return pcodigobarra; }
            set { pcodigobarra = value; }
        }

        private string pcodimp;

        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp = value; }
        }
        private string pnropieza;

        public string nropieza
        {
            get { return pnropieza; }
            set { pnropieza = value; }
        }

        private double pstockreposicion;

        public double stockreposicion
        {
            get { return pstockreposicion; }
            set { pstockreposicion = value; }
        }
        private string pcodproveedor1;

        public string codproveedor1
        {
            get { return pcodproveedor1; }
            set { pcodproveedor1 = value; }
        }
        private string pcodproveedor2;

        public string codproveedor2
        {
            get { return pcodproveedor2; }
            set { pcodproveedor2 = value; }
        }
        private string pcodmarca;

        public string codmarca
        {
            get { return pcodmarca; }
            set { pcodmarca = value; }
        }

        private string pestado;

        public string estado
        {
            get { return pestado; }
            set { pestado = value; }
        }
        private string pcategoria1;

        public string categoria1
        {
            get { return pcategoria1; }
            set { pcategoria1 = value; }
        }

        private double prentabilidad1;

        public double rentabilidad1
        {
            get { return prentabilidad1; }
            set { prentabilidad1 = value; }
        }

        private double prentabilidad2;

        public double rentabilidad2
        {
            get { return prentabilidad2; }
            set { prentabilidad2 = value; }
        }
        private double pcostopro1;

        public double costopro1
        {
            get { return pcostopro1; }
            set { pcostopro1 = value; }
        }
        private double pcostopro2;

        public double costopro2
        {
            get { return pcostopro2; }
            set { pcostopro2 = value; }
        }
        private double ppackstandard;

        public double packstandard
        {
            get { return ppackstandard; }
            set { ppackstandard = value; }
        }
        private double pmedia;

        public double media
        {
            get { return pmedia; }
            set { pmedia = value; }
        }
        /// <summary>
        /// stockcero, duc and duv are filled by the constructors and default to 01/01/1901 when the
        /// column is empty. None of the write methods sends them. ObtenerDSC, ObtenerDUC and
        /// ObtenerDUV read the stored values back as day counts.
        /// </summary>
        private DateTime pstockcero;

        public DateTime stockcero
        {
            get { return pstockcero; }
            set { pstockcero = value; }
        }
        private DateTime pduc;

        public DateTime duc
        {
            get { return pduc; }
            set { pduc = value; }
        }
        private DateTime pduv;

        public DateTime duv
        {
            get { return pduv; }
            set { pduv = value; }
        }

        /// <summary>
        /// Sent by AgregarFM, Modificar() and ModificarFM. Agregar and Modificar(string) do not
        /// send it.
        /// </summary>
        private string pcodalmacen;

        public string codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        /// <summary>
        /// catalogo1 and catalogo2 are parsed with int.Parse from the column text, so the stored
        /// value must read as a whole number. ObtenerArticulosCatalogo2 lists articles whose
        /// catalogo2 is 1.
        /// </summary>
        private int pcatalogo1;

        public int catalogo1
        {
            get { return pcatalogo1; }
            set { pcatalogo1 = value; }
        }
        private int pcatalogo2;

        public int catalogo2
        {
            get { return pcatalogo2; }
            set { pcatalogo2 = value; }
        }
        
        /// <summary>
        /// Neither constructor loads this field, so it stays 0 unless the caller sets it. Agregar
        /// and Modificar() send it, as their last argument.
        /// </summary>
        private int pNoVentasConDecimales;

        public int NoVentasConDecimales
        {
            get { return pNoVentasConDecimales; }
            set { pNoVentasConDecimales = value; }
        }

        /// <summary>
        /// codauxiliar1 and codauxiliar2 are sent only by Agregar and Modificar(). In Agregar they
        /// come right after the article code; in Modificar() they come after codgrupo.
        /// </summary>
        private string pcodauxiliar1;

        public string codauxiliar1
        {
            get { return pcodauxiliar1; }
            set { pcodauxiliar1 = value; }
        }
        private string pcodauxiliar2;

        public string codauxiliar2
        {
            get { return pcodauxiliar2; }
            set { pcodauxiliar2 = value; }
        }
        private string pcodICE;

        public string codICE
        {
            get { return pcodICE; }
            set { pcodICE = value; }
        }

        /// <summary>
        /// Prepares text for a single-quoted T-SQL literal: null becomes an empty string and each
        /// quote is doubled, so d'x becomes d''x. Other characters pass through unchanged,
        /// including the LIKE wildcards % and _. Methods that call Replace directly on a value
        /// throw NullReferenceException when that value is null; this helper turns it into ''.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Leaves every string field null and every number at 0. Agregar and the Modificar family
        /// call Replace on the string fields they send, so each of those fields must be assigned
        /// before the call.
        /// </summary>
        public Articulo()
        {
        }
        /// <summary>
        /// Loads the article for one code and company in a single query. When a row is found, each
        /// column is converted into its property. When none is found, the properties become empty
        /// strings, zeros and 01/01/1901, so an empty codarticulo afterwards marks a missing
        /// article.
        /// </summary>
        public Articulo(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            // This column list includes costopro1, costopro2, rentabilidad1 and rentabilidad2,
            // which the barcode constructor does not select.
            DataRow drow = dts.RegistroTabla("SELECT codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,stockcero,duc,duv,codauxiliar1,codauxiliar2,costopro1,costopro2,rentabilidad1,rentabilidad2 " +
                " FROM Articulo where codarticulo='" + SqlTexto(codarticulo) + "' " +
                " and codempresa=" + codempresa.ToString());
            // A null row is handled as not found and sends control to the defaults branch.
            if (drow != null)
            {
                this.codarticulo = drow["codarticulo"].ToString();
                // Numeric columns go through ToString and double.Parse under the current culture,
                // which round-trip consistently. A NULL column yields an empty string, which
                // double.Parse rejects with a FormatException, so such a row makes the constructor
                // throw.
                this.costopro1 = double.Parse(drow["costopro1"].ToString());
                this.costopro2 = double.Parse(drow["costopro2"].ToString());
                this.rentabilidad1 = double.Parse(drow["rentabilidad1"].ToString());
                this.rentabilidad2 = double.Parse(drow["rentabilidad2"].ToString());
                this.nombre = drow["nombre"].ToString();
                this.codauxiliar1 = drow["codauxiliar1"].ToString();
                this.codauxiliar2 = drow["codauxiliar2"].ToString();
                this.modelo = drow["modelo"].ToString();
                this.codgrupo = drow["codgrupo"].ToString();
                this.codsubgrupo = drow["codsubgrupo"].ToString();
                this.codmedida = drow["codmedida"].ToString();
                this.tipoarticulo = drow["tipoarticulo"].ToString();
                // An empty text, which a NULL date column produces, maps to 01/01/1901. Because
                // day and month are both 01, Convert.ToDateTime gives the same date whether the
                // culture reads the day or the month first.
                if (drow["fechaingreso"].ToString() == "")
                    this.fechaingreso = Convert.ToDateTime("01/01/1901");
                else
                    this.fechaingreso = Convert.ToDateTime(drow["fechaingreso"].ToString());
                this.stockactual = double.Parse(drow["stockactual"].ToString());
                this.precio1 = double.Parse(drow["precio1"].ToString());
                this.precio2 = double.Parse(drow["precio2"].ToString());
                this.costo1 = double.Parse(drow["costo1"].ToString());
                this.costo2 = double.Parse(drow["costo2"].ToString());
                this.costoFOB = double.Parse(drow["costoFOB"].ToString());
                this.observacion = drow["observacion"].ToString();
                // int.Parse follows the same text path as the doubles, so codempresa must be
                // present and integral in the row.
                this.codempresa = int.Parse(drow["codempresa"].ToString());
                this.codigobarra = drow["codigobarra"].ToString();
                this.stockmin = double.Parse(drow["stockmin"].ToString());
                this.stockmax = double.Parse(drow["stockmax"].ToString());
                this.codimp = drow["codimp"].ToString();
                this.nropieza = drow["nropieza"].ToString();
                this.stockreposicion = double.Parse(drow["stockreposicion"].ToString());
                this.codproveedor1 = drow["codproveedor1"].ToString();
                this.codproveedor2 = drow["codproveedor2"].ToString();
                this.codmarca = drow["codmarca"].ToString();
                this.estado = drow["estado"].ToString();
                this.categoria1 = drow["categoria1"].ToString();
                this.packstandard = double.Parse(drow["packstandard"].ToString());
                this.media = double.Parse(drow["media"].ToString());
                this.codalmacen = drow["codalmacen"].ToString();
                this.catalogo1 = int.Parse(drow["catalogo1"].ToString());
                this.catalogo2 = int.Parse(drow["catalogo2"].ToString());
                this.codICE = drow["codICE"].ToString();

                // duc, duv and stockcero use the same empty-to-01/01/1901 rule as fechaingreso.
                if (drow["duc"].ToString() == "")
                    this.duc = Convert.ToDateTime("01/01/1901");
                else
                    this.duc = Convert.ToDateTime(drow["duc"].ToString());
                if (drow["duv"].ToString() == "")
                    this.duv = Convert.ToDateTime("01/01/1901");
                else
                    this.duv = Convert.ToDateTime(drow["duv"].ToString());
                if (drow["stockcero"].ToString() == "")
                    this.stockcero = Convert.ToDateTime("01/01/1901");
                else
                    this.stockcero = Convert.ToDateTime(drow["stockcero"].ToString());
            }
            else
            {
                // This branch does not assign costopro1, costopro2, rentabilidad1, rentabilidad2
                // or NoVentasConDecimales, so they keep their default 0.
                this.codarticulo = "";
                this.nombre = "";
                this.codauxiliar1 = "";
                this.codauxiliar2 = "";
                this.modelo = "";
                this.codgrupo = "";
                this.codsubgrupo = "";
                this.codmedida = "";
                this.tipoarticulo = "";
                this.fechaingreso = Convert.ToDateTime("01/01/1901");
                this.duv = Convert.ToDateTime("01/01/1901");
                this.duc = Convert.ToDateTime("01/01/1901");
                this.stockcero = Convert.ToDateTime("01/01/1901");
                this.stockactual = 0;
                this.precio1 = 0;
                this.precio2 = 0;
                this.costo1 = 0;
                this.costo2 = 0;
                this.costoFOB = 0;
                this.observacion = "";
                this.codempresa = 0;
                this.codigobarra = "";
                this.stockmin = 0;
                this.stockmax = 0;
                this.codimp = "";
                this.nropieza = "";
                this.stockreposicion = 0;
                this.codproveedor1 = "";
                this.codproveedor2 = "";
                this.codmarca = "";
                this.estado = "";
                this.categoria1 = "";
                this.packstandard = 0;
                this.media = 0;
                this.codalmacen = "";
                this.catalogo1 = 0;
                this.catalogo2 = 0;
                this.codICE = "";
                
            }
        }
        /// <summary>
        /// Loads one article by barcode. NoAsignarNada only separates this signature from the code
        /// lookup and is not read. A row matches when codigobarra equals the text exactly, or
        /// contains the text followed later by a semicolon. The ORDER BY ranks exact matches 0 and
        /// pattern matches 1, and TOP 1 then takes the first row.
        /// </summary>
        public Articulo(string NoAsignarNada, string codbarra , int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            // Trace: with codigobarra '111;222', searching '111' matches through the LIKE pattern.
            // Searching '222' matches only exactly or when a semicolon follows it later in the
            // value. A shorter text such as '11' also satisfies the pattern. When several rows
            // qualify without an exact match, this ORDER BY does not fix which one TOP 1 returns.
            DataRow drow = dts.RegistroTabla("SELECT top 1 codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,stockcero,duc,duv,codauxiliar1,codauxiliar2 " +
                " FROM Articulo where (codigobarra='" + SqlTexto(codbarra) + "' or codigobarra like '%" + SqlTexto(codbarra) + "%;%') " +
                " and codempresa=" + codempresa.ToString() +
                " order by case when codigobarra='" + SqlTexto(codbarra) + "' then 0 else 1 end");
            // Fills the same properties as the code constructor except costopro1, costopro2,
            // rentabilidad1 and rentabilidad2. This query does not select those four, so they stay
            // 0.
            if (drow != null)
            {
                this.codarticulo = drow["codarticulo"].ToString();
                this.nombre = drow["nombre"].ToString();
                this.codauxiliar1 = drow["codauxiliar1"].ToString();
                this.codauxiliar2 = drow["codauxiliar2"].ToString();
                this.modelo = drow["modelo"].ToString();
                this.codgrupo = drow["codgrupo"].ToString();
                this.codsubgrupo = drow["codsubgrupo"].ToString();
                this.codmedida = drow["codmedida"].ToString();
                this.tipoarticulo = drow["tipoarticulo"].ToString();
                if (drow["fechaingreso"].ToString() == "")
                    this.fechaingreso = Convert.ToDateTime("01/01/1901");
                else
                    this.fechaingreso = Convert.ToDateTime(drow["fechaingreso"].ToString());
                this.stockactual = double.Parse(drow["stockactual"].ToString());
                this.precio1 = double.Parse(drow["precio1"].ToString());
                this.precio2 = double.Parse(drow["precio2"].ToString());
                this.costo1 = double.Parse(drow["costo1"].ToString());
                this.costo2 = double.Parse(drow["costo2"].ToString());
                this.costoFOB = double.Parse(drow["costoFOB"].ToString());
                this.observacion = drow["observacion"].ToString();
                this.codempresa = int.Parse(drow["codempresa"].ToString());
                this.codigobarra = drow["codigobarra"].ToString();
                this.stockmin = double.Parse(drow["stockmin"].ToString());
                this.stockmax = double.Parse(drow["stockmax"].ToString());
                this.codimp = drow["codimp"].ToString();
                this.nropieza = drow["nropieza"].ToString();
                this.stockreposicion = double.Parse(drow["stockreposicion"].ToString());
                this.codproveedor1 = drow["codproveedor1"].ToString();
                this.codproveedor2 = drow["codproveedor2"].ToString();
                this.codmarca = drow["codmarca"].ToString();
                this.estado = drow["estado"].ToString();
                this.categoria1 = drow["categoria1"].ToString();
                this.packstandard = double.Parse(drow["packstandard"].ToString());
                this.media = double.Parse(drow["media"].ToString());
                this.codalmacen = drow["codalmacen"].ToString();
                this.catalogo1 = int.Parse(drow["catalogo1"].ToString());
                this.catalogo2 = int.Parse(drow["catalogo2"].ToString());
                this.codICE = drow["codICE"].ToString();

                if (drow["duc"].ToString() == "")
                    this.duc = Convert.ToDateTime("01/01/1901");
                else
                    this.duc = Convert.ToDateTime(drow["duc"].ToString());
                if (drow["duv"].ToString() == "")
                    this.duv = Convert.ToDateTime("01/01/1901");
                else
                    this.duv = Convert.ToDateTime(drow["duv"].ToString());
                if (drow["stockcero"].ToString() == "")
                    this.stockcero = Convert.ToDateTime("01/01/1901");
                else
                    this.stockcero = Convert.ToDateTime(drow["stockcero"].ToString());
            }
            else
            {
                // Same not-found defaults as the code constructor, so a missing barcode also
                // leaves codarticulo empty.
                this.codarticulo = "";
                this.nombre = "";
                this.codauxiliar1 = "";
                this.codauxiliar2 = "";
                this.modelo = "";
                this.codgrupo = "";
                this.codsubgrupo = "";
                this.codmedida = "";
                this.tipoarticulo = "";
                this.fechaingreso = Convert.ToDateTime("01/01/1901");
                this.duv = Convert.ToDateTime("01/01/1901");
                this.duc = Convert.ToDateTime("01/01/1901");
                this.stockcero = Convert.ToDateTime("01/01/1901");
                this.stockactual = 0;
                this.precio1 = 0;
                this.precio2 = 0;
                this.costo1 = 0;
                this.costo2 = 0;
                this.costoFOB = 0;
                this.observacion = "";
                this.codempresa = 0;
                this.codigobarra = "";
                this.stockmin = 0;
                this.stockmax = 0;
                this.codimp = "";
                this.nropieza = "";
                this.stockreposicion = 0;
                this.codproveedor1 = "";
                this.codproveedor2 = "";
                this.codmarca = "";
                this.estado = "";
                this.categoria1 = "";
                this.packstandard = 0;
                this.media = 0;
                this.codalmacen = "";
                this.catalogo1 = 0;
                this.catalogo2 = 0;
                this.codICE = "";
            }

        }
        // Aqui para saber si ya existen articulos
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            // Counts every article of the company, including the '_' code that most list queries
            // exclude. An aggregate without GROUP BY always returns one row, so drow is read
            // without a null check.
            DataRow drow = dts.RegistroTabla("select isnull(count(*),0) as cantreg " +
                "FROM articulo where codempresa=" + codempresa.ToString());
            contReg = int.Parse(drow["cantreg"].ToString());
            return contReg;
        }
        /// <summary>
        /// Returns at most 50 articles of the group ordered by code, with only code, name and
        /// group. The '_' code is left out, as in most list queries here.
        /// </summary>
        public DataTable ObtenerTodosGrupo(string codgrupo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT top 50 codarticulo,nombre,codgrupo" +
                " FROM Articulo where codgrupo='" + SqlTexto(codgrupo) + "' " +
                " and codempresa=" + codempresa.ToString()+ " and codarticulo <> '_'" +
                " order by codarticulo");
            return dtable;
        }

        /// <summary>
        /// Returns a table of at most one row for the exact code. stockcero, duv and duc are
        /// converted through style 103 and come back as day/month/year text rather than dates.
        /// fechaingreso keeps its stored type.
        /// </summary>
        public DataTable Top1(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT top 1 codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,convert(varchar,(CONVERT(date,stockcero,103)),103) as stockcero ,convert(varchar,(CONVERT(date,duv,103)),103) as duv  ,convert(varchar,(CONVERT(date,duc,103)),103) as duc" +
                " FROM Articulo where codarticulo='" + SqlTexto(codarticulo) + "' " +
                " and codempresa=" + codempresa.ToString() + " and codarticulo <> '_'" +
                " order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Same lookup as Top1, but it adds codauxiliar1 and returns none of stockcero, duc or duv.
        /// </summary>
        public DataTable Top2(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT top 1 codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,codauxiliar1" +
                " FROM Articulo where codarticulo='" + SqlTexto(codarticulo) + "' " +
                " and codempresa=" + codempresa.ToString() + " and codarticulo <> '_'" +
                " order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Resolves a scanned text that may be either an article code or a barcode. The first half
        /// of the UNION ALL returns the row whose code equals the text and labels it 'NO' in
        /// ascodigo. The second half returns rows whose codigobarra equals it and labels them 'SI'.
        /// Each CASE is always true under its own WHERE, so the label only records which half
        /// produced the row. An article whose code and barcode both equal the text appears twice;
        /// no match gives an empty table.
        /// </summary>
        public DataTable Buscbarra(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select (case when codarticulo='" + SqlTexto(codarticulo) + "' then 'NO' else 'SI' END) as ascodigo,codarticulo,codigobarra,codmedida,codimp  From Articulo where codempresa=" + codempresa.ToString() + " and codarticulo='" + SqlTexto(codarticulo) + "' " +
                " UNION ALL " +
                " Select (case when codigobarra='" + SqlTexto(codarticulo) + "' then 'SI' else 'NO' END) as ascodigo,codarticulo,codigobarra,codmedida,codimp  From Articulo " +
                " where codigobarra ='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString());
            return dtable;
        }
        /// <summary>
        /// Active list: excludes the '_' code and estado 'I' or 'X'. A &lt;&gt; comparison with
        /// NULL is not true, so rows with a NULL estado drop out as well. nombrearticulo repeats
        /// nombre under a second column name.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa )
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion, " +
                " 'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,catalogo1,catalogo2,codICE" +
                " FROM Articulo where  codempresa=" + codempresa.ToString()  + "  and codarticulo <> '_' " +
                " and estado<>'I' and estado<>'X'" +
                " order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Same columns and filter as ObtenerTodos, plus FraccionLB.
        /// </summary>
        public DataTable ObtenerTodosPos(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            // FraccionLB is 1 when the company has an ArticuloAuxiliar row with tipo1 '33', valor1
            // 1 and codigo equal to the article code, and isnull turns the no-row case into 0. The
            // LEFT JOIN adds no selected columns. Because it is a left join, an article without a
            // matching auxiliary row still appears.
            DataTable dtable = dts.DatosTabla(
                "SELECT " +
                    "codarticulo, a.nombre, modelo, codgrupo, codmedida, tipoarticulo, fechaingreso, " +
                    "stockactual, precio1, precio2, costo1, costo2, observacion, " +
                    "'nombrearticulo'=(a.nombre), codigobarra, stockmin, stockmax, codimp, nropieza, stockreposicion, " +
                    "codsubgrupo, codproveedor1, codproveedor2, codmarca, estado, categoria1, costopro1, " +
                    "costopro2, rentabilidad1, rentabilidad2, packstandard, media, catalogo1, catalogo2, codICE, " +
                    "isnull((select top 1 valor1 from ArticuloAuxiliar where tipo1='33' and valor1=1 and codigo=a.codarticulo and codempresa=a.codempresa),0) AS FraccionLB " +
                "FROM Articulo a " +
                "LEFT JOIN ArticuloAuxiliar aa ON aa.codigo = a.codarticulo AND aa.codempresa = a.codempresa AND aa.tipo1 = '33' AND aa.valor1 = 1 " +
                "where  a.codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' " +
                "and estado<>'I' and estado<>'X' " +
                "order by codarticulo");

            return dtable;
        }
        /// <summary>
        /// Returns code, name and barcode for every company article except '_'. Unlike
        /// ObtenerTodos, it applies no estado filter.
        /// </summary>
        public DataTable ObtenerTodosCbo( int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT codarticulo, nombre,codigobarra " +
                " FROM Articulo where  codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' " +
                " order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Filters by codimp and renames the columns Codigo, Nombre and Barra for display.
        /// </summary>
        public DataTable ObtenerTodosCbo(string codimp, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT codarticulo as Codigo, Nombre,codigobarra as Barra " +
                " FROM Articulo where  codempresa=" + codempresa.ToString() + " and codimp = '" + SqlTexto(codimp) + "' and codarticulo <> '_' " +
                " order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Keeps only tipoarticulo 'T' or 'E', with columns renamed Codigo and Nombre.
        /// </summary>
        public DataTable ObtenerTodosCboProduccion( int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT codarticulo as Codigo, Nombre " +
                " FROM Articulo where  codempresa=" + codempresa.ToString() + " and codarticulo <> '_' " +
                " AND (tipoarticulo='T' OR tipoarticulo='E') " +
                " order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Excludes tipoarticulo 'S' and 'V'; NOT IN is not true for NULL, so a NULL tipoarticulo
        /// is excluded too. There is no estado filter. descripciongrupo comes from a per-row TOP 1
        /// lookup in grupo for the same company and is NULL when no group matches.
        /// </summary>
        public DataTable ObtenerTodosProduccion(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= articulo.codgrupo and gr.codempresa=articulo.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion, " +
                " 'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,catalogo1,catalogo2,codICE" +
                " FROM Articulo where  codempresa=" + codempresa.ToString() + " and tipoarticulo not in ('S','V') " +
                " and codarticulo <> '_' order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// The inner join to grupo drops any article whose codgrupo has no grupo row for the
        /// company. ObtenerTodosProduccion's per-row subquery keeps such articles with a NULL
        /// description.
        /// </summary>
        public DataTable ObtenerTodosFactura(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT ar.codarticulo,ar.nombre,ar.codgrupo,gr.descripcion as descripciongrupo ,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2, " +
                " 'nombrearticulo'=(nombre),codigobarra,codimp" +
                " FROM Articulo ar inner join grupo gr on gr.codgrupo=ar.codgrupo where ar.codempresa=" + codempresa.ToString() + " and gr.codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' order by codarticulo");
            return dtable;
        }
        /// <summary>
        /// Returns only code and name, under the same '_' and estado filter as ObtenerTodos,
        /// ordered by code.
        /// </summary>
        public DataTable ObtenerTodosFacturaTEMPORAL(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT ar.codarticulo, " +
                " 'nombrearticulo'=(ar.nombre)" +
                " FROM Articulo ar where ar.codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' order by ar.codarticulo");
            return dtable;
        }
        /// <summary>
        /// duv and duc come back as whole days, DATEDIFF(day, stored, getdate()), instead of dates.
        /// A NULL date is replaced by getdate() and so counts as 0, and a duv five days back gives
        /// 5. Rows are ordered by name, and there is no estado filter.
        /// </summary>
        public DataTable ObtenerTodos2(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT art.codarticulo,art.nombre,art.modelo,art.codgrupo,art.codmedida,art.tipoarticulo,art.fechaingreso,art.stockactual,art.precio1,art.precio2,art.costo1,art.costo2,art.observacion,art.codempresa,art.codigobarra,art.stockmin,art.stockmax,art.codimp,art.nropieza,art.stockreposicion,art.codsubgrupo,art.codproveedor1,art.codproveedor2,art.codmarca,art.estado,art.categoria1,art.rentabilidad1,art.rentabilidad2,art.stockcomprometido,art.stockdespachar,art.stockllegar,art.costopro1,art.costopro2,art.packstandard,art.media " +
                ",'duv' = (DATEDIFF(day, (isnull((select duv from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo), getdate())), (getdate()))),'duc'  = (DATEDIFF(day, (isnull((select duc from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo), getdate())), (getdate()))) " +
                " FROM Articulo art where  codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' order by art.nombre");
            return dtable;
        }

        /// <summary>
        /// SqlQuery is placed verbatim between WHERE and codempresa=. It must therefore be empty or
        /// end with a connector, as in "nombre like '%x%' and ". Nothing excludes the '_' code or
        /// filters estado.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            DataTable dtable = dts.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where  gr.codgrupo= articulo.codgrupo and gr.codempresa=articulo.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion, " +
                " 'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,packstandard,media" +
                " FROM Articulo where " + SqlQuery +
                " codempresa=" + codempresa.ToString() + " order by codarticulo ");
            return dtable;
        }
        /// <summary>
        /// Same fragment rule as ObtenerTodosBusqueda, so SqlQuery must be empty or end with a
        /// connector. The columns and day counts match ObtenerTodos2, and rows are ordered by name.
        /// </summary>
        public DataTable ObtenerTodosBusqueda2(string SqlQuery, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT art.codarticulo,art.nombre,art.modelo,art.codgrupo,art.codmedida,art.tipoarticulo,art.fechaingreso,art.stockactual,art.precio1,art.precio2,art.costo1,art.costo2,art.observacion,art.codempresa,art.codigobarra,art.stockmin,art.stockmax,art.codimp,art.nropieza,art.stockreposicion,art.codsubgrupo,art.codproveedor1,art.codproveedor2,art.codmarca,art.estado,art.categoria1,art.rentabilidad1,art.rentabilidad2,art.stockcomprometido,art.stockdespachar,art.stockllegar,art.costopro1,art.costopro2,art.packstandard,art.media " +
                ",'duv' = (DATEDIFF(day, (isnull((select duv from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo), getdate())), (getdate()))),'duc'  = (DATEDIFF(day, (isnull((select duc from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo), getdate())), (getdate()))) " +
                " FROM Articulo art where " + SqlQuery +
                " codempresa=" + codempresa.ToString()+" order by art.NOMBRE ");
            return dtable;
        }
        /// <summary>
        /// Runs dbo.spArticulo_Buscar with typed parameters. A null nombre is sent as an empty
        /// string, and a null or empty codalmacen as SQL NULL. Each value is declared with the size
        /// the procedure parameter uses.
        /// </summary>
        public DataTable ObtenerTodosNombre(string nombre, int codempresa, string codalmacen)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@nombre", SqlDbType.VarChar, 250) { Value = (object)nombre ?? "" },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codalmacen", SqlDbType.VarChar, 6) { Value = !string.IsNullOrEmpty(codalmacen) ? (object)codalmacen : DBNull.Value }
            };

            return dts.EjecutarSPTabla("dbo.spArticulo_Buscar", parametros);
        }
        /// <summary>
        /// Two-argument form of the name search through dbo.spArticulo_BuscarSimple. A null nombre
        /// is sent as ''.
        /// </summary>
        public DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            var parametros = new SqlParameter[]
            {
        new SqlParameter("@nombre", SqlDbType.VarChar, 250) { Value = (object)(nombre ?? "") },
        new SqlParameter("@codempresa", SqlDbType.Int) { Value = (object)codempresa }
            };

            return dts.EjecutarSPTabla("dbo.spArticulo_BuscarSimple", parametros);
        }

        /// <summary>
        /// condicion travels as a VarChar(2000) parameter, NULL when null or empty. ADO.NET cuts
        /// input values to the declared size, so text past 2000 characters does not reach the
        /// procedure.
        /// </summary>
        public DataTable ObtenerTodosNombre2(string condicion,string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@nombre", SqlDbType.VarChar, 250) { Value = (object)nombre ?? "" },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@condicion", SqlDbType.VarChar, 2000) { Value = !string.IsNullOrEmpty(condicion) ? (object)condicion : DBNull.Value }
            };

            return dts.EjecutarSPTabla("dbo.spArticulo_BuscarExtendido", parametros);
        }

        /// <summary>
        /// Passes the code as VarChar(50) to dbo.spArticulo_BuscarRelacionados, with '' for null,
        /// and returns its table.
        /// </summary>
        public DataTable ObtenerTodosNombreSimilar(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@codarticulo", SqlDbType.VarChar, 50) { Value = (object)codarticulo ?? "" },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = (object)codempresa }
            };

            return dts.EjecutarSPTabla("dbo.spArticulo_BuscarRelacionados", parametros);
        }
        /// <summary>
        /// The argument, whatever its name, runs as the complete SQL statement, so the caller
        /// builds the whole query.
        /// </summary>
        public DataTable ObtenerTodosNombre_filtro(string marca)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            return dts.DatosTabla(marca);
        }


        /// <summary>
        /// Builds the exec as text. For example, nombre d'x with company 3 becomes exec
        /// dbo.spBuscarArticulosPOS 'd''x',3. A null nombre throws NullReferenceException before
        /// any query runs.
        /// </summary>
        public DataTable ObtenerTodosNombrePOS(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec dbo.spBuscarArticulosPOS '" + nombre.Replace("'", "''") + "'," + codempresa.ToString());

            return dtable;
        }

        /// <summary>
        /// Same text-built call shape as ObtenerTodosNombrePOS, against spBuscarArticulosNombre. It
        /// differs from the three-argument ObtenerTodosNombre2 only by parameter list.
        /// </summary>
        public DataTable ObtenerTodosNombre2(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec dbo.spBuscarArticulosNombre '" + nombre.Replace("'", "''") + "'," + codempresa.ToString());

            return dtable;
        }

        /// <summary>
        /// Parameterised call to dbo.spArticulo_BuscarConStockAB, with '' for a null name.
        /// </summary>
        public DataTable ObtenerTodosNombreM(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            var parametros = new SqlParameter[]
            {
        new SqlParameter("@nombre", SqlDbType.VarChar, 250) { Value = (object)nombre ?? "" },
        new SqlParameter("@codempresa", SqlDbType.Int) { Value = (object)codempresa }
            };

            return dts.EjecutarSPTabla("dbo.spArticulo_BuscarConStockAB", parametros);
        }

        /// <summary>
        /// Returns up to 200 rows ordered by name where the text occurs anywhere in name, code,
        /// modelo or barcode. costo scales costo1 by codimp and rounds to two decimals: '0' keeps
        /// it, '5' multiplies by 1.05 and 'I' by 1.15. For example, costo1 20 with '5' gives 21.00.
        /// Any other codimp leaves costo NULL, because the CASE has no ELSE. Marca and Proveedor
        /// fall back to ''.
        /// </summary>
        public DataTable ObtenerTodosNombreMFact(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT top 200 codarticulo,nombre,codmedida,stockactual,codimp," +
                "case when codimp='0' then convert(decimal(18,2),costo1) when codimp='5' then convert(decimal(18,2),costo1*1.05) " +
                "when codimp='I' then convert(decimal(18,2),costo1*1.15) end as 'costo'," +
                "'Marca'=isnull((select top 1 nombre from marca where codempresa=arr.codempresa and codarticulo=arr.codarticulo and codmarca=arr.codmarca),'')," +
                "'Proveedor'=isnull((select top 1 nombre from Proveedor where codempresa=" + codempresa.ToString() + " and proveedor.codproveedor=arr.codproveedor2),'') " +
                "FROM Articulo arr where (arr.nombre like '%" + nombre.Replace("'", "''") + "%' OR arr.codarticulo like '%" + nombre.Replace("'", "''") + "%' " +
                " OR arr.modelo like '%" + nombre.Replace("'", "''") + "%' OR arr.codigobarra like '%" + nombre.Replace("'", "''") + "%') " +
                "and arr.codempresa=" + codempresa.ToString() + "  and arr.codarticulo <> '_' order by arr.nombre");
            return dtable;
        }

        public DataTable ObtenerTodosNombreFarma(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                "declare @busqueda varchar(100)='%" + SqlTexto(nombre) + "%' " +
                "SELECT codarticulo, nombre, codmedida, stockactual, codimp, " +
                "case when codimp='0' then convert(decimal(18,2),costo1) " +
                "     when codimp='5' then convert(decimal(18,2),costo1*1.05) " +
                "     when codimp='I' then convert(decimal(18,2),costo1*1.15) end as 'costo', " +
                "'Fabricante' = isnull((select top 1 nombre from marca where codempresa = arr.codempresa and codarticulo = arr.codarticulo and codmarca = arr.codmarca),'') , " +
                "'Proveedor' = isnull((select top 1 nombre from Proveedor where codempresa = " + codempresa.ToString() + " and proveedor.codproveedor = arr.codproveedor2),'') " +
                "FROM Articulo arr where( " +
                "arr.nombre like @busqueda OR arr.codarticulo like @busqueda OR arr.modelo like @busqueda OR arr.codigobarra like @busqueda " +
                "OR arr.codarticulo in (" +
                "select codarticulo from ArticuloCualidades where codempresa= arr.codempresa and " +
                " ( codcualidad1 = isnull((select codigo from ArticuloAuxiliar where codempresa = arr.codempresa and tipo1 = 1 and nombre like @busqueda),'') or " +
                "   codcualidad2 = isnull((select codigo from ArticuloAuxiliar where codempresa = arr.codempresa and tipo1 = 2 and nombre like @busqueda),'') " +
                " ) " +
                " )" +
                ")" +
                " and arr.codempresa = " + codempresa.ToString() + " and arr.codarticulo <> '_' order by arr.nombre"
            );
            return dtable;
        }

        /// <summary>
        /// Lists the article's stock per warehouse. Only warehouses that PermisosAlmacen grants to
        /// the user with permisoReportes = 1 under codempresaPermiso are included, and that company
        /// may differ from the stock's company. The column labelled codalmacen holds the warehouse
        /// name looked up in almacen.
        /// </summary>
        public DataTable ObtenerTodosStockAlmacenes(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("SELECT (select nombre from almacen where codempresa=" + codempresa.ToString() + " and codalmacen=stalma.codalmacen) as codalmacen, stockactual " +
                "FROM stAlma where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString() + " and" +
                " stAlma.codalmacen in (select almacen from PermisosAlmacen where codempresa =" + codempresaPermiso.ToString() + " and usuario ='" + SqlTexto(usuario) + "'  and codarticulo <> '_' and permisoReportes=1) order by codalmacen");
            return dtable;
        }
        /// <summary>
        /// The outer isnull turns a missing stalma row into 0, and the inner one covers a NULL
        /// stockactual. A SELECT without FROM always yields one row, so an unknown article or
        /// warehouse pair returns 0 instead of failing.
        /// </summary>
        public double ObtenerStockUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            double dtable = double.Parse(dts.RegistroTabla(" select isnull((SELECT top 1 isnull(stockactual,0)  FROM stalma where codarticulo='" + SqlTexto(codarticulo) + "' and codalmacen='" + SqlTexto(codalmacen) + "'  and codarticulo <> '_' " +
                " and codempresa=" + codempresa.ToString() + "),0) as stockactual")["stockactual"].ToString());
            return dtable;
        }
        /// <summary>
        /// Same query as ObtenerStockUnAlmacen, returned as a one-row table with column stockactual
        /// instead of a parsed double.
        /// </summary>
        public DataTable ObtenerStockUnAlmacen_Table(string codarticulo, string codalmacen, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(" select isnull((SELECT top 1 isnull(stockactual,0)  FROM stalma where codarticulo='" + SqlTexto(codarticulo) + "' and codalmacen='" + SqlTexto(codalmacen) + "'  and codarticulo <> '_' " +
                " and codempresa=" + codempresa.ToString() + "),0) as stockactual");
            return dtable;
        }
        /// <summary>
        /// Returns warehouse codes and stock under the captions Almacén and Stock. The permission
        /// check uses the same company as the stock rows.
        /// </summary>
        public DataTable ObtenerStockTodosAlmacenes(string codarticulo, string usuario, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select codalmacen as Almacén,stockactual as Stock FROM stalma where codarticulo='" + SqlTexto(codarticulo) + "' " +
                " and codempresa=" + codempresa.ToString() + " and stalma.codalmacen in (select almacen from PermisosAlmacen where codempresa =" + codempresa.ToString() + " and usuario ='" + SqlTexto(usuario) + "' and codarticulo <> '_' and permisoReportes=1)");
            return dtable;
        }
        /// <summary>
        /// Like ObtenerStockTodosAlmacenes, but it shows the warehouse name, keeps the code in 'Cod
        /// Almacen' and takes permissions from codempresaPermiso.
        /// </summary>
        public DataTable ObtenerStockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa,int codempresaPermiso)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select (select nombre from Almacen where Almacen.codalmacen=stalma.codalmacen and Almacen.codempresa=stalma.codempresa) as Almacén,stockactual as Stock" +
                ",codalmacen as 'Cod Almacen' FROM stalma where codarticulo='" + SqlTexto(codarticulo) + "' " +
                " and codempresa=" + codempresa.ToString() + " and stalma.codalmacen in (select almacen from PermisosAlmacen where codempresa =" + codempresaPermiso.ToString() + " and usuario ='" + SqlTexto(usuario) + "'  and codarticulo <> '_' and permisoReportes=1)");
            return dtable;
        }
        /// <summary>
        /// Same two-level isnull as ObtenerStockUnAlmacen, so a missing row or NULL
        /// stockcomprometido returns 0.
        /// </summary>
        public double ObtenerStockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            double dtable = double.Parse(dts.RegistroTabla("select isnull((SELECT top 1 isnull(stockcomprometido,0)  FROM stalma where codarticulo='" + SqlTexto(codarticulo) + "'  and codarticulo <> '_' and codalmacen='" + SqlTexto(codalmacen) + "' and codempresa="
            + codempresa.ToString() + "),0) as stockcomprometido")["stockcomprometido"].ToString());
            return dtable;
        }
        /// <summary>
        /// Returns tipoarticulo as text. When the article does not exist, the outer isnull supplies
        /// 0, which comes back as "0".
        /// </summary>
        public string ObtenerTipoArticulo(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string dtable = dts.RegistroTabla("select isnull ((select top 1 isnull(tipoarticulo,0) from articulo where codarticulo= '" + SqlTexto(codarticulo) + "' and codempresa= " + codempresa.ToString() + "),0) as tipoarticulo")["tipoarticulo"].ToString();
            return dtable;
        }


        /// <summary>
        /// Computes the page count with integer arithmetic, (count-1)/registrospagina + 1, then
        /// fetches the requested page through spArticulopaginado. With 101 articles and 50 per page
        /// this gives 100/50+1 = 3, and with 100 it gives 2. With none it gives -1/50+1, which is 1
        /// because T-SQL integer division truncates toward zero. registrospagina must be nonzero,
        /// or the count divides by zero.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow drTP = dts.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas " +
                " FROM articulo where " +
                " codempresa=" + codempresa.ToString());
            // The count query is an aggregate and always returns one row, so the index and parse
            // run without a null check.
            totalpaginas = int.Parse(drTP["totalpaginas"].ToString());
            DataTable dtable = dts.DatosTabla("exec spArticulopaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return dtable;
        }
        /// <summary>
        /// strsql is placed verbatim before codempresa= in the count, so it must be empty or end
        /// with a connector such as 'and '. strsql2 goes to spArticulopaginadobusqueda inside
        /// single quotes without quote doubling, so any quote in it must already be doubled. The
        /// count comes only from strsql and the rows only from strsql2, so both must express the
        /// same filter for totalpaginas to fit the rows.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow drTP = dts.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas " +
                " FROM articulo where " + strsql +
                " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(drTP["totalpaginas"].ToString());

            DataTable dtable = dts.DatosTabla("exec spArticulopaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return dtable;
        }
        /// <summary>
        /// Reads the first column of the procedure's row as the page and the second as the row
        /// within that page, for the given page size. A null result from RegistroTabla makes the
        /// index throw.
        /// </summary>
        public void ObtenerPosicion(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla("exec dbo.spArticuloUbicacionPaginado " + codempresa.ToString() + ",'" + SqlTexto(codarticulo) + "'," + registrospagina.ToString());
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }
        /// <summary>
        /// Same page-and-row reading as ObtenerPosicion, from spArticuloUbicacionPaginadoDevExp.
        /// </summary>
        public void ObtenerPosicionDevExp(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla("exec dbo.spArticuloUbicacionPaginadoDevExp " + codempresa.ToString() + ",'" + SqlTexto(codarticulo) + "'," + registrospagina.ToString());
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }

        /// <summary>
        /// Fetches one page from spArticulopaginadoNomb without computing a page count.
        /// TotalPaginas can supply the count separately.
        /// </summary>
        public DataTable ObtenerTodosPaginadoNomb(int codempresa, int paginasolicitada, int registrospagina)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec spArticulopaginadoNomb  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return dtable;
        }
        /// <summary>
        /// Passes only the company to dbo.spObtenerArticulosGridSimple and returns its table.
        /// </summary>
        public DataTable ObtenerTodos_gridControl(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec dbo.spObtenerArticulosGridSimple " + codempresa.ToString() );
            return dtable;
        }
        /// <summary>
        /// Passes only the company to dbo.spObtenerArticulosGridOC.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_OC(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec dbo.spObtenerArticulosGridOC " + codempresa.ToString());
            return dtable;
        }
        public DataTable ObtenerArticulosGrid(int aut, int codempresa, string filtro = "TODOS")
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec dbo.spObtenerArticulosGrid " + aut.ToString() + "," + codempresa.ToString() + ",'" + SqlTexto(filtro) + "'");
            return dtable;
        }

        // para los devEx

        public DataTable ObtenerTodos_gridControl_FINAL(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "TODOS");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_Todos(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "TODOS");
        }
        public DataTable ObtenerTodos_gridControl_Eliminados_Todos(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "ELIMINADOS");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_Homo(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "HOMO");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NoHomo(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "NOHOMO");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_SinMovimientos(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "SIN_MOVIMIENTOS");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NoComprados(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "NO_COMPRADOS");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NoVendidos(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "NO_VENDIDOS");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_PoseFracciones(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "CON_FRACCIONES");
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NOPoseFracciones(int aut, int codempresa)
        {
            return ObtenerArticulosGrid(aut, codempresa, "SIN_FRACCIONES");
        }
        /// <summary>
        /// Runs server-side paging through dbo.sp_Articulo_ObtenerPaginado with typed parameters. A
        /// null filter becomes a default FiltroArticuloPaginado. Text filters go through
        /// ValorONull, so blank ones arrive as NULL, and date filters lose their time of day. The
        /// DataSet returned is never null, and its first two tables are renamed Articulos and
        /// Metadatos so callers can index them by name.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroArticuloPaginado filtro, int codempresa)
        {
            if (filtro == null) filtro = new FiltroArticuloPaginado();

            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            SqlParameter[] parametros =
            {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = filtro.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = filtro.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = (object)filtro.OrdenCampo ?? DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = (object)filtro.OrdenDireccion ?? DBNull.Value },
                new SqlParameter("@FiltroCodigo", SqlDbType.NVarChar, 50) { Value = ValorONull(filtro.FiltroCodigo) },
                new SqlParameter("@FiltroNombre", SqlDbType.NVarChar, 150) { Value = ValorONull(filtro.FiltroNombre) },
                new SqlParameter("@FiltroCodBarra", SqlDbType.NVarChar, 50) { Value = ValorONull(filtro.FiltroCodBarra) },
                new SqlParameter("@FiltroEstado", SqlDbType.Char, 1) { Value = ValorONull(filtro.FiltroEstado) },
                new SqlParameter("@FiltroHomologado", SqlDbType.Bit) { Value = filtro.FiltroHomologado.HasValue ? (object)filtro.FiltroHomologado.Value : DBNull.Value },
                new SqlParameter("@FiltroGrupo", SqlDbType.NVarChar, 20) { Value = ValorONull(filtro.FiltroGrupo) },
                new SqlParameter("@FiltroSubGrupo", SqlDbType.NVarChar, 20) { Value = ValorONull(filtro.FiltroSubGrupo) },
                new SqlParameter("@FiltroMarca", SqlDbType.NVarChar, 20) { Value = ValorONull(filtro.FiltroMarca) },
                new SqlParameter("@FiltroMedida", SqlDbType.NVarChar, 20) { Value = ValorONull(filtro.FiltroMedida) },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date) { Value = filtro.FiltroFechaDesde.HasValue ? (object)filtro.FiltroFechaDesde.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date) { Value = filtro.FiltroFechaHasta.HasValue ? (object)filtro.FiltroFechaHasta.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 150) { Value = ValorONull(filtro.FiltroGlobal) },
                new SqlParameter("@TipoVista", SqlDbType.NVarChar, 30) { Value = (object)(filtro.TipoVista ?? "TODOS") }
            };

            // EjecutarSP returns every result set of the procedure in one DataSet, in the order
            // the procedure produces them.
            DataSet ds = dts.EjecutarSP("dbo.sp_Articulo_ObtenerPaginado", parametros);

            // Replacing null with an empty DataSet lets callers test Tables.Count instead of
            // checking for null.
            if (ds == null) ds = new DataSet();

            // Each rename runs only if that table exists. With one result set only Articulos is
            // named, and with none no table is added.
            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Articulos")
                ds.Tables[0].TableName = "Articulos";

            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
                ds.Tables[1].TableName = "Metadatos";

            return ds;
        }
        /// <summary>
        /// Turns null, empty or whitespace-only text into DBNull and trims the rest. For example, '
        /// ab ' is sent as 'ab' and '   ' as NULL.
        /// </summary>
        private static object ValorONull(string v)
        {
            return string.IsNullOrWhiteSpace(v) ? (object)DBNull.Value : v.Trim();
        }

        /// <summary>
        /// Same page-count formula as ObtenerTodosPaginado, returned as a one-row table with column
        /// totalpaginas. It also needs a nonzero registrospagina.
        /// </summary>
        public DataTable TotalPaginas( int codempresa, int registrospagina)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas " + " FROM articulo where " +
                " codempresa=" + codempresa.ToString());
            return dtable;
        }
        /// <summary>
        /// strsql2 goes quoted and unchanged to spArticulopaginadobusquedaNomb, with the page
        /// number and page size after it.
        /// </summary>
        public DataTable ObtenerTodosPaginadoNomb(string strsql,string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec spArticulopaginadobusquedaNomb '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return dtable;
        }
        /// <summary>
        /// Reads page and row from the first two columns returned by
        /// spArticuloUbicacionPaginadoNomb, as ObtenerPosicion does.
        /// </summary>
        public void ObtenerPosicionNomb(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla("exec dbo.spArticuloUbicacionPaginadoNomb " + codempresa.ToString() + ",'" + SqlTexto(codarticulo) + "'," + registrospagina.ToString());
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }
        /// <summary>
        /// Returns true when at least one row has this code in the company. count(*) always yields
        /// a row, so drow needs no null check.
        /// </summary>
        public bool ExisteReg(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            DataRow drow = dts.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString());

            contReg = int.Parse(drow["cantreg"].ToString());
            if (contReg > 0 )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Compares the name with exact equality, not LIKE. Whether case or accents matter depends
        /// on the column collation.
        /// </summary>
        public bool ExisteReg_Xnombre(string nombre, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            DataRow drow = dts.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo where nombre='" + SqlTexto(nombre) + "' and codempresa=" + codempresa.ToString());

            contReg = int.Parse(drow["cantreg"].ToString());
            if (contReg > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns true when ArticuloPropiedades holds any row for the article, the same check
        /// EliminarPropiedades clears.
        /// </summary>
        public bool ExisteRegPropiedades(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            DataRow drow = dts.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloPropiedades where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString());
            contReg = int.Parse(drow["cantreg"].ToString());
            if (contReg > 0)
                return true;
            else
                return false;
        }
        public bool ExisteRegHomologadoOLD(string codarticuloH, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            string codH = SqlTexto(codarticuloH);
            DataRow drow = dts.RegistroTabla("declare @listo int, @codarticuloH  varchar(60)='" + codH + "',@codempresa int=" + codempresa.ToString() +
                "set @listo = 0" +
"if ((select count(*) from articuloh where(codempresa = " + codempresa.ToString() + " and codarticulo2 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo3 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo4 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo5 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo6 = '" + codH + "') " +
"or(codempresa = " + codempresa.ToString() + " and codarticulo7 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo8 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo9 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo10 = '" + codH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo11 = '" + codH + "'))>= 1)" +
"set @listo = 1" +
"select @listo as cantreg");

            contReg = int.Parse(drow["cantreg"].ToString());
            if (contReg > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns true when an articuloh row of the company lists the code in one of codarticulo2
        /// to codarticulo11 and that row's own codarticulo still exists in articulo. EXISTS stops
        /// at the first match.
        /// </summary>
        public bool ExisteRegHomologado(string codarticuloH, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            // The IN list is true when any of the ten columns equals the code, and NULL columns do
            // not count as matches. The CASE always yields exactly one row holding 0 or 1.
            string sql = @"
SELECT CASE WHEN EXISTS (
   SELECT 1 FROM articuloh h 
   WHERE h.codempresa = " + codempresa.ToString() + @" 
     AND '" + SqlTexto(codarticuloH) + @"' IN (
         h.codarticulo2, h.codarticulo3, h.codarticulo4, h.codarticulo5,
         h.codarticulo6, h.codarticulo7, h.codarticulo8, h.codarticulo9,
         h.codarticulo10, h.codarticulo11
     )
     AND EXISTS (SELECT 1 FROM articulo a 
                 WHERE a.codarticulo = h.codarticulo AND a.codempresa = " + codempresa.ToString() + @")
) THEN 1 ELSE 0 END AS cantreg;";

            DataRow drow = dts.RegistroTabla(sql);

            // A null row counts as false. Convert.ToInt32 reads the 0 or 1 directly, without going
            // through text.
            return drow != null && Convert.ToInt32(drow["cantreg"]) == 1;
        }

        /// <summary>
        /// Counts only exact codigobarra matches. A code held inside a semicolon-separated list,
        /// which the barcode constructor can find, is not found here.
        /// </summary>
        public bool ExisteReg(string NoAsignarNada, string codbarra, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            DataRow drow = dts.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo where codigobarra='" + SqlTexto(codbarra) + "' and codempresa=" + codempresa.ToString());

            contReg = int.Parse(drow["cantreg"].ToString());
            if (contReg > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Counts the rows returned by the table function dbo.ObtenerTodoslosMovimientosArticulos
        /// for the article. Any row means movements exist.
        /// </summary>
        public bool ExistenMovimientos(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            int contReg;
            DataRow drow = dts.RegistroTabla("select isnull(count(*),0) as cantreg " +
                " from    dbo.ObtenerTodoslosMovimientosArticulos('" + SqlTexto(codarticulo) + "' , " + codempresa.ToString() + ")");

            contReg = int.Parse(drow["cantreg"].ToString());
            if (contReg > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs spEliminaArticulo with the escaped article code and the company, and returns the
        /// table it produces.
        /// </summary>
        public DataTable ExistenMovimientosYarticulo(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec spEliminaArticulo '" + SqlTexto(codarticulo) + "' , " + codempresa.ToString());
            return dtable;
        }




        /// <summary>
        /// Deletes only the Articulo row. EliminarH, EliminarHistorico and EliminarPropiedades each
        /// clear one other table. Each call runs as a separate statement, so a caller that needs
        /// several of them calls each in turn.
        /// </summary>
        public void Eliminar(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "Delete Articulo where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Removes the articuloh rows owned by this code, which are the rows the
        /// ExisteRegHomologado checks read.
        /// </summary>
        public void EliminarH(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "Delete ArticuloH where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Removes the ArticuloCostoHistorico rows that ObtenerVentasporMes reads for this article.
        /// </summary>
        public void EliminarHistorico(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "Delete ArticuloCostoHistorico where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }



        /// <summary>
        /// Encodes the image as PNG through a temporary file opened with DeleteOnClose, so the file
        /// is removed when the stream closes. The whole length is read into one array.
        /// Convert.ToInt32 throws OverflowException for data longer than int.MaxValue bytes.
        /// </summary>
        public static byte[] Image2Bytes(System.Drawing.Image img)
        {
            using (System.IO.FileStream tempFileStream = new System.IO.FileStream(System.IO.Path.GetTempFileName(), 
                System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, 4096, System.IO.FileOptions.DeleteOnClose))
            {
            img.Save(tempFileStream,System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the position at the end of the written data. Without rewinding, Read
            // would return no bytes.
            tempFileStream.Position = 0;
            int dataLength = Convert.ToInt32(tempFileStream.Length);

            byte[] imgBytes = new byte[dataLength];
            tempFileStream.Read(imgBytes, 0, dataLength);
            // Closing here already triggers DeleteOnClose. The Dispose at the end of the using
            // block then has nothing left to do.
            tempFileStream.Close();

            return imgBytes;
            }
        }
        /// <summary>
        /// Returns null for a null array, and also for bytes that Bitmap cannot decode, because the
        /// exception is swallowed and img stays null.
        /// </summary>
        public static System.Drawing.Image Bytes2Image(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }

            // The MemoryStream is left open on purpose. A Bitmap built from a stream needs that
            // stream for as long as the image is in use.
            System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes);
            System.Drawing.Bitmap img = null;
            try
            {
                img = new System.Drawing.Bitmap(stream);
            }
            catch (Exception)
            {
            }
            return img;
        }

        /// <summary>
        /// Returns the article's name, or the text "0" when no row comes back, so callers compare
        /// against "0" rather than null.
        /// </summary>
        public string ObtenerNombreArt(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select nombre from articulo c where c.codarticulo= '" + SqlTexto(codarticulo) +
                "' and codempresa = " + codempresa.ToString() + " order by codarticulo");
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }


        /// <summary>
        /// Runs the same query as ObtenerNombreArt, so it returns the article's nombre, or "0" when
        /// the article is missing.
        /// </summary>
        public string TipoGrupo(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select nombre from articulo c where c.codarticulo= '" + SqlTexto(codarticulo) +
                "' and codempresa = " + codempresa.ToString() + " order by codarticulo");
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }

        /// <summary>
        /// Sends the article, the price list codlista and the company to dbo.spArticulo_ObtenerImp.
        /// Null strings go as ''.
        /// </summary>
        public DataTable ObtenerImp(string codarticulo, string codlista, int codempresa)
        {
            var parametros = new SqlParameter[]
            {
        new SqlParameter("@codarticulo", SqlDbType.VarChar, 50) { Value = (object)codarticulo ?? "" },
        new SqlParameter("@codlista", SqlDbType.VarChar, 6) { Value = (object)codlista ?? "" },
        new SqlParameter("@codempresa", SqlDbType.Int) { Value = (object)codempresa }
            };

            return new DBAccess.DBDatos().EjecutarSPTabla("dbo.spArticulo_ObtenerImp", parametros);
        }
        /// <summary>
        /// Returns codmedida, or "0-0" when the article is missing. The neighbouring lookups return
        /// "0" in that case.
        /// </summary>
        public string ObtenerMedida(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select top 1 codmedida from Articulo where codarticulo= '" + SqlTexto(codarticulo) + "' " +
                " and codempresa=" + codempresa.ToString() + " order by codarticulo");
            if (dr == null)
                return "0-0";
            return dr[0].ToString();
        }

        /// <summary>
        /// Passes año as a number and fecha as quoted text, so fecha must already be in a form
        /// spRotacionInv2 accepts. The article code is the last argument.
        /// </summary>
        public DataTable ObtenerRotacion(int codempresa, string fecha, int año, string codarticulo)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("exec spRotacionInv2 " + año.ToString() + " ,'" + SqlTexto(fecha) + "'," + codempresa.ToString() +" ,'"+SqlTexto(codarticulo)+"'");
            return dtable;
        }
        /// <summary>
        /// BETWEEN includes both ends and compares codes as text, so '10' falls between '1' and
        /// '2'.
        /// </summary>
        public DataTable ObtenerProveedores(int codempresa, string proveedor1, string proveedor2)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select Codproveedor from proveedor" +
                " where codproveedor between '" + SqlTexto(proveedor1) + "' and '" + SqlTexto(proveedor2) + "' " +
                " and codempresa=" + codempresa.ToString() + " ");
            return dtable;
        }

        // Listado de Productos segun Precio de Venta.
        public DataTable Obtenerdetallelista (string codarticulo, int codempresa)
        {
            // Returns up to 10 price-list rows for the article, with the list description as
            // codigo, the price, and an empty nombre column. There is no ORDER BY, so when more
            // rows exist the server decides which 10 come back.
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select top 10 " +
                " (select descripcion from listaprecio where codlista=lis.codlista and listaprecio.codempresa= " + codempresa.ToString() + ") as codigo, " +
                " lis.precio as precio , '' as nombre " +
                " from  ArticuloListaPrecio lis where lis.codarticulo='"+SqlTexto(codarticulo) +"' " +
                " and lis.codempresa="+ codempresa.ToString() );
                return dtable;
        }

        // ActualizaPVP
        public DataTable ActualizaPVP( string codarticulo, int codempresa)
        {
            // Reads only. It returns each ArticuloListaPrecio row of the article joined to its
            // ListaPrecio, as list code, description and price. Both tables are filtered to the
            // company on their own.
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " select lst.codlista as codigo, " +
                " lst.descripcion as nombre, " +
                " lis.precio as precio" +

                " from ListaPrecio lst" +
                " inner join ArticuloListaPrecio lis on lst.codlista = lis.codlista" +
                " where lis.codarticulo='" + SqlTexto(codarticulo) + "'  " +
                " and lst.codempresa=" + codempresa.ToString() +
                " and lis.codempresa= " + codempresa.ToString() + " ");
            return dtable;
        }



        public void CreaRegistroHistorico(string codarticulo, int codempresa, double costo1)
        {
        
        }
        /// <summary>
        /// Returns the emission date of the latest purchase that includes the article, or "0" when
        /// there is none. The date becomes text through DataRow ToString, so its format follows the
        /// current culture.
        /// </summary>
        public string ObtenerCompraU(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select top 1 com.fecemis from Compra com inner join DetalleCompra det on com.codcompra = det.codcompra where com.codempresa=" + codempresa.ToString() + " and det.codempresa=" + codempresa.ToString() + " and det.codarticulo='" + SqlTexto(codarticulo) + "'  order by com.fecemis desc ");
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }
        /// <summary>
        /// Same pattern as ObtenerCompraU over factura and DetalleFactura, giving the latest sale
        /// date or "0".
        /// </summary>
        public string ObtenerVentaU(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select top 1 fac.fecemis from factura fac inner join DetalleFactura det on fac.codfactura = det.codfactura where fac.codempresa=" + codempresa.ToString() + " and det.codempresa=" + codempresa.ToString() + " and det.codarticulo='" + SqlTexto(codarticulo) + "'  order by fac.fecemis desc ");
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }
        public void ActualizaDUC(string codarticulo, DateTime fecha, int codempresa)
        {

        }
        public void ActualizaDUV(string codarticulo, int codempresa)
        {
        }
        /// <summary>
        /// Returns the whole days between the stored duv and now, as text. The query has no FROM,
        /// so it always yields one row; a missing article or NULL duv is replaced by getdate() and
        /// gives 0. A duv 30 days back returns "30".
        /// </summary>
        public string ObtenerDUV(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select 'duv' = (DATEDIFF(day, (isnull((select duv from Articulo where codempresa = " + codempresa.ToString() + " and Articulo.codarticulo = '" + SqlTexto(codarticulo) + "'), getdate())), (getdate()))) "
                );
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }
        /// <summary>
        /// Same day count as ObtenerDUV, measured from duc.
        /// </summary>
        public string ObtenerDUC(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select 'duc' = (DATEDIFF(day, (isnull((select duc from Articulo  where codempresa = " + codempresa.ToString() + " and Articulo.codarticulo = '" + SqlTexto(codarticulo) + "'), getdate())), (getdate()))) "
                );
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }
        /// <summary>
        /// Same day count, measured from stockcero.
        /// </summary>
        public string ObtenerDSC(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select 'stockcero' = (DATEDIFF(day, (isnull((select stockcero from Articulo  where codempresa = " + codempresa.ToString() + " and Articulo.codarticulo = '" + SqlTexto(codarticulo) + "'), getdate())), (getdate()))) "
                );
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }
        /// <summary>
        /// Returns costo1 as text: "0" when the article is missing, and an empty string when costo1
        /// is NULL.
        /// </summary>
        public string ObtenerCosto(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataRow dr = dts.RegistroTabla(
                "select costo1 from Articulo where codempresa = " + codempresa.ToString() + " and codarticulo = '" + SqlTexto(codarticulo) + "'"
                );
            if (dr == null)
                return "0";
            return dr[0].ToString();
        }

        /// <summary>
        /// Inserts code, price and Rent into Articulo_Soluciona_error_pvp, without a company
        /// column. The doubles are written as literals after a comma decimal separator is swapped
        /// for a point, so 12,5 under a comma culture becomes 12.5.
        /// </summary>
        public void AgregarArticulo_Soluciona_error_pvp(string codarticul, double precio, double Rent)
        {
            DBAccess.DBDatos dts1 = new DBAccess.DBDatos();
            string strsql1 = "";
            strsql1 = "insert into Articulo_Soluciona_error_pvp(codarticulo,precio1,Rent) values ('" + SqlTexto(codarticul) + "'," + precio.ToString().Replace(",", ".") + "," + Rent.ToString().Replace(",", ".") + ")";

            dts1.ActualizarTabla(strsql1);
        }
        /// <summary>
        /// Returns the table from spMovimientosdeun_Articulo for one article across the company.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticulo(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " exec dbo.spMovimientosdeun_Articulo '" + SqlTexto(codarticulo) + "', " + codempresa.ToString() + " ");
            return dtable;
        }
        /// <summary>
        /// Same as ObtenerMovimientosdeunArticulo but narrowed by codalmacen, which goes as the
        /// second argument.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticuloAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " exec dbo.spMovimientosdeun_Articulo_Almacen  '" + SqlTexto(codarticulo) + "','" + SqlTexto(codalmacen) + "', " + codempresa.ToString() + " ");
            return dtable;
        }
        
        /// <summary>
        /// Returns what spMovimientosdeun_Articulo_Transfe gives for the article.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticuloTransferencias(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " exec dbo.spMovimientosdeun_Articulo_Transfe '" + SqlTexto(codarticulo) + "', " + codempresa.ToString() + " ");
            return dtable;
        }


        /// <summary>
        /// Selects every column of the table function ObtenerTodoslosMovimientosArticulos_SIMPLE, a
        /// sibling of the one ExistenMovimientos counts.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticulo_simple(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                "select * from ObtenerTodoslosMovimientosArticulos_SIMPLE ('" + SqlTexto(codarticulo) + "', " + codempresa.ToString() + ") ");
            return dtable;
        }
        /// <summary>
        /// Returns what spEncontrarCodigoArticuloProximo gives for the code and company.
        /// </summary>
        public DataTable ObtenerCodarticuloProximo(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " exec dbo.spEncontrarCodigoArticuloProximo '" + SqlTexto(codarticulo) + "', " + codempresa.ToString() + " ");
            return dtable;
        }
        // La tabla auxiliar tiene codigo, no se agrega a Articulo
        public DataTable ObtenerAuxiliar(string codarticulo, int codempresa)
        {
            // Reads valor1 of the first tipo1 63 auxiliary row for the code as decimal(18,2), or 0
            // when none exists, and selects it. The column has no name, so the DataTable calls it
            // Column1 and callers read it by index.
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " declare @ddd decimal(18,2) = isnull((select top 1 valor1 from ArticuloAuxiliar where tipo1=63 and codigo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString() + "),0)" +
                " select @ddd");
            return dtable;
        }
        /// <summary>
        /// Lists the codes of auxiliary entries of the given tipo1 whose valor1 is 1.
        /// </summary>
        public DataTable ObtenerAuxiliarTipo1( int tipo1, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " select codigo from ArticuloAuxiliar where tipo1="+tipo1.ToString()+" and valor1=1 and codempresa=" + codempresa.ToString());
            return dtable;
        }
        /// <summary>
        /// Returns only codes, for articles with catalogo2 = 1.
        /// </summary>
        public DataTable ObtenerArticulosCatalogo2(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " select codarticulo from Articulo where catalogo2=1 and codempresa=" + codempresa.ToString());
            return dtable;
        }
        // La tabla auxiliar tiene codigo, no se agrega a Articulo
        public DataTable ObtenerAuxiliar(string codarticulo,int tipo1, int codempresa)
        {
            // Returns the nombre of every auxiliary row matching the code and tipo1.
            // ObtenerImagenesLocales does the same lookup with tipo1 as quoted text.
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(
                " select nombre from ArticuloAuxiliar  Where tipo1="+tipo1.ToString()+" and codigo='"+SqlTexto(codarticulo)+"' and codempresa="+codempresa.ToString());
            return dtable;
        }

        /// <summary>
        /// Runs spCrearArticuloH through RegistroTabla and ignores any row it returns.
        /// RevertirArticuloH calls the matching _Revertir procedure with the same arguments.
        /// </summary>
        public void CrearArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            dts.RegistroTabla( "exec dbo.spCrearArticuloH '" + SqlTexto(codarticulo) + "', '" + SqlTexto(codarticuloH) + "', " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Same argument order as CrearArticuloH: main code, then the code in codarticuloH, then
        /// the company.
        /// </summary>
        public void RevertirArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            dts.RegistroTabla("exec dbo.spCrearArticuloH_Revertir '" + SqlTexto(codarticulo) + "', '" + SqlTexto(codarticuloH) + "', " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Reads m1, m2 and m3 from ArticuloCostoHistorico. CreaRegistroPromedio sends values under
        /// the same names to its procedure, and EliminarHistorico deletes from this table.
        /// </summary>
        public DataTable ObtenerVentasporMes(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select m1,m2,m3 from ArticuloCostoHistorico " +
                "where codarticulo= '" + SqlTexto(codarticulo) + "' and  codempresa = "+codempresa.ToString());
            return dtable;

        }

        /// <summary>
        /// Passes a document number, the company and tipo as text to SpArticulo_ActualizaStockCero.
        /// Any row it returns is ignored.
        /// </summary>
        public void StockCero(int codfactura, int codempresa, string tipo)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            dts.RegistroTabla("exec dbo.SpArticulo_ActualizaStockCero " + codfactura.ToString() + "," + codempresa.ToString() + ",'" + SqlTexto(tipo) + "'");
        }

        /// <summary>
        /// Lists the stock of each article in one warehouse and adds a 'Total' row through UNION
        /// ALL. SqlQuery is appended unchanged to both halves, so it must be empty or start with a
        /// connector such as ' and '; the total then sums exactly the listed rows. Stocks 3 and 5
        /// end with ('', 'Total', 8). With no matching rows only the total appears, as 0 through
        /// isnull.
        /// </summary>
        public DataTable ObtenerStockUnAlmacenConsulta(string codalmacen, int codempresa, string SqlQuery)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(

                "select al.codarticulo as Articulo,'Nombre'=(select nombre from articulo a where a.codarticulo=al.codarticulo and a.codempresa=" + codempresa.ToString() + "),al.stockactual as Stock " +
                " from STAlma al where al.codempresa=" + codempresa.ToString() + " and al.codalmacen='" + SqlTexto(codalmacen) + "' " + SqlQuery +
                " union all " +
                " select '' as Articulo,'Total' as 'Nombre', isnull(sum(al.stockactual),0) as Stock from stalma al where al.codempresa =" + codempresa.ToString() + " and al.codalmacen='" + SqlTexto(codalmacen) + "' " + SqlQuery);
            return dtable;
        }


        /// <summary>
        /// Returns the stored property codes and values without resolving them. ObtenerPropiedades2
        /// returns the names instead.
        /// </summary>
        public DataTable ObtenerPropiedades(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(" SELECT paisOrigen,motor,color,tamaño,cilindraje,añoFabricacion FROM ArticuloPropiedades where codempresa=" + codempresa.ToString() + " and codarticulo='" + SqlTexto(codarticulo) + "' ");
            return dtable;
        }
        /// <summary>
        /// Resolves the motor, color and tamaño codes to names from ArticuloAuxiliar, using tipo1
        /// 3, 1 and 4 respectively, with '' when a code has no entry. añoFabricacion and año2 come
        /// back as stored.
        /// </summary>
        public DataTable ObtenerPropiedades2(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(" SELECT isnull((select top 1 nombre from ArticuloAuxiliar where codempresa="+ codempresa.ToString()+" and Codigo=motor and tipo1=3),'') as motor, isnull((select top 1 nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and Codigo=color  and tipo1=1),'') as color,"+
                " isnull((select top 1 nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and Codigo=tamaño and tipo1=4),'') as tamaño, añoFabricacion,año2 FROM ArticuloPropiedades where codempresa=" + codempresa.ToString() + " and codarticulo='" + SqlTexto(codarticulo) + "' ");
            return dtable;
        }

        /// <summary>
        /// Clears the rows that ExisteRegPropiedades checks and ObtenerPropiedades reads.
        /// </summary>
        public void EliminarPropiedades(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "Delete ArticuloPropiedades where codarticulo='" + SqlTexto(codarticulo) + "' and codempresa=" + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Runs spCalcularExistenciaActual for the whole company. The overload below narrows it to
        /// one article.
        /// </summary>
        public void ActualizarStock(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            dts.RegistroTabla("exec dbo.spCalcularExistenciaActual " + codempresa.ToString() + " ");
        }
        /// <summary>
        /// Passes the company and the escaped article code to
        /// spCalcularExistenciaActualAlmacenArticulo.
        /// </summary>
        public void ActualizarStock(int codempresa,string codarticulo)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            dts.RegistroTabla("exec dbo.spCalcularExistenciaActualAlmacenArticulo " + codempresa.ToString() + ", '"+SqlTexto(codarticulo)+"'");
        }
        /// <summary>
        /// Returns each distinct non-empty nropieza of the company once, through GROUP BY, under
        /// the column Ubicacion. NULL values are dropped too, because NULL &lt;&gt; '' is not true.
        /// </summary>
        public DataTable ObtenerUbicacion( int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select nropieza  as Ubicacion from articulo where codempresa=" + codempresa.ToString() + " and nropieza<>'' group by nropieza ");
            return dtable;
        }

        /// <summary>
        /// Sums cantidad from v_ventas per tipo, year and month for the article, and shows the
        /// month through dbo.FMes.
        /// </summary>
        public DataTable ArticuloHistorial(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla("select Tipo,ve.codarticulo,ve.articulo ,año,[dbo].[FMes](mes) as Mes,sum(ve.cantidad) as cantidad " +
                " from  [dbo].[v_ventas] ve where ve.codempresa=" + codempresa.ToString() + "  and codarticulo='" + SqlTexto(codarticulo) + "' " +
                " group by tipo, ve.codarticulo,ve.codempresa,ve.articulo,año,mes  order by tipo,año,mes");
            return dtable;
        }

        /// <summary>
        /// Calls the report procedure RptCodigoBarra with the article, the company, a fixed 1, an
        /// empty string and codmedida, in that order.
        /// </summary>
        public DataTable CodigoBarra( string codarticulo,  int codempresa, string codmedida)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(" exec RptCodigoBarra '"+SqlTexto(codarticulo)+"',"+codempresa.ToString()+",1,'','"+SqlTexto(codmedida)+"'" );
            return dtable;
        }

        /// <summary>
        /// Lists Codigo and Nombre of every tipo1 63 auxiliary row of the company. ObtenerAuxiliar
        /// reads valor1 from the same tipo1 for a single code.
        /// </summary>
        public DataTable ObtenerUrl_Imagenes(int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(" Select Codigo,Nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " AND tipo1 = 63 "  );
            return dtable;
        }
        /// <summary>
        /// tipo1 is compared as quoted text here, while ObtenerAuxiliar takes it as a number.
        /// </summary>
        public DataTable ObtenerImagenesLocales(string codigo, string tipo1, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            DataTable dtable = dts.DatosTabla(" Select Nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " AND tipo1 = '" + SqlTexto(tipo1) + "' and codigo='"+SqlTexto(codigo)+"' ");
            return dtable;
        }

        /// <summary>
        /// Sends the article, company, url, principal as an integer and tipo1 as text to
        /// spCrearUrlArticulo.
        /// </summary>
        public void RegistrarImagen(string codarticulo,int codempresa,string url,int principal,string tipo1)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();            
            dts.RegistroTabla("exec dbo.spCrearUrlArticulo '" + SqlTexto(codarticulo) + "'," + codempresa.ToString() + ",'" + SqlTexto(url) + "'," + principal.ToString() + ",'"+SqlTexto(tipo1)+"'");
        }


        /// <summary>
        /// Takes the company from the pcodempresa field rather than an argument, so codempresa must
        /// be set on this instance first; a fresh default instance sends 0. The string arguments
        /// are escaped with Replace and throw when null. valor1 and valor2 are written with a point
        /// as decimal separator.
        /// </summary>
        public void AgregarAuxiliar(int tipo1, string codigo, string nombre, string tipo2, double valor1, double valor2)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_AgregarAuxiliar " + tipo1.ToString() + ",'" + codigo.Replace("'", "''")
                + "','" + nombre.Replace("'", "''") + "','" + tipo2.Replace("'", "''") + "'," + valor1.ToString().Replace(",",".")
                + "," + valor2.ToString().Replace(",", ".") + "," + pcodempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends the fields to dbo.spArticulo_Agregar as positional literals, so their order must
        /// match the procedure's parameter list. Strings are quoted with doubled quotes and throw
        /// when null, as after the default constructor. Doubles swap a comma decimal separator for
        /// a point, so 3,75 becomes 3.75. fechaingreso, stockactual, costoFOB, codalmacen and the
        /// three tracked dates are not sent.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_Agregar " +
                                "'" + pcodarticulo.Replace("'", "''") + "'" +
                                ",'" + pcodauxiliar1.Replace("'", "''") + "'" +
                                ",'" + pcodauxiliar2.Replace("'", "''") + "'" +
                                ",'" + pnombre.Replace("'", "''") + "'" + 
                                ",'" + pmodelo.Replace("'", "''") + "'" + 
                                ",'" + pcodgrupo.Replace("'", "''") + "'" + 
                                ",'" + pcodsubgrupo.Replace("'", "''") + "'" + 
                                ",'" + pcodmedida.Replace("'", "''") + "'" + 
                                ",'" + ptipoarticulo.Replace("'", "''") + "'" +
                                "," + pprecio1.ToString().Replace(",", ".") + "" + 
                                "," + pprecio2.ToString().Replace(",", ".") + "" +
                                "," + pcosto1.ToString().Replace(",", ".") + "" +
                                "," + pcosto2.ToString().Replace(",", ".") + "" + 
                                ",'" + pobservacion.Replace("'", "''") + "'" + 
                                "," + pcodempresa.ToString() + "" +
                                ",'" + pcodigobarra.Replace("'", "''") + "'" +
                                "," + pstockmin.ToString().Replace(",", ".") + "" +
                                "," + pstockmax.ToString().Replace(",", ".") + "" +
                                ",'" + pcodimp.Replace("'", "''") + "'" +
                                ",'" + pnropieza.Replace("'", "''") + "'" +
                                "," + pstockreposicion.ToString().Replace(",", ".") + "" +
                                ",'" + pcodproveedor1.Replace("'", "''") + "'" +
                                ",'" + pcodproveedor2.Replace("'", "''") + "'" +
                                ",'" + pcodmarca.Replace("'", "''") + "'" +
                                ",'" + pestado.Replace("'", "''") + "'" +
                                ",'" + pcategoria1.Replace("'", "''") + "'" +
                                "," + pcostopro1.ToString().Replace(",", ".") + "" +
                                "," + pcostopro2.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad1.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad2.ToString().Replace(",", ".") + "" +                                
                                "," + ppackstandard.ToString().Replace(",", ".") + "" +
                                "," + pmedia.ToString().Replace(",", ".") + "" +
                                "," + pcatalogo1.ToString() + "" +
                                "," + pcatalogo2.ToString() + "" +
                                ",'" + pcodICE.Replace("'", "''") + "'" +
                                "," + pNoVentasConDecimales.ToString();
            // ActualizarTabla runs the statement as an update, and this method reads no result
            // from it.
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Uses the same encoding as Agregar but calls dbo.spArticulo_AgregarFM. It sends
        /// codalmacen last and omits codauxiliar1, codauxiliar2, catalogo1, catalogo2, codICE and
        /// NoVentasConDecimales.
        /// </summary>
        public void AgregarFM()
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_AgregarFM " +
                                "'" + pcodarticulo.Replace("'", "''") + "'" +
                                ",'" + pnombre.Replace("'", "''") + "'" +
                                ",'" + pmodelo.Replace("'", "''") + "'" +
                                ",'" + pcodgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodsubgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodmedida.Replace("'", "''") + "'" +
                                ",'" + ptipoarticulo.Replace("'", "''") + "'" +
                                "," + pprecio1.ToString().Replace(",", ".") + "" +
                                "," + pprecio2.ToString().Replace(",", ".") + "" +
                                "," + pcosto1.ToString().Replace(",", ".") + "" +
                                "," + pcosto2.ToString().Replace(",", ".") + "" +
                                ",'" + pobservacion.Replace("'", "''") + "'" +
                                "," + pcodempresa.ToString() + "" +
                                ",'" + pcodigobarra.Replace("'", "''") + "'" +
                                "," + pstockmin.ToString().Replace(",", ".") + "" +
                                "," + pstockmax.ToString().Replace(",", ".") + "" +
                                ",'" + pcodimp.Replace("'", "''") + "'" +
                                ",'" + pnropieza.Replace("'", "''") + "'" +
                                "," + pstockreposicion.ToString().Replace(",", ".") + "" +
                                ",'" + pcodproveedor1.Replace("'", "''") + "'" +
                                ",'" + pcodproveedor2.Replace("'", "''") + "'" +
                                ",'" + pcodmarca.Replace("'", "''") + "'" +
                                ",'" + pestado.Replace("'", "''") + "'" +
                                ",'" + pcategoria1.Replace("'", "''") + "'" +
                                "," + pcostopro1.ToString().Replace(",", ".") + "" +
                                "," + pcostopro2.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad1.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad2.ToString().Replace(",", ".") + "" +
                                "," + ppackstandard.ToString().Replace(",", ".") + "" +
                                "," + pmedia.ToString().Replace(",", ".") + "" +
                                ",'" + pcodalmacen.Replace("'", "''") + "'" ;
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends the given codarticulo first and the object's own pcodarticulo second, so the
        /// procedure receives both codes and they may differ. fechaingreso goes as yyyyMMdd, which
        /// SQL Server reads the same under any language setting. codICE is sent. codauxiliar1,
        /// codauxiliar2, codalmacen, catalogo1, catalogo2 and NoVentasConDecimales are not.
        /// </summary>
        public void Modificar(string codarticulo)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_ModificarCodigo '" + codarticulo.Replace("'", "''") + "'" +

                                ",'" + pcodarticulo.Replace("'", "''") + "'" +
                                ",'" + pnombre.Replace("'", "''") + "'" +
                                ",'" + pmodelo.Replace("'", "''") + "'" +
                                ",'" + pcodgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodsubgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodmedida.Replace("'", "''") + "'" +
                                ",'" + ptipoarticulo.Replace("'", "''") + "'" +
                                ",'" + pfechaingreso.ToString("yyyyMMdd") + "'" +
                                "," + pprecio1.ToString().Replace(",", ".") + "" +
                                "," + pprecio2.ToString().Replace(",", ".") + "" +
                                "," + pcosto1.ToString().Replace(",", ".") + "" +
                                "," + pcosto2.ToString().Replace(",", ".") + "" +
                                ",'" + pobservacion.Replace("'", "''") + "'" +
                                "," + pcodempresa.ToString() + "" +
                                ",'" + pcodigobarra.Replace("'", "''") + "'" +
                                "," + pstockmin.ToString().Replace(",", ".") + "" +
                                "," + pstockmax.ToString().Replace(",", ".") + "" +
                                ",'" + pcodimp.Replace("'", "''") + "'" +
                                ",'" + pnropieza.Replace("'", "''") + "'" +
                                "," + pstockreposicion.ToString().Replace(",", ".") + "" +
                                ",'" + pcodproveedor1.Replace("'", "''") + "'" +
                                ",'" + pcodproveedor2.Replace("'", "''") + "'" +
                                ",'" + pcodmarca.Replace("'", "''") + "'" +
                                ",'" + pestado.Replace("'", "''") + "'" +
                                ",'" + pcategoria1.Replace("'", "''") + "'" +
                                "," + pcostopro1.ToString().Replace(",", ".") + "" +
                                "," + pcostopro2.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad1.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad2.ToString().Replace(",", ".") + "" +
                                "," + ppackstandard.ToString().Replace(",", ".") + "" +
                                "," + pmedia.ToString().Replace(",", ".") + "" +
                                ",'" + pcodICE.Replace("'", "''") + "'";

            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends the given code, the object's pcodarticulo and pcodempresa. Only those two fields
        /// need to be set before the call.
        /// </summary>
        public void ModificarHistorico(string codarticulo)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_ModificarHistorico '" + codarticulo.Replace("'", "''") + "'" +
                                ",'" + pcodarticulo.Replace("'", "''") + "'," + pcodempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends every field Agregar sends, plus fechaingreso and codalmacen. The order differs
        /// from Agregar: codauxiliar1 and codauxiliar2 follow codgrupo, and codalmacen follows
        /// categoria1. Each list must stay in step with its own procedure.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_Modificar" + 
                                " '" + pcodarticulo.Replace("'", "''") + "'" +
                                ",'" + pnombre.Replace("'", "''") + "'" +
                                ",'" + pmodelo.Replace("'", "''") + "'" +
                                ",'" + pcodgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodauxiliar1.Replace("'", "''") + "'" +
                                ",'" + pcodauxiliar2.Replace("'", "''") + "'" +
                                ",'" + pcodsubgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodmedida.Replace("'", "''") + "'" +
                                ",'" + ptipoarticulo.Replace("'", "''") + "'" +
                                ",'" + pfechaingreso.ToString("yyyyMMdd") + "'" +
                                "," + pprecio1.ToString().Replace(",", ".") + "" +
                                "," + pprecio2.ToString().Replace(",", ".") + "" +
                                "," + pcosto1.ToString().Replace(",", ".") + "" +
                                "," + pcosto2.ToString().Replace(",", ".") + "" +
                                ",'" + pobservacion.Replace("'", "''") + "'" +
                                "," + pcodempresa.ToString() + "" +
                                ",'" + pcodigobarra.Replace("'", "''") + "'" +
                                "," + pstockmin.ToString().Replace(",", ".") + "" +
                                "," + pstockmax.ToString().Replace(",", ".") + "" +
                                ",'" + pcodimp.Replace("'", "''") + "'" +
                                ",'" + pnropieza.Replace("'", "''") + "'" +
                                "," + pstockreposicion.ToString().Replace(",", ".") + "" +
                                ",'" + pcodproveedor1.Replace("'", "''") + "'" +
                                ",'" + pcodproveedor2.Replace("'", "''") + "'" +
                                ",'" + pcodmarca.Replace("'", "''") + "'" +
                                ",'" + pestado.Replace("'", "''") + "'" +
                                ",'" + pcategoria1.Replace("'", "''") + "'" +
                                ",'" + pcodalmacen.Replace("'", "''") + "'" +
                                "," + pcostopro1.ToString().Replace(",", ".") + "" +
                                "," + pcostopro2.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad1.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad2.ToString().Replace(",", ".") + "" +
                                "," + ppackstandard.ToString().Replace(",", ".") + "" +
                                "," + pmedia.ToString().Replace(",", ".") + "" +
                                "," + pcatalogo1.ToString() + "" +
                                "," + pcatalogo2.ToString() + "" +
                                ",'" + pcodICE.Replace("'", "''") + "'" +
                                "," + pNoVentasConDecimales.ToString();
                                
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends the same set of fields as AgregarFM, with fechaingreso added after tipoarticulo.
        /// codalmacen is again the last argument.
        /// </summary>
        public void ModificarFM()
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();
            string strsql = "exec dbo.spArticulo_ModificarFM " +
                                "'" + pcodarticulo.Replace("'", "''") + "'" +
                                ",'" + pnombre.Replace("'", "''") + "'" +
                                ",'" + pmodelo.Replace("'", "''") + "'" +
                                ",'" + pcodgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodsubgrupo.Replace("'", "''") + "'" +
                                ",'" + pcodmedida.Replace("'", "''") + "'" +
                                ",'" + ptipoarticulo.Replace("'", "''") + "'" +
                                ",'" + pfechaingreso.ToString("yyyyMMdd") + "'" +
                                "," + pprecio1.ToString().Replace(",", ".") + "" +
                                "," + pprecio2.ToString().Replace(",", ".") + "" +
                                "," + pcosto1.ToString().Replace(",", ".") + "" +
                                "," + pcosto2.ToString().Replace(",", ".") + "" +
                                ",'" + pobservacion.Replace("'", "''") + "'" +
                                "," + pcodempresa.ToString() + "" +
                                ",'" + pcodigobarra.Replace("'", "''") + "'" +
                                "," + pstockmin.ToString().Replace(",", ".") + "" +
                                "," + pstockmax.ToString().Replace(",", ".") + "" +
                                ",'" + pcodimp.Replace("'", "''") + "'" +
                                ",'" + pnropieza.Replace("'", "''") + "'" +
                                "," + pstockreposicion.ToString().Replace(",", ".") + "" +
                                ",'" + pcodproveedor1.Replace("'", "''") + "'" +
                                ",'" + pcodproveedor2.Replace("'", "''") + "'" +
                                ",'" + pcodmarca.Replace("'", "''") + "'" +
                                ",'" + pestado.Replace("'", "''") + "'" +
                                ",'" + pcategoria1.Replace("'", "''") + "'" +
                                "," + pcostopro1.ToString().Replace(",", ".") + "" +
                                "," + pcostopro2.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad1.ToString().Replace(",", ".") + "" +
                                "," + prentabilidad2.ToString().Replace(",", ".") + "" +
                                "," + ppackstandard.ToString().Replace(",", ".") + "" +
                                "," + pmedia.ToString().Replace(",", ".") + "" +
                                ",'" + pcodalmacen.Replace("'", "''") + "'";

            dts.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Sends the code, the company and m1, m2, m3 as numeric literals with a point decimal
        /// separator. Under a comma culture, 1,5 arrives as 1.5.
        /// </summary>
        public void CreaRegistroPromedio(string codarticulo, int codempresa, double m1, double m2, double m3)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_CreaRegistroPromedio" +
                                " '" + codarticulo.Replace("'", "''") + "'" +
                                "," + codempresa.ToString() +
                                "," + m1.ToString().Replace(",", ".") +
                                "," + m2.ToString().Replace(",", ".") +
                                "," + m3.ToString().Replace(",", ".");
            dts.ActualizarTabla(strsql);
        }


        /// <summary>
        /// Updates price and rentabilidad for one article and unit codmedida. Both strings must be
        /// non-null, because Replace is called on them.
        /// </summary>
        public void ActualizaPrecio(string codarticulo, string codmedida, double precio, double rentabilidad, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_ActualizaPrecio " + 
                " '" + codarticulo.Replace("'", "''") + "'" +
                ",'" + codmedida.Replace("'", "''") + "'" +
                "," + precio.ToString().Replace(",", ".") + "" +
                "," + rentabilidad.ToString().Replace(",", ".") + "" +
                "," + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends one cost for the article, written with a point decimal separator.
        /// </summary>
        public void ActualizaCosto(string codarticulo,double costo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_ActualizaCosto " +
                "'" + codarticulo.Replace("'", "''") + "'" +
                "," + costo.ToString().Replace(",", ".") +
                "," + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Passes only the article code and company to spArticulo_AgregaMedBase.
        /// </summary>
        public void AgregaMedBase(string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_AgregaMedBase " +
                "'" + codarticulo.Replace("'", "''") + "'" +
                "," + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Passes the article, the marca code and the company. A null marca throws before the call.
        /// </summary>
        public void UpdateMarca(string codarticulo, string marca, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_UpdateMarca " +
                "'" + codarticulo.Replace("'", "''") + "'" +
                ",'" + marca.Replace("'", "''") + "'" +
                "," + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }


        /// <summary>
        /// Sends eight text values in the order pais, motor, color, tamaño, cilindraje, año, año2,
        /// then the company. Every one must be non-null, because each is escaped with Replace.
        /// </summary>
        public void AgregarPropiedades(string codarticulo, string pais, string motor, string color, 
            string tamaño, string cilindraje, string año,string año2, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_AgregarPropiedades " +
            "'" + codarticulo.Replace("'", "''") + "'" +
            ",'" + pais.Replace("'", "''") + "'" +
            ",'" + motor.Replace("'", "''") + "'" +
            ",'" + color.Replace("'", "''") + "'" +
            ",'" + tamaño.Replace("'", "''") + "'" +
            ",'" + cilindraje.Replace("'", "''") + "'" +
            ",'" + año.Replace("'", "''") + "'" +
            ",'" + año2.Replace("'", "''") + "'" +
            "," + codempresa.ToString();
            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Same argument list and order as AgregarPropiedades, sent to the modify procedure.
        /// </summary>
        public void ModificarPropiedades(string codarticulo, string pais, string motor, string color,
            string tamaño, string cilindraje, string año, string año2, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_ModificarPropiedades " +
            "'" + codarticulo.Replace("'", "''") + "'" +
            ",'" + pais.Replace("'", "''") + "'" +
            ",'" + motor.Replace("'", "''") + "'" +
            ",'" + color.Replace("'", "''") + "'" +
            ",'" + tamaño.Replace("'", "''") + "'" +
            ",'" + cilindraje.Replace("'", "''") + "'" +
            ",'" + año.Replace("'", "''") + "'" +
            ",'" + año2.Replace("'", "''") + "'" +
            "," + codempresa.ToString();

            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// nroPieza comes before the article code here, the reverse of most calls in this class.
        /// </summary>
        public void ModificarNroPieza(string nroPieza, string codarticulo, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_ModificarNroPieza " +
                " '" + nroPieza.Replace("'", "''") + "'" +
                ",'" + codarticulo.Replace("'", "''") + "'" +
                "," + codempresa.ToString();


            dts.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Sends the listed text fields escaped and the two stock limits with a point decimal
        /// separator, ending with the company. Every string argument must be non-null.
        /// </summary>
        public void ActualizaDatosArt(string codarticulo,string nombre ,string codigobarra ,string codgrupo,string codimp,
            string codmedida,string codmarca,string estado ,string tipoarticulo,
            double stockmin,double stockmax, int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_ActualizaDatosArt " +
             "'" + codarticulo.Replace("'", "''") + "'" +
            ",'" + nombre.Replace("'", "''") + "'" +
            ",'" + codigobarra.Replace("'", "''") + "'" +
            ",'" + codgrupo.Replace("'", "''") + "'" +
            ",'" + codimp.Replace("'", "''") + "'" +
            ",'" + codmedida.Replace("'", "''") + "'" +
            ",'" + codmarca.Replace("'", "''") + "'" +
            ",'" + estado.Replace("'", "''") + "'" +
            ",'" + tipoarticulo.Replace("'", "''") + "'" +
            "," + stockmin.ToString().Replace(",", ".") +
            "," + stockmax.ToString().Replace(",", ".") +
                "," + codempresa.ToString();

            dts.ActualizarTabla(strsql);
        }


        /// <summary>
        /// Sends codigo, valor1, valor2 and codempresa to dbo.spArticulo_ActualizaDatosAuxiliar in
        /// that order, with the doubles written using a point decimal separator.
        /// </summary>
        public void ActualizaDatosAuxiliar(string codigo,string nombre ,int tipo1,string tipo2, double valor1,double valor2,int codempresa)
        {
            DBAccess.DBDatos dts = new DBAccess.DBDatos();

            string strsql = "exec dbo.spArticulo_ActualizaDatosAuxiliar " +
             "'" + codigo.Replace("'", "''") + "'" +
            "," + valor1.ToString().Replace(",", ".") +
            "," + valor2.ToString().Replace(",", ".") +
                "," + codempresa.ToString();

            dts.ActualizarTabla(strsql);
        }



        /// <summary>
        /// Returns all of the procedure's result sets together in one DataSet. Null user or
        /// permission text is sent as ''.
        /// </summary>
        public DataSet FrmArticuloN_Load(int codempresa, string usuario, 
            string permiso1, string permiso2, string permiso3)
        {
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 30) { Value = (object)usuario ?? "" },
                new SqlParameter("@permiso1", SqlDbType.VarChar, 20) { Value = (object)permiso1 ?? "" },
                new SqlParameter("@permiso2", SqlDbType.VarChar, 20) { Value = (object)permiso2 ?? "" },
                new SqlParameter("@permiso3", SqlDbType.VarChar, 20) { Value = (object)permiso3 ?? "" }
            };

            return new DBAccess.DBDatos().EjecutarSP("dbo.spFrmArticuloN_Load", parametros);
        }

        /// <summary>
        /// Typed call returning a DataSet for one article. codempresaPermiso is sent apart from
        /// codempresa, as in the stock-by-warehouse queries.
        /// </summary>
        public DataSet FrmArticuloN_CargarArticulo(string codarticulo, int codempresa,
            string usuario, int codempresaPermiso)
        {
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@codarticulo", SqlDbType.VarChar, 50) { Value = (object)codarticulo ?? "" },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 30) { Value = (object)usuario ?? "" },
                new SqlParameter("@codempresaPermiso", SqlDbType.Int) { Value = codempresaPermiso }
            };

            return new DBAccess.DBDatos().EjecutarSP("dbo.spFrmArticuloN_CargarArticulo", parametros);
        }

        /// <summary>
        /// Sends the company and codgrupo, with '' for a null group, and returns every result set
        /// of the procedure.
        /// </summary>
        public DataSet FrmArticuloN_ActualizarCombos(int codempresa, string codgrupo)
        {
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codgrupo", SqlDbType.VarChar, 20) { Value = (object)codgrupo ?? "" }
            };

            return new DBAccess.DBDatos().EjecutarSP("dbo.spFrmArticuloN_ActualizarCombos", parametros);
        }

        /// <summary>
        /// Typed call with the article code as VarChar(50). The DataSet carries whatever result
        /// sets the procedure returns.
        /// </summary>
        public DataSet FrmArticuloN_EliminarArticulo(string codarticulo, int codempresa)
        {
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@codarticulo", SqlDbType.VarChar, 50) { Value = (object)codarticulo ?? "" },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            };

            return new DBAccess.DBDatos().EjecutarSP("dbo.spFrmArticuloN_EliminarArticulo", parametros);
        }
    }
}
