/*
 * Client-side mirror of a dispatch (despacho) record, whose public properties hold one record. The
 * (coddespacho, codempresa) constructor or CreateAsync fills them from the service's Top1Async
 * result, and Agregar or Modificar send them back through ToDto. Other queries and commands
 * forward to ServiceLocator.Despacho, and list results are converted to DataTables by ToDtTipado,
 * which types each column from its data. Most operations exist twice: an async version and a
 * blocking one that waits with GetAwaiter().GetResult(). Callers must set the properties before
 * Agregar or Modificar, because those send the instance's current state.
 */
using System;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Espejo de la clase BLL Despacho. Las 10 operaciones tipadas migradas a API.
    public class Despacho
    {
        /// <summary>
        /// The async methods up to AgregarDespachoAtomicoAsync forward to the service one to one.
        /// Only ObtenerTodosAsync converts the result, and AgregarAsync and ModificarAsync build
        /// their payload from this instance.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Despacho.CantRegAsync(codempresa).ConfigureAwait(false);
        }

        // Conversión DTO -> DataTable en cliente.
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Despacho.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int coddespacho, int codempresa)
        {
            return await ServiceLocator.Despacho.ExisteRegAsync(coddespacho, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AgregarAsync()
        {
            // Sends a snapshot of the current property values, since ToDto runs before the await;
            // changes made after the call starts are not included.
            await ServiceLocator.Despacho.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task ModificarAsync()
        {
            await ServiceLocator.Despacho.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Despacho.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(int coddespacho, int codempresa)
        {
            await ServiceLocator.Despacho.EliminarAsync(coddespacho, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AnularDespachoAsync(int coddespacho, int codempresa)
        {
            await ServiceLocator.Despacho.AnularDespachoAsync(coddespacho, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<bool> ExisteDespachoRelacionadaAsync(int codfactura, int codempresa)
        {
            return await ServiceLocator.Despacho.ExisteDespachoRelacionadaAsync(codfactura, codempresa).ConfigureAwait(false);
        }

        // Alta atómica del despacho. Migrado a API.
        public async System.Threading.Tasks.Task<DespachoAtomicoResultDto> AgregarDespachoAtomicoAsync(DespachoAtomicoInputDto input)
        {
            // Unlike Agregar, this takes its data from the input DTO rather than from this
            // instance's properties.
            return await ServiceLocator.Despacho.AgregarDespachoAtomica(input).ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task InitializeFromApiAsync(int coddespacho, int codempresa)
        {
            // If the service returns null, the instance keeps the constructor defaults, so
            // coddespacho stays 0 and the strings stay empty.
            var dto = await ServiceLocator.Despacho.Top1Async(coddespacho, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        // Carga diferida por coddespacho+codempresa. Alternativa asíncrona al constructor sync.
        public static async System.Threading.Tasks.Task<Despacho> CreateAsync(int coddespacho, int codempresa)
        {
            // Builds through the parameterless constructor first, so the defaults are in place
            // before the API values overwrite them.
            var instance = new Despacho();
            await instance.InitializeFromApiAsync(coddespacho, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int coddespacho { get; set; }
        public string codcliente { get; set; }
        public string ruccliente { get; set; }
        public string codvendedor { get; set; }
        public System.DateTime fecemis { get; set; }
        public System.DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public string numeroplanillaexp { get; set; }
        public double exento { get; set; }

        /// <summary>
        /// Strings start as "" and both dates as a fixed early date, so a new instance sent by
        /// Agregar carries these values instead of nulls. Numeric fields keep their default of 0.
        /// </summary>
        public Despacho()
        {
            codcliente = "";
            ruccliente = "";
            codvendedor = "";
            fecemis = new System.DateTime(1901, 1, 1);
            fecvenc = new System.DateTime(1901, 1, 1);
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
        }

        public Despacho(int coddespacho, int codempresa) : this()
        {
            // Blocking counterpart of CreateAsync. The this() call sets the defaults first, and a
            // null result leaves them untouched.
            var dto = ServiceLocator.Despacho.Top1Async(coddespacho, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Assigns the DTO's values as they are, so a null string from the service replaces the
        /// empty default. This method and ToDto list the same 22 properties, so a new property has
        /// to be added to both, and to the constructor if it needs a default.
        /// </summary>
        private void Copy(DespachoDto d)
        {
            coddespacho = d.coddespacho;
            codcliente = d.codcliente;
            ruccliente = d.ruccliente;
            codvendedor = d.codvendedor;
            fecemis = d.fecemis;
            fecvenc = d.fecvenc;
            condpago = d.condpago;
            nrocontrol = d.nrocontrol;
            descripcion = d.descripcion;
            porcdescuento = d.porcdescuento;
            descuento = d.descuento;
            subtotal = d.subtotal;
            impuesto = d.impuesto;
            otro = d.otro;
            total = d.total;
            saldo = d.saldo;
            impuestostring = d.impuestostring;
            ordencompra = d.ordencompra;
            codempresa = d.codempresa;
            status = d.status;
            exento = d.exento;
            numeroplanillaexp = d.numeroplanillaexp;
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.Despacho.CantRegAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Despacho.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // A null page result yields totalpaginas = 0 and, through ToDtTipado(null), an empty
            // table with no columns.
            var paginado = ServiceLocator.Despacho.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = paginado?.TotalPaginas ?? 0;
            return ToDtTipado(paginado?.Grid);
        }

        // ObtenerTodosPaginado de 6 argumentos (búsqueda segura), con clave "coddespacho" y orden por "fecemis".
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Delegates to BusquedaSeguraApiClient.ObtenerPaginadaLegacy with the table name
            // "despacho". strsql and strsql2 are passed on unchanged, and that call sets
            // totalpaginas.
            return new BusquedaSeguraApiClient(null).ObtenerPaginadaLegacy("despacho", strsql, strsql2, "coddespacho", "fecemis", codempresa, paginasolicitada, registrospagina, out totalpaginas);
        }
        public void ObtenerPosicion(int coddespacho, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // Asks the service which page, and which row within that page, holds coddespacho for
            // the given page size. A null answer gives page 0 and row 0.
            var posicion = ServiceLocator.Despacho.ObtenerPosicionAsync(coddespacho, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = posicion?.Pagina ?? 0;
            fila = posicion?.Fila ?? 0;
        }

        public bool ExisteReg(int coddespacho, int codempresa)
        {
            return ServiceLocator.Despacho.ExisteRegAsync(coddespacho, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            // Blocking form of AgregarAsync. It waits for the request and rethrows its exception
            // without AggregateException wrapping.
            ServiceLocator.Despacho.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.Despacho.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        }

        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.Despacho.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        }

        public void Eliminar(int coddespacho, int codempresa)
        {
            ServiceLocator.Despacho.EliminarAsync(coddespacho, codempresa).GetAwaiter().GetResult();
        }

        public void AnularDespacho(int coddespacho, int codempresa)
        {
            ServiceLocator.Despacho.AnularDespachoAsync(coddespacho, codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteDespachoRelacionada(int codfactura, int codempresa)
        {
            return ServiceLocator.Despacho.ExisteDespachoRelacionadaAsync(codfactura, codempresa).GetAwaiter().GetResult();
        }

        public DespachoAtomicoResultDto AgregarDespachoAtomico(DespachoAtomicoInputDto input)
        {
            return ServiceLocator.Despacho.AgregarDespachoAtomica(input).GetAwaiter().GetResult();
        }

        // ============================================================
        // A partir de aquí: métodos PRIVADOS.
        // ============================================================

        private DespachoDto ToDto()
        {
            // Builds the payload field by field from the current properties; no value is defaulted
            // or validated here.
            return new DespachoDto
            {
                coddespacho = this.coddespacho,
                codcliente = this.codcliente,
                ruccliente = this.ruccliente,
                codvendedor = this.codvendedor,
                fecemis = this.fecemis,
                fecvenc = this.fecvenc,
                condpago = this.condpago,
                nrocontrol = this.nrocontrol,
                descripcion = this.descripcion,
                porcdescuento = this.porcdescuento,
                descuento = this.descuento,
                subtotal = this.subtotal,
                impuesto = this.impuesto,
                otro = this.otro,
                total = this.total,
                saldo = this.saldo,
                impuestostring = this.impuestostring,
                ordencompra = this.ordencompra,
                codempresa = this.codempresa,
                status = this.status,
                exento = this.exento,
                numeroplanillaexp = this.numeroplanillaexp
            };
        }

        // Conversión sin tipado: todas las columnas como object.
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var srcRow in dto.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < srcRow.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(srcRow[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // Tipado por primer valor no-null por columna.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            // Works in two passes because a column's type must be chosen before any row is added.
            // First every cell is unwrapped into object arrays, then each column's type is chosen
            // from its values, and finally the rows are copied in. A null src gives an empty
            // table.
            var dt = new DataTable();
            if (src == null) return dt;
            int cols = src.Columnas.Count;
            var unwrapped = new System.Collections.Generic.List<object[]>();
            foreach (var srcRow in src.Filas)
            {
                var arr = new object[cols];
                // Short source rows leave trailing null slots, and cells beyond the column count
                // are ignored.
                for (int i = 0; i < cols && i < srcRow.Count; i++)
                    arr[i] = Unwrap(srcRow[i]);
                unwrapped.Add(arr);
            }
            for (int i = 0; i < cols; i++)
            {
                // A column is typed string when its first non-null value is a string, or when
                // every value is null. Any other first value, such as a long, double, bool or
                // DateTime, makes it object. For example, the values null, 7L, "x" give object
                // because 7L comes first, while null, "x", 7L give string.
                bool seen = false;
                bool isString = false;
                foreach (var row in unwrapped)
                {
                    if (row[i] == null) continue;
                    seen = true;
                    if (row[i] is string) isString = true;
                    break;
                }
                dt.Columns.AddDedup(src.Columnas[i], (isString || !seen) ? typeof(string) : typeof(object));
            }
            foreach (var row in unwrapped)
            {
                var newRow = dt.NewRow();
                for (int i = 0; i < cols; i++)
                    newRow[i] = row[i] ?? (object)DBNull.Value;
                dt.Rows.Add(newRow);
            }
            // AcceptChanges leaves the rows Unchanged, so the table does not report them as new.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Unlike the Unwrap in DescuadrePorAsiento, null and JSON null come back as null here,
            // and the caller turns them into DBNull. ToDtTipado relies on this to find the first
            // non-null value of a column.
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        {
                            var s = je.GetString();
                            // A string that TryGetDateTime accepts as an ISO 8601 date becomes a
                            // DateTime, so a column of such values is typed object in ToDtTipado.
                            // Any other string, such as "ABC", stays a string.
                            if (je.TryGetDateTime(out var d)) return d;
                            return s;
                        }
                    case System.Text.Json.JsonValueKind.Number:
                        // For example, 3 yields 3L and 3.75 yields 3.75 as a double. Objects and
                        // arrays fall to the default case and are kept as raw JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var dbl)) return dbl;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
