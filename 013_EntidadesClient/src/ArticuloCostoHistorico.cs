/*
 * Gives the client side access to an article's cost history per company. ObtenerCostoHistorico and
 * ExisteReg query the service, and ActualizaCostoHistorico packs one cost entry into a DTO and
 * sends it; each has an awaited and a blocking form. A loaded instance holds a flat snapshot from
 * Top1: five provider-cost slots with provider, cost, date, document type and number, plus five
 * price/date pairs and m1 to m3. Every date starts at one placeholder date, and D maps an unset
 * DateTime to that same value.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client;

public class ArticuloCostoHistorico
{
    public async Task<bool> ExisteRegAsync(string codarticulo, int codempresa)
        => await ServiceLocator.ArticuloCostoHistorico.ExisteReg(codarticulo, codempresa).ConfigureAwait(false);

    /// <summary>
    /// Flattens the history rows into a five-column table of Proveedor, Costo, Fecha, Tipodoc and
    /// nrodoc; a null result gives the columns with no rows.
    /// </summary>
    public async Task<DataTable> ObtenerCostoHistoricoAsync(string codarticulo, int codempresa)
    {
        var rows = await ServiceLocator.ArticuloCostoHistorico.ObtenerCostoHistorico(codarticulo, codempresa).ConfigureAwait(false);

        var dt = new DataTable();
        dt.Columns.AddDedup("Proveedor", typeof(string));
        dt.Columns.AddDedup("Costo", typeof(double));
        dt.Columns.AddDedup("Fecha", typeof(System.DateTime));
        dt.Columns.AddDedup("Tipodoc", typeof(string));
        dt.Columns.AddDedup("nrodoc", typeof(int));

        if (rows != null)
        {
            foreach (var r in rows)
            {
                // Positional values must follow the column order above. A null provider or
                // document type becomes an empty string, while Fecha is passed as received with no
                // placeholder substitution.
                dt.Rows.Add(r.Proveedor ?? "", r.Costo, r.Fecha, r.Tipodoc ?? "", r.nrodoc);
            }
        }

        return dt;
    }

    /// <summary>
    /// Forwards the arguments as one DTO, with string values passed as given and no null
    /// replacement.
    /// </summary>
    public async Task ActualizaCostoHistoricoAsync(int codempresa, string codarticulo, string codproveedor, double costo, System.DateTime fecha, string tipodoc, int nrodoc)
    {
        await ServiceLocator.ArticuloCostoHistorico.ActualizaCostoHistorico(new ArticuloCostoHistorico_ActualizaCostoDto
        {
            codempresa = codempresa,
            codarticulo = codarticulo,
            codproveedor = codproveedor,
            costo = costo,
            fecha = fecha,
            tipodoc = tipodoc,
            nrodoc = nrodoc
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// A blank codarticulo or a codempresa of zero or less skips the request and leaves every
    /// property at its default. Otherwise codarticulo is stored before the lookup. If Top1 then
    /// returns null, the instance keeps the requested code, codempresa stays 0 and all slots stay
    /// empty.
    /// </summary>
    private async System.Threading.Tasks.Task InitializeFromApiAsync(string codarticulo, int codempresa)
    {
        if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0)
        {
            return;
        }

        this.codarticulo = codarticulo;

        var d = await ServiceLocator.ArticuloCostoHistorico
            .Top1(codarticulo, codempresa)
            .ConfigureAwait(false);

        if (d != null)
            CopyFrom(d);
    }

    /// <summary>
    /// Async alternative to the keyed constructor, which blocks on the same Top1 call.
    /// </summary>
    public static async System.Threading.Tasks.Task<ArticuloCostoHistorico> CreateAsync(string codarticulo, int codempresa)
    {
        var instance = new ArticuloCostoHistorico();
        await instance.InitializeFromApiAsync(codarticulo, codempresa).ConfigureAwait(false);
        return instance;
    }

    public string codarticulo { get; set; } = "";
    public int codempresa { get; set; }
    /// <summary>
    /// First of five parallel provider-cost groups. The numeric suffix ties codproveedorN, costoN,
    /// fechaN, tipodocN and nrodocN together, and CopyFrom fills each group from the DTO fields
    /// with the same suffix.
    /// </summary>
    public string codproveedor1 { get; set; } = "";
    public double costo1 { get; set; }
    /// <summary>
    /// Starts at the placeholder date that D also produces, so an unloaded slot and a loaded slot
    /// with no date look the same.
    /// </summary>
    public System.DateTime fecha1 { get; set; } = new System.DateTime(1901, 1, 1);
    public string tipodoc1 { get; set; } = "";
    public string nrodoc1 { get; set; } = "";
    public string codproveedor2 { get; set; } = "";
    public double costo2 { get; set; }
    public System.DateTime fecha2 { get; set; } = new System.DateTime(1901, 1, 1);
    public string tipodoc2 { get; set; } = "";
    public string nrodoc2 { get; set; } = "";
    public string codproveedor3 { get; set; } = "";
    public double costo3 { get; set; }
    public System.DateTime fecha3 { get; set; } = new System.DateTime(1901, 1, 1);
    public string tipodoc3 { get; set; } = "";
    public string nrodoc3 { get; set; } = "";
    public string codproveedor4 { get; set; } = "";
    public double costo4 { get; set; }
    public System.DateTime fecha4 { get; set; } = new System.DateTime(1901, 1, 1);
    public string tipodoc4 { get; set; } = "";
    public string nrodoc4 { get; set; } = "";
    public string codproveedor5 { get; set; } = "";
    public double costo5 { get; set; }
    public System.DateTime fecha5 { get; set; } = new System.DateTime(1901, 1, 1);
    public string tipodoc5 { get; set; } = "";
    public string nrodoc5 { get; set; } = "";
    /// <summary>
    /// Five price/date pairs, filled by CopyFrom in the same way as the cost slots.
    /// </summary>
    public double precio1 { get; set; }
    public System.DateTime fechapre1 { get; set; } = new System.DateTime(1901, 1, 1);
    public double precio2 { get; set; }
    public System.DateTime fechapre2 { get; set; } = new System.DateTime(1901, 1, 1);
    public double precio3 { get; set; }
    public System.DateTime fechapre3 { get; set; } = new System.DateTime(1901, 1, 1);
    public double precio4 { get; set; }
    public System.DateTime fechapre4 { get; set; } = new System.DateTime(1901, 1, 1);
    public double precio5 { get; set; }
    public System.DateTime fechapre5 { get; set; } = new System.DateTime(1901, 1, 1);
    public double m1 { get; set; }
    public double m2 { get; set; }
    public double m3 { get; set; }

    public ArticuloCostoHistorico()
    {
    }

    /// <summary>
    /// Blocking version of InitializeFromApiAsync, with the same guard and the same early
    /// assignment of codarticulo.
    /// </summary>
    public ArticuloCostoHistorico(string codarticulo, int codempresa)
    {
        if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0)
        {
            return;
        }

        this.codarticulo = codarticulo;

        var d = ServiceLocator.ArticuloCostoHistorico
    .Top1(codarticulo, codempresa)
    .GetAwaiter().GetResult();

        if (d != null)
            CopyFrom(d);
    }

    /// <summary>
    /// Overwrites every property, including codarticulo and codempresa, with the DTO values.
    /// Strings are null-coalesced to empty, and each date goes through D.
    /// </summary>
    private void CopyFrom(ArticuloCostoHistoricoDto d)
    {
        codarticulo = d.codarticulo ?? "";
        codempresa = d.codempresa;
        codproveedor1 = d.codproveedor1 ?? "";
        costo1 = d.costo1;
        fecha1 = D(d.fecha1);
        tipodoc1 = d.tipodoc1 ?? "";
        nrodoc1 = d.nrodoc1 ?? "";
        codproveedor2 = d.codproveedor2 ?? "";
        costo2 = d.costo2;
        fecha2 = D(d.fecha2);
        tipodoc2 = d.tipodoc2 ?? "";
        nrodoc2 = d.nrodoc2 ?? "";
        codproveedor3 = d.codproveedor3 ?? "";
        costo3 = d.costo3;
        fecha3 = D(d.fecha3);
        tipodoc3 = d.tipodoc3 ?? "";
        nrodoc3 = d.nrodoc3 ?? "";
        codproveedor4 = d.codproveedor4 ?? "";
        costo4 = d.costo4;
        fecha4 = D(d.fecha4);
        tipodoc4 = d.tipodoc4 ?? "";
        nrodoc4 = d.nrodoc4 ?? "";
        codproveedor5 = d.codproveedor5 ?? "";
        costo5 = d.costo5;
        fecha5 = D(d.fecha5);
        tipodoc5 = d.tipodoc5 ?? "";
        nrodoc5 = d.nrodoc5 ?? "";
        precio1 = d.precio1;
        fechapre1 = D(d.fechapre1);
        precio2 = d.precio2;
        fechapre2 = D(d.fechapre2);
        precio3 = d.precio3;
        fechapre3 = D(d.fechapre3);
        precio4 = d.precio4;
        fechapre4 = D(d.fechapre4);
        precio5 = d.precio5;
        fechapre5 = D(d.fechapre5);
        m1 = d.m1;
        m2 = d.m2;
        m3 = d.m3;
    }

    /// <summary>
    /// Replaces default(DateTime) with the placeholder date and keeps any other value. For example,
    /// an unset fecha3 from the service becomes the placeholder, while a real date passes through
    /// unchanged.
    /// </summary>
    private static System.DateTime D(System.DateTime v) => v == default ? new System.DateTime(1901, 1, 1) : v;

    // ===================== Métodos Sync (compat formularios) =====================

    public bool ExisteReg(string codarticulo, int codempresa)
        => ServiceLocator.ArticuloCostoHistorico.ExisteReg(codarticulo, codempresa).GetAwaiter().GetResult();

    /// <summary>
    /// Blocking copy of ObtenerCostoHistoricoAsync with an identical table layout, so a column
    /// change must be made in both.
    /// </summary>
    public DataTable ObtenerCostoHistorico(string codarticulo, int codempresa)
    {
        var rows = ServiceLocator.ArticuloCostoHistorico.ObtenerCostoHistorico(codarticulo, codempresa).GetAwaiter().GetResult();

        var dt = new DataTable();
        dt.Columns.AddDedup("Proveedor", typeof(string));
        dt.Columns.AddDedup("Costo", typeof(double));
        dt.Columns.AddDedup("Fecha", typeof(System.DateTime));
        dt.Columns.AddDedup("Tipodoc", typeof(string));
        dt.Columns.AddDedup("nrodoc", typeof(int));

        if (rows != null)
        {
            foreach (var r in rows)
            {
                dt.Rows.Add(r.Proveedor ?? "", r.Costo, r.Fecha, r.Tipodoc ?? "", r.nrodoc);
            }
        }

        return dt;
    }

    /// <summary>
    /// Blocking copy of ActualizaCostoHistoricoAsync. Service exceptions surface unwrapped because
    /// GetAwaiter().GetResult() is used.
    /// </summary>
    public void ActualizaCostoHistorico(int codempresa, string codarticulo, string codproveedor, double costo, System.DateTime fecha, string tipodoc, int nrodoc)
    {
        ServiceLocator.ArticuloCostoHistorico.ActualizaCostoHistorico(new ArticuloCostoHistorico_ActualizaCostoDto
        {
            codempresa = codempresa,
            codarticulo = codarticulo,
            codproveedor = codproveedor,
            costo = costo,
            fecha = fecha,
            tipodoc = tipodoc,
            nrodoc = nrodoc
        }).GetAwaiter().GetResult();
    }

}
