using System;

// Stand-in: el descifrado de los ajustes SFTP guardados cifrados (SftpVpsHost2/User2/Pass2) no
// está en el código; esta clase no los descifra y rechaza la llamada.
namespace Crock
{
    public static class WallyWest
    {
        public static string DesEncriptar(string texto)
        {
            throw new NotSupportedException("El descifrado de los ajustes SFTP no está disponible en esta instalación.");
        }
    }
}
