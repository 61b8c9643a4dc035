/*
 * GuiaHouseFact holds one house guide's billing figures and dates. It copies them into a
 * GuiaHouseFactDto and sends that through ServiceLocator.GuiaHouseFact, keeping the returned id in
 * Id. GuiaHouseFactApiClient is an IGuiaHouseFactService that posts such a DTO and reads back the
 * new id. GuiaHouseVinculoRechazadoException is the error GuiaHouseApiClient raises when the
 * server rejects a guia-house request with a client error.
 */
using System;
using System.Net.Http.Json;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class GuiaHouseFact
    {
        public int Id { get; set; }
        public int IdAgencia { get; set; }
        public int codempresa { get; set; }
        public string AgenciaOrigen { get; set; }
        public int Cartas { get; set; }
        public int Pqtes { get; set; }
        public int Houses { get; set; }
        public string Empty { get; set; }
        public double MinLbs { get; set; }
        public double PesoLbs { get; set; }
        public double PesoKgs { get; set; }
        public double CxLbs { get; set; }
        public double CxPesoSi { get; set; }
        public double IVA { get; set; }
        public double CxPesoCi { get; set; }
        public double CxHouses { get; set; }
        public double CxRetransportacion { get; set; }
        public double CxImpuestos { get; set; }
        public double CxSeguro { get; set; }
        public double CxDomicilio { get; set; }
        public double Total { get; set; }
        public string Factura { get; set; }
        public string Observaciones { get; set; }
        public string AWB { get; set; }
        public DateTime FechaHouse { get; set; }
        public DateTime FechaAWB { get; set; }
        public DateTime FechaCloseAWB { get; set; }
        public string AWBCountryDestiny { get; set; }
        public double InsuredValue { get; set; }
        public double ValorDeclarado { get; set; }
        public double PercentSecure { get; set; }
        public double CxVariosCed { get; set; }
        public double CxVariosTar { get; set; }
        public double CxOtros { get; set; }
        public int iddestino { get; set; }
        public DateTime FechaCreacion { get; set; }

        /// <summary>
        /// Strings start empty rather than null, and the three guide dates take a fixed early
        /// sentinel. FechaCreacion takes the local time at construction, and numeric properties
        /// keep their zero defaults.
        /// </summary>
        public GuiaHouseFact()
        {
            DateTime FechaNula = new DateTime(1901, 1, 1);
            AgenciaOrigen = "";
            Empty = "";
            Factura = "";
            Observaciones = "";
            AWB = "";
            AWBCountryDestiny = "";
            FechaHouse = FechaNula;
            FechaAWB = FechaNula;
            FechaCloseAWB = FechaNula;
            FechaCreacion = DateTime.Now;
        }

        /// <summary>
        /// Builds a fresh DTO from the current property values on each call, so changes made after
        /// one save are picked up by the next.
        /// </summary>
        private GuiaHouseFactDto CrearDto()
        {
            return new GuiaHouseFactDto
            {
                Id = Id,
                codempresa = codempresa,
                IdAgencia = IdAgencia,
                AgenciaOrigen = AgenciaOrigen,
                Cartas = Cartas,
                Pqtes = Pqtes,
                Houses = Houses,
                Empty = Empty,
                MinLbs = MinLbs,
                PesoLbs = PesoLbs,
                PesoKgs = PesoKgs,
                CxLbs = CxLbs,
                CxPesoSi = CxPesoSi,
                IVA = IVA,
                CxPesoCi = CxPesoCi,
                CxHouses = CxHouses,
                CxRetransportacion = CxRetransportacion,
                CxImpuestos = CxImpuestos,
                CxSeguro = CxSeguro,
                CxDomicilio = CxDomicilio,
                Total = Total,
                Factura = this.Factura,
                Observaciones = Observaciones,
                AWB = AWB,
                FechaHouse = FechaHouse,
                FechaAWB = FechaAWB,
                FechaCloseAWB = FechaCloseAWB,
                AWBCountryDestiny = AWBCountryDestiny,
                InsuredValue = InsuredValue,
                ValorDeclarado = ValorDeclarado,
                PercentSecure = PercentSecure,
                CxVariosCed = CxVariosCed,
                CxVariosTar = CxVariosTar,
                CxOtros = CxOtros,
                iddestino = iddestino
            };
        }

        public async System.Threading.Tasks.Task<int> AgregarAsync()
        {
            var input = CrearDto();
            // The id returned by the service overwrites Id once the await completes. If the call
            // throws, Id keeps its previous value.
            Id = await ServiceLocator.GuiaHouseFact.AgregarAsync(input).ConfigureAwait(false);
            return Id;
        }

        public int Agregar()
        {
            var input = CrearDto();
            // Blocking variant that waits on the same asynchronous call. GetAwaiter().GetResult()
            // rethrows the original exception rather than an AggregateException.
            Id = ServiceLocator.GuiaHouseFact.AgregarAsync(input).GetAwaiter().GetResult();
            return Id;
        }
    }

    public class GuiaHouseFactApiClient : IGuiaHouseFactService
    {
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// A null or omitted client falls back to HttpFactory.Instance, whereas
        /// GuiaHouseApiClient(HttpClient) rejects null.
        /// </summary>
        public GuiaHouseFactApiClient(System.Net.Http.HttpClient http = null)
        {
            _http = http ?? Entidades.Client.HttpFactory.Instance;
        }

        public async System.Threading.Tasks.Task<int> AgregarAsync(GuiaHouseFactDto input)
        {
            // PostAsJsonAsync serializes the DTO as JSON. A non-2xx reply throws
            // HttpRequestException, and a successful body must be a bare JSON integer holding the
            // new id.
            using var m = await _http
                .PostAsJsonAsync("api/guia-house-fact/agregar", input)
                .ConfigureAwait(false);
            m.EnsureSuccessStatusCode();
            return await m.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }

    public sealed class GuiaHouseVinculoRechazadoException : Exception
    {
        /// <summary>
        /// A blank or whitespace detalle falls back to a fixed generic message, and a null codigo
        /// becomes an empty string, so Codigo is never null.
        /// </summary>
        public GuiaHouseVinculoRechazadoException(int statusCode, string codigo, string detalle)
            : base(string.IsNullOrWhiteSpace(detalle) ? "La vinculacion de guias fue rechazada." : detalle)
        {
            StatusCode = statusCode;
            Codigo = codigo ?? "";
        }

        /// <summary>
        /// Whenever GuiaHouseApiClient raises this exception, the status is between 400 and 499.
        /// </summary>
        public int StatusCode { get; }
        public string Codigo { get; }
    }
}
