/*
 * Input holding a decimal `saldo` plus `numero`, `tipodoc` and `codempresa`. `tipodoc` defaults to
 * empty.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccActualizarSaldoInputDto
    {
        public decimal saldo { get; set; }
        public int numero { get; set; }
        public string tipodoc { get; set; } = "";
        public int codempresa { get; set; }
    }
}
