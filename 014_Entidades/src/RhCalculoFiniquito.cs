/*
 * Computes a settlement total for one employee at a given exit date and returns it as a breakdown
 * plus a total. After loading entry date and base salary, it adds prorated salary for the exit
 * month, a décimo tercero share from payroll sums, a décimo cuarto share of the SBU over the
 * regional period containing the exit date, and one twenty-fourth of the last twelve months of pay
 * for vacations. Motivo "D" adds a 25% per year bonus, "I" adds that bonus plus an indemnity
 * counted in whole salaries, and any other motivo adds neither.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Calcula el valor del finiquito por concepto.
    /// Motivos: 'R' = renuncia, 'D' = desahucio, 'I' = despido intempestivo.
    /// Conceptos:
    ///   - Sueldo proporcional al mes de salida (días trabajados)
    ///   - Décimo Tercer proporcional
    ///   - Décimo Cuarto proporcional
    ///   - Vacaciones proporcionales no gozadas (1/24 del último año)
    ///   - Bonificación por desahucio (25% × años servicio × sueldo) — 'D' e 'I'
    ///   - Indemnización por despido intempestivo (3 sueldos + 1 × cada año adicional) — solo 'I'
    /// </summary>
    public static class RhCalculoFiniquito
    {
        public const string CodAux = "FIN";

        public static RhResultadoCalculo Calcular(string codempleado, DateTime fechaSalida, string motivo,
                                                  string region, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            // DescMotivo runs before the employee check, so even an early return carries a
            // labelled Concepto.
            res.Concepto = "Finiquito (" + DescMotivo(motivo) + ")";
            if (string.IsNullOrEmpty(codempleado)) { res.Mensaje = "Debe seleccionar un empleado."; return res; }

            DBDatos d = new DBDatos();
            string cod = codempleado.Replace("'", "''");

            DataRow empR = d.RegistroTabla(
                "SELECT fechaEntrada, ISNULL(sueldo,0) AS sueldo FROM RhEmpleado " +
                "WHERE codempleado='" + cod + "' AND codempresa=" + codempresa.ToString());
            if (empR == null) { res.Mensaje = "Empleado no encontrado."; return res; }

            DateTime entrada;
            // A null or unparsable entry date falls back to 1901-01-01.
            if (!DateTime.TryParse((empR["fechaEntrada"] ?? "").ToString(), out entrada)) entrada = new DateTime(1901, 1, 1);
            double sueldoBase = Convert.ToDouble(empR["sueldo"]);

            // Whole years by truncating days/365, ignoring leap days: 1095 days gives 3, and 1094
            // gives 2.
            int anios = (int)((fechaSalida - entrada).TotalDays / 365.0);
            // Each date row is added with a 0.0 amount, and then the label of the entry just added
            // is replaced with the formatted date. These rows do not reach res.Valor, which is
            // summed explicitly below.
            res.Agregar("Fecha ingreso", 0.0); res.Desglose[res.Desglose.Count-1].Etiqueta = "Fecha ingreso: " + entrada.ToString("yyyy-MM-dd");
            res.Agregar("Fecha salida", 0.0);  res.Desglose[res.Desglose.Count-1].Etiqueta = "Fecha salida: " + fechaSalida.ToString("yyyy-MM-dd");
            res.Agregar("Años de servicio", anios);
            res.Agregar("Sueldo base", sueldoBase);

            // Sueldo proporcional al mes de salida
            int diasMesSalida = DateTime.DaysInMonth(fechaSalida.Year, fechaSalida.Month);
            int diasTrab     = fechaSalida.Day;
            // The day of the month counts as days worked: an exit on 2024-02-15 with base 900
            // gives 900 × 15 / 29 = 465.52.
            double sueldoProp = Math.Round(sueldoBase * diasTrab / diasMesSalida, 2);
            res.Agregar("Sueldo proporcional " + diasTrab.ToString() + " días", sueldoProp);

            // Décimo Tercer proporcional: 1/12 × suma del último año
            int key1 = (fechaSalida.Month == 12 ? fechaSalida.Year : fechaSalida.Year - 1) * 100 + 12;
            // key1 is December of the previous year, unless the exit month is December, when it
            // becomes December of the same year: exit 2024-05 sums 202312..202405, and exit
            // 2024-12 sums only 202412. This sum leaves out HorasSuplementarias and Transporte.
            int key2 = fechaSalida.Year * 100 + fechaSalida.Month;
            double sumaD3 = Convert.ToDouble(d.RegistroTabla(
                "SELECT ISNULL(SUM(ISNULL(rg.Sueldo,0)+ISNULL(rg.Comisiones,0)+ISNULL(rg.Bonificaciones,0)+ISNULL(rg.HorasExtras,0)),0) AS total " +
                "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa.ToString() + " AND rg.codempleado='" + cod + "' " +
                "  AND (r.[año]*100 + r.mes) BETWEEN " + key1.ToString() + " AND " + key2.ToString())["total"]);
            double d3Prop = Math.Round(sumaD3 / 12.0, 2);
            res.Agregar("Décimo Tercero proporcional", d3Prop);

            // Décimo Cuarto proporcional: cuenta días SBU prorrateados
            DataRow sbuR = d.RegistroTabla(
                "SELECT TOP 1 valor1 FROM RhAuxiliares WHERE tipo='BASC' AND codigo='001' AND codempresa=" + codempresa.ToString());
            double sbu = sbuR == null ? 0 : Convert.ToDouble(sbuR["valor1"]);
            int mesIniD4 = region == "C" ? 3 : 8;
            // The décimo cuarto period starts in March for "C" or August for any other region, in
            // the latest such year not after the exit month. For Sierra, exit 2024-05 gives
            // 2023-08-01 to 2024-07-31, and exit 2024-09 gives 2024-08-01 to 2025-07-31.
            DateTime iniD4 = new DateTime(fechaSalida.Month >= mesIniD4 ? fechaSalida.Year : fechaSalida.Year - 1, mesIniD4, 1);
            DateTime finD4 = iniD4.AddYears(1).AddDays(-1);
            DateTime iniReal = entrada > iniD4 ? entrada : iniD4;
            DateTime finReal = fechaSalida < finD4 ? fechaSalida : finD4;
            // The overlap counts both endpoints; when entry falls after the exit date the
            // difference is negative and is clamped to 0.
            double diasD4 = (finReal - iniReal).TotalDays + 1;
            if (diasD4 < 0) diasD4 = 0;
            double totalDiasD4 = (finD4 - iniD4).TotalDays + 1;
            double d4Prop = totalDiasD4 > 0 ? Math.Round(sbu * (diasD4 / totalDiasD4), 2) : 0;
            // Only the label uses current-culture formatting of the SBU; the amount is passed as a
            // number.
            res.Agregar("Décimo Cuarto proporcional (SBU=" + sbu.ToString("0.00") + ")", d4Prop);

            // Vacaciones proporcionales: 1/24 de las remuneraciones del último año
            DateTime ultAnioIni = fechaSalida.AddMonths(-11);
            // AddMonths(-11) plus the exit month spans twelve calendar months: exit 2024-05 covers
            // 202306..202405, and the sum is divided by 24.
            int k1v = ultAnioIni.Year * 100 + ultAnioIni.Month;
            int k2v = fechaSalida.Year * 100 + fechaSalida.Month;
            double vacProp = Math.Round(Convert.ToDouble(d.RegistroTabla(
                "SELECT ISNULL(SUM(ISNULL(rg.Sueldo,0)+ISNULL(rg.Comisiones,0)+ISNULL(rg.Bonificaciones,0)+ISNULL(rg.HorasExtras,0)),0) AS total " +
                "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa.ToString() + " AND rg.codempleado='" + cod + "' " +
                "  AND (r.[año]*100 + r.mes) BETWEEN " + k1v.ToString() + " AND " + k2v.ToString())["total"]) / 24.0, 2);
            res.Agregar("Vacaciones proporcionales (1/24 último año)", vacProp);

            // Bonificaciones según motivo
            double bonif = 0;
            double indemn = 0;
            if (motivo == "D") // desahucio
            {
                // Because anios is whole years, service under one year gives no bonus; base 800
                // with 4 years gives 800.00.
                bonif = Math.Round(0.25 * sueldoBase * anios, 2);
                res.Agregar("Bonificación por desahucio (25% × años)", bonif);
            }
            else if (motivo == "I") // despido intempestivo
            {
                // Up to 3 years pays 3 salaries and beyond that one per year, so 5 years pays 5,
                // and 30 years is cut to 25 by the next line.
                int sueldos = anios <= 3 ? 3 : anios;
                if (sueldos > 25) sueldos = 25; // Código del Trabajo limita a 25
                indemn = Math.Round(sueldoBase * sueldos, 2);
                res.Agregar("Indemnización por despido (" + sueldos.ToString() + " sueldos)", indemn);
                bonif = Math.Round(0.25 * sueldoBase * anios, 2);
                res.Agregar("+ Bonif. desahucio (25% × años)", bonif);
            }

            // Only the six amount variables make up the total; the date, years and base-salary
            // rows in the breakdown are informational.
            res.Valor = Math.Round(sueldoProp + d3Prop + d4Prop + vacProp + bonif + indemn, 2);
            res.Agregar("TOTAL FINIQUITO", res.Valor);

            res.EsValido = res.Valor > 0;
            if (!res.EsValido) res.Mensaje = "Valor calculado en cero.";
            return res;
        }

        /// <summary>
        /// Gives only the text for Concepto; unknown codes read "Sin motivo".
        /// </summary>
        private static string DescMotivo(string m)
        {
            switch (m)
            {
                case "R": return "Renuncia";
                case "D": return "Desahucio";
                case "I": return "Despido intempestivo";
                default:  return "Sin motivo";
            }
        }
    }
}
