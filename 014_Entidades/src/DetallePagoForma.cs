/*
 * Represents one line of a payment's means of settlement in DetallePagoForma, keyed by codpago,
 * registro and codempresa. A line holds a type, document and card numbers, a cheque date, cash
 * box, account, bank, movement and amount. The key constructor loads a line. Agregar and Modificar
 * pass the fields, plus a date argument, to spDetallePagoForma_Insert and
 * spDetallePagoForma_Update, while AgregarOLD inserts directly. The other methods take their keys
 * as arguments to list lines, resolve registro numbers, or check whether a cheque or transfer
 * number appears in another non-voided payment. Every write goes through ActualizarTabla or
 * ActualizarTablaTransaccion of DBAccess.DBDatos.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Entidades
{
    public class DetallePagoForma
    {
        int pregistro, pcodpago;
        string ptipo, pnrodocumento, pnrotarjeta;
        /// <summary>
        /// The cheque date is held and sent as text, not as a DateTime.
        /// </summary>
        string pfechacheque;
        int pmovimiento;
        string pcodcaja, pcodcuenta;
        double pmonto;
        string pcodbanco;

        int pcodempresa;

        public int registro
        {
            set { pregistro = value; }
            get { return pregistro; }
        }
        public int codpago
        {
            set { pcodpago = value; }
            get { return pcodpago; }
        }
        public string tipo
        {
            set { ptipo = value; }
            get { return ptipo; }
        }
        public string nrodocumento
        {
            set { pnrodocumento = value; }
            get { return pnrodocumento; }
        }
        public string nrotarjeta
        {
            set { pnrotarjeta = value; }
            get { return pnrotarjeta; }
        }
        public string fechacheque
        {
            set { pfechacheque = value; }
            get { return pfechacheque; }
        }
        public string codcaja
        {
            set { pcodcaja = value; }
            get { return pcodcaja; }
        }
        public string codcuenta
        {
            set { pcodcuenta = value; }
            get { return pcodcuenta; }
        }
        public double monto
        {
            set { pmonto = value; }
            get { return pmonto; }
        }
        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }
        public string codbanco
        {
            set { pcodbanco = value; }
            get { return pcodbanco; }
        }

        public int movimiento
        {
            set { pmovimiento = value; }
            get { return pmovimiento; }
        }

        

        #region Constructores

        public DetallePagoForma()
        { }


        /// <summary>
        /// Loads one line by its three keys. codempresa always comes from the argument, even when
        /// no row is found, so a missing line keeps its company while every other field is zeroed
        /// or emptied.
        /// </summary>
        public DetallePagoForma(int registro, int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = clsdatos.RegistroTabla("SELECT  registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento,codbanco FROM DetallePagoForma where registro=" + registro + "  and codpago=" + codpago + " and codempresa=" + codempresa);
            if (dr != null)
            {
                pcodpago = int.Parse(dr["codpago"].ToString());
                pregistro = int.Parse(dr["registro"].ToString());
                ptipo = dr["tipo"].ToString();
                pnrodocumento = dr["nrodocumento"].ToString();
                pnrotarjeta = dr["nrotarjeta"].ToString();
                pfechacheque = dr["fechacheque"].ToString();
                pcodcaja = dr["codcaja"].ToString();
                pcodcuenta = dr["codcuenta"].ToString();
                // DBNull converts to an empty string, so a NULL monto or movimiento makes Parse
                // throw.
                pmonto = double.Parse(dr["monto"].ToString());
                pmovimiento = int.Parse(dr["movimiento"].ToString());
                pcodempresa= codempresa;

                pcodbanco = dr["codbanco"].ToString();
            }
            else
            {
                pcodpago = 0;
                pregistro = 0;
                ptipo = "";
                pnrodocumento = "";
                pnrotarjeta = "";
                pfechacheque = "";
                pcodcaja = "";
                pcodcuenta = "";
                pmonto = 0;
                pmovimiento = 0;
                pcodempresa = codempresa;

                pcodbanco = "";
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Counts the settlement lines of one payment, giving 0 when it has none.
        /// </summary>
        public int CantReg(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetallePagoForma where codpago=" + codpago + " and codempresa=" + codempresa)["cantreg"].ToString());
        }

        /// <summary>
        /// Looks up the registro of the payment line carrying nrodocumento; a null number is
        /// searched as ''.
        /// </summary>
        public int RegistroDoc(string nrodocumento, int codpago,int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            // Returns 0 when no line of the payment has that document number.
            DataRow dr = clsdatos.RegistroTabla("select registro FROM DetallePagoForma where codpago=" + codpago + " and codempresa="+codempresa +" and nrodocumento='" + (nrodocumento ?? "").Replace("'", "''") + "' ");
            return dr == null ? 0 : int.Parse(dr["registro"].ToString());
        }

        /// <summary>
        /// Also returns fechaReal, which the key constructor does not load.
        /// </summary>
        public DataTable ObtenerTodos(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,fechaReal,codcaja,codcuenta,monto,codempresa,movimiento,codbanco " + 
                                        " from DetallePagoForma d where codpago= " + codpago + "  and codempresa=" + codempresa + " order by registro");
        }
        /// <summary>
        /// Takes codpago as a list of codes, which ListaCodigos normalises before it goes into the
        /// in clause. Unlike ObtenerTodos, it omits codbanco and fechaReal.
        /// </summary>
        public DataTable ObtenerTodosPagoPlanificado(string codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento  from DetallePagoForma d where codpago in " + ListaCodigos(codpago) + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// Turns text such as ('12', 7) into (12,7). It trims the input, drops one pair of outer
        /// parentheses and splits on commas. Each part has spaces and quotes stripped and is
        /// re-rendered as an invariant-culture integer, so +5 becomes 5. A null or empty list
        /// leaves one empty part; that, or any non-integer part, makes int.Parse throw
        /// FormatException, and a value beyond the int range throws OverflowException.
        /// </summary>
        private static string ListaCodigos(string lista)
        {
            string contenido = (lista ?? "").Trim();
            if (contenido.StartsWith("(") && contenido.EndsWith(")"))
            {
                contenido = contenido.Substring(1, contenido.Length - 2);
            }
            string[] partes = contenido.Split(',');
            for (int i = 0; i < partes.Length; i++)
            {
                string valor = partes[i].Trim().Trim('\'').Trim();
                partes[i] = int.Parse(valor, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "(" + string.Join(",", partes) + ")";
        }
        /// <summary>
        /// Lists the settlement lines of every payment that has a document line with tipodoc equal
        /// to tipo and numero equal to codcompra. estado is 'Anulado' for voided payments, and ''
        /// otherwise or when the pago row is missing.
        /// </summary>
        public DataTable ObtenerTodosConsultaProveedor(int codcompra, string tipo, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT registro,codpago,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento," +
                                        " isnull((select case when anulado=1 then 'Anulado' else '' end from pago where codempresa=" + codempresa + " and codpago=d.codpago),'') as estado " +
                                        " from DetallePagoForma d where codpago in (select codpago from DetallePagoDocumcp where numero=" + codcompra + " and tipodoc='" + (tipo ?? "").Replace("'", "''") + "')  and codempresa=" + codempresa + " order by registro");
        }
        /// <summary>
        /// Compares codpago as a quoted literal even though it arrives as an int.
        /// </summary>
        public bool ExisteReg(int registro, int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            if (int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallepagoforma where registro=" + registro + " and codpago='" + codpago + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Agregar(DateTime fecha)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();

            string nrodocumento = (pnrodocumento ?? "").Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string fecharealSql = fecha.ToString("yyyyMMdd");

            string strsql =
                "EXEC dbo.spDetallePagoForma_Insert " +
                "@codpago=" + pcodpago + "," +
                "@registro=" + pregistro + "," +
                "@tipo='" + (ptipo ?? "").ToString().Replace("'", "''") + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fecharealSql + "'," +
                "@movimiento=" + pmovimiento + "," +
                "@codcaja='" + (pcodcaja ?? "").ToString().Replace("'", "''") + "'," +
                "@codcuenta='" + (pcodcuenta ?? "").ToString().Replace("'", "''") + "'," +
                "@codbanco='" + (pcodbanco ?? "").ToString().Replace("'", "''") + "'," +
                "@monto=" + pmonto.ToString().Replace(",", ".") + "," +
                "@codempresa=" + pcodempresa + ";";

            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Makes the same procedure call as Agregar but through ActualizarTablaTransaccion; both
        /// builders must pass the same parameters.
        /// </summary>
        public void AgregarConTransaccion(DateTime fecha)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();

            string nrodocumento = (pnrodocumento ?? "").Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string fecharealSql = fecha.ToString("yyyyMMdd");

            string strsql =
                "EXEC dbo.spDetallePagoForma_Insert " +
                "@codpago=" + pcodpago + "," +
                "@registro=" + pregistro + "," +
                "@tipo='" + (ptipo ?? "").ToString().Replace("'", "''") + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fecharealSql + "'," +
                "@movimiento=" + pmovimiento + "," +
                "@codcaja='" + (pcodcaja ?? "").ToString().Replace("'", "''") + "'," +
                "@codcuenta='" + (pcodcuenta ?? "").ToString().Replace("'", "''") + "'," +
                "@codbanco='" + (pcodbanco ?? "").ToString().Replace("'", "''") + "'," +
                "@monto=" + pmonto.ToString().Replace(",", ".") + "," +
                "@codempresa=" + pcodempresa + ";";

            clsdatos.ActualizarTablaTransaccion(strsql);
        }

        /// <summary>
        /// Inserts directly without fechareal. Unlike Agregar, it calls Replace and ToString on the
        /// text fields with no null fallback, so tipo, nrodocumento, nrotarjeta, fechacheque,
        /// codcaja, codcuenta and codbanco must all be set.
        /// </summary>
        public void AgregarOLD()
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "insert into DetallePagoForma(codpago,registro,tipo,nrodocumento,nrotarjeta,fechacheque,movimiento,codcaja,codcuenta,codbanco,monto,codempresa) " +
                            "values(" + pcodpago +
                            "," + pregistro +
                            ",'" + ptipo.ToString().Replace("'", "''") +
                            "','" + pnrodocumento.Replace("'", "''").ToString() +
                            "','" + pnrotarjeta.Replace("'", "''").ToString() +
                            "','" + pfechacheque.ToString().Replace("'", "''") +
                            "'," + pmovimiento +
                            ",'" + pcodcaja.ToString().Replace("'", "''") +
                            "','" + pcodcuenta.ToString().Replace("'", "''") +
                            "','" + pcodbanco.ToString().Replace("'", "''") +
                            "'," + pmonto.ToString().Replace(",", ".") +
                            "," + pcodempresa +
                            ")";


            clsdatos.ActualizarTabla(strsql);
        }

        public void Modificar(DateTime fecha)
        {
            string nrodocumento = (pnrodocumento ?? "").Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string fecharealSql = fecha.ToString("yyyyMMdd");

            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql =
                "EXEC dbo.spDetallePagoForma_Update " +
                "@codpago=" + pcodpago + "," +
                "@codempresa=" + pcodempresa + "," +
                "@registroActual=" + pregistro + "," +
                "@registroNuevo=" + pregistro + "," +
                "@tipo='" + (ptipo ?? "").ToString().Replace("'", "''") + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fecharealSql + "'," +
                "@movimiento=" + pmovimiento + "," +
                "@codcaja='" + (pcodcaja ?? "").ToString().Replace("'", "''") + "'," +
                "@codcuenta='" + (pcodcuenta ?? "").ToString().Replace("'", "''") + "'," +
                "@codbanco='" + (pcodbanco ?? "").ToString().Replace("'", "''") + "'," +
                "@monto=" + pmonto.ToString().Replace(",", ".") + ";";

            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Makes the same procedure call as Modificar, through ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion(DateTime fecha)
        {
            string nrodocumento = (pnrodocumento ?? "").Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string fecharealSql = fecha.ToString("yyyyMMdd");

            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql =
                "EXEC dbo.spDetallePagoForma_Update " +
                "@codpago=" + pcodpago + "," +
                "@codempresa=" + pcodempresa + "," +
                "@registroActual=" + pregistro + "," +
                "@registroNuevo=" + pregistro + "," +
                "@tipo='" + (ptipo ?? "").ToString().Replace("'", "''") + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fecharealSql + "'," +
                "@movimiento=" + pmovimiento + "," +
                "@codcaja='" + (pcodcaja ?? "").ToString().Replace("'", "''") + "'," +
                "@codcuenta='" + (pcodcuenta ?? "").ToString().Replace("'", "''") + "'," +
                "@codbanco='" + (pcodbanco ?? "").ToString().Replace("'", "''") + "'," +
                "@monto=" + pmonto.ToString().Replace(",", ".") + ";";

            clsdatos.ActualizarTablaTransaccion(strsql);
        }

        /// <summary>
        /// Deletes every settlement line of the payment.
        /// </summary>
        public void Eliminar(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete DetallePagoForma where codpago=" + codpago + " and codempresa=" + codempresa;
            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Performs the same delete as Eliminar, through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete detallepagoforma where codpago=" + codpago + " and codempresa=" + codempresa;
            clsdatos.ActualizarTablaTransaccion(strsql);
        }
        /// <summary>
        /// Deletes a single line by its three keys, through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarRegistroConTransaccion(int registro,int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete detallepagoforma where registro=" + registro + " and codpago=" + codpago + " and codempresa=" + codempresa;
            clsdatos.ActualizarTablaTransaccion(strsql);
        }
        /// <summary>
        /// nrocheque is an int written as text, so it matches only its plain digits with no leading
        /// zeros. The search is limited to the given bank account, the company and payments with
        /// anulado=0.
        /// </summary>
        public bool ChequeUsado(int registro, int codpago, int nrocheque,string codcuentabancaria, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            // The condition excludes only the current line of the current payment, so a cheque
            // number already used on any other line of the same bank account in any non-voided
            // payment counts as used.
            if (int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM pago p, detallepagoforma d where p.codpago=d.codpago and p.codempresa=d.codempresa and " +
                 " nrodocumento='" + nrocheque + "' and ((p.codpago<> " + codpago + ") or (registro <> " + registro + " and p.codpago= " + codpago +" )) and " +
                 " codcuenta='" + (codcuentabancaria ?? "").Replace("'", "''") + "' and anulado=0 and p.codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike ChequeUsado, this excludes the whole current payment rather than one line,
        /// matches on the settlement type instead of an account, and treats a payment as live when
        /// anulado&lt;&gt;1. count(*) is 0 when no other payment uses the number, which gives
        /// false.
        /// </summary>
        public bool TransferenciaRegistrada(string FormaPag, int codpago, string nrocheque,  int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            if (int.Parse(clsdatos.RegistroTabla("select count(*) as cantreg from DetallePagoForma where codempresa=" + codempresa + " and tipo='" + (FormaPag ?? "").Replace("'", "''") + "' and nrodocumento='" + (nrocheque ?? "").Replace("'", "''") + "' and DetallePagoForma.codpago <> " + codpago + "  and codpago in (select codpago from pago where codempresa=" + codempresa + " and anulado<>1)")["cantreg"].ToString()) > 0)
            {  
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
