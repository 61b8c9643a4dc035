namespace Entidades.Client
{
    using System.Collections.Generic;
    using System.Data;
    using System.Text.Json;
    using System.Threading.Tasks;
    using Entidades.Contracts.Dtos;

    /// <summary>
    /// API-first data layer for GuiaAerea.
    ///
    /// Every member calls the REST API through <see cref="ServiceLocator.GuiaAerea"/>.
    /// The instance layer (`codigo`, `codguia`, ..., `Agregar` / `Modificar` / `Eliminar`) keeps the
    /// exact same surface the UI already uses.
    /// </summary>
    public class GuiaAerea
    {
        /// <summary>Async count of records.</summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.GuiaAerea.CantRegAsync(codempresa).ConfigureAwait(false);
        }

        /// <summary>Async whether a record with the given codigo exists.</summary>
        public async Task<bool> ExisteRegAsync(int codigo, int codempresa)
        {
            return await ServiceLocator.GuiaAerea.ExisteRegAsync(codigo, codempresa).ConfigureAwait(false);
        }

        /// <summary>Consulta the Guia Aerea with the given number.</summary>
        public async Task<DataTable> ConsultaGuiaAsync(string guia, int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.ConsultaGuiaAsync(guia, codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.ObtenerTodosAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerTodosPendientesAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.ObtenerTodosPendientesAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> ObtenerAereoLineasAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.ObtenerAereoLineasAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> LibrasPorGuiasAsync(int mes, int year, int codempresa, string estado)
        {
            var dto = await ServiceLocator.GuiaAerea.LibrasPorGuiasAsync(mes, year, codempresa, estado).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> CboAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.CboAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<DataTable> CboTodasAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.CboTodasAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.GuiaAerea.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.GuiaAerea.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codigo, int codempresa)
        {
            await ServiceLocator.GuiaAerea.EliminarAsync(codigo, codempresa).ConfigureAwait(false);
        }

        /// <summary>Async get Guia Aereas filtered by airline code and Guia Aerea number (used by the watchers).</summary>
        public async Task<DataTable> BuscarPorAerolineaYGuiaAsync(int codempresa, string codaerolinea, string codguia)
        {
            var dto = await ServiceLocator.GuiaAerea.BuscarPorAerolineaYGuiaAsync(codempresa, codaerolinea, codguia).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<GuiaMasterAtomicoResultDto> GuardarGuiaMasterAtomicoAsync(GuiaMasterAtomicoDto input)
        {
            var result = await ServiceLocator.GuiaAerea.GuardarGuiaMasterAtomicoAsync(input).ConfigureAwait(false);
            if (result != null && !result.Success)
            {
                throw new System.Exception(
                    "No se pudo guardar la guia master (paso: "
                    + (result.PasoQueFallo ?? "?")
                    + "). "
                    + result.Error);
            }
            return result;
        }

        /// <summary>Creates an instance populated from the API with the Guia Aerea of the given number.</summary>
        public static async Task<GuiaAerea> CreateAsync(string guia, int codempresa)
        {
            var instance = new GuiaAerea();
            await instance.InitializeFromApiAsync1(guia, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(string guia, int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.Top1Async(guia, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                // Populate this instance from the returned DTO in-place so the
                // caller keeps the reference it was holding.
                Copy(dto);
            }
        }
        /// <summary>the guia aerea internal code.</summary>
        public int codigo { get; set; }
        /// <summary>the airline code.</summary>
        public string codaerolinea { get; set; }
        /// <summary>the guia aerea number.</summary>
        public string codguia { get; set; }
        /// <summary>the guia aerea type.</summary>
        public string tipo { get; set; }
        /// <summary>the company internal code.</summary>
        public int codempresa { get; set; }
        /// <summary>the import flag.</summary>
        public int importacion { get; set; }
        /// <summary>the total pounds.</summary>
        public double lbtotal { get; set; }
        /// <summary>the pending pounds.</summary>
        public double lbpendientes { get; set; }
        /// <summary>the total costs.</summary>
        public double gastos { get; set; }
        /// <summary>the total income.</summary>
        public double ingresos { get; set; }
        /// <summary>the emission date.</summary>
        public System.DateTime emision { get; set; }
        /// <summary>the end date.</summary>
        public System.DateTime final { get; set; }
        /// <summary>the invoice number.</summary>
        public string invoice { get; set; }
        /// <summary>the destination.</summary>
        public string destino { get; set; }
        /// <summary>the invoice date.</summary>
        public System.DateTime fechainvoice { get; set; }

        /// <summary>Initializes a new instance of the <see cref="GuiaAerea"/> class.</summary>
        public GuiaAerea()
        {
            this.codaerolinea = "";
            this.codguia = "";
            this.tipo = "";
            this.emision = new System.DateTime(1901, 01, 01);
            this.final = new System.DateTime(1901, 01, 01);
            this.invoice = "";
            this.destino = "";
            this.fechainvoice = new System.DateTime(1901, 01, 01);

        }

        /// <summary>Uses the get one by Guia Aerea number query to complete the properties of the class.</summary>
        /// <param name="guia">the Guia Aerea number.</param>
        public GuiaAerea(string guia, int codempresa) : this()
        {
            var dto = ServiceLocator.GuiaAerea.Top1Async(guia, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                Copy(dto);
            }
        }

        private void Copy(GuiaAereaDto d)
        {
            this.codigo = d.codigo;
            this.codaerolinea = d.codaerolinea;
            this.codguia = d.codguia;
            this.tipo = d.tipo;
            this.codempresa = d.codempresa;
            this.importacion = d.importacion;
            this.lbtotal = d.lbtotal;
            this.lbpendientes = d.lbpendientes;
            this.gastos = d.gastos;
            this.ingresos = d.ingresos;
            this.emision = d.emision;
            this.final = d.final;
            this.invoice = d.invoice;
            this.destino = d.destino;
            this.fechainvoice = d.fechainvoice;
        }

        /// <summary>the count of records.
        /// @return the count</summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.GuiaAerea.CantRegAsync(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>a method to see if the GuiaAerea exists or not.
        /// @return True or False</summary>
        /// <param name="codigo">represents identification of the Guia Aerea.</param>
        public bool ExisteReg(int codigo, int codempresa)
        {
            return ServiceLocator.GuiaAerea.ExisteRegAsync(codigo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Consulta the Guia Aerea with the given number.</summary>
        /// <param name="guia">the Guia Aerea number.</param>
        /// <returns>the matching records as a <see cref="DataTable" />.</returns>
        public DataTable ConsultaGuia(string guia, int codempresa)
        {
            var dto = ServiceLocator.GuiaAerea.ConsultaGuiaAsync(guia, codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            var dto = ServiceLocator.GuiaAerea.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataTable ObtenerTodosPendientes(int codempresa)
        {
            var dto = ServiceLocator.GuiaAerea.ObtenerTodosPendientesAsync(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataTable ObtenerAereoLineas(int codempresa)
        {
            var dto = ServiceLocator.GuiaAerea.ObtenerAereoLineasAsync(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataTable LibrasPorGuias(int mes, int year, int codempresa, string estado)
        {
            var dto = ServiceLocator.GuiaAerea.LibrasPorGuiasAsync(mes, year, codempresa, estado).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataTable Cbo(int codempresa)
        {
            var dto = ServiceLocator.GuiaAerea.CboAsync(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public DataTable CboTodas(int codempresa)
        {
            var dto = ServiceLocator.GuiaAerea.CboTodasAsync(codempresa).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        /// <summary>consultar masters armados en la API que siguen pendientes.</summary>
        public async Task<DataTable> ObtenerMastersApiPendientesAsync(int codempresa)
        {
            var dto = await ServiceLocator.GuiaAerea.ObtenerMastersApiPendientesAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        /// <summary>a method to insert a Guia Aerea.</summary>
        public void Agregar()
        {
            ServiceLocator.GuiaAerea.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>a method to modify a Guia Aerea.</summary>
        public void Modificar()
        {
            ServiceLocator.GuiaAerea.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>a method to delete a Guia Aerea.</summary>
        /// <param name="codigo">represents identification of the Guia Aerea.</param>
        public void Eliminar(int codigo, int codempresa)
        {
            ServiceLocator.GuiaAerea.EliminarAsync(codigo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Consulta the Guia Aereas filtered by airline code and Guia Aerea number (used by the watchers).</summary>
        public DataTable BuscarPorAerolineaYGuia(int codempresa, string codaerolinea, string codguia)
        {
            var dto = ServiceLocator.GuiaAerea.BuscarPorAerolineaYGuiaAsync(codempresa, codaerolinea, codguia).GetAwaiter().GetResult();
            return ToDtTipado(dto);
        }

        public GuiaMasterAtomicoResultDto GuardarGuiaMasterAtomico(GuiaMasterAtomicoDto input)
        {
            var result = ServiceLocator.GuiaAerea.GuardarGuiaMasterAtomicoAsync(input).GetAwaiter().GetResult();
            if (result != null && !result.Success)
            {
                throw new System.Exception(
                    "No se pudo guardar la guia master (paso: "
                    + (result.PasoQueFallo ?? "?")
                    + "). "
                    + result.Error);
            }
            return result;
        }

        private GuiaAereaDto ToDto()
        {
            return new GuiaAereaDto
            {
                codigo = this.codigo,
                codaerolinea = this.codaerolinea,
                codguia = this.codguia,
                tipo = this.tipo,
                codempresa = this.codempresa,
                importacion = this.importacion,
                lbtotal = this.lbtotal,
                lbpendientes = this.lbpendientes,
                gastos = this.gastos,
                ingresos = this.ingresos,
                emision = this.emision,
                final = this.final,
                invoice = this.invoice,
                destino = this.destino,
                fechainvoice = this.fechainvoice,
            };
        }

        /// <summary>
        /// Convert an API response (raw JSON cells in ``Filas``) into a DataTable
        /// with one object-typed column per entry in ``Columnas``.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null)
            {
                return dt;
            }
            foreach (var col in dto.Columnas)
            {
                DataColumnDedupExtensions.AddDedup(dt.Columns, col, typeof(object));
            }
            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                for (var i = 0; i < row.Count && i < dt.Columns.Count; i++)
                {
                    // JsonElement cells come through as JsonElement; unwrap them to
                    // their natural .NET primitive so all the UI binding code works.
                    dr[i] = Unwrap(row[i]) ?? (object)System.DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Same as ToDt, but a column is typed ``typeof(string)`` when its first non-null
        /// value is a string or when the whole column is null; any other column stays
        /// ``typeof(object)`` so DateTime and numeric values keep their type.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null)
            {
                return dt;
            }

            var n = src.Columnas.Count;
            var rows = new System.Collections.Generic.List<object[]>();
            foreach (var row in src.Filas)
            {
                var vals = new object[n];
                for (var i = 0; i < n && i < row.Count; i++)
                {
                    vals[i] = Unwrap(row[i]);
                }
                rows.Add(vals);
            }

            for (var i = 0; i < n; i++)
            {
                bool seenNonNull = false;
                bool allStrings = false;
                foreach (var r in rows)
                {
                    if (r[i] != null)
                    {
                        seenNonNull = true;
                        allStrings = r[i] is string;
                        break;
                    }
                }
                // Columns that are entirely null are typed as string too. Columns whose
                // first value is a DateTime stay as object so the dates remain sortable.
                DataColumnDedupExtensions.AddDedup(dt.Columns, src.Columnas[i], (allStrings || !seenNonNull) ? typeof(string) : typeof(object));
            }

            foreach (var r in rows)
            {
                var dr = dt.NewRow();
                for (var i = 0; i < n; i++)
                {
                    dr[i] = r[i] ?? (object)System.DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v == null)
            {
                return null;
            }
            if (v is System.Text.Json.JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = el.GetString();
                        if (el.TryGetDateTime(out var dt))
                        {
                            return dt;
                        }
                        return s;
                    case System.Text.Json.JsonValueKind.Number:
                        if (el.TryGetInt64(out var l))
                        {
                            return l;
                        }
                        if (el.TryGetDouble(out var d))
                        {
                            return d;
                        }
                        return el.GetRawText();
                    case System.Text.Json.JsonValueKind.True:
                        return true;
                    case System.Text.Json.JsonValueKind.False:
                        return false;
                    case System.Text.Json.JsonValueKind.Null:
                        return null;
                    default:
                        return el.GetRawText();
                }
            }
            return v;
        }

        /// <summary>
        /// Convert the combined ``catalogo`` tabla from the API into a typed DataTable.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(GalvefenTablaDto tabla)
        {
            return ToDtTipado(tabla);
        }
    }
}
