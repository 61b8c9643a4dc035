/*
 * Creates or annuls an account offset between a customer and a supplier by calling two stored
 * procedures, sending the receivable and payable detail lines as table-valued parameters and
 * reading the outcome into result objects. Create and Anular catch every exception, so a failure
 * or an empty result comes back as ok false with a message rather than being thrown. Both methods
 * use TablaConColumna to pick their result table out of the returned DataSet by column name. Two
 * plain queries list the active customer–supplier relations and check whether one pair is
 * authorized.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class CruceCuentasAtomico
    {
        /// <summary>
        /// This is the SQL Server table type that both detail parameters are declared as.
        /// ArmarTablaDetalle must build its columns to match it.
        /// </summary>
        private const string TIPO_TVP = "dbo.CruceCuentaDetalleType";

        public ResultadoCruce Crear(int codempresa, DateTime fecha, string descripcion,
            string codcliente, string codproveedor, decimal montoCxC, decimal montoCxP,
            string clave, string usuario,
            List<CruceCuentasDetalle> detallesCxC, List<CruceCuentasDetalle> detallesCxP)
        {
            ResultadoCruce r = new ResultadoCruce();
            try
            {
                // Structured parameters carry each detail list as a table-valued parameter. A null
                // list is sent as an empty table rather than being left out.
                SqlParameter pCxC = new SqlParameter("@detallesCxC", SqlDbType.Structured);
                pCxC.TypeName = TIPO_TVP;
                pCxC.Value = ArmarTablaDetalle(detallesCxC);

                SqlParameter pCxP = new SqlParameter("@detallesCxP", SqlDbType.Structured);
                pCxP.TypeName = TIPO_TVP;
                pCxP.Value = ArmarTablaDetalle(detallesCxP);

                // Each string is null-coalesced and trimmed before it is bound. Both amounts are
                // declared with precision 18 and scale 2.
                SqlParameter[] parametros = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                    new SqlParameter("@fecha", SqlDbType.SmallDateTime) { Value = fecha },
                    new SqlParameter("@descripcion", SqlDbType.VarChar, 250) { Value = (descripcion ?? "").Trim() },
                    new SqlParameter("@codcliente", SqlDbType.VarChar, 10) { Value = (codcliente ?? "").Trim() },
                    new SqlParameter("@codproveedor", SqlDbType.VarChar, 6) { Value = (codproveedor ?? "").Trim() },
                    new SqlParameter("@montoCxC", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = montoCxC },
                    new SqlParameter("@montoCxP", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = montoCxP },
                    new SqlParameter("@clave", SqlDbType.VarChar, 64) { Value = (clave ?? "").Trim() },
                    new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = (usuario ?? "").Trim() },
                    pCxC,
                    pCxP
                };

                DBDatos db = new DBDatos();
                // The procedure may return several result sets. The last one that has a codcruce
                // column is used, and any sets without it are ignored.
                DataTable dt = TablaConColumna(db.EjecutarSPDataSetPropagaError("dbo.spCruceCuentasCrearAtomico", parametros, 60), "codcruce");
                // A missing or empty result table is reported as a failure rather than as a
                // success with zero codes.
                if (dt == null || dt.Rows.Count == 0)
                {
                    r.ok = false;
                    r.mensaje = "El motor de cruce no devolvio resultado. No se confirmo ningun cambio.";
                    return r;
                }

                // Only the first row is read, and each column is converted directly. A DBNull in
                // codpago, codcobro or numerocomprobante throws and ends up in the catch below.
                DataRow fila = dt.Rows[0];
                r.ok = true;
                r.codcruce = Convert.ToInt32(fila["codcruce"]);
                r.codpago = Convert.ToInt32(fila["codpago"]);
                r.codcobro = Convert.ToInt32(fila["codcobro"]);
                r.numerocomprobante = Convert.ToInt32(fila["numerocomprobante"]);
                r.replayed = Convert.ToBoolean(fila["replayed"]);
                // When replayed is true, the procedure reports the offset as already confirmed,
                // and this still counts as ok.
                r.mensaje = r.replayed ? "El cruce ya habia sido confirmado." : "Cruce creado correctamente.";
                return r;
            }
            catch (SqlException ex)
            {
                r.ok = false;
                r.mensaje = ex.Message;
                return r;
            }
            catch (Exception ex)
            {
                r.ok = false;
                r.mensaje = ex.Message;
                return r;
            }
        }

        public ResultadoAnulacionCruce Anular(int codempresa, int codcruce, DateTime fechaAnulacion,
            string motivo, string clave, string usuario)
        {
            ResultadoAnulacionCruce r = new ResultadoAnulacionCruce();
            try
            {
                SqlParameter[] parametros = new SqlParameter[]
                {
                    new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                    new SqlParameter("@codcruce", SqlDbType.Int) { Value = codcruce },
                    new SqlParameter("@fechaAnulacion", SqlDbType.SmallDateTime) { Value = fechaAnulacion },
                    new SqlParameter("@motivo", SqlDbType.VarChar, 450) { Value = (motivo ?? "").Trim() },
                    new SqlParameter("@clave", SqlDbType.VarChar, 64) { Value = (clave ?? "").Trim() },
                    new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = (usuario ?? "").Trim() }
                };

                DBDatos db = new DBDatos();
                // In this case the result table is the last one that has a yaAnulado column.
                DataTable dt = TablaConColumna(db.EjecutarSPDataSetPropagaError("dbo.spCruceCuentasAnularAtomico", parametros, 60), "yaAnulado");
                if (dt == null || dt.Rows.Count == 0)
                {
                    r.ok = false;
                    r.mensaje = "El motor de cruce no devolvio resultado. No se confirmo ningun cambio.";
                    return r;
                }

                DataRow fila = dt.Rows[0];
                r.ok = true;
                r.codcruce = Convert.ToInt32(fila["codcruce"]);
                // A NULL reverse voucher number is stored as 0 instead of throwing.
                r.numerocomprobanteReverso = fila["numerocomprobanteReverso"] == DBNull.Value ? 0 : Convert.ToInt32(fila["numerocomprobanteReverso"]);
                r.yaAnulado = Convert.ToBoolean(fila["yaAnulado"]);
                // A cruce that was already annulled still gives ok true, so a repeated annulment
                // is reported as a success with a different message.
                r.mensaje = r.yaAnulado ? "El cruce ya estaba anulado." : "Cruce anulado correctamente.";
                return r;
            }
            catch (SqlException ex)
            {
                r.ok = false;
                r.mensaje = ex.Message;
                return r;
            }
            catch (Exception ex)
            {
                r.ok = false;
                r.mensaje = ex.Message;
                return r;
            }
        }

        public DataTable ObtenerRelacionesActivas(int codempresa)
        {
            DBDatos db = new DBDatos();
            // Names come from correlated subqueries limited to one row. A relation whose customer
            // or supplier has no row for that company still appears, with an empty name.
            return db.DatosTabla("select r.codcliente, r.codproveedor, " +
                " isnull((select top 1 nombre from Cliente c where c.codcliente=r.codcliente and c.codempresa=r.codempresa),'') as nombrecliente, " +
                " isnull((select top 1 nombre from Proveedor p where p.codproveedor=r.codproveedor and p.codempresa=r.codempresa),'') as nombreproveedor " +
                " from CruceCuentaRelacion r " +
                " where r.codempresa=" + codempresa.ToString() + " and r.activo=1 " +
                " order by r.codcliente, r.codproveedor");
        }

        public bool RelacionAutorizada(int codempresa, string codcliente, string codproveedor)
        {
            // Null or empty codes return false without running a query. Other codes are trimmed
            // and have their quotes doubled before being embedded in the SQL.
            if (string.IsNullOrEmpty(codcliente) || string.IsNullOrEmpty(codproveedor)) return false;
            DBDatos db = new DBDatos();
            DataRow campos = db.RegistroTabla("select isnull(count(*),0) as cantreg from CruceCuentaRelacion " +
                " where codempresa=" + codempresa.ToString() +
                " and codcliente='" + codcliente.Trim().Replace("'", "''") + "' " +
                " and codproveedor='" + codproveedor.Trim().Replace("'", "''") + "' and activo=1");
            if (campos == null) return false;
            // The result is true whenever at least one active row matches, so a count of 2 from
            // duplicate relations also gives true.
            return Convert.ToInt32(campos[0]) > 0;
        }

        private static DataTable ArmarTablaDetalle(List<CruceCuentasDetalle> detalles)
        {
            // The column names and their order must match the TIPO_TVP table type, because the
            // rows are sent to that type.
            DataTable tabla = new DataTable();
            tabla.Columns.Add("tipodoc", typeof(string));
            tabla.Columns.Add("numero", typeof(int));
            tabla.Columns.Add("numerodoc", typeof(string));
            tabla.Columns.Add("montoabono", typeof(decimal));
            if (detalles != null)
            {
                // A null tipodoc or numerodoc becomes an empty string, and other values are
                // trimmed. numero and montoabono are copied as given.
                foreach (CruceCuentasDetalle d in detalles)
                    tabla.Rows.Add(d.tipodoc == null ? "" : d.tipodoc.Trim(),
                        d.numero,
                        d.numerodoc == null ? "" : d.numerodoc.Trim(),
                        d.montoabono);
            }
            return tabla;
        }

        // Resolucion estructural del result set por nombre de columna:
        // devuelve la ultima tabla del DataSet que contiene la columna indicada.
        private static DataTable TablaConColumna(DataSet ds, string columna)
        {
            if (ds == null) return null;
            // The search runs from the last table backwards, so when several tables have the
            // column, the later one wins. A null DataSet or no match gives null, which both
            // callers treat as no result.
            for (int i = ds.Tables.Count - 1; i >= 0; i--)
            {
                if (ds.Tables[i].Columns.Contains(columna))
                    return ds.Tables[i];
            }
            return null;
        }
    }
}
