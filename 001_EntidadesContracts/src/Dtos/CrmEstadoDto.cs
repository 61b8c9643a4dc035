/*
 * Carries CRM availability flags and a company code, with a derived permission, plus dashboard
 * counters.
 */
namespace Entidades.Contracts.Dtos
{
    public sealed class CrmEstadoDto
    {
        public bool Disponible { get; set; }

        public string VersionEsquema { get; set; }

        public string Mensaje { get; set; }

        public bool Habilitado { get; set; }

        public bool TienePermiso { get; set; }

        public int CodEmpresa { get; set; }

        /// <summary>
        /// Derived, not stored: true only when all three flags are true; for example, Disponible
        /// true, Habilitado true and TienePermiso false give false.
        /// </summary>
        public bool PermiteCrm
        {
            get { return Disponible && Habilitado && TienePermiso; }
        }
    }

    public sealed class CrmResumenDto
    {
        public int Cuentas { get; set; }

        public int LeadsAbiertos { get; set; }

        public int OportunidadesAbiertas { get; set; }

        public decimal PipelineValor { get; set; }

        public int ActividadesVencidas { get; set; }

        public int SolicitudesPrivacidadPendientes { get; set; }
    }
}
