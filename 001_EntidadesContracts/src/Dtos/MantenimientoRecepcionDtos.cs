/*
 * Contracts for repair reception fichas: a full record used for lookup and editing; an add input
 * whose result returns the codficha and a replay flag; and a modify input. They also include a
 * date-range search with its light result row, a grid row, and a heavy record for a single ficha
 * or PDF. The add input exposes its idempotency key under two names. The modify input has no
 * reception date, recibe, diagnosis, entrega, adelanto, status flags or other dates.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// DTO usado por consulta de ficha y modificación.
    /// Mantiene compatibilidad con el formulario y los mappers existentes.
    /// </summary>
    public class MantenimientoRecepcionDto
    {
        public int codempresa { get; set; }
        public int codficha { get; set; }
        public string codcliente { get; set; }
        public string cliente { get; set; }
        public string articulo { get; set; }
        public string imei { get; set; }
        public string descripcion { get; set; }
        public string recibe { get; set; }
        public string tecnico { get; set; }
        public string tipo { get; set; }
        public string marca { get; set; }
        public string diagnostico1 { get; set; }
        public string diagnostico2 { get; set; }
        public string entrega { get; set; }
        public DateTime fechaR { get; set; }
        /// <summary>
        /// fechaD, fechaN and fechaRetiro are nullable, while fechaR is not.
        /// </summary>
        public DateTime? fechaD { get; set; }
        public DateTime? fechaN { get; set; }
        public DateTime? fechaRetiro { get; set; }
        /// <summary>
        /// retiro, satisfaccion, notificacion, sinSolucion and reincidente are ints, not bools.
        /// </summary>
        public int retiro { get; set; }
        public int satisfaccion { get; set; }
        public int notificacion { get; set; }
        public int sinSolucion { get; set; }
        public int reincidente { get; set; }
        public double valorReparacion { get; set; }
        public double adelanto { get; set; }
    }

    /// <summary>
    /// Entrada pública para el RPC atómico de agregar.
    /// El backend resuelve uid, usuario, fecha, codcomprobante y codtalonario.
    /// </summary>
    public class MantenimientoRecepcionAgregarInputDto
    {
        public int codempresa { get; set; }
        public string? claveIdempotencia { get; set; }
        /// <summary>
        /// Reads and writes claveIdempotencia, so both names hold one value; setting either
        /// overwrites the other, and serializers that see both properties may write the key twice.
        /// </summary>
        public string? IdempotencyKey
        {
            get => claveIdempotencia;
            set => claveIdempotencia = value;
        }
        public string codcliente { get; set; }
        public string cliente { get; set; }
        public string descripcion { get; set; }
        public string articulo { get; set; }
        public string imei { get; set; }
        public string tecnico { get; set; }
        public string tipo { get; set; }
        public string marca { get; set; }
        public string recibe { get; set; }
        /// <summary>
        /// reincidente, valorReparacion and adelanto are the only non-text inputs besides
        /// codempresa.
        /// </summary>
        public int reincidente { get; set; }
        public double valorReparacion { get; set; }
        public double adelanto { get; set; }
    }

    public class MantenimientoRecepcionAgregarResultDto
    {
        /// <summary>
        /// codficha is an int, so it reads 0 when unset.
        /// </summary>
        public int codficha { get; set; }
        public bool replay { get; set; }
    }

    /// <summary>
    /// Entrada para conservar el reemplazo completo del DTO actual por PUT.
    /// La fecha de recepción se conserva en SQL intencionalmente.
    /// </summary>
    public class MantenimientoRecepcionModificarInputDto
    {
        /// <summary>
        /// Unlike the add input, this shape carries codficha to pick the record, and has no recibe,
        /// adelanto or idempotency key.
        /// </summary>
        public int codempresa { get; set; }
        public int codficha { get; set; }
        public string codcliente { get; set; }
        public string cliente { get; set; }
        public string descripcion { get; set; }
        public string articulo { get; set; }
        public string imei { get; set; }
        public string tecnico { get; set; }
        public string tipo { get; set; }
        public string marca { get; set; }
        public int reincidente { get; set; }
        public double valorReparacion { get; set; }
    }

    public class MantenimientoRecepcionBuscarInputDto
    {
        /// <summary>
        /// Both bounds are nullable, so either can be absent from a search.
        /// </summary>
        public DateTime? fechaDesde { get; set; }
        public DateTime? fechaHasta { get; set; }
    }

    /// <summary>
    /// Facturado is a string, not a bool, both here and in the grid row.
    /// </summary>
    public class MantenimientoRecepcionBucarDto
    {
        public int codficha { get; set; }
        public DateTime fechaR { get; set; }
        public string descripcion { get; set; }
        public double valorReparacion { get; set; }
        public string Facturado { get; set; }
    }

    /// <summary>
    /// Contrato para el grid de mantenimiento recepción.
    /// </summary>
    public class MantenimientoRecepcionGridDto
    {
        public int Ficha { get; set; }
        public string Articulo { get; set; }
        public string Cliente { get; set; }
        public string IMEI { get; set; }
        public string Descripcion { get; set; }
        public string Tecnico { get; set; }
        public string Marca { get; set; }
        public DateTime FechaRecepcion { get; set; }
        public string Facturado { get; set; }
        /// <summary>
        /// Factura is a non-nullable int, so it reads 0 when unset.
        /// </summary>
        public int Factura { get; set; }
    }

    /// <summary>
    /// Contrato pesado para ficha individual o PDF.
    /// No se usa para el grid principal.
    /// </summary>
    public class MantenimientoRecepcionFichaDto
    {
        /// <summary>
        /// Same members and types as MantenimientoRecepcionDto, kept as a separate type, so a
        /// change to one does not carry over to the other.
        /// </summary>
        public int codempresa { get; set; }
        public int codficha { get; set; }
        public string codcliente { get; set; }
        public string cliente { get; set; }
        public string articulo { get; set; }
        public string imei { get; set; }
        public string descripcion { get; set; }
        public string recibe { get; set; }
        public string tecnico { get; set; }
        public string tipo { get; set; }
        public string marca { get; set; }
        public string diagnostico1 { get; set; }
        public string diagnostico2 { get; set; }
        public string entrega { get; set; }
        public DateTime fechaR { get; set; }
        public DateTime? fechaD { get; set; }
        public DateTime? fechaN { get; set; }
        public DateTime? fechaRetiro { get; set; }
        public int retiro { get; set; }
        public int satisfaccion { get; set; }
        public int notificacion { get; set; }
        public int sinSolucion { get; set; }
        public int reincidente { get; set; }
        public double valorReparacion { get; set; }
        public double adelanto { get; set; }
    }
}
