/*
 * Feeds small CSV files through ExtractoParser.ParsearArchivo with a template whose column numbers
 * start at 1. It checks how the type column sets each row's sign and how a malformed line is
 * reported. Each file gets a random name in the temp folder, is written as UTF-8 without a byte
 * order mark, and is deleted in finally even when an assertion fails.
 */
using System.IO;
using System.Linq;
using System.Text;
using Entidades;
using Xunit;

namespace Bradaren.Tests
{
    public class EntidadesTests
    {
        // Con la marca de débito por omisión ("D"), un CREDITO no es débito y una NOTA DE DEBITO sí.
        [Fact]
        public void Extracto_con_columna_tipo_no_toma_un_credito_como_debito()
        {
            string ruta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            File.WriteAllText(ruta, "fecha,documento,descripcion,monto,tipo\n"
                + "03/02/2025,1,Transferencia,10.00,CREDITO\n"
                + "03/02/2025,2,Cheque,5.00,D\n"
                + "03/02/2025,3,Comision,1.00,NOTA DE DEBITO\n"
                + "03/02/2025,4,Deposito,2.00,NOTA DE CREDITO\n", new UTF8Encoding(false));
            try
            {
                var plantilla = new ExtractoBancoPlantilla
                {
                    modomonto = 'T', colfecha = 1, coldocumento = 2, coldescripcion = 3, colmonto = 4, coltipo = 5
                };
                var filas = ExtractoParser.ParsearArchivo(ruta, plantilla, 'O').filas;
                // Trace: CREDITO is '+', D is '-', NOTA DE DEBITO is '-' because it is a debit,
                // and NOTA DE CREDITO is '+'.
                Assert.Equal(new[] { '+', '-', '-', '+' }, filas.Select(f => f.operacion).ToArray());
            }
            finally
            {
                File.Delete(ruta);
            }
        }

        // Una línea con comillas desparejadas queda como fila con error y no corre la numeración.
        [Fact]
        public void Extracto_con_linea_mal_formada_la_cuenta_como_error()
        {
            string ruta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            File.WriteAllText(ruta, "fecha,documento,descripcion,monto,tipo\n"
                + "03/02/2025,1,Transferencia,10.00,CREDITO\n"
                + "03/02/2025,2,\"Tubo 2\" PVC\",5.00,D\n"
                + "03/02/2025,3,Comision,1.00,D\n", new UTF8Encoding(false));
            try
            {
                var plantilla = new ExtractoBancoPlantilla
                {
                    modomonto = 'T', colfecha = 1, coldocumento = 2, coldescripcion = 3, colmonto = 4, coltipo = 5
                };
                var resultado = ExtractoParser.ParsearArchivo(ruta, plantilla, 'O');
                // Three data lines give two parsed rows plus one error row. The error row is still
                // returned in filas.
                Assert.Equal(2, resultado.filasok);
                Assert.Equal(1, resultado.filaserror);
                Assert.Equal(new[] { 2, 3, 4 }, resultado.filas.Select(f => f.nrofila).ToArray());
                // The error row sits at index 1 and must carry a non-empty errorparseo.
                Assert.NotEqual("", resultado.filas[1].errorparseo);
            }
            finally
            {
                File.Delete(ruta);
            }
        }
    }
}
