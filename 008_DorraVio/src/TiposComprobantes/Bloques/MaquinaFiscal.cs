/*
 * Three optional string auto-properties, marca, modelo and serie, each null until set.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class MaquinaFiscal
    {
        public string marca { get; set; }//Opcional
        public string modelo { get; set; }//Opcional
        public string serie { get; set; }//Opcional
    }
}
