/*
 * Defines the account data shapes: a list row, a detail view that extends it, per-company links, a
 * financial summary, a version-history entry and the input for importing a client.
 * CrmCuentaDetalleDto inherits every list-row field and adds ownership data, six child lists that
 * start empty and an eagerly created Finanzas object, with PuedeVerGrupo and PuedeVerFinanzas as
 * separate flags. None of the string properties has an initializer, so each starts null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Not sealed so CrmCuentaDetalleDto can extend it; OportunidadesAbiertas and ValorPipeline are
    /// aggregates carried as plain values.
    /// </summary>
    public class CrmCuentaListaDto
    {
        public Guid CrmCuentaId { get; set; }

        public string Identificacion { get; set; }

        public string TipoIdentificacion { get; set; }

        public string NombreLegal { get; set; }

        public string NombreComercial { get; set; }

        public string TipoCuenta { get; set; }

        public string Estado { get; set; }

        public string AlcanceComparticion { get; set; }

        public string CodCliente { get; set; }

        public int OportunidadesAbiertas { get; set; }

        public decimal ValorPipeline { get; set; }

        public int VersionActual { get; set; }

        public DateTime FechaModificacionUtc { get; set; }
    }

    public sealed class CrmCuentaEmpresaDto
    {
        public int CodEmpresa { get; set; }

        public string Empresa { get; set; }

        public string CodCliente { get; set; }

        public string RolLocal { get; set; }

        public bool EsEmpresaActual { get; set; }
    }

    /// <summary>
    /// Every member defaults to false or zero, so a new instance has Visible false and no figures.
    /// </summary>
    public sealed class CrmCuentaFinanzasDto
    {
        public bool Visible { get; set; }

        public int Facturas { get; set; }

        public decimal Ventas { get; set; }

        public decimal SaldoPendiente { get; set; }

        public int Cotizaciones { get; set; }

        public int Pedidos { get; set; }
    }

    public sealed class CrmCuentaDetalleDto : CrmCuentaListaDto
    {
        public int CodEmpresaPropietaria { get; set; }

        public int? GrupoEmpresarialId { get; set; }

        public string UsuarioPropietario { get; set; }

        public List<CrmCuentaEmpresaDto> Empresas { get; set; } = new List<CrmCuentaEmpresaDto>();

        public List<CrmContactoDto> Contactos { get; set; } = new List<CrmContactoDto>();

        public List<CrmOportunidadDto> Oportunidades { get; set; } = new List<CrmOportunidadDto>();

        public List<CrmActividadDto> Actividades { get; set; } = new List<CrmActividadDto>();

        public List<CrmDocumentoDto> Documentos { get; set; } = new List<CrmDocumentoDto>();

        public List<CrmVehiculoDto> Vehiculos { get; set; } = new List<CrmVehiculoDto>();

        public bool PuedeVerGrupo { get; set; }

        public bool PuedeVerFinanzas { get; set; }

        /// <summary>
        /// Created eagerly, so Finanzas is not null on a new detail object even when nothing fills
        /// it.
        /// </summary>
        public CrmCuentaFinanzasDto Finanzas { get; set; } = new CrmCuentaFinanzasDto();
    }

    public sealed class CrmEntidadVersionDto
    {
        public int NumeroVersion { get; set; }

        public string Operacion { get; set; }

        public string Motivo { get; set; }

        /// <summary>
        /// Holds JSON as raw text; this class does not parse it.
        /// </summary>
        public string DiferenciasJson { get; set; }

        public string HashVersion { get; set; }

        /// <summary>
        /// A byte, so values range from 0 to 255.
        /// </summary>
        public byte Canal { get; set; }

        public string Usuario { get; set; }

        public DateTime FechaUtc { get; set; }
    }

    public sealed class CrmImportarClienteInputDto
    {
        public int CodEmpresa { get; set; }

        public string CodCliente { get; set; }
    }
}
