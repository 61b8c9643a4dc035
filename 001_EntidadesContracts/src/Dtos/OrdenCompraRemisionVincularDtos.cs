/*
 * Inputs for the calls that link purchase orders to remissions, each keyed by company. Order codes
 * are int while remission codes are long. OrdenCompraRemisionVinculoTablaDto is a generic table
 * result of column names and rows of untyped values.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Generic tabular result. Each row is a list of object values, presumably matched by position
    /// to Columnas. Neither list is initialized, so both are null unless set.
    /// </summary>
    public class OrdenCompraRemisionVinculoTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    // RPC 1: VincularOrden
    public class VincularOrdenInputDto
    {
        /// <summary>
        /// Links one order to a list of remission codes on behalf of Usuario. CodsRemision is null
        /// unless set.
        /// </summary>
        public int Codempresa { get; set; }
        public int Codorden { get; set; }
        public List<long> CodsRemision { get; set; }
        public string Usuario { get; set; }
    }

    // RPC 2: DesvincularPorOrden
    public class DesvincularPorOrdenInputDto
    {
        public int Codempresa { get; set; }
        public int Codorden { get; set; }
    }

    // RPC 3: ListarPorOrden
    public class ListarPorOrdenInputDto
    {
        public int Codempresa { get; set; }
        public int Codorden { get; set; }
    }

    // RPC 4: CodordenVinculada
    public class CodordenVinculadaInputDto
    {
        public int Codempresa { get; set; }
        public long Codremision { get; set; }
    }

    // RPC 6: InfoDescripcionOC
    public class InfoDescripcionOCInputDto
    {
        public int Codempresa { get; set; }
        public long Codremision { get; set; }
    }

    // RPC 7: ListarDisponibilidadRemision
    public class ListarDisponibilidadRemisionInputDto
    {
        public int Codempresa { get; set; }
    }
}
