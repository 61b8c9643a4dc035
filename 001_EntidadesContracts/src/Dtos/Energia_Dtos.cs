/*
 * Plain data classes for energy tracking: area, meter and equipment records, meter readings,
 * operating consumptions, supplier invoices, a monthly reconciliation with detail rows, and a
 * diagram built from nodes. The classes have no behaviour. Property initializers give every string
 * an empty value and set fixed defaults for classifications, units, factors and flags, so no
 * string is null unless a caller assigns null. The reconciliation and the diagram hold their
 * children in lists created empty at construction.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
  // -------------------------------------------------------------------
  // Maestros
  // -------------------------------------------------------------------

  public class EnergiaAreaDto
  {
    /// <summary>
    /// The area, meter, equipment, input and invoice classes carry codempresa; the reading,
    /// consumption and reconciliation result classes do not.
    /// </summary>
    public int codempresa { get; set; }
    public int areaid { get; set; }
    /// <summary>
    /// areapadreid and poolid are nullable, so null can stand for no value; areaid is a plain int
    /// that is 0 when unset.
    /// </summary>
    public int? areapadreid { get; set; }
    public int? poolid { get; set; }

    public string codigo { get; set; } = "";
    public string nombre { get; set; } = "";
    public string nombrepadre { get; set; } = "";

    /// <summary>
    /// "COSTO" with 100m is the default pair here and in EnergiaEquipoDto; the consumption,
    /// reconciliation detail and diagram node classes declare the same pair starting at "" and 0.
    /// </summary>
    public string clasificacion { get; set; } = "COSTO";
    public decimal porcentajecosto { get; set; } = 100m;

    public string codcentrotrabajo { get; set; } = "";
    public string nombrecentrotrabajo { get; set; } = "";
    public string codcentrocostos { get; set; } = "";

    public string nombrepool { get; set; } = "";

    public bool activo { get; set; } = true;
    public string usuario { get; set; } = "";
  }

  /// <summary>
  /// The meter's parent id is nullable but its areaid is not, so a meter object always has an area
  /// id, 0 if unset, and may have no parent.
  /// </summary>
  public class EnergiaMedidorDto
  {
    public int codempresa { get; set; }
    public int medidorid { get; set; }

    public string codigo { get; set; } = "";
    public string nombre { get; set; } = "";

    public int? medidorpadreid { get; set; }
    public int areaid { get; set; }

    public string nombrearea { get; set; } = "";
    public string nombremedidorpadre { get; set; } = "";

    public string numeroserie { get; set; } = "";
    public string unidad { get; set; } = "KWH";
    public decimal multiplicador { get; set; } = 1m;

    public bool esprincipal { get; set; }
    public bool activo { get; set; } = true;
    public string usuario { get; set; } = "";
  }

  /// <summary>
  /// Equipment record whose electrical figures voltaje, amperaje and potenciaw start at 0, while
  /// the factor fields below start at non-zero defaults; medidorid is nullable.
  /// </summary>
  public class EnergiaEquipoDto
  {
    public int codempresa { get; set; }
    public int equipoid { get; set; }

    public string codigo { get; set; } = "";
    public string nombre { get; set; } = "";

    public int areaid { get; set; }
    public int? medidorid { get; set; }

    public string nombrearea { get; set; } = "";
    public string nombremedidor { get; set; } = "";

    public string tipoequipo { get; set; } = "MAQUINA";
    public string alimentacion { get; set; } = "TRIFASICO";

    public decimal voltaje { get; set; }
    public decimal amperaje { get; set; }
    public decimal potenciaw { get; set; }
    public bool potenciaesalida { get; set; }

    /// <summary>
    /// factorpotencia starts at 1m while eficiencia and factorcarga start at 100m, so the defaults
    /// do not share one magnitude.
    /// </summary>
    public decimal factorpotencia { get; set; } = 1m;
    public decimal eficiencia { get; set; } = 100m;
    public decimal hertz { get; set; } = 60m;
    public decimal factorcarga { get; set; } = 100m;

    /// <summary>
    /// Factor defaults are 100m for operacion and arranque, 20m for espera, 10m for mantenimiento
    /// and 0 for apagado.
    /// </summary>
    public string metodo { get; set; } = "PLACA_W";
    public decimal factoroperacion { get; set; } = 100m;
    public decimal factorespera { get; set; } = 20m;
    public decimal factorarranque { get; set; } = 100m;
    public decimal factorapagado { get; set; }
    public decimal factormantenimiento { get; set; } = 10m;

    public decimal kwharranqueciclo { get; set; }
    public decimal potenciakw { get; set; }
    public string formula { get; set; } = "";

    public string clasificacion { get; set; } = "COSTO";
    public decimal porcentajecosto { get; set; } = 100m;

    public string unidadproduccion { get; set; } = "";

    public bool activo { get; set; } = true;
    public string usuario { get; set; } = "";
  }

  // -------------------------------------------------------------------
  // Lecturas y consumos
  // -------------------------------------------------------------------

  public class EnergiaLecturaInputDto
  {
    /// <summary>
    /// DateTime.Now is read when the object is constructed, so an input left unset carries the
    /// local date and time of construction.
    /// </summary>
    public int codempresa { get; set; }
    public int medidorid { get; set; }
    public DateTime fechahora { get; set; } = DateTime.Now;
    public decimal lectura { get; set; }
    public bool reinicio { get; set; }
    /// <summary>
    /// Nullable, so null tells "no manual amount" apart from an explicit 0.
    /// </summary>
    public decimal? kwhperiodomanual { get; set; }
    public string observacion { get; set; } = "";
    public string usuario { get; set; } = "";
  }

  /// <summary>
  /// Reading as returned, with a long id; lecturaanterior is nullable while kwhperiodo is a plain
  /// decimal that is 0 when unset.
  /// </summary>
  public class EnergiaLecturaDto
  {
    public long lecturaid { get; set; }
    public int medidorid { get; set; }
    public DateTime fechahora { get; set; }
    public decimal lectura { get; set; }
    public decimal? lecturaanterior { get; set; }
    public decimal kwhperiodo { get; set; }
    public bool reinicio { get; set; }

    public string codigomedidor { get; set; } = "";
    public string nombremedidor { get; set; } = "";
    public string observacion { get; set; } = "";
  }

  public class EnergiaConsumoInputDto
  {
    public int codempresa { get; set; }
    public int areaid { get; set; }
    public int? equipoid { get; set; }
    public int? medidorid { get; set; }
    public int? ordenid { get; set; }

    /// <summary>
    /// DateTime.Today gives the local date at midnight, unlike fechahora in the reading input,
    /// which keeps the time of day.
    /// </summary>
    public DateTime fechaoperacion { get; set; } = DateTime.Today;
    public decimal horas { get; set; }
    public int ciclosarranque { get; set; }

    public decimal? potenciakwmanual { get; set; }
    public decimal? kwhmedido { get; set; }

    public string codcentrotrabajo { get; set; } = "";
    public string estadoequipo { get; set; } = "OPERACION";

    public decimal? cantidadprocesada { get; set; }
    public string unidadproduccion { get; set; } = "";
    public string observacion { get; set; } = "";
    public string clave { get; set; } = "";
    public string usuario { get; set; } = "";
  }

  /// <summary>
  /// Consumption result: kwhcalculado and kwhfinal are plain decimals while kwhmedido and
  /// kwhporunidad stay nullable; no code here derives one value from another.
  /// </summary>
  public class EnergiaConsumoDto
  {
    public long consumoid { get; set; }

    public int areaid { get; set; }
    public int? equipoid { get; set; }
    public int? medidorid { get; set; }
    public int? ordenid { get; set; }

    public string codigoarea { get; set; } = "";
    public string nombrearea { get; set; } = "";
    public string codigoequipo { get; set; } = "";
    public string nombreequipo { get; set; } = "";
    public string numeroorden { get; set; } = "";

    public DateTime fechaoperacion { get; set; }
    public decimal horas { get; set; }
    public int ciclosarranque { get; set; }

    public string codcentrotrabajo { get; set; } = "";
    public string estadoequipo { get; set; } = "";

    public decimal potenciakw { get; set; }
    public decimal factorestado { get; set; }
    public decimal kwhcalculado { get; set; }
    public decimal? kwhmedido { get; set; }
    public decimal kwhfinal { get; set; }

    public decimal? cantidadprocesada { get; set; }
    public string unidadproduccion { get; set; } = "";
    public decimal? kwhporunidad { get; set; }

    public string clasificacion { get; set; } = "";
    public decimal porcentajecosto { get; set; }
    public string observacion { get; set; } = "";
    public bool anulado { get; set; }
  }

  // -------------------------------------------------------------------
  // Factura de la distribuidora
  // -------------------------------------------------------------------

  public class EnergiaFacturaDto
  {
    public int codempresa { get; set; }
    public long facturaenergiaid { get; set; }

    /// <summary>
    /// anio and mes are plain ints with no range check in this class.
    /// </summary>
    public int anio { get; set; }
    public int mes { get; set; }

    public int? medidorid { get; set; }
    public string nombremedidor { get; set; } = "";

    public string proveedor { get; set; } = "";
    public string documento { get; set; } = "";

    public decimal kwhfacturado { get; set; }
    public decimal cargoenergia { get; set; }
    public decimal otroscargos { get; set; }
    public decimal impuestos { get; set; }
    public decimal totalpagado { get; set; }

    public bool impuestorecuperable { get; set; } = true;

    /// <summary>
    /// Stored values only; nothing in the class derives them from the charges or from kwhfacturado.
    /// </summary>
    public decimal costodistribuible { get; set; }
    public decimal tarifapromedio { get; set; }

    public string observacion { get; set; } = "";
    public string usuario { get; set; } = "";
  }

  // -------------------------------------------------------------------
  // Conciliacion de costos
  // -------------------------------------------------------------------

  public class EnergiaConciliacionDetalleDto
  {
    public int renglon { get; set; }

    public int areaid { get; set; }
    public string codigoarea { get; set; } = "";
    public string nombrearea { get; set; } = "";

    public int? equipoid { get; set; }
    public string codigoequipo { get; set; } = "";
    public string nombreequipo { get; set; } = "";

    public int? ordenid { get; set; }
    public string numeroorden { get; set; } = "";

    public string codcentrotrabajo { get; set; } = "";

    public string clasificacion { get; set; } = "";
    public decimal porcentajecosto { get; set; }

    public decimal kwhbase { get; set; }
    public decimal participacion { get; set; }

    public decimal kwhasignado { get; set; }
    public decimal costoasignado { get; set; }

    public decimal costoproduccion { get; set; }
    public decimal gastoperiodo { get; set; }
  }

  /// <summary>
  /// Reconciliation header. detalle is created as an empty list, so callers can add rows without a
  /// null check; fecha is nullable.
  /// </summary>
  public class EnergiaConciliacionDto
  {
    public long conciliacionid { get; set; }

    public int anio { get; set; }
    public int mes { get; set; }
    public int revision { get; set; }

    public decimal kwhfacturado { get; set; }
    public decimal kwhmedido { get; set; }
    public decimal kwhregistrado { get; set; }

    /// <summary>
    /// The difference and variation fields are stored as given; the class does not compute them
    /// from the three kWh totals.
    /// </summary>
    public decimal diferenciafacturamedidor { get; set; }
    public decimal diferenciamedidorregistro { get; set; }
    public decimal variacionporcentaje { get; set; }

    public decimal costofacturado { get; set; }
    public decimal costoproduccion { get; set; }
    public decimal gastoperiodo { get; set; }
    public decimal costonoasignado { get; set; }

    public string estado { get; set; } = "";
    public DateTime? fecha { get; set; }

    public List<EnergiaConciliacionDetalleDto> detalle { get; set; } = new List<EnergiaConciliacionDetalleDto>();
  }

  // -------------------------------------------------------------------
  // Diagrama
  // -------------------------------------------------------------------

  public class EnergiaDiagramaNodoDto
  {
    /// <summary>
    /// The ids are strings, not ints, and start empty; a node refers to its parent through padreid
    /// within the flat nodos list.
    /// </summary>
    public string id { get; set; } = "";
    public string padreid { get; set; } = "";

    public string tipo { get; set; } = "";
    public string codigo { get; set; } = "";
    public string nombre { get; set; } = "";

    public string clasificacion { get; set; } = "";
    public decimal porcentajecosto { get; set; }
    public decimal potenciakw { get; set; }

    public bool activo { get; set; }
  }

  public class EnergiaDiagramaDto
  {
    public List<EnergiaDiagramaNodoDto> nodos { get; set; } = new List<EnergiaDiagramaNodoDto>();
  }
}
