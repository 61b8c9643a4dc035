/*
 * Describes one parameter of a report: its position registro, the parameter and title, optional
 * codlista and codtabla sources, a deshabilitar flag held as text, and a default value.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleReporteDto
    {
        public string codreporte { get; set; }
        public Int32 registro { get; set; }
        public string parametro { get; set; }
        public string titulo { get; set; }
        public string codlista { get; set; }
        public string codtabla { get; set; }
        public string deshabilitar { get; set; }
        public string valordefecto { get; set; }
    }
}
