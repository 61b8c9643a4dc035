using System;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Proyección enriquecida de la tabla 'movimientos'.
    ///
    /// Alias SQL  ->  propiedad C#:
    ///   movimientos.codigo      -> codmovimientoOrigen  (columna 'codigo' es el origen del movimiento)
    ///   movimientos.valordesc   -> valorDesc
    ///   mismodatos.valordesc    -> saldo                (subquery: dp.valordesc AS saldo)
    ///   mismdmotivodesc.tipo    -> tipo                 (JOIN: mismdmotivodesc dmotdesc INNER JOIN formasdesc)
    ///   mismdmotivodesc.formadesc -> formaDesc
    ///   movimientos.codempresa  -> codempresa
    ///   movimientos.cuotas      -> cuotas
    ///   movimientos.fecha       -> fecha               (CONVERT(date,fecha,103) -> formato dd/MM/yyyy)
    ///   movimientos.anulado     -> anulado
    ///
    /// Campos del SELECT interno usados en WHERE/subquery:
    ///   descontado  -> MOV.descontado = 0 (filtro WHERE en subquery)
    /// </summary>
    public class RhMovimientosDescuentoDto
    {
        public int codigo                { get; set; }
        public int codmovimientoOrigen   { get; set; }
        public string codempleado        { get; set; }
        public double valorDesc          { get; set; }
        public double saldo              { get; set; }
        public string tipo               { get; set; }
        public string formaDesc          { get; set; }
        public int codempresa            { get; set; }
        public int cuotas                { get; set; }
        // CONVERT(date,fecha,103) = DD/MM/YYYY — DateTime JSON-serializado siempre como ISO 8601;
        // el frontend puede reformatear.
        public DateTime fecha            { get; set; }
        public int anulado               { get; set; }
    }
}
