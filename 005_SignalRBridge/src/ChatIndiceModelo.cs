using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SignalRBridge
{
    /// <summary>
    /// Entrada local de un mensaje ya revisado, con lo necesario para mostrarlo y
    /// buscarlo. La forma normalizada del texto no se guarda.
    /// </summary>
    public sealed class ChatIndiceMensaje
    {
        public long Seq { get; set; }
        public string MensajeId { get; set; }
        public string ClientMsgId { get; set; }
        public string Usuario { get; set; }
        public string RemitenteId { get; set; }
        public DateTime FechaUtc { get; set; }
        public string Texto { get; set; }
        [JsonIgnore] internal string Normalizado { get; set; }
    }

    /// <summary>
    /// Mensaje que no se pudo revisar: conserva el sobre y la versión de clave, y si
    /// faltaba la clave.
    /// </summary>
    public sealed class ChatIndicePendiente
    {
        public long Seq { get; set; }
        public string MensajeId { get; set; }
        public string ClientMsgId { get; set; }
        public string Usuario { get; set; }
        public string RemitenteId { get; set; }
        public DateTime FechaUtc { get; set; }
        public string Sobre { get; set; }
        public int? ClaveVersion { get; set; }
        public bool SinClave { get; set; }
    }

    /// <summary>
    /// Índice local de una conversación (sala o directa).
    /// </summary>
    public sealed class ChatIndiceConversacion
    {
        /// <summary>Versión del formato.</summary>
        public int Formato { get; set; } = 1;
        public string ConvId { get; set; }
        public string Titulo { get; set; }
        public long UltimoSeq { get; set; }
        public List<ChatIndiceMensaje> Mensajes { get; set; } = new List<ChatIndiceMensaje>();
        public List<ChatIndicePendiente> NoRevisables { get; set; } = new List<ChatIndicePendiente>();
        public DateTime ActualizadoUtc { get; set; }
        /// <summary>Mensaje por Id, reconstruido en memoria la primera vez (no se guarda).</summary>
        private Dictionary<string, ChatIndiceMensaje> _porId;

        /// <summary>
        /// Invalida el mapa en memoria, para que la próxima consulta lo reconstruya a
        /// partir de Mensajes.
        /// </summary>
        internal void ReiniciarPorId() => _porId = null;

        [JsonIgnore]
        internal Dictionary<string, ChatIndiceMensaje> PorId
        {
            get
            {
                if (_porId == null)
                {
                    _porId = new Dictionary<string, ChatIndiceMensaje>(StringComparer.Ordinal);
                    foreach (var e in Mensajes)
                        if (!string.IsNullOrEmpty(e.MensajeId)) _porId[e.MensajeId] = e;
                }
                return _porId;
            }
        }
    }

    /// <summary>Directa del catálogo del usuario: nombre a mostrar y Id de conversación.</summary>
    public sealed class ChatIndiceDirecta
    {
        public string ConvId { get; set; }
        public string Titulo { get; set; }
    }

    /// <summary>
    /// Progreso del indexado: Revisados/Total por conversación, conversaciones
    /// recorridas, y estado final.
    /// </summary>
    public sealed class ChatIndiceProgreso
    {
        public int Revisados { get; set; }
        public int Total { get; set; }
        public int Conversaciones { get; set; }
        public int ConversacionesTotal { get; set; }
        public bool Terminado { get; set; }
        public bool Cancelado { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// Criterios de búsqueda: texto, usuario, rango de fechas, conversación y límite de
    /// resultados.
    /// </summary>
    public sealed class ChatBusquedaFiltro
    {
        public string Texto { get; set; }
        public string Usuario { get; set; }
        public DateTime? DesdeUtc { get; set; }
        public DateTime? HastaUtc { get; set; }
        public string Conversacion { get; set; }
        public bool ConversacionEsDirecta { get; set; }
        public int Limite { get; set; } = 200;
    }

    /// <summary>
    /// Coincidencia de búsqueda, con el fragmento y la zona resaltada.
    /// </summary>
    public sealed class ChatBusquedaResultado
    {
        public string Sala { get; set; }
        public string ConvId { get; set; }
        public string Conversacion { get; set; }
        public bool EsDirecta { get; set; }
        public string Usuario { get; set; }
        public DateTime FechaUtc { get; set; }
        public long Seq { get; set; }
        public string MensajeId { get; set; }
        public string ClientMsgId { get; set; }
        public string Texto { get; set; }
        public string Fragmento { get; set; }
        public int ResaltadoInicio { get; set; } = -1;
        public int ResaltadoLargo { get; set; }
        public string Fuente { get; set; }
    }

    /// <summary>
    /// Respuesta de una búsqueda: resultados, contadores de lo revisado y omitido, si el
    /// índice estaba completo y los errores encontrados.
    /// </summary>
    public sealed class ChatBusquedaRespuesta
    {
        public List<ChatBusquedaResultado> Resultados { get; set; } = new List<ChatBusquedaResultado>();
        public int RevisadosLocal { get; set; }
        public int NoRevisables { get; set; }
        public int OmitidosServidor { get; set; }
        public bool IndiceCompleto { get; set; } = true;
        public List<string> Errores { get; set; } = new List<string>();
    }
}
