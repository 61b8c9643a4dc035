using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>Contratos de schema del manifiesto que este updater sabe aceptar.</summary>
public static class ManifestSchema
{
    /// <summary>Formato histórico. Se mantiene leyéndolo; es sólo compatibilidad, no destino.</summary>
    public const int Legacy = 1;

    /// <summary>Schema canónico, con política por texto y campos de operación.</summary>
    public const int Actual = 2;

    /// <summary>Schemas con los que este build sabe trabajar.</summary>
    public static readonly int[] Soportados = [Legacy, Actual];
}

/// <summary>
/// Manifiesto <c>latest.json</c> (schemaVersion 1 o 2).
///
/// <para>El esquema antiguo usaba nombres en español (<c>archivo</c>, <c>sha256</c>, <c>tamanoBytes</c>,
/// <c>obligatoria</c>, <c>notas</c>). Se mantienen como fallback de <i>lectura</i> y el modelo se
/// normaliza al schema 2 con <see cref="Normalizado"/>.</para>
///
/// <para>El schema 2 expresa la política como texto (<see cref="Policy"/>) para poder indicar
/// <c>blocked</c> y <c>withdrawn</c>, y añade los campos de operación
/// (<see cref="EntryExecutable"/>, <see cref="Revertir"/>, <see cref="HealthCheckMode"/>, firma).</para>
/// </summary>
public sealed class LatestManifest
{
    // --- ARTEFACTO -----------------------------------------------------------

    /// <summary>Schema del manifiesto; hoy 1 o 2.</summary>
    public int SchemaVersion { get; set; }

    /// <summary>Producto al que pertenece esta lane.</summary>
    public string? Product { get; set; }

    /// <summary>Canal del manifiesto; en el schema 1 se toma del canal local al normalizar.</summary>
    public string? Channel { get; set; }

    /// <summary>Versión declarada del paquete.</summary>
    public string? Version { get; set; }

    /// <summary>Nombre del archivo dentro de la lane (schema 2). <see cref="ArchivoLegacy"/> es el fallback.</summary>
    public string? PackageFile { get; set; }

    /// <summary>Tamaño del paquete en bytes (schema 2). <see cref="TamanoBytesLegacy"/> es el fallback.</summary>
    public long PackageSize { get; set; }

    /// <summary>SHA-256 del paquete en hex (schema 2). <see cref="Sha256Legacy"/> es el fallback.</summary>
    public string? PackageSha256 { get; set; }

    /// <summary>Instante de publicación en UTC.</summary>
    public DateTime? PublishedAtUtc { get; set; }

    // --- POLÍTICA ------------------------------------------------------------

    /// <summary>Obligatoria si <c>true</c>. Sin <see cref="Policy"/> determina la política.</summary>
    public bool Mandatory { get; set; }

    /// <summary>
    /// Política por texto (schema 2): <c>optional</c>/<c>mandatory</c>/<c>blocked</c>/<c>withdrawn</c>,
    /// insensible a mayúsculas y con sinónimos aceptados (<c>held</c>, <c>retired</c>, <c>yanked</c>,
    /// <c>required</c> y los nombres en español).
    /// </summary>
    public string? Policy { get; set; }

    /// <summary>Plazo UTC para instalar una actualización obligatoria.</summary>
    public DateTime? DeadlineUtc { get; set; }

    /// <summary>Versión mínima del updater que sabe aplicar este paquete.</summary>
    public string? MinimumUpdaterVersion { get; set; }

    // --- OPERACIÓN -----------------------------------------------------------

    /// <summary>Ejecutable a lanzar desde la raíz del paquete (relativo) al cerrar el cambio.</summary>
    public string? EntryExecutable { get; set; }

    /// <summary>
    /// Modo de health check: <c>estructural</c> o <c>funcional</c> (también en inglés). <c>null</c>
    /// equivale a <c>estructural</c> (comportamiento previo a este campo).
    /// </summary>
    public string? HealthCheckMode { get; set; }

    /// <summary>Notas de la versión, ya en texto plano.</summary>
    public string? ReleaseNotes { get; set; }

    /// <summary>Bloque <c>revertir</c> crudo; se interpreta sólo con <see cref="Revertir"/>.</summary>
    [JsonPropertyName("revertir")]
    public System.Text.Json.JsonElement? RevertirJson { get; set; }

    /// <summary>
    /// Orden de regresión del canal (schema 2), o <c>null</c> si no hay orden o no es legible en este
    /// build. Comprueba antes <see cref="TraeOrdenIlegible"/> para no mezclar un orden ilegible con
    /// "no hay orden".
    /// </summary>
    [JsonIgnore]
    public OrdenRegresion? Revertir
    {
        get
        {
            // Only a JSON object counts as an order; other kinds return null here and are reported
            // by TraeOrdenIlegible.
            if (RevertirJson is not { ValueKind: JsonValueKind.Object } raw) return null;
            try
            {
                // Property names are matched case-insensitively so manifests are not tied to one
                // letter case.
                return System.Text.Json.JsonSerializer.Deserialize<OrdenRegresion>(
                    raw.GetRawText(),
                    new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
        // Setting this replaces the raw block, so the two properties always agree.
        set => RevertirJson = value is null
            ? null
            : System.Text.Json.JsonSerializer.SerializeToElement(value);
    }

    /// <summary>
    /// Hay un orden <c>revertir</c> pero no es legible con este build. El motor de rollback debe
    /// frenarse con razón propia y NUNCA tratar esto como "no hay orden".
    /// </summary>
    [JsonIgnore]
    public bool TraeOrdenIlegible
        => RevertirJson is { ValueKind: not JsonValueKind.Null } && Revertir is null;

    /// <summary>Bloque <c>migrarProducto</c> crudo; se interpreta sólo con <see cref="MigrarProducto"/>.</summary>
    [JsonPropertyName("migrarProducto")]
    public System.Text.Json.JsonElement? MigrarProductoJson { get; set; }

    /// <summary>
    /// Migración de producto en la siguiente instalación (schema 2), o <c>null</c> si no hay orden o no
    /// es legible con este build.
    /// </summary>
    [JsonIgnore]
    public OrdenMigracion? MigrarProducto
    {
        get
        {
            // Unlike Revertir, any exception here yields null, not only JSON errors.
            if (MigrarProductoJson is not { ValueKind: JsonValueKind.Object } raw) return null;
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize<OrdenMigracion>(
                    raw.GetRawText(),
                    new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch
            {
                return null;
            }
        }
        set => MigrarProductoJson = value is null
            ? null
            : System.Text.Json.JsonSerializer.SerializeToElement(value);
    }

    /// <summary>
    /// Hay un orden <c>migrarProducto</c> pero no es legible con este build. El motor de instalación
    /// debe frenarse con razón propia y <b>NUNCA</b> tratarlo como "no hay orden".
    /// </summary>
    [JsonIgnore]
    public bool TraeOrdenMigracionIlegible
        => MigrarProductoJson is { ValueKind: not JsonValueKind.Null } && MigrarProducto is null;

    // --- FIRMA ---------------------------------------------------------------
    [JsonPropertyName("signatureAlgorithm")]
    public string? SignatureAlgorithm { get; set; }

    [JsonPropertyName("signatureKeyId")]
    public string? SignatureKeyId { get; set; }

    [JsonPropertyName("signature")]
    public string? Signature { get; set; }

    /// <summary>Texto original del JSON del feed, para verificar la firma sobre el contenido exacto recibido.</summary>
    [JsonIgnore]
    public string? JsonOriginal { get; set; }

    // --- COMPATIBILIDAD — LECTURA DEL ESQUEMA 1 ------------------------------
    // El esquema antiguo usaba nombres en español. Estos campos sólo se siguen leyendo, como fallback
    // de PackageFile/PackageSha256/PackageSize, Mandatory y ReleaseNotes al normalizar.

    [JsonPropertyName("archivo")]
    public string? ArchivoLegacy { get; set; }

    [JsonPropertyName("sha256")]
    public string? Sha256Legacy { get; set; }

    [JsonPropertyName("tamanoBytes")]
    public long TamanoBytesLegacy { get; set; }

    [JsonPropertyName("obligatoria")]
    public bool ObligatoriaLegacy { get; set; }

    [JsonPropertyName("notas")]
    public string? NotasLegacy { get; set; }

    /// <summary>
    /// Resuelve <see cref="Policy"/> a <see cref="UpdatePolicy"/>, validando contra los sinónimos
    /// reconocidos (case-insensitive). Sin <see cref="Policy"/> el valor se deriva de
    /// <see cref="Mandatory"/> (comportamiento previo a este campo).
    /// Devuelve <c>false</c> cuando <see cref="Policy"/> trae un valor que no sabe leer: nunca aplica una
    /// retirada ni un bloqueo por defecto sin que se pida de forma explícita.
    /// </summary>
    public bool TryResolverPolitica(out UpdatePolicy politica)
    {
        // The default is set first so that a blank Policy falls back to Mandatory.
        politica = Mandatory ? UpdatePolicy.Obligatoria : UpdatePolicy.Opcional;
        if (string.IsNullOrWhiteSpace(Policy))
            return true;

        switch (Policy.Trim().ToLowerInvariant())
        {
            case "optional" or "opcional":
                politica = UpdatePolicy.Opcional;
                return true;
            case "mandatory" or "required" or "obligatoria":
                politica = UpdatePolicy.Obligatoria;
                return true;
            case "withdrawn" or "retired" or "retirada" or "yanked":
                politica = UpdatePolicy.Retirada;
                return true;
            case "blocked" or "held" or "bloqueada":
                politica = UpdatePolicy.Bloqueada;
                return true;
            default:
                // The out value still holds the Mandatory-based default; callers must check the
                // return value before using it.
                return false;
        }
    }

    /// <summary>
    /// Resuelve <see cref="HealthCheckMode"/>. Ausente/blanco equivale a estructural por compatibilidad
    /// con los manifiestos previos. <c>false</c> cuando trae un valor que este build no conoce.
    /// </summary>
    public bool TryResolverHealthCheck(out HealthCheckMode modo)
    {
        modo = ZalvaDex.Core.HealthCheckMode.Estructural;
        if (string.IsNullOrWhiteSpace(HealthCheckMode)) return true;

        switch (HealthCheckMode.Trim().ToLowerInvariant())
        {
            case "structural" or "estructural":
                modo = ZalvaDex.Core.HealthCheckMode.Estructural;
                return true;
            case "functional" or "funcional":
                modo = ZalvaDex.Core.HealthCheckMode.Funcional;
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Normaliza un feed <b>schema 1</b> al modelo del schema 2 (campos canónicos), con
    /// los campos antiguos como fallback de lectura. Sobre un schema 2 no toca nada.
    ///
    /// <para>El canal sale del canal local al que se pidió el feed (<paramref name="canalLocal"/>) y,
    /// si falta el producto, se deriva de ese canal cuando es conocido.</para>
    /// </summary>
    public LatestManifest Normalizado(string canalLocal)
    {
        // A missing schemaVersion reads as 0 and is treated as schema 1.
        if (SchemaVersion == 0) SchemaVersion = ManifestSchema.Legacy;
        // Schema 2 and unknown schemas return unchanged; the legacy fallbacks below apply only to
        // schema 1.
        if (SchemaVersion != ManifestSchema.Legacy) return this;

        PackageFile ??= ArchivoLegacy;
        PackageSha256 ??= Sha256Legacy;
        // A size of zero or less is treated as absent, because long has no null.
        if (PackageSize <= 0) PackageSize = TamanoBytesLegacy;
        // Either flag being true makes the update mandatory; the legacy flag never clears
        // Mandatory.
        if (!Mandatory) Mandatory = ObligatoriaLegacy;
        ReleaseNotes ??= NotasLegacy;

        // An unknown local channel leaves Product null rather than guessing one.
        if (Product is null)
            Product = UpdateChannel.EsConocido(canalLocal) ? UpdateChannel.Producto(canalLocal) : null;
        if (Channel is null)
            Channel = canalLocal;

        // Sin marca: comportamiento histórico. Fijar "estructural" aquí hace explícita la decisión.
        HealthCheckMode ??= "estructural";

        return this;
    }
}
