/*
 * Wraps the production-sheet detail service in two call styles: awaitable methods that take the
 * sheet and company codes as arguments, and instance members that block until the same service
 * call finishes. The read calls turn the returned DTO lists into DataTables with fixed, ordered
 * columns. Writes go through ToDto, so the public properties must be filled before Agregar,
 * Modificar or their async forms run. An instance can also be loaded from one record, either by
 * the blocking constructor or by CreateAsync, and both copy the Top1 result into the properties
 * field by field.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleHojadeProduccion
    {
        #region ========== ASYNC (USAR EN WEB) ==========

        /// <summary>
        /// Forwards straight to the service; ConfigureAwait(false) lets the continuation resume on
        /// any thread instead of the captured context.
        /// </summary>
        public async Task<int> CantRegAsync(int codHojadeProduccion, int codempresa)
        {
            return await ServiceLocator.DetalleHojadeProduccion.CantReg(codHojadeProduccion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Declares the columns first, then adds one row per DTO. Null strings are replaced by
        /// empty strings, so those cells hold "" rather than DBNull.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codHojadeProduccion, int codempresa)
        {
 var lista = await ServiceLocator.DetalleHojadeProduccion.ObtenerTodos(codHojadeProduccion, codempresa).ConfigureAwait(false);
var dt = new DataTable();
// Rows.Add maps its arguments to columns by position, so this declaration order must match the
// argument order in the loop below; registro, for example, is the ninth column here and the ninth
// argument there.
dt.Columns.AddDedup("codarticulo", typeof(string));
dt.Columns.AddDedup("nombrearticulo", typeof(string));
dt.Columns.AddDedup("codalmacen", typeof(string));
dt.Columns.AddDedup("codmedida", typeof(string));
dt.Columns.AddDedup("cantidad", typeof(decimal));
dt.Columns.AddDedup("cantidadf", typeof(decimal));
dt.Columns.AddDedup("costo", typeof(decimal));
dt.Columns.AddDedup("total", typeof(decimal));
dt.Columns.AddDedup("registro", typeof(int));
dt.Columns.AddDedup("pesobruto", typeof(decimal));
dt.Columns.AddDedup("pesoneto", typeof(decimal));
foreach (var x in lista)
{
    // Values follow the column order above; the numbers are cast to decimal to match the column
    // types, while registro stays an int.
    dt.Rows.Add(
        x.codarticulo ?? "",
        x.nombrearticulo ?? "",
        x.codalmacen ?? "",
        x.codmedida ?? "",
        (decimal)x.cantidad,
        (decimal)x.cantidadf,
        (decimal)x.costo,
        (decimal)x.total,
        x.registro,
        (decimal)x.pesobruto,
        (decimal)x.pesoneto
    );
}
// AcceptChanges marks every loaded row Unchanged, so later change tracking (GetChanges, RowState)
// reports only the edits made after loading.
dt.AcceptChanges();
return dt;

        }

        /// <summary>
        /// The search view uses a different column set and order from ObtenerTodosAsync. registro
        /// comes first, and seleccion, codimp, porcdescuento, precio, pendiente and totalsindesc
        /// appear in place of the cost and weight columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codhojadeproduccion, int codempresa)
        {
 var lista = await ServiceLocator.DetalleHojadeProduccion.ObtenerTodosParaBuscar(codhojadeproduccion, codempresa).ConfigureAwait(false);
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
dt.Columns.AddDedup("totalsindesc", typeof(decimal));
foreach (var x in lista)
{
    // The argument order mirrors the thirteen columns declared above, starting with registro at
    // index 0.
    dt.Rows.Add(
        x.registro,
        (decimal)x.seleccion,
        x.codarticulo ?? "",
        x.nombrearticulo ?? "",
        x.codalmacen ?? "",
        x.codimp ?? "",
        (decimal)x.porcdescuento,
        x.codmedida ?? "",
        (decimal)x.cantidad,
        (decimal)x.precio,
        (decimal)x.total,
        (decimal)x.pendiente,
        (decimal)x.totalsindesc
    );
}
dt.AcceptChanges();
return dt;

        }

        /// <summary>
        /// Takes the sheet code as a string and returns the service's yes/no answer for that
        /// record.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codHojadeProduccion, int codempresa)
        {
            return await ServiceLocator.DetalleHojadeProduccion.ExisteReg(registro, codHojadeProduccion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the current property values as a new record; nothing is read back, so registro and
        /// the other properties keep whatever the caller set.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleHojadeProduccion.Agregar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same ToDto snapshot as AgregarAsync, with registro, codHojadeProduccion and
        /// codempresa carried inside the DTO alongside the other fields.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleHojadeProduccion.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the sheet and company codes are passed; no registro or other instance property is
        /// sent.
        /// </summary>
        public async Task EliminarAsync(int codHojadeProduccion, int codempresa)
        {
            await ServiceLocator.DetalleHojadeProduccion.Eliminar(codHojadeProduccion, codempresa).ConfigureAwait(false);
        }

        #endregion

        #region ========== INSTANCE (USAR EN WINFORMS) ==========

        /// <summary>
        /// The defaults are empty strings, zeros and a fixed date for the two DateTime properties.
        /// An instance keeps them when it is created empty or when a load finds no record.
        /// </summary>
        public string codarticulo { get; set; } = "";
        public Double cantidad { get; set; } = 0;
        public Double cantidadf { get; set; } = 0;
        public Double costo { get; set; } = 0;
        public Double total { get; set; } = 0;
        public Double pesoneto { get; set; } = 0;
        public Double pesobruto { get; set; } = 0;
        public int registro { get; set; } = 0;
        public int codHojadeProduccion { get; set; } = 0;
        public string codmedida { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public int codempresa { get; set; } = 0;
        public string tipoMovimiento { get; set; } = "";
        public DateTime fecemis2 { get; set; }  = new DateTime(2000,1,1);
        public DateTime fechainc2 { get; set; }  = new DateTime(2000,1,1);
        public string estado { get; set; } = "";
        public string usuario { get; set; } = "";
        public string codcliente2 { get; set; } = "";
        public int color { get; set; } = 0;
        public int lotemarcado { get; set; } = 0;
        public string talla { get; set; } = "";
        public string tallaM { get; set; } = "";

        public DetalleHojadeProduccion() { }

        /// <summary>
        /// Blocks on Top1, and GetAwaiter().GetResult() rethrows the task's own exception rather
        /// than an AggregateException. When no record comes back nothing is assigned, so even the
        /// keys stay at zero: new DetalleHojadeProduccion(5, 10, 1) with no match leaves registro
        /// at 0.
        /// </summary>
        public DetalleHojadeProduccion(int registro, int codHojadeProduccion, int codempresa)
        {
            var dto = ServiceLocator.DetalleHojadeProduccion.Top1(registro, codHojadeProduccion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {

                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                cantidadf = dto.cantidadf;
                costo = dto.costo;
                total = dto.total;
                pesoneto = dto.pesoneto;
                pesobruto = dto.pesobruto;
                // The key properties are taken from the arguments, not from the DTO, and only once
                // a record has been found.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codHojadeProduccion = codHojadeProduccion;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
                tipoMovimiento = dto.tipoMovimiento ?? "";
                fecemis2 = dto.fecemis2;
                fechainc2 = dto.fechainc2;
                estado = dto.estado ?? "";
                usuario = dto.usuario ?? "";
                codcliente2 = dto.codcliente2 ?? "";
                color = dto.color;
                lotemarcado = dto.lotemarcado;
                talla = dto.talla ?? "";
                tallaM = dto.tallaM ?? "";
            }
        }

        public int CantReg(int codHojadeProduccion, int codempresa)
        {
            return ServiceLocator.DetalleHojadeProduccion.CantReg(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the same table shape and null handling as ObtenerTodosAsync after blocking on the
        /// service; a column change in one must be repeated in the other for both callers to get
        /// the same layout.
        /// </summary>
        public DataTable ObtenerTodos(int codHojadeProduccion, int codempresa)
        {
            var lista = ServiceLocator.DetalleHojadeProduccion.ObtenerTodos(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
var dt = new DataTable();
dt.Columns.AddDedup("codarticulo", typeof(string));
dt.Columns.AddDedup("nombrearticulo", typeof(string));
dt.Columns.AddDedup("codalmacen", typeof(string));
dt.Columns.AddDedup("codmedida", typeof(string));
dt.Columns.AddDedup("cantidad", typeof(decimal));
dt.Columns.AddDedup("cantidadf", typeof(decimal));
dt.Columns.AddDedup("costo", typeof(decimal));
dt.Columns.AddDedup("total", typeof(decimal));
dt.Columns.AddDedup("registro", typeof(int));
dt.Columns.AddDedup("pesobruto", typeof(decimal));
dt.Columns.AddDedup("pesoneto", typeof(decimal));
foreach (var x in lista)
{
    dt.Rows.Add(
        x.codarticulo ?? "",
        x.nombrearticulo ?? "",
        x.codalmacen ?? "",
        x.codmedida ?? "",
        (decimal)x.cantidad,
        (decimal)x.cantidadf,
        (decimal)x.costo,
        (decimal)x.total,
        x.registro,
        (decimal)x.pesobruto,
        (decimal)x.pesoneto
    );
}
dt.AcceptChanges();
return dt;

        }

        /// <summary>
        /// Blocking twin of ObtenerTodosParaBuscarAsync with the identical thirteen-column layout.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codhojadeproduccion, int codempresa)
        {
            var lista = ServiceLocator.DetalleHojadeProduccion.ObtenerTodosParaBuscar(codhojadeproduccion, codempresa).GetAwaiter().GetResult();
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
dt.Columns.AddDedup("totalsindesc", typeof(decimal));
foreach (var x in lista)
{
    dt.Rows.Add(
        x.registro,
        (decimal)x.seleccion,
        x.codarticulo ?? "",
        x.nombrearticulo ?? "",
        x.codalmacen ?? "",
        x.codimp ?? "",
        (decimal)x.porcdescuento,
        x.codmedida ?? "",
        (decimal)x.cantidad,
        (decimal)x.precio,
        (decimal)x.total,
        (decimal)x.pendiente,
        (decimal)x.totalsindesc
    );
}
dt.AcceptChanges();
return dt;

        }

        public bool ExisteReg(int registro, string codHojadeProduccion, int codempresa)
        {
            return ServiceLocator.DetalleHojadeProduccion.ExisteReg(registro, codHojadeProduccion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking insert of the ToDto snapshot; a service exception surfaces directly to the
        /// caller.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.DetalleHojadeProduccion.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.DetalleHojadeProduccion.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking delete that, like EliminarAsync, passes only the sheet and company codes.
        /// </summary>
        public void Eliminar(int codHojadeProduccion, int codempresa)
        {
            ServiceLocator.DetalleHojadeProduccion.Eliminar(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies every public property into the DTO that Agregar and Modificar send, turning null
        /// strings into empty strings; nombrearticulo and the search-only fields are not set here.
        /// </summary>
        private DetalleHojadeProduccionDto ToDto()
        {
            return new DetalleHojadeProduccionDto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                cantidadf = cantidadf,
                costo = costo,
                total = total,
                pesoneto = pesoneto,
                pesobruto = pesobruto,
                registro = registro,
                codHojadeProduccion = codHojadeProduccion,
                codempresa = codempresa,
                codmedida = codmedida ?? "",
                codalmacen = codalmacen ?? "",
                tipoMovimiento = tipoMovimiento ?? "",
                fecemis2 = fecemis2,
                fechainc2 = fechainc2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? "",
                color = color,
                lotemarcado = lotemarcado,
                talla = talla ?? "",
                tallaM = tallaM ?? ""
            };
        }

        /// <summary>
        /// A constructor cannot await, so this factory does the async load instead and returns the
        /// instance only after InitializeFromApiAsync finishes.
        /// </summary>
        public static async Task<DetalleHojadeProduccion> CreateAsync(int registro, int codHojadeProduccion, int codempresa)
        {
            var instance = new DetalleHojadeProduccion();
            await instance.InitializeFromApiAsync(registro, codHojadeProduccion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Mirrors the loading constructor field by field, and a null Top1 result likewise leaves
        /// every default; a change to the copied fields must be made in both places.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codHojadeProduccion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleHojadeProduccion.Top1(registro, codHojadeProduccion, codempresa).ConfigureAwait(false);
            if (dto != null)
            {

                codarticulo = dto.codarticulo ?? "";
                cantidad = dto.cantidad;
                cantidadf = dto.cantidadf;
                costo = dto.costo;
                total = dto.total;
                pesoneto = dto.pesoneto;
                pesobruto = dto.pesobruto;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codHojadeProduccion = codHojadeProduccion;
                codmedida = dto.codmedida ?? "";
                codalmacen = dto.codalmacen ?? "";
                tipoMovimiento = dto.tipoMovimiento ?? "";
                fecemis2 = dto.fecemis2;
                fechainc2 = dto.fechainc2;
                estado = dto.estado ?? "";
                usuario = dto.usuario ?? "";
                codcliente2 = dto.codcliente2 ?? "";
                color = dto.color;
                lotemarcado = dto.lotemarcado;
                talla = dto.talla ?? "";
                tallaM = dto.tallaM ?? "";
            }
        }

        #endregion
    }
}
