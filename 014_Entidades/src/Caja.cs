/*
 * Maps caja rows of one company and runs the queries around them: the linked ledger account in
 * cajacuenta, movements in MovimientoCaja, the session columns (usuario, status, codarqueo,
 * vendedor) and several stored procedures for lists, reports and retention checks. The lookup
 * constructors fill the private fields. Agregar, Modificar and ModificarEstado each write a
 * different subset of those fields, so a property is saved only by the method whose SQL names it.
 * Every method opens its own DBAccess.DBDatos and puts escaped strings and raw integers into SQL
 * text.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;


namespace Entidades
{
    public class Caja
    {

        private string pcodcaja;
        public string codcaja
        {
            get { return pcodcaja; }
            set { pcodcaja = value; }
        }
        private string pnombre;
        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        /// <summary>
        /// Stored as double. Agregar writes it with its decimal comma turned into a point;
        /// Modificar and ModificarEstado never write it.
        /// </summary>
        private double psaldo;
        public double saldo
        {
            get { return psaldo; }
            set { psaldo = value;}
        }
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private string pstatus;
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }
        private string pusuario;
        public string usuario
        {
            get { return pusuario; }
            set { pusuario = value; }
        }

        private string pvendedor;
        public string vendedor
        {
            get { return pvendedor; }
            set { pvendedor = value; }
        }

        /// <summary>
        /// Persisted only by ModificarEstado, together with usuario, status and vendedor.
        /// </summary>
        private int pcodarqueo;
        public int codarqueo
        {
            get { return pcodarqueo; }
            set { pcodarqueo = value; }
        }
        private int pinactiva;
        public int transitoria
        {
            get { return ptransitoria; }
            set { ptransitoria = value; }
        }
        private int ptransitoria;
        public int inactiva
        {
            get { return pinactiva; }
            set { pinactiva = value; }
        }
        
        /// <summary>
        /// Persisted by Agregar and Modificar; the lookup constructor reads a null column as 0.
        /// </summary>
        private int pcajachica;
        public int cajachica
        {
            get { return pcajachica; }
            set { pcajachica = value; }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null becomes "".
        /// </summary>
        private static string Esc(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        public Caja()
        {

        }
        /// <summary>
        /// Loads one caja by code and company. saldo and cajachica accept a null column as 0, but
        /// codarqueo, transitoria and inactiva go through int.Parse and throw when null. codempresa
        /// comes from the argument. When no row exists, every field is reset to "" or 0.
        /// </summary>
        public Caja( string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();

            DataRow dr = aux.RegistroTabla("SELECT codcaja,nombre,saldo,status,codarqueo,usuario,vendedor,inactiva,transitoria,cajachica FROM caja where codcaja='" + Esc(codcaja) + "' and codempresa=" + codempresa);
            if (dr != null)
            {
                this.pcodcaja = codcaja;
                this.pnombre = dr["nombre"].ToString();
                this.psaldo = dr["saldo"] == DBNull.Value ? 0 : double.Parse(dr["saldo"].ToString());
                this.pcodempresa = codempresa;
                this.pcodarqueo = int.Parse(dr["codarqueo"].ToString());
                this.ptransitoria = int.Parse(dr["transitoria"].ToString());
                this.pinactiva = int.Parse(dr["inactiva"].ToString());
                this.pcajachica = dr["cajachica"] == DBNull.Value ? 0 : int.Parse(dr["cajachica"].ToString());

                this.pusuario =dr["usuario"].ToString();
                this.pstatus = dr["status"].ToString();
                this.pvendedor = dr["vendedor"].ToString();




            }
            else
            {
              
                this.pcodcaja = "";
                this.pnombre = "";
                this.psaldo = 0;
                this.pcodempresa = 0;
                this.pcodarqueo = 0;
                this.ptransitoria = 0;
                this.pinactiva = 0;
                this.pcajachica = 0;
                this.pusuario = "";
                this.pstatus = "";
                this.pvendedor = "";
            }
        }

        /// <summary>
        /// Takes the first caja the server returns for the company; there is no ORDER BY, so which
        /// row that is isn't fixed. Only code, name, saldo, status and usuario are copied. When the
        /// company has none, codcaja becomes "N/A", the same code as the placeholder row that
        /// ObtenerTodos adds.
        /// </summary>
        public Caja(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();

            DataRow dr = aux.RegistroTabla("SELECT top 1 codcaja,nombre,saldo,usuario,status,inactiva,transitoria FROM caja where codempresa=" + codempresa );
            if (dr != null)
            {
                this.pcodcaja = dr["codcaja"].ToString();
                this.pnombre =dr["nombre"].ToString();
                this.psaldo =double.Parse( dr["saldo"].ToString());
                this.pcodempresa = codempresa;
                this.pstatus = dr["status"].ToString();
                this.pusuario = dr["usuario"].ToString();

            }
            else
            {
       
                this.pcodcaja ="N/A";
                this.pnombre = "";
                this.psaldo =0;
                this.pcodempresa = 0;
                this.pstatus = "";
                this.pusuario = "";
            }
        }

        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            return int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg FROM caja where codempresa=" + codempresa)["cantreg"].ToString());

        }


        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // UNION adds a placeholder row with code 'N/A' and saldo 0 to the real rows. The ORDER
            // BY sorts the whole union by code as text, so 'N/A' lands among the real codes and is
            // not fixed at the top.
            return aux.DatosTabla("SELECT codcaja,nombre, codcaja + ' ' +nombre as descripcioncaja, saldo FROM caja where  codempresa=" + codempresa + "  union select 'N/A', 'No Aplica', 'N/A - 00000000000000000000',0 order by codcaja");


        }
        public DataTable ObtenerCajaxSucursales(string usuario,int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // The rows and columns come from spBuscaCajaxSucursal; this method only passes the
            // escaped user and the company.
            return aux.DatosTabla(" exec spBuscaCajaxSucursal '" + Esc(usuario) + "'," + codempresa) ;

        }

        public DataTable ObtenerCajaxSucursales_Admin(string usuario, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            return aux.DatosTabla(" exec spBuscaCajaTodasAdmin '" + Esc(usuario) + "'," + codempresa);

        }

      

        public DataTable ReporteSaldosCajaVsMayor(
    int codempresa,
    string codcaja,
    decimal tolerancia,
    DateTime? desde = null,
    DateTime? hasta = null)
        {

            var aux = new DBAccess.DBDatos();
            // An empty or null codcaja is sent as SQL NULL rather than as an empty string.
            string caja = string.IsNullOrEmpty(codcaja) ? "NULL" : "'" + Esc(codcaja) + "'";
            // Invariant culture keeps the decimal point, e.g. 0.5m is sent as 0.5 and not as 0,5,
            // which would split into two arguments.
            string tol = tolerancia.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Dates are sent as yyyyMMdd text, which SQL Server reads the same way under any
            // language setting; a missing date becomes NULL.
            string d = desde.HasValue ? "'" + desde.Value.ToString("yyyyMMdd") + "'" : "NULL";
            string h = hasta.HasValue ? "'" + hasta.Value.ToString("yyyyMMdd") + "'" : "NULL";
            // @soloConGap and @detalleOrigen are always sent as 0, so callers can't change them
            // through this method.
            string sql =
                "EXEC dbo.spReporte_SaldosCaja @codempresa=" + codempresa +
                ", @codcaja=" + caja +
                ", @desde=" + d +
                ", @hasta=" + h +
                ", @soloConGap=0, @tolerancia=" + tol +
                ", @detalleOrigen=0";
            return aux.DatosTabla(sql);
        }
        public DataTable VerificarClientes(string codcliente, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // The stored procedure takes the company first and the client code second, which is
            // the reverse of this method's parameters.
            return aux.DatosTabla(" exec spCrearClientePronosticos22 " + codempresa + ",'" + Esc(codcliente) + "'");

        }
        /// <summary>
        /// Returns "" when the procedure's first row has ok = 1, otherwise that row's mensaje. A
        /// null or empty result gives a fixed Spanish message, and a null ok column makes
        /// Convert.ToInt32 throw. Decimals use invariant culture, e.g. 1234.5m goes out as 1234.5,
        /// and fecha goes out as yyyyMMdd.
        /// </summary>
        public string PrevalidarRetencionLoteria2(
    int codempresa,
    int codfactura,
    string codcliente,
    string serie,
    decimal premio,
    decimal pronostico,
    decimal retencion,
    DateTime fecha)
        {
            var aux = new DBAccess.DBDatos();
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;

            DataTable dt = aux.DatosTabla(
                "exec spRetencionLoteria2Prevalidar " +
                    codempresa + "," +
                    codfactura + ",'" +
                    (codcliente ?? "").Replace("'", "''") + "','" +
                    (serie ?? "").Replace("'", "''") + "'," +
                    premio.ToString(ci) + "," +
                    pronostico.ToString(ci) + "," +
                    retencion.ToString(ci) + ",'" +
                    fecha.ToString("yyyyMMdd") + "'"
            );

            if (dt == null || dt.Rows.Count == 0) return "No se pudo validar la retención.";
            int ok = Convert.ToInt32(dt.Rows[0]["ok"]);
            return ok == 1 ? "" : dt.Rows[0]["mensaje"].ToString();
        }





        /// <summary>
        /// Passes the arguments to DBDatos.CrearRetencion and packs its two out values into a
        /// Tuple: Item1 is the id and Item2 the number. codmovimiento defaults to 0 when omitted.
        /// </summary>
        public Tuple<int, string> CrearRetencion(DateTime fecha, int codempresa, string serie, int codmovimiento = 0)
        {
            int codretencion;
            string numero;

            var dbAccess = new DBAccess.DBDatos();
            dbAccess.CrearRetencion(fecha, codempresa, serie, out codretencion, out numero, codmovimiento);

            return Tuple.Create(codretencion, numero);
        }

        public DataTable CboCaja( int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Same rows as ObtenerTodos, with code and name aliased to Codigo and Nombre; ORDER BY
            // uses the alias.
            return aux.DatosTabla("SELECT codcaja as Codigo,Nombre, codcaja + ' ' +Nombre as descripcioncaja, saldo FROM caja where  codempresa=" + codempresa + "  union select 'N/A', 'No Aplica', 'N/A - 00000000000000000000',0 order by Codigo");


        }
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // SqlQuery is inserted unescaped before codempresa=, so it must be empty or end in a
            // connector such as "and ". Unlike ObtenerTodos, the description here puts the name
            // before the code.
            return aux.DatosTabla("SELECT codcaja,nombre, nombre + ' - ' +codcaja as descripcioncaja, saldo FROM caja where  " + SqlQuery + " codempresa=" + codempresa + "  order by codcaja");


        }

        public DataTable ObtenerTodos2(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Same as ObtenerTodos but without the 'N/A' placeholder row.
            return aux.DatosTabla("SELECT codcaja,nombre,nombre + ' - ' +codcaja as descripcioncaja, saldo FROM caja where  codempresa=" + codempresa + " order by codcaja");


        }

        public DataTable ObtenerTodosMovCja( int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            return aux.DatosTabla("SELECT codcaja as Codigo,Nombre, Saldo FROM caja where  codempresa=" + codempresa + " order by codcaja");


        }

        public DataTable ObtenerTodosMovCjaUnica(string caja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Returns at most the row for one caja, in the same Codigo/Nombre/Saldo shape as
            // ObtenerTodosMovCja.
            return aux.DatosTabla("SELECT codcaja as Codigo,Nombre, Saldo FROM caja where codcaja='" + Esc(caja)  + "' and codempresa=" + codempresa + " order by codcaja");


        }
        public bool ExisteReg(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            if (int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg FROM caja where codcaja='" + Esc(codcaja) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }



        }

        public DataTable BuscaCuentaContable(string cuenta, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Returns codcuentaactivo1 of the caja whose code is passed in the cuenta parameter;
            // codempresa is compared as quoted text.
            return aux.DatosTabla("select codcuentaactivo1 from cajacuenta where codcaja='" + Esc(cuenta) + "' and codempresa='" + codempresa + "'");
         
        }

        public bool ExistenMovimientos(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Counts every MovimientoCaja row of the caja, with no filter on anulado, so annulled
            // movements also make this true.
            if (int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoCaja where codcaja='" + Esc(codcaja) + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }



        }

        public bool ExisteCuentaCaja(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // True only when the account linked in cajacuenta exists in PlanContable. With no
            // link, the subquery yields NULL and nothing matches; with more than one link row for
            // the caja, SQL Server raises an error, because the subquery must return one value.
            if (int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg from PlanContable where codempresa=" + codempresa + " and codcuenta=(select codcuentaactivo1 from cajacuenta where codempresa=" + codempresa + " and codcaja='" + Esc(codcaja) + "') and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool ExisteCuentaCajaValida(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Same check as ExisteCuentaCaja, but the account also needs monetario = 'CAJ'.
            if (int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg from PlanContable where codempresa=" + codempresa + " and monetario='CAJ' and codcuenta=(select codcuentaactivo1 from cajacuenta where codempresa=" + codempresa + " and codcaja='" + Esc(codcaja) + "') and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        public string ObtenerCodArqueoCaja(string codcaja, string usuario, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Returns codarqueo only if the caja has status 'A', belongs to this usuario and
            // points to the arqueo picked by TOP 1 among those with fechaini equal to fechafin;
            // otherwise returns "0" as a string.
            DataRow dr = aux.RegistroTabla("select codarqueo from caja where codcaja='" + Esc(codcaja) + "' and status='A' and usuario='" + Esc(usuario) + "' and codempresa= " + codempresa + " and  caja.codarqueo=(select top 1 codarqueo from Arqueo where codempresa= " + codempresa + " and fechaini=fechafin)");

            if (dr == null)
            {

                return "0";

            }
            else
            {
             
                return dr[0].ToString(); 
            }


        }

        public void Agregar()
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // ToString uses the current culture, and replacing commas with points gives SQL a
            // valid literal, e.g. 1234,5 becomes 1234.5. Only code, name, saldo, company and
            // cajachica are inserted; pnombre must not be null because Replace is called on it
            // directly.
            string SqlQuery = "insert into caja(codcaja,nombre,saldo,codempresa,cajachica) values('" + Esc(pcodcaja) + "','" + pnombre.Replace("'", "''") + "'," + psaldo.ToString().Replace(",", ".") + "," + pcodempresa + ","+pcajachica+ ")";
            aux.ActualizarTabla(SqlQuery);

        }
        public void Modificar()
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // saldo and the session columns are left untouched, and the WHERE clause reuses the
            // assigned code and company, so effectively only nombre and cajachica change.
            string SqlQuery = "update caja set codcaja='" + Esc(pcodcaja) + "', nombre='" + pnombre.Replace("'", "''") + "',codempresa=" + pcodempresa + ",cajachica="+pcajachica+" where codcaja='" + Esc(pcodcaja) + "' and codempresa=" + pcodempresa;
            aux.ActualizarTabla(SqlQuery);

        }
        public bool TieneReposicionesCajaChica(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Counts movements of the caja that are not annulled, have origen 'BAN1' and use a
            // type whose operacion is 'I'; any such row returns true.
            return int.Parse(aux.RegistroTabla("select isnull(count(*),0) as cantreg FROM MovimientoCaja where codcaja='" + Esc(codcaja) + "' and codempresa=" + codempresa + " and origen='BAN1' and anulado=0 and codtipo in (select codtipo from TipoMovimientoCaja where operacion='I')")["cantreg"].ToString()) > 0;
        }
        public void Eliminar(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            string SqlQuery = "Delete caja where codcaja='" + Esc(codcaja) + "' and codempresa=" + codempresa;
            aux.ActualizarTabla(SqlQuery);

        }
        public void ActualizarSaldo(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {

        }
        public void ActualizarSaldoConTransaccion(string accion, string operacion, double monto, string codcuenta, int codempresa)
        {

        }
        public void ModificarEstado()
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Writes only the session columns of the current caja and leaves name, saldo and
            // cajachica as they are, so loading through the code constructor first keeps the rest
            // of the state.
            string SqlQuery = "update caja set usuario='" + Esc(pusuario) + "', codarqueo=" + pcodarqueo + ",status='" + Esc(pstatus) + " ',vendedor = '"+Esc(pvendedor)+"'  where codcaja='" + Esc(pcodcaja) + "' and codempresa=" + pcodempresa;
            aux.ActualizarTabla(SqlQuery);

        }

        public string ObtenerCaja_t2(string caja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Reads the sucursalD mapped to this company and caja as origin in
            // SucursalTransEmpresa; "0" when there is no mapping.
            DataRow dr = aux.RegistroTabla("select sucursalD from SucursalTransEmpresa where codempresaO=" + codempresa + " and sucursalO='" + Esc(caja)+"'");

            if (dr == null)
            {

                return "0";

            }
            else
            {
                return dr[0].ToString();
            }


        }
        public string ObtenerCtaCaja(string caja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Returns the linked ledger account, or "0" when the caja has no cajacuenta row.
            DataRow dr = aux.RegistroTabla("select cc.codcuentaactivo1 from cajacuenta cc where cc.codempresa=" + codempresa + " and cc.codcaja='" + Esc(caja)+ "'");

            if (dr == null)
            {

                return "0";

            }
            else
            {
                return dr[0].ToString();
            }


        }
        public void AgregarCuenta(string codcaja, string cuenta, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Inserts without checking for an existing link; the subqueries in ExisteCuentaCaja
            // expect at most one row per caja, and EliminarCtaCaja removes every link of a caja.
            string SqlQuery = "insert into cajacuenta(codcaja,codcuentaactivo1,codempresa) values ('" + Esc(codcaja) + "','" + Esc(cuenta) + "', " + codempresa + ")";
            aux.ActualizarTabla(SqlQuery);

        }
        public void EliminarCtaCaja(string codcaja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            string SqlQuery = "Delete cajacuenta where codcaja='" + Esc(codcaja) + "' and codempresa=" + codempresa;
            aux.ActualizarTabla(SqlQuery);

        }

        public int ObtenerUltnum(int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // TRY_CAST skips non-numeric codes and sorts the rest as numbers, e.g. codes '2', '10'
            // and 'A1' return 10, where a text sort would return 2. If no numeric code exists, 0
            // is returned.
            DataRow dr = aux.RegistroTabla("select codcaja From caja  where TRY_CAST(codcaja AS INT) IS NOT NULL and codempresa= " + codempresa + " order by TRY_CAST(codcaja AS INT) desc");
            if (dr == null)
            {

                return 0;
            }
            else
            {

                return int.Parse(dr[0].ToString());
            }
        }

        public DataTable SaldoCaja(string caja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Yields a one-column table that is empty when the caja doesn't exist, not a row with
            // 0.
            return aux.DatosTabla("SELECT saldo FROM caja where codempresa=" + codempresa + " and codcaja='" + Esc(caja) + "'");
        }
        public DataTable SaldoCaja_t2(string caja, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            // Runs the mapping in reverse: from the destination company and sucursalD it finds the
            // origin company and origin code, then reads that caja's saldo. No mapping yields an
            // empty table, and more than one matching mapping row makes the subquery fail.
            return aux.DatosTabla("SELECT saldo FROM caja where codempresa=(select codempresaO from SucursalTransEmpresa where codempresaD=" + codempresa + "  and sucursalD='" + Esc(caja) + "') and codcaja=(select sucursalO from SucursalTransEmpresa where codempresaD=" + codempresa + "  and sucursalD='" + Esc(caja) + "')");
        }

        public DataTable HistorialCorreccion(int codarqueo, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();
            
            // Lists Actividades entries of type 'ARQUEO' whose numero equals the arqueo code.
            return aux.DatosTabla("select usuario,total,fechainc from Actividades where tipodoc='ARQUEO' and numero=" + codarqueo + " and codempresa=" + codempresa);

        }
        public DataTable DatosDeposito(int codarqueo, int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();

            return aux.DatosTabla("select codcuentabancaria,referenciaDeposito,valor,tipo from Arqueoaux3 where codarqueo=" + codarqueo + " and codempresa=" + codempresa);

        }
        public DataTable DatosDepositoPendientes( DateTime hoy, string sucursal, int codarqueo,int codempresa)
        {
            DBAccess.DBDatos aux = new DBAccess.DBDatos();

            // Returns the day's deposit ('dp') and transfer ('tp') bank movements of the sucursal
            // that no ArqueoAux3 row references yet. tipo becomes 'T' for 'tp' and 'D' for all
            // others, so the columns match DatosDeposito plus codmovimiento. The date matches on
            // yyyyMMdd text.
            return aux.DatosTabla("select codcuentabancaria,documento as referenciaDeposito,monto as valor,case when codtipo ='tp' then 'T' else 'D' end as tipo,codmovimiento from MovimientoBanco where codtipo in ('dp','tp') and codempresa=" + codempresa + " and codsucursal='" + Esc(sucursal) + "' and fecha='" + hoy.ToString("yyyyMMdd") + "' and (select count(*) from ArqueoAux3 where codempresa="+codempresa+" and codmovimiento=movimientobanco.codmovimiento)=0");

        }




    }



}
