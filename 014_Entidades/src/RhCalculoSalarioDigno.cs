using System;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Cálculo de la Compensación por Salario Digno.
    ///
    /// El monto varía por año — el operador debe actualizar el salario digno en RhAuxiliares
    /// cada vez que se publique el nuevo monto.
    ///
    /// Configuración esperada en RhAuxiliares para cada año:
    ///   tipo='SADI'          codigo='AAAA'   valor1=monto mensual (USD)
    ///
    /// Fórmula:
    ///   Brecha = SD_mensual × 12 − (Σ rol_anual + Σ movimientos UTI/FIN/SAL del año)
    ///
    /// Si el trabajador supera el Salario Digno, la brecha es ≤ 0 → no aplica compensación (retorna 0).
    /// </summary>
    public static class RhCalculoSalarioDigno
    {
        public const string CodAux = "SAL";   // Código del auxiliar que identifica el Salario Digno

        public static RhResultadoCalculo Calcular(string codempleado, int anio, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Compensación Salario Digno " + anio;

            if (string.IsNullOrEmpty(codempleado))
            { res.Mensaje = "Debe seleccionar un empleado."; return res; }

            DBDatos db = new DBDatos();
            string cod = codempleado.Replace("'", "''");

            // 1) Obtener Salario Digno mensual del año — busca en RhAuxiliares tipo='SADI', codigo=año
            System.Data.DataRow rSD = db.RegistroTabla(
                "SELECT TOP 1 valor1 FROM dbo.RhAuxiliares " +
                "WHERE codempresa=" + codempresa + " AND tipo='SADI' " +
                " AND codigo='" + anio + "'"
            );
            // A missing row or a non-positive amount stops the calculation with a configuration
            // message instead of paying a gap against zero.
            if (rSD == null || Convert.ToDouble(rSD["valor1"]) <= 0)
            {
                res.Mensaje = "Configure el Salario Digno del año " + anio + " en RhAuxiliares " +
                              "(tipo='SADI', codigo='" + anio + "', valor1=monto mensual).";
                return res;
            }
            double salarioDigno = Convert.ToDouble(rSD["valor1"]);
            // Example: 482 a month gives 5784.00 a year.
            double sdAnual = Math.Round(salarioDigno * 12.0, 2);
            res.Agregar("Salario Digno mensual", salarioDigno);
            res.Agregar("Salario Digno anual (× 12)", sdAnual);

            // 2) Total anual del trabajador = suma ingresos del rol del año
            //    (sueldo + comisiones + bonif + HE + HS + transporte +
            //     décimo tercero + décimo cuarto + fondos de reserva)
            System.Data.DataRow rAnual = db.RegistroTabla(
                "SELECT ISNULL(SUM(" +
                "    ISNULL(rg.Sueldo,0) + ISNULL(rg.Comisiones,0) + ISNULL(rg.Bonificaciones,0) + " +
                "    ISNULL(rg.HorasExtras,0) + ISNULL(rg.HorasSuplementarias,0) + ISNULL(rg.Transporte,0) + " +
                "    ISNULL(rg.DTercero,0) + ISNULL(rg.DCuarto,0) + ISNULL(rg.FReserva,0)), 0) AS total " +
                "FROM dbo.RhRolGeneral rg INNER JOIN dbo.RhRol rr ON rr.codRol=rg.codigo AND rr.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa + " AND rg.codempleado='" + cod + "' " +
                " AND rr.[año]=" + anio
            );
            double totalRol = rAnual == null ? 0 : Convert.ToDouble(rAnual["total"]);
            res.Agregar("Ingresos del rol", totalRol);

            // 3) Valor ya recibido en beneficios empresariales del año (UTI + FIN + SAL en RhMovimientos)
            System.Data.DataRow rEmpresarial = db.RegistroTabla(
                "SELECT ISNULL(SUM(ISNULL(valor,0)),0) AS total FROM dbo.RhMovimientos " +
                "WHERE codempresa=" + codempresa + " AND codempleado='" + cod + "' " +
                " AND ISNULL(anulado,0)=0 AND YEAR(fecha)=" + anio + " " +
                " AND coddescuento IN ('UTI','FIN','SAL')"
            );
            double totalEmpresarial = rEmpresarial == null ? 0 : Convert.ToDouble(rEmpresarial["total"]);
            res.Agregar("Otros beneficios (UTI/FIN/SAL)", totalEmpresarial);

            // Example: 4800 in roles plus 600 in UTI/FIN/SAL movements gives 5400; against 5784
            // the gap is 384.00.
            double totalAnual = Math.Round(totalRol + totalEmpresarial, 2);
            res.Agregar("Total anual del trabajador", totalAnual);

            // 4) Brecha = SD anual − total anual
            double brecha = Math.Round(sdAnual - totalAnual, 2);
            res.Agregar("Brecha (SD anual - Total)", brecha);

            // Returned as not valid with Valor 0, so callers must read Mensaje instead of treating
            // EsValido false only as an error.
            if (brecha <= 0)
            {
                res.Valor = 0;
                res.EsValido = false;
                res.Mensaje = "El empleado ya supera el Salario Digno anual. No aplica compensación.";
                return res;
            }

            res.Valor = brecha;
            res.Agregar("Compensación a pagar", brecha);
            res.EsValido = true;

            return res;
        }
    }
}
