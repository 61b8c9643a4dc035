/*
 * Calls the stored procedures for the accounting side of the withholding XMLs: reading and saving
 * each company's account, voucher-type and cost-center settings, listing a year's receipts, and
 * posting one receipt. Every method builds its arguments with the two Param overloads and reads
 * only the first result table. The Leer helpers turn a missing column or DBNull into 0,
 * DateTime.MinValue or "".
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class RetencionIsdXmlContabilidad
    {
        /// <summary>
        /// Returns the procedure's DataSet unchanged, with no check for null or empty.
        /// </summary>
        public DataSet ObtenerConfiguracion(int codEmpresa)
        {
            DBDatos objeto = new DBDatos();
            return objeto.EjecutarSP("spRetencionIsdXmlConfig_Obtener", new SqlParameter[] { Param("@CodEmpresa", SqlDbType.Int, codEmpresa) });
        }

        /// <summary>
        /// Null strings are sent as "" through the sized Param overload. The result is the Mensaje
        /// column of the first row, a fixed confirmation when no row comes back, or "" when the row
        /// has no Mensaje.
        /// </summary>
        public string GuardarConfiguracion(int codEmpresa, string codCuentaIsd, string codCuentaGastoBancario, string codTipoComprobante, string codCentroCostos, string usuario)
        {
            DBDatos objeto = new DBDatos();
            DataSet ds = objeto.EjecutarSP("spRetencionIsdXmlConfig_Guardar", new SqlParameter[] {
                Param("@CodEmpresa", SqlDbType.Int, codEmpresa),
                Param("@CodCuentaIsd", SqlDbType.NVarChar, 60, codCuentaIsd),
                Param("@CodCuentaGastoBancario", SqlDbType.NVarChar, 60, codCuentaGastoBancario),
                Param("@CodTipoComprobante", SqlDbType.VarChar, 5, codTipoComprobante),
                Param("@CodCentroCostos", SqlDbType.VarChar, 5, codCentroCostos),
                Param("@Usuario", SqlDbType.VarChar, 50, usuario) });
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return "Parametrizacion contable ISD guardada.";
            }
            return LeerString(ds.Tables[0].Rows[0], "Mensaje");
        }

        public DataTable Consultar(int codEmpresa, int anio)
        {
            DBDatos objeto = new DBDatos();
            DataSet ds = objeto.EjecutarSP("spRetencionIsdXml_ConsultarContabilidad", new SqlParameter[] {
                Param("@CodEmpresa", SqlDbType.Int, codEmpresa),
                Param("@Anio", SqlDbType.Int, anio),
                Param("@Mes", SqlDbType.Int, null) });
            if (ds == null || ds.Tables.Count <= 0)
            {
                return new DataTable();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Posts one receipt. Month, year and fiscal year go as 0 and the voucher type and cost
        /// center as "", with today's date. A missing result row throws, and missing columns in the
        /// row fall back to the Leer defaults.
        /// </summary>
        public RetencionIsdXmlResultadoContable Contabilizar(int codEmpresa, int idRetencionIsd)
        {
            DBDatos objeto = new DBDatos();
            DataSet ds = objeto.EjecutarSP("spContabilizarDocumentosISDXML", new SqlParameter[] {
                Param("@nroorigen", SqlDbType.BigInt, Convert.ToInt64(idRetencionIsd)),
                Param("@mes", SqlDbType.Int, 0),
                Param("@ano", SqlDbType.Int, 0),
                Param("@ejercicio", SqlDbType.Int, 0),
                Param("@fecha", SqlDbType.SmallDateTime, DateTime.Today),
                Param("@codtipocomprobante", SqlDbType.VarChar, 5, ""),
                Param("@codcentrocostos", SqlDbType.VarChar, 5, ""),
                Param("@codempresa", SqlDbType.Int, codEmpresa) });
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                throw new InvalidOperationException("El procedimiento contable ISD no devolvio resultado.");
            }
            DataRow row = ds.Tables[0].Rows[0];
            return new RetencionIsdXmlResultadoContable
            {
                IdRetencionIsd = LeerInt(row, "IdRetencionIsd"),
                NumeroComprobante = LeerInt(row, "NumeroComprobante"),
                TotalIsd = LeerDecimal(row, "TotalIsd"),
                FechaContable = LeerFecha(row, "FechaContable"),
                Estado = LeerString(row, "Estado"),
                Mensaje = LeerString(row, "Mensaje")
            };
        }

        /// <summary>
        /// A null value is sent as DBNull.Value.
        /// </summary>
        private static SqlParameter Param(string nombre, SqlDbType tipo, object valor)
        {
            return new SqlParameter(nombre, tipo) { Value = valor ?? DBNull.Value };
        }

        /// <summary>
        /// A null value is sent as "", not DBNull, so the procedure receives an empty string.
        /// </summary>
        private static SqlParameter Param(string nombre, SqlDbType tipo, int tamano, string valor)
        {
            return new SqlParameter(nombre, tipo, tamano) { Value = valor ?? "" };
        }

        /// <summary>
        /// The Leer helpers share one rule: a column absent from the table or holding DBNull gives
        /// a default instead of an exception.
        /// </summary>
        private static int LeerInt(DataRow row, string columna)
        {
            if (!row.Table.Columns.Contains(columna) || row[columna] == DBNull.Value)
            {
                return 0;
            }
            return Convert.ToInt32(row[columna]);
        }

        private static decimal LeerDecimal(DataRow row, string columna)
        {
            if (!row.Table.Columns.Contains(columna) || row[columna] == DBNull.Value)
            {
                return 0m;
            }
            return Convert.ToDecimal(row[columna]);
        }

        private static DateTime LeerFecha(DataRow row, string columna)
        {
            if (!row.Table.Columns.Contains(columna) || row[columna] == DBNull.Value)
            {
                return DateTime.MinValue;
            }
            return Convert.ToDateTime(row[columna]);
        }

        private static string LeerString(DataRow row, string columna)
        {
            if (!row.Table.Columns.Contains(columna) || row[columna] == DBNull.Value)
            {
                return "";
            }
            return Convert.ToString(row[columna]);
        }
    }
}
