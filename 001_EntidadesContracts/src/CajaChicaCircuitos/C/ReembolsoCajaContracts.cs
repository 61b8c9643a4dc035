/*
 * Stable response codes for reimbursements paid from a cash fund, their HTTP mapping, and the
 * contracts of that flow: list the funds able to pay, evaluate a payment, authorize it against a
 * condition hash, pay it atomically, and reverse the payment. StatusHttp maps REE_ codes directly.
 * It sends codes that start with CCH_ to CajaChicaMotivo.StatusHttp and keeps only 200, 403 or 409
 * from that answer. The evaluation exposes HashCondiciones, and the authorize input carries
 * HashCondicionesEsperado for the caller to send back.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.CajaChicaCircuitos.C;

/// <summary>Código estable para reembolsos pagados por caja.</summary>
public static class ReembolsoCajaCodigos
{
    /// <summary>
    /// The only code that maps to 200 in the REE_ set.
    /// </summary>
    public const string Ok = "REE_OK";
    /// <summary>Datos mínimos ausentes o inválidos.</summary>
    public const string EntradaInvalida = "REE_ENTRADA_INVALIDA";
    public const string NoExiste = "REE_NO_EXISTE";
    /// <summary>El reembolso ya pasó a pagado o anulado.</summary>
    public const string EstadoInvalido = "REE_ESTADO_INVALIDO";
    /// <summary>Perfil o tipo diferente de EFECTIVO.</summary>
    public const string TipoNoPagableCaja = "REE_TIPO_NO_PAGABLE_CAJA";
    /// <summary>
    /// Not in any listed group, so StatusHttp returns 422 for it.
    /// </summary>
    public const string CajaRecaudacion = "REE_CAJA_RECAUDACION";
    /// <summary>Caja fuera del permiso operativo.</summary>
    public const string CajaSinAcceso = "REE_CAJA_SIN_ACCESO";
    /// <summary>
    /// Falls to the default branch, giving 422.
    /// </summary>
    public const string TipoMovimientoNoEgreso = "REE_TIPO_MOVIMIENTO_NO_EGRESO";
    public const string CorrelativoInconsistente = "REE_CORRELATIVO_INCONSISTENTE";
    public const string NoPagadoPorCaja = "REE_NO_PAGADO_POR_CAJA";
    public const string YaRendido = "REE_YA_RENDIDO";
    public const string CierreNoDisponible = "REE_CIERRE_NO_DISPONIBLE";
    public const string PeriodoCerrado = "REE_PERIODO_CERRADO";
    public const string RutaReemplazada = "REE_RUTA_REEMPLAZADA";
    public const string MotivoRequerido = "REE_MOTIVO_REQUERIDO";
    public const string AnticipoSinCuenta = "REE_ANTICIPO_SIN_CUENTA";
    /// <summary>
    /// Part of the 409 conflict group, together with state, period, correlative, rendered, closure
    /// and route codes.
    /// </summary>
    public const string GastoYaReconocido = "REE_GASTO_YA_RECONOCIDO";

    /// <summary>Relaciona el código con su semántica HTTP.</summary>
    public static int StatusHttp(string? codigo)
    {
        // Constant patterns are tried first. A null code matches none of them and fails the CCH_
        // guard because of the ?? "", so it yields 422. The prefix test is ordinal and therefore
        // case-sensitive: "cch_x" gets 422. For "CCH_X", a 404 from CajaChicaMotivo becomes 422,
        // while 403 stays 403. Codes with no explicit case, such as EntradaInvalida or NoExiste,
        // also get 422.
        return codigo switch
        {
            Ok => 200,
            CajaSinAcceso => 403,
            EstadoInvalido or
            PeriodoCerrado or
            CorrelativoInconsistente or
            NoPagadoPorCaja or
            YaRendido or
            CierreNoDisponible or
            RutaReemplazada or
            GastoYaReconocido => 409,
            _ when (codigo ?? "").StartsWith("CCH_", System.StringComparison.Ordinal)
                => CajaChicaMotivo.StatusHttp(codigo) switch
                {
                    403 => 403,
                    409 => 409,
                    200 => 200,
                    _ => 422,
                },
            _ => 422,
        };
    }
}

/// <summary>
/// One fund the user may pay from. Saldo is a decimal balance.
/// </summary>
public class ReembolsoCajaPagadoraDto
{
    public string Codcaja { get; set; } = "";
    public string Nombre { get; set; } = "";
    /// <summary>PROPIA o OPERATIVA del usuario.</summary>
    public string Acceso { get; set; } = "";
    public decimal Saldo { get; set; }
    /// <summary>1 o 2; cero si no es caja chica.</summary>
    public int Nivel { get; set; }
    public string Descripcion { get; set; } = "";
}

/// <summary>
/// Cajas defaults to an empty list, so a result with no funds is not null.
/// </summary>
public class ReembolsoCajasPagadorasResultDto
{
    public bool Success { get; set; }
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public List<ReembolsoCajaPagadoraDto> Cajas { get; set; } = new();
}

/// <summary>Evaluación previa del rubro humano y de la autorización.</summary>
public class ReembolsoEvaluacionPagoDto
{
    public bool Success { get; set; }
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public int Codreembolso { get; set; }
    public string EstadoReembolso { get; set; } = "";
    public int Nivel { get; set; }
    public string Decision { get; set; } = "";
    public string CodigoDecision { get; set; } = "";
    public string MensajeDecision { get; set; } = "";
    public int PoliticaVersion { get; set; }
    public decimal MontoBruto { get; set; }
    public decimal MontoNeto { get; set; }
    public decimal SaldoDisponible { get; set; }
    /// <summary>True si la política obliga a aprobación previa.</summary>
    public bool RequiereAutorizacion { get; set; }
    /// <summary>
    /// Nullable, so "no valid authorization" is kept apart from an id.
    /// </summary>
    public System.Nullable<long> IdAutorizacionVigente { get; set; }
    /// <summary>
    /// AprobacionEquivalente comes with CodigoEquivalencia and MensajeEquivalencia as text.
    /// </summary>
    public bool AprobacionEquivalente { get; set; }
    public string CodigoEquivalencia { get; set; } = "";
    public string MensajeEquivalencia { get; set; } = "";
    /// <summary>Huella que la aprobación debe repetir.</summary>
    public string HashCondiciones { get; set; } = "";
    /// <summary>
    /// Warnings here are plain strings, while the payment-order result uses CajaChicaAdvertenciaDto
    /// items.
    /// </summary>
    public System.Collections.Generic.List<string> Advertencias { get; set; }
        = new System.Collections.Generic.List<string>();
}

/// <summary>Acepta en bloque las condiciones evaluadas.</summary>
public class ReembolsoAutorizarPagoInputDto
{
    public int Codempresa { get; set; }
    public int Codreembolso { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Codcaja { get; set; } = "";
    /// <summary>
    /// Slot where the caller echoes the evaluation's HashCondiciones.
    /// </summary>
    public string HashCondicionesEsperado { get; set; } = "";
}

public class ReembolsoAutorizarPagoResultDto
{
    public bool Success { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public int Codreembolso { get; set; }
    public string Autorizador { get; set; } = "";
    /// <summary>
    /// Non-nullable here, unlike the nullable IdAutorizacion in the payment result.
    /// </summary>
    public long IdAutorizacion { get; set; }
    public int PoliticaVersion { get; set; }
    /// <summary>Aprobaciones anteriores invalidadas por el cambio.</summary>
    public int AutorizacionesInvalidadas { get; set; }
}

/// <summary>Pagar el beneficiario humano y registrar egreso en caja chica.</summary>
public class ReembolsoPagoCajaAtomicoInputDto
{
    public int Codempresa { get; set; }
    public int Codreembolso { get; set; }
    /// <summary>Clave idempotente. Si se repite, devuelve el resultado.</summary>
    public string IdempotencyKey { get; set; } = "";
    /// <summary>Caja chica desde la cual sale el dinero.</summary>
    public string Codcaja { get; set; } = "";
    /// <summary>
    /// Movement type code. ReembolsoCajaCodigos.TipoMovimientoNoEgreso is one of the codes tied to
    /// this kind of value.
    /// </summary>
    public string Codtipo { get; set; } = "";
    public string Codsucursal { get; set; } = "";
    public string Documento { get; set; } = "";
    public string Descripcion { get; set; } = "";
    public string Codruta { get; set; } = "";
}

public class ReembolsoPagoCajaAtomicoResultDto
{
    public bool Success { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public int Codreembolso { get; set; }
    public int Codmovimiento { get; set; }
    public string Codtipo { get; set; } = "";
    /// <summary>Monto entregado al empleado o beneficiario.</summary>
    public decimal MontoPagado { get; set; }
    public string Estado { get; set; } = "";
    /// <summary>1 o 2 según el nivel de caja chica.</summary>
    public int Nivel { get; set; }
    public string Decision { get; set; } = "";
    public string TipoAutorizacion { get; set; } = "";
    public int PoliticaVersion { get; set; }
    /// <summary>
    /// Nullable, so a payment can report no authorization id.
    /// </summary>
    public System.Nullable<long> IdAutorizacion { get; set; }
    public System.Nullable<System.DateTime> FechaPago { get; set; }
    /// <summary>True si se reutilizó una clave existente.</summary>
    public bool YaPagado { get; set; }
    public string EstadoSustento { get; set; } = "";
    /// <summary>
    /// The voucher is identified by three ints: number, month and year.
    /// </summary>
    public int NumeroComprobante { get; set; }
    public int MesComprobante { get; set; }
    public int AnioComprobante { get; set; }
    /// <summary>Usuario autenticado.</summary>
    public string UsuarioPaga { get; set; } = "";
    /// <summary>
    /// Starts as an empty list.
    /// </summary>
    public System.Collections.Generic.List<string> Advertencias { get; set; }
        = new System.Collections.Generic.List<string>();
}

/// <summary>Reversa una devolución de pago por caja.</summary>
public class ReembolsoAnularPagoCajaInputDto
{
    public int Codempresa { get; set; }
    public int Codreembolso { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Motivo { get; set; } = "";
}

public class ReembolsoAnularPagoCajaResultDto
{
    public bool Success { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public int Codreembolso { get; set; }
    /// <summary>
    /// The reversed movement is returned by id, together with both voucher numbers.
    /// </summary>
    public int CodmovimientoAnulado { get; set; }
    /// <summary>Monto que vuelve al saldo de la caja.</summary>
    public decimal MontoDevueltoACaja { get; set; }
    /// <summary>Estado final del reembolso.</summary>
    public string Estado { get; set; } = "";
    public int NumeroComprobanteOriginal { get; set; }
    /// <summary>
    /// The reverse voucher number is kept apart from NumeroComprobanteOriginal, so both sides of
    /// the reversal can be traced.
    /// </summary>
    public int NumeroComprobanteReverso { get; set; }
}
