/*
 * Reads and writes retention detail rows in dbo.GalvefenComprasRetencionDet through DBDatos, each
 * row tied to a header by IdCab. The IdDet constructor loads one row, or zeros and empty strings
 * when none matches. Agregar and Modificar save the instance's own fields, while the list, check
 * and delete methods take their keys as arguments. Amounts are written with commas swapped for
 * periods and read back through a parser that falls back to 0.
 */
using System;
using DBAccess;
using System.Data;

namespace Entidades
{
    /// <summary>Detalle GALVEFEN de retenciones de compras (tabla dbo.GalvefenComprasRetencionDet).</summary>
    public class GalvefenComprasRetencionDet
    {
        /// <summary>
        /// IdDet picks the row for Modificar. Agregar leaves it out of the insert, so after an
        /// insert this field keeps whatever value it had before.
        /// </summary>
        private int pIdDet;
        private int pIdCab;
        private string pcodigo;
        private string pcodigoRetencion;
        private double pbaseImponible;
        private double pporcentajeRetener;
        private double pvalorRetenido;

        public int IdDet { get { return pIdDet; } set { pIdDet = value; } }
        public int IdCab { get { return pIdCab; } set { pIdCab = value; } }
        public string codigo { get { return pcodigo; } set { pcodigo = value; } }
        public string codigoRetencion { get { return pcodigoRetencion; } set { pcodigoRetencion = value; } }
        public double baseImponible { get { return pbaseImponible; } set { pbaseImponible = value; } }
        public double porcentajeRetener { get { return pporcentajeRetener; } set { pporcentajeRetener = value; } }
        public double valorRetenido { get { return pvalorRetenido; } set { pvalorRetenido = value; } }

        public GalvefenComprasRetencionDet() { }

        public GalvefenComprasRetencionDet(int idDet)
        {
            DBDatos dbCls = new DBDatos();
            DataRow dr = dbCls.RegistroTabla(
                "SELECT IdDet, IdCab, codigo, codigoRetencion, baseImponible, porcentajeRetener, valorRetenido " +
                "FROM dbo.GalvefenComprasRetencionDet WHERE IdDet=" + idDet);
            if (dr != null)
            {
                pIdDet = Convert.ToInt32(dr["IdDet"]);
                pIdCab = Convert.ToInt32(dr["IdCab"]);
                pcodigo = dr["codigo"].ToString();
                pcodigoRetencion = dr["codigoRetencion"].ToString();
                pbaseImponible = ToDouble(dr["baseImponible"]);
                pporcentajeRetener = ToDouble(dr["porcentajeRetener"]);
                pvalorRetenido = ToDouble(dr["valorRetenido"]);
            }
            else
            {
                pIdDet = 0; pIdCab = 0; pcodigo = ""; pcodigoRetencion = "";
                pbaseImponible = 0; pporcentajeRetener = 0; pvalorRetenido = 0;
            }
        }

        /// <summary>
        /// Returns all details of one header in ascending IdDet order; an unknown idCab gives an
        /// empty table.
        /// </summary>
        public DataTable ObtenerPorCab(int idCab)
        {
            DBDatos dbCls = new DBDatos();
            return dbCls.DatosTabla(
                "SELECT IdDet, IdCab, codigo, codigoRetencion, baseImponible, porcentajeRetener, valorRetenido " +
                "FROM dbo.GalvefenComprasRetencionDet WHERE IdCab=" + idCab + " ORDER BY IdDet");
        }

        public DataTable ObtenerPorPeriodo(int anio, int mes, int codempresa)
        {
            DBDatos dbCls = new DBDatos();
            // Rows are limited to headers of the given company, year and month.
            return dbCls.DatosTabla(
                "SELECT d.IdDet, d.IdCab, d.codigo, d.codigoRetencion, d.baseImponible, d.porcentajeRetener, d.valorRetenido " +
                "FROM dbo.GalvefenComprasRetencionDet d " +
                "WHERE d.IdCab IN (SELECT c.IdCab FROM dbo.GalvefenComprasRetencionCab c WHERE c.codempresa=" + codempresa +
                " AND c.anio=" + anio + " AND c.mes=" + mes + ") " +
                "ORDER BY d.IdDet");
        }

        /// <summary>
        /// A detail counts as existing when header, codigo and codigoRetencion all match. The null
        /// check on the row makes a missing result read as false.
        /// </summary>
        public bool ExisteDetalle(int idCab, string codigo, string codigoRetencion)
        {
            DBDatos dbCls = new DBDatos();
            DataRow dr = dbCls.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM dbo.GalvefenComprasRetencionDet " +
                "WHERE IdCab=" + idCab + " AND codigo='" + (codigo ?? "").Replace("'", "''") + "' AND codigoRetencion='" + (codigoRetencion ?? "").Replace("'", "''") + "'");
            return dr != null && Convert.ToInt32(dr["cantreg"]) > 0;
        }

        /// <summary>
        /// Inserts under pIdCab without calling ExisteDetalle, so callers that want one row per
        /// header, codigo and codigoRetencion must check first.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbCls = new DBDatos();
            string sql =
                "INSERT INTO dbo.GalvefenComprasRetencionDet(IdCab,codigo,codigoRetencion,baseImponible,porcentajeRetener,valorRetenido) " +
                "VALUES(" + pIdCab + ",'" + (pcodigo ?? "").Replace("'", "''") + "','" + (pcodigoRetencion ?? "").Replace("'", "''") + "'," +
                pbaseImponible.ToString().Replace(",", ".") + "," + pporcentajeRetener.ToString().Replace(",", ".") + "," +
                pvalorRetenido.ToString().Replace(",", ".") + ")";
            dbCls.ActualizarTabla(sql);
        }

        /// <summary>
        /// Updates by pIdDet and also rewrites IdCab, so changing IdCab moves the detail to another
        /// header.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbCls = new DBDatos();
            string sql =
                "UPDATE dbo.GalvefenComprasRetencionDet SET " +
                "IdCab=" + pIdCab + ",codigo='" + (pcodigo ?? "").Replace("'", "''") + "',codigoRetencion='" + (pcodigoRetencion ?? "").Replace("'", "''") + "'," +
                "baseImponible=" + pbaseImponible.ToString().Replace(",", ".") + "," +
                "porcentajeRetener=" + pporcentajeRetener.ToString().Replace(",", ".") + "," +
                "valorRetenido=" + pvalorRetenido.ToString().Replace(",", ".") + " WHERE IdDet=" + pIdDet;
            dbCls.ActualizarTabla(sql);
        }

        public void Eliminar(int idDet)
        {
            DBDatos dbCls = new DBDatos();
            dbCls.ActualizarTabla("DELETE dbo.GalvefenComprasRetencionDet WHERE IdDet=" + idDet);
        }

        /// <summary>
        /// Removes every detail of one header in a single statement.
        /// </summary>
        public void EliminarPorCab(int idCab)
        {
            DBDatos dbCls = new DBDatos();
            dbCls.ActualizarTabla("DELETE dbo.GalvefenComprasRetencionDet WHERE IdCab=" + idCab);
        }

        /// <summary>
        /// Returns 0 for null, DBNull or any text that TryParse rejects. TryParse uses the current
        /// culture, the same one that produced the text here. For example, DBNull gives 0 and a
        /// column holding 12.5 gives 12.5.
        /// </summary>
        private double ToDouble(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            double d;
            return double.TryParse(v.ToString(), out d) ? d : 0;
        }
    }
}
