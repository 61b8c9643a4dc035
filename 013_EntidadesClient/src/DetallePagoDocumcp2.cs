/*
 * Exposes awaitable and blocking forms of count, list, existence, add, delete and abono queries
 * over the service at ServiceLocator.DetallePagoDocumcp2, plus loaders that fill one instance from
 * a single DTO. The loaders set codempresa from their argument before fetching and call Fill only
 * when a DTO comes back. A lookup that finds nothing therefore keeps the caller's codempresa
 * instead of resetting it. ListaToDt defines the eleven-column list table and fills it in one
 * step. ToDto takes a snapshot of the fields for Agregar; the class has no modify operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetallePagoDocumcp2
    {
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codpago, int codempresa)
        {
            return await ServiceLocator.DetallePagoDocumcp2.CantReg(codpago, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codpago, int codempresa)
        {
            // Both list methods go through ListaToDt, so the column layout and the row mapping
            // live in one place.
            return ListaToDt(await ServiceLocator.DetallePagoDocumcp2.ObtenerTodos(codpago, codempresa).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPlacaAsync(int codpago, int codempresa)
        {
            return ListaToDt(await ServiceLocator.DetallePagoDocumcp2.ObtenerTodosPlaca(codpago, codempresa).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int registro, string codpago, int codempresa)
        {
            // codpago is forwarded as a string without any parsing here.
            return await ServiceLocator.DetallePagoDocumcp2.ExisteReg(registro, codpago, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegCompraAsync(int numero, int codempresa)
        {
            return await ServiceLocator.DetallePagoDocumcp2.ExisteRegCompra(numero, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await ServiceLocator.DetallePagoDocumcp2.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(int codpago, int codempresa)
        {
            await ServiceLocator.DetallePagoDocumcp2.Eliminar(codpago, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<double> ObtenerAbonosAsync(string tipodoc, int nroorigen, int codempresa)
        {
            // tipodoc is passed as given, including when it is null.
            return await ServiceLocator.DetallePagoDocumcp2.ObtenerAbonos(tipodoc, nroorigen, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerCodPagoporFacturaAsync(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            var list = await ServiceLocator.DetallePagoDocumcp2.ObtenerCodPagoporFactura(tipodoc, numero, multiFactura, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x);
            // AcceptChanges leaves the added rows Unchanged rather than pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// No guard on registro or codempresa: the service is called for any values, zero and
        /// negative ones included. Setting codempresa before the fetch keeps it when Top1ByRegistro
        /// returns null.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(int registro, int codpago, int codempresa)
        {
            this.codempresa = codempresa;
            var dto = await ServiceLocator.DetallePagoDocumcp2.Top1ByRegistro(registro, codpago, codempresa).ConfigureAwait(false);
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// A constructor cannot await, so the factory builds with defaults and then awaits the
        /// loader.
        /// </summary>
        public static async System.Threading.Tasks.Task<DetallePagoDocumcp2> CreateAsync(int registro, int codpago, int codempresa)
        {
            var o = new DetallePagoDocumcp2();
            await o.InitializeFromApiAsync(registro, codpago, codempresa).ConfigureAwait(false);
            return o;
        }

        /// <summary>
        /// Keyed by tipodoc with the same ordering. A null or empty tipodoc still reaches the
        /// service unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync(string tipodoc, int codpago, int codempresa)
        {
            this.codempresa = codempresa;
            var dto = await ServiceLocator.DetallePagoDocumcp2.Top1ByTipodoc(tipodoc, codpago, codempresa).ConfigureAwait(false);
            if (dto != null) Fill(dto);
        }

        public static async System.Threading.Tasks.Task<DetallePagoDocumcp2> CreateAsync(string tipodoc, int codpago, int codempresa)
        {
            var o = new DetallePagoDocumcp2();
            await o.InitializeFromApiAsync(tipodoc, codpago, codempresa).ConfigureAwait(false);
            return o;
        }

        public int registro { get; set; }
        public int codpago { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string numerodocprov { get; set; }
        public double montoabono { get; set; }
        public int codempresa { get; set; }

        public DetallePagoDocumcp2() { tipodoc = ""; numerodocprov = ""; }

        /// <summary>
        /// Blocking loader with the same steps as its async counterpart. GetAwaiter().GetResult()
        /// waits on the calling thread and rethrows the task's exception directly.
        /// </summary>
        public DetallePagoDocumcp2(int registro, int codpago, int codempresa) : this()
        {
            this.codempresa = codempresa;
            var dto = ServiceLocator.DetallePagoDocumcp2.Top1ByRegistro(registro, codpago, codempresa).GetAwaiter().GetResult();
            if (dto != null) Fill(dto);
        }

        public DetallePagoDocumcp2(string tipodoc, int codpago, int codempresa) : this()
        {
            this.codempresa = codempresa;
            var dto = ServiceLocator.DetallePagoDocumcp2.Top1ByTipodoc(tipodoc, codpago, codempresa).GetAwaiter().GetResult();
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// Copies every field from the DTO, turning null strings into empty ones. codempresa takes
        /// the DTO's value unless that value is 0, in which case the loader's value stays. A DTO
        /// carrying 0 loaded for company 5 keeps 5; one carrying 3 gives 3.
        /// </summary>
        private void Fill(DetallePagoDocumcp2Dto dto)
        {
            codpago = dto.codpago;
            registro = dto.registro;
            tipodoc = dto.tipodoc ?? "";
            numero = dto.numero;
            numerodocprov = dto.numerodocprov ?? "";
            montoabono = dto.montoabono;
            codempresa = dto.codempresa != 0 ? dto.codempresa : codempresa;
        }

        public int CantReg(int codpago, int codempresa)
            => ServiceLocator.DetallePagoDocumcp2.CantReg(codpago, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codpago, int codempresa)
            => ListaToDt(ServiceLocator.DetallePagoDocumcp2.ObtenerTodos(codpago, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPlaca(int codpago, int codempresa)
            => ListaToDt(ServiceLocator.DetallePagoDocumcp2.ObtenerTodosPlaca(codpago, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Adds one row per DTO by position, so the Rows.Add argument order must match the column
        /// order above. Amounts are cast to decimal to fit their columns, and null strings become
        /// empty.
        /// </summary>
        private static DataTable ListaToDt(List<DetallePagoDocumcp2ListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("numerodocprov", typeof(string));
            dt.Columns.AddDedup("montoabono", typeof(decimal));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            foreach (var d in list)
                dt.Rows.Add(d.codpago, d.registro, d.tipodoc ?? "", d.numero, d.numerodocprov ?? "", (decimal)d.montoabono, d.operacion ?? "", (decimal)d.saldo, (decimal)d.montototal, d.fecemis ?? "", d.fecvenc ?? "");
            // Marks the rows Unchanged, so the table reads as freshly loaded.
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int registro, string codpago, int codempresa)
            => ServiceLocator.DetallePagoDocumcp2.ExisteReg(registro, codpago, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegCompra(int numero, int codempresa)
            => ServiceLocator.DetallePagoDocumcp2.ExisteRegCompra(numero, codempresa).GetAwaiter().GetResult();

        public void Agregar()
            => ServiceLocator.DetallePagoDocumcp2.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codpago, int codempresa)
            => ServiceLocator.DetallePagoDocumcp2.Eliminar(codpago, codempresa).GetAwaiter().GetResult();

        public double ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
            => ServiceLocator.DetallePagoDocumcp2.ObtenerAbonos(tipodoc, nroorigen, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking counterpart of ObtenerCodPagoporFacturaAsync, building the same one-column
        /// table.
        /// </summary>
        public DataTable ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            var list = ServiceLocator.DetallePagoDocumcp2.ObtenerCodPagoporFactura(tipodoc, numero, multiFactura, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codpago", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Takes the snapshot sent by Agregar, with null strings sent as empty. On an instance
        /// whose loader found nothing, registro and codpago go as 0 while codempresa keeps the
        /// loader's argument.
        /// </summary>
        private DetallePagoDocumcp2Dto ToDto()
        {
            return new DetallePagoDocumcp2Dto
            {
                registro = registro,
                codpago = codpago,
                tipodoc = tipodoc ?? "",
                numero = numero,
                numerodocprov = numerodocprov ?? "",
                montoabono = montoabono,
                codempresa = codempresa
            };
        }
    }
}
