/*
 * Reads and writes rows of the Documcp table, which holds supplier-side documents with their type,
 * number, dates, tax totals, balance (saldo) and status. Every method builds SQL text and runs it
 * through a new DBAccess.DBDatos object, so no connection or state is shared between calls. An
 * instance is filled either by a constructor that loads one row or by callers setting properties;
 * Agregar, AgregarConTransaccion, Modificar, AgregarSP, ModificarSP and VincularProveedor_ADEL_SP
 * then send those field values back. The other methods take their inputs as arguments and return a
 * DataTable, a count, a flag or a number from a stored procedure or function.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Linq.Expressions;

namespace Entidades
{
    public class Documcp
    {
        #region Propiedades
        // propiedades privada 
        private string ptipodoc;
        private string pcodproveedor;
        /// <summary>
        /// Together with ptipodoc and pcodempresa, this forms the key that the first constructor
        /// looks up and that Modificar's WHERE clause targets.
        /// </summary>
        private int pnumero;
        private DateTime pfecemis;
        private DateTime pfecvenc;
        /// <summary>
        /// The constructors trim this on load. Agregar writes it, but Modificar leaves the stored
        /// status untouched, so status changes go through ActualizarSaldo or the annul/activate
        /// procedures.
        /// </summary>
        private string pstatus;
        private string ptipodocaso;
        private int pnumerodocaso;
        private string pnumerocontrol;
        private string pnumerodocprov;
        private string pnumerocomp;
        private string pdescripcion;
        private string pcodimp;
        private double ptotalexento;
        private double ptotalimponible;
        private double pporcimp;
        private double ptotalimpuesto;
        private double ptotalneto;
        /// <summary>
        /// Only held in memory. ActualizarSaldo writes the balance straight to the table and does
        /// not update this field.
        /// </summary>
        private double psaldo;
        private string pnumeroplanillaimp;
        private string pnumeroexpedienteimp;
        /// <summary>
        /// Both constructors take this from their codempresa argument, not from the row. When no
        /// row is found it ends up as 0.
        /// </summary>
        private int pcodempresa;
        private string pnroautorizacion;
        private string pcodcorrelativo;


        // propieades publicas que exponenen a las propiedades privadas 
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }

        public string codproveedor
        {
            get { return pcodproveedor; }
            set { pcodproveedor = value; }
        }

        public int numero
        {
            get { return pnumero; }
            set { pnumero = value; }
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

        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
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

        public string numerocontrol
        {
            get { return pnumerocontrol; }
            set { pnumerocontrol = value; }
        }

        public string numerodocprov
        {
            get { return pnumerodocprov; }
            set { pnumerodocprov = value; }
        }

        public string numerocomp
        {
            get { return pnumerocomp; }
            set { pnumerocomp = value; }
        }

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public string codimp
        {
            get { return pcodimp; }
            set { pcodimp = value; }
        }

        public double totalexento
        {
            get { return ptotalexento; }
            set { ptotalexento = value; }
        }

        public double totalimponible
        {
            get { return ptotalimponible; }
            set { ptotalimponible = value; }
        }

        public double totalimpuesto
        {
            get { return ptotalimpuesto; }
            set { ptotalimpuesto = value; }
        }

        public double totalneto
        {
            get { return ptotalneto; }
            set { ptotalneto = value; }
        }

        public double saldo
        {
            get { return psaldo; }
            set { psaldo = value; }
        }
        public double porcimp
        {
            get { return pporcimp; }
            set { pporcimp = value; }
        }

        public string numeroplanillaimp
        {
            get { return pnumeroplanillaimp; }
            set { pnumeroplanillaimp = value; }
        }

        public string numeroexpedienteimp
        {
            get { return pnumeroexpedienteimp; }
            set { pnumeroexpedienteimp = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string nroautorizacion
        {
            get { return pnroautorizacion; }
            set { pnroautorizacion = value; }
        }

        public string codcorrelativo
        {
            get { return pcodcorrelativo; }
            set { pcodcorrelativo = value; }
        }


        #endregion Propiedades

        // escapar comillas de los valores de texto usados en sentencias
        private static string SqlTexto(string valor)
        {
            // Doubles every single quote so text can sit inside a quoted SQL literal; for example
            // a'b becomes a''b. A null value becomes empty text, so later string concatenation
            // never meets null.
            return valor == null ? "" : valor.Replace("'", "''");
        }

        #region Constructor
        //Detalle: Constructor
        public Documcp()
        {
            // aca, dejo el constructor en blanco
        }

        // Constructor mediante parametros
        public Documcp(string tipodoc, int numero, int codempresa)
        {
            //llenar propiedades mediante consulta usando los parametros

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            // Looks a document up by type, number and company. Text goes through SqlTexto, and the
            // integers are rendered with ToString, so they carry no quotes.
            fila = sentencia.RegistroTabla("SELECT tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerodocprov,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codcorrelativo FROM Documcp where tipodoc='" + SqlTexto(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString());

            // A null row means the lookup found nothing. Every field is then reset in the else
            // branch rather than left at its default.
            if (fila != null)
            {
                this.ptipodoc = fila["tipodoc"].ToString();
                this.pcodproveedor = fila["codproveedor"].ToString();
                // Parses the column's text form. A database null would render as empty text and
                // make int.Parse throw, so this relies on the column always holding a value.
                this.pnumero = int.Parse(fila["numero"].ToString());
                // A database null converts to empty text through ToString. That case gets the
                // placeholder date so the DateTime field never stays at its default.
                if (fila["fecemis"].ToString() == "")
                {
                    this.pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfecemis = Convert.ToDateTime(fila["fecemis"].ToString());
                }
                if (fila["fecvenc"].ToString() == "")
                {
                    this.pfecvenc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfecvenc = Convert.ToDateTime(fila["fecvenc"].ToString());
                }
                // Status is trimmed so comparisons with short codes match even when the column
                // pads with trailing spaces.
                this.pstatus = fila["status"].ToString().Trim();
                this.ptipodocaso = fila["tipodocaso"].ToString();
                this.pnumerodocaso = int.Parse(fila["numerodocaso"].ToString());
                this.pnumerocontrol = fila["numerocontrol"].ToString();
                this.pnumerodocprov = fila["numerodocprov"].ToString();
                this.pnumerocomp = fila["numerocomp"].ToString();
                this.pdescripcion = fila["descripcion"].ToString();
                this.pcodimp = fila["codimp"].ToString();
                // The amounts round-trip through text in the current culture: ToString and
                // Double.Parse use the same culture, so a value like 15.75 survives whichever
                // decimal separator the culture uses.
                this.ptotalexento = Double.Parse(fila["totalexento"].ToString());
                this.ptotalimponible = Double.Parse(fila["totalimponible"].ToString());
                this.pporcimp = Double.Parse(fila["porcimp"].ToString());
                this.ptotalimpuesto = Double.Parse(fila["totalimpuesto"].ToString());
                this.ptotalneto = Double.Parse(fila["totalneto"].ToString());
                this.psaldo = Double.Parse(fila["saldo"].ToString());
                this.pnumeroplanillaimp = fila["numeroplanillaimp"].ToString();
                this.pnumeroexpedienteimp = fila["numeroexpedienteimp"].ToString();
                // The company comes from the argument. It matched the WHERE clause anyway, so the
                // value is the same as the row's.
                this.pcodempresa = codempresa;
                this.pnroautorizacion = fila["nroautorizacion"].ToString();
                this.pcodcorrelativo = fila["codcorrelativo"].ToString();
            }
            else //dejar las propiedades vacias
            {
                // No matching row leaves an all-empty document. Callers can detect this through an
                // empty tipodoc or a zero numero.
                this.ptipodoc = "";
                this.pcodproveedor = "";
                this.pnumero = 0;
                this.pfecemis = Convert.ToDateTime("01/01/1901");
                this.pfecvenc = Convert.ToDateTime("01/01/1901");
                this.pstatus = "";
                this.ptipodocaso = "";
                this.pnumerodocaso = 0;
                this.pnumerocontrol = "";
                this.pnumerodocprov = "";
                this.pnumerocomp = "";
                this.pdescripcion = "";
                this.pcodimp = "";
                this.ptotalexento = 0;
                this.ptotalimponible = 0;
                this.pporcimp = 0;
                this.ptotalimpuesto = 0;
                this.ptotalneto = 0;
                this.psaldo = 0;
                this.pcodempresa = 0;
                this.pnumeroplanillaimp = "";
                this.pnumeroexpedienteimp = "";
                this.pnroautorizacion = "";
                this.pcodcorrelativo = "";
            }
        }

        // Constructor con Parametros
        public Documcp(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            //llenar propiedades mediante consulta usando los parametros

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            // Finds the document of a given type that is linked to another document through
            // tipodocaso and numerodocaso within the company. Unlike ExisteRegAsociado, it does
            // not skip annulled rows.
            fila = sentencia.RegistroTabla("SELECT tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerodocprov,numerocontrol,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codcorrelativo FROM Documcp where tipodoc='" + SqlTexto(tipodoc) + "' and tipodocaso='" + SqlTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());

            // The fill and empty logic below mirrors the first constructor field for field, so a
            // change to one column's handling must be made in both places.
            if (fila != null)
            {
                this.ptipodoc = fila["tipodoc"].ToString();
                this.pcodproveedor = fila["codproveedor"].ToString();
                this.pnumero = int.Parse(fila["numero"].ToString());
                if (fila["fecemis"].ToString() == "")
                {
                    this.pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfecemis = Convert.ToDateTime(fila["fecemis"].ToString());
                }
                if (fila["fecvenc"].ToString() == "")
                {
                    this.pfecvenc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    this.pfecvenc = Convert.ToDateTime(fila["fecvenc"].ToString());
                }
                this.pstatus = fila["status"].ToString().Trim();
                this.ptipodocaso = fila["tipodocaso"].ToString();
                this.pnumerodocaso = int.Parse(fila["numerodocaso"].ToString());
                this.pnumerocontrol = fila["numerocontrol"].ToString();
                this.pnumerodocprov = fila["numerodocprov"].ToString();
                this.pnumerocomp = fila["numerocomp"].ToString();
                this.pdescripcion = fila["descripcion"].ToString();
                this.pcodimp = fila["codimp"].ToString();
                this.ptotalexento = Double.Parse(fila["totalexento"].ToString());
                this.ptotalimponible = Double.Parse(fila["totalimponible"].ToString());
                this.pporcimp = Double.Parse(fila["porcimp"].ToString());
                this.ptotalimpuesto = Double.Parse(fila["totalimpuesto"].ToString());
                this.ptotalneto = Double.Parse(fila["totalneto"].ToString());
                this.psaldo = Double.Parse(fila["saldo"].ToString());
                this.pnumeroplanillaimp = fila["numeroplanillaimp"].ToString();
                this.pnumeroexpedienteimp = fila["numeroexpedienteimp"].ToString();
                // As in the other constructor, the company is copied from the argument, not read
                // from the row.
                this.pcodempresa = codempresa;
                this.pnroautorizacion = fila["nroautorizacion"].ToString();
                this.pcodcorrelativo = fila["codcorrelativo"].ToString();
            }
            else //dejar las propiedades vacias
            {
                // With no linked row, the same empty defaults apply as in the first constructor,
                // including a company of 0.
                this.ptipodoc = "";
                this.pcodproveedor = "";
                this.pnumero = 0;
                this.pfecemis = Convert.ToDateTime("01/01/1901");
                this.pfecvenc = Convert.ToDateTime("01/01/1901");
                this.pstatus = "";
                this.ptipodocaso = "";
                this.pnumerodocaso = 0;
                this.pnumerocontrol = "";
                this.pnumerodocprov = "";
                this.pnumerocomp = "";
                this.pdescripcion = "";
                this.pcodimp = "";
                this.ptotalexento = 0;
                this.ptotalimponible = 0;
                this.pporcimp = 0;
                this.ptotalimpuesto = 0;
                this.ptotalneto = 0;
                this.psaldo = 0;
                this.pcodempresa = 0;
                this.pnumeroplanillaimp = "";
                this.pnumeroexpedienteimp = "";
                this.pnroautorizacion = "";
                this.pcodcorrelativo = "";
            }
        }
        #endregion Constructor y Variables

        #region Metodos 
        /// <summary>
        /// Counts all documents of the company. The aggregate always yields exactly one row, so the
        /// row is read without a null check.
        /// </summary>
        public int CantReg(int codempresa)
        {
            //Detalle: Obtiene cantidad de registros que existen de Documentos de la Empresa

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            fila = sentencia.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp where codempresa=" + codempresa.ToString());

            //verificar si hay registro
            return int.Parse(fila["cantreg"].ToString());
        }

        // Obtener posicion
        public void ObtenerPosicion(string tipodoc, int numero, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow linea;
            // A stored procedure works out where a given document falls when the company's list is
            // split into pages of registrospagina rows.
            linea = sentencia.RegistroTabla("exec dbo.spDocumcpUbicacionPaginado " + codempresa.ToString() + ",'" + SqlTexto(tipodoc) + "'," + numero.ToString() + "," + registrospagina.ToString());
            // The procedure's first column is read as the page number and the second as the row
            // within that page, both parsed from text.
            pagina = int.Parse(linea[0].ToString());
            fila = int.Parse(linea[1].ToString());
        }

        //obtener todos 
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Returns every column shown in the grid for the company's documents, sorted by type
            // and then number, so documents of one type stay together.
            return sentencia.DatosTabla("SELECT tipodoc,numero,status,codproveedor,fecemis,fecvenc,tipodocaso,numerodocaso,numerocontrol,numerodocprov,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto, saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codcorrelativo FROM Documcp where  codempresa=" + codempresa.ToString() + " order by tipodoc,numero");
        }
        // Nota debito a otros varios
        public DataTable ObtenerTodosTipoDoc(string tipo, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Lists one document type with display aliases (Proveedor, Fecha, Total, Estado,
            // Guia). Sorting by number descending puts the newest numbers first.
            return sentencia.DatosTabla("select Numero,documcp.codproveedor as Proveedor, fecemis as Fecha, totalneto as Total,Saldo,[status] as Estado,numeroplanillaimp as 'Guia',Descripcion  From Documcp where tipodoc='" + SqlTexto(tipo) + "' and codempresa=" + codempresa.ToString() + " order by numero desc ");
        }
        public DataTable ObtenerDocumentosPendientes(int codpago, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Lists documents that are still payable for payment codpago: matching supplier or
            // empty supplier, a nonzero balance (negative too), not annulled, and not already in
            // that payment's detallePagodocumcp lines.
            return sentencia.DatosTabla("SELECT tipodoc,numero,numerodocprov,  'operacion'=  (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc) ,  saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where (codproveedor= '" + SqlTexto(codproveedor) + "' OR codproveedor= '') and saldo<>0 and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and  numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and  d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 , (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }
        public DataTable ObtenerDocumentosPendientesSP(int codpago, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Hands the same pending-document search to a stored procedure. The argument order in
            // the call is supplier, company, payment, which differs from the method's parameter
            // order.
            return sentencia.DatosTabla("exec spBuscarPagosPendientes '" + SqlTexto(codproveedor) + "'," +  codempresa.ToString() + "," + codpago.ToString() + "  ");
        
        }
        public DataTable ObtenerDocumentosPendientesPlacaTransporte(int codpago, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Same filter as ObtenerDocumentosPendientes, but operacion becomes '-' for PROVI
            // documents whose provision row has type '04'. The column named fecvenc carries a
            // plate-holder name found through TransporteRelacion and detallefactura, or empty text
            // when there is none.
            return sentencia.DatosTabla("SELECT tipodoc,numero,numerodocprov,  'operacion'=(CASE WHEN TIPODOC='PROVI' AND (select tipodoc from provision where codprovision=d.numero and codempresa=" + codempresa.ToString() + ")='04' THEN '-' ELSE  (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc) END),  saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2,  isnull((select top 1 (select (select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) from detallefactura where codempresa=TransporteRelacion.codempresa  and codfactura=TransporteRelacion.codfactura and registro=TransporteRelacion.registro) from TransporteRelacion where codempresa=d.codempresa and codprovision=d.numero),'') as fecvenc from documcp d where (codproveedor= '" + SqlTexto(codproveedor) + "' OR codproveedor= '') and saldo<>0 and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }
        public DataTable ObtenerDocumentosPendientesCajaChica(int codpago, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Like the transport variant, except that the fecvenc column carries the supplier's
            // name. Rows are ordered by supplier code first, then by issue date and operation.
            return sentencia.DatosTabla("SELECT tipodoc,numero,numerodocprov,  'operacion'=(CASE WHEN TIPODOC='PROVI' AND (select tipodoc from provision where codprovision=d.numero and codempresa=" + codempresa.ToString() + ")='04' THEN '-' ELSE  (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc) END),  saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2,  isnull((select nombre from proveedor where codempresa=d.codempresa and codproveedor=d.codproveedor),'') as fecvenc from documcp d where (codproveedor= '" + SqlTexto(codproveedor) + "' OR codproveedor= codproveedor) and saldo<>0 and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by codproveedor,fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }
        public DataTable ObtenerDocumentosPendientesSinFactura(int codpago, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Pending documents for one supplier only (no empty-supplier match), excluding FACT
            // and PROVI types. The other filters and the ordering match
            // ObtenerDocumentosPendientes.
            return sentencia.DatosTabla("SELECT tipodoc,numero,numerodocprov,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,totalneto,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where codproveedor= '" + SqlTexto(codproveedor) + "' and saldo<>0 and  status <> 'ANU' and d.tipodoc<>'FACT' and d.tipodoc<>'PROVI' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= " + codpago.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }


        public DataTable ObtenerPendientesGlobalFACT_PROVI(int codempresa)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();

            // Company-wide list of FACT, PROVI and LIQU documents with a positive balance. A null
            // status counts as not annulled. The inner join drops documents whose supplier has no
            // Proveedor row.
            string query = "SELECT d.codempresa, d.codproveedor, p.nombre AS nombreProveedor, d.tipodoc, d.numero, d.numerodocprov, CONVERT(varchar, CONVERT(date, d.fecemis, 103), 103) AS fecemisFact, d.fecemis AS fecemis2, d.totalneto, d.saldo, CAST(NULL AS datetime) AS fecemisPago, CAST('' AS varchar(5))  AS FormaPago, CAST('' AS varchar(30)) AS Cuenta, CAST('' AS varchar(50)) AS NroDocPago, CAST(0.00 AS decimal(18,2)) AS Monto FROM Documcp d INNER JOIN Proveedor p ON p.codproveedor=d.codproveedor AND p.codempresa=d.codempresa WHERE d.tipodoc IN ('FACT','PROVI','LIQU') AND d.saldo > 0 AND ISNULL(d.status,'') <> 'ANU' AND d.codempresa=" + codempresa.ToString() + " ORDER BY p.nombre, d.fecemis ASC";

            return db.DatosTabla(query);
        }

        public DataTable ObtenerDocumentosPendientesISLR(string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Open FACT documents of one supplier that are not yet in any retention detail whose
            // Retencionp header is not annulled. nrodoc joins serie and nrodoc from the matching
            // compra, and total is exento plus imponible, without tax.
            return sentencia.DatosTabla("SELECT tipodoc,numero,'nrodoc'=(select serie + '-' + nrodoc from compra where codempresa= " + codempresa.ToString() + " and codcompra=d.numero),'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where status='PEN' and codproveedor= '" + SqlTexto(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + " and tipodoc='FACT' and numero not in (select numero from RetencionpDetalle d2 where  d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa and (select [status] from Retencionp where Retencionp.codempresa=d2.codempresa and d2.codRetencion = Retencionp.codRetencion)<>'ANU')   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }

        public DataTable ObtenerDocumentosPendientesISLR2(int codretencion, int codcompra, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Same columns as ObtenerDocumentosPendientesISLR, limited to purchase number
            // codcompra. The document is returned only while retention codretencion is not
            // annulled; it is not excluded for already appearing in a retention.
            return sentencia.DatosTabla("SELECT tipodoc,numero,'nrodoc'=(select serie + '-' + nrodoc from compra where codempresa= " + codempresa.ToString() + " and codcompra=d.numero),'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where status='PEN' and codproveedor= '" + SqlTexto(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + "  and d.numero = " + codcompra.ToString() + " and tipodoc='FACT'  and (select re.status from Retencionp re where re.codempresa=" + codempresa.ToString() + " and re.codRetencion=" + codretencion.ToString() + ")<>'ANU'   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }

        public DataTable ObtenerDocumentosPendientesISLR3(int codretencion, int codcompra, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Same columns again for purchase codcompra, but with no status, balance or retention
            // filter. It returns the FACT row even when it is paid or annulled.
            return sentencia.DatosTabla("SELECT tipodoc,numero,'nrodoc'=(select serie + '-' + nrodoc from compra where codempresa= " + codempresa.ToString() + " and codcompra=d.numero),'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where codproveedor= '" + SqlTexto(codproveedor) + "' and codempresa=" + codempresa.ToString() + "  and d.numero = " + codcompra.ToString() + " and tipodoc='FACT' order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }

        public DataTable ObtenerDocumentosPendientesRIMUN(int codrimun, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Open documents of the supplier that are not yet lines of municipal retention
            // codrimun. numerodocprov is exposed as nrodoc, and total excludes tax.
            return sentencia.DatosTabla("SELECT tipodoc,numero,numerodocprov as nrodoc,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where status='PEN' and codproveedor= '" + SqlTexto(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallerimuncp d2 where d2.codrimun= " + codrimun.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }

        public DataTable ObtenerDocumentosPendientesRIVA(int codriva, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Same rules as the RIMUN list, checked against the detallerivacp lines of codriva. It
            // also returns totalimpuesto as montoiva for the VAT calculation.
            return sentencia.DatosTabla("SELECT tipodoc,numero,numerodocprov as nrodoc,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total, totalimpuesto as montoiva, convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcp d where status='PEN' and codproveedor= '" + SqlTexto(codproveedor) + "' and saldo>0 and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallerivacp d2 where d2.codriva= " + codriva.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
        }


        ////obtener todos paginados
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Pages are computed as (count-1)/size+1 with SQL integer division. For example, 25
            // rows at 10 per page gives 24/10+1=3, 20 rows gives 2, and 0 rows gives -1/10+1=1, so
            // totalpaginas is at least 1.
            fila = sentencia.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM documcp where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(fila["totalpaginas"].ToString());
            // The page contents come from a stored procedure, separate from the count above; both
            // must use the same page size.
            return sentencia.DatosTabla("exec spDocumcppaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        //obtener todos paginados con consulta parametrizada
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // strsql is inserted as-is just before codempresa=, so it must be empty or end with a
            // connector such as "and ". Otherwise the count query will not parse.
            fila = sentencia.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM documcp where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(fila["totalpaginas"].ToString());
            // strsql2 is placed inside one quoted literal for the search procedure, so any quotes
            // inside it must already be doubled by the caller.
            return sentencia.DatosTabla("exec spDocumcppaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        //obtener si existe registro
        public bool ExisteReg(string tipodoc, int numero, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Checks the same key the first constructor loads. Annulled rows count as existing
            // here.
            fila = sentencia.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp where tipodoc='" + SqlTexto(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString());

            //verificar si hay registro
            if (int.Parse(fila["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        // agregar 
        public void Agregar()
        {

            DBAccess.DBDatos Sentencia = new DBAccess.DBDatos();

            String strsql;
            // Writes every field, including status and codempresa. Dates go as eight-digit
            // yyyyMMdd text, and each amount's comma is replaced by a point, so 15,75 from a comma
            // culture reaches SQL as 15.75.
            strsql = "insert into Documcp(tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerocontrol,numerodocprov,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codempresa,codcorrelativo) values ('" + SqlTexto(ptipodoc) + "' , '" + SqlTexto(pcodproveedor) + "' , " + pnumero.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + SqlTexto(pstatus) + "','" + SqlTexto(ptipodocaso) + "'," + pnumerodocaso.ToString() + ", '" + SqlTexto(pnumerocontrol) + "','" + SqlTexto(pnumerodocprov) + "','" + SqlTexto(pnumerocomp) + "','" + SqlTexto(pdescripcion) + "','" + SqlTexto(pcodimp) + "'," + ptotalexento.ToString().Replace(",", ".") + "," + ptotalimponible.ToString().Replace(",", ".") + "," + pporcimp.ToString().Replace(",", ".") + ", " + ptotalimpuesto.ToString().Replace(",", ".") + " , " + ptotalneto.ToString().Replace(",", ".") + " , " + psaldo.ToString().Replace(",", ".") + " , '" + SqlTexto(pnumeroplanillaimp) + "' ,'" + SqlTexto(pnumeroexpedienteimp) + "','" + SqlTexto(pnroautorizacion) + "' , " + pcodempresa.ToString() + ",'" + SqlTexto(pcodcorrelativo) + "')";

            Sentencia.ActualizarTabla(strsql);
        }

        // agregar con trasacciones 
        public void AgregarConTransaccion()
        {

            DBAccess.DBDatos Sentencia = new DBAccess.DBDatos();

            String strsql;
            // Builds the same INSERT as Agregar. The only difference is the DBDatos method that
            // runs it.
            strsql = "insert into Documcp(tipodoc,codproveedor,numero,fecemis,fecvenc,status,tipodocaso,numerodocaso,numerocontrol,numerodocprov,numerocomp,descripcion,codimp,totalexento,totalimponible,porcimp,totalimpuesto,totalneto,saldo,numeroplanillaimp,numeroexpedienteimp,nroautorizacion,codempresa,codcorrelativo) values ('" + SqlTexto(ptipodoc) + "' , '" + SqlTexto(pcodproveedor) + "' , " + pnumero.ToString() + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + SqlTexto(pstatus) + "','" + SqlTexto(ptipodocaso) + "'," + pnumerodocaso.ToString() + ", '" + SqlTexto(pnumerocontrol) + "','" + SqlTexto(pnumerodocprov) + "','" + SqlTexto(pnumerocomp) + "','" + SqlTexto(pdescripcion) + "','" + SqlTexto(pcodimp) + "'," + ptotalexento.ToString().Replace(",",".") + "," + ptotalimponible.ToString().Replace(",",".") + "," + pporcimp.ToString().Replace(",",".") + ", " + ptotalimpuesto.ToString().Replace(",",".") + " , " + ptotalneto.ToString().Replace(",",".") + " , " + psaldo.ToString().Replace(",",".") + " , '" + SqlTexto(pnumeroplanillaimp) + "' ,'" + SqlTexto(pnumeroexpedienteimp) + "','" + SqlTexto(pnroautorizacion) + "' , " + pcodempresa.ToString() + ",'" + SqlTexto(pcodcorrelativo) + "')";

            Sentencia.ActualizarTablaTransaccion(strsql);
        }

        //obtener numero
        public int ObtenerNumero(string tipodoc,int codempresa)
        {
            //Detalle: Obtener Numero del documento

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            // The number comes from spcorreDOCCXP for the type and company, parsed from the first
            // column of the row it returns.
            fila = sentencia.RegistroTabla("exec spcorreDOCCXP '" + SqlTexto(tipodoc) + "'," + codempresa.ToString() + " ");

            return int.Parse(fila[0].ToString());
        }

        //obtener numero
        public int ObtenerNumero_Otros(string tipodoc, int codempresa)
        {
            //Detalle: Obtener Numero del documento

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            // Same as ObtenerNumero, but the number comes from spcorreDOCCXP2.
            fila = sentencia.RegistroTabla("exec spcorreDOCCXP2 '" + SqlTexto(tipodoc) + "'," + codempresa.ToString() + " ");

            return int.Parse(fila[0].ToString());
        }

        // modificar
        public void Modificar()
        {
            //Detalle: Modificar DocumCP
            DBAccess.DBDatos Sentencia = new DBAccess.DBDatos();
            String strsql;
            // Overwrites every column except status, using the key held in the fields. Because the
            // key columns are also set from those fields, this cannot move a row to a new type,
            // number or company.
            strsql = "update Documcp set tipodoc='" + SqlTexto(ptipodoc) + "' , codproveedor='" +  SqlTexto(pcodproveedor) + "',numero=" + pnumero.ToString() + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',tipodocaso='" + SqlTexto(ptipodocaso) + "',numerodocaso=" + pnumerodocaso.ToString() + ", numerocontrol='" + SqlTexto(pnumerocontrol) + "', numerodocprov='" + SqlTexto(pnumerodocprov) + "',numerocomp='" + SqlTexto(pnumerocomp) + "',descripcion='" + SqlTexto(pdescripcion) + "',codimp='" + SqlTexto(pcodimp) + "',totalexento=" + ptotalexento.ToString().Replace(",",".") + ",totalimponible=" + ptotalimponible.ToString().Replace(",",".") + ",porcimp=" + pporcimp.ToString().Replace(",",".") + ", totalimpuesto=" + ptotalimpuesto.ToString().Replace(",",".") + ",totalneto=" + ptotalneto.ToString().Replace(",",".") + ",saldo=" + psaldo.ToString().Replace(",",".") + ",numeroplanillaimp='" + SqlTexto(pnumeroplanillaimp) + "',numeroexpedienteimp='" + SqlTexto(pnumeroexpedienteimp) + "', codempresa=  " + pcodempresa.ToString() + ",nroautorizacion='" + SqlTexto(pnroautorizacion) + "',codcorrelativo='" + SqlTexto(pcodcorrelativo) + "' where tipodoc='" + SqlTexto(ptipodoc) + "' and numero='" + pnumero.ToString() + "' and codempresa=" + pcodempresa.ToString();
            Sentencia.ActualizarTabla(strsql);
        }

        // eliminar
        public void Eliminar(string tipodoc, int numero, int codempresa)
        {
            //Detalle: Eliminar DocumCP

            DBAccess.DBDatos Sentencia = new DBAccess.DBDatos();
            String strsql;
            // Detail lines are deleted before the header, so no DetalleDocumcp rows are left for a
            // document that no longer exists.
            strsql = "Delete DetalleDocumcp where tipodoc='" + SqlTexto(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString();
            Sentencia.ActualizarTabla(strsql);
            strsql = "Delete Documcp where tipodoc='" + SqlTexto(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString();
            Sentencia.ActualizarTabla(strsql);
        }

        public int EstaRepetido(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // The result is whatever the DocumentocxpRepetido function returns for this purchase,
            // type, document number, supplier and company.
            fila = sentencia.RegistroTabla("select dbo.DocumentocxpRepetido(" + codcompra.ToString() + ", '" + SqlTexto(tipo) + "','" + SqlTexto(nrodoc) + "', '" + SqlTexto(codproveedor) + "'," + codempresa.ToString() + ")");
            int status;
            // A missing row is treated as 0; otherwise the function's scalar result is parsed as
            // an int.
            if (fila == null)
            {
                status = 0;
            }
            else
            {
                status = int.Parse(fila[0].ToString());
            }
            return status;
        }

        //Detalle: Obtener si el registro existe en la base
        public int EstaRepetido_10(int codcompra, string tipo, string nrodoc, string codproveedor, int codempresa)
        {

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Identical to EstaRepetido except that it calls DocumentocxpRepetido_10.
            fila = sentencia.RegistroTabla("select dbo.DocumentocxpRepetido_10(" + codcompra.ToString() + ", '" + SqlTexto(tipo) + "','" + SqlTexto(nrodoc) + "', '" + SqlTexto(codproveedor) + "'," + codempresa.ToString() + ")");
            int status;
            if (fila == null)
            {
                status = 0;
            }
            else
            {
                status = int.Parse(fila[0].ToString());
            }
            return status;
        }


        //Detalle: Actualizar Saldo (usado por pagos)
        public void ActualizarSaldo(double saldo, string tipodoc, int numero, int codempresa)
        {

            DBAccess.DBDatos Sentencia = new DBAccess.DBDatos();
            string strsql;
            // The new balance replaces the stored one outright; it is not added to it. The caller
            // must pass the remaining amount after the payment.
            strsql = "update Documcp set saldo=" + saldo.ToString().Replace(",",".") + " where tipodoc='" + SqlTexto(tipodoc) + "' and numero='" + numero.ToString() + "' and codempresa=" + codempresa.ToString();
            Sentencia.ActualizarTabla(strsql);

            // A balance of zero or below also marks the document PAG. A positive balance leaves
            // the status as it is, so a PAG document is not set back by this call.
            if (saldo <= 0)
            {
                strsql = "update documcp set status='PAG' where  tipodoc='" + SqlTexto(tipodoc) + "' and numero='" + numero.ToString() + "' and codempresa=" + codempresa.ToString();
                Sentencia.ActualizarTabla(strsql);
            }
        }


        public string CodigoImpuestoExento()
        {
            //Detalle: Obtener CodImp exento

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            // Returns the exempt tax code as text from a scalar function. This is one of the few
            // calls not scoped by company.
            fila = sentencia.RegistroTabla("select dbo.FCodigoImpuestoExento()");

            return (fila[0].ToString());
        }


        //obtener si existe registro asociado
        public bool ExisteRegAsociado(string tipodocaso, int numerodocaso, int codempresa,string tipodoc)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // True only when a non-annulled document of type tipodoc is linked to the given
            // document, so annulled links do not block creating a new one.
            fila = sentencia.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp where status<>'ANU' and tipodoc='" + SqlTexto(tipodoc) + "' and tipodocaso='" + SqlTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());

            //verificar si hay registro
            if (int.Parse(fila["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }
        public bool ExisteRegAsociado2(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Same check as ExisteRegAsociado but counting annulled rows too.
            fila = sentencia.RegistroTabla("select isnull(count(*),0) as cantreg FROM Documcp where tipodoc='" + SqlTexto(tipodoc) + "' and tipodocaso='" + SqlTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString());

            //verificar si hay registro
            if (int.Parse(fila["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }


        public void AnularDocumcc(string tipodoc, int numerodoc, int codempresa)
        {
            //Detalle: exec dbo.spAnularDocumentocp
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Delegates annulling to spAnularDocumentocp. The returned row is not read, so the
            // procedure's output is ignored.
            fila = sentencia.RegistroTabla("exec dbo.spAnularDocumentocp '" + SqlTexto(tipodoc) + "', " + numerodoc + ", " + codempresa.ToString());
        }
        public void ActivarDocumcc(string tipodoc, int numerodoc, int codempresa)
        {
            //Detalle: exec dbo.spActivarDocumentocp
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Reverse of AnularDocumcc through spActivarDocumentocp. Its result is also ignored.
            fila = sentencia.RegistroTabla("exec dbo.spActivarDocumentocp '" + SqlTexto(tipodoc) + "', " + numerodoc + ", " + codempresa.ToString());
        }

        public void AnularDocumcpAso(string tipodocaso, int numerodocaso, int codempresa,string tipodoc)
        {
            //Detalle: exec dbo.spAnularDocumentocpAso
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // The annul procedure runs only when exactly one non-annulled linked document exists;
            // zero or several skips it. The trailing select 0 makes the batch return a row either
            // way.
            fila = sentencia.RegistroTabla(" if(select isnull(count(*),0) as cantreg FROM Documcp where status<>'ANU' and tipodoc='" + SqlTexto(tipodoc) + "' and tipodocaso='" + SqlTexto(tipodocaso) + "' and numerodocaso=" + numerodocaso.ToString() + " and codempresa=" + codempresa.ToString() + ")= 1 BEGIN exec dbo.spAnularDocumentocpAso '" + SqlTexto(tipodocaso) + "', " + numerodocaso.ToString() + ", " + codempresa.ToString() + ", '" + SqlTexto(tipodoc) + "' END   select 0");
        }
        public void ActivarDocumcpAso(string tipodocaso, int numerodocaso, int codempresa, string tipodoc)
        {
            //Detalle: exec dbo.sActivarDocumentocpAso
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Reactivates the linked document through sActivarDocumentocpAso, with no count guard
            // as used in AnularDocumcpAso.
            fila = sentencia.RegistroTabla("exec dbo.sActivarDocumentocpAso '" + SqlTexto(tipodocaso) + "', " + numerodocaso.ToString() + ", " + codempresa.ToString() + ", '" + SqlTexto(tipodoc) + "' ");
        }

        public void spCrearRetencioncxp(string tipodoc, int coddoc, int codempresa,out string resultado)
        {
            //Detalle: exec dbo.spCrearRetencioncxp
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // resultado receives the first column of the procedure's row as text. Nothing here
            // checks for a missing row before reading it.
            fila = sentencia.RegistroTabla("exec dbo.spCrearRetencioncxp '" + SqlTexto(tipodoc) + "'," + coddoc.ToString() + ", " + codempresa.ToString() + " ");
            resultado = fila[0].ToString();

        }

        public int ObtenerNumeroAdelanto(int codpago, int codempresa)
        {
            //Detalle: Obtener prox Numero 

            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;
            // Looks up the ADEL document created by payment codpago. isnull turns a null numero
            // into 0.
            fila = sentencia.RegistroTabla("select isnull((numero),0) from Documcp where tipodocaso='PAGO' and tipodoc='ADEL' and numerodocaso=" + codpago.ToString() + " and codempresa =" + codempresa.ToString() + " ");

            // No row at all also yields 0, so callers get 0 whether the advance is missing or has
            // no number.
            if(fila == null || fila[0] == null)
            {
                return 0;
            }

            return int.Parse(fila[0].ToString()); 
        }


        /// SP

        /// <summary>
        /// Vincula documento a proveedor usando SP
        /// Retorna (exito, mensaje)
        /// </summary>
        public (bool exito, string mensaje) VincularProveedor_ADEL_SP(string codproveedor)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // Sends this instance's number, company, type and description with the new supplier
            // code. The success flag and message come back unchanged from DBDatos.
            return sentencia.ActualizarProveedor_ADEL_SP(this.pnumero, this.pcodempresa, codproveedor, this.ptipodoc, this.pdescripcion);
        }

        // obtener todos 2 tipos de documentos
        public DataTable ObtenerTodos2Tipo(int codempresa)
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            // The list comes entirely from spObtenerTodosDocumcp for the company.
            return sentencia.DatosTabla("exec spObtenerTodosDocumcp " + codempresa.ToString() + " ");
        }

        // agregar con trasacciones  sp
        public int AgregarSP()
        {
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            DataRow fila;

            // Sends only a subset of fields: type, supplier, an empty third argument, issue date,
            // net total, numerocomp (passed twice), description, control number and company.
            fila = sentencia.RegistroTabla("exec dbo.spCrearDocumcp '" + SqlTexto(ptipodoc) + "' , '" + SqlTexto(pcodproveedor) + "' , '','" + pfecemis.ToString("yyyyMMdd") + "'," + ptotalneto.ToString().Replace(",", ".") + ",'" + SqlTexto(pnumerocomp) + "' , '" + SqlTexto(pdescripcion) + "','" + SqlTexto(pnumerocomp) + "','" + SqlTexto(pnumerocontrol) + "'," + pcodempresa.ToString());

            // The first column of the procedure's row is parsed as the created document's number;
            // pnumero itself is not updated.
            return int.Parse(fila[0].ToString());
        }

        // modificar sp
        public void ModificarSP()
        {
            //Detalle: Modificar DocumCP
            DBAccess.DBDatos sentencia = new DBAccess.DBDatos();
            String instruccion;
            // Mirrors AgregarSP's argument list with pnumero added before the company, so the
            // procedure can find the row to change.
            instruccion =  "exec dbo.spDocumcp_Update '" + SqlTexto(ptipodoc) + "' , '" + SqlTexto(pcodproveedor) + "' , '','" + pfecemis.ToString("yyyyMMdd") + "'," + ptotalneto.ToString().Replace(",", ".") + ",'" + SqlTexto(pnumerocomp) + "' , '" + SqlTexto(pdescripcion) + "','" + SqlTexto(pnumerocomp) + "','" + SqlTexto(pnumerocontrol) + "'," + pnumero.ToString() +  "," + pcodempresa.ToString();
            sentencia.ActualizarTabla(instruccion);
            
        }

        #endregion Metodos
    }
}
