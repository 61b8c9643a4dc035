/*
 * Holds one entry of a list as three strings, codlista, codvalor and valor, and relays reads and
 * writes to the service reached through ServiceLocator.DetalleLista. CreateAsync or the
 * one-argument constructor loads the entry that Top1Async returns for a codlista. Agregar and
 * Modificar send the current three properties. Each operation has an Async form and a blocking
 * form using GetAwaiter().GetResult(). The parameterless constructor sets nothing, so its
 * properties start null.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleLista
    {
        // ===== Métodos nuevos async =====
        public async Task<int> CantRegAsync() => await ServiceLocator.DetalleLista.CantRegAsync().ConfigureAwait(false);

        /// <summary>
        /// Builds a fixed three-column string table whose column order (codlista, codvalor, valor)
        /// must match the Rows.Add argument order. A null list yields the empty table.
        /// AcceptChanges is not called, so the rows stay in the Added state.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codlista)
        {
            var lista = await ServiceLocator.DetalleLista.ObtenerTodosAsync(codlista).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codvalor", typeof(string));
            dt.Columns.AddDedup("valor", typeof(string));
            if (lista == null) lista = new System.Collections.Generic.List<DetalleListaDto>();
            foreach (var d in lista) dt.Rows.Add(d.codlista, d.codvalor, d.valor);
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codlista) => await ServiceLocator.DetalleLista.ExisteRegAsync(codlista).ConfigureAwait(false);

        /// <summary>
        /// Properties are sent as they are: null values are not replaced by "" before sending.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.DetalleLista.AgregarAsync(new DetalleListaAgregarInputDto
        {
            codlista = this.codlista,
            codvalor = this.codvalor,
            valor = this.valor
        }).ConfigureAwait(false);

        /// <summary>
        /// Uses the same input DTO type and the same three values as AgregarAsync; only the service
        /// call differs.
        /// </summary>
        public async Task ModificarAsync() => await ServiceLocator.DetalleLista.ModificarAsync(new DetalleListaAgregarInputDto
        {
            codlista = this.codlista,
            codvalor = this.codvalor,
            valor = this.valor
        }).ConfigureAwait(false);

        /// <summary>
        /// Only the codlista argument is sent; the instance's properties are ignored.
        /// </summary>
        public async Task EliminarAsync(string codlista) => await ServiceLocator.DetalleLista.EliminarAsync(codlista).ConfigureAwait(false);

        // ===== Inicialización con patrón "create then initialize" =====
        async Task InitializeFromApiAsync(string codlista)
        {
            // All three properties, codlista included, come from the returned DTO rather than from
            // the argument. With no entry they are set to "", unlike with the parameterless
            // constructor, which leaves them null.
            var dto = await ServiceLocator.DetalleLista.Top1Async(codlista).ConfigureAwait(false);
            if (dto != null)
            {
                this.codlista = dto.codlista;
                this.codvalor = dto.codvalor;
                this.valor = dto.valor;
            }
            else
            {
                this.codlista = "";
                this.codvalor = "";
                this.valor = "";
            }
        }

        public static async Task<DetalleLista> CreateAsync(string codlista)
        {
            var instance = new DetalleLista();
            await instance.InitializeFromApiAsync(codlista).ConfigureAwait(false);
            return instance;
        }


        // ===== Propiedades =====
        public String codlista { get; set; }
        public String codvalor { get; set; }
        public String valor { get; set; }


        // ===== Constructores =====
        public DetalleLista()
        {
        }

        /// <summary>
        /// Repeats the InitializeFromApiAsync mapping, so the two must be changed together.
        /// </summary>
        public DetalleLista(string codlista)
        {
            // Versión síncrona con .GetAwaiter().GetResult(). Usar CreateAsync cuando sea posible.
            var dto = ServiceLocator.DetalleLista.Top1Async(codlista).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codlista = dto.codlista;
                this.codvalor = dto.codvalor;
                this.valor = dto.valor;
            }
            else
            {
                this.codlista = "";
                this.codvalor = "";
                this.valor = "";
            }
        }


        // ===== Métodos sync (wrapper) =====
        public int CantReg() { return ServiceLocator.DetalleLista.CantRegAsync().GetAwaiter().GetResult(); }

        /// <summary>
        /// Same table building as ObtenerTodosAsync, run after blocking on the list request.
        /// </summary>
        public DataTable ObtenerTodos(string codlista)
        {
            var lista = ServiceLocator.DetalleLista.ObtenerTodosAsync(codlista).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("codvalor", typeof(string));
            dt.Columns.AddDedup("valor", typeof(string));
            if (lista == null) lista = new System.Collections.Generic.List<DetalleListaDto>();
            foreach (var d in lista) dt.Rows.Add(d.codlista, d.codvalor, d.valor);
            return dt;
        }

        /// <summary>
        /// These blocking wrappers rethrow a failed call's exception directly through GetResult
        /// rather than as AggregateException.
        /// </summary>
        public bool ExisteReg(string codlista) { return ServiceLocator.DetalleLista.ExisteRegAsync(codlista).GetAwaiter().GetResult(); }

        public void Agregar() { ServiceLocator.DetalleLista.AgregarAsync(new DetalleListaAgregarInputDto { codlista = this.codlista, codvalor = this.codvalor, valor = this.valor }).GetAwaiter().GetResult(); }

        public void Modificar() { ServiceLocator.DetalleLista.ModificarAsync(new DetalleListaAgregarInputDto { codlista = this.codlista, codvalor = this.codvalor, valor = this.valor }).GetAwaiter().GetResult(); }

        public void Eliminar(string codlista) { ServiceLocator.DetalleLista.EliminarAsync(codlista).GetAwaiter().GetResult(); }
    }
}
