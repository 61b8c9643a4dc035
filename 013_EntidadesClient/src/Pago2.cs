/*
 * Client-side payment entity that holds one payment's fields and forwards every operation to the
 * service returned by ServiceLocator.Pago2. The properties are filled by the (codpago, codempresa)
 * constructor or by CreateAsync, both of which call Top1. ToDto reads them back when Agregar or
 * Modificar sends them, while the other operations take their keys as parameters and ignore
 * instance state. List queries turn the returned DTOs into a newly built DataTable with fixed
 * column names and types. Each operation exists twice: an Async form that awaits the service, and
 * a synchronous form that blocks on the same task with GetAwaiter().GetResult().
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente API de Pagos:
    /// - Mantiene la API sincronica historica para compatibilidad.
    /// - Expone variantes asincronicas explicitas (sufijo Async) que mantienen la
    ///   carga fuera del UI thread.
    /// - Las consultas de lectura devuelven un DataTable nuevo armado a partir de
    ///   los DTOs del backend.
    /// </summary>
    public class Pago2
    {
        // ============================================================
        //  ASYNC SURFACE (preferida desde WinForms con async/await)
        // ============================================================

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Pago2.CantReg(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds the general payment list by awaiting ObtenerTodos and then creating seven columns
        /// and one row per DTO. Because of ConfigureAwait(false), the table is filled on whatever
        /// thread completes the request, not on the caller's UI thread, and the caller's own await
        /// still returns to its context. An empty list yields a table with the columns and no rows.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var items = await ServiceLocator.Pago2.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            // fecha is typed DateTime, so a missing date cannot be stored as null, and the row
            // loop writes DBNull.Value instead.
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            // anulado is a string column here, filled from the list DTO, while the instance
            // property anulado is an int.
            dt.Columns.AddDedup("anulado", typeof(string));
            dt.Columns.AddDedup("nombreproveedor", typeof(string));
            // Values are passed by position, so their order must match the column order above. The
            // (object) cast lets the date and DBNull.Value share one conditional type. Null
            // strings become empty strings, and montototal is cast to decimal to match its column.
            foreach (var r in items)
                dt.Rows.Add(r.codpago,
                            r.codproveedor ?? "",
                            r.fecha.HasValue ? (object)r.fecha.Value : DBNull.Value,
                            r.descripcion ?? "",
                            (decimal)r.montototal,
                            r.anulado ?? "",
                            r.nombreproveedor ?? "");
            // AcceptChanges marks every added row Unchanged, so a bound grid or GetChanges sees no
            // pending edits until the user changes something.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Advance payments for one supplier, with codproveedor passed through as given. Unlike the
        /// other lists, Fecha is a string column that gets an empty string when missing, and both
        /// Monto and Saldo are cast to decimal.
        /// </summary>
        public async Task<DataTable> ObtenerAdelantosAsync(int codempresa, string codproveedor)
        {
            var items = await ServiceLocator.Pago2.ObtenerAdelantos(codempresa, codproveedor).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("pago2", typeof(int));
            dt.Columns.AddDedup("Numero", typeof(int));
            dt.Columns.AddDedup("Fecha", typeof(string));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("Monto", typeof(decimal));
            dt.Columns.AddDedup("Saldo", typeof(decimal));
            foreach (var r in items)
                dt.Rows.Add(r.pago2, r.Numero, r.Fecha ?? "", r.Documento ?? "", (decimal)r.Monto, (decimal)r.Saldo);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Four-column list whose first column is named pago2 and is taken from the DTO's pago2
        /// value. A missing Fecha becomes DBNull.Value, as in ObtenerTodosAsync.
        /// </summary>
        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
        {
            var items = await ServiceLocator.Pago2.ObtenerTodosPaginado(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("pago2", typeof(int));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Estado", typeof(string));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.pago2,
                            r.Fecha.HasValue ? (object)r.Fecha.Value : DBNull.Value,
                            r.Estado ?? "",
                            r.Proveedor ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExisteRegAsync(int codpago, int codempresa)
            => await ServiceLocator.Pago2.ExisteReg(codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends the current property values through ToDto, so set every field first; nothing is
        /// read back into this instance afterwards.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Pago2.Agregar(ToDto()).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Pago2.ObtenerNumero(codempresa).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Pago2.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codpago, int codempresa)
            => await ServiceLocator.Pago2.Eliminar(codpago, codempresa).ConfigureAwait(false);

        public async Task AnularPagoAsync(int codpago, int codempresa)
            => await ServiceLocator.Pago2.AnularPago(codpago, codempresa).ConfigureAwait(false);

        public async Task AnularPagoMovimientosAsync(int codpago, int codempresa)
            => await ServiceLocator.Pago2.AnularPagoMovimientos(codpago, codempresa).ConfigureAwait(false);

        public async Task AnularPagoMovimientos_RevertirAsync(int codpago, int codempresa)
            => await ServiceLocator.Pago2.AnularPagoMovimientos_Revertir(codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Wraps the three arguments into a Pago2ActualizaMultipleInputDto; esMultiFacturas is sent
        /// as the int it is given, with no conversion.
        /// </summary>
        public async Task ActualizaMultiplesFacturasAsync(int esMultiFacturas, int codPago, int codempresa)
            => await ServiceLocator.Pago2.ActualizaMultiplesFacturas(new Pago2ActualizaMultipleInputDto
            {
                esMultiFacturas = esMultiFacturas,
                codPago = codPago,
                codempresa = codempresa
            }).ConfigureAwait(false);

        public async Task ActualizaExcedenteAsync(double excedente, int codPago, int codempresa)
            => await ServiceLocator.Pago2.ActualizaExcedente(new Pago2ActualizaExcedenteInputDto
            {
                excedente = excedente,
                codPago = codPago,
                codempresa = codempresa
            }).ConfigureAwait(false);

        /// <summary>
        /// Turns the list of int ids into a one-column table named codpago, with one row per id in
        /// the order the service returned them.
        /// </summary>
        public async Task<DataTable> PagosMultiplesFacturasAsync(int numero, int codempresa)
        {
            var items = await ServiceLocator.Pago2.PagosMultiplesFacturas(numero, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            foreach (var pid in items)
                dt.Rows.Add(pid);
            dt.AcceptChanges();
            return dt;
        }

        // ============================================================
        //  CTOR + HELPERS COMUNES
        // ============================================================

        private async Task InitializeFromApiAsync1(int codpago, int codempresa)
        {
            // The keys are stored before the call so that, when Top1 returns null, the instance
            // still carries the requested codpago and codempresa and every other field stays at
            // its default.
            this.codpago = codpago;
            this.codempresa = codempresa;
            var dto = await ServiceLocator.Pago2.Top1(codpago, codempresa).ConfigureAwait(false);
            // When a record comes back, every field, including both keys, is taken from the DTO,
            // and null strings become empty strings.
            if (dto != null)
            {
                this.codpago = dto.codpago;
                this.codproveedor = dto.codproveedor ?? "";
                this.fecha = dto.fecha;
                this.descripcion = dto.descripcion ?? "";
                this.montototal = dto.montototal;
                this.codempresa = dto.codempresa;
                this.anulado = dto.anulado;
                this.multiplesFacturas = dto.multiplesFacturas;
                this.excedente = dto.excedente;
            }
        }

        /// <summary>
        /// Constructor asincronico: igual que new Pago2(codpago, codempresa) pero el round-trip al
        /// backend no se hace en el constructor sino con await explicito.
        /// Uso recomendado si el Pago2 se construye desde handlers async.
        /// </summary>
        public static async Task<Pago2> CreateAsync(int codpago, int codempresa)
        {
            // The parameterless constructor runs first, so codproveedor and descripcion start as
            // empty strings and fecha at 1901-01-01 even if no record is found.
            var p = new Pago2();
            await p.InitializeFromApiAsync1(codpago, codempresa).ConfigureAwait(false);
            return p;
        }

        public int codpago { get; set; }
        public string codproveedor { get; set; }
        public string descripcion { get; set; }
        public double montototal { get; set; }
        public int codempresa { get; set; }
        public int anulado { get; set; }
        public int multiplesFacturas { get; set; }
        public double excedente { get; set; }
        /// <summary>
        /// Default date used while no record has been loaded; ToDto sends it unchanged.
        /// </summary>
        public DateTime fecha { get; set; } = new DateTime(1901, 1, 1);

        public Pago2()
        {
            codproveedor = "";
            descripcion = "";
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync that runs the same loading steps inside the
        /// constructor. It waits on Top1 with GetAwaiter().GetResult(), so a service exception
        /// surfaces unwrapped from new Pago2(...) itself.
        /// </summary>
        public Pago2(int codpago, int codempresa) : this()
        {
            this.codpago = codpago;
            this.codempresa = codempresa;
            var dto = ServiceLocator.Pago2.Top1(codpago, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codpago = dto.codpago;
                this.codproveedor = dto.codproveedor ?? "";
                this.fecha = dto.fecha;
                this.descripcion = dto.descripcion ?? "";
                this.montototal = dto.montototal;
                this.codempresa = dto.codempresa;
                this.anulado = dto.anulado;
                this.multiplesFacturas = dto.multiplesFacturas;
                this.excedente = dto.excedente;
            }
        }

        // ============================================================
        //  SYNC SURFACE (compatibilidad)
        // ============================================================

        public int CantReg(int codempresa)
            => ServiceLocator.Pago2.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Same table shape and row conversion as ObtenerTodosAsync, but the calling thread waits
        /// for the service before the table is built.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var items = ServiceLocator.Pago2.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("anulado", typeof(string));
            dt.Columns.AddDedup("nombreproveedor", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.codpago,
                            r.codproveedor ?? "",
                            r.fecha.HasValue ? (object)r.fecha.Value : DBNull.Value,
                            r.descripcion ?? "",
                            (decimal)r.montototal,
                            r.anulado ?? "",
                            r.nombreproveedor ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking form of ObtenerAdelantosAsync with identical columns and conversions.
        /// </summary>
        public DataTable ObtenerAdelantos(int codempresa, string codproveedor)
        {
            var items = ServiceLocator.Pago2.ObtenerAdelantos(codempresa, codproveedor).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("pago2", typeof(int));
            dt.Columns.AddDedup("Numero", typeof(int));
            dt.Columns.AddDedup("Fecha", typeof(string));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("Monto", typeof(decimal));
            dt.Columns.AddDedup("Saldo", typeof(decimal));
            foreach (var r in items)
                dt.Rows.Add(r.pago2, r.Numero, r.Fecha ?? "", r.Documento ?? "", (decimal)r.Monto, (decimal)r.Saldo);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking form of ObtenerTodosPaginadoAsync.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            var items = ServiceLocator.Pago2.ObtenerTodosPaginado(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("pago2", typeof(int));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Estado", typeof(string));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            foreach (var r in items)
                dt.Rows.Add(r.pago2,
                            r.Fecha.HasValue ? (object)r.Fecha.Value : DBNull.Value,
                            r.Estado ?? "",
                            r.Proveedor ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int codpago, int codempresa)
            => ServiceLocator.Pago2.ExisteReg(codpago, codempresa).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.Pago2.Agregar(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Pago2.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Passes registrospagina to the service and copies the returned Pagina and Fila into the
        /// out parameters. If the API body was null, these are the defaults of a new
        /// Pago2PosicionDto.
        /// </summary>
        public void ObtenerPosicion(int codpago, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var pos = ServiceLocator.Pago2.ObtenerPosicion(codpago, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = pos.Pagina;
            fila = pos.Fila;
        }

        public void Modificar()
            => ServiceLocator.Pago2.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codpago, int codempresa)
            => ServiceLocator.Pago2.Eliminar(codpago, codempresa).GetAwaiter().GetResult();

        public void AnularPago(int codpago, int codempresa)
            => ServiceLocator.Pago2.AnularPago(codpago, codempresa).GetAwaiter().GetResult();

        public void AnularPagoMovimientos(int codpago, int codempresa)
            => ServiceLocator.Pago2.AnularPagoMovimientos(codpago, codempresa).GetAwaiter().GetResult();

        public void AnularPagoMovimientos_Revertir(int codpago, int codempresa)
            => ServiceLocator.Pago2.AnularPagoMovimientos_Revertir(codpago, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Copies only Resultado from the service's result object into the out parameter; the
        /// object itself is not returned.
        /// </summary>
        public void ActivarPago(int codpago, int codempresa, out int resultado)
        {
            var res = ServiceLocator.Pago2.ActivarPago(codpago, codempresa).GetAwaiter().GetResult();
            resultado = res.Resultado;
        }

        public void ActualizaMultiplesFacturas(int esMultiFacturas, int codPago, int codempresa)
            => ServiceLocator.Pago2.ActualizaMultiplesFacturas(new Pago2ActualizaMultipleInputDto
            {
                esMultiFacturas = esMultiFacturas,
                codPago = codPago,
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        public void ActualizaExcedente(double excedente, int codPago, int codempresa)
            => ServiceLocator.Pago2.ActualizaExcedente(new Pago2ActualizaExcedenteInputDto
            {
                excedente = excedente,
                codPago = codPago,
                codempresa = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of PagosMultiplesFacturasAsync.
        /// </summary>
        public DataTable PagosMultiplesFacturas(int numero, int codempresa)
        {
            var items = ServiceLocator.Pago2.PagosMultiplesFacturas(numero, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            foreach (var pid in items)
                dt.Rows.Add(pid);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Snapshot of the instance for Agregar and Modificar. Null strings are replaced with empty
        /// strings because the properties are publicly settable and may have been set to null after
        /// construction.
        /// </summary>
        private Pago2Dto ToDto()
        {
            return new Pago2Dto
            {
                codpago = codpago,
                codproveedor = codproveedor ?? "",
                fecha = fecha,
                descripcion = descripcion ?? "",
                montototal = montototal,
                codempresa = codempresa,
                anulado = anulado,
                multiplesFacturas = multiplesFacturas,
                excedente = excedente
            };
        }
    }
}
