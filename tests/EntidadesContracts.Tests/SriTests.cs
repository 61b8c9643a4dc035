/*
 * Checks the SRI helpers that handle electronic-invoice data: a pasted 49-digit access key, a
 * key's date against an emission date, an authorised invoice XML and the payment-method combo.
 * ClaveAccesoPegada cleans and splits a key, then checks it against a given day.
 * LectorXmlFacturaSri turns the XML into a flat result. On failure it names the stage where
 * reading stopped in Etapa, and each row of the rejection theory targets one stage. The three key
 * constants share one layout and differ only in the environment digit, the document code and the
 * final digit, so each assertion isolates one rule.
 */
using System;
using System.Linq;
using Entidades.Contracts.Catalogos;
using Entidades.Contracts.Reglas;
using Entidades.Contracts.Sri;
using Xunit;

namespace EntidadesContracts.Tests
{
    public class SriTests
    {
        // 15/03/2024, factura (01), RUC 1790011674001, producción (2), serie 001001, secuencial 123.
        private const string Clave = "1503202401179001167400120010010000001231234567819";
        /// <summary>
        /// This is the same key with environment digit 1 and a different final digit, and
        /// ValidarPegada is expected to report it as a test-environment key.
        /// </summary>
        private const string ClavePruebas = "1503202401179001167400110010010000001231234567810";
        /// <summary>
        /// This is the same key with document code 03 instead of 01, and ValidarPegada rejects it
        /// as not an invoice.
        /// </summary>
        private const string ClaveNotaCredito = "1503202403179001167400120010010000001231234567811";

        [Fact]
        public void ClaveAccesoPegada_EstructuraYValidacion()
        {
            // Spaces, a dash and a trailing CR/LF are dropped, which leaves exactly the 49 digits
            // of Clave.
            var r = ClaveAccesoPegada.Estructura(" 15032024 0117900116740012-001001000000123 12345678 19\r\n");
            Assert.True(r.Valida);
            Assert.Equal(Clave, r.Clave);
            Assert.Equal(new DateTime(2024, 3, 15), r.Fecha);
            // 04:00 on the following day is expected to still count as the key's day, so
            // HoyEcuador moves the instant back by more than four hours.
            Assert.Equal(new DateTime(2024, 3, 15), ClaveAccesoPegada.HoyEcuador(new DateTime(2024, 3, 16, 4, 0, 0)));

            var hoy = new DateTime(2024, 3, 15);
            Assert.True(ClaveAccesoPegada.ValidarPegada(Clave, hoy).Valida);
            // Keeping the first 48 digits and forcing the last one to 0 breaks only the check
            // digit, because Clave ends in 9.
            Assert.Contains("dígito verificador", ClaveAccesoPegada.Estructura(Clave.Substring(0, 48) + "0").Mensaje);
            Assert.Contains("49 dígitos", ClaveAccesoPegada.Estructura(Clave.Substring(0, 48)).Mensaje);
            // Day 32 makes the date part invalid while the length stays at 49.
            Assert.Contains("fecha", ClaveAccesoPegada.Estructura("32132024" + Clave.Substring(8)).Mensaje);
            Assert.Contains("pruebas", ClaveAccesoPegada.ValidarPegada(ClavePruebas, hoy).Mensaje);
            Assert.Contains("no es de una factura", ClaveAccesoPegada.ValidarPegada(ClaveNotaCredito, hoy).Mensaje);
            // ValidarPegada also requires the key's date to match the day passed in; one day later
            // the key is refused and the message points to the received documents.
            var otroDia = ClaveAccesoPegada.ValidarPegada(Clave, hoy.AddDays(1));
            Assert.False(otroDia.Valida);
            Assert.Contains("Revisar recibidos", otroDia.Mensaje);
        }

        [Fact]
        public void ClaveAccesoFechaEmision_ComparaConLaFechaDeLaClave()
        {
            var fecha = new DateTime(2024, 3, 15, 10, 30, 0);
            // Validar returns null when the day matches the key's date, because only the date is
            // compared and the time of day is ignored.
            Assert.Null(ClaveAccesoFechaEmision.Validar(Clave, "01", fecha, ClaveAccesoFechaEmision.TiposCompra));
            Assert.Contains("no coincide", ClaveAccesoFechaEmision.Validar(Clave, "01", fecha.AddDays(-1), ClaveAccesoFechaEmision.TiposCompra));
            // Type 03 is not in TiposCompra, so the date mismatch is ignored; under TiposProvision
            // the same call returns a message.
            Assert.Null(ClaveAccesoFechaEmision.Validar(Clave, "03", fecha.AddDays(-1), ClaveAccesoFechaEmision.TiposCompra));
            Assert.NotNull(ClaveAccesoFechaEmision.Validar(Clave, "03", fecha.AddDays(-1), ClaveAccesoFechaEmision.TiposProvision));
            // A key too short to hold a date is skipped with null instead of being reported.
            Assert.Null(ClaveAccesoFechaEmision.Validar("123", "01", fecha, ClaveAccesoFechaEmision.TiposCompra));
            // A key of full length whose first eight digits are not a date does produce a message.
            Assert.Contains("fecha valida", ClaveAccesoFechaEmision.Validar("99999999" + Clave.Substring(8), "01", fecha, ClaveAccesoFechaEmision.TiposCompra));
        }

        /// <summary>
        /// This minimal invoice has one detail with a code-3 tax listed before the code-2 tax, a
        /// comma decimal in precioUnitario and a lowercase obligadoContabilidad, and the reader
        /// must normalise each of them.
        /// </summary>
        private const string Factura =
            "<factura id=\"comprobante\" version=\"1.1.0\">" +
            "<infoTributaria><ambiente>2</ambiente><razonSocial>DISTRIBUIDORA ANDINA S.A.</razonSocial>" +
            "<ruc>1790011674001</ruc><claveAcceso>" + Clave + "</claveAcceso><codDoc>01</codDoc>" +
            "<estab>001</estab><ptoEmi>001</ptoEmi><secuencial>000000123</secuencial><dirMatriz>Quito</dirMatriz></infoTributaria>" +
            "<infoFactura><fechaEmision>15/03/2024</fechaEmision><obligadoContabilidad>si</obligadoContabilidad>" +
            "<totalDescuento>1.50</totalDescuento></infoFactura>" +
            "<detalles><detalle><codigoPrincipal>A-1</codigoPrincipal><descripcion>Cemento</descripcion>" +
            "<cantidad>2.000000</cantidad><precioUnitario>7,50</precioUnitario><descuento>1.50</descuento>" +
            "<precioTotalSinImpuesto>13.50</precioTotalSinImpuesto><impuestos>" +
            "<impuesto><codigo>3</codigo><codigoPorcentaje>3073</codigoPorcentaje><tarifa>5</tarifa></impuesto>" +
            "<impuesto><codigo>2</codigo><codigoPorcentaje>4</codigoPorcentaje><tarifa>15</tarifa></impuesto>" +
            "</impuestos></detalle></detalles></factura>";

        [Fact]
        public void LectorXmlFacturaSri_LeeLaFacturaDentroDeLaAutorizacion()
        {
            // The reader must still reach the invoice when it gets a byte-order mark and the
            // invoice nested as CDATA, with its own XML declaration, inside an autorizacion
            // wrapper.
            string xml = "\uFEFF<autorizacion><estado>AUTORIZADO</estado><numeroAutorizacion>" + Clave +
                         "</numeroAutorizacion><comprobante><![CDATA[<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + Factura +
                         "]]></comprobante></autorizacion>";
            var r = LectorXmlFacturaSri.LeerTexto(xml);
            Assert.True(r.Exito, r.Error);
            Assert.Equal("1790011674001", r.Ruc);
            // Serie joins estab and ptoEmi, so 001 and 001 give 001001.
            Assert.Equal("001001", r.Serie);
            Assert.Equal("000000123", r.Secuencial);
            // The lowercase si comes back in upper case.
            Assert.Equal("SI", r.ObligadoContabilidad);
            Assert.Equal(new DateTime(2024, 3, 15), r.FechaEmision);
            // The date taken from the key's first eight digits agrees with fechaEmision.
            Assert.Equal(r.FechaEmision, r.FechaClaveAcceso);
            Assert.Equal(1.5m, r.TotalDescuento);
            var d = r.Detalles.Single();
            Assert.Equal(2m, d.Cantidad);
            // The value 7,50 written with a comma reads as 7.5.
            Assert.Equal(7.5m, d.PrecioUnitario);
            Assert.Equal(13.5m, d.PrecioTotalSinImpuesto);
            // The detail takes the percentage code and rate of the code-2 tax, not those of the
            // code-3 tax listed first.
            Assert.Equal("4", d.CodigoPorcentaje);
            Assert.Equal(15m, d.Tarifa);
        }

        /// <summary>
        /// The rows cover empty text, broken XML, the wrong root element, a missing RUC, no details
        /// and a detail quantity that does not parse.
        /// </summary>
        [Theory]
        [InlineData("", "contenido")]
        [InlineData("<factura><infoTributaria>", "parse")]
        [InlineData("<notaCredito><infoTributaria/></notaCredito>", "validacion-tipo")]
        [InlineData("<factura><infoTributaria><ruc>1790011674001</ruc><claveAcceso>1</claveAcceso></infoTributaria></factura>", "validacion-detalles")]
        [InlineData("<factura><infoTributaria><claveAcceso>1</claveAcceso></infoTributaria></factura>", "validacion-ruc")]
        [InlineData("<factura><detalles><detalle><cantidad>x</cantidad></detalle></detalles></factura>", "detalle")]
        public void LectorXmlFacturaSri_RechazaLoQueNoEsUnaFacturaCompleta(string xml, string etapa)
        {
            var r = LectorXmlFacturaSri.LeerTexto(xml);
            Assert.False(r.Exito);
            Assert.Equal(etapa, r.Etapa);
        }

        [Fact]
        public void FormasPagoSri_ComboConVigentesPrimeroYSinExcluidas()
        {
            // ParaCombo returns key/value pairs of code and label.
            var combo = FormasPagoSri.ParaCombo();
            var codigos = combo.Select(p => p.Key).ToList();
            Assert.Equal("01", codigos[0]);
            Assert.DoesNotContain("17", codigos);
            Assert.DoesNotContain("18", codigos);
            // Code 21 is placed before code 02, so current methods come ahead of obsolete ones
            // whatever their code.
            Assert.True(codigos.IndexOf("21") < codigos.IndexOf("02"));
            // An obsolete method keeps its code, but its label gets a NO VIGENTE suffix.
            Assert.Equal("CHEQUE PROPIO (NO VIGENTE desde 31/08/2016)", combo.Single(p => p.Key == "02").Value);
            // Only codes 17 and 18 are dropped, so the combo has exactly two entries fewer than
            // Todas.
            Assert.Equal(FormasPagoSri.Todas.Count - 2, combo.Count);
        }
    }
}
