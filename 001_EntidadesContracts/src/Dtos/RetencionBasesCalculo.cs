/*
 * Checks proposed withholding lines against the limits of one document. Validar recomputes each
 * line's amount with CalcularRetenido and stops at the first bad line. Otherwise it adds each
 * accepted line onto the prior totals, then compares the sums with the IVA and renta limits.
 * Failures come back as a code string plus a message in the out parameter, not as exceptions, and
 * an empty code means acceptance. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Reglas puras de la retencion multiple (ISLR + IVA) sobre pagos: calculo del
    /// retenido, validaciones por documento y consolidacion de bases. Sin estado ni
    /// acceso a datos.
    /// </summary>
    public static class RetencionBasesCalculo
    {
        /// <summary>Monto retenido = base imponible * porcentaje / 100, redondeado a 2 decimales.</summary>
        public static decimal CalcularRetenido(decimal baseImponible, decimal porcentaje)
            => Math.Round(baseImponible * porcentaje / 100m, 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Valida un conjunto de retenciones propuestas contra el documento y las bases
        /// previas. Devuelve codigo y mensaje claros (sin valores negativos ni excesos).
        /// </summary>
        public static string Validar(
            IEnumerable<CompraRetencionLineaDto> lineas,
            Func<string, bool> esIva,
            decimal baseRenta,
            decimal baseIva,
            decimal baseRentaPrevia,
            decimal baseIvaPrevia,
            decimal retenidoIvaPrevio,
            out string error)
        {
            // error is set first so the out parameter is assigned on every return path, including
            // success, where it stays empty.
            error = "";
            // The totals start from the prior values so that the limits below cover lines already
            // recorded as well as the ones proposed now.
            var baseRentaAcum = baseRentaPrevia;
            var baseIvaAcum = baseIvaPrevia;
            var retenidoIvaAcum = retenidoIvaPrevio;

            try
            {
                foreach (var linea in lineas)
                {
                    // A null line or any negative amount stops validation at that line, and later
                    // lines are not examined.
                    if (linea == null || linea.MontoObjeto < 0 || linea.PorcRetenido < 0 || linea.MontoRetenido < 0)
                    {
                        error = "La base, el porcentaje y el retenido deben ser valores no negativos.";
                        return "RETENCIONP_DETALLE_INVALIDO";
                    }

                    // esIva is called once per line. Any exception it throws, other than
                    // OverflowException, reaches the caller.
                    var iva = esIva(linea.Codconcepto);
                    // Only IVA lines are capped at 100; a non-IVA rate above 100 passes this step.
                    if (iva && linea.PorcRetenido > 100)
                    {
                        error = "El porcentaje de retencion de IVA no puede superar el 100 %.";
                        return "RETENCIONP_IVA_EXCEDE";
                    }

                    // Example: base 333.33 at rate 3 gives 9.9999, which rounds to 10.00. A stated
                    // retenido of 10.01 differs by exactly 0.01 and passes, while 10.02 fails.
                    var esperado = CalcularRetenido(linea.MontoObjeto, linea.PorcRetenido);
                    if (Math.Abs(esperado - linea.MontoRetenido) > 0.01m)
                    {
                        error = $"El retenido del concepto {linea.Codconcepto} no coincide con base por porcentaje: corresponde {esperado:n2}.";
                        return "RETENCIONP_MONTO_RETENIDO_NO_COINCIDE";
                    }

                    // The recomputed esperado is added, not the stated MontoRetenido, so the
                    // tolerance above does not build up across lines.
                    if (iva)
                    {
                        baseIvaAcum += linea.MontoObjeto;
                        retenidoIvaAcum += esperado;
                    }
                    else
                    {
                        baseRentaAcum += linea.MontoObjeto;
                    }
                }

                // Every line has been added before either limit is checked. Example: with baseIva
                // 500, prior IVA bases of 300 and a new IVA line of 250, baseIvaAcum is 550 and
                // the method returns the IVA code. retenidoIvaAcum is also held to baseIva.
                if (baseIvaAcum > baseIva || retenidoIvaAcum > baseIva)
                {
                    error = $"IVA del documento: {baseIva:n2}. Bases de IVA intentadas: {baseIvaAcum:n2}; IVA retenido intentado: {retenidoIvaAcum:n2}, incluidas otras retenciones activas.";
                    return "RETENCIONP_IVA_EXCEDE";
                }

                // Renta is checked only after IVA passes, so a call that exceeds both limits
                // reports the IVA code.
                if (baseRentaAcum > baseRenta)
                {
                    error = $"Base de renta del documento: {baseRenta:n2}. Bases intentadas: {baseRentaAcum:n2}, incluidas otras retenciones activas.";
                    return "RETENCIONP_BASE_RENTA_EXCEDE";
                }
            }
            catch (OverflowException)
            {
                // Decimal multiplication or addition beyond its range throws OverflowException,
                // which is reported here with the same code as a malformed line.
                error = "Los importes de la retencion exceden el rango admitido.";
                return "RETENCIONP_DETALLE_INVALIDO";
            }

            // An empty code means every line and both totals passed.
            return "";
        }
    }
}
