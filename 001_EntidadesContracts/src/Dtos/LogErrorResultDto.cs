/*
 * Result for one event: `Guardado` and `Duplicado` flags plus the `IdEvento`.
 */
namespace Entidades.Contracts.Dtos
{
    public class LogErrorResultDto
    {
        public bool Guardado { get; set; }

        public string IdEvento { get; set; }

        public bool Duplicado { get; set; }
    }
}
