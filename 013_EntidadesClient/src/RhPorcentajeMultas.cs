/*
 * Client-side object for RhPorcentajeMultas records (codempresa, tipo, porc_multa, fraccionT) over
 * ServiceLocator.RhPorcentajeMultas. Query methods turn the service's DTO lists into DataTables
 * with a fixed four-column schema, converting the double fields to decimal. Write methods read the
 * current properties through ToDto. Each operation has an async form and a blocking form that
 * waits with GetAwaiter().GetResult(). An instance can be loaded from the service's Top1 either by
 * CreateAsync or by the two-argument constructor. If Top1 returns null, the defaults from the
 * parameterless constructor remain.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Json;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhPorcentajeMultas
    {
        public async Task<int> CantRegAsync(int pCodEmpresa)
            => await ServiceLocator.RhPorcentajeMultas
                .CantReg(pCodEmpresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int pCodEmpresa, string pTipo)
            => await ServiceLocator.RhPorcentajeMultas
                .ExisteReg(pCodEmpresa, pTipo).ConfigureAwait(false);

        /// <summary>
        /// The columns are fixed: int codempresa, string tipo, and decimal porc_multa and
        /// fraccionT, whatever the DTO list holds.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
        {
            var list = await ServiceLocator.RhPorcentajeMultas
                .ObtenerTodos(pCodEmpresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo",       typeof(string));
            dt.Columns.AddDedup("porc_multa", typeof(decimal));
            dt.Columns.AddDedup("fraccionT",  typeof(decimal));
            foreach (var r in list)
                dt.Rows.Add(r.codempresa, r.tipo ?? "", (decimal)r.porc_multa, (decimal)r.fraccionT);
            // AcceptChanges leaves every row Unchanged, so the table starts with no pending edits.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same schema and conversions as ObtenerTodosAsync, with the list coming from
        /// ObtenerPorTipo.
        /// </summary>
        public async Task<DataTable> ObtenerPorTipoAsync(int pCodEmpresa, string pTipo)
        {
            var list = await ServiceLocator.RhPorcentajeMultas
                .ObtenerPorTipo(pCodEmpresa, pTipo).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo",       typeof(string));
            dt.Columns.AddDedup("porc_multa", typeof(decimal));
            dt.Columns.AddDedup("fraccionT",  typeof(decimal));
            foreach (var r in list)
                dt.Rows.Add(r.codempresa, r.tipo ?? "", (decimal)r.porc_multa, (decimal)r.fraccionT);
            dt.AcceptChanges();
            return dt;
        }

        public async Task AgregarAsync()
            => await ServiceLocator.RhPorcentajeMultas
                .Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.RhPorcentajeMultas
                .Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Renames the key: the current tipo is sent as tipoAnterior and the argument as tipoNuevo,
        /// each with null turned into an empty string.
        /// </summary>
        public async Task ModificarClaveAsync(string tipoNuevo)
        {
            await ServiceLocator.RhPorcentajeMultas.ModificarClave(
                new RhPorcentajeMultasModificarClaveInputDto
                {
                    codempresa    = codempresa,
                    tipoAnterior  = tipo ?? "",
                    tipoNuevo     = tipoNuevo ?? ""
                }).ConfigureAwait(false);
            // The local key changes only after the service call completes. If the call throws,
            // tipo keeps its old value, so a retry sends the same old key.
            tipo = tipoNuevo ?? "";
        }

        public async Task EliminarAsync(int pCodEmpresa, string pTipo)
            => await ServiceLocator.RhPorcentajeMultas
                .Eliminar(pCodEmpresa, pTipo).ConfigureAwait(false);

        // carga Top1 desde API y popula el estado local
        private async Task InitializeFromApiAsync1(int codEmpresa, string tipo_)
        {
            // Copies all four fields from Top1 onto this instance; with a null result nothing
            // changes.
            var dto = await ServiceLocator.RhPorcentajeMultas
                .Top1(codEmpresa, tipo_).ConfigureAwait(false);
            if (dto != null)
            {
                this.porc_multa = dto.porc_multa;
                this.fraccionT  = dto.fraccionT;
                this.codempresa = dto.codempresa;
                this.tipo       = dto.tipo ?? "";
            }
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor, since a constructor cannot await: it
        /// builds a default instance and then loads it.
        /// </summary>
        public static async Task<RhPorcentajeMultas> CreateAsync(int codEmpresa, string tipo_)
        {
            var instance = new RhPorcentajeMultas();
            await instance.InitializeFromApiAsync1(codEmpresa, tipo_).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Held as double here but exposed as decimal in the DataTables built above.
        /// </summary>
        public double porc_multa { get; set; }
        public double fraccionT  { get; set; }
        public int    codempresa { get; set; }
        public string tipo       { get; set; }

        /// <summary>
        /// Defaults are zeros and an empty tipo, which CreateAsync and the loading constructor keep
        /// when Top1 returns null.
        /// </summary>
        public RhPorcentajeMultas()
        {
            porc_multa = 0;
            fraccionT  = 0;
            codempresa = 0;
            tipo       = "";
        }

        // ctor "THIS(codEmpresa, tipo_)": carga Top 1 desde API y popula el objeto.
        public RhPorcentajeMultas(int codEmpresa, string tipo_)
            : this()
        {
            // Blocks the constructing thread until Top1 returns; exceptions from Top1 propagate
            // out of the constructor.
            var dto = ServiceLocator.RhPorcentajeMultas
                .Top1(codEmpresa, tipo_).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.porc_multa = dto.porc_multa;
                this.fraccionT  = dto.fraccionT;
                this.codempresa = dto.codempresa;
                this.tipo       = dto.tipo ?? "";
            }
        }

        // Fachada CLR-sync sobre el servicio.
        public int CantReg(int pCodEmpresa)
            => ServiceLocator.RhPorcentajeMultas.CantReg(pCodEmpresa)
                .GetAwaiter().GetResult();

        public bool ExisteReg(int pCodEmpresa, string pTipo)
            => ServiceLocator.RhPorcentajeMultas.ExisteReg(pCodEmpresa, pTipo)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Builds the same four-column table as ObtenerTodosAsync after waiting synchronously for
        /// the list.
        /// </summary>
        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            var list = ServiceLocator.RhPorcentajeMultas.ObtenerTodos(pCodEmpresa)
                .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo",       typeof(string));
            dt.Columns.AddDedup("porc_multa", typeof(decimal));
            dt.Columns.AddDedup("fraccionT",  typeof(decimal));
            foreach (var r in list)
                dt.Rows.Add(r.codempresa, r.tipo ?? "", (decimal)r.porc_multa, (decimal)r.fraccionT);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerPorTipo(int pCodEmpresa, string pTipo)
        {
            var list = ServiceLocator.RhPorcentajeMultas.ObtenerPorTipo(pCodEmpresa, pTipo)
                .GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo",       typeof(string));
            dt.Columns.AddDedup("porc_multa", typeof(decimal));
            dt.Columns.AddDedup("fraccionT",  typeof(decimal));
            foreach (var r in list)
                dt.Rows.Add(r.codempresa, r.tipo ?? "", (decimal)r.porc_multa, (decimal)r.fraccionT);
            dt.AcceptChanges();
            return dt;
        }

        public void Agregar()
            => ServiceLocator.RhPorcentajeMultas.Agregar(ToDto())
                .GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.RhPorcentajeMultas.Modificar(ToDto())
                .GetAwaiter().GetResult();

        /// <summary>
        /// Same key rename as ModificarClaveAsync, but waiting synchronously; tipo changes only if
        /// the call returns without throwing.
        /// </summary>
        public void ModificarClave(string tipoNuevo)
        {
            ServiceLocator.RhPorcentajeMultas.ModificarClave(
                new RhPorcentajeMultasModificarClaveInputDto
                {
                    codempresa    = codempresa,
                    tipoAnterior  = tipo ?? "",
                    tipoNuevo     = tipoNuevo ?? ""
                }).GetAwaiter().GetResult();
            tipo = tipoNuevo ?? "";
        }

        /// <summary>
        /// Deletes by the arguments, not by this object's codempresa and tipo.
        /// </summary>
        public void Eliminar(int pCodEmpresa, string pTipo)
            => ServiceLocator.RhPorcentajeMultas.Eliminar(pCodEmpresa, pTipo)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Takes a snapshot of the properties at call time; a null tipo is sent as an empty string.
        /// </summary>
        private RhPorcentajeMultasDto ToDto() => new()
        {
            porc_multa = porc_multa,
            fraccionT  = fraccionT,
            codempresa = codempresa,
            tipo       = tipo ?? ""
        };
    }
}
