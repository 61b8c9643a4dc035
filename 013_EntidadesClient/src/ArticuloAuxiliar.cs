/*
 * Wraps the article auxiliary service behind a form-friendly API. List, combo and search calls
 * turn DTO lists into DataTables. Existence and last-number checks pass their results straight
 * through, and Agregar/Modificar send the instance's own properties as a DTO. Each operation comes
 * in two forms: an awaited Async version, and a blocking version that calls
 * GetAwaiter().GetResult() on the same service task. An instance is filled either by CreateAsync
 * or by the keyed constructors; both skip the call when codigo is blank or codempresa is not
 * positive, and otherwise copy the returned match through CopyFrom.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client;

public class ArticuloAuxiliar
{
    /// <summary>
    /// Returns the seven-column table built by DetalleToDt; a null service result still yields the
    /// columns with no rows.
    /// </summary>
    public async Task<DataTable> ObtenerTodosAsync(int tipo1, int codempresa)
        => DetalleToDt(await ServiceLocator.ArticuloAuxiliar.ObtenerTodos(tipo1, codempresa).ConfigureAwait(false));

    /// <summary>
    /// Filters on tipo2 as well as tipo1 through the ObtenerTodosByTipo2 service call.
    /// </summary>
    public async Task<DataTable> ObtenerTodos2Async(int tipo1, string tipo2, int codempresa)
        => DetalleToDt(await ServiceLocator.ArticuloAuxiliar.ObtenerTodosByTipo2(tipo1, tipo2, codempresa).ConfigureAwait(false));

    /// <summary>
    /// Issues the same ObtenerTodosByTipo2 request as ObtenerTodos2Async, so both return identical
    /// tables for the same arguments.
    /// </summary>
    public async Task<DataTable> ObtenerTodos3Async(int tipo1, string tipo2, int codempresa)
        => DetalleToDt(await ServiceLocator.ArticuloAuxiliar.ObtenerTodosByTipo2(tipo1, tipo2, codempresa).ConfigureAwait(false));

    /// <summary>
    /// Builds a two-column Codigo/Nombre table rather than the full DetalleToDt layout. A null list
    /// gives an empty table that still has both columns, so callers can bind to those column names
    /// either way.
    /// </summary>
    public async Task<DataTable> Cbo1Async(int tipo1, int codempresa)
    {
        var lista = await ServiceLocator.ArticuloAuxiliar.Cbo1(tipo1, codempresa).ConfigureAwait(false);

        var dt = new DataTable();
        dt.Columns.AddDedup("Codigo", typeof(string));
        dt.Columns.AddDedup("Nombre", typeof(string));

        if (lista != null)
        {
            foreach (var x in lista)
            {
                // Values are passed positionally, so they must stay in the same order as the
                // columns added above; null codes or names become empty strings.
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }
        }

        return dt;
    }

    public async Task<bool> ExisteRegAsync(string codigo, int tipo1, int codempresa)
        => await ServiceLocator.ArticuloAuxiliar.ExisteReg(codigo, tipo1, codempresa).ConfigureAwait(false);

    public async Task<bool> ExistenMovimientosAsync(string codigo, int tipo1, int codempresa)
        => await ServiceLocator.ArticuloAuxiliar.ExistenMovimientos(codigo, tipo1, codempresa).ConfigureAwait(false);

    public async Task<string> ObtenerUltnumAsync(int tipo1, int codempresa)
        => await ServiceLocator.ArticuloAuxiliar.ObtenerUltnum(tipo1, codempresa).ConfigureAwait(false);

    /// <summary>
    /// Packs the three arguments into the search input DTO; note that codempresa comes first here,
    /// unlike in the other methods.
    /// </summary>
    public async Task<DataTable> BuscarAsync(int codempresa, int tipo1, string termino)
    {
        var lista = await ServiceLocator.ArticuloAuxiliar.Buscar(new ArticuloAuxiliarBuscarInputDto
        {
            codempresa = codempresa,
            tipo1 = tipo1,
            termino = termino
        }).ConfigureAwait(false);

        return DetalleToDt(lista);
    }

    /// <summary>
    /// Sends the current property values through ToDto, so every property must be set before
    /// calling.
    /// </summary>
    public async Task AgregarAsync()
        => await ServiceLocator.ArticuloAuxiliar.Agregar(ToDto()).ConfigureAwait(false);

    /// <summary>
    /// Sends the same ToDto payload as AgregarAsync, but to the Modificar operation.
    /// </summary>
    public async Task ModificarAsync()
        => await ServiceLocator.ArticuloAuxiliar.Modificar(ToDto()).ConfigureAwait(false);

    /// <summary>
    /// Takes the key as arguments instead of reading the instance's properties, so the instance's
    /// own state plays no part.
    /// </summary>
    public async Task EliminarAsync(string codigo, int tipo1, int codempresa)
        => await ServiceLocator.ArticuloAuxiliar.Eliminar(codigo, tipo1, codempresa).ConfigureAwait(false);

    /// <summary>
    /// When codigo is blank or whitespace, or codempresa is zero or negative, this returns without
    /// calling the service and leaves every property at its default. For example, codigo "  " with
    /// codempresa 5 gives an empty instance. A null result from Top1 also leaves the defaults.
    /// </summary>
    private async System.Threading.Tasks.Task InitializeFromApiAsync(string codigo, int tipo1, int codempresa)
    {
        if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
        {
            return;
        }

        var d = await ServiceLocator.ArticuloAuxiliar
            .Top1(codigo, tipo1, codempresa)
            .ConfigureAwait(false);

        if (d != null)
            CopyFrom(d);
    }

    /// <summary>
    /// Async counterpart of the (codigo, tipo1, codempresa) constructor, since a constructor cannot
    /// await the lookup.
    /// </summary>
    public static async System.Threading.Tasks.Task<ArticuloAuxiliar> CreateAsync(string codigo, int tipo1, int codempresa)
    {
        var instance = new ArticuloAuxiliar();
        await instance.InitializeFromApiAsync(codigo, tipo1, codempresa).ConfigureAwait(false);
        return instance;
    }


    /// <summary>
    /// Same guard and copy as the overload above, but the lookup also matches tipo2 through
    /// Top1ByTipo2. tipo2 is not part of the guard, so an empty tipo2 still triggers the request.
    /// </summary>
    private async System.Threading.Tasks.Task InitializeFromApiAsync(string codigo, int tipo1, string tipo2, int codempresa)
    {
        if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
        {
            return;
        }

        var d = await ServiceLocator.ArticuloAuxiliar
            .Top1ByTipo2(codigo, tipo1, tipo2, codempresa)
            .ConfigureAwait(false);

        if (d != null)
            CopyFrom(d);
    }

    /// <summary>
    /// Async counterpart of the four-argument constructor.
    /// </summary>
    public static async System.Threading.Tasks.Task<ArticuloAuxiliar> CreateAsync(string codigo, int tipo1, string tipo2, int codempresa)
    {
        var instance = new ArticuloAuxiliar();
        await instance.InitializeFromApiAsync(codigo, tipo1, tipo2, codempresa).ConfigureAwait(false);
        return instance;
    }

    /// <summary>
    /// Strings start empty, so an instance that was never loaded reads as blank rather than null.
    /// </summary>
    public string codigo { get; set; } = "";
    public string nombre { get; set; } = "";
    public double valor1 { get; set; }
    public double valor2 { get; set; }
    public int tipo1 { get; set; }
    public string tipo2 { get; set; } = "";
    public int codempresa { get; set; }

    public ArticuloAuxiliar()
    {
    }

    /// <summary>
    /// Blocking twin of InitializeFromApiAsync: the same guard, then a wait on Top1 inside the
    /// constructor.
    /// </summary>
    public ArticuloAuxiliar(string codigo, int tipo1, int codempresa)
    {
        if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
        {
            return;
        }

        var d = ServiceLocator.ArticuloAuxiliar
    .Top1(codigo, tipo1, codempresa)
    .GetAwaiter().GetResult();

        if (d != null)
            CopyFrom(d);
    }

    /// <summary>
    /// Blocking twin of the tipo2 overload of InitializeFromApiAsync.
    /// </summary>
    public ArticuloAuxiliar(string codigo, int tipo1, string tipo2, int codempresa)
    {
        if (string.IsNullOrWhiteSpace(codigo) || codempresa <= 0)
        {
            return;
        }

        var d = ServiceLocator.ArticuloAuxiliar
    .Top1ByTipo2(codigo, tipo1, tipo2, codempresa)
    .GetAwaiter().GetResult();

        if (d != null)
            CopyFrom(d);
    }

    // ===================== Métodos Sync (compat formularios) =====================

    public DataTable ObtenerTodos(int tipo1, int codempresa)
        => DetalleToDt(ServiceLocator.ArticuloAuxiliar.ObtenerTodos(tipo1, codempresa).GetAwaiter().GetResult());

    public DataTable ObtenerTodos2(int tipo1, string tipo2, int codempresa)
        => DetalleToDt(ServiceLocator.ArticuloAuxiliar.ObtenerTodosByTipo2(tipo1, tipo2, codempresa).GetAwaiter().GetResult());

    public DataTable ObtenerTodos3(int tipo1, string tipo2, int codempresa)
        => DetalleToDt(ServiceLocator.ArticuloAuxiliar.ObtenerTodosByTipo2(tipo1, tipo2, codempresa).GetAwaiter().GetResult());

    /// <summary>
    /// Blocking copy of Cbo1Async with the same two-column layout and the same null handling.
    /// </summary>
    public DataTable Cbo1(int tipo1, int codempresa)
    {
        var lista = ServiceLocator.ArticuloAuxiliar.Cbo1(tipo1, codempresa).GetAwaiter().GetResult();

        var dt = new DataTable();
        dt.Columns.AddDedup("Codigo", typeof(string));
        dt.Columns.AddDedup("Nombre", typeof(string));

        if (lista != null)
        {
            foreach (var x in lista)
            {
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }
        }

        return dt;
    }

    public bool ExisteReg(string codigo, int tipo1, int codempresa)
        => ServiceLocator.ArticuloAuxiliar.ExisteReg(codigo, tipo1, codempresa).GetAwaiter().GetResult();

    public bool ExistenMovimientos(string codigo, int tipo1, int codempresa)
        => ServiceLocator.ArticuloAuxiliar.ExistenMovimientos(codigo, tipo1, codempresa).GetAwaiter().GetResult();

    public string ObtenerUltnum(int tipo1, int codempresa)
        => ServiceLocator.ArticuloAuxiliar.ObtenerUltnum(tipo1, codempresa).GetAwaiter().GetResult();

    public DataTable Buscar(int codempresa, int tipo1, string termino)
        => DetalleToDt(ServiceLocator.ArticuloAuxiliar.Buscar(new ArticuloAuxiliarBuscarInputDto
        {
            codempresa = codempresa,
            tipo1 = tipo1,
            termino = termino
        }).GetAwaiter().GetResult());

    /// <summary>
    /// Blocks until the service finishes. Because GetAwaiter().GetResult() is used, an exception
    /// from the task surfaces directly rather than wrapped in AggregateException.
    /// </summary>
    public void Agregar()
        => ServiceLocator.ArticuloAuxiliar.Agregar(ToDto()).GetAwaiter().GetResult();

    public void Modificar()
        => ServiceLocator.ArticuloAuxiliar.Modificar(ToDto()).GetAwaiter().GetResult();

    public void Eliminar(string codigo, int tipo1, int codempresa)
        => ServiceLocator.ArticuloAuxiliar.Eliminar(codigo, tipo1, codempresa).GetAwaiter().GetResult();

    /// <summary>
    /// Coalesces the three string properties to empty strings, so the DTO sent to Agregar or
    /// Modificar never carries null text; numbers are copied unchanged.
    /// </summary>
    private ArticuloAuxiliarDto ToDto()
    {
        return new ArticuloAuxiliarDto
        {
            codigo = codigo ?? "",
            nombre = nombre ?? "",
            valor1 = valor1,
            valor2 = valor2,
            tipo1 = tipo1,
            tipo2 = tipo2 ?? "",
            codempresa = codempresa
        };
    }

    /// <summary>
    /// Builds the shared list layout: Codigo, Nombre, valor1, valor2, tipo1, tipo2 and codempresa,
    /// typed string, string, double, double, int, string and int. A null list returns the columns
    /// with zero rows.
    /// </summary>
    private static DataTable DetalleToDt(List<ArticuloAuxiliarDto> lista)
    {
        var dt = new DataTable();
        dt.Columns.AddDedup("Codigo", typeof(string));
        dt.Columns.AddDedup("Nombre", typeof(string));
        dt.Columns.AddDedup("valor1", typeof(double));
        dt.Columns.AddDedup("valor2", typeof(double));
        dt.Columns.AddDedup("tipo1", typeof(int));
        dt.Columns.AddDedup("tipo2", typeof(string));
        dt.Columns.AddDedup("codempresa", typeof(int));

        if (lista != null)
        {
            foreach (var x in lista)
            {
                // Argument order must match the column order above. Swapping two entries would put
                // a value in the wrong column, or fail when the value cannot convert to that
                // column's type.
                dt.Rows.Add(
                    x.codigo ?? "",
                    x.nombre ?? "",
                    x.valor1,
                    x.valor2,
                    x.tipo1,
                    x.tipo2 ?? "",
                    x.codempresa
                );
            }
        }

        return dt;
    }

    /// <summary>
    /// Overwrites all seven properties from the DTO and turns null strings into empty strings. Both
    /// constructors and both InitializeFromApiAsync overloads rely on it.
    /// </summary>
    private void CopyFrom(ArticuloAuxiliarDto d)
    {
        codigo = d.codigo ?? "";
        nombre = d.nombre ?? "";
        valor1 = d.valor1;
        valor2 = d.valor2;
        tipo1 = d.tipo1;
        tipo2 = d.tipo2 ?? "";
        codempresa = d.codempresa;
    }
}
