/*
 * Gives forms a DataTable view of a company's ArticuloGuia rows through
 * ServiceLocator.ArticuloGuia and forwards insert, update and delete as ArticuloGuiaDto calls.
 * Each operation has an async form and a blocking form built on GetAwaiter().GetResult(). On
 * writes only aux is normalized from null to an empty string, and the other values are sent as
 * given.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Maneja los datos de la tabla ArticuloGuia del contador asociada a cada articulo.
    /// </summary>
    public class ArticuloGuia
    {
        /// <summary>
        /// Five columns whose order must match the positional Rows.Add below. Null strings in the
        /// DTOs become empty strings.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codEmpresa)
        {
            var lista = await ServiceLocator.ArticuloGuia.ObtenerTodos(codEmpresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("tipocuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("valido", typeof(int));
            dt.Columns.AddDedup("aux", typeof(string));
            foreach (var x in lista)
                dt.Rows.Add(x.codarticulo ?? "", x.tipocuenta ?? "", x.codempresa, x.valido, x.aux ?? "");
            // AcceptChanges marks every loaded row Unchanged, so the table starts with no pending
            // changes and later edits are the only ones GetChanges reports.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// codarticulo and tipocuenta are sent as given, and a null aux becomes an empty string.
        /// </summary>
        public async Task InsertarAsync(string codarticulo, string tipocuenta, int codEmpresa, int valido, string aux)
        {
            await ServiceLocator.ArticuloGuia.Insertar(new ArticuloGuiaDto
            {
                codarticulo = codarticulo,
                tipocuenta = tipocuenta,
                codempresa = codEmpresa,
                valido = valido,
                aux = aux ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same DTO mapping as InsertarAsync, sent to Actualizar.
        /// </summary>
        public async Task ActualizarAsync(string codarticulo, string tipocuenta, int codEmpresa, int valido, string aux)
        {
            await ServiceLocator.ArticuloGuia.Actualizar(new ArticuloGuiaDto
            {
                codarticulo = codarticulo,
                tipocuenta = tipocuenta,
                codempresa = codEmpresa,
                valido = valido,
                aux = aux ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by the three key values, article, account type and company.
        /// </summary>
        public async Task EliminarAsync(string codarticulo, string tipocuenta, int codEmpresa)
        {
            await ServiceLocator.ArticuloGuia.Eliminar(codarticulo, tipocuenta, codEmpresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking mirror of ObtenerTodosAsync with the same columns and AcceptChanges.
        /// </summary>
        public DataTable ObtenerTodos(int codEmpresa)
        {
            var lista = ServiceLocator.ArticuloGuia.ObtenerTodos(codEmpresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("tipocuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("valido", typeof(int));
            dt.Columns.AddDedup("aux", typeof(string));
            foreach (var x in lista)
                dt.Rows.Add(x.codarticulo ?? "", x.tipocuenta ?? "", x.codempresa, x.valido, x.aux ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Blocking mirror of InsertarAsync.
        /// </summary>
        public void Insertar(string codarticulo, string tipocuenta, int codEmpresa, int valido, string aux)
        {
            ServiceLocator.ArticuloGuia.Insertar(new ArticuloGuiaDto
            {
                codarticulo = codarticulo,
                tipocuenta = tipocuenta,
                codempresa = codEmpresa,
                valido = valido,
                aux = aux ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking mirror of ActualizarAsync.
        /// </summary>
        public void Actualizar(string codarticulo, string tipocuenta, int codEmpresa, int valido, string aux)
        {
            ServiceLocator.ArticuloGuia.Actualizar(new ArticuloGuiaDto
            {
                codarticulo = codarticulo,
                tipocuenta = tipocuenta,
                codempresa = codEmpresa,
                valido = valido,
                aux = aux ?? ""
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking mirror of EliminarAsync.
        /// </summary>
        public void Eliminar(string codarticulo, string tipocuenta, int codEmpresa)
        {
            ServiceLocator.ArticuloGuia.Eliminar(codarticulo, tipocuenta, codEmpresa).GetAwaiter().GetResult();
        }
    }
}
