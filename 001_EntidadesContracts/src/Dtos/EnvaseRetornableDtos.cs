/*
 * Holds the container state vocabulary and the data shapes for returnable containers.
 * EstadoEnvaseValores holds all the logic. Its state methods, other than EsValido, run input
 * through Normalizar, where null or blank becomes DISPONIBLE. They then map the state to a visible
 * number, a description, a blocking flag or an article code. The remaining classes only carry
 * data: container records, save and state-change requests, import rows and results, purchase lines
 * for registering new units, summaries, and the containers assigned to a dispatch guide.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
  /// <summary>
  /// Estado de un envase: los 4 valores validos, su numeracion visible 1-4
  /// y su codigo de articulo asociado.
  /// </summary>
  public static class EstadoEnvaseValores
  {
    /// <summary>
    /// The state strings are upper-case because the methods below compare Normalizar's upper-cased
    /// output with plain ==.
    /// </summary>
    public const string Disponible = "DISPONIBLE";
    public const string Deteriorado = "DETERIORADO";
    public const string Destruido = "DESTRUIDO";
    public const string Perdido = "PERDIDO";

    /// <summary>
    /// P and D are derived from a state, X is recognized only by EsBaja, and the active code is the
    /// empty string.
    /// </summary>
    public const string CodigoArticuloPerdido = "P";
    public const string CodigoArticuloDestruido = "D";
    public const string CodigoArticuloBaja = "X";
    public const string CodigoArticuloActivo = "";

    /// <summary>
    /// Trims and upper-cases with the invariant culture. Null, empty or whitespace-only input
    /// becomes DISPONIBLE. Any other text comes back upper-cased even when it is not a known state,
    /// e.g. " roto " gives "ROTO".
    /// </summary>
    public static string Normalizar(string value)
    {
      string v = (value ?? "").Trim().ToUpperInvariant();
      return v == "" ? Disponible : v;
    }

    /// <summary>
    /// Unlike Normalizar, blank is not read as DISPONIBLE: null or whitespace trims to "" and
    /// returns false. Case is ignored, so " perdido " is valid.
    /// </summary>
    public static bool EsValido(string value)
    {
      string v = (value ?? "").Trim();
      return string.Equals(v, Disponible, StringComparison.OrdinalIgnoreCase)
        || string.Equals(v, Deteriorado, StringComparison.OrdinalIgnoreCase)
        || string.Equals(v, Destruido, StringComparison.OrdinalIgnoreCase)
        || string.Equals(v, Perdido, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// DESTRUIDO y PERDIDO bloquean la operacion; DETERIORADO y DISPONIBLE no.
    /// </summary>
    public static bool BloqueaOperacion(string value)
    {
      // Blank normalizes to DISPONIBLE, so a null state does not block; an unknown state such as
      // ROTO does not block either.
      string v = Normalizar(value);
      return v == Destruido || v == Perdido;
    }

    /// <summary>
    /// Numero visible: 1-Buen estado, 2-Deteriorado, 3-Perdido,
    /// 4-Desechado. DISPONIBLE reusa el 1.
    /// </summary>
    public static int Numero(string value)
    {
      // Unknown and blank states fall through to 1, e.g. null becomes DISPONIBLE and gives 1, and
      // "x" becomes "X" and also gives 1.
      string v = Normalizar(value);
      if (v == Deteriorado) return 2;
      if (v == Perdido) return 3;
      if (v == Destruido) return 4;
      return 1;
    }

    /// <summary>
    /// Descripcion visible: DISPONIBLE reusa "Buen estado" y DESTRUIDO se
    /// llama "Desechado".
    /// </summary>
    public static string Descripcion(string value)
    {
      string v = Normalizar(value);
      if (v == Deteriorado) return "Deteriorado";
      if (v == Destruido) return "Desechado";
      if (v == Perdido) return "Perdido";
      return "Buen estado";
    }

    public static string DescripcionNumerada(string value)
    {
      // Normalizes the input twice, once in each lookup; "deteriorado" gives "2 - Deteriorado" and
      // null gives "1 - Buen estado".
      return Numero(value).ToString() + " - " + Descripcion(value);
    }

    public static IReadOnlyList<string> Todos()
    {
      // Builds a new list on every call, ordered by visible number 1-4 rather than by the
      // declaration order of the constants.
      return new List<string> { Disponible, Deteriorado, Perdido, Destruido };
    }

    /// <summary>
    /// Mapea el estado al codigo de articulo ('' activo, 'P' PERDIDO,
    /// 'D' desecho). DETERIORADO conserva el codigo ''.
    /// </summary>
    public static string CodigoArticulo(string estadoEnvase)
    {
      // Unknown and blank states also map to the empty active code, so the result is always "",
      // "P" or "D" and never "X".
      string v = Normalizar(estadoEnvase);
      if (v == Perdido) return CodigoArticuloPerdido;
      if (v == Destruido) return CodigoArticuloDestruido;
      return CodigoArticuloActivo;
    }

    /// <summary>
    /// Solo P y D vienen del estado; cualquier otro codigo (p.ej. 'X')
    /// no se considera gestionado.
    /// </summary>
    public static bool EsCodigoGestionado(string codigoArticulo)
    {
      // Ignores case and surrounding spaces, so " p " counts; the empty active code returns false.
      string c = (codigoArticulo ?? "").Trim();
      return string.Equals(c, CodigoArticuloPerdido, StringComparison.OrdinalIgnoreCase)
        || string.Equals(c, CodigoArticuloDestruido, StringComparison.OrdinalIgnoreCase);
    }

    public static bool EsBaja(string codigoArticulo)
    {
      // Only X matches, so EsBaja and EsCodigoGestionado never both return true for the same code.
      return string.Equals((codigoArticulo ?? "").Trim(), CodigoArticuloBaja, StringComparison.OrdinalIgnoreCase);
    }
  }

  public class EnvaseGrupoDto
  {
    public string TipoEnvase { get; set; } = "";
    public string Codgrupo { get; set; } = "";
    public string Descripcion { get; set; } = "";
  }

  /// <summary>
  /// EstadoEnvase, NumeroEstado and DescripcionEstadoEnvase are stored separately and nothing here
  /// keeps them in step. Numero and Descripcion above compute the matching number and text from a
  /// state. NumeroEstado starts at 1.
  /// </summary>
  public class EnvaseRetornableDto
  {
    public int Codempresa { get; set; }
    public string Codarticulo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Modelo { get; set; } = "";
    public string Observacion { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public string NroPieza { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
    public string Codgrupo { get; set; } = "";
    public string DescripcionGrupo { get; set; } = "";
    public string EstadoLogistico { get; set; } = "";
    public string DescripcionEstadoLogistico { get; set; } = "";
    public string Placa { get; set; } = "";
    public string GuiaDoc { get; set; } = "";
    public string EstadoEnvase { get; set; } = "";
    public int NumeroEstado { get; set; } = 1;
    public string DescripcionEstadoEnvase { get; set; } = "";
    public string ObservacionEstado { get; set; } = "";
    public string DocumentoCompra { get; set; } = "";
    public string TipoResponsable { get; set; } = "";
    public string DescripcionTipoResponsable { get; set; } = "";
    public string IdResponsable { get; set; } = "";
    public string NombreResponsable { get; set; } = "";
    /// <summary>
    /// ViajeId and the dates are nullable; Codcompra is a plain int that is 0 when unset.
    /// </summary>
    public long? ViajeId { get; set; }
    public DateTime? FechaEstado { get; set; }
    public int Codcompra { get; set; }
    public DateTime? FechaSalidaUtc { get; set; }
  }

  /// <summary>
  /// Save request with descriptive fields only; it has no state field, which EnvaseCambiarEstadoDto
  /// carries instead.
  /// </summary>
  public class EnvaseGuardarDto
  {
    public int Codempresa { get; set; }
    public string Codarticulo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
    public string Codgrupo { get; set; } = "";
    public string Codmedida { get; set; } = "";
    public string Modelo { get; set; } = "";
    public string Observacion { get; set; } = "";
    public string NroPieza { get; set; } = "";
  }

  public class EnvaseCambiarEstadoDto
  {
    public int Codempresa { get; set; }
    public string Codarticulo { get; set; } = "";
    /// <summary>
    /// Plain string with no validation in this class; EsValido can test it regardless of case or
    /// surrounding spaces.
    /// </summary>
    public string Estado { get; set; } = "";
    public string Observacion { get; set; } = "";
  }

  /// <summary>
  /// Una fila de la importacion xlsx.
  /// </summary>
  public class EnvaseImportarFilaDto
  {
    /// <summary>
    /// Fila also appears on EnvaseImportarFilaResultDto, so each result line can be tied back to
    /// its input row.
    /// </summary>
    public int Fila { get; set; }
    public string Codarticulo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Codgrupo { get; set; } = "";
  }

  public class EnvaseImportarDto
  {
    public int Codempresa { get; set; }
    /// <summary>
    /// CodgrupoGeneral and TipoEnvase sit on the whole import, while each row may carry its own
    /// Codgrupo.
    /// </summary>
    public string CodgrupoGeneral { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
    public List<EnvaseImportarFilaDto> Filas { get; set; } = new List<EnvaseImportarFilaDto>();
  }

  public class EnvaseImportarFilaResultDto
  {
    public int Fila { get; set; }
    public bool Insertada { get; set; }
    public string Codarticulo { get; set; } = "";
    public string Motivo { get; set; } = "";
  }
  /// <summary>
  /// Insertadas and Rechazadas are stored counts; nothing in the class checks them against Detalle.
  /// </summary>
  public class EnvaseImportarResultDto
  {
    public bool Success { get; set; }
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public int Insertadas { get; set; }
    public int Rechazadas { get; set; }
    public List<EnvaseImportarFilaResultDto> Detalle { get; set; } = new List<EnvaseImportarFilaResultDto>();
  }

  /// <summary>
  /// The unit counts are independent ints; the class does not compute Pendientes from the others.
  /// </summary>
  public class EnvaseCompraDto
  {
    public int Codcompra { get; set; }
    public string Serie { get; set; } = "";
    public string Nrodoc { get; set; } = "";
    public DateTime? Fecemis { get; set; }

    public string Codproveedor { get; set; } = "";

    public int UnidadesBin { get; set; }
    public int UnidadesGaveta { get; set; }

    public int Registradas { get; set; }

    public string NombreProveedor { get; set; } = "";

    public int Pendientes { get; set; }
  }

  public class EnvaseCompraLineaDto
  {
    public int Codcompra { get; set; }
    public int Registro { get; set; }
    public string Codarticulo { get; set; } = "";
    public string NombreArticulo { get; set; } = "";
    public decimal Cantidad { get; set; }
    public int Unidades { get; set; }
    public int Registradas { get; set; }
    public int Pendientes { get; set; }
    public string TipoEnvase { get; set; } = "";
    public string Codgrupo { get; set; } = "";
  }

  /// <summary>
  /// Una unidad nueva bajo <c>EnvaseRegistrarDesdeCompraDto.Unidades</c>.
  /// </summary>
  public class EnvaseUnidadNuevaDto
  {
    public string Codarticulo { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
  }

  /// <summary>
  /// Codcompra and Registro match the key fields of EnvaseCompraLineaDto; Unidades starts as an
  /// empty list.
  /// </summary>
  public class EnvaseRegistrarDesdeCompraDto
  {
    public int Codempresa { get; set; }

    /// <summary>CODCOMPRA seleccionado en la bandeja de compra</summary>
    public int Codcompra { get; set; }

    public int Registro { get; set; }

    public List<EnvaseUnidadNuevaDto> Unidades { get; set; } = new List<EnvaseUnidadNuevaDto>();
  }
  /// <summary>
  /// Reuses EnvaseImportarFilaResultDto for per-unit detail, so registration and import report rows
  /// in the same shape.
  /// </summary>
  public class EnvaseRegistrarDesdeCompraResultDto
  {
    public bool Success { get; set; }
    public int Registradas { get; set; }
    public int Pendientes { get; set; }
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public List<EnvaseImportarFilaResultDto> Detalle { get; set; } = new List<EnvaseImportarFilaResultDto>();
  }

  /// <summary>
  /// Returns the container's resulting state with a nullable FechaEstado, plus GuiaDoc, Placa and
  /// the EnViaje flag.
  /// </summary>
  public class EnvaseWriteResultDto
  {
    public bool Success { get; set; }
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string Codarticulo { get; set; } = "";
    public string EstadoEnvase { get; set; } = "";
    public DateTime? FechaEstado { get; set; }

    public string GuiaDoc { get; set; } = "";

    public string Placa { get; set; } = "";
    public bool EnViaje { get; set; }
  }

  /// <summary>
  /// Each counter is an independent int; no code here checks that location or state counts add up
  /// to Total.
  /// </summary>
  public class EnvaseResumenTipoDto
  {
    public string TipoEnvase { get; set; } = "";
    public int Total { get; set; }
    public int EnEmpresa { get; set; }
    public int EnTransito { get; set; }
    public int EnClientes { get; set; }
    public int EnCamaroneras { get; set; }
    public int BuenEstado { get; set; }
    public int Deteriorados { get; set; }
    public int Perdidos { get; set; }
    public int Desechados { get; set; }
  }
  /// <summary>
  /// Here Bines and Gavetas are counts, whereas GuiaEnvasesDto uses the same names for lists of
  /// units.
  /// </summary>
  public class EnvaseResumenResponsableDto
  {
    public string TipoResponsable { get; set; } = "";
    public string DescripcionTipoResponsable { get; set; } = "";
    public string IdResponsable { get; set; } = "";
    public string NombreResponsable { get; set; } = "";
    public int Bines { get; set; }
    public int Gavetas { get; set; }
  }
  public class EnvaseResumenDto
  {
    public List<EnvaseResumenTipoDto> Tipos { get; set; } = new List<EnvaseResumenTipoDto>();
    public List<EnvaseResumenResponsableDto> PorResponsable { get; set; } = new List<EnvaseResumenResponsableDto>();
  }

  /// <summary>
  /// Una unidad de envase asignada a una guia de despacho.
  /// </summary>
  public class GuiaEnvaseUnidadDto
  {
    public string Codarticulo { get; set; } = "";
    public string CodigoBarra { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string TipoEnvase { get; set; } = "";
    public string EstadoEnvase { get; set; } = "";
    /// <summary>
    /// FechaSalidaUtc is required and FechaRetornoUtc nullable; Retornada is a separate flag that
    /// is not derived from the return date.
    /// </summary>
    public DateTime FechaSalidaUtc { get; set; }
    public DateTime? FechaRetornoUtc { get; set; }
    public bool Retornada { get; set; }
  }
  /// <summary>
  /// Guide with its containers split into Bines and Gavetas, both starting empty; Editable starts
  /// false.
  /// </summary>
  public class GuiaEnvasesDto
  {
    public int Codempresa { get; set; }
    public long Codremision { get; set; }
    public string GuiaDoc { get; set; } = "";
    public string Placa { get; set; } = "";
    public string EstadoGuia { get; set; } = "";
    public string TipoResponsable { get; set; } = "";
    public string DescripcionTipoResponsable { get; set; } = "";
    public string IdResponsable { get; set; } = "";
    public string NombreResponsable { get; set; } = "";
    public DateTime? FechaEmision { get; set; }
    public bool GuiaAnulada { get; set; }
    public long? ViajeId { get; set; }
    public string EstadoViaje { get; set; } = "";
    public string VersionViaje { get; set; } = "";

    public DateTime? FechaSalidaUtc { get; set; }

    public bool Editable { get; set; }
    public string MotivoSoloLectura { get; set; } = "";
    public List<GuiaEnvaseUnidadDto> Bines { get; set; } = new List<GuiaEnvaseUnidadDto>();
    public List<GuiaEnvaseUnidadDto> Gavetas { get; set; } = new List<GuiaEnvaseUnidadDto>();
  }

  /// <summary>
  /// Identifies containers by plain strings, unlike the unit objects in GuiaEnvasesDto;
  /// VersionViaje travels with the request.
  /// </summary>
  public class GuiaEnvasesGuardarDto
  {
    public int Codempresa { get; set; }
    public string VersionViaje { get; set; } = "";
    public List<string> Bines { get; set; } = new List<string>();
    public List<string> Gavetas { get; set; } = new List<string>();
  }
  /// <summary>
  /// Guia has no initializer and is null unless set; Agregadas and Quitadas are stored counts.
  /// </summary>
  public class GuiaEnvasesGuardarResultDto
  {
    public bool Success { get; set; }
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public long ViajeId { get; set; }
    public int Agregadas { get; set; }
    public int Quitadas { get; set; }
    public GuiaEnvasesDto Guia { get; set; }
  }
}
