/*
 * Two result envelopes that share Exito, Error and Code. The list form returns its items in
 * Archivos, which starts as an empty list. The single form returns one Archivo string.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class MarcaAguaListaDto
{
    public bool Exito { get; set; }

    public string Error { get; set; }

    public string Code { get; set; }

    public List<MarcaAguaItemDto> Archivos { get; set; } = new List<MarcaAguaItemDto>();
}

public class MarcaAguaInfoDto
{
    public bool Exito { get; set; }

    public string Error { get; set; }

    public string Code { get; set; }

    public string Archivo { get; set; }
}
