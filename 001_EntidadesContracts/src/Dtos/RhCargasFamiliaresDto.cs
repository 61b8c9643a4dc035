/*
 * Holds one dependant record of an employee as flat properties with no logic: the company and
 * employee codes and numreg sit beside the person's data and four audit fields.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RhCargasFamiliaresDto
    {
        public string codempleado { get; set; }

        public int numreg { get; set; }

        public string nombres { get; set; }

        public string ci { get; set; }

        public string parentesco { get; set; }

        public DateTime fechaNacimiento { get; set; }

        public string sexo { get; set; }

        public bool discapacidad { get; set; }

        public double porcDiscapacidad { get; set; }

        public bool enfermedadCatastrofica { get; set; }

        public bool estudia { get; set; }

        public DateTime fechaIngreso { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a record with no fechaBaja set reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime fechaBaja { get; set; }

        public bool activo { get; set; }

        public string observacion { get; set; }

        public int codempresa { get; set; }

        public string usr_agr { get; set; }

        public string usr_cor { get; set; }

        public DateTime fec_agr { get; set; }

        public DateTime fec_cor { get; set; }
    }
}
