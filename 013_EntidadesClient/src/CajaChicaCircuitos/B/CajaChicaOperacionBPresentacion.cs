/*
 * Builds the DataTables and validation messages for three caja chica screens: replenishment of
 * eligible expenses, the replenishment batch history with its detail, and cash closings. In the
 * replenishment flow, TablaElegibles fills the grid, Marcar runs as the user ticks rows, Total
 * gives the running sum, and Lineas turns ticked rows into request lines, for which Huella
 * produces a content-based key. The column-name constants link these methods, so a renamed column
 * must be changed through them. For closings, LeerImporte parses typed amounts into nullable
 * decimals before ValidarCierre checks them.
 */
using Entidades.Contracts.CajaChicaCircuitos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Entidades.Client.CajaChicaCircuitos.B
{
    /// <summary>
    /// Logica PURA (sin ADO.NET, sin UI) del lado cliente de la Operacion B, para que sea
    /// testeable sin levantar formularios.
    /// </summary>
    public static class CajaChicaOperacionBPresentacion
    {
        // -------- Pantalla de reposicion: tabla de gastos elegibles --------

        public static DataTable TablaElegibles(IEnumerable<CajaChicaGastoElegibleDto> gastos)
        {
            var t = new DataTable("GastosElegibles");
            // Only the four columns named by constants are read back by Marcar, Total and Lineas;
            // the rest are display-only.
            t.Columns.Add(ColAplicar, typeof(bool));
            t.Columns.Add(ColMontoAplicar, typeof(decimal));
            t.Columns.Add(ColCodmovimiento, typeof(int));
            t.Columns.Add("Fecha", typeof(DateTime));
            t.Columns.Add("Naturaleza", typeof(string));
            t.Columns.Add("Descripcion", typeof(string));
            t.Columns.Add("Documento", typeof(string));
            t.Columns.Add("Beneficiario", typeof(string));
            t.Columns.Add("MontoNeto", typeof(decimal));
            t.Columns.Add("MontoRepuesto", typeof(decimal));
            t.Columns.Add(ColPendiente, typeof(decimal));
            t.Columns.Add("Sustento", typeof(string));

            // A null list gives an empty table that still has all its columns.
            foreach (var g in gastos ?? Enumerable.Empty<CajaChicaGastoElegibleDto>())
            {
                // Every row starts unticked with 0 to apply, so Total stays 0 until Marcar runs.
                // Sustento joins type and reference with a space and trims the result, so
                // "FACTURA" and "001-5" give "FACTURA 001-5", and a null type with "X" gives just
                // "X".
                t.Rows.Add(
                    false,
                    0m,
                    g.Codmovimiento,
                    g.Fecha,
                    g.Naturaleza,
                    g.Descripcion,
                    g.Documento,
                    g.Beneficiario,
                    g.MontoNeto,
                    g.MontoRepuesto,
                    g.MontoPendiente,
                    (g.SustentoTipo + " " + g.SustentoReferencia).Trim());
            }

            return t;
        }

        /// <summary>
        /// These names are shared by the table builder and the readers, which cast cells directly,
        /// so a mismatch here fails at runtime instead of at compile time.
        /// </summary>
        public const string ColAplicar = "Aplicar";
        public const string ColMontoAplicar = "MontoAplicar";
        public const string ColPendiente = "MontoPendiente";
        public const string ColCodmovimiento = "Codmovimiento";

        /// <summary>
        /// Marcar/desmarcar una fila ya propaga su pendiente completo a
        /// <c>MontoAplicar</c> (y lo anula al desmarcar): la operacion comun -- reponer el
        /// pendiente entero de un gasto -- queda en un solo clic, sin perder la opcion de
        /// editar el monto a mano despues.
        /// </summary>
        public static void Marcar(DataRow fila, bool aplicar)
        {
            // Unticking writes 0 rather than DBNull, so Total and Lineas find a decimal after this
            // call. Ticking copies the whole pending amount, e.g. pending 150.00 gives
            // MontoAplicar 150.00.
            fila[ColAplicar] = aplicar;
            fila[ColMontoAplicar] = aplicar ? (decimal)fila[ColPendiente] : 0m;
        }

        public static decimal Total(DataTable t)
        {
            // A null table sums to 0.
            if (t == null)
            {
                return 0m;
            }
            // Rows whose Aplicar is not a bool, such as DBNull, are skipped, and a non-decimal
            // MontoAplicar counts as 0. For example, ticked 50.00 and 25.50 plus an unticked 100
            // gives 75.50.
            return t.Rows.Cast<DataRow>()
                .Where(r => r[ColAplicar] is bool && (bool)r[ColAplicar])
                .Select(r => r[ColMontoAplicar] is decimal m ? m : 0m)
                .Sum();
        }

        /// <summary>
        /// Arma las lineas a enviar. Devuelve las lineas armadas hasta el problema con el
        /// mensaje en <paramref name="error"/> si hay algo imposible de mandar: ninguna
        /// marcada, un monto 0 o con mas de 2 decimales, o un monto mayor al pendiente del gasto.
        /// </summary>
        public static List<CajaChicaReposicionLineaInputDto> Lineas(DataTable t, out string error)
        {
            // An empty error means success; callers test this string, not the list.
            error = "";
            var lineas = new List<CajaChicaReposicionLineaInputDto>();
            if (t == null)
            {
                error = "No hay gastos elegibles.";
                return lineas;
            }

            // Rows are checked in table order, and the first bad row stops the loop. Those early
            // returns skip the final sort, so the partial list stays in table order.
            foreach (DataRow r in t.Rows)
            {
                // Unticked rows and rows whose flag is not a bool are ignored.
                if (!(r[ColAplicar] is bool marcado) || !marcado)
                {
                    continue;
                }
                // These cells are cast directly, so they must hold an int and a decimal.
                var codmovimiento = (int)r[ColCodmovimiento];
                var monto = r[ColMontoAplicar] is decimal m ? m : 0m;
                var pendiente = (decimal)r[ColPendiente];

                // Also rejects negative amounts and a non-decimal cell, which was read as 0.
                if (monto <= 0m)
                {
                    error = $"El gasto {codmovimiento} esta marcado con monto 0.";
                    return lineas;
                }
                // 10.005 rounds to a different value and is rejected; 10.50 equals its rounding
                // and passes.
                if (decimal.Round(monto, 2) != monto)
                {
                    error = $"El monto del gasto {codmovimiento} admite maximo 2 decimales.";
                    return lineas;
                }
                // Equal amounts pass. Pending 80 with amount 100 gives "...tiene pendiente 80.00;
                // no se puede reponer 100.00." because invariant n2 formatting is used.
                if (monto > pendiente)
                {
                    error = $"El gasto {codmovimiento} tiene pendiente {pendiente.ToString("n2", CultureInfo.InvariantCulture)}; no se puede reponer {monto.ToString("n2", CultureInfo.InvariantCulture)}.";
                    return lineas;
                }

                lineas.Add(new CajaChicaReposicionLineaInputDto
                {
                    CodmovimientoGasto = codmovimiento,
                    MontoAplicar = monto
                });
            }

            // With nothing ticked, the empty list comes back together with this message.
            if (lineas.Count == 0)
            {
                error = "Marque al menos un gasto a reponer.";
            }

            // Orden canonico por codmovimiento.
            return lineas.OrderBy(l => l.CodmovimientoGasto).ToList();
        }

        /// <summary>
        /// Huella del reintento, derivada del CONTENIDO de lo que se va a enviar (nunca de un
        /// token inventado cada vez): mismo formulario con los mismos gastos -> mismo token.
        /// </summary>
        public static string Huella(CajaChicaReposicionInputDto i)
        {
            // A null input gives an empty key.
            if (i == null)
            {
                return "";
            }
            // Fields are joined with '|' in a fixed order. Caja codes and origin are trimmed and
            // upper-cased, while the bank account and description are only trimmed. The date uses
            // yyyyMMdd, so the time of day does not change the key.
            var sb = new StringBuilder();
            sb.Append(i.Codempresa).Append('|')
              .Append((i.Codcaja ?? "").Trim().ToUpperInvariant()).Append('|')
              .Append((i.OrigenFondos ?? "").Trim().ToUpperInvariant()).Append('|')
              .Append((i.Codcuentabancaria ?? "").Trim()).Append('|')
              .Append((i.CodcajaOrigen ?? "").Trim().ToUpperInvariant()).Append('|')
              .Append(i.Fecha.ToString("yyyyMMdd", CultureInfo.InvariantCulture)).Append('|')
              .Append((i.Descripcion ?? "").Trim());
            foreach (var l in (i.Lineas ?? new List<CajaChicaReposicionLineaInputDto>()).OrderBy(x => x.CodmovimientoGasto))
            {
                sb.Append('|').Append(l.CodmovimientoGasto).Append('=')
                   .Append(l.MontoAplicar.ToString("0.00", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        // -------- Pantalla de lotes: historial y tabla de detalle --------

        public static DataTable TablaLotes(IEnumerable<CajaChicaReposicionDto> lotes)
        {
            // One row per batch, in the order given; a null list gives an empty table.
            var t = new DataTable("Reposiciones");
            t.Columns.Add("IdReposicion", typeof(long));
            t.Columns.Add("Estado", typeof(string));
            t.Columns.Add("Fecha", typeof(DateTime));
            t.Columns.Add("Origen", typeof(string));
            t.Columns.Add("CuentaOCaja", typeof(string));
            t.Columns.Add("MontoTotal", typeof(decimal));
            t.Columns.Add("Nivel", typeof(int));
            t.Columns.Add("Solicitante", typeof(string));
            t.Columns.Add("UsuarioAplica", typeof(string));
            t.Columns.Add("MovCaja", typeof(string));
            t.Columns.Add("MovOrigen", typeof(string));
            t.Columns.Add("UsuarioAnula", typeof(string));
            t.Columns.Add("MotivoAnula", typeof(string));

            foreach (var l in lotes ?? Enumerable.Empty<CajaChicaReposicionDto>())
            {
                // Any origin other than Caja is shown as Banco.
                var origen = l.OrigenFondos == CajaChicaReposicionOrigenFondos.Caja ? CajaChicaReposicionOrigenFondos.Caja : CajaChicaReposicionOrigenFondos.Banco;
                // CuentaOCaja gets a "Caja " or "Cuenta " prefix. MovOrigen prefers the
                // source-caja movement over the bank one, e.g. bank 55 alone gives "Banco 55", and
                // neither gives "". An absent MovCaja becomes "".
                t.Rows.Add(
                    l.IdReposicion,
                    l.Estado,
                    l.Fecha,
                    origen,
                    origen == CajaChicaReposicionOrigenFondos.Caja ? "Caja " + l.CodcajaOrigen : "Cuenta " + l.Codcuentabancaria,
                    l.MontoTotal,
                    l.Nivel,
                    l.Solicitante,
                    l.UsuarioAplica,
                    l.CodmovimientoCaja.HasValue ? l.CodmovimientoCaja.Value.ToString(CultureInfo.InvariantCulture) : "",
                    l.CodmovimientoCajaOrigen.HasValue ? "Caja " + l.CodmovimientoCajaOrigen.Value.ToString(CultureInfo.InvariantCulture) :
                        l.CodmovimientoBanco.HasValue ? "Banco " + l.CodmovimientoBanco.Value.ToString(CultureInfo.InvariantCulture) : "",
                    l.UsuarioAnula,
                    l.MotivoAnula);
            }
            return t;
        }

        public static DataTable TablaDetalle(CajaChicaReposicionDto lote)
        {
            // A null batch or null Detalles gives an empty three-column table.
            var t = new DataTable("DetalleReposicion");
            t.Columns.Add("Gasto", typeof(int));
            t.Columns.Add("MontoAplicado", typeof(decimal));
            t.Columns.Add("Estado", typeof(string));
            if (lote != null)
            {
                foreach (var d in lote.Detalles ?? new List<CajaChicaReposicionDetalleDto>())
                {
                    t.Rows.Add(d.CodmovimientoGasto, d.MontoAplicado, d.Estado);
                }
            }
            return t;
        }

        /// <summary>
        /// Solo una SOLICITADA en caja nivel 3 se autoriza; una APLICADA es irreversible y no
        /// lleva boton.
        /// </summary>
        public static bool PuedeAutorizar(CajaChicaReposicionDto l)
        {
            // Returns true only for Solicitada at Nivel Completo; a null batch gives false.
            return l != null && l.Estado == CajaChicaReposicionEstado.Solicitada && l.Nivel == CajaChicaNivel.Completo;
        }

        public static bool PuedeAnular(CajaChicaReposicionDto l)
        {
            // Returns true for Solicitada or Aplicada; any other state or a null batch gives
            // false.
            return l != null && (l.Estado == CajaChicaReposicionEstado.Solicitada || l.Estado == CajaChicaReposicionEstado.Aplicada);
        }

        public static string DescribirResultado(CajaChicaReposicionResultDto r)
        {
            // Checks run in order: a null result, then a failure shown as "[code] error", then the
            // Solicitada text, then the general summary.
            if (r == null)
            {
                return "Sin respuesta del servidor.";
            }
            if (!r.Success)
            {
                return $"[{r.Code}] {r.Error}";
            }
            if (r.Estado == CajaChicaReposicionEstado.Solicitada)
            {
                return $"Reposicion #{r.IdReposicion} SOLICITADA por {r.MontoTotal.ToString("n2", CultureInfo.InvariantCulture)}: la caja es nivel 3 y un autorizador asignado (distinto del solicitante) debe autorizarla para aplicarla.";
            }
            // Only the movement parts that have values are appended, with totals in invariant n2.
            // For example, total 1234.5 with caja 10 and bank 20 gives "...por 1,234.50; ingreso
            // de caja 10, egreso bancario 20."
            return $"Reposicion #{r.IdReposicion} {r.Estado} por {r.MontoTotal.ToString("n2", CultureInfo.InvariantCulture)}" +
                   (r.CodmovimientoCaja.HasValue ? $"; ingreso de caja {r.CodmovimientoCaja.Value}" : "") +
                   (r.CodmovimientoCajaOrigen.HasValue ? $", egreso de la caja origen {r.CodmovimientoCajaOrigen.Value}" : "") +
                   (r.CodmovimientoBanco.HasValue ? $", egreso bancario {r.CodmovimientoBanco.Value}" : "") +
                   (r.ComprobanteNumero.HasValue ? $", asiento {r.ComprobanteNumero.Value} ({r.ComprobanteMes}/{r.ComprobanteAnio})" : "") +
                   ".";
        }

        // -------- Pantalla de cierres --------

        public static decimal Diferencia(decimal contado, decimal esperado)
        {
            // Counted minus expected, so counting 95 against 100 gives -5.
            return contado - esperado;
        }

        /// <summary>
        /// "" si el cierre es valido de registrar; si no, el mensaje para bloquear el boton.
        /// Una diferencia distinta de cero sin observacion es un cierre inconsistente: se le
        /// pide observacion en la pantalla ANTES de ir a la red.
        /// </summary>
        public static string ValidarCierre(decimal? contado, decimal esperado, string observacion)
        {
            // The first failing rule returns its message; "" means the closing can be registered.
            if (contado == null)
            {
                return "Ingrese el efectivo contado.";
            }
            if (contado.Value < 0m)
            {
                return "El efectivo contado no puede ser negativo.";
            }
            // Same two-decimal rule as the replenishment lines.
            if (decimal.Round(contado.Value, 2) != contado.Value)
            {
                return "El efectivo contado admite maximo 2 decimales.";
            }
            // Counting 95 against 100 with a blank observation is blocked, while an exact match
            // allows a blank one.
            if (Diferencia(contado.Value, esperado) != 0m && string.IsNullOrWhiteSpace(observacion))
            {
                return "Hay diferencia entre lo contado y lo esperado: la observacion es obligatoria.";
            }
            // The length limit is checked only after the difference rule; a null observation
            // counts as length 0.
            if ((observacion ?? "").Length > 500)
            {
                return "La observacion admite maximo 500 caracteres.";
            }
            return "";
        }

        /// <summary>
        /// Parseo UNA sola vez, en la frontera de la pantalla: primero con
        /// <c>CultureInfo.CurrentCulture</c>, con fallback InvariantCulture para no rechazar a
        /// quien escribe separador distinto al de su sistema operativo.
        /// null en vez de 0 cuando no se pudo leer: un texto ilegible no es lo mismo que "cero".
        /// </summary>
        public static decimal? LeerImporte(string texto)
        {
            // Null or whitespace-only text yields null.
            var limpio = (texto ?? "").Trim();
            if (limpio.Length == 0)
            {
                return null;
            }
            // A current-culture parse is accepted only if its group separators are well placed.
            // With group "." and decimal ",", "1.5" would parse as 15, but the check fails and the
            // invariant retry returns 1.5.
            if (decimal.TryParse(limpio, NumberStyles.Number, CultureInfo.CurrentCulture, out var valor)
                && GruposValidos(limpio, NumberFormatInfo.CurrentInfo))
            {
                return valor;
            }
            // The invariant fallback does not check group separators.
            if (decimal.TryParse(limpio, NumberStyles.Number, CultureInfo.InvariantCulture, out valor))
            {
                return valor;
            }
            // Text that neither culture can read gives null, never 0.
            return null;
        }

        /// <summary>
        /// Returns true when the culture has no group separator or the text contains none.
        /// </summary>
        private static bool GruposValidos(string texto, NumberFormatInfo nf)
        {
            var g = nf.NumberGroupSeparator;
            if (string.IsNullOrEmpty(g) || texto.IndexOf(g, StringComparison.Ordinal) < 0)
            {
                return true;
            }
            // Only the part before the decimal separator is checked. Every group after the first
            // must hold exactly three digits, while the first may hold any number, so "12.345,6"
            // passes and "1.5" fails.
            var d = string.IsNullOrEmpty(nf.NumberDecimalSeparator) ? -1 : texto.IndexOf(nf.NumberDecimalSeparator, StringComparison.Ordinal);
            var entero = d >= 0 ? texto.Substring(0, d) : texto;
            return entero.Split(new[] { g }, StringSplitOptions.None).Skip(1).All(p => p.Count(char.IsDigit) == 3);
        }

        public static DataTable TablaCierres(IEnumerable<CajaChicaCierreDto> cierres)
        {
            // One row per closing, in the order given; a null list gives an empty table.
            var t = new DataTable("Cierres");
            t.Columns.Add("IdCierre", typeof(long));
            t.Columns.Add("Estado", typeof(string));
            t.Columns.Add("FechaCorte", typeof(DateTime));
            t.Columns.Add("EfectivoEsperado", typeof(decimal));
            t.Columns.Add("EfectivoContado", typeof(decimal));
            t.Columns.Add("Diferencia", typeof(decimal));
            t.Columns.Add("PendienteSustento", typeof(decimal));
            t.Columns.Add("PendienteReposicion", typeof(decimal));
            t.Columns.Add("AutorizadoSinPagar", typeof(decimal));
            t.Columns.Add("Responsable", typeof(string));
            t.Columns.Add("UsuarioCierra", typeof(string));
            t.Columns.Add("Observacion", typeof(string));
            t.Columns.Add("UsuarioReabre", typeof(string));
            t.Columns.Add("MotivoReapertura", typeof(string));

            foreach (var c in cierres ?? Enumerable.Empty<CajaChicaCierreDto>())
            {
                // A null FechaCorte is stored as DBNull.Value.
                t.Rows.Add(
                    c.IdCierre,
                    c.Estado,
                    (object)c.FechaCorte ?? DBNull.Value,
                    c.EfectivoEsperado,
                    c.EfectivoContado,
                    c.Diferencia,
                    c.PendienteSustento,
                    c.PendienteReposicion,
                    c.AutorizadoSinPagar,
                    c.Responsable,
                    c.UsuarioCierra,
                    c.Observacion,
                    c.UsuarioReabre,
                    c.MotivoReapertura);
            }
            return t;
        }

        public static bool PuedeReabrir(IList<CajaChicaCierreDto> cierres, long idCierre)
        {
            // A null or empty list allows nothing.
            if (cierres == null || cierres.Count == 0)
            {
                return false;
            }
            // The latest closing is taken by FechaCorte, with ties going to the higher IdCierre;
            // only that closing, and only while Cerrado, can be reopened. Two closings on the same
            // date with ids 8 and 9 allow only 9.
            var ultimo = cierres.OrderByDescending(c => c.FechaCorte).ThenByDescending(c => c.IdCierre).First();
            return ultimo.IdCierre == idCierre && ultimo.Estado == CajaChicaCierreEstado.Cerrado;
        }
    }
}
