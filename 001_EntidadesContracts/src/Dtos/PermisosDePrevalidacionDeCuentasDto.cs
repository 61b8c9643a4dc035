/*
 * Shapes for reading and updating a company's account-prevalidation mode: an integer Modo, an
 * update observation, and a result reporting previous and new mode, whether nothing changed, and a
 * message.
 */
using Entidades.Contracts.Attributes;

namespace Entidades.Contracts.Dtos
{
    public class ParametroPrevalidacionCuentasDto
    {
        public int Codempresa { get; set; }
        public int Modo { get; set; }
    }

    public class ParametroPrevalidacionCuentasUpdateDto
    {
        public int Codempresa { get; set; }
        public int Modo { get; set; }
        public string Observacion { get; set; } = "";
    }

    public class ParametroPrevalidacionCuentasResultDto
    {
        public bool Ok { get; set; }
        public int Codempresa { get; set; }
        public int ModoAnterior { get; set; }
        public int Modo { get; set; }
        public bool SinCambio { get; set; }
        public string Mensaje { get; set; } = "";
    }
}
