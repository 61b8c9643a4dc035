/*
 * Three shapes of an arrival record: the stored row with fecha, fechainc and company; a row that
 * adds the supplier name; and a three-column list row with Llegada, Fecha and Proveedor.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class LlegadaPescaDto
    {
        public int codllegada { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }
        public int codempresa { get; set; }
        public string codproveedor { get; set; }
    }

    public class LlegadaPescaSinGuiaDto
    {
        public int codllegada { get; set; }
        public DateTime fecha { get; set; }
        public string codproveedor { get; set; }
        public string proveedor { get; set; }
    }

    public class LlegadaPescaListaDto
    {
        public int Llegada { get; set; }
        public DateTime Fecha { get; set; }
        public string Proveedor { get; set; }
    }
}
