/*
 * Checks that RetencionIsdXmlApiClient reads an authorized withholding XML and stores it only
 * once. The template's {0} is filled with a random nine-digit sequential, which also sits inside
 * the access key, so each run brings a document the server has not stored yet. The test parses
 * first, saves the same body twice, and ends by parsing a document of another kind. It signs in
 * first with Sesion.IniciarAsync, which sets the shared HttpFactory tokens the client uses.
 */
using System.Threading.Tasks;
using Entidades.Client;
using Xunit;

namespace EntidadesClient.Tests
{
    /// <summary>El XML autorizado de una retención ISD del SRI, enviado como cuerpo por RetencionIsdXmlApiClient.</summary>
    [Collection("erp")]
    public class RetencionIsdTests
    {
        // Un banco retiene ISD a la empresa 1 (RUC 1790012345001); {0} es el secuencial, también dentro de la clave de acceso.
        private const string Xml = "<autorizacion><estado>AUTORIZADO</estado><fechaAutorizacion>2026-01-15T10:20:30-05:00</fechaAutorizacion>"
            + "<comprobante><![CDATA[<comprobanteRetencion id=\"comprobante\" version=\"2.0.0\"><infoTributaria><ambiente>2</ambiente>"
            + "<razonSocial>BANCO DEL LITORAL S.A.</razonSocial><ruc>1790098765001</ruc><claveAcceso>150120260717900987650012001002{0}1234567811</claveAcceso>"
            + "<codDoc>07</codDoc><estab>001</estab><ptoEmi>002</ptoEmi><secuencial>{0}</secuencial></infoTributaria>"
            + "<infoCompRetencion><fechaEmision>15/01/2026</fechaEmision><tipoIdentificacionSujetoRetenido>04</tipoIdentificacionSujetoRetenido>"
            + "<razonSocialSujetoRetenido>COMERCIAL DEMO S.A.</razonSocialSujetoRetenido><identificacionSujetoRetenido>1790012345001</identificacionSujetoRetenido>"
            + "<periodoFiscal>01/2026</periodoFiscal></infoCompRetencion><docsSustento><docSustento><codSustento>01</codSustento><codDocSustento>01</codDocSustento>"
            + "<numDocSustento>001001000000777</numDocSustento><fechaEmisionDocSustento>14/01/2026</fechaEmisionDocSustento><importeTotal>2000.00</importeTotal>"
            + "<retenciones><retencion><codigo>1</codigo><codigoRetencion>312</codigoRetencion><baseImponible>2000.00</baseImponible><porcentajeRetener>1.75</porcentajeRetener><valorRetenido>35.00</valorRetenido></retencion>"
            + "<retencion><codigo>6</codigo><codigoRetencion>4580</codigoRetencion><baseImponible>2000.00</baseImponible><porcentajeRetener>5.00</porcentajeRetener><valorRetenido>100.00</valorRetenido></retencion></retenciones>"
            + "</docSustento></docsSustento></comprobanteRetencion>]]></comprobante></autorizacion>";

        // Parsear lee la retención ISD (no la de renta) con el número de la clave de acceso; el segundo guardado es DUPLICADO.
        [Fact]
        public async Task Parsear_y_guardar_dos_veces()
        {
            await Sesion.IniciarAsync();
            var api = new RetencionIsdXmlApiClient();
            // "D9" pads with zeros, so 42 becomes "000000042" and the access key keeps its fixed
            // length; the upper bound of Next is exclusive, so 999999999 itself is never drawn.
            var xml = string.Format(Xml, new System.Random().Next(1, 999999999).ToString("D9"));
            var comp = await api.Parsear(Sesion.Empresa, xml);
            Assert.Empty(comp.Errores);
            var d = Assert.Single(comp.Detalles);
            // Of the two retencion elements in the XML, only the second, with codigoRetencion
            // 4580, is expected as a detail, hence position 2 and 100.00 retained; PuntoEmision
            // comes from ptoEmi 002.
            Assert.Equal(("1790098765001", "002", "4580", 2, 100m), (comp.RucEmisor, comp.PuntoEmision, d.CodigoRetencion, d.PosicionRetencion, d.ValorRetenido));
            var primero = await api.Guardar(Sesion.Empresa, xml);
            var segundo = await api.Guardar(Sesion.Empresa, xml);
            // The server's Mensaje is passed as the failure text, so a failed save shows why.
            Assert.True(primero.FueInsertado && !primero.EsDuplicado, primero.Mensaje);
            // The repeated body must not create a row: the duplicate reports the id stored by the
            // first save.
            Assert.True(segundo.EsDuplicado && segundo.IdRetencionIsd == primero.IdRetencionIsd, segundo.Mensaje);
            // A root element that is not a withholding comes back as errors in the result, not as
            // an exception.
            Assert.NotEmpty((await api.Parsear(Sesion.Empresa, "<factura/>")).Errores);
        }
    }
}
