/*
 * Defines a full documcp record, a table shape and a page and row position. `DocumcpDto` has the
 * fields of `DocumcpAgregarInputDto` plus `Top1Found`. Its amounts are decimal with empty-string
 * defaults, unlike the double amounts and null strings of `Documcp2Dto`.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DocumcpDto
    {
        public string tipodoc { get; set; } = "";
        public int numero { get; set; }
        public string codproveedor { get; set; } = "";
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string status { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public string numerocontrol { get; set; } = "";
        public string numerodocprov { get; set; } = "";
        public string numerocomp { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codimp { get; set; } = "";
        public string numeroplanillaimp { get; set; } = "";
        public string numeroexpedienteimp { get; set; } = "";
        public decimal totalexento { get; set; }
        public decimal totalimponible { get; set; }
        public decimal porcimp { get; set; }
        public decimal totalimpuesto { get; set; }
        public decimal totalneto { get; set; }
        public decimal saldo { get; set; }
        public int codempresa { get; set; }
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
        public bool Top1Found { get; set; }
    }

    /// <summary>
    /// Each row is an untyped list matched to `Columnas` by position, and nothing here checks row
    /// lengths.
    /// </summary>
    public class DocumcpTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();

        /// <summary>
        /// Both lists start empty, so an empty result needs no null check.
        /// </summary>
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// `Pagina` and `Fila` default to 0. Whether they count from 0 or 1 is not set by this type.
    /// </summary>
    public class DocumcpPosicionDto
    {
        public int Pagina { get; set; }

        public int Fila { get; set; }
    }
}
