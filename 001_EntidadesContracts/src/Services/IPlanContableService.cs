/*
 * Declares the asynchronous contract for a company's chart of accounts. It covers single-account
 * lookups, many tabular queries returning GalvefenTablaDto, and existence checks returning bool.
 * It also has single-item and list writes, copying between companies, and proposals for the next
 * account code. Most members take an int company code, but its position varies, so callers must
 * watch argument order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPlanContableService
    {
        /// <summary>
        /// Takes the account code before the company code, whereas ProponerCuentaHija and
        /// SiguienteCuenta take the company code first.
        /// </summary>
        Task<PlanContableDto> Top1(string codcuenta, int codempresa);

        Task<int> CantReg(int codempresa);

        Task<GalvefenTablaDto> ObtenerTodos(int codempresa);

        Task<GalvefenTablaDto> ObtenerCuentasApertura(int codempresa);

        Task<GalvefenTablaDto> CboObtener(int codempresa);

        Task<GalvefenTablaDto> Buscar(PlanContableBuscarInputDto input);

        Task<GalvefenTablaDto> ObtenerCuentaTipo(string tipo, int codempresa);

        /// <summary>
        /// The four numbered title queries and the movement query share one signature and return
        /// type, differing only in name.
        /// </summary>
        Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo1(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo2(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo3(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolTitulo4(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosBusquedaArbolMov(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosPlanCompleto(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosMovimientos(int codempresa);
        Task<GalvefenTablaDto> Cbo(int codempresa);
        Task<GalvefenTablaDto> CboObtenerCuentasMov(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosMovimientos2(int codempresa);

        /// <summary>
        /// ExisteReg, ExisteReg2, ExisteRegCuenta and EsdeMovimiento share the same (account,
        /// company) string-then-int signature and return bool. ExisteCuenta4 instead takes an input
        /// DTO and returns a table.
        /// </summary>
        Task<bool> ExisteReg(string codcuenta, int codempresa);
        Task<bool> ExisteReg2(string codcuenta, int codempresa);
        Task<GalvefenTablaDto> ExisteCuenta4(PlanContableExisteCuenta4InputDto input);

        Task<bool> ExisteRegCuenta(string codcuenta, int codempresa);
        Task<bool> EsdeMovimiento(string codcuenta, int codempresa);

        Task Agregar(PlanContableDto input);
        /// <summary>
        /// Takes a list of account DTOs in one call and returns an ImportarCatalogoResultDto,
        /// unlike Agregar, which takes one DTO and returns nothing.
        /// </summary>
        Task<ImportarCatalogoResultDto> ImportarAtomico(List<PlanContableDto> items);
        Task Modificar(PlanContableDto input);
        /// <summary>
        /// Takes only the account and company keys, not a DTO; EliminarTodo takes only the company
        /// code.
        /// </summary>
        Task Eliminar(string codcuenta, int codempresa);
        Task EliminarTodo(int codempresa);
        Task<CargaPlanContableAtomicoResultDto> CargarPlanAtomicoAsync(CargaPlanContableAtomicoInputDto input);

        /// <summary>
        /// Takes the source company first and the destination second and returns a string; both are
        /// int, so swapping them still compiles.
        /// </summary>
        Task<string> CopiarPlanContable(int codempresaorigen, int codempresadestino);
        Task<GalvefenTablaDto> BuscaCuentaContableAdelantoCliente(string codcliente, int codempresa);

        Task<string> OrganizaCuentaMadre(int codempresa);

        Task<GalvefenTablaDto> ObtenerTodosNombre(string nombre, int codempresa);
        Task<GalvefenTablaDto> ObtenerCuentasGenerales(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosNombreDetalle_porCentro(string centro, int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosNombreDetalle(string nombre, int codempresa);
        Task<GalvefenTablaDto> ObtenerPorGrupo(string nombre, int codempresa);
        Task<bool> CuentaGastoCosto(string codcuenta, int codempresa);

        /// <summary>
        /// Takes the company code first, then the type and parent strings, unlike the account-first
        /// order of Top1 and the existence checks.
        /// </summary>
        Task<PlanContablePropuestaCuentaHijaDto> ProponerCuentaHija(
            int codempresa,
            string tipo,
            string padre);

        Task<PlanContableSiguienteCuentaDto> SiguienteCuenta(
            int codempresa,
            string madre);
    }
}
