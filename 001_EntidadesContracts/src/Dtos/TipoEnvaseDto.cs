using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Contrato del tipo de envase (BIN / GAVETA) tal como viaja por la API y por el wire
    /// (JSON). Enum C# en vez de string por invariante del dominio: no hay valores arbitrarios.
    /// </summary>
    public enum TipoEnvase
    {
        Bin,
        Gaveta
    }

    /// <summary>Codificación canónica del wire. Única fuente de verdad para serializar.</summary>
    public static class TipoEnvaseValores
    {
        public const string Bin = "BIN";
        public const string Gaveta = "GAVETA";

        public static string Canonico(TipoEnvase tipo) => tipo == TipoEnvase.Gaveta ? Gaveta : Bin;

        /// <summary>Parseo exacto (OrdinalIgnoreCase).</summary>
        public static bool TryParse(string? value, out TipoEnvase tipo)
        {
            var canonical = (value ?? "").Trim();
            if (string.Equals(canonical, Bin, StringComparison.OrdinalIgnoreCase))
            {
                tipo = TipoEnvase.Bin;
                return true;
            }
            if (string.Equals(canonical, Gaveta, StringComparison.OrdinalIgnoreCase))
            {
                tipo = TipoEnvase.Gaveta;
                return true;
            }
            tipo = TipoEnvase.Bin;
            return false;
        }

        public static bool EsValido(string? value) => TryParse(value, out _);

        /// <summary>Devuelve el tipo opuesto (todo tipo distinto de BIN da BIN).</summary>
        public static TipoEnvase Contrario(TipoEnvase tipo) => tipo == TipoEnvase.Bin ? TipoEnvase.Gaveta : TipoEnvase.Bin;
    }
}
