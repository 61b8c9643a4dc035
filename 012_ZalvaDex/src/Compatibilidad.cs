// Miembros de .NET 8 que el codigo del updater usa y que .NET Framework 4.8 (y Mono) no trae.
// Los bloques `extension` dejan intactas las llamadas del resto del proyecto.
using System.IO.Pipes;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

/// <summary>
/// Blocks like extension(Convert) add static members to the type itself; a block with a receiver,
/// like extension(StreamReader lector), adds instance members that are called on that object.
/// </summary>
internal static class Compatibilidad
{
    extension(Convert)
    {
        public static string ToHexString(byte[] datos) => ToHexString(datos, 0, datos.Length);

        // Writes two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF"; an inicio +
        // largo past the end of the array throws IndexOutOfRangeException.
        public static string ToHexString(byte[] datos, int inicio, int largo)
        {
            var sb = new System.Text.StringBuilder(largo * 2);
            for (var i = inicio; i < inicio + largo; i++) sb.Append(datos[i].ToString("X2"));
            return sb.ToString();
        }
    }

    extension(OperatingSystem)
    {
        // True only when the platform value is Win32NT.
        public static bool IsWindows() => Environment.OSVersion.Platform == PlatformID.Win32NT;
    }

    extension(Environment)
    {
        public static int ProcessId => System.Diagnostics.Process.GetCurrentProcess().Id;
    }

    extension(ArgumentNullException)
    {
        public static void ThrowIfNull(object argumento, string nombre = null)
        {
            if (argumento == null) throw new ArgumentNullException(nombre);
        }
    }

    extension(SHA256)
    {
        public static byte[] HashData(byte[] datos)
        {
            using var sha = SHA256.Create();
            return sha.ComputeHash(datos);
        }
    }

    extension(RandomNumberGenerator)
    {
        public static byte[] GetBytes(int cantidad)
        {
            var datos = new byte[cantidad];
            using var rng = RandomNumberGenerator.Create();
            rng.GetBytes(datos);
            return datos;
        }
    }

    extension(Path)
    {
        // Null or empty gives false. With '/' as the separator, only a leading '/' counts.
        // Otherwise, UNC prefixes and drive roots like C:\ or C:/ qualify, while C:foo or \foo do
        // not, because they depend on the current drive or directory.
        public static bool IsPathFullyQualified(string ruta)
        {
            if (string.IsNullOrEmpty(ruta)) return false;
            if (Path.DirectorySeparatorChar == '/') return ruta[0] == '/';
            return ruta.StartsWith(@"\\") || ruta.StartsWith("//")
                || (ruta.Length >= 3 && ruta[1] == ':' && (ruta[2] == '\\' || ruta[2] == '/'));
        }
    }

    extension(File)
    {
        /// <summary>Sin el Move atomico de .NET 8: con overwrite se borra el destino y se mueve.</summary>
        public static void Move(string origen, string destino, bool overwrite)
        {
            // With overwrite false, an existing destination makes File.Move throw IOException;
            // with overwrite true, the destination is deleted before the move begins.
            if (overwrite && File.Exists(destino)) File.Delete(destino);
            File.Move(origen, destino);
        }
    }

    extension(StreamReader lector)
    {
        // Races the read against the token: the registration completes a TaskCompletionSource on
        // cancel, and Task.WhenAny reports which of the two finished first.
        public async Task<string> ReadLineAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var lectura = lector.ReadLineAsync();
            var cancelada = new TaskCompletionSource<bool>();
            using (ct.Register(() => cancelada.TrySetResult(true)))
            {
                if (await Task.WhenAny(lectura, cancelada.Task).ConfigureAwait(false) != lectura)
                {
                    // The abandoned read keeps running; this continuation observes its exception
                    // if it faults, and any line it returns later is dropped.
                    _ = lectura.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                    throw new OperationCanceledException(ct);
                }
            }
            return await lectura.ConfigureAwait(false);
        }
    }

    extension(ECDsa ecdsa)
    {
        // Sets the key from the whole SubjectPublicKeyInfo, so leidos always equals spki.Length.
        public void ImportSubjectPublicKeyInfo(byte[] spki, out int leidos)
        {
            ComoBouncyCastle(ecdsa).Llave = PublicKeyFactory.CreateKey(spki);
            leidos = spki.Length;
        }

        public byte[] SignData(byte[] datos, HashAlgorithmName hash, DSASignatureFormat formato)
            => ecdsa.SignData(datos, ComoP1363(hash, formato));

        // Both overloads accept only the P1363 format, then reach this instance's HashData and
        // SignHash or VerifyHash through the framework overloads.
        public bool VerifyData(byte[] datos, byte[] firma, HashAlgorithmName hash, DSASignatureFormat formato)
            => ecdsa.VerifyData(datos, firma, ComoP1363(hash, formato));
    }

    /// <summary>En .NET Framework SignHash/VerifyHash ya usan r||s (IEEE P1363).</summary>
    private static HashAlgorithmName ComoP1363(HashAlgorithmName hash, DSASignatureFormat formato)
        => formato == DSASignatureFormat.IeeeP1363FixedFieldConcatenation
            ? hash
            : throw new NotSupportedException("Formato de firma no admitido: " + formato);

    /// <summary>
    /// Any ECDsa other than EcdsaBouncyCastle is rejected, since only that class has a settable
    /// key.
    /// </summary>
    private static EcdsaBouncyCastle ComoBouncyCastle(ECDsa ecdsa)
        => ecdsa as EcdsaBouncyCastle
           ?? throw new PlatformNotSupportedException("Solo EcdsaBouncyCastle importa SubjectPublicKeyInfo en .NET Framework.");
}

namespace System.Runtime.Versioning
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class SupportedOSPlatformAttribute : Attribute
    {
        public SupportedOSPlatformAttribute(string platformName) => PlatformName = platformName;
        public string PlatformName { get; }
    }
}

namespace System.Threading
{
    /// <summary>Temporizador de .NET 6: cada espera termina en el siguiente tic del periodo.</summary>
    internal sealed class PeriodicTimer : IDisposable
    {
        private readonly TimeSpan _periodo;
        /// <summary>
        /// Absolute time of the next tick; waits measure from it, so time spent between waits does
        /// not lengthen the period.
        /// </summary>
        private DateTime _proximoUtc;
        private readonly CancellationTokenSource _fin = new();

        public PeriodicTimer(TimeSpan periodo)
        {
            _periodo = periodo;
            _proximoUtc = DateTime.UtcNow + periodo;
        }

        /// <summary>
        /// A cancel from Dispose makes the wait return false, while a cancel from ct is not caught
        /// and propagates. If the tick time has already passed, it returns true without waiting.
        /// </summary>
        public async Task<bool> WaitForNextTickAsync(CancellationToken ct = default)
        {
            using var ambos = CancellationTokenSource.CreateLinkedTokenSource(ct, _fin.Token);
            var falta = _proximoUtc - DateTime.UtcNow;
            try
            {
                if (falta > TimeSpan.Zero) await Task.Delay(falta, ambos.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                return false;
            }
            var ahora = DateTime.UtcNow;
            // Advances one period, or restarts one period from now if that time has already
            // passed, which skips missed ticks. With a 10 s period and the next tick at t=20, a
            // wait at t=35 returns at once and sets the next tick to t=45.
            _proximoUtc = _proximoUtc + _periodo > ahora ? _proximoUtc + _periodo : ahora + _periodo;
            return true;
        }

        public void Dispose() => _fin.Cancel();
    }
}

namespace System.Security.Cryptography
{
    internal enum DSASignatureFormat
    {
        IeeeP1363FixedFieldConcatenation,
        Rfc3279DerSequence,
    }

    internal static class CryptographicOperations
    {
        public static bool FixedTimeEquals(byte[] a, byte[] b)
        {
            // Unequal lengths return early, and equal lengths are always scanned in full. For
            // {1,2} and {1,3}, the OR of the XORs ends at 1, so the result is false.
            if (a.Length != b.Length) return false;
            var diferencia = 0;
            for (var i = 0; i < a.Length; i++) diferencia |= a[i] ^ b[i];
            return diferencia == 0;
        }
    }

    /// <summary>
    /// ECDSA sobre BouncyCastle: <c>ECDsa.Create()</c> no esta implementado en Mono. Firma y verifica
    /// en el mismo formato r||s de 32+32 bytes (P-256) que ECDsaCng.
    /// </summary>
    public sealed class EcdsaBouncyCastle : ECDsa
    {
        public EcdsaBouncyCastle(AsymmetricKeyParameter llave = null) => Llave = llave;

        internal AsymmetricKeyParameter Llave { get; set; }

        /// <summary>
        /// Field size in bytes, rounded up: 256 bits gives 32, and 521 bits gives 65 plus 1 for the
        /// remainder, which is 66.
        /// </summary>
        private int BytesCampo => ((ECKeyParameters)Llave).Parameters.Curve.FieldSize / 8 + (((ECKeyParameters)Llave).Parameters.Curve.FieldSize % 8 == 0 ? 0 : 1);

        public override byte[] SignHash(byte[] hash)
        {
            // The nonce comes from HMAC-SHA256 over the key and hash, so the same key and hash
            // always give the same signature; a key that is not private fails the cast.
            var firmante = new ECDsaSigner(new HMacDsaKCalculator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest()));
            firmante.Init(true, (ECPrivateKeyParameters)Llave);
            var rs = firmante.GenerateSignature(hash);
            var n = BytesCampo;
            var firma = new byte[2 * n];
            // r and s are right-aligned in their n-byte halves, so a 31-byte r on P-256 lands at
            // offset 1 and leaves a leading zero byte.
            rs[0].ToByteArrayUnsigned().CopyTo(firma, n - rs[0].ToByteArrayUnsigned().Length);
            rs[1].ToByteArrayUnsigned().CopyTo(firma, 2 * n - rs[1].ToByteArrayUnsigned().Length);
            return firma;
        }

        public override bool VerifyHash(byte[] hash, byte[] firma)
        {
            var publica = Llave as ECPublicKeyParameters
                ?? throw new CryptographicException("No hay llave publica importada.");
            var n = BytesCampo;
            // A signature of the wrong length yields false instead of an exception; each half is
            // read as an unsigned big-endian number.
            if (firma == null || firma.Length != 2 * n) return false;
            var verificador = new ECDsaSigner();
            verificador.Init(false, publica);
            return verificador.VerifySignature(hash,
                new BigInteger(1, firma, 0, n), new BigInteger(1, firma, n, n));
        }

        protected override byte[] HashData(byte[] datos, int inicio, int largo, HashAlgorithmName hash)
        {
            if (hash != HashAlgorithmName.SHA256) throw new NotSupportedException(hash.Name);
            using var sha = SHA256.Create();
            return sha.ComputeHash(datos, inicio, largo);
        }

        protected override byte[] HashData(Stream datos, HashAlgorithmName hash)
        {
            if (hash != HashAlgorithmName.SHA256) throw new NotSupportedException(hash.Name);
            using var sha = SHA256.Create();
            return sha.ComputeHash(datos);
        }

        public override string SignatureAlgorithm => "ECDsa";
        public override string KeyExchangeAlgorithm => null;
        public override int KeySize { get => BytesCampo * 8; set { } }
        public override void FromXmlString(string xml) => throw new NotSupportedException();
        public override string ToXmlString(bool incluirPrivados) => throw new NotSupportedException();
    }
}

namespace System.IO.Pipes
{
    /// <summary>
    /// <c>NamedPipeServerStreamAcl</c> de .NET 5+. Fuera de Windows Mono no admite ACL en pipes:
    /// alli el pipe se crea sin ellas.
    /// </summary>
    internal static class NamedPipeServerStreamAcl
    {
        /// <summary>
        /// IsWindows here is the extension above; on other platforms, pipeSecurity is accepted but
        /// not passed on.
        /// </summary>
        public static NamedPipeServerStream Create(string pipeName, PipeDirection direction,
            int maxNumberOfServerInstances, PipeTransmissionMode transmissionMode, PipeOptions options,
            int inBufferSize, int outBufferSize, PipeSecurity pipeSecurity)
            => OperatingSystem.IsWindows()
                ? new NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, transmissionMode,
                    options, inBufferSize, outBufferSize, pipeSecurity)
                : new NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, transmissionMode,
                    options, inBufferSize, outBufferSize);
    }
}
