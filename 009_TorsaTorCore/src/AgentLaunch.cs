namespace TorsaTor.Core;

/// <summary>
/// Lo que el Agent recibe de Comercial por la línea de comandos. Sin validación
/// una cadena larga bloquearía la UI y una etiqueta vacía o con espacios
/// envenenaría el código operado.
/// </summary>
public sealed record AgentLaunch(bool Request, string? Empresa, string? Usuario, string? Sucursal,
    bool Tray = false)
{
    /// <summary>Inicio manual: no trae <c>--request</c>, debe pedirse el ID.</summary>
    public static readonly AgentLaunch Manual = new(false, null, null, null);

    public static AgentLaunch Parse(IReadOnlyList<string> args)
    {
        var request = false;
        var tray = false;
        string? empresa = null;
        string? usuario = null;
        string? sucursal = null;
        // Los flags de la UI de prueba los consume Program; aquí se dejan pasar.
        for (var i = 0; i < args.Count; i++)
        {
            var a = args[i];
            if (a is "--ui-smoke" or "--component-smoke") continue;
            if (a is "--tray")
            {
                if (tray) throw new ArgumentException("--tray está repetido.");
                tray = true;
                continue;
            }
            if (a is "--request")
            {
                if (request) throw new ArgumentException("--request está repetido.");
                request = true;
                continue;
            }
            if (a is not ("--empresa" or "--usuario" or "--sucursal"))
                throw new ArgumentException("Parámetro desconocido: " + a);
            if (i + 1 >= args.Count) throw new ArgumentException("Falta el valor de " + a + ".");
            var v = args[++i].Trim();
            if (!Protocol.ValidLabel(v))
                throw new ArgumentException("Valor inválido para " + a + " (1 a 80 caracteres, sin saltos de línea).");
            switch (a)
            {
                case "--empresa": if (empresa is not null) throw new ArgumentException("--empresa está repetido."); empresa = v; break;
                case "--usuario": if (usuario is not null) throw new ArgumentException("--usuario está repetido."); usuario = v; break;
                default: if (sucursal is not null) throw new ArgumentException("--sucursal está repetido."); sucursal = v; break;
            }
        }
        if (!request && (empresa ?? usuario ?? sucursal) is not null)
            throw new ArgumentException("--empresa, --usuario y --sucursal solo se usan con --request.");
        return new AgentLaunch(request, empresa, usuario, sucursal, tray);
    }
}
