/*
 * Carries ten integer stage fields for the client order identified by codcliente, norden and
 * codempresa.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClienteEstadosInputDto
    {
        /// <summary>
        /// The stage fields from Verificado to Pagado are plain ints rather than bools, so any
        /// integer can be sent; only zero is given as their default.
        /// </summary>
        public int Verificado { get; set; }
        public int Contactado { get; set; }
        public int Recopilando { get; set; }
        public int Excepcion { get; set; }
        public int Rechazado { get; set; }
        public int Enviado { get; set; }
        public int Desistido { get; set; }
        public int Aprovado { get; set; }
        public int Desembolsado { get; set; }
        public int Pagado { get; set; }
        public string codcliente { get; set; }
        public string norden { get; set; }
        public int codempresa { get; set; }
    }
}
