using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    // Compartido entre Admin y Contabilidad (mismo contrato, distinto codempresa).
    public interface IPredespachoConsultaService
    {
        Task<PredespachoConsultaListadoDto> Paginado(PredespachoConsultaFiltroDto filtro);
        Task<PredespachoConsultaDetalleDto> Obtener(int numero, int codempresa);
        Task<List<PredespachoAgenciaDto>> Agencias(int codempresa);
        // Los 3 montos (imp, flete, cif) reusando los mismos cálculos de totales de impocab/FSum_CargaImporta y FSum_CargaCif.
        Task<List<PredespachoResumenConceptosDto>> ResumenConceptos(PredespachoResumenConceptosInputDto input);
    }
}
