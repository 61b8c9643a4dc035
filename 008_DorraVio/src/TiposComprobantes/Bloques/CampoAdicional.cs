/*
 * Carries one name-value pair of strings with Java-style getters and setters. Both fields start as
 * null, and the setters store whatever is passed without any check.
 */
namespace DorraVio.TiposComprobantes.Bloques
{
   public class CampoAdicional
   {	
        private string nombre;//Obligatorio	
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
