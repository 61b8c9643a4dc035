/*
 * Two types work together here. CalculoPromediodeVentas holds parameter values in public fields,
 * copies them into a CalculoPromediodeVentasAgregarDto and calls the service from ServiceLocator,
 * either awaited or blocking. CalculoPromediodeVentasApiClient implements that service interface
 * over HTTP: it posts the DTO as JSON for agregar and modificar and reads a JSON bool for existe.
 * Each HTTP call throws on a non-success status.
 */
using Entidades.Contracts;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CalculoPromediodeVentas
    {
        /// <summary>
        /// Each public field has an alias property without the p prefix that reads and writes the
        /// same storage, so setting codempresa or pcodempresa is equivalent.
        /// </summary>
        public int pcodempresa;
        public int pnmeses;
        public DateTime pfechain;
        public DateTime pfechafn;
        public int pactivo;
        public int pmesminimo;
        public int pmesmaximo;

        // ─────── API async ─────── //
        public async Task AgregarAsync() =>
            await ServiceLocator.CalculoPromediodeVentas.Agregar(BuildDto()).ConfigureAwait(false);

        /// <summary>
        /// BuildDto runs before the await, so field changes made after the call starts are not
        /// sent.
        /// </summary>
        public async Task ModificarAsync() =>
            await ServiceLocator.CalculoPromediodeVentas.Modificar(BuildDto()).ConfigureAwait(false);

        /// <summary>
        /// Sends the codempresa argument, not the pcodempresa field.
        /// </summary>
        public async Task<bool> ExisteRegAsync(int codempresa) =>
            await ServiceLocator.CalculoPromediodeVentas.ExisteReg(codempresa).ConfigureAwait(false);

        // Alias de los campos públicos.
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public int nmeses { get => pnmeses; set => pnmeses = value; }
        public DateTime fechain { get => pfechain; set => pfechain = value; }
        public DateTime fechafn { get => pfechafn; set => pfechafn = value; }
        public int activo { get => pactivo; set => pactivo = value; }
        public int mesminimo { get => pmesminimo; set => pmesminimo = value; }
        public int mesmaximo { get => pmesmaximo; set => pmesmaximo = value; }


        public CalculoPromediodeVentas()
        {
        }

        /// <summary>Wrapper síncrono.</summary>
        public void Agregar()
        {
            // Blocks the calling thread until the task finishes. GetResult rethrows the task's
            // exception directly rather than wrapped in AggregateException.
            ServiceLocator.CalculoPromediodeVentas.Agregar(BuildDto())
                .GetAwaiter().GetResult();
        }

        /// <summary>Wrapper síncrono.</summary>
        public void Modificar()
        {
            ServiceLocator.CalculoPromediodeVentas.Modificar(BuildDto())
                .GetAwaiter().GetResult();
        }

        /// <summary>Wrapper síncrono.</summary>
        public bool ExisteReg(int codempresa)
        {
            // Here the codempresa parameter hides the codempresa property, so the argument is what
            // gets sent.
            return ServiceLocator.CalculoPromediodeVentas.ExisteReg(codempresa)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies each of the seven fields one to one, with the values they hold at the moment of
        /// the call.
        /// </summary>
        private CalculoPromediodeVentasAgregarDto BuildDto() => new CalculoPromediodeVentasAgregarDto
        {
            nmeses = pnmeses,
            fechain = pfechain,
            fechafn = pfechafn,
            activo = pactivo,
            mesminimo = pmesminimo,
            mesmaximo = pmesmaximo,
            codempresa = pcodempresa
        };
    }

    public class CalculoPromediodeVentasApiClient : ICalculoPromediodeVentasService
    {
        private readonly HttpClient _http;

        public CalculoPromediodeVentasApiClient() : this(HttpFactory.Instance) { }

        public CalculoPromediodeVentasApiClient(HttpClient http)
        {
            // Unlike the parameterless constructor, this one rejects an explicit null client.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task Agregar(CalculoPromediodeVentasAgregarDto input)
        {
            var resp = await _http.PostAsJsonAsync(
                "api/calculo-promedio-de-ventas/agregar", input).ConfigureAwait(false);
            // The try/finally disposes the response whether or not EnsureSuccessStatusCode throws;
            // the body is never read.
            try
            {
                resp.EnsureSuccessStatusCode();
            }
            finally
            {
                resp.Dispose();
            }
        }

        public async Task Modificar(CalculoPromediodeVentasAgregarDto input)
        {
            var resp = await _http.PostAsJsonAsync(
                "api/calculo-promedio-de-ventas/modificar", input).ConfigureAwait(false);
            try
            {
                resp.EnsureSuccessStatusCode();
            }
            finally
            {
                resp.Dispose();
            }
        }

        public async Task<bool> ExisteReg(int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/calculo-promedio-de-ventas/existe?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A non-success status throws before the body is read; otherwise the JSON body is
                // read as a bool.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }
    }
}
