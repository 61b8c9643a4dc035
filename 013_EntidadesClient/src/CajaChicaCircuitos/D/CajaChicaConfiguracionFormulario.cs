using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Entidades.Contracts.CajaChicaCircuitos;
using Entidades.Contracts.CajaChicaCircuitos.D;

namespace Entidades.Client.CajaChicaCircuitos.D
{
    // Núcleo testeable del panel de configuración (sin WinForms): constructor del payload a partir de los valores de los
    // controles y validación temprana (qué campos aplican por nivel, obligatoriedad, umbral/limite/fondo, trim/normalización
    // de responsable y autorizadores) antes del 400 autoritativo del backend.
    // Los importes viajan como string del control y se convierten a decimal? recién en este constructor.

    // Niveles que el panel expone al operador, indexados por número de nivel.
    public static class CajaChicaConfiguracionFormulario
    {
        public static readonly string[] Niveles = new[]
        {
            "0 - Recaudacion (no es caja chica)",
            "1 - Agil",
            "2 - Con tope",
            "3 - Completo",
        };

        // Habilitación de campos por nivel: decide qué controles de la UI quedan activos y cuáles son obligatorios.
        public static CajaChicaControlesNivel Controles(int nivel)
        {
            switch (nivel)
            {
                case 1:
                    return new CajaChicaControlesNivel
                    {
                        Fondo = true, Limite = true, Responsable = true, Autorizadores = true,
                        Explicacion = "Agil: gasto directo sin autorizacion. Superar el limite por gasto solo advierte. Nunca deja saldo negativo. Reposicion sin aprobacion nueva.",
                    };
                case 2:
                    return new CajaChicaControlesNivel
                    {
                        Fondo = true, Limite = true, Umbral = true, Responsable = true, Autorizadores = true,
                        LimiteObligatorio = true, UmbralObligatorio = true, AutorizadoresObligatorios = true,
                        Explicacion = "Con tope: hasta el umbral es gasto directo; sobre el umbral exige orden autorizada por un autorizador de esta caja; sobre el limite se rechaza aun autorizado.",
                    };
                case 3:
                    return new CajaChicaControlesNivel
                    {
                        Fondo = true, Limite = true, Responsable = true, Autorizadores = true, AutorizadoresObligatorios = true,
                        Explicacion = "Completo: todo gasto requiere orden autorizada por un autorizador de esta caja. Con limite configurado, lo que lo supera se rechaza. La reposicion tambien se autoriza.",
                    };
                case 0:
                    return new CajaChicaControlesNivel
                    {
                        Explicacion = "Recaudacion: sin politica de caja chica (comportamiento actual). Pasar una caja chica a nivel 0 cierra su version vigente, invalida autorizaciones sin pagar y conserva la historia.",
                    };
                default:
                    return new CajaChicaControlesNivel { Explicacion = "Nivel invalido." };
            }
        }

        // Parsea un importe del control de texto: vacio = null (no configurado); solo digitos y a lo sumo un separador
        // decimal (punto o coma), sin separador de miles; maximo 2 decimales; mayor que cero y dentro de decimal(18,2).
        // Se interpreta con InvariantCulture.
        public static bool TryParseImporte(string texto, out decimal? valor, out string error)
        {
            valor = null;
            error = "";
            string raw = (texto ?? "").Trim();
            if (raw.Length == 0) return true;
            // a lo sumo UN separador (punto O coma) y ningun otro caracter que no sea digito.
            if (System.Linq.Enumerable.Count(raw, c => c == '.' || c == ',') > 1
                || System.Linq.Enumerable.Any(raw, c => !char.IsDigit(c) && c != '.' && c != ','))
            {
                error = "Importe invalido: use solo digitos y un separador decimal, sin separador de miles.";
                return false;
            }
            // la coma decimal se reemplaza por punto para el parseo invariante.
            string candidato = raw.Replace(',', '.');
            if (!decimal.TryParse(candidato, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal prueba))
            {
                error = "Importe invalido.";
                return false;
            }
            int punto = candidato.IndexOf('.');
            if (punto >= 0 && candidato.Length - punto - 1 > 2)
            {
                error = "El importe admite maximo 2 decimales.";
                return false;
            }
            if (prueba <= 0)
            {
                error = "El importe debe ser mayor que cero (deje vacio si no aplica).";
                return false;
            }
            if (prueba > 9999999999999999.99m)
            {
                error = "El importe excede decimal(18,2).";
                return false;
            }
            valor = prueba;
            return true;
        }

        public static string Formatear(decimal? valor)
        {
            return valor.HasValue ? valor.Value.ToString("0.00", CultureInfo.InvariantCulture) : "";
        }

        // Construye el POST a partir de los valores ya leídos por el llamador (este núcleo no depende del WinForms).
        // Los campos que el nivel no usa se envían vacíos. Trim/normalización de responsable, autorizadores y motivo se hace
        // acá; los autorizadores vacíos se descartan y los duplicados se deduplican. Cada llamada genera una clave de
        // idempotencia nueva. Los errores de validación se agregan a la lista recibida.
        public static CajaChicaConfiguracionInputDto Construir(
            int codempresa, string codcaja, int nivel,
            string fondo, string limite, string umbral,
            string responsable, IEnumerable<string> autorizadores, string motivo, int versionEsperada,
            List<string> errores)
        {
            if (errores == null) throw new ArgumentNullException(nameof(errores));
            CajaChicaControlesNivel c = Controles(nivel);
            if (!CajaChicaNivel.EsValido(nivel)) errores.Add("Seleccione un nivel valido.");
            decimal? montoFondo = null;
            decimal? limitePorGasto = null;
            decimal? umbralAutorizacion = null;
            string parseError;
            if (c.Fondo && !TryParseImporte(fondo, out montoFondo, out parseError)) errores.Add("Fondo fijo: " + parseError);
            if (c.Limite && !TryParseImporte(limite, out limitePorGasto, out parseError)) errores.Add("Limite por gasto: " + parseError);
            if (c.Umbral && !TryParseImporte(umbral, out umbralAutorizacion, out parseError)) errores.Add("Umbral: " + parseError);
            string responsableNormalizado = c.Responsable ? (responsable ?? "").Trim() : "";
            List<string> autorizadoresNormalizados = c.Autorizadores
                ? (autorizadores ?? Enumerable.Empty<string>()).Select(a => (a ?? "").Trim()).Where(a => a.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList()
                : new List<string>();

            if (CajaChicaNivel.EsCajaChica(nivel) && responsableNormalizado.Length == 0) errores.Add("Seleccione el responsable (custodio) de la caja.");
            if (c.LimiteObligatorio && !limitePorGasto.HasValue)
            {
                if (errores.All(x => !x.StartsWith("Limite", StringComparison.Ordinal))) errores.Add("El nivel 2 requiere limite por gasto.");
            }

            if (c.UmbralObligatorio && !umbralAutorizacion.HasValue)
            {
                if (errores.All(x => !x.StartsWith("Umbral", StringComparison.Ordinal))) errores.Add("El nivel 2 requiere umbral de autorizacion.");
            }

            if (umbralAutorizacion.HasValue && limitePorGasto.HasValue && umbralAutorizacion.Value > limitePorGasto.Value) errores.Add("El umbral no puede superar el limite por gasto.");
            if (limitePorGasto.HasValue && montoFondo.HasValue && limitePorGasto.Value > montoFondo.Value) errores.Add("El limite por gasto no puede superar el fondo fijo.");
            if (c.AutorizadoresObligatorios && autorizadoresNormalizados.Count == 0) errores.Add("Los niveles 2 y 3 requieren al menos un autorizador.");
            if ((motivo ?? "").Trim().Length > 250) errores.Add("El motivo admite maximo " + 250 + " caracteres.");

            return new CajaChicaConfiguracionInputDto
            {
                IdempotencyKey = Guid.NewGuid().ToString("D"),
                Codempresa = codempresa,
                Codcaja = (codcaja ?? "").Trim().ToUpperInvariant(),
                Nivel = nivel,
                MontoFondo = montoFondo,
                LimitePorGasto = limitePorGasto,
                UmbralAutorizacion = umbralAutorizacion,
                Responsable = responsableNormalizado,
                Autorizadores = autorizadoresNormalizados,
                Motivo = (motivo ?? "").Trim(),
                VersionEsperada = versionEsperada,
            };
        }

        // Resumen de una politica en una linea: nivel, version, fondo, limite, umbral, responsable, autorizadores activos y
        // estado. Para un nivel que no es caja chica, solo el nivel y el estado.
        public static string Resumen(CajaChicaPoliticaDto p)
        {
            if (p == null) return "Sin datos de politica.";
            string nivelNombre = p.Nivel >= 0 && p.Nivel < Niveles.Length ? Niveles[p.Nivel] : ("Nivel " + p.Nivel);
            if (!CajaChicaNivel.EsCajaChica(p.Nivel)) return nivelNombre + (string.IsNullOrEmpty(p.EstadoConfiguracion) ? "" : "  [" + p.EstadoConfiguracion + "]");
            string autorizadores = string.Join(", ", (p.Asignaciones ?? new List<CajaChicaAsignacionDto>()).Where(a => a.Activo && a.Rol == CajaChicaRol.Autorizador).Select(a => a.Usuario));
            return nivelNombre
                + "  v" + p.Version
                + "  | Fondo " + (p.MontoFondo.HasValue ? Formatear(p.MontoFondo) : "-")
                + "  | Limite " + (p.LimitePorGasto.HasValue ? Formatear(p.LimitePorGasto) : "-")
                + "  | Umbral " + (p.UmbralAutorizacion.HasValue ? Formatear(p.UmbralAutorizacion) : "-")
                + "  | Responsable " + (string.IsNullOrEmpty(p.Responsable) ? "-" : p.Responsable)
                + "  | Autorizadores " + (autorizadores.Length == 0 ? "-" : autorizadores)
                + "  [" + p.EstadoConfiguracion + (string.IsNullOrEmpty(p.MotivoConfiguracion) ? "" : " " + p.MotivoConfiguracion) + "]";
        }
    }

    public sealed class CajaChicaControlesNivel
    {
        public bool Fondo { get; set; }
        public bool Limite { get; set; }
        public bool Umbral { get; set; }
        public bool Responsable { get; set; }
        public bool Autorizadores { get; set; }

        public bool LimiteObligatorio { get; set; }
        public bool UmbralObligatorio { get; set; }
        public bool AutorizadoresObligatorios { get; set; }

        public string Explicacion { get; set; } = "";
    }
}
