/*
 * Holds the HTTP status and parsed error body of a failed tax-classification API call, using the
 * error's Title as the message when an error is given.
 */
using System;
using System.Net;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class ClasificacionTributariaApiException : Exception
    {
        public HttpStatusCode Status { get; }

        public ClasificacionTributariaErrorDto Error { get; }

        public ClasificacionTributariaApiException(HttpStatusCode status, ClasificacionTributariaErrorDto error)
            : base(error?.Title)
        {
            Status = status;
            Error = error;
        }
    }
}
