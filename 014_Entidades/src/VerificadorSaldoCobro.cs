using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Fila del grid de documentos para verificar saldo.
    /// </summary>
    public class FilaDocumentoCobro
    {
        /// <summary>Tipo de documento.</summary>
        public string TipoDoc { get; set; }

        /// <summary>Número del documento.</summary>
        public int Numero { get; set; }

        /// <summary>Número visible del documento.</summary>
        public string NueroDoc { get; set; }

        /// <summary>Monto de abono a aplicar a este documento.</summary>
        public decimal MontoAbono { get; set; }
    }

    /// <summary>
    /// Utilitario para extraer documentos del grid de cobros
    /// y llamar al procedimiento SQL de verificación de saldo.
    /// </summary>
    public static class VerificadorSaldoCobro
    {
        // Columnas del grid de documentos
        private const string COL_TIPODOC    = "gstxttipodoc";
        /// <summary>
        /// Cells are read by these column names, so the grid must have columns with exactly these
        /// names, or reading the first row throws.
        /// </summary>
        private const string COL_NUMERO     = "gstxtnumero";
        private const string COL_NUMERODOC  = "gstxtnumerodoc";
        private const string COL_MONTOABONO = "gstxtmontoabono";
        private const string COL_ELIMINAR   = "gschkelimin";

        /// <summary>
        /// Extrae todos los documentos del grid que NO están marcados para eliminar.
        /// </summary>
        public static List<FilaDocumentoCobro> LeerGridDocumentos(DataGridView grid)
        {
            var docs = new List<FilaDocumentoCobro>();

            for (int i = 0; i < grid.Rows.Count; i++)
            {
                var fila = grid.Rows[i];

                // Saltar filas marcadas para eliminar
                bool eliminar = false;
                // Only a cell whose value prints as True counts as marked, so a checkbox value of
                // true skips the row, while null or false keeps it.
                if (fila.Cells[COL_ELIMINAR].Value?.ToString() == "True")
                    eliminar = true;
                if (eliminar)
                    continue;

                string tipoDoc = fila.Cells[COL_TIPODOC].FormattedValue?.ToString()?.Trim();
                string numeroStr = fila.Cells[COL_NUMERO].FormattedValue?.ToString()?.Trim();
                string numeroDoc = fila.Cells[COL_NUMERODOC].FormattedValue?.ToString()?.Trim() ?? "";
                string montoStr  = fila.Cells[COL_MONTOABONO].FormattedValue?.ToString()?.Trim();

                // A row with no tipo, or with a numero that is not an integer, is dropped without
                // notice; this also drops blank rows such as the grid's empty new-row line.
                if (string.IsNullOrEmpty(tipoDoc)
                    || string.IsNullOrEmpty(numeroStr)
                    || !int.TryParse(numeroStr, out int numero))
                    continue;

                // Commas become dots and the text is parsed with the invariant culture, so 1250,50
                // and 1250.50 both read as 1250.50; text that cannot be parsed drops the row.
                if (!decimal.TryParse(montoStr?.Replace(",", "."),
                    System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out decimal monto))
                    continue;

                // Zero and negative amounts are dropped, so only positive payments are checked.
                if (monto <= 0)
                    continue;

                docs.Add(new FilaDocumentoCobro
                {
                    TipoDoc    = tipoDoc,
                    Numero     = numero,
                    NueroDoc   = numeroDoc,
                    MontoAbono = monto
                });
            }

            return docs;
        }

        /// <summary>
        /// Llama al procedimiento SQL usando tabla temporal
        /// y retorna el resultado de la verificación.
        /// 
        /// Uso:
        ///     var docs = LeerGridDocumentos(grdDocumentos);
        ///     var resultado = Verificar(docs, codempresa, codcobro);
        /// </summary>
        public static ResultadoVerificacionCobro Verificar(
            List<FilaDocumentoCobro> documentos,
            int codempresa,
            int codcobro)
        {
            // An empty result has no errors, so EsValido is true when no documents are passed.
            var resultado = new ResultadoVerificacionCobro();

            if (documentos == null || documentos.Count == 0)
                return resultado;

            DBAccess.DBDatos db = new DBAccess.DBDatos();

            // 1. Crear tabla temporal de verificación. La tabla global es la misma para todas las
            //    sesiones, así que los pasos 1 a 4 van en un solo lote y una transacción con un
            //    bloqueo de aplicación: otra verificación espera a que esta termine.
            string sqlCrear = "BEGIN TRAN; " +
                              "EXEC sp_getapplock @Resource = 'TmpDetalleCobroVerif', @LockMode = 'Exclusive'; " +
                              "IF OBJECT_ID('tempdb..##TmpDetalleCobroVerif') IS NOT NULL " +
                              "    DROP TABLE ##TmpDetalleCobroVerif; " +
                              "CREATE TABLE ##TmpDetalleCobroVerif (" +
                              "    tipodoc    VARCHAR(10), " +
                              "    numero     INT, " +
                              "    numerodoc  VARCHAR(50), " +
                              "    montoabono DECIMAL(18,2), " +
                              "    codempresa INT);";
            // The whole check, from BEGIN TRAN to COMMIT, goes out as one string in a single
            // DatosTablaDS call, so it runs in one transaction. The application lock is owned by
            // that transaction and is released by the COMMIT.
            string lote = sqlCrear;

            // 2. Insertar cada documento
            foreach (var doc in documentos)
            {
                // ToString follows the current culture, so a comma decimal separator is turned
                // into a dot for the SQL literal; 150,75 is sent as 150.75.
                string montoStr = doc.MontoAbono.ToString().Replace(",", ".");
                string sqlInsert = "INSERT INTO ##TmpDetalleCobroVerif (tipodoc, numero, numerodoc, montoabono, codempresa) " +
                                   $"VALUES ('{doc.TipoDoc?.Replace("'", "''")}', {doc.Numero}, '{doc.NueroDoc?.Replace("'", "''")}', " +
                                   $"{montoStr}, {codempresa});";
                // Each document adds one INSERT to the batch. The EXEC below passes only
                // codempresa and codcobro, so the documents reach the procedure only through this
                // table.
                lote += sqlInsert;
            }

            // 3. Ejecutar SP de verificación y obtener el resultado
            // 4. Limpiar tabla temporal
            DataSet ds = db.DatosTablaDS(lote + $"EXEC dbo.spVerificarSaldoCobro {codempresa}, {codcobro}; " +
                               "IF OBJECT_ID('tempdb..##TmpDetalleCobroVerif') IS NOT NULL " +
                               "DROP TABLE ##TmpDetalleCobroVerif; COMMIT;");

            // 5. Procesar resultados
            if (ds != null && ds.Tables.Count > 0)
            {
                // Only the first result table is read. Each row must carry tipodoc, numero,
                // numerodoc, saldoActual, montoAbono, abonoAnterior, saldoResultante, error and
                // mensaje, and a null numeric value makes Parse throw.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var item = new ResultadoVerificacionDocumento
                    {
                        TipoDoc        = row["tipodoc"].ToString(),
                        Numero         = int.Parse(row["numero"].ToString()),
                        NueroDoc       = row["numerodoc"].ToString(),
                        SaldoActual    = decimal.Parse(row["saldoActual"].ToString()),
                        MontoAbono     = decimal.Parse(row["montoAbono"].ToString()),
                        AbonoAnterior  = decimal.Parse(row["abonoAnterior"].ToString()),
                        SaldoResultante = decimal.Parse(row["saldoResultante"].ToString()),
                        CodigoError    = int.Parse(row["error"].ToString()),
                        Mensaje        = row["mensaje"].ToString()
                    };

                    if (item.TieneError)
                        resultado.Errores.Add(item);
                    resultado.TodosLosDocumentos.Add(item);
                }
            }

            return resultado;
        }

        /// <summary>
        /// Verificación local (sin SP), consultando directamente
        /// los saldos de cada documento.
        /// </summary>
        public static ResultadoVerificacionCobro VerificarLocal(
            List<FilaDocumentoCobro> documentos,
            int codempresa,
            int codcobro)
        {
            var resultado = new ResultadoVerificacionCobro();

            if (documentos == null || documentos.Count == 0)
                return resultado;

            // Each document costs one Documcc query, plus one DetalleCobroDocumcc query when
            // codcobro is positive.
            DBAccess.DBDatos db = new DBAccess.DBDatos();

            foreach (var doc in documentos)
            {
                // Obtener saldo y estado actual
                DataRow drSaldo = db.RegistroTabla(
                    "SELECT TOP 1 saldo, status, totalneto FROM Documcc " +
                    $"WHERE tipodoc='{doc.TipoDoc?.Replace("'", "''")}' AND numero={doc.Numero} " +
                    $"AND codempresa={codempresa}");

                var res = new ResultadoVerificacionDocumento
                {
                    TipoDoc    = doc.TipoDoc,
                    Numero     = doc.Numero,
                    NueroDoc   = doc.NueroDoc,
                    MontoAbono = doc.MontoAbono
                };

                // A missing document gets code 3 and skips the remaining checks; its SaldoActual
                // stays 0.
                if (drSaldo == null)
                {
                    res.CodigoError = 3;
                    res.Mensaje = $"El documento {doc.TipoDoc} #{doc.Numero} no existe en el sistema.";
                    resultado.Errores.Add(res);
                    resultado.TodosLosDocumentos.Add(res);
                    continue;
                }

                string status = drSaldo["status"].ToString();
                decimal saldo = decimal.Parse(drSaldo["saldo"].ToString());
                decimal totalNeto = decimal.Parse(drSaldo["totalneto"].ToString());

                res.SaldoActual = saldo;

                // Status ANU gives code 2 before any amount is compared.
                if (status == "ANU")
                {
                    res.CodigoError = 2;
                    res.Mensaje = $"El documento {doc.TipoDoc} #{doc.Numero} está ANULADO.";
                    resultado.Errores.Add(res);
                    resultado.TodosLosDocumentos.Add(res);
                    continue;
                }

                // Obtener abono anterior
                decimal abonoAnterior = 0m;
                // A positive codcobro marks a saved cobro. Its earlier payment on this document is
                // added back to the balance so that it is not counted twice. If no row is found,
                // abonoAnterior stays 0, and an unparsable value also leaves it at 0 because
                // TryParse sets it to 0 on failure.
                if (codcobro > 0)
                {
                    DataRow drAbono = db.RegistroTabla(
                        "SELECT ISNULL(montoabono,0) as montoabono FROM DetalleCobroDocumcc " +
                        $"WHERE codcobro={codcobro} AND tipodoc='{doc.TipoDoc?.Replace("'", "''")}' " +
                        $"AND numero={doc.Numero} AND codempresa={codempresa}");
                    if (drAbono != null)
                        decimal.TryParse(drAbono["montoabono"].ToString(), out abonoAnterior);
                }

                res.AbonoAnterior = abonoAnterior;
                // Example: with saldo 100, abonoAnterior 30 and MontoAbono 120, the result is 10
                // and the document passes. MontoAbono 150 leaves -20 and gives code 1, with the
                // message showing 130 available.
                res.SaldoResultante = saldo + abonoAnterior - doc.MontoAbono;

                if (res.SaldoResultante < 0)
                {
                    res.CodigoError = 1;
                    res.Mensaje = $"El abono de {doc.MontoAbono:N2} supera el saldo disponible " +
                                  $"de {(saldo + abonoAnterior):N2}. " +
                                  $"Saldo resultante: {res.SaldoResultante:N2}.";
                    resultado.Errores.Add(res);
                }

                // Documents with code 1 fall through to here, so, like all the others, they end up
                // in both lists.
                resultado.TodosLosDocumentos.Add(res);
            }

            return resultado;
        }
    }
}
