/*
 * Holds one checkbook's fields as settable properties and reshapes ServiceLocator.Chequera results
 * into DataTables with fixed column names and types. Most operations come in two forms. The
 * blocking form waits with GetAwaiter().GetResult() and the async form awaits with
 * ConfigureAwait(false). Loading runs Top1 and then CopyFrom, either from the two-argument
 * constructor or from CreateAsync. Agregar and Modificar send the current property values through
 * ToDto. Queries and Eliminar take company and account as arguments rather than reading them from
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Fachada de Chequera: cada método delega en ServiceLocator.Chequera.
    public class Chequera
    {
        // ===== Propiedades escalares =====
        public string codchequera { get; set; } = "";
        public string codcuentabancaria { get; set; } = "";
        public string descripcion { get; set; } = "";
        public int nroprimercheque { get; set; }
        public int nroultimocheque { get; set; }
        public int cantidadcheques { get; set; }
        public string status { get; set; } = "";
        public int codempresa { get; set; }

        // ===== Constructores =====
        /// <summary>Constructor sin parámetros: todas las propiedades quedan
        /// inicializadas a sus valores vacíos por defecto.</summary>
        public Chequera()
        {
        }

        /// <summary>Constructor con datos iniciales: carga la chequera indicada
        /// a partir de <c>codchequera</c> y <c>codempresa</c>.</summary>
        public Chequera(string codchequera, int codempresa)
        {
            // A blank codchequera or a non-positive codempresa skips the lookup and leaves every
            // property at its default, so new Chequera("", 5) makes no service call.
            if (string.IsNullOrWhiteSpace(codchequera) || codempresa <= 0) return;

            // Blocks the calling thread until Top1 completes. GetResult rethrows the task's own
            // exception rather than an AggregateException, so service failures surface from the
            // constructor.
            var d = ServiceLocator.Chequera.Top1(codchequera, codempresa)
                .GetAwaiter().GetResult();
            // No match leaves the defaults in place, so an empty codchequera after construction is
            // the only sign that nothing was loaded.
            if (d == null) return;
            CopyFrom(d);
        }

        // ===== Métodos (delegan en ServiceLocator.Chequera) =====
        public DataTable ObtenerTodos(string codcuenta, int codempresa)
            => ListaToDataTable(ServiceLocator.Chequera.ObtenerTodos(codcuenta, codempresa).GetAwaiter().GetResult());

        public int ObtenerUltnum(int codempresa)
            => ServiceLocator.Chequera.ObtenerUltnum(codempresa).GetAwaiter().GetResult();

        public int ObtenerUltCheque(string codcuenta, int codempresa)
            => ServiceLocator.Chequera.ObtenerUltCheque(codcuenta, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds a three-column int table. A null list from the service yields the columns with no
        /// rows rather than null.
        /// </summary>
        public DataTable ObtenerCheques(string codcuenta, int codempresa)
        {
            var lista = ServiceLocator.Chequera.ObtenerCheques(codcuenta, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("documento", typeof(int));
            dt.Columns.AddDedup("Primero", typeof(int));
            dt.Columns.AddDedup("Ultimo", typeof(int));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.documento, c.Primero, c.Ultimo);
            return dt;
        }

        public DataTable ListadoCheques(string codcuenta, int codempresa)
        {
            var lista = ServiceLocator.Chequera.ListadoCheques(codcuenta, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Cheque", typeof(string));
            // The name "Fecha Cheque" contains a space while FechaRegistro does not, and consumers
            // must read columns by these exact names.
            dt.Columns.AddDedup("Fecha Cheque", typeof(DateTime));
            dt.Columns.AddDedup("FechaRegistro", typeof(DateTime));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            // Null Cheque or Proveedor values become empty strings. The dates are added as the DTO
            // holds them.
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.Cheque ?? "", c.FechaCheque, c.FechaRegistro, c.Proveedor ?? "");
            return dt;
        }

        public bool ExisteReg(string codchequera, int codempresa)
            => ServiceLocator.Chequera.ExisteReg(codchequera, codempresa).GetAwaiter().GetResult();

        public bool ChequeActivo(int nrocheque, string codcuentabancaria, int codempresa)
            => ServiceLocator.Chequera.ChequeActivo(nrocheque, codcuentabancaria, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service task directly, making it the non-blocking counterpart of
        /// ChequeActivo. ChequeActivoLegacyAsync further down awaits the same service call.
        /// </summary>
        public Task<bool> ChequeActivoAsync(int nrocheque, string codcuentabancaria, int codempresa)
            => ServiceLocator.Chequera.ChequeActivo(nrocheque, codcuentabancaria, codempresa);

        public bool ChequeYaEmitido(int nrocheque, string codcuentabancaria, int codempresa)
            => ServiceLocator.Chequera.ChequeYaEmitido(nrocheque, codcuentabancaria, codempresa).GetAwaiter().GetResult();

        public string ObtenerSiguienteCheque(string codcuenta, int codempresa)
            => ServiceLocator.Chequera.ObtenerSiguienteCheque(codcuenta, codempresa).GetAwaiter().GetResult();

        public string ObtenerSiguienteChequeDisponible(string codcuenta, int codempresa)
            => ServiceLocator.Chequera.ObtenerSiguienteChequeDisponible(codcuenta, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerPrimerCheque(string codcuenta, int codempresa)
        {
            // The single number from the service is wrapped as a one-row, one-column table. If the
            // service returns 101, the table has one row whose nroprimercheque is 101.
            var n = ServiceLocator.Chequera.ObtenerPrimerCheque(codcuenta, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("nroprimercheque", typeof(int));
            dt.Rows.Add(n);
            return dt;
        }

        public DataTable Buscar(int codempresa, string termino)
        {
            var rows = ServiceLocator.Chequera.Buscar(new ChequeraBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codchequera", typeof(string));
            dt.Columns.AddDedup("codcuentabancaria", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("nroprimercheque", typeof(int));
            dt.Columns.AddDedup("nroultimocheque", typeof(int));
            dt.Columns.AddDedup("cantidadcheques", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            foreach (var r in rows)
                dt.Rows.Add(r.codchequera ?? "", r.codcuentabancaria ?? "", r.descripcion ?? "", r.nroprimercheque, r.nroultimocheque, r.cantidadcheques, r.status ?? "", r.codempresa);
            // AcceptChanges marks every added row as Unchanged, so GetChanges on this table
            // returns nothing until rows are edited. ObtenerCheques, ListadoCheques and
            // ListaToDataTable leave their rows in the Added state.
            dt.AcceptChanges();
            return dt;
        }

        public int CantReg(int codempresa)
            => ServiceLocator.Chequera.CantReg(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends the current property values through ToDto, so set the properties first. Null
        /// strings go out as empty strings.
        /// </summary>
        public void Agregar()
            => ServiceLocator.Chequera.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.Chequera.Modificar(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Deletes by the arguments, not by this instance's codchequera or codempresa.
        /// </summary>
        public void Eliminar(string codchequera, int codempresa)
            => ServiceLocator.Chequera.Eliminar(codchequera, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The service's integer result is handed back through the out parameter rather than as a
        /// return value.
        /// </summary>
        public void ActivarDesactivarChequera(string codchequera, string accion, int codempresa, out int resultado)
            => resultado = ServiceLocator.Chequera.ActivarDesactivarChequera(codchequera, accion, codempresa).GetAwaiter().GetResult();

        /// <summary>Versiones asíncronas de Agregar/Modificar/Eliminar.
        /// Las sobrecargas síncronas de arriba se mantienen por compatibilidad.</summary>
        public async Task AgregarAsync() => await ServiceLocator.Chequera.Agregar(ToDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.Chequera.Modificar(ToDto()).ConfigureAwait(false);
        public async Task EliminarAsync(string codchequera, int codempresa)
            => await ServiceLocator.Chequera.Eliminar(codchequera, codempresa).ConfigureAwait(false);

        // ===================================================================
        // ===== API ASÍNCRONA
        // ===================================================================
        public static async Task<Chequera> CreateAsync(string codchequera, int codempresa)
        {
            // Async alternative to the loading constructor. InitializeFromApiAsync applies the
            // same guard on a blank code and a non-positive company. A missing checkbook still
            // yields an instance with default values rather than null.
            var instance = new Chequera();
            await instance.InitializeFromApiAsync(codchequera, codempresa).ConfigureAwait(false);
            return instance;
        }


        // ===== Consultas asíncronas =====
        public async Task<DataTable> ObtenerTodosAsync(string codcuenta, int codempresa)
        {
            // Shares ListaToDataTable with the blocking ObtenerTodos, so both forms return
            // identical columns.
            var data = await ServiceLocator.Chequera.ObtenerTodos(codcuenta, codempresa).ConfigureAwait(false);
            return ListaToDataTable(data);
        }

        public async Task<int> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.Chequera.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        public async Task<int> ObtenerUltChequeAsync(string codcuenta, int codempresa)
        {
            return await ServiceLocator.Chequera.ObtenerUltCheque(codcuenta, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerChequesAsync(string codcuenta, int codempresa)
        {
            var lista = await ServiceLocator.Chequera.ObtenerCheques(codcuenta, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("documento", typeof(int));
            dt.Columns.AddDedup("Primero", typeof(int));
            dt.Columns.AddDedup("Ultimo", typeof(int));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.documento, c.Primero, c.Ultimo);
            return dt;
        }

        public async Task<DataTable> ListadoChequesAsync(string codcuenta, int codempresa)
        {
            var lista = await ServiceLocator.Chequera.ListadoCheques(codcuenta, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Cheque", typeof(string));
            dt.Columns.AddDedup("Fecha Cheque", typeof(DateTime));
            dt.Columns.AddDedup("FechaRegistro", typeof(DateTime));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.Cheque ?? "", c.FechaCheque, c.FechaRegistro, c.Proveedor ?? "");
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codchequera, int codempresa)
        {
            return await ServiceLocator.Chequera.ExisteReg(codchequera, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Awaits the same service call that ChequeActivoAsync returns unawaited, so both give the
        /// same result.
        /// </summary>
        public async Task<bool> ChequeActivoLegacyAsync(int nrocheque, string codcuentabancaria, int codempresa)
        {
            return await ServiceLocator.Chequera.ChequeActivo(nrocheque, codcuentabancaria, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ChequeYaEmitidoAsync(int nrocheque, string codcuentabancaria, int codempresa)
        {
            return await ServiceLocator.Chequera.ChequeYaEmitido(nrocheque, codcuentabancaria, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerSiguienteChequeAsync(string codcuenta, int codempresa)
        {
            return await ServiceLocator.Chequera.ObtenerSiguienteCheque(codcuenta, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerSiguienteChequeDisponibleAsync(string codcuenta, int codempresa)
        {
            return await ServiceLocator.Chequera.ObtenerSiguienteChequeDisponible(codcuenta, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerPrimerChequeAsync(string codcuenta, int codempresa)
        {
            // Mirrors ObtenerPrimerCheque and returns one row with one int column.
            var n = await ServiceLocator.Chequera.ObtenerPrimerCheque(codcuenta, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("nroprimercheque", typeof(int));
            dt.Rows.Add(n);
            return dt;
        }

        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var rows = await ServiceLocator.Chequera.Buscar(new ChequeraBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codchequera", typeof(string));
            dt.Columns.AddDedup("codcuentabancaria", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("nroprimercheque", typeof(int));
            dt.Columns.AddDedup("nroultimocheque", typeof(int));
            dt.Columns.AddDedup("cantidadcheques", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            foreach (var r in rows)
                dt.Rows.Add(r.codchequera ?? "", r.codcuentabancaria ?? "", r.descripcion ?? "", r.nroprimercheque, r.nroultimocheque, r.cantidadcheques, r.status ?? "", r.codempresa);
            // As in Buscar, the rows are accepted so the table starts with no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Chequera.CantReg(codempresa).ConfigureAwait(false);
        }

        private async Task InitializeFromApiAsync(string codchequera, int codempresa)
        {
            // Same guard as the two-argument constructor, checked before any service call.
            if (string.IsNullOrWhiteSpace(codchequera) || codempresa <= 0) return;
            var d = await ServiceLocator.Chequera.Top1(codchequera, codempresa).ConfigureAwait(false);
            if (d != null) CopyFrom(d);
        }

        /// <summary>
        /// Builds the outgoing DTO from the properties and replaces null strings with empty ones,
        /// since the public setters accept null. For example, descripcion set to null is sent as
        /// "".
        /// </summary>
        private ChequeraDto ToDto() => new ChequeraDto
        {
            codchequera = codchequera ?? "",
            codcuentabancaria = codcuentabancaria ?? "",
            descripcion = descripcion ?? "",
            nroprimercheque = nroprimercheque,
            nroultimocheque = nroultimocheque,
            cantidadcheques = cantidadcheques,
            status = status ?? "",
            codempresa = codempresa
        };

        /// <summary>
        /// Copies every field of a loaded DTO onto this instance and replaces null strings with
        /// empty ones, so no string property is null after loading.
        /// </summary>
        private void CopyFrom(ChequeraDto d)
        {
            codchequera = d.codchequera ?? "";
            codcuentabancaria = d.codcuentabancaria ?? "";
            descripcion = d.descripcion ?? "";
            nroprimercheque = d.nroprimercheque;
            nroultimocheque = d.nroultimocheque;
            cantidadcheques = d.cantidadcheques;
            status = d.status ?? "";
            codempresa = d.codempresa;
        }

        /// <summary>
        /// Shared by ObtenerTodos and ObtenerTodosAsync. It builds eight columns named like the
        /// properties, and a null list produces an empty table with those columns rather than null.
        /// </summary>
        private static DataTable ListaToDataTable(List<ChequeraDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codchequera", typeof(string));
            dt.Columns.AddDedup("codcuentabancaria", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("nroprimercheque", typeof(int));
            dt.Columns.AddDedup("nroultimocheque", typeof(int));
            dt.Columns.AddDedup("cantidadcheques", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            if (lista != null)
                foreach (var c in lista)
                    dt.Rows.Add(c.codchequera ?? "", c.codcuentabancaria ?? "", c.descripcion ?? "", c.nroprimercheque, c.nroultimocheque, c.cantidadcheques, c.status ?? "", c.codempresa);
            return dt;
        }

    }
}
