/*
 * Payment-order shapes: separate add and modify inputs, a paged result, a page-and-row position
 * and a single-integer activation result. The two inputs share every field except status, which
 * only the add input has. Amounts are double, and string codes default to empty rather than null.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class OrdenPagoAgregarInputDto
    {
        public int codorden { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechapago { get; set; }
        public int codmovimiento { get; set; }
        public double monto { get; set; }
        public double montoretencion { get; set; }
        public double montomenosretencion { get; set; }
        public double montoiva { get; set; }
        public int codempresa { get; set; }
        public int nrocheque { get; set; }
        public string status { get; set; } = "";
        public string codbeneficiario { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string codcuentabancaria { get; set; } = "";
        public string codcaja { get; set; } = "";
        public string codcuentaingresoegreso { get; set; } = "";
        public string codimp { get; set; } = "";
    }

    /// <summary>
    /// Matches OrdenPagoAgregarInputDto minus status, so a modify request has no way to carry a
    /// status value.
    /// </summary>
    public class OrdenPagoModificarInputDto
    {
        public int codorden { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechapago { get; set; }
        public int codmovimiento { get; set; }
        public double monto { get; set; }
        public double montoretencion { get; set; }
        public double montomenosretencion { get; set; }
        public double montoiva { get; set; }
        public int codempresa { get; set; }
        public int nrocheque { get; set; }
        public string codbeneficiario { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string codcuentabancaria { get; set; } = "";
        public string codcaja { get; set; } = "";
        public string codcuentaingresoegreso { get; set; } = "";
        public string codimp { get; set; } = "";
    }

    // ---> PAGINACION <---
    public class OrdenPagoPaginadoResultDto
    {
        public int TotalPaginas { get; set; }
        /// <summary>
        /// Initialized to a new table, so a paged result with no rows still exposes a non-null
        /// Tabla alongside TotalPaginas.
        /// </summary>
        public OrdenPagoTablaDto Tabla { get; set; } = new OrdenPagoTablaDto();
    }

    // ---> PAGINACION DTO <---
    public class OrdenPagoPosicionDto
    {
        /// <summary>
        /// Pagina is a page number and Fila a row within that page; both default to 0 when unset.
        /// </summary>
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    // ---> ACTIVAR DTO <---
    public class OrdenPagoActivarResultDto
    {
        public int Resultado { get; set; }
    }

}
