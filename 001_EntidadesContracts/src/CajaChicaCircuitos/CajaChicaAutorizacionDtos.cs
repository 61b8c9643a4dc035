/*
 * Plain data contracts for petty-cash authorization: a stored authorization record, a request to
 * authorize a document for a beneficiary, a reimbursement approval and an equivalence verdict.
 * None of the classes contain logic. Every string property starts as an empty string and the one
 * list starts empty, so a field left unset reads as empty rather than null. Nullable dates, ints
 * and Guids are the fields that can be absent.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.CajaChicaCircuitos
{
    public class CajaChicaAutorizacionDto
    {
        public long IdAutorizacion { get; set; }
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Tipo { get; set; } = "";
        public string DocumentoTipo { get; set; } = "";
        public long DocumentoId { get; set; }
        public string BeneficiarioTipo { get; set; } = "";
        public string BeneficiarioCodigo { get; set; } = "";
        public int PoliticaVersion { get; set; }
        public string HashCondiciones { get; set; } = "";
        public string Condiciones { get; set; } = "";
        public int Nivel { get; set; }
        public decimal MontoBruto { get; set; }
        public decimal MontoNeto { get; set; }
        public DateTime FechaAutorizacion { get; set; }
        public string Estado { get; set; } = "";
        public string Solicitante { get; set; } = "";
        public string Autorizador { get; set; } = "";
        /// <summary>
        /// The consumption and invalidation fields are nullable, so a record can hold no value for
        /// them instead of 0 or the minimum date; the same holds for IdOperacionLogica below.
        /// </summary>
        public int? CodmovimientoConsumo { get; set; }
        public DateTime? FechaConsumo { get; set; }
        public DateTime? FechaInvalidacion { get; set; }
        public string MotivoInvalidacion { get; set; } = "";
        public string UsuarioInvalida { get; set; } = "";
        public Guid? IdOperacionLogica { get; set; }
    }

    public class CajaChicaAutorizarSolicitudDto
    {
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Tipo { get; set; } = "";
        public string DocumentoTipo { get; set; } = "";
        public long DocumentoId { get; set; }
        public string BeneficiarioTipo { get; set; } = "";
        public string BeneficiarioCodigo { get; set; } = "";
        public decimal MontoBruto { get; set; }
        public decimal MontoRetencion { get; set; }
        /// <summary>
        /// Starts as an empty list, so a request with no lines can be enumerated without a null
        /// check unless a caller assigns null.
        /// </summary>
        public List<CajaChicaCondicionLineaDto> Lineas { get; set; } = new List<CajaChicaCondicionLineaDto>();
        public string Solicitante { get; set; } = "";
        /// <summary>
        /// The request carries the hash it expects, and the stored authorization carries
        /// HashCondiciones; both are plain strings, and nothing here compares them.
        /// </summary>
        public string HashCondicionesEsperado { get; set; } = "";
        public Guid? IdOperacionLogica { get; set; }
    }

    public class CajaChicaAprobacionReembolsoDto
    {
        public int Codempresa { get; set; }
        public long Codreembolso { get; set; }
        public string Codempleado { get; set; } = "";
        public string Solicitante { get; set; } = "";
        public string Aprobador { get; set; } = "";
        public DateTime? FechaAprobacion { get; set; }
        public decimal MontoAprobado { get; set; }
    }

    /// <summary>Compuerta temporal de préstamo desde Caja Chica y EFECTIVO.</summary>
    public class CajaChicaEquivalenciaResultadoDto
    {
        public bool Equivalente { get; set; }
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
    }
}
