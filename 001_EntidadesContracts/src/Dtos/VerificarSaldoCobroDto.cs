/*
 * Defines the request and result of a balance check for a cobro. The input lists documents with a
 * montoabono under one codcobro. The result holds a hayErrores flag and per-document rows with
 * saldo figures and an error code. MensajeResumen turns those rows into a single readable message.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Entidades.Contracts.Dtos
{
    public class VerificarSaldoCobroInputDto
    {
        public Int32 codempresa { get; set; }
        public Int32 codcobro { get; set; }
        public List<VerificarSaldoDocItemDto> documentos { get; set; } = new List<VerificarSaldoDocItemDto>();
    }

    public class VerificarSaldoDocItemDto
    {
        public Int32 numero { get; set; }
        public String tipodoc { get; set; } = "";
        public String numerodoc { get; set; } = "";
        public Decimal montoabono { get; set; }
    }

    public class VerificarSaldoCobroResultDto
    {
        public Boolean hayErrores { get; set; }
        public List<VerificarSaldoDocResultDto> errores { get; set; } = new List<VerificarSaldoDocResultDto>();

        /// <summary>
        /// Returns the success text when hayErrores is false, when errores is null, or when it is
        /// empty. Rows present while hayErrores is false are therefore not reported.
        /// </summary>
        public String MensajeResumen()
        {
            if (!hayErrores || errores == null || errores.Count == 0)
            {
                return "Verificacion correcta. Todos los saldos son validos.";
            }

            // Otherwise it builds a heading and a blank line, then one line per entry in list
            // order, each starting with two spaces and a dash and ending with Environment.NewLine.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("No se puede guardar el cobro. Se encontraron los siguientes problemas:");
            sb.AppendLine();

            foreach (var err in errores)
            {
                String mensajePersonalizado = "";
                // Codes 1 to 3 build their own text from tipodoc and numero, and only code 1
                // appends mensaje. Any other code, 0 included, prints mensaje alone. Example:
                // error 2 with tipodoc FAC and numero 15 gives Documento FAC #15 esta ANULADO.
                switch (err.error)
                {
                    case 1:
                        mensajePersonalizado = "Saldo insuficiente en " + err.tipodoc + " #" + err.numero + ": " + err.mensaje;
                        break;
                    case 2:
                        mensajePersonalizado = "Documento " + err.tipodoc + " #" + err.numero + " esta ANULADO.";
                        break;
                    case 3:
                        mensajePersonalizado = "Documento " + err.tipodoc + " #" + err.numero + " no existe en el sistema.";
                        break;
                    default:
                        mensajePersonalizado = err.mensaje;
                        break;
                }
                sb.AppendLine("  - " + mensajePersonalizado);
            }

            return sb.ToString();
        }
    }

    public class VerificarSaldoDocResultDto
    {
        public Int32 numero { get; set; }
        public String tipodoc { get; set; } = "";
        public String numerodoc { get; set; } = "";
        public Decimal saldoActual { get; set; }
        public Decimal montoAbono { get; set; }
        public Decimal abonoAnterior { get; set; }
        public Decimal saldoResultante { get; set; }
        public Int32 error { get; set; } // 0=ok, 1=saldo insuficiente, 2=anulado, 3=no existe
        public String mensaje { get; set; } = "";
    }
}
