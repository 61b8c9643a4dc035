/*
 * Shapes for per-entry mismatch handling. They are a column-and-rows table, a repair request keyed
 * by comprobante number, mes, anio and ejercicio, and a request naming a source document by origen
 * and nroorigen. A result carries an optional entry number and text fields, and proposed lines
 * carry debe and haber amounts.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DescuadrePorAsientoTablaDto
    {
        /// <summary>
        /// Unlike DashBoardTablaDto, Columnas and Filas here have no initializer and start null.
        /// </summary>
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class DescuadrePorAsientoRepararInputDto
    {
        public int numerocomprobante { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string tipo_fix { get; set; }
        public string usuario { get; set; }
        /// <summary>
        /// Nullable, so a repair request can leave the amount out entirely instead of sending zero.
        /// </summary>
        public decimal? diferencia { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// True = inserta la fila aunque la suma este balanceada (caso borrar_linea).
        /// </summary>
        public bool forzar { get; set; }
    }

    public class DescuadreDocumentoInputDto
    {
        public int codempresa { get; set; }
        public long nroorigen { get; set; }
        /// <summary>
        /// Defaults to an empty string, while nroorigen is a long that defaults to zero.
        /// </summary>
        public string origen { get; set; } = "";
    }

    public class DescuadreAccionResultDto
    {
        public bool Ok { get; set; }
        /// <summary>
        /// Nullable so a result can report no entry number, while every string here starts empty
        /// rather than null.
        /// </summary>
        public int? Numerocomprobante { get; set; }
        public string Resultado { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string AccionSugerida { get; set; } = "";
        public string Code { get; set; } = "";
        public string TraceId { get; set; } = "";
    }

    public class DescuadrePropuestaLineaDto
    {
        public string codcuenta { get; set; } = "";
        public string nombrecuenta { get; set; } = "";
        public string descripcion { get; set; } = "";
        /// <summary>
        /// debe and haber are decimal amounts; a proposed line carries both rather than one signed
        /// value.
        /// </summary>
        public decimal debe { get; set; }
        public decimal haber { get; set; }
    }
}
