/*
 * Client-side model for one line of a comanda, reading and writing through
 * ServiceLocator.DetalleComanda. ObtenerTodosAsync turns the service's list of rows into a
 * DataTable with a fixed column set. CreateAsync and the three-argument constructor fill an
 * instance from the single record Top1 returns. AgregarMAsync sends the current property values,
 * built by ToDto. Each synchronous method blocks either on its async counterpart or on the same
 * service call, so both paths hand back the same data. String properties are kept non-null
 * throughout: the constructor sets them to empty strings, and every mapping step replaces a null
 * with an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class DetalleComanda
    {
        /// <summary>
        /// Fetches every detail row for the given comanda and company and copies each one into a
        /// new DataTable. Callers get a fully built table rather than the DTO list. The columns are
        /// filled from DetalleComandaListaDto fields, not from this class's properties, so they are
        /// a separate schema from the entity itself.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codComanda, int codempresa)
        {
            // ConfigureAwait(false) lets the rest of this method run without the caller's
            // synchronization context. Blocking wrappers such as ObtenerTodos therefore do not
            // need that context to be free for the call to finish.
            List<DetalleComandaListaDto> rows = await ServiceLocator.DetalleComanda
                .ObtenerTodos(codComanda, codempresa)
                .ConfigureAwait(false);

            // Column order here is also the positional order of the values passed to Rows.Add
            // below. Adding, removing or reordering a column means changing both lists together;
            // otherwise values land in the wrong column or the add fails on a type conversion.
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            // Numeric fields use decimal columns, and the loop casts each source number to decimal
            // to match the column type.
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("precio", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("descripciondetalle", typeof(string));
            dt.Columns.AddDedup("codvendedordetalle", typeof(string));
            dt.Columns.AddDedup("totalsindesc", typeof(decimal));
            dt.Columns.AddDedup("codlista", typeof(string));
            dt.Columns.AddDedup("ice", typeof(decimal));
            dt.Columns.AddDedup("cantidadsec", typeof(decimal));
            dt.Columns.AddDedup("codmedidasec", typeof(string));

            // An empty list yields a table with the full schema and no rows.
            foreach (DetalleComandaListaDto r in rows)
            {
                // Null strings become empty strings, so string cells hold a value instead of
                // DBNull.
                dt.Rows.Add(
                    r.codarticulo ?? "",
                    r.nombrearticulo ?? "",
                    r.codalmacen ?? "",
                    r.codimp ?? "",
                    (decimal)r.porcdescuento,
                    r.codmedida ?? "",
                    (decimal)r.cantidad,
                    (decimal)r.precio,
                    (decimal)r.total,
                    r.tipoorigen ?? "",
                    r.nroorigen,
                    r.renglonorigen,
                    (decimal)r.pendiente,
                    r.registro,
                    r.descripciondetalle ?? "",
                    r.codvendedordetalle ?? "",
                    (decimal)r.totalsindesc,
                    r.codlista ?? "",
                    (decimal)r.ice,
                    (decimal)r.cantidadsec,
                    r.codmedidasec ?? "");
            }

            // AcceptChanges marks the freshly added rows as Unchanged. A caller's GetChanges or
            // RowState checks then only see edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Posts this instance's current property values. Nothing is read back, so every field
        /// stays as set locally.
        /// </summary>
        public async Task AgregarMAsync()
        {
            await ServiceLocator.DetalleComanda.AgregarM(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads one record by registro within the comanda and company. When Top1 yields null, no
        /// property changes, so the instance keeps the parameterless constructor's defaults,
        /// including zero for registro, codComanda and codempresa. This mapping has to stay
        /// identical to the one in the three-argument constructor.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codComanda, int codempresa)
        {
            DetalleComandaDto d = await ServiceLocator.DetalleComanda
                .Top1(registro, codComanda, codempresa)
                .ConfigureAwait(false);
            if (d != null)
            {
                // descuento, totalsindesc, costo and preciouni are not copied here. They stay zero
                // on a loaded instance until the caller sets them, and ToDto then sends them as
                // zero.
                codarticulo = d.codarticulo ?? "";
                cantidad = d.cantidad;
                precio = d.precio;
                total = d.total;
                porcdescuento = d.porcdescuento;

                // The key fields come from the arguments, not from the DTO, so a loaded instance
                // carries exactly the keys it was requested with.
                this.registro = registro;
                this.codempresa = codempresa;
                this.codComanda = codComanda;
                codmedida = d.codmedida ?? "";
                codalmacen = d.codalmacen ?? "";
                codimp = d.codimp ?? "";
                tipoorigen = d.tipoorigen ?? "";
                nroorigen = d.nroorigen;
                renglonorigen = d.renglonorigen;
                pendiente = d.pendiente;
                valorsec = d.valorsec;
                contenidosec = d.contenidosec;
                codmedidasec = d.codmedidasec ?? "";
                cantidadsec = d.cantidadsec;
                preciosec = d.preciosec;
                totalsec = d.totalsec;
                descripciondetalle = d.descripciondetalle ?? "";
                codvendedordetalle = d.codvendedordetalle ?? "";
                porcrentabilidad = d.porcrentabilidad;
                codlista = d.codlista ?? "";
                precioreal = d.precioreal;
                ice = d.ice;
            }
        }

        /// <summary>
        /// Async factory matching the blocking constructor: it builds an empty instance and then
        /// awaits the Top1 load before returning it. Example: CreateAsync(3, 10, 1) returns an
        /// instance with registro 3 when a record was found; otherwise registro is 0.
        /// </summary>
        public static async Task<DetalleComanda> CreateAsync(int registro, int codComanda, int codempresa)
        {
            DetalleComanda instance = new DetalleComanda();
            await instance.InitializeFromApiAsync1(registro, codComanda, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Each property is sent by ToDto under the same name. A new property must be added to
        /// ToDto, and to both load paths if it should be read back, before it reaches the service.
        /// </summary>
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codComanda { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double totalsindesc { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public double costo { get; set; }
        public double valorsec { get; set; }
        public double contenidosec { get; set; }
        public string codmedidasec { get; set; }
        public double cantidadsec { get; set; }
        public double preciosec { get; set; }
        public double totalsec { get; set; }
        public string descripciondetalle { get; set; }
        public string codvendedordetalle { get; set; }
        public double porcrentabilidad { get; set; }
        public double precioreal { get; set; }
        public double preciouni { get; set; }
        public string codlista { get; set; }
        public double ice { get; set; }

        /// <summary>
        /// Strings start empty, so code reading an instance that was never loaded, or whose record
        /// was not found, does not meet a null.
        /// </summary>
        public DetalleComanda()
        {
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            codmedidasec = "";
            descripciondetalle = "";
            codvendedordetalle = "";
            codlista = "";
        }

        /// <summary>
        /// Synchronous counterpart of CreateAsync. It chains to the parameterless constructor first
        /// so the string defaults are set, then blocks on Top1 and copies the same fields as
        /// InitializeFromApiAsync1.
        /// </summary>
        public DetalleComanda(int registro, int codComanda, int codempresa) : this()
        {
            // GetAwaiter().GetResult() rethrows the original exception from Top1 rather than
            // wrapping it in an AggregateException as Task.Result would.
            DetalleComandaDto d = ServiceLocator.DetalleComanda.Top1(registro, codComanda, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                codarticulo = d.codarticulo ?? "";
                cantidad = d.cantidad;
                precio = d.precio;
                total = d.total;
                porcdescuento = d.porcdescuento;

                this.registro = registro;
                this.codempresa = codempresa;
                this.codComanda = codComanda;
                codmedida = d.codmedida ?? "";
                codalmacen = d.codalmacen ?? "";
                codimp = d.codimp ?? "";
                tipoorigen = d.tipoorigen ?? "";
                nroorigen = d.nroorigen;
                renglonorigen = d.renglonorigen;
                pendiente = d.pendiente;
                valorsec = d.valorsec;
                contenidosec = d.contenidosec;
                codmedidasec = d.codmedidasec ?? "";
                cantidadsec = d.cantidadsec;
                preciosec = d.preciosec;
                totalsec = d.totalsec;
                descripciondetalle = d.descripciondetalle ?? "";
                codvendedordetalle = d.codvendedordetalle ?? "";
                porcrentabilidad = d.porcrentabilidad;
                codlista = d.codlista ?? "";
                precioreal = d.precioreal;
                ice = d.ice;
            }
        }

        /// <summary>
        /// Blocking wrapper over ObtenerTodosAsync; it returns the same table and surfaces the same
        /// exceptions.
        /// </summary>
        public DataTable ObtenerTodos(int codComanda, int codempresa)
        {
            return ObtenerTodosAsync(codComanda, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks on the service call directly rather than going through AgregarMAsync; both send
        /// the same ToDto payload.
        /// </summary>
        public void AgregarM()
        {
            ServiceLocator.DetalleComanda.AgregarM(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the AgregarM payload from the properties. Strings are coalesced again because the
        /// public setters accept null after construction; for example, setting codlista to null
        /// still sends an empty string.
        /// </summary>
        private DetalleComandaDto ToDto()
        {
            return new DetalleComandaDto
            {
                codarticulo = codarticulo ?? "",
                cantidad = cantidad,
                precio = precio,
                total = total,
                registro = registro,
                codComanda = codComanda,
                codempresa = codempresa,
                codmedida = codmedida ?? "",
                codalmacen = codalmacen ?? "",
                codimp = codimp ?? "",
                porcdescuento = porcdescuento,
                descuento = descuento,
                totalsindesc = totalsindesc,
                tipoorigen = tipoorigen ?? "",
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                costo = costo,
                valorsec = valorsec,
                contenidosec = contenidosec,
                codmedidasec = codmedidasec ?? "",
                cantidadsec = cantidadsec,
                preciosec = preciosec,
                totalsec = totalsec,
                descripciondetalle = descripciondetalle ?? "",
                codvendedordetalle = codvendedordetalle ?? "",
                porcrentabilidad = porcrentabilidad,
                codlista = codlista ?? "",
                precioreal = precioreal,
                preciouni = preciouni,
                ice = ice
            };
        }
    }
}
