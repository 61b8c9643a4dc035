/*
 * Carries one CIF pool and the data of its current version in a single flat object. The pool and
 * driver fields come first, then the version fields, and cuentas holds that version's accounts.
 * Strings start as empty text and the list starts empty, so vigentedesde and vigentehasta are the
 * only members that may be null.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Pool/driver CIF + su versión vigente. cuentas incluye las cuentas de la versión.
/// </summary>
public class PcifPoolDto
{
    // ── pool ──
    public int codempresa { get; set; }
    public int poolid { get; set; }
    public string nombre { get; set; } = "";
    public int drivertipo { get; set; }
    public int driverid { get; set; }
    public string drivercodigo { get; set; } = "";
    public string drivernombre { get; set; } = "";
    public string driverunidad { get; set; } = "";
    public bool esvariable { get; set; }
    public string codcuentagasto { get; set; } = "";
    public bool activo { get; set; }

    // ── versión vigente ──
    public long poolversionid { get; set; }
    public int version { get; set; }
    public string usuario { get; set; } = "";
    public DateTime? vigentedesde { get; set; }
    public DateTime? vigentehasta { get; set; }
    public string estadoVersion { get; set; } = "";
    public string motivocambio { get; set; } = "";
    public List<PcifCuentaDto> cuentas { get; set; } = new();
}
