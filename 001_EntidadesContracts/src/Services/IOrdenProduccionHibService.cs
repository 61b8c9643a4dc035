using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    /// <summary>
    /// Operaciones atómicas (BEGIN..COMMIT) del módulo Orden de Producción híbrido.
    /// Cada método es una unidad de trabajo con rollback automático ante cualquier error.
    /// Lectura de listas/grids delegada al EN_V3.ORDENPROD_SQL existente (solo CRUD nuevo se agrega aquí).
    /// </summary>
    public interface IOrdenProduccionHibService
    {
        // ---------------- Orden (cabecera + detalle + costos estándar + movimiento MP contable) ----------------
        Task<OphAtomicoResultDto> GuardarOrdenAtomica(OphAtomicoInputDto input);

        // ---------------- Requisiciones de materia prima ----------------
        Task<OphAtomicoResultDto> RegistrarRequisicion(int codempresa, int ordenid, OphRequisicionInputDto req);
        Task<OphAtomicoResultDto> AnularRequisicion(int codempresa, int requisicionid, OphReversoInputDto reverso);

        // ---------------- Horas de mano de obra ----------------
        Task<OphAtomicoResultDto> RegistrarHoras(int codempresa, int ordenid, OphHorasInputDto horas);
        Task<OphAtomicoResultDto> AnularHoras(int codempresa, int registroid, OphReversoInputDto reverso);
        /// <summary>MOD-1 Nivel 1: roster persistido (puede quedar vacío sin error).</summary>
        Task<List<OphPersonalDto>> ObtenerPersonal(int codempresa, int ordenid);
        /// <summary>Reemplaza el roster en DELETE+INSERT atómico con recálculo del header.</summary>
        Task<OphAtomicoResultDto> GuardarPersonal(int codempresa, int ordenid,
                                                  List<OphPersonalInputDto> personal);

        // ---------------- Horas de CIF (híbrido ABC+tradicional) ----------------
        Task<List<OphHorasCifDto>> ObtenerHorasCif(int codempresa, int ordenid);
        Task<OphAtomicoResultDto> RegistrarHorasCif(int codempresa, int ordenid, OphHorasCifInputDto horas);
        Task<OphAtomicoResultDto> AnularHorasCif(int codempresa, long registroid, OphReversoInputDto reverso);

        // ---------------- Drivers de CIF ----------------
        Task<OphAtomicoResultDto> RegistrarDrivers(int codempresa, int ordenid, List<OphDriverInputDto> drivers);

        // ---------------- Cierre + variación por cantidad real producida ----------------
        Task<OphAtomicoResultDto> Cerrar(int codempresa, int ordenid, decimal cantidadproducida,
                                         System.DateTime? fechacosto = null);

        // ---------------- Contabilización (asiento PCGE de cierre) ----------------
        Task<OphAtomicoResultDto> Contabilizar(int codempresa, int ordenid);

        // ---------------- Anulación con reverso contable (contraasiento) ----------------
        Task<OphAtomicoResultDto> Anular(int codempresa, int ordenid);

        // ---------------- Utilidades ----------------
        Task<decimal> ObtenerTarifaHora(int codempresa, string codempleado);

        // ============================================================
        //                       Lecturas (grids y detalles)
        // ============================================================
        Task<List<OphFilaDto>> ObtenerTodos(int codempresa);              // alias ligero sobre ListarV3
        Task<OphFilaDto> ObtenerPorCodigo(int codempresa, int ordenid);   // alias ligero
        Task<List<OphRequisicionDto>> ObtenerRequisiciones(int codempresa, int ordenid);
        Task<List<OphHorasDto>> ObtenerHoras(int codempresa, int ordenid);
        Task<List<OphDriverDto>> ObtenerDrivers(int codempresa, int ordenid);

        // ---------------- Alertas software-valuable (monitoreo semáforo) ----------------
        /// <summary>Alertas generadas automáticamente al registrar consumo (sobreconsumo, MP faltante, merma, varianza).</summary>
        Task<List<OphAlertaDto>> ObtenerAlertas(int codempresa, int ordenid);
        /// <summary>Bandeja de alertas pendientes de la empresa (soloNoAtendidas=true por defecto).</summary>
        Task<List<OphAlertaDto>> ObtenerAlertasPendientes(int codempresa, bool soloNoAtendidas);
        /// <summary>Marca la alerta como atendida (acción correctiva tomada).</summary>
        Task<OphAtomicoResultDto> AtenderAlerta(int codempresa, int alertaid, OphAtenderAlertaInputDto input);

        // ---------------- Margen de contribución (precio real venta − costo real) ----------------
        /// <summary>Lo que la OP le rinde a la empresa por las unidades vendidas en el período.
        /// Usa SOLO el precio real (importe) de lo facturado, nunca un precio inventado.</summary>
        Task<List<OphMargenContribucionDto>> ObtenerMargenContribucion(int codempresa, System.DateTime desde, System.DateTime hasta);

        /// <summary>Materiales requeridos por la orden.</summary>
        Task<List<OphMaterialRequeridoDto>> ObtenerMaterialesRequeridos(int codempresa, int ordenid);

        // ---------------- Vista previa de materiales (ingrediente premezclado en un paso) ----------------

        /// <summary>Calcula la explosión 1-paso de un producto terminado en periodo (frontera seca).
        /// Devuelve lista de ingredientes reales (preplanchado/pelambre/curtido/secado/micronizado/presecado)
        /// con su cantidad calculada, stock del lote usado, y advertencias de stock insuficiente.
        /// No requiere orden ni cabecera de OP.</summary>
        Task<OphVistaPreviaMaterialesDto> VistaPreviaMateriales(
            int codempresa, string codarticulo, decimal cantidad, string codalmacen);

        /// <summary>Registra el consumo pendiente de la orden.</summary>
        Task<OphAtomicoResultDto> ConsumirPendiente(int codempresa, int ordenid, OphConsumirPendienteInputDto input);
    }
}
