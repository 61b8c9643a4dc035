/*
 * Client wrapper around ServiceLocator.Auxiliar2 for auxiliary records that carry a
 * fechaini–fechafin date range, with the same async/blocking pairs as Auxiliar. Every string
 * argument is coalesced to empty before it reaches the service, so a null key is never passed on.
 * List results become a fixed six-column DataTable with typed date and int columns. A single
 * record is loaded through Top1 by the three-argument constructor or by CreateAsync, and ToDto
 * sends the current fields back for Agregar and Modificar.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Maestros auxiliares con rango de fechas — misma convención async, con constructores síncronos.
    /// </summary>
    public class Auxiliar2
    {
        public async Task<int> CantRegAsync(string tipo, int codempresa)
            => await ServiceLocator.Auxiliar2.CantReg(tipo ?? "", codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codigo, string tipo, int codempresa)
            => await ServiceLocator.Auxiliar2.ExisteReg(codigo ?? "", tipo ?? "", codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(string tipo, int codempresa)
        {
            // A null list is replaced with an empty one, so the result always has all six columns
            // and zero or more rows.
            var lista = await ServiceLocator.Auxiliar2.ObtenerTodos(tipo ?? "", codempresa)
                            .ConfigureAwait(false)
                        ?? new List<Auxiliar2Dto>();
            var dt = new DataTable();
            // Column names are lowercase and typed, unlike Auxiliar's string-only combo tables;
            // fechaini and fechafin hold DateTime values as received.
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("fechaini", typeof(DateTime));
            dt.Columns.AddDedup("fechafin", typeof(DateTime));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("detalle", typeof(string));
            foreach (var d in lista)
            {
                dt.Rows.Add(d.codigo ?? "", d.fechaini, d.fechafin, d.codempresa, d.tipo ?? "", d.detalle ?? "");
            }

            // AcceptChanges marks the newly added rows Unchanged, so a caller that later uses
            // GetChanges sees only its own edits, not every loaded row as Added.
            dt.AcceptChanges();
            return dt;
        }

        public async Task AgregarAsync()
            => await ServiceLocator.Auxiliar2.Agregar(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Auxiliar2.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Deletes by the given keys, not by the instance fields.
        /// </summary>
        public async Task EliminarAsync(string codigo, string tipo, int codempresa)
            => await ServiceLocator.Auxiliar2.Eliminar(codigo ?? "", tipo ?? "", codempresa)
                .ConfigureAwait(false);

        public async Task<string> ObtenerUltnumAsync(string anio, string tipo1, int codempresa)
            => await ServiceLocator.Auxiliar2.ObtenerUltnum(anio ?? "", tipo1 ?? "", codempresa).ConfigureAwait(false);

        /// <summary>
        /// The range check is done by the service; the date is passed through unchanged.
        /// </summary>
        public async Task<bool> FechaDentroDeRangoAsync(string codigo, string tipo, int codempresa, DateTime fecha)
            => await ServiceLocator.Auxiliar2.FechaDentroDeRango(codigo ?? "", tipo ?? "", codempresa, fecha)
                .ConfigureAwait(false);

        /// <summary>
        /// Unlike Auxiliar, there is no guard here: Top1 is called even for an empty codigo or a
        /// codempresa of zero. A null result resets every field and sets both dates to the sentinel
        /// in the else branch, which differs from the parameterless constructor's default date.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codigo, string tipo, int codempresa)
        {
            var d = await ServiceLocator.Auxiliar2.Top1(codigo ?? "", tipo ?? "", codempresa).ConfigureAwait(false);
            if (d != null)
            {
                this.codigo = d.codigo ?? "";
                fechaini = d.fechaini;
                fechafin = d.fechafin;
                this.codempresa = d.codempresa;
                this.tipo = d.tipo ?? "";
                detalle = d.detalle ?? "";
            }
            else
            {
                this.codigo = "";
                fechaini = new DateTime(1901, 1, 1);
                fechafin = new DateTime(1901, 1, 1);
                this.codempresa = 0;
                this.tipo = "";
                detalle = "";
            }
        }

        public static async Task<Auxiliar2> CreateAsync(string codigo, string tipo, int codempresa)
        {
            // The parameterless constructor sets the defaults first, then the load overwrites
            // every field, whether a record is found or not.
            var instance = new Auxiliar2();
            await instance.InitializeFromApiAsync1(codigo, tipo, codempresa).ConfigureAwait(false);
            return instance;
        }

        public string codigo { get; set; }

        public DateTime fechaini { get; set; }

        public DateTime fechafin { get; set; }

        public int codempresa { get; set; }

        public string tipo { get; set; }

        public string detalle { get; set; }

        /// <summary>
        /// Strings start empty and both dates share one default, so ToDto never sends null strings
        /// from a fresh instance.
        /// </summary>
        public Auxiliar2()
        {
            codigo = "";
            tipo = "";
            detalle = "";
            fechaini = new DateTime(2000, 1, 1);
            fechafin = new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// Chains to the parameterless constructor, then blocks on the same Top1 lookup as
        /// InitializeFromApiAsync1. Both branches duplicate that method's assignments, so a change
        /// to one must be made in both places.
        /// </summary>
        public Auxiliar2(string codigo, string tipo, int codempresa) : this()
        {
            var d = ServiceLocator.Auxiliar2.Top1(codigo ?? "", tipo ?? "", codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                this.codigo = d.codigo ?? "";
                fechaini = d.fechaini;
                fechafin = d.fechafin;
                this.codempresa = d.codempresa;
                this.tipo = d.tipo ?? "";
                detalle = d.detalle ?? "";
            }
            else
            {
                this.codigo = "";
                fechaini = new DateTime(1901, 1, 1);
                fechafin = new DateTime(1901, 1, 1);
                this.codempresa = 0;
                this.tipo = "";
                detalle = "";
            }
        }

        /// <summary>
        /// Blocking twins: GetAwaiter().GetResult() holds the calling thread until the call
        /// finishes and rethrows the original exception.
        /// </summary>
        public int CantReg(string tipo, int codempresa)
            => ServiceLocator.Auxiliar2.CantReg(tipo ?? "", codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(string codigo, string tipo, int codempresa)
            => ServiceLocator.Auxiliar2.ExisteReg(codigo ?? "", tipo ?? "", codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(string tipo, int codempresa)
        {
            var lista = ServiceLocator.Auxiliar2.ObtenerTodos(tipo ?? "", codempresa).GetAwaiter().GetResult()
                        ?? new List<Auxiliar2Dto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("fechaini", typeof(DateTime));
            dt.Columns.AddDedup("fechafin", typeof(DateTime));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("detalle", typeof(string));
            foreach (var d in lista)
            {
                dt.Rows.Add(d.codigo ?? "", d.fechaini, d.fechafin, d.codempresa, d.tipo ?? "", d.detalle ?? "");
            }

            dt.AcceptChanges();
            return dt;
        }

        public void Agregar()
            => ServiceLocator.Auxiliar2.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.Auxiliar2.Modificar(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(string codigo, string tipo, int codempresa)
            => ServiceLocator.Auxiliar2.Eliminar(codigo ?? "", tipo ?? "", codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// anio is passed as a string alongside tipo1, and the result is returned as the service's
        /// string without being parsed.
        /// </summary>
        public string ObtenerUltnum(string anio, string tipo1, int codempresa)
            => ServiceLocator.Auxiliar2.ObtenerUltnum(anio ?? "", tipo1 ?? "", codempresa).GetAwaiter().GetResult();

        public bool FechaDentroDeRango(string codigo, string tipo, int codempresa, DateTime fecha)
            => ServiceLocator.Auxiliar2.FechaDentroDeRango(codigo ?? "", tipo ?? "", codempresa, fecha)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Captures the current fields. Strings are coalesced because the public setters allow
        /// null, while the dates and codempresa are sent as they stand.
        /// </summary>
        private Auxiliar2Dto ToDto() => new Auxiliar2Dto
        {
            codigo = codigo ?? "",
            fechaini = fechaini,
            fechafin = fechafin,
            codempresa = codempresa,
            tipo = tipo ?? "",
            detalle = detalle ?? ""
        };
    }
}
