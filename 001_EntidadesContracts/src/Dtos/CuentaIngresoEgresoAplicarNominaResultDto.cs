/*
 * Result wrapper whose Tablas list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CuentaIngresoEgresoAplicarNominaResultDto
    {
        public List<GalvefenTablaDto> Tablas { get; set; } = new List<GalvefenTablaDto>();
    }
}
