/*
 * Defines the data shapes for the CRM's automotive layer: a status and summary-count pair, catalog
 * options, spare parts, vehicles with their mileage readings and owners, and work orders with
 * their lines. Read and input shapes are separate classes. CrmVehiculoDto and CrmOrdenTrabajoDto
 * carry VersionActual and display-only fields such as names and counts. The Guardar, Propietario
 * and Estado inputs carry VersionEsperada instead and none of those display fields. No class holds
 * logic, every list property starts empty, and every string property except Origen has no
 * initializer, so it is null until set.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Capa automotriz del CRM: vehículos, propietarios históricos y órdenes
    /// de trabajo. Es aditiva: solo se usa en grupos que activan
    /// CrmGrupoConfiguracion.Automotriz y el identificador principal es el VIN.
    /// </summary>
    public sealed class CrmAutomotrizEstadoDto
    {
        public bool Disponible { get; set; }

        /// <summary>"full" (VIN, propietarios e historial) o "basico" (ficha por cliente).</summary>
        public string VersionEsquema { get; set; }

        public string Mensaje { get; set; }
    }

    /// <summary>
    /// Plain independent counters, each zero until filled; nothing in the class ties them together,
    /// so a consumer should not assume, for example, that VehiculosEnTaller is at most Vehiculos.
    /// </summary>
    public sealed class CrmAutomotrizResumenDto
    {
        public int Vehiculos { get; set; }

        public int VehiculosEnTaller { get; set; }

        public int OrdenesAbiertas { get; set; }

        public int EsperandoRepuesto { get; set; }

        public int EntregasPendientes { get; set; }
    }

    public sealed class CrmAutomotrizCatalogosDto
    {
        /// <summary>
        /// Both catalogs start as empty lists, so they can be enumerated without a null check
        /// unless a caller or deserializer assigns null.
        /// </summary>
        public List<CrmAutomotrizOpcionDto> Marcas { get; set; } = new List<CrmAutomotrizOpcionDto>();

        public List<CrmAutomotrizOpcionDto> Sucursales { get; set; } = new List<CrmAutomotrizOpcionDto>();
    }

    /// <summary>
    /// Code/name pair shared by both catalogs in CrmAutomotrizCatalogosDto.
    /// </summary>
    public sealed class CrmAutomotrizOpcionDto
    {
        public string Codigo { get; set; }

        public string Nombre { get; set; }
    }

    public sealed class CrmRepuestoDto
    {
        public string CodArticulo { get; set; }

        public string Nombre { get; set; }

        public string NumeroPieza { get; set; }

        public string Marca { get; set; }

        /// <summary>
        /// Price and stock are decimals, so fractional stock quantities are representable, unlike
        /// the int counters elsewhere in this file.
        /// </summary>
        public decimal Precio { get; set; }

        public decimal StockActual { get; set; }
    }

    /// <summary>
    /// Not sealed because CrmVehiculoDetalleDto derives from it; CrmCuentaDetalleDto also holds a
    /// list of these in Vehiculos.
    /// </summary>
    public class CrmVehiculoDto
    {
        public Guid CrmVehiculoId { get; set; }

        public int CodEmpresa { get; set; }

        /// <summary>
        /// Nullable, so a vehicle row can exist with no account id, unlike CrmOrdenTrabajoDto,
        /// where CrmCuentaId is a plain Guid.
        /// </summary>
        public Guid? CrmCuentaId { get; set; }

        public string CuentaNombre { get; set; }

        public string Vin { get; set; }

        public string Placa { get; set; }

        /// <summary>
        /// CodMarca and Marca are separate fields; only CodMarca appears in
        /// CrmVehiculoGuardarInputDto, so Marca exists on the read side only.
        /// </summary>
        public string CodMarca { get; set; }

        public string Marca { get; set; }

        public string Modelo { get; set; }

        public string VersionVehiculo { get; set; }

        public short Anio { get; set; }

        public string Color { get; set; }

        public string NumeroMotor { get; set; }

        /// <summary>
        /// Mileage is a long, while the maintenance interval MantenimientoCadaKm below is an int.
        /// </summary>
        public long Kilometraje { get; set; }

        public string Estado { get; set; }

        public DateTime? FechaVenta { get; set; }

        public DateTime? GarantiaDesde { get; set; }

        public DateTime? GarantiaHasta { get; set; }

        public string Observacion { get; set; }

        /// <summary>
        /// Read-side version number; in this file, VersionEsperada on the Guardar, Propietario and
        /// Estado inputs carries the same kind of value back.
        /// </summary>
        public int VersionActual { get; set; }

        public DateTime FechaModificacionUtc { get; set; }

        /// <summary>Órdenes de trabajo que aún no cierran.</summary>
        public int OrdenesAbiertas { get; set; }

        public DateTime? UltimoServicioUtc { get; set; }

        /// <summary>Verdadero cuando tiene al menos una orden de trabajo sin cerrar.</summary>
        public bool EnTaller { get; set; }

        /// <summary>Activo fijo vinculado si el grupo integra Activo Fijo.</summary>
        public long? CodActivo { get; set; }

        /// <summary>
        /// These intervals are nullable, so an unset interval (null) differs from 0; PlanKm and
        /// PlanMeses are plain ints and read 0 when not filled.
        /// </summary>
        public int? MantenimientoCadaKm { get; set; }

        public short? MantenimientoCadaMeses { get; set; }

        public int PlanKm { get; set; }

        public int PlanMeses { get; set; }

        public long? UltimoKilometraje { get; set; }

        public DateTime? UltimoKilometrajeFecha { get; set; }

        /// <summary>
        /// The next-maintenance date and kilometre values are nullable independently, so either one
        /// can be present without the other.
        /// </summary>
        public DateTime? ProximoMantenimientoFecha { get; set; }

        public long? ProximoMantenimientoKm { get; set; }

        public bool MantenimientoVencido { get; set; }

        public string MotivoMantenimiento { get; set; }

        /// <summary>
        /// Two separate flags; the class does not force them to be mutually exclusive.
        /// </summary>
        public bool GarantiaVigente { get; set; }

        public bool GarantiaPorVencer { get; set; }
    }

    /// <summary>
    /// Adds four child lists to the vehicle row, each starting empty; Reparaciones holds
    /// CrmEquipoFichaDto entries, not work orders.
    /// </summary>
    public sealed class CrmVehiculoDetalleDto : CrmVehiculoDto
    {
        public List<CrmVehiculoPropietarioDto> Propietarios { get; set; } = new List<CrmVehiculoPropietarioDto>();

        public List<CrmOrdenTrabajoDto> OrdenesTrabajo { get; set; } = new List<CrmOrdenTrabajoDto>();

        public List<CrmEquipoFichaDto> Reparaciones { get; set; } = new List<CrmEquipoFichaDto>();

        public List<CrmVehiculoKilometrajeDto> Kilometrajes { get; set; } = new List<CrmVehiculoKilometrajeDto>();
    }

    /// <summary>
    /// One mileage reading, keyed by a long id; CodFicha is a nullable int, so a reading may carry
    /// no such reference.
    /// </summary>
    public sealed class CrmVehiculoKilometrajeDto
    {
        public long CrmVehiculoKilometrajeId { get; set; }

        public DateTime Fecha { get; set; }

        public long Kilometraje { get; set; }

        public string Origen { get; set; }

        public int? CodFicha { get; set; }

        public string Observacion { get; set; }

        public string CreadoPor { get; set; }
    }

    /// <summary>
    /// Fecha is optional. Origen is "MANUAL" unless the caller sets another value. This input
    /// carries no VersionEsperada, unlike the vehicle save input.
    /// </summary>
    public sealed class CrmVehiculoKilometrajeInputDto
    {
        public int CodEmpresa { get; set; }

        public long Kilometraje { get; set; }

        public DateTime? Fecha { get; set; }

        public string Origen { get; set; } = "MANUAL";

        public string Observacion { get; set; }
    }

    public sealed class CrmVehiculoPropietarioDto
    {
        public Guid CrmVehiculoPropietarioId { get; set; }

        public Guid CrmCuentaId { get; set; }

        public string CuentaNombre { get; set; }

        public string Rol { get; set; }

        public DateTime FechaDesde { get; set; }

        public DateTime? FechaHasta { get; set; }

        public bool Activo { get; set; }

        public string Observacion { get; set; }
    }

    /// <summary>
    /// Carries the editable vehicle fields but no CrmVehiculoId and none of the computed ones such
    /// as OrdenesAbiertas, EnTaller, GarantiaVigente or the next-maintenance values.
    /// MantenimientoCadaKm and MantenimientoCadaMeses are its only maintenance inputs.
    /// </summary>
    public sealed class CrmVehiculoGuardarInputDto
    {
        public int CodEmpresa { get; set; }

        public Guid? CrmCuentaId { get; set; }

        public string Vin { get; set; }

        public string Placa { get; set; }

        public string CodMarca { get; set; }

        public string Modelo { get; set; }

        public string VersionVehiculo { get; set; }

        public short Anio { get; set; }

        public string Color { get; set; }

        public string NumeroMotor { get; set; }

        public long Kilometraje { get; set; }

        public string Estado { get; set; }

        public DateTime? FechaVenta { get; set; }

        public DateTime? GarantiaDesde { get; set; }

        public DateTime? GarantiaHasta { get; set; }

        public string Observacion { get; set; }

        public int? MantenimientoCadaKm { get; set; }

        public short? MantenimientoCadaMeses { get; set; }

        /// <summary>
        /// The version the caller holds, matching VersionActual on CrmVehiculoDto by name; it is 0
        /// when not set.
        /// </summary>
        public int VersionEsperada { get; set; }
    }

    /// <summary>
    /// CrmCuentaId and FechaDesde are not nullable, so an unset FechaDesde arrives as
    /// DateTime.MinValue rather than null.
    /// </summary>
    public sealed class CrmVehiculoPropietarioInputDto
    {
        public int CodEmpresa { get; set; }

        public Guid CrmCuentaId { get; set; }

        public DateTime FechaDesde { get; set; }

        public string Observacion { get; set; }

        public int VersionEsperada { get; set; }
    }

    /// <summary>
    /// Work-order read shape: Vehiculo, Vin, Placa and CuentaNombre are display strings carried
    /// beside the CrmVehiculoId and CrmCuentaId keys.
    /// </summary>
    public sealed class CrmOrdenTrabajoDto
    {
        public Guid CrmOrdenTrabajoId { get; set; }

        /// <summary>
        /// A numeric order number beside the Guid key; neither work-order input carries it.
        /// </summary>
        public long NumeroOrden { get; set; }

        public int CodEmpresa { get; set; }

        public Guid CrmVehiculoId { get; set; }

        public Guid CrmCuentaId { get; set; }

        public string Vehiculo { get; set; }

        public string Vin { get; set; }

        public string Placa { get; set; }

        public string CuentaNombre { get; set; }

        public string CodSucursal { get; set; }

        public string Tipo { get; set; }

        public string Estado { get; set; }

        public string Asesor { get; set; }

        public string Tecnico { get; set; }

        public DateTime? FechaCitaUtc { get; set; }

        public DateTime FechaIngresoUtc { get; set; }

        public DateTime? FechaPrometidaUtc { get; set; }

        public DateTime? FechaCierreUtc { get; set; }

        public long KilometrajeIngreso { get; set; }

        public string QuejaCliente { get; set; }

        public string Diagnostico { get; set; }

        public string Observacion { get; set; }

        /// <summary>
        /// TotalEstimado is a plain decimal stored on the order; this class does not compute it
        /// from Detalles.
        /// </summary>
        public decimal TotalEstimado { get; set; }

        public int VersionActual { get; set; }

        public DateTime FechaModificacionUtc { get; set; }

        public List<CrmOrdenTrabajoDetalleDto> Detalles { get; set; } = new List<CrmOrdenTrabajoDetalleDto>();
    }

    /// <summary>
    /// Lacks NumeroOrden, CrmCuentaId, Estado, FechaIngresoUtc and any version field, so the caller
    /// supplies none of them and names the vehicle only by CrmVehiculoId.
    /// </summary>
    public sealed class CrmOrdenTrabajoCrearInputDto
    {
        public int CodEmpresa { get; set; }

        public Guid CrmVehiculoId { get; set; }

        public string CodSucursal { get; set; }

        public string Tipo { get; set; }

        public string Asesor { get; set; }

        public string Tecnico { get; set; }

        public DateTime? FechaCitaUtc { get; set; }

        public DateTime? FechaPrometidaUtc { get; set; }

        public long KilometrajeIngreso { get; set; }

        public string QuejaCliente { get; set; }

        public string Diagnostico { get; set; }

        public string Observacion { get; set; }

        /// <summary>
        /// Lines use the separate CrmOrdenTrabajoDetalleInputDto type and start as an empty list.
        /// </summary>
        public List<CrmOrdenTrabajoDetalleInputDto> Detalles { get; set; } = new List<CrmOrdenTrabajoDetalleInputDto>();
    }

    /// <summary>
    /// Carries the target Estado plus optional text fields; the strings are null when unset, and
    /// null and empty are different values here.
    /// </summary>
    public sealed class CrmOrdenTrabajoEstadoInputDto
    {
        public int CodEmpresa { get; set; }

        public int VersionEsperada { get; set; }

        public string Estado { get; set; }

        public string Diagnostico { get; set; }

        public string Tecnico { get; set; }

        public string Observacion { get; set; }
    }
}
