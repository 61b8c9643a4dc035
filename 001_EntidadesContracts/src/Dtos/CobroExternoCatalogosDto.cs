/*
 * Three nested types form a catalog tree. CobroExternoCatalogosDto holds the origin company and
 * its branches. Each CobroExternoSucursalDto holds its cash boxes, and each CobroExternoCajaDto
 * carries an account code with a CuentaValida flag and an Etiqueta.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CobroExternoCajaDto
    {
        public string Codcaja { get; set; }
        public string Nombre { get; set; }
        public string Codsucursal { get; set; }
        public string Codcuenta { get; set; }
        public bool CuentaValida { get; set; }
        public string Etiqueta { get; set; }
    }

    public class CobroExternoSucursalDto
    {
        public string Codsucursal { get; set; }
        public string Sucursal { get; set; }
        /// <summary>
        /// CajaPreseleccionada is a plain string, and nothing here ties it to an entry in Cajas.
        /// </summary>
        public string CajaPreseleccionada { get; set; }
        /// <summary>
        /// Both lists in this tree start empty rather than null, so they can be walked without null
        /// checks.
        /// </summary>
        public List<CobroExternoCajaDto> Cajas { get; set; } = new List<CobroExternoCajaDto>();
    }

    public class CobroExternoCatalogosDto
    {
        public int CodempresaOrigen { get; set; }
        public string EmpresaOrigen { get; set; }
        public bool PuedeAnular { get; set; }
        public List<CobroExternoSucursalDto> Sucursales { get; set; } = new List<CobroExternoSucursalDto>();
    }
}
