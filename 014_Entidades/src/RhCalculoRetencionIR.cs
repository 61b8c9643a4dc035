using System;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Cálculo de retención IR MENSUAL a partir del acumulado de ingresos del año vigente.
    /// Ordena el mecanismo de gastos personales por trabajador (RhGastosPersonales) ANTES del cálculo.
    ///
    /// Fórmula SRI / REGLAMENTO A LA LEY DE RÉGIMEN TRIBUTARIO INTERNO:
    ///   Proyección anual     = ingresos YTD + sueldo × meses restantes
    ///   Aporte IESS (9.45%)  = proyección × 9.45%
    ///   Base imponible       = proyección − IESS
    ///   Impuesto causado     = tabla RhTablaIR (ya viene con PorcExcedente aplicado)
    ///   Rebaja por gastos personales:
    ///       GP topado        = min(GP_declarados, TOPE × FBD)
    ///       Factor rebaja    = 18% si proyección ≤ 2.13×FBD; = 10% si mayor
    ///       Rebaja           = factor × GP_topado
    ///   Rebaja por cargas familiares:
    ///       cargas válidas  = min(N, 5)
    ///       rebaja          = cargas × 7% × FBD
    ///   Impuesto anual final = max(0, impuesto causado − rebajas)
    ///   Retención mensual    = max(0, (impuesto anual final − retenciones YTD) / meses restantes)
    ///
    /// Si no hay declaración aceptada de gastos personales, los gastos personales se toman como cero.
    /// </summary>
    public static class RhCalculoRetencionIR
    {
        /// <summary>
        /// Percentage, not a fraction: every use divides it by 100.0, so 9.45 gives 0.0945 of the
        /// projection.
        /// </summary>
        public const double PorcIess = 9.45;

        /// <summary>
        /// Lee un parámetro de RhAuxiliares (tipo='PARM') por código y devuelve su Valor1 como double.
        /// Si no existe, devuelve el valor por defecto provisto.
        /// </summary>
        private static double LeerParam(int codempresa, string codigo, double def)
        {
            // Returns def both when no PARM row exists and when valor1 is null, so a stored null
            // silently falls back to the coded default.
            DBDatos db = new DBDatos();
            System.Data.DataRow r = db.RegistroTabla(
                "SELECT TOP 1 valor1 FROM dbo.RhAuxiliares " +
                "WHERE codempresa=" + codempresa + " AND tipo='PARM' " +
                "AND codigo='" + codigo.Replace("'", "''") + "'"
            );
            if (r == null || r["valor1"] == null || r["valor1"] == DBNull.Value)
                return def;
            return Convert.ToDouble(r["valor1"]);
        }

        /// <summary>
        /// Obtiene la Fracción Básica Desgravada (FBD) del año indicado desde RhTablaIR.
        /// Es el valor de FracDesde de la primera fila que tiene PorcExcedente &gt; 0.
        /// </summary>
        private static double LeerFBD(int codempresa, int anio)
        {
            DBDatos db = new DBDatos();
            // Taking the first bracket row with a positive rate by numreg gives that bracket's
            // lower bound; the table must be ordered by numreg so this row is the first taxed
            // bracket.
            System.Data.DataRow r = db.RegistroTabla(
                "SELECT TOP 1 fracDesde FROM dbo.RhTablaIR " +
                "WHERE codempresa=" + codempresa + " AND [año]=" + anio + " " +
                "AND porcExcedente > 0 ORDER BY numreg"
            );
            // Returning 0 when the year has no table turns off the expense cap, the
            // personal-expense rebate and the dependant rebate further down.
            if (r == null || r["fracDesde"] == null || r["fracDesde"] == DBNull.Value)
                return 0;
            return Convert.ToDouble(r["fracDesde"]);
        }

        /// <summary>
        /// mesActual is the month being withheld: roles of that month and later are excluded from
        /// the year-to-date sums and projected from the base salary instead.
        /// </summary>
        public static RhResultadoCalculo Calcular(string codempleado, int anio, int mesActual, int codempresa)
        {
            RhResultadoCalculo res = new RhResultadoCalculo();
            res.Concepto = "Retención IR mensual " + mesActual + "/" + anio;

            if (string.IsNullOrEmpty(codempleado))
            { res.Mensaje = "Debe seleccionar un empleado."; return res; }
            if (mesActual < 1 || mesActual > 12)
            { res.Mensaje = "Mes inválido."; return res; }

            DBDatos db = new DBDatos();
            string cod = codempleado.Replace("'", "''");

            // 0) Leer parámetros fiscales vigentes.
            double topeGP    = LeerParam(codempresa, "TOPE_GP",    7.0);    // × FBD
            // Multiplier of FBD, not an amount: with FBD 11902 and 2.13 the threshold is 25351.26
            // of projected income.
            double umbralGP  = LeerParam(codempresa, "UMBRAL_GP",  2.13);   // × FBD
            double factRB1   = LeerParam(codempresa, "FACTOR_RB1", 0.18);   // ≤ umbral
            double factRB2   = LeerParam(codempresa, "FACTOR_RB2", 0.10);   // > umbral

            // Read before the employee checks so it appears in the step list even when the
            // calculation stops early.
            double fbd = LeerFBD(codempresa, anio);
            res.Agregar("Fracción Básica Desgravada (FBD)", fbd);
            res.Agregar("Tope gastos (× FBD)", topeGP);
            res.Agregar("Umbral ingresos (× FBD)", umbralGP);

            // 1) Sueldo base mensual del empleado.
            System.Data.DataRow rEmp = db.RegistroTabla(
                "SELECT ISNULL(sueldo,0) AS sueldo FROM RhEmpleado " +
                "WHERE codempleado='" + cod + "' AND codempresa=" + codempresa
            );
            if (rEmp == null)
            { res.Mensaje = "Empleado no encontrado."; return res; }
            // Only the base salary is projected forward; commissions, overtime and other variable
            // income count only for months already on a role.
            double sueldo = Convert.ToDouble(rEmp["sueldo"]);
            res.Agregar("Sueldo base mensual", sueldo);

            // 2) Suma de ingresos YTD (todos los roles del año hasta el mes anterior)
            //    y retenciones ya practicadas (ImpAlaRenta).
            System.Data.DataRow rAcum = db.RegistroTabla(
                "SELECT " +
                "  ISNULL(SUM(ISNULL(rg.Sueldo,0) + ISNULL(rg.Comisiones,0) + ISNULL(rg.Bonificaciones,0) + " +
                "             ISNULL(rg.HorasExtras,0) + ISNULL(rg.HorasSuplementarias,0) + ISNULL(rg.Transporte,0)),0) AS total, " +
                "  ISNULL(SUM(ISNULL(rg.ImpAlaRenta,0)),0) AS retYtd " +
                "FROM RhRolGeneral rg INNER JOIN RhRol r ON r.codRol=rg.codigo AND r.codempresa=rg.codempresa " +
                "WHERE rg.codempresa=" + codempresa + " AND rg.codempleado='" + cod + "' " +
                " AND r.[año]=" + anio + " AND r.mes < " + mesActual
            );
            // Safe to read without a null check because an aggregate query with no GROUP BY always
            // returns one row, with ISNULL turning an empty sum into 0.
            double ingresosYtd = Convert.ToDouble(rAcum["total"]);
            double retYtd      = Convert.ToDouble(rAcum["retYtd"]);
            res.Agregar("Ingresos gravables YTD", ingresosYtd);
            res.Agregar("Retenciones YTD", retYtd);

            // 3) Proyección anual = YTD + sueldo × meses restantes (incluye el mes actual).
            int mesesRestantes = 12 - mesActual + 1;
            double proyeccionRestante = sueldo * mesesRestantes;
            double proyeccionAnual = ingresosYtd + proyeccionRestante;
            res.Agregar("Meses restantes", mesesRestantes);
            res.Agregar("Proyección restante", proyeccionRestante);
            res.Agregar("Total proyectado anual", proyeccionAnual);

            // 4) Aporte IESS (9.45% de la proyección).
            double aporteIess = Math.Round(proyeccionAnual * PorcIess / 100.0, 2);
            res.Agregar("Aporte IESS (" + PorcIess.ToString("0.00") + "%)", aporteIess);

            // 5) Base imponible
            double baseImponible = proyeccionAnual - aporteIess;
            // Clamped to zero so a negative base never reaches the tax table.
            if (baseImponible < 0) baseImponible = 0;
            res.Agregar("Base imponible", baseImponible);

            // 6) Impuesto causado según tabla IR del SRI
            RhTablaIR tir = new RhTablaIR();
            double impCausado = tir.CalcularImpuesto(anio, codempresa, baseImponible);
            res.Agregar("Impuesto causado", impCausado);

            // 7) Rebaja por gastos personales de la carga familiar (mecanismo nuevo)
            System.Data.DataRow rGP = db.RegistroTabla(
                "SELECT ISNULL(totalProyectado,0) AS total FROM RhGastosPersonales " +
                "WHERE codempresa=" + codempresa + " AND codempleado='" + cod + "' " +
                " AND [año]=" + anio + " AND aceptado=1"
            );
            // Only an accepted declaration counts; with none the rebate is zero. If several
            // accepted rows match, RegistroTabla's choice decides which total is used.
            double gpDeclarado = rGP == null ? 0 : Convert.ToDouble(rGP["total"]);

            // Tope = TOPE × FBD (USD). Si FBD=0 (sin año en tabla), no topar.
            double topeMonetario = fbd > 0 ? topeGP * fbd : 0;
            // Example: FBD 11902 and TOPE 7 cap expenses at 83314; a declaration of 90000 is
            // reduced to 83314.
            double gpAplicable = (fbd > 0 && gpDeclarado > topeMonetario)
                ? topeMonetario
                : gpDeclarado;
            res.Agregar("Gastos personales declarados", gpDeclarado);
            res.Agregar("Tope gastos (TOPE × FBD)", topeMonetario);
            res.Agregar("Gastos topados aplicables", gpAplicable);

            // Compares the full projected income, not the taxable base. With FBD 0 the factor
            // falls to factRB2, but the rebate is zeroed on the next line anyway.
            double factor = (fbd > 0 && proyeccionAnual <= umbralGP * fbd) ? factRB1 : factRB2;
            double rebajaGP = fbd > 0 ? Math.Round(factor * gpAplicable, 2) : 0;
            res.Agregar("Factor rebaja aplicable", factor);
            res.Agregar("Rebaja por gastos personales", rebajaGP);

            // 8) Rebaja por cargas familiares del SRI (7% × FBD por carga válida, máx N cargas).
            //    Parentescos válidos para rebaja: cónyuge, hijo/hija, padre/madre.
            //    Edad máx de hijos por defecto: 21.
            double facCarga = LeerParam(codempresa, "FAC_CARGA", 0.07);     // % por carga × FBD
            int maxCargas   = (int)LeerParam(codempresa, "MAX_CARGAS", 5); // cap de cargas
            int edadHijoLim = (int)LeerParam(codempresa, "EDAD_HIJO", 21);

            int numCargasValidas = ContarCargasValidasSRI(codempresa, cod, anio, edadHijoLim);
            // Example: 3 valid dependants, factor 0.07, FBD 11902 gives 3 × 0.07 × 11902 =
            // 2499.42.
            double rebajaCargas = CalcularRebajaCargas(numCargasValidas, maxCargas, facCarga, fbd);
            res.Agregar("Cargas válidas SRI", numCargasValidas);
            res.Agregar("Factor por carga", facCarga);
            res.Agregar("Rebaja por cargas familiares", rebajaCargas);

            // 9) Impuesto anual final
            double impAnualFinal = impCausado - rebajaGP - rebajaCargas;
            // Rebates can exceed the computed tax; the clamp keeps the annual tax from going
            // negative.
            if (impAnualFinal < 0) impAnualFinal = 0;
            res.Agregar("Impuesto anual final", impAnualFinal);

            // 10) Retención mensual = (impuesto anual final − retenciones YTD) / meses restantes
            double retMensual = 0;
            // When year-to-date withholdings already cover the annual tax the suggestion stays 0,
            // never a refund. Example: annual 1200, withheld 300, 10 months left gives 90.00.
            if (impAnualFinal > retYtd && mesesRestantes > 0)
                retMensual = Math.Round((impAnualFinal - retYtd) / mesesRestantes, 2);
            if (retMensual < 0) retMensual = 0;

            res.Agregar("Retención mensual sugerida", retMensual);
            res.Valor = retMensual;
            res.EsValido = true;
            return res;
        }

        /// <summary>
        /// Cuenta las cargas del empleado que CALIFICAN para rebaja IR:
        ///   - cónyuge siempre califica (parentesco = 'CONYUGE')
        ///   - padre/madre siempre califican
        ///   - hijo/hija: menor a la edad máx (default 21) o discapacidad o enfermedad catastrófica
        ///   - cargas con fecha de baja anterior a 01-enero del año → no califican
        ///   - cargas con fecha de ingreso posterior a 31-diciembre del año → no califican
        ///   - cargas inactivas (activo = false) → no califican
        /// </summary>
        private static int ContarCargasValidasSRI(int codempresa, string codempleadoSan, int anio, int edadHijoLim)
        {
            DBDatos db = new DBDatos();
            string sql =
                "SELECT ISNULL(COUNT(*),0) AS n " +
                "FROM dbo.RhCargasFamiliares " +
                "WHERE codempresa=" + codempresa +
                "  AND codempleado='" + codempleadoSan + "' " +
                "  AND activo=1 " +
                "  AND fechaIngreso <= '" + anio + "-12-31' " +             // ingresada antes o al cierre
                "  AND (fechaBaja < '1950-01-01' OR fechaBaja >= '" + anio + "-01-01') " + // no dada de baja antes del año
                "  AND parentesco IN ('CONYUGE','HIJO','HIJA','PADRE','MADRE') " +
                "  AND ( parentesco IN ('CONYUGE','PADRE','MADRE') " +
                "        OR discapacidad = 1 " +
                "        OR enfermedadCatastrofica = 1 " +
                "        OR DATEDIFF(year, fechaNacimiento, '" + anio + "-12-31') < " + edadHijoLim + " )";
            System.Data.DataRow r = db.RegistroTabla(sql);
            if (r == null || r["n"] == null || r["n"] == DBNull.Value) return 0;
            return Convert.ToInt32(r["n"]);
        }

        /// <summary>
        /// Calcula la rebaja por cargas familiares del SRI: nCargas × factor × FBD (capado a maxCargas).
        /// Retorna 0 si FBD = 0.
        /// </summary>
        private static double CalcularRebajaCargas(int nCargas, int maxCargas, double factorCarga, double fbd)
        {
            // A zero FBD gives no rebate however many dependants qualify.
            if (fbd <= 0 || nCargas <= 0) return 0;
            // Example: 7 valid dependants with maxCargas 5 are paid as 5.
            int aplicables = Math.Min(nCargas, maxCargas);
            return Math.Round(aplicables * factorCarga * fbd, 2);
        }
    }
}
