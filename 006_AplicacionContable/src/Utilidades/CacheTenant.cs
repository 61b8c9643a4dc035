using Entidades.Client;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Clave de caché por empresa dentro de la sesión vigente: un cambio de usuario o de empresa
    /// (<see cref="HttpFactory.GeneracionSesion"/>) deja fuera lo guardado antes.
    /// </summary>
    public static class CacheTenant
    {
        public static string Clave(int codEmpresa)
        {
            return HttpFactory.GeneracionSesion + "|" + codEmpresa;
        }
    }
}
