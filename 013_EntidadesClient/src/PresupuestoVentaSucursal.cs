/*
 * Keeps a branch's sales budget and provision amounts as mutable properties and forwards reads,
 * existence checks, saves and deletes to ServiceLocator.PresupuestoVentaSucursal. Each operation
 * exists twice. The async method awaits the service task, and its synchronous twin blocks on the
 * same task with GetAwaiter().GetResult(), which rethrows the original exception rather than an
 * AggregateException. Only the save methods use the instance state, copying all seven properties
 * through BuildDto; the others take branch and company as arguments.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente de la entidad PresupuestoVentaSucursal.
    /// Consume la API en lugar de ejecutar ADO.NET.
    /// </summary>
    public class PresupuestoVentaSucursal
    {
        /// <summary>
        /// Returns the DTO without copying it into this instance's properties. To save changes to a
        /// loaded record, assign the properties first.
        /// </summary>
        public async Task<PresupuestoVentaSucursalDto> ObtenerPorSucursalAsync(string codsucursal, int codempresa)
        {
            return await ServiceLocator.PresupuestoVentaSucursal
                .ObtenerPorSucursal(codsucursal, codempresa)
                .ConfigureAwait(false);
        }

        public async Task<bool> ExisteAsync(string codsucursal, int codempresa)
        {
            return await ServiceLocator.PresupuestoVentaSucursal
                .Existe(codsucursal, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends whatever the properties hold at call time, so set codsucursal and codempresa
        /// first. Otherwise the defaults send an empty branch code and company 0.
        /// </summary>
        public async Task GuardarAsync()
        {
            await ServiceLocator.PresupuestoVentaSucursal
                .Guardar(BuildDto())
                .ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codsucursal, int codempresa)
        {
            await ServiceLocator.PresupuestoVentaSucursal
                .Eliminar(codsucursal, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Starts as an empty string, so BuildDto sends "" rather than null when no branch was
        /// assigned.
        /// </summary>
        public string codsucursal { get; set; } = "";
        public int    codempresa { get; set; }
        public decimal presupuestoVentaDiario { get; set; }
        public decimal presupuestoVentaMes    { get; set; }
        public decimal ProvisionIVA      { get; set; }
        public decimal ProvisionArriendo { get; set; }
        public decimal ProvisionPrestamo { get; set; }

        public PresupuestoVentaSucursal()
        {
        }

        public PresupuestoVentaSucursalDto ObtenerPorSucursal(string codsucursal, int codempresa)
        {
            return ServiceLocator.PresupuestoVentaSucursal
                .ObtenerPorSucursal(codsucursal, codempresa)
                .GetAwaiter()
                .GetResult();
        }

        public bool Existe(string codsucursal, int codempresa)
        {
            return ServiceLocator.PresupuestoVentaSucursal
                .Existe(codsucursal, codempresa)
                .GetAwaiter()
                .GetResult();
        }

        public void Guardar()
        {
            ServiceLocator.PresupuestoVentaSucursal
                .Guardar(BuildDto())
                .GetAwaiter()
                .GetResult();
        }

        public void Eliminar(string codsucursal, int codempresa)
        {
            ServiceLocator.PresupuestoVentaSucursal
                .Eliminar(codsucursal, codempresa)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Copies the properties one by one into a new DTO. A property added to the class must also
        /// be added here, or Guardar and GuardarAsync will not send it.
        /// </summary>
        private PresupuestoVentaSucursalDto BuildDto()
        {
            return new PresupuestoVentaSucursalDto
            {
                codsucursal            = this.codsucursal,
                codempresa             = this.codempresa,
                presupuestoVentaDiario = this.presupuestoVentaDiario,
                presupuestoVentaMes    = this.presupuestoVentaMes,
                ProvisionIVA           = this.ProvisionIVA,
                ProvisionArriendo      = this.ProvisionArriendo,
                ProvisionPrestamo      = this.ProvisionPrestamo
            };
        }
    }
}
