/*
 * Data shapes for profile records: a display form, an add input, a search input, and a combined
 * save input with its result. None of these properties has an initializer. Strings start null, and
 * numbers and flags start at zero or false, until a caller or deserializer sets them.
 */
namespace Entidades.Contracts.Dtos
{
    public class PerfilDto
    {    
     
        public string perfil { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
    }
    public class PerfilAgregarInputDto
    {
        public string perfil { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
    }

    public class PerfilBuscarInputDto
    {
        public string licencia { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }

    public class PerfilGuardarAtomicoInputDto
    {
        public bool EsNuevo { get; set; }
        public string perfil { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// codempresaPerfil and codempresaActividad are separate ints. The company stored with the
        /// profile can therefore differ from the one sent with the usuario, accion, detalles and pc
        /// fields below.
        /// </summary>
        public int codempresaPerfil { get; set; }
        public int codempresaActividad { get; set; }
        public string usuario { get; set; }
        public string accion { get; set; }
        public string detalles { get; set; }
        public string pc { get; set; }
    }

    /// <summary>
    /// Beside Success, the result carries Error, the failing step name in PasoQueFallo, a Code, a
    /// TraceId and a Retryable flag. Any of these left unset stays null or false.
    /// </summary>
    public class PerfilGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
