/*
 * Data shapes for querying predespachos. A filter with paging goes in, and one of three things
 * comes out: a listing of summary rows with totals, one predespacho's detail with its applied
 * collections, or a per-concept breakdown summary. The detail response embeds a header row of the
 * same type the listing uses, plus that summary. List properties start as empty lists, so
 * consumers can iterate them without null checks unless a setter assigns null. Money is decimal in
 * rows and collections, but the breakdown summary keeps every amount as exact text.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class PredespachoConsultaFiltroDto
    {
        public int Codempresa { get; set; }
        public int Numero { get; set; }
        public string Documento { get; set; }
        public string Codcliente { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a filter can leave either end of the date range unset.
        /// </summary>
        public DateTime? Desde { get; set; }
        public DateTime? Hasta { get; set; }
        /// <summary>
        /// Estado, Saldo and Desglose are free strings; no allowed values are defined in this
        /// class.
        /// </summary>
        public string Estado { get; set; }
        public string Saldo { get; set; }
        public string Desglose { get; set; }
        /// <summary>
        /// With nothing set by the caller, paging asks for page 1 with 50 rows. Nothing here
        /// rejects zero or negative values.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int Tamano { get; set; } = 50;
    }

    public class PredespachoConsultaFilaDto
    {
        public int numero { get; set; }
        public string documento { get; set; }
        public string idOrigen { get; set; }
        public string codcliente { get; set; }
        public string agencia { get; set; }
        public DateTime? fecemis { get; set; }
        public DateTime? fecvenc { get; set; }
        public decimal totalneto { get; set; }
        public decimal saldo { get; set; }
        public string estado { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// Nullable, so a row can have no voucher number.
        /// </summary>
        public int? numerocomprobantePre { get; set; }
        /// <summary>
        /// cobrosAplicados is a count of collections and totalCobrado is their summed amount.
        /// </summary>
        public int cobrosAplicados { get; set; }
        public decimal totalCobrado { get; set; }
        /// <summary>
        /// contabilizacionValida is paired with the text fields observacionContable and
        /// contabilizacion, which carry the accounting status in readable form.
        /// </summary>
        public bool contabilizacionValida { get; set; }
        public string observacionContable { get; set; }
        public string contabilizacion { get; set; }
        public string estadoDesglose { get; set; }
        public string diferenciaDesglose { get; set; }
    }

    public class PredespachoConsultaListadoDto
    {
        public int TotalPaginas { get; set; }
        public int TotalFilas { get; set; }
        public decimal TotalValor { get; set; }
        public decimal TotalSaldo { get; set; }
        public List<PredespachoConsultaFilaDto> Filas { get; set; } = new List<PredespachoConsultaFilaDto>();
    }

    public class PredespachoCobroDto
    {
        public int codcobro { get; set; }
        public DateTime? fecha { get; set; }
        public decimal montoabono { get; set; }
        public decimal montototal { get; set; }
        public string descripcion { get; set; }
        public bool anulado { get; set; }
        public int? numerocomprobante { get; set; }

        /// <summary>
        /// Starts empty, so a collection with no payment forms serializes as an empty list rather
        /// than null.
        /// </summary>
        public List<PredespachoCobroFormaDto> Formas { get; set; }
            = new List<PredespachoCobroFormaDto>();
    }

    public class PredespachoCobroFormaDto
    {
        public string tipo { get; set; }
        public string nombre { get; set; }
        public decimal monto { get; set; }
        public string referencia { get; set; }
    }

    public class PredespachoConsultaDetalleDto
    {
        public PredespachoConsultaFilaDto Cabecera { get; set; }
        public List<PredespachoCobroDto> Cobros { get; set; } = new List<PredespachoCobroDto>();
        /// <summary>
        /// Every detail instance carries this fixed note unless a caller overwrites it.
        /// </summary>
        public string NotaDetalleGuias { get; set; } = "El desglose por guia es informativo: lo envia el sistema de origen dentro del predespacho (contrato v2) y no cambia la deuda, que es el total del predespacho.";

        /// <summary>
        /// No initializer, so Resumen stays null until it is assigned.
        /// </summary>
        public PredespachoResumenConceptosDto Resumen { get; set; }
    }

    public class PredespachoResumenConceptosInputDto
    {
        public int Codempresa { get; set; }

        /// <summary>
        /// With neither property set, the request carries an empty Numeros list and Codcobro 0.
        /// </summary>
        public List<int> Numeros { get; set; } = new List<int>();

        /// <summary>Codigo del cobro/recibo cuyos predespachos liga; alternativa a Numeros.</summary>
        public int Codcobro { get; set; }

        public string Codcliente { get; set; }
    }

    public class PredespachoResumenConceptosDto
    {
        /// <summary>
        /// One summary per predespacho, identified by both Numero and Documento.
        /// </summary>
        public int Numero { get; set; }

        public string Documento { get; set; }

        public string EstadoDesglose { get; set; }

        /// <summary>Version del desglose ultimo recibido (null si nunca llego uno).</summary>
        public int? Version { get; set; }

        /// <summary>
        /// Nullable like Version, so both stay empty when no breakdown was ever received.
        /// </summary>
        public DateTime? FechaRecepcionUtc { get; set; }

        public int CantidadGuias { get; set; }

        /// <summary>Total del encabezado recibido en la ultima version (texto exacto).</summary>
        public string MontoTotalEsperado { get; set; }

        /// <summary>Suma de los "total" de DC_PredespachosDetalle de ESA misma version (texto exacto).</summary>
        public string SumaGuias { get; set; }

        /// <summary>MontoTotalEsperado - SumaGuias (texto exacto).</summary>
        public string Diferencia { get; set; }

        public string Motivo { get; set; }

        /// <summary>Suma de todos los montos agrupados como "Impuestos" (texto exacto).</summary>
        public string Impuestos { get; set; }

        /// <summary>Suma de todos los montos agrupados como "OTROS".</summary>
        public string Otros { get; set; }

        /// <summary>Suma de todos los montos agrupados como "Retransportacion".</summary>
        public string Retransportacion { get; set; }

        /// <summary>Suma de todos los montos agrupados como "Seguro".</summary>
        public string Seguro { get; set; }

        /// <summary>
        /// The weight, delivery and pound figures are text like the concept sums above.
        /// </summary>
        public string PesoCi { get; set; }

        public string Domicilio { get; set; }

        public string PesoKgs { get; set; }
        public string Lbs { get; set; }
    }

    /// <summary>
    /// A plain code and name pair for a customer agency.
    /// </summary>
    public class PredespachoAgenciaDto
    {
        public string codcliente { get; set; }
        public string nombre { get; set; }
    }
}
