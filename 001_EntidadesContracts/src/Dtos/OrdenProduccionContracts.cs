/*
 * Carries an atomic create-or-modify request for a production order and its result. The input
 * bundles a header, one Ingreso line, a list of Detalles, an Actividad and an idempotency key. The
 * result reports success or a typed failure and the assigned order number.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Input
    public class OrdenProduccionAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public int CodOrdenExistente { get; set; }
        public OrdenProduccionDto Cabecera { get; set; }
        public DetalleOrdenProduccionDto Ingreso { get; set; }
        /// <summary>
        /// Detalles starts as an empty list, while Cabecera, Ingreso and Actividad start null and
        /// CodOrdenExistente starts at 0 until the caller sets them.
        /// </summary>
        public List<DetalleOrdenProduccionDto> Detalles { get; set; } = new List<DetalleOrdenProduccionDto>();
        public ActividadInputDto Actividad { get; set; }

        public string IdempotencyKey { get; set; } = "";
    }

    // Result
    public class OrdenProduccionAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }

        public int CodOrdenAsignado { get; set; }
        /// <summary>
        /// The result has its own IdempotencyKey, empty by default, placed beside CodOrdenAsignado.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
    }

    // DTO de la tabla principal
    public class OrdenProduccionDto
    {
        public int codOrdenProduccion { get; set; }
        /// <summary>
        /// The DateTime fields here are non-nullable, so unset dates hold DateTime.MinValue rather
        /// than null. The strings have no initializer and start null, unlike most DTOs in these
        /// contracts.
        /// </summary>
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string codtipoajusteentrada { get; set; }
        public string codtipoajustesalida { get; set; }
        public int codajuste { get; set; }
        public string status { get; set; }
        public string pedido { get; set; }
        public string lote { get; set; }
        public DateTime elaboracion { get; set; }
        public DateTime vencimiento { get; set; }
        public string codalmacen { get; set; }
        public string codcliente { get; set; }
        public double precio { get; set; }
        public double rentabilidad { get; set; }
        public string codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        public int sinformula { get; set; }
    }
}
