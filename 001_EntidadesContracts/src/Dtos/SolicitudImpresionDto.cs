/*
 * Describes a print request with a text fingerprint, and a tabular report payload.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class SolicitudImpresionDto
    {
        /// <summary>
        /// This defaults to `OpcionImpresion.SinImprimir`, so an unset request reads as
        /// "SIN_IMPRIMIR".
        /// </summary>
        public string Opcion { get; set; } = OpcionImpresion.SinImprimir;
        public int CopiasSolicitadas { get; set; }
        public string OrigenUi { get; set; } = "";
        public string NombreEquipo { get; set; } = "";
        public string ImpresoraSeleccionada { get; set; } = "";
        public string ModoSolicitado { get; set; } = "";

        /// <summary>
        /// Joins the six request fields as key=value pairs separated by ';', writing null strings
        /// as empty and copies in invariant culture. For example, `Opcion` "TICKET" and
        /// `CopiasSolicitadas` 2, with everything else empty, give
        /// "op=TICKET;ui=;eq=;imp=;modo=;cop=2".
        /// </summary>
        public string Huella()
        {
            return "op=" + (Opcion ?? "")
                + ";ui=" + (OrigenUi ?? "")
                + ";eq=" + (NombreEquipo ?? "")
                + ";imp=" + (ImpresoraSeleccionada ?? "")
                + ";modo=" + (ModoSolicitado ?? "")
                + ";cop=" + CopiasSolicitadas.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class SnapshotDatosReporteDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<string> Tipos { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
        public string TableName { get; set; } = "";
    }
}
