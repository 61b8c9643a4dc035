/*
 * Turns stored, authorized withholding receipts held as XML into purchase records, one per
 * supporting document (docSustento), and checks each record before it is returned. Consultar
 * confirms that the stored procedure exists, runs it, and groups the returned rows by
 * IdRetencionIsd. It passes each group's XmlOriginal and its selected positions to ParsearCompras,
 * which checks the authorization wrapper and the inner comprobanteRetencion. ConstruirCompra then
 * builds each record with three reader helpers that fill the tax bases, payment forms and
 * withholding lines. Every check throws InvalidOperationException, so one bad receipt stops the
 * whole query; ConstruirResumen flattens the records into a DataTable and NormalizarClaveDocumento
 * supplies the key that rejects duplicates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// One withholding line of a docSustento. LeerRetenciones keeps only lines whose codigo is "6",
    /// and it requires ValorRetenido to equal BaseImponible × PorcentajeRetener / 100 within 0.01.
    /// </summary>
    public class RetencionIsdGalvefenDetalleAir
    {
        public string CodigoRetencion { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal PorcentajeRetener { get; set; }
        public decimal ValorRetenido { get; set; }
    }

    /// <summary>
    /// One supporting document from a withholding receipt, together with the numbering and date of
    /// the receipt that withheld on it. IdRetencionIsd and PosicionDocSustento locate it inside the
    /// stored XML.
    /// </summary>
    public class RetencionIsdGalvefenCompra
    {
        public int IdRetencionIsd { get; set; }
        /// <summary>
        /// 1-based order of the docSustento among its siblings. Every docSustento is counted,
        /// including the ones skipped by the position filter.
        /// </summary>
        public int PosicionDocSustento { get; set; }
        public string NumeroAutorizacionRetencion { get; set; }
        public string RazonSocialProveedor { get; set; }
        public string IdProveedor { get; set; }
        public string CodSustento { get; set; }
        public string TipoComprobante { get; set; }
        /// <summary>
        /// Establecimiento, PuntoEmision and Secuencial are the 3, 3 and 9 digits split from the
        /// 15-digit numDocSustento.
        /// </summary>
        public string Establecimiento { get; set; }
        public string PuntoEmision { get; set; }
        public string Secuencial { get; set; }
        /// <summary>
        /// Holds fechaRegistroContable when the XML has it, otherwise FechaEmision. Consultar sorts
        /// by it, and ConstruirCompra uses its year to choose the payment-form threshold.
        /// </summary>
        public DateTime FechaRegistro { get; set; }
        public DateTime FechaEmision { get; set; }
        public string AutorizacionDocumentoSustento { get; set; }
        /// <summary>
        /// The four bases and the IVA and ICE amounts start at zero and are added up across the tax
        /// lines by LeerImpuestosDocumento.
        /// </summary>
        public decimal BaseNoGraIva { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal BaseImpGrav { get; set; }
        public decimal BaseImpExe { get; set; }
        public decimal MontoIce { get; set; }
        public decimal MontoIva { get; set; }
        public decimal ImporteTotal { get; set; }
        public string PagoLocExt { get; set; }
        public string TipoRegimenExterior { get; set; }
        public string PaisEfectuaPago { get; set; }
        public string AplicaConvenioDobleTributacion { get; set; }
        public string PagoExteriorSujetoRetencion { get; set; }
        public string PagoRegimenFiscalPreferente { get; set; }
        /// <summary>
        /// Distinct, non-blank formaPago values, kept in document order.
        /// </summary>
        public List<string> FormasPago { get; set; }
        public List<RetencionIsdGalvefenDetalleAir> Retenciones { get; set; }
        public string EstablecimientoRetencion { get; set; }
        public string PuntoEmisionRetencion { get; set; }
        public string SecuencialRetencion { get; set; }
        public DateTime FechaEmisionRetencion { get; set; }
        /// <summary>
        /// Parsing leaves this false; ConstruirResumen reads it to choose the DestinoGALVEFEN text.
        /// </summary>
        public bool AnexadaACompraExistente { get; set; }

        /// <summary>
        /// The lists start empty, so TotalRetenido, ConstruirResumen and the count checks work on a
        /// newly built object.
        /// </summary>
        public RetencionIsdGalvefenCompra()
        {
            FormasPago = new List<string>();
            Retenciones = new List<RetencionIsdGalvefenDetalleAir>();
        }

        /// <summary>
        /// Sums every withholding line and gives 0 for an empty list; for example, lines of 10.00
        /// and 2.50 give 12.50.
        /// </summary>
        public decimal TotalRetenido
        {
            get { return Retenciones.Sum(x => x.ValorRetenido); }
        }

        /// <summary>
        /// Key that Consultar compares to find two receipts naming the same supporting document.
        /// Formatting differences are flattened as described at NormalizarClaveDocumento.
        /// </summary>
        public string ClaveDocumento
        {
            get
            {
                return RetencionIsdGalvefen.NormalizarClaveDocumento(
                    IdProveedor,
                    TipoComprobante,
                    Establecimiento,
                    PuntoEmision,
                    Secuencial,
                    AutorizacionDocumentoSustento);
            }
        }
    }

    public class RetencionIsdGalvefen
    {
        /// <summary>
        /// Asks SQL Server through object_id whether the procedure exists. Any exception, a null
        /// row or a value other than 1 gives false, so Consultar returns an empty list instead of
        /// failing.
        /// </summary>
        public bool EstaDisponible()
        {
            try
            {
                DBDatos objetoConsultaFunciones = new DBDatos();
                DataRow filaFuncion = objetoConsultaFunciones.RegistroTabla(
                    "select Disponible=case when object_id('dbo.spRetencionIsdXml_ConsultarGalvefen','P') is not null then 1 else 0 end");
                return filaFuncion != null && Convert.ToInt32(filaFuncion["Disponible"]) == 1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// rucEmpresa is not sent to the procedure; it is only compared against
        /// identificacionSujetoRetenido in each XML. semestre is passed through unchanged.
        /// </summary>
        public List<RetencionIsdGalvefenCompra> Consultar(int codEmpresa, int anio, int mes, int semestre, string rucEmpresa)
        {
            List<RetencionIsdGalvefenCompra> compras = new List<RetencionIsdGalvefenCompra>();
            if (!EstaDisponible())
            {
                return compras;
            }

            SqlParameter[] parametros ={
                new SqlParameter("@CodEmpresa", SqlDbType.Int){ Value = codEmpresa },
                new SqlParameter("@Anio", SqlDbType.Int){ Value = anio },
                new SqlParameter("@Mes", SqlDbType.Int){ Value = mes },
                new SqlParameter("@Semestre", SqlDbType.Int){ Value = semestre }};
            DBDatos objetoConsulta = new DBDatos();
            DataSet registros = objetoConsulta.EjecutarSP("spRetencionIsdXml_ConsultarGalvefen", parametros);
            // When there is no data, an empty list is returned without any parsing.
            if (registros == null || registros.Tables.Count == 0 || registros.Tables[0].Rows.Count == 0)
            {
                return compras;
            }

            // The procedure returns one row per selected supporting document, and grouping by
            // IdRetencionIsd parses each receipt's XML once. Example: rows for Id 7 with positions
            // 1 and 3 give one parse and two records, and position 2 is skipped.
            foreach (var comprobante in registros.Tables[0].AsEnumerable().GroupBy(x => Convert.ToInt32(x["IdRetencionIsd"])))
            {
                // Only the first row's XmlOriginal is read; the other rows of the group contribute
                // only their positions.
                string xmlOriginal = Convert.ToString(comprobante.First()["XmlOriginal"]);
                HashSet<int> posiciones = new HashSet<int>(comprobante.Select(x => Convert.ToInt32(x["PosicionDocSustento"])));
                compras.AddRange(ParsearCompras(comprobante.Key, xmlOriginal, rucEmpresa, posiciones));
            }

            // Runs across all receipts after every one has been parsed, so a collision between two
            // different receipts is caught. Example: provider 1790000000001, type 01,
            // 001-001-000000123 in one receipt and 001-001-123 in another give the same key.
            var duplicados = compras.GroupBy(x => x.ClaveDocumento).FirstOrDefault(x => x.Count() > 1);
            if (duplicados != null)
            {
                throw new InvalidOperationException(
                    "Dos comprobantes ISD intentan reportar el mismo documento de sustento: " + duplicados.Key + ".");
            }
            // Sorts by accounting date, then receipt, then position, so a run over the same data
            // gives a stable order.
            return compras.OrderBy(x => x.FechaRegistro).ThenBy(x => x.IdRetencionIsd).ThenBy(x => x.PosicionDocSustento).ToList();
        }

        /// <summary>
        /// Passes Id 0 and no position filter, so every docSustento becomes a record. The checks
        /// and exceptions are the same ones Consultar applies.
        /// </summary>
        public static List<RetencionIsdGalvefenCompra> ParsearXmlAutorizado(string xmlOriginal, string rucEmpresa)
        {
            return ParsearCompras(0, xmlOriginal, rucEmpresa, null);
        }

        /// <summary>
        /// A null list gives an empty table that still has all eight columns.
        /// </summary>
        public static DataTable ConstruirResumen(List<RetencionIsdGalvefenCompra> compras)
        {
            DataTable resumen = new DataTable();
            resumen.Columns.Add("AutorizacionRetencion", typeof(string));
            resumen.Columns.Add("Banco", typeof(string));
            resumen.Columns.Add("DocumentoSustento", typeof(string));
            resumen.Columns.Add("FechaRegistro", typeof(string));
            resumen.Columns.Add("BaseISD", typeof(decimal));
            resumen.Columns.Add("Porcentaje", typeof(decimal));
            resumen.Columns.Add("ValorRetenido", typeof(decimal));
            resumen.Columns.Add("DestinoGALVEFEN", typeof(string));
            foreach (RetencionIsdGalvefenCompra compra in compras ?? new List<RetencionIsdGalvefenCompra>())
            {
                DataRow fila = resumen.NewRow();
                fila["AutorizacionRetencion"] = compra.NumeroAutorizacionRetencion;
                fila["Banco"] = compra.RazonSocialProveedor;
                fila["DocumentoSustento"] = compra.Establecimiento + "-" + compra.PuntoEmision + "-" + compra.Secuencial;
                // Invariant dd/MM/yyyy text, whatever the current culture is.
                fila["FechaRegistro"] = compra.FechaRegistro.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                fila["BaseISD"] = compra.Retenciones.Sum(x => x.BaseImponible);
                // The rate is shown only when there is exactly one line; with none or with several
                // it is 0, while BaseISD and ValorRetenido still add up every line.
                fila["Porcentaje"] = compra.Retenciones.Count == 1 ? compra.Retenciones[0].PorcentajeRetener : 0m;
                fila["ValorRetenido"] = compra.TotalRetenido;
                fila["DestinoGALVEFEN"] = compra.AnexadaACompraExistente ? "Anexada a compra existente" : "Nueva compra GALVEFEN";
                resumen.Rows.Add(fila);
            }
            return resumen;
        }

        /// <summary>
        /// Trims the provider and the type, keeps only the digits of the numbering and of the
        /// authorization, and drops the leading zeros of the sequence. Example: ("1790000000001 ",
        /// "01", "001", "002", "000000045", "12-34") gives "1790000000001|01|001|002|45|1234". The
        /// establishment and emission point keep their zeros, and an all-zero sequence becomes
        /// empty.
        /// </summary>
        public static string NormalizarClaveDocumento(string idProveedor, string tipoComprobante,
            string establecimiento, string puntoEmision, string secuencial, string autorizacion)
        {
            return (idProveedor ?? "").Trim() + "|" +
                (tipoComprobante ?? "").Trim() + "|" +
                SoloDigitos(establecimiento) + "|" +
                SoloDigitos(puntoEmision) + "|" +
                SoloDigitos(secuencial).TrimStart('0') + "|" +
                SoloDigitos(autorizacion);
        }

        /// <summary>
        /// Checks the wrapper and the receipt in a fixed order: root named autorizacion, estado
        /// AUTORIZADO, then the inner comprobanteRetencion and its three required sections. It then
        /// checks the withheld and issuer RUCs and the receipt numbering, and only after that
        /// builds the records. posicionesSeleccionadas null means take every docSustento.
        /// </summary>
        private static List<RetencionIsdGalvefenCompra> ParsearCompras(int idRetencionIsd, string xmlOriginal, string rucEmpresa, HashSet<int> posicionesSeleccionadas)
        {
            XDocument xmlAutorizacion = CargarXmlSeguro(xmlOriginal);
            XElement autorizacionXml = xmlAutorizacion.Root;
            if (autorizacionXml == null || !string.Equals(autorizacionXml.Name.LocalName, "autorizacion", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("El XML ISD almacenado no contiene el nodo autorizacion.");
            }
            // Texto gives "" for a missing element, so a receipt without estado fails this check.
            if (!string.Equals(Texto(Hijo(autorizacionXml, "estado")), "AUTORIZADO", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("El comprobante ISD almacenado no esta AUTORIZADO.");
            }
            string numeroAutorizacionRetencion = Texto(Hijo(autorizacionXml, "numeroAutorizacion"));
            // The text of the comprobante element is itself XML and is loaded as a second
            // document. An empty value makes the load throw XmlException rather than
            // InvalidOperationException.
            XDocument xmlComprobante = CargarXmlSeguro(Texto(Hijo(autorizacionXml, "comprobante")));
            XElement comprobante = xmlComprobante.Root;
            if (comprobante == null || !string.Equals(comprobante.Name.LocalName, "comprobanteRetencion", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("El XML ISD almacenado no contiene comprobanteRetencion.");
            }

            XElement tributaria = Hijo(comprobante, "infoTributaria");
            XElement infoRetencion = Hijo(comprobante, "infoCompRetencion");
            XElement docs = Hijo(comprobante, "docsSustento");
            if (tributaria == null || infoRetencion == null || docs == null)
            {
                throw new InvalidOperationException("El XML ISD no contiene toda la estructura obligatoria.");
            }

            string rucRetenido = Texto(Hijo(infoRetencion, "identificacionSujetoRetenido"));
            // Exact, case-sensitive comparison. Texto has already trimmed the XML value,
            // rucEmpresa is trimmed here, and a null rucEmpresa compares as "".
            if (!string.Equals(rucRetenido, (rucEmpresa ?? "").Trim(), StringComparison.Ordinal))
            {
                throw new InvalidOperationException("El RUC retenido del XML ISD no coincide con la empresa activa.");
            }

            string rucEmisor = Texto(Hijo(tributaria, "ruc"));
            // The issuer RUC must be exactly 13 digits, and it becomes IdProveedor of every
            // record.
            if (rucEmisor.Length != 13 || !EsSoloDigitos(rucEmisor))
            {
                throw new InvalidOperationException("El RUC del banco emisor no es valido.");
            }

            DateTime fechaRetencion = FechaDmy(Texto(Hijo(infoRetencion, "fechaEmision")), "fecha de emision de la retencion");
            string estabRet = Texto(Hijo(tributaria, "estab"));
            string ptoRet = Texto(Hijo(tributaria, "ptoEmi"));
            string secRet = Texto(Hijo(tributaria, "secuencial"));
            // estab and ptoEmi must be exactly 3 digits; secuencial may be any non-empty run of
            // digits.
            if (!EsNumeracion(estabRet, 3) || !EsNumeracion(ptoRet, 3) || string.IsNullOrWhiteSpace(secRet) || !EsSoloDigitos(secRet))
            {
                throw new InvalidOperationException("La numeracion del comprobante de retencion ISD no es valida.");
            }

            List<RetencionIsdGalvefenCompra> compras = new List<RetencionIsdGalvefenCompra>();
            // Counting before the filter keeps these numbers in line with the PosicionDocSustento
            // values the procedure returned.
            int posicion = 0;
            foreach (XElement doc in Elementos(docs, "docSustento"))
            {
                posicion++;
                if (posicionesSeleccionadas != null && !posicionesSeleccionadas.Contains(posicion))
                {
                    continue;
                }
                RetencionIsdGalvefenCompra compra = ConstruirCompra(idRetencionIsd, posicion, numeroAutorizacionRetencion, rucEmisor,
                    Texto(Hijo(tributaria, "razonSocial")), estabRet, ptoRet, secRet, fechaRetencion, doc);
                compras.Add(compra);
            }
            // Also thrown when the filter positions match no docSustento in the XML.
            if (compras.Count == 0)
            {
                throw new InvalidOperationException("El comprobante ISD no contiene documentos de sustento para el periodo seleccionado.");
            }
            return compras;
        }

        /// <summary>
        /// Builds and checks one record. The date and numbering checks run first, then the three
        /// readers, then the foreign-payment and payment-form rules, so the first failing rule sets
        /// the exception message.
        /// </summary>
        private static RetencionIsdGalvefenCompra ConstruirCompra(int idRetencionIsd, int posicionDoc,
            string numeroAutorizacionRetencion, string rucEmisor, string razonSocialEmisor,
            string estabRet, string ptoRet, string secRet, DateTime fechaRetencion, XElement doc)
        {
            // Separators are stripped before the length check, so "001-002-000000123" counts as 15
            // digits.
            string numDocSustento = SoloDigitos(Texto(Hijo(doc, "numDocSustento")));
            if (numDocSustento.Length != 15)
            {
                throw new InvalidOperationException("El documento de sustento ISD debe tener 15 digitos (establecimiento, punto y secuencial).");
            }
            // The authorization is kept as digits only and must be 3 to 49 of them long.
            string autorizacionSustento = SoloDigitos(Texto(Hijo(doc, "numAutDocSustento")));
            if (autorizacionSustento.Length < 3 || autorizacionSustento.Length > 49)
            {
                throw new InvalidOperationException("La autorizacion del documento de sustento ISD debe tener entre 3 y 49 digitos.");
            }
            DateTime fechaEmisionSustento = FechaDmy(Texto(Hijo(doc, "fechaEmisionDocSustento")), "fecha de emision del documento de sustento");
            DateTime fechaRegistro = fechaEmisionSustento;
            // A blank accounting date leaves FechaRegistro equal to the emission date of the
            // supporting document.
            string fechaContable = Texto(Hijo(doc, "fechaRegistroContable"));
            if (!string.IsNullOrWhiteSpace(fechaContable))
            {
                fechaRegistro = FechaDmy(fechaContable, "fecha de registro contable");
            }

            RetencionIsdGalvefenCompra compra = new RetencionIsdGalvefenCompra
            {
                IdRetencionIsd = idRetencionIsd,
                PosicionDocSustento = posicionDoc,
                NumeroAutorizacionRetencion = numeroAutorizacionRetencion,
                RazonSocialProveedor = razonSocialEmisor,
                IdProveedor = rucEmisor,
                CodSustento = Texto(Hijo(doc, "codSustento")),
                TipoComprobante = Texto(Hijo(doc, "codDocSustento")),
                Establecimiento = numDocSustento.Substring(0, 3),
                PuntoEmision = numDocSustento.Substring(3, 3),
                Secuencial = numDocSustento.Substring(6, 9),
                FechaRegistro = fechaRegistro,
                FechaEmision = fechaEmisionSustento,
                AutorizacionDocumentoSustento = autorizacionSustento,
                ImporteTotal = DecimalObligatorio(Hijo(doc, "importeTotal"), "importe total"),
                PagoLocExt = Texto(Hijo(doc, "pagoLocExt")),
                TipoRegimenExterior = Texto(Hijo(doc, "tipoRegi")),
                PaisEfectuaPago = Texto(Hijo(doc, "paisEfecPago")),
                AplicaConvenioDobleTributacion = Texto(Hijo(doc, "aplicConvDobTrib")),
                PagoExteriorSujetoRetencion = Texto(Hijo(doc, "pagExtSujRetNorLeg")),
                PagoRegimenFiscalPreferente = Texto(Hijo(doc, "pagoRegFis")),
                EstablecimientoRetencion = estabRet,
                PuntoEmisionRetencion = ptoRet,
                SecuencialRetencion = secRet,
                FechaEmisionRetencion = fechaRetencion
            };

            // Only the length is checked here; CodSustento and TipoComprobante may be any 2
            // characters.
            if (compra.CodSustento.Length != 2 || compra.TipoComprobante.Length != 2)
            {
                throw new InvalidOperationException("El codigo de sustento o tipo de comprobante del XML ISD no es valido.");
            }
            // The readers run before the checks below because the payment-form threshold reads
            // FormasPago. Each reader can throw its own exception first.
            LeerImpuestosDocumento(doc, compra);
            LeerFormasPago(doc, compra);
            LeerRetenciones(doc, compra);

            // Exact match, so values such as "1" or " 01" inside a padded field fail; Texto has
            // already trimmed the outer spaces.
            if (compra.PagoLocExt != "01" && compra.PagoLocExt != "02")
            {
                throw new InvalidOperationException("El campo pagoLocExt del XML ISD debe ser 01 o 02.");
            }
            // With a foreign payment ("02"), the country, treaty and subject-to-withholding fields
            // are required; tipoRegi and pagoRegFis may stay empty.
            if (compra.PagoLocExt == "02" &&
                (string.IsNullOrWhiteSpace(compra.PaisEfectuaPago) ||
                 string.IsNullOrWhiteSpace(compra.AplicaConvenioDobleTributacion) ||
                 string.IsNullOrWhiteSpace(compra.PagoExteriorSujetoRetencion)))
            {
                throw new InvalidOperationException("El pago al exterior del XML ISD no contiene todos los campos requeridos por el GALVEFEN.");
            }
            // Example: FechaRegistro 15/03/2025, ImporteTotal 500.00 and no pagos throws, because
            // 500 >= 500. The same amount dated 2024 passes, because that threshold is 1000.
            int dolaresFormaPago = fechaRegistro.Year >= 2025 ? 500 : 1000;
            if (compra.ImporteTotal >= dolaresFormaPago && compra.FormasPago.Count == 0)
            {
                throw new InvalidOperationException("El documento de sustento ISD requiere forma de pago para el GALVEFEN.");
            }
            return compra;
        }

        /// <summary>
        /// Requires impuestosDocSustento with at least one impuestoDocSustento. Every line must
        /// have a numeric base, rate and value, even when only the value is used.
        /// </summary>
        private static void LeerImpuestosDocumento(XElement doc, RetencionIsdGalvefenCompra compra)
        {
            XElement impuestosDoc = Hijo(doc, "impuestosDocSustento");
            if (impuestosDoc == null)
            {
                throw new InvalidOperationException("El documento de sustento ISD no contiene impuestosDocSustento.");
            }
            int cantidad = 0;
            foreach (XElement impuesto in Elementos(impuestosDoc, "impuestoDocSustento"))
            {
                cantidad++;
                string tipo = Texto(Hijo(impuesto, "codImpuestoDocSustento"));
                // NormalizarCodigo makes "06" and "6" compare equal, and a blank code becomes "0".
                string codigo = NormalizarCodigo(Texto(Hijo(impuesto, "codigoPorcentaje")));
                decimal baseImponible = DecimalObligatorio(Hijo(impuesto, "baseImponible"), "base imponible del documento de sustento");
                decimal tarifa = DecimalObligatorio(Hijo(impuesto, "tarifa"), "tarifa del documento de sustento");
                decimal valor = DecimalObligatorio(Hijo(impuesto, "valorImpuesto"), "valor del impuesto del documento de sustento");
                // Tipo "2" lines are sorted into one of four bases: codigo 6 goes to BaseNoGraIva
                // and 7 to BaseImpExe. Otherwise a zero rate goes to BaseImponible and any other
                // rate to BaseImpGrav, so codigo 2 with tarifa 12 adds to BaseImpGrav.
                if (tipo == "2")
                {
                    if (codigo == "6")
                    {
                        compra.BaseNoGraIva += baseImponible;
                    }
                    else if (codigo == "7")
                    {
                        compra.BaseImpExe += baseImponible;
                    }
                    else if (tarifa == 0m)
                    {
                        compra.BaseImponible += baseImponible;
                    }
                    else
                    {
                        compra.BaseImpGrav += baseImponible;
                    }
                    // Added for every tipo "2" line, whichever base received the amount.
                    compra.MontoIva += valor;
                }
                else if (tipo == "3")
                {
                    compra.MontoIce += valor;
                }
                else
                {
                    // Any other tipo stops parsing, and the raw value is shown in the message.
                    throw new InvalidOperationException("El documento de sustento ISD contiene un impuesto no soportado por compras GALVEFEN: " + tipo + ".");
                }
            }
            // Reached when impuestosDocSustento exists but has no impuestoDocSustento children.
            if (cantidad == 0)
            {
                throw new InvalidOperationException("El documento de sustento ISD no contiene detalle de impuestos.");
            }
        }

        /// <summary>
        /// pagos is optional. Without it FormasPago stays empty, which can trigger the payment-form
        /// threshold exception in ConstruirCompra.
        /// </summary>
        private static void LeerFormasPago(XElement doc, RetencionIsdGalvefenCompra compra)
        {
            XElement pagos = Hijo(doc, "pagos");
            if (pagos == null)
            {
                return;
            }
            foreach (XElement pago in Elementos(pagos, "pago"))
            {
                string formaPago = Texto(Hijo(pago, "formaPago"));
                if (!string.IsNullOrWhiteSpace(formaPago) && !compra.FormasPago.Contains(formaPago))
                {
                    compra.FormasPago.Add(formaPago);
                }
            }
        }

        /// <summary>
        /// Requires a retenciones element. Lines whose codigo is not "6" are skipped without error,
        /// but at least one line with codigo "6" must remain.
        /// </summary>
        private static void LeerRetenciones(XElement doc, RetencionIsdGalvefenCompra compra)
        {
            XElement retenciones = Hijo(doc, "retenciones");
            if (retenciones == null)
            {
                throw new InvalidOperationException("El documento de sustento no contiene retenciones ISD.");
            }
            foreach (XElement retencion in Elementos(retenciones, "retencion"))
            {
                if (Texto(Hijo(retencion, "codigo")) != "6")
                {
                    continue;
                }
                RetencionIsdGalvefenDetalleAir detalle = new RetencionIsdGalvefenDetalleAir
                {
                    CodigoRetencion = Texto(Hijo(retencion, "codigoRetencion")),
                    BaseImponible = DecimalObligatorio(Hijo(retencion, "baseImponible"), "base imponible ISD"),
                    PorcentajeRetener = DecimalObligatorio(Hijo(retencion, "porcentajeRetener"), "porcentaje ISD"),
                    ValorRetenido = DecimalObligatorio(Hijo(retencion, "valorRetenido"), "valor retenido ISD")
                };
                if (string.IsNullOrWhiteSpace(detalle.CodigoRetencion))
                {
                    throw new InvalidOperationException("El codigo de retencion ISD esta vacio.");
                }
                // Example: base 1000.00 at 5 gives 50.00; a stated 50.01 is accepted and 50.02 is
                // rejected.
                if (Math.Abs(detalle.BaseImponible * detalle.PorcentajeRetener / 100m - detalle.ValorRetenido) > 0.01m)
                {
                    throw new InvalidOperationException("La base, porcentaje y valor de la retencion ISD no cuadran.");
                }
                compra.Retenciones.Add(detalle);
            }
            if (compra.Retenciones.Count == 0)
            {
                throw new InvalidOperationException("El documento de sustento no contiene retenciones con codigo de impuesto 6.");
            }
        }

        /// <summary>
        /// A DTD in the input makes the reader throw XmlException, no external resolver is used,
        /// and comments and processing instructions are dropped. A null string is read as "", which
        /// fails to load.
        /// </summary>
        private static XDocument CargarXmlSeguro(string xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true
            };
            using (StringReader lector = new StringReader(xml ?? ""))
            using (XmlReader reader = XmlReader.Create(lector, settings))
            {
                return XDocument.Load(reader);
            }
        }

        /// <summary>
        /// Looks only at direct children and returns the first one whose local name matches
        /// ignoring case, so namespaces are ignored. A null parent gives null, so chained calls
        /// never throw.
        /// </summary>
        private static XElement Hijo(XElement padre, string nombre)
        {
            return padre == null ? null : padre.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, nombre, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Same matching as Hijo for all matching direct children. A null parent gives an empty
        /// sequence.
        /// </summary>
        private static IEnumerable<XElement> Elementos(XElement padre, string nombre)
        {
            return padre == null ? Enumerable.Empty<XElement>() :
                padre.Elements().Where(x => string.Equals(x.Name.LocalName, nombre, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns "" for a missing element, otherwise the trimmed text of the element and all its
        /// descendants.
        /// </summary>
        private static string Texto(XElement elemento)
        {
            return elemento == null ? "" : (elemento.Value ?? "").Trim();
        }

        /// <summary>
        /// Invariant culture: the dot is the decimal separator and a comma is accepted as a
        /// thousands separator, so "1,234.50" gives 1234.50. A missing or blank element throws.
        /// </summary>
        private static decimal DecimalObligatorio(XElement elemento, string campo)
        {
            decimal valor;
            if (!decimal.TryParse(Texto(elemento), NumberStyles.Number, CultureInfo.InvariantCulture, out valor))
            {
                throw new InvalidOperationException("El campo " + campo + " no es numerico.");
            }
            return valor;
        }

        /// <summary>
        /// Accepts day/month/year with or without leading zeros, such as "05/03/2024" or
        /// "5/3/2024". "2024-03-05" throws.
        /// </summary>
        private static DateTime FechaDmy(string valor, string campo)
        {
            DateTime fecha;
            if (!DateTime.TryParseExact((valor ?? "").Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
            {
                throw new InvalidOperationException("El campo " + campo + " no es una fecha valida.");
            }
            return fecha;
        }

        /// <summary>
        /// True only for exactly longitud characters, all of them digits.
        /// </summary>
        private static bool EsNumeracion(string valor, int longitud)
        {
            return (valor ?? "").Length == longitud && EsSoloDigitos(valor);
        }

        /// <summary>
        /// Blank gives false. char.IsDigit accepts any Unicode decimal digit, not only 0-9.
        /// </summary>
        private static bool EsSoloDigitos(string valor)
        {
            return !string.IsNullOrWhiteSpace(valor) && valor.All(char.IsDigit);
        }

        /// <summary>
        /// Keeps the digits in order and drops everything else; null gives "".
        /// </summary>
        private static string SoloDigitos(string valor)
        {
            return new string((valor ?? "").Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Example: "06" gives "6", and "0", "00" or "" give "0".
        /// </summary>
        private static string NormalizarCodigo(string valor)
        {
            string soloDigitos = SoloDigitos(valor).TrimStart('0');
            return soloDigitos == "" ? "0" : soloDigitos;
        }
    }
}
