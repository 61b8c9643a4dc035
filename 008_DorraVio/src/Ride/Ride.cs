/*
 * Renders a voucher held in an XmlDocument as a PDF file. CrearRide reads the header fields, opens
 * a PdfWriter on a file named after the XML path, builds one outer two-column table and adds it to
 * the document in a single call. The label from tipoComprobante picks which private builders fill
 * the body. Each builder returns a PdfPTable that CrearRide wraps in cells, so call order is print
 * order. Builders share the constructor's fonts and totalDescuento, which crearDetalles adds to
 * and crearTablaResumenValores may print, so details are built before the summary. The writer
 * exists before getBarcode draws through it.
 */
using System;
using System.Text;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Globalization;

namespace DorraVio.Ride
{
    /// <summary>
    /// Each instance renders one voucher per CrearRide call. CrearRide drives the layout, and every
    /// other private member returns either a table or a text value for it, reading from the same
    /// XmlDocument it was given.
    /// </summary>
    public class Ride
    {
        /// <summary>
        /// Regular 7-point Helvetica. It is the face for nearly every value cell, the voucher
        /// number, the authorization number and the line-item grids.
        /// </summary>
        private iTextSharp.text.Font font7;
        /// <summary>
        /// Bold 8-point Helvetica. It is used for captions such as R.U.C. and CLAVE DE ACCESO, for
        /// the nombreComercial line, for the labels of the payment table, and for every cell of the
        /// tax summary and additional-information tables.
        /// </summary>
        private iTextSharp.text.Font font8;
        /// <summary>
        /// Bold 9-point Helvetica, used for just two texts: the voucher type heading and the
        /// issuer's razonSocial.
        /// </summary>
        private iTextSharp.text.Font font9;
        /// <summary>
        /// Running sum of every descuento that crearDetalles parses as an invariant-culture double.
        /// Only the constructor sets it to zero, so it keeps growing across detail tables built by
        /// the same instance. crearTablaResumenValores prints it, formatted, when the XML has no
        /// totalDescuento element.
        /// </summary>
        private double totalDescuento;

        /// <summary>
        /// Creates the three fonts once per instance so every table builder shares the same faces.
        /// Helvetica is one of the standard built-in PDF fonts, so FontFactory needs no font file
        /// for it.
        /// </summary>
        public Ride()
        {
            totalDescuento = 0.00;
            font7 = iTextSharp.text.FontFactory.GetFont(
                FontFactory.HELVETICA,
                 7,
                 iTextSharp.text.Font.NORMAL);

            font9 = iTextSharp.text.FontFactory.GetFont(
                FontFactory.HELVETICA,
                 9,
                 iTextSharp.text.Font.BOLD);

            font8 = iTextSharp.text.FontFactory.GetFont(
                FontFactory.HELVETICA,
                 8,
                iTextSharp.text.Font.BOLD);
        }

        // Helper method to get text from XML tags safely
        private static string GetTagValue(XmlDocument xml, string tagName, string defaultValue = "")
        {
            // A null document or an empty tag name short-circuits to the default, so header reads
            // do not throw for a missing argument.
            if (xml == null || string.IsNullOrEmpty(tagName)) return defaultValue;
            // GetElementsByTagName walks the whole tree in document order. The first element with
            // this name anywhere wins, including one nested deep inside another section of the
            // voucher.
            XmlNodeList nodeList = xml.GetElementsByTagName(tagName);
            if (nodeList == null || nodeList.Count == 0) return defaultValue;
            XmlNode node = nodeList.Item(0);
            // Only the first child node is read. For an element holding plain text, that child is
            // the text node. An empty element has no child and yields the default. When the first
            // child is itself an element, its Value is null, so the null-coalescing return also
            // falls back to the default.
            if (node == null || node.FirstChild == null) return defaultValue;
            string value = node.FirstChild.Value;
            return value ?? defaultValue;
        }

        /// <summary>
        /// Writes the PDF for one voucher. dirGuardarDoc is the voucher's XML path, reused for the
        /// output with its extension swapped. dirLogo is an image path that iTextSharp loads.
        /// numAutorizacion is printed as given. An empty fechaAutorizacion hides the
        /// authorization-date rows. A failure during building surfaces as an Exception wrapping the
        /// original, after it has been logged to the console.
        /// </summary>
        public void CrearRide(XmlDocument xmlComprobante, string numAutorizacion, string dirGuardarDoc, string dirLogo, string fechaAutorizacion)
        {
            try
            {
                // The null check throws inside the try, so callers do not see the
                // ArgumentNullException directly. The catch at the end logs it and rethrows it
                // wrapped as the InnerException of a plain Exception.
                if (xmlComprobante == null)
                {
                    throw new ArgumentNullException(nameof(xmlComprobante), "El XML del comprobante es nulo.");
                }

                //OBTENGO LOS DATOS PARA EL RIDE
                string ruc = GetTagValue(xmlComprobante, "ruc", "");
                // Header values go through GetTagValue with empty defaults, so a missing tag
                // prints as blank text. The type-specific builders below read their tags directly
                // and throw instead when a required one is absent.
                string estab = GetTagValue(xmlComprobante, "estab", "");
                string ptoEmi = GetTagValue(xmlComprobante, "ptoEmi", "");
                string secuencial = GetTagValue(xmlComprobante, "secuencial", "");
                // Joins the three parts with hyphens. Example: estab 001, ptoEmi 002 and
                // secuencial 000000123 give 001-002-000000123. If all three are missing, the
                // result is just two hyphens.
                string numComprobante = estab + "-" + ptoEmi + "-" + secuencial;

                string razonSocial = GetTagValue(xmlComprobante, "razonSocial", "");
                string claveAcceso = GetTagValue(xmlComprobante, "claveAcceso", "");

                string codDoc = GetTagValue(xmlComprobante, "codDoc", "");
                string tipoEmision = GetTagValue(xmlComprobante, "tipoEmision", "");
                string ambiente = GetTagValue(xmlComprobante, "ambiente", "");

                string nombreComercial = GetTagValue(xmlComprobante, "nombreComercial", "");
                string contribuyenteRimpe = GetTagValue(xmlComprobante, "contribuyenteRimpe", "");
                string agenteRetencion = GetTagValue(xmlComprobante, "agenteRetencion", "");
                // The label chosen here drives the branch chain further down by exact string
                // comparison. An unknown or missing codDoc gives an empty label and no branch
                // matches. The PDF then holds only the logo, the voucher box and the issuer block.
                string tipoComprobante = this.tipoComprobante(codDoc);

                string dir_matriz = GetTagValue(xmlComprobante, "dirMatriz", "");
                string dir_estab = GetTagValue(xmlComprobante, "dirEstablecimiento", "");
                string contrib_especial = GetTagValue(xmlComprobante, "contribuyenteEspecial", "");
                string obligado_contabilidad = GetTagValue(xmlComprobante, "obligadoContabilidad", "");

                Document document = new Document();

                // Every occurrence of .xml in the path is replaced. Example: out/0001.xml becomes
                // out/0001.pdf. A path without .xml is used unchanged, and FileMode.Create then
                // truncates that same file if it already exists.
                dirGuardarDoc = dirGuardarDoc.Replace(".xml", ".pdf");
                // The stream is opened before any table is built, so a failure in a builder still
                // leaves a created or truncated file at this path. The using block disposes the
                // stream on both the normal path and the exception path.
                using (var fs = new System.IO.FileStream(dirGuardarDoc, System.IO.FileMode.Create))
                {
                    if (document == null) throw new Exception("Error: 'documento' es nulo en Ride.cs antes de GetInstance.");
                    if (fs == null) throw new Exception("Error: 'fs' es nulo en Ride.cs antes de GetInstance.");

                    // The writer must be bound to the document before Open. It is also passed to
                    // getBarcode, whose image is rendered through this writer's direct content.
                    PdfWriter writerGetInstance = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fs);
                    if (writerGetInstance == null) throw new Exception("Error: PdfWriter.GetInstance en Ride.cs retornó nulo.");
                    
                    // The document is opened before any content is added. Nothing reaches the page
                    // until the single Add near the end of the method.
                    document.Open();
                    
                    //AGREGAR IMAGEN 128X80
                    iTextSharp.text.Image imagen = iTextSharp.text.Image.GetInstance(dirLogo);
                    // Logo height defaults to 80 points, and two specific ruc values override it.
                    // The scaling call below fixes the width at 100, so the logo's aspect ratio is
                    // not kept.
                    int altoImg = 80; //80 VALOR POR DEFAULT
                    if (ruc == "1391937184001") { altoImg = 70; }
                    if (ruc == "0992143738001") { altoImg = 120; }

                    imagen.ScaleAbsolute(100, altoImg);


                    // Outer layout grid with two columns, filled left to right. The logo cell
                    // takes row one, column one. The voucher box has Rowspan 2 and holds column
                    // two for rows one and two, so the issuer block drops into row two, column
                    // one. Later cells use Colspan 2 or come in pairs, because iTextSharp does not
                    // render a final row that is only half filled.
                    PdfPTable tableCompEncabezado = new PdfPTable(2);

                    // The outer table spans 90 percent of the width between the page margins.
                    tableCompEncabezado.WidthPercentage = 90;

                    // DefaultCell only shapes cells the table creates itself, as when a PdfPTable
                    // or a string is passed to AddCell. The pairs of tables added directly below
                    // therefore sit without borders, while explicit PdfPCell objects keep their
                    // own settings.
                    tableCompEncabezado.DefaultCell.Border = 0;
                    PdfPCell cellCompEncabezado = new PdfPCell(imagen);
                    cellCompEncabezado.Padding = 10;
                    cellCompEncabezado.HorizontalAlignment = 1;
                    cellCompEncabezado.Border = 0;
                    tableCompEncabezado.AddCell(cellCompEncabezado);

                    // Single-column stack forming the right-hand voucher box. It holds the RUC,
                    // type, number, authorization data, environment, emission and the barcode, one
                    // row each, in insertion order.
                    PdfPTable tablaComprobante = new PdfPTable(1);

                    // Left padding alternates between 10 for captions and 15 for values, so each
                    // value appears indented under its caption.
                    PdfPCell celda1Encabezado = new PdfPCell(new Phrase("R.U.C.: " + ruc, font8));

                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 10;
                    celda1Encabezado.Border = 0;
                    tablaComprobante.AddCell(celda1Encabezado);

                    celda1Encabezado = new PdfPCell(new Phrase(tipoComprobante, font9));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 10;
                    tablaComprobante.AddCell(celda1Encabezado);

                    celda1Encabezado = new PdfPCell(new Phrase("No.  " + numComprobante, font7));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 15;
                    tablaComprobante.AddCell(celda1Encabezado);

                    celda1Encabezado = new PdfPCell(new Phrase("NUMERO DE AUTORIZACION", font8));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 10;
                    tablaComprobante.AddCell(celda1Encabezado);

                    celda1Encabezado = new PdfPCell(new Phrase(numAutorizacion, font7));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 15;
                    tablaComprobante.AddCell(celda1Encabezado);

                    // The two authorization-date rows appear only for a non-empty argument. Every
                    // T in the value becomes a space, so a timestamp written with a T between date
                    // and time prints with a space there instead.
                    if(fechaAutorizacion != "")
                    {
                        celda1Encabezado = new PdfPCell(new Phrase("FECHA Y HORA DE AUTORIZACION", font8));
                        celda1Encabezado.Border = 0;
                        celda1Encabezado.Padding = 5;
                        celda1Encabezado.PaddingLeft = 10;
                        tablaComprobante.AddCell(celda1Encabezado);

                        string fechaAutorizacionFormato = fechaAutorizacion.Replace("T", " ");
                        celda1Encabezado = new PdfPCell(new Phrase(fechaAutorizacionFormato, font7));
                        celda1Encabezado.Border = 0;
                        celda1Encabezado.Padding = 5;
                        celda1Encabezado.PaddingLeft = 15;
                        tablaComprobante.AddCell(celda1Encabezado);
                    }

                    // Only the exact text 1 prints PRUEBA. Any other value, including the empty
                    // text from a missing ambiente tag, prints PRODUCCION.
                    celda1Encabezado = new PdfPCell(new Phrase("AMBIENTE: " + (ambiente == "1" ? "PRUEBA" : "PRODUCCION"), font8));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 10;
                    tablaComprobante.AddCell(celda1Encabezado);

                    // This line is fixed text and does not change with any value in the XML.
                    celda1Encabezado = new PdfPCell(new Phrase("EMISION: NORMAL", font8));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 10;
                    tablaComprobante.AddCell(celda1Encabezado);

                    celda1Encabezado = new PdfPCell(new Phrase("CLAVE DE ACCESO", font8));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 5;
                    celda1Encabezado.PaddingLeft = 10;
                    celda1Encabezado.HorizontalAlignment = 1;
                    tablaComprobante.AddCell(celda1Encabezado);

                    // The barcode image sits in its own borderless cell with padding 2 as the last
                    // row of the voucher box, under the centered CLAVE DE ACCESO caption.
                    celda1Encabezado = new PdfPCell(this.getBarcode(claveAcceso, writerGetInstance));
                    celda1Encabezado.Border = 0;
                    celda1Encabezado.Padding = 2;
                    tablaComprobante.AddCell(celda1Encabezado);

                    PdfPCell cellTienda = new PdfPCell(tablaComprobante);
                    // Rowspan 2 lets this box run down beside both the logo and the issuer block,
                    // so the first two grid rows are complete with just three cells.
                    cellTienda.Rowspan = 2;
                    cellTienda.Padding = 2;
                    cellTienda.Border = 0;
                    // SpecialRoundedCell is attached as the cell event, which iTextSharp invokes
                    // when it draws this cell. The cell's own border is switched off.
                    cellTienda.CellEvent = new SpecialRoundedCell();


                    tableCompEncabezado.AddCell(cellTienda);

                    // Issuer block: razonSocial in the larger bold face, then the trade name, both
                    // addresses and the optional tax-status lines, each as a borderless row.
                    PdfPTable tableCompRucCliente = new PdfPTable(1);

                    //RECEPTOR
                    PdfPCell celda1tableCompRucCliente = new PdfPCell(new Phrase(razonSocial, font9));
                    celda1tableCompRucCliente.Border = 0;
                    celda1tableCompRucCliente.Padding = 5;
                    celda1tableCompRucCliente.PaddingLeft = 10;
                    tableCompRucCliente.AddCell(celda1tableCompRucCliente);

                    celda1tableCompRucCliente = new PdfPCell(new Phrase(nombreComercial, font8));
                    celda1tableCompRucCliente.Border = 0;
                    celda1tableCompRucCliente.Padding = 5;
                    celda1tableCompRucCliente.PaddingLeft = 10;
                    tableCompRucCliente.AddCell(celda1tableCompRucCliente);

                    celda1tableCompRucCliente = new PdfPCell(new Phrase("Dirección Matriz: " + dir_matriz, font7));
                    celda1tableCompRucCliente.Border = 0;
                    celda1tableCompRucCliente.Padding = 5;
                    celda1tableCompRucCliente.PaddingLeft = 10;
                    tableCompRucCliente.AddCell(celda1tableCompRucCliente);

                    celda1tableCompRucCliente = new PdfPCell(new Phrase("Dirección Establecimiento: " + dir_estab, font7));
                    celda1tableCompRucCliente.Border = 0;
                    celda1tableCompRucCliente.Padding = 5;
                    celda1tableCompRucCliente.PaddingLeft = 10;
                    tableCompRucCliente.AddCell(celda1tableCompRucCliente);

                    // Optional issuer rows appear only when their tag held text. GetTagValue
                    // returns an empty string for a missing or empty tag, so such rows are simply
                    // left out.
                    if (contrib_especial != "")
                    {
                        celda1tableCompRucCliente = new PdfPCell(new Phrase("Contribuyente Especial Nro: " + contrib_especial, font7));
                        celda1tableCompRucCliente.Border = 0;
                        celda1tableCompRucCliente.Padding = 5;
                        celda1tableCompRucCliente.PaddingLeft = 10;
                        tableCompRucCliente.AddCell(celda1tableCompRucCliente);
                    }

                    if (obligado_contabilidad != "")
                    {
                        celda1tableCompRucCliente = new PdfPCell(new Phrase("OBLIGADO A LLEVAR CONTABILIDAD: " + obligado_contabilidad, font7));
                        celda1tableCompRucCliente.Border = 0;
                        celda1tableCompRucCliente.Padding = 5;
                        celda1tableCompRucCliente.PaddingLeft = 10;
                        tableCompRucCliente.AddCell(celda1tableCompRucCliente);
                    }

                    // The same RIMPE line is added again below, so a non-empty contribuyenteRimpe
                    // appears twice.
                    if (contribuyenteRimpe != "")
                    {
                        celda1tableCompRucCliente = new PdfPCell(new Phrase(contribuyenteRimpe ?? "", font7));
                        celda1tableCompRucCliente.Border = 0;
                        celda1tableCompRucCliente.Padding = 5;
                        celda1tableCompRucCliente.PaddingLeft = 10;
                        tableCompRucCliente.AddCell(celda1tableCompRucCliente);
                    }


                    if (agenteRetencion != "")
                    {
                        celda1tableCompRucCliente = new PdfPCell(new Phrase("Agente de retención Resolución No.: " + agenteRetencion, font7));
                        celda1tableCompRucCliente.Border = 0;
                        celda1tableCompRucCliente.Padding = 5;
                        celda1tableCompRucCliente.PaddingLeft = 10;
                        tableCompRucCliente.AddCell(celda1tableCompRucCliente);
                    }


                    if (contribuyenteRimpe != "")
                    {
                        celda1tableCompRucCliente = new PdfPCell(new Phrase(contribuyenteRimpe ?? "", font7));
                        celda1tableCompRucCliente.Border = 0;
                        celda1tableCompRucCliente.Padding = 5;
                        celda1tableCompRucCliente.PaddingLeft = 10;
                        tableCompRucCliente.AddCell(celda1tableCompRucCliente);
                    }

                    // Because of the Rowspan above, this cell is placed in row two, column one,
                    // under the logo.
                    PdfPCell cellCliente = new PdfPCell(tableCompRucCliente);
                    cellCliente.Padding = 2;
                    cellCliente.Border = 0;
                    cellCliente.CellEvent = new SpecialRoundedCell();
                    tableCompEncabezado.AddCell(cellCliente);

                    // Each branch compares against the exact label text from tipoComprobante,
                    // accents included, so changing a label in only one place stops its branch
                    // from matching. Every full-width cell sets Colspan 2. The
                    // additional-information and summary tables are added bare and share one row,
                    // left and right.
                    if (tipoComprobante == "FACTURA")
                    {
                        // crearTablaFactura appends the line items through crearDetalles, which
                        // adds to totalDescuento. It runs before crearTablaResumenValores below,
                        // which may print that sum, so this order matters.
                        PdfPCell cell = new PdfPCell(crearTablaFactura(xmlComprobante));

                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);

                        // Added as bare tables, these two take one column each: additional
                        // information on the left and the tax summary on the right, filling one
                        // complete grid row.
                        tableCompEncabezado.AddCell(this.crearTablaInformacionAdicional(xmlComprobante));
                        tableCompEncabezado.AddCell(this.crearTablaResumenValores(xmlComprobante));

                        //GREGAMOS FORMA DE PAGO
                        cell = new PdfPCell(this.crearTablaFormaPago(xmlComprobante));

                        // The payment table goes in its own full-width row with 10 points of space
                        // above it.
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);
                    }
                    else if (tipoComprobante == "LIQUIDACIÓN DE COMPRA DE BIENES Y PRESTACIÓN DE SERVICIOS")
                    {
                        // Same four blocks as the invoice branch, with the supplier block from
                        // crearTablaLiquidacionCompra in place of the buyer block. It also runs
                        // crearDetalles before the summary.
                        PdfPCell cell = new PdfPCell(this.crearTablaLiquidacionCompra(xmlComprobante));

                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);

                        tableCompEncabezado.AddCell(this.crearTablaInformacionAdicional(xmlComprobante));
                        tableCompEncabezado.AddCell(this.crearTablaResumenValores(xmlComprobante));

                        //GREGAMOS FORMA DE PAGO
                        cell = new PdfPCell(this.crearTablaFormaPago(xmlComprobante));

                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);
                    }
                    else if (tipoComprobante == "NOTA DE CRÉDITO")
                    {
                        // Credit notes get the buyer and modified-voucher block with line items,
                        // then the additional-information and summary pair. There is no payment
                        // table.
                        PdfPCell cell = new PdfPCell(this.crearTablaNotaCredito(xmlComprobante));

                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);

                        tableCompEncabezado.AddCell(this.crearTablaInformacionAdicional(xmlComprobante));
                        tableCompEncabezado.AddCell(this.crearTablaResumenValores(xmlComprobante));
                    }
                    else if (tipoComprobante == "NOTA DE DÉBITO")
                    {
                        // Debit notes list reasons and amounts instead of line items.
                        // crearDetalles does not run, so totalDescuento is not changed on this
                        // path.
                        PdfPCell cell = new PdfPCell(this.crearTablaNotaDebito(xmlComprobante));

                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);

                        tableCompEncabezado.AddCell(this.crearTablaInformacionAdicional(xmlComprobante));
                        tableCompEncabezado.AddCell(this.crearTablaResumenValores(xmlComprobante));
                    }
                    else if (tipoComprobante == "GUÍA DE REMISIÓN")
                    {
                        // Remission guides print the carrier block, one block per destinatario,
                        // overflow tables for the first destinatario, then additional information
                        // and a signature box. There is no tax summary on this path.
                        PdfPCell cell = new PdfPCell(this.crearTablaGuiaRemision(xmlComprobante));

                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        cell.Border = 0;
                        tableCompEncabezado.AddCell(cell);

                        // Each destinatario gets its own block listing its first 13 detalle lines.
                        // The loop below renders the remaining lines of the first destinatario 13
                        // at a time.
                        XmlNodeList destinatarios = xmlComprobante.GetElementsByTagName("destinatario");
                        XmlNodeList destinatariosAux = xmlComprobante.GetElementsByTagName("destinatario");
                        // hmtl_count first holds the number of destinatario elements. Further down
                        // it is reused as the count of detalle lines still to print.
                        int hmtl_count = destinatarios.Count;

                        for (int i = 0; i < hmtl_count; i++)
                        {
                            // Each destinatario's block from crearDestinatarioGuiaRemision becomes
                            // its own full-width cell, in document order.
                            XmlElement element = (XmlElement)destinatarios.Item(i);
                            cell = new PdfPCell(this.crearDestinatarioGuiaRemision(element));

                            cell.Border = 0;
                            cell.Padding = 2;
                            cell.PaddingTop = 10;
                            cell.Colspan = 2;
                            tableCompEncabezado.AddCell(cell);
                        }

                        // Counts the detalle of the first destinatario. Example: with 30 lines,
                        // hmtl_count starts at 17 and the loop runs twice, calling CrearTablaGuia
                        // with 26 and then 39.
                        XmlNodeList detallesGuia = destinatariosAux.Count > 0 ? ((XmlElement)destinatariosAux.Item(0)).GetElementsByTagName("detalle") : xmlComprobante.GetElementsByTagName("detalle");
                        int detallesLength = detallesGuia.Count;
                        hmtl_count = detallesLength - 13;
                        // paginas is the end row of each extra table.
                        int paginas = 13;

                        //1ERA PAGINA (13 REGISTROS)
                        if (hmtl_count > 0)
                        {
                            while (hmtl_count > 0)
                            {
                                paginas = paginas + 13;

                                cell = new PdfPCell(this.CrearTablaGuia((XmlElement)destinatariosAux.Item(0), paginas));

                                cell.Border = 0;
                                cell.Padding = 2;
                                cell.PaddingTop = 10;
                                cell.Colspan = 2;
                                tableCompEncabezado.AddCell(cell);

                                detallesLength = detallesLength - 13;
                                hmtl_count = hmtl_count - 13;
                            }
                        }


                        // Padding of 90 on each side narrows the full-width cell, so the
                        // additional-information table sits centered under the blocks.
                        PdfPCell infoAdicional_cell = new PdfPCell(this.crearTablaInformacionAdicional(xmlComprobante));
                        infoAdicional_cell.Border = 0;
                        infoAdicional_cell.PaddingBottom = 10;

                        infoAdicional_cell.PaddingLeft = 90;
                        infoAdicional_cell.PaddingRight = 90;

                        infoAdicional_cell.Colspan = 2;
                        tableCompEncabezado.AddCell(infoAdicional_cell);

                        // No Border is set, so this cell keeps the default full box of a PdfPCell,
                        // which frames the signature area. It spans both columns.
                        PdfPCell recibido_por_cell = new PdfPCell(new Phrase("Recibido por: \n Solo firme si ha recibido TODOS los productos y en las cantidades especificadas en el documento.", font7));
                        recibido_por_cell.PaddingBottom = 10;
                        recibido_por_cell.HorizontalAlignment = 1;
                        recibido_por_cell.Colspan = 2;
                        tableCompEncabezado.AddCell(recibido_por_cell);
                    }
                    else if (tipoComprobante == "COMPROBANTE DE RETENCIÓN")
                    {
                        // Withholding vouchers show the retained subject's block, the tax rows and
                        // additional information. There is no tax summary or payment table on this
                        // path.
                        PdfPCell cell = new PdfPCell(this.crearTablaComprobanteRetencion(xmlComprobante));

                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        tableCompEncabezado.AddCell(cell);

                        cell = new PdfPCell(this.crearTablaImpuestosComprobanteRetencion(xmlComprobante));
                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        tableCompEncabezado.AddCell(cell);

                        PdfPCell infoAdicional_cell = new PdfPCell(crearTablaInformacionAdicional(xmlComprobante));
                        infoAdicional_cell.Border = 0;
                        infoAdicional_cell.PaddingBottom = 10;

                        infoAdicional_cell.PaddingLeft = 90;
                        infoAdicional_cell.PaddingRight = 90;

                        infoAdicional_cell.Colspan = 2;
                        tableCompEncabezado.AddCell(infoAdicional_cell);
                    }
                    //COMPROBANTE DE RETENCIÓN 2.0.0
                    else if (tipoComprobante == "COMPROBANTE DE RETENCIÓN 2.0.0")
                    {
                        // Lays out the same three blocks, in the same order, as the branch above.
                        PdfPCell cell = new PdfPCell(this.crearTablaComprobanteRetencion(xmlComprobante));

                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        tableCompEncabezado.AddCell(cell);

                        cell = new PdfPCell(this.crearTablaImpuestosComprobanteRetencion(xmlComprobante));
                        cell.Border = 0;
                        cell.Padding = 2;
                        cell.PaddingTop = 10;
                        cell.Colspan = 2;
                        tableCompEncabezado.AddCell(cell);

                        PdfPCell infoAdicional_cell = new PdfPCell(crearTablaInformacionAdicional(xmlComprobante));
                        infoAdicional_cell.Border = 0;
                        infoAdicional_cell.PaddingBottom = 10;

                        infoAdicional_cell.PaddingLeft = 90;
                        infoAdicional_cell.PaddingRight = 90;

                        
                        infoAdicional_cell.Colspan = 2;
                        tableCompEncabezado.AddCell(infoAdicional_cell);
                    }

                    try
                    {
                        // The whole page content is this one outer table, added in a single call
                        // after every builder has run. iTextSharp splits it across pages by rows
                        // when it is taller than a page.
                        document.Add(tableCompEncabezado);
                        // Close finishes the PDF structure and flushes it before the using block
                        // disposes the stream.
                        document.Close();
                    }
                    catch (Exception ex)
                    {
                        // An exception from Add or Close is caught here and not rethrown. In that
                        // case CrearRide returns normally and the outer catch does not run.
                        ex.GetBaseException();
                    }
                }
            }
            catch (Exception exception)
            {
                // Every other failure, including missing tags read by the builders, is written to
                // the console with its stack trace. It is then rethrown with the original as
                // InnerException and its message appended to a fixed prefix.
                Console.Out.WriteLine("Error en CrearRide: " + exception.Message);
                Console.Out.WriteLine(exception.StackTrace);
                throw new Exception("Error generando el RIDE: " + exception.Message, exception);
            }
        }

        //INICIO IMPUESTOS COMPROBANTE RETENCION
        private PdfPTable crearTablaImpuestosComprobanteRetencion(XmlDocument xmlComprobante)
        {
            // Eight relative column widths summing to 92. Example: the base column gets 18/92,
            // about 19.6 percent of the table width. Every data row below must add exactly eight
            // cells to stay aligned with these headers.
            PdfPTable tabla = new PdfPTable(8);
            float[] medidaCeldasImpuestos = new float[]{ 14, 11, 10, 18, 8, 10, 11, 10 };
            tabla.SetWidths(medidaCeldasImpuestos);
            PdfPCell celda;
            
            celda = new PdfPCell(new Phrase("Número Factura", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Fecha Emisión", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Ejercicio Fiscal", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Base Imponible para la Retención", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Impuesto", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Cod Retención", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Porcentaje Retención", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            celda = new PdfPCell(new Phrase("Valor Retenido", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tabla.AddCell(celda);

            // One row per impuesto element. The supporting document number and issue date are read
            // per element, the date from the document's first occurrence when the element has
            // none. periodoFiscal is taken from the document, so every row shows the same period.
            XmlNodeList list = xmlComprobante.GetElementsByTagName("impuesto");
            int length = list.Count;

            for (int i = 0; i < length; i++)
            {
                XmlElement element = (XmlElement)list.Item(i);
                // numDocSustento is optional per impuesto and prints blank when absent.
                // baseImponible, codigo, porcentajeRetener, codigoRetencion and valorRetenido are
                // read without checks, so a missing one throws and ends the whole RIDE through
                // CrearRide's catch.
                string codigo = element.GetElementsByTagName("numDocSustento").Count > 0 ? element.GetElementsByTagName("numDocSustento").Item(0).FirstChild.Value : "";

                celda = new PdfPCell(new Phrase(codigo, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                string fechaEmision = element.GetElementsByTagName("fechaEmisionDocSustento").Count > 0 ? element.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value : xmlComprobante.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value;

                celda = new PdfPCell(new Phrase(fechaEmision, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                string periodoFiscal = xmlComprobante.GetElementsByTagName("periodoFiscal").Item(0).FirstChild.Value;

                celda = new PdfPCell(new Phrase(periodoFiscal, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                string baseImponible = element.GetElementsByTagName("baseImponible").Item(0).FirstChild.Value;

                celda = new PdfPCell(new Phrase(baseImponible, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                // Codes 1 and 2 map to RENTA and IVA. Any other value, including an empty one, is
                // labelled ISD.
                string codigoBaseIm = element.GetElementsByTagName("codigo").Item(0).FirstChild.Value;
                string variableDescripcionCodigoBaseIm = "";

                if (codigoBaseIm == "1")
                {
                    variableDescripcionCodigoBaseIm = "RENTA";
                }
                else if (codigoBaseIm == "2")
                {
                    variableDescripcionCodigoBaseIm = "IVA";
                }
                else
                {
                    variableDescripcionCodigoBaseIm = "ISD";
                }

                celda = new PdfPCell(new Phrase(variableDescripcionCodigoBaseIm, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                if (variableDescripcionCodigoBaseIm == "IVA" && Convert.ToDouble(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value.ToString()) == 30)
                {
                    string porcentajeIVA30 = element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value;

                    celda = new PdfPCell(new Phrase(porcentajeIVA30, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell("725");
                }
                else if (variableDescripcionCodigoBaseIm == "IVA" && Convert.ToDouble(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value.ToString()) == 70)
                {
                    string porcentajeIVA70 = element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value;

                    celda = new PdfPCell(new Phrase(porcentajeIVA70, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell("729");
                }
                else if (variableDescripcionCodigoBaseIm == "IVA" && Convert.ToDouble(element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value.ToString()) == 100)
                {
                    string porcentajeIVA100 = element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value;

                    celda = new PdfPCell(new Phrase(porcentajeIVA100, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell("731");
                }
                else
                {
                    string porcentajeOtros = element.GetElementsByTagName("codigoRetencion").Item(0).FirstChild.Value;

                    celda = new PdfPCell(new Phrase(porcentajeOtros, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell(celda);
                }



                // The percentage and the retained value print as the XML text, with no formatting
                // or rounding.
                string porcentajeRetener = element.GetElementsByTagName("porcentajeRetener").Item(0).FirstChild.Value;

                celda = new PdfPCell(new Phrase(porcentajeRetener, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                string valorRetenido = element.GetElementsByTagName("valorRetenido").Item(0).FirstChild.Value;

                celda = new PdfPCell(new Phrase(valorRetenido, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

            }

            return tabla;
        }



        /// <summary>
        /// Renders detalle rows from index vCantidad - 13 up to vCantidad - 1 of this element's
        /// detalles, stopping at its last row. The table has 4 + detAdicional columns, with one
        /// header per detAdicional between Descripción and Código Principal.
        /// </summary>
        private PdfPTable CrearTablaGuia(XmlElement element, int vCantidad)
        {
            try
            {
                // The grid is wrapped in a one-column table whose single cell draws left, right
                // and bottom borders. Each further batch of lines therefore reads as a
                // continuation of the box above it.
                PdfPTable tablaDocGuia = new PdfPTable(1);

                XmlNodeList detalles = element.GetElementsByTagName("detalle");
                XmlNodeList detallesAdic = element.GetElementsByTagName("detAdicional");

                // lar counts every detAdicional under the whole destinatario, not under one
                // detalle, and the grid gets one column per such element. Example: two detalles
                // with one detAdicional each give 6 columns. Each row fills its own extra column
                // and leaves the other one blank.
                int lar = detallesAdic.Count;

                PdfPTable tabla = new PdfPTable(lar + 4);

                PdfPCell cell = new PdfPCell();

                var celda = new PdfPCell(new Phrase("Cantidad", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                celda = new PdfPCell(new Phrase("Descripción", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                for (int i = 0; i < lar; i++)
                {
                    // The header text is the first attribute of each detAdicional. For an element
                    // written with nombre before valor, that attribute is nombre.
                    celda = new PdfPCell(new Phrase(detallesAdic.Item(i).Attributes.Item(0).FirstChild.Value, font7));
                    celda.Padding = 1;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell(celda);
                }

                celda = new PdfPCell(new Phrase("Código Principal", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);

                celda = new PdfPCell(new Phrase("Código Auxiliar", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tabla.AddCell(celda);




                for (int j = vCantidad - 13; j < vCantidad && j < detalles.Count; j++)
                {

                    XmlElement element2 = (XmlElement)detalles.Item(j);

                    // cantidad, descripcion and codigoInterno are required on each detalle. A
                    // missing one throws, and the catch below turns that into a null result.
                    celda = new PdfPCell(new Phrase(element2.GetElementsByTagName("cantidad").Item(0).FirstChild.Value, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell(celda);

                    celda = new PdfPCell(new Phrase(element2.GetElementsByTagName("descripcion").Item(0).FirstChild.Value, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell(celda);


                    int n = detallesAdic.Count;

                    for (int i = 0; i < n; i++)
                    {
                        XmlNode element1 = detallesAdic.Item(i);

                        // Reads the second attribute, the value, of each detAdicional of this row,
                        // the same way as the first-page table does.
                        String detallesA = element1.ParentNode.ParentNode == element2 ? element1.Attributes.Item(1).FirstChild.Value : "";

                        celda = new PdfPCell(new Phrase(detallesA, font7));
                        celda.Padding = 1;
                        celda.HorizontalAlignment = 1;
                        tabla.AddCell(celda);
                    }

                    celda = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoInterno").Item(0).FirstChild.Value, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell(celda);

                    // codigoAdicional is optional and prints blank when absent.
                    if (element2.GetElementsByTagName("codigoAdicional").Count != 0)
                    {
                        celda = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoAdicional").Item(0).FirstChild.Value, font7));
                    }
                    else
                    {
                        celda = new PdfPCell(new Phrase("", font7));
                    }
                    celda.Padding = 2;
                    celda.HorizontalAlignment = 1;
                    tabla.AddCell(celda);



                }




                //add pdfptable "table" to cell   
                cell = new PdfPCell(tabla);
                cell.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                // Padding of 40 on the sides indents the grid inside its box.
                cell.Padding = 10;
                cell.PaddingLeft = 40;
                cell.PaddingRight = 40;
                tablaDocGuia.AddCell(cell);

                return tablaDocGuia;
            }
            catch (Exception ex)
            {
                // Any failure while building returns null instead of a table, and the exception is
                // not passed on.
                ex.GetBaseException();
                return null;
            }
        }


        /// <summary>
        /// Builds one destinatario block as labelled text rows in a single column with left and
        /// right borders, the first row also with a top border. A detail grid follows in a cell
        /// with a bottom border, so together they draw one closed box. The grid lists at most the
        /// first 13 detalle lines.
        /// </summary>
        private PdfPTable crearDestinatarioGuiaRemision(XmlElement element)
        {
            PdfPTable tablaDocReceptor = new PdfPTable(1);

            // The supporting-document row prints the fixed word FACTURA whenever codDocSustento
            // exists, whatever its value. Without it, the labels are replaced by spaces and only
            // the number and date appear, each one only if present.
            PdfPCell celda = new PdfPCell(new Phrase((element.GetElementsByTagName("codDocSustento").Count > 0 ? "Comprobante de Venta:   " : "                   ") + (element.GetElementsByTagName("codDocSustento").Count > 0 ? "FACTURA" : "") + "              " + (element.GetElementsByTagName("numDocSustento").Count > 0 ? element.GetElementsByTagName("numDocSustento").Item(0).FirstChild.Value : "") + (element.GetElementsByTagName("codDocSustento").Count > 0 ? "              Fecha Emisión:           " : "") + (element.GetElementsByTagName("fechaEmisionDocSustento").Count > 0 ? element.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value : ""), font7));

            celda.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 5;
            celda.PaddingLeft = 10;
            tablaDocReceptor.AddCell(celda);

            celda = new PdfPCell(new Phrase("Número Autorización:                         " + (element.GetElementsByTagName("numAutDocSustento").Count > 0 ? element.GetElementsByTagName("numAutDocSustento").Item(0).FirstChild.Value : ""), font7));
            celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 5;
            celda.PaddingLeft = 10;
            tablaDocReceptor.AddCell(celda);

            // motivoTraslado, dirDestinatario, identificacionDestinatario and
            // razonSocialDestinatario are read without checks. A missing one throws and aborts the
            // RIDE through CrearRide's catch.
            celda = new PdfPCell(new Phrase("Motivo Traslado:                                 " + element.GetElementsByTagName("motivoTraslado").Item(0).FirstChild.Value, font7));
            celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 5;
            celda.PaddingLeft = 10;
            tablaDocReceptor.AddCell(celda);

            celda = new PdfPCell(new Phrase("Destino(Punto de Llegada):                " + element.GetElementsByTagName("dirDestinatario").Item(0).FirstChild.Value, font7));
            celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 5;
            celda.PaddingLeft = 10;
            tablaDocReceptor.AddCell(celda);

            celda = new PdfPCell(new Phrase("Identificación(Destinatario):                " + element.GetElementsByTagName("identificacionDestinatario").Item(0).FirstChild.Value, font7));
            celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 5;
            celda.PaddingLeft = 10;
            tablaDocReceptor.AddCell(celda);

            celda = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + element.GetElementsByTagName("razonSocialDestinatario").Item(0).FirstChild.Value, font7));
            celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 5;
            celda.PaddingLeft = 10;
            tablaDocReceptor.AddCell(celda);

            // docAduaneroUnico, codEstabDestino and ruta each add a row only when present.
            if (element.GetElementsByTagName("docAduaneroUnico").Count > 0)
            {
                celda = new PdfPCell(new Phrase("Documento Aduanero:                        " + element.GetElementsByTagName("docAduaneroUnico").Item(0).FirstChild.Value, font7));
                celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                celda.Padding = 5;
                celda.PaddingLeft = 10;
                tablaDocReceptor.AddCell(celda);
            }

            if (element.GetElementsByTagName("codEstabDestino").Count > 0)
            {
                celda = new PdfPCell(new Phrase("Codigo Establecimiento Destino:        " + element.GetElementsByTagName("codEstabDestino").Item(0).FirstChild.Value, font7));
                celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                celda.Padding = 5;
                celda.PaddingLeft = 10;
                tablaDocReceptor.AddCell(celda);
            }

            if (element.GetElementsByTagName("ruta").Count > 0)
            {
                celda = new PdfPCell(new Phrase("Ruta:                                                   " + element.GetElementsByTagName("ruta").Item(0).FirstChild.Value, font7));
                celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                celda.Padding = 5;
                celda.PaddingLeft = 10;
                tablaDocReceptor.AddCell(celda);
            }

            //TABLA DE DETALLES


            XmlNodeList detallesAdic = element.GetElementsByTagName("detAdicional");

            int lar = detallesAdic.Count;

            // The grid has four fixed columns plus one per detAdicional in this destinatario, each
            // headed by its element's first attribute. This is the same column rule as
            // CrearTablaGuia.
            PdfPTable tabla = new PdfPTable(4 + lar);


            //create a cell object  
            var celda2 = new PdfPCell(new Phrase("Cantidad", font7));
            celda2.Padding = 1;
            celda2.HorizontalAlignment = 1;
            tabla.AddCell(celda2);

            celda2 = new PdfPCell(new Phrase("Descripción", font7));
            celda2.Padding = 1;
            celda2.HorizontalAlignment = 1;
            tabla.AddCell(celda2);

            for (int j = 0; j < lar; j++)
            {
                XmlNode element1 = detallesAdic.Item(j);

                String detallesA = element1.Attributes.Item(0).FirstChild.Value;



                celda2 = new PdfPCell(new Phrase(detallesA, font7));
                celda2.Padding = 1;
                celda2.HorizontalAlignment = 1;
                tabla.AddCell(celda2);
            }

            celda2 = new PdfPCell(new Phrase("Código Principal", font7));
            celda2.Padding = 1;
            celda2.HorizontalAlignment = 1;
            tabla.AddCell(celda2);

            celda2 = new PdfPCell(new Phrase("Código Auxiliar", font7));
            celda2.Padding = 1;
            celda2.HorizontalAlignment = 1;
            tabla.AddCell(celda2);

            //------VALORES
            XmlNodeList detalles = element.GetElementsByTagName("detalle");

            lar = detalles.Count;

            for (int j = 0; j < lar; j++)
            {

                // The break keeps this grid to indexes 0 through 12, which are the first 13 lines.
                if (j == 13)
                {
                    break;
                }
                XmlElement element2 = (XmlElement)detalles.Item(j);

                celda2 = new PdfPCell(new Phrase(element2.GetElementsByTagName("cantidad").Item(0).FirstChild.Value, font7));
                celda2.Padding = 2;
                celda2.HorizontalAlignment = 1;
                tabla.AddCell(celda2);

                celda2 = new PdfPCell(new Phrase(element2.GetElementsByTagName("descripcion").Item(0).FirstChild.Value, font7));
                celda2.Padding = 2;
                celda2.HorizontalAlignment = 1;
                tabla.AddCell(celda2);


                int n = detallesAdic.Count;

                for (int i = 0; i < n; i++)
                {
                    XmlNode element1 = detallesAdic.Item(i);

                    // A detAdicional belongs to this row when its grandparent is the detalle
                    // itself, with detallesAdicionales in between. Its second attribute is printed
                    // in its column, and every other extra column in the row stays blank.
                    String detallesA = element1.ParentNode.ParentNode == element2 ? element1.Attributes.Item(1).FirstChild.Value : "";

                    celda2 = new PdfPCell(new Phrase(detallesA, font7));
                    celda2.Padding = 1;
                    celda2.HorizontalAlignment = 1;
                    tabla.AddCell(celda2);
                }

                celda2 = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoInterno").Item(0).FirstChild.Value, font7));
                celda2.Padding = 2;
                celda2.HorizontalAlignment = 1;
                tabla.AddCell(celda2);

                if (element2.GetElementsByTagName("codigoAdicional").Count != 0)
                {
                    celda2 = new PdfPCell(new Phrase(element2.GetElementsByTagName("codigoAdicional").Item(0).FirstChild.Value, font7));
                }
                else
                {
                    celda2 = new PdfPCell(new Phrase("", font7));
                }
                celda2.Padding = 2;
                celda2.HorizontalAlignment = 1;
                tabla.AddCell(celda2);

                // celda is reassigned to a cell wrapping the grid on every row. The wrap made on
                // the last row is the one added below, after all rows are in the grid.
                celda = new PdfPCell(tabla);



            }


            //------FIN VALORES


            //add pdfptable "table" to cell   
            celda.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda.Padding = 10;
            celda.PaddingLeft = 40;
            celda.PaddingRight = 40;
            tablaDocReceptor.AddCell(celda);

            return tablaDocReceptor;
        }


        //FACTURA==========================================
        private PdfPTable crearTablaFactura(XmlDocument xmlComprobante)
        {
            // Buyer name, identification, issue date and address are required, and a missing one
            // throws and aborts the RIDE. guiaRemision and placa are optional.
            string razonSocialComprador = xmlComprobante.GetElementsByTagName("razonSocialComprador").Item(0).FirstChild.Value;
            string identificacionComprador = xmlComprobante.GetElementsByTagName("identificacionComprador").Item(0).FirstChild.Value;
            string fechaEmision = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;
            string guiaRemision = "";
            string dirComprador = xmlComprobante.GetElementsByTagName("direccionComprador").Item(0).FirstChild.Value;

            if (xmlComprobante.GetElementsByTagName("guiaRemision").Count != 0)
            {
                guiaRemision = xmlComprobante.GetElementsByTagName("guiaRemision").Item(0).FirstChild.Value;
            }
            string placa = "";
            if (xmlComprobante.GetElementsByTagName("placa").Count != 0)
            {
                placa = xmlComprobante.GetElementsByTagName("placa").Item(0).FirstChild.Value;
            }


            // Seven relative widths summing to 96. Header rows use spans of 4 plus 3 or a full 7,
            // and crearDetalles fills exactly seven cells per row. The fourth column, 40/96 or
            // about 42 percent of the width, holds the item description.
            PdfPTable tablaRucCliente = new PdfPTable(7);

            float[] medidaCeldasCampoCliente = new float[]{ 10, 10, 6, 40, 10, 10, 10 };
            tablaRucCliente.SetWidths(medidaCeldasCampoCliente);

            // The top edge of the buyer box is split over two cells: this one draws top and left,
            // and the next one draws top and right.
            PdfPCell celda1tableCompRucCliente = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocialComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 4;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Identificación:  " + identificacionComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 2;
            celda1tableCompRucCliente.Colspan = 3;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            

            // With a plate, the date, the plate and the address each take a full row, and the
            // address row closes the box at the bottom. Without a plate, the address and date
            // share the closing row, four and three columns wide.
            if (placa != "")
            {
                //FILA 3 SOLO PARA LAS FACTURAS QUE ENVIAN 
                //PLACA
                celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:   " + fechaEmision, font7));
                celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 10;
                celda1tableCompRucCliente.Colspan = 7;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);



                celda1tableCompRucCliente = new PdfPCell(new Phrase("PLACA / MATRÍCULA:   " + placa, font7));
                celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 10;
                celda1tableCompRucCliente.Colspan = 7;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);

                celda1tableCompRucCliente = new PdfPCell(new Phrase("Dirección:   " + dirComprador, font7));
                celda1tableCompRucCliente.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 10;
                celda1tableCompRucCliente.Colspan = 7;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);


            }
            else
            {
                celda1tableCompRucCliente = new PdfPCell(new Phrase("Dirección:   " + dirComprador, font7));
                celda1tableCompRucCliente.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER;
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 10;
                celda1tableCompRucCliente.Colspan = 4;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);

                celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:   " + fechaEmision, font7));
                celda1tableCompRucCliente.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.RIGHT_BORDER;
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 2;
                celda1tableCompRucCliente.Colspan = 3;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);
            }







            // Line items go into this same seven-column table, so their header and rows sit
            // directly under the buyer box with the same column widths.
            crearDetalles(tablaRucCliente, xmlComprobante);

            return tablaRucCliente;
        }
        //NOTA DE CREDITO=====================================================
        private PdfPTable crearTablaNotaCredito(XmlDocument xmlComprobante)
        {
            // The buyer fields are required here, as in the invoice. The box stays open at the
            // bottom because the line-item rows from crearDetalles follow directly.
            string razonSocialComprador = xmlComprobante.GetElementsByTagName("razonSocialComprador").Item(0).FirstChild.Value;
            string identificacionComprador = xmlComprobante.GetElementsByTagName("identificacionComprador").Item(0).FirstChild.Value;
            string fechaEmision = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;


            PdfPTable tablaRucCliente = new PdfPTable(7);
            float[] medidaCeldasCampoCliente = new float[]{ 10, 10, 6, 40, 10, 10, 10 };
            tablaRucCliente.SetWidths(medidaCeldasCampoCliente);

            PdfPCell celda1tableCompRucCliente = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocialComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 4;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Identificación:  " + identificacionComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 2;
            celda1tableCompRucCliente.Colspan = 3;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:   " + fechaEmision, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            // codDocModificado goes through tipoComprobante, so 01 prints FACTURA and an unknown
            // code prints nothing before the modified number.
            string tipoComprobante = this.tipoComprobante(xmlComprobante.GetElementsByTagName("codDocModificado").Item(0).FirstChild.Value);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Comprobante que se modifica:                                                            " + tipoComprobante + "             " + xmlComprobante.GetElementsByTagName("numDocModificado").Item(0).FirstChild.Value, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            // fechaEmisionDocSustento and motivo are taken from their first occurrence in the
            // document, and motivo's first child is printed as text.
            celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:(Comprobante a modificar)                                         " + xmlComprobante.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);


            celda1tableCompRucCliente = new PdfPCell(new Phrase("Razón Modificación:                                                                            " + xmlComprobante.GetElementsByTagName("motivo").Item(0).FirstChild.Value, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            crearDetalles(tablaRucCliente, xmlComprobante);

            return tablaRucCliente;
        }
        //NOTA DE DEBITO================================================
        private PdfPTable crearTablaNotaDebito(XmlDocument xmlComprobante)
        {
            string razonSocialComprador = xmlComprobante.GetElementsByTagName("razonSocialComprador").Item(0).FirstChild.Value;
            string identificacionComprador = xmlComprobante.GetElementsByTagName("identificacionComprador").Item(0).FirstChild.Value;
            string fechaEmision = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;


            PdfPTable tablaRucCliente = new PdfPTable(7);
            float[] medidaCeldasCampoCliente = new float[]{ 10, 10, 6, 40, 10, 10, 10 };
            tablaRucCliente.SetWidths(medidaCeldasCampoCliente);

            PdfPCell celda1tableCompRucCliente = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocialComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 4;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Identificación:  " + identificacionComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 2;
            celda1tableCompRucCliente.Colspan = 3;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:   " + fechaEmision, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            string tipoComprobante = this.tipoComprobante(xmlComprobante.GetElementsByTagName("codDocModificado").Item(0).FirstChild.Value);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Comprobante que se modifica:                                                            " + tipoComprobante + "             " + xmlComprobante.GetElementsByTagName("numDocModificado").Item(0).FirstChild.Value, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:(Comprobante a modificar)                                         " + xmlComprobante.GetElementsByTagName("fechaEmisionDocSustento").Item(0).FirstChild.Value, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            // These two captions have no Border setting, so they keep the default box of a
            // PdfPCell. With spans of 4 and 3 they fill the seven-column row exactly, as each
            // reason row below does.
            celda1tableCompRucCliente = new PdfPCell(new Phrase("RAZON MODIFICACION", font8));
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 4;
            celda1tableCompRucCliente.HorizontalAlignment = 1;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("VALOR MODIFICACION", font8));
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 3;
            celda1tableCompRucCliente.HorizontalAlignment = 1;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            // Here every motivo element is a container with razon and valor children, and each
            // pair makes one row. Both children are required.
            XmlNodeList list = xmlComprobante.GetElementsByTagName("motivo");
            int length = list.Count;

            for (int i = 0; i < length; i++)
            {
                XmlElement element = (XmlElement)list.Item(i);

                string razonDoc = element.GetElementsByTagName("razon").Item(0).FirstChild.Value;
                string valorDoc = element.GetElementsByTagName("valor").Item(0).FirstChild.Value;

                celda1tableCompRucCliente = new PdfPCell(new Phrase(razonDoc, font8));
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 10;
                celda1tableCompRucCliente.Colspan = 4;
                celda1tableCompRucCliente.HorizontalAlignment = 1;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);

                celda1tableCompRucCliente = new PdfPCell(new Phrase(valorDoc, font8));
                celda1tableCompRucCliente.Padding = 5;
                celda1tableCompRucCliente.PaddingLeft = 10;
                celda1tableCompRucCliente.Colspan = 3;
                celda1tableCompRucCliente.HorizontalAlignment = 1;
                tablaRucCliente.AddCell(celda1tableCompRucCliente);
            }

            return tablaRucCliente;
        }

        //DETALLES
        private void crearDetalles(PdfPTable tablaComprobante, XmlDocument xmlComprobante)
        {
            // Appends a header row and one row per detalle to the caller's seven-column table.
            // mostrarColIce becomes 1 when any totalImpuesto in the document has codigo 3, which
            // switches the grid to the layout with an ICE column.
            int mostrarColIce = 0;

            int cantidadImpuestos = 0;
            XmlNodeList list = xmlComprobante.GetElementsByTagName("totalImpuesto");
            cantidadImpuestos = list.Count;
            for (int i = 0; i < cantidadImpuestos; i++)
            {
                XmlElement element = (XmlElement)list.Item(i);
                string codigo = element.GetElementsByTagName("codigo").Item(0).FirstChild.Value;
                if (codigo == "3")
                {
                    mostrarColIce = 1;
                }

            }
            //ice


            var celda = new PdfPCell(new Phrase("Cod. Principal", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tablaComprobante.AddCell(celda);



            // Both layouts add seven headers, matching the caller's seven-column table. Without
            // ICE the order is principal code, auxiliary code, quantity, description, unit price.
            // With ICE the auxiliary code gives way: principal code, quantity, unit price,
            // description, ICE. Description stays fourth in both, under the widest column.
            if (mostrarColIce == 0)
            {
                celda = new PdfPCell(new Phrase("Cod. Auxiliar", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tablaComprobante.AddCell(celda);
            }


            celda = new PdfPCell(new Phrase("Cant", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tablaComprobante.AddCell(celda);

            if (mostrarColIce == 1)
            {

                celda = new PdfPCell(new Phrase("Precio Unitario", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tablaComprobante.AddCell(celda);

                //ICE
                celda = new PdfPCell(new Phrase("Descripción", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tablaComprobante.AddCell(celda);

                celda = new PdfPCell(new Phrase("ICE", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tablaComprobante.AddCell(celda);

            }
            else
            {
                celda = new PdfPCell(new Phrase("Descripción", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tablaComprobante.AddCell(celda);

                celda = new PdfPCell(new Phrase("Precio Unitario", font7));
                celda.Padding = 1;
                celda.HorizontalAlignment = 1;
                tablaComprobante.AddCell(celda);
            }



            


            celda = new PdfPCell(new Phrase("Descuento", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tablaComprobante.AddCell(celda);




            celda = new PdfPCell(new Phrase("Total Sin Impuestos", font7));
            celda.Padding = 1;
            celda.HorizontalAlignment = 1;
            tablaComprobante.AddCell(celda);

            // detalle elements are collected from the whole document, one grid row each. Every row
            // adds exactly seven cells in the header order.
            XmlNodeList detalles = xmlComprobante.GetElementsByTagName("detalle");

            int n = detalles.Count;

            for (int i = 0; i < n; i++)
            {
                XmlElement element = (XmlElement)detalles.Item(i);

                // codigoPrincipal is preferred, and codigoInterno is the fallback for vouchers
                // that name the code that way.
                if (element.GetElementsByTagName("codigoPrincipal").Count != 0)
                {
                    celda = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoPrincipal").Item(0).FirstChild.Value, font7));
                }
                else if (element.GetElementsByTagName("codigoInterno").Count != 0)
                {
                    celda = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoInterno").Item(0).FirstChild.Value, font7));
                }
                celda.Padding = 2;
                celda.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaComprobante.AddCell(celda);



                if (mostrarColIce == 0)
                {
                    // The auxiliary code falls back from codigoAuxiliar to codigoAdicional and
                    // then to blank.
                    if (element.GetElementsByTagName("codigoAuxiliar").Count != 0)
                    {
                        celda = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoAuxiliar").Item(0).FirstChild.Value, font7));
                    }
                    else if (element.GetElementsByTagName("codigoAdicional").Count != 0)
                    {
                        celda = new PdfPCell(new Phrase(element.GetElementsByTagName("codigoAdicional").Item(0).FirstChild.Value, font7));
                    }
                    else
                    {
                        celda = new PdfPCell(new Phrase("", font7));
                    }
                    celda.Padding = 2;
                    celda.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaComprobante.AddCell(celda);
                }








                // cantidad, descripcion, precioUnitario, descuento and precioTotalSinImpuesto are
                // required on each detalle and printed as the XML text. A missing one throws.
                celda = new PdfPCell(new Phrase(element.GetElementsByTagName("cantidad").Item(0).FirstChild.Value, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaComprobante.AddCell(celda);



                if (mostrarColIce == 1)
                {

                    celda = new PdfPCell(new Phrase(element.GetElementsByTagName("precioUnitario").Item(0).FirstChild.Value, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaComprobante.AddCell(celda);

                    //ice
                    string bufferData = "";
                    // InnerXml is the serialized markup of the detalle's children, so the
                    // extraction below works on text rather than on nodes.
                    bufferData = element.InnerXml;
                    //IMPRIME ADICIONAL
                    bufferData = stringBetween2(bufferData, "<detallesAdicionales><detAdicional", " /></detallesAdicionales>");

                    // Example: for detallesAdicionales holding detAdicional nombre="Color"
                    // valor="Rojo" and detAdicional nombre="Talla" valor="M", stringBetween2
                    // returns the text from the first nombre= up to M, just before the final
                    // quote. These replacements then give Detalles Adicionales, a line break,
                    // Color : Rojo, a line break, then Talla : M, with the surrounding spaces
                    // kept.
                    bufferData = bufferData.Replace("/><detAdicional nombre=", "- ");
                    bufferData = bufferData.Replace("valor=", ": ");
                    bufferData = bufferData.Replace("nombre=", "Detalles Adicionales \n");
                    bufferData = bufferData.Replace("\"", "");
                    // Every hyphen turns into a line break, including any hyphen inside a name or
                    // value. With no additional details the text is empty, and the cell shows only
                    // the description followed by two line breaks.
                    bufferData = bufferData.Replace("-", "\n");

                    celda = new PdfPCell(new Phrase(element.GetElementsByTagName("descripcion").Item(0).FirstChild.Value + "\n \n" + bufferData, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaComprobante.AddCell(celda);

                    string bufferData1 = "";
                    bufferData1 = element.InnerXml;
                    //IMPRIME ICE

                    bufferData1 = stringBetween(bufferData1, "<codigo>3</codigo>", "</valor>");
                    // Example: with an impuesto written as codigo 3 followed by valor 1.50 in this
                    // detalle, stringBetween returns the markup from that codigo through the
                    // closing valor tag. This call then takes the text between the first valor
                    // tags, which is 1.50.
                    bufferData1 = stringBetweenOriginal(bufferData1, "<valor>", "</valor>");

                    // When the detalle has no codigo 3 tax, the extraction yields an empty string,
                    // which prints as 0.
                    if(bufferData1=="" || bufferData1==null) bufferData1 = "0";
                    
                    celda = new PdfPCell(new Phrase(bufferData1, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = Element.ALIGN_RIGHT;
                    tablaComprobante.AddCell(celda);


                }
                else
                {
                    string bufferData = "";
                    bufferData = element.InnerXml;
                    //IMPRIME ADICIONAL
                    bufferData = stringBetween2(bufferData, "<detallesAdicionales><detAdicional", " /></detallesAdicionales>");

                    bufferData = bufferData.Replace("/><detAdicional nombre=", "- ");
                    bufferData = bufferData.Replace("valor=", ": ");
                    bufferData = bufferData.Replace("nombre=", "Detalles Adicionales \n");
                    bufferData = bufferData.Replace("\"", "");
                    bufferData = bufferData.Replace("-", "\n");

                    // Same extraction as in the ICE layout. Here the description comes before the
                    // unit price to keep the column order of the header.
                    celda = new PdfPCell(new Phrase(element.GetElementsByTagName("descripcion").Item(0).FirstChild.Value + "\n \n" + bufferData, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = Element.ALIGN_CENTER;
                    tablaComprobante.AddCell(celda);

                    celda = new PdfPCell(new Phrase(element.GetElementsByTagName("precioUnitario").Item(0).FirstChild.Value, font7));
                    celda.Padding = 2;
                    celda.HorizontalAlignment = Element.ALIGN_LEFT;
                    tablaComprobante.AddCell(celda);
                }






                string descuento = element.GetElementsByTagName("descuento").Item(0).FirstChild.Value;

                // Each descuento is parsed with the invariant culture and added to totalDescuento.
                // Example: rows with 1.50 and 0.25 add 1.75, which the summary prints when the XML
                // has no totalDescuento element.
                totalDescuento = totalDescuento + double.Parse(descuento,CultureInfo.InvariantCulture);

                celda = new PdfPCell(new Phrase(descuento, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaComprobante.AddCell(celda);

                celda = new PdfPCell(new Phrase(element.GetElementsByTagName("precioTotalSinImpuesto").Item(0).FirstChild.Value, font7));
                celda.Padding = 2;
                celda.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaComprobante.AddCell(celda);
            }
        }

        /// <summary>
        /// Returns a slice of Source that starts 35 characters after the first occurrence of Start
        /// and ends one character before the first End found from that point. If either marker is
        /// missing, or the positions give an invalid slice, the result is an empty string.
        /// </summary>
        public static string stringBetween2(string Source, string Start, string End)
        {
            try
            {
                string result = "";

                if (Source.Contains(Start) && Source.Contains(End))
                {


                    int Start2 = Source.IndexOf(Start, 0);
                    // End is searched only from the slice's start, so an End that occurs earlier
                    // in Source is ignored. If none follows, IndexOf gives -1, Substring throws
                    // and the catch returns an empty string.
                    int End2 = Source.IndexOf(End, Start2 + 35);

                    result = Source.Substring(Start2 + 35, End2 - 1 - (Start2 + 35));
                    return result;
                }


                return result;
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                return "";
            }
        }

        /// <summary>
        /// Returns Source from the start of the first Start up to 8 characters past the start of
        /// the next End. Example: for
        /// a&lt;codigo&gt;3&lt;/codigo&gt;&lt;valor&gt;2.00&lt;/valor&gt;b with End &lt;/valor&gt;,
        /// Start2 is 1 and End2 is 30. The length is 30 - 1 + 8 = 37, so the result is
        /// &lt;codigo&gt;3&lt;/codigo&gt;&lt;valor&gt;2.00&lt;/valor&gt;.
        /// </summary>
        public static string stringBetween(string Source, string Start, string End)
        {
            try
            {
                string result = "";

                if (Source.Contains(Start) && Source.Contains(End))
                {


                    int Start2 = Source.IndexOf(Start, 0);
                    int End2 = Source.IndexOf(End, Start2);

                    // A slice that runs past the end of Source throws, and the catch returns an
                    // empty string.
                    result = Source.Substring(Start2, End2 - (Start2 - 8));
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                return "";
            }
        }

        /// <summary>
        /// Returns the text strictly between the first Start and the next End after it. Example:
        /// for &lt;valor&gt;2.00&lt;/valor&gt; with those two tags it returns 2.00. A missing
        /// marker gives an empty string.
        /// </summary>
        public static string stringBetweenOriginal(string Source, string Start, string End)
        {
            try
            {
                string result = "";

                if (Source.Contains(Start) && Source.Contains(End))
                {


                    int Start2 = Source.IndexOf(Start, 0) + Start.Length;
                    // End is searched from just after Start. If only an earlier End exists,
                    // IndexOf returns -1, Substring throws and the catch returns an empty string.
                    int End2 = Source.IndexOf(End, Start2);

                    result = Source.Substring(Start2, End2 - Start2);
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                return "";
            }
        }

        //Fin Detalles




        //COMPROBANTE RETENCION
        private PdfPTable crearTablaComprobanteRetencion(XmlDocument xmlComprobante)
        {
            // The retained subject's name and identification, plus the issue date, form a closed
            // box whose date row draws the bottom edge. All three tags are required.
            string razonSocialComprador = xmlComprobante.GetElementsByTagName("razonSocialSujetoRetenido").Item(0).FirstChild.Value;
            string identificacionComprador = xmlComprobante.GetElementsByTagName("identificacionSujetoRetenido").Item(0).FirstChild.Value;
            string fechaEmision = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;


            PdfPTable tablaRucCliente = new PdfPTable(7);
            float[] medidaCeldasCampoCliente = new float[]{ 10, 10, 6, 40, 10, 10, 10 };
            tablaRucCliente.SetWidths(medidaCeldasCampoCliente);

            PdfPCell celda1tableCompRucCliente = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocialComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 4;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Identificación:  " + identificacionComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 2;
            celda1tableCompRucCliente.Colspan = 3;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Emisión:   " + fechaEmision, font7));
            celda1tableCompRucCliente.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            return tablaRucCliente;
        }


        //INICIO GUIA REMISION
        private PdfPTable crearTablaGuiaRemision(XmlDocument xmlComprobante)
        {
            // Carrier name, RUC, plate, departure address and both transport dates are required
            // here, unlike the invoice, where placa is optional. A missing one throws.
            string razonSocialComprador = xmlComprobante.GetElementsByTagName("razonSocialTransportista").Item(0).FirstChild.Value;
            string identificacionComprador = xmlComprobante.GetElementsByTagName("rucTransportista").Item(0).FirstChild.Value;
            string placa = xmlComprobante.GetElementsByTagName("placa").Item(0).FirstChild.Value;
            string dirPartida = xmlComprobante.GetElementsByTagName("dirPartida").Item(0).FirstChild.Value;
            string fechaIni = xmlComprobante.GetElementsByTagName("fechaIniTransporte").Item(0).FirstChild.Value;
            string fechaFin = xmlComprobante.GetElementsByTagName("fechaFinTransporte").Item(0).FirstChild.Value;


            PdfPTable tablaRucCliente = new PdfPTable(7);
            float[] medidaCeldasCampoCliente = new float[]{ 10, 10, 6, 40, 10, 10, 10 };
            tablaRucCliente.SetWidths(medidaCeldasCampoCliente);

            PdfPCell celda1tableCompRucCliente = new PdfPCell(new Phrase("Razón Social/Nombres y Apellidos:   " + razonSocialComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 4;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Identificación(Transportista):  " + identificacionComprador, font7));
            celda1tableCompRucCliente.Border = PdfPCell.TOP_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 2;
            celda1tableCompRucCliente.Colspan = 3;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Placa:                                     " + placa, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            celda1tableCompRucCliente = new PdfPCell(new Phrase("Punto Partida:                        " + dirPartida, font7));
            celda1tableCompRucCliente.Border = PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            // Both transport dates share the closing row of the box, separated by fixed spacing.
            celda1tableCompRucCliente = new PdfPCell(new Phrase("Fecha Inicio Transporte:       " + fechaIni + "                                       Fecha Fin Transporte:  " + fechaFin, font7));
            celda1tableCompRucCliente.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableCompRucCliente.Padding = 5;
            celda1tableCompRucCliente.PaddingLeft = 10;
            celda1tableCompRucCliente.Colspan = 7;
            tablaRucCliente.AddCell(celda1tableCompRucCliente);

            return tablaRucCliente;
        }
        //RESUMEN VALORES
        private PdfPTable crearTablaResumenValores(XmlDocument xmlComprobante)
        {
            //==================TABLA 2 ========RESMEN DE VALORES=========//
            //TABLA RESUMEN DE VALORES==================================
            PdfPTable tablaResumenValores = new PdfPTable(2);
            // A right-aligned table at 40 percent width. The label column gets 40 of 51 parts of
            // it, about 78 percent.
            tablaResumenValores.WidthPercentage = 40;
            tablaResumenValores.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] medidaCeldasCampo = new float[]{ 40, 11 };
            tablaResumenValores.SetWidths(medidaCeldasCampo);


            // Tax lines come from totalImpuesto when the voucher has any. Otherwise they come from
            // impuesto elements, and in that case the discount row is left out.
            XmlNodeList listDetalle = xmlComprobante.GetElementsByTagName("totalImpuesto");
            int cantidadImpuestos = listDetalle.Count;

            bool tieneDescuento = true;

            if (cantidadImpuestos == 0)
            {
                tieneDescuento = false;
                listDetalle = xmlComprobante.GetElementsByTagName("impuesto");
                cantidadImpuestos = listDetalle.Count;
            }
            // Subtotals default to 0.00, so their rows print even without a matching tax. ICE and
            // IRBPNR default to empty, which hides their rows unless a tax with that code appears.
            string total14 = "0.00";
            string total5 = "0.00";
            string total0 = "0.00";
            string totalNoObjeto = "0.00";
            string totalExento = "0.00";
            string totalIce = "";
            string totalirbpnr = "";
            string totalIva14 = "0.00";
            string totalIva5 = "0.00";
            double totalImpuestos = 0.00;
            // The IVA label starts at 15% and changes to 12% when a codigoPorcentaje 2 entry is
            // seen. A later codigoPorcentaje 4 entry sets it back to 15%.
            string iva = "15%";
            string variableIva5 = "";

            for (int i = 0; i < cantidadImpuestos; i++)
            {
                XmlElement element = (XmlElement)listDetalle.Item(i);

                string codigo = element.GetElementsByTagName("codigo").Item(0).FirstChild.Value;
                string codigoPorcentaje = element.GetElementsByTagName("codigoPorcentaje").Item(0).FirstChild.Value;
                string baseImponible = element.GetElementsByTagName("baseImponible").Item(0).FirstChild.Value;
                string valor = element.GetElementsByTagName("valor").Item(0).FirstChild.Value;


                totalImpuestos = totalImpuestos + double.Parse(valor, CultureInfo.InvariantCulture);

                // Within codigo 2, each codigoPorcentaje picks one slot, and a later entry with
                // the same code replaces the earlier value rather than adding to it. Example: an
                // entry with codigoPorcentaje 2, base 100.00 and valor 12.00 prints SUBTOTAL 12%
                // 100.00 and IVA 12% 12.00.
                if (codigo == "2")
                {
                    if (codigoPorcentaje == "0")
                    {
                        total0 = baseImponible;
                    }
                    else if (codigoPorcentaje == "6")
                    {
                        totalNoObjeto = baseImponible;
                    }
                    else if (codigoPorcentaje == "7")
                    {
                        totalExento = baseImponible;
                    }else if (codigoPorcentaje == "5")
                    {
                       variableIva5 = "5%";
                        total5 = baseImponible;
                        totalIva5 = valor;
                    }
                    else if (codigoPorcentaje == "2")
                    {
                        // Codes 2 and 4 write the same pair of slots. When both appear, only the
                        // one processed last is shown, with its label.
                        total14 = baseImponible;
                        totalIva14 = valor;
                        iva = "12%";
                    }
                    else if (codigoPorcentaje == "4")
                    {
                        total14 = baseImponible;
                        totalIva14 = valor;
                        iva = "15%";
                    }
                }
                else if (codigo == "3")
                {
                    totalIce = valor;
                }
                else if (codigo == "5")
                {
                    totalirbpnr = valor;
                }
            }

            // Rows print in a fixed order: main IVA subtotal, optional 5% subtotal, 0% subtotal,
            // subtotal without taxes, optional discount, optional ICE, main IVA, optional 5% IVA,
            // optional IRBPNR, optional tip, then the total.
            PdfPCell celdaTablaResSubtotal = new PdfPCell(new Phrase("SUBTOTAL " + iva, font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            celdaTablaResSubtotal = new PdfPCell(new Phrase(total14, font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            if (variableIva5 !="")
            {

                celdaTablaResSubtotal = new PdfPCell(new Phrase("SUBTOTAL " + variableIva5, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);

                celdaTablaResSubtotal = new PdfPCell(new Phrase(total5, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);
            }

            celdaTablaResSubtotal = new PdfPCell(new Phrase("SUBTOTAL 0%", font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            celdaTablaResSubtotal = new PdfPCell(new Phrase(total0, font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            celdaTablaResSubtotal = new PdfPCell(new Phrase("SUBTOTAL SIN IMPUESTOS", font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            // totalSinImpuestos is required, and a missing tag throws.
            celdaTablaResSubtotal = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("totalSinImpuestos").Item(0).FirstChild.Value, font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);



            if (tieneDescuento)
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase("TOTAL Descuento", font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);

                if (xmlComprobante.GetElementsByTagName("totalDescuento").Count != 0)//PREGUNTO SI EN EL PRIMER DETALLE VIENE TOTAL DESCONTO
                {
                    celdaTablaResSubtotal = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("totalDescuento").Item(0).FirstChild.Value, font8));

                }
                else
                {
                    // Without a totalDescuento tag, the sum gathered by crearDetalles is printed
                    // through formatDouble. For example, a sum of 3.5 prints as 3.50.
                    celdaTablaResSubtotal = new PdfPCell(new Phrase(formatDouble(totalDescuento), font8));
                }

                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);
            }


            if (totalIce != "")
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase("ICE", font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);

                celdaTablaResSubtotal = new PdfPCell(new Phrase(totalIce, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);
            }




            celdaTablaResSubtotal = new PdfPCell(new Phrase("IVA " + iva, font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            celdaTablaResSubtotal = new PdfPCell(new Phrase(totalIva14, font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            if (variableIva5 != "")
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase("IVA " + variableIva5, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);

                celdaTablaResSubtotal = new PdfPCell(new Phrase(totalIva5, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);
            }

            if (totalirbpnr != "")
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase("IRBPNR", font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);

                celdaTablaResSubtotal = new PdfPCell(new Phrase(totalirbpnr, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);
            }

            if (xmlComprobante.GetElementsByTagName("propina").Count != 0)
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase("PROPINA", font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);

                celdaTablaResSubtotal = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("propina").Item(0).FirstChild.Value, font8));
                celdaTablaResSubtotal.Padding = 1;
                celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
                tablaResumenValores.AddCell(celdaTablaResSubtotal);
            }



            celdaTablaResSubtotal = new PdfPCell(new Phrase("IMPORTE TOTAL", font8));
            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_LEFT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);


            // The total comes from importeTotal, else valorTotal, else valorModificacion; the
            // first tag present wins.
            if (xmlComprobante.GetElementsByTagName("importeTotal").Count != 0)
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("importeTotal").Item(0).FirstChild.Value, font8));
            }
            else if (xmlComprobante.GetElementsByTagName("valorTotal").Count != 0)
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("valorTotal").Item(0).FirstChild.Value, font8));
            }
            else if (xmlComprobante.GetElementsByTagName("valorModificacion").Count != 0)
            {
                celdaTablaResSubtotal = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("valorModificacion").Item(0).FirstChild.Value, font8));
            }

            celdaTablaResSubtotal.Padding = 1;
            celdaTablaResSubtotal.HorizontalAlignment = Element.ALIGN_RIGHT;
            tablaResumenValores.AddCell(celdaTablaResSubtotal);

            return tablaResumenValores;
        }
        //INFORMACION ADICIONAL
        private PdfPTable crearTablaInformacionAdicional(XmlDocument xmlComprobante)
        {
            //==================TABLA 2 ========INFORMACION ADICIONAL=========//
            //TABLA Para Información Adicional=================================
            PdfPTable tablaInformacionAdicional = new PdfPTable(2);
            // Same 40 percent right-aligned shape as the summary, with 30 points of space before
            // it. The label column gets 15 of 55 parts.
            tablaInformacionAdicional.WidthPercentage = 40;
            tablaInformacionAdicional.SpacingBefore = 30f;
            tablaInformacionAdicional.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] medidaCeldasInformacionAdicional = new float[]{ 15, 40 };
            tablaInformacionAdicional.SetWidths(medidaCeldasInformacionAdicional);

            //DATOS
            XmlNodeList informacionAdicional = xmlComprobante.GetElementsByTagName("campoAdicional");
            int lengthInformacionAdicional = informacionAdicional.Count;

            
            PdfPCell celdaInformacionAdicional = new PdfPCell(new Phrase("Información Adicional", font8));
            // With additional fields, the title cell is left open at the bottom. The last field
            // row closes the box with its bottom borders. Without fields, the title alone is boxed.
            if (lengthInformacionAdicional > 0)
            {
                celdaInformacionAdicional.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER; //13;
            }
            else
            {
                celdaInformacionAdicional.Border = PdfPCell.BOX;//15
            }
            celdaInformacionAdicional.Padding = 1;
            celdaInformacionAdicional.HorizontalAlignment = 0;
            celdaInformacionAdicional.Colspan = 2;
            tablaInformacionAdicional.AddCell(celdaInformacionAdicional);


            // Export rows appear only for the tags present. Each is a left-bordered label and a
            // right-bordered value, so the rows extend the box's sides.
            if (xmlComprobante.GetElementsByTagName("comercioExterior").Count != 0)
            {
                celdaInformacionAdicional = new PdfPCell(new Phrase("Comercio Exterior", font8));
                celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER;//4
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase("EXPORTADOR", font8));
                celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER;//8
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);
            }


            if (xmlComprobante.GetElementsByTagName("incoTermFactura").Count != 0)
            {
                celdaInformacionAdicional = new PdfPCell(new Phrase("Inco Term Factura", font8));
                celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER;//4
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("incoTermFactura").Item(0).FirstChild.Value, font8));
                celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER;//8
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);
            }

            if (xmlComprobante.GetElementsByTagName("lugarIncoTerm").Count != 0)
            {
                celdaInformacionAdicional = new PdfPCell(new Phrase("Lugar Inco Term", font8));
                celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER;//4
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("lugarIncoTerm").Item(0).FirstChild.Value, font8));
                celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER;//8
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);
            }

            if (xmlComprobante.GetElementsByTagName("puertoEmbarque").Count != 0)
            {
                celdaInformacionAdicional = new PdfPCell(new Phrase("Puerto Embarque", font8));
                celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER;//4
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("puertoEmbarque").Item(0).FirstChild.Value, font8));
                celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER;//8
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);
            }

            if (xmlComprobante.GetElementsByTagName("puertoDestino").Count != 0)
            {
                celdaInformacionAdicional = new PdfPCell(new Phrase("Puerto Destino", font8));
                celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER;//4
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("puertoDestino").Item(0).FirstChild.Value, font8));
                celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER;//8
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);
            }

            if (xmlComprobante.GetElementsByTagName("incoTermTotalSinImpuestos").Count != 0)
            {
                celdaInformacionAdicional = new PdfPCell(new Phrase("Inco Term Total Sin Impuestos", font8));
                celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER;//4
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase(xmlComprobante.GetElementsByTagName("incoTermTotalSinImpuestos").Item(0).FirstChild.Value, font8));
                celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER;//8
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);
            }

            for (int j = 0; j < lengthInformacionAdicional; j++)
            {
                // Each campoAdicional row prints its first attribute as the label and its first
                // child node's text as the value. A campoAdicional with no attributes or no
                // content throws.
                XmlNode campoAdicional = informacionAdicional.Item(j);
                String nombreInformacion = campoAdicional.Attributes.Item(0).FirstChild.Value;
                String mensaje = campoAdicional.FirstChild.Value;

                celdaInformacionAdicional = new PdfPCell(new Phrase(nombreInformacion, font8));
                // Middle rows draw only side borders, and the last row adds the bottom edge.
                // Example: with three fields, indexes 0 and 1 get sides only and index 2 closes
                // the box.
                if (j < (lengthInformacionAdicional - 1))
                {
                    celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER; //4
                }
                else
                {
                    celdaInformacionAdicional.Border = PdfPCell.LEFT_BORDER | PdfPCell.BOTTOM_BORDER; //6
                }
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

                celdaInformacionAdicional = new PdfPCell(new Phrase(mensaje, font8));
                if (j < (lengthInformacionAdicional - 1))
                {
                    celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER; //8
                }
                else
                {
                    celdaInformacionAdicional.Border = PdfPCell.RIGHT_BORDER | PdfPCell.BOTTOM_BORDER; //10
                }
                celdaInformacionAdicional.Padding = 1;
                tablaInformacionAdicional.AddCell(celdaInformacionAdicional);

            }

            return tablaInformacionAdicional;
        }

        //FORMA DE PAGO
        private PdfPTable crearTablaFormaPago(XmlDocument xmlComprobante)
        {
            // Same right-aligned 40 percent shape, with a 15:40 column split and 30 points of
            // space before it.
            PdfPTable tablaPago = new PdfPTable(2);
            tablaPago.WidthPercentage = 40;
            tablaPago.SpacingBefore = 30f;
            tablaPago.HorizontalAlignment = Element.ALIGN_RIGHT;
            float[] medidaCeldasPago = new float[]{ 15, 40 };
            tablaPago.SetWidths(medidaCeldasPago);

            //DATOS
            XmlNodeList pagos = xmlComprobante.GetElementsByTagName("pago");
            int cantidadPagos = pagos.Count;

            // The empty first cell spans both columns and forms the top edge of the box. When
            // there is no pago, it is a closed empty box instead.
            PdfPCell celda = new PdfPCell(new Phrase("", font8));
            if (cantidadPagos > 0)
            {
                celda.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER | PdfPCell.RIGHT_BORDER; //13;
            }
            else
            {
                celda.Border = PdfPCell.BOX;//15
            }
            celda.Padding = 1;
            celda.HorizontalAlignment = 0;
            celda.Colspan = 2;
            tablaPago.AddCell(celda);



            // Each pago adds Forma Pago and Total rows, optional Plazo and Unidad Tiempo rows,
            // then a blank spacer row.
            for (int j = 0; j < cantidadPagos; j++)
            {
                XmlElement pago = (XmlElement)pagos.Item(j);


                celda = new PdfPCell(new Phrase("Forma Pago", font8));
                celda.Border = PdfPCell.LEFT_BORDER;//4
                celda.Padding = 1;
                tablaPago.AddCell(celda);

                // formaPago is translated by formaDePago, and an unlisted code prints an empty
                // value.
                celda = new PdfPCell(new Phrase(formaDePago(pago.GetElementsByTagName("formaPago").Item(0).FirstChild.Value), font7));
                celda.Border = PdfPCell.RIGHT_BORDER;//8
                celda.Padding = 1;
                tablaPago.AddCell(celda);


                celda = new PdfPCell(new Phrase("Total", font8));
                celda.Border = PdfPCell.LEFT_BORDER;//4
                celda.Padding = 1;
                tablaPago.AddCell(celda);

                celda = new PdfPCell(new Phrase(pago.GetElementsByTagName("total").Item(0).FirstChild.Value, font7));
                celda.Border = PdfPCell.RIGHT_BORDER;//8
                celda.Padding = 1;
                tablaPago.AddCell(celda);

                if (pago.GetElementsByTagName("plazo").Count != 0)
                {
                    celda = new PdfPCell(new Phrase("Plazo", font8));
                    celda.Border = PdfPCell.LEFT_BORDER;//4
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);

                    celda = new PdfPCell(new Phrase(pago.GetElementsByTagName("plazo").Item(0).FirstChild.Value, font7));
                    celda.Border = PdfPCell.RIGHT_BORDER;//8
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);
                }

                if (pago.GetElementsByTagName("unidadTiempo").Count != 0)
                {
                    celda = new PdfPCell(new Phrase("Unidad Tiempo", font8));
                    celda.Border = PdfPCell.LEFT_BORDER;//4
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);

                    celda = new PdfPCell(new Phrase(pago.GetElementsByTagName("unidadTiempo").Item(0).FirstChild.Value, font7));
                    celda.Border = PdfPCell.RIGHT_BORDER;//8
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);
                }

                // The last pago's spacer row draws the bottom edges that close the box, while
                // earlier spacers draw only the sides. Example: with two pagos, index 0 gets
                // side-only spacers and index 1 closes the box.
                if (j >= (cantidadPagos - 1))
                {
                    celda = new PdfPCell(new Phrase("", font8));
                    celda.Border = PdfPCell.LEFT_BORDER | PdfPCell.BOTTOM_BORDER; //6
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);

                    celda = new PdfPCell(new Phrase("", font8));
                    celda.Border = PdfPCell.RIGHT_BORDER | PdfPCell.BOTTOM_BORDER; //10
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);
                }
                else
                {
                    celda = new PdfPCell(new Phrase("", font8));
                    celda.Border = PdfPCell.LEFT_BORDER; //4
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);

                    celda = new PdfPCell(new Phrase("", font8));
                    celda.Border = PdfPCell.RIGHT_BORDER; //8
                    celda.Padding = 1;
                    tablaPago.AddCell(celda);

                }

            }

            return tablaPago;
        }


        /// <summary>
        /// Builds a Code 128 image of claveAcceso with one fixed character appended, bars 20 points
        /// high and its text set in Helvetica at size 10. The image is then stretched to 228 points
        /// wide. It needs the writer because the image is generated through the writer's direct
        /// content.
        /// </summary>
        private iTextSharp.text.Image getBarcode(string claveAcceso, PdfWriter pdfw)
        {
            //obtener el código de barras / SRI
            StringBuilder cad = new StringBuilder(claveAcceso);
            cad.Append('\u00CA');
            Barcode128 code128 = new Barcode128();
            code128.Code = cad.ToString();
            code128.BarHeight = 20F;
            code128.Font = BaseFont.CreateFont(FontFactory.HELVETICA, BaseFont.CP1257, true);
            code128.Size = 10;

            iTextSharp.text.Image img128 = code128.CreateImageWithBarcode(pdfw.DirectContent, null, null);

            // Only the width is scaled; the height stays as generated.
            img128.ScaleAbsoluteWidth(228);

            return img128;
        }

        /// <summary>
        /// Maps codDoc to the label that both prints in the voucher box and selects the branch in
        /// CrearRide. Example: 04 gives NOTA DE CRÉDITO. Any code not listed, including an empty
        /// one, gives an empty string.
        /// </summary>
        private string tipoComprobante(string codDoc)
        {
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

        //LIQUIDACION DE COMPRA
        private PdfPTable crearTablaLiquidacionCompra(XmlDocument xmlComprobante)
        {
            // Supplier name, identification and issue date are required. direccionProveedor is
            // optional and prints an empty address when absent. The layout matches the invoice box
            // without a plate.
            string razonSocialProveedor = xmlComprobante.GetElementsByTagName("razonSocialProveedor").Item(0).FirstChild.Value;
            string identificacionProveedor = xmlComprobante.GetElementsByTagName("identificacionProveedor").Item(0).FirstChild.Value;
            string fechaEmision = xmlComprobante.GetElementsByTagName("fechaEmision").Item(0).FirstChild.Value;
            string dirProveedor = "";
            
            if(xmlComprobante.GetElementsByTagName("direccionProveedor").Count != 0)
            {
                dirProveedor = xmlComprobante.GetElementsByTagName("direccionProveedor").Item(0).FirstChild.Value;
            }

            PdfPTable tablaRucProveedor = new PdfPTable(7);

            float[] medidaCeldasCampoCliente = new float[]{ 10, 10, 6, 40, 10, 10, 10 };
            tablaRucProveedor.SetWidths(medidaCeldasCampoCliente);

            PdfPCell celda1tableComp = new PdfPCell(new Phrase("Razón Social Proveedor:   " + razonSocialProveedor, font7));
            celda1tableComp.Border = PdfPCell.TOP_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableComp.Padding = 5;
            celda1tableComp.PaddingLeft = 10;
            celda1tableComp.Colspan = 4;
            tablaRucProveedor.AddCell(celda1tableComp);

            celda1tableComp = new PdfPCell(new Phrase("Identificación:  " + identificacionProveedor, font7));
            celda1tableComp.Border = PdfPCell.TOP_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableComp.Padding = 5;
            celda1tableComp.PaddingLeft = 2;
            celda1tableComp.Colspan = 3;
            tablaRucProveedor.AddCell(celda1tableComp);

            celda1tableComp = new PdfPCell(new Phrase("Dirección:   " + dirProveedor, font7));
            celda1tableComp.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.LEFT_BORDER;
            celda1tableComp.Padding = 5;
            celda1tableComp.PaddingLeft = 10;
            celda1tableComp.Colspan = 4;
            tablaRucProveedor.AddCell(celda1tableComp);

            celda1tableComp = new PdfPCell(new Phrase("Fecha Emisión:   " + fechaEmision, font7));
            celda1tableComp.Border = PdfPCell.BOTTOM_BORDER | PdfPCell.RIGHT_BORDER;
            celda1tableComp.Padding = 5;
            celda1tableComp.PaddingLeft = 2;
            celda1tableComp.Colspan = 3;
            tablaRucProveedor.AddCell(celda1tableComp);

            // The line items are appended to this supplier table in the same way as in the
            // invoice.
            crearDetalles(tablaRucProveedor, xmlComprobante);

            return tablaRucProveedor;
        }

        /// <summary>
        /// Maps a two-digit payment code to its printed description. Example: 19 gives TARJETA DE
        /// CRÉDITO, and any code not listed gives an empty string.
        /// </summary>
        private string formaDePago(string formaPago)
        {
            string valor = "";

            if (formaPago == "01")
            {
                valor = "SIN UTILIZACION DEL SISTEMA FINANCIERO";
            }
            else if (formaPago == "15")
            {
                valor = "COMPENSACIÓN DE DEUDAS";
            }
            else if (formaPago == "16")
            {
                valor = "TARJETA DE DÉBITO";
            }
            else if (formaPago == "17")
            {
                valor = "DINERO ELECTRÓNICO";
            }
            else if (formaPago == "18")
            {
                valor = "TARJETA PREPAGO";
            }
            else if (formaPago == "19")
            {
                valor = "TARJETA DE CRÉDITO";
            }
            else if (formaPago == "20")
            {
                valor = "OTROS CON UTILIZACION DEL SISTEMA FINANCIERO";
            }
            else if (formaPago == "21")
            {
                valor = "ENDOSO DE TÍTULOS";
            }

            return valor;
        }

        /// <summary>
        /// Formats with two decimals and no group separators, then turns every "," into ".".
        /// Example: 1234.5 becomes "1234.50".
        /// </summary>
        private static string formatDouble(double num)
        {
            return string.Format("{0:0.00}", num).Replace(",", ".");
        }
    }
}
