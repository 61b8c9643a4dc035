/*
 * Client-side article entity that mirrors one article record and sends its queries and changes to
 * the service reached through ServiceLocator.Articulo. Most operations come in two forms: an
 * awaitable one, and a blocking one that waits with GetAwaiter().GetResult(). Replies become
 * ADO.NET objects by four routes: single DTOs go through DtoToDataTable; generic column/row tables
 * go through GalvefenToDtTipado or GalvefenToDt after GalvefenUnwrap resolves each JSON cell;
 * multi-table replies become DataSets through TablasToDataSet; and the paginated grid goes through
 * TypedTableMaterializer. Instance state matters only for loading and saving. The constructors and
 * CreateAsync fill the properties through CopyFrom, and the Agregar/Modificar family send those
 * same properties through BuildCabecera, so the properties must be set before any save call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Instances are plain property bags with no connection or cache of their own. The lookup
    /// methods take every key as a parameter and read no instance state, so a fresh new Articulo()
    /// can run any of them; only the save methods and ModificarHistorico read the properties.
    /// </summary>
    public class Articulo
    {
        // ---------- Propiedades ----------
        public double stockactual { get; set; }
        public double stockmin { get; set; }
        public double stockmax { get; set; }
        public double stockreposicion { get; set; }
        /// <summary>
        /// The precio, costo, costopro and rentabilidad pairs are doubles here and are all sent in
        /// the header on save; the paginated grid types the precio, costo and rentabilidad columns
        /// as decimal instead.
        /// </summary>
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double costo1 { get; set; }
        public double costo2 { get; set; }
        public double costoFOB { get; set; }
        public double costopro1 { get; set; }
        public double costopro2 { get; set; }
        public double rentabilidad1 { get; set; }
        public double rentabilidad2 { get; set; }
        public double packstandard { get; set; }
        public double media { get; set; }
        /// <summary>
        /// Filled from the DTO by CopyFrom and sent as the outer Codempresa of every GuardarMaestro
        /// and ModificarHistorico request rather than inside the header object.
        /// </summary>
        public int codempresa { get; set; }
        public int catalogo1 { get; set; }
        public int catalogo2 { get; set; }
        /// <summary>
        /// String properties start empty, and CopyFrom turns null DTO strings into empty strings as
        /// well, so a reader sees null only if a caller assigns one directly.
        /// </summary>
        public string codarticulo { get; set; } = "";
        public string codauxiliar1 { get; set; } = "";
        public string codauxiliar2 { get; set; } = "";
        public string nombre { get; set; } = "";
        public string modelo { get; set; } = "";
        public string codgrupo { get; set; } = "";
        public string codsubgrupo { get; set; } = "";
        public string codmedida { get; set; } = "";
        public string tipoarticulo { get; set; } = "";
        /// <summary>
        /// The DateTime properties start at a fixed placeholder value and keep it whenever no
        /// lookup runs or the service returns null, because CopyFrom is then skipped.
        /// </summary>
        public DateTime fechaingreso { get; set; } = new DateTime(1901, 1, 1);
        public string observacion { get; set; } = "";
        public string codigobarra { get; set; } = "";
        public string codimp { get; set; } = "";
        public string nropieza { get; set; } = "";
        public string codproveedor1 { get; set; } = "";
        public string codproveedor2 { get; set; } = "";
        public string codmarca { get; set; } = "";
        public string estado { get; set; } = "";
        public string categoria1 { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public string codICE { get; set; } = "";
        /// <summary>
        /// stockcero, duc and duv are load-only from this class's point of view: CopyFrom fills
        /// them, but BuildCabecera never sends them.
        /// </summary>
        public DateTime stockcero { get; set; } = new DateTime(1901, 1, 1);
        public DateTime duc { get; set; } = new DateTime(1901, 1, 1);
        public DateTime duv { get; set; } = new DateTime(1901, 1, 1);

        /// <summary>
        /// Leaves every property at its default. CreateAsync uses it, and so can callers that fill
        /// the properties by hand before Agregar or Modificar.
        /// </summary>
        public Articulo()
        {
        }

        /// <summary>
        /// Blocking lookup by article code. A blank or whitespace code, or a company code of zero
        /// or below, skips the service call and leaves the defaults. Otherwise the DTO from Top1 is
        /// copied in when it is not null. The constructor holds the calling thread for the whole
        /// round trip; CreateAsync(codarticulo, codempresa) is the awaitable equivalent.
        /// </summary>
        public Articulo(string codarticulo, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0) return;
            // GetResult rethrows the service's exception directly rather than wrapping it in an
            // AggregateException, so a failing call surfaces as an exception from the constructor
            // itself.
            var a = ServiceLocator.Articulo.Top1(codarticulo, codempresa).GetAwaiter().GetResult();
            if (a != null) CopyFrom(a);
        }

        /// <summary>
        /// Barcode lookup. The first argument is never read. Unlike the code constructor, there is
        /// no argument check here, so a blank barcode or a non-positive company still reaches
        /// PorCodigoBarra.
        /// </summary>
        public Articulo(string NoAsignarNada, string codbarra, int codempresa)
        {
            var a = ServiceLocator.Articulo.PorCodigoBarra(codbarra, codempresa).GetAwaiter().GetResult();
            if (a != null) CopyFrom(a);
        }

        // ---------- Creacion asincrona (equivalente a los constructores) ----------
        private async Task InitializeFromApiAsync(string codarticulo, int codempresa)
        {
            // Same guard as the blocking constructor, which keeps CreateAsync and new
            // Articulo(code, company) equivalent for blank codes and non-positive companies.
            if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0) return;
            // With ConfigureAwait(false), CopyFrom may run without the caller's synchronization
            // context; the properties are complete only once the task returned by CreateAsync has
            // finished.
            var a = await ServiceLocator.Articulo.Top1(codarticulo, codempresa).ConfigureAwait(false);
            if (a != null) CopyFrom(a);
        }

        /// <summary>
        /// Awaitable replacement for the code constructor: it builds an empty instance, awaits the
        /// lookup and returns that instance. The result is never null; a missing article yields an
        /// instance that still holds its default values.
        /// </summary>
        public static async Task<Articulo> CreateAsync(string codarticulo, int codempresa)
        {
            var instance = new Articulo();
            await instance.InitializeFromApiAsync(codarticulo, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Barcode variant of the initializer. The first argument is passed through but not read,
        /// and, as in the barcode constructor, there is no argument check.
        /// </summary>
        private async Task InitializeFromApiAsync(string NoAsignarNada, string codbarra, int codempresa)
        {
            var a = await ServiceLocator.Articulo.PorCodigoBarra(codbarra, codempresa).ConfigureAwait(false);
            if (a != null) CopyFrom(a);
        }

        /// <summary>
        /// Awaitable replacement for the barcode constructor with the same result rules: an
        /// instance is always returned, and it is filled only if PorCodigoBarra returned a DTO.
        /// </summary>
        public static async Task<Articulo> CreateAsync(string NoAsignarNada, string codbarra, int codempresa)
        {
            var instance = new Articulo();
            await instance.InitializeFromApiAsync(NoAsignarNada, codbarra, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ---------- Metodos de cliente: resultado async con materializacion a los tipos de la DLL ----------
        public async Task<System.Data.DataTable> Top1LegacyAsync(string codarticulo, int codempresa)
        {
            var p = await ServiceLocator.Articulo.Top1(codarticulo, codempresa).ConfigureAwait(false);
            // A null DTO becomes an empty list, so the caller still gets a table with every
            // ArticuloDto column and zero rows. Callers test Rows.Count rather than comparing the
            // result with null.
            return DtoToDataTable(p != null ? new List<ArticuloDto> { p } : new List<ArticuloDto>());
        }

        /// <summary>
        /// Same shape as Top1LegacyAsync but against the service's Top2 lookup; since one DTO at
        /// most comes back, the table has zero or one row.
        /// </summary>
        public async Task<System.Data.DataTable> Top2LegacyAsync(string codarticulo, int codempresa)
        {
            var p = await ServiceLocator.Articulo.Top2(codarticulo, codempresa).ConfigureAwait(false);
            return DtoToDataTable(p != null ? new List<ArticuloDto> { p } : new List<ArticuloDto>());
        }

        /// <summary>
        /// Behaves identically to Top1LegacyAsync: both call Top1 and wrap the DTO in a one-row or
        /// empty table.
        /// </summary>
        public async Task<System.Data.DataTable> Top1Async(string codarticulo, int codempresa)
        {
            var p = await ServiceLocator.Articulo.Top1(codarticulo, codempresa).ConfigureAwait(false);
            return DtoToDataTable(p != null ? new List<ArticuloDto> { p } : new List<ArticuloDto>());
        }

        /// <summary>
        /// Behaves identically to Top2LegacyAsync, with the same one-row or empty result.
        /// </summary>
        public async Task<System.Data.DataTable> Top2Async(string codarticulo, int codempresa)
        {
            var p = await ServiceLocator.Articulo.Top2(codarticulo, codempresa).ConfigureAwait(false);
            return DtoToDataTable(p != null ? new List<ArticuloDto> { p } : new List<ArticuloDto>());
        }

        // ObtenerTodos / ObtenerTodosCbo no se remapean (su shape stats/porgrupo no es el catalogo plano).
        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosLegacyAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosTabla(codempresa).ConfigureAwait(false));

        /// <summary>
        /// The Obsolete attribute with error set to true turns any call to this method, and to
        /// every other method carrying the same attribute in this class, into a compile error
        /// rather than a warning.
        /// </summary>
        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosCboLegacyAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosCboTabla(codempresa).ConfigureAwait(false));

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosTabla(codempresa).ConfigureAwait(false));

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosCboAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosCboTabla(codempresa).ConfigureAwait(false));

        // Bool -> Task<bool> (ExisteReg*)
        public async Task<bool> ExisteRegLegacyAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.ExisteReg(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns the service task directly without async/await, so no state machine is built
        /// here. An awaiting caller still resumes on its own context in the usual way.
        /// </summary>
        public Task<bool> ExisteRegAsync(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.ExisteReg(codarticulo, codempresa);

        // COMPAT: NoAsignarNada ignorado (la firma shipping es (codbarra, codempresa)).
        public async Task<bool> ExisteRegAsync(string NoAsignarNada, string codbarra, int codempresa)
            => await ServiceLocator.Articulo.ExisteRegPorCodbarra(codbarra, codempresa).ConfigureAwait(false);

        /// <summary>
        /// The name is passed to ExisteRegXnombre unchanged; any trimming or case rules belong to
        /// the service.
        /// </summary>
        public async Task<bool> ExisteReg_XnombreAsync(string nombre, int codempresa)
            => await ServiceLocator.Articulo.ExisteRegXnombre(nombre, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegPropiedadesAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.ExisteRegPropiedades(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Takes the counterpart code (codarticuloH) rather than the main article code, matching
        /// the field CrearArticuloH fills.
        /// </summary>
        public async Task<bool> ExisteRegHomologadoAsync(string codarticuloH, int codempresa)
            => await ServiceLocator.Articulo.ExisteRegHomologado(codarticuloH, codempresa).ConfigureAwait(false);

        public async Task<bool> ExistenMovimientosAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.ExistenMovimientos(codarticulo, codempresa).ConfigureAwait(false);

        // DataTable -> Task<DataTable> (ObtenerTodos*/ObtenerStockUnAlmacen_Table)
        public async Task<System.Data.DataTable> ObtenerTodosPosAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosPos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Overload of the obsolete ObtenerTodosCboAsync(int), told apart by its extra codimp
        /// argument. This one is not blocked: it calls ObtenerTodosCboImp and converts the reply
        /// through GalvefenToDtTipado.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosCboAsync(string codimp, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosCboImp(codimp, codempresa).ConfigureAwait(false));

        // ObtenerTodosCboProduccion/ObtenerTodosProduccion no se remapean (shape stats/porgrupo legacy).
        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosCboProduccionAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosCboProduccion(codempresa).ConfigureAwait(false));

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosProduccionAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosProduccionTabla(codempresa).ConfigureAwait(false));

        // ObtenerTodosFactura/ObtenerTodosFacturaTEMPORAL no se remapean (shape stats/porgrupo legacy).
        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosFacturaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosFactura(codempresa).ConfigureAwait(false));

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<System.Data.DataTable> ObtenerTodosFacturaTEMPORALAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosFacturaTEMPORAL(codempresa).ConfigureAwait(false));

        /// <summary>
        /// The overloads are picked by argument count: with codalmacen this calls BuscarConAlmacen,
        /// and without it the overload below calls BuscarSimple.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosNombreAsync(string nombre, int codempresa, string codalmacen)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarConAlmacen(nombre, codempresa, codalmacen).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTodosNombreAsync(string nombre, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarSimple(nombre, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Passes the code to the service's Buscbarra unchanged and returns the typed table.
        /// </summary>
        public async Task<System.Data.DataTable> BuscbarraAsync(string cod, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.Buscbarra(cod, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTodosGrupoAsync(string codgrupo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerTodosGrupo(codgrupo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Plain string pass-through; unlike the list queries, nothing is converted to a table.
        /// </summary>
        public async Task<string> ObtenerNombreArtAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.ObtenerNombreArt(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// With condicion this calls BuscarExtendido; the two-argument overload below calls
        /// BuscarNombre2. Both results go through the typed conversion.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosNombre2Async(string condicion, string nombre, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarExtendido(condicion, nombre, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTodosNombre2Async(string nombre, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarNombre2(nombre, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Takes an article code, not a name, and calls BuscarRelacionados.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosNombreSimilarAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarRelacionados(codarticulo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Maps to the service's BuscarConStockAB.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosNombreMAsync(string nombre, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarConStockAB(nombre, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Maps to the service's BuscarMFact.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosNombreMFactAsync(string nombre, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarMFact(nombre, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTodosNombrePOSAsync(string nombre, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarPOS(nombre, codempresa).ConfigureAwait(false));

        /// <summary>
        /// codempresaPermiso is passed next to codempresa and usuario; how they narrow the stock
        /// rows is left to the service.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosStockAlmacenesAsync(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.StockAlmacenes(codarticulo, usuario, codempresa, codempresaPermiso).ConfigureAwait(false));

        /// <summary>
        /// Table form of the stock for one article and almacen; ObtenerStockUnAlmacenAsync returns
        /// the same pair as a single double.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerStockUnAlmacen_TableAsync(string codarticulo, string codalmacen, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.StockUnAlmacenTabla(codarticulo, codalmacen, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerdetallelistaAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.DetalleLista(codarticulo, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerPropiedades2Async(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.Propiedades2(codarticulo, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerCodarticuloProximoAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerCodarticuloProximo(codarticulo, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> CodigoBarraAsync(string codarticulo, int codempresa, string codmedida)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.CodigoBarra(codarticulo, codempresa, codmedida).ConfigureAwait(false));

        /// <summary>
        /// fecha travels as a string and anio as an int; nothing is parsed or formatted here.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerRotacionAsync(int codempresa, string fecha, int anio, string codarticulo)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerRotacion(codempresa, fecha, anio, codarticulo).ConfigureAwait(false));

        // Double -> Task<double> / String -> Task<string> (StockUnAlmacen*/Costo)
        public async Task<double> ObtenerStockUnAlmacenAsync(string codarticulo, string codalmacen, int codempresa)
            => await ServiceLocator.Articulo.StockUnAlmacen(codarticulo, codalmacen, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns the service's double as it comes, with no table conversion.
        /// </summary>
        public async Task<double> ObtenerStockComprometidoUnAlmacenAsync(string codarticulo, string codalmacen, int codempresa)
            => await ServiceLocator.Articulo.StockComprometidoUnAlmacen(codarticulo, codalmacen, codempresa).ConfigureAwait(false);

        // DataTable -> Task<DataTable>, segunda firma especializada (ObtenerStockTodosAlmacenes*)
        public async Task<System.Data.DataTable> ObtenerStockTodosAlmacenesAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.StockTodosAlmacenes(codarticulo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Adding usuario switches from StockTodosAlmacenes to StockTodosAlmacenesUsuario; the
        /// four-argument ObtenerStockTodosAlmacenesNombreAsync below uses a third service method.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerStockTodosAlmacenesAsync(string codarticulo, string usuario, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.StockTodosAlmacenesUsuario(codarticulo, usuario, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerStockTodosAlmacenesNombreAsync(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.StockTodosAlmacenesNombre(codarticulo, usuario, codempresa, codempresaPermiso).ConfigureAwait(false));

        // SqlQuery es una clausula WHERE adicional que se agrega tal cual a la consulta.
        public async Task<System.Data.DataTable> ObtenerStockUnAlmacenConsultaAsync(string codalmacen, int codempresa, string SqlQuery)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarFiltro(
                "select al.codarticulo as Articulo,'Nombre'=(select nombre from articulo a where a.codarticulo=al.codarticulo and a.codempresa=" + codempresa + "),al.stockactual as Stock from STAlma al where al.codempresa=" + codempresa + " and al.codalmacen='" + codalmacen?.Replace("'", "''") + "' " + (SqlQuery ?? "") +
                " union all select '' as Articulo,'Total' as 'Nombre', isnull(sum(al.stockactual),0) as Stock from stalma al where al.codempresa=" + codempresa + " and al.codalmacen='" + codalmacen?.Replace("'", "''") + "' " + (SqlQuery ?? "")).ConfigureAwait(false));

        /// <summary>
        /// The cost comes back as a string, not a number, so callers parse it themselves.
        /// </summary>
        public async Task<string> ObtenerCostoAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.Costo(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// codlista is passed through next to the article code; the reply is converted by the typed
        /// table conversion.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerImpAsync(string codarticulo, string codlista, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerImp(codarticulo, codlista, codempresa).ConfigureAwait(false));

        // String -> Task<string> (Medida/TipoArticulo/DUC/DUV)
        public async Task<string> ObtenerMedidaAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.Medida(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Returns the article type as the service's string; the tipoarticulo property filled by
        /// CopyFrom is not touched.
        /// </summary>
        public async Task<string> ObtenerTipoArticuloAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.TipoArticulo(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// DUC and DUV come back as strings with no DateTime conversion, unlike the duc and duv
        /// properties that CopyFrom fills from the DTO.
        /// </summary>
        public async Task<string> ObtenerDUCAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.DUC(codarticulo, codempresa).ConfigureAwait(false);

        public async Task<string> ObtenerDUVAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.DUV(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Calls the same one-argument BuscarFiltro that ObtenerStockUnAlmacenConsulta fills with a
        /// complete statement; here the marca argument goes into that position unchanged, with no
        /// company code.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosNombre_filtroAsync(string marca)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.BuscarFiltro(marca).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerPropiedadesAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerPropiedades(codarticulo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// tipo1 is an int here, while ObtenerImagenesLocalesAsync takes tipo1 as a string.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerAuxiliarTipo1Async(int tipo1, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerAuxiliarTipo1(tipo1, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerUbicacionAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerUbicacion(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Takes only the company code, so the reply covers image URLs for the whole company rather
        /// than for a single article.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerUrl_ImagenesAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerUrlImagenes(codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerImagenesLocalesAsync(string codigo, string tipo1, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerImagenesLocales(codigo, tipo1, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Movements for one article in one almacen; the transfer variant below takes no almacen.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerMovimientosdeunArticuloAlmacenAsync(string codarticulo, string codalmacen, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerMovimientosArticuloAlmacen(codarticulo, codalmacen, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerMovimientosdeunArticuloTransferenciasAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerMovimientosArticuloTransferencias(codarticulo, codempresa).ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerVentasporMesAsync(string codarticulo, int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerVentasporMes(codarticulo, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Returns a DataSet with one table per service table, in service order, built by
        /// TablasToDataSet. These tables have object columns from the untyped conversion, unlike
        /// the single-table methods, which infer string columns.
        /// </summary>
        public async Task<System.Data.DataSet> FrmArticuloN_LoadAsync(int codempresa, string usuario, string permiso1, string permiso2, string permiso3)
            => TablasToDataSet(await ServiceLocator.Articulo.FrmArticuloN_LoadAsync(codempresa, usuario, permiso1, permiso2, permiso3).ConfigureAwait(false));

        /// <summary>
        /// Same multi-table conversion as FrmArticuloN_LoadAsync; the table index is the only way
        /// to tell the result sets apart.
        /// </summary>
        public async Task<System.Data.DataSet> FrmArticuloN_CargarArticuloAsync(string codarticulo, int codempresa, string usuario, int codempresaPermiso)
            => TablasToDataSet(await ServiceLocator.Articulo.FrmArticuloN_CargarArticuloAsync(codarticulo, codempresa, usuario, codempresaPermiso).ConfigureAwait(false));

        /// <summary>
        /// Re-reads combo data for a group code, returned as a DataSet of untyped tables.
        /// </summary>
        public async Task<System.Data.DataSet> FrmArticuloN_ActualizarCombosAsync(int codempresa, string codgrupo)
            => TablasToDataSet(await ServiceLocator.Articulo.FrmArticuloN_ActualizarCombosAsync(codempresa, codgrupo).ConfigureAwait(false));

        /// <summary>
        /// Although it is named for a delete, it returns a DataSet built from whatever tables the
        /// service sends back, so the caller reads the outcome from those tables.
        /// </summary>
        public async Task<System.Data.DataSet> FrmArticuloN_EliminarArticuloAsync(string codarticulo, int codempresa)
            => TablasToDataSet(await ServiceLocator.Articulo.FrmArticuloN_EliminarArticuloAsync(codarticulo, codempresa).ConfigureAwait(false));

        // ---------- Paginados ----------
        public async Task<System.Data.DataTable> ObtenerTodosPaginadoNombAsync(int codempresa, int paginasolicitada, int registrospagina)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerPaginadoNombTabla(codempresa, paginasolicitada, registrospagina).ConfigureAwait(false));

        /// <summary>
        /// A null strsql is sent as an empty string, so the service never receives null for the
        /// search text.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosPaginadoNombAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.ObtenerPaginadoBusquedaNombTabla(strsql ?? "", codempresa, paginasolicitada, registrospagina).ConfigureAwait(false));

        /// <summary>
        /// Returns the page count as a table rather than an int; ObtenerTodosPaginado reads the
        /// count as an int through LeerTotalPaginas instead.
        /// </summary>
        public async Task<System.Data.DataTable> TotalPaginasAsync(int codempresa, int registrospagina)
            => GalvefenToDtTipado(await ServiceLocator.Articulo.TotalPaginasTabla(codempresa, registrospagina).ConfigureAwait(false));

        // ---------- Mutaciones (void -> Task) ----------
        public async Task AgregarPropiedadesAsync(string codarticulo, string pais, string motor, string color, string tamano, string cilindraje, string anio, string anio2, int codempresa)
            => await ServiceLocator.Articulo.AgregarPropiedades(new ArticuloPropiedadesInputDto { Codarticulo = codarticulo, Pais = pais, Motor = motor, Color = color, Tamano = tamano, Cilindraje = cilindraje, Anio = anio, Anio2 = anio2, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// Uses the same input DTO as AgregarPropiedadesAsync and differs only in the service
        /// method. anio and anio2 are strings and are not validated here.
        /// </summary>
        public async Task ModificarPropiedadesAsync(string codarticulo, string pais, string motor, string color, string tamano, string cilindraje, string anio, string anio2, int codempresa)
            => await ServiceLocator.Articulo.ModificarPropiedades(new ArticuloPropiedadesInputDto { Codarticulo = codarticulo, Pais = pais, Motor = motor, Color = color, Tamano = tamano, Cilindraje = cilindraje, Anio = anio, Anio2 = anio2, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// Needs only the article and company, wrapped in their own DTO type.
        /// </summary>
        public async Task EliminarPropiedadesAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.EliminarPropiedades(new ArticuloEliminarPropiedadesInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// principal is an int flag as given, and url and tipo1 are sent unchanged.
        /// </summary>
        public async Task RegistrarImagenAsync(string codarticulo, int codempresa, string url, int principal, string tipo1)
            => await ServiceLocator.Articulo.RegistrarImagen(new ArticuloRegistrarImagenInputDto { Codarticulo = codarticulo, Codempresa = codempresa, Url = url, Principal = principal, Tipo1 = tipo1 }).ConfigureAwait(false);

        /// <summary>
        /// Both codes travel in one ArticuloHInputDto; RevertirArticuloHAsync sends the identical
        /// shape to a different service method.
        /// </summary>
        public async Task CrearArticuloHAsync(string codarticulo, string codarticuloH, int codempresa)
            => await ServiceLocator.Articulo.CrearArticuloH(new ArticuloHInputDto { Codarticulo = codarticulo, CodarticuloH = codarticuloH, Codempresa = codempresa }).ConfigureAwait(false);

        public async Task RevertirArticuloHAsync(string codarticulo, string codarticuloH, int codempresa)
            => await ServiceLocator.Articulo.RevertirArticuloH(new ArticuloHInputDto { Codarticulo = codarticulo, CodarticuloH = codarticuloH, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// EliminarAsync, EliminarHAsync and EliminarHistoricoAsync share ArticuloEliminarInputDto
        /// and differ only in the service method they call.
        /// </summary>
        public async Task EliminarAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.EliminarArticulo(new ArticuloEliminarInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).ConfigureAwait(false);

        public async Task EliminarHAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.EliminarArticuloH(new ArticuloEliminarInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).ConfigureAwait(false);

        public async Task EliminarHistoricoAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.EliminarArticuloHistorico(new ArticuloEliminarInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// Sends a null Codarticulo, which is how this class asks for a stock update without naming
        /// an article; the overload below fills in the code.
        /// </summary>
        public async Task ActualizarStockAsync(int codempresa)
            => await ServiceLocator.Articulo.ActualizarStock(new ArticuloActualizarStockInputDto { Codempresa = codempresa, Codarticulo = null }).ConfigureAwait(false);

        public async Task ActualizarStockAsync(int codempresa, string codarticulo)
            => await ServiceLocator.Articulo.ActualizarStock(new ArticuloActualizarStockInputDto { Codempresa = codempresa, Codarticulo = codarticulo }).ConfigureAwait(false);

        /// <summary>
        /// Sends the same input as ActualizarStockAsync(codempresa, codarticulo) but to
        /// PrevisualizarActualizarStock, and returns its DTO without converting it to a table.
        /// </summary>
        public Task<Entidades.Contracts.Dtos.ArticuloStockPrevisualizacionDto> PrevisualizarActualizarStockAsync(int codempresa, string codarticulo)
            => ServiceLocator.Articulo.PrevisualizarActualizarStock(new ArticuloActualizarStockInputDto { Codempresa = codempresa, Codarticulo = codarticulo });

        /// <summary>
        /// Calls the same ActualizarStock service method, adds Usuario and Pc, and returns the
        /// boolean that the void ActualizarStockAsync overloads discard.
        /// </summary>
        public Task<bool> ActualizarStockConHistorialAsync(int codempresa, string codarticulo, string usuario, string pc)
            => ServiceLocator.Articulo.ActualizarStock(new ArticuloActualizarStockInputDto { Codempresa = codempresa, Codarticulo = codarticulo, Usuario = usuario, Pc = pc });

        /// <summary>
        /// costo is a double; the blocking ActualizaCosto delegates here instead of calling the
        /// service itself.
        /// </summary>
        public async Task ActualizaCostoAsync(string codarticulo, double costo, int codempresa)
            => await ServiceLocator.Articulo.ActualizaCosto(new ArticuloActualizaCostoInputDto { Codarticulo = codarticulo, Costo = costo, Codempresa = codempresa }).ConfigureAwait(false);

        public async Task AgregaMedBaseAsync(string codarticulo, int codempresa)
            => await ServiceLocator.Articulo.AgregaMedBase(new ArticuloAgregaMedBaseInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// Changes only the brand, through its own DTO; the codmarca property of this instance is
        /// not updated.
        /// </summary>
        public async Task UpdateMarcaAsync(string codarticulo, string marca, int codempresa)
            => await ServiceLocator.Articulo.UpdateMarca(new ArticuloUpdateMarcaInputDto { Codarticulo = codarticulo, Marca = marca, Codempresa = codempresa }).ConfigureAwait(false);

        /// <summary>
        /// Updates only the listed columns through a dedicated DTO built from the arguments.
        /// ModificarAsync, by contrast, sends the full header built from this instance's
        /// properties.
        /// </summary>
        public async Task ActualizaDatosArtAsync(string codarticulo, string nombre, string codigobarra, string codgrupo, string codimp, string codmedida, string codmarca, string estado, string tipoarticulo, double stockmin, double stockmax, int codempresa)
            => await ServiceLocator.Articulo.ActualizaDatosArt(new ArticuloActualizaDatosArtInputDto
            {
                Codarticulo = codarticulo,
                Nombre = nombre,
                Codigobarra = codigobarra,
                Codgrupo = codgrupo,
                Codimp = codimp,
                Codmedida = codmedida,
                Codmarca = codmarca,
                Estado = estado,
                Tipoarticulo = tipoarticulo,
                Stockmin = stockmin,
                Stockmax = stockmax,
                Codempresa = codempresa
            }).ConfigureAwait(false);

        // ---------- Mutaciones de maestro: un solo POST guardarmaestro con la cabecera del articulo ----------
        private ArticuloCabeceraInputDto BuildCabecera() => new ArticuloCabeceraInputDto
        {
            codarticulo = codarticulo,
            codauxiliar1 = codauxiliar1,
            codauxiliar2 = codauxiliar2,
            nombre = nombre,
            modelo = modelo,
            codgrupo = codgrupo,
            codsubgrupo = codsubgrupo,
            codmedida = codmedida,
            tipoarticulo = tipoarticulo,
            fechaingreso = fechaingreso,
            precio1 = precio1,
            precio2 = precio2,
            costo1 = costo1,
            costo2 = costo2,
            observacion = observacion,
            codigobarra = codigobarra,
            stockmin = stockmin,
            stockmax = stockmax,
            codimp = codimp,
            nropieza = nropieza,
            stockreposicion = stockreposicion,
            codproveedor1 = codproveedor1,
            codproveedor2 = codproveedor2,
            codmarca = codmarca,
            estado = estado,
            categoria1 = categoria1,
            codalmacen = codalmacen,
            costopro1 = costopro1,
            costopro2 = costopro2,
            rentabilidad1 = rentabilidad1,
            rentabilidad2 = rentabilidad2,
            packstandard = packstandard,
            media = media,
            catalogo1 = catalogo1,
            catalogo2 = catalogo2,
            codICE = codICE
        };

        /// <summary>
        /// Sends the current property values with Modo "Agregar". The mode string, plus
        /// CodarticuloActual for "ModificarCodigo", is all that distinguishes the five
        /// GuardarMaestro callers, so an edit to these literals changes the request the server
        /// receives.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "Agregar",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).ConfigureAwait(false);

        /// <summary>
        /// Same header as AgregarAsync, sent with Modo "AgregarFM".
        /// </summary>
        public async Task AgregarFMAsync()
            => await ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "AgregarFM",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).ConfigureAwait(false);

        /// <summary>
        /// Same header, sent with Modo "Modificar"; the code in the header comes from the
        /// codarticulo property.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "Modificar",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).ConfigureAwait(false);

        /// <summary>
        /// Same header, sent with Modo "ModificarFM".
        /// </summary>
        public async Task ModificarFMAsync()
            => await ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "ModificarFM",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).ConfigureAwait(false);

        /// <summary>
        /// The argument goes into CodarticuloActual while the header still carries the codarticulo
        /// property, so one request can hold two different codes.
        /// </summary>
        public async Task ModificarAsync(string codarticulo)
            => await ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "ModificarCodigo",
                Codempresa = codempresa,
                Articulo = BuildCabecera(),
                CodarticuloActual = codarticulo
            }).ConfigureAwait(false);

        /// <summary>
        /// The argument becomes CodarticuloNuevo and the property becomes Codarticulo, the opposite
        /// placement to ModificarAsync(string). The this. prefix is needed because the parameter
        /// hides the property of the same name.
        /// </summary>
        public async Task ModificarHistoricoAsync(string codarticulo)
            => await ServiceLocator.Articulo.ModificarHistorico(new ArticuloModificarHistoricoInputDto { CodarticuloNuevo = codarticulo, Codarticulo = this.codarticulo, Codempresa = codempresa }).ConfigureAwait(false);

        // ---------- Paginado desde BD: el DataSet lleva "Articulos" y "Metadatos" ----------
        public async Task<System.Data.DataSet> ObtenerPaginadoAsync(FiltroArticuloPaginado filtro, int codempresa)
        {
            // A null filtro is replaced by a default FiltroArticuloPaginado before ToDto, so the
            // service always receives a filter object.
            var dto = new ArticuloPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroArticuloPaginado()).ToDto(),
                Codempresa = codempresa
            };
            // PaginadoToDs turns the reply into a DataSet with the Articulos and Metadatos tables.
            return PaginadoToDs(await ServiceLocator.Articulo.ObtenerPaginadoAsync(dto).ConfigureAwait(false));
        }

        /// <summary>
        /// Blocking twin of ObtenerPaginadoAsync, with the same rule of replacing a null filter and
        /// the same conversion.
        /// </summary>
        public System.Data.DataSet ObtenerPaginado(FiltroArticuloPaginado filtro, int codempresa)
        {
            var dto = new ArticuloPaginadoInputDto
            {
                Filtro = (filtro ?? new FiltroArticuloPaginado()).ToDto(),
                Codempresa = codempresa
            };
            return PaginadoToDs(ServiceLocator.Articulo.ObtenerPaginadoAsync(dto).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Adds exactly two tables, "Articulos" at index 0 and "Metadatos" at index 1. The
        /// null-conditional chains hand null columns or rows to TypedTableMaterializer.Build rather
        /// than dereferencing a null result here.
        /// </summary>
        private static System.Data.DataSet PaginadoToDs(ArticuloPaginadoResultDto result)
        {
            var ds = new System.Data.DataSet();
            // Article columns get their types from TipoColumnaArticuloGrid, so the listed stock,
            // cost, price and rentabilidad columns come out as decimal and codempresa as int.
            System.Data.DataTable t = TypedTableMaterializer.Build(
                result?.Articulos?.Columnas,
                result?.Articulos?.Filas,
                TipoColumnaArticuloGrid,
                "Articulos");
            ds.Tables.Add(t);
            // The metadata table uses the materializer's own PaginationMetadataType resolver
            // rather than the article one.
            System.Data.DataTable m = TypedTableMaterializer.Build(
                result?.Metadatos?.Columnas,
                result?.Metadatos?.Filas,
                TypedTableMaterializer.PaginationMetadataType,
                "Metadatos");
            ds.Tables.Add(m);
            return ds;
        }

        /// <summary>
        /// Column type resolver for the Articulos grid. The column name passes through Normalize
        /// first and is then matched against the upper-case labels. Examples: "COSTO1" gives
        /// decimal, "CODEMPRESA" gives int, and "NOMBRE" falls to default and returns null.
        /// </summary>
        private static Type TipoColumnaArticuloGrid(string nombre)
        {
            switch (TypedTableMaterializer.Normalize(nombre))
            {
                case "CODEMPRESA":
                    return typeof(int);
                case "FECHAINGRESO":
                    return typeof(DateTime);
                case "PACKSTANDARD":
                case "STOCKACTUAL":
                case "STOCKMIN":
                case "STOCKMAX":
                case "COSTOFOB":
                case "STOCKREPOSICION":
                case "RENTABILIDAD1":
                case "RENTABILIDAD2":
                case "COSTO1":
                case "COSTO2":
                case "PRECIO1":
                case "PRECIO2":
                    // Decimal here, even though the matching properties of this class are double.
                    return typeof(decimal);
                default:
                    return null; // string
            }
        }

        // Helper: convertir una tabla de la respuesta a DataTable (columnas object).
        // Cada celda es un object que puede ser null, JsonElement, o ya el tipo nativo (string/int/decimal).
        private static System.Data.DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            // Untyped conversion, used by TablasToDataSet, LeerPosicion and ObtenerTodosPaginado.
            // Every column is object, so cells keep whatever GalvefenUnwrap produced: long,
            // double, bool, DateTime, string or DBNull.
            var dt = new System.Data.DataTable();
            // A null table yields an empty DataTable with no columns instead of null, so the
            // DataSet and paging callers need no null check.
            if (t == null) return dt;
            // AddDedup is used because DataColumnCollection.Add throws on a repeated column name;
            // how duplicates get renamed is decided in DataColumnDedupExtensions.
            foreach (var col in t.Columnas)
                DataColumnDedupExtensions.AddDedup(dt.Columns, col, typeof(object));
            foreach (var row in t.Filas)
            {
                // The array is sized by the column list, not by the row. With 3 columns, a row of
                // 2 cells leaves the third entry null, and a row of 5 cells has its last two
                // ignored.
                var values = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                    values[i] = GalvefenUnwrap(row[i]);
                dt.Rows.Add(values);
            }
            // AcceptChanges marks every row Unchanged, so the returned table reports no pending
            // Added rows to callers that look at row state or GetChanges.
            dt.AcceptChanges();
            return dt;
        }

        // Variante tipada: infiere el tipo per-columna a partir del primer valor no nulo de la columna.
        // Las columnas sin valor en ninguna fila caen a string.
        private static System.Data.DataTable GalvefenToDtTipado(GalvefenTablaDto t)
        {
            // Typed conversion used by most table-returning methods. It unwraps every row first,
            // then picks a type for each column, then adds the rows. Two passes are needed because
            // the columns must exist before rows are added, and each column's type depends on the
            // data.
            var dt = new System.Data.DataTable();
            // A null reply gives an empty table without columns, as in GalvefenToDt.
            if (t == null) return dt;
            int n = t.Columnas.Count;
            var rowsVals = new System.Collections.Generic.List<object[]>();
            foreach (var row in t.Filas)
            {
                var values = new object[n];
                // Truncates the same way as GalvefenToDt: cells beyond the column count are
                // dropped, and missing trailing cells stay null here until they become DBNull
                // further down.
                for (int i = 0; i < n && i < row.Count; i++)
                    values[i] = GalvefenUnwrap(row[i]);
                rowsVals.Add(values);
            }
            // Worked example: a column whose cells unwrap to DBNull, "abc", 5 becomes string,
            // because its first non-empty value is a string. A column of DBNull, 5 becomes object,
            // and a column holding only DBNull becomes string.
            for (int i = 0; i < n; i++)
            {
                bool anyNonNull = false, anyString = false;
                foreach (var row in rowsVals)
                {
                    // Both null (a cell missing from a short row) and DBNull (a JSON null) count
                    // as empty in this scan.
                    if (row[i] != null && !(row[i] is DBNull))
                    {
                        anyNonNull = true;
                        if (row[i] is string) anyString = true;
                        break; // basta el 1er valor de la columna
                    }
                }
                // anyString->string; columna toda null->string; no-string->object.
                var ctype = anyString || !anyNonNull ? typeof(string) : typeof(object);
                // A long, double, bool or DateTime as the first value gives an object column, so
                // numbers and parsed dates keep their runtime type rather than getting a typed
                // column.
                DataColumnDedupExtensions.AddDedup(dt.Columns, t.Columnas[i], ctype);
            }
            foreach (var row in rowsVals)
            {
                var values = new object[n];
                // Null entries, which are cells missing from short rows, become DBNull so that
                // every row has a value for each column.
                for (int i = 0; i < n; i++) values[i] = row[i] ?? (object)DBNull.Value;
                dt.Rows.Add(values);
            }
            dt.AcceptChanges();
            return dt;
        }

        // Desenvuelve una celda JSON: null -> DBNull, bool, numero -> long/double, texto -> fecha o string.
        private static object GalvefenUnwrap(object v)
        {
            // A plain null maps to DBNull, the null marker DataTable uses.
            if (v == null) return DBNull.Value;
            // Cells deserialized into object arrive as JsonElement; any other value is already a
            // CLR value and is returned unchanged at the end.
            if (v is JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.Null:
                        return DBNull.Value;
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        // Integers that fit in a long become long, and all other numbers become
                        // double: 42 gives 42L, 42.5 gives 42.5, and an integer beyond the long
                        // range falls through to double.
                        return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                    case JsonValueKind.String:
                        // A string that TryGetDateTime accepts in ISO 8601 form becomes a
                        // DateTime, so date-shaped text arrives as DateTime. Any other string is
                        // returned as text, with a null from GetString turned into an empty
                        // string.
                        return e.TryGetDateTime(out var d) ? (object)d : (e.GetString() ?? "");
                    default:
                        // Arrays and objects are kept as their raw JSON text.
                        return e.GetRawText() ?? "";
                }
            }
            return v;
        }

        /// <summary>
        /// Builds one DataTable per service table, in the same order, each through the untyped
        /// GalvefenToDt. A null list gives an empty DataSet, and a null entry becomes an empty
        /// table, so the table indexes still line up with the service's result sets.
        /// </summary>
        private static System.Data.DataSet TablasToDataSet(System.Collections.Generic.List<GalvefenTablaDto> tablas)
        {
            var ds = new System.Data.DataSet();
            if (tablas != null)
                foreach (var t in tablas)
                    ds.Tables.Add(GalvefenToDt(t));
            return ds;
        }

        // totalpaginas = columna 0 del 2do resultado no vacio; 0 si no hay paginacion.
        private static int LeerTotalPaginas(System.Collections.Generic.List<GalvefenTablaDto> tablas)
        {
            // Needs at least two tables: index 0 is returned as the data page by
            // ObtenerTodosPaginado, and the count is read from index 1. With fewer than two tables
            // the result is 0.
            if (tablas == null || tablas.Count < 2) return 0;
            // Only the table at index 1 is read; later tables are ignored.
            var t = tablas[1];
            // A missing second table, a table with no rows, or an empty first row also gives 0.
            if (t == null || t.Filas.Count == 0 || t.Filas[0].Count == 0) return 0;
            var v = GalvefenUnwrap(t.Filas[0][0]);
            // Convert.ToInt32 takes the long or double that GalvefenUnwrap produced: 12L gives 12,
            // and 3.6 rounds to 4.
            return v != null && v != DBNull.Value ? Convert.ToInt32(v) : 0;
        }

        // col0 = pagina, col1 = fila-en-pagina (int).
        private static void LeerPosicion(GalvefenTablaDto t, out int pagina, out int fila)
        {
            // Goes through the untyped GalvefenToDt, so the cells are long, double or string
            // objects. A null table gives an empty table, and both outputs then stay 0.
            var dt = GalvefenToDt(t);
            pagina = 0;
            fila = 0;
            if (dt.Rows.Count == 0) return;
            var row = dt.Rows[0];
            // Converts each cell with ToString and int.Parse, so a long 3 becomes "3" and then 3,
            // and DBNull becomes 0. Both column 0 and column 1 of the first row are read, so the
            // reply must carry at least two columns.
            pagina = row[0] is DBNull ? 0 : int.Parse(row[0].ToString());
            fila = row[1] is DBNull ? 0 : int.Parse(row[1].ToString());
        }

        // Copia todos los campos conocidos del DTO servidor a las propiedades del cliente.
        private void CopyFrom(ArticuloDto d)
        {
            // Every string field falls back to an empty string, keeping the non-null defaults of
            // the properties. Numbers, dates and codempresa are copied as they are, so a loaded
            // article overwrites the company code given to the constructor with the DTO's value.
            codarticulo = d.codarticulo ?? "";
            codauxiliar1 = d.codauxiliar1 ?? "";
            codauxiliar2 = d.codauxiliar2 ?? "";
            nombre = d.nombre ?? "";
            modelo = d.modelo ?? "";
            codgrupo = d.codgrupo ?? "";
            codsubgrupo = d.codsubgrupo ?? "";
            codmedida = d.codmedida ?? "";
            tipoarticulo = d.tipoarticulo ?? "";
            fechaingreso = d.fechaingreso;
            stockactual = d.stockactual;
            stockmin = d.stockmin;
            stockmax = d.stockmax;
            stockreposicion = d.stockreposicion;
            precio1 = d.precio1;
            precio2 = d.precio2;
            costo1 = d.costo1;
            costo2 = d.costo2;
            costoFOB = d.costoFOB;
            costopro1 = d.costopro1;
            costopro2 = d.costopro2;
            rentabilidad1 = d.rentabilidad1;
            rentabilidad2 = d.rentabilidad2;
            packstandard = d.packstandard;
            media = d.media;
            observacion = d.observacion ?? "";
            codempresa = d.codempresa;
            codigobarra = d.codigobarra ?? "";
            codimp = d.codimp ?? "";
            nropieza = d.nropieza ?? "";
            codproveedor1 = d.codproveedor1 ?? "";
            codproveedor2 = d.codproveedor2 ?? "";
            codmarca = d.codmarca ?? "";
            estado = d.estado ?? "";
            categoria1 = d.categoria1 ?? "";
            codalmacen = d.codalmacen ?? "";
            catalogo1 = d.catalogo1;
            catalogo2 = d.catalogo2;
            codICE = d.codICE ?? "";
            stockcero = d.stockcero;
            duc = d.duc;
            duv = d.duv;
        }

        // Construye un DataTable tipado con una columna por cada propiedad publica del DTO.
        private static System.Data.DataTable DtoToDataTable(System.Collections.Generic.List<ArticuloDto> lista)
        {
            // Columns come from the public instance properties of ArticuloDto by reflection, so
            // adding a property to the DTO adds a column here with no other change.
            var dt = new System.Data.DataTable();
            var props = typeof(ArticuloDto).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (var p in props)
            {
                // DataColumn cannot be typed as Nullable<T>, so an int? property becomes an int
                // column, and a null value is stored as DBNull below.
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                dt.Columns.Add(p.Name, t);
            }
            // A null or empty list still returns the full column set with zero rows.
            if (lista != null)
            {
                foreach (var a in lista)
                {
                    var row = dt.NewRow();
                    // Column names equal the property names, so each row is filled by name rather
                    // than by position.
                    foreach (var p in props) row[p.Name] = p.GetValue(a) ?? (object)DBNull.Value;
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        // ---------- Wrappers sync: esperan la llamada al servicio con GetAwaiter().GetResult() ----------
        public System.Data.DataTable Top1(string codarticulo, int codempresa)
        {
            // Blocking form of Top1Async. It holds the calling thread until the service replies,
            // and the service's exception surfaces directly from GetResult.
            var p = ServiceLocator.Articulo.Top1(codarticulo, codempresa).GetAwaiter().GetResult();
            return DtoToDataTable(p != null ? new List<ArticuloDto> { p } : new List<ArticuloDto>());
        }

        public System.Data.DataTable Top2(string codarticulo, int codempresa)
        {
            var p = ServiceLocator.Articulo.Top2(codarticulo, codempresa).GetAwaiter().GetResult();
            return DtoToDataTable(p != null ? new List<ArticuloDto> { p } : new List<ArticuloDto>());
        }

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public System.Data.DataTable ObtenerTodos(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosTabla(codempresa).GetAwaiter().GetResult());

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public System.Data.DataTable ObtenerTodosCbo(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosCboTabla(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Most of the blocking wrappers from here on mirror an awaitable method above, with the
        /// same service call and the same conversion; only the waiting differs.
        /// </summary>
        public bool ExisteReg(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.ExisteReg(codarticulo, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(string NoAsignarNada, string codbarra, int codempresa)
            => ServiceLocator.Articulo.ExisteRegPorCodbarra(codbarra, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg_Xnombre(string nombre, int codempresa)
            => ServiceLocator.Articulo.ExisteRegXnombre(nombre, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegPropiedades(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.ExisteRegPropiedades(codarticulo, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegHomologado(string codarticuloH, int codempresa)
            => ServiceLocator.Articulo.ExisteRegHomologado(codarticuloH, codempresa).GetAwaiter().GetResult();

        public bool ExistenMovimientos(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.ExistenMovimientos(codarticulo, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerTodosPos(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosPos(codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosCbo(string codimp, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosCboImp(codimp, codempresa).GetAwaiter().GetResult());

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public System.Data.DataTable ObtenerTodosCboProduccion(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosCboProduccion(codempresa).GetAwaiter().GetResult());

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public System.Data.DataTable ObtenerTodosProduccion(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosProduccionTabla(codempresa).GetAwaiter().GetResult());

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public System.Data.DataTable ObtenerTodosFactura(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosFactura(codempresa).GetAwaiter().GetResult());

        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public System.Data.DataTable ObtenerTodosFacturaTEMPORAL(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosFacturaTEMPORAL(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// As with the awaitable pair, including codalmacen selects BuscarConAlmacen, and leaving
        /// it out selects BuscarSimple.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNombre(string nombre, int codempresa, string codalmacen)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarConAlmacen(nombre, codempresa, codalmacen).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosNombre(string nombre, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarSimple(nombre, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable Buscbarra(string cod, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.Buscbarra(cod, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosGrupo(string codgrupo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerTodosGrupo(codgrupo, codempresa).GetAwaiter().GetResult());

        public string ObtenerNombreArt(string codarticulo, int codempresa)
        {
            return ServiceLocator.Articulo.ObtenerNombreArt(codarticulo, codempresa).GetAwaiter().GetResult();
        }

        public void CreaRegistroHistorico(string codarticulo, int codempresa, double costo1)
        {
        }

        public void ActualizaDUC(string codarticulo, DateTime fecha, int codempresa)
        {
        }

        public void ActualizaDUV(string codarticulo, int codempresa)
        {
        }

        /// <summary>
        /// With condicion this calls BuscarExtendido; the two-argument overload calls
        /// BuscarNombre2.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNombre2(string condicion, string nombre, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarExtendido(condicion, nombre, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosNombre2(string nombre, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarNombre2(nombre, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosNombreSimilar(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarRelacionados(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosNombreM(string nombre, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarConStockAB(nombre, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosNombreMFact(string nombre, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarMFact(nombre, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosNombrePOS(string nombre, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarPOS(nombre, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosStockAlmacenes(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
            => GalvefenToDtTipado(ServiceLocator.Articulo.StockAlmacenes(codarticulo, usuario, codempresa, codempresaPermiso).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerStockUnAlmacen_Table(string codarticulo, string codalmacen, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.StockUnAlmacenTabla(codarticulo, codalmacen, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable Obtenerdetallelista(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.DetalleLista(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerPropiedades2(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.Propiedades2(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerCodarticuloProximo(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerCodarticuloProximo(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable CodigoBarra(string codarticulo, int codempresa, string codmedida)
            => GalvefenToDtTipado(ServiceLocator.Articulo.CodigoBarra(codarticulo, codempresa, codmedida).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerRotacion(int codempresa, string fecha, int anio, string codarticulo)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerRotacion(codempresa, fecha, anio, codarticulo).GetAwaiter().GetResult());

        /// <summary>
        /// Returns the service's double directly; ObtenerStockUnAlmacen_Table is the table form of
        /// the same lookup.
        /// </summary>
        public double ObtenerStockUnAlmacen(string codarticulo, string codalmacen, int codempresa)
            => ServiceLocator.Articulo.StockUnAlmacen(codarticulo, codalmacen, codempresa).GetAwaiter().GetResult();

        public double ObtenerStockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa)
            => ServiceLocator.Articulo.StockComprometidoUnAlmacen(codarticulo, codalmacen, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerStockTodosAlmacenes(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.StockTodosAlmacenes(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerStockTodosAlmacenes(string codarticulo, string usuario, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.StockTodosAlmacenesUsuario(codarticulo, usuario, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerStockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
            => GalvefenToDtTipado(ServiceLocator.Articulo.StockTodosAlmacenesNombre(codarticulo, usuario, codempresa, codempresaPermiso).GetAwaiter().GetResult());

        /// <summary>
        /// Builds a full statement for BuscarFiltro. The first part lists per-article rows from
        /// STAlma for the almacen, each with its name looked up in articulo. A UNION ALL then adds
        /// a total row with an empty Articulo and the Nombre 'Total'; isnull(sum,0) gives 0 when no
        /// rows match. codempresa is an int and goes in unquoted. Each single quote in codalmacen
        /// is doubled, so O'B becomes 'O''B', and a null codalmacen yields an empty literal.
        /// SqlQuery is appended to both halves, so the total covers the same rows.
        /// </summary>
        public System.Data.DataTable ObtenerStockUnAlmacenConsulta(string codalmacen, int codempresa, string SqlQuery)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarFiltro(
                "select al.codarticulo as Articulo,'Nombre'=(select nombre from articulo a where a.codarticulo=al.codarticulo and a.codempresa=" + codempresa + "),al.stockactual as Stock from STAlma al where al.codempresa=" + codempresa + " and al.codalmacen='" + codalmacen?.Replace("'", "''") + "' " + (SqlQuery ?? "") +
                " union all select '' as Articulo,'Total' as 'Nombre', isnull(sum(al.stockactual),0) as Stock from stalma al where al.codempresa=" + codempresa + " and al.codalmacen='" + codalmacen?.Replace("'", "''") + "' " + (SqlQuery ?? "")).GetAwaiter().GetResult());

        /// <summary>
        /// Returns the cost as the service's string, unparsed.
        /// </summary>
        public string ObtenerCosto(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.Costo(codarticulo, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerImp(string codarticulo, string codlista, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerImp(codarticulo, codlista, codempresa).GetAwaiter().GetResult());

        public string ObtenerMedida(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.Medida(codarticulo, codempresa).GetAwaiter().GetResult();

        public string ObtenerTipoArticulo(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.TipoArticulo(codarticulo, codempresa).GetAwaiter().GetResult();

        public string ObtenerDUC(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.DUC(codarticulo, codempresa).GetAwaiter().GetResult();

        public string ObtenerDUV(string codarticulo, int codempresa)
            => ServiceLocator.Articulo.DUV(codarticulo, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends marca alone to the one-argument BuscarFiltro, the same method that receives the
        /// complete statement in ObtenerStockUnAlmacenConsulta.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNombre_filtro(string marca)
            => GalvefenToDtTipado(ServiceLocator.Articulo.BuscarFiltro(marca).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerPropiedades(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerPropiedades(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerAuxiliarTipo1(int tipo1, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerAuxiliarTipo1(tipo1, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerUbicacion(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerUbicacion(codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerUrl_Imagenes(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerUrlImagenes(codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerImagenesLocales(string codigo, string tipo1, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerImagenesLocales(codigo, tipo1, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerMovimientosdeunArticuloAlmacen(string codarticulo, string codalmacen, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerMovimientosArticuloAlmacen(codarticulo, codalmacen, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerMovimientosdeunArticuloTransferencias(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerMovimientosArticuloTransferencias(codarticulo, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerVentasporMes(string codarticulo, int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerVentasporMes(codarticulo, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// One untyped table per service result set, in service order, through TablasToDataSet.
        /// </summary>
        public System.Data.DataSet FrmArticuloN_Load(int codempresa, string usuario, string permiso1, string permiso2, string permiso3)
            => TablasToDataSet(ServiceLocator.Articulo.FrmArticuloN_LoadAsync(codempresa, usuario, permiso1, permiso2, permiso3).GetAwaiter().GetResult());

        public System.Data.DataSet FrmArticuloN_CargarArticulo(string codarticulo, int codempresa, string usuario, int codempresaPermiso)
            => TablasToDataSet(ServiceLocator.Articulo.FrmArticuloN_CargarArticuloAsync(codarticulo, codempresa, usuario, codempresaPermiso).GetAwaiter().GetResult());

        public System.Data.DataSet FrmArticuloN_ActualizarCombos(int codempresa, string codgrupo)
            => TablasToDataSet(ServiceLocator.Articulo.FrmArticuloN_ActualizarCombosAsync(codempresa, codgrupo).GetAwaiter().GetResult());

        /// <summary>
        /// Returns the DataSet built from the service's reply to the delete; the caller reads the
        /// outcome from its tables.
        /// </summary>
        public System.Data.DataSet FrmArticuloN_EliminarArticulo(string codarticulo, int codempresa)
            => TablasToDataSet(ServiceLocator.Articulo.FrmArticuloN_EliminarArticuloAsync(codarticulo, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Unlike ObtenerTodosPaginadoNomb, this returns the data page through the untyped
        /// GalvefenToDt and reports the page count through the out parameter, read by
        /// LeerTotalPaginas. A null or empty reply gives an empty table and a totalpaginas of 0.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var res = ServiceLocator.Articulo.ObtenerPaginadoTabla(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = LeerTotalPaginas(res);
            // Only the first table becomes the returned data; the second serves only for the page
            // count.
            return GalvefenToDt(res != null && res.Count > 0 ? res[0] : null);
        }

        /// <summary>
        /// Search variant: a null strsql is sent as an empty string, and the reply is handled the
        /// same way as in the overload above.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var res = ServiceLocator.Articulo.ObtenerPaginadoBusquedaTabla(strsql ?? "", codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = LeerTotalPaginas(res);
            return GalvefenToDt(res != null && res.Count > 0 ? res[0] : null);
        }

        /// <summary>
        /// Returns a typed table directly, with no page-count output, unlike ObtenerTodosPaginado.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginadoNomb(int codempresa, int paginasolicitada, int registrospagina)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerPaginadoNombTabla(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodosPaginadoNomb(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
            => GalvefenToDtTipado(ServiceLocator.Articulo.ObtenerPaginadoBusquedaNombTabla(strsql ?? "", codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult());

        /// <summary>
        /// Asks the service where codarticulo falls when paging by registrospagina, and returns the
        /// page and the row within that page through LeerPosicion. With no answer, both outputs are
        /// 0.
        /// </summary>
        public void ObtenerPosicion(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            LeerPosicion(ServiceLocator.Articulo.UbicacionPaginadoTabla(codarticulo, codempresa, registrospagina).GetAwaiter().GetResult(), out pagina, out fila);
        }

        /// <summary>
        /// Same as ObtenerPosicion, but against UbicacionPaginadoDevExpTabla.
        /// </summary>
        public void ObtenerPosicionDevExp(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            LeerPosicion(ServiceLocator.Articulo.UbicacionPaginadoDevExpTabla(codarticulo, codempresa, registrospagina).GetAwaiter().GetResult(), out pagina, out fila);
        }

        /// <summary>
        /// Same again, against UbicacionPaginadoNombTabla, the position counterpart of
        /// ObtenerTodosPaginadoNomb.
        /// </summary>
        public void ObtenerPosicionNomb(string codarticulo, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            LeerPosicion(ServiceLocator.Articulo.UbicacionPaginadoNombTabla(codarticulo, codempresa, registrospagina).GetAwaiter().GetResult(), out pagina, out fila);
        }

        /// <summary>
        /// Blocking form of TotalPaginasAsync; the count comes back as a table, not an int.
        /// </summary>
        public System.Data.DataTable TotalPaginas(int codempresa, int registrospagina)
            => GalvefenToDtTipado(ServiceLocator.Articulo.TotalPaginasTabla(codempresa, registrospagina).GetAwaiter().GetResult());

        // ---------- Wrappers sync de mutaciones ----------
        public void AgregarPropiedades(string codarticulo, string pais, string motor, string color, string tamano, string cilindraje, string anio, string anio2, int codempresa)
        {
            // The blocking mutation wrappers build the same input DTOs as their awaitable
            // counterparts and wait for the call without returning anything.
            ServiceLocator.Articulo.AgregarPropiedades(new ArticuloPropiedadesInputDto { Codarticulo = codarticulo, Pais = pais, Motor = motor, Color = color, Tamano = tamano, Cilindraje = cilindraje, Anio = anio, Anio2 = anio2, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void ModificarPropiedades(string codarticulo, string pais, string motor, string color, string tamano, string cilindraje, string anio, string anio2, int codempresa)
        {
            ServiceLocator.Articulo.ModificarPropiedades(new ArticuloPropiedadesInputDto { Codarticulo = codarticulo, Pais = pais, Motor = motor, Color = color, Tamano = tamano, Cilindraje = cilindraje, Anio = anio, Anio2 = anio2, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void EliminarPropiedades(string codarticulo, int codempresa)
        {
            ServiceLocator.Articulo.EliminarPropiedades(new ArticuloEliminarPropiedadesInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void RegistrarImagen(string codarticulo, int codempresa, string url, int principal, string tipo1)
        {
            ServiceLocator.Articulo.RegistrarImagen(new ArticuloRegistrarImagenInputDto { Codarticulo = codarticulo, Codempresa = codempresa, Url = url, Principal = principal, Tipo1 = tipo1 }).GetAwaiter().GetResult();
        }

        public void CrearArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            // Both codes are sent together in one ArticuloHInputDto, exactly as in
            // CrearArticuloHAsync.
            ServiceLocator.Articulo.CrearArticuloH(new ArticuloHInputDto { Codarticulo = codarticulo, CodarticuloH = codarticuloH, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void RevertirArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            ServiceLocator.Articulo.RevertirArticuloH(new ArticuloHInputDto { Codarticulo = codarticulo, CodarticuloH = codarticuloH, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void Eliminar(string codarticulo, int codempresa)
        {
            // Same ArticuloEliminarInputDto as EliminarH and EliminarHistorico; only the service
            // method differs.
            ServiceLocator.Articulo.EliminarArticulo(new ArticuloEliminarInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void EliminarH(string codarticulo, int codempresa)
        {
            ServiceLocator.Articulo.EliminarArticuloH(new ArticuloEliminarInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void EliminarHistorico(string codarticulo, int codempresa)
        {
            ServiceLocator.Articulo.EliminarArticuloHistorico(new ArticuloEliminarInputDto { Codarticulo = codarticulo, Codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void ActualizarStock(int codempresa)
        {
            // Sends a null Codarticulo, as ActualizarStockAsync(codempresa) does, and any boolean
            // the service returns is dropped.
            ServiceLocator.Articulo.ActualizarStock(new ArticuloActualizarStockInputDto { Codempresa = codempresa, Codarticulo = null }).GetAwaiter().GetResult();
        }

        public void ActualizarStock(int codempresa, string codarticulo)
        {
            ServiceLocator.Articulo.ActualizarStock(new ArticuloActualizarStockInputDto { Codempresa = codempresa, Codarticulo = codarticulo }).GetAwaiter().GetResult();
        }

        public void ActualizaCosto(string codarticulo, double costo, int codempresa)
        {
            // Delegates to the awaitable method rather than calling the service. Because that
            // method uses ConfigureAwait(false), its continuation does not need this thread's
            // context while this thread waits.
            ActualizaCostoAsync(codarticulo, costo, codempresa).GetAwaiter().GetResult();
        }

        public void AgregaMedBase(string codarticulo, int codempresa)
        {
            AgregaMedBaseAsync(codarticulo, codempresa).GetAwaiter().GetResult();
        }

        public void UpdateMarca(string codarticulo, string marca, int codempresa)
        {
            UpdateMarcaAsync(codarticulo, marca, codempresa).GetAwaiter().GetResult();
        }

        public void ActualizaDatosArt(string codarticulo, string nombre, string codigobarra, string codgrupo, string codimp, string codmedida, string codmarca, string estado, string tipoarticulo, double stockmin, double stockmax, int codempresa)
        {
            // Forwards all twelve arguments in the same order to ActualizaDatosArtAsync and waits
            // for it.
            ActualizaDatosArtAsync(codarticulo, nombre, codigobarra, codgrupo, codimp, codmedida, codmarca, estado, tipoarticulo, stockmin, stockmax, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            // Same request as AgregarAsync. BuildCabecera reads the properties at the moment of
            // the call, so they must be set beforehand.
            ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "Agregar",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).GetAwaiter().GetResult();
        }

        public void AgregarFM()
        {
            // Same header as Agregar, sent with Modo "AgregarFM".
            ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "AgregarFM",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            // Same header, with Modo "Modificar"; the article code sent is the codarticulo
            // property.
            ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "Modificar",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).GetAwaiter().GetResult();
        }

        public void ModificarFM()
        {
            ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "ModificarFM",
                Codempresa = codempresa,
                Articulo = BuildCabecera()
            }).GetAwaiter().GetResult();
        }

        public void Modificar(string codarticulo)
        {
            // Same request as ModificarAsync(string): the argument goes in CodarticuloActual and
            // the property in the header.
            ServiceLocator.Articulo.GuardarMaestro(new ArticuloMaestroGuardarInputDto
            {
                Modo = "ModificarCodigo",
                Codempresa = codempresa,
                Articulo = BuildCabecera(),
                CodarticuloActual = codarticulo
            }).GetAwaiter().GetResult();
        }

        public void ModificarHistorico(string codarticulo)
        {
            // Same request as ModificarHistoricoAsync: the argument is sent as CodarticuloNuevo
            // and the property as Codarticulo.
            ServiceLocator.Articulo.ModificarHistorico(new ArticuloModificarHistoricoInputDto
            {
                CodarticuloNuevo = codarticulo,
                Codarticulo = this.codarticulo,
                Codempresa = codempresa
            }).GetAwaiter().GetResult();
        }
    }
}
