/*
 * Client-side handling of the detail lines of a retention record. Every operation forwards to
 * ServiceLocator.RetencionpDetalle, either awaited in the …Async methods or blocked on with
 * GetAwaiter().GetResult() in their synchronous twins. List queries return DTO lists, which are
 * reshaped into DataTable objects with fixed column names and order, and null strings become empty
 * strings. An instance also holds the fields of one line: Top1 fills them, and ToDto packs them
 * for Agregar and Modificar. ReemplazarDetalles combines listing, bulk deletion and numbered
 * insertion to swap a whole set of lines, and tries to put the old set back if an insert fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RetencionpDetalle
    {
        /// <summary>
        /// Asynchronous count of the lines stored under one retention and company, passed through
        /// from the service unchanged.
        /// </summary>
        public async Task<int> CantRegAsync(int codRetencion, int codempresa)
        {
            return await ServiceLocator.RetencionpDetalle.CantReg(codRetencion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Produces the same table shape as ObtenerTodosAsync from the same service call; both go
        /// through BuildListaTable.
        /// </summary>
        public async Task<DataTable> ObtenerTodosLegacyAsync(int codRetencion, int codempresa)
        {
            return BuildListaTable(
                await ServiceLocator.RetencionpDetalle.ObtenerTodos(codRetencion, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerRetenFuenteAsync(int codRetencion, int codempresa)
        {
            return BuildListaTable(
                await ServiceLocator.RetencionpDetalle.ObtenerRetenFuente(codRetencion, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// The five columns are added in the same order as the values passed to Rows.Add below,
        /// because Rows.Add assigns values by position. Reordering either side puts values into the
        /// wrong column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCompraAsync(int codRetencion, int codempresa)
        {
            var compra = await ServiceLocator.RetencionpDetalle.ObtenerTodosCompra(codRetencion, codempresa).ConfigureAwait(false);
            var tabla = new DataTable();
            tabla.Columns.AddDedup("codconcepto", typeof(string));
            tabla.Columns.AddDedup("montoobjeto", typeof(decimal));
            tabla.Columns.AddDedup("montoretenido", typeof(decimal));
            tabla.Columns.AddDedup("registro", typeof(int));
            tabla.Columns.AddDedup("tipo", typeof(string));
            foreach (var item in compra)
            {
                tabla.Rows.Add(
                    item.codconcepto ?? "", item.montoobjeto, item.montoretenido,
                    item.registro, item.tipo ?? "");
            }

            // AcceptChanges marks every row Unchanged, so a caller that inspects RowState or
            // GetChanges sees only edits made after the table is returned.
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Builds a ten-column table of pending documents. The dates stay as strings (fecemis,
        /// fecvenc) and are not parsed, so an empty string stands in for a missing date.
        /// </summary>
        public async Task<DataTable> ObtenerTodosPendientesAsync(int codRetencion, int codempresa)
        {
            var pendientes = await ServiceLocator.RetencionpDetalle.ObtenerTodosPendientes(codRetencion, codempresa).ConfigureAwait(false);
            var tabla = new DataTable();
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
            foreach (var item in pendientes)
            {
                tabla.Rows.Add(
                    item.codRetencion, item.registro, item.tipodoc ?? "", item.numero,
                    item.nrodoc ?? "", item.operacion ?? "", item.saldo, item.montototal,
                    item.fecemis ?? "", item.fecvenc ?? "");
            }

            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// The retention code arrives as text. int.TryParse turns null (via "0"), "0" and any
        /// unparseable text into 0. "12" becomes 12, while "abc" becomes 0 and is sent to the
        /// service as code 0.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int registro, string codRetencion, int codempresa)
        {
            int.TryParse(codRetencion ?? "0", out var cod);
            return await ServiceLocator.RetencionpDetalle.ExisteReg(registro, cod, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// A null tipodoc is sent as an empty string, so a null and a blank document type reach the
        /// service in the same way.
        /// </summary>
        public async Task<bool> ExisteDocumRegAsync(string tipodoc, int numero, int codempresa)
        {
            return await ServiceLocator.RetencionpDetalle.ExisteDocumReg(tipodoc ?? "", numero, codempresa).ConfigureAwait(false);
        }

        public async Task<double> montodocAsync(int codRetencion, string tipodoc, int numero, int codempresa)
        {
            return await ServiceLocator.RetencionpDetalle.Montodoc(codRetencion, tipodoc ?? "", numero, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends this instance's current field values through ToDto. codRetencion, codempresa and
        /// registro must already be set to identify the line.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.RetencionpDetalle.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RetencionpDetalle.Modificar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes every line of the retention for that company in a single service call. It does
        /// not delete only this instance's line.
        /// </summary>
        public async Task EliminarLegacyAsync(int codRetencion, int codempresa)
        {
            await ServiceLocator.RetencionpDetalle.Eliminar(codRetencion, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Key fields: codRetencion and codempresa pick the retention, and registro is the line's
        /// position within it. ReemplazarDetalles overwrites all three.
        /// </summary>
        public int codRetencion { get; set; }
        public int codempresa { get; set; }
        public string? nroretencion { get; set; }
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
        /// String fields start as "" rather than null, so a new instance and one filled from a
        /// missing record both carry empty strings.
        /// </summary>
        public RetencionpDetalle()
        {
            nroretencion = "";
            tipodoc = "";
            nrodoc = "";
            codconcepto = "";
            retencion = "";
        }

        /// <summary>
        /// Blocks on the Top1 lookup. If it returns null, the instance keeps the defaults from the
        /// parameterless constructor, with empty strings and zero numbers, and the three arguments
        /// are not stored. Otherwise every field, including the keys, comes from the returned DTO.
        /// CreateAsync does the same without blocking.
        /// </summary>
        public RetencionpDetalle(int registro, int codRetencion, int codempresa) : this()
        {
            var d = ServiceLocator.RetencionpDetalle.Top1(registro, codRetencion, codempresa)
                .GetAwaiter().GetResult();
            if (d != null)
            {
                this.codRetencion = d.codRetencion;
                this.codempresa = d.codempresa;
                nroretencion = d.nroretencion ?? "";
                tipodoc = d.tipodoc ?? "";
                numero = d.numero;
                nrodoc = d.nrodoc ?? "";
                codconcepto = d.codconcepto ?? "";
                montoobjeto = d.montoobjeto;
                montoretenido = d.montoretenido;
                porcretenido = d.porcretenido;
                porcimponible = d.porcimponible;
                montosustraendo = d.montosustraendo;
                montototal = d.montototal;
                this.registro = d.registro;
                valor = d.valor;
                retencion = d.retencion ?? "";
            }
        }

        /// <summary>
        /// Same field-by-field copy as the blocking constructor. Any field added to the DTO has to
        /// be copied in both places.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codRetencion, int codempresa)
        {
            var d = await ServiceLocator.RetencionpDetalle.Top1(registro, codRetencion, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                this.codRetencion = d.codRetencion;
                this.codempresa = d.codempresa;
                nroretencion = d.nroretencion ?? "";
                tipodoc = d.tipodoc ?? "";
                numero = d.numero;
                nrodoc = d.nrodoc ?? "";
                codconcepto = d.codconcepto ?? "";
                montoobjeto = d.montoobjeto;
                montoretenido = d.montoretenido;
                porcretenido = d.porcretenido;
                porcimponible = d.porcimponible;
                montosustraendo = d.montosustraendo;
                montototal = d.montototal;
                this.registro = d.registro;
                valor = d.valor;
                retencion = d.retencion ?? "";
            }
        }

        /// <summary>
        /// Asynchronous factory that replaces the blocking constructor. It returns an instance with
        /// default values when no line matches.
        /// </summary>
        public static async Task<RetencionpDetalle> CreateAsync(int registro, int codRetencion, int codempresa)
        {
            var instance = new RetencionpDetalle();
            await instance.InitializeFromApiAsync1(registro, codRetencion, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int CantReg(int codRetencion, int codempresa)
        {
            return ServiceLocator.RetencionpDetalle.CantReg(codRetencion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronous twin of ObtenerTodosAsync. ReemplazarDetalles uses it to find the existing
        /// registro numbers.
        /// </summary>
        public DataTable ObtenerTodos(int codRetencion, int codempresa)
        {
            return BuildListaTable(
                ServiceLocator.RetencionpDetalle.ObtenerTodos(codRetencion, codempresa).GetAwaiter().GetResult());
        }

        public async Task<DataTable> ObtenerTodosAsync(int codRetencion, int codempresa)
        {
            return BuildListaTable(
                await ServiceLocator.RetencionpDetalle.ObtenerTodos(codRetencion, codempresa).ConfigureAwait(false));
        }

        public DataTable ObtenerRetenFuente(int codRetencion, int codempresa)
        {
            return BuildListaTable(
                ServiceLocator.RetencionpDetalle.ObtenerRetenFuente(codRetencion, codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Shared shape for ObtenerTodos and ObtenerRetenFuente. There are twelve columns, and
        /// Rows.Add passes values in the same order as the columns are declared. The registro
        /// column is typed int, which allows ReemplazarDetalles to cast fila["registro"] directly
        /// to int.
        /// </summary>
        private static DataTable BuildListaTable(List<RetencionpDetalleListaDto> list)
        {
            var t = new DataTable();
            t.Columns.AddDedup("tipodoc", typeof(string));
            t.Columns.AddDedup("nroretencion", typeof(string));
            t.Columns.AddDedup("numero", typeof(int));
            t.Columns.AddDedup("nrodoc", typeof(string));
            t.Columns.AddDedup("codconcepto", typeof(string));
            t.Columns.AddDedup("montoobjeto", typeof(decimal));
            t.Columns.AddDedup("montoretenido", typeof(decimal));
            t.Columns.AddDedup("porcretenido", typeof(decimal));
            t.Columns.AddDedup("montosustraendo", typeof(decimal));
            t.Columns.AddDedup("montototal", typeof(decimal));
            t.Columns.AddDedup("registro", typeof(int));
            t.Columns.AddDedup("porcimponible", typeof(decimal));
            foreach (var item in list)
            {
                t.Rows.Add(
                    item.tipodoc ?? "", item.nroretencion ?? "", item.numero, item.nrodoc ?? "",
                    item.codconcepto ?? "", item.montoobjeto, item.montoretenido, item.porcretenido,
                    item.montosustraendo, item.montototal, item.registro,
                    item.porcimponible);
            }

            t.AcceptChanges();
            return t;
        }

        /// <summary>
        /// Blocking copy of ObtenerTodosCompraAsync. The column list and row mapping must stay
        /// identical to the async version.
        /// </summary>
        public DataTable ObtenerTodosCompra(int codRetencion, int codempresa)
        {
            var compra = ServiceLocator.RetencionpDetalle.ObtenerTodosCompra(codRetencion, codempresa)
                .GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("codconcepto", typeof(string));
            tabla.Columns.AddDedup("montoobjeto", typeof(decimal));
            tabla.Columns.AddDedup("montoretenido", typeof(decimal));
            tabla.Columns.AddDedup("registro", typeof(int));
            tabla.Columns.AddDedup("tipo", typeof(string));
            foreach (var item in compra)
            {
                tabla.Rows.Add(
                    item.codconcepto ?? "", item.montoobjeto, item.montoretenido,
                    item.registro, item.tipo ?? "");
            }

            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Blocking copy of ObtenerTodosPendientesAsync, with the same ten columns in the same
        /// order.
        /// </summary>
        public DataTable ObtenerTodosPendientes(int codRetencion, int codempresa)
        {
            var pendientes = ServiceLocator.RetencionpDetalle.ObtenerTodosPendientes(codRetencion, codempresa)
                .GetAwaiter().GetResult();
            var tabla = new DataTable();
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
            foreach (var item in pendientes)
            {
                tabla.Rows.Add(
                    item.codRetencion, item.registro, item.tipodoc ?? "", item.numero,
                    item.nrodoc ?? "", item.operacion ?? "", item.saldo, item.montototal,
                    item.fecemis ?? "", item.fecvenc ?? "");
            }

            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Same parsing as ExisteRegAsync: null or non-numeric text is sent as retention code 0.
        /// </summary>
        public bool ExisteReg(int registro, string codRetencion, int codempresa)
        {
            int.TryParse(codRetencion ?? "0", out var cod);
            return ServiceLocator.RetencionpDetalle.ExisteReg(registro, cod, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteDocumReg(string tipodoc, int numero, int codempresa)
        {
            return ServiceLocator.RetencionpDetalle.ExisteDocumReg(tipodoc ?? "", numero, codempresa).GetAwaiter().GetResult();
        }

        public double montodoc(int codRetencion, string tipodoc, int numero, int codempresa)
        {
            return ServiceLocator.RetencionpDetalle.Montodoc(codRetencion, tipodoc ?? "", numero, codempresa)
                .GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.RetencionpDetalle.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RetencionpDetalle.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codRetencion, int codempresa)
        {
            ServiceLocator.RetencionpDetalle.Eliminar(codRetencion, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task directly without awaiting it, so any exception surfaces when
        /// the caller awaits the task.
        /// </summary>
        public Task EliminarAsync(int codRetencion, int codempresa)
        {
            return ServiceLocator.RetencionpDetalle.Eliminar(codRetencion, codempresa);
        }

        /// <summary>
        /// Swaps the full set of lines for one retention. Before deleting, it loads the full DTO
        /// for each current line: it lists the registro numbers, then calls Top1 for each one,
        /// skipping any that come back null. If nuevosDetalles is null, the deletion still happens
        /// and the retention is left with no lines.
        /// </summary>
        public void ReemplazarDetalles(int codRetencion, int codempresa, List<RetencionpDetalle> nuevosDetalles)
        {
            var anteriores = new List<RetencionpDetalleDto>();
            foreach (DataRow fila in ObtenerTodos(codRetencion, codempresa).Rows)
            {
                var previo = ServiceLocator.RetencionpDetalle.Top1((int)fila["registro"], codRetencion, codempresa)
                    .GetAwaiter().GetResult();
                if (previo != null)
                {
                    anteriores.Add(previo);
                }
            }

            // Deletion happens only after the snapshot in anteriores is complete, because that
            // snapshot is the only way to restore the old lines.
            Eliminar(codRetencion, codempresa);
            if (nuevosDetalles == null)
            {
                return;
            }

            try
            {
                // Lines are renumbered from 1 in list order, and null entries do not use up a
                // number. For example, [a, null, b] stores a as registro 1 and b as registro 2.
                // Each new item is modified in place and gets this retention's keys.
                var reg = 1;
                foreach (var d in nuevosDetalles)
                {
                    if (d == null)
                    {
                        continue;
                    }

                    d.codRetencion = codRetencion;
                    d.codempresa = codempresa;
                    d.registro = reg++;
                    d.Agregar();
                }
            }
            catch
            {
                Eliminar(codRetencion, codempresa);
                foreach (var previo in anteriores)
                {
                    ServiceLocator.RetencionpDetalle.Agregar(previo).GetAwaiter().GetResult();
                }

                throw;
            }
        }

        /// <summary>
        /// Copies every field into a new DTO and turns null strings into "". Top1 and the
        /// constructors apply the same mapping in reverse.
        /// </summary>
        private RetencionpDetalleDto ToDto()
        {
            return new RetencionpDetalleDto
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
