/*
 * Declares asynchronous access to CuentaBancariaTerceros records and spells out every type in full
 * instead of using directives. Records are found by codigo, or by tipoTitular plus an account
 * number. Reads take a company code, and writes take DTOs, except Eliminar.
 */
namespace Entidades.Contracts.Services;

public interface ICuentaBancariaTercerosService
{
    System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto> Top1ByCodigo(string codigo, int codempresa);
    System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto> Top1ByTitularCuenta(string tipoTitular, string cuenta, int codempresa);
    System.Threading.Tasks.Task<int> CantReg(int codempresa);
    System.Threading.Tasks.Task<bool> ExisteReg(string codigo, int codempresa);
    /// <summary>
    /// Filters by both tipoTitular and codigo and returns a list DTO distinct from the
    /// single-record DTO.
    /// </summary>
    System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosObtenerTodosDto>> ObtenerTodos(string tipoTitular, string codigo, int codempresa);
    /// <summary>
    /// Takes a proveedor string and returns combo-list DTOs.
    /// </summary>
    System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosCboDto>> Cbo(string proveedor, int codempresa);
    System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>> ObtenerTodosCriterio(string criterio, int codempresa);
    System.Threading.Tasks.Task<System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaBancariaTercerosDto>> ObtenerPorTitular(string tipoTitular, int codempresa);
    /// <summary>
    /// Returns a single paginated DTO rather than a list.
    /// </summary>
    System.Threading.Tasks.Task<Entidades.Contracts.Dtos.CuentaBancariaTercerosPaginadoDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
    /// <summary>
    /// Returns an int, while Modificar returns nothing.
    /// </summary>
    System.Threading.Tasks.Task<int> Agregar(Entidades.Contracts.Dtos.CuentaBancariaTercerosAgregarDto input);
    System.Threading.Tasks.Task Modificar(Entidades.Contracts.Dtos.CuentaBancariaTercerosModificarDto input);
    /// <summary>
    /// Takes nrocuenta, codigo and tipoTitular together, a wider key than the codigo alone used by
    /// Top1ByCodigo and ExisteReg.
    /// </summary>
    System.Threading.Tasks.Task Eliminar(string nrocuenta, string codigo, string tipoTitular, int codempresa);
}
