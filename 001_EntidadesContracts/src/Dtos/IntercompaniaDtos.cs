/*
 * Inputs for intercompany setup and transfers. They cover an account mapping between a company and
 * a related company (receivable and payable accounts), a bank account assignment to a user, and a
 * per-company bank account policy switch. They also cover the transfer or loan request and its
 * result, which reports the origin and destination movement and voucher numbers.
 */
using System;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Entrada para guardar o actualizar el mapeo intercompañía entre dos bases/empresas.
/// </summary>
public class IntercompaniaCuentaInputDto
{
    public int Codempresa { get; set; }
    public int CodempresaRelacionada { get; set; }
    public string CodcuentaCobrar { get; set; } = "";
    public string CodcuentaPagar { get; set; } = "";
    /// <summary>
    /// Activo defaults to true, here and in the bank account assignment, so a new mapping is active
    /// unless the caller sets it false.
    /// </summary>
    public bool Activo { get; set; } = true;
}

public class CuentaBancariaUsuarioInputDto
{
    public int Codempresa { get; set; }
    public string Codcuentabancaria { get; set; } = "";
    public string Usuario { get; set; } = "";
    public bool Activo { get; set; } = true;
}

public class CuentaBancariaPoliticaInputDto
{
    public int Codempresa { get; set; }
    public bool Habilitada { get; set; }
}

/// <summary>
/// Entrada para ejecutar una transferencia/préstamo intercompañía atómica.
/// </summary>
public class TransferenciaIntercompaniaInputDto
{
    public int CodempresaOrigen { get; set; }
    public int CodempresaDestino { get; set; }
    public string CodcuentabancariaOrigen { get; set; } = "";
    public string CodcuentabancariaDestino { get; set; } = "";
    public DateTime Fecha { get; set; }
    public decimal Monto { get; set; }
    /// <summary>
    /// Tipo defaults to "PRESTAMO"; Monto is a decimal, unlike the double amounts in other inputs
    /// of this namespace.
    /// </summary>
    public string Tipo { get; set; } = "PRESTAMO";
    public string Descripcion { get; set; } = "";
    public string Documento { get; set; } = "";
    public bool PeriodoFuturoConfirmado { get; set; }
}

/// <summary>
/// Resultado de la transferencia/préstamo intercompañía atómica.
/// </summary>
public class TransferenciaIntercompaniaResultDto
{
    public bool Success { get; set; }
    /// <summary>
    /// Repetida is a flag of its own, separate from Success.
    /// </summary>
    public bool Repetida { get; set; }
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public int IdTransferencia { get; set; }
    public int CodmovimientoOrigen { get; set; }
    public int NumeroComprobanteOrigen { get; set; }
    public int CodmovimientoDestino { get; set; }
    public int NumeroComprobanteDestino { get; set; }
}
