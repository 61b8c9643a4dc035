/*
 * Wraps accounts-payable plan operations around ServiceLocator.PlanCxP. Agregar sends the instance
 * properties, which describe a purchase, as a PlanCxPDto; most other members take everything as
 * arguments and build an input DTO for one service call. Grouped listings come back as a
 * GalvefenTablaDto of column names and JsonElement cells, which ToDtTipado unwraps into CLR values
 * and typed columns. The static V3 methods pass straight through to the service.
 * RevertirPagoV3Async keeps a process-wide idempotency key per company, origin and payment, so a
 * failed reversal retried later reuses the same key.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class PlanCxP
    {
        // === Propiedades ===
        public int codcompra { get; set; }
        public string tipo { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public int codempresa { get; set; }
        public DateTime fechaCompra { get; set; }
        public int plazo { get; set; }
        public string factura { get; set; } = "";
        public double Retencion { get; set; }
        public double Ncredito { get; set; }
        public double totalfactura { get; set; }
        public double saldofactura { get; set; }
        public int nCuotas { get; set; }
        public string comentario { get; set; } = "";

        // === Métodos ===
        public void Agregar()
        {
            // fechaCompra travels as eight invariant digits, year then month then day, with no
            // time part; AgregarAsync builds the same DTO, so a format change must be made in
            // both.
            var dto = new PlanCxPDto
            {
                tipo = this.tipo,
                codcompra = this.codcompra,
                codproveedor = this.codproveedor,
                codempresa = this.codempresa,
                fechaCompra = this.fechaCompra.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                plazo = this.plazo,
                factura = this.factura,
                Retencion = this.Retencion,
                Ncredito = this.Ncredito,
                totalfactura = this.totalfactura,
                saldofactura = this.saldofactura,
                nCuotas = this.nCuotas,
                comentario = this.comentario
            };

            ServiceLocator.PlanCxP.Agregar(dto).GetAwaiter().GetResult();
        }

        public async Task AgregarAsync()
        {
            var dto = new PlanCxPDto
            {
                tipo = this.tipo,
                codcompra = this.codcompra,
                codproveedor = this.codproveedor,
                codempresa = this.codempresa,
                fechaCompra = this.fechaCompra.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                plazo = this.plazo,
                factura = this.factura,
                Retencion = this.Retencion,
                Ncredito = this.Ncredito,
                totalfactura = this.totalfactura,
                saldofactura = this.saldofactura,
                nCuotas = this.nCuotas,
                comentario = this.comentario
            };

            await ServiceLocator.PlanCxP.Agregar(dto).ConfigureAwait(false);
        }

        // === GalvefenTablaDto (JsonElement) → DataTable ===
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;

            foreach (var col in dto.Columnas)
                dt.Columns.AddDedup(col, typeof(object));

            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            return dt;
        }

        /// <summary>
        /// Returns typed columns via ToDtTipado, and uses codempresaArg and codproveedorArg rather
        /// than the instance properties.
        /// </summary>
        public DataTable ObtenerTodosGrupo(int codempresaArg, string codproveedorArg)
            => ToDtTipado(ServiceLocator.PlanCxP.ObtenerTodosGrupo(codempresaArg, codproveedorArg).GetAwaiter().GetResult());

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosGrupoAsync(int codempresaArg, string codproveedorArg)
            => ToDtTipado(await ServiceLocator.PlanCxP.ObtenerTodosGrupo(codempresaArg, codproveedorArg).ConfigureAwait(false));

        // Crea DataColumns string u object a partir de los valores reales.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            // The column count comes from Columnas; a row with fewer cells leaves the rest null,
            // and cells beyond nCols are dropped.
            int nCols = src.Columnas.Count;

            // Desempacar filas primero para inferir tipo de cada columna
            var filasData = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var vals = new object[nCols];
                for (int i = 0; i < nCols && i < fila.Count; i++)
                    vals[i] = Unwrap(fila[i]);
                filasData.Add(vals);
            }

            // Primer valor no-null determina el tipo; sin valor → string
            for (int i = 0; i < nCols; i++)
            {
                bool hasData = false;
                bool isText = false;

                // Only the first non-null value in a column is inspected. A string makes the
                // column string; anything else Unwrap returns (a long, double, bool or DateTime)
                // makes it object; a column holding only nulls becomes string. For cells [null,
                // 12, "x"] the first non-null value is 12, so the column is object.
                foreach (var vals in filasData)
                {
                    if (vals[i] == null) continue;
                    hasData = true;
                    isText = vals[i] is string;
                    break;
                }

                dt.Columns.AddDedup(src.Columnas[i], (!hasData || isText) ? typeof(string) : typeof(object));
            }

            // Poblar filas
            foreach (var vals in filasData)
            {
                var row = dt.NewRow();
                for (int i = 0; i < nCols; i++)
                    row[i] = vals[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            // Marks every added row Unchanged, so the table starts with no pending changes for
            // callers that track row state.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v == null) return null;

            // JSON strings that parse as a date come back as DateTime and all other strings as
            // string. Numbers prefer long, then double, then raw text. True, false and null map
            // directly. Objects, arrays and any value that is not a JsonElement are returned
            // unchanged.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = je.GetString();
                        if (je.TryGetDateTime(out var d)) return d;
                        return s;

                    case System.Text.Json.JsonValueKind.Number:
                        // A value such as 12 becomes long 12, while 12.5 fails TryGetInt64 and
                        // becomes double 12.5.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double dbl)) return dbl;
                        return je.GetRawText();

                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                }
            }

            return v;
        }

        /// <summary>
        /// The blocking form tags the request with origen "PAGO", while PagoPlanificadoAsync sends
        /// "PAGOMP", so switching between them changes what the server receives.
        /// </summary>
        public void PagoPlanificado(string tipodoc, double cuota, int codpago, int codcompraArg, int codpagoDet, int codempresaArg)
        {
            ServiceLocator.PlanCxP.PagoPlanificado(new PlanCxPPagoPlanificadoInputDto
            {
                codempresa = codempresaArg,
                tipodoc = tipodoc,
                codcompra = codcompraArg,
                cuota = cuota,
                codpago = codpago,
                codpagoDet = codpagoDet,
                origen = "PAGO"
            }).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task PagoPlanificadoAsync(string tipodoc, double cuota, int codpago, int codcompraArg, int codpagoDet, int codempresaArg)
        {
            await ServiceLocator.PlanCxP.PagoPlanificado(new PlanCxPPagoPlanificadoInputDto
            {
                codempresa = codempresaArg,
                tipodoc = tipodoc,
                codcompra = codcompraArg,
                cuota = cuota,
                codpago = codpago,
                codpagoDet = codpagoDet,
                origen = "PAGOMP"
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates to the blocking PagoPlanificado, so it also sends origen "PAGO" and adds
        /// nothing beyond that call.
        /// </summary>
        public void PagoPlanificadoConTrans(string tipodoc, double cuota, int codpago, int codcompraArg, int codpagoDet, int codempresaArg)
        {
            PagoPlanificado(tipodoc, cuota, codpago, codcompraArg, codpagoDet, codempresaArg);
        }

        /// <summary>
        /// The blocking edit calls PagoPlanificadoEdit on the service, while
        /// PagoPlanificadoEditAsync goes through RevertirPagoV3Async with origin "PAGOMP", so the
        /// two forms reach different service operations.
        /// </summary>
        public void PagoPlanificadoEdit(int codempresaArg, int codpago)
        {
            ServiceLocator.PlanCxP.PagoPlanificadoEdit(codempresaArg, codpago).GetAwaiter().GetResult();
        }

        public async System.Threading.Tasks.Task PagoPlanificadoEditAsync(int codempresaArg, int codpago)
        {
            await RevertirPagoV3Async(codempresaArg, codpago, "PAGOMP").ConfigureAwait(false);
        }

        public void Anular(string estado, string tipoArg, int compra, int codempresaArg)
        {
            ServiceLocator.PlanCxP.Anular(new PlanCxPAnularInputDto
            {
                estado = estado,
                tipo = tipoArg,
                compra = compra,
                codempresa = codempresaArg
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task without awaiting it, so exceptions surface where the caller
        /// awaits; AnularLegacyAsync sends the same input but awaits it with ConfigureAwait(false).
        /// </summary>
        public System.Threading.Tasks.Task AnularAsync(string estado, string tipoArg, int compra, int codempresaArg)
        {
            return ServiceLocator.PlanCxP.Anular(new PlanCxPAnularInputDto
            {
                estado = estado,
                tipo = tipoArg,
                compra = compra,
                codempresa = codempresaArg
            });
        }

        public async System.Threading.Tasks.Task AnularLegacyAsync(string estado, string tipoArg, int compra, int codempresaArg)
        {
            await ServiceLocator.PlanCxP.Anular(new PlanCxPAnularInputDto
            {
                estado = estado,
                tipo = tipoArg,
                compra = compra,
                codempresa = codempresaArg
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Static: the input DTO carries everything, and no instance state is read.
        /// </summary>
        public static async System.Threading.Tasks.Task<PlanCxPAtomicoResultDto> AgregarAtomicoAsync(PlanCxPAtomicoInputDto input)
            => await ServiceLocator.PlanCxP.AgregarPlanCxPAtomicoAsync(input).ConfigureAwait(false);

        public static PlanCxPAtomicoResultDto AgregarAtomico(PlanCxPAtomicoInputDto input)
            => ServiceLocator.PlanCxP.AgregarPlanCxPAtomicoAsync(input).GetAwaiter().GetResult();

        // ════════════════════════════════════════════
        // FLUJO EDITABLE/PARCIAL V3
        // ════════════════════════════════════════════

        public static System.Threading.Tasks.Task<PlanCxPResultadoV3Dto> GuardarLoteV3Async(
            PlanCxPGuardarLoteV3InputDto input)
            => ServiceLocator.PlanCxP.GuardarLoteV3Async(input);

        /// <summary>
        /// The V3 members are static pass-throughs that return the service task as is; results and
        /// errors come only from the service.
        /// </summary>
        public static System.Threading.Tasks.Task<PlanCxPEdicionV3Dto> ObtenerEdicionV3Async(
            string tipo, int codcompra, int codempresa)
            => ServiceLocator.PlanCxP.ObtenerEdicionV3Async(tipo, codcompra, codempresa);

        public static System.Threading.Tasks.Task<PlanCxPResultadoV3Dto> ModificarPendientesV3Async(
            PlanCxPModificarPendientesV3InputDto input)
            => ServiceLocator.PlanCxP.ModificarPendientesV3Async(input);

        public static System.Threading.Tasks.Task<PlanCxPResultadoV3Dto> SincronizarPagoV3Async(
            PlanCxPSincronizarPagoV3InputDto input)
            => ServiceLocator.PlanCxP.SincronizarPagoV3Async(input);

        /// <summary>
        /// Shared by all callers in the process and keyed by operation text with ordinal
        /// comparison; an entry stays until its reversal succeeds.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> ClavesReversionV3
            = new System.Collections.Concurrent.ConcurrentDictionary<string, string>(
                StringComparer.Ordinal);

        // La clave de idempotencia es determinista por pago y se retira
        // solamente despues de una respuesta exitosa.
        public static async System.Threading.Tasks.Task RevertirPagoV3Async(
            int codempresa, int codpago, string origen)
        {
            // Normalising origen first makes " pagomp " and "PAGOMP" map to one operation;
            // codempresa 3 with codpago 42 gives the invariant key text "3:PAGOMP:42".
            origen = (origen ?? "").Trim().ToUpperInvariant();
            string operacion = codempresa.ToString(CultureInfo.InvariantCulture) + ":"
                + origen + ":" + codpago.ToString(CultureInfo.InvariantCulture);
            // When an earlier attempt for the same operation threw, GetOrAdd returns the existing
            // key, so the retry sends the same idempotency key instead of a new one.
            string clave = ClavesReversionV3.GetOrAdd(operacion, _ => IdempotencyKeyHelper.NewKey());

            await ServiceLocator.PlanCxP.SincronizarPagoV3Async(new PlanCxPSincronizarPagoV3InputDto
                {
                    CodEmpresa = codempresa,
                    CodPago = codpago,
                    Origen = origen,
                    ClaveIdempotencia = clave,
                }).ConfigureAwait(false);

            // Reached only if the service call did not throw; the stored value is compared with
            // the key that was sent, so an entry replaced by another caller in the meantime is not
            // removed.
            if (ClavesReversionV3.TryGetValue(operacion, out string actual)
                && string.Equals(actual, clave, StringComparison.Ordinal))
            {
                ClavesReversionV3.TryRemove(operacion, out _);
            }
        }
    }
}
