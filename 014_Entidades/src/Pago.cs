/*
 * Maps one row of the pago table onto an object and wraps the reads, inserts, updates, annulments
 * and reactivations of payments as SQL text or stored-procedure calls sent through
 * DBAccess.DBDatos. Each method creates its own DBDatos instance, so calls on one Pago share no
 * connection or transaction state through this class. Agregar, Modificar, ModificarComentario and
 * ModificarFecha write the object's current field values, while the query, annulment and
 * flag-update methods take codpago and codempresa as arguments and ignore the fields. A new
 * payment is usually numbered with ObtenerNumero or ObtenerNumeroAtomico, filled through the
 * properties and then saved with Agregar. The ConTransaccion and ConTrans variants send the same
 * SQL through ActualizarTablaTransaccion instead of ActualizarTabla.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class Pago
    {
        /// <summary>
        /// Backing fields for the pago columns of the same names. anulado, esAdelanto and
        /// multiplesFacturas are ints used as flags: ObtenerTodos shows anulado=1 as 'ANULADO', and
        /// ObtenerAdelantos keeps only rows with anulado = 0.
        /// </summary>
        private int pcodpago;
        private DateTime pfecha;
        private string pcodproveedor;
        private string pdescripcion;
        private double pmontototal;
        private int pcodempresa;
        private int panulado;
        private int pesAdelanto;
        private int pmultiplesFacturas;
        private double pexcedente;


        public int codpago
        {
            get
            {
                return pcodpago;
            }
            set
            {
                pcodpago = value;
            }
        }
        public DateTime fecha
        {
            get
            {
                return pfecha;
            }
            set
            {
                pfecha = value;
            }
        }

        public string codproveedor
        {
            get
            {
                return pcodproveedor;
            }
            set
            {
                pcodproveedor = value;
            }
        }

        public string descripcion
        {
            get
            {
                return pdescripcion;
            }
            set
            {
                pdescripcion = value;
            }
        }

        public double montototal
        {
            get
            {
                return pmontototal;
            }
            set
            {
                pmontototal = value;
            }
        }

        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }

        public int anulado
        {
            get
            {
                return panulado;
            }
            set
            {
                panulado = value;
            }
        }

        public int esAdelanto
        {
            get
            {
                return pesAdelanto;
            }
            set
            {
                pesAdelanto = value;
            }
        }

        public int multiplesFacturas
        {
            get
            {
                return pmultiplesFacturas;
            }
            set
            {
                pmultiplesFacturas = value;
            }
        }

        public double excedente
        {
            get
            {
                return pexcedente;
            }
            set
            {
                pexcedente = value;
            }
        }

        /// <summary>
        /// Leaves every field at its type default: strings null, numbers 0 and fecha
        /// DateTime.MinValue. Agregar, Modificar and ModificarComentario call Replace on
        /// descripcion, so it must be set before them; codproveedor is null-coalesced there and may
        /// stay unset.
        /// </summary>
        public Pago()
        {

        }    
        /// <summary>
        /// Loads the payment identified by the pair (codpago, codempresa). When no row comes back,
        /// every field is reset to zero, empty or the 01/01/1901 date, so a missing payment leaves
        /// codpago at 0, the same as an empty object.
        /// </summary>
        public Pago(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow Registro = conexion.RegistroTabla("SELECT codpago,codproveedor,fecha,descripcion,montototal,codempresa,anulado,multiplesFacturas,excedente,esAdelanto from pago where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString());
            if (Registro != null)
            {

                pcodpago = int.Parse(Registro["codpago"].ToString());
                pcodproveedor = Registro["codproveedor"].ToString();
                // A NULL column yields an empty string from ToString, and an empty fecha is mapped
                // to the same 01/01/1901 placeholder used by the not-found branch and by
                // ObtenerComprasAplicadasPago. Day and month are equal in that literal, so it
                // parses to the same date under any culture.
                if (Registro["fecha"].ToString() == "")
                {
                    pfecha = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecha = Convert.ToDateTime(Registro["fecha"].ToString());
                }
                pdescripcion = Registro["descripcion"].ToString();
                // Only fecha has a fallback: a NULL in any of these numeric columns gives an empty
                // string, and int.Parse or double.Parse then throws FormatException. double.Parse
                // reads the text in the current culture, the same culture ToString used to produce
                // it.
                pmontototal = double.Parse(Registro["montototal"].ToString());
                pcodempresa = int.Parse(Registro["codempresa"].ToString());
                panulado = int.Parse(Registro["anulado"].ToString());
                pmultiplesFacturas = int.Parse(Registro["multiplesFacturas"].ToString());
                pexcedente = double.Parse(Registro["excedente"].ToString());
                pesAdelanto = int.Parse(Registro["esAdelanto"].ToString());
            }
            else
            {
                pcodpago = 0;
                pcodproveedor = "";
                pfecha = Convert.ToDateTime("01/01/1901");
                pdescripcion = "";
                pmontototal = 0;
                pcodempresa = 0;
                panulado = 0;
                pmultiplesFacturas = 0;
                pexcedente = 0;
                pesAdelanto = 0;
            }
        }
        /// <summary>
        /// Returns how many payments the company has, counting annulled ones too, because the query
        /// has no anulado filter.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            return int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM pago where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }
        /// <summary>
        /// Returns a display table ordered by codpago. anulado becomes the text 'ANULADO' or an
        /// empty string. nombreproveedor comes from the first matching proveedor row of the same
        /// company and is NULL when there is none.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            return conexion.DatosTabla("SELECT codpago,codproveedor,fecha,descripcion,montototal,(case when anulado=1 then 'ANULADO' else '' end) as anulado, (select top 1 nombre from proveedor c where c.codproveedor=pago.codproveedor and c.codempresa=pago.codempresa) as nombreproveedor FROM pago where  codempresa=" + codempresa.ToString() + " order by codpago");
        }

        public DataTable ObtenerAdelantos(int codempresa, string codproveedor)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();            
            return conexion.DatosTabla("declare @codempresa int ="+ codempresa.ToString() + "  select codpago as Pago, Numero,convert(varchar," +
                "CONVERT (char(10),  (select fecemis from Documcp where codempresa=@codempresa and Documcp.numero=DetallePagoDocumcp.numero" +
                " and tipodoc='ADEL'), 103)) as Fecha,  numerodocprov as Documento, montoabono as Monto, " +
                "(select top 1 saldo from documcp do where do.tipodoc = 'ADEL'   and DetallePagoDocumcp.numero =do.numero" +
                " and DetallePagoDocumcp.codempresa =do.codempresa) as Saldo" +
                " from DetallePagoDocumcp where codempresa = @codempresa and tipodoc = 'ADEL' and codpago in " +
                " (select codpago from DetallePagoDocumcp where codempresa = @codempresa and tipodoc = 'PROVI' and " +
                " numero in (select codprovision from provision where codempresa = @codempresa and codproveedor = '" + (codproveedor ?? "").Replace("'", "''")+"') "+
                " and codpago in (select codpago from pago where codempresa = @codempresa and anulado = 0))");
        }

        
        /// <summary>
        /// Returns whatever the spPagosTodos procedure produces for the company; despite the name,
        /// no page arguments are passed.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            return conexion.DatosTabla("exec spPagosTodos " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// totalpaginas uses integer division: 25 rows at 10 per page gives (25-1)/10+1 = 3, and 0
        /// rows gives (-1)/10+1 = 1, because T-SQL truncates toward zero, so an empty result still
        /// reports one page. strsql is inserted directly before "codempresa=", so it must be empty
        /// or end with a connector such as "and ". strsql2 is placed inside single quotes
        /// unchanged, so any quote in it must already be doubled.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Pago where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(reg["totalpaginas"].ToString());
            
            return conexion.DatosTabla("exec spPagopaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());
        }

        /// <summary>
        /// Sends the loaded pcodempresa, pcodpago and pfecha to spCorrijeFechas_PAgo, so the object
        /// must be filled first. The date goes as yyyyMMdd, a form SQL Server reads the same way
        /// under any language setting. The int argument is passed through unchanged.
        /// </summary>
        public void ModificarFecha(int CorregirMov_Si_NO)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "exec spCorrijeFechas_PAgo "
                + pcodempresa.ToString() + " , " + pcodpago.ToString() + " ,'" + pfecha.ToString("yyyyMMdd") + "'," + CorregirMov_Si_NO.ToString();
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// True when at least one row matches the pair (codpago, codempresa). The count comes back
        /// as text and is parsed before the comparison.
        /// </summary>
        public bool ExisteReg(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            if (int.Parse(conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM Pago where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts eight columns; multiplesFacturas and excedente are not written here, and
        /// ActualizaMultiplesFacturas and ActualizaExcedente set them separately. Replace(",", ".")
        /// turns a culture decimal comma into the point SQL expects, for example 1234,5 becomes
        /// 1234.5. The default double format has no group separators, so no other commas appear.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "insert into Pago(codpago,codproveedor,fecha,descripcion,montototal,codempresa,anulado,esAdelanto) values (" + pcodpago.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa.ToString() + ", " + panulado.ToString() + ", "+pesAdelanto.ToString()+")";
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same insert text as Agregar, executed through ActualizarTablaTransaccion.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "insert into Pago(codpago,codproveedor,fecha,descripcion,montototal,codempresa,anulado,esAdelanto) values (" + pcodpago.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "'," + pmontototal.ToString().Replace(",", ".") + ", " + pcodempresa.ToString() + ", " + panulado.ToString() + ", "+pesAdelanto.ToString()+")";
            conexion.ActualizarTablaTransaccion(sql);
        }

        /// <summary>
        /// Reads the next payment number from the first column of the row returned by spcorrePago.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            return int.Parse(conexion.RegistroTabla("exec spcorrePago " + codempresa.ToString() + " ")[0].ToString());
        }

        /// <summary>
        /// Same as ObtenerNumero, but through spcorrePago_Atomico.
        /// </summary>
        public int ObtenerNumeroAtomico(int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            return int.Parse(conexion.RegistroTabla("exec spcorrePago_Atomico " + codempresa.ToString() + " ")[0].ToString());
        }

        /// <summary>
        /// The procedure's row must carry the page number in column 0 and the row-within-page in
        /// column 1. Both are parsed as ints into the out parameters.
        /// </summary>
        public void ObtenerPosicion(int codpago, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.spPagoUbicacionPaginado " + codempresa.ToString() + "," + codpago.ToString() + "," + registrospagina.ToString());
            pagina = int.Parse(reg[0].ToString());
            fila = int.Parse(reg[1].ToString());
        }

        /// <summary>
        /// Updates codproveedor, fecha, descripcion and montototal. codpago and codempresa are set
        /// to the same values used in the WHERE clause, so the key never changes. anulado,
        /// esAdelanto, multiplesFacturas and excedente are left untouched.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update pago set codpago=" + pcodpago.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", codempresa=  " + pcodempresa.ToString() + " where codpago=" + pcodpago.ToString() + " and codempresa=" + pcodempresa.ToString();
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same update text as Modificar, executed through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion()
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update pago set codpago=" + pcodpago.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', montototal=" + pmontototal.ToString().Replace(",", ".") + ", codempresa=  " + pcodempresa.ToString() + " where codpago=" + pcodpago.ToString() + " and codempresa=" + pcodempresa.ToString();
            conexion.ActualizarTablaTransaccion(sql);
        }

        /// <summary>
        /// Deletes only the pago row; this statement does not touch detail tables such as
        /// DetallePagoDocumcp or DetallePagoForma.
        /// </summary>
        public void Eliminar(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "Delete Pago where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Runs the annulment procedure through RegistroTabla and discards the returned row. The
        /// next two methods follow the same pattern and differ only in the procedure they call.
        /// </summary>
        public void AnularPago(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.spAnularPago " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularPagoMovimientos(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.spAnularPagosMultiples " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularPagoMovimientos_Revertir(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.AnularPagoMovimientos_Revertir " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// resultado is the first column of the row returned by spActivarPago; its meaning is set
        /// by that procedure.
        /// </summary>
        public void ActivarPago(int codpago, int codempresa, out int resultado)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.spActivarPago " + codpago.ToString() + ", " + codempresa.ToString() + " ");
            resultado = int.Parse(reg[0].ToString());
        }
        public void AnularPagoIntegrado(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.spPagoAnularIntegrado " + codpago.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Same as ActivarPago, but through spPagoActivarIntegrado.
        /// </summary>
        public void ActivarPagoIntegrado(int codpago, int codempresa, out int resultado)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataRow reg = conexion.RegistroTabla("exec dbo.spPagoActivarIntegrado " + codpago.ToString() + ", " + codempresa.ToString() + " ");
            resultado = int.Parse(reg[0].ToString());
        }
        /// <summary>
        /// Uses typed parameters; a null usuario is sent as DBNull, and the motivo text is fixed.
        /// The result sets are scanned in order, and the first table that has a Resultado column
        /// and at least one row supplies its last row. If no table qualifies,
        /// InvalidOperationException is thrown. That row must also contain Mensaje, and a NULL
        /// NumeroComprobante is reported as 0.
        /// </summary>
        public void ActivarPagoIntegradoContable(int codpago, int codempresa, string usuario, out int resultado, out string mensaje, out int numeroComprobante)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@codpago", SqlDbType.Int) { Value = codpago },
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50) { Value = usuario ?? (object)DBNull.Value },
                new SqlParameter("@motivo", SqlDbType.VarChar, 500) { Value = "Reactivacion de pago desde Legacy" }
            };

            DataSet ds = conexion.EjecutarSP("dbo.spPagoActivarIntegradoContable", parameters);
            DataRow contabilidad = null;
            foreach (DataTable tabla in ds.Tables)
            {
                if (tabla.Columns.Contains("Resultado") && tabla.Rows.Count > 0)
                {
                    contabilidad = tabla.Rows[tabla.Rows.Count - 1];
                    break;
                }
            }

            if (contabilidad == null)
            {
                throw new InvalidOperationException("La activacion contable del pago no devolvio un resultado valido.");
            }

            resultado = Convert.ToInt32(contabilidad["Resultado"]);
            mensaje = contabilidad["Mensaje"].ToString();
            numeroComprobante = contabilidad.IsNull("NumeroComprobante") ? 0 : Convert.ToInt32(contabilidad["NumeroComprobante"]);
        }
        /// <summary>
        /// Writes only the multiplesFacturas flag for the payment given by the arguments, not by
        /// the object's fields.
        /// </summary>
        public void ActualizaMultiplesFacturas(int esMultiFacturas, int codPago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update pago set multiplesFacturas=" + esMultiFacturas.ToString() + " where codPago=" + codPago.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same update as ActualizaMultiplesFacturas, executed through ActualizarTablaTransaccion.
        /// </summary>
        public void ActualizaMultiplesFacturasConTransaccion(int esMultiFacturas, int codPago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update pago set multiplesFacturas=" + esMultiFacturas.ToString() + " where codPago=" + codPago.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTablaTransaccion(sql);
        }

        /// <summary>
        /// Writes only excedente, with a decimal comma turned into a point the same way as in
        /// Agregar, for example 12,75 becomes 12.75.
        /// </summary>
        public void ActualizaExcedente(double excedente, int codPago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update pago set excedente=" + excedente.ToString().Replace(",", ".") + " where codPago=" + codPago.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same update as ActualizaExcedente, executed through ActualizarTablaTransaccion.
        /// </summary>
        public void ActualizaExcedenteConTrans(double excedente, int codPago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update pago set excedente=" + excedente.ToString().Replace(",", ".") + " where codPago=" + codPago.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTablaTransaccion(sql);
        }

        /// <summary>
        /// Returns the codpago of each detail line that applies invoice (FACT) number numero. A
        /// payment with several lines for that invoice appears once per line, because there is no
        /// DISTINCT.
        /// </summary>
        public DataTable PagosMultiplesFacturas(int numero, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            DataTable tabla = conexion.DatosTabla("select codpago FROM DetallePagoDocumcp where TIPODOC= 'FACT' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString());
            return tabla;
        }

        /// <summary>
        /// Updates only fecha and descripcion of the loaded payment; amount, supplier and flags are
        /// kept.
        /// </summary>
        public void ModificarComentario()
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "update Pago set fecha='" + pfecha.ToString("yyyyMMdd") + "', descripcion='" + pdescripcion.Replace("'", "''") + "' where codpago=" + pcodpago.ToString() + " and codempresa=" + pcodempresa.ToString();
            conexion.ActualizarTabla(sql);
        }

        /// <summary>
        /// Lists every detail line of the payment, of any tipodoc. The Compra lookups only match
        /// when tipodoc is 'FACT', so other lines get the placeholders 01/01/1901, '', 0 and ''.
        /// The supplier name is found through the codproveedor of the purchase.
        /// </summary>
        public DataTable ObtenerComprasAplicadasPago(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "select dpd.tipodoc, dpd.numero as documento, dpd.numerodocprov, dpd.montoabono, "
                       + "isnull((select top 1 c.fecemis from Compra c where c.codempresa=dpd.codempresa and c.codcompra=dpd.numero and dpd.tipodoc='FACT'), '01/01/1901') as fechadoc, "
                       + "isnull((select top 1 c.serie + '-' + c.nrodoc from Compra c where c.codempresa=dpd.codempresa and c.codcompra=dpd.numero and dpd.tipodoc='FACT'),'') as nrodoc, "
                       + "isnull((select top 1 c.total from Compra c where c.codempresa=dpd.codempresa and c.codcompra=dpd.numero and dpd.tipodoc='FACT'),0) as totaldoc, "
                       + "isnull((select top 1 c.status from Compra c where c.codempresa=dpd.codempresa and c.codcompra=dpd.numero and dpd.tipodoc='FACT'),'') as statusdoc, "
                       + "isnull((select top 1 p.nombre from Proveedor p where p.codempresa=dpd.codempresa and p.codproveedor=( "
                       + "    select top 1 c.codproveedor from Compra c where c.codempresa=dpd.codempresa and c.codcompra=dpd.numero and dpd.tipodoc='FACT' )),'') as proveedor "
                       + "from DetallePagoDocumcp dpd "
                       + "where dpd.codempresa=" + codempresa.ToString() + " and dpd.codpago=" + codpago.ToString() + " "
                       + "order by dpd.tipodoc, dpd.numero";
            return conexion.DatosTabla(sql);
        }

        /// <summary>
        /// Lists the payment's forms of payment ordered by registro, with a NULL NC shown as 0.
        /// Bank names are matched by codbanco alone, while cash-box names are matched by company
        /// and codcaja; either one is '' when not found.
        /// </summary>
        public DataTable ObtenerFormasPagoPagoExtendido(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "select dpf.registro, dpf.tipo, dpf.nrodocumento, dpf.nrotarjeta, dpf.fechacheque, dpf.fechareal, dpf.codcaja, dpf.codcuenta, "
                       + "dpf.codbanco, dpf.monto, isnull(dpf.NC,0) as NC, dpf.movimiento, "
                       + "isnull((select top 1 b.nombre from Banco b where b.codbanco=dpf.codbanco),'') as nombrebanco, "
                       + "isnull((select top 1 ca.nombre from caja ca where ca.codempresa=dpf.codempresa and ca.codcaja=dpf.codcaja),'') as nombrecaja "
                       + "from DetallePagoForma dpf "
                       + "where dpf.codempresa=" + codempresa.ToString() + " and dpf.codpago=" + codpago.ToString() + " "
                       + "order by dpf.registro";
            return conexion.DatosTabla(sql);
        }

        /// <summary>
        /// Lists the withholdings linked to the payment. montoTotalDetalle is the sum of montototal
        /// over that withholding's detail lines, and it is 0 when there are none.
        /// </summary>
        public DataTable ObtenerRetencionesPago(int codpago, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            string sql = "select r.codRetencion, r.nroretencion, r.fecha as fechaRetencion, isnull(r.status,'') as estado, "
                       + "isnull(r.total,0) as total, isnull(r.nroautorizacion,'') as nroautorizacion, "
                       + "isnull((select sum(rd.montototal) from RetencionpDetalle rd where rd.codempresa=r.codempresa and rd.codRetencion=r.codRetencion),0) as montoTotalDetalle "
                       + "from RetencionP r "
                       + "where r.codempresa=" + codempresa.ToString() + " and r.codpago=" + codpago.ToString() + " "
                       + "order by r.codRetencion";
            return conexion.DatosTabla(sql);
        }
    }
}
