/*
 * Holds the client save contract: a flat set of client fields, an atomic-save request that pairs
 * it with a new-or-existing flag, and the result shapes for the save, the generated code, a
 * logical-state change and a catalog search. The save result uses the same Success, Error and Code
 * fields as the other result DTOs in this namespace.
 */
using System.Diagnostics.CodeAnalysis;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Carries the client fields from ClienteDto that a save sends; saldo, eliminadoLogico, razon,
    /// esRemitente, identificacionAlterna and codcuentaIngresoRuta are absent, and
    /// designacionespecial appears only here.
    /// </summary>
    public class ClienteGuardarDto
    {
        public string tipoIdentificacionRemitente { get; set; }

        public string codcliente { get; set; }

        public string nombre { get; set; }

        public string direccion { get; set; }

        public string direccion2 { get; set; }

        public string cat1 { get; set; }
        public string cat2 { get; set; }
        public string codruta { get; set; }

        public string tlf { get; set; }

        public string ruc { get; set; }

        public string aux { get; set; }

        public string tipopersona { get; set; }

        public bool contribuyente { get; set; }

        public bool contribuyenteespecial { get; set; }

        public double porcretencion { get; set; }

        public string correoelectronico { get; set; }

        public string detalles { get; set; }

        public string codciudad { get; set; }

        public string codalmacen { get; set; }

        public int codempresa { get; set; }

        public string codtabuladorislr { get; set; }
        public string codlista { get; set; }

        public string codtabuladorimun { get; set; }

        public string tpidcliente { get; set; }

        public string tipocliente { get; set; }

        public int credito { get; set; }

        public double monto { get; set; }

        public int bloqueo { get; set; }
        public int designacionespecial { get; set; }
    }


    public class ClienteGuardarAtomicoInputDto
    {
        /// <summary>
        /// Tells the save whether Cliente is a new record or one saved over an existing code; the
        /// wrapped DTO has no other marker of this.
        /// </summary>
        public bool EsNuevo { get; set; }
        public ClienteGuardarDto Cliente { get; set; }
    }

    public class ClienteAgregarResultDto
    {
        public string codcliente { get; set; }
    }

    public class ClienteGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string Codalmacen { get; set; }
        public string Codcliente { get; set; }
        /// <summary>
        /// Kept apart from Codcliente, so one result can report both the code that was saved and a
        /// code that already existed.
        /// </summary>
        public string CodigoExistente { get; set; }
        public string Aviso { get; set; }
    }

    public class ClienteEstadoLogicoInputDto
    {
        public string codcliente { get; set; }
        public int codempresa { get; set; }
    }    

    public class ClienteCatalogoResultDto
    {
        public bool TerminoCorto { get; set; }
    }
}
