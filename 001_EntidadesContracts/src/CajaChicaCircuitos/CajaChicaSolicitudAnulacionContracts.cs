/*
 * String constants for beneficiary kinds, cancellation-request states and support (sustento)
 * states.
 */
namespace Entidades.Contracts.CajaChicaCircuitos;

public static class CajaChicaBeneficiarioTipo
{
    public const string Beneficiario = "BENEFICIARIO";
    public const string Empleado = "EMPLEADO";
    public const string Proveedor = "PROVEEDOR";
    /// <summary>
    /// Ninguno is the empty string, not a named code.
    /// </summary>
    public const string Ninguno = "";
}

public static class CajaChicaSolicitudAnulacionEstado
{
    public const string Pendiente = "PENDIENTE";
    public const string Atendida = "ATENDIDA";
    public const string Rechazada = "RECHAZADA";
    public const string Cancelada = "CANCELADA";
}

public static class CajaChicaSustentoEstado
{
    public const string Pendiente = "PENDIENTE";
    public const string Completo = "COMPLETO";
    public const string NoAplica = "NO_APLICA";
}
