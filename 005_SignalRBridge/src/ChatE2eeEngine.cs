/*
 * Implements end-to-end chat encryption over P-256 and AES-256-GCM. Key pairs travel as PKCS#8
 * private keys and 91-byte SPKI public keys. An ECDH secret Z between one side's private key and
 * the other's public key is hashed into an IKM, and HKDF-SHA256 expands it into a key-encryption
 * key bound to company, conversation and key version. That KEK wraps a random 32-byte conversation
 * key for one destination device (Envolver/Desenvolver), and the conversation key seals each
 * message body into a text envelope (CifrarCuerpo/DescifrarCuerpo). Both levels share
 * Sellar/Abrir, and validation failures are raised mostly as ChatE2eeException carrying a short
 * code.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace SignalRBridge
{
    /// <summary>
    /// Excepcion tipada del motor E2E. Todos los lanzamientos de
    /// <see cref="ChatE2eeEngine"/> usan este tipo, asi el manejo de errores
    /// de cifrado se basa en el codigo y no en texto.
    /// </summary>
    public sealed class ChatE2eeException : Exception
    {
        /// <summary>
        /// Finds a code embedded in any exception message as "[e2ee:code]"; for example a message
        /// ending in "[e2ee:autenticacion_fallida]" yields "autenticacion_fallida", and only
        /// lowercase letters, digits and underscores are captured.
        /// </summary>
        static readonly Regex CodigoServidor =
            new Regex("\\[e2ee:([a-z0-9_]+)\\]", RegexOptions.CultureInvariant);

        public string Codigo { get; }

        public ChatE2eeException(string codigo, string mensaje, Exception interna = null)
            : base(mensaje, interna)
        {
            // A null code becomes "error", so Codigo is never null.
            Codigo = codigo ?? "error";
        }

        /// <summary>
        /// Walks the exception and then each InnerException, outermost first; the first
        /// ChatE2eeException returns its Codigo, otherwise the first message carrying the bracket
        /// tag returns the tag, and null comes back when neither is found or ex is null.
        /// </summary>
        public static string CodigoDe(Exception ex)
        {
            for (var actual = ex; actual != null; actual = actual.InnerException)
            {
                var propia = actual as ChatE2eeException;
                if (propia != null)
                    return propia.Codigo;
                var coincidencia = CodigoServidor.Match(actual.Message ?? string.Empty);
                if (coincidencia.Success)
                    return coincidencia.Groups[1].Value;
            }
            return null;
        }
    }

    /// <summary>
    /// Holds what GenerarPar produces: the DER private key, the SPKI derived from it, and the
    /// fingerprint of that SPKI.
    /// </summary>
    public sealed class ChatE2eeParClaves
    {
        public byte[] Pkcs8 { get; set; }
        public byte[] Spki { get; set; }
        /// <summary>
        /// Lowercase hex SHA-256 of Spki, 64 characters, as computed by Huella.
        /// </summary>
        public string Huella { get; set; }
    }

    /// <summary>
    /// Motor E2E de chat en C#: curva P-256 (ECDH), HKDF-SHA256 y AES-256-GCM,
    /// todo con BouncyCastle.
    ///
    /// - HKDF segun RFC 5869 con SHA-256.
    /// - IKM = SHA-256(Z) (32 bytes). Se hace a mano porque CalculateAgreement
    ///   devuelve solo el secreto compartido.
    /// - Base64url swap exacto (+ -> -, / -> _), sin relleno.
    /// </summary>
    // Motor. Sin estado mutable: lo seguro para llamar en paralelo.
    public static class ChatE2eeEngine
    {
        public const string Alg = "P256-ECDH-v1";
        public const string Salt = "bradaren-chat-e2e-v1";
        public const string PrefijoAad = "bradaren-chat-e2e-v1";
        public const string PrefijoSobre = "$e2e$1$";
        public const string PrefijoSobreLaxo = "$e2e$";
        public const int MaxSobreLen = 12000;
        public const int MaxTextoLen = 2000;
        public const int LargoSpki = 91;
        public const int LargoWrap = 60;
        public const int LargoClave = 32;
        public const int LargoNonce = 12;
        public const int LargoTag = 16;

        /// <summary>
        /// Fixed 27-byte header that every accepted public key must start with; adding the 64 bytes
        /// of the X and Y coordinates gives LargoSpki, 27 + 64 = 91, so only one exact encoding is
        /// accepted.
        /// </summary>
        static readonly byte[] PrefijoSpkiP256 = Hex("3059301306072a8648ce3d020106082a8648ce3d03010703420004");
        /// <summary>
        /// Envelope grammar: a version of 1 to 9 digits with no leading zero, which always fits an
        /// int, then a body made only of base64url characters with no padding; for example
        /// "$e2e$1$3$AbC-_x" carries version 3.
        /// </summary>
        static readonly Regex SobreEstricto =
            new Regex("^\\$e2e\\$1\\$([1-9][0-9]{0,8})\\$([A-Za-z0-9_-]+)$", RegexOptions.CultureInvariant);
        /// <summary>
        /// Message ids are 16 to 64 characters long and must start with a letter or digit.
        /// </summary>
        static readonly Regex ClientMsgIdValido =
            new Regex("^[A-Za-z0-9][A-Za-z0-9._:-]{15,63}$", RegexOptions.CultureInvariant);
        static readonly Regex DeviceIdValido =
            new Regex("^[a-zA-Z0-9._:-]{8,128}$", RegexOptions.CultureInvariant);
        /// <summary>
        /// Shared across threads; Aleatorio serialises access to it with a lock.
        /// </summary>
        static readonly RandomNumberGenerator Csprng = RandomNumberGenerator.Create();

        public static ChatE2eeParClaves GenerarPar()
        {
            // Generates a fresh P-256 key pair; only the private part is kept, and the public SPKI
            // is rebuilt from it so a generated pair and a stored PKCS#8 always yield identical
            // SPKI bytes.
            var generador = new ECKeyPairGenerator("ECDH");
            generador.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            var pkcs8 = PrivateKeyInfoFactory.CreatePrivateKeyInfo(generador.GenerateKeyPair().Private).GetDerEncoded();
            var spki = SpkiDesdePkcs8(pkcs8);
            return new ChatE2eeParClaves
            {
                Pkcs8 = pkcs8,
                Spki = spki,
                Huella = Huella(spki),
            };
        }

        public static byte[] SpkiDesdePkcs8(byte[] pkcs8)
        {
            var privada = LeerPrivada(pkcs8);
            // Recomputes the public point Q = G·d; Normalize converts it to affine coordinates,
            // which the uncompressed encoding (one leading byte plus 32-byte X and 32-byte Y, 65
            // in total) requires.
            var punto = privada.Parameters.G.Multiply(privada.D).Normalize().GetEncoded(false);
            if (punto.Length != 65)
                throw new ChatE2eeException("clave_invalida", "Punto P-256 inesperado.");
            // Drops the leading byte of the encoded point and appends the 64 coordinate bytes to
            // the fixed header.
            return Arrays.Concatenate(PrefijoSpkiP256, Arrays.CopyOfRange(punto, 1, 65));
        }

        /// <summary>
        /// The fingerprint covers the whole SPKI, header included; a null argument throws
        /// ArgumentNullException rather than ChatE2eeException.
        /// </summary>
        public static string Huella(byte[] spki)
        {
            if (spki == null)
                throw new ArgumentNullException(nameof(spki));
            using (var sha = SHA256.Create())
                return ToHex(sha.ComputeHash(spki));
        }

        /// <summary>
        /// Display form only: trims, uppercases and inserts a space every four characters, so
        /// "ab12cd34" becomes "AB12 CD34"; blank input gives an empty string and the content is not
        /// checked to be hex.
        /// </summary>
        public static string HuellaVisible(string huella)
        {
            if (string.IsNullOrWhiteSpace(huella))
                return string.Empty;
            var limpia = huella.Trim().ToUpperInvariant();
            var sb = new StringBuilder(limpia.Length + limpia.Length / 4);
            for (int i = 0; i < limpia.Length; i++)
            {
                if (i > 0 && i % 4 == 0)
                    sb.Append(' ');
                sb.Append(limpia[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Non-throwing counterpart of LeerPublica: cheap length and header checks run first, then
        /// a full parse, whose failure of any kind maps to false.
        /// </summary>
        public static bool SpkiValida(byte[] spki)
        {
            if (spki == null || spki.Length != LargoSpki)
                return false;
            for (int i = 0; i < PrefijoSpkiP256.Length; i++)
            {
                if (spki[i] != PrefijoSpkiP256[i])
                    return false;
            }
            try
            {
                LeerPublica(spki);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Expects standard Base64 here, not base64url; any decode failure or invalid key gives
        /// false.
        /// </summary>
        public static bool HuellaCoincide(string spkiBase64, string huella)
        {
            if (string.IsNullOrWhiteSpace(spkiBase64) || string.IsNullOrWhiteSpace(huella))
                return false;
            byte[] spki;
            try
            {
                spki = Convert.FromBase64String(spkiBase64);
            }
            catch
            {
                return false;
            }
            // The comparison is ordinal after trimming, so the fingerprint must be in the
            // lowercase form Huella produces; the uppercase spaced HuellaVisible form never
            // matches.
            return SpkiValida(spki) && string.Equals(Huella(spki), huella.Trim(), StringComparison.Ordinal);
        }

        public static bool DeviceIdEsValido(string deviceId) =>
            !string.IsNullOrEmpty(deviceId) && DeviceIdValido.IsMatch(deviceId);

        public static bool ClientMsgIdEsValido(string clientMsgId) =>
            !string.IsNullOrEmpty(clientMsgId) && ClientMsgIdValido.IsMatch(clientMsgId);

        /// <summary>
        /// Raw ECDH result, left-padded to 32 bytes so a secret with leading zero bytes keeps its
        /// length; SecretoZ(a, B) equals SecretoZ(b, A), which lets both ends derive the same keys.
        /// </summary>
        public static byte[] SecretoZ(byte[] pkcs8Privada, byte[] spkiPublica)
        {
            var privada = LeerPrivada(pkcs8Privada);
            var publica = LeerPublica(spkiPublica);
            var acuerdo = new ECDHBasicAgreement();
            acuerdo.Init(privada);
            return BigIntegers.AsUnsignedByteArray(LargoClave, acuerdo.CalculateAgreement(publica));
        }

        /// <summary>
        /// Z is zeroed in the finally block even when hashing throws, so only the hashed IKM leaves
        /// this method.
        /// </summary>
        public static byte[] Ikm(byte[] pkcs8Privada, byte[] spkiPublica)
        {
            var z = SecretoZ(pkcs8Privada, spkiPublica);
            try
            {
                using (var sha = SHA256.Create())
                    return sha.ComputeHash(z);
            }
            finally
            {
                Array.Clear(z, 0, z.Length);
            }
        }

        /// <summary>
        /// For codEmpresa 7, convId "c1" and version 2 this yields "wrap|7|c1|2", so each company,
        /// conversation and version gets an unrelated KEK.
        /// </summary>
        public static string InfoWrap(int codEmpresa, string convId, int version) =>
            "wrap|" + codEmpresa.ToString(CultureInfo.InvariantCulture) + "|" + convId + "|"
            + version.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Checks the context before deriving; salt is the fixed Salt constant and the output is
        /// always 32 bytes.
        /// </summary>
        public static byte[] Kek(byte[] ikm, int codEmpresa, string convId, int version)
        {
            ValidarContexto(codEmpresa, convId, version);
            var hkdf = new HkdfBytesGenerator(new Sha256Digest());
            hkdf.Init(new HkdfParameters(ikm, Utf8(Salt), Utf8(InfoWrap(codEmpresa, convId, version))));
            var kek = new byte[LargoClave];
            hkdf.GenerateBytes(kek, 0, kek.Length);
            return kek;
        }

        /// <summary>
        /// Wraps with the sender's private key and the destination's public key; the result is a
        /// 12-byte nonce, 32 encrypted bytes and a 16-byte tag, 60 bytes in total, matching
        /// LargoWrap. The destination device id is the AAD, so a wrap made for one device fails
        /// authentication on any other. A null nonce draws a random one.
        /// </summary>
        public static byte[] Envolver(byte[] pkcs8Emisor, byte[] spkiDestino, int codEmpresa, string convId, int version,
            string deviceIdDestino, byte[] claveConversacion, byte[] nonce = null)
        {
            if (claveConversacion == null || claveConversacion.Length != LargoClave)
                throw new ChatE2eeException("wrap_invalido", "La clave de conversacion debe medir 32 bytes.");
            if (string.IsNullOrEmpty(deviceIdDestino))
                throw new ChatE2eeException("destino_invalido", "Destino sin deviceId.");
            var ikm = Ikm(pkcs8Emisor, spkiDestino);
            var kek = Kek(ikm, codEmpresa, convId, version);
            try
            {
                return Sellar(kek, nonce ?? Aleatorio(LargoNonce), claveConversacion, Utf8(deviceIdDestino));
            }
            finally
            {
                Array.Clear(ikm, 0, ikm.Length);
                Array.Clear(kek, 0, kek.Length);
            }
        }

        /// <summary>
        /// Mirror of Envolver using the destination's private key and the sender's public key,
        /// which give the same ECDH secret and therefore the same KEK. A null device id is treated
        /// as empty, which fails authentication against any wrap, because Envolver rejects empty
        /// ids.
        /// </summary>
        public static byte[] Desenvolver(byte[] pkcs8Destino, byte[] spkiEmisor, int codEmpresa, string convId, int version,
            string deviceIdDestino, byte[] wrap)
        {
            if (wrap == null || wrap.Length != LargoWrap)
                throw new ChatE2eeException("wrap_invalido", "La clave envuelta no mide 60 bytes.");
            var ikm = Ikm(pkcs8Destino, spkiEmisor);
            var kek = Kek(ikm, codEmpresa, convId, version);
            try
            {
                var clave = Abrir(kek, wrap, Utf8(deviceIdDestino ?? string.Empty));
                if (clave.Length != LargoClave)
                    throw new ChatE2eeException("wrap_invalido", "Clave de conversacion de largo inesperado.");
                return clave;
            }
            finally
            {
                Array.Clear(ikm, 0, ikm.Length);
                Array.Clear(kek, 0, kek.Length);
            }
        }

        /// <summary>
        /// Binds each body to conversation, version, sender and message id; for example convId
        /// "c1", version 3, sender "u42" and id M give PrefijoAad + "|c1|3|u42|" + M, so an
        /// envelope moved to another message or sender fails authentication.
        /// </summary>
        public static string AadCuerpo(string convId, int version, string remitenteId, string clientMsgId) =>
            PrefijoAad + "|" + convId + "|" + version.ToString(CultureInfo.InvariantCulture) + "|" + remitenteId + "|" + clientMsgId;

        public static byte[] NuevaClaveConversacion() => Aleatorio(LargoClave);

        /// <summary>
        /// Checks key, text, sender and message id in that order, then reuses ValidarContexto with
        /// a placeholder company code of 1 so that only convId and version are really checked.
        /// </summary>
        public static string CifrarCuerpo(byte[] claveConversacion, string convId, int version, string remitenteId,
            string clientMsgId, string texto, byte[] nonce = null)
        {
            if (claveConversacion == null || claveConversacion.Length != LargoClave)
                throw new ChatE2eeException("clave_invalida", "Clave de conversacion invalida.");
            if (string.IsNullOrEmpty(texto))
                throw new ChatE2eeException("texto_vacio", "Un mensaje sin texto no se cifra.");
            if (texto.Length > MaxTextoLen)
                throw new ChatE2eeException("texto_excede",
                    "El mensaje supera los " + MaxTextoLen.ToString(CultureInfo.InvariantCulture) + " caracteres.");
            if (string.IsNullOrEmpty(remitenteId))
                throw new ChatE2eeException("remitente_desconocido", "Falta el remitente para cifrar.");
            if (!ClientMsgIdEsValido(clientMsgId))
                throw new ChatE2eeException("client_msg_id_invalido", "Identificador de mensaje invalido para cifrar.");
            ValidarContexto(1, convId, version);

            var blob = Sellar(claveConversacion, nonce ?? Aleatorio(LargoNonce), Utf8(texto),
                Utf8(AadCuerpo(convId, version, remitenteId, clientMsgId)));
            // Envelope is PrefijoSobre, the version, "$" and base64url of nonce, ciphertext and
            // tag; a 2000-character ASCII text gives a 2028-byte blob and 2704 encoded characters.
            var sobre = PrefijoSobre + version.ToString(CultureInfo.InvariantCulture) + "$" + Base64UrlCodificar(blob);
            if (sobre.Length > MaxSobreLen)
                throw new ChatE2eeException("sobre_excede", "El mensaje cifrado supera el maximo permitido.");
            return sobre;
        }

        /// <summary>
        /// Parses the envelope before anything else, then requires its version to equal the
        /// caller's. Null sender or message id become empty strings in the AAD, so they end in
        /// autenticacion_fallida rather than a null error.
        /// </summary>
        public static string DescifrarCuerpo(byte[] claveConversacion, string convId, int version, string remitenteId,
            string clientMsgId, string sobre)
        {
            int versionSobre;
            byte[] blob;
            if (!TryParseSobre(sobre, out versionSobre, out blob))
                throw new ChatE2eeException("sobre_invalido", "Sobre con formato invalido.");
            if (versionSobre != version)
                throw new ChatE2eeException("version_distinta", "El sobre es de otra version de clave.");
            if (claveConversacion == null || claveConversacion.Length != LargoClave)
                throw new ChatE2eeException("clave_invalida", "Clave de conversacion invalida.");

            var claro = Abrir(claveConversacion, blob,
                Utf8(AadCuerpo(convId, version, remitenteId ?? string.Empty, clientMsgId ?? string.Empty)));
            try
            {
                // The strict decoder throws on invalid UTF-8; its DecoderFallbackException derives
                // from ArgumentException, which the catch below relies on.
                return new UTF8Encoding(false, true).GetString(claro);
            }
            catch (ArgumentException ex)
            {
                throw new ChatE2eeException("sobre_invalido", "El texto descifrado no es UTF-8.", ex);
            }
        }

        /// <summary>
        /// Resets both outputs first so callers never see partial results on false. The length
        /// limit is checked before the regex runs. NumberStyles.None accepts digits only.
        /// </summary>
        public static bool TryParseSobre(string sobre, out int version, out byte[] blob)
        {
            version = 0;
            blob = null;
            if (string.IsNullOrEmpty(sobre) || sobre.Length > MaxSobreLen)
                return false;
            var coincidencia = SobreEstricto.Match(sobre);
            if (!coincidencia.Success)
                return false;
            if (!int.TryParse(coincidencia.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out version))
                return false;
            if (!Base64UrlTryDecodificar(coincidencia.Groups[2].Value, out blob))
                return false;
            // At least 29 bytes are required: 12 of nonce, 16 of tag and at least one ciphertext
            // byte, since CifrarCuerpo never encrypts empty text.
            if (blob.Length < LargoNonce + LargoTag + 1)
            {
                blob = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loose test on the prefix alone, so it also matches texts that TryParseSobre rejects.
        /// </summary>
        public static bool PareceSobre(string texto) =>
            texto != null && texto.StartsWith(PrefijoSobreLaxo, StringComparison.Ordinal);

        /// <summary>
        /// AES-GCM with a 128-bit tag; the result is nonce, ciphertext and tag, so its length is 12
        /// + plaintext + 16. Each nonce must be unique per key, which the random default provides.
        /// </summary>
        static byte[] Sellar(byte[] clave, byte[] nonce, byte[] claro, byte[] aad)
        {
            if (nonce == null || nonce.Length != LargoNonce)
                throw new ChatE2eeException("nonce_invalido", "El nonce debe medir 12 bytes.");
            var gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(true, new AeadParameters(new KeyParameter(clave), LargoTag * 8, nonce, aad));
            var salida = new byte[gcm.GetOutputSize(claro.Length)];
            var largo = gcm.ProcessBytes(claro, 0, claro.Length, salida, 0);
            largo += gcm.DoFinal(salida, largo);
            return Arrays.Concatenate(nonce, Arrays.CopyOfRange(salida, 0, largo));
        }

        /// <summary>
        /// Accepts 28 bytes minimum at this level, an empty plaintext. The nonce is read from the
        /// first 12 bytes, and a tag mismatch surfaces from DoFinal as InvalidCipherTextException,
        /// mapped to autenticacion_fallida so callers see no plaintext.
        /// </summary>
        static byte[] Abrir(byte[] clave, byte[] blob, byte[] aad)
        {
            if (blob == null || blob.Length < LargoNonce + LargoTag)
                throw new ChatE2eeException("sobre_invalido", "Datos cifrados demasiado cortos.");
            var nonce = Arrays.CopyOfRange(blob, 0, LargoNonce);
            var gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(false, new AeadParameters(new KeyParameter(clave), LargoTag * 8, nonce, aad));
            var salida = new byte[gcm.GetOutputSize(blob.Length - LargoNonce)];
            try
            {
                var largo = gcm.ProcessBytes(blob, LargoNonce, blob.Length - LargoNonce, salida, 0);
                largo += gcm.DoFinal(salida, largo);
                return Arrays.CopyOfRange(salida, 0, largo);
            }
            catch (InvalidCipherTextException ex)
            {
                throw new ChatE2eeException("autenticacion_fallida", "No se pudo descifrar: autenticacion fallida.", ex);
            }
        }

        /// <summary>
        /// Any parse failure becomes clave_invalida with the original as inner exception; only EC
        /// keys whose field size is 256 bits are returned.
        /// </summary>
        static ECPrivateKeyParameters LeerPrivada(byte[] pkcs8)
        {
            if (pkcs8 == null || pkcs8.Length == 0)
                throw new ChatE2eeException("clave_invalida", "Falta la clave privada.");
            AsymmetricKeyParameter clave;
            try
            {
                clave = PrivateKeyFactory.CreateKey(pkcs8);
            }
            catch (Exception ex)
            {
                throw new ChatE2eeException("clave_invalida", "Clave privada ilegible.", ex);
            }
            var privada = clave as ECPrivateKeyParameters;
            if (privada == null || privada.Parameters.Curve.FieldSize != 256)
                throw new ChatE2eeException("clave_invalida", "La clave privada no es P-256.");
            return privada;
        }

        /// <summary>
        /// Throwing counterpart of SpkiValida. Its own ChatE2eeException is rethrown untouched so
        /// it is not wrapped a second time by the generic catch.
        /// </summary>
        static ECPublicKeyParameters LeerPublica(byte[] spki)
        {
            if (spki == null || spki.Length != LargoSpki)
                throw new ChatE2eeException("clave_invalida", "La clave publica no mide 91 bytes.");
            for (int i = 0; i < PrefijoSpkiP256.Length; i++)
            {
                if (spki[i] != PrefijoSpkiP256[i])
                    throw new ChatE2eeException("clave_invalida", "La clave publica no es P-256 sin comprimir.");
            }
            try
            {
                var publica = PublicKeyFactory.CreateKey(spki) as ECPublicKeyParameters;
                if (publica == null)
                    throw new ChatE2eeException("clave_invalida", "La clave publica no es EC.");
                return publica;
            }
            catch (ChatE2eeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ChatE2eeException("clave_invalida", "Clave publica invalida.", ex);
            }
        }

        static void ValidarContexto(int codEmpresa, string convId, int version)
        {
            if (codEmpresa <= 0)
                throw new ChatE2eeException("contexto_invalido", "CodEmpresa invalido.");
            if (string.IsNullOrEmpty(convId))
                throw new ChatE2eeException("contexto_invalido", "ConvId vacio.");
            // The upper bound equals the largest version the envelope regex can carry, nine
            // digits.
            if (version < 1 || version > 999999999)
                throw new ChatE2eeException("contexto_invalido", "Version fuera de rango.");
        }

        public static byte[] Aleatorio(int largo)
        {
            var datos = new byte[largo];
            lock (Csprng)
                Csprng.GetBytes(datos);
            return datos;
        }

        /// <summary>
        /// Null becomes an empty byte array; no byte-order mark is emitted.
        /// </summary>
        static byte[] Utf8(string s) => new UTF8Encoding(false).GetBytes(s ?? string.Empty);

        /// <summary>
        /// Base64 with padding removed and "+" and "/" swapped for "-" and "_"; "ab+/==" becomes
        /// "ab-_".
        /// </summary>
        public static string Base64UrlCodificar(byte[] datos) =>
            Convert.ToBase64String(datos).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Only base64url characters are accepted. A length with remainder 1 modulo 4 can never be
        /// valid unpadded Base64. Padding is restored before decoding: length 6 gets two "=",
        /// length 7 gets one.
        /// </summary>
        public static bool Base64UrlTryDecodificar(string texto, out byte[] datos)
        {
            datos = null;
            if (string.IsNullOrEmpty(texto) || texto.Length % 4 == 1)
                return false;
            foreach (var ch in texto)
            {
                var valido = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')
                    || ch == '-' || ch == '_';
                if (!valido)
                    return false;
            }
            var estandar = texto.Replace('-', '+').Replace('_', '/');
            estandar += new string('=', (4 - estandar.Length % 4) % 4);
            try
            {
                datos = Convert.FromBase64String(estandar);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Two lowercase hex digits per byte, the form Huella relies on.
        /// </summary>
        public static string ToHex(byte[] datos)
        {
            var sb = new StringBuilder(datos.Length * 2);
            foreach (var b in datos)
                sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>
        /// Odd length throws ArgumentException; non-hex digits throw from byte.Parse.
        /// </summary>
        public static byte[] Hex(string hex)
        {
            if (hex == null || hex.Length % 2 != 0)
                throw new ArgumentException("Hex invalido.", nameof(hex));
            var datos = new byte[hex.Length / 2];
            for (int i = 0; i < datos.Length; i++)
                datos[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return datos;
        }
    }
}
