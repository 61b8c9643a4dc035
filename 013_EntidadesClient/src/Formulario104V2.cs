using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Versión v2 del formulario 104 (IVA, SRI Ecuador). Calcula el formulario
    /// invocando la API vía <see cref="ServiceLocator.FormulariosSri"/>.
    /// </summary>
    public class Formulario104V2
    {
        /// <summary>Calcula el formulario 104 (IVA) — endpoint principal.</summary>
        public Task<Formulario104ResultDto> Calcular(Formulario104RequestDto request)
            => ServiceLocator.FormulariosSri.Calcular104(request);

        /// <summary>Sobrecarga de conveniencia con parámetros sueltos.</summary>
        public Task<Formulario104ResultDto> Calcular(int codempresa, int mes, int anio,
            decimal creditoAntAdq, decimal creditoAntRet, decimal pagoPrevio,
            decimal? ventas0BrutoConCredito, decimal? ventas0NcConCredito)
            => ServiceLocator.FormulariosSri.Calcular104(new Formulario104RequestDto
            {
                Codempresa            = codempresa,
                Mes                   = mes,
                Anio                  = anio,
                CreditoAntAdq         = creditoAntAdq,
                CreditoAntRet         = creditoAntRet,
                PagoPrevio            = pagoPrevio,
                Ventas0BrutoConCredito= ventas0BrutoConCredito,
                Ventas0NcConCredito   = ventas0NcConCredito
            });
    }
}
