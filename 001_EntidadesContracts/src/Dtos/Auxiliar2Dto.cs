/*
 * Carries a codigo, tipo and detalle with a date range from fechaini to fechafin for one
 * codempresa.
 */
using System;

namespace Entidades.Contracts.Dtos;

public class Auxiliar2Dto
{
    public string codigo { get; set; }
    public DateTime fechaini { get; set; }
    public DateTime fechafin { get; set; }
    public int codempresa { get; set; }
    public string tipo { get; set; }
    public string detalle { get; set; }
}
