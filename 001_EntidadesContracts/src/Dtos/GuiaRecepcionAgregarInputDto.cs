/*
 * Input for adding a reception guide: integer keys, two required dates, many nullable string
 * codes, optional dates and three decimal amounts.
 */
using System;

namespace Entidades.Contracts.Dtos
{
   public class GuiaRecepcionAgregarInputDto
    {
        public int codguia { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// fechaemi and fechainc are non-nullable and read DateTime.MinValue if unset, while
        /// fechapesca, fecini and fecfin are nullable and stay null.
        /// </summary>
        public DateTime fechaemi { get; set; }
        public DateTime fechainc { get; set; }
        public string? aguaje { get; set; }
        public string? codnatural { get; set; }
        public string? codcomprador { get; set; }
        public string? codproveedor { get; set; }
        public string? centro { get; set; }
        public string? codalmacen { get; set; }
        public string? descripcion { get; set; }
        public string? status { get; set; }
        public DateTime? fechapesca { get; set; }
        public string? codtransporte { get; set; }
        public string? codproveedortrans { get; set; }
        public string? tipoguia { get; set; }
        public string? coopacking { get; set; }
        public string? codtransportista { get; set; }
        public string? placa { get; set; }
        public string? codproveedorsegurid { get; set; }
        public string? piscina { get; set; }
        public string? camaronera { get; set; }
        public string? puntopart { get; set; }
        public string? puntolleg { get; set; }
        public string? CTINP { get; set; }
        public string? acuerdoministerial { get; set; }
        public DateTime? fecini { get; set; }
        public DateTime? fecfin { get; set; }
        /// <summary>
        /// subtotal, neto and total are separate decimals; nothing here computes total from the
        /// other two.
        /// </summary>
        public decimal subtotal { get; set; }
        public decimal neto { get; set; }
        public decimal total { get; set; }
        public string? documento { get; set; }
        public string? clave { get; set; }
        /// <summary>
        /// codllegada is a plain int and reads 0 when unset.
        /// </summary>
        public int codllegada { get; set; }
    }
}
