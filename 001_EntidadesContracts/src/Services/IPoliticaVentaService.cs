using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    /// <summary>
    /// Motor de politicas de venta: vigentes por cliente/vendedor/caja, validacion de PIN
    /// de supervisor, excepciones y listas de soporte.
    /// </summary>
    public interface IPoliticaVentaService
    {
        Task<PoliticasVigentesDto> Vigentes(int codempresa, string codvendedorDoc, string codcliente);
        Task<PoliticaReglaSupervisorDto> ReglaSupervisor(int codempresa, string codcaja);

        /// <summary>Valida un PIN de supervisor. Devuelve el supervisor encontrado (sin el hash).</summary>
        Task<PoliticaResultadoDto> ValidarPin(PoliticaValidarPinInputDto input);

        /// <summary>Registra una excepcion aprobada por PIN; devuelve el CodigoUnico del registro.</summary>
        Task<long> RegistrarExcepcion(PoliticaExcepcionInputDto input);
        Task CompletarDocumento(PoliticaCompletarDocInputDto input);

        /// <summary>Costo competitivo (FIFO 1ra entrada -> cifrado_costo_unico -> costo promedio) por producto.</summary>
        Task<List<PoliticaCostoItemDto>> Costos(PoliticaCostosInputDto input);

        /// <summary>Solicita PIN al supervisor (push): crea la solicitud pendiente para una excepcion.</summary>
        Task<PoliticaSupervisorSolicitudDto> SupervisorSolicitudCrear(PoliticaSupervisorSolicitudInputDto input);

        /// <summary>Estado de una solicitud (lo sondea el vendedor mientras espera).</summary>
        Task<PoliticaSupervisorSolicitudEstadoDto> SupervisorSolicitudEstado(int codempresa, long id);

        /// <summary>El vendedor cancela su solicitud pendiente.</summary>
        Task<bool> SupervisorSolicitudCancelar(int codempresa, long id);

        // --- Mantenimiento (administracion de politicas) ---
        Task<List<PoliticaEmpresaDto>> ListarEmpresa(int codempresa);
        Task GuardarEmpresa(PoliticaGuardarEmpresaInputDto input);

        Task<List<PoliticaVendedorResumenDto>> VendedoresListar(int codempresa);
        Task<List<PoliticaVendedorDto>> ListarVendedor(int codempresa, string codvendedor);
        Task GuardarVendedor(PoliticaGuardarVendedorInputDto input);

        Task<List<PoliticaClienteRestriccionDto>> ClienteBuscar(int codempresa, string texto);
        Task<PoliticaResultadoDto> ClienteGuardar(PoliticaGuardarClienteInputDto input);
        Task<List<PoliticaClienteHistorialDto>> ClienteHistorial(int codempresa, string codcliente);

        Task<List<PoliticaChequeDevueltoDto>> ChequesListar(int codempresa, string codcliente);
        Task ChequeGuardar(PoliticaChequeInputDto input);
        Task ChequeDesactivar(PoliticaChequeDesactivarInputDto input);

        Task<List<PoliticaCarteraDto>> CarteraListar(int codempresa, string codvendedor);
        Task CarteraAsignar(PoliticaCarteraInputDto input);

        // --- Supervisores (PIN individual) ---
        Task<List<PoliticaSupervisorDto>> SupervisoresListar(int codempresa);
        Task<PoliticaResultadoDto> SupervisorGuardar(PoliticaSupervisorInputDto input);
        Task<List<PoliticaExcepcionReporteDto>> ExcepcionReporte(int codempresa, System.DateTime desde,
            System.DateTime hasta, string codvendedor);
    }
}
