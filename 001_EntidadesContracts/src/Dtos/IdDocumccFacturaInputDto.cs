/*
 * Input of two ints, codempresa and codfactura, both defaulting to zero.
 */
namespace Entidades.Contracts.Dtos;
public class IdDocumccFacturaInputDto
{
    public int codempresa { get; set; }
    public int codfactura { get; set; }
}
