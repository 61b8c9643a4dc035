namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Naturaleza de una cuenta del plan contable: solo puede ser debito o credito.
    /// </summary>
    public static class NaturalezaCuentaContable
    {
        public const char Deudora = 'D';
        public const char Acreedora = 'A';

        public static bool EsValida(char valor)
        {
            return valor == Deudora || valor == Acreedora;
        }
    }
}
