/*
 * Holds one employee's yearly projection of personal expenses by category, with its own total
 * field, an acceptance flag and date, and add/change audit users and timestamps. Amounts are
 * double rather than decimal. None of the dates is nullable, so an unset date reads as
 * DateTime.MinValue.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RhGastosPersonalesDto
    {
        public string codempleado { get; set; }
        public int anio { get; set; }
        public double vivienda { get; set; }
        public double salud { get; set; }
        public double educacionArteCultura { get; set; }
        public double alimentacion { get; set; }
        public double vestimenta { get; set; }
        public double turismoNacional { get; set; }
        public double otros { get; set; }
        public double totalProyectado { get; set; }
        public DateTime fechaProyeccion { get; set; }
        public bool aceptado { get; set; }
        public DateTime fechaAceptacion { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string usr_agr { get; set; }
        public string usr_cor { get; set; }
        public DateTime fec_agr { get; set; }
        public DateTime fec_cor { get; set; }
    }
}
