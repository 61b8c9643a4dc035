using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Wrapper WinForms para el pre-rol de horas extras simplificado.
    ///
    /// Consume la API remota via IRhHorasExtraSimpleService.
    /// </summary>
    public class RhHorasExtraSimple
    {
        private readonly IRhHorasExtraSimpleService _service;

        /// <summary>Constructor sin parametros — usa cliente HTTP por defecto.</summary>
        public RhHorasExtraSimple() : this(new RhHorasExtraSimpleApiClient(null))
        {
        }

        public RhHorasExtraSimple(IRhHorasExtraSimpleService service)
        {
            _service = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>Vista previa: marcaciones + matches (sin grabar).</summary>
        public Task<List<RhHorasExtraSimplePreviewDto>> ObtenerPreviewAsync(
            RhHorasExtraSimplePreviewInputDto input)
            => _service.ObtenerPreviewAsync(input);

        /// <summary>Lee el catalogo de reglas por area.</summary>
        public Task<List<RhReglaHoraExtraSimpleAreaDto>> ObtenerReglasAsync(int codempresa)
            => _service.ObtenerReglasAsync(codempresa);

        /// <summary>Guarda/actualiza las reglas por area.</summary>
        public Task GuardarReglasAsync(RhReglaHoraExtraSimpleGuardarInputDto input)
            => _service.GuardarReglasAsync(input);

        /// <summary>Procesa el periodo.</summary>
        public Task<RhHorasExtraSimpleProcesarResultDto> ProcesarAsync(
            RhHorasExtraSimpleProcesarInputDto input)
            => _service.ProcesarAsync(input);

        /// <summary>Lista lo ya registrado.</summary>
        /// <param name="codempresa">Codigo de empresa.</param>
        /// <param name="desde">Fecha minima.</param>
        /// <param name="hasta">Fecha limite.</param>
        public Task<GalvefenTablaDto> ObtenerRegistradasAsync(int codempresa, DateTime desde, DateTime hasta)
            => _service.ObtenerRegistradasAsync(codempresa, desde, hasta);

        /// <summary>Extras registradas pendientes para el rol hasta <paramref name="fechaCorte"/>.</summary>
        public Task<RhHorasExtraRolPendienteDto> ObtenerPendienteRolAsync(int codempresa, DateTime fechaCorte)
            => _service.ObtenerPendienteRolAsync(codempresa, fechaCorte);
    }
}
