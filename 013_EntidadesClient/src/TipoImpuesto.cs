/*
 * Wraps tax-type records from ServiceLocator.TipoImpuesto in an object that forms can use
 * directly. The two properties hold one record, which the code constructor or CreateAsync loads
 * and Agregar or Modificar sends back. The list calls turn the returned DTO lists into
 * string-column DataTables: a null list becomes an empty table and null fields become empty
 * strings. Each method that has an Async twin blocks on the same service call the twin awaits, so
 * both return the same shape.
 */
#nullable disable
using System;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Metodos solo-API.
    public class TipoImpuesto
    {
        /// <summary>
        /// Both properties start as empty strings, so an instance built empty or loaded from an
        /// unmatched code reads as blank rather than null.
        /// </summary>
        public string codimp { get; set; } = "";
        public string descripcion { get; set; } = "";

        public TipoImpuesto() { }

        /// <summary>
        /// Blocks on Top1. When the service returns null, both properties keep their empty
        /// defaults, so an empty codimp after construction means no record came back or the record
        /// had no code.
        /// </summary>
        public TipoImpuesto(string codimp)
        {
            var dto = ServiceLocator.TipoImpuesto.Top1(codimp).GetAwaiter().GetResult();
            if (dto != null) { this.codimp = dto.codimp ?? ""; descripcion = dto.descripcion ?? ""; }
        }

        /// <summary>
        /// Builds three string columns. For example, a DTO with codimp "01" and a null descripcion
        /// gives a row starting ("01", ""). AcceptChanges is not called here, so the rows stay in
        /// the Added state, unlike in Buscar.
        /// </summary>
        public DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.TipoImpuesto.ObtenerTodos().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionimpuesto", typeof(string));
            if (lista != null) foreach (var d in lista)
                dt.Rows.Add(d.codimp ?? "", d.descripcion ?? "", d.descripcionimpuesto ?? "");
            return dt;
        }

        /// <summary>
        /// The columns are Codigo and Nombre, matching the combo DTO's fields rather than codimp
        /// and descripcion. A null list yields an empty two-column table.
        /// </summary>
        public DataTable CboImpuesto()
        {
            var lista = ServiceLocator.TipoImpuesto.CboImpuesto().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null) foreach (var d in lista)
                dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "");
            return dt;
        }

        /// <summary>
        /// GetResult rethrows any failure from the service directly rather than wrapped in an
        /// AggregateException.
        /// </summary>
        public bool ExisteReg(string codimp) => ServiceLocator.TipoImpuesto.ExisteReg(codimp).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks until the service returns a code. With TipoImpuestoApiClient as the service, a
        /// 404 or 400 comes back here as an empty string.
        /// </summary>
        public string CodigoImpuestoExento() =>
            ServiceLocator.TipoImpuesto.CodigoImpuestoExento().GetAwaiter().GetResult();

        public string CodigoImpuestoGeneral() =>
            ServiceLocator.TipoImpuesto.CodigoImpuestoGeneral().GetAwaiter().GetResult();

        /// <summary>
        /// codempresa and termino travel together in one input DTO, and termino is passed as-is.
        /// AcceptChanges marks every row Unchanged, so later edits to the table show up as Modified
        /// in GetChanges.
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            var lista = ServiceLocator.TipoImpuesto.Buscar(
                new TipoImpuestoBuscarInputDto { codempresa = codempresa, termino = termino })
                .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionimpuesto", typeof(string));
            if (lista != null) foreach (var item in lista)
                dt.Rows.Add(item.codimp ?? "", item.descripcion ?? "", item.descripcionimpuesto ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public int CantReg() => ServiceLocator.TipoImpuesto.CantReg().GetAwaiter().GetResult();

        /// <summary>
        /// Agregar and Modificar share Guardar and differ only in the EsNuevo flag sent to the
        /// service.
        /// </summary>
        public void Agregar() => Guardar(esNuevo: true);
        public void Modificar() => Guardar(esNuevo: false);

        /// <summary>
        /// Null properties are sent as empty strings. A null result or Success false becomes a
        /// plain Exception carrying the server's Error text, or a fixed message if that is null
        /// too. For example, {Success=false, Error=null} throws "No se pudo guardar el tipo de
        /// impuesto.".
        /// </summary>
        private void Guardar(bool esNuevo)
        {
            var r = ServiceLocator.TipoImpuesto
                .Guardar(new TipoImpuestoGuardarInputDto
                {
                    EsNuevo = esNuevo,
                    codimp = codimp ?? "",
                    descripcion = descripcion ?? ""
                })
                .GetAwaiter().GetResult();
            if (r == null || !r.Success)
                throw new Exception(r?.Error ?? "No se pudo guardar el tipo de impuesto.");
        }

        /// <summary>
        /// Returns nothing, and any failure from the service surfaces as an exception from
        /// GetResult.
        /// </summary>
        public void Eliminar(string codimp) =>
            ServiceLocator.TipoImpuesto.Eliminar(codimp).GetAwaiter().GetResult();

        /// <summary>
        /// Both codes go in a single request, and null codes are sent as empty strings.
        /// </summary>
        public void ActualizarCodigoImpuestoPredeterminado(string codimpgeneral, string codimpexento) =>
            ServiceLocator.TipoImpuesto
                .ActualizarCodigoImpuestoPredeterminado(new TipoImpuestoCodigoPredeterminadoInputDto
                {
                    codimpgeneral = codimpgeneral ?? "",
                    codimpexento = codimpexento ?? ""
                })
                .GetAwaiter().GetResult();

        /// <summary>
        /// Uses the same mapping as ObtenerTodos but awaits the call. ConfigureAwait(false) lets
        /// the continuation run on any thread, so the DataTable may be built off the caller's
        /// context.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync()
        {
            var lista = await ServiceLocator.TipoImpuesto.ObtenerTodos().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionimpuesto", typeof(string));
            if (lista != null) foreach (var d in lista)
                dt.Rows.Add(d.codimp ?? "", d.descripcion ?? "", d.descripcionimpuesto ?? "");
            return dt;
        }

        public async System.Threading.Tasks.Task<DataTable> CboImpuestoAsync()
        {
            var lista = await ServiceLocator.TipoImpuesto.CboImpuesto().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null) foreach (var d in lista)
                dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "");
            return dt;
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codimp) =>
            await ServiceLocator.TipoImpuesto.ExisteReg(codimp).ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> CodigoImpuestoExentoAsync() =>
            await ServiceLocator.TipoImpuesto.CodigoImpuestoExento().ConfigureAwait(false);

        public async System.Threading.Tasks.Task<string> CodigoImpuestoGeneralAsync() =>
            await ServiceLocator.TipoImpuesto.CodigoImpuestoGeneral().ConfigureAwait(false);

        /// <summary>
        /// Async form of Buscar, including the AcceptChanges step that leaves every row Unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var lista = await ServiceLocator.TipoImpuesto
                .Buscar(new TipoImpuestoBuscarInputDto { codempresa = codempresa, termino = termino })
                .ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionimpuesto", typeof(string));
            if (lista != null) foreach (var item in lista)
                dt.Rows.Add(item.codimp ?? "", item.descripcion ?? "", item.descripcionimpuesto ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public async System.Threading.Tasks.Task<int> CantRegAsync() =>
            await ServiceLocator.TipoImpuesto.CantReg().ConfigureAwait(false);

        public async System.Threading.Tasks.Task EliminarAsync(string codimp) =>
            await ServiceLocator.TipoImpuesto.Eliminar(codimp).ConfigureAwait(false);

        public async System.Threading.Tasks.Task ActualizarCodigoImpuestoPredeterminadoAsync(string codimpgeneral, string codimpexento) =>
            await ServiceLocator.TipoImpuesto
                .ActualizarCodigoImpuestoPredeterminado(new TipoImpuestoCodigoPredeterminadoInputDto
                {
                    codimpgeneral = codimpgeneral ?? "",
                    codimpexento = codimpexento ?? ""
                })
                .ConfigureAwait(false);

        /// <summary>
        /// Shared body for CreateAsync. Because it is private, the only async way to load a record
        /// is through that factory.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(string codimp)
        {
            var dto = await ServiceLocator.TipoImpuesto.Top1(codimp).ConfigureAwait(false);
            if (dto != null) { this.codimp = dto.codimp ?? ""; descripcion = dto.descripcion ?? ""; }
        }
        /// <summary>
        /// Async replacement for the code constructor, which cannot await. A missing code returns
        /// an instance with empty properties, never null.
        /// </summary>
        public static async System.Threading.Tasks.Task<TipoImpuesto> CreateAsync(string codimp)
        {
            var instance = new TipoImpuesto();
            await instance.InitializeFromApiAsync1(codimp).ConfigureAwait(false);
            return instance;
        }
    }
}
