/*
 * Describes a reprint request and its result; ASolicitud turns the request into a
 * SolicitudImpresionDto by copying five string members and mapping Copias to CopiasSolicitadas.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ReimpresionInputDto
    {
        public int Codfactura { get; set; }
        public string TipoDocumento { get; set; } = "FACTURA";
        public string Opcion { get; set; } = "RIDE";
        public string ModoSolicitado { get; set; } = "";
        public int Copias { get; set; }
        public Guid? SnapshotOrigenId { get; set; }
        public string OrigenUi { get; set; } = "";
        public string NombreEquipo { get; set; } = "";
        public string ImpresoraSeleccionada { get; set; } = "";

        /// <summary>
        /// Codfactura, TipoDocumento and SnapshotOrigenId are not copied. Each call builds a new
        /// object, so later edits to this input leave an earlier request unchanged. An input left
        /// at its defaults yields Opcion "RIDE", empty strings for the other copied members, and
        /// CopiasSolicitadas 0.
        /// </summary>
        public SolicitudImpresionDto ASolicitud()
        {
            return new SolicitudImpresionDto
            {
                Opcion = Opcion,
                OrigenUi = OrigenUi,
                NombreEquipo = NombreEquipo,
                ImpresoraSeleccionada = ImpresoraSeleccionada,
                ModoSolicitado = ModoSolicitado,
                CopiasSolicitadas = Copias
            };
        }
    }

    public class ReimpresionResultDto
    {
        public bool Success { get; set; }
        public bool Creado { get; set; }
        public string Code { get; set; } = "";
        public string Error { get; set; } = "";
        /// <summary>
        /// Null unless assigned, so a failed result can carry Code and Error without any print
        /// result.
        /// </summary>
        public ResultadoImpresionDto Impresion { get; set; }
    }
}
