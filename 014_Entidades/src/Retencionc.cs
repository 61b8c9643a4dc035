/*
 * Maps rows of the Retencionc table, always scoped by company code, to an object with one property
 * per column, and runs SQL against that table and related ones through DBDatos. The two-argument
 * constructor loads one row by retention code and company; callers then set properties and call
 * Agregar or Modificar to write them back. Every statement is built by string concatenation: text
 * values have single quotes doubled, integers use ToString, doubles have commas turned into dots,
 * and dates are written as yyyyMMdd. The other methods count, list, search, find a page position,
 * read linked payment and voucher rows, and call stored procedures for annulment and for checking
 * amounts against an invoice.
 */
using DBAccess;
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class Retencionc
    {
        /// <summary>
        /// Backing fields, one per column read by the loading constructor; the properties below get
        /// and set them with no checks, so any value, including null strings, can be stored.
        /// </summary>
        private int pcodRetencion;
        private string pcodcliente;
        private DateTime pfecha;
        private string pdescripcion;
        private string pnroautorizacion;
        private string ptipodocaso;
        private int pnumerodocaso;
        private int pcodcobro;
        private int pcodempresa;
        private double ptotal;
        private string pnrodoccliente;
        private DateTime pfechadoccliente;
        /// <summary>
        /// Holds the status column; a value of 'ANU' excludes the row from ExisteRegistro,
        /// ExisteRegPagoRelacionado, Retencion, Retencion_ANU and RetencionEnCaja, and neither
        /// Agregar nor Modificar writes this column.
        /// </summary>
        private string pstatus;
        private string pcodtipo;



        public int codRetencion
        {
            get { return pcodRetencion; }
            set { pcodRetencion = value; }
        }

        public string codcliente
        {
            get { return pcodcliente; }
            set { pcodcliente = value; }
        }
        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        public string nroautorizacion
        {
            get { return pnroautorizacion; }
            set { pnroautorizacion = value; }
        }

        public string tipodocaso
        {
            get { return ptipodocaso; }
            set { ptipodocaso = value; }
        }
        public int numerodocaso
        {
            get { return pnumerodocaso; }
            set { pnumerodocaso = value; }
        }

        public int codcobro
        {
            get { return pcodcobro; }
            set { pcodcobro = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }
        public string nrodoccliente
        {
            get { return pnrodoccliente; }
            set { pnrodoccliente = value; }
        }
        public DateTime fechadoccliente
        {
            get { return pfechadoccliente; }
            set { pfechadoccliente = value; }
        }
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }
        public string codtipo
        {
            get { return pcodtipo; }
            set { pcodtipo = value; }
        }



        /// <summary>
        /// Leaves every string field null, so descripcion, nroautorizacion and codtipo must be set
        /// before Agregar, and descripcion and nroautorizacion before Modificar, because those
        /// calls use Replace on them without a null fallback.
        /// </summary>
        public Retencionc()
        {
        }

        /// <summary>
        /// Loads the row matching both keys; when no row is found, every field is reset so that
        /// codRetencion 0 and empty strings mark a missing retention.
        /// </summary>
        public Retencionc(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow fila = datos.RegistroTabla("SELECT  codRetencion,codcliente,fecha,descripcion,nroautorizacion,tipodocaso,numerodocaso,codcobro,codempresa,nrodoccliente,fechadoccliente,total,[status],codtipo from Retencionc where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (fila != null)
            {
                pcodRetencion = int.Parse(fila["codRetencion"].ToString());
                pcodcliente = fila["codcliente"].ToString();
                // An empty date column becomes 01/01/1901; with day and month both 01 the text
                // parses the same whatever the culture's day/month order.
                if (fila["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(fila["fecha"].ToString());
                }
                pdescripcion = fila["descripcion"].ToString();
                pnroautorizacion = fila["nroautorizacion"].ToString();
                ptipodocaso = fila["tipodocaso"].ToString();
                // These int.Parse and double.Parse calls throw if the column is NULL, because
                // ToString then gives an empty string.
                pnumerodocaso = int.Parse(fila["numerodocaso"].ToString());
                pcodcobro = int.Parse(fila["codcobro"].ToString());
                pcodempresa = int.Parse(fila["codempresa"].ToString());
                ptotal = double.Parse(fila["total"].ToString());
                pnrodoccliente = fila["nrodoccliente"].ToString();
                if (fila["fechadoccliente"].ToString() == "")
                {
                    pfechadoccliente = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfechadoccliente = Convert.ToDateTime(fila["fechadoccliente"].ToString());
                }

                pstatus = fila["status"].ToString();
                pcodtipo = fila["codtipo"].ToString();
            }
            else
            {

                // Same defaults as the empty-date case above, so callers can test codRetencion ==
                // 0 or fecha == 01/01/1901 to detect a missing row.
                pcodRetencion = 0;
                pcodcliente = "";
                pfecha = Convert.ToDateTime("01/01/1901");
                pdescripcion = "";
                pnroautorizacion = "";
                ptipodocaso = "";
                pnumerodocaso = 0;
                pcodcobro = 0;
                pcodempresa = 0;
                ptotal = 0.0;
                pnrodoccliente = "";
                pfechadoccliente = Convert.ToDateTime("01/01/1901");
                pstatus = "";
                pcodtipo = "";
            }

        }
      


        /// <summary>
        /// count(*) always returns one row, so the indexer reads a value even for a company with no
        /// retentions, giving 0.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionc where codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
        }


        /// <summary>
        /// The client name comes from a correlated subquery on cliente matched by client code and
        /// company; top 1 picks a single name, and the column is NULL when no client matches.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT [codRetencion],[codcliente],(select top 1 nombre from cliente c where c.codcliente=Retencionc.codcliente and Retencionc.codempresa= c.codempresa) as descripcioncliente,[fecha],[descripcion],nroautorizacion,[tipodocaso],[numerodocaso],total,[codcobro],[nrodoccliente],[fechadoccliente] , codempresa,[status],codtipo FROM Retencionc where  codempresa=" + codempresa.ToString() + " order by codRetencion");
        }

        /// <summary>
        /// Looks up retentions by authorization number within the company, ignoring status 'ANU'; a
        /// null clave is searched as an empty string, and an empty table means no match.
        /// </summary>
        public DataTable ExisteRegistro(string clave, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select codRetencion,descripcion as Factura from Retencionc where nroautorizacion='" + (clave ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + " and status<>'ANU' ");
        }
        /// <summary>
        /// Returns the rows for one retention code and company; unlike the constructor it leaves
        /// out fecha and codempresa but includes fechadoccliente.
        /// </summary>
        public DataTable Top1(int retencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT [codRetencion],[codcliente],[fechadoccliente],[descripcion],nrodoccliente,nroautorizacion,[tipodocaso],[numerodocaso],total,[codcobro], [status],codtipo FROM Retencionc where codRetencion=" + retencion.ToString() + " and codempresa=" + codempresa.ToString() + "");
        }





        /// <summary>
        /// Matches criterio as a substring of the code, description, client code, client name or
        /// fecha formatted as dd/mm/yyyy (style 103), returning at most 50 rows, highest code
        /// first. For example, "12" matches code 120, a description containing 12, or a date with
        /// 12 in its day, month or year. criterio must not be null.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT top 50 [codRetencion],[codcliente],(select top 1 nombre from cliente c where c.codcliente=p.codcliente and p.codempresa= c.codempresa) as descripcioncliente,[fecha],[descripcion],[tipodocaso],[numerodocaso],total,[codcobro],[nrodoccliente],[fechadoccliente] , codempresa,[status],codtipo FROM Retencionc p where  (codRetencion like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecha, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codRetencion desc");
        }

        /// <summary>
        /// Returns every row of the company, highest code first, with columns aliased for display
        /// (Codigo, Cliente, Retención, Factura, Fecha, Status, Total); Fecha here is
        /// fechadoccliente, not fecha.
        /// </summary>
        public DataTable ObtenerTodosPaginado( int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select codRetencion as Codigo,(select top 1 nombre from cliente c where c.codcliente=Retencionc.codcliente and Retencionc.codempresa= c.codempresa) as Cliente,descripcion as Retención,nrodoccliente as Factura,fechadoccliente as Fecha,[Status],Total from RetencionC where codempresa=" + codempresa.ToString() + "order by codRetencion desc");
        }




        /// <summary>
        /// True when at least one row has this code in this company, whatever its status.
        /// </summary>
        public bool ExisteReg(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionc where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any retention with a status other than 'ANU' points to this payment code, so
        /// annulled retentions do not count as linked.
        /// </summary>
        public bool ExisteRegPagoRelacionado(int codcobro, int codempresa)
        {
            DBDatos datos = new DBDatos();
            if (int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Retencionc where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString() + " and status<>'ANU'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the INSERT from the current properties; yyyyMMdd dates are read the same by SQL
        /// Server under any language setting, and replacing commas keeps decimals valid in cultures
        /// where ToString gives, for example, 1234,5 instead of 1234.5.
        /// </summary>
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            // The status column is not in the insert list. This statement must stay identical to
            // the one in AgregarConTransaccion when columns change.
            string consulta = @"INSERT INTO [dbo].[Retencionc] ([codRetencion],[fecha],[descripcion],nroautorizacion,[tipodocaso],[numerodocaso],[codcobro],[codempresa],[codcliente],total,nrodoccliente,fechadoccliente,codtipo) " +
" values (" + this.codRetencion.ToString() + ",'" + this.fecha.ToString("yyyyMMdd") + "','" + this.descripcion.Replace("'", "''") + "','" + this.nroautorizacion.Replace("'", "''") + "','" + (this.tipodocaso ?? "").Replace("'", "''") + "'," + this.numerodocaso.ToString() + "," + this.codcobro.ToString() + "," + this.codempresa.ToString() + ",'" + (this.codcliente ?? "").Replace("'", "''") + "'," + this.total.ToString().Replace(",", ".") + ",'" + (this.nrodoccliente ?? "").Replace("'", "''") + "','" + this.fechadoccliente.ToString("yyyyMMdd") + "','" + this.codtipo.Replace("'", "''") + "')";
            datos.ActualizarTabla(consulta);
        }


        /// <summary>
        /// Proposes the next retention code as the highest code of the company plus one; for
        /// example, a highest code of 57 gives 58, and a company with no rows gives isnull 0 plus
        /// 1, so 1. tipodoc is not part of the query, so the numbering is per company only.
        /// </summary>
        public int ObtenerNumero(string tipodoc, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return int.Parse(datos.RegistroTabla("declare @numero int=0 set @numero = isnull((select top 1 codRetencion from retencionC where codempresa= " + codempresa.ToString() + "  order by codRetencion desc),0) select @numero+1 ")[0].ToString());
        }

        /// <summary>
        /// The stored procedure gets company, retention code and page size in that order, which
        /// differs from the parameter order here; its first column is read as the page and its
        /// second as the row within that page.
        /// </summary>
        public void ObtenerPosicion(int codfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {

            DBDatos datos = new DBDatos();
            DataRow registro = datos.RegistroTabla("exec dbo.spRislrccUbicacionPaginado " + codempresa.ToString() + "," + codfactura.ToString() + ","+registrospagina.ToString()+"");
            pagina = int.Parse(registro[0].ToString());
            fila = int.Parse(registro[1].ToString());

        }


        /// <summary>
        /// Writes every property except status back to the row whose code and company match the
        /// current properties.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            // Because codRetencion and codempresa appear both in SET and in WHERE with the same
            // values, this method cannot move a row to another code or company; it only rewrites
            // the other columns.
            string consulta = " update Retencionc set " +
"codRetencion= " + pcodRetencion.ToString() + "," +
" fecha='" + pfecha.ToString("yyyyMMdd") + "'," +
"descripcion='" + pdescripcion.Replace("'", "''") + "'," +
"nroautorizacion='" + this.nroautorizacion.Replace("'", "''") + "'," +
"tipodocaso='" + (this.tipodocaso ?? "").Replace("'", "''") + "'," +
"numerodocaso=" + this.numerodocaso.ToString() + "," +
"codcobro=" + this.codcobro.ToString() + "," +
"codempresa=" + this.codempresa.ToString() + "," +
"codcliente='" + (this.codcliente ?? "").Replace("'", "''") + "', " +
"total= " + total.ToString().Replace(",", ".") + ",  " +
"nrodoccliente= '" + (nrodoccliente ?? "").Replace("'", "''") + "', " +
"fechadoccliente='" + fechadoccliente.ToString("yyyyMMdd") + "'," +
"codtipo='" + (codtipo ?? "").Replace("'", "''") + "'" +
" where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(consulta);
        }


        /// <summary>
        /// Removes the row by both keys, using the arguments rather than this instance's
        /// properties, so it works on an instance made with the empty constructor.
        /// </summary>
        public void Eliminar(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string consulta = "Delete Retencionc where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(consulta);
        }





        /// <summary>
        /// Same INSERT as Agregar, but sent through ActualizarTablaTransaccion instead of
        /// ActualizarTabla.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBDatos datos = new DBDatos();
            string consulta = @"INSERT INTO [dbo].[Retencionc] ([codRetencion],[fecha],[descripcion],nroautorizacion,[tipodocaso],[numerodocaso],[codcobro],[codempresa],[codcliente],total,nrodoccliente,fechadoccliente,codtipo) " +
" values (" + this.codRetencion.ToString() + ",'" + this.fecha.ToString("yyyyMMdd") + "','" + this.descripcion.Replace("'", "''") + "','" + this.nroautorizacion.Replace("'", "''") + "','" + (this.tipodocaso ?? "").Replace("'", "''") + "'," + this.numerodocaso.ToString() + "," + this.codcobro.ToString() + "," + this.codempresa.ToString() + ",'" + (this.codcliente ?? "").Replace("'", "''") + "'," + this.total.ToString().Replace(",", ".") + ",'" + (this.nrodoccliente ?? "").Replace("'", "''") + "','" + this.fechadoccliente.ToString("yyyyMMdd") + "','" + this.codtipo.Replace("'", "''") + "')";
            datos.ActualizarTablaTransaccion(consulta);
        }

        /// <summary>
        /// Same DELETE as Eliminar, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string consulta = "Delete Retencionc where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTablaTransaccion(consulta);
        }



        /// <summary>
        /// Runs the annulment procedure through RegistroTabla and discards the returned row; any
        /// effect lies entirely in the procedure.
        /// </summary>
        public void AnularRislrcc(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularRislrcc " + codRetencion.ToString() + ", " + codempresa.ToString() + " ");
        }


        /// <summary>
        /// Runs spAnularRetencioncc_Revertir with code and company; as with AnularRislrcc, the
        /// returned row is ignored.
        /// </summary>
        public void AnularRetencioncc_Revertir(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularRetencioncc_Revertir " + codRetencion.ToString() + ", " + codempresa.ToString() + " ");
        }

 
        /// <summary>
        /// Runs spAnularRetencionCcIntegrado with code and company and ignores any result row.
        /// </summary>
        public void AnularRetencionCcIntegrado(int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularRetencionCcIntegrado " + codRetencion.ToString() + ", " + codempresa.ToString() + " ");
        }



        /// <summary>
        /// Lists, for one invoice number, each non-'ANU' retention with its detail lines (concept,
        /// percentage, retained amount, taxable base) and the concept's retention type; both header
        /// and detail are filtered by the same company code.
        /// </summary>
        public DataTable Retencion(int codempresa, int codfactura)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select re.codRetencion,re.descripcion as Retencion,de.codconcepto as Concepto,de.porcretenido as Porcentaje, de.montoretenido as Retenido,re.nroautorizacion ,re.numerodocaso,re.codcobro,re.tipodocaso,re.total," +
"co.tipoRetencion,de.montoobjeto from Retencionc re inner join RetencioncDetalle de on re.codretencion=de.codRetencion inner join ConceptoRetencion co on de.codconcepto = co.codconcepto " +
"where de.codempresa=" + codempresa.ToString() + " and re.codempresa=" + codempresa.ToString() + " and de.numero=" + codfactura.ToString() + " and [status]<>'anu'");
        }

        /// <summary>
        /// Same query and filters as Retencion, but the detail comes from RetencioncDetalle_ANU, so
        /// it returns lines kept in that table.
        /// </summary>
        public DataTable Retencion_ANU(int codempresa, int codfactura)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select re.codRetencion,re.descripcion as Retencion,de.codconcepto as Concepto,de.porcretenido as Porcentaje,de.montoretenido as Retenido,re.nroautorizacion ,re.numerodocaso,re.codcobro,re.tipodocaso,re.total," +
"co.tipoRetencion,de.montoobjeto from Retencionc re inner join RetencioncDetalle_ANU de on re.codretencion=de.codRetencion inner join ConceptoRetencion co on de.codconcepto = co.codconcepto " +
"where de.codempresa=" + codempresa.ToString() + " and re.codempresa=" + codempresa.ToString() + " and de.numero=" + codfactura.ToString() + " and [status]<>'anu'");
        }

        /// <summary>
        /// Counts Comprobante rows of type 'RT' with origin 'RETC' whose origin number is the
        /// non-'ANU' retention linked to this invoice through a detail line with tipodoc 'FACT'.
        /// When no such retention exists, isnull makes the number 0, so the count is over vouchers
        /// with origin number 0.
        /// </summary>
        public int RetencionEnCaja( int codfactura, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return Convert.ToInt32(datos.RegistroTabla("select count(*) as Existe from Comprobante where codempresa=" + codempresa.ToString() + " and codtipocomprobante='RT' and origen='RETC' and nroorigen= isnull((select re.codRetencion from Retencionc re " +
"inner join RetencioncDetalle de on re.codretencion = de.codRetencion " +
" where de.codempresa = " + codempresa.ToString() + " and re.codempresa = " + codempresa.ToString() + " and de.numero = " + codfactura.ToString() + " and[status] <> 'anu' and tipodoc = 'FACT'), 0)")["Existe"].ToString());
        }

        /// <summary>
        /// Same voucher count as RetencionEnCaja, but keyed directly by the retention code instead
        /// of going through the invoice.
        /// </summary>
        public int RetencionEnCaja2( int codRetencion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return Convert.ToInt32(datos.RegistroTabla("select count(*) as Existe from Comprobante where codempresa=" + codempresa.ToString() + " and codtipocomprobante='RT' and origen='RETC' and nroorigen=" + codRetencion.ToString())["Existe"].ToString());
        }

        /// <summary>
        /// True when detallecobrodocumcc has at least one line for this payment, document type and
        /// number in the company; a null row gives false, and a null tipodoc is searched as an
        /// empty string.
        /// </summary>
        public bool ExisteDetalleCobro(int codcobro, string tipodoc, int numero, int codempresa)
        {
            DBDatos datos = new DBDatos();
            var registro = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobrodocumcc where codcobro=" + codcobro.ToString() + " and tipodoc='" + (tipodoc ?? "").Replace("'", "''") + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (registro == null)
            {
                return false;
            }
            return int.Parse(registro["cantreg"].ToString()) > 0;
        }

        /// <summary>
        /// Number of detallecobrodocumcc lines for the payment in the company, or 0 when no row
        /// comes back.
        /// </summary>
        public int ObtenerCantidadDetallesCobro(int codcobro, int codempresa)
        {
            DBDatos datos = new DBDatos();
            var registro = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobrodocumcc where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (registro == null)
            {
                return 0;
            }
            return int.Parse(registro["cantreg"].ToString());
        }

        public int ObtenerSiguienteRegistroDetalleCobro(int codcobro, int codempresa)
        {
            DBDatos datos = new DBDatos();
            var registro = datos.RegistroTabla("select isnull(max(registro),0) + 1 as siguiente FROM detallecobrodocumcc where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (registro == null)
            {
                return 1;
            }
            return int.Parse(registro["siguiente"].ToString());
        }

        /// <summary>
        /// Passes company, invoice, taxable base, retained amount and retention code to the
        /// validation procedure, with commas in the amounts turned into dots as in Agregar, and
        /// returns its first row unread for the caller to inspect.
        /// </summary>
        public DataRow ValidarMontosContraFactura(int codempresa, int codfactura, double baseRetenida, double montoRetenido, int codRetencion)
        {
            DBDatos datos = new DBDatos();
            return datos.RegistroTabla("exec dbo.spValidarRetencionCcContraFactura " + codempresa.ToString() + "," + codfactura.ToString() + "," + baseRetenida.ToString().Replace(",", ".") + "," + montoRetenido.ToString().Replace(",", ".") + "," + codRetencion.ToString());
        }



    }


}
