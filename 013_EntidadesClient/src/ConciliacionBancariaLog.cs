/*
 * Writes one audit entry per call to the conciliation log service obtained from ServiceLocator,
 * either awaitably or by blocking. Both forms build the same insert DTO, fill defaults for a
 * missing user, action or detail, and swallow every exception, so a logging failure never reaches
 * the caller. The constants name action codes for the accion argument; nothing here checks that
 * accion is one of them.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Proxy para escribir log de conciliación.
    /// Si el log falla, no debe romper el flujo principal.
    /// </summary>
    public class ConciliacionBancariaLog
    {
        public const string ACCION_AGREGAR = "AGREGAR";
        public const string ACCION_MODIFICAR = "MODIFICAR";
        public const string ACCION_ELIMINAR = "ELIMINAR";
        public const string ACCION_ANULAR = "ANULAR";
        public const string ACCION_REABRIR = "REABRIR";
        public const string ACCION_CUADRE_DIFERENCIA = "CUADRE_DIFERENCIA";
        public const string ACCION_GUARDADO_TEMPORAL = "GUARDADO_TEMPORAL";
        public const string ACCION_IMPORTAR_EXTRACTO = "IMPORTAR_EXTRACTO";
        public const string ACCION_ANULAR_LOTE = "ANULAR_LOTE_EXTRACTO";
        public const string ACCION_MATCH_AUTO = "MATCH_AUTO";
        public const string ACCION_MATCH_SUGERIDO = "MATCH_SUGERIDO";
        public const string ACCION_MATCH_MANUAL = "MATCH_MANUAL";
        public const string ACCION_DESMATCH = "DESMATCH";
        public const string ACCION_MOV_DESDE_EXTRACTO = "MOV_DESDE_EXTRACTO";

        /// <summary>
        /// usuario, accion and detalle fall back to "DESCONOCIDO", "DESCONOCIDA" and an empty
        /// string; codctabco, mes and anio are sent as given, including null. The empty catch also
        /// absorbs a failure to resolve the service from ServiceLocator, since that lookup happens
        /// inside the try.
        /// </summary>
        public async Task InsertarAsync(int codempresa, int? codconciliacion, string usuario,
                                        string accion, string detalle,
                                        string codctabco, int? mes, int? anio)
        {
            try
            {
                await ServiceLocator.ConciliacionBancariaLog.Insertar(new ConciliacionBancariaLogInsertarDto
                {
                    codempresa = codempresa,
                    codconciliacion = codconciliacion,
                    usuario = usuario ?? "DESCONOCIDO",
                    accion = accion ?? "DESCONOCIDA",
                    detalle = detalle ?? string.Empty,
                    codctabco = codctabco,
                    mes = mes,
                    anio = anio
                }).ConfigureAwait(false);
            }
            catch
            {
                // Logging es fire-and-forget; no debe romper el flujo principal.
            }
        }

        public void Insertar(int codempresa, int? codconciliacion, string usuario,
                             string accion, string detalle,
                             string codctabco, int? mes, int? anio)
        {
            try
            {
                // GetAwaiter().GetResult() blocks the calling thread until the insert finishes and
                // rethrows its exception unwrapped, and the catch below then discards it.
                ServiceLocator.ConciliacionBancariaLog.Insertar(new ConciliacionBancariaLogInsertarDto
                {
                    codempresa = codempresa,
                    codconciliacion = codconciliacion,
                    usuario = usuario ?? "DESCONOCIDO",
                    accion = accion ?? "DESCONOCIDA",
                    detalle = detalle ?? string.Empty,
                    codctabco = codctabco,
                    mes = mes,
                    anio = anio
                }).GetAwaiter().GetResult();
            }
            catch
            {
                // Logging es fire-and-forget; no debe romper el flujo principal.
            }
        }
    }
}
