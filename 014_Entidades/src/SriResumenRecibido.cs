/*
 * Holds the fields of one summary row and bulk-loads a list of them into dbo.SriResumenRecibidos.
 * InsertarLote opens its own connection from DBDatos.ObtenerCadenaConexion and runs one
 * parameterised IF NOT EXISTS insert per item, all inside a single transaction. Each item is
 * counted as inserted or duplicate from the rows affected. Either the whole batch commits, or on
 * any error it is rolled back and the exception is rethrown, so no partial batch remains. The
 * nested ResultadoCarga returns the read, inserted and duplicate counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class SriResumenRecibido
    {
        public string RucEmisor { get; set; }
        public string RazonSocialEmisor { get; set; }
        public string TipoComprobante { get; set; }
        public string SerieComprobante { get; set; }
        public string ClaveAcceso { get; set; }
        /// <summary>
        /// The two dates are nullable, and a missing date is stored as SQL NULL rather than a
        /// placeholder date.
        /// </summary>
        public DateTime? FechaAutorizacion { get; set; }
        public DateTime? FechaEmision { get; set; }
        public string IdentificacionReceptor { get; set; }
        public decimal ValorSinImpuestos { get; set; }
        public decimal Iva { get; set; }
        public decimal ImporteTotal { get; set; }
        public string NumeroDocumentoModificado { get; set; }

        public static ResultadoCarga InsertarLote(
            List<SriResumenRecibido> items,
            string archivoOrigen,
            string usuarioCarga)
        {
            ResultadoCarga resultado = new ResultadoCarga();
            // A null or empty list returns all-zero counts without opening a connection.
            if (items == null || items.Count == 0) return resultado;

            resultado.Leidas = items.Count;

            using (SqlConnection conn = new SqlConnection(
                DBAccess.DBDatos.ObtenerCadenaConexion()))
            {
                conn.Open();
                using (SqlTransaction trx = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (SriResumenRecibido it in items)
                        {
                            // Duplicates are judged by the pair IdentificacionReceptor and
                            // ClaveAcceso. An item whose pair already exists is skipped, including
                            // a pair inserted earlier in this same batch, since the check runs
                            // inside the same transaction.
                            string sql = @"
IF NOT EXISTS (SELECT 1 FROM dbo.SriResumenRecibidos
               WHERE IdentificacionReceptor = @IdentificacionReceptor
                 AND ClaveAcceso = @ClaveAcceso)
BEGIN
    INSERT INTO dbo.SriResumenRecibidos
        (RucEmisor, RazonSocialEmisor, TipoComprobante, SerieComprobante,
         ClaveAcceso, FechaAutorizacion, FechaEmision, IdentificacionReceptor,
         ValorSinImpuestos, Iva, ImporteTotal, NumeroDocumentoModificado,
         ArchivoOrigen, UsuarioCarga)
    VALUES
        (@RucEmisor, @RazonSocialEmisor, @TipoComprobante, @SerieComprobante,
         @ClaveAcceso, @FechaAutorizacion, @FechaEmision, @IdentificacionReceptor,
         @ValorSinImpuestos, @Iva, @ImporteTotal, @NumeroDocumentoModificado,
         @ArchivoOrigen, @UsuarioCarga);
END";
                            // The command must carry trx, because SqlClient refuses to run a
                            // command without its transaction on a connection that has a pending
                            // transaction.
                            using (SqlCommand cmd = new SqlCommand(sql, conn, trx))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.CommandTimeout = 60;
                                // Null strings are sent as empty strings, except UsuarioCarga,
                                // which becomes NULL. The declared sizes set each parameter's
                                // length, e.g. 13 for RucEmisor and IdentificacionReceptor and 49
                                // for ClaveAcceso.
                                cmd.Parameters.Add(new SqlParameter("@RucEmisor", SqlDbType.VarChar, 13) { Value = it.RucEmisor ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@RazonSocialEmisor", SqlDbType.VarChar, 300) { Value = it.RazonSocialEmisor ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@TipoComprobante", SqlDbType.VarChar, 90) { Value = it.TipoComprobante ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@SerieComprobante", SqlDbType.VarChar, 20) { Value = it.SerieComprobante ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@ClaveAcceso", SqlDbType.VarChar, 49) { Value = it.ClaveAcceso ?? "" });
                                // The cast to object lets a null DateTime? fall through ?? to
                                // DBNull.Value. FechaEmision is sent as Date, so any time part is
                                // dropped.
                                cmd.Parameters.Add(new SqlParameter("@FechaAutorizacion", SqlDbType.DateTime) { Value = (object)it.FechaAutorizacion ?? DBNull.Value });
                                cmd.Parameters.Add(new SqlParameter("@FechaEmision", SqlDbType.Date) { Value = (object)it.FechaEmision ?? DBNull.Value });
                                cmd.Parameters.Add(new SqlParameter("@IdentificacionReceptor", SqlDbType.VarChar, 13) { Value = it.IdentificacionReceptor ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@ValorSinImpuestos", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = it.ValorSinImpuestos });
                                cmd.Parameters.Add(new SqlParameter("@Iva", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = it.Iva });
                                cmd.Parameters.Add(new SqlParameter("@ImporteTotal", SqlDbType.Decimal) { Precision = 18, Scale = 2, Value = it.ImporteTotal });
                                cmd.Parameters.Add(new SqlParameter("@NumeroDocumentoModificado", SqlDbType.VarChar, 20) { Value = it.NumeroDocumentoModificado ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@ArchivoOrigen", SqlDbType.VarChar, 260) { Value = archivoOrigen ?? "" });
                                cmd.Parameters.Add(new SqlParameter("@UsuarioCarga", SqlDbType.VarChar, 100) { Value = (object)usuarioCarga ?? DBNull.Value });

                                // A positive count means the INSERT ran. When the IF skips it, no
                                // rows are affected and the item is counted as a duplicate.
                                int rows = cmd.ExecuteNonQuery();
                                if (rows > 0) resultado.Insertadas++;
                                else resultado.Duplicadas++;
                            }
                        }
                        // Reached only after every item has run without error, so the batch is
                        // stored as a whole.
                        trx.Commit();
                    }
                    catch
                    {
                        // Rollback is wrapped so a failure while rolling back cannot replace the
                        // original exception. throw rethrows that exception with its stack trace,
                        // and the partial counts are discarded.
                        try { trx.Rollback(); } catch { }
                        throw;
                    }
                }
            }
            return resultado;
        }

        /// <summary>
        /// Leidas is the list length, and after a successful load Insertadas plus Duplicadas equals
        /// Leidas.
        /// </summary>
        public class ResultadoCarga
        {
            public int Leidas { get; set; }
            public int Insertadas { get; set; }
            public int Duplicadas { get; set; }
        }
    }
}
