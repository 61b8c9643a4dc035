/*
 * Plain data classes with no behaviour of their own. They cover the chat user directory, avatar
 * changes, linking messages to operations and its audit trail, removing mentions, searching for
 * candidate messages for an operation, and publishing, requesting and announcing end-to-end
 * encryption device keys and room keys. The only logic is in property initialisers. Every list
 * starts as an empty list rather than null. Most string properties in the encryption types start
 * as "", while those in the earlier types start as null.
 */
using System;
using System.Collections.Generic;

namespace SignalRBridge;

public class ChatDirectorioUsuario
{
    public string Usuario { get; set; }
    public string Nombre { get; set; }
    public string Estado { get; set; }
    public string AvatarVersion { get; set; }
    public int CodEmpresa { get; set; }
    public string MensajePersonal { get; set; }
}

/// <summary>
/// Usuarios is never null on a freshly built instance. Completo is a separate flag from the list's
/// count.
/// </summary>
public class ChatDirectorioRespuesta
{
    public List<ChatDirectorioUsuario> Usuarios { get; set; } = new List<ChatDirectorioUsuario>();
    public bool Completo { get; set; }
}

/// <summary>
/// EventoId travels with each avatar change alongside the user, the new Version and the Fecha of
/// the change.
/// </summary>
public class AvatarCambiadoPayload
{
    public string EventoId { get; set; }
    public string Usuario { get; set; }
    public string Version { get; set; }
    public DateTime Fecha { get; set; }
}

/// <summary>
/// Operacion refers to the target operation through ChatOperationReference. ClientMsgId is carried
/// through unchanged with the request.
/// </summary>
public class ChatOperationLinkRequest
{
    public string MensajeId { get; set; }
    public ChatOperationReference Operacion { get; set; }
    public string Motivo { get; set; }
    public string ClientMsgId { get; set; }
}

public class ChatOperationUnlinkRequest
{
    public string MensajeId { get; set; }
    public string Motivo { get; set; }
    public string ClientMsgId { get; set; }
}

/// <summary>
/// Both ThreadId and ThreadIdAnterior are carried, so a receiver gets the thread before and after
/// the link or unlink named in Accion.
/// </summary>
public class ChatOperationLinkAck
{
    public string Accion { get; set; }
    public string MensajeId { get; set; }
    public string ThreadId { get; set; }
    public string ThreadIdAnterior { get; set; }
    public ChatOperationInfo Operacion { get; set; }
}

/// <summary>
/// Records one link action with its previous and new thread. UsuarioAfectado is separate from
/// Usuario, the one who acted.
/// </summary>
public class ChatOperationLinkAuditInfo
{
    public long Id { get; set; }
    public string MensajeId { get; set; }
    public string Accion { get; set; }
    public string ThreadIdAnterior { get; set; }
    public string ThreadIdNuevo { get; set; }
    public string Usuario { get; set; }
    public DateTime FechaUtc { get; set; }
    public string Motivo { get; set; }
    public string UsuarioAfectado { get; set; }
}

/// <summary>
/// FechaRetiroUtc is nullable, so an unknown removal time stays distinct from a real date.
/// </summary>
public class ChatMentionRetired
{
    public string Usuario { get; set; }
    public string RetiradaPor { get; set; }
    public DateTime? FechaRetiroUtc { get; set; }
}

public class ChatMentionRemoveRequest
{
    public string MensajeId { get; set; }
    public string UsuarioDestino { get; set; }
    public string Motivo { get; set; }
    public string ClientMsgId { get; set; }
}

public class ChatMentionRemoveResult
{
    public string Accion { get; set; }
    public string ThreadId { get; set; }
    public string Usuario { get; set; }
    public DateTime? FechaRetiroUtc { get; set; }
}

public class ChatMentionRemovedUpdate
{
    public string ConvId { get; set; }
    public string MensajeId { get; set; }
    public string Usuario { get; set; }
    public string RetiradaPor { get; set; }
    public DateTime? FechaRetiroUtc { get; set; }
}

/// <summary>
/// Limite defaults to 100 when the caller does not set it. Pagina defaults to 0. Both date bounds
/// are nullable, so an unset bound is not confused with a real date.
/// </summary>
public class ChatOperationCandidatesRequest
{
    public ChatOperationReference Operacion { get; set; }
    public List<string> Involucrados { get; set; } = new List<string>();
    public int Limite { get; set; } = 100;
    public DateTime? DesdeUtc { get; set; }
    public DateTime? HastaUtc { get; set; }
    public int Pagina { get; set; }
}

/// <summary>
/// Criterios starts empty. RequiereFiltroCliente is a separate flag from that list.
/// </summary>
public class ChatOperationCandidate
{
    public ChatMessagePayload Mensaje { get; set; }
    public int ConvTipo { get; set; }
    public string ConvNombre { get; set; }
    public List<string> Criterios { get; set; } = new List<string>();
    public bool RequiereFiltroCliente { get; set; }
}

/// <summary>
/// HayMas is a separate flag from Total and Pagina, so a consumer should not rederive it from the
/// counts.
/// </summary>
public class ChatOperationCandidatesResult
{
    public List<ChatOperationCandidate> Candidatos { get; set; } = new List<ChatOperationCandidate>();
    public List<string> Involucrados { get; set; } = new List<string>();
    public int Total { get; set; }
    public int Pagina { get; set; }
    public bool HayMas { get; set; }
    public DateTime? DesdeUtc { get; set; }
    public string NumeroVisible { get; set; }
    public string Secuencial { get; set; }
}

public class ChatOperationLinkChanged
{
    public string Accion { get; set; }
    public string MensajeId { get; set; }
    public string Tipo { get; set; }
    public string OrigenId { get; set; }
}

/// <summary>
/// Alg, MaxSobreLen and MaxTextoLen take their defaults from ChatE2eeEngine constants, so a new
/// config matches the engine's limits. Habilitado defaults to false, FormatoSobre to 1, and
/// Custodia to null.
/// </summary>
public sealed class ChatE2eeConfig
{
    public bool Habilitado { get; set; }
    public string RemitenteId { get; set; } = "";
    public string Alg { get; set; } = ChatE2eeEngine.Alg;
    public int FormatoSobre { get; set; } = 1;
    public int MaxSobreLen { get; set; } = ChatE2eeEngine.MaxSobreLen;
    public int MaxTextoLen { get; set; } = ChatE2eeEngine.MaxTextoLen;
    public int CodEmpresa { get; set; }
    public ChatE2eeCustodia Custodia { get; set; }
}

/// <summary>
/// UserId defaults to "custodia". ChatE2eeLlavero.Desde rejects stored device records whose
/// DeviceId starts with "custodia" in any letter case.
/// </summary>
public sealed class ChatE2eeCustodia
{
    public string DeviceId { get; set; } = "";
    public string UserId { get; set; } = "custodia";
    public string PublicKeySpki { get; set; } = "";
    public string Huella { get; set; } = "";
}

/// <summary>
/// Alg starts as "", so a request that never sets it carries an empty algorithm name rather than
/// null.
/// </summary>
public sealed class ChatDeviceKeyPublishRequest
{
    public string IdempotencyKey { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string PublicKeySpki { get; set; } = "";
    public string Alg { get; set; } = "";
}

public sealed class ChatDeviceKeyPublishResult
{
    public bool YaExistia { get; set; }
    public string DeviceId { get; set; } = "";
    public string Huella { get; set; } = "";
    public string RemitenteId { get; set; } = "";
}

/// <summary>
/// PublicKeySpki and Huella travel together, so a receiver can check the fingerprint against the
/// key.
/// </summary>
public sealed class ChatRoomKeyTarget
{
    public string UserId { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string Plataforma { get; set; } = "";
    public string PublicKeySpki { get; set; } = "";
    public string Huella { get; set; } = "";
}

/// <summary>
/// VersionActiva is nullable, so a conversation with no active version is possible. Custodia starts
/// as an empty target object, unlike ChatE2eeConfig.Custodia, which starts as null.
/// </summary>
public sealed class ChatRoomKeyTargets
{
    public string ConvId { get; set; } = "";
    public int CodEmpresa { get; set; }
    public int? VersionActiva { get; set; }
    public List<ChatRoomKeyTarget> DestinosVersionActiva { get; set; } = new List<ChatRoomKeyTarget>();
    public List<ChatRoomKeyTarget> Objetivos { get; set; } = new List<ChatRoomKeyTarget>();
    public ChatRoomKeyTarget Custodia { get; set; } = new ChatRoomKeyTarget();
}

/// <summary>
/// One wrapped room key for one version and one destination device. A request may hold many of
/// these.
/// </summary>
public sealed class ChatRoomKeyWrap
{
    public int Version { get; set; }
    public string DeviceIdDestino { get; set; } = "";
    public string UserIdDestino { get; set; } = "";
    public string ClaveEnvuelta { get; set; } = "";
}

/// <summary>
/// NuevaVersion and SolicitudId have no initialiser and so start as null, unlike the other strings
/// here, which start as "".
/// </summary>
public sealed class ChatRoomKeysPublishRequest
{
    public string IdempotencyKey { get; set; } = "";
    public string ConvId { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public List<ChatRoomKeyWrap> Wraps { get; set; } = new List<ChatRoomKeyWrap>();
    public int? NuevaVersion { get; set; }
    public string Motivo { get; set; } = "";
    public string SolicitudId { get; set; }
}

public sealed class ChatRoomKeyRejected
{
    public int Version { get; set; }
    public string DeviceIdDestino { get; set; } = "";
    public string Motivo { get; set; } = "";
}

/// <summary>
/// Results are split into three parts: Aceptados and YaExistian are counts, while Rechazados lists
/// each refused wrap with its version, destination device and Motivo.
/// </summary>
public sealed class ChatRoomKeysPublishResult
{
    public int VersionActiva { get; set; }
    public int Aceptados { get; set; }
    public int YaExistian { get; set; }
    public List<ChatRoomKeyRejected> Rechazados { get; set; } = new List<ChatRoomKeyRejected>();
}

public sealed class ChatMyRoomKeysRequest
{
    public string ConvId { get; set; } = "";
    public string DeviceId { get; set; } = "";
}

/// <summary>
/// The issuing device's public key and Huella are carried with the wrapped key. Activa marks the
/// entry for the active version.
/// </summary>
public sealed class ChatMyRoomKey
{
    public int Version { get; set; }
    public bool Activa { get; set; }
    public string DeviceIdEmisor { get; set; } = "";
    public string UserIdEmisor { get; set; } = "";
    public string PublicKeySpkiEmisor { get; set; } = "";
    public string HuellaEmisor { get; set; } = "";
    public string ClaveEnvuelta { get; set; } = "";
}

public sealed class ChatMyRoomKeys
{
    public string ConvId { get; set; } = "";
    public int CodEmpresa { get; set; }
    public int? VersionActiva { get; set; }
    public List<ChatMyRoomKey> Claves { get; set; } = new List<ChatMyRoomKey>();
}

public sealed class ChatRoomKeyRequest
{
    public string IdempotencyKey { get; set; } = "";
    public string ConvId { get; set; } = "";
    public string DeviceId { get; set; } = "";
}

public sealed class ChatRoomKeyResponder
{
    public string UserId { get; set; } = "";
    public string DeviceId { get; set; } = "";
}

/// <summary>
/// Respondedor starts as null. VersionesFaltantes starts empty.
/// </summary>
public sealed class ChatRoomKeyRequestResult
{
    public string SolicitudId { get; set; } = "";
    public string Estado { get; set; } = "";
    public ChatRoomKeyResponder Respondedor { get; set; }
    public List<int> VersionesFaltantes { get; set; } = new List<int>();
}

/// <summary>
/// Carries the requesting device's public key and Huella along with the versions it is missing and
/// CodEmpresa.
/// </summary>
public sealed class ChatRoomKeyRequestedEvent
{
    public int CodEmpresa { get; set; }
    public string SolicitudId { get; set; } = "";
    public string ConvId { get; set; } = "";
    public string UserId { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string PublicKeySpki { get; set; } = "";
    public string Huella { get; set; } = "";
    public List<int> VersionesFaltantes { get; set; } = new List<int>();
}

/// <summary>
/// SolicitudId has no initialiser and so starts as null.
/// </summary>
public sealed class ChatRoomKeyPublishedEvent
{
    public string ConvId { get; set; } = "";
    public int Version { get; set; }
    public string SolicitudId { get; set; }
    public string DeviceIdDestino { get; set; } = "";
}

public sealed class ChatRoomKeyRotationRequiredEvent
{
    public string ConvId { get; set; } = "";
    public string Motivo { get; set; } = "";
}
