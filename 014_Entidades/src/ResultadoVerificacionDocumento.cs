using System.Collections.Generic;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Resultado de la verificación de abonos contra saldos.
    /// </summary>
    public class ResultadoVerificacionDocumento
    {
        /// <summary>Tipo del documento.</summary>
        public string TipoDoc { get; set; }

        /// <summary>Número del documento.</summary>
        public int Numero { get; set; }

        /// <summary>Número visible del documento (ej: N° de factura).</summary>
        public string NueroDoc { get; set; }

        /// <summary>Saldo actual en Documcc (BD).</summary>
        public decimal SaldoActual { get; set; }

        /// <summary>Monto de abono que se intenta aplicar en este momento.</summary>
        public decimal MontoAbono { get; set; }

        /// <summary>
        /// Abono exitente en el cobro guardado (si es un cobro existente).
        /// 0 si es nuevo.
        /// </summary>
        public decimal AbonoAnterior { get; set; }

        /// <summary>Saldo que quedaría después de aplicar el abono.</summary>
        public decimal SaldoResultante { get; set; }

        /// <summary>
        /// Código de error (0=ok, 1=saldo insuficiente, 2=anulado, 3=no existe).
        /// </summary>
        public int CodigoError { get; set; }

        /// <summary>Descripción del error (para mostrar en MessageBox).</summary>
        public string Mensaje { get; set; }

        /// <summary>Indica si hay error de saldo (no es solo advertencia).</summary>
        public bool TieneError => CodigoError > 0;

        /// <summary>
        /// Builds user-facing text from CodigoError. Only code 1 includes Mensaje. Codes 0 and any
        /// unlisted code return an empty string.
        /// </summary>
        public string DescripcionError()
        {
            switch (CodigoError)
            {
                case 1: return $"⚠ Saldo insuficiente en {TipoDoc} #{Numero}: {Mensaje}";
                case 2: return $"✖ Documento {TipoDoc} #{Numero} está ANULADO.";
                case 3: return $"✖ Documento {TipoDoc} #{Numero} no existe en el sistema.";
                default: return string.Empty;
            }
        }
    }

    /// <summary>
    /// Colección de resultados de verificación para todos los documentos
    /// de un cobro.
    /// </summary>
    public class ResultadoVerificacionCobro
    {
        /// <summary>Lista de errores encontrados.</summary>
        public List<ResultadoVerificacionDocumento> Errores { get; } = new List<ResultadoVerificacionDocumento>();

        /// <summary>
        /// Todos los documentos verificados (incluyendo los que sí tienen saldo).
        /// </summary>
        public List<ResultadoVerificacionDocumento> TodosLosDocumentos { get; } = new List<ResultadoVerificacionDocumento>();

        /// <summary>True si NO hay ningún error.</summary>
        public bool EsValido => Errores.Count == 0;

        /// <summary>
        /// Mensaje resumen con todos los errores.
        /// </summary>
        public string MensajeResumen()
        {
            if (EsValido)
                return "Verificación correcta. Todos los saldos son válidos.";

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("No se puede guardar el cobro. Se encontraron los siguientes problemas:");
            sb.AppendLine();

            // Each error becomes a bullet line under the heading, in the order the errors were
            // added.
            foreach (var item in Errores)
            {
                sb.AppendLine($"  • {item.DescripcionError()}");
            }

            return sb.ToString();
        }
    }
}
