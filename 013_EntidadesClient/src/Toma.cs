using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Compatibilidad mínima para UI sobre el servicio de tomas.
    /// </summary>
    public class Toma
    {
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Toma.CantRegAsync(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.Toma.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegAsync(int codtoma, int codempresa)
        {
            return await ServiceLocator.Toma.ExisteRegAsync(codtoma, codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa)
        {
            return await ServiceLocator.Toma.ExisteRegAjusteAsync(codajuste, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.Toma.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Toma.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.Toma.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codtoma, int codempresa)
        {
            await ServiceLocator.Toma.EliminarAsync(codtoma, codempresa).ConfigureAwait(false);
        }

        public int codtoma { get; set; }
        public DateTime fecemis { get; set; }
        public string? descripcion { get; set; }
        public int codempresa { get; set; }
        public string? codtiopoajusteentrada { get; set; }
        public string? codtiopoajustesalida { get; set; }
        public int codajuste { get; set; }

        /// <summary>
        /// Constructor sin inicialización desde el servidor (la inicializa quien llame a <see cref="CreateAsync"/>),
        /// o directamente la <see cref="Toma"/> vacía.
        /// </summary>
        public Toma()
        {
            fecemis = new DateTime(1901, 1, 1);
            descripcion = "";
            codtiopoajusteentrada = "";
            codtiopoajustesalida = "";
        }

        /// <summary>
        /// Crea e inicializa una instancia leyendo desde la API (reemplazo del constructor legacy por clave).
        /// </summary>
        public static async Task<Toma> CreateAsync(int codtoma, int codempresa)
        {
            var instance = new Toma();
            await instance.InitializeFromApiAsync(codtoma, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync(int codtoma, int codempresa)
        {
            TomaDto? d = await ServiceLocator.Toma.Top1Async(codtoma, codempresa).ConfigureAwait(false);
            if (d != null) Copy(d);
        }

        /// <summary>
        /// Constructor sincrónico: llama a la API con el hilo bloqueado.
        /// </summary>
        public Toma(int codtoma, int codempresa) : this()
        {
            TomaDto? d = ServiceLocator.Toma.Top1Async(codtoma, codempresa).GetAwaiter().GetResult();
            if (d != null) Copy(d);
        }

        private void Copy(TomaDto d)
        {
            codtoma = d.codtoma;
            fecemis = d.fecemis;
            descripcion = d.descripcion;
            codempresa = d.codempresa;
            codtiopoajusteentrada = d.codtipoajusteentrada;
            codtiopoajustesalida = d.codtipoajustesalida;
            codajuste = d.codajuste;
        }

        // --- API síncrona (wrapper) — preferir versiones async en nuevos códigos.
        public int CantReg(int codempresa) => ServiceLocator.Toma.CantRegAsync(codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodos(int codempresa) => ToDtTipado(ServiceLocator.Toma.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var dt = ToDtTipado(ServiceLocator.Toma.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult());
            int total = ServiceLocator.Toma.CantRegAsync(codempresa).GetAwaiter().GetResult();
            totalpaginas = registrospagina > 0 ? (total - 1) / registrospagina + 1 : 0;
            return dt;
        }
        /// <summary>
        /// Lista paginada con el patrón <c>strsql</c> del cliente clásico.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            return new BusquedaSeguraApiClient().ObtenerPaginadaLegacy(
                "toma", strsql, strsql2, "codtoma", "fecemis", codempresa, paginasolicitada, registrospagina, out totalpaginas);
        }
        public void ObtenerPosicion(int codtoma, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var posicion = ServiceLocator.Toma.ObtenerPosicionAsync(codtoma, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = posicion?.Pagina ?? 0;
            fila = posicion?.Fila ?? 0;
        }
        public bool ExisteReg(int codtoma, int codempresa) => ServiceLocator.Toma.ExisteRegAsync(codtoma, codempresa).GetAwaiter().GetResult();
        public bool ExisteRegAjuste(int codajuste, int codempresa) => ServiceLocator.Toma.ExisteRegAjusteAsync(codajuste, codempresa).GetAwaiter().GetResult();
        public void Agregar() => ServiceLocator.Toma.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa) => ServiceLocator.Toma.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.Toma.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codtoma, int codempresa) => ServiceLocator.Toma.EliminarAsync(codtoma, codempresa).GetAwaiter().GetResult();
        public void CrearAjustePorToma(int codtoma, int codempresa, out int codajuste)
        {
            var r = ServiceLocator.Toma.CrearAjustePorTomaAsync(codtoma, codempresa).GetAwaiter().GetResult();
            codajuste = r?.codajuste ?? 0;
        }

        private TomaDto ToDto() => new TomaDto
        {
            codtoma = codtoma,
            fecemis = fecemis,
            descripcion = descripcion,
            codempresa = codempresa,
            codtipoajusteentrada = codtiopoajusteentrada,
            codtipoajustesalida = codtiopoajustesalida,
            codajuste = codajuste
        };

        private static DataTable ToDt(GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (string c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// Variante tipada: cada columna queda como <c>string</c> si su primer valor no nulo es texto
        /// (o si no tiene valores) y como <c>object</c> en los demás casos.
        /// Mantiene el <c>DataTable</c> como interfaz para evitar refactorizar todo el cliente a
        /// List&lt;Dto&gt;.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto? dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            int nCols = dto.Columnas.Count;

            // 1) Desempacar JsonElement a tipos CLR sueltos por todas las filas (sentinela null si va null).
            var materializadas = new List<object?[]>();
            foreach (var fila in dto.Filas)
            {
                var arr = new object?[nCols];
                for (int i = 0; i < nCols && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                materializadas.Add(arr);
            }

            // 2) Por cada columna, el tipo lo decide el primer valor no-null:
            //      - todas null              -> string (inocuo para UI)
            //      - primer valor string     -> string
            //      - resto (long/double/bool/DateTime) -> object
            for (int i = 0; i < nCols; i++)
            {
                bool tieneValores = false;  // alguno no es null
                bool tieneStr = false;
                foreach (var fila in materializadas)
                {
                    var v = fila[i];
                    if (v != null)
                    {
                        tieneValores = true;
                        tieneStr = v is string;
                        break;
                    }
                }
                Type tipo = (tieneStr || !tieneValores) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(dto.Columnas[i], tipo);
            }

            // 3) Rellenar filas usando los tipos recién creados.
            foreach (var fila in materializadas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < nCols; i++)
                    r[i] = fila[i] ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            // AcceptChanges deja todas las filas en estado Unchanged.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Desempaqueta JsonElement (desde System.Text.Json) al tipo CLR más cercano.
        /// String → DateTime si el texto es una fecha ISO 8601; long; double; bool; null para null.
        /// </summary>
        private static object? Unwrap(object? v)
        {
            if (v == null) return null;
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.String:
                        string? s = el.GetString();
                        if (el.TryGetDateTime(out DateTime dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        if (el.TryGetInt64(out long l)) return l;
                        if (el.TryGetDouble(out double d)) return d;
                        return el.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    default: return el.GetRawText();
                }
            }
            return v;
        }
    }
}
