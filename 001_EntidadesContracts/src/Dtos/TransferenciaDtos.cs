/*
 * Defines the transfer contracts. These are a header record linking an origin and a destination
 * warehouse, an automatic-transfer request, and a receipt confirmation request with per-line
 * items. There are also an input and a result for an atomic operation, and a row-and-page
 * position. The confirmation request identifies the transfer by codempresa and codtransferencia,
 * and records usuario and pc alongside the lines.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class TransferenciaAtomicoInputDto
    {
        /// <summary>
        /// Codempresa is Pascal-cased here, while the other transfer types spell it codempresa.
        /// </summary>
        public int Codempresa { get; set; }
    }

    public class TransferenciaAtomicoResultDto
    {
    }

    public class TransferenciaAutomaticaInputDto
    {
        public string bodegaori { get; set; }
        public string bodegades { get; set; }
        public int codempresa { get; set; }
        public int dias { get; set; }
    }

    public class TransferenciaConfirmarDetalleInputDto
    {
        public int codempresa { get; set; }
        public int codtransferencia { get; set; }
        public string usuario { get; set; }
        public string pc { get; set; }
        /// <summary>
        /// detalles starts empty, so a request built without lines carries an empty list rather
        /// than null.
        /// </summary>
        public List<TransferenciaConfirmarDetalleItemDto> detalles { get; set; } = new List<TransferenciaConfirmarDetalleItemDto>();
    }

    public class TransferenciaConfirmarDetalleItemDto
    {
        public int registro { get; set; }
        public decimal cantidad_recibida { get; set; }
        public bool recibido { get; set; }
        public string observacion { get; set; }
    }

    public class TransferenciaDto
    {
        public int codtransferencia { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string codalmacenorigen { get; set; }
        public string codalmacendestino { get; set; }
        public string status { get; set; }
        public string codop { get; set; }
    }

    public class TransferenciaPaginadoBusquedaResultDto
    {
    }

    public class TransferenciaPosicionDto
    {
        public int Fila { get; set; }
        public int Pagina { get; set; }
    }
}
