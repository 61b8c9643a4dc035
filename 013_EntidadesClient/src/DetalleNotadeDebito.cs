/*
 * Gives one DetalleNotadeDebito line an async client surface over the service reached through
 * ServiceLocator.DetalleNotadeDebito. The instance properties hold one line's values. CreateAsync
 * fills them from the service's Top1Async lookup, and AgregarAsync and ModificarAsync copy them
 * back into input DTOs to send. The list queries turn the returned DTO lists into DataTables with
 * fixed column names and order, while the count, existence and delete calls pass their arguments
 * straight through. Every await uses ConfigureAwait(false), so continuations don't need to resume
 * on the caller's context.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public partial class DetalleNotadeDebito
    {
        public async Task<int> CantRegAsync(int codnotadedebito, int codempresa)
        {
            return await ServiceLocator.DetalleNotadeDebito
                .CantRegAsync(codnotadedebito, codempresa)
                .ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codnotadedebito, int codempresa)
        {
            var list = await ServiceLocator.DetalleNotadeDebito
                .ObtenerTodosAsync(codnotadedebito, codempresa)
                .ConfigureAwait(false);
            // Columns are declared in the same order as the values in each row array below.
            // Rows.Add(object[]) assigns by position, so reordering one without the other puts
            // values in the wrong columns.
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            // A null list from the service becomes an empty one, so the caller gets the
            // three-column table with zero rows instead of null.
            if (list == null) list = new System.Collections.Generic.List<DetalleNotadeDebitoListaDto>();
            foreach (var d in list)
            {
                // total is cast to decimal to match the column type declared for it above.
                dt.Rows.Add(new object[]
                {
                    d.codarticulo,
                    d.codimp,
                    (decimal)d.total
                });
            }
            return dt;
        }

        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codnotadedebito, int codempresa)
        {
            var list = await ServiceLocator.DetalleNotadeDebito
                .ObtenerTodosParaBuscarAsync(codnotadedebito, codempresa)
                .ConfigureAwait(false);
            // There are twelve columns, and their order must match the twelve values in each row
            // array below. registro stays int, while the other numeric values are cast to decimal
            // for their decimal columns.
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            // As in ObtenerTodosAsync, a null list yields an empty table that still has all twelve
            // columns.
            if (list == null) list = new System.Collections.Generic.List<DetalleNotadeDebitoParaBuscarDto>();
            foreach (var d in list)
            {
                dt.Rows.Add(new object[]
                {
                    d.registro,
                    (decimal)d.seleccion,
                    d.codarticulo,
                    d.nombrearticulo,
                    d.codalmacen,
                    d.codimp,
                    (decimal)d.porcdescuento,
                    d.codmedida,
                    (decimal)d.cantidad,
                    (decimal)d.precio,
                    (decimal)d.total,
                    (decimal)d.pendiente
                });
            }
            return dt;
        }

        public async Task<bool> ExisteRegAsync(int registro, string codnotadedebito, int codempresa)
        {
            // A codnotadedebito that is null, empty or not a whole number becomes 0, and no
            // exception is raised. For example "15" queries note 15, while "15a" queries note 0.
            int cod = int.TryParse(codnotadedebito, out int c) ? c : 0;
            return await ServiceLocator.DetalleNotadeDebito
                .ExisteRegAsync(registro, cod, codempresa)
                .ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // Only these six properties are sent when adding. Values such as cantidad, precio or
            // codalmacen set on the instance are not part of this input.
            var input = new DetalleNotadeDebitoAgregarInputDto
            {
                codnotadedebito = this.codnotadedebito,
                codarticulo = this.codarticulo,
                codimp = this.codimp,
                total = this.total,
                registro = this.registro,
                codempresa = this.codempresa
            };
            await ServiceLocator.DetalleNotadeDebito.AgregarAsync(input).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            // Sends every property of the instance except pendiente, so any field never set goes
            // out as its default (null string or zero).
            var input = new DetalleNotadeDebitoModificarInputDto
            {
                codarticulo = this.codarticulo,
                cantidad = this.cantidad,
                precio = this.precio,
                total = this.total,
                registro = this.registro,
                codnotadedebito = this.codnotadedebito,
                codempresa = this.codempresa,
                codalmacen = this.codalmacen,
                codmedida = this.codmedida,
                codimp = this.codimp,
                porcdescuento = this.porcdescuento,
                descuento = this.descuento,
                totalsindesc = this.totalsindesc,
                tipoorigen = this.tipoorigen,
                nroorigen = this.nroorigen,
                renglonorigen = this.renglonorigen
            };
            await ServiceLocator.DetalleNotadeDebito.ModificarAsync(input).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codnotadedebito, int codempresa)
        {
            // Only note and company are passed and no registro, so which lines are affected is
            // decided by the service.
            await ServiceLocator.DetalleNotadeDebito
                .EliminarAsync(codnotadedebito, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Loads one line by its three keys and copies it into this instance. descuento and
        /// totalsindesc are set in neither branch, so they keep whatever value the instance already
        /// had.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codnotadedebito, int codempresa)
        {
            var item = await ServiceLocator.DetalleNotadeDebito
                .Top1Async(registro, codnotadedebito, codempresa)
                .ConfigureAwait(false);
            if (item != null)
            {
                this.codarticulo = item.codarticulo;
                this.cantidad = (double)(item.cantidad);
                this.precio = (double)(item.precio);
                this.total = (double)(item.total);
                this.porcdescuento = (double)(item.porcdescuento);
                // The key properties are taken from the arguments, not from the returned item.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codnotadedebito = codnotadedebito;
                this.codmedida = item.codmedida;
                this.codalmacen = item.codalmacen;
                this.codimp = item.codimp;
                this.tipoorigen = item.tipoorigen;
                this.nroorigen = item.nroorigen;
                this.renglonorigen = item.renglonorigen;
                this.pendiente = (double)(item.pendiente);
            }
            else
            {
                // When nothing is found, every loaded property is reset, including the keys. A
                // lookup for registro 5 that misses therefore ends with registro 0, not 5.
                this.codarticulo = "";
                this.cantidad = 0;
                this.precio = 0;
                this.total = 0;
                this.porcdescuento = 0;
                this.registro = 0;
                this.codempresa = 0;
                this.codnotadedebito = 0;
                this.codmedida = "";
                this.codalmacen = "";
                this.codimp = "";
                this.tipoorigen = "";
                this.nroorigen = 0;
                this.renglonorigen = 0;
                this.pendiente = 0;
            }
        }

        /// <summary>
        /// Constructors can't await, so this factory builds an empty instance with the
        /// parameterless constructor and then awaits the load. The returned object is initialised
        /// whether or not the line was found.
        /// </summary>
        public static async Task<DetalleNotadeDebito> CreateAsync(int registro, int codnotadedebito, int codempresa)
        {
            var instance = new DetalleNotadeDebito();
            await instance.InitializeFromApiAsync(registro, codnotadedebito, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Amounts are held as double. Values from the service are cast to double on load and cast
        /// to decimal when written into DataTables.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codnotadedebito { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double totalsindesc { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
    }
}
