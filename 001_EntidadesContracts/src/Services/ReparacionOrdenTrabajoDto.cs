/*
 * Carries one repair work order's data as plain settable properties: client and company
 * identification, article, fault, technician, state, area and process, the repair value and
 * advance as decimals, the reception time, and the tracking URL and code. The type holds no logic,
 * and no property is given a default value.
 */
using System;

namespace Entidades.Contracts.Services
{
    public sealed class ReparacionOrdenTrabajoDto
    {
        public int CodFicha { get; set; }
        public string Empresa { get; set; }
        public string Ruc { get; set; }
        public string Telefono { get; set; }
        public string Cliente { get; set; }
        public string Articulo { get; set; }
        public string TipoIdentificacion { get; set; }
        public string Identificacion { get; set; }
        /// <summary>Identificación que se envía en el QR.</summary>
        public string IdentificacionQr { get; set; }
        public string Falla { get; set; }
        public string Tecnico { get; set; }
        public string Estado { get; set; }
        public string Area { get; set; }
        public string Proceso { get; set; }
        public decimal ValorReparacion { get; set; }
        public decimal Adelanto { get; set; }
        public DateTime FechaRecepcion { get; set; }
        public string SeguimientoUrl { get; set; }
        public string CodigoSeguimiento { get; set; }
    }
}
