namespace Entidades.Contracts.Dtos;

/// <summary>
/// Presupuesto del plan: costo estándar por producto y total.
/// </summary>
public class PphPresupuestoDto
{
    public string  codarticulo     { get; set; } = "";
    public string  nombre          { get; set; } = "";
    public decimal cantidad        { get; set; }
    public decimal materiales      { get; set; }
    public decimal manodeobra      { get; set; }
    public decimal cif             { get; set; }
    public decimal total           { get; set; }
    public decimal unitario        { get; set; }
    public decimal margenplaneado  { get; set; }
}

/// <summary>
/// Plan vs Ejecutado: cantidad y costo plan vs real con desviación.
/// </summary>
public class PphPlanVsRealDto
{
    public string  codarticulo    { get; set; } = "";
    public string  nombre         { get; set; } = "";
    public decimal cantidadplan   { get; set; }
    public decimal cantidadreal   { get; set; }
    public decimal costoplan      { get; set; }
    public decimal costoreal      { get; set; }
    public decimal desviacion     { get; set; }
    public decimal desviacionpct  { get; set; }
}

/// <summary>
/// Producción Real vs Presupuesto — cumplimiento y desviación.
/// </summary>
public class PphProdRealVsPresupDto
{
    public string  codarticulo              { get; set; } = "";
    public string  nombre                   { get; set; } = "";
    public decimal cantidadpresupuestada    { get; set; }
    public decimal cantidadreal             { get; set; }
    public decimal desviacion               { get; set; }
    public decimal cumplimientopct          { get; set; }
    public decimal desviacionpct            { get; set; }
    public int     ordenes                  { get; set; }
}

/// <summary>
/// Capacidad instalada vs utilizada por mes.
/// </summary>
public class PphCapacidadDto
{
    public int     mes              { get; set; }
    public string  periodo          { get; set; } = "";
    public decimal unidades         { get; set; }
    public decimal horasganadas      { get; set; }
    public decimal horasdisponibles  { get; set; }
    public decimal utilizacionpct    { get; set; }
    public decimal eficienciapct     { get; set; }
    public int     ordenes          { get; set; }
}
