/*
 * Holds the fields of one RetencioncDetalle record and relays reads and writes for such records to
 * the service reached through ServiceLocator.RetencioncDetalle. Each operation comes twice: an
 * Async form that awaits the service with ConfigureAwait(false), and a blocking form that waits on
 * the same call with GetAwaiter().GetResult(). List queries turn the returned DTO lists into
 * DataTables with fixed column names and types. Agregar and Modificar send the instance's current
 * property values through ToDto. An instance is filled from the service by the three-argument
 * constructor or by CreateAsync, and stays at its defaults when no record comes back.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RetencioncDetalle
    {
        /// <summary>
        /// Returns the service's count as is; nothing is checked locally, and a failed call
        /// surfaces as an exception from the awaited task.
        /// </summary>
        public async Task<int> CantRegAsync(int codRetencion, int codempresa)
            => await ServiceLocator.RetencioncDetalle.CantReg(codRetencion, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codRetencion, int codempresa)
        {
            // The result is enumerated directly below. When the service is the
            // RetencioncDetalleApiClient shown, a JSON null body arrives as an empty list, giving
            // a table with columns and no rows.
            var dto = await ServiceLocator.RetencioncDetalle.ObtenerTodos(codRetencion, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Column order must match the value order in Rows.Add below, because rows are filled
            // by position.
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("montoobjeto", typeof(decimal));
            dt.Columns.AddDedup("montoretenido", typeof(decimal));
            dt.Columns.AddDedup("porcretenido", typeof(decimal));
            dt.Columns.AddDedup("montosustraendo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("porcimponible", typeof(decimal));
            // Null strings become empty strings, and double amounts are cast to decimal to fit the
            // typed columns. For example, montoobjeto 1250.5 is stored as 1250.5m. A NaN or
            // out-of-range double throws OverflowException during this cast.
            foreach (var d in dto)
                dt.Rows.Add(d.tipodoc ?? "", d.numero, d.codconcepto ?? "",
                            (decimal)d.montoobjeto, (decimal)d.montoretenido,
                            (decimal)d.porcretenido, (decimal)d.montosustraendo,
                            (decimal)d.montototal, d.registro, (decimal)d.porcimponible);
            // AcceptChanges marks every added row Unchanged, so callers that check RowState or
            // GetChanges see no pending edits from the load.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerTodosPendientesAsync(int codRetencion, int codempresa)
        {
            var dto = await ServiceLocator.RetencioncDetalle.ObtenerTodosPendientes(codRetencion, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Unlike ObtenerTodosAsync, this table starts with codRetencion and registro and holds
            // fecemis and fecvenc as strings. The order again matches Rows.Add.
            dt.Columns.AddDedup("codRetencion", typeof(int));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            // Null operacion and date values become empty strings, so these columns never hold
            // DBNull after this load.
            foreach (var d in dto)
                dt.Rows.Add(d.codRetencion, d.registro, d.tipodoc ?? "", d.numero,
                            d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal,
                            d.fecemis ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Takes codRetencion as a string, unlike the int used by the other members, and passes it
        /// on unchanged.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codRetencion, int codempresa)
            => await ServiceLocator.RetencioncDetalle.ExisteReg(registro, codRetencion, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteDocumRegAsync(string tipodoc, int numero, int codempresa)
            => await ServiceLocator.RetencioncDetalle.ExisteDocumReg(tipodoc, numero, codempresa).ConfigureAwait(false);

        /// <summary>
        /// This table has total rather than montototal, plus two string columns, fecemis and
        /// fecemis2, each copied as received.
        /// </summary>
        public async Task<DataTable> ObtenerDocumentosPendientesISLRAsync(int codRetencion, string codcliente, int codempresa)
        {
            var dto = await ServiceLocator.RetencioncDetalle.ObtenerDocumentosPendientesISLR(codRetencion, codcliente, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecemis2", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            foreach (var d in dto)
                dt.Rows.Add(d.tipodoc ?? "", d.numero, d.operacion ?? "",
                            (decimal)d.saldo, (decimal)d.total,
                            d.fecemis ?? "", d.fecemis2 ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns the service's double unchanged, whereas the tables above expose amounts as
        /// decimal.
        /// </summary>
        public async Task<double> montodocAsync(int codRetencion, string tipodoc, int numero, int codempresa)
            => await ServiceLocator.RetencioncDetalle.MontoDoc(codRetencion, tipodoc, numero, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot taken by ToDto at call time, so set every property first; changes made
        /// to the instance afterwards are not sent.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.RetencioncDetalle.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.RetencioncDetalle.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Eliminar and EliminarRevertir pass only codRetencion and codempresa, not registro or any
        /// of the instance's own properties.
        /// </summary>
        public async Task EliminarAsync(int codRetencion, int codempresa)
            => await ServiceLocator.RetencioncDetalle.Eliminar(codRetencion, codempresa).ConfigureAwait(false);

        public async Task Eliminar_RevertirAsync(int codRetencion, int codempresa)
            => await ServiceLocator.RetencioncDetalle.EliminarRevertir(codRetencion, codempresa).ConfigureAwait(false);

        // api factory
        private async Task InitializeFromApiAsync1(int registro, int codRetencion, int codempresa)
        {
            // A null result leaves the instance exactly as the parameterless constructor set it,
            // with no error raised.
            var _dto = await ServiceLocator.RetencioncDetalle.Top1(registro, codRetencion, codempresa).ConfigureAwait(false);
            if (_dto is null) return;

            // Copies every DTO field onto the instance, turning null strings into empty ones so
            // tipodoc and codconcepto stay non-null.
            this.codRetencion = _dto.codRetencion;
            this.codempresa = _dto.codempresa;
            this.tipodoc = _dto.tipodoc ?? "";
            this.numero = _dto.numero;
            this.codconcepto = _dto.codconcepto ?? "";
            this.montoobjeto = _dto.montoobjeto;
            this.montoretenido = _dto.montoretenido;
            this.porcretenido = _dto.porcretenido;
            this.porcimponible = _dto.porcimponible;
            this.montosustraendo = _dto.montosustraendo;
            this.montototal = _dto.montototal;
            this.registro = _dto.registro;
        }

        /// <summary>
        /// Async counterpart of the loading constructor: it builds a default instance, then awaits
        /// the load. The result is never null, so a caller detects a missing record by its default
        /// fields.
        /// </summary>
        public static async Task<RetencioncDetalle> CreateAsync(int registro, int codRetencion, int codempresa)
        {
            var instance = new RetencioncDetalle();
            await instance.InitializeFromApiAsync1(registro, codRetencion, codempresa).ConfigureAwait(false);
            return instance;
    
        }

        /// <summary>
        /// Starts the string properties as empty so a fresh instance holds no nulls; numeric
        /// properties stay zero.
        /// </summary>
        public RetencioncDetalle()
        {
    
            tipodoc = "";
            codconcepto = "";
        }

        /// <summary>
        /// Blocks the calling thread until the request finishes. GetResult rethrows the task's
        /// exception directly rather than wrapped in AggregateException.
        /// </summary>
        public RetencioncDetalle(int registro, int codRetencion, int codempresa) : this()
        {
            var _dto = ServiceLocator.RetencioncDetalle.Top1(registro, codRetencion, codempresa).GetAwaiter().GetResult();
            if (_dto is null) return;

            this.codRetencion = _dto.codRetencion;
            this.codempresa = _dto.codempresa;
            this.tipodoc = _dto.tipodoc ?? "";
            this.numero = _dto.numero;
            this.codconcepto = _dto.codconcepto ?? "";
            this.montoobjeto = _dto.montoobjeto;
            this.montoretenido = _dto.montoretenido;
            this.porcretenido = _dto.porcretenido;
            this.porcimponible = _dto.porcimponible;
            this.montosustraendo = _dto.montosustraendo;
            this.montototal = _dto.montototal;
            this.registro = _dto.registro;
        }

        /// <summary>
        /// The blocking members below mirror the Async ones one for one, with the same column
        /// layouts and the same service calls.
        /// </summary>
        public int CantReg(int codRetencion, int codempresa)
            => ServiceLocator.RetencioncDetalle.CantReg(codRetencion, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerTodos(int codRetencion, int codempresa)
        {
            var dto = ServiceLocator.RetencioncDetalle.ObtenerTodos(codRetencion, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("montoobjeto", typeof(decimal));
            dt.Columns.AddDedup("montoretenido", typeof(decimal));
            dt.Columns.AddDedup("porcretenido", typeof(decimal));
            dt.Columns.AddDedup("montosustraendo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("porcimponible", typeof(decimal));
            foreach (var d in dto)
                dt.Rows.Add(d.tipodoc ?? "", d.numero, d.codconcepto ?? "",
                            (decimal)d.montoobjeto, (decimal)d.montoretenido,
                            (decimal)d.porcretenido, (decimal)d.montosustraendo,
                            (decimal)d.montototal, d.registro, (decimal)d.porcimponible);
            dt.AcceptChanges();
            return dt;
        }

        public System.Data.DataTable ObtenerTodosPendientes(int codRetencion, int codempresa)
        {
            var dto = ServiceLocator.RetencioncDetalle.ObtenerTodosPendientes(codRetencion, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codRetencion", typeof(int));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            foreach (var d in dto)
                dt.Rows.Add(d.codRetencion, d.registro, d.tipodoc ?? "", d.numero,
                            d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal,
                            d.fecemis ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Uses the same string-typed codRetencion as ExisteRegAsync.
        /// </summary>
        public bool ExisteReg(int registro, string codRetencion, int codempresa)
            => ServiceLocator.RetencioncDetalle.ExisteReg(registro, codRetencion, codempresa).GetAwaiter().GetResult();

        public bool ExisteDocumReg(string tipodoc, int numero, int codempresa)
            => ServiceLocator.RetencioncDetalle.ExisteDocumReg(tipodoc, numero, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerDocumentosPendientesISLR(int codRetencion, string codcliente, int codempresa)
        {
            var dto = ServiceLocator.RetencioncDetalle.ObtenerDocumentosPendientesISLR(codRetencion, codcliente, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecemis2", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            foreach (var d in dto)
                dt.Rows.Add(d.tipodoc ?? "", d.numero, d.operacion ?? "",
                            (decimal)d.saldo, (decimal)d.total,
                            d.fecemis ?? "", d.fecemis2 ?? "", d.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public double montodoc(int codRetencion, string tipodoc, int numero, int codempresa)
            => ServiceLocator.RetencioncDetalle.MontoDoc(codRetencion, tipodoc, numero, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Agregar and Modificar differ only in the service method they call; both send ToDto's
        /// snapshot.
        /// </summary>
        public void Agregar() => ServiceLocator.RetencioncDetalle.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.RetencioncDetalle.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codRetencion, int codempresa) => ServiceLocator.RetencioncDetalle.Eliminar(codRetencion, codempresa).GetAwaiter().GetResult();

        public void Eliminar_Revertir(int codRetencion, int codempresa) => ServiceLocator.RetencioncDetalle.EliminarRevertir(codRetencion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Copies all twelve properties and coalesces null strings to empty, since the public
        /// setters can still assign null after construction.
        /// </summary>
        private RetencioncDetalleDto ToDto() => new RetencioncDetalleDto {
        	    codRetencion = codRetencion,
    	codempresa = codempresa,
    	tipodoc = tipodoc ?? "",
    	numero = numero,
    	codconcepto = codconcepto ?? "",
    	montoobjeto = montoobjeto,
    	montoretenido = montoretenido,
    	porcretenido = porcretenido,
    	porcimponible = porcimponible,
    	montosustraendo = montosustraendo,
    	montototal = montototal,
    	registro = registro
        };

 
        /// <summary>
        /// codRetencion and codempresa go out with every add or modify. Together with registro,
        /// they are the keys the loading calls pass to Top1.
        /// </summary>
        public int codRetencion { get; set; }

        public int codempresa { get; set; }

        public string tipodoc { get; set; }

        public int numero { get; set; }

        public string codconcepto { get; set; }

        /// <summary>
        /// Amounts and percentages are kept as double here but appear as decimal in the DataTables
        /// built above.
        /// </summary>
        public double montoobjeto { get; set; }

        public double montoretenido { get; set; }

        public double porcretenido { get; set; }

        public double porcimponible { get; set; }

        public double montosustraendo { get; set; }

        public double montototal { get; set; }

        public int registro { get; set; }
    }
}
