/*
 * Bank account types as a row and as a code/name combo option.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoCuentaBancariaDto
    {
        public string codtipocuentabancaria  {get;set;}
        public   string nombre  {get;set;}
    }

    /// <summary>Opción cmbtipocuentabancaria (get_tiposcuentabancarias GeneraCxP.aspx.vb).</summary>
    public class TipoCuentaBancariaCboDto
    {
        /// <summary>
        /// Combo options expose Codigo/Nombre rather than the row's own names.
        /// </summary>
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
