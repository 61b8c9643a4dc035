using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Versión v2 del formulario 103 (SRI Ecuador). Calcula el formulario
    /// invocando la API vía <see cref="ServiceLocator.FormulariosSri"/>.
    /// </summary>
    public class Formulario103V2
    {
        /// <summary>Calcula el formulario 103 con el request dado (invocando la API).</summary>
        public Task<Formulario103ResultDto> Calcular(Formulario103RequestDto request)
            => ServiceLocator.FormulariosSri.Calcular103(request);

        /// <summary>Sobrecarga de conveniencia con parámetros sueltos.</summary>
        public Task<Formulario103ResultDto> Calcular(int codempresa, int mes, int anio,
            decimal pagoPrevio, decimal interesMora, decimal multa)
            => ServiceLocator.FormulariosSri.Calcular103(new Formulario103RequestDto
            {
                Codempresa = codempresa,
                Mes        = mes,
                Anio       = anio,
                PagoPrevio = pagoPrevio,
                InteresMora= interesMora,
                Multa      = multa
            });
    }
}
