/*
 * Client-side entity for payment requests. It loads, lists, pages, counts and saves records
 * through ServiceLocator.PagoSolicitud, with every call scoped by codempresa. The instance fields
 * hold one record. The constructor that takes codigo and codempresa, or CreateAsync, fills them
 * from Top1, and Agregar or Modificar send them back through ToDto. List calls turn the returned
 * DTOs into DataTables: ObtenerTodos builds its own column layout, and the other list calls share
 * ToDataTable. Every blocking method has an Async counterpart that awaits the same service call
 * instead of blocking the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class PagoSolicitud
    {
        public int codigo { get; set; }
        public string codproveedor { get; set; }
        public string concepto { get; set; }
        public string cuenta { get; set; }
        public string observacion { get; set; }
        public string ctaRemitente { get; set; }
        public string formaPago { get; set; }
        public double valor { get; set; }
        public int codempresa { get; set; }
        public DateTime fecha { get; set; }

        /// <summary>
        /// Fills every field with a non-null value (empty strings, zero, and 1 January 1901 for
        /// fecha), so a new instance can be sent through ToDto or bound to a form without null
        /// checks.
        /// </summary>
        public PagoSolicitud()
        {
            this.codigo = 0;
            this.codproveedor = "";
            this.concepto = "";
            this.cuenta = "";
            this.observacion = "";
            this.ctaRemitente = "";
            this.formaPago = "";
            this.valor = 0;
            this.codempresa = 0;
            this.fecha = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// Chains to the default constructor first. When Top1 yields null, the instance keeps those
        /// defaults instead of failing, and codigo stays 0. The lookup blocks the constructing
        /// thread until it finishes.
        /// </summary>
        public PagoSolicitud(int codigo, int codempresa) : this()
        {
            // GetAwaiter().GetResult() blocks until the task completes and rethrows a failure as
            // its own exception, not wrapped in an AggregateException.
            var dto = ServiceLocator.PagoSolicitud.Top1(codigo, codempresa).GetAwaiter().GetResult();
            if (dto == null) return;

            this.codigo = dto.codigo;
            // Null strings from the DTO become empty strings, keeping the no-null rule that the
            // default constructor set up.
            this.codproveedor = dto.codproveedor ?? "";
            this.concepto = dto.concepto ?? "";
            this.cuenta = dto.cuenta ?? "";
            this.observacion = dto.observacion ?? "";
            this.ctaRemitente = dto.ctaRemitente ?? "";
            this.formaPago = dto.formaPago ?? "";
            this.valor = dto.valor;
            this.codempresa = dto.codempresa;
            this.fecha = dto.fecha;
        }

        /// <summary>
        /// Each blocking wrapper below passes its arguments straight to the matching service call
        /// and waits for the result on the calling thread.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.PagoSolicitud.CantReg(codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int codigo, int codempresa)
            => ServiceLocator.PagoSolicitud.ExisteReg(codigo, codempresa).GetAwaiter().GetResult();

        public int SiguienteCodigo(int codempresa)
            => ServiceLocator.PagoSolicitud.SiguienteCodigo(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// This method receives list rows with their own field names, unlike the other list
        /// methods. It builds a table whose first six columns have capitalised headers, followed by
        /// four lowercase ones, with no codempresa column. Code that reads columns by name must
        /// know which method produced the table.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var list = ServiceLocator.PagoSolicitud.ObtenerTodos(codempresa).GetAwaiter().GetResult();

            var table = new DataTable();
            table.Columns.AddDedup("Codigo", typeof(int));
            table.Columns.AddDedup("Fecha", typeof(DateTime));
            table.Columns.AddDedup("Proveedor", typeof(string));
            table.Columns.AddDedup("Concepto", typeof(string));
            table.Columns.AddDedup("Cuenta", typeof(string));
            table.Columns.AddDedup("Valor", typeof(double));
            table.Columns.AddDedup("codproveedor", typeof(string));
            table.Columns.AddDedup("observacion", typeof(string));
            table.Columns.AddDedup("ctaRemitente", typeof(string));
            table.Columns.AddDedup("formaPago", typeof(string));

            // Enumerates the result directly, so the service call must return a list; an empty
            // list gives a table with columns and no rows.
            foreach (var row in list)
            {
                // DataRowCollection.Add matches values to columns by position, so reordering
                // either the column list or these arguments shifts data into the wrong columns.
                table.Rows.Add(
                    row.Codigo,
                    row.Fecha,
                    row.Proveedor ?? "",
                    row.Concepto ?? "",
                    row.Cuenta ?? "",
                    row.Valor,
                    row.codproveedor ?? "",
                    row.observacion ?? "",
                    row.ctaRemitente ?? "",
                    row.formaPago ?? ""
                );
            }

            // AcceptChanges marks every added row Unchanged, so the returned table reports no
            // pending changes until the caller edits it.
            table.AcceptChanges();
            return table;
        }

        public DataTable ObtenerPorProveedor(string codproveedor, int codempresa)
            => ToDataTable(ServiceLocator.PagoSolicitud.ObtenerPorProveedor(codproveedor, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
            => ToDataTable(ServiceLocator.PagoSolicitud.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Sends codempresa, the page number and the page size as one input DTO. totalpaginas is
        /// copied from the result, and the rows go through ToDataTable. The page numbering base and
        /// any out-of-range page are handled by the service, not here.
        /// </summary>
        public DataTable ObtenerTodosPaginado(
            int codempresa,
            int paginasolicitada,
            int registrospagina,
            out int totalpaginas)
        {
            var dto = ServiceLocator.PagoSolicitud
                .ObtenerTodosPaginado(new PagoSolicitudPaginadoInputDto
                {
                    codempresa = codempresa,
                    paginaSolicitada = paginasolicitada,
                    registrosPagina = registrospagina
                })
                .GetAwaiter().GetResult();

            totalpaginas = dto.totalPaginas;
            return ToDataTable(dto.filas);
        }

        /// <summary>
        /// Sends a ToDto snapshot of the current fields. codigo is sent as it stands, so a caller
        /// wanting a new code sets it first, for example from SiguienteCodigo.
        /// </summary>
        public void Agregar()
            => ServiceLocator.PagoSolicitud.Agregar(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Sends the same ToDto snapshot as Agregar, to the service's update call.
        /// </summary>
        public void Modificar()
            => ServiceLocator.PagoSolicitud.Modificar(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Deletes by the keys passed in, not by this instance's own codigo and codempresa.
        /// </summary>
        public void Eliminar(int codigo, int codempresa)
            => ServiceLocator.PagoSolicitud.Eliminar(codigo, codempresa).GetAwaiter().GetResult();

        // -------- Async parallels --------

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.PagoSolicitud.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// The Async methods mirror the blocking ones. ConfigureAwait(false) lets each continuation
        /// run without returning to the caller's synchronization context.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int codigo, int codempresa)
            => await ServiceLocator.PagoSolicitud.ExisteReg(codigo, codempresa).ConfigureAwait(false);

        public async Task<int> SiguienteCodigoAsync(int codempresa)
            => await ServiceLocator.PagoSolicitud.SiguienteCodigo(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds the same ten-column table as ObtenerTodos. A column change made in one must be
        /// copied to the other, or the two shapes drift apart.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator.PagoSolicitud.ObtenerTodos(codempresa).ConfigureAwait(false);

            var table = new DataTable();
            table.Columns.AddDedup("Codigo", typeof(int));
            table.Columns.AddDedup("Fecha", typeof(DateTime));
            table.Columns.AddDedup("Proveedor", typeof(string));
            table.Columns.AddDedup("Concepto", typeof(string));
            table.Columns.AddDedup("Cuenta", typeof(string));
            table.Columns.AddDedup("Valor", typeof(double));
            table.Columns.AddDedup("codproveedor", typeof(string));
            table.Columns.AddDedup("observacion", typeof(string));
            table.Columns.AddDedup("ctaRemitente", typeof(string));
            table.Columns.AddDedup("formaPago", typeof(string));

            foreach (var row in list)
            {
                table.Rows.Add(
                    row.Codigo,
                    row.Fecha,
                    row.Proveedor ?? "",
                    row.Concepto ?? "",
                    row.Cuenta ?? "",
                    row.Valor,
                    row.codproveedor ?? "",
                    row.observacion ?? "",
                    row.ctaRemitente ?? "",
                    row.formaPago ?? ""
                );
            }

            table.AcceptChanges();
            return table;
        }

        public async Task<DataTable> ObtenerPorProveedorAsync(string codproveedor, int codempresa)
            => ToDataTable(await ServiceLocator.PagoSolicitud.ObtenerPorProveedor(codproveedor, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => ToDataTable(await ServiceLocator.PagoSolicitud.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false));

        public async Task AgregarAsync()
            => await ServiceLocator.PagoSolicitud.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.PagoSolicitud.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codigo, int codempresa)
            => await ServiceLocator.PagoSolicitud.Eliminar(codigo, codempresa).ConfigureAwait(false);

        // -------- helpers --------

        private PagoSolicitudDto ToDto() => new PagoSolicitudDto
        {
            codigo = codigo,
            codproveedor = codproveedor ?? "",
            concepto = concepto ?? "",
            cuenta = cuenta ?? "",
            observacion = observacion ?? "",
            ctaRemitente = ctaRemitente ?? "",
            formaPago = formaPago ?? "",
            valor = valor,
            codempresa = codempresa,
            fecha = fecha
        };

        /// <summary>
        /// Shared table builder for ObtenerPorProveedor, ObtenerTodosCriterio and the paged call.
        /// It makes one lowercase column per DTO field, including codempresa, in DTO order.
        /// </summary>
        private static DataTable ToDataTable(List<PagoSolicitudDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("concepto", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("observacion", typeof(string));
            dt.Columns.AddDedup("ctaRemitente", typeof(string));
            dt.Columns.AddDedup("formaPago", typeof(string));
            dt.Columns.AddDedup("valor", typeof(double));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("fecha", typeof(DateTime));

            // A null list yields an empty table that still has all ten columns, so callers binding
            // to column names need no separate null path.
            if (list != null)
            {
                foreach (var row in list)
                {
                    dt.Rows.Add(
                        row.codigo,
                        row.codproveedor ?? "",
                        row.concepto ?? "",
                        row.cuenta ?? "",
                        row.observacion ?? "",
                        row.ctaRemitente ?? "",
                        row.formaPago ?? "",
                        row.valor,
                        row.codempresa,
                        row.fecha
                    );
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Async alternative to the loading constructor, since a constructor can't await. It
        /// creates a default instance, then fills it from Top1 and keeps the defaults if no record
        /// comes back.
        /// </summary>
        public static async Task<PagoSolicitud> CreateAsync(int codigo, int codempresa)
        {
            var instance = new PagoSolicitud();
            await instance.InitializeFromApiAsync(codigo, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Repeats the constructor's field mapping. A field added to one must be added to the other
        /// so both load paths give the same object.
        /// </summary>
        private async Task InitializeFromApiAsync(int codigo, int codempresa)
        {
            var dto = await ServiceLocator.PagoSolicitud.Top1(codigo, codempresa).ConfigureAwait(false);
            if (dto == null) return;

            this.codigo = dto.codigo;
            this.codproveedor = dto.codproveedor ?? "";
            this.concepto = dto.concepto ?? "";
            this.cuenta = dto.cuenta ?? "";
            this.observacion = dto.observacion ?? "";
            this.ctaRemitente = dto.ctaRemitente ?? "";
            this.formaPago = dto.formaPago ?? "";
            this.valor = dto.valor;
            this.codempresa = dto.codempresa;
            this.fecha = dto.fecha;
        }
    }
}
