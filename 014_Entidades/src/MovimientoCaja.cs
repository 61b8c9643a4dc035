/*
 * Reads and writes rows of the MovimientoCaja table, each keyed by codmovimiento and codempresa,
 * and makes a few linked changes in MovimientoAdicional, DetallePagoForma and the arqueo link.
 * Every method creates its own DBAccess.DBDatos and sends one SQL text or stored procedure call.
 * Only ObtenerPaginado uses typed SqlParameters; the rest build the text by joining strings,
 * escaping text with EscaparSql or Replace and writing dates as yyyyMMdd. Agregar, Modificar and
 * their Sp variants write the current field values, so the properties must be filled first, by
 * hand after the default constructor or by the loading constructor. Many writes come in two forms
 * that differ only in calling ActualizarTabla or ActualizarTablaTransaccion.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Instances hold no connection. Each method opens its own DBDatos, so calls share nothing
    /// except the fields that the write methods read.
    /// </summary>
    public class MovimientoCaja
    {
        private int pcodmovimiento;
        /// <summary>
        /// pcodcaja, pcodtipo, pdescripcion, pdocumento, porigen and pcodcuentaingresoegreso are
        /// escaped with string.Replace in the write methods, which throws NullReferenceException on
        /// null. The default constructor leaves them null, so they must be set before Agregar,
        /// Modificar or the Sp variants run.
        /// </summary>
        private string pcodcaja;
        /// <summary>
        /// ObtenerTodos shows 'I' as '+', 'E' as '-' and anything else as 'Err';
        /// IngresoNoJustificado counts only 'I' rows.
        /// </summary>
        private string pcodtipo;
        /// <summary>
        /// Every insert and update writes this as yyyyMMdd, so its time of day is never stored.
        /// </summary>
        private DateTime pfecha;
        /// <summary>
        /// The loading constructor reads this, but no insert or update here writes it.
        /// </summary>
        private DateTime pfechainc;
        private string pdescripcion;
        private string pdocumento;
        /// <summary>
        /// Sent to SQL through default ToString with commas turned into dots; see the example in
        /// Agregar.
        /// </summary>
        private double pmonto;
        private string porigen;
        private int pnroorigen;
        private int pcodempresa;
        private string pcodcuentaingresoegreso;
        /// <summary>
        /// ObtenerTodos labels 1 as 'ANU' and PremiosporVendedor skips rows where it is 1.
        /// Modificar does not write it.
        /// </summary>
        private int panulado;
        private string pdui;
        private string pgasto;
        private string pcentro;
        private double pbillete;
        private double pcambio;
        private string pcodsucursal;
        private string paux;
        private string pcliente;
        /// <summary>
        /// Loaded from column NCI, written back as NCI by Modificar and passed to the Sp
        /// procedures; Agregar does not insert it.
        /// </summary>
        private int pNC;
        /// <summary>
        /// aux is not in the loading constructor's SELECT, so it stays null after a row is loaded.
        /// The write methods pass it through EscaparSql, which turns null into an empty string.
        /// </summary>
        public string aux { get { return paux; } set { paux = value; } }
        /// <summary>
        /// Agregar and AgregarConTransaccion do not insert cliente; the Sp variants and Modificar
        /// do.
        /// </summary>
        public string cliente { get { return pcliente; } set { pcliente = value; } }
        public int NC { get { return pNC; } set { pNC = value; } }

        public int codmovimiento
        {
            get { return pcodmovimiento; }
            set { pcodmovimiento = value; }
        }

        public string codcaja
        {
            get { return pcodcaja; }
            set { pcodcaja = value; }
        }

        public string codtipo
        {
            get { return pcodtipo; }
            set { pcodtipo = value; }
        }

        public DateTime fecha
        {
            get { return pfecha; }
            set { pfecha = value; }
        }

        public DateTime fechainc
        {
            get { return pfechainc; }
            set { pfechainc = value; }
        }

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public string documento
        {
            get { return pdocumento; }
            set { pdocumento = value; }
        }

        public double monto
        {
            get { return pmonto; }
            set { pmonto = value; }
        }

        public string origen
        {
            get { return porigen; }
            set { porigen = value; }
        }

        public int nroorigen
        {
            get { return pnroorigen; }
            set { pnroorigen = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string codcuentaingresoegreso
        {
            get { return pcodcuentaingresoegreso; }
            set { pcodcuentaingresoegreso = value; }
        }

        public int anulado
        {
            get { return panulado; }
            set { panulado = value; }
        }
        public string dui
        {
            get { return pdui; }
            set { pdui = value; }
        }
        public string gasto
        {
            get { return pgasto; }
            set { pgasto = value; }
        }

        public string centro
        {
            get { return pcentro; }
            set { pcentro = value; }
        }

        public double billete
        {
            get { return pbillete; }
            set { pbillete = value; }
        }

        public double cambio
        {
            get { return pcambio; }
            set { pcambio = value; }
        }

        public string codsucursal
        {
            get { return pcodsucursal; }
            set { pcodsucursal = value; }
        }

        /// <summary>
        /// Leaves every field at its default value: strings null, numbers zero and dates
        /// DateTime.MinValue.
        /// </summary>
        public MovimientoCaja()
        {
        }

        /// <summary>
        /// Loads the row that matches both keys. If RegistroTabla returns null, every field gets an
        /// empty or zero value and both dates get 01/01/1901, so codmovimiento 0 is what a missing
        /// row leaves behind.
        /// </summary>
        public MovimientoCaja(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // codmovimiento is compared as a quoted literal and codempresa is not; when the column
            // is numeric, SQL Server converts the quoted text implicitly for the comparison.
            DataRow Datos = Conexion.RegistroTabla("SELECT codmovimiento,codcaja,codtipo,fecha,fechainc,descripcion,documento,monto,origen,nroorigen,codempresa,codcuentaingresoegreso,anulado,DUI,gasto,centro,billete,cambio,codsucursal,cliente,NCI FROM MovimientoCaja where codmovimiento='" + codmovimiento.ToString() + "' and codempresa=" + codempresa.ToString() + "");
            if (Datos != null)
            {
                pcodmovimiento = int.Parse(Datos["codmovimiento"].ToString());
                pcodcaja = Datos["codcaja"].ToString();
                pcodtipo = Datos["codtipo"].ToString();
                // A NULL date reads back as an empty string through ToString, so either date falls
                // back to 01/01/1901. Day and month are both 1 in that text, so it parses the same
                // under any day-month order.
                if (Datos["fechainc"].ToString() == "")
                    pfechainc = Convert.ToDateTime("01/01/1901");
                else
                    pfechainc = Convert.ToDateTime(Datos["fechainc"].ToString());
                if (Datos["fecha"].ToString() == "")
                    pfecha = Convert.ToDateTime("01/01/1901");
                else
                    pfecha = Convert.ToDateTime(Datos["fecha"].ToString());
                pdescripcion = Datos["descripcion"].ToString();
                pdocumento = Datos["documento"].ToString();
                // monto, nroorigen, codempresa, anulado, billete and cambio are parsed with no
                // empty check, so a NULL in any of them throws FormatException. The parse uses the
                // current culture, the same one ToString used, so a value such as 12.5
                // round-trips.
                pmonto = double.Parse(Datos["monto"].ToString());
                porigen = Datos["origen"].ToString();
                pnroorigen = int.Parse(Datos["nroorigen"].ToString());
                pcodempresa = int.Parse(Datos["codempresa"].ToString());
                pcodcuentaingresoegreso = Datos["codcuentaingresoegreso"].ToString();
                panulado = int.Parse(Datos["anulado"].ToString());
                // DataRow lookup falls back to a case-insensitive column match, so 'dui' finds the
                // DUI column selected above.
                pdui = Datos["dui"].ToString();
                pgasto = Datos["gasto"].ToString();
                pcentro = Datos["centro"].ToString();
                pcodsucursal = Datos["codsucursal"].ToString();
                pbillete = double.Parse(Datos["billete"].ToString());
                pcambio = double.Parse(Datos["cambio"].ToString());
                pcliente = Datos["cliente"].ToString();
                // NCI is the only numeric column that tolerates NULL; its empty text becomes 0.
                pNC = Datos["NCI"].ToString() == "" ? 0 : int.Parse(Datos["NCI"].ToString());
            }
            else
            {
                pcodmovimiento = 0;
                pcodcaja = "";
                pcodtipo = "";
                pfecha = Convert.ToDateTime("01/01/1901");
                pfechainc = Convert.ToDateTime("01/01/1901");
                pdescripcion = "";
                pdocumento = "";
                pmonto = 0;
                porigen = "";
                pnroorigen = 0;
                pcentro = "";
                pcodempresa = 0;
                pcodcuentaingresoegreso = "";
                panulado = 0;
                pdui = "";
                pgasto = "";
                pcentro = "";
                pcodsucursal = "";
                pbillete = 0;
                pcambio = 0;
                pcliente = "";
                pNC = 0;
            }
        }
        // Funcion para determinar cuantos registros figuran en la tabla MovimientoCaja
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // count(*) always yields one row and is never NULL, so the isnull wrapper returns the
            // count unchanged, which is 0 for a company with no movements.
            DataRow Cuenta = Conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoCaja where codempresa=" + codempresa.ToString() + "");
            int Cantidad = int.Parse(Cuenta["cantreg"].ToString());
            return Cantidad;
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Columns are aliased for display. Anulado shows 'ANU' for 1 and blank otherwise, Tipo
            // maps codtipo as in the field comment above, and Tagcod is always an empty string.
            // Every movement of the company is returned, with no date limit, newest code first.
            return Conexion.DatosTabla("declare @centro varchar(6)='' Select codmovimiento as Reg,case when Anulado=1 then 'ANU' else '' end as Anulado, codcaja as 'Cuenta',Fecha, descripcion as Comentario,Documento,Monto, Origen,nroorigen as 'N Origen',[codcuentaingresoegreso],[Dui],[Gasto],fechainc as fechaRegistro,codtipo,'' as Tagcod, centro as 'Centro C.',codarqueo,Billete,Cambio,codsucursal, case when codtipo='I' then '+'when codtipo='E' then '-' else 'Err' end as'Tipo',aux  From MovimientoCaja where Codempresa=" + codempresa.ToString() + "     order by codMovimiento desc");

        }
        public DataTable ObtenerTodos(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Dates go as unseparated yyyyMMdd text, which SQL Server reads the same under any
            // language or date-format setting. The caja code is escaped because it sits inside a
            // quoted literal. spMovimientoCaja_Consulta does the filtering.
            return Conexion.DatosTabla(" exec spMovimientoCaja_Consulta "
                                       + codempresa.ToString() + ", '" + inicio.ToString("yyyyMMdd") + "', '" + fin.ToString("yyyyMMdd") + "','" + EscaparSql(codcaja) + "'");
        }
        public DataTable ObtenerUnMovimiento(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Both integers are inlined unquoted. The result shape is whatever
            // spMovimientoCaja_Consulta_unMovimiento returns.
            return Conexion.DatosTabla(" exec spMovimientoCaja_Consulta_unMovimiento "
                                       + codempresa.ToString() + "," + codmovimiento.ToString() + "");
        }
        public DataTable ObtenerTodosNoVinculados(string codcaja, DateTime inicio, DateTime fin, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Uses the same argument order and formats as the ObtenerTodos range overload, but
            // calls spMovimientoCaja_Consulta_NoVinculado.
            return Conexion.DatosTabla(" exec spMovimientoCaja_Consulta_NoVinculado "
                                       + codempresa.ToString() + ", '" + inicio.ToString("yyyyMMdd") + "', '" + fin.ToString("yyyyMMdd") + "','" + EscaparSql(codcaja) + "'");
        }
        /// <summary>
        /// Unlike the other queries, every value goes in as a typed SqlParameter, so nothing here
        /// needs escaping. Unset nullable filters and blank strings reach the procedure as NULL,
        /// and the two flags go as bit 1 or 0.
        /// </summary>
        public DataSet ObtenerPaginado(FiltroMovimientoCajaPaginado filtro, int codempresa)
        {
            // A null filter is replaced by a new FiltroMovimientoCajaPaginado, so the procedure
            // runs with that type's default values.
            if (filtro == null)
                filtro = new FiltroMovimientoCajaPaginado();

            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            // Text filters pass through ValorONullMC, and a value longer than the NVarChar size
            // given is cut to that size when sent. Date filters keep only .Date, so any time of
            // day on either bound is dropped.
            SqlParameter[] parametros = new SqlParameter[] {
                new SqlParameter("@CodEmpresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@Pagina", SqlDbType.Int) { Value = filtro.Pagina },
                new SqlParameter("@TamanoPagina", SqlDbType.Int) { Value = filtro.TamanoPagina },
                new SqlParameter("@OrdenCampo", SqlDbType.NVarChar, 50) { Value = (object)filtro.OrdenCampo ?? DBNull.Value },
                new SqlParameter("@OrdenDireccion", SqlDbType.NVarChar, 4) { Value = (object)filtro.OrdenDireccion ?? DBNull.Value },
                new SqlParameter("@FiltroCodMovimiento", SqlDbType.Int) { Value = (object)filtro.FiltroCodMovimiento ?? DBNull.Value },
                new SqlParameter("@FiltroFechaDesde", SqlDbType.Date) { Value = filtro.FiltroFechaDesde.HasValue ? (object)filtro.FiltroFechaDesde.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroFechaHasta", SqlDbType.Date) { Value = filtro.FiltroFechaHasta.HasValue ? (object)filtro.FiltroFechaHasta.Value.Date : DBNull.Value },
                new SqlParameter("@FiltroCodCaja", SqlDbType.NVarChar, 20) { Value = ValorONullMC(filtro.FiltroCodCaja) },
                new SqlParameter("@FiltroCodTipo", SqlDbType.NVarChar, 10) { Value = ValorONullMC(filtro.FiltroCodTipo) },
                new SqlParameter("@FiltroDescripcion", SqlDbType.NVarChar, 200) { Value = ValorONullMC(filtro.FiltroDescripcion) },
                new SqlParameter("@FiltroDocumento", SqlDbType.NVarChar, 50) { Value = ValorONullMC(filtro.FiltroDocumento) },
                new SqlParameter("@FiltroMontoDesde", SqlDbType.Float) { Value = (object)filtro.FiltroMontoDesde ?? DBNull.Value },
                new SqlParameter("@FiltroMontoHasta", SqlDbType.Float) { Value = (object)filtro.FiltroMontoHasta ?? DBNull.Value },
                new SqlParameter("@FiltroOrigen", SqlDbType.NVarChar, 20) { Value = ValorONullMC(filtro.FiltroOrigen) },
                new SqlParameter("@FiltroNroOrigen", SqlDbType.Int) { Value = (object)filtro.FiltroNroOrigen ?? DBNull.Value },
                new SqlParameter("@FiltroAnulado", SqlDbType.Int) { Value = (object)filtro.FiltroAnulado ?? DBNull.Value },
                new SqlParameter("@FiltroSucursal", SqlDbType.NVarChar, 20) { Value = ValorONullMC(filtro.FiltroSucursal) },
                new SqlParameter("@FiltroCentro", SqlDbType.NVarChar, 20) { Value = ValorONullMC(filtro.FiltroCentro) },
                new SqlParameter("@FiltroAux", SqlDbType.NVarChar, 50) { Value = ValorONullMC(filtro.FiltroAux) },
                new SqlParameter("@FiltroGlobal", SqlDbType.NVarChar, 150) { Value = ValorONullMC(filtro.FiltroGlobal) },
                new SqlParameter("@SucursalContexto", SqlDbType.NVarChar, 20) { Value = ValorONullMC(filtro.SucursalContexto) },
                new SqlParameter("@CajaContexto", SqlDbType.NVarChar, 20) { Value = ValorONullMC(filtro.CajaContexto) },
                new SqlParameter("@OcultarAnulados", SqlDbType.Bit) { Value = filtro.OcultarAnulados ? 1 : 0 },
                new SqlParameter("@SoloNoVinculados", SqlDbType.Bit) { Value = filtro.SoloNoVinculados ? 1 : 0 }
            };

            // A null result becomes an empty DataSet, so callers always get an object back,
            // possibly with no tables.
            DataSet ds = conexion.EjecutarSP("dbo.sp_MovimientoCaja_ObtenerPaginado", parametros);
            if (ds == null)
                ds = new DataSet();
            // The first two result tables are renamed Movimientos and Metadatos so callers can
            // find them by name. A table that was not returned stays absent.
            if (ds.Tables.Count >= 1 && ds.Tables[0].TableName != "Movimientos")
                ds.Tables[0].TableName = "Movimientos";
            if (ds.Tables.Count >= 2 && ds.Tables[1].TableName != "Metadatos")
                ds.Tables[1].TableName = "Metadatos";
            return ds;
        }
        /// <summary>
        /// Maps null, empty or whitespace text to DBNull and otherwise trims it: "  C01 " is sent
        /// as "C01" and "   " as NULL.
        /// </summary>
        private static object ValorONullMC(string v)
        {
            return string.IsNullOrWhiteSpace(v) ? (object)DBNull.Value : v.Trim();
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a SQL string literal, and turns
        /// null into an empty string: it's becomes it''s.
        /// </summary>
        private static string EscaparSql(string v)
        {
            return v == null ? "" : v.Replace("'", "''");
        }

        public DataTable IngresoNoJustificado(String fecha, string sucursal, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Returns one row with two unnamed columns: the summed monto (0 when nothing matches)
            // and the count of 'I' movements with origen 'FA' for that day and branch. fecha is
            // inlined as given, so it must be in a form SQL Server accepts for the column.
            return Conexion.DatosTabla("select ISNULL((SUM(monto)),0),count(*)  From movimientocaja  where codempresa=" + codempresa.ToString() + " and codtipo='I' and origen='FA' and fecha='" + EscaparSql(fecha) + "' and codsucursal='" + EscaparSql(sucursal) + "'");
        }

        // Funcion para crear numero de movimiento automatico
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // The number is the first column of the first returned row, and a null row throws
            // here. Agregar and its variants insert codmovimiento as it is set and do not call
            // this themselves.
            DataRow Datos = Conexion.RegistroTabla("  exec spCorreMovCaj " + codempresa.ToString() + " ");
            int Numero = int.Parse(Datos[0].ToString());
            return Numero;
        }
        // Funcion para anular movimiento caja
        public void AnularMovimientoCaja(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // spAnularMovimientoCaja does the annulment; any row it returns is discarded.
            Conexion.RegistroTabla("exec dbo.spAnularMovimientoCaja " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
        }

        public void AnularMovimientoCajaConTransaccion(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Makes the same call as AnularMovimientoCaja, sent through
            // ActualizarTablaTransaccion.
            Conexion.ActualizarTablaTransaccion("exec dbo.spAnularMovimientoCaja " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
        }

        // Funcion para activar un movimiento en caso de haber sido anulado
        public void ActivarMovimientoCaja(int codmovimiento, int codempresa, out int resultado)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // The procedure's first returned column is parsed into resultado, and
            // spActivarMovimientoCaja decides what that value means. A null row or a non-numeric
            // value throws.
            DataRow Retorno = Conexion.RegistroTabla("exec dbo.spActivarMovimientoCaja " + codmovimiento.ToString() + ", " + codempresa.ToString() + " ");
            resultado = Int32.Parse(Retorno[0].ToString());
        }

        // Funcion para determinar si existe un Movimiento en caja o no
        public bool ExisteReg(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Counts instead of fetching the row: a count of 1 or more means the pair exists, and
            // 0 means it does not.
            DataRow rs = Conexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoCaja where codmovimiento='" + codmovimiento.ToString() + "' and codempresa=" + codempresa.ToString() + "");
            int Cantidad = int.Parse(rs["cantreg"].ToString());

            if (Cantidad > 0)
                return true;

            return false;
        }

        // Funcion para agregar un Movimiento Caja
        public void Agregar()
        {
            // Inserts a new row from the current fields. cliente, NCI, fechainc and codarqueo are
            // not in the column list.
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // monto is formatted with the current culture and its comma swapped for a dot, while
            // billete and cambio use InvariantCulture; both paths give a dot decimal. For example,
            // 12.5 under a comma culture turns "12,5" into "12.5".
            string insertarCaja = "insert into MovimientoCaja" +
                "(codmovimiento,codcaja,codtipo,fecha,descripcion,documento,monto,origen,nroorigen,codempresa,codcuentaingresoegreso,anulado,DUi,gasto,centro,billete,cambio,codsucursal,aux) " +
                "Values(" + codmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodtipo.Replace("'", "''") + "'" +
                ",'" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "','" + pdocumento.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + ",'" + porigen.Replace("'", "''") + "'," + nroorigen.ToString() + "" +
                ", " + pcodempresa.ToString() + ",'" + pcodcuentaingresoegreso.Replace("'", "''") + "'," + anulado.ToString() + ",'" + EscaparSql(pdui) + "','" + EscaparSql(pgasto) + "','" + EscaparSql(pcentro) + "'," + pbillete.ToString(CultureInfo.InvariantCulture) + "," + pcambio.ToString(CultureInfo.InvariantCulture) + ",'" + EscaparSql(pcodsucursal) + "','" + EscaparSql(paux) + "')";

            // ActualizarTabla runs the statement. AgregarConTransaccion builds the identical text
            // and changes only this call.
            Conexion.ActualizarTabla(insertarCaja);
        }

        // Funcion para agregar un Movimiento Caja
        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            string insertarCaja = "insert into MovimientoCaja" +
                "(codmovimiento,codcaja,codtipo,fecha,descripcion,documento,monto,origen,nroorigen,codempresa,codcuentaingresoegreso,anulado,DUi,gasto,centro,billete,cambio,codsucursal,aux) " +
                "Values(" + codmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodtipo.Replace("'", "''") + "'" +
                ",'" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "','" + pdocumento.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + ",'" + porigen.Replace("'", "''") + "'," + nroorigen.ToString() + "" +
                ", " + pcodempresa.ToString() + ",'" + pcodcuentaingresoegreso.Replace("'", "''") + "'," + anulado.ToString() + ",'" + EscaparSql(pdui) + "','" + EscaparSql(pgasto) + "','" + EscaparSql(pcentro) + "'," + pbillete.ToString(CultureInfo.InvariantCulture) + "," + pcambio.ToString(CultureInfo.InvariantCulture) + ",'" + EscaparSql(pcodsucursal) + "','" + EscaparSql(paux) + "')";

            // Sends the same INSERT as Agregar, through ActualizarTablaTransaccion.
            Conexion.ActualizarTablaTransaccion(insertarCaja);
        }

        /// <summary>
        /// Passes the fields by position to spMovimientoCajaInsert, so this order must match the
        /// procedure's parameters: empresa, movimiento, caja, tipo, fecha, descripcion, documento,
        /// monto, origen, nroorigen, cuenta, anulado, a literal 0, DUI, gasto, centro, billete,
        /// cambio, sucursal, aux, cliente, NCI, then the factura and codfactura arguments.
        /// </summary>
        public void AgregarSp(string factura, int codfactura)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            string insertarCaja = "exec spMovimientoCajaInsert " + pcodempresa.ToString() + "," + codmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodtipo.Replace("'", "''") + "'" +
                ",'" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "','" + pdocumento.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + ",'" + porigen.Replace("'", "''") + "'," + nroorigen.ToString() + "" +
                ",'" + pcodcuentaingresoegreso.Replace("'", "''") + "'," + anulado.ToString() + ",0,'" + EscaparSql(pdui) + "','" + EscaparSql(pgasto) + "'" +
                ",'" + EscaparSql(pcentro) + "'," + pbillete.ToString(CultureInfo.InvariantCulture) + "," + pcambio.ToString(CultureInfo.InvariantCulture) + ",'" + EscaparSql(pcodsucursal) + "','" + EscaparSql(paux) + "'" +
                ",'" + EscaparSql(pcliente) + "', " + pNC.ToString() + ",'" + EscaparSql(factura) + "'," + codfactura.ToString();


            Conexion.ActualizarTabla(insertarCaja);
        }

        public void ModificarSp(string factura, int codfactura)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Builds the same argument list as AgregarSp, literal 0 included, but calls
            // spMovimientoCajaUpdate.
            string insertarCaja = "exec spMovimientoCajaUpdate " + pcodempresa.ToString() + "," + codmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodtipo.Replace("'", "''") + "'" +
                ",'" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "','" + pdocumento.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + ",'" + porigen.Replace("'", "''") + "'," + nroorigen.ToString() + "" +
                ",'" + pcodcuentaingresoegreso.Replace("'", "''") + "'," + anulado.ToString() + ",0,'" + EscaparSql(pdui) + "','" + EscaparSql(pgasto) + "'" +
                ",'" + EscaparSql(pcentro) + "'," + pbillete.ToString(CultureInfo.InvariantCulture) + "," + pcambio.ToString(CultureInfo.InvariantCulture) + ",'" + EscaparSql(pcodsucursal) + "','" + EscaparSql(paux) + "'" +
                ",'" + EscaparSql(pcliente) + "', " + pNC.ToString() + ",'" + EscaparSql(factura) + "'," + codfactura.ToString();
            Conexion.ActualizarTabla(insertarCaja);
        }

        // Funcion para agregar un Movimiento Caja
        public void AgregarSpConTransaccion(string factura, int codfactura)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Makes the same call as AgregarSp, sent through ActualizarTablaTransaccion.
            string insertarCaja = "exec spMovimientoCajaInsert " + pcodempresa.ToString() + "," + codmovimiento.ToString() + ",'" + pcodcaja.Replace("'", "''") + "','" + pcodtipo.Replace("'", "''") + "'" +
                ",'" + pfecha.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''") + "','" + pdocumento.Replace("'", "''") + "'," + pmonto.ToString().Replace(",", ".") + ",'" + porigen.Replace("'", "''") + "'," + nroorigen.ToString() + "" +
                ",'" + pcodcuentaingresoegreso.Replace("'", "''") + "'," + anulado.ToString() + ",0,'" + EscaparSql(pdui) + "','" + EscaparSql(pgasto) + "'" +
                ",'" + EscaparSql(pcentro) + "'," + pbillete.ToString(CultureInfo.InvariantCulture) + "," + pcambio.ToString(CultureInfo.InvariantCulture) + ",'" + EscaparSql(pcodsucursal) + "','" + EscaparSql(paux) + "'" +
                ",'" + EscaparSql(pcliente) + "', " + pNC.ToString() + ",'" + EscaparSql(factura) + "'," + codfactura.ToString();

            Conexion.ActualizarTablaTransaccion(insertarCaja);
        }

        // Funcion para agregar un Movimiento adicional
        public void AgregarMov2(int codmovimiento, int codempresa, string tipoMov, double valor1, double valor2, double valor3, string codcliente, string nrodoc, string detalle)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();

            // Runs as one batch. @series takes the escaped nrodoc cut to 6 characters, and the
            // return value of spNumeroRetencionObmetro goes into @num. The stored nrodoc is
            // rebuilt as the first 3 characters, a dash, the next 3, a dash and @num padded to 9
            // digits: nrodoc "001002" with @num 45 stores "001-002-000000045". The values use
            // current-culture ToString with commas turned into dots.
            string insertarCaja = " declare @num int=0,@series varchar(6)='" + EscaparSql(nrodoc) + "' "
            + " exec @num = dbo.spNumeroRetencionObmetro @series," + codempresa.ToString()
                         + " insert into MovimientoAdicional(codmovimiento,tipoMov,valor1,valor2,valor3,codempresa,codcliente,nrodoc,detalle) "
                         + " Values(" + codmovimiento.ToString() + ",'" + EscaparSql(tipoMov) + "'," + valor1.ToString().Replace(",", ".") + ","
                         + valor2.ToString().Replace(",", ".") + "," + valor3.ToString().Replace(",", ".") + "," + codempresa.ToString() + ",'"
                         + EscaparSql(codcliente) + "',"
                         + "SUBSTRING(@series,1,3)+'-'+ SUBSTRING(@series,4,3)+ '-' +RIGHT('000000000' + ISNULL(CONVERT(VARCHAR,@num),''), 9),'"
                         + EscaparSql(detalle) + "')";

            // The number lookup and the insert go in one ActualizarTabla call, so both use the
            // same @series.
            Conexion.ActualizarTabla(insertarCaja);
        }

        public bool VerificarMovimientoAdicionalRegistrado(int codempresa, string codcliente, decimal valor, DateTime fecha)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // valor is written with InvariantCulture and fecha as yyyyMMdd, and the procedure's
            // result must have a column named Existe.
            string sql = "exec spVerificaMovimientoAdicionalRegistrado "
                         + codempresa.ToString()
                         + ",'" + EscaparSql(codcliente) + "'," + valor.ToString(CultureInfo.InvariantCulture) + ",'" + fecha.ToString("yyyyMMdd") + "'";

            DataTable dt = Conexion.DatosTabla(sql);
            // Returns true only when a row comes back and its Existe converts to 1; a null table,
            // no rows or any other value gives false. A DBNull Existe makes Convert.ToInt32 throw
            // InvalidCastException.
            return dt != null && dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0]["Existe"]) == 1;
        }

        public void AsignarFacturaSustento(int codempresa, int codmovimiento, int codfactura)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Links the movement to an invoice by setting codfactura. No other column changes, and
            // nothing happens if no row matches.
            Conexion.ActualizarTabla("update MovimientoCaja set codfactura=" + codfactura.ToString() + " where codempresa=" + codempresa.ToString() + " and codmovimiento=" + codmovimiento.ToString()); ;
        }

        public DataTable PremiosporVendedor(int codempresa, DateTime fecha, string sucursal, string vendedor)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Returns one row with one unnamed column: total valor2 minus total valor1 over
            // MovimientoAdicional rows joined to non-annulled movements of that date, where centro
            // equals the sucursal argument and Gasto equals vendedor. For example, valor2 summing
            // to 100 and valor1 to 30 gives 70, and no matches gives 0. The join uses
            // codmovimiento alone, and each side is filtered to the company separately.
            return Conexion.DatosTabla("select isnull(sum(valor2),0)-isnull(sum(valor1),0) "
                                        + " from MovimientoAdicional re "
                                        + " inner join MovimientoCaja de on re.codmovimiento=de.codmovimiento "
                                        + " where de.codempresa=" + codempresa.ToString() + " "
                                        + " and re.codempresa=" + codempresa.ToString() + " and de.fecha ='" + fecha.ToString("yyyyMMdd") + "' "
                                        + " and  de.anulado<>1"
                                        + " and (de.centro ='" + EscaparSql(sucursal) + "') "
                                        + " and Gasto='" + EscaparSql(vendedor) + "' ");
        }
        // Funcion para modificar un registro de MovimientoCaja
        public void Modificar()
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // codmovimiento and codempresa appear in both SET and WHERE with the same values, so
            // this method cannot change a row's key. anulado, centro, aux, fechainc and codarqueo
            // are left unchanged.
            string ActualizarCaja = "update MovimientoCaja set " +
                "  codmovimiento = " + codmovimiento.ToString() + "" +
                ",codcaja='" + pcodcaja.Replace("'", "''") + "',codtipo='" + pcodtipo.Replace("'", "''") + "'" +
                ",fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "'" +
                ",documento='" + pdocumento.Replace("'", "''") + "',monto=" + pmonto.ToString().Replace(",", ".") + ",origen='" + porigen.Replace("'", "''") + "'" +
                ", nroorigen = " + pnroorigen.ToString() + ", codempresa = " + pcodempresa.ToString() + "" +
                ",codcuentaingresoegreso='" + pcodcuentaingresoegreso.Replace("'", "''") + "',DUI='" + EscaparSql(pdui) + "',gasto='" + EscaparSql(pgasto) + "'" +
                ",billete=" + pbillete.ToString(CultureInfo.InvariantCulture) + ",cambio=" + pcambio.ToString(CultureInfo.InvariantCulture) + "" +
                ",codsucursal='" + EscaparSql(codsucursal) + "'  " +
                ",cliente='" + EscaparSql(pcliente) + "', NCI=" + pNC.ToString() +
                "where codmovimiento = '" + codmovimiento.ToString() + "' and codempresa=" + pcodempresa.ToString() + "";
            Conexion.ActualizarTabla(ActualizarCaja);
        }

        // Funcion para modificar un registro de MovimientoCaja
        public void ModificarConTransaccion()
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Sends the same UPDATE as Modificar, through ActualizarTablaTransaccion.
            string ActualizarCaja = "update MovimientoCaja set " +
                "  codmovimiento = " + codmovimiento.ToString() + "" +
                ",codcaja='" + pcodcaja.Replace("'", "''") + "',codtipo='" + pcodtipo.Replace("'", "''") + "'" +
                ",fecha='" + pfecha.ToString("yyyyMMdd") + "',descripcion='" + pdescripcion.Replace("'", "''") + "'" +
                ",documento='" + pdocumento.Replace("'", "''") + "',monto=" + pmonto.ToString().Replace(",", ".") + ",origen='" + porigen.Replace("'", "''") + "'" +
                ", nroorigen = " + pnroorigen.ToString() + ", codempresa = " + pcodempresa.ToString() + "" +
                ",codcuentaingresoegreso='" + pcodcuentaingresoegreso.Replace("'", "''") + "',DUI='" + EscaparSql(pdui) + "',gasto='" + EscaparSql(pgasto) + "'" +
                ",billete=" + pbillete.ToString(CultureInfo.InvariantCulture) + ",cambio=" + pcambio.ToString(CultureInfo.InvariantCulture) + "" +
                ",codsucursal='" + EscaparSql(codsucursal) + "'  " +
                ",cliente='" + EscaparSql(pcliente) + "', NCI=" + pNC.ToString() +
                "where codmovimiento = '" + codmovimiento.ToString() + "' and codempresa=" + pcodempresa.ToString() + "";
            Conexion.ActualizarTablaTransaccion(ActualizarCaja);
        }

        public void ModificarMov2(int codmovimiento, int codempresa, string tipoMov, double valor1, double valor2, string codcliente, string nrodoc, string detalle)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Targets the MovimientoAdicional rows of one movement and tipoMov. valor3 is left
            // unchanged, and nrodoc is stored exactly as given, not rebuilt as in AgregarMov2.
            string ActualizarCaja = "update MovimientoAdicional set valor1=" + valor1.ToString().Replace(",", ".") + ","
                + " valor2=" + valor2.ToString().Replace(",", ".") + ",codcliente='" + EscaparSql(codcliente) + "',nrodoc='" + EscaparSql(nrodoc) + "'"
                + ",detalle='" + EscaparSql(detalle) + "' where codmovimiento = " + codmovimiento.ToString() + " and tipoMov = '" + EscaparSql(tipoMov) + "' and codempresa=" + codempresa.ToString() + "";
            Conexion.ActualizarTabla(ActualizarCaja);
        }

        // Funcion para eliminar un registro de MovimientoCaja
        public void Eliminar(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Removes the row outright, unlike AnularMovimientoCaja, which goes through
            // spAnularMovimientoCaja. Related MovimientoAdicional rows are not touched here.
            string EliminarRegistro = "Delete MovimientoCaja where codmovimiento='" + codmovimiento.ToString() + "' and codempresa=" + codempresa.ToString() + "";
            Conexion.ActualizarTabla(EliminarRegistro);
        }

        // Funcion para eliminar un registro de MovimientoCaja
        public void EliminarConTransaccion(int codmovimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            string EliminarRegistro = "Delete MovimientoCaja where codmovimiento='" + codmovimiento.ToString() + "' and codempresa=" + codempresa.ToString() + "";
            // Sends the same DELETE as Eliminar, through ActualizarTablaTransaccion.
            Conexion.ActualizarTablaTransaccion(EliminarRegistro);
        }

        public void ActualizarArqueo(int codarqueo, int movimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Sets codarqueo to the given value without checking that such an arqueo exists.
            string sql = "update MovimientoCaja set codarqueo=" + codarqueo.ToString() + " where codmovimiento=" + movimiento.ToString() + " and codempresa=" + codempresa.ToString() + "";
            Conexion.ActualizarTabla(sql);
        }
        public void ActualizarComentario(string guiaAe, string comentario, string documento, DateTime fech, int movimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Arguments are positional: guiaAe, comentario, documento, the date as yyyyMMdd, then
            // movimiento and codempresa. spMovimientoCajaCorrijeComentario makes the change.
            string sql = "exec spMovimientoCajaCorrijeComentario '" + EscaparSql(guiaAe) + "','" + EscaparSql(comentario) + "','" + EscaparSql(documento) + "','" + fech.ToString("yyyyMMdd") + "' ," + movimiento.ToString() + " ," + codempresa.ToString();
            Conexion.ActualizarTabla(sql);
        }

        public void ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            // Changes only origen and nroorigen, the pair that ObtenerTodosOrigen uses to find
            // movements.
            string sql = "update Movimientocaja set origen='" + EscaparSql(origen) + "',nroorigen=" + numorigen.ToString() + " where codmovimiento = " + codmovi.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTabla(sql);
        }

        public void ModificarOrigenConTransaccion(string origen, int numorigen, int codmovi, int codempresa)
        {
            DBAccess.DBDatos conexion = new DBAccess.DBDatos();
            // Sends the same UPDATE as ModificarOrigen, through ActualizarTablaTransaccion.
            string sql = "update Movimientocaja set origen='" + EscaparSql(origen) + "',nroorigen=" + numorigen.ToString() + " where codmovimiento = " + codmovi.ToString() + " and codempresa=" + codempresa.ToString();
            conexion.ActualizarTablaTransaccion(sql);
        }

        public void ActualizarArqueo(string caja, string usuario, int codarqueo, int movimiento, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // codarqueo is taken from the caja row that has that code, status 'A', that usuario
            // and company, and whose codarqueo equals the one the Arqueo subquery returns among
            // rows where fechaini equals fechafin. When no caja row qualifies, ISNULL stores 0.
            string sql = " update MovimientoCaja set codarqueo=isnull((select codarqueo from caja where "
                + "codcaja='" + EscaparSql(caja) + "' and status='A' and usuario='" + EscaparSql(usuario) + "'  and codempresa= " + codempresa.ToString() + " "
                + "  and  caja.codarqueo=(select top 1 codarqueo from Arqueo where codempresa= " + codempresa.ToString() + " and fechaini=fechafin)),0) "
                + "where codmovimiento=" + movimiento.ToString() + " and codempresa=" + codempresa.ToString() + "";
            Conexion.ActualizarTabla(sql);
        }
        public void ModificarDatos(DateTime fech, string fechac, string codcuentabancaria, int movim, int codpago, int codempresa, string documento)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Sends two UPDATEs in one batch. First, the DetallePagoForma row for codpago and
            // movimiento gets the document, the account and the fechac text as given. Then the
            // MovimientoCaja row gets the same document, fech as yyyyMMdd and the account code,
            // stored in codcaja.
            string consulta = "update DetallePagoForma set nrodocumento='" + EscaparSql(documento) + "',codcuenta='" + EscaparSql(codcuentabancaria) + "',fechacheque='" + EscaparSql(fechac) + "' WHERE codpago=" + codpago.ToString() + " and movimiento=" + movim.ToString() + " and codempresa=" + codempresa.ToString() + "" +
                "  update MovimientoCaja set  documento='" + EscaparSql(documento) + "',fecha = '" + fech.ToString("yyyyMMdd") + "',codcaja='" + EscaparSql(codcuentabancaria) + "' where codmovimiento = '" + movim.ToString() + "' and codempresa=" + codempresa.ToString() + "";
            Conexion.ActualizarTabla(consulta);
        }
        /// Function to verify if exist data into MovimientoCaja
        public DataTable ExisteCodMovimiento(DateTime fecha, string tipodoc, double monto, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // string.Format writes the date inline as yyyy-MM-dd and the amount with
            // InvariantCulture. The rows returned are whatever spMovimientoCaja_Count produces.
            string sql = string.Format(@"EXEC dbo.spMovimientoCaja_Count {0}, '{1:yyyy-MM-dd}', '{2}', {3}",
                   codempresa,
                   fecha,
                   EscaparSql(tipodoc),
                   monto.ToString(CultureInfo.InvariantCulture));

            return Conexion.DatosTabla(sql);
        }

        public DataTable ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa)
        {
            DBAccess.DBDatos Conexion = new DBAccess.DBDatos();
            // Lists the movements that carry one origen and nroorigen pair, returning
            // codmovimiento as Codigo and codtipo as Tipo.
            return Conexion.DatosTabla("SELECT codmovimiento as Codigo,codcaja,codtipo as Tipo,Fecha,Descripcion,Documento,Monto  FROM MovimientoCaja where codempresa=" + codempresa.ToString() + " and nroorigen=" + nroOrigen.ToString() + " and origen= '" + EscaparSql(origen) + "' ");
        }

    }
}
