/*
 * Holds one ArticuloProv4 record and fills it from ServiceLocator.ArticuloProv4.Top1, looked up by
 * claveAac and codempresa. CreateAsync and ObtenerAsync load asynchronously and the two-argument
 * constructor loads synchronously. Each skips the lookup when claveAac is blank or codempresa is
 * not positive, leaving the defaults in place. A returned DTO passes through CopyFrom, which
 * replaces null strings with empty ones and default dates with the same fallback date the property
 * initializers use, so neither a loaded nor an unloaded instance starts with null text.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ArticuloProv4
    {
        /// <summary>
        /// Called only by CreateAsync. A null DTO from Top1 leaves every property at its
        /// initializer value.
        /// </summary>
        private async Task InitializeFromApiAsync(string claveAac, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(claveAac) || codempresa <= 0) return;
            var dto = await ServiceLocator.ArticuloProv4.Top1(claveAac, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>
        /// Builds an empty instance first and then awaits the load. A failing Top1 call throws
        /// before CopyFrom runs, so no partly filled object is returned.
        /// </summary>
        public static async Task<ArticuloProv4> CreateAsync(string claveAac, int codempresa)
        {
            var instance = new ArticuloProv4();
            await instance.InitializeFromApiAsync(claveAac, codempresa).ConfigureAwait(false);
            return instance;
        }

        public ArticuloProv4() { }

        public ArticuloProv4(string claveAac, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(claveAac) || codempresa <= 0) return;
            // Blocks the calling thread until Top1 completes. GetAwaiter().GetResult() rethrows
            // the original exception rather than wrapping it in an AggregateException.
            var dto = ServiceLocator.ArticuloProv4.Top1(claveAac, codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>Obtiene un registro por ClaveAac y codempresa.</summary>
        public static async Task<ArticuloProv4> ObtenerAsync(string claveAac, int codempresa)
        {
            var resultado = new ArticuloProv4();
            // For an invalid key, returns an empty instance without calling the service, matching
            // what CreateAsync produces.
            if (string.IsNullOrWhiteSpace(claveAac) || codempresa <= 0) return resultado;
            var dto = await ServiceLocator.ArticuloProv4.Top1(claveAac, codempresa).ConfigureAwait(false);
            if (dto != null) resultado.CopyFrom(dto);
            return resultado;
        }

        private void CopyFrom(ArticuloProv4Dto d)
        {
            Comprobante = d.Comprobante ?? "";
            Documento = d.Documento ?? "";
            Ruc = d.Ruc ?? "";
            Emisor = d.Emisor ?? "";
            FechaEmi = d.FechaEmi ?? "";
            FechaAut = d.FechaAut ?? "";
            ClaveAac = d.ClaveAac ?? "";
            // Numeric fields are copied as they are, since value types cannot be null.
            codempresa = d.codempresa;
            Receptor = d.Receptor ?? "";
            Total = d.Total;
            Factura = d.Factura ?? "";
            xml = d.xml ?? "";
            IVA = d.IVA;
            IVA5 = d.IVA5;
            base0 = d.base0;
            base15 = d.base15;
            base5 = d.base5;
            base14 = d.base14;
            base8 = d.base8;
            base13 = d.base13;
            ICE = d.ICE;
            baseICE = d.baseICE;
            bloquear = d.bloquear;
            cuenta1 = d.cuenta1 ?? "";
            cuenta2 = d.cuenta2 ?? "";
            cuenta3 = d.cuenta3 ?? "";
            centros = d.centros ?? "";
            oculto = d.oculto;
            // A default DateTime from the DTO is swapped for the fallback date, so an unset value
            // looks the same as a new instance's.
            fechainc = d.fechainc == default ? new DateTime(1901, 1, 1) : d.fechainc;
            fechaEmision = d.fechaEmision == default ? new DateTime(1901, 1, 1) : d.fechaEmision;
        }

        public int codempresa { get; set; }
        public string Comprobante { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Ruc { get; set; } = "";
        public string Emisor { get; set; } = "";
        public string FechaEmi { get; set; } = "";
        public string FechaAut { get; set; } = "";
        public double Total { get; set; }
        public string ClaveAac { get; set; } = "";
        public string Receptor { get; set; } = "";
        public string Factura { get; set; } = "";
        public string xml { get; set; } = "";
        public double IVA { get; set; }
        public double IVA5 { get; set; }
        public double base0 { get; set; }
        public double base15 { get; set; }
        public double base5 { get; set; }
        public double base14 { get; set; }
        public double base8 { get; set; }
        public double base13 { get; set; }
        public double ICE { get; set; }
        public double baseICE { get; set; }
        public int bloquear { get; set; }
        public string cuenta1 { get; set; } = "";
        public string cuenta2 { get; set; } = "";
        public string cuenta3 { get; set; } = "";
        public string centros { get; set; } = "";
        public int oculto { get; set; }
        public DateTime fechainc { get; set; } = new DateTime(1901, 1, 1);
        public DateTime fechaEmision { get; set; } = new DateTime(1901, 1, 1);
    }
}
