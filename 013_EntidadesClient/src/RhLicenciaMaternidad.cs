/*
 * Holds one maternity-leave record and bridges a form to the service from
 * ServiceLocator.RhLicenciaMaternidad, turning list results into a DataTable and single records
 * into this object's properties. Each operation exists twice: an async method awaited with
 * ConfigureAwait(false), and a blocking copy that waits with GetAwaiter().GetResult(). The two
 * copies repeat the same mapping code, so a column or field change must be made in both. Agregar
 * and Modificar send whatever the properties hold at call time through ToDto, so the object must
 * be filled by Cargar or by assignment first.
 */
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Wrapper DataTable-friendly sobre <see cref="ServiceLocator.RhLicenciaMaternidad"/> para el ABM
    /// de licencias de maternidad.
    /// </summary>
    public class RhLicenciaMaternidad
    {
        #region keys
        /// <summary>
        /// codigo and codempresa together pick a record: Top1, Modificar and Eliminar all take this
        /// pair.
        /// </summary>
        public int codigo { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaProbableParto { get; set; }
        /// <summary>
        /// Nullable, unlike fechaProbableParto; null is passed unchanged through ToDto and appears
        /// as DBNull in the list tables.
        /// </summary>
        public DateTime? fechaParto { get; set; }
        public bool activo { get; set; }
        #endregion

        #region 1: Atributos extendidos
        public string observacion { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Strings start empty rather than null, the expected date starts at today and new records
        /// start active, so a blank form can go straight to Agregar.
        /// </summary>
        public RhLicenciaMaternidad()
        {
            codempleado = "";
            fechaProbableParto = DateTime.Today;
            activo = true;
            observacion = "";
        }
        #endregion

        #region metodos públicos

        /// <summary>
        /// Awaits the list and copies each item into a nine-column table. Empleado, VentanaInicio
        /// and VentanaFin come only from the list DTO and have no property on this class.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.RhLicenciaMaternidad.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(int));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("Empleado", typeof(string));
            dt.Columns.AddDedup("fechaProbableParto", typeof(DateTime));
            dt.Columns.AddDedup("fechaParto", typeof(DateTime)); // admite DBNull
            dt.Columns.AddDedup("VentanaInicio", typeof(DateTime));
            dt.Columns.AddDedup("VentanaFin", typeof(DateTime));
            dt.Columns.AddDedup("activo", typeof(bool));
            dt.Columns.AddDedup("observacion", typeof(string));
            // A null list still returns the table with its columns and no rows, so a bound grid
            // keeps its layout.
            if (lista != null)
            {
                foreach (var r in lista)
                {
                    // Rows.Add is positional, so the values must stay in the same order as the
                    // columns declared above. A missing fechaParto is stored as DBNull.Value.
                    dt.Rows.Add(
                        r.codigo,
                        r.codempleado ?? "",
                        r.Empleado ?? "",
                        r.fechaProbableParto,
                        r.fechaParto.HasValue ? (object)r.fechaParto.Value : DBNull.Value,
                        r.VentanaInicio,
                        r.VentanaFin,
                        r.activo,
                        r.observacion ?? ""
                    );
                }
            }
            // Marks every row Unchanged, so the table's change tracking starts from the loaded
            // data rather than showing all rows as added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns false and leaves every property untouched when the service returns null.
        /// Otherwise it overwrites all seven fields and turns null strings into "".
        /// </summary>
        public async Task<bool> CargarAsync(int codigo, int codempresa)
        {
            var dto = await ServiceLocator.RhLicenciaMaternidad.Top1(codigo, codempresa).ConfigureAwait(false);
            if (dto == null) return false;

            this.codigo = dto.codigo;
            this.codempresa = dto.codempresa;
            codempleado = dto.codempleado ?? "";
            fechaProbableParto = dto.fechaProbableParto;
            fechaParto = dto.fechaParto;
            activo = dto.activo;
            observacion = dto.observacion ?? "";
            return true;
        }

        /// <summary>
        /// Returns the service's int result without storing it in codigo, so the object keeps its
        /// old key after adding.
        /// </summary>
        public async Task<int> AgregarAsync()
        {
            return await ServiceLocator.RhLicenciaMaternidad.Agregar(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// The key comes from the arguments, while ToDto also carries this.codigo and
        /// this.codempresa, so both sets of values reach the service.
        /// </summary>
        public async Task ModificarAsync(int codigo, int codempresa)
        {
            await ServiceLocator.RhLicenciaMaternidad.Modificar(codigo, codempresa, ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codigo, int codempresa)
        {
            await ServiceLocator.RhLicenciaMaternidad.Eliminar(codigo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses only its arguments and reads no instance state.
        /// </summary>
        public async Task<bool> EstaProtegidaAsync(int codempresa, string codempleado, DateTime fecha)
        {
            return await ServiceLocator.RhLicenciaMaternidad.EstaProtegida(codempresa, codempleado, fecha).ConfigureAwait(false);
        }

        #endregion

        #region helpers (sync wrappers para el form)

        /// <summary>
        /// Blocking copy of ObtenerTodosAsync with the same schema and row mapping.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.RhLicenciaMaternidad
                .ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(int));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("Empleado", typeof(string));
            dt.Columns.AddDedup("fechaProbableParto", typeof(DateTime));
            dt.Columns.AddDedup("fechaParto", typeof(DateTime)); // admite DBNull
            dt.Columns.AddDedup("VentanaInicio", typeof(DateTime));
            dt.Columns.AddDedup("VentanaFin", typeof(DateTime));
            dt.Columns.AddDedup("activo", typeof(bool));
            dt.Columns.AddDedup("observacion", typeof(string));
            if (lista != null)
            {
                foreach (var r in lista)
                {
                    dt.Rows.Add(
                        r.codigo,
                        r.codempleado ?? "",
                        r.Empleado ?? "",
                        r.fechaProbableParto,
                        r.fechaParto.HasValue ? (object)r.fechaParto.Value : DBNull.Value,
                        r.VentanaInicio,
                        r.VentanaFin,
                        r.activo,
                        r.observacion ?? ""
                    );
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking copy of CargarAsync: it returns false on a null result and otherwise overwrites
        /// all fields.
        /// </summary>
        public bool Cargar(int codigo, int codempresa)
        {
            var dto = ServiceLocator.RhLicenciaMaternidad.Top1(codigo, codempresa).GetAwaiter().GetResult();
            if (dto == null) return false;

            this.codigo = dto.codigo;
            this.codempresa = dto.codempresa;
            codempleado = dto.codempleado ?? "";
            fechaProbableParto = dto.fechaProbableParto;
            fechaParto = dto.fechaParto;
            activo = dto.activo;
            observacion = dto.observacion ?? "";
            return true;
        }

        /// <summary>
        /// Blocking copy of AgregarAsync. The returned int is not assigned to codigo.
        /// </summary>
        public int Agregar()
        {
            return ServiceLocator.RhLicenciaMaternidad
                .Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar(int codigo, int codempresa)
        {
            ServiceLocator.RhLicenciaMaternidad
                .Modificar(codigo, codempresa, ToDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codigo, int codempresa)
        {
            ServiceLocator.RhLicenciaMaternidad
                .Eliminar(codigo, codempresa).GetAwaiter().GetResult();
        }

        public bool EstaProtegida(int codempresa, string codempleado, DateTime fecha)
        {
            return ServiceLocator.RhLicenciaMaternidad
                .EstaProtegida(codempresa, codempleado, fecha).GetAwaiter().GetResult();
        }

        #endregion

        /// <summary>
        /// Copies the seven properties into a new DTO and turns null strings into "", so the
        /// service never receives null for codempleado or observacion.
        /// </summary>
        private Entidades.Contracts.Dtos.RhLicenciaMaternidadDto ToDto()
        {
            return new Entidades.Contracts.Dtos.RhLicenciaMaternidadDto
            {
                codigo = this.codigo,
                codempresa = this.codempresa,
                codempleado = this.codempleado ?? "",
                fechaProbableParto = this.fechaProbableParto,
                fechaParto = this.fechaParto,
                activo = this.activo,
                observacion = this.observacion ?? ""
            };
        }
    }
}
