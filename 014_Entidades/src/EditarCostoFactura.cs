/*
 * Finds invoices in a date range, lists the cost data of each line of one invoice, and changes the
 * cost of a single line, all through stored procedures run by DBDatos. The two readers turn each
 * DataTable row into a DTO with the Get helpers. Those helpers replace NULL with an empty string,
 * zero, DateTime.MinValue or null. Both readers return an empty list when no table comes back.
 * Dates arrive as yyyyMMdd strings and are parsed into DateTime parameters before the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Holds one row returned by spDetalleFactura_BuscarPorRango. The result's column names must
    /// match the names read in BuscarFacturasPorRango.
    /// </summary>
    public class FacturaBusquedaDto
    {
        public int codfactura { get; set; }
        public string numeroplanillaexp { get; set; }
        public DateTime fecemis { get; set; }
        public string codcliente { get; set; }
        public string nombreCliente { get; set; }
        public double total { get; set; }
        public string status { get; set; }
        public string nroautorizacion { get; set; }
    }

    /// <summary>
    /// Holds one invoice line with its cost data. fechaCompra is nullable, so a NULL there stays
    /// null instead of becoming DateTime.MinValue the way fecemis does.
    /// </summary>
    public class DetalleFacturaCostoDto
    {
        public int registro { get; set; }
        public int codfactura { get; set; }
        public int codempresa { get; set; }
        public string codarticulo { get; set; }
        public string nombreArt { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double costo { get; set; }
        public double costoSugerido { get; set; }
        public DateTime? fechaCompra { get; set; }
    }

    public class EditarCostoFactura
    {
        /// <summary>
        /// An empty fecha1 or fecha2 becomes today's date at midnight, so passing neither sends
        /// today as both bounds. How the bounds are applied is decided inside the procedure.
        /// </summary>
        public List<FacturaBusquedaDto> BuscarFacturasPorRango(int codempresa, string fecha1, string fecha2)
        {
            DateTime f1 = ParseFecha(fecha1);
            DateTime f2 = ParseFecha(fecha2);
            SqlParameter[] prms = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@f1", SqlDbType.DateTime) { Value = f1 },
                new SqlParameter("@f2", SqlDbType.DateTime) { Value = f2 }
            };
            DBDatos DB = new DBDatos();
            DataTable dt = DB.EjecutarSPTabla("dbo.spDetalleFactura_BuscarPorRango", prms);
            List<FacturaBusquedaDto> lista = new List<FacturaBusquedaDto>();
            // A null table yields an empty list, so callers never receive null.
            if (dt != null)
            {
                foreach (DataRow r in dt.Rows)
                    lista.Add(new FacturaBusquedaDto
                    {
                        codfactura     = GetInt(r, "codfactura"),
                        numeroplanillaexp = GetStr(r, "numeroplanillaexp"),
                        fecemis        = GetDt(r, "fecemis"),
                        codcliente     = GetStr(r, "codcliente"),
                        nombreCliente  = GetStr(r, "nombreCliente"),
                        total          = GetDbl(r, "total"),
                        status         = GetStr(r, "status"),
                        nroautorizacion = GetStr(r, "nroautorizacion")
                    });
            }
            return lista;
        }

        /// <summary>
        /// Returns the cost data of every line of one invoice, including the costoSugerido and
        /// fechaCompra columns supplied by the procedure.
        /// </summary>
        public List<DetalleFacturaCostoDto> ObtenerCostos(int codfactura, int codempresa)
        {
            SqlParameter[] prms = new SqlParameter[]
            {
                new SqlParameter("@codfactura", SqlDbType.Int) { Value = codfactura },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa }
            };
            DBDatos DB = new DBDatos();
            DataTable dt = DB.EjecutarSPTabla("dbo.spDetalleFactura_ObtenerCostos", prms);
            List<DetalleFacturaCostoDto> lista = new List<DetalleFacturaCostoDto>();
            if (dt != null)
            {
                foreach (DataRow r in dt.Rows)
                    lista.Add(new DetalleFacturaCostoDto
                    {
                        registro      = GetInt(r, "registro"),
                        codfactura    = GetInt(r, "codfactura"),
                        codempresa    = GetInt(r, "codempresa"),
                        codarticulo   = GetStr(r, "codarticulo"),
                        nombreArt     = GetStr(r, "nombreArt"),
                        cantidad      = GetDbl(r, "cantidad"),
                        precio        = GetDbl(r, "precio"),
                        costo         = GetDbl(r, "costo"),
                        costoSugerido = GetDbl(r, "costoSugerido"),
                        fechaCompra   = GetDtN(r, "fechaCompra")
                    });
            }
            return lista;
        }

        /// <summary>
        /// Sends one line's new cost along with usuario and host. A null usuario or host is sent as
        /// an empty string rather than DBNull. costo is cast to decimal, which throws
        /// OverflowException for NaN or infinity.
        /// </summary>
        public void ActualizarCosto(int registro, int codfactura, int codempresa, double costo, string usuario, string host)
        {
            SqlParameter[] prms = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codfactura", SqlDbType.Int) { Value = codfactura },
                new SqlParameter("@registro", SqlDbType.Int) { Value = registro },
                new SqlParameter("@costo", SqlDbType.Decimal) { Precision = 18, Scale = 4, Value = (decimal)costo },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? "" },
                new SqlParameter("@host", SqlDbType.VarChar, 100) { Value = host ?? "" }
            };
            DBDatos DB = new DBDatos();
            DB.EjecutarSP("dbo.spDetalleFactura_ActualizarCosto", prms);
        }

        // --- helpers ---
        private static DateTime ParseFecha(string yyyymmdd)
        {
            if (string.IsNullOrEmpty(yyyymmdd)) return DateTime.Today;
            // Any string that is not exactly year, month and day digits in that order throws
            // FormatException. InvariantCulture keeps the parse the same whatever the machine's
            // culture is.
            return DateTime.ParseExact(yyyymmdd, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// DataRow.IsNull throws ArgumentException when the column is absent, so every name read by
        /// these helpers must be present in the procedure's result.
        /// </summary>
        private static string GetStr(DataRow r, string col) { return r.IsNull(col) ? "" : r[col].ToString(); }
        /// <summary>
        /// Convert.ToInt32 accepts other numeric column types, such as decimal or bigint, and
        /// converts the value when it is read.
        /// </summary>
        private static int    GetInt(DataRow r, string col) { return r.IsNull(col) ? 0 : Convert.ToInt32(r[col]); }
        private static double GetDbl(DataRow r, string col) { return r.IsNull(col) ? 0.0 : Convert.ToDouble(r[col]); }
        /// <summary>
        /// GetDt maps NULL to DateTime.MinValue, while GetDtN maps it to null. The caller chooses
        /// between them according to whether a missing date must stay distinguishable.
        /// </summary>
        private static DateTime GetDt(DataRow r, string col) { return r.IsNull(col) ? DateTime.MinValue : Convert.ToDateTime(r[col]); }
        private static DateTime? GetDtN(DataRow r, string col) { return r.IsNull(col) ? (DateTime?)null : Convert.ToDateTime(r[col]); }
    }
}
