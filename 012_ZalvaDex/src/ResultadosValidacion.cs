/*
 * Result enums for validating an apply request and a regression request; Aceptada is zero in both.
 */
namespace ZalvaDex;

public enum ResultadoValidacionAplicacion
{
    Aceptada,
    NadaQueAplicar,
    RequiereIntervencion,
    OperacionEnCurso
}

public enum ResultadoValidacionRegresion
{
    Aceptada,
    SinVersionAnterior,
    InstalacionModificada,
    OperacionEnCurso,
    RequiereIntervencion
}
