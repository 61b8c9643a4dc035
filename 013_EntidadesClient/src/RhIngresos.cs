/*
 * Holds one income record in private fields exposed as lowercase properties, and forwards queries
 * and commands to ServiceLocator.RhIngresos, building the DTO each call needs. Each operation has
 * an async method and a blocking wrapper that waits on it. Table-shaped replies are turned into
 * untyped DataTables by ToDt and Unwrap, which map JSON elements to CLR values. Agregar and
 * GuardarAtomico read the current field values, so properties must be set first; AgregarDevolucion
 * sets every field itself, saves, and writes the assigned code back into codingreso.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhIngresos
    {
        /// <summary>
        /// Backing fields for the public properties; AgregarAsync and GuardarAtomicoAsync copy them
        /// into an RhIngresosDto, and AgregarDevolucion overwrites all of them.
        /// </summary>
        private int pcodingreso;
        private int pcodempresa;
        private string pcodempleado;
        private string pcodconcepto;
        private string pdescripcion;
        private double pvalor;
        private int pgravable;
        private int panulado;
        private string pusuario;
        private string pequipo;
        private DateTime pfecha;
        private DateTime pfechainc;
        private int paplicado;
        private string pcodcuenta;

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .ObtenerNumero(new RhIngresosEmpresaInputDto { Codempresa = codempresa })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Both table queries pass the service reply through ToDt, so a null reply or a null column
        /// list becomes an empty DataTable rather than null.
        /// </summary>
        public async Task<DataTable> ObtenerConceptosAsync(int codempresa)
        {
            return ToDt(await ServiceLocator.RhIngresos
                .ObtenerConceptos(new RhIngresosEmpresaInputDto { Codempresa = codempresa })
                .ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerPorEmpleadoAsync(string codempleado, int codempresa)
        {
            return ToDt(await ServiceLocator.RhIngresos
                .ObtenerPorEmpleado(new RhIngresosPorEmpleadoInputDto
                {
                    Codempleado = codempleado,
                    Codempresa = codempresa
                })
                .ConfigureAwait(false));
        }

        public async Task<bool> ExisteConceptoAsync(string codconcepto, int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .ExisteConcepto(new RhIngresosExisteConceptoInputDto
                {
                    Codconcepto = codconcepto,
                    Codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the record with whatever pcodingreso currently holds, unlike GuardarAtomicoAsync,
        /// which always sends zero.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.RhIngresos
                .Agregar(new RhIngresosDto
                {
                    Codingreso = pcodingreso,
                    Codempresa = pcodempresa,
                    Codempleado = pcodempleado,
                    Codconcepto = pcodconcepto,
                    Descripcion = pdescripcion,
                    Valor = pvalor,
                    Gravable = pgravable,
                    Anulado = panulado,
                    Usuario = pusuario,
                    Equipo = pequipo,
                    Fecha = pfecha,
                    Fechainc = pfechainc,
                    Aplicado = paplicado,
                    Codcuenta = pcodcuenta
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Codingreso is forced to 0 regardless of the codingreso property; the assigned code comes
        /// back in the result DTO and is stored on this instance only when called through
        /// AgregarDevolucion.
        /// </summary>
        public async Task<RhIngresosGuardarAtomicoResultDto> GuardarAtomicoAsync()
        {
            return await ServiceLocator.RhIngresos
                .GuardarAtomico(new RhIngresosDto
                {
                    Codingreso = 0,
                    Codempresa = pcodempresa,
                    Codempleado = pcodempleado,
                    Codconcepto = pcodconcepto,
                    Descripcion = pdescripcion,
                    Valor = pvalor,
                    Gravable = pgravable,
                    Anulado = panulado,
                    Usuario = pusuario,
                    Equipo = pequipo,
                    Fecha = pfecha,
                    Fechainc = pfechainc,
                    Aplicado = paplicado,
                    Codcuenta = pcodcuenta
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Anular and Activar send the same input DTO type and differ only in the service method
        /// they call.
        /// </summary>
        public async Task<RhIngresosOperacionResultDto> AnularAsync(int codingreso, int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .Anular(new RhIngresosAnularInputDto
                {
                    Codingreso = codingreso,
                    Codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        public async Task<RhIngresosOperacionResultDto> ActivarAsync(int codingreso, int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .Activar(new RhIngresosAnularInputDto
                {
                    Codingreso = codingreso,
                    Codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        public async Task<double> SumaConceptoAsync(string codempleado, string concepto, int mes, int anio, int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .SumaConcepto(new RhIngresosSumaConceptoInputDto
                {
                    Codempleado = codempleado,
                    Concepto = concepto,
                    Mes = mes,
                    Anio = anio,
                    Codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        public async Task<double> SumaGravableAsync(string codempleado, int mes, int anio, int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .SumaGravable(new RhIngresosSumaGravableInputDto
                {
                    Codempleado = codempleado,
                    Mes = mes,
                    Anio = anio,
                    Codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        public async Task<RhIngresosOperacionResultDto> SembrarConceptosAsync(int codempresa)
        {
            return await ServiceLocator.RhIngresos
                .SembrarConceptos(new RhIngresosEmpresaInputDto { Codempresa = codempresa })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Plain pass-through properties whose names match the DTO fields one-to-one; anything left
        /// unset reaches the DTO as its default, so DateTime fields carry DateTime.MinValue and
        /// strings null.
        /// </summary>
        public int codingreso
        {
            get { return pcodingreso; }
            set { pcodingreso = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string codempleado
        {
            get { return pcodempleado; }
            set { pcodempleado = value; }
        }

        public string codconcepto
        {
            get { return pcodconcepto; }
            set { pcodconcepto = value; }
        }

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public double valor
        {
            get { return pvalor; }
            set { pvalor = value; }
        }

        public int gravable
        {
            get { return pgravable; }
            set { pgravable = value; }
        }

        public int anulado
        {
            get { return panulado; }
            set { panulado = value; }
        }

        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }

        public string equipo
        {
            get { return pequipo; }
            set { pequipo = value; }
        }

        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }

        public DateTime fechainc
        {
            get { return pfechainc; }
            set { pfechainc = value; }
        }

        public int aplicado
        {
            get { return paplicado; }
            set { paplicado = value; }
        }

        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }

        public RhIngresos()
        {
        }

        /// <summary>
        /// Each blocking wrapper waits on its async counterpart with GetAwaiter().GetResult(),
        /// which rethrows the original exception rather than an AggregateException.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            return ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerConceptos(int codempresa)
        {
            return ObtenerConceptosAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerPorEmpleado(string codempleado, int codempresa)
        {
            return ObtenerPorEmpleadoAsync(codempleado, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteConcepto(string codconcepto, int codempresa)
        {
            return ExisteConceptoAsync(codconcepto, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            AgregarAsync().GetAwaiter().GetResult();
        }

        public RhIngresosGuardarAtomicoResultDto GuardarAtomico()
        {
            return GuardarAtomicoAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Registra un ingreso de devolución (concepto DEV por defecto)
        /// y devuelve el código de ingreso asignado.
        /// </summary>
        public int AgregarDevolucion(string codempleado, double valor, DateTime fecha,
            string descripcion, string usuario, int codempresa, string codconcepto = "DEV")
        {
            // Every field is reset before saving, so values set earlier through the properties are
            // discarded; gravable, anulado and aplicado are sent as 0 and codcuenta as empty.
            pcodingreso = 0;
            pcodempresa = codempresa;
            pcodempleado = codempleado ?? "";
            // An explicit null concept falls back to DEV just like the default parameter, but an
            // empty string is kept as empty.
            pcodconcepto = codconcepto ?? "DEV";
            pdescripcion = descripcion ?? "";
            pvalor = valor;
            pgravable = 0;
            panulado = 0;
            pusuario = usuario ?? "";
            // The record is stamped with this machine's name and the current local time as its
            // insertion date, separate from the fecha argument.
            pequipo = Environment.MachineName;
            pfecha = fecha;
            pfechainc = DateTime.Now;
            paplicado = 0;
            pcodcuenta = "";

            // The code exists only after the reply; a null reply or Success false throws, with the
            // failed step and error text from the DTO in the message.
            var dto = GuardarAtomico();
            if (dto == null || !dto.Success)
                throw new Exception("No se pudo registrar el ingreso de devolución: " +
                    (dto == null ? "respuesta nula" : dto.PasoQueFallo + " " + dto.Error));

            // Storing the assigned code back means the codingreso property now returns the new
            // record's code.
            pcodingreso = dto.Codingreso;
            return pcodingreso;
        }

        public RhIngresosOperacionResultDto Anular(int codingreso, int codempresa)
        {
            return AnularAsync(codingreso, codempresa).GetAwaiter().GetResult();
        }

        public RhIngresosOperacionResultDto Activar(int codingreso, int codempresa)
        {
            return ActivarAsync(codingreso, codempresa).GetAwaiter().GetResult();
        }

        public double SumaConcepto(string codempleado, string concepto, int mes, int anio, int codempresa)
        {
            return SumaConceptoAsync(codempleado, concepto, mes, anio, codempresa).GetAwaiter().GetResult();
        }

        public double SumaGravable(string codempleado, int mes, int anio, int codempresa)
        {
            return SumaGravableAsync(codempleado, mes, anio, codempresa).GetAwaiter().GetResult();
        }

        public RhIngresosOperacionResultDto SembrarConceptos(int codempresa)
        {
            return SembrarConceptosAsync(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Marca como aplicada la operación indicada, sin reenviarla.
        /// </summary>
        public static bool ConfirmarOperacionAplicada(string operationId)
        {
            // Returns true whenever MarkApplied returns normally; any exception it raises
            // propagates to the caller instead of yielding false.
            DurableHttpOperationAcknowledger.MarkApplied(operationId);
            return true;
        }

        // ---------- RhIngresosTablaDto -> DataTable ----------

        private static DataTable ToDt(RhIngresosTablaDto src)
        {
            // Every column is typed object, so callers get boxed values rather than typed columns.
            var dt = new DataTable();
            // A null table or a null column list yields an empty DataTable with no columns.
            if (src == null || src.Columnas == null) return dt;

            foreach (var c in src.Columnas)
                dt.Columns.AddDedup(c, typeof(object));

            // With columns but no rows, the schema is still returned, with changes accepted.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }

            foreach (var row in src.Filas)
            {
                var values = new object[dt.Columns.Count];
                // The loop stops at the shorter of column count and row length: for columns
                // [a,b,c], a row [1,"x"] leaves c null in the array, so Rows.Add gives it the
                // column default DBNull, and a row with four values drops the fourth.
                for (int i = 0; i < dt.Columns.Count && i < row.Count; i++)
                    values[i] = Unwrap(row[i]);
                dt.Rows.Add(values);
            }

            // AcceptChanges marks all rows Unchanged, so code that inspects RowState or GetChanges
            // sees no pending edits.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Converts a deserialized cell to a DataTable-friendly value: null and JSON null become
        /// DBNull, strings stay strings, and JSON booleans become bool.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return DBNull.Value;

            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";

                    case JsonValueKind.Number:
                        // Integers come back as long and other numbers as double, so 7 gives 7L
                        // and 7.5 gives 7.5; anything neither accepts falls back to its raw JSON
                        // text.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();

                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Objects and arrays are returned as their raw JSON text rather than nested
                    // structures.
                    default: return je.GetRawText();
                }
            }

            // Values that are not JsonElement pass through unchanged.
            return v;
        }
    }
}
