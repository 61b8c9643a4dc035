using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace Entidades.Client
{
    /// <summary>
    /// Rechazo de negocio del servidor de configuración (correos, SRI). Lleva el código estable del
    /// servidor y el TraceId, de forma que la alerta los muestra y, sobre todo, NO se enmascara como
    /// «sin conexión a SQL».
    /// </summary>
    public sealed class CatalogoConfigApiException : Exception
    {
        public CatalogoConfigApiException(int status, string codigo, string traceId, string detalle)
            : base(Componer(codigo, traceId, detalle))
        {
            Status = status;
            Codigo = (codigo ?? "").Trim();
            TraceId = (traceId ?? "").Trim();
            Detalle = (detalle ?? "").Trim();
        }

        public int Status { get; }
        public string Codigo { get; }
        public string Detalle { get; }
        public string TraceId { get; }

        /// <summary>
        /// true si el servidor falló a su vez (su propia BD, permisos, o respuesta inesperada): ahí
        /// sí tiene sentido ofrecer contactar a soporte.
        /// </summary>
        public bool EsFalloDelServicio
        {
            get
            {
                switch (Codigo)
                {
                    case "DB_PERMISSION_DENIED":
                    case "DB_UNAVAILABLE":
                    case "INTERNAL_ERROR":
                    case "DB_RETRY":
                    case "DB_TIMEOUT":
                    case "SEC_AUTH_VALIDATION_UNAVAILABLE":
                    case "SEC_RLS_NOT_READY":
                    case "CONFIG_CIFRADO_NO_DISPONIBLE":
                        return true;
                }
                return Status >= 500;
            }
        }

        /// <summary>
        /// true si el usuario puede corregirlo él mismo (datos inválidos, repetidos, no
        /// encontrados). Nunca debe aparecer «Contactar soporte técnico», porque no hay falla.
        /// </summary>
        public bool EsCorregiblePorElUsuario
        {
            get
            {
                switch (Codigo)
                {
                    case "CONFIG_CORREO_INVALIDO":
                    case "CONFIG_CORREO_DUPLICADO":
                    case "CONFIG_CORREO_NO_ENCONTRADO":
                    case "CONFIG_SRI_INVALIDO":
                    case "CONFIG_SRI_CLAVE_REQUERIDA":
                        return true;
                }
                int s = Status;
                return s == 400 || s == 404 || s == 409 || s == 422;
            }
        }

        private static string Componer(string codigo, string traceId, string detalle)
        {
            string mensaje = string.IsNullOrWhiteSpace(detalle)
                ? "El servidor rechazo la operacion." : detalle.Trim();
            string pie = "";
            if (!string.IsNullOrWhiteSpace(codigo)) pie = "Codigo: " + codigo.Trim();
            if (!string.IsNullOrWhiteSpace(traceId))
                pie += (pie.Length > 0 ? "   " : "") + "TraceId: " + traceId.Trim();
            return pie.Length > 0 ? mensaje + Environment.NewLine + Environment.NewLine + pie : mensaje;
        }
    }
}
