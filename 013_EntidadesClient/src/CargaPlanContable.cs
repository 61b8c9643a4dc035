/*
 * Adapts calls made with DataTables and plain arguments into request DTOs for the
 * chart-of-accounts service reached through ServiceLocator.CargaPlanContable, and turns its
 * replies back into DataTables or small result objects. Input tables pass through
 * FilasDesdeDataTable, which reads thirteen named columns from each row. Tabular replies pass
 * through ToDt, which unwraps System.Text.Json values into CLR types. The enrichment path builds
 * its output with the same thirteen columns, so a table returned by EnriquecerConInferenciaAsync
 * can be fed straight into CargarPlanEnriquecidoAsync once reviewed. Each async member has a
 * blocking twin, no instance state is kept, and every call carries codempresa.
 */
namespace Entidades.Client;

/// <summary>
/// Carga y validación del Plan de Cuentas Contable (cmov_cuenta) y parametrización por
/// cuenta auxiliar (bancos, cajas, documentos, impuestos, conceptos de retención, tipos de
/// artículo y cuentas generales).
///
/// Esta clase NO toca la base de datos directamente: cada método delega en el servicio
/// expuesto por ServiceLocator.CargaPlanContable usando los DTO de Entidades.Contracts.Dtos.
///
/// Los métodos que reciben/devuelven un DataTable convierten el DataTable a una lista de
/// CargaPlanFilaDto (vía FilasDesdeDataTable) para el request y al revés (vía
/// NuevaTablaEnriquecida/ToDt) para el response.
/// </summary>
public class CargaPlanContable
{
    #region async

    /// <summary>
    /// Sends the rows flagged as not enriched, with Borrar false. Only the thirteen named columns
    /// are read, and any column missing from filas arrives as a null field in every row DTO.
    /// </summary>
    public async System.Threading.Tasks.Task<ResultadoCarga> CargarPlanAsync(System.Data.DataTable filas, int codempresa)
    {
        var dto = new Entidades.Contracts.Dtos.CargaPlanContableAtomicoInputDto
        {
            codempresa = codempresa,
            Borrar = false,
            Enriquecido = false,
            Filas = FilasDesdeDataTable(filas)
        };

        // ConfigureAwait(false) keeps the continuation off the caller's synchronization context.
        // This matters because the blocking wrapper CargarPlan waits on this task from that
        // caller.
        var resultado = await ServiceLocator.CargaPlanContable.CargarPlan(dto).ConfigureAwait(false);
        // A null reply from the service becomes an empty ResultadoCarga with every count at zero,
        // never a null result.
        return ResultadoCargaDesde(resultado);
    }

    /// <summary>
    /// Carga un Plan de Cuentas que YA viene en el mismo formato que el resultado del
    /// enriquecimiento. Espera el mismo DataTable que devuelve EnriquecerConInferenciaAsync.
    /// </summary>
    public async System.Threading.Tasks.Task<ResultadoCarga> CargarPlanEnriquecidoAsync(
        System.Data.DataTable dtEnriquecido, int codempresa)
    {
        // Uses the same request shape as CargarPlanAsync and differs only in Enriquecido being
        // true and in the service method called. If the table lacks the fuente_* columns, those
        // fields are sent as null.
        var dto = new Entidades.Contracts.Dtos.CargaPlanContableAtomicoInputDto
        {
            codempresa = codempresa,
            Borrar = false,
            Enriquecido = true,
            Filas = FilasDesdeDataTable(dtEnriquecido)
        };

        var resultado = await ServiceLocator.CargaPlanContable.CargarPlanEnriquecido(dto).ConfigureAwait(false);
        return ResultadoCargaDesde(resultado);
    }

    /// <summary>
    /// The columns of the returned table come from the reply, not from this class. A null reply
    /// gives an empty DataTable with no columns.
    /// </summary>
    public async System.Threading.Tasks.Task<System.Data.DataTable> CuentasHojaParaLookupAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.CuentasHojaParaLookup(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    /* ============================================================
     *   PARAMETRIZACIÓN — Lecturas
     * ============================================================ */

    public async System.Threading.Tasks.Task<System.Data.DataTable> BancosParaParametrizarAsync(int codempresa)
    {
        // The reads in this section share one pattern: fetch a table DTO for the company and
        // convert it with ToDt. Column names therefore follow the reply, and JSON values are
        // unwrapped into long, double, bool, DateTime, string or DBNull.
        var dto = await ServiceLocator.CargaPlanContable.BancosParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> CajasParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.CajasParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> DocumentosParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.DocumentosParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> ImpuestosParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.ImpuestosParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> TipoAjusteParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.TipoAjusteParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> ConceptosRetencionParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.ConceptosRetencionParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> TipoArticuloParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.TipoArticuloParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    public async System.Threading.Tasks.Task<System.Data.DataTable> CuentasGeneralesParaParametrizarAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.CuentasGeneralesParaParametrizar(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    /// <summary>
    /// The summary goes through the same ToDt conversion, so a null reply also yields an empty
    /// table rather than null.
    /// </summary>
    public async System.Threading.Tasks.Task<System.Data.DataTable> ResumenParametrizacionAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.ResumenParametrizacion(codempresa).ConfigureAwait(false);
        return ToDt(dto);
    }

    /* ============================================================
     *   PARAMETRIZACIÓN — Upserts puntuales
     * ============================================================ */

    public async System.Threading.Tasks.Task UpsertBancoCuentaAsync(string codcuentabancaria, string codcuentaactivo1, int codempresa)
    {
        // Each upsert sends one DTO and reads no reply value back. The caller learns only whether
        // the awaited task completed or faulted.
        await ServiceLocator.CargaPlanContable.UpsertBancoCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertBancoCuentaInputDto
        {
            codcuentabancaria = codcuentabancaria,
            codcuentaactivo1 = codcuentaactivo1,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task UpsertCajaCuentaAsync(string codcaja, string codcuentaactivo1, int codempresa)
    {
        await ServiceLocator.CargaPlanContable.UpsertCajaCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertCajaCuentaInputDto
        {
            codcaja = codcaja,
            codcuentaactivo1 = codcuentaactivo1,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task UpsertDocumentoCuentaAsync(
        string tipodoc, string c1, string c2, string c3, string c4, int codempresa)
    {
        // c1 through c4 are copied slot for slot into the DTO, so swapping two arguments swaps the
        // accounts sent for that document type.
        await ServiceLocator.CargaPlanContable.UpsertDocumentoCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertDocumentoCuentaInputDto
        {
            tipodoc = tipodoc,
            c1 = c1, c2 = c2, c3 = c3, c4 = c4,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task UpsertImpuestoCuentaAsync(
        string codimp, string cuentaActivo, string cuentaPasivo, int codempresa)
    {
        // Activo and pasivo accounts travel as separate fields for the same codimp. Both strings
        // are passed exactly as given, including null or empty.
        await ServiceLocator.CargaPlanContable.UpsertImpuestoCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertImpuestoCuentaInputDto
        {
            codimp = codimp,
            cuentaActivo = cuentaActivo,
            cuentaPasivo = cuentaPasivo,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task UpsertTipoAjusteCuentaAsync(
        string codtipoajuste, string c1, string c2, int codempresa)
    {
        // Two account slots, c1 and c2, are sent for the adjustment type, each copied unchanged.
        await ServiceLocator.CargaPlanContable.UpsertTipoAjusteCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertTipoAjusteCuentaInputDto
        {
            codtipoajuste = codtipoajuste,
            c1 = c1, c2 = c2,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task UpsertConceptoRetencionCuentaAsync(
        string codconcepto, string c1, string c2, string c3, string c4, int codempresa)
    {
        await ServiceLocator.CargaPlanContable.UpsertConceptoRetencionCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertConceptoRetencionCuentaInputDto
        {
            codconcepto = codconcepto,
            c1 = c1, c2 = c2, c3 = c3, c4 = c4,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task UpsertTipoArticuloCuentaAsync(
        string codigo, string tipoarticulo, string ingreso, string inventario, string costo, int codempresa)
    {
        // codigo and tipoarticulo both travel with the three account slots ingreso, inventario and
        // costo. Every value is copied to the DTO field of the same name.
        await ServiceLocator.CargaPlanContable.UpsertTipoArticuloCuenta(new Entidades.Contracts.Dtos.CargaPlanUpsertTipoArticuloCuentaInputDto
        {
            codigo = codigo,
            tipoarticulo = tipoarticulo,
            ingreso = ingreso,
            inventario = inventario,
            costo = costo,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends all ten general account codes together in one DTO rather than one request per account.
    /// Each argument is copied to the field of the same name.
    /// </summary>
    public async System.Threading.Tasks.Task EnsureCuentasGeneralesAsync(
        string clientes, string proveedores, string tarjetas, string cheques, string caja,
        string retir, string retiva, string proveedorExt, string importacionTrans, string clientes9,
        int codempresa)
    {
        await ServiceLocator.CargaPlanContable.EnsureCuentasGenerales(new Entidades.Contracts.Dtos.CargaPlanEnsureCuentasGeneralesInputDto
        {
            clientes = clientes,
            proveedores = proveedores,
            tarjetas = tarjetas,
            cheques = cheques,
            caja = caja,
            retir = retir,
            retiva = retiva,
            proveedorExt = proveedorExt,
            importacionTrans = importacionTrans,
            clientes9 = clientes9,
            codempresa = codempresa
        }).ConfigureAwait(false);
    }

    /* ============================================================
     *   REPARACIÓN DEL TIPO PAT
     * ============================================================ */

    /// <summary>
    /// Cuántas cuentas tienen el tipo PAT en blanco.
    /// </summary>
    public async System.Threading.Tasks.Task<int> ContarTipoPatVaciosAsync(int codempresa)
    {
        // The count is returned directly, with no null handling, because the reply is a plain int.
        return await ServiceLocator.CargaPlanContable.ContarTipoPatVacios(codempresa).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task<int> ContarMovimientosContablesAsync(int codempresa)
    {
        // Plain pass-through of the service's count, like ContarTipoPatVaciosAsync.
        return await ServiceLocator.CargaPlanContable.ContarMovimientosContables(codempresa).ConfigureAwait(false);
    }

    /// <summary>
    /// Pide al servicio la reparación del tipo PAT y devuelve los conteos y el detalle.
    /// </summary>
    public async System.Threading.Tasks.Task<ResultadoReparacion> RepararTipoPatVaciosAsync(int codempresa)
    {
        var dto = await ServiceLocator.CargaPlanContable.RepararTipoPatVacios(codempresa).ConfigureAwait(false);
        // A fresh result is built before the null check. A null reply therefore gives Total,
        // Reparadas and QuedaronEn0 of zero and an empty Detalle.
        var r = new ResultadoReparacion();
        if (dto != null)
        {
            r.Total = dto.Total;
            r.Reparadas = dto.Reparadas;
            r.QuedaronEn0 = dto.QuedaronEn0;
            // Detail lines are appended into the result's own list, so later changes to the
            // reply's list do not reach the caller.
            if (dto.Detalle != null) r.Detalle.AddRange(dto.Detalle);
        }
        return r;
    }

    /// <summary>
    /// Enriquecimiento con reglas de prefijo — versión async.
    /// </summary>
    public async System.Threading.Tasks.Task<ResultadoEnriquecimiento> EnriquecerConInferenciaAsync(
        System.Data.DataTable filasMinimas, int codempresa)
    {
        // Only the thirteen named columns are read from filasMinimas. For example, a table holding
        // just codcuenta and descripcion sends the other eleven fields as null.
        var dtoIn = new Entidades.Contracts.Dtos.CargaPlanEnriquecerInputDto
        {
            codempresa = codempresa,
            Filas = FilasDesdeDataTable(filasMinimas)
        };

        var dtoOut = await ServiceLocator.CargaPlanContable.EnriquecerConInferencia(dtoIn).ConfigureAwait(false);

        var res = new ResultadoEnriquecimiento();
        // The output table is built before the reply is checked, so the caller always gets the
        // thirteen columns. On a null reply Datos is empty and Ok is true, because Errores is
        // empty.
        res.Datos = NuevaTablaEnriquecida();
        if (dtoOut == null) return res;

        // Errors and warnings are copied as string lists. Any error makes Ok false, while warnings
        // never affect it.
        if (dtoOut.Errores != null) res.Errores.AddRange(dtoOut.Errores);
        if (dtoOut.Advertencias != null) res.Advertencias.AddRange(dtoOut.Advertencias);

        if (dtoOut.Datos != null)
        {
            foreach (var f in dtoOut.Datos)
            {
                // Each reply row becomes one DataRow, with null fields stored as empty strings.
                // The table never holds DBNull in these columns, so a later FilasDesdeDataTable
                // pass reads "" for them rather than null.
                var row = res.Datos.NewRow();
                row["codcuenta"] = f.codcuenta ?? "";
                row["descripcion"] = f.descripcion ?? "";
                row["tipo_pat"] = f.tipo_pat ?? "";
                row["monetario"] = f.monetario ?? "";
                row["naturaleza"] = f.naturaleza ?? "";
                row["inutilizado"] = f.inutilizado ?? "";
                row["manejaauxiliar"] = f.manejaauxiliar ?? "";
                row["exc_pat"] = f.exc_pat ?? "";
                row["centro"] = f.centro ?? "";
                row["requiere_centrocosto"] = f.requiere_centrocosto ?? "";
                row["fuente_tipo_pat"] = f.fuente_tipo_pat ?? "";
                row["fuente_monetario"] = f.fuente_monetario ?? "";
                row["fuente_naturaleza"] = f.fuente_naturaleza ?? "";
                // Rows are added in the order the reply lists them.
                res.Datos.Rows.Add(row);
            }
        }

        return res;
    }

    #endregion

    #region Sync wrappers

    /// <summary>
    /// Blocking twin that waits on the async method. GetAwaiter().GetResult() rethrows the original
    /// exception instead of wrapping it in an AggregateException.
    /// </summary>
    public ResultadoCarga CargarPlan(System.Data.DataTable filas, int codempresa) =>
        CargarPlanAsync(filas, codempresa).GetAwaiter().GetResult();

    public ResultadoCarga CargarPlanEnriquecido(System.Data.DataTable dtEnriquecido, int codempresa) =>
        CargarPlanEnriquecidoAsync(dtEnriquecido, codempresa).GetAwaiter().GetResult();

    /// <summary>
    /// Unlike CargarPlan, this wrapper blocks on the service call itself rather than on
    /// CuentasHojaParaLookupAsync. The result still goes through the same ToDt conversion.
    /// </summary>
    public System.Data.DataTable CuentasHojaParaLookup(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.CuentasHojaParaLookup(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    /// <summary>
    /// The table reads that follow repeat this direct-call pattern: block on the service task, then
    /// convert with ToDt.
    /// </summary>
    public System.Data.DataTable BancosParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.BancosParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable CajasParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.CajasParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable DocumentosParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.DocumentosParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable ImpuestosParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.ImpuestosParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable TipoAjusteParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.TipoAjusteParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable ConceptosRetencionParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.ConceptosRetencionParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable TipoArticuloParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.TipoArticuloParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable CuentasGeneralesParaParametrizar(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.CuentasGeneralesParaParametrizar(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    public System.Data.DataTable ResumenParametrizacion(int codempresa)
    {
        var dto = ServiceLocator.CargaPlanContable.ResumenParametrizacion(codempresa).GetAwaiter().GetResult();
        return ToDt(dto);
    }

    /// <summary>
    /// Upsert wrappers block on the matching async method and return nothing, so a faulted task
    /// surfaces here as the thrown exception.
    /// </summary>
    public void UpsertBancoCuenta(string codcuentabancaria, string codcuentaactivo1, int codempresa) =>
        UpsertBancoCuentaAsync(codcuentabancaria, codcuentaactivo1, codempresa).GetAwaiter().GetResult();

    public void UpsertCajaCuenta(string codcaja, string codcuentaactivo1, int codempresa) =>
        UpsertCajaCuentaAsync(codcaja, codcuentaactivo1, codempresa).GetAwaiter().GetResult();

    public void UpsertDocumentoCuenta(
        string tipodoc, string c1, string c2, string c3, string c4, int codempresa) =>
        UpsertDocumentoCuentaAsync(tipodoc, c1, c2, c3, c4, codempresa).GetAwaiter().GetResult();

    public void UpsertImpuestoCuenta(string codimp, string cuentaActivo, string cuentaPasivo, int codempresa) =>
        UpsertImpuestoCuentaAsync(codimp, cuentaActivo, cuentaPasivo, codempresa).GetAwaiter().GetResult();

    public void UpsertTipoAjusteCuenta(string codtipoajuste, string c1, string c2, int codempresa) =>
        UpsertTipoAjusteCuentaAsync(codtipoajuste, c1, c2, codempresa).GetAwaiter().GetResult();

    public void UpsertConceptoRetencionCuenta(
        string codconcepto, string c1, string c2, string c3, string c4, int codempresa) =>
        UpsertConceptoRetencionCuentaAsync(codconcepto, c1, c2, c3, c4, codempresa).GetAwaiter().GetResult();

    public void UpsertTipoArticuloCuenta(
        string codigo, string tipoarticulo, string ingreso, string inventario, string costo, int codempresa) =>
        UpsertTipoArticuloCuentaAsync(codigo, tipoarticulo, ingreso, inventario, costo, codempresa).GetAwaiter().GetResult();

    /// <summary>
    /// All ten account codes are forwarded in the same order as in the async signature. Reordering
    /// either parameter list must keep both in step.
    /// </summary>
    public void EnsureCuentasGenerales(
        string clientes, string proveedores, string tarjetas, string cheques, string caja,
        string retir, string retiva, string proveedorExt, string importacionTrans, string clientes9,
        int codempresa) =>
        EnsureCuentasGeneralesAsync(
            clientes, proveedores, tarjetas, cheques, caja, retir, retiva, proveedorExt,
            importacionTrans, clientes9, codempresa).GetAwaiter().GetResult();

    /// <summary>
    /// Count and repair wrappers block on their async counterparts and return the same values,
    /// including the zeroed ResultadoReparacion on a null reply.
    /// </summary>
    public int ContarTipoPatVacios(int codempresa) =>
        ContarTipoPatVaciosAsync(codempresa).GetAwaiter().GetResult();

    public int ContarMovimientosContables(int codempresa) =>
        ContarMovimientosContablesAsync(codempresa).GetAwaiter().GetResult();

    public ResultadoReparacion RepararTipoPatVacios(int codempresa) =>
        RepararTipoPatVaciosAsync(codempresa).GetAwaiter().GetResult();

    /// <summary>
    /// Devuelve una tabla con el plan ya enriquecido por el servicio, más los errores y
    /// las advertencias que el operador debe revisar antes de cargar.
    /// </summary>
    public ResultadoEnriquecimiento EnriquecerConInferencia(System.Data.DataTable filasMinimas, int codempresa) =>
        EnriquecerConInferenciaAsync(filasMinimas, codempresa).GetAwaiter().GetResult();

    #endregion

    #region Utilidades privadas

    /// <summary>Convierte el DataTable de filas de entrada en la lista interna (strings simples) del DTO.</summary>
    private static System.Collections.Generic.List<Entidades.Contracts.Dtos.CargaPlanFilaDto> FilasDesdeDataTable(System.Data.DataTable dt)
    {
        // A null table yields an empty list, so a load call without a table still sends a request
        // with zero rows.
        var lista = new System.Collections.Generic.List<Entidades.Contracts.Dtos.CargaPlanFilaDto>();
        if (dt == null) return lista;

        // Every row in dt.Rows yields one DTO, in table order. Rows with a blank codcuenta are not
        // filtered here.
        foreach (System.Data.DataRow r in dt.Rows)
        {
            lista.Add(new Entidades.Contracts.Dtos.CargaPlanFilaDto
            {
                codcuenta = Cel(r, "codcuenta"),
                descripcion = Cel(r, "descripcion"),
                tipo_pat = Cel(r, "tipo_pat"),
                monetario = Cel(r, "monetario"),
                naturaleza = Cel(r, "naturaleza"),
                inutilizado = Cel(r, "inutilizado"),
                manejaauxiliar = Cel(r, "manejaauxiliar"),
                exc_pat = Cel(r, "exc_pat"),
                centro = Cel(r, "centro"),
                requiere_centrocosto = Cel(r, "requiere_centrocosto"),
                fuente_tipo_pat = Cel(r, "fuente_tipo_pat"),
                fuente_monetario = Cel(r, "fuente_monetario"),
                fuente_naturaleza = Cel(r, "fuente_naturaleza")
            });
        }

        return lista;
    }

    /// <summary>
    /// Lee una columna de una DataRow buscándola POR NOMBRE.
    /// Si la columna no existe en esa tabla, devuelve null en vez de reventar.
    /// </summary>
    private static string Cel(System.Data.DataRow r, string col)
    {
        // A missing column gives null, while a present column holding DBNull gives "". The two
        // cases reach the DTO as different values.
        if (!r.Table.Columns.Contains(col)) return null;
        object o = r[col];
        // Non-string cells become text through ToString; for example, an int cell holding 3
        // becomes "3". For numbers and dates, ToString follows the current culture.
        return o == null || o == System.DBNull.Value ? "" : o.ToString();
    }

    private static ResultadoCarga ResultadoCargaDesde(Entidades.Contracts.Dtos.CargaPlanResultadoDto dto)
    {
        // Transporta solo los cuatro conteos y la lista de mensajes.
        var r = new ResultadoCarga();
        // A null reply leaves all four counts at zero and Mensajes empty.
        if (dto == null) return r;

        r.Insertadas = dto.Insertadas;
        r.Actualizadas = dto.Actualizadas;
        r.Saltadas = dto.Saltadas;
        // Errores here is an int count copied from the DTO, separate from the Mensajes text list.
        r.Errores = dto.Errores;
        // Messages are appended into the result's own initialised list, so Mensajes is never null
        // even when the reply carries none.
        if (dto.Mensajes != null) r.Mensajes.AddRange(dto.Mensajes);
        return r;
    }

    /// <summary>Armado del DataTable de salida del enriquecimiento.</summary>
    private static System.Data.DataTable NuevaTablaEnriquecida()
    {
        var dt = new System.Data.DataTable("PlanEnriquecido");
        // Names and order match the columns FilasDesdeDataTable reads and
        // EnriquecerConInferenciaAsync fills. A DataColumn created with only a name is typed
        // string.
        dt.Columns.AddRange(new[]
        {
            new System.Data.DataColumn("codcuenta"),
            new System.Data.DataColumn("descripcion"),
            new System.Data.DataColumn("tipo_pat"),
            new System.Data.DataColumn("monetario"),
            new System.Data.DataColumn("naturaleza"),
            new System.Data.DataColumn("inutilizado"),
            new System.Data.DataColumn("manejaauxiliar"),
            new System.Data.DataColumn("exc_pat"),
            new System.Data.DataColumn("centro"),
            new System.Data.DataColumn("requiere_centrocosto"),
            new System.Data.DataColumn("fuente_tipo_pat"),
            new System.Data.DataColumn("fuente_monetario"),
            new System.Data.DataColumn("fuente_naturaleza"),
        });
        return dt;
    }

    /// <summary>
    /// Convierte una GalvefenTablaDto (columnas + filas) en un DataTable. Las columnas se
    /// nombran con Dto.Columnas; los nombres repetidos se registran mediante AddDedup.
    /// </summary>
    private static System.Data.DataTable ToDt(Entidades.Contracts.Dtos.GalvefenTablaDto dto)
    {
        var dt = new System.Data.DataTable();
        // A null reply gives a table with no columns and no rows.
        if (dto == null) return dt;

        foreach (string nombre in dto.Columnas)
        {
            // Every column is typed object, so one column can hold mixed unwrapped values, such as
            // long in one row and string in another.
            dt.Columns.AddDedup(nombre, typeof(object));
        }

        foreach (System.Collections.Generic.List<object> fila in dto.Filas)
        {
            var row = dt.NewRow();
            // Values beyond the column count are dropped, and a short row leaves its trailing
            // columns at their default. For example, with three columns and a two-value row,
            // columns 0 and 1 are filled and column 2 stays default.
            for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
            {
                // A value that unwraps to null is stored as DBNull, the DataTable marker for a
                // missing value.
                row[i] = Unwrap(fila[i]) ?? (object)System.DBNull.Value;
            }
            dt.Rows.Add(row);
        }
        return dt;
    }

    private static object Unwrap(object v)
    {
        if (v == null) return null;
        // JsonElement values appear when the reply held loosely typed values. Anything else falls
        // through and is returned unchanged at the end.
        if (v is System.Text.Json.JsonElement je)
        {
            switch (je.ValueKind)
            {
                case System.Text.Json.JsonValueKind.String:
                {
                    string s = je.GetString();
                    // A string that parses as an ISO 8601 date-time becomes a DateTime, so text
                    // values shaped like date-times change type. Other strings stay strings.
                    if (je.TryGetDateTime(out System.DateTime dtv))
                        return dtv;
                    return s;
                }
                case System.Text.Json.JsonValueKind.Number:
                    // Integers that fit in Int64 become long, so 42 gives 42L. Values with a
                    // fraction or exponent fall to double, so 42.5 gives 42.5. The raw JSON text
                    // is the last resort.
                    if (je.TryGetInt64(out long l)) return l;
                    if (je.TryGetDouble(out double d)) return d;
                    return je.GetRawText();
                case System.Text.Json.JsonValueKind.True: return true;
                case System.Text.Json.JsonValueKind.False: return false;
                // JSON null becomes CLR null, which ToDt then stores as DBNull. Object, Array and
                // Undefined kinds leave the switch without a case, so the JsonElement itself is
                // returned.
                case System.Text.Json.JsonValueKind.Null: return null;
            }
        }
        return v;
    }

    #endregion

    #region Resultados

    /// <summary>
    /// Field holder filled by ResultadoCargaDesde. The counts are whatever the service reported,
    /// and Mensajes starts as an empty list.
    /// </summary>
    public class ResultadoCarga
    {
        public int Insertadas;
        public int Actualizadas;
        public int Saltadas;
        public int Errores;
        public System.Collections.Generic.List<string> Mensajes = new System.Collections.Generic.List<string>();
    }

    /// <summary>
    /// Filled by RepararTipoPatVaciosAsync. Detalle starts empty and is only appended to.
    /// </summary>
    public class ResultadoReparacion
    {
        public int Total;
        public int Reparadas;
        public int QuedaronEn0;
        public System.Collections.Generic.List<string> Detalle = new System.Collections.Generic.List<string>();
    }

    /// <summary>
    /// EnriquecerConInferenciaAsync always sets Datos, but a default-constructed instance leaves it
    /// null.
    /// </summary>
    public class ResultadoEnriquecimiento
    {
        public System.Data.DataTable Datos;
        /// <summary>
        /// Ok is recomputed on every read, so adding an entry to Errores after the call turns it
        /// false.
        /// </summary>
        public bool Ok => Errores.Count == 0;
        public System.Collections.Generic.List<string> Errores = new System.Collections.Generic.List<string>();
        public System.Collections.Generic.List<string> Advertencias = new System.Collections.Generic.List<string>();
    }

    #endregion
}
