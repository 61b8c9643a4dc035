/*
 * Holds the process-wide company code used in template lookups and as the fallback when a
 * template's company is 0.
 */
namespace Entidades.Client;

public static class ExtractoContext
{
    public static int CodEmpresa { get; set; }
}
