/*
 * Maps an item type to its income, expense, inventory and cost accounts per company.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoArticuloCuentaDto
    {
        public  string codigo { get; set; }
        public   string tipoarticulo  {get;set;}
        public   string codcuentaingreso1  {get;set;}
        public   string codcuentaegreso1  {get;set;}
        public   int codempresa  {get;set;}
        public   string codcuentainventario  {get;set;}       
        public   string codcuentacosto  {get;set;}     
        /// <summary>
        /// inventario is an int flag rather than a bool.
        /// </summary>
        public int inventario { get; set; }
    }
}
