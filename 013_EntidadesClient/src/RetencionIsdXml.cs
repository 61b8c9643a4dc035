/*
 * Wraps a RetencionIsdXmlApiClient and passes parsing, saving, monthly listing and single-record
 * lookups straight through to it. It adds no logic of its own and returns the client's task as is.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public sealed class RetencionIsdXml
    {
        private readonly RetencionIsdXmlApiClient _api;

        /// <summary>
        /// The public constructor builds its own client. The internal one lets code in the same
        /// assembly supply a client, and stores it without a null check.
        /// </summary>
        public RetencionIsdXml() : this(new RetencionIsdXmlApiClient()) { }

        internal RetencionIsdXml(RetencionIsdXmlApiClient api)
            => _api = api;

        public Task<RetencionIsdXmlComprobanteDto> ParsearAsync(int codempresa, string contenidoXml)
            => _api.Parsear(codempresa, contenidoXml);

        public Task<RetencionIsdXmlResultadoGuardadoDto> GuardarAsync(int codempresa, string contenidoXml, string idempotencyKey)
            => _api.Guardar(codempresa, contenidoXml, idempotencyKey);

        public Task<List<RetencionIsdXmlListaDto>> ConsultarAsync(int codempresa, int anio, int mes)
            => _api.Consultar(codempresa, anio, mes);

        public Task<RetencionIsdXmlObtenerDto> ObtenerAsync(int codempresa, int idRetencionIsd)
            => _api.Obtener(codempresa, idRetencionIsd);
    }
}
