namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Fila del catálogo de conceptos de retención (conceptoretencion).
    /// Las cuentas no viven en conceptoretencion sino en conceptoretcta1 — ver
    /// ConceptoRetencionCuentaDto.
    /// </summary>
    public class ConceptoRetencionDto
    {
        public string codconcepto { get; set; }
        public string descripcion { get; set; }
        public string descripcionabrev { get; set; }
        public string numeral { get; set; }
        public string literal { get; set; }
        public double porcrentabilidad { get; set; }
        /// <summary>Tipo de retención derivado del campo conceptoretencion.codigo</summary>
        public string tipoRetencion { get; set; }
    }

    /// <summary>
    /// Fila del dropdown de conceptos de retención (código, nombre y porcentaje retenido).
    /// </summary>
    public class ConceptoRetencionCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public double Retiene { get; set; }
    }

    /// <summary>
    /// Cuenta de un concepto de retención (conceptoretcta1).
    /// </summary>
    public class ConceptoRetencionCuentaDto
    {
        public string codconcepto { get; set; }
        public double porcrentabilidad { get; set; }
        public string Cuenta { get; set; }
    }

    /// <summary>
    /// Input del endpoint de búsqueda — empresa explícita.
    /// </summary>
    public class ConceptoRetencionBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    /// <summary>
    /// Fila del resultado del endpoint de búsqueda de conceptos de retención.
    /// </summary>
    public class ConceptoRetencionBuscarDto
    {
        public string codconcepto { get; set; }
        public string descripcion { get; set; }
        public string descripcionabrev { get; set; }
        public string numeral { get; set; }
        public string literal { get; set; }
        public string descripcionconcepto { get; set; }
    }

    /// <summary>
    /// Cuentas de retención de un concepto (cuentas por cobrar y por pagar).
    /// </summary>
    public class ConceptoRetencionCtaRetDto
    {
        public string codcuenta1 { get; set; }
        public string Ctacxc { get; set; }
        public string codcuenta3 { get; set; }
        public string Ctacxp { get; set; }
    }

    /// <summary>
    /// Cuentas para actualizar/insertar conceptoretcta1.
    /// </summary>
    public class ConceptoRetencionActualizaCtasInputDto
    {
        public string cta1 { get; set; }    // codcuenta1 de conceptoretcta1
        public string cta2 { get; set; }    // codcuenta2 de conceptoretcta1
        public string concepto { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Input del guardado atómico de un concepto de retención y sus cuentas:
    /// escribe conceptoretencion y conceptoretcta1 en la misma transacción.
    /// </summary>
    public class ConceptoRetencionGuardarAtomicoInputDto
    {
        public bool EsNuevo { get; set; }
        public ConceptoRetencionDto Concepto { get; set; }
        public string cta1 { get; set; }
        public string cta2 { get; set; }
        public int codempresa { get; set; }
    }

    public class ConceptoRetencionGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string PasoQueFallo { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
    }
    
    /// <summary>Input de la ejecución del match masivo entre contabilidad y banco
    /// (P_MATCH_CONTABILIDAD_BANCO_MASIVO) server-side.</summary>
    public class EjecutarMatchInputDto
    {
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public string codctabco { get; set; } = "";
        public int toleranciaDias { get; set; } = 3;
        public decimal toleranciaMonto { get; set; } = 0.01m;
        public bool autoConfirmarExactos { get; set; }
        /// <summary>Usuario que ejecuta el match.</summary>
        public string usuario { get; set; } = "";
        /// <summary>Key estable por intento.</summary>
        public string IdempotencyKey { get; set; } = "";
    }
}
