/*
 * Reads and writes several SQL Server tables by building statements as text and passing each one
 * to a new DBDatos. ArticuloProv3 rows are scoped by codempresa, usuario and pc: Agregar stores
 * the current property values under that combination, ObtenerTodos reads them back through
 * spArticuloCostoPr, and Eliminar clears all of them. Many other methods work on ArticuloProv4
 * rows keyed by codempresa plus ClaveAac, documento or ruc. They insert through DBDatos helpers,
 * update the bloquear and account columns, delete, or list rows with their text dates converted.
 * Every string placed inside SQL text here first goes through Texto.
 */
using System;
using System.Globalization;
using System.Linq;

using DBAccess;
using System.Data;
using ClosedXML.Excel;
namespace Entidades
{
    public class ArticuloProv3
    {
        #region DECLARACION ENTIMADA ANTIGUAS

     
        /// <summary>
        /// Backing fields for the public properties. Agregar reads these fields directly when it
        /// builds the insert, so whatever was last set is what gets stored.
        /// </summary>
        private string pcodarticulo;
        private string pcodarticulo2;
        private string pnombre;
        private double pcantidad;
        private double pcosto;
        private double pdescuento;
        private string ptarifa;
        private double pcostoSinImpuesto;
        private int pcodempresa;

        #endregion



        #region CAMPOS

        
        /// <summary>
        /// Representa la propiedad codarticulo
        /// </summary>
        public string codarticulo
        {
            set { pcodarticulo = value; }
            get { return pcodarticulo; }

        }
        /// <summary>
        /// Representa la propiedad codarticulo2
        /// </summary>
        public string codarticulo2
        {
            set { pcodarticulo2 = value; }
            get { return pcodarticulo2; }

        }

        /// <summary>
        /// Representa el Nombre
        /// </summary>
        public string nombre
        {

            set { pnombre = value; }
            get { return pnombre; }
        }
        /// <summary>
        /// Representa la propiedad cantidad
        /// </summary>
        public double cantidad
        {
            set { pcantidad = value; }
            get { return pcantidad; }

        }
        /// <summary>
        /// Representa la propiedad costo
        /// </summary>
        public double costo
        {
            set { pcosto = value; }
            get { return pcosto; }

        }
        /// <summary>
        /// Representa la propiedad descuento
        /// </summary>
        public double descuento
        {
            set { pdescuento = value; }
            get { return pdescuento; }

        }


        /// <summary>
        /// Representa la propiedad ptarifa
        /// </summary>
        public string tarifa
        {
            set { ptarifa = value; }
            get { return ptarifa; }

        }
        /// <summary>
        /// Representa el costoSinImpuesto
        /// </summary>
        public double costoSinImpuesto
        {

            set { pcostoSinImpuesto = value; }
            get { return pcostoSinImpuesto; }
        }
        /// <summary>
        /// Representa el codempresa
        /// </summary>
        public int codempresa
        {

            set { pcodempresa = value; }
            get { return pcodempresa; }
        }
        #endregion

        /// <summary>
        /// Escapa las comillas simples de un valor de texto para la sentencia SQL
        /// </summary>
        private static string Texto(string valor)
        {
            // Doubling each single quote keeps the value inside its SQL literal, for example a'b
            // becomes a''b. A null result concatenates as an empty string, so a null property ends
            // up stored as ''.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Agrega un registro a la tabla ArticuloProv3
        /// </summary>
        public void Agregar(string pc,string usuario)
        {
            //Definir un objeto para acceso al a capa de datos
            DBDatos db = new DBDatos();
            // Numbers are written with the invariant culture, so the decimal separator is always a
            // dot and the value list keeps one column per value.
            string sql = "insert into ArticuloProv3(codarticulo,codarticulo2,nombre,cantidad,costo,descuento,tarifa,costoSinImpuesto,codempresa,usuario,pc) " +
            "values('" + Texto(pcodarticulo) + "','" + Texto(pcodarticulo2) + "','" + Texto(pnombre) + "'," + pcantidad.ToString(CultureInfo.InvariantCulture) + "," + pcosto.ToString(CultureInfo.InvariantCulture) + "," + pdescuento.ToString(CultureInfo.InvariantCulture) + ",'" +
            Texto(ptarifa) + "'," + pcostoSinImpuesto.ToString(CultureInfo.InvariantCulture) + "," + pcodempresa.ToString() + ",'" + Texto(usuario) + "','" + Texto(pc) + "')";
            // The row carries usuario and pc alongside codempresa. Eliminar and ObtenerTodos later
            // select rows by those same three values, so they must match exactly for the rows to
            // be found again.
            db.ActualizarTabla(sql);
        }

        /// <summary>
        /// Borra un registro en la tabla ArticuloProv3, Codempresa
        /// </summary>
        public void Eliminar(string pc,string usuario, int codempresa)
        {
            //Definir un objeto para acceso al a capa de datos
            DBDatos db = new DBDatos();
            // Removes every ArticuloProv3 row for this codempresa, usuario and pc combination, not
            // a single article. When no rows match, nothing changes.
            string sql = "Delete ArticuloProv3 where codempresa=" + codempresa.ToString() + " and usuario = '" + Texto(usuario) + "' and pc = '"+ Texto(pc)+"'";
            db.ActualizarTabla(sql);
        }

        public DataTable ObtenerTodos(string pc,string usuario, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Arguments reach spArticuloCostoPr in the order usuario, pc, codempresa, which
            // reverses the order of this method's first two parameters. Swapping them would query
            // a different scope.
            DataTable tabla = db.DatosTabla("exec spArticuloCostoPr '"+Texto(usuario)+"','"+Texto(pc)+"',"+ codempresa.ToString());
            return tabla;
        }

        public DataTable ObtenerArticuloParametrizado_ConDatos(int codempresa)
        {
            DBDatos db = new DBDatos();
            // Returns the company's ArticuloParametrizado row, with codmedida and nropieza looked
            // up in articulo for both articuloCero and articuloIVA. Each lookup is a correlated
            // subquery on the same codempresa, so an article code that is missing from articulo
            // gives NULL in those columns instead of dropping the row.
            DataTable tabla = db.DatosTabla("SELECT articuloCero,(select codmedida from articulo where codarticulo=articuloCero and codempresa=ArticuloParametrizado.codempresa) as medidaCero,(select nropieza from articulo where codarticulo=articuloCero and codempresa=ArticuloParametrizado.codempresa) as ubicacionCero,articuloIVA ,(select codmedida from articulo where codarticulo=articuloIVA and codempresa=ArticuloParametrizado.codempresa) as medidaIva ,(select nropieza from articulo where codarticulo=articuloIVA and codempresa=ArticuloParametrizado.codempresa) as ubicacionIva  FROM ArticuloParametrizado where codempresa=" + codempresa.ToString());
            return tabla;
        }

        public void AgregarProv4(string comprobante, string Documento, string Ruc, string Emisor, string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa, string Factura,string xml,double IVA,int bloquear )
        { //Definir un objeto para acceso al a capa de datos


            DBDatos obj = new DBDatos();
            // Hands the whole insert to DBDatos.AgregarXML. Unlike the other Agregar variants, no
            // result or message comes back to the caller.
            obj.AgregarXML(comprobante, Documento, Ruc, Emisor, FechaEmi, FechaAut, ClaveAac, Receptor, Total, codempresa,Factura, xml,IVA, bloquear);
        }

        public void AgregarProv4Motivo(string comprobante, string Documento, string Ruc, string Emisor, string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa, string Factura, string xml, double IVA, int bloquear, out int resultado, out string mensaje)
        { //Definir un objeto para acceso al a capa de datos
            DBDatos obj = new DBDatos();
            var v = obj.AgregarXMLMotivo(comprobante, Documento, Ruc, Emisor, FechaEmi, FechaAut, ClaveAac, Receptor, Total, codempresa, Factura, xml, IVA, bloquear);
            // AgregarXMLMotivo returns a pair: its first item is copied to resultado and its
            // second to mensaje.
            resultado = v.Item1;
            mensaje = v.Item2;
        }

        public void AgregarRetencionProv4(string comprobante, string Documento, string Ruc, string Emisor, string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa, string Factura, string xml, double IVA, int bloquear, out int resultado, out string mensaje)
        { //Definir un objeto para acceso al a capa de datos
            DBDatos obj = new DBDatos();
            // Unpacks the result the same way as AgregarProv4Motivo, but the call goes to
            // DBDatos.AgregarRetencionProv4.
            var v = obj.AgregarRetencionProv4(comprobante, Documento, Ruc, Emisor, FechaEmi, FechaAut, ClaveAac, Receptor, Total, codempresa, Factura, xml, IVA, bloquear);
            resultado = v.Item1;
            mensaje = v.Item2;
        }

        public void AgregarProv5(string comprobante, string Documento, string Ruc, string Emisor, string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa, string Factura, string xml, double IVA, double IVA5, double baseIVA15, double baseIVA5, double baseIVACero, double baseIVA14, double baseIVA13, double baseIVA8, double ICE, double baseICE, out int resultado, out string mensaje)
        { //Definir un objeto para acceso al a capa de datos


            DBDatos obj = new DBDatos();
            // The tax amounts and bases are passed by position, and they are all doubles. Swapping
            // two of them still compiles but sends the values to the wrong slots.
            var v=obj.AgregarXMl5(comprobante, Documento, Ruc, Emisor, FechaEmi, FechaAut, ClaveAac, Receptor, Total, codempresa, Factura, xml, IVA, IVA5, baseIVA15, baseIVA5, baseIVACero, baseIVA14, baseIVA13, baseIVA8, ICE, baseICE);
            resultado = v.Item1;
            mensaje = v.Item2;
        }

        public void AgregarProvEMI(string comprobante, string Documento, string Ruc, string Emisor, string FechaEmi, string FechaAut, string ClaveAac, string Receptor, double Total, int codempresa, string Factura, string xml, double IVA, double IVA5, double baseIVA15, double baseIVA5, double baseIVACero, double baseIVA14, double baseIVA13, double baseIVA8, double ICE, double baseICE, out int resultado, out string mensaje)
        { //Definir un objeto para acceso al a capa de datos


            DBDatos obj = new DBDatos();
            // Takes the same arguments as AgregarProv5 but sends them to DBDatos.AgregarXMlEmi.
            // The out values are unpacked the same way.
            var v= obj.AgregarXMlEmi(comprobante, Documento, Ruc, Emisor, FechaEmi, FechaAut, ClaveAac, Receptor, Total, codempresa, Factura, xml, IVA, IVA5, baseIVA15, baseIVA5, baseIVACero, baseIVA14, baseIVA13, baseIVA8, ICE, baseICE);
            resultado = v.Item1;
            mensaje = v.Item2;
        }

        public void AgregarArticuloParametrizado(string articuloCero, string articuloIVA, string articuloAux1, string articuloAux2, int codempresa)
        { //Definir un objeto para acceso al a capa de datos
            DBDatos db = new DBDatos();
            // One statement inserts or updates by company. When ArticuloParametrizado has no row
            // for codempresa, it inserts one; otherwise it updates every row for that codempresa
            // with the four codes.
            string sql = " if (select count(*) from ArticuloParametrizado where codempresa=" + codempresa.ToString() + ") = 0 " +

                         " insert into ArticuloParametrizado (articuloCero,articuloIVA,articuloAux1,articuloAux2,codempresa) values " +
                         " ('" + Texto(articuloCero) + "','" + Texto(articuloIVA) + "','" + Texto(articuloAux1) + "','" + Texto(articuloAux2) + "'," + codempresa.ToString() + ") else " +
                         
                         " update ArticuloParametrizado set articuloCero='" + Texto(articuloCero) + "',articuloIVA='" + Texto(articuloIVA) + "',articuloAux1='" + Texto(articuloAux1) + "',articuloAux2='" + Texto(articuloAux2) + "' where codempresa= " + codempresa.ToString() + " ";
                         
            
            db.ActualizarTabla(sql);
        }

        public void Bloquear( int bloqueo, string clave, int codempresa)
        { //Definir un objeto para acceso al a capa de datos

       
            DBDatos db = new DBDatos();
            // Sets bloquear on the ArticuloProv4 rows that match codempresa and ClaveAac.
            // DeleteProv4All only removes rows whose bloquear is 0, so a nonzero value set here
            // keeps the document out of that bulk delete.
            string sql = " update articuloprov4 set bloquear=" + bloqueo.ToString() + " where codempresa= " + codempresa.ToString() + " and ClaveAac='" + Texto(clave) +"'";
                     
            db.ActualizarTabla(sql);
        }

        public void CargarCuentas(string clave,string cuenta,string cuenta2,string cuenta3,string centro, int codempresa)
        { //Definir un objeto para acceso al a capa de datos


            DBDatos db = new DBDatos();
            // Writes the four account fields on the rows for this ClaveAac. ObtenerProv_Compras
            // returns them as Cuenta, Cuenta2, Cuenta3 and Centro.
            string sql = " update articuloprov4 set cuenta1='"+Texto(cuenta)+"', cuenta2='"+Texto(cuenta2)+"', cuenta3='"+Texto(cuenta3)+"', centros='"+Texto(centro)+"' where codempresa= " + codempresa.ToString() + " and ClaveAac='" + Texto(clave) + "'";

            db.ActualizarTabla(sql);
        }

        public DataTable ObtenerArticuloParametrizado(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable tabla = db.DatosTabla("SELECT articuloCero,articuloIVA,articuloAux1,articuloAux2,codempresa FROM ArticuloParametrizado where codempresa=" + codempresa.ToString());
            return tabla;
        }

        public DataTable RevisarEstadoFactura(string ClaveAac,int codempresa)
        {
            DBDatos db = new DBDatos();
            // Yields an empty table when no ArticuloProv4 row matches; otherwise it returns the
            // bloquear value of each matching row.
            DataTable tabla = db.DatosTabla("SELECT bloquear FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and ClaveAac='" + Texto(ClaveAac) + "'");
            return tabla;
        }


        public DataTable Cuentas(string ClaveAac, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataTable tabla = db.DatosTabla("SELECT bloquear FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and ClaveAac='" + Texto(ClaveAac) + "'");
            return tabla;
        }


        public void DeleteProv4(string Documento, int codempresa)
        {
            DBDatos db = new DBDatos();
            string sql = "delete ArticuloProv4 where documento='" + Texto(Documento) + "' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(sql);
        }

        public void DeleteProv4All(int codempresa, string comprobante, int mes, int año)
        {
            DBDatos db = new DBDatos();
            // FechaEmi is text that ends in mm/yyyy. RIGHT(FechaEmi,7) keeps mm/yyyy, LEFT of that
            // keeps mm, and RIGHT(FechaEmi,4) keeps the year. SQL Server turns text such as '03'
            // into 3 when comparing it with a number, so mes 3 matches. Only rows with bloquear=0
            // are removed.
            string sql = "delete ArticuloProv4 where codempresa=" + codempresa.ToString()+ " and comprobante = '"+Texto(comprobante)+"' and left(RIGHT(FechaEmi,7),2) = " + mes.ToString() +
                " and RIGHT(FechaEmi,4) = " + año.ToString() + " and bloquear=0";
            db.ActualizarTabla(sql);
        }


        public void Delete(int codempresa, string documento,  string ruc)
        {
            DBDatos db = new DBDatos();
            // Narrower than DeleteProv4, because the ruc must match as well as documento.
            string sql = "delete ArticuloProv4 where codempresa=" + codempresa.ToString() + " and documento = '" + Texto(documento) + "' and ruc = '" + Texto(ruc) + "' ";
            db.ActualizarTabla(sql);
        }

        public void EliminarFactura(string factura,int codempresa)
        {
            DBDatos db = new DBDatos();
            string sql = "Delete ArticuloProv4 where documento='" + Texto(factura)+"' and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(sql);
        }

        public void ActualizayElimina(int codempresa)
        {
            DBDatos db = new DBDatos();
            // A cursor walks every ArticuloProv4 row of the company. A row is deleted when exactly
            // one provision, or exactly one compra, has serie+'-'+nrodoc equal to its documento
            // and a supplier whose ruc equals its ruc; for example, documento 001-123 matches
            // serie 001 with nrodoc 123. A count of 0, or of 2 or more, keeps the row. The fetch
            // at the end of the loop is what moves the cursor forward; without it the loop would
            // never end.
            string sql = "declare" +
                    " @codempresa int =" + codempresa.ToString() +
                    ",@documento varchar(20)" +
                    ",@ruc varchar(20) " +
                    "declare ventas cursor for " +
                    " select documento, ruc" +
                    " from ArticuloProv4 " +
                    " where codempresa = @codempresa" +
                    " open " +
                    " ventas fetch ventas into @documento, @ruc" +
                    " while (@@FETCH_STATUS = 0)" +
                    " begin" +
                    "    if (select count(*)" +
                    " from provision" +
                    " where codempresa = @codempresa" +
                    " and serie+'-' + nrodoc = @documento" +
                    " and(select ruc from proveedor where codempresa = @codempresa and codproveedor = provision.codproveedor) =" +
                    " @ruc)= 1" +
                    "        delete articuloprov4" +
                    " where codempresa = @codempresa" +
                    " and documento = @documento" +
                    " and ruc = @ruc" +

                    "    if (select count(*)" +
                    " from compra" +
                    "    where codempresa = @codempresa" +
                    " and serie+'-' + nrodoc = @documento" +
                    " and(select ruc from proveedor where codempresa = @codempresa and codproveedor = compra.codproveedor) =" +
                    " @ruc)= 1" +
                    "        delete articuloprov4" +
                    " where codempresa = @codempresa" +
                    " and documento = @documento" +
                    " and ruc = @ruc" +

                    "    fetch ventas into @documento, @ruc" +
                    " end" +
                    " close ventas" +
                    " deallocate ventas" +
                    " select 'ss'";


            db.ActualizarTabla(sql);
        }

        
        public DataTable ObtenerProv4(int codempresa, string comprobante)
        {
            DBDatos db = new DBDatos();
            // FechaEmi and FechaAut are stored as text and converted with style 103 (dd/mm/yyyy).
            // TRY_CONVERT gives NULL instead of an error when the text does not parse. The empty
            // 'Tipo Emi' column and the ClaveAac copy named autorizacion only shape the columns of
            // the table.
            DataTable tabla = db.DatosTabla("SELECT Comprobante,Documento,Ruc,Emisor,TRY_CONVERT(DATE, FechaEmi, 103) as FechaEmi," +
                " TRY_CONVERT(DATE, FechaAut, 103) as FechaAut,'' as 'Tipo Emi',ClaveAac, ClaveAac as autorizacion,Receptor,Total" +
                " FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and comprobante = '"+Texto(comprobante)+"' order by documento asc ");
            return tabla;
        }

        public DataTable ObtenerProv5(int codempresa, string comprobante)
        {
            DBDatos db = new DBDatos();
            // Adds the tax amounts and bases to the ObtenerProv4 columns, plus four account
            // columns that always come back empty.
            DataTable tabla = db.DatosTabla("SELECT Comprobante,Documento,Ruc,Emisor,TRY_CONVERT(DATE, FechaEmi, 103) as FechaEmi, "+
                " TRY_CONVERT(DATE, FechaAut, 103) as FechaAut,'' as 'Tipo Emi',ClaveAac, ClaveAac as autorizacion,Receptor,Total,IVA,IVA5,"+
                "base0,base15,base5,base14,base8,base13,ICE,BaseICE,'' as  Cuenta,'' as  Cuenta2,'' as  Cuenta3,'' as  Centro" +
                " FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and comprobante = '" + Texto(comprobante) + "' order by documento asc ");
            return tabla;
        }

        public DataTable ObtenerProv_Compras(int codempresa, string comprobante)
        {
            DBDatos db = new DBDatos();
            // Unlike ObtenerProv5, this returns the stored account fields, the bloquear flag as
            // Bloqueado, and the XML. It also leaves out rows whose oculto is not 0.
            DataTable tabla = db.DatosTabla("SELECT Comprobante,Documento,Ruc,Emisor,TRY_CONVERT(DATE, FechaEmi, 103) as FechaEmi, " +
                " TRY_CONVERT(DATE, FechaAut, 103) as FechaAut,'' as 'Tipo Emi',ClaveAac, ClaveAac as autorizacion,Receptor,Total,IVA,IVA5," +
                " base0,base15,base5,base14,base8,base13,ICE,BaseICE,cuenta1 as  Cuenta, Cuenta2,  Cuenta3,centros as  Centro, Bloquear as Bloqueado,XML" +
                " FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and comprobante = '" + Texto(comprobante) + "' and oculto=0  order by documento asc ");
            return tabla;
        }


        public DataTable ObtenerProv_Compras_ConUltimaCuenta(int codempresa, string comprobante)
        {
            DBDatos db = new DBDatos();
            // For each row, OUTER APPLY finds the Provision with the highest codprovision for the
            // supplier whose ruc equals the row's Ruc, and takes codcuenta from its
            // DetalleProvision line with registro=1. ISNULL(NULLIF(...)) then falls back to
            // cuenta1: no provision gives NULL, and an empty codcuenta is turned into NULL, so
            // both cases show cuenta1. The a.Ruc<>'' test stops rows with an empty Ruc from
            // matching suppliers whose ruc is also empty.
            DataTable tabla = db.DatosTabla("SELECT a.Comprobante,a.Documento,a.Ruc,a.Emisor,TRY_CONVERT(DATE, a.FechaEmi, 103) as FechaEmi, " +
                " TRY_CONVERT(DATE, a.FechaAut, 103) as FechaAut,'' as 'Tipo Emi',a.ClaveAac, a.ClaveAac as autorizacion,a.Receptor,a.Total,a.IVA,a.IVA5," +
                " a.base0,a.base15,a.base5,a.base14,a.base8,a.base13,a.ICE,a.BaseICE," +
                " ISNULL(NULLIF(uc.codcuenta,''), a.cuenta1) as Cuenta, a.Cuenta2, a.Cuenta3, a.centros as Centro, a.Bloquear as Bloqueado, a.XML" +
                " FROM ArticuloProv4 a" +
                " OUTER APPLY (SELECT TOP 1 dp.codcuenta FROM Provision p" +
                "   INNER JOIN DetalleProvision dp ON dp.codprovision=p.codprovision AND dp.codempresa=p.codempresa AND dp.registro=1" +
                "   WHERE p.codempresa=a.codempresa" +
                "     AND p.codproveedor=(SELECT TOP 1 pr.codproveedor FROM Proveedor pr WHERE pr.codempresa=a.codempresa AND pr.ruc=a.Ruc AND a.Ruc<>'')" +
                "   ORDER BY p.codprovision DESC) uc" +
                " WHERE a.codempresa=" + codempresa.ToString() + " and a.comprobante = '" + Texto(comprobante) + "' and a.oculto=0  order by a.Documento asc ");
            return tabla;
        }

        public DataTable ObtenerProv_Compras_PorRangoFechas(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            DBDatos db = new DBDatos();
            // Both bounds are written as yyyy-MM-dd and both are inclusive; only the date part of
            // fechaDesde and fechaHasta is used. A FechaEmi that fails conversion becomes NULL,
            // which fails both comparisons, so such rows are left out.
            DataTable tabla = db.DatosTabla("SELECT Comprobante,Documento,Ruc,Emisor,TRY_CONVERT(DATE, FechaEmi, 103) as FechaEmi, " +
                " TRY_CONVERT(DATE, FechaAut, 103) as FechaAut,'' as 'Tipo Emi',ClaveAac, ClaveAac as autorizacion,Receptor,Total,IVA,IVA5," +
                " base0,base15,base5,base14,base8,base13,ICE,BaseICE,cuenta1 as Cuenta, Cuenta2, Cuenta3,centros as Centro, Bloquear as Bloqueado,XML" +
                " FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and comprobante = '" + Texto(comprobante) + "' and oculto=0 " +
                " and TRY_CONVERT(DATE, FechaEmi, 103) >= '" + fechaDesde.ToString("yyyy-MM-dd") + "' and TRY_CONVERT(DATE, FechaEmi, 103) <= '" + fechaHasta.ToString("yyyy-MM-dd") + "' " +
                " order by documento asc ");
            return tabla;
        }

        public DataTable ObtenerProv4_PorRangoFechas(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            DBDatos db = new DBDatos();
            // Uses the same date filter as ObtenerProv_Compras_PorRangoFechas, but with the
            // ObtenerProv4 columns and without the oculto condition.
            DataTable tabla = db.DatosTabla("SELECT Comprobante,Documento,Ruc,Emisor,TRY_CONVERT(DATE, FechaEmi, 103) as FechaEmi," +
                " TRY_CONVERT(DATE, FechaAut, 103) as FechaAut,'' as 'Tipo Emi',ClaveAac, ClaveAac as autorizacion,Receptor,Total" +
                " FROM ArticuloProv4 where codempresa=" + codempresa.ToString() + " and comprobante = '" + Texto(comprobante) + "'" +
                " and TRY_CONVERT(DATE, FechaEmi, 103) >= '" + fechaDesde.ToString("yyyy-MM-dd") + "' and TRY_CONVERT(DATE, FechaEmi, 103) <= '" + fechaHasta.ToString("yyyy-MM-dd") + "' " +
                " order by documento asc ");
            return tabla;
        }
        public string ObtenerNombre(string ruc)
        {
            DBDatos db = new DBDatos();
            // There is no codempresa filter, so the search covers every company, and empty Emisor
            // values are ignored. The string "0" is returned when no row is found.
            DataRow reg = db.RegistroTabla("select top 1 Emisor from ArticuloProv4 where ruc='" + Texto(ruc) + "'  and Emisor<>''");
            if (reg == null)
                return "0";
            return reg[0].ToString();
        }


        public DataTable ObtenerSimilares(int codempresa)
        {
            DBDatos db = new DBDatos();
            // Pairs each article of the company with the ArticuloProv3 rows whose codarticulo
            // equals the article's code or its codigobarra. It keeps only articles that appear in
            // none of the columns codarticulo2 to codarticulo11 of ArticuloH for the same company.
            DataTable tabla = db.DatosTabla("select ar.codarticulo as Codigo,ar.nombre as Nombre,ho.codarticulo as oCodigo,ho.nombre as oNombre " +
                                            "from articulo ar, ArticuloProv3 ho where ar.codempresa=ho.codempresa " +
                                            "and (ar.codarticulo=ho.codarticulo or ar.codigobarra=ho.codarticulo) and ar.codempresa=" + codempresa.ToString() +
                                            " and  (select count(*) from ArticuloH h where " +
                                            "(ar.codarticulo = h.codarticulo2 or ar.codarticulo = h.codarticulo3 or ar.codarticulo = h.codarticulo4 or ar.codarticulo = h.codarticulo5 " +
                                            "or ar.codarticulo = h.codarticulo6 or ar.codarticulo = h.codarticulo7 or ar.codarticulo = h.codarticulo8 or " +
                                            "ar.codarticulo = h.codarticulo9 or ar.codarticulo = h.codarticulo10 or ar.codarticulo = h.codarticulo11) and ar.codempresa=h.codempresa)=0 ");
            return tabla;
        }


        public string ObtenerXML(string ClaveAac, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Returns the stored xml text, or "0" when no row matches codempresa and ClaveAac.
            DataRow reg = db.RegistroTabla("select xml from articuloprov4 where codempresa=" + codempresa.ToString()+" and ClaveAac='" + Texto(ClaveAac)+"' ");
            if (reg == null)
                return "0";
            return reg[0].ToString();
        }

        public DataTable ObtenerRetencion(string factura,string tipoRetencion, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Lists ClaveAac and documento for the ArticuloProv4 rows whose comprobante equals
            // tipoRetencion and whose factura equals the given value.
            DataTable tabla = db.DatosTabla("select ClaveAac,documento from ArticuloProv4 where codempresa=" + codempresa.ToString()+ " and comprobante ='" + Texto(tipoRetencion) + "' and factura='"+Texto(factura)+"'");
            return tabla;
        }
    }
}
