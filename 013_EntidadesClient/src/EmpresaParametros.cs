/*
 * Client-side holder for one company's parameter settings, with reads and updates forwarded to the
 * service exposed by ServiceLocator.EmpresaParametros. Each remote operation comes in an async
 * form that awaits the service and a sync form that blocks on the same task with
 * GetAwaiter().GetResult(). Loading goes through CopyFrom, which fills every property from one
 * EmpresaParametrosDto and decodes the logo bytes with Bytes2Image. Logo uploads go the other way
 * through Image2Bytes. List results become DataTables whose columns are declared first and whose
 * rows are then added by position, so column order and value order must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Instances keep property defaults unless they are built through CreateAsync, ObtenerAsync or
    /// the int constructor, which load from the service.
    /// </summary>
    public class EmpresaParametros
    {
        /// <summary>
        /// Returns the Top1AsList rows in the fixed schema built by Top1ToDt; an empty list still
        /// yields every column and zero rows.
        /// </summary>
        public async Task<DataTable> Top1Async(int codempresa)
        {
            return Top1ToDt(await ServiceLocator.EmpresaParametros.Top1AsList(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Returns the Top2 rows in the schema built by Top2ToDt; an empty list yields the columns
        /// with no rows.
        /// </summary>
        public async Task<DataTable> Top2Async(int codempresa)
        {
            return Top2ToDt(await ServiceLocator.EmpresaParametros.Top2(codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> AtajosAsync(int codempresa)
        {
            var dtos = await ServiceLocator.EmpresaParametros.Atajos(codempresa).ConfigureAwait(false);
            // Columns are declared before any row so that each Rows.Add call maps codciudad and
            // then tarifaiva by position; a null list leaves an empty two-column table.
            var dt = new DataTable();
            dt.Columns.AddDedup("codciudad", typeof(string));
            dt.Columns.AddDedup("tarifaiva", typeof(double));
            // A null codciudad is stored as an empty string, so this path puts no nulls in that
            // column.
            if (dtos != null)
                foreach (var r in dtos)
                    dt.Rows.Add(r.codciudad ?? "", r.tarifaiva);
            return dt;
        }

        /// <summary>
        /// Passes valor and codempresa through unchanged; no range check happens on this side.
        /// </summary>
        public async Task ActualizarContabilidadEnLineaAsync(int valor, int codempresa)
        {
            await ServiceLocator.EmpresaParametros.ActualizarContabilidadEnLinea(valor, codempresa).ConfigureAwait(false);
        }

        public async Task ActualizarLogo2Async()
        {
            // The blank 100x100 bitmap is the fallback, so the service receives encoded PNG bytes
            // even when logo2 is null. It is created even when logo2 is set and is then simply
            // discarded.
            var img = new Bitmap(100, 100);
            var bytes = logo2 != null ? Image2Bytes(logo2) : Image2Bytes(img);
            // img is disposed only after encoding; disposing it earlier would make Image2Bytes
            // fail whenever it is the chosen source.
            img.Dispose();
            // Uses this instance's own codempresa rather than a parameter, so the instance must
            // already hold the target company, e.g. from CreateAsync.
            await ServiceLocator.EmpresaParametros.ActualizarLogo2(new EmpresaParametrosActualizarLogoInputDto
            {
                codempresa = codempresa,
                logo2 = bytes
            }).ConfigureAwait(false);
        }

        public async Task ActualizarParametrosLegacyAsync(int ice, int inv, int busc, int masIVA, int Imprimir, int busquedaChang, int ValorDispar, int LimitePagina, int cajaUniversal, int Borde, int Macedonia, int notaGr, int Sucursal, int alerta_Costo, int modConta, int envioAuto1, int envioAuto2, int autorizacionenvioAuto2, string ruta, int codempresa)
        {
            // Copies the twenty arguments into the update DTO, turning a null ruta into "". Unlike
            // ActualizarParametrosAsync, it does not assign cierreCajaUnipersonal, RedondeoFactura
            // or VersionRetencion.
            var input = new EmpresaParametrosActualizarParametrosInputDto
            {
                ice = ice,
                inv = inv,
                busc = busc,
                masIVA = masIVA,
                Imprimir = Imprimir,
                busquedaChang = busquedaChang,
                ValorDispar = ValorDispar,
                LimitePagina = LimitePagina,
                cajaUniversal = cajaUniversal,
                Borde = Borde,
                Macedonia = Macedonia,
                notaGr = notaGr,
                Sucursal = Sucursal,
                alerta_Costo = alerta_Costo,
                modConta = modConta,
                envioAuto1 = envioAuto1,
                envioAuto2 = envioAuto2,
                autorizacionenvioAuto2 = autorizacionenvioAuto2,
                ruta = ruta ?? "",
                codempresa = codempresa
            };
            await ServiceLocator.EmpresaParametros.ActualizarParametros(input).ConfigureAwait(false);
        }

        public async Task ActualizarOrdenDiariosAsync(int pordenDiarios, int codempresa)
        {
            // pordenDiarios is sent as the service's ordenDiarios value.
            await ServiceLocator.EmpresaParametros.ActualizarOrdenDiarios(pordenDiarios, codempresa).ConfigureAwait(false);
        }

        private async Task InitializeFromApiAsync1(int codempresa)
        {
            // A non-positive id returns without calling the service and leaves codempresa at 0.
            if (codempresa <= 0) return;
            var dto = await ServiceLocator.EmpresaParametros.Top1(codempresa).ConfigureAwait(false);
            // When the service finds nothing, only codempresa is kept. Every other property stays
            // at its default, e.g. fechacad 1901-01-01 and campo "".
            if (dto != null)
                CopyFrom(dto);
            else
                this.codempresa = codempresa;
        }

        /// <summary>
        /// Async counterpart of the int constructor: it creates an empty instance and runs the same
        /// load, so the caller's thread is not blocked.
        /// </summary>
        public static async Task<EmpresaParametros> CreateAsync(int codempresa)
        {
            var instance = new EmpresaParametros();
            await instance.InitializeFromApiAsync1(codempresa).ConfigureAwait(false);
            return instance;
        }
        /// <summary>
        /// Company key; it stays 0 on an instance that was never loaded or was built with a
        /// non-positive id.
        /// </summary>
        public int codempresa { get; set; }
        public string campo { get; set; } = "";
        public int manejoinv_pendiente { get; set; }
        public int transferenciaAuto { get; set; }
        public int inv_abierto { get; set; }
        public int tipoemisionfe { get; set; }
        public int buscaRucSri { get; set; }
        /// <summary>
        /// Default used when no settings are loaded; CopyFrom overwrites it with whatever date the
        /// DTO carries.
        /// </summary>
        public DateTime fechacad { get; set; } = new DateTime(1901, 1, 1);
        public int promediodeventa { get; set; }
        public int cajaUniversal { get; set; }
        public int CostodeVentas { get; set; }
        public int MasIVA { get; set; }
        public int errorInv { get; set; }
        public int autoriza { get; set; }
        public int ice { get; set; }
        public int chat { get; set; }
        public int Contabilizar { get; set; }
        public int busquedaChang { get; set; }
        public int ordenDiarios { get; set; }
        public int ValorDispar { get; set; }
        public int limitePagina { get; set; }
        public int borde { get; set; }
        public int macedonia { get; set; }
        public int ladoizq { get; set; }
        public int ladoder { get; set; }
        public int notaGr { get; set; }
        public int sucursal { get; set; }
        public int alerta_Costo { get; set; }
        /// <summary>
        /// Null when the service sent no logo bytes or when the bytes could not be decoded by
        /// Bytes2Image.
        /// </summary>
        public Image logo2 { get; set; }
        public int creditoAuto { get; set; }
        public int contador { get; set; }
        public int inv_selectivo { get; set; }
        public int envioAuto1 { get; set; }
        public int envioAuto2 { get; set; }
        public int autorizacion { get; set; }
        public int cierreCajaUnipersonal { get; set; }
        public int RedondeoFactura { get; set; }
        public int VersionRetencion { get; set; }

        /// <summary>
        /// Leaves every property at its default; CreateAsync and ObtenerAsync start from this
        /// before loading.
        /// </summary>
        public EmpresaParametros()
        {
        }

        public EmpresaParametros(int codempresa)
        {
            if (codempresa <= 0) return;

            // Blocks the calling thread until Top1 completes; the outcomes otherwise match
            // InitializeFromApiAsync1.
            var dto = ServiceLocator.EmpresaParametros.Top1(codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                CopyFrom(dto);
                return;
            }

            this.codempresa = codempresa;
        }

        /// <summary>
        /// Overwrites every property from the DTO. A null campo becomes "", so campo is never null
        /// after a load, and a logo that fails to decode gives a null logo2 instead of an
        /// exception.
        /// </summary>
        private void CopyFrom(EmpresaParametrosDto d)
        {
            codempresa = d.codempresa;
            manejoinv_pendiente = d.manejoinv_pendiente;
            transferenciaAuto = d.transferenciaAuto;
            inv_abierto = d.inv_abierto;
            tipoemisionfe = d.tipoemisionfe;
            buscaRucSri = d.buscaRucSri;
            campo = d.campo ?? "";
            fechacad = d.fechacad;
            promediodeventa = d.promediodeventa;
            cajaUniversal = d.cajaUniversal;
            CostodeVentas = d.CostodeVentas;
            MasIVA = d.MasIVA;
            errorInv = d.errorInv;
            autoriza = d.autoriza;
            ice = d.ice;
            chat = d.chat;
            Contabilizar = d.Contabilizar;
            busquedaChang = d.busquedaChang;
            ordenDiarios = d.ordenDiarios;
            ValorDispar = d.ValorDispar;
            limitePagina = d.limitePagina;
            borde = d.borde;
            macedonia = d.macedonia;
            ladoizq = d.ladoizq;
            ladoder = d.ladoder;
            notaGr = d.notaGr;
            sucursal = d.sucursal;
            alerta_Costo = d.alerta_Costo;
            logo2 = Bytes2Image(d.logo2);
            creditoAuto = d.creditoAuto;
            contador = d.contador;
            inv_selectivo = d.inv_selectivo;
            envioAuto1 = d.envioAuto1;
            envioAuto2 = d.envioAuto2;
            autorizacion = d.autorizacion;
            cierreCajaUnipersonal = d.cierreCajaUnipersonal;
            RedondeoFactura = d.RedondeoFactura;
            VersionRetencion = d.VersionRetencion;
        }

        public static async Task<EmpresaParametros> ObtenerAsync(int codempresa)
        {
            var p = new EmpresaParametros();
            // Always returns an instance, even for a non-positive id, so callers detect "not
            // loaded" through codempresa rather than a null result.
            if (codempresa <= 0) return p;

            var dtos = await ServiceLocator.EmpresaParametros.Top1(codempresa).ConfigureAwait(false);
            if (dtos != null)
                p.CopyFrom(dtos);
            else
                p.codempresa = codempresa;
            return p;
        }

        public DataTable Top1(int codempresa)
        {
            // Sync form of Top1Async; it blocks until the list arrives and yields the same table.
            return Top1ToDt(ServiceLocator.EmpresaParametros.Top1AsList(codempresa).GetAwaiter().GetResult());
        }

        public DataTable Top2(int codempresa)
        {
            return Top2ToDt(ServiceLocator.EmpresaParametros.Top2(codempresa).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Atajos de parámetros (ciudad + tarifa IVA) como DataTable.
        /// </summary>
        public DataTable Atajos(int codempresa)
        {
            // Sync form of AtajosAsync with the same columns and the same null handling.
            var dtos = ServiceLocator.EmpresaParametros.Atajos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codciudad", typeof(string));
            dt.Columns.AddDedup("tarifaiva", typeof(double));
            if (dtos != null)
                foreach (var r in dtos)
                    dt.Rows.Add(r.codciudad ?? "", r.tarifaiva);
            return dt;
        }

        public void ActualizarContabilidadEnLinea(int valor, int codempresa)
        {
            // Blocks until the service call finishes; any exception from the task is rethrown here
            // unwrapped.
            ServiceLocator.EmpresaParametros.ActualizarContabilidadEnLinea(valor, codempresa).GetAwaiter().GetResult();
        }

        public void ActualizarLogo2()
        {
            // Same fallback and disposal order as ActualizarLogo2Async, but it blocks until the
            // upload completes.
            var img = new Bitmap(100, 100);
            var bytes = logo2 != null ? Image2Bytes(logo2) : Image2Bytes(img);
            img.Dispose();
            ServiceLocator.EmpresaParametros.ActualizarLogo2(new EmpresaParametrosActualizarLogoInputDto
            {
                codempresa = codempresa,
                logo2 = bytes
            }).GetAwaiter().GetResult();
        }

        public void ActualizarParametros(int ice, int inv, int busc, int masIVA, int Imprimir, int busquedaChang, int ValorDispar, int LimitePagina, int cajaUniversal, int Borde, int Macedonia, int notaGr, int Sucursal, int alerta_Costo, int modConta, int envioAuto1, int envioAuto2, int autorizacionenvioAuto2, string ruta, int codempresa)
        {
            // Same DTO as ActualizarParametrosLegacyAsync, sent synchronously; the three newer
            // fields are not assigned here either.
            var input = new EmpresaParametrosActualizarParametrosInputDto
            {
                ice = ice,
                inv = inv,
                busc = busc,
                masIVA = masIVA,
                Imprimir = Imprimir,
                busquedaChang = busquedaChang,
                ValorDispar = ValorDispar,
                LimitePagina = LimitePagina,
                cajaUniversal = cajaUniversal,
                Borde = Borde,
                Macedonia = Macedonia,
                notaGr = notaGr,
                Sucursal = Sucursal,
                alerta_Costo = alerta_Costo,
                modConta = modConta,
                envioAuto1 = envioAuto1,
                envioAuto2 = envioAuto2,
                autorizacionenvioAuto2 = autorizacionenvioAuto2,
                ruta = ruta ?? "",
                codempresa = codempresa
            };
            ServiceLocator.EmpresaParametros.ActualizarParametros(input).GetAwaiter().GetResult();
        }

        /// <summary>Versión async para llamar desde forms sin bloquear la UI.</summary>
        public Task ActualizarParametrosAsync(int ice, int inv, int busc, int masIVA, int Imprimir, int busquedaChang, int ValorDispar, int LimitePagina, int cajaUniversal, int Borde, int Macedonia, int notaGr, int Sucursal, int alerta_Costo, int modConta, int envioAuto1, int envioAuto2, int autorizacionenvioAuto2, string ruta, int codempresa, int? cierreCajaUnipersonal = null, int? redondeoFactura = null, int? versionRetencion = null)
        {
            // Only this overload fills cierreCajaUnipersonal, RedondeoFactura and
            // VersionRetencion. When those arguments are omitted, they are passed as null.
            var input = new EmpresaParametrosActualizarParametrosInputDto
            {
                ice = ice,
                inv = inv,
                busc = busc,
                masIVA = masIVA,
                Imprimir = Imprimir,
                busquedaChang = busquedaChang,
                ValorDispar = ValorDispar,
                LimitePagina = LimitePagina,
                cajaUniversal = cajaUniversal,
                Borde = Borde,
                Macedonia = Macedonia,
                notaGr = notaGr,
                Sucursal = Sucursal,
                alerta_Costo = alerta_Costo,
                modConta = modConta,
                envioAuto1 = envioAuto1,
                envioAuto2 = envioAuto2,
                autorizacionenvioAuto2 = autorizacionenvioAuto2,
                ruta = ruta ?? "",
                codempresa = codempresa,
                cierreCajaUnipersonal = cierreCajaUnipersonal,
                RedondeoFactura = redondeoFactura,
                VersionRetencion = versionRetencion
            };
            // The service task is returned without awaiting, so any failure surfaces when the
            // caller awaits the returned task.
            return ServiceLocator.EmpresaParametros.ActualizarParametros(input);
        }

        public void ActualizarOrdenDiarios(int pordenDiarios, int codempresa)
        {
            // Sync form of ActualizarOrdenDiariosAsync; it blocks until the service replies.
            ServiceLocator.EmpresaParametros.ActualizarOrdenDiarios(pordenDiarios, codempresa).GetAwaiter().GetResult();
        }

        #region Top1 / Top2 como DataTable
        private static DataTable Top1ToDt(List<EmpresaParametrosDto> lista)
        {
            // Rows are added by position, so the column order here must match the value order in
            // Rows.Add below. For example, ladoder precedes ladoizq in both. The column
            // TransferenciaAuto takes its value from transferenciaAuto.
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("fechacad", typeof(DateTime));
            dt.Columns.AddDedup("campo", typeof(string));
            dt.Columns.AddDedup("manejoinv_pendiente", typeof(int));
            dt.Columns.AddDedup("tipoemisionfe", typeof(int));
            dt.Columns.AddDedup("buscaRucSri", typeof(int));
            dt.Columns.AddDedup("TransferenciaAuto", typeof(int));
            dt.Columns.AddDedup("inv_abierto", typeof(int));
            dt.Columns.AddDedup("promediodeventa", typeof(int));
            dt.Columns.AddDedup("cajaUniversal", typeof(int));
            dt.Columns.AddDedup("CostodeVentas", typeof(int));
            dt.Columns.AddDedup("MasIVA", typeof(int));
            dt.Columns.AddDedup("errorInv", typeof(int));
            dt.Columns.AddDedup("autoriza", typeof(int));
            dt.Columns.AddDedup("ice", typeof(int));
            dt.Columns.AddDedup("chat", typeof(int));
            dt.Columns.AddDedup("Contabilizar", typeof(int));
            dt.Columns.AddDedup("busquedaChang", typeof(int));
            dt.Columns.AddDedup("ordenDiarios", typeof(int));
            dt.Columns.AddDedup("ValorDispar", typeof(int));
            dt.Columns.AddDedup("limitePagina", typeof(int));
            dt.Columns.AddDedup("borde", typeof(int));
            dt.Columns.AddDedup("macedonia", typeof(int));
            dt.Columns.AddDedup("ladoder", typeof(int));
            dt.Columns.AddDedup("ladoizq", typeof(int));
            dt.Columns.AddDedup("notaGr", typeof(int));
            dt.Columns.AddDedup("sucursal", typeof(int));
            dt.Columns.AddDedup("alerta_Costo", typeof(int));
            dt.Columns.AddDedup("contador", typeof(int));
            dt.Columns.AddDedup("inv_selectivo", typeof(int));
            dt.Columns.AddDedup("envioAuto1", typeof(int));
            dt.Columns.AddDedup("envioAuto2", typeof(int));
            dt.Columns.AddDedup("autorizacion", typeof(int));
            dt.Columns.AddDedup("cierreCajaUnipersonal", typeof(int));
            dt.Columns.AddDedup("RedondeoFactura", typeof(int));
            dt.Columns.AddDedup("VersionRetencion", typeof(int));
            // A null list leaves the full schema with no rows; only campo has its null replaced,
            // with "".
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(
                        r.codempresa, r.fechacad, r.campo ?? "", r.manejoinv_pendiente, r.tipoemisionfe, r.buscaRucSri,
                        r.transferenciaAuto, r.inv_abierto, r.promediodeventa, r.cajaUniversal, r.CostodeVentas, r.MasIVA,
                        r.errorInv, r.autoriza, r.ice, r.chat, r.Contabilizar, r.busquedaChang, r.ordenDiarios, r.ValorDispar,
                        r.limitePagina, r.borde, r.macedonia, r.ladoder, r.ladoizq, r.notaGr, r.sucursal, r.alerta_Costo,
                        r.contador, r.inv_selectivo, r.envioAuto1, r.envioAuto2, r.autorizacion, r.cierreCajaUnipersonal,
                        r.RedondeoFactura, r.VersionRetencion);
            return dt;
        }

        private static DataTable Top2ToDt(List<EmpresaParametros2Dto> lista)
        {
            // Same positional rule as Top1ToDt: codempresa first, then parametro1 to parametro10,
            // leyendaRevision and DirQr.
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("parametro1", typeof(string));
            dt.Columns.AddDedup("parametro2", typeof(string));
            dt.Columns.AddDedup("parametro3", typeof(string));
            dt.Columns.AddDedup("parametro4", typeof(string));
            dt.Columns.AddDedup("parametro5", typeof(string));
            dt.Columns.AddDedup("parametro6", typeof(string));
            dt.Columns.AddDedup("parametro7", typeof(string));
            dt.Columns.AddDedup("parametro8", typeof(string));
            dt.Columns.AddDedup("parametro9", typeof(string));
            dt.Columns.AddDedup("parametro10", typeof(string));
            dt.Columns.AddDedup("leyendaRevision", typeof(string));
            dt.Columns.AddDedup("DirQr", typeof(string));
            // Every string column gets "" in place of null, so consumers of this table can read
            // those cells as strings without null checks.
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.codempresa, r.parametro1 ?? "", r.parametro2 ?? "", r.parametro3 ?? "", r.parametro4 ?? "", r.parametro5 ?? "", r.parametro6 ?? "", r.parametro7 ?? "", r.parametro8 ?? "", r.parametro9 ?? "", r.parametro10 ?? "", r.leyendaRevision ?? "", r.DirQr ?? "");
            return dt;
        }
        #endregion

        public static byte[] Image2Bytes(System.Drawing.Image img)
        {
            // Null input gives null output. Otherwise the image is encoded as PNG into a temporary
            // file opened with DeleteOnClose, so closing the stream removes the file.
            if (img == null) return null;
            FileStream fs = new FileStream(Path.GetTempFileName(), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            img.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the position at the end of the stream, and reading from there would
            // return no bytes, so the stream is rewound first.
            fs.Position = 0;
            // Convert.ToInt32 throws OverflowException if the encoded size exceeds int.MaxValue.
            int imgLength = Convert.ToInt32(fs.Length);
            byte[] bytes = new byte[imgLength];
            fs.Read(bytes, 0, imgLength);
            fs.Close();
            return bytes;
        }

        public static Image Bytes2Image(byte[] bytes)
        {
            // Null bytes give a null image without touching GDI+.
            if (bytes == null) return null;
            // The stream is left open because a Bitmap built from a stream needs that stream for
            // the image's lifetime.
            MemoryStream ms = new MemoryStream(bytes);
            Bitmap bitmap = null;
            // Any exception from the Bitmap constructor, such as for bytes in a format GDI+ cannot
            // read, is dropped and null is returned.
            try { bitmap = new Bitmap(ms); } catch (Exception) { }
            return bitmap;
        }
    }
}
