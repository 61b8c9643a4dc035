using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>Lo que un cliente envía y cómo lee lo que le responden, con un servidor en memoria.</summary>
    [Collection("erp")]
    public class PeticionesTests
    {
        // Guarda el cuerpo de la petición y responde el estado y el cuerpo dados.
        private sealed class Servidor : HttpMessageHandler
        {
            private readonly HttpStatusCode estado;
            private readonly string cuerpo;
            public string Recibido;

            public Servidor(HttpStatusCode estado, string cuerpo)
            {
                this.estado = estado;
                this.cuerpo = cuerpo;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage peticion, CancellationToken cancelacion)
            {
                Recibido = peticion.Content == null ? null : await peticion.Content.ReadAsStringAsync();
                return new HttpResponseMessage(estado) { Content = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(cuerpo)), RequestMessage = peticion };
            }
        }

        private static HttpClient Cliente(Servidor servidor) => new HttpClient(servidor) { BaseAddress = new Uri("http://127.0.0.1:5080/") };

        // Las fechas de una consulta escritas como las escribe el usuario (día/mes/año en es-EC) van con su día y su mes.
        [Fact]
        public void Consulta_de_facturas_con_fechas_dia_mes_anio()
        {
            var servidor = new Servidor(HttpStatusCode.OK, "{\"Columnas\":[],\"Filas\":[]}");
            var cultura = CultureInfo.CurrentCulture;
            ServiceLocator.Consultas = new ConsultasApiClient(Cliente(servidor));
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("es-EC");
                new Consultas().ObtenerTodosConsultaFact(null, "C001", "05/03/2024", "12/03/2024", Sesion.Empresa);
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
                ServiceLocator.Consultas = null;
            }
            var enviado = JsonSerializer.Deserialize<ConsultasFactInputDto>(servidor.Recibido);
            Assert.Equal((new DateTime(2024, 3, 5), new DateTime(2024, 3, 12)), (enviado.fecemis, enviado.fecven));
        }

        // Una prevalidación que el servidor rechaza sin cuerpo devuelve el error con el estado HTTP.
        [Fact]
        public async Task Prevalidaciones_de_nota_de_credito_rechazadas_sin_cuerpo()
        {
            var api = new DevolucionFacturaApiClient(Cliente(new Servidor(HttpStatusCode.Unauthorized, "")));
            var distribucion = await api.PrevalidarDistribucionNotaCreditoAsync(new NotaCreditoDistribucionPreflightDto { codempresa = Sesion.Empresa, coddevolucionfactura = 1 });
            var anulacion = await api.PrevalidarAnulacionNotaCreditoAsync(new NotaCreditoAnulacionPreflightDto { codempresa = Sesion.Empresa, coddevolucionfactura = 1 });
            Assert.False(distribucion.Success);
            Assert.StartsWith("HTTP 401", distribucion.Error);
            Assert.False(anulacion.Success);
            Assert.StartsWith("HTTP 401", anulacion.Error);
        }
    }
}
