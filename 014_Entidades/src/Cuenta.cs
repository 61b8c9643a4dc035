/*
 * Reads and saves the ledger accounts linked to a company's bank accounts, cash boxes, customers,
 * suppliers, document types, withholding concepts, tax types, adjustment types and article types,
 * plus its company-wide general accounts. Each read method builds one SELECT string, runs it
 * through DBDatos.DatosTabla and returns the DataTable, pairing each account code with the name
 * that dbo.FNombrecuenta gives for it. Most save methods send one batch to ActualizarTabla: a
 * delete for one key and company, then an insert, so each key ends with a single mapping row that
 * is replaced as a whole. Text values pass through Texto before being placed between quotes; the
 * company code is an int, so it goes in as plain digits.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web;
using DBAccess;
using System.Xml.XPath;
using ClosedXML.Excel;
using System.Security.Principal;
using System.Windows;
using System.Security.AccessControl;
using System.Dynamic;
using System.Security.Cryptography;

namespace Entidades
{
    public class Cuenta
    {
        BindingSource dbBindingSource = new BindingSource();
        public Cuenta()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal; for
        /// example, a'b becomes a''b. A null input returns null, and C# concatenation adds nothing
        /// for it, so a null account code is stored as the empty string ''.
        /// </summary>
        private static string Texto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Lists every bank account of the company with its linked asset account and that account's
        /// name. Each lookup is a top 1 subquery, so extra mapping rows never multiply result rows,
        /// and an account with no CuentaBancariaCuenta row gets null in both columns. The '...'
        /// column is a constant placed before each code and name pair, as in the other lists.
        /// </summary>
        public DataTable ObtenerTodosCuentaBancariaCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
             DataTable dt = objdatos.DatosTabla("SELECT codcuenta,cuenta,  'nombrebanco'=(select top 1 nombre from banco where banco.codbanco=cuentabancaria.codbanco),  'boton1'='...','codcuentaactivo1'=(select top 1 codcuentaactivo1 from cuentabancariacuenta a where a.codcuentabancaria=cuentabancaria.codcuenta and a.codempresa=cuentabancaria.codempresa),  'nombrecuentaactivo1'=(select top 1 dbo.FNombrecuenta(codcuentaactivo1,cuentabancaria.codempresa) from cuentabancariacuenta a where a.codcuentabancaria=cuentabancaria.codcuenta and a.codempresa=cuentabancaria.codempresa) from cuentabancaria where codempresa=" + codempresa.ToString() + " order by codcuenta");
            return dt;
        }
        /// <summary>
        /// Same shape as the bank-account list, over cash boxes and CajaCuenta: one row per cash
        /// box of the company, with null account columns when no mapping exists.
        /// </summary>
        public DataTable ObtenerTodosCajaCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("SELECT codcaja,nombre,  'boton1'='...','codcuentaactivo1'=(select top 1 codcuentaactivo1 from cajacuenta a where a.codcaja=caja.codcaja and a.codempresa=caja.codempresa),  'nombrecuentaactivo1'=(select top 1 dbo.FNombrecuenta(codcuentaactivo1,caja.codempresa) from cajacuenta a where a.codcaja=caja.codcaja and a.codempresa=caja.codempresa) from caja where codempresa=" + codempresa.ToString() + " order by codcaja");
            return dt;
        }
        /// <summary>
        /// Same shape over customers and ClienteCuenta, ordered by codcliente.
        /// </summary>
        public DataTable ObtenerTodosClienteCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("SELECT codcliente,nombre,  'boton1'='...','codcuentaactivo1'=(select top 1 codcuentaactivo1 from clientecuenta a where a.codcliente=cliente.codcliente and a.codempresa=cliente.codempresa),  'nombrecuentaactivo1'=(select top 1 dbo.FNombrecuenta(codcuentaactivo1,cliente.codempresa) from clientecuenta a where a.codcliente=cliente.codcliente and a.codempresa=cliente.codempresa) from cliente where codempresa=" + codempresa.ToString() + " order by codcliente");
            return dt;
        }
        /// <summary>
        /// Tipodoccc itself is not filtered by company, so every document type appears. Only the
        /// eight lookups against DocumentoCuenta are limited to codempresa, each through its own
        /// top 1 subquery. A type with no mapping for this company gets null in all four code and
        /// name pairs.
        /// </summary>
        public DataTable ObtenerTodosDocumentoCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("SELECT coddoc,descripcion,operacion,  'boton1'='...', 'codcuenta1'=(select top 1 codcuenta1 from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + "), 'nombrecuenta1'=(select top 1 dbo.FNombrecuenta(codcuenta1,a.codempresa) from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + " ), 'boton2'='...','codcuenta2'=(select top 1 codcuenta2 from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + "),  'nombrecuenta2'=(select top 1 dbo.FNombrecuenta(codcuenta2,a.codempresa) from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + "), 'boton3'='...','codcuenta3'=(select top 1 codcuenta3 from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + "),  'nombrecuenta3'=(select top 1 dbo.FNombrecuenta(codcuenta3,a.codempresa) from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + "), 'boton4'='...','codcuenta4'=(select top 1 codcuenta4 from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa=" + codempresa.ToString() + "),  'nombrecuenta4'=(select top 1 dbo.FNombrecuenta(codcuenta4,a.codempresa) from documentocuenta a where a.tipodoc=tipodoccc.coddoc and a.codempresa= " + codempresa.ToString() + ") from tipodoccc  order by coddoc");
            return dt;
        }

        /// <summary>
        /// Same layout as the document-type list, over ConceptoRetencion and ConceptoCuenta: every
        /// concept appears, and its four account pairs are looked up for the given company only.
        /// </summary>
        public DataTable ObtenerTodosConceptosRetencionesCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("SELECT codconcepto,descripcion,  'boton1'='...', 'codcuenta1'=(select top 1 codcuenta1 from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + "), 'nombrecuenta1'=(select top 1 dbo.FNombrecuenta(codcuenta1,a.codempresa) from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + " ), 'boton2'='...','codcuenta2'=(select top 1 codcuenta2 from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + "),  'nombrecuenta2'=(select top 1 dbo.FNombrecuenta(codcuenta2,a.codempresa) from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + "), 'boton3'='...','codcuenta3'=(select top 1 codcuenta3 from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + "),  'nombrecuenta3'=(select top 1 dbo.FNombrecuenta(codcuenta3,a.codempresa) from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + "), 'boton4'='...','codcuenta4'=(select top 1 codcuenta4 from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa=" + codempresa.ToString() + "),  'nombrecuenta4'=(select top 1 dbo.FNombrecuenta(codcuenta4,a.codempresa) from conceptocuenta a where a.codconcepto=ConceptoRetencion.codconcepto and a.codempresa= " + codempresa.ToString() + ") from ConceptoRetencion  order by codconcepto");
            return dt;
        }

        /// <summary>
        /// Lists every tax type, each with an asset pair and a liability pair from ImpuestoCuenta
        /// for the given company; the tax-type table itself is not filtered by company.
        /// </summary>
        public DataTable ObtenerTodosImpuestoCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
             DataTable dt = objdatos.DatosTabla("SELECT codimp,descripcion,  'boton1'='...','codcuentaactivo1'=(select top 1 codcuentaactivo1 from impuestocuenta a where a.codimp=Tipoimpuesto.codimp and a.codempresa=" + codempresa.ToString() + "),  'nombrecuentaactivo1'=(select top 1 dbo.FNombrecuenta(codcuentaactivo1,a.codempresa) from impuestocuenta a where a.codimp=tipoimpuesto.codimp and a.codempresa=" + codempresa.ToString() + "), 'boton2'='...','codcuentapasivo1'=(select top 1 codcuentapasivo1 from impuestocuenta a where a.codimp=Tipoimpuesto.codimp and a.codempresa=" + codempresa.ToString() + "),  'nombrecuentapasivo1'=(select top 1 dbo.FNombrecuenta(codcuentapasivo1,a.codempresa) from impuestocuenta a where a.codimp=tipoimpuesto.codimp and a.codempresa=" + codempresa.ToString() + ") from tipoimpuesto  order by codimp");
            return dt;
        }

        /// <summary>
        /// One row per supplier of the company, with three account pairs from ProveedorCuenta. They
        /// come in the order liability, first asset, second asset, which is also the parameter
        /// order of ActualizarProveedorCuenta.
        /// </summary>
        public DataTable ObtenerTodosProveedorCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("SELECT codproveedor,nombre,  'boton1'='...','codcuentapasivo1'=(select top 1 codcuentapasivo1 from proveedorcuenta a where a.codproveedor=proveedor.codproveedor and a.codempresa=proveedor.codempresa),  'nombrecuentapasivo1'=(select top 1 dbo.FNombrecuenta(codcuentapasivo1,proveedor.codempresa) from proveedorcuenta a where a.codproveedor=proveedor.codproveedor and a.codempresa=proveedor.codempresa), 'boton2' = '...', 'codcuentaActivo1' = (select top 1 codcuentaActivo1 from proveedorcuenta a where a.codproveedor = proveedor.codproveedor and a.codempresa = proveedor.codempresa),  'nombrecuentaActivo1' = (select top 1 dbo.FNombrecuenta(codcuentaActivo1, proveedor.codempresa) from proveedorcuenta a where a.codproveedor = proveedor.codproveedor and a.codempresa = proveedor.codempresa),  'boton3' = '...','codcuentaActivo2' = (select top 1 codcuentaActivo2 from proveedorcuenta a where a.codproveedor = proveedor.codproveedor and a.codempresa = proveedor.codempresa),  'nombrecuentaActivo2' = (select top 1 dbo.FNombrecuenta(codcuentaActivo2, proveedor.codempresa) from proveedorcuenta a where a.codproveedor = proveedor.codproveedor and a.codempresa = proveedor.codempresa)  from proveedor where codempresa=" + codempresa.ToString() + " order by codproveedor");
            return dt;
        }
        /// <summary>
        /// Adjustment types of the company, each with two account pairs from TipoAjusteCuenta.
        /// </summary>
        public DataTable ObtenerTodosTipoAjusteCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
             DataTable dt = objdatos.DatosTabla("SELECT codtipoajuste,nombre,tipo,  'boton1'='...','codcuenta1'=(select top 1 codcuenta1 from tipoajustecuenta a where a.codtipoajuste=tipoajuste.codtipoajuste and a.codempresa=tipoajuste.codempresa),  'nombrecuenta1'=(select top 1 dbo.FNombrecuenta(codcuenta1,tipoajuste.codempresa) from tipoajustecuenta a where a.codtipoajuste=tipoajuste.codtipoajuste and a.codempresa=tipoajuste.codempresa), 'boton2'='...','codcuenta2'=(select top 1 codcuenta2 from tipoajustecuenta a where a.codtipoajuste=tipoajuste.codtipoajuste and a.codempresa=tipoajuste.codempresa),  'nombrecuenta2'=(select top 1 dbo.FNombrecuenta(codcuenta2,tipoajuste.codempresa) from tipoajustecuenta a where a.codtipoajuste=tipoajuste.codtipoajuste and a.codempresa=tipoajuste.codempresa) from tipoajuste where codempresa=" + codempresa.ToString() + " order by codtipoajuste");
            return dt;
        }

        /// <summary>
        /// Reads TipoArticuloCuenta directly rather than through subqueries, so only article types
        /// that already have a row for the company appear. The three pairs are income, inventory
        /// and cost.
        /// </summary>
        public DataTable ObtenerTodosTipoArticuloCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("SELECT CODIGO,TIPOARTICULO,  'boton1'='...','codcuentaingreso1'=codcuentaingreso1,'nombrecuentaingreso1' = dbo.FNombrecuenta(codcuentaingreso1, TipoArticuloCuenta.codempresa),'boton2' = '...', 'codcuentainventario' = codcuentainventario,'nombrecuentainventario' = dbo.FNombrecuenta(codcuentainventario, TipoArticuloCuenta.codempresa),'boton3' = '...', 'codcuentacosto' = codcuentacosto,'nombrecuentacosto' = dbo.FNombrecuenta(codcuentacosto, TipoArticuloCuenta.codempresa) from TipoArticuloCuenta where codempresa = " + codempresa.ToString() + " order by CODIGO");
            return dt;
        }

        /// <summary>
        /// Builds ten UNION ALL branches over the company's CuentasGenerales row, one per
        /// general-account column. Each branch gives a fixed label, the stored code and its name.
        /// With exactly one row for the company the result has ten rows in the order written, from
        /// Clientes to Clientes Exteriores; with no row it is empty.
        /// </summary>
        public DataTable ObtenerCuentasGenerales(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
             DataTable dt = objdatos.DatosTabla(" select 'Clientes'    as nombre,'boton1'='...',clientes    as Cuenta, dbo.FNombrecuenta(clientes,   " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Proveedores' as nombre,'boton1'='...',proveedores as Cuenta, dbo.FNombrecuenta(proveedores," + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Tarjetas'    as nombre,'boton1'='...',tarjetas    as Cuenta, dbo.FNombrecuenta(tarjetas,   " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Cheques'     as nombre,'boton1'='...',cheques     as Cuenta, dbo.FNombrecuenta(cheques,    " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Caja'        as nombre,'boton1'='...',caja        as Cuenta, dbo.FNombrecuenta(caja,       " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Ret I.R.'    as nombre,'boton1'='...',retir       as Cuenta, dbo.FNombrecuenta(retir,      " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Ret IVA'     as nombre,'boton1'='...',retiva      as Cuenta, dbo.FNombrecuenta(retiva,     " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'ProveedorExt'      as nombre,'boton1'='...',ProveedorExt       as Cuenta, dbo.FNombrecuenta(ProveedorExt,      " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'ImportacionTrans'  as nombre,'boton1'='...',ImportacionTrans   as Cuenta, dbo.FNombrecuenta(ImportacionTrans,  " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString() + "union all select 'Clientes Exteriores'  as nombre,'boton1'='...',clientes9   as Cuenta, dbo.FNombrecuenta(clientes9,  " + codempresa.ToString() + ") as nombrecuenta from CuentasGenerales where codempresa=" + codempresa.ToString());

            return dt;
        }

        /// <summary>
        /// Joins each code and its name with a space into one display column. Under SQL Server's
        /// default null-concatenation setting, a null code or name makes that whole column null.
        /// 'Cta Compra' is built from the inventory account, not the cost account.
        /// </summary>
        public DataTable ObtenerTipoArticulo(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("select codigo, tipoarticulo,codcuentaingreso1 +' '+ dbo.FNombrecuenta(codcuentaingreso1,tipoarticulocuenta.codempresa) as 'Cta Vta', codcuentainventario +' '+ dbo.FNombrecuenta(codcuentainventario,tipoarticulocuenta.codempresa) as 'Cta Compra' from tipoarticulocuenta where codempresa = " + codempresa.ToString());
            return dt;
        }

        /// <summary>
        /// Returns only the article type whose codigo is 'p', with its income account under the
        /// column name cuenta.
        /// </summary>
        public DataTable ObtenerTipoArticulo_MP(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("select codigo, tipoarticulo,codcuentaingreso1 as cuenta from tipoarticulocuenta where codigo='p' and codempresa = " + codempresa.ToString());
            return dt;
        }

        /// <summary>
        /// Gives the income account and its name for each article type, under the generic column
        /// names cuenta and NombreCuenta.
        /// </summary>
        public DataTable ObtenerTipoArticuloCuenta(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("select codigo, tipoarticulo,codcuentaingreso1 as cuenta,dbo.FNombrecuenta(codcuentaingreso1," + codempresa.ToString() + ") as NombreCuenta from tipoarticulocuenta where codempresa = " + codempresa.ToString());
            return dt;
        }

        /// <summary>
        /// Same column names as ObtenerTipoArticuloCuenta, but cuenta and NombreCuenta here carry
        /// the cost account instead of the income account.
        /// </summary>
        public DataTable ObtenerTipoArticuloCuentaCompra(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("select codigo, tipoarticulo,codcuentacosto as cuenta,dbo.FNombrecuenta(codcuentacosto," + codempresa.ToString() + ") as NombreCuenta from tipoarticulocuenta where codempresa = " + codempresa.ToString());
            return dt;
        }

        /// <summary>
        /// Returns one row per distinct destination country in the company's air waybills, with the
        /// country name and the destination and origin accounts from cuentadestino. Isnull turns a
        /// missing mapping into '' instead of null. Each scalar subquery needs at most one
        /// cuentadestino row per country and company, since SQL Server raises an error when such a
        /// subquery returns more than one value.
        /// </summary>
        public DataTable CuentasExportacionImportacion(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            // The account codes and their names are both read from cuentadestino with the company
            // filter, so a code and its name come from the same company's row.
            DataTable dt = objdatos.DatosTabla(
                "Select DISTINCT destino as CodPais," +
                "(select nombre from rhpais where codpais=destino) as Pais," +
                "'boton1'='...', isnull((select cuentadestino from cuentadestino where codpais = destino and codempresa=GuiaAerea.codempresa), '') as destino," +
                "isnull((select dbo.FNombrecuenta(cuentadestino,GuiaAerea.codempresa) from cuentadestino where codpais=destino and codempresa=GuiaAerea.codempresa),'') as cuentadestino," +
                "'boton2'='...', isnull((select cuentaorigen  from cuentadestino where codpais = destino and codempresa=GuiaAerea.codempresa),'') as origen," +
                "isnull((select dbo.FNombrecuenta(cuentaorigen,GuiaAerea.codempresa) from cuentadestino where codpais=destino and codempresa=GuiaAerea.codempresa),'') as cuentaorigen " +
                " from GuiaAerea where codempresa =" + codempresa.ToString());
            return dt;
        }

        /// <summary>
        /// Replaces the asset account of one bank account: the delete removes any rows for that
        /// code and company, and the insert adds the new one. Calling it twice with the same values
        /// still leaves exactly one row.
        /// </summary>
        public void ActualizarBancoCuenta(string codcuenta, string codcuentaactivo1, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            // The two statements are separated only by spaces, which T-SQL accepts as separate
            // statements in one batch.
            string sql = "delete CuentaBancariaCuenta where codcuentabancaria='" + Texto(codcuenta) + "' and codempresa= " + codempresa.ToString() + "  insert into CuentaBancariaCuenta(codcuentabancaria,codcuentaactivo1,codempresa) values('" + Texto(codcuenta) + "','" + Texto(codcuentaactivo1) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same delete-then-insert replacement for a cash box in CajaCuenta.
        /// </summary>
        public void ActualizarCajaCuenta(string codcaja, string codcuentaactivo1, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete CajaCuenta where codcaja='" + Texto(codcaja) + "' and codempresa= " + codempresa.ToString() + "  insert into CajaCuenta(codcaja,codcuentaactivo1,codempresa) values('" + Texto(codcaja) + "','" + Texto(codcuentaactivo1) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same replacement for a customer in ClienteCuenta.
        /// </summary>
        public void ActualizarClienteCuenta(string codcliente, string codcuentaactivo1, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete ClienteCuenta where codcliente='" + Texto(codcliente) + "' and codempresa= " + codempresa.ToString() + "  insert into ClienteCuenta(codcliente,codcuentaactivo1,codempresa) values('" + Texto(codcliente) + "','" + Texto(codcuentaactivo1) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Replaces all four accounts of a document type at once. An account passed as null is
        /// stored as '' instead of keeping its old value.
        /// </summary>
        public void ActualizarDocumentoCuenta(string tipodoc, string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete DocumentoCuenta where tipodoc='" + Texto(tipodoc) + "' and codempresa= " + codempresa.ToString() + "  insert into DocumentoCuenta(tipodoc,codcuenta1,codcuenta2,codcuenta3,codcuenta4,codempresa) values('" + Texto(tipodoc) + "','" + Texto(codcuenta1) + "','" + Texto(codcuenta2) + "','" + Texto(codcuenta3) + "','" + Texto(codcuenta4) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Same four-account replacement for a withholding concept in ConceptoCuenta.
        /// </summary>
        public void ActualizarConceptoRetencionesCuenta(string codconcepto, string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete ConceptoCuenta where codconcepto='" + Texto(codconcepto) + "' and codempresa= " + codempresa.ToString() + "  insert into ConceptoCuenta(codconcepto,codcuenta1,codcuenta2,codcuenta3,codcuenta4,codempresa) values('" + Texto(codconcepto) + "','" + Texto(codcuenta1) + "','" + Texto(codcuenta2) + "','" + Texto(codcuenta3) + "','" + Texto(codcuenta4) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Replaces the asset and liability accounts of a tax type together.
        /// </summary>
        public void ActualizarImpuestoCuenta(string codimp, string codcuentaactivo1, string codcuentapasivo1, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete ImpuestoCuenta where codimp='" + Texto(codimp) + "' and codempresa= " + codempresa.ToString() + "  insert into ImpuestoCuenta(codimp,codcuentaactivo1,codcuentapasivo1,codempresa) values('" + Texto(codimp) + "','" + Texto(codcuentaactivo1) + "','" + Texto(codcuentapasivo1) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Parameters come in the order liability, first asset, second asset, which matches the
        /// column order of the insert.
        /// </summary>
        public void ActualizarProveedorCuenta(string codproveedor, string codcuentapasivo1, string codcuentaactivo1, string codcuentaactivo2, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete ProveedorCuenta where codproveedor='" + Texto(codproveedor) + "' and codempresa= " + codempresa.ToString() + "  insert into ProveedorCuenta(codproveedor,codcuentapasivo1,codcuentaactivo1,codcuentaactivo2,codempresa) values('" + Texto(codproveedor) + "','" + Texto(codcuentapasivo1) + "','" + Texto(codcuentaactivo1) + "','" + Texto(codcuentaactivo2) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Replaces both accounts of an adjustment type in TipoAjusteCuenta.
        /// </summary>
        public void ActualizarTipoAjusteCuenta(string codtipoajuste, string codcuenta1, string codcuenta2, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete tipoajusteCuenta where codtipoajuste='" + Texto(codtipoajuste) + "' and codempresa= " + codempresa.ToString() + "  insert into TipoAjusteCuenta(codtipoajuste,codcuenta1,codcuenta2,codempresa) values('" + Texto(codtipoajuste) + "','" + Texto(codcuenta1) + "','" + Texto(codcuenta2) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Also rewrites the article-type description, because the whole TipoArticuloCuenta row is
        /// deleted and inserted again.
        /// </summary>
        public void ActualizarTipoArticulo(string codigo, string tipoarticulo, string codcuentaingreso1, string codcuentainventario, string codcuentacosto, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = "delete TipoArticuloCuenta where codigo='" + Texto(codigo) + "' and codempresa= " + codempresa.ToString() + "  insert into TipoArticuloCuenta(codigo,tipoarticulo,codcuentaingreso1,codcuentainventario,codcuentacosto,codempresa) values('" + Texto(codigo) + "','" + Texto(tipoarticulo) + "','" + Texto(codcuentaingreso1) + "','" + Texto(codcuentainventario) + "','" + Texto(codcuentacosto) + "'," + codempresa.ToString() + ") ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Updates the company's existing CuentasGenerales row in place instead of deleting and
        /// inserting. If the company has no row, the update touches nothing and nothing is saved.
        /// All ten columns are overwritten, and null arguments become ''.
        /// </summary>
        public void ActualizarGenerales(string clientes, string proveedores, string tarjetas, string cheques, string caja, string retir, string retiva, string proveedorExt, string ImportacionTrans, string clientes9, int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            string sql = " update CuentasGenerales set clientes='" + Texto(clientes) + "',proveedores='" + Texto(proveedores) + "',tarjetas='" + Texto(tarjetas) + "',cheques='" + Texto(cheques) + "',caja='" + Texto(caja) + "',retir='" + Texto(retir) + "',retiva='" + Texto(retiva) + "',proveedorExt='" + Texto(proveedorExt) + "',ImportacionTrans='" + Texto(ImportacionTrans) + "',clientes9='" + Texto(clientes9) + "' where codempresa=" + codempresa.ToString() + " ";
            objdatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Returns the company's auxiliary-account rows as stored, including the codempresa column.
        /// </summary>
        public DataTable CuentasAuxiliares(int codempresa)
        {
            DBDatos objdatos = new DBDatos();
            DataTable dt = objdatos.DatosTabla("select codAuxiliar,cuenta,codempresa from CuentaAuxiliar where codempresa = " + codempresa.ToString());
            return dt;
        }


    }
}
