using System;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>Escrituras que responden el DTO de su cliente y reglas del ERP que el stand-in sigue como 014.</summary>
    [Collection("erp")]
    public class EscriturasTests
    {
        private const int E = Sesion.Empresa;

        // Un reembolso nuevo responde su codreembolso en {id}, y su cabecera se lee con él.
        [Fact]
        public async Task Reembolso_nuevo_responde_su_id()
        {
            await Sesion.IniciarAsync();
            var api = new ReembolsoApiClient();
            var descripcion = Sesion.Codigo();
            int id = await api.Insertar(new ReembolsoInsertDto { codempresa = E, descripcion = descripcion });
            Assert.True(await api.Insertar(new ReembolsoInsertDto { codempresa = E, descripcion = Sesion.Codigo() }) > id);
            var cabecera = await api.ObtenerCabecera(id, E);
            Assert.Equal(descripcion, Assert.Single(cabecera.Filas)[cabecera.Columnas.IndexOf("descripcion")].ToString());
        }

        // Las líneas y los adjuntos de un reembolso se guardan aparte de su cabecera: se modifica y se borra solo el nombrado.
        [Fact]
        public async Task Lineas_y_adjuntos_del_reembolso()
        {
            await Sesion.IniciarAsync();
            var api = new ReembolsoApiClient();
            int id = await api.Insertar(new ReembolsoInsertDto { codempresa = E, descripcion = Sesion.Codigo() });
            int uno = await api.DetalleAgregar(new DetalleReembolsoInsertDto { codreembolso = id, codempresa = E, monto = 10, descripcion = "Taxi" });
            int dos = await api.DetalleAgregar(new DetalleReembolsoInsertDto { codreembolso = id, codempresa = E, monto = 8, descripcion = "Almuerzo" });
            await api.DetalleModificar(new DetalleReembolsoUpdateDto { codreembolso = id, registro = uno, codempresa = E, monto = 25, descripcion = "Taxi ida y vuelta" });
            await api.DetalleEliminar(id, dos, E);
            int a1 = await api.AdjuntoAgregar(new ReembolsoAdjuntoInsertDto { codreembolso = id, codempresa = E, codlinea = uno, nombreArchivo = "a.pdf" });
            int a2 = await api.AdjuntoAgregar(new ReembolsoAdjuntoInsertDto { codreembolso = id, codempresa = E, codlinea = uno, nombreArchivo = "b.pdf" });
            Assert.NotEqual(a1, a2);
            await api.AdjuntoEliminar(id, a1, E);

            Assert.Single((await api.ObtenerCabecera(id, E)).Filas);
            var detalle = await api.ObtenerDetalle(id, E);
            var linea = Assert.Single(detalle.Filas);
            Assert.Equal(uno.ToString(), linea[detalle.Columnas.IndexOf("registro")].ToString());
            Assert.Equal("25", linea[detalle.Columnas.IndexOf("monto")].ToString());
            Assert.Single((await api.ObtenerLinea(id, uno, E)).Filas);
            var adjuntos = await api.ObtenerAdjuntos(id, E);
            Assert.Equal("b.pdf", Assert.Single(adjuntos.Filas)[adjuntos.Columnas.IndexOf("nombreArchivo")].ToString());
        }

        // Una cuenta de terceros se agrega por su número en la empresa: otra del mismo titular se agrega, un número ya usado no.
        [Fact]
        public async Task Cuenta_de_terceros_por_numero()
        {
            await Sesion.IniciarAsync();
            string titular = Sesion.Codigo(), numero = Sesion.Codigo();
            var c = new CuentaBancariaTerceros { codigo = titular, tipoTitular = "P", nrocuenta = numero, tipocta = "AHO", bco = "B1", codempresa = E };
            Assert.Equal(1, await c.AgregarAsync());
            c.nrocuenta = Sesion.Codigo();
            Assert.Equal(1, await c.AgregarAsync());
            c.codigo = Sesion.Codigo();
            c.nrocuenta = numero;
            Assert.Equal(0, await c.AgregarAsync());
            Assert.Equal(2, (await c.ObtenerTodosAsync("P", titular, E)).Rows.Count);
        }

        // El adelanto de un pago es el número del ADEL ligado a él; un documento está repetido si otro del proveedor tiene su tipo y número.
        [Fact]
        public async Task Adelanto_del_pago_y_documento_repetido()
        {
            await Sesion.IniciarAsync();
            var api = new Documcp2ApiClient();
            string proveedor = Sesion.Codigo(), nrodoc = Sesion.Codigo();
            int n = 6000 + Environment.TickCount % 1000 * 3;
            await api.Agregar(new Documcp2Dto { tipodoc = "ADEL", codproveedor = proveedor, numero = n, tipodocaso = "PAGO", numerodocaso = n + 2, codempresa = E });
            await api.Agregar(new Documcp2Dto { tipodoc = "FACT", codproveedor = proveedor, numero = n + 1, numerodocprov = nrodoc, codempresa = E });
            Assert.Equal((n, 0), (await api.ObtenerNumeroAdelanto(n + 2, E), await api.ObtenerNumeroAdelanto(n + 1, E)));
            Assert.Equal((0, 1), (await api.EstaRepetido(n + 1, "FACT", nrodoc, proveedor, E), await api.EstaRepetido(0, "FACT", nrodoc, proveedor, E)));
        }

        // La página de ajustes lleva sus cuentas con los nombres de AjustePaginadoDto.
        [Fact]
        public async Task Pagina_de_ajustes_con_sus_cuentas()
        {
            await Sesion.IniciarAsync();
            var api = new AjusteApiClient();
            int antes = (await api.ObtenerPaginadoNuevo(E, 1, 1, null, null, null, null, null)).totalRecords;
            await api.Agregar(new AjusteAgregarDto { codajuste = 7000 + Environment.TickCount % 1000, fecemis = DateTime.Today, descripcion = Sesion.Codigo(), codempresa = E });
            var pagina = await api.ObtenerPaginadoNuevo(E, 1, 1, null, null, null, null, null);
            Assert.Equal((antes + 1, antes + 1, 1), (pagina.totalRecords, pagina.totalPages, pagina.pageSize));
        }
    }
}
