/*
 * Represents one DetalleCotizacion2 record: each instance holds the fields of one line, and every
 * operation forwards to the service exposed as ServiceLocator.DetalleCotizacion2. Lookups take
 * codcotizacion and codempresa and return a DetalleCotizacion2TablaDto. ToDt turns that into a
 * DataTable of object columns, after Unwrap converts the JSON cell values to plain CLR values.
 * Writes send the instance's current properties through ToDto, so set the properties, or load them
 * from Top1 through CreateAsync or the three-argument constructor, before calling Agregar,
 * Modificar and the like. Every operation comes in an awaitable form and a blocking form, and both
 * forms make the same service call.
 */
namespace Entidades.Client
{
    using Entidades.Contracts.Dtos;
    using System;
    using System.Data;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public class DetalleCotizacion2
    {
        /// <summary>
        /// Returns the count the service reports for the pair. ConfigureAwait(false) lets the
        /// continuation resume off the caller's synchronization context. Nothing that runs after
        /// any await in this class touches UI controls.
        /// </summary>
        public async Task<int> CantRegAsync(int codcotizacion, int codempresa)
        {
            return await ServiceLocator.DetalleCotizacion2.CantReg(codcotizacion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches the table for the pair and converts it with ToDt. The N, M, ParaBuscar,
        /// ParaBuscar2, ParaBuscar3, ParaBuscarFactM and Seleccion variants below differ only in
        /// the service method they call. Their columns come from the server response, not from this
        /// class.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodos(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosNAsync(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosN(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosMAsync(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosM(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscar(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosParaBuscar2Async(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscar2(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosParaBuscar3Async(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscar3(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosParaBuscarFactMAsync(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscarFactM(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task<DataTable> ObtenerTodosSeleccionAsync(int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.ObtenerTodosSeleccion(codcotizacion, codempresa).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// Unlike every other lookup here, codcotizacion is a string in this method, and it is
        /// passed to the service's ExisteReg unchanged.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codcotizacion, int codempresa)
        {
            return await ServiceLocator.DetalleCotizacion2.ExisteReg(registro, codcotizacion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// ToDto runs before the await, so the request carries a snapshot of the properties taken
        /// at call time. AgregarM and AgregarFM below send the same kind of snapshot to different
        /// service methods.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleCotizacion2.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task AgregarMAsync()
        {
            await ServiceLocator.DetalleCotizacion2.AgregarM(ToDto()).ConfigureAwait(false);
        }

        public async Task AgregarFMAsync()
        {
            await ServiceLocator.DetalleCotizacion2.AgregarFM(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// The key fields registro, codcotizacion and codempresa travel inside the same DTO as the
        /// edited values, so set or load them before calling.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleCotizacion2.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the two arguments, not registro, and ignores this instance's properties. The
        /// parameters shadow the properties of the same names.
        /// </summary>
        public async Task EliminarAsync(int codcotizacion, int codempresa)
        {
            await ServiceLocator.DetalleCotizacion2.Eliminar(codcotizacion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes the same AgregarM service call with the same ToDto snapshot as AgregarMAsync.
        /// EliminarConTransaccionAsync below likewise mirrors EliminarAsync.
        /// </summary>
        public async Task AgregarMConTransaccionAsync()
        {
            await ServiceLocator.DetalleCotizacion2.AgregarM(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarConTransaccionAsync(int codcotizacion, int codempresa)
        {
            await ServiceLocator.DetalleCotizacion2.Eliminar(codcotizacion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// When Top1 yields null, the instance keeps its constructor defaults, which include zero
        /// for all three key fields. CargarDesdeDto takes codempresa before codcotizacion, which is
        /// the reverse of this method's order.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codcotizacion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCotizacion2.Top1(registro, codcotizacion, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                CargarDesdeDto(dto, registro, codempresa, codcotizacion);
            }
        }

        /// <summary>
        /// Async replacement for the three-argument constructor, since a constructor cannot await.
        /// The result does not say whether a record was found; registro stays 0 when Top1 returned
        /// null.
        /// </summary>
        public static async Task<DetalleCotizacion2> CreateAsync(int registro, int codcotizacion, int codempresa)
        {
            var instance = new DetalleCotizacion2();
            await instance.InitializeFromApiAsync1(registro, codcotizacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// ToDto writes every one of these properties into a DetalleCotizacion2Dto. CargarDesdeDto
        /// fills every one of them, taking the three keys from its arguments rather than from the
        /// DTO.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codcotizacion { get; set; }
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
        public double costo { get; set; }
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double preciosec { get; set; }
        public double totalsec { get; set; }
        public string descripciondetalle { get; set; }
        public string codvendedordetalle { get; set; }
        public double porcrentabilidad { get; set; }
        public double precioreal { get; set; }
        public double preciouni { get; set; }
        public string codlista { get; set; }
        public double ice { get; set; }

        /// <summary>
        /// String properties start as empty rather than null, and numeric properties stay 0.
        /// </summary>
        public DetalleCotizacion2()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            codmedidasec = "";
            descripciondetalle = "";
            codvendedordetalle = "";
            codlista = "";
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync: the calling thread waits on Top1 during
        /// construction, and any exception from that call surfaces from the constructor. This()
        /// runs first, so the string fields are empty when no record comes back.
        /// </summary>
        public DetalleCotizacion2(int registro, int codcotizacion, int codempresa) : this()
        {
            var dto = ServiceLocator.DetalleCotizacion2.Top1(registro, codcotizacion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                CargarDesdeDto(dto, registro, codempresa, codcotizacion);
            }
        }

        /// <summary>
        /// Null strings in the DTO fall back to empty. The three keys come from the arguments, so
        /// they match the lookup rather than whatever the DTO holds. The parameter order here is
        /// registro, codempresa, codcotizacion, which is easy to swap silently because all three
        /// are int.
        /// </summary>
        private void CargarDesdeDto(DetalleCotizacion2Dto dto, int registro, int codempresa, int codcotizacion)
        {
            codarticulo = dto.codarticulo ?? "";
            cantidad = dto.cantidad;
            precio = dto.precio;
            total = dto.total;
            porcdescuento = dto.porcdescuento;
            descuento = dto.descuento;
            totalsindesc = dto.totalsindesc;
            costo = dto.costo;
            preciouni = dto.preciouni;
            this.registro = registro;
            this.codempresa = codempresa;
            this.codcotizacion = codcotizacion;
            codmedida = dto.codmedida ?? "";
            codalmacen = dto.codalmacen ?? "";
            codimp = dto.codimp ?? "";
            tipoorigen = dto.tipoorigen ?? "";
            nroorigen = dto.nroorigen;
            renglonorigen = dto.renglonorigen;
            pendiente = dto.pendiente;
            valorsec = dto.valorsec;
            contenidosec = dto.contenidosec;
            codmedidasec = dto.codmedidasec ?? "";
            cantidadsec = dto.cantidadsec;
            preciosec = dto.preciosec;
            totalsec = dto.totalsec;
            descripciondetalle = dto.descripciondetalle ?? "";
            codvendedordetalle = dto.codvendedordetalle ?? "";
            porcrentabilidad = dto.porcrentabilidad;
            codlista = dto.codlista ?? "";
            precioreal = dto.precioreal;
            ice = dto.ice;
        }

        /// <summary>
        /// The blocking methods from here on wait on the same service calls as their Async twins
        /// through GetAwaiter().GetResult(). That call rethrows the original exception instead of
        /// wrapping it in AggregateException.
        /// </summary>
        public int CantReg(int codcotizacion, int codempresa)
        {
            return ServiceLocator.DetalleCotizacion2.CantReg(codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodos(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosN(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosN(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosM(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosM(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosParaBuscar(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscar(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosParaBuscar2(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscar2(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosParaBuscar3(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscar3(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosParaBuscarFactM(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosParaBuscarFactM(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public DataTable ObtenerTodosSeleccion(int codcotizacion, int codempresa)
        {
            var dto = ServiceLocator.DetalleCotizacion2.ObtenerTodosSeleccion(codcotizacion, codempresa).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public bool ExisteReg(int registro, string codcotizacion, int codempresa)
        {
            return ServiceLocator.DetalleCotizacion2.ExisteReg(registro, codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.DetalleCotizacion2.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void AgregarM()
        {
            ServiceLocator.DetalleCotizacion2.AgregarM(ToDto()).GetAwaiter().GetResult();
        }

        public void AgregarFM()
        {
            ServiceLocator.DetalleCotizacion2.AgregarFM(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.DetalleCotizacion2.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codcotizacion, int codempresa)
        {
            ServiceLocator.DetalleCotizacion2.Eliminar(codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the DTO that every write sends. Null strings become empty because the public
        /// setters let callers assign null after construction; for example, after codlista = null
        /// the DTO carries "".
        /// </summary>
        private DetalleCotizacion2Dto ToDto()
        {
            return new DetalleCotizacion2Dto
            {
                codarticulo = codarticulo ?? "", cantidad = cantidad, precio = precio, total = total, registro = registro,
                codcotizacion = codcotizacion, codempresa = codempresa, codalmacen = codalmacen ?? "", codmedida = codmedida ?? "",
                codimp = codimp ?? "", porcdescuento = porcdescuento, descuento = descuento, totalsindesc = totalsindesc,
                tipoorigen = tipoorigen ?? "", nroorigen = nroorigen, renglonorigen = renglonorigen, pendiente = pendiente,
                costo = costo, valorsec = valorsec, contenidosec = contenidosec, codmedidasec = codmedidasec ?? "", cantidadsec = cantidadsec,
                preciosec = preciosec, totalsec = totalsec, descripciondetalle = descripciondetalle ?? "", codvendedordetalle = codvendedordetalle ?? "",
                porcrentabilidad = porcrentabilidad, precioreal = precioreal, preciouni = preciouni, codlista = codlista ?? "", ice = ice
            };
        }

        /// <summary>
        /// Returns an empty table with no columns when src or its Columnas is null, and a table
        /// with columns but no rows when Filas is null. Every column is typed object, so each
        /// cell's type comes from Unwrap and not from a schema.
        /// </summary>
        private static DataTable ToDt(DetalleCotizacion2TablaDto? src)
        {
            var dt = new DataTable();
            if (src?.Columnas == null) return dt;
            // Columns are added through AddDedup in Columnas order, and that order fixes where
            // each row cell lands.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var row in src.Filas)
            {
                // Cells are matched by position, up to the shorter of the two lengths. With 3
                // columns, a 2-cell row leaves the third array slot null, and a 4-cell row drops
                // its fourth cell.
                var arr = new object[dt.Columns.Count];
                for (var i = 0; i < dt.Columns.Count && i < row.Count; i++) arr[i] = Unwrap(row[i]);
                dt.Rows.Add(arr);
            }
            // AcceptChanges marks every loaded row Unchanged, so change tracking on the returned
            // table reflects only edits made afterwards.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts one cell to a plain value. Strings stay strings, with empty as the fallback.
        /// Numbers that fit in long become long, other numbers become double when parseable, and
        /// anything else becomes raw text. Booleans become bool, JSON null becomes DBNull.Value,
        /// and objects or arrays become their raw JSON text. For example, 42 becomes 42L and 4.5
        /// becomes 4.5d. Values that are not JsonElement pass through unchanged, except that null
        /// becomes DBNull.Value.
        /// </summary>
        private static object Unwrap(object? v) => v is System.Text.Json.JsonElement je
            ? (je.ValueKind switch
            {
                System.Text.Json.JsonValueKind.String => je.GetString() ?? "",
                System.Text.Json.JsonValueKind.Number => je.TryGetInt64(out var l) ? (object)l : (je.TryGetDouble(out var d) ? d : je.GetRawText()),
                System.Text.Json.JsonValueKind.True => true,
                System.Text.Json.JsonValueKind.False => false,
                System.Text.Json.JsonValueKind.Null => (object)DBNull.Value,
                _ => je.GetRawText()
            })
            : v ?? DBNull.Value;

        /// <summary>
        /// Makes the same AgregarM call as AgregarM(). EliminarConTransaccion below likewise
        /// mirrors Eliminar.
        /// </summary>
        public void AgregarMConTransaccion()
        {
            ServiceLocator.DetalleCotizacion2.AgregarM(ToDto()).GetAwaiter().GetResult();
        }

        public void EliminarConTransaccion(int codcotizacion, int codempresa)
        {
            ServiceLocator.DetalleCotizacion2.Eliminar(codcotizacion, codempresa).GetAwaiter().GetResult();
        }
    }
}
