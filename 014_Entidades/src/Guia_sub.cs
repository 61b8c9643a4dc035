/*
 * Reads and writes rows of the Guia_sub table through the DBDatos helper, always scoped by company
 * code. The constructors clear every field with Reset and then, when a row matches, copy its
 * columns in with Map. Agregar and Modificar rebuild SQL text from the current field values, while
 * the lookup and listing methods take their keys as arguments and return a DataRow count or a
 * DataTable. Text goes through S and decimals through D before being spliced into SQL.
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
    /// One Guia_sub row; the fields mirror its twelve columns, and codigo plus codempresa identify
    /// it for update and delete.
    /// </summary>
    public class Guia_sub
    {
        private int pcodigo;
        private string pcodaerolinea;
        private string pcodguiaM;
        private int pcodempresa;
        private decimal plbtotal;
        private decimal plbpendientes;
        private DateTime pemision;
        private DateTime pfinal;
        private string pinvoice;
        private DateTime pfechainvoice;
        private string pestado;
        private decimal ptotalVenta;

        public int codigo { get => pcodigo; set => pcodigo = value; }
        public string codaerolinea { get => pcodaerolinea; set => pcodaerolinea = value; }
        public string codguiaM { get => pcodguiaM; set => pcodguiaM = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public decimal lbtotal { get => plbtotal; set => plbtotal = value; }
        public decimal lbpendientes { get => plbpendientes; set => plbpendientes = value; }
        public DateTime emision { get => pemision; set => pemision = value; }
        public DateTime final { get => pfinal; set => pfinal = value; }
        public string invoice { get => pinvoice; set => pinvoice = value; }
        public DateTime fechainvoice { get => pfechainvoice; set => pfechainvoice = value; }
        public string estado { get => pestado; set => pestado = value; }
        public decimal totalVenta { get => ptotalVenta; set => ptotalVenta = value; }

        public Guia_sub()
        {
            Reset();
        }

        /// <summary>
        /// Loads the row whose airline code and master guide number, joined by a hyphen, equal guia
        /// within the given company.
        /// </summary>
        public Guia_sub(string guia , int codEmpresa)
        {
            Reset();
            var bd = new DBDatos();
            // The match is on the joined text, so with codaerolinea "123" and codguiaM "4567" the
            // guia argument must be "123-4567".
            DataRow dr = bd.RegistroTabla(
                "SELECT codigo,codaerolinea,codguiaM,codempresa,lbtotal,lbpendientes,emision,final,invoice,fechainvoice,estado,totalVenta " +
                "FROM Guia_sub WHERE codaerolinea+'-'+codguiaM='" + S(guia) + "' AND codempresa=" + codEmpresa);
            // If no row matches, Map returns at once and the object keeps the Reset values, codigo
            // 0 included.
            Map(dr);
        }

        /// <summary>
        /// Same load as the string constructor, but keyed on codigo.
        /// </summary>
        public Guia_sub(int _codigo, int codEmpresa)
        {
            Reset();
            var bd = new DBDatos();
            DataRow dr = bd.RegistroTabla(
                "SELECT codigo,codaerolinea,codguiaM,codempresa,lbtotal,lbpendientes,emision,final,invoice,fechainvoice,estado,totalVenta " +
                "FROM Guia_sub WHERE codigo=" + _codigo + " AND codempresa=" + codEmpresa);
            Map(dr);
        }

        /// <summary>
        /// Puts every field back to its empty value; 1901-01-01 is the date used for "no date", the
        /// same value Map gives to NULL dates.
        /// </summary>
        private void Reset()
        {
            pcodigo = 0;
            pcodaerolinea = "";
            pcodguiaM = "";
            pcodempresa = 0;
            plbtotal = 0m;
            plbpendientes = 0m;
            pemision = new DateTime(1901, 1, 1);
            pfinal = new DateTime(1901, 1, 1);
            pinvoice = "";
            pfechainvoice = new DateTime(1901, 1, 1);
            pestado = "";
            ptotalVenta = 0m;
        }

        /// <summary>
        /// Copies one row into the fields; a null row leaves them untouched. Only the three date
        /// columns are checked for DBNull; the other columns go straight to Convert or ToString.
        /// </summary>
        private void Map(DataRow dr)
        {
            if (dr == null) return;
            pcodigo = Convert.ToInt32(dr["codigo"]);
            pcodaerolinea = dr["codaerolinea"].ToString();
            pcodguiaM = dr["codguiaM"].ToString();
            pcodempresa = Convert.ToInt32(dr["codempresa"]);
            plbtotal = Convert.ToDecimal(dr["lbtotal"]);
            plbpendientes = Convert.ToDecimal(dr["lbpendientes"]);
            pemision = (dr["emision"] == DBNull.Value) ? new DateTime(1901, 1, 1) : Convert.ToDateTime(dr["emision"]);
            pfinal = (dr["final"] == DBNull.Value) ? new DateTime(1901, 1, 1) : Convert.ToDateTime(dr["final"]);
            pinvoice = dr["invoice"].ToString();
            pfechainvoice = (dr["fechainvoice"] == DBNull.Value) ? new DateTime(1901, 1, 1) : Convert.ToDateTime(dr["fechainvoice"]);
            pestado = dr["estado"].ToString();
            ptotalVenta = Convert.ToDecimal(dr["totalVenta"]);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal; null becomes
        /// an empty string.
        /// </summary>
        private string S(string v) => (v ?? "").Replace("'", "''");
        /// <summary>
        /// Formats with the invariant culture so the decimal separator is always a period, e.g.
        /// 12.5 stays "12.5" even where the current culture would write "12,5".
        /// </summary>
        private string D(decimal v) => v.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Counts this company's Guia_sub rows.
        /// </summary>
        public int CantReg(int _codempresa)
        {
           DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM Guia_sub WHERE codempresa=" + _codempresa);
            // An aggregate query always returns exactly one row, so dr can be read without a null
            // check.
            return System.Convert.ToInt32(dr["cantreg"]);
        }

        /// <summary>
        /// True when a row with this codigo exists in the company.
        /// </summary>
        public bool ExisteReg(int _codigo, int _codempresa)
        {
            DBDatos bd = new DBDatos();
            DataRow dr = bd.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM Guia_sub WHERE codigo=" + _codigo + " AND codempresa=" + _codempresa);
            return System.Convert.ToInt32(dr["cantreg"]) > 0;
        }

        /// <summary>
        /// Lists the company's rows newest emision first, adding the joined "airline-guide" text as
        /// Guia; codigo DESC orders rows that share a date.
        /// </summary>
        public DataTable ObtenerTodos(int _codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla(
                "SELECT codigo,codaerolinea+'-'+codguiaM AS Guia, lbtotal, lbpendientes, totalVenta, estado, emision, final, invoice, fechainvoice, codaerolinea, codguiaM " +
                "FROM Guia_sub WHERE codempresa=" + _codempresa + " ORDER BY emision DESC, codigo DESC");
            return tb;
        }

        /// <summary>
        /// Same columns and order as ObtenerTodos, filtered by the ruccliente column on top of the
        /// company.
        /// </summary>
        public DataTable BuscarPorCliente(string ruc , int _codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla(
                "SELECT codigo,codaerolinea+'-'+codguiaM AS Guia, lbtotal, lbpendientes, totalVenta, estado, emision, final, invoice, fechainvoice, codaerolinea, codguiaM " +
                "FROM Guia_sub WHERE codempresa=" + _codempresa + " AND ruccliente='" + S(ruc) + "' ORDER BY emision DESC, codigo DESC");
            return tb;
        }
        /// <summary>
        /// Shapes the single row with codigo = codcotizacion as an invoice detail line: codarticulo
        /// is codigo's text followed by ruccliente (codigo 12 and ruccliente "X" give "12X"),
        /// Nombre joins airline, guide and ruccliente with hyphens, quantity is 1 in unit 'UNID',
        /// and totalVenta becomes totalsec; the other detail columns are constant blanks or zeros.
        /// </summary>
        public DataTable ObtenerTodosSeleccion(int codcotizacion, int codempresa)
        {
            DBDatos dm = new DBDatos();
            DataTable tb = dm.DatosTabla("select codigo as registro,codigo as codfactura,CAST(codigo AS VARCHAR(10))+ruccliente as codarticulo,CAST(codaerolinea AS VARCHAR(10))+'-'+CAST(codguiam AS VARCHAR(10))+'-'+ ruccliente  as Nombre,"+
            "'' as codalmacen,'UNID' as codmedida,1 as cantidad,'' as codimp,0 as preciosec,0 as descuento,"+
            "totalVenta as totalsec,'' as codvendedordetalle,'' as descripciondetalle,0 as porcdescuento,"+
            "'' as codlista from Guia_sub where  codigo="+codcotizacion+"  and codempresa= " + codempresa + " order by registro");
            return tb;
        }

        /// <summary>
        /// Returns the full columns for an exact airline and guide pair, so more than one row comes
        /// back if the pair is stored more than once.
        /// </summary>
        public DataTable BuscarPorAerolineaYGuia(int _codempresa, string _codaerolinea, string _codguiaM)
        {
            var bd = new DBDatos();
            return bd.DatosTabla(
                "SELECT codigo,codaerolinea,codguiaM,codempresa,lbtotal,lbpendientes,emision,final,invoice,fechainvoice,estado,totalVenta " +
                "FROM Guia_sub WHERE codempresa=" + _codempresa + " AND codaerolinea='" + S(_codaerolinea) + "' AND codguiaM='" + S(_codguiaM) + "'");
        }
        /// <summary>
        /// Inserts the current fields as a new row; codigo is written as given, so the caller must
        /// set it first.
        /// </summary>
        public void Agregar()
        {
            var bd = new DBDatos();
            // Dates are written as yyyyMMdd text, a form SQL Server reads the same way under any
            // language setting.
            string sql =
                "INSERT INTO Guia_sub(codigo,codaerolinea,codguiaM,codempresa,lbtotal,lbpendientes,emision,final,invoice,fechainvoice,estado,totalVenta) VALUES (" +
                pcodigo + ",'" + S(pcodaerolinea) + "','" + S(pcodguiaM) + "'," + pcodempresa + "," +
                D(plbtotal) + "," + D(plbpendientes) + ",'" + pemision.ToString("yyyyMMdd") + "','" + pfinal.ToString("yyyyMMdd") + "'," +
                "'" + S(pinvoice) + "','" + pfechainvoice.ToString("yyyyMMdd") + "','" + S(pestado) + "'," + D(ptotalVenta) + ")";
            bd.ActualizarTabla(sql);
        }

        /// <summary>
        /// Updates every column except codigo and codempresa, which only select the row to change.
        /// </summary>
        public void Modificar()
        {
            var bd = new DBDatos();
            string sql =
                "UPDATE Guia_sub SET " +
                "codaerolinea='" + S(pcodaerolinea) + "',codguiaM='" + S(pcodguiaM) + "',lbtotal=" + D(plbtotal) + ",lbpendientes=" + D(plbpendientes) + "," +
                "emision='" + pemision.ToString("yyyyMMdd") + "',final='" + pfinal.ToString("yyyyMMdd") + "',invoice='" + S(pinvoice) + "'," +
                "fechainvoice='" + pfechainvoice.ToString("yyyyMMdd") + "',estado='" + S(pestado) + "',totalVenta=" + D(ptotalVenta) + " " +
                "WHERE codigo=" + pcodigo + " AND codempresa=" + pcodempresa;
            bd.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes the row with the given codigo in the given company.
        /// </summary>
        public void Eliminar(int _codigo, int _codempresa)
        {
            var bd = new DBDatos();
            string sql = "DELETE Guia_sub WHERE codigo=" + _codigo + " AND codempresa=" + _codempresa;
            bd.ActualizarTabla(sql);
        }
    }
}
