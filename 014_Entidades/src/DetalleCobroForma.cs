/*
 * Maps one payment-form line of a collection, a row of detallecobroforma keyed by registro,
 * codcobro and codempresa, between the database and an object. The three-argument constructor
 * loads a row into the private fields. The insert and update methods read those fields, so the
 * properties must be filled first; each builds a SQL text and sends it through DBDatos. Reads,
 * counts, deletes and deposit updates take their keys as arguments instead of using the fields.
 * Most writes come in pairs: the plain method calls ActualizarTabla and its ConTransaccion twin
 * sends the same statement through ActualizarTablaTransaccion.
 */
using DBAccess;
using System;
using System.Data;

namespace Entidades
{
    /// <summary>
    /// Data holder plus data-access methods; the properties are thin wrappers, and the SQL builders
    /// read the p-prefixed fields directly rather than the properties.
    /// </summary>
    public class DetalleCobroForma
    {
        private int pregistro;
        private int pcodcobro;
        private string ptipo;
        private string pnrodocumento;
        private string pnrotarjeta;
        private string pfechacheque;
        /// <summary>
        /// Code of a MovimientoCaja row; ObtenerTodos uses it to look up the date for types other
        /// than CHEQ, DEPO and TRAN, and Modificar sends zero or less as NULL.
        /// </summary>
        private int pmovimiento;
        private string pcodcaja;
        private string pcodcuenta;
        /// <summary>
        /// Amount held as double; every writer turns it into text with the current culture and then
        /// swaps a decimal comma for a point.
        /// </summary>
        private double pmonto;
        private int pcodempresa;
        private string plote;
        private int pcodfactura;
        private string pcodbanco;
        /// <summary>
        /// The constructor does not load this field and the inserts do not write it; the depositado
        /// column is changed through ActualizarDeposito, which takes its value as an argument.
        /// </summary>
        private int pdepositado;
        private int paux;
        private string psucursal;
        /// <summary>
        /// The only field the constructor guards against a NULL column; a NULL nc loads as 0.
        /// </summary>
        private double pnc;

        public int registro { get { return pregistro; } set { pregistro = value; } }

        public int codcobro { get { return pcodcobro; } set { pcodcobro = value; } }
        public string tipo { get { return ptipo; } set { ptipo = value; } }
        public string nrodocumento { get { return pnrodocumento; } set { pnrodocumento = value; } }
        public string nrotarjeta { get { return pnrotarjeta; } set { pnrotarjeta = value; } }
        public string fechacheque { get { return pfechacheque; } set { pfechacheque = value; } }

        public string codcaja { get { return pcodcaja; } set { pcodcaja = value; } }
        public string codcuenta { get { return pcodcuenta; } set { pcodcuenta = value; } }
        public double monto { get { return pmonto; } set { pmonto = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public int movimiento { get { return pmovimiento; } set { pmovimiento = value; } }
        public string lote { get { return plote; } set { plote = value; } }
        public int codfactura { get { return pcodfactura; } set { pcodfactura = value; } }
        public string codbanco { get { return pcodbanco; } set { pcodbanco = value; } }
        public int depositado { get { return pdepositado; } set { pdepositado = value; } }

        public int aux { get { return paux; } set { paux = value; } }
        public string sucursal { get { return psucursal; } set { psucursal = value; } }

        public double nc { get { return pnc; } set { pnc = value; } }

        /// <summary>
        /// Leaves every string field null. Agregar, AgregarConTransaccion and ModificarOLD call
        /// Replace on those fields, so set each string property before calling them; the Agregar2
        /// and Modificar methods turn null into an empty string themselves.
        /// </summary>
        public DetalleCobroForma()
        { 
        }

        /// <summary>
        /// Loads one row by the key triple. When no row matches, every field is reset to 0 or an
        /// empty string, except codempresa, which keeps the argument.
        /// </summary>
        public DetalleCobroForma(int registro, int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            DataRow Reg = accesoDatos.RegistroTabla("SELECT  registro,codcobro,tipo,nrodocumento,nrotarjeta,fechacheque,codcaja,codcuenta,monto,codempresa,movimiento,lote,codbanco,aux,sucursal,nc FROM detallecobroforma where registro=" +
                registro.ToString() + "  and codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa);
            if (Reg != null)
            {
                // ToString followed by int.Parse or double.Parse means codcobro, registro, monto,
                // movimiento and aux must not be NULL: a NULL column gives an empty string and
                // Parse throws FormatException. Both conversions use the current culture, so the
                // round trip agrees.
                pcodcobro = int.Parse(Reg["codcobro"].ToString());
                pregistro = int.Parse(Reg["registro"].ToString());
                ptipo = Reg["tipo"].ToString();
                pnrodocumento = Reg["nrodocumento"].ToString();
                pnrotarjeta = Reg["nrotarjeta"].ToString();
                pfechacheque = Reg["fechacheque"].ToString();
                pcodcaja = Reg["codcaja"].ToString();
                pcodcuenta = Reg["codcuenta"].ToString();
                pmonto = double.Parse(Reg["monto"].ToString());
                pmovimiento = int.Parse(Reg["movimiento"].ToString());
                // Taken from the argument rather than the row; the WHERE clause already forces the
                // two to be equal.
                pcodempresa = codempresa;
                plote = Reg["lote"].ToString();
                pcodbanco = Reg["codbanco"].ToString();
                paux = int.Parse(Reg["aux"].ToString());
                psucursal = Reg["sucursal"].ToString();
                // A NULL column compares equal to DBNull.Value and becomes 0 without parsing; any
                // other value is parsed, so a stored 12.5 loads as 12.5.
                pnc = Reg["nc"] == DBNull.Value ? 0 : double.Parse(Reg["nc"].ToString());
            }
            else
            {
                // Empty strings instead of null let the literal INSERT and ModificarOLD run after
                // a miss without a null error. codfactura and depositado are not in the select
                // list, so in both branches they stay at their default 0.
                pcodcobro = 0;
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
                plote = "";
                pcodbanco = "";
                paux = 0;
                psucursal = "";
                pnc = 0;
            }
        }

        /// <summary>
        /// Counts the lines of one collection for one company. COUNT(*) returns 0 rather than NULL
        /// when nothing matches, so an empty collection gives 0.
        /// </summary>
        public int CantReg(int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            var cr = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobroforma where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa);
            return int.Parse(cr["cantreg"].ToString());   
        }

        public DataTable ObtenerTodos(int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            // The returned fechacheque is computed and not the stored column. For CHEQ, DEPO and
            // TRAN it is the row's fechareal; for any other type it is the fecha of the
            // MovimientoCaja row whose codmovimiento equals movimiento. That row is found in the
            // same company. The scalar subquery yields NULL when no movement matches and must
            // match at most one row. Rows come back ordered by registro.
            return accesoDatos.DatosTabla("SELECT registro,codcobro,tipo,nrodocumento,nrotarjeta, case when tipo='CHEQ'  then fechareal when tipo='DEPO'  then fechareal when tipo='TRAN' then fechareal else (select fecha from MovimientoCaja where codempresa=" + codempresa + " and codmovimiento=movimiento)end AS  fechacheque,codcaja,codcuenta,monto,codempresa,movimiento,lote,codbanco,aux,nc   FROM detallecobroforma d where codcobro= " + codcobro.ToString() + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// True when at least one row matches the key triple; duplicates also give true, and the
        /// count itself is not returned.
        /// </summary>
        public bool ExisteReg(int registro, int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            var cr = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallecobroforma where registro=" + registro.ToString() + " and codcobro='" + codcobro.ToString() + "' and codempresa=" + codempresa);
            int cant = int.Parse(cr["cantreg"].ToString());
            if (cant > 0) return true;
            else return false;
        }

        /// <summary>
        /// Inserts the fields as one row with a literal INSERT. Unlike Agregar2, it writes no
        /// fechareal column and stores fechacheque as the text it holds.
        /// </summary>
        public void Agregar(DateTime fecha)
        {
            DBDatos accesoDatos = new DBDatos();

            string strSQL;
            // Quotes inside strings are doubled so the literal stays closed; a value 12'3 is
            // written as '12''3'. A monto of 1500.75 printed under a comma-decimal culture as
            // 1500,75 is sent as 1500.75.
            strSQL = "insert into detallecobroforma(codcobro,registro,tipo,nrodocumento,nrotarjeta,fechacheque,movimiento,codcaja,codcuenta,monto,codempresa,lote,codfactura,codbanco,aux,nc) values(" +
            pcodcobro.ToString() + "," + pregistro.ToString() + ",'" + ptipo.Replace("'", "''").ToString() + "','" + pnrodocumento.Replace("'", "''").ToString() + "','" +
            pnrotarjeta.Replace("'", "''").ToString() + "','" + pfechacheque.Replace("'", "''").ToString() + "'," + pmovimiento.ToString() + ",'" +
            pcodcaja.Replace("'", "''").ToString() + "','" + pcodcuenta.Replace("'", "''").ToString() + "'," + pmonto.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ",'" + plote.Replace("'", "''") +
                            "'," + pcodfactura.ToString() + ",'" + pcodbanco.Replace("'", "''") + "'," + aux.ToString() + "," + pnc.ToString().Replace(",", ".") + ")";
            //Log SQL y parámetros
            try
            {
                // Logging sits in its own try with an empty catch, so a failing logger cannot stop
                // the insert that follows.
                SqlLogger.Log(strSQL, null, string.Format("pcodcobro={0} pregistro={1} tipo={2} pfechacheque={3} pmonto={4}", pcodcobro, pregistro, ptipo, pfechacheque, pmonto));
            }
            catch (Exception) { }
            accesoDatos.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Builds exactly the same INSERT as Agregar, with the same preconditions, but sends it
        /// through ActualizarTablaTransaccion and skips the logging step.
        /// </summary>
        public void AgregarConTransaccion(DateTime fecha)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();

            string strSQL;
            strSQL = "insert into detallecobroforma(codcobro,registro,tipo,nrodocumento,nrotarjeta,fechacheque,movimiento,codcaja,codcuenta,monto,codempresa,lote,codfactura,codbanco,aux,nc) values(" +
            pcodcobro.ToString() + "," + pregistro.ToString() + ",'" + ptipo.Replace("'", "''").ToString() + "','" + pnrodocumento.Replace("'", "''").ToString() + "','" +
            pnrotarjeta.Replace("'", "''").ToString() + "','" + pfechacheque.Replace("'", "''").ToString() + "'," + pmovimiento.ToString() + ",'" +
            pcodcaja.Replace("'", "''").ToString() + "','" + pcodcuenta.Replace("'", "''").ToString() + "'," + pmonto.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ",'" + plote.Replace("'", "''") +
                            "'," + pcodfactura.ToString() + ",'" + pcodbanco.Replace("'", "''") + "'," + aux.ToString() + "," + pnc.ToString().Replace(",", ".") + ")";
            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }

        /// <summary>
        /// Inserts through the stored procedure spDetalleCobroForma_Insert instead of a literal
        /// INSERT; this is the insert path that passes fechareal, taken from the fecha argument.
        /// </summary>
        public void Agregar2(DateTime fecha)
        {
            DBDatos accesoDatos = new DBDatos();

            // Each string field is first coalesced to an empty string, so a null property is sent
            // as '' instead of throwing; quotes are then doubled to keep the literal closed.
            string tipo = (ptipo ?? "").ToString().Replace("'", "''");
            string nrodocumento = (pnrodocumento ?? "").ToString().Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").ToString().Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string codcaja = (pcodcaja ?? "").ToString().Replace("'", "''");
            string codcuenta = (pcodcuenta ?? "").ToString().Replace("'", "''");
            string lote = (plote ?? "").ToString().Replace("'", "''");
            string codbanco = (pcodbanco ?? "").ToString().Replace("'", "''");
            // double.ToString with the default format uses no group separators, so swapping the
            // decimal comma is enough to give a point-decimal number the SQL text can read.
            string monto_str = pmonto.ToString().Replace(",", ".");
            // Year, month and day as eight digits with no separators, a form SQL Server reads the
            // same way whatever its language or date-format setting.
            string fechareal = fecha.ToString("yyyyMMdd");
            string nc_str = pnc.ToString().Replace(",", ".");

            // Parameters are passed by name, so their order in the text does not need to match the
            // procedure's declaration.
            string strSQL = "EXEC dbo.spDetalleCobroForma_Insert " +
                "@codcobro=" + pcodcobro.ToString() + "," +
                "@registro=" + pregistro.ToString() + "," +
                "@tipo='" + tipo + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fechareal + "'," +
                "@movimiento=" + pmovimiento.ToString() + "," +
                "@codcaja='" + codcaja + "'," +
                "@codcuenta='" + codcuenta + "'," +
                "@monto=" + monto_str + "," +
                "@codempresa=" + pcodempresa.ToString() + "," +
                "@lote='" + lote + "'," +
                "@codfactura=" + pcodfactura.ToString() + "," +
                "@codbanco='" + codbanco + "'," +
                "@aux=" + paux.ToString() + "," +
                "@nc=" + nc_str + ";";

            accesoDatos.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Same parameter preparation and EXEC as Agregar2, sent through ActualizarTablaTransaccion
        /// instead of ActualizarTabla.
        /// </summary>
        public void Agregar2ConTransaccion(DateTime fecha)
        {
            DBDatos accesoDatos = new DBDatos();

            string tipo = (ptipo ?? "").ToString().Replace("'", "''");
            string nrodocumento = (pnrodocumento ?? "").ToString().Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").ToString().Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string codcaja = (pcodcaja ?? "").ToString().Replace("'", "''");
            string codcuenta = (pcodcuenta ?? "").ToString().Replace("'", "''");
            string lote = (plote ?? "").ToString().Replace("'", "''");
            string codbanco = (pcodbanco ?? "").ToString().Replace("'", "''");
            string monto_str = pmonto.ToString().Replace(",", ".");
            string fechareal = fecha.ToString("yyyyMMdd");
            string nc_str = pnc.ToString().Replace(",", ".");

            string strSQL = "EXEC dbo.spDetalleCobroForma_Insert " +
                "@codcobro=" + pcodcobro.ToString() + "," +
                "@registro=" + pregistro.ToString() + "," +
                "@tipo='" + tipo + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fechareal + "'," +
                "@movimiento=" + pmovimiento.ToString() + "," +
                "@codcaja='" + codcaja + "'," +
                "@codcuenta='" + codcuenta + "'," +
                "@monto=" + monto_str + "," +
                "@codempresa=" + pcodempresa.ToString() + "," +
                "@lote='" + lote + "'," +
                "@codfactura=" + pcodfactura.ToString() + "," +
                "@codbanco='" + codbanco + "'," +
                "@aux=" + paux.ToString() + "," +
                "@nc=" + nc_str + ";";

            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }

        /// <summary>
        /// Updates through spDetalleCobroForma_Update with the same null and quote handling as
        /// Agregar2. A movimiento of zero or less is sent as the bare keyword NULL, not as a quoted
        /// string. For example, -1 and 0 both become NULL, while 57 stays 57.
        /// </summary>
        public void Modificar(DateTime fecha)
        {
            DBDatos accesoDatos = new DBDatos();

            string tipo = (ptipo ?? "").ToString().Replace("'", "''");
            string nrodocumento = (pnrodocumento ?? "").ToString().Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").ToString().Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string codcaja = (pcodcaja ?? "").ToString().Replace("'", "''");
            string codcuenta = (pcodcuenta ?? "").ToString().Replace("'", "''");
            string lote = (plote ?? "").ToString().Replace("'", "''");
            string codbanco = (pcodbanco ?? "").ToString().Replace("'", "''");
            string monto_str = pmonto.ToString().Replace(",", ".");
            string nc_str = pnc.ToString().Replace(",", ".");

            // si movimiento es 0 -> NULL real
            string movimiento_val = pmovimiento > 0 ? pmovimiento.ToString() : "NULL";

            string fechareal = fecha.ToString("yyyyMMdd");

            // codcobro, registro and codempresa lead the list; they are the key triple the other
            // methods use to find a row. Because they come from the fields, the object must have
            // been loaded or filled with the target row's keys first.
            string strSQL = "EXEC dbo.spDetalleCobroForma_Update " +
                "@codcobro=" + pcodcobro.ToString() + "," +
                "@registro=" + pregistro.ToString() + "," +
                "@codempresa=" + pcodempresa.ToString() + "," +

                "@tipo='" + tipo + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fechareal + "'," +
                "@movimiento=" + movimiento_val + "," +
                "@codcaja='" + codcaja + "'," +
                "@codcuenta='" + codcuenta + "'," +
                "@monto=" + monto_str + "," +
                "@lote='" + lote + "'," +
                "@codfactura=" + pcodfactura.ToString() + "," +
                "@codbanco='" + codbanco + "'," +
                "@aux=" + paux.ToString() + "," +
                "@nc=" + nc_str + ";";

            accesoDatos.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Same statement as Modificar, including the NULL rule for movimiento, sent through
        /// ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarConTransaccion(DateTime fecha)
        {
            DBDatos accesoDatos = new DBDatos();

            string tipo = (ptipo ?? "").ToString().Replace("'", "''");
            string nrodocumento = (pnrodocumento ?? "").ToString().Replace("'", "''");
            string nrotarjeta = (pnrotarjeta ?? "").ToString().Replace("'", "''");
            string fechacheque = (pfechacheque ?? "").ToString().Replace("'", "''");
            string codcaja = (pcodcaja ?? "").ToString().Replace("'", "''");
            string codcuenta = (pcodcuenta ?? "").ToString().Replace("'", "''");
            string lote = (plote ?? "").ToString().Replace("'", "''");
            string codbanco = (pcodbanco ?? "").ToString().Replace("'", "''");
            string monto_str = pmonto.ToString().Replace(",", ".");
            string nc_str = pnc.ToString().Replace(",", ".");

            // si movimiento es 0 -> NULL real
            string movimiento_val = pmovimiento > 0 ? pmovimiento.ToString() : "NULL";

            string fechareal = fecha.ToString("yyyyMMdd");

            string strSQL = "EXEC dbo.spDetalleCobroForma_Update " +
                "@codcobro=" + pcodcobro.ToString() + "," +
                "@registro=" + pregistro.ToString() + "," +
                "@codempresa=" + pcodempresa.ToString() + "," +

                "@tipo='" + tipo + "'," +
                "@nrodocumento='" + nrodocumento + "'," +
                "@nrotarjeta='" + nrotarjeta + "'," +
                "@fechacheque='" + fechacheque + "'," +
                "@fechareal='" + fechareal + "'," +
                "@movimiento=" + movimiento_val + "," +
                "@codcaja='" + codcaja + "'," +
                "@codcuenta='" + codcuenta + "'," +
                "@monto=" + monto_str + "," +
                "@lote='" + lote + "'," +
                "@codfactura=" + pcodfactura.ToString() + "," +
                "@codbanco='" + codbanco + "'," +
                "@aux=" + paux.ToString() + "," +
                "@nc=" + nc_str + ";";

            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }

        // Mantener la versión anterior como respaldo por si acaso
        public void ModificarOLD()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string strSQL;
            // Writes the row with a literal UPDATE located by registro, codcobro and codempresa.
            // movimiento is written as it is, so 0 stays 0. nc and fechareal are not touched, and
            // string fields must be non-null because Replace is called on them directly.
            strSQL = "update detallecobroforma set codcobro=" + pcodcobro.ToString() + ",registro=" + pregistro.ToString() + ",tipo='" + ptipo.Replace("'", "''").ToString() + "',nrodocumento='" +
            pnrodocumento.Replace("'", "''").ToString() + "',nrotarjeta='" + pnrotarjeta.Replace("'", "''").ToString() + "',fechacheque='" + pfechacheque.Replace("'", "''").ToString() +
            "',movimiento= " + pmovimiento.ToString() + ",codcaja='" + pcodcaja.Replace("'", "''").ToString() + "',codcuenta='" + pcodcuenta.Replace("'", "''").ToString() + "',monto=" + pmonto.ToString().Replace(",", ".")
             + ",codempresa=" + pcodempresa.ToString() + ",lote='" + plote.Replace("'", "''") + "',codfactura=" + pcodfactura.ToString() + ",codbanco='" + pcodbanco.Replace("'", "''")
             + "',aux= " + aux.ToString() + "  where registro=" + pregistro.ToString() + " and codcobro=" + pcodcobro.ToString() + " and codempresa=" + pcodempresa.ToString();
            accesoDatos.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Deletes every line of the collection for the company, whatever its registro; if no line
        /// matches, nothing is deleted.
        /// </summary>
        public void Eliminar(int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            strSQL = "Delete detallecobroforma where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa;
            accesoDatos.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Deletes only the line matching the full key triple; other lines of the same collection
        /// stay.
        /// </summary>
        public void EliminarRegistro(int registro, int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            strSQL = "Delete detallecobroforma where registro=" + registro + " and codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa;
            accesoDatos.ActualizarTabla(strSQL);
        }

        /// <summary>
        /// Same delete-all-lines statement as Eliminar, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(int codcobro, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string strSQL;
            strSQL = "Delete detallecobroforma where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa;
            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }

        /// <summary>
        /// Same single-line delete as EliminarRegistro, sent through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarRegistroConTransaccion(int registro, int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            strSQL = "Delete detallecobroforma where registro=" + registro + " and codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa;
            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }

        /// <summary>
        /// Sets only depositado and nrodeposito on the line matching the key triple; all other
        /// columns and the object's fields are left as they are.
        /// </summary>
        public void ActualizarDeposito(int depositado, int registro, int codcobro, int codempresa, int nrodeposito)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            strSQL = "update detallecobroforma set depositado =" + depositado.ToString() + ",nrodeposito=" + nrodeposito.ToString() + "  where registro=" + registro.ToString() + " and codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa;
            accesoDatos.ActualizarTabla(strSQL);
        }

        public void ActualizarDepositoRecaudacion(int recaudacion, int registro, int codcobro, int codempresa, int vinculado, int envioCuentaIngresos)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            // Arguments to spCobrosUpdate are positional, so their order here must match the
            // procedure's parameter order: recaudacion, registro, codcobro, codempresa, vinculado,
            // envioCuentaIngresos. Swapping two of them in this text would silently pass values to
            // the wrong parameters.
            strSQL = " exec spCobrosUpdate " + recaudacion.ToString() + "," + registro.ToString() + " ," + codcobro.ToString() + " ," + codempresa.ToString() + "," + vinculado.ToString() + "," + envioCuentaIngresos.ToString();
            accesoDatos.ActualizarTabla(strSQL);
        }

        public void ActualizarDepositoRecaudacionConTransaccion(int recaudacion, int registro, int codcobro, int codempresa, int vinculado, int envioCuentaIngresos)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            // Same positional call as ActualizarDepositoRecaudacion, sent through
            // ActualizarTablaTransaccion.
            strSQL = " exec spCobrosUpdate " + recaudacion.ToString() + "," + registro.ToString() + " ," + codcobro.ToString() + " ," + codempresa.ToString() + "," + vinculado.ToString() + "," + envioCuentaIngresos.ToString();
            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }

        public void ActualizarDepositoRecaudacion_Solo(int recaudacion, int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            // Passes only recaudacion, codcobro and codempresa, positionally and in that order,
            // with no registro to single out one line.
            strSQL = " exec spCobrosUpdate_SoloRecaudacion " + recaudacion.ToString() + "," + codcobro.ToString() + " ," + codempresa.ToString();
            accesoDatos.ActualizarTabla(strSQL);
        }

        public void ActualizarDepositoRecaudacion_SoloConTransaccion(int recaudacion, int codcobro, int codempresa)
        {
            DBDatos accesoDatos = new DBDatos();
            string strSQL;
            // Same call to spCobrosUpdate_SoloRecaudacion as the method above, sent through
            // ActualizarTablaTransaccion.
            strSQL = " exec spCobrosUpdate_SoloRecaudacion " + recaudacion.ToString() + "," + codcobro.ToString() + " ," + codempresa.ToString();
            accesoDatos.ActualizarTablaTransaccion(strSQL);
        }
    }
}
