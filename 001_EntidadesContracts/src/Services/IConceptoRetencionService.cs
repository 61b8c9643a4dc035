/*
 * Declares the asynchronous contract for retention concepts keyed by codconcepto. It covers single
 * and full reads, four combo listings, existence checks and a search. It also covers account
 * lookups per company and per concept, plus add, modify, delete, account update and an atomic
 * save.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IConceptoRetencionService
    {
        /// <summary>
        /// These reads and the first existence check take no company, so the concept catalog is
        /// shared across companies, while the account lookups below are per company.
        /// </summary>
        Task<ConceptoRetencionDto> Top1(string codconcepto);
        Task<List<ConceptoRetencionDto>> ObtenerTodos();
        Task<List<ConceptoRetencionCboDto>> CboConceptos();
        Task<List<ConceptoRetencionCboDto>> CboConceptosAll();
        Task<List<ConceptoRetencionCboDto>> CboConceptosIVA();
        Task<bool> ExisteReg(string codconcepto);
        Task<List<ConceptoRetencionCuentaDto>> ConceptoCuentas(int codempresa);
        Task<List<ConceptoRetencionBuscarDto>> Buscar(ConceptoRetencionBuscarInputDto input);
        Task<List<ConceptoRetencionCtaRetDto>> ConceptoCuentasRetencion(string codconcepto, int codempresa);
        /// <summary>
        /// This existence check adds supplier and company to the concept code.
        /// </summary>
        Task<bool> ExisteReg2(string codconcepto, string codproveedor, int codempresa);
        Task Agregar(ConceptoRetencionDto dto);
        Task Modificar(ConceptoRetencionDto dto);
        Task Eliminar(string codconcepto);
        Task ActualizaCtas(ConceptoRetencionActualizaCtasInputDto input);
        /// <summary>
        /// The atomic save returns a result DTO, whereas Agregar and Modificar return nothing.
        /// </summary>
        Task<ConceptoRetencionGuardarAtomicoResultDto> GuardarAtomico(ConceptoRetencionGuardarAtomicoInputDto input);
    }
}
