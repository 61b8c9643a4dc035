/*
 * Checks a file's Authenticode signature through WinVerifyTrust and then pins the signing
 * certificate to a caller-supplied list of thumbprints. Verificar first checks that the file
 * exists, then calls VerificarConfianza, which runs a verify call followed by a close call. Only
 * when that returns success does Verificar read the signer certificate and compare its thumbprint.
 * Each failure comes back as a Resultado with Valido false and a message in Detalle, instead of an
 * exception. The class is marked Windows-only because it depends on wintrust.dll.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;

namespace ZalvaDex.Core;

[SupportedOSPlatform("windows")]
public static class AuthenticodeVerifier
{
    /// <summary>
    /// Huella is filled only once a thumbprint has been read, and Valido is true only when that
    /// thumbprint is in the accepted list.
    /// </summary>
    public sealed class Resultado
    {
        public bool Valido { get; init; }
        public string? Archivo { get; init; }
        public string? Huella { get; init; }
        public string? Detalle { get; init; }
    }

    [DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WINTRUST_DATA
    {
        /// <summary>
        /// Set to the marshalled size before the call, as WinVerifyTrust requires.
        /// </summary>
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        /// <summary>
        /// Filled in by the verify call and handed back unchanged to the close call so the state
        /// can be released.
        /// </summary>
        public IntPtr hWVTStateData;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string? pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WINTRUST_FILE_INFO
    {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }

    /// <summary>
    /// Passed as pgActionID to both the verify call and the close call.
    /// </summary>
    private static readonly Guid AccionVerificarV2 = new("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
    private const uint WTD_UI_NONE = 2;
    /// <summary>
    /// No revocation check is made, so a revoked certificate is not rejected on that ground here.
    /// </summary>
    private const uint WTD_REVOKE_NONE = 0;
    private const uint WTD_CHOICE_FILE = 1;
    private const uint WTD_STATEACTION_VERIFY = 1;
    private const uint WTD_STATEACTION_CLOSE = 2;
    /// <summary>
    /// Limits URL retrieval to the local cache, so verification does not wait on the network.
    /// </summary>
    private const uint WTD_CACHE_ONLY_URL_RETRIEVAL = 0x00001000;
    private const int ERROR_SUCCESS = 0;

    public static Resultado Verificar(string rutaArchivo, IReadOnlyList<string>? huellasAceptadas)
    {
        // Checked first so that a missing file gets its own message rather than a WinVerifyTrust
        // status.
        if (!File.Exists(rutaArchivo))
            return new Resultado { Valido = false, Archivo = rutaArchivo, Detalle = "El archivo no existe." };

        var estado = VerificarConfianza(rutaArchivo);
        if (estado != ERROR_SUCCESS)
            return new Resultado { Valido = false, Archivo = rutaArchivo, Detalle = DescribirEstado(estado) };

        string huella;
        try
        {
            // The certificate comes from the file's embedded signature; any exception here becomes
            // a failed Resultado.
            using var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(rutaArchivo));
            // Spaces are stripped and the value is uppercased. A null thumbprint becomes empty and
            // is caught by the next check.
            huella = cert.Thumbprint?.Replace(" ", string.Empty).ToUpperInvariant() ?? string.Empty;
        }
        catch (Exception ex)
        {
            return new Resultado { Valido = false, Archivo = rutaArchivo, Detalle = "No se pudo leer el certificado de firma: " + ex.Message };
        }

        if (string.IsNullOrWhiteSpace(huella))
            return new Resultado { Valido = false, Archivo = rutaArchivo, Detalle = "El archivo esta firmado pero no se obtuvo la huella del certificado." };

        // A null list rejects every file. Each entry has its spaces removed and is compared
        // case-insensitively, so "b1 42..." matches "B142...". Null entries never match.
        var aceptada = huellasAceptadas is not null && huellasAceptadas.Any(h =>
            string.Equals(h?.Replace(" ", string.Empty), huella, StringComparison.OrdinalIgnoreCase));

        return new Resultado
        {
            Valido = aceptada,
            Archivo = rutaArchivo,
            Huella = huella,
            Detalle = aceptada ? "Firma Authenticode valida." : $"Firmado con un certificado no reconocido (huella {huella})."
        };
    }

    /// <summary>
    /// Returns the raw WinVerifyTrust status, where 0 means the signature and its chain were
    /// accepted.
    /// </summary>
    private static int VerificarConfianza(string rutaArchivo)
    {
        var fileInfo = new WINTRUST_FILE_INFO
        {
            cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(),
            pcwszFilePath = rutaArchivo,
            hFile = IntPtr.Zero,
            pgKnownSubject = IntPtr.Zero
        };

        // pFile is an IntPtr, so the file info must be copied into unmanaged memory that stays
        // alive for both calls.
        var fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<WINTRUST_FILE_INFO>());
        try
        {
            // fDeleteOld is false because the block is newly allocated and holds no previous
            // strings.
            Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);

            var data = new WINTRUST_DATA
            {
                cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                pPolicyCallbackData = IntPtr.Zero,
                pSIPClientData = IntPtr.Zero,
                dwUIChoice = WTD_UI_NONE,
                fdwRevocationChecks = WTD_REVOKE_NONE,
                dwUnionChoice = WTD_CHOICE_FILE,
                pFile = fileInfoPtr,
                dwStateAction = WTD_STATEACTION_VERIFY,
                hWVTStateData = IntPtr.Zero,
                pwszURLReference = null,
                dwProvFlags = WTD_CACHE_ONLY_URL_RETRIEVAL,
                dwUIContext = 0,
                pSignatureSettings = IntPtr.Zero
            };

            var accion = AccionVerificarV2;
            var resultado = WinVerifyTrust(IntPtr.Zero, ref accion, ref data);

            // The close call releases the state opened by the verify call. Its own result is
            // ignored, and only the first status is returned.
            data.dwStateAction = WTD_STATEACTION_CLOSE;
            WinVerifyTrust(IntPtr.Zero, ref accion, ref data);

            return resultado;
        }
        finally
        {
            // Frees the path string marshalled by StructureToPtr before the block itself is freed.
            Marshal.DestroyStructure<WINTRUST_FILE_INFO>(fileInfoPtr);
            Marshal.FreeHGlobal(fileInfoPtr);
        }
    }

    /// <summary>
    /// The status is cast to uint so the hex literals can match. For example, -2146762496 becomes
    /// 0x800B0100. Unknown codes are shown as eight hex digits.
    /// </summary>
    private static string DescribirEstado(int estado) => (uint)estado switch
    {
        0x800B0100 => "El archivo no tiene firma Authenticode.",
        0x800B0101 => "El certificado de firma esta vencido y no hay sello de tiempo valido.",
        0x800B0109 => "La cadena del certificado termina en una raiz no confiable.",
        0x80096010 => "La firma no corresponde al contenido del archivo: fue alterado.",
        0x800B0111 => "El certificado de firma esta explicitamente marcado como no confiable.",
        _ => $"WinVerifyTrust rechazo el archivo (0x{estado:X8})."
    };
}
