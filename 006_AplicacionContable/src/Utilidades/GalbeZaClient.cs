/*
 * Gives callers one object for logging in and then fetching masters, houses, agencies, countries
 * and tables through ApiService. Both constructors build AutenticacionLogin over the same
 * HttpClient, and ApiService is later built over that client and that login object, so all three
 * share the client and the token state. Each fetch method checks TieneTokenValido first and throws
 * InvalidOperationException when it is false, so LoginAsync must succeed before any fetch. Dispose
 * releases the HttpClient only when this class created it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using AplicacionContable.Exportacion.Servicios;
using System.Threading.Tasks;
using AplicacionContable.Modelos;
using AplicacionContable.Exportacion.Modelos;
using AplicacionContable.Exportacion.modelos;
using AplicacionContable.Exportacion.Modelos.Body;
using System.Data;
using AplicacionContable.Exportacion.Servicios.contable;
using AplicacionContable.Exportacion;


namespace AplicacionContable.Utilidades
{
    class GalbeZaClient : IDisposable
    {
        /// <summary>
        /// Shared by the login helper and the API service; it is owned here only when
        /// _disposeHttpClient is true.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly AutenticacionLogin _autenticacionLogin;
        /// <summary>
        /// Not readonly because GetApiService creates it on first use rather than in the
        /// constructors.
        /// </summary>
        private ApiService _apiService;
        private readonly bool _disposeHttpClient;

        /// <summary>
        /// Creates and owns its own client with a 15-second timeout; baseUrl must be an absolute
        /// URI or the Uri constructor throws.
        /// </summary>
        public GalbeZaClient(string baseUrl = "https://api.courier.example")
        {
            _httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseUrl),
                Timeout = TimeSpan.FromSeconds(15)
            };

            _autenticacionLogin = new AutenticacionLogin(_httpClient);
            _disposeHttpClient = true;
        }

        /// <summary>
        /// The caller keeps ownership of the injected client, so Dispose leaves it open for further
        /// use.
        /// </summary>
        public GalbeZaClient(HttpClient client)
        {
            _httpClient = client ?? throw new ArgumentNullException(nameof(client));
            _autenticacionLogin = new AutenticacionLogin(_httpClient);
            _disposeHttpClient = false;
        }

        /// <summary>
        /// Returns the same instance on later calls, so every fetch goes through one service bound
        /// to the shared login object.
        /// </summary>
        private ApiService GetApiService()
        {
            if (_apiService == null)
            {
                _apiService = new ApiService(_httpClient, _autenticacionLogin);
            }
            return _apiService;
        }

        /// <summary>
        /// Forwards the login helper's state, which every fetch method reads before calling the
        /// service.
        /// </summary>
        public bool TieneTokenValido => _autenticacionLogin.TieneTokenValido;

        /// <summary>
        /// Returns the login helper's result unchanged; after a successful login, the fetch methods
        /// pass their token check.
        /// </summary>
        public async Task<bool> LoginAsync(string user, string pass)
        {
            return await _autenticacionLogin.LoginAsync(user, pass);
        }

        public async Task<GuiaMasterAwb> ObtenerMasterAsync(string idAwb)
        {
            // The token check runs before GetApiService, so without a valid token no service is
            // built and no request is made.
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerGuiaMasters(idAwb);
        }

        public async Task<MasterxAgente> ObtenerMasterxAgenciaAsync(string idAwb)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerMastersxAgencia(idAwb);
        }

        public async Task<AwbFullByAgent> ObtenerPesoxAgenciayAgenteAsync(string idMaster, string agencia)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerAwbPesoxGuiaMyAgente(idMaster, agencia);
        }


        public async Task<GuiaMasterHousesInfo> ObtenerMasterConHouseAsync(string idAwb)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerGuiaMasterConHouse(idAwb);
        }


        public async Task<List<Agencia>> ObtenerAgenciasAsync()
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerAgencias();
        }

        public async Task<Agencia> ObtenerAgenciaEspecificaAsync(string idAgencia)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerAgenciaEspecifica(idAgencia);
        }

        public async Task<Houses2> ObtenerGuiaHouseAsync(string idAgencia)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerGuiaHouse(idAgencia);
        }

        public async Task<Houses> ObtenerGuiaHouse1Async(string idAgencia)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerGuiaHouse1(idAgencia);
        }


        /// <summary>
        /// All six arguments go unchanged to ObtenerGuiaHouseFact, which decides how the date range
        /// and the two flags are used.
        /// </summary>
        public async Task<GuiaHouseDto> ObtenerObtenerGuiaHouse_FactAsync(string idAgency, DateTime starDate, DateTime endDate, string idCountryDestiny, bool byDateClose, bool report)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");

            return await GetApiService().ObtenerGuiaHouseFact(idAgency, starDate, endDate, idCountryDestiny, byDateClose, report);
        }



        /// <summary>
        /// soloActivos defaults to true and is forwarded exactly as given.
        /// </summary>
        public async Task<List<Pais>> ObtenerPaisesAsync(bool soloActivos = true)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");
            return await GetApiService().ObtenerPaises(soloActivos);
        }

        /// <summary>
        /// The url is forwarded as given to DescargarComoDataTable, which builds the returned
        /// DataTable.
        /// </summary>
        public async Task<DataTable> DescargarTablaAsync(string url)
        {
            if (!_autenticacionLogin.TieneTokenValido)
                throw new InvalidOperationException("No se pudo autenticar.");
            return await GetApiService().DescargarComoDataTable(url);
        }


        /// <summary>
        /// An injected client stays open here, and the login helper and ApiService are not disposed
        /// by this method.
        /// </summary>
        public void Dispose()
        {
            if (_disposeHttpClient)
            {
                _httpClient?.Dispose();
            }
        }
    }
}
