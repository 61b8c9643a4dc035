/*
 * Data shapes for a reception screen that consults CRM. A context object bundles the CRM account
 * and its client code, the responsible user, contact exclusions, a vehicle summary, contacts,
 * earlier repairs, equipment, a recurrence summary and warning texts. Two request types carry a
 * mileage reading and the data needed to create a vehicle from reception. Lists and the
 * Reincidencia object are created empty on construction. Vehiculo has no initializer and stays
 * null until assigned, so readers must check it.
 */
using System;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Dtos
{
    public sealed class CrmContextoRecepcionDto
    {
        /// <summary>
        /// No rule here links CrmHabilitado to the other members; they keep their defaults unless
        /// set.
        /// </summary>
        public bool CrmHabilitado { get; set; }
        /// <summary>
        /// Nullable, so a context can hold a client code without a CRM account id.
        /// </summary>
        public Guid? CrmCuentaId { get; set; }
        public string CodCliente { get; set; } = "";
        public string CuentaNombre { get; set; } = "";
        public string Responsable { get; set; } = "";
        public string ResponsableUsuario { get; set; } = "";
        public bool ExcluidoCorreo { get; set; }
        public bool ExcluidoWhatsApp { get; set; }
        public CrmVehiculoRecepcionDto Vehiculo { get; set; }
        public List<CrmContextoContactoDto> Contactos { get; set; } = new();
        public List<CrmEquipoFichaDto> ReparacionesAnteriores { get; set; } = new();

        // Equipos y estado de reincidencia
        public List<CrmEquipoDto> Equipos { get; set; } = new();
        public CrmReincidenciaDto Reincidencia { get; set; } = new();
        public List<string> Avisos { get; set; } = new();
    }

    public sealed class CrmContextoContactoDto
    {
        public Guid CrmContactoId { get; set; }
        public string Nombre { get; set; } = "";
        public string Correo { get; set; } = "";
        public string Telefono { get; set; } = "";
        /// <summary>
        /// NoContactar and Activo are independent flags, so a contact can be active and still
        /// marked NoContactar.
        /// </summary>
        public bool NoContactar { get; set; }
        public bool Activo { get; set; }
    }

    public sealed class CrmReincidenciaDto
    {
        public bool EquipoConocido { get; set; }
        /// <summary>
        /// CodActivo is long? while FichaAbierta is int?, so the asset code and the open record
        /// number use different ranges.
        /// </summary>
        public long? CodActivo { get; set; }
        public bool Reincidente { get; set; }
        public int? FichaAbierta { get; set; }
        public bool OtroCliente { get; set; }
        public List<CrmEquipoFichaDto> FichasAnteriores { get; set; } = new();
    }

    public sealed class ReparacionKilometrajeRequest
    {
        /// <summary>
        /// A long, so readings above the int limit of 2,147,483,647 still fit.
        /// </summary>
        public long Kilometraje { get; set; }
    }

    public sealed class CrmVehiculoDesdeRecepcionRequest
    {
        public string CodCliente { get; set; } = "";
        public string Vin { get; set; } = "";
        public string Placa { get; set; } = "";
        public string CodMarca { get; set; } = "";
        public string Modelo { get; set; } = "";
        public string Color { get; set; } = "";
        /// <summary>
        /// Anio is a short, so years above 32767 cannot be stored.
        /// </summary>
        public short Anio { get; set; }
        public long Kilometraje { get; set; }
        /// <summary>
        /// Both warranty bounds are optional; a request may set one, both or neither.
        /// </summary>
        public DateTime? GarantiaDesde { get; set; }
        public DateTime? GarantiaHasta { get; set; }
    }

    public sealed class CrmVehiculoRecepcionDto
    {
        public bool Existe { get; set; }
        /// <summary>
        /// Existe and PuedeCrear are separate flags, so the DTO can report a missing vehicle and,
        /// independently, whether creation is allowed.
        /// </summary>
        public bool PuedeCrear { get; set; }
        public Guid? CrmVehiculoId { get; set; }
        public Guid? CrmCuentaId { get; set; }
        public bool PropietarioDistinto { get; set; }
        public string Vin { get; set; } = "";
        public string Placa { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Propietario { get; set; } = "";
        public DateTime? GarantiaDesde { get; set; }
        public DateTime? GarantiaHasta { get; set; }
        /// <summary>
        /// Stored as its own value; nothing here derives it from GarantiaDesde and GarantiaHasta.
        /// </summary>
        public bool GarantiaVigente { get; set; }
        public long? UltimoKilometraje { get; set; }
        public DateTime? UltimoKilometrajeFecha { get; set; }
        public DateTime? ProximoMantenimientoFecha { get; set; }
        /// <summary>
        /// The next maintenance has an optional date and an optional km bound, and
        /// MantenimientoVencido is likewise a stored flag rather than a computed one.
        /// </summary>
        public long? ProximoMantenimientoKm { get; set; }
        public bool MantenimientoVencido { get; set; }
        public bool EnTaller { get; set; }
    }
}
