/*
 * Carries one error event. It holds an id and timestamp, message and stack trace, application,
 * user and machine context, exception type names, HTTP call data, thread and runtime details,
 * fatal and imported flags, and grouping data. None of the strings have an initializer, so an
 * unset string is null.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class LogErrorInputDto
    {
        public string IdEvento { get; set; }

        /// <summary>
        /// This is non-nullable, so an unset value is `DateTime.MinValue`.
        /// </summary>
        public DateTime FechaClienteUtc { get; set; }

        public string Mensaje { get; set; }

        public string StackTrace { get; set; }

        public string App { get; set; }

        public string Origen { get; set; }

        /// <summary>
        /// `Severidad` and `Canal` are bytes, so they range from 0 to 255.
        /// </summary>
        public byte Severidad { get; set; }

        public string Usuario { get; set; }

        public string Maquina { get; set; }

        public int Codempresa { get; set; }

        public string EmpresaAlias { get; set; }

        public string InstalacionId { get; set; }

        public string VersionApp { get; set; }

        public byte Canal { get; set; }

        public string Categoria { get; set; }

        public string TipoCaptura { get; set; }

        public string ExcepcionTipo { get; set; }

        public string ExcepcionInternaTipo { get; set; }

        public string Formulario { get; set; }

        public string Operacion { get; set; }

        public string CorrelationId { get; set; }

        public string Endpoint { get; set; }

        public string MetodoHttp { get; set; }

        /// <summary>
        /// `StatusHttp` and `HiloId` are nullable, so an event can leave them unset.
        /// </summary>
        public int? StatusHttp { get; set; }

        public string Conectividad { get; set; }

        public int? HiloId { get; set; }

        public string HiloNombre { get; set; }

        public string SistemaOperativo { get; set; }

        public string Runtime { get; set; }

        public bool EsFatal { get; set; }

        public bool EsImportado { get; set; }

        public string ArchivoOrigen { get; set; }

        public string DatosContexto { get; set; }

        public string HashAgrupacion { get; set; }

    }
}
