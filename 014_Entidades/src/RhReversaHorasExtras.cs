/*
 * Previews and executes the reversal of overtime for a company and month through two stored
 * procedures that take the same filters. Both build their parameters with shared helpers that send
 * missing dates and blank employee codes as NULL. Reversar also passes the selected jornada ids as
 * XML along with motivo, usuario and pc. The result is the DataSet returned by DBDatos.EjecutarSP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Reversa las horas extras del circuito nuevo mediante procedimientos almacenados.
    /// </summary>
    public class RhReversaHorasExtras
    {
        /// <summary>
        /// Solo lectura. <paramref name="fechaDesde"/>/<paramref name="fechaHasta"/> en null
        /// se envian como NULL; <paramref name="codempleado"/> vacio se envia como NULL.
        /// </summary>
        public DataSet ObtenerPreview(int codempresa, int mes, int anio,
                                      DateTime? fechaDesde, DateTime? fechaHasta, string codempleado)
        {
            SqlParameter[] parametros = new SqlParameter[]
            {
                Int("@codempresa", codempresa),
                Int("@mes", mes),
                Int("@anio", anio),
                FechaOpcional("@fechaDesde", fechaDesde),
                FechaOpcional("@fechaHasta", fechaHasta),
                TextoOpcional("@codempleado", codempleado, 5)
            };
            return new DBDatos().EjecutarSP("spRhPreviewReversaHorasExtras", parametros);
        }

        /// <summary>
        /// Ejecuta la reversa de las jornadas seleccionadas y devuelve el resultado del SP.
        /// </summary>
        public DataSet Reversar(int codempresa, int mes, int anio,
                                DateTime? fechaDesde, DateTime? fechaHasta, string codempleado,
                                IEnumerable<long> idJornadas, string motivo, string usuario, string pc)
        {
            SqlParameter[] parametros = new SqlParameter[]
            {
                Int("@codempresa", codempresa),
                Int("@mes", mes),
                Int("@anio", anio),
                FechaOpcional("@fechaDesde", fechaDesde),
                FechaOpcional("@fechaHasta", fechaHasta),
                TextoOpcional("@codempleado", codempleado, 5),
                new SqlParameter("@seleccion", SqlDbType.Xml) { Value = (object)ConstruirSeleccionXml(idJornadas) },
                new SqlParameter("@motivo", SqlDbType.VarChar, 500) { Value = (object)(motivo ?? "") },
                new SqlParameter("@usuario", SqlDbType.VarChar, 20) { Value = (object)(usuario ?? "") },
                new SqlParameter("@pc", SqlDbType.VarChar, 100) { Value = (object)(pc ?? "") }
            };
            return new DBDatos().EjecutarSP("spRhReversarCircuitoHorasExtras", parametros);
        }

        /// <summary>
        /// Arma un elemento por cada id_jornada positivo, ignorando los invalidos.
        /// </summary>
        private static string ConstruirSeleccionXml(IEnumerable<long> idJornadas)
        {
            StringBuilder xml = new StringBuilder("<sel>");
            if (idJornadas != null)
            {
                foreach (long id in idJornadas)
                {
                    if (id <= 0) { continue; }
                    // The invariant culture keeps the number as plain digits whatever the thread
                    // culture is.
                    xml.Append("<j id=\"").Append(id.ToString(CultureInfo.InvariantCulture)).Append("\"/>");
                }
            }
            xml.Append("</sel>");
            return xml.ToString();
        }

        private static SqlParameter Int(string nombre, int valor)
        {
            return new SqlParameter(nombre, SqlDbType.Int) { Value = (object)valor };
        }

        /// <summary>
        /// Only the date part is sent, so 2024-05-10 15:30 becomes 2024-05-10.
        /// </summary>
        private static SqlParameter FechaOpcional(string nombre, DateTime? valor)
        {
            return new SqlParameter(nombre, SqlDbType.Date)
                { Value = valor.HasValue ? (object)valor.Value.Date : (object)DBNull.Value };
        }

        /// <summary>
        /// Trims first, so "   " is sent as NULL and " 001 " is sent as "001".
        /// </summary>
        private static SqlParameter TextoOpcional(string nombre, string valor, int longitud)
        {
            string texto = (valor ?? "").Trim();
            return new SqlParameter(nombre, SqlDbType.VarChar, longitud)
                { Value = texto.Length == 0 ? (object)DBNull.Value : texto };
        }
    }
}
