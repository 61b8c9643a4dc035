/*
 * Client-side entity for an article's supplier quotation that keeps its fields in public
 * properties and delegates each read and write to ServiceLocator.ArticuloCotizacion. Most
 * operations come in two forms: an async one that awaits the service, and a synchronous one that
 * blocks on the same call with GetAwaiter().GetResult(), which rethrows the service's own
 * exception rather than an AggregateException. Loading goes through Top1 or Top1PorProveedor and
 * copies the returned DTO into the properties. Agregar and AgregarAsync send the current property
 * values back. Listing returns a DataTable with a fixed six-column schema.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// ArticuloCotizacion.cs
    /// </summary>
    public class ArticuloCotizacion
    {
        // ==================== RAÍZ ASÍNCRONA ====================
        public async Task<bool> ExisteRegAsync(string codarticulo, int codempresa)
        {
            return await ServiceLocator.ArticuloCotizacion.ExisteReg(codarticulo, codempresa).ConfigureAwait(false);
        }

        public async Task<ArticuloCotizacionGuardarAtomicoResultDto> GuardarAtomicoAsync(ArticuloCotizacionGuardarAtomicoInputDto input)
        {
            return await ServiceLocator.ArticuloCotizacion.GuardarAtomico(input).ConfigureAwait(false);
        }

        public async Task<System.Data.DataTable> ObtenerTodosAsync(string codarticulo, int codempresa)
        {
            var list = await ServiceLocator.ArticuloCotizacion.ObtenerTodos(codarticulo, codempresa).ConfigureAwait(false);
            // The schema is built before the null check, so a null list still yields an empty
            // table with all six columns.
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("comentario", typeof(string));
            dt.Columns.AddDedup("costo", typeof(double));
            dt.Columns.AddDedup("variacion", typeof(double));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            if (list != null)
            {
                // Row values are positional and must follow the column order declared above. Null
                // strings become empty, while fecha is copied unchanged, so a default date is not
                // replaced by 1901-01-01 here as it is in the loaders.
                foreach (var x in list)
                    dt.Rows.Add(x.codarticulo ?? "", x.codproveedor ?? "", x.comentario ?? "", x.costo, x.variacion, x.fecha);
            }
            return dt;
        }

        /// <summary>Agrega este objeto a la cotizacion del articulo</summary>
        public async Task AgregarAsync()
        {
            // Sends the instance's current property values. Null strings are sent as empty, so the
            // DTO never carries null for codarticulo, codproveedor or comentario.
            await ServiceLocator.ArticuloCotizacion.Agregar(new ArticuloCotizacionUpsertDto
            {
                codarticulo = codarticulo ?? "",
                codproveedor = codproveedor ?? "",
                comentario = comentario ?? "",
                codempresa = codempresa,
                costo = costo,
                variacion = variacion,
                fecha = fecha
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codarticulo, int codempresa)
        {
            await ServiceLocator.ArticuloCotizacion.Eliminar(codarticulo, codempresa).ConfigureAwait(false);
        }

        // ==================== API FABRICANTE ====================

        private async Task InitializeFromApiAsync1(string codarticulo, int codempresa)
        {
            // When Top1 returns null, the instance keeps its initial values (empty strings, zeros
            // and 1901-01-01), and the requested codarticulo and codempresa are not copied in.
            var dto = await ServiceLocator.ArticuloCotizacion.Top1(codarticulo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                // The this. prefix is required where a parameter has the property's name. Without
                // it, the value would go to the parameter and the property would keep its default.
                this.codarticulo = dto.codarticulo ?? "";
                codproveedor = dto.codproveedor ?? "";
                comentario = dto.comentario ?? "";
                this.codempresa = dto.codempresa;
                costo = dto.costo;
                variacion = dto.variacion;
                // A default DateTime from the DTO (0001-01-01) is stored as 1901-01-01, the same
                // value fecha starts with, so "no date" has a single representation.
                fecha = dto.fecha == default(DateTime) ? new DateTime(1901, 1, 1) : dto.fecha;
            }
        }

        /// <summary>
        /// Async alternative to the two-argument constructor: the constructor blocks on the
        /// service, while this factory awaits it.
        /// </summary>
        public static async Task<ArticuloCotizacion> CreateAsync(string codarticulo, int codempresa)
        {
            var instance = new ArticuloCotizacion();
            await instance.InitializeFromApiAsync1(codarticulo, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync2(string codarticulo, int codempresa, string codproveedor)
        {
            var dto = await ServiceLocator.ArticuloCotizacion.Top1PorProveedor(codarticulo, codempresa, codproveedor).ConfigureAwait(false);
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                // Both codarticulo and codproveedor need the this. prefix here, because the
                // parameters of the same names hide them.
                this.codproveedor = dto.codproveedor ?? "";
                comentario = dto.comentario ?? "";
                this.codempresa = dto.codempresa;
                costo = dto.costo;
                variacion = dto.variacion;
                fecha = dto.fecha == default(DateTime) ? new DateTime(1901, 1, 1) : dto.fecha;
            }
        }

        /// <summary>
        /// Async alternative to the three-argument constructor, loading through Top1PorProveedor.
        /// </summary>
        public static async Task<ArticuloCotizacion> CreateAsync(string codarticulo, int codempresa, string codproveedor)
        {
            var instance = new ArticuloCotizacion();
            await instance.InitializeFromApiAsync2(codarticulo, codempresa, codproveedor).ConfigureAwait(false);
            return instance;
        }

        public int codempresa { get; set; }
        public double costo { get; set; }
        public double variacion { get; set; }
        public string codarticulo { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public string comentario { get; set; } = "";
        /// <summary>
        /// The 1901-01-01 start value matches the substitution made when a loaded DTO carries a
        /// default date.
        /// </summary>
        public DateTime fecha { get; set; } = new DateTime(1901, 01, 01);

        /// <summary>Instancia una cotización de artículo vacía</summary>
        public ArticuloCotizacion() { }

        /// <summary>Inicializa objeto ArticuloCotizacion delegando a ArticuloCotizacionService.</summary>
        public ArticuloCotizacion(string codarticulo, int codempresa)
        {
            // Blocks the calling thread until Top1 completes. On null, the properties keep their
            // initial values.
            var dto = ServiceLocator.ArticuloCotizacion.Top1(codarticulo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                codproveedor = dto.codproveedor ?? "";
                comentario = dto.comentario ?? "";
                this.codempresa = dto.codempresa;
                costo = dto.costo;
                variacion = dto.variacion;
                fecha = dto.fecha == default(DateTime) ? new DateTime(1901, 1, 1) : dto.fecha;
            }
        }

        /// <summary>Determina si existe registro de cotización para el artículo</summary>
        public bool ExisteReg(string codarticulo, int codempresa)
            => ServiceLocator.ArticuloCotizacion.ExisteReg(codarticulo, codempresa).GetAwaiter().GetResult();

        /// <summary>Guarda cotización de forma atómica.</summary>
        public ArticuloCotizacionGuardarAtomicoResultDto GuardarAtomico(ArticuloCotizacionGuardarAtomicoInputDto input)
            => ServiceLocator.ArticuloCotizacion.GuardarAtomico(input).GetAwaiter().GetResult();

        public void ActualizaCostoCotizacion_DesdeCompra(double costo, string codarticulo, string codproveedor, int codempresa)
        {
        }

        /// <summary>Instancia cotización de artículo por proveedor y empresa.</summary>
        public ArticuloCotizacion(string codarticulo, int codempresa, string codproveedor)
        {
            // Same copy rules as InitializeFromApiAsync2, but the service call blocks until it
            // completes.
            var dto = ServiceLocator.ArticuloCotizacion.Top1PorProveedor(codarticulo, codempresa, codproveedor).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                this.codproveedor = dto.codproveedor ?? "";
                comentario = dto.comentario ?? "";
                this.codempresa = dto.codempresa;
                costo = dto.costo;
                variacion = dto.variacion;
                fecha = dto.fecha == default(DateTime) ? new DateTime(1901, 1, 1) : dto.fecha;
            }
        }

        /// <summary>
        /// Obtiene todos los proveedores que cotizan determinado artículo.
        /// </summary>
        /// <param name="codarticulo">Código de artículo</param>
        /// <param name="codempresa">Código de empresa</param>
        /// <returns>Lista de proveedores que cotizan el artículo</returns>
        public System.Data.DataTable ObtenerTodos(string codarticulo, int codempresa)
        {
            // Builds the table the same way as ObtenerTodosAsync, but waits on the service call
            // synchronously.
            var list = ServiceLocator.ArticuloCotizacion.ObtenerTodos(codarticulo, codempresa).GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("comentario", typeof(string));
            dt.Columns.AddDedup("costo", typeof(double));
            dt.Columns.AddDedup("variacion", typeof(double));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            if (list != null)
            {
                foreach (var x in list)
                    dt.Rows.Add(x.codarticulo ?? "", x.codproveedor ?? "", x.comentario ?? "", x.costo, x.variacion, x.fecha);
            }
            return dt;
        }

        public void Agregar()
        {
            // Blocks until the service finishes. A failure from Agregar surfaces here as the
            // original exception.
            ServiceLocator.ArticuloCotizacion.Agregar(new ArticuloCotizacionUpsertDto
            {
                codarticulo = codarticulo ?? "",
                codproveedor = codproveedor ?? "",
                comentario = comentario ?? "",
                codempresa = codempresa,
                costo = costo,
                variacion = variacion,
                fecha = fecha
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string codarticulo, int codempresa)
        {
            ServiceLocator.ArticuloCotizacion.Eliminar(codarticulo, codempresa).GetAwaiter().GetResult();
        }

    }
}
