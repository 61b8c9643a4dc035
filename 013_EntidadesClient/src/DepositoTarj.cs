/*
 * Client-side record for a card deposit that fills its fields from a remote service, sends them
 * back, and turns service results into DataTables. Every operation goes through
 * ServiceLocator.DepositoTarj, except ConfirmarAplicacionDurable, which builds its own
 * DepositoTarjApiClient. Most calls come in pairs: a synchronous one that blocks with
 * GetAwaiter().GetResult(), and an Async one that awaits with ConfigureAwait(false). Only Agregar,
 * Modificar and their Async forms read the instance fields, through ToDto. The other methods take
 * every key they need as parameters.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;

namespace Entidades.Client
{
    /// <summary>
    /// Fields mirror DepositoTarjDto one to one, so ToDto, the loading constructor and
    /// InitializeFromApiAsync1 must be updated together whenever a field is added.
    /// </summary>
    public class DepositoTarj
    {
        public int coddepositotarj { get; set; }
        public DateTime fecha { get; set; }
        public String tipodoc { get; set; }
        public String tipo { get; set; }
        public String descripcion { get; set; }
        public double montototal { get; set; }
        public int codempresa { get; set; }
        public int anulado { get; set; }

        /// <summary>
        /// Sets every field to a non-null default, a fixed placeholder date included. An instance
        /// that is never loaded can still go through ToDto without null strings.
        /// </summary>
        public DepositoTarj()
        {
            coddepositotarj = 0;
            tipodoc = "";
            tipo = "";
            fecha = new DateTime(1901, 1, 1);
            descripcion = "";
            montototal = 0;
            codempresa = 0;
            anulado = 0;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so when Top1 returns null the object
        /// keeps its defaults and no error is raised. The call blocks the calling thread until the
        /// service replies.
        /// </summary>
        public DepositoTarj(int coddepositotarj, int codempresa): this()
        {
            DepositoTarjDto dto = ServiceLocator.DepositoTarj.Top1(coddepositotarj, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.coddepositotarj = dto.coddepositotarj;
                // Null strings from the service are coalesced to empty so the fields stay
                // non-null, matching the parameterless constructor.
                this.tipodoc = dto.tipodoc ?? "";
                this.tipo = dto.tipo ?? "";
                this.fecha = dto.fecha;
                this.descripcion = dto.descripcion ?? "";
                this.montototal = dto.montototal;
                this.codempresa = dto.codempresa;
                this.anulado = dto.anulado;
            }
        }

        /// <summary>
        /// Obtiene la cantidad de registros de la base de datos
        /// </summary>
        /// <returns>retorna la cantidad de registros</returns>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.DepositoTarj.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Consulta y obtiene todos los depositos de la base de datos
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            // These rows are a different element type from DepositoTarjDto: they carry
            // nombrecliente and treat anulado as a string. That is why this table is built inline
            // rather than through ToDataTable.
            var list = ServiceLocator.DepositoTarj.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("coddepositotarj", typeof(int));
            tabla.Columns.AddDedup("tipodoc", typeof(string));
            tabla.Columns.AddDedup("tipo", typeof(string));
            tabla.Columns.AddDedup("fecha", typeof(DateTime));
            tabla.Columns.AddDedup("descripcion", typeof(string));
            // The column types here differ from ToDataTable, which uses double for montototal, int
            // for anulado, and has codempresa but no nombrecliente. Code that reads both the full
            // list and the paged list must allow for both shapes.
            tabla.Columns.AddDedup("montototal", typeof(decimal));
            tabla.Columns.AddDedup("anulado", typeof(string));
            tabla.Columns.AddDedup("nombrecliente", typeof(string));
            foreach (var item in list)
                tabla.Rows.Add(item.coddepositotarj, item.tipodoc ?? "", item.tipo ?? "", item.fecha, item.descripcion ?? "", item.montototal, item.anulado ?? "", item.nombrecliente ?? "");
            // Marks every added row as Unchanged, so the returned table reports no pending changes
            // to any grid or adapter bound to it.
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Passes an empty search term and returns the same page layout as the filtered overload.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            return ObtenerTodosPaginado("", codempresa, paginasolicitada, registrospagina, out totalpaginas);
        }

        public DataTable ObtenerTodosPaginado(string termino, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // A null termino is sent as an empty string, so the input DTO never carries null for
            // the search term.
            var resultado = ServiceLocator.DepositoTarj.ObtenerTodosPaginado(new DepositoTarjPaginadoInputDto
            {
                codempresa = codempresa,
                paginaSolicitada = paginasolicitada,
                registrosPagina = registrospagina,
                termino = termino ?? ""
            }).GetAwaiter().GetResult();
            // totalpaginas comes from the service result, not from the row count. ToDataTable also
            // accepts a null filas and then returns an empty table with its columns defined.
            totalpaginas = resultado.totalPaginas;
            return ToDataTable(resultado.filas);
        }

        /// <summary>
        /// Verifica si existe un registro por su Id
        /// </summary>
        public bool ExisteReg(int coddepositotarj, int codempresa)
        {
            return ServiceLocator.DepositoTarj.ExisteReg(coddepositotarj, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Agrega un nuevo depósito
        /// </summary>
        public void Agregar()
        {
            // Sends the current field values, not values reloaded from the service. Callers set
            // the properties first, then call this.
            ServiceLocator.DepositoTarj.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Forwards the caller's input DTO unchanged and returns the service result. No instance
        /// field is involved.
        /// </summary>
        public DepositoTarjAtomicoResultDto AgregarDepositoTarjAtomico(DepositoTarjAtomicoInputDto input)
        {
            return ServiceLocator.DepositoTarj.AgregarDepositoTarjAtomicoAsync(input).GetAwaiter().GetResult();
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Creates a new DepositoTarjApiClient on each call instead of going through
            // ServiceLocator, so any client configured there does not affect this path.
            return new DepositoTarjApiClient().ConfirmarAplicacionDurable(idempotencyKey);
        }

        /// <summary>
        /// The Async forms use ConfigureAwait(false), so the code after each await does not resume
        /// on the caller's synchronization context.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.DepositoTarj.CantReg(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same eight-column table as ObtenerTodos. A column change in one of the two
        /// methods needs the same change in the other.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator.DepositoTarj.ObtenerTodos(codempresa).ConfigureAwait(false);
            var tabla = new System.Data.DataTable();
            tabla.Columns.AddDedup("coddepositotarj", typeof(int));
            tabla.Columns.AddDedup("tipodoc", typeof(string));
            tabla.Columns.AddDedup("tipo", typeof(string));
            tabla.Columns.AddDedup("fecha", typeof(DateTime));
            tabla.Columns.AddDedup("descripcion", typeof(string));
            tabla.Columns.AddDedup("montototal", typeof(decimal));
            tabla.Columns.AddDedup("anulado", typeof(string));
            tabla.Columns.AddDedup("nombrecliente", typeof(string));
            foreach (var item in list)
                tabla.Rows.Add(item.coddepositotarj, item.tipodoc ?? "", item.tipo ?? "", item.fecha, item.descripcion ?? "", item.montototal, item.anulado ?? "", item.nombrecliente ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int coddepositotarj, int codempresa)
        {
            return await ServiceLocator.DepositoTarj.ExisteReg(coddepositotarj, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            await ServiceLocator.DepositoTarj.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DepositoTarjAtomicoResultDto> AgregarDepositoTarjAtomicoAsync(DepositoTarjAtomicoInputDto input)
        {
            return await ServiceLocator.DepositoTarj.AgregarDepositoTarjAtomicoAsync(input).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.DepositoTarj.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task ModificarAsync()
        {
            await ServiceLocator.DepositoTarj.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(int coddepositotarj, int codempresa)
        {
            await ServiceLocator.DepositoTarj.Eliminar(coddepositotarj, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AnularCobroAsync(int coddepositotarj, int codempresa)
        {
            await ServiceLocator.DepositoTarj.AnularCobro(coddepositotarj, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Obtiene el número para un nuevo depósito
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.DepositoTarj.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Obtiene la posición de un depósito en la grilla paginada
        /// </summary>
        public void ObtenerPosicion(int coddepositotarj, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // The service works out the page and the row within that page from registrospagina.
            // The two values are copied straight to the out parameters.
            var posicion = ServiceLocator.DepositoTarj.ObtenerPosicion(coddepositotarj, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = posicion.pagina;
            fila = posicion.fila;
        }

        /// <summary>
        /// Modifica un depósito
        /// </summary>
        public void Modificar()
        {
            // Like Agregar, this sends the instance fields as they currently stand, so
            // coddepositotarj and codempresa must already identify the record.
            ServiceLocator.DepositoTarj.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Elimina un depósito
        /// </summary>
        public void Eliminar(int coddepositotarj, int codempresa)
        {
            ServiceLocator.DepositoTarj.Eliminar(coddepositotarj, codempresa).GetAwaiter().GetResult();
        }

        public void AnularCobro(int coddepositotarj, int codempresa)
        {
            ServiceLocator.DepositoTarj.AnularCobro(coddepositotarj, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Only the resultado member of the service reply is passed to the caller, through the out
        /// parameter.
        /// </summary>
        public void ActivarCobro(int coddepositotarj, int codempresa, out int resultado)
        {
            var activarResultado = ServiceLocator.DepositoTarj.ActivarCobro(coddepositotarj, codempresa).GetAwaiter().GetResult();
            resultado = activarResultado.resultado;
        }

        public int VincularDetalleTarjeta(int coddepositotarj, int codcobro, int registro, int codempresa)
        {
            return ServiceLocator.DepositoTarj.VincularDetalleTarjeta(coddepositotarj, codcobro, registro, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<int> VincularDetalleTarjetaAsync(int coddepositotarj, int codcobro, int registro, int codempresa)
        {
            return await ServiceLocator.DepositoTarj.VincularDetalleTarjeta(coddepositotarj, codcobro, registro, codempresa).ConfigureAwait(false);
        }

        public int AnularDepositoTarjeta(int coddepositotarj, int codempresa)
        {
            return ServiceLocator.DepositoTarj.AnularDepositoTarjeta(coddepositotarj, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<int> AnularDepositoTarjetaAsync(int coddepositotarj, int codempresa)
        {
            return await ServiceLocator.DepositoTarj.AnularDepositoTarjeta(coddepositotarj, codempresa).ConfigureAwait(false);
        }

        public int ActivarDepositoTarjeta(int coddepositotarj, int codempresa)
        {
            return ServiceLocator.DepositoTarj.ActivarDepositoTarjeta(coddepositotarj, codempresa).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<int> ActivarDepositoTarjetaAsync(int coddepositotarj, int codempresa)
        {
            return await ServiceLocator.DepositoTarj.ActivarDepositoTarjeta(coddepositotarj, codempresa).ConfigureAwait(false);
        }

        public void ActualizarArqueo(int codarqueo, String origen, int depositotarj, int codempresa)
        {
            // The depositotarj parameter is sent as coddepositotarj in the input DTO. origen is
            // passed through as given, null included.
            ServiceLocator.DepositoTarj.ActualizarArqueo(new DepositoTarjActualizarArqueoInputDto
            {
                codarqueo = codarqueo,
                origen = origen,
                coddepositotarj = depositotarj,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task ActualizarArqueoAsync(int codarqueo, string origen, int depositotarj, int codempresa)
        {
            await ServiceLocator.DepositoTarj.ActualizarArqueo(new DepositoTarjActualizarArqueoInputDto
            {
                codarqueo = codarqueo,
                origen = origen,
                coddepositotarj = depositotarj,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public double ObtenerMontoCobrado(String forma, int codfactura, int codempresa)
        {
            // The amount comes back from the service as a double and is returned unchanged.
            return ServiceLocator.DepositoTarj.ObtenerMontoCobrado(new DepositoTarjMontoCobradoInputDto
            {
                forma = forma,
                codfactura = codfactura,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task<double> ObtenerMontoCobradoAsync(String forma, int codfactura, int codempresa)
        {
            return await ServiceLocator.DepositoTarj.ObtenerMontoCobrado(new DepositoTarjMontoCobradoInputDto
            {
                forma = forma,
                codfactura = codfactura,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same mapping as the loading constructor, but awaited instead of blocking. When the dto
        /// is null, the defaults set by the parameterless constructor remain.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int coddepositotarj, int codempresa)
        {
            var dto = await ServiceLocator.DepositoTarj.Top1(coddepositotarj, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.coddepositotarj = dto.coddepositotarj;
                this.tipodoc = dto.tipodoc ?? "";
                this.tipo = dto.tipo ?? "";
                this.fecha = dto.fecha;
                this.descripcion = dto.descripcion ?? "";
                this.montototal = dto.montototal;
                this.codempresa = dto.codempresa;
                this.anulado = dto.anulado;
            }
        }

        /// <summary>
        /// Async factory that stands in for the loading constructor, because a constructor cannot
        /// await. It builds a default instance and then fills it.
        /// </summary>
        public static async System.Threading.Tasks.Task<DepositoTarj> CreateAsync(int coddepositotarj, int codempresa)
        {
            var instance = new DepositoTarj();
            await instance.InitializeFromApiAsync1(coddepositotarj, codempresa).ConfigureAwait(false);
            return instance;
        }

        private DepositoTarjDto ToDto()
        {
            // Coalesces strings again because the properties are publicly settable and may have
            // been set to null after construction.
            return new DepositoTarjDto
            {
                coddepositotarj = this.coddepositotarj,
                tipodoc = this.tipodoc ?? "",
                tipo = this.tipo ?? "",
                fecha = this.fecha,
                descripcion = this.descripcion ?? "",
                montototal = this.montototal,
                codempresa = this.codempresa,
                anulado = this.anulado
            };
        }

        /// <summary>
        /// Builds the table for paged results. Unlike ObtenerTodos, it copies codempresa and keeps
        /// anulado as an int.
        /// </summary>
        private static DataTable ToDataTable(List<DepositoTarjDto> list)
        {
            var tabla = new DataTable();
            tabla.Columns.AddDedup("coddepositotarj", typeof(int));
            tabla.Columns.AddDedup("tipodoc", typeof(string));
            tabla.Columns.AddDedup("tipo", typeof(string));
            tabla.Columns.AddDedup("fecha", typeof(DateTime));
            tabla.Columns.AddDedup("descripcion", typeof(string));
            tabla.Columns.AddDedup("montototal", typeof(double));
            tabla.Columns.AddDedup("codempresa", typeof(int));
            tabla.Columns.AddDedup("anulado", typeof(int));
            if (list != null)
            {
                foreach (var item in list)
                    tabla.Rows.Add(item.coddepositotarj, item.tipodoc ?? "", item.tipo ?? "", item.fecha, item.descripcion ?? "", item.montototal, item.codempresa, item.anulado);
            }
            // Rows are accepted so the page table starts with no pending changes, as in
            // ObtenerTodos.
            tabla.AcceptChanges();
            return tabla;
        }
    }
}
