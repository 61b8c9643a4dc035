/*
 * Inventory adjustment shapes: the stored record with voiding fields, a search-criterion row, add
 * and modify inputs, auxiliary data, a position locator and a paged result. The add and modify
 * inputs have identical fields. The auxiliary shapes carry lender RUC, origin, type, date and
 * guide.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class AjusteDto
    {
        public int codajuste { get; set; }
        public DateTime fecemis { get; set; }
        public string? descripcion { get; set; }
        public int automatico { get; set; }
        public int codempresa { get; set; }
        public string? RUC { get; set; }
        public string? Tipo { get; set; }
        public string? Origen { get; set; }
        public string? estado { get; set; }
        /// <summary>
        /// All voiding fields are nullable, and fecha_anulacion is the only nullable date in this
        /// file.
        /// </summary>
        public DateTime? fecha_anulacion { get; set; }
        public string? usuario_anulacion { get; set; }
        public string? pc_anulacion { get; set; }
        public string? motivo_anulacion { get; set; }
    }

    public class AjusteCriterioDto
    {
        public string? Tipo { get; set; }
        public int codajuste { get; set; }
        public DateTime fecemis { get; set; }
        public string? Nombre { get; set; }
        public string? Guia { get; set; }
        public double Total { get; set; }
    }

    public class AjusteAgregarDto
    {
        public int codajuste { get; set; }
        public DateTime fecemis { get; set; }
        public string? descripcion { get; set; }
        public int automatico { get; set; }
        public int codempresa { get; set; }
    }

    public class AjusteAgregarAuxDto
    {
        public int codajuste { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// Named rucPrestamo, tipo and guia here, but Tipo and Guia in AjusteAuxDto; casing differs
        /// across these shapes.
        /// </summary>
        public string? rucPrestamo { get; set; }
        public string? origen { get; set; }
        public string? tipo { get; set; }
        public DateTime Fecha { get; set; }
        public string? guia { get; set; }
        public int codguia { get; set; }
    }

    public class AjusteModificarDto
    {
        public int codajuste { get; set; }
        public DateTime fecemis { get; set; }
        public string? descripcion { get; set; }
        public int automatico { get; set; }
        public int codempresa { get; set; }
    }

    public class AjustePosicionDto
    {
        public int pagina { get; set; }
        public int fila { get; set; }
    }

    public class AjusteAuxDto
    {
        public string? rucPrestamo { get; set; }
        public string? origen { get; set; }
        public string? Tipo { get; set; }
        public DateTime Fecha { get; set; }
        public string? Guia { get; set; }
        public int codguia { get; set; }
    }

    public class AjustePaginadoDto
    {
        public int totalRecords { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public int totalPages { get; set; }
        /// <summary>
        /// Each row is a name-to-value dictionary with nullable values, so column names and types
        /// are not fixed by this type; page counts are int, unlike the long total in
        /// ActividadesPaginadoDto.
        /// </summary>
        public List<Dictionary<string, object?>> data { get; set; } = new List<Dictionary<string, object?>>();
    }
}
