/*
 * Request and reply shapes: the input names codempresa and codcliente, and the reply holds two
 * tables.
 */
namespace Entidades.Contracts.Dtos;

public class CobrosPorDocumentoInputDto
{
    public int codempresa { get; set; }
    public string codcliente { get; set; } = "";
}

public class CobrosPorDocumentoDto
{
    /// <summary>
    /// Documentos and Cobros are created on construction, so neither starts null.
    /// </summary>
    public GalvefenTablaDto Documentos { get; set; } = new();
    public GalvefenTablaDto Cobros { get; set; } = new();
}
