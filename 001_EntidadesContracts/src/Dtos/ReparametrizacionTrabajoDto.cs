namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Estado de un trabajo de un lote de reparametrización.
    /// </summary>
    public sealed class ReparametrizacionTrabajoDto
    {
        /// <summary>Identificador del trabajo.</summary>
        public long IdTrabajo { get; set; }

        /// <summary>Empresa a la que pertenece el trabajo.</summary>
        public int Codempresa { get; set; }

        /// <summary>Lote al que pertenece.</summary>
        public System.Guid IdLote { get; set; }

        /// <summary>Cuenta / cuenta matriz / tanda FIC procesada por este trabajo.</summary>
        public string Accion { get; set; }

        public string Modo { get; set; }

        /// <summary>EN_COLA | EN_PROCESO | OK | ERROR | CANCELADO.</summary>
        public string Estado { get; set; }

        public int DiariosTotal { get; set; }
        public int DiariosHechos { get; set; }
        public int TandasTotal { get; set; }
        public int TandasHechas { get; set; }

        /// <summary>Mensaje de error en texto plano cuando Estado = ERROR.</summary>
        public string Error { get; set; }

        /// <summary>Aviso no bloqueante (p. ej. alta de cuenta replicada sin movimientos).</summary>
        public string Aviso { get; set; }

        public string Usuario { get; set; }
        public System.DateTime FechaAlta { get; set; }
        public System.DateTime? FechaInicio { get; set; }
        public System.DateTime? FechaFin { get; set; }

        /// <summary>
        /// True mientras el trabajo se está ejecutando o está en cola.
        /// </summary>
        public bool Activo => Estado == "EN_COLA" || Estado == "EN_PROCESO";
    }
}
