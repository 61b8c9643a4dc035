/*
 * Holds one company's electronic-invoicing settings, which start at built-in defaults until
 * loaded. It moves them to and from EmpresaFEparametrosDto through the
 * ServiceLocator.EmpresaFEparametros service. Loading calls Obtener and then CopyFrom,
 * asynchronously through CreateAsync or ObtenerAsync, or blocking in the int constructor. Saving
 * builds a DTO with ToDto and calls Guardar, which blocks in Guardar() and is awaited or returned
 * as a task in the async variants.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Parámetros de facturación electrónica por empresa, resueltos vía ServiceLocator.
    /// </summary>
    public class EmpresaFEparametros
    {
        /// <summary>
        /// Performs the same save as GuardarAsync, but awaits the service task here instead of
        /// returning it.
        /// </summary>
        public async Task GuardarLegacyAsync()
        {
            await ServiceLocator.EmpresaFEparametros.Guardar(ToDto()).ConfigureAwait(false);
        }

        private async Task InitializeFromApiAsync1(int pCodempresa)
        {
            var dto = await ServiceLocator.EmpresaFEparametros.Obtener(pCodempresa).ConfigureAwait(false);
            CopyFrom(dto);
        }

        /// <summary>
        /// Lets callers load asynchronously, since a constructor cannot await.
        /// </summary>
        public static async Task<EmpresaFEparametros> CreateAsync(int pCodempresa)
        {
            var instance = new EmpresaFEparametros();
            await instance.InitializeFromApiAsync1(pCodempresa).ConfigureAwait(false);
            return instance;
        }

        private EmpresaFEparametrosDto ToDto()
        {
            // usuarioModificacion is sent but never copied back by CopyFrom, so it keeps whatever
            // value the caller set.
            return new EmpresaFEparametrosDto
            {
                Codempresa = this.codempresa,
                ModoAutorizacion = this.modoAutorizacion,
                BAutoAutoriza = this.bAutoAutoriza,
                MinutosSuspenso = this.minutosSuspenso,
                HoraCorteAutomatico = this.horaCorteAutomatico,
                MinutosReintentoSri = this.minutosReintentoSri,
                EnviaCorreoAuto = this.enviaCorreoAuto,
                Activo = this.activo,
                UsuarioModificacion = this.usuarioModificacion
            };
        }

        private void CopyFrom(EmpresaFEparametrosDto dto)
        {
            // A null DTO leaves every property unchanged. On a new instance that means the
            // defaults, such as minutosSuspenso 60 and horaCorteAutomatico 22.
            if (dto == null) return;
            this.codempresa = dto.Codempresa;
            this.modoAutorizacion = dto.ModoAutorizacion;
            this.bAutoAutoriza = dto.BAutoAutoriza;
            this.minutosSuspenso = dto.MinutosSuspenso;
            this.horaCorteAutomatico = dto.HoraCorteAutomatico;
            this.minutosReintentoSri = dto.MinutosReintentoSri;
            this.enviaCorreoAuto = dto.EnviaCorreoAuto;
            this.activo = dto.Activo;
        }

        public int codempresa { get; set; }
        public string modoAutorizacion { get; set; } = "A";
        public bool bAutoAutoriza { get; set; } = true;
        public int minutosSuspenso { get; set; } = 60;
        public int horaCorteAutomatico { get; set; } = 22;
        public int minutosReintentoSri { get; set; } = 15;
        public bool enviaCorreoAuto { get; set; } = true;
        public bool activo { get; set; } = true;
        public string usuarioModificacion { get; set; }

        public EmpresaFEparametros()
        {
        }

        public EmpresaFEparametros(int pCodempresa)
        {
            // Blocks the calling thread until the service answers. Async code has CreateAsync and
            // ObtenerAsync instead.
            var dto = ServiceLocator.EmpresaFEparametros.Obtener(pCodempresa).GetAwaiter().GetResult();
            CopyFrom(dto);
        }

        public static async Task<EmpresaFEparametros> ObtenerAsync(int pCodempresa)
        {
            var resultado = new EmpresaFEparametros();
            var dto = await ServiceLocator.EmpresaFEparametros.Obtener(pCodempresa).ConfigureAwait(false);
            resultado.CopyFrom(dto);
            return resultado;
        }

        public void Guardar()
        {
            // Blocks until the save finishes. GetResult rethrows the save's exception directly,
            // not wrapped in AggregateException.
            ServiceLocator.EmpresaFEparametros.Guardar(ToDto()).GetAwaiter().GetResult();
        }

        public Task GuardarAsync()
        {
            // ToDto runs at call time, so property changes made afterwards do not affect this
            // save.
            return ServiceLocator.EmpresaFEparametros.Guardar(ToDto());
        }
    }
}
