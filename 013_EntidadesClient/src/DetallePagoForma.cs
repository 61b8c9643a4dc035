/*
 * Asynchronous members of the payment-detail entity that forward each call to
 * ServiceLocator.DetallePagoForma and await it with ConfigureAwait(false), so continuations do not
 * resume on the caller's synchronization context. CreateAsync builds an instance with the
 * parameterless constructor and then fills it from one fetched record, matching the blocking
 * three-argument constructor. The list queries turn the returned records into DataTable objects
 * with fixed column layouts. The write methods send a snapshot of the current properties built by
 * ToDto. Null strings become empty strings both on the way out and on the way in.
 */
using System;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class DetallePagoForma
    {
        // ---------- Post-initialization (legacy constructor parity) ----------

        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int registro, int codpago, int codempresa)
        {
            // Top1 may return null when no record matches, and both branches below handle that
            // case.
            var d = await ServiceLocator.DetallePagoForma.Top1(registro, codpago, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                // registro and codpago come from the fetched record, not from the arguments, and
                // each null string becomes an empty string, so no text property holds null after a
                // match.
                this.codpago = d.codpago;
                this.registro = d.registro;
                this.tipo = d.tipo ?? "";
                this.nrodocumento = d.nrodocumento ?? "";
                this.nrotarjeta = d.nrotarjeta ?? "";
                this.fechacheque = d.fechacheque ?? "";
                this.codcaja = d.codcaja ?? "";
                this.codcuenta = d.codcuenta ?? "";
                this.monto = d.monto;
                this.movimiento = d.movimiento;
                // codempresa always takes the argument value, even when the fetched record carries
                // its own.
                this.codempresa = codempresa;
                this.codbanco = d.codbanco ?? "";
            }
            else
            {
                // On a miss only codempresa changes and every other property keeps its constructor
                // default, so CreateAsync(4, 9, 1) with no match leaves registro and codpago at 0,
                // not 4 and 9.
                this.codempresa = codempresa;
            }
        }

        public static async System.Threading.Tasks.Task<DetallePagoForma> CreateAsync(int registro, int codpago, int codempresa)
        {
            // The parameterless constructor runs first, so every string property is already empty
            // before the fetch.
            var instance = new DetallePagoForma();
            await instance.InitializeFromApiAsync1(registro, codpago, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ---------- CantReg ----------

        public async System.Threading.Tasks.Task<int> CantRegAsync(int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma.CantReg(codpago, codempresa).ConfigureAwait(false);

        // ---------- RegistroDoc ----------

        public async System.Threading.Tasks.Task<int> RegistroDocLegacyAsync(string nrodocumento, int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma.RegistroDoc(nrodocumento ?? "", codpago, codempresa).ConfigureAwait(false);

        // ---------- ObtenerTodos ----------

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosLegacyAsync(int codpago, int codempresa)
        {
            var list = await ServiceLocator.DetallePagoForma.ObtenerTodos(codpago, codempresa).ConfigureAwait(false);
            // This table has thirteen columns and is the only shape here that carries fechaReal
            // and codbanco.
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("nrodocumento", typeof(string));
            dt.Columns.AddDedup("nrotarjeta", typeof(string));
            dt.Columns.AddDedup("fechacheque", typeof(string));
            dt.Columns.AddDedup("fechaReal", typeof(DateTime));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("monto", typeof(decimal));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("movimiento", typeof(int));
            dt.Columns.AddDedup("codbanco", typeof(string));
            foreach (var r in list)
            {
                // Values are added by position, so their order must match the column order above,
                // or data lands in the wrong columns or fails type conversion. The cast turns the
                // double monto into decimal, which throws OverflowException for NaN, infinity or
                // values outside the decimal range.
                dt.Rows.Add(
                    r.registro, r.codpago, r.tipo ?? "", r.nrodocumento ?? "", r.nrotarjeta ?? "",
                    r.fechacheque ?? "", r.fechaReal, r.codcaja ?? "", r.codcuenta ?? "",
                    (decimal)r.monto, r.codempresa, r.movimiento, r.codbanco ?? "");
            }
            // AcceptChanges marks every added row as Unchanged, so the returned table reports no
            // pending inserts to GetChanges or a data adapter.
            dt.AcceptChanges();
            return dt;
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPagoPlanificadoAsync(string codpago, int codempresa)
        {
            // The codpago text is parsed into a list of integers, so "(3, 5)" sends [3, 5] and
            // unparsable pieces are dropped.
            var list = await ServiceLocator.DetallePagoForma.ObtenerTodosPagoPlanificado(new DetallePagoFormaPlanificadoInputDto
            {
                Codpagos = ParseIntList(codpago),
                codempresa = codempresa
            }).ConfigureAwait(false);
            // This table has eleven columns, the ObtenerTodos layout without fechaReal and
            // codbanco.
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("nrodocumento", typeof(string));
            dt.Columns.AddDedup("nrotarjeta", typeof(string));
            dt.Columns.AddDedup("fechacheque", typeof(string));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("monto", typeof(decimal));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("movimiento", typeof(int));
            foreach (var r in list)
            {
                dt.Rows.Add(
                    r.registro, r.codpago, r.tipo ?? "", r.nrodocumento ?? "", r.nrotarjeta ?? "",
                    r.fechacheque ?? "", r.codcaja ?? "", r.codcuenta ?? "",
                    (decimal)r.monto, r.codempresa, r.movimiento);
            }
            dt.AcceptChanges();
            return dt;
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosConsultaProveedorAsync(int codcompra, string tipo, int codempresa)
        {
            var list = await ServiceLocator.DetallePagoForma.ObtenerTodosConsultaProveedor(codcompra, tipo ?? "", codempresa).ConfigureAwait(false);
            // This table adds an estado column after movimiento, giving twelve columns, and a null
            // tipo is sent as an empty string.
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("nrodocumento", typeof(string));
            dt.Columns.AddDedup("nrotarjeta", typeof(string));
            dt.Columns.AddDedup("fechacheque", typeof(string));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codcuenta", typeof(string));
            dt.Columns.AddDedup("monto", typeof(decimal));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("movimiento", typeof(int));
            dt.Columns.AddDedup("estado", typeof(string));
            foreach (var r in list)
            {
                dt.Rows.Add(
                    r.registro, r.codpago, r.tipo ?? "", r.nrodocumento ?? "", r.nrotarjeta ?? "",
                    r.fechacheque ?? "", r.codcaja ?? "", r.codcuenta ?? "",
                    (decimal)r.monto, r.codempresa, r.movimiento, r.estado ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        // ---------- ExisteReg ----------

        public async System.Threading.Tasks.Task<bool> ExisteRegLegacyAsync(int registro, int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma.ExisteReg(registro, codpago, codempresa).ConfigureAwait(false);

        // ---------- Agregar / Modificar / Eliminar ----------

        public async System.Threading.Tasks.Task AgregarAsync(DateTime fecha)
        {
            // ToDto reads the properties when this runs, so they must already hold their final
            // values.
            await ServiceLocator.DetallePagoForma.Agregar(new DetallePagoFormaAgregarInputDto
            {
                Detalle = ToDto(),
                fecha = fecha
            }).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task ModificarAsync(DateTime fecha)
        {
            // This sends the same input shape as AgregarAsync, with fecha passed beside the detail
            // rather than inside it.
            await ServiceLocator.DetallePagoForma.Modificar(new DetallePagoFormaAgregarInputDto
            {
                Detalle = ToDto(),
                fecha = fecha
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The rows to delete are chosen by the given codpago and codempresa, not by this
        /// instance's properties.
        /// </summary>
        public async System.Threading.Tasks.Task EliminarAsync(int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma.Eliminar(codpago, codempresa).ConfigureAwait(false);

        // ---------- ChequeUsado / TransferenciaRegistrada ----------

        public async System.Threading.Tasks.Task<bool> ChequeUsadoLegacyAsync(int registro, int codpago, int nrocheque, string codcuentabancaria, int codempresa)
            => await ServiceLocator.DetallePagoForma.ChequeUsado(registro, codpago, nrocheque.ToString(), codcuentabancaria ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// A null FormaPag or nrocheque is sent as an empty string, and unlike the cheque check,
        /// nrocheque is already text here.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TransferenciaRegistradaAsync(string FormaPag, int codpago, string nrocheque, int codempresa)
            => await ServiceLocator.DetallePagoForma.TransferenciaRegistrada(FormaPag ?? "", codpago, nrocheque ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// This sends exactly the same Agregar request as AgregarAsync.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarConTransaccionAsync(DateTime fecha)
        {
            await ServiceLocator.DetallePagoForma.Agregar(new DetallePagoFormaAgregarInputDto
            {
                Detalle = ToDto(),
                fecha = fecha
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// This sends exactly the same Eliminar request as EliminarAsync.
        /// </summary>
        public async System.Threading.Tasks.Task EliminarConTransaccionAsync(int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma.Eliminar(codpago, codempresa).ConfigureAwait(false);
    }
}
