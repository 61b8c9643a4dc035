using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

/// <summary>Respuesta de SOLO-LECTURA: si una clave de acceso fue rechazada por el SRI por "número usado".</summary>
public sealed class SriNumeroUsadoEstadoDto
{
    /// <summary>Texto base del estado de rechazo por número usado.</summary>
    public const string TextoEstado = "No autorizado - número ya usado en el SRI";

    public bool Existe { get; set; }
    public int CodEmpresa { get; set; }
    public int TipoOp { get; set; }
    public int IdDoc { get; set; }
    public string Estado { get; set; } = "";
    public string NumeroRechazado { get; set; } = "";
    public string ClaveRechazada { get; set; } = "";
    public string MensajeSri { get; set; } = "";
    public string UsuarioEmisor { get; set; } = "";
    public string NumeroNuevo { get; set; } = "";
    public string ClaveNueva { get; set; } = "";
    public string Serie { get; set; } = "";
    public bool Resuelto { get; set; }
    public DateTime? DetectadoUtc { get; set; }
    /// <summary>Siguiente secuencial propuesto.</summary>
    public long SiguienteSugerido { get; set; }
    /// <summary>Números recientemente usados.</summary>
    public List<string> UltimosUsados { get; set; } = new();
    /// <summary>Máximo de dígitos del número.</summary>
    public int MaxDigitos { get; set; } = 9;
    public bool PuedeRenumerar { get; set; }
    public string MotivoNoPuede { get; set; } = "";
}

/// <summary>Un documento sin resolver (para el modal al abrir "Enviar al SRI").</summary>
public sealed class SriNumeroUsadoPendienteDto
{
    public int TipoOp { get; set; }
    public int IdDoc { get; set; }
    public string Estado { get; set; } = "No autorizado - número ya usado en el SRI";
    public string NumeroRechazado { get; set; } = "";
    public string MensajeSri { get; set; } = "";
    public string UsuarioEmisor { get; set; } = "";
    public DateTime DetectadoUtc { get; set; }
}

/// <summary>Todos los documentos de una EMPRESA con número usado SIN resolver.</summary>
public sealed class SriNumeroUsadoPendientesDto
{
    public int CodEmpresa { get; set; }
    public List<SriNumeroUsadoPendienteDto> Items { get; set; } = new();
}

/// <summary> Entrada para renumerar un documento rechazado por número usado. NumeroDeseado es opcional: si se
/// omite, el servidor usa el siguiente secuencial automatico. </summary>
public sealed class SriNumeroUsadoRenumerarInputDto
{
    public int CodEmpresa { get; set; }
    public int TipoOp { get; set; }
    public int IdDoc { get; set; }
    public long? NumeroDeseado { get; set; }
    public string IdempotencyKey { get; set; } = "";
}

/// <summary>Resultado de la renumeración de un documento rechazado por número usado.</summary>
public sealed class SriNumeroUsadoRenumerarResultDto
{
    public bool Success { get; set; }
    public bool YaResuelto { get; set; }
    public string Mensaje { get; set; } = "";
    public string Codigo { get; set; } = "";
    public string NumeroAnterior { get; set; } = "";
    public string NumeroNuevo { get; set; } = "";
    public string ClaveNueva { get; set; } = "";
}
