using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Request inequívoco para Ingresos: no usa codigo=0 como centinela y no
    /// envía SQLADDS/Codigoid. El IdempotencyKey blinda doble clic/reintento.
    /// </summary>
    public class RhIngresosCrearV2InputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public string Codconcepto { get; set; }
        public string Descripcion { get; set; }
        public double Valor { get; set; }
        public int Gravable { get; set; }
        public int Anulado { get; set; }
        public string Usuario { get; set; }
        public string Equipo { get; set; }
        public DateTime? Fecha { get; set; }
        public DateTime? Fechainc { get; set; }
        public int Aplicado { get; set; }
        public string Codcuenta { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Respuesta compatible con la UI legacy: Codingreso / CodingresoAsignado
    /// representan el código final promovido a misbotones. El cliente XPO no debe
    /// inferir el código leyendo el último registro.
    /// </summary>
    public class RhIngresosCrearV2ResultDto
    {
        public bool Success { get; set; }
        public int CodingresoAsignado { get; set; }
        public int Codingreso { get; set; }
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public string Codconcepto { get; set; }
        public string Descripcion { get; set; }
        public double Valor { get; set; }
        public DateTime? Fecha { get; set; }
        public string IdempotencyKey { get; set; }
        public string OperationId { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
        public string PasoQueFallo { get; set; }
    }
}
