/*
 * Defines four sets of string constants for printing: option, delivery mode, state and action.
 * Each set has a static check that accepts only its own exact values. The checks use `==`, which
 * is ordinal and case-sensitive, so "ride" fails and null fails every check.
 */
namespace Entidades.Contracts.Dtos
{
    public static class OpcionImpresion
    {
        public const string Ride = "RIDE";
        public const string Ticket = "TICKET";
        /// <summary>
        /// This is the same text as `EstadoImpresion.SinImprimir`, so that one string passes both
        /// `OpcionImpresion.EsValida` and `EstadoImpresion.EsValido`.
        /// </summary>
        public const string SinImprimir = "SIN_IMPRIMIR";

        public static bool EsValida(string valor)
        {
            return valor == Ride || valor == Ticket || valor == SinImprimir;
        }
    }

    public static class ModoEntregaImpresion
    {
        public const string Directa = "DIRECTA";
        public const string VistaPrevia = "VISTA_PREVIA";
        public const string Descarga = "DESCARGA";
        /// <summary>
        /// `Ninguno` is a valid value in its own right. An empty string fails `EsValido`.
        /// </summary>
        public const string Ninguno = "NINGUNO";

        public static bool EsValido(string valor)
        {
            return valor == Directa
                || valor == VistaPrevia
                || valor == Descarga
                || valor == Ninguno;
        }
    }

    public static class EstadoImpresion
    {
        public const string DatosListos = "DATOS_LISTOS";
        public const string PendientePdf = "PENDIENTE_PDF";
        public const string GenerandoPdf = "GENERANDO_PDF";
        public const string PdfListo = "PDF_LISTO";
        public const string SinImprimir = "SIN_IMPRIMIR";
        public const string Fallido = "FALLIDO";

        public static bool EsValido(string valor)
        {
            return valor == DatosListos
                || valor == PendientePdf
                || valor == GenerandoPdf
                || valor == PdfListo
                || valor == SinImprimir
                || valor == Fallido;
        }

        /// <summary>
        /// Only `DatosListos` and `PdfListo` return true. For example, `GenerandoPdf` passes
        /// `EsValido` but is not deliverable, and "FALLIDO" is valid but not deliverable either.
        /// </summary>
        public static bool EsEntregable(string valor)
        {
            return valor == DatosListos || valor == PdfListo;
        }
    }

    public static class AccionImpresion
    {
        public const string Descargar = "DESCARGAR";
        public const string Previsualizar = "PREVISUALIZAR";
        public const string Imprimir = "IMPRIMIR";

        public static bool EsValida(string valor)
        {
            return valor == Descargar
                || valor == Previsualizar
                || valor == Imprimir;
        }
    }
}
