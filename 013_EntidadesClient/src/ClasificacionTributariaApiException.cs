using System;
using System.Net;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class ClasificacionTributariaApiException : Exception
    {
        public HttpStatusCode Status { get; }

        public ClasificacionTributariaErrorDto Error { get; }
    }
}
