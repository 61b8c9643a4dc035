/*
 * Declares the asynchronous contract for reading and updating a per-company historical cost record
 * and its rows for a string codarticulo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IArticuloCostoHistoricoService
{
    Task<ArticuloCostoHistoricoDto?> Top1(string codarticulo, int codempresa);
    Task<bool> ExisteReg(string codarticulo, int codempresa);
    Task<List<ArticuloCostoHistorico_FilaHistDto>> ObtenerCostoHistorico(string codarticulo, int codempresa);
    Task ActualizaCostoHistorico(ArticuloCostoHistorico_ActualizaCostoDto input);
}
