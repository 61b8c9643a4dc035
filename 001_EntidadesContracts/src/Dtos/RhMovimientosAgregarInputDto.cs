using System;
using Entidades.Contracts.Attributes;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Input DTO para el comando agregarMovimiento.
    /// Mapeo 1:1 con las columnas de la tabla 'movimientos'.
    /// </summary>
    public class RhMovimientosAgregarInputDto
    {
        public int      codmovimiento { get; set; }
        // ✅ IMPORTANTE: Mapea a columna física "codigo" de rh_movimientos.
        // NO implica que sea el código generado del movimiento — el valor llega del caller.
        public int      codigo        { get; set; }
        public string   descripcion   { get; set; }
        public string   codempleado   { get; set; }
        public string   equipo        { get; set; }
        public DateTime fecha         { get; set; }
        public double   valor         { get; set; }
        public string   usuario       { get; set; }
        // Columnas físicas de rh_movimientos.
        [NoBind]
        public int      anulado       { get; set; }
        public int      descontado    { get; set; }
        public int      codempresa    { get; set; }
        public string   tipoMov       { get; set; } // "CE"|"VA"|"DESC"
        public string   codcuenta     { get; set; }
        public string   cajabco       { get; set; }
        public string   coddescuento  { get; set; }
    }
}
