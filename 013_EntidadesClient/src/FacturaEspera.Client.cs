/*
 * Holds one invoice header's fields on the client and passes each query or write to the service
 * reached through ServiceLocator.FacturaEspera. Each operation comes as an awaitable method and as
 * a blocking twin that waits with GetAwaiter().GetResult(), and both twins call the same service
 * method. Loading copies the DTO from Top1Async into the properties field by field, and writing
 * goes the other way through BuildDto. Table results arrive as a column list plus rows of loosely
 * typed values. ToDtTipado unwraps them with Unwrap and builds a DataTable whose column types are
 * chosen from the data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class FacturaEspera
    {
        // Constructor vacío
        public FacturaEspera()
        {
            // All string fields start as "" and both dates start as 1 Jan 1901. An instance whose
            // lookup returns nothing therefore carries these values instead of null strings and
            // DateTime.MinValue, while the numeric fields keep their zero defaults.
            DateTime tem = new DateTime(1901, 01, 1);
            codcliente = "";
            nombre = "";
            codvendedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
            usuario = "";
            fecemis = tem;
            fecvenc = tem;
        }

        // Constructor con datos (síncrono via GetAwaiter)
        public FacturaEspera(int codfactura, int codempresa) : this()
        {
            // Chaining to the empty constructor first means that when the service returns null the
            // defaults stay in place. The blocking wait rethrows any service exception directly
            // from this constructor, unwrapped.
            var dto = ServiceLocator.FacturaEspera.Top1Async(codfactura, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                // Both keys are taken from the returned DTO, not from the arguments, so the
                // instance reflects what the service actually sent back.
                this.codfactura = dto.codfactura;
                codcliente = dto.codcliente;
                nombre = dto.nombre;
                codvendedor = dto.codvendedor;
                fecemis = dto.fecemis;
                fecvenc = dto.fecvenc;
                condpago = dto.condpago;
                nrocontrol = dto.nrocontrol;
                descripcion = dto.descripcion;
                porcdescuento = dto.porcdescuento;
                descuento = dto.descuento;
                subtotal = dto.subtotal;
                impuesto = dto.impuesto;
                otro = dto.otro;
                total = dto.total;
                saldo = dto.saldo;
                impuestostring = dto.impuestostring;
                ordencompra = dto.ordencompra;
                this.codempresa = dto.codempresa;
                status = dto.status;
                exento = dto.exento;
                tarifaiva = dto.tarifaiva;
                numeroplanillaexp = dto.numeroplanillaexp;
                usuario = dto.usuario;
            }
        }

        // Parámetros
        public int codfactura { get; set; }
        /// <summary>
        /// These properties mirror FacturaEsperaDto one to one. The constructor,
        /// InitializeFromApiAsync1 and BuildDto each copy exactly this set, so a new field must be
        /// added in all three places or it will be lost on load or on save.
        /// </summary>
        public string codcliente { get; set; }
        public string nombre { get; set; }
        public string codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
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
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string numeroplanillaexp { get; set; }
        public string usuario { get; set; }

        // =====================================================================
        //  Async (API-first).
        // =====================================================================

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.FacturaEspera.CantRegAsync(codempresa).ConfigureAwait(false);

        /// <summary>
        /// A null table DTO becomes an empty DataTable with no columns, not an exception, because
        /// ToDtTipado returns early on null.
        /// </summary>
        public async Task<DataTable> ObtenerTodos2Async(string usuario, int codempresa)
        {
            var dto = await ServiceLocator.FacturaEspera.ObtenerTodos2Async(usuario, codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }

        public async Task<bool> ExisteRegAsync(string usuario, int codempresa)
            => await ServiceLocator.FacturaEspera.ExisteRegAsync(usuario, codempresa).ConfigureAwait(false);

        /// <summary>
        /// BuildDto runs when the call is made, before the await. The service receives a snapshot
        /// of the fields at that moment, and later edits to the instance are not included.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.FacturaEspera.AgregarAsync(BuildDto()).ConfigureAwait(false);

        /// <summary>
        /// Sends the header and the detail lines in one request. A null header is replaced by a DTO
        /// with default values and a null list by an empty one, so the request always carries both
        /// parts.
        /// </summary>
        public static async Task GuardarEsperaAtomicoAsync(FacturaEspera cabecera, List<DetalleFacturaEsperaDto> detalles)
        {
            await ServiceLocator.FacturaEspera.GuardarEsperaAtomicoAsync(new FacturaEsperaGuardarAtomicoInputDto
            {
                cabecera = cabecera?.BuildDto() ?? new FacturaEsperaDto(),
                detalles = detalles ?? new List<DetalleFacturaEsperaDto>()
            }).ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.FacturaEspera.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Uses only its arguments, not this instance's codfactura or codempresa. It can therefore
        /// act on a record other than the one this instance loaded.
        /// </summary>
        public async Task EliminarAsync(int codfactura, int codempresa)
            => await ServiceLocator.FacturaEspera.EliminarAsync(codfactura, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Like EliminarAsync, it reads nothing from the instance: Estado, numero and codempresa go
        /// to the service exactly as passed.
        /// </summary>
        public async Task ActualizarEstadoAsync(string Estado, int numero, int codempresa)
            => await ServiceLocator.FacturaEspera.ActualizarEstadoAsync(Estado, numero, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Awaitable copy of the loading constructor's body. It is private, so the only way to use
        /// it is through CreateAsync.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codfactura, int codempresa)
        {
            var dto = await ServiceLocator.FacturaEspera.Top1Async(codfactura, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codfactura = dto.codfactura;
                codcliente = dto.codcliente;
                nombre = dto.nombre;
                codvendedor = dto.codvendedor;
                fecemis = dto.fecemis;
                fecvenc = dto.fecvenc;
                condpago = dto.condpago;
                nrocontrol = dto.nrocontrol;
                descripcion = dto.descripcion;
                porcdescuento = dto.porcdescuento;
                descuento = dto.descuento;
                subtotal = dto.subtotal;
                impuesto = dto.impuesto;
                otro = dto.otro;
                total = dto.total;
                saldo = dto.saldo;
                impuestostring = dto.impuestostring;
                ordencompra = dto.ordencompra;
                this.codempresa = dto.codempresa;
                status = dto.status;
                exento = dto.exento;
                tarifaiva = dto.tarifaiva;
                numeroplanillaexp = dto.numeroplanillaexp;
                usuario = dto.usuario;
            }
        }

        /// <summary>
        /// Gives the same result as the (int, int) constructor, but it awaits the lookup instead of
        /// blocking the calling thread on it.
        /// </summary>
        public static async Task<FacturaEspera> CreateAsync(int codfactura, int codempresa)
        {
            var instance = new FacturaEspera();
            await instance.InitializeFromApiAsync1(codfactura, codempresa).ConfigureAwait(false);
            return instance;
        }

        // =====================================================================
        //  Compatibilidad sync. Delegan en el cliente HTTP y mapean a
        //  DataTable/tipos .NET.
        // =====================================================================

        public int CantReg(int codempresa) => ServiceLocator.FacturaEspera.CantRegAsync(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Same conversion as ObtenerTodos2Async, so both forms return tables with identical column
        /// types.
        /// </summary>
        public DataTable ObtenerTodos2(string usuario, int codempresa)
            => ToDtTipado(ServiceLocator.FacturaEspera.ObtenerTodos2Async(usuario, codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(string usuario, int codempresa)
            => ServiceLocator.FacturaEspera.ExisteRegAsync(usuario, codempresa).GetAwaiter().GetResult();

        public void Agregar() => ServiceLocator.FacturaEspera.AgregarAsync(BuildDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Serves as the single source of the header DTO for Agregar, AgregarAsync and both
        /// atomic-save methods.
        /// </summary>
        public FacturaEsperaDto BuildDto()
        {
            return new FacturaEsperaDto
            {
                codfactura       = this.codfactura,
                codcliente       = this.codcliente,
                nombre           = this.nombre,
                codvendedor      = this.codvendedor,
                fecemis          = this.fecemis,
                fecvenc          = this.fecvenc,
                condpago         = this.condpago,
                nrocontrol       = this.nrocontrol,
                descripcion      = this.descripcion,
                porcdescuento    = this.porcdescuento,
                descuento        = this.descuento,
                subtotal         = this.subtotal,
                impuesto         = this.impuesto,
                otro             = this.otro,
                total            = this.total,
                saldo            = this.saldo,
                impuestostring   = this.impuestostring,
                ordencompra      = this.ordencompra,
                codempresa       = this.codempresa,
                status           = this.status,
                exento           = this.exento,
                tarifaiva        = this.tarifaiva,
                numeroplanillaexp= this.numeroplanillaexp,
                usuario          = this.usuario
            };
        }

        /// <summary>
        /// Blocking twin of GuardarEsperaAtomicoAsync, with the same null substitutions for header
        /// and details.
        /// </summary>
        public static void GuardarEsperaAtomico(FacturaEspera cabecera, List<DetalleFacturaEsperaDto> detalles)
        {
            ServiceLocator.FacturaEspera.GuardarEsperaAtomicoAsync(new FacturaEsperaGuardarAtomicoInputDto
            {
                cabecera = cabecera?.BuildDto() ?? new FacturaEsperaDto(),
                detalles = detalles ?? new List<DetalleFacturaEsperaDto>()
            }).GetAwaiter().GetResult();
        }

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.FacturaEspera.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();

        public void Eliminar(int codfactura, int codempresa)
            => ServiceLocator.FacturaEspera.EliminarAsync(codfactura, codempresa).GetAwaiter().GetResult();

        public void ActualizarEstado(string Estado, int numero, int codempresa)
            => ServiceLocator.FacturaEspera.ActualizarEstadoAsync(Estado, numero, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Every column is typed object here, unlike ToDtTipado, and each null value is written as
        /// DBNull.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // The loop stops at the shorter of the row length and the column count. Extra
                // values are dropped, and cells with no value keep the new row's DBNull default.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // Igual que ToDt pero con tipos de columna coherentes: la columna es string
        // si el primer valor no nulo es string o si la columna no tiene valores;
        // en otro caso queda como Object.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            // Every row is cut or padded to n values, so a short row leaves nulls in its trailing
            // slots.
            int n = src.Columnas.Count;
            var valores = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var arr = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                valores.Add(arr);
            }
            // Determina el tipo de cada columna según el primer valor no nulo.
            for (int i = 0; i < n; i++)
            {
                // Only the first non-null value of the column is checked. For example, a column
                // holding [null, 5L, "x"] meets 5L first and becomes object, [null, "a"] becomes
                // string, and [null, null] becomes string because tieneNoNull stays false.
                bool tieneNoNull = false, esString = false;
                foreach (var row in valores)
                {
                    if (row[i] == null) continue;
                    tieneNoNull = true;
                    esString = row[i] is string;
                    break;
                }
                var tipo = esString || !tieneNoNull ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[i], tipo);
            }
            foreach (var row in valores)
            {
                var dr = dt.NewRow();
                for (int i = 0; i < n; i++)
                    dr[i] = row[i] ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Limpia los flags de cambios de la carga inicial.
            dt.AcceptChanges();
            return dt;
        }

        // Convierte JsonElement (lo que materializa System.Text.Json en List<object>)
        // a tipos CLR: long/double/string/bool/DateTime/null.
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // Values that are not JsonElement, including values already converted, are returned
            // unchanged.
            if (!(v is JsonElement je)) return v;
            switch (je.ValueKind)
            {
                case JsonValueKind.Number:
                    // Whole numbers that fit in a long come back as long, so 12 gives 12L. A value
                    // like 12.5 fails TryGetInt64 and comes back as the double 12.5. A number
                    // neither call can represent is returned as its raw JSON text.
                    if (je.TryGetInt64(out var l)) return l;
                    if (je.TryGetDouble(out var d)) return d;
                    return je.GetRawText();
                case JsonValueKind.True:  return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null:  return null;
                case JsonValueKind.String:
                    var s = je.GetString();
                    // A string that TryGetDateTime accepts becomes a DateTime, not a string. A
                    // text column whose first non-null value looks like a date is therefore typed
                    // object by ToDtTipado.
                    if (je.TryGetDateTime(out var dt)) return dt;
                    return s;
                default:
                    // Objects, arrays and undefined values come back as their raw JSON text.
                    return je.GetRawText();
            }
        }
    }
}
