/*
 * Maps rows of the Articulo2 table to an object and gathers many per-company article queries
 * around it. The two loading constructors read one row, by article code or by barcode, into the
 * private fields. When no row is found they fill the fields with empty strings, zeros and the
 * fallback date 01/01/1901. Agregar, AgregarFM and the Modificar overloads turn those fields back
 * into INSERT or UPDATE text. Most other methods create their own DBDatos, build a SQL string from
 * their arguments, and return a DataTable, a single value or nothing. Doubles are written with
 * commas turned into dots so the SQL literal stays numeric under comma-decimal cultures.
 */
using System;
using System.Linq;
using System.Data;
using System.Drawing;
using DBAccess;
using System.IO;

namespace Entidades
{
    /// <summary>
    /// Holds one article's values in private fields behind plain properties. An instance made with
    /// the parameterless constructor starts with null strings. Agregar and the Modificar methods
    /// call Replace or ToString on fields such as nombre, modelo, observacion, codimp, nropieza and
    /// codICE. Every such field must therefore be set first, or a NullReferenceException is thrown
    /// before any SQL is sent.
    /// </summary>
    public class Articulo2
    {
        #region "Atributos"
        /// <summary>
        /// Backing store for the properties below. The prefixed names mirror the Articulo2 columns
        /// that the constructors read and that Agregar, AgregarFM and the Modificar methods write
        /// back.
        /// </summary>
        private string pcodarticulo;
        private string pnombre;
        private string pmodelo;
        private string pcodgrupo;
        private string pcodsubgrupo;
        private string pcodmedida;
        private string ptipoarticulo;
        /// <summary>
        /// Filled from fechaingreso on load, or with the fallback date when the column is empty.
        /// The Modificar methods write it back as yyyyMMdd. Agregar and AgregarFM leave the column
        /// out of their INSERT.
        /// </summary>
        private DateTime pfechaingreso;
        /// <summary>
        /// Read on load, but no INSERT or UPDATE built in this class writes this field. Agregar and
        /// AgregarFM insert a literal 0 for stockactual, and the Modificar methods leave the column
        /// out.
        /// </summary>
        private double pstockactual;
        private double pprecio1;
        private double pprecio2;
        private double pcosto1;
        private double pcosto2;
        private double pcostoFOB;
        private string pobservacion;
        /// <summary>
        /// Company key of the loaded row. Besides being written as a column, it scopes the WHERE
        /// clause of every Modificar method and is the company that AgregarAuxiliar stores. It must
        /// hold the right company before those calls.
        /// </summary>
        private int pcodempresa;
        private string pcodigobarra;
        private double pstockmin;
        private double pstockmax;
        private string pcodimp;
        private string pnropieza;
        private double pstockreposicion;
        private string pcodproveedor1;
        private string pcodproveedor2;
        private string pcodmarca;
        private string pestado;
        private string pcategoria1;
        private double prentabilidad1;
        private double prentabilidad2;
        private double pcostopro1;
        private double pcostopro2;
        private double ppackstandard;
        private double pmedia;
        /// <summary>
        /// stockcero, duc and duv are only loaded here, with the fallback date when empty.
        /// ActualizaDUC writes the duc column straight from its argument, and no INSERT or UPDATE
        /// built from the fields includes any of the three.
        /// </summary>
        private DateTime pstockcero;
        private DateTime pduc;
        private DateTime pduv;
        /// <summary>
        /// Loaded by both constructors, written by AgregarFM, Modificar() and ModificarFM, and left
        /// out by Agregar and Modificar(string).
        /// </summary>
        private string pcodalmacen;
        /// <summary>
        /// catalogo1 and catalogo2 are written by Agregar and Modificar() only.
        /// ObtenerTodosCbo(int) lists just the articles whose catalogo2 is 0.
        /// </summary>
        private int pcatalogo1;
        private int pcatalogo2;
        /// <summary>
        /// codauxiliar1 and codauxiliar2 are written by Agregar and Modificar(), but not by
        /// AgregarFM, ModificarFM or Modificar(string).
        /// </summary>
        private string pcodauxiliar1;
        private string pcodauxiliar2;
        /// <summary>
        /// Written by Agregar, Modificar(string) and Modificar(), and not by the FM variants.
        /// </summary>
        private string pcodICE;
        #endregion

        #region "Propiedades"

        /// <summary>
        /// Each property passes straight through to its field with no checks. Loaded values can be
        /// changed freely before a write call, and the write methods read the fields, not the
        /// properties.
        /// </summary>
        public string codarticulo { get { return pcodarticulo; } set { pcodarticulo = value; } }
        public string nombre { get { return pnombre; } set { pnombre = value; } }
        public string modelo { get { return pmodelo; } set { pmodelo = value; } }
        public string codgrupo { get { return pcodgrupo; } set { pcodgrupo = value; } }
        public string codsubgrupo { get { return pcodsubgrupo; } set { pcodsubgrupo = value; } }
        public string codmedida { get { return pcodmedida; } set { pcodmedida = value; } }
        public string tipoarticulo { get { return ptipoarticulo; } set { ptipoarticulo = value; } }
        public DateTime fechaingreso { get { return pfechaingreso; } set { pfechaingreso = value; } }
        public double stockactual { get { return pstockactual; } set { pstockactual = value; } }
        public double stockmin { get { return pstockmin; } set { pstockmin = value; } }
        public double stockmax { get { return pstockmax; } set { pstockmax = value; } }
        public double precio1 { get { return pprecio1; } set { pprecio1 = value; } }
        public double precio2 { get { return pprecio2; } set { pprecio2 = value; } }
        public double costo1 { get { return pcosto1; } set { pcosto1 = value; } }
        public double costo2 { get { return pcosto2; } set { pcosto2 = value; } }
        public double costoFOB { get { return pcostoFOB; } set { pcostoFOB = value; } }
        public string observacion { get { return pobservacion; } set { pobservacion = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string codigobarra { get { return pcodigobarra; } set { pcodigobarra = value; } }
        public string codimp { get { return pcodimp; } set { pcodimp = value; } }
        public string nropieza { get { return pnropieza; } set { pnropieza = value; } }
        public double stockreposicion { get { return pstockreposicion; } set { pstockreposicion = value; } }
        public string codproveedor1 { get { return pcodproveedor1; } set { pcodproveedor1 = value; } }
        public string codproveedor2 { get { return pcodproveedor2; } set { pcodproveedor2 = value; } }
        public string codmarca { get { return pcodmarca; } set { pcodmarca = value; } }
        public string estado { get { return pestado; } set { pestado = value; } }
        public string categoria1 { get { return pcategoria1; } set { pcategoria1 = value; } }
        public double rentabilidad1 { get { return prentabilidad1; } set { prentabilidad1 = value; } }
        public double rentabilidad2 { get { return prentabilidad2; } set { prentabilidad2 = value; } }
        public double costopro1 { get { return pcostopro1; } set { pcostopro1 = value; } }
        public double costopro2 { get { return pcostopro2; } set { pcostopro2 = value; } }
        public double packstandard { get { return ppackstandard; } set { ppackstandard = value; } }
        public double media { get { return pmedia; } set { pmedia = value; } }
        public DateTime stockcero { get { return pstockcero; } set { pstockcero = value; } }
        public DateTime duc { get { return pduc; } set { pduc = value; } }
        public DateTime duv { get { return pduv; } set { pduv = value; } }

        public string codalmacen { get { return pcodalmacen; } set { pcodalmacen = value; } }

        public int catalogo1 { get { return pcatalogo1; } set { pcatalogo1 = value; } }
        public int catalogo2 { get { return pcatalogo2; } set { pcatalogo2 = value; } }

        public string codauxiliar1 { get { return pcodauxiliar1; } set { pcodauxiliar1 = value; } }
        public string codauxiliar2 { get { return pcodauxiliar2; } set { pcodauxiliar2 = value; } }
        public string codICE { get { return pcodICE; } set { pcodICE = value; } }
        #endregion

        #region "Constructores"

        /// <summary>
        /// Leaves every field at its CLR default: null strings, zero numbers and DateTime.MinValue
        /// dates. Callers that build a new article this way fill the properties themselves before
        /// Agregar or AgregarFM.
        /// </summary>
        public Articulo2()
        { }

        /// <summary>
        /// Loads one article by code and company with a single query. When RegistroTabla gives no
        /// row, the else branch resets every field to an empty value, so an empty codarticulo
        /// afterwards marks a miss.
        /// </summary>
        public Articulo2(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Single quotes in the code are doubled, so a code like AB'1 becomes AB''1 inside the
            // literal. codempresa is an int and goes in through ToString. A null codarticulo
            // throws at Replace before any query runs.
            DataRow dr = db.RegistroTabla("SELECT codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,stockcero,duc,duv,codauxiliar1,codauxiliar2,costopro1,costopro2,rentabilidad1,rentabilidad2 FROM Articulo2 where codarticulo='" + codarticulo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                pcodarticulo = dr["codarticulo"].ToString();
                // Numeric columns go through ToString and double.Parse in the current culture, so
                // the printed value parses back to the same number. A NULL column prints as an
                // empty string and double.Parse then throws FormatException, so these columns must
                // hold values.
                pcostopro1 = double.Parse(dr["costopro1"].ToString());
                pcostopro2 = double.Parse(dr["costopro2"].ToString());
                prentabilidad1 = double.Parse(dr["rentabilidad1"].ToString());
                prentabilidad2 = double.Parse(dr["rentabilidad2"].ToString());
                pnombre = dr["nombre"].ToString();
                pcodauxiliar1 = dr["codauxiliar1"].ToString();
                pcodauxiliar2 = dr["codauxiliar2"].ToString();
                pmodelo = dr["modelo"].ToString();
                pcodgrupo = dr["codgrupo"].ToString();
                pcodsubgrupo = dr["codsubgrupo"].ToString();
                pcodmedida = dr["codmedida"].ToString();
                ptipoarticulo = dr["tipoarticulo"].ToString();
                // A NULL date prints as an empty string and gets the fallback 01/01/1901. That
                // text reads the same whether the culture puts day or month first. Any other value
                // is the column's own date printed and reparsed in the current culture.
                if (dr["fechaingreso"].ToString() == "")
                {
                    pfechaingreso = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechaingreso = Convert.ToDateTime(dr["fechaingreso"].ToString());
                }
                pstockactual = double.Parse(dr["stockactual"].ToString());
                pprecio1 = double.Parse(dr["precio1"].ToString());
                pprecio2 = double.Parse(dr["precio2"].ToString());
                pcosto1 = double.Parse(dr["costo1"].ToString());
                pcosto2 = double.Parse(dr["costo2"].ToString());
                pcostoFOB = double.Parse(dr["costoFOB"].ToString());
                pobservacion = dr["observacion"].ToString();
                // Taken from the row, so it equals the codempresa argument whenever a row matched.
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pcodigobarra = dr["codigobarra"].ToString();
                pstockmin = double.Parse(dr["stockmin"].ToString());
                pstockmax = double.Parse(dr["stockmax"].ToString());
                pcodimp = dr["codimp"].ToString();
                pnropieza = dr["nropieza"].ToString();
                pstockreposicion = double.Parse(dr["stockreposicion"].ToString());
                pcodproveedor1 = dr["codproveedor1"].ToString();
                pcodproveedor2 = dr["codproveedor2"].ToString();
                pcodmarca = dr["codmarca"].ToString();
                pestado = dr["estado"].ToString();
                pcategoria1 = dr["categoria1"].ToString();
                ppackstandard = double.Parse(dr["packstandard"].ToString());
                pmedia = double.Parse(dr["media"].ToString());
                pcodalmacen = dr["codalmacen"].ToString();
                // catalogo1 and catalogo2 use int.Parse, so a fractional or NULL value in those
                // columns throws here.
                pcatalogo1 = int.Parse(dr["catalogo1"].ToString());
                pcatalogo2 = int.Parse(dr["catalogo2"].ToString());
                pcodICE = dr["codICE"].ToString();
                // duc, duv and stockcero follow the same rule as fechaingreso: an empty column
                // gets the fallback date, otherwise the printed date is reparsed.
                if (dr["duc"].ToString() == "")
                {
                    pduc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pduc = Convert.ToDateTime(dr["duc"].ToString());
                }
                if (dr["duv"].ToString() == "")
                {
                    pduv = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pduv = Convert.ToDateTime(dr["duv"].ToString());
                }
                if (dr["stockcero"].ToString() == "")
                {
                    pstockcero = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pstockcero = Convert.ToDateTime(dr["stockcero"].ToString());
                }
            }
            else
            {
                // No matching row. Strings become "", numbers 0 and the four dates the fallback
                // date. codempresa becomes 0 rather than the argument. costopro1/2 and
                // rentabilidad1/2 are not assigned here and keep their field default of 0.
                pcodarticulo = "";
                pnombre = "";
                pcodauxiliar1 = "";
                pcodauxiliar2 = "";
                pmodelo = "";
                pcodgrupo = "";
                pcodsubgrupo = "";
                pcodmedida = "";
                ptipoarticulo = "";
                pfechaingreso = Convert.ToDateTime("01/01/1901");
                pduv = Convert.ToDateTime("01/01/1901");
                pduc = Convert.ToDateTime("01/01/1901");
                pstockcero = Convert.ToDateTime("01/01/1901");
                pstockactual = 0;
                pprecio1 = 0;
                pprecio2 = 0;
                pcosto1 = 0;
                pcosto2 = 0;
                pcostoFOB = 0;
                pobservacion = "";
                pcodempresa = 0;
                pcodigobarra = "";
                pstockmin = 0;
                pstockmax = 0;
                pcodimp = "";
                pnropieza = "";
                pstockreposicion = 0;
                pcodproveedor1 = "";
                pcodproveedor2 = "";
                pcodmarca = "";
                pestado = "";
                pcategoria1 = "";
                ppackstandard = 0;
                pmedia = 0;
                pcodalmacen = "";
                pcatalogo1 = 0;
                pcatalogo2 = 0;
                pcodICE = "";
            }
        }

        /// <summary>
        /// Loads the best-matching article for a barcode. The first string only gives this overload
        /// a signature different from the (code, company) constructor; the lookup uses codbarra and
        /// codempresa.
        /// </summary>
        public Articulo2(string NoAsignarNada, string codbarra, int codempresa)
        {
            DBDatos db = new DBDatos();
            // A row matches when codigobarra equals codbarra exactly, or when codbarra appears
            // somewhere before a semicolon, as in a stored list like 777;123;. The ORDER BY ranks
            // exact matches 0 and list matches 1, and top 1 keeps the first, so an exact match
            // wins. Example: for 123, both '123' and '777;123;' match and '123' is chosen.
            // '91234;' also matches, because the pattern is a substring test.
            DataRow dr = db.RegistroTabla("SELECT top 1 codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,stockcero,duc,duv,codauxiliar1,codauxiliar2 FROM Articulo2 where (codigobarra='" + codbarra.Replace("'", "''") + "' or codigobarra like '%" + codbarra.Replace("'", "''") + "%;%') and codempresa=" + codempresa.ToString() + " order by case when codigobarra='" + codbarra.Replace("'", "''") + "' then 0 else 1 end");
            if (dr != null)
            {
                // Field mapping is the same as in the code constructor, except that this query
                // does not select costopro1/2 or rentabilidad1/2. Those fields stay 0 after a
                // barcode load.
                pcodarticulo = dr["codarticulo"].ToString();
                pnombre = dr["nombre"].ToString();
                pcodauxiliar1 = dr["codauxiliar1"].ToString();
                pcodauxiliar2 = dr["codauxiliar2"].ToString();
                pmodelo = dr["modelo"].ToString();
                pcodgrupo = dr["codgrupo"].ToString();
                pcodsubgrupo = dr["codsubgrupo"].ToString();
                pcodmedida = dr["codmedida"].ToString();
                ptipoarticulo = dr["tipoarticulo"].ToString();
                if (dr["fechaingreso"].ToString() == "")
                {
                    pfechaingreso = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechaingreso = Convert.ToDateTime(dr["fechaingreso"].ToString());
                }
                pstockactual = double.Parse(dr["stockactual"].ToString());
                pprecio1 = double.Parse(dr["precio1"].ToString());
                pprecio2 = double.Parse(dr["precio2"].ToString());
                pcosto1 = double.Parse(dr["costo1"].ToString());
                pcosto2 = double.Parse(dr["costo2"].ToString());
                pcostoFOB = double.Parse(dr["costoFOB"].ToString());
                pobservacion = dr["observacion"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                // Holds the stored column, which can be the whole semicolon list rather than just
                // the scanned codbarra.
                pcodigobarra = dr["codigobarra"].ToString();
                pstockmin = double.Parse(dr["stockmin"].ToString());
                pstockmax = double.Parse(dr["stockmax"].ToString());
                pcodimp = dr["codimp"].ToString();
                pnropieza = dr["nropieza"].ToString();
                pstockreposicion = double.Parse(dr["stockreposicion"].ToString());
                pcodproveedor1 = dr["codproveedor1"].ToString();
                pcodproveedor2 = dr["codproveedor2"].ToString();
                pcodmarca = dr["codmarca"].ToString();
                pestado = dr["estado"].ToString();
                pcategoria1 = dr["categoria1"].ToString();
                ppackstandard = double.Parse(dr["packstandard"].ToString());
                pmedia = double.Parse(dr["media"].ToString());
                pcodalmacen = dr["codalmacen"].ToString();
                pcatalogo1 = int.Parse(dr["catalogo1"].ToString());
                pcatalogo2 = int.Parse(dr["catalogo2"].ToString());
                pcodICE = dr["codICE"].ToString();
                if (dr["duc"].ToString() == "")
                {
                    pduc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pduc = Convert.ToDateTime(dr["duc"].ToString());
                }
                if (dr["duv"].ToString() == "")
                {
                    pduv = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pduv = Convert.ToDateTime(dr["duv"].ToString());
                }
                if (dr["stockcero"].ToString() == "")
                {
                    pstockcero = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pstockcero = Convert.ToDateTime(dr["stockcero"].ToString());
                }
            }
            else
            {
                // Same empty defaults as the code constructor when no barcode matches, including
                // codempresa 0.
                pcodarticulo = "";
                pnombre = "";
                pcodauxiliar1 = "";
                pcodauxiliar2 = "";
                pmodelo = "";
                pcodgrupo = "";
                pcodsubgrupo = "";
                pcodmedida = "";
                ptipoarticulo = "";
                pfechaingreso = Convert.ToDateTime("01/01/1901");
                pduv = Convert.ToDateTime("01/01/1901");
                pduc = Convert.ToDateTime("01/01/1901");
                pstockcero = Convert.ToDateTime("01/01/1901");
                pstockactual = 0;
                pprecio1 = 0;
                pprecio2 = 0;
                pcosto1 = 0;
                pcosto2 = 0;
                pcostoFOB = 0;
                pobservacion = "";
                pcodempresa = 0;
                pcodigobarra = "";
                pstockmin = 0;
                pstockmax = 0;
                pcodimp = "";
                pnropieza = "";
                pstockreposicion = 0;
                pcodproveedor1 = "";
                pcodproveedor2 = "";
                pcodmarca = "";
                pestado = "";
                pcategoria1 = "";
                ppackstandard = 0;
                pmedia = 0;
                pcodalmacen = "";
                pcatalogo1 = 0;
                pcatalogo2 = 0;
                pcodICE = "";
            }
        }


        #endregion

        #region "Listar"

        /// <summary>
        /// Counts every Articulo2 row of the company, including any '_' row that most listings
        /// skip. An aggregate SELECT without GROUP BY returns one row even for an empty table, so
        /// dr is read without a null check.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo2 where codempresa=" + codempresa.ToString());
            return Int32.Parse(dr["cantreg"].ToString());
        }

        /// <summary>
        /// Returns at most 50 articles of one group in code order and skips the '_' row. codgrupo
        /// goes into the literal exactly as passed.
        /// </summary>
        public DataTable ObtenerTodosGrupo(string codgrupo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;

            lista = db.DatosTabla("SELECT top 50 codarticulo,nombre,codgrupo FROM Articulo2 where codgrupo='" + codgrupo + "' and codempresa=" + codempresa.ToString() + " and codarticulo <> '_' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Same single-article lookup as the code constructor, returned as a table instead of
        /// filling fields. stockcero, duv and duc are converted to date and printed with SQL Server
        /// style 103, dd/mm/yyyy, so day 5 of month 3 comes back as the text 05/03/ followed by the
        /// year. The top 1 and ORDER BY only matter if the key repeats.
        /// </summary>
        public DataTable Top1(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT top 1 codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,convert(varchar,(CONVERT(date,stockcero,103)),103) as stockcero ,convert(varchar,(CONVERT(date,duv,103)),103) as duv  ,convert(varchar,(CONVERT(date,duc,103)),103) as duc FROM Articulo2 where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString() + " and codarticulo <> '_' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Like Top1, but adds codauxiliar1 and returns no date columns besides fechaingreso.
        /// </summary>
        public DataTable Top2(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT top 1 codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,costoFOB,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,packstandard,media,codalmacen,catalogo1,catalogo2,codICE,codauxiliar1 FROM Articulo2 where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString() + " and codarticulo <> '_' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Tells whether the scanned text is an article code or a barcode. The first branch finds
        /// rows whose codarticulo equals it and labels them ascodigo 'NO'. The second finds rows
        /// whose codigobarra equals it and labels them 'SI'. UNION ALL keeps both, so text that is
        /// one article's code and another's barcode yields two rows, and no match yields an empty
        /// table.
        /// </summary>
        public DataTable Buscbarra(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("select (case when codarticulo='" + codarticulo + "' then 'NO' else 'SI' END) as ascodigo,codarticulo,codigobarra,codmedida,codimp  " +
                                  "From Articulo2 where codempresa=" + codempresa.ToString() + " and codarticulo='" + codarticulo + "' " +

                                  " UNION ALL " +

                                  "Select (case when codigobarra='" + codarticulo + "' then 'SI' else 'NO' END) as ascodigo,codarticulo,codigobarra,codmedida,codimp " +
                               " From Articulo2  where codigobarra ='" + codarticulo + "' and codempresa=" + codempresa.ToString());

            return lista;
        }

        /// <summary>
        /// Lists the company's articles in code order, leaving out the '_' row and articles with
        /// estado 'I' or 'X'. Because &lt;&gt; is never true for NULL, an article with a NULL
        /// estado is left out too. nombre is returned twice, the second time as nombrearticulo.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion, " +
                "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,catalogo1,catalogo2,codICE FROM Articulo2 where  codempresa=" + codempresa.ToString() + "  and codarticulo <> '_'  and estado<>'I' and estado<>'X' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Same rows and columns as ObtenerTodos plus FraccionLB. The subquery looks for an
        /// ArticuloAuxiliar row of tipo1 33 with valor1 1 whose codigo is the article code, so the
        /// value is 1 when such a row exists; isnull turns a missing row into 0.
        /// ActualizaDatosAuxiliar maintains these rows.
        /// </summary>
        public DataTable ObtenerTodosPos(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion,  " +
                "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1, costopro2,rentabilidad1,rentabilidad2,packstandard,media,catalogo1,catalogo2,codICE, isnull((select top 1 valor1 from ArticuloAuxiliar where tipo1='33' and valor1=1 and codigo=Articulo2.codarticulo and codempresa=Articulo2.codempresa),0) as FraccionLB  FROM Articulo2 where  codempresa=" + codempresa.ToString() + "  and codarticulo <> '_'  and estado<>'I' and estado<>'X' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Code and name pairs limited to catalogo2 = 0. Unlike most listings it keeps the '_' row
        /// and ignores estado.
        /// </summary>
        public DataTable ObtenerTodosCbo(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo as Codigo, Nombre  FROM Articulo2  where codempresa=" + codempresa.ToString() + " and catalogo2=0 order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Articles with the given codimp, with the barcode as Barra, in code order and without the
        /// '_' row.
        /// </summary>
        public DataTable ObtenerTodosCbo(string codimp, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo as Codigo, Nombre,codigobarra as Barra FROM Articulo2 where  codempresa=" + codempresa.ToString() + " and codimp = '" + codimp + "' and codarticulo <> '_' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Only articles whose tipoarticulo is T or E, as Codigo and Nombre.
        /// </summary>
        public DataTable ObtenerTodosCboProduccion(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo as Codigo, Nombre FROM Articulo2 where  codempresa=" + codempresa.ToString() + " and codarticulo <> '_'  AND (tipoarticulo='T' OR tipoarticulo='E') order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Full listing without tipoarticulo S and V. NOT IN also drops a NULL tipoarticulo.
        /// descripciongrupo is looked up per row in grupo of the same company; it has no isnull, so
        /// an unknown group gives NULL rather than ''.
        /// </summary>
        public DataTable ObtenerTodosProduccion(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= Articulo2.codgrupo and gr.codempresa=Articulo2.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion, " +
                "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,catalogo1,catalogo2,codICE FROM Articulo2 where  codempresa=" + codempresa.ToString() + " and tipoarticulo not in ('S','V')  and codarticulo <> '_' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Uses an inner join with grupo, so an article whose codgrupo has no grupo row in the
        /// company is dropped, unlike the subquery lookups in the other listings. estado is not
        /// filtered here.
        /// </summary>
        public DataTable ObtenerTodosFactura(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT ar.codarticulo,ar.nombre,ar.codgrupo,gr.descripcion as descripciongrupo ,codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2, " +
                "'nombrearticulo'=(nombre),codigobarra,codimp FROM Articulo2 ar inner join grupo gr on gr.codgrupo=ar.codgrupo where ar.codempresa=" + codempresa.ToString() + " and gr.codempresa="+codempresa.ToString()+"  and codarticulo <> '_' order by codarticulo");
            return lista;
        }

        /// <summary>
        /// Minimal code and name list with the same '_' and estado filters as ObtenerTodos.
        /// </summary>
        public DataTable ObtenerTodosFacturaTEMPORAL(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;

            lista = db.DatosTabla("SELECT ar.codarticulo,'nombrearticulo'=(ar.nombre) FROM Articulo2 ar where ar.codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' order by ar.codarticulo");
            return lista;
        }

        /// <summary>
        /// Adds stockcomprometido, stockdespachar and stockllegar, and turns duv and duc into day
        /// counts with DATEDIFF(day, date, getdate()). Example: a duv ten days ago gives 10. A NULL
        /// date is replaced by getdate(), so it gives 0, the same as a date of today. Sorted by
        /// name and not filtered by estado.
        /// </summary>
        public DataTable ObtenerTodos2(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT art.codarticulo,art.nombre,art.modelo,art.codgrupo,art.codmedida,art.tipoarticulo,art.fechaingreso,art.stockactual,art.precio1,art.precio2,art.costo1,art.costo2,art.observacion,art.codempresa,art.codigobarra,art.stockmin,art.stockmax,art.codimp,art.nropieza,art.stockreposicion,art.codsubgrupo,art.codproveedor1,art.codproveedor2,art.codmarca,art.estado,art.categoria1,art.rentabilidad1,art.rentabilidad2,art.stockcomprometido,art.stockdespachar,art.stockllegar,art.costopro1,art.costopro2,art.packstandard,art.media,'duv' = (DATEDIFF(day, (isnull((select duv from Articulo2 where codempresa =" + codempresa.ToString() + " and codarticulo =  art.codarticulo), getdate())), (getdate()))),'duc' = (DATEDIFF(day, (isnull((select duc from Articulo2 where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo), getdate())), (getdate()))) FROM Articulo2 art where  codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' order by art.nombre ");
            return lista;
        }

        /// <summary>
        /// SqlQuery is pasted into the WHERE right before codempresa. It must be empty or a
        /// complete condition ending in AND, for example codgrupo='01' and , or the statement won't
        /// parse.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo,nombre,modelo,codgrupo,'descripciongrupo'=(select top 1 gr.descripcion from grupo gr where gr.codgrupo= Articulo2.codgrupo and gr.codempresa=Articulo2.codempresa),codmedida,tipoarticulo,fechaingreso,stockactual,precio1,precio2,costo1,costo2,observacion, " +
                                  "'nombrearticulo'=(nombre),codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codsubgrupo,codproveedor1,codproveedor2,codmarca,packstandard,media FROM Articulo2 where " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by codarticulo ");
            return lista;
        }

        /// <summary>
        /// Same SqlQuery rule as ObtenerTodosBusqueda, with the extra stock columns and the duv/duc
        /// day counts of ObtenerTodos2, sorted by name.
        /// </summary>
        public DataTable ObtenerTodosBusqueda2(string SqlQuery, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT art.codarticulo,art.nombre,art.modelo,art.codgrupo,art.codmedida,art.tipoarticulo,art.fechaingreso,art.stockactual,art.precio1,art.precio2,art.costo1,art.costo2,art.observacion,art.codempresa,art.codigobarra,art.stockmin,art.stockmax,art.codimp,art.nropieza,art.stockreposicion,art.codsubgrupo,art.codproveedor1,art.codproveedor2,art.codmarca,art.estado,art.categoria1,art.rentabilidad1,art.rentabilidad2,art.stockcomprometido,art.stockdespachar,art.stockllegar,art.costopro1,art.costopro2,art.packstandard,art.media,'duv' = (DATEDIFF(day, (isnull((select duv from Articulo2 where codempresa =" + codempresa.ToString() + " and codarticulo =  art.codarticulo), getdate())), (getdate()))),'duc' = (DATEDIFF(day, (isnull((select duc from Articulo2 where codempresa = " + codempresa.ToString() + " and codarticulo = art.codarticulo), getdate())), (getdate()))) FROM Articulo2 art where  " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by art.NOMBRE ");
            return lista;
        }

        public DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT top 150 codarticulo,nombre,codmedida,stockactual,codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'') " +
                "FROM Articulo2 where (nombre like '%" + nombre.Replace("'", "''") + "%' )" +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X'  " +
                "UNION SELECT top 50 codarticulo,nombre,codmedida,stockactual,codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'') " +
                "FROM Articulo2 where (codarticulo like '%" + nombre.Replace("'", "''") + "%' )" +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' " +
                "UNION SELECT top 50 codarticulo,nombre,codmedida,stockactual,codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'') " +
                "FROM Articulo2 where (codigobarra like '" + nombre.Replace("'", "''") + "%')" +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' order by nombre ");
            return lista;
        }

        /// <summary>
        /// Up to 200 articles whose name, observacion, code or barcode contains the text, or whose
        /// ArticuloPropiedades.motor is the code of a tipo1 3 ArticuloAuxiliar row with a matching
        /// name. condicion is appended after the fixed filters and before ORDER BY, so it must be
        /// empty or start with AND. Modelo, Marca, Año1 and Año2 come from side tables and default
        /// to ''.
        /// </summary>
        public DataTable ObtenerTodosNombre2(string condicion, string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT top 200 codarticulo,nombre,codimp,codmedida,stockactual" +
                ",'Modelo'=isnull((select top 1 nombre from ArticuloAuxiliar where codempresa=Articulo2.codempresa and Codigo=Articulo2.Modelo),'')" +
                ",'Marca' =isnull((select top 1 nombre from marca            where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'')" +
                ",'Año1'=isnull((select top 1 añoFabricacion from ArticuloPropiedades where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo),'')" +
                ",'Año2'=isnull((select top 1 año2           from ArticuloPropiedades where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo),'')" +
                ", nropieza,observacion " +
                "FROM Articulo2  " +
                "where (nombre like '%" + nombre.Replace("'", "''") + "%' " +
                " or observacion like '%" + nombre.Replace("'", "''") + "%' " +
                " or codarticulo like '%" + nombre.Replace("'", "''") + "%'  or codigobarra like '%" + nombre.Replace("'", "''") + "%'" +
                " OR  codarticulo in (select codarticulo from ArticuloPropiedades where codempresa=" + codempresa.ToString() + " and motor in (select Codigo from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and nombre like '%" + nombre.Replace("'", "''") + "%' and tipo1=3))" +
                " ) " +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' " + condicion + " order by nombre");
            return lista;
        }
        /// <summary>
        /// Lists the articles linked to the given one, taken from ArticuloRelacionado.codarticuloR
        /// where codarticulo is the argument. Procedencia is the name of the tipo1 2
        /// ArticuloAuxiliar row whose code equals the article's modelo, or ''. nropieza is selected
        /// twice.
        /// </summary>
        public DataTable ObtenerTodosNombreSimilar(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT top 200 codarticulo,nombre,codimp,codmedida,stockactual,nropieza" +
                ",'Marca' =isnull((select top 1 nombre from marca            where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'')" +
                ",'Año1'=isnull((select top 1 añoFabricacion from ArticuloPropiedades where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo),'')" +
                ",'Año2'=isnull((select top 1 año2           from ArticuloPropiedades where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo),'')" +
                ", nropieza, isnull((Select nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and codigo=Articulo2.modelo and tipo1=2),'') as Procedencia " +
                ",observacion " +
                "FROM Articulo2  " +
                "where  codempresa=" + codempresa.ToString() + "  and codarticulo in (select codarticuloR from ArticuloRelacionado where codempresa=" + codempresa.ToString() + " and codarticulo='" + codarticulo + "') and codarticulo <> '_' order by nombre");
            return lista;
        }

        /// <summary>
        /// Inserts one ArticuloAuxiliar row. The company comes from the pcodempresa field, not from
        /// a parameter, so the instance must have codempresa set. valor1 and valor2 get the
        /// comma-to-dot replacement, so 2,5 printed in a comma culture is sent as 2.5.
        /// </summary>
        public void AgregarAuxiliar(int tipo1, string codigo, string nombre, string tipo2, double valor1, double valor2)
        {
            DBDatos db = new DBDatos();
            string consulta;

            consulta = "insert into ArticuloAuxiliar(codigo,nombre,tipo1,tipo2,valor1,valor2,codempresa)  " +
                "values('" + codigo + "','" + nombre.Replace("'", "''") + "'," + tipo1.ToString() + ",'" + tipo2 + "'," + valor1.ToString().Replace(",", ".") + "," + valor2.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ")";           
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Runs its argument as a complete SQL statement. Despite the parameter name, the caller
        /// supplies the whole query and receives its result.
        /// </summary>
        public DataTable ObtenerTodosNombre_filtro(string marca)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla(marca);
            return lista;
        }

        /// <summary>
        /// Up to 150 articles whose name contains the text, excluding estado X but keeping I.
        /// precio1 to precio10 replace the Articulo2 prices with the ArticuloListaPrecio price of
        /// lists 001 to 010. Each is converted to two decimals and is 0 when the article has no
        /// price in that list.
        /// </summary>
        public DataTable ObtenerTodosNombrePOS(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;

            lista = db.DatosTabla("SELECT top 150 codarticulo,nombre,codmedida,stockactual" +
                ",'precio1' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='001'),0)" +
                ",'precio2' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='002'),0)" +
                ",'precio3' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='003'),0)" +
                ",'precio4' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='004'),0)" +
                ",'precio5' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='005'),0)" +
                ", 'precio6' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='006'),0)" +
                ", 'precio7' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='007'),0)" +
                ", 'precio8' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='008'),0)" +
                ", 'precio9' =isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='009'),0)" +
                ", 'precio10'=isnull((select top 1 convert(decimal(18,2),precio) from ArticuloListaPrecio where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='010'),0), codimp " +
                "FROM Articulo2 where nombre like '%" + nombre.Replace("'", "''") + "%' " +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'X' order by nombre");
            return lista;
        }

        /// <summary>
        /// Same three-branch UNION as ObtenerTodosNombre, with 200 rows allowed per branch, so up
        /// to 600 before duplicates are removed. The column named precio1 carries costo1.
        /// </summary>
        public DataTable ObtenerTodosNombre2(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;


            lista = db.DatosTabla("SELECT top 200 codarticulo,nombre,codmedida,stockactual,costo1 as precio1, codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'') " +
                "FROM Articulo2 where (nombre like '%" + nombre.Replace("'", "''") + "%' ) " +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' " +
                "UNION SELECT top 200 codarticulo,nombre,codmedida,stockactual,costo1 as precio1, codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'') " +
                "FROM Articulo2 where (codarticulo like '%" + nombre.Replace("'", "''") + "%' ) " +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' " +
                "UNION SELECT top 200 codarticulo,nombre,codmedida,stockactual,costo1 as precio1, codimp,'Marca'=isnull((select top 1 nombre from marca where codempresa=Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codmarca=Articulo2.codmarca),'') " +
                "FROM Articulo2 where ( codigobarra like '" + nombre.Replace("'", "''") + "%') " +
                "and codempresa=" + codempresa.ToString() + "  and codarticulo <> '_' and estado<>'I' and estado<>'X' order by nombre");
            return lista;
        }

        /// <summary>
        /// Matches name, code or barcode containing the text, with no row limit and no estado
        /// filter. stocka and stockb are the STAlma stock of warehouses a1 and b1, each 0 when the
        /// article has no row there.
        /// </summary>
        public DataTable ObtenerTodosNombreM(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;

            lista = db.DatosTabla("SELECT codarticulo,nombre,codmedida," +
                "'stocka'=isnull((select st.stockactual from STAlma st where st.codalmacen ='a1' and st.codarticulo=arr.codarticulo  and st.codarticulo=arr.codarticulo and st.codempresa=" + codempresa.ToString() + "),0),'stockb'=" +
                "isnull((select st.stockactual from STAlma st where st.codalmacen ='b1' and st.codarticulo=arr.codarticulo  and st.codarticulo=arr.codarticulo and st.codempresa=" + codempresa.ToString() + "),0),codimp " +
                "FROM Articulo2 arr where (arr.nombre like '%" + nombre.Replace("'", "''") + "%' OR arr.codarticulo like " +
                "'%" + nombre.Replace("'", "''") + "%' OR arr.codigobarra like '%" + nombre.Replace("'", "''") + "%') and arr.codempresa=" + codempresa.ToString() + "  and arr.codarticulo <> '_' order by arr.nombre");
            return lista;
        }

        /// <summary>
        /// Searches modelo as well as name, code and barcode, and returns costo1 as Costo. It has
        /// no '_' filter, so that row can appear.
        /// </summary>
        public DataTable ObtenerTodosNombreM2(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT codarticulo,nombre,codmedida,stockactual,codimp,costo1 as Costo " +
                ",'Marca'=isnull((select top 1 nombre from marca where codempresa=arr.codempresa and codarticulo=arr.codarticulo and codmarca=arr.codmarca),'')" +
                "FROM Articulo2 arr where (arr.nombre like '%" + nombre.Replace("'", "''") + "%' OR arr.codarticulo like " +
                "'%" + nombre.Replace("'", "''") + "%' OR arr.modelo like '%" + nombre.Replace("'", "''") + "%' OR arr.codigobarra like '%" + nombre.Replace("'", "''") + "%') and arr.codempresa=" + codempresa.ToString() + " order by arr.nombre");
            return lista;
        }

        /// <summary>
        /// costo is costo1 adjusted by codimp: '0' leaves it unchanged, '5' multiplies by 1.05 and
        /// 'I' by 1.15, each rounded to two decimals. Example: costo1 10 with codimp '5' gives
        /// 10.50. Any other codimp gives NULL, because the CASE has no ELSE. Proveedor is the name
        /// of codproveedor2.
        /// </summary>
        public DataTable ObtenerTodosNombreMFact(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT top 200 codarticulo,nombre,codmedida,stockactual,codimp,case when codimp='0' then convert(decimal(18,2),costo1) when codimp='5' then convert(decimal(18,2),costo1*1.05) when codimp='I' then convert(decimal(18,2),costo1*1.15) end as 'costo' " +
                ",'Marca'=isnull((select top 1 nombre from marca where codempresa=arr.codempresa and codarticulo=arr.codarticulo and codmarca=arr.codmarca),'')" +
                ",'Proveedor'=isnull((select top 1 nombre from Proveedor where codempresa=" + codempresa.ToString() + " and proveedor.codproveedor=arr.codproveedor2),'')" +
                "FROM Articulo2 arr where (arr.nombre like '%" + nombre.Replace("'", "''") + "%' OR arr.codarticulo like " +
                "'%" + nombre.Replace("'", "''") + "%'  OR arr.modelo like '%" + nombre.Replace("'", "''") + "%'" +
                " OR arr.codigobarra like '%" + nombre.Replace("'", "''") + "%' ) and arr.codempresa=" + codempresa.ToString() + "  and arr.codarticulo <> '_' order by arr.nombre");
            return lista;
        }

        public DataTable ObtenerTodosNombreFarma(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @busqueda varchar(100)='%" + nombre.Replace("'", "''") + "%' " +
                        " SELECT codarticulo, nombre, codmedida, stockactual, codimp,case when codimp='0' then convert(decimal(18,2),costo1) when codimp='5' then convert(decimal(18,2),costo1*1.05) when codimp='I' then convert(decimal(18,2),costo1*1.15)  end as 'costo'," +
                        "'Fabricante' = isnull((select top 1 nombre from marca where codempresa = arr.codempresa and codarticulo = arr.codarticulo and codmarca = arr.codmarca),'')," +
                        "'Proveedor' = isnull((select top 1 nombre from Proveedor where codempresa = " + codempresa.ToString() + " and proveedor.codproveedor = arr.codproveedor2),'') " +
                        " FROM Articulo2 arr where(arr.nombre like @busqueda OR arr.codarticulo like @busqueda OR arr.modelo like @busqueda OR arr.codigobarra like @busqueda" +
                        " OR arr.codarticulo in (select codarticulo from ArticuloCualidades where codempresa= arr.codempresa and " +
                        " ( codcualidad1 = isnull((select codigo from ArticuloAuxiliar where codempresa = arr.codempresa and tipo1 = 1 and nombre like @busqueda),'')" +
                        " or   codcualidad2 = isnull((select codigo from ArticuloAuxiliar where codempresa = arr.codempresa and tipo1 = 2 and nombre like @busqueda),'')" +
                        " )" +
                        " )" +
                        " ) and arr.codempresa = " + codempresa.ToString() + " and arr.codarticulo <> '_' order by arr.nombre");
            return lista;
        }

        /// <summary>
        /// Stock of one article per warehouse, limited to warehouses that PermisosAlmacen, read for
        /// codempresaPermiso and the user, allows in reports. The warehouse code column is replaced
        /// by the warehouse name under the alias codalmacen, and the ORDER BY uses that column.
        /// </summary>
        public DataTable ObtenerTodosStockAlmacenes(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("SELECT (select nombre from almacen where codempresa=" + codempresa.ToString() + " and codalmacen=stalma.codalmacen) as codalmacen,  stockactual FROM stAlma where codarticulo='" + codarticulo.Replace("'", "''") + "' " +
            "and codempresa=" + codempresa.ToString()+" and stAlma.codalmacen in (select almacen from PermisosAlmacen where codempresa ="+ codempresaPermiso.ToString() + " and usuario ='" + usuario.Replace("'", "''") + "'  and codarticulo <> '_' and permisoReportes=1) order by codalmacen ");
            return lista;
        }

        /// <summary>
        /// Always yields a number. The inner isnull turns a NULL stockactual into 0, the outer one
        /// turns a missing STAlma row into 0, and the bare SELECT returns exactly one row. Example:
        /// an article with no row in that warehouse returns 0.
        /// </summary>
        public double ObtenerStockUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull((SELECT top 1 isnull(stockactual,0)  FROM stalma where codarticulo='" + codarticulo + "' and codalmacen='" + codalmacen + "'  and codarticulo <> '_' and codempresa=" + codempresa.ToString() + "),0) as stockactual");
            return double.Parse(dr["stockactual"].ToString());
        }

        /// <summary>
        /// Same value as ObtenerStockUnAlmacen, returned as a one-row table with the column
        /// stockactual.
        /// </summary>
        public DataTable ObtenerStockUnAlmacen_Table(string codarticulo, string codalmacen, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable tabla = db.DatosTabla("select isnull((SELECT top 1 isnull(stockactual,0)  FROM stalma where codarticulo='" + codarticulo + "' and codalmacen='" + codalmacen + "'  and codarticulo <> '_' and codempresa=" + codempresa.ToString() + "),0) as stockactual");
            return tabla;
        }

        /// <summary>
        /// Stock in each warehouse of the company for which the user has report permission, under
        /// the columns Almacén and Stock, with the warehouse code rather than its name.
        /// </summary>
        public DataTable ObtenerStockTodosAlmacenes(string codarticulo, string usuario, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable tabla = db.DatosTabla("select codalmacen as Almacén,stockactual as Stock FROM stalma where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString() + " and stalma.codalmacen in (select almacen from PermisosAlmacen where codempresa ="+ codempresa.ToString() + " and usuario ='" + usuario + "' and codarticulo <> '_' and permisoReportes=1)");
            return tabla;
        }

        /// <summary>
        /// Like ObtenerStockTodosAlmacenes, with the warehouse name as Almacén and the code as Cod
        /// Almacen. Permissions are read for codempresaPermiso, which can differ from the stock
        /// company.
        /// </summary>
        public DataTable ObtenerStockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
        {
            DBDatos db = new DBDatos();
            DataTable tabla = db.DatosTabla("select (select nombre from Almacen where Almacen.codalmacen=stalma.codalmacen and Almacen.codempresa=stalma.codempresa) as Almacén,stockactual as Stock,codalmacen as 'Cod Almacen' FROM stalma where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString() + " and stalma.codalmacen in (select almacen from PermisosAlmacen where codempresa =" + codempresaPermiso.ToString() + " and usuario ='" + usuario + "'  and codarticulo <> '_' and permisoReportes=1)");
            return tabla;
        }

        /// <summary>
        /// Committed stock of one article in one warehouse, 0 when the row or the value is missing,
        /// built the same way as ObtenerStockUnAlmacen.
        /// </summary>
        public double ObtenerStockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull((SELECT top 1 isnull(stockcomprometido,0)  FROM stalma where codarticulo='" + codarticulo + "'  and codarticulo <> '_' and codalmacen='" + codalmacen + "' and codempresa=" + codempresa.ToString() + "),0) as stockcomprometido");
            return double.Parse(dr["stockcomprometido"].ToString());
        }

        /// <summary>
        /// Returns the tipoarticulo text, or '0' when the article doesn't exist or its type is
        /// NULL. The 0 defaults take the string type of the first isnull argument.
        /// </summary>
        public string ObtenerTipoArticulo(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull ((select top 1 isnull(tipoarticulo,0) from Articulo2 where codarticulo= '" + codarticulo + "' and codempresa= " + codempresa.ToString() + "),0) as tipoarticulo");
            return dr["tipoarticulo"].ToString();

        }

        /// <summary>
        /// totalpaginas is (count-1)/size + 1 in integer arithmetic. Example: 25 rows at 10 per
        /// page gives 24/10+1 = 3, 20 rows gives 19/10+1 = 2, and 0 rows gives -1/10+1 = 1, so
        /// there is at least one page. A size of 0 makes the division fail in the database. The
        /// page itself comes from spArticulopaginado with company, page and size in that order.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;

            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Articulo2 where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());

            DataTable lista = db.DatosTabla("exec spArticulopaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return lista;
        }

        /// <summary>
        /// strsql filters the page count and follows the SqlQuery rule: empty, or a condition
        /// ending in AND. strsql2 is handed to spArticulopaginadobusqueda inside quotes, so its own
        /// quotes must already be doubled, for example codgrupo=''01''.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql,string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;

            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Articulo2 where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());

            DataTable lista = db.DatosTabla("exec spArticulopaginadobusqueda '" + strsql2 +"', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return lista;
        }

        /// <summary>
        /// spArticuloUbicacionPaginado returns the page and row of the article for a given page
        /// size. They are read by position, column 0 as page and column 1 as row. The procedure
        /// must return a row, because dr is not checked for null.
        /// </summary>
        public void ObtenerPosicion(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("exec dbo.spArticuloUbicacionPaginado " + codempresa.ToString() + ",'" + codarticulo + "'," + registrospagina.ToString());

            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }

        /// <summary>
        /// Same as ObtenerPosicion, using spArticuloUbicacionPaginadoDevExp.
        /// </summary>
        public void ObtenerPosicionDevExp(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("exec dbo.spArticuloUbicacionPaginadoDevExp " + codempresa.ToString() + ",'" + codarticulo + "'," + registrospagina.ToString());

            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }

        /// <summary>
        /// Page of articles from spArticulopaginadoNomb. Unlike ObtenerTodosPaginado it does not
        /// compute a page count; TotalPaginas returns that separately.
        /// </summary>
        public DataTable ObtenerTodosPaginadoNomb(int codempresa, int paginasolicitada, int registrospagina)
        {
            DBDatos db = new DBDatos();
            DataTable lista = db.DatosTabla("exec spArticulopaginadoNomb  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return lista;
        }

        /// <summary>
        /// Fixed column set for a grid. Grupo, Sub Grupo and Medida are empty strings, Precio1 is
        /// the list 001 price or 0, and Precio2 to Precio5 are 0.00. Only estado X is excluded.
        /// </summary>
        public DataTable ObtenerTodos_gridControl(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock,costo1 as 'Ultimo Costo',  codimp as Tarifa,Grupo='','' as 'Sub Grupo','' as 'Medida' " +
                ",isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) as 'Precio1'  " +
                ",0.00 as 'Precio2'  ,0.00 as 'Precio3'  ,0.00 as 'Precio4'  ,0.00 as 'Precio5'  From Articulo2  where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString());
            return lista;
        }

        /// <summary>
        /// Same layout with every price 0.00, plus B Empaque, the stock of warehouse 009 or 0 when
        /// none.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_OC(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock,costo1 as 'Ultimo Costo',  codimp as Tarifa,Grupo='','' as 'Sub Grupo','' as 'Medida' " +
                ",0.00 as 'Precio1'  ,0.00 as 'Precio2'  ,0.00 as 'Precio3'  ,0.00 as 'Precio4'  ,0.00 as 'Precio5'  " +
                ",isnull((select stockactual from stalma where codempresa=" + codempresa.ToString() + " and stalma.codarticulo=Articulo2.codarticulo and codalmacen='009'),0) as 'B Empaque'  From Articulo2  where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString());
            return lista;
        }

        public DataTable ObtenerTodos_gridControl_FINAL(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString());

            return lista;
        }
        /// <summary>
        /// Same query text and aut rule as ObtenerTodos_gridControl_FINAL.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_Todos(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString());

            return lista;
        }
        
        /// <summary>
        /// Same layout and aut rule, but only articles whose estado is X.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_Eliminados_Todos(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado='X' and codempresa=  " + codempresa.ToString());

            return lista;
        }

        

        /// <summary>
        /// Same layout and aut rule, restricted to article codes that appear in ArticuloH for the
        /// company.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_Homo(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida" +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + " and codarticulo in (select codarticulo from ArticuloH where codempresa=" + codempresa.ToString() + ") ");

            return lista;
        }

        /// <summary>
        /// Same layout, restricted to codes absent from ArticuloH. With NOT IN, a NULL codarticulo
        /// in ArticuloH would make the filter return no rows.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_NoHomo(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + " and codarticulo not in (select codarticulo from ArticuloH where codempresa=" + codempresa.ToString() + ") ");

            return lista;
        }

        /// <summary>
        /// Same layout, keeping only articles with no lines in detallecompra, detallefactura,
        /// detalleajuste or DetalleRemision for the company. All four counts must be 0.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_SinMovimientos(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + " and  " +
                " (select count(*) from detallecompra where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo)=0 and  " +
                "  (select count(*) from detallefactura where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo)=0 and  " +
                "  (select count(*) from detalleajuste where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo)=0 and  " +
                "  (select count(*) from DetalleRemision where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo)=0 ");

            return lista;
        }

        /// <summary>
        /// Same layout, keeping only articles with no detallecompra lines in the company.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_NoComprados(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida  " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + " and " +
                "  (select count(*) from detallecompra where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo)=0 ");

            return lista;
        }

        /// <summary>
        /// Same layout, keeping only articles with no detallefactura lines in the company.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_NoVendidos(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida  " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + " and " +
                "  (select count(*) from detallefactura where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo)=0 ");

            return lista;
        }

        /// <summary>
        /// Same layout, keeping only articles that have at least one ArticuloFraccion row in the
        /// company.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_PoseFracciones(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida  " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + "  and codarticulo in (select codarticulo from ArticuloFraccion where codempresa=" + codempresa.ToString() + ") ");

            return lista;
        }

        /// <summary>
        /// Same layout, keeping only articles with no ArticuloFraccion row, with the same NOT IN
        /// behaviour on NULL as the NoHomo variant.
        /// </summary>
        public DataTable ObtenerTodos_gridControl_FINAL_NOPoseFracciones(int aut, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista;
            lista = db.DatosTabla("declare @aut int =" + aut.ToString() + " select codarticulo as Codigo,codigobarra as Barra,Nombre, stockactual as Stock" +
                ",costo1 as 'Ultimo Costo',  codimp as Tarifa, isnull((select descripcion from grupo where codempresa=Articulo2.codempresa and codgrupo=Articulo2.codgrupo),'') as Grupo" +
                 ", isnull((select descripcion from subgrupo where codempresa=Articulo2.codempresa and codsubgrupo=Articulo2.codsubgrupo),'') as 'Sub Grupo'" +
                 ",isnull((select descripcion from medida where codempresa=Articulo2.codempresa and codmedida=Articulo2.codmedida),'') as Medida  " +
                " ,case when @aut =1 or @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='001'),0) else 0 end as Precio1 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='002'),0) else 0 end as Precio2 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='003'),0) else 0 end as Precio3 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='004'),0) else 0 end as Precio4 " +
                " ,case when @aut =2 then isnull((select precio from ArticuloListaPrecio where codempresa=" + codempresa.ToString() + " and codarticulo=Articulo2.codarticulo and codlista='005'),0) else 0 end as Precio5 " +
                "  from Articulo2 where codarticulo<>'_'  and estado<>'X' and codempresa=  " + codempresa.ToString() + "  and codarticulo not in (select codarticulo from ArticuloFraccion where codempresa=" + codempresa.ToString() + ") ");

            return lista;
        }

        /// <summary>
        /// Same page formula as ObtenerTodosPaginado, returned as a one-row table with column
        /// totalpaginas. It pairs with ObtenerTodosPaginadoNomb, which returns no count.
        /// </summary>
        public DataTable TotalPaginas(int codempresa, int registrospagina)
        {
            DBDatos db = new DBDatos();
            DataTable lista = db.DatosTabla("select (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Articulo2 where codempresa=" + codempresa.ToString());

            return lista;
        }

        /// <summary>
        /// Search page from spArticulopaginadobusquedaNomb. strsql2 is passed quoted, so its quotes
        /// must be doubled as in the other search overload.
        /// </summary>
        public DataTable ObtenerTodosPaginadoNomb(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            DBDatos db = new DBDatos();
            DataTable lista = db.DatosTabla("exec spArticulopaginadobusquedaNomb '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());

            return lista;
        }

        /// <summary>
        /// Page and row of an article from spArticuloUbicacionPaginadoNomb, read by position
        /// exactly as in ObtenerPosicion.
        /// </summary>
        public void ObtenerPosicionNomb(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("exec dbo.spArticuloUbicacionPaginadoNomb " + codempresa.ToString() + ",'" + codarticulo + "'," + registrospagina.ToString());

            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());
        }
        #endregion

        #region "Funciones"
        /// <summary>
        /// True when at least one row in the company has this exact code.
        /// </summary>
        public bool ExisteReg(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo2 where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString());
            if (Int32.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when a row has exactly this name, compared with the column collation. Quotes in the
        /// name are doubled first.
        /// </summary>
        public bool ExisteReg_Xnombre(string nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo2 where nombre='" + nombre.Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            if (Int32.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// True when the article already has an ArticuloPropiedades row. AgregarPropiedades always
        /// inserts, while ModificarPropiedades only updates existing rows.
        /// </summary>
        public bool ExisteRegPropiedades(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM ArticuloPropiedades where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString());
            if (Int32.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ExisteRegHomologado(string codarticuloH, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("declare @listo int,"+ 
                "@codarticuloH  varchar(60)='"+ codarticuloH+"'," +
                "@codempresa int=" + codempresa.ToString() + "" +
                "set @listo = 0" +
                "if ((select count(*) from articuloh where(codempresa = " + codempresa.ToString() + " and codarticulo2 = '"+ codarticuloH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo3 = '" + codarticuloH + "') or" +
                "(codempresa = " + codempresa.ToString() + " and codarticulo4 = '" + codarticuloH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo5 = '" + codarticuloH + "') or" +
                "(codempresa = " + codempresa.ToString() + " and codarticulo6 = '" + codarticuloH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo7 = '" + codarticuloH + "') or" +
                "(codempresa = " + codempresa.ToString() + " and codarticulo8 = '" + codarticuloH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo9 = '" + codarticuloH + "') or" +
                "(codempresa = " + codempresa.ToString() + " and codarticulo10 = '" + codarticuloH + "') or(codempresa = " + codempresa.ToString() + " and codarticulo11 = '" + codarticuloH + "'))>= 1)" +
                "set @listo = 1" +
                "select @listo as cantreg");
            if (Int32.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Exact barcode equality only. A barcode stored inside a semicolon list, which the barcode
        /// constructor would still find, is not counted here.
        /// </summary>
        public bool ExisteReg(string NoAsignarNada, string codbarra, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Articulo2 where codigobarra='" + codbarra + "' and codempresa=" + codempresa.ToString());
            if (Int32.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts the rows returned by the table-valued function
        /// ObtenerTodoslosMovimientosArticulos for the article; any row gives true.
        /// </summary>
        public bool ExistenMovimientos(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(count(*),0) as cantreg from    dbo.ObtenerTodoslosMovimientosArticulos('" + codarticulo + "' , " + codempresa.ToString() + ")");
            if (Int32.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs spEliminaArticulo with the code and company and returns the procedure's result set.
        /// </summary>
        public DataTable ExistenMovimientosYarticulo(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable lista = db.DatosTabla("exec spEliminaArticulo '" + codarticulo + "' , " + codempresa.ToString());
            return lista;
        }

        /// <summary>
        /// Inserts the current field values as a new row. stockactual goes in as a literal 0, and
        /// fechaingreso, duc, duv, stockcero and codalmacen are not in the column list. nombre,
        /// modelo, observacion, both providers, codmarca, estado and categoria1 have quotes
        /// doubled. Doubles use comma-to-dot replacement, so 1234,5 is sent as 1234.5.
        /// </summary>
        public void Agregar()
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "insert into Articulo2(codarticulo, codauxiliar1,codauxiliar2,nombre,modelo,codgrupo,codsubgrupo,codmedida,tipoarticulo,stockactual,precio1,precio2,costo1,costo2,observacion,codempresa,codigobarra,stockmin, stockmax,codimp,nropieza,stockreposicion,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,catalogo1,catalogo2, codICE)  " +
                "values('" + pcodarticulo + "','" + pcodauxiliar1 + "','" + pcodauxiliar2 + "','" + pnombre.Replace("'", "''") + "','" + pmodelo.Replace("'", "''") + "','" + pcodgrupo + "','" + pcodsubgrupo + "','" + pcodmedida + "','" + ptipoarticulo + "',0," + pprecio1.ToString().Replace(",", ".") + "," + pprecio2.ToString().Replace(",", ".") + "," + pcosto1.ToString().Replace(",", ".") + "," + pcosto2.ToString().Replace(",", ".") + ",'" + pobservacion.Replace("'", "''") + "'," + pcodempresa.ToString() + ",'" + pcodigobarra + "'," + pstockmin.ToString().Replace(",", ".") + "," + pstockmax.ToString().Replace(",", ".") + ",'" + pcodimp.ToString() + "','" + pnropieza.ToString() + "'," + pstockreposicion.ToString().Replace(",", ".") + ",'" + pcodproveedor1.Replace("'", "''") + "','" + pcodproveedor2.Replace("'", "''") + "','" + pcodmarca.Replace("'", "''") + "','" + pestado.Replace("'", "''") + "','" + pcategoria1.Replace("'", "''") + "'," + pcostopro1.ToString().Replace(",", ".") + "," + pcostopro2.ToString().Replace(",", ".") + "," + prentabilidad1.ToString().Replace(",", ".") + "," + prentabilidad2.ToString().Replace(",", ".") + "," + ppackstandard.ToString().Replace(",", ".") + "," + pmedia.ToString().Replace(",", ".") + "," + pcatalogo1.ToString() + "," + pcatalogo2.ToString() + ",'"+pcodICE.ToString()+"')";
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Same insert without codauxiliar1/2, catalogo1/2 and codICE, but with codalmacen, which
        /// has its quotes doubled. The ActualizarTabla call sits at the end of the long query line.
        /// </summary>
        public void AgregarFM()
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "insert into Articulo2(codarticulo,nombre,modelo,codgrupo,codsubgrupo,codmedida,tipoarticulo,stockactual,precio1,precio2,costo1,costo2,observacion,codempresa,codigobarra,stockmin,stockmax,codimp,nropieza,stockreposicion,codproveedor1,codproveedor2,codmarca,estado,categoria1,costopro1,costopro2,rentabilidad1,rentabilidad2,packstandard,media,codalmacen) " +
                " values('" + pcodarticulo + "','" + pnombre.Replace("'", "''") + "','" + pmodelo.Replace("'", "''") + "','" + pcodgrupo + "','" + pcodsubgrupo + "','" + pcodmedida + "','" + ptipoarticulo + "',0," + pprecio1.ToString().Replace(",", ".") + "," + pprecio2.ToString().Replace(",", ".") + "," + pcosto1.ToString().Replace(",", ".") + "," + pcosto2.ToString().Replace(",", ".") + ",'" + pobservacion.Replace("'", "''") + "'," + pcodempresa.ToString() + ",'" + pcodigobarra + "'," + pstockmin.ToString().Replace(",", ".") + "," + pstockmax.ToString().Replace(",", ".") + ",'" + pcodimp.ToString() + "','" + pnropieza.ToString() + "'," + pstockreposicion.ToString().Replace(",", ".") + ",'" + pcodproveedor1.Replace("'", "''") + "','" + pcodproveedor2.Replace("'", "''") + "','" + pcodmarca.Replace("'", "''") + "','" + pestado.Replace("'", "''") + "','" + pcategoria1.Replace("'", "''") + "'," + pcostopro1.ToString().Replace(",", ".") + "," + pcostopro2.ToString().Replace(",", ".") + "," + prentabilidad1.ToString().Replace(",", ".") + "," + prentabilidad2.ToString().Replace(",", ".") + "," + ppackstandard.ToString().Replace(",", ".") + "," + pmedia.ToString().Replace(",", ".") + ",'" + pcodalmacen.Replace("'", "''") + "')";            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Updates the row keyed by the current pcodarticulo and pcodempresa and writes the
        /// argument as its new code. A code is changed by loading the old code and then calling
        /// Modificar(newCode). fechaingreso is sent as yyyyMMdd, which SQL Server reads the same
        /// under every language setting. codauxiliar1/2, codalmacen and catalogo1/2 are not written
        /// here.
        /// </summary>
        public void Modificar(string codarticulo)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set codarticulo='" + codarticulo + "', nombre='" + pnombre.Replace("'", "''") + "', " +
                "modelo='" + pmodelo.Replace("'", "''") + "', codgrupo='" + pcodgrupo + "', codsubgrupo='" + pcodsubgrupo + "'," +
                "codmedida='" + pcodmedida + "', tipoarticulo='" + ptipoarticulo + "', fechaingreso='" + pfechaingreso.ToString("yyyyMMdd") + "'," +
                "precio1=" + pprecio1.ToString().Replace(",", ".") + ", precio2=" + pprecio2.ToString().Replace(",", ".") + ", " +
                "costo1=" + pcosto1.ToString().Replace(",", ".") + ", costo2=" + pcosto2.ToString().Replace(",", ".") + ", observacion='" + pobservacion.Replace("'", "''") + "', " +
                "codempresa=" + pcodempresa.ToString() + "" +
                ",codigobarra='" + pcodigobarra + "' , stockmin=" + pstockmin.ToString().Replace(",", ".") + ", " +
                "stockmax=" + pstockmax.ToString().Replace(",", ".") + " , codimp='" + pcodimp.ToString() + "' " +
                ",nropieza='" + pnropieza.ToString() + "',stockreposicion=" + pstockreposicion.ToString().Replace(",", ".") + "," +
                "codproveedor1='" + pcodproveedor1.Replace("'", "''") + "',codproveedor2='" + pcodproveedor2.Replace("'", "''") + "',codmarca='" + pcodmarca.Replace("'", "''") + "'," +
                "estado='" + pestado.Replace("'", "''") + "',categoria1='" + pcategoria1.Replace("'", "''") + "',costopro1=" + pcostopro1.ToString().Replace(",", ".") + "," +
                "costopro2=" + pcostopro2.ToString().Replace(",", ".") + ",rentabilidad1=" + prentabilidad1.ToString().Replace(",", ".") + ",rentabilidad2=" + prentabilidad2.ToString().Replace(",", ".") + ",packstandard=" + ppackstandard.ToString().Replace(",", ".") + ",media=" + pmedia.ToString().Replace(",", ".") + ",codICE='"+pcodICE.ToString()+"' " +
                "where codarticulo='" + pcodarticulo + "' and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        public void ModificarHistorico(string codarticulo)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update ArticuloCostoHistorico set codarticulo='" + codarticulo + "' " +
                "where codarticulo='" + pcodarticulo + "' and codempresa=" + pcodempresa.ToString();
        }
        /// <summary>
        /// Rewrites the editable columns of the row keyed by pcodarticulo and pcodempresa and keeps
        /// the code. Compared with Modificar(string), it also writes codauxiliar1/2, codalmacen and
        /// catalogo1/2. stockactual, duc, duv and stockcero are not written.
        /// </summary>
        public void Modificar()
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set codarticulo='" + pcodarticulo + "', nombre='" + pnombre.Replace("'", "''") + "', " +
                "modelo='" + pmodelo.Replace("'", "''") + "', codgrupo='" + pcodgrupo + "', codauxiliar1='"+pcodauxiliar1+"', codauxiliar2='"+pcodauxiliar2+"', codsubgrupo='" + pcodsubgrupo + "'," +
                "codmedida='" + pcodmedida + "', tipoarticulo='" + ptipoarticulo + "', fechaingreso='" + pfechaingreso.ToString("yyyyMMdd") + "'," +
                "precio1=" + pprecio1.ToString().Replace(",", ".") + ", precio2=" + pprecio2.ToString().Replace(",", ".") + ", " +
                "costo1=" + pcosto1.ToString().Replace(",", ".") + ", costo2=" + pcosto2.ToString().Replace(",", ".") + ", observacion='" + pobservacion.Replace("'", "''") + "', " +
                "codempresa=" + pcodempresa.ToString() + "" +
                ",codigobarra='" + pcodigobarra + "' , stockmin=" + pstockmin.ToString().Replace(",", ".") + ", " +
                "stockmax=" + pstockmax.ToString().Replace(",", ".") + " , codimp='" + pcodimp.ToString() + "' " +
                ",nropieza='" + pnropieza.ToString() + "',stockreposicion=" + pstockreposicion.ToString().Replace(",", ".") + "," +
                "codproveedor1='" + pcodproveedor1.Replace("'", "''") + "',codproveedor2='" + pcodproveedor2.Replace("'", "''") + "',codmarca='" + pcodmarca.Replace("'", "''") + "'," +
                "estado='" + pestado.Replace("'", "''") + "',categoria1='" + pcategoria1.Replace("'", "''") + "',codalmacen='" + pcodalmacen.Replace("'", "''") + "'," +
                "costopro1=" + pcostopro1.ToString().Replace(",", ".") + "," +
                "costopro2=" + pcostopro2.ToString().Replace(",", ".") + ",rentabilidad1=" + prentabilidad1.ToString().Replace(",", ".") + "," +
                "rentabilidad2=" + prentabilidad2.ToString().Replace(",", ".") + ",packstandard=" + ppackstandard.ToString().Replace(",", ".") + "," +
                "media=" + pmedia.ToString().Replace(",", ".") + ",catalogo1=" + pcatalogo1.ToString() + ",catalogo2=" + pcatalogo2.ToString() + ",codICE='"+pcodICE.ToString()+ "' " +
                "where codarticulo='" + pcodarticulo + "' and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Same update as Modificar() without codauxiliar1/2, catalogo1/2 and codICE. It is the
        /// update counterpart of AgregarFM.
        /// </summary>
        public void ModificarFM()
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set codarticulo='" + pcodarticulo + "', nombre='" + pnombre.Replace("'", "''") + "', " +
                "modelo='" + pmodelo.Replace("'", "''") + "', codgrupo='" + pcodgrupo + "', codsubgrupo='" + pcodsubgrupo + "'," +
                "codmedida='" + pcodmedida + "', tipoarticulo='" + ptipoarticulo + "', fechaingreso='" + pfechaingreso.ToString("yyyyMMdd") + "'," +
                "precio1=" + pprecio1.ToString().Replace(",", ".") + ", precio2=" + pprecio2.ToString().Replace(",", ".") + ", " +
                "costo1=" + pcosto1.ToString().Replace(",", ".") + ", costo2=" + pcosto2.ToString().Replace(",", ".") + ", observacion='" + pobservacion.Replace("'", "''") + "', " +
                "codempresa=" + pcodempresa.ToString() + "" +
                ",codigobarra='" + pcodigobarra + "' , stockmin=" + pstockmin.ToString().Replace(",", ".") + ", " +
                "stockmax=" + pstockmax.ToString().Replace(",", ".") + " , codimp='" + pcodimp.ToString() + "' " +
                ",nropieza='" + pnropieza.ToString() + "',stockreposicion=" + pstockreposicion.ToString().Replace(",", ".") + "," +
                "codproveedor1='" + pcodproveedor1.Replace("'", "''") + "',codproveedor2='" + pcodproveedor2.Replace("'", "''") + "',codmarca='" + pcodmarca.Replace("'", "''") + "'," +
                "estado='" + pestado.Replace("'", "''") + "',categoria1='" + pcategoria1.Replace("'", "''") + "'," +
                "costopro1=" + pcostopro1.ToString().Replace(",", ".") + "," +
                "costopro2=" + pcostopro2.ToString().Replace(",", ".") + ",rentabilidad1=" + prentabilidad1.ToString().Replace(",", ".") + "," +
                "rentabilidad2=" + prentabilidad2.ToString().Replace(",", ".") + ",packstandard=" + ppackstandard.ToString().Replace(",", ".") + "," +
                "media=" + pmedia.ToString().Replace(",", ".") + ",codalmacen='" + pcodalmacen.Replace("'", "''") + "' " +
                "where codarticulo='" + pcodarticulo + "' and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Deletes only the Articulo2 row. The ArticuloH, ArticuloCostoHistorico and
        /// ArticuloPropiedades rows are removed by EliminarH, EliminarHistorico and
        /// EliminarPropiedades, which are separate calls.
        /// </summary>
        public void Eliminar(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "Delete Articulo2 where codarticulo='" + codarticulo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Deletes the article's ArticuloH rows for the company; quotes in the code are doubled.
        /// </summary>
        public void EliminarH(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "Delete ArticuloH where codarticulo='" + codarticulo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Deletes the article's ArticuloCostoHistorico rows, which hold the m1 to m3 values
        /// written by CreaRegistroPromedio.
        /// </summary>
        public void EliminarHistorico(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "Delete ArticuloCostoHistorico where codarticulo='" + codarticulo.Replace("'", "''") + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Delegates to the static Image2Bytes of the Articulo class.
        /// </summary>
        public static byte[] Image2Bytes(System.Drawing.Image img)
        {
            return Articulo.Image2Bytes(img);
        }

        /// <summary>
        /// Returns null for null input, and also when the bytes can't be decoded: the Bitmap
        /// constructor's exception is caught and bm stays null. GDI+ needs the stream behind a
        /// Bitmap to stay open for the bitmap's lifetime, so the MemoryStream is not wrapped in a
        /// using block.
        /// </summary>
        public static System.Drawing.Image Bytes2Image(byte[] bytes)
        {
            if (bytes == null)
                return null;
            MemoryStream ms = new MemoryStream(bytes);
            System.Drawing.Bitmap bm=null;
            try
            {
                bm = new System.Drawing.Bitmap(ms);
            }
            catch (Exception)
            {}
            return bm;
        }

        /// <summary>
        /// Returns the article name, or the string "0" when no row matches. Callers test for "0"
        /// rather than null or empty.
        /// </summary>
        public string ObtenerNombreArt(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select nombre from Articulo2 c where c.codarticulo= '" + codarticulo + "' and codempresa = " + codempresa.ToString() + " order by codarticulo");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        public string TipoGrupo(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select nombre from Articulo2 c where c.codarticulo= '" + codarticulo + "' and codempresa = " + codempresa.ToString() + " order by codarticulo");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Comodin is valor1 of the article's tipo1 33 ArticuloAuxiliar row, 0 when there is none.
        /// Precio is the article's price in the given list, 0 when there is none.
        /// </summary>
        public DataTable ObtenerImp(string codarticulo, string codlista, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("select isnull((select valor1 from ArticuloAuxiliar where codigo = Articulo2.codarticulo and codempresa = Articulo2.codempresa and tipo1=33),0) as Comodin, isnull((select precio from ArticuloListaPrecio where codempresa=.Articulo2.codempresa and codarticulo=Articulo2.codarticulo and codlista='" + codlista + "'),0) as Precio  From Articulo2 where codarticulo = '" + codarticulo + "'  and codempresa = " + codempresa.ToString() + " ");
            return find;
        }

        /// <summary>
        /// Returns the article's unit code, or "0-0" when the article doesn't exist.
        /// </summary>
        public string ObtenerMedida(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select top 1 codmedida from Articulo2 where codarticulo= '" + codarticulo + "'  and codempresa=" + codempresa.ToString() + " order by codarticulo");
            if (dr == null)
            {
                return "0-0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Runs spRotacionInv2 with year, date text, company and code, in that order. fecha is
        /// passed exactly as given, so its format must be one the procedure accepts.
        /// </summary>
        public DataTable ObtenerRotacion(int codempresa, string fecha, int año, string codarticulo)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("exec spRotacionInv2 " + año.ToString() + " ,'" + fecha + "'," + codempresa.ToString() + " ,'" + codarticulo + "'");

            return find;
        }

        /// <summary>
        /// Provider codes between proveedor1 and proveedor2 inclusive. The comparison is on
        /// strings, so '10' falls before '9'.
        /// </summary>
        public DataTable ObtenerProveedores(int codempresa, string proveedor1, string proveedor2)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("select Codproveedor from proveedor where codproveedor between '" + proveedor1 + "' and '" + proveedor2 + "' and codempresa=" + codempresa.ToString() + " ");

            return find;
        }

        /// <summary>
        /// Up to 10 prices of the article, each labelled with its list description as codigo.
        /// nombre is returned as an empty column.
        /// </summary>
        public DataTable Obtenerdetallelista(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("select top 10 (select descripcion from listaprecio where codlista=lis.codlista and listaprecio.codempresa= " + codempresa.ToString() + ") as codigo, lis.precio as precio , '' as nombre  from  ArticuloListaPrecio lis where lis.codarticulo='" + codarticulo + "' and lis.codempresa=" + codempresa.ToString());

            return find;
        }

        /// <summary>
        /// Despite its name it only reads. It returns list code, description and price for the
        /// article by joining ListaPrecio and ArticuloListaPrecio on codlista, with both tables
        /// restricted to the company.
        /// </summary>
        public DataTable ActualizaPVP(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;

            find = db.DatosTabla("select lst.codlista as codigo, lst.descripcion as nombre,lis.precio as precio from ListaPrecio lst inner join ArticuloListaPrecio lis on lst.codlista = lis.codlista where lis.codarticulo='" + codarticulo + "' and lst.codempresa=" + codempresa.ToString() + " and lis.codempresa= " + codempresa.ToString() + " ");
            return find;
        }

        public void CreaRegistroHistorico(string codarticulo, int codempresa, double costo1)
        {
            
        }

        /// <summary>
        /// Updates m1, m2 and m3 on the article's existing ArticuloCostoHistorico row; with no row
        /// nothing is written. ObtenerVentasporMes reads the same three columns back. Comma-to-dot
        /// replacement keeps 3,25 as 3.25.
        /// </summary>
        public void CreaRegistroPromedio(string codarticulo, int codempresa, double m1, double m2, double m3)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update  ArticuloCostoHistorico set m1=" + m1.ToString().Replace(",", ".") + ",m2=" + m2.ToString().Replace(",", ".") + ",m3=" + m3.ToString().Replace(",", ".") + " where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Date of the latest purchase that includes the article, as the DataRow's text for fecemis
        /// in the current culture, or "0" when there is none.
        /// </summary>
        public string ObtenerCompraU(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select top 1 com.fecemis from Compra com inner join DetalleCompra det on com.codcompra = det.codcompra where com.codempresa=" + codempresa.ToString() + " and det.codempresa=" + codempresa.ToString() + " and det.codarticulo='" + codarticulo + "'  order by com.fecemis desc ");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Date of the latest invoice that includes the article, in the same text form, or "0" when
        /// it has never been invoiced.
        /// </summary>
        public string ObtenerVentaU(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select top 1 fac.fecemis from factura fac inner join DetalleFactura det on fac.codfactura = det.codfactura where fac.codempresa=" + codempresa.ToString() + " and det.codempresa=" + codempresa.ToString() + " and det.codarticulo='" + codarticulo + "'  order by fac.fecemis desc ");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Sets precio and porcrentebilidad on one ArticuloMedida row, keyed by article, unit and
        /// company. With no such row nothing changes.
        /// </summary>
        public void ActualizaPrecio(string codarticulo, string codmedida, double precio, double rentabilidad, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;

            consulta = "update ArticuloMedida set precio=" + precio.ToString().Replace(",", ".") + ",porcrentebilidad =" + rentabilidad.ToString().Replace(",", ".") + " where codarticulo= '" + codarticulo + "' and codmedida= '" + codmedida + "' and codempresa= " + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Writes costo1 directly, without touching the other cost columns or any loaded instance.
        /// </summary>
        public void ActualizaCosto(string codarticulo, double costo, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;

            consulta = "update Articulo2 set costo1=" + costo.ToString().Replace(",", ".") + " where codarticulo= '" + codarticulo + "' and codempresa= " + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Copies the article's own unit into articulomedida as its base unit, with contenido 1,
        /// valor 1, precio from precio1, esbase 1, porcrentebilidad 0 and orden 1. Because it is
        /// INSERT ... SELECT, a missing article inserts nothing, and a second call inserts a second
        /// row unless the table prevents it.
        /// </summary>
        public void AgregaMedBase(string codarticulo, int codempresa) //tabla articulomedida
            {
                DBDatos db = new DBDatos();
                string consulta;

                consulta = "insert into articulomedida (codarticulo,codmedida,codempresa,contenido,valor,precio,esbase,porcrentebilidad,orden) " +
                    "select art.codarticulo,art.codmedida,art.codempresa,1,1,art.precio1,1,0,1 from Articulo2 art where codarticulo= '" + codarticulo + "' and codempresa= " + codempresa.ToString();
                db.ActualizarTabla(consulta);
            }

        /// <summary>
        /// Stores duc as yyyyMMdd for the article. ObtenerDUC and the duc day counts in the
        /// listings read it back.
        /// </summary>
        public void ActualizaDUC(string codarticulo, DateTime fecha, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set duc='" + fecha.ToString("yyyyMMdd") + "' where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        public void ActualizaDUV(string codarticulo, int codempresa)
        {
        }

        /// <summary>
        /// Days since duv, from DATEDIFF(day, duv, getdate()). Example: a duv three days back
        /// returns "3". A missing article or a NULL duv is treated as today and gives "0". The bare
        /// SELECT always yields a row, so the dr == null branch doesn't occur.
        /// </summary>
        public string ObtenerDUV(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select 'duv' = (DATEDIFF(day, (isnull((select duv from Articulo2 where codempresa = " + codempresa.ToString() + " and Articulo2.codarticulo = '" + codarticulo + "'), getdate())), (getdate()))) ");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Days since duc, computed the same way as ObtenerDUV, with 0 for a missing article or a
        /// NULL date.
        /// </summary>
        public string ObtenerDUC(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select 'duc' = (DATEDIFF(day, (isnull((select duc from Articulo2  where codempresa = " + codempresa.ToString() + " and Articulo2.codarticulo = '" + codarticulo + "'), getdate())), (getdate()))) ");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Days since stockcero, computed the same way as ObtenerDUV. The constructors read the
        /// same column as a date.
        /// </summary>
        public string ObtenerDSC(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select 'stockcero' = (DATEDIFF(day, (isnull((select stockcero from Articulo2  where codempresa = " + codempresa.ToString() + " and Articulo2.codarticulo = '" + codarticulo + "'), getdate())), (getdate()))) ");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Returns costo1 as text in the current culture, or "0" when the article doesn't exist.
        /// </summary>
        public string ObtenerCosto(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select costo1 from Articulo2 where codempresa = " + codempresa.ToString() + " and codarticulo = '" + codarticulo + "'");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Inserts code, price and Rent into Articulo_Soluciona_error_pvp. No company column is
        /// written, and doubles use comma-to-dot replacement.
        /// </summary>
        public void AgregarArticulo_Soluciona_error_pvp(string codarticul, double precio, double Rent)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "insert into Articulo_Soluciona_error_pvp(codarticulo,precio1,Rent) values ('" + codarticul + "'," + precio.ToString().Replace(",", ".") + "," + Rent.ToString().Replace(",", ".") + ")";
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Sets codmarca alone, without loading or rewriting the rest of the article.
        /// </summary>
        public void UpdateMarca(string codarticulo, string marca, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set codmarca='" + marca + "' where codempresa=" + codempresa.ToString() + " and codarticulo='" + codarticulo + "'";
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Runs spMovimientosdeun_Articulo for the article and company and returns its result set.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticulo(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("exec dbo.spMovimientosdeun_Articulo '" + codarticulo + "', " + codempresa.ToString() + " ");

            return find;
        }

        /// <summary>
        /// Same as ObtenerMovimientosdeunArticulo, using spMovimientosdeun_Articulo_Almacen, with
        /// the warehouse code passed between article and company.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticuloAlmacen(string codarticulo,string codalmacen, int codempresa)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("exec dbo.spMovimientosdeun_Articulo_Almacen  '" + codarticulo + "','"+codalmacen+"', " + codempresa.ToString() + " ");

            return find;
        }
        /// <summary>
        /// Runs spMovimientosdeun_Articulo_Transfe for the article and company and returns its
        /// result.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticuloTransferencias(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find=db.DatosTabla("exec dbo.spMovimientosdeun_Articulo_Transfe '" + codarticulo + "', " + codempresa.ToString() + " ");

            return find;
        }

        /// <summary>
        /// Selects every column of the table-valued function
        /// ObtenerTodoslosMovimientosArticulos_SIMPLE for the article and company.
        /// </summary>
        public DataTable ObtenerMovimientosdeunArticulo_simple(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("select * from ObtenerTodoslosMovimientosArticulos_SIMPLE ('" + codarticulo + "', " + codempresa.ToString() + ") ");

            return find;
        }

        /// <summary>
        /// Runs spEncontrarCodigoArticuloProximo with the code and company and returns whatever
        /// table it produces.
        /// </summary>
        public DataTable ObtenerCodarticuloProximo(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("exec dbo.spEncontrarCodigoArticuloProximo '" + codarticulo + "', " + codempresa.ToString() + " ");
            return find;
        }

        /// <summary>
        /// Returns a one-cell table holding valor1 of the first tipo1 63 ArticuloAuxiliar row for
        /// the article, 0 when there is none. The value passes through a decimal(18,2) variable, so
        /// it comes back with two decimal places.
        /// </summary>
        public DataTable ObtenerAuxiliar(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("declare @ddd decimal(18,2) = isnull((select top 1 valor1 from ArticuloAuxiliar where tipo1=63 and codigo='" + codarticulo + "' and codempresa=" + codempresa.ToString() + "),0)  select @ddd");

            return find;
        }

        /// <summary>
        /// Codes of all ArticuloAuxiliar rows of the given tipo1 in the company whose valor1 is 1.
        /// </summary>
        public DataTable ObtenerAuxiliarTipo1(int tipo1, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("select codigo from ArticuloAuxiliar where tipo1=" + tipo1.ToString() + " and valor1=1 and codempresa=" + codempresa.ToString());
            return find;
        }

        /// <summary>
        /// Names of the ArticuloAuxiliar rows of the given tipo1 whose codigo is the article code.
        /// </summary>
        public DataTable ObtenerAuxiliar(string codarticulo, int tipo1, int codempresa)
        {
            DBDatos db = new DBDatos();

            DataTable find;
            find = db.DatosTabla("select nombre from ArticuloAuxiliar  Where tipo1=" + tipo1.ToString() + " and codigo='" + codarticulo + "' and codempresa=" + codempresa.ToString());

            return find;
        }

        /// <summary>
        /// Runs spCrearArticuloH with both codes and the company. RegistroTabla is used only to
        /// execute it, and any returned row is discarded.
        /// </summary>
        public void CrearArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spCrearArticuloH '" + codarticulo + "', '" + codarticuloH + "', " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Runs spCrearArticuloH_Revertir with the same arguments as CrearArticuloH; any returned
        /// row is discarded.
        /// </summary>
        public void RevertirArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spCrearArticuloH_Revertir '" + codarticulo + "', '" + codarticuloH + "', " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Reads back the m1, m2 and m3 columns that CreaRegistroPromedio writes to
        /// ArticuloCostoHistorico.
        /// </summary>
        public DataTable ObtenerVentasporMes(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("select m1,m2,m3 from ArticuloCostoHistorico where codarticulo= '" + codarticulo + "' and  codempresa = " + codempresa.ToString() + "");
            return find;
        }

        /// <summary>
        /// Runs SpArticulo_ActualizaStockCero for a document number, company and tipo text. Only
        /// the procedure's side effects matter; the returned row is ignored.
        /// </summary>
        public void StockCero(int codfactura, int codempresa, string tipo)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "exec dbo.SpArticulo_ActualizaStockCero " + codfactura.ToString() + "," + codempresa.ToString() + ",'" + tipo + "'";
            db.RegistroTabla(consulta);
        }

        /// <summary>
        /// Stock per article in one warehouse, followed by a Total row with an empty code that sums
        /// the same rows. SqlQuery is appended to both halves, so it must be empty or start with
        /// AND, and it may refer to the alias al. The column aliased Articulo2 holds the article
        /// code.
        /// </summary>
        public DataTable ObtenerStockUnAlmacenConsulta(string codalmacen, int codempresa, string SqlQuery)
        {
            DBDatos db = new DBDatos();
            DataTable tabla;
            tabla = db.DatosTabla("select al.codarticulo as Articulo2,'Nombre'=(select nombre from Articulo2 a where a.codarticulo=al.codarticulo and a.codempresa=" + codempresa.ToString() + "),al.stockactual as Stock from STAlma al where al.codempresa=" + codempresa.ToString() + " and al.codalmacen='" + codalmacen + "' " + SqlQuery + " union all select '' as Articulo2,'Total' as 'Nombre', isnull(sum(al.stockactual),0) as Stock from stalma al where al.codempresa=" + codempresa.ToString() + " and al.codalmacen='" + codalmacen + "' " + SqlQuery);
            return tabla;
        }

        /// <summary>
        /// Raw property codes and values of the article from ArticuloPropiedades, with no lookups.
        /// </summary>
        public DataTable ObtenerPropiedades(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("SELECT paisOrigen,motor,color,tamaño,cilindraje,añoFabricacion FROM ArticuloPropiedades where codempresa=" + codempresa.ToString() + " and codarticulo='" + codarticulo + "' ");
            return find;
        }

        /// <summary>
        /// Replaces the motor, color and tamaño codes with the names of ArticuloAuxiliar rows of
        /// tipo1 3, 1 and 4, '' when unknown. añoFabricacion and año2 are returned unchanged.
        /// </summary>
        public DataTable ObtenerPropiedades2(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla(" SELECT isnull((select top 1 nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and Codigo=motor and tipo1=3),'') as motor, isnull((select top 1 nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and Codigo=color  and tipo1=1),'') as color, isnull((select top 1 nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and Codigo=tamaño and tipo1=4),'') as tamaño, añoFabricacion,año2 FROM ArticuloPropiedades where codempresa=" + codempresa.ToString() + " and codarticulo='" + codarticulo + "' ");
            return find;
        }

        /// <summary>
        /// Removes every ArticuloPropiedades row of the article in the company.
        /// </summary>
        public void EliminarPropiedades(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "Delete ArticuloPropiedades where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Always inserts a new properties row. ExisteRegPropiedades tells whether one already
        /// exists; after a second insert, ModificarPropiedades would update both rows.
        /// </summary>
        public void AgregarPropiedades(string codarticulo, string pais, string motor, string color, string tamaño, string cilindraje, string año, string año2, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "insert into ArticuloPropiedades(codarticulo,paisOrigen,motor,color,tamaño,cilindraje,añoFabricacion,año2,codempresa) " +
                "values('" + codarticulo + "','" + pais + "','" + motor + "','" + color + "','" + tamaño + "','" + cilindraje + "','" + año + "','" + año2 + "'," + codempresa.ToString() + ")";
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Updates every ArticuloPropiedades row of the article; with no row it changes nothing.
        /// </summary>
        public void ModificarPropiedades(string codarticulo, string pais, string motor, string color, string tamaño, string cilindraje, string año, string año2, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update ArticuloPropiedades set paisOrigen='" + pais + "',motor='" + motor + "',color='" + color + "',tamaño='" + tamaño + "',cilindraje='" + cilindraje + "',añoFabricacion='" + año + "',año2='" + año2 + "' where codempresa= " + codempresa.ToString() + " and codarticulo = '" + codarticulo + "'";
            db.ActualizarTabla(consulta);
        }

        public void ActualizarStock(int codempresa)
        {
            //actualiza el stock de todos los productos
            DBDatos db = new DBDatos();
            // The procedure is run through RegistroTabla only for its effect; the returned row is
            // ignored.
            db.RegistroTabla("exec dbo.spCalcularExistenciaActual " + codempresa.ToString() + " ");           
        }

        /// <summary>
        /// Recalculates stock for one article through spCalcularExistenciaActualAlmacenArticulo,
        /// instead of the whole company as the overload above does.
        /// </summary>
        public void ActualizarStock(int codempresa, string codarticulo)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spCalcularExistenciaActualAlmacenArticulo " + codempresa.ToString()+ ", '"+ codarticulo+"'");
        }

        /// <summary>
        /// Distinct non-empty nropieza values of the company, grouped, under the column Ubicacion.
        /// NULL values are dropped by the &lt;&gt; comparison.
        /// </summary>
        public DataTable ObtenerUbicacion(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("select nropieza  as Ubicacion from Articulo2 where codempresa=" + codempresa.ToString() + " and nropieza<>'' group by nropieza ");
            return find;
        }

        /// <summary>
        /// Sets nropieza alone for one article. ObtenerUbicacion then lists it among the distinct
        /// values.
        /// </summary>
        public void ModificarNroPieza(string nroPieza, string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set nropieza='" + nroPieza + "' where codarticulo='" + codarticulo + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Updates a fixed subset of columns straight from its arguments, so it needs no loaded
        /// instance. stockmin and stockmax use comma-to-dot replacement.
        /// </summary>
        public void ActualizaDatosArt(string codarticulo, string nombre, string codigobarra, string codgrupo, string codimp,string codmedida, string codmarca, string estado,string tipoarticulo, double stockmin, double stockmax, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "update Articulo2 set nombre='"+nombre.Replace("'", "''")+ "',codigobarra='" + codigobarra + "', codgrupo='" + codgrupo + "',codimp='" + codimp + "',codmedida='" + codmedida + "',codmarca='" + codmarca + "',  estado='" + estado + "',tipoarticulo='"+tipoarticulo+"',stockmin=" + stockmin.ToString().Replace(",", ".") + ",stockmax=" + stockmax.ToString().Replace(",", ".") + "  where codempresa= " + codempresa.ToString() + " and codarticulo = '" + codarticulo + "'";
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Maintains the article's tipo1 33 ArticuloAuxiliar row, the one ObtenerTodosPos and
        /// ObtenerImp read. If none exists, it inserts one with the given valor1 and valor2.
        /// Otherwise it deletes all such rows and reinserts one only when valor1 is 1. So valor1 0
        /// removes an existing row, while on an article with no row it still creates one holding 0.
        /// The row always gets tipo1 33 and empty nombre and tipo2.
        /// </summary>
        public void ActualizaDatosAuxiliar(string codigo,string nombre,int tipo1,string tipo2,double valor1,double valor2, int codempresa)
        {
            DBDatos db = new DBDatos();
            string consulta;
            consulta = "if (select count(*) from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " and codigo='" + codigo + "' and tipo1=33)=0 " +
                " INSERT INTO [dbo].[ArticuloAuxiliar] " +
                "           ([Codigo] " +
                " ,[nombre] " +
                " ,[tipo1] " +
                " ,[tipo2] " +
                " ,[valor1] " +
                "    ,[valor2] " +
                "    ,codempresa)" +
                "     VALUES " +
                "            ('" + codigo + "' " +
                "  ,'' " +
                "  ,33 " +
                "  ,''  " +
                "  ," + valor1.ToString() + " " +
                "  ," + valor2.ToString() + " "+
                "  ," + codempresa.ToString() + ")"+
                " ELSE" +
                " BEGIN" +
                " delete ArticuloAuxiliar " +
                " where codempresa=" + codempresa.ToString() + " and codigo='" + codigo + "' and tipo1=33" +
                " if " + valor1.ToString() + "=1"+
                " INSERT INTO [dbo].[ArticuloAuxiliar] " +
                "           ([Codigo] " +
                " ,[nombre] " +
                " ,[tipo1] " +
                " ,[tipo2] " +
                " ,[valor1] " +
                "    ,[valor2] " +
                "    ,[codempresa]) " +
                "     VALUES " +
                "            ('" + codigo + "' " +
                "  ,'' " +
                "  ,33 " +
                "  ,''  " +
                "  ," + valor1.ToString() + " " +
                "  ," + valor2.ToString() + " " +
                "  ," + codempresa.ToString() + ")"+
                " END";
            db.ActualizarTabla(consulta);
        }

        /// <summary>
        /// Sums cantidad from the v_ventas view per tipo, year and month for the article, and
        /// labels the month with dbo.FMes. Ordering by the grouped mes column keeps months in
        /// numeric order rather than the order of their labels.
        /// </summary>
        public DataTable ArticuloHistorial(string codarticulo, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla("select Tipo,ve.codarticulo,ve.Articulo2 ,año,[dbo].[FMes](mes) as Mes,sum(ve.cantidad) as cantidad " +
                " from  [dbo].[v_ventas] ve where ve.codempresa=" + codempresa.ToString() + "  and codarticulo='" + codarticulo + "' " +
                " group by tipo, ve.codarticulo,ve.codempresa,ve.Articulo2,año,mes " +
                " order by tipo,año,mes");
            return find;
        }

        /// <summary>
        /// Runs RptCodigoBarra with the code, company, the fixed arguments 1 and '', and the unit,
        /// and returns its table.
        /// </summary>
        public DataTable CodigoBarra(string codarticulo, int codempresa, string codmedida)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla(" exec RptCodigoBarra '" + codarticulo + "'," + codempresa.ToString() + ",1,'','" + codmedida + "'");
            return find;
        }
        
        /// <summary>
        /// Codigo and Nombre of every tipo1 63 ArticuloAuxiliar row in the company. ObtenerAuxiliar
        /// reads valor1 from rows of the same tipo1.
        /// </summary>
        public DataTable ObtenerUrl_Imagenes(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla(" Select Codigo,Nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " AND tipo1 = 63 ");
            return find;
        }

        /// <summary>
        /// Names of the ArticuloAuxiliar rows with the given codigo and tipo1. tipo1 arrives as
        /// text and is compared inside quotes.
        /// </summary>
        public DataTable ObtenerImagenesLocales(string codigo,string  tipo1, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable find;
            find = db.DatosTabla(" Select Nombre from ArticuloAuxiliar where codempresa=" + codempresa.ToString() + " AND tipo1 = '" + tipo1 + "' and codigo='"+codigo+"' ");
            return find;
        }

        /// <summary>
        /// Runs spCrearUrlArticulo with code, company, url, the principal flag and tipo1,
        /// discarding any returned row.
        /// </summary>
        public void RegistrarImagen(string codarticulo, int codempresa, string url, int principal, string tipo1)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spCrearUrlArticulo '" + codarticulo + "'," + codempresa.ToString() + ",'" + url + "'," + principal.ToString() + ",'" + tipo1 + "'");
        }
        #endregion
    }
}
