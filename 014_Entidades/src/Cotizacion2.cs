/*
 * Maps one Cotizacion2 row, keyed by quote code plus company code, to private fields with public
 * properties, and gathers every query about that table in one class. The keyed constructor loads a
 * row through DBDatos.RegistroTabla. Agregar and Modificar write the fields back as INSERT and
 * UPDATE text, so the fields must be filled before they are called. The other methods ignore the
 * fields: they take their keys as arguments and run counts, existence checks, grid listings,
 * paginated listings, searches and single-column updates. Most SQL is built by concatenation, with
 * text wrapped in quotes whose inner quotes are doubled and decimals rewritten with a dot.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Clase Cotizacion2.
    /// </summary>
    public class Cotizacion2
    {
        #region Atributos

        /// <summary>
        /// Together with pcodempresa, this code picks the row in the WHERE clause of the
        /// constructor, Modificar and every keyed update, so a quote number is only unique within
        /// one company.
        /// </summary>
        private int pcodcotizacion;
        private string pcodcliente;
        private string pruccliente;
        private string pcodvendedor;
        /// <summary>
        /// When the database value is empty, the constructor sets both dates to its literal
        /// fallback date rather than leaving DateTime.MinValue; Agregar and Modificar write them as
        /// yyyyMMdd text.
        /// </summary>
        private DateTime pfecemis;
        private DateTime pfecvenc;
        private int pcondpago;
        private string pnrocontrol;
        private string pdescripcion;
        /// <summary>
        /// Decimal amounts are held as Double; when SQL is built they pass through ToString plus a
        /// comma-to-dot replacement, so a culture that writes 12,5 still sends 12.5.
        /// </summary>
        private Double pporcdescuento;
        private Double pdescuento;
        private Double pdescuentoAj;
        private Double psubtotal;
        private Double pimpuesto;
        private Double potro;
        private Double ptotal;
        private Double psaldo;
        /// <summary>
        /// Text column copied as is; Agregar and Modificar call Replace on it directly, so it must
        /// not be null when either runs.
        /// </summary>
        private string pimpuestostring;
        private string pordencompra;
        private int pcodempresa;
        /// <summary>
        /// Short status codes; the grid queries turn PDE into a blank and ANU, AUT, ERR, DEV and
        /// REC into labels, and several lookups skip rows whose status is ANU.
        /// </summary>
        private string pstatus;
        private Double pexento;
        private Double ptarifaiva;
        private Double pice;
        /// <summary>
        /// Read only by Top1; it is not among the columns written by Agregar or Modificar, and the
        /// keyed constructor does not load it.
        /// </summary>
        private Double pirbp;
        private string pnumeroplanillaexp;
        private string pcodlista;
        private Double pmontocredito;
        private string pnroautorizacion;
        private string pcodcorrelativo;
        private string pformadepago;
        private Double pcosto;
        /// <summary>
        /// Loaded by the constructor and written by Agregar; Modificar leaves it alone, and
        /// ActualizarArqueo updates it on its own.
        /// </summary>
        private int pcodarqueo;

        private string pautorizado;
        /// <summary>
        /// These three are written by Agregar and Modificar but are not read back by the keyed
        /// constructor, so after a load they keep their default of 0.
        /// </summary>
        private Double pSubtotalSinDesc; 
        private Double pEfectivo;
        private Double pCambio;

        #endregion

        #region Propiedades

        public int codcotizacion
        {
            get { return pcodcotizacion; }
            set { pcodcotizacion = value; }
        }

        public string codcliente
        {
            get { return pcodcliente; }
            set { pcodcliente = value; }
        }

        public string ruccliente
        {
            get { return pruccliente; }
            set { pruccliente = value; }
        }

        public string codvendedor
        {
            get { return pcodvendedor; }
            set { pcodvendedor = value; }
        }

        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }

        public DateTime fecvenc
        {
            get { return pfecvenc; }
            set { pfecvenc = value; }
        }

        public int condpago
        {
            get { return pcondpago; }
            set { pcondpago = value; }
        }

        public string nrocontrol
        {
            get { return pnrocontrol; }
            set { pnrocontrol = value; }
        }

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public Double porcdescuento
        {
            get { return pporcdescuento; }
            set { pporcdescuento = value; }
        }

        public Double descuento
        {
            get { return pdescuento; }
            set { pdescuento = value; }
        }

        public Double descuentoAj
        {
            get { return pdescuentoAj; }
            set { pdescuentoAj = value; }
        }
        public Double subtotal
        {
            get { return psubtotal; }
            set { psubtotal = value; }
        }

        public Double impuesto
        {
            get { return pimpuesto; }
            set { pimpuesto = value; }
        }

        public Double otro
        {
            get { return potro; }
            set { potro = value; }
        }

        public Double total
        {
            get { return ptotal; }
            set { ptotal = value; }
        }

        public Double saldo
        {
            get { return psaldo; }
            set { psaldo = value; }
        }

        public string impuestostring
        {
            get { return pimpuestostring; }
            set { pimpuestostring = value; }
        }

        public string ordencompra
        {
            get { return pordencompra; }
            set { pordencompra = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }

        public string numeroplanillaexp
        {
            get { return pnumeroplanillaexp; }
            set { pnumeroplanillaexp = value; }
        }

        public Double exento
        {
            get { return pexento; }
            set { pexento = value; }
        }

        public Double tarifaiva
        {
            get { return ptarifaiva; }
            set { ptarifaiva = value; }
        }

        public Double ice
        {
            get { return pice; }
            set { pice = value; }
        }

        public Double irbp
        {
            get { return pirbp; }
            set { pirbp = value; }
        }

        public string codlista
        {
            get { return pcodlista; }
            set { pcodlista = value; }
        }

        public string nroautorizacion
        {
            get { return pnroautorizacion; }
            set { pnroautorizacion = value; }
        }

        public Double montocredito
        {
            get { return pmontocredito; }
            set { pmontocredito = value; }
        }

        public string codcorrelativo
        {
            get { return pcodcorrelativo; }
            set { pcodcorrelativo = value; }
        }

        public string formadepago
        {
            get { return pformadepago; }
            set { pformadepago = value; }
        }
        public Double costo
        {
            get { return pcosto; }
            set { pcosto = value; }
        }

        public string autorizado
        {
            get { return pautorizado; }
            set { pautorizado = value; }
        }

        public int codarqueo
        {
            get { return pcodarqueo; }
            set { pcodarqueo = value; }
        }
        public double SubtotalSinDesc
        {
            get { return pSubtotalSinDesc; }
            set { pSubtotalSinDesc = value; }
        }
        public double Efectivo
        {
            get { return pEfectivo; }
            set { pEfectivo = value; }
        }
        public double Cambio
        {
            get { return pCambio; }
            set { pCambio = value; }
        }
        #endregion

        #region Constructores

        /// <summary>
        /// Constructor por Defecto
        /// </summary>
        public Cotizacion2()
        {
        }
        
        /// <summary>
        /// Constructor de la clase con parámetros
        /// </summary>
        /// <param name="codcotizacion">Tipo int</param>
        /// <param name="codempresa">Tipo int</param>
        public Cotizacion2(int codcotizacion, int codempresa)
        {
            // The fields are filled in one pass from the row that RegistroTabla returns; when no
            // row matches, every loaded field is reset instead.
            DBDatos bd = new DBDatos();
            // The SELECT leaves out ruccliente, exento, tarifaiva, ice, irbp, codcorrelativo,
            // SubtotalSinDesc, Efectivo and Cambio, so those fields keep their defaults (null or
            // 0) after this constructor. isnull turns a missing autorizado into an empty string.
            DataRow dr = bd.RegistroTabla("SELECT codcotizacion,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,costo,codarqueo,isnull(autorizado,'') autorizado from Cotizacion2 where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString());
            // A null row means no quote has this number for this company; the else branch then
            // gives the object zeros and empty strings, so callers can test codcotizacion == 0.
            if (dr != null)
            {
                pcodcotizacion = int.Parse(dr["codcotizacion"].ToString());
                pcodcliente = dr["codcliente"].ToString();
                pcodvendedor = dr["codvendedor"].ToString();
                // An empty string here means the column is NULL, because a DBNull value prints as
                // an empty string; without this check Convert.ToDateTime would throw.
                if (dr["fecemis"].ToString() == "")
                {
                    // The literal has day 1 and month 1, so it parses the same under day-first and
                    // month-first cultures.
                    pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecemis = Convert.ToDateTime(dr["fecemis"].ToString());
                }
                if (dr["fecvenc"].ToString() == "")
                {
                    pfecvenc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecvenc = Convert.ToDateTime(dr["fecvenc"].ToString());
                }
                // int.Parse and Double.Parse are called on the text of each column, so a NULL
                // numeric column prints as an empty string and throws FormatException. They parse
                // with the current culture, the same culture that formatted the values.
                pcondpago = int.Parse(dr["condpago"].ToString());
                pnrocontrol = dr["nrocontrol"].ToString();
                pdescripcion = dr["descripcion"].ToString();
                pporcdescuento = Double.Parse(dr["porcdescuento"].ToString());
                pdescuento = Double.Parse(dr["descuento"].ToString());
                pdescuentoAj = Double.Parse(dr["descuentoaj"].ToString());
                psubtotal = Double.Parse(dr["subtotal"].ToString());
                pimpuesto = Double.Parse(dr["impuesto"].ToString());
                potro = Double.Parse(dr["otro"].ToString());
                ptotal = Double.Parse(dr["total"].ToString());
                psaldo = Double.Parse(dr["saldo"].ToString());
                pimpuestostring = dr["impuestostring"].ToString();
                pordencompra = dr["ordencompra"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pstatus = dr["status"].ToString();
                pnumeroplanillaexp = dr["numeroplanillaexp"].ToString();
                pcodlista = dr["codlista"].ToString(); ;
                // autorizado cannot be NULL here because the query already wrapped it in isnull.
                pautorizado = dr["autorizado"].ToString();
                pmontocredito = Double.Parse(dr["montocredito"].ToString());
                pnroautorizacion = dr["nroautorizacion"].ToString();
                pformadepago = dr["formadepago"].ToString();
                pcosto = Double.Parse(dr["costo"].ToString());
                pcodarqueo = int.Parse(dr["codarqueo"].ToString());
            }
            else
            {
                // Not-found branch: the same loaded fields get neutral values. ruccliente and the
                // other columns that are not loaded stay untouched here too.
                pcodcotizacion = 0;
                pcodcliente = "";
                pcodvendedor = "";
                pfecemis = Convert.ToDateTime("01/01/1901");
                pfecvenc = Convert.ToDateTime("01/01/1901");
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                pdescuentoAj = 0;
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
                pcodlista = "";
                pmontocredito =0;
                pnroautorizacion = "";
                pformadepago = "";
                pcosto = 0;
                pcodarqueo = 0;
                pautorizado = "";
            }

        }
        #endregion  
        
        #region Metodos


        /// <summary>
        /// Metodo que devuelve la cantidad de registros de la tabla
        /// </summary>
        /// <returns>Tipo int</returns>
        public int CantReg(int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Counts the quotes of one company; RegistroTabla always gets a single aggregate row,
            // and its cantreg column is parsed to int.
            return int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cotizacion2 where codempresa=" + codempresa.ToString()))["cantreg"].ToString());
        }

        /// <summary>
        /// Metodo que devuelve un DataTable con todos los registros de la tabla
        /// </summary>
        /// <returns>Tipo DataTable</returns>
        public DataTable ObtenerTodoGridControl(int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Grid listing with the columns Codigo, Cliente, Documento, Estado, Emision, Plazo,
            // Impuesto, Total and Saldo, newest quote first. The CASE turns each status code into
            // its display label, and any code it does not list gives a blank. The client name
            // comes from a correlated subquery on the same company, and it is NULL when no client
            // matches.
            return bd.DatosTabla(" SELECT codCotizacion as Codigo,(select nombre from cliente where codempresa=Cotizacion2.codempresa and codcliente=Cotizacion2.codcliente) as Cliente, numeroplanillaexp as Documento,"
 + "case when [status] = 'PDE' then '' when [status] = 'ANU' then 'ANULADO' when [status] = 'AUT' then 'AUTORIZADO' " +
 " when [status] = 'ERR' then 'NO AUTORIZADO' when [status] = 'DEV' then 'DEVUELTA SRI' " +
 " when [status] = 'REC' then 'RECIBIDA SRI' ELSE '' END AS Estado " +
  " ,fecemis as Emision,condpago as Plazo,Impuesto,Total,Saldo "
  + " FROM Cotizacion2 "
   + "  where  codempresa=" + codempresa.ToString()
  + " order by codCotizacion desc");
        }

        public DataTable ObtenerTodoGridControl(string vSucursal, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Same listing as the overload above, narrowed to one ruccliente value; vSucursal is
            // escaped, so null becomes an empty string and matches only rows whose ruccliente is
            // empty.
            return bd.DatosTabla(" SELECT codCotizacion as Codigo,(select nombre from cliente where codempresa=Cotizacion2.codempresa and codcliente=Cotizacion2.codcliente) as Cliente, numeroplanillaexp as Documento,"
 + "case when [status] = 'PDE' then '' when [status] = 'ANU' then 'ANULADO' when [status] = 'AUT' then 'AUTORIZADO' " +
 " when [status] = 'ERR' then 'NO AUTORIZADO' when [status] = 'DEV' then 'DEVUELTA SRI' " +
 " when [status] = 'REC' then 'RECIBIDA SRI' ELSE '' END AS Estado " +
  " ,fecemis as Emision,condpago as Plazo,Impuesto,Total,Saldo "
  + " FROM Cotizacion2 "
   + "  where  codempresa=" + codempresa.ToString() + " and ruccliente='" + EscaparSql(vSucursal) + "'"
  + " order by codCotizacion desc");
        }

        /// <summary>
        /// GridControl paginado (mismo formato que Cotizacion2.ObtenerTodoGridControl para el cliente WinForms).
        /// </summary>
        public DataSet ObtenerTodoGridControlPaginado(FiltroFacturaPaginado filtro, int codempresa)
        {
            // A null filter becomes a new FiltroFacturaPaginado, so the stored procedure receives
            // that type's default page, size and sort rather than throwing on f.Pagina.
            if (filtro == null) { filtro = new FiltroFacturaPaginado(); }
            DBDatos bd = new DBDatos();
            // Passing null as the branch leaves @Sucursal out, which matches the stored procedure
            // without the Suc suffix.
            SqlParameter[] ps = ConstruirParametrosCoti(filtro, codempresa, null);
            var ds = bd.EjecutarSP("dbo.sp_Cotizacion2_ObtenerTodoGridControlPaginado", ps);
            // Renames the returned tables so callers can find the rows and the paging data by
            // name.
            NormalizarTablasPaginado(ds);
            return ds;
        }

        public DataSet ObtenerTodoGridControlPaginado(FiltroFacturaPaginado filtro, string vSucursal, int codempresa)
        {
            if (filtro == null) { filtro = new FiltroFacturaPaginado(); }
            DBDatos bd = new DBDatos();
            // vSucursal is passed as given; if it is null the @Sucursal parameter is dropped even
            // though the Suc procedure is called.
            SqlParameter[] ps = ConstruirParametrosCoti(filtro, codempresa, vSucursal);
            var ds = bd.EjecutarSP("dbo.sp_Cotizacion2_ObtenerTodoGridControlPaginadoSuc", ps);
            NormalizarTablasPaginado(ds);
            return ds;
        }

        /// <summary>
        /// Builds the typed parameter list that both paginated grid procedures share. Text filters
        /// go through ValorONullPag, and the sort fields and dates become DBNull when not set, so
        /// the procedure can treat a NULL as no filter.
        /// </summary>
        private static SqlParameter[] ConstruirParametrosCoti(FiltroFacturaPaginado f, int codempresa, string sucursal)
        {
            var list = new List<SqlParameter>
            {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = f.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = f.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = f.OrdenCampo != null ? (object)f.OrdenCampo : DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = f.OrdenDireccion != null ? (object)f.OrdenDireccion : DBNull.Value },
                new SqlParameter("@FiltroCodigo", SqlDbType.NVarChar, 50) { Value = ValorONullPag(f.FiltroCodigo) },
                new SqlParameter("@FiltroCliente", SqlDbType.NVarChar, 200) { Value = ValorONullPag(f.FiltroCliente) },
                new SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullPag(f.FiltroDocumento) },
                new SqlParameter("@FiltroEstado", SqlDbType.NVarChar, 30) { Value = ValorONullPag(f.FiltroEstado) },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date) { Value = f.FiltroFechaDesde.HasValue ? (object)f.FiltroFechaDesde.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date) { Value = f.FiltroFechaHasta.HasValue ? (object)f.FiltroFechaHasta.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroPlazo", SqlDbType.NVarChar, 30) { Value = ValorONullPag(f.FiltroPlazo) },
                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 200) { Value = ValorONullPag(f.FiltroGlobal) }
            };
            // Appended last and only for a non-null branch; the procedure that receives it must
            // declare @Sucursal, and the other one must not receive it.
            if (sucursal != null)
                list.Add(new SqlParameter("@Sucursal", SqlDbType.NVarChar, 20) { Value = sucursal });
            return list.ToArray();
        }

        private static object ValorONullPag(string v)
        {
            // Blank or whitespace-only filters become DBNull, and other values are trimmed; for
            // example, "  AB " is sent as "AB" and "   " as NULL.
            return string.IsNullOrWhiteSpace(v) ? (object)DBNull.Value : v.Trim();
        }

        private static string EscaparSql(string v)
        {
            // Doubles each single quote so the value can sit inside a T-SQL string literal, and
            // turns null into an empty string; for example, O'Brien becomes O''Brien.
            return v == null ? "" : v.Replace("'", "''");
        }

        /// <summary>
        /// Gives the first result table the name Documentos and the second the name Metadatos,
        /// whatever names the data adapter assigned. A null DataSet, or one with fewer tables, is
        /// left as it is.
        /// </summary>
        private static void NormalizarTablasPaginado(DataSet ds)
        {
            if (ds == null) { return; }
            // The Count checks keep a result with zero or one table from throwing
            // IndexOutOfRangeException.
            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Documentos")
                ds.Tables[0].TableName = "Documentos";
            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
                ds.Tables[1].TableName = "Metadatos";
        }

        /// <summary>
        /// Metodo que devuelve un DataTable con todos los registros de la tabla que 
        /// cumplen las condiciones de la consulta sql
        /// </summary>
        /// <returns>Tipo DataTable</returns>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Lists every quote of a company in ascending code order, with a smaller column set
            // than Top1: no descuentoaj, montocredito, costo, codarqueo, autorizado or tax
            // breakdown.
            return bd.DatosTabla("SELECT codcotizacion,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,nroautorizacion,formadepago FROM Cotizacion2 where  codempresa=" + codempresa.ToString()+ " order by codcotizacion");
        }

        /// <summary>
        /// Metodo que devuelve un DataTable con los registros de la tabla Cotización2
        /// </summary>
        /// <returns>Tipo DataTable</returns>
        public DataTable Top1(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Returns at most one row, as a DataTable, with the full column set, including exento,
            // tarifaiva, ice and irbp, which the keyed constructor does not load. An unknown key
            // gives an empty table.
            return bd.DatosTabla("SELECT codcotizacion,codcliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,costo,codarqueo,isnull(autorizado,'') autorizado,exento,tarifaiva,ice,irbp from Cotizacion2 where codcotizacion=" + codcotizacion.ToString()+ " and codempresa=" + codempresa.ToString());
        }


        public DataTable IniciaCotiza(int codempresa)
       {
            DBDatos bd = new DBDatos();
            // Returns the highest quote code of the company as a one-row table, or an empty table
            // when the company has no quotes.
            return    bd.DatosTabla("select top 1 codcotizacion from Cotizacion2 where codempresa=" + codempresa.ToString() + " order by codcotizacion desc ");
        }
        /// <summary>
        /// Metodo que devuelve un DataTable con todos los registros de la tabla que 
        /// cumplen las condiciones de la consulta sql
        /// </summary>
        /// <returns>Tipo DataTable</returns>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // The criterion is sent as a quoted string argument of the stored procedure with its
            // quotes doubled; Replace is called directly, so a null criterion throws
            // NullReferenceException.
            string sql = "EXEC dbo.spCotizacion2_ObtenerTodosCriterio '"
                        + criterio.Replace("'", "''") + "', " + codempresa.ToString();
            return bd.DatosTabla(sql);
        }

        public DataTable ObtenerTodosCriterioNota(string sqlcriterio, string criterio, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Up to 100 quotes of one client, newest first, with the date rendered by style 103 as
            // dd/mm/yyyy text. sqlcriterio is appended unchanged right after the company
            // condition, so it must be empty or start with a connector such as " and ".
            return bd.DatosTabla("SELECT top 100 codcotizacion,convert(varchar,CONVERT (char(10), fecemis, 103)) as fecemis," +
                                  "numeroplanillaexp,total " +
                                 " FROM Cotizacion2 p where codcliente ='" + EscaparSql(criterio) + "' and codempresa=" + codempresa.ToString()+ sqlcriterio + "  order by codcotizacion desc");
        }

        public DataTable ObtenerTodosCriterioM(string criterio, int codempresa)
        {
            DBDatos bd = new DBDatos();

            // Search of up to 50 quotes, newest first: the criterion is matched with LIKE '%text%'
            // against the code, description, client code, client name and the dd/mm/yyyy text of
            // the issue date. An empty criterion becomes '%%' and matches every row of the
            // company.
            return bd.DatosTabla("SELECT top 50 codcotizacion,fecemis,descripcion,total" +
                                 ", (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente " +
                                 ",status " +
                                 "FROM Cotizacion2 p where (codcotizacion like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%' " +
                                              " or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) " +
                                              " or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codcotizacion desc");
        }

        public DataTable ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            DBDatos bd = new DBDatos();

            // Like ObtenerTodosCriterioM, but annulled quotes are excluded and the document number
            // replaces the description in the match. formapago is the tipo of the first
            // DetalleCobroForma row of the quote, or CREDI when the quote has no such row.
            return bd.DatosTabla("SELECT top 50 codcotizacion,fecemis,descripcion,codcliente,total,numeroplanillaexp" +
                                 ", (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente " +
                                 ",codlista " +
                                  ",isnull((select top 1 tipo from DetalleCobroForma where codcotizacion = p.codcotizacion and codempresa = p.codempresa), 'CREDI') as formapago " +
                                 "FROM Cotizacion2 p where (status<>'ANU') and (codcotizacion like '%" + criterio.Replace("'", "''") + "%' or numeroplanillaexp like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%' " +
                                              " or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) " +
                                              " or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codcotizacion desc");
        }

        /// <summary>
        /// Counts the company's pages first and then asks spCotizacion2paginado for one page; the
        /// page count is returned through totalpaginas.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos bd = new DBDatos();

            // Integer page count by ceiling division: 25 rows at 10 per page give (25-1)/10+1 = 3.
            // With 0 rows, (-1)/10 truncates to 0 in SQL Server, so the result is 1 page. A
            // registrospagina of 0 makes SQL Server raise a divide-by-zero error.
            DataRow dr = bd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas "
                                + " FROM Cotizacion2 where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());

            // When inicio is 0 the requested page is fetched; any other value fetches the last
            // page, whose number is the totalpaginas just computed.
            return bd.DatosTabla("exec spCotizacion2paginado  " + codempresa.ToString() + "," + (inicio == 0 ? paginasolicitada : totalpaginas).ToString() + "," + registrospagina.ToString());
        }

        public DataTable ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginasolicitada, int registrospagina, int inicio, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos bd = new DBDatos();

            // Same ceiling page count, limited to rows whose ruccliente equals the branch value.
            DataRow dr = bd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas "
                                + " FROM Cotizacion2 where  codempresa=" + codempresa.ToString() + " and ruccliente='" + EscaparSql(sucursal) + "'");
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());

            // The escaped branch value is passed as a fourth argument to the same paging
            // procedure; inicio chooses between the requested page and the last page as in the
            // overload above.
            return bd.DatosTabla("exec spCotizacion2paginado  " + codempresa.ToString() + "," + (inicio == 0 ? paginasolicitada : totalpaginas).ToString() +
                "," + registrospagina.ToString() + " ,'" + EscaparSql(sucursal) + "'");
        }

        /// <summary>
        /// Filtered paging: strsql narrows the count and strsql2 goes to the search procedure. The
        /// two must express the same filter, or totalpaginas will not match the pages the procedure
        /// returns.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos bd = new DBDatos();

            // strsql is placed between WHERE and the company condition, so it must be empty or end
            // with a connector such as "x=1 and ".
            DataRow dr = bd.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas "
                                + " FROM Cotizacion2 where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());

            // strsql2 is escaped and passed as a string argument. Unlike the company overload,
            // this one always fetches the requested page.
            return bd.DatosTabla("exec spCotizacion2paginadobusqueda '" + EscaparSql(strsql2) + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Metodo que verifica que existe un registro a partir del PK
        /// </summary>
        /// <returns>devuelve un boolean</returns>
        public bool ExisteReg(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // True when at least one row has this quote code and company code; the key is made
            // only of the two integers.
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cotizacion2 where codcotizacion=" + codcotizacion.ToString() 
                + " and codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether any quote of the company uses this codcorrelativo value.
        /// </summary>
        public bool ExisteRegSer(string serie, int codempresa)
        {
            DBDatos bd = new DBDatos();
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cotizacion2 where codcorrelativo='" + EscaparSql(serie) + "' and codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether any quote of the company already carries this document number in
        /// numeroplanillaexp; the parameter is a string that shares the class name.
        /// </summary>
        public bool ExisteRegFactura(string Cotizacion2, int codempresa)
        {
            DBDatos bd = new DBDatos();
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cotizacion2 where numeroplanillaexp='" + EscaparSql(Cotizacion2) + "' and codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public bool ExisteRegFacturaExcepto(string Cotizacion2, int codempresa, int vfactura)
        {
            DBDatos bd = new DBDatos();
            // Same check, ignoring the quote whose code is vfactura. For example, with vfactura =
            // 12, quote 12 can keep its own number, while any other quote holding it makes the
            // result true.
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cotizacion2 where numeroplanillaexp='" + EscaparSql(Cotizacion2) + "' and codempresa=" + codempresa.ToString() + " and codcotizacion<>" + vfactura.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Metodo que agrega un registro a la tabla
        /// </summary>
        public void Agregar()
        {
            DBDatos bd = new DBDatos();
            // Builds one INSERT of 35 columns from the fields: dates as yyyyMMdd literals,
            // decimals with a dot, and text quoted. Fields that go through EscaparSql may be null,
            // but nrocontrol, descripcion, impuestostring, ordencompra, numeroplanillaexp,
            // nroautorizacion and formadepago call Replace directly and throw when null.
            // pcodcotizacion is inserted as given, so the caller must supply a new number first,
            // for example from ObtenerNumero.
            string textocommand = "insert into Cotizacion2"
+ "(codcotizacion,codcliente,ruccliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,"
+ "[status], exento,tarifaiva,numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,codcorrelativo,costo,ice,SubtotalSinDesc,Efectivo,Cambio,autorizado) "
+ "values (" + pcodcotizacion.ToString() + ",'" + EscaparSql(pcodcliente) + "','" + EscaparSql(pruccliente) + "','" + EscaparSql(pcodvendedor) + "','" + pfecemis.ToString("yyyyMMdd") + "',"
+ "'" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + ","
+ "" + pdescuento.ToString().Replace(",", ".") + "," + pdescuentoAj.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + ","
+ "" + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pordencompra.Replace("'", "''") + "',"
+ "'" + EscaparSql(pstatus) + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaexp.Replace("'", "''") + "','" + EscaparSql(pcodlista) + "'," + pmontocredito.ToString().Replace(",", ".") + ",'" + pnroautorizacion.Replace("'", "''") + "','" + pformadepago.Replace("'", "''") + "','" + EscaparSql(pcodcorrelativo) + "',"
+ "" + pcosto.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + "," + pSubtotalSinDesc.ToString().Replace(",", ".") + "," + pEfectivo.ToString().Replace(",", ".") + "," + pCambio.ToString().Replace(",", ".") + ",'"+ EscaparSql(pautorizado) +"')";
            // Runs the text through ActualizarTabla; no check for an existing key comes first, so
            // a duplicate number is left for the database to accept or reject.
            bd.ActualizarTabla(textocommand);
        }

        /// <summary>
        /// Builds the same INSERT as Agregar, column for column, so a column added to one should
        /// also be added to the other.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBDatos bd = new DBDatos();
            string textocommand = "insert into Cotizacion2"
+ "(codcotizacion,codcliente,ruccliente,codvendedor,fecemis,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,descuentoaj,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,"
+ "[status], exento,tarifaiva,numeroplanillaexp,codlista,montocredito,nroautorizacion,formadepago,codcorrelativo,costo,ice,SubtotalSinDesc,Efectivo,Cambio,autorizado) "
+ "values (" + pcodcotizacion.ToString() + ",'" + EscaparSql(pcodcliente) + "','" + EscaparSql(pruccliente) + "','" + EscaparSql(pcodvendedor) + "','" + pfecemis.ToString("yyyyMMdd") + "',"
+ "'" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + ","
+ "" + pdescuento.ToString().Replace(",", ".") + "," + pdescuentoAj.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + ","
+ "" + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pordencompra.Replace("'", "''") + "',"
+ "'" + EscaparSql(pstatus) + "'," + pexento.ToString().Replace(",", ".") + " , " + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaexp.Replace("'", "''") + "','" + EscaparSql(pcodlista) + "'," + pmontocredito.ToString().Replace(",", ".") + ",'" + pnroautorizacion.Replace("'", "''") + "','" + pformadepago.Replace("'", "''") + "','" + EscaparSql(pcodcorrelativo) + "',"
+ "" + pcosto.ToString().Replace(",", ".") + "," + pice.ToString().Replace(",", ".") + "," + pSubtotalSinDesc.ToString().Replace(",", ".") + "," + pEfectivo.ToString().Replace(",", ".") + "," + pCambio.ToString().Replace(",", ".") + ",'" + EscaparSql(pautorizado) + "')";
            // The only difference from Agregar: the text goes through ActualizarTablaTransaccion
            // instead of ActualizarTabla.
            bd.ActualizarTablaTransaccion(textocommand);
        }

        public void ObtenerPosicion(int codcotizacion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos bd = new DBDatos();
            // The procedure gets company, quote code and page size, and must return the page in
            // the first column and the row in the second. A missing row makes dr null and throws
            // when it is indexed.
            DataRow dr = bd.RegistroTabla("exec dbo.spCotizacion2UbicacionPaginado " + codempresa.ToString() + "," + codcotizacion.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(dr[0].ToString());
            fila = int.Parse(dr[1].ToString());

        }

        /// <summary>
        /// Metodo que modifica un registro de la tabla dado un PK
        /// </summary>
        public void Modificar()
        {
            DBDatos bd = new DBDatos();
            // Rewrites the row named by the current pcodcotizacion and pcodempresa, setting both
            // key columns to the values they already have. status, montocredito, formadepago,
            // codcorrelativo, ice, codarqueo and autorizado are not in the SET list, so their
            // stored values stay as they are. The same null rule as Agregar applies to the fields
            // that call Replace directly.
            string textocommand = "update Cotizacion2 set codcotizacion=" + pcodcotizacion.ToString() + ",codcliente='" + EscaparSql(pcodcliente) + "',ruccliente='" + EscaparSql(pruccliente) + "',codvendedor='" + EscaparSql(pcodvendedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'","''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",",".") + ", descuento=" + pdescuento.ToString().Replace(",",".") + ", descuentoaj=" + pdescuentoAj.ToString().Replace(",",".") + ", subtotal=" + psubtotal.ToString().Replace(",",".") + ", impuesto=" + pimpuesto.ToString().Replace(",",".") + ", otro=" + potro.ToString().Replace(",",".") + ", total=" + ptotal.ToString().Replace(",",".") + ", saldo=" + psaldo.ToString().Replace(",",".") + ",impuestostring= '" + pimpuestostring.Replace("'","''") + "', codempresa=  " + pcodempresa.ToString() + ",ordencompra='" + pordencompra.Replace("'","''") + "' , exento=" + pexento.ToString().Replace(",",".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",",".") + " , numeroplanillaexp='" + pnumeroplanillaexp.Replace("'","''") + "',codlista='" + EscaparSql(pcodlista) + "',nroautorizacion='" + pnroautorizacion.Replace("'","''") + "',costo=" + pcosto.ToString().Replace(",",".") + ",SubtotalSinDesc=" + pSubtotalSinDesc.ToString().Replace(",", ".") + ",Efectivo=" + pEfectivo.ToString().Replace(",", ".") + ",Cambio=" + pCambio.ToString().Replace(",", ".") + " where codcotizacion=" + pcodcotizacion.ToString() + " and codempresa=" + pcodempresa.ToString() ;
            bd.ActualizarTabla(textocommand);
        }

        /// <summary>
        /// Builds the same UPDATE text as Modificar and runs it through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion()
        {
            DBDatos bd = new DBDatos();
            string textocommand = "update Cotizacion2 set codcotizacion=" + pcodcotizacion.ToString() + ",codcliente='" + EscaparSql(pcodcliente) + "',ruccliente='" + EscaparSql(pruccliente) + "',codvendedor='" + EscaparSql(pcodvendedor) + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'","''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",",".") + ", descuento=" + pdescuento.ToString().Replace(",",".") + ", descuentoaj=" + pdescuentoAj.ToString().Replace(",",".") + ", subtotal=" + psubtotal.ToString().Replace(",",".") + ", impuesto=" + pimpuesto.ToString().Replace(",",".") + ", otro=" + potro.ToString().Replace(",",".") + ", total=" + ptotal.ToString().Replace(",",".") + ", saldo=" + psaldo.ToString().Replace(",",".") + ",impuestostring= '" + pimpuestostring.Replace("'","''") + "', codempresa=  " + pcodempresa.ToString() + ",ordencompra='" + pordencompra.Replace("'","''") + "' , exento=" + pexento.ToString().Replace(",",".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",",".") + " , numeroplanillaexp='" + pnumeroplanillaexp.Replace("'","''") + "',codlista='" + EscaparSql(pcodlista) + "',nroautorizacion='" + pnroautorizacion.Replace("'","''") + "',costo=" + pcosto.ToString().Replace(",",".") + ",SubtotalSinDesc=" + pSubtotalSinDesc.ToString().Replace(",", ".") + ",Efectivo=" + pEfectivo.ToString().Replace(",", ".") + ",Cambio=" + pCambio.ToString().Replace(",", ".") + " where codcotizacion=" + pcodcotizacion.ToString() + " and codempresa=" + pcodempresa.ToString() ;
            bd.ActualizarTablaTransaccion(textocommand);
        }

        /// <summary>
        /// Metodo que elimina un registro de la tabla. Dependiendo de la programacion
        /// statica de las stored procedure de la tabla solo puede eliminar aquellos registros
        /// que no estan relacionados, es decir que no tengan registros hijoso detalle en otras tablas
        /// </summary>
        public void Eliminar(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Deletes only the quote header row, by its two-part key; DetalleCotizacion2 rows are
            // not touched by this statement.
            string textocommand = "Delete Cotizacion2 where codcotizacion=" + codcotizacion.ToString()+ " and codempresa=" + codempresa.ToString();
            bd.ActualizarTabla(textocommand);
           }

        /// <summary>
        /// Builds the same DELETE as Eliminar and runs it through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            string textocommand = "Delete Cotizacion2 where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            bd.ActualizarTablaTransaccion(textocommand);
        }
        #endregion

        #region funciones
        /// <summary>
        ///  Metodo que modifica el saldo de la cotizacion si el registro existe
        /// </summary>
        /// <param name="saldo"></param>
        /// <param name="numero"></param>
        /// <param name="codempresa"></param>

        public void ActualizarSaldo(Double saldo, int numero, int codempresa)
        {

            DBDatos bd = new DBDatos();
            // Runs a count first, so for an unknown quote no UPDATE is issued at all.
            if (ExisteReg(numero, codempresa))
            {
                // The amount gets a dot decimal. The code is quoted as text and compared with
                // codcotizacion, so SQL Server converts it back to a number.
                string textocommand = "update Cotizacion2 set saldo=" + saldo.ToString().Replace(",", ".") + "  where codcotizacion='" + numero.ToString() + "' and codempresa=" + codempresa.ToString();
                bd.ActualizarTabla(textocommand);
            }
        }

        public void ActualizaStatus(string nstatus, int codcotizacion, int codempresa)
        {

            DBDatos bd = new DBDatos();
            // Sets the status code with no check that the row exists; an unknown key updates zero
            // rows without an error.
            String textocommand = "update cotizacion2 set [status]='" + EscaparSql(nstatus) + "' where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            bd.ActualizarTabla(textocommand);
        }

        public bool ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // True when a quote that is not annulled has a detail line with origin type P whose
            // nroorigen equals codpedido. The header and detail are joined on quote code and
            // company.
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                          "FROM Cotizacion2 f, DetalleCotizacion2 d where f.codempresa=" + codempresa.ToString() +
                                          " and f.codcotizacion=d.codcotizacion and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='P' " +
                                         "and d.nroorigen=" + codpedido.ToString() + " and d.codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same join and ANU exclusion as ExistePedidoRelacionado, with origin type E and
        /// codentrega.
        /// </summary>
        public bool ExisteEntregaRelacionada(int codentrega, int codempresa)
        {
            DBDatos bd = new DBDatos();
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                          "FROM Cotizacion2 f, DetalleCotizacion2 d where f.codempresa=" + codempresa.ToString() +
                                          " and f.codcotizacion=d.codcotizacion and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='E' " +
                                         "and d.nroorigen=" + codentrega.ToString() + " and d.codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same join with origin type C: it asks whether another quote that is not annulled lists
        /// this quote number as the origin of one of its lines.
        /// </summary>
        public bool ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                          "FROM Cotizacion2 f, DetalleCotizacion2 d where f.codempresa=" + codempresa.ToString() +
                                          " and f.codcotizacion=d.codcotizacion and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='C' " +
                                         "and d.nroorigen=" + codcotizacion.ToString() + " and d.codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public bool ExisteDespachoRelacionado(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Looks in despacho and Detalledespacho rather than in the quote tables: true when a
            // dispatch that is not annulled has a line with origin type F pointing to this number.
            if (int.Parse((bd.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                          "FROM despacho f, Detalledespacho d where f.codempresa=" + codempresa.ToString() +
                                          " and f.coddespacho=d.coddespacho and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='F' " +
                                         "and d.nroorigen=" + codcotizacion.ToString() + " and d.codempresa=" + codempresa.ToString()))["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public void ActualizarArqueo(int codarqueo, int Cotizacion2, int codempresa)
        {

            DBDatos bd = new DBDatos();
            // Links the quote to a cash-count code; the parameter named Cotizacion2 holds the
            // quote number.
            string textocommand = "update Cotizacion2 set codarqueo=" + codarqueo.ToString() + " where codcotizacion=" + Cotizacion2.ToString() + " and codempresa=" + codempresa.ToString();
            bd.ActualizarTabla(textocommand);
        }

        public void ActualizarFormadepago(string formadepago, int Cotizacion2, int codempresa)
        {

            DBDatos bd = new DBDatos();
            // Overwrites only formadepago, the column that Modificar leaves out.
            string textocommand = "update Cotizacion2 set formadepago= '" + EscaparSql(formadepago) + "' where codcotizacion=" + Cotizacion2.ToString() + " and codempresa=" + codempresa.ToString();
            bd.ActualizarTabla(textocommand);
        }

        /// <summary>
        /// Returns codserie from the Serie row of the company marked fijo = 1, as text, or "0" when
        /// the company has none; tipodoc and codcaja do not take part in the query.
        /// </summary>
        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            DBDatos bd = new DBDatos();
            //traer el codigo serie
            DataRow dr = bd.RegistroTabla("select codserie from Serie where codempresa= " + codempresa.ToString() + " and fijo =1");
            // A null row means no series is marked fixed, so the string "0" is returned rather
            // than null.
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        public string Obtenerultimonumero(int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Highest quote code of the company, as text, or "0" when it has no quotes; unlike
            // ObtenerNumero, it does not add 1.
            DataRow dr = bd.RegistroTabla("select top 1 codcotizacion from Cotizacion2 c where c.codempresa= " + codempresa.ToString() + "  order by codcotizacion desc");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        public string Obtenernombre(int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Same query and result as Obtenerultimonumero: the highest quote code as text, or
            // "0".
            DataRow dr = bd.RegistroTabla("select top 1 codcotizacion from Cotizacion2 c where c.codempresa= " + codempresa.ToString() + "  order by codcotizacion desc");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        public void ActualizarGuia(string ordencompra, string documento, int codempresa)
        {

            DBDatos bd = new DBDatos();
            // Matches on the document number rather than the key, so every quote of the company
            // with that number that is not annulled gets the new ordencompra value.
            string textocommand = "update Cotizacion2 set ordencompra= '" + EscaparSql(ordencompra) + "' where numeroplanillaexp='" + EscaparSql(documento) + "' and codempresa=" + codempresa.ToString() + " and [status]<>'ANU'";
            bd.ActualizarTabla(textocommand);
        }

        public void ActualizarStatusSRI(string status, int codcotizacion, int codempresa)
        {

            DBDatos bd = new DBDatos();
            // Stores a status code; the values that the grid CASE recognises are PDE, ANU, AUT,
            // ERR, DEV and REC.
            string textocommand = "update Cotizacion2 set [status]= '" + EscaparSql(status) + "' where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            bd.ActualizarTabla(textocommand);
        }

        public string ObtenerCorreoCliente(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Reads the client's correoelectronico through a correlated subquery on company and
            // client code. A quote with no matching client gives NULL, which prints as an empty
            // string.
            DataRow dr = bd.RegistroTabla("select (select isnull((correoelectronico),'') from cliente where codempresa=Cotizacion2.codempresa and Cotizacion2.codcliente=Cliente.codcliente) from Cotizacion2 where codempresa= " + codempresa.ToString() + " and codcotizacion=" + codcotizacion.ToString());
            // The string "0" here means the quote itself was not found; an existing quote without
            // an email gives an empty string instead.
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        public DataTable VentasPorCliente(int codempresa, string codcliente)
        {
            DBDatos bd = new DBDatos();
            // One row per detail line of the client's quotes in the company, newest first, with
            // the article name from a subquery. The join matches only quote codes, and both tables
            // are filtered to the same company.
            DataTable ds = bd.DatosTabla("select fa.codcotizacion as Cotizacion2," +
                                         "fa.fecemis as Fecha ," +
                                         "dt.codarticulo as Codigo," +
                                         "'Nombre'=(select nombre from articulo where codempresa=dt.codempresa and codarticulo=dt.codarticulo)," +
                                         "dt.codmedidasec as Unidad," +
                                         " dt.cantidadsec as Cantidad " +
                                         "from DetalleCotizacion2 dt inner join Cotizacion2 fa " +
                                         "on fa.codcotizacion=dt.codcotizacion " +
                                         "where fa.codempresa=" + codempresa.ToString() +
                                         " and dt.codempresa=" + codempresa.ToString() +
                                         " and fa.codcliente = '" + EscaparSql(codcliente) + "' order by fa.codcotizacion desc");
            return ds;
        }

        public void ActualizarFactura(int codcotizacion, int codempresa, string nroautorizacion)
        {
            DBDatos bd = new DBDatos();
            // Sets only nroautorizacion; ActualizarTipoFactura sets it together with the document
            // number and the dates.
            string textocommand = "update Cotizacion2 set nroautorizacion ='" + EscaparSql(nroautorizacion) + "' where codcotizacion=" + codcotizacion.ToString() + " and codempresa=" + codempresa.ToString();
            bd.ActualizarTabla(textocommand);
        }

        public int ObtenerNumero(int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Next free quote code: the highest code plus 1, or 1 when the company has none. For
            // example, with 41 stored it returns 42. Two callers running at the same moment can
            // get the same number, because nothing reserves it.
            return int.Parse((bd.RegistroTabla("declare @numero int=0 " +
                    "set @numero= isnull((select top 1 codcotizacion from Cotizacion2 where codempresa= " + codempresa.ToString() + "  order by codcotizacion desc),0) " +
                        "select @numero+1 "))[0].ToString());
        }

        public DataTable ICEporFactura(int codcotizacion, int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Per-article totals for one quote: the article's codice, the sum of ice and the sum
            // of totalsindesc as base, grouped by company and article.
            return bd.DatosTabla("select (select codice from Articulo where codempresa=DetalleCotizacion2.codempresa and codarticulo=DetalleCotizacion2.codarticulo) as codigo,sum(ice) as ice ,sum(totalsindesc) as base from DetalleCotizacion2 where codempresa=" + codempresa.ToString() + " and codcotizacion=" + codcotizacion.ToString() + " group by DetalleCotizacion2.codempresa,DetalleCotizacion2.codarticulo");
        }

        public void ActualizarTipoFactura(DateTime fecemis, DateTime fecvenc,string documento,string clave,int codcotizacion,int codempresa)
        {
            DBDatos bd = new DBDatos();
            // Updates the document number, the authorization key and both dates in one statement,
            // formatting the dates as yyyyMMdd so SQL Server reads them the same under any
            // language setting.
            string textocommand = "update Cotizacion2 set numeroplanillaexp='" + EscaparSql(documento) + "',nroautorizacion= '" + EscaparSql(clave) + "' " +
                ",fecemis='" + fecemis.ToString("yyyyMMdd") + "' ,fecvenc='" + fecvenc.ToString("yyyyMMdd") + "' " +
                "where codcotizacion=" + codcotizacion.ToString() + " and codempresa="+ codempresa.ToString();
            bd.ActualizarTabla(textocommand);
        }



        #endregion

    }
}
