namespace Entidades.Contracts.Identificacion
{
    /// <summary>
    /// Tipo de una identificacion fiscal del Ecuador, como la clasifica
    /// <see cref="IdentificacionEc.Clasificar"/>.
    /// </summary>
    public enum TipoIdentificacionEc
    {
        Invalido,
        Cedula,
        RucNatural,
        RucSociedad,
        RucPublico,
        Pasaporte,
        Exterior,
        ConsumidorFinal
    }
}
