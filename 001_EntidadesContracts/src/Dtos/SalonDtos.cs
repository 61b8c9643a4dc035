namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Modelo que viaja por la API hacia el front (crudo, sin UI).
    /// Refleja la tabla salon.
    /// </summary>
    public class SalonDto
    {
        public string id_Salon { get; set; }
        public string nombre { get; set; }
        public string estado { get; set; }
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
    }

    // Fila de la grilla: nombre real de Salon y Sucursal para mostrar.
    public class SalonGridDto
    {
        public string id_Salon { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
        public string codsucursal { get; set; }
        public string Sucursal { get; set; }
    }

    // Salon activo de la sucursal, para poblar el combo en formularios.
    public class SalonCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class SalonGuardarDto
    {
        public string id_Salon { get; set; }
        public string nombre { get; set; }
        public string estado { get; set; }
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
    }

    public class SalonCrearV2InputDto
    {
        public string nombre { get; set; }
        public string estado { get; set; }
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class SalonCrearV2ResultDto
    {
        public bool Success { get; set; }
        public string IdSalonAsignado { get; set; }
        public int Codempresa { get; set; }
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
