namespace AplicacionContable.DocumentoElectronicoWorker
{
    /// <summary>
    /// Configuracion de firma digital y rutas de documentos de una empresa.
    /// </summary>
    internal sealed class CompanySettings
    {
        /// <summary>
        /// Cached per company for the whole process lifetime by the background service.
        /// </summary>
        public int CompanyId { get; set; }
        public int EnvironmentId { get; set; }
        public string CompanyName { get; set; }
        public string Ruc { get; set; }
        public string RutaAutorizado { get; set; }
        public string RutaLogo { get; set; }
        /// <summary>
        /// Must name an existing file or the document is not sent.
        /// </summary>
        public string RutaFirma { get; set; }
    }
}
