/*
 * Awaitable versions of the Beneficiario operations. Each one calls the same
 * ServiceLocator.Beneficiario method as its blocking twin and builds a DataTable with the same
 * column names and order, so callers can switch forms without changing column access. Writes reuse
 * ToWriteDto from the other half of the class, so the instance's properties, including codempresa,
 * decide what is sent.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Overloads asíncronos de Beneficiario.
    /// </summary>
    public partial class Beneficiario
    {

        // ============ Equivalentes asíncronos ============

        /// <summary>Equivalente asíncrono de <c>ObtenerTodos(codempresa)</c>.</summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // Seven columns in the same order as the blocking ObtenerTodos.
            // descripcionbeneficiario is copied from the DTO rather than built locally, and null
            // fields become "".
            var lista = await ServiceLocator.Beneficiario.ObtenerTodos(codempresa).ConfigureAwait(false);
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbeneficiario", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("direccion", typeof(string));
            tabla.Columns.AddDedup("tlf", typeof(string));
            tabla.Columns.AddDedup("ruc", typeof(string));
            tabla.Columns.AddDedup("aux", typeof(string));
            tabla.Columns.AddDedup("descripcionbeneficiario", typeof(string));
            if (lista != null)
            {
                foreach (BeneficiarioDto row in lista)
                {
                    tabla.Rows.Add(row.codbeneficiario ?? "", row.nombre ?? "", row.direccion ?? "",
                        row.tlf ?? "", row.ruc ?? "", row.aux ?? "", row.descripcionbeneficiario ?? "");
                }
            }
            return tabla;
        }

        /// <summary>
        /// Equivalente asíncrono de <see cref="ExisteReg(System.String,System.Int32)"/>; en UI usar siempre este método.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codbeneficiario, int codempresa)
        {
            return await ServiceLocator.Beneficiario.ExisteReg(codbeneficiario, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Equivalente asíncrono de <see cref="Buscar(int,string)"/>; en UI usar siempre la
        /// variante asíncrona: el método síncrono bloquea el hilo de interfaz.
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            // The company and search term are wrapped in one input DTO; termino is passed
            // unchanged, so trimming or a null check is up to the caller or the service.
            var lista = await ServiceLocator.Beneficiario.Buscar(
                new BeneficiarioBuscarInputDto { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbeneficiario", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("direccion", typeof(string));
            tabla.Columns.AddDedup("tlf", typeof(string));
            tabla.Columns.AddDedup("ruc", typeof(string));
            tabla.Columns.AddDedup("aux", typeof(string));
            tabla.Columns.AddDedup("descripcionbeneficiario", typeof(string));
            foreach (BeneficiarioBuscarDto row in lista)
            {
                tabla.Rows.Add(row.codbeneficiario ?? "", row.nombre ?? "", row.direccion ?? "",
                    row.tlf ?? "", row.ruc ?? "", row.aux ?? "", row.descripcionbeneficiario ?? "");
            }
            // After AcceptChanges, every added row has RowState Unchanged, so GetChanges on this
            // table returns nothing until the caller edits it.
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>Equivalente asíncrono de <see cref="ObtenerTodosNombre"/>.</summary>
        public async Task<DataTable> ObtenerTodosNombreAsync(string nombre, int codempresa)
        {
            // Only three columns: code, name and ruc. A null list gives an empty table with those
            // columns.
            var lista = await ServiceLocator.Beneficiario.ObtenerTodosNombre(nombre, codempresa).ConfigureAwait(false);
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbeneficiario", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("ruc", typeof(string));
            if (lista != null)
            {
                foreach (BeneficiarioNombreDto row in lista)
                {
                    tabla.Rows.Add(row.codbeneficiario ?? "", row.nombre ?? "", row.ruc ?? "");
                }
            }
            return tabla;
        }

        /// <summary>
        /// Equivalente asíncrono de <c>ObtenerTercerosClienteProveedores</c>. Obsoleto: cargaba TODOS los
        /// clientes y proveedores.
        /// </summary>
        [System.Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero." +
            "Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public async Task<DataTable> ObtenerTercerosClienteProveedoresAsync(int codempresa)
        {
            // The Obsolete attribute with true as its second argument turns any call to this
            // method into a compile error, so this body is reached only by code that avoids a
            // direct call.
            var lista = await ServiceLocator.Beneficiario.ObtenerTercerosClienteProveedores(codempresa).ConfigureAwait(false);
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("Nombre", typeof(string));
            tabla.Columns.AddDedup("RUC", typeof(string));
            tabla.Columns.AddDedup("Tipo", typeof(string));
            if (lista != null)
            {
                foreach (BeneficiarioTerceroDto row in lista)
                {
                    tabla.Rows.Add(row.Nombre ?? "", row.RUC ?? "", row.Tipo ?? "");
                }
            }
            return tabla;
        }

        /// <summary>Equivalente asíncrono de <c>CantReg(codempresa)</c>.</summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Beneficiario.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // Sends the current property values, codempresa included, so set them all before
            // calling.
            await ServiceLocator.Beneficiario.Agregar(ToWriteDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.Beneficiario.Modificar(ToWriteDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codbeneficiario, int codempresa)
        {
            // Deletes by the arguments; the instance's own codbeneficiario and codempresa are not
            // used.
            await ServiceLocator.Beneficiario.Eliminar(codbeneficiario, codempresa).ConfigureAwait(false);
        }

    }
}
