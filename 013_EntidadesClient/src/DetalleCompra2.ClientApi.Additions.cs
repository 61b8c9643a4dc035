/*
 * Adds awaitable counterparts to the blocking members of DetalleCompra2. Each method awaits the
 * same ServiceLocator.DetalleCompra2 call that its synchronous twin blocks on. The list queries
 * reuse ListaToDt, so both paths build tables with the same columns. CreateAsync takes the place
 * of the loading constructor: it builds an instance with the parameterless constructor and then
 * fills it through InitializeFromApiAsync1. ConfigureAwait(false) on every await keeps
 * continuations off the caller's synchronization context.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public partial class DetalleCompra2
    {
        /// <summary>
        /// Devuelve el detalle de la compra como tabla.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcompra, int codempresa)
        {
            // The service returns a list that ListaToDt flattens into a 26-column table;
            // includeAux false leaves out the four Aux columns.
            var list = await ServiceLocator.DetalleCompra2.ObtenerTodos(codcompra, codempresa).ConfigureAwait(false);
            return ListaToDt(list, includeAux: false);
        }

        /// <summary>
        /// Devuelve el detalle de la compra como tabla, con datos de Aux.
        /// </summary>
        public async Task<DataTable> ObtenerTodos_AuxAsync(int codcompra, int codempresa)
        {
            // Same query against the Aux variant; includeAux true appends gramo, talla,
            // certificacion and piscina as columns 26 to 29, for 30 in total.
            var list = await ServiceLocator.DetalleCompra2.ObtenerTodos_Aux(codcompra, codempresa).ConfigureAwait(false);
            return ListaToDt(list, includeAux: true);
        }

        /// <summary>
        /// Envía los datos complementarios del detalle en Aux.
        /// </summary>
        public async Task AgregarAuxAsync(int codcompra, int codempresa, int registro,
            string gramo, string talla, string certificacion, string piscina)
        {
            // Null text arguments become empty strings before the DTO is posted, so the four text
            // fields always reach the service set.
            await ServiceLocator.DetalleCompra2.AgregarAux(new DetalleCompra2AgregarAuxInputDto {
                codcompra    = codcompra,
                codempresa   = codempresa,
                registro     = registro,
                gramo        = gramo        ?? "",
                talla        = talla        ?? "",
                certificacion= certificacion?? "",
                piscina      = piscina      ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Envía el detalle junto con fecha de emisión, estado, usuario y cliente.
        /// </summary>
        public async Task AgregarMAsync(DateTime fecemis2, string estado, string usuario, string codcliente2)
        {
            // ToDto snapshots this instance's properties at the moment of the call, so the detail
            // fields must be set before awaiting this.
            await ServiceLocator.DetalleCompra2.AgregarM(new DetalleCompra2AgregarMInputDto {
                Detalle      = ToDto(),
                fecemis2     = fecemis2,
                estado       = estado    ?? "",
                usuario      = usuario   ?? "",
                codcliente2  = codcliente2 ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Eliminar(codcompra, codempresa) — borra el detalle indicado.
        /// </summary>
        public async Task EliminarAsync(int codcompra, int codempresa)
        {
            // Only the two keys are sent; no property of this instance is read.
            await ServiceLocator.DetalleCompra2.Eliminar(codcompra, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Carga los datos de un renglón específico del detalle.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codcompra, int codempresa)
        {
            var m = await ServiceLocator.DetalleCompra2.Top1(registro, codcompra, codempresa).ConfigureAwait(false);
            // A null result leaves every property at the value the parameterless constructor gave
            // it, and no error is raised.
            if (m != null)
            {
                codarticulo    = m.codarticulo  ?? "";
                codigoprov     = m.codigoprov   ?? "";
                cantidad       = m.cantidad;
                costo          = m.costo;
                total          = m.total;
                porcdescuento  = m.porcdescuento;
                // The three keys come from the arguments rather than from the returned model, so
                // the instance keeps the keys the caller asked for.
                this.registro  = registro;
                this.codempresa= codempresa;
                this.codcompra = codcompra;
                codmedida      = m.codmedida    ?? "";
                centro         = m.centro       ?? "";
                codalmacen     = m.codalmacen   ?? "";
                codimp         = m.codimp       ?? "";
                tipoorigen     = m.tipoorigen   ?? "";
                nroorigen      = m.nroorigen;
                renglonorigen  = m.renglonorigen;
                pendiente      = m.pendiente;
                valorsec       = m.valorsec;
                contenidosec   = m.contenidosec;
                codmedidasec   = m.codmedidasec ?? "";
                cantidadsec    = m.cantidadsec;
                costosec       = m.costosec;
                totalsec       = m.totalsec;
                costoiva       = m.costoiva;
                totaliva       = m.totaliva;
                caducidad      = m.caducidad;
                lote           = m.lote         ?? "";
                bonificacion   = m.bonificacion;
            }
        }

        public static async Task<DetalleCompra2> CreateAsync(int registro, int codcompra, int codempresa)
        {
            var instance = new DetalleCompra2();
            // Awaiting the load before returning means the caller receives the instance only after
            // its fields are filled, or left at defaults when nothing came back.
            await instance.InitializeFromApiAsync1(registro, codcompra, codempresa).ConfigureAwait(false);
            return instance;
        }
    }
}
