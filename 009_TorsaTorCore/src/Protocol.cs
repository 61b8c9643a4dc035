/*
 * Defines the shared wire contract between the Agent, the technician and the backend: exit codes,
 * session states, request and login records, and the JSON message type with its size limits.
 * Protocol validates codes, labels and server addresses, builds the https, wss and api URIs, and
 * decodes messages within those limits. SessionPolicy then decides, per session, whether frames
 * and input may flow.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.WebSockets;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TorsaTor.Core;
/// <summary>
/// Alias members share numbers with the primary names, so RuntimeError and ServerUnavailable both
/// exit with 3.
/// </summary>
public enum AgentExitCode { Completed=0, ConfigurationInvalid=1, ArgumentsInvalid=2, ServerUnavailable=3, Denied=4, AlreadyRunning=5, NoTechnician=6, Forwarded=7, Crashed=9, Relocated=8,
    InvalidUsage=ArgumentsInvalid, InvalidConfiguration=ConfigurationInvalid, RuntimeError=ServerUnavailable, UnexpectedError=Crashed }
public enum SessionState { Waiting, Requested, Approved, Closed }
public sealed record PendingRequest(string Code, string DeviceName, string Empresa, string Usuario, string Sucursal, DateTimeOffset CreatedAt, DateTimeOffset CodeExpiresAt);
public sealed record TechnicianLogin(string Name, string Password, string Code);
public sealed record TechnicianToken(string Token, string Name, DateTimeOffset ExpiresAt);
public sealed record WireMessage(string Type,string? Name=null,bool Control=false,int X=0,int Y=0,int Key=0,string? Action=null);
public static class Protocol
{
    /// <summary>
    /// A frame may be up to 2 MiB (2,097,152 bytes), while a control message is capped at 2,048
    /// bytes by TryDecode.
    /// </summary>
    public const int MaxFrameBytes=2*1024*1024, MaxControlBytes=2*1024;
    // Uno más que la mayor captura: lo que pase de ahí es un exceso y no una captura.
    public const int MaximumWebSocketBytes=MaxFrameBytes+1;
    public static readonly JsonSerializerOptions Json=new(JsonSerializerDefaults.Web){};
    /// <summary>
    /// Requires exactly nine ASCII digits; a null code compares its null length to 9 and yields
    /// false.
    /// </summary>
    public static bool ValidCode(string? code)=>code?.Length==9 && code.All(c=>c is>='0' and<='9');
    public static string NormalizeCode(string text)=>text.Replace(" ","").Trim();
    /// <summary>
    /// FormatCode("123456789") gives "123 456 789", and NormalizeCode strips those spaces back out.
    /// </summary>
    public static string FormatCode(string code)=>ValidCode(code)?code.Substring(0,3)+" "+code.Substring(3,3)+" "+code.Substring(6):throw new ArgumentException("Código inválido.");
    /// <summary>
    /// Null passes so that optional labels stay valid; otherwise a label needs 1 to 80 characters,
    /// not all whitespace, and no control characters, which rules out line breaks.
    /// </summary>
    public static bool ValidLabel(string? text)=>text is null || (text.Length is>=1 and<=80 && !string.IsNullOrWhiteSpace(text) && !text.Any(char.IsControl));
    public static string NewSecret()
    {
        var bytes=new byte[32];
        using(var rng=RandomNumberGenerator.Create()){rng.GetBytes(bytes);}
        // The 32 random bytes become 64 uppercase hex characters.
        return BitConverter.ToString(bytes).Replace("-","");
    }
    public static bool SecretEquals(string? left,string? right)
    {
        if(left is null || right is null){return false;}
        using var sha=SHA256.Create();
        // Hashing both sides gives two 32-byte arrays whatever the input lengths, and the XOR/OR
        // loop visits every byte with no early exit.
        var l=sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(left)); var r=sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(right));
        int diff=0; for(int i=0;i<l.Length;i++){diff|=l[i]^r[i];} return diff==0;
    }
    public static byte[] Encode(WireMessage message)=>JsonSerializer.SerializeToUtf8Bytes(message,Json);
    public static WireMessage Decode(byte[] bytes)=>JsonSerializer.Deserialize<WireMessage>(bytes,Json)??throw new InvalidDataException("Mensaje vacío.");
    public static bool TryDecode(ReadOnlySpan<byte> bytes,out WireMessage? message)
    {
        message=null;
        // The size check runs before parsing; oversize input, invalid JSON or a JSON null all
        // return false.
        if(bytes.Length>MaxControlBytes){return false;}
        try{message=JsonSerializer.Deserialize<WireMessage>(bytes,Json);}
        catch(JsonException){return false;}
        return message is not null;
    }
    public static Uri ServerUri(string text)
    {
        var value=new Uri(text.Trim().TrimEnd('/')+"/",UriKind.Absolute);
        if(value.Scheme!="https" || !string.IsNullOrEmpty(value.UserInfo) || value.Query!="" || value.Fragment!="" || value.AbsolutePath!="/")
        {throw new ArgumentException("Use https://servidor:puerto, sin credenciales ni ruta.");}
        return value;
    }
    /// <summary>
    /// The route resolves against the server root and only the scheme changes, so the host and port
    /// are kept.
    /// </summary>
    public static Uri SocketUri(Uri server,string route)=>new UriBuilder(new Uri(server,route)){Scheme="wss"}.Uri;
    /// <summary>
    /// Setting Query replaces any existing one, and the token is escaped so it cannot add
    /// parameters.
    /// </summary>
    public static Uri ApiUri(Uri server,string route,string token)=>new UriBuilder(SocketUri(server,"api/"+route)){Query="token="+Uri.EscapeDataString(token)}.Uri;
    public static bool ValidInput(WireMessage m)=>m.Type=="input" && m.Action switch
    {
        "move"=>m.X is>=0 and<=65535 && m.Y is>=0 and<=65535,
        "leftDown" or "leftUp" or "rightDown" or "rightUp" or "release"=>true,
        "keyDown" or "keyUp"=>m.Key is>=8 and<=254,
        _=>false
    };
    public static async Task<(WebSocketMessageType,byte[])?> ReceiveAsync(WebSocket socket,int max,CancellationToken ct)
    {
        // Fragments arrive in 16 KiB chunks; a close returns null. The size is checked before each
        // write, so the buffer never grows past max, and mixed text/binary fragments are rejected.
        using var ms=new MemoryStream(); var chunk=new byte[16*1024]; WebSocketMessageType? type=null;
        WebSocketReceiveResult part;
        do {
            part=await socket.ReceiveAsync(new ArraySegment<byte>(chunk),ct); if(part.MessageType==WebSocketMessageType.Close) return null;
            type ??= part.MessageType;
            if(type!=part.MessageType || ms.Length+part.Count>max) throw new InvalidDataException("Mensaje inválido o demasiado grande.");
            ms.Write(chunk,0,part.Count);
        } while(!part.EndOfMessage);
        return (type.Value,ms.ToArray());
    }
}
/// <summary>
/// Moves from Waiting to Requested to Approved in strict order, and Close works from any state;
/// frames need approval, and input also needs control plus a valid message.
/// </summary>
public sealed class SessionPolicy
{
    public SessionState State{get;private set;}
    public bool ControlAllowed{get;private set;}
    public void Request(){ if(State!=SessionState.Waiting){throw new InvalidOperationException("La sesión ya tiene una solicitud.");} State=SessionState.Requested; }
    public void Approve(bool control){ if(State!=SessionState.Requested){throw new InvalidOperationException("No hay solicitud pendiente.");} ControlAllowed=control; State=SessionState.Approved; }
    public bool CanFrame=>State==SessionState.Approved;
    public bool CanInput(WireMessage input)=>CanFrame && ControlAllowed && Protocol.ValidInput(input);
    /// <summary>
    /// Clearing the control flag keeps CanInput false even if State were later reread.
    /// </summary>
    public void Close(){ State=SessionState.Closed; ControlAllowed=false; }
}
