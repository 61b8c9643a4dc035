/*
 * Provides blocking counterparts of the async DetalleNotadeDebito members, for callers that can't
 * await. Each one calls the same service method and waits with GetAwaiter().GetResult(). That call
 * blocks the calling thread until the request ends and rethrows the service's exception directly
 * rather than wrapped in an AggregateException. The table shapes, key parsing and DTO mapping
 * repeat the async versions, so a change to a column, property or sent field has to be made in
 * both places to keep them in step.
 */
using System.Data;

namespace Entidades.Client;

public partial class DetalleNotadeDebito
{
    /// <summary>
    /// Needed because declaring the keyed constructor removes the implicit one. CreateAsync, and
    /// callers that set properties before calling Agregar, rely on it.
    /// </summary>
    public DetalleNotadeDebito() { }

    /// <summary>
    /// Loads one line synchronously with the same mapping as InitializeFromApiAsync, and the keys
    /// come from the arguments. descuento and totalsindesc are assigned in neither branch, so they
    /// stay 0.
    /// </summary>
    public DetalleNotadeDebito(int registro, int codnotadedebito, int codempresa)
    {
        var item = ServiceLocator.DetalleNotadeDebito
            .Top1Async(registro, codnotadedebito, codempresa)
            .GetAwaiter().GetResult();
        if (item != null)
        {
            this.codarticulo = item.codarticulo;
            this.cantidad = (double)(item.cantidad);
            this.precio = (double)(item.precio);
            this.total = (double)(item.total);
            this.porcdescuento = (double)(item.porcdescuento);
            this.registro = registro;
            this.codempresa = codempresa;
            this.codnotadedebito = codnotadedebito;
            this.codmedida = item.codmedida;
            this.codalmacen = item.codalmacen;
            this.codimp = item.codimp;
            this.tipoorigen = item.tipoorigen;
            this.nroorigen = item.nroorigen;
            this.renglonorigen = item.renglonorigen;
            this.pendiente = (double)(item.pendiente);
        }
        else
        {
            // A miss resets the keys too. For example, new DetalleNotadeDebito(5, 10, 1) with no
            // match ends with registro, codnotadedebito and codempresa all 0.
            this.codarticulo = "";
            this.cantidad = 0;
            this.precio = 0;
            this.total = 0;
            this.porcdescuento = 0;
            this.registro = 0;
            this.codempresa = 0;
            this.codnotadedebito = 0;
            this.codmedida = "";
            this.codalmacen = "";
            this.codimp = "";
            this.tipoorigen = "";
            this.nroorigen = 0;
            this.renglonorigen = 0;
            this.pendiente = 0;
        }
    }

    public int CantReg(int codnotadedebito, int codempresa)
    {
        return ServiceLocator.DetalleNotadeDebito
            .CantRegAsync(codnotadedebito, codempresa)
            .GetAwaiter().GetResult();
    }

    public DataTable ObtenerTodos(int codnotadedebito, int codempresa)
    {
        var list = ServiceLocator.DetalleNotadeDebito
            .ObtenerTodosAsync(codnotadedebito, codempresa)
            .GetAwaiter().GetResult();
        var dt = new DataTable();
        // Uses the same three columns as ObtenerTodosAsync, in the same order as the row values
        // below.
        dt.Columns.AddDedup("codarticulo", typeof(string));
        dt.Columns.AddDedup("codimp", typeof(string));
        dt.Columns.AddDedup("total", typeof(decimal));
        // Null from the service becomes an empty list, so the caller gets an empty table instead
        // of null.
        if (list == null) list = new System.Collections.Generic.List<Entidades.Contracts.Dtos.DetalleNotadeDebitoListaDto>();
        foreach (var d in list)
        {
            dt.Rows.Add(new object[]
            {
                d.codarticulo, d.codimp, (decimal)d.total
            });
        }
        return dt;
    }

    public DataTable ObtenerTodosParaBuscar(int codnotadedebito, int codempresa)
    {
        var list = ServiceLocator.DetalleNotadeDebito
            .ObtenerTodosParaBuscarAsync(codnotadedebito, codempresa)
            .GetAwaiter().GetResult();
        var dt = new DataTable();
        // Column order must match the positional row array below, exactly as in
        // ObtenerTodosParaBuscarAsync.
        dt.Columns.AddDedup("registro", typeof(int));
        dt.Columns.AddDedup("seleccion", typeof(decimal));
        dt.Columns.AddDedup("codarticulo", typeof(string));
        dt.Columns.AddDedup("nombrearticulo", typeof(string));
        dt.Columns.AddDedup("codalmacen", typeof(string));
        dt.Columns.AddDedup("codimp", typeof(string));
        dt.Columns.AddDedup("porcdescuento", typeof(decimal));
        dt.Columns.AddDedup("codmedida", typeof(string));
        dt.Columns.AddDedup("cantidad", typeof(decimal));
        dt.Columns.AddDedup("precio", typeof(decimal));
        dt.Columns.AddDedup("total", typeof(decimal));
        dt.Columns.AddDedup("pendiente", typeof(decimal));
        if (list == null) list = new System.Collections.Generic.List<Entidades.Contracts.Dtos.DetalleNotadeDebitoParaBuscarDto>();
        foreach (var d in list)
        {
            dt.Rows.Add(new object[]
            {
                d.registro, (decimal)d.seleccion, d.codarticulo, d.nombrearticulo, d.codalmacen, d.codimp,
                (decimal)d.porcdescuento, d.codmedida, (decimal)d.cantidad, (decimal)d.precio, (decimal)d.total, (decimal)d.pendiente
            });
        }
        return dt;
    }

    public bool ExisteReg(int registro, string codnotadedebito, int codempresa)
    {
        // Text that is null or not numeric becomes note 0. For example "7" gives 7, and "" or "x7"
        // gives 0.
        int cod = int.TryParse(codnotadedebito, out int c) ? c : 0;
        return ServiceLocator.DetalleNotadeDebito
            .ExisteRegAsync(registro, cod, codempresa)
            .GetAwaiter().GetResult();
    }

    public void Agregar()
    {
        // Only six properties are sent, as in AgregarAsync, so quantities, prices and the other
        // fields are left out.
        var input = new Entidades.Contracts.Dtos.DetalleNotadeDebitoAgregarInputDto
        {
            codnotadedebito = this.codnotadedebito,
            codarticulo = this.codarticulo,
            codimp = this.codimp,
            total = this.total,
            registro = this.registro,
            codempresa = this.codempresa
        };
        ServiceLocator.DetalleNotadeDebito.AgregarAsync(input).GetAwaiter().GetResult();
    }

    public void Modificar()
    {
        // Sends every property except pendiente, matching ModificarAsync, so fields never set go
        // out as their defaults.
        var input = new Entidades.Contracts.Dtos.DetalleNotadeDebitoModificarInputDto
        {
            codarticulo = this.codarticulo,
            cantidad = this.cantidad,
            precio = this.precio,
            total = this.total,
            registro = this.registro,
            codnotadedebito = this.codnotadedebito,
            codempresa = this.codempresa,
            codalmacen = this.codalmacen,
            codmedida = this.codmedida,
            codimp = this.codimp,
            porcdescuento = this.porcdescuento,
            descuento = this.descuento,
            totalsindesc = this.totalsindesc,
            tipoorigen = this.tipoorigen,
            nroorigen = this.nroorigen,
            renglonorigen = this.renglonorigen
        };
        ServiceLocator.DetalleNotadeDebito.ModificarAsync(input).GetAwaiter().GetResult();
    }

    public void Eliminar(int codnotadedebito, int codempresa)
    {
        // No registro is passed; only the note and company reach the service.
        ServiceLocator.DetalleNotadeDebito.EliminarAsync(codnotadedebito, codempresa).GetAwaiter().GetResult();
    }
}
