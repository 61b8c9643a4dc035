namespace AplicacionContable
{
    /// <summary>
    /// Resultado de la consulta "Actualizar sistema" al servicio de actualización (pipe
    /// <c>BradarenUpdater</c>), tal como lo arma <see cref="ActualizadorLegacy.InterpretarCheck"/>.
    /// </summary>
    public sealed class EstadoActualizacion
    {
        public ResultadoActualizacion Resultado { get; set; }
        public string VersionLocal { get; set; }
        public string VersionServidor { get; set; }
        public string Codigo { get; set; }
    }

    public enum ResultadoActualizacion
    {
        Listo,
        SinServicio,
        AlDia,
        AlDiaVersionDistinta,
        SinManifiesto,
        RequiereIntervencion,
        NoAutorizado,
        SinNovedad,
        Error
    }
}
