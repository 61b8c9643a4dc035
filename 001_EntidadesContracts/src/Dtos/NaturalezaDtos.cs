/*
 * Declares NaturalezaCuentaDto and two save results, each of which reports a string Error.
 */
namespace Entidades.Contracts.Dtos
{
    public class NaturalezaCuentaDto
    {
    }

    public class NaturalezaCuentaGuardarResultDto
    {
        public string Error { get; set; }
    }

    public class NaturalezaGrupoGuardarResultDto
    {
        public string Error { get; set; }
    }
}
