/*
 * Core part of the payment-detail entity: its properties, constructors, blocking versions of the
 * service calls, and the ToDto and ParseIntList helpers shared with the asynchronous part.
 * Blocking members wait on the ServiceLocator.DetallePagoForma tasks with
 * GetAwaiter().GetResult(), which holds the calling thread and rethrows a failure as its original
 * exception rather than an AggregateException. The properties are the shared state: the
 * constructors and ObtenerAsync fill them from one fetched record, and ToDto copies them into the
 * request for Agregar and Modificar. List queries return DataTable objects whose columns are added
 * in the same order as the row values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class DetallePagoForma
    {
        /// <summary>
        /// These three values (registro, codpago, codempresa) are the lookup arguments passed to
        /// Top1 and ExisteReg.
        /// </summary>
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        /// <summary>
        /// The cheque date is kept as text, unlike the DateTime fechaReal column in the
        /// ObtenerTodos tables.
        /// </summary>
        public string fechacheque { get; set; }
        public int movimiento { get; set; }
        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// monto is stored as double here but appears as decimal in every DataTable this class
        /// builds.
        /// </summary>
        public double monto { get; set; }
        public int codempresa { get; set; }
        public string codbanco { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so a fresh instance hands callers and ToDto no
        /// null text.
        /// </summary>
        public DetallePagoForma()
        {
            tipo = "";
            nrodocumento = "";
            nrotarjeta = "";
            fechacheque = "";
            codcaja = "";
            codcuenta = "";
            codbanco = "";
        }

        public DetallePagoForma(int registro, int codpago, int codempresa) : this()
        {
            // The constructor blocks until Top1 completes, and any service failure propagates out
            // of it.
            var d = ServiceLocator.DetallePagoForma.Top1(registro, codpago, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                // This is the same mapping as InitializeFromApiAsync1 and ObtenerAsync: the keys
                // come from the record, codempresa comes from the argument, and null text becomes
                // empty.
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
                this.codempresa = codempresa;
                this.codbanco = d.codbanco ?? "";
            }
            else
            {
                // With no matching record the instance keeps its defaults except codempresa, so
                // registro and codpago stay 0.
                this.codempresa = codempresa;
            }
        }

        public int CantReg(int codpago, int codempresa)
        {
            return ServiceLocator.DetallePagoForma.CantReg(codpago, codempresa).GetAwaiter().GetResult();
        }

        public int RegistroDoc(string nrodocumento, int codpago, int codempresa)
        {
            return ServiceLocator.DetallePagoForma.RegistroDoc(nrodocumento ?? "", codpago, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The service task is returned directly without being awaited, and a null nrodocumento is
        /// replaced with an empty string first.
        /// </summary>
        public System.Threading.Tasks.Task<int> RegistroDocAsync(string nrodocumento, int codpago, int codempresa)
            => ServiceLocator.DetallePagoForma.RegistroDoc(nrodocumento ?? "", codpago, codempresa);

        public static async System.Threading.Tasks.Task<DetallePagoForma> ObtenerAsync(int registro, int codpago, int codempresa)
        {
            var obj = new DetallePagoForma();
            // Because this await has no ConfigureAwait(false), the continuation resumes on the
            // caller's captured context when there is one, unlike in CreateAsync.
            var d = await ServiceLocator.DetallePagoForma.Top1(registro, codpago, codempresa);
            if (d != null)
            {
                obj.codpago = d.codpago;
                obj.registro = d.registro;
                obj.tipo = d.tipo ?? "";
                obj.nrodocumento = d.nrodocumento ?? "";
                obj.nrotarjeta = d.nrotarjeta ?? "";
                obj.fechacheque = d.fechacheque ?? "";
                obj.codcaja = d.codcaja ?? "";
                obj.codcuenta = d.codcuenta ?? "";
                obj.monto = d.monto;
                obj.movimiento = d.movimiento;
                obj.codempresa = codempresa;
                obj.codbanco = d.codbanco ?? "";
            }
            else
            {
                // A miss still returns an instance, never null, so callers cannot use a null
                // result to detect that no record was found.
                obj.codempresa = codempresa;
            }
            return obj;
        }

        public DataTable ObtenerTodos(int codpago, int codempresa)
        {
            // The call blocks for the list, then builds the same thirteen-column table as
            // ObtenerTodosAsync.
            var list = ServiceLocator.DetallePagoForma.ObtenerTodos(codpago, codempresa).GetAwaiter().GetResult();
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
                // Values are positional and must follow the column order above. The
                // double-to-decimal cast of monto throws OverflowException for NaN, infinity or
                // out-of-range values.
                dt.Rows.Add(
                    r.registro,
                    r.codpago,
                    r.tipo ?? "",
                    r.nrodocumento ?? "",
                    r.nrotarjeta ?? "",
                    r.fechacheque ?? "",
                    r.fechaReal,
                    r.codcaja ?? "",
                    r.codcuenta ?? "",
                    (decimal)r.monto,
                    r.codempresa,
                    r.movimiento,
                    r.codbanco ?? "");
            }
            // The rows are accepted so the table starts with no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosPagoPlanificado(string codpago, int codempresa)
        {
            // ParseIntList turns the codpago text into the Codpagos list, and a null or empty
            // string sends an empty list.
            var list = ServiceLocator.DetallePagoForma.ObtenerTodosPagoPlanificado(new DetallePagoFormaPlanificadoInputDto
            {
                Codpagos = ParseIntList(codpago),
                codempresa = codempresa
            }).GetAwaiter().GetResult();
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
                    r.registro,
                    r.codpago,
                    r.tipo ?? "",
                    r.nrodocumento ?? "",
                    r.nrotarjeta ?? "",
                    r.fechacheque ?? "",
                    r.codcaja ?? "",
                    r.codcuenta ?? "",
                    (decimal)r.monto,
                    r.codempresa,
                    r.movimiento);
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosConsultaProveedor(int codcompra, string tipo, int codempresa)
        {
            var list = ServiceLocator.DetallePagoForma.ObtenerTodosConsultaProveedor(codcompra, tipo ?? "", codempresa).GetAwaiter().GetResult();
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
                // estado is the twelfth column, and only this query returns it.
                dt.Rows.Add(
                    r.registro,
                    r.codpago,
                    r.tipo ?? "",
                    r.nrodocumento ?? "",
                    r.nrotarjeta ?? "",
                    r.fechacheque ?? "",
                    r.codcaja ?? "",
                    r.codcuenta ?? "",
                    (decimal)r.monto,
                    r.codempresa,
                    r.movimiento,
                    r.estado ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int registro, int codpago, int codempresa)
        {
            return ServiceLocator.DetallePagoForma.ExisteReg(registro, codpago, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The service task is returned directly without being awaited.
        /// </summary>
        public System.Threading.Tasks.Task<bool> ExisteRegAsync(int registro, int codpago, int codempresa)
            => ServiceLocator.DetallePagoForma.ExisteReg(registro, codpago, codempresa);

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codpago, int codempresa)
        {
            // Because this await has no ConfigureAwait(false), that is its only difference from
            // ObtenerTodosLegacyAsync.
            var list = await ServiceLocator.DetallePagoForma.ObtenerTodos(codpago, codempresa);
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
                dt.Rows.Add(
                    r.registro,
                    r.codpago,
                    r.tipo ?? "",
                    r.nrodocumento ?? "",
                    r.nrotarjeta ?? "",
                    r.fechacheque ?? "",
                    r.fechaReal,
                    r.codcaja ?? "",
                    r.codcuenta ?? "",
                    (decimal)r.monto,
                    r.codempresa,
                    r.movimiento,
                    r.codbanco ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public void Agregar(DateTime fecha)
        {
            // The request is built from the current properties via ToDto, and fecha travels beside
            // the detail in the same input object.
            ServiceLocator.DetallePagoForma.Agregar(new DetallePagoFormaAgregarInputDto
            {
                Detalle = ToDto(),
                fecha = fecha
            }).GetAwaiter().GetResult();
        }

        public void Modificar(DateTime fecha)
        {
            // This uses the same input shape as Agregar but sends it to Modificar.
            ServiceLocator.DetallePagoForma.Modificar(new DetallePagoFormaAgregarInputDto
            {
                Detalle = ToDto(),
                fecha = fecha
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The arguments, not the instance properties, choose what is deleted.
        /// </summary>
        public void Eliminar(int codpago, int codempresa)
        {
            ServiceLocator.DetallePagoForma.Eliminar(codpago, codempresa).GetAwaiter().GetResult();
        }

        public bool ChequeUsado(int registro, int codpago, int nrocheque, string codcuentabancaria, int codempresa)
        {
            // The integer cheque number is sent as text via ToString, and a null account code
            // becomes an empty string.
            return ServiceLocator.DetallePagoForma.ChequeUsado(registro, codpago, nrocheque.ToString(), codcuentabancaria ?? "", codempresa).GetAwaiter().GetResult();
        }

        public System.Threading.Tasks.Task<bool> ChequeUsadoAsync(int registro, int codpago, int nrocheque, string codcuentabancaria, int codempresa)
            => ServiceLocator.DetallePagoForma.ChequeUsado(registro, codpago, nrocheque.ToString(), codcuentabancaria ?? "", codempresa);

        public bool TransferenciaRegistrada(string FormaPag, int codpago, string nrocheque, int codempresa)
        {
            return ServiceLocator.DetallePagoForma.TransferenciaRegistrada(FormaPag ?? "", codpago, nrocheque ?? "", codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ToDto takes a snapshot of the properties for the write calls. Each string is coalesced
        /// to empty, so even a property set to null after construction goes out as empty text.
        /// </summary>
        private DetallePagoFormaDto ToDto()
            => new DetallePagoFormaDto
            {
                codpago = codpago,
                registro = registro,
                tipo = tipo ?? "",
                nrodocumento = nrodocumento ?? "",
                nrotarjeta = nrotarjeta ?? "",
                fechacheque = fechacheque ?? "",
                movimiento = movimiento,
                codcaja = codcaja ?? "",
                codcuenta = codcuenta ?? "",
                monto = monto,
                codempresa = codempresa,
                codbanco = codbanco ?? ""
            };

        /// <summary>
        /// Parsing "(12, 7,,abc, 30)" removes the parentheses, splits on commas, trims each piece
        /// and keeps only the pieces int.TryParse accepts, giving [12, 7, 30].
        /// </summary>
        private static List<int> ParseIntList(string s)
        {
            var list = new List<int>();
            // Null or empty input returns an empty list before Replace is ever called on it.
            if (string.IsNullOrEmpty(s)) return list;
            foreach (var part in s.Replace("(", "").Replace(")", "").Split(','))
            {
                // Pieces that fail to parse are skipped silently, including values too large for
                // int. Duplicates are kept, so "1,1" gives [1, 1].
                if (int.TryParse(part.Trim(), out var v)) list.Add(v);
            }
            return list;
        }

        public void AgregarConTransaccion(DateTime fecha)
        {
            // This sends the same Agregar request as the plain Agregar method.
            ServiceLocator.DetallePagoForma.Agregar(new DetallePagoFormaAgregarInputDto
            {
                Detalle = ToDto(),
                fecha = fecha
            }).GetAwaiter().GetResult();
        }

        public void EliminarConTransaccion(int codpago, int codempresa)
        {
            // This sends the same Eliminar request as the plain Eliminar method.
            ServiceLocator.DetallePagoForma.Eliminar(codpago, codempresa).GetAwaiter().GetResult();
        }
    }
}
