/*
 * Maps the CuentaBancariaTerceros table, which holds bank accounts of suppliers or clients within
 * a company (codempresa). Either loading constructor fills the private fields from one row, or
 * blanks them when no row is found. The action methods then write those fields back through
 * DBDatos.ActualizarTabla. Query methods return DataTables built from SQL text; every string value
 * is embedded after its single quotes are doubled and null is turned into ''. Each method opens
 * its own DBDatos, so calls share no connection or state.
 */
namespace Entidades
{
    using DBAccess;
    using System;
    using System.Data;

    public class CuentaBancariaTerceros
    {
        private string pcodigo;
        private string ptipoTitular;
        private int pcodempresa;
        private string pnrocuenta;
        private string ptipocta;
        private string pbco;
        /// <summary>
        /// Set only by the three-argument constructor, where it holds the proveedor or cliente name
        /// found for the account; the other constructors leave it null.
        /// </summary>
        private string pnombreproveedor_ERROR;

        #region ENTIDAD

        public string codigo { get => pcodigo; set => pcodigo = value; }
        public string tipoTitular { get => ptipoTitular; set => ptipoTitular = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public string nrocuenta { get => pnrocuenta; set => pnrocuenta = value; }
        public string tipocta { get => ptipocta; set => ptipocta = value; }
        public string bco { get => pbco; set => pbco = value; }
        public string nombreproveedor_ERROR { get => pnombreproveedor_ERROR; set => pnombreproveedor_ERROR = value; }
        #endregion

        public CuentaBancariaTerceros()
        {
        }

        /// <summary>
        /// Loads the row matching holder code and company. If RegistroTabla returns null, every
        /// string field becomes "" and codempresa becomes 0, so a caller can test codigo == "" to
        /// detect a miss; nombreproveedor_ERROR is not touched here.
        /// </summary>
        public CuentaBancariaTerceros(string codigo, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "SELECT codigo,tipoTitular,codempresa,nrocuenta,tipocta,bco FROM CuentaBancariaTerceros WHERE codigo='" + (codigo ?? "").Replace("'", "''") + "' AND codempresa=" + codempresa.ToString();
            var dr = objAD.RegistroTabla(mSQL);
            if (dr != null)
            {
                pcodigo = dr["codigo"].ToString();
                ptipoTitular = dr["tipoTitular"].ToString();
                pcodempresa = Convert.ToInt32(dr["codempresa"]);
                pnrocuenta = dr["nrocuenta"].ToString();
                ptipocta = dr["tipocta"].ToString();
                pbco = dr["bco"].ToString();
            }
            else
            {
                pcodigo = "";
                ptipoTitular = "";
                pcodempresa = 0;
                pnrocuenta = "";
                ptipocta = "";
                pbco = "";
            }
        }
        /// <summary>
        /// Loads the account by number, holder type and company, and adds the holder's name. When
        /// tipoTitular is 'P' the name is the first matching nombre from proveedor; otherwise it
        /// comes from cliente; it is '' when neither table has the code. On no match all fields,
        /// the name included, are blanked as in the two-argument constructor.
        /// </summary>
        public CuentaBancariaTerceros(string tipoTitular, string cuenta, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = " SELECT codigo,tipoTitular,codempresa,nrocuenta,tipocta,bco, case when tipoTitular='P' then isnull((select top 1 nombre from proveedor where codempresa=CuentaBancariaTerceros.codempresa and codproveedor=codigo),'')  else  isnull((select top 1 nombre from cliente where codempresa=CuentaBancariaTerceros.codempresa and codcliente=codigo),'') end as NombreProveedor_Error  FROM CuentaBancariaTerceros " +
                          " WHERE nrocuenta='" + (cuenta ?? "").Replace("'", "''") + "' and  tipoTitular='" + (tipoTitular ?? "").Replace("'", "''") + "' AND codempresa=" + codempresa.ToString();
            var dr = objAD.RegistroTabla(mSQL);
            if (dr != null)
            {
                pcodigo = dr["codigo"].ToString();
                ptipoTitular = dr["tipoTitular"].ToString();
                pcodempresa = Convert.ToInt32(dr["codempresa"]);
                pnrocuenta = dr["nrocuenta"].ToString();

                pnombreproveedor_ERROR = dr["NombreProveedor_Error"].ToString();

                ptipocta = dr["tipocta"].ToString();
                pbco = dr["bco"].ToString();
            }
            else
            {
                pcodigo = "";
                ptipoTitular = "";
                pcodempresa = 0;
                pnrocuenta = "";
                pnombreproveedor_ERROR = "";
                ptipocta = "";
                pbco = "";
            }
        }
        #region METODOS DE CONSULTAS



        /// <summary>
        /// Returns how many accounts the company has; COUNT(*) gives 0 when there are none.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "SELECT ISNULL(COUNT(*),0) AS cantreg FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString();
            return Convert.ToInt32(objAD.RegistroTabla(mSQL)["cantreg"]);
        }

        /// <summary>
        /// Counts matching rows rather than reading one, so a holder with several accounts in the
        /// company still gives true.
        /// </summary>
        public bool ExisteReg(string codigo, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "SELECT ISNULL(COUNT(*),0) AS cantreg FROM CuentaBancariaTerceros WHERE codigo='" + (codigo ?? "").Replace("'", "''") + "' AND codempresa=" + codempresa.ToString();
            return Convert.ToInt32(objAD.RegistroTabla(mSQL)["cantreg"]) > 0;
        }

        /// <summary>
        /// Lists one holder's accounts for display. A tipocta of 'aho' shows as AHORROS, and any
        /// other value, null included, shows as CORRIENTE. Banco is the banco.nombre whose codbanco
        /// equals bco, or '' when none matches.
        /// </summary>
        public DataTable ObtenerTodos(string tipoTitular, string codigo, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "SELECT nrocuenta as Cuenta,case when tipocta='aho' then 'AHORROS' ELSE 'CORRIENTE' END as Tipo,isnull((select banco.nombre from banco where codbanco=bco),'') as Banco FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString() + " and codigo='" + (codigo ?? "").Replace("'", "''") + "' and tipoTitular='" + (tipoTitular ?? "").Replace("'", "''") + "' ORDER BY codigo";
            return objAD.DatosTabla(mSQL);
        }
        /// <summary>
        /// Same display shape as ObtenerTodos but under the column names Codigo and Nombre. It
        /// filters by holder code only, so accounts of that code under any tipoTitular are
        /// returned.
        /// </summary>
        public DataTable Cbo(string proveedor, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "SELECT nrocuenta as Codigo,case when tipocta='aho' then 'AHORROS' ELSE 'CORRIENTE' END as Tipo,isnull((select banco.nombre from banco where codbanco=bco),'') as Nombre FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString() + " and codigo='" + (proveedor ?? "").Replace("'", "''") + "' ORDER BY codigo";
            return objAD.DatosTabla(mSQL);
        }
        /// <summary>
        /// Substring search over codigo, nrocuenta and bco; "12" matches "0123" in any of them. The
        /// criterion is escaped once and reused in all three LIKE clauses. % and _ in it still act
        /// as LIKE wildcards, and an empty criterion becomes '%%', which matches every row where
        /// one of the three columns is non-null.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string crit = (criterio ?? "").Replace("'", "''");
            string mSQL = "SELECT codigo,tipoTitular,codempresa,nrocuenta,tipocta,bco FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString() +
                          " AND (codigo LIKE '%" + crit + "%' OR nrocuenta LIKE '%" + crit + "%' OR bco LIKE '%" + crit + "%') ORDER BY codigo";
            return objAD.DatosTabla(mSQL);
        }

        /// <summary>
        /// Returns the raw columns of every account of the given holder type in the company, in no
        /// set order.
        /// </summary>
        public DataTable ObtenerPorTitular(string tipoTitular, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "SELECT codigo,tipoTitular,codempresa,nrocuenta,tipocta,bco FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString() +
                          " AND tipoTitular='" + (tipoTitular ?? "").Replace("'", "''") + "'";
            return objAD.DatosTabla(mSQL);
        }

        /// <summary>
        /// Runs two queries: the first computes the page count with integer division, the second
        /// fetches the requested page. With 25 rows and 10 per page, (25-1)/10+1 = 3. With 0 rows,
        /// SQL Server truncates (-1)/10 to 0, which gives 1 page.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQLTotalPaginas = "SELECT (ISNULL(COUNT(*),0)-1)/" + registrospagina.ToString() + " + 1 AS totalpaginas FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString();
            var drTotal = objAD.RegistroTabla(mSQLTotalPaginas);
            totalpaginas = Convert.ToInt32(drTotal["totalpaginas"]);
            // Rows skipped before the page: page 3 at 10 per page skips 20. Page 0 or a negative
            // page is clamped to 0 and returns the first page. OFFSET ... FETCH only works after
            // the ORDER BY codigo that precedes it.
            int desde = Math.Max(0, (paginasolicitada - 1) * registrospagina);
            string mSQL = "SELECT codigo,tipoTitular,codempresa,nrocuenta,tipocta,bco FROM CuentaBancariaTerceros WHERE codempresa=" + codempresa.ToString() + " ORDER BY codigo OFFSET " + desde.ToString() + " ROWS FETCH NEXT " + registrospagina.ToString() + " ROWS ONLY";
            return objAD.DatosTabla(mSQL);
        }
        #endregion

        #region METODOS DE ACCION



        /// <summary>
        /// Inserts the account only when no row in the company already has the same nrocuenta,
        /// checked in the same SQL batch. If such a row exists nothing is written and this SQL
        /// raises no error, so the caller cannot tell from here whether the row was added. The
        /// duplicate test ignores codigo and tipoTitular, so within a company an account number
        /// belongs to one holder.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = " if (SELECT count(*) FROM CuentaBancariaTerceros where nrocuenta='" + (pnrocuenta ?? "").Replace("'", "''") + "' and codempresa= " + pcodempresa + ")=0 INSERT INTO CuentaBancariaTerceros(codigo,tipoTitular,codempresa,nrocuenta,tipocta,bco) VALUES('" + (pcodigo ?? "").Replace("'", "''") + "','" + (ptipoTitular ?? "").Replace("'", "''") + "'," + pcodempresa.ToString() + ",'" + (pnrocuenta ?? "").Replace("'", "''") + "','" + (ptipocta ?? "").Replace("'", "''") + "','" + (pbco ?? "").Replace("'", "''") + "')";
            objAD.ActualizarTabla(mSQL);
        }

        /// <summary>
        /// The row is matched by account number, holder code, holder type and company, so only
        /// that account takes the new type and bank; the holder's other accounts stay as they are.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "UPDATE CuentaBancariaTerceros SET nrocuenta='" + (pnrocuenta ?? "").Replace("'", "''") + "',tipocta='" + (ptipocta ?? "").Replace("'", "''") + "',bco='" + (pbco ?? "").Replace("'", "''") +  "' WHERE nrocuenta='" + (pnrocuenta ?? "").Replace("'", "''") + "' AND codigo='" + (pcodigo ?? "").Replace("'", "''") + "' AND"  +"  tipoTitular='" + (ptipoTitular ?? "").Replace("'", "''") + "' AND  codempresa=" + pcodempresa.ToString();
            objAD.ActualizarTabla(mSQL);
        }

        /// <summary>
        /// The argument named codigo is compared with nrocuenta, so this deletes by account number
        /// within the company, whichever holder owns it.
        /// </summary>
        public void Eliminar(string codigo, int codempresa)
        {
            DBAccess.DBDatos objAD = new DBDatos();
            string mSQL = "DELETE CuentaBancariaTerceros WHERE nrocuenta='" + (codigo ?? "").Replace("'", "''") + "' AND codempresa=" + codempresa.ToString();
            objAD.ActualizarTabla(mSQL);
        }
        #endregion
    }
}
