/*
 * Declares the asynchronous contract for empresa records: reads by codempresa, a save, a
 * create-company assistant, lookups by licence string and by pending documents, and atomic add,
 * modify and delete on the master record. Several queries return the generic GalvefenTablaDto
 * rather than a typed DTO per query.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IEmpresaService
    {
        // Lectura
        Task<EmpresaDto> Top1(int codempresa);
        Task<EmpresaTop2Dto> Top2(int codempresa);

        // Mutación atómica
        Task<EmpresaGuardarResultDto> GuardarAsync(EmpresaGuardarInputDto input);

        // Asistente crear-empresa.
        Task<EmpresaTribDto> GetTribAsync(int codempresa);
        Task<AsistenteCrearEmpresaResultDto> CrearEmpresaConTribAtomicoAsync(AsistenteCrearEmpresaInputDto input);
        Task<EmpresaModificarMaestroResultDto> ModificarEmpresaMaestroAtomicoAsync(EmpresaModificarMaestroInputDto input);

        // Consultas
        Task<GalvefenTablaDto> ObtenerTodosAsync(string licencia);
        Task<GalvefenTablaDto> ObtenerAccesoAsync(string licencia);
        Task<GalvefenTablaDto> ObtenerAcceso2Async(string licencia);
        Task<GalvefenTablaDto> DocumentosPendientesAsync(int codempresa);
        Task<GalvefenTablaDto> DocumentosPendientesConteoAsync(int codempresa);
        /// <summary>
        /// The pending-document queries narrow step by step: by company, as a count, by company and
        /// tipo, and finally a single document by coddoc, company and tipo.
        /// </summary>
        Task<GalvefenTablaDto> DocumentosPendientesFEAsync(int codempresa, string tipo);
        Task<GalvefenTablaDto> DocumentosPendientesUnicoAsync(int coddoc, int codempresa, string tipo);
        Task<bool> ExisteRegAsync(int codempresa);
        Task<string> ObtenerRucAsync(int codempresa);
        /// <summary>
        /// CantRegAsync takes no company code, unlike ExisteRegAsync and the other per-company
        /// lookups here.
        /// </summary>
        Task<int> CantRegAsync();
        Task<bool> ExisteDatosTribAsync(int codempresa);
        Task<GalvefenTablaDto> ObtenerDatosTribTablaAsync(int codempresa);

        // Mutaciones atómicas del maestro
        Task<EmpresaAgregarMaestroResultDto> AgregarEmpresaMaestroAtomicoAsync(EmpresaAgregarMaestroInputDto input);
        Task<EmpresaEliminarResultDto> EliminarEmpresaAtomicoAsync(int codempresa);
    }
}
