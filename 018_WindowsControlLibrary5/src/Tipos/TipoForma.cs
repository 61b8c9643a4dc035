/*
 * Lists the shape kinds. The enum's description and each member's description are fetched from
 * resources by key.
 */
namespace Tipos
{
    using Localizablemente;

    [LocalisableDescription("TipoForma")]
    public enum TipoForma
    {
        [LocalisableDescription("TipoForma.Rectangulo")]
        Rectangulo,
        [LocalisableDescription("TipoForma.Circulo")]
        Circulo,
        [LocalisableDescription("TipoForma.Triangulo")]
        Triangulo
    }
}
