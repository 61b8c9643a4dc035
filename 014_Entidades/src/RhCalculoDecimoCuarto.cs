/*
 * Computes a prorated décimo cuarto for one employee and returns it with a breakdown. The period
 * depends on region, the SBU comes from RhAuxiliares, and the employee's entry and exit dates clip
 * that period before the ratio of days worked to period days scales the SBU. Each failure (no
 * employee selected, no SBU, employee not found, no overlap with the period) returns early with
 * Mensaje set.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Calcula el Décimo Cuarto Sueldo según régimen laboral ecuatoriano.
    /// Costa: 1 marzo – 28/29 febrero. Sierra: 1 agosto – 31 julio.
    /// Importe = SBU × (días trabajados en período / días totales del período).
    /// </summary>
    public static class RhCalculoDecimoCuarto
    {
        public const string CodAux = "DT4";

        /// <summary>region: "C" = Costa, "S" = Sierra</summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, string region, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Décimo Cuarto Sueldo " + anio.ToString();
            if (string.IsNullOrEmpty(codempleado)) { res.Mensaje = "Debe seleccionar un empleado."; return res; }

            DBDatos d = new DBDatos();
            // Single quotes are doubled so the code can sit inside the quoted literal of the
            // employee query.
            string cod = codempleado.Replace("'", "''");

            // Período del décimo cuarto (según región)
            DateTime ini, fin;
            // Only the exact value "C" selects Costa; any other region, including null, falls into
            // the Sierra period.
            if (region == "C")
            {
                // Costa: 1 marzo año-1 → 28/29 feb año
                ini = new DateTime(anio - 1, 3, 1);
                // DaysInMonth picks 28 or 29, so for anio 2024 the Costa period runs 2023-03-01 to
                // 2024-02-29, 366 days.
                fin = new DateTime(anio, 2, DateTime.DaysInMonth(anio, 2));
            }
            else
            {
                // Sierra: 1 agosto año-1 → 31 julio año
                ini = new DateTime(anio - 1, 8, 1);
                fin = new DateTime(anio, 7, 31);
            }

            // Salario Básico Unificado parametrizado
            DataRow basicR = d.RegistroTabla("SELECT TOP 1 valor1 FROM RhAuxiliares WHERE tipo='BASC' AND codigo='001' AND codempresa=" + codempresa.ToString());
            // A missing parameter row yields 0, which the following check rejects.
            double sbu = basicR != null ? Convert.ToDouble(basicR["valor1"]) : 0;
            if (sbu <= 0) { res.Mensaje = "Configure el Salario Básico (RhAuxiliares tipo='BASC' codigo='001' valor1) en parámetros de RR.HH."; return res; }

            // Fecha de ingreso del empleado
            DataRow empR = d.RegistroTabla(
                "SELECT fechaEntrada, fechaSalida, [status] FROM RhEmpleado " +
                "WHERE codempleado='" + cod + "' AND codempresa=" + codempresa.ToString());
            if (empR == null) { res.Mensaje = "Empleado no encontrado."; return res; }

            // ToDate turns null, DBNull or unparsable values into 1901-01-01.
            DateTime entrada = ToDate(empR["fechaEntrada"]);
            DateTime salida  = ToDate(empR["fechaSalida"]);

            // The days counted are the overlap of employment with the period: the later of the two
            // starts and the earlier of the two ends.
            DateTime inicio  = entrada > ini ? entrada : ini;
            // An exit date in 1950 or earlier, such as the 1901 fallback for a null fechaSalida,
            // is treated as no exit, so the period end is used.
            DateTime final_  = salida.Year > 1950 && salida < fin ? salida : fin;

            if (inicio > final_)
            {
                res.Mensaje = "El empleado no estuvo activo durante el período del Décimo Cuarto.";
                return res;
            }

            // The +1 counts both endpoints: Sierra 2023-08-01 to 2024-07-31 gives 366, and an
            // entry on 2024-02-01 gives 182 days worked, so the value is SBU × 182/366.
            double totalDias  = (fin - ini).TotalDays + 1;
            double diasReal   = (final_ - inicio).TotalDays + 1;
            // These clamps keep the ratio between 0 and 1.
            if (diasReal > totalDias) diasReal = totalDias;
            if (diasReal < 0) diasReal = 0;

            // With an SBU of 460 and the 182/366 example above, this gives 228.74.
            double valor = Math.Round(sbu * (diasReal / totalDias), 2);

            res.Agregar("Salario Básico Unificado", sbu);
            res.Agregar("Período " + (region == "C" ? "Costa" : "Sierra"), (int)totalDias);
            res.Agregar("Días trabajados", (int)diasReal);
            res.Agregar("Décimo Cuarto (SBU * días/total)", valor);

            res.Valor     = valor;
            res.EsValido  = valor > 0;
            if (!res.EsValido) res.Mensaje = "Valor calculado en cero.";
            return res;
        }

        /// <summary>
        /// TryParse uses the current culture, so how text dates are read depends on regional
        /// settings; 1901-01-01 marks a missing or unreadable date.
        /// </summary>
        private static DateTime ToDate(object o)
        {
            if (o == null || o == DBNull.Value) return new DateTime(1901, 1, 1);
            DateTime dt;
            return DateTime.TryParse(o.ToString(), out dt) ? dt : new DateTime(1901, 1, 1);
        }
    }
}
