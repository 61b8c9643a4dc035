using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Vista de SOLO LECTURA de una empresa jurídica y sus credenciales.
    /// CONTRATO DE SEGURIDAD: NUNCA expone un secreto — sólo indicadores
    /// "tiene clave/certificado" y la FECHA en que vence el certificado (dato
    /// que el usuario necesita para saber cuándo renovarlo). Spec F1.1, §3.
    /// </summary>
    public class EmpresaConfigDto
    {
        public int EmpresaId { get; set; }
        public int CodEmpresa { get; set; }
        public string Ruc { get; set; }
        public string Nombre { get; set; }

        /// <summary>1 = Pruebas (celcert), 2 = Producción (cel). Spec §2.1.</summary>
        public int Ambiente { get; set; }

        public bool Activo { get; set; }
        public bool NotificacionesHabilitado { get; set; }

        // ── Agente Fiscal — NINGUNO es un secreto, vuelven en claro ──

        /// <summary>Plan de chat de la empresa ('DEMO' | 'COMPLETO').</summary>
        public string ChatPlan { get; set; } = "COMPLETO";

        /// <summary>Cuota de mensajes del chat IA por mes calendario.</summary>
        public int ChatMensajesMensuales { get; set; } = 100;

        public int EmpresasMismoRuc { get; set; } = 1;

        /// <summary>
        /// Cuentas de correo que esperan comprobantes electrónicos, con UNA fila por cuenta.
        /// La contraseña NUNCA se expone, igual que el resto del secreto SRI.
        /// </summary>
        public List<TenantCorreoDto> Correos { get; set; } = new List<TenantCorreoDto>();

        /// <summary>true si hay certificado .p12 cargado.</summary>
        public bool TieneCertificado { get; set; }
        /// <summary>
        /// Fecha de vencimiento del certificado .p12 heredada del RUC (spec F1.1).
        /// "yyyy-MM-dd" o null si no hay cert — NUNCA la contraseña del cert, sólo
        /// la fecha, que es información pública. Reemplaza, para la UI, al antiguo
        /// TieneCertificadoPass: un booleano que decía "tiene contraseña guardada"
        /// y no servía para nada al usuario.
        /// </summary>
        public string CertificadoVence { get; set; }
        /// <summary>Días hasta que vence el cert (negativo = ya vencido); null si no hay cert.</summary>
        public int? CertificadoDiasParaVencer { get; set; }

        /// <summary>true si hay logo .png cargado.</summary>
        public bool TieneLogo { get; set; }

        /// <summary>
        /// Carpeta para guardar FacturaXML_*.xml + RIDE_*.pdf. null =
        /// fallback seguro, NO bloquea el polling. Ruta LOCAL del servidor API
        /// (config per-empresa, NO secreto).
        /// </summary>
        public string RutaAutorizados { get; set; }
        public bool PollingFEHabilitado { get; set; }
        public int LookbackDias { get; set; }

        /// <summary>Configuración de la clave/CI adicional del portal SRI. null si no existe la fila.</summary>
        public TenantSriDto Sri { get; set; }
    }

    /// <summary>
    /// Configuración de la clave/CI adicional del portal SRI para descargar comprobantes
    /// recibidos. La CLAVE del portal va en su lugar
    /// SÓLO como indicador — nunca se expone en claro. Sin vista previa: screenshot=0
    /// escribe directo a C:\Compras (menos riesgo).
    /// </summary>
    public class TenantSriDto
    {
        public bool TieneClaveSri { get; set; }
        public string CiAdicional { get; set; }
        /// <summary>Escritura directa en el worker, SIN vista previa (screenshot=0). Ruta del SERVIDOR API.</summary>
        public string CarpetaDestino { get; set; }
        public int LookbackDias { get; set; }
        public bool Habilitado { get; set; }
    }

    /// <summary>
    /// Una cuenta de correo del tenant que espera comprobantes electrónicos
    /// recibidos por IMAP. La contraseña nunca se
    /// expone en claro — igual que el resto del secreto SRI del tenant.
    /// </summary>
    public class TenantCorreoDto
    {
        public int TenantCorreoId { get; set; }
        public string Email { get; set; }
        /// <summary>true si hay contraseña IMAP guardada cifrada.</summary>
        public bool TienePass { get; set; }
        public string Host { get; set; }
        public int Puerto { get; set; }
        public bool UsaSSL { get; set; }
        /// <summary>Ruta LOCAL del servidor API donde se guardan los adjuntos de la cuenta.</summary>
        public string CarpetaDestino { get; set; }
        public int IntervaloMinutos { get; set; }
        public bool Activo { get; set; }
        public string Ruc { get; set; }
        /// <summary>
        /// Código de la empresa jurídica a la que pertenece la cuenta. null = SIN
        /// ASIGNAR: el RUC receptor no coincide con ninguna empresa del tenant y
        /// queda guardada como sospechosa hasta que el usuario asigne la empresa
        /// correcta manualmente. Las descargas de esa cuenta se rechazan.
        /// </summary>
        public int? CodEmpresa { get; set; }
    }

    public class EmpresaConfigUpdateDto
    {
        public string Nombre { get; set; }
        public int Ambiente { get; set; }
        public bool Activo { get; set; }
        public bool NotificacionesHabilitado { get; set; }
        public string RutaAutorizados { get; set; }
        public bool PollingFEHabilitado { get; set; }
        public int LookbackDias { get; set; }
    }

    /// <summary>
    /// Guarda el plan del agente fiscal de una empresa. Lo hace el ADMIN DEL
    /// TENANT (su JWT lleva empresasPermitidas), aunque el plan viva en la
    /// licencia: lo descarga el agente al arrancar y lo refleja en esta misma
    /// tabla, que es de donde lo lee el backend en cada petición del chat.
    /// </summary>
    public class ChatPlanUpdateDto
    {
        /// <summary>'DEMO' | 'COMPLETO'.</summary>
        public string Plan { get; set; } = "COMPLETO";
        /// <summary>Cuota de mensajes por mes.</summary>
        public int MensajesMensuales { get; set; } = 100;
    }

    /// <summary>
    /// Guarda la configuración de la clave/CI adicional del portal SRI.
    /// ClaveSri: nullable como Pass en TenantCorreoUpdateDto — si viene vacía NO se
    /// sobreescribe la guardada (no la expone ni recibe de vuelta).
    /// </summary>
    public class TenantSriUpdateDto
    {
        public string ClaveSri { get; set; }
        public string CiAdicional { get; set; }
        /// <summary>Escritura directa en el worker, SIN vista previa (screenshot=0). Ruta del SERVIDOR API.</summary>
        public string CarpetaDestino { get; set; }
        public int LookbackDias { get; set; }
        public bool Habilitado { get; set; }
    }

    /// <summary>
    /// Guarda una cuenta de correo del tenant.
    /// Pass: nullable como en TenantSriUpdateDto.ClaveSri — si viene vacía NO
    /// se sobreescribe la guardada (no la expone ni recibe de vuelta).
    /// TenantCorreoId = 0 -> nueva, > 0 -> actualiza la cuenta existente.
    /// </summary>
    public class TenantCorreoUpdateDto
    {
        public int TenantCorreoId { get; set; }
        public string Email { get; set; }
        public string Pass { get; set; }
        public string Host { get; set; }
        public int Puerto { get; set; }
        public bool UsaSSL { get; set; }
        public string CarpetaDestino { get; set; }
        public int IntervaloMinutos { get; set; }
        public bool Activo { get; set; }
        public string Ruc { get; set; }
    }

    /// <summary>
    /// Confirmación de un Guardar de correo: lo que Core guardó. El botón Guardar
    /// del panel responde con esto en lugar del DTO crudo de retorno de Core.
    /// </summary>
    public class TenantCorreoGuardadoDto
    {
        /// <summary>true -> guardada; false -> "Exito: false" más el mensaje de Core.</summary>
        public bool Exito { get; set; }
        /// <summary>true -> CREÓ una cuenta nueva; false -> ACTUALIZÓ una existente.</summary>
        public bool Creado { get; set; }
        public int TenantCorreoId { get; set; }
        public string Email { get; set; }
        public string Host { get; set; }
        public int Puerto { get; set; }
        public bool UsaSSL { get; set; }
        public string CarpetaDestino { get; set; }
        public int IntervaloMinutos { get; set; }
        public bool Activo { get; set; }
        public string Ruc { get; set; }
        public int CodEmpresa { get; set; }
        public bool TienePass { get; set; }
    }

    /// <summary>
    /// Confirmación de un Guardar del SRI, con el mismo papel que
    /// <see cref="TenantCorreoGuardadoDto"/>.
    /// </summary>
    public class TenantSriGuardadoDto
    {
        public bool Exito { get; set; }
        /// <summary>true -> CREÓ la configuración (primer guardado); false -> ACTUALIZÓ.</summary>
        public bool Creado { get; set; }
        public int EmpresaId { get; set; }
        public string CiAdicional { get; set; }
        public string CarpetaDestino { get; set; }
        public int LookbackDias { get; set; }
        public bool Habilitado { get; set; }
        public bool TieneClaveSri { get; set; }
    }

    /// <summary>
    /// Resultado de listar el certificado .p12 desde la carpeta lógica fija.
    /// El usuario NUNCA escribe una ruta: el
    /// panel llama a listar, Core escanea la carpeta fija y, si hay
    /// EXACTAMENTE 1 .p12, lee sus bytes y extrae RUC + Vence — el usuario no
    /// recibe NADA que digitar salvo la contraseña.
    /// 0 o 2+ certificados -> Exito=false con Error claro.
    /// </summary>
    public class CertificadoInfoDto
    {
        /// <summary>true si se encontró UN certificado y se extrajo su info (RUC + Vence).</summary>
        public bool Exito { get; set; }
        /// <summary>Si Exito=false: el error claro (carpeta vacía / varios .p12).</summary>
        public string Error { get; set; }
        /// <summary>Fecha de vencimiento del certificado extraído ("yyyy-MM-dd").</summary>
        public string Vence { get; set; }
        /// <summary>RUC extraído del propio certificado (serialNumber/RUC del SUBJECT).</summary>
        public string RucCertificado { get; set; }

        /// <summary>
        /// Días hasta que vence el certificado (negativo = ya vencido, null si no
        /// se pudo calcular). Spec F1.1 §7.6: el front lo consume sin reimplementar
        /// el cálculo de fechas.
        /// </summary>
        public int? DiasParaVencer { get; set; }

        /// <summary>
        /// Cuántas empresas del tenant recibieron el cert (spec F1.1 §5.1 — cert
        /// por RUC). 0 cuando Exito=false o cuando el RUC no casó con ninguna
        /// empresa (caso límite §10.1). El panel lo usa para el mensaje de éxito.
        /// </summary>
        public int EmpresasActualizadas { get; set; }

        /// <summary>
        /// Contrato §3 del catálogo: código E1xx estable (ver CertCodigos en Core).
        /// null cuando Exito=true. El front elige el mensaje según el código; el
        /// campo <see cref="Error"/> queda sólo como detalle técnico complementario.
        /// </summary>
        public string Code { get; set; }
        public string Causa { get; set; }

        public string TraceId { get; set; }
        /// <summary>
        /// Contrato §3: la API pudo no atender por error transitorio y la MISMA
        /// llamada PUEDE funcionar al segundo intento. Sólo tiene sentido cuando
        /// <see cref="Exito"/> es false.
        /// </summary>
        public bool Retryable { get; set; }
    }

    /// <summary>
    /// Resultado de listar el logo .png desde la carpeta lógica fija (espejo de
    /// <see cref="CertificadoInfoDto"/>) — el usuario
    /// nunca escribe una ruta. 0 o 2+ logos -> Exito=false con Error claro.
    /// </summary>
    public class LogoInfoDto
    {
        /// <summary>true si se encontró UN logo (.png) y se leyó.</summary>
        public bool Exito { get; set; }
        /// <summary>Si Exito=false: el error claro (carpeta vacía / varios .png).</summary>
        public string Error { get; set; }

        /// <summary>Contrato §3 del catálogo (espejo de CertificadoInfoDto.Code): código E1xx estable, null si Exito=true.</summary>
        public string Code { get; set; }
        public string TraceId { get; set; }
        /// <summary>Contrato §3: la API pudo no atender por error transitorio — la MISMA llamada puede funcionar al segundo intento.</summary>
        public bool Retryable { get; set; }
    }

    /// <summary>
    /// Forma ya validada y recortada de una cuenta de correo, lista para Core.
    /// Sólo existe DESPUÉS de <see cref="CatalogoConfigValidacion.ValidarCorreo"/>:
    /// los campos opcionales vienen normalizados (recortados, carpeta sin barra
    /// final, null donde no hay dato) y los que son obligatorios tienen formato
    /// comprobado — Core sólo aplica lo que le llegue. Las reglas existen una
    /// sola vez, aquí.
    /// </summary>
    public sealed class CorreoNormalizado
    {
        public int TenantCorreoId { get; set; }
        public string Email { get; set; }
        public string Host { get; set; }
        public int Puerto { get; set; }
        public bool UsaSSL { get; set; }
        public string CarpetaDestino { get; set; }
        public int IntervaloMinutos { get; set; }
        public bool Activo { get; set; }
        public string Ruc { get; set; }

        /// <summary>
        /// Contraseña nueva si vino una, o null. null = "conservar la que ya hay";
        /// junto con TenantCorreoId&lt;=0 la validación exige la clave al crear.
        /// </summary>
        public string Pass { get; set; }

        /// <summary>true -> Core tratará la cuenta como NUEVA.</summary>
        public bool EsNueva { get { return TenantCorreoId <= 0; } }

        /// <summary>true si esta guardada trae contraseña (sobreescribirá la anterior).</summary>
        public bool HayPassNueva { get { return !string.IsNullOrEmpty(Pass); } }
    }

    /// <summary>
    /// Forma ya validada y recortada de la configuración SRI, lista para Core.
    /// Ídem <see cref="CorreoNormalizado"/> para la clave del portal.
    /// </summary>
    public sealed class SriNormalizado
    {
        public string CiAdicional { get; set; }
        public string CarpetaDestino { get; set; }
        public int LookbackDias { get; set; }
        public bool Habilitado { get; set; }
        public string ClaveSri { get; set; }
        public bool HayClaveNueva { get { return !string.IsNullOrEmpty(ClaveSri); } }
    }

    /// <summary>
    /// Validación, recorte y normalización de lo que se guarda en el catálogo de
    /// configuración — las reglas existen una sola vez y se usan tanto en el
    /// PANEL como en el BACKEND.
    ///
    /// Por qué existe: el Guardar de correo mandaba Host/Email sin recortar ni
    /// comprobar formato, y Core los copiaba tal cual. La base podía quedar con
    /// espacios, una barra al final de la carpeta o un host sin forma de servidor.
    /// El mal dato no era visible en ningún sitio; reventaba más tarde, en el
    /// polling, como un "no se puede conectar" que no decía qué estaba mal.
    /// </summary>
    public static class CatalogoConfigValidacion
    {
        // Formas de los datos: "RFC 5321/1035 a grandes rasgos". A propósito no es
        // la RFC completa. Lo que se exige es que la cuenta pueda existir y el
        // servidor nombrarse de forma válida.
        private static readonly System.Text.RegularExpressions.Regex FormatoEmail =
            new System.Text.RegularExpressions.Regex(
                @"\A[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?)+\z",
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        // Host: etiquetas sólo [A-Za-z0-9-], que no empiezan ni acaban por guion,
        // separadas por puntos. Una IP también entra: son alfanuméricos separados por puntos.
        private static readonly System.Text.RegularExpressions.Regex FormatoHost =
            new System.Text.RegularExpressions.Regex(
                @"\A[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?)*\z",
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        private static readonly System.Text.RegularExpressions.Regex TreceDigitos =
            new System.Text.RegularExpressions.Regex(@"\A[0-9]{13}\z",
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        /// <summary>
        /// Quita los espacios de los bordes; devuelve null si el valor es null o
        /// queda vacío.
        /// </summary>
        public static string Recortado(string valor)
        {
            if (valor == null) return null;
            string t = valor.Trim();
            return t.Length == 0 ? null : t;
        }

        /// <summary>
        /// Recorta, convierte '/' en '\' y quita las barras del final (varias, se
        /// repite), salvo en una raíz como C:\, que se conserva para no quedar en C:.
        /// </summary>
        public static string NormalizarCarpeta(string valor)
        {
            string t = Recortado(valor);
            if (t == null) return null;
            t = t.Replace('/', '\\');
            while (t.Length > 3 && t.EndsWith("\\", System.StringComparison.Ordinal))
                t = t.Substring(0, t.Length - 1).TrimEnd();
            return t.Length == 0 ? null : t;
        }

        /// <summary>
        /// Valida y normaliza una cuenta de correo. Devuelve null si pasa (listo para
        /// guardar en Core) o el mensaje del PRIMER problema — el panel lo pinta
        /// tal cual en rojo. "Primer problema": corregir de uno en uno, como en un
        /// formulario HTML; juntar todos los errores en un solo mensaje se entiende
        /// peor y obliga a releerlo entero cada vez.
        /// </summary>
        public static string ValidarCorreo(TenantCorreoUpdateDto dto, out CorreoNormalizado normalizado)
        {
            normalizado = null;
            if (dto == null) return "No llego ninguna cuenta de correo que guardar.";

            var c = new CorreoNormalizado
            {
                TenantCorreoId = dto.TenantCorreoId,
                Email = Recortado(dto.Email),
                Host = Recortado(dto.Host),
                Puerto = dto.Puerto,
                UsaSSL = dto.UsaSSL,
                CarpetaDestino = NormalizarCarpeta(dto.CarpetaDestino),
                IntervaloMinutos = dto.IntervaloMinutos,
                Activo = dto.Activo,
                Ruc = Recortado(dto.Ruc),
                // La contraseña NO se recorta: un espacio al final puede ser parte
                // de la clave de verdad.
                Pass = string.IsNullOrEmpty(dto.Pass) ? null : dto.Pass,
            };

            if (c.TenantCorreoId < 0) return "El identificador de la cuenta de correo no es valido.";

            if (c.Email == null) return "El correo electronico es obligatorio.";
            if (c.Email.Length > 200)
                return "El correo electronico admite hasta " + 200 + " caracteres (llegaron " + c.Email.Length + ").";
            if (!FormatoEmail.IsMatch(c.Email))
                return "El correo electronico '" + c.Email + "' no tiene un formato valido.";

            if (c.Host == null) return "El host IMAP es obligatorio.";
            if (c.Host.Length > 200)
                return "El host IMAP admite hasta " + 200 + " caracteres (llegaron " + c.Host.Length + ").";
            if (!FormatoHost.IsMatch(c.Host))
                return "El host IMAP '" + c.Host + "' no es un nombre de servidor valido. "
                     + "Escriba solo el servidor (por ejemplo imap.dominio.com), sin http:// ni puerto.";

            if (c.Puerto < 1 || c.Puerto > 65535)
                return "El puerto debe estar entre " + 1 + " y " + 65535 + " (llego " + c.Puerto + ").";
            if (c.IntervaloMinutos < 1 || c.IntervaloMinutos > 1440)
                return "El intervalo de consulta debe estar entre " + 1 + " y " + 1440
                     + " minutos (24 horas) (llego " + c.IntervaloMinutos + ").";

            if (c.CarpetaDestino != null && c.CarpetaDestino.Length > 400)
                return "La carpeta de destino admite hasta " + 400 + " caracteres (llegaron " + c.CarpetaDestino.Length + ").";

            if (c.Ruc != null && !TreceDigitos.IsMatch(c.Ruc))
                return "El RUC es opcional, pero si se indica debe tener exactamente " + 13 + " digitos.";

            if (c.EsNueva && !c.HayPassNueva)
                return "La contrasena es obligatoria al crear una cuenta de correo nueva.";
            if (c.HayPassNueva && c.Pass.Length > 256)
                return "La contrasena admite hasta " + 256 + " caracteres.";

            normalizado = c;
            return null;
        }

        /// <summary>
        /// Valida y normaliza la configuración SRI. <paramref name="yaTieneClave"/>
        /// lo dice el llamador (lo sabe por la vista "tiene clave sí/no", sin recibir
        /// nunca la clave en claro): hace falta para impedir habilitar la descarga en
        /// una empresa que no tiene NINGUNA clave guardada.
        /// </summary>
        public static string ValidarSri(TenantSriUpdateDto dto, bool yaTieneClave, out SriNormalizado normalizado)
        {
            normalizado = null;
            if (dto == null) return "No llego ninguna configuracion SRI que guardar.";

            var c = new SriNormalizado
            {
                CiAdicional = Recortado(dto.CiAdicional),
                CarpetaDestino = NormalizarCarpeta(dto.CarpetaDestino),
                LookbackDias = dto.LookbackDias,
                Habilitado = dto.Habilitado,
                // Ídem Pass de correo: la clave del portal no se recorta.
                ClaveSri = string.IsNullOrEmpty(dto.ClaveSri) ? null : dto.ClaveSri,
            };

            if (c.CiAdicional != null && c.CiAdicional.Length > 10)
                return "El CI adicional admite hasta " + 10 + " caracteres (llegaron " + c.CiAdicional.Length + ").";
            if (c.CarpetaDestino != null && c.CarpetaDestino.Length > 400)
                return "La carpeta de destino admite hasta " + 400 + " caracteres (llegaron " + c.CarpetaDestino.Length + ").";
            if (c.LookbackDias < 0 || c.LookbackDias > 365)
                return "Los dias hacia atras deben estar entre " + 0 + " y " + 365 + " (llego " + c.LookbackDias + ").";
            if (c.HayClaveNueva && c.ClaveSri.Length > 256)
                return "La clave del portal SRI admite hasta " + 256 + " caracteres.";

            if (c.Habilitado && !c.HayClaveNueva && !yaTieneClave)
                return "Para habilitar la descarga hay que registrar la clave del portal del SRI: "
                     + "todavia no hay ninguna guardada para esta empresa.";

            normalizado = c;
            return null;
        }
    }
}
