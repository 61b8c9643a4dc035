/*
 * Client-side wrapper for MantenimientoRecepcion records (fichas). Every operation is forwarded to
 * ServiceLocator.MantenimientoRecepcion, and read results are reshaped into DataTables. Each
 * operation exists as an awaitable method and as a blocking method with a mirrored body, so a
 * change to one must be copied to its twin. Agregar and Modificar build their payloads from the
 * instance properties, so those must be set before the call. Every other method takes its keys as
 * parameters and ignores instance state. Read methods declare a fixed column schema, add rows
 * positionally from the returned DTOs, then call AcceptChanges so the table starts with no pending
 * changes.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Holds the editable fields of one ficha for Agregar and Modificar and also exposes lookups
    /// and single-field updates that need no instance state; an instance refers to a stored record
    /// only once codficha is set.
    /// </summary>
    public class MantenimientoRecepcion
    {
        /// <summary>Async: agrega ficha. Devuelve codficha.</summary>
        public async Task<int> AgregarAsync(double adelanto, string claveIdempotencia)
        {
            // Null string properties are sent as empty strings, so the payload never carries null
            // for these fields; codempresa, reincidente and valorReparacion are value types and go
            // as they are, while adelanto comes from the argument rather than a property.
            var input = new MantenimientoRecepcionAgregarInputDto
            {
                codempresa = this.codempresa,
                claveIdempotencia = claveIdempotencia,
                codcliente = this.codcliente ?? "",
                cliente = this.cliente ?? "",
                descripcion = this.descripcion ?? "",
                articulo = this.articulo ?? "",
                imei = this.imei ?? "",
                tecnico = this.tecnico ?? "",
                tipo = this.tipo ?? "",
                marca = this.marca ?? "",
                recibe = this.recibe ?? "",
                reincidente = this.reincidente,
                valorReparacion = this.valorReparacion,
                adelanto = adelanto
            };
            // ConfigureAwait(false) lets the rest of the method run without returning to the
            // caller's synchronization context, such as a UI thread; only codficha is taken from
            // the result, and it is not written back to this.codficha.
            var result = await ServiceLocator.MantenimientoRecepcion.Agregar(input).ConfigureAwait(false);
            return result.codficha;
        }

        public async Task ModificarAsync()
        {
            // Unlike the add payload, this one carries codficha to identify the record and sends
            // neither recibe nor adelanto; codficha must be set on the instance first, since it
            // otherwise stays at its default of 0.
            var input = new MantenimientoRecepcionModificarInputDto
            {
                codempresa = this.codempresa,
                codficha = this.codficha,
                codcliente = this.codcliente ?? "",
                cliente = this.cliente ?? "",
                descripcion = this.descripcion ?? "",
                articulo = this.articulo ?? "",
                imei = this.imei ?? "",
                tecnico = this.tecnico ?? "",
                tipo = this.tipo ?? "",
                marca = this.marca ?? "",
                reincidente = this.reincidente,
                valorReparacion = this.valorReparacion
            };
            await ServiceLocator.MantenimientoRecepcion.Modificar(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a 25-column table for one ficha; when the service result is null the table keeps
        /// the full schema but has zero rows, so callers should check Rows.Count before reading row
        /// 0.
        /// </summary>
        public async Task<DataTable> Top1Async(int codficha, int codempresa)
        {
            var dto = await ServiceLocator.MantenimientoRecepcion.Top1(codficha, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Columns are declared in the same order as the values passed to Rows.Add below, which
            // fills cells by position: moving or inserting a column without moving its value
            // shifts every later value into the wrong column, and a value that cannot convert to
            // the column type can make Rows.Add throw.
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codficha", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("cliente", typeof(string));
            dt.Columns.AddDedup("articulo", typeof(string));
            dt.Columns.AddDedup("imei", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("recibe", typeof(string));
            dt.Columns.AddDedup("tecnico", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("marca", typeof(string));
            dt.Columns.AddDedup("diagnostico1", typeof(string));
            dt.Columns.AddDedup("diagnostico2", typeof(string));
            dt.Columns.AddDedup("entrega", typeof(string));
            dt.Columns.AddDedup("fechaR", typeof(DateTime));
            dt.Columns.AddDedup("fechaD", typeof(DateTime));
            dt.Columns.AddDedup("fechaN", typeof(DateTime));
            dt.Columns.AddDedup("fechaRetiro", typeof(DateTime));
            dt.Columns.AddDedup("retiro", typeof(int));
            dt.Columns.AddDedup("satisfaccion", typeof(int));
            dt.Columns.AddDedup("notificacion", typeof(int));
            dt.Columns.AddDedup("sinSolucion", typeof(int));
            dt.Columns.AddDedup("valorReparacion", typeof(double));
            dt.Columns.AddDedup("adelanto", typeof(double));
            dt.Columns.AddDedup("reincidente", typeof(int));
            // A null result skips row creation entirely rather than adding a row of empty values.
            if (dto != null)
            {
                // Optional dates become DBNull.Value, the DataTable marker for an empty cell; the
                // (object) cast gives both branches of each conditional a common type, since
                // DateTime and DBNull have none otherwise. For example, a ficha with no
                // fechaRetiro yields a row where IsNull("fechaRetiro") is true, while fechaR is
                // not nullable and is copied directly.
                dt.Rows.Add(
                    dto.codempresa,
                    dto.codficha,
                    dto.codcliente ?? "",
                    dto.cliente ?? "",
                    dto.articulo ?? "",
                    dto.imei ?? "",
                    dto.descripcion ?? "",
                    dto.recibe ?? "",
                    dto.tecnico ?? "",
                    dto.tipo ?? "",
                    dto.marca ?? "",
                    dto.diagnostico1 ?? "",
                    dto.diagnostico2 ?? "",
                    dto.entrega ?? "",
                    dto.fechaR,
                    dto.fechaD.HasValue ? (object)dto.fechaD.Value : DBNull.Value,
                    dto.fechaN.HasValue ? (object)dto.fechaN.Value : DBNull.Value,
                    dto.fechaRetiro.HasValue ? (object)dto.fechaRetiro.Value : DBNull.Value,
                    dto.retiro,
                    dto.satisfaccion,
                    dto.notificacion,
                    dto.sinSolucion,
                    dto.valorReparacion,
                    dto.adelanto,
                    dto.reincidente
                );
            }
            // AcceptChanges moves the added row from Added to Unchanged, so GetChanges returns
            // nothing and later change tracking reflects only the caller's own edits.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Maps the grid list into ten columns with display headers, some accented; consumers bind
        /// and look up cells by these exact names, so renaming one changes both the visible header
        /// and any lookup by name.
        /// </summary>
        public async Task<DataTable> ObtenerTodosGridAsync(int codempresa)
        {
            var list = await ServiceLocator.MantenimientoRecepcion.ObtenerTodosGrid(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Ficha", typeof(int));
            dt.Columns.AddDedup("Artículo", typeof(string));
            dt.Columns.AddDedup("Cliente", typeof(string));
            dt.Columns.AddDedup("IMEI / Nro Serie / Chasis", typeof(string));
            dt.Columns.AddDedup("Descripcion", typeof(string));
            dt.Columns.AddDedup("Tecnico", typeof(string));
            dt.Columns.AddDedup("Marca", typeof(string));
            dt.Columns.AddDedup("Fecha Recepción", typeof(DateTime));
            dt.Columns.AddDedup("Facturado", typeof(string));
            dt.Columns.AddDedup("Factura", typeof(int));
            foreach (var row in list)
            {
                // Ten values fill the ten columns in order; Ficha, FechaRecepcion and Factura pass
                // through as they come, and null strings become empty strings.
                dt.Rows.Add(row.Ficha, row.Articulo ?? "", row.Cliente ?? "", row.IMEI ?? "", row.Descripcion ?? "", row.Tecnico ?? "", row.Marca ?? "", row.FechaRecepcion, row.Facturado ?? "", row.Factura);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Wraps the optional date range in a search DTO and sends it with the company code; null
        /// dates are forwarded unchanged, and the list goes through BucarToDt, which the blocking
        /// overloads share.
        /// </summary>
        public async Task<DataTable> BucarRecepcionesAsync(DateTime? fechaDesde, DateTime? fechaHasta, int codempresa)
        {
            var input = new MantenimientoRecepcionBuscarInputDto { fechaDesde = fechaDesde, fechaHasta = fechaHasta };
            var list = await ServiceLocator.MantenimientoRecepcion.BucarRecepciones(input, codempresa).ConfigureAwait(false);
            return BucarToDt(list);
        }

        /// <summary>
        /// Same as the overload above, except the customer code is also sent, as a separate
        /// argument outside the DTO.
        /// </summary>
        public async Task<DataTable> BucarRecepcionesAsync(DateTime? fechaDesde, DateTime? fechaHasta, string codcliente, int codempresa)
        {
            var input = new MantenimientoRecepcionBuscarInputDto { fechaDesde = fechaDesde, fechaHasta = fechaHasta };
            var list = await ServiceLocator.MantenimientoRecepcion.BucarRecepciones(input, codcliente, codempresa).ConfigureAwait(false);
            return BucarToDt(list);
        }

        /// <summary>
        /// The single-field updates from here on pass their arguments straight through and read no
        /// instance properties; an exception from the service surfaces at the await.
        /// </summary>
        public async Task UpdateFacturaAsync(int codficha, int codfactura, int codempresa)
        {
            await ServiceLocator.MantenimientoRecepcion.UpdateFactura(codficha, codfactura, codempresa).ConfigureAwait(false);
        }

        public async Task ModificarDiagnostico1Async(int codficha, string diagnostico1, int codempresa)
        {
            await ServiceLocator.MantenimientoRecepcion.ModificarDiagnostico1(codficha, diagnostico1, codempresa).ConfigureAwait(false);
        }

        public async Task ModificarDiagnostico2Async(int codficha, string diagnostico2, int codempresa)
        {
            await ServiceLocator.MantenimientoRecepcion.ModificarDiagnostico2(codficha, diagnostico2, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// entrega and satisfaccion travel together in one call, so both must be known when the
        /// retiro is registered.
        /// </summary>
        public async Task RegistraRetiroAsync(int codficha, string entrega, int satisfaccion, int codempresa)
        {
            await ServiceLocator.MantenimientoRecepcion.RegistraRetiro(codficha, entrega, satisfaccion, codempresa).ConfigureAwait(false);
        }

        public async Task RegistraNotificaAsync(int codficha, int notificacion, int codempresa)
        {
            await ServiceLocator.MantenimientoRecepcion.RegistraNotifica(codficha, notificacion, codempresa).ConfigureAwait(false);
        }

        public async Task RegistraSinSolucionAsync(int codficha, int sinSolucion, int codempresa)
        {
            await ServiceLocator.MantenimientoRecepcion.RegistraSinSolucion(codficha, sinSolucion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Only Agregar and Modificar, in both forms, read these properties, and each builds its
        /// payload at call time, so a property changed afterward does not affect a request already
        /// sent.
        /// </summary>
        public int codempresa { get; set; }
        public int codficha { get; set; }
        public string codcliente { get; set; }
        public string cliente { get; set; }
        public string articulo { get; set; }
        public string imei { get; set; }
        public string descripcion { get; set; }
        public string recibe { get; set; }
        public string tecnico { get; set; }
        public string tipo { get; set; }
        public string marca { get; set; }
        public string diagnostico1 { get; set; }
        public string diagnostico2 { get; set; }
        public string entrega { get; set; }
        public DateTime fechaR { get; set; }
        public DateTime? fechaD { get; set; }
        public DateTime? fechaN { get; set; }
        public DateTime? fechaRetiro { get; set; }
        public int retiro { get; set; }
        public int satisfaccion { get; set; }
        public int reincidente { get; set; }
        public double valorReparacion { get; set; }

        /// <summary>
        /// All string properties start null and numeric properties start at 0 until set.
        /// </summary>
        public MantenimientoRecepcion()
        {
        }

        /// <summary>
        /// Takes a fresh key from IdempotencyKeyHelper.NewKey on every call, so two calls never
        /// share a key; the codficha returned by the two-argument overload is discarded here, so
        /// use that overload when the new number is needed or when the same key must be sent again.
        /// </summary>
        public void Agregar(double adelanto)
        {
            Agregar(adelanto, IdempotencyKeyHelper.NewKey());
        }

        /// <summary>
        /// Blocking twin of AgregarAsync with an identical payload; keep the two initializers in
        /// step when a field is added.
        /// </summary>
        public int Agregar(double adelanto, string claveIdempotencia)
        {
            var input = new MantenimientoRecepcionAgregarInputDto
            {
                codempresa = this.codempresa,
                claveIdempotencia = claveIdempotencia,
                codcliente = this.codcliente ?? "",
                cliente = this.cliente ?? "",
                descripcion = this.descripcion ?? "",
                articulo = this.articulo ?? "",
                imei = this.imei ?? "",
                tecnico = this.tecnico ?? "",
                tipo = this.tipo ?? "",
                marca = this.marca ?? "",
                recibe = this.recibe ?? "",
                reincidente = this.reincidente,
                valorReparacion = this.valorReparacion,
                adelanto = adelanto
            };
            // GetAwaiter().GetResult() blocks the calling thread until the service call completes
            // and rethrows the original exception rather than wrapping it in an AggregateException
            // as Wait or Result would.
            var result = ServiceLocator.MantenimientoRecepcion.Agregar(input).GetAwaiter().GetResult();
            return result.codficha;
        }

        /// <summary>
        /// Blocking twin of ModificarAsync: same payload without recibe or adelanto, and the same
        /// need for codficha to be set first.
        /// </summary>
        public void Modificar()
        {
            var input = new MantenimientoRecepcionModificarInputDto
            {
                codempresa = this.codempresa,
                codficha = this.codficha,
                codcliente = this.codcliente ?? "",
                cliente = this.cliente ?? "",
                descripcion = this.descripcion ?? "",
                articulo = this.articulo ?? "",
                imei = this.imei ?? "",
                tecnico = this.tecnico ?? "",
                tipo = this.tipo ?? "",
                marca = this.marca ?? "",
                reincidente = this.reincidente,
                valorReparacion = this.valorReparacion
            };
            ServiceLocator.MantenimientoRecepcion.Modificar(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking twin of Top1Async with the same 25 columns in the same order and the same null
        /// handling, so the table has zero rows when the service returns nothing.
        /// </summary>
        public DataTable Top1(int codficha, int codempresa)
        {
            var dto = ServiceLocator.MantenimientoRecepcion.Top1(codficha, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codficha", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("cliente", typeof(string));
            dt.Columns.AddDedup("articulo", typeof(string));
            dt.Columns.AddDedup("imei", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("recibe", typeof(string));
            dt.Columns.AddDedup("tecnico", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("marca", typeof(string));
            dt.Columns.AddDedup("diagnostico1", typeof(string));
            dt.Columns.AddDedup("diagnostico2", typeof(string));
            dt.Columns.AddDedup("entrega", typeof(string));
            dt.Columns.AddDedup("fechaR", typeof(DateTime));
            dt.Columns.AddDedup("fechaD", typeof(DateTime));
            dt.Columns.AddDedup("fechaN", typeof(DateTime));
            dt.Columns.AddDedup("fechaRetiro", typeof(DateTime));
            dt.Columns.AddDedup("retiro", typeof(int));
            dt.Columns.AddDedup("satisfaccion", typeof(int));
            dt.Columns.AddDedup("notificacion", typeof(int));
            dt.Columns.AddDedup("sinSolucion", typeof(int));
            dt.Columns.AddDedup("valorReparacion", typeof(double));
            dt.Columns.AddDedup("adelanto", typeof(double));
            dt.Columns.AddDedup("reincidente", typeof(int));
            if (dto != null)
            {
                dt.Rows.Add(
                    dto.codempresa,
                    dto.codficha,
                    dto.codcliente ?? "",
                    dto.cliente ?? "",
                    dto.articulo ?? "",
                    dto.imei ?? "",
                    dto.descripcion ?? "",
                    dto.recibe ?? "",
                    dto.tecnico ?? "",
                    dto.tipo ?? "",
                    dto.marca ?? "",
                    dto.diagnostico1 ?? "",
                    dto.diagnostico2 ?? "",
                    dto.entrega ?? "",
                    dto.fechaR,
                    dto.fechaD.HasValue ? (object)dto.fechaD.Value : DBNull.Value,
                    dto.fechaN.HasValue ? (object)dto.fechaN.Value : DBNull.Value,
                    dto.fechaRetiro.HasValue ? (object)dto.fechaRetiro.Value : DBNull.Value,
                    dto.retiro,
                    dto.satisfaccion,
                    dto.notificacion,
                    dto.sinSolucion,
                    dto.valorReparacion,
                    dto.adelanto,
                    dto.reincidente
                );
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking twin of ObtenerTodosGridAsync; the returned list is iterated directly, one row
        /// per element.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            var list = ServiceLocator.MantenimientoRecepcion.ObtenerTodosGrid(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Ficha", typeof(int));
            dt.Columns.AddDedup("Artículo", typeof(string));
            dt.Columns.AddDedup("Cliente", typeof(string));
            dt.Columns.AddDedup("IMEI / Nro Serie / Chasis", typeof(string));
            dt.Columns.AddDedup("Descripcion", typeof(string));
            dt.Columns.AddDedup("Tecnico", typeof(string));
            dt.Columns.AddDedup("Marca", typeof(string));
            dt.Columns.AddDedup("Fecha Recepción", typeof(DateTime));
            dt.Columns.AddDedup("Facturado", typeof(string));
            dt.Columns.AddDedup("Factura", typeof(int));
            foreach (var row in list)
            {
                dt.Rows.Add(row.Ficha, row.Articulo ?? "", row.Cliente ?? "", row.IMEI ?? "", row.Descripcion ?? "", row.Tecnico ?? "", row.Marca ?? "", row.FechaRecepcion, row.Facturado ?? "", row.Factura);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking twin of the date-only search; builds the same search DTO and reuses BucarToDt.
        /// </summary>
        public DataTable BucarRecepciones(DateTime? fechaDesde, DateTime? fechaHasta, int codempresa)
        {
            var input = new MantenimientoRecepcionBuscarInputDto { fechaDesde = fechaDesde, fechaHasta = fechaHasta };
            var list = ServiceLocator.MantenimientoRecepcion.BucarRecepciones(input, codempresa).GetAwaiter().GetResult();
            return BucarToDt(list);
        }

        /// <summary>
        /// Blocking twin of the search filtered by customer code.
        /// </summary>
        public DataTable BucarRecepciones(DateTime? fechaDesde, DateTime? fechaHasta, string codcliente, int codempresa)
        {
            var input = new MantenimientoRecepcionBuscarInputDto { fechaDesde = fechaDesde, fechaHasta = fechaHasta };
            var list = ServiceLocator.MantenimientoRecepcion.BucarRecepciones(input, codcliente, codempresa).GetAwaiter().GetResult();
            return BucarToDt(list);
        }

        /// <summary>
        /// Shared by all four search methods: five columns filled in order, where a null list still
        /// yields a table with the schema. For example, two returned fichas give two Unchanged
        /// rows, and null gives zero rows.
        /// </summary>
        private static DataTable BucarToDt(System.Collections.Generic.List<MantenimientoRecepcionBucarDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codficha", typeof(int));
            dt.Columns.AddDedup("fechaR", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("valorReparacion", typeof(double));
            dt.Columns.AddDedup("Facturado", typeof(string));
            if (list != null)
            {
                foreach (var row in list)
                {
                    // Only descripcion and Facturado are strings that can be null here and are
                    // replaced with empty strings; codficha, fechaR and valorReparacion go in as
                    // they are.
                    dt.Rows.Add(row.codficha, row.fechaR, row.descripcion ?? "", row.valorReparacion, row.Facturado ?? "");
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The blocking single-field updates that follow each forward their arguments unchanged,
        /// wait for completion and return nothing.
        /// </summary>
        public void UpdateFactura(int codficha, int codfactura, int codempresa)
        {
            ServiceLocator.MantenimientoRecepcion.UpdateFactura(codficha, codfactura, codempresa).GetAwaiter().GetResult();
        }

        public void ModificarDiagnostico1(int codficha, string diagnostico1, int codempresa)
        {
            ServiceLocator.MantenimientoRecepcion.ModificarDiagnostico1(codficha, diagnostico1, codempresa).GetAwaiter().GetResult();
        }

        public void ModificarDiagnostico2(int codficha, string diagnostico2, int codempresa)
        {
            ServiceLocator.MantenimientoRecepcion.ModificarDiagnostico2(codficha, diagnostico2, codempresa).GetAwaiter().GetResult();
        }

        public void RegistraRetiro(int codficha, string entrega, int satisfaccion, int codempresa)
        {
            ServiceLocator.MantenimientoRecepcion.RegistraRetiro(codficha, entrega, satisfaccion, codempresa).GetAwaiter().GetResult();
        }

        public void RegistraNotifica(int codficha, int notificacion, int codempresa)
        {
            ServiceLocator.MantenimientoRecepcion.RegistraNotifica(codficha, notificacion, codempresa).GetAwaiter().GetResult();
        }

        public void RegistraSinSolucion(int codficha, int sinSolucion, int codempresa)
        {
            ServiceLocator.MantenimientoRecepcion.RegistraSinSolucion(codficha, sinSolucion, codempresa).GetAwaiter().GetResult();
        }
    }
}
