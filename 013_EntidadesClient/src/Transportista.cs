/*
 * Client-side wrapper for a carrier record that forwards each operation to
 * ServiceLocator.Transportista, both as an awaited async form and as a blocking sync form. Record
 * calls build a TransportistaDto from the three string properties and codempresa, replacing null
 * strings with empty ones. Lookups fill those properties from Top1. List calls turn the returned
 * item lists into DataTables with fixed string columns built by hand, so no JSON conversion is
 * involved. Loading by code either fills the instance or resets it to empty strings and codempresa
 * 0.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Transportista
    {
        #region Métodos puente asíncronos (estilo del proyecto)

        /// <summary>
        /// The service methods carry no Async suffix but return tasks, as the awaits and the
        /// ConfigureAwait calls show.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.Transportista.CantReg(codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codtransportista, int codempresa) => await ServiceLocator.Transportista.ExisteReg(codtransportista, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerUltnumAsync(int codempresa) => await ServiceLocator.Transportista.ObtenerUltnum(codempresa).ConfigureAwait(false);

        public async Task<string?> ObtenerCodPorIdentificacionAsync(string identificacion, string? codtransportistaExcluir, int codempresa) => await ServiceLocator.Transportista.ObtenerCodPorIdentificacion(identificacion, codtransportistaExcluir, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.Transportista.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Column order must match the positional values given to Rows.Add below; null fields
            // become empty strings, so the table holds no DBNull.
            dt.Columns.AddDedup("codtransportista", typeof(string)); dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string)); dt.Columns.AddDedup("descripciontransportista", typeof(string));
            foreach (var x in lista) dt.Rows.Add(x.codtransportista ?? "", x.nombre ?? "", x.identificacion ?? "", x.descripciontransportista ?? "");
            // Leaves the rows Unchanged, so the table starts with no pending additions.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds a two-column Codigo and Nombre table with the same null handling as
        /// ObtenerTodosAsync.
        /// </summary>
        public async Task<DataTable> CboAsync(int codempresa)
        {
            var lista = await ServiceLocator.Transportista.Cbo(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string)); dt.Columns.AddDedup("Nombre", typeof(string));
            foreach (var x in lista) dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Only the code, name, identification and company are sent; descripciontransportista
        /// appears in the list tables but is never written from this class.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.Transportista.Agregar(new TransportistaDto { codtransportista = codtransportista ?? "", nombre = nombre ?? "", identificacion = identificacion ?? "", codempresa = codempresa }).ConfigureAwait(false);

        public async Task ModificarAsync() => await ServiceLocator.Transportista.Modificar(new TransportistaDto { codtransportista = codtransportista ?? "", nombre = nombre ?? "", identificacion = identificacion ?? "", codempresa = codempresa }).ConfigureAwait(false);

        public async Task EliminarAsync(string codtransportista, int codempresa) => await ServiceLocator.Transportista.Eliminar(codtransportista, codempresa).ConfigureAwait(false);

        public async Task<DataTable> BuscarAsync(int codempresa, string? codigo, string? nombre, bool descripcionContiene)
        {
            // The filter values, including a null codigo or nombre, are passed through untouched;
            // the result uses the same four columns as ObtenerTodosAsync.
            var lista = await ServiceLocator.Transportista.Buscar(new TransportistaBuscarInputDto { codempresa = codempresa, codigo = codigo, nombre = nombre, descripcionContiene = descripcionContiene }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codtransportista", typeof(string)); dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string)); dt.Columns.AddDedup("descripciontransportista", typeof(string));
            foreach (var x in lista) dt.Rows.Add(x.codtransportista ?? "", x.nombre ?? "", x.identificacion ?? "", x.descripciontransportista ?? "");
            dt.AcceptChanges();
            return dt;
        }
        #endregion

        /// <summary>
        /// When a record is found, the stored code and company are the lookup arguments, and only
        /// nombre and identificacion come from the DTO. When none is found, every property is
        /// reset, with codempresa set to 0.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtransportista, int codempresa)
        {
            var dto = await ServiceLocator.Transportista.Top1(codtransportista, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codtransportista = codtransportista;
                nombre = dto.nombre ?? "";
                identificacion = dto.identificacion ?? "";
                this.codempresa = codempresa;
            }
            else
            {
                this.codtransportista = "";
                nombre = "";
                identificacion = "";
                this.codempresa = 0;
            }
        }

        /// <summary>Factory async: crea la instancia y la carga desde la API.</summary>
        public static async Task<Transportista> CreateAsync(string codtransportista, int codempresa)
        {
            // The parameterless constructor sets nothing, so all loaded values come from
            // InitializeFromApiAsync1.
            var instance = new Transportista();
            await instance.InitializeFromApiAsync1(codtransportista, codempresa).ConfigureAwait(false);
            return instance;
        }
        public string? codtransportista { get; set; }
        public string? nombre { get; set; }
        public string? identificacion { get; set; }
        public int codempresa { get; set; }
        #region Constructor
        /// <summary>
        /// Leaves the strings null; Agregar and Modificar replace null with an empty string before
        /// sending.
        /// </summary>
        public Transportista()
        {
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Mirrors InitializeFromApiAsync1 but blocks on Top1. The early return skips the reset
        /// that follows, which runs only when no record is found.
        /// </summary>
        public Transportista(string? codtransportista, int codempresa)
        {
            var dto = ServiceLocator.Transportista.Top1(codtransportista, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codtransportista = codtransportista;
                nombre = dto.nombre ?? "";
                identificacion = dto.identificacion ?? "";
                this.codempresa = codempresa;
                return;
            }
            this.codtransportista = "";
            nombre = "";
            identificacion = "";
            this.codempresa = 0;
        }
        public int CantReg(int codempresa) => ServiceLocator.Transportista.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Accepts a null code and hands it to the service unchanged.
        /// </summary>
        public bool ExisteReg(string? codtransportista, int codempresa) => ServiceLocator.Transportista.ExisteReg(codtransportista, codempresa).GetAwaiter().GetResult();

        public string ObtenerUltnum(int codempresa) => ServiceLocator.Transportista.ObtenerUltnum(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service's answer, a code or null, with codtransportistaExcluir forwarded
        /// unchanged.
        /// </summary>
        public string? ObtenerCodPorIdentificacion(string identificacion, string? codtransportistaExcluir, int codempresa) => ServiceLocator.Transportista.ObtenerCodPorIdentificacion(identificacion, codtransportistaExcluir, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Synchronous twin of ObtenerTodosAsync, with the same four string columns and the same
        /// empty-string handling.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.Transportista.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codtransportista", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string));
            dt.Columns.AddDedup("descripciontransportista", typeof(string));
            foreach (var x in lista)
                dt.Rows.Add(x.codtransportista ?? "", x.nombre ?? "", x.identificacion ?? "", x.descripciontransportista ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public DataTable Cbo(int codempresa)
        {
            var lista = ServiceLocator.Transportista.Cbo(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            foreach (var x in lista)
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds the same DTO as AgregarAsync and blocks until the service completes.
        /// </summary>
        public void Agregar() => ServiceLocator.Transportista.Agregar(new TransportistaDto
            { codtransportista = codtransportista ?? "", nombre = nombre ?? "", identificacion = identificacion ?? "", codempresa = codempresa })
            .GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.Transportista.Modificar(new TransportistaDto
            { codtransportista = codtransportista ?? "", nombre = nombre ?? "", identificacion = identificacion ?? "", codempresa = codempresa })
            .GetAwaiter().GetResult();

        public void Eliminar(string codtransportista, int codempresa) => ServiceLocator.Transportista.Eliminar(codtransportista, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Synchronous twin of BuscarAsync; keep both column lists identical so grids bound to
        /// either one work alike.
        /// </summary>
        public DataTable Buscar(int codempresa, string? codigo, string? nombre, bool descripcionContiene)
        {
            var lista = ServiceLocator.Transportista.Buscar(new TransportistaBuscarInputDto
                { codempresa = codempresa, codigo = codigo, nombre = nombre, descripcionContiene = descripcionContiene }).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codtransportista", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("identificacion", typeof(string));
            dt.Columns.AddDedup("descripciontransportista", typeof(string));
            foreach (var x in lista)
                dt.Rows.Add(x.codtransportista ?? "", x.nombre ?? "", x.identificacion ?? "", x.descripciontransportista ?? "");
            dt.AcceptChanges();
            return dt;
        }
        #endregion
    }
}
