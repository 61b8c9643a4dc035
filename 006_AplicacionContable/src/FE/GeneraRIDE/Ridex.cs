/*
 * Turns an electronic tax document held in an XmlDocument into a PDF with iTextSharp. CrearRide
 * reads the issuer and authorization fields, maps codDoc to a printed title with tipoComprobante,
 * and builds one two-column table. That table holds the logo, an authorization block with a Code
 * 128 barcode of the access key, an issuer block, and then a body from the crearTabla* builder for
 * that document type. Instance state links the builders: crearDetalles adds line discounts to
 * totalDescuento, which crearTablaResumenValores may print, and crearTablaInformacionAdicional
 * fills pnombre/pvalor before CrearRide prints them, so that call order matters. The static string
 * helpers slice serialized line XML.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Net.Http;
using Newtonsoft.Json;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace GeneraRIDE
{
    /// <summary>
    /// One instance holds the three fonts and three pieces of state that outlive a single call:
    /// totalDescuento, pnombre and pvalor. CrearRide is the one public instance method, and the
    /// private crearTabla* methods build its sections. Because that state lives on the instance and
    /// is not reset by CrearRide, what a document prints can depend on which documents the same
    /// instance rendered before it.
    /// </summary>
    public class Ridex
    {
        /// <summary>
        /// The three fonts are built once in the constructor and shared by every cell in every
        /// section, and none of them is reassigned afterwards. Changing a size here changes every
        /// table that uses that font at the same time.
        /// </summary>
        Font font7;
        Font font8;
        Font font9;
        /// <summary>
        /// This is a running sum of line discounts, kept across calls on the same instance.
        /// </summary>
        double totalDescuento = 0;
        /// <summary>
        /// When set to a non-empty string before CrearRide, a factura gets a QR image of this text.
        /// </summary>
        public string contenidoQR;
        /// <summary>
        /// These hold the name and value of the campoAdicional whose name is exactly "Condiciones
        /// de venta : ". crearTablaInformacionAdicional and crearTablaPeq write them instead of
        /// drawing that row, and CrearRide joins them into a note row at the end of a factura. Both
        /// start as empty strings, so no note row appears until such a field has been seen by this
        /// instance.
        /// </summary>
        private string pnombre = "";
        private string pvalor = "";
        /// <summary>
        /// Helvetica 7 normal is used for body text, 8 bold for labels and totals, and 9 bold for
        /// titles.
        /// </summary>
        public Ridex()
        {
            this.font7 = FontFactory.GetFont("Helvetica", 7f, Font.NORMAL);
            this.font9 = FontFactory.GetFont("Helvetica", 9f, Font.BOLD);
            this.font8 = FontFactory.GetFont("Helvetica", 8f, Font.BOLD);
        }

        /// <summary>
        /// Renders one authorized document to a PDF next to the XML, replacing the .xml in the path
        /// with .pdf. Any exception while reading or drawing is caught by the outer handler and
        /// only written to the console, so callers get no error signal and may find no file.
        /// </summary>
        public void CrearRide(XmlDocument xmlComprobante, string numAutorizacion, string dirGuardarDoc, string dirLogo,
            string fechaAutorizacion)
        {
            try
            {
                // These elements are required: when one is missing, Item(0) returns null and the
                // dereference throws into the outer catch. The optional ones below are guarded by
                // Count checks and default to "".
                string identificacion = xmlComprobante.GetElementsByTagName("ruc").Item(0).FirstChild.Value;
                string estab = xmlComprobante.GetElementsByTagName("estab").Item(0).FirstChild.Value;
                string ptoEmi = xmlComprobante.GetElementsByTagName("ptoEmi").Item(0).FirstChild.Value;
                string secuencial = xmlComprobante.GetElementsByTagName("secuencial").Item(0).FirstChild.Value;
                // The printed number joins the three parts with hyphens and applies no padding, so
                // each part prints exactly as the XML holds it. For example, estab "001", ptoEmi
                // "002" and secuencial "000000123" give "001-002-000000123".
                string comprobante = estab + "-" + ptoEmi + "-" + secuencial;
                string razonSocial = xmlComprobante.GetElementsByTagName("razonSocial").Item(0).FirstChild.Value;
                // The access key is not printed as a text row. It only reaches the page through
                // getBarcode further down, where it is encoded as bars with its text shown under
                // them.
                string claveAcceso = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value;
                string codDoc = xmlComprobante.GetElementsByTagName("codDoc").Item(0).FirstChild.Value;
                string tipoEmision = xmlComprobante.GetElementsByTagName("tipoEmision").Item(0).FirstChild.Value;
                string ambiente = xmlComprobante.GetElementsByTagName("ambiente").Item(0).FirstChild.Value;

                // These optional issuer values default to empty. The matching rows further down
                // are added only when a value stays non-empty, except for nomComercial, whose row
                // is always added and may print blank.
                string nomComercial = "";
                string micro = "";
                string agen = "";
                string rimpe = "";

                // tipoCom decides which body is drawn further down. Any codDoc not mapped by
                // tipoComprobante yields "", so only the header section is written.
                string tipoCom = tipoComprobante(codDoc);
                if (xmlComprobante.GetElementsByTagName("nombreComercial").Count != 0)
                {
                    nomComercial = xmlComprobante.GetElementsByTagName("nombreComercial").Item(0).FirstChild.Value;
                }
                string dirMatriz = xmlComprobante.GetElementsByTagName("dirMatriz").Item(0).FirstChild.Value;
                string dirEstab = "";
                if (xmlComprobante.GetElementsByTagName("dirEstablecimiento").Count != 0)
                {
                    dirEstab = xmlComprobante.GetElementsByTagName("dirEstablecimiento").Item(0).FirstChild.Value;
                }
                string contribuyenteEspecial = "";
                if (xmlComprobante.GetElementsByTagName("contribuyenteEspecial").Count != 0)
                {
                    contribuyenteEspecial = xmlComprobante.GetElementsByTagName("contribuyenteEspecial").Item(0).FirstChild.Value;
                }
                // Unlike the optional fields around it, obligadoContabilidad is read without a
                // Count check. A document lacking it therefore throws here and ends in the outer
                // catch without producing a PDF.
                string obligadoContabilidad = xmlComprobante.GetElementsByTagName("obligadoContabilidad").Item(0).FirstChild.Value;
                if (xmlComprobante.GetElementsByTagName("regimenMicroempresas").Count != 0)
                {
                    micro = xmlComprobante.GetElementsByTagName("regimenMicroempresas").Item(0).FirstChild.Value;
                }
                if (xmlComprobante.GetElementsByTagName("agenteRetencion").Count != 0)
                {
                    agen = xmlComprobante.GetElementsByTagName("agenteRetencion").Item(0).FirstChild.Value;
                }
                if (xmlComprobante.GetElementsByTagName("contribuyenteRimpe").Count != 0)
                {
                    rimpe = xmlComprobante.GetElementsByTagName("contribuyenteRimpe").Item(0).FirstChild.Value;
                }

                // new Document() uses iTextSharp's default A4 page and margins. The main table's
                // 90 percent width below is measured between those margins.
                Document doc = new Document();
                // Replace changes every ".xml" occurrence in the path, not just the extension.
                dirGuardarDoc = dirGuardarDoc.Replace(".xml", ".pdf");
                // An existing PDF is deleted first. FileMode.Create would truncate it anyway, so
                // the delete only matters if that file is locked differently.
                if (System.IO.File.Exists(dirGuardarDoc))
                    System.IO.File.Delete(dirGuardarDoc);
                // FileShare.None keeps other readers out until the stream is disposed, after the
                // document has been closed.
                using (System.IO.FileStream fs = new System.IO.FileStream(dirGuardarDoc, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    // The writer must be attached before doc.Open. The reference is kept because
                    // getBarcode draws the barcode onto writer.DirectContent to turn it into an
                    // image.
                    PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                    doc.Open();

                    // The logo path must point to a readable image. If it does not,
                    // Image.GetInstance throws before anything is added and the stream leaves an
                    // empty PDF file behind.
                    Image img = Image.GetInstance(dirLogo);
                    // The logo height defaults to 80 points, and two specific issuer
                    // identifications get 70 and 120 instead. The width is fixed at 100 points in
                    // every case, so ScaleAbsolute does not keep the image's own aspect ratio.
                    int altoimg = 80;
                    if (identificacion == "9999999999001") altoimg = 70;
                    if (identificacion == "9999999998001") altoimg = 120;
                    img.ScaleAbsolute(100, altoimg);
                    // The two-column layout is as follows. The logo sits top-left. The
                    // authorization block sits on the right and spans two rows, so the issuer
                    // block added next falls under the logo. Body sections use Colspan 2 to take
                    // the full width.
                    PdfPTable tablaPrincipal = new PdfPTable(2);
                    // The outer table takes 90 percent of the width between the page margins. Its
                    // default cell has no border, so the sub-tables added through
                    // AddCell(PdfPTable) further down, which take the default cell's settings, get
                    // no frame of their own.
                    tablaPrincipal.WidthPercentage = 90;
                    tablaPrincipal.DefaultCell.Border = 0;
                    //imagen de logo
                    PdfPCell cell = new PdfPCell(img);
                    cell.Padding = 10;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell.Border = 0;
                    tablaPrincipal.AddCell(cell);
                    // tablaInfo is a one-column stack of header rows. It is filled completely
                    // first and only then wrapped into a single cell on the right side of the main
                    // table, so every row must be added before that wrapping step.
                    PdfPTable tablaInfo = new PdfPTable(1);
                    cell = new PdfPCell(new Phrase("R.U.C.: " + identificacion, this.font8));
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    cell.Border = 0;
                    tablaInfo.AddCell(cell);
                    // The title row uses the bold 9 font. When tipoComprobante returns "" this row
                    // is still added, just without text.
                    cell = new PdfPCell(new Phrase(tipoCom, this.font9));
                    cell.Border = 0;
                    cell.Padding = 10;
                    tablaInfo.AddCell(cell);
                    cell = new PdfPCell(new Phrase("No.  " + comprobante, this.font7));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 15;
                    tablaInfo.AddCell(cell);
                    cell = new PdfPCell(new Phrase("NUMERO DE AUTORIZACION", this.font8));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfo.AddCell(cell);
                    // numAutorizacion is printed exactly as passed in. It is not compared with
                    // anything in the XML, including claveAcceso.
                    cell = new PdfPCell(new Phrase(numAutorizacion, this.font7));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 15;
                    tablaInfo.AddCell(cell);
                    // An empty string or "0" is treated as having no authorization date, and both
                    // date rows are omitted.
                    if (fechaAutorizacion != "" && fechaAutorizacion != "0")
                    { 
                        cell = new PdfPCell(new Phrase("FECHA Y HORA DE AUTORIZACION", this.font8));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 10;
                        tablaInfo.AddCell(cell);
                        cell = new PdfPCell(new Phrase(fechaAutorizacion, this.font7));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 15;
                        tablaInfo.AddCell(cell);
                    }
                    // Any ambiente other than "1" is labeled production. tipoEmision is read above
                    // but the label is fixed.
                    cell = new PdfPCell(new Phrase("AMBIENTE: " + (ambiente=="1"? "PRUEBA": "PRODUCCION"), this.font8));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfo.AddCell(cell);
                    cell = new PdfPCell(new Phrase("EMISION: NORMAL", this.font8));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfo.AddCell(cell);
                    // The access key heading is centered, while the other header labels keep left
                    // alignment with a 10-point left padding, so that the heading sits over the
                    // barcode row that follows.
                    cell = new PdfPCell(new Phrase("CLAVE DE ACCESO", this.font8));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaInfo.AddCell(cell);

                    //auqi va codigo de barra
                    cell = new PdfPCell(getBarcode(claveAcceso, writer));
                    cell.Border = 0;
                    cell.Padding = 2;
                    tablaInfo.AddCell(cell);

                    // The whole tablaInfo becomes one cell, so the authorization block can span
                    // rows as a unit and carry a single frame.
                    PdfPCell celTablaIzquierda = new PdfPCell(tablaInfo);
                    // Rowspan 2 lets the issuer table added next occupy the cell under the logo
                    // instead of starting a new row.
                    celTablaIzquierda.Rowspan = 2;
                    celTablaIzquierda.Padding = 2;
                    celTablaIzquierda.Border = 0;
                    // Each framing table gets its own SpecialRoundedCell instance as a cell event,
                    // which draws its border after layout. The cell's own Border is set to 0 so
                    // only that drawing shows.
                    SpecialRoundedCell ProcessorIzquierda = new SpecialRoundedCell();
                    celTablaIzquierda.CellEvent = ProcessorIzquierda;
                    tablaPrincipal.AddCell(celTablaIzquierda);

                    // tablaInfoContribuyente stacks the issuer rows, starting with the legal name
                    // in the bold 9 font. It lands under the logo because of the rowspan on the
                    // authorization cell.
                    PdfPTable tablaInfoContribuyente = new PdfPTable(1);
                    cell = new PdfPCell(new Phrase(razonSocial, this.font9));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfoContribuyente.AddCell(cell);
                    // This row is added even when nombreComercial is absent, which leaves an empty
                    // line inside the issuer box.
                    cell = new PdfPCell(new Phrase(nomComercial, this.font8));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfoContribuyente.AddCell(cell);
                    cell = new PdfPCell(new Phrase("Dirección Matriz: " + dirMatriz, this.font7));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfoContribuyente.AddCell(cell);
                    // Like the trade name, the establishment address row is always present. Only
                    // its value is empty when dirEstablecimiento is missing.
                    cell = new PdfPCell(new Phrase("Dirección Establecimiento: " + dirEstab, this.font7));
                    cell.Border = 0;
                    cell.Padding = 5;
                    cell.PaddingLeft = 10;
                    tablaInfoContribuyente.AddCell(cell);
                    // From here on each row is conditional. A value that kept its "" default adds
                    // no row, so the issuer box only grows with the optional fields the XML
                    // actually carries.
                    if (contribuyenteEspecial != "")
                    {
                        cell = new PdfPCell(new Phrase("Contribuyente Especial Nro: " + contribuyenteEspecial, this.font7));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 10;
                        tablaInfoContribuyente.AddCell(cell);
                    }
                    if (obligadoContabilidad != "")
                    {
                        cell = new PdfPCell(new Phrase("OBLIGADO A LLEVAR CONTABILIDAD: " + obligadoContabilidad, this.font7));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 10;
                        tablaInfoContribuyente.AddCell(cell);
                    }
                    if (micro != "")
                    {
                        // micro, and later rimpe, are printed as raw text with no label in front,
                        // so whatever text those elements hold appears as-is.
                        cell = new PdfPCell(new Phrase(micro, this.font7));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 10;
                        tablaInfoContribuyente.AddCell(cell);
                    }
                    if (agen != "")
                    {
                        cell = new PdfPCell(new Phrase("Agente de retención Resolución No.: " + agen, this.font7));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 10;
                        tablaInfoContribuyente.AddCell(cell);
                    }
                    if (rimpe != "")
                    {
                        cell = new PdfPCell(new Phrase(rimpe, this.font7));
                        cell.Border = 0;
                        cell.Padding = 5;
                        cell.PaddingLeft = 10;
                        tablaInfoContribuyente.AddCell(cell);
                    }
                    // The issuer cell has no rowspan. It fills the left column of the second row,
                    // next to the lower half of the authorization cell, which occupies the right
                    // column of both rows.
                    PdfPCell celTablaDerecha = new PdfPCell(tablaInfoContribuyente);
                    celTablaDerecha.Padding = 2;
                    celTablaDerecha.Border = 0;
                    SpecialRoundedCell ProcessorDerecha = new SpecialRoundedCell();

                    celTablaDerecha.CellEvent = ProcessorDerecha;
                    tablaPrincipal.AddCell(celTablaDerecha);
                    // The sections for a factura are: buyer and details, then information and
                    // totals side by side, then payment methods. Information is built before the
                    // note row below so that pnombre/pvalor are already filled.
                    if (tipoCom == "FACTURA")
                    {
                        // The factura body is wrapped in a Colspan 2 cell, so the buyer and item
                        // grid runs across both columns. The 10-point top padding separates it
                        // from the header boxes.
                        cell = new PdfPCell(crearTablaFactura(xmlComprobante));
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                        // Without a wrapping cell, these two tables take one column each of the
                        // two-column main table.
                        tablaPrincipal.AddCell(crearTablaInformacionAdicional(xmlComprobante));
                        // crearTablaResumenValores has to run after crearTablaFactura, because
                        // crearDetalles has just added this document's line discounts to
                        // totalDescuento, and the totals box prints that sum when the XML has no
                        // totalDescuento.
                        tablaPrincipal.AddCell(crearTablaResumenValores(xmlComprobante));
                        // Payment methods are drawn only for factura and liquidación. Notes, guías
                        // and retentions have no payment section.
                        cell = new PdfPCell(crearTablaFormaPago(xmlComprobante));
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                        // The QR block is drawn only when contenidoQR has been set to a non-empty
                        // string by the caller before CrearRide runs.
                        if (this.contenidoQR != null)
                            if (this.contenidoQR != "")
                            {
                                // The QR code is generated at 150 by 150 with no encoding hints,
                                // scaled to that same size, and placed in its own full-width row.
                                BarcodeQRCode codigoQr = new BarcodeQRCode(this.contenidoQR, 150, 150, null);
                                Image qr = codigoQr.GetImage();
                                qr.ScaleAbsolute(150, 150);
                                cell = new PdfPCell(qr);
                                cell.Padding = 2;
                                cell.PaddingTop = 10;
                                cell.Colspan = 2;
                                cell.Border = 0;
                                tablaPrincipal.AddCell(cell);

                                // The caption under the QR is fixed text, and it is added only
                                // together with the QR image.
                                cell = new PdfPCell(new Phrase("Lea nuestros \"terminos y condiciones de garantía\" mediante el código Qr.", this.font7));
                                cell.Padding = 2;
                                cell.PaddingTop = 10;
                                cell.Colspan = 2;
                                cell.Border = 0;
                                tablaPrincipal.AddCell(cell);
                            }
                        // pnombre is a field that is only assigned, never cleared. A Ridex reused
                        // for several invoices can print the previous document's note when the
                        // current one lacks that field.
                        if (this.pnombre != null)
                            if (this.pnombre != "")
                            {
                                // Name and value are joined with no extra separator. The only name
                                // that reaches this field ends in " : ", so a value "Contado"
                                // prints as "Condiciones de venta : Contado".
                                cell = new PdfPCell(new Phrase(this.pnombre + this.pvalor, this.font7));
                                cell.Padding = 2;
                                cell.PaddingTop = 10;
                                cell.Colspan = 2;
                                cell.Border = 0;
                                tablaPrincipal.AddCell(cell);
                            }
                    }
                    else if (tipoCom == "LIQUIDACIÓN DE COMPRA DE BIENES Y PRESTACIÓN DE SERVICIOS")
                    {
                        // Liquidación follows the factura sequence of body, information, totals
                        // and payment, but gets no QR block and no note row.
                        cell = new PdfPCell(crearTablaLiquidacionCompra(xmlComprobante));
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                        tablaPrincipal.AddCell(crearTablaInformacionAdicional(xmlComprobante));
                        tablaPrincipal.AddCell(crearTablaResumenValores(xmlComprobante));
                        cell = new PdfPCell(crearTablaFormaPago(xmlComprobante));
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                    }
                    else if (tipoCom == "NOTA DE CRÉDITO")
                    {
                        // Credit notes show body, information and totals only. Their totals box
                        // falls back to valorModificacion when neither importeTotal nor valorTotal
                        // exists.
                        cell = new PdfPCell(crearTablaNotaCredito(xmlComprobante));
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                        tablaPrincipal.AddCell(crearTablaInformacionAdicional(xmlComprobante));
                        tablaPrincipal.AddCell(crearTablaResumenValores(xmlComprobante));
                    }
                    else if (tipoCom == "NOTA DE DÉBITO")
                    {
                        // Debit notes use the same information and totals boxes. Their body lists
                        // motivo rows instead of item lines, so crearDetalles is not called and
                        // this document adds nothing to totalDescuento.
                        cell = new PdfPCell(crearTablaNotaDebito(xmlComprobante));
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                        tablaPrincipal.AddCell(crearTablaInformacionAdicional(xmlComprobante));
                        tablaPrincipal.AddCell(crearTablaResumenValores(xmlComprobante));
                    }
                    else if (tipoCom == "GUÍA DE REMISIÓN")
                    {
                        // The guía body starts with the carrier table, which is followed by one
                        // block per destinatario.
                        cell = new PdfPCell(crearTablaGuiaRemision(xmlComprobante));
                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tablaPrincipal.AddCell(cell);
                        // Each destinatario gets its own boxed block with its header and, at most,
                        // its first 13 detail rows.
                        XmlNodeList destinatariosList = xmlComprobante.GetElementsByTagName("destinatario");
                        XmlNodeList destinatariosList1 = xmlComprobante.GetElementsByTagName("destinatario");
                        int Count = destinatariosList.Count;
                        for (int i = 0; i < Count; i++)
                        {
                            // Each destinatario node is cast to XmlElement so that its own
                            // descendants can be searched. GetElementsByTagName on it stays within
                            // that one recipient.
                            cell = new PdfPCell(crearDestinatarioGuiaRemision((XmlElement)destinatariosList.Item(i)));
                            cell.Border = 0;
                            cell.Padding = 2;
                            cell.PaddingTop = 10;
                            cell.Colspan = 2;
                            tablaPrincipal.AddCell(cell);
                        }
                        // This counts "detalle" of the first destinatario, from which the extra
                        // tables are always built.
                        XmlNodeList detallesNodeList = destinatariosList1.Count > 0 ? ((XmlElement)destinatariosList1.Item(0)).GetElementsByTagName("detalle") : xmlComprobante.GetElementsByTagName("detalle");
                        int cant = detallesNodeList.Count;
                        // BY is how many detail rows of the first destinatario did not fit in its
                        // 13-row block. Example: 30 details give BY 17, so the loop runs with i =
                        // 17 and i = 4. It calls CrearTablaGuia with 26 (rows 13 to 25) and 39
                        // (rows 26 to 29), then stops at i = -9. With 13 or fewer details, nothing
                        // extra is built.
                        int BY = cant - 13;
                        int contador = 13;
                        if (BY > 0)
                        {
                            for (int i = BY; i > 0; i = i - 13)
                            {
                                contador = contador + 13;
                                PdfPCell celtableGuia = new PdfPCell(CrearTablaGuia((XmlElement)destinatariosList1.Item(0), contador));
                                celtableGuia.Border = 0;
                                celtableGuia.Padding = 2;
                                celtableGuia.PaddingTop = 10;
                                celtableGuia.Colspan = 2;
                                tablaPrincipal.AddCell(celtableGuia);
                                cant = cant - 13;
                            }
                        }
                        // Here the information box spans the full width, but 90 points of side
                        // padding narrow it. In the factura layout it takes one column instead.
                        PdfPCell celF = new PdfPCell(crearTablaInformacionAdicional(xmlComprobante));
                        celF.Border = 0;
                        celF.PaddingBottom = 10;
                        celF.PaddingLeft = 90;
                        celF.PaddingRight = 90;
                        celF.Colspan = 2;
                        tablaPrincipal.AddCell(celF);

                        // This cell keeps its default border, so the signature box is framed.
                        PdfPCell celReci = new PdfPCell(new Phrase("Recibido por: \n Solo firme si ha recibido TODOS los productos y en las cantidades especificadas en el documento.", this.font7));
                        celReci.PaddingBottom = 10;
                        celReci.HorizontalAlignment = Element.ALIGN_CENTER;
                        celReci.Colspan = 2;
                        tablaPrincipal.AddCell(celReci);
                    }
                    else if (tipoCom == "COMPROBANTE DE RETENCIÓN")
                    {
                        // The retention receipt shows the subject header, the tax table and the
                        // information box. It has no totals box, so crearTablaResumenValores is
                        // not called for it.
                        cell = new PdfPCell(crearTablaComprobanteRetencion(xmlComprobante));
                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        tablaPrincipal.AddCell(cell);
                        cell = new PdfPCell(crearTablaImpuestosComprobanteRetencion(xmlComprobante));
                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        tablaPrincipal.AddCell(cell);
                        PdfPCell informacionLista = new PdfPCell(crearTablaInformacionAdicional(xmlComprobante));
                        informacionLista.Border = 0;
                        informacionLista.PaddingBottom = 10;
                        informacionLista.PaddingLeft = 90;
                        informacionLista.PaddingRight = 90;
                        informacionLista.Colspan = 2;
                        tablaPrincipal.AddCell(informacionLista);
                    }
                    // Errors while adding or closing are swallowed here. The using block still
                    // disposes the stream, which can leave a partial file.
                    try
                    {
                        // The whole layout is one PdfPTable added in a single call, and iText
                        // splits its rows across pages as needed. Close must follow Add so the PDF
                        // is finished before the using block disposes the stream.
                        doc.Add(tablaPrincipal);
                        doc.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the console. The stack trace and the target
                // path are not written anywhere.
                System.Console.WriteLine("No se genero el PDF. Aviso. " + ex.Message);
            }
        }

        /// <summary>
        /// This is the tax table of a withholding receipt, with one row per "impuesto" across the
        /// whole document. The eight widths must match the eight header cells and the eight cells
        /// added per row.
        /// </summary>
        private PdfPTable crearTablaImpuestosComprobanteRetencion(XmlDocument xmlComprobante)
        {
            // The columns, in order, are: supporting invoice number, its issue date, fiscal
            // period, taxable base, tax name, withholding code, percentage and withheld amount.
            PdfPTable tablaDetalles = new PdfPTable(8);
            float[] columnWidths = new float[] { 14f, 11f, 10f, 18f, 8f, 10f, 11f, 10f };
            tablaDetalles.SetWidths(columnWidths);

            PdfPCell cell = new PdfPCell(new Phrase("Número Factura", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Fecha Emisión", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Ejercicio Fiscal", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Base Imponible para la Retención", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Impuesto", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Cod Retención", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Porcentaje Retención", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Valor Retenido", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            // The search covers the whole document, so every impuesto element anywhere in the XML
            // becomes one row, in document order.
            XmlNodeList impuestosList = xmlComprobante.GetElementsByTagName("impuesto");
            int Count = impuestosList.Count;
            for (int i = 0; i < Count; i++)
            {
                XmlElement element = (XmlElement)impuestosList.Item(i);

                // numDocSustento is optional on each impuesto and prints empty when absent.
                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("numDocSustento").Count > 0 ? element.GetElementsByTagName("numDocSustento").Item(0).FirstChild.Value : "", this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                // Issue date comes from the impuesto when it has one, else from the document's
                // first matching element. Fiscal period comes from the document, so every row
                // repeats it. periodoFiscal is required.
                cell = new PdfPCell(new Phrase((element.GetElementsByTagName("fechaEmisionDocSustento").Count > 0 ? element.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value : xmlComprobante.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value), this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("periodoFiscal").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                // baseImponible has no guard. An impuesto without it throws, and the whole PDF is
                // lost through CrearRide's outer catch.
                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("baseImponible").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                // Codigo 1 is shown as RENTA and 2 as IVA. Any other codigo, including empty, is
                // labeled ISD.
                string codigo = element.GetElementsByTagName("codigo").Item(0).FirstChild.Value;
                string impuesto = "";
                if (codigo == "1")
                {
                    impuesto = "RENTA";
                }
                else if (codigo == "2")
                {
                    impuesto = "IVA";
                }
                else
                {
                    impuesto = "ISD";
                }

                cell = new PdfPCell(new Phrase(impuesto, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);
                if (impuesto == "IVA" && Convert.ToDouble(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value.ToString()) == 30)
                {
                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    // These fixed codes are added as a bare Phrase, so they take the table's
                    // default cell settings rather than the centered 2-point padding of the cell
                    // built just above.
                    tablaDetalles.AddCell(new Phrase("725", this.font7));
                }
                else if (impuesto == "IVA" && Convert.ToDouble(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value.ToString()) == 70)
                {
                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(new Phrase("729", this.font7));
                }
                else if (impuesto == "IVA" && Convert.ToDouble(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value.ToString()) == 100)
                {
                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(new Phrase("731", this.font7));
                }
                else
                {
                    // Every non-IVA row, and every IVA row at any other percentage, prints
                    // codigoRetencion as given. That element is required.
                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(cell);
                }

                // porcentajeRetener and valorRetenido are required on every impuesto.
                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("valorRetenido").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);
            }
            return tablaDetalles;
        }

        /// <summary>
        /// Builds an extra detail table for a remission guide from rows vCantidad-13 up to
        /// vCantidad-1 of the given destinatario, stopping at its last row. Any exception returns null.
        /// </summary>
        private PdfPTable CrearTablaGuia(XmlElement element, int vCantidad)
        {
            // Any exception inside, such as a detail missing cantidad or codigoInterno, makes this
            // method return null instead of a table.
            try
            {
                PdfPTable tableGuia = new PdfPTable(1);

                // Both lists are scoped to the given destinatario element, so details of other
                // recipients are never included.
                XmlNodeList detallesL = element.GetElementsByTagName("detalle");
                XmlNodeList infoAdicional = element.GetElementsByTagName("detAdicional");
                int cc = infoAdicional.Count;

                int columCount = cc;
                // The column count is the number of detAdicional elements plus four. Each row
                // therefore has to add exactly cc cells from the loop below, besides its own four.
                PdfPTable tablaDetalles = new PdfPTable(cc + 4);

                PdfPCell cell = new PdfPCell();

                cell = new PdfPCell(new Phrase("Cantidad", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase("Descripción", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                for (int i = 0; i < cc; i++)
                {
                    System.Xml.XmlNode nodoTitulo = infoAdicional.Item(i);
                    // Header titles come from the first attribute of each detAdicional node. The
                    // same title can therefore appear in several columns when several lines carry
                    // it.
                    cell = new PdfPCell(new Phrase(nodoTitulo.Attributes.Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 1;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(cell);
                }

     
                cell = new PdfPCell(new Phrase("Código Principal", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase("Código Auxiliar", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                // The window covers up to 13 rows ending just before vCantidad. Example: with 30
                // details, vCantidad 26 gives y = 13 to 25, and vCantidad 39 gives y = 26 to 29
                // because of the Count bound.
                for (int y = vCantidad - 13; y < vCantidad && y < detallesL.Count; y++)
                {
                    XmlElement element2 = (XmlElement)detallesL.Item(y);
                    cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("cantidad").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("descripcion").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(cell);

                    int countInfoA = infoAdicional.Count;
                    // There is one cell per detAdicional column, filled only when that node
                    // belongs to this detalle. This keeps each row at exactly cc + 4 cells.
                    for (int x = 0; x < countInfoA; x++)
                    {
                        System.Xml.XmlNode nodo = infoAdicional.Item(x);
                        // The second attribute of each detAdicional of this row is used as the cell value.
                        string value = element2.GetElementsByTagName("detAdicional").Cast<System.Xml.XmlNode>().Contains(nodo) ? nodo.Attributes.Item(1).FirstChild.Value : "";

                        cell = new PdfPCell(new Phrase(value, this.font7));
                        cell.Padding = 1;
                        cell.HorizontalAlignment = Element.ALIGN_CENTER;
                        tablaDetalles.AddCell(cell);
                    }

                    // codigoInterno is required on guía lines. codigoAdicional is optional and
                    // falls back to an empty cell so the row keeps its width.
                    cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoInterno").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(cell);

                    if (element2.GetElementsByTagName("codigoAdicional").Count != 0)
                    {
                        cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoAdicional").Item(0).FirstChild.Value, this.font7));
                    }
                    else
                    {
                        cell = new PdfPCell(new Phrase("", this.font7));
                    }
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaDetalles.AddCell(cell);
                }

                PdfPCell celtableTablaComprobante = new PdfPCell(tablaDetalles);
                // There is no top border, because this block follows the previous destinatario or
                // extra block and its frame continues downward from there.
                celtableTablaComprobante.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER + Rectangle.BOTTOM_BORDER;
                celtableTablaComprobante.Padding = 10;
                celtableTablaComprobante.PaddingLeft = 40;
                celtableTablaComprobante.PaddingRight = 40;
                tableGuia.AddCell(celtableTablaComprobante);

                return tableGuia;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one destinatario block: the supporting-document lines, transfer and recipient
        /// data, optional customs, establishment and route lines, and then a nested item table.
        /// </summary>
        private PdfPTable crearDestinatarioGuiaRemision(XmlElement element)
        {
            // This is a one-column outer table. The first line has a top border and the following
            // lines only left and right borders, so together they open one box that the nested
            // item cell closes at the bottom.
            PdfPTable tablaDetalles = new PdfPTable(1);

            // Whenever codDocSustento exists, the supporting document is labeled FACTURA
            // regardless of its value.
            PdfPCell cell = new PdfPCell(new Phrase("Comprobante de Venta:                      " + (
                element.GetElementsByTagName("codDocSustento").Count > 0
                ? "FACTURA"
                : "")
                + "              " + (
                element.GetElementsByTagName("numDocSustento").Count > 0
                ? element.GetElementsByTagName("numDocSustento").Item(0).FirstChild.Value
                : "") + "              Fecha Emisión:           " + (
                element.GetElementsByTagName("fechaEmisionDocSustento").Count > 0
                ? element.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value
                : "")
                , this.font7));
            // These three border flags are added as numbers into one mask, and every later header
            // line drops the top flag so the sides join without a line between rows.
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            tablaDetalles.AddCell(cell);

            // numAutDocSustento is optional. When it is absent, only its label is printed.
            cell = new PdfPCell(new Phrase("Número Autorización:                         " + (
                element.GetElementsByTagName("numAutDocSustento").Count > 0
                ? element.GetElementsByTagName("numAutDocSustento").Item(0).FirstChild.Value
                : "")
                , this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            tablaDetalles.AddCell(cell);

            // motivoTraslado, dirDestinatario, identificacionDestinatario and
            // razonSocialDestinatario are read without guards. A destinatario missing any of them
            // throws out of this method and ends the PDF in CrearRide's catch.
            cell = new PdfPCell(new Phrase("Motivo Traslado:                                 " +
                element.GetElementsByTagName("motivoTraslado").Item(0).FirstChild.Value, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Destino(Punto de Llegada):                " +
                element.GetElementsByTagName("dirDestinatario").Item(0).FirstChild.Value, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación(Destinatario):                " +
                element.GetElementsByTagName("identificacionDestinatario").Item(0).FirstChild.Value, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " +
                element.GetElementsByTagName("razonSocialDestinatario").Item(0).FirstChild.Value, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            tablaDetalles.AddCell(cell);

            // The three lines that follow are optional. Each one is added only when its element
            // exists within this destinatario.
            if (element.GetElementsByTagName("docAduaneroUnico").Count > 0)
            {
                cell = new PdfPCell(new Phrase("Documento Aduanero:                        " +
                   element.GetElementsByTagName("docAduaneroUnico").Item(0).FirstChild.Value, this.font7));
                cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
                cell.Padding = 5;
                cell.PaddingLeft = 10;
                tablaDetalles.AddCell(cell);
            }

            if (element.GetElementsByTagName("codEstabDestino").Count > 0)
            {
                cell = new PdfPCell(new Phrase("Codigo Establecimiento Destino:        " +
                   element.GetElementsByTagName("codEstabDestino").Item(0).FirstChild.Value, this.font7));
                cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
                cell.Padding = 5;
                cell.PaddingLeft = 10;
                tablaDetalles.AddCell(cell);
            }

            if (element.GetElementsByTagName("ruta").Count > 0)
            {
                cell = new PdfPCell(new Phrase("Ruta:                                                   " +
                   element.GetElementsByTagName("ruta").Item(0).FirstChild.Value, this.font7));
                cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
                cell.Padding = 5;
                cell.PaddingLeft = 10;
                tablaDetalles.AddCell(cell);
            }

            // One extra column is added per detAdicional found anywhere under this destinatario.
            // Header cells take the first attribute as the title, and row cells take the second
            // attribute as the value.
            XmlNodeList infoAdicional = element.GetElementsByTagName("detAdicional");
            int cc = infoAdicional.Count;

            // The item table has four fixed columns plus one per detAdicional node. Example: two
            // lines with one detAdicional each give 6 columns: Cantidad, Descripción, two extra
            // titles, Código Principal and Código Auxiliar.
            PdfPTable tabla = new PdfPTable(4 + cc);

            cell = new PdfPCell(new Phrase("Cantidad", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tabla.AddCell(cell);

            cell = new PdfPCell(new Phrase("Descripción", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tabla.AddCell(cell);

            // One header cell is added per detAdicional node, in document order, so the extra
            // columns appear in the order their nodes occur under this destinatario.
            for (int i = 0; i < cc; i++)
            {
                System.Xml.XmlNode nodo = infoAdicional.Item(i);
                string value = nodo.Attributes.Item(0).FirstChild.Value;

                cell = new PdfPCell(new Phrase(value, this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tabla.AddCell(cell);
            }

            cell = new PdfPCell(new Phrase("Código Principal", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tabla.AddCell(cell);

            cell = new PdfPCell(new Phrase("Código Auxiliar", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tabla.AddCell(cell);

            XmlNodeList detallesL = element.GetElementsByTagName("detalle");
            // cc is reused here as the detail count. From this point it no longer holds the
            // detAdicional count, which the inner loop reads again from infoAdicional.Count.
            cc = detallesL.Count;

            for (int i = 0; i < cc; i++)
            {
                // At most 13 rows are shown here, indexes 0 to 12.
                if (i == 13)
                {
                    break;
                }
                XmlElement element2 = (XmlElement)detallesL.Item(i);
                cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("cantidad").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tabla.AddCell(cell);

                cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("descripcion").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tabla.AddCell(cell);

                int counInfoA = infoAdicional.Count;
                for (int x = 0; x < counInfoA; x++)
                {
                    System.Xml.XmlNode nodo = infoAdicional.Item(x);
                    // Membership is checked by node identity, and the value is the node's second
                    // attribute. In the two-line example, row 1 fills the first extra column and
                    // leaves the second blank, and row 2 does the reverse, so each value sits
                    // under its own header.
                    string value = element2.GetElementsByTagName("detAdicional").Cast<System.Xml.XmlNode>().Contains(nodo) ? nodo.Attributes.Item(1).FirstChild.Value : "";

                    cell = new PdfPCell(new Phrase(value, this.font7));
                    cell.Padding = 1;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tabla.AddCell(cell);
                }

                cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoInterno").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tabla.AddCell(cell);

                if (element2.GetElementsByTagName("codigoAdicional").Count != 0)
                {
                    cell = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoAdicional").Item(0).FirstChild.Value, this.font7));
                }
                else
                {
                    cell = new PdfPCell(new Phrase("", this.font7));
                }
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tabla.AddCell(cell);
            }

            // The item table sits in a cell with left, right and bottom borders, which closes the
            // box opened by the first line. The 40-point side padding indents the grid inside that
            // box.
            PdfPCell celtableTablaComprobante = new PdfPCell(tabla);
            celtableTablaComprobante.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER + Rectangle.BOTTOM_BORDER;
            celtableTablaComprobante.Padding = 10;
            celtableTablaComprobante.PaddingLeft = 40;
            celtableTablaComprobante.PaddingRight = 40;
            tablaDetalles.AddCell(celtableTablaComprobante);

            return tablaDetalles;
        }

        /// <summary>
        /// This is the buyer header plus item rows for a factura. It uses two rows of 4+3 spans
        /// over the seven columns that crearDetalles then fills.
        /// </summary>
        private PdfPTable crearTablaFactura(XmlDocument xmlComprobante)
        {
            // Buyer name, identification and issue date are required. The address is the only
            // optional buyer field, and it is handled by the try/catch below.
            string razonSocial = xmlComprobante.GetElementsByTagName("razonSocialComprador").Item(0).FirstChild.Value;
            string identificacion = xmlComprobante.GetElementsByTagName("identificacionComprador").Item(0).FirstChild.Value;
            string fecha = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;

            string direccion = "";
            // A missing direccionComprador makes the indexer return null. The exception is
            // swallowed and the address prints empty.
            try
            {
                direccion = xmlComprobante.GetElementsByTagName("direccionComprador").Item(0).FirstChild.Value;
            }
            catch (Exception e)
            {

            }

            // Widths are relative and add up to 101. The fourth column (40) is the widest, and
            // crearDetalles puts the description fourth in both of its layouts, so the description
            // always gets this column.
            PdfPTable tablaDetalles = new PdfPTable(7);
            float[] columnWidths = new float[] { 10f, 10f, 6f, 40f, 10f, 10f, 15f };
            tablaDetalles.SetWidths(columnWidths);

            // The two header rows split the seven columns 4 + 3. Border flags are set per cell so
            // that the four cells together form one closed box.
            PdfPCell cell = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocial, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación:  " + identificacion, this.font7));
            cell.Border = Rectangle.TOP_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Dirección Comprador:  " + direccion, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.BOTTOM_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Fecha Emisión:   " + fecha, this.font7));
            cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            // Item rows go into the same table straight after the header rows. The header must
            // therefore fill whole rows, or the first item cells would shift into the wrong
            // columns.
            crearDetalles(tablaDetalles, xmlComprobante);

            return tablaDetalles;
        }

        /// <summary>
        /// The credit note header is the buyer, the date, the modified document with its number and
        /// date, and the reason. It is followed by the same item rows as a factura.
        /// codDocModificado, numDocModificado, fechaEmisionDocSustento and motivo are required.
        /// </summary>
        private PdfPTable crearTablaNotaCredito(XmlDocument xmlComprobante)
        {
            // These are the required fields of the credit note header. Unlike the factura, no
            // buyer address is read.
            string razonSocial = xmlComprobante.GetElementsByTagName("razonSocialComprador").Item(0).FirstChild.Value;
            string identificacion = xmlComprobante.GetElementsByTagName("identificacionComprador").Item(0).FirstChild.Value;
            string fecha = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;

            PdfPTable tablaDetalles = new PdfPTable(7);
            // This is the same seven-column grid as the factura, except that the last width is 10.
            // The crearDetalles columns therefore line up with the same relative widths, apart
            // from a narrower total column.
            float[] columnWidths = new float[] { 10f, 10f, 6f, 40f, 10f, 10f, 10f };
            tablaDetalles.SetWidths(columnWidths);

            PdfPCell cell = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocial, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación:  " + identificacion, this.font7));
            cell.Border = Rectangle.TOP_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            // From here on, each header line spans all seven columns and has only left and right
            // borders. The item grid that follows draws its own full cell borders under them.
            cell = new PdfPCell(new Phrase("Fecha Emisión:   " + fecha, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            // The modified document's code goes through the same title mapping, so an unmapped
            // code prints empty.
            string codDocModificado = this.tipoComprobante(xmlComprobante.GetElementsByTagName("codDocModificado").Item(0).FirstChild.Value);
            cell = new PdfPCell(new Phrase("Comprobante que se modifica:                                                            " + codDocModificado + "             " +
                xmlComprobante.GetElementsByTagName("numDocModificado").Item(0).FirstChild.Value
                , this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            // fechaEmisionDocSustento is taken from its first occurrence anywhere in the document.
            cell = new PdfPCell(new Phrase("Fecha Emisión:(Comprobante a modificar)                                         " + xmlComprobante.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value
                , this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            // The reason printed is the text of the first motivo element in the document.
            cell = new PdfPCell(new Phrase("Razón Modificación:                                                                            " +
                    xmlComprobante.GetElementsByTagName("motivo").Item(0).FirstChild.Value
                , this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            crearDetalles(tablaDetalles, xmlComprobante);

            return tablaDetalles;
        }

        /// <summary>
        /// The debit note header matches the credit note, but is followed by a reason/value table
        /// instead of item rows.
        /// </summary>
        private PdfPTable crearTablaNotaDebito(XmlDocument xmlComprobante)
        {
            // These debit note header fields are all required. A missing one throws and ends the
            // PDF in CrearRide's catch.
            string razonSocial = xmlComprobante.GetElementsByTagName("razonSocialComprador").Item(0).FirstChild.Value;
            string identificacion = xmlComprobante.GetElementsByTagName("identificacionComprador").Item(0).FirstChild.Value;
            string fecha = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;

            PdfPTable tablaDetalles = new PdfPTable(7);
            float[] columnWidths = new float[] { 10f, 10f, 6f, 40f, 10f, 10f, 10f };
            tablaDetalles.SetWidths(columnWidths);

            PdfPCell cell = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocial, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación:  " + identificacion, this.font7));
            cell.Border = Rectangle.TOP_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Fecha Emisión:   " + fecha, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            // As in the credit note, the modified document's code goes through tipoComprobante, so
            // for example "01" prints FACTURA.
            string codDocModificado = this.tipoComprobante(xmlComprobante.GetElementsByTagName("codDocModificado").Item(0).FirstChild.Value);
            cell = new PdfPCell(new Phrase("Comprobante que se modifica:                                                            " + codDocModificado + "             " +
                xmlComprobante.GetElementsByTagName("numDocModificado").Item(0).FirstChild.Value
                , this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Fecha Emisión:(Comprobante a modificar)                                         " + xmlComprobante.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value
                , this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            // The reason/value header splits the seven columns 4 + 3, matching each motivo row
            // below. These cells keep default borders, so the list is drawn as a grid.
            cell = new PdfPCell(new Phrase("RAZON MODIFICACION", this.font8));
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("VALOR MODIFICACION", this.font8));
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 3;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaDetalles.AddCell(cell);

            // Each "motivo" element must contain razon and valor children. Spans 4 and 3 fill the
            // seven columns.
            XmlNodeList impuestosList = xmlComprobante.GetElementsByTagName("motivo");
            int Count = impuestosList.Count;
            for (int i = 0; i < Count; i++)
            {
                XmlElement element = (XmlElement)impuestosList.Item(i);

                // razon and valor are required inside each motivo, and they are printed as text
                // without any reformatting.
                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("razon").Item(0).FirstChild.Value, this.font8));
                cell.Padding = 5;
                cell.PaddingLeft = 10;
                cell.Colspan = 4;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("valor").Item(0).FirstChild.Value, this.font8));
                cell.Padding = 5;
                cell.PaddingLeft = 10;
                cell.Colspan = 3;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaDetalles.AddCell(cell);
            }
            return tablaDetalles;
        }

        /// <summary>
        /// Writes the header row and then one row per "detalle" into a seven-column table that the
        /// caller has already sized. The column set depends on whether any "totalImpuesto" has
        /// codigo 3. With it there is no auxiliary-code column and an ICE column is added, so each
        /// row still fills exactly seven cells. Every header cell and every row cell added here
        /// must keep that count, or PdfPTable wraps cells onto the next row and the grid shifts.
        /// </summary>
        private void crearDetalles(PdfPTable tablaComprobante, XmlDocument xmlComprobante)
        {
            // Set to 1 as soon as any document-level tax total has codigo 3. It stays 0 when the
            // document has no "totalImpuesto" elements, so that case gets the auxiliary-code
            // layout.
            int hayIce = 0;
            int c1 = 0;
            // totalImpuesto is searched across the whole document, so a single codigo 3 anywhere
            // switches every item row to the ICE layout.
            XmlNodeList impuestosList = xmlComprobante.GetElementsByTagName("totalImpuesto");
            c1 = impuestosList.Count;
            for (int i = 0; i < c1; i++)
            {
                XmlElement element = (XmlElement)impuestosList.Item(i);
                string codigo = element.GetElementsByTagName("codigo").Item(0).FirstChild.Value;
                if (codigo == "3")
                {
                    hayIce = 1;
                }
            }

            // The header cells follow here, and the per-row code below mirrors this order branch
            // for branch.
            PdfPCell cell = new PdfPCell(new Phrase("Cod. Principal", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaComprobante.AddCell(cell);
            // The header order here must match the per-row order below: code, [auxiliary],
            // quantity, then price/description or description/price/ICE, then discount and total.
            if (hayIce == 0)
            {
                cell = new PdfPCell(new Phrase("Cod. Auxiliar", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaComprobante.AddCell(cell);
            }
            cell = new PdfPCell(new Phrase("Cant", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaComprobante.AddCell(cell);

            // In the ICE layout, the unit price comes before the description and an ICE column
            // follows it, taking the place of the auxiliary-code column.
            if (hayIce == 1)
            {
                cell = new PdfPCell(new Phrase("Precio Unitario", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaComprobante.AddCell(cell);

                cell = new PdfPCell(new Phrase("Descripción", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaComprobante.AddCell(cell);
                cell = new PdfPCell(new Phrase("ICE", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaComprobante.AddCell(cell);
            }
            else
            {
                cell = new PdfPCell(new Phrase("Descripción", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaComprobante.AddCell(cell);

                cell = new PdfPCell(new Phrase("Precio Unitario", this.font7));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tablaComprobante.AddCell(cell);
            }
            cell = new PdfPCell(new Phrase("Descuento", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaComprobante.AddCell(cell);
            cell = new PdfPCell(new Phrase("Total Sin Impuestos", this.font7));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tablaComprobante.AddCell(cell);

            XmlNodeList detallesList = xmlComprobante.GetElementsByTagName("detalle");
            // Every detalle in the document becomes one row of seven cells.
            int cc = detallesList.Count;
            for (int i = 0; i < cc; i++)
            {
                XmlElement element = (XmlElement)detallesList.Item(i);
                // When a line has neither codigoPrincipal nor codigoInterno, no new cell is built
                // and the previous cell object is reused. On the first row that is the last header
                // cell.
                if (element.GetElementsByTagName("codigoPrincipal").Count != 0)
                {
                    // codigoPrincipal wins when both codes exist. codigoInterno is used only when
                    // codigoPrincipal is absent.
                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoPrincipal").Item(0).FirstChild.Value, this.font7));
                }
                else if (element.GetElementsByTagName("codigoInterno").Count != 0)
                {
                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoInterno").Item(0).FirstChild.Value, this.font7));
                }
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaComprobante.AddCell(cell);
                if (hayIce == 0)
                {
                    // The auxiliary column falls back from codigoAuxiliar to codigoAdicional, then
                    // to an empty cell, so the row always gets a cell in this position.
                    if (element.GetElementsByTagName("codigoAuxiliar").Count != 0)
                    {
                        cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoAuxiliar").Item(0).FirstChild.Value, this.font7));
                    }
                    else if (element.GetElementsByTagName("codigoAdicional").Count != 0)
                    {
                        cell = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoAdicional").Item(0).FirstChild.Value, this.font7));
                    }
                    else
                    {
                        cell = new PdfPCell(new Phrase("", this.font7));
                    }
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaComprobante.AddCell(cell);
                }
                // cantidad, precioUnitario, descripcion and precioTotalSinImpuesto are read
                // without guards on every line, so each of them is required.
                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("cantidad").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaComprobante.AddCell(cell);

                if (hayIce == 1)
                {
                    cell = new PdfPCell(new Phrase(
                        element.GetElementsByTagName("precioUnitario").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaComprobante.AddCell(cell);

                    string tempIce = "";
                    // The description is extended with text cut straight out of the line's
                    // serialized XML rather than read through the DOM. It therefore depends on the
                    // exact attribute spelling and self-closing form that XmlElement.InnerXml
                    // produces.
                    tempIce = element.InnerXml.ToString();
                    // stringBetween2 takes the value of the attribute after nombre in the first
                    // detAdicional and reads up to the closing quote before the end marker.
                    // Example: a line ending in detAdicional nombre="Color" valor="Rojo"
                    // /></detallesAdicionales> adds "Rojo" under the description. With several
                    // detAdicional elements the result also includes the XML text between them,
                    // and a line without the markers adds nothing after the blank lines.
                    tempIce = stringBetween2(tempIce, "detAdicional nombre=", " /></detallesAdicionales>");
                    cell = new PdfPCell(new Phrase(
                        element.GetElementsByTagName("descripcion").Item(0).FirstChild.Value + "\n \n" + tempIce, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaComprobante.AddCell(cell);

                    string valorIce = "";
                    // The ICE value is found by slicing the serialized line XML. The text from the
                    // first codigo 3 up to the closing valor tag is taken first, and then the
                    // contents of the first valor tag inside that slice.
                    valorIce = element.InnerXml.ToString();
                    // Example: the slice runs from <codigo>3</codigo> to the end of the following
                    // </valor>, and stringBetweenOriginal then takes what lies between <valor> and
                    // </valor> inside it, such as "1.20".
                    valorIce = stringBetween(valorIce, "<codigo>3</codigo>", "</valor>");
                    valorIce = stringBetweenOriginal(valorIce, "<valor>", "</valor>");
                    // An empty or missing ICE value is shown as "0", so the ICE column never
                    // renders blank.
                    if (valorIce == "" || valorIce == null)
                        valorIce = "0";
                    cell = new PdfPCell(new Phrase(valorIce, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    tablaComprobante.AddCell(cell);

                }
                else
                {
                    // The non-ICE layout builds the same extended description, but places it
                    // before the unit price to match its header order.
                    string tempIce = "";
                    tempIce = element.InnerXml.ToString();
                    tempIce = stringBetween2(tempIce, "detAdicional nombre=", " /></detallesAdicionales>");
                    cell = new PdfPCell(new Phrase(
                        element.GetElementsByTagName("descripcion").Item(0).FirstChild.Value + "\n \n" + tempIce, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaComprobante.AddCell(cell);

                    cell = new PdfPCell(new Phrase(
                        element.GetElementsByTagName("precioUnitario").Item(0).FirstChild.Value, this.font7));
                    cell.Padding = 2;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaComprobante.AddCell(cell);
                }

                // The descuento element is required on every line. It is parsed with the invariant
                // culture, so a decimal point is expected whatever the machine locale is. A
                // missing element or a non-numeric text throws here and aborts the whole PDF.
                string desc = element.GetElementsByTagName("descuento").Item(0).FirstChild.Value;
                // This accumulates into the instance field and is never reset inside the class. It
                // is only shown when the XML has no totalDescuento element, so reusing one Ridex
                // for several documents carries the sum forward. Example: lines with discounts
                // 1.50 and 0.25 add 1.75.
                totalDescuento += double.Parse(desc, System.Globalization.CultureInfo.InvariantCulture);
                cell = new PdfPCell(new Phrase(desc, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaComprobante.AddCell(cell);

                // The line total is printed as text. Only the discount is parsed and summed.
                cell = new PdfPCell(new Phrase(
                    element.GetElementsByTagName("precioTotalSinImpuesto").Item(0).FirstChild.Value, this.font7));
                cell.Padding = 2;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaComprobante.AddCell(cell);
            }
        }

        /// <summary>
        /// Returns the value of the attribute that follows the one right after Start, up to the
        /// character before End. It finds Start, moves to the next =" after it, takes the text from
        /// there, and stops one character short of End, which drops the closing quote. It returns
        /// "" when either marker is missing anywhere in Source, or when Substring throws because
        /// the computed range is invalid.
        /// </summary>
        public static string stringBetween2(string Source, string Start, string End)
        {
            try
            {
                string tempstring = "";
                if (Source.Contains(Start) && Source.Contains(End))
                {
                    int Start_1, End_1;
                    // The search starts right at the opening quote of the first attribute value
                    // after Start, so that value is skipped and the next =" found belongs to the
                    // following attribute. Adding 2 moves past that =". Example: in nombre="Color"
                    // valor="Rojo", Start_1 lands on the R.
                    Start_1 = Source.IndexOf("=\"", Source.IndexOf(Start, 0) + Start.Length) + 2;
                    End_1 = Source.IndexOf(End, Start_1);
                    // The length is one less than the gap up to End, so the quote just before End
                    // is left out. Example: Rojo" /></detallesAdicionales> yields Rojo.
                    tempstring = Source.Substring(Start_1, End_1 - 1 - Start_1);
                    return tempstring;
                }
                else
                {
                    return tempstring;
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the text from the first Start through 8 characters past the start of the next
        /// End. For an 8-character End such as &lt;/valor&gt;, that is the End marker itself.
        /// Example: for x&lt;codigo&gt;3&lt;/codigo&gt;&lt;valor&gt;1.20&lt;/valor&gt; it returns
        /// &lt;codigo&gt;3&lt;/codigo&gt;&lt;valor&gt;1.20&lt;/valor&gt;. It returns "" when a
        /// marker is missing or Substring throws.
        /// </summary>
        public static string stringBetween(string Source, string Start, string End)
        {
            try
            {
                string tempstring = "";
                if (Source.Contains(Start) && Source.Contains(End))
                {
                    int Start_1, End_1;
                    Start_1 = Source.IndexOf(Start, 0);
                    End_1 = Source.IndexOf(End, Start_1);
                    tempstring = Source.Substring(Start_1, End_1 - (Start_1 - 8));
                    return tempstring;
                }
                else
                {
                    return tempstring;
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the text strictly between the first Start and the next End after it. Example:
        /// "&lt;valor&gt;1.20&lt;/valor&gt;" gives "1.20". It returns "" when either marker is
        /// absent anywhere in Source, or when End only occurs before Start, because Substring then
        /// throws and the catch returns "".
        /// </summary>
        public static string stringBetweenOriginal(string Source, string Start, string End)
        {
            try
            {
                string tempstring = "";
                if (Source.Contains(Start) && Source.Contains(End))
                {
                    int Start_1, End_1;
                    Start_1 = Source.IndexOf(Start, 0) + Start.Length;
                    End_1 = Source.IndexOf(End, Start_1);
                    tempstring = Source.Substring(Start_1, End_1 - Start_1);
                    return tempstring;
                }
                else
                {
                    return tempstring;
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// For a withholding receipt, this is only the subject header. The tax rows come from
        /// crearTablaImpuestosComprobanteRetencion.
        /// </summary>
        private PdfPTable crearTablaComprobanteRetencion(XmlDocument xmlComprobante)
        {
            // The retained subject's name, identification and issue date are required.
            string razonSocial = xmlComprobante.GetElementsByTagName("razonSocialSujetoRetenido").Item(0).FirstChild.Value;
            string identificacion = xmlComprobante.GetElementsByTagName("identificacionSujetoRetenido").Item(0).FirstChild.Value;
            string fecha = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;


            // The seven-column grid only carries the 4 + 3 split of the first row and the
            // full-width date row. No item rows are added to it.
            PdfPTable tablaDetalles = new PdfPTable(7);
            float[] columnWidths = new float[] { 10f, 10f, 6f, 40f, 10f, 10f, 10f };
            tablaDetalles.SetWidths(columnWidths);

            PdfPCell cell = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocial, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación:  " + identificacion, this.font7));
            cell.Border = Rectangle.TOP_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);


            // The date row carries the bottom border, which closes the box here because nothing
            // else is added to this table.
            cell = new PdfPCell(new Phrase("Fecha Emisión:   " + fecha, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER + Rectangle.BOTTOM_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            return tablaDetalles;
        }

        /// <summary>
        /// This is the carrier header of a remission guide. All six transport fields are required.
        /// </summary>
        private PdfPTable crearTablaGuiaRemision(XmlDocument xmlComprobante)
        {
            string razonSocial = xmlComprobante.GetElementsByTagName("razonSocialTransportista").Item(0).FirstChild.Value;
            string identificacion = xmlComprobante.GetElementsByTagName("rucTransportista").Item(0).FirstChild.Value;
            string placa = xmlComprobante.GetElementsByTagName("placa").Item(0).FirstChild.Value;
            string dirPartida = xmlComprobante.GetElementsByTagName("dirPartida").Item(0).FirstChild.Value;
            string iniTransporte = xmlComprobante.GetElementsByTagName("fechaIniTransporte").Item(0).FirstChild.Value;
            string finTransporte = xmlComprobante.GetElementsByTagName("fechaFinTransporte").Item(0).FirstChild.Value;

            // This is the carrier header grid: a 4 + 3 split on the first row, then rows that span
            // the full width.
            PdfPTable tablaDetalles = new PdfPTable(7);
            float[] columnWidths = new float[] { 10f, 10f, 6f, 40f, 10f, 10f, 10f };
            tablaDetalles.SetWidths(columnWidths);

            PdfPCell cell = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocial, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación(Transportista):  " + identificacion, this.font7));
            cell.Border = Rectangle.TOP_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Placa:                                     " + placa, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Punto Partida:                        " + dirPartida, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            // Start and end dates share one line, separated by spaces. This last row carries the
            // bottom border that closes the box.
            cell = new PdfPCell(new Phrase("Fecha Inicio Transporte:       " + iniTransporte +
                "                                       Fecha Fin Transporte:  " + finTransporte, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER + Rectangle.BOTTOM_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 7;
            tablaDetalles.AddCell(cell);

            return tablaDetalles;
        }

        /// <summary>
        /// Builds the right-aligned totals box. It reads "totalImpuesto" first. When there are
        /// none, it reads "impuesto" elements instead and hides the discount row; that is what TJ
        /// records.
        /// </summary>
        private PdfPTable crearTablaResumenValores(XmlDocument xmlComprobante)
        {
            // The table has two columns, label and amount, in a box 40 percent wide and aligned
            // right, so it sits in its column beside the information box.
            PdfPTable tablaDetalles = new PdfPTable(2);
            tablaDetalles.WidthPercentage = 40;
            tablaDetalles.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] columnWidths = new float[] { 40f, 11f };
            tablaDetalles.SetWidths(columnWidths);

            XmlNodeList impuestosList = xmlComprobante.GetElementsByTagName("totalImpuesto");
            int o = impuestosList.Count;
            
            bool TJ = true;

            if (o == 0)
            {
                TJ = false;
                impuestosList = xmlComprobante.GetElementsByTagName("impuesto");
                o = impuestosList.Count;
            }

            // Every subtotal amount defaults to "0.00", so a rate with no matching total still
            // prints a zero row. IA and irbp default to "" because their rows are dropped when
            // empty.
            string ba12 = "0.00";
            string ba0 = "0.00";
            string bA6 = "0.00";
            string BA7 = "0.00";
            string IA = "";
            string irbp = "";

            string BTBASEIMPBA5 = "0.00";
            string BTTIMPBA5 = "0.00";

            // The 15% label is the default. Only codigoPorcentaje 2 (12%) or 4 (15%) changes it,
            // and the same label is shared by the SUBTOTAL row and the IVA row.
            string tarifa = "15%";

            string BTBASEIMPBA2 = "0.00";
            string contBA5 = "";
            // This sums every tax valor with the invariant culture, but the result is not used for
            // any cell.
            double descuentot = 0;
            // Each total is dispatched by codigo. Codes other than 2, 3 and 5 only feed descuentot
            // and add no row.
            for (int i = 0; i < o; i++)
            {
                XmlElement element = (XmlElement)impuestosList.Item(i);
                // All four children are required on every total in the list, and the first one
                // missing throws.
                string codigo = element.GetElementsByTagName("codigo").Item(0).FirstChild.Value;
                string codigoPorcentaje = element.GetElementsByTagName("codigoPorcentaje").Item(0).FirstChild.Value;
                string baseImpo = element.GetElementsByTagName("baseImponible").Item(0).FirstChild.Value;
                string valor = element.GetElementsByTagName("valor").Item(0).FirstChild.Value;
                // A tax valor that is not a number with a point decimal throws FormatException.
                // That exception propagates to CrearRide's outer catch, and no PDF is written.
                descuentot = descuentot + double.Parse(valor, System.Globalization.CultureInfo.InvariantCulture);
                if (codigo == "2")
                {
                    // For IVA (codigo 2), each rate code overwrites its own slot. If two totals
                    // share a rate code, only the last one is shown. Rate codes 2 and 4 write the
                    // same slot, so if both appear, the later one wins, including its label.
                    if (codigoPorcentaje == "0")
                    {
                        ba0 = baseImpo;
                    }
                    else if (codigoPorcentaje == "6")
                    {
                        bA6 = baseImpo;
                    }
                    else if (codigoPorcentaje == "7")
                    {
                        BA7 = baseImpo;
                    }
                    else if (codigoPorcentaje == "5")
                    {
                        // The 5% block is shown only when a rate-5 total exists. It adds a
                        // SUBTOTAL 5% row and an IVA 5% row.
                        contBA5 = "5%";
                        BTBASEIMPBA5 = baseImpo;
                        BTTIMPBA5 = valor;
                    }
                    else if (codigoPorcentaje == "2")
                    {
                        ba12 = baseImpo;
                        BTBASEIMPBA2 = valor;
                        tarifa = "12%";
                    }
                    else if (codigoPorcentaje == "4")
                    {
                        ba12 = baseImpo;
                        BTBASEIMPBA2 = valor;
                        tarifa = "15%";
                    }
                }
                else if (codigo == "3")
                {
                    // ICE (codigo 3) and IRBPNR (codigo 5) keep only the last value seen. Each
                    // gets a row only when it is non-empty.
                    IA = valor;
                }
                else if (codigo == "5")
                {
                    irbp = valor;
                }
            }

            // The rows come in this order: SUBTOTAL at the main rate, optional SUBTOTAL 5%,
            // SUBTOTAL 0%, SUBTOTAL SIN IMPUESTOS, discount, ICE, IVA at the main rate, optional
            // IVA 5%, IRBPNR, PROPINA, IMPORTE TOTAL. Example: one total with codigo 2,
            // codigoPorcentaje 4, base 100.00 and valor 15.00 gives SUBTOTAL 15% 100.00, SUBTOTAL
            // 0% 0.00 and IVA 15% 15.00.
            PdfPCell cell = new PdfPCell(new Phrase("SUBTOTAL " + tarifa, this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase(ba12, this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaDetalles.AddCell(cell);

            if (contBA5 != "")
            {
                cell = new PdfPCell(new Phrase("SUBTOTAL " + contBA5, this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(BTBASEIMPBA5, this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaDetalles.AddCell(cell);
            }

            // SUBTOTAL 0% is always shown, with ba0 or its "0.00" default.
            cell = new PdfPCell(new Phrase("SUBTOTAL 0%", this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase(ba0, this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("SUBTOTAL SIN IMPUESTOS", this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaDetalles.AddCell(cell);

            // totalSinImpuestos is required. If it is absent, the indexer returns null and the
            // dereference throws.
            cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("totalSinImpuestos").Item(0).FirstChild.Value, this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaDetalles.AddCell(cell);

            if (TJ)
            {
                cell = new PdfPCell(new Phrase("TOTAL Descuento", this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaDetalles.AddCell(cell);

                // The document's own totalDescuento is preferred. The sum collected by
                // crearDetalles is used only when it is absent, formatted for example as 1234.5 ->
                // "1234.50".
                if (xmlComprobante.GetElementsByTagName("totalDescuento").Count != 0)
                {
                    cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("totalDescuento").Item(0).FirstChild.Value, this.font8));
                }
                else
                {
                    cell = new PdfPCell(new Phrase(formatDouble(totalDescuento), this.font8));
                }
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaDetalles.AddCell(cell);
            }

            if (IA != "")
            {
                cell = new PdfPCell(new Phrase("ICE", this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(IA, this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaDetalles.AddCell(cell);
            }

            // The IVA row uses the same tarifa label as the first SUBTOTAL row, but shows the tax
            // value rather than the base.
            cell = new PdfPCell(new Phrase("IVA " + tarifa, this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase(BTBASEIMPBA2, this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaDetalles.AddCell(cell);

            if (contBA5 != "")
            {
                cell = new PdfPCell(new Phrase("IVA " + contBA5, this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(BTTIMPBA5, this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaDetalles.AddCell(cell);
            }

            if (irbp != "")
            {
                cell = new PdfPCell(new Phrase("IRBPNR", this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(irbp, this.font8));
                cell.Padding = 1;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaDetalles.AddCell(cell);
            }

            // PROPINA is added only when a propina element exists, and its text is printed as-is.
            if (xmlComprobante.GetElementsByTagName("propina") != null)
            {
                if (xmlComprobante.GetElementsByTagName("propina").Count != 0)
                {
                    cell = new PdfPCell(new Phrase("PROPINA", this.font8));
                    cell.Padding = 1;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("propina").Item(0).FirstChild.Value, this.font8));
                    cell.Padding = 1;
                    cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                    tablaDetalles.AddCell(cell);
                }
            }

            // IMPORTE TOTAL is always the last row of the box.
            cell = new PdfPCell(new Phrase("IMPORTE TOTAL", this.font8));
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaDetalles.AddCell(cell);

            // The total falls back in order: importeTotal, then valorTotal, then
            // valorModificacion. GetElementsByTagName never returns null, so only the Count checks
            // matter. If none of the three exists, the previous cell (the "IMPORTE TOTAL" label)
            // gets its alignment changed and is added again as the value.
            if (xmlComprobante.GetElementsByTagName("importeTotal") != null)
            {
                if (xmlComprobante.GetElementsByTagName("importeTotal").Count != 0)
                {
                    cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("importeTotal").Item(0).FirstChild.Value, this.font8));
                }
                else
                {
                    if (xmlComprobante.GetElementsByTagName("valorTotal") != null)
                    {
                        if (xmlComprobante.GetElementsByTagName("valorTotal").Count != 0)
                        {
                            cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("valorTotal").Item(0).FirstChild.Value, this.font8));
                        }
                        else
                        {
                            if (xmlComprobante.GetElementsByTagName("valorModificacion") != null)
                            {
                                if (xmlComprobante.GetElementsByTagName("valorModificacion").Count != 0)
                                {
                                    cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("valorModificacion").Item(0).FirstChild.Value, this.font8));
                                }
                            }
                        }
                    }
                }
            }
            // Whichever cell the fallback chain left in cell gets right alignment here before it
            // is added.
            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaDetalles.AddCell(cell);

            return tablaDetalles;
        }

        /// <summary>
        /// Builds the "Información Adicional" box from foreign-trade fields and every
        /// campoAdicional. The title cell is closed at the bottom only when there are no
        /// campoAdicional rows; otherwise the last row closes the box.
        /// </summary>
        private PdfPTable crearTablaInformacionAdicional(XmlDocument xmlComprobante)
        {
            // This is the same 40 percent, right-aligned two-column box as the totals, with 30
            // points of space above it.
            PdfPTable tablaDetalles = new PdfPTable(2);
            tablaDetalles.WidthPercentage = 40;
            tablaDetalles.SpacingBefore = 30f;
            tablaDetalles.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] columnWidths = new float[] { 15f, 40f };
            tablaDetalles.SetWidths(columnWidths);

            XmlNodeList infoAdicional = xmlComprobante.GetElementsByTagName("campoAdicional");
            int cc = infoAdicional.Count;

            PdfPCell cell = new PdfPCell(new Phrase("Información Adicional", this.font8));
            if (cc > 0)
            {
                cell.Border = Rectangle.TOP_BORDER + Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            }
            else
            {
                cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.TOP_BORDER + Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            }

            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            cell.Colspan = 2;
            tablaDetalles.AddCell(cell);

            // Each foreign-trade row pairs a left-bordered label with a right-bordered value.
            // Together they continue the box sides opened by the title cell.
            if (xmlComprobante.GetElementsByTagName("comercioExterior").Count != 0)
            {
                cell = new PdfPCell(new Phrase("Comercio Exterior", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                // The value cell for comercioExterior is the fixed word EXPORTADOR. The element's
                // own text is not read.
                cell = new PdfPCell(new Phrase("EXPORTADOR", this.font8));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);
            }

            if (xmlComprobante.GetElementsByTagName("incoTermFactura").Count != 0)
            {
                cell = new PdfPCell(new Phrase("Inco Term Factura", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                // incoTermFactura and the other trade values print the text of their first
                // occurrence in the document.
                cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("incoTermFactura").Item(0).FirstChild.Value, this.font8));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);
            }

            if (xmlComprobante.GetElementsByTagName("lugarIncoTerm").Count != 0)
            {
                cell = new PdfPCell(new Phrase("Lugar Inco Term", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("lugarIncoTerm").Item(0).FirstChild.Value, this.font8));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);
            }

            if (xmlComprobante.GetElementsByTagName("puertoEmbarque").Count != 0)
            {
                cell = new PdfPCell(new Phrase("Puerto Embarque", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("puertoEmbarque").Item(0).FirstChild.Value, this.font8));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);
            }

            if (xmlComprobante.GetElementsByTagName("puertoDestino").Count != 0)
            {
                cell = new PdfPCell(new Phrase("Puerto Destino", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("puertoDestino").Item(0).FirstChild.Value, this.font8));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);
            }

            if (xmlComprobante.GetElementsByTagName("incoTermTotalSinImpuestos").Count != 0)
            {
                cell = new PdfPCell(new Phrase("Inco Term Total Sin Impuestos", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                cell = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("incoTermTotalSinImpuestos").Item(0).FirstChild.Value, this.font8));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);
            }

            // Rows follow the document order of campoAdicional across the whole XML.
            for (int i = 0; i < cc; i++)
            {
                System.Xml.XmlNode nodo = infoAdicional.Item(i);
                // The first attribute of campoAdicional is taken as the name, and the node's first
                // child as the value. A campoAdicional with no attribute or with empty text
                // throws.
                string name = nodo.Attributes.Item(0).FirstChild.Value;
                string value = nodo.FirstChild.Value;
                // The field whose name exactly equals "Condiciones de venta : " is not drawn here.
                // It is kept in pnombre/pvalor so CrearRide can print it under a factura. Because
                // of this, crearTablaInformacionAdicional must run before that check in CrearRide.
                if (name != "Condiciones de venta : ")
                {

                    cell = new PdfPCell(new Phrase(name, this.font8));
                    // The bottom border goes on row index cc-1. If that last field is the skipped
                    // one, the box is left without a bottom line.
                    if (i < cc - 1)
                    {
                        cell.Border = Rectangle.LEFT_BORDER;
                    }
                    else
                    {
                        cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.LEFT_BORDER;
                    }
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);

                    // The value cell mirrors the name cell's border choice, so the last row draws
                    // both halves of the bottom line.
                    cell = new PdfPCell(new Phrase(value, this.font8));
                    if (i < cc - 1)
                    {
                        cell.Border = Rectangle.RIGHT_BORDER;
                    }
                    else
                    {
                        cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.RIGHT_BORDER;
                    }
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);
                }
                else {
                    // If several fields carry this name, the last one wins, since each of them
                    // overwrites both fields.
                    this.pnombre = name;
                    this.pvalor = value;
                }
            }
            return tablaDetalles;
        }

        /// <summary>
        /// Builds the same box as crearTablaInformacionAdicional without the foreign-trade rows. It
        /// also sets pnombre/pvalor for the same field name.
        /// </summary>
        private PdfPTable crearTablaPeq(XmlDocument xmlComprobante)
        {

            PdfPTable tablaDetalles = new PdfPTable(2);
            tablaDetalles.WidthPercentage = 40;
            tablaDetalles.SpacingBefore = 30f;
            tablaDetalles.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] columnWidths = new float[] { 15f, 40f };
            tablaDetalles.SetWidths(columnWidths);

            XmlNodeList infoAdicional = xmlComprobante.GetElementsByTagName("campoAdicional");
            int cc = infoAdicional.Count;

            PdfPCell cell = new PdfPCell(new Phrase("Información Adicional", this.font8));
            if (cc > 0)
            {
                cell.Border = Rectangle.TOP_BORDER + Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            }
            else
            {
                cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.TOP_BORDER + Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            }

            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            cell.Colspan = 2;
            tablaDetalles.AddCell(cell);

            // The campoAdicional loop and the pnombre/pvalor capture behave as in
            // crearTablaInformacionAdicional. That includes leaving the box open when the last
            // field is the captured one.
            for (int i = 0; i < cc; i++)
            {
                System.Xml.XmlNode nodo = infoAdicional.Item(i);
                string name = nodo.Attributes.Item(0).FirstChild.Value;
                string value = nodo.FirstChild.Value;
                if (name != "Condiciones de venta : ")
                {
                    cell = new PdfPCell(new Phrase(name, this.font8));
                    if (i < cc - 1)
                    {
                        cell.Border = Rectangle.LEFT_BORDER;
                    }
                    else
                    {
                        cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.LEFT_BORDER;
                    }
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase(value, this.font8));
                    if (i < cc - 1)
                    {
                        cell.Border = Rectangle.RIGHT_BORDER;
                    }
                    else
                    {
                        cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.RIGHT_BORDER;
                    }
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);
                }
                else {
                    this.pnombre = name;
                    this.pvalor = value;
                }
            }
            return tablaDetalles;

        }

        /// <summary>
        /// The purchase settlement header is the supplier, an optional address and the date,
        /// followed by the same item rows as a factura.
        /// </summary>
        private PdfPTable crearTablaLiquidacionCompra(XmlDocument xmlComprobante)
        {
            // Supplier name, identification and issue date are required. direccionProveedor is
            // optional and is guarded by a Count check.
            string razonSocial = xmlComprobante.GetElementsByTagName("razonSocialProveedor").Item(0).FirstChild.Value;
            string identificacion = xmlComprobante.GetElementsByTagName("identificacionProveedor").Item(0).FirstChild.Value;
            string fecha = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;

            string direccion = "";
            if (xmlComprobante.GetElementsByTagName("direccionProveedor").Count != 0)
            {
                direccion = xmlComprobante.GetElementsByTagName("direccionProveedor").Item(0).FirstChild.Value;
            }

            // Seven columns with the factura's layout, except for a last width of 10, receive the
            // same crearDetalles rows.
            PdfPTable tablaDetalles = new PdfPTable(7);
            float[] columnWidths = new float[] { 10f, 10f, 6f, 40f, 10f, 10f, 10f };
            tablaDetalles.SetWidths(columnWidths);

            PdfPCell cell = new PdfPCell(new Phrase("Razón Social Proveedor:   " + razonSocial, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.TOP_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Identificación:  " + identificacion, this.font7));
            cell.Border = Rectangle.TOP_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Dirección:   " + direccion, this.font7));
            cell.Border = Rectangle.LEFT_BORDER + Rectangle.BOTTOM_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 10;
            cell.Colspan = 4;
            tablaDetalles.AddCell(cell);

            cell = new PdfPCell(new Phrase("Fecha Emisión:   " + fecha, this.font7));
            cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.RIGHT_BORDER;
            cell.Padding = 5;
            cell.PaddingLeft = 2;
            cell.Colspan = 3;
            tablaDetalles.AddCell(cell);

            crearDetalles(tablaDetalles, xmlComprobante);

            return tablaDetalles;
        }

        /// <summary>
        /// Lists each pago as Forma Pago, Total, and optional Plazo and Unidad Tiempo rows. Each
        /// pago ends with an empty two-cell spacer row, and the spacer after the last pago carries
        /// the bottom border.
        /// </summary>
        private PdfPTable crearTablaFormaPago(XmlDocument xmlComprobante)
        {
            // This is the same right-aligned, 40 percent two-column box as the information table.
            PdfPTable tablaDetalles = new PdfPTable(2);
            tablaDetalles.WidthPercentage = 40;
            tablaDetalles.SpacingBefore = 30f;
            tablaDetalles.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] columnWidths = new float[] { 15f, 40f };
            tablaDetalles.SetWidths(columnWidths);

            XmlNodeList pagos = xmlComprobante.GetElementsByTagName("pago");
            int cc = pagos.Count;

            // The title cell has no text. It only opens the box with a top border, or draws a
            // closed empty box when there are no pagos.
            PdfPCell cell = new PdfPCell(new Phrase("", this.font8));
            if (cc > 0)
            {
                cell.Border = Rectangle.TOP_BORDER + Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            }
            else
            {
                cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.TOP_BORDER + Rectangle.LEFT_BORDER + Rectangle.RIGHT_BORDER;
            }

            cell.Padding = 1;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            cell.Colspan = 2;
            tablaDetalles.AddCell(cell);

            for (int i = 0; i < cc; i++)
            {
                XmlElement element = (XmlElement)pagos.Item(i);

                // Each pago contributes two to four label/value rows plus one spacer row. Example:
                // a pago with formaPago "19", total 50.00 and no plazo gives Forma Pago TARJETA DE
                // CRÉDITO and Total 50.00, followed by the spacer.
                cell = new PdfPCell(new Phrase("Forma Pago", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                // Payment codes not listed in formaDePago are shown as an empty string.
                cell = new PdfPCell(new Phrase(formaDePago(element.GetElementsByTagName("formaPago").Item(0).FirstChild.Value), this.font7));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);


                cell = new PdfPCell(new Phrase("Total", this.font8));
                cell.Border = Rectangle.LEFT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                // formaPago and total are required inside each pago. plazo and unidadTiempo are
                // optional.
                cell = new PdfPCell(new Phrase(element.GetElementsByTagName("total").Item(0).FirstChild.Value, this.font7));
                cell.Border = Rectangle.RIGHT_BORDER;
                cell.Padding = 1;
                tablaDetalles.AddCell(cell);

                if (element.GetElementsByTagName("plazo").Count != 0)
                {
                    cell = new PdfPCell(new Phrase("Plazo", this.font8));
                    cell.Border = Rectangle.LEFT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("plazo").Item(0).FirstChild.Value, this.font7));
                    cell.Border = Rectangle.RIGHT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);
                }

                if (element.GetElementsByTagName("unidadTiempo").Count != 0)
                {
                    cell = new PdfPCell(new Phrase("Unidad Tiempo", this.font8));
                    cell.Border = Rectangle.LEFT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase(element.GetElementsByTagName("unidadTiempo").Item(0).FirstChild.Value, this.font7));
                    cell.Border = Rectangle.RIGHT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);
                }

                // i >= cc-1 holds only for the last pago, so the closing border is drawn exactly
                // once. When there are no pagos, the title cell above is already fully boxed.
                if (i >= cc - 1)
                {
                    cell = new PdfPCell(new Phrase("", this.font8));
                    cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.LEFT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase("", this.font8));
                    cell.Border = Rectangle.BOTTOM_BORDER + Rectangle.RIGHT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);
                }
                else
                {
                    cell = new PdfPCell(new Phrase("", this.font8));
                    cell.Border = Rectangle.LEFT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);

                    cell = new PdfPCell(new Phrase("", this.font8));
                    cell.Border = Rectangle.RIGHT_BORDER;
                    cell.Padding = 1;
                    tablaDetalles.AddCell(cell);
                }
            }
            return tablaDetalles;
        }

        /// <summary>
        /// Builds a Code 128 barcode of the access key with its text printed under the bars. Its
        /// width is stretched to 228 points while the bar height stays 20.
        /// </summary>
        private Image getBarcode(string claveAcceso, PdfWriter pdfw)
        {
            // The access key is copied into a builder so that one extra character can be appended
            // before it is encoded.
            StringBuilder sb = new StringBuilder(claveAcceso);
            sb.Append('Ê');
            Barcode128 code128 = new Barcode128();
            code128.Code = sb.ToString();
            // The bars are 20 points tall. The human-readable text uses 10-point Helvetica,
            // created with encoding Cp1257 and embedding set to true.
            code128.BarHeight = 20f;
            code128.Font = BaseFont.CreateFont("Helvetica", "Cp1257", true);
            code128.Size = 10f;
            Image img = code128.CreateImageWithBarcode(pdfw.DirectContent, null, null);

            img.ScaleAbsoluteWidth(228);
            return img;
        }

        /// <summary>
        /// Maps codDoc to the printed title. CrearRide branches on these exact strings, so renaming
        /// one here silently drops that document's body. Unknown codes give "", which prints only
        /// the header.
        /// </summary>
        private string tipoComprobante(string codDoc)
        {
            // The codes are compared as exact two-character strings, so "1" does not match "01".
            string tipo = "";
            if (codDoc == "01")
            {
                tipo = "FACTURA";
            }
            else if (codDoc == "04")
            {
                tipo = "NOTA DE CRÉDITO";
            }
            else if (codDoc == "05")
            {
                tipo = "NOTA DE DÉBITO";
            }
            else if (codDoc == "06")
            {
                tipo = "GUÍA DE REMISIÓN";
            }
            else if (codDoc == "07")
            {
                tipo = "COMPROBANTE DE RETENCIÓN";
            }
            else if (codDoc == "03")
            {
                tipo = "LIQUIDACIÓN DE COMPRA DE BIENES Y PRESTACIÓN DE SERVICIOS";
            }
            return tipo;
        }

        /// <summary>
        /// Maps the payment code to its printed name. Unlisted codes give "".
        /// </summary>
        private string formaDePago(string formaPago)
        {
            // Only exact string matches count. For example, "19" gives TARJETA DE CRÉDITO and "1"
            // gives "".
            string f = "";
            if (formaPago == "01")
            {
                f = "SIN UTILIZACION DEL SISTEMA FINANCIERO";
            }
            else if (formaPago == "15")
            {
                f = "COMPENSACIÓN DE DEUDAS";
            }
            else if (formaPago == "16")
            {
                f = "TARJETA DE DÉBITO";
            }
            else if (formaPago == "17")
            {
                f = "DINERO ELECTRÓNICO";
            }
            else if (formaPago == "18")
            {
                f = "TARJETA PREPAGO";
            }
            else if (formaPago == "19")
            {
                f = "TARJETA DE CRÉDITO";
            }
            else if (formaPago == "20")
            {
                f = "OTROS CON UTILIZACION DEL SISTEMA FINANCIERO";
            }
            else if (formaPago == "21")
            {
                f = "ENDOSO DE TÍTULOS";
            }
            return f;
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        private string infoSerie(string formaPago)
        {
            return formaPago;
        }
        /// <summary>
        /// Formats with two decimals and no thousands separators, then turns every comma into a
        /// point. Example: 1234.5 -&gt; "1234.50".
        /// </summary>
        static string formatDouble(double num)
        {
            // string.Format uses the current culture. On a machine whose decimal separator is a
            // comma, 1234.5 first formats as "1234,50", and the Replace turns that into "1234.50".
            return string.Format("{0:0.00}", num).Replace(",", ".");
        }
    }
}
