/*
 * Request and result shapes for saving a company's destination-account mappings as one batch. Each
 * item pairs a country code with an origin and a destination account. Items starts empty, so it is
 * not null unless a sender sets it so.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CuentaDestinoItemDto
    {
        public string codpais { get; set; }
        public string cuentaOrigen { get; set; }
        public string cuentaDestino { get; set; }
    }

    public class CuentaDestinoGuardarAtomicoInputDto
    {
        public int codempresa { get; set; }
        public bool EliminarTodos { get; set; }
        public List<CuentaDestinoItemDto> Items { get; set; } = new();
    }

    public class CuentaDestinoGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
