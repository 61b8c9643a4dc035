/*
 * Maps one row of the Comanda table, keyed by comanda number and company code, onto private fields
 * that the properties expose one to one. Apart from Escapar, every method opens its own DBDatos
 * and runs a SQL string built by concatenation. DatosTabla returns a DataTable, RegistroTabla
 * returns a single DataRow (the constructor treats null as no match), and ActualizarTabla runs
 * writes. The only shared state is the field set: fill it through the properties or the loading
 * constructor before calling Agregar or Modificar. The other methods take their keys as arguments
 * and ignore the fields. Each query is filtered by the company code, so a comanda number is unique
 * only within one company.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class Comanda
    {
        /// <summary>
        /// Backing fields for the properties below. Agregar and Modificar read them directly. In a
        /// new object the string fields start as null, the numbers as 0 and the dates as
        /// DateTime.MinValue.
        /// </summary>
        int pcodComanda;
        string pcodcliente;
        /// <summary>
        /// Holds the column that the sucursal overloads of the grid, paging and IniciaComanda
        /// methods compare their sucursal argument against.
        /// </summary>
        string pruccliente;
        string pcodvendedor;
        DateTime pfecemis;
        DateTime pfecvenc;
        int pcondpago;
        string pnrocontrol;
        string pdescripcion;
        double pporcdescuento;
        double pdescuento;
        double pdescuentoAj;
        double psubtotal;
        double pimpuesto;
        double potro;
        double ptotal;
        double psaldo;
        string pimpuestostring;
        string pordencompra;
        int pcodempresa;
        /// <summary>
        /// Status code of the comanda. The queries in this class test for PDE, ANU, AUT, ERR, DEV
        /// and REC, and the grid methods turn these into display labels.
        /// </summary>
        string pstatus;
        double pexento;
        double ptarifaiva;
        double pice;
        double pirbp;
        /// <summary>
        /// Document number text. ExisteRegComanda, ActualizarGuia and ObtenerTodosCriterio2 match
        /// on it, and NumeracionEmitida reads only the values that are exactly 17 characters long.
        /// </summary>
        string pnumeroplanillaexp;
        string pcodlista;
        double pmontocredito;
        string pnroautorizacion;
        /// <summary>
        /// Serie code. InfoSerie_TipoComandacion joins it to serie.codserie, and ExisteRegSer
        /// checks for it. The loading constructor does not read it, so it stays null after a load.
        /// </summary>
        string pcodcorrelativo;
        string pformadepago;
        string pautorizado;
        double pcosto;
        /// <summary>
        /// Cash count number. ActualizarArqueo sets it on its own, without going through the
        /// fields.
        /// </summary>
        int pcodarqueo;
        double pSubtotalSinDesc;
        double pEfectivo;
        double pCambio;
        public int codComanda
        {
            set { pcodComanda = value; }
            get { return pcodComanda; }
        }
        public string codcliente
        {
            set { pcodcliente = value; }
            get { return pcodcliente; }
        }
        public string ruccliente
        {
            set { pruccliente = value; }
            get { return pruccliente; }
        }
        public string codvendedor
        {
            set { pcodvendedor = value; }
            get { return pcodvendedor; }
        }
        public DateTime fecemis
        {
            set { pfecemis = value; }
            get { return pfecemis; }
        }
        public DateTime fecvenc
        {
            set { pfecvenc = value; }
            get { return pfecvenc; }
        }
        public int condpago
        {
            set { pcondpago = value; }
            get { return pcondpago; }
        }
        public string nrocontrol
        {
            set { pnrocontrol = value; }
            get { return pnrocontrol; }
        }
        public string descripcion
        {
            set { pdescripcion = value; }
            get { return pdescripcion; }
        }
        public double porcdescuento
        {
            set { pporcdescuento = value; }
            get { return pporcdescuento; }
        }
        public double descuento
        {
            set { pdescuento = value; }
            get { return pdescuento; }
        }
        public double descuentoAj
        {
            set { pdescuentoAj = value; }
            get { return pdescuentoAj; }
        }
        public double subtotal
        {
            set { psubtotal = value; }
            get { return psubtotal; }
        }
        public double impuesto
        {
            set { pimpuesto = value; }
            get { return pimpuesto; }
        }
        public double otro
        {
            set { potro = value; }
            get { return potro; }
        }
        public double total
        {
            set { ptotal = value; }
            get { return ptotal; }
        }
        public double saldo
        {
            set { psaldo = value; }
            get { return psaldo; }
        }
        public string impuestostring
        {
            set { pimpuestostring = value; }
            get { return pimpuestostring; }
        }
        public string ordencompra
        {
            set { pordencompra = value; }
            get { return pordencompra; }
        }
        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }
        public string status
        {
            set { pstatus = value; }
            get { return pstatus; }
        }
        public string numeroplanillaexp
        {
            set { pnumeroplanillaexp = value; }
            get { return pnumeroplanillaexp; }
        }
        public double exento
        {
            set { pexento = value; }
            get { return pexento; }
        }
        public double tarifaiva
        {
            set { ptarifaiva = value; }
            get { return ptarifaiva; }
        }
        public double ice
        {
            set { pice = value; }
            get { return pice; }
        }
        public double irbp
        {
            set { pirbp = value; }
            get { return pirbp; }
        }
        public string codlista
        {
            set { pcodlista = value; }
            get { return pcodlista; }
        }
        public double montocredito
        {
            set { pmontocredito = value; }
            get { return pmontocredito; }
        }
        public string nroautorizacion
        {
            set { pnroautorizacion = value; }
            get { return pnroautorizacion; }
        }
        public string codcorrelativo
        {
            set { pcodcorrelativo = value; }
            get { return pcodcorrelativo; }
        }
        public string formadepago
        {
            set { pformadepago = value; }
            get { return pformadepago; }
        }
        public double costo
        {
            set { pcosto = value; }
            get { return pcosto; }
        }
        public string autorizado
        {
            set { pautorizado = value; }
            get { return pautorizado; }
        }
        public int codarqueo
        {
            set { pcodarqueo = value; }
            get { return pcodarqueo; }
        }
        public double SubtotalSinDesc
        {
            set { pSubtotalSinDesc = value; }
            get { return pSubtotalSinDesc; }
        }
        public double Efectivo
        {
            set { pEfectivo = value; }
            get { return pEfectivo; }
        }
        public double Cambio
        {
            set { pCambio = value; }
            get { return pCambio; }
        }

        #region constructores
        /// <summary>
        /// Leaves every field at its type default. The string fields are null, and Agregar and
        /// Modificar call Replace directly on several of them, so a caller must set those strings
        /// before saving.
        /// </summary>
        public Comanda()
        {

        }
        /// <summary>
        /// Loads one comanda by number and company. When no row matches, it sets the fields listed
        /// in the else branch to empty or zero values and sets both dates to 01/01/1901.
        /// </summary>
        public Comanda(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Only autorizado, ruccliente, exento, tarifaiva, SubtotalSinDesc, Efectivo and Cambio
            // are wrapped in isnull. A NULL in any other numeric column turns into "" and makes
            // the matching Parse call throw a FormatException. The columns ice, irbp and
            // codcorrelativo are not selected, so those fields keep their defaults.
            DataRow reader = datos.RegistroTabla("SELECT codComanda,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,costo,codarqueo,isnull(autorizado,'') autorizado,isnull(ruccliente,'') ruccliente,isnull(exento,0) exento,isnull(tarifaiva,0) tarifaiva,isnull(SubtotalSinDesc,0) SubtotalSinDesc,isnull(Efectivo,0) Efectivo,isnull(Cambio,0) Cambio from Comanda where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "");
            if (reader != null)
            {
                this.pcodComanda = int.Parse(reader["codComanda"].ToString());
                this.pcodcliente = reader["codcliente"].ToString();
                this.pcodvendedor = reader["codvendedor"].ToString();
                // An empty date string falls back to 01/01/1901 rather than throwing. Otherwise
                // the text is parsed with Convert.ToDateTime, which uses the current culture.
                if (reader["fecemis"].ToString() == "") { this.pfecemis = Convert.ToDateTime("01/01/1901"); } else { this.pfecemis = Convert.ToDateTime(reader["fecemis"].ToString()); }
                if (reader["fecvenc"].ToString() == "") { this.pfecvenc = Convert.ToDateTime("01/01/1901"); } else { this.pfecvenc = Convert.ToDateTime(reader["fecvenc"].ToString()); }
                this.pcondpago = int.Parse(reader["condpago"].ToString());
                this.pnrocontrol = reader["nrocontrol"].ToString();
                this.pdescripcion = reader["descripcion"].ToString();
                // double.Parse reads the value back with the current culture, the same culture
                // that produced the text through ToString. For example, 12.5 shows as "12,5" under
                // a comma-decimal culture and parses back to 12.5.
                this.pporcdescuento = double.Parse(reader["porcdescuento"].ToString());
                this.pdescuento = double.Parse(reader["descuento"].ToString());
                this.pdescuentoAj = double.Parse(reader["descuentoAj"].ToString());
                this.psubtotal = double.Parse(reader["subtotal"].ToString());
                this.pimpuesto = double.Parse(reader["impuesto"].ToString());
                this.potro = double.Parse(reader["otro"].ToString());
                this.ptotal = double.Parse(reader["total"].ToString());
                this.psaldo = double.Parse(reader["saldo"].ToString());
                this.pimpuestostring = reader["impuestostring"].ToString();
                this.pordencompra = reader["ordencompra"].ToString();
                this.pcodempresa = int.Parse(reader["codempresa"].ToString());
                this.pstatus = reader["status"].ToString();
                this.pnumeroplanillaexp = reader["numeroplanillaexp"].ToString();
                this.pcodlista = reader["codlista"].ToString();
                this.pautorizado = reader["autorizado"].ToString();
                this.pmontocredito = double.Parse(reader["montocredito"].ToString());
                this.pnroautorizacion = reader["nroautorizacion"].ToString();
                this.pformadepago = reader["formadepago"].ToString();
                this.pcosto = double.Parse(reader["costo"].ToString());
                this.pcodarqueo = int.Parse(reader["codarqueo"].ToString());
                this.pruccliente = reader["ruccliente"].ToString();
                this.pexento = double.Parse(reader["exento"].ToString());
                this.ptarifaiva = double.Parse(reader["tarifaiva"].ToString());
                this.pSubtotalSinDesc = double.Parse(reader["SubtotalSinDesc"].ToString());
                this.pEfectivo = double.Parse(reader["Efectivo"].ToString());
                this.pCambio = double.Parse(reader["Cambio"].ToString());
            }
            else
            {
                // No-match branch. The ruccliente, codcorrelativo and the remaining numeric fields
                // not assigned here keep their defaults of null or 0.
                this.pcodComanda = 0;
                this.pcodcliente = "";
                this.pcodvendedor = "";
                this.pfecemis = Convert.ToDateTime("01/01/1901"); ;
                this.pfecvenc = Convert.ToDateTime("01/01/1901"); ;
                this.pcondpago = 0;
                this.pnrocontrol = "";
                this.pdescripcion = "";
                this.pporcdescuento = 0;
                this.pdescuento = 0;
                this.pdescuentoAj = 0;
                this.psubtotal = 0;
                this.pimpuesto = 0;
                this.potro = 0;
                this.ptotal = 0;
                this.psaldo = 0;
                this.pimpuestostring = "";
                this.pordencompra = "";
                this.pcodempresa = 0;
                this.pstatus = "";
                this.pnumeroplanillaexp = "";
                this.pcodlista = "";
                this.pmontocredito = 0;
                this.pnroautorizacion = "";
                this.pformadepago = "";
                this.pcosto = 0;
                this.pcodarqueo = 0;
                this.pautorizado = "";
            }
        }
        #endregion

        #region metodos

        /// <summary>
        /// Doubles every single quote so the value stays inside a T-SQL string literal, and turns
        /// null into an empty string. For example, O'Brien becomes O''Brien.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// count(*) always returns exactly one row, so indexing the result directly cannot hit a
        /// null DataRow. The isnull wrapper never changes the value.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return int.Parse(datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                    "FROM Comanda where codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
        }

        /// <summary>
        /// Returns every comanda of the company in ascending number order. It selects a narrower
        /// column list than the loading constructor.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codComanda,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,nroautorizacion,formadepago FROM Comanda where  codempresa=" + codempresa.ToString() + " order by codComanda");
        }
        /// <summary>
        /// Despite the name, this returns all rows for the given number, at most one per company,
        /// with only the client, list and control number columns.
        /// </summary>
        public DataTable Top1(int comanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codcliente,codlista,nrocontrol FROM Comanda where  codempresa=" + codempresa.ToString() + " and codcomanda=" + comanda.ToString() + " order by codComanda");
        }

        /// <summary>
        /// Returns the full row, including ice, irbp and codcorrelativo, which the loading
        /// constructor leaves out. The parameter is named codfactura but is matched against
        /// codcomanda.
        /// </summary>
        public DataTable Top2(int codfactura, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codcomanda,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj, " +
                "subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago, " +
                "costo,codarqueo,isnull(autorizado,'') autorizado,exento,tarifaiva,ice,irbp,codcorrelativo " +
                " From comanda where codcomanda=" + codfactura.ToString() + " and codempresa=" + codempresa.ToString() + "");
        }


        /// <summary>
        /// Quick search limited to 50 rows in PDE status, newest first. The text is matched as a
        /// substring of the number, description, client code, client name (taken from the first
        /// matching cliente row), or the emission date in style 103 (dd/mm/yyyy). For example,
        /// "05/2024" finds every comanda issued in that month and year.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT top 50 codComanda,fecemis,descripcion,codcliente,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codlista,nroautorizacion,formadepago FROM Comanda p where (status='PDE') and (codComanda like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' )" +
               " and codempresa=" + codempresa.ToString() + " order by codComanda desc");
        }
        /// <summary>
        /// Matches criterio exactly against the client code. sqlcriterio is appended as raw SQL
        /// right after the company filter, so it must be empty or start with a joining keyword such
        /// as " and ".
        /// </summary>
        public DataTable ObtenerTodosCriterioNota(string sqlcriterio, string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT top 100 codComanda,convert(varchar,CONVERT (char(10), fecemis, 103)) as fecemis,numeroplanillaexp,total " +
               " FROM Comanda p where codcliente ='" + Escapar(criterio) + "' and codempresa=" + codempresa.ToString() + "" + sqlcriterio +
               "  order by codComanda desc");
        }
        /// <summary>
        /// Same shape as ObtenerTodosCriterioNota, but reads Cotizacion2 and renames codcotizacion
        /// to codComanda, so callers can read both result sets by the same column names.
        /// </summary>
        public DataTable ObtenerTodosCriterioCoti(string sqlcriterio, string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT top 100 codcotizacion as codComanda,convert(varchar,CONVERT (char(10), fecemis, 103)) as fecemis,numeroplanillaexp,total " +
               " FROM Cotizacion2 p where codcliente ='" + Escapar(criterio) + "' and codempresa=" + codempresa.ToString() + "" + sqlcriterio +
               "  order by codcotizacion desc");
        }
        /// <summary>
        /// Same substring search as ObtenerTodosCriterio, but with no status filter. It also
        /// returns the status column so callers can tell the states apart.
        /// </summary>
        public DataTable ObtenerTodosCriterioM(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT top 50 codComanda,fecemis,descripcion,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,status FROM Comanda p where (codComanda like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' )" +
              " and codempresa=" + codempresa.ToString() + " order by codComanda desc");
        }

        /// <summary>
        /// Skips ANU rows and searches numeroplanillaexp instead of the description. formapago is
        /// the tipo of the first DetalleCobroForma row for the comanda, or 'CREDI' when there is
        /// none.
        /// </summary>
        public DataTable ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT top 50 codComanda,fecemis,descripcion,codcliente,total,numeroplanillaexp, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codlista,isnull((select top 1 tipo from DetalleCobroForma where codComanda = p.codComanda and codempresa = p.codempresa), 'CREDI') as formapago  FROM Comanda p where (status<>'ANU') and (codComanda like '%" + criterio.Replace("'", "''") + "%' or numeroplanillaexp like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' )" +
               " and codempresa=" + codempresa.ToString() + " order by codComanda desc");
        }
        /// <summary>
        /// Returns the status of the comanda holding this authorization number, or "0" when none
        /// exists.
        /// </summary>
        public string ObtenerComandaAutorizacion(string nroautorizacion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("SELECT status from Comanda where nroautorizacion='" + Escapar(nroautorizacion) + "' and codempresa=" + codempresa.ToString() + "");
            if (reader == null) return "0";
            return reader[0].ToString();
        }

        /// <summary>
        /// totalpaginas is computed by integer division as (count-1)/registrospagina + 1. For
        /// example, 25 rows at 10 per page give 24/10+1 = 3, 20 rows give 2, and 0 rows give
        /// -1/10+1 = 1 because SQL Server truncates toward zero. registrospagina must be positive.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas " +
                                                "FROM Comanda where  codempresa=" + codempresa.ToString() + "");
            totalpaginas = int.Parse(reader["totalpaginas"].ToString());
            // When inicio is 0 the requested page is fetched. Any other value jumps to the last
            // page, using the count computed just above.
            return datos.DatosTabla("exec spComandapaginado  " + codempresa.ToString() + "," + ((inicio == 0) ? paginasolicitada.ToString() : totalpaginas.ToString()) + "," +
                registrospagina.ToString());
        }
        /// <summary>
        /// Grid source with readable column aliases. The CASE turns status codes into labels, and
        /// PDE and unknown codes show as an empty string. Cliente comes from a scalar subquery,
        /// which fails if more than one cliente row matches.
        /// </summary>
        public DataTable ObtenerTodoGridControl(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla(" SELECT codComanda as Codigo,(select nombre from cliente where codempresa=Comanda.codempresa " +
                "and codcliente=Comanda.codcliente) as Cliente, numeroplanillaexp as Documento,  case when [status] = 'PDE' then '' when [status] = 'ANU' then 'ANULADO' when [status] = 'AUT' then 'AUTORIZADO'  when [status] = 'ERR' then 'NO AUTORIZADO' " +
                "when [status] = 'DEV' then 'DEVUELTA SRI'  when [status] = 'REC' then 'RECIBIDA SRI' ELSE '' END AS Estado " +
                " ,fecemis as Emision,condpago as Plazo,Impuesto,Total,Saldo" +
                " FROM Comanda  where  codempresa=" + codempresa.ToString() + " order by codComanda desc");
        }

        /// <summary>
        /// Same labels as the overload above but fewer columns, and only rows whose ruccliente
        /// equals vSucursal.
        /// </summary>
        public DataTable ObtenerTodoGridControl(string vSucursal, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla(" SELECT codComanda as Codigo,(select nombre from cliente where codempresa=Comanda.codempresa " +
                "and codcliente=Comanda.codcliente) as Cliente, case when [status] = 'PDE' then '' when [status] = 'ANU' then 'ANULADO' when [status] = 'AUT' then 'AUTORIZADO'  " +
                "when [status] = 'ERR' then 'NO AUTORIZADO' " +
                "when [status] = 'DEV' then 'DEVUELTA SRI'  when [status] = 'REC' then 'RECIBIDA SRI' ELSE '' END AS Estado " +
                " ,fecemis as Emision,Total" +
                " FROM Comanda  where  codempresa=" + codempresa.ToString() + " and ruccliente='" + Escapar(vSucursal) + "' order by codComanda desc");
        }
        /// <summary>
        /// Returns a one-row table with the highest comanda number, or an empty table when the
        /// company has none.
        /// </summary>
        public DataTable IniciaComanda(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select top 1 codComanda from Comanda where codempresa=" + codempresa.ToString() + " order by codComanda desc ");
        }
        public DataTable IniciaComanda(string vSucursal, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select top 1 codComanda from Comanda where codempresa=" + codempresa.ToString() + " and " +
                "ruccliente='" + Escapar(vSucursal) + "' order by codComanda desc");
        }

        /// <summary>
        /// Same paging rules as ObtenerTodosPaginado, but both the page count and the stored
        /// procedure are limited to rows whose ruccliente equals sucursal.
        /// </summary>
        public DataTable ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas " +
                                                "FROM Comanda where codempresa=" + codempresa.ToString() + " and ruccliente='" + Escapar(sucursal) + "'");
            totalpaginas = int.Parse(reader["totalpaginas"].ToString());
            return datos.DatosTabla("exec spComandaPaginadoSucursal  " + codempresa.ToString() + "," + ((inicio == 0) ? paginasolicitada.ToString() : totalpaginas.ToString()) + "," +
                registrospagina.ToString() + " ,'" + Escapar(sucursal) + "'");
        }

        /// <summary>
        /// strsql is inserted raw just before "codempresa=", so it must be empty or end with a
        /// joining keyword, for example "status='PDE' and". strsql2 goes inside quotes unescaped,
        /// so any quote in it must already be doubled. strsql3 is only tested for being empty,
        /// which picks the first procedure; any other value picks spComandapaginadobusqueda2.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, string strsql3, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  " +
                                                "FROM Comanda where " + strsql + " codempresa=" + codempresa.ToString() + "");
            totalpaginas = int.Parse(reader["totalpaginas"].ToString());
            if (strsql3 == "")
                return datos.DatosTabla("exec spComandapaginadobusqueda  '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return datos.DatosTabla("exec spComandapaginadobusqueda2 '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Same structure as the overload above. The page count uses only strsql and the company,
        /// and the Sucursal procedures receive strsql2.
        /// </summary>
        public DataTable ObtenerTodosPaginadoSucursal(string strsql, string strsql2, string strsql3, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  " +
                                                "FROM Comanda where " + strsql + " codempresa=" + codempresa.ToString() + "");
            totalpaginas = int.Parse(reader["totalpaginas"].ToString());
            if (strsql3 == "")
                return datos.DatosTabla("exec spComandapaginadobusquedaSucursal  '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return datos.DatosTabla("exec spComandapaginadobusqueda2Sucursal '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// True when at least one row has this number in the company.
        /// </summary>
        public bool ExisteReg(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }
        /// <summary>
        /// True when any comanda of the company already uses this serie code in codcorrelativo.
        /// </summary>
        public bool ExisteRegSer(string serie, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda where codcorrelativo='" + Escapar(serie) + "' and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }

        /// <summary>
        /// True when the document number is already stored in the company, whatever the status,
        /// annulled ones included.
        /// </summary>
        public bool ExisteRegComanda(string Comanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda where numeroplanillaexp='" + Escapar(Comanda) + "' and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }
        /// <summary>
        /// Same check as ExisteRegComanda but ignores the row numbered vComanda. This lets an edit
        /// keep its own document number without counting as a duplicate.
        /// </summary>
        public bool ExisteRegComandaExcepto(string Comanda, int codempresa, int vComanda)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda where numeroplanillaexp='" + Escapar(Comanda) + "' and codempresa=" + codempresa.ToString() + " and codComanda<>" + vComanda.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }

        /// <summary>
        /// Inserts the current fields as a new row. nrocontrol, descripcion, impuestostring,
        /// ordencompra, numeroplanillaexp, nroautorizacion and formadepago use Replace directly and
        /// must not be null. The other strings go through Escapar, which stores null as an empty
        /// string.
        /// </summary>
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            // Dates are written as yyyyMMdd, which SQL Server reads the same way under any
            // language setting. Each double's ToString result has its commas replaced by dots, so
            // 12,5 from a comma-decimal culture is sent as 12.5. irbp is not part of the column
            // list.
            string strSql = "insert into Comanda(codComanda,codcliente,ruccliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status]," +
                " exento,tarifaiva,numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,codcorrelativo,costo,ice,SubtotalSinDesc,Efectivo,Cambio,autorizado)" +
                " values  (" + pcodComanda.ToString() + ",'" + Escapar(pcodcliente) + "','" + Escapar(pruccliente) + "','" + Escapar(pcodvendedor) + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "'," +
                "'" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + pdescuentoAj.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," +
                "" + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pordencompra.Replace("'", "''") + "','" + Escapar(pstatus) + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + "," +
                "'" + pnumeroplanillaexp.Replace("'", "''") + "','" + Escapar(pcodlista) + "'," + pmontocredito.ToString().Replace(",", ".") + ",'" + pnroautorizacion.Replace("'", "''") + "','" + pformadepago.Replace("'", "''") + "'," +
                "'" + Escapar(pcodcorrelativo) + "'," + pcosto.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + "," + pSubtotalSinDesc.ToString().Replace(",", ".") + "," + pEfectivo.ToString().Replace(",", ".") + "," + pCambio.ToString().Replace(",", ".") + ",'" + Escapar(pautorizado) + "')";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// The stored procedure returns the page number in its first column and the row position in
        /// its second, for the given page size. A missing row makes the indexer throw.
        /// </summary>
        public void ObtenerPosicion(int codComanda, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("exec dbo.spComandaUbicacionPaginado " + codempresa.ToString() + "," + codComanda.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(reader[0].ToString());
            fila = int.Parse(reader[1].ToString());
        }

        /// <summary>
        /// Rewrites the row matched by the current number and company. status, codcorrelativo,
        /// formadepago, montocredito, ice, irbp and autorizado are not in the SET list, so their
        /// stored values stay as they are. Dedicated methods such as ActualizarStatus or
        /// ActualizarFormadepago change those.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            // Same formatting rules as Agregar: yyyyMMdd dates, dot decimals, and non-null values
            // required for the strings that call Replace directly.
            string strSql = "update Comanda set codComanda=" + pcodComanda.ToString() + ",codcliente='" + Escapar(pcodcliente) + "',ruccliente='" + Escapar(pruccliente) + "',codvendedor='" + Escapar(pcodvendedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "'," +
                             "descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", descuentoaj=" + pdescuentoAj.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", " +
                             "total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', " +
                             "codempresa=  " + pcodempresa.ToString() + ",ordencompra='" + pordencompra.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , " +
                             "numeroplanillaexp='" + pnumeroplanillaexp.Replace("'", "''") + "',codlista='" + Escapar(pcodlista) + "',nroautorizacion='" + pnroautorizacion.Replace("'", "''") + "',costo=" + pcosto.ToString().Replace(",", ".") + "," +
                             "SubtotalSinDesc=" + pSubtotalSinDesc.ToString().Replace(",", ".") + ",Efectivo=" + pEfectivo.ToString().Replace(",", ".") + ",Cambio=" + pCambio.ToString().Replace(",", ".") + " where codComanda=" + pcodComanda.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Deletes only the header row. Detail and info-adicional rows are not touched here.
        /// EliminarInfoAdicional and EliminarInfoAdicional2 remove the info-adicional rows.
        /// </summary>
        public void Eliminar(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "Delete Comanda where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Runs the stored procedure through RegistroTabla and discards any row it returns. The
        /// same pattern is used by the next three methods.
        /// </summary>
        public void ActualizarComandaEliminada(string serie, int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spComandaEliminada_VerificaPuntoEmi " + codempresa.ToString() + ", " + codComanda.ToString() + " ,'" + Escapar(serie) + "'");

        }
        public void ActualizarComandaDocumento(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spActualizarComandaDocumento " + codComanda.ToString() + ", " + codempresa.ToString() + " ");
        }
        public void AnularComanda(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularComanda " + codComanda.ToString() + ", " + codempresa.ToString() + " ");
        }
        public void AnularComanda_Revertir(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            datos.RegistroTabla("exec dbo.spAnularComanda_Reversar " + codComanda.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Updates the balance only when ExisteReg finds the comanda first, which costs one extra
        /// query. The number is sent quoted and SQL Server converts it for the comparison. A saldo
        /// of 15,75 under a comma culture is sent as 15.75.
        /// </summary>
        public void ActualizarSaldo(double saldo, int numero, int codempresa)
        {
            DBDatos datos = new DBDatos();
            if (ExisteReg(numero, codempresa))
            {
                string strSql = "update Comanda set saldo=" + saldo.ToString().Replace(",", ".") + "  where codComanda='" + numero.ToString() + "' and codempresa=" + codempresa.ToString();
                datos.ActualizarTabla(strSql);
            }
        }

        /// <summary>
        /// True when a non-annulled comanda of the company has a detail line with origin type 'P'
        /// pointing at this pedido number. The next two methods repeat this query with 'E' for
        /// entregas and 'C' for cotizaciones.
        /// </summary>
        public bool ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda f, DetalleComanda d where f.codempresa=" + codempresa.ToString() + " and f.codComanda=d.codComanda and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='P' and d.nroorigen=" + codpedido.ToString() + " and d.codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }

        public bool ExisteEntregaRelacionada(int codentrega, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda f, DetalleComanda d where f.codempresa=" + codempresa.ToString() + " and f.codComanda=d.codComanda and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='E' and d.nroorigen=" + codentrega.ToString() + " and d.codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }

        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM Comanda f, DetalleComanda d where f.codempresa=" + codempresa.ToString() + " and f.codComanda=d.codComanda and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='C' and d.nroorigen=" + codcotizacion.ToString() + " and d.codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }

        /// <summary>
        /// Looks the other way: true when a non-annulled despacho has a detail line with origin
        /// type 'F' and origin number equal to this comanda.
        /// </summary>
        public bool ExisteDespachoRelacionado(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string vCant = datos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                   "FROM despacho f, Detalledespacho d where f.codempresa=" + codempresa.ToString() + " and f.coddespacho=d.coddespacho and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='F' and d.nroorigen=" + codComanda.ToString() + " and d.codempresa=" + codempresa.ToString() + "")["cantreg"].ToString();
            if (int.Parse(vCant) > 0) return true;
            return false;
        }
        /// <summary>
        /// Stamps the cash count number on one comanda without going through the fields.
        /// </summary>
        public void ActualizarArqueo(int codarqueo, int Comanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "update Comanda set codarqueo=" + codarqueo.ToString() + " where codComanda=" + Comanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Changes only the payment form column, which Modificar never writes.
        /// </summary>
        public void ActualizarFormadepago(string formadepago, int Comanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "update Comanda set formadepago= '" + Escapar(formadepago) + "' where codComanda=" + Comanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Returns the codserie of a Serie row flagged fijo = 1 for the company, or "0" when there
        /// is none. The query does not use tipodoc or codcaja.
        /// </summary>
        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select codserie from Serie where codempresa= " + codempresa.ToString() + " and fijo =1");
            if (reader == null) return "0";
            return reader[0].ToString();
        }
        /// <summary>
        /// Returns the raw status code, or "0" when the comanda does not exist. That "0" cannot be
        /// told apart from a stored status of "0".
        /// </summary>
        public string ObtenerEstado(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select [status] from Comanda where codempresa= " + codempresa.ToString() + " and codComanda=" + codComanda.ToString() + "");
            if (reader == null) return "0";
            return reader[0].ToString();
        }
        /// <summary>
        /// Returns the highest comanda number as text, or "0" for a company with no comandas.
        /// </summary>
        public string Obtenerultimonumero(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select top 1 codComanda from Comanda c where c.codempresa= " + codempresa.ToString() + "  order by codComanda desc");
            if (reader == null) return "0";
            return reader[0].ToString();

        }
        /// <summary>
        /// Runs the same query as Obtenerultimonumero and returns the highest comanda number, or
        /// "0".
        /// </summary>
        public string Obtenernombre(int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select top 1 codComanda from Comanda c where c.codempresa= " + codempresa.ToString() + "  order by codComanda desc");
            if (reader == null) return "0";
            return reader[0].ToString();
        }
        /// <summary>
        /// Matches by document number rather than by key, so every non-annulled comanda carrying
        /// that document number gets the new ordencompra.
        /// </summary>
        public void ActualizarGuia(string ordencompra, string documento, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "update Comanda set ordencompra= '" + Escapar(ordencompra) + "' where numeroplanillaexp='" + Escapar(documento) + "' and codempresa=" + codempresa.ToString() + " and [status]<>'ANU'";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Writes the status column. The statement is the same one ActualizarStatus builds.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "update Comanda set [status]= '" + Escapar(status) + "' where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Returns "0" when the comanda is missing. When the cliente row is missing, the subquery
        /// yields NULL and DBNull turns into an empty string, so the caller gets "".
        /// </summary>
        public string ObtenerCorreoCliente(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            DataRow reader = datos.RegistroTabla("select (select isnull((correoelectronico),'') from cliente where codempresa=Comanda.codempresa and Comanda.codcliente=Cliente.codcliente) from Comanda where codempresa= " + codempresa.ToString() + " and codComanda=" + codComanda.ToString() + "");
            if (reader == null) return "0";
            return reader[0].ToString();

        }
        /// <summary>
        /// Lists the detail lines of every comanda of a client, newest first. When codarticulo is
        /// '_', the code and name come from the line's own codvendedordetalle and
        /// descripciondetalle. Otherwise the name is looked up in articulo.
        /// </summary>
        public DataTable VentasPorCliente(int codempresa, string codcliente)
        {
            DBDatos datos = new DBDatos();
            // The join matches only on codComanda. The two separate codempresa filters keep both
            // sides within the same company.
            return datos.DatosTabla("select fa.codComanda as Comanda,fa.fecemis as Fecha " +
                                        ",case when dt.codarticulo ='_' then dt.codvendedordetalle else dt.codarticulo end as Codigo," +
                                        "'Nombre' =case when dt.codarticulo = '_' then dt.descripciondetalle else (select nombre from articulo where codempresa = dt.codempresa and codarticulo = dt.codarticulo) end," +
                                        "dt.codmedidasec as Unidad, dt.cantidadsec as Cantidad from DetalleComanda dt inner join " +
                                        "Comanda fa on fa.codComanda=dt.codComanda where fa.codempresa=" + codempresa.ToString() + " and dt.codempresa=" + codempresa.ToString() +
                                        " and fa.codcliente = '" + Escapar(codcliente) + "' order by fa.codComanda desc");
        }
        /// <summary>
        /// Stores the authorization number and serie code together on one comanda.
        /// </summary>
        public void ActualizarComanda(int codComanda, int codempresa, string nroautorizacion, string serie)
        {
            DBDatos datos = new DBDatos();
            string strSql = "update Comanda set nroautorizacion ='" + Escapar(nroautorizacion) + "',codcorrelativo='" + Escapar(serie) + "' where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Reserves the next number and returns it, all in one batch. It takes the larger of
        /// empresa.correcxcIMUN and the highest comanda number, adds one, and writes the result
        /// back to empresa. For example, a counter of 120 with last comanda 118 gives 121, a
        /// counter of 120 with last comanda 125 gives 126, and equal values of 120 give 121.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return int.Parse(datos.RegistroTabla(" declare @correfact int =0,@Comanda int =0, @numero int=0 set @correfact =  isnull((select correcxcIMUN from empresa where codempresa=" + codempresa.ToString() + "),0)" +
            " set @Comanda = isnull((select top 1 codComanda from Comanda where codempresa=" + codempresa.ToString() + " order by codComanda desc),0) if (@Comanda > @correfact) " +
            " set @numero = @Comanda+1 else if (@correfact > @Comanda)  set @numero = @correfact+1 else if (@correfact = @Comanda) set @numero = @correfact+1 " +
            " update empresa set correcxcIMUN=@numero where codempresa=" + codempresa.ToString() + " select @numero ")[0].ToString());
        }

        /// <summary>
        /// Groups the detail lines by article and sums ice and totalsindesc (returned as base). The
        /// code column is the article's codice from Articulo.
        /// </summary>
        public DataTable ICEporComanda(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select (select codice from Articulo where codempresa=detalleComanda.codempresa and codarticulo=detalleComanda.codarticulo) as codigo," +
                                     "sum(ice) as ice ,sum(totalsindesc) as base from detalleComanda where codempresa=" + codempresa.ToString() +
                                     " and codComanda=" + codComanda.ToString() + " group by detalleComanda.codempresa,detalleComanda.codarticulo");
        }

        /// <summary>
        /// Same update as ActualizarStatusSRI. Only the spelling of the column name differs, which
        /// SQL Server ignores.
        /// </summary>
        public void ActualizarStatus(string status, int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "update Comanda set Status='" + Escapar(status) + "' where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Removes every Comanda_info_adicional2 row of the comanda.
        /// </summary>
        public void EliminarInfoAdicional2(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "Delete Comanda_info_adicional2 where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Only adds a row, so calling it twice leaves two rows. To replace the data, run
        /// EliminarInfoAdicional2 first. Null arguments are stored as empty strings through
        /// Escapar.
        /// </summary>
        public void AgregarInfoAdicional2(int codComanda, int codempresa, string infoadicional1, string titulo1, string infoadicional2, string titulo2, string infoadicional3, string titulo3, string infoadicional4, string titulo4)
        {
            DBDatos datos = new DBDatos();
            string strSql = "insert into Comanda_info_adicional2(codComanda,codempresa,infoadicional1,titulo1,infoadicional2,titulo2,infoadicional3,titulo3,infoadicional4,titulo4)" +
                " values  (" + codComanda.ToString() + "," + codempresa.ToString() + ",'" + Escapar(infoadicional1) + "','" + Escapar(titulo1) + "','" + Escapar(infoadicional2) + "','" + Escapar(titulo2) + "','" + Escapar(infoadicional3) + "','" + Escapar(titulo3) + "','" + Escapar(infoadicional4) + "','" + Escapar(titulo4) + "')";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Returns the stored pairs of text and title for the comanda, one row per earlier insert.
        /// </summary>
        public DataTable InfoAdicional2(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codComanda,codempresa,infoadicional1,titulo1,infoadicional2,titulo2,infoadicional3,titulo3,infoadicional4,titulo4 FROM Comanda_info_adicional2 where codempresa=" + codempresa.ToString() + " and codComanda=" + codComanda.ToString() + " ");
        }
        /// <summary>
        /// Removes every Comanda_info_adicional row of the comanda.
        /// </summary>
        public void EliminarInfoAdicional(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string strSql = "Delete Comanda_info_adicional where codComanda=" + codComanda.ToString() + " and codempresa=" + codempresa.ToString() + "";
            datos.ActualizarTabla(strSql);
        }
        /// <summary>
        /// Adds one row of extra fields (date, payment, vehicle, mail and four spare values). Like
        /// AgregarInfoAdicional2, it does not clear earlier rows, and nulls are stored as "".
        /// </summary>
        public void AgregarInfoAdicional(int codComanda, int codempresa, string info_fecha, string info_pago, string info_vehiculo, string info_correo, string info_aux1, string info_aux2, string info_aux3, string info_aux4)
        {
            DBDatos datos = new DBDatos();
            string strSql = "insert into Comanda_info_adicional(codComanda,codempresa,info_fecha,info_pago,info_vehiculo,info_correo,info_aux1,info_aux2,info_aux3,info_aux4)" +
                " values  (" + codComanda.ToString() + "," + codempresa.ToString() + ",'" + Escapar(info_fecha) + "','" + Escapar(info_pago) + "','" + Escapar(info_vehiculo) + "','" + Escapar(info_correo) + "','" + Escapar(info_aux1) + "','" + Escapar(info_aux2) + "','" + Escapar(info_aux3) + "','" + Escapar(info_aux4) + "')";
            datos.ActualizarTabla(strSql);
        }
        public DataTable InfoAdicional(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codComanda,codempresa,info_fecha,info_pago,info_vehiculo,info_correo,info_aux1,info_aux2,info_aux3,info_aux4 FROM Comanda_info_adicional where codempresa=" + codempresa.ToString() + " and codComanda=" + codComanda.ToString() + " ");
        }
        /// <summary>
        /// Keeps only 17-character document numbers whose first 7 characters equal serie, and
        /// returns characters 9 through 17, in ascending order. For example, "001-002-000000123"
        /// with serie "001-002" yields "000000123".
        /// </summary>
        public DataTable NumeracionEmitida(string serie, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select SUBSTRING(numeroplanillaexp,9,9) as Documento from Comanda " +
                                    "where codempresa=" + codempresa.ToString() + " and len(numeroplanillaexp)=17 and SUBSTRING(numeroplanillaexp,1,7)='" + Escapar(serie) + "' order by numeroplanillaexp asc");
        }
        /// <summary>
        /// Returns the authorization number and the tipoComandacion of the serie found by the
        /// stored codcorrelativo.
        /// </summary>
        public DataTable InfoSerie_TipoComandacion(int codComanda, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("select nroautorizacion,(select tipoComandacion from serie where codserie=codcorrelativo and codempresa=Comanda.codempresa) as tipoComandacion from Comanda where codempresa=" + codempresa.ToString() + "" +
                                                  " and codComanda=" + codComanda.ToString() + " ");
        }

        #endregion
    }
}
