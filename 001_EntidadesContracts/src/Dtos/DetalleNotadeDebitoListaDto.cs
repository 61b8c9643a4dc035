/*
 * Carries only codarticulo, codimp and total for a notadedebito line.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleNotadeDebitoListaDto
    {
        public string codarticulo { get; set; }
        public string codimp { get; set; }
        public double total { get; set; }
       
    }
