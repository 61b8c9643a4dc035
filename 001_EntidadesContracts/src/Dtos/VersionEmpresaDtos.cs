using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Capacidad/función activa para una empresa y versión actual del desktop.
    /// Estos DTOs son el contrato liviano para guardar, leer y verificar qué funciones
    /// contrata cada cliente sin depender de banderas locales dispersas.
    /// NO valida permisos por usuario, módulo, modo, fallback ni transición legacy/completa.
    /// </summary>
    public class VersionEmpresaCapacidadDto
    {
        public string Codigo { get; set; } = "";
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string TipoValor { get; set; } = "";
        public string Valor { get; set; } = "";
        public string ValorPredeterminado { get; set; } = "";
        public bool EsAsignado { get; set; }
        public string OrigenLegacy { get; set; } = "";
        public string Origen { get; set; } = "";
        public DateTime? FechaModificacion { get; set; }
        public string ValorEdicion { get; set; }
    }

    /// <summary>
    /// Compuerta de superficie de navegación derivada de capacidades.
    /// Evaluadas=false mantiene el fallo abierto; no representa permisos de usuario,
    /// seguridad de datos ni disponibilidad de módulo.
    /// </summary>
    public class VersionEmpresaPoliticasUiDto
    {
        public bool Evaluadas { get; set; }
        public bool MenuOperativoReducido { get; set; }
        public bool MostrarCuentasFormaPago { get; set; }
        public bool MostrarRutaOperativa { get; set; }
        public bool MostrarGuiaCamaronera { get; set; }
        public bool MostrarCircuitoVentanilla { get; set; }
        public bool MostrarBuscadorGuiasHouse { get; set; }
    }

    /// <summary>
    /// Snapshot actual de capacidades por empresa.
    /// VersionToken y Capacidades deben consumirse juntos: token vacío indica catálogo no
    /// gobernado o sin lectura válida.
    /// PoliticasUi es una compuerta derivada.
    /// </summary>
    public class VersionEmpresaSnapshotDto
    {
        public int CodEmpresa { get; set; }
        /// <summary>
        /// Token para detectar cambios en las capacidades de la empresa.
        /// </summary>
        public string VersionToken { get; set; } = "";
        public List<VersionEmpresaCapacidadDto> Capacidades { get; set; } = new List<VersionEmpresaCapacidadDto>();
        public VersionEmpresaPoliticasUiDto PoliticasUi { get; set; } = new VersionEmpresaPoliticasUiDto();
    }

    /// <summary>
    /// Asignación de una capacidad para una empresa.
    /// </summary>
    public class VersionEmpresaAsignacionInputDto
    {
        public string Codigo { get; set; } = "";
        public string Valor { get; set; } = "";
        public bool Activo { get; set; } = true;
        public string OrigenLegacy { get; set; } = "";
    }

    public class VersionEmpresaGuardarInputDto
    {
        public int CodEmpresa { get; set; }
        public List<VersionEmpresaAsignacionInputDto> Asignaciones { get; set; } = new List<VersionEmpresaAsignacionInputDto>();
    }

    public class VersionEmpresaGuardarResultDto
    {
        public bool Ok { get; set; }
        public int CodEmpresa { get; set; }
        public int AsignacionesProcesadas { get; set; }
        public VersionEmpresaSnapshotDto Snapshot { get; set; }
        public string Mensaje { get; set; } = "";
    }
}
