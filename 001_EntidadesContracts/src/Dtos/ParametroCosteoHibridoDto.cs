namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Parametros de drift del costeo hibrido. Existe una fila por empresa en parametroscosteohibrido.
    /// </summary>
    public class ParametroCosteoHibridoDto
    {
        public int codempresa { get; set; }
        public decimal toleranciamaterialespct { get; set; }
        public decimal toleranciahoraspct { get; set; }
        public decimal horasjornadadia { get; set; } = 8m;
    }
}
