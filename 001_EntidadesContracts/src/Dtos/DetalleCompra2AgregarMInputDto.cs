/*
 * Wraps a DetalleCompra2Dto with fecemis2, estado, usuario and codcliente2, none of which the
 * detail type has.
 */
using System;

namespace Entidades.Contracts.Dtos;

public class DetalleCompra2AgregarMInputDto
{
    public DetalleCompra2Dto Detalle { get; set; }
    public DateTime fecemis2 { get; set; }
    public string estado { get; set; }
    public string usuario { get; set; }
    public string codcliente2 { get; set; }
}
