/*
 * Client-side facade over the bank-statement batch service obtained from ServiceLocator. It turns
 * loose arguments into request DTOs, replacing null strings with empty ones. It turns table DTOs
 * coming back into DataTable objects. The save entry point is a chain of GuardarLoteAtomicoAsync
 * overloads, each filling the next optional argument with a default until the sixteen-argument
 * version builds and sends one GuardarLoteExtractoInputDto. Every synchronous method blocks on its
 * async counterpart. Cancellation comes in two shapes: AnularLoteAsync throws on failure, and
 * AnularLoteAtomicoAsync returns a failure receipt instead.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>Facade del cliente hacia la API de lotes de extracto bancario.</summary>
    public class ExtractoBancarioLote
    {
        /// <summary>
        /// One-character status codes for a batch: 'A' for active and 'I' for annulled.
        /// </summary>
        public const char ESTADO_ACTIVO = 'A';
        public const char ESTADO_ANULADO = 'I';

        /// <summary>
        /// Sends only the header. The detail rows must follow in a separate
        /// AgregarDetalleBatchAsync call with the lote number returned here.
        /// </summary>
        [Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomicoAsync.")]
        public async Task<int> CrearLoteAsync(int codempresa, string codctabco, char tipobanco,
            int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas, int filasok,
            int filaserror, string usuario)
        {
            // The char tipobanco is sent as a one-character string, and null strings become empty
            // ones so the DTO never carries nulls.
            var res = await ServiceLocator.ExtractoBancarioLote.CrearLote(new CrearLoteInputDto
            {
                codempresa = codempresa, codctabco = codctabco ?? "", tipobanco = tipobanco.ToString(),
                codplantilla = codplantilla, nombrearchivo = nombrearchivo ?? "", hasharchivo = hasharchivo ?? "",
                totalfilas = totalfilas, filasok = filasok, filaserror = filaserror, usuario = usuario ?? ""
            }).ConfigureAwait(false);
            // A null response or a missing codlote both yield 0. AgregarDetalleBatchAsync treats 0
            // as "no batch" and sends nothing.
            return res?.codlote ?? 0;
        }

        [Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomicoAsync.")]
        public async Task AgregarDetalleBatchAsync(int codlote, List<DetalleItem> filas)
        {
            // A non-positive lote number, or a null or empty row list, returns without any call to
            // the service.
            if (codlote <= 0 || filas == null || filas.Count == 0) return;
            var input = new AgregarDetalleBatchInputDto { codlote = codlote };
            // The DetalleItem to ExtractoDetalleItemDto mapping here is the same field-by-field
            // copy used in the atomic save, including operacion going from char to string.
            foreach (var f in filas)
                input.filas.Add(new ExtractoDetalleItemDto
                {
                    nrofila = f.nrofila, fechamov = f.fechamov, documento = f.documento ?? "",
                    documentoprimario = f.documentoprimario ?? "", documentoalterno = f.documentoalterno ?? "",
                    descripcion = f.descripcion ?? "", operacion = f.operacion.ToString(),
                    codtipo = f.codtipo ?? "", tipocrudo = f.tipocrudo ?? "", codigocrudo = f.codigocrudo ?? "",
                    monto = f.monto, saldo = f.saldo, hashfila = f.hashfila ?? "", errorparseo = f.errorparseo ?? ""
                });
            await ServiceLocator.ExtractoBancarioLote.AgregarDetalleBatch(input).ConfigureAwait(false);
        }

        /// <summary>Guarda cabecera, detalles TX1, submatches TX2 y adjunto crudo UNA SOLA VEZ.</summary>
        public Task<GuardarLoteExtractoResultDto> GuardarLoteAtomicoAsync(int codempresa, string codctabco,
            char tipobanco, int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas,
            int filasok, int filaserror, string usuario, List<DetalleItem> filas)
            => GuardarLoteAtomicoAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo,
                hasharchivo, totalfilas, filasok, filaserror, usuario, filas, "", null, null);

        /// <summary>Version canonica con idempotencyKey client-side y contexto minimo del adjunto.</summary>
        public Task<GuardarLoteExtractoResultDto> GuardarLoteAtomicoAsync(int codempresa, string codctabco,
            char tipobanco, int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas,
            int filasok, int filaserror, string usuario, List<DetalleItem> filas,
            string idempotencyKey, ExtractoArchivoContextoDto contexto,
            List<ExtractoMovimientoMatchDto> matches)
            => GuardarLoteAtomicoAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo,
                hasharchivo, totalfilas, filasok, filaserror, usuario, filas, idempotencyKey, contexto, matches, null);

        /// <summary>
        /// Version que ademas sube el archivo CRUDO (bytes originales se guardan sin
        /// modificacion en el servidor). Usada por el formulario de import. El
        /// idempotencyKey(SHA256(bytes crudos)) garantiza dedup por contenido.
        /// </summary>
        public Task<GuardarLoteExtractoResultDto> GuardarLoteAtomicoAsync(int codempresa, string codctabco,
            char tipobanco, int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas,
            int filasok, int filaserror, string usuario, List<DetalleItem> filas,
            string idempotencyKey, ExtractoArchivoContextoDto contexto,
            List<ExtractoMovimientoMatchDto> matches, byte[] archivoOriginal)
            => GuardarLoteAtomicoAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo,
                hasharchivo, totalfilas, filasok, filaserror, usuario, filas, idempotencyKey, contexto,
                matches, archivoOriginal, 0);

        /// <summary>Version canonica con reemplazo del lote previo del mismo adjunto dentro de la misma transaccion.</summary>
        public async Task<GuardarLoteExtractoResultDto> GuardarLoteAtomicoAsync(int codempresa, string codctabco,
            char tipobanco, int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas,
            int filasok, int filaserror, string usuario, List<DetalleItem> filas,
            string idempotencyKey, ExtractoArchivoContextoDto contexto,
            List<ExtractoMovimientoMatchDto> matches, byte[] archivoOriginal, int codloteReemplazar)
        {
            // Builds the single request that carries header, rows, matches, raw file, attachment
            // context and replacement target together. The service gets everything in one call
            // instead of a header call followed by detail calls. Null key, context and file become
            // an empty string, a new context and a zero-length array.
            var input = new GuardarLoteExtractoInputDto
            {
                IdempotencyKey = idempotencyKey ?? "",
                contexto = contexto ?? new ExtractoArchivoContextoDto(),
                archivoOriginal = archivoOriginal == null ? new byte[0] : (byte[])archivoOriginal.Clone(),
                codlotereemplazar = codloteReemplazar,
                lote = new CrearLoteInputDto
                {
                    codempresa = codempresa, codctabco = codctabco ?? "", tipobanco = tipobanco.ToString(),
                    codplantilla = codplantilla, nombrearchivo = nombrearchivo ?? "", hasharchivo = hasharchivo ?? "",
                    totalfilas = totalfilas, filasok = filasok, filaserror = filaserror, usuario = usuario ?? ""
                }
            };
            // A null row list just leaves input.filas as the DTO created it, so a header-only save
            // is still sent.
            if (filas != null)
                foreach (var f in filas)
                    input.filas.Add(new ExtractoDetalleItemDto
                    {
                        nrofila = f.nrofila, fechamov = f.fechamov, documento = f.documento ?? "",
                        documentoprimario = f.documentoprimario ?? "", documentoalterno = f.documentoalterno ?? "",
                        descripcion = f.descripcion ?? "", operacion = f.operacion.ToString(),
                        codtipo = f.codtipo ?? "", tipocrudo = f.tipocrudo ?? "", codigocrudo = f.codigocrudo ?? "",
                        monto = f.monto, saldo = f.saldo, hashfila = f.hashfila ?? "", errorparseo = f.errorparseo ?? ""
                    });
            // Match DTOs are added as the same instances the caller passed, without copying. Rows,
            // by contrast, are rebuilt from DetalleItem.
            if (matches != null)
                input.matches.AddRange(matches);
            // The service result is handed back as-is. Callers must inspect Success and Error
            // rather than expect an exception for business failures.
            var res = await ServiceLocator.ExtractoBancarioLote.GuardarLoteAtomico(input).ConfigureAwait(false);
            // A null reply becomes a failed result with an explanatory Error. Callers can always
            // read Success without a null check.
            return res ?? new GuardarLoteExtractoResultDto { Success = false, Error = "Respuesta nula del servidor." };
        }

        /// <summary>
        /// Null account or hash are sent as empty strings.
        /// </summary>
        public async Task<bool> ExisteArchivoHashAsync(int codempresa, string codctabco, string hasharchivo)
            => await ServiceLocator.ExtractoBancarioLote
                .ExisteArchivoHash(codempresa, codctabco ?? "", hasharchivo ?? "").ConfigureAwait(false);

        /// <summary>
        /// Unlike the other methods, codctabco is passed through without replacing null.
        /// </summary>
        public async Task<DataTable> ObtenerLotesAsync(int codempresa, string codctabco, char tipobanco,
            DateTime desde, DateTime hasta, bool incluirAnulados)
        {
            // Dates and the incluirAnulados flag go to the service unchanged. Any filtering of
            // annulled batches happens there.
            var t = await ServiceLocator.ExtractoBancarioLote.ObtenerLotes(new ObtenerLotesFiltroDto
            {
                codempresa = codempresa, codctabco = codctabco, tipobanco = tipobanco.ToString(),
                desde = desde, hasta = hasta, incluirAnulados = incluirAnulados
            }).ConfigureAwait(false);
            // The returned DataTable has one object-typed column per server column, with JSON
            // values already converted by Unwrap.
            return TablaToDt(t);
        }

        /// <summary>
        /// The company is not a parameter; it comes from ExtractoContext.CodEmpresa. Only the lote
        /// number identifies the request.
        /// </summary>
        public async Task<DataTable> ObtenerDetalleLoteAsync(int codlote)
        {
            var t = await ServiceLocator.ExtractoBancarioLote.ObtenerDetalleLote(codlote, ExtractoContext.CodEmpresa).ConfigureAwait(false);
            return TablaToDt(t);
        }

        /// <summary>
        /// A non-positive lote number is ignored silently rather than reported.
        /// </summary>
        public async Task AnularLoteAsync(int codlote)
        {
            if (codlote <= 0) return;
            // No IdempotencyKey is set here, unlike AnularLoteAtomicoAsync, and the company again
            // comes from ExtractoContext.CodEmpresa.
            var result = await ServiceLocator.ExtractoBancarioLote
                .AnularLoteAtomico(new AnularLoteExtractoInputDto
                {
                    codlote = codlote,
                    codempresa = ExtractoContext.CodEmpresa
                }).ConfigureAwait(false);
            // Turns the receipt into an exception. Both a null receipt and Success false throw
            // InvalidOperationException, using the server's Error text when present.
            if (result == null || !result.Success)
                throw new System.InvalidOperationException(result?.Error ?? "No se pudo anular el lote de extracto.");
        }

        // Sync wrappers

        [Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomico.")]
        public int CrearLote(int codempresa, string codctabco, char tipobanco, int codplantilla,
            string nombrearchivo, string hasharchivo, int totalfilas, int filasok, int filaserror, string usuario)
            => CrearLoteAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo, hasharchivo,
                totalfilas, filasok, filaserror, usuario).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking wrappers use GetAwaiter().GetResult(). The calling thread waits, and an
        /// exception from the async method surfaces directly, not wrapped in an AggregateException.
        /// </summary>
        [Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomico.")]
        public void AgregarDetalleBatch(int codlote, List<DetalleItem> filas)
            => AgregarDetalleBatchAsync(codlote, filas).GetAwaiter().GetResult();

        /// <summary>
        /// Shortest synchronous save: no idempotency key, context, matches, raw file or
        /// replacement. It runs through the same async overload chain.
        /// </summary>
        public GuardarLoteExtractoResultDto GuardarLoteAtomico(int codempresa, string codctabco, char tipobanco,
            int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas, int filasok,
            int filaserror, string usuario, List<DetalleItem> filas)
            => GuardarLoteAtomicoAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo, hasharchivo,
                totalfilas, filasok, filaserror, usuario, filas).GetAwaiter().GetResult();

        public GuardarLoteExtractoResultDto GuardarLoteAtomico(int codempresa, string codctabco, char tipobanco,
            int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas, int filasok,
            int filaserror, string usuario, List<DetalleItem> filas,
            string idempotencyKey, ExtractoArchivoContextoDto contexto, List<ExtractoMovimientoMatchDto> matches)
            => GuardarLoteAtomicoAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo,
                hasharchivo, totalfilas, filasok, filaserror, usuario, filas, idempotencyKey, contexto, matches, null)
               .GetAwaiter().GetResult();

        /// <summary>
        /// Goes through the sixteen-argument synchronous overload with codloteReemplazar 0, meaning
        /// no prior batch is replaced.
        /// </summary>
        public GuardarLoteExtractoResultDto GuardarLoteAtomico(int codempresa, string codctabco, char tipobanco,
            int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas, int filasok,
            int filaserror, string usuario, List<DetalleItem> filas,
            string idempotencyKey, ExtractoArchivoContextoDto contexto, List<ExtractoMovimientoMatchDto> matches,
            byte[] archivoOriginal)
            => GuardarLoteAtomico(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo, hasharchivo,
                totalfilas, filasok, filaserror, usuario, filas, idempotencyKey, contexto, matches, archivoOriginal, 0);

        /// <summary>
        /// Full synchronous form. codloteReemplazar is forwarded as given, so a non-zero value asks
        /// the service to replace that batch in the same save.
        /// </summary>
        public GuardarLoteExtractoResultDto GuardarLoteAtomico(int codempresa, string codctabco, char tipobanco,
            int codplantilla, string nombrearchivo, string hasharchivo, int totalfilas, int filasok,
            int filaserror, string usuario, List<DetalleItem> filas,
            string idempotencyKey, ExtractoArchivoContextoDto contexto, List<ExtractoMovimientoMatchDto> matches,
            byte[] archivoOriginal, int codloteReemplazar)
            => GuardarLoteAtomicoAsync(codempresa, codctabco, tipobanco, codplantilla, nombrearchivo, hasharchivo,
                totalfilas, filasok, filaserror, usuario, filas, idempotencyKey, contexto, matches, archivoOriginal,
                codloteReemplazar)
               .GetAwaiter().GetResult();

        public bool ExisteArchivoHash(int codempresa, string codctabco, string hasharchivo)
            => ExisteArchivoHashAsync(codempresa, codctabco, hasharchivo).GetAwaiter().GetResult();

        public DataTable ObtenerLotes(int codempresa, string codctabco, char tipobanco,
            DateTime desde, DateTime hasta, bool incluirAnulados)
            => ObtenerLotesAsync(codempresa, codctabco, tipobanco, desde, hasta, incluirAnulados)
               .GetAwaiter().GetResult();

        /// <summary>
        /// Blocks on ObtenerDetalleLoteAsync, so it also takes the company from
        /// ExtractoContext.CodEmpresa.
        /// </summary>
        public DataTable ObtenerDetalleLote(int codlote)
            => ObtenerDetalleLoteAsync(codlote).GetAwaiter().GetResult();

        /// <summary>
        /// Blocks on AnularLoteAsync and keeps its behaviour: it throws on failure and does nothing
        /// for a lote number of 0 or less.
        /// </summary>
        public void AnularLote(int codlote)
            => AnularLoteAsync(codlote).GetAwaiter().GetResult();

        /// <summary>
        /// Receipt-returning cancellation. Bad input and a missing server reply become failed
        /// receipts with PasoQueFallo set, instead of exceptions.
        /// </summary>
        public async Task<AnularLoteExtractoResultDto> AnularLoteAtomicoAsync(int codlote, int codempresa,
            string idempotencyKey)
        {
            // Validation happens locally, so a lote number such as 0 or -3 never reaches the
            // service.
            if (codlote <= 0)
                return new AnularLoteExtractoResultDto
                {
                    Success = false,
                    PasoQueFallo = "validacion",
                    Error = "El lote a anular no es válido."
                };
            // The company must be explicit here, unlike AnularLoteAsync, which reads it from
            // ExtractoContext.
            if (codempresa <= 0)
                return new AnularLoteExtractoResultDto
                {
                    Success = false,
                    PasoQueFallo = "validacion",
                    Error = "La empresa es obligatoria."
                };

            // A null idempotency key is sent as an empty string.
            var result = await ServiceLocator.ExtractoBancarioLote
                .AnularLoteAtomico(new AnularLoteExtractoInputDto
                {
                    codlote = codlote,
                    codempresa = codempresa,
                    IdempotencyKey = idempotencyKey ?? ""
                }).ConfigureAwait(false);
            // PasoQueFallo "respuesta" separates a missing server reply from the local
            // "validacion" failures above.
            return result ?? new AnularLoteExtractoResultDto
            {
                Success = false,
                PasoQueFallo = "respuesta",
                Error = "El servidor no devolvió un recibo de anulación."
            };
        }

        /// <summary>
        /// Rebuilds a DataTable from the column-name list and row-value lists of the DTO. A null
        /// DTO gives an empty table with no columns.
        /// </summary>
        private static DataTable TablaToDt(ExtractoBancarioLoteTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var col in t.Columnas)
                dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = dt.NewRow();
                // The loop stops at the shorter of column count and row length. In a three-column
                // table, a two-value row leaves the third cell DBNull. A four-value row drops its
                // last value.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every added row as Unchanged, so callers inspecting row state or calling
            // GetChanges see no pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Normaliza el JsonElement del DTO a un valor nativo para DataTable.</summary>
        private static object Unwrap(object v)
        {
            // Values that are not JsonElement, such as ones already deserialized to CLR types,
            // pass through unchanged.
            if (v is null) return null;
            if (v is System.Text.Json.JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null:
                        return null;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // Integers are tried first, so 42 becomes a long and 42.5 becomes a double. A
                    // number that fits neither falls back to its raw JSON text.
                    case System.Text.Json.JsonValueKind.Number:
                        if (e.TryGetInt64(out var l)) return l;
                        if (e.TryGetDouble(out var d)) return d;
                        return e.GetRawText();
                    // Any string that System.Text.Json can parse as an ISO 8601 date or time
                    // becomes a DateTime. Text such as "ABC" stays a string.
                    case System.Text.Json.JsonValueKind.String:
                        if (e.TryGetDateTime(out var dt)) return dt;
                        return e.GetString();
                    // Arrays and objects are not expanded; the cell receives their raw JSON text.
                    default:
                        return e.GetRawText();
                }
            }
            return v;
        }

        // DTO rico del detalle
        public class DetalleItem
        {
            public int nrofila { get; set; }
            public DateTime fechamov { get; set; }
            public string documento { get; set; }
            public string documentoprimario { get; set; }
            public string documentoalterno { get; set; }
            public string descripcion { get; set; }
            /// <summary>
            /// Single character for the operation type. It is sent to the service as a
            /// one-character string.
            /// </summary>
            public char operacion { get; set; }
            public string codtipo { get; set; }
            public string tipocrudo { get; set; }
            public string codigocrudo { get; set; }
            /// <summary>
            /// Amount and balance are decimal on the client and are copied unchanged into the
            /// detail DTO.
            /// </summary>
            public decimal monto { get; set; }
            public decimal saldo { get; set; }
            public string hashfila { get; set; }
            public string errorparseo { get; set; }
        }
    }
}
