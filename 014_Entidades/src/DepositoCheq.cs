/*
 * Maps the depositocheq and depositotarj tables onto two entity classes that load, insert, update,
 * delete, count, page and annul records through DBDatos. Each method opens its own DBDatos and
 * builds one SQL string or stored-procedure call by concatenation, and every call carries a
 * company code. The loading constructor fills the private fields from one row, and Agregar and
 * Modificar write those same fields back, so an instance must be filled, by loading or through its
 * properties, before either is called. Paging pairs a count query, which gives the page total,
 * with a stored procedure that returns the rows. Annulling, activating, numbering and positioning
 * are left to stored procedures, and most of their results are read from column 0 of the returned
 * row.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Entity for a row of depositocheq, identified by the pair coddepositocheq and codempresa; the
    /// properties only wrap the private fields that the SQL methods read and write.
    /// </summary>
    public class DepositoCheq
    {
        #region propiedades de la clase
        private int pcoddepositocheq; public int coddepositocheq { get { return pcoddepositocheq; } set { pcoddepositocheq = value; } }
        private DateTime pfecha; public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        private string ptipodoc; public string tipodoc { get { return ptipodoc; } set { ptipodoc = value; } }
        private string ptipo; public string tipo { get { return ptipo; } set { ptipo = value; } }
        private string pdescripcion; public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        private double pmontototal; public double montototal { get { return pmontototal; } set { pmontototal = value; } }
        private int pcodempresa; public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        /// <summary>
        /// Stored as an int flag; ObtenerTodos turns the value 1 into the text ANULADO, and
        /// ObtenerMontoCobrado counts only rows where it is 0.
        /// </summary>
        private int panulado; public int anulado { get { return panulado; } set { panulado = value; } }

        #endregion

        #region constructores de la clase
        /// <summary>
        /// Leaves every field at its default (0, null strings, DateTime.MinValue), so callers set
        /// properties before Agregar or Modificar; the string fields are written as empty text when
        /// null.
        /// </summary>
        public DepositoCheq()
        {
        }

        /// <summary>
        /// Loads one record by code and company; if no row comes back, all fields are reset to
        /// empty values instead of throwing, so callers can tell the two cases apart by
        /// coddepositocheq being 0.
        /// </summary>
        public DepositoCheq(int coddepositocheq, int codempresa)
        {
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("SELECT coddepositocheq,tipodoc,tipo,fecha,descripcion,montototal,codempresa,anulado from depositocheq where coddepositocheq=" + coddepositocheq.ToString() + " and codempresa=" + codempresa.ToString());
            // RegistroTabla gives null when nothing matched, which sends control to the reset
            // block below.
            if (r != null)
            {
                pcoddepositocheq = System.Int32.Parse(r["coddepositocheq"].ToString());
                ptipodoc = r["tipodoc"].ToString();
                ptipo = r["tipo"].ToString();
                // A database null converts to an empty string through ToString, so a missing fecha
                // gets the fixed fallback date rather than failing in Convert.ToDateTime.
                if (r["fecha"].ToString() == "")
                {
                    pfecha = System.Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    // Convert.ToDateTime parses the text with the current culture, so it depends
                    // on how the row's date value was turned into text.
                    pfecha = System.Convert.ToDateTime(r["fecha"].ToString());
                }
                pdescripcion = r["descripcion"].ToString();
                // These Parse calls have no empty-string guard, unlike fecha, so a null
                // montototal, codempresa or anulado in the row makes them throw.
                pmontototal = System.Double.Parse(r["montototal"].ToString());
                pcodempresa = System.Int32.Parse(r["codempresa"].ToString());
                panulado = System.Int32.Parse(r["anulado"].ToString());

                return;
            }
            // Fallback state for a missing record: zero codes and amount, empty strings and the
            // same fallback date used for a null fecha.
            pcoddepositocheq = 0;
            ptipodoc = "";
            ptipo = "";
            pfecha = System.Convert.ToDateTime("01/01/1901");
            pdescripcion = "";
            pmontototal = 0;
            pcodempresa = 0;
            panulado = 0;

        }
        #endregion

        #region acciones con la base de datos
        /// <summary>
        /// Counts the company's deposits; count(*) always returns one row, so indexing cantreg is
        /// valid even when the table has none.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos dt = new DBDatos();
            return System.Int32.Parse(dt.RegistroTabla("select isnull(count(*),0) as cantreg FROM depositocheq where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// Returns every deposit of the company in code order, for listing.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dt = new DBDatos();
            // The anulado column is rewritten as display text, and nombrecliente is taken from a
            // cliente whose tipo matches the deposit's tipo; top 1 has no order by, so with
            // several matches any one of them may be shown.
            return dt.DatosTabla("SELECT coddepositocheq,tipodoc,tipo,fecha,descripcion,montototal,(case when anulado=1 then 'ANULADO' else '' end) as anulado, (select top 1 nombre from cliente c where c.tipo=depositocheq.tipo and c.codempresa=depositocheq.codempresa) as nombrecliente FROM depositocheq where  codempresa=" + codempresa.ToString() + " order by coddepositocheq");
        }

        /// <summary>
        /// Leaves paging entirely to the stored procedure, passing only the company code.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBDatos dt = new DBDatos();
            return dt.DatosTabla("exec spdepositocheqpaginado " + codempresa.ToString());
        }

        /// <summary>
        /// Filtered paging: strsql is a WHERE fragment placed straight before codempresa=, so it
        /// must be empty or end with a connector such as "and "; strsql2 is passed to the stored
        /// procedure inside single quotes.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // An out parameter must be assigned before return; it is set here and then replaced by
            // the counted value.
            totalpaginas = 0;
            DBDatos dt = new DBDatos();
            // Ceiling division in SQL integers: with 25 matching rows and 10 per page, (25-1)/10 +
            // 1 = 3. With 0 rows, (0-1)/10 truncates to 0, giving 1 page. A page size of 0 makes
            // the division fail.
            DataRow r = dt.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM depositocheq where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(r["totalpaginas"].ToString());
            // The row query is a separate call from the count, so the page total and the rows come
            // from two reads of the table.
            return dt.DatosTabla("exec spdepositocheqPaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Tells whether the code is already used within the company; the count is taken rather
        /// than rows fetched, so the answer is false exactly when the count is 0.
        /// </summary>
        public Boolean ExisteReg(int coddepositocheq, int codempresa)
        {
            DBDatos dt = new DBDatos();
            if (System.Int32.Parse(dt.RegistroTabla("select isnull(count(*),0) as cantreg FROM depositocheq where coddepositocheq=" + coddepositocheq.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0) return true;
            return false;
        }

        /// <summary>
        /// Inserts the current field values as a new row; the code must be set beforehand, for
        /// example from ObtenerNumero, since it is written as given.
        /// </summary>
        public void Agregar()
        {
            DBDatos dt = new DBDatos();
            // Quotes in the text fields are doubled so they stay inside SQL literals. The date is
            // written as yyyyMMdd, which SQL Server reads the same under any language setting. The
            // amount has commas turned into dots so that a culture with a decimal comma still
            // gives a SQL number, e.g. 1234,5 becomes 1234.5.
            string strsql = "insert into depositocheq(coddepositocheq,tipodoc,tipo,fecha,descripcion,montototal,codempresa,anulado) values (" + pcoddepositocheq + ",'" + (ptipodoc ?? "").Replace("'", "''") + "','" + (ptipo ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + (pdescripcion ?? "").Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa + ", " + panulado + ")";
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Runs spcorreDepositoCheq for the company and returns column 0 of its first row as an
        /// int.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos dt = new DBDatos();
            return System.Int32.Parse(dt.RegistroTabla("exec spcorreDepositoCheq " + codempresa.ToString() + " ")[0].ToString());
        }

        /// <summary>
        /// Asks the stored procedure where a deposit falls in the paged list at the given page
        /// size; column 0 of the returned row is read as the page and column 1 as the row.
        /// </summary>
        public void ObtenerPosicion(int coddepositocheq, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("exec dbo.spdepositocheqUbicacionPaginado " + codempresa.ToString() + "," + coddepositocheq.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(r[0].ToString());
            fila = int.Parse(r[1].ToString());
        }

        /// <summary>
        /// Rewrites tipo, fecha, descripcion and montototal of the row matching the current code
        /// and company; tipodoc and anulado are not touched, and the key columns are set to the
        /// same values used in the WHERE.
        /// </summary>
        public void Modificar()
        {
            DBDatos dt = new DBDatos();
            // Uses the same quote doubling, yyyyMMdd date and dot decimal as Agregar, so both
            // methods produce the same literal forms.
            string strsql = "update depositocheq set coddepositocheq=" + pcoddepositocheq + ",tipo='" + (ptipo ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + (pdescripcion ?? "").Replace("'", "''") + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", codempresa=  " + pcodempresa + " where coddepositocheq=" + pcoddepositocheq + " and codempresa=" + pcodempresa;
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Sends only the company, code and date to spCorrijeFechas_DCH, in that order, which
        /// differs from the code-then-company order of the other procedure calls; other fields are
        /// not written.
        /// </summary>
        public void ModificarFecha()
        {
            DBDatos dt = new DBDatos();
            string strsql = "exec spCorrijeFechas_DCH " + pcodempresa + " , " + pcoddepositocheq + " ,'" + pfecha.ToString("yyyyMMdd") + "'";
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Deletes by the given keys and ignores the instance fields, so it works on an instance
        /// that was never loaded.
        /// </summary>
        public void Eliminar(int coddepositocheq, int codempresa)
        {
            DBDatos dt = new DBDatos();
            string strsql = "Delete depositocheq where coddepositocheq=" + coddepositocheq + " and codempresa=" + codempresa;
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Runs spAnularCobro with the deposit code and company; it goes through RegistroTabla, and
        /// the returned row is not read.
        /// </summary>
        public void AnularCobro(int coddepositocheq, int codempresa)
        {
            DBDatos dt = new DBDatos();
            dt.RegistroTabla("exec dbo.spAnularCobro " + coddepositocheq + ", " + codempresa + " ");
        }

        /// <summary>
        /// Runs spActivarCobro and hands back column 0 of the returned row as an int through
        /// resultado.
        /// </summary>
        public void ActivarCobro(int coddepositocheq, int codempresa, out int resultado)
        {
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("exec dbo.spActivarCobro " + coddepositocheq + ", " + codempresa + " ");
            resultado = int.Parse(r[0].ToString());
        }

        /// <summary>
        /// Writes codarqueo and origen onto one deposit row; origen has its quotes doubled and is
        /// stored as empty text when null.
        /// </summary>
        public void ActualizarArqueo(int codarqueo, string origen, int depositocheq, int codempresa)
        {
            DBDatos dt = new DBDatos();
            String strsql = "update depositocheq set codarqueo=" + codarqueo + ", origen='" + (origen ?? "").Replace("'", "''") + "' where coddepositocheq=" + depositocheq + " and codempresa=" + codempresa;
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Sums DetalleCobroForma.monto for one payment type over non-annulled deposits linked in
        /// DetalleCobroDocumcc to invoice number codfactura; isnull makes the result 0 when nothing
        /// matches.
        /// </summary>
        public double ObtenerMontoCobrado(String forma, int codfactura, int codempresa)
        {
            DBDatos dt = new DBDatos();
            // The IN subquery is correlated on coddepositocheq and company, so a detail counts
            // only when its own deposit has a FACT line for that invoice number; cf.tipo is
            // compared with the quote-escaped forma.
            return double.Parse(dt.RegistroTabla("select isnull((select  sum(cf.monto) from depositocheq c, DetalleCobroForma cf where cf.codempresa = " + codempresa.ToString() + "" +
                        " and c.codempresa = cf.codempresa" +
                        " and c.coddepositocheq = cf.coddepositocheq" +
                        " and c.anulado = 0" +
                        " and cf.tipo = '" + (forma ?? "").Replace("'", "''") + "'" +
                        " and cf.coddepositocheq in (select cd.coddepositocheq from DetalleCobroDocumcc cd where cd.codempresa = c.codempresa" +
                        " and cf.coddepositocheq = cd.coddepositocheq" +
                        " and cd.tipodoc = 'FACT'" +
                        " and cd.numero = " + codfactura.ToString() + ")),0)")[0].ToString());

        }

        /// <summary>
        /// Lists cheque payment details (tipo 'cheq') not yet deposited (depositado=0) for one bank
        /// code, oldest first by fechainc, with invoice, client and bank names filled in by
        /// subqueries.
        /// </summary>
        public DataTable ObtenerChequePorDepositar(DateTime fechdeposito, String codbanco, int codempresa)
        {
            DBDatos dt = new DBDatos();
            // Each named column is a scalar subquery; the client is found through the invoice's
            // codcliente, with top 1 at both levels so that only one value comes back.
            return dt.DatosTabla("select "
                                + " 'factura' = (select numeroplanillaexp from factura where codempresa=" + codempresa.ToString() + " and codfactura=det.codfactura ),"
                                + " 'cliente' = (select top 1 (select top 1 cl.nombre from cliente cl where cl.codempresa=" + codempresa.ToString() + " and cl.codcliente=fa.codcliente) from factura fa  where fa.codempresa=det.codempresa and fa.codfactura=det.codfactura),"
                                + " 'banco' = (select nombre from banco where codbanco=det.codbanco and codempresa=" + codempresa.ToString() + "),"
                                + " det.fechacheque,det.nrodocumento,det.fechainc,det.monto,det.registro,det.codcobro,det.codcaja "
                                + " from DetalleCobroForma det where det.tipo = 'cheq' and det.codempresa=" + codempresa.ToString()
                                + " and det.depositado=0 and det.codbanco='" + (codbanco ?? "").Replace("'", "''") + "' order by fechainc asc");
        }

        /// <summary>
        /// Same query as ObtenerChequePorDepositar without the bank filter, so the cheques of all
        /// banks come back together.
        /// </summary>
        public DataTable ObtenerChequePorDepositarTodos(DateTime fechdeposito, int codempresa)
        {
            DBDatos dt = new DBDatos();
            return dt.DatosTabla("select "
                                + " 'factura' = (select numeroplanillaexp from factura where codempresa=" + codempresa.ToString() + " and codfactura=det.codfactura ),"
                                + " 'cliente' = (select top 1 (select top 1 cl.nombre from cliente cl where cl.codempresa=" + codempresa.ToString() + " and cl.codcliente=fa.codcliente) from factura fa  where fa.codempresa=det.codempresa and fa.codfactura=det.codfactura),"
                                + " 'banco' = (select nombre from banco where codbanco=det.codbanco and codempresa=" + codempresa.ToString() + "),"
                                + " det.fechacheque,det.nrodocumento,det.fechainc,det.monto,det.registro,det.codcobro,det.codcaja "
                                + " from DetalleCobroForma det where det.tipo = 'cheq' and det.codempresa=" + codempresa.ToString()
                                + " and det.depositado=0 order by fechainc asc");
        }

        /// <summary>
        /// Same columns for cheques already deposited (depositado=1) under one deposit number, for
        /// showing what a given deposit contains.
        /// </summary>
        public DataTable ObtenerChequesDepositados(DateTime fechdeposito, int codempresa, int nrodeposito)
        {
            DBDatos dt = new DBDatos();
            return dt.DatosTabla("select "
                                + " 'factura' = (select numeroplanillaexp from factura where codempresa=" + codempresa.ToString() + " and codfactura=det.codfactura ),"
                                + " 'cliente' = (select top 1 (select top 1 cl.nombre from cliente cl where cl.codempresa=" + codempresa.ToString() + " and cl.codcliente=fa.codcliente) from factura fa  where fa.codempresa=det.codempresa and fa.codfactura=det.codfactura),"
                                + " 'banco' = (select nombre from banco where codbanco=det.codbanco and codempresa=" + codempresa.ToString() + "),"
                                + " det.fechacheque,det.nrodocumento,det.fechainc,det.monto,det.registro,det.codcobro,det.codcaja "
                                + " from DetalleCobroForma det where det.tipo = 'cheq' and det.codempresa=" + codempresa.ToString()
                                + " and det.depositado=1 and det.nrodeposito=" + nrodeposito.ToString() + " order by fechainc asc");
        }
        #endregion

    }

    /// <summary>
    /// Card-deposit counterpart of DepositoCheq over the depositotarj table, keyed by
    /// coddepositotarj and codempresa, with the same field handling and the same SQL literal rules.
    /// </summary>
    public class DepositoTarj
    {
        #region propiedades de la clase
        private int pcoddepositotarj; public int coddepositotarj { get { return pcoddepositotarj; } set { pcoddepositotarj = value; } }
        private DateTime pfecha; public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        private string ptipodoc; public string tipodoc { get { return ptipodoc; } set { ptipodoc = value; } }
        private string ptipo; public string tipo { get { return ptipo; } set { ptipo = value; } }
        private string pdescripcion; public string descripcion { get { return pdescripcion; } set { pdescripcion = value; } }
        private double pmontototal; public double montototal { get { return pmontototal; } set { pmontototal = value; } }
        private int pcodempresa; public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        private int panulado; public int anulado { get { return panulado; } set { panulado = value; } }

        #endregion

        #region constructores de la clase
        public DepositoTarj()
        {
        }

        /// <summary>
        /// Loads one card deposit by code and company, falling back to empty values when no row
        /// comes back, in the same way as the cheque constructor.
        /// </summary>
        public DepositoTarj(int coddepositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("SELECT coddepositotarj,tipodoc,tipo,fecha,descripcion,montototal,codempresa,anulado from depositotarj where coddepositotarj=" + coddepositotarj.ToString() + " and codempresa=" + codempresa.ToString());
            if (r != null)
            {
                pcoddepositotarj = System.Int32.Parse(r["coddepositotarj"].ToString());
                ptipodoc = r["tipodoc"].ToString();
                ptipo = r["tipo"].ToString();
                if (r["fecha"].ToString() == "")
                {
                    pfecha = System.Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = System.Convert.ToDateTime(r["fecha"].ToString());
                }
                pdescripcion = r["descripcion"].ToString();
                pmontototal = System.Double.Parse(r["montototal"].ToString());
                pcodempresa = System.Int32.Parse(r["codempresa"].ToString());
                panulado = System.Int32.Parse(r["anulado"].ToString());

                return;
            }
            // Reset values used when no row matched; a coddepositotarj of 0 marks the record as
            // not found.
            pcoddepositotarj = 0;
            ptipodoc = "";
            ptipo = "";
            pfecha = System.Convert.ToDateTime("01/01/1901");
            pdescripcion = "";
            pmontototal = 0;
            pcodempresa = 0;
            panulado = 0;

        }
        #endregion

        #region acciones con la base de datos
        /// <summary>
        /// Row count for the company; count(*) always yields one row to parse.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos dt = new DBDatos();
            return System.Int32.Parse(dt.RegistroTabla("select isnull(count(*),0) as cantreg FROM depositotarj where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        /// <summary>
        /// Full list in code order, with anulado shown as text and the client name taken from a
        /// cliente matching the deposit's tipo.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dt = new DBDatos();
            return dt.DatosTabla("SELECT coddepositotarj,tipodoc,tipo,fecha,descripcion,montototal,(case when anulado=1 then 'ANULADO' else '' end) as anulado, (select top 1 nombre from cliente c where c.tipo=depositotarj.tipo and c.codempresa=depositotarj.codempresa) as nombrecliente FROM depositotarj where  codempresa=" + codempresa.ToString() + " order by coddepositotarj");
        }

        /// <summary>
        /// Unfiltered paging: the same ceiling-division count as the filtered overload, e.g. 7 rows
        /// at 5 per page gives (7-1)/5 + 1 = 2, followed by the stored procedure fetching the
        /// requested page.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM depositotarj where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(r["totalpaginas"].ToString());
            return dt.DatosTabla("exec spdepositotarjpaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Filtered overload; strsql goes directly before codempresa= and so must be empty or end
        /// with a connector, and strsql2 is sent to the stored procedure inside single quotes.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM depositotarj where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(r["totalpaginas"].ToString());
            return dt.DatosTabla("exec spdepositotarjPaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// True when at least one row has this code for the company.
        /// </summary>
        public Boolean ExisteReg(int coddepositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            if (System.Int32.Parse(dt.RegistroTabla("select isnull(count(*),0) as cantreg FROM depositotarj where coddepositotarj=" + coddepositotarj.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0) return true;
            return false;
        }

        /// <summary>
        /// Inserts the current fields, with quotes doubled, a yyyyMMdd date and commas in the
        /// amount turned into dots.
        /// </summary>
        public void Agregar()
        {
            DBDatos dt = new DBDatos();
            string strsql = "insert into depositotarj(coddepositotarj,tipodoc,tipo,fecha,descripcion,montototal,codempresa,anulado) values (" + pcoddepositotarj + ",'" + (ptipodoc ?? "").Replace("'", "''") + "','" + (ptipo ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + (pdescripcion ?? "").Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa + ", " + panulado + ")";
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Runs spcorredepositotarj for the company and parses column 0 of its first row.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos dt = new DBDatos();
            return System.Int32.Parse(dt.RegistroTabla("exec spcorredepositotarj " + codempresa.ToString() + " ")[0].ToString());
        }

        /// <summary>
        /// Page and row of a card deposit in the paged list, read from columns 0 and 1 of the
        /// procedure's row.
        /// </summary>
        public void ObtenerPosicion(int coddepositotarj, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("exec dbo.spdepositotarjUbicacionPaginado " + codempresa.ToString() + "," + coddepositotarj.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(r[0].ToString());
            fila = int.Parse(r[1].ToString());
        }

        /// <summary>
        /// Updates tipo, fecha, descripcion and montototal for the current code and company,
        /// leaving tipodoc and anulado as they are in the row.
        /// </summary>
        public void Modificar()
        {
            DBDatos dt = new DBDatos();
            string strsql = "update depositotarj set coddepositotarj=" + pcoddepositotarj + ",tipo='" + (ptipo ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + (pdescripcion ?? "").Replace("'", "''") + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", codempresa=  " + pcodempresa + " where coddepositotarj=" + pcoddepositotarj + " and codempresa=" + pcodempresa;
            dt.ActualizarTabla(strsql);
        }

        public void Eliminar(int coddepositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            string strsql = "Delete depositotarj where coddepositotarj=" + coddepositotarj + " and codempresa=" + codempresa;
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Calls the same spAnularCobro procedure as the cheque class, passing the card deposit
        /// code, and discards the returned row.
        /// </summary>
        public void AnularCobro(int coddepositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            dt.RegistroTabla("exec dbo.spAnularCobro " + coddepositotarj + ", " + codempresa + " ");
        }

        public void ActivarCobro(int coddepositotarj, int codempresa, out int resultado)
        {
            DBDatos dt = new DBDatos();
            DataRow r = dt.RegistroTabla("exec dbo.spActivarCobro " + coddepositotarj + ", " + codempresa + " ");
            resultado = int.Parse(r[0].ToString());
        }

        /// <summary>
        /// Runs spVincularDepositoTarjDetalle with the deposit, cobro, registro and company values
        /// and returns column 0 of its row as an int.
        /// </summary>
        public int VincularDetalleTarjeta(int coddepositotarj, int codcobro, int registro, int codempresa)
        {
            DBDatos dt = new DBDatos();
            return int.Parse(dt.RegistroTabla("exec dbo.spVincularDepositoTarjDetalle " + coddepositotarj + "," + codcobro + "," + registro + "," + codempresa)[0].ToString());
        }

        /// <summary>
        /// Runs spAnularDepositoTarj and returns the int from column 0 of its row; this is separate
        /// from AnularCobro, which calls a different procedure.
        /// </summary>
        public int AnularDepositoTarjeta(int coddepositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            return int.Parse(dt.RegistroTabla("exec dbo.spAnularDepositoTarj " + coddepositotarj + "," + codempresa)[0].ToString());
        }

        /// <summary>
        /// Runs spActivarDepositoTarj and returns the int from column 0 of its row.
        /// </summary>
        public int ActivarDepositoTarjeta(int coddepositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            return int.Parse(dt.RegistroTabla("exec dbo.spActivarDepositoTarj " + coddepositotarj + "," + codempresa)[0].ToString());
        }

        /// <summary>
        /// Stores codarqueo and origen on one card deposit row, with origen's quotes doubled.
        /// </summary>
        public void ActualizarArqueo(int codarqueo, string origen, int depositotarj, int codempresa)
        {
            DBDatos dt = new DBDatos();
            String strsql = "update depositotarj set codarqueo=" + codarqueo + ", origen='" + (origen ?? "").Replace("'", "''") + "' where coddepositotarj=" + depositotarj + " and codempresa=" + codempresa;
            dt.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Sums payment amounts of one type for non-annulled card deposits linked to invoice number
        /// codfactura through DetalleCobroDocumcc, returning 0 when none match.
        /// </summary>
        public double ObtenerMontoCobrado(String forma, int codfactura, int codempresa)
        {
            DBDatos dt = new DBDatos();
            return double.Parse(dt.RegistroTabla("select isnull((select  sum(cf.monto) from depositotarj c, DetalleCobroForma cf where cf.codempresa = " + codempresa.ToString() + "" +
                        " and c.codempresa = cf.codempresa" +
                        " and c.coddepositotarj = cf.coddepositotarj" +
                        " and c.anulado = 0" +
                        " and cf.tipo = '" + (forma ?? "").Replace("'", "''") + "'" +
                        " and cf.coddepositotarj in (select cd.coddepositotarj from DetalleCobroDocumcc cd where cd.codempresa = c.codempresa" +
                        " and cf.coddepositotarj = cd.coddepositotarj" +
                        " and cd.tipodoc = 'FACT'" +
                        " and cd.numero = " + codfactura.ToString() + ")),0)")[0].ToString());

        }
        #endregion

    }
}
