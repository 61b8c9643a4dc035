/*
 * Shapes for dispatch guides: the header record, a page position, the save input that bundles the
 * header with detail lines and extra info, the save result, the extra-info entries and their edit
 * input, an annulment result, and the filter for the paged listing. The save input and the save
 * result each carry an IdempotencyKey that defaults to an empty string. The listing filter comes
 * with defaults for page, size and sort, so an empty filter still describes a complete request.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class RemisionDto
    {
        /// <summary>
        /// A long here and in the result's Codremision, but an int in RemisionInfoAdicionalDto and
        /// in codremisionOriginal. Numbers above 2,147,483,647 fit the header but not those
        /// extra-info keys.
        /// </summary>
        public long codremision { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecini { get; set; }
        public DateTime fecfin { get; set; }
        public string tipo { get; set; }
        public string nroauto { get; set; }
        public string nrocomp { get; set; }
        public string nrodecla { get; set; }
        public string codmotivo { get; set; }
        public string puntopart { get; set; }
        public string puntolleg { get; set; }
        public string codtransportista { get; set; }
        public string placa { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string iddestinatario { get; set; }
        public string nombredestinatario { get; set; }
        public string guiadoc { get; set; }
        public string nroautorizacion { get; set; }
        public string ruta { get; set; }
        public string status { get; set; }
        public string tipodestinatario { get; set; }
    }

    /// <summary>
    /// Posición de paginado.
    /// </summary>
    public class RemisionPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    /// <summary>
    /// Entrada del guardado de una guía de remisión: encabezado, detalles e
    /// información adicional.
    /// </summary>
    public class RemisionGuardarDto
    {
        public RemisionDto Encabezado { get; set; }
        /// <summary>
        /// Detalles and InfoAdicional start as empty lists, while Encabezado has no initializer and
        /// reads null unless it is set.
        /// </summary>
        public List<DetalleRemisionDto> Detalles { get; set; } = new List<DetalleRemisionDto>();
        public List<RemisionInfoAdicionalDto> InfoAdicional { get; set; } = new List<RemisionInfoAdicionalDto>();
        public string SerieFiscal { get; set; }
        public string FacturaNrocomp { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Resultado del guardado de una guía de remisión.
    /// </summary>
    public class RemisionResultadoGuardadoDto
    {
        /// <summary>
        /// False on a new instance, so a result that is never filled in reads as unsuccessful.
        /// </summary>
        public bool Exito { get; set; }
        public string Mensaje { get; set; }
        public string Code { get; set; }
        public string IdempotencyKey { get; set; } = "";  // eco de la clave de la petición
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public long Codremision { get; set; }
        public int DetallesInsertados { get; set; }
        public bool EsModificacion { get; set; }
        public string GuiadocAsignado { get; set; }
        public string NroautorizacionAsignada { get; set; }
        /// <summary>
        /// SecuencialAsignado and OperationId are nullable, so they read null rather than 0 or an
        /// empty Guid when nothing was assigned.
        /// </summary>
        public int? SecuencialAsignado { get; set; }
        public string EstadoSri { get; set; }
        public System.Guid? OperationId { get; set; }
        public string ConsultaEstadoUrl { get; set; }
        public string RideUrl { get; set; }
    }

    public class RemisionInfoAdicionalDto
    {
        public int codremision { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string campoAdicional { get; set; }
    }

    /// <summary>
    /// Elemento de la lista plana de información adicional.
    /// </summary>
    public class RemisionInfoAdicionalListaDto
    {
        public string nombre { get; set; }
        public string campoAdicional { get; set; }
    }

    /// <summary>
    /// Modificación de información adicional: las llaves de la fila guardada
    /// viajan explícitas junto con el nuevo valor.
    /// </summary>
    public class RemisionInfoAdicionalModificarInputDto
    {
        /// <summary>
        /// Nuevo holds the new values and the three *Original fields hold the stored row's key.
        /// This lets a single edit change nombre, which is part of that key.
        /// </summary>
        public RemisionInfoAdicionalDto Nuevo { get; set; }
        public int codremisionOriginal { get; set; }
        public int codempresaOriginal { get; set; }
        public string nombreOriginal { get; set; }
    }

    public class RemisionAnularResultDto
    {
        public bool Anulada { get; set; }
        /// <summary>
        /// An int with no initializer, so it reads 0 when no invoice is reported.
        /// </summary>
        public int CodFacturaVinculada { get; set; }
        public string Mensaje { get; set; }
    }

    /// <summary>
    /// Filtros del listado paginado de guías de remisión.
    /// </summary>
    public class RemisionPaginadoFiltroDto
    {
        public string FiltroNumero { get; set; }
        /// <summary>
        /// The date bounds are nullable, so an omitted bound stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? FiltroFechaEmisionDesde { get; set; }
        public DateTime? FiltroFechaEmisionHasta { get; set; }
        public string FiltroTipo { get; set; }
        public string FiltroNroComp { get; set; }
        public string FiltroMotivo { get; set; }
        public string FiltroPuntoPartida { get; set; }
        public string FiltroPuntoLlegada { get; set; }
        public string FiltroTransportista { get; set; }
        public string FiltroPlaca { get; set; }
        public string FiltroObservacion { get; set; }
        public string FiltroIdDestinatario { get; set; }
        public string FiltroNombreDestinatario { get; set; }
        public string FiltroGuiaDoc { get; set; }
        public string FiltroNroAutorizacion { get; set; }
        public string FiltroRuta { get; set; }
        public string FiltroStatus { get; set; }
        /// <summary>
        /// Like every string filter here, FiltroGlobal has no initializer and reads null when it is
        /// not supplied.
        /// </summary>
        public string FiltroGlobal { get; set; }

        /// <summary>
        /// With the defaults, an unfilled filter asks for page 1 of 100 rows, ordered by
        /// codremision descending.
        /// </summary>
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "codremision";
        public string OrdenDireccion { get; set; } = "DESC";
    }
}
