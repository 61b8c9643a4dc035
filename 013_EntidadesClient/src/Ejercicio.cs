/*
 * Wraps one fiscal-period record, a year number with start and end dates, a status and a company
 * code, and delegates every query and change to the service in ServiceLocator.Ejercicio, whose
 * methods have the same names and shapes as those EjercicioApiClient implements. Each operation
 * comes in a blocking form, which waits on the task with GetAwaiter().GetResult() so failures
 * surface as the original exception rather than an AggregateException, and an async form that
 * awaits with ConfigureAwait(false). List results are copied into DataTables with fixed column
 * names. Save and delete calls read the instance fields through ToDto or an input DTO, so the
 * fields must be set before those calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Ejercicio
    {
        public int ejercicio { get; set; }
        public DateTime fechainicial { get; set; }
        public DateTime fechafinal { get; set; }
        public string status { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// The 1901-01-01 dates, status "N" and zero codes are the values the object keeps whenever
        /// no record is loaded into it.
        /// </summary>
        public Ejercicio()
        {
            ejercicio = 0;
            fechainicial = new DateTime(1901, 1, 1);
            fechafinal = new DateTime(1901, 1, 1);
            status = "N";
            codempresa = 0;
        }

        /// <summary>
        /// Chaining to this() sets the defaults first, so if Top1 returns null nothing is copied:
        /// new Ejercicio(2024, 5) with no matching record leaves ejercicio 0 and codempresa 0, not
        /// 2024 and 5.
        /// </summary>
        public Ejercicio(int ejercicio, int codempresa) : this()
        {
            var dto = ServiceLocator.Ejercicio.Top1(ejercicio, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.ejercicio = dto.ejercicio;
                fechainicial = dto.fechainicial;
                fechafinal = dto.fechafinal;
                // A null status from the service is replaced with "N", so status stays non-null
                // after loading.
                status = dto.status ?? "N";
                this.codempresa = dto.codempresa;
            }
        }

        public int CantReg(int codempresa) =>
            ServiceLocator.Ejercicio.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds a four-column table, one row per returned item, with values added in column
        /// order; codempresa is not included because every row belongs to the requested company.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var filas = ServiceLocator.Ejercicio.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var tt = new DataTable();
            tt.Columns.AddDedup("ejercicio", typeof(int));
            tt.Columns.AddDedup("fechainicial", typeof(DateTime));
            tt.Columns.AddDedup("fechafinal", typeof(DateTime));
            tt.Columns.AddDedup("status", typeof(string));
            foreach (var e in filas)
                tt.Rows.Add(e.ejercicio, e.fechainicial, e.fechafinal, e.status ?? "");
            // AcceptChanges marks every row Unchanged, so code that checks RowState or uses a data
            // adapter does not treat the loaded rows as new inserts.
            tt.AcceptChanges();
            return tt;
        }

        public async Task<int> CantRegAsync(int codempresa) =>
            await ServiceLocator.Ejercicio.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Same table shape as ObtenerTodos; because of ConfigureAwait(false) the table is built on
        /// whatever thread the service call completes on, not the caller's context.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var filas = await ServiceLocator.Ejercicio.ObtenerTodos(codempresa).ConfigureAwait(false);
            var tt = new DataTable();
            tt.Columns.AddDedup("ejercicio", typeof(int));
            tt.Columns.AddDedup("fechainicial", typeof(DateTime));
            tt.Columns.AddDedup("fechafinal", typeof(DateTime));
            tt.Columns.AddDedup("status", typeof(string));
            foreach (var e in filas)
                tt.Rows.Add(e.ejercicio, e.fechainicial, e.fechafinal, e.status ?? "");
            tt.AcceptChanges();
            return tt;
        }

        public bool ExisteReg(int ejercicio, int codempresa) =>
            ServiceLocator.Ejercicio.ExisteReg(ejercicio, codempresa).GetAwaiter().GetResult();

        public async Task<bool> ExisteRegAsync(int ejercicio, int codempresa) =>
            await ServiceLocator.Ejercicio.ExisteReg(ejercicio, codempresa).ConfigureAwait(false);

        public int EjercicioProximo(int ejercicio, int codempresa) =>
            ServiceLocator.Ejercicio.EjercicioProximo(ejercicio, codempresa).GetAwaiter().GetResult();

        public async Task<int> EjercicioProximoAsync(int ejercicio, int codempresa) =>
            await ServiceLocator.Ejercicio.EjercicioProximo(ejercicio, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot of the current fields; later changes to the object are not sent unless
        /// Agregar or Modificar is called again.
        /// </summary>
        public void Agregar() =>
            ServiceLocator.Ejercicio.Agregar(ToDto()).GetAwaiter().GetResult();
        public void Modificar() =>
            ServiceLocator.Ejercicio.Modificar(ToDto()).GetAwaiter().GetResult();
        /// <summary>
        /// Unlike Agregar and Modificar, this reads no instance fields: the status, year and
        /// company come only from the arguments.
        /// </summary>
        public void Cerrar(string estado, int anio, int codempresa)
        {
            var input = new EjercicioCerrarInputDto { estado = estado, anio = anio, codempresa = codempresa };
            ServiceLocator.Ejercicio.Cerrar(input).GetAwaiter().GetResult();
        }
        public void Eliminar(int ejercicio, int codempresa) =>
            ServiceLocator.Ejercicio.Eliminar(ejercicio, codempresa).GetAwaiter().GetResult();
        public async Task AgregarAsync() => await ServiceLocator.Ejercicio.Agregar(ToDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.Ejercicio.Modificar(ToDto()).ConfigureAwait(false);
        public async Task CerrarAsync(string estado, int anio, int codempresa)
        {
            var input = new EjercicioCerrarInputDto { estado = estado, anio = anio, codempresa = codempresa };
            await ServiceLocator.Ejercicio.Cerrar(input).ConfigureAwait(false);
        }
        public async Task EliminarAsync(int ejercicio, int codempresa) =>
            await ServiceLocator.Ejercicio.Eliminar(ejercicio, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The server receives the header fields and the detail lines together; esNuevo tells it
        /// whether to insert or update the header. A null detalles is sent as an empty list.
        /// </summary>
        public void GuardarAtomico(bool esNuevo, List<EjercicioDetalleItemDto> detalles)
        {
            var input = new EjercicioGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                ejercicio = ejercicio,
                fechainicial = fechainicial,
                fechafinal = fechafinal,
                status = status ?? "",
                codempresa = codempresa,
                Detalles = detalles ?? new List<EjercicioDetalleItemDto>()
            };
            var result = ServiceLocator.Ejercicio.GuardarAtomico(input).GetAwaiter().GetResult();
            // A null result or Success false both throw; the message is the server's Error when
            // present, otherwise the fixed fallback text, so no failure passes silently.
            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo guardar el ejercicio.");
        }

        public async Task GuardarAtomicoAsync(bool esNuevo, List<EjercicioDetalleItemDto> detalles)
        {
            var input = new EjercicioGuardarAtomicoInputDto
            {
                EsNuevo = esNuevo,
                ejercicio = ejercicio,
                fechainicial = fechainicial,
                fechafinal = fechafinal,
                status = status ?? "",
                codempresa = codempresa,
                Detalles = detalles ?? new List<EjercicioDetalleItemDto>()
            };
            var result = await ServiceLocator.Ejercicio.GuardarAtomico(input).ConfigureAwait(false);
            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo guardar el ejercicio.");
        }

        /// <summary>
        /// Unlike Eliminar, which only waits for the call, this checks the result object and throws
        /// when Success is false.
        /// </summary>
        public void EliminarAtomico(int ejercicio, int codempresa)
        {
            var result = ServiceLocator.Ejercicio.EliminarAtomico(ejercicio, codempresa).GetAwaiter().GetResult();
            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo eliminar el ejercicio.");
        }

        public async Task EliminarAtomicoAsync(int ejercicio, int codempresa)
        {
            var result = await ServiceLocator.Ejercicio.EliminarAtomico(ejercicio, codempresa).ConfigureAwait(false);
            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo eliminar el ejercicio.");
        }
        public int ObtenerEjercicio(int mes, int año, int codempresa) =>
            ServiceLocator.Ejercicio.ObtenerEjercicio(mes, año, codempresa).GetAwaiter().GetResult();

        public int PeridoCerrado(int año, int codempresa) =>
            ServiceLocator.Ejercicio.PeridoCerrado(año, codempresa).GetAwaiter().GetResult();

        public async Task<int> ObtenerEjercicioAsync(int mes, int año, int codempresa) =>
            await ServiceLocator.Ejercicio.ObtenerEjercicio(mes, año, codempresa).ConfigureAwait(false);

        public async Task<int> PeridoCerradoAsync(int año, int codempresa) =>
            await ServiceLocator.Ejercicio.PeridoCerrado(año, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns a single status column with one row per returned item; an empty result gives an
        /// empty table with that column defined.
        /// </summary>
        public DataTable ValidezPeriodo(int mes, int año, int codempresa)
        {
            var filas = ServiceLocator.Ejercicio.ValidezPeriodo(mes, año, codempresa).GetAwaiter().GetResult();
            var tt = new DataTable();
            tt.Columns.AddDedup("status", typeof(string));
            foreach (var e in filas)
                tt.Rows.Add(e.status ?? "");
            tt.AcceptChanges();
            return tt;
        }

        /// <summary>
        /// Each returned integer becomes one row; the column is named "Ejercicio" with a capital E,
        /// unlike the "ejercicio" column of the other tables.
        /// </summary>
        public DataTable PeriodosAbiertos(int anioActual, int codempresa)
        {
            var filas = ServiceLocator.Ejercicio.PeriodosAbiertos(anioActual, codempresa).GetAwaiter().GetResult();
            var tt = new DataTable();
            tt.Columns.AddDedup("Ejercicio", typeof(int));
            foreach (var ej in filas)
                tt.Rows.Add(ej);
            tt.AcceptChanges();
            return tt;
        }

        public async Task<DataTable> ValidezPeriodoAsync(int mes, int año, int codempresa)
        {
            var filas = await ServiceLocator.Ejercicio.ValidezPeriodo(mes, año, codempresa).ConfigureAwait(false);
            var tt = new DataTable();
            tt.Columns.AddDedup("status", typeof(string));
            foreach (var e in filas)
                tt.Rows.Add(e.status ?? "");
            tt.AcceptChanges();
            return tt;
        }

        public async Task<DataTable> PeriodosAbiertosAsync(int anioActual, int codempresa)
        {
            var filas = await ServiceLocator.Ejercicio.PeriodosAbiertos(anioActual, codempresa).ConfigureAwait(false);
            var tt = new DataTable();
            tt.Columns.AddDedup("Ejercicio", typeof(int));
            foreach (var ej in filas)
                tt.Rows.Add(ej);
            tt.AcceptChanges();
            return tt;
        }

        /// <summary>
        /// The only place where instance fields become an EjercicioDto; a null status is sent as an
        /// empty string.
        /// </summary>
        private EjercicioDto ToDto() => new EjercicioDto
        {
            ejercicio = ejercicio,
            fechainicial = fechainicial,
            fechafinal = fechafinal,
            status = status ?? "",
            codempresa = codempresa
        };

        /// <summary>
        /// The search term and company travel together in one input DTO, and the result is laid out
        /// with the same four columns as ObtenerTodos.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var filas = ServiceLocator.Ejercicio.Buscar(new EjercicioBuscarInputDto { codempresa = codempresa, termino = termino }).GetAwaiter().GetResult();
            var tt = new DataTable();
            tt.Columns.AddDedup("ejercicio", typeof(int));
            tt.Columns.AddDedup("fechainicial", typeof(DateTime));
            tt.Columns.AddDedup("fechafinal", typeof(DateTime));
            tt.Columns.AddDedup("status", typeof(string));
            foreach (var e in filas)
                tt.Rows.Add(e.ejercicio, e.fechainicial, e.fechafinal, e.status ?? "");
            tt.AcceptChanges();
            return tt;
        }
        /// <summary>
        /// The async counterpart of the loading constructor, with the same null handling: no record
        /// leaves the defaults untouched.
        /// </summary>
        private async Task InitializeFromApiAsync1(int ejercicio, int codempresa)
        {
            var dto = await ServiceLocator.Ejercicio.Top1(ejercicio, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.ejercicio = dto.ejercicio;
                fechainicial = dto.fechainicial;
                fechafinal = dto.fechafinal;
                status = dto.status ?? "N";
                this.codempresa = dto.codempresa;
            }
        }

        /// <summary>
        /// A constructor cannot await, so this factory first builds a default instance and then
        /// fills it through InitializeFromApiAsync1.
        /// </summary>
        public static async Task<Ejercicio> CreateAsync(int ejercicio, int codempresa)
        {
            var instance = new Ejercicio();
            await instance.InitializeFromApiAsync1(ejercicio, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// The async twin of Buscar, producing the same four-column table.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var filas = await ServiceLocator.Ejercicio.Buscar(new EjercicioBuscarInputDto { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            var tt = new DataTable();
            tt.Columns.AddDedup("ejercicio", typeof(int));
            tt.Columns.AddDedup("fechainicial", typeof(DateTime));
            tt.Columns.AddDedup("fechafinal", typeof(DateTime));
            tt.Columns.AddDedup("status", typeof(string));
            foreach (var e in filas)
                tt.Rows.Add(e.ejercicio, e.fechainicial, e.fechafinal, e.status ?? "");
            tt.AcceptChanges();
            return tt;
        }
    
    }
}
