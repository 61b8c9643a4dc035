/*
 * Client-side record for an Orden2 entry that loads, lists and saves data through
 * ServiceLocator.Orden2, and reshapes the returned DTOs into DataTables with fixed column layouts.
 * Each operation comes in two forms: an async form that awaits the service with
 * ConfigureAwait(false), and a synchronous form that blocks on the same service call with
 * GetAwaiter().GetResult(). Loading goes through Fill, which copies a DTO into the properties, and
 * saving goes through ToDto, which copies the properties back out, so both must list the same
 * fields. List results are built by BuildFullDt plus AppendFull or AppendFullWithExtras, whose
 * positional row values must follow the column order.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Compatibilidad Orden2: operaciones sincrónicas delegan en versiones asíncronas usando GetAwaiter().GetResult()
    public class Orden2
    {
        public int codOrden2 { get; set; }
        public string codproveedor { get; set; }
        /// <summary>
        /// Dates start at 1 January 1901, so an instance that was never filled, or whose lookup
        /// returned null, carries that date into ToDto and on to the service.
        /// </summary>
        public System.DateTime fecemis { get; set; } = new System.DateTime(1901, 1, 1);
        public System.DateTime fecvenc { get; set; } = new System.DateTime(1901, 1, 1);
        public System.DateTime fecharegistro { get; set; } = new System.DateTime(1901, 1, 1);
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// Amounts are held as double here and in the DTO, but every DataTable built below stores
        /// them as decimal through an explicit cast.
        /// </summary>
        public double porcdescuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public int codempresa { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public string status { get; set; }
        public double descuento { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public System.DateTime fechainc { get; set; } = new System.DateTime(1901, 1, 1);
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string formadepago2 { get; set; }
        public int retencion { get; set; }
        public double impuesto5 { get; set; }
        public double tarifaiva5 { get; set; }

        /// <summary>
        /// Strings start as empty so a new instance exposes no null text before Fill runs; numbers
        /// start at zero and dates at the 1901 default.
        /// </summary>
        public Orden2()
        {
            codproveedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            serie = "";
            nrodoc = "";
            status = "";
            numeroplanillaimp = "";
            codsustento = "";
            tipodoc = "";
            formadepago1 = "";
            formadepago2 = "";
        }

        // Constructor sincrónico (compat)
        public Orden2(int codOrden2, int codempresa)
            : this()
        {
            // The key fields are set before the lookup so they survive a null result.
            this.codOrden2 = codOrden2;
            this.codempresa = codempresa;

            // Blocks the calling thread until the lookup completes. On a null result the instance
            // keeps the key just assigned and all other defaults; otherwise Fill overwrites every
            // property, including codOrden2 and codempresa, with the DTO's values.
            var dto = ServiceLocator.Orden2.Top1(codOrden2, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                Fill(dto);
            }
        }

        // Fábrica asíncrona
        public static async Task<Orden2> CreateAsync(int codOrden2, int codempresa)
        {
            // Starts from the parameterless constructor so the empty-string defaults are in place
            // before the awaited load, giving the same result as the synchronous constructor
            // without blocking.
            var instance = new Orden2();
            await instance.InitializeFromApiAsync(codOrden2, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync(int codOrden2, int codempresa)
        {
            this.codOrden2 = codOrden2;
            this.codempresa = codempresa;

            // Awaited without capturing the caller's context; the null check gives the same
            // outcome as in the synchronous constructor.
            var dto = await ServiceLocator.Orden2.Top1(codOrden2, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                Fill(dto);
            }
        }

        // Privado: mapear DTO
        private void Fill(Orden2Dto dto)
        {
            // Copies every property from the DTO. Strings are coalesced to empty so a null from
            // the service never reaches the properties, while dates and numbers are taken as they
            // are.
            codOrden2 = dto.codOrden2;
            codproveedor = dto.codproveedor ?? "";
            fecemis = dto.fecemis;
            fecvenc = dto.fecvenc;
            fecharegistro = dto.fecharegistro;
            condpago = dto.condpago;
            nrocontrol = dto.nrocontrol ?? "";
            descripcion = dto.descripcion ?? "";
            porcdescuento = dto.porcdescuento;
            subtotal = dto.subtotal;
            impuesto = dto.impuesto;
            otro = dto.otro;
            total = dto.total;
            saldo = dto.saldo;
            impuestostring = dto.impuestostring ?? "";
            codempresa = dto.codempresa;
            serie = dto.serie ?? "";
            nrodoc = dto.nrodoc ?? "";
            status = dto.status ?? "";
            descuento = dto.descuento;
            exento = dto.exento;
            tarifaiva = dto.tarifaiva;
            ice = dto.ice;
            irbp = dto.irbp;
            numeroplanillaimp = dto.numeroplanillaimp ?? "";
            fechainc = dto.fechainc;
            codsustento = dto.codsustento ?? "";
            tipodoc = dto.tipodoc ?? "";
            formadepago1 = dto.formadepago1 ?? "";
            formadepago2 = dto.formadepago2 ?? "";
            retencion = dto.retencion;
            impuesto5 = dto.impuesto5;
            tarifaiva5 = dto.tarifaiva5;
        }

        // ObtenerNumero(codempresa)
        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Orden2.ObtenerNumero(codempresa).ConfigureAwait(false);
        }
        public int ObtenerNumero(int codempresa)
        {
            // Same service call as ObtenerNumeroAsync, but the caller is blocked until the number
            // is returned.
            return ServiceLocator.Orden2.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        // CantReg(codEmpresa)
        public async Task<int> CantRegAsync(int codEmpresa)
        {
            return await ServiceLocator.Orden2.CantReg(codEmpresa).ConfigureAwait(false);
        }
        public int CantReg(int codEmpresa)
        {
            // Blocks until the count arrives; nothing is cached, so each call reaches the service.
            return ServiceLocator.Orden2.CantReg(codEmpresa).GetAwaiter().GetResult();
        }

        // ExisteReg(codOrden2, codEmpresa)
        public async Task<bool> ExisteRegAsync(int codOrden2, int codEmpresa)
        {
            return await ServiceLocator.Orden2.ExisteReg(codOrden2, codEmpresa).ConfigureAwait(false);
        }
        public bool ExisteReg(int codOrden2, int codEmpresa)
        {
            // Blocking form of ExisteRegAsync; the result is whatever the service reports for this
            // key pair.
            return ServiceLocator.Orden2.ExisteReg(codOrden2, codEmpresa).GetAwaiter().GetResult();
        }

        // ObtenerTodos(codEmpresa)
        public async Task<DataTable> ObtenerTodosAsync(int codEmpresa)
        {
            var list = await ServiceLocator.Orden2.ObtenerTodos(codEmpresa).ConfigureAwait(false);
            // Rows are appended in list order into the 33-column layout from BuildFullDt; an empty
            // list yields a table with all columns and no rows.
            var dt = BuildFullDt();
            foreach (var d in list) AppendFull(dt, d);
            // AcceptChanges marks the freshly added rows as Unchanged, so a caller that asks
            // GetChanges for added rows sees none and the table starts as a clean snapshot.
            dt.AcceptChanges();
            return dt;
        }
        public DataTable ObtenerTodos(int codEmpresa)
        {
            var list = ServiceLocator.Orden2.ObtenerTodos(codEmpresa).GetAwaiter().GetResult();
            var dt = BuildFullDt();
            foreach (var d in list) AppendFull(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        // Top2(codcompra, codempresa)
        public async Task<DataTable> Top2Async(int codcompra, int codempresa)
        {
            // At most one DTO comes back; a null result leaves the table with its 36 columns and
            // no rows.
            var dto = await ServiceLocator.Orden2.Top2(codcompra, codempresa).ConfigureAwait(false);
            // Esquema completo + 3 extras (col_extra, ice2, irbp2)
            var dt = BuildFullDt();
            // The extra columns come after the 33 base columns, so AppendFullWithExtras must add
            // its three values last and in this order.
            dt.Columns.AddDedup("col_extra", typeof(string));
            dt.Columns.AddDedup("ice2", typeof(decimal));
            dt.Columns.AddDedup("irbp2", typeof(decimal));
            if (dto != null) AppendFullWithExtras(dt, dto);
            dt.AcceptChanges();
            return dt;
        }
        public DataTable Top2(int codcompra, int codempresa)
        {
            // Same table shape and null handling as Top2Async, reached by blocking instead of
            // awaiting.
            var dto = ServiceLocator.Orden2.Top2(codcompra, codempresa).GetAwaiter().GetResult();
            var dt = BuildFullDt();
            dt.Columns.AddDedup("col_extra", typeof(string));
            dt.Columns.AddDedup("ice2", typeof(decimal));
            dt.Columns.AddDedup("irbp2", typeof(decimal));
            if (dto != null) AppendFullWithExtras(dt, dto);
            dt.AcceptChanges();
            return dt;
        }

        // IniciaOrden(codempresa)
        public async Task<DataTable> IniciaOrdenAsync(int codempresa)
        {
            var next = await ServiceLocator.Orden2.IniciaOrden(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codOrden2", typeof(int));
            // A result of 0 counts as no number, and the table keeps its single codOrden2 column
            // with no rows. Example: a service value of 57 gives one row holding 57.
            if (next != 0) dt.Rows.Add(next);
            dt.AcceptChanges();
            return dt;
        }
        public DataTable IniciaOrden(int codempresa)
        {
            // Blocking counterpart; a 0 result here also yields a table with no rows.
            var next = ServiceLocator.Orden2.IniciaOrden(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codOrden2", typeof(int));
            if (next != 0) dt.Rows.Add(next);
            dt.AcceptChanges();
            return dt;
        }

        // CambiarEstadoOC(estado, oc, codempresa)
        public async Task CambiarEstadoOCAsync(string estado, int oc, int codempresa)
        {
            // A null estado is sent as an empty string; oc and codempresa pass through unchanged.
            await ServiceLocator.Orden2.CambiarEstadoOC(new Orden2CambiarEstadoInputDto
            {
                estado = estado ?? "",
                oc = oc,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }
        public void CambiarEstadoOC(string estado, int oc, int codempresa)
        {
            ServiceLocator.Orden2.CambiarEstadoOC(new Orden2CambiarEstadoInputDto
            {
                estado = estado ?? "",
                oc = oc,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        // ObtenerTodosGrid(codempresa)
        public async Task<DataTable> ObtenerTodosGridAsync(int codempresa)
        {
            // Builds an eight-column grid table whose column names differ from the entity's field
            // names. Impuesto and Total are cast from double to decimal, which throws
            // OverflowException for NaN, infinity or values beyond the decimal range.
            var list = await ServiceLocator.Orden2.ObtenerTodosGrid(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(int));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("Fecha", typeof(System.DateTime));
            dt.Columns.AddDedup("Plazo", typeof(int));
            dt.Columns.AddDedup("Impuesto", typeof(decimal));
            dt.Columns.AddDedup("Total", typeof(decimal));
            dt.Columns.AddDedup("Estado", typeof(string));
            foreach (var g in list)
            {
                // Values are placed by position, so their order must match the column order
                // declared just above.
                dt.Rows.Add(
                    g.Codigo,
                    g.Proveedor ?? "",
                    g.Documento ?? "",
                    g.Fecha,
                    g.Plazo,
                    (decimal)g.Impuesto,
                    (decimal)g.Total,
                    g.Estado ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            // Same columns and mapping as ObtenerTodosGridAsync; the two bodies have to be changed
            // together.
            var list = ServiceLocator.Orden2.ObtenerTodosGrid(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(int));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("Fecha", typeof(System.DateTime));
            dt.Columns.AddDedup("Plazo", typeof(int));
            dt.Columns.AddDedup("Impuesto", typeof(decimal));
            dt.Columns.AddDedup("Total", typeof(decimal));
            dt.Columns.AddDedup("Estado", typeof(string));
            foreach (var g in list)
            {
                dt.Rows.Add(
                    g.Codigo,
                    g.Proveedor ?? "",
                    g.Documento ?? "",
                    g.Fecha,
                    g.Plazo,
                    (decimal)g.Impuesto,
                    (decimal)g.Total,
                    g.Estado ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        // ObtenerTodosCriterio(criterio, codempresa)
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            // criterio is passed to the service as given, and this method adds no filtering of its
            // own.
            var list = await ServiceLocator.Orden2.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("codcompra", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(System.DateTime));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombreproveedor", typeof(string));
            foreach (var d in list)
            {
                // fecemis can be null here. It becomes DBNull.Value so the DateTime column holds a
                // missing value instead of failing the type conversion, while null strings become
                // empty text.
                dt.Rows.Add(
                    d.Tipo ?? "",
                    d.codcompra,
                    d.codproveedor ?? "",
                    d.fecemis == null ? (object)System.DBNull.Value : d.fecemis.Value,
                    d.Documento ?? "",
                    (decimal)d.total,
                    d.nombreproveedor ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Blocking twin of ObtenerTodosCriterioAsync with the same seven columns and null
            // handling.
            var list = ServiceLocator.Orden2.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Tipo", typeof(string));
            dt.Columns.AddDedup("codcompra", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(System.DateTime));
            dt.Columns.AddDedup("Documento", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombreproveedor", typeof(string));
            foreach (var d in list)
            {
                dt.Rows.Add(
                    d.Tipo ?? "",
                    d.codcompra,
                    d.codproveedor ?? "",
                    d.fecemis == null ? (object)System.DBNull.Value : d.fecemis.Value,
                    d.Documento ?? "",
                    (decimal)d.total,
                    d.nombreproveedor ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        // Agregar (usa propiedades como DTO)
        public async Task AgregarAsync()
        {
            // Sends the current property values as a new record. ToDto takes its snapshot at call
            // time, so later changes to the properties are not part of what is sent.
            await ServiceLocator.Orden2.Agregar(ToDto()).ConfigureAwait(false);
        }
        public void Agregar()
        {
            ServiceLocator.Orden2.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        // Modificar (usa propiedades como DTO)
        public async Task ModificarAsync()
        {
            // Sends the full snapshot, including codOrden2 and codempresa, as an update instead of
            // a new record.
            await ServiceLocator.Orden2.Modificar(ToDto()).ConfigureAwait(false);
        }
        public void Modificar()
        {
            ServiceLocator.Orden2.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        // Eliminar(codOrden2, codEmpresa)
        public async Task EliminarAsync(int codOrden2, int codEmpresa)
        {
            // The keys come from the arguments, not from this instance's properties, so the
            // instance's own codOrden2 plays no part here.
            await ServiceLocator.Orden2.Eliminar(codOrden2, codEmpresa).ConfigureAwait(false);
        }
        public void Eliminar(int codOrden2, int codEmpresa)
        {
            ServiceLocator.Orden2.Eliminar(codOrden2, codEmpresa).GetAwaiter().GetResult();
        }

        // Alias pequeño
        public DataTable IniciaOrden2(int codEmpresa)
        {
            // Returns the same single-column table as IniciaOrden and blocks in the same way.
            return IniciaOrden(codEmpresa);
        }

        // ==========================================================
        // Ayudantes para construir DataTables en esquemas existentes
        // ==========================================================
        private static DataTable BuildFullDt()
        {
            // Defines the 33-column base layout shared by ObtenerTodos and Top2. The column order
            // here is the contract for the positional values in AppendFull and
            // AppendFullWithExtras. Amount columns are decimal while the properties are double.
            var dt = new DataTable();
            dt.Columns.AddDedup("codOrden2", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(System.DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(System.DateTime));
            dt.Columns.AddDedup("fecharegistro", typeof(System.DateTime));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("subtotal", typeof(decimal));
            dt.Columns.AddDedup("impuesto", typeof(decimal));
            dt.Columns.AddDedup("otro", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("nrodoc", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("exento", typeof(decimal));
            dt.Columns.AddDedup("tarifaiva", typeof(decimal));
            dt.Columns.AddDedup("ice", typeof(decimal));
            dt.Columns.AddDedup("irbp", typeof(decimal));
            dt.Columns.AddDedup("numeroplanillaimp", typeof(string));
            dt.Columns.AddDedup("fechainc", typeof(System.DateTime));
            dt.Columns.AddDedup("codsustento", typeof(string));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("formadepago1", typeof(string));
            dt.Columns.AddDedup("formadepago2", typeof(string));
            dt.Columns.AddDedup("retencion", typeof(int));
            dt.Columns.AddDedup("impuesto5", typeof(decimal));
            dt.Columns.AddDedup("tarifaiva5", typeof(decimal));
            return dt;
        }

        private static void AppendFull(DataTable dt, Orden2Dto d)
        {
            // Writes one row by position. Strings are coalesced to empty, amounts are cast from
            // double to decimal, and dates and integers are kept as they are. Adding or moving a
            // column in BuildFullDt needs the same change here.
            dt.Rows.Add(
                d.codOrden2,
                d.codproveedor ?? "",
                d.fecemis,
                d.fecvenc,
                d.fecharegistro,
                d.condpago,
                d.nrocontrol ?? "",
                d.descripcion ?? "",
                (decimal)d.porcdescuento,
                (decimal)d.subtotal,
                (decimal)d.impuesto,
                (decimal)d.otro,
                (decimal)d.total,
                (decimal)d.saldo,
                d.impuestostring ?? "",
                d.codempresa,
                d.serie ?? "",
                d.nrodoc ?? "",
                d.status ?? "",
                (decimal)d.descuento,
                (decimal)d.exento,
                (decimal)d.tarifaiva,
                (decimal)d.ice,
                (decimal)d.irbp,
                d.numeroplanillaimp ?? "",
                d.fechainc,
                d.codsustento ?? "",
                d.tipodoc ?? "",
                d.formadepago1 ?? "",
                d.formadepago2 ?? "",
                d.retencion,
                (decimal)d.impuesto5,
                (decimal)d.tarifaiva5);
        }

        // Variante para Top2, añade extras
        private static void AppendFullWithExtras(DataTable dt, Orden2Dto d)
        {
            // Repeats the AppendFull values, then fills the three Top2 extras: col_extra is always
            // empty, and ice2 and irbp2 copy ice and irbp. Example: an ice of 12.5 gives 12.5 in
            // both ice and ice2.
            dt.Rows.Add(
                d.codOrden2,
                d.codproveedor ?? "",
                d.fecemis,
                d.fecvenc,
                d.fecharegistro,
                d.condpago,
                d.nrocontrol ?? "",
                d.descripcion ?? "",
                (decimal)d.porcdescuento,
                (decimal)d.subtotal,
                (decimal)d.impuesto,
                (decimal)d.otro,
                (decimal)d.total,
                (decimal)d.saldo,
                d.impuestostring ?? "",
                d.codempresa,
                d.serie ?? "",
                d.nrodoc ?? "",
                d.status ?? "",
                (decimal)d.descuento,
                (decimal)d.exento,
                (decimal)d.tarifaiva,
                (decimal)d.ice,
                (decimal)d.irbp,
                d.numeroplanillaimp ?? "",
                d.fechainc,
                d.codsustento ?? "",
                d.tipodoc ?? "",
                d.formadepago1 ?? "",
                d.formadepago2 ?? "",
                d.retencion,
                (decimal)d.impuesto5,
                (decimal)d.tarifaiva5,
                "", // col_extra
                (decimal)d.ice,
                (decimal)d.irbp);
        }

        /// <summary>
        /// Strings are coalesced again because the public setters allow null after construction, so
        /// a property set to null is sent as empty text. Numeric fields stay double in the DTO.
        /// </summary>
        private Orden2Dto ToDto() => new Orden2Dto
        {
            codOrden2 = this.codOrden2,
            codproveedor = this.codproveedor ?? "",
            fecemis = this.fecemis,
            fecvenc = this.fecvenc,
            fecharegistro = this.fecharegistro,
            condpago = this.condpago,
            nrocontrol = this.nrocontrol ?? "",
            descripcion = this.descripcion ?? "",
            porcdescuento = this.porcdescuento,
            subtotal = this.subtotal,
            impuesto = this.impuesto,
            otro = this.otro,
            total = this.total,
            saldo = this.saldo,
            impuestostring = this.impuestostring ?? "",
            codempresa = this.codempresa,
            serie = this.serie ?? "",
            nrodoc = this.nrodoc ?? "",
            status = this.status ?? "",
            descuento = this.descuento,
            exento = this.exento,
            tarifaiva = this.tarifaiva,
            ice = this.ice,
            irbp = this.irbp,
            numeroplanillaimp = this.numeroplanillaimp ?? "",
            fechainc = this.fechainc,
            codsustento = this.codsustento ?? "",
            tipodoc = this.tipodoc ?? "",
            formadepago1 = this.formadepago1 ?? "",
            formadepago2 = this.formadepago2 ?? "",
            retencion = this.retencion,
            impuesto5 = this.impuesto5,
            tarifaiva5 = this.tarifaiva5
        };
    }
}
