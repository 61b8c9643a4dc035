/*
 * Holds pure static rules for custom chat rooms: which rooms count as custom, how room names are
 * checked, and what each member role may do. Roles map to numeric levels, and every permission
 * check compares those levels. String inputs are trimmed and compared without regard to case.
 * TextoBusqueda folds case and accents so search text can be matched loosely.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SignalRBridge
{
    /// <summary>Reglas puras de salas personalizadas.</summary>
    public static class ChatSalasPersonalizadas
    {
        public const int MaxNombre = 200;

        public static bool EsPersonalizada(ChatRoomInfo sala)
        {
            // A null room or a blank RoomId is never custom, whatever its type.
            if (sala == null || string.IsNullOrWhiteSpace(sala.RoomId)) return false;
            string t = (sala.Tipo ?? string.Empty).Trim();
            return string.Equals(t, "Private", StringComparison.OrdinalIgnoreCase)
                || string.Equals(t, "Departmental", StringComparison.OrdinalIgnoreCase);
        }

        public static string NombreTipo(string tipo)
        {
            return string.Equals((tipo ?? string.Empty).Trim(), "Departmental", StringComparison.OrdinalIgnoreCase)
                ? "Departamental" : "Privada";
        }

        public static string? NormalizarNombre(string? nombre)
        {
            string s = (nombre ?? string.Empty).Trim();
            // The name is trimmed before the length check, so "  Ventas  " yields "Ventas". Null
            // means invalid: either empty after trimming or longer than MaxNombre.
            return s.Length == 0 || s.Length > MaxNombre ? null : s;
        }

        private static int Nivel(string? rol)
        {
            // "readonly" has no case here, so it gets level 0, the same as an unknown role.
            switch ((rol ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "owner": return 4;
                case "admin": return 3;
                case "moderator": return 2;
                case "member": return 1;
                default: return 0;
            }
        }

        public static bool PuedeAdministrarMiembros(string? miRol) => Nivel(miRol) >= 2;

        /// <summary>Roles que puede asignar sin rebasar su propio nivel.</summary>
        public static IList<string> RolesAsignables(string? miRol)
        {
            int n = Nivel(miRol);
            // Admins and owners can grant up to admin but never owner. Moderators can grant only
            // member and readonly. Any lower level gets an empty array.
            if (n >= 3) return new[] { "member", "readonly", "moderator", "admin" };
            if (n == 2) return new[] { "member", "readonly" };
            return new string[0];
        }

        public static bool PuedeQuitar(string? miRol, string? rolMiembro)
        {
            // An owner (level 4) can never be removed. An admin or owner can remove any other
            // role. A moderator can remove only strictly lower levels: moderator over member
            // passes (1 < 2), moderator over moderator fails (2 < 2 is false).
            return PuedeAdministrarMiembros(miRol) && Nivel(rolMiembro) < 4
                && (Nivel(miRol) >= 3 || Nivel(rolMiembro) < Nivel(miRol));
        }

        /// <summary>Crear: Administradores y Gerentes del servidor.</summary>
        public static bool PerfilPuedeConfigurar(string? perfil)
        {
            string p = (perfil ?? string.Empty).Trim();
            return string.Equals(p, "Administradores", StringComparison.OrdinalIgnoreCase)
                || string.Equals(p, "Gerentes", StringComparison.OrdinalIgnoreCase);
        }

        public static bool PuedeArchivar(string? miRol) => Nivel(miRol) >= 3;

        /// <summary>Nombre legible de un rol.</summary>
        public static string NombreRol(string? rol)
        {
            switch ((rol ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "owner": return "Propietario";
                case "admin": return "Administrador";
                case "moderator": return "Moderador";
                case "member": return "Miembro";
                case "readonly": return "Solo lectura";
                // An unknown role is returned as given, untrimmed, and null becomes an empty
                // string.
                default: return rol ?? string.Empty;
            }
        }

        /// <summary>Busca insensible a mayúsculas y acentos.</summary>
        public static string TextoBusqueda(string? texto)
        {
            if (string.IsNullOrWhiteSpace(texto)) return string.Empty;
            // FormD splits an accented letter into its base letter plus a combining mark, so
            // dropping NonSpacingMark removes the accent: "  Árbol " becomes "arbol".
            string s = texto.Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            // Recomposing to FormC puts the characters that remain back into their composed form.
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
