/*
 * Client-side entity for one historical bank-movement row, keyed by company code, account code,
 * date and voucher, that forwards every operation to the service exposed by ServiceLocator. Each
 * operation exists twice: an async version that awaits the service with ConfigureAwait(false), and
 * a synchronous version that blocks on the same call with GetAwaiter().GetResult(). List queries
 * turn the returned DTO lists into DataTables with fixed, typed columns. Agregar and Modificar
 * send the instance's own state through ToDto. Instances are loaded by CreateAsync or by the
 * four-key constructor, and both keep only the keys when no row is found.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Espejo del DTO <see cref="MovimientoBancoHistorialDto"/> con la PK compuesta:
    /// (codempresa, codcuenta, fecha, comprobante).
    /// </summary>
    public class MovimientoBancoHistorial
    {
        /// <summary>
        /// Passes codCuenta through even when it is null and returns the service's count unchanged.
        /// </summary>
        public async Task<int> CantRegAsync(
            int codEmpresa,
            string? codCuenta = null)
        {
            return await ServiceLocator.MovimientoBancoHistorial
                .CantReg(codEmpresa, codCuenta)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the table from the list DTO, whose text and amount properties are PascalCase,
        /// with capitalized column names. The range query below uses lowercase names plus two key
        /// columns, so code that reads columns by name must use the spelling of the method that
        /// built the table.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(
            int codEmpresa,
            string? codCuenta = null)
        {
            var lista = await ServiceLocator.MovimientoBancoHistorial
                .ObtenerTodos(codEmpresa, codCuenta)
                .ConfigureAwait(false);
            var tabla = new DataTable();
            tabla.Columns.AddDedup("Fecha", typeof(DateTime));
            tabla.Columns.AddDedup("Comprobante", typeof(String));
            tabla.Columns.AddDedup("Serie", typeof(String));
            tabla.Columns.AddDedup("Concepto", typeof(String));
            tabla.Columns.AddDedup("Referencia", typeof(String));
            tabla.Columns.AddDedup("Tipo", typeof(String));
            tabla.Columns.AddDedup("Conciliado", typeof(String));
            tabla.Columns.AddDedup("Serienum", typeof(String));
            tabla.Columns.AddDedup("Contacto", typeof(String));
            tabla.Columns.AddDedup("Debe", typeof(decimal));
            tabla.Columns.AddDedup("Haber", typeof(decimal));
            tabla.Columns.AddDedup("Saldo", typeof(decimal));
            // Null strings become "" so every text cell holds a value. The double amounts are cast
            // to decimal, which throws OverflowException for NaN, infinity or values outside
            // decimal's range.
            foreach (var x in lista)
                tabla.Rows.Add(x.fecha, x.Comprobante ?? "", x.Serie ?? "", x.Concepto ?? "", x.Referencia ?? "", x.Tipo ?? "", x.Conciliado ?? "", x.Serienum ?? "", x.Contacto ?? "", (decimal)x.Debe, (decimal)x.Haber, (decimal)x.Saldo);
            // AcceptChanges marks every added row as Unchanged, so row-state tracking shows only
            // the caller's later edits.
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Unlike ObtenerTodosAsync, this takes a required account and a date range and reads full
        /// DTOs, adding codempresa and codcuenta columns to the twelve shared ones.
        /// </summary>
        public async Task<DataTable> ObtenerPorRangoFechasAsync(
            int codEmpresa,
            string codCuenta,
            DateTime desde,
            DateTime hasta)
        {
            var lista = await ServiceLocator.MovimientoBancoHistorial
                .ObtenerPorRangoFechas(codEmpresa, codCuenta, desde, hasta)
                .ConfigureAwait(false);
            var tabla = new DataTable();
            tabla.Columns.AddDedup("fecha", typeof(DateTime));
            tabla.Columns.AddDedup("comprobante", typeof(String));
            tabla.Columns.AddDedup("serie", typeof(String));
            tabla.Columns.AddDedup("concepto", typeof(String));
            tabla.Columns.AddDedup("referencia", typeof(String));
            tabla.Columns.AddDedup("tipo", typeof(String));
            tabla.Columns.AddDedup("conciliado", typeof(String));
            tabla.Columns.AddDedup("serienum", typeof(String));
            tabla.Columns.AddDedup("contacto", typeof(String));
            tabla.Columns.AddDedup("debe", typeof(decimal));
            tabla.Columns.AddDedup("haber", typeof(decimal));
            tabla.Columns.AddDedup("saldo", typeof(decimal));
            tabla.Columns.AddDedup("codempresa", typeof(Int32));
            tabla.Columns.AddDedup("codcuenta", typeof(String));
            foreach (var x in lista)
                tabla.Rows.Add(x.fecha, x.comprobante ?? "", x.serie ?? "", x.concepto ?? "", x.referencia ?? "", x.tipo ?? "", x.conciliado ?? "", x.serienum ?? "", x.contacto ?? "", (decimal)x.debe, (decimal)x.haber, (decimal)x.saldo, (Int32)x.codempresa, x.codcuenta ?? "");
            tabla.AcceptChanges();
            return tabla;
        }

        /// <summary>
        /// Sends the current field values as they are; unlike ModificarAsync, it does no key check
        /// first.
        /// </summary>
        public async Task AgregarAsync() =>
            await ServiceLocator.MovimientoBancoHistorial
                .Agregar(ToDto())
                .ConfigureAwait(false);

        public async Task ModificarAsync()
        {
            // Rejects the update unless all four key parts are set. A default-constructed instance
            // (codempresa 0, empty strings, fecha MinValue) fails here before any service call.
            if (codempresa == 0 || string.IsNullOrEmpty(codcuenta)
                || fecha == DateTime.MinValue || string.IsNullOrEmpty(comprobante))
                throw new Exception("Claves insuficientes para modificar MovimientoBancoHistorial.");

            await ServiceLocator.MovimientoBancoHistorial
                .Modificar(ToDto())
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The keys come from the arguments rather than from this instance's fields, so any row can
        /// be deleted; null strings are sent as "".
        /// </summary>
        public async Task EliminarAsync(int codEmpresa, string codCuenta, DateTime fecha, string comprobante) =>
            await ServiceLocator.MovimientoBancoHistorial
                .Eliminar(new MovimientoBancoHistorialEliminarInputDto
                {
                    codempresa = codEmpresa,
                    codcuenta = codCuenta ?? "",
                    fecha = fecha,
                    comprobante = comprobante ?? "",
                })
                .ConfigureAwait(false);

        public async Task EliminarPorCuentaAsync(int codEmpresa, string codCuenta) =>
            await ServiceLocator.MovimientoBancoHistorial
                .EliminarPorCuenta(codEmpresa, codCuenta)
                .ConfigureAwait(false);

        /// <summary>
        /// Called only by CreateAsync on a new instance, so fields not assigned here keep the
        /// defaults from the parameterless constructor.
        /// </summary>
        private async Task InitializeFromApiAsync(int codEmpresa, string codCuenta, DateTime fecha, string comprobante)
        {
            var d = await ServiceLocator.MovimientoBancoHistorial
                .Top1(codEmpresa, codCuenta, fecha, comprobante)
                .ConfigureAwait(false);
            // When a row is found every field is copied from it, keys included, so the stored key
            // values replace the arguments.
            if (d != null)
            {
                this.fecha = d.fecha;
                this.comprobante = d.comprobante ?? "";
                this.serie = d.serie ?? "";
                this.concepto = d.concepto ?? "";
                this.referencia = d.referencia ?? "";
                this.tipo = d.tipo ?? "";
                this.conciliado = d.conciliado ?? "";
                this.serienum = d.serienum ?? "";
                this.contacto = d.contacto ?? "";
                this.debe = d.debe;
                this.haber = d.haber;
                this.saldo = d.saldo;
                this.codempresa = d.codempresa;
                this.codcuenta = d.codcuenta ?? "";
            }
            else
            {
                // With no row only the four keys are kept and the rest stay at their defaults: for
                // example, (1, "C01", some date, "X") gives an instance with those keys, empty
                // text fields and debe, haber and saldo at 0.
                codempresa = codEmpresa;
                codcuenta = codCuenta ?? "";
                this.fecha = fecha;
                this.comprobante = comprobante ?? "";
            }
        }
        /// <summary>
        /// Async factory: a constructor cannot await, so the load runs after construction, through
        /// InitializeFromApiAsync.
        /// </summary>
        public static async Task<MovimientoBancoHistorial> CreateAsync(int codEmpresa, string codCuenta, DateTime fecha, string comprobante)
        {
            var instance = new MovimientoBancoHistorial();
            await instance.InitializeFromApiAsync(codEmpresa, codCuenta, fecha, comprobante).ConfigureAwait(false);
            return instance;
        }

        public DateTime fecha { get; set; }
        public string comprobante { get; set; }
        public string serie { get; set; }
        public string concepto { get; set; }
        public string referencia { get; set; }
        public string tipo { get; set; }
        public string conciliado { get; set; }
        public string serienum { get; set; }
        public string contacto { get; set; }
        public double debe { get; set; }
        public double haber { get; set; }
        public double saldo { get; set; }
        public int codempresa { get; set; }
        public string codcuenta { get; set; }

        /// <summary>
        /// The defaults are "" for every string and DateTime.MinValue for fecha, which are the
        /// values Modificar and ModificarAsync treat as missing keys.
        /// </summary>
        public MovimientoBancoHistorial()
        {
            fecha = DateTime.MinValue;
            comprobante = "";
            serie = "";
            concepto = "";
            referencia = "";
            tipo = "";
            conciliado = "";
            serienum = "";
            contacto = "";
            debe = 0;
            haber = 0;
            saldo = 0;
            codempresa = 0;
            codcuenta = "";
        }

        /// <summary>
        /// Performs the same load as InitializeFromApiAsync but blocks the calling thread until
        /// Top1 completes. The copy logic is written twice, so a change to one copy must be
        /// repeated in the other.
        /// </summary>
        public MovimientoBancoHistorial(int codEmpresa, string codCuenta, DateTime fecha, string comprobante)
            : this()
        {
            var d = ServiceLocator.MovimientoBancoHistorial
                .Top1(codEmpresa, codCuenta, fecha, comprobante)
                .GetAwaiter().GetResult();
            if (d != null)
            {
                this.fecha = d.fecha;
                this.comprobante = d.comprobante ?? "";
                this.serie = d.serie ?? "";
                this.concepto = d.concepto ?? "";
                this.referencia = d.referencia ?? "";
                this.tipo = d.tipo ?? "";
                this.conciliado = d.conciliado ?? "";
                this.serienum = d.serienum ?? "";
                this.contacto = d.contacto ?? "";
                this.debe = d.debe;
                this.haber = d.haber;
                this.saldo = d.saldo;
                this.codempresa = d.codempresa;
                this.codcuenta = d.codcuenta ?? "";
            }
            else
            {
                codempresa = codEmpresa;
                codcuenta = codCuenta ?? "";
                this.fecha = fecha;
                this.comprobante = comprobante ?? "";
            }
        }
        /// <summary>
        /// From here on the blocking methods mirror the async ones one for one and build identical
        /// tables.
        /// </summary>
        public int CantReg(int codEmpresa, string? codCuenta = null)
            => ServiceLocator.MovimientoBancoHistorial.CantReg(codEmpresa, codCuenta).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codEmpresa, string? codCuenta = null)
        {
            var lista = ServiceLocator.MovimientoBancoHistorial
                .ObtenerTodos(codEmpresa, codCuenta).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("Fecha", typeof(DateTime));
            tabla.Columns.AddDedup("Comprobante", typeof(String));
            tabla.Columns.AddDedup("Serie", typeof(String));
            tabla.Columns.AddDedup("Concepto", typeof(String));
            tabla.Columns.AddDedup("Referencia", typeof(String));
            tabla.Columns.AddDedup("Tipo", typeof(String));
            tabla.Columns.AddDedup("Conciliado", typeof(String));
            tabla.Columns.AddDedup("Serienum", typeof(String));
            tabla.Columns.AddDedup("Contacto", typeof(String));
            tabla.Columns.AddDedup("Debe", typeof(decimal));
            tabla.Columns.AddDedup("Haber", typeof(decimal));
            tabla.Columns.AddDedup("Saldo", typeof(decimal));
            foreach (var x in lista)
                tabla.Rows.Add(x.fecha, x.Comprobante ?? "", x.Serie ?? "", x.Concepto ?? "", x.Referencia ?? "", x.Tipo ?? "", x.Conciliado ?? "", x.Serienum ?? "", x.Contacto ?? "", (decimal)x.Debe, (decimal)x.Haber, (decimal)x.Saldo);
            tabla.AcceptChanges();
            return tabla;
        }

        public DataTable ObtenerPorRangoFechas(int codEmpresa, string codCuenta, DateTime desde, DateTime hasta)
        {
            var lista = ServiceLocator.MovimientoBancoHistorial
                .ObtenerPorRangoFechas(codEmpresa, codCuenta, desde, hasta).GetAwaiter().GetResult();
            var tabla = new DataTable();
            tabla.Columns.AddDedup("fecha", typeof(DateTime));
            tabla.Columns.AddDedup("comprobante", typeof(String));
            tabla.Columns.AddDedup("serie", typeof(String));
            tabla.Columns.AddDedup("concepto", typeof(String));
            tabla.Columns.AddDedup("referencia", typeof(String));
            tabla.Columns.AddDedup("tipo", typeof(String));
            tabla.Columns.AddDedup("conciliado", typeof(String));
            tabla.Columns.AddDedup("serienum", typeof(String));
            tabla.Columns.AddDedup("contacto", typeof(String));
            tabla.Columns.AddDedup("debe", typeof(decimal));
            tabla.Columns.AddDedup("haber", typeof(decimal));
            tabla.Columns.AddDedup("saldo", typeof(decimal));
            tabla.Columns.AddDedup("codempresa", typeof(Int32));
            tabla.Columns.AddDedup("codcuenta", typeof(String));
            foreach (var x in lista)
                tabla.Rows.Add(x.fecha, x.comprobante ?? "", x.serie ?? "", x.concepto ?? "", x.referencia ?? "", x.tipo ?? "", x.conciliado ?? "", x.serienum ?? "", x.contacto ?? "", (decimal)x.debe, (decimal)x.haber, (decimal)x.saldo, (Int32)x.codempresa, x.codcuenta ?? "");
            tabla.AcceptChanges();
            return tabla;
        }
        public void Agregar()
            => ServiceLocator.MovimientoBancoHistorial.Agregar(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
        {
            // Same four-key guard as ModificarAsync, applied before blocking on the service call.
            if (codempresa == 0 || string.IsNullOrEmpty(codcuenta) || fecha == DateTime.MinValue || string.IsNullOrEmpty(comprobante))
                throw new Exception("Claves insuficientes para modificar MovimientoBancoHistorial.");

            ServiceLocator.MovimientoBancoHistorial.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Like EliminarAsync, it deletes by the argument keys, not by this instance's fields.
        /// </summary>
        public void Eliminar(int codEmpresa, string codCuenta, DateTime fecha, string comprobante)
            => ServiceLocator.MovimientoBancoHistorial.Eliminar(new MovimientoBancoHistorialEliminarInputDto
            {
                codempresa = codEmpresa, codcuenta = codCuenta ?? "", fecha = fecha, comprobante = comprobante ?? "",
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Removes the account's rows through one service call; the instance's own fields play no
        /// part.
        /// </summary>
        public void EliminarPorCuenta(int codEmpresa, string codCuenta)
            => ServiceLocator.MovimientoBancoHistorial.EliminarPorCuenta(codEmpresa, codCuenta).GetAwaiter().GetResult();

        /// <summary>
        /// Maps the fields to the DTO and turns any null string assigned through the public setters
        /// into "", so the service never receives null text. Numbers and fecha are copied
        /// unchanged.
        /// </summary>
        private MovimientoBancoHistorialDto ToDto() => new MovimientoBancoHistorialDto
        {
            fecha = fecha, comprobante = comprobante ?? "", serie = serie ?? "",
            concepto = concepto ?? "", referencia = referencia ?? "", tipo = tipo ?? "",
            conciliado = conciliado ?? "", serienum = serienum ?? "", contacto = contacto ?? "",
            debe = debe, haber = haber, saldo = saldo, codempresa = codempresa, codcuenta = codcuenta ?? "",
        };
    }
}
