/*
 * Static fields shared process-wide; they start at zero or null.
 */
namespace AplicacionContable
{
	public static class VariablesGlobales
	{		
		public static int CodEmpresa, Ambiente, Ejercicio;
		public static string  NombreEmpresa, RUC, Usuario, Perfil, NotifierBaseUrl;
	}  
}
