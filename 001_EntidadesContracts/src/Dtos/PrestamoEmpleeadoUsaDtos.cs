/*
 * Request and response shapes for employee loans. They cover catalogs for the entry screen, a loan
 * with its installment schedule, a paged list, and save and annul inputs that share one result
 * type. Amounts and dates travel as strings rather than decimal or DateTime, so parsing and
 * formatting happen outside these classes. The save and annul inputs each carry an IdempotencyKey.
 * Annul also carries an Rv string, matching the one PrestamoEmpleadoUsaDto exposes. Every list
 * property starts as an empty list.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class PrestamoEmpleadoUsaEmpleadoDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string BasePago { get; set; }
        public string SueldoSemanal { get; set; }
    }

    public class PrestamoEmpleadoUsaCuentaEmpleadoDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Cuenta { get; set; }
        public string NombreCuenta { get; set; }
    }

    public class PrestamoEmpleadoUsaCatalogosDto
    {
        /// <summary>
        /// PuedeOperar and CuentaConfigurada are independent flags returned alongside the option
        /// lists.
        /// </summary>
        public bool PuedeOperar { get; set; }
        public string FechaHoy { get; set; }
        public bool CuentaConfigurada { get; set; }
        public List<PrestamoEmpleadoUsaEmpleadoDto> Empleados { get; set; }
            = new List<PrestamoEmpleadoUsaEmpleadoDto>();
        /// <summary>
        /// Bank accounts and cash boxes reuse NominaUsaOpcionDto. Employee accounts use their own
        /// type, which adds Cuenta and NombreCuenta.
        /// </summary>
        public List<NominaUsaOpcionDto> CuentasBancarias { get; set; }
            = new List<NominaUsaOpcionDto>();
        public List<NominaUsaOpcionDto> Cajas { get; set; } = new List<NominaUsaOpcionDto>();
        public List<PrestamoEmpleadoUsaCuentaEmpleadoDto> CuentasEmpleado { get; set; }
            = new List<PrestamoEmpleadoUsaCuentaEmpleadoDto>();
    }

    /// <summary>
    /// One installment per IdRolUSA, with an Estado and separate application and reversal
    /// timestamps kept as strings.
    /// </summary>
    public class PrestamoEmpleadoUsaCuotaDto
    {
        public int IdRolUSA { get; set; }
        public string FechaDesde { get; set; }
        public string Monto { get; set; }
        public string Estado { get; set; }
        public string FechaAplicacionUtc { get; set; }
        public string FechaReversaUtc { get; set; }
    }

    public class PrestamoEmpleadoUsaDto
    {
        public int IdPrestamoUSA { get; set; }
        public int IdEmpleadoUSA { get; set; }
        public string Codigo { get; set; }
        public string Empleado { get; set; }
        public string Tipo { get; set; }
        public string Fecha { get; set; }
        public string Monto { get; set; }
        public string CuotaSemanal { get; set; }
        public string Saldo { get; set; }
        /// <summary>
        /// NumeroCuotas is nullable, so a loan can be defined by CuotaSemanal alone.
        /// </summary>
        public int? NumeroCuotas { get; set; }
        public string PrimeraSemana { get; set; }
        public string Detalle { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// FormaSalida comes with both Codcaja and Codcuentabancaria. Which one applies is not
        /// decided in this class.
        /// </summary>
        public string FormaSalida { get; set; }
        public string Codcaja { get; set; }
        public string Codcuentabancaria { get; set; }
        public string CodCuentaIngresoEgreso { get; set; }
        public string CodcuentaContable { get; set; }
        public int? Numerocomprobante { get; set; }
        /// <summary>
        /// IdMovimientoSalida is a long, unlike the int identifiers elsewhere in this file.
        /// </summary>
        public long? IdMovimientoSalida { get; set; }
        public string UsuarioAlta { get; set; }
        public string MotivoAnulacion { get; set; }
        public string Rv { get; set; }
        public List<PrestamoEmpleadoUsaCuotaDto> Cuotas { get; set; }
            = new List<PrestamoEmpleadoUsaCuotaDto>();
    }

    public class PrestamoEmpleadoUsaPaginaDto
    {
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }

        /// <summary>Suma Saldo de TODA la consulta, no de la pagina.</summary>
        public string SaldoTotal { get; set; }

        public List<PrestamoEmpleadoUsaDto> Items { get; set; } = new List<PrestamoEmpleadoUsaDto>();
    }

    /// <summary>
    /// There is no IdPrestamoUSA, so this input cannot name an existing loan. Saldo, Estado and Rv
    /// are also absent.
    /// </summary>
    public class PrestamoEmpleadoUsaGuardarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdEmpleadoUSA { get; set; }
        public string Tipo { get; set; }
        public string Fecha { get; set; }
        public string Monto { get; set; }
        public string CuotaSemanal { get; set; }
        public int? NumeroCuotas { get; set; }
        public string PrimeraSemana { get; set; }
        public string Detalle { get; set; }
        public string FormaSalida { get; set; }
        public string Codcaja { get; set; }
        public string Codcuentabancaria { get; set; }
        public string CodCuentaIngresoEgreso { get; set; }
    }

    public class PrestamoEmpleadoUsaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdPrestamoUSA { get; set; }
        public string Rv { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// Code, Error and Campo describe a failure. Prestamo stays null unless it is set, and Avisos
    /// starts as an empty list.
    /// </summary>
    public class PrestamoEmpleadoUsaResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }
        public PrestamoEmpleadoUsaDto Prestamo { get; set; }
        public List<string> Avisos { get; set; } = new List<string>();
    }
}
