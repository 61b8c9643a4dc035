/*
 * Gives WinForms code a client-side record whose properties usuario, codcaja, codalmacen,
 * codempresa, spool, serie and codsucursal are read from and written to the service exposed as
 * ServiceLocator.AsignacionUsuario. The async methods await that service. The synchronous methods
 * in the shim section make the same calls and block on them with GetAwaiter().GetResult(). Queries
 * come back either as a seven-column DataTable or, through CreateAsync and the two-argument
 * constructor, as an instance filled by CopyFrom. Agregar and Agregar2 send the instance's current
 * properties, so those must be set first, while ReemplazarAtomico sends a whole list for one
 * company in one request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Instances carry one row's values, but the DataTable-returning methods, ExisteReg, Eliminar
    /// and the static replacement methods neither read nor change them.
    /// </summary>
    public class AsignacionUsuario
    {
        // ---------------- API (asíncrono) ----------------
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // ConfigureAwait(false) lets the rest of the method, which only builds a DataTable,
            // continue without returning to the caller's synchronization context.
            var rows = await ServiceLocator.AsignacionUsuario
                .ObtenerTodos(codempresa)
                .ConfigureAwait(false);

            // The column order here must match the argument order of dt.Rows.Add below, because
            // Rows.Add fills columns by position; Top1Async, ObtenerTodos and Top1 repeat the same
            // seven-column layout.
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("spool", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("codsucursal", typeof(string));

            // A null result yields a table with columns but no rows rather than null, so callers
            // can bind or count rows without a null check.
            if (rows != null)
            {
                foreach (var d in rows)
                {
                    // Null strings become "" so string cells never hold DBNull; codempresa and
                    // spool are ints and are copied as they come.
                    dt.Rows.Add(
                        d.usuario ?? "",
                        d.codcaja ?? "",
                        d.codalmacen ?? "",
                        d.codempresa,
                        d.spool,
                        d.serie ?? "",
                        d.codsucursal ?? ""
                    );
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns a table with zero or one row: one when the service finds the usuario/codempresa
        /// pair, none when it returns null.
        /// </summary>
        public async Task<DataTable> Top1Async(string usuario, int codempresa)
        {
            var d = await ServiceLocator.AsignacionUsuario
                .Top1(usuario, codempresa)
                .ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("spool", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("codsucursal", typeof(string));

            if (d is not null)
            {
                dt.Rows.Add(
                    d.usuario ?? "",
                    d.codcaja ?? "",
                    d.codalmacen ?? "",
                    d.codempresa,
                    d.spool,
                    d.serie ?? "",
                    d.codsucursal ?? ""
                );
            }

            return dt;
        }

        /// <summary>
        /// Only the existence flag comes back, no record data.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string usuario, int codempresa)
            => await ServiceLocator.AsignacionUsuario
                .ExisteReg(usuario, codempresa)
                .ConfigureAwait(false);

        /// <summary>
        /// Sends the instance's current properties, so set them or load them with CreateAsync
        /// before calling; codempresa comes from the property, not from a parameter.
        /// </summary>
        public async Task Agregar2Async()
        {
            await ServiceLocator.AsignacionUsuario
                .Agregar2(new AsignacionUsuarioAgregar2Dto
                {
                    usuario = usuario,
                    codempresa = codempresa,
                    codcaja = codcaja,
                    codalmacen = codalmacen,
                    spool = spool,
                    serie = serie,
                    codsucursal = codsucursal
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Uses only the codempresa argument; the instance properties, including its own
        /// codempresa, play no part in the call.
        /// </summary>
        public async Task EliminarAsync(int codempresa)
            => await ServiceLocator.AsignacionUsuario
                .Eliminar(codempresa)
                .ConfigureAwait(false);

        /// <summary>
        /// Builds the same AsignacionUsuarioAgregar2Dto as Agregar2Async from the instance
        /// properties; only the service method it calls differs.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.AsignacionUsuario
                .Agregar(new AsignacionUsuarioAgregar2Dto
                {
                    usuario = usuario,
                    codempresa = codempresa,
                    codcaja = codcaja,
                    codalmacen = codalmacen,
                    spool = spool,
                    serie = serie,
                    codsucursal = codsucursal
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Sincronización transaccional atómica de las asignaciones de la
        /// empresa (reemplaza la lista completa del maestro).
        /// </summary>
        public static async Task<AsignacionUsuarioReemplazarAtomicoResultDto> ReemplazarAtomicoAsync(
            int codempresa,
            List<AsignacionUsuario> filas,
            bool otorgarPermisosFaltantes = false)
        {
            // The per-call options go on the input object, and the rows are added to its filas
            // list below.
            var input = new AsignacionUsuarioReemplazarAtomicoInputDto
            {
                codempresa = codempresa,
                otorgarPermisosFaltantes = otorgarPermisosFaltantes
            };

            // A null list sends the input with no rows added, and null entries inside the list are
            // skipped, so only non-null rows reach the service.
            if (filas != null)
            {
                foreach (var f in filas)
                {
                    if (f == null) continue;
                    // Each row's codempresa is taken from the method argument, not from the row: a
                    // row holding codempresa 7 passed with codempresa 3 is sent as 3, which keeps
                    // every row in the one company being replaced.
                    input.filas.Add(new AsignacionUsuarioAgregar2Dto
                    {
                        usuario = f.usuario,
                        codempresa = codempresa,
                        codcaja = f.codcaja,
                        codalmacen = f.codalmacen,
                        spool = f.spool,
                        serie = f.serie,
                        codsucursal = f.codsucursal
                    });
                }
            }

            // One call carries the whole list, and the service's result DTO is returned as is.
            return await ServiceLocator.AsignacionUsuario
                .ReemplazarAtomico(input)
                .ConfigureAwait(false);
        }

        // ---------------- Instancia async ----------------
        private async Task InitializeFromApiAsync(string usuario, int codempresa)
        {
            // A blank usuario or a codempresa of zero or less skips the service call and leaves
            // the defaults; for example, CreateAsync("x", 0) returns an unchanged new instance.
            if (string.IsNullOrWhiteSpace(usuario) || codempresa <= 0) return;

            var d = await ServiceLocator.AsignacionUsuario
                .Top1(usuario, codempresa)
                .ConfigureAwait(false);

            // Only a non-null result overwrites the properties; a null result also leaves the
            // defaults in place.
            if (d is not null)
                CopyFrom(d);
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor: it creates an empty instance and
        /// awaits InitializeFromApiAsync before returning it, so the caller gets it already loaded
        /// or left at defaults.
        /// </summary>
        public static async Task<AsignacionUsuario> CreateAsync(string usuario, int codempresa)
        {
            var instance = new AsignacionUsuario();
            await instance.InitializeFromApiAsync(usuario, codempresa).ConfigureAwait(false);
            return instance;
        }

        // =================================================
        // 🔒 SHIMS SYNC — uso exclusivo de .Designer/.cs WinForms
        // =================================================

        public int codempresa { get; set; } = 0;
        public int spool { get; set; } = 0;
        /// <summary>
        /// Unlike the other string properties, codsucursal has no initializer and starts null; it
        /// becomes non-null only when set or when CopyFrom loads a record.
        /// </summary>
        public string codsucursal { get; set; }
        public string usuario { get; set; } = "";
        public string codcaja { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public string serie { get; set; } = "";

        /// <summary>
        /// Leaves every property at its initializer, so Agregar and Agregar2 send defaults unless
        /// the caller fills the properties afterwards.
        /// </summary>
        public AsignacionUsuario() { }

        /// <summary>
        /// Blocking version of CreateAsync with the same guard and Top1 lookup, so constructing the
        /// object performs a service request and any exception from it surfaces from new.
        /// </summary>
        public AsignacionUsuario(string usuario, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(usuario) || codempresa <= 0) return;

            // GetAwaiter().GetResult() blocks the calling thread until the task finishes and
            // rethrows its exception directly rather than wrapped in an AggregateException.
            var d = ServiceLocator.AsignacionUsuario
                .Top1(usuario, codempresa)
                .GetAwaiter().GetResult();

            if (d is not null)
                CopyFrom(d);
        }

        /// <summary>
        /// Synchronous twin of ObtenerTodosAsync, building the same seven-column table after
        /// blocking on the service call.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var rows = ServiceLocator.AsignacionUsuario
                .ObtenerTodos(codempresa)
                .GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("spool", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("codsucursal", typeof(string));

            // As in the async version, a null list gives an empty table rather than null.
            if (rows != null)
            {
                foreach (var d in rows)
                {
                    dt.Rows.Add(
                        d.usuario ?? "",
                        d.codcaja ?? "",
                        d.codalmacen ?? "",
                        d.codempresa,
                        d.spool,
                        d.serie ?? "",
                        d.codsucursal ?? ""
                    );
                }
            }

            return dt;
        }

        /// <summary>
        /// Synchronous twin of Top1Async that returns zero or one row; unlike the constructor, it
        /// has no guard for a blank usuario or a non-positive codempresa.
        /// </summary>
        public DataTable Top1(string usuario, int codempresa)
        {
            var d = ServiceLocator.AsignacionUsuario
                .Top1(usuario, codempresa)
                .GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string));
            dt.Columns.AddDedup("codcaja", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("spool", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("codsucursal", typeof(string));

            if (d is not null)
            {
                dt.Rows.Add(
                    d.usuario ?? "",
                    d.codcaja ?? "",
                    d.codalmacen ?? "",
                    d.codempresa,
                    d.spool,
                    d.serie ?? "",
                    d.codsucursal ?? ""
                );
            }

            return dt;
        }

        /// <summary>
        /// Blocks on the same existence check as ExisteRegAsync.
        /// </summary>
        public bool ExisteReg(string usuario, int codempresa)
            => ServiceLocator.AsignacionUsuario
                .ExisteReg(usuario, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Blocks while sending the instance properties as Agregar2Async does, so they must be
        /// filled first.
        /// </summary>
        public void Agregar2()
        {
            ServiceLocator.AsignacionUsuario
                .Agregar2(new AsignacionUsuarioAgregar2Dto
                {
                    usuario = usuario,
                    codempresa = codempresa,
                    codcaja = codcaja,
                    codalmacen = codalmacen,
                    spool = spool,
                    serie = serie,
                    codsucursal = codsucursal
                })
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks on removal by company; the instance properties are ignored.
        /// </summary>
        public void Eliminar(int codempresa)
            => ServiceLocator.AsignacionUsuario
                .Eliminar(codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Blocking counterpart of AgregarAsync, with the same DTO built from the instance.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.AsignacionUsuario
                .Agregar(new AsignacionUsuarioAgregar2Dto
                {
                    usuario = usuario,
                    codempresa = codempresa,
                    codcaja = codcaja,
                    codalmacen = codalmacen,
                    spool = spool,
                    serie = serie,
                    codsucursal = codsucursal
                })
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// shim del reemplazo atómico (uso exclusivo de .Designer/.cs WinForms).
        /// </summary>
        public static AsignacionUsuarioReemplazarAtomicoResultDto ReemplazarAtomico(
            int codempresa,
            List<AsignacionUsuario> filas,
            bool otorgarPermisosFaltantes = false)
        {
            // Builds the input exactly as ReemplazarAtomicoAsync does: a null list and null rows
            // are skipped, and each row takes the codempresa argument.
            var input = new AsignacionUsuarioReemplazarAtomicoInputDto
            {
                codempresa = codempresa,
                otorgarPermisosFaltantes = otorgarPermisosFaltantes
            };

            if (filas != null)
            {
                foreach (var f in filas)
                {
                    if (f == null) continue;
                    input.filas.Add(new AsignacionUsuarioAgregar2Dto
                    {
                        usuario = f.usuario,
                        codempresa = codempresa,
                        codcaja = f.codcaja,
                        codalmacen = f.codalmacen,
                        spool = f.spool,
                        serie = f.serie,
                        codsucursal = f.codsucursal
                    });
                }
            }

            // Blocks until the service returns its result DTO for the whole list.
            return ServiceLocator.AsignacionUsuario
                .ReemplazarAtomico(input)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Called from InitializeFromApiAsync and the two-argument constructor only after a null
        /// check, since d is dereferenced here without one.
        /// </summary>
        private void CopyFrom(AsignacionUsuarioDto d)
        {
            // Null strings are stored as "", so after a load every string property, codsucursal
            // included, is non-null.
            usuario = d.usuario ?? "";
            codcaja = d.codcaja ?? "";
            codalmacen = d.codalmacen ?? "";
            codempresa = d.codempresa;
            spool = d.spool;
            serie = d.serie ?? "";
            codsucursal = d.codsucursal ?? "";
        }
    }
}
