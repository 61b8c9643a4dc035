/*
 * Asks the server, in one GET to api/factura/preparacion-guardado, for a preparation DTO covering
 * a company, month, customer, seller and optional invoice. CrearTablas then reshapes that DTO into
 * a DataSet whose tables are identified by position, not by name.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>Consulta única para abrir Facturación sin múltiples viajes.</summary>
    public sealed class FacturaPreparacionApiClient
    {
        private readonly HttpClient _http;

        public FacturaPreparacionApiClient() : this(HttpFactory.Instance) { }

        public FacturaPreparacionApiClient(HttpClient http)
        {
            // Unlike FacturaEsperaApiClient, a null client is rejected here instead of being
            // replaced by the default.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<FacturaPreparacionDto> PrepararAsync(int empresa, DateTime fecha, string cliente, string vendedor, int factura = 0)
        {
            // Only the month and year of fecha are sent. Null customer or seller codes become
            // empty values, and a negative invoice number is clamped, so -5 is sent as 0.
            var ruta = "api/factura/preparacion-guardado?codempresa=" + empresa +
                "&mes=" + fecha.Month + "&anio=" + fecha.Year +
                "&codcliente=" + Uri.EscapeDataString(cliente ?? "") +
                "&codvendedor=" + Uri.EscapeDataString(vendedor ?? "") +
                "&codfactura=" + Math.Max(0, factura);

            using (var respuesta = await _http.GetAsync(ruta).ConfigureAwait(false))
            {
                respuesta.EnsureSuccessStatusCode();
                // A success status with an empty or null JSON body is turned into an
                // InvalidOperationException instead of returning null.
                return await respuesta.Content.ReadFromJsonAsync<FacturaPreparacionDto>().ConfigureAwait(false)
                    ?? throw new InvalidOperationException("El servidor no devolvio la preparacion de factura.");
            }
        }

        /// <summary>
        /// Table order is fixed: 0 holds the period statuses, 1 the customer table, 2 the invoice
        /// table, and 3 to 5 one-row int tables for Devoluciones, VendedorExiste and ClienteExiste,
        /// each with a single column "c".
        /// </summary>
        public static DataSet CrearTablas(FacturaPreparacionDto preparacion)
        {
            var tablas = new DataSet();
            var periodo = new DataTable();
            periodo.Columns.Add("status", typeof(string));
            foreach (var p in preparacion.Periodos)
                periodo.Rows.Add(p.status);
            tablas.Tables.Add(periodo);
            tablas.Tables.Add(Cliente.TablaPreparacion(preparacion.Cliente));
            tablas.Tables.Add(Factura.TablaPreparacion(preparacion.FacturaTabla));
            foreach (var valor in new[] { preparacion.Devoluciones, preparacion.VendedorExiste, preparacion.ClienteExiste })
            {
                var t = new DataTable();
                t.Columns.Add("c", typeof(int));
                t.Rows.Add(valor);
                tablas.Tables.Add(t);
            }
            return tablas;
        }
    }
}
