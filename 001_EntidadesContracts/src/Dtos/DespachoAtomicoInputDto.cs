namespace Entidades.Contracts.Dtos;

using System.Collections.Generic;

public class DespachoAtomicoInputDto
{
    public int Codempresa { get; set; }

    // false: alta
    // true: modificación completa del despacho (cabecera + detalles)
    public bool EsModificacion { get; set; }

    // Solo se usa cuando EsModificacion == true.
    // Indica el número del despacho que se modifica.
    public int CoddespachoExistente { get; set; }

    public DespachoDto Despacho { get; set; } = null!;

    // Lista completa de detalles del despacho
    public List<DetalleDespachoDto> Detalles { get; set; } = new();
}
