/*
 * Defines the shapes for reading and saving an employee file, linking a photo, paging the employee
 * list, and the exit process: registering or cancelling an exit, and computing, saving, posting or
 * cancelling a settlement. Several inputs carry an IdempotencyKey, and the matching result types
 * echo it back along with Success, a Code, a TraceId, a Retryable flag and, in some of them, a
 * nullable SqlNumber. Settlement lines use RhFiniquitoLineaDto both for the breakdown and for the
 * alerts. No type holds logic.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Derives from RhEmpleadoDatosDto and adds the employee code, a photo file id and a version,
    /// all starting as empty strings. Iess is not initialized and stays null unless set.
    /// </summary>
    public class RhEmpleadoFichaDto : RhEmpleadoDatosDto
    {
        public string Codempleado { get; set; } = "";
        public string FotoFileId { get; set; } = "";
        public string Version { get; set; } = "";
        public RhEmpleadoIessDto Iess { get; set; }
    }

    public class RhEmpleadoGuardarAtomicoInputDto : RhEmpleadoDatosDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; } = "";
        /// <summary>
        /// A version string sent with the save; RhEmpleadoFichaDto and the result type each expose
        /// a Version of the same string type.
        /// </summary>
        public string VersionEsperada { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// All strings start empty, so a caller can read them without null checks. SqlNumber stays null
    /// when no number is set, and EsNuevo and Retryable default to false.
    /// </summary>
    public class RhEmpleadoGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; } = "";
        public string Error { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string Aviso { get; set; } = "";
        public string Campo { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
        public string TraceId { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
        public string Codempleado { get; set; } = "";
        public string Version { get; set; } = "";
        public bool EsNuevo { get; set; }
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
    }

    public class RhEmpleadoListaPaginaDto
    {
        /// <summary>
        /// The paging fields are plain ints, and nothing in the type checks Items.Count against
        /// TamanoPagina or TotalRegistros. Items starts as an empty list.
        /// </summary>
        public int TotalRegistros { get; set; }
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        public List<RhEmpleadoListaItemDto> Items { get; set; } = new List<RhEmpleadoListaItemDto>();
    }

    public class RhEmpleadoFotoVincularInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; } = "";
        /// <summary>
        /// FileId is a string id in the same form as FotoFileId on RhEmpleadoFichaDto.
        /// </summary>
        public string FileId { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    public class RhEmpleadoFotoVincularResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; } = "";
        public string Error { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
        public string TraceId { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
        public string FileId { get; set; } = "";
        public bool Retryable { get; set; }
        public int? SqlNumber { get; set; }
    }

    /// <summary>
    /// A narrow employee row that keeps only the codes, names, ci, status and Id_enReloj found in
    /// RhEmpleadoDto.
    /// </summary>
    public class RhEmpleadoParaVincularRelojDto
    {
        public string codempleado { get; set; }
        public string apellidos { get; set; }
        public string nombres { get; set; }
        public string ci { get; set; }
        public string Id_enReloj { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// Columnas and Filas form an untyped grid, while Desglose and Prestamos are typed lists. All
    /// four start null unless set.
    /// </summary>
    public class RhEmpleadoSalidaTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
        public List<RhFiniquitoLineaDto> Desglose { get; set; }
        public List<RhFiniquitoPrestamoDto> Prestamos { get; set; }
    }

    public class RhFiniquitoPrestamoDto
    {
        /// <summary>
        /// CodigoPrestamo is an int, the same type as the entries of PrestamosExcluidos in
        /// CalcularFiniquitoInputDto and GuardarFiniquitoInputDto.
        /// </summary>
        public int CodigoPrestamo { get; set; }
        public decimal Saldo { get; set; }
        public int Cuotas { get; set; }
        public bool EsIess { get; set; }
        public bool Incluir { get; set; }
    }

    public class RhFiniquitoLineaDto
    {
        public int Orden { get; set; }
        public string CodigoRubro { get; set; }
        public string Grupo { get; set; }
        public string Etiqueta { get; set; }
        /// <summary>
        /// Base and Factor are nullable, so a line can carry a Valor alone; nothing in the type
        /// computes Valor from them.
        /// </summary>
        public decimal? Base { get; set; }
        public decimal? Factor { get; set; }
        public decimal Valor { get; set; }
        public bool Aplica { get; set; }
        public string BaseLegal { get; set; }
        public string Explicacion { get; set; }
        public string Motivo { get; set; }
        public string TextoNorma { get; set; }
        public string Fuente { get; set; }
        /// <summary>
        /// FechaLimite is null when the line has no limit date.
        /// </summary>
        public DateTime? FechaLimite { get; set; }
    }

    // ── Registro de liquidación con respaldo legal ──

    public class RhFiniquitoSustentoDto
    {
        /// <summary>
        /// Keyed by CodigoRubro, the same string field as on RhFiniquitoLineaDto, which also
        /// carries TextoNorma and Fuente.
        /// </summary>
        public string CodigoRubro { get; set; }
        public string Tipo { get; set; }
        public string Articulo { get; set; }
        public string Titulo { get; set; }
        public string TextoNorma { get; set; }
        public string VersionNorma { get; set; }
        public string Fuente { get; set; }
        /// <summary>
        /// FechaRevision is non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime FechaRevision { get; set; }
    }

    public class FiniquitoSustentoInputDto
    {
        public int Codempresa { get; set; }
    }

    // ── Parámetros para calcular/guardar la salida ──

    public class RegistrarSalidaInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaSalida { get; set; }
        /// <summary>
        /// FechaAvisoIess is non-nullable, so an unset value reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime FechaAvisoIess { get; set; }
        public string CodCausa { get; set; }
        public string CausaTexto { get; set; }
        public string Observacion { get; set; }
        public string Usuario { get; set; }
    }

    public class AnularSalidaInputDto
    {
        public string IdempotencyKey { get; set; }
        /// <summary>
        /// Identifies the exit by Idsalida alone, with no company or employee code, unlike
        /// RegistrarSalidaInputDto.
        /// </summary>
        public int Idsalida { get; set; }
        public string Usuario { get; set; }
        public string Motivo { get; set; }
    }

    public class SalidaPorEmpleadoInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
    }

    public class CalcularFiniquitoInputDto
    {
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaSalida { get; set; }
        public string CodCausa { get; set; }
        public string Region { get; set; }
        public decimal SueldoPagadoFuera { get; set; }
        public decimal OtrosIngresos { get; set; }
        public string OtrosIngresosConcepto { get; set; }
        public decimal OtrosDescuentos { get; set; }
        public string OtrosDescuentosConcepto { get; set; }
        /// <summary>
        /// DescuentoAutorizado is a bare flag here; GuardarFiniquitoInputDto adds
        /// DescuentoAutorizacionRef as a reference string.
        /// </summary>
        public bool DescuentoAutorizado { get; set; }
        /// <summary>
        /// Not initialized, so the list is null by default and readers meet both null and empty
        /// lists.
        /// </summary>
        public List<int> PrestamosExcluidos { get; set; }
    }

    /// <summary>
    /// Carries every CalcularFiniquitoInputDto field plus Idsalida, FechaEntrada, the computed
    /// amounts and TotalFiniquito. Nothing in the type ties TotalFiniquito to the other amounts.
    /// </summary>
    public class GuardarFiniquitoInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Idsalida { get; set; }
        public int Codempresa { get; set; }
        public string Codempleado { get; set; }
        public DateTime FechaEntrada { get; set; }
        public DateTime FechaSalida { get; set; }
        public string CodCausa { get; set; }
        /// <summary>
        /// This is a decimal, so a fractional service time such as 2.5 years fits.
        /// </summary>
        public decimal AniosServicio { get; set; }
        public decimal Sueldo { get; set; }
        public int DiasTrabajadosMes { get; set; }
        public decimal SueldoProporcional { get; set; }
        public decimal DecimoTercero { get; set; }
        public decimal DecimoCuarto { get; set; }
        public decimal Vacaciones { get; set; }
        public decimal BonifDesahucio { get; set; }
        public decimal Indemnizacion { get; set; }
        public decimal OtrosIngresos { get; set; }
        public decimal Descuentos { get; set; }
        public decimal TotalFiniquito { get; set; }
        public string Usuario { get; set; }
        public string Region { get; set; }
        public decimal SueldoPagadoFuera { get; set; }
        public string OtrosIngresosConcepto { get; set; }
        public decimal OtrosDescuentos { get; set; }
        public string OtrosDescuentosConcepto { get; set; }
        public bool DescuentoAutorizado { get; set; }
        public string DescuentoAutorizacionRef { get; set; }
        public List<int> PrestamosExcluidos { get; set; }
    }

    /// <summary>
    /// Each amount is a separate decimal, FondoReservaDestino is free text and PorPagar is a bare
    /// flag; the type checks none of them.
    /// </summary>
    public class VerificarCuentasFiniquitoInputDto
    {
        public int Codempresa { get; set; }
        public decimal SueldoProp { get; set; }
        public decimal DecimoTercero { get; set; }
        public decimal DecimoCuarto { get; set; }
        public decimal Vacaciones { get; set; }
        public decimal BonifDesahucio { get; set; }
        public decimal Indemnizacion { get; set; }
        public decimal OtrosIngresos { get; set; }
        public decimal Descuentos { get; set; }
        public decimal FondoReserva { get; set; }
        public string FondoReservaDestino { get; set; }
        public decimal AporteIessPersonal { get; set; }
        public decimal OtrosDescuentos { get; set; }
        public decimal Adelantos { get; set; }
        public bool PorPagar { get; set; }
    }

    public class ContabilizarFiniquitoInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Idfiniquito { get; set; }
        public DateTime Fecha { get; set; }
        public int Ejercicio { get; set; }
        public string Codtipocomprobante { get; set; }
        public string Codcentrocostos { get; set; }
        public string Codcuentabancaria { get; set; }
        /// <summary>
        /// Nrocheque is an int, and RhEmpleadoSalidaOperacionResultDto returns its NumeroCheque as
        /// an int too.
        /// </summary>
        public int Nrocheque { get; set; }
        public decimal RetencionIR { get; set; }
        public string Usuario { get; set; }
    }

    public class AnularContabilizacionInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Idfiniquito { get; set; }
        public string Usuario { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// The ids for the exit, settlement, voucher, cheque, payment and movement sit together in one
    /// result. Ints that are not set read as 0, SaldoPorPagar stays null when unset, and Alertas
    /// starts null.
    /// </summary>
    public class RhEmpleadoSalidaOperacionResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; }
        public int IdSalida { get; set; }
        public int IdFiniquito { get; set; }
        public int NumeroComprobante { get; set; }
        public int NumeroCheque { get; set; }
        public string Estado { get; set; }
        public string Mensaje { get; set; }
        public int IdPago { get; set; }
        public int CodMovimiento { get; set; }
        public decimal? SaldoPorPagar { get; set; }
        public List<RhFiniquitoLineaDto> Alertas { get; set; }
    }
}
