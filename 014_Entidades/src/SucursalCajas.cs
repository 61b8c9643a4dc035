/*
 * Reads the SucursalCajas link table, which assigns caja codes to a branch of a company, each with
 * a numeric tipoCaja. ObtenerCajasDeSucursal lists a branch's links together with each caja's name
 * and saldo. ObtenerCajaPorTipo returns one code of a given type, and the two Existe methods only
 * test whether that code is non-empty. Branch codes are escaped by doubling single quotes before
 * being quoted into SQL.
 */
using System;
using System.Data;

namespace Entidades
{
    public class SucursalCajas
    {
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public int registro { get; set; }
        public string codcaja { get; set; }
        /// <summary>
        /// The list query labels 0 as 'Caja General' and 1 as 'Caja Chica'; any other value is
        /// shown as 'Otra'.
        /// </summary>
        public int tipoCaja { get; set; }

        public SucursalCajas() { }

        public DataTable ObtenerCajasDeSucursal(int codempresa, string codsucursal)
        {
            string sucEsc = (codsucursal ?? "").Replace("'", "''");

            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // LEFT JOIN keeps link rows whose caja is missing, showing nombre '' and saldo 0.
            // Sorting by tipoCaja and then registro lists type 0 before type 1.
            string sql =
                "SELECT sc.codcaja, sc.tipoCaja, " +
                "       ISNULL(c.nombre,'') AS nombre, " +
                "       ISNULL(c.saldo,0)   AS saldo, " +
                "       CASE sc.tipoCaja " +
                "           WHEN 0 THEN 'Caja General' " +
                "           WHEN 1 THEN 'Caja Chica' " +
                "           ELSE 'Otra' " +
                "       END AS tipo_desc " +
                "FROM SucursalCajas sc " +
                "LEFT JOIN Caja c ON c.codempresa=sc.codempresa AND c.codcaja=sc.codcaja " +
                "WHERE sc.codempresa=" + codempresa +
                "   AND sc.codsucursal='" + sucEsc + "' " +
                "ORDER BY sc.tipoCaja, sc.registro";

            return aux.DatosTabla(sql);
        }

        public string ObtenerCajaPorTipo(int codempresa, string codsucursal, int tipoCaja)
        {
            string sucEsc = (codsucursal ?? "").Replace("'", "''");

            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // With no ORDER BY, if several cajas share the type, the code returned is whichever
            // row the server gives first.
            DataRow dr = aux.RegistroTabla(
                "SELECT TOP 1 codcaja FROM SucursalCajas " +
                "WHERE codempresa=" + codempresa +
                "   AND codsucursal='" + sucEsc + "'" +
                "   AND tipoCaja=" + tipoCaja
            );

            // "" signals no caja of this type, which ExisteCajaChica and ExisteCajaGeneral read as
            // false.
            if (dr == null) return "";
            return dr["codcaja"].ToString();
        }

        public bool ExisteCajaChica(int codempresa, string codsucursal)
        {
            return !string.IsNullOrEmpty(ObtenerCajaPorTipo(codempresa, codsucursal, 1));
        }

        public bool ExisteCajaGeneral(int codempresa, string codsucursal)
        {
            return !string.IsNullOrEmpty(ObtenerCajaPorTipo(codempresa, codsucursal, 0));
        }
    }
}
