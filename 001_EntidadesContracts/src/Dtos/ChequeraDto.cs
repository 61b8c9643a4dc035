/*
 * Defines the shapes for chequeras: the full record, a search input and its result, an activation
 * request, the first and last cheque of a documento, and a listing row per cheque.
 * ChequeraBuscarDto repeats the same eight properties as ChequeraDto.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    #region Chequeras

    public class ChequeraDto
    {
        public string codchequera { get; set; }
        public string codcuentabancaria { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// nroprimercheque, nroultimocheque and cantidadcheques are separate ints; nothing here
        /// derives the count from the range.
        /// </summary>
        public int nroprimercheque { get; set; }
        public int nroultimocheque { get; set; }
        public int cantidadcheques { get; set; }
        public string status { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Pairs a documento number with Primero and Ultimo cheque numbers, all ints.
    /// </summary>
    public class ChequeraChequePrincipalDto
    {
        public int documento { get; set; }
        public int Primero { get; set; }
        public int Ultimo { get; set; }
    }

    public class ChequeraListadoDto
    {
        public string Cheque { get; set; }
        public DateTime FechaCheque { get; set; }
        public DateTime FechaRegistro { get; set; }
        public string Proveedor { get; set; }
    }

    public class ChequeraBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class ChequeraBuscarDto
    {
        public string codchequera { get; set; }
        public string codcuentabancaria { get; set; }
        public string descripcion { get; set; }
        public int nroprimercheque { get; set; }
        public int nroultimocheque { get; set; }
        public int cantidadcheques { get; set; }
        public string status { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Carries the chequera code, a free-form accion string and codempresa; the accepted accion
    /// values are not fixed by this type.
    /// </summary>
    public class ChequeraActivarInputDto
    {
        public string codchequera { get; set; }
        public string accion { get; set; }
        public int codempresa { get; set; }
    }

    #endregion
}
