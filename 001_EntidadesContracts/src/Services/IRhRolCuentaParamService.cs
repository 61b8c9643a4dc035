using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    /// <summary>
    /// Parámetros de cuenta contable del rol de pagos (tabla rhRolCuentaParam).
    /// Replica el comportamiento de la BD Clarion: filas por código de parámetro.
    /// Códigos ADMIN: 001 contabilizar mensual, 1000-1050 IESS préstamos, 2000-2080 por depto.
    /// </summary>
    public interface IRhRolCuentaParamService
    {
        /// <summary>Todos los parámetros de una empresa ordenados por ID.</summary>
        Task<List<RhRolCuentaParamDto>> ObtenerTodos(int codempresa);

        /// <summary>
        /// Actualiza la cuenta contable de un parámetro.
        /// Si la fila no existe, la crea con el texto genérico del catálogo Clarion.
        /// </summary>
        Task ActualizarCuenta(RhRolCuentaParamActualizarInputDto input);
    }
}
