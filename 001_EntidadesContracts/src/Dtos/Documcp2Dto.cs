/*
 * Defines a documcp2 record and its companions: a table shape, a page and row position, a saldo
 * update input and a retention result. Unlike the `Documcp` types, amounts here are double rather
 * than decimal. The strings in `Documcp2Dto` have no initializer, so they start null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class Documcp2Dto
    {
        public string tipodoc { get; set; }
        public string codproveedor { get; set; }
        public int numero { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string status { get; set; }
        public string tipodocaso { get; set; }
        public int numerodocaso { get; set; }
        public string numerocontrol { get; set; }
        public string numerodocprov { get; set; }
        public string numerocomp { get; set; }
        public string descripcion { get; set; }
        public string codimp { get; set; }
        /// <summary>
        /// Because these amounts are double, assigning them to the decimal fields of `DocumcpDto`
        /// needs an explicit cast.
        /// </summary>
        public double totalexento { get; set; }
        public double totalimponible { get; set; }
        public double porcimp { get; set; }
        public double totalimpuesto { get; set; }
        public double totalneto { get; set; }
        public double saldo { get; set; }
        public string numeroplanillaimp { get; set; }
        public string numeroexpedienteimp { get; set; }
        public int codempresa { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
    }
    /// <summary>
    /// Column names and rows start empty, and rows are matched to `Columnas` by position.
    /// </summary>
    public class Documcp2TablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();

        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    public class Documcp2PosicionDto
    {
        public int Pagina { get; set; }

        public int Fila { get; set; }
    }

    public class Documcp2ActualizarSaldoInputDto
    {
        /// <summary>
        /// `saldo` is a double here, whereas `DocumcpActualizarSaldoInputDto.saldo` is a decimal.
        /// </summary>
        public double saldo { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public int codempresa { get; set; }
    }

    public class Documcp2CrearRetencionResultDto
    {
        /// <summary>
        /// This starts null, whereas `DocumcpCrearRetencionResultDto.Resultado` defaults to empty.
        /// </summary>
        public string Resultado { get; set; }
    }
}
