using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Filtro del flujo dinámico de Resultado del período. Sólo Dashboard; sin tablas propias.
    /// </summary>
    public sealed class DashboardResultadosDto
    {
        public const string NodoCentral = "Resultado del período";
        public DateTime Desde { get; set; }
        public DateTime Hasta { get; set; }
        public string Moneda { get; set; }
        public decimal Ingresos { get; set; }
        public decimal Egresos { get; set; }
        public decimal Resultado => Ingresos - Egresos;
        public int ComprobantesPendientes { get; set; }
        public int[] Meses { get; set; } = Array.Empty<int>();
        public List<DashboardResultadoCuentaDto> Cuentas { get; set; } = new();
        public List<DashboardResultadoEnlaceDto> Enlaces { get; set; } = new();
    }

    /// <summary>
    /// Agrega una cuenta del plan solo para última línea diaria aprobada.
    /// </summary>
    public sealed class DashboardResultadoCuentaDto
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Grupo { get; set; }
        public string Tipo { get; set; }
        public decimal Importe { get; set; }
    }

    /// <summary>
    /// Destino = Resultado implica ingreso; origen = Resultado implica egreso.
    /// </summary>
    public sealed class DashboardResultadoEnlaceDto
    {
        public string Origen { get; set; }
        public string Destino { get; set; }
        public decimal Peso { get; set; }
        public bool EsIngreso { get; set; }
    }

    public static class DashboardResultadosAcceso
    {
        /// <summary>
        /// Acepta la forma plural actual y la singular previa para las mismas dos credenciales.
        /// </summary>
        public static bool PermitePerfil(string perfil)
        {
            var valor = perfil?.Trim();
            return string.Equals(valor, "Administradores", StringComparison.OrdinalIgnoreCase)
                || string.Equals(valor, "Administrador", StringComparison.OrdinalIgnoreCase)
                || string.Equals(valor, "Contador", StringComparison.OrdinalIgnoreCase)
                || string.Equals(valor, "Contadores", StringComparison.OrdinalIgnoreCase);
        }
    }
}
