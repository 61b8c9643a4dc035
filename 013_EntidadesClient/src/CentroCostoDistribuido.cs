/*
 * Client-side record for a cost-centre distribution row that passes every operation on to the
 * service reached through ServiceLocator.CentroCostoDistribuido. Agregar and Modificar send the
 * instance fields through BuildDto, and the ActualizarNroOrigen methods use origen, nroorigen and
 * registro as the current key, so those fields must be set before the call. Query and delete
 * methods take their keys as parameters instead. Queries turn the returned list into a four-column
 * DataTable. Every synchronous method blocks on its async counterpart with
 * GetAwaiter().GetResult().
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class CentroCostoDistribuido
    {
        /// <summary>
        /// These start as "" rather than null, so BuildDto and the update requests never send a
        /// null origen or codcentro unless a caller assigns one.
        /// </summary>
        public string codcentro { get; set; } = "";
        public string origen { get; set; } = "";
        /// <summary>
        /// These are double but become decimal in BuildDto. A value outside the decimal range, such
        /// as 1e30, or NaN, makes that cast throw OverflowException.
        /// </summary>
        public double conteo { get; set; }
        public double valor { get; set; }
        public int nroorigen { get; set; }
        public int registro { get; set; }
        public int rowCO { get; set; }
        public int codempresa { get; set; }
        public int numerocomprobante { get; set; }

        // ---------------- Async API ----------------

        public async Task<DataTable> ObtenerTodosGridControlAsync(int codempresa)
        {
            // ConfigureAwait(false) lets the continuation run without the captured context. This
            // helps the blocking sync wrappers below avoid deadlocks on a single-threaded context
            // such as a UI thread.
            var lista = await ServiceLocator.CentroCostoDistribuido.ObtenerTodosGridControl(codempresa).ConfigureAwait(false);
            return GridListaToDt(lista);
        }

        public async Task<DataTable> ObtenerTodosGridControlAsync(string origen, int nroorigen, int codempresa)
        {
            var lista = await ServiceLocator.CentroCostoDistribuido.ObtenerTodosGridControlPorOrigen(origen, nroorigen, codempresa).ConfigureAwait(false);
            return GridListaToDt(lista);
        }

        /// <summary>
        /// Same as the origen query, but the key also includes registro, so only rows for that
        /// registro come back.
        /// </summary>
        public async Task<DataTable> ObtenerTodosGridControlLegacyAsync(string origen, int nroorigen, int registro, int codempresa)
        {
            var lista = await ServiceLocator.CentroCostoDistribuido.ObtenerTodosGridControlPorOrigenRegistro(origen, nroorigen, registro, codempresa).ConfigureAwait(false);
            return GridListaToDt(lista);
        }

        public async Task AgregarAsync()
        {
            // BuildDto reads the fields at call time, so the values sent are whatever is assigned
            // at the moment this runs.
            await ServiceLocator.CentroCostoDistribuido.Agregar(BuildDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.CentroCostoDistribuido.Modificar(BuildDto()).ConfigureAwait(false);
        }

        public async Task<double> ValorTotalAsync(string origen, int nroorigen, int codempresa)
        {
            return await ServiceLocator.CentroCostoDistribuido.ValorTotal(origen, nroorigen, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarNroOrigenAsync(int nuevoNroOrigen)
        {
            // The request pairs the new number with the instance's current origen and nroorigen,
            // so nroorigen must still hold the old value. The field is not updated afterwards, and
            // the instance keeps the old number.
            var req = new CentroCostoDistribuidoActualizarNroOrigenDto
            {
                nuevoNroOrigen = nuevoNroOrigen,
                origen = origen,
                nroorigenActual = nroorigen,
                codempresa = codempresa
            };
            await ServiceLocator.CentroCostoDistribuido.ActualizarNroOrigen(req).ConfigureAwait(false);
        }

        public async Task ActualizarNroOrigenProvisionAsync(int nuevoNroOrigen, int numerocomprobante)
        {
            // The numerocomprobante parameter hides the property of the same name, so the request
            // sends the argument, not the instance field. registro comes from the instance.
            var req = new CentroCostoDistribuidoActualizarNroOrigenProvisionDto
            {
                nuevoNroOrigen = nuevoNroOrigen,
                numerocomprobante = numerocomprobante,
                origen = origen,
                nroorigenActual = nroorigen,
                registro = registro,
                codempresa = codempresa
            };
            await ServiceLocator.CentroCostoDistribuido.ActualizarNroOrigenProvision(req).ConfigureAwait(false);
        }

        /// <summary>
        /// Static: it uses no instance state and sends the caller's input unchanged.
        /// </summary>
        public static async Task<CentroCostoDistribuidoGuardarAtomicoResultDto> GuardarAtomicoAsync(CentroCostoDistribuidoGuardarAtomicoDto input)
        {
            return await ServiceLocator.CentroCostoDistribuido.GuardarAtomico(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes by parameters only. NroOrigen differs from the nroorigen field only by case, and
        /// the field is not used here.
        /// </summary>
        public async Task EliminarAsync(string origen, int NroOrigen, int codempresa)
        {
            await ServiceLocator.CentroCostoDistribuido.Eliminar(origen, NroOrigen, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Adding registro sends the delete to EliminarPorRegistro, which narrows it to that
        /// registro.
        /// </summary>
        public async Task EliminarAsync(string origen, int NroOrigen, int registro, int codempresa)
        {
            await ServiceLocator.CentroCostoDistribuido.EliminarPorRegistro(origen, NroOrigen, registro, codempresa).ConfigureAwait(false);
        }

        // ---------------- Sync API ----------------

        public DataTable ObtenerTodosGridControl(int codempresa)
        {
            // Blocks the calling thread until the service call finishes. Exceptions from the async
            // call are rethrown directly, not wrapped in AggregateException.
            return ObtenerTodosGridControlAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodosGridControl(string origen, int nroorigen, int codempresa)
        {
            return ObtenerTodosGridControlAsync(origen, nroorigen, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodosGridControl(string origen, int nroorigen, int registro, int codempresa)
        {
            return ObtenerTodosGridControlLegacyAsync(origen, nroorigen, registro, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This four-key overload only forwards to the Legacy method, so both return the same
        /// table.
        /// </summary>
        public async Task<DataTable> ObtenerTodosGridControlAsync(string origen, int nroorigen, int registro, int codempresa)
        {
            return await ObtenerTodosGridControlLegacyAsync(origen, nroorigen, registro, codempresa).ConfigureAwait(false);
        }

        public void Agregar()
        {
            AgregarAsync().GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ModificarAsync().GetAwaiter().GetResult();
        }

        public double ValorTotal(string origen, int nroorigen, int codempresa)
        {
            return ValorTotalAsync(origen, nroorigen, codempresa).GetAwaiter().GetResult();
        }

        public void ActualizarNroOrigen(int nuevoNroOrigen)
        {
            ActualizarNroOrigenAsync(nuevoNroOrigen).GetAwaiter().GetResult();
        }

        public void ActualizarNroOrigenProvision(int nuevoNroOrigen, int numerocomprobante)
        {
            ActualizarNroOrigenProvisionAsync(nuevoNroOrigen, numerocomprobante).GetAwaiter().GetResult();
        }

        public static CentroCostoDistribuidoGuardarAtomicoResultDto GuardarAtomico(CentroCostoDistribuidoGuardarAtomicoDto input)
        {
            return GuardarAtomicoAsync(input).GetAwaiter().GetResult();
        }

        public void Eliminar(string origen, int NroOrigen, int codempresa)
        {
            EliminarAsync(origen, NroOrigen, codempresa).GetAwaiter().GetResult();
        }

        public void Eliminar(string origen, int NroOrigen, int registro, int codempresa)
        {
            EliminarAsync(origen, NroOrigen, registro, codempresa).GetAwaiter().GetResult();
        }

        // ---------------- internos ----------------

        private CentroCostoDistribuidoDto BuildDto()
        {
            // Example: conteo 3.0 and valor 12.5 become 3m and 12.5m. The other fields are copied
            // as they stand.
            return new CentroCostoDistribuidoDto
            {
                codcentro = codcentro,
                conteo = (decimal)conteo,
                valor = (decimal)valor,
                origen = origen,
                nroorigen = nroorigen,
                registro = registro,
                rowCO = rowCO,
                codempresa = codempresa,
                numerocomprobante = numerocomprobante
            };
        }

        /// <summary>
        /// The four columns are always created, so a null or empty list still gives an empty table
        /// with the expected schema that a grid can bind to.
        /// </summary>
        private static DataTable GridListaToDt(System.Collections.Generic.List<CentroCostoDistribuidoGridDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Conteo", typeof(double));
            dt.Columns.AddDedup("Valor", typeof(double));
            if (lista != null)
            {
                foreach (var g in lista)
                {
                    // Rows keep the list's order. A null Codigo or Nombre is stored as "".
                    dt.Rows.Add(g.Codigo ?? "", g.Nombre ?? "", g.Conteo, g.Valor);
                }
            }
            return dt;
        }
    }
}
