/*
 * Request to create or modify a production sheet in one atomic call: header, an intake row, detail
 * rows, an activity record and an idempotency key.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class HojaProduccionAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// CodHojaExistente reads 0 when not set; Cabecera, Ingreso and Actividad start as null,
        /// while Detalles starts empty.
        /// </summary>
        public int CodHojaExistente { get; set; }
        public HojadeProduccionDto Cabecera { get; set; }
        public DetalleHojadeProduccionDto Ingreso { get; set; }
        public List<DetalleHojadeProduccionDto> Detalles { get; set; } = new List<DetalleHojadeProduccionDto>();
        public ActividadInputDto Actividad { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }
}
