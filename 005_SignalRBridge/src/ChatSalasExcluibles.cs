using System;
using System.Collections.Generic;
using System.Linq;

namespace SignalRBridge
{
    /// <summary>
    /// Salas de las que se puede excluir a un usuario y salas ocultas.
    /// </summary>
    public static class ChatSalasExcluibles
    {
        public static readonly string[] Todas = new[] { "general", "operaciones", "corporativo", "operaciones-corporativas" };
        /// <summary>
        /// Salas ocultas.
        /// </summary>
        public static readonly string[] Ocultas = new[] { "sala2", "sala3" };

        public static bool EsOculta(string sala)
        {
            return Ocultas.Any(s => string.Equals(s, (sala ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public static string Nombre(string sala)
        {
            switch ((sala ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "general": return "General";
                case "operaciones": return "Operaciones";
                case "sala2": return "Sala 2";
                case "sala3": return "Sala 3";
                case "corporativo": return "Corporativo";
                case "operaciones-corporativas": return "Operaciones Corporativas";
                default: return sala ?? string.Empty;
            }
        }

        public static bool EsExcluible(string sala)
        {
            return Todas.Any(s => string.Equals(s, (sala ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Respaldo al salir de una sala excluida: General si esta disponible, si no la
        /// primera sala publica accesible; nunca otra DM ni la sala excluida.
        /// </summary>
        public static string SalaDeRespaldo(IEnumerable<string> disponibles, string actual)
        {
            var publicas = (disponibles ?? Enumerable.Empty<string>())
                .Where(s => !String.IsNullOrWhiteSpace(s)
                    && !s.StartsWith("dm:", StringComparison.OrdinalIgnoreCase)
                    && !String.Equals(s, actual, StringComparison.OrdinalIgnoreCase))
                .ToList();
            return publicas.FirstOrDefault(s => String.Equals(s, "general", StringComparison.OrdinalIgnoreCase))
                ?? publicas.FirstOrDefault();
        }
    }

    /// <summary>
    /// Casilla de una sala en el control de accesos. La herencia no es un "Excluido"
    /// cualquiera: viene de otra sala y no se puede cambiar aqui, asi que la casilla
    /// queda desmarcada, bloqueada y con una nota que lo explica.
    /// </summary>
    public sealed class ChatCasillaAcceso
    {
        public bool Marcada { get; set; }
        public bool Habilitada { get; set; }
        /// <summary>Explicación del estado bloqueado.</summary>
        public string Nota { get; set; }

        public static ChatCasillaAcceso De(ChatUserRoomAccessSala s)
        {
            if (s == null) { return new ChatCasillaAcceso(); }
            if (s.Heredada)
            {
                // Se usa la nota de herencia tal cual; solo si falta se compone una.
                string nota = s.NotaHerencia;
                if (String.IsNullOrWhiteSpace(nota))
                {
                    nota = String.IsNullOrWhiteSpace(s.HeredadaDe)
                        ? "Excluido por herencia"
                        : "Excluido por no tener acceso a " + ChatSalasExcluibles.Nombre(s.HeredadaDe);
                }
                return new ChatCasillaAcceso { Marcada = false, Habilitada = false, Nota = nota.Trim() };
            }
            bool marcada = !s.ExcluidoExplicito && s.Incluido;
            return new ChatCasillaAcceso { Marcada = marcada, Habilitada = true, Nota = null };
        }
    }
}
