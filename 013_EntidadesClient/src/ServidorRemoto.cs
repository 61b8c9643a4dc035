/*
 * Holds one servidorftp, cuentaftp, claveftp, destinoftp, claveseguridadzip and subir record, read
 * from and written to the service reached through ServiceLocator.ServidorRemoto. Building an
 * instance loads the record from Top1 and turns any null string into an empty one. Agregar and
 * Modificar send a snapshot of the current property values built by BuildDto. Every operation has
 * an async form and a synchronous form that blocks on the same service task.
 */
using System.Threading.Tasks;

namespace Entidades.Client;

public class ServidorRemoto
{
    public async Task<int> CantRegAsync() => await ServiceLocator.ServidorRemoto.CantReg().ConfigureAwait(false);

    public async Task AgregarAsync() => await ServiceLocator.ServidorRemoto.Agregar(BuildDto()).ConfigureAwait(false);

    public async Task ModificarAsync() => await ServiceLocator.ServidorRemoto.Modificar(BuildDto()).ConfigureAwait(false);

    /// <summary>
    /// Eliminar passes none of this instance's fields to the service.
    /// </summary>
    public async Task EliminarAsync() => await ServiceLocator.ServidorRemoto.Eliminar().ConfigureAwait(false);

    private async Task InitializeFromApiAsync()
    {
        var dto = await ServiceLocator.ServidorRemoto.Top1().ConfigureAwait(false);
        // When Top1 yields null, the properties keep their initializer values: empty strings and
        // subir 0.
        if (dto is not null)
        {
            servidorftp = dto.servidorftp ?? "";
            cuentaftp = dto.cuentaftp ?? "";
            claveftp = dto.claveftp ?? "";
            destinoftp = dto.destinoftp ?? "";
            claveseguridadzip = dto.claveseguridadzip ?? "";
            subir = dto.subir;
        }
    }

    /// <summary>
    /// Builds the instance through the parameterless constructor, which reads Top1 synchronously,
    /// and then reads Top1 again asynchronously before returning it.
    /// </summary>
    public static async Task<ServidorRemoto> CreateAsync()
    {
        var instance = new ServidorRemoto();
        await instance.InitializeFromApiAsync().ConfigureAwait(false);
        return instance;
    }

    public int subir { get; set; }
    public string servidorftp { get; set; } = "";
    public string cuentaftp { get; set; } = "";
    public string? claveftp { get; set; } = "";
    public string destinoftp { get; set; } = "";
    public string claveseguridadzip { get; set; } = "";

    public ServidorRemoto()
    {
        // Blocks the calling thread until Top1 completes, and any exception from the service comes
        // out of the constructor unwrapped.
        var dto = ServiceLocator.ServidorRemoto.Top1().GetAwaiter().GetResult();
        if (dto is not null)
        {
            servidorftp = dto.servidorftp ?? "";
            cuentaftp = dto.cuentaftp ?? "";
            claveftp = dto.claveftp ?? "";
            destinoftp = dto.destinoftp ?? "";
            claveseguridadzip = dto.claveseguridadzip ?? "";
            subir = dto.subir;
        }
    }

    public int CantReg() => ServiceLocator.ServidorRemoto.CantReg().GetAwaiter().GetResult();

    public void Agregar() => ServiceLocator.ServidorRemoto.Agregar(BuildDto()).GetAwaiter().GetResult();

    public void Modificar() => ServiceLocator.ServidorRemoto.Modificar(BuildDto()).GetAwaiter().GetResult();

    public void Eliminar() => ServiceLocator.ServidorRemoto.Eliminar().GetAwaiter().GetResult();

    /// <summary>
    /// Creates a fresh DTO on every call, so editing this object afterwards leaves a DTO that was
    /// already sent unchanged; claveftp may be null here because its property is nullable.
    /// </summary>
    private Contracts.Dtos.ServidorRemotoDto BuildDto() => new()
    {
        servidorftp = servidorftp,
        cuentaftp = cuentaftp,
        claveftp = claveftp,
        destinoftp = destinoftp,
        claveseguridadzip = claveseguridadzip,
        subir = subir
    };
}
