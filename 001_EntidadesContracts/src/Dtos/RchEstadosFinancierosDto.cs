/*
 * Holds report result rows, one class per row shape, built only from string, decimal, int, bool
 * and nullable DateTime properties. No class has any logic. Totals, deviations, percentages and
 * counts that look derived are plain settable values, so whoever fills a row must compute them and
 * keep them consistent, and consumers read them as given. Every string property starts as an empty
 * string, so a new row returns null only if null is assigned. Numbers start at zero, bools at
 * false, and DateTime? members at null. The classes share no state and need no call order.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// No member ties total to materiales, manodeobra and cif. Nothing divides to produce unitario,
    /// so a row with cantidadproducida zero still carries whatever unitario was stored.
    /// </summary>
    public class RchHojaCostoDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal cantidadplanificada { get; set; }
        public decimal cantidadproducida { get; set; }
        public decimal materiales { get; set; }
        public decimal manodeobra { get; set; }
        public decimal cif { get; set; }
        public decimal total { get; set; }
        public decimal unitario { get; set; }
    }

    /// <summary>
    /// There are four real, ppto and desv groups (mat, mod, cif, total) plus one desviacionpct. The
    /// class does not link matdesv to matreal and matppto, and totalreal is not the sum of the
    /// other real values.
    /// </summary>
    public class RchComparativoDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estadocontrol { get; set; } = "";
        public decimal cantidad { get; set; }
        public decimal matreal { get; set; }
        public decimal matppto { get; set; }
        public decimal matdesv { get; set; }
        public decimal modreal { get; set; }
        public decimal modppto { get; set; }
        public decimal moddesv { get; set; }
        public decimal cifreal { get; set; }
        public decimal cifppto { get; set; }
        public decimal cifdesv { get; set; }
        public decimal totalreal { get; set; }
        public decimal totalppto { get; set; }
        public decimal totaldesv { get; set; }
        public decimal desviacionpct { get; set; }
    }

    /// <summary>
    /// numordenes is an int, so it is limited to int.MaxValue, while valortotal has decimal
    /// precision.
    /// </summary>
    public class RchTableroEstadoDto
    {
        public string estado { get; set; } = "";
        public int numordenes { get; set; }
        public decimal valortotal { get; set; }
    }

    /// <summary>
    /// desviacionhoras and desviacionpct are stored independently of horaspermitidas and horasreal.
    /// Nothing here compares the hour figures.
    /// </summary>
    public class RchEficienciaModDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estadocontrol { get; set; } = "";
        public decimal cantidadproducida { get; set; }
        public decimal horaspermitidas { get; set; }
        public decimal horasreal { get; set; }
        public decimal desviacionhoras { get; set; }
        public decimal desviacionpct { get; set; }
        public decimal costoreal { get; set; }
    }

    /// <summary>
    /// The key fields poolid, anio and mes are plain ints with no range checks, so a mes outside 1
    /// to 12 can be stored. variacion is not worked out from incurrido and aplicado.
    /// </summary>
    public class RchCifAplicacionDto
    {
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public int poolid { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public bool esvariable { get; set; }
        public decimal incurrido { get; set; }
        public decimal aplicado { get; set; }
        public decimal variacion { get; set; }
    }

    /// <summary>
    /// tipo and tipotexto are separate, so the code and its text can disagree if a producer sets
    /// only one. fecha may be null while dias keeps its own value, which is 0 by default.
    /// </summary>
    public class RchAlertaDto
    {
        public int alertaid { get; set; }
        public int ordenid { get; set; }
        public string numero { get; set; } = "";
        public int tipo { get; set; }
        public string tipotexto { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string severidad { get; set; } = "";
        public decimal desviacionpct { get; set; }
        public decimal costodesviacion { get; set; }
        public DateTime? fecha { get; set; }
        public int dias { get; set; }
    }

    /// <summary>
    /// preciopiso is stored beside its parts. No member adds materiales, manodeobra and cifvariable
    /// or divides them by unidades.
    /// </summary>
    public class RchPrecioPisoDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal unidades { get; set; }
        public decimal materiales { get; set; }
        public decimal manodeobra { get; set; }
        public decimal cifvariable { get; set; }
        public decimal preciopiso { get; set; }
    }

    /// <summary>
    /// tieneasiento is separate from the entry fields. When it is false, numerocomprobante still
    /// reads 0, fechaasiento null and totaldebe 0 unless they are set.
    /// </summary>
    public class RchConciliacionDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal costoreal { get; set; }
        public bool tieneasiento { get; set; }
        public int numerocomprobante { get; set; }
        public DateTime? fechaasiento { get; set; }
        public decimal totaldebe { get; set; }
        public decimal diferencia { get; set; }
    }

    /// <summary>
    /// diferencia and rendimientopct are stored values. Nothing compares cantidadproducida with
    /// cantidadplanificada or handles a planned quantity of zero.
    /// </summary>
    public class RchRendimientoDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal cantidadplanificada { get; set; }
        public decimal cantidadproducida { get; set; }
        public decimal diferencia { get; set; }
        public decimal rendimientopct { get; set; }
    }

    /// <summary>
    /// abierta, fechacierre and dias are independent. An open row can carry a null fechacierre, and
    /// dias is not recomputed from the two dates.
    /// </summary>
    public class RchLeadTimeDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public DateTime? fechaapertura { get; set; }
        public DateTime? fechacierre { get; set; }
        public int dias { get; set; }
        public bool abierta { get; set; }
    }

    /// <summary>
    /// The row carries both numero and ordenid. exceso, excesopct and costoexceso are not derived
    /// from cantidadreal and cantidadpermitida.
    /// </summary>
    public class RchConsumoInsumoDto
    {
        public string numero { get; set; } = "";
        public int ordenid { get; set; }
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal cantidadreal { get; set; }
        public decimal cantidadpermitida { get; set; }
        public decimal exceso { get; set; }
        public decimal excesopct { get; set; }
        public decimal costoexceso { get; set; }
    }

    /// <summary>
    /// diferencia sits beside congelado and requisiciones, and no member computes it from them.
    /// </summary>
    public class RchValorizacionReqDto
    {
        public string numero { get; set; } = "";
        public int ordenid { get; set; }
        public string estado { get; set; } = "";
        public decimal congelado { get; set; }
        public decimal requisiciones { get; set; }
        public decimal diferencia { get; set; }
    }

    /// <summary>
    /// Nothing ensures that participacionpct across a set of rows adds up to any total.
    /// </summary>
    public class RchRankingInsumoDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string clase { get; set; } = "";
        public decimal cantidad { get; set; }
        public decimal costototal { get; set; }
        public decimal participacionpct { get; set; }
    }

    /// <summary>
    /// mermavalor is keyed by codarticulo plus the int anio and mes. The class enforces no
    /// uniqueness and no range on those keys.
    /// </summary>
    public class RchMermaDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int anio { get; set; }
        public int mes { get; set; }
        public decimal mermavalor { get; set; }
    }

    /// <summary>
    /// cumin, cumax, cuultimo and variacionpct are stored independently. The type does not keep
    /// cumin at or below cumax.
    /// </summary>
    public class RchCostoKardexEvolDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int movimientos { get; set; }
        public decimal cumin { get; set; }
        public decimal cumax { get; set; }
        public decimal cuultimo { get; set; }
        public decimal variacionpct { get; set; }
    }

    /// <summary>
    /// requisiciones is an int count, while cantidad and costototal are decimals.
    /// </summary>
    public class RchReqAlmacenDto
    {
        public string codalmacen { get; set; } = "";
        public int requisiciones { get; set; }
        public decimal cantidad { get; set; }
        public decimal costototal { get; set; }
    }

    /// <summary>
    /// fecha is nullable and usuario defaults to an empty string, so usuario can be read without a
    /// null check unless null is assigned.
    /// </summary>
    public class RchReqAnuladaDto
    {
        public int ordenid { get; set; }
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal cantidad { get; set; }
        public decimal costototal { get; set; }
        public DateTime? fecha { get; set; }
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// varprecio, vareficiencia and vartotal are independent decimals. vartotal is not their sum
    /// here, and no member uses the hour and tarifa values beside them.
    /// </summary>
    public class RchVarianzaModDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal horasreal { get; set; }
        public decimal horaspermitidas { get; set; }
        public decimal tarifareal { get; set; }
        public decimal tarifappto { get; set; }
        public decimal varprecio { get; set; }
        public decimal vareficiencia { get; set; }
        public decimal vartotal { get; set; }
    }

    /// <summary>
    /// tarifaponderada is not derived from costototal and horas, so a row with zero horas carries
    /// whatever value was set.
    /// </summary>
    public class RchModEmpleadoDto
    {
        public string codempleado { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal horas { get; set; }
        public decimal costototal { get; set; }
        public decimal tarifaponderada { get; set; }
        public int ordenes { get; set; }
    }

    /// <summary>
    /// Nothing divides costorealmod by unidades. modunitreal, modunitppto and diferencia are taken
    /// as given.
    /// </summary>
    public class RchCostoModProductoDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public decimal unidades { get; set; }
        public decimal costorealmod { get; set; }
        public decimal modunitreal { get; set; }
        public decimal modunitppto { get; set; }
        public decimal diferencia { get; set; }
    }

    /// <summary>
    /// No member or flag compares horasesperadas with horasreales. estado is free text.
    /// </summary>
    public class RchModFaltanteDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal horasesperadas { get; set; }
        public decimal horasreales { get; set; }
        public decimal costorealmod { get; set; }
    }

    /// <summary>
    /// A month is keyed by the int anio and mes. tarifaponderada is carried as given beside horas
    /// and costototal.
    /// </summary>
    public class RchTarifaMensualDto
    {
        public int anio { get; set; }
        public int mes { get; set; }
        public decimal horas { get; set; }
        public decimal costototal { get; set; }
        public decimal tarifaponderada { get; set; }
    }

    /// <summary>
    /// The row holds both poolid and the pool text. cifasignado is not computed from cantidaddriver
    /// and tasaaplicada.
    /// </summary>
    public class RchCifOrdenDriverDto
    {
        public string numero { get; set; } = "";
        public int ordenid { get; set; }
        public int poolid { get; set; }
        public string pool { get; set; } = "";
        public decimal cantidaddriver { get; set; }
        public decimal tasaaplicada { get; set; }
        public decimal cifasignado { get; set; }
        public bool esvariable { get; set; }
    }

    /// <summary>
    /// desviacion and desviacionpct are stored beside cifreal and cifppto without any link between
    /// them.
    /// </summary>
    public class RchCifComparativoDto
    {
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal cifreal { get; set; }
        public decimal cifppto { get; set; }
        public decimal desviacion { get; set; }
        public decimal desviacionpct { get; set; }
    }

    /// <summary>
    /// This has the same incurrido, aplicado and variacion trio as RchCifAplicacionDto, and is also
    /// keyed by codcuentagasto.
    /// </summary>
    public class RchCifCuentaDto
    {
        public string pool { get; set; } = "";
        public int poolid { get; set; }
        public string codcuentagasto { get; set; } = "";
        public int anio { get; set; }
        public int mes { get; set; }
        public decimal incurrido { get; set; }
        public decimal aplicado { get; set; }
        public decimal variacion { get; set; }
    }

    /// <summary>
    /// pools is an int count per categoria. No difference member exists between incurrido and
    /// aplicado.
    /// </summary>
    public class RchCifEstructuraDto
    {
        public string categoria { get; set; } = "";
        public int pools { get; set; }
        public decimal incurrido { get; set; }
        public decimal aplicado { get; set; }
    }

    /// <summary>
    /// tasa is stored, so nothing here divides costototal by volumendriver or meets a zero
    /// volumendriver.
    /// </summary>
    public class RchTasaCifEvolDto
    {
        public int poolid { get; set; }
        public string pool { get; set; } = "";
        public int anio { get; set; }
        public int mes { get; set; }
        public decimal costototal { get; set; }
        public decimal volumendriver { get; set; }
        public decimal tasa { get; set; }
    }

    /// <summary>
    /// costodesviacion and costodesfavorable are separate decimals with no size or sum relation
    /// enforced.
    /// </summary>
    public class RchParetoOrdenDto
    {
        public int ordenid { get; set; }
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int alertas { get; set; }
        public decimal costodesviacion { get; set; }
        public decimal costodesfavorable { get; set; }
    }

    /// <summary>
    /// Each row holds only an int alertas and a decimal costodesviacion per codarticulo. Row order
    /// is not part of the type.
    /// </summary>
    public class RchRankingMaterialAlertaDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int alertas { get; set; }
        public decimal costodesviacion { get; set; }
    }

    /// <summary>
    /// tipo and tipotexto can disagree here in the same way as in RchAlertaDto. tolerancia and
    /// desviacionpromedio are unrelated fields.
    /// </summary>
    public class RchEfectividadDto
    {
        public int tipo { get; set; }
        public string tipotexto { get; set; } = "";
        public int alertas { get; set; }
        public decimal tolerancia { get; set; }
        public decimal desviacionpromedio { get; set; }
    }

    /// <summary>
    /// Counts and costs are keyed by the ints anio, mes and tipo, with no range checks.
    /// </summary>
    public class RchTendenciaAlertaDto
    {
        public int anio { get; set; }
        public int mes { get; set; }
        public int tipo { get; set; }
        public string tipotexto { get; set; } = "";
        public int alertas { get; set; }
        public decimal costodesviacion { get; set; }
    }

    /// <summary>
    /// motivo is free text that defaults to an empty string. Only the int tipo is present, with no
    /// tipotexto.
    /// </summary>
    public class RchAlertaOutlierDto
    {
        public int alertaid { get; set; }
        public int ordenid { get; set; }
        public string numero { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public int tipo { get; set; }
        public decimal desviacionpct { get; set; }
        public decimal costodesviacion { get; set; }
        public string motivo { get; set; } = "";
    }

    /// <summary>
    /// erosionunit is not computed from costovarrealunit and costovarpptounit.
    /// </summary>
    public class RchMargenRecetaDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal unidades { get; set; }
        public decimal costovarrealunit { get; set; }
        public decimal costovarpptounit { get; set; }
        public decimal erosionunit { get; set; }
    }

    /// <summary>
    /// costounitprom sits beside costototal and unidades, and no division happens here.
    /// </summary>
    public class RchValorizacionPtDto
    {
        public string codalmacenpt { get; set; } = "";
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int ordenes { get; set; }
        public decimal unidades { get; set; }
        public decimal costototal { get; set; }
        public decimal costounitprom { get; set; }
    }

    /// <summary>
    /// The type does not stop several rows for one codarticulo from being marked activa.
    /// </summary>
    public class RchVersionRecetaDto
    {
        public string codarticulo { get; set; } = "";
        public int version { get; set; }
        public bool activa { get; set; }
        public decimal materialesunit { get; set; }
        public int ordenes { get; set; }
    }

    /// <summary>
    /// Monthly rows are keyed by codarticulo, anio and mes. costounitprom is set directly rather
    /// than derived.
    /// </summary>
    public class RchCostoUnitEvolDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int anio { get; set; }
        public int mes { get; set; }
        public int ordenes { get; set; }
        public decimal unidades { get; set; }
        public decimal costototal { get; set; }
        public decimal costounitprom { get; set; }
    }

    /// <summary>
    /// Nothing enforces unitmin ≤ unitprom ≤ unitmax or a non-negative unitstdev.
    /// </summary>
    public class RchDispersionDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public int ordenes { get; set; }
        public decimal unitmin { get; set; }
        public decimal unitmax { get; set; }
        public decimal unitprom { get; set; }
        public decimal unitstdev { get; set; }
    }
}
