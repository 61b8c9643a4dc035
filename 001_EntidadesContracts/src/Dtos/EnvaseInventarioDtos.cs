/*
 * Read models for returnable containers: where one container is, which dispatch guides are in
 * transit with their bin and crate counts, and a page of inventory items. No type holds logic;
 * EnvaseUbicacionDto keeps trip, remission and departure fields nullable so a container with no
 * current trip can be reported, while EnvaseGuiaTransitoDto keeps them non-nullable.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class EnvaseUbicacionDto
    {
        /// <summary>
        /// Existe flags whether a container was found; all string fields default to empty, so none
        /// of them is null when it is false.
        /// </summary>
        public bool Existe { get; set; }
        public string Codarticulo { get; set; } = "";
        public string CodigoBarra { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string TipoEnvase { get; set; } = "";
        public string EstadoEnvase { get; set; } = "";
        public string EstadoLogistico { get; set; } = "";
        public long? ViajeId { get; set; }
        public long? Codremision { get; set; }
        public string GuiaDoc { get; set; } = "";
        public string Placa { get; set; } = "";
        public string TipoResponsable { get; set; } = "";
        public string DescripcionTipoResponsable { get; set; } = "";
        public string IdResponsable { get; set; } = "";
        public string NombreResponsable { get; set; } = "";
        public DateTime? FechaSalidaUtc { get; set; }
        public string Descripcion { get; set; } = "";
    }

    public class EnvaseGuiaTransitoDto
    {
        public long ViajeId { get; set; }
        public long Codremision { get; set; }
        public DateTime FechaSalidaUtc { get; set; }
        public string GuiaDoc { get; set; } = "";
        public string Placa { get; set; } = "";
        public string TipoResponsable { get; set; } = "";
        public string DescripcionTipoResponsable { get; set; } = "";
        public string IdResponsable { get; set; } = "";
        public string NombreResponsable { get; set; } = "";
        public int Bines { get; set; }
        public int Gavetas { get; set; }
    }

    /// <summary>
    /// Page of containers; Total and TamanoPagina accompany Pagina, and Items starts as an empty
    /// list.
    /// </summary>
    public class EnvaseInventarioPaginaDto
    {
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public int Total { get; set; }
        public List<EnvaseRetornableDto> Items { get; set; } = new();
    }
}
