/*
 * Pairs a razon string with a valor string through get and set methods; both fields begin as null,
 * and the setters overwrite them without any check.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
    public class Motivo
    {
        private string razon;//Obligatorio
        private string valor;//Obligatorio

        public string getRazon()
        {
            return razon;
        }

        public void setRazon(string razon)
        {
            this.razon = razon;
        }

        public string getValor()
        {
            return valor;
        }

        public void setValor(string valor)
        {
            this.valor = valor;
        }

    }
}
