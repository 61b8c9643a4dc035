/*
 * Shapes for the Op2 order flow. Op2AtomicoInputDto wraps company, order, mode, a header and an
 * idempotency key into one request, and Op2AtomicoResultDto reports the outcome, typed failure
 * details and the accounting result. The other classes mirror the order row and its material, MOD,
 * CIF, finished-goods entry and variance lines, each keyed by registro. The real-report classes
 * carry only registro plus the real values, so they share that key with the fuller line DTOs.
 * Op2ManoObraCifInputDto groups MOD and CIF real reports into one payload.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class Op2AtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int Codorden { get; set; }
        public string Modo { get; set; } = "";
        /// <summary>
        /// Has no initializer, so it stays null unless the caller supplies it, unlike the string
        /// fields, which start empty.
        /// </summary>
        public Op2CabeceraDto Cabecera { get; set; }

        /// <summary>
        /// Starts empty, and nothing in this class generates a key, so a request carries one only
        /// when the caller sets it.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// In a fresh instance Success is false, the failure strings are null, and Retryable and
    /// SqlNumber are false and 0. A default result therefore reads as unsuccessful with no detail
    /// until it is filled.
    /// </summary>
    public class Op2AtomicoResultDto
    {
        public bool Success { get; set; }
        public int Codorden { get; set; }
        public string Estado { get; set; }

        // Trazabilidad tipada (Clean Code / Testable Code)
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int SqlNumber { get; set; }

        // Smart Backend — contabilización automática
        public bool ContabilizadoOk { get; set; }
        /// <summary>
        /// Nullable, so a missing voucher number stays null rather than 0. ContabError holds the
        /// accounting message apart from Error, so the two failure sources stay distinguishable.
        /// </summary>
        public int? NumeroComprobante { get; set; }
        public string ContabError { get; set; }
    }

    /// <summary>Encabezado de entrada de una orden de producción v2.</summary>
    public class Op2CabeceraDto
    {
        public decimal cantidadplan { get; set; }
        public DateTime? fecemis { get; set; }
        public string codarticulo { get; set; } = "";
        public string codalmacenpt { get; set; } = "";
        public string lote { get; set; } = "";
        public string descripcion { get; set; } = "";
    }

    /// <summary>DTO principal de una orden de producción v2 (encabezado + costos estándar y reales).</summary>
    public class Op2FilaDto
    {
        public int codempresa { get; set; }
        public int codorden { get; set; }
        public DateTime? fecemis { get; set; }                   // fecemis NULL permitido
        public string codarticulo { get; set; } = "";
        public string codalmacenpt { get; set; } = "";
        public string lote { get; set; } = "";
        public string estado { get; set; } = "";
        public int codcostoestandar { get; set; }
        public int version { get; set; }
        public string descripcion { get; set; } = "";
        public decimal cantidadplan { get; set; }
        public decimal cantidadproducida { get; set; }
        public decimal costoestandarsnapshot { get; set; }
        public DateTime? fechainicio { get; set; }
        public DateTime? fechafin { get; set; }
        public string usuario { get; set; } = "";
        public DateTime? fecha { get; set; }
    }

    /// <summary>Material requerido en la orden.</summary>
    public class Op2MaterialDto
    {
        public int registro { get; set; }
        public string codarticulo { get; set; } = "";
        public decimal cantidadestandar { get; set; }
        public string codmedida { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public decimal precioestandar { get; set; }
        public decimal cantidadreal { get; set; }
        public decimal precioreal { get; set; }
        public decimal cantidadmovida { get; set; }
    }

    /// <summary>Mano de obra directa estándar y real.</summary>
    public class Op2ModDto
    {
        public int registro { get; set; }
        public string codcentrotrabajo { get; set; } = "";
        public decimal horasestandar { get; set; }
        public decimal tasamodestandar { get; set; }
        public decimal horasreales { get; set; }
        public decimal tasamodreal { get; set; }
    }

    /// <summary>Carga fabril indirecta estándar y real.</summary>
    public class Op2CifDto
    {
        public int registro { get; set; }
        public string codcentrotrabajo { get; set; } = "";
        public decimal baseaplicada { get; set; }
        public decimal tasacifestandar { get; set; }
        public decimal cifaplicado { get; set; }
        public decimal cifreal { get; set; }
    }

    /// <summary>Entrada de producto terminado.</summary>
    public class Op2EntradaDto
    {
        public int registro { get; set; }
        public string codarticulo { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public decimal cantidad { get; set; }
        public decimal costoestandaruni { get; set; }
        public decimal costoestandartotal { get; set; }
        public DateTime? fecha { get; set; }
    }

    /// <summary>Varianzas de costo de la orden.</summary>
    public class Op2VarianzaDto
    {
        public int registro { get; set; }
        public string tipovarianza { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string codcentrotrabajo { get; set; } = "";
        public decimal monto { get; set; }
    }

    /// <summary>
    /// Unlike Op2VarianzaDto, it has codorden instead of registro and adds a fecha, so each row
    /// names its own order and a list can mix orders.
    /// </summary>
    public class Op2VarianzaPeriodoDto
    {
        public int codorden { get; set; }
        public string tipovarianza { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string codcentrotrabajo { get; set; } = "";
        public decimal monto { get; set; }
        public DateTime? fecha { get; set; }
    }

    /// <summary>Consumo real de material.</summary>
    public class Op2ConsumoMaterialDto
    {
        /// <summary>
        /// Holds only registro, cantidadreal and codalmacen. It shares the registro key with
        /// Op2MaterialDto, whose fuller line holds the standard values.
        /// </summary>
        public int registro { get; set; }
        public decimal cantidadreal { get; set; }
        public string codalmacen { get; set; } = "";
    }

    /// <summary>Reporte MOD real.</summary>
    public class Op2ModRealDto
    {
        public int registro { get; set; }
        public decimal horasreales { get; set; }
        public decimal tasamodreal { get; set; }
    }

    /// <summary>Reporte CIF real.</summary>
    public class Op2CifRealDto
    {
        public int registro { get; set; }
        public decimal cifreal { get; set; }
    }

    /// <summary>
    /// Both lists start empty, so an instance built without them iterates as zero reports rather
    /// than throwing on null, unless a caller sets them to null explicitly.
    /// </summary>
    public class Op2ManoObraCifInputDto
    {
        public List<Op2ModRealDto> Mod { get; set; } = new List<Op2ModRealDto>();
        public List<Op2CifRealDto> Cif { get; set; } = new List<Op2CifRealDto>();
    }
}
