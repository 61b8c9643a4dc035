/*
 * Wraps the ciclo largo employee assignment service reached through
 * ServiceLocator.RhCicloLargoEmpleado, offering each operation in an async form and a blocking
 * form that waits with GetAwaiter().GetResult(). Queries send an input DTO and turn the returned
 * table DTO into an untyped DataTable through ToDt, which passes every cell through Unwrap. Adding
 * an assignment works from instance state: the constructor seeds defaults, the caller sets the
 * properties, and AgregarAsync or Agregar then runs an eligibility check, a date-order check and
 * an overlap check before sending the add request.
 */
using System;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// One object can run the queries, which take explicit parameters, while its properties hold
    /// the single assignment that AgregarAsync or Agregar will send.
    /// </summary>
    public class RhCicloLargoEmpleado
    {
        /// <summary>
        /// The table shape comes from the column list the service returns, so the columns are not
        /// fixed here and all of them are typed object.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerPorCicloAsync(int pCodEmpresa, int pCodCicloLargo)
        {
            var dto = await ServiceLocator.RhCicloLargoEmpleado
                .ObtenerPorCiclo(new RhCicloLargoEmpleadoPorCicloInputDto
                {
                    Codempresa = pCodEmpresa,
                    CodCicloLargo = pCodCicloLargo
                }).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// Only a company code is sent; the service decides eligibility, and the result is shaped
        /// by ToDt in the same way as ObtenerPorCicloAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerEmpleadosElegiblesAsync(int pCodEmpresa)
        {
            var dto = await ServiceLocator.RhCicloLargoEmpleado
                .ObtenerEmpleadosElegibles(new RhCicloLargoEmpleadoEmpresaInputDto
                {
                    Codempresa = pCodEmpresa
                }).ConfigureAwait(false);
            return ToDt(dto);
        }

        /// <summary>
        /// The service's boolean is returned unchanged; no local rule is applied.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> EmpleadoEsElegibleAsync(int pCodEmpresa, string pCodEmpleado)
            => await ServiceLocator.RhCicloLargoEmpleado
                .EmpleadoEsElegible(new RhCicloLargoEmpleadoEmpleadoInputDto
                {
                    Codempresa = pCodEmpresa,
                    Codempleado = pCodEmpleado
                }).ConfigureAwait(false);

        /// <summary>
        /// pFechaInicioActual is forwarded as FechaInicioActual next to the range; how it affects
        /// the overlap result is decided by the service.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TieneCicloActivoSolapadoAsync(int pCodEmpresa, string pCodEmpleado, DateTime pDesde, DateTime pHasta, DateTime pFechaInicioActual)
            => await ServiceLocator.RhCicloLargoEmpleado
                .TieneCicloActivoSolapado(new RhCicloLargoEmpleadoSolapadoInputDto
                {
                    Codempresa = pCodEmpresa,
                    Codempleado = pCodEmpleado,
                    FechaDesde = pDesde,
                    FechaHasta = pHasta,
                    FechaInicioActual = pFechaInicioActual
                }).ConfigureAwait(false);

        /// <summary>
        /// Any failed check throws before the add request is made, so a rejected assignment is
        /// never sent. The eligibility and overlap checks are service calls, while the date-order
        /// check is local.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync()
        {
            if (!EmpleadoEsElegible(codempresa, codempleado))
            {
                throw new Exception("El empleado pertenece a un area que NO permite ausencia de marcacion. No puede asignarse a un ciclo largo.");
            }

            // Equal dates pass. For example, a cycle starting on day 5 with an assignment from day
            // 5 is accepted, but an assignment from day 3 is rejected.
            if (fechaInicioCiclo > fechaDesde)
            {
                throw new Exception("La fecha de inicio del ciclo debe ser anterior o igual a la fecha de inicio de la asignacion.");
            }

            // The fifth argument is fechaHasta plus one day. For example, an assignment ending on
            // the 10th sends the 11th as FechaInicioActual.
            if (TieneCicloActivoSolapado(codempresa, codempleado, fechaDesde, fechaHasta, fechaHasta.AddDays(1)))
            {
                throw new Exception("El empleado ya tiene un ciclo largo activo con fechas solapadas.");
            }

            // Every property is copied as it stands, including activo and fechainc. If the caller
            // left them untouched, the constructor's defaults are sent.
            await ServiceLocator.RhCicloLargoEmpleado
                .Agregar(new RhCicloLargoEmpleadoDto
                {
                    Codempresa = codempresa,
                    CodCicloLargo = codCicloLargo,
                    Codempleado = codempleado,
                    FechaInicioCiclo = fechaInicioCiclo,
                    FechaDesde = fechaDesde,
                    FechaHasta = fechaHasta,
                    Activo = activo,
                    Fechainc = fechainc,
                    Usuario = usuario
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// The assignment is identified by company, employee and start date, so the cycle code is
        /// not part of the request.
        /// </summary>
        public async System.Threading.Tasks.Task EliminarAsync(int pCodEmpresa, string pCodEmpleado, DateTime pFechaDesde)
            => await ServiceLocator.RhCicloLargoEmpleado
                .Eliminar(new RhCicloLargoEmpleadoEliminarInputDto
                {
                    Codempresa = pCodEmpresa,
                    Codempleado = pCodEmpleado,
                    FechaDesde = pFechaDesde
                }).ConfigureAwait(false);

        #region Propiedades

        public int codempresa { get; set; }
        public int codCicloLargo { get; set; }
        public string codempleado { get; set; }
        public DateTime fechaInicioCiclo { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        /// <summary>
        /// Integer flag, set to 1 by the constructor.
        /// </summary>
        public int activo { get; set; }
        /// <summary>
        /// Stamped with the local time when the object is constructed, not when Agregar runs.
        /// </summary>
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }

        #endregion

        #region Constructores

        /// <summary>
        /// With these defaults, fechaInicioCiclo equals fechaDesde, so the date-order check in
        /// Agregar passes. The range runs from the start of 1900 to the end of 2999 unless the
        /// caller narrows it.
        /// </summary>
        public RhCicloLargoEmpleado()
        {
            codempresa = 0;
            codCicloLargo = 0;
            codempleado = "";
            fechaInicioCiclo = new DateTime(1900, 1, 1);
            fechaDesde = new DateTime(1900, 1, 1);
            fechaHasta = new DateTime(2999, 12, 31);
            activo = 1;
            fechainc = DateTime.Now;
            usuario = "";
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Devuelve la asignación de empleados a un ciclo largo.
        /// </summary>
        public DataTable ObtenerPorCiclo(int pCodEmpresa, int pCodCicloLargo)
        {
            // Blocks the calling thread until the service task finishes; otherwise it matches
            // ObtenerPorCicloAsync.
            var dto = ServiceLocator.RhCicloLargoEmpleado
                .ObtenerPorCiclo(new RhCicloLargoEmpleadoPorCicloInputDto
                {
                    Codempresa = pCodEmpresa,
                    CodCicloLargo = pCodCicloLargo
                }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        /// <summary>
        /// Devuelve los empleados elegibles para un ciclo largo.
        /// </summary>
        public DataTable ObtenerEmpleadosElegibles(int pCodEmpresa)
        {
            // Blocking form of ObtenerEmpleadosElegiblesAsync with the same ToDt shaping.
            var dto = ServiceLocator.RhCicloLargoEmpleado
                .ObtenerEmpleadosElegibles(new RhCicloLargoEmpleadoEmpresaInputDto
                {
                    Codempresa = pCodEmpresa
                }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        /// <summary>
        /// Indica si el empleado puede asignarse a un ciclo largo.
        /// </summary>
        public bool EmpleadoEsElegible(int pCodEmpresa, string pCodEmpleado)
        {
            return ServiceLocator.RhCicloLargoEmpleado
                .EmpleadoEsElegible(new RhCicloLargoEmpleadoEmpleadoInputDto
                {
                    Codempresa = pCodEmpresa,
                    Codempleado = pCodEmpleado
                }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Indica si el empleado tiene otro ciclo largo activo con fechas solapadas.
        /// </summary>
        public bool TieneCicloActivoSolapado(int pCodEmpresa, string pCodEmpleado, DateTime pDesde, DateTime pHasta, DateTime pFechaInicioActual)
        {
            return ServiceLocator.RhCicloLargoEmpleado
                .TieneCicloActivoSolapado(new RhCicloLargoEmpleadoSolapadoInputDto
                {
                    Codempresa = pCodEmpresa,
                    Codempleado = pCodEmpleado,
                    FechaDesde = pDesde,
                    FechaHasta = pHasta,
                    FechaInicioActual = pFechaInicioActual
                }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Agrega una asignación de empleado a un ciclo largo. Ejecuta validaciones previas.
        /// </summary>
        public void Agregar()
        {
            // Runs the same three checks in the same order as AgregarAsync, with the same
            // messages. Keep both methods in step when changing a rule.
            if (!EmpleadoEsElegible(codempresa, codempleado))
            {
                throw new Exception("El empleado pertenece a un area que NO permite ausencia de marcacion. No puede asignarse a un ciclo largo.");
            }

            if (fechaInicioCiclo > fechaDesde)
            {
                throw new Exception("La fecha de inicio del ciclo debe ser anterior o igual a la fecha de inicio de la asignacion.");
            }

            if (TieneCicloActivoSolapado(codempresa, codempleado, fechaDesde, fechaHasta, fechaHasta.AddDays(1)))
            {
                throw new Exception("El empleado ya tiene un ciclo largo activo con fechas solapadas.");
            }

            // Reached only after all three checks pass.
            ServiceLocator.RhCicloLargoEmpleado
                .Agregar(new RhCicloLargoEmpleadoDto
                {
                    Codempresa = codempresa,
                    CodCicloLargo = codCicloLargo,
                    Codempleado = codempleado,
                    FechaInicioCiclo = fechaInicioCiclo,
                    FechaDesde = fechaDesde,
                    FechaHasta = fechaHasta,
                    Activo = activo,
                    Fechainc = fechainc,
                    Usuario = usuario
                }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Elimina la asignación identificada por (empresa, empleado, fecha_desde).
        /// </summary>
        public void Eliminar(int pCodEmpresa, string pCodEmpleado, DateTime pFechaDesde)
            => ServiceLocator.RhCicloLargoEmpleado
                .Eliminar(new RhCicloLargoEmpleadoEliminarInputDto
                {
                    Codempresa = pCodEmpresa,
                    Codempleado = pCodEmpleado,
                    FechaDesde = pFechaDesde
                }).GetAwaiter().GetResult();

        #endregion

        #region Helpers internos

        /// <summary>
        /// A null DTO or a null column list gives an empty table with no columns. Null rows give
        /// the columns but no rows. Each row copies as many values as the shorter of the column
        /// count and its own length. For example, with 3 columns a row of 2 values leaves the third
        /// cell unset, and a row of 4 values drops the last one.
        /// </summary>
        private static DataTable ToDt(RhCicloLargoEmpleadoTablaDto src)
        {
            var dt = new DataTable();
            if (src == null || src.Columnas == null)
            {
                return dt;
            }

            foreach (var c in src.Columnas)
            {
                // Every column is typed object because the cell types are known only after Unwrap.
                dt.Columns.AddDedup(c, typeof(object));
            }
            if (src.Filas == null)
            {
                dt.AcceptChanges();
                return dt;
            }
            foreach (var row in src.Filas)
            {
                var arr = new object[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count && i < row.Count; i++)
                {
                    arr[i] = Unwrap(row[i]);
                }
                dt.Rows.Add(arr);
            }
            // AcceptChanges marks the added rows as unchanged, so the returned table starts with
            // no pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells can arrive as plain objects or as System.Text.Json JsonElement values. Both a C#
        /// null and a JSON null become DBNull.Value, so the DataTable sees one kind of empty value.
        /// </summary>
        private static object Unwrap(object? v)
        {
            if (v == null)
            {
                return DBNull.Value;
            }

            if (v is System.Text.Json.JsonElement elem)
            {
                switch (elem.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return DBNull.Value;
                    case System.Text.Json.JsonValueKind.String:
                        return elem.GetString() ?? string.Empty;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers become long and other numbers become double. For example, 42
                        // yields 42L and 3.5 yields 3.5d; a number outside double's range falls
                        // back to its raw text.
                        if (elem.TryGetInt64(out var l)) return l;
                        if (elem.TryGetDouble(out var d)) return d;
                        return elem.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    // Objects, arrays and any other kinds are kept as their raw JSON text.
                    default:
                        return elem.GetRawText();
                }
            }

            // Values that are not JsonElement pass through unchanged.
            return v;
        }
        #endregion
    }
}
