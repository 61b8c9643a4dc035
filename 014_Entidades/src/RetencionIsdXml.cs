/*
 * Reads an SRI authorization XML that carries an embedded withholding receipt, keeps only its ISD
 * withholdings (tax code 6) in a header-plus-details model, and saves that model through database
 * procedures. RetencionIsdXmlParser turns a file or string into a RetencionIsdXmlComprobante.
 * Problems found while reading go into Errores, which block saving, or into Advertencias, which do
 * not; parsing failures are recorded rather than thrown. RetencionIsdXml.Guardar accepts only a
 * comprobante whose EsValido is true. It serializes the Detalles into an XML parameter and maps
 * the first result row to a RetencionIsdXmlResultadoGuardado. Consultar and Obtener read stored
 * receipts back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Entidades
{
    /// Detalle estructurado de una retencion ISD dentro de un documento de sustento.
    public class RetencionIsdXmlDetalle
    {
        /// <summary>
        /// 1-based position of the docSustento element among all docSustento elements of the
        /// receipt, as counted in LeerDetalles.
        /// </summary>
        public int PosicionDocSustento { get; set; }
        /// <summary>
        /// 1-based position among every retencion of its document, non-ISD ones included, so the
        /// first ISD detail can carry position 2 when a non-ISD retencion precedes it.
        /// </summary>
        public int PosicionRetencion { get; set; }
        public string CodSustento { get; set; }
        public string CodDocSustento { get; set; }
        public string NumDocSustento { get; set; }
        /// <summary>
        /// When the document's own date does not parse, LeerDetalles stores the receipt's
        /// FechaEmision here instead and also records an error.
        /// </summary>
        public DateTime FechaEmisionDocSustento { get; set; }
        public string NumAutDocSustento { get; set; }
        /// <summary>
        /// Null when fechaRegistroContable is missing or not in a day/month/year form; it is then
        /// left out of the XML sent by Guardar.
        /// </summary>
        public DateTime? FechaRegistroContable { get; set; }
        public string PagoLocExt { get; set; }
        public decimal ImporteTotal { get; set; }
        public string CodigoImpuesto { get; set; }
        public string CodigoRetencion { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal PorcentajeRetener { get; set; }
        public decimal ValorRetenido { get; set; }
        public string FormaPago { get; set; }
    }

    /// Cabecera de un comprobante electronico de retencion ISD leido del XML SRI.
    public class RetencionIsdXmlComprobante
    {
        public string Estado { get; set; }
        public string NumeroAutorizacion { get; set; }
        public DateTime FechaAutorizacion { get; set; }
        public string ClaveAcceso { get; set; }
        public string VersionComprobante { get; set; }
        public string RucEmisor { get; set; }
        public string RazonSocialEmisor { get; set; }
        public string CodDoc { get; set; }
        public string Establecimiento { get; set; }
        public string PuntoEmision { get; set; }
        public string Secuencial { get; set; }
        public string RucSujetoRetenido { get; set; }
        public string TipoIdentificacionSujetoRetenido { get; set; }
        public string RazonSocialSujetoRetenido { get; set; }
        public DateTime FechaEmision { get; set; }
        public string PeriodoFiscal { get; set; }
        public string XmlOriginal { get; set; }
        /// <summary>
        /// Holds only withholdings with tax code 6; other codes are reported in Advertencias and
        /// never stored here.
        /// </summary>
        public List<RetencionIsdXmlDetalle> Detalles { get; set; }
        public List<string> Advertencias { get; set; }
        public List<string> Errores { get; set; }

        /// <summary>
        /// Starts all three lists empty and non-null, so the parser and EsValido can use them
        /// without null checks.
        /// </summary>
        public RetencionIsdXmlComprobante()
        {
            Detalles = new List<RetencionIsdXmlDetalle>();
            Advertencias = new List<string>();
            Errores = new List<string>();
        }

        /// <summary>
        /// Warnings never affect validity; the receipt must have no error at all and at least one
        /// ISD detail.
        /// </summary>
        public bool EsValido { get { return Errores.Count == 0 && Detalles.Count > 0; } }

        /// <summary>
        /// Sum of ValorRetenido over all details; 0 when there are none.
        /// </summary>
        public decimal TotalRetenidoIsd
        {
            get
            {
                decimal t = 0;
                foreach (RetencionIsdXmlDetalle d in Detalles) t += d.ValorRetenido;
                return t;
            }
        }
    }

    public class RetencionIsdXmlResultadoGuardado
    {
        public int IdRetencionIsd { get; set; }
        public bool FueInsertado { get; set; }
        public string Estado { get; set; }
        public string Mensaje { get; set; }
        /// <summary>
        /// The comparison ignores case, so "duplicado" also counts as a duplicate.
        /// </summary>
        public bool EsDuplicado { get { return string.Equals(Estado, "DUPLICADO", StringComparison.OrdinalIgnoreCase); } }
        /// <summary>
        /// A duplicate counts as success, so importing the same receipt twice is not reported as a
        /// failure even though nothing new was inserted.
        /// </summary>
        public bool Exito { get { return FueInsertado || EsDuplicado; } }
    }

    // ------------------------------------------------------------------
    // Parser del XML SRI de retencion ISD
    // ------------------------------------------------------------------
    public static class RetencionIsdXmlParser
    {
        /// <summary>
        /// Compared with the receipt's version attribute ignoring case; any other value, an empty
        /// one included, becomes an error.
        /// </summary>
        const string VersionSoportada = "2.0.0";

        /// <summary>
        /// Only a missing or blank path throws here; everything after the file is read is reported
        /// through the returned object. codEmpresa is passed through unchanged.
        /// </summary>
        public static RetencionIsdXmlComprobante Parse(string rutaArchivo, int codEmpresa, string rucEmpresaActiva)
        {
            if (string.IsNullOrWhiteSpace(rutaArchivo) || !File.Exists(rutaArchivo))
                throw new FileNotFoundException("No se encontro el archivo XML seleccionado.", rutaArchivo ?? "");

            return ParseXml(File.ReadAllText(rutaArchivo), codEmpresa, rucEmpresaActiva);
        }

        /// <summary>
        /// Never throws for bad content: XmlException and any other exception are caught and turned
        /// into an error message. A null input is stored as an empty XmlOriginal, and its reader
        /// failure is caught by the general handler.
        /// </summary>
        public static RetencionIsdXmlComprobante ParseXml(string contenidoXml, int codEmpresa, string rucEmpresaActiva)
        {
            RetencionIsdXmlComprobante comp = new RetencionIsdXmlComprobante();
            comp.XmlOriginal = contenidoXml ?? "";

            try
            {
                XDocument docAut = CargarXmlSeguro(contenidoXml);
                XElement aut = docAut.Root;
                // The outer root must be named autorizacion, ignoring case and namespace;
                // otherwise the method returns at once with this one error and no other fields
                // filled.
                if (aut == null || !string.Equals(aut.Name.LocalName, "autorizacion", StringComparison.OrdinalIgnoreCase))
                { comp.Errores.Add("El archivo no tiene el envoltorio de autorizacion del SRI (<autorizacion>)."); return comp; }

                comp.Estado = Texto(aut.Element("estado"));
                comp.NumeroAutorizacion = Texto(aut.Element("numeroAutorizacion"));

                string fechaAut = Texto(aut.Element("fechaAutorizacion"));
                // The authorization date is optional for parsing to continue; a bad value only
                // adds an error, which later makes EsValido false.
                DateTime dFechaAut; if (TryFechaAutorizacion(fechaAut, out dFechaAut)) comp.FechaAutorizacion = dFechaAut;
                else comp.Errores.Add("La fecha de autorizacion no es valida: '" + fechaAut + "'.");

                string comprobanteTexto = null;
                XElement nodoComp = aut.Element("comprobante");
                // The receipt travels as text inside the authorization, escaped or in CDATA; Value
                // returns it unescaped so it can be loaded as a second XML document below.
                if (nodoComp != null) comprobanteTexto = nodoComp.Value;   // descodifica CDATA / entidades
                if (string.IsNullOrWhiteSpace(comprobanteTexto))
                { comp.Errores.Add("El archivo no contiene el comprobante de retencion (nodo <comprobante>)."); return comp; }

                XDocument docComp = CargarXmlSeguro(comprobanteTexto);
                XElement cr = docComp.Root;
                if (cr == null || !string.Equals(cr.Name.LocalName, "comprobanteRetencion", StringComparison.OrdinalIgnoreCase))
                { comp.Errores.Add("El comprobante embebido no es un comprobanteRetencion valido."); return comp; }

                // A missing version attribute becomes an empty string, which then fails the
                // version check further down.
                comp.VersionComprobante = (cr.Attribute("version") == null) ? "" : (cr.Attribute("version").Value ?? "").Trim();

                XElement info = cr.Element("infoTributaria");
                XElement icr = cr.Element("infoCompRetencion");
                if (info == null || icr == null)
                { comp.Errores.Add("El comprobante no tiene infoTributaria o infoCompRetencion."); return comp; }

                comp.RucEmisor = Texto(info.Element("ruc"));
                comp.RazonSocialEmisor = Texto(info.Element("razonSocial"));
                comp.CodDoc = Texto(info.Element("codDoc"));
                comp.Establecimiento = Texto(info.Element("estab"));
                comp.PuntoEmision = Texto(info.Element("ptoEmi"));
                comp.Secuencial = Texto(info.Element("secuencial"));
                comp.ClaveAcceso = Texto(info.Element("claveAcceso"));
                // When the authorization has no numeroAutorizacion, the access key is used as the
                // number instead.
                if (string.IsNullOrEmpty(comp.NumeroAutorizacion)) comp.NumeroAutorizacion = comp.ClaveAcceso;
                if (string.IsNullOrEmpty(comp.NumeroAutorizacion)) comp.Errores.Add("El comprobante no contiene numero de autorizacion ni clave de acceso.");

                // Numero del documento contra la clave de acceso; la clave de
                // acceso de 49 digitos prevalece sobre infoTributaria.
                string clave = (comp.ClaveAcceso ?? "").Trim();
                // The key is valid only when it has exactly 49 characters, all ASCII digits; an
                // empty or missing key fails because its length is 0.
                bool claveValida = clave.Length == 49;
                foreach (char ch in clave) if (ch < '0' || ch > '9') { claveValida = false; break; }
                if (!claveValida)
                {
                    comp.Errores.Add("La clave de acceso no tiene 49 digitos numericos; no se puede determinar el numero del documento.");
                }
                else
                {
                    // Offsets are 0-based: characters 25-27 give the establishment, 28-30 the
                    // emission point and 31-39 the sequence number.
                    string claveEstab = clave.Substring(24, 3);
                    string clavePtoEmi = clave.Substring(27, 3);
                    string claveSec = clave.Substring(30, 9);
                    // If infoTributaria says 001-001-000000123 while the key holds
                    // 002-001-000000123, a warning is added and the key's 002 values are kept, so
                    // the key always wins for the document number.
                    if (comp.Establecimiento != claveEstab || comp.PuntoEmision != clavePtoEmi || comp.Secuencial != claveSec)
                        comp.Advertencias.Add("El numero del comprobante de infoTributaria ("
                            + comp.Establecimiento + "-" + comp.PuntoEmision + "-" + comp.Secuencial
                            + ") no coincide con el de la clave de acceso (" + claveEstab + "-" + clavePtoEmi + "-" + claveSec + "). Se registra el de la clave de acceso.");
                    comp.Establecimiento = claveEstab;
                    comp.PuntoEmision = clavePtoEmi;
                    comp.Secuencial = claveSec;

                    // Characters 9-10 of the key are compared with codDoc and characters 11-23
                    // with the issuer RUC; mismatches only warn and the infoTributaria values are
                    // kept.
                    string claveTipoDoc = clave.Substring(8, 2);
                    if (!string.IsNullOrEmpty(comp.CodDoc) && comp.CodDoc != claveTipoDoc)
                        comp.Advertencias.Add("El codDoc de infoTributaria (" + comp.CodDoc + ") no coincide con el de la clave de acceso (" + claveTipoDoc + ").");

                    string claveRuc = clave.Substring(10, 13);
                    if (!string.IsNullOrEmpty(comp.RucEmisor) && comp.RucEmisor != claveRuc)
                        comp.Advertencias.Add("El RUC del emisor (" + comp.RucEmisor + ") no coincide con el de la clave de acceso (" + claveRuc + ").");
                }

                comp.TipoIdentificacionSujetoRetenido = Texto(icr.Element("tipoIdentificacionSujetoRetenido"));
                comp.RazonSocialSujetoRetenido = Texto(icr.Element("razonSocialSujetoRetenido"));
                comp.RucSujetoRetenido = Texto(icr.Element("identificacionSujetoRetenido"));
                comp.PeriodoFiscal = Texto(icr.Element("periodoFiscal"));

                string fEmi = Texto(icr.Element("fechaEmision"));
                // Accepts only day/month/year with slashes; on failure FechaEmision keeps
                // DateTime.MinValue, which the next check uses to tell a failed parse apart.
                DateTime dEmi; if (TryFechaDmy(fEmi, out dEmi)) comp.FechaEmision = dEmi;
                else comp.Errores.Add("La fecha de emision no tiene el formato dd/MM/yyyy: '" + fEmi + "'.");

                // Fecha de emision contra la clave de acceso.
                if (comp.FechaEmision != DateTime.MinValue && claveValida)
                {
                    string claveFecha = clave.Substring(0, 8);
                    string fEmiClave = comp.FechaEmision.ToString("ddMMyyyy", CultureInfo.InvariantCulture);
                    if (claveFecha != fEmiClave)
                        comp.Advertencias.Add("La fecha de emision (" + fEmiClave + ") no coincide con la de la clave de acceso (" + claveFecha + ").");
                }

                // These checks run even when earlier steps already failed, so a single parse can
                // report several errors at once.
                if (!string.Equals(comp.Estado, "AUTORIZADO", StringComparison.OrdinalIgnoreCase))
                    comp.Errores.Add("El comprobante no esta AUTORIZADO (estado: '" + comp.Estado + "').");
                if (!string.Equals(comp.VersionComprobante, VersionSoportada, StringComparison.OrdinalIgnoreCase))
                    comp.Errores.Add("Version de comprobante no soportada (se esperaba 2.0.0, se recibio '" + comp.VersionComprobante + "').");
                if (!string.Equals(comp.CodDoc, "07", StringComparison.OrdinalIgnoreCase))
                    comp.Errores.Add("El documento no es un comprobante de retencion (codDoc: '" + comp.CodDoc + "').");
                // Both RUCs are trimmed and null becomes empty, so a null active RUC matches only
                // a receipt with an empty or missing retained-party identification.
                if (!string.Equals((comp.RucSujetoRetenido ?? "").Trim(), (rucEmpresaActiva ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    comp.Errores.Add("El RUC del sujeto retenido no coincide con la empresa activa.");
                // A missing periodoFiscal is accepted silently; only a present value that is not
                // MM/yyyy produces a warning.
                if (!string.IsNullOrEmpty(comp.PeriodoFiscal))
                {
                    DateTime dPer;
                    if (!DateTime.TryParseExact(comp.PeriodoFiscal.Trim(), "MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dPer))
                        comp.Advertencias.Add("El periodo fiscal '" + comp.PeriodoFiscal + "' no tiene el formato MM/yyyy.");
                }

                // The generic "no ISD withholding" error is added only if no existing error
                // already mentions ISD, so an ISD line dropped for bad numbers does not also raise
                // this message.
                LeerDetalles(cr, comp);
                if (comp.Detalles.Count == 0 && !System.Linq.Enumerable.Any(comp.Errores, x => x.IndexOf("ISD", StringComparison.OrdinalIgnoreCase) >= 0))
                    comp.Errores.Add("El comprobante no contiene ninguna retencion ISD (codigo de impuesto 6).");
            }
            catch (XmlException ex)
            {
                comp.Errores.Add("El archivo no es un XML valido: " + ex.Message);
            }
            catch (Exception ex)
            {
                comp.Errores.Add("No se pudo interpretar el comprobante: " + ex.Message);
            }
            return comp;
        }

        /// <summary>
        /// Walks every docSustento and every retencion inside it, turning each code-6 retencion
        /// with parseable numbers into a detail. Other codes are collected for one summary warning
        /// at the end.
        /// </summary>
        static void LeerDetalles(XElement cr, RetencionIsdXmlComprobante comp)
        {
            XElement docs = cr.Element("docsSustento");
            if (docs == null) { comp.Errores.Add("El comprobante no contiene docsSustento."); return; }

            HashSet<string> codigosNoIsd = new HashSet<string>();
            int posDoc = 0;
            // Document-level fields are read once per docSustento and copied into each ISD detail
            // of that document.
            foreach (XElement ds in docs.Elements("docSustento"))
            {
                posDoc++;
                string codSustento = Texto(ds.Element("codSustento"));
                string codDocSustento = Texto(ds.Element("codDocSustento"));
                string numDocSustento = Texto(ds.Element("numDocSustento"));
                string numAutDocSustento = Texto(ds.Element("numAutDocSustento"));
                string pagoLocExt = Texto(ds.Element("pagoLocExt"));
                DateTime fechaDoc; bool fechaDocOk = TryFechaDmy(Texto(ds.Element("fechaEmisionDocSustento")), out fechaDoc);
                DateTime? fechaRegContable = null;
                DateTime fRc; if (TryFechaDmy(Texto(ds.Element("fechaRegistroContable")), out fRc)) fechaRegContable = fRc;
                // An unparseable or missing importeTotal is not reported and leaves the value at
                // 0.
                decimal importeTotal; TryDecimalInv(Texto(ds.Element("importeTotal")), out importeTotal);
                string formaPago = LeerPrimeraFormaPago(ds);

                XElement rets = ds.Element("retenciones");
                // A document without a retenciones element is skipped without an error, though it
                // still counts toward posDoc.
                if (rets == null) continue;
                int posRet = 0;
                foreach (XElement r in rets.Elements("retencion"))
                {
                    posRet++;
                    string codigo = Texto(r.Element("codigo"));
                    // Only the exact text "6" selects ISD; blank codes are skipped without being
                    // listed in the warning.
                    if (!string.Equals(codigo, "6", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(codigo)) codigosNoIsd.Add(codigo);
                        continue;
                    }
                    decimal baseImp; bool okB = TryDecimalInv(Texto(r.Element("baseImponible")), out baseImp);
                    decimal pct; bool okP = TryDecimalInv(Texto(r.Element("porcentajeRetener")), out pct);
                    decimal valor; bool okV = TryDecimalInv(Texto(r.Element("valorRetenido")), out valor);
                    // If any of the three amounts fails to parse, an error is recorded and the
                    // retencion is not added, so it cannot reach the database.
                    if (!okB || !okP || !okV)
                    { comp.Errores.Add("Una retencion ISD tiene valores numericos invalidos (documento " + posDoc + ", retencion " + posRet + ")."); continue; }
                    // A bad document date is an error but does not stop the detail from being
                    // added; the receipt's emission date is used in its place below.
                    if (!fechaDocOk)
                        comp.Errores.Add("El documento de sustento " + posDoc + " no tiene una fecha de emision valida (dd/MM/yyyy).");
                    // tolerancia de un centavo por redondeo
                    decimal cuadre = Math.Abs((baseImp * pct / 100m) - valor);
                    // The threshold is 0.01. With base 1000 and 5 percent the expected value is
                    // 50; a retained value of 50.01 passes, 50.02 records an error, but the detail
                    // is still added.
                    if (cuadre > new decimal(1, 0, 0, false, 2))
                        comp.Errores.Add("La retencion ISD (documento " + posDoc + ", retencion " + posRet + ") no cuadra: base * porcentaje / 100 difiere del valor retenido en mas de 0.01.");

                    comp.Detalles.Add(new RetencionIsdXmlDetalle
                    {
                        PosicionDocSustento = posDoc,
                        PosicionRetencion = posRet,
                        CodSustento = codSustento,
                        CodDocSustento = codDocSustento,
                        NumDocSustento = numDocSustento,
                        FechaEmisionDocSustento = fechaDocOk ? fechaDoc : comp.FechaEmision,
                        NumAutDocSustento = numAutDocSustento,
                        FechaRegistroContable = fechaRegContable,
                        PagoLocExt = pagoLocExt,
                        ImporteTotal = importeTotal,
                        CodigoImpuesto = codigo,
                        CodigoRetencion = Texto(r.Element("codigoRetencion")),
                        BaseImponible = baseImp,
                        PorcentajeRetener = pct,
                        ValorRetenido = valor,
                        FormaPago = formaPago
                    });
                }
            }
            // The set lists each code once, sorted; the warning does not block saving.
            if (codigosNoIsd.Count > 0)
                comp.Advertencias.Add("El comprobante incluye retenciones con codigo(s) distinto(s) de ISD: "
                    + string.Join(", ", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(codigosNoIsd, x => x))) + ". Solo se guardara la parte ISD (codigo 6).");
        }

        /// <summary>
        /// Returns formaPago of the first pago element only, or an empty string when pagos or pago
        /// is missing.
        /// </summary>
        static string LeerPrimeraFormaPago(XElement docSustento)
        {
            XElement pagos = docSustento.Element("pagos");
            if (pagos == null) return "";
            XElement p = System.Linq.Enumerable.FirstOrDefault(pagos.Elements("pago"));
            if (p == null) return "";
            return Texto(p.Element("formaPago"));
        }

        /// <summary>
        /// DTD processing is prohibited and no resolver is set, so a document with a DOCTYPE raises
        /// XmlException, which ParseXml reports as an invalid XML. Comments and processing
        /// instructions are dropped while loading.
        /// </summary>
        static XDocument CargarXmlSeguro(string xml)
        {
            XmlReaderSettings s = new XmlReaderSettings();
            s.DtdProcessing = DtdProcessing.Prohibit;
            s.XmlResolver = null;
            s.IgnoreComments = true;
            s.IgnoreProcessingInstructions = true;
            using (StringReader sr = new StringReader(xml))
            using (XmlReader r = XmlReader.Create(sr, s))
            {
                return XDocument.Load(r);
            }
        }

        static string Texto(XElement e)
        {
            // Missing elements give an empty string instead of null, so callers compare and
            // concatenate without null checks. The combined text of all child nodes is returned,
            // trimmed.
            return e == null ? "" : (e.Value ?? "").Trim();
        }

        // Fechas del SRI dentro del comprobante (dd/MM/yyyy) y de la autorizacion
        // (ISO, con o sin offset).
        static bool TryFechaDmy(string s, out DateTime d)
        {
            // Both padded and unpadded forms are accepted, so a day or month written with one
            // digit still parses.
            return DateTime.TryParseExact((s ?? "").Trim(), new string[] { "dd/MM/yyyy", "d/M/yyyy" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        static bool TryFechaAutorizacion(string s, out DateTime d)
        {
            s = (s ?? "").Trim();
            DateTimeOffset dto;
            // When the text has an offset, the clock time is kept as written and the offset is
            // dropped; DateTime.TryParse is the fallback for text DateTimeOffset rejects.
            if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dto))
            {
                d = dto.DateTime;
                return true;
            }
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        }

        static bool TryDecimalInv(string s, out decimal d)
        {
            // Invariant culture with NumberStyles.Number means a dot is the decimal separator;
            // thousands separators and a leading or trailing sign are also accepted.
            return decimal.TryParse((s ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d);
        }
    }

    // ------------------------------------------------------------------
    // Persistencia (spRetencionIsdXml_*)
    // ------------------------------------------------------------------
    public class RetencionIsdXml
    {
        /// <summary>
        /// Thin wrapper over the parser; it throws only for a missing file, like Parse.
        /// </summary>
        public RetencionIsdXmlComprobante LeerComprobante(string rutaArchivo, int codEmpresa, string rucEmpresaActiva)
        {
            return RetencionIsdXmlParser.Parse(rutaArchivo, codEmpresa, rucEmpresaActiva);
        }

        public RetencionIsdXmlResultadoGuardado Guardar(RetencionIsdXmlComprobante comp, int codEmpresa, string usuario)
        {
            if (comp == null) throw new ArgumentNullException("comp");
            // Callers must parse first and keep only comprobantes with no errors and at least one
            // ISD detail; anything else throws before the database is touched.
            if (!comp.EsValido) throw new InvalidOperationException("El comprobante ISD no es valido para guardar.");

            string detallesXml = ConstruirDetallesXml(comp);

            // String fields go through the sized overload, which sends an empty string for null
            // rather than DBNull. Ints and dates use the object overload.
            SqlParameter[] pars = new SqlParameter[]
            {
                Param("@CodEmpresa", SqlDbType.Int, codEmpresa),
                Param("@Estado", SqlDbType.VarChar, 20, comp.Estado),
                Param("@NumeroAutorizacion", SqlDbType.VarChar, 49, comp.NumeroAutorizacion),
                Param("@FechaAutorizacion", SqlDbType.DateTime, comp.FechaAutorizacion),
                Param("@ClaveAcceso", SqlDbType.VarChar, 49, comp.ClaveAcceso),
                Param("@VersionComprobante", SqlDbType.VarChar, 10, comp.VersionComprobante),
                Param("@RucEmisor", SqlDbType.VarChar, 13, comp.RucEmisor),
                Param("@RazonSocialEmisor", SqlDbType.VarChar, 300, comp.RazonSocialEmisor),
                Param("@CodDoc", SqlDbType.VarChar, 2, comp.CodDoc),
                Param("@Establecimiento", SqlDbType.VarChar, 3, comp.Establecimiento),
                Param("@PuntoEmision", SqlDbType.VarChar, 3, comp.PuntoEmision),
                Param("@Secuencial", SqlDbType.VarChar, 15, comp.Secuencial),
                Param("@RucSujetoRetenido", SqlDbType.VarChar, 13, comp.RucSujetoRetenido),
                Param("@TipoIdentificacionSujetoRetenido", SqlDbType.VarChar, 2, comp.TipoIdentificacionSujetoRetenido),
                Param("@RazonSocialSujetoRetenido", SqlDbType.VarChar, 300, comp.RazonSocialSujetoRetenido),
                Param("@FechaEmision", SqlDbType.Date, comp.FechaEmision),
                Param("@PeriodoFiscal", SqlDbType.VarChar, 7, comp.PeriodoFiscal),
                Param("@XmlOriginal", SqlDbType.NVarChar, -1, comp.XmlOriginal),
                Param("@UsuarioImportacion", SqlDbType.VarChar, 50, usuario),
                new SqlParameter("@DetallesXml", SqlDbType.Xml) { Value = detallesXml }
            };

            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataSet ds = datos.EjecutarSP("spRetencionIsdXml_Guardar", pars);

            RetencionIsdXmlResultadoGuardado res = new RetencionIsdXmlResultadoGuardado();
            // Only the first row of the first result table is read; columns it lacks fall back to
            // 0, false or an empty string.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow row = ds.Tables[0].Rows[0];
                res.IdRetencionIsd = LeerInt(row, "IdRetencionIsd");
                res.FueInsertado = LeerBool(row, "FueInsertado");
                res.Estado = LeerStr(row, "Estado");
                res.Mensaje = LeerStr(row, "Mensaje");
            }
            else
            {
                // Estado is set to ERROR so both EsDuplicado and Exito come out false.
                res.IdRetencionIsd = 0; res.FueInsertado = false; res.Estado = "ERROR";
                res.Mensaje = "No se pudo guardar el comprobante ISD (sin respuesta del procedimiento).";
            }
            return res;
        }

        public DataTable Consultar(int codEmpresa, int anio, int mes)
        {
            SqlParameter[] pars = new SqlParameter[]
            {
                Param("@CodEmpresa", SqlDbType.Int, codEmpresa),
                Param("@Anio", SqlDbType.Int, anio),
                Param("@Mes", SqlDbType.Int, mes)
            };
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            DataSet ds = datos.EjecutarSP("spRetencionIsdXml_Consultar", pars);
            // Returns an empty table rather than null when the procedure yields nothing, so
            // callers can bind or iterate directly.
            if (ds == null || ds.Tables.Count <= 0) return new DataTable();
            return ds.Tables[0];
        }

        public DataSet Obtener(int codEmpresa, int idRetencionIsd)
        {
            SqlParameter[] pars = new SqlParameter[]
            {
                Param("@CodEmpresa", SqlDbType.Int, codEmpresa),
                Param("@IdRetencionIsd", SqlDbType.Int, idRetencionIsd)
            };
            DBAccess.DBDatos datos = new DBAccess.DBDatos();
            // The DataSet is returned exactly as the procedure produced it, with no check for null
            // or for the number of tables.
            return datos.EjecutarSP("spRetencionIsdXml_Obtener", pars);
        }

        /// <summary>
        /// Builds one Detalle element per ISD detail. Numbers are written with invariant culture
        /// and dates as yyyy-MM-dd, so the database side reads them the same way on any machine.
        /// </summary>
        static string ConstruirDetallesXml(RetencionIsdXmlComprobante comp)
        {
            XElement raiz = new XElement("Detalles");
            foreach (RetencionIsdXmlDetalle d in comp.Detalles)
            {
                XElement det = new XElement("Detalle",
                    new XElement("PosicionDocSustento", d.PosicionDocSustento),
                    new XElement("PosicionRetencion", d.PosicionRetencion),
                    new XElement("CodSustento", d.CodSustento ?? ""),
                    new XElement("CodDocSustento", d.CodDocSustento ?? ""),
                    new XElement("NumDocSustento", d.NumDocSustento ?? ""),
                    new XElement("FechaEmisionDocSustento", d.FechaEmisionDocSustento.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    new XElement("NumAutDocSustento", d.NumAutDocSustento ?? ""),
                    new XElement("PagoLocExt", d.PagoLocExt ?? ""),
                    new XElement("ImporteTotal", d.ImporteTotal.ToString(CultureInfo.InvariantCulture)),
                    new XElement("CodigoImpuesto", d.CodigoImpuesto ?? ""),
                    new XElement("CodigoRetencion", d.CodigoRetencion ?? ""),
                    new XElement("BaseImponible", d.BaseImponible.ToString(CultureInfo.InvariantCulture)),
                    new XElement("PorcentajeRetener", d.PorcentajeRetener.ToString(CultureInfo.InvariantCulture)),
                    new XElement("ValorRetenido", d.ValorRetenido.ToString(CultureInfo.InvariantCulture)),
                    new XElement("FormaPago", d.FormaPago ?? ""));
                // FechaRegistroContable is appended only when present, so when it appears it is
                // always the last child of Detalle.
                if (d.FechaRegistroContable.HasValue)
                    det.Add(new XElement("FechaRegistroContable", d.FechaRegistroContable.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                raiz.Add(det);
            }
            // Serialized without indentation, so no extra whitespace text reaches the XML
            // parameter.
            return raiz.ToString(SaveOptions.DisableFormatting);
        }

        static SqlParameter Param(string nombre, SqlDbType tipo, object valor)
        {
            // A null value becomes DBNull. Value types such as int and DateTime are boxed and
            // never null here.
            return new SqlParameter(nombre, tipo) { Value = valor ?? (object)DBNull.Value };
        }

        static SqlParameter Param(string nombre, SqlDbType tipo, int tamano, string valor)
        {
            // Null strings are sent as empty strings, so the database receives '' rather than NULL
            // for missing text fields.
            return new SqlParameter(nombre, tipo, tamano) { Value = valor ?? "" };
        }

        static int LeerInt(DataRow row, string col)
        {
            // A column that is absent or DBNull gives 0 instead of throwing, so a partial result
            // row still produces a result object.
            if (!row.Table.Columns.Contains(col) || row[col] == DBNull.Value) return 0;
            return Convert.ToInt32(row[col]);
        }

        static bool LeerBool(DataRow row, string col)
        {
            if (!row.Table.Columns.Contains(col) || row[col] == DBNull.Value) return false;
            return Convert.ToBoolean(row[col]);
        }

        static string LeerStr(DataRow row, string col)
        {
            if (!row.Table.Columns.Contains(col) || row[col] == DBNull.Value) return "";
            return Convert.ToString(row[col]);
        }
    }

    /// Resultado de la contabilizacion del comprobante ISD.
    public class RetencionIsdXmlResultadoContable
    {
        public int IdRetencionIsd { get; set; }
        public int NumeroComprobante { get; set; }
        public decimal TotalIsd { get; set; }
        public DateTime FechaContable { get; set; }
        public string Estado { get; set; }
        public string Mensaje { get; set; }
    }
}
