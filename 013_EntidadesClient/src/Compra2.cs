/*
 * Holds the state of one Compra2 record and converts it between the service DTO and DataTable
 * rows. An instance is either built empty or loaded by codcompra or claveacceso through
 * ServiceLocator.Compra2. Empty instances have every string set to "" and the three DateTime
 * properties at a fixed default. Blocking constructors and the awaitable CreateAsync factories do
 * the same loading work. Fill copies a fetched Compra2Dto into the properties, ToDto copies them
 * back out for saves, and BuildDt with AppendRow define the row layout used by the list methods.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public partial class Compra2
    {
        #region Propiedades

        public int codcompra { get; set; }
        public string codproveedor { get; set; }
        /// <summary>
        /// These DateTime initializers remain in place when a lookup finds nothing, because Fill
        /// only runs on a non-null DTO.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 01, 01);
        public DateTime fecvenc { get; set; } = new DateTime(1901, 01, 01);
        public DateTime fecharegistro { get; set; } = new DateTime(1901, 01, 01);
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public string usuario { get; set; }
        public int retencion { get; set; }
        public int GALVEFEN { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets every string property to "" so an empty instance never holds null text. Numeric
        /// properties stay 0 and the DateTime properties keep their initializers.
        /// </summary>
        public Compra2()
        {
            this.codproveedor = "";
            this.nrocontrol = "";
            this.descripcion = "";
            this.impuestostring = "";
            this.serie = "";
            this.nrodoc = "";
            this.status = "";
            this.numeroplanillaimp = "";
            this.codsustento = "";
            this.tipodoc = "";
            this.formadepago1 = "";
            this.usuario = "";
        }

        /// <summary>
        /// Stores the requested keys before the lookup. When no record comes back, the instance
        /// still carries codcompra and codempresa with every other field at its default. When one
        /// does, Fill overwrites both keys with the DTO's values.
        /// </summary>
        private async Task InitializeFromApiAsync(int codcompra, int codempresa)
        {
            this.codcompra = codcompra;
            this.codempresa = codempresa;
            var dto = await ServiceLocator.Compra2.Top1ByCodigo(codcompra, codempresa).ConfigureAwait(false);
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// Only codempresa is preset here, so codcompra stays 0 when no record matches claveacceso.
        /// </summary>
        private async Task InitializeFromApiAsync(string claveacceso, int codempresa)
        {
            this.codempresa = codempresa;
            var dto = await ServiceLocator.Compra2.Top1ByClaveAcceso(claveacceso, codempresa).ConfigureAwait(false);
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// A constructor cannot await, so this factory creates an instance with the parameterless
        /// constructor and then awaits the load. The instance is returned even when nothing was
        /// found.
        /// </summary>
        public static async Task<Compra2> CreateAsync(int codcompra, int codempresa)
        {
            var instance = new Compra2();
            await instance.InitializeFromApiAsync(codcompra, codempresa).ConfigureAwait(false);
            return instance;
        }

        public static async Task<Compra2> CreateAsync(string claveacceso, int codempresa)
        {
            var instance = new Compra2();
            await instance.InitializeFromApiAsync(claveacceso, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Blocking twin of CreateAsync. It chains to the parameterless constructor for the string
        /// defaults, then waits on the lookup, so a service failure is thrown out of the
        /// constructor itself.
        /// </summary>
        public Compra2(int codcompra, int codempresa) : this()
        {
            this.codcompra = codcompra;
            this.codempresa = codempresa;
            var dto = ServiceLocator.Compra2.Top1ByCodigo(codcompra, codempresa).GetAwaiter().GetResult();
            if (dto != null) Fill(dto);
        }

        /// <summary>
        /// Like the claveacceso CreateAsync, it leaves codcompra at 0 when no record is returned.
        /// </summary>
        public Compra2(string claveacceso, int codempresa) : this()
        {
            this.codempresa = codempresa;
            var dto = ServiceLocator.Compra2.Top1ByClaveAcceso(claveacceso, codempresa).GetAwaiter().GetResult();
            if (dto != null) Fill(dto);
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Copies every DTO field into its property, replacing null strings with "". status is also
        /// trimmed, so a padded value such as "A  " is stored as "A".
        /// </summary>
        private void Fill(Compra2Dto dto)
        {
            this.codcompra = dto.codcompra;
            this.codproveedor = dto.codproveedor ?? "";
            this.fecemis = dto.fecemis;
            this.fecvenc = dto.fecvenc;
            this.fecharegistro = dto.fecharegistro;
            this.condpago = dto.condpago;
            this.nrocontrol = dto.nrocontrol ?? "";
            this.descripcion = dto.descripcion ?? "";
            this.porcdescuento = dto.porcdescuento;
            this.descuento = dto.descuento;
            this.subtotal = dto.subtotal;
            this.impuesto = dto.impuesto;
            this.impuesto5 = dto.impuesto5;
            this.tarifaiva = dto.tarifaiva;
            this.tarifaiva5 = dto.tarifaiva5;
            this.exento = dto.exento;
            this.ice = dto.ice;
            this.irbp = dto.irbp;
            this.otro = dto.otro;
            this.total = dto.total;
            this.saldo = dto.saldo;
            this.impuestostring = dto.impuestostring ?? "";
            this.serie = dto.serie ?? "";
            this.nrodoc = dto.nrodoc ?? "";
            this.codempresa = dto.codempresa;
            this.status = (dto.status ?? "").Trim();
            this.numeroplanillaimp = dto.numeroplanillaimp ?? "";
            this.codsustento = dto.codsustento ?? "";
            this.tipodoc = dto.tipodoc ?? "";
            this.formadepago1 = dto.formadepago1 ?? "";
            this.usuario = dto.usuario ?? "";
            this.retencion = dto.retencion;
            this.GALVEFEN = dto.GALVEFEN;
        }

        /// <summary>
        /// Defines the thirty-column layout shared by Top1, ObtenerTodos, ObtenerTodosPaginado and
        /// their async forms. Amounts go into decimal columns although the properties are double,
        /// and exento, ice and irbp have no column here.
        /// </summary>
        private static DataTable BuildDt()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codcompra", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(DateTime));
            dt.Columns.AddDedup("fecharegistro", typeof(DateTime));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("subtotal", typeof(decimal));
            dt.Columns.AddDedup("impuesto", typeof(decimal));
            dt.Columns.AddDedup("impuesto5", typeof(decimal));
            dt.Columns.AddDedup("otro", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("serie", typeof(string));
            dt.Columns.AddDedup("nrodoc", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("numeroplanillaimp", typeof(string));
            dt.Columns.AddDedup("codsustento", typeof(string));
            dt.Columns.AddDedup("tipodoc", typeof(string));
            dt.Columns.AddDedup("retencion", typeof(int));
            dt.Columns.AddDedup("GALVEFEN", typeof(int));
            dt.Columns.AddDedup("formadepago1", typeof(string));
            dt.Columns.AddDedup("tarifaiva", typeof(decimal));
            dt.Columns.AddDedup("tarifaiva5", typeof(decimal));
            dt.Columns.AddDedup("usuario", typeof(string));
            return dt;
        }

        /// <summary>
        /// Rows.Add assigns values by position, so this argument list must follow BuildDt's column
        /// order exactly. Inserting a column in one without the other shifts later values into the
        /// wrong columns or makes a type conversion fail. Casting a NaN or infinite double to
        /// decimal throws OverflowException, and unlike Fill, status is passed untrimmed.
        /// </summary>
        private static void AppendRow(DataTable dt, Compra2Dto d)
        {
            dt.Rows.Add(
                d.codcompra, d.codproveedor ?? "", d.fecemis, d.fecvenc, d.fecharegistro, d.condpago,
                d.nrocontrol ?? "", d.descripcion ?? "", (decimal)d.porcdescuento, (decimal)d.descuento,
                (decimal)d.subtotal, (decimal)d.impuesto, (decimal)d.impuesto5, (decimal)d.otro,
                (decimal)d.total, (decimal)d.saldo, d.impuestostring ?? "", d.codempresa,
                d.serie ?? "", d.nrodoc ?? "", d.status ?? "", d.numeroplanillaimp ?? "",
                d.codsustento ?? "", d.tipodoc ?? "", d.retencion, d.GALVEFEN, d.formadepago1 ?? "",
                (decimal)d.tarifaiva, (decimal)d.tarifaiva5, d.usuario ?? "");
        }

        /// <summary>
        /// Builds the payload for Agregar, Modificar and their async forms from the current
        /// properties, sending "" for any string that was set to null. Unlike the DataTable layout,
        /// it includes exento, ice and irbp.
        /// </summary>
        private Compra2Dto ToDto() => new Compra2Dto
        {
            codcompra = this.codcompra, codproveedor = this.codproveedor ?? "",
            fecemis = this.fecemis, fecvenc = this.fecvenc, fecharegistro = this.fecharegistro,
            condpago = this.condpago, nrocontrol = this.nrocontrol ?? "", descripcion = this.descripcion ?? "",
            porcdescuento = this.porcdescuento, descuento = this.descuento, subtotal = this.subtotal,
            impuesto = this.impuesto, impuesto5 = this.impuesto5, otro = this.otro,
            total = this.total, saldo = this.saldo, impuestostring = this.impuestostring ?? "",
            serie = this.serie ?? "", nrodoc = this.nrodoc ?? "", codempresa = this.codempresa,
            status = this.status ?? "", exento = this.exento, tarifaiva = this.tarifaiva,
            tarifaiva5 = this.tarifaiva5, ice = this.ice, irbp = this.irbp,
            numeroplanillaimp = this.numeroplanillaimp ?? "", codsustento = this.codsustento ?? "",
            tipodoc = this.tipodoc ?? "", formadepago1 = this.formadepago1 ?? "",
            usuario = this.usuario ?? "", retencion = this.retencion, GALVEFEN = this.GALVEFEN
        };

        #endregion
    }
}
