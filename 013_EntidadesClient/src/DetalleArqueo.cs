/*
 * Holds one detalle_arqueo row as settable properties and forwards each operation to
 * ServiceLocator.DetalleArqueo. Each call comes as a blocking method that waits with
 * GetAwaiter().GetResult() and an Async twin that awaits. Both queries turn the service's
 * denomination DTO lists into a DataTable with a fixed five-column schema through ToDt. Agregar,
 * AgregarAsync and BuildDto all build the same DetalleArqueoDto from the current property values,
 * sending null text fields as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de la tabla <c>detalle_arqueo</c>.
    /// Métodos legacy síncronos con nombres preservados (llaman la API vía ServiceLocator),
    /// más equivalentes async.
    /// </summary>
    public class DetalleArqueo
    {
        public int registro { get; set; }
        public int codarqueo { get; set; }
        public string tipo { get; set; }
        public string coddenominacion { get; set; }
        public double cantidad { get; set; }
        public int codempresa { get; set; }

        public DetalleArqueo()
        {
            // Both text fields start empty, so a new object can be sent without setting them.
            tipo = "";
            coddenominacion = "";
        }

        // --------- Legacy sync -> delegan a ServiceLocator.DetalleArqueo ---------
        public DataTable ObtenerTodosInicial(int codarqueo, int codempresa)
            => ToDt(ServiceLocator.DetalleArqueo.ObtenerTodosInicial(codarqueo, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosFinal(int codarqueo, int codempresa)
            => ToDt(ServiceLocator.DetalleArqueo.ObtenerTodosFinal(codarqueo, codempresa).GetAwaiter().GetResult());
        // Cols: tipo, coddenominacion, nombre (string), cantidad, valor (decimal)

        private static DataTable ToDt(List<DetalleArqueoDenominacionDto> list)
        {
            // The schema is created before the null check, so a null or empty list still yields
            // all five columns with no rows, and a grid can bind to it.
            var dt = new DataTable();
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("coddenominacion", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("valor", typeof(decimal));
            if (list != null)
            {
                // Null text fields become empty strings, and both amounts are cast to decimal to
                // match the column types. Values are added in the column order set above.
                foreach (var d in list)
                    dt.Rows.Add(d.tipo ?? "", d.coddenominacion ?? "",
                                d.nombre ?? "", (decimal)d.cantidad, (decimal)d.valor);
            }
            // AcceptChanges leaves every row Unchanged, so any later edit shows up as a Modified
            // row state.
            dt.AcceptChanges();
            return dt;
        }

        public bool ExisteCierr(int codarqueo, int codempresa)
            => ServiceLocator.DetalleArqueo.ExisteCierr(codarqueo, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Reads the properties at call time. tipo and coddenominacion go out as empty strings if
        /// they were set to null.
        /// </summary>
        public void Agregar()
            => ServiceLocator.DetalleArqueo.Agregar(new DetalleArqueoDto
            {
                registro = registro, codarqueo = codarqueo,
                tipo = tipo ?? "", coddenominacion = coddenominacion ?? "",
                cantidad = cantidad, codempresa = codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the same DTO that Agregar sends but sends nothing. The DTO is a new object, so
        /// later changes to this object's properties do not alter it.
        /// </summary>
        public DetalleArqueoDto BuildDto() => new DetalleArqueoDto
        {
            registro = registro, codarqueo = codarqueo,
            tipo = tipo ?? "", coddenominacion = coddenominacion ?? "",
            cantidad = cantidad, codempresa = codempresa
        };

        /// <summary>
        /// Both deletions take their keys from the arguments rather than from this object's
        /// properties.
        /// </summary>
        public void EliminarInicial(int codarqueo, int codempresa)
            => ServiceLocator.DetalleArqueo.EliminarInicial(codarqueo, codempresa).GetAwaiter().GetResult();

        public void EliminarFinal(int codarqueo, int codempresa)
            => ServiceLocator.DetalleArqueo.EliminarFinal(codarqueo, codempresa).GetAwaiter().GetResult();

        // --------- Async ---------
        public async Task<DataTable> ObtenerTodosInicialAsync(int codarqueo, int codempresa)
            => ToDt(await ServiceLocator.DetalleArqueo.ObtenerTodosInicial(codarqueo, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosFinalAsync(int codarqueo, int codempresa)
            => ToDt(await ServiceLocator.DetalleArqueo.ObtenerTodosFinal(codarqueo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// The Async methods below repeat the blocking ones but await the service task instead of
        /// blocking the thread.
        /// </summary>
        public async Task<bool> ExisteCierrAsync(int codarqueo, int codempresa)
            => await ServiceLocator.DetalleArqueo.ExisteCierr(codarqueo, codempresa).ConfigureAwait(false);

        public async Task AgregarAsync()
            => await ServiceLocator.DetalleArqueo.Agregar(new DetalleArqueoDto
            {
                registro = registro, codarqueo = codarqueo,
                tipo = tipo ?? "", coddenominacion = coddenominacion ?? "",
                cantidad = cantidad, codempresa = codempresa
            }).ConfigureAwait(false);

        public async Task EliminarInicialAsync(int codarqueo, int codempresa)
            => await ServiceLocator.DetalleArqueo.EliminarInicial(codarqueo, codempresa).ConfigureAwait(false);

        public async Task EliminarFinalAsync(int codarqueo, int codempresa)
            => await ServiceLocator.DetalleArqueo.EliminarFinal(codarqueo, codempresa).ConfigureAwait(false);
    }
}
