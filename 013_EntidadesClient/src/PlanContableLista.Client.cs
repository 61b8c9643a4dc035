/*
 * Exposes a plan-contable-lista record as a mutable object whose four properties are filled from
 * ServiceLocator.PlanContableLista and sent back through it. Loading goes through Top1, either
 * blocking in the constructor or awaited in CreateAsync. Writes copy the current properties into a
 * fresh DTO via BuildDto, so set the properties before calling Agregar, Modificar or Eliminar.
 * Listing returns a DataTable with four fixed columns. Each synchronous method blocks on the same
 * service call that its Async twin awaits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class PlanContableLista
    {
        public int codempresa { get; set; }
        public string codcuenta { get; set; } = "";
        public string codlista { get; set; } = "";
        public string lista { get; set; } = "";

        public PlanContableLista() { }

        public PlanContableLista(int codempresa, string codcuenta, string codlista)
        {
            // Blocks on Top1; a null result or null members leave 0 and empty strings rather than
            // nulls.
            var entity = ServiceLocator.PlanContableLista.Top1(codempresa, codcuenta, codlista)
                                 .GetAwaiter().GetResult();
            this.codempresa = entity?.codempresa ?? 0;
            this.codcuenta = entity?.codcuenta ?? "";
            this.codlista = entity?.codlista ?? "";
            this.lista = entity?.lista ?? "";
        }

        /// <summary>
        /// The listing uses only its arguments, not this instance's properties.
        /// </summary>
        public DataTable ObtenerTodos(string codlista, int codempresa) =>
            ListaToDt(ServiceLocator.PlanContableLista.ObtenerTodos(codlista, codempresa)
                            .GetAwaiter().GetResult());

        public async Task<DataTable> ObtenerTodosAsync(string codlista, int codempresa) =>
            ListaToDt(await ServiceLocator.PlanContableLista.ObtenerTodos(codlista, codempresa)
                                .ConfigureAwait(false));

        public void Agregar() =>
            ServiceLocator.PlanContableLista.Agregar(BuildDto()).GetAwaiter().GetResult();

        public async Task AgregarAsync() =>
            await ServiceLocator.PlanContableLista.Agregar(BuildDto()).ConfigureAwait(false);

        public void Modificar() =>
            ServiceLocator.PlanContableLista.Modificar(BuildDto()).GetAwaiter().GetResult();

        public async Task ModificarAsync() =>
            await ServiceLocator.PlanContableLista.Modificar(BuildDto()).ConfigureAwait(false);

        public void Eliminar() =>
            ServiceLocator.PlanContableLista.Eliminar(BuildDto()).GetAwaiter().GetResult();

        public async Task EliminarAsync() =>
            await ServiceLocator.PlanContableLista.Eliminar(BuildDto()).ConfigureAwait(false);

        /// <summary>
        /// Same field mapping as the blocking constructor, kept private so that only CreateAsync
        /// runs it, on a new instance.
        /// </summary>
        private async Task InitializeFromApiAsync(int codempresa, string codcuenta, string codlista)
        {
            var e = await ServiceLocator.PlanContableLista.Top1(codempresa, codcuenta, codlista).ConfigureAwait(false);
            this.codempresa = e?.codempresa ?? 0;
            this.codcuenta = e?.codcuenta ?? "";
            this.codlista = e?.codlista ?? "";
            this.lista = e?.lista ?? "";
        }

        private PlanContableListaDto BuildDto() => new PlanContableListaDto
        {
            codempresa = codempresa,
            codcuenta = codcuenta,
            codlista = codlista,
            lista = lista,
        };

        public static async Task<PlanContableLista> CreateAsync(int codempresa, string codcuenta, string codlista)
        {
            var instance = new PlanContableLista();
            await instance.InitializeFromApiAsync(codempresa, codcuenta, codlista).ConfigureAwait(false);
            return instance;
        }

        private static DataTable ListaToDt(
            List<PlanContableListaDto> lista)
        {
            var dt = new DataTable();
            // Column order is codempresa, codlista, codcuenta, lista, which differs from the
            // property order; the Rows.Add arguments below follow this column order, so change
            // both together.
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("lista", typeof(string));

            // A null list yields an empty four-column table; null strings in an item become empty
            // strings.
            foreach (var e in lista ?? new List<PlanContableListaDto>())
                dt.Rows.Add(e.codempresa, e.codlista ?? "", e.codcuenta ?? "", e.lista ?? "");

            return dt;
        }
    }
}
