/*
 * Declares the asynchronous contract for per-company energy tracking: catalogs of areas, meters
 * and equipment, sub-meter readings, production consumption, real invoices, a monthly
 * reconciliation and a dashboard diagram. Catalog saves return int, while readings, consumptions
 * and invoices return long.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IEnergiaProduccionService
    {
        // Catálogos
        Task<int> GuardarArea(EnergiaAreaDto dto);
        /// <summary>
        /// incluirInactivos defaults to true, so a call that omits it passes true.
        /// </summary>
        Task<List<EnergiaAreaDto>> ObtenerAreas(int codempresa, bool incluirInactivos = true);
        Task<int> GuardarMedidor(EnergiaMedidorDto dto);
        Task<List<EnergiaMedidorDto>> ObtenerMedidores(int codempresa, bool incluirInactivos = true);

        // Lecturas sub-medidores
        Task<long> RegistrarLectura(EnergiaLecturaInputDto dto);
        Task<List<EnergiaLecturaDto>> ObtenerLecturas(int codempresa, DateTime desde, DateTime hasta, int? medidorid = null);

        // Producción → kWh
        Task<int> GuardarEquipo(EnergiaEquipoDto dto);
        Task<List<EnergiaEquipoDto>> ObtenerEquipos(int codempresa, bool incluirInactivos = true);
        Task<long> RegistrarConsumo(EnergiaConsumoInputDto dto);
        Task<List<EnergiaConsumoDto>> ObtenerConsumos(int codempresa, DateTime desde, DateTime hasta, int? ordenid = null);

        // Factura real + conciliación
        Task<long> GuardarFactura(EnergiaFacturaDto dto);
        Task<List<EnergiaFacturaDto>> ObtenerFacturas(int codempresa, int anio, int mes);
        /// <summary>
        /// Conciliar takes a usuario and works on one year and month. ObtenerConciliacion returns
        /// the same DTO type for the same period keys, without a user.
        /// </summary>
        Task<EnergiaConciliacionDto> Conciliar(int codempresa, int anio, int mes, string usuario);
        Task<EnergiaConciliacionDto> ObtenerConciliacion(int codempresa, int anio, int mes);

        // Dashboard
        Task<EnergiaDiagramaDto> ObtenerDiagrama(int codempresa);
    }
}
