/*
 * Runs article requisition searches through BusquedaSeguraApiClient, either by supplier code or by
 * a text string, in async and blocking forms. The caller's SQL filter text is never sent.
 * SoloActivos only looks in it for the art.estado='A' predicate and passes the result on as a
 * flag. For example, "where art.estado='A'" and "ART . ESTADO = ''A''" match, "part.estado='A'"
 * fails for lack of a word boundary, and "art.estado='I'" fails. ToDt and Unwrap turn a
 * GalvefenTablaDto into a DataTable whose columns are all typed object.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ArticuloRequisicion
    {
        /// <summary>
        /// Each call builds a new BusquedaSeguraApiClient with a null argument. PorCadena false
        /// marks a search by supplier, and a null codprov1 is sent as empty.
        /// </summary>
        public Task<DataTable> ObtenerConsultaAsync(int codempresa, string codprov1, string strsql)
            => new BusquedaSeguraApiClient(null).ObtenerArticuloRequisicionAsync(new ArticuloRequisicionBusquedaSeguraInputDto
            {
                Codempresa = codempresa,
                Codproveedor = codprov1 ?? "",
                PorCadena = false,
                SoloActivos = SoloActivos(strsql),
            });

        /// <summary>
        /// PorCadena true selects a search by the text in Cadena, with null sent as empty.
        /// </summary>
        public Task<DataTable> ObtenerConsultaCadenaAsync(int codempresa, string cadena, string strsql)
            => new BusquedaSeguraApiClient(null).ObtenerArticuloRequisicionAsync(new ArticuloRequisicionBusquedaSeguraInputDto
            {
                Codempresa = codempresa,
                Cadena = cadena ?? "",
                PorCadena = true,
                SoloActivos = SoloActivos(strsql),
            });

        public ArticuloRequisicion()
        {
        }

        // ------------------------------------------------------------
        // FACHADA SYNC → sobre BusquedaSeguraApiClient.
        // ------------------------------------------------------------
        public DataTable ObtenerConsulta(int codempresa, string codprov1, string strsql)
            => new BusquedaSeguraApiClient(null).ObtenerArticuloRequisicion(new ArticuloRequisicionBusquedaSeguraInputDto
            {
                Codempresa = codempresa,
                Codproveedor = codprov1 ?? "",
                PorCadena = false,
                SoloActivos = SoloActivos(strsql),
            });

        public DataTable ObtenerConsultaCadena(int codempresa, string cadena, string strsql)
            => new BusquedaSeguraApiClient(null).ObtenerArticuloRequisicion(new ArticuloRequisicionBusquedaSeguraInputDto
            {
                Codempresa = codempresa,
                Cadena = cadena ?? "",
                PorCadena = true,
                SoloActivos = SoloActivos(strsql),
            });

        // Replica el predicado SQL legacy: el filtro de estado incluye el
        // literal `art.estado='A'` (con comillas simples o dobladas). El
        // backend no puede parsear el SQL libre, así que se detecta acá y
        // se manda por separado.
        internal static bool SoloActivos(string filtro) =>
            !string.IsNullOrWhiteSpace(filtro)
            && Regex.IsMatch(filtro, @"\bart\s*\.\s*estado\s*=\s*'{1,2}A'{1,2}", RegexOptions.IgnoreCase);

        // ---------------- Helpers ----------------
        private static DataTable ToDt(GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // Every column is typed object, so cells keep the type Unwrap gives them. Cells past
            // the column count are dropped, and columns a short row does not reach stay DBNull.
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                for (int c = 0; c < row.Count && c < dt.Columns.Count; c++)
                    dr[c] = Unwrap(row[c]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// ISO 8601 date strings become DateTime and other strings stay strings. Integers that fit
        /// 64 bits become long; other numbers become double, or raw text if neither fits. Booleans
        /// and null map directly. Arrays and objects match no case and come back as the JsonElement
        /// itself, as does any non-JSON value.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.String:
                        string sVal = el.GetString()!;
                        if (el.TryGetDateTime(out var dtVal)) return dtVal;
                        return sVal;
                    case JsonValueKind.Number:
                        if (el.TryGetInt64(out long l)) return l;
                        if (el.TryGetDouble(out double d)) return d;
                        return el.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                }
            }
            return v;
        }
    }
}
