using System;
using System.Collections.Generic;

namespace SignalRBridge
{
    /// <summary>Estados de tarea como los devuelve el servidor.
    /// Cadenas y no un enum cerrado: si el servidor agrega un estado nuevo, un enum rompería
    /// el parseo del DTO en vez de degradar con gracia.</summary>
    public static class ChatTareaEstados
    {
        public const string Pendiente  = "PENDIENTE";
        public const string EnProgreso = "EN_PROGRESO";
        public const string EnRevision = "EN_REVISION";
        public const string Terminada  = "TERMINADA";
        public const string Cancelada  = "CANCELADA";

        public static bool EsFinal(string estado)
        {
            var e = (estado ?? string.Empty).Trim().ToUpperInvariant();
            return e == Terminada || e == Cancelada || e == "COMPLETADA";
        }

        /// <summary>Estado en lenguaje de negocio: "Por hacer", "En curso", etc.
        /// Las cadenas técnicas no se le muestran al operador.</summary>
        public static string Etiqueta(string estado)
        {
            switch ((estado ?? string.Empty).Trim().ToUpperInvariant())
            {
                case Pendiente:  return "Por hacer";
                case EnProgreso: return "En curso";
                case EnRevision: return "En revisión";
                case Terminada:
                case "COMPLETADA": return "Terminada";
                case Cancelada:  return "Cancelada";
                default:         return estado ?? string.Empty;
            }
        }
    }

    /// <summary>Acciones sobre una tarea.</summary>
    public static class ChatTareaAcciones
    {
        public const string Empezar        = "EMPEZAR";
        public const string Tomar          = "TOMAR";
        public const string EnviarRevision = "ENVIAR_REVISION";
        public const string Aprobar        = "APROBAR";
        public const string Devolver       = "DEVOLVER";
        public const string Terminar       = "TERMINAR";
        public const string Soltar         = "SOLTAR";
        public const string Cancelar       = "CANCELAR";
        public const string Editar         = "EDITAR";
        public const string Reasignar      = "REASIGNAR";
        public const string NuevaDesde     = "NUEVA_DESDE";

        /// <summary>Texto para el historial: la acción maquinal
        /// "APROBAR" se lee al operador como "Aprobar y terminar", que es lo que ocurre.</summary>
        public static string Etiqueta(string accion)
        {
            switch (accion)
            {
                case "CREAR":        return "Creada";
                case Empezar:        return "Empezar";
                case Tomar:          return "Tomar tarea";
                case EnviarRevision: return "Enviar a revisión";
                case Aprobar:        return "Aprobar y terminar";
                case Devolver:       return "Devolver";
                case Terminar:       return "Terminar";
                case Soltar:         return "Soltar";
                case Cancelar:       return "Cancelar";
                case Editar:         return "Editar";
                case Reasignar:      return "Cambiar responsable";
                case NuevaDesde:     return "Nueva tarea a partir de esta";
                default:             return accion ?? string.Empty;
            }
        }

        /// <summary>Acciones que cambian el estado de la tarea.</summary>
        public static bool EsTransicion(string accion)
        {
            return accion == Empezar || accion == Tomar || accion == EnviarRevision
                || accion == Aprobar || accion == Devolver || accion == Terminar
                || accion == Soltar  || accion == Cancelar;
        }

        /// <summary>Devolver y cancelar exigen motivo.</summary>
        public static bool ExigeMotivo(string accion) => accion == Devolver || accion == Cancelar;

        /// <summary>El comentario sólo se admite al enviar a revisión.</summary>
        public static bool AdmiteComentario(string accion) => accion == EnviarRevision;
    }

    /// <summary>Una entrada del historial de la tarea.</summary>
    public class ChatTaskEventInfo
    {
        public int      Seq          { get; set; }
        public string   EstadoDe     { get; set; }
        public string   EstadoA      { get; set; }
        public string   Accion       { get; set; }
        public string   AccionTexto  { get; set; }
        public string   Usuario      { get; set; }
        public DateTime FechaUtc     { get; set; }
        public string   Comentario   { get; set; }
    }

    /// <summary>El estado vigente de una tarea más su historial.</summary>
    public class ChatTaskDetail
    {
        public ChatTaskInfo                Tarea     { get; set; }
        public List<ChatTaskEventInfo>     Historial { get; set; } = new List<ChatTaskEventInfo>();
    }

    /// <summary>Contenido del evento `taskForMe`, ya deserializado del payload SignalR.</summary>
    public class ChatTaskForMePayload
    {
        public string       Tipo  { get; set; }
        public string       Texto { get; set; }
        public string       Actor { get; set; }
        public ChatTaskInfo Tarea { get; set; }
    }
}
