/*
 * Carries a remote server's FTP host, account, destination and upload flag, plus whether FTP and
 * zip passwords exist, without the passwords themselves.
 */
namespace Entidades.Contracts.Dtos
{
    public class ServidorRemotoResponseDto
    {
        public string servidorftp { get; set; }
        public string cuentaftp { get; set; }
        public string destinoftp { get; set; }
        public int subir { get; set; }
        public bool Tieneclaveftp { get; set; }
        public bool Tieneclaveseguridadzip { get; set; }
    }
}
