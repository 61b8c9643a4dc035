/*
 * Drives the chat, invoice and file-transfer hub clients against a running ERP and its notifier,
 * logging in the way the program does. The chat tests log two users of the same company into a
 * fresh room and wait on TaskCompletionSource objects fed by the clients' events. Sesion.Esperar
 * fails each wait after ten seconds. The invoice tests configure ServiceLocator and HttpFactory so
 * that saving a Factura goes to the ERP, then wait for the hub's notice. The file tests send a
 * temporary file and compare what the server saved with what was sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Xunit;

namespace SignalRBridge.Tests
{
    /// <summary>
    /// El chat y la transferencia de archivos por los clientes de SignalRBridge, como los crea el programa: la URL
    /// del hub sale del NotifierBaseUrl del login y el JWT del ERP es su token. Dos usuarios de la empresa 1.
    /// </summary>
    public class HubsTests
    {
        /// <summary>
        /// Eight hex digits from a new GUID give each test an empty room. The exact history and
        /// unread counts below depend on that.
        /// </summary>
        private static string SalaNueva() => "prueba-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public async Task MensajeDeSalaLlegaAlOtro_QuedaEnElHistorialYSuLecturaSeAvisa()
        {
            var admin = await Sesion.IniciarAsync("admin", "clave123");
            var contador = await Sesion.IniciarAsync("contador", "clave456");
            string sala = SalaNueva();
            using (var a = new ChatHubBridgeClient(admin.Hub("chat"), admin.Proveedor))
            using (var b = new ChatHubBridgeClient(contador.Hub("chat"), contador.Proveedor))
            {
                await a.StartAsync();
                await b.StartAsync();
                await a.JoinRoomAsync(sala);
                await b.JoinRoomAsync(sala);
                var recibido = new TaskCompletionSource<ChatMessagePayload>();
                // TrySetResult ignores later events, so a second message or a repeated notice
                // cannot throw from the handler.
                b.MensajeRecibido += m => recibido.TrySetResult(m);
                var leido = new TaskCompletionSource<ChatReadUpdate>();
                a.LecturaActualizada += l => leido.TrySetResult(l);

                // The ack returned to the sender carries the server's message id and sequence
                // number. The copy delivered to the other member must match both.
                ChatAck ack = await a.SendMessageIdAsync(sala, "Revisar la factura 001-001-000000123");
                ChatMessagePayload m1 = await Sesion.Esperar(recibido.Task);
                Assert.Equal(ack.MensajeId, m1.MensajeId);
                Assert.Equal(ack.Seq, m1.Seq);
                Assert.Equal("admin", m1.RemitenteLogin);
                Assert.Equal("Revisar la factura 001-001-000000123", m1.Mensaje);

                var historial = await b.LoadRoomHistoryAsync(sala);
                Assert.Equal(new[] { ack.MensajeId }, historial.Select(h => h.MensajeId));

                // Before marking, the receiver has one unread message and a last-read sequence of
                // 0.
                ChatUnread antes = await b.GetUnreadAsync(sala);
                Assert.Equal(1, antes.NoLeidos);
                Assert.Equal(0, antes.LastReadSeq);
                // Marking up to the ack's Seq clears the unread count and sends LecturaActualizada
                // to the sender, whose Seq must match. LecturaConfirmada is the receiver's local
                // record of the same value.
                Assert.True(await b.MarkReadAsync(sala, ack.Seq));
                Assert.Equal(ack.Seq, (await Sesion.Esperar(leido.Task)).Seq);
                ChatUnread despues = await b.GetUnreadAsync(sala);
                Assert.Equal(0, despues.NoLeidos);
                Assert.Equal(ack.Seq, despues.LastReadSeq);
                Assert.Equal(ack.Seq, b.LecturaConfirmada(sala));
            }
        }

        [Fact]
        public async Task ColaDeSalida_GuardaLoEnviadoSinConexionYLoEntregaAlReconectar()
        {
            var admin = await Sesion.IniciarAsync("admin", "clave123");
            var contador = await Sesion.IniciarAsync("contador", "clave456");
            string sala = SalaNueva();
            using (var a = new ChatHubBridgeClient(admin.Hub("chat"), admin.Proveedor))
            using (var b = new ChatHubBridgeClient(contador.Hub("chat"), contador.Proveedor))
            {
                await a.StartAsync();
                await b.StartAsync();
                await a.JoinRoomAsync(sala);
                await b.JoinRoomAsync(sala);
                var recibido = new TaskCompletionSource<ChatMessagePayload>();
                b.MensajeRecibido += m => recibido.TrySetResult(m);

                // With the sender stopped, EncolarMensajeSala only queues the message. Half a
                // second later the entry must still be Pendiente, and nothing may have reached the
                // other member.
                await a.StopAsync();
                ChatSalidaEntrada e = a.EncolarMensajeSala(sala, "Enviado sin conexión");
                await Task.Delay(500);
                Assert.Equal(ChatSalidaEstado.Pendiente, a.ColaSalida.Buscar(e.ClientMsgId).Estado);
                Assert.False(recibido.Task.IsCompleted);

                // Starting again must flush the queue, and the delivered message keeps the
                // client-assigned ClientMsgId.
                await a.StartAsync();
                ChatMessagePayload m = await Sesion.Esperar(recibido.Task);
                Assert.Equal(e.ClientMsgId, m.ClientMsgId);
                Assert.Equal("Enviado sin conexión", m.Mensaje);
                // Waits up to five seconds for the queue entry to settle. Afterwards the entry is
                // either gone (null) or marked as persisted and no longer active.
                ChatSalidaEntrada final = await a.ColaSalida.EsperarResultadoAsync(e.ClientMsgId, TimeSpan.FromSeconds(5));
                Assert.True(final == null || (final.Persistido && !final.Activa));
                // Exactly one history entry with that ClientMsgId shows that the queued message
                // was not stored twice.
                Assert.Single((await b.LoadRoomHistoryAsync(sala)).Where(h => h.ClientMsgId == e.ClientMsgId));
            }
        }

        /// <summary>
        /// Una factura que se guarda en el ERP con la clase Factura de Entidades.Client, como al iniciar Bradaren.exe,
        /// llega a quien está suscrito a las facturas de la empresa con su código, fecha, cliente y RUC.
        /// </summary>
        [Fact]
        public async Task FacturaGuardadaEnElErpLlegaALosSuscritos()
        {
            // Points the client library at the same ERP URL that Sesion uses, so AuthApiClient and
            // Factura talk to that server.
            ServiceLocator.Configurar(Sesion.Erp);
            AuthLoginResponseDto r = await new AuthApiClient().LoginAsync("admin", "clave123", 1);
            Assert.True(r.Success, r.Error);
            // Registers the JWT so that later library calls, including AgregarAsync, are sent with
            // it.
            HttpFactory.SetJwt(r.AccessToken, r.AccessTokenExpiresAt);
            // Unlike Sesion.Hub, this trims any trailing slash and appends /hubs/facturas, so
            // NotifierBaseUrl works with or without a final slash.
            using (var f = new FacturaHubBridgeClient(r.NotifierBaseUrl.TrimEnd('/') + "/hubs/facturas", () => Task.FromResult(r.AccessToken)))
            {
                var aviso = new TaskCompletionSource<NuevaFacturaPayload>();
                f.NuevaFacturaRegistrada += p => aviso.TrySetResult(p);
                await f.StartAsync();
                // The subscription is made only after the connection has started.
                await f.SubscribeTenantAsync();
                DateTime hoy = DateTime.Today;
                // Only the client code is set here, so the name and tax id asserted below must
                // come from the ERP's record for C001.
                await new Factura { codempresa = 1, codcliente = "C001", fecemis = hoy, total = 115 }.AgregarAsync();
                NuevaFacturaPayload nueva = await Sesion.Esperar(aviso.Task);
                Assert.True(nueva.CodFactura > 0);
                Assert.Equal((hoy, "CLIENTE DEMO CIA. LTDA.", "0990012345001"), (nueva.Fecha.Value, nueva.Cliente, nueva.Ruc));
            }
        }

        /// <summary>Detenido y arrancado otra vez, el cliente de facturas vuelve a suscribirse y recibe los avisos.</summary>
        [Fact]
        public async Task FacturaLlegaTrasDetenerYVolverAArrancar()
        {
            ServiceLocator.Configurar(Sesion.Erp);
            AuthLoginResponseDto r = await new AuthApiClient().LoginAsync("admin", "clave123", 1);
            Assert.True(r.Success, r.Error);
            HttpFactory.SetJwt(r.AccessToken, r.AccessTokenExpiresAt);
            using (var f = new FacturaHubBridgeClient(r.NotifierBaseUrl.TrimEnd('/') + "/hubs/facturas", () => Task.FromResult(r.AccessToken)))
            {
                var aviso = new TaskCompletionSource<NuevaFacturaPayload>();
                f.NuevaFacturaRegistrada += p => aviso.TrySetResult(p);
                // The handler was registered once, before the first start. It must still fire
                // after a stop, a second start and a fresh subscription.
                await f.StartAsync();
                await f.StopAsync();
                await f.StartAsync();
                await f.SubscribeTenantAsync();
                await new Factura { codempresa = 1, codcliente = "C001", fecemis = DateTime.Today, total = 115 }.AgregarAsync();
                Assert.True((await Sesion.Esperar(aviso.Task)).CodFactura > 0);
            }
        }

        [Fact]
        public async Task ArchivoVacioLlega()
        {
            var admin = await Sesion.IniciarAsync("admin", "clave123");
            string archivo = Path.Combine(Path.GetTempPath(), "prueba-" + Guid.NewGuid().ToString("N") + ".bin");
            // A zero-length file must still complete successfully and produce an empty saved file.
            File.WriteAllBytes(archivo, new byte[0]);
            try
            {
                using (var t = new FileTransferHubBridgeClient(admin.Hub("filetransfer"), admin.Proveedor))
                {
                    var fin = new TaskCompletionSource<FileTransferCompletedPayload>();
                    // Success and failure both complete the same task, so a failed transfer
                    // reports its Error through the assertion instead of timing out.
                    t.TransferenciaCompletada += p => fin.TrySetResult(p);
                    t.TransferenciaFallida += p => fin.TrySetResult(p);
                    await t.StartAsync();
                    await t.SendFileAsync(archivo, "1790012345001");
                    FileTransferCompletedPayload r = await Sesion.Esperar(fin.Task);
                    Assert.True(r.Success, r.Error);
                    Assert.Empty(File.ReadAllBytes(r.SavedPath));
                }
            }
            finally
            {
                File.Delete(archivo);
            }
        }

        [Fact]
        public async Task ArchivoDeVariosTrozosLlegaEntero()
        {
            var admin = await Sesion.IniciarAsync("admin", "clave123");
            string archivo = Path.Combine(Path.GetTempPath(), "prueba-" + Guid.NewGuid().ToString("N") + ".bin");
            // 200 KiB plus 17 bytes is 204817 bytes in all, which is not a multiple of 1024. The
            // constant seed 11 gives the same content on every run.
            var datos = new byte[200 * 1024 + 17];
            new Random(11).NextBytes(datos);
            File.WriteAllBytes(archivo, datos);
            try
            {
                using (var t = new FileTransferHubBridgeClient(admin.Hub("filetransfer"), admin.Proveedor))
                {
                    int trozos = 0;
                    var fin = new TaskCompletionSource<FileTransferCompletedPayload>();
                    t.ProgresoRecibido += p => trozos++;
                    t.TransferenciaCompletada += p => fin.TrySetResult(p);
                    t.TransferenciaFallida += p => fin.TrySetResult(p);
                    await t.StartAsync();
                    await t.SendFileAsync(archivo, "1790012345001");
                    FileTransferCompletedPayload r = await Sesion.Esperar(fin.Task);
                    Assert.True(r.Success, r.Error);
                    // Exactly four progress events are expected for this size, so the count
                    // follows how the client splits the file into chunks.
                    Assert.Equal(4, trozos);
                    Assert.Equal(datos, File.ReadAllBytes(r.SavedPath));
                }
            }
            finally
            {
                // The source file is removed even when an assertion fails. The copy the server
                // saved is left in place.
                File.Delete(archivo);
            }
        }
    }
}
