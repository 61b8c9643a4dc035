/*
 * Enums shared by the client for results of API calls, atomic operations, connectivity, caches,
 * refreshes and the SRI pilot.
 */
namespace Entidades.Client
{
    public enum ApiFallo
    {
        RespuestaHttp,
        ServidorInalcanzable,
        TiempoAgotado,
        Otro
    }

    /// <summary>
    /// Has the same three members as the provision enum below but is a separate type, so values of
    /// one do not convert implicitly to the other.
    /// </summary>
    public enum EstadoResultadoCompraAtomica
    {
        Finalizado,
        TransporteIncierto,
        ConciliacionRequerida
    }

    public enum EstadoResultadoProvisionAtomica
    {
        Finalizado,
        TransporteIncierto,
        ConciliacionRequerida
    }

    public enum InternetConnectivityStatus
    {
        Available,
        NoInternet,
        Indeterminate
    }

    public enum LogoCacheEstado
    {
        SinCambios,
        Actualizado,
        SinLogo,
        SinConexion
    }

    /// <summary>
    /// Five possible origins for the bank-movement catalogs.
    /// </summary>
    public enum MovimientoBancoCatalogosOrigen
    {
        CacheVigente,
        CargaNueva,
        CargaPorVencimiento,
        Refresco,
        CargaCompartida
    }

    public enum RefreshOutcome
    {
        Renewed,
        Transient,
        Terminal,
        Unavailable
    }

    /// <summary>
    /// Six states for the SRI factura 01 pilot.
    /// </summary>
    public enum SriFactura01PilotState
    {
        NotApplicable,
        LegacyExplicit,
        Authorized,
        Rejected,
        Pending,
        Failed
    }
}
