/*
 * Runs the daily overtime-calculation stored procedures for a company and month, in a plain
 * variant and a weekend variant. Each public pair differs only in soloPreview: the Consultar
 * methods pass 1 with blank usuario and pc, and the Calcular methods pass 0 with the caller's
 * identity. The EXEC text is built by concatenation, with integers inserted directly and strings
 * passed through San.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhHorasExtrasDiarias
    {
        public DataTable Consultar(int codempresa, int mes, int anio, string estado)
        {
            return Ejecutar(codempresa, mes, anio, estado, true, "", "");
        }

        public DataTable Calcular(int codempresa, int mes, int anio, string estado, string usuario, string pc)
        {
            return Ejecutar(codempresa, mes, anio, estado, false, usuario, pc);
        }

        public DataTable ConsultarConFinSemana(int codempresa, int mes, int anio, string estado)
        {
            return EjecutarConFinSemana(codempresa, mes, anio, estado, true, "", "");
        }

        public DataTable CalcularConFinSemana(int codempresa, int mes, int anio, string estado, string usuario, string pc)
        {
            return EjecutarConFinSemana(codempresa, mes, anio, estado, false, usuario, pc);
        }

        private static DataTable Ejecutar(int codempresa, int mes, int anio, string estado, bool soloPreview, string usuario, string pc)
        {
            DBDatos db = new DBDatos();
            // When the pipeline in RhProcesoHorasExtras calculates, it passes an empty estado,
            // which is sent here as the literal ''.
            string sql = "EXEC spRhCalcularHorasExtrasDiariasSimple " +
                "@codempresa=" + codempresa + ",@mes=" + mes + ",@anio=" + anio +
                ",@estado='" + San(estado) + "',@soloPreview=" + (soloPreview ? "1" : "0") +
                ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'";

            DataTable resultado = db.DatosTabla(sql);
            return resultado;
        }

        private static DataTable EjecutarConFinSemana(int codempresa, int mes, int anio, string estado, bool soloPreview, string usuario, string pc)
        {
            DBDatos db = new DBDatos();
            string sql = "EXEC spRhCalcularHorasExtrasDiariasFinSemana " +
                "@codempresa=" + codempresa + ",@mes=" + mes + ",@anio=" + anio +
                ",@estado='" + San(estado) + "',@soloPreview=" + (soloPreview ? "1" : "0") +
                ",@usuario='" + San(usuario) + "',@pc='" + San(pc) + "'";
            return db.DatosTabla(sql);
        }

        /// <summary>
        /// Null becomes "" and each single quote is doubled, so O'Neil is sent as 'O''Neil' inside
        /// the quoted literal.
        /// </summary>
        private static string San(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }
}
