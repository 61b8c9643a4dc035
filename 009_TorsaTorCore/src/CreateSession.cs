namespace TorsaTor.Core;

/// <summary>
/// Cuerpos JSON del canal con el backend.
/// </summary>
/// <param name="DeviceName">
/// Nombre del equipo, que lo eligió la persona al instalar (sin hostname
/// crudo). Es solo etiqueta; la identidad sigue siendo el token del Agent.
/// </param>
public sealed record CreateSession(string DeviceName, string? Empresa = null,
    string? Usuario = null, string? Sucursal = null);
/// <summary>
/// El código no se manda: lo genera el backend y el Agent lo recibe aquí. Al
/// técnico, que se une con el código, le llega su propio token del canal.
/// </summary>
public sealed record SessionCreated(Guid Id, string AgentToken, DateTimeOffset ExpiresAt,
    string Code, DateTimeOffset CodeExpiresAt, string? TechnicianToken = null);
