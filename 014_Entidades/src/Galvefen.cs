/*
 * Builds the data sets for a periodic purchase and sales report from a SQL Server database:
 * purchase documents with their IVA bases and withholdings, stored sales rows, payment-method
 * codes, ranges of voided documents, and totals per document type, concept, establishment or
 * sustento code. Each public method creates its own DBDatos, puts its filters (company code, a
 * month or month range, a year, and sometimes the GALVEFEN flag) into the text of one SQL batch or
 * stored-procedure call, and returns the DataTable, value or count it gets back. The methods share
 * no state, so they can be called in any order. ObtenerCompras is the one composite method: it
 * runs its own large UNION query, then calls ObtenerComprasImportacion and appends those rows,
 * matching columns by name. Several totals read the GalvefenVentasGalvefen table rather than the
 * source documents.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBAccess;
using System.Windows.Forms;

namespace Entidades
{
    /// <summary>
    /// Across the queries, document numbers are cut by position. For a serie such as '001-002',
    /// positions 1-3 give the establishment and positions 5-7 the emission point. For a
    /// 17-character number such as '001-002-000000123', positions 9-17 give the sequential
    /// '000000123'. The automatic-provision branches of ObtenerCompras and the voided-document
    /// queries take the emission point from position 4 instead. Rows whose status is 'ANU' are left
    /// out of every listing and total, except in the voided-document queries, which select exactly
    /// those rows.
    /// </summary>
    public class Galvefen
    {
        BindingSource dbBindingSource = new BindingSource();

        /// <summary>
        /// Sets nothing up. Each method opens its own DBDatos, so an instance holds no database
        /// state between calls.
        /// </summary>
        public Galvefen()
        { }

        #region Metodos

        /// <summary>
        /// Returns one row per purchase-side document of codempresa in mes/año whose GALVEFEN
        /// equals verGALVEFEN, followed by the rows of ObtenerComprasImportacion. Each valRet...
        /// column sums montoretenido in RetencionpDetalle for one concept code. Details are linked
        /// by tipodoc 'FACT' for COMPRA or 'PROVI' for PROVISION and by numero equal to the
        /// document code, and only details whose Retencionp header is not 'ANU' count; ISNULL gives
        /// 0 when there are none. The AIR columns take a single detail outside concepts '725',
        /// '729' and '731'. The ...Retencion1 columns read the header of the first linked detail,
        /// and are '' when none is found or that header is voided.
        /// </summary>
        public DataTable ObtenerCompras(int codempresa, string mes, string año, int verGALVEFEN)
        {
            // The batch joins six SELECTs with UNION ALL: COMPRA except tipodoc '99'; PROVISION
            // with automatico=0 except '99', '11', '04' and '42'; PROVISION with automatico=1,
            // codsustento '02' and tipodoc '03'; PROVISION with tipodoc '42'; PROVISION with
            // tipodoc '04'; and DEVOLUCIONCOMPRA. The third and fourth read the party from
            // Cliente, matching codCliente to codproveedor. fechaRegistro keeps the registration
            // date when it falls in mes/año; otherwise EOMONTH turns it into the last day of that
            // month, so mes 4 gives day 30. The devolution branch uses fecemis, fixes
            // tipoComprobante to '04' and the sums to 0, and looks up withholdings by nrodoc
            // without ISNULL.
            DBDatos con = new DBDatos();

            //demas compras excepto POS (tipodoc=99) - exportaciones
            DataTable dt = con.DatosTabla("SELECT 'Tipo' = " +
                                        "'Compra', " +
                                        "'Numero' = Compra.codcompra, " +
                                        "'codSustento' = compra.codsustento " +
                                        ",'tpIdProv' = (select top 1 aux from Proveedor where codproveedor=compra.codproveedor and Proveedor.codempresa=compra.codempresa) " +
                                        ", 'idProv' =   (select top 1 ruc from Proveedor where codproveedor=compra.codproveedor and Proveedor.codempresa=compra.codempresa) " +
                                        ", 'Proveedor'=   (select top 1 nombre from Proveedor where codproveedor=compra.codproveedor and Proveedor.codempresa=compra.codempresa) " +
                                        ", 'tipoComprobante' = compra.tipodoc " +
                                        ", 'parteRel' = 'NO' " +
                                        ", CONVERT (char(10), CASE WHEN MONTH(fechaRegistro) = " + mes + " AND YEAR(fechaRegistro) = " + año + " THEN fechaRegistro ELSE EOMONTH(DATEFROMPARTS(" + año + ", " + mes + ", 1)) END, 103) AS fechaRegistro, " +
                                        "'establecimiento' =   SUBSTRING(compra.serie,1,3) " +
                                        ",'puntoEmision' =      SUBSTRING(compra.serie,5,3) " +
                                        ", 'secuencial' =        compra.nrodoc " +
                                        ", CONVERT (char(10), fecemis, 103) AS fechaEmision " +
                                        ", 'autorizacion' =      compra.numeroplanillaimp " +
                                        ", 'baseNoGraIva' =      0 " +
                                        ", 'baseImponible' =     compra.exento " +
                                        ", 'baseImpGrav' =       (compra.tarifaiva + compra.tarifaiva5) " +
                                        ", 'baseImpExe' = 0 " + //--base0
                                        ",'montoIce'=Compra.ice" +
                                        ", 'montoIva' = (compra.impuesto + compra.impuesto5) " +
                                        ", 'valRetBien10'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto = '721' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ20'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto = '723' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetBienes'   =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto = '725' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ50'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto = '727' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetServicios'=isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto = '729' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ100'    =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto = '731' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'totbasesImpReemb'=  0 " +
                                        ", 'pagoLocExt' =        01" +
                                        ", 'paisEfecPago'= 0 " +
                                        ", 'aplicConvDobTrib'= 0 " +
                                        ", 'pagExtSujRetNorLeg'= 0 " +
                                        ", 'pagoRegFis'= 0 " +
                                        ", 'formaPagoc' = compra.formadepago1 " +
                                        //Campos que no son obligatorios

                                        ", 'vRetenciones' =isnull((select top 1 codretencion from RetencionpDetalle where codempresa=COMPRA.codempresa and RetencionpDetalle.numero=COMPRA.codCOMPRA and RetencionpDetalle.codconcepto not in ('725','729','731') and tipodoc='FACT'),0)" +
                                        ", 'codRetAir'    =isnull((select top 1 codconcepto   from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),'') " +
                                        ", 'baseImpAir'   =isnull((select top 1 montoobjeto   from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'porcentajeAir'=isnull((select top 1 porcretenido  from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetAir'    =isnull((select top 1 montoretenido from RetencionpDetalle f where f.codempresa=compra.codempresa and f.tipodoc='FACT' and f.numero=compra.codcompra and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'estabRetencion1' =isnull((select SUBSTRING(nroretencion,1,3) from Retencionp f where f.codempresa=compra.codempresa and f.codretencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Compra.codcompra and tipodoc='FACT'),0) and f.[status]<>'ANU' ),'') " +
                                        " ,'ptoEmiRetencion1'=isnull((select SUBSTRING(nroretencion,5,3) from Retencionp f where f.codempresa=compra.codempresa and f.codretencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Compra.codcompra and tipodoc='FACT'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'secRetencion1'   =isnull((select SUBSTRING(nroretencion,9,9) from Retencionp f where f.codempresa=compra.codempresa and f.codretencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Compra.codcompra and tipodoc='FACT'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'autRetencion1'   =isnull((select nroautorizacion                      from Retencionp f where f.codempresa=compra.codempresa and f.codretencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Compra.codcompra and tipodoc='FACT'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'fechaEmiRet1'    =isnull((select FORMAT(fecha,'dd/MM/yyyy') fecha from Retencionp f where f.codempresa=compra.codempresa and f.codretencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Compra.codcompra and tipodoc='FACT'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'docModificado' = '' " +
                                        ", 'estabModificado' = '' " +
                                        ", 'ptoEmiModificado' = '' " +
                                        ", 'secModificado' = '' " +
                                        ", 'autModificado' = ''" +
                                        "from COMPRA " +
                                        "where compra.codempresa=" + codempresa.ToString() + " and  MONTH(compra.fecemis)= '" + mes + "' and status  <>'ANU' and YEAR(compra.fecemis) = '" + año + "' and tipodoc <> '99'" +
                                        "\t and GALVEFEN=" + verGALVEFEN + " " +

                                    "union all " +
                                    //provision no automaticas y datoatsCompra=0 :  registro propio
                                    "SELECT 'Tipo' = " +
                                        "'Provision', " +
                                        "'Numero' = Provision.codprovision, " +
                                        "'codSustento' = Provision.codsustento " +
                                        ", 'tpIdProv' = (select top 1 aux from Proveedor where codproveedor=Provision.codproveedor and Proveedor.codempresa=Provision.codempresa) " +
                                        ", 'idProv' =   (select top 1 ruc from Proveedor where codproveedor=Provision.codproveedor and Proveedor.codempresa=Provision.codempresa) " +
                                        ", 'Proveedor'=   (select top 1 nombre from Proveedor where codproveedor=Provision.codproveedor and Proveedor.codempresa=Provision.codempresa) " +
                                        ", 'tipoComprobante' = Provision.tipodoc " +
                                        ", 'parteRel' = 'NO' " +
                                        ", CONVERT (char(10), CASE WHEN MONTH(fechaRegistro) = " + mes + " AND YEAR(fechaRegistro) = " + año + " THEN fechaRegistro ELSE EOMONTH(DATEFROMPARTS(" + año + ", " + mes + ", 1)) END, 103) AS fechaRegistro, " +
                                        "'establecimiento' =   SUBSTRING(Provision.serie,1,3) " +
                                        ",'puntoEmision' =      SUBSTRING(Provision.serie,5,3) " +
                                        ", 'secuencial' =        Provision.nrodoc " +
                                        ", CONVERT (char(10), fecemis, 103) AS fechaEmision " +
                                        ", 'autorizacion' =      Provision.numeroplanillaimp " +

                                        ", 'baseNoGraIva' =      0 " +
                                        ", 'baseImponible' =     Provision.exento" +
                                        ", 'baseImpGrav' =       (Provision.tarifaiva) " +
                                        ", 'baseImpExe' =        0 " + //--base0
                                        ", 'montoIce' =          Provision.ice " +
                                        ", 'montoIva' =          (Provision.impuesto)" +
                                        ", 'valRetBien10'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '721' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ20'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '723' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetBienes'   =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '725' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ50'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '727' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetServicios'=isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '729' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ100'    =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '731' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'totbasesImpReemb'=  0 " +
                                        ", 'pagoLocExt' =        01" +
                                        ", 'paisEfecPago'= 0 " +
                                        ", 'aplicConvDobTrib'= 0 " +
                                        ", 'pagExtSujRetNorLeg'= 0 " +
                                        ", 'pagoRegFis'= 0 " +
                                        ", 'formaPagoc' = Provision.formadepago1 " +

                                        //Campos que no son obligatorios
                                        ", 'vRetenciones' =isnull((select top 1 codretencion from RetencionpDetalle where codempresa=Provision.codempresa and RetencionpDetalle.numero=Provision.codprovision and RetencionpDetalle.codconcepto not in ('725','729','731') and tipodoc='PROVI'),0)" +
                                        ", 'codRetAir'    =isnull((select top 1 codconcepto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),'') " +
                                        ", 'baseImpAir'   =isnull((select top 1 montoobjeto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'porcentajeAir'=isnull((select top 1 porcretenido  from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetAir'    =isnull((select top 1 montoretenido from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'estabRetencion1' =isnull((select SUBSTRING(nroretencion,1,3) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " ,'ptoEmiRetencion1'=isnull((select SUBSTRING(nroretencion,5,3) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'secRetencion1'   =isnull((select SUBSTRING(nroretencion,9,9) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'autRetencion1'   =isnull((select nroautorizacion                      from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'fechaEmiRet1'    =isnull((select FORMAT(fecha,'dd/MM/yyyy') fecha from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'docModificado' = Provision.codtipoDoc " +
                                        ", 'estabModificado' = SUBSTRING(Provision.factura,1,3) " +
                                        ", 'ptoEmiModificado' = SUBSTRING(Provision.factura,5,3) " +
                                        ", 'secModificado' = SUBSTRING(Provision.factura,9,9) " +
                                        ", 'autModificado' = Provision.autorizacionFact " +
                                "From PROVISION " +
                                "where Provision.codempresa=" + codempresa.ToString() + " and " +
                                "MONTH(Provision.fecemis)= '" + mes + "' and " +
                                "status <>'ANU' and YEAR(Provision.fecemis) = '" + año + "' " +
                                "  and tipodoc <> '99' and tipodoc <> '11' and tipodoc <> '04' and tipodoc<>'42' and GALVEFEN=" + verGALVEFEN + "" +
                                "	and automatico=0 " +

                "union all " +
                //provision automaticas cuando es nota de debito
               "SELECT 'Tipo' = " +
                                        "'Provision', " +
                                        "'Numero' = Provision.codprovision, " +
                                        "'codSustento' = Provision.codsustento " +
                                        ", 'tpIdProv' = (select top 1 tpidcliente  from Cliente where codCliente=Provision.codproveedor and Cliente.codempresa=Provision.codempresa) " +
                                        ", 'idProv' =   (select top 1 ruc          from Cliente where codCliente=Provision.codproveedor and Cliente.codempresa=Provision.codempresa) " +
                                        ", 'Proveedor'=   (select top 1 nombre    from Cliente where codCliente=Provision.codproveedor and Cliente.codempresa=Provision.codempresa) " +
                                        ", 'tipoComprobante' = Provision.tipodoc " +
                                        ", 'parteRel' = 'NO' " +
                                        ", CONVERT (char(10), CASE WHEN MONTH(fechaRegistro) = " + mes + " AND YEAR(fechaRegistro) = " + año + " THEN fechaRegistro ELSE EOMONTH(DATEFROMPARTS(" + año + ", " + mes + ", 1)) END, 103) AS fechaRegistro, " +
                                        "'establecimiento' =   SUBSTRING(Provision.serie,1,3) " +
                                        ",'puntoEmision' =      SUBSTRING(Provision.serie,4,3) " +
                                        ", 'secuencial' =        Provision.nrodoc " +
                                        ", CONVERT (char(10), fecemis, 103) AS fechaEmision " +
                                        ", 'autorizacion' =      Provision.numeroplanillaimp " +
                                        ", 'baseNoGraIva' =      0 " +
                                        ", 'baseImponible' =     Provision.exento" +
                                        ", 'baseImpGrav' =       (Provision.tarifaiva) " +
                                        ", 'baseImpExe' =        0 " + //--base0
                                        ", 'montoIce' =          Provision.ice " +
                                        ", 'montoIva' =          (Provision.impuesto)" +
                                        ", 'valRetBien10'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '721' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ20'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '723' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetBienes'   =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '725' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ50'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '727' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetServicios'=isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '729' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ100'    =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '731' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'totbasesImpReemb'=  0 " +
                                        ", 'pagoLocExt' =        01" +
                                        ", 'paisEfecPago'= 0 " +
                                        ", 'aplicConvDobTrib'= 0 " +
                                        ", 'pagExtSujRetNorLeg'= 0 " +
                                        ", 'pagoRegFis'= 0 " +
                                        ", 'formaPagoc' = Provision.formadepago1 " +
                                        //Campos que no son obligatorios

                                        ", 'vRetenciones' =isnull((select top 1 codretencion from RetencionpDetalle where codempresa=Provision.codempresa and RetencionpDetalle.numero=Provision.codprovision and RetencionpDetalle.codconcepto not in ('725','729','731') and tipodoc='PROVI'),0)" +
                                        ", 'codRetAir'    =isnull((select top 1 codconcepto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),'') " +
                                        ", 'baseImpAir'   =isnull((select top 1 montoobjeto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'porcentajeAir'=isnull((select top 1 porcretenido  from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetAir'    =isnull((select top 1 montoretenido from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'estabRetencion1' =isnull((select SUBSTRING(nroretencion,1,3) from Retencionp f where f.codempresa=Provision.codempresa and  f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " ,'ptoEmiRetencion1'=isnull((select SUBSTRING(nroretencion,5,3) from Retencionp f where f.codempresa=Provision.codempresa and  f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'secRetencion1'   =isnull((select SUBSTRING(nroretencion,9,9) from Retencionp f where f.codempresa=Provision.codempresa and  f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'autRetencion1'   =isnull((select nroautorizacion             from Retencionp f where f.codempresa=Provision.codempresa and  f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'fechaEmiRet1'    =isnull((select FORMAT(fecha,'dd/MM/yyyy') fecha from Retencionp f where f.codempresa=Provision.codempresa and  f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'docModificado' = Provision.codtipoDoc " +
                                        ", 'estabModificado' = SUBSTRING(Provision.factura,1,3) " +
                                        ", 'ptoEmiModificado' = SUBSTRING(Provision.factura,5,3) " +
                                        ", 'secModificado' = SUBSTRING(Provision.factura,9,9) " +
                                        ", 'autModificado' = Provision.autorizacionFact " +
                                "From PROVISION " +
                                "where Provision.codempresa=" + codempresa.ToString() + " and " +
                                "MONTH(Provision.fecemis)= '" + mes + "' and " +
                                "status <>'ANU' and YEAR(Provision.fecemis) = '" + año + "' " +
                                "  and tipodoc <> '99' and codsustento = '02' and tipodoc='03' and GALVEFEN=" + verGALVEFEN + "" +
                                "	and automatico=1 " +

                             "union all " +
                            //provision automaticas  pero no corresponden a nd
                    "SELECT 'Tipo' = " +
                                        "'Provision', " +
                                        "'Numero' = Provision.codprovision, " +
                                        "'codSustento' = Provision.codsustento " +
                                        ", 'tpIdProv' = (select top 1 tpidcliente  from Cliente where codCliente=Provision.codproveedor and Cliente.codempresa=Provision.codempresa) " +
                                        ", 'idProv' =   (select top 1 ruc          from Cliente where codCliente=Provision.codproveedor and Cliente.codempresa=Provision.codempresa) " +
                                        ", 'Proveedor'=   (select top 1 nombre    from Cliente where codCliente=Provision.codproveedor and Cliente.codempresa=Provision.codempresa) " +
                                        ", 'tipoComprobante' = Provision.tipodoc " +
                                        ", 'parteRel' = 'NO' " +
                                        ", CONVERT (char(10), CASE WHEN MONTH(fechaRegistro) = " + mes + " AND YEAR(fechaRegistro) = " + año + " THEN fechaRegistro ELSE EOMONTH(DATEFROMPARTS(" + año + ", " + mes + ", 1)) END, 103) AS fechaRegistro, " +
                                        "'establecimiento' =   SUBSTRING(Provision.serie,1,3) " +
                                        ",'puntoEmision' =      SUBSTRING(Provision.serie,4,3) " +
                                        ", 'secuencial' =        Provision.nrodoc " +
                                        ", CONVERT (char(10), fecemis, 103) AS fechaEmision " +
                                        ", 'autorizacion' =      case when Provision.numeroplanillaimp='' then '9999999999' else Provision.numeroplanillaimp end " + // en caso nota de credito o debito, en lugar de autorizacion se coloca  en dicho campo el valor 9999999999
                                        ", 'baseNoGraIva' =      0 " +
                                        ", 'baseImponible' =     Provision.exento" +
                                        ", 'baseImpGrav' =       (Provision.tarifaiva) " +
                                        ", 'baseImpExe' =        0 " + //--base0
                                        ", 'montoIce' =          Provision.ice " +
                                        ", 'montoIva' =          (Provision.impuesto)" +
                                        ", 'valRetBien10'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '721' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ20'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '723' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetBienes'   =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '725' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ50'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '727' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetServicios'=isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '729' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ100'    =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and f.numero = Provision.codprovision and codconcepto = '731' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'totbasesImpReemb'=  0 " +
                                        ", 'pagoLocExt' =        01" +
                                        ", 'paisEfecPago'= 0 " +
                                        ", 'aplicConvDobTrib'= 0 " +
                                        ", 'pagExtSujRetNorLeg'= 0 " +
                                        ", 'pagoRegFis'= 0 " +
                                        ", 'formaPagoc' = Provision.formadepago1 " +
                                        //Campos que no son obligatorios

                                        ", 'vRetenciones' =isnull((select top 1 codretencion from RetencionpDetalle where codempresa=Provision.codempresa and RetencionpDetalle.numero=Provision.codprovision and RetencionpDetalle.codconcepto not in ('725','729','731') and tipodoc='PROVI'),0)" +
                                        ", 'codRetAir'    =isnull((select top 1 codconcepto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),'') " +
                                        ", 'baseImpAir'   =isnull((select top 1 montoobjeto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'porcentajeAir'=isnull((select top 1 porcretenido  from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetAir'    =isnull((select top 1 montoretenido from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'estabRetencion1' =isnull((select SUBSTRING(nroretencion,1,3) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " ,'ptoEmiRetencion1'=isnull((select SUBSTRING(nroretencion,5,3) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'secRetencion1'   =isnull((select SUBSTRING(nroretencion,9,9) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'autRetencion1'   =isnull((select nroautorizacion             from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'fechaEmiRet1'    =isnull((select FORMAT(fecha,'dd/MM/yyyy') fecha from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'docModificado' = Provision.codtipoDoc " +
                                        ", 'estabModificado' = SUBSTRING(Provision.factura,1,3) " +
                                        ", 'ptoEmiModificado' = SUBSTRING(Provision.factura,5,3) " +
                                        ", 'secModificado' = SUBSTRING(Provision.factura,9,9) " +
                                        ", 'autModificado' = Provision.autorizacionFact " +
                                        "From PROVISION " +
                                        "where Provision.codempresa=" + codempresa.ToString() + " and " +
                                        "MONTH(Provision.fecemis)= '" + mes + "' and " +
                                        "status <>'ANU' and YEAR(Provision.fecemis) = '" + año + "' " +
                                        "  and tipodoc <> '99' and tipodoc <> '11' and tipodoc <> '04' and tipodoc='42' and GALVEFEN=" + verGALVEFEN + "" +
                                        "\t\tunion all " +

                                        "SELECT 'Tipo' = " +
                                        "'Provision', " +
                                        "'Numero' = Provision.codprovision, " +
                                        "'codSustento' = Provision.codsustento " +
                                        ", 'tpIdProv' = (select top 1 aux from Proveedor where codproveedor=Provision.codproveedor and Proveedor.codempresa=Provision.codempresa) " +
                                        ", 'idProv' =   (select top 1 ruc from Proveedor where codproveedor=Provision.codproveedor and Proveedor.codempresa=Provision.codempresa) " +
                                        ", 'Proveedor'=   (select top 1 nombre from Proveedor where codproveedor=Provision.codproveedor and Proveedor.codempresa=Provision.codempresa) " +
                                        ", 'tipoComprobante' = Provision.tipodoc " +
                                        ", 'parteRel' = 'NO' " +
                                        ", CONVERT (char(10), CASE WHEN MONTH(fechaRegistro) = " + mes + " AND YEAR(fechaRegistro) = " + año + " THEN fechaRegistro ELSE EOMONTH(DATEFROMPARTS(" + año + ", " + mes + ", 1)) END, 103) AS fechaRegistro, " +
                                        "'establecimiento' =   SUBSTRING(Provision.serie,1,3) " +
                                        ",'puntoEmision' =      SUBSTRING(Provision.serie,5,3) " +
                                        ", 'secuencial' =        Provision.nrodoc " +
                                        ", CONVERT (char(10), fecemis, 103) AS fechaEmision " +
                                        ", 'autorizacion' =      Provision.numeroplanillaimp " +
                                        ", 'baseNoGraIva' =      0 " +
                                        ", 'baseImponible' =     Provision.exento" +
                                        ", 'baseImpGrav' =       (Provision.tarifaiva) " +
                                        ", 'baseImpExe' =        0 " + //--base0
                                        ", 'montoIce' =          Provision.ice " +
                                        ", 'montoIva' =          (Provision.impuesto)" +
                                        ", 'valRetBien10'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  f.numero = Provision.codprovision and codconcepto = '721' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ20'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  f.numero = Provision.codprovision and codconcepto = '723' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetBienes'   =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  f.numero = Provision.codprovision and codconcepto = '725' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ50'     =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  f.numero = Provision.codprovision and codconcepto = '727' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valorRetServicios'=isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  f.numero = Provision.codprovision and codconcepto = '729' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetServ100'    =isnull((select  sum(montoretenido) from RetencionpDetalle f where f.codempresa=Provision.codempresa and f.tipodoc='PROVI' and  f.numero = Provision.codprovision and codconcepto = '731' and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'totbasesImpReemb'=  0 " +
                                        ", 'pagoLocExt' =        01" +
                                        ", 'paisEfecPago'= 0 " +
                                        ", 'aplicConvDobTrib'= 0 " +
                                        ", 'pagExtSujRetNorLeg'= 0 " +
                                        ", 'pagoRegFis'= 0 " +
                                        ", 'formaPagoc' = Provision.formadepago1 " +
                                        //Campos que no son obligatorios

                                        ", 'vRetenciones' =isnull((select top 1 codretencion from RetencionpDetalle where codempresa=Provision.codempresa and RetencionpDetalle.numero=Provision.codprovision and RetencionpDetalle.codconcepto not in ('725','729','731') and tipodoc='PROVI'),0)" +
                                        ", 'codRetAir'    =isnull((select top 1 codconcepto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),'') " +
                                        ", 'baseImpAir'   =isnull((select top 1 montoobjeto   from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'porcentajeAir'=isnull((select top 1 porcretenido  from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'valRetAir'    =isnull((select top 1 montoretenido from RetencionpDetalle f where f.codempresa=Provision.codempresa and  f.tipodoc='PROVI' and Provision.codprovision=f.numero and codconcepto not in ('725','729','731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and k.codRetencion=f.codretencion )<>'ANU'),0) " +
                                        ", 'estabRetencion1' =isnull((select SUBSTRING(nroretencion,1,3) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " ,'ptoEmiRetencion1'=isnull((select SUBSTRING(nroretencion,5,3) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'secRetencion1'   =isnull((select SUBSTRING(nroretencion,9,9) from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'autRetencion1'   =isnull((select nroautorizacion             from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        " , 'fechaEmiRet1'    =isnull((select FORMAT(fecha,'dd/MM/yyyy') fecha from Retencionp f where f.codempresa=Provision.codempresa and f.codRetencion=isnull((select top 1 codRetencion from retencionPdetalle where codempresa=f.codempresa and numero=Provision.codprovision and tipodoc='PROVI'),0) and f.[status]<>'ANU' ),'') " +
                                        ", 'docModificado' = Provision.codtipoDoc " +
                                        ", 'estabModificado' = SUBSTRING(Provision.factura,1,3) " +
                                        ", 'ptoEmiModificado' = SUBSTRING(Provision.factura,5,3) " +
                                        ", 'secModificado' = SUBSTRING(Provision.factura,9,9) " +
                                        ", 'autModificado' = Provision.autorizacionFact " +
                                        "From PROVISION " +
                                        "where Provision.codempresa=" + codempresa.ToString() + " and " +
                                        "MONTH(Provision.fecemis)= '" + mes + "' and " +
                                        "status <>'ANU' and YEAR(Provision.fecemis) = '" + año + "' " +
                                        "  and tipodoc = '04' and tipodoc<>'42' and GALVEFEN=" + verGALVEFEN + "" +
                                        "\t\tunion all " +  //devoluciones

                                        "SELECT 'Tipo' = " +
                                        "'Devolucion', " +
                                        "'Numero' = DevolucionCompra.codDevolucionCompra, " +
                                        "'codSustento' = DevolucionCompra.codsustento, " +
                                        " 'tpIdProv' = (select top 1 aux from Proveedor where Proveedor.codproveedor = DevolucionCompra.codproveedor and Proveedor.codempresa=DevolucionCompra.codempresa), " +
                                        " 'idProv' =   (select top 1 ruc from Proveedor where Proveedor.codproveedor = DevolucionCompra.codproveedor and Proveedor.codempresa=DevolucionCompra.codempresa), " +
                                        " 'Proveedor'=   (select top 1 nombre from Proveedor where Proveedor.codproveedor = DevolucionCompra.codproveedor and Proveedor.codempresa=DevolucionCompra.codempresa) , " +
                                        " 'tipoComprobante' = '04' ," +
                                        " 'parteRel' = 'NO' ," +

                                        " CONVERT (char(10), fecemis, 103) AS fechaRegistro," +
                                        " 'establecimiento' = SUBSTRING(DevolucionCompra.serie, 1, 3) ," +
                                        " 'puntoEmision' = SUBSTRING(DevolucionCompra.serie, 5, 3) , " +
                                        " 'secuencial' = DevolucionCompra.nrodoc," +
                                        " CONVERT (char(10), fecemis, 103) AS fechaEmision," +
                                        " 'autorizacion' = DevolucionCompra.numeroplanillaimp ," +
                                        " 'baseNoGraIva' = 0 ," +
                                        " 'baseImponible' = DevolucionCompra.exento ," +
                                        " 'baseImpGrav' = (DevolucionCompra.tarifaiva + DevolucionCompra.tarifaiva5)," +
                                        " 'baseImpExe' = 0 ," + //--base0
                                        " 'montoIce' = DevolucionCompra.ice ," +
                                        " 'montoIva' = (DevolucionCompra.impuesto + DevolucionCompra.impuesto5) ," +
                                        " 'valRetBien10' = 0 ," +
                                        " 'valRetServ20' = 0 ," +
                                        " 'valorRetBienes' = 0 ," +
                                        " 'valRetServ50'=0," +
                                        "'valorRetServicios' = 0 ," +
                                        " 'valRetServ100' = 0 ," +
                                        " 'totbasesImpReemb' = 0 ," +
                                        " 'pagoLocExt'= 01 ," +
                                        "            'paisEfecPago'= 0 , " +
                                        "            'aplicConvDobTrib'= 0 , " +
                                        "            'pagExtSujRetNorLeg'= 0 , " +
                                        "            'pagoRegFis'= 0 , " +
                                        "            'formaPago'= DevolucionCompra.formadepago1 ," +

                                        //Campos que no son obligatorios

                                        "            'vRetenciones'=1," +
                                        "            'codRetAir' =     (select  top 1 codconcepto   from RetencionpDetalle f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and codconcepto not in ('725', '729', '731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and f.codRetencion = k.codRetencion )<>'ANU') ," +
                                        "            'baseImpAir' =    (select  top 1 montoobjeto   from RetencionpDetalle f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and codconcepto not in ('725', '729', '731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and f.codRetencion = k.codRetencion )<>'ANU') ," +
                                        "            'porcentajeAir' = (select  top 1 porcretenido  from RetencionpDetalle f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and codconcepto not in ('725', '729', '731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and f.codRetencion = k.codRetencion )<>'ANU') ," +
                                        "            'valRetAir' =     (select  top 1 montoretenido from RetencionpDetalle f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and codconcepto not in ('725', '729', '731') and (select  k.[status] from Retencionp k where k.codempresa=f.codempresa and f.codRetencion = k.codRetencion )<>'ANU') ," +
                                        "            'estabRetencion1' = (select SUBSTRING(nroretencion, 1, 3) from Retencionp f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and f.[status]<>'ANU' ) " +
                                        "            ,'ptoEmiRetencion1'= (select SUBSTRING(nroretencion, 5, 3) from Retencionp f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and f.[status]<>'ANU' ) " +
                                        "            ," +
                                        "            'secRetencion1'   = (select SUBSTRING(nroretencion, 9, 9) from Retencionp f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and f.[status]<>'ANU' ) " +
                                        "            , " +
                                        "            'autRetencion1'   = (select nroautorizacion from Retencionp f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and f.[status]<>'ANU' ) " +
                                        "            , " +
                                        "            'fechaEmiRet1'    = (select FORMAT(fecha, 'dd/MM/yyyy') fecha from Retencionp f where f.codempresa = DevolucionCompra.codempresa and f.nrodoc = DevolucionCompra.nrodoc and f.[status]<>'ANU' ) " +
                                        "            , " +
                                        "            'docModificado'   = DevolucionCompra.docmodific ," +
                                        "            'estabModificado'  = SUBSTRING(DevolucionCompra.factura, 1, 3) " +
                                        "            , " +
                                        "            'ptoEmiModificado' = SUBSTRING(DevolucionCompra.factura, 5, 3) ," +
                                        "            'secModificado' = SUBSTRING(DevolucionCompra.factura, 9, 9) ," +
                                        "            'autModificado' = DevolucionCompra.autmodific " +
                                        " From DEVOLUCIONCOMPRA where DevolucionCompra.codempresa = " + codempresa.ToString() + " and  MONTH(DevolucionCompra.fecemis)= '" + mes + "' and 	status<>'ANU' and " +
                                        " YEAR(DevolucionCompra.fecemis) = '" + año + "'" +
                                        "and GALVEFEN=" + verGALVEFEN + " " +
                                        " order by tipocomprobante ");




            //compra de importacion
            DataTable dtCompraImportacion = ObtenerComprasImportacion(codempresa, mes, año, verGALVEFEN);

            // DatosTabla's result is checked for null before use. If either query gives no table,
            // the merge is skipped and dt goes back as it is, which may be null.
            if (dt == null || dtCompraImportacion == null)
            {
                // A null import table leaves the caller with only the union rows. A null dt stays
                // null.
                return dt;
            }

            // Each import row is appended after the union rows, which ORDER BY tipocomprobante
            // already sorted. The combined table is therefore not sorted as a whole.
            foreach (DataRow drImportacion in dtCompraImportacion.Rows)
            {
                // NewRow gives the new row dt's full schema, so it has every union column even
                // where the import table lacks one.
                DataRow drNuevo = dt.NewRow();
                foreach (DataColumn col in dt.Columns)
                {
                    // Columns are matched by name, so the import query must keep the aliases of
                    // the union. In a UNION ALL the names come from the first SELECT, which is why
                    // the devolution branch's 'formaPago' reaches dt as formaPagoc. A dt column
                    // with no namesake in the import table keeps its default value in the new row.
                    if (dtCompraImportacion.Columns.Contains(col.ColumnName))
                    {
                        // The value is stored into dt's column type. If that column cannot hold
                        // the value, the DataRow setter throws and the whole method fails.
                        drNuevo[col.ColumnName] = drImportacion[col.ColumnName];
                    }
                }
                // NewRow only creates a detached row; it becomes part of dt here.
                dt.Rows.Add(drNuevo);
            }

            // dt now holds the sorted union rows followed by the import rows, with the union's
            // column names.
            return dt;
        }

        /// <summary>
        /// Returns import purchases from CompraImp, shaped with the same column aliases as
        /// ObtenerCompras so they can be appended by name. Unlike the other sources, it selects by
        /// the month and year of fechaRegistroGalvefen rather than fecemis, and rows without a
        /// registration date are excluded. Most report fields come straight from the ...Galvefen
        /// columns of CompraImp. The withholding amounts are zeros cast to decimal(18,2), and the
        /// retention and modified-document fields are empty strings.
        /// </summary>
        public DataTable ObtenerComprasImportacion(int codempresa, string mes, string año, int verGALVEFEN)
        {
            DBDatos con = new DBDatos();

            // incluirGalvefen is compared with the inverse of verGALVEFEN. Passing 0 selects
            // imports flagged 1, and any other value, such as 1 or 2, selects imports flagged 0.
            int filtroGalvefen = (verGALVEFEN == 0) ? 1 : 0;

            // mes and año are placed here without quotes, so they must be numeric text such as '4'
            // or '04'. idProv and Proveedor fall back to '' when no supplier matches, while the
            // Proveedor lookups in ObtenerCompras give NULL in that case.
            DataTable dt = con.DatosTabla(
                "SELECT " +
                    "'Tipo' = 'Importacion', " +
                    "'Numero' = CompraImp.codcompra, " +
                    "'codSustento' = CompraImp.codSustentoGalvefen, " +
                    "'tpIdProv' = CompraImp.tpIdProvGalvefen, " +
                    "'idProv' = ISNULL((select top 1 ruc from Proveedor where Proveedor.codproveedor=CompraImp.codproveedor and Proveedor.codempresa=CompraImp.codempresa),''), " +
                    "'Proveedor' = ISNULL((select top 1 nombre from Proveedor where Proveedor.codproveedor=CompraImp.codproveedor and Proveedor.codempresa=CompraImp.codempresa),''), " +
                    "'tipoComprobante' = CompraImp.tipoComprobanteGalvefen, " +
                    "'parteRel' = CompraImp.parteRelGalvefen, " +
                    "'fechaRegistro' = CONVERT(char(10),CompraImp.fechaRegistroGalvefen,103), " +
                    "'establecimiento' = CompraImp.establecimientoGalvefen, " +
                    "'puntoEmision' = CompraImp.puntoEmisionGalvefen, " +
                    "'secuencial' = CompraImp.secuencialGalvefen, " +
                    "'fechaEmision' = CONVERT(char(10),CompraImp.fecemis,103), " +
                    "'autorizacion' = CompraImp.autorizacionGalvefen, " +
                    "'baseNoGraIva' = CompraImp.baseNoGraIva, " +
                    "'baseImponible' = CompraImp.baseImponible, " +
                    "'baseImpGrav' = CompraImp.baseImpGrav, " +
                    "'baseImpExe' = CompraImp.baseImpExe, " +
                    "'montoIce' = CompraImp.montoIce, " +
                    "'montoIva' = CompraImp.impuesto, " +
                    "'valRetBien10' = CAST(0 AS decimal(18,2)), " +
                    "'valRetServ20' = CAST(0 AS decimal(18,2)), " +
                    "'valorRetBienes' = CAST(0 AS decimal(18,2)), " +
                    "'valRetServ50' = CAST(0 AS decimal(18,2)), " +
                    "'valorRetServicios' = CAST(0 AS decimal(18,2)), " +
                    "'valRetServ100' = CAST(0 AS decimal(18,2)), " +
                    "'totbasesImpReemb' = CAST(0 AS decimal(18,2)), " +
                    "'pagoLocExt' = CompraImp.pagoLocExtGalvefen, " +
                    "'paisEfecPago' = CompraImp.paisEfecPagoGalvefen, " +
                    "'aplicConvDobTrib' = CompraImp.aplicConvDobTribGalvefen, " +
                    "'pagExtSujRetNorLeg' = CompraImp.pagExtSujRetNorLegGalvefen, " +
                    "'pagoRegFis' = CompraImp.pagoRegFisGalvefen, " +
                    "'formaPagoc' = CompraImp.formaPagoGalvefen, " +
                    "'vRetenciones' = 0, " +
                    "'codRetAir' = '', " +
                    "'baseImpAir' = CAST(0 AS decimal(18,2)), " +
                    "'porcentajeAir' = CAST(0 AS decimal(18,2)), " +
                    "'valRetAir' = CAST(0 AS decimal(18,2)), " +
                    "'estabRetencion1' = '', " +
                    "'ptoEmiRetencion1' = '', " +
                    "'secRetencion1' = '', " +
                    "'autRetencion1' = '', " +
                    "'fechaEmiRet1' = '', " +
                    "'docModificado' = '', " +
                    "'estabModificado' = '', " +
                    "'ptoEmiModificado' = '', " +
                    "'secModificado' = '', " +
                    "'autModificado' = '' " +
                "FROM CompraImp " +
                "WHERE CompraImp.codempresa=" + codempresa + " " +
                "AND CompraImp.[status]<>'ANU' " +
                "AND CompraImp.incluirGalvefen=" + filtroGalvefen + " " +
                "AND CompraImp.fechaRegistroGalvefen IS NOT NULL " +
                "AND MONTH(CompraImp.fechaRegistroGalvefen)=" + mes + " " +
                "AND YEAR(CompraImp.fechaRegistroGalvefen)=" + año);

            // The table is returned exactly as DatosTabla produced it. ObtenerCompras checks it
            // for null before merging.
            return dt;
        }

        /// <summary>
        /// Reads sales rows already stored in GalvefenVentasGalvefen for one company and period;
        /// nothing here computes them. mes and ano are compared as quoted text with the mes and
        /// anio columns, so they must be written the same way as the stored values.
        /// </summary>
        public DataTable ObtenerVentas(int codempresa, string mes, string ano)
        {
            DBDatos con = new DBDatos();

            // formadepago is renamed formapago. The other aliases repeat the column names, so
            // callers can address every field by these exact names.
            DataTable dt = con.DatosTabla(" SELECT   " +
                                      " 'tpIdCliente'=tpIdCliente,  'parteRelVtas'= parteRelVtas , 'tipoCliente'= tipoCliente , 'idcliente'=idcliente,  'denoCli'= denoCli , 'estable'= estable , 'ptoemi'= ptoemi , 'tipoComprobante'= tipoComprobante , 'tipoemision'= tipoemision , 'numerocomprobantes'= numerocomprobantes , 'baseNoGraIva'= baseNoGraIva , 'baseimponible'= baseimponible , 'baseImpGrav'= baseImpGrav , 'montoiva'= montoiva , 'montoice'= montoice , 'valorRetIva'= valorRetIva , 'valorRetRenta'= valorRetRenta , 'formapago'= formadepago " +
                                    " from GalvefenVentasGalvefen where codempresa = " + codempresa + " and mes = '" + mes + "' and anio = '" + ano + "' "
                                    );

            return dt;
        }

                                 
        /// <summary>
        /// Runs the stored procedure dbo.atsventas with codempresa, mes, ano, tipo1, tipo2 and
        /// semestre in that positional order, and returns its result set. The four strings are
        /// wrapped in quotes and the two integers are passed bare. Any change to the procedure's
        /// parameter order must be mirrored in this call.
        /// </summary>
        public DataTable CargaVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
        {
            DBDatos con = new DBDatos();
            DataTable dt = con.DatosTabla("exec dbo.atsventas " + codempresa + " , '" + mes + "' , '" + ano + "', '" + tipo1 + "', '" + tipo2 + "'," + semestre);
            return dt;
        }

        /// <summary>
        /// Same call pattern as CargaVentas, against dbo.atsventas_tarjetas, with the arguments in
        /// the same six positions.
        /// </summary>
        public DataTable CargaRetencionesTarjetasVentas(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
        {
            DBDatos con = new DBDatos();
            DataTable dt = con.DatosTabla("exec dbo.atsventas_tarjetas " + codempresa + " , '" + mes + "' , '" + ano + "', '" + tipo1 + "', '" + tipo2 + "'," + semestre);
            return dt;
        }

        /// <summary>
        /// Same call pattern as CargaVentas, against dbo.atsventas_consistente, with the same
        /// argument order and quoting.
        /// </summary>
        public DataTable CargaVentasConsistente(int codempresa, string mes, string ano, string tipo1, string tipo2, int semestre)
        {
            DBDatos con = new DBDatos();
            DataTable dt = con.DatosTabla("exec dbo.atsventas_consistente " + codempresa + " , '" + mes + "' , '" + ano + "', '" + tipo1 + "', '" + tipo2 + "'," + semestre);
            return dt;
        }

        /// <summary>
        /// Lists payment-method codes for one client's invoices in a month. The first half goes
        /// from Factura (client and MONTH(fecemis)) to DetalleCobroDocumcc rows with tipodoc
        /// 'FACT', then to their DetallecobroForma lines. 'EFEC' maps to '01', 'TARJ' to '16', and
        /// any other type gives NULL because the CASE has no ELSE. The second half adds '20' for
        /// Documcc invoices of that month with Saldo &gt; 0, and '' otherwise. DISTINCT works
        /// within each half, so the UNION ALL result can hold a code twice. The filter uses the
        /// month alone; the year is not part of it.
        /// </summary>
        public DataTable CargaFormaPago(int codempresa, string mes, string codcliente)
        {
            DBDatos con = new DBDatos();
            // Each nested subquery repeats codempresa, so cobros and invoices of other companies
            // that share the same numbers are not picked up.
            DataTable dt = con.DatosTabla("select Distinct CASE WHEN dt.tipo = 'EFEC' Then '01' When dt.tipo= 'TARJ' Then '16'  end as Forma from DetallecobroForma dt where dt.codempresa=" + codempresa + " and  dt.codcobro in (select codcobro from DetalleCobroDocumcc Where codempresa=" + codempresa + " and tipodoc='FACT'  and numero in (select codfactura from Factura where codempresa=" + codempresa + " and codcliente ='" + codcliente + "' and month(fecemis)= " + mes + "))  UNION all  Select Distinct Case When Saldo>0 Then '20' else '' end AS Forma From Documcc dt where dt.codempresa= " + codempresa + " and dt.codcliente='" + codcliente + "' and dt.tipodoc='FACT' and month(fecemis)=" + mes);

            return dt;
        }

        /// <summary>
        /// Semestral form of CargaFormaPago, covering invoices whose fecemis month lies between
        /// mes1 and mes2 inclusive; for example, 1 and 6 cover months 1 through 6. The code mapping
        /// and the '20'/'' saldo rule are the same, and again no year condition is applied.
        /// </summary>
        public DataTable CargaFormaPagoSemestral(int codempresa, int mes1, int mes2, string codcliente)
        {
            DBDatos con = new DBDatos();
            DataTable dt = con.DatosTabla("select Distinct CASE WHEN dt.tipo = 'EFEC' Then '01' When dt.tipo= 'TARJ' Then '16'  end as Forma from DetallecobroForma dt where dt.codempresa=" + codempresa + " and  dt.codcobro in (select codcobro from DetalleCobroDocumcc Where codempresa=" + codempresa + " and tipodoc='FACT'  and numero in (select codfactura from Factura where codempresa=" + codempresa + " and codcliente ='" + codcliente + "' and  Month(fecemis)>= " + mes1 + " and month(fecemis)<= " + mes2 + ")) UNION all  Select Distinct Case When Saldo>0 Then '20' else '' end AS Forma From Documcc dt where dt.codempresa= " + codempresa + " and dt.codcliente='" + codcliente + "'  and dt.tipodoc='FACT' and  month(fecemis)>=" + mes1 + " and month(fecemis)<=" + mes2);

            return dt;
        }

        /// <summary>
        /// Payment-method codes for one purchase. DetallePagoDocumcp rows with tipodoc 'FACT' and
        /// numero = codcompra lead to the DetallepagoForma lines of those payments. 'EFEC' gives
        /// '01', 'TARJ' '16', and 'CHE' and 'TRAN' '20'. Any other type falls through the CASE to
        /// NULL, which ISNULL turns into '20'. The second half adds '20' when the documcp entry
        /// still has saldo &gt; 0, and '' otherwise. A purchase with no payments and no documcp row
        /// returns an empty table.
        /// </summary>
        public DataTable CargaFormaPagoCompra(int codempresa, int codcompra)
        {
            DBDatos con = new DBDatos();
            // A purchase paid in several ways yields several codes. DISTINCT removes repeats only
            // within each half of the UNION ALL.
            DataTable dt = con.DatosTabla("SELECT DISTINCT isnull((CASE WHEN dt.tipo = 'EFEC' THEN '01'WHEN dt.tipo = 'CHE' THEN '20' WHEN dt.tipo = 'TRAN' THEN '20' WHEN dt.tipo = 'TARJ' THEN '16' end),'20') as Forma FROM DetallepagoForma dt where dt.codempresa=" + codempresa + " and dt.codpago in (select codpago from DetallePagoDocumcp where codempresa=" + codempresa + "  and tipodoc='FACT'and numero =" + codcompra + ") union all SELECT DISTINCT case when saldo>0 then '20' else '' end AS Forma FROM documcp dt where dt.codempresa=" + codempresa + " and dt.numero =" + codcompra + " and dt.tipodoc='FACT'");
            return dt;
        }

        /// <summary>
        /// Sums baseImpGrav over the stored sales rows of the period, excluding tipoComprobante
        /// '04'. The number comes back as text through ToString, which uses the current culture, so
        /// the decimal separator depends on the machine settings.
        /// </summary>
        public string ObtenerTotalVentas(int codempresa, string mes, string ano)
        {
            DBDatos con = new DBDatos();
            // ISNULL around the SUM makes a period with no rows yield 0 instead of NULL, so the
            // returned text is a number in that case too.
            DataRow drR = con.RegistroTabla(
"select 'ventasEstab'=isnull(sum(baseImpGrav),0) from GalvefenVentasGalvefen where codempresa= " + codempresa + " and mes ='" + mes + "' and anio ='" + ano + "' and tipoComprobante <> '04' ");

            // A null row from RegistroTabla is treated like an empty period and reported as "0".
            if (drR == null)
            {
                return "0";
            }

            return drR[0].ToString();
        }

        /// <summary>
        /// Counterpart of ObtenerTotalVentas restricted to tipoComprobante '04', with the same "0"
        /// fallbacks and the same culture-dependent text.
        /// </summary>
        public string ObtenerTotalDevoluciones(int codempresa, string mes, string ano)
        {
            DBDatos con = new DBDatos();
            DataRow drR = con.RegistroTabla("select 'ventasEstabDevolucion'=isnull(sum(baseImpGrav),0) from GalvefenVentasGalvefen where codempresa= " + codempresa + " and mes ='" + mes + "' and anio ='" + ano + "' and tipoComprobante='04' ");
            if (drR == null)
            {
                return "0";
            }

            return drR[0].ToString();
        }

        /// <summary>
        /// Returns true when the stored sales rows of the period include at least one
        /// tipoComprobante '04'. The count is read by column name and parsed with int.Parse. Unlike
        /// the two totals above, there is no null check, so a null row from RegistroTabla throws
        /// NullReferenceException.
        /// </summary>
        public bool ExisteDevolucion(int codempresa, string mes, string ano)
        {
            {
                DBDatos con = new DBDatos();

                // count(*) returns 0 rather than NULL when nothing matches, so the parse gets a
                // number whenever a row comes back.
                if (int.Parse(con.RegistroTabla("select isnull(count(*),0) as cantreg" +
                           " FROM GalvefenVentasGalvefen where codempresa= " + codempresa + " and mes ='" + mes + "' and anio = '" + ano + "' and tipoComprobante = '04'")["cantreg"].ToString()) > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Totals per establishment of the stored sales rows with tipoemision 'F' over the whole
        /// anio, excluding tipoComprobante '04'. TotalFisicas adds the three bases, and TotalNC is
        /// the constant 0, so VentasNetas equals TotalFisicas. For example, an establishment with
        /// bases 100, 250 and 0 reports 350 in both columns. Grouping by tipoemision as well adds
        /// no split, because the filter fixes it to 'F'.
        /// </summary>
        public DataTable ObtenerTotalesVentas(int codempresa, string mes, string anio)
        {
            DBDatos con = new DBDatos();
            return con.DatosTabla("SELECT  "
                                + "    'estable' =fac.estable, "
                                + "    'baseimponible' =sum(fac.baseimponible) ,   "
                                + "    'baseImpGrav'   =sum(fac.baseImpGrav),  "
                                + "    'baseNoGraIva'  =sum(fac.baseNoGraIva), "
                                + "    'TotalFisicas' =sum(fac.baseimponible)+sum(fac.baseImpGrav)+sum(fac.baseNoGraIva)    , "
                                + "    'TotalNC' = 0,          "
                                + "    'VentasNetas' =(sum(fac.baseimponible)+sum(fac.baseImpGrav)+sum(fac.baseNoGraIva))  "
                                + "FROM GalvefenVentasGalvefen fac "
                                + "where fac.codempresa = " + codempresa + "  and fac.tipoComprobante <> '04'  and fac.anio='" + anio + "' and fac.tipoemision='F' "
                                + "group by fac.estable,fac.tipoemision "
                              );
        }

        /// <summary>
        /// Totals per establishment for tipoemision 'E', net of credit notes. The derived table nc
        /// sums the three bases of 'E' rows with tipoComprobante '04' per establishment. The LEFT
        /// JOIN keeps establishments that have no notes, and for them ISNULL makes TotalNC 0. For
        /// example, invoices of 500 and notes of 40 give VentasNetas 460. An establishment that has
        /// only notes has no invoice row to drive the join, so it does not appear. anio is placed
        /// without quotes here.
        /// </summary>
        public DataTable ObtenerTotalesVentasElectronicas(int codempresa, string mes, string anio)
        {
            DBDatos con = new DBDatos();
            // nc.TotalNC must be in the GROUP BY because it is not aggregated. It has one value
            // per establishment, so it does not split the groups.
            return con.DatosTabla("SELECT " +
    "   fac.estable, " +
    "   baseimponible = SUM(fac.baseimponible), " +
    "   baseImpGrav = SUM(fac.baseImpGrav), " +
    "   baseNoGraIva = SUM(fac.baseNoGraIva), " +
    "   TotalFisicas = SUM(fac.baseimponible + fac.baseImpGrav + fac.baseNoGraIva), " +
    "   TotalNC = ISNULL(nc.TotalNC, 0), " +
    "   VentasNetas = SUM(fac.baseimponible + fac.baseImpGrav + fac.baseNoGraIva) - ISNULL(nc.TotalNC, 0) " +
    "FROM GalvefenVentasGalvefen fac " +
    "LEFT JOIN( " +
    "    SELECT " +
    "        estable, " +
    "        TotalNC = SUM(baseimponible + baseImpGrav + baseNoGraIva) " +
    "    FROM GalvefenVentasGalvefen " +
    "    WHERE codempresa = " + codempresa + " " +
    "      AND anio = " + anio + " " +
    "      AND tipoemision = 'E' " +
    "      AND tipoComprobante = '04' " +
    "    GROUP BY estable " +
    ") nc ON nc.estable = fac.estable " +
    "WHERE fac.codempresa = " + codempresa + " " +
    "  AND fac.anio = " + anio + " AND fac.tipoemision = 'E'  " +
    " AND fac.tipoComprobante<> '04' GROUP BY fac.estable, fac.tipoemision, nc.TotalNC order by fac.estable;"
);
        }


        /// <summary>
        /// Credit-note totals per establishment (tipoComprobante '04') over the whole anio and
        /// every tipoemision. Each total adds baseimponible, baseImpGrav and baseNoGraIva.
        /// </summary>
        public DataTable ObtenerTotalesNC(int codempresa, string mes, string anio)
        {
            DBDatos con = new DBDatos();
            return con.DatosTabla("SELECT "
                                 + " 'estable' =dev.estable, 'TotalNC' =sum(dev.baseimponible)+sum(dev.baseImpGrav)+sum(dev.baseNoGraIva) "
                                 + " FROM GalvefenVentasGalvefen dev where dev.codempresa = " + codempresa + "  and dev.tipoComprobante = '04'  and dev.anio='" + anio + "'  group by dev.estable");

        }

        /// <summary>
        /// Purchase summary per document type for the month, with GALVEFEN fixed at 0. The batch
        /// fills #docum from COMPRA and then from PROVISION, each grouped by tipodoc, and then
        /// groups again by docu and documento, so a type present in both sources yields one row.
        /// For example, 3 purchases and 2 provisions of the same tipodoc give numero 5. Unlike
        /// ObtenerCompras, no tipodoc is excluded here.
        /// </summary>
        public DataTable ObtenerTotalCompras(int codempresa, string mes, string año)
        {
            DBDatos con = new DBDatos();

            // SELECT * INTO with WHERE 1=0 copies docum's columns into #docum with no rows. The
            // INSERTs have no column list, so docum's columns must stay in the order docu, numero,
            // documento, noobjeto, tarifacero, tarifaiva, montoIva. The object_id check first
            // drops a #docum that an earlier batch in the same session left behind; without it,
            // SELECT INTO would fail.
            return con.DatosTabla("if object_id('tempdb..#docum') is not null drop table #docum select * into #docum from docum where 1=0 insert into #docum "+
                " SELECT " +
                    "'docu'      = (select descripcion from Tipodoccp a where a.coddoc=compra.tipodoc ), 'numero'    = count(compra.tipodoc), 'documento' = compra.tipodoc , 'noobjeto'  = " + 0 + " , 'tarifacero'= SUM(compra.exento) , 'tarifaiva' = SUM(compra.tarifaiva + compra.tarifaiva5) , 'montoIva'  = SUM(compra.impuesto + compra.impuesto5) " +
                " From COMPRA where codempresa=" + codempresa + " and MONTH(compra.fecemis)= '" + mes + "' and YEAR(compra.fecemis) = '" + año + "' and status <>'ANU' and GALVEFEN=0 " +
                " Group by compra.tipodoc " +
                " insert into #docum " +
                " SELECT " +
                    "'docu' = (select descripcion from Tipodoccp a where a.coddoc = provision.tipodoc ), 'numero' = count(provision.tipodoc), 'documento' = provision.tipodoc , 'noobjeto' = 0 , 'tarifacero' = SUM(provision.exento) , 'tarifaiva' = SUM(provision.tarifaiva) , 'montoIva'  = SUM(provision.impuesto) " +
                " From PROVISION where codempresa = " + codempresa + " and MONTH(provision.fecemis)= '" + mes + "' and YEAR(provision.fecemis) = '" + año + "' and status<>'ANU' and GALVEFEN=0 " +
                " Group by provision.tipodoc " +
                " select docu,sum(numero) as numero,documento,SUM(noobjeto) as noobjeto,SUM(tarifacero) as tarifacero,SUM(tarifaiva) as tarifaiva,SUM(montoIva) as montoIva " +
                " From #docum Group by docu,documento " +
                "  drop table #docum"
                );

        }

        /// <summary>
        /// Semestral form of ObtenerTotalCompras, covering months mes1 to mes2 inclusive of año. It
        /// uses the same temp-table steps and depends in the same way on docum's column order.
        /// </summary>
        public DataTable ObtenerTotalComprasSemestral(int codempresa, int mes1, int mes2, string año)
        {
            DBDatos con = new DBDatos();

            // The month bounds are bare integers. The quoted year is converted to a number for the
            // comparison with YEAR(), because int takes precedence over varchar.
            return con.DatosTabla("if object_id('tempdb..#docum') is not null drop table #docum select * into #docum from docum where 1=0 insert into #docum " +
                " SELECT " +
                    "'docu'      = (select descripcion from Tipodoccp a where a.coddoc=compra.tipodoc ), 'numero'    = count(compra.tipodoc), 'documento' = compra.tipodoc , 'noobjeto'  = " + 0 + " , 'tarifacero'= SUM(compra.exento) , 'tarifaiva' = SUM(compra.tarifaiva + compra.tarifaiva5) , 'montoIva'  = SUM(compra.impuesto + compra.impuesto5) " +
                " from compra where codempresa=" + codempresa + " " +
                " and MONTH(compra.fecemis) >= " + mes1 + " and MONTH(compra.fecemis) <= " + mes2 + " and YEAR(compra.fecemis) = '" + año + "' and status <>'ANU' " +
                " and GALVEFEN=0 group by compra.tipodoc " +
                " insert into #docum " +
                " SELECT " +
                    "'docu' = (select descripcion from Tipodoccp a where a.coddoc = provision.tipodoc ), 'numero' = count(provision.tipodoc), 'documento' = provision.tipodoc , 'noobjeto' = 0 , 'tarifacero' = SUM(provision.exento) , 'tarifaiva' = SUM(provision.tarifaiva) , 'montoIva'  = SUM(provision.impuesto) " +
                " From provision where codempresa = " + codempresa + " and MONTH(provision.fecemis) >= " + mes1 + " and MONTH(provision.fecemis) <= " + mes2 + " and YEAR(provision.fecemis) = '" + año + "' and status<>'ANU'  and GALVEFEN=0 " +
                " Group by provision.tipodoc " +
                " select docu,sum(numero) as numero,documento,SUM(noobjeto) as noobjeto,SUM(tarifacero) as tarifacero,SUM(tarifaiva) as tarifaiva,SUM(montoIva) as montoIva " +
                " From #docum group by docu,documento " +
                "  drop table #docum"
                );
        }

        /// <summary>
        /// Totals purchase withholdings per concept for the month. Details are joined to their
        /// Retencionp header on codRetencion, with both sides filtered by codempresa, and headers
        /// that are 'ANU' or dated outside mes/año are dropped. numero counts non-null montoobjeto
        /// values, and baseimponi and retenido are sums. porcentaje is the largest rate seen; for
        /// example, details at 1 and 2 report 2. descripcion is looked up in ConceptoRetencion.
        /// </summary>
        public DataTable ObtenerTotalRet(int codempresa, string mes, string anio)
        {
            DBDatos con = new DBDatos();
            // MONTH() and YEAR() return int, so the quoted mes and anio are converted to numbers,
            // and '4' and '04' select the same month. The same applies to the other quoted month
            // filters in this class.
            return con.DatosTabla("select det.codconcepto, "
                    + " 'descripcion' = (select descripcionabrev from ConceptoRetencion a where a.codconcepto = det.codconcepto ), "
                    + " 'numero'      = count(det.montoobjeto) , "
                    + " 'baseimponi'  = sum(det.montoobjeto)  , "
                    + " 'porcentaje'  = max(det.porcretenido) , "
                    + " 'retenido'    = sum(det.montoretenido)   "
                    + " from RetencionpDetalle det inner join Retencionp re on re.codRetencion= det.codRetencion  "
                    + " where re.codempresa=" + codempresa + " and det.codempresa=" + codempresa + " and MONTH(re.fecha)= '" + mes + "' and YEAR(re.fecha) = '" + anio + "' and re.status<>'ANU' group by det.codconcepto ");
        }

        /// <summary>
        /// Same aggregation as ObtenerTotalRet, over months mes1 to mes2 inclusive of anio.
        /// </summary>
        public DataTable ObtenerTotalRetSemestral(int codempresa, int mes1, int mes2, string anio)
        {
            DBDatos con = new DBDatos();
            return con.DatosTabla("select det.codconcepto, "
                   + " 'descripcion' = (select descripcionabrev from ConceptoRetencion a where a.codconcepto = det.codconcepto ), "
                    + " 'numero'      = count(det.montoobjeto) , "
                    + " 'baseimponi'  = sum(det.montoobjeto)  , "
                    + " 'porcentaje'  = max(det.porcretenido) , "
                    + " 'retenido'    = sum(det.montoretenido)   "
                    + " from RetencionpDetalle det inner join Retencionp re on re.codRetencion= det.codRetencion  "
                    + " where re.codempresa=" + codempresa + " and det.codempresa=" + codempresa + " and  MONTH(re.fecha) >= " + mes1 + " and MONTH(re.fecha) <= " + mes2 + " and YEAR(re.fecha) = '" + anio + "' and re.status<>'ANU' group by det.codconcepto ");
        }

        //retenciones en venta semestral
        public DataTable ObtenerTotalRetSemestralVentas(int codempresa, int mes1, int mes2, string anio)
        {
            // Totals sales-side withholdings per concept for a month range, with the same shape as
            // ObtenerTotalRetSemestral. The data comes from RetencionCDetalle joined to
            // RetencionC, with voided headers excluded.
            DBDatos con = new DBDatos();
            return con.DatosTabla("select det.codconcepto, "
                + " 'descripcion' = (select descripcionabrev from ConceptoRetencion a where a.codconcepto = det.codconcepto ), "
                 + " 'numero'      = count(det.montoobjeto) , "
                 + " 'baseimponi'  = sum(det.montoobjeto)  , "
                 + " 'porcentaje'  = max(det.porcretenido) , "
                 + " 'retenido'    = sum(det.montoretenido)   "
                 + " from RetencionCDetalle det inner join RetencionC re on re.codRetencion= det.codRetencion  "
                 + " where re.codempresa=" + codempresa + " and det.codempresa=" + codempresa + " and  MONTH(re.fecha) >= " + mes1 + " and MONTH(re.fecha) <= " + mes2 + " and YEAR(re.fecha) = '" + anio + "' and re.status<>'ANU' group by det.codconcepto ");
        }

        /// <summary>
        /// Totals sales-side withholdings per concept for a month, selected through the invoices
        /// rather than by retention date. A RetencionC header counts when its nrodoccliente equals
        /// the numeroplanillaexp of a non-voided Factura of mes/año with galvefen=0. No status
        /// filter is applied to RetencionC itself. The aggregates are the same as in
        /// ObtenerTotalRet.
        /// </summary>
        public DataTable ObtenerTotalRetVtas(int codempresa, string mes, string anio, string tipo1, string tipo2)
        {
            DBDatos con = new DBDatos();
            // The IN list is built from the invoices of the month, so a retention recorded in a
            // later month for one of those invoices still counts here.
            return con.DatosTabla("select det.codconcepto, "
                    + " 'descripcion' = (select descripcionabrev from ConceptoRetencion a where a.codconcepto = det.codconcepto ), "
                    + " 'numero'      = count(det.montoobjeto) , "
                    + " 'baseimponi'  = sum(det.montoobjeto)  , "
                    + " 'porcentaje'  = max(det.porcretenido) , "
                    + " 'retenido'    = sum(det.montoretenido)   "
                    + " from RetencionCDetalle det "
                    + " inner join RetencionC re on re.codRetencion= det.codRetencion  "
                    + " where re.codempresa=" + codempresa + " and re.nrodoccliente in (select numeroplanillaexp from factura where codempresa=" + codempresa + " and [status]<>'ANU' and MONTH(fecemis)= '" + mes + "' and YEAR(fecemis) = '" + anio + "' and galvefen=0)" + " and det.codempresa=" + codempresa + "  group by det.codconcepto ");
        }


        /// <summary>
        /// Counts the stored sales rows of the period. As in ExisteDevolucion, the result goes
        /// through int.Parse, and a null row from RegistroTabla throws.
        /// </summary>
        public int CantReg(int codempresa, string mes, string anio)
        {
            DBDatos con = new DBDatos();
            return int.Parse(con.RegistroTabla("select isnull(count(*),0) as cantreg " +
                   " from GalvefenVentasGalvefen where codempresa=" + codempresa + " and mes ='" + mes + "' and anio = '" + anio + "' ")["cantreg"].ToString());
        }

        /// <summary>
        /// Lists the month's voided documents as one-document ranges. Facturas with status 'ANU'
        /// are reported with tipoComprobante '18', DevolucionFactura rows with '04', and every
        /// RetencionP_ANU row of the month with '07'. establecimiento and puntoEmision are cut from
        /// codcorrelativo at positions 1 and 4. The sequential is positions 9-17 cast to int and
        /// serves as both start and end, so '001-002-000000045' gives 45 and 45.
        /// </summary>
        public DataTable Obteneranulados(int codempresa, string mes, string anio)
        {
            DBDatos con = new DBDatos();


            // The length test limits the factura and DevolucionFactura branches to 17-character
            // numbers, whose positions 9-17 hold the sequential. The retention branch filters only
            // on company, year and month.
            return con.DatosTabla(" select '18' AS tipoComprobante, SUBSTRING(codcorrelativo,1,3) as establecimiento , SUBSTRING(codcorrelativo,4,3) as puntoEmision ,  CAST(SUBSTRING(numeroplanillaexp, 9, 9)AS INT) as secuencialInicio, CAST(SUBSTRING(numeroplanillaexp, 9, 9) as int) as secuencialFin,  nroautorizacion" +
                                        " from factura" +
                                        " where codempresa = " + codempresa + " and status = 'ANU' and MONTH(fecemis)= '" + mes + "' and YEAR(fecemis) = '" + anio + "' and len(numeroplanillaexp)=17 " +
                                        " union all " +
                                           " select '04' AS tipoComprobante, SUBSTRING(codcorrelativo, 1, 3) as establecimiento, SUBSTRING(codcorrelativo, 4, 3) as puntoEmision,  CAST(SUBSTRING(numeroplanillaexp, 9, 9) as int) as secuencialInicio, CAST(SUBSTRING(numeroplanillaexp, 9, 9) as int) as secuencialFin,  nroautorizacion" +
                                            " from DevolucionFactura" +
                                            " where codempresa = " + codempresa + " and status = 'ANU' and MONTH(fecemis)= '" + mes + "' and YEAR(fecemis) = '" + anio + "' and len(numeroplanillaexp)=17 " +
                                            "union all " +
                                            " select '07' as tipoComprobante,SUBSTRING(codcorrelativo,1,3) as establecimiento , SUBSTRING(codcorrelativo,4,3) as puntoEmision ,  CAST(SUBSTRING(nroretencion, 9, 9)AS INT) as secuencialInicio, CAST(SUBSTRING(nroretencion, 9, 9) as int) as secuencialFin, nroautorizacion "+
                                            " from RetencionP_ANU "+
                                            " where codempresa=" + codempresa + " and year(fecha)='" + anio + "' and month(fecha)='" + mes + "'");
        }

        /// <summary>
        /// Semestral form of Obteneranulados, covering months mes1 to mes2 inclusive. It reports
        /// voided facturas ('18') and voided DevolucionFactura rows ('04') only.
        /// </summary>
        public DataTable ObteneranuladosSemestral(int codempresa, int mes1, int mes2, string anio)
        {
            DBDatos con = new DBDatos();

            return con.DatosTabla(" select '18' AS tipoComprobante, SUBSTRING(codcorrelativo,1,3) as establecimiento , SUBSTRING(codcorrelativo,4,3) as puntoEmision ,  CAST(SUBSTRING(numeroplanillaexp, 9, 9)AS INT) as secuencialInicio, CAST(SUBSTRING(numeroplanillaexp, 9, 9) as int) as secuencialFin,  nroautorizacion" +
                                 " from factura" +

                                 " where codempresa = " + codempresa + " and status = 'ANU' and  MONTH(factura.fecemis) >= " + mes1 + " and MONTH(factura.fecemis) <= " + mes2 + " and YEAR(fecemis) = '" + anio + "' and len(numeroplanillaexp)=17 " +

                                 " union all " +
                                                          " select '04' AS tipoComprobante, SUBSTRING(codcorrelativo, 1, 3) as establecimiento, SUBSTRING(codcorrelativo, 4, 3) as puntoEmision,  CAST(SUBSTRING(numeroplanillaexp, 9, 9) as int) as secuencialInicio, CAST(SUBSTRING(numeroplanillaexp, 9, 9) as int) as secuencialFin,  nroautorizacion" +
                                 " from DevolucionFactura" +
                                 " where codempresa = " + codempresa + " and status = 'ANU' and  MONTH(DevolucionFactura.fecemis) >= " + mes1 + " and MONTH(DevolucionFactura.fecemis) <= " + mes2 + " and YEAR(fecemis) = '" + anio + "' and len(numeroplanillaexp)=17"
                                 );
        }

        /// <summary>
        /// Purchase bases and taxes per codSustento for the month, with credit notes and returns
        /// subtracted. #ResumenSustento, shaped like table ResumenSustento, receives four sets of
        /// sums: COMPRA except tipodoc '99'; PROVISION except '99' and '04'; negated PROVISION sums
        /// for '04'; and negated DEVOLUCIONCOMPRA sums, whose baseImpGrav uses subtotal. The final
        /// SELECT nets these per sustento. For example, purchases of 1000, a '04' provision of 200
        /// and a return of 100 on one sustento give baseImpGrav 700.
        /// </summary>
        public DataTable ObtenerSustento(int codempresa, string mes, string año)
        {

            DBDatos con = new DBDatos();
            // The first three SELECTs are combined with UNION, which removes rows identical in
            // every column. Two branches that produced the same sustento with exactly the same
            // amounts would therefore contribute only once; the return branch is added with UNION
            // ALL. As with #docum, the INSERT has no column list, so it depends on
            // ResumenSustento's column order, and the object_id check clears a leftover temp
            // table.
            return con.DatosTabla(" if object_id('tempdb..#ResumenSustento') is not null drop table #ResumenSustento select * into #ResumenSustento from ResumenSustento where 1=0 insert into #ResumenSustento " +   // esto es para que se ubique en 1 tabla local y filtrar datos
                                " SELECT " +
                                " 'codSustento' = compra.codsustento, " +
                                " 'baseNoGraIva' = 0, " +
                                " 'baseImponible' = SUM(compra.exento), " +
                                " 'baseImpGrav' = SUM(compra.tarifaiva + compra.tarifaiva5)," +
                                " 'baseImpExe' = 0," +
                                " 'montoIce' = SUM(Compra.ice), " +
                                " 'montoIva' = SUM(compra.impuesto + compra.impuesto5) " +
                                " from compra where compra.codempresa = " + codempresa + " " +
                                " and  MONTH(compra.fecemis) = '" + mes + "' and status <> 'ANU' " +
                                " and  YEAR(compra.fecemis) = '" + año + "' and tipodoc <> '99' and GALVEFEN=0" +   // no debe incluir los POS
                                "           group by compra.codsustento " +
                                "union SELECT " +
                                " 'codSustento' = Provision.codsustento, " +
                                " 'baseNoGraIva' = 0, " +
                                " 'baseImponible' = SUM(Provision.exento)," +
                                " 'baseImpGrav' = SUM(Provision.tarifaiva)," +
                                " 'baseImpExe' = 0, " +
                                " 'montoIce' = SUM(Provision.ice), " +
                                " 'montoIva' = SUM(Provision.impuesto) " +
                                " From PROVISION     " +
                                " where Provision.codempresa = " + codempresa + " " +
                                " and  MONTH(Provision.fecemis) = '" + mes + "' and     " +
                                " status <> 'ANU' and  YEAR(Provision.fecemis) = '" + año + "'  " +
                                " and tipodoc <> '99'  " +
                                " and  tipodoc<>'04' and GALVEFEN=0 " +
                                "   group by Provision.codsustento " +
                                "union SELECT " +
                                " 'codSustento' = Provision.codsustento, " +
                                " 'baseNoGraIva' = 0, " +
                                " 'baseImponible' = -SUM(Provision.exento)," +
                                " 'baseImpGrav' = -SUM(Provision.tarifaiva)," +
                                " 'baseImpExe' = 0, " +
                                " 'montoIce' = -SUM(Provision.ice), " +
                                " 'montoIva' = -SUM(Provision.impuesto) " +
                                " From PROVISION where Provision.codempresa = " + codempresa + " " +
                                " and  MONTH(Provision.fecemis) = '" + mes + "' and     " +
                                " status <> 'ANU' and  YEAR(Provision.fecemis) = '" + año + "'  " +
                                " and tipodoc <> '99'   " +
                                " and tipodoc='04' and GALVEFEN=0 " +
                                "   group by Provision.codsustento " +
                                "union all " +
                                "SELECT " +
                                " 'codSustento' = DevolucionCompra.codsustento, " +
                                " 'baseNoGraIva' = -0, " +
                                " 'baseImponible' = -SUM(DevolucionCompra.exento), " +
                                " 'baseImpGrav' = -SUM(DevolucionCompra.subtotal)," +
                                " 'baseImpExe' = -0, " +
                                " 'montoIce' = -SUM(DevolucionCompra.ice), " +
                                " 'montoIva' = -SUM(DevolucionCompra.impuesto + DevolucionCompra.impuesto5) " +
                                " from DEVOLUCIONCOMPRA " +
                                " where DevolucionCompra.codempresa = " + codempresa + " " +
                                " and  MONTH(DevolucionCompra.fecemis) = '" + mes + "' and  " +
                                " status <> 'ANU' and  YEAR(DevolucionCompra.fecemis) = '" + año + "' " +
                "                       group by DevolucionCompra.codsustento " +
                                " SELECT codSustento, sum(baseNoGraIva) as baseNoGraIva, sum(baseImponible) as baseImponible, sum(baseImpGrav) as baseImpGrav, " +
                                " sum(baseImpExe) as baseImpExe, sum(montoIce) as montoIce, sum(montoIva) as montoIva FROM #ResumenSustento group by codSustento drop table #ResumenSustento " +
                                "");
        }

        /// <summary>
        /// Semestral form of ObtenerSustento over months mes1 to mes2 inclusive of año. It uses the
        /// same four sources, signs and final netting per codSustento, and its DevolucionCompra
        /// branch likewise has no GALVEFEN condition.
        /// </summary>
        public DataTable ObtenerSustentoSemestral(int codempresa, int mes1, int mes2, string año)
        {
            DBDatos con = new DBDatos();
            // The temp table is created, filled and dropped inside this one batch, exactly as in
            // ObtenerSustento, so the final SELECT must come before the DROP.
            return con.DatosTabla(" if object_id('tempdb..#ResumenSustento') is not null drop table #ResumenSustento select * into #ResumenSustento from ResumenSustento where 1=0 insert into #ResumenSustento " +   // esto es para que se ubique en 1 tabla local y filtrar datos
                                " SELECT " +
                                " 'codSustento' = compra.codsustento, " +
                                " 'baseNoGraIva' = 0, " +
                                " 'baseImponible' = SUM(compra.exento), " +
                                " 'baseImpGrav' = SUM(compra.tarifaiva + compra.tarifaiva5)," +
                                " 'baseImpExe' = 0," +
                                " 'montoIce' = SUM(Compra.ice), " +
                                " 'montoIva' = SUM(compra.impuesto + compra.impuesto5) " +
                                " from compra where compra.codempresa = " + codempresa + " " +
                                " and  MONTH(compra.fecemis) >= " + mes1 + " and MONTH(compra.fecemis) <= " + mes2 + " and status <> 'ANU' " +
                                " and  YEAR(compra.fecemis) = '" + año + "' and tipodoc <> '99' and GALVEFEN=0" +   // no debe incluir los POS
                                "           group by compra.codsustento " +
                                "union SELECT " +
                                " 'codSustento' = Provision.codsustento, " +
                                " 'baseNoGraIva' = 0, " +
                                " 'baseImponible' = SUM(Provision.exento)," +
                                " 'baseImpGrav' = SUM(Provision.tarifaiva)," +
                                " 'baseImpExe' = 0, " +
                                " 'montoIce' = SUM(Provision.ice), " +
                                " 'montoIva' = SUM(Provision.impuesto) " +
                                " from Provision     " +
                                " where Provision.codempresa = " + codempresa + " " +
                                " and  MONTH(Provision.fecemis) >= " + mes1 + " and MONTH(Provision.fecemis) <= " + mes2 + " and   " +
                                " status <> 'ANU' and  YEAR(Provision.fecemis) = '" + año + "'  " +
                                " and tipodoc <> '99'  " +
                                " and tipodoc<>'04' and GALVEFEN=0 group by Provision.codsustento " +
                                "union SELECT " +
                                " 'codSustento' = Provision.codsustento, " +
                                " 'baseNoGraIva' = 0, " +
                                " 'baseImponible' = -SUM(Provision.exento)," +
                                " 'baseImpGrav' = -SUM(Provision.tarifaiva)," +
                                " 'baseImpExe' = 0, " +
                                " 'montoIce' = -SUM(Provision.ice), " +
                                " 'montoIva' = -SUM(Provision.impuesto) " +
                                " from Provision     " +
                                " where Provision.codempresa = " + codempresa + " " +
                                " and  MONTH(Provision.fecemis) >= " + mes1 + " and MONTH(Provision.fecemis) <= " + mes2 + " and   " +
                                " status <> 'ANU' and  YEAR(Provision.fecemis) = '" + año + "'  " +
                                " and tipodoc <> '99'  " +
                                " and tipodoc='04' and GALVEFEN=0 group by Provision.codsustento " +
                                "union all " +
                                "SELECT " +
                                " 'codSustento' = DevolucionCompra.codsustento, " +
                                " 'baseNoGraIva' = -0, " +
                                " 'baseImponible' = -SUM(DevolucionCompra.exento), " +
                                " 'baseImpGrav' = -SUM(DevolucionCompra.subtotal)," +
                                " 'baseImpExe' = -0, " +
                                " 'montoIce' = -SUM(DevolucionCompra.ice), " +
                                " 'montoIva' = -SUM(DevolucionCompra.impuesto + DevolucionCompra.impuesto5) " +
                                " from DevolucionCompra " +
                                " where DevolucionCompra.codempresa = " + codempresa + " " +
                                " and  MONTH(DevolucionCompra.fecemis) >= " + mes1 + " and MONTH(DevolucionCompra.fecemis) <= " + mes2 + "  and  " +
                                " status <> 'ANU' and  YEAR(DevolucionCompra.fecemis) = '" + año + "' " +
                "                      group by DevolucionCompra.codsustento " +
                                " SELECT codSustento, sum(baseNoGraIva) as baseNoGraIva, sum(baseImponible) as baseImponible, sum(baseImpGrav) as baseImpGrav, " +
                                " sum(baseImpExe) as baseImpExe, sum(montoIce) as montoIce, sum(montoIva) as montoIva FROM #ResumenSustento group by codSustento drop table #ResumenSustento " +
                                "");
        }
        #endregion

    }
}
