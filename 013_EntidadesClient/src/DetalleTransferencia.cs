/*
 * Exposes one transfer detail line as a mutable object and wraps the detail-transfer service
 * reached through ServiceLocator.DetalleTransferencia. Each operation comes in two forms: an async
 * method that awaits the service with ConfigureAwait(false), and a synchronous twin that blocks on
 * the same call with GetAwaiter().GetResult(). List queries turn the returned DTO lists into
 * DataTables. Their columns are declared in the same order as the values in each Rows.Add call,
 * null strings become empty strings, and the rows are accepted before the table is returned.
 * Writes either serialize the instance's own properties through ToDto or send only their
 * arguments, and an instance is loaded from Top1 through CreateAsync or the three-key constructor.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// The properties hold one detail line. The loaders fill them from Top1, looked up by registro,
    /// codtransferencia and codempresa, and ToDto copies them back out for the Agregar and
    /// Modificar methods, both async and blocking.
    /// </summary>
    public class DetalleTransferencia
    {
        
        /// <summary>
        /// Returns the service's count unchanged. ConfigureAwait(false) lets the continuation run
        /// off the caller's synchronization context, so the caller's thread does not have to be
        /// free for the await to finish.
        /// </summary>
        public async Task<int> CantRegAsync(int codtransferencia, int codempresa)
        {
            return await ServiceLocator.DetalleTransferencia.CantReg(codtransferencia, codempresa).ConfigureAwait(false);
        }
        public async Task<DataTable> ObtenerTodosAsync(int codtransferencia, int codempresa)
        {
            // The list is iterated directly, and a foreach over null throws
            // NullReferenceException, so this relies on the service handing back a list even when
            // there are no lines.
            var list = await ServiceLocator.DetalleTransferencia.ObtenerTodos(codtransferencia, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // This column order fixes the positional order of the Rows.Add below. Here registro
            // sits ninth, unlike in the other queries, so reordering either side puts values into
            // the wrong columns or fails the type conversion.
            dt.Columns.AddDedup("codarticulo", typeof(string)); dt.Columns.AddDedup("nombrearticulo", typeof(string)); dt.Columns.AddDedup("codalmacen", typeof(string)); dt.Columns.AddDedup("codalmacenD", typeof(string)); dt.Columns.AddDedup("codmedida", typeof(string)); dt.Columns.AddDedup("cantidad", typeof(double)); dt.Columns.AddDedup("costo", typeof(double)); dt.Columns.AddDedup("total", typeof(double)); dt.Columns.AddDedup("registro", typeof(int)); dt.Columns.AddDedup("aux", typeof(string));
            foreach (var dto in list)
            {
                // Strings fall back to "" so text cells never hold DBNull, while numbers pass
                // through as they are; a DTO with codarticulo null, cantidad 5 and costo 2.5 gives
                // a row starting "" and holding 5 and 2.5 in the cantidad and costo columns.
                dt.Rows.Add(dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codalmacen ?? "", dto.codalmacenD ?? "", dto.codmedida ?? "", dto.cantidad, dto.costo, dto.total, dto.registro, dto.aux ?? "");
            }
            // Marks every loaded row Unchanged, so a caller's later GetChanges or RowState checks
            // report only edits made after loading, not the whole load as Added.
            dt.AcceptChanges();
            return dt;
        }

        
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codTransferencia, int codempresa)
        {
            // This search variant puts registro first and adds seleccion and pendiente columns; it
            // uses the same null handling as ObtenerTodosAsync.
            var list = await ServiceLocator.DetalleTransferencia.ObtenerTodosParaBuscar(codTransferencia, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int)); dt.Columns.AddDedup("seleccion", typeof(decimal)); dt.Columns.AddDedup("codarticulo", typeof(string)); dt.Columns.AddDedup("nombrearticulo", typeof(string)); dt.Columns.AddDedup("codalmacen", typeof(string)); dt.Columns.AddDedup("codmedida", typeof(string)); dt.Columns.AddDedup("cantidad", typeof(double)); dt.Columns.AddDedup("costo", typeof(double)); dt.Columns.AddDedup("total", typeof(double)); dt.Columns.AddDedup("pendiente", typeof(double));
            foreach (var dto in list)
            {
                // seleccion is cast explicitly so that the value stored in the decimal column is a
                // decimal, whatever numeric type the DTO carries.
                dt.Rows.Add(dto.registro, (decimal)dto.seleccion, dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codalmacen ?? "", dto.codmedida ?? "", dto.cantidad, dto.costo, dto.total, dto.pendiente);
            }
            dt.AcceptChanges();
            return dt;
        }

        
        public async Task<DataTable> ObtenerParaConfirmarAsync(int codtransferencia, int codempresa)
        {
            // In the confirmation view cantidad_enviada stays double, cantidad_recibida is decimal
            // and recibido is bool, so each DTO value in that position must convert to those
            // column types.
            var list = await ServiceLocator.DetalleTransferencia.ObtenerParaConfirmar(codtransferencia, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int)); dt.Columns.AddDedup("codarticulo", typeof(string)); dt.Columns.AddDedup("nombrearticulo", typeof(string)); dt.Columns.AddDedup("codmedida", typeof(string)); dt.Columns.AddDedup("cantidad_enviada", typeof(double)); dt.Columns.AddDedup("cantidad_recibida", typeof(decimal)); dt.Columns.AddDedup("recibido", typeof(bool)); dt.Columns.AddDedup("observacion", typeof(string)); dt.Columns.AddDedup("costo", typeof(double));
            foreach (var dto in list)
            {
                // cantidad_recibida is cast to decimal for its column; observacion, like the other
                // strings, falls back to "".
                dt.Rows.Add(dto.registro, dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codmedida ?? "", dto.cantidad_enviada, (decimal)dto.cantidad_recibida, dto.recibido, dto.observacion ?? "", dto.costo);
            }
            dt.AcceptChanges();
            return dt;
        }

        
        public async Task<DataTable> ObtenerTodosParaBuscar3Async(int codTransferencia, int codempresa)
        {
            // Same shape as the search query, plus codimp and porcdescuento, and with precio in
            // place of costo: twelve columns in all, matched one for one by the Rows.Add below.
            var list = await ServiceLocator.DetalleTransferencia.ObtenerTodosParaBuscar3(codTransferencia, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int)); dt.Columns.AddDedup("seleccion", typeof(decimal)); dt.Columns.AddDedup("codarticulo", typeof(string)); dt.Columns.AddDedup("nombrearticulo", typeof(string)); dt.Columns.AddDedup("codalmacen", typeof(string)); dt.Columns.AddDedup("codimp", typeof(string)); dt.Columns.AddDedup("porcdescuento", typeof(double)); dt.Columns.AddDedup("codmedida", typeof(string)); dt.Columns.AddDedup("cantidad", typeof(double)); dt.Columns.AddDedup("precio", typeof(double)); dt.Columns.AddDedup("total", typeof(double)); dt.Columns.AddDedup("pendiente", typeof(double));
            foreach (var dto in list)
            {
                dt.Rows.Add(dto.registro, (decimal)dto.seleccion, dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codalmacen ?? "", dto.codimp ?? "", dto.porcdescuento, dto.codmedida ?? "", dto.cantidad, dto.precio, dto.total, dto.pendiente);
            }
            dt.AcceptChanges();
            return dt;
        }

        
        /// <summary>
        /// Unlike the other lookups, codtransferencia is a string here, and it is handed to the
        /// service unchanged.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codtransferencia, int codempresa)
        {
            return await ServiceLocator.DetalleTransferencia.ExisteReg(registro, codtransferencia, codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Sends this instance's current properties through ToDto, wrapped with the fecemis2,
        /// estado, usuario and codcliente2 values; null strings among those are sent as "".
        /// </summary>
        public async Task AgregarAsync(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            await ServiceLocator.DetalleTransferencia.Agregar(new DetalleTransferenciaAgregarInputDto
            {
                Detalle = ToDto(),
                fecemis2 = fecemis2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? ""
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Sends the whole instance through ToDto, so the service receives whatever registro,
        /// codtransferencia and codempresa hold at call time.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleTransferencia.Modificar(ToDto()).ConfigureAwait(false);
        }
        /// <summary>
        /// Uses only its arguments and never the instance's properties, so it works on any
        /// instance; a null op is sent as "".
        /// </summary>
        public async Task ModificarOPAsync(string op, int registro, int codtransferencia, int codempresa)
        {
            await ServiceLocator.DetalleTransferencia.ModificarOP(new DetalleTransferenciaModificarOPInputDto
            {
                op = op ?? "",
                registro = registro,
                codtransferencia = codtransferencia,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Sends only codtransferencia and codempresa, with no registro, and ignores the instance's
        /// properties.
        /// </summary>
        public async Task EliminarAsync(int codtransferencia, int codempresa)
        {
            await ServiceLocator.DetalleTransferencia.Eliminar(codtransferencia, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Post-init: carga datos desde API. Uso: var x = await DetalleTransferencia.CreateAsync(registro, codtransferencia, codempresa);
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codtransferencia, int codempresa)
        {
            // Top1 can yield null. DetalleTransferenciaApiClient returns null on 404 or 400, and
            // in that case every property keeps the default set by the parameterless constructor.
            var dto = await ServiceLocator.DetalleTransferencia.Top1(registro, codtransferencia, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.costo = dto.costo;
                this.total = dto.total;
                // The keys come from the arguments rather than from the DTO, and they are set only
                // when a line was found, so a miss leaves registro, codtransferencia and
                // codempresa at 0 rather than at the requested values.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codtransferencia = codtransferencia;
                this.codmedida = dto.codmedida ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.codalmacenD = dto.codalmacenD ?? "";
                this.aux = dto.aux ?? "";
            }
        }

        /// <summary>
        /// Async factory used in place of a constructor: it builds a defaulted instance, then
        /// awaits InitializeFromApiAsync1. For example, CreateAsync(7, 15, 1) for a line Top1
        /// cannot find returns an instance with registro 0 and codarticulo "".
        /// </summary>
        public static async Task<DetalleTransferencia> CreateAsync(int registro, int codtransferencia, int codempresa)
        {
            var instance = new DetalleTransferencia();
            await instance.InitializeFromApiAsync1(registro, codtransferencia, codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// Read by ToDto and written by the loaders. The strings start as "", so ToDto's fallbacks
        /// matter only if a caller assigns null.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codtransferencia { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codalmacenD { get; set; }
        public string aux { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Gives every property a non-null default. Both loaders depend on it: CreateAsync calls
        /// it, and the three-key constructor chains to it.
        /// </summary>
        public DetalleTransferencia()
        {
            codarticulo = "";
            cantidad = 0.0;
            costo = 0.0;
            total = 0.0;
            registro = 0;
            codtransferencia = 0;
            codmedida = "";
            codalmacen = "";
            codalmacenD = "";
            aux = "";
            codempresa = 0;
        }

        /// <summary>
        /// Synchronous counterpart of CreateAsync: it chains to the parameterless constructor for
        /// defaults, then copies the same fields under the same rule that keys are set only on a
        /// hit.
        /// </summary>
        public DetalleTransferencia(int registro, int codtransferencia, int codempresa) : this()
        {
            // GetAwaiter().GetResult() blocks the constructing thread until the request completes
            // and rethrows the original exception rather than an AggregateException.
            var dto = ServiceLocator.DetalleTransferencia.Top1(registro, codtransferencia, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.cantidad = dto.cantidad;
                this.costo = dto.costo;
                this.total = dto.total;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codtransferencia = codtransferencia;
                this.codmedida = dto.codmedida ?? "";
                this.codalmacen = dto.codalmacen ?? "";
                this.codalmacenD = dto.codalmacenD ?? "";
                this.aux = dto.aux ?? "";
            }
        }
        /// <summary>
        /// Blocking twin of CantRegAsync. Like the other blocking methods below, it waits on the
        /// service task and surfaces that task's exception directly.
        /// </summary>
        public int CantReg(int codtransferencia, int codempresa)
        {
            return ServiceLocator.DetalleTransferencia.CantReg(codtransferencia, codempresa).GetAwaiter().GetResult();
        }
        public DataTable ObtenerTodos(int codtransferencia, int codempresa)
        {
            // Same columns, order and null handling as ObtenerTodosAsync; keep the two layouts in
            // step so that async and blocking callers get identical tables.
            var list = ServiceLocator.DetalleTransferencia.ObtenerTodos(codtransferencia, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codalmacenD", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(double));
            dt.Columns.AddDedup("costo", typeof(double));
            dt.Columns.AddDedup("total", typeof(double));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("aux", typeof(string));
            foreach (var dto in list)
            {
                dt.Rows.Add(dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codalmacen ?? "", dto.codalmacenD ?? "", dto.codmedida ?? "", dto.cantidad, dto.costo, dto.total, dto.registro, dto.aux ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosParaBuscar(int codTransferencia, int codempresa)
        {
            // Blocking twin of ObtenerTodosParaBuscarAsync, with the same ten columns in the same
            // order.
            var list = ServiceLocator.DetalleTransferencia.ObtenerTodosParaBuscar(codTransferencia, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(double));
            dt.Columns.AddDedup("costo", typeof(double));
            dt.Columns.AddDedup("total", typeof(double));
            dt.Columns.AddDedup("pendiente", typeof(double));
            foreach (var dto in list)
            {
                dt.Rows.Add(dto.registro, (decimal)dto.seleccion, dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codalmacen ?? "", dto.codmedida ?? "", dto.cantidad, dto.costo, dto.total, dto.pendiente);
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerParaConfirmar(int codtransferencia, int codempresa)
        {
            // Blocking twin of ObtenerParaConfirmarAsync; the decimal cast of cantidad_recibida
            // and the bool recibido column match the async version.
            var list = ServiceLocator.DetalleTransferencia.ObtenerParaConfirmar(codtransferencia, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad_enviada", typeof(double));
            dt.Columns.AddDedup("cantidad_recibida", typeof(decimal));
            dt.Columns.AddDedup("recibido", typeof(bool));
            dt.Columns.AddDedup("observacion", typeof(string));
            dt.Columns.AddDedup("costo", typeof(double));
            foreach (var dto in list)
            {
                dt.Rows.Add(dto.registro, dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codmedida ?? "", dto.cantidad_enviada, (decimal)dto.cantidad_recibida, dto.recibido, dto.observacion ?? "", dto.costo);
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosParaBuscar3(int codTransferencia, int codempresa)
        {
            // Blocking twin of ObtenerTodosParaBuscar3Async, with the same twelve columns in the
            // same order.
            var list = ServiceLocator.DetalleTransferencia.ObtenerTodosParaBuscar3(codTransferencia, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(double));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(double));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("total", typeof(double));
            dt.Columns.AddDedup("pendiente", typeof(double));
            foreach (var dto in list)
            {
                dt.Rows.Add(dto.registro, (decimal)dto.seleccion, dto.codarticulo ?? "", dto.nombrearticulo ?? "", dto.codalmacen ?? "", dto.codimp ?? "", dto.porcdescuento, dto.codmedida ?? "", dto.cantidad, dto.precio, dto.total, dto.pendiente);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Passes codtransferencia through as a string, as ExisteRegAsync does.
        /// </summary>
        public bool ExisteReg(int registro, string codtransferencia, int codempresa)
        {
            return ServiceLocator.DetalleTransferencia.ExisteReg(registro, codtransferencia, codempresa).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Sends the same payload as AgregarAsync, built from the instance through ToDto, but waits
        /// for it synchronously.
        /// </summary>
        public void Agregar(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            ServiceLocator.DetalleTransferencia.Agregar(new DetalleTransferenciaAgregarInputDto
            {
                Detalle = ToDto(),
                fecemis2 = fecemis2,
                estado = estado ?? "",
                usuario = usuario ?? "",
                codcliente2 = codcliente2 ?? ""
            }).GetAwaiter().GetResult();
        }
        public void Modificar()
        {
            ServiceLocator.DetalleTransferencia.Modificar(ToDto()).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Like ModificarOPAsync, it reads only its arguments, not the instance.
        /// </summary>
        public void ModificarOP(string op, int registro, int codtransferencia, int codempresa)
        {
            ServiceLocator.DetalleTransferencia.ModificarOP(new DetalleTransferenciaModificarOPInputDto
            {
                op = op ?? "",
                registro = registro,
                codtransferencia = codtransferencia,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }
        public void Eliminar(int codtransferencia, int codempresa)
        {
            ServiceLocator.DetalleTransferencia.Eliminar(codtransferencia, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Takes a snapshot of the instance for the service. It copies all eleven properties and
        /// maps any null string to "", so the DTO never carries null text even if a caller set a
        /// property to null.
        /// </summary>
        private Entidades.Contracts.Dtos.DetalleTransferenciaDto ToDto()
        {
            return new Entidades.Contracts.Dtos.DetalleTransferenciaDto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codtransferencia = codtransferencia,
                codempresa = codempresa,
                codmedida = codmedida ?? "",
                codalmacen = codalmacen ?? "",
                codalmacenD = codalmacenD ?? "",
                aux = aux ?? ""
            };
        }
    }

}
