/*
 * Wraps a remote price-record service, reached through ServiceLocator.ArticuloListaPrecio, for
 * records keyed by article code, list code and company number. Results come back either as
 * DataTables with fixed columns or as this instance's own fields. Each operation has an async
 * method that awaits the service with ConfigureAwait(false) and a synchronous twin that blocks on
 * it with GetAwaiter().GetResult(). The instance fields act as one record: the key constructor or
 * CreateAsync fills them from Top1, and AgregarAsync and ModificarAsync send them back, so they
 * must be set before either call. Most read methods return a table with no rows when the service
 * returns null.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// An instance made with the parameterless constructor holds empty strings and zeros until its
    /// fields are assigned or loaded.
    /// </summary>
    public class ArticuloListaPrecio
    {
        /// <summary>
        /// Both string keys start as "" and the loaders map null DTO strings to "", so they stay
        /// non-null unless a caller assigns null.
        /// </summary>
        public string codarticulo { get; set; } = "";
        public string codlista { get; set; } = "";
        public int codempresa { get; set; }
        public double precio { get; set; }
        public double ice { get; set; }
        public double rentabilidad { get; set; }

        /// <summary>
        /// Leaves every field at its default; CreateAsync uses it before loading asynchronously.
        /// </summary>
        public ArticuloListaPrecio()
        {
        }

        /// <summary>
        /// The parameters only select the record; the fields are copied from the returned DTO. When
        /// nothing is found, the fields keep "" and 0 rather than the requested key.
        /// </summary>
        public ArticuloListaPrecio(string codarticulo, string codlista, int codempresa)
        {
            // Blocks the calling thread inside the constructor; CreateAsync performs the same load
            // without blocking.
            var dto = ServiceLocator.ArticuloListaPrecio.Top1(codarticulo, codlista, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.codlista = dto.codlista ?? "";
                this.codempresa = dto.codempresa;
                precio = dto.precio;
                ice = dto.ice;
                rentabilidad = dto.rentabilidad;
            }
        }

        /// <summary>
        /// Returns a table shaped by NuevoDt_Full holding at most one row.
        /// </summary>
        public async Task<DataTable> Top1Async(string codarticulo, string codlista, int codempresa)
        {
            var dto = await ServiceLocator.ArticuloListaPrecio.Top1(codarticulo, codlista, codempresa).ConfigureAwait(false);
            var dt = NuevoDt_Full();
            if (dto != null)
            {
                // Rows.Add is positional, so this value order must match the column order built in
                // NuevoDt_Full: codarticulo, codlista, codempresa, precio, ice, rentabilidad.
                dt.Rows.Add(dto.codarticulo ?? "", dto.codlista ?? "", dto.codempresa, dto.precio, dto.ice, dto.rentabilidad);
            }
            return dt;
        }

        public DataTable Top1(string codarticulo, string codlista, int codempresa)
        {
            return Top1Async(codarticulo, codlista, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Passes the service's count through unchanged.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.ArticuloListaPrecio.CantReg(codempresa).ConfigureAwait(false);
        }

        public int CantReg(int codempresa)
        {
            return CantRegAsync(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds its own table instead of using NuevoDt_Full because it adds a Lista column
        /// between codlista and codempresa.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloListaPrecio.ObtenerTodosPorArticulo(codarticulo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("Lista", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("ice", typeof(double));
            dt.Columns.AddDedup("rentabilidad", typeof(double));
            if (lista != null)
            {
                // Values are added by position, so they must follow the seven columns above, with
                // Lista third.
                foreach (var d in lista)
                    dt.Rows.Add(d.codarticulo ?? "", d.codlista ?? "", d.Lista ?? "", d.codempresa, d.precio, d.ice, d.rentabilidad);
            }
            return dt;
        }

        public DataTable ObtenerTodos(string codarticulo, int codempresa)
        {
            return ObtenerTodosAsync(codarticulo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The table carries only the three numbers and no key columns, so rows can only be related
        /// to lists by the order the service returns them.
        /// </summary>
        public async Task<DataTable> ObtenerPrecios2Async(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloListaPrecio.ObtenerPrecios2(codarticulo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("ice", typeof(double));
            dt.Columns.AddDedup("rentabilidad", typeof(double));
            if (lista != null)
            {
                foreach (var d in lista)
                    dt.Rows.Add(d.precio, d.ice, d.rentabilidad);
            }
            return dt;
        }

        public DataTable ObtenerPrecios2(string codarticulo, int codempresa)
        {
            return ObtenerPrecios2Async(codarticulo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This overload differs from the one above only by the missing codarticulo parameter, and
        /// it calls ObtenerTodos instead of ObtenerTodosPorArticulo.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.ArticuloListaPrecio.ObtenerTodos(codempresa).ConfigureAwait(false);
            return BuildDtObtenerTodosBasic(lista);
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ObtenerTodosAsync(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same five-column table as ObtenerTodosAsync(int), but filled from a different service
        /// call.
        /// </summary>
        public async Task<DataTable> ObtenerTodosPrecio1Async(int codempresa)
        {
            var lista = await ServiceLocator.ArticuloListaPrecio.ObtenerTodosPrecio1(codempresa).ConfigureAwait(false);
            return BuildDtObtenerTodosBasic(lista);
        }

        public DataTable ObtenerTodosPrecio1(int codempresa)
        {
            return ObtenerTodosPrecio1Async(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shared by both company-wide reads, so they return the same shape: five columns without
        /// rentabilidad. A null list yields an empty table.
        /// </summary>
        private static DataTable BuildDtObtenerTodosBasic(System.Collections.Generic.List<ArticuloListaPrecioObtenerTodosDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("ice", typeof(double));
            if (lista != null)
            {
                foreach (var d in lista)
                    dt.Rows.Add(d.codarticulo ?? "", d.codlista ?? "", d.codempresa, d.precio, d.ice);
            }
            return dt;
        }

        /// <summary>
        /// Returns the service's answer directly, with no local check of the key.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codarticulo, string codlista, int codempresa)
        {
            return await ServiceLocator.ArticuloListaPrecio.ExisteReg(codarticulo, codlista, codempresa).ConfigureAwait(false);
        }

        public bool ExisteReg(string codarticulo, string codlista, int codempresa)
        {
            return ExisteRegAsync(codarticulo, codlista, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A null items list is replaced by an empty list, so the service always receives a list.
        /// Its result DTO is returned unchanged.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarDetalleListaAtomicoAsync(
            System.Collections.Generic.List<ArticuloListaPrecioImportItemDto> items)
        {
            var safe = items ?? new System.Collections.Generic.List<ArticuloListaPrecioImportItemDto>();
            return await ServiceLocator.ArticuloListaPrecio.ImportarDetalleListaAtomico(safe).ConfigureAwait(false);
        }

        public ImportarCatalogoResultDto ImportarDetalleListaAtomico(
            System.Collections.Generic.List<ArticuloListaPrecioImportItemDto> items)
        {
            return ImportarDetalleListaAtomicoAsync(items).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Only codlista and precio are kept from each returned item.
        /// </summary>
        public async Task<DataTable> ObtenerPreciosAsync(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloListaPrecio.ObtenerPrecios(codarticulo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("precio", typeof(double));
            if (lista != null)
            {
                foreach (var d in lista)
                    dt.Rows.Add(d.codlista ?? "", d.precio);
            }
            return dt;
        }

        public DataTable ObtenerPrecios(string codarticulo, int codempresa)
        {
            return ObtenerPreciosAsync(codarticulo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Unlike the other reads, this always returns exactly one row. When the service returns
        /// null, that row is Existe = 0 and Lista = "".
        /// </summary>
        public async Task<DataTable> VerificaPreciosAsync(string codarticulo, double precio, int codempresa)
        {
            var dto = await ServiceLocator.ArticuloListaPrecio.VerificaPrecios(codarticulo, precio, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Existe", typeof(int));
            dt.Columns.AddDedup("Lista", typeof(string));
            dt.Rows.Add(dto?.Existe ?? 0, dto?.Lista ?? "");
            return dt;
        }

        public DataTable VerificaPrecios(string codarticulo, double precio, int codempresa)
        {
            return VerificaPreciosAsync(codarticulo, precio, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends all six current field values through Agregar2 with no local validation. Load or
        /// assign the fields first, or the defaults ("" and 0) are sent.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.ArticuloListaPrecio.Agregar2(new ArticuloListaPrecioAgregar2Dto
            {
                codarticulo = codarticulo,
                codlista = codlista,
                codempresa = codempresa,
                precio = precio,
                ice = ice,
                rentabilidad = rentabilidad
            }).ConfigureAwait(false);
        }

        public void Agregar()
        {
            AgregarAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends ten price, ice and renta values for a single article and company in one DTO;
        /// parameter n goes to the DTO property with the same number. No list code is passed.
        /// </summary>
        public async Task AgregarPreciosAsync(
            string codarticulo, int codempresa,
            double precio1, double precio2, double precio3, double precio4, double precio5,
            double precio6, double precio7, double precio8, double precio9, double precio10,
            double ice1, double ice2, double ice3, double ice4, double ice5,
            double ice6, double ice7, double ice8, double ice9, double ice10,
            double renta1, double renta2, double renta3, double renta4, double renta5,
            double renta6, double renta7, double renta8, double renta9, double renta10)
        {
            await ServiceLocator.ArticuloListaPrecio.AgregarPrecios(new ArticuloListaPrecioAgregarPreciosDto
            {
                codarticulo = codarticulo,
                codempresa = codempresa,
                precio1 = precio1, precio2 = precio2, precio3 = precio3, precio4 = precio4, precio5 = precio5,
                precio6 = precio6, precio7 = precio7, precio8 = precio8, precio9 = precio9, precio10 = precio10,
                ice1 = ice1, ice2 = ice2, ice3 = ice3, ice4 = ice4, ice5 = ice5,
                ice6 = ice6, ice7 = ice7, ice8 = ice8, ice9 = ice9, ice10 = ice10,
                renta1 = renta1, renta2 = renta2, renta3 = renta3, renta4 = renta4, renta5 = renta5,
                renta6 = renta6, renta7 = renta7, renta8 = renta8, renta9 = renta9, renta10 = renta10
            }).ConfigureAwait(false);
        }

        public void AgregarPrecios(
            string codarticulo, int codempresa,
            double precio1, double precio2, double precio3, double precio4, double precio5,
            double precio6, double precio7, double precio8, double precio9, double precio10,
            double ice1, double ice2, double ice3, double ice4, double ice5,
            double ice6, double ice7, double ice8, double ice9, double ice10,
            double renta1, double renta2, double renta3, double renta4, double renta5,
            double renta6, double renta7, double renta8, double renta9, double renta10)
        {
            // Every numbered argument is a double, so swapping two of them still compiles. This
            // call must keep exactly the same order as the parameter list.
            AgregarPreciosAsync(codarticulo, codempresa,
                precio1, precio2, precio3, precio4, precio5,
                precio6, precio7, precio8, precio9, precio10,
                ice1, ice2, ice3, ice4, ice5,
                ice6, ice7, ice8, ice9, ice10,
                renta1, renta2, renta3, renta4, renta5,
                renta6, renta7, renta8, renta9, renta10)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the same six fields as AgregarAsync, key fields included, but to Modificar instead
        /// of Agregar2.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.ArticuloListaPrecio.Modificar(new ArticuloListaPrecioModificarDto
            {
                codarticulo = codarticulo,
                codlista = codlista,
                codempresa = codempresa,
                precio = precio,
                ice = ice,
                rentabilidad = rentabilidad
            }).ConfigureAwait(false);
        }

        public void Modificar()
        {
            ModificarAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Ignores the instance fields and deletes by the three keys given.
        /// </summary>
        public async Task EliminarAsync(string codarticulo, string codlista, int codempresa)
        {
            await ServiceLocator.ArticuloListaPrecio.Eliminar(codarticulo, codlista, codempresa).ConfigureAwait(false);
        }

        public void Eliminar(string codarticulo, string codlista, int codempresa)
        {
            EliminarAsync(codarticulo, codlista, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Differs from the overload above only by lacking codlista, yet it calls
        /// EliminarPorArticulo. Dropping that argument at a call site changes which service call
        /// runs.
        /// </summary>
        public async Task EliminarAsync(string codarticulo, int codempresa)
        {
            await ServiceLocator.ArticuloListaPrecio.EliminarPorArticulo(codarticulo, codempresa).ConfigureAwait(false);
        }

        public void Eliminar(string codarticulo, int codempresa)
        {
            EliminarAsync(codarticulo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Repeats the constructor's DTO-to-field mapping, so a change to the DTO must be made in
        /// both places.
        /// </summary>
        private async Task InitializeFromApiAsync(string codarticulo, string codlista, int codempresa)
        {
            var dto = await ServiceLocator.ArticuloListaPrecio.Top1(codarticulo, codlista, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.codlista = dto.codlista ?? "";
                this.codempresa = dto.codempresa;
                precio = dto.precio;
                ice = dto.ice;
                rentabilidad = dto.rentabilidad;
            }
        }

        /// <summary>
        /// Returns an instance even when no record exists; the fields then hold their defaults
        /// rather than the requested key.
        /// </summary>
        public static async Task<ArticuloListaPrecio> CreateAsync(string codarticulo, string codlista, int codempresa)
        {
            var dto = new ArticuloListaPrecio();
            await dto.InitializeFromApiAsync(codarticulo, codlista, codempresa).ConfigureAwait(false);
            return dto;
        }

        /// <summary>
        /// The column order here must match the positional values passed to Rows.Add in Top1Async.
        /// </summary>
        private static DataTable NuevoDt_Full()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("ice", typeof(double));
            dt.Columns.AddDedup("rentabilidad", typeof(double));
            return dt;
        }
    }
}
