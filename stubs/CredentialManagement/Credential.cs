// Sustituto (stand-in) del envoltorio del Administrador de credenciales de Windows
// (espacio de nombres CredentialManagement), que no se puede tener fuera de Windows.
// Guarda cada credencial genérica en un archivo del perfil del usuario
// (<ApplicationData>/CredentialManagement/<tipo>_<target>), con la clave protegida por
// ProtectedData para el usuario actual. Solo tiene los miembros que usa DBAccess.DBDatos.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CredentialManagement
{
    public enum CredentialType
    {
        Generic = 1
    }

    public enum PersistanceType
    {
        LocalComputer = 2
    }

    public class Credential : IDisposable
    {
        public string Target { get; set; }
        public CredentialType Type { get; set; } = CredentialType.Generic;
        public PersistanceType PersistanceType { get; set; } = PersistanceType.LocalComputer;
        public string Username { get; set; }
        public string Password { get; set; }

        private string RutaArchivo()
        {
            string carpeta = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "CredentialManagement");
            return Path.Combine(carpeta, Type + "_" + Uri.EscapeDataString(Target));
        }

        /// <summary>Lee la credencial guardada con este Target y Type; false si no existe.</summary>
        public bool Load()
        {
            if (string.IsNullOrEmpty(Target))
                return false;

            string ruta = RutaArchivo();
            if (!File.Exists(ruta))
                return false;

            string[] lineas = File.ReadAllLines(ruta);
            if (lineas.Length < 3)
                return false;

            PersistanceType = (PersistanceType)Enum.Parse(typeof(PersistanceType), lineas[0]);
            Username = lineas[1];
            byte[] clave = ProtectedData.Unprotect(Convert.FromBase64String(lineas[2]), null, DataProtectionScope.CurrentUser);
            Password = Encoding.UTF8.GetString(clave);
            return true;
        }

        /// <summary>Guarda (o reemplaza) la credencial con este Target y Type.</summary>
        public bool Save()
        {
            if (string.IsNullOrEmpty(Target))
                return false;

            string ruta = RutaArchivo();
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            byte[] clave = ProtectedData.Protect(Encoding.UTF8.GetBytes(Password ?? ""), null, DataProtectionScope.CurrentUser);
            File.WriteAllLines(ruta, new[]
            {
                PersistanceType.ToString(),
                Username ?? "",
                Convert.ToBase64String(clave)
            });
            return true;
        }

        public void Dispose()
        {
        }
    }
}
