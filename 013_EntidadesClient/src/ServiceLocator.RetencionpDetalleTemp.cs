/*
 * Gives DataTable-based UI code access to retention-detail-temp rows: an instance holds one row's
 * fields, and its methods forward to ServiceLocator.RetencionpDetalleTemp. The Async methods await
 * the service, while the plain ones block on it with GetAwaiter().GetResult(). List results are
 * copied into DataTables with fixed column names and types, where null strings become "" and
 * doubles are cast to decimal, and AcceptChanges then marks every row Unchanged. A row is loaded
 * either by the three-argument constructor or by CreateAsync. Agregar and Modificar send the
 * current field values through ToDto, so those fields must be set before they are called.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RetencionpDetalleTemp
    {
        public  async Task<int> CantRegAsync(int codRetencion, int codempresa) // int
        {
            return await ServiceLocator.RetencionpDetalleTemp.CantReg(codRetencion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same twelve-column layout as ObtenerRetenFuenteAsync and the blocking
        /// ObtenerTodos, because all of them go through ListaToDt.
        /// </summary>
        public  async Task<System.Data.DataTable> ObtenerTodosAsync(int codRetencion, int codempresa) // DataTable
        {
            var list = await ServiceLocator.RetencionpDetalleTemp.ObtenerTodos(codRetencion, codempresa).ConfigureAwait(false);
            return ListaToDt(list);
        }

        public  async Task<System.Data.DataTable> ObtenerRetenFuenteAsync(int codRetencion, int codempresa) // DataTable
        {
            var list = await ServiceLocator.RetencionpDetalleTemp.ObtenerRetenFuente(codRetencion, codempresa).ConfigureAwait(false);
            return ListaToDt(list);
        }

        public  async Task<System.Data.DataTable> ObtenerTodosCompraAsync(int codRetencion, int codempresa) // DataTable
        {
            var list = await ServiceLocator.RetencionpDetalleTemp.ObtenerTodosCompra(codRetencion, codempresa).ConfigureAwait(false);
            // The compra list has its own five-column shape instead of ListaToDt's. Rows.Add fills
            // cells by position, so the column order here must match the argument order in the
            // loop.
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("montoobjeto", typeof(decimal));
            dt.Columns.AddDedup("montoretenido", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            // The (decimal) casts throw OverflowException if a double is NaN, infinity or beyond
            // decimal's range, and that exception ends the whole table build.
            foreach (var r in list)
                dt.Rows.Add(r.codconcepto ?? "", (decimal)r.montoobjeto, (decimal)r.montoretenido, r.registro, r.tipo ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public  async Task<System.Data.DataTable> ObtenerTodosPendientesAsync(int codRetencion, int codempresa) // DataTable
        {
            var list = await ServiceLocator.RetencionpDetalleTemp.ObtenerTodosPendientes(codRetencion, codempresa).ConfigureAwait(false);
            // fecemis and fecvenc are stored as string columns, exactly as the DTO delivers them,
            // with no date parsing.
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codRetencion", typeof(int));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("nrodoc", typeof(string));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("fecemis", typeof(string));
            dt.Columns.AddDedup("fecvenc", typeof(string));
            foreach (var r in list)
                dt.Rows.Add(r.codRetencion, r.registro, r.tipodoc ?? "", r.numero, r.nrodoc ?? "", r.operacion ?? "", (decimal)r.saldo, (decimal)r.montototal, r.fecemis ?? "", r.fecvenc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// codRetencion is a string in this call, unlike the int used by the other methods; it is
        /// passed through unchanged.
        /// </summary>
        public  async Task<bool> ExisteRegAsync(int registro, string codRetencion, int codempresa) // bool
        {
            return await ServiceLocator.RetencionpDetalleTemp.ExisteReg(registro, codRetencion, codempresa).ConfigureAwait(false);
        }

        public  async Task<bool> ExisteDocumRegAsync(string tipodoc, int numero, int codempresa) // bool
        {
            return await ServiceLocator.RetencionpDetalleTemp.ExisteDocumReg(tipodoc, numero, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the service's double as is, whereas the table builders convert amounts to
        /// decimal.
        /// </summary>
        public  async Task<double> montodocAsync(int codRetencion, string tipodoc, int numero, int codempresa) // double
        {
            return await ServiceLocator.RetencionpDetalleTemp.Montodoc(codRetencion, tipodoc, numero, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends this instance's current fields, including valor and retencion, which neither
        /// loading path ever fills from the API.
        /// </summary>
        public async Task AgregarLegacyAsync()
        {
            await ServiceLocator.RetencionpDetalleTemp.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RetencionpDetalleTemp.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarLegacyAsync(int codRetencion, int codempresa)
        {
            await ServiceLocator.RetencionpDetalleTemp.Eliminar(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies each field of the DTO returned by Top1 onto this instance and turns null strings
        /// into "". If Top1 returns null, the instance keeps the defaults set by the parameterless
        /// constructor. valor and retencion are not part of this copy.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codRetencion, int codempresa)
        {
            var r = await ServiceLocator.RetencionpDetalleTemp.Top1(registro, codRetencion, codempresa).ConfigureAwait(false);
            if (r == null) return;
            this.codRetencion = r.codRetencion;
            this.codempresa = r.codempresa;
            nroretencion = r.nroretencion ?? "";
            tipodoc = r.tipodoc ?? "";
            numero = r.numero;
            nrodoc = r.nrodoc ?? "";
            codconcepto = r.codconcepto ?? "";
            montoobjeto = r.montoobjeto;
            montoretenido = r.montoretenido;
            porcretenido = r.porcretenido;
            porcimponible = r.porcimponible;
            montosustraendo = r.montosustraendo;
            montototal = r.montototal;
            this.registro = r.registro;
        }

        /// <summary>
        /// Async counterpart of the three-argument constructor, needed because a constructor cannot
        /// await: it builds an empty instance and then fills it. When no row is found the caller
        /// still gets an instance, with zero numbers and empty strings, never null.
        /// </summary>
        public static async Task<RetencionpDetalleTemp> CreateAsync(int registro, int codRetencion, int codempresa)
        {
            var instance = new RetencionpDetalleTemp();
            await instance.InitializeFromApiAsync(registro, codRetencion, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codRetencion { get; set; }
        public int codempresa { get; set; }
        public string nroretencion { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double porcimponible { get; set; }
        public double montosustraendo { get; set; }
        public double montototal { get; set; }
        public int registro { get; set; }
        public double valor { get; set; }
        public string retencion { get; set; }

        /// <summary>
        /// String fields start as "" so a fresh instance shows empty text rather than null, both to
        /// the UI and to ToDto.
        /// </summary>
        public RetencionpDetalleTemp()
        {
            nroretencion = "";
            tipodoc = "";
            nrodoc = "";
            codconcepto = "";
            retencion = "";
        }

        /// <summary>
        /// Blocks the calling thread until Top1 finishes. It copies the same fields as
        /// InitializeFromApiAsync, so any change to one copy has to be made in the other as well.
        /// </summary>
        public RetencionpDetalleTemp(int registro, int codRetencion, int codempresa) : this()
        {
            var r = ServiceLocator.RetencionpDetalleTemp.Top1(registro, codRetencion, codempresa).GetAwaiter().GetResult();
            if (r == null) return;
            this.codRetencion = r.codRetencion;
            this.codempresa = r.codempresa;
            nroretencion = r.nroretencion ?? "";
            tipodoc = r.tipodoc ?? "";
            numero = r.numero;
            nrodoc = r.nrodoc ?? "";
            codconcepto = r.codconcepto ?? "";
            montoobjeto = r.montoobjeto;
            montoretenido = r.montoretenido;
            porcretenido = r.porcretenido;
            porcimponible = r.porcimponible;
            montosustraendo = r.montosustraendo;
            montototal = r.montototal;
            this.registro = r.registro;
        }

        public int CantReg(int codRetencion, int codempresa)
        {
            return ServiceLocator.RetencionpDetalleTemp.CantReg(codRetencion, codempresa).GetAwaiter().GetResult();
        }

        public System.Data.DataTable ObtenerTodos(int codRetencion, int codempresa)
        {
            var list = ServiceLocator.RetencionpDetalleTemp.ObtenerTodos(codRetencion, codempresa).GetAwaiter().GetResult();
            return ListaToDt(list);
        }

        public System.Data.DataTable ObtenerRetenFuente(int codRetencion, int codempresa)
        {
            var list = ServiceLocator.RetencionpDetalleTemp.ObtenerRetenFuente(codRetencion, codempresa).GetAwaiter().GetResult();
            return ListaToDt(list);
        }

        public System.Data.DataTable ObtenerTodosCompra(int codRetencion, int codempresa)
        {
            // Builds the same five-column table as ObtenerTodosCompraAsync, but blocks while
            // waiting for the list.
            var compras = ServiceLocator.RetencionpDetalleTemp.ObtenerTodosCompra(codRetencion, codempresa).GetAwaiter().GetResult();
            var tabla = new System.Data.DataTable();
            tabla.Columns.AddDedup("codconcepto", typeof(string));
            tabla.Columns.AddDedup("montoobjeto", typeof(decimal));
            tabla.Columns.AddDedup("montoretenido", typeof(decimal));
            tabla.Columns.AddDedup("registro", typeof(int));
            tabla.Columns.AddDedup("tipo", typeof(string));
            foreach (var c in compras)
                tabla.Rows.Add(c.codconcepto ?? "", (decimal)c.montoobjeto, (decimal)c.montoretenido, c.registro, c.tipo ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        public System.Data.DataTable ObtenerTodosPendientes(int codRetencion, int codempresa)
        {
            // Builds the same ten-column table as ObtenerTodosPendientesAsync; the decimal casts
            // can throw in the same way.
            var pendientes = ServiceLocator.RetencionpDetalleTemp.ObtenerTodosPendientes(codRetencion, codempresa).GetAwaiter().GetResult();
            var tabla = new System.Data.DataTable();
            tabla.Columns.AddDedup("codRetencion", typeof(int));
            tabla.Columns.AddDedup("registro", typeof(int));
            tabla.Columns.AddDedup("tipodoc", typeof(string));
            tabla.Columns.AddDedup("numero", typeof(int));
            tabla.Columns.AddDedup("nrodoc", typeof(string));
            tabla.Columns.AddDedup("operacion", typeof(string));
            tabla.Columns.AddDedup("saldo", typeof(decimal));
            tabla.Columns.AddDedup("montototal", typeof(decimal));
            tabla.Columns.AddDedup("fecemis", typeof(string));
            tabla.Columns.AddDedup("fecvenc", typeof(string));
            foreach (var p in pendientes)
                tabla.Rows.Add(p.codRetencion, p.registro, p.tipodoc ?? "", p.numero, p.nrodoc ?? "", p.operacion ?? "", (decimal)p.saldo, (decimal)p.montototal, p.fecemis ?? "", p.fecvenc ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        public bool ExisteReg(int registro, string codRetencion, int codempresa)
        {
            return ServiceLocator.RetencionpDetalleTemp.ExisteReg(registro, codRetencion, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteDocumReg(string tipodoc, int numero, int codempresa)
        {
            return ServiceLocator.RetencionpDetalleTemp.ExisteDocumReg(tipodoc, numero, codempresa).GetAwaiter().GetResult();
        }

        public double montodoc(int codRetencion, string tipodoc, int numero, int codempresa)
        {
            return ServiceLocator.RetencionpDetalleTemp.Montodoc(codRetencion, tipodoc, numero, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.RetencionpDetalleTemp.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task without awaiting it. The DTO is taken from the fields at call
        /// time, and any HTTP failure surfaces only when the caller awaits the returned task.
        /// </summary>
        public Task AgregarAsync()
        {
            return ServiceLocator.RetencionpDetalleTemp.Agregar(ToDto());
        }

        public void Modificar()
        {
            ServiceLocator.RetencionpDetalleTemp.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codRetencion, int codempresa)
        {
            ServiceLocator.RetencionpDetalleTemp.Eliminar(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Like EliminarAsync's blocking twin Eliminar, this forwards only codempresa to the
        /// service.
        /// </summary>
        public Task EliminarAsync(int codRetencion, int codempresa)
        {
            return ServiceLocator.RetencionpDetalleTemp.Eliminar(codempresa);
        }

        /// <summary>
        /// Shared by both forms of ObtenerTodos and ObtenerRetenFuente, so those four methods
        /// return identical columns, with porcimponible last after registro. Code that reads cells
        /// by index depends on that order. A null list makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        private static System.Data.DataTable ListaToDt(List<RetencionpDetalleTempListaDto> list)
        {
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("nroretencion", typeof(string));
            dt.Columns.AddDedup("numero", typeof(int));
            dt.Columns.AddDedup("nrodoc", typeof(string));
            dt.Columns.AddDedup("codconcepto", typeof(string));
            dt.Columns.AddDedup("montoobjeto", typeof(decimal));
            dt.Columns.AddDedup("montoretenido", typeof(decimal));
            dt.Columns.AddDedup("porcretenido", typeof(decimal));
            dt.Columns.AddDedup("montosustraendo", typeof(decimal));
            dt.Columns.AddDedup("montototal", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("porcimponible", typeof(decimal));
            foreach (var r in list)
                dt.Rows.Add(r.tipodoc ?? "", r.nroretencion ?? "", r.numero, r.nrodoc ?? "", r.codconcepto ?? "", (decimal)r.montoobjeto, (decimal)r.montoretenido, (decimal)r.porcretenido, (decimal)r.montosustraendo, (decimal)r.montototal, r.registro, (decimal)r.porcimponible);
            // AcceptChanges leaves every row Unchanged, so later grid edits show up as Modified
            // rather than Added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Takes a snapshot of the current property values for Agregar and Modificar, turning any
        /// string a caller set to null back into "". For example, a new instance with only registro
        /// = 5 set sends registro 5, all amounts 0 and every string "".
        /// </summary>
        private RetencionpDetalleTempDto ToDto()
        {
            return new RetencionpDetalleTempDto
            {
                codRetencion = codRetencion,
                codempresa = codempresa,
                nroretencion = nroretencion ?? "",
                tipodoc = tipodoc ?? "",
                numero = numero,
                nrodoc = nrodoc ?? "",
                codconcepto = codconcepto ?? "",
                montoobjeto = montoobjeto,
                montoretenido = montoretenido,
                porcretenido = porcretenido,
                porcimponible = porcimponible,
                montosustraendo = montosustraendo,
                montototal = montototal,
                registro = registro,
                valor = valor,
                retencion = retencion ?? ""
            };
        }
    }
}
