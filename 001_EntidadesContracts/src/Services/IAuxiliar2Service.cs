/*
 * Declares async lookups and writes for records keyed by a codigo and tipo string pair within a
 * codempresa.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAuxiliar2Service
{
    Task<Auxiliar2Dto> Top1(string codigo, string tipo, int codempresa);
    Task<int> CantReg(string tipo, int codempresa);
    Task<bool> ExisteReg(string codigo, string tipo, int codempresa);
    Task<List<Auxiliar2Dto>> ObtenerTodos(string tipo, int codempresa);
    Task Agregar(Auxiliar2Dto input);
    Task Modificar(Auxiliar2Dto input);
    Task Eliminar(string codigo, string tipo, int codempresa);
    /// <summary>
    /// ObtenerUltnum returns a string rather than an int, and it takes anio and a parameter named
    /// tipo1 where the other members use tipo.
    /// </summary>
    Task<string> ObtenerUltnum(string anio, string tipo1, int codempresa);
    /// <summary>
    /// Returns a Task&lt;bool&gt; for a given DateTime checked against the record named by codigo,
    /// tipo and codempresa.
    /// </summary>
    Task<bool> FechaDentroDeRango(string codigo, string tipo, int codempresa, DateTime fecha);
}
