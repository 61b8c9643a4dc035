using System;
using DBAccess;

namespace Entidades
{
    public static class RhCalculoVacaciones
    {
        public const string CodAux = "VAC";   // Código del auxiliar que identifica la línea de vacaciones en RhMovimientos

        /// <summary>
        /// Calcula la liquidación de vacaciones:
        ///   días a pagar = días indicados, o los días legales (15 + 1 por año sobre 5, máx 15 adicionales)
        ///   valor diario = total remuneración anual ÷ 24
        ///   valor vacaciones = valor diario × días a pagar
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, DateTime fechaCorte, int diasATomar, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Liquidación Vacaciones";

            if (string.IsNullOrEmpty(codempleado))
            { res.Mensaje = "Debe seleccionar un empleado."; return res; }

            DBDatos db = new DBDatos();
            string cod = codempleado.Replace("'", "''");

            // 1) Fecha de ingreso del empleado.
            System.Data.DataRow rEmp = db.RegistroTabla(
                "SELECT fechaEntrada FROM RhEmpleado WHERE codempleado='" + cod + "' AND codempresa=" + codempresa
            );
            if (rEmp == null) { res.Mensaje = "Empleado no encontrado."; return res; }

            DateTime fechaIngreso;
            // An unreadable or null entry date falls back to 1901-01-01, which gives many years of
            // service and the maximum legal days.
            if (!DateTime.TryParse((rEmp["fechaEntrada"] ?? "").ToString(), out fechaIngreso))
                fechaIngreso = new DateTime(1901, 1, 1);

            // 2) Años de servicio y días legales según Código del Trabajo Ecuador.
            int anosServicio = (int)((fechaCorte - fechaIngreso).TotalDays / 365.0);
            int diasLegales = 15;
            if (anosServicio > 5)
            {
                int adicionales = anosServicio - 5;
                // Extra days are capped at 15, so legal days never exceed 30. Example: 12 years
                // gives 15 + 7 = 22.
                if (adicionales > 15) adicionales = 15;
                diasLegales += adicionales;
            }
            // A positive diasATomar always replaces the legal days; zero or negative uses them.
            int diasPagar = (diasATomar > 0) ? diasATomar : diasLegales;

            // 3) Total remuneración del último año — sumando ingresos del rol (Sueldo + Comisiones +
            //    Bonificaciones + HorasExtras + HorasSuplementarias + Transporte) de los roles del año anterior.
            DateTime inicio = fechaCorte.AddMonths(-11);
            // Keys of the form year×100+month compare roles by period. Example: cut-off 2024-06-15
            // gives start 2023-07-15, so keys 202307 to 202406, both months included: 12 periods.
            int inicioClave = inicio.Year * 100 + inicio.Month;
            int finClave = fechaCorte.Year * 100 + fechaCorte.Month;

            System.Data.DataRow rAnual = db.RegistroTabla(
                "SELECT ISNULL(SUM(" +
                "   ISNULL(rg.Sueldo,0) + ISNULL(rg.Comisiones,0) + ISNULL(rg.Bonificaciones,0) + " +
                "   ISNULL(rg.HorasExtras,0) + ISNULL(rg.HorasSuplementarias,0) + ISNULL(rg.Transporte,0)), 0) AS total " +
                "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa + " AND rg.codempleado='" + cod + "' " +
                " AND (r.[año]*100 + r.mes) BETWEEN " + inicioClave + " AND " + finClave
            );
            double totalAnual = Convert.ToDouble(rAnual["total"]);

            // 4) Cálculo.
            double valorDiario = totalAnual / 24.0;
            double liquidacion = Math.Round(valorDiario * diasPagar, 2);

            res.Agregar("Años de servicio", anosServicio);
            res.Agregar("Días legales por año", diasLegales);
            res.Agregar("Días a pagar", diasPagar);
            res.Agregar("Total remun. último año", totalAnual);
            res.Agregar("Valor por día (total/24)", Math.Round(valorDiario, 4));
            res.Agregar("Liquidación", liquidacion);
            res.Valor = liquidacion;
            res.EsValido = liquidacion > 0;

            if (!res.EsValido) res.Mensaje = "Valor calculado en cero (¿el empleado no tiene roles registrados en el último año?).";
            return res;
        }
    }
}
