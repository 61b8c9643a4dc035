/*
 * Client-side record for one line of a cobro's payment detail, which loads, lists, checks, writes
 * and updates those lines through ServiceLocator.DetalleCobroForma. Reads fill the public
 * properties from a DTO, replacing null strings with empty ones. Writes go back through ToDto, so
 * the instance's current property values are what gets sent. Each operation comes as a blocking
 * method, which waits on the service task with GetAwaiter().GetResult(), and an Async twin that
 * awaits with ConfigureAwait(false). Listing, existence and key-based methods ignore instance
 * state and work only from their arguments.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DetalleCobroForma
    {
        #region Propiedades
        public int registro { get; set; }
        public int codcobro { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string fechacheque { get; set; }
        public int movimiento { get; set; }
        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// Held as double here, but ObtenerTodos stores monto and nc in decimal columns.
        /// </summary>
        public double monto { get; set; }
        public int codempresa { get; set; }
        public string lote { get; set; }
        public int codfactura { get; set; }
        public string codbanco { get; set; }
        public int depositado { get; set; }
        public int aux { get; set; }
        public string sucursal { get; set; }
        public double nc { get; set; }
        #endregion

        /// <summary>
        /// Sets every string property to empty so that a fresh instance, or one whose lookup finds
        /// nothing, never holds null strings; numeric properties keep their default 0.
        /// </summary>
        public DetalleCobroForma()
        {
            tipo = "";
            nrodocumento = "";
            nrotarjeta = "";
            fechacheque = "";
            codcaja = "";
            codcuenta = "";
            lote = "";
            codbanco = "";
            sucursal = "";
        }

        /// <summary>
        /// Runs the parameterless constructor first, then blocks until Top1 returns. When no row
        /// comes back (null), the object stays as that constructor left it: every number 0,
        /// including registro and codcobro, and every string empty. Callers therefore can't tell
        /// which keys were requested from the object itself.
        /// </summary>
        public DetalleCobroForma(int registro, int codcobro, int codempresa)
            : this()
        {
            var dto = ServiceLocator.DetalleCobroForma.Top1(registro, codcobro, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codcobro = dto.codcobro;
                this.registro = dto.registro;
                this.tipo = dto.tipo ?? "";
                this.nrodocumento = dto.nrodocumento ?? "";
                this.nrotarjeta = dto.nrotarjeta ?? "";
                this.fechacheque = dto.fechacheque ?? "";
                this.codcaja = dto.codcaja ?? "";
                this.codcuenta = dto.codcuenta ?? "";
                this.monto = dto.monto;
                this.movimiento = dto.movimiento;
                // codempresa comes from the argument, not from the DTO. codfactura and depositado
                // are not copied at all and stay 0.
                this.codempresa = codempresa;
                this.lote = dto.lote ?? "";
                this.codbanco = dto.codbanco ?? "";
                this.aux = dto.aux;
                this.sucursal = dto.sucursal ?? "";
                this.nc = dto.nc;
            }
        }

        /// <summary>
        /// Same mapping as the loading constructor, but awaited. The two must be kept in step when
        /// properties change.
        /// </summary>
        private async Task InitializeFromApiAsync(int registro, int codcobro, int codempresa)
        {
            var dto = await ServiceLocator.DetalleCobroForma.Top1(registro, codcobro, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codcobro = dto.codcobro;
                this.registro = dto.registro;
                this.tipo = dto.tipo ?? "";
                this.nrodocumento = dto.nrodocumento ?? "";
                this.nrotarjeta = dto.nrotarjeta ?? "";
                this.fechacheque = dto.fechacheque ?? "";
                this.codcaja = dto.codcaja ?? "";
                this.codcuenta = dto.codcuenta ?? "";
                this.monto = dto.monto;
                this.movimiento = dto.movimiento;
                this.codempresa = codempresa;
                this.lote = dto.lote ?? "";
                this.codbanco = dto.codbanco ?? "";
                this.aux = dto.aux;
                this.sucursal = dto.sucursal ?? "";
                this.nc = dto.nc;
            }
        }

        /// <summary>
        /// Async replacement for the loading constructor, since a constructor can't await: it
        /// builds an empty instance, then fills it. With no match it returns that empty instance,
        /// not null.
        /// </summary>
        public static async Task<DetalleCobroForma> CreateAsync(int registro, int codcobro, int codempresa)
        {
            var instance = new DetalleCobroForma();
            await instance.InitializeFromApiAsync(registro, codcobro, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Builds a 15-column table and adds one row per list item, keeping the list's order. An
        /// empty list gives a table with columns but no rows.
        /// </summary>
        public DataTable ObtenerTodos(int codcobro, int codempresa)
        {
            var lista = ServiceLocator.DetalleCobroForma.ObtenerTodos(codcobro, codempresa).GetAwaiter().GetResult();
            var ds = new DataTable();
            // Rows.Add below assigns values by position, so this column order must match the order
            // of the object array.
            ds.Columns.AddDedup("registro", typeof(int));
            ds.Columns.AddDedup("codcobro", typeof(int));
            ds.Columns.AddDedup("tipo", typeof(string));
            ds.Columns.AddDedup("nrodocumento", typeof(string));
            ds.Columns.AddDedup("nrotarjeta", typeof(string));
            ds.Columns.AddDedup("fechacheque", typeof(string));
            ds.Columns.AddDedup("codcaja", typeof(string));
            ds.Columns.AddDedup("codcuenta", typeof(string));
            // monto and nc become decimal columns while the properties are double. sucursal,
            // codfactura and depositado have no column.
            ds.Columns.AddDedup("monto", typeof(decimal));
            ds.Columns.AddDedup("codempresa", typeof(int));
            ds.Columns.AddDedup("movimiento", typeof(int));
            ds.Columns.AddDedup("lote", typeof(string));
            ds.Columns.AddDedup("codbanco", typeof(string));
            ds.Columns.AddDedup("aux", typeof(int));
            ds.Columns.AddDedup("nc", typeof(decimal));
            foreach (var d in lista)
            {
                // The explicit (decimal) casts convert the double values. NaN, infinity or a
                // magnitude beyond decimal's range would throw OverflowException; for example,
                // monto 1500.5 is stored as 1500.5m.
                ds.Rows.Add(new object[] {
                    d.registro, d.codcobro, d.tipo ?? "", d.nrodocumento ?? "", d.nrotarjeta ?? "", d.fechacheque ?? "",
                    d.codcaja ?? "", d.codcuenta ?? "", (decimal)d.monto, d.codempresa, d.movimiento, d.lote ?? "", d.codbanco ?? "",
                    d.aux, (decimal)d.nc
                });
            }
            // Marks every added row Unchanged, so GetChanges on the returned table yields null
            // until the caller edits it.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Async twin of ObtenerTodos with the same columns and row mapping. Both must change
        /// together.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcobro, int codempresa)
        {
            var lista = await ServiceLocator.DetalleCobroForma.ObtenerTodos(codcobro, codempresa).ConfigureAwait(false);
            var ds = new DataTable();
            ds.Columns.AddDedup("registro", typeof(int));
            ds.Columns.AddDedup("codcobro", typeof(int));
            ds.Columns.AddDedup("tipo", typeof(string));
            ds.Columns.AddDedup("nrodocumento", typeof(string));
            ds.Columns.AddDedup("nrotarjeta", typeof(string));
            ds.Columns.AddDedup("fechacheque", typeof(string));
            ds.Columns.AddDedup("codcaja", typeof(string));
            ds.Columns.AddDedup("codcuenta", typeof(string));
            ds.Columns.AddDedup("monto", typeof(decimal));
            ds.Columns.AddDedup("codempresa", typeof(int));
            ds.Columns.AddDedup("movimiento", typeof(int));
            ds.Columns.AddDedup("lote", typeof(string));
            ds.Columns.AddDedup("codbanco", typeof(string));
            ds.Columns.AddDedup("aux", typeof(int));
            ds.Columns.AddDedup("nc", typeof(decimal));
            foreach (var d in lista)
            {
                ds.Rows.Add(new object[] {
                    d.registro, d.codcobro, d.tipo ?? "", d.nrodocumento ?? "", d.nrotarjeta ?? "", d.fechacheque ?? "",
                    d.codcaja ?? "", d.codcuenta ?? "", (decimal)d.monto, d.codempresa, d.movimiento, d.lote ?? "", d.codbanco ?? "",
                    d.aux, (decimal)d.nc
                });
            }
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Asks the service whether a row with these keys exists; the instance's own properties are
        /// not consulted.
        /// </summary>
        public bool ExisteReg(int registro, int codcobro, int codempresa)
        {
            return ServiceLocator.DetalleCobroForma.ExisteReg(registro, codcobro, codempresa).GetAwaiter().GetResult();
        }

        public async Task<bool> ExisteRegAsync(int registro, int codcobro, int codempresa)
        {
            return await ServiceLocator.DetalleCobroForma.ExisteReg(registro, codcobro, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a snapshot of all current properties, via ToDto, together with fecha, so every
        /// property, keys included, should be set before calling.
        /// </summary>
        public void Agregar(DateTime fecha)
        {
            ServiceLocator.DetalleCobroForma.Agregar(new DetalleCobroFormaAgregarInputDto { Detalle = ToDto(), fecha = fecha }).GetAwaiter().GetResult();
        }

        public async Task AgregarAsync(DateTime fecha)
        {
            await ServiceLocator.DetalleCobroForma.Agregar(new DetalleCobroFormaAgregarInputDto { Detalle = ToDto(), fecha = fecha }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same payload as Agregar but routed to the service's Agregar2 operation.
        /// </summary>
        public void Agregar2(DateTime fecha)
        {
            ServiceLocator.DetalleCobroForma.Agregar2(new DetalleCobroFormaAgregarInputDto { Detalle = ToDto(), fecha = fecha }).GetAwaiter().GetResult();
        }

        public async Task Agregar2Async(DateTime fecha)
        {
            await ServiceLocator.DetalleCobroForma.Agregar2(new DetalleCobroFormaAgregarInputDto { Detalle = ToDto(), fecha = fecha }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same input type as Agregar. The row's keys travel inside Detalle rather than
        /// as separate arguments.
        /// </summary>
        public void Modificar(DateTime fecha)
        {
            ServiceLocator.DetalleCobroForma.Modificar(new DetalleCobroFormaAgregarInputDto { Detalle = ToDto(), fecha = fecha }).GetAwaiter().GetResult();
        }

        public async Task ModificarAsync(DateTime fecha)
        {
            await ServiceLocator.DetalleCobroForma.Modificar(new DetalleCobroFormaAgregarInputDto { Detalle = ToDto(), fecha = fecha }).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes its keys as arguments and ignores the instance's registro, codcobro and
        /// codempresa.
        /// </summary>
        public void EliminarRegistro(int registro, int codcobro, int codempresa)
        {
            ServiceLocator.DetalleCobroForma.EliminarRegistro(registro, codcobro, codempresa).GetAwaiter().GetResult();
        }

        public async Task EliminarRegistroAsync(int registro, int codcobro, int codempresa)
        {
            await ServiceLocator.DetalleCobroForma.EliminarRegistro(registro, codcobro, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Packs the five arguments into one input DTO; no instance property is sent.
        /// </summary>
        public void ActualizarDeposito(int depositado, int registro, int codcobro, int codempresa, int nrodeposito)
        {
            ServiceLocator.DetalleCobroForma.ActualizarDeposito(new DetalleCobroFormaActualizarDepositoInputDto
            {
                depositado = depositado,
                registro = registro,
                codcobro = codcobro,
                codempresa = codempresa,
                nrodeposito = nrodeposito
            }).GetAwaiter().GetResult();
        }

        public async Task ActualizarDepositoAsync(int depositado, int registro, int codcobro, int codempresa, int nrodeposito)
        {
            await ServiceLocator.DetalleCobroForma.ActualizarDeposito(new DetalleCobroFormaActualizarDepositoInputDto
            {
                depositado = depositado,
                registro = registro,
                codcobro = codcobro,
                codempresa = codempresa,
                nrodeposito = nrodeposito
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Packs the six arguments into one input DTO; no instance property is sent.
        /// </summary>
        public void ActualizarDepositoRecaudacion(int recaudacion, int registro, int codcobro, int codempresa, int vinculado, int envioCuentaIngresos)
        {
            ServiceLocator.DetalleCobroForma.ActualizarDepositoRecaudacion(new DetalleCobroFormaActualizarRecaudacionInputDto
            {
                recaudacion = recaudacion,
                registro = registro,
                codcobro = codcobro,
                codempresa = codempresa,
                vinculado = vinculado,
                envioCuentaIngresos = envioCuentaIngresos
            }).GetAwaiter().GetResult();
        }

        public async Task ActualizarDepositoRecaudacionAsync(int recaudacion, int registro, int codcobro, int codempresa, int vinculado, int envioCuentaIngresos)
        {
            await ServiceLocator.DetalleCobroForma.ActualizarDepositoRecaudacion(new DetalleCobroFormaActualizarRecaudacionInputDto
            {
                recaudacion = recaudacion,
                registro = registro,
                codcobro = codcobro,
                codempresa = codempresa,
                vinculado = vinculado,
                envioCuentaIngresos = envioCuentaIngresos
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike ActualizarDepositoRecaudacion, takes no registro and passes its three arguments
        /// to the service as separate values.
        /// </summary>
        public void ActualizarDepositoRecaudacion_Solo(int recaudacion, int codcobro, int codempresa)
        {
            ServiceLocator.DetalleCobroForma.ActualizarDepositoRecaudacionSolo(recaudacion, codcobro, codempresa).GetAwaiter().GetResult();
        }

        public async Task ActualizarDepositoRecaudacion_SoloAsync(int recaudacion, int codcobro, int codempresa)
        {
            await ServiceLocator.DetalleCobroForma.ActualizarDepositoRecaudacionSolo(recaudacion, codcobro, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies all eighteen properties, including codfactura and depositado, which the loading
        /// code never fills. Null strings are replaced with empty ones, because the public setters
        /// accept null.
        /// </summary>
        private DetalleCobroFormaDto ToDto()
        {
            return new DetalleCobroFormaDto
            {
                codcobro = codcobro,
                registro = registro,
                tipo = tipo ?? "",
                nrodocumento = nrodocumento ?? "",
                nrotarjeta = nrotarjeta ?? "",
                fechacheque = fechacheque ?? "",
                movimiento = movimiento,
                codcaja = codcaja ?? "",
                codcuenta = codcuenta ?? "",
                monto = monto,
                codempresa = codempresa,
                lote = lote ?? "",
                codfactura = codfactura,
                codbanco = codbanco ?? "",
                depositado = depositado,
                aux = aux,
                sucursal = sucursal ?? "",
                nc = nc
            };
        }
    }
}
