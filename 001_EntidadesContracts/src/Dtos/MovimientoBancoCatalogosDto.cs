/*
 * Catalogue payloads for the bank-movement screen, split into two groups. Each group carries a
 * contract version and a correlation id alongside lists of accounts, movement types, cost centres,
 * branches and other lookups. Account and cash-box entries carry a decimal balance.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    public class MovimientoBancoCuentaCatalogoDto
    {
        public string Cod { get; set; }
        public string Cuenta { get; set; }
        public decimal Saldo { get; set; }
    }

    public class MovimientoBancoCajaCatalogoDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public decimal Saldo { get; set; }
    }

    public class MovimientoBancoCatalogosGrupo1Dto
    {
        /// <summary>
        /// An object built without setting this field reports version 1.
        /// </summary>
        public int ContratoVersion { get; set; } = 1;
        public string CorrelationId { get; set; }
        /// <summary>
        /// Unlike the table DTOs, these lists have no initializer and stay null until assigned.
        /// Grupo1 holds the accounts for the movement itself, and Grupo2 holds a separate reference
        /// list of the same entry type.
        /// </summary>
        public List<MovimientoBancoCuentaCatalogoDto> CuentasBancariasMovimiento { get; set; }
        public List<TipoMovimientoBancoMovDto> TiposMovimientoIngreso { get; set; }
        public List<TipoMovimientoCajaCboDto> CuentasIngresoEgresoLegacy { get; set; }
        public List<DuiGastosCboDto> GastosImportacion { get; set; }
        public List<DuiCboDto> Duis { get; set; }
        public ProveedorTablaDto ProveedoresImportacion { get; set; }
        public List<CentroCostosCboDto> CentrosCostos { get; set; }
    }

    public class MovimientoBancoCatalogosGrupo2Dto
    {
        public int ContratoVersion { get; set; } = 1;
        public string CorrelationId { get; set; }
        public List<MovimientoBancoCuentaCatalogoDto> CuentasBancariasReferencia { get; set; }
        public List<SucursalCboDto> Sucursales { get; set; }
        public List<TipoMovimientoBancoMovDto> TiposMovimientoEgreso { get; set; }
        public GalvefenTablaDto PlanContable { get; set; }
        public List<MovimientoBancoCajaCatalogoDto> Cajas { get; set; }
        public GalvefenTablaDto GuiasAereas { get; set; }
        public List<AuxiliarCboDto> AuxiliaresContables { get; set; }
    }
}
