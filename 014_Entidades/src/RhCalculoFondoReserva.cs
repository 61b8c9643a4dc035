/*
 * Computes the fondo de reserva for one employee as 8.33% of payroll remuneration, either for one
 * month or for a whole year. It first checks service length against a reference date chosen by
 * modo. It then sums RhRolGeneral components, without Transporte, for the matching RhRol rows.
 * Early returns set only Mensaje.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Calcula el Fondo de Reserva: 8.33% de la remuneración mensual o anual.
    /// Forma mensualizada (se calcula cada mes) o anual (sobre el total del año).
    /// El empleado debe llevar ≥ 1 año de servicio en la misma empresa.
    /// </summary>
    public static class RhCalculoFondoReserva
    {
        public const string CodAux = "FRE";
        /// <summary>
        /// Stored as a percentage, so it is divided by 100 where applied.
        /// </summary>
        private const double Porcentaje = 8.33;

        /// <summary>modo: 'M' mensual, 'A' anual</summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, int mes, string modo, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Fondo de Reserva";
            if (string.IsNullOrEmpty(codempleado)) { res.Mensaje = "Debe seleccionar un empleado."; return res; }

            DBDatos d = new DBDatos();
            // Single quotes are doubled so the code fits inside the quoted literal of the queries.
            string cod = codempleado.Replace("'", "''");

            // Verificar antigüedad ≥ 1 año
            DataRow empR = d.RegistroTabla(
                "SELECT fechaEntrada FROM RhEmpleado WHERE codempleado='" + cod + "' AND codempresa=" + codempresa.ToString());
            if (empR == null) { res.Mensaje = "Empleado no encontrado."; return res; }
            DateTime entrada;
            // A null or unparsable entry date falls back to 1901-01-01.
            if (!DateTime.TryParse((empR["fechaEntrada"] ?? "").ToString(), out entrada)) entrada = new DateTime(1901, 1, 1);

            // The reference date is the 15th of the given month for "M" and December 31 for any
            // other modo; a mes outside 1..12 makes the DateTime constructor throw.
            DateTime hoy = modo == "M" ? new DateTime(anio, mes, 15)
                                       : new DateTime(anio, 12, 31);
            // Years are approximated as days/365: entry 2023-06-20 and reference 2024-06-15 give
            // 361/365 ≈ 0.99, so that month is rejected.
            double anios = (hoy - entrada).TotalDays / 365.0;
            res.Agregar("Años de servicio (aprox.)", Math.Round(anios, 2));
            if (anios < 1) { res.Mensaje = "El empleado no cumple un año de servicio (no aplica fondo de reserva)."; return res; }

            res.Agregar("Porcentaje aplicable", Porcentaje);

            // The monthly branch reads the roll whose year and month equal the request; if none
            // exists the remuneration is 0.
            if (modo == "M")
            {
                // Remuneración del mes actual
                DataRow rem = d.RegistroTabla(
                    "SELECT TOP 1 ISNULL(rg.Sueldo,0)+ISNULL(rg.Comisiones,0)+ISNULL(rg.Bonificaciones,0) " +
                    "  +ISNULL(rg.HorasExtras,0)+ISNULL(rg.HorasSuplementarias,0) AS rem " +
                    "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                    "WHERE rg.codempresa=" + codempresa.ToString() + " AND rg.codempleado='" + cod + "' " +
                    "  AND r.[año]=" + anio.ToString() + " AND r.mes=" + mes.ToString());
                double rem0 = rem == null ? 0 : Convert.ToDouble(rem["rem"]);
                res.Agregar("Remuneración del mes " + mes.ToString() + "/" + anio.ToString(), rem0);
                // A remuneration of 1000 gives 1000 × 8.33 / 100 = 83.30.
                res.Valor = Math.Round(rem0 * Porcentaje / 100.0, 2);
                res.Agregar("Fondo Reserva mensual", res.Valor);
            }
            else
            {
                // Remuneración anual
                DataRow rem = d.RegistroTabla(
                    "SELECT ISNULL(SUM(ISNULL(rg.Sueldo,0)+ISNULL(rg.Comisiones,0)+ISNULL(rg.Bonificaciones,0) " +
                    "  +ISNULL(rg.HorasExtras,0)+ISNULL(rg.HorasSuplementarias,0)),0) AS rem " +
                    "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                    "WHERE rg.codempresa=" + codempresa.ToString() + " AND rg.codempleado='" + cod + "' " +
                    "  AND r.[año]=" + anio.ToString());
                // The annual sum takes every roll of anio regardless of entry date, as long as
                // service reaches one year by December 31.
                double remAnual = rem == null ? 0 : Convert.ToDouble(rem["rem"]);
                res.Agregar("Remuneración total " + anio.ToString(), remAnual);
                res.Valor = Math.Round(remAnual * Porcentaje / 100.0, 2);
                res.Agregar("Fondo Reserva anual", res.Valor);
            }

            // Zero results, whether from missing rolls or zero pay, are marked invalid.
            res.EsValido = res.Valor > 0;
            if (!res.EsValido) res.Mensaje = "Valor calculado en cero.";
            return res;
        }
    }
}
