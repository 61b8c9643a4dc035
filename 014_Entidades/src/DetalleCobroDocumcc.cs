/*
 * Reads and writes the lines of a payment record ("cobro") that apply amounts to receivable
 * documents, stored in table detallecobrodocumcc. Each call builds a SQL string and hands it to a
 * new DBDatos: RegistroTabla for a single row, DatosTabla for a table, and ActualizarTabla or
 * ActualizarTablaTransaccion for writes. Text values pass through Sql, which doubles single
 * quotes, before they are placed inside quoted literals. Callers fill the properties, or load them
 * through a constructor, before calling Agregar, AgregarConTransaccion or Modificar. Agregar first
 * calls ValidarMismoCliente, so a line whose document belongs to another customer is rejected
 * before anything is inserted.
 */
using System;
using System.Data;
using DBAccess;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class DetalleCobroDocumcc
    {
        //atributos
        private int pregistro;
        /// <summary>
        /// Together with pregistro and pcodempresa, this forms the key that Modificar uses to find
        /// its row and the first constructor uses to load one.
        /// </summary>
        private int pcodcobro;
        private string ptipodoc;
        private string pnumerodoc;
        private int pnumero;
        /// <summary>
        /// Written to SQL by the insert and update statements, with any comma in its text turned
        /// into a decimal point.
        /// </summary>
        private double pmontoabono;
        private int pcodempresa;
        /// <summary>
        /// Only the first constructor reads this column, and only the insert statements write it;
        /// Modificar leaves it unchanged.
        /// </summary>
        private string psucursal;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }
        public int codcobro
        {
            get { return pcodcobro; }
            set { pcodcobro = value; }
        }
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        public string numerodoc
        {
            get { return pnumerodoc; }
            set { pnumerodoc = value; }
        }
        public int numero
        {
            get { return pnumero; }
            set { pnumero = value; }
        }
        public double montoabono
        {
            get { return pmontoabono; }
            set { pmontoabono = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public string sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }
        //metodos
        private static string Sql(string valor)
        {
            // Maps null to an empty string and doubles each single quote, so O'Brien becomes
            // O''Brien inside the quoted SQL literal.
            return valor == null ? "" : valor.Replace("'", "''");
        }
        public DetalleCobroDocumcc()
        {

        }
        public DetalleCobroDocumcc(int registro, int codcobro, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Loads one line by its full key of line number, cobro and company.
            DataRow row = db.RegistroTabla("SELECT codcobro,registro,tipodoc,numerodoc,numero,montoabono,sucursal FROM detallecobrodocumcc where registro=" + registro.ToString() + "  and codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString());

            if (row != null)
            {
                pcodcobro = int.Parse(row["codcobro"].ToString());
                pregistro = int.Parse(row["registro"].ToString());
                ptipodoc = row["tipodoc"].ToString();
                pnumerodoc = row["numerodoc"].ToString();
                pnumero = int.Parse(row["numero"].ToString());
                pmontoabono = double.Parse(row["montoabono"].ToString());
                // Copied from the argument, because the select does not return codempresa.
                pcodempresa = codempresa;
                psucursal = row["sucursal"].ToString();
            }
            else
            {
                // When no row is found, codes are zeroed and texts emptied, and codempresa becomes
                // 0 rather than the value passed in.
                pcodcobro = 0;
                ptipodoc = "";
                pnumerodoc = "";
                pnumero = 0;
                pmontoabono = 0;
                pcodempresa = 0;
                psucursal = "";
            }
        }
        public DetalleCobroDocumcc(string tipodoc, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Finds a line by the document it pays rather than by its key. The select has no
            // sucursal column, so psucursal stays null after this constructor.
            DataRow row = db.RegistroTabla("SELECT codcobro,registro,tipodoc,numerodoc,numero,montoabono FROM detallecobrodocumcc where tipodoc='" + Sql(tipodoc) + "'  and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString());

            if (row != null)
            {
                pcodcobro = int.Parse(row["codcobro"].ToString());
                pregistro = int.Parse(row["registro"].ToString());
                ptipodoc = row["tipodoc"].ToString();
                pnumerodoc = row["numerodoc"].ToString();
                pnumero = int.Parse(row["numero"].ToString());
                pmontoabono = double.Parse(row["montoabono"].ToString());
                pcodempresa = codempresa;
            }
            else
            {
                pcodcobro = 0;
                ptipodoc = "";
                pnumerodoc = "";
                pnumero = 0;
                pmontoabono = 0;
                pcodempresa = 0;
            }
        }

        public int CantReg(int codcobro, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Counts the lines of one cobro in one company, and returns 0 when there are none.
            return int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobrodocumcc where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codcobro, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Every column after montoabono comes from a correlated subquery keyed on tipodoc,
            // numero and codempresa. The operation comes from tipodoccc, while balance, total and
            // the two dates come from documcc. Style 103 renders the dates as dd/mm/yyyy strings.
            // Balance and total fall back to 0 when no documcc row matches, and the dates are then
            // null. Rows come out in registro order.
            return db.DatosTabla("SELECT codcobro,registro,tipodoc,numerodoc,numero,montoabono,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),'saldo'=isnull((select top 1 saldo from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0),'montototal'=isnull((select top 1 totalneto from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0),'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecvenc'=(select top 1 convert(varchar,(CONVERT(date,fecvenc,103)),103) from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa) from detallecobrodocumcc d where codcobro= " + codcobro.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

       

        public DataTable ObtenerCodCobroporFactura(string tipodoc, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Lists the distinct cobros that include this document. A cobro is kept only if its
            // customer matches the customer of the factura whose codfactura equals numero, it has
            // no 'RETC' line, and its first cobro row is not flagged anulado=1. Recaudacion is
            // taken from its first DetalleCobroForma row, and variasFacturas counts its 'FACT'
            // lines.
            return db.DatosTabla("SELECT distinct codcobro,(SELECT top 1 recaudacion from DetalleCobroForma where codempresa=" + codempresa.ToString() + " and codcobro=dco.codcobro) AS Recaudacion ,(SELECT count(*) from DetalleCobroDocumcc where codempresa=" + codempresa.ToString() + " and codcobro=dco.codcobro and tipodoc='FACT') as variasFacturas  from detallecobrodocumcc dco where dco.tipodoc='" + Sql(tipodoc) + "'  and dco.numero=" + numero.ToString() + " and dco.codempresa=" + codempresa.ToString() + " and  dco.codcobro in (select codcobro from cobro where codempresa=dco.codempresa and cobro.codcliente=  (select codcliente from factura where codempresa = dco.codempresa and codfactura = " + numero.ToString() + ")) and  dco.codcobro not in (SELECT codcobro from DetalleCobroDocumcc where codempresa=" + codempresa.ToString() + "  and codcobro=dco.codcobro and tipodoc='RETC') and (select top 1 anulado from cobro where codempresa=" + codempresa.ToString() + " and codcobro=dco.codcobro)<>1");

        }
        public DataTable ObtenerCodCaja_desdeFactura(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Arguments go to the stored procedure in the order company, number, document type,
            // excluded type.
            return db.DatosTabla(" exec spCobroCaja_Recaudacion_Facturas " + codempresa.ToString() + "," + numero.ToString()  + ", '" + Sql(tipodoc) + "', '" + Sql(ExcluirTipo) + "'");
        }
        public DataTable ObtenerCodCaja_desdeFacturaBcoCaj(string tipodoc,string ExcluirTipo, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla(" exec spCobroCaja_Recaudacion_Facturas_BcoCaj " + codempresa.ToString() + "," + numero.ToString() + ", '" + Sql(tipodoc) + "', '" + Sql(ExcluirTipo) + "'");
        }

        public DataTable ObtenerCodCaja_desdeFactura_Documcc(string tipodoc, string ExcluirTipo, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Same argument order as ObtenerCodCaja_desdeFactura, but passed to a different
            // procedure.
            return db.DatosTabla(" exec spCobroCaja_Recaudacion_Facturas_BcoCaj_2documcc " + codempresa.ToString() + "," + numero.ToString() + ", '" + Sql(tipodoc) + "', '" + Sql(ExcluirTipo) + "'");
        }

        public DataTable ObtenerCodCobroporFactura_Sin_Anular(string tipodoc, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Same query as ObtenerCodCobroporFactura without the anulado filter, so voided cobros
            // are listed too.
            return db.DatosTabla("SELECT distinct codcobro,(SELECT top 1 recaudacion from DetalleCobroForma where codempresa=" + codempresa.ToString() + " and codcobro=dco.codcobro) AS Recaudacion ,(SELECT count(*) from DetalleCobroDocumcc where codempresa=" + codempresa.ToString() + " and codcobro=dco.codcobro and tipodoc='FACT') as variasFacturas  from detallecobrodocumcc dco where dco.tipodoc='" + Sql(tipodoc) + "'  and dco.numero=" + numero.ToString() + " and dco.codempresa=" + codempresa.ToString() + " and  dco.codcobro in (select codcobro from cobro where codempresa=dco.codempresa and cobro.codcliente=  (select codcliente from factura where codempresa = dco.codempresa and codfactura = " + numero.ToString() + ")) and  dco.codcobro not in (SELECT codcobro from DetalleCobroDocumcc where codempresa=" + codempresa.ToString() + "  and codcobro=dco.codcobro and tipodoc='RETC') ");

        }

        public bool ExisteReg(int registro, string codcobro, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Here codcobro is a string and is compared as a quoted literal.
            if (int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobrodocumcc where registro=" + registro.ToString() + " and codcobro='" + Sql(codcobro) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
                return false;
        }

        public bool ExisteReg(string tipodoc, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // True when any line, in any cobro, refers to this document in this company.
            if (int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobrodocumcc where tipodoc='" + Sql(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Throws InvalidOperationException unless the cobro and the document exist in the company
        /// and share a customer. The document check uses documcc, which is not the factura table
        /// that ObtenerCodCobroporFactura checks.
        /// </summary>
        public static void ValidarMismoCliente(int codcobro, string tipodoc, int numero, int codempresa)
        {
            // Checked first, because the quote escaping further down would fail on a null string.
            if (string.IsNullOrEmpty(tipodoc))
            {
                throw new System.InvalidOperationException(
                    "Tipo de documento vacío al validar cliente del detalle de cobro.");
            }

            DBDatos db = new DBDatos();
            // One query returns the cobro's customer and the first matching document's customer
            // side by side. When the cobro is missing, no row comes back at all.
            DataRow row = db.RegistroTabla(
                "select c.codcliente as cobro_cli, " +
                "       (select top 1 doc.codcliente from documcc doc " +
                "         where doc.codempresa = c.codempresa " +
                "           and doc.tipodoc = '" + tipodoc.Replace("'", "''") + "' " +
                "           and doc.numero = " + numero.ToString() + ") as doc_cli " +
                "  from cobro c  where c.codcobro = " + codcobro.ToString() +
                " and c.codempresa = " + codempresa.ToString());

            if (row == null)
            {
                throw new System.InvalidOperationException(
                    "Cobro " + codcobro.ToString() + " no existe en empresa " + codempresa.ToString() + ".");
            }

            // A DBNull value turns into an empty string through ToString, and Trim removes padding
            // so that 'C01 ' and 'C01' compare equal.
            string cliCobro = (row["cobro_cli"] == null ? "" : row["cobro_cli"].ToString()).Trim();
            string cliDoc = (row["doc_cli"] == null ? "" : row["doc_cli"].ToString()).Trim();

            // A document with a null customer is treated the same as a missing one.
            if (cliDoc.Length == 0)
            {
                throw new System.InvalidOperationException(
                    "Documento " + tipodoc + " #" + numero.ToString() +
                    " no existe en empresa " + codempresa.ToString() + ".");
            }

            // The comparison ignores case, so 'c01' matches 'C01'. An empty cobro customer against
            // a non-empty document customer fails here.
            if (!string.Equals(cliCobro, cliDoc, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new System.InvalidOperationException(
                    "No se puede guardar el detalle: el documento " + tipodoc +
                    " #" + numero.ToString() + " pertenece al cliente '" + cliDoc +
                    "', pero el cobro " + codcobro.ToString() + " es del cliente '" + cliCobro +
                    "'. Los cruces entre clientes distintos no están permitidos.");
            }
        }

        public void Agregar()
        {
            // Validation runs before the insert, so when it throws, nothing is written.
            ValidarMismoCliente(pcodcobro, ptipodoc, pnumero, pcodempresa);
            DBDatos db = new DBDatos();
            // ptipodoc and pnumerodoc must be set, since ToString is called on them. Replacing the
            // comma keeps amounts valid SQL under a decimal-comma culture, so 1234,5 becomes
            // 1234.5. A null sucursal is stored as an empty string.
            string strsql = "insert into detallecobrodocumcc(codcobro,registro,tipodoc,numerodoc,numero,montoabono,codempresa,sucursal) values("
                + pcodcobro.ToString() + "," + pregistro.ToString() + ",'" + Sql(ptipodoc.ToString()) + "','" + Sql(pnumerodoc.ToString()) + "'," + pnumero.ToString() + "," + pmontoabono.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ",'" + Sql((psucursal==null)?"":psucursal) + "')";
            db.ActualizarTabla(strsql);

        }
        public void AgregarConTransaccion()
        {
            // Builds the same insert as Agregar but skips ValidarMismoCliente and writes through
            // ActualizarTablaTransaccion.
            DBDatos db = new DBDatos();
            string strsql = "insert into detallecobrodocumcc(codcobro,registro,tipodoc,numerodoc,numero,montoabono,codempresa,sucursal) values("
                + pcodcobro.ToString() + "," + pregistro.ToString() + ",'" + Sql(ptipodoc.ToString()) + "','" + Sql(pnumerodoc.ToString()) + "'," + pnumero.ToString() + "," + pmontoabono.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ",'" + Sql((psucursal == null) ? "" : psucursal) + "')";
            db.ActualizarTablaTransaccion(strsql);

        }

        public void Modificar()
        {
            DBDatos db = new DBDatos();
            // The WHERE clause uses the same registro, codcobro and codempresa values that the SET
            // assigns. The key columns therefore keep their values, and only tipodoc, numerodoc,
            // numero and montoabono change. Sucursal is not touched.
            string strsql = "update detallecobrodocumcc set "
                + " codcobro=" + pcodcobro.ToString() + ",registro=" + pregistro.ToString() + ",tipodoc='" + Sql(ptipodoc.ToString()) + "',numerodoc='" + Sql(pnumerodoc.ToString()) + "',numero=" + pnumero.ToString() + ",montoabono=" + pmontoabono.ToString().Replace(",", ".") + ",codempresa=" + pcodempresa.ToString()
                + " where registro=" + pregistro.ToString() + " and codcobro=" + pcodcobro.ToString() + " and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(strsql);
        }
        public void ActualizaSaldoDocumento(int codempresa, int factura)
        {
            DBDatos db = new DBDatos();
            // Passes the company and the invoice number to spAjustaSaldoFacturas.
            string strsql = " exec spAjustaSaldoFacturas " + codempresa.ToString() + "," + factura.ToString() + "";
            db.ActualizarTabla(strsql);

        }
        public void Eliminar(int codcobro, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Removes every line of the cobro at once, not a single registro.
            string strsql = "Delete detallecobrodocumcc where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString();
            db.ActualizarTabla(strsql);
        }
        public void EliminarConTransaccion(int codcobro, int codempresa)
        {
            DBDatos db = new DBDatos();
            string strsql = "Delete detallecobrodocumcc where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString();
            db.ActualizarTablaTransaccion(strsql);
        }
        // Obtiene el ultimo cobro que tiene la factura
        public int ObtenerCobrosFactura(string tipodoc, int numero, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Sorting codcobro in descending order and taking the top row gives the highest cobro
            // code that includes this document.
            DataRow row = db.RegistroTabla("select top 1 codcobro from DetalleCobroDocumcc where tipodoc='" + Sql(tipodoc) + "' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString() + " order by codcobro desc");
            if (row == null)
            {
                // Returns 0 when the document appears in no line.
                return 0;
            }
            return int.Parse(row[0].ToString());
        }
        public double ObtenerAbonos(string tipodoc, int nroorigen, int codempresa)
        {
            DBDatos db = new DBDatos();
            // Sums the amounts applied to this document only through cobros whose anulado flag is
            // 0, and returns 0 when there are none. The company filter is applied to both the
            // cobro and its lines.
            return double.Parse(db.RegistroTabla("select isnull((sum(dt.montoabono)),0) from DetalleCobroDocumcc dt inner join cobro pg on pg.codcobro=dt.codcobro where pg.codempresa=" + codempresa.ToString() + " and dt.codempresa=" + codempresa.ToString() + " and dt.numero=" + nroorigen.ToString() + " and pg.anulado=0 and dt.tipodoc='" + Sql(tipodoc) + "'")[0].ToString());
        }
    }
}
