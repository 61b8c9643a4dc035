namespace Entidades.Contracts.Identificacion
{
    /// <summary>
    /// Resultado de clasificar una identificacion fiscal del Ecuador.
    /// </summary>
    public sealed class ClasificacionIdentificacion
    {
        public string Numero { get; set; } = "";
        /// <summary>Cédula | RucNatural | RucSociedad | RucPublico | Pasaporte |
        /// Exterior | ConsumidorFinal | Invalido.</summary>
        public TipoIdentificacionEc Tipo { get; set; }
        public string TipoPersona { get; set; } = "";
        public bool Consultable { get; set; }
        public string Mensaje { get; set; } = "";

        public bool EsValido => Tipo != TipoIdentificacionEc.Invalido;
        public string TipoTexto => Tipo.ToString();
        public string TipoProveedorGalvefen => IdentificacionEc.TipoProveedorGalvefen(TipoPersona);
    }
}
