using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhRolQuincenaService
    {
        Task<bool> UsaModeloRolAsync(int codempresa, int anio, int mes);
        Task<RhRolQuincenaDto> Top1ByCodRolQuincenaAsync(int codRolQuincena);
        Task<RhRolQuincenaDto> BuscarActivoAsync(int codempresa, int mes, int anio, int quincena);
        Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
        Task<GalvefenTablaDto> GenerarQuincenaAsync(int codempresa, int mes, int anio, int quincena, int diaCorte);
        Task<RhRolQuincenaOperacionResultDto> GuardarQuincenaAsync(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario);
        Task<RhRolQuincenaOperacionResultDto> PagarQuincenaAsync(int codRolQuincena, string forma, string cuenta, string codcuentaingresoegreso, DateTime? fechaCorte, string usuario);
        Task<RhRolQuincenaOperacionResultDto> RevertirQuincenaAsync(int codRolQuincena, string usuario);
        Task<List<GalvefenTablaDto>> ContabilizarMensualQuincenaAsync(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante, string codcentrocostos, string numeracion, string auxiliarc, string usuario);
        Task<List<GalvefenTablaDto>> ProvisionarMensualQuincenaAsync(int codempresa, int mes, int anio, int ejercicio, string codtipocomprobante, string codcentrocostos, string numeracion, string auxiliarc, string usuario);
        Task<GalvefenTablaDto> ObtenerQuincenaAsync(int codRolQuincena, int codempresa);

        // Configuración y readiness del nuevo módulo de quincenas
        Task<int> LeerParametroAsync(int codempresa, string codigo);
        Task<bool> ExisteQuincenaPendienteAsync(int codempresa);
        Task GuardarActivacionAsync(int codempresa, bool activo);

        // Generación y cálculo automático de la quincena (motor nativo inspirado en Rol USA)
        Task<GalvefenTablaDto> GenerarQuincenaV2Async(int codempresa, int mes, int anio, int quincena, int diaCorte);
        Task<RhRolQuincenaOperacionResultDto> GuardarQuincenaV2Async(int codempresa, int mes, int anio, int quincena, int diaCorte, string usuario);

        /// <summary>
        /// Revierte una quincena ya pagada: cancela los movimientos de nómina y préstamos,
        /// regenera los adelantos descontados y devuelve la quincena a estado generado.
        /// </summary>
        Task<RhRolQuincenaOperacionResultDto> RevertirQuincenaV2Async(int codRolQuincena, string usuario);

        /// <summary>
        /// Recalcula el IR en una quincena pendiente leyendo el día de pago del detalle
        /// guardado (o hoy como fallback). Permite corregir IR cuando se cuelga el día
        /// de pago de la última quincena después de calcularla.
        /// </summary>
        Task<RhRolQuincenaOperacionResultDto> RecalcularIRQuincenaAsync(int codRolQuincena, string usuario);

        Task<GalvefenTablaDto> ObtenerEmpleadosParaPagoAsync(int codRolQuincena, int codempresa);
        Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoAsync(RhRolQuincenaPagoDetalladoRequestDto req);
        Task<RhRolQuincenaOperacionResultDto> PagarQuincenaDetalladoV2Async(RhRolQuincenaPagoDetalladoRequestDto req);
        Task<RhRolQuincenaValidacionDto> PuedeGenerarAsync(int codempresa, int mes, int anio, int quincena);
        Task<RhRolQuincenaValidacionDto> PuedeContabilizarAsync(int codempresa, int mes, int anio);
        Task<GalvefenTablaDto> ObtenerCierreQuincenaAsync(int codempresa, int mes, int anio);
    }
}
