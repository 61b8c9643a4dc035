/*
 * Client-side payment entity that holds one payment's fields and forwards each operation to
 * ServiceLocator.Pago, offering both async and blocking synchronous forms. CreateAsync and the
 * two-argument constructor load a record with Top1, then either copy it in or reset the fields.
 * Agregar, Modificar, ModificarComentario and ModificarFecha build their input DTO from the
 * current properties, so those properties must be set before calling. The other operations take
 * their keys as arguments and leave the properties untouched. Tabular results arrive as
 * PagoTablaDto and become DataTable through TablaToDtTipado, which unwraps JSON values with
 * UnwrapPago and picks each column's type from its first non-null value.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Pago
    {
        /// <summary>Cuenta pagos directamente por API.</summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, which also lets the blocking wrappers below avoid waiting on a UI thread.
            return await ServiceLocator.Pago.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>Lista de pagos directamente por API.</summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var t = await ServiceLocator.Pago.ObtenerTodos(codempresa).ConfigureAwait(false);
            // Converted through TablaToDtTipado, so column types follow the first non-null value
            // in each column.
            return TablaToDtTipado(t);
        }

        /// <summary>Adelantos del proveedor directamente por API.</summary>
        public async Task<DataTable> ObtenerAdelantosAsync(int codempresa, string codproveedor)
        {
            var t = await ServiceLocator.Pago.ObtenerAdelantos(codempresa, codproveedor).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        /// <summary>Pagina de consulta de pagos directamente por API.</summary>
        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
        {
            var t = await ServiceLocator.Pago.ObtenerTodosPaginado(codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        public async Task ModificarFechaAsync(int CorregirMov_Si_NO)
        {
            // codempresa, codpago and fecha come from this instance's properties; only the
            // correction flag is passed as an argument.
            var dto = new PagoModificarFechaInputDto { codempresa = codempresa, codpago = codpago, fecha = fecha, CorregirMov_Si_NO = CorregirMov_Si_NO };
            await ServiceLocator.Pago.ModificarFecha(dto).ConfigureAwait(false);
        }

        /// <summary>Comprueba existencia directamente por API (sin toquetear las propiedades de este cliente).</summary>
        public async Task<bool> ExisteRegAsync(int codpago, int codempresa)
        {
            return await ServiceLocator.Pago.ExisteReg(codpago, codempresa).ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Pago.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        /// <summary>Numero correlativo atomico por API.</summary>
        public async Task<int> ObtenerNumeroAtomicoAsync(int codempresa)
        {
            return await ServiceLocator.Pago.ObtenerNumeroAtomico(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> PagosMultiplesFacturasAsync(int numero, int codempresa)
        {
            var t = await ServiceLocator.Pago.PagosMultiplesFacturas(numero, codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        public async Task<DataTable> ObtenerComprasAplicadasPagoAsync(int codpago, int codempresa)
        {
            var t = await ServiceLocator.Pago.ObtenerComprasAplicadasPago(codpago, codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        public async Task<DataTable> ObtenerFormasPagoPagoExtendidoAsync(int codpago, int codempresa)
        {
            var t = await ServiceLocator.Pago.ObtenerFormasPagoPagoExtendido(codpago, codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        public async Task<DataTable> ObtenerRetencionesPagoAsync(int codpago, int codempresa)
        {
            var t = await ServiceLocator.Pago.ObtenerRetencionesPago(codpago, codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        public async Task AgregarAsync()
        {
            // Sends the current property values as the new payment; multiplesFacturas and
            // excedente are not part of this DTO and are set separately through
            // ActualizaMultiplesFacturasAsync and ActualizaExcedenteAsync.
            var dto = new PagoAgregarInputDto { codpago = codpago, codproveedor = codproveedor, fecha = fecha, descripcion = descripcion, montototal = montototal, codempresa = codempresa, anulado = anulado, esAdelanto = esAdelanto };
            await ServiceLocator.Pago.Agregar(dto).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            // Unlike AgregarAsync, anulado and esAdelanto are not sent when modifying.
            var dto = new PagoModificarInputDto { codpago = codpago, codproveedor = codproveedor, fecha = fecha, descripcion = descripcion, montototal = montototal, codempresa = codempresa };
            await ServiceLocator.Pago.Modificar(dto).ConfigureAwait(false);
        }

        public async Task ModificarComentarioAsync()
        {
            var dto = new PagoModificarComentarioInputDto { fecha = fecha, descripcion = descripcion, codpago = codpago, codempresa = codempresa };
            await ServiceLocator.Pago.ModificarComentario(dto).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the argument keys, not this instance's properties, which shadow-named parameters
        /// here hide.
        /// </summary>
        public async Task EliminarAsync(int codpago, int codempresa)
        {
            await ServiceLocator.Pago.Eliminar(codpago, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizaMultiplesFacturasAsync(int esMultiFacturas, int codPago, int codempresa)
        {
            var dto = new PagoActualizaMultiplesFacturasInputDto { esMultiFacturas = esMultiFacturas, codPago = codPago, codempresa = codempresa };
            await ServiceLocator.Pago.ActualizaMultiplesFacturas(dto).ConfigureAwait(false);
        }

        public async Task ActualizaExcedenteAsync(double excedente, int codPago, int codempresa)
        {
            var dto = new PagoActualizaExcedenteInputDto { excedente = excedente, codPago = codPago, codempresa = codempresa };
            await ServiceLocator.Pago.ActualizaExcedente(dto).ConfigureAwait(false);
        }

        public async Task AnularPagoAsync(int codpago, int codempresa)
        {
            await ServiceLocator.Pago.AnularPago(codpago, codempresa).ConfigureAwait(false);
        }

        public async Task AnularPagoMovimientosAsync(int codpago, int codempresa)
        {
            await ServiceLocator.Pago.AnularPagoMovimientos(codpago, codempresa).ConfigureAwait(false);
        }

        public async Task AnularPagoMovimientos_RevertirAsync(int codpago, int codempresa)
        {
            await ServiceLocator.Pago.AnularPagoMovimientosRevertir(codpago, codempresa).ConfigureAwait(false);
        }

        public async Task AnularPagoIntegradoAsync(int codpago, int codempresa, string motivo = null)
        {
            // motivo defaults to null and is passed through unchanged.
            await ServiceLocator.Pago.AnularPagoIntegrado(codpago, codempresa, motivo).ConfigureAwait(false);
        }

        // Agrega un pago standalone de forma atomica.
        public async Task<PagoStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(PagoStandaloneAtomicoInputDto input)
        {
            return await ServiceLocator.Pago.AgregarStandaloneAtomicoAsync(input).ConfigureAwait(false);
        }

        /// <summary>Aplica un pago multi-factura completo de forma atomica.</summary>
        public async Task<PagoGlobalAtomicoResultDto> AgregarGlobalAtomicoAsync(PagoGlobalAtomicoInputDto input)
        {
            return await ServiceLocator.Pago.AgregarGlobalAtomicoAsync(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared load logic for CreateAsync; non-positive keys leave every field at its
        /// initializer value rather than calling ResetToDefaults.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codpago, int codempresa)
        {
            if (codpago <= 0 || codempresa <= 0)
            {
                return;
            }

            // Top1Found distinguishes a real record from an empty reply; a null DTO is treated the
            // same as not found.
            var dto = await ServiceLocator.Pago.Top1(codpago, codempresa).ConfigureAwait(false);

            if (dto != null && dto.Top1Found)
            {
                CopyFrom(dto);
            }
            else
            {
                // A missing record resets all fields, so codpago reads 0 afterwards even though a
                // positive key was requested.
                ResetToDefaults();
            }
        }

        /// <summary>
        /// Async factory that loads the record without blocking, unlike the two-argument
        /// constructor.
        /// </summary>
        public static async Task<Pago> CreateAsync(int codpago, int codempresa)
        {
            var instance = new Pago();
            await instance.InitializeFromApiAsync1(codpago, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codpago { get; set; }
        /// <summary>
        /// String properties start as empty strings, and CopyFrom replaces nulls from the DTO with
        /// empty strings too.
        /// </summary>
        public string codproveedor { get; set; } = "";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public int codempresa { get; set; }
        public int anulado { get; set; }
        public int esAdelanto { get; set; }
        public int multiplesFacturas { get; set; }
        public double excedente { get; set; }

        public Pago()
        {
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync with the same rules: non-positive keys skip the
        /// call, and a miss resets the fields.
        /// </summary>
        public Pago(int codpago, int codempresa)
        {
            if (codpago <= 0 || codempresa <= 0)
            {
                return;
            }

            // Blocks the calling thread on the async service call; exceptions from it surface from
            // this constructor.
            var dto = ServiceLocator.Pago.Top1(codpago, codempresa).GetAwaiter().GetResult();

            if (dto != null && dto.Top1Found)
            {
                CopyFrom(dto);
            }
            else
            {
                ResetToDefaults();
            }
        }

        /// <summary>
        /// Copies every field from the DTO, including codempresa, so the instance reflects the
        /// stored record rather than the requested key.
        /// </summary>
        private void CopyFrom(PagoDto d)
        {
            codpago = d.codpago;
            codproveedor = d.codproveedor ?? "";
            fecha = d.fecha;
            descripcion = d.descripcion ?? "";
            montototal = d.montototal;
            codempresa = d.codempresa;
            anulado = d.anulado;
            esAdelanto = d.esAdelanto;
            multiplesFacturas = d.multiplesFacturas;
            excedente = d.excedente;
        }

        private void ResetToDefaults()
        {
            codpago = 0;
            codproveedor = "";
            // After a miss fecha gets this fixed date, while an instance built with non-positive
            // keys keeps the default DateTime value, so the two cases can be told apart.
            fecha = new DateTime(1901, 1, 1);
            descripcion = "";
            montototal = 0;
            codempresa = 0;
            anulado = 0;
            esAdelanto = 0;
            multiplesFacturas = 0;
            excedente = 0;
        }

        // ---------- Metodos sincronos delegando en IPagoService ----------

        public int CantReg(int codempresa)
        {
            // Synchronous wrappers from here on block with GetAwaiter().GetResult(), which
            // rethrows the original exception rather than an AggregateException.
            return ServiceLocator.Pago.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            var t = ServiceLocator.Pago.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public DataTable ObtenerAdelantos(int codempresa, string codproveedor)
        {
            var t = ServiceLocator.Pago.ObtenerAdelantos(codempresa, codproveedor).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            var t = ServiceLocator.Pago.ObtenerTodosPaginado(codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Null SQL fragments are sent as empty strings.
            var r = ServiceLocator.Pago.ObtenerTodosPaginadoBusqueda(strsql ?? "", strsql2 ?? "", codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            // A null response gives zero pages and an empty table instead of an exception.
            totalpaginas = r?.TotalPaginas ?? 0;
            return TablaToDtTipado(r?.Tabla ?? new PagoTablaDto());
        }

        public void ModificarFecha(int CorregirMov_Si_NO)
        {
            var dto = new PagoModificarFechaInputDto { codempresa = codempresa, codpago = codpago, fecha = fecha, CorregirMov_Si_NO = CorregirMov_Si_NO };
            ServiceLocator.Pago.ModificarFecha(dto).GetAwaiter().GetResult();
        }

        public bool ExisteReg(int codpago, int codempresa)
        {
            return ServiceLocator.Pago.ExisteReg(codpago, codempresa).GetAwaiter().GetResult();
        }

        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.Pago.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        public int ObtenerNumeroAtomico(int codempresa)
        {
            return ServiceLocator.Pago.ObtenerNumeroAtomico(codempresa).GetAwaiter().GetResult();
        }

        public void ObtenerPosicion(int codpago, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // Maps the payment's key to a 1-based or 0-based position only as the service defines
            // it; pagina and fila are copied straight from the reply.
            var r = ServiceLocator.Pago.ObtenerPosicion(codpago, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r.Pagina;
            fila = r.Fila;
        }

        public DataTable PagosMultiplesFacturas(int numero, int codempresa)
        {
            var t = ServiceLocator.Pago.PagosMultiplesFacturas(numero, codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public DataTable ObtenerComprasAplicadasPago(int codpago, int codempresa)
        {
            var t = ServiceLocator.Pago.ObtenerComprasAplicadasPago(codpago, codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public DataTable ObtenerFormasPagoPagoExtendido(int codpago, int codempresa)
        {
            var t = ServiceLocator.Pago.ObtenerFormasPagoPagoExtendido(codpago, codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public DataTable ObtenerRetencionesPago(int codpago, int codempresa)
        {
            var t = ServiceLocator.Pago.ObtenerRetencionesPago(codpago, codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public void Agregar()
        {
            var dto = new PagoAgregarInputDto { codpago = codpago, codproveedor = codproveedor, fecha = fecha, descripcion = descripcion, montototal = montototal, codempresa = codempresa, anulado = anulado, esAdelanto = esAdelanto };
            ServiceLocator.Pago.Agregar(dto).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            var dto = new PagoModificarInputDto { codpago = codpago, codproveedor = codproveedor, fecha = fecha, descripcion = descripcion, montototal = montototal, codempresa = codempresa };
            ServiceLocator.Pago.Modificar(dto).GetAwaiter().GetResult();
        }

        public void ModificarComentario()
        {
            var dto = new PagoModificarComentarioInputDto { fecha = fecha, descripcion = descripcion, codpago = codpago, codempresa = codempresa };
            ServiceLocator.Pago.ModificarComentario(dto).GetAwaiter().GetResult();
        }

        public void Eliminar(int codpago, int codempresa)
        {
            ServiceLocator.Pago.Eliminar(codpago, codempresa).GetAwaiter().GetResult();
        }

        public void ActualizaMultiplesFacturas(int esMultiFacturas, int codPago, int codempresa)
        {
            var dto = new PagoActualizaMultiplesFacturasInputDto { esMultiFacturas = esMultiFacturas, codPago = codPago, codempresa = codempresa };
            ServiceLocator.Pago.ActualizaMultiplesFacturas(dto).GetAwaiter().GetResult();
        }

        public void ActualizaExcedente(double excedente, int codPago, int codempresa)
        {
            var dto = new PagoActualizaExcedenteInputDto { excedente = excedente, codPago = codPago, codempresa = codempresa };
            ServiceLocator.Pago.ActualizaExcedente(dto).GetAwaiter().GetResult();
        }

        public void AnularPago(int codpago, int codempresa)
        {
            ServiceLocator.Pago.AnularPago(codpago, codempresa).GetAwaiter().GetResult();
        }

        public void AnularPagoMovimientos(int codpago, int codempresa)
        {
            ServiceLocator.Pago.AnularPagoMovimientos(codpago, codempresa).GetAwaiter().GetResult();
        }

        public void AnularPagoMovimientos_Revertir(int codpago, int codempresa)
        {
            ServiceLocator.Pago.AnularPagoMovimientosRevertir(codpago, codempresa).GetAwaiter().GetResult();
        }

        public void ActivarPago(int codpago, int codempresa, out int resultado)
        {
            var r = ServiceLocator.Pago.ActivarPago(codpago, codempresa).GetAwaiter().GetResult();
            // resultado is the service's status code, passed through unchanged.
            resultado = r.Resultado;
        }

        public void AnularPagoIntegrado(int codpago, int codempresa, string motivo = null)
        {
            ServiceLocator.Pago.AnularPagoIntegrado(codpago, codempresa, motivo).GetAwaiter().GetResult();
        }

        public void ActivarPagoIntegrado(int codpago, int codempresa, out int resultado)
        {
            var r = ServiceLocator.Pago.ActivarPagoIntegrado(codpago, codempresa).GetAwaiter().GetResult();
            resultado = r.Resultado;
        }

        public void ActivarPagoIntegradoContable(int codpago, int codempresa, out int resultado, out string mensaje, out int numeroComprobante)
        {
            var r = ServiceLocator.Pago.ActivarPagoIntegradoContable(codpago, codempresa).GetAwaiter().GetResult();
            // A null reply is reported as resultado 1 with a fixed message and comprobante 0, so
            // callers always get usable out values.
            resultado = r?.Resultado ?? 1;
            mensaje = r?.Mensaje ?? "La activacion contable del pago no devolvio un resultado valido.";
            numeroComprobante = r?.NumeroComprobante ?? 0;
        }

        public PagoStandaloneAtomicoResultDto AgregarStandaloneAtomico(PagoStandaloneAtomicoInputDto input)
        {
            return ServiceLocator.Pago.AgregarStandaloneAtomicoAsync(input).GetAwaiter().GetResult();
        }

        public PagoGlobalAtomicoResultDto AgregarGlobalAtomico(PagoGlobalAtomicoInputDto input)
        {
            return ServiceLocator.Pago.AgregarGlobalAtomicoAsync(input).GetAwaiter().GetResult();
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Delegates to a new PagoApiClient on each call instead of going through
            // ServiceLocator.
            var api = new PagoApiClient();
            return api.ConfirmarAplicacionDurable(idempotencyKey);
        }

        /// <summary>
        /// Untyped conversion: every column is typeof(object) and cells are added as received, so
        /// JSON element values are not unwrapped here.
        /// </summary>
        private static DataTable TablaToDt(PagoTablaDto t)
        {
            var dt = new DataTable();

            // A null table yields an empty DataTable with no columns.
            if (t == null)
            {
                return dt;
            }

            foreach (var col in t.Columnas)
            {
                // Columns are added through AddDedup rather than Columns.Add, because the server's
                // column names may repeat.
                dt.Columns.AddDedup(col, typeof(object));
            }

            foreach (var fila in t.Filas)
            {
                dt.Rows.Add(fila.ToArray());
            }

            return dt;
        }

        /// <summary>
        /// Turns a JsonElement cell into a plain CLR value; any other non-null value is returned
        /// unchanged.
        /// </summary>
        private static object UnwrapPago(object v)
        {
            if (v == null)
            {
                return null;
            }

            if (!(v is System.Text.Json.JsonElement))
            {
                return v;
            }

            var el = (System.Text.Json.JsonElement)v;
            switch (el.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Null:
                    return null;
                case System.Text.Json.JsonValueKind.True:
                    return true;
                case System.Text.Json.JsonValueKind.False:
                    return false;
                case System.Text.Json.JsonValueKind.String:
                    DateTime dt;
                    // Strings that parse as ISO 8601 dates become DateTime, so "2" stays a string
                    // but a date-formatted string does not.
                    if (el.TryGetDateTime(out dt))
                    {
                        return dt;
                    }

                    return el.GetString();
                case System.Text.Json.JsonValueKind.Number:
                    long n;
                    // Integers come back as long, for example 12 becomes 12L, and 12.5 fails
                    // TryGetInt64 and becomes the double 12.5.
                    if (el.TryGetInt64(out n))
                    {
                        return n;
                    }

                    double d;
                    if (el.TryGetDouble(out d))
                    {
                        return d;
                    }

                    // Numbers that fit neither long nor double are kept as their raw JSON text.
                    return el.GetRawText();
                default:
                    // Objects and arrays are not unwrapped; they are kept as raw JSON text.
                    return el.GetRawText();
            }
        }

        /// <summary>
        /// Typed conversion: unwraps every cell first, then chooses each column's type, then fills
        /// the rows.
        /// </summary>
        private static DataTable TablaToDtTipado(PagoTablaDto t)
        {
            var dt = new DataTable();

            if (t == null)
            {
                return dt;
            }

            // The column count drives every row; a shorter row leaves its trailing cells null, and
            // a longer row has its extra cells dropped.
            var nCol = t.Columnas.Count;
            var grid = new System.Collections.Generic.List<object[]>();

            foreach (var fila in t.Filas)
            {
                var row = new object[nCol];
                for (int c = 0; c < nCol && c < fila.Count; c++)
                {
                    row[c] = UnwrapPago(fila[c]);
                }

                grid.Add(row);
            }

            // Only the first non-null cell in each column decides the type: for example [null,
            // "abc", 5] gives a string column, [null, 3L] an object column, and a column that is
            // all null becomes string.
            for (int c = 0; c < nCol; c++)
            {
                bool hasNonNull = false;
                bool anyString = false;
                foreach (var row in grid)
                {
                    if (row[c] != null)
                    {
                        hasNonNull = true;
                        anyString = row[c] is string;
                        break;
                    }
                }

                // AddDedup receives the server's column name as it stands; columns keep their
                // positional order, so r[c] below lines up with row[c].
                dt.Columns.AddDedup(t.Columnas[c], (anyString || !hasNonNull) ? typeof(string) : typeof(object));
            }

            foreach (var row in grid)
            {
                var r = dt.NewRow();
                for (int c = 0; c < nCol; c++)
                {
                    // DataTable cells cannot hold null, so null values are stored as DBNull.Value.
                    r[c] = row[c] ?? (object)DBNull.Value;
                }

                dt.Rows.Add(r);
            }

            // AcceptChanges marks every row Unchanged, so later edits by callers are the only
            // pending changes.
            dt.AcceptChanges();
            return dt;
        }
    }
}
