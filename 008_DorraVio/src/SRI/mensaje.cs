namespace DorraVio
{
    /// <summary>
    /// Mensaje del SRI en las respuestas de recepción y de autorización. Es una sola clase que
    /// cumple el tipo mensaje de ambos servicios, para que el código que importa los dos
    /// espacios de nombres la use sin ambigüedad.
    /// </summary>
    public class mensaje : SRI.Recepcion.mensaje, SRI.Autorizacion.mensaje
    {
        public string identificador { get; set; }
        public string mensaje1 { get; set; }
        public string informacionAdicional { get; set; }
        public string tipo { get; set; }
    }
}
