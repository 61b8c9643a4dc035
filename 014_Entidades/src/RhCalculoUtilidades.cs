/*
 * Splits a company-wide profit amount for one employee and year into two equal halves: one shared
 * by the employee's fraction of all days worked on the company's payroll rows for that year, the
 * other by the employee's fraction of qualifying family dependants across employees paid that
 * year. Each count comes from its own query, the inputs and partial amounts are appended in order
 * to a RhResultadoCalculo, and Valor holds their sum. Invalid input returns early with only
 * Concepto and Mensaje set.
 */
using System;
using DBAccess;

namespace Entidades
{
    public static class RhCalculoUtilidades
    {
        public const string CodAux = "UTI";   // Código del auxiliar que identifica la utilidad en RhMovimientos

        /// <summary>
        /// Calcula la utilidad del trabajador:
        ///   - 50% proporcional a días trabajados
        ///   - 50% proporcional a cargas familiares activas del trabajador respecto del total de cargas de la empresa
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, double totalUtilidad, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Utilidades " + anio;

            if (string.IsNullOrEmpty(codempleado))
            { res.Mensaje = "Debe seleccionar un empleado."; return res; }
            // Zero or negative totals stop here, before any query runs.
            if (totalUtilidad <= 0)
            { res.Mensaje = "Debe ingresar el monto total de utilidades a repartir (15% líquido)."; return res; }

            DBDatos db = new DBDatos();
            string cod = codempleado.Replace("'", "''");

            // 1) Días trabajados del empleado (suma de diasTrabajados en RhRolGeneral del año).
            System.Data.DataRow rDias = db.RegistroTabla(
                "SELECT ISNULL(SUM(ISNULL(rg.diasTrabajados,30)),0) AS dias FROM RhRolGeneral rg " +
                "INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa + " AND rg.codempleado='" + cod + "' " +
                " AND r.[año]=" + anio
            );
            // Payroll rows with a null diasTrabajados count as 30 days, so twelve such monthly
            // rows add up to 360; with no rows at all the sum is 0.
            double diasEmpleado = rDias == null ? 0 : Convert.ToDouble(rDias["dias"]);

            // 2) Cargas familiares activas del empleado.
            System.Data.DataRow rCargas = db.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS n FROM RhCargasFamiliares " +
                "WHERE codempresa=" + codempresa + " AND codempleado='" + cod + "' " +
                " AND EXISTS (SELECT 1 FROM RhRolGeneral rg " +
                "   INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "   WHERE rg.codempleado='" + cod + "' AND rg.codempresa=" + codempresa + " AND r.[año]=" + anio + ") " +
                " AND activo=1 AND (fechaIngreso<='" + anio + "1231' AND " +
                "   (fechaBaja<'19500101' OR fechaBaja>'" + anio + "0101'))"
            );
            // A dependant counts only if active, entered by 31 December, and either has a
            // fechaBaja before 1950 or one after 1 January, and only when the employee has at
            // least one payroll row that year.
            int cargasEmpleado = rCargas == null ? 0 : Convert.ToInt32(rCargas["n"]);

            // 3) Totales de la empresa (para la proporción).
            System.Data.DataRow rTotalDias = db.RegistroTabla(
                "SELECT ISNULL(SUM(ISNULL(rg.diasTrabajados,30)),0) AS totDias " +
                "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa + " AND r.[año]=" + anio
            );
            double totalDiasEmpresa = rTotalDias == null ? 0 : Convert.ToDouble(rTotalDias["totDias"]);

            // Applies the employee's dependant filter to every employee, so the employee's count
            // is part of this total and the share stays at or below one.
            System.Data.DataRow rTotalCargas = db.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS n FROM RhCargasFamiliares cf " +
                "WHERE cf.codempresa=" + codempresa + " AND cf.activo=1 " +
                " AND EXISTS (SELECT 1 FROM RhRolGeneral rg " +
                "   INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "   WHERE rg.codempleado=cf.codempleado AND rg.codempresa=cf.codempresa AND r.[año]=" + anio + ") " +
                " AND (cf.fechaIngreso<='" + anio + "1231' AND " +
                "   (cf.fechaBaja<'19500101' OR cf.fechaBaja>'" + anio + "0101'))"
            );
            int totalCargasEmpresa = rTotalCargas == null ? 0 : Convert.ToInt32(rTotalCargas["n"]);

            res.Agregar("Total a repartir (15% líquido)", totalUtilidad);
            res.Agregar("Días trabajados empleado", diasEmpleado);
            res.Agregar("Cargas familiares empleado", cargasEmpleado);
            res.Agregar("Total días empresa", totalDiasEmpresa);
            res.Agregar("Total cargas empresa", totalCargasEmpresa);

            // 4) 50% por días + 50% por cargas.
            double mitadDias = totalUtilidad * 0.50;
            double mitadCargas = totalUtilidad * 0.50;

            // Worked example: 10000 to share, 360 of 3600 company days gives 5000 × 0.1 = 500; 2
            // of 40 dependants gives 5000 × 0.05 = 250; total 750. A zero total yields 0 instead
            // of dividing.
            double porDias = (totalDiasEmpresa > 0) ? Math.Round(mitadDias * (diasEmpleado / totalDiasEmpresa), 2) : 0;
            // The double cast keeps the division from being integer division, which would turn any
            // share below the whole into 0.
            double porCargas = (totalCargasEmpresa > 0) ? Math.Round(mitadCargas * ((double)cargasEmpleado / totalCargasEmpresa), 2) : 0;
            res.Agregar("50% por días trabajados", porDias);
            res.Agregar("50% por cargas familiares", porCargas);

            res.Valor = Math.Round(porDias + porCargas, 2);
            res.Agregar("TOTAL UTILIDADES EMPLEADO", res.Valor);
            // Both halves rounding to 0, such as no days and no dependants, makes the result
            // invalid.
            res.EsValido = res.Valor > 0;

            if (!res.EsValido) res.Mensaje = "Valor calculado en cero.";
            return res;
        }
    }
}
