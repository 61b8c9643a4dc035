namespace AplicacionContable
{
	public static class VariablesGlobales
	{		
		public static int CodEmpresa, Ambiente;
		public static string  NombreEmpresa, RUC, Usuario;
	}  
}
