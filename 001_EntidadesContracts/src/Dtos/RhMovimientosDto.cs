using System;
using Entidades.Contracts.Attributes;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// DTO con TODOS los columns de la tabla 'movimientos'.
    /// Se mantiene separado de las entidades de acceso a datos para un mapeo 1:1
    /// contra rh_movimientos.
    /// </summary>
    public class RhMovimientosDto
    {
        /// <summary>
        /// Spec: Código del movimiento
        /// Mapeo: Columna física "codmovimiento" de tabla 'movimientos'
        /// </summary>
        public int codmovimiento { get; set; }

        /// <summary>
        /// Spec: Código
        /// Mapeo: Columna física "codigo" de tabla 'movimientos'
        /// </summary>
        public int codigo { get; set; }

        /// <summary>
        /// Spec: Descripción del movimiento
        /// Mapeo: Columna física "descripcion" de tabla 'movimientos'
        /// </summary>
        public string descripcion { get; set; }

        /// <summary>
        /// Spec: Código del empleado
        /// Mapeo: Columna física "codempleado" de tabla 'movimientos'
        /// </summary>
        public string codempleado { get; set; }

        /// <summary>
        /// Spec: Equipo
        /// Mapeo: Columna física "equipo" de tabla 'movimientos'
        /// </summary>
        public string equipo { get; set; }

        /// <summary>
        /// Spec: Fecha de emisión del movimiento — datetime (NO es fecha de processing de payroll).
        /// Mapeo: Columna física "fecha" de tabla 'movimientos'
        /// </summary>
        public DateTime fecha { get; set; }

        /// <summary>
        /// Spec: Fecha incremental.
        /// Mapeo: Columna física "fechainc" de tabla 'movimientos'
        /// </summary>
        public DateTime fechainc { get; set; }

        /// <summary>
        /// Spec: Valor del movimiento
        /// Mapeo: Columna física "valor" de tabla 'movimientos'
        /// </summary>
        public double valor { get; set; }

        /// <summary>
        /// Spec: Usuario
        /// Mapeo: Columna física "usuario" de tabla 'movimientos'
        /// </summary>
        public string usuario { get; set; }

        /// <summary>
        /// Spec: Anulado
        /// Mapeo: Columna física "anulado" de tabla 'movimientos'
        /// </summary>
        [NoBind]
        public int anulado { get; set; }

        /// <summary>
        /// Spec: Descontado
        /// Mapeo: Columna física "descontado" de tabla 'movimientos'
        /// </summary>
        public int descontado { get; set; }

        /// <summary>
        /// Spec: Código de la empresa
        /// Mapeo: Columna física "codempresa" de tabla 'movimientos'
        /// </summary>
        public int codempresa { get; set; }

        /// <summary>
        /// Spec: Tipo: "CE"=cuenta grupal (bono múltiple sin 003), "VA"=anticipo (003 '5-07-27-00020'), "DESC"=descuento (003).
        /// Mapeo: Columna física "tipo" de tabla 'movimientos'
        /// </summary>
        public string tipoMov { get; set; }

        /// <summary>
        /// Spec: Código de cuenta contable
        /// Mapeo: Columna física "codcuenta" de tabla 'movimientos'
        /// </summary>
        public string codcuenta { get; set; }

        /// <summary>
        /// Spec: Código de caja/banco
        /// Mapeo: Columna física "cajabco" de tabla 'movimientos'
        /// </summary>
        public string cajabco { get; set; }

        /// <summary>
        /// Spec: Código del descuento
        /// Mapeo: Columna física "coddescuento" de tabla 'movimientos'
        /// </summary>
        public string coddescuento { get; set; }
    }
}
