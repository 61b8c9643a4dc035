/*
 * Client-side entity for one line of an employee reimbursement: its values live in private backing
 * fields exposed through same-named properties and are sent to ServiceLocator.Reembolso. Agregar
 * sends an insert DTO without registro and stores the registro the service returns, so a later
 * Modificar on the same object sends an update DTO carrying that key. Reads return a DataTable
 * rebuilt from a GalvefenTablaDto of column names and rows, with each cell converted out of JSON
 * by GalvefenUnwrap. Every operation has both an awaitable form and a blocking one.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleReembolsoEmpleado
    {
        /// <summary>
        /// String fields start as null and are sent as ""; panulado is exposed through anulado but
        /// is not copied into either DTO.
        /// </summary>
        private int pcodreembolso;
        private int pregistro;
        private string pcodcuentaingresoegreso;
        private string pdescripcion;
        private string pdocumento;
        private string purlComprobante;
        private decimal pmonto;
        private int pcodempresa;
        private int panulado;

        /// <summary>
        /// The insert DTO leaves out registro; the service's returned value becomes the line's
        /// registro.
        /// </summary>
        public async Task<int> AgregarAsync()
        {
            int reg = await ServiceLocator.Reembolso.DetalleAgregar(new DetalleReembolsoInsertDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                codcuentaingresoegreso = pcodcuentaingresoegreso ?? "",
                descripcion = pdescripcion ?? "",
                documento = pdocumento ?? "",
                urlComprobante = purlComprobante ?? "",
                monto = pmonto
            }).ConfigureAwait(false);
            // Keeps the new key in the object so a Modificar afterwards targets this line instead
            // of sending registro 0.
            pregistro = reg;
            return reg;
        }

        /// <summary>
        /// Sends every field except anulado, with pregistro naming the line to change.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Reembolso.DetalleModificar(new DetalleReembolsoUpdateDto
            {
                codreembolso = pcodreembolso,
                registro = pregistro,
                codempresa = pcodempresa,
                codcuentaingresoegreso = pcodcuentaingresoegreso ?? "",
                descripcion = pdescripcion ?? "",
                documento = pdocumento ?? "",
                urlComprobante = purlComprobante ?? "",
                monto = pmonto
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes the key as arguments and ignores the object's fields.
        /// </summary>
        public async Task EliminarAsync(int codreembolso, int registro, int codempresa)
            => await ServiceLocator.Reembolso.DetalleEliminar(codreembolso, registro, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerPorReembolsoAsync(int codreembolso, int codempresa)
            => GalvefenToDt(await ServiceLocator.Reembolso.ObtenerDetalle(codreembolso, codempresa).ConfigureAwait(false));

        public int codreembolso { get => pcodreembolso; set => pcodreembolso = value; }
        public int registro { get => pregistro; set => pregistro = value; }
        public string codcuentaingresoegreso { get => pcodcuentaingresoegreso; set => pcodcuentaingresoegreso = value; }
        public string descripcion { get => pdescripcion; set => pdescripcion = value; }
        public string documento { get => pdocumento; set => pdocumento = value; }
        public string urlComprobante { get => purlComprobante; set => purlComprobante = value; }
        public decimal monto { get => pmonto; set => pmonto = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public int anulado { get => panulado; set => panulado = value; }

        /// <summary>
        /// Leaves the string fields null and the numbers at 0 until properties are set.
        /// </summary>
        public DetalleReembolsoEmpleado() { }

        /// <summary>
        /// Blocking twin of AgregarAsync, with the same DTO and the same update of pregistro.
        /// </summary>
        public int Agregar()
        {
            int reg = ServiceLocator.Reembolso.DetalleAgregar(new DetalleReembolsoInsertDto
            {
                codreembolso = pcodreembolso,
                codempresa = pcodempresa,
                codcuentaingresoegreso = pcodcuentaingresoegreso ?? "",
                descripcion = pdescripcion ?? "",
                documento = pdocumento ?? "",
                urlComprobante = purlComprobante ?? "",
                monto = pmonto
            }).GetAwaiter().GetResult();
            pregistro = reg;
            return reg;
        }

        /// <summary>
        /// Blocking twin of ModificarAsync with the same DTO.
        /// </summary>
        public void Modificar() => ServiceLocator.Reembolso.DetalleModificar(new DetalleReembolsoUpdateDto
        {
            codreembolso = pcodreembolso,
            registro = pregistro,
            codempresa = pcodempresa,
            codcuentaingresoegreso = pcodcuentaingresoegreso ?? "",
            descripcion = pdescripcion ?? "",
            documento = pdocumento ?? "",
            urlComprobante = purlComprobante ?? "",
            monto = pmonto
        }).GetAwaiter().GetResult();

        public void Eliminar(int codreembolso, int registro, int codempresa)
            => ServiceLocator.Reembolso.DetalleEliminar(codreembolso, registro, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerPorReembolso(int codreembolso, int codempresa)
            => GalvefenToDt(ServiceLocator.Reembolso.ObtenerDetalle(codreembolso, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// A null table gives an empty DataTable with no columns. Every column is typed object,
        /// because a cell's type is only known after unwrapping. Rows are filled by position: with
        /// 3 columns, a row of 2 values leaves its third slot null, which Rows.Add stores as the
        /// column default DBNull, and a row of 4 values drops the fourth.
        /// </summary>
        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var objs = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    objs[i] = GalvefenUnwrap(fila[i]);
                dt.Rows.Add(objs);
            }
            // Rows are marked Unchanged before the table is returned.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells deserialized as object arrive as JsonElement; this maps them to CLR values, and
        /// both a plain null and JSON null become DBNull.Value.
        /// </summary>
        private static object GalvefenUnwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // Integers that fit in a long come back as long and anything else as double:
                    // 42 gives 42L, 12.5 gives 12.5, and 1e30 gives a double.
                    case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                    // A string that TryGetDateTime accepts becomes a DateTime; any other string
                    // stays a string.
                    case JsonValueKind.String: return e.TryGetDateTime(out var d) ? (object)d : (e.GetString() ?? "");
                    // Arrays and objects are returned as their raw JSON text.
                    default: return e.GetRawText() ?? "";
                }
            }
            // Values that are not JsonElement pass through unchanged.
            return v;
        }
    }
}
