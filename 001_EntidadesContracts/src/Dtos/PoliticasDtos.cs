/*
 * Defines the data shapes exchanged for commercial policies. These cover the policies in force for
 * a seller with a customer's block and credit state, supervisor PIN checks and approval requests
 * with their polling status, and exception logging with its report rows. They also cover cost
 * items and the maintenance views and save inputs for company, seller, customer, returned-cheque,
 * portfolio and supervisor settings. The types hold no logic. Every string defaults to text, so
 * only the DateTime? fields and PoliticasVigentesDto.Cliente can be null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class PoliticaVigenteDto
{
    public string Codpolitica { get; set; } = "";
    public string Ambito { get; set; } = "";
    public bool Activa { get; set; }
    public decimal Valor { get; set; }
}

/// <summary>
/// Creditoestado starts as "N" rather than empty text. Bloqueo is an int rather than a bool, so the
/// type allows more than two values.
/// </summary>
public class PoliticaClienteEstadoDto
{
    public string Codcliente { get; set; } = "";
    public int Bloqueo { get; set; }
    public string Motivobloqueo { get; set; } = "";
    public DateTime? Fechabloqueo { get; set; }
    public string Usuariobloqueo { get; set; } = "";
    public bool Creditoautorizado { get; set; }
    public string Creditoestado { get; set; } = "N";
    public string Motivocredito { get; set; } = "";
    public decimal Limite { get; set; }
    public int Dias { get; set; }
    public decimal Saldo { get; set; }
    public int Diasmora { get; set; }
    public DateTime? Ultimochequedevuelto { get; set; }
    public bool Encartera { get; set; }
    public string Codlista { get; set; } = "";
}

/// <summary>
/// Cliente is nullable, so a result can carry the seller code and the policy list with no customer
/// state.
/// </summary>
public class PoliticasVigentesDto
{
    public string Codvendedor { get; set; } = "";
    public List<PoliticaVigenteDto> Politicas { get; set; } = new();
    public PoliticaClienteEstadoDto? Cliente { get; set; }
}

public class PoliticaResultadoDto
{
    public bool Ok { get; set; }
    public string Mensaje { get; set; } = "";
}

public class PoliticaValidarPinInputDto
{
    public int Codempresa { get; set; }
    public string Supervisor { get; set; } = "";
    public string Pin { get; set; } = "";
    public string Codvendedor { get; set; } = "";
    public bool Separacion { get; set; }
}

/// <summary>
/// Both figures are kept so a logged exception shows what was asked and what was allowed, for
/// example Valorsolicitado 15 against Valorpermitido 10.
/// </summary>
public class PoliticaExcepcionInputDto
{
    public int Codempresa { get; set; }
    public string Codvendedor { get; set; } = "";
    public string Supervisor { get; set; } = "";
    public string Codpolitica { get; set; } = "";
    public decimal Valorsolicitado { get; set; }
    public decimal Valorpermitido { get; set; }
    public string Resultado { get; set; } = "";
    public string Formulario { get; set; } = "";
    public string Tipodoc { get; set; } = "";
    public string Numerodoc { get; set; } = "";
    public string Codcliente { get; set; } = "";
    public string Motivo { get; set; } = "";
}

/// <summary>
/// Pairs the Id of an already registered row with a document type and number, so that row can be
/// updated with them.
/// </summary>
public class PoliticaCompletarDocInputDto
{
    public int Codempresa { get; set; }
    /// <summary>Id de la fila registrada por la API.</summary>
    public long Id { get; set; }
    public string Tipodoc { get; set; } = "";
    public string Numerodoc { get; set; } = "";
}

public class PoliticaSupervisorElegibleDto
{
    public string Usuario { get; set; } = "";
    public string Nombre { get; set; } = "";
}

/// <summary>
/// Exige, SinSupervisor and Movil are independent flags. Elegibles starts empty, so callers can
/// iterate without a null check.
/// </summary>
public class PoliticaReglaSupervisorDto
{
    public bool Exige { get; set; }
    public bool SinSupervisor { get; set; }
    public bool Movil { get; set; }
    public string Codsucursal { get; set; } = "";
    public string Nombresucursal { get; set; } = "";
    public List<PoliticaSupervisorElegibleDto> Elegibles { get; set; } = new();
}

public class PoliticaSupervisorSolicitudInputDto
{
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public string Formulario { get; set; } = "";
    public string Operacion { get; set; } = "";
    public string Detalle { get; set; } = "";
    /// <summary>
    /// Ventana de aprobación en segundos. Por defecto 120.
    /// </summary>
    public int Segundos { get; set; } = 120;
}

/// <summary>
/// VenceEn is nullable, while Error defaults to empty text and can be read without a null check.
/// </summary>
public class PoliticaSupervisorSolicitudDto
{
    public long Id { get; set; }
    public DateTime? VenceEn { get; set; }
    public string Error { get; set; } = "";
}

/// <summary>
/// Holds a polling snapshot of one supervisor request: its state, who responded and through which
/// channel, and elapsed and remaining seconds sent as two separate values.
/// </summary>
public class PoliticaSupervisorSolicitudEstadoDto
{
    public string Estado { get; set; } = "";
    public string RespondidoPor { get; set; } = "";
    public string NombreRespondio { get; set; } = "";
    public string Motivo { get; set; } = "";
    public string Canal { get; set; } = "";
    public int Notificado { get; set; }
    public int SegundosRestantes { get; set; }
    public int SegundosTranscurridos { get; set; }
}

public class PoliticaCostoItemDto
{
    public string Codarticulo { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public decimal Costo { get; set; }
}

/// <summary>
/// Batches cost items for one company. Items starts empty, and each item names a product by
/// Codarticulo together with Codmedida.
/// </summary>
public class PoliticaCostosInputDto
{
    public int Codempresa { get; set; }
    public List<PoliticaCostoItemDto> Items { get; set; } = new();
}

/// <summary>
/// Alcance defaults to "A" here and in the save input, so an unset scope never arrives blank;
/// Fechamod and Usuariomod record the last change.
/// </summary>
public class PoliticaEmpresaDto
{
    public string Codpolitica { get; set; } = "";
    public string Ambito { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Descripcion { get; set; } = "";
    public string Tipovalor { get; set; } = "";
    public string Efecto { get; set; } = "";
    public bool Habilitada { get; set; }
    public decimal Valor { get; set; }
    public string Alcance { get; set; } = "A";
    public DateTime? Fechamod { get; set; }
    public string Usuariomod { get; set; } = "";
}

public class PoliticaGuardarEmpresaInputDto
{
    public int Codempresa { get; set; }
    public string Codpolitica { get; set; } = "";
    public bool Habilitada { get; set; }
    public decimal Valor { get; set; }
    public string Alcance { get; set; } = "A";
}

/// <summary>
/// Politicas is an int count here, not a list.
/// </summary>
public class PoliticaVendedorResumenDto
{
    public string Codvendedor { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Usuario { get; set; } = "";
    public bool Inactivo { get; set; }
    public int Politicas { get; set; }
}

/// <summary>
/// Puts the company-level Global fields beside the seller's own Asignada, Habilitada,
/// Usavalorpropio and Valor, with Efectiva as a separate flag, so both layers arrive in one row.
/// </summary>
public class PoliticaVendedorDto
{
    public string Codpolitica { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Tipovalor { get; set; } = "";
    public bool Globalhabilitada { get; set; }
    public decimal Globalvalor { get; set; }
    public string Globalalcance { get; set; } = "A";
    public bool Asignada { get; set; }
    public bool Habilitada { get; set; }
    public bool Usavalorpropio { get; set; }
    public decimal Valor { get; set; }
    public bool Efectiva { get; set; }
}

/// <summary>
/// Carries the seller-level fields of PoliticaVendedorDto and none of its Global fields.
/// </summary>
public class PoliticaGuardarVendedorInputDto
{
    public int Codempresa { get; set; }
    public string Codvendedor { get; set; } = "";
    public string Codpolitica { get; set; } = "";
    public bool Asignada { get; set; }
    public bool Habilitada { get; set; }
    public bool Usavalorpropio { get; set; }
    public decimal Valor { get; set; }
}

/// <summary>
/// Shares Bloqueo, the credit fields and the "N" default for Creditoestado with
/// PoliticaClienteEstadoDto, and adds Nombre and Ruc.
/// </summary>
public class PoliticaClienteRestriccionDto
{
    public string Codcliente { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Ruc { get; set; } = "";
    public int Bloqueo { get; set; }
    public string Motivobloqueo { get; set; } = "";
    public bool Creditoautorizado { get; set; }
    public string Creditoestado { get; set; } = "N";
    public string Motivocredito { get; set; } = "";
    public decimal Limite { get; set; }
    public int Dias { get; set; }
    public decimal Saldo { get; set; }
}

/// <summary>
/// Holds only block and credit settings; Limite, Dias and Saldo from the view are not part of this
/// input.
/// </summary>
public class PoliticaGuardarClienteInputDto
{
    public int Codempresa { get; set; }
    public string Codcliente { get; set; } = "";
    public int Bloqueo { get; set; }
    public string Motivobloqueo { get; set; } = "";
    public bool Creditoautorizado { get; set; }
    public string Creditoestado { get; set; } = "N";
    public string Motivocredito { get; set; } = "";
}

/// <summary>
/// Records one field change as before and after text, so numeric or boolean values appear as
/// strings.
/// </summary>
public class PoliticaClienteHistorialDto
{
    public int Id { get; set; }
    public DateTime Fecha { get; set; }
    public string Campo { get; set; } = "";
    public string Valorantes { get; set; } = "";
    public string Valornuevo { get; set; } = "";
    public string Motivo { get; set; } = "";
    public string Usuario { get; set; } = "";
}

/// <summary>
/// Fecha and Fechainc are both non-nullable DateTime values, and Anulado is a flag on the row
/// itself.
/// </summary>
public class PoliticaChequeDevueltoDto
{
    public int Id { get; set; }
    public DateTime Fecha { get; set; }
    public decimal Monto { get; set; }
    public DateTime Fechainc { get; set; }
    public bool Anulado { get; set; }
    public string Numerocheque { get; set; } = "";
    public string Banco { get; set; } = "";
    public string Observacion { get; set; } = "";
    public string Usuario { get; set; } = "";
}

public class PoliticaChequeInputDto
{
    public int Codempresa { get; set; }
    public string Codcliente { get; set; } = "";
    public string Numerocheque { get; set; } = "";
    public string Banco { get; set; } = "";
    public decimal Monto { get; set; }
    public DateTime Fecha { get; set; }
    public string Observacion { get; set; } = "";
}

/// <summary>
/// Identifies the cheque entry to deactivate by its int Id within the company.
/// </summary>
public class PoliticaChequeDesactivarInputDto
{
    public int Codempresa { get; set; }
    public int Id { get; set; }
}

public class PoliticaCarteraDto
{
    public string Codcliente { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Usuariomod { get; set; } = "";
    public DateTime? Fechamod { get; set; }
}

/// <summary>
/// Activo is the only flag, so one input shape covers both enabling and disabling the
/// customer-seller link.
/// </summary>
public class PoliticaCarteraInputDto
{
    public int Codempresa { get; set; }
    public string Codcliente { get; set; } = "";
    public string Codvendedor { get; set; } = "";
    public bool Activo { get; set; }
}

/// <summary>
/// Carries the failed-attempt count and the nullable Bloqueadohasta time beside the active flag and
/// the last-change fields.
/// </summary>
public class PoliticaSupervisorDto
{
    public string Usuario { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Perfil { get; set; } = "";
    public bool Activo { get; set; }
    public int Intentosfallidos { get; set; }
    public DateTime? Bloqueadohasta { get; set; }
    public DateTime? Fechamod { get; set; }
    public string Usuariomod { get; set; } = "";
}

public class PoliticaSupervisorInputDto
{
    public int Codempresa { get; set; }
    public string Usuario { get; set; } = "";
    public string Pin { get; set; } = "";
    public bool Activo { get; set; }
}

/// <summary>
/// Flattens a report row for display, with codes beside their names (Codvendedor/Vendedor,
/// Codpolitica/Politica, Codcliente/Cliente), Fechaservidor as the recorded time and Equipo as
/// extra text.
/// </summary>
public class PoliticaExcepcionReporteDto
{
    public long Id { get; set; }
    public DateTime Fechaservidor { get; set; }
    public string Usuario { get; set; } = "";
    public string Codvendedor { get; set; } = "";
    public string Vendedor { get; set; } = "";
    public string Supervisor { get; set; } = "";
    public string Codpolitica { get; set; } = "";
    public string Politica { get; set; } = "";
    public decimal Valorsolicitado { get; set; }
    public decimal Valorpermitido { get; set; }
    public string Resultado { get; set; } = "";
    public string Formulario { get; set; } = "";
    public string Tipodoc { get; set; } = "";
    public string Numerodoc { get; set; } = "";
    public string Codcliente { get; set; } = "";
    public string Cliente { get; set; } = "";
    public string Motivo { get; set; } = "";
    public string Equipo { get; set; } = "";
}
