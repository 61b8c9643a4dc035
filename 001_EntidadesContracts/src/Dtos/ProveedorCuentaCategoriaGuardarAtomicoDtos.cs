/*
 * Request and result for saving supplier account mappings by category in one call. Each item maps
 * a category to advance, payable and purchase accounts. The request carries two item lists, ItemsP
 * and ItemsC, each with its own delete flag, and both lists start empty.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ProveedorCuentaCategoriaItemDto
    {
        public string codcategoria { get; set; }
        public string codcuentaAdelanto { get; set; }
        public string codcuentaCxP { get; set; }
        public string codcuentaCompra { get; set; }
    }

    public class ProveedorCuentaCategoriaGuardarAtomicoInputDto
    {
        public int codempresa { get; set; }
        public bool EliminarP { get; set; }
        public bool EliminarC { get; set; }
        public List<ProveedorCuentaCategoriaItemDto> ItemsP { get; set; } = new();
        public List<ProveedorCuentaCategoriaItemDto> ItemsC { get; set; } = new();
    }

    public class ProveedorCuentaCategoriaGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
