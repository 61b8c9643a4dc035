/*
 * Computes the décimo tercero for one employee from RhRolGeneral rows joined to RhRol, from
 * December of the previous year through November of anio. The first query sums and counts the
 * period's rows for the breakdown. When forma is "M", a second query takes only the latest month's
 * remuneration and divides it by 12; otherwise the period total is divided by 12. The result is
 * marked valid only when the rounded value is positive.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Calcula el Décimo Tercer Sueldo: suma de remuneraciones del período dic(año-1) → nov(año),
    /// dividido entre 12. Forma: 'M' = mensualizado (1/12 de la remuneración del último mes) o
    /// cualquier otro valor = anual (suma del período entre 12).
    /// </summary>
    public static class RhCalculoDecimoTercero
    {
        public const string CodAux = "DT3";

        public static RhResultadoCalculo Calcular(string codempleado, int anio, string forma, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Décimo Tercer Sueldo " + anio.ToString();
            if (string.IsNullOrEmpty(codempleado)) { res.Mensaje = "Debe seleccionar un empleado."; return res; }
            // Years outside 2000..2100 are rejected before any query runs.
            if (anio < 2000 || anio > 2100)        { res.Mensaje = "Año inválido.";                return res; }

            DBDatos d = new DBDatos();
            string cod = codempleado.Replace("'", "''");

            // período: dic (año-1) → nov (año)
            int anioIni = anio - 1;
            int mesIni  = 12;
            int anioFin = anio;
            int mesFin  = 11;

            // Year and month are packed as yyyymm so a single BETWEEN covers a span crossing the
            // year boundary: r.[año]*100+r.mes for anio 2024 must fall in 202312..202411.
            int key1 = anioIni * 100 + mesIni;   // e.g. 202312
            int key2 = anioFin  * 100 + mesFin;  // e.g. 202411

            // Each component is wrapped in ISNULL so one null column counts as 0 instead of
            // nulling that row's sum. Without GROUP BY the aggregate returns a single row even
            // when nothing matches, with total 0. COUNT(*) counts joined rows, so two rolls in the
            // same month count as two.
            string sql =
                "SELECT " +
                "  ISNULL(SUM(ISNULL(rg.Sueldo,0) + ISNULL(rg.Comisiones,0) + ISNULL(rg.Bonificaciones,0) + ISNULL(rg.HorasExtras,0) + ISNULL(rg.HorasSuplementarias,0) + ISNULL(rg.Transporte,0)),0) AS total, " +
                "  ISNULL(COUNT(*),0) AS meses " +
                "FROM RhRolGeneral rg " +
                "INNER JOIN RhRol r ON r.codRol = rg.codigo AND r.codempresa = rg.codempresa " +
                "WHERE rg.codempresa = " + codempresa.ToString() + " " +
                "  AND rg.codempleado = '" + cod + "' " +
                "  AND (r.[año] * 100 + r.mes) BETWEEN " + key1.ToString() + " AND " + key2.ToString();

            DataRow row = d.RegistroTabla(sql);
            double totalRem = Convert.ToDouble(row["total"]);
            int    meses    = Convert.ToInt32(row["meses"]);

            res.Agregar("Total remuneraciones del período", totalRem);
            res.Agregar("Meses con rol", meses);

            // Only the exact "M" selects the monthly form; any other value, including null, uses
            // the annual sum.
            if (forma == "M")
            {
                // Mensualizado: calcular la remuneración del último mes registrado y dividir entre 12
                DataRow lastRow = d.RegistroTabla(
                    "SELECT TOP 1 ISNULL(rg.Sueldo,0)+ISNULL(rg.Comisiones,0) " +
                    "  + ISNULL(rg.Bonificaciones,0)+ISNULL(rg.HorasExtras,0) " +
                    "  + ISNULL(rg.HorasSuplementarias,0)+ISNULL(rg.Transporte,0) AS ult " +
                    "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                    "WHERE rg.codempresa=" + codempresa.ToString() + " AND rg.codempleado='" + cod + "' " +
                    "  AND (r.[año] * 100 + r.mes) BETWEEN " + key1.ToString() + " AND " + key2.ToString() + " " +
                    "ORDER BY r.[año] DESC, r.mes DESC");
                // Rows are ordered by year and month descending, so TOP 1 is the latest roll in
                // the period; no row gives 0.
                double ultimo = lastRow == null ? 0 : Convert.ToDouble(lastRow["ult"]);
                res.Agregar("Remuneración último mes", ultimo);
                // A latest month of 1200 gives 100.00, while in the annual branch a period total
                // of 14400 gives 1200.00.
                res.Valor = Math.Round(ultimo / 12.0, 2);
                res.Agregar("Décimo tercero mensualizado (1/12)", res.Valor);
            }
            else
            {
                res.Valor = Math.Round(totalRem / 12.0, 2);
                res.Agregar("Décimo tercero (suma/12)", res.Valor);
            }

            // A zero result means no remuneration was found, which is the message set next.
            res.EsValido = res.Valor > 0;
            if (!res.EsValido) res.Mensaje = "No se encontraron remuneraciones en el período.";
            return res;
        }
    }
}
