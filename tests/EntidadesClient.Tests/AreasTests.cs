/*
 * Saves and reads back one entity per business area through the Entidades.Client classes against
 * the ERP API; each server test first calls Sesion.IniciarAsync. The "erp" collection keeps these
 * tests from running in parallel with other classes in the same collection. Keys come from
 * Sesion.Codigo() or from clock arithmetic so repeated runs against the same database do not
 * collide. Tuple equality compares several fields in one assert. The grid, amount and shift tests
 * need no server and check parsing and scheduling rules locally.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>Una escritura y una lectura por área de negocio, con las clases de entidad de Entidades.Client.</summary>
    [Collection("erp")]
    public class AreasTests
    {
        /// <summary>
        /// Company code that every write and query in the class is scoped to.
        /// </summary>
        private const int E = Sesion.Empresa;

        [Fact]
        public async Task Ventas_vendedor()
        {
            await Sesion.IniciarAsync();
            var v = new Vendedor { codvendedor = Sesion.Codigo(), nombre = "Ana Ruiz", ruc = "0912345678", tlf = "042000000", codempresa = E };
            await v.AgregarAsync();
            var leido = await Vendedor.CreateAsync(v.codvendedor, E);
            Assert.Equal((v.nombre, v.ruc, v.tlf), (leido.nombre, leido.ruc, leido.tlf));
        }

        // El estado del SRI se guarda en la nota de crédito que nombra su codnotacredito, sin agregar otra.
        [Fact]
        public async Task Ventas_estado_SRI_de_la_nota_de_credito()
        {
            await Sesion.IniciarAsync();
            // C# remainder keeps the sign of TickCount, so the number falls between 4001 and 5999.
            int numero = 5000 + System.Environment.TickCount % 1000;
            // codnotacredito is 1000 above the document number, so the update at 553 has to find
            // the row by codnotacredito.
            var nc = new DevolucionFactura { coddevolucionfactura = numero, codnotacredito = numero + 1000, status = "FIR", codempresa = E };
            await nc.AgregarAsync();
            // Row count taken before the update; comparing it afterwards shows the update did not
            // insert a note.
            int notas = await nc.CantRegAsync(E);
            await nc.ActualizarStatusSRIAsync("AUT", nc.codnotacredito, E);
            Assert.Equal("AUT", (await DevolucionFactura.CreateAsync(numero, E)).status);
            Assert.Equal(notas, await nc.CantRegAsync(E));
        }

        // Pedidos de uno en uno: el total de páginas es el de pedidos y la última página trae el recién agregado.
        [Fact]
        public async Task Ventas_pedidos_por_pagina()
        {
            await Sesion.IniciarAsync();
            // With a page size of 1 the page count equals the row count: if 7 orders exist, antes
            // is 7.
            new Pedido().ObtenerTodosPaginado(E, 1, 1, out int antes);
            var p = new Pedido { descripcion = Sesion.Codigo(), codcliente = "C001", total = 42.5, codempresa = E };
            await p.AgregarAsync();
            // After one more order, page 8 of 8 must hold just the new one, as the last row in the
            // paging order.
            var pagina = new Pedido().ObtenerTodosPaginado(E, antes + 1, 1, out int paginas);
            Assert.Equal(antes + 1, paginas);
            Assert.Equal(p.descripcion, (string)Assert.Single(pagina.Rows.Cast<DataRow>())["descripcion"]);
        }

        // Una factura guardada por api/factura/guardar se lee de vuelta con sus campos; con esModificacion cambia la guardada
        // y no agrega la que no existe.
        [Fact]
        public async Task Ventas_factura_guardada()
        {
            await Sesion.IniciarAsync();
            var api = new FacturaApiClient();
            // Number between 6001 and 7999 by the same signed-remainder rule.
            int cod = 7000 + System.Environment.TickCount % 1000;
            var f = new FacturaInputDto { codcliente = "C001", fecemis = System.DateTime.Today, total = 57.5m, numeroplanillaexp = "001-002-000007000" };
            await api.GuardarFactura(new FacturaGuardarInputDto { Codfactura = cod, Codempresa = E, Factura = f });
            f.total = 60m;
            // The second save with EsModificacion changes the total of the saved invoice to 60.
            await api.GuardarFactura(new FacturaGuardarInputDto { Codfactura = cod, Codempresa = E, EsModificacion = true, Factura = f });
            await api.GuardarFactura(new FacturaGuardarInputDto { Codfactura = cod + 1000, Codempresa = E, EsModificacion = true, Factura = f });
            var leida = await api.CargarPorId(cod, E);
            // The issue date must come back equal to DateTime.Today, with no time part.
            Assert.Equal(("C001", 60m, f.numeroplanillaexp, System.DateTime.Today), (leida.Codcliente, leida.Total, leida.Numeroplanillaexp, leida.Fecemis));
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => api.CargarPorId(cod + 1000, E));
        }

        // Dos cotizaciones guardadas: la búsqueda paginada de una en una trae la segunda en su página y la lista por
        // criterio las trae a las dos.
        [Fact]
        public async Task Ventas_cotizaciones_por_pagina_y_por_criterio()
        {
            await Sesion.IniciarAsync();
            // Empty filters, page 1 of size 1, so antes is the current number of quotes.
            new Cotizacion().ObtenerTodosPaginado("", "", E, 1, 1, out int antes);
            var primera = new Cotizacion { descripcion = Sesion.Codigo(), codcliente = "C001", total = 10, codempresa = E };
            var segunda = new Cotizacion { descripcion = Sesion.Codigo(), codcliente = "C001", total = 20, codempresa = E };
            await primera.AgregarAsync();
            await segunda.AgregarAsync();
            // Two quotes added, so page antes + 2 is the last one and must hold the second.
            var pagina = new Cotizacion().ObtenerTodosPaginado("", "", E, antes + 2, 1, out int paginas);
            Assert.Equal(antes + 2, paginas);
            Assert.Equal(segunda.descripcion, (string)Assert.Single(pagina.Rows.Cast<DataRow>())["descripcion"]);
            var lista = (await new Cotizacion().ObtenerTodosCriterioAsync("", E)).Rows.Cast<DataRow>().Select(f => (string)f["descripcion"]);
            Assert.Contains(primera.descripcion, lista);
            Assert.Contains(segunda.descripcion, lista);
        }

        [Fact]
        public async Task Compras_proveedor()
        {
            await Sesion.IniciarAsync();
            var p = new Proveedor { codproveedor = Sesion.Codigo(), nombre = "Insumos del Pacífico", razonsocial = "Insumos del Pacífico S.A.", tlf = "1790012345001", codempresa = E };
            await p.AgregarAsync();
            var leido = await Proveedor.CreateAsync(p.codproveedor, E);
            Assert.Equal((p.nombre, p.razonsocial, p.tlf), (leido.nombre, leido.razonsocial, leido.tlf));
        }

        // Una compra cargada y modificada conserva su exento, ICE, IRBP y segunda forma de pago.
        [Fact]
        public async Task Compras_compra_modificada_conserva_sus_impuestos()
        {
            await Sesion.IniciarAsync();
            // Ticks divided by 10000 gives milliseconds; modulo 1e9 keeps the code between 0 and
            // 999999999, within int range.
            int cod = (int)(System.DateTime.UtcNow.Ticks / 10000 % 1000000000);
            // Nonzero exento, ice and irbp plus a second payment form, so a modification that
            // loses any of them fails the tuple compare.
            await new Compra { codcompra = cod, codproveedor = "P001", exento = 15, ice = 2, irbp = 0.5, formadepago2 = "20", codempresa = E }.AgregarAsync();
            // Loads the purchase and modifies it with no changes, then reads it again.
            await (await Compra.CreateAsync(cod, E)).ModificarAsync();
            var leida = await Compra.CreateAsync(cod, E);
            Assert.Equal((15d, 2d, 0.5d, "20"), (leida.exento, leida.ice, leida.irbp, leida.formadepago2));
        }

        // Una retención cargada trae su serie y su clave de acceso, que su Modificar devuelve al servidor.
        [Fact]
        public async Task Compras_retencion_cargada_trae_serie_y_clave()
        {
            await Sesion.IniciarAsync();
            int cod = 8000 + System.Environment.TickCount % 1000;
            // 49-character access key saved together with the series.
            await new RetencionpTemp { codRetencion = cod, codproveedor = "P001", codcorrelativo = "001-002", claveacc = "1712202607179000000000110010020000000011234567812", codempresa = E }.AgregarAsync();
            var cargada = await RetencionpTemp.CreateAsync(cod, E);
            Assert.Equal(("001-002", "1712202607179000000000110010020000000011234567812"), (cargada.codcorrelativo, cargada.claveacc));
        }

        // Un abono mostrado con puntos de miles se lee entero.
        [Fact]
        public void Cobros_abono_con_puntos_de_miles()
        {
            // AllowUserToAddRows is off so the grid has no empty new row for the reader to pick
            // up.
            using (var grid = new System.Windows.Forms.DataGridView { AllowUserToAddRows = false })
            {
                foreach (var col in new[] { "gstxttipodoc", "gstxtnumero", "gstxtnumerodoc", "gstxtmontoabono", "gschkelimin" })
                    grid.Columns.Add(col, col);
                grid.Rows.Add("FAC", "1", "001-002-000000001", "1.000.000", "False");
                grid.Rows.Add("FAC", "2", "001-002-000000002", "2.500", "False");
                var filas = VerificadorSaldoCobro.LeerGridDocumentos(grid);
                // Dots are thousands separators: "1.000.000" gives 1000000 and "2.500" gives 2500.
                Assert.Equal(new[] { 1000000m, 2500m }, filas.Select(f => f.MontoAbono));
            }
        }

        // Un código de cuenta con puntos se lee como texto, no como fecha.
        [Fact]
        public async Task Contabilidad_codigo_de_cuenta_no_es_fecha()
        {
            await Sesion.IniciarAsync();
            // numerocomprobante is fixed, so rows pile up across runs; the filter on the unique
            // description picks this run's row.
            var d = new DetalleComprobante { codcuenta = "1.1.01", descripcion = Sesion.Codigo(), debe = 10, numerocomprobante = 9001, mes = 12, año = 2026, ejercicio = 2026, codempresa = E };
            await d.AgregarAsync();
            var fila = Assert.Single((await new DetalleComprobante().ObtenerTodosPaginadoAsync(d.numerocomprobante, E)).Rows.Cast<DataRow>(), f => (string)f["descripcion"] == d.descripcion);
            Assert.Equal("1.1.01", fila["codcuenta"]);
        }

        // En caja chica, con la configuración regional de Ecuador, un importe escrito con punto decimal no se lee cien veces mayor.
        [Fact]
        public void Caja_chica_importe_con_punto_decimal()
        {
            var cultura = System.Globalization.CultureInfo.CurrentCulture;
            // es-EC uses a comma as the decimal separator, so "12.50" must still give 12.50 and
            // not 1250. finally restores the thread's culture for the tests that follow.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-EC");
            try { Assert.Equal(12.50m, Entidades.Client.CajaChicaCircuitos.B.CajaChicaOperacionBPresentacion.LeerImporte("12.50")); }
            finally { System.Globalization.CultureInfo.CurrentCulture = cultura; }
        }

        [Fact]
        public async Task Contabilidad_centro_de_costos()
        {
            await Sesion.IniciarAsync();
            var c = new CentroCostos { codcentrocostos = Sesion.Codigo(), descripcion = "Administración central", codempresa = E };
            await c.AgregarAsync();
            var leido = await CentroCostos.CreateAsync(c.codcentrocostos, E);
            Assert.Equal(c.descripcion, leido.descripcion);
        }

        [Fact]
        public async Task Bancos_cuenta_bancaria()
        {
            await Sesion.IniciarAsync();
            var c = new CuentaBancaria { codcuenta = Sesion.Codigo(), cuenta = "2100456789", codbanco = "PICH", titular = "Comercial Demo", codempresa = E };
            await c.AgregarAsync();
            var leido = await CuentaBancaria.CreateAsync(c.codcuenta, E);
            Assert.Equal((c.cuenta, c.codbanco, c.titular), (leido.cuenta, leido.codbanco, leido.titular));
        }

        [Fact]
        public async Task Inventario_almacen()
        {
            await Sesion.IniciarAsync();
            var a = new Almacen { codalmacen = Sesion.Codigo(), nombre = "Bodega norte", ventas = 1, codempresa = E };
            await a.AgregarAsync();
            var leido = await Almacen.CreateAsync(a.codalmacen, E);
            Assert.Equal((a.nombre, a.ventas), (leido.nombre, leido.ventas));
        }

        // Una marca cargada con su empresa y modificada cambia la guardada de esa empresa.
        [Fact]
        public async Task Inventario_marca_modificada_en_su_empresa()
        {
            await Sesion.IniciarAsync();
            var m = new Marca { codmarca = Sesion.Codigo(), nombre = "Pinturas Sol", codempresa = E };
            await m.AgregarAsync();
            var cargada = await Marca.CreateAsync(m.codmarca, E);
            cargada.nombre = "Pinturas Sol y Mar";
            await cargada.ModificarAsync();
            Assert.Equal(cargada.nombre, (await Marca.CreateAsync(m.codmarca, E)).nombre);
        }

        [Fact]
        public async Task Rrhh_empleado()
        {
            await Sesion.IniciarAsync();
            var r = new RhEmpleado { codempleado = Sesion.Codigo(), nombres = "Luis", apellidos = "Mera", ci = "0102030405", sueldo = 850.5, codempresa = E };
            await r.AgregarAsync();
            var leido = await RhEmpleado.CreateAsync(r.codempleado, E);
            Assert.Equal((r.nombres, r.apellidos, r.ci, r.sueldo), (leido.nombres, leido.apellidos, leido.ci, leido.sueldo));
        }

        // Cada grupo de rotación agregado recibe un id nuevo, con el que se lee de vuelta.
        [Fact]
        public async Task Rrhh_grupo_de_rotacion_con_id_nuevo()
        {
            await Sesion.IniciarAsync();
            var a = new RhGrupoRotacion { nombre = Sesion.Codigo(), diasDiurno = 4, diasNocturno = 4, codempresa = E };
            var b = new RhGrupoRotacion { nombre = Sesion.Codigo(), diasDiurno = 5, diasNocturno = 2, codempresa = E };
            // Ids must be positive and increasing in insertion order.
            int idA = await a.AgregarAsync(), idB = await b.AgregarAsync();
            Assert.True(idA > 0 && idB > idA, idA + " " + idB);
            var filas = (await new RhGrupoRotacion().ObtenerTodosAsync(E)).Rows.Cast<DataRow>();
            // Convert.ToInt32 reads the id whatever numeric type the column returns.
            Assert.Equal(b.nombre, (string)Assert.Single(filas, f => System.Convert.ToInt32(f["id"]) == idB)["nombre"]);
        }

        // Un grupo de 5 días y 2 noches que empieza de noche trabaja 2 noches y luego 5 días.
        [Fact]
        public void Rrhh_turno_de_grupo_que_empieza_de_noche()
        {
            var g = new RhGrupoRotacion { diasDiurno = 5, diasNocturno = 2, turnoInicial = "N", fechaAncla = new System.DateTime(2026, 1, 1) };
            // Starting at night from the anchor: days 0 to 1 are nights, days 2 to 6 are days, and
            // day 7 begins the next 7-day cycle with a night.
            Assert.Equal("NNDDDDDN", string.Concat(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }.Select(d => g.TurnoDelDia(g.fechaAncla.AddDays(d)))));
        }

        [Fact]
        public async Task Sri_concepto_de_retencion()
        {
            await Sesion.IniciarAsync();
            var c = new ConceptoRetencion { codconcepto = Sesion.Codigo(), descripcion = "Honorarios profesionales", numeral = "303" };
            await c.AgregarAsync();
            var leido = await ConceptoRetencion.CreateAsync(c.codconcepto, E);
            Assert.Equal((c.descripcion, c.numeral), (leido.descripcion, leido.numeral));
        }

        [Fact]
        public async Task Administracion_sucursal()
        {
            await Sesion.IniciarAsync();
            var s = new Sucursal { codsucursal = Sesion.Codigo(), sucursal = "Matriz Quito", serie = "001001", codalmacen = "01", codempresa = E };
            await s.AgregarAsync();
            var leido = await Sucursal.CreateAsync(s.codsucursal, E);
            Assert.Equal((s.sucursal, s.serie, s.codalmacen), (leido.sucursal, leido.serie, leido.codalmacen));
        }

        [Fact]
        public async Task Produccion_detalle_de_formula()
        {
            await Sesion.IniciarAsync();
            // Total 10 equals cantidad 2.5 times costo 4.
            var d = new DetalleFormula { codFormula = 9000 + System.Environment.TickCount % 1000, codarticulo = Sesion.Codigo(), cantidad = 2.5, costo = 4, total = 10, codempresa = E };
            await d.AgregarAsync();
            var filas = (await new DetalleFormula().ObtenerTodosAsync(d.codFormula, E)).Rows.Cast<DataRow>().ToList();
            var fila = Assert.Single(filas, f => (string)f["codarticulo"] == d.codarticulo);
            // The quantity and total columns come back as double.
            Assert.Equal((d.cantidad, d.total), ((double)fila["cantidad"], (double)fila["total"]));
        }

        // Una liquidación cargada por su clave y modificada conserva el aguaje guardado.
        [Fact]
        public async Task Produccion_liquidacion_modificada_conserva_su_aguaje()
        {
            await Sesion.IniciarAsync();
            int cod = 6000 + System.Environment.TickCount % 1000;
            // The liquidation is saved with aguaje "Quiebre"; the modification below does not
            // touch that field.
            new LiquidacionMP { codliquidacion = cod, codproveedor = "P001", descripcion = "Camarón", aguaje = "Quiebre", codempresa = E }.Agregar();
            var cargada = new LiquidacionMP(cod, E);
            cargada.descripcion = "Camarón entero";
            cargada.Modificar();
            // Reads the stored row back by key to check both the new description and the unchanged
            // aguaje.
            var fila = new LiquidacionMP().Top1(cod, E).Rows[0];
            Assert.Equal((cargada.descripcion, "Quiebre"), ((string)fila["descripcion"], (string)fila["aguaje"]));
        }

        [Fact]
        public async Task Crm_y_chat_mensaje()
        {
            await Sesion.IniciarAsync();
            var destinatario = Sesion.Codigo();
            await new Chat().AgregarChatAsync(Sesion.Usuario, destinatario, "Revisar la factura 120", "PC01", "U", E);
            // The recipient code is new, so exactly one message has to come back for it.
            var fila = Assert.Single((await new Chat().ObtenerTodosAsync(destinatario, "U", E)).Rows.Cast<DataRow>());
            Assert.Equal((Sesion.Usuario, "Revisar la factura 120"), ((string)fila["emisor"], (string)fila["mensaje"]));
        }

        [Fact]
        public async Task Logistica_transportista()
        {
            await Sesion.IniciarAsync();
            var t = new Transportista { codtransportista = Sesion.Codigo(), nombre = "Transportes Andinos", identificacion = "0992345678001", codempresa = E };
            await t.AgregarAsync();
            var leido = await Transportista.CreateAsync(t.codtransportista, E);
            Assert.Equal((t.nombre, t.identificacion), (leido.nombre, leido.identificacion));
        }
    }
}
