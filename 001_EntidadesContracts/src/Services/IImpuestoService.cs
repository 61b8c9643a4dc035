/*
 * Declares asynchronous reads and writes for impuesto entries and their accounts. Rate, existence
 * and removal calls all take a date together with an impuesto code, so an entry is addressed by
 * that pair. The rate comes back as a double, and the existence check returns an int rather than a
 * bool. Account queries, the three parameter lookups and the account save are keyed by company
 * number.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IImpuestoService
{
    Task<List<ImpuestoTarifaIvaDto>> ObtenerTarifa_IVA();
    Task<List<ImpuestoVigenteDto>> ObtenerTodosPorFecha(DateTime fecha);
    Task<List<ImpuestoDto>> ObtenerTodosPorCodimp(string codimp);
    Task<double> ObtenerTasa(DateTime fecha, string codimp);
    Task<int> Existe(DateTime fecha, string codimp);
    Task Agregar(ImpuestoDto input);
    Task Eliminar(string codimp, DateTime fecha);
    Task<List<ImpuestoCuentaIvaCompraDto>> ObtenerCuentaIvaCompra(int codempresa);
    Task<List<ImpuestoCuentaICEDto>> ObtenerCuentaICE(int codempresa);
    Task<string> ObtenerCuentaIvaPrincipalParam(int codempresa);
    Task<string> ObtenerCuentaIvaCincoPorcParam(int codempresa);
    Task<string> ObtenerCuentaIvaOchoPorcParam(int codempresa);
    Task GuardarCuentaImpuesto(int codempresa, string codimp, string codcuentaactivo1);
}
