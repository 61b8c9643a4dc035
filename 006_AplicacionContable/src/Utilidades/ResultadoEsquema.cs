namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Resultado de comprobar que esta Base de Datos tiene el esquema (tablas, columnas y
    /// procedimientos) que exige la versión de la aplicación que se está ejecutando.
    /// </summary>
    public sealed class ResultadoEsquema
    {
        /// <summary>True si el esquema existe y está completo.</summary>
        public bool Correcto { get; set; }

        /// <summary>
        /// True si la aplicación NO debe seguir ejecutándose.
        /// Si es false pero <see cref="Correcto"/> también es false, el aviso no es fatal.
        /// </summary>
        public bool Bloqueante { get; set; }

        /// <summary>
        /// Neither factory produces the non-fatal case (Correcto false, Bloqueante false); that
        /// needs the properties set directly.
        /// </summary>
        public string Titulo { get; set; }
        public string Mensaje { get; set; }

        /// <summary>
        /// Versión del esquema de esta aplicación.
        /// </summary>
        public string VersionEsquema { get; set; }

        /// <summary>Migraciones que se aplicaron automáticamente (0 o más).</summary>
        public int MigracionesAplicadas { get; set; }

        /// <summary>
        /// A success result is never blocking. The title is fixed, and only the message, version
        /// and migration count vary.
        /// </summary>
        public static ResultadoEsquema Ok(string version, int aplicadas, string mensaje)
        {
            return new ResultadoEsquema
            {
                Correcto = true,
                Bloqueante = false,
                Titulo = "Esquema al dia",
                Mensaje = mensaje,
                VersionEsquema = version,
                MigracionesAplicadas = aplicadas
            };
        }

        /// <summary>
        /// Always Correcto false and Bloqueante true. VersionEsquema stays null and
        /// MigracionesAplicadas stays 0.
        /// </summary>
        public static ResultadoEsquema Bloquea(string titulo, string mensaje)
        {
            return new ResultadoEsquema
            {
                Correcto = false,
                Bloqueante = true,
                Titulo = titulo,
                Mensaje = mensaje
            };
        }
    }
}
