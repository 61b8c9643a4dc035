/*
 * Prepares DataTable-based accounting reports (balance sheet and trial balance) by rolling detail
 * balances up into group rows, adding total, composition and summary columns whose value is the
 * same on every row, and dropping rows or account families on request. The balance-sheet path runs
 * ConstruirBalanceConTotales, then PrepararBalanceGeneralTresColumnas, which computes totals for
 * the three balance columns and lets AplicarResumen overwrite them with the precomputed res*
 * figures when these are flagged valid. The public overloads then add presentation columns and can
 * strip income-statement accounts. Summary figures are read from the first row through
 * LeerResumen, and group totals come from root rows whose cuenta equals nivel1. Texto and Decimal
 * turn null and DBNull into "" and 0 throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Entidades.Contracts.Reportes
{
    public static class ReportesContablesPreparacion
    {
        /// <summary>
        /// Rolls balances up a pre-ordered account outline: each non-GENE row adds its three
        /// balances to every GENE row above it, then rows with all three balances at zero are
        /// dropped. Works on a copy. Column 0 must hold an integer level and rows must come parent
        /// before child, because ancestry is inferred only from row order.
        /// </summary>
        public static DataTable ConstruirBalanceConTotales(DataTable source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (source.Rows.Count == 0)
            {
                // An empty source comes back as the same instance, not a copy, so the
                // column-adding steps in PrepararBalanceGeneralTresColumnas then add their columns
                // to the caller's table.
                return source;
            }

            DataTable result = source.Copy();

            // When the rows never reach the deepest level named in UltimoNivel, the copy is
            // returned with its balances as given and nothing pruned. Example: deepest row at
            // level 3 while the largest UltimoNivel is 5 returns the table unchanged.
            if (result.Columns.Contains("UltimoNivel"))
            {
                decimal maxLevel = result.Rows.Cast<DataRow>().Max(r => Decimal(r[0]));
                decimal realMax = result.Rows.Cast<DataRow>().Max(r => Decimal(r["UltimoNivel"]));
                if (maxLevel < realMax)
                {
                    return result;
                }
            }

            // A table lacking these column names must still hold the values at the fallback
            // positions 7 to 10.
            int tipoIndex = Indice(result, "tipo", 7);
            int nIndex = Indice(result, "saldoanterior", 8);
            int uIndex = Indice(result, "saldoactual", 9);
            int sIndex = Indice(result, "saldo", 10);
            int[] indices = new[] { nIndex, uIndex, sIndex };

            // Holds the chain of open GENE ancestors of the current row, shallowest first.
            var stack = new List<DataRow>();
            foreach (DataRow dr in result.Rows)
            {
                int nivel = Convert.ToInt32(dr[0], CultureInfo.InvariantCulture);

                // Pops every open row at the same or a deeper level, so a sibling or an uncle
                // closes the previous branch. Example: stack levels [1, 2, 3] and a new row at
                // level 2 leaves [1].
                while (stack.Count > 0
                    && Convert.ToInt32(stack[stack.Count - 1][0], CultureInfo.InvariantCulture) >= nivel)
                {
                    stack.RemoveAt(stack.Count - 1);
                }

                // Group rows restart at zero and are not added to their own parents; only detail
                // rows feed upward, so no detail is counted twice.
                if (Texto(dr[tipoIndex]).Equals("GENE", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (int index in indices)
                    {
                        dr[index] = 0m;
                    }

                    stack.Add(dr);
                    continue;
                }

                // A detail row adds to all open ancestors, not just the nearest. Example: GENE "1"
                // at level 1, GENE "11" at level 2, then a detail with saldo 100 at level 3 gives
                // both groups 100.
                foreach (DataRow parent in stack)
                {
                    foreach (int index in indices)
                    {
                        parent[index] = Decimal(parent[index]) + Decimal(dr[index]);
                    }
                }
            }

            // Poda: se elimina toda fila cuyos 3 saldos sean cero.
            for (int i = result.Rows.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift rows still to be checked. A group
                // whose details net to zero in all three columns is removed as well.
                if (indices.All(c => Decimal(result.Rows[i][c]) == 0m))
                {
                    result.Rows.RemoveAt(i);
                }
            }

            return result;
        }


        public static DataTable PrepararBalanceGeneral(DataTable source)
        {
            return PrepararBalanceGeneral(source, false);
        }

        /// <summary>
        /// Builds the three-column table and copies the period totals into vsaldo, vsaldoactua and
        /// vsaldoante on every row; when there are rows, those three columns must already exist, as
        /// they are set through the row indexer and not created.
        /// </summary>
        public static DataTable PrepararBalanceGeneral(DataTable source, bool arrastrarPatrimonio)
        {
            DataTable result = PrepararBalanceGeneralTresColumnas(source);
            // Totals are read before the patrimony loop, so copying saldo into saldoactual for
            // accounts starting with "3" does not change them.
            TotalesBalanceGeneral totals = TotalesDelPeriodo(result);

            foreach (DataRow dr in result.Rows)
            {
                // En rango, el patrimonio corresponde al saldo al corte.
                if (arrastrarPatrimonio && Texto(dr["cuenta"]).StartsWith("3", StringComparison.Ordinal))
                {
                    dr["saldoactual"] = dr["saldo"];
                }

                dr["vsaldo"] = totals.Utilidad;
                dr["vsaldoactua"] = totals.Activo;
                dr["vsaldoante"] = totals.Diferencia;
            }

            return result;
        }

        /// <summary>
        /// Reads the period totals from the first row, since PrepararBalanceGeneralTresColumnas
        /// writes identical values into every row; a null, empty or unprepared table yields all
        /// zeros.
        /// </summary>
        public static TotalesBalanceGeneral TotalesDelPeriodo(DataTable preparada)
        {
            if (preparada == null || preparada.Rows.Count == 0
                || !preparada.Columns.Contains("totalActivoPeriodo"))
            {
                return new TotalesBalanceGeneral();
            }

            DataRow dr = preparada.Rows[0];
            var totals = new TotalesBalanceGeneral
            {
                Activo = Decimal(dr["totalActivoPeriodo"]),
                Pasivo = Decimal(dr["totalPasivoPeriodo"]),
                Patrimonio = Decimal(dr["totalPatrimonioPeriodo"]),
                Utilidad = Decimal(dr["totalUtilidadPeriodo"]),
                PasivoPatrimonio = Decimal(dr["totalPasivoPatrimonioPeriodo"]),
                Diferencia = Decimal(dr["totalDiferenciaPeriodo"])
            };

            // AplicarResumen already replaced Utilidad, PasivoPatrimonio and Diferencia under this
            // same condition, but not Activo, so Activo is taken from the period summary here.
            ResumenBalanceGeneral resumen = LeerResumen(preparada, false);
            if (resumen.Disponible && resumen.EstructuraValida)
            {
                totals.Activo = resumen.Activo;
            }

            return totals;
        }

        /// <summary>
        /// For each of saldoanterior, saldoactual and saldo (suffixes Anterior, Periodo, Corte) it
        /// computes group totals and composition figures, writes them as columns on every row, then
        /// applies the summary. Needs cuenta and nivel1 columns.
        /// </summary>
        public static DataTable PrepararBalanceGeneralTresColumnas(DataTable source)
        {
            DataTable result = ConstruirBalanceConTotales(source);

            string[] saldos = { "saldoanterior", "saldoactual", "saldo" };
            string[] sufijos = { "Anterior", "Periodo", "Corte" };

            for (int column = 0; column < saldos.Length; column++)
            {
                // Finds the first root row (nivel1 equal to cuenta) whose account starts with the
                // prefix and returns its balance in the current pass's column, or 0 when none
                // matches.
                decimal Grupo(string prefijo)
                {
                    DataRow total = result.Rows.Cast<DataRow>().FirstOrDefault(r =>
                        Texto(r["nivel1"]) == Texto(r["cuenta"])
                        && Texto(r["cuenta"]).StartsWith(prefijo, StringComparison.Ordinal));
                    return total == null ? 0m : Decimal(total[saldos[column]]);
                }

                decimal activo = Grupo("1");
                decimal pasivo = Grupo("2");
                decimal patrimonio = Grupo("3");
                // Worked example: activo 1000, pasivo -600, patrimonio -300 give utilidad 100,
                // pasivoPatrimonio 900 + 100 = 1000 and Diferencia 1000 - 1000 = 0.
                decimal utilidad = activo + pasivo + patrimonio;
                decimal pasivoPatrimonio = -(pasivo + patrimonio) + utilidad;
                // anteriores and actual are negated sums over the root rows of groups 1 to 3 and
                // do not depend on the pass, so all three passes see the same two values.
                decimal anteriores = -(Raiz(result, "1", "saldoanterior") + Raiz(result, "2", "saldoanterior")
                    + Raiz(result, "3", "saldoanterior"));
                decimal actual = -(Raiz(result, "1", "saldoactual") + Raiz(result, "2", "saldoactual")
                    + Raiz(result, "3", "saldoactual"));
                // The Periodo pass writes 0 for the prior-periods share and the Anterior pass 0
                // for the period share; the Corte pass keeps both.
                Asignar(result, "composicionAnteriores" + sufijos[column], column == 1 ? 0m : anteriores);
                Asignar(result, "composicionPeriodo" + sufijos[column], column == 0 ? 0m : actual);
                Asignar(result, "composicionTotal" + sufijos[column], patrimonio - utilidad);

                string[] nombres = { "Activo", "Pasivo", "Patrimonio", "Utilidad", "PasivoPatrimonio", "Diferencia" };
                decimal[] valores = { activo, pasivo, patrimonio, utilidad, pasivoPatrimonio, activo - pasivoPatrimonio };
                // Eighteen columns in all, six names times three suffixes, each created as decimal
                // when absent.
                for (int i = 0; i < nombres.Length; i++)
                {
                    string nombre = "total" + nombres[i] + sufijos[column];
                    if (!result.Columns.Contains(nombre))
                    {
                        result.Columns.Add(nombre, typeof(decimal));
                    }

                    foreach (DataRow dr in result.Rows)
                    {
                        dr[nombre] = valores[i];
                    }
                }
            }

            // Runs after all three passes so reliable summary figures replace the computed Periodo
            // and Corte totals.
            AplicarResumen(result);
            return result;
        }



        /// <summary>
        /// A summary counts as present only when the table has rows and both resPerDiferencia and
        /// resCteDiferencia columns.
        /// </summary>
        public static bool TieneResumen(DataTable tabla)
        {
            return tabla != null && tabla.Rows.Count > 0
                && tabla.Columns.Contains("resPerDiferencia") && tabla.Columns.Contains("resCteDiferencia");
        }

        /// <summary>
        /// Reads from the first row with prefix resCte for the cut-off view or resPer for the
        /// period view; any missing column reads as 0. Without a summary the result has Disponible
        /// false, every figure 0 and only Corte set.
        /// </summary>
        public static ResumenBalanceGeneral LeerResumen(DataTable tabla, bool corte)
        {
            var r = new ResumenBalanceGeneral { Corte = corte };
            if (!TieneResumen(tabla))
            {
                return r;
            }

            DataRow dr = tabla.Rows[0];
            string prefijo = corte ? "resCte" : "resPer";
            decimal V(string columna) => tabla.Columns.Contains(columna) ? Decimal(dr[columna]) : 0m;
            r.Disponible = true;
            // Flags go through Booleano, so a missing column or DBNull counts as false.
            r.EstructuraValida = Booleano(tabla.Columns.Contains("resEstructuraValida")
                ? dr["resEstructuraValida"] : null);
            r.CruzaAnio = Booleano(tabla.Columns.Contains("resCruzaAnio") ? dr["resCruzaAnio"] : null);
            // The year is cast from decimal to int, dropping any fraction.
            r.AnioEjercicio = (int)V("resAnioEjercicio");
            r.Activo = V(prefijo + "Activo");
            r.Pasivo = V(prefijo + "Pasivo");
            r.Patrimonio = V(prefijo + "Patrimonio");
            r.Ingresos = V(prefijo + "Ingresos");
            r.Costos = V(prefijo + "Costos");
            r.Gastos = V(prefijo + "Gastos");
            r.Resultado = V(prefijo + "Resultado");
            // Prior-year results exist only in the cut-off view; the period view reports 0.
            r.ResultadosAnteriores = corte ? V("resCteResultadosAnteriores") : 0m;
            r.SinGrupo = V(prefijo + "SinGrupo");
            r.Sumatoria = V(prefijo + "Sumatoria");
            r.Diferencia = V(prefijo + "Diferencia");
            // Always the cut-off patrimony, in both views, because NotaResumen shows it in the
            // period note.
            r.PatrimonioCorte = V("resCtePatrimonio");
            return r;
        }

        /// <summary>
        /// Reliability follows the period summary's flags; both summaries read the same
        /// resEstructuraValida cell of the first row.
        /// </summary>
        private static void AplicarResumen(DataTable result)
        {
            ResumenBalanceGeneral per = LeerResumen(result, false);
            ResumenBalanceGeneral cte = LeerResumen(result, true);
            bool confiable = per.Disponible && per.EstructuraValida;

            if (result.Columns.Contains("totalActivoCorte"))
            {
                // The card shows the summary's cut-off Activo when reliable, otherwise the
                // computed totalActivoCorte of the first row, or 0 for an empty table.
                Asignar(result, "tarjetaActivoCorte",
                    confiable ? cte.Activo
                        : result.Rows.Count > 0 ? Decimal(result.Rows[0]["totalActivoCorte"]) : 0m);
            }

            if (!confiable)
            {
                return;
            }

            Asignar(result, "totalUtilidadPeriodo", per.Resultado);
            Asignar(result, "totalPasivoPatrimonioPeriodo", per.Sumatoria);
            Asignar(result, "totalDiferenciaPeriodo", per.Diferencia);
            // The cut-off result adds prior-year results to the year's result, matching the
            // cut-off formula written by AgregarColumnasResumen.
            Asignar(result, "totalUtilidadCorte", cte.Resultado + cte.ResultadosAnteriores);
            Asignar(result, "totalPasivoPatrimonioCorte", cte.Sumatoria);
            Asignar(result, "totalDiferenciaCorte", cte.Diferencia);
        }

        /// <summary>
        /// Summary columns are added before result accounts are removed, because
        /// MovimientosEnCuentasDeGrupo looks for the root rows of groups 4 to 6 and would not find
        /// them afterwards.
        /// </summary>
        public static DataTable PrepararBalanceGeneral(DataTable source, bool arrastrarPatrimonio, bool incluirResultados)
        {
            DataTable result = PrepararBalanceGeneral(source, arrastrarPatrimonio);
            AgregarColumnasResumen(result, false, arrastrarPatrimonio);
            if (!incluirResultados)
            {
                QuitarCuentasDeResultados(result);
            }

            return result;
        }

        /// <summary>
        /// Cut-off variant of the same sequence; patrimony is not carried here, so group 3 is
        /// always compared.
        /// </summary>
        public static DataTable PrepararBalanceGeneralTresColumnas(DataTable source, bool incluirResultados)
        {
            DataTable result = PrepararBalanceGeneralTresColumnas(source);
            AgregarColumnasResumen(result, true, false);
            if (!incluirResultados)
            {
                QuitarCuentasDeResultados(result);
            }

            return result;
        }

        /// <summary>
        /// Removes rows whose trimmed account starts with 4, 5 or 6, walking backwards so removals
        /// skip no row; blank accounts and tables without cuenta are left alone.
        /// </summary>
        public static void QuitarCuentasDeResultados(DataTable tabla)
        {
            if (tabla == null || !tabla.Columns.Contains("cuenta"))
            {
                return;
            }

            for (int i = tabla.Rows.Count - 1; i >= 0; i--)
            {
                string cuenta = Texto(tabla.Rows[i]["cuenta"]);
                if (cuenta.Length > 0 && "456".IndexOf(cuenta[0]) >= 0)
                {
                    tabla.Rows.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Same leading-digit test as QuitarCuentasDeResultados; false for null or for a table
        /// without cuenta.
        /// </summary>
        public static bool TieneCuentasDeResultados(DataTable tabla)
        {
            return tabla != null && tabla.Columns.Contains("cuenta")
                && tabla.Rows.Cast<DataRow>().Any(r =>
                {
                    string cuenta = Texto(r["cuenta"]);
                    return cuenta.Length > 0 && "456".IndexOf(cuenta[0]) >= 0;
                });
        }

        /// <summary>
        /// Writes typed resumen* columns into every row: availability, title, eleven figures,
        /// labels, a mismatch flag and a note. When the summary is missing or its structure
        /// invalid, every figure is written as 0.
        /// </summary>
        public static void AgregarColumnasResumen(DataTable tabla, bool corte, bool arrastrarPatrimonio)
        {
            if (tabla == null)
            {
                return;
            }

            ResumenBalanceGeneral r = LeerResumen(tabla, corte);
            bool confiable = r.Disponible && r.EstructuraValida;
            AsignarTipado(tabla, "resumenDisponible", typeof(bool), r.Disponible);
            AsignarTipado(tabla, "resumenConCifras", typeof(bool), confiable);
            AsignarTipado(tabla, "resumenTitulo", typeof(string),
                "Resumen — " + (corte ? "saldos al corte" : "movimientos del período"));

            // Si la estructura esperada no se encontró, no se muestran cifras inventadas.
            string[] nombres = { "Activo", "Pasivo", "Patrimonio", "SinGrupo", "Diferencia",
                "Ingresos", "Costos", "Gastos", "Anteriores", "Resultado", "Sumatoria" };
            // Anteriores takes ResultadosAnteriores, which LeerResumen leaves at 0 in the period
            // view.
            decimal[] valores = { r.Activo, r.Pasivo, r.Patrimonio, r.SinGrupo, r.Diferencia,
                r.Ingresos, r.Costos, r.Gastos, r.ResultadosAnteriores, r.Resultado, r.Sumatoria };
            for (int i = 0; i < nombres.Length; i++)
            {
                AsignarTipado(tabla, "resumen" + nombres[i], typeof(decimal), confiable ? valores[i] : 0m);
            }

            AsignarTipado(tabla, "resumenEtiquetaResultado", typeof(string),
                corte ? "Resultado del ejercicio " + r.AnioEjercicio.ToString(CultureInfo.InvariantCulture)
                      : "Resultado del período");
            AsignarTipado(tabla, "resumenFormula", typeof(string),
                corte ? "Pasivo + Patrimonio + Resultados anteriores + Resultado" : "Pasivo + Patrimonio + Resultado");
            // A Diferencia of 0.004 in either sign is ignored; 0.005 or more sets the mismatch
            // flag.
            AsignarTipado(tabla, "resumenDescuadre", typeof(bool),
                confiable && Math.Abs(r.Diferencia) >= 0.005m);
            AsignarTipado(tabla, "resumenNota", typeof(string),
                NotaResumen(r, arrastrarPatrimonio, confiable && MovimientosEnCuentasDeGrupo(tabla, r, arrastrarPatrimonio)));
        }

        /// <summary>
        /// Compares each root group row, cuenta exactly "1" to "6" with nivel1 equal to cuenta,
        /// against the summary and returns true at the first gap of 0.005 or more. A missing root
        /// row is skipped, not counted as a gap.
        /// </summary>
        public static bool MovimientosEnCuentasDeGrupo(DataTable tabla, ResumenBalanceGeneral r, bool arrastrarPatrimonio)
        {
            if (tabla == null || r == null || !r.Disponible || !tabla.Columns.Contains("nivel1"))
            {
                return false;
            }

            // Cut-off summaries compare with saldo, period summaries with saldoactual.
            string columna = r.Corte ? "saldo" : "saldoactual";
            // Pasivo, Patrimonio and Ingresos are compared with opposite sign. Example: summary
            // Pasivo 500 against root "2" holding -500 matches; -480 differs by 20 and returns
            // true.
            decimal[] esperado = { r.Activo, -r.Pasivo, -r.Patrimonio, -r.Ingresos, r.Costos, r.Gastos };
            for (int nivel = 1; nivel <= 6; nivel++)
            {
                // In the period view with patrimony carried, saldoactual of accounts starting with
                // "3" holds the cut-off balance copied by PrepararBalanceGeneral, so group 3
                // cannot be compared.
                if (nivel == 3 && arrastrarPatrimonio && !r.Corte)
                {
                    continue;
                }

                string cuenta = nivel.ToString(CultureInfo.InvariantCulture);
                // Unlike Grupo and Raiz, the account must equal the digit, not merely start with
                // it.
                DataRow fila = tabla.Rows.Cast<DataRow>().FirstOrDefault(x =>
                    Texto(x["nivel1"]) == Texto(x["cuenta"]) && Texto(x["cuenta"]) == cuenta);
                if (fila != null && Math.Abs(Decimal(fila[columna]) - esperado[nivel - 1]) >= 0.005m)
                {
                    return true;
                }
            }

            return false;
        }

        public static string NotaResumen(ResumenBalanceGeneral r, bool arrastrarPatrimonio)
        {
            return NotaResumen(r, arrastrarPatrimonio, false);
        }

        /// <summary>
        /// Returns "" without a summary, a fixed message for an invalid structure, and otherwise
        /// the applicable sentences joined by spaces, which is "" when none applies.
        /// </summary>
        public static string NotaResumen(ResumenBalanceGeneral r, bool arrastrarPatrimonio, bool movimientosEnCuentasDeGrupo)
        {
            if (r == null || !r.Disponible)
            {
                return "";
            }
            if (!r.EstructuraValida)
            {
                return "Estructura contable distinta: resumen no disponible.";
            }

            var notas = new List<string>();
            if (Math.Abs(r.Diferencia) >= 0.005m)
            {
                notas.Add("Revise el cuadre.");
            }
            if (r.SinGrupo != 0m)
            {
                notas.Add("Hay movimientos sin grupo o sin cuenta.");
            }
            if (movimientosEnCuentasDeGrupo)
            {
                notas.Add("Hay movimientos registrados en cuentas de grupo: el resumen los incluye y el listado no.");
            }
            if (r.Corte && r.CruzaAnio)
            {
                // Only in the cut-off view when the range crosses a year boundary; the year comes
                // from resAnioEjercicio.
                notas.Add("El rango cruza de año: el resultado del ejercicio es desde el 01/01/"
                    + r.AnioEjercicio.ToString(CultureInfo.InvariantCulture) + ".");
            }
            if (!r.Corte && arrastrarPatrimonio)
            {
                // Invariant format with thousands separators and two decimals, so 12345.6 becomes
                // "12,345.60".
                notas.Add("Patrimonio al corte: " + r.PatrimonioCorte.ToString("#,0.00", CultureInfo.InvariantCulture)
                    + " (ver composición del patrimonio).");
            }

            return string.Join(" ", notas);
        }

        /// <summary>
        /// Like Asignar but with a chosen column type; null is stored as DBNull. On a table without
        /// rows only the column is created.
        /// </summary>
        private static void AsignarTipado(DataTable tabla, string nombre, Type tipo, object valor)
        {
            if (!tabla.Columns.Contains(nombre))
            {
                tabla.Columns.Add(nombre, tipo);
            }

            foreach (DataRow dr in tabla.Rows)
            {
                dr[nombre] = valor ?? DBNull.Value;
            }
        }

        /// <summary>
        /// Loose conversion: a bool as is, "true" or "false" text in any case, otherwise any
        /// parsable number other than zero. Example: "1" gives true, "0" false, "yes" or DBNull
        /// false.
        /// </summary>
        private static bool Booleano(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return false;
            }
            if (value is bool booleano)
            {
                return booleano;
            }

            string texto = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (bool.TryParse(texto, out bool parsed))
            {
                return parsed;
            }

            return decimal.TryParse(texto, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal numerico) && numerico != 0m;
        }
        /// <summary>
        /// Same search as the local Grupo helpers but with an explicit column; 0 when no root row
        /// matches.
        /// </summary>
        private static decimal Raiz(DataTable tabla, string grupo, string columna)
        {
            DataRow total = tabla.Rows.Cast<DataRow>().FirstOrDefault(r =>
                Texto(r["nivel1"]) == Texto(r["cuenta"])
                && Texto(r["cuenta"]).StartsWith(grupo, StringComparison.Ordinal));
            return total == null ? 0m : Decimal(total[columna]);
        }

        /// <summary>
        /// Creates the column as decimal when missing and writes the same value to every row.
        /// </summary>
        private static void Asignar(DataTable tabla, string nombre, decimal valor)
        {
            if (!tabla.Columns.Contains(nombre))
            {
                tabla.Columns.Add(nombre, typeof(decimal));
            }
            foreach (DataRow dr in tabla.Rows)
            {
                dr[nombre] = valor;
            }
        }

        /// <summary>
        /// Computes totals from the saldo column of root rows with the same formulas as the
        /// three-column preparation, then prefers the cut-off summary when reliable. Pasivo and
        /// Patrimonio always keep the table values.
        /// </summary>
        public static TotalesBalanceGeneral CalcularTotales(DataTable tabla)
        {
            decimal Grupo(string prefijo)
            {
                DataRow total = tabla.Rows.Cast<DataRow>().FirstOrDefault(r =>
                    Texto(r["nivel1"]) == Texto(r["cuenta"])
                    && Texto(r["cuenta"]).StartsWith(prefijo, StringComparison.Ordinal));
                return total == null ? 0m : Decimal(total["saldo"]);
            }

            var totales = new TotalesBalanceGeneral
            {
                Activo = Grupo("1"),
                Pasivo = Grupo("2"),
                Patrimonio = Grupo("3")
            };
            totales.Utilidad = totales.Activo + totales.Pasivo + totales.Patrimonio;
            totales.PasivoPatrimonio = -(totales.Pasivo + totales.Patrimonio) + totales.Utilidad;
            totales.Diferencia = totales.Activo - totales.PasivoPatrimonio;

            // El resumen del rango es la fuente contable; si no existe se conserva el cálculo anterior.
            ResumenBalanceGeneral r = LeerResumen(tabla, true);
            if (r.Disponible && r.EstructuraValida)
            {
                totales.Activo = r.Activo;
                totales.Utilidad = r.Resultado + r.ResultadosAnteriores;
                totales.PasivoPatrimonio = r.Sumatoria;
                totales.Diferencia = r.Diferencia;
            }

            return totales;
        }

        /// <summary>
        /// Rebuilds GENE balances in place: zeroes them, then adds each non-GENE row into every
        /// GENE row named by its nivel1 to nivelN codes, N being maxNivel capped at 4. Only balance
        /// columns present in the table are touched, and the same table is returned.
        /// </summary>
        public static DataTable AcumularGeneralesPorNiveles(
            DataTable dt,
            int maxNivel = 4,
            string colTipo = "tipo",
            string valorTipoGeneral = "GENE",
            string colCuenta = "cuenta",
            string colNivel1 = "nivel1",
            string colNivel2 = "nivel2",
            string colNivel3 = "nivel3",
            string colNivel4 = "nivel4")
        {
            if (dt == null)
            {
                throw new ArgumentNullException(nameof(dt));
            }

            if (!dt.Columns.Contains(colCuenta))
            {
                throw new ArgumentException("No existe columna cuenta.");
            }

            if (!dt.Columns.Contains(colTipo))
            {
                throw new ArgumentException("No existe columna tipo.");
            }

            // Keys are trimmed codes compared ignoring case; for a repeated code the first GENE
            // row wins and later ones are neither zeroed nor filled.
            var cuentasGenerales = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            string[] columnas = {
                "saldoanterior", "debe", "haber", "saldo",
                "Vsaldoante", "Vdebe", "Vhaber", "Vsaldo"
            };

            columnas = columnas
                .Where(dt.Columns.Contains)
                .ToArray();

            foreach (DataRow row in dt.Rows)
            {
                if (Texto(row[colTipo]).Equals(valorTipoGeneral, StringComparison.OrdinalIgnoreCase)
                    && Texto(row[colCuenta]).Length > 0
                    && !cuentasGenerales.ContainsKey(Texto(row[colCuenta])))
                {
                    cuentasGenerales.Add(Texto(row[colCuenta]), row);
                }
            }

            foreach (DataRow general in cuentasGenerales.Values)
            {
                foreach (string columna in columnas)
                {
                    general[columna] = 0m;
                }
            }

            string[] niveles = { colNivel1, colNivel2, colNivel3, colNivel4 };

            foreach (DataRow row in dt.Rows)
            {
                if (Texto(row[colTipo]).Equals(valorTipoGeneral, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The set drops repeated codes. Example: levels "1", "11", "11", "" with debe 50
                // give {"1", "11", ""}; groups "1" and "11" each gain 50 once and the blank code
                // is skipped.
                var grupos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // A maxNivel of 0 or less collects no codes, leaving every GENE row at zero.
                for (int i = 0; i < Math.Min(maxNivel, 4); i++)
                {
                    if (dt.Columns.Contains(niveles[i]))
                    {
                        grupos.Add(Texto(row[niveles[i]]));
                    }
                }

                foreach (string grupo in grupos)
                {
                    if (grupo.Length == 0 || !cuentasGenerales.TryGetValue(grupo, out DataRow general))
                    {
                        continue;
                    }

                    foreach (string columna in columnas)
                    {
                        general[columna] = Decimal(general[columna]) + Decimal(row[columna]);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Fills Vsaldoante, Vdebe, Vhaber and Vsaldo on every row with the sum of the matching
        /// source column over root rows (cuenta non-blank and equal to nivel1). Works in place and
        /// returns the same table.
        /// </summary>
        public static DataTable PrepararBalanceComprobacion(DataTable dt, int nivel)
        {
            if (dt == null)
            {
                throw new ArgumentNullException(nameof(dt));
            }

            // From level 5 on, and only when some row is not GENE, group balances are rebuilt
            // first; this step reads tipo, which must exist.
            if (nivel >= 5 && dt.Rows.Cast<DataRow>()
                .Any(r => !Texto(r["tipo"]).Equals("GENE", StringComparison.OrdinalIgnoreCase)))
            {
                AcumularGeneralesPorNiveles(dt);
            }

            if (!dt.Columns.Contains("cuenta") || !dt.Columns.Contains("nivel1"))
            {
                return dt;
            }

            string[] origenes = { "saldoanterior", "debe", "haber", "saldo" };
            string[] destinos = { "Vsaldoante", "Vdebe", "Vhaber", "Vsaldo" };

            for (int i = 0; i < origenes.Length; i++)
            {
                if (!dt.Columns.Contains(origenes[i]) || !dt.Columns.Contains(destinos[i]))
                {
                    continue;
                }

                // Example: root rows "1" with debe 700 and "2" with debe 300 give Vdebe 1000 on
                // every row; deeper rows are not summed.
                decimal total = dt.Rows.Cast<DataRow>()
                    .Where(r => Texto(r["cuenta"]).Length > 0
                        && Texto(r["cuenta"]) == Texto(r["nivel1"]))
                    .Sum(r => Decimal(r[origenes[i]]));

                foreach (DataRow dr in dt.Rows)
                {
                    dr[destinos[i]] = total;
                }
            }

            return dt;
        }

        private static int Indice(DataTable dt, string nombre, int fallback)
        {
            return dt.Columns.Contains(nombre) ? dt.Columns[nombre].Ordinal : fallback;
        }

        /// <summary>
        /// Every code comparison in this class goes through here, so values are trimmed and null or
        /// DBNull becomes "".
        /// </summary>
        private static string Texto(object value)
        {
            return value == null || value == DBNull.Value
                ? ""
                : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
        }

        /// <summary>
        /// Null and DBNull read as 0; anything else goes through Convert.ToDecimal, so non-numeric
        /// text raises an exception.
        /// </summary>
        private static decimal Decimal(object value)
        {
            return value == null || value == DBNull.Value
                ? 0m
                : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The six balance-sheet totals; all start at 0, which is what TotalesDelPeriodo returns for an
    /// unprepared table.
    /// </summary>
    public sealed class TotalesBalanceGeneral
    {
        public decimal Activo { get; set; }
        public decimal Pasivo { get; set; }
        public decimal Patrimonio { get; set; }
        public decimal Utilidad { get; set; }
        public decimal PasivoPatrimonio { get; set; }
        public decimal Diferencia { get; set; }
    }

    /// <summary>
    /// Summary figures filled by LeerResumen; while Disponible is false every other field keeps its
    /// default except Corte.
    /// </summary>
    public sealed class ResumenBalanceGeneral
    {
        public bool Disponible { get; set; }
        public bool EstructuraValida { get; set; }
        public bool Corte { get; set; }
        public bool CruzaAnio { get; set; }
        public int AnioEjercicio { get; set; }
        public decimal Activo { get; set; }
        public decimal Pasivo { get; set; }
        public decimal Patrimonio { get; set; }
        public decimal Ingresos { get; set; }
        public decimal Costos { get; set; }
        public decimal Gastos { get; set; }
        public decimal Resultado { get; set; }
        public decimal ResultadosAnteriores { get; set; }
        public decimal SinGrupo { get; set; }
        public decimal Sumatoria { get; set; }
        public decimal Diferencia { get; set; }
        public decimal PatrimonioCorte { get; set; }
    }
}
