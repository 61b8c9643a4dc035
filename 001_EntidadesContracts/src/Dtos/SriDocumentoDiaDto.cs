/*
 * One document row for a day's SRI view: operation type and document id, number, counterparty,
 * emission date and total, SRI status and message, email delivery outcome, and rejection origin.
 */
using System;

namespace Entidades.Contracts.Dtos;

public class SriDocumentoDiaDto
{
    public int TipoOp { get; set; }
    public string Tipo { get; set; }
    public int IdDoc { get; set; }
    public string Numero { get; set; }
    public string Tercero { get; set; }
    public DateTime? FechaEmision { get; set; }
    public decimal Total { get; set; }
    public string EstadoSri { get; set; }
    /// <summary>
    /// Carried as text, unlike FechaEmision, which is a nullable DateTime.
    /// </summary>
    public string FechaAutorizacion { get; set; }
    public string MensajeSri { get; set; }
    public bool CorreoEnviado { get; set; }
    public string CorreoErrorCodigo { get; set; }
    public string CorreoErrorTexto { get; set; }
    /// <summary>
    /// ConsultasAgotadas and CorreoEnviado default to false when not set.
    /// </summary>
    public bool ConsultasAgotadas { get; set; }
    public string OrigenRechazo { get; set; }
}
