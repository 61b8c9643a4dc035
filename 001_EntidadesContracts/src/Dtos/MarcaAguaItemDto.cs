namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Item de la galería pública de capturas.
    /// </summary>
    public class MarcaAguaItemDto
    {
        public string Archivo { get; set; }
        public long Bytes { get; set; }
        public string FechaUtc { get; set; }
        public string ContentType { get; set; }
    }
}
