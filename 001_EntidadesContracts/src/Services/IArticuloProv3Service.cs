/*
 * Declares a broad async contract over staging tables named prov3, prov4 and prov5, each scoped by
 * company number. Many queries return ArticuloProv3TablaDto?, a nullable table that callers must
 * null-check. Writes and batch operations take one input DTO each. Several reads add a comprobante
 * filter or a fechaDesde–fechaHasta range.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloProv3Service
    {

        Task Agregar(ArticuloProv3Dto input);
        Task Eliminar(string pc, string usuario, int codempresa);

        /// <summary>
        /// Keyed by the pc and usuario strings plus company, the same pair that Eliminar uses, so
        /// rows are scoped to that combination.
        /// </summary>
        Task<ArticuloProv3TablaDto?> ObtenerTodos(string pc, string usuario, int codempresa);

        Task<ArticuloParametrizadoConDatosDto?> ObtenerArticuloParametrizado_ConDatos(
    int codempresa);

        Task AgregarArticuloParametrizado(ArticuloParametrizadoDto input);

        /// <summary>
        /// Takes an int bloqueo value together with a clave string and the company number.
        /// </summary>
        Task Bloquear(int bloqueo, string clave, int codempresa);

        Task CargarCuentas(ArticuloProv3CargarCuentasInputDto input);

        Task AgregarLote(ArticuloProv3AgregarLoteInputDto input);
        Task CargarCuentasLote(ArticuloProv3CargarCuentasLoteInputDto input);
        Task<ArticuloParametrizadoDto?> ObtenerArticuloParametrizado(int codempresa);

        /// <summary>
        /// Returns an int keyed by ClaveAac and company. ObtenerXML uses that same key pair.
        /// </summary>
        Task<int> RevisarEstadoFactura(string ClaveAac, int codempresa);

        /// <summary>
        /// Takes only a document string with no company number, unlike most other members of this
        /// interface.
        /// </summary>
        Task DeleteProv4(string Documento);

        Task DeleteProv4All(ArticuloProv3DeleteProv4AllInputDto input);

        Task Delete(int codempresa, string documento, string ruc);

        Task EliminarFactura(string factura, int codempresa);


        Task ActualizayElimina(int codempresa);

        Task<ArticuloProv3TablaDto?> ObtenerProv4(int codempresa, string comprobante);

        Task<ArticuloProv3TablaDto?> ObtenerProv5(int codempresa, string comprobante);

        Task<ArticuloProv3TablaDto?> ObtenerProv_Compras(int codempresa, string comprobante);

        /// <summary>
        /// The range variants add a fechaDesde and a fechaHasta to the comprobante filter.
        /// </summary>
        Task<ArticuloProv3TablaDto?> ObtenerProv_Compras_PorRangoFechas(int codempresa, string comprobante, System.DateTime fechaDesde, System.DateTime fechaHasta);

        Task<ArticuloProv3TablaDto?> ObtenerProv4_PorRangoFechas(int codempresa, string comprobante, System.DateTime fechaDesde, System.DateTime fechaHasta);


        Task<string> ObtenerNombre(string ruc);

        /// <summary>
        /// pc and usuario default to empty strings, so callers may pass only the company number.
        /// </summary>
        Task<ArticuloProv3TablaDto?> ObtenerSimilares(int codempresa, string pc = "", string usuario = "");

        Task<string> ObtenerXML(string ClaveAac, int codempresa);
        /// <summary>
        /// Both preparation entry points return the same result DTO. One takes a structured input
        /// and the other takes an XML text input.
        /// </summary>
        Task<ArticuloProv3PrepararHomologacionResultDto> PrepararHomologacion(ArticuloProv3PrepararHomologacionInputDto input);
        Task<ArticuloProv3PrepararHomologacionResultDto> PrepararHomologacionDesdeTexto(ArticuloProv3PrepararHomologacionXmlInputDto input);

        Task<ArticuloProv3TablaDto?> ObtenerRetencion(string factura, string tipoRetencion, int codempresa);

        Task AgregarProv4(ArticuloProv4InsertDto input);

        /// <summary>
        /// AgregarProv5 and AgregarProvEMI take the same input type and return the same result
        /// type, so the compiler cannot catch a call to the wrong one.
        /// </summary>
        Task<ArticuloProv5ResultDto> AgregarProv5(ArticuloProv5InsertDto input);

        Task<ArticuloProv3ImportarXmlLoteResultDto> ImportarXmlLote(ArticuloProv3ImportarXmlLoteInputDto input);

        Task<ArticuloProv5ResultDto> AgregarProvEMI(ArticuloProv5InsertDto input);
    }
}
