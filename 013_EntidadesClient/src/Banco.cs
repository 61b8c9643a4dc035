/*
 * Client-side bank entity that keeps a code, name and phone in memory and turns service results
 * into DataTable objects. Most reads and writes go through ServiceLocator.Banco, each in a
 * blocking form that waits with GetAwaiter().GetResult() and an awaitable form that uses
 * ConfigureAwait(false). The bank-account catalog methods skip the locator and call
 * HttpFactory.Instance directly under RutaCatalogo. Lookups fill an instance through CopyFrom, and
 * writes send its current properties through ToDto. Bank lists all become the same four-column
 * table through ToDataTable, while the combo list has its own two-column layout.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    using System.Collections.Generic;
    using System.Data;
    
    public class Banco
    {


        public Banco()
        {
        }
        /// <summary>
        /// The backing fields start as "", so an instance made with the parameterless constructor,
        /// or whose lookup found nothing, reports empty strings rather than null; the setters still
        /// accept null, which ToDto turns back into "".
        /// </summary>
        string _codbanco = "";
        string _nombre = "";
        string _tlf = "";
        public string codbanco { get => _codbanco; set => _codbanco = value; }
        public string nombre { get => _nombre; set => _nombre = value; }
        public string tlf { get => _tlf; set => _tlf = value; }

        public Banco(string codbanco)
        {
            // A null, empty or whitespace code returns before any service call and leaves all
            // three fields at "". A code the service does not find also leaves them empty, so
            // callers cannot tell "not found" from "not asked" except by checking codbanco.
            if (string.IsNullOrWhiteSpace(codbanco)) return;
            // Blocks the calling thread until the lookup finishes; any exception from the service
            // comes out of the constructor itself, unwrapped rather than as an AggregateException.
            BancoDto? dto = ServiceLocator.Banco.Top1(codbanco).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto);
        }

        public DataTable ObtenerTodos()
        {
            List<BancoDto> lista = ServiceLocator.Banco.ObtenerTodos().GetAwaiter().GetResult();
            return ToDataTable(lista);
        }



        public DataTable CboBanco()
        {
            // The column names "Banco" and "Nombre" differ from ToDataTable's lowercase names, so
            // code reading combo tables must use these names. A null list still yields an empty
            // table with both columns.
            List<BancoCboDto> lista = ServiceLocator.Banco.CboBanco().GetAwaiter().GetResult();
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("Banco", typeof(string));
            tabla.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (BancoCboDto row in lista)
                {
                    tabla.Rows.Add(row.Banco ?? "", row.Nombre ?? "");
                }
            }
            return tabla;
        }



        public DataTable ObtenerTodosDepCheq()
        {
            List<BancoDto> lista = ServiceLocator.Banco.ObtenerTodosDepCheq().GetAwaiter().GetResult();
            return ToDataTable(lista);
        }

        public bool ExisteReg(string codbanco)
        {
            return ServiceLocator.Banco.ExisteReg(codbanco).GetAwaiter().GetResult();
        }

        /// <summary>El argumento se ignora.</summary>
        public int ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.Banco.ObtenerUltnum().GetAwaiter().GetResult();
        }

        public int CantReg()
        {
            return ServiceLocator.Banco.CantReg().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends whatever the properties hold at call time, so set codbanco, nombre and tlf before
        /// calling; null values go out as "".
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Banco.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.Banco.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes by the argument, not by this instance's codbanco, so the object's own state is
        /// neither used nor changed.
        /// </summary>
        public void Eliminar(string codbanco)
        {
            ServiceLocator.Banco.Eliminar(codbanco).GetAwaiter().GetResult();
        }

        public async Task<DataTable> ObtenerTodosAsync()
        {
            // ConfigureAwait(false) lets ToDataTable run without returning to the caller's
            // synchronization context; a caller that awaits normally still resumes on its own
            // context.
            List<BancoDto> lista = await ServiceLocator.Banco.ObtenerTodos().ConfigureAwait(false);
            return ToDataTable(lista);
        }

        public async Task<DataTable> CboBancoAsync()
        {
            // Same two-column layout as CboBanco, so callers can switch between the blocking and
            // the awaitable form without changing column access.
            List<BancoCboDto> lista = await ServiceLocator.Banco.CboBanco().ConfigureAwait(false);
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("Banco", typeof(string));
            tabla.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
            {
                foreach (BancoCboDto row in lista)
                {
                    tabla.Rows.Add(row.Banco ?? "", row.Nombre ?? "");
                }
            }
            return tabla;
        }

        public async Task<DataTable> ObtenerTodosDepCheqAsync()
        {
            List<BancoDto> lista = await ServiceLocator.Banco.ObtenerTodosDepCheq().ConfigureAwait(false);
            return ToDataTable(lista);
        }

        public async Task<bool> ExisteRegAsync(string codbanco)
        {
            return await ServiceLocator.Banco.ExisteReg(codbanco).ConfigureAwait(false);
        }

        /// <summary>El argumento se ignora.</summary>
        public async Task<int> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.Banco.ObtenerUltnum().ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync()
        {
            return await ServiceLocator.Banco.CantReg().ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.Banco.Agregar(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.Banco.Modificar(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codbanco)
        {
            await ServiceLocator.Banco.Eliminar(codbanco).ConfigureAwait(false);
        }



        /// <summary>
        /// Relative path, so HttpFactory.Instance must resolve it against its base address; the
        /// top1 and existe queries below append to it.
        /// </summary>
        private const string RutaCatalogo = "api/banco/catalogo-cuenta-bancaria";

        /// <summary>Bancos del catálogo de cuentas bancarias.</summary>
        public DataTable ObtenerCatalogoCuentaBancaria() => ObtenerCatalogoCuentaBancariaAsync().GetAwaiter().GetResult();

        public async Task<DataTable> ObtenerCatalogoCuentaBancariaAsync()
        {
            using HttpResponseMessage resp = await HttpFactory.Instance.GetAsync(RutaCatalogo).ConfigureAwait(false);
            // A 404 or 400 gives an empty table that still has all four columns, so grids bound to
            // it keep their layout; any other non-success status throws HttpRequestException from
            // EnsureSuccessStatusCode.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return ToDataTable(new List<BancoDto>());
            resp.EnsureSuccessStatusCode();
            List<BancoDto>? lista = await resp.Content.ReadFromJsonAsync<List<BancoDto>>().ConfigureAwait(false);
            // A JSON body of null deserializes to null and is turned into an empty list here.
            return ToDataTable(lista ?? new List<BancoDto>());
        }


        /// <summary>
        /// Primer banco del catálogo de cuentas bancarias con el código indicado; null si la API responde 404 o 400.
        /// </summary>
        public Banco? Top1CatalogoCuentaBancaria(string codbanco) => Top1CatalogoCuentaBancariaAsync(codbanco).GetAwaiter().GetResult();

        public async Task<Banco?> Top1CatalogoCuentaBancariaAsync(string codbanco)
        {
            // Escaping keeps the code a single query value: "A&B" becomes "A%26B" instead of
            // splitting into a second parameter. A null code is sent as an empty value.
            string url = RutaCatalogo + "/top1?codbanco=" + Uri.EscapeDataString(codbanco ?? "");
            using HttpResponseMessage resp = await HttpFactory.Instance.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            BancoDto? dto = await resp.Content.ReadFromJsonAsync<BancoDto>().ConfigureAwait(false);
            if (dto == null) return null;
            // The match comes back as a new Banco; the instance this method is called on is left
            // unchanged.
            Banco b = new Banco();
            b.CopyFrom(dto);
            return b;
        }


        /// <summary>Comprueba si el código existe en el catálogo de cuentas bancarias.</summary>
        public bool ExisteCatalogoCuentaBancaria(string codbanco) => ExisteCatalogoCuentaBancariaAsync(codbanco).GetAwaiter().GetResult();

        public async Task<bool> ExisteCatalogoCuentaBancariaAsync(string codbanco)
        {
            string url = RutaCatalogo + "/existe?codbanco=" + Uri.EscapeDataString(codbanco ?? "");
            using HttpResponseMessage resp = await HttpFactory.Instance.GetAsync(url).ConfigureAwait(false);
            // A 404 or 400 is read as "does not exist" and returns false; other failures throw.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return false;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>Constructor asíncrono: no bloquea el hilo de interfaz.</summary>
        public static async Task<Banco> CreateAsync(string codbanco)
        {
            // Works like the string constructor, but the lookup is awaited instead of blocking, so
            // the returned instance is already filled once the task completes.
            Banco instance = new Banco();
            await instance.InitializeFromApiAsync1(codbanco).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(string codbanco)
        {
            if (string.IsNullOrWhiteSpace(codbanco)) return;
            BancoDto? dto = await ServiceLocator.Banco.Top1(codbanco).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }
        /// <summary>
        /// Null properties become "", so the service never receives null text fields.
        /// </summary>
        private BancoDto ToDto() => new BancoDto
        {
            codbanco = codbanco ?? "",
            nombre = nombre ?? "",
            tlf = tlf ?? ""
        };

        /// <summary>
        /// Overwrites all three fields; a null in the DTO becomes "".
        /// </summary>
        private void CopyFrom(BancoDto d)
        {
            codbanco = d.codbanco ?? "";
            nombre = d.nombre ?? "";
            tlf = d.tlf ?? "";
        }

        private static DataTable ToDataTable(List<BancoDto> lista)
        {
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbanco", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("descripcionbanco", typeof(string));
            tabla.Columns.AddDedup("tlf", typeof(string));
            if (lista != null)
            {
                foreach (BancoDto row in lista)
                {
                    // descripcionbanco is built as name, " - ", code: nombre "Norte" and codbanco
                    // "01" give "Norte - 01". A null name gives " - 01", because string
                    // concatenation treats null as empty.
                    tabla.Rows.Add(row.codbanco ?? "", row.nombre ?? "", row.nombre + " - " + row.codbanco, row.tlf ?? "");
                }
            }
            return tabla;
        }


    }
}
