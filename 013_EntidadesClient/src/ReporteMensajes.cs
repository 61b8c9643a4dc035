using System;
using System.Net.Http;

namespace Entidades.Client
{
    public static class ReporteMensajes
    {
        // Detecta si la falla es de tiempo agotado/timeout. Delega en el clasificador unico
        // para no duplicar la regla en cada hoja de reporte.
        public static bool EsTiempoAgotado(Exception ex) =>
            ApiClientLog.Clasificar(null, ex) == ApiFallo.TiempoAgotado;

        // Detecta si la falla es de servidor inalcanzable/sin conexion. Delega igual en el
        // clasificador unico para no duplicar la regla en cada hoja de reporte.
        public static bool EsServidorInalcanzable(Exception ex) =>
            ApiClientLog.Clasificar(null, ex) == ApiFallo.ServidorInalcanzable;

        public static string Describir(Exception ex)
        {
            if (ex == null) return "No se pudo generar el reporte.";
            switch (ApiClientLog.Clasificar(null, ex))
            {
                case ApiFallo.ServidorInalcanzable:
                    return "No se pudo conectar con el servidor. Verifique su conexión o que el servicio esté en línea e intente de nuevo.";
                case ApiFallo.TiempoAgotado:
                    return "El reporte tardó más de lo permitido y se canceló. Reduzca el rango de fechas o de cuentas e intente de nuevo; si vuelve a ocurrir, informe a soporte la hora de la consulta.";
            }
            string detalle = ex is AggregateException agg && agg.InnerException != null
                ? agg.InnerException.Message : ex.Message;
            return "No se pudo generar el reporte. " + (detalle ?? "").Trim();
        }
    }
}
