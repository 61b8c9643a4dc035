/*
 * Defines arqueo records and the inputs for the Agregar, ActualizarObservacionMontos and
 * CerrarAtomico operations. ArqueoDto is the full record and ArqueoTablaDto a generic
 * column-and-row table. Each input type carries the subset of fields its operation takes. Field
 * names keep the mixed lower and upper case they are declared with, and amount fields are decimal
 * throughout.
 */
namespace Entidades.Contracts.Dtos {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Besides the fields shared with ArqueoAgregarInputDto, it adds totals, supervisor, four int
    /// flags (revisadoS, EnviadoS, RecibidoG, AprobadoG) and the bool existe.
    /// </summary>
    public class ArqueoDto {
        public int codarqueo { get; set; }
        public DateTime fecha { get; set; }
        public string usuario { get; set; }
        public string codcaja { get; set; }
        public decimal montotarjeta { get; set; }
        public decimal montocheque { get; set; }
        public decimal montocaja { get; set; }
        public decimal montorecuento { get; set; }
        public decimal diferencia { get; set; }
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
        public int codempresa { get; set; }
        public string observacion { get; set; }
        public string equipo { get; set; }
        public decimal apertura { get; set; }
        public string sucursal { get; set; }
        public string vendedor { get; set; }
        public decimal total { get; set; }
        public decimal montoTransferencia { get; set; }
        public decimal montoDeposito { get; set; }
        public decimal montoegreso { get; set; }
        public decimal Apertura2 { get; set; }
        public decimal Cierre { get; set; }
        public decimal OtrosIngresos { get; set; }
        public decimal RetirosEfectivo { get; set; }
        public string estado { get; set; }
        public int turno { get; set; }
        public string supervisor { get; set; }
        public int revisadoS { get; set; }
        public int EnviadoS { get; set; }
        public int RecibidoG { get; set; }
        public int AprobadoG { get; set; }
        public decimal montotrans { get; set; }
        public decimal valorDeposito { get; set; }
        public decimal Casino { get; set; }
        public decimal BaseFinal { get; set; }
        public bool existe { get; set; }
    }

    /// <summary>
    /// Each row is a list of untyped values, and the type itself does not tie a row's length to
    /// Columnas.Count; both lists start empty.
    /// </summary>
    public class ArqueoTablaDto {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// Carries the fields for a new arqueo, a subset of ArqueoDto; codarqueo and codempresa are
    /// plain ints, so an unset value reads as 0.
    /// </summary>
    public class ArqueoAgregarInputDto {
        public int codarqueo { get; set; }
        public DateTime fecha { get; set; }
        public string sucursal { get; set; }
        public string usuario { get; set; }
        public string codcaja { get; set; }
        public decimal montotarjeta { get; set; }
        public decimal montocheque { get; set; }
        public int turno { get; set; }
        public decimal montocaja { get; set; }
        public decimal montorecuento { get; set; }
        public decimal diferencia { get; set; }
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
        public int codempresa { get; set; }
        public string observacion { get; set; }
        public string vendedor { get; set; }
        public string equipo { get; set; }
    }

    /// <summary>
    /// Shares most amount fields with ArqueoCerrarAtomicoInputDto but also carries supervisor. Its
    /// strings have no initializers, so estado and observacion are null unless set.
    /// </summary>
    public class ArqueoActualizarObservacionMontosInputDto {
        public string estado { get; set; }
        public string supervisor { get; set; }
        public string observacion { get; set; }
        public decimal montotarjeta { get; set; }
        public decimal montocheque { get; set; }
        public decimal montoTransferencia { get; set; }
        public decimal montoDeposito { get; set; }
        public decimal montocaja { get; set; }
        public decimal RetirosEfectivo { get; set; }
        public decimal otrosingresos { get; set; }
        public decimal total { get; set; }
        public DateTime fechafin { get; set; }
        public int codarqueo { get; set; }
        public int corregido { get; set; }
        public int codempresa { get; set; }
        public decimal casino { get; set; }
        public decimal ventaNegativa { get; set; }
        public decimal BaseFinal { get; set; }
    }

    public class ArqueoCerrarAtomicoInputDto {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public decimal montotarjeta { get; set; }
        public decimal montocheque { get; set; }
        public decimal montoTransferencia { get; set; }
        public decimal montoDeposito { get; set; }
        public decimal montocaja { get; set; }
        public decimal RetirosEfectivo { get; set; }
        public decimal otrosingresos { get; set; }
        public decimal total { get; set; }
        public DateTime fechafin { get; set; }
        public int corregido { get; set; }
        public decimal casino { get; set; }
        public decimal ventaNegativa { get; set; }
        public decimal BaseFinal { get; set; }
        /// <summary>
        /// detalles has no initializer, so it is null unless the caller supplies a list, unlike
        /// detalles in ArqueoGuardarInicialAtomicoInputDto.
        /// </summary>
        public List<DetalleArqueoDto> detalles { get; set; }
        /// <summary>
        /// estado starts as "C" and observacion as an empty string, so a request that omits them
        /// still carries these values.
        /// </summary>
        public string estado { get; set; } = "C";
        public string observacion { get; set; } = "";
    }
}
