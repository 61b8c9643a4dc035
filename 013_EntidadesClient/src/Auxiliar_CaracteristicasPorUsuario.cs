/*
 * Holds the five values usuario, form, control, sino and codempresa, and sends them to the
 * Auxiliar_CaracteristicasPorUsuario service reached through ServiceLocator, either blocking or
 * async. Both forms copy all five properties into a new
 * Auxiliar_CaracteristicasPorUsuarioAgregarDto, so a property added here must be mapped in both.
 */
using System;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Auxiliar_CaracteristicasPorUsuario
    {
        public string usuario { get; set; } = "";
        public string form { get; set; } = "";
        public string control { get; set; } = "";
        public int sino { get; set; }
        public int codempresa { get; set; }

        public Auxiliar_CaracteristicasPorUsuario() { }

        public void Agregar()
        {
            // Blocks the calling thread until the call ends. GetResult rethrows the original
            // exception instead of wrapping it in AggregateException.
            ServiceLocator.Auxiliar_CaracteristicasPorUsuario
                .Agregar(new Contracts.Dtos.Auxiliar_CaracteristicasPorUsuarioAgregarDto
                {
                    usuario = usuario,
                    form = form,
                    control = control,
                    sino = sino,
                    codempresa = codempresa
                })
                .GetAwaiter().GetResult();
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.Auxiliar_CaracteristicasPorUsuario
                .Agregar(new Contracts.Dtos.Auxiliar_CaracteristicasPorUsuarioAgregarDto
                {
                    usuario = usuario,
                    form = form,
                    control = control,
                    sino = sino,
                    codempresa = codempresa
                })
                .ConfigureAwait(false);
        }
    }
}
