/*
 * Holds paging, sorting and filter values for one paged query and maps them to the contracts DTO.
 * A new instance asks for page 1 of 100 rows, ordered by "codremision" with direction "DESC". The
 * only typed filters are the two nullable issue-date bounds, and every other filter is text that
 * starts null.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class FiltroRemisionPaginado
    {
        public int    Pagina          { get; set; } = 1;
        public int    TamanoPagina    { get; set; } = 100;
        public string OrdenCampo      { get; set; } = "codremision";
        public string OrdenDireccion  { get; set; } = "DESC";

        public string FiltroNumero            { get; set; }
        /// <summary>
        /// The issue-date range is nullable at both ends, so a query can set only a start or only
        /// an end.
        /// </summary>
        public System.DateTime? FiltroFechaEmisionDesde { get; set; }
        public System.DateTime? FiltroFechaEmisionHasta { get; set; }
        public string FiltroTipo              { get; set; }
        public string FiltroNroComp           { get; set; }
        public string FiltroMotivo            { get; set; }
        public string FiltroPuntoPartida      { get; set; }
        public string FiltroPuntoLlegada      { get; set; }
        public string FiltroTransportista     { get; set; }
        public string FiltroPlaca             { get; set; }
        public string FiltroObservacion       { get; set; }
        public string FiltroIdDestinatario    { get; set; }
        public string FiltroNombreDestinatario{ get; set; }
        public string FiltroGuiaDoc           { get; set; }
        public string FiltroNroAutorizacion   { get; set; }
        public string FiltroRuta              { get; set; }
        public string FiltroStatus            { get; set; }
        public string FiltroGlobal            { get; set; }

        /// <summary>
        /// Unlike the internal ToDto methods of the other filter classes, this one is public, so
        /// code outside the assembly can build the DTO. It assigns all twenty-two properties to the
        /// same-named members; a new filter property must be added here too.
        /// </summary>
        public Entidades.Contracts.Dtos.RemisionPaginadoFiltroDto ToDto() => new Entidades.Contracts.Dtos.RemisionPaginadoFiltroDto
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
            FiltroNumero = FiltroNumero, FiltroFechaEmisionDesde = FiltroFechaEmisionDesde,
            FiltroFechaEmisionHasta = FiltroFechaEmisionHasta, FiltroTipo = FiltroTipo,
            FiltroNroComp = FiltroNroComp, FiltroMotivo = FiltroMotivo,
            FiltroPuntoPartida = FiltroPuntoPartida, FiltroPuntoLlegada = FiltroPuntoLlegada,
            FiltroTransportista = FiltroTransportista, FiltroPlaca = FiltroPlaca,
            FiltroObservacion = FiltroObservacion, FiltroIdDestinatario = FiltroIdDestinatario,
            FiltroNombreDestinatario = FiltroNombreDestinatario, FiltroGuiaDoc = FiltroGuiaDoc,
            FiltroNroAutorizacion = FiltroNroAutorizacion, FiltroRuta = FiltroRuta,
            FiltroStatus = FiltroStatus, FiltroGlobal = FiltroGlobal,
        };
    }
}
