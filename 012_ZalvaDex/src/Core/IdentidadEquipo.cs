using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace ZalvaDex.Core;

/// <summary>
/// Derivación del identificador estable del equipo para la elegibilidad de rollout.
///
/// <para>El valor bruto no sale de memoria: sólo se expone un hash salado, truncado a 16 caracteres
/// hexadecimales.</para>
/// </summary>
public static class IdentidadEquipo
{
    /// <summary>
    /// The salt is part of every derived id; changing it changes the id of every machine.
    /// </summary>
    private const string Sal = "bradaren";

    /// <summary>Identificador estable del equipo; se calcula una sola vez por proceso.</summary>
    public static string Id => _id.Value;

    /// <summary>
    /// Deriva el identificador a partir de una semilla ya leída. Expuesto para poder probar la
    /// derivación sin tocar el registro del equipo.
    /// </summary>
    public static string DesdeSemilla(string semilla)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Sal + ":" + (semilla ?? "").Trim().ToLowerInvariant()))).ToLowerInvariant()[..16];

    /// <summary>
    /// Lazy computes the value once per process, even when several threads read Id at once.
    /// </summary>
    private static readonly Lazy<string> _id = new(Calcular);

    private static string Calcular()
    {
        // El MachineGuid del equipo. HKLM, lectura: no requiere elevación.
        //
        // Se lee siempre la vista Registry64 para que el valor sea el mismo en procesos de 32 y 64 bits.
        try
        {
            // A 32-bit process without Registry64 would read the redirected view and could get a
            // different or missing value.
            using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            // A missing, non-string or blank value falls through to the machine-name fallback.
            if (key?.GetValue("MachineGuid") is string guid && !string.IsNullOrWhiteSpace(guid))
                return DesdeSemilla(guid);
        }
        catch
        {
            // sin acceso al registro: cae al degradado por nombre
        }

        // Degradado si el registro no expone el GUID: usa el nombre del equipo. No es tan estable ante un
        // cambio de nombre.
        return DesdeSemilla("nombre:" + Environment.MachineName);
    }
}
