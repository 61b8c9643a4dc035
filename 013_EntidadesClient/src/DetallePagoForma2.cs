/*
 * Wraps one payment-detail record for client code. Its properties mirror one row; ToDto copies
 * them into the transfer object that AgregarAsync and ModificarAsync send, and the keyed
 * constructor and CreateAsync fill them from one fetched record. Every remote call goes through
 * ServiceLocator.DetallePagoForma2, and each Async method has a blocking twin that waits with
 * GetAwaiter().GetResult(), which rethrows the original exception rather than an
 * AggregateException. List, count and delete operations take their keys as arguments and ignore
 * the instance's properties. String values are kept non-null: constructors start them empty and
 * every copy in or out replaces null with an empty string.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetallePagoForma2
    {
        public async Task<int> CantRegAsync(int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma2.CantReg(codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds a detached table from the fetched list with twelve typed columns and one row per
        /// item. Null strings become empty strings, so the table's string columns never hold
        /// DBNull.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codpago, int codempresa)
        {
            var datos = await ServiceLocator.DetallePagoForma2.ObtenerTodos(codpago, codempresa).ConfigureAwait(false);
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
            dt.Columns.AddDedup("codbanco", typeof(string));
            // Row values are positional, so they must follow the column order above, not the
            // item's property order. For example, movimiento is the eleventh value because its
            // column is added after codempresa. monto is cast to decimal to fit its column.
            foreach (var x in datos)
                dt.Rows.Add(x.registro, x.codpago, x.tipo ?? "", x.nrodocumento ?? "", x.nrotarjeta ?? "", x.fechacheque ?? "", x.codcaja ?? "", x.codcuenta ?? "", (decimal)x.monto, x.codempresa, x.movimiento, x.codbanco ?? "");
            // Marks every loaded row Unchanged, so a caller using GetChanges later sees only its
            // own edits, not the initial load.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExisteRegAsync(int registro, int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma2.ExisteReg(registro, codpago, codempresa).ConfigureAwait(false);

        public async Task AgregarAsync()
            => await ServiceLocator.DetallePagoForma2.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.DetallePagoForma2.Modificar(ToDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma2.Eliminar(codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// A null document number is sent as an empty string.
        /// </summary>
        public async Task<int> RegistroDocAsync(string nrodocumento, int codpago, int codempresa)
            => await ServiceLocator.DetallePagoForma2.RegistroDoc(nrodocumento ?? "", codpago, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The cheque number is sent as its decimal text, so 1234 becomes "1234", because the
        /// service method takes a string.
        /// </summary>
        public async Task<bool> ChequeUsadoAsync(int registro, int codpago, int nrocheque, string codcuentabancaria, int codempresa)
            => await ServiceLocator.DetallePagoForma2.ChequeUsado(registro, codpago, nrocheque.ToString(), codcuentabancaria ?? "", codempresa).ConfigureAwait(false);

        public async Task<bool> TransferenciaRegistradaAsync(string FormaPag, int codpago, string nrocheque, int codempresa)
            => await ServiceLocator.DetallePagoForma2.TransferenciaRegistrada(FormaPag ?? "", codpago, nrocheque ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// Fields of one record. ToDto, the keyed constructor and InitializeFromApiAsync1 copy
        /// these twelve properties one by one, so a new property has to be added in all three
        /// places.
        /// </summary>
        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string fechacheque { get; set; }
        public int movimiento { get; set; }
        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        public double monto { get; set; }
        public string codbanco { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Starts every string property empty and leaves the numeric ones at 0.
        /// </summary>
        public DetallePagoForma2()
        {
            tipo = "";
            nrodocumento = "";
            nrotarjeta = "";
            fechacheque = "";
            codcaja = "";
            codcuenta = "";
            codbanco = "";
        }

        /// <summary>
        /// Loads the record for the given keys by blocking on Top1. When no record comes back, only
        /// codempresa takes the argument's value; registro and codpago stay 0 and the strings stay
        /// empty.
        /// </summary>
        public DetallePagoForma2(int registro, int codpago, int codempresa) : this()
        {
            // Set before the fetch so the company key is kept if the record is missing; on success
            // the stored value overwrites it.
            this.codempresa = codempresa;
            var obj = ServiceLocator.DetallePagoForma2.Top1(registro, codpago, codempresa).GetAwaiter().GetResult();
            if (obj != null)
            {
                this.registro = obj.registro;
                this.codpago = obj.codpago;
                this.tipo = obj.tipo ?? "";
                this.nrodocumento = obj.nrodocumento ?? "";
                this.nrotarjeta = obj.nrotarjeta ?? "";
                this.fechacheque = obj.fechacheque ?? "";
                this.codcaja = obj.codcaja ?? "";
                this.codcuenta = obj.codcuenta ?? "";
                this.monto = obj.monto;
                this.movimiento = obj.movimiento;
                this.codempresa = obj.codempresa;
                this.codbanco = obj.codbanco ?? "";
            }
        }

        /// <summary>
        /// Same copy as the keyed constructor but awaited; CreateAsync calls it.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codpago, int codempresa)
        {
            this.codempresa = codempresa;
            var obj = await ServiceLocator.DetallePagoForma2.Top1(registro, codpago, codempresa).ConfigureAwait(false);
            if (obj != null)
            {
                this.registro = obj.registro;
                this.codpago = obj.codpago;
                this.tipo = obj.tipo ?? "";
                this.nrodocumento = obj.nrodocumento ?? "";
                this.nrotarjeta = obj.nrotarjeta ?? "";
                this.fechacheque = obj.fechacheque ?? "";
                this.codcaja = obj.codcaja ?? "";
                this.codcuenta = obj.codcuenta ?? "";
                this.monto = obj.monto;
                this.movimiento = obj.movimiento;
                this.codempresa = obj.codempresa;
                this.codbanco = obj.codbanco ?? "";
            }
        }

        /// <summary>
        /// Awaitable alternative to the keyed constructor, which cannot await. It creates an empty
        /// instance and then fills it, with the same result when no record is found.
        /// </summary>
        public static async Task<DetallePagoForma2> CreateAsync(int registro, int codpago, int codempresa)
        {
            var instance = new DetallePagoForma2();
            await instance.InitializeFromApiAsync1(registro, codpago, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Blocking twins of the Async methods above; each waits for the task and rethrows its
        /// exception unwrapped.
        /// </summary>
        public int CantReg(int codpago, int codempresa) => CantRegAsync(codpago, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codpago, int codempresa) => ObtenerTodosAsync(codpago, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int registro, int codpago, int codempresa) => ExisteRegAsync(registro, codpago, codempresa).GetAwaiter().GetResult();

        public void Agregar() => AgregarAsync().GetAwaiter().GetResult();

        public void Modificar() => ModificarAsync().GetAwaiter().GetResult();

        public void Eliminar(int codpago, int codempresa) => EliminarAsync(codpago, codempresa).GetAwaiter().GetResult();

        public int RegistroDoc(string nrodocumento, int codpago, int codempresa) => RegistroDocAsync(nrodocumento, codpago, codempresa).GetAwaiter().GetResult();

        public bool ChequeUsado(int registro, int codpago, int nrocheque, string codcuentabancaria, int codempresa) => ChequeUsadoAsync(registro, codpago, nrocheque, codcuentabancaria, codempresa).GetAwaiter().GetResult();

        public bool TransferenciaRegistrada(string FormaPag, int codpago, string nrocheque, int codempresa) => TransferenciaRegistradaAsync(FormaPag, codpago, nrocheque, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Snapshot of the current property values, sent by AgregarAsync and ModificarAsync. A
        /// string set to null after construction is sent as an empty string.
        /// </summary>
        private DetallePagoForma2Dto ToDto() => new DetallePagoForma2Dto
        {
            registro = this.registro,
            codpago = this.codpago,
            tipo = this.tipo ?? "",
            nrodocumento = this.nrodocumento ?? "",
            nrotarjeta = this.nrotarjeta ?? "",
            fechacheque = this.fechacheque ?? "",
            movimiento = this.movimiento,
            codcaja = this.codcaja ?? "",
            codcuenta = this.codcuenta ?? "",
            monto = this.monto,
            codbanco = this.codbanco ?? "",
            codempresa = this.codempresa
        };
    }
}
