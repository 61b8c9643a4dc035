/*
 * Exposes the retention simulation and the annual declaration calls through an
 * IRhIRRetencionService, passing every argument and returned task straight through. The
 * parameterless constructor wires in RhIRRetencionApiClient; the other accepts any implementation
 * and rejects null, so _service is never null afterwards.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Threading.Tasks;

namespace Entidades.Client;

public class RhIRRetencion
{
    private readonly IRhIRRetencionService _service;

    public RhIRRetencion()
        : this(new RhIRRetencionApiClient())
    {
    }

    public RhIRRetencion(IRhIRRetencionService service)
    {
        _service = service ?? throw new ArgumentNullException(nameof(service));
    }

    public Task<RhIRSimulacionResultDto> SimularAsync(RhIRSimulacionInputDto input)
    {
        return _service.SimularAsync(input);
    }

    public Task<RhIRDeclaracionAnualDto> ObtenerDeclaracionAsync(int codempresa, string codempleado, int anio)
    {
        return _service.ObtenerDeclaracionAsync(codempresa, codempleado, anio);
    }

    public Task<RhIRDeclaracionAnualDto> GuardarDeclaracionAsync(RhIRDeclaracionAnualDto input)
    {
        return _service.GuardarDeclaracionAsync(input);
    }
}
