/*
 * Input for a paged search: company code, strsql and strsql2 strings that default to empty rather
 * than null, and requested page and page-size integers.
 */
namespace Entidades.Contracts.Dtos
{
    public class PedidoPaginadoBusquedaInputDto
    {
        public int codempresa { get; set; }
        public string strsql { get; set; } = "";
        public string strsql2 { get; set; } = "";
        public int paginasolicitada { get; set; }
        public int registrospagina { get; set; }        
    }
}
