/*
 * Describes Ejercicio records by number, start and end date, status and company, plus the inputs
 * and results for closing, searching, and atomically saving or deleting them. The atomic save
 * input carries the header together with a Detalles list of rows, each with a registro, mes, anio,
 * comprobante number, status and indicador. The save and delete results share one shape: a success
 * flag, error text, code, trace id, a Retryable flag and the failing step.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class EjercicioDto
    {
        public int ejercicio { get; set; }
        /// <summary>
        /// DateTime is a value type, so a date that the source omits arrives as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime fechainicial { get; set; }
        public DateTime fechafinal { get; set; }
        public string status { get; set; }
        public int codempresa { get; set; }
    }

    public class EjercicioListaDto
    {
        public int ejercicio { get; set; }
        public DateTime fechainicial { get; set; }
        public DateTime fechafinal { get; set; }
        public string status { get; set; }
    }

    public class EjercicioValidezPeriodoDto
    {
        public string status { get; set; }
    }

    public class EjercicioCerrarInputDto
    {
        public string estado { get; set; }
        public int anio { get; set; }
        public int codempresa { get; set; }
    }

    public class EjercicioBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class EjercicioBuscarDto
    {
        public int ejercicio { get; set; }
        public DateTime fechainicial { get; set; }
        public DateTime fechafinal { get; set; }
        public string status { get; set; }
    }

    public class EjercicioGuardarAtomicoInputDto
    {
        public bool EsNuevo { get; set; }
        public int ejercicio { get; set; }
        public DateTime fechainicial { get; set; }
        public DateTime fechafinal { get; set; }
        public string status { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// Detalles has no initializer and is null unless supplied, so consumers see either null or
        /// a list, possibly empty.
        /// </summary>
        public List<EjercicioDetalleItemDto> Detalles { get; set; }
    }

    public class EjercicioDetalleItemDto
    {
        public int registro { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int numerocomprobante { get; set; }
        public string status { get; set; }
        public string indicador { get; set; }
    }

    public class EjercicioGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    public class EjercicioEliminarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }
}
