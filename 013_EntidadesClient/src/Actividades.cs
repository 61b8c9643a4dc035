using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Clase <see cref="Actividades"/>: todas las operaciones se delegan a
    /// ServiceLocator.Actividades y los resultados tabulares se devuelven como DataTable.
    ///
    /// Métodos públicos:
    /// - <see cref="ObtenerTodos"/>: devuelve todas las actividades de una empresa
    /// - <see cref="ObtenerTodosporUsuario"/>: filtra por rango de fechas + usuario + tipodoc
    /// - <see cref="ObtenerXdoc"/>: actividades de un documento específico
    /// - <see cref="Agregar"/>: registra la actividad
    /// - <see cref="AgregarProcedure"/>: registra la actividad con valor auxiliar
    /// </summary>
    public class Actividades
    {
        /// <summary>Carga todas las actividades de una empresa.</summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var t = await ServiceLocator.Actividades.ObtenerTodos(codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        /// <summary>Filtra actividades por rango de fechas, usuario y tipo de documento.</summary>
        public async Task<DataTable> ObtenerTodosporUsuarioAsync(DateTime fechaini, DateTime fechafin, string codusuario, string tipodoc, int codempresa)
        {
            var input = new ActividadesObtenerPorUsuarioInputDto
            {
                fechaini = fechaini, fechafin = fechafin,
                codusuario = codusuario ?? "", tipodoc = tipodoc ?? "",
                codempresa = codempresa,
            };
            var t = await ServiceLocator.Actividades.ObtenerTodosporUsuario(input).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        /// <summary>Devuelve las actividades de un documento específico.</summary>
        public async Task<DataTable> ObtenerXdocAsync(int numero, string tipodoc, int codempresa)
        {
            var t = await ServiceLocator.Actividades.ObtenerXdoc(numero, tipodoc ?? "", codempresa).ConfigureAwait(false);
            return TablaToDtTipado(t);
        }

        /// <summary>
        /// Agrega la actividad actual de forma asíncrona.
        /// </summary>
        public async Task AgregarLegacyAsync()
        {
            await ServiceLocator.Actividades.Agregar(new ActividadesAgregarInputDto
            {
                codempresa = codempresa, usuario = usuario ?? "", tipodoc = tipodoc ?? "",
                numero = numero, total = total, accion = accion ?? "", detalles = detalles ?? "", pc = pc ?? "",
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Agrega la actividad actual con valor auxiliar.
        /// </summary>
        public async Task AgregarProcedureAsync(double aux)
        {
            await ServiceLocator.Actividades.AgregarProcedure(new ActividadesAgregarProcedureInputDto
            {
                codempresa = codempresa, usuario = usuario ?? "", tipodoc = tipodoc ?? "",
                numero = numero, total = total, accion = accion ?? "", detalles = detalles ?? "", pc = pc ?? "",
                aux = aux,
            }).ConfigureAwait(false);
        }

        private async Task InitializeFromApiAsync(string tipodoc, int numero, string usuario, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(tipodoc) || codempresa <= 0) return;
            var d = await ServiceLocator.Actividades.Top1(tipodoc ?? "", numero, usuario ?? "", codempresa).ConfigureAwait(false);
            if (d != null && d.Top1Found) CopyFrom(d);
            else ResetToDefaults();
        }

        public static async Task<Actividades> CreateAsync(string tipodoc, int numero, string usuario, int codempresa)
        {
            var instance = new Actividades();
            await instance.InitializeFromApiAsync(tipodoc, numero, usuario, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codempresa { get; set; }
        public string usuario { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public int numero { get; set; }
        public double total { get; set; }
        public string accion { get; set; } = "";
        public string detalles { get; set; } = "";
        public DateTime fechainc { get; set; }
        public string pc { get; set; } = "";

        public Actividades()
        {
        }

        /// <summary>
        /// Carga la última actividad (<c>top 1</c>) que coincide con tipodoc/numero/usuario/codempresa.
        /// La sobrecarga sincrónica bloquea con <c>GetAwaiter().GetResult()</c>; preferir
        /// <see cref="CreateAsync(string,int,string,int)"/> cuando el caller permite await.
        /// </summary>
        public Actividades(string tipodoc, int numero, string usuario, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(tipodoc) || codempresa <= 0) return;
            var d = ServiceLocator.Actividades.Top1(tipodoc ?? "", numero, usuario ?? "", codempresa).GetAwaiter().GetResult();
            if (d != null && d.Top1Found)
            {
                CopyFrom(d);
                return;
            }
            ResetToDefaults();
        }

        private void CopyFrom(ActividadesDto d)
        {
            codempresa = d.codempresa;
            usuario = d.usuario ?? "";
            tipodoc = d.tipodoc ?? "";
            numero = d.numero;
            total = d.total;
            accion = d.accion ?? "";
            detalles = d.detalles ?? "";
            fechainc = d.fechainc;
            pc = d.pc ?? "";
        }

        private void ResetToDefaults()
        {
            codempresa = 0;
            usuario = "";
            tipodoc = "";
            numero = 0;
            total = 0;
            accion = "";
            detalles = "";
            fechainc = Convert.ToDateTime("01/01/1901");
            pc = "";
        }

        /// <summary>
        /// Carga todas las actividades de una empresa.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            var t = ServiceLocator.Actividades.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        /// <summary>
        /// Filtra actividades por rango de fechas, usuario y tipo de documento.
        /// </summary>
        public DataTable ObtenerTodosporUsuario(DateTime fechaini, DateTime fechafin, string codusuario, string tipodoc, int codempresa)
        {
            var input = new ActividadesObtenerPorUsuarioInputDto
            {
                fechaini = fechaini,
                fechafin = fechafin,
                codusuario = codusuario ?? "",
                tipodoc = tipodoc ?? "",
                codempresa = codempresa,
            };
            var t = ServiceLocator.Actividades.ObtenerTodosporUsuario(input).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        /// <summary>
        /// Devuelve las actividades de un documento específico (numero + tipodoc).
        /// </summary>
        public DataTable ObtenerXdoc(int numero, string tipodoc, int codempresa)
        {
            var t = ServiceLocator.Actividades.ObtenerXdoc(numero, tipodoc ?? "", codempresa).GetAwaiter().GetResult();
            return TablaToDtTipado(t);
        }

        public void Agregar()
        {
            ServiceLocator.Actividades.Agregar(new ActividadesAgregarInputDto
            {
                codempresa = codempresa,
                usuario = usuario ?? "",
                tipodoc = tipodoc ?? "",
                numero = numero,
                total = total,
                accion = accion ?? "",
                detalles = detalles ?? "",
                pc = pc ?? "",
            }).GetAwaiter().GetResult();
        }

        /// <summary>Versión async de <see cref="Agregar"/>.</summary>
        public System.Threading.Tasks.Task AgregarAsync()
        {
            return ServiceLocator.Actividades.Agregar(new ActividadesAgregarInputDto
            {
                codempresa = codempresa,
                usuario = usuario ?? "",
                tipodoc = tipodoc ?? "",
                numero = numero,
                total = total,
                accion = accion ?? "",
                detalles = detalles ?? "",
                pc = pc ?? "",
            });
        }

        public void AgregarProcedure(double aux)
        {
            ServiceLocator.Actividades.AgregarProcedure(new ActividadesAgregarProcedureInputDto
            {
                codempresa = codempresa,
                usuario = usuario ?? "",
                tipodoc = tipodoc ?? "",
                numero = numero,
                total = total,
                accion = accion ?? "",
                detalles = detalles ?? "",
                pc = pc ?? "",
                aux = aux,
            }).GetAwaiter().GetResult();
        }

        // =========================================================
        //  AgregarConTransaccion: alias legacy de Agregar.
        // =========================================================
        public void AgregarConTransaccion()
        {
            Agregar();
        }

        // =========================================================
        //  Helpers privados
        // =========================================================

        private static DataTable TablaToDt(ActividadesTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Sin AcceptChanges las filas quedan como Added y los callers que miran
            // DataRowState.Unchanged no las ven. Tabla recien materializada: estado base.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Variante de <see cref="TablaToDt"/> que elige el DataType de cada columna
        /// según el primer valor non-null en filas: <c>string</c> si ese valor es string
        /// o si todas las filas son null; en otro caso <c>object</c>.
        /// </summary>
        private static DataTable TablaToDtTipado(ActividadesTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            int n = t.Columnas.Count;
            var filas = new System.Collections.Generic.List<object[]>();
            foreach (var fila in t.Filas)
            {
                var arr = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++) arr[i] = Unwrap(fila[i]);
                filas.Add(arr);
            }
            // Tipado por columna: busca primer non-null. Default string si todas son null.
            for (int i = 0; i < n; i++)
            {
                bool encontrado = false;
                bool esString = false;
                foreach (var arr in filas)
                {
                    if (arr[i] != null && !(arr[i] is DBNull))
                    {
                        encontrado = true;
                        esString = arr[i] is string;
                        break;
                    }
                }
                Type colType = (esString || !encontrado) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(t.Columnas[i], colType);
            }
            foreach (var arr in filas)
            {
                var row = dt.NewRow();
                for (int i = 0; i < n; i++)
                    row[i] = arr[i] ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            // Tabla recien materializada en cliente: el estado base es "Unchanged",
            // no Added. Sin este AcceptChanges, callers que iteran el DataTable con
            // `if (dr.RowState == DataRowState.Unchanged)` no encuentran filas.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Convierte un JsonElement (que JSON serializa los valores de las filas) al
        /// .NET type apropiado: null, bool, DateTime o string, long o double; el resto
        /// como texto JSON crudo.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return null;
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.String:
                        if (je.TryGetDateTime(out DateTime fecha)) return fecha;
                        return je.GetString();
                    case JsonValueKind.Number:
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
