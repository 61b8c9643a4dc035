/*
 * Represents one pending (espera) invoice detail line and passes its reads and writes to
 * ServiceLocator.DetalleFacturaEspera. Most operations exist twice: an async method that awaits
 * the service, and a synchronous twin that blocks on the same call with GetAwaiter().GetResult().
 * Loading a line copies the fields of the Top1 DTO into this object's properties. Saving goes the
 * other way, through ToDto, so properties must be set before calling Agregar or AgregarAsync.
 * ObtenerTodos in both forms turns the service list into a DataTable with a fixed column schema.
 */
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>Wrapper sobre el cliente de API de detalle de factura en espera.</summary>
    public class DetalleFacturaEspera
    {
        /// <summary>
        /// Async twin of CantReg. It returns whatever count the service reports.
        /// </summary>
        public async Task<int> CantRegAsync(int codfactura, int codempresa) =>
            await ServiceLocator.DetalleFacturaEspera.CantReg(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds the same fifteen-column table as the synchronous ObtenerTodos, so a change to the
        /// schema must be made in both.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codfactura, int codempresa)
        {
            var lista = await ServiceLocator.DetalleFacturaEspera.ObtenerTodos(codfactura, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Rows.Add fills cells by position, so this column order must match the argument order
            // in the loop below.
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            // An empty list leaves a table with the full schema and zero rows.
            foreach (var r in lista)
            {
                // Null strings become "", and numeric values are cast to decimal to match the
                // decimal columns declared above.
                dt.Rows.Add(
                    r.codarticulo ?? "",
                    r.nombrearticulo ?? "",
                    r.codalmacen ?? "",
                    r.codimp ?? "",
                    r.codlista ?? "",
                    (decimal)r.porcdescuento,
                    r.codmedida ?? "",
                    (decimal)r.cantidad,
                    (decimal)r.precio,
                    (decimal)r.total,
                    r.tipoorigen ?? "",
                    r.nroorigen,
                    r.renglonorigen,
                    (decimal)r.pendiente,
                    r.registro
                );
            }
            // Marks every added row as Unchanged, so the returned table reports no pending changes
            // from being built.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// codfactura is a string here, unlike the int used elsewhere in this class. It is passed
        /// to the service unchanged.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codfactura, int codempresa) =>
            await ServiceLocator.DetalleFacturaEspera.ExisteReg(registro, codfactura, codempresa).ConfigureAwait(false);

        /// <summary>Usa los datos de esta instancia (codarticulo, cantidad, precio, etc.) para persistir.</summary>
        public async Task AgregarAsync() =>
            await ServiceLocator.DetalleFacturaEspera.Agregar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletes by invoice and company keys. This instance's own properties are not used.
        /// </summary>
        public async Task EliminarAsync(int codfactura, int codempresa) =>
            await ServiceLocator.DetalleFacturaEspera.Eliminar(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// When the service returns null, nothing is assigned. The instance then keeps its
        /// defaults, including registro, codfactura and codempresa of 0, rather than the requested
        /// keys.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codfactura, int codempresa)
        {
            var dto = await ServiceLocator.DetalleFacturaEspera.Top1(registro, codfactura, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                precio = dto.precio;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                codlista = dto.codlista ?? "";
                descuento = dto.descuento;
                totalsindesc = dto.totalsindesc;
                // The keys come from the arguments, not from the DTO, so the instance reflects
                // what was asked for.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codfactura = codfactura;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
                codimp = dto.codimp ?? "";
                tipoorigen = dto.tipoorigen ?? "";
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
            }
        }

        /// <summary>
        /// A constructor cannot await, so this factory creates an empty instance and then awaits
        /// the load.
        /// </summary>
        public static async Task<DetalleFacturaEspera> CreateAsync(int registro, int codfactura, int codempresa)
        {
            var instance = new DetalleFacturaEspera();
            await instance.InitializeFromApiAsync(registro, codfactura, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// String properties start as "" and numbers as 0, which is also what remains after a load
        /// that finds no row.
        /// </summary>
        public string codarticulo { get; set; } = "";
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codfactura { get; set; }
        public string codmedida { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public string codlista { get; set; } = "";
        public string codimp { get; set; } = "";
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double totalsindesc { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; } = "";
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }

        /// <summary>
        /// Leaves all properties at their defaults, ready to be filled before Agregar.
        /// </summary>
        public DetalleFacturaEspera() { }

        /// <summary>Carga desde API. Solo usar en threads secundarios (en el hilo de UI llamar CreateAsync y usar el resultado).</summary>
        public DetalleFacturaEspera(int registro, int codfactura, int codempresa)
        {
            // Blocks the calling thread until Top1 finishes, then copies the fields the same way
            // as InitializeFromApiAsync.
            var dto = ServiceLocator.DetalleFacturaEspera.Top1(registro, codfactura, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                precio = dto.precio;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                codlista = dto.codlista ?? "";
                descuento = dto.descuento;
                totalsindesc = dto.totalsindesc;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codfactura = codfactura;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
                codimp = dto.codimp ?? "";
                tipoorigen = dto.tipoorigen ?? "";
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
            }
        }

        /// <summary>
        /// Synchronous twin of CantRegAsync. It blocks on the same service call.
        /// </summary>
        public int CantReg(int codfactura, int codempresa) =>
            ServiceLocator.DetalleFacturaEspera.CantReg(codfactura, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Same table-building steps as ObtenerTodosAsync, but blocking on the service list first.
        /// </summary>
        public DataTable ObtenerTodos(int codfactura, int codempresa)
        {
            var lista = ServiceLocator.DetalleFacturaEspera.ObtenerTodos(codfactura, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            foreach (var r in lista)
            {
                dt.Rows.Add(
                    r.codarticulo ?? "",
                    r.nombrearticulo ?? "",
                    r.codalmacen ?? "",
                    r.codimp ?? "",
                    r.codlista ?? "",
                    (decimal)r.porcdescuento,
                    r.codmedida ?? "",
                    (decimal)r.cantidad,
                    (decimal)r.precio,
                    (decimal)r.total,
                    r.tipoorigen ?? "",
                    r.nroorigen,
                    r.renglonorigen,
                    (decimal)r.pendiente,
                    r.registro
                );
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocks until the service answers. codfactura is passed as a string, as in the async
        /// version.
        /// </summary>
        public bool ExisteReg(int registro, string codfactura, int codempresa) =>
            ServiceLocator.DetalleFacturaEspera.ExisteReg(registro, codfactura, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of AgregarAsync, which also sends the result of ToDto.
        /// </summary>
        public void Agregar() =>
            ServiceLocator.DetalleFacturaEspera.Agregar(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Exposes the same DTO that Agregar would send, without calling the service.
        /// </summary>
        public Entidades.Contracts.Dtos.DetalleFacturaEsperaDto BuildDto() => ToDto();

        /// <summary>
        /// Blocking twin of EliminarAsync.
        /// </summary>
        public void Eliminar(int codfactura, int codempresa) =>
            ServiceLocator.DetalleFacturaEspera.Eliminar(codfactura, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Null strings become "", so the DTO never carries a null string from this class. There is
        /// no nombrearticulo property, so the DTO gets none from here.
        /// </summary>
        private Entidades.Contracts.Dtos.DetalleFacturaEsperaDto ToDto() => new Entidades.Contracts.Dtos.DetalleFacturaEsperaDto
        {
            codarticulo = codarticulo ?? "",
            cantidad = cantidad,
            precio = precio,
            total = total,
            registro = registro,
            codfactura = codfactura,
            codempresa = codempresa,
            codmedida = codmedida ?? "",
            codalmacen = codalmacen ?? "",
            codlista = codlista ?? "",
            codimp = codimp ?? "",
            porcdescuento = porcdescuento,
            descuento = descuento,
            totalsindesc = totalsindesc,
            tipoorigen = tipoorigen ?? "",
            nroorigen = nroorigen,
            renglonorigen = renglonorigen,
            pendiente = pendiente
        };
    }
}
