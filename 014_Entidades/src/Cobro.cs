/*
 * Reads and writes receipt rows of the Cobro table, always scoped by company code, and also
 * manages cross-account offsets in CruceCuentas and lookups over a receipt's detail tables.
 * Methods that touch the database each create a new DBDatos. They build a SQL statement or stored
 * procedure call by concatenating values, then pass it to RegistroTabla for one row, DatosTabla
 * for a table, or ActualizarTabla/ActualizarTablaTransaccion for writes. The private fields are
 * the only shared state: the loading constructor or the setters fill them, and Agregar, Modificar
 * and ModificarComentario write them back, with codcobro plus codempresa acting as the row key.
 * Most text values have single quotes doubled, dates go as yyyyMMdd and doubles have commas turned
 * into dots before they are embedded.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DBAccess;

namespace Entidades
{
    public class Cobro
    {
        /// <summary>
        /// Together with pcodempresa this forms the row key; Modificar, ModificarComentario and
        /// ModificarOtrosIngresos locate the row by these two fields.
        /// </summary>
        private Int32 pcodcobro;
        private DateTime pfecha;
        private string pcodcliente;
        private string pdescripcion;
        private Double pmontototal;
        private int pcodempresa;
        /// <summary>
        /// Integer flag that the listing queries treat as annulled when it equals 1; Agregar writes
        /// it, but Modificar never does, and annulling or activating goes through the stored
        /// procedures further down.
        /// </summary>
        private int panulado;
        private string pcodvendedor;
        private string psucursal;
        /// <summary>
        /// Shown as SI in listings when it equals 1; written by Agregar but not by Modificar.
        /// </summary>
        private Int32 precaudacion;
        /// <summary>
        /// Loaded by the constructor but written by neither Agregar nor Modificar; only
        /// ActualizaMultiplesFacturas sets this column.
        /// </summary>
        private Int32 pmultiplesFacturas;

        public Int32 codcobro
        {
            set
            {
                pcodcobro = value;
            }
            get
            {
                return pcodcobro;
            }
        }

        public DateTime fecha
        {
            set
            {
                pfecha = value;
            }
            get
            {
                return pfecha;
            }
        }

        public string codcliente
        {
            set
            {
                pcodcliente = value;
            }
            get
            {
                return pcodcliente;
            }
        }

        public string descripcion
        {
            set
            {
                pdescripcion = value;
            }
            get
            {
                return pdescripcion;
            }
        }

        public Double montototal
        {
            set
            {
                pmontototal = value;
            }
            get
            {
                return pmontototal;
            }
        }

        public int codempresa
        {
            set
            {
                pcodempresa = value;
            }
            get
            {
                return pcodempresa;
            }
        }

        public int anulado
        {
            get { return panulado; }
            set { panulado = value; }
        }

        public string codvendedor
        {
            get { return pcodvendedor; }
            set { pcodvendedor = value; }
        }

        public string sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }

        public Int32 recaudacion
        {
            get { return precaudacion; }
            set { precaudacion = value; }
        }

        public Int32 multiplesFacturas
        {
            get { return pmultiplesFacturas; }
            set { pmultiplesFacturas = value; }
        }

        public Cobro()
        {
        }

        /// <summary>
        /// Loads one receipt by code and company. When no row comes back, every field is reset to
        /// zero, empty text or the fixed default date, so codcobro reads 0 after a miss.
        /// </summary>
        public Cobro(Int32 codcobro, int codempresa)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("SELECT codcobro,codcliente,fecha,descripcion,montototal,codempresa,anulado,codvendedor,recaudacion,multiplesFacturas,sucursal from cobro where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                // Numeric columns are parsed from their text. A NULL reads as empty text, on which
                // Int32.Parse and Double.Parse throw FormatException, so these columns must hold
                // values.
                pcodcobro = Int32.Parse(dr["codcobro"].ToString());
                pcodcliente = dr["codcliente"].ToString();
                // A NULL date reads as empty text and gets the same fixed default used for a
                // missing row; other values are converted using the current culture.
                if (dr["fecha"].ToString() == "") pfecha = Convert.ToDateTime("01/01/1901"); else pfecha = Convert.ToDateTime(dr["fecha"].ToString());
                pdescripcion = dr["descripcion"].ToString();
                pmontototal = Double.Parse(dr["montototal"].ToString());
                pcodempresa = Int32.Parse(dr["codempresa"].ToString());
                panulado = Int32.Parse(dr["anulado"].ToString());
                pcodvendedor = dr["codvendedor"].ToString();
                psucursal = dr["sucursal"].ToString();
                precaudacion = Int32.Parse(dr["recaudacion"].ToString());
                pmultiplesFacturas = Int32.Parse(dr["multiplesFacturas"].ToString());
            }
            else
            {
                pcodcobro = 0;
                pcodcliente = "";
                pfecha = Convert.ToDateTime("01/01/1901");
                pdescripcion = "";
                pmontototal = 0;
                pcodempresa = 0;
                panulado = 0;
                pcodvendedor = "";
                psucursal = "";
                precaudacion = 0;
                pmultiplesFacturas = 0;
            }
        }
        /// <summary>
        /// COUNT always yields exactly one row, so dr is read without a null check; a company with
        /// no receipts gives 0.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("select isnull(count(*),0) as cantreg FROM cobro where codempresa=" + codempresa.ToString());
            return int.Parse(dr["cantreg"].ToString());
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos cn = new DBDatos();
            // Annulled receipts show ANULADO in the anulado column and others show empty text. The
            // client name is the first Cliente row with the same code and company, or NULL when
            // there is none.
            DataTable dt = cn.DatosTabla("SELECT codcobro,codcliente,fecha,descripcion,montototal,(case when anulado=1 then 'ANULADO' else '' end) as anulado, (select top 1 nombre from cliente c where c.codcliente=cobro.codcliente and c.codempresa=cobro.codempresa) as nombrecliente, codvendedor FROM cobro where  codempresa=" + codempresa.ToString() + " order by codcobro");
            return dt;
        }

        /// <summary>
        /// Returns every receipt of the company, newest first, with display aliases. Vinculado
        /// shows the linked number as text only when it is above zero.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBDatos cn = new DBDatos();
            DataTable dt = cn.DatosTabla("SELECT codcobro as Cobro,Fecha, (case when anulado=1 then 'ANU' else '' end) as Estado,  (select top 1 nombre from cliente c where c.codcliente=cobro.codcliente and c.codempresa=cobro.codempresa) as Cliente,montototal as Total,case when recaudacion=1 then 'SI' else '' end as 'Recaudación',case when vinculado>0 then convert(varchar(8),Vinculado) else '' end as 'Vinculado',case when cuentaotroIngreso=1 then 'SI' else '' end as 'Otros Ingresos'  FROM Cobro WHERE codempresa= " + codempresa.ToString() + " order by codcobro desc ");
            return dt;
        }
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos cn = new DBDatos();
            // The page count uses integer division: 25 matching rows at 10 per page gives
            // (25-1)/10+1 = 3, and 0 rows gives (-1)/10 = 0, so still 1. strsql sits directly
            // before codempresa, so it must be empty or a condition ending in and.
            DataRow dr = cn.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Cobro where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(dr["totalpaginas"].ToString());
            // strsql2 is placed inside a quoted literal, so any single quote in it must already be
            // doubled. The procedure receives filter, company, requested page and page size in
            // that order.
            DataTable dt = cn.DatosTabla("exec spCobropaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
            return dt;
        }

        public DataTable CobrosMultiplesFacturas(Int32 numero,int codempresa)
        {
            DBDatos cn = new DBDatos();
            // Returns one row per FACT detail line that references the invoice number; the rows
            // are not made distinct.
            string strsql = "select codcobro FROM DetalleCobroDocumcc where TIPODOC= 'FACT' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString();
            DataTable dt = cn.DatosTabla(strsql);
            return dt;
        }

        /// <summary>
        /// Counts any receipt with this key, whether annulled or not.
        /// </summary>
        public bool ExisteReg(Int32 codcobro, int codempresa)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cobro where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike the two-argument overload, this counts only receipts of the given client with
        /// anulado=0. A null client is treated as empty text.
        /// </summary>
        public Boolean ExisteReg(Int32 codcobro, string codcliente,int codempresa)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cobro where codcobro=" + codcobro.ToString() + " and codcliente='" + (codcliente ?? "").Replace("'", "''") + "' and anulado=0 and codempresa="+ codempresa.ToString());
            if (int.Parse(dr["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts the current field values. multiplesFacturas is not in the column list, so it is
        /// not supplied here.
        /// </summary>
        public void Agregar()
        {
            DBDatos cn = new DBDatos();
            // The double is formatted with the current culture and any comma is swapped for a dot,
            // so 1234,5 is sent as 1234.5. The date is sent as an eight-digit year-month-day
            // string.
            string strsql = "insert into Cobro(codcobro,codcliente,fecha,descripcion,montototal,codempresa,anulado,codvendedor,recaudacion,sucursal) values (" + pcodcobro.ToString() + ",'" + (pcodcliente ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + (pdescripcion ?? "").Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa.ToString() + ", " + panulado.ToString() + ",'" + (pcodvendedor ?? "").Replace("'", "''") + "'," + precaudacion.ToString() + ",'" + (sucursal ?? "").Replace("'", "''") + "')";
            cn.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Sends the same insert as Agregar, but through ActualizarTablaTransaccion instead of
        /// ActualizarTabla.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBDatos cn = new DBDatos();
            string strsql = "insert into Cobro(codcobro,codcliente,fecha,descripcion,montototal,codempresa,anulado,codvendedor,recaudacion,sucursal) values (" + pcodcobro.ToString() + ",'" + (pcodcliente ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + (pdescripcion ?? "").Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa.ToString() + ", " + panulado.ToString() + ",'" + (pcodvendedor ?? "").Replace("'", "''") + "'," + precaudacion.ToString() + ",'" + (sucursal ?? "").Replace("'", "''") + "')";
            cn.ActualizarTablaTransaccion(strsql);
        }
        public Int32 ObtenerNumero(int codempresa)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("exec spcorreCobro " + codempresa.ToString() + " ");
            return int.Parse(dr[0].ToString());
        }

        /// <summary>
        /// Same contract as ObtenerNumero, but calls spcorreCobro_Atomico.
        /// </summary>
        public Int32 ObtenerNumeroAtomico(int codempresa)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("exec spcorreCobro_Atomico " + codempresa.ToString() + " ");
            return int.Parse(dr[0].ToString());
        }

        /// <summary>
        /// The procedure takes company first, then receipt code, then page size. Its first column
        /// becomes the page and its second the row within that page.
        /// </summary>
        public void ObtenerPosicion(Int32 codcobro, int codempresa, Int32 registrospagina, out int pagina, out int fila)
        {
            DataRow dr;
            DBDatos cn = new DBDatos();
            dr = cn.RegistroTabla("exec dbo.spCobroUbicacionPaginado " + codempresa.ToString() + "," + codcobro.ToString() + "," + registrospagina.ToString());
            pagina = Int32.Parse(dr[0].ToString());
            fila = Int32.Parse(dr[1].ToString());
        }

        public void Modificar()
        {
            DBDatos cn = new DBDatos();
            string strsql;
            // Rewrites seller, client, date, description, branch and total. codcobro and
            // codempresa are set to the same values used in the WHERE clause, so the key never
            // changes here, and anulado, recaudacion and multiplesFacturas are left untouched.
            strsql = "update Cobro set codcobro=" + pcodcobro.ToString() + ",codvendedor='" + (pcodvendedor ?? "").Replace("'", "''") + "',codcliente='" + (pcodcliente ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "', descripcion='" + (pdescripcion ?? "").Replace("'", "''") + "', sucursal='" + (psucursal == null ? "" : psucursal.Replace("'", "''")) + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", codempresa=  " + pcodempresa.ToString() + " where codcobro=" + pcodcobro.ToString() + " and codempresa=" + pcodempresa.ToString();
            cn.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Same update as Modificar, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion()
        {
            DBDatos cn = new DBDatos();
            string strsql;
            strsql = "update Cobro set codcobro=" + pcodcobro.ToString() + ",codvendedor='" + (pcodvendedor ?? "").Replace("'", "''") + "',codcliente='" + (pcodcliente ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "', descripcion='" + (pdescripcion ?? "").Replace("'", "''") + "', sucursal='" + (psucursal == null ? "" : psucursal.Replace("'", "''")) + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", codempresa=  " + pcodempresa.ToString() + " where codcobro=" + pcodcobro.ToString() + " and codempresa=" + pcodempresa.ToString();
            cn.ActualizarTablaTransaccion(strsql);
        }

      

        public void ModificarComentario()
        {
            DBDatos cn = new DBDatos();
            string strsql;
            // Updates only date, description and branch of the row identified by the current key
            // fields.
            strsql = "update Cobro set fecha='" + pfecha.ToString("yyyyMMdd") + "', descripcion='" + (pdescripcion ?? "").Replace("'", "''") + "', sucursal='" + (psucursal == null ? "" : psucursal.Replace("'", "''")) + "' where codcobro=" + pcodcobro.ToString() + " and codempresa=" + pcodempresa.ToString();
            cn.ActualizarTabla(strsql);
        }

        public void ModificarOtrosIngresos(int otros)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            // Sets cuentaOtroIngreso, which ObtenerTodosPaginado shows as SI when it equals 1. The
            // key comes from the instance fields.
            strsql = "update Cobro set cuentaOtroIngreso=" + otros.ToString() + " where codcobro=" + pcodcobro.ToString() + " and codempresa=" + pcodempresa.ToString();
            cn.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Unlike ModificarOtrosIngresos, the key comes from the arguments rather than from the
        /// instance fields.
        /// </summary>
        public void ActualizaMultiplesFacturas(int esMultiFacturas, int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            strsql = "update Cobro set multiplesFacturas=" + esMultiFacturas.ToString() + " where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString();
            cn.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Transactional counterpart of ActualizaMultiplesFacturas, with the same statement.
        /// </summary>
        public void ActualizaMultiplesFacturasConTransaccion(int esMultiFacturas, int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            strsql = "update Cobro set multiplesFacturas=" + esMultiFacturas.ToString() + " where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString();
            cn.ActualizarTablaTransaccion(strsql);
        }

        /// <summary>
        /// Deletes only the Cobro row; the statement itself touches no detail tables.
        /// </summary>
        public void Eliminar(Int32 codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            strsql = "Delete Cobro where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString();
            cn.ActualizarTabla(strsql);
        }

        public void EliminarConTransaccion (Int32 codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            strsql = "Delete Cobro where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString();
            cn.ActualizarTablaTransaccion(strsql);
        }

        /// <summary>
        /// These procedures take the receipt code first and the company second, the reverse of
        /// spCobroUbicacionPaginado's order.
        /// </summary>
        public void AnularCobro(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            DataRow dr;
            dr= cn.RegistroTabla("exec dbo.spAnularCobro " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularCobroMovimientos(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            cn.RegistroTabla("exec dbo.spAnularCobrosMultiples " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularCobroMovimientos_Revertir(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            cn.RegistroTabla("exec dbo.spAnularCobrosMultiples_Revertir " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// A missing row gives resultado 0; otherwise the first column of the returned row is
        /// parsed as an integer.
        /// </summary>
        public void ActivarCobro(int codcobro, int codempresa,out int resultado)
        {
            DBDatos cn = new DBDatos();
            DataRow dr;
            dr = cn.RegistroTabla("exec dbo.spActivarCobro " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
            if (dr == null)
            {
                resultado = 0;
            }
            else
            {
                resultado = int.Parse(dr[0].ToString());
            }
        }

        public void AnularCobroIntegrado(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            DataRow dr;
            dr = cn.RegistroTabla("exec dbo.spCobroAnularIntegrado " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void ActivarCobroIntegrado(int codcobro, int codempresa, out int resultado)
        {
            DBDatos cn = new DBDatos();
            DataRow dr;
            dr = cn.RegistroTabla("exec dbo.spCobroActivarIntegrado " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
            if (dr == null)
            {
                resultado = 0;
            }
            else
            {
                resultado = int.Parse(dr[0].ToString());
            }
        }

        /// <summary>
        /// Unlike the other calls, values go as typed SqlParameters. A null usuario is sent as
        /// DBNull, and motivo is a fixed text.
        /// </summary>
        public void ActivarCobroIntegradoContable(int codcobro, int codempresa, string usuario, out int resultado,
                                                    out string mensaje, out int numeroComprobante)
        {
            DBDatos cn = new DBDatos();
            SqlParameter[] parametros =
            {
                new SqlParameter("@codcobro", SqlDbType.Int) { Value = codcobro },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = (object)usuario ?? DBNull.Value },
                new SqlParameter("@motivo", SqlDbType.VarChar, 500) { Value = "Reactivacion de cobro desde Legacy" }
            };

            DataSet ds = cn.EjecutarSP("dbo.spCobroActivarIntegradoContable", parametros);
            DataRow dr = null;
            // The procedure may return several result sets. The first table that has a Resultado
            // column and at least one row is used, and its last row is taken as the outcome.
            foreach (DataTable dt in ds.Tables)
            {
                if (dt.Columns.Contains("Resultado") && dt.Rows.Count > 0)
                {
                    dr = dt.Rows[dt.Rows.Count - 1];
                    break;
                }
            }

            // If no table qualifies, the call has no status to report, so it throws rather than
            // returning defaults.
            if (dr == null)
            {
                throw new InvalidOperationException("La activacion contable del cobro no devolvio un resultado valido.");
            }

            resultado = Convert.ToInt32(dr["Resultado"]);
            // That row must also have Mensaje and NumeroComprobante columns. A NULL Mensaje
            // becomes empty text and a NULL NumeroComprobante becomes 0.
            mensaje = dr["Mensaje"].ToString();
            numeroComprobante = dr.IsNull("NumeroComprobante") ? 0 : Convert.ToInt32(dr["NumeroComprobante"]);
        }

        /// <summary>
        /// Parses the first column of the procedure's first row without a null check, so the
        /// procedure must return a row.
        /// </summary>
        public void DocumccVerificaANU(int codcobro,int codempresa, out int resultado)
        {
            DBDatos cn = new DBDatos();
            DataRow dr;
            dr = cn.RegistroTabla("exec dbo.spDocumccVerificaANU " + codcobro.ToString() + ", " + codempresa.ToString() + " ");
            resultado = int.Parse(dr[0].ToString());
        }

        public void ActualizarArqueo(int codarqueo, string origen, int cobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            // Links receipt cobro to arqueo codarqueo and records origen; the receipt key comes
            // from the arguments.
            strsql = "update cobro set codarqueo=" + codarqueo.ToString() + ", origen='" + (origen ?? "").Replace("'", "''") + "' where codcobro=" + cobro.ToString() + " and codempresa=" + codempresa.ToString();
            cn.ActualizarTabla(strsql);
        }

        public double ObtenerMontoCobrado(string forma, int codfactura,int codempresa)
        {
            DBDatos cn = new DBDatos();
            double montocobro;

            // Sums DetalleCobroForma amounts of the given form type over non-annulled receipts
            // that have a FACT line for the invoice. Lines of 100 and 50 in two active receipts
            // give 150, annulled receipts add nothing, and no match gives 0 through isnull.
            DataRow dr = cn.RegistroTabla("select isnull((select  sum(cf.monto) from Cobro c, DetalleCobroForma cf where cf.codempresa = " + codempresa.ToString() + " and c.codempresa = cf.codempresa and c.codcobro = cf.codcobro and c.anulado = 0 and cf.tipo = '" + (forma ?? "").Replace("'", "''") + "' and cf.codcobro in (select cd.codcobro from DetalleCobroDocumcc cd where cd.codempresa = c.codempresa and cf.codcobro = cd.codcobro and cd.tipodoc = 'FACT' and cd.numero = " + codfactura.ToString() + ")),0)");
            montocobro = double.Parse(dr[0].ToString());
            return montocobro;
        }
        public string ObtenerCodbanco(string codcuenta,int codempresa)
        {
            DBDatos cn = new DBDatos();
            DataRow dr = cn.RegistroTabla("select codbanco from CuentaBancaria where codcuenta='" + (codcuenta ?? "").Replace("'", "''") + "' and codempresa="+ codempresa.ToString());
            // Returns the text 0 when the account does not exist for the company.
            if (dr == null)
            {
                return "0";
            }
            return dr[0].ToString();
        }

        public void AgregarCruce(int codempresa,int codpago, int codcobro, Double valor, DateTime fecha,string descripcion)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            // One batch computes the next codcruce for the company as the current maximum plus one
            // (1 when none exist, 42 after 41) and inserts the offset with it. It then passes the
            // same @cod to spContabilizarDocumentosCRUCE with the date's month, its year twice,
            // the date, CZ, an empty string and the company.
            strsql="declare @cod int =(select ISNULL((MAX(codcruce)),0)+1 from crucecuentas where codempresa=" + codempresa.ToString() + ") insert into CruceCuentas(codcruce,codpago,codcobro,valor,codempresa,fecha,descripcion) values (@cod, " +  codpago.ToString() + "," + codcobro.ToString() + "," + valor.ToString().Replace(",", ".") + "," + codempresa.ToString() + ",'" + fecha.ToString("yyyyMMdd") + "','" + (descripcion ?? "").Replace("'", "''") + "')  exec spContabilizarDocumentosCRUCE @cod," + fecha.Month.ToString() + "," + fecha.Year.ToString() + "," + fecha.Year.ToString() + ",'" + fecha.ToString("yyyyMMdd") + "','CZ',''," + codempresa.ToString()  ;
            cn.ActualizarTabla (strsql);
        }

        public void EditarCruce(int codcruce,int codempresa, DateTime fecha,string descrip, double valor)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            // Changes only valor, descripcion and fecha of the stored offset; unlike AgregarCruce,
            // this batch runs no accounting procedure.
            strsql = "update CruceCuentas set  valor=" + valor.ToString().Replace(",", ".") + ", descripcion='" + (descrip ?? "").Replace("'", "''") + "',  fecha='" + fecha.ToString("yyyyMMdd") + "'  where codempresa=" + codempresa.ToString() + " and codcruce=" + codcruce.ToString(); 
            cn.ActualizarTabla(strsql);
        }

        public void EliminarCruce(int codcruce,int codempresa,string estado)
        {
            DBDatos cn = new DBDatos();
            string strsql;
            strsql = "delete CruceCuentas where codempresa=" + codempresa.ToString() + " and codcruce=" + codcruce.ToString();
             cn.ActualizarTabla(strsql);
        }

        public DataTable ObtenerTodosCruces(int codempresa)
        {
            DBDatos cn = new DBDatos();
            // The client name is found through the receipt's codcliente and the supplier name
            // through the payment's codProveedor, blank when either lookup finds nothing. The raw
            // codcliente and codproveedor are returned as well, newest offset first.
            DataTable dt = cn.DatosTabla("select codcruce as Cruce,codcobro as Cobro,codpago as Pago, Fecha,status as Estado,isnull((select nombre from cliente where codempresa= " + codempresa.ToString() + " and codcliente=(select codcliente from Cobro where codempresa=" + codempresa.ToString() + " and codcobro=CruceCuentas.codcobro)),'') as Cliente,isnull((select nombre from Proveedor where codempresa=" + codempresa.ToString() + " and codProveedor=(select codProveedor from pago where codempresa=" + codempresa.ToString() + " and codpago=CruceCuentas.codpago)),'') as Proveedor,  Valor,Descripcion as 'Descripción', (select codcliente from Cobro where codempresa=" + codempresa.ToString() + " and codcobro=CruceCuentas.codcobro) as codcliente, (select codProveedor from pago where codempresa=" + codempresa.ToString() + " and codpago=CruceCuentas.codpago) as codproveedor  from crucecuentas where codempresa=" + codempresa.ToString() + " order by codcruce desc");
            return dt;
        }

        public void AnularFormadePago(Int32 numcobros)
        {

        }

        /// <summary>
        /// Retorna los documentos aplicados a un cobro.
        /// </summary>
        public DataTable ObtenerFacturasAplicadasCobro(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            // Invoice-derived columns are filled only for FACT lines; other document types get
            // empty text or 0. fechaaplicado is the receipt's own date, repeated on each row.
            string strsql = "select dcd.tipodoc, dcd.numero as documento, dcd.montoabono, " +
                "(select fecha from cobro where codcobro=" + codcobro.ToString() + " and codempresa=dcd.codempresa) as fechaaplicado, " +
                "isnull((select top 1 f.numeroplanillaexp from Factura f where f.codempresa=dcd.codempresa and f.codfactura=dcd.numero and dcd.tipodoc='FACT'),'') as numeroplanillaexp, " +
                "isnull((select top 1 f.total from Factura f where f.codempresa=dcd.codempresa and f.codfactura=dcd.numero and dcd.tipodoc='FACT'),0) as totaldoc, " +
                "isnull((select top 1 f.status from Factura f where f.codempresa=dcd.codempresa and f.codfactura=dcd.numero and dcd.tipodoc='FACT'),'') as statusdoc, " +
                "isnull((select top 1 cl.nombre from Cliente cl where cl.codempresa=dcd.codempresa and cl.codcliente=( " +
                    "select top 1 f.codcliente from Factura f where f.codempresa=dcd.codempresa and f.codfactura=dcd.numero and dcd.tipodoc='FACT' " +
                ")),'') as cliente " +
                "from DetalleCobroDocumcc dcd " +
                "where dcd.codempresa=" + codempresa.ToString() +
                " and dcd.codcobro=" + codcobro.ToString() +
                " order by dcd.tipodoc, dcd.numero";
            return cn.DatosTabla(strsql);
        }

        /// <summary>
        /// Retorna las formas de pago de un cobro.
        /// </summary>
        public DataTable ObtenerFormasPagoCobroExtendido(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            // The bank name is looked up by codbanco alone, without the company filter applied to
            // the cash box. A missing deposit flag becomes 0 and a missing lot becomes empty text.
            string strsql = "select dcf.registro, dcf.tipo, dcf.nrodocumento, dcf.nrotarjeta, dcf.fechacheque, " +
                "dcf.codcaja, dcf.codcuenta, dcf.codbanco, dcf.monto, " +
                "isnull(dcf.depositado,0) as depositado, isnull(dcf.lote,'') as lote, " +
                "isnull((select top 1 b.nombre from Banco b where b.codbanco=dcf.codbanco),'') as nombrebanco, " +
                "isnull((select top 1 ca.nombre from caja ca where ca.codempresa=dcf.codempresa and ca.codcaja=dcf.codcaja),'') as nombrecaja " +
                "from DetalleCobroForma dcf " +
                "where dcf.codempresa=" + codempresa.ToString() + " and dcf.codcobro=" + codcobro.ToString() + " " +
                "order by dcf.registro";
            return cn.DatosTabla(strsql);
        }

        /// <summary>
        /// Retorna retenciones asociadas a un cobro.
        /// </summary>
        public DataTable ObtenerRetencionesCobro(int codcobro, int codempresa)
        {
            DBDatos cn = new DBDatos();
            // montoTotal sums the detail lines of each retention and is 0 when it has none;
            // retentions are listed whatever their status.
            string strsql = "select r.codRetencion, r.nrodoccliente as nroRetencion, r.fechadoccliente as fechaRetencion, " +
                "isnull(r.status,'') as estado, " +
                "isnull((select sum(rd.montototal) from RetencioncDetalle rd where rd.codempresa=r.codempresa and rd.codRetencion=r.codRetencion),0) as montoTotal " +
                "from Retencionc r " +
                "where r.codempresa=" + codempresa.ToString() +
                " and r.codcobro=" + codcobro.ToString() +
                " order by r.codRetencion";
            return cn.DatosTabla(strsql);
        }

        /// <summary>
        /// Retorna todos los cobros que aplican a una factura, incluyendo datos enriquecidos.
        /// </summary>
        public DataTable ObtenerCobrosPorFacturaExtendido(int codfactura, int codempresa)
        {
            DBDatos cn = new DBDatos();
            // montoaplicado counts only abonos to this invoice, while variasFacturas counts every
            // FACT line of the receipt, so a receipt spread over three invoices shows 3. Retention
            // code, number and date come from one non-ANU retention of the receipt. montoRetenido
            // sums detail lines for this invoice across all its non-ANU retentions. formapago is
            // the first form row, with no ordering applied.
            string strsql = "select co.codcobro, co.fecha, co.descripcion, co.montototal, " +
                "isnull((select sum(dcd.montoabono) from DetalleCobroDocumcc dcd where dcd.codempresa=co.codempresa and dcd.codcobro=co.codcobro and dcd.tipodoc='FACT' and dcd.numero=" + codfactura.ToString() + "),0) as montoaplicado, " +
                "case when co.anulado=1 then 'ANULADO' else 'ACTIVO' end as estado, " +
                "case when co.recaudacion=1 then 'SI' else '' end as recaudacion, " +
                "isnull((select count(*) from DetalleCobroDocumcc dcd2 where dcd2.codempresa=co.codempresa and dcd2.codcobro=co.codcobro and dcd2.tipodoc='FACT'),0) as variasFacturas, " +
                "(select top 1 tipo from DetalleCobroForma dcf where dcf.codempresa=co.codempresa and dcf.codcobro=co.codcobro) as formapago, " +
                "co.codvendedor, " +
                "(select top 1 r.codRetencion from Retencionc r where r.codempresa=co.codempresa and r.codcobro=co.codcobro and isnull(r.status,'')<>'ANU') as codRetencion, " +
                "(select top 1 r.nrodoccliente from Retencionc r where r.codempresa=co.codempresa and r.codcobro=co.codcobro and isnull(r.status,'')<>'ANU') as nroRetencion, " +
                "(select top 1 r.fechadoccliente from Retencionc r where r.codempresa=co.codempresa and r.codcobro=co.codcobro and isnull(r.status,'')<>'ANU') as fechaRetencion, " +
                "isnull((select sum(rd.montototal) from RetencioncDetalle rd inner join Retencionc r on r.codRetencion=rd.codRetencion and r.codempresa=rd.codempresa " +
                "where r.codempresa=co.codempresa and r.codcobro=co.codcobro and isnull(r.status,'')<>'ANU' and rd.tipodoc='FACT' and rd.numero=" + codfactura.ToString() + "),0) as montoRetenido " +
                "from cobro co " +
                "where co.codempresa=" + codempresa.ToString() +
                " and co.codcobro in ( " +
                    "select distinct codcobro from DetalleCobroDocumcc " +
                    "where codempresa=" + codempresa.ToString() + " and tipodoc='FACT' and numero=" + codfactura.ToString() +
                ") order by co.fecha, co.codcobro";
            return cn.DatosTabla(strsql);
        }
    }
}
