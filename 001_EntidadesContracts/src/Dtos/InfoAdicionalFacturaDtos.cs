namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Entrada del SP <c>prc_ins_penInfoadicional_ifx_atomico</c> y, por hidratación interna, de
    /// <c>prc_ins_penInfoadicional_atomico</c>. Transporta la cabecera <c>penInfoadicional</c>
    /// junto con las subtablas 1:1 <c>penPlaca</c>, <c>penCodigoAuxiliarTransporte</c> y
    /// <c>penInfoadicional2</c> que el código C# colocaba antes contra <c>master</c> vía
    /// <c>Dapper.Execute(sql, new[] {...})</c> con parámetros posicionales. Las banderas
    /// <c>Tiene*</c> reproducen el condicional C# <c>Entity is null</c> y se leen en el borde
    /// (el SP nunca recibe un input ausente).
    /// </summary>
    public class InfoAdicionalFacturaInputDto
    {
        // ── penInfoadicional ─────────────────────────────────────────
        public int Codfactura { get; set; }
        public int Codempresa { get; set; }
        public string info_fecha { get; set; } = "";
        public string info_pago { get; set; } = "";
        public string info_vehiculo { get; set; } = "";
        public string info_correo { get; set; } = "";
        public string info_aux1 { get; set; } = "";
        public string info_aux2 { get; set; } = "";
        public string info_aux3 { get; set; } = "";
        public string info_aux4 { get; set; } = "";

        // ── penPlaca (condicional Entity is null) ───────────────────
        public bool TieneInfoAdicional1 { get; set; }
        public string placa { get; set; } = "";

        // ── penCodigoAuxiliarTransporte (condicional Entity is null) ─
        public bool TienePlaca { get; set; }
        public string codigoAuxiliarTransporte { get; set; } = "";

        // ── penInfoadicional2 (condicional Entity is null) ──────────
        public bool TieneCodigoAuxiliarTransporte { get; set; }
        // infoadicional1 de penInfoadicional2 es DISTINTO del infoadicional1 de penPlaca
        // (los tres penInfoadicionalN son tablas independientes en Cerp).
        public string infoadicional1 { get; set; } = "";
        public string titulo1 { get; set; } = "";
        public int codauxiliarTransporte { get; set; }
        public string infoadicional2 { get; set; } = "";
        public string titulo2 { get; set; } = "";
        public bool TieneInfoAdicional2 { get; set; }
        public string infoadicional3 { get; set; } = "";
        public string titulo3 { get; set; } = "";
        public string infoadicional4 { get; set; } = "";
        public string titulo4 { get; set; } = "";
    }

    /// <summary>
    /// Resultado estructurado del SP atómico — mismo patrón que <see cref="TierraOpFichaAtomicoResultDto"/>.
    /// </summary>
    public class InfoAdicionalFacturaResultDto
    {
        public bool Success { get; set; }
        public int Codfactura { get; set; }
        public string? PasoQueFallo { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
    }
}
