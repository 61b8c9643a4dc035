using System;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Reglas del codigo operable de una medida de venta (artmedidaGen2). No forma
/// parte de la PK SQL: es un identificador escaneable/ordenable (1-5
/// alfanumerico, en mayusculas, aceptando digitos). La PK es
/// (codmedida,codempresa) con unicidad por empresa.
/// </summary>
public static class MedidaCodeRules
{
  public const int MaxLength = 5;

  public static string Normalize(string value) =>
      (value ?? "").Trim().ToUpperInvariant();

  public static bool IsValid(string value)
  {
    string s = Normalize(value);
    if (s.Length == 0 || s.Length > MaxLength)
      return false;
    bool tieneLetra = false;
    foreach (char c in s)
    {
      if (c >= 'A' && c <= 'Z')
        tieneLetra = true;
      else if (c < '0' || c > '9')
        return false;
    }
    return tieneLetra;
  }
}
