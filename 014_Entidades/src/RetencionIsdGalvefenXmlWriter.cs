/*
 * Writes one detalleCompras element of a purchases XML report for a RetencionIsdGalvefenCompra,
 * with its payment-abroad block, optional payment forms, AIR withholding lines and
 * withholding-receipt fields. EscribirDetalleCompra calls the helpers in a fixed sequence, which
 * fixes the element order in the output. Several values are constants: tpIdProv "01", parteRel
 * "NO" and each withholding total "0.00". Amounts use two decimals and dates dd/MM/yyyy, both in
 * invariant culture, so the output does not depend on the machine's regional settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Entidades
{
    public static class RetencionIsdGalvefenXmlWriter
    {
        /// <summary>
        /// The caller owns xmlWriter and must have it positioned where a detalleCompras child is
        /// allowed; this method leaves it just after the closed element.
        /// </summary>
        public static void EscribirDetalleCompra(
            XmlWriter xmlWriter,
            RetencionIsdGalvefenCompra compra,
            int anio)
        {
            xmlWriter.WriteStartElement("detalleCompras");

            xmlWriter.WriteElementString("codSustento", compra.CodSustento);
            xmlWriter.WriteElementString("tpIdProv", "01");
            xmlWriter.WriteElementString("idProv", compra.IdProveedor);
            xmlWriter.WriteElementString("tipoComprobante", compra.TipoComprobante);
            xmlWriter.WriteElementString("parteRel", "NO");
            xmlWriter.WriteElementString("fechaRegistro", Fecha(compra.FechaRegistro));
            xmlWriter.WriteElementString("establecimiento", compra.Establecimiento);
            xmlWriter.WriteElementString("puntoEmision", compra.PuntoEmision);
            xmlWriter.WriteElementString("secuencial", compra.Secuencial);
            xmlWriter.WriteElementString("fechaEmision", Fecha(compra.FechaEmision));
            xmlWriter.WriteElementString("autorizacion", compra.AutorizacionDocumentoSustento);
            xmlWriter.WriteElementString("baseNoGraIva", Dinero(compra.BaseNoGraIva));
            xmlWriter.WriteElementString("baseImponible", Dinero(compra.BaseImponible));
            xmlWriter.WriteElementString("baseImpGrav", Dinero(compra.BaseImpGrav));
            xmlWriter.WriteElementString("baseImpExe", Dinero(compra.BaseImpExe));
            xmlWriter.WriteElementString("montoIce", Dinero(compra.MontoIce));
            xmlWriter.WriteElementString("montoIva", Dinero(compra.MontoIva));
            xmlWriter.WriteElementString("valRetBien10", "0.00");
            xmlWriter.WriteElementString("valRetServ20", "0.00");
            xmlWriter.WriteElementString("valorRetBienes", "0.00");
            xmlWriter.WriteElementString("valRetServ50", "0.00");
            xmlWriter.WriteElementString("valorRetServicios", "0.00");
            xmlWriter.WriteElementString("valRetServ100", "0.00");
            xmlWriter.WriteElementString("valorRetencionNc", "0.00");
            xmlWriter.WriteElementString("totbasesImpReemb", "0.00");

            // Runs after totbasesImpReemb and before the air block, which places these elements in
            // that position.
            EscribirPagoExterior(xmlWriter, compra);
            EscribirFormasPago(xmlWriter, compra, anio);

            // EscribirAir writes only detalleAir children, so the air wrapper is opened and closed
            // here; an empty Retenciones yields an empty air element.
            xmlWriter.WriteStartElement("air");
            EscribirAir(xmlWriter, compra.Retenciones);
            xmlWriter.WriteEndElement();

            EscribirComprobanteRetencion(xmlWriter, compra);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one detalleAir per retention, in enumeration order.
        /// </summary>
        public static void EscribirAir(
            XmlWriter xmlWriter,
            IEnumerable<RetencionIsdGalvefenDetalleAir> retenciones)
        {
            foreach (RetencionIsdGalvefenDetalleAir retencion in retenciones)
            {
                xmlWriter.WriteStartElement("detalleAir");
                xmlWriter.WriteElementString("codRetAir", retencion.CodigoRetencion);
                xmlWriter.WriteElementString("baseImpAir", Dinero(retencion.BaseImponible));
                xmlWriter.WriteElementString(
                    "porcentajeAir",
                    retencion.PorcentajeRetener.ToString("0.####", CultureInfo.InvariantCulture));
                xmlWriter.WriteElementString("valRetAir", Dinero(retencion.ValorRetenido));
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes loose elements with no wrapper, so it must run while detalleCompras is still
        /// open.
        /// </summary>
        public static void EscribirComprobanteRetencion(
            XmlWriter xmlWriter,
            RetencionIsdGalvefenCompra compra)
        {
            xmlWriter.WriteElementString("estabRetencion1", compra.EstablecimientoRetencion);
            xmlWriter.WriteElementString("ptoEmiRetencion1", compra.PuntoEmisionRetencion);
            xmlWriter.WriteElementString("secRetencion1", compra.SecuencialRetencion);
            xmlWriter.WriteElementString("autRetencion1", compra.NumeroAutorizacionRetencion);
            xmlWriter.WriteElementString("fechaEmiRet1", Fecha(compra.FechaEmisionRetencion));
        }

        private static void EscribirPagoExterior(
            XmlWriter xmlWriter,
            RetencionIsdGalvefenCompra compra)
        {
            xmlWriter.WriteStartElement("pagoExterior");
            xmlWriter.WriteElementString("pagoLocExt", compra.PagoLocExt);

            // Code "01" gets NA in all three fields. Any other code uses the purchase's own
            // values, with tipoRegi and pagoRegFis written only when they are not blank.
            if (compra.PagoLocExt == "01")
            {
                xmlWriter.WriteElementString("paisEfecPago", "NA");
                xmlWriter.WriteElementString("aplicConvDobTrib", "NA");
                xmlWriter.WriteElementString("pagExtSujRetNorLeg", "NA");
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(compra.TipoRegimenExterior))
                {
                    xmlWriter.WriteElementString("tipoRegi", compra.TipoRegimenExterior);
                }

                xmlWriter.WriteElementString("paisEfecPago", compra.PaisEfectuaPago);
                xmlWriter.WriteElementString("aplicConvDobTrib", compra.AplicaConvenioDobleTributacion);
                xmlWriter.WriteElementString("pagExtSujRetNorLeg", compra.PagoExteriorSujetoRetencion);

                if (!string.IsNullOrWhiteSpace(compra.PagoRegimenFiscalPreferente))
                {
                    xmlWriter.WriteElementString("pagoRegFis", compra.PagoRegimenFiscalPreferente);
                }
            }

            xmlWriter.WriteEndElement();
        }

        private static void EscribirFormasPago(
            XmlWriter xmlWriter,
            RetencionIsdGalvefenCompra compra,
            int anio)
        {
            // From 2025 on the limit is 500, before that 1000. An ImporteTotal of 750 writes
            // formasDePago for 2025 but skips it for 2024, and an amount equal to the limit is
            // written.
            decimal montoLimite = anio >= 2025 ? 500m : 1000m;
            if (compra.ImporteTotal < montoLimite)
            {
                return;
            }

            xmlWriter.WriteStartElement("formasDePago");
            // An empty FormasPago still produces an empty formasDePago element once the limit is
            // reached.
            foreach (string formaPago in compra.FormasPago)
            {
                xmlWriter.WriteElementString("formaPago", formaPago);
            }

            xmlWriter.WriteEndElement();
        }

        private static string Dinero(decimal valor)
        {
            // Rounds to two decimals with a dot separator, e.g. 12.5 gives "12.50" and 3.456 gives
            // "3.46".
            return valor.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Fecha(DateTime valor)
        {
            // Invariant culture makes the slash a literal separator; day and month always have two
            // digits.
            return valor.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
    }
}
