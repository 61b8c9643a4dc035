/*
 * Full master waybill input with weights in both kilograms and pounds, a house count, an agent id
 * and open-or-closed state.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class GuiaAgenciasAwbFullInputDto
    {
        public int IdAWB { get; set; }
        /// <summary>
        /// isClose is an int, not a bool, so any integer can be sent; DateClosed is non-nullable
        /// and reads DateTime.MinValue when unset.
        /// </summary>
        public int isClose { get; set; }
        public string Awb { get; set; }
        public string Country_Origin { get; set; }
        public string Country_Destiny { get; set; }
        public string status { get; set; }
        public string Airline { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateClosed { get; set; }
        /// <summary>
        /// Kgs and Pounds are separate fields; neither is derived from the other here.
        /// </summary>
        public double Kgs { get; set; }
        public double Pounds { get; set; }
        public int QtyHouses { get; set; }
        public int codempresa { get; set; }
        public string IdAgente { get; set; }
    }
}
