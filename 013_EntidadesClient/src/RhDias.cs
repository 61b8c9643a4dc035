/*
 * Wraps the rh-dias service reached through ServiceLocator.RhDias as a mutable record object. The
 * dia, fecha, codempresa and anio properties hold one row: CreateAsync or the two-argument
 * constructor fill them from Top1, and ToDto copies them into the DTO that the add and modify
 * calls send. Each service call has an async form and a blocking form that waits on the same task
 * with GetAwaiter().GetResult(). List results come back as DataTables: ObtenerTodos builds Dia,
 * Fecha and Anio columns from the list DTO, while the other list methods use ToDataTable, which
 * has lowercase names and an extra codempresa column.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhDias
    {
        // ====== Versiones asíncronas ======

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.RhDias.CantReg(codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(DateTime fecha, int codempresa)
            => await ServiceLocator.RhDias.ExisteReg(fecha, codempresa).ConfigureAwait(false);

        /// <summary>
        /// ToDataTable only accepts RhDiasDto items, so the RhDiasListaDto rows are copied here
        /// instead. A caller binding by column name must use Dia, Fecha and Anio for this table but
        /// dia, fecha, codempresa and anio for ObtenerPorAnio.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.RhDias.ObtenerTodos(codempresa).ConfigureAwait(false);

            var tabla = new DataTable();
            tabla.Columns.AddDedup("Dia", typeof(string));     // ← evita crash por duplicados
            tabla.Columns.AddDedup("Fecha", typeof(DateTime));
            tabla.Columns.AddDedup("Anio", typeof(int));

            foreach (var x in lista)
            {
                tabla.Rows.Add(x.Dia ?? "", x.Fecha, x.Anio);
            }

            // AcceptChanges marks every added row Unchanged, so RowState and GetChanges show no
            // pending edits on the new table.
            tabla.AcceptChanges();
            return tabla;
        }

        public async Task<DataTable> ObtenerPorAnioAsync(int anio, int codempresa)
        {
            var list = await ServiceLocator.RhDias.ObtenerPorAnio(anio, codempresa).ConfigureAwait(false);
            return ToDataTable(list);
        }

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var list = await ServiceLocator.RhDias.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            return ToDataTable(list);
        }

        /// <summary>
        /// Sends the current property values as a new record, so dia, fecha, codempresa and anio
        /// must be set before the call.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.RhDias.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// fechaKey and codempresaKey locate the stored row, while ToDto supplies the new values,
        /// so a row's own date or company can be changed by passing the old key here.
        /// </summary>
        public async Task ModificarAsync(DateTime fechaKey, int codempresaKey)
            => await ServiceLocator.RhDias.Modificar(fechaKey, codempresaKey, ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(DateTime fecha, int codempresa)
            => await ServiceLocator.RhDias.Eliminar(fecha, codempresa).ConfigureAwait(false);

        /// <summary>
        /// When Top1 returns null, the properties are reset to an empty dia, 1 Jan 2000, company 0
        /// and year 0. These differ from the 1901 defaults that a plain new RhDias() keeps, so the
        /// two cases can be told apart by fecha.
        /// </summary>
        private async Task InitializeFromApiAsync1(DateTime fecha, int codempresa)
        {
            var dto = await ServiceLocator.RhDias.Top1(fecha, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                dia = dto.dia ?? "";
                this.fecha = dto.fecha;
                this.codempresa = dto.codempresa;
                anio = dto.anio;
            }
            else
            {
                dia = "";
                this.fecha = new DateTime(2000, 1, 1);
                this.codempresa = 0;
                anio = 0;
            }
        }

        /// <summary>
        /// A constructor cannot await, so this builds an empty instance and then loads it through
        /// InitializeFromApiAsync1.
        /// </summary>
        public static async Task<RhDias> CreateAsync(DateTime fecha, int codempresa)
        {
            var instance = new RhDias();
            await instance.InitializeFromApiAsync1(fecha, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ====== Estado ======
        public string dia { get; set; } = "";
        public DateTime fecha { get; set; } = new(1901, 1, 1);
        public int codempresa { get; set; } = 0;
        public int anio { get; set; } = 0;

        public RhDias() { }

        /// <summary>
        /// Blocking counterpart of CreateAsync. It applies the same copy-or-reset logic, so both
        /// ways of loading give identical property values for the same Top1 result.
        /// </summary>
        public RhDias(DateTime fecha, int codempresa) : this()
        {
            var dto = ServiceLocator.RhDias.Top1(fecha, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                dia = dto.dia ?? "";
                this.fecha = dto.fecha;
                this.codempresa = dto.codempresa;
                anio = dto.anio;
            }
            else
            {
                dia = "";
                this.fecha = new DateTime(2000, 1, 1);
                this.codempresa = 0;
                anio = 0;
            }
        }

        // ====== Versiones síncronas ======
        public int CantReg(int codempresa)
            => ServiceLocator.RhDias.CantReg(codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(DateTime fecha, int codempresa)
            => ServiceLocator.RhDias.ExisteReg(fecha, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.RhDias.ObtenerTodos(codempresa).GetAwaiter().GetResult();

            var tabla = new DataTable();
            tabla.Columns.AddDedup("Dia", typeof(string));     // ← evita crash por duplicados
            tabla.Columns.AddDedup("Fecha", typeof(DateTime));
            tabla.Columns.AddDedup("Anio", typeof(int));

            foreach (var x in lista)
            {
                tabla.Rows.Add(x.Dia ?? "", x.Fecha, x.Anio);
            }

            tabla.AcceptChanges();
            return tabla;
        }

        public DataTable ObtenerPorAnio(int anio, int codempresa)
            => ToDataTable(ServiceLocator.RhDias.ObtenerPorAnio(anio, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
            => ToDataTable(ServiceLocator.RhDias.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult());

        public void Agregar()
            => ServiceLocator.RhDias.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar(DateTime fechaKey, int codempresaKey)
            => ServiceLocator.RhDias.Modificar(fechaKey, codempresaKey, ToDto()).GetAwaiter().GetResult();

        public void Eliminar(DateTime fecha, int codempresa)
            => ServiceLocator.RhDias.Eliminar(fecha, codempresa).GetAwaiter().GetResult();

        // ====== Helpers privados ======
        private RhDiasDto ToDto() => new()
        {
            dia = dia ?? "",
            fecha = fecha,
            codempresa = codempresa,
            anio = anio
        };

        /// <summary>
        /// A null list yields an empty table that still has all four columns, so callers can bind
        /// the result without a null check.
        /// </summary>
        private static DataTable ToDataTable(List<RhDiasDto> list)
        {
            var tabla = new DataTable();
            tabla.Columns.AddDedup("dia", typeof(string));
            tabla.Columns.AddDedup("fecha", typeof(DateTime));
            tabla.Columns.AddDedup("codempresa", typeof(int));
            tabla.Columns.AddDedup("anio", typeof(int));

            if (list != null)
            {
                foreach (var x in list)
                    tabla.Rows.Add(x.dia ?? "", x.fecha, x.codempresa, x.anio);
            }

            tabla.AcceptChanges();
            return tabla;
        }
    }
}
