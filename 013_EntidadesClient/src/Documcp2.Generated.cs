/*
 * Async wrappers for the document entity. Each method forwards its arguments to
 * ServiceLocator.Documcp2 and awaits with ConfigureAwait(false), so the continuation does not need
 * to resume on the caller's context. Tabular results go through ToDt from the other part of the
 * class. Add and modify calls send a ToDto snapshot of the instance's properties. The two
 * CreateAsync factories build an instance with the parameterless constructor and then load it
 * through a private initializer, without blocking a thread as the keyed constructors do.
 */
using System;
using System.Threading.Tasks;
using System.Data;

namespace Entidades.Client
{
    public partial class Documcp2
    {
        #region Async methods (generated)
        /// <summary>
        /// Returns the service's integer unchanged, with no local adjustment.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Documcp2.CantReg(codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// ToDt turns the service's tabular DTO into a DataTable, and a null DTO yields an empty
        /// table with no columns. Callers therefore get a table object rather than null when
        /// nothing comes back.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerTodos(codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerTodosTipoDocAsync(string tipo, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerTodosTipoDoc(tipo, codempresa).ConfigureAwait(false));
        }
        /// <summary>
        /// This and the next three pending-document queries take the same three arguments and
        /// differ only in which service call they reach. The row filtering happens on the service
        /// side, not here.
        /// </summary>
        public async Task<DataTable> ObtenerDocumentosPendientesAsync(int codpago, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientes(codpago, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesPlacaTransporteAsync(int codpago, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesPlacaTransporte(codpago, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesCajaChicaAsync(int codpago, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesCajaChica(codpago, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesSinFacturaAsync(int codpago, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesSinFactura(codpago, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesISLRAsync(string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesISLR(codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesISLR2Async(int codretencion, int codcompra, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesISLR2(codretencion, codcompra, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesISLR3Async(int codretencion, int codcompra, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesISLR3(codretencion, codcompra, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesRIMUNAsync(int codrimun, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesRIMUN(codrimun, codproveedor, codempresa).ConfigureAwait(false));
        }
        public async Task<DataTable> ObtenerDocumentosPendientesRIVAAsync(int codriva, string codproveedor, int codempresa)
        {
            return ToDt(await ServiceLocator.Documcp2.ObtenerDocumentosPendientesRIVA(codriva, codproveedor, codempresa).ConfigureAwait(false));
        }
        /// <summary>
        /// The boolean comes straight from the service, and nothing on this instance is read or
        /// changed.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string tipodoc, int numero, int codempresa)
        {
            return await ServiceLocator.Documcp2.ExisteReg(tipodoc, numero, codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// ToDto runs before the await, so the values sent are those the properties hold when the
        /// call starts. Nothing returned by the service is written back into the properties.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Documcp2.Agregar(ToDto()).ConfigureAwait(false);
        }
        public async Task<int> ObtenerNumeroAsync(string tipodoc, int codempresa)
        {
            return await ServiceLocator.Documcp2.ObtenerNumero(tipodoc, codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Sends the same kind of property snapshot as AgregarAsync, so any field left at its
        /// constructor default is sent as that default.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Documcp2.Modificar(ToDto()).ConfigureAwait(false);
        }
        public async Task EliminarAsync(string tipodoc, int numero, int codempresa)
        {
            await ServiceLocator.Documcp2.Eliminar(tipodoc, numero, codempresa).ConfigureAwait(false);
        }
        public async Task<int> EstaRepetidoAsync(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
        {
            return await ServiceLocator.Documcp2.EstaRepetido(codcompra, tipo, nrodoc, codproveedor, codempresa).ConfigureAwait(false);
        }
        public async Task<int> EstaRepetido_10Async(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
        {
            return await ServiceLocator.Documcp2.EstaRepetido_10(codcompra, tipo, nrodoc, codproveedor, codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Packs the four arguments into an input DTO. The saldo property of this instance is
        /// neither read nor updated.
        /// </summary>
        public async Task ActualizarSaldoAsync(double saldo, string tipodoc, int numero, int codempresa)
        {
            await ServiceLocator.Documcp2.ActualizarSaldo(new Entidades.Contracts.Dtos.Documcp2ActualizarSaldoInputDto { saldo = saldo, tipodoc = tipodoc, numero = numero, codempresa = codempresa }).ConfigureAwait(false);
        }
        public async Task<string> CodigoImpuestoExentoAsync()
        {
            return await ServiceLocator.Documcp2.CodigoImpuestoExento().ConfigureAwait(false);
        }
        public async Task<bool> ExisteRegAsociadoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            return await ServiceLocator.Documcp2.ExisteRegAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
        }
        public async Task<bool> ExisteRegAsociado2Async(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            return await ServiceLocator.Documcp2.ExisteRegAsociado2(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
        }
        public async Task AnularDocumccAsync(string tipodoc, int numerodoc, int codempresa)
        {
            await ServiceLocator.Documcp2.AnularDocumcc(tipodoc, numerodoc, codempresa).ConfigureAwait(false);
        }
        public async Task ActivarDocumccAsync(string tipodoc, int numerodoc, int codempresa)
        {
            await ServiceLocator.Documcp2.ActivarDocumcc(tipodoc, numerodoc, codempresa).ConfigureAwait(false);
        }
        public async Task AnularDocumcpAsoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            await ServiceLocator.Documcp2.AnularDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
        }
        public async Task ActivarDocumcpAsoAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            await ServiceLocator.Documcp2.ActivarDocumcpAso(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
        }
        public async Task<int> ObtenerNumeroAdelantoAsync(int codpago, int codempresa)
        {
            return await ServiceLocator.Documcp2.ObtenerNumeroAdelanto(codpago, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// codempresa is assigned before the fetch so the instance keeps the requested company even
        /// when no record is found. It is also kept when Fill receives a DTO whose codempresa is 0.
        /// </summary>
        private async Task InitializeFromApiAsync1(string tipodoc, int numero, int codempresa)
        {
            this.codempresa = codempresa;
            var d = await ServiceLocator.Documcp2.Top1ByTipoNumero(tipodoc, numero, codempresa).ConfigureAwait(false);
            // A null result means no match. All other fields then keep the constructor defaults:
            // empty strings, zero numbers and the fixed default dates. The tipodoc and numero
            // arguments are not copied in.
            if (d != null) Fill(d);
        }

        /// <summary>
        /// Async counterpart of the three-argument constructor, producing the same object state
        /// without blocking on GetAwaiter().GetResult().
        /// </summary>
        public static async Task<Documcp2> CreateAsync(string tipodoc, int numero, int codempresa)
        {
            var obj = new Documcp2();
            await obj.InitializeFromApiAsync1(tipodoc, numero, codempresa).ConfigureAwait(false);
            return obj;
        }

        private async Task InitializeFromApiAsync2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            this.codempresa = codempresa;
            var d = await ServiceLocator.Documcp2.Top1ByAsociado(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
            if (d != null) Fill(d);
        }

        /// <summary>
        /// This overload is told apart from the first by its fourth argument, tipodoc. The order
        /// (tipodocaso, numerodocaso, codempresa, tipodoc) must match Top1ByAsociado.
        /// </summary>
        public static async Task<Documcp2> CreateAsync(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            var obj = new Documcp2();
            await obj.InitializeFromApiAsync2(tipodocaso, numerodocaso, codempresa, tipodoc).ConfigureAwait(false);
            return obj;
        }
        #endregion
    }
}
