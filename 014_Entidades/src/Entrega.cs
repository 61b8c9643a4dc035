/*
 * Keeps a delivery record (entrega) for one company and maps it to and from the entrega table
 * through DBAccess.DBDatos. The key is codentrega together with codempresa, and every query
 * filters on the company. The keyed constructor loads one row into the fields. Agregar and
 * Modificar write the fields back as literal SQL, and the search, paging and existence methods
 * return DataTables or counts. Numbering, paging position and annulment are handed to stored
 * procedures.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{

    public class Entrega
    {
        private int pcodentrega;
        public int codentrega
        {
            get { return pcodentrega; }
            set { pcodentrega = value; }
        }
        private string pcodcliente;
        public string codcliente
        {
            get { return pcodcliente; }
            set { pcodcliente = value; }
        }
        private string pcodvendedor;
        public string codvendedor
        {
            get { return pcodvendedor; }
            set { pcodvendedor = value; }
        }
        private DateTime pfecemis;
        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }
        private DateTime pfecvenc;
        public DateTime fecvenc
        {
            get { return pfecvenc; }
            set { pfecvenc = value; }
        }
        private int pcondpago;
        public int condpago
        {
            get { return pcondpago; }
            set { pcondpago = value; }
        }
        private string pnrocontrol;
        public string nrocontrol
        {
            get { return pnrocontrol; }
            set { pnrocontrol = value; }
        }
        private string pdescripcion;
        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        private double pporcdescuento;
        public double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }
        private double pdescuento;
        public double descuento
        {
            get { return pdescuento; }
            set { pdescuento = value; }
        }
        private double psubtotal;
        public double subtotal
        {
            get { return psubtotal; }
            set { psubtotal = value; }
        }
        private double pimpuesto;
        public double impuesto
        {
            get { return pimpuesto; }
            set { pimpuesto = value; }
        }
        private double potro;
        public double otro
        {
            get { return potro; }
            set { potro = value; }
        }
        private double ptotal;
        public double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }

        private double psaldo;
        public double saldo
        {
            get { return psaldo; }
            set { psaldo = value; }
        }

        private string pimpuestostring;

        public string impuestostring
        {
            get { return pimpuestostring; }
            set { pimpuestostring = value; }
        }
        private string pordencompra;
        public string ordencompra
        {
            get { return pordencompra; }
            set { pordencompra = value; }
        }

        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private string pstatus;
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }
        private double pexento;
        public double exento
        {
            get { return pexento; }
            set { pexento = value; }
        }        
        private string pnumeroplanillaexp;
        public string numeroplanillaexp
        {
            get { return pnumeroplanillaexp; }
            set { pnumeroplanillaexp = value; }
        }

        public Entrega()
        {

        }

        /// <summary>
        /// Doubles each single quote so a text field can be placed inside a quoted SQL literal.
        /// Null is written as an empty string, so a null field is stored as '' and not as NULL.
        /// </summary>
        private static string Sql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Loads the delivery with this number and company. When no row matches, every field is
        /// reset to empty text, zero or the 01/01/1901 date, so callers can tell a missing record
        /// by codentrega being 0.
        /// </summary>
        public Entrega(int codentrega, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            // isnull turns a NULL exento into 0 so that double.Parse further down receives a
            // number.
            dr = objDatos.RegistroTabla("SELECT codentrega,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],isnull(exento,0) exento,numeroplanillaexp from entrega where codentrega=" + codentrega.ToString() + " and codempresa=" + codempresa.ToString());
            if (dr != null)  // si existe
            {
                pcodentrega = int.Parse(dr["codentrega"].ToString());
                pcodcliente = dr["codcliente"].ToString();
                pcodvendedor = dr["codvendedor"].ToString();
                // An empty date column is replaced by 01/01/1901. Because the day and the month
                // are both 01, the culture's date order does not change the result.
                if (dr["fecemis"].ToString() == "") { pfecemis = Convert.ToDateTime("01/01/1901"); } else { pfecemis = Convert.ToDateTime(dr["fecemis"].ToString()); }
                if (dr["fecvenc"].ToString() == "") { pfecvenc = Convert.ToDateTime("01/01/1901"); } else { pfecvenc = Convert.ToDateTime(dr["fecvenc"].ToString()); }
                pcondpago = int.Parse(dr["condpago"].ToString());
                pnrocontrol = dr["nrocontrol"].ToString();
                pdescripcion = dr["descripcion"].ToString();
                pporcdescuento = double.Parse(dr["porcdescuento"].ToString());
                pdescuento = double.Parse(dr["descuento"].ToString());
                psubtotal = double.Parse(dr["subtotal"].ToString());
                pimpuesto = double.Parse(dr["impuesto"].ToString());
                potro = double.Parse(dr["otro"].ToString());
                ptotal = double.Parse(dr["total"].ToString());
                psaldo = double.Parse(dr["saldo"].ToString());
                pimpuestostring = dr["impuestostring"].ToString();
                pordencompra = dr["ordencompra"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pstatus = dr["status"].ToString();
                pexento = double.Parse(dr["exento"].ToString());
                pnumeroplanillaexp = dr["numeroplanillaexp"].ToString();
            }
            else
            {
                pcodentrega = 0;
                pcodcliente = "";
                pcodvendedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                psubtotal = 0;
                pimpuesto = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pordencompra = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaexp = "";
            };
        }
        /// <summary>
        /// Counts all deliveries of the company. The value comes from the cantreg column of the
        /// single row returned.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            int cantreg;
            dr = objDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM entrega where codempresa=" + codempresa.ToString());
            cantreg = int.Parse(dr["cantreg"].ToString());
            return cantreg;
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            return objDatos.DatosTabla("SELECT codentrega,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp FROM entrega where  codempresa=" + codempresa.ToString() + " order by codentrega");

        }
        /// <summary>
        /// Quick search that returns at most 50 rows, newest number first, and only rows whose
        /// status is the empty string. The text matches anywhere in the number, description,
        /// customer code or customer name, or in the emission date written as dd/mm/yyyy (style
        /// 103). For example, 05/2024 finds deliveries issued in May 2024.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            return objDatos.DatosTabla("SELECT top 50 codentrega,fecemis,descripcion,codcliente,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente FROM entrega p where (status='') and (codentrega like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codentrega desc");
        }
        /// <summary>
        /// Same search as ObtenerTodosCriterio, but it keeps every status except 'ANU', so rows
        /// with other non-empty statuses are included as well.
        /// </summary>
        public DataTable ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            return objDatos.DatosTabla("SELECT top 50 codentrega,fecemis,descripcion,codcliente,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente FROM entrega p where (status<>'ANU') and (codentrega like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codentrega desc");
        }
        /// <summary>
        /// Page count is (count-1)/registrospagina + 1 in integer division. For example, 45 rows at
        /// 20 per page give 44/20 = 2, plus 1, which is 3 pages. With 0 rows, -1/20 truncates to 0
        /// in SQL Server, so the result is still 1 page. A registrospagina of 0 makes the count
        /// query fail on division by zero. The rows of the requested page come from
        /// spEntregapaginado.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = objDatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM entrega where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            return objDatos.DatosTabla("exec spEntregapaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());

        }
        /// <summary>
        /// strsql is pasted directly before "codempresa=", so it must be empty or end in a
        /// connector, for example "status='' and ". strsql2 is put between single quotes without
        /// going through Sql, so any quote it contains must already be doubled. The page count uses
        /// the same formula as the other overload, applied to the filtered rows.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = objDatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM entrega where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            return objDatos.DatosTabla("exec spEntregapaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());

        }        
        /// <summary>
        /// True when at least one row has this number for the company.
        /// </summary>
        public bool ExisteReg(int codentrega, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            int cantreg;
            dr = objDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Entrega where codentrega=" + codentrega.ToString() + " and codempresa=" + codempresa.ToString());
            cantreg = int.Parse(dr["cantreg"].ToString());
            if (cantreg > 0) { return true; } else { return false; }
        }
        /// <summary>
        /// Inserts all fields as literals, including status and exento. Dates are written as
        /// yyyyMMdd, a form SQL Server reads the same way under any language setting. Each double
        /// is formatted in the current culture and then has its commas replaced by points, so 12,5
        /// under a comma-decimal culture becomes 12.5. The key pair must not exist yet; ExisteReg
        /// can check this first.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            string strsql = "insert into Entrega(codentrega,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status], exento,numeroplanillaexp) values (" + pcodentrega.ToString() + ",'" + Sql(pcodcliente) + "','" + Sql(pcodvendedor) + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + Sql(pnrocontrol) + "','" + Sql(pdescripcion) + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + Sql(pimpuestostring) + "', " + pcodempresa.ToString() + ",'" + Sql(pordencompra) + "','" + Sql(pstatus) + "'," + pexento.ToString().Replace(",", ".") + ",'" + Sql(pnumeroplanillaexp) + "')";
            objDatos.ActualizarTabla(strsql);

        }
        /// <summary>
        /// Returns, as an int, the first column of the row that spcorreEntrega gives back for the
        /// company. A missing row or a non-numeric value makes the parse throw.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            int codnuevo;
            dr = objDatos.RegistroTabla("exec spcorreEntrega " + codempresa.ToString() + " ");
            codnuevo = int.Parse(dr[0].ToString());
            return codnuevo;
        }
        /// <summary>
        /// Asks spEntregaUbicacionPaginado where this delivery falls when the list is split into
        /// pages of registrospagina rows. The first column of the result is the page and the second
        /// is the row within it.
        /// </summary>
        public void ObtenerPosicion(int codentrega, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = objDatos.RegistroTabla("exec dbo.spEntregaUbicacionPaginado " + codempresa.ToString() + "," + codentrega.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());

        }
        /// <summary>
        /// Rewrites every field of the row found by the current codentrega and codempresa, using
        /// the same literal formatting as Agregar. The key columns are set to their own values.
        /// status is not among the columns written, so it keeps its stored value.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            string strsql = "update entrega set codentrega=" + pcodentrega.ToString() + ",codcliente='" + Sql(pcodcliente) + "',codvendedor='" + Sql(pcodvendedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + Sql(pnrocontrol) + "',descripcion='" + Sql(pdescripcion) + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + Sql(pimpuestostring) + "', codempresa=  " + pcodempresa.ToString() + ",ordencompra='" + Sql(pordencompra) + "' , exento=" + pexento.ToString().Replace(",", ".") + " , numeroplanillaexp='" + Sql(pnumeroplanillaexp) + "' where codentrega=" + pcodentrega.ToString() + " and codempresa=" + pcodempresa.ToString();
            objDatos.ActualizarTabla(strsql);

        }
        /// <summary>
        /// Deletes only the header row in Entrega that has this number and company.
        /// </summary>
        public void Eliminar(int codentrega, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            string strsql = "Delete Entrega where codentrega=" + codentrega.ToString() + " and codempresa=" + codempresa.ToString();
            objDatos.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Leaves the work to spAnularEntrega; the row it returns is read but not used.
        /// </summary>
        public void AnularEntrega(int codentrega, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr = objDatos.RegistroTabla("exec dbo.spAnularEntrega " + codentrega.ToString() + ", " + codempresa.ToString()+ " ");
        }
        /// <summary>
        /// Counts detail lines of deliveries for the company whose origin type is 'P' and whose
        /// origin number is codpedido. The header and detail rows are joined on both codentrega and
        /// codempresa, and headers with status 'ANU' are skipped, so annulled deliveries do not
        /// count as related.
        /// </summary>
        public bool ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            int cantreg;
            dr = objDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM entrega f, Detalleentrega d where f.codempresa=" + codempresa.ToString() + " and f.codentrega=d.codentrega and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='P' and d.nroorigen=" + codpedido.ToString() + " and d.codempresa=" + codempresa.ToString());
            cantreg = int.Parse(dr["cantreg"].ToString());
            if (cantreg > 0) { return true; } else { return false; }
        }
        /// <summary>
        /// Same check as ExistePedidoRelacionado, but for detail lines whose origin type is 'C' and
        /// whose origin number is codcotizacion.
        /// </summary>
        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
        {
            DBAccess.DBDatos objDatos = new DBAccess.DBDatos();
            DataRow dr;
            int cantreg;
            dr = objDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM entrega f, Detalleentrega d where f.codempresa=" + codempresa.ToString() + " and f.codentrega=d.codentrega and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='C' and d.nroorigen=" + codcotizacion.ToString() + " and d.codempresa=" + codempresa.ToString());
            cantreg = int.Parse(dr["cantreg"].ToString());
            if (cantreg > 0) { return true; } else { return false; }
        }        
    }
}
