/*
 * One form serves both roles, chosen by isAgent: the agent shares its screen, and the console lets
 * a signed-in technician view it and, if allowed, control it. RunSession posts to the server to
 * create a session, opens a WebSocket with the returned token and loops over messages until
 * cancellation, a close or an error. The agent answers consent_required with a Yes/No dialog and,
 * once approved, sends captures as binary frames and applies incoming input on desktopThread. The
 * console draws frames on the canvas and queues canvas input for SendInputLoop. The lifetime token
 * source marks a running session, sendLock serializes every send, and EndSession tears it all
 * down.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorsaTor.Core;
using DevExpress.XtraEditors;

namespace TorsaTor.Desktop;

public sealed class DeskForm : XtraForm
{
    private const string DefaultServer = "https://soporte.example";
    private readonly TextEdit server = new() { Text = DefaultServer, Width = 290 };
    private readonly TextEdit secret = new() { Width = 310 };
    private readonly TextEdit requestCode = new() { Width = 310 };
    private readonly SimpleButton start = new() { Text = "Iniciar", Width = 100 };
    private readonly SimpleButton stop = new() { Text = "Finalizar sesión", Width = 130, Enabled = false };
    private readonly SimpleButton copy = new() { Text = "Copiar código", Width = 120 };
    private readonly CheckEdit allowControl = new() { Text = "Permitir teclado y ratón al autorizar", Width = 320 };
    private readonly LabelControl status = new() { Text = "Desconectado", AutoSizeMode = LabelAutoSizeMode.None,
        Dock = DockStyle.Bottom, Height = 40 };
    // Técnico: inicio de sesión protegido por 2FA, el token vive solo en memoria.
    private readonly TextEdit technicianName = new() { Width = 150 };
    private readonly TextEdit otp = new() { Width = 90 };
    private readonly SimpleButton login = new() { Text = "Entrar", Width = 110 };
    /// <summary>
    /// Null means signed out; it is paired with technicianTokenExpires, which is compared against
    /// UtcNow before each use and clears the token once passed.
    /// </summary>
    private string? technicianToken;
    private DateTimeOffset technicianTokenExpires;
    private readonly RemoteCanvas canvas = new() { Dock = DockStyle.Fill };
    /// <summary>
    /// The capture loop, the input sender and the consent reply can all send at once, but a
    /// ClientWebSocket accepts only one send at a time, so SendBytes takes this lock.
    /// </summary>
    private readonly SemaphoreSlim sendLock = new(1, 1);
    /// <summary>
    /// Non-null only while RunSession runs; Busy is derived from it and EndSession cancels it.
    /// </summary>
    private CancellationTokenSource? lifetime;
    private ClientWebSocket? socket;
    private readonly InputController input = new();
    private readonly InputDesktopThread desktopThread = new();
    private Guid agentSessionId;
    private readonly bool isAgent;
    private AgentLaunch launch;
    private bool approved;
    private bool control;
    private Task? capture;
    private Task? sessionTask;
    /// <summary>
    /// Console only: canvas input is written here from the UI and drained by SendInputLoop, so
    /// sending never blocks the event handler.
    /// </summary>
    private Channel<WireMessage>? inputQueue;
    private Task? inputSender;

    /// <summary>
    /// Starts as RuntimeError and is moved to ConfigurationInvalid, Denied or Completed as the
    /// agent session progresses.
    /// </summary>
    public AgentExitCode Outcome { get; private set; } = AgentExitCode.RuntimeError;

    public DeskForm(bool isAgent, string? serverUrl = null, string? enrollmentKey = null, AgentLaunch? launch = null)
    {
        this.isAgent = isAgent;
        this.launch = launch ?? AgentLaunch.Manual;
        if (isAgent)
        {
            // In agent mode the caller must pass both values; they come from the agent
            // configuration, not from typing.
            server.Text = serverUrl!;
            secret.Text = enrollmentKey!;
            // The agent receives its code from the server response, so the user cannot edit it.
            requestCode.Properties.ReadOnly = true;
        }
        UpdateTitle();
        start.Text = isAgent ? "Solicitar soporte" : "Conectar";
        Width = 1100;
        Height = 760;
        MinimumSize = new Size(780, 560);
        secret.Properties.UseSystemPasswordChar = true;
        var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 180, FlowDirection = FlowDirection.LeftToRight,
            Padding = new Padding(12), AutoScroll = true };
        // Stacks a label above its field in a column 14 pixels wider than the field and appends it
        // to the top panel.
        void add(string label, Control field)
        {
            var stack = new FlowLayoutPanel { Width = field.Width + 14, Height = 62, FlowDirection = FlowDirection.TopDown };
            stack.Controls.Add(new LabelControl { Text = label });
            stack.Controls.Add(field);
            top.Controls.Add(stack);
        }
        if (!isAgent)
        {
            secret.Width = 200;
            otp.Properties.MaxLength = 6;
            add("Servidor HTTPS", server);
            add("Técnico", technicianName);
            add("Contraseña", secret);
            add("Código 2FA", otp);
            top.Controls.Add(login);
            // Starts a new row after the login button, so the session fields sit below the sign-in
            // fields.
            top.SetFlowBreak(login, true);
            login.Click += async (_, _) => await LoginOrLogoutAsync();
            otp.KeyDown += async (_, e) =>
            {
                // Enter submits only while signed out, so a stray Enter never logs the technician
                // out.
                if (e.KeyCode == Keys.Return && technicianToken is null) await LoginOrLogoutAsync();
            };
        }
        add("Código de solicitud", requestCode);
        top.Controls.Add(start);
        top.Controls.Add(stop);
        if (isAgent)
        {
            top.Controls.Add(copy);
            top.Controls.Add(allowControl);
            Width      = 800;
            Height     = 330;
            MinimumSize = new Size(780, 330);
        }
        else
        {
            // El técnico toma todo el espacio bajo los campos.
            Controls.Add(canvas);
        }
        Controls.Add(top);
        Controls.Add(status);

        // The task is kept in sessionTask and awaited, so errors surface through the click
        // handler.
        start.Click += async (_, _) => { sessionTask = RunSession(); await sessionTask; };
        stop.Click += (_, _) => EndSession();
        // The displayed text is copied only if its normalized form is a valid code.
        copy.Click += (_, _) => { if (Protocol.ValidCode(Protocol.NormalizeCode(requestCode.Text))) Clipboard.SetText(requestCode.Text); };
        canvas.Input += message =>
        {
            // Input is forwarded only on the console after approval with control granted.
            if (!approved || !control || isAgent) return;
            // A null queue counts as a failed write, the same as a write the channel refuses.
            if (inputQueue?.Writer.TryWrite(message) != true)
            {
                // No puede perderse ninguna liberación (p. ej. key_up). Dejar la
                // sesión controlada con la tecla pulsada es peor que cortarla.
                status.Text = "Cola de entrada llena; sesión finalizada para evitar perder liberaciones de teclas.";
                EndSession();
            }
        };
        // Closing the form cancels any running session and releases held keys first.
        FormClosing += (_, _) => EndSession();
        Shown += (_, _) =>
        {
            if (isAgent)
            {
                start.Focus();
                // An agent started with a support request begins it as soon as the window appears.
                if (this.launch.Request) start.PerformClick();
            }
            else server.Focus();
        };
    }

    private void UpdateTitle()
    {
        Text = isAgent ? "TorsaTor Agent · compartir mi equipo" : "TorsaTor Console · soporte";
        // Null parts are skipped, so Empresa "A", Usuario null and Sucursal "B" give "A · B"; the
        // context is appended only on the agent.
        var context = string.Join(" · ", new[] { launch.Empresa, launch.Usuario, launch.Sucursal }
            .Where(x => x is not null));
        if (isAgent && context.Length > 0) Text += " · " + context;
    }

    /// <summary>
    /// Muestra la ventana del Agent y, si el lanzamiento reenviado pide soporte,
    /// inicia la solicitud salvo que ya haya una en curso.
    /// </summary>
    /// <param name="forwarded">Parámetros recibidos de la instancia que el usuario ejecutó.</param>
    public void HandleForwardedLaunch(AgentLaunch forwarded)
    {
        if (!isAgent || IsDisposed) return;
        // Undoes zero opacity and taskbar hiding, so a window kept invisible becomes visible
        // again.
        Opacity = 1;
        ShowInTaskbar = true;
        Show();
        if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
        Activate();
        if (!forwarded.Request) return;
        if (Busy)
        {
            status.Text = "Ya hay una solicitud o sesión de soporte en curso en esta ventana.";
            return;
        }
        // The new launch replaces the old one only when a request will actually start, so the
        // title and request fields match it.
        launch = forwarded;
        UpdateTitle();
        start.PerformClick();
    }

    public bool Busy => lifetime is not null;

    /// <summary>
    /// Returns true only on the console with an unexpired token and a server text that
    /// Protocol.ServerUri accepts. The key is the token, or empty when signed out. An expired token
    /// is cleared on the way.
    /// </summary>
    public bool TryGetTechnicianAccess(out Uri? serverUri, out string technicianKey)
    {
        serverUri = null;
        technicianKey = technicianToken ?? "";
        if (isAgent || technicianToken is null) return false;
        if (technicianTokenExpires <= DateTimeOffset.UtcNow)
        {
            ExpireTechnicianSession();
            return false;
        }
        try
        {
            serverUri = Protocol.ServerUri(server.Text);
            return true;
        }
        catch (Exception ex) when (ex is ArgumentException or UriFormatException)
        {
            return false;
        }
    }

    public void ExpireTechnicianSession()
    {
        if (isAgent || technicianToken is null) return;
        technicianToken = null;
        UpdateTechnicianFields();
        status.Text = "La sesión de técnico terminó. Escriba contraseña y código y pulse Entrar.";
    }

    private void UpdateTechnicianFields()
    {
        var signedIn = technicianToken is not null;
        // Credentials stay editable only while signed out and no session is running.
        server.Enabled = technicianName.Enabled = secret.Enabled = otp.Enabled = !signedIn && !Busy;
        login.Text = signedIn ? "Cerrar sesión" : "Entrar";
        login.Enabled = !Busy;
    }

    private async Task LoginOrLogoutAsync()
    {
        if (technicianToken is not null)
        {
            technicianToken = null;
            UpdateTechnicianFields();
            status.Text = "Sesión de técnico cerrada.";
            return;
        }
        try
        {
            var baseUri = Protocol.ServerUri(server.Text);
            // These checks throw ArgumentException, which the catch below shows in the status bar.
            if (technicianName.Text.Trim().Length == 0 || secret.Text.Length == 0 || otp.Text.Trim().Length != 6)
                throw new ArgumentException("Escriba técnico, contraseña y el código de 6 dígitos del autenticador.");
            login.Enabled = false;
            status.Text = "Iniciando sesión...";
            using var http = new HttpClient { BaseAddress = baseUri, Timeout = TimeSpan.FromSeconds(20) };
            var credentials = new TechnicianLogin(technicianName.Text.Trim(), secret.Text, otp.Text.Trim());
            using var response = await http.PostAsJsonAsync("api/technicians/login", credentials);
            // Password and code are cleared once the server has answered, whether or not the login
            // succeeded.
            secret.Text = "";
            otp.Text = "";
            // HTTP 429 is told apart from other failures so the user is asked to wait rather than
            // told the credentials are wrong.
            if (response.StatusCode == (HttpStatusCode)429)
                throw new InvalidOperationException("Demasiados intentos. Espere un minuto.");
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException("Técnico, contraseña o código incorrectos.");
            var token = await response.Content.ReadFromJsonAsync<TechnicianToken>()
                ?? throw new InvalidDataException("Respuesta vacía del servidor.");
            technicianToken = token.Token;
            technicianTokenExpires = token.ExpiresAt;
            status.Text = $"Técnico {token.Name} conectado hasta las {token.ExpiresAt.ToLocalTime():HH:mm}.";
        }
        catch (Exception ex) when (ex is ArgumentException or UriFormatException or HttpRequestException
            or TaskCanceledException or InvalidOperationException or InvalidDataException or JsonException)
        {
            status.Text = ex.Message;
        }
        finally
        {
            // Runs on every path, so the login button is re-enabled after the request.
            UpdateTechnicianFields();
        }
    }

    private async Task RunSession()
    {
        // Each session gets its own source; publishing it in lifetime makes Busy true and lets
        // EndSession cancel this session.
        var cts = new CancellationTokenSource();
        var ct = cts.Token;
        lifetime = cts;
        start.Enabled = false;
        stop.Enabled = true;
        requestCode.Enabled = false;
        allowControl.Enabled = false;
        // Locks the technician fields while the session runs.
        if (!isAgent) UpdateTechnicianFields();
        try
        {
            Uri baseUri;
            try { baseUri = Protocol.ServerUri(server.Text); }
            catch (Exception ex) when (ex is ArgumentException or UriFormatException)
            {
                status.Text = "Escriba una URL HTTPS sin credenciales, por ejemplo https://soporte.example";
                // The agent's server URL comes from its configuration, so a bad URL there is
                // reported as a configuration error.
                if (isAgent) Outcome = AgentExitCode.ConfigurationInvalid;
                return;
            }

            object request;
            if (isAgent)
            {
                // The agent registers with its enrollment key, the consent choice and the launch
                // context fields.
                request = new { enrollmentKey = secret.Text, allowControl = allowControl.Checked,
                    launch.Empresa, launch.Usuario, launch.Sucursal };
            }
            else
            {
                // An expired token is cleared first, so the next check stops with the "sign in"
                // message instead of sending it.
                if (technicianToken is not null && technicianTokenExpires <= DateTimeOffset.UtcNow)
                    ExpireTechnicianSession();
                if (technicianToken is null)
                    throw new InvalidOperationException("Inicie sesión como técnico con contraseña y código 2FA.");
                var code = Protocol.NormalizeCode(requestCode.Text);
                if (!Protocol.ValidCode(code))
                    throw new InvalidOperationException("Escriba un código de solicitud válido.");
                request = new { code, technicianToken };
            }
            status.Text = "Conectando con el servidor...";
            using var http = new HttpClient { BaseAddress = baseUri, Timeout = TimeSpan.FromSeconds(20) };
            using var response = await http.PostAsJsonAsync(isAgent ? "api/agents/sessions" : "api/sessions", request, ct);
            // A 401 on the console signs the technician out before the error is raised.
            if (!isAgent && response.StatusCode == HttpStatusCode.Unauthorized)
                ExpireTechnicianSession();
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(response.StatusCode == HttpStatusCode.Unauthorized
                    ? "La sesión de técnico ya no es válida. Inicie sesión nuevamente."
                    : "No se pudo crear la sesión.");
            var created = await response.Content.ReadFromJsonAsync<SessionCreated>(ct)
                ?? throw new InvalidDataException("Respuesta vacía del servidor.");
            agentSessionId = created.Id;
            if (isAgent)
            {
                // The server issues the code, and the agent shows it for the user to pass on.
                requestCode.Text = created.Code;
                status.Text = "Comparta el código de solicitud con el técnico y espere su conexión.";
            }
            else status.Text = "Esperando autorización del equipo.";

            using var socket = new ClientWebSocket();
            this.socket = socket;
            // Each side opens the socket with its own token from the same session response.
            await socket.ConnectAsync(Protocol.ApiUri(baseUri, "ws", isAgent ? created.AgentToken : created.TechnicianToken!), ct);
            if (!isAgent)
            {
                // Holds up to 1024 input messages between the UI and the socket.
                inputQueue = Channel.CreateBounded<WireMessage>(new BoundedChannelOptions(1024) { FullMode = BoundedChannelFullMode.DropWrite });
                inputSender = SendInputLoop(inputQueue.Reader, ct);
            }

            while (!ct.IsCancellationRequested)
            {
                // Una captura grande llega en varios trozos: se reúne el mensaje entero.
                var received = await Protocol.ReceiveAsync(socket, Protocol.MaximumWebSocketBytes, ct);
                // A null result ends the loop as a normal close.
                if (received is null) break;
                var (messageType, buffer) = received.Value;
                if (messageType == WebSocketMessageType.Text)
                {
                    // Text that does not decode to a message is skipped rather than ending the
                    // session.
                    if (!Protocol.TryDecode(buffer, out var message) || message is null) continue;
                    if (message.Type == "consent_required")
                    {
                        // Queued with BeginInvoke so the receive loop keeps reading while the
                        // modal dialog is open. The session can end meanwhile, so cancellation is
                        // checked before showing the dialog and again after the answer.
                        BeginInvoke(new Func<Task>(async () =>
                        {
                            try
                            {
                                ct.ThrowIfCancellationRequested();
                                var allow = allowControl.Checked;
                                // The second button, No, is the default, so pressing Enter by
                                // accident denies access.
                                var answer = XtraMessageBox.Show(
                                    this,
                                    $"El técnico '{message.Name}' solicita acceso.\n\n" +
                                    $"Permiso: {(allow ? "ver pantalla y controlar teclado/ratón" : "solo ver pantalla")}.\n\n" +
                                    "Puede finalizar la sesión en cualquier momento. ¿Autoriza esta sesión?",
                                    "Autorizar soporte", MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                                ct.ThrowIfCancellationRequested();
                                if (answer != DialogResult.Yes) Outcome = AgentExitCode.Denied;
                                // The reply carries the allowControl value read before the dialog,
                                // which is the permission the user saw.
                                await Send(new WireMessage(answer == DialogResult.Yes ? "approve" : "deny", null, allow, 0, 0, 0, null));
                                if (answer != DialogResult.Yes) EndSession();
                            }
                            catch (OperationCanceledException) { }
                            catch (Exception ex)
                            {
                                if (!ct.IsCancellationRequested)
                                {
                                    status.Text = "Consentimiento interrumpido: " + ex.Message;
                                    EndSession();
                                }
                            }
                        }));
                    }
                    else if (message.Type == "approved")
                    {
                        approved = true;
                        // A missing Control value counts as view-only.
                        control = message.Control == true;
                        if (isAgent)
                        {
                            // Capture starts only after approval, and reaching this point counts
                            // as a completed session.
                            capture = CaptureLoop(ct);
                            Outcome = AgentExitCode.Completed;
                        }
                        else canvas.RemoteControl = control;
                        status.Text = control ? "Soporte aprobado: pantalla y control activos."
                                              : "Soporte aprobado: visualización activa.";
                    }
                    else if (message.Type is "error" or "closed")
                    {
                        // For error and close messages, Name holds the text to show.
                        status.Text = message.Name ?? "Sesión finalizada por el otro participante.";
                        break;
                    }
                    else if (isAgent && approved && control)
                    {
                        // Any other message is treated as input, and only when approved with
                        // control. It runs on desktopThread, the same thread that captures the
                        // screen.
                        desktopThread.Post(() => input.Apply(message));
                    }
                }
                else if (!isAgent)
                {
                    // The size is checked before decoding, so an oversized frame ends the session
                    // without being decoded.
                    if (buffer.Length > Protocol.MaxFrameBytes) throw new InvalidDataException("Captura JPEG demasiado grande.");
                    var image = Image.FromStream(new MemoryStream(buffer, writable: false));
                    canvas.SetRemoteImage(image);
                }
            }
        }
        catch (OperationCanceledException) when (cts.IsCancellationRequested || lifetime != cts) { }
        catch (Exception ex)
        {
            status.Text = $"{ex.GetType().Name}: {ex.Message}";
            if (isAgent) Outcome = AgentExitCode.RuntimeError;
        }
        finally
        {
            EndSession();
            // Clears lifetime only if it still belongs to this run, so a newer session keeps its
            // own.
            if (lifetime == cts) lifetime = null;
            start.Enabled = true;
            stop.Enabled = false;
            requestCode.Enabled = true;
            allowControl.Enabled = true;
            if (!isAgent) UpdateTechnicianFields();
        }
    }

    /// <summary>
    /// Safe to call repeatedly and from many places. Clearing approved and control first makes
    /// canvas input drop at once. Completing the queue ends SendInputLoop, and aborting the socket
    /// unblocks the pending receive. ReleaseAll then lifts any keys or buttons still held on the
    /// agent.
    /// </summary>
    private void EndSession()
    {
        approved = control = false;
        canvas.RemoteControl = false;
        inputQueue?.Writer.TryComplete();
        lifetime?.Cancel();
        socket?.Abort();
        desktopThread.Post(input.ReleaseAll);
        canvas.ClearFrame();
    }
    private async Task Send(WireMessage message)
    {
        // With no session running, an already-cancelled token makes the send fail at once with
        // OperationCanceledException.
        await SendBytes(Protocol.Encode(message), WebSocketMessageType.Text,
            lifetime?.Token ?? new CancellationToken(true));
    }
    private async Task SendBytes(byte[] bytes, WebSocketMessageType type, CancellationToken ct)
    {
        await sendLock.WaitAsync(ct);
        try { await socket!.SendAsync(new ArraySegment<byte>(bytes), type, endOfMessage: true, ct); }
        finally { sendLock.Release(); }
    }
    private async Task SendInputLoop(ChannelReader<WireMessage> reader, CancellationToken ct)
    {
        // Sends queued input in order until the queue is completed or cancelled. Any other failure
        // ends the session.
        try { await foreach (var message in reader.ReadAllAsync(ct)) await Send(message); }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            status.Text = "Entrada interrumpida: " + ex.Message;
            EndSession();
        }
    }
    /// <summary>
    /// Runs off the UI thread and captures on desktopThread about every 200 ms, so at most about
    /// five frames per second.
    /// </summary>
    private Task CaptureLoop(CancellationToken ct) => Task.Run(async () =>
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(200, ct);
                var frame = await desktopThread.Run<byte[]>(DesktopCapture.Capture);
                if (frame.Length > Protocol.MaxFrameBytes) throw new InvalidDataException("La captura supera el límite de transmisión.");
                await SendBytes(frame, WebSocketMessageType.Binary, ct);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Errors are shown on the UI thread, and only while the form still has a handle.
            if (!IsDisposed && IsHandleCreated)
                BeginInvoke(new Action(() => { status.Text = "Captura interrumpida: " + ex.Message; EndSession(); }));
        }
    }, ct);
    /// <summary>
    /// Añade a esta ventana el panel de solicitudes y la ensancha para que quepa,
    /// sin superar el área de trabajo de la pantalla principal.
    /// </summary>
    /// <param name="panel">Control ya construido por el llamador.</param>
    public void AttachRequestPanel(Control panel)
    {
        if (isAgent) return;
        Controls.Add(panel);
        // Falls back to int.MaxValue when there is no primary screen, so no cap applies then.
        var screen = Screen.PrimaryScreen?.WorkingArea.Width ?? int.MaxValue;
        MinimumSize = new Size(Math.Min(MinimumSize.Width + panel.Width, screen), MinimumSize.Height);
        // With a 1920-pixel work area, width 1100 and a 400-pixel panel, the form grows to 1500. A
        // 1000-pixel panel would give 2100, capped at 1920.
        Width = Math.Min(Width + panel.Width, screen);
    }
    /// <summary>
    /// Rellena el código de solicitud e inicia la conexión de la consola con un
    /// código proporcionado externamente. No hace nada si el código es inválido
    /// o si la sesión ya está en curso.
    /// </summary>
    /// <param name="code">Código de sesión de acceso remoto.</param>
    public void ConnectToCode(string code)
    {
        if (isAgent || Busy || !Protocol.ValidCode(Protocol.NormalizeCode(code))) return;
        // The box shows the normalized code in its formatted form, so RunSession reads a
        // consistent value.
        requestCode.Text = Protocol.FormatCode(Protocol.NormalizeCode(code));
        start.PerformClick();
    }
}
