namespace Entidades.Contracts.Dtos;

public class IntegridadContabilizacionReporteDto
{
    // "Diarios contables" cuenta asientos, no movimientos documentales. La meta
    // operativa ("no negociable") es contabilidad cuadrada; que el cuadre documental
    // por punto de emisión coincida o no con la aritmética interna del asiento no
    // bloquea la entrega, pero se reporta sin maquillarlo.
    public int CantidadDiariosFaltantes { get; set; }
    public decimal MontoReferenciaDiariosFaltantes { get; set; }
    public int CantidadDiariosDescuadrados { get; set; }
    public decimal MontoReferenciaDiariosDescuadrados { get; set; }
    // Justificación contable del cuadre: SUM(debedolar) vs SUM(haberdolar) a nivel
    // mayor, sin depender del cruce por punto de emisión. Valor 0 = correcto.
    public decimal DiferenciaContableAbsoluta { get; set; }
    public int CantidadDiariosSinDetalle { get; set; }
    public int CantidadDiariosSinCuenta { get; set; }
    public int CantidadLineasSinCuenta { get; set; }
    public int CantidadIncidenciasApoyo { get; set; }
    public GalvefenTablaDto Resumen { get; set; } = new();
    public GalvefenTablaDto ResumenDocumentos { get; set; } = new();
    public GalvefenTablaDto Documentos { get; set; } = new();
    public GalvefenTablaDto MovimientosFisicos { get; set; } = new();
    public GalvefenTablaDto IncidenciasApoyo { get; set; } = new();
    public GalvefenTablaDto Cobertura { get; set; } = new();
}
