/*
 * Reads and writes rows of the PlanContable table, which holds one company's chart of accounts, by
 * building SQL text and running it through DBDatos; every query is limited to a company code. An
 * instance gets its fields either from the (codcuenta, codempresa) constructor or through its
 * properties, and Agregar and Modificar then write those fields back. The other methods ignore
 * instance state, take their filters as arguments and return a DataTable, a count, a flag or a
 * stored-procedure result. Text values are placed inside quoted SQL literals with their single
 * quotes doubled, while integers are appended as they are. Account levels depend on code length:
 * ConfiguracionContable supplies the lengths nivel1 to nivel4, and codes longer than nivel4 are
 * the ones several queries treat as movement accounts.
 */
using DBAccess;
using System;
using System.Linq;
using System.Data.SqlClient;

namespace Entidades
{
    public class PlanContable
    {
       


        string pcodcuenta;

        public string codcuenta
        {
            get { return pcodcuenta; }
            set { pcodcuenta = value; }
        }
        string pdescripcion;

        public string descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }
        /// <summary>
        /// Backing field for inutilizado. The read queries here keep only rows where this column is
        /// 0, so any nonzero value hides the account from those lists.
        /// </summary>
        int pinutilizado;

        public int inutilizado
        {
            get { return pinutilizado; }
            set { pinutilizado = value; }
        }
        int pexc_pat;

        public int exc_pat
        {
            get { return pexc_pat; }
            set { pexc_pat = value; }
        }
        /// <summary>
        /// Backing field for monetario, a short type code. The queries compare it with 'GENE',
        /// 'CAJ', 'BCO', 'TARJ', 'GAST' and the literal text 'NULL'.
        /// </summary>
        string pmonetario;

        public string monetario
        {
            get { return pmonetario; }
            set { pmonetario = value; }
        }
        string ptipo_pat;

        public string tipo_pat
        {
            get { return ptipo_pat; }
            set { ptipo_pat = value; }
        }
        string pcentro;

        public string centro
        {
            get { return pcentro; }
            set { pcentro = value; }
        }
        int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
         int pmanejaauxiliar;

        public int manejaauxiliar
        {
            get { return pmanejaauxiliar; }
            set { pmanejaauxiliar = value; }
        }

       
        public PlanContable()
        {
            
        }

        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in a SQL literal, and
        /// maps null to an empty string. For example, O'Brien becomes O''Brien.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Loads one account by code and company. If no row comes back, every field is reset to an
        /// empty string or 0, so callers can tell "not found" by an empty codcuenta. A NULL in any
        /// of the four integer columns becomes "" through ToString, and int.Parse then throws a
        /// FormatException.
        /// </summary>
        public PlanContable(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            System.Data.DataRow fila;

            fila = dbdatos.RegistroTabla("SELECT codcuenta,descripcion,inutilizado,exc_pat,monetario,tipo_pat,codempresa,manejaauxiliar,centro " +
                " FROM PlanContable where codcuenta='" + Escapar(codcuenta) + "' and codempresa=" + codempresa);
            if (fila != null)
            {
                // Takes the code from the argument rather than from the row; the row was matched
                // on that same value.
                pcodcuenta = codcuenta;
                pdescripcion = fila["descripcion"].ToString();
                pinutilizado = int.Parse(fila["inutilizado"].ToString());
                pexc_pat = int.Parse(fila["exc_pat"].ToString());
                pmonetario = fila["monetario"].ToString();
                ptipo_pat = fila["tipo_pat"].ToString();
                pcentro = fila["centro"].ToString();
                pcodempresa = int.Parse(fila["codempresa"].ToString());
                pmanejaauxiliar = int.Parse(fila["manejaauxiliar"].ToString());
            }
            else
            {
                pcodcuenta = "";
                pdescripcion = "";
                pinutilizado = 0;
                pexc_pat = 0;
                pmonetario = "";
                ptipo_pat = "";
                pcentro = "";
                pcodempresa = 0;
                pmanejaauxiliar = 0;

            }

        }

         /// <summary>
         /// Returns how many accounts the company has, read from the single cantreg row; with no
         /// accounts the count is 0.
         /// </summary>
         public int CantReg(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            System.Data.DataRow fila;

            fila = dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM PlanContable where codempresa=" + codempresa);
            int cantidad = int.Parse(fila["cantreg"].ToString());

            return cantidad;

        }

        /// <summary>
        /// Returns all of the company's accounts, plus a Prefijo column holding the first four
        /// characters. Sorting by prefix, then length, then code groups each account under its
        /// four-character head. For example, 11, 1101, 110101 and 1102 come out in that order,
        /// because 11 has prefix "11", which sorts before "1101".
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,inutilizado,exc_pat,monetario,tipo_pat,manejaauxiliar,centro" +
                ",LEFT(codcuenta, 4) AS Prefijo" +
                " FROM PlanContable where codempresa=" + codempresa +
                " order by LEFT(codcuenta, 4),LEN(codcuenta),codcuenta;  ");
        }

        /// <summary>
        /// Joins the result account configured for the company in ConfiguracionContable with its
        /// plan row, returning that code and its description. The join needs matching codes for the
        /// same company, so nothing is returned when the account is missing from the plan.
        /// </summary>
        public System.Data.DataTable ObtenerCuentasApertura(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT cc.codcuentaresultados, pc.descripcion " +
                " FROM ConfiguracionContable cc " +
                " INNER JOIN PlanContable pc " +
                "    ON pc.codcuenta  = cc.codcuentaresultados " +
                "   AND pc.codempresa = cc.codempresa " +
                " WHERE cc.codempresa = " + codempresa + " ");
        }

        

        /// <summary>
        /// Code and name pairs for a combo box, covering every account of the company, including
        /// those with nonzero inutilizado.
        /// </summary>
        public System.Data.DataTable CboObtener(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta as Codigo,descripcion as Nombre FROM PlanContable where " +
                " codempresa=" + codempresa + " order by codcuenta");
        }


        /// <summary>
        /// Filters on an acepta_movimiento column that this class neither loads nor writes,
        /// together with inutilizado=0.
        /// </summary>
        public System.Data.DataTable CboObtenerCuentasMov(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta, descripcion FROM PlanContable where " +
                " acepta_movimiento=1 and inutilizado=0 and " +
                " codempresa=" + codempresa + " order by codcuenta");
        }

        /// <summary>
        /// SqlQuery is inserted directly after WHERE and before "codempresa=", so it must be empty
        /// or end with a connector such as "and". It is not escaped.
        /// </summary>
        public System.Data.DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codcuenta, descripcion, inutilizado, exc_pat, monetario, tipo_pat, manejaauxiliar, centro, LEFT(codcuenta, 4) AS Prefijo" +
                " FROM PlanContable where  " + SqlQuery +
                " codempresa=" + codempresa +
                " order by LEFT(codcuenta, 4),LEN(codcuenta),codcuenta ");
        }


        /// <summary>
        /// Returns code and name for accounts whose monetario equals tipo, for example 'CAJ'.
        /// </summary>
        public System.Data.DataTable ObtenerCuentaTipo(string tipo, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("select codcuenta as Codigo,descripcion as Nombre from PlanContable where monetario='" + Escapar(tipo) + "' and codempresa= " + codempresa);
        }

        /// <summary>
        /// Level-one rows for a tree view: active accounts whose code length equals nivel1, labeled
        /// as the code, a space and the description.
        /// </summary>
        public System.Data.DataTable ObtenerTodosBusquedaArbolTitulo1(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            ConfiguracionContable conf = new ConfiguracionContable(codempresa);

            return dbdatos.DatosTabla("SELECT codcuenta,(codcuenta + ' ' + descripcion) as descripcion  FROM PlanContable where " +
                " inutilizado=0 and len(codcuenta)=" + conf.nivel1 +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }


        /// <summary>
        /// Level-two rows, each carrying its level-one parent code. In the subquery the unqualified
        /// codcuenta refers to the inner table, so it yields codes no longer than nivel1. Because
        /// the outer prefix is exactly nivel1 long, a row is kept only when a level-one account
        /// with that prefix exists. For example, with nivel1=1 and nivel2=2, code 11 is kept if
        /// account 1 exists.
        /// </summary>
        public System.Data.DataTable ObtenerTodosBusquedaArbolTitulo2(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            ConfiguracionContable conf = new ConfiguracionContable(codempresa);

            return dbdatos.DatosTabla("SELECT 'codcuenta1'=(left(codcuenta," + conf.nivel1 +
                ")), codcuenta as codcuenta2, (codcuenta + ' ' + descripcion) as descripcion " +
                " FROM PlanContable where inutilizado=0 and len(codcuenta)=" + conf.nivel2 +
                " and left(codcuenta," + conf.nivel1 + ") in (select codcuenta from plancontable where codcuenta= left(codcuenta," + conf.nivel1 + ") and codempresa=" + codempresa + " )" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }


        /// <summary>
        /// Same pattern one level deeper: codes of length nivel3, with parent prefixes of lengths
        /// nivel1 and nivel2, kept only when an account equal to their first nivel2 characters
        /// exists.
        /// </summary>
        public System.Data.DataTable ObtenerTodosBusquedaArbolTitulo3(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            ConfiguracionContable conf = new ConfiguracionContable(codempresa);


            return dbdatos.DatosTabla("SELECT 'codcuenta1'=(left(codcuenta," + conf.nivel1 +
                ")),'codcuenta2'=(left(codcuenta," + conf.nivel2 +
                ")), codcuenta as codcuenta3, (codcuenta + ' ' + descripcion) as descripcion " +
                " FROM PlanContable where inutilizado=0 and len(codcuenta)=" + conf.nivel3 +
                " and left(codcuenta," + conf.nivel2 + ") in (select codcuenta from plancontable where codcuenta= left(codcuenta," + conf.nivel2 + ") and codempresa=" + codempresa + " )" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }


        /// <summary>
        /// Level-four rows: codes of length nivel4, carrying prefixes for the three levels above,
        /// kept only when their nivel3-length parent exists.
        /// </summary>
        public System.Data.DataTable ObtenerTodosBusquedaArbolTitulo4(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            ConfiguracionContable conf = new ConfiguracionContable(codempresa);

            return dbdatos.DatosTabla("SELECT 'codcuenta1'=(left(codcuenta," + conf.nivel1 +
                ")),'codcuenta2'=(left(codcuenta," + conf.nivel2 +
                ")),'codcuenta3'=(left(codcuenta," + conf.nivel3 +
                ")), codcuenta as codcuenta4, (codcuenta + ' ' + descripcion) as descripcion " +
                " FROM PlanContable where inutilizado=0 and len(codcuenta)=" + conf.nivel4 +
                " and left(codcuenta," + conf.nivel3 + ") in (select codcuenta from plancontable where codcuenta= left(codcuenta," + conf.nivel3 + ") and codempresa=" + codempresa + " )" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }


        /// <summary>
        /// Movement leaves: any code longer than nivel4, with prefixes for all four levels, kept
        /// only when their nivel4-length parent exists. With nivel4=6, code 11010101 lists 110101
        /// as codcuenta4.
        /// </summary>
        public System.Data.DataTable ObtenerTodosBusquedaArbolMov(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            ConfiguracionContable conf = new ConfiguracionContable(codempresa);

            return dbdatos.DatosTabla("SELECT 'codcuenta1'=(left(codcuenta," + conf.nivel1 +
                ")),'codcuenta2'=(left(codcuenta," + conf.nivel2 +
                ")),'codcuenta3'=(left(codcuenta," + conf.nivel3 +
                ")),'codcuenta4'=(left(codcuenta," + conf.nivel4 +
               ")), codcuenta as codcuentamov, (codcuenta + ' ' + descripcion) as descripcion " +
                " FROM PlanContable where inutilizado=0 and len(codcuenta)>" + conf.nivel4 +
                " and left(codcuenta," + conf.nivel4 + ") in (select codcuenta from plancontable where codcuenta= left(codcuenta," + conf.nivel4 + ") and codempresa=" + codempresa + " )" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }



        /// <summary>
        /// Active accounts of the company. Both composite columns currently hold only the
        /// description.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPlanCompleto(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,inutilizado," +
                "'descripcioncompuesta'=(descripcion/*+'  '+codcuenta*/),'descripcioncompuesta2'=(/*codcuenta+'  '+*/descripcion),exc_pat,monetario,tipo_pat,manejaauxiliar " +
                 " FROM PlanContable where codempresa=" + codempresa +
                 " and inutilizado=0 order by codcuenta");
        }

        /// <summary>
        /// Active movement accounts only. Their length must exceed the company's nivel4, read
        /// inline from configuracioncontable. With no configuration row, isnull yields 0, so every
        /// nonempty code passes. Also returns centro and tipocentro.
        /// </summary>
        public System.Data.DataTable ObtenerTodosMovimientos(int codempresa)
        {

            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,inutilizado,"+
                "'descripcioncompuesta'=(descripcion/*+'  '+codcuenta*/),'descripcioncompuesta2'=(/*codcuenta+'  '+*/descripcion),"+
                "exc_pat,monetario,tipo_pat,centro,tipocentro FROM PlanContable where " +
                "len(codcuenta)>isnull((select top 1 nivel4 from configuracioncontable con where con.codempresa=Plancontable.codempresa),0) "+ 
                " and  codempresa=" + codempresa + " and inutilizado=0 order by codcuenta");

        }


        /// <summary>
        /// Combo-box list of active movement accounts, using the same length rule as
        /// ObtenerTodosMovimientos.
        /// </summary>
        public System.Data.DataTable Cbo(int codempresa)
        {

            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codcuenta as Codigo,descripcion as Nombre FROM PlanContable where " +
                "len(codcuenta)>isnull((select top 1 nivel4 from configuracioncontable con where con.codempresa=Plancontable.codempresa),0) " +
                " and  codempresa=" + codempresa + " and inutilizado=0 order by codcuenta");

        }

        /// <summary>
        /// Runs the same query as Cbo.
        /// </summary>
        public System.Data.DataTable Cbo2(int codempresa)
        {

            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codcuenta as Codigo,descripcion as Nombre FROM PlanContable where " +
                "len(codcuenta)>isnull((select top 1 nivel4 from configuracioncontable con where con.codempresa=Plancontable.codempresa),0) " +
                " and  codempresa=" + codempresa + " and inutilizado=0 order by codcuenta");

        }
        /// <summary>
        /// Narrower column set over the same active movement accounts.
        /// </summary>
        public System.Data.DataTable ObtenerTodosMovimientos2(int codempresa)
        {

            DBDatos dbdatos = new DBDatos();
            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,exc_pat,monetario,tipo_pat " +
                " FROM PlanContable where " +
                "len(codcuenta)>isnull((select top 1 nivel4 from configuracioncontable con where con.codempresa=Plancontable.codempresa),0) " +
                " and  codempresa=" + codempresa + " and inutilizado=0 order by codcuenta");

        }

        /// <summary>
        /// True when the company has at least one row with this exact code.
        /// </summary>
        public bool ExisteReg(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            int cantidad;
            cantidad = int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM PlanContable where codcuenta='" + Escapar(codcuenta) +
                "' and codempresa=" + codempresa)["cantreg"].ToString());

            if (cantidad > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Like ExisteReg, but accounts whose monetario is 'GENE' do not count, so it answers
        /// whether the code exists as a non-general account.
        /// </summary>
        public bool ExisteReg2(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            int cantidad;
            cantidad = int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM PlanContable where codcuenta='" + Escapar(codcuenta) +
                "' and monetario<>'GENE' and codempresa=" + codempresa)["cantreg"].ToString());

            if (cantidad > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks four codes in one round trip. It returns four rows, each with cantreg (the count
        /// of non-'GENE' matches) and orden 1 to 4, giving each argument's position. UNION ALL
        /// keeps all four rows even when counts repeat.
        /// </summary>
        public System.Data.DataTable ExisteCuenta4(string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();


            return dbdatos.DatosTabla(
                " select isnull(count(*),0) as cantreg,1 as orden FROM PlanContable where codcuenta='" + Escapar(codcuenta1) + "' and monetario<>'GENE' and codempresa=" + codempresa +
                " Union all  select isnull(count(*),0) as cantreg,2 as orden FROM PlanContable where codcuenta='" + Escapar(codcuenta2) +
                "' and monetario<>'GENE' and codempresa=" + codempresa +
                " Union all  select isnull(count(*),0) as cantreg,3 as orden FROM PlanContable where codcuenta='" + Escapar(codcuenta3) +
                "' and monetario<>'GENE' and codempresa=" + codempresa +
                " Union all  select isnull(count(*),0) as cantreg,4 as orden FROM PlanContable where codcuenta='" + Escapar(codcuenta4) +
                "' and monetario<>'GENE' and codempresa=" + codempresa

                );

        }

        /// <summary>
        /// Looks in DetalleComprobante rather than PlanContable, so it reports whether any voucher
        /// line already uses this account.
        /// </summary>
        public bool ExisteRegCuenta(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            int cantidad;
            cantidad = int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM DetalleComprobante where codcuenta='" + Escapar(codcuenta) +
                "' and codempresa=" + codempresa)["cantreg"].ToString());

            if (cantidad > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the account exists and its code is longer than the company's nivel4,
        /// which is the same movement-account test the list queries use.
        /// </summary>
        public bool EsdeMovimiento(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            int cantidad;
            cantidad = int.Parse(dbdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM PlanContable where codcuenta='" + Escapar(codcuenta) +
                "' and len(codcuenta)>isnull((select top 1 nivel4 from configuracioncontable where codempresa=plancontable.codempresa),0)" +
                " and codempresa=" + codempresa)["cantreg"].ToString());

            if (cantidad > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Inserts the instance's current fields as a new row. The description has its quotes
        /// doubled through Replace directly, not through Escapar, so a null descripcion throws a
        /// NullReferenceException before anything is sent.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbdatos = new DBDatos();
            string consultaSQL;
            consultaSQL = "insert into PlanContable(codcuenta,descripcion,inutilizado,exc_pat,monetario,tipo_pat,codempresa,manejaauxiliar,centro)" +
                " values('" + Escapar(pcodcuenta) + "','" + pdescripcion.Replace("'", "''") + "'," + pinutilizado +
                "," + pexc_pat + ",'" + Escapar(pmonetario) + "','" + Escapar(ptipo_pat) + "'," + pcodempresa + "," + pmanejaauxiliar + ",'" + Escapar(pcentro) + "')";

            dbdatos.ActualizarTabla(consultaSQL);


        }

        /// <summary>
        /// Rewrites every column of the row found by the instance's own codcuenta and codempresa.
        /// Since the same values are used in both SET and WHERE, this cannot move a row to a new
        /// code or company. A null descripcion throws, as it does in Agregar.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbdatos = new DBDatos();
            string consultaSQL;

            consultaSQL = "update PlanContable set codcuenta='" + Escapar(pcodcuenta) + "', descripcion='" + pdescripcion.Replace("'", "''") +
                "',inutilizado=" + pinutilizado + ",exc_pat=" + pexc_pat + ",monetario='" + Escapar(pmonetario) + "',tipo_pat='" + Escapar(ptipo_pat) +
                "',codempresa=" + pcodempresa + " ,manejaauxiliar=" + pmanejaauxiliar + " ,centro='" + Escapar(pcentro) + "'  where codcuenta='" + Escapar(pcodcuenta) + "' and codempresa=" + pcodempresa;

            dbdatos.ActualizarTabla(consultaSQL);

            

        }

        /// <summary>
        /// Deletes one account by code and company. It does not check DetalleComprobante first;
        /// ExisteRegCuenta provides that check.
        /// </summary>
        public void Eliminar(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            string consultaSQL;

            consultaSQL = "Delete PlanContable where codcuenta='" + Escapar(codcuenta) + "' and codempresa=" + codempresa;

            dbdatos.ActualizarTabla(consultaSQL);

        }


        /// <summary>
        /// Deletes the company's entire chart of accounts.
        /// </summary>
        public void EliminarTodo(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();
            string consultaSQL;

            consultaSQL = "Delete PlanContable where codempresa=" + codempresa;

            dbdatos.ActualizarTabla(consultaSQL);

        }

        /// <summary>
        /// Runs spCopiarPlanContable with the source and target company codes and returns the first
        /// column of the first row it yields, as text.
        /// </summary>
        public string CopiarPlanContable(int codempresaorigen, int codempresadestino)
        {
            DBDatos dbdatos = new DBDatos();


            return dbdatos.RegistroTabla("exec spCopiarPlanContable " +
                codempresaorigen + "," + codempresadestino)[0].ToString();

        }

        /// <summary>
        /// Passes the client code as a quoted, escaped string and the company as a number to
        /// spBuscaCuentaAdelantoCli, returning its result set.
        /// </summary>
        public System.Data.DataTable BuscaCuentaContableAdelantoCliente(string codcliente, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("exec spBuscaCuentaAdelantoCli '" + Escapar(codcliente) + "', " + codempresa );

        }

        /// <summary>
        /// Runs spContableCuentaMadre for the company and returns the first column of its first
        /// row, as text.
        /// </summary>
        public string OrganizaCuentaMadre(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.RegistroTabla("exec spContableCuentaMadre " + codempresa)[0].ToString();

        }

        /// <summary>
        /// Substring search on the description, with LIKE '%...%'. An empty name matches every
        /// active account. Characters such as % or _ in the name still act as LIKE wildcards.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion FROM plancontable " +
                " where descripcion like '%" + nombre.Replace("'", "''") + "%' " +
                " and inutilizado=0" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }


        /// <summary>
        /// Accounts typed 'GENE'. Unlike most lists here, it does not filter on inutilizado and has
        /// no ORDER BY.
        /// </summary>
        public System.Data.DataTable ObtenerCuentasGenerales(int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion FROM plancontable " +
                "where monetario='GENE' " +
                "and codempresa=" + codempresa + " ");
        }


        /// <summary>
        /// Active accounts of one centro, with a tipo label derived from monetario. The 'NULL'
        /// branch matches the four-letter text, not SQL NULL; a real NULL or any other code falls
        /// to the empty label.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNombreDetalle_porCentro(string centr, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,monetario," +
                "case when monetario='GENE' then 'GENERAL'" +
                " when monetario='NULL' then 'DETALLE'" +
                 " when monetario='CAJ' then 'CAJA'" +
                 "when monetario='BCO' then 'BANCO'" +
                  "when monetario='TARJ' then 'TARJETA'" +
                   "when monetario='GAST' then 'GASTO'" +
                "else '' end as 'tipo'" +
                " FROM plancontable " +
                " where centro='" + Escapar(centr) + "' " +
                " and inutilizado=0" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }

        /// <summary>
        /// Same labeling as above, but the search text is matched anywhere in either the
        /// description or the code, so "11" finds codes containing 11 as well as descriptions
        /// containing it.
        /// </summary>
        public System.Data.DataTable ObtenerTodosNombreDetalle(string nombre, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,monetario," +
                "case when monetario='GENE' then 'GENERAL'" +
                " when monetario='NULL' then 'DETALLE'" +
                 " when monetario='CAJ' then 'CAJA'" +
                 "when monetario='BCO' then 'BANCO'" +
                  "when monetario='TARJ' then 'TARJETA'" +
                   "when monetario='GAST' then 'GASTO'" +
                "else '' end as 'tipo'" +
                " FROM plancontable " +
                " where (descripcion like '%" + nombre.Replace("'", "''") + "%' " +
                " OR codcuenta like '%" + nombre.Replace("'", "''") + "%') " +
                " and inutilizado=0" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }

        /// <summary>
        /// Filters on the first character of the code only, so a nombre longer than one character
        /// matches nothing. For example, "4" returns every active account whose code begins with 4.
        /// </summary>
        public System.Data.DataTable ObtenerPorGrupo(string nombre, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            return dbdatos.DatosTabla("SELECT codcuenta,descripcion,monetario," +
                "case when monetario='GENE' then 'GENERAL'" +                
                " when monetario='NULL' then 'DETALLE'" +
                 " when monetario='CAJ' then 'CAJA'" +
                 "when monetario='BCO' then 'BANCO'" +
                  "when monetario='TARJ' then 'TARJETA'" +
                   "when monetario='GAST' then 'GASTO'" +
                "else '' end as 'tipo'" +
                " FROM plancontable " +
                " where SUBSTRING(codcuenta,1,1)='" + Escapar(nombre) + "' " +
                " and inutilizado=0" +
                " and codempresa=" + codempresa +
                " order by codcuenta");
        }


        /// <summary>
        /// Calls dbo.FCuentaGastoCosto with the company's codestructura and the first character of
        /// the code, and returns true only when it yields exactly 1. A NULL result makes int.Parse
        /// throw.
        /// </summary>
        public bool CuentaGastoCosto(string codcuenta, int codempresa)
        {
            DBDatos dbdatos = new DBDatos();

            if (int.Parse(dbdatos.RegistroTabla("select dbo.FCuentaGastoCosto(cc.codestructura,left('" + Escapar(codcuenta) + "',1)) as valor from configuracioncontable cc where codempresa=" + codempresa)["valor"].ToString())==1)
            {
                return true;
            }
            else
            { return false; }
        }


    }

}
