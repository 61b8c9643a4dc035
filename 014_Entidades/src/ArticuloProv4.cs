/*
 * Maps one row of the ArticuloProv4 table, scoped by company code, onto an object and writes it
 * back with SQL text sent through DBDatos. The keyed constructor loads a row by ClaveAac and
 * company, and the parameterless one yields blank values. Callers then set properties and call
 * Guardar, which looks for the Comprobante and company pair and routes to Modificar or Agregar.
 * The private SqlTexto, SqlNumero and SqlFechaHora helpers format the text, double and date values
 * spliced into those statements, while int fields are appended as they are. The listing methods
 * return DataTables without the xml column, ordered by fechainc descending.
 */
using System;
using DBAccess;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Entidades
{
    public class ArticuloProv4
    {
        /// <summary>
        /// String fields start as empty strings and dates as the sentinel date rather than null, so
        /// the SQL builders meet no nulls unless a caller assigns one; SqlTexto turns a null string
        /// into an empty one in that case.
        /// </summary>
        private string pComprobante, pDocumento, pRuc, pEmisor, pFechaEmi, pFechaAut, pClaveAac;
        private int pcodempresa;
        private string pReceptor;
        private double pTotal;
        private string pFactura;
        private string pxml;
        private double pIVA, pIVA5;
        private double pbase0, pbase15, pbase5, pbase14, pbase8, pbase13;
        private double pICE, pbaseICE;
        private int pbloquear;
        private string pcuenta1, pcuenta2, pcuenta3, pcentros;
        private int poculto;
        private DateTime pfechainc, pfechaEmision;

        public string Comprobante { get { return pComprobante; } set { pComprobante = value; } }
        public string Documento { get { return pDocumento; } set { pDocumento = value; } }
        public string Ruc { get { return pRuc; } set { pRuc = value; } }
        public string Emisor { get { return pEmisor; } set { pEmisor = value; } }
        public string FechaEmi { get { return pFechaEmi; } set { pFechaEmi = value; } }
        public string FechaAut { get { return pFechaAut; } set { pFechaAut = value; } }
        public string ClaveAac { get { return pClaveAac; } set { pClaveAac = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string Receptor { get { return pReceptor; } set { pReceptor = value; } }
        public double Total { get { return pTotal; } set { pTotal = value; } }
        public string Factura { get { return pFactura; } set { pFactura = value; } }
        public string xml { get { return pxml; } set { pxml = value; } }
        public double IVA { get { return pIVA; } set { pIVA = value; } }
        public double IVA5 { get { return pIVA5; } set { pIVA5 = value; } }
        public double base0 { get { return pbase0; } set { pbase0 = value; } }
        public double base15 { get { return pbase15; } set { pbase15 = value; } }
        public double base5 { get { return pbase5; } set { pbase5 = value; } }
        public double base14 { get { return pbase14; } set { pbase14 = value; } }
        public double base8 { get { return pbase8; } set { pbase8 = value; } }
        public double base13 { get { return pbase13; } set { pbase13 = value; } }
        public double ICE { get { return pICE; } set { pICE = value; } }
        public double baseICE { get { return pbaseICE; } set { pbaseICE = value; } }
        public int bloquear { get { return pbloquear; } set { pbloquear = value; } }
        public string cuenta1 { get { return pcuenta1; } set { pcuenta1 = value; } }
        public string cuenta2 { get { return pcuenta2; } set { pcuenta2 = value; } }
        public string cuenta3 { get { return pcuenta3; } set { pcuenta3 = value; } }
        public string centros { get { return pcentros; } set { pcentros = value; } }
        public int oculto { get { return poculto; } set { poculto = value; } }
        public DateTime fechainc { get { return pfechainc; } set { pfechainc = value; } }
        public DateTime fechaEmision { get { return pfechaEmision; } set { pfechaEmision = value; } }

        /// <summary>
        /// Blank instance: empty strings, zero numbers and the sentinel date for both DateTime
        /// fields, which SqlFechaHora writes out as SQL NULL when the object is saved.
        /// </summary>
        public ArticuloProv4()
        {
            pComprobante = ""; pDocumento = ""; pRuc = ""; pEmisor = "";
            pFechaEmi = ""; pFechaAut = ""; pClaveAac = "";
            pcodempresa = 0; pReceptor = ""; pTotal = 0; pFactura = "";
            pxml = ""; pIVA = 0; pIVA5 = 0;
            pbase0 = 0; pbase15 = 0; pbase5 = 0; pbase14 = 0; pbase8 = 0; pbase13 = 0;
            pICE = 0; pbaseICE = 0; pbloquear = 0;
            pcuenta1 = ""; pcuenta2 = ""; pcuenta3 = ""; pcentros = ""; poculto = 0;
            pfechainc = Convert.ToDateTime("1901-01-01");
            pfechaEmision = Convert.ToDateTime("1901-01-01");
        }

        /// <summary>
        /// Loads the row whose ClaveAac and codempresa both match. If none matches, every field
        /// gets the same blanks as the parameterless constructor, including codempresa 0, so the
        /// arguments passed in are not kept on the instance.
        /// </summary>
        public ArticuloProv4(string claveAac, int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            // xml is converted to VARCHAR(MAX) in the query so the column arrives as text that
            // ToString can copy into pxml. The key goes through SqlTexto, so ab'c becomes ab''c
            // inside the literal.
            DataRow dsRegistro = dbCls.RegistroTabla(
                "SELECT Comprobante,Documento,Ruc,Emisor,FechaEmi,FechaAut,ClaveAac,codempresa,Receptor,Total,Factura," +
                "CONVERT(VARCHAR(MAX),xml) AS xml,IVA,IVA5,base0,base15,base5,base14,base8,base13,ICE,baseICE,bloquear," +
                "cuenta1,cuenta2,cuenta3,centros,oculto,fechainc,fechaEmision " +
                "FROM ArticuloProv4 WHERE ClaveAac='" + SqlTexto(claveAac) + "' AND codempresa=" + codempresa);
            // A null row is read as no match, and only then are the blanks used.
            if (dsRegistro != null)
            {
                pComprobante = dsRegistro["Comprobante"].ToString();
                pDocumento = dsRegistro["Documento"].ToString();
                pRuc = dsRegistro["Ruc"].ToString();
                pEmisor = dsRegistro["Emisor"].ToString();
                pFechaEmi = dsRegistro["FechaEmi"].ToString();
                pFechaAut = dsRegistro["FechaAut"].ToString();
                pClaveAac = dsRegistro["ClaveAac"].ToString();
                pcodempresa = Convert.ToInt32(dsRegistro["codempresa"]);
                pReceptor = dsRegistro["Receptor"].ToString();
                pTotal = Convert.ToDouble(dsRegistro["Total"]);
                pFactura = dsRegistro["Factura"].ToString();
                pxml = dsRegistro["xml"].ToString();
                pIVA = Convert.ToDouble(dsRegistro["IVA"]);
                pIVA5 = Convert.ToDouble(dsRegistro["IVA5"]);
                pbase0 = Convert.ToDouble(dsRegistro["base0"]);
                pbase15 = Convert.ToDouble(dsRegistro["base15"]);
                pbase5 = Convert.ToDouble(dsRegistro["base5"]);
                pbase14 = Convert.ToDouble(dsRegistro["base14"]);
                pbase8 = Convert.ToDouble(dsRegistro["base8"]);
                pbase13 = Convert.ToDouble(dsRegistro["base13"]);
                pICE = Convert.ToDouble(dsRegistro["ICE"]);
                pbaseICE = Convert.ToDouble(dsRegistro["baseICE"]);
                pbloquear = Convert.ToInt32(dsRegistro["bloquear"]);
                pcuenta1 = dsRegistro["cuenta1"].ToString();
                pcuenta2 = dsRegistro["cuenta2"].ToString();
                pcuenta3 = dsRegistro["cuenta3"].ToString();
                pcentros = dsRegistro["centros"].ToString();
                poculto = Convert.ToInt32(dsRegistro["oculto"]);
                // DBNull.ToString() is an empty string, so a NULL date column loads as the
                // sentinel. This mirrors SqlFechaHora, which writes the sentinel back as NULL, so
                // a load followed by a save keeps NULL dates NULL.
                pfechainc = (dsRegistro["fechainc"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(dsRegistro["fechainc"]));
                pfechaEmision = (dsRegistro["fechaEmision"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(dsRegistro["fechaEmision"]));
            }
            else
            {
                pComprobante = ""; pDocumento = ""; pRuc = ""; pEmisor = "";
                pFechaEmi = ""; pFechaAut = ""; pClaveAac = "";
                pcodempresa = 0; pReceptor = ""; pTotal = 0; pFactura = "";
                pxml = ""; pIVA = 0; pIVA5 = 0;
                pbase0 = 0; pbase15 = 0; pbase5 = 0; pbase14 = 0; pbase8 = 0; pbase13 = 0;
                pICE = 0; pbaseICE = 0; pbloquear = 0;
                pcuenta1 = ""; pcuenta2 = ""; pcuenta3 = ""; pcentros = ""; poculto = 0;
                pfechainc = Convert.ToDateTime("1901-01-01");
                pfechaEmision = Convert.ToDateTime("1901-01-01");
            }
        }

        /// <summary>
        /// Doubles each single quote so the text stays inside its literal, as in ab'c to ab''c. A
        /// null value becomes an empty string, so a null property is stored as '' rather than NULL.
        /// </summary>
        private string SqlTexto(string valor) { return (valor ?? "").Replace("'", "''"); }

        /// <summary>
        /// Invariant culture keeps the decimal separator a period. For example, 1234.5 is emitted
        /// as 1234.5 even where the current culture would print 1234,5, which would split into two
        /// values inside a VALUES or SET list.
        /// </summary>
        private string SqlNumero(double valor)
        {
            return valor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Any date at or before the sentinel, including the DateTime default value, is written as
        /// the unquoted NULL keyword. Later dates use the unseparated yyyyMMdd HH:mm:ss form, which
        /// SQL Server reads the same way under any language or DATEFORMAT setting. Fractions of a
        /// second are dropped.
        /// </summary>
        private string SqlFechaHora(DateTime fecha)
        {
            if (fecha <= Convert.ToDateTime("1901-01-01"))
                return "NULL";
            return "'" + fecha.ToString("yyyyMMdd HH:mm:ss") + "'";
        }

        #region "procedimientos"
        /// <summary>
        /// COUNT(*) without GROUP BY returns a single row even for a company with no records, so
        /// the cantreg indexer gets 0 rather than a missing row.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            return Convert.ToInt32(dbCls.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM ArticuloProv4 WHERE codempresa=" + codempresa)["cantreg"]);
        }

        /// <summary>
        /// Existence is decided by Comprobante within the company, the same key that Modificar uses
        /// in its WHERE. It is not ClaveAac, which is the key the loading constructor uses.
        /// </summary>
        public bool ExisteReg(string comprobante, int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            return Convert.ToInt32(dbCls.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM ArticuloProv4 WHERE Comprobante='" + SqlTexto(comprobante) + "' AND codempresa=" + codempresa)["cantreg"]) > 0;
        }

        /// <summary>
        /// Returns every column except xml for one company. SQL Server puts NULL fechainc values
        /// last in descending order.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            return dbCls.DatosTabla(
                "SELECT Comprobante,Documento,Ruc,Emisor,FechaEmi,FechaAut,ClaveAac,codempresa,Receptor,Total,Factura," +
                "IVA,IVA5,base0,base15,base5,base14,base8,base13,ICE,baseICE,bloquear,cuenta1,cuenta2,cuenta3,centros,oculto,fechainc,fechaEmision " +
                "FROM ArticuloProv4 WHERE codempresa=" + codempresa + " ORDER BY fechainc DESC");
        }

        /// <summary>
        /// Same columns and order as ObtenerTodos, narrowed to an exact Ruc match; a null ruc
        /// becomes '' and matches only rows whose Ruc is empty.
        /// </summary>
        public DataTable BuscarPorRuc(int codempresa, string ruc)
        {
            DBDatos dbCls = new DBDatos();
            return dbCls.DatosTabla(
                "SELECT Comprobante,Documento,Ruc,Emisor,FechaEmi,FechaAut,ClaveAac,codempresa,Receptor,Total,Factura," +
                "IVA,IVA5,base0,base15,base5,base14,base8,base13,ICE,baseICE,bloquear,cuenta1,cuenta2,cuenta3,centros,oculto,fechainc,fechaEmision " +
                "FROM ArticuloProv4 WHERE codempresa=" + codempresa + " AND Ruc='" + SqlTexto(ruc) + "' ORDER BY fechainc DESC");
        }

        /// <summary>
        /// Exact match on Factura rather than a partial search, with the same columns and order as
        /// ObtenerTodos.
        /// </summary>
        public DataTable BuscarPorFactura(int codempresa, string factura)
        {
            DBDatos dbCls = new DBDatos();
            return dbCls.DatosTabla(
                "SELECT Comprobante,Documento,Ruc,Emisor,FechaEmi,FechaAut,ClaveAac,codempresa,Receptor,Total,Factura," +
                "IVA,IVA5,base0,base15,base5,base14,base8,base13,ICE,baseICE,bloquear,cuenta1,cuenta2,cuenta3,centros,oculto,fechainc,fechaEmision " +
                "FROM ArticuloProv4 WHERE codempresa=" + codempresa + " AND Factura='" + SqlTexto(factura) + "' ORDER BY fechainc DESC");
        }

        /// <summary>
        /// Inserts all fields as one row with no existence check. Guardar is the path that decides
        /// between inserting and updating.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbCls = new DBDatos();
            string sqlStr =
                "INSERT INTO ArticuloProv4 (Comprobante,Documento,Ruc,Emisor,FechaEmi,FechaAut,ClaveAac,codempresa,Receptor,Total,Factura,xml," +
                "IVA,IVA5,base0,base15,base5,base14,base8,base13,ICE,baseICE,bloquear,cuenta1,cuenta2,cuenta3,centros,oculto,fechainc,fechaEmision) " +
                "VALUES ('" + SqlTexto(pComprobante) + "','" + SqlTexto(pDocumento) + "','" + SqlTexto(pRuc) + "','" + SqlTexto(pEmisor) + "'," +
                "'" + SqlTexto(pFechaEmi) + "','" + SqlTexto(pFechaAut) + "','" + SqlTexto(pClaveAac) + "'," + pcodempresa + ",'" + SqlTexto(pReceptor) + "'," +
                SqlNumero(pTotal) + ",'" + SqlTexto(pFactura) + "',CAST('" + SqlTexto(pxml) + "' AS XML)," +
                SqlNumero(pIVA) + "," + SqlNumero(pIVA5) + "," + SqlNumero(pbase0) + "," + SqlNumero(pbase15) + "," + SqlNumero(pbase5) + "," + SqlNumero(pbase14) + "," + SqlNumero(pbase8) + "," + SqlNumero(pbase13) + "," + SqlNumero(pICE) + ",";
            sqlStr += SqlNumero(pbaseICE) + "," + pbloquear + ",";
            sqlStr += "'" + SqlTexto(pcuenta1) + "','" + SqlTexto(pcuenta2) + "','" + SqlTexto(pcuenta3) + "','" + SqlTexto(pcentros) + "'," + poculto + ",";
            // The two dates close the VALUES list, and either one becomes NULL through
            // SqlFechaHora when it holds the sentinel.
            sqlStr += SqlFechaHora(pfechainc) + "," + SqlFechaHora(pfechaEmision) + ")";
            dbCls.ActualizarTabla(sqlStr);
        }

        /// <summary>
        /// Overwrites every column except Comprobante and codempresa, which pick the row in the
        /// WHERE. If no row matches, nothing changes. ClaveAac is rewritten too, so editing it
        /// changes the key that the loading constructor finds the row by.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbCls = new DBDatos();
            string sqlStr =
                "UPDATE ArticuloProv4 SET Documento='" + SqlTexto(pDocumento) + "',Ruc='" + SqlTexto(pRuc) + "',Emisor='" + SqlTexto(pEmisor) + "'," +
                "FechaEmi='" + SqlTexto(pFechaEmi) + "',FechaAut='" + SqlTexto(pFechaAut) + "',ClaveAac='" + SqlTexto(pClaveAac) + "'," +
                "Receptor='" + SqlTexto(pReceptor) + "',Total=" + SqlNumero(pTotal) + ",Factura='" + SqlTexto(pFactura) + "',xml=CAST('" + SqlTexto(pxml) + "' AS XML)," +
                "IVA=" + SqlNumero(pIVA) + ",IVA5=" + SqlNumero(pIVA5) + ",base0=" + SqlNumero(pbase0) + ",base15=" + SqlNumero(pbase15) + ",base5=" + SqlNumero(pbase5) + ",base14=" + SqlNumero(pbase14) + ",base8=" + SqlNumero(pbase8) + ",base13=" + SqlNumero(pbase13) + "," +
                "ICE=" + SqlNumero(pICE) + ",baseICE=" + SqlNumero(pbaseICE) + ",bloquear=" + pbloquear + "," +
                "cuenta1='" + SqlTexto(pcuenta1) + "',cuenta2='" + SqlTexto(pcuenta2) + "',cuenta3='" + SqlTexto(pcuenta3) + "',centros='" + SqlTexto(pcentros) + "'," +
                "oculto=" + poculto + ",fechainc=" + SqlFechaHora(pfechainc) + ",fechaEmision=" + SqlFechaHora(pfechaEmision) + " WHERE Comprobante='" + SqlTexto(pComprobante) + "' AND codempresa=" + pcodempresa;
            dbCls.ActualizarTabla(sqlStr);
        }

        /// <summary>
        /// Insert-or-update keyed on Comprobante and company, done in two round trips: the COUNT in
        /// ExisteReg, then the write. For example, a Comprobante already stored for company 3 goes
        /// to Modificar, and an unseen one goes to Agregar.
        /// </summary>
        public void Guardar()
        {
            if (ExisteReg(pComprobante, pcodempresa))
                Modificar();
            else
                Agregar();
        }

        /// <summary>
        /// Deletes by the arguments, not by this instance's fields, so it works the same on a blank
        /// instance.
        /// </summary>
        public void Eliminar(string comprobante, int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            string sqlStr = "DELETE ArticuloProv4 WHERE Comprobante='" + SqlTexto(comprobante) + "' AND codempresa=" + codempresa;
            dbCls.ActualizarTabla(sqlStr);
        }
        #endregion
    }
}
