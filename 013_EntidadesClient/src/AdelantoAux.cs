/*
 * Holds one AdelantoAux record in settable properties and forwards add, delete and single-item
 * lookups to ServiceLocator.AdelantoAux. Each operation comes as an awaitable and a blocking pair
 * that build the same request. Adding copies all six properties into an AdelantoAuxAgregarDto,
 * while deleting and looking up take their keys as arguments. Lookups return a two-column Nombre
 * and Valor DataTable, which is empty when the service returns null.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente async para operaciones AdelantoAux AM via API.
    /// </summary>
    public class AdelantoAux
    {
        #region "PROPIEDADES"
        public int codadelanto { get; set; }
        /// <summary>
        /// String properties start empty rather than null, so an add sends empty strings unless the
        /// caller sets them.
        /// </summary>
        public string codproveedor { get; set; } = "";
        public decimal valor { get; set; }
        public string guia { get; set; } = "";
        public int codempresa { get; set; }
        public int registro { get; set; }
        #endregion

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await Entidades.Client.ServiceLocator.AdelantoAux.Agregar(new AdelantoAuxAgregarDto
            {
                codadelanto  = this.codadelanto,
                codproveedor = this.codproveedor,
                valor        = this.valor,
                guia         = this.guia,
                codempresa   = this.codempresa,
                registro     = this.registro
            }).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(int codempresa, int codadelanto)
        {
            await Entidades.Client.ServiceLocator.AdelantoAux.Eliminar(codempresa, codadelanto).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerUnAdelantoAsync(int codempresa, int codadelanto)
        {
            var lista = await Entidades.Client.ServiceLocator.AdelantoAux.ObtenerUnAdelanto(codempresa, codadelanto).ConfigureAwait(false);
            // Unlike the Activo tables, these rows are not accepted, so they stay in the Added
            // state.
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Valor",  typeof(decimal));
            if (lista != null)
            {
                // Null names become empty strings, and each Valor goes into a decimal column.
                foreach (var f in lista)
                    dt.Rows.Add(f.Nombre ?? "", f.Valor);
            }
            return dt;
        }

        #region APIMETODOS
        /// <summary>
        /// Blocking counterpart of AgregarAsync. The DTO construction is duplicated, so both copies
        /// must be kept in step.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.AdelantoAux.Agregar(new AdelantoAuxAgregarDto
            {
                codadelanto  = this.codadelanto,
                codproveedor = this.codproveedor,
                valor        = this.valor,
                guia         = this.guia,
                codempresa   = this.codempresa,
                registro     = this.registro
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(int codempresa, int codadelanto)
        {
            // Blocks on the same delete call that EliminarAsync awaits.
            ServiceLocator.AdelantoAux.Eliminar(codempresa, codadelanto).GetAwaiter().GetResult();
        }

        public System.Data.DataTable ObtenerUnAdelanto(int codempresa, int codadelanto)
        {
            // Blocking counterpart of ObtenerUnAdelantoAsync, with the same two-column shape and
            // null handling.
            var lista = ServiceLocator.AdelantoAux.ObtenerUnAdelanto(codempresa, codadelanto).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Valor",  typeof(decimal));
            if (lista != null)
            {
                foreach (var f in lista)
                    dt.Rows.Add(f.Nombre ?? "", f.Valor);
            }
            return dt;
        }
        #endregion
    }
}
