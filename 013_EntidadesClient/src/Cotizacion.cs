/*
 * Wraps one quotation record: the public properties hold its fields, and all reads and writes go
 * through the task-returning service at ServiceLocator.Cotizacion. An instance is filled from Top1
 * either by the blocking constructor or by CreateAsync. Agregar and Modificar send a ToDto
 * snapshot of the current properties. List queries return DTO lists, which are copied into
 * DataTables built by BuildListaDt, BuildFullDt or BuildCriterio, with null strings turned into ""
 * and doubles cast to decimal. Most operations come in two forms: an async one that awaits with
 * ConfigureAwait(false), and a synchronous one that blocks with GetAwaiter().GetResult(). Apart
 * from the load paths and ToDto, methods take their keys as parameters and never read instance
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Only the constructors, InitializeFromApiAsync and ToDto touch the properties below. Every
    /// other member passes its arguments straight to the service, so any instance, even an empty
    /// one, can serve as the entry point for those calls.
    /// </summary>
    public class Cotizacion
    {
        #region Propiedades
        public int codcotizacion { get; set; }
        public string codcliente { get; set; }
        public string codvendedor { get; set; }
        /// <summary>
        /// Both dates start at 1901-01-01 rather than DateTime.MinValue. They keep that value when
        /// Top1 returns null, and ToDto sends it as is if the caller never sets a date.
        /// </summary>
        public DateTime fecemis { get; set; } = new DateTime(1901, 1, 1);
        public DateTime fecvenc { get; set; } = new DateTime(1901, 1, 1);
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// The money and percentage fields are double here but become decimal columns in every
        /// DataTable. Casting a NaN or infinite double to decimal throws OverflowException when a
        /// row is built.
        /// </summary>
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string numeroplanillaexp { get; set; }
        public string codlista { get; set; }
        public int multimedida { get; set; }
        #endregion

        // Constructor Vacío
        public Cotizacion()
        {
            #region Inicialización de Datos
            // Strings start as "" so a fresh instance never exposes null. Numeric fields keep
            // their default of 0.
            codcliente = "";
            codvendedor = "";
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            ordencompra = "";
            status = "";
            numeroplanillaexp = "";
            codlista = "";
            #endregion
        }

        // Constructor para el TOP1
        public Cotizacion(int codcotizacion, int codempresa) : this()
        {
            #region Inicialización de Datos
            // The requested keys are stored first, so if Top1 finds nothing the instance still
            // carries them, with every other field at its default.
            this.codcotizacion = codcotizacion;
            this.codempresa = codempresa;
            #endregion

            // This blocks the calling thread until the service answers. GetResult rethrows the
            // service's own exception rather than an AggregateException, so a failed load makes
            // the constructor itself throw.
            var dto = ServiceLocator.Cotizacion.Top1(codcotizacion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                #region Inicialización de Datos
                // On success the returned key replaces the argument, so the DTO's value wins if
                // the two differ. Null strings from the DTO are mapped to "" to keep the
                // constructor's no-null rule.
                this.codcotizacion = dto.codcotizacion;
                codcliente = dto.codcliente ?? "";
                codvendedor = dto.codvendedor ?? "";
                fecemis = dto.fecemis;
                fecvenc = dto.fecvenc;
                condpago = dto.condpago;
                nrocontrol = dto.nrocontrol ?? "";
                descripcion = dto.descripcion ?? "";
                porcdescuento = dto.porcdescuento;
                descuento = dto.descuento;
                subtotal = dto.subtotal;
                impuesto = dto.impuesto;
                otro = dto.otro;
                total = dto.total;
                saldo = dto.saldo;
                impuestostring = dto.impuestostring ?? "";
                ordencompra = dto.ordencompra ?? "";
                this.codempresa = dto.codempresa;
                status = dto.status ?? "";
                exento = dto.exento;
                tarifaiva = dto.tarifaiva;
                numeroplanillaexp = dto.numeroplanillaexp ?? "";
                codlista = dto.codlista ?? "";
                multimedida = dto.multimedida;
                #endregion
            }
        }

        // Factory async
        public static async Task<Cotizacion> CreateAsync(int codcotizacion, int codempresa)
        {
            // A constructor cannot await, so the async path builds an empty instance through the
            // parameterless constructor (strings already "") and then loads it.
            var instance = new Cotizacion();
            // ConfigureAwait(false) lets the property assignments run on a thread-pool thread. The
            // caller's own await still resumes in its own context.
            await instance.InitializeFromApiAsync(codcotizacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Repeats the blocking constructor's mapping field for field. A new field must be added
        /// here, in that constructor, in ToDto and in the table builders, or the copies will
        /// disagree.
        /// </summary>
        private async Task InitializeFromApiAsync(int codcotizacion, int codempresa)
        {
            #region Inicialización de Datos
            this.codcotizacion = codcotizacion;
            this.codempresa = codempresa;
            #endregion

            // Same contract as the constructor: a null result leaves only the two keys set.
            var dto = await ServiceLocator.Cotizacion.Top1(codcotizacion, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                #region Inicialización de Datos
                this.codcotizacion = dto.codcotizacion;
                codcliente = dto.codcliente ?? "";
                codvendedor = dto.codvendedor ?? "";
                fecemis = dto.fecemis;
                fecvenc = dto.fecvenc;
                condpago = dto.condpago;
                nrocontrol = dto.nrocontrol ?? "";
                descripcion = dto.descripcion ?? "";
                porcdescuento = dto.porcdescuento;
                descuento = dto.descuento;
                subtotal = dto.subtotal;
                impuesto = dto.impuesto;
                otro = dto.otro;
                total = dto.total;
                saldo = dto.saldo;
                impuestostring = dto.impuestostring ?? "";
                ordencompra = dto.ordencompra ?? "";
                this.codempresa = dto.codempresa;
                status = dto.status ?? "";
                exento = dto.exento;
                tarifaiva = dto.tarifaiva;
                numeroplanillaexp = dto.numeroplanillaexp ?? "";
                codlista = dto.codlista ?? "";
                multimedida = dto.multimedida;
                #endregion
            }
        }

        #region Métodos Globales
        // CantReg -> int
        public async Task<int> CantRegAsync(int codempresa)
        {
            // Returns the service's count for the company unchanged.
            return await ServiceLocator.Cotizacion.CantReg(codempresa).ConfigureAwait(false);
        }

        // ObtenerTodos -> DataTable compatible
        public async Task<System.Data.DataTable> ObtenerTodosAsync(int codempresa)
        {
            // The list is assumed non-null. A null result would throw NullReferenceException at
            // the foreach below.
            var lista = await ServiceLocator.Cotizacion.ObtenerTodos(codempresa).ConfigureAwait(false);
            // Uses the 21-column list schema without exento, tarifaiva or multimedida, the same
            // shape the synchronous ObtenerTodos returns.
            var dt = BuildListaDt();
            foreach (var d in lista)
                AppendLista(dt, d);
            // AcceptChanges marks every loaded row as Unchanged, so RowState and GetChanges later
            // reflect only the caller's own edits.
            dt.AcceptChanges();
            return dt;
        }

        // ObtenerTodosCriterio -> DataTable con columnas codcotizacion, fecemis, descripcion, codcliente, total, nombrecliente
        public async Task<System.Data.DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var lista = await ServiceLocator.Cotizacion.ObtenerTodosCriterio(criterio, codempresa).ConfigureAwait(false);
            return BuildCriterio(lista);
        }

        // ObtenerTodosCriterioM -> DataTable
        public async Task<System.Data.DataTable> ObtenerTodosCriterioMAsync(string criterio, int codempresa)
        {
            // Shares BuildCriterio with the non-M variant, so both searches yield the same six
            // columns whatever the service does differently.
            var lista = await ServiceLocator.Cotizacion.ObtenerTodosCriterioM(criterio, codempresa).ConfigureAwait(false);
            return BuildCriterio(lista);
        }

        // ExisteReg -> bool
        public async Task<bool> ExisteRegAsync(int codcotizacion, int codempresa)
        {
            return await ServiceLocator.Cotizacion.ExisteReg(codcotizacion, codempresa).ConfigureAwait(false);
        }

        // Agregar -> Task
        public async Task AgregarAsync()
        {
            // Sends the whole current property snapshot, codcotizacion included as it stands.
            // Nothing here assigns or returns a new number.
            await ServiceLocator.Cotizacion.Agregar(ToDto()).ConfigureAwait(false);
        }

        // ObtenerNumero -> int
        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.Cotizacion.ObtenerNumero(codempresa).ConfigureAwait(false);
        }

        // Modificar -> Task
        public async Task ModificarAsync()
        {
            await ServiceLocator.Cotizacion.Modificar(ToDto()).ConfigureAwait(false);
        }

        // ActualizaStatus -> Task
        public async Task ActualizaStatusAsync(string nstatus, int codcotizacion, int codempresa)
        {
            // A null nstatus is sent as "". The two keys come from the arguments, not from this
            // instance.
            var input = new CotizacionActualizaStatusInputDto()
            {
                nstatus = nstatus ?? "",
                codcotizacion = codcotizacion,
                codempresa = codempresa
            };
            await ServiceLocator.Cotizacion.ActualizaStatus(input).ConfigureAwait(false);
        }

        // Eliminar -> Task
        public async Task EliminarAsync(int codcotizacion, int codempresa)
        {
            await ServiceLocator.Cotizacion.Eliminar(codcotizacion, codempresa).ConfigureAwait(false);
        }

        // AnularCotizacion -> Task
        public async Task AnularCotizacionAsync(int codcotizacion, int codempresa)
        {
            await ServiceLocator.Cotizacion.AnularCotizacion(codcotizacion, codempresa).ConfigureAwait(false);
        }

        // ProcesarCotizacion -> Task
        public async Task ProcesarCotizacionAsync(int codcotizacion, int codempresa)
        {
            await ServiceLocator.Cotizacion.ProcesarCotizacion(codcotizacion, codempresa).ConfigureAwait(false);
        }

        // ExisteFacturaRelacionado -> bool
        public async Task<bool> ExisteFacturaRelacionadoAsync(int codfactura, int codempresa)
        {
            return await ServiceLocator.Cotizacion.ExisteFacturaRelacionado(codfactura, codempresa).ConfigureAwait(false);
        }

        // ExistePedidoRelacionado -> bool
        public async Task<bool> ExistePedidoRelacionadoAsync(int codpedido, int codempresa)
        {
            return await ServiceLocator.Cotizacion.ExistePedidoRelacionado(codpedido, codempresa).ConfigureAwait(false);
        }

        // AgregarCotizacionAtomico -> CotizacionAtomicoResultDto
        public async Task<CotizacionAtomicoResultDto> AgregarCotizacionAtomicoAsync(CotizacionAtomicoInputDto input)
        {
            // The input DTO goes through untouched to the service method AgregarCotizacionAtomica,
            // whose name differs slightly from this wrapper's.
            return await ServiceLocator.Cotizacion.AgregarCotizacionAtomica(input).ConfigureAwait(false);
        }
        #endregion

        #region Sync-over-async wrappers (compat)

        /// <summary>
        /// Builds a six-column table in a fixed order that the positional row arrays below must
        /// follow. A null fecemis becomes DBNull.Value because the date column cannot hold null.
        /// Example: fecemis null, total 150.5 and nombrecliente null give a row of codcotizacion,
        /// DBNull, descripcion, codcliente, 150.5m and "".
        /// </summary>
        private static System.Data.DataTable BuildCriterio(List<Entidades.Contracts.Dtos.CotizacionCriterioDto> list)
        {
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codcotizacion", typeof(int));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("nombrecliente", typeof(string));
            foreach (var d in list)
            {
                // Values are matched to columns by position, not by name, so reordering the
                // columns above requires reordering this array.
                dt.Rows.Add(new object[] {
                    d.codcotizacion,
                    d.fecemis.HasValue ? (object)d.fecemis.Value : DBNull.Value,
                    d.descripcion ?? "",
                    d.codcliente ?? "",
                    (decimal)d.total,
                    d.nombrecliente ?? ""
                });
            }
            // Same reason as in ObtenerTodosAsync: rows start as Unchanged.
            dt.AcceptChanges();
            return dt;
        }

        // ObtenerTodos -> DataTable compatible
        public System.Data.DataTable ObtenerTodos(int codempresa)
        {
            // Blocking twin of ObtenerTodosAsync, with the same schema and null-to-"" mapping.
            var lista = ServiceLocator.Cotizacion.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = BuildListaDt();
            foreach (var d in lista)
                AppendLista(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        // CantReg -> int
        public int CantReg(int codempresa)
        {
            // Blocks until the count arrives, and service exceptions propagate directly.
            return ServiceLocator.Cotizacion.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds three columns after the 21 list columns. AppendFull relies on them being the last
        /// three, in this order.
        /// </summary>
        private static System.Data.DataTable BuildFullDt()
        {
            var dt = BuildListaDt();
            dt.Columns.AddDedup("exento", typeof(decimal));
            dt.Columns.AddDedup("tarifaiva", typeof(decimal));
            dt.Columns.AddDedup("multimedida", typeof(int));
            return dt;
        }

        // ObtenerTodosPaginado -> DataTable + totalpaginas (sin criterio)
        public System.Data.DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Paging has only a synchronous form here. totalpaginas is copied from the result
            // before any rows are built, and each row uses the full 24-column schema.
            var result = ServiceLocator.Cotizacion.ObtenerTodosPaginado(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = result.TotalPaginas;
            var dt = BuildFullDt();
            foreach (var d in result.Filas)
                AppendFull(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        // ObtenerTodosPaginado (con criterio) -> DataTable + totalpaginas
        public System.Data.DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // strsql and strsql2 go unchanged to ObtenerTodosPaginadoBusqueda. Their content and
            // meaning are set by the caller and the service, not by this class.
            var result = ServiceLocator.Cotizacion.ObtenerTodosPaginadoBusqueda(strsql, strsql2, codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = result.TotalPaginas;
            var dt = BuildFullDt();
            foreach (var d in result.Filas)
                AppendFull(dt, d);
            dt.AcceptChanges();
            return dt;
        }

        // ObtenerTodosCriterio -> DataTable
        public System.Data.DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // Blocking twin of ObtenerTodosCriterioAsync, giving the same six-column table.
            var lista = ServiceLocator.Cotizacion.ObtenerTodosCriterio(criterio, codempresa).GetAwaiter().GetResult();
            return BuildCriterio(lista);
        }

        // ObtenerTodosCriterioM -> DataTable
        public System.Data.DataTable ObtenerTodosCriterioM(string criterio, int codempresa)
        {
            var lista = ServiceLocator.Cotizacion.ObtenerTodosCriterioM(criterio, codempresa).GetAwaiter().GetResult();
            return BuildCriterio(lista);
        }

        // ExisteReg -> bool
        public bool ExisteReg(int codcotizacion, int codempresa)
        {
            // Returns the service's answer directly, with no local check of the keys.
            return ServiceLocator.Cotizacion.ExisteReg(codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        // Agregar -> void
        public void Agregar()
        {
            // Blocking twin of AgregarAsync, sending the same ToDto snapshot.
            ServiceLocator.Cotizacion.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        // ObtenerNumero -> int
        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.Cotizacion.ObtenerNumero(codempresa).GetAwaiter().GetResult();
        }

        // ObtenerPosicion -> void (pagina, fila)
        public void ObtenerPosicion(int codcotizacion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // Both out values are copied from the service's Pagina and Fila for the given page
            // size. This method computes no position itself.
            var result = ServiceLocator.Cotizacion.ObtenerPosicion(codcotizacion, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = result.Pagina;
            fila = result.Fila;
        }

        // Modificar -> void
        public void Modificar()
        {
            // Every property is sent, including ones never loaded, which still hold "", 0 or
            // 1901-01-01. Load the record before changing a few fields, or those defaults go out
            // too.
            ServiceLocator.Cotizacion.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        // ActualizaStatus -> void
        public void ActualizaStatus(string nstatus, int codcotizacion, int codempresa)
        {
            // Same null-to-"" mapping for nstatus as in ActualizaStatusAsync.
            var input = new CotizacionActualizaStatusInputDto()
            {
                nstatus = nstatus ?? "",
                codcotizacion = codcotizacion,
                codempresa = codempresa
            };
            ServiceLocator.Cotizacion.ActualizaStatus(input).GetAwaiter().GetResult();
        }

        // Eliminar -> void
        public void Eliminar(int codcotizacion, int codempresa)
        {
            // Plain blocking pass-through, using the arguments rather than this instance's keys.
            ServiceLocator.Cotizacion.Eliminar(codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        // AnularCotizacion -> void
        public void AnularCotizacion(int codcotizacion, int codempresa)
        {
            // Blocking pass-through to AnularCotizacion. Errors come back as the service's own
            // exception.
            ServiceLocator.Cotizacion.AnularCotizacion(codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        // ProcesarCotizacion -> void
        public void ProcesarCotizacion(int codcotizacion, int codempresa)
        {
            // Blocking pass-through to ProcesarCotizacion, using the given keys.
            ServiceLocator.Cotizacion.ProcesarCotizacion(codcotizacion, codempresa).GetAwaiter().GetResult();
        }

        // ExisteFacturaRelacionado -> bool
        public bool ExisteFacturaRelacionado(int codfactura, int codempresa)
        {
            // Checks by codfactura and codempresa only. The quotation's own key plays no part.
            return ServiceLocator.Cotizacion.ExisteFacturaRelacionado(codfactura, codempresa).GetAwaiter().GetResult();
        }

        // ExistePedidoRelacionado -> bool
        public bool ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            // Checks by codpedido and codempresa only, as above.
            return ServiceLocator.Cotizacion.ExistePedidoRelacionado(codpedido, codempresa).GetAwaiter().GetResult();
        }

        // AgregarCotizacionAtomico -> CotizacionAtomicoResultDto
        public CotizacionAtomicoResultDto AgregarCotizacionAtomico(CotizacionAtomicoInputDto input)
        {
            // Blocking twin of AgregarCotizacionAtomicoAsync. The result DTO is returned as the
            // service gives it.
            return ServiceLocator.Cotizacion.AgregarCotizacionAtomica(input).GetAwaiter().GetResult();
        }

        // ========================================================
        // Helpers compartidos
        // ========================================================

        private static System.Data.DataTable BuildListaDt()
        {
            // The 21 columns follow table order, not property order: codempresa comes before
            // ordencompra here, unlike in the property list.
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codcotizacion", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("codvendedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(DateTime));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("descuento", typeof(decimal));
            dt.Columns.AddDedup("subtotal", typeof(decimal));
            dt.Columns.AddDedup("impuesto", typeof(decimal));
            dt.Columns.AddDedup("otro", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("saldo", typeof(decimal));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("ordencompra", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("numeroplanillaexp", typeof(string));
            dt.Columns.AddDedup("codlista", typeof(string));
            return dt;
        }

        /// <summary>
        /// The object array must follow BuildListaDt's column order exactly. Rows.Add matches by
        /// position and fails on a type mismatch, such as a string in a decimal column.
        /// </summary>
        private static void AppendLista(System.Data.DataTable dt, CotizacionListaDto d)
        {
            // Null strings become "" and doubles are cast to decimal to fit the columns. Dates go
            // in directly, since CotizacionListaDto's dates are not nullable, unlike the criterio
            // DTO's.
            dt.Rows.Add(new object[] {
                d.codcotizacion,
                d.codcliente ?? "",
                d.codvendedor ?? "",
                d.fecemis,
                d.fecvenc,
                d.condpago,
                d.nrocontrol ?? "",
                d.descripcion ?? "",
                (decimal)d.porcdescuento,
                (decimal)d.descuento,
                (decimal)d.subtotal,
                (decimal)d.impuesto,
                (decimal)d.otro,
                (decimal)d.total,
                (decimal)d.saldo,
                d.impuestostring ?? "",
                d.codempresa,
                d.ordencompra ?? "",
                d.status ?? "",
                d.numeroplanillaexp ?? "",
                d.codlista ?? ""
            });
        }

        /// <summary>
        /// Writes 24 values: the same first 21 as AppendLista, then exento, tarifaiva and
        /// multimedida, matching BuildFullDt.
        /// </summary>
        private static void AppendFull(System.Data.DataTable dt, CotizacionDto d)
        {
            dt.Rows.Add(new object[] {
                d.codcotizacion,
                d.codcliente ?? "",
                d.codvendedor ?? "",
                d.fecemis,
                d.fecvenc,
                d.condpago,
                d.nrocontrol ?? "",
                d.descripcion ?? "",
                (decimal)d.porcdescuento,
                (decimal)d.descuento,
                (decimal)d.subtotal,
                (decimal)d.impuesto,
                (decimal)d.otro,
                (decimal)d.total,
                (decimal)d.saldo,
                d.impuestostring ?? "",
                d.codempresa,
                d.ordencompra ?? "",
                d.status ?? "",
                d.numeroplanillaexp ?? "",
                d.codlista ?? "",
                (decimal)d.exento,
                (decimal)d.tarifaiva,
                d.multimedida
            });
        }

        /// <summary>
        /// Setters are public, so a property may be set to null after construction. This snapshot
        /// maps null strings back to "", so the DTO sent by Agregar and Modificar, in both forms,
        /// never carries a null string.
        /// </summary>
        private CotizacionDto ToDto()
        {
            return new CotizacionDto()
            {
                codcotizacion = codcotizacion,
                codcliente = codcliente ?? "",
                codvendedor = codvendedor ?? "",
                fecemis = fecemis,
                fecvenc = fecvenc,
                condpago = condpago,
                nrocontrol = nrocontrol ?? "",
                descripcion = descripcion ?? "",
                porcdescuento = porcdescuento,
                descuento = descuento,
                subtotal = subtotal,
                impuesto = impuesto,
                otro = otro,
                total = total,
                saldo = saldo,
                impuestostring = impuestostring ?? "",
                ordencompra = ordencompra ?? "",
                codempresa = codempresa,
                status = status ?? "",
                exento = exento,
                tarifaiva = tarifaiva,
                numeroplanillaexp = numeroplanillaexp ?? "",
                codlista = codlista ?? "",
                multimedida = multimedida
            };
        }

        #endregion
    }
}
