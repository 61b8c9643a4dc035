using System;

namespace AplicacionContable
{
    /// <summary>Versión instalada: la línea <c>VersionActual</c> de <c>version.cfg</c> junto al EXE
    /// (el worker de documentos la compara con la del FTP); null si no hay version.cfg.</summary>
    internal static class InfoVersion
    {
        public static Version VersionActual
        {
            get { return Version.TryParse(ActualizadorLegacy.LeerVersionInstalada(), out Version v) ? v : null; }
        }
    }
}
