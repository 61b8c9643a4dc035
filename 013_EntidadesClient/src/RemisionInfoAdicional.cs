/*
 * Record-style wrapper for one additional-info entry of a remision. The four properties hold the
 * entry, ToDto copies them into the DTO that Agregar and Modificar send, and every operation
 * forwards to ServiceLocator.RemisionInfoAdicional. Each operation exists twice: an async form,
 * and a sync form that blocks on the same service call with GetAwaiter().GetResult(), which
 * rethrows the original exception rather than an AggregateException. An existing entry is loaded
 * through CreateAsync or the three-argument constructor. When the service finds nothing, the
 * instance keeps its defaults of 0 and empty strings rather than the requested keys.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Info adicional de una remisión. ObtenerTodos devuelve un DataTable con las columnas nombre y campoAdicional.
    /// </summary>
    public class RemisionInfoAdicional
    {
        public async Task<DataTable> ObtenerTodosAsync(int codremision, int codempresa)
        {
            var list = await ServiceLocator.RemisionInfoAdicional.ObtenerTodos(codremision, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Both columns are strings, and nulls from the list are written as empty strings, so
            // these columns never hold DBNull.
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("campoAdicional", typeof(string));
            foreach (var r in list) dt.Rows.Add(r.nombre ?? "", r.campoAdicional ?? "");
            // AcceptChanges marks the loaded rows Unchanged, so a later GetChanges or adapter
            // update does not treat them as new.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<bool> ExisteRegAsync(int codremision, int codempresa, string nombre)
        {
            return await ServiceLocator.RemisionInfoAdicional.ExisteReg(codremision, codempresa, nombre).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.RemisionInfoAdicional.Agregar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// The three original keys identify the row to change while Nuevo carries the current
        /// property values, so the entry's own keys can change in one call. A null original name is
        /// sent as empty.
        /// </summary>
        public async Task ModificarAsync(int codremisionOriginal, int codempresaOriginal, string nombreOriginal)
        {
            await ServiceLocator.RemisionInfoAdicional.Modificar(new RemisionInfoAdicionalModificarInputDto
            {
                Nuevo = ToDto(),
                codremisionOriginal = codremisionOriginal,
                codempresaOriginal = codempresaOriginal,
                nombreOriginal = nombreOriginal ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no nombre, so the request names only the remision and the company.
        /// </summary>
        public async Task EliminarAsync(int codremision, int codempresa)
        {
            await ServiceLocator.RemisionInfoAdicional.Eliminar(codremision, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies the found entry into this instance; with no match it returns early and the
        /// instance stays as constructed.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codremision, int codempresa, string nombre)
        {
            var t = await ServiceLocator.RemisionInfoAdicional.Top1(codremision, codempresa, nombre).ConfigureAwait(false);
            if (t == null) return;
            this.codremision = t.codremision;
            this.codempresa = t.codempresa;
            this.nombre = t.nombre ?? "";
            this.campoAdicional = t.campoAdicional ?? "";
        }

        /// <summary>
        /// A factory is used because a constructor cannot await. For example, CreateAsync(5, 1,
        /// "x") with no matching entry returns an object with codremision 0 and an empty nombre,
        /// not 5 and "x".
        /// </summary>
        public static async Task<RemisionInfoAdicional> CreateAsync(int codremision, int codempresa, string nombre)
        {
            var instance = new RemisionInfoAdicional();
            await instance.InitializeFromApiAsync1(codremision, codempresa, nombre).ConfigureAwait(false);
            return instance;
        }

        public int codremision { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string campoAdicional { get; set; }

        /// <summary>
        /// These defaults make every string property non-null from the start.
        /// </summary>
        public RemisionInfoAdicional()
        {
            codremision = 0;
            codempresa = 0;
            nombre = "";
            campoAdicional = "";
        }

        /// <summary>
        /// Calls this() first so the defaults are in place when the lookup finds nothing; the
        /// lookup blocks the calling thread.
        /// </summary>
        public RemisionInfoAdicional(int codremision, int codempresa, string nombre)
            : this()
        {
            var t = ServiceLocator.RemisionInfoAdicional.Top1(codremision, codempresa, nombre).GetAwaiter().GetResult();
            if (t == null) return;
            this.codremision = t.codremision;
            this.codempresa = t.codempresa;
            this.nombre = t.nombre ?? "";
            this.campoAdicional = t.campoAdicional ?? "";
        }

        public DataTable ObtenerTodos(int codremision, int codempresa)
        {
            var list = ServiceLocator.RemisionInfoAdicional.ObtenerTodos(codremision, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("campoAdicional", typeof(string));
            foreach (var r in list) dt.Rows.Add(r.nombre ?? "", r.campoAdicional ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteReg(int codremision, int codempresa, string nombre)
        {
            return ServiceLocator.RemisionInfoAdicional.ExisteReg(codremision, codempresa, nombre).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.RemisionInfoAdicional.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar(int codremisionOriginal, int codempresaOriginal, string nombreOriginal)
        {
            ServiceLocator.RemisionInfoAdicional.Modificar(new RemisionInfoAdicionalModificarInputDto
            {
                Nuevo = ToDto(),
                codremisionOriginal = codremisionOriginal,
                codempresaOriginal = codempresaOriginal,
                nombreOriginal = nombreOriginal ?? ""
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(int codremision, int codempresa)
        {
            ServiceLocator.RemisionInfoAdicional.Eliminar(codremision, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Null strings are sent as empty, which matches the defaults.
        /// </summary>
        private Contracts.Dtos.RemisionInfoAdicionalDto ToDto()
        {
            return new Contracts.Dtos.RemisionInfoAdicionalDto
            {
                codremision = this.codremision,
                codempresa = this.codempresa,
                nombre = this.nombre ?? "",
                campoAdicional = this.campoAdicional ?? ""
            };
        }
    }
}
