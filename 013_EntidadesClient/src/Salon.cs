/*
 * Adapts the salon service reached through ServiceLocator.Salon for form code, offering each
 * operation twice: once awaitable, and once blocking through GetAwaiter().GetResult(). Reads that
 * feed grids and combos copy the DTO list into a DataTable of string columns and turn null fields
 * into empty strings. Writes build a SalonGuardarDto from the instance's five properties, so the
 * caller must set or load those first, either with CreateAsync or with the loading constructor,
 * both of which fill them from Top1.
 */
using System;
using System.Threading.Tasks;
using System.Data;

namespace Entidades.Client
{
    public class Salon
    {
        #region Async API

        /// <summary>Carga el datagrid de salón (API).</summary>
        public async Task<DataTable> ObtenerTodos_GridAsync(int codempresa)
        {
            // The result may be null; the check below then returns a table that has columns but no
            // rows.
            var rows = await ServiceLocator.Salon.ObtenerTodos_Grid(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Column order must match the positional values passed to Rows.Add below. Reordering
            // one without the other puts values in the wrong column.
            dt.Columns.AddDedup("id_Salon",    typeof(string));
            dt.Columns.AddDedup("Nombre",      typeof(string));
            dt.Columns.AddDedup("Estado",      typeof(string));
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("Sucursal",    typeof(string));
            if (rows != null)
                foreach (var r in rows)
                    dt.Rows.Add(r.id_Salon ?? "", r.Nombre ?? "", r.Estado ?? "", r.codsucursal ?? "", r.Sucursal ?? "");
            return dt;
        }

        /// <summary>Carga el combo de bancos (API).</summary>
        public async Task<DataTable> CboBancoAsync(int codempresa)
        {
            // Same table-building pattern as the grid, with only code and name columns.
            var rows = await ServiceLocator.Salon.CboBanco(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (rows != null)
                foreach (var r in rows)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            return dt;
        }

        /// <summary>Devuelve el último código de salón (API).</summary>
        public Task<string> ObtenerUltimoCodAsync(int codempresa) =>
            ServiceLocator.Salon.ObtenerUltimoCod(codempresa);

        /// <summary>Verifica si existe un salón con ese código (API).</summary>
        public Task<bool> ExisteRegAsync(string id_Salon) =>
            ServiceLocator.Salon.ExisteReg(id_Salon);

        /// <summary>Persiste el endpoint agregar usando las propiedades actuales en la UI.</summary>
        public async Task AgregarAsync()
        {
            // Sends whatever the properties currently hold, including the empty-string defaults if
            // nothing was loaded or set.
            await ServiceLocator.Salon.Agregar(new Contracts.Dtos.SalonGuardarDto
            {
                id_Salon   = id_Salon,
                nombre     = nombre,
                estado     = estado,
                codempresa = codempresa,
                codsucursal = codsucursal,
            }).ConfigureAwait(false);
        }

        /// <summary>Persiste el endpoint modificar usando las propiedades actuales en la UI.</summary>
        public async Task ModificarAsync()
        {
            // Builds the same DTO as AgregarAsync from the current properties; only the service
            // call differs.
            await ServiceLocator.Salon.Modificar(new Contracts.Dtos.SalonGuardarDto
            {
                id_Salon   = id_Salon,
                nombre     = nombre,
                estado     = estado,
                codempresa = codempresa,
                codsucursal = codsucursal,
            }).ConfigureAwait(false);
        }

        /// <summary>Persiste el endpoint eliminar (API).</summary>
        public async Task EliminarAsync(string id_Salon)
        {
            // The parameter hides the id_Salon property, so the instance's own value is ignored
            // here.
            await ServiceLocator.Salon.Eliminar(id_Salon).ConfigureAwait(false);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every property at its initializer: empty strings, and 0 for codempresa.
        /// </summary>
        public Salon() { }

        /// <summary>Carga los datos del salón desde la API.</summary>
        private async Task InitializeFromApiAsync1(string id_Salon, int codEmpresa)
        {
            // Top1 may return null; the two branches below cover both outcomes.
            var dto = await ServiceLocator.Salon.Top1(id_Salon, codEmpresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.id_Salon    = dto.id_Salon    ?? "";
                this.nombre      = dto.nombre      ?? "";
                this.estado      = dto.estado      ?? "";
                this.codempresa  = dto.codempresa;
                this.codsucursal = dto.codsucursal ?? "";
            }
            else
            {
                // codsucursal is not reset here. On the fresh instance from CreateAsync it still
                // holds its "" initializer.
                this.id_Salon    = "";
                this.nombre      = "";
                this.estado      = "";
                this.codempresa  = 0;
            }
        }
        /// <summary>Crea la instancia y carga los datos de la API.</summary>
        public static async Task<Salon> CreateAsync(string id_Salon, int codEmpresa)
        {
            // A constructor cannot await, so the instance is created empty and then filled before
            // it is returned.
            var instance = new Salon();
            await instance.InitializeFromApiAsync1(id_Salon, codEmpresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>Carga los datos del salón desde la API de forma sincrónica.</summary>
        public Salon(string id_Salon, int codEmpresa)
        {
            // Blocks the calling thread until Top1 completes. A failure surfaces as the original
            // exception, not as an AggregateException.
            var dto = ServiceLocator.Salon.Top1(id_Salon, codEmpresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.id_Salon    = dto.id_Salon    ?? "";
                this.nombre      = dto.nombre      ?? "";
                this.estado      = dto.estado      ?? "";
                this.codempresa  = dto.codempresa;
                this.codsucursal = dto.codsucursal ?? "";
                // Returning early skips the reset below, which runs only when Top1 found nothing.
                return;
            }
            this.id_Salon    = "";
            this.nombre      = "";
            this.estado      = "";
            this.codempresa  = 0;
        }

        #endregion

        #region Properties
        /// <summary>
        /// The initializers give non-null strings before any load, and the loaders keep that true
        /// by turning null DTO fields into "".
        /// </summary>
        public string id_Salon { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public int codempresa { get; set; }
        public string codsucursal { get; set; } = "";
        #endregion

        #region Métodos de API (sincrónicos — facilita migración de formularios)

        /// <summary>Devuelve el DataTable del datagrid de salón (API).</summary>
        public DataTable ObtenerTodos_Grid(int codempresa)
        {
            // Blocking twin of ObtenerTodos_GridAsync that builds the identical table, so a column
            // change must be made in both.
            var rows = ServiceLocator.Salon.ObtenerTodos_Grid(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("id_Salon",    typeof(string));
            dt.Columns.AddDedup("Nombre",      typeof(string));
            dt.Columns.AddDedup("Estado",      typeof(string));
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("Sucursal",    typeof(string));
            if (rows != null)
                foreach (var r in rows)
                    dt.Rows.Add(r.id_Salon ?? "", r.Nombre ?? "", r.Estado ?? "", r.codsucursal ?? "", r.Sucursal ?? "");
            return dt;
        }

        /// <summary>Devuelve los bancos para el combo (API).</summary>
        public DataTable CboBanco(int codempresa)
        {
            // Blocking twin of CboBancoAsync, with the same two columns and the same null
            // handling.
            var rows = ServiceLocator.Salon.CboBanco(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (rows != null)
                foreach (var r in rows)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            return dt;
        }

        /// <summary>Devuelve el último código de salón (API).</summary>
        public string ObtenerUltimoCod(int codempresa) =>
            ServiceLocator.Salon.ObtenerUltimoCod(codempresa).GetAwaiter().GetResult();

        /// <summary>Verifica si existe un salón con ese código (API).</summary>
        public bool ExisteReg(string id_Salon) =>
            ServiceLocator.Salon.ExisteReg(id_Salon).GetAwaiter().GetResult();

        /// <summary>Agrega un salón en la API usando las propiedades actuales.</summary>
        public void Agregar()
        {
            // Blocking counterpart of AgregarAsync; exceptions from the service call reach the
            // caller directly.
            ServiceLocator.Salon.Agregar(new Contracts.Dtos.SalonGuardarDto
            {
                id_Salon    = id_Salon,
                nombre      = nombre,
                estado      = estado,
                codempresa  = codempresa,
                codsucursal = codsucursal,
            }).GetAwaiter().GetResult();
        }

        /// <summary>Modifica un salón en la API usando las propiedades actuales.</summary>
        public void Modificar()
        {
            ServiceLocator.Salon.Modificar(new Contracts.Dtos.SalonGuardarDto
            {
                id_Salon    = id_Salon,
                nombre      = nombre,
                estado      = estado,
                codempresa  = codempresa,
                codsucursal = codsucursal,
            }).GetAwaiter().GetResult();
        }

        /// <summary>Elimina un salón en la API (API).</summary>
        public void Eliminar(string id_Salon) =>
            ServiceLocator.Salon.Eliminar(id_Salon).GetAwaiter().GetResult();

        #endregion
    }
}
