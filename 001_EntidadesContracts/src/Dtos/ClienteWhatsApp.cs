/*
 * Holds the request and result pair keyed by a mobile number; the result echoes Celular and
 * returns a Codcliente beside the usual Success, Code and Error fields.
 */
using System.Diagnostics.CodeAnalysis;

namespace Entidades.Contracts.Dtos
{
    public class ClienteWhatsAppInputDto
    {
        public string Celular { get; set; }
    }

    public class ClienteWhatsAppResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Codcliente { get; set; }
        public string Celular { get; set; }
    }
}
