using System;

namespace Entidades.Client
{
    /// <summary>
    /// Conversión a moneda con 2 decimales de los importes de arqueo expuestos como <c>double</c>.
    /// </summary>
    public static class ImportesArqueo
    {
        public static decimal Decimal2(double valor)
        {
            if (double.IsNaN(valor) || double.IsInfinity(valor))
            {
                throw new InvalidOperationException(
                    "Importe de arqueo no representable.");
            }

            return Math.Round((decimal)valor, 2, MidpointRounding.AwayFromZero);
        }
    }
}
