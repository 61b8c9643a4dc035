/*
 * Holds one name and one value as strings behind plain get and set methods; nothing is validated,
 * so a null or empty value is kept as given.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
   public class DetalleAdicional
   {		
	private string nombre;	//Obligatorio
	private string valor;//Obligatorio		

        public string getNombre()
        {
            return nombre;
        }

        public void setNombre(string nombre)
        {
            this.nombre = nombre;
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
