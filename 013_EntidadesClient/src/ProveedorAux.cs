/*
 * Represents one supplier auxiliary record as an object whose properties hold its fields. Each
 * operation builds a DTO or argument list and calls the service exposed as
 * ServiceLocator.ProveedorAux. Every operation exists twice: an async version that awaits the
 * service, and a synchronous one that blocks on the same task with GetAwaiter().GetResult(), so
 * exceptions surface unwrapped. Loading goes through CreateAsync or the two-argument constructor;
 * both copy a found record into the properties or reset them to empty defaults. List results are
 * flattened into a five-column DataTable.
 */
using System;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using System.Data;

namespace Entidades.Client
{
    public class ProveedorAux
    {
        /// <summary>
        /// Null strings are sent as "", while codempresa, valido and both dates go unchanged; an
        /// instance that was never loaded therefore sends codempresa 0 and DateTime.MinValue dates.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.ProveedorAux.Agregar(new ProveedorAuxDto
            {
                codproveedor = this.codproveedor ?? "",
                codempresa = this.codempresa,
                detalle = this.detalle ?? "",
                desde = this.desde,
                hasta = this.hasta,
                institucion = this.institucion ?? "",
                tipo = this.tipo ?? "",
                valido = this.valido
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds exactly the same DTO as AgregarAsync, so a field added to one mapping must also
        /// be added to the other and to the synchronous copies.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.ProveedorAux.Modificar(new ProveedorAuxDto
            {
                codproveedor = this.codproveedor ?? "",
                codempresa = this.codempresa,
                detalle = this.detalle ?? "",
                desde = this.desde,
                hasta = this.hasta,
                institucion = this.institucion ?? "",
                tipo = this.tipo ?? "",
                valido = this.valido
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the key pair is sent. A null codproveedor becomes "", which is also what a load
        /// that found nothing leaves in the property.
        /// </summary>
        public async Task EliminarAsync()
        {
            await ServiceLocator.ProveedorAux.Eliminar(
                this.codproveedor ?? "",
                this.codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses only its arguments, not the instance properties, and passes them on without the
        /// null-to-empty replacement the other writers apply.
        /// </summary>
        public async Task ValidarAcuerdoAsync(string acuerdo, string tipo, string codproveedor, int codempresa)
        {
            await ServiceLocator.ProveedorAux.ValidarAcuerdo(new ProveedorAuxValidarAcuerdoInputDto
            {
                acuerdo = acuerdo,
                tipo = tipo,
                codproveedor = codproveedor,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(string codproveedor, string tipo, int codempresa)
        {
            var list = await ServiceLocator.ProveedorAux.ObtenerTodos(codproveedor, tipo, codempresa).ConfigureAwait(false);

            var dt = new DataTable();
            // The column order sets the positional order of the values in Rows.Add below; the list
            // DTO uses capitalised names such as Detalle, while the column named tipo stays lower
            // case.
            dt.Columns.AddDedup("Detalle", typeof(string));
            dt.Columns.AddDedup("Desde", typeof(DateTime));
            dt.Columns.AddDedup("Hasta", typeof(DateTime));
            dt.Columns.AddDedup("Institucion", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));

            foreach (var item in list)
            {
                // Values are matched to columns by position, so reordering either the columns or
                // these arguments shifts data between columns. Null strings become "", and an
                // empty list gives a table with only the columns.
                dt.Rows.Add(
                    item.Detalle ?? "",
                    item.Desde,
                    item.Hasta,
                    item.Institucion ?? "",
                    item.tipo ?? ""
                );
            }
            // AcceptChanges sets every row to Unchanged, so GetChanges on the returned table
            // reports nothing until the caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExisteRegistroAsync(string codproveedor, int codempresa)
        {
            return await ServiceLocator.ProveedorAux.ExisteRegistro(codproveedor, codempresa).ConfigureAwait(false);
        }

        public string codproveedor { get; set; }
        public int codempresa { get; set; }
        public string detalle { get; set; }
        public string institucion { get; set; }
        public string tipo { get; set; }
        public int valido { get; set; }
        public DateTime desde { get; set; }
        public DateTime hasta { get; set; }

        /// <summary>
        /// Async counterpart of the two-argument constructor: it awaits the lookup instead of
        /// blocking on it.
        /// </summary>
        public static async Task<ProveedorAux> CreateAsync(string codproveedor, int codempresa)
        {
            var instance = new ProveedorAux();
            await instance.InitializeFromApiAsync(codproveedor, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync(string codproveedor, int codempresa)
        {
            // A null result is handled as no record found.
            var dto = await ServiceLocator.ProveedorAux.Top1(codproveedor, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codproveedor = dto.codproveedor ?? "";
                this.codempresa = dto.codempresa;
                detalle = dto.detalle ?? "";
                tipo = dto.tipo ?? "";
                valido = dto.valido;
                institucion = dto.institucion ?? "";
                desde = dto.desde;
                hasta = dto.hasta;
            }
            else
            {
                // When nothing is found, codproveedor is cleared but codempresa keeps the
                // requested value. For example, loading ("P01", 3) with no match leaves
                // codproveedor "", codempresa 3, valido 0 and both dates at DateTime.MinValue.
                this.codproveedor = "";
                this.codempresa = codempresa;
                detalle = "";
                institucion = "";
                tipo = "";
                valido = 0;
                desde = DateTime.MinValue;
                hasta = DateTime.MinValue;
            }
        }

        public ProveedorAux() { }

        public ProveedorAux(string codproveedor, int codempresa)
        {
            // Blocks on the same Top1 call as InitializeFromApiAsync and applies the same two
            // branches, so any change to the mapping must be made in both places.
            var dto = ServiceLocator.ProveedorAux.Top1(codproveedor, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codproveedor = dto.codproveedor ?? "";
                this.codempresa = dto.codempresa;
                detalle = dto.detalle ?? "";
                tipo = dto.tipo ?? "";
                valido = dto.valido;
                institucion = dto.institucion ?? "";
                desde = dto.desde;
                hasta = dto.hasta;
            }
            else
            {
                this.codproveedor = "";
                this.codempresa = codempresa;
                detalle = "";
                institucion = "";
                tipo = "";
                valido = 0;
                desde = DateTime.MinValue;
                hasta = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Synchronous twin of AgregarAsync; GetResult rethrows the service's exception directly
        /// instead of wrapping it in an AggregateException.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.ProveedorAux.Agregar(new ProveedorAuxDto
            {
                codproveedor = this.codproveedor ?? "",
                codempresa = this.codempresa,
                detalle = this.detalle ?? "",
                desde = this.desde,
                hasta = this.hasta,
                institucion = this.institucion ?? "",
                tipo = this.tipo ?? "",
                valido = this.valido
            }).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.ProveedorAux.Modificar(new ProveedorAuxDto
            {
                codproveedor = this.codproveedor ?? "",
                codempresa = this.codempresa,
                detalle = this.detalle ?? "",
                desde = this.desde,
                hasta = this.hasta,
                institucion = this.institucion ?? "",
                tipo = this.tipo ?? "",
                valido = this.valido
            }).GetAwaiter().GetResult();
        }

        public void Eliminar()
        {
            ServiceLocator.ProveedorAux.Eliminar(
                this.codproveedor ?? "",
                this.codempresa).GetAwaiter().GetResult();
        }

        public void ValidarAcuerdo(string acuerdo, string tipo, string codproveedor, int codempresa)
        {
            ServiceLocator.ProveedorAux.ValidarAcuerdo(new ProveedorAuxValidarAcuerdoInputDto
            {
                acuerdo = acuerdo,
                tipo = tipo,
                codproveedor = codproveedor,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same table layout as ObtenerTodosAsync, built from a blocking call.
        /// </summary>
        public DataTable ObtenerTodos(string codproveedor, string tipo, int codempresa)
        {
            var list = ServiceLocator.ProveedorAux.ObtenerTodos(codproveedor, tipo, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Detalle", typeof(string));
            dt.Columns.AddDedup("Desde", typeof(DateTime));
            dt.Columns.AddDedup("Hasta", typeof(DateTime));
            dt.Columns.AddDedup("Institucion", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));

            foreach (var item in list)
            {
                dt.Rows.Add(
                    item.Detalle ?? "",
                    item.Desde,
                    item.Hasta,
                    item.Institucion ?? "",
                    item.tipo ?? ""
                );
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The flag comes straight from the service; a null codproveedor is passed on unchanged
        /// here.
        /// </summary>
        public bool ExisteRegistro(string codproveedor, int codempresa)
        {
            return ServiceLocator.ProveedorAux.ExisteRegistro(codproveedor, codempresa).GetAwaiter().GetResult();
        }
    }
}
