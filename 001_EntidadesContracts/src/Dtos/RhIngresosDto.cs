/*
 * Flat record of one income entry for a company and employee: concept, description, amount, the
 * int flags Gravable, Anulado and Aplicado, user, workstation, account code and two nullable
 * dates.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RhIngresosDto
    {
        public int Codingreso { get; set; }
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public string Codconcepto { get; set; }
        public string Descripcion { get; set; }
        public double Valor { get; set; }
        public int Gravable { get; set; }
        public int Anulado { get; set; }
        public string Usuario { get; set; }
        public string Equipo { get; set; }
        public DateTime? Fecha { get; set; }
        public DateTime? Fechainc { get; set; }
        public int Aplicado { get; set; }
        public string Codcuenta { get; set; }
    }
}
