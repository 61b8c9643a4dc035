/*
 * Builds T-SQL text for SQL Server and runs it through DBAccess.DBDatos, returning each result as
 * a DataTable, a single DataRow value or, in Agregar, nothing. The queries read issuer settings,
 * customer data, document totals, line details, payment forms, withholding data, transport-guide
 * data and document-status rows for one company, selected by the codempresa argument. Integer
 * arguments are written into the SQL through ToString, and string arguments are passed through
 * Texto first. The class keeps no state between calls, so the methods can be called in any order.
 * Each one creates its own DBDatos object.
 */
using System;
using System.Data;
using System.Linq;

namespace Entidades
{
    /// <summary>
    /// Has no fields: every method opens a new DBDatos, so instances are interchangeable and
    /// nothing carries over between calls.
    /// </summary>
    public class FeFacturador
    {
        
        public FeFacturador()
        {
            
        }

        /// <summary>
        /// Doubles every single quote, so O'Brien becomes O''Brien and stays one T-SQL string
        /// literal inside the surrounding quotes. A null comes back as null, and C# concatenation
        /// turns that null into an empty string, so the SQL receives ''.
        /// </summary>
        private static string Texto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns d_logo, d_RutaFirma and d_pwdFirma for the company. The logo set on the given
        /// series overrides the issuer's d_logo when the series logo is a non-empty string.
        /// </summary>
        public DataTable ConfigComprobante(string serie, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            // When no serie row matches, @TEMPvnombre is NULL, NULL != '' is not true, and the
            // CASE falls back to d_logo. The same happens when the series logo is ''. For example,
            // a series logo of logoB.png wins over the issuer's logoA.png.
            return objDB.DatosTabla(" declare @codempresa int =" + codempresa.ToString()+"  declare @TEMPvnombre varchar(250)=(select logo from serie where codempresa=@codempresa and codserie='"+Texto(serie)+"' ) " +
            "SELECT (case when @TEMPvnombre != '' then @TEMPvnombre else d_logo end) as d_logo,d_RutaFirma,d_pwdFirma  " +
            "FROM t_facturacionemisor where codempresa=@codempresa");
        }
        /// <summary>
        /// Runs the same query as ConfigComprobante, but through DatosTabla_Secundario with the
        /// argument 2 and a DataSet reference that starts out null.
        /// </summary>
        public DataTable ConfigComprobante_UNICO(string serie, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            System.Data.DataSet objDataSet = null;

            return objDB.DatosTabla_Secundario(" declare @codempresa int =" + codempresa.ToString() + "  declare @TEMPvnombre varchar(250)=(select logo from serie where codempresa=@codempresa and codserie='" + Texto(serie) + "' ) " +
            "SELECT (case when @TEMPvnombre != '' then @TEMPvnombre else d_logo end) as d_logo,d_RutaFirma,d_pwdFirma  " +
            "FROM t_facturacionemisor where codempresa=@codempresa", 2, ref objDataSet);
        }
        /// <summary>
        /// Writes one new t_facturacionemisor row built from fixed literal values plus the company
        /// number. It executes the statement through ActualizarTabla and returns nothing to the
        /// caller.
        /// </summary>
        public void Agregar(int codempresa) {

            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            string Consulta ="INSERT INTO dbo.t_facturacionemisor(d_RUC , d_NombreRazonSoc, d_nombreComercial, d_dirmatriz, d_direstablecimiento, " +
                "d_codestablecimiento," +
                "d_codptoemision," +
                "b_contribuyenteesp," +
                "d_numeroespecial," +
                "b_obligadoconta," +
                "d_logo," +
                "n_tiempomaxespera," +
                "d_RutaFirma," +
                "d_pwdfirma," +
                "f_emision," +
                "2," +
                "" + codempresa.ToString() + ") values" +
                "	 ('','','','','','','','',0,'log',5,'firma','clave','','','',1) ";
            objDB.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Reads the d_rutacompAutorizados folder setting for the company. The result is an empty
        /// table when the company has no t_facturacionconfigcarpetas row.
        /// </summary>
        public DataTable ObtenerRutaAutorizados(int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT d_rutacompAutorizados " +
            " FROM t_facturacionconfigcarpetas where codempresa=" + codempresa.ToString() + "");
        }
        /// <summary>
        /// Runs the same folder query as ObtenerRutaAutorizados, but through DatosTabla_Secundario
        /// with 2 and a null DataSet reference.
        /// </summary>
        public DataTable ObtenerRutaAutorizados_Unico(int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            System.Data.DataSet objDataSet = null;

            return objDB.DatosTabla_Secundario(" SELECT d_rutacompAutorizados " +
            " FROM t_facturacionconfigcarpetas where codempresa=" + codempresa.ToString() + "", 2, ref objDataSet);
        }

        /// <summary>
        /// Runs exactly the folder-path query of ObtenerRutaAutorizados, so the result holds the
        /// d_rutacompAutorizados column only.
        /// </summary>
        public DataTable FormaPagoRet(int ss, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT d_rutacompAutorizados " +
            " FROM t_facturacionconfigcarpetas where codempresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Reads RUC, establishment code, emission-point code and f_emision from every
        /// t_facturacionemisor row. There is no company filter, so a database with several issuers
        /// returns several rows.
        /// </summary>
        public DataTable Obtenserie()
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla("SELECT d_RUC,d_codestablecimiento,d_codptoemision,f_emision " +
            " FROM t_facturacionemisor");
        }

        

        /// <summary>
        /// Returns the mail settings row for the company from t_facturacionsemail, with columns
        /// d_servidor, n_puerto, n_tiempoespera, d_remitente, d_email, d_contraseña and b_usaSSL.
        /// </summary>
        public DataTable ObtenerConfigCorreo(int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
            " d_servidor, n_puerto, n_tiempoespera, d_remitente, d_email, d_contraseña, b_usaSSL" +
            " FROM t_facturacionsemail where codempresa=" + codempresa.ToString() + "");
        }
        /// <summary>
        /// In spite of the method name, the query returns the Ruc column of the document. It reads
        /// viewOpsxFacturar and filters by document id, operation type and company.
        /// </summary>
        public DataTable ObtenerEmailCliente(string piDocto, int piTipoOp,int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
           " Ruc " +
           " FROM viewOpsxFacturar " +
           " WHERE IdDoc = '" + Texto(piDocto) + "' " +
           " AND TipoOp = " + piTipoOp.ToString() + " and empresa="+codempresa.ToString()+ "");
        }
        /// <summary>
        /// Runs the same Ruc lookup as ObtenerEmailCliente, but against viewOpsxFacturarTEMP.
        /// </summary>
        public DataTable ObtenerEmailClienteTEMPORAL(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
           " Ruc " +
           " FROM viewOpsxFacturarTEMP " +
           " WHERE IdDoc = '" + Texto(piDocto) + "' " +
           " AND TipoOp = " + piTipoOp.ToString() + " and empresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Returns the issuer header for a document. The trade name set on the series overrides the
        /// issuer's trade name when it is a non-empty string, and the tax flags come from
        /// EmpresaTrib.
        /// </summary>
        public DataTable ObtenerDatosEmisor(string serie, int codempresa)
        {
            
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();


            // Defaults apply only where ISNULL wraps the subquery: d_numeroespecial becomes '' and
            // obligado becomes 'NO' when EmpresaTrib has no row. MicroEmpresa, rimpePopular,
            // rimpeEmprendedor and AgenteRetencion stay NULL in that case. Each scalar subquery
            // raises a SQL error if EmpresaTrib holds more than one row for the company.
            return objDB.DatosTabla(" declare @codempresas int =" + codempresa.ToString() + " declare @TEMPvnombres varchar(250)=(select NombreComercial from serie where codempresa=@codempresas " +
                " and codserie='" + Texto(serie) + "') " +
            " SELECT  " +
            " d_RUC,d_NombreRazonSoc, (case when @TEMPvnombres != '' then @TEMPvnombres else d_nombreComercial end) as d_nombreComercial, d_dirmatriz, " +
            "d_direstablecimiento,d_codestablecimiento, " +
            " d_codptoemision,b_contribuyenteesp,'d_numeroespecial'=isnull((select nroContribuyente from Empresatrib where Empresatrib.codempresa=t_facturacionemisor.codempresa),''), b_obligadoconta,f_emision," +
            "'obligado'=isnull((select ObligadoContabilidad from Empresatrib where Empresatrib.codempresa=t_facturacionemisor.codempresa),'NO') " +
            ",'MicroEmpresa'   =(select pequeñaEmpresa from EmpresaTrib where EmpresaTrib.codempresa = t_facturacionemisor.codempresa), " +
            "'rimpePopular'   =(select rimpePopular from EmpresaTrib where EmpresaTrib.codempresa = t_facturacionemisor.codempresa), " +
            "'rimpeEmprendedor'   =(select rimpeEmprendedor from EmpresaTrib where EmpresaTrib.codempresa = t_facturacionemisor.codempresa), " +
            "'AgenteRetencion'=(select AgenteRetencion from EmpresaTrib where EmpresaTrib.codempresa = t_facturacionemisor.codempresa) " +
            " FROM t_facturacionemisor where codempresa=@codempresas");

           
        }

        /// <summary>
        /// Returns the customer block of a document. An empty Ruc is replaced by 9999999999, while
        /// a NULL Ruc stays NULL because NULL='' is not true.
        /// </summary>
        public DataTable ObtenerDatosCliente(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
            " nombre,CASE WHEN Ruc='' THEN '9999999999' ELSE  Ruc END AS Ruc,Tipoid,direccion,Vendedor,TelefonoCliente,correo " +
            " FROM viewOpsxFacturar " +
            " WHERE IdDoc = '" + Texto(piDocto) + "' " +
            " AND TipoOp=" + piTipoOp.ToString() + " and empresa="+ codempresa.ToString() + "");

        }
        /// <summary>
        /// Runs the same customer query as ObtenerDatosCliente, but against viewOpsxFacturarTEMP.
        /// </summary>
        public DataTable ObtenerTEMPORALDatosCliente(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
            " nombre,CASE WHEN Ruc='' THEN '9999999999' ELSE  Ruc END AS Ruc,Tipoid,direccion,Vendedor,TelefonoCliente,correo " +
            " FROM viewOpsxFacturarTEMP " +
            " WHERE IdDoc = '" + Texto(piDocto) + "' " +
            " AND TipoOp=" + piTipoOp.ToString() + " and empresa=" + codempresa.ToString() + "");

        }

        /// <summary>
        /// Looks up the supplier of a RetencionP withholding in the cliente table and renames its
        /// columns so they match the ObtenerDatosCliente shape. Vendedor is always ''.
        /// </summary>
        public DataTable ObtenerDatosClientePronosticos(int codretencion, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            // When no RetencionP row matches, the subquery gives NULL and ISNULL turns it into '',
            // which is then compared with codcliente.
            return objDB.DatosTabla("SELECT nombre,Ruc,tpIdCliente as Tipoid,direccion,'' as Vendedor,tlf as TelefonoCliente, correoelectronico as  correo  FROM cliente  " +
            " WHERE codcliente = isnull((select codproveedor from RetencionP where codempresa="+ codempresa.ToString() + " and codRetencion=" + codretencion.ToString() + "),'') " +
            " AND codempresa="+codempresa.ToString()+"");
        }

        /// <summary>
        /// Returns the full document header from viewOpsxFacturar, including the totals, flags,
        /// claveacceso and customer contact columns, for one document, operation type and company.
        /// </summary>
        public DataTable ObtenerDatosFacturar(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("SELECT TipoOp,d_TipoOp,Empresa,IdDoc,fec,Numdoc,ruc,nombre,SubTotal,IVA,aux,Total,ICE,Tipoid,SubTotalSinIVA,descuento,b_facturaMomento,c_statusfact" +
            ",direccion,Vendedor,adicional,Guia,TelefonoCliente,claveacceso,correo  FROM viewOpsxFacturar" +
            " WHERE IdDoc = '" + Texto(piDocto) + "' " +
            " AND TipoOp=" + piTipoOp.ToString() + " and empresa=" + codempresa.ToString());
        }

        /// <summary>
        /// Returns the series' own establishment address when it is non-empty. Otherwise it falls
        /// back to the company address in empresa, and a NULL direstablecimiento also takes the
        /// fallback path.
        /// </summary>
        public DataTable ObtenerEstablecimiento(string serie, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla(" Select case when direstablecimiento <>'' then direstablecimiento else (select direccion from empresa where codempresa="+ codempresa.ToString() + ") end as direstablecimiento from serie where codserie = '" + Texto(serie) + "' and codempresa= "+codempresa.ToString()+"");
        }

        /// <summary>
        /// Returns only the totals and number of the document: SubTotal, IVA, Total, Numdoc and
        /// SubTotalSinIVA.
        /// </summary>
        public DataTable ObtenerFacturaSinIva(string piDocto, int piTipoOp, int codempresa )
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT SubTotal,IVA,Total,Numdoc,SubTotalSinIVA " +
            " FROM viewOpsxFacturar " +
            " WHERE IdDoc ='" + Texto(piDocto) + "' " +
            " AND TipoOp=" + piTipoOp.ToString() + " AND empresa="+ codempresa.ToString() + "");
        }

        /// <summary>
        /// Returns the document totals along with an authorization date taken from
        /// t_facturacionestadodocto. Only status rows whose fechaAutorizacion is not '' are
        /// considered, and the value is NULL when none exists.
        /// </summary>
        public DataTable ObtenerDatosFactura(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT SubTotal,IVA,Total,Numdoc,SubTotalSinIVA,descuento,adicional,ice , " +
          "(select top 1 fechaAutorizacion from t_facturacionestadodocto where iddoc ='"+Texto(piDocto)+"' and codempresa="+ codempresa.ToString() + " and tipoop="+ piTipoOp.ToString() + " and fechaAutorizacion<>'') " +
          "as fechaAutorizacion,claveacceso" +
          "  ,base5,iva5 FROM viewOpsxFacturar " +
          " WHERE IdDoc ='" + Texto(piDocto) + "' " +
          " AND TipoOp=" + piTipoOp.ToString() + " and empresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Runs the same query as ObtenerDatosFactura, but through DatosTabla_Secundario with 2 and
        /// a null DataSet reference.
        /// </summary>
        public DataTable ObtenerDatosFactura_Unico(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            System.Data.DataSet objDataSet = null;
            return objDB.DatosTabla_Secundario(" SELECT SubTotal,IVA,Total,Numdoc,SubTotalSinIVA,descuento,adicional,ice , " +
          "(select top 1 fechaAutorizacion from t_facturacionestadodocto where iddoc ='" + Texto(piDocto) + "' and codempresa=" + codempresa.ToString() + " and tipoop=" + piTipoOp.ToString() + " and fechaAutorizacion<>'') " +
          "as fechaAutorizacion,claveacceso" +
          "  ,base5,iva5 FROM viewOpsxFacturar " +
          " WHERE IdDoc ='" + Texto(piDocto) + "' " +
          " AND TipoOp=" + piTipoOp.ToString() + " and empresa=" + codempresa.ToString() + "",2,ref objDataSet);
        }

        /// <summary>
        /// Reads a purchase settlement from compra and aliases its columns to the names
        /// ObtenerDatosFactura returns, so callers can read both with the same column names. For
        /// example, impuesto becomes IVA, serie+nrodoc becomes Numdoc, exento becomes
        /// SubTotalSinIVA and numeroplanillaimp becomes claveacceso.
        /// </summary>
        public DataTable ObtenerDatosLiquidacion(int codcompra, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            // The authorization-date subquery is matched on codcompra with the operation type
            // fixed at 2, not taken from a parameter.
            return objDB.DatosTabla(" SELECT SubTotal,impuesto as IVA,Total,serie+nrodoc Numdoc,exento as SubTotalSinIVA,descuento,nrocontrol as  adicional,ice , " +
          "(select top 1 fechaAutorizacion from t_facturacionestadodocto where iddoc =compra.codcompra and codempresa=" + codempresa.ToString() + " and tipoop=2 " +
          "and fechaAutorizacion<>'') " +
          "as fechaAutorizacion,numeroplanillaimp as claveacceso " +
          " ,tarifaiva5 as base5,impuesto5 as iva5 FROM compra " +
          " WHERE codcompra=" + codcompra.ToString() + " and codempresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Returns the first fechaAutorizacion stored for an access key as a string, or "0" when no
        /// status row exists. A DBNull value turns into an empty string through ToString.
        /// </summary>
        public string ObtenerFechaAut(string claveAcceso, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            DataRow registro = objDB.RegistroTabla("Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso ='" + Texto(claveAcceso) + "' and codempresa=" + codempresa.ToString() + "");
            if (registro == null)
            {
                return "0";
            }
            else
            {
                return registro[0].ToString();

            }
        }

       
         
         /// <summary>
         /// Returns at most one d_email for the RUC, with NULL mapped to ''. The table is empty
         /// when the view has no row for that RUC and company.
         /// </summary>
         public DataTable ObtenerRuc(string sRUC, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT TOP 1 isnull((d_email),'') as d_email " +
            " FROM viewOpsxFacturarEmailClientes " +
            " WHERE d_RUC = '" + Texto(sRUC) + "' and empresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Returns the d_Mensaje of the document's status row, or "0" when there is none. The
        /// document id is an int here, so it is written into the SQL unquoted.
        /// </summary>
        public string ObtenerRespuesta(int tipoop, int Documento, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            DataRow registro = objDB.RegistroTabla(" select d_Mensaje from t_facturacionestadodocto " +
                " where tipoop = " + tipoop.ToString() + " and iddoc = " + Documento.ToString() + "  and codempresa=" + codempresa.ToString() + "");
            if (registro == null)
            {
                return "0";
            }
            else
            {
                return registro[0].ToString();

            }
        }

        /// <summary>
        /// Lists the payment-form rows of a document from viewOpsxFacturarFP. The filter is
        /// document id and company only, with no operation type.
        /// </summary>
        public DataTable ObtenerFormaPago(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT IdDoc,MonPag,IdFP,MonPagE,CanPer " +
                " FROM viewOpsxFacturarFP " +
            " WHERE IdDoc =  '" + Texto(piDocto) + "' and empresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Runs spFormaPagoLiquidacion with the document and company as positional arguments.
        /// </summary>
        public DataTable ObtenerFormaPagoLiquidacion(int piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" exec spFormaPagoLiquidacion " + piDocto.ToString() + ", " + codempresa.ToString() + "");
        }

        /// <summary>
        /// Builds the payment forms for a withholding from payments on its source documents. EFEC
        /// maps to 01, TARJ maps to 16, and every other type, including CHEQ, TRAN and DEPO, maps
        /// to 20.
        /// </summary>
        public DataTable ObtenerFormaPagoRet(int piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();


            // The four SELECTs join as A UNION ALL B UNION C UNION ALL D, which is evaluated left
            // to right. Identical rows among the first three parts are therefore merged, so two
            // cash payments of 50 become one row, while rows from D are always appended. The
            // column names IdFP and monto come from the first SELECT.
            return objDB.DatosTabla(" select (CASE WHEN fo.tipo= 'EFEC' Then '01' " +
                     "	    		 When fo.tipo = 'TARJ' Then '16' " +
                     "	    		 When fo.tipo = 'CHEQ' Then '20' " +
                     "	    		 When fo.tipo = 'TRAN' Then '20' " +
                     "	    		 When fo.tipo = 'DEPO' Then '20' " +
                     "				else '20' " +
                     "			end ) as IdFP,	 " +
                     "	 fo.monto " +
                     "	 from DetallePagoDocumcp dt, DetallePagoForma fo " +
                     "	 Where dt.tipodoc = 'PROVI' " +
                     "	 and dt.codempresa = " + codempresa.ToString() + " " +
                     "	 and fo.codempresa = " + codempresa.ToString() + " " +
                     "	 and dt.codpago = fo.codpago " +
                     "	 and dt.numerodocprov = (select serie + '-' + nrodoc from Provision where codempresa = " + codempresa.ToString() + " and codretencion = " + piDocto.ToString() + ")	 " +
                     "	 union all select '20' as Forma,saldo from provision where codempresa = " + codempresa.ToString() + " and serie +'-' + nrodoc = " + piDocto.ToString() + "" +
                     " union  select(CASE WHEN fo.tipo = 'EFEC' Then '01' " +
                     "	    		 When fo.tipo = 'TARJ' Then '16' " +
                     "	    		 When fo.tipo = 'CHEQ' Then '20' " +
                     " 	    		 When fo.tipo = 'TRAN' Then '20' " +
                     "	    		 When fo.tipo = 'DEPO' Then '20'" +
                     "				else '20' " +
                     "			end ) as IdFP,	" +
                     "	 fo.monto " +
                     "	 from DetallePagoDocumcp dt, DetallePagoForma fo " +
                     "	 Where dt.tipodoc = 'FACT' " +
                     "	 and dt.codempresa = " + codempresa.ToString() + " " +
                     "	 and fo.codempresa = " + codempresa.ToString() + " " +
                     "	 and dt.codpago = fo.codpago" +
                     "	 and dt.numerodocprov = (select serie + '-' + nrodoc from compra where codempresa = fo.codempresa and retencion = " + piDocto.ToString() + ")	" +
                     "	 union all select '20' as Forma,saldo from Compra where codempresa = " + codempresa.ToString() + " and serie +'-' + nrodoc = (select serie +'-'+ nrodoc from compra where codempresa=" + codempresa.ToString() + " and retencion=" + piDocto.ToString() + ") ");
        }


        /// <summary>
        /// Runs spObtenerDetalleFactura with the company number and the quoted document id.
        /// </summary>
        public DataTable ObtenerDetalleFactura(int TipoOp, string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("exec spObtenerDetalleFactura "+ codempresa.ToString() + " ,'"+Texto(piDocto)+"' ");
        }

        /// <summary>
        /// Returns the line items of a purchase settlement from detallecompra, shaped like an
        /// invoice detail with TipoOp fixed at 1 and ice fixed at 0.
        /// </summary>
        public DataTable ObtenerDetalleLiquidacion(int TipoOp, string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // An article code of '_' marks a free-text line, which uses aux3 as both code and
            // name. For catalogue items the name is the article name plus ' ' plus aux3, and m_iva
            // is costoiva minus costo, for example 11.20 - 10.00 = 1.20. The unit defaults to
            // 'UND', and tax rate and ICE rate default to 0.
            return objDB.DatosTabla("SELECT fa.codcompra, 1 AS TipoOp, fa.codempresa AS Empresa, CASE WHEN fa.codarticulo = '_' THEN fa.aux3 ELSE fa.codarticulo END AS codarticulo, 'nombre' = CASE WHEN fa.codarticulo = '_' THEN fa.aux3 ELSE (SELECT TOP 1 nombre FROM articulo a WHERE a.codarticulo = fa.codarticulo AND a.codempresa = fa.codempresa) + ' ' + fa.aux3 END, (SELECT TOP 1 codauxiliar1 FROM articulo a WHERE a.codarticulo = fa.codarticulo AND a.codempresa = fa.codempresa) AS codauxiliar2, fa.codmedidasec, ISNULL((SELECT descripcion FROM medida WHERE codempresa = fa.codempresa AND codmedida = fa.codmedidasec), 'UND') AS descripcion, fa.cantidadsec AS cantidad, ISNULL(fa.porcdescuento, 0) AS DescDet, ISNULL(fa.porcdescuento, 0) * fa.costo AS MonDes, fa.total AS PrePro, fa.costoiva AS PreProS, fa.costo AS precio, fa.costoiva - fa.costo AS m_iva, fa.codimp AS tar, 'porcTarifaporcTarifa' = ISNULL((SELECT tarifa FROM TipoImpuesto WHERE codimp = fa.codimp), 0), fa.totaliva AS m_pago, ISNULL((SELECT codICE FROM articulo WHERE codempresa = fa.codempresa AND codarticulo = fa.codarticulo), '') AS codICE, 'TarifaICE' = ISNULL((SELECT TOP 1 porcentaje FROM ICE WHERE codICE = ISNULL((SELECT codICE FROM articulo WHERE codempresa = fa.codempresa AND codarticulo = fa.codarticulo), '')), 0), 0 AS ice FROM detallecompra fa WHERE fa.codempresa = " + codempresa.ToString() + " AND fa.codcompra ='" + Texto(piDocto)+"' ");
        }

        /// <summary>
        /// Returns credit-note lines from DetalleDevolucionFactura. The MasIVA flag in
        /// EmpresaParametros decides whether the stored price already includes VAT.
        /// </summary>
        public DataTable ObtenerDetalleFacturaNCredito(int TipoOp, string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // At a 12 percent rate with @masIVA=0, a price of 112 becomes 112/1.12 = 100, and
            // m_iva is 112 - 100 = 12. With @masIVA=1, a price of 100 stays 100, and m_iva is 100
            // * 0.12 = 12. A codimp of '0' always gives an m_iva of 0. When @masIVA is NULL, no
            // WHEN branch matches, so precio and m_iva are NULL.
            return objDB.DatosTabla("declare @masIVA int =(select MasIVA from EmpresaParametros where codempresa=" + codempresa.ToString() + ")" +
            "  SELECT  fa.coddevolucionfactura,    1 AS TipoOp,    fa.codempresa as Empresa,    case when fa.codarticulo ='_' then fa.aux else fa.codarticulo end   as codarticulo, " +
            "   'nombre'= CASE WHEN fa.codarticulo ='_' then fa.aux2 else  (select top 1 nombre from articulo a where a.codarticulo=fa.codarticulo and a.codempresa=fa.codempresa) end , " +
            "  (select top 1 codauxiliar2 from articulo a where a.codarticulo=fa.codarticulo and a.codempresa=fa.codempresa) as codauxiliar2,   fa.codmedida as codmedidasec,    " +
            "   isnull((select descripcion from medida where codempresa=fa.codempresa and codmedida=fa.codmedida),'UND') as descripcion, fa.cantidad as cantidad,   " +
            "  ISNULL(fa.porcdescuento,0) AS DescDet,ISNULL(fa.descuento,0) AS  MonDes,    fa.totalsindesc AS PrePro,  fa.precio AS PreProS,   " +
            "  CASE WHEN fa.codimp  <> '0' and @masIVA=1 THEN fa.precio   " +
            " WHEN fa.codimp  =  '0' and @masIVA=1 THEN fa.precio   " +
            "  WHEN fa.codimp  <> '0' and @masIVA=0 THEN fa.precio / isnull((select (tarifa/100)+1 from TipoImpuesto where codimp=fa.codimp),0)   " +
            " WHEN fa.codimp  =  '0' and @masIVA=0 THEN fa.precio   " +
            "  END AS precio,       " +
            "  CASE WHEN fa.codimp  <> '0' and @masIVA=1 THEN fa.precio * isnull((select (tarifa/100) from TipoImpuesto where codimp=fa.codimp),0) " +
            "   WHEN fa.codimp  =  '0' and @masIVA=1 THEN 0    " +
            "  WHEN fa.codimp  <> '0' and @masIVA=0 THEN (fa.precio-(fa.precio /isnull((select (tarifa/100)+1 from TipoImpuesto where codimp=fa.codimp),0)))   " +
            " WHEN fa.codimp  =  '0' and @masIVA=0 THEN 0   " +
            "  END AS m_iva,    fa.codimp as tar, 'porcTarifaporcTarifa' = isnull((select tarifa from TipoImpuesto where codimp=fa.codimp),0),  " +
            "fa.total  AS m_pago,    isnull((select codICE from articulo where codempresa=fa.codempresa and codarticulo=fa.codarticulo),'') as codICE, " +
            "'TarifaICE'=0,   0 as ice  FROM    DetalleDevolucionFactura fa  " +
            "  WHERE   fa.codempresa=" + codempresa.ToString() + " and fa.coddevolucionfactura='" + Texto(piDocto) + "' ");
        }

        /// <summary>
        /// Accepts the credit note id only as an integer, then calls
        /// spFeObtenerDetalleNotaCreditoPPP with named parameters.
        /// </summary>
        public DataTable ObtenerDetalleFacturaNCreditoPPP(int TipoOp, string piDocto, int codempresa)
        {
            // int.TryParse with default settings accepts " 15 " as 15 but rejects "15a" or an
            // empty string. A rejected value throws ArgumentException before any database object
            // is created.
            if (!int.TryParse(piDocto, out int devolucionId))
            {
                throw new ArgumentException("El código interno de la nota de crédito no es válido.", nameof(piDocto));
            }

            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("EXEC dbo.spFeObtenerDetalleNotaCreditoPPP @TipoOp=" + TipoOp.ToString()
                + ",@piDocto=" + devolucionId.ToString()
                + ",@codempresa=" + codempresa.ToString());
        }

       

        /// <summary>
        /// Returns one row whose Serie column joins every distinct series, and every distinct
        /// "Modelo: " model, recorded for the article on the document. The nombre column is always
        /// ''.
        /// </summary>
        public DataTable ObtenerDetalleSerie(string codarticulo, string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            // The cursor puts 'Series ' before the first value and ', ' before each later value.
            // For example, series A1 and B2 with model X give "Series A1, B2, Modelo: X", in the
            // order the cursor fetches them. With no rows, @cadena stays ''.
            return objDB.DatosTabla("declare @cadena varchar(5000)='',@serie varchar(300),@inicio int=0" +
               "DECLARE cur_CtaxProducto CURSOR FOR " +
               "       Select distinct serie   From compraserie where codempresa = " + codempresa.ToString() + " and codfactura = '" + Texto(piDocto) + "' and codarticulo = '" + Texto(codarticulo) + "' " +
               "       union all " +
               "       Select distinct 'Modelo: ' + modelo  From compraserie where codempresa = " + codempresa.ToString() + " and codfactura = '" + Texto(piDocto) + "' and codarticulo = '" + Texto(codarticulo) + "' " +
               "       OPEN cur_CtaxProducto " +
               "       FETCH NEXT FROM cur_CtaxProducto " +
               "       INTO @serie " +
               "       WHILE @@FETCH_STATUS = 0" +
               "       begin" +
               "       if @inicio = 0 " +
               "           set @cadena = 'Series ' + @cadena + @serie " +
               "           else  " +
               "              set @cadena = @cadena + ', ' + @serie " +
               "           set @inicio = @inicio + 1" +
               "       FETCH NEXT FROM cur_CtaxProducto " +
               "       INTO @serie" +
               "       end" +
               "       close   cur_CtaxProducto" +
               "    deallocate cur_CtaxProducto" +
               "       select @cadena as Serie , '' as nombre");

        }

        /// <summary>
        /// Returns the simplified line list of a document from viewOpsxFacturarDetalle, with CodAux
        /// always ''.
        /// </summary>
        public DataTable ObtenerDatos(int TipoOp, string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT codarticulo,'' as CodAux,nombre,cantidad,MonDes,precio,precio,m_IVA " +
            " FROM viewOpsxFacturarDetalle " +
            " WHERE codfactura = '" + Texto(piDocto) + "' " +
            " and TipoOp=" + TipoOp.ToString() + " and empresa="+ codempresa.ToString() + "");
        }

        /// <summary>
        /// Returns the article lines of a transport guide, ordered by registro so the lines keep
        /// their stored sequence.
        /// </summary>
        public DataTable ObtenerDetalleGuia(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" select codarticulo,codarticulo2,nombre,cantidad from viewOpsxGuiaDetalle " +
            " WHERE codGuia = '" + Texto(piDocto) + "' and empresa=" + codempresa.ToString() + " order by registro");
        }

        /// <summary>
        /// Returns the recipient, transporter and supporting-document fields of a transport guide
        /// from viewOpsxGuiaDestinatario.
        /// </summary>
        public DataTable ObtenerDestinatario(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla("SELECT ruc,nombredestinatario,direccion,motivo,ruta,docAduaneroUnico,codEstabDestino,codDocSustento,numDocSustento,numAutDocSustento,fechaEmisionDocSustento,razonsocialTransport,ructransport,TipoidTransport,puntopart,fecini,fecfin,placa,nroautorizacion FROM viewOpsxGuiaDestinatario " +
            "WHERE codGuia = '" + Texto(piDocto) + "' and empresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Runs spFeFacturador_ObtenerDestinatario2 with named parameters. The guide id is passed
        /// as a quoted string.
        /// </summary>
        public DataTable ObtenerDestinatario2(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla("EXEC dbo.spFeFacturador_ObtenerDestinatario2 " +
            " @piDocto = '" + Texto(piDocto) + "', @codempresa = " + codempresa.ToString());
        }

        /// <summary>
        /// Returns the withholding lines from viewOpsxFacturarDatosRetencion, with TotDesS fixed at
        /// 0.
        /// </summary>
        public DataTable ObtenerDetalleRetencion(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            return objDB.DatosTabla(" SELECT Total, m_sinimpuestos, 0 AS TotDesS, d_doctoSustento, m_porcentaje, f_emision, iva, TipoOp, concepto FROM viewOpsxFacturarDatosRetencion WHERE idnc = '" + Texto(piDocto) + "' AND empresa = " + codempresa.ToString());
        }

        /// <summary>
        /// Returns the supporting document number and type of every non-annulled purchase tied to
        /// the withholding.
        /// </summary>
        public DataTable ObtenerTipoDocSustentoPorRetencion(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // The number is nrodoc, then the first three characters of serie, then characters five
            // to seven. For example, serie 001-002 with nrodoc 000000123 gives 000000123001002.
            return objDB.DatosTabla(" SELECT (compra.nrodoc + SUBSTRING(compra.serie, 1, 3) + SUBSTRING(compra.serie, 5, 3)) AS d_doctoSustento, "
                + "        compra.tipodoc "
                + " FROM compra "
                + " WHERE compra.codempresa = " + codempresa.ToString()
                + "   AND compra.status <> 'ANU' "
                + "   AND compra.retencion = '" + Texto(piDocto) + "'");
        }

        /// <summary>
        /// Runs the same query as ObtenerDetalleRetencion, but against
        /// viewOpsxFacturarDatosRetencion_TEMPORAL.
        /// </summary>
        public DataTable ObtenerTEMPORALDetalleRetencion(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
               " Total,m_sinimpuestos,0 as TotDesS,d_doctoSustento,m_porcentaje,f_emision,iva,TipoOp,concepto " +
               " FROM viewOpsxFacturarDatosRetencion_TEMPORAL  " +
               " WHERE idnc =  '" + Texto(piDocto) + "' and empresa=" + codempresa.ToString() + "");
        }

        /// <summary>
        /// Builds withholding lines from Retencionp and RetencionpDetalle in the column layout of
        /// the withholding views, with TipoOp fixed at 5.
        /// </summary>
        public DataTable ObtenerDetalleRetencionPronosticos(string piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();
            // REPLACE strips the hyphens from the numbers, so 001-001-000000045 becomes
            // 001001000000045. Rows without an nroretencion are excluded, f_emisionsustento is
            // always '', and a NULL montoretenido becomes 0 in the IVA column.
            return objDB.DatosTabla(" declare @codempresa int = " + codempresa.ToString() + "" +
            "SELECT " +
            " re.codRetencion AS idnc, " +
            " 5 AS TipoOp, " +
            " re.codempresa as Empresa, " +
            " replace(re.nroretencion, '-', '') AS d_docto, " +
            " replace(re.nrodoc, '-', '') AS d_doctoSustento, " +
            " '' AS f_emisionsustento, " +
            " de.montoobjeto AS m_sinimpuestos, " +
            " de.porcretenido AS m_porcentaje, " +
             "'motivo' = (select top 1 descripcion from ConceptoRetencion where codconcepto = de.codconcepto), " +
            " de.montoretenido AS Total, " +
            " ISNULL(de.montoretenido, 0) AS IVA, " +
            " re.fecha AS f_emision,"+
            "	de.codconcepto AS Concepto " +
            " FROM RetencionpDetalle de, Retencionp re " +
            " INNER JOIN Cliente pr ON pr.codcliente = re.codproveedor " +
            " WHERE re.nroretencion<>'' and " +
            " pr.codempresa = @codempresa and " +
            " re.codempresa = @codempresa and " +
            " de.codempresa = @codempresa and " +
            " re.codRetencion = '" + Texto(piDocto) + "' and " +
            " de.codRetencion = '" + Texto(piDocto) + "'");
        }

        /// <summary>
        /// Returns the supporting-document data for a withholding from compra and from Provision.
        /// Dates use style 103 (dd/mm/yyyy), parteRel is fixed at NO, and pagoLocExt is fixed at
        /// 01.
        /// </summary>
        public DataTable ObtenerSustentoRetencion(int piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            // TOP 1 limits only the compra branch, so Provision rows can add more rows. UNION then
            // drops identical rows. totalSinImpuestos is exento plus tarifaiva, for example 20 +
            // 100 = 120.
            return objDB.DatosTabla(" declare @codempresa int =" + codempresa.ToString() + " ,@codretencion int =" + piDocto.ToString() + "" +
                " SELECT top 1 'codSustento' = compra.codsustento, " +
                 " 'codDocSustento' = compra.tipodoc, " +
                 " 'tipoComprobante' = compra.tipodoc, " +
                 " 'parteRel' = 'NO', " +
                 " CONVERT(char(10), fechaRegistro, 103) AS fechaRegistroContable, " +
                 " 'numDocSustento' = compra.nrodoc + SUBSTRING(compra.serie, 1, 3) + SUBSTRING(compra.serie, 5, 3), " +
                 " CONVERT(char(10), fecemis, 103) AS fechaEmisionDocSustento, " +
                 " 'numAutDocSustento' = compra.numeroplanillaimp, " +
                 " 'pagoLocExt' = '01', " +
                 " 'totalSinImpuestos' = compra.exento + compra.tarifaiva, " +
                 " 'importeTotal' = compra.total " +
                 " from compra        " +
                 " where compra.codempresa = @codempresa and " +
                 " status <> 'ANU' and compra.retencion = @codretencion " +
                 " union " +
                 " SELECT 'codSustento' = Provision.codsustento, " +
                  " 'codDocSustento' = Provision.tipodoc, " +
                 " 'tipoComprobante' = Provision.tipodoc, " +
                  " 'parteRel' = 'NO', " +
                 " CONVERT(char(10), fechaRegistro, 103) AS fechaRegistroContable, " +
                 " 'numDocSustento' = Provision.nrodoc + SUBSTRING(Provision.serie, 1, 3) + SUBSTRING(Provision.serie, 5, 3), " +
                  " CONVERT(char(10), fecemis, 103) AS fechaEmisionDocSustento,'numAutDocSustento' = Provision.numeroplanillaimp, " +
                   " 'pagoLocExt' = '01', " +
                 " 'totalSinImpuestos' = Provision.exento + Provision.tarifaiva, 'importeTotal' = Provision.total " +
                 " from Provision      " +
                 " where Provision.codempresa = @codempresa and status <> 'ANU' and Provision.codretencion = @codretencion");
        }

        /// <summary>
        /// Returns the same supporting-document columns as ObtenerSustentoRetencion, plus the raw
        /// exento, tarifaiva, impuesto and ice amounts from which the tax lines are built.
        /// </summary>
        public DataTable ObtenerImpuestoSustento(int piDocto, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" declare @codempresa int =" + codempresa.ToString() + " ,@codretencion int =" + piDocto.ToString() + "" +
                " SELECT top 1 'codSustento' = compra.codsustento, " +
                 " 'codDocSustento' = compra.tipodoc, " +
                 " 'tipoComprobante' = compra.tipodoc, " +
                 " 'parteRel' = 'NO', " +
                 " CONVERT(char(10), fechaRegistro, 103) AS fechaRegistroContable, " +
                 " 'numDocSustento' = compra.nrodoc + SUBSTRING(compra.serie, 1, 3) + SUBSTRING(compra.serie, 5, 3), " +
                 " CONVERT(char(10), fecemis, 103) AS fechaEmisionDocSustento, " +
                 " 'numAutDocSustento' = compra.numeroplanillaimp, " +
                 " 'pagoLocExt' = '01', " +
                 " 'totalSinImpuestos' = compra.exento + compra.tarifaiva, " +
                 " 'importeTotal' = compra.total, exento,tarifaiva,impuesto,ice   " +
                 " FROM COMPRA        " +
                 " where compra.codempresa = @codempresa and " +
                 " status <> 'ANU' and compra.retencion = @codretencion " +
                 " union " +
                 " SELECT 'codSustento' = Provision.codsustento, " +
                  " 'codDocSustento' = Provision.tipodoc, " +
                 " 'tipoComprobante' = Provision.tipodoc, " +
                  " 'parteRel' = 'NO', " +
                 " CONVERT(char(10), fechaRegistro, 103) AS fechaRegistroContable, " +
                 " 'numDocSustento' = Provision.nrodoc + SUBSTRING(Provision.serie, 1, 3) + SUBSTRING(Provision.serie, 5, 3), " +
                 " CONVERT(char(10), fecemis, 103) AS fechaEmisionDocSustento, " +
                 " 'numAutDocSustento' = Provision.numeroplanillaimp, " +
                 " 'pagoLocExt' = '01', " +
                 " 'totalSinImpuestos' = Provision.exento + Provision.tarifaiva, " +
                 " 'importeTotal' = Provision.total, exento,tarifaiva,impuesto,ice   " +
                  " FROM Provision" +
                 " where Provision.codempresa = @codempresa and status <> 'ANU' and Provision.codretencion = @codretencion");
        }

        /// <summary>
        /// Returns the d_nocomprobante values stored for the document. An empty table means no
        /// status row has been recorded for that id, type and company.
        /// </summary>
        public DataTable ExisteNoComprobant(int piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla(" SELECT " +
            " d_nocomprobante " +
            " FROM t_facturacionestadodocto " +
            " WHERE IdDoc = "+piDocto.ToString()+" " +
            " AND TipoOp = "+piTipoOp.ToString()+" and codempresa="+codempresa.ToString()+"");
        }

        /// <summary>
        /// Returns the credit note's referenced document, its base amounts, its VAT and VAT-5
        /// amounts and its ICE from viewOpsxFacturaNCredito.
        /// </summary>
        public DataTable ObtenerImpNotaCredito(string piDocto, int piTipoOp, int codempresa)
        {
            DBAccess.DBDatos objDB = new DBAccess.DBDatos();

            return objDB.DatosTabla("Select " +
                "d_docto,f_emisionsustento,m_sinimpuestos,total,motivo,iva,baseiva,iva5,baseiva5,ice" +
            " FROM viewOpsxFacturaNCredito " +
                "WHERE idnc = '" + Texto(piDocto) + "' AND TipoOp=" + piTipoOp.ToString() + " and empresa = " + codempresa.ToString());
        }
    }
}
