/*
 * Performs a password-grant login against the /Token path of the given HttpClient and keeps the
 * returned access token for later requests. LoginAsync posts the form fields, reads the JSON into
 * RespuestaLogin and stores its AccessToken; callers then use GetAccessToken or TieneTokenValido.
 */
using AplicacionContable.Exportacion.Modelos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace AplicacionContable.Exportacion.Servicios
{
    public class AutenticacionLogin
    {
        private readonly HttpClient _httpClient;
        private readonly string parteLink = "/Token";
        private string _token = string.Empty;     // ← valor por defecto no nulo

        public AutenticacionLogin(HttpClient httpClient)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        // Devuelve el token (vacío si no hay token válido)
        public string GetAccessToken() => _token;

        // Comprueba si hay un token usable
        public bool TieneTokenValido => !string.IsNullOrEmpty(_token);

        public async Task<bool> LoginAsync(string userName, string password)
        {
            var content = new FormUrlEncodedContent(new[]
            {
            new KeyValuePair<string, string>("username", userName),
            new KeyValuePair<string, string>("password", password),
            new KeyValuePair<string, string>("grant_type", "password")
        });

            // The relative path is resolved against the client's BaseAddress; a non-success status
            // returns false and leaves any earlier token untouched.
            var response = await _httpClient.PostAsync(parteLink, content);
            if (!response.IsSuccessStatusCode)
                return false;

            var responseString = await response.Content.ReadAsStringAsync();
            var loginResponse = JsonConvert.DeserializeObject<RespuestaLogin>(responseString);

            // Si viene null, usa string.Empty (no deja null)
            _token = loginResponse?.AccessToken ?? string.Empty;

            // True only when a non-empty token was stored.
            return !string.IsNullOrEmpty(_token);
        }
    }
}
