/*
 * Maps one customer row of the Cliente table, keyed by codcliente plus codempresa, onto an object,
 * and runs the other customer queries as SQL text built by string concatenation and sent through
 * DBDatos. The constructors fill the private fields from a single row fetched with RegistroTabla,
 * or blank them when no row comes back. Agregar, AgregarFM, AgregarN and the Modificar methods
 * then read those same fields to build INSERT and UPDATE statements for ActualizarTabla. The
 * remaining methods take their keys as arguments and return DataTables, scalar lookups or
 * existence flags, or call stored procedures, touching ClienteCuenta, ClienteEmail,
 * ClienteCreditoAutomotriz, factura and documcc. Text is quoted by doubling single quotes, and
 * doubles are written with a point as decimal separator.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Every method creates its own DBDatos for the call, so no database object is kept between
    /// calls or shared by instances.
    /// </summary>
    public class Cliente
    {
        #region Atributos
        /// <summary>
        /// Backing fields for the public properties. The lookup constructors fill them from one
        /// Cliente row, and the insert and update methods read them directly rather than through
        /// the properties.
        /// </summary>
        private String pcodcliente;
        private String pnombre;
        private String prazon;
        private String pdireccion;
        private String pdireccion2;
        private String ptlf;
        private String pruc;
        private String paux;
        private String ptipopersona;
        /// <summary>
        /// Written into SQL as the text 'True' or 'False' from bool.ToString(), which SQL Server
        /// converts when it stores a bit column.
        /// </summary>
        private bool pcontribuyente;
        private bool pcontribuyenteespecial;
        /// <summary>
        /// Stored with a point as decimal separator: insert and update replace any comma that the
        /// current culture puts in the ToString() result.
        /// </summary>
        private Double pporcretencion;
        private String pcorreoelectronico;
        private String pdetalles;
        private String pcodciudad;
        private int pcodempresa;
        /// <summary>
        /// Every combo and name list that checks this column keeps only rows where bloqueo=0, so
        /// any other value hides the customer from those lists.
        /// </summary>
        private int pbloqueo;
        /// <summary>
        /// ObtenerTodosCboFacturasDesignacionEspecial keeps only customers where this column equals
        /// 1.
        /// </summary>
        private int pdesignacionespecial;
        private String pcodtabuladorislr;
        private String pcodlista;
        private String pcodtabuladorimun;
        private String ptpidcliente;
        private String ptipocliente;
        /// <summary>
        /// HabilitarCredito writes its dias argument into this column, so the value is handled as a
        /// count of days there.
        /// </summary>
        private int pcredito;
        /// <summary>
        /// Written only by AgregarFM and ModificarFM; Agregar and Modificar leave the column out.
        /// </summary>
        private String pcodalmacen;
        private Double pmonto;
        /// <summary>
        /// Filled only by the four-argument constructor from a computed balance; no insert or
        /// update writes it back.
        /// </summary>
        private Double psaldo;
        private String pcat1;
        private String pcat2;
        #endregion
        #region Propiedades
        /// <summary>
        /// Properties pass values straight through with no checks. After the parameterless
        /// constructor the string fields are null, and the insert and update methods call Replace
        /// directly on several of them, so those must be set before saving.
        /// </summary>
        public String codcliente
        {
            get { return pcodcliente; }
            set { pcodcliente = value; }
        }
        public String nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        public String razon
        {
            get { return prazon; }
            set { prazon = value; }
        }
        public String direccion
        {
            get { return pdireccion; }
            set { pdireccion = value; }
        }
        public String direccion2
        {
            get { return pdireccion2; }
            set { pdireccion2 = value; }
        }
        public String tlf
        {
            get { return ptlf; }
            set { ptlf = value; }
        }
        public String ruc
        {
            get { return pruc; }
            set { pruc = value; }
        }
        public String aux
        {
            get { return paux; }
            set { paux = value; }
        }
        public String tipopersona
        {
            get { return ptipopersona; }
            set { ptipopersona = value; }
        }
        public bool contribuyente
        {
            get { return pcontribuyente; }
            set { pcontribuyente = value; }
        }
        public bool contribuyenteespecial
        {
            get { return pcontribuyenteespecial; }
            set { pcontribuyenteespecial = value; }
        }
        public Double porcretencion
        {
            get { return pporcretencion; }
            set { pporcretencion = value; }
        }
        public String correoelectronico
        {
            get { return pcorreoelectronico; }
            set { pcorreoelectronico = value; }
        }
        public String detalles
        {
            get { return pdetalles; }
            set { pdetalles = value; }
        }
        public String codciudad
        {
            get { return pcodciudad; }
            set { pcodciudad = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public String codtabuladorislr
        {
            get { return pcodtabuladorislr; }
            set { pcodtabuladorislr = value; }
        }
        public String codlista
        {
            get { return pcodlista; }
            set { pcodlista = value; }
        }
        public String codtabuladorimun
        {
            get { return pcodtabuladorimun; }
            set { pcodtabuladorimun = value; }
        }
        public String tpidcliente
        {
            get { return ptpidcliente; }
            set { ptpidcliente = value; }
        }
        public String tipocliente
        {
            get { return ptipocliente; }
            set { ptipocliente = value; }
        }
        /// <summary>
        /// Holds the same day count that HabilitarCredito stores, alongside the amount in monto.
        /// </summary>
        public int credito
        {
            get { return pcredito; }
            set { pcredito = value; }
        }
        public int bloqueo
        {
            get { return pbloqueo; }
            set { pbloqueo = value; }
        }
        public int designacionespecial
        {
            get { return pdesignacionespecial; }
            set { pdesignacionespecial = value; }
        }
        public String codalmacen
        {
            get { return pcodalmacen; }
            set { pcodalmacen = value; }
        }
        public Double monto
        {
            get { return pmonto; }
            set { pmonto = value; }
        }
        /// <summary>
        /// Only a computed figure from the four-argument constructor; setting it changes nothing in
        /// the database.
        /// </summary>
        public Double saldo
        {
            get { return psaldo; }
            set { psaldo = value; }
        }
        public String cat1
        {
            get { return pcat1; }
            set { pcat1 = value; }
        }
        public String cat2
        {
            get { return pcat2; }
            set { pcat2 = value; }
        }

        #endregion

        /// <summary>
        /// Prepares a value for a single-quoted SQL literal: null becomes the empty string and each
        /// ' is doubled, so "it's" becomes "it''s". Fields passed through here may be null, unlike
        /// those that call Replace directly.
        /// </summary>
        private static String Escapar(String valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Leaves every string field null and every number zero; used to build a new customer
        /// before Agregar or a Modificar method.
        /// </summary>
        public Cliente()
        {
        }
        /// <summary>
        /// Loads the customer with the given code in the given company. When no row matches, every
        /// field is blanked to "" or 0 instead of null, so callers can tell a miss by an empty
        /// codcliente.
        /// </summary>
        public Cliente(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();

            // Reads the columns by name from the returned row, so the SELECT list and the indexers
            // below must keep the same names.
            DataRow dr = db.RegistroTabla("SELECT codcliente,nombre,razon,direccion,direccion2,tlf,ruc,aux,tipopersona, "+
            "contribuyente,contribuyenteespecial,porcretencion,codempresa,correoelectronico,detalles,codciudad,codtabuladorislr,"+ 
            "codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,codalmacen,monto,bloqueo,cat1,cat2,DesignacionEspecial "+ 
            " FROM Cliente where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString());
            // A null row means no customer matched the code and company.
            if (dr != null)
            {
                // Takes the code from the argument, not from the row.
                pcodcliente = codcliente;
                pnombre = dr["nombre"].ToString();
                prazon = dr["razon"].ToString();
                pdireccion = dr["direccion"].ToString();
                pdireccion2 = dr["direccion2"].ToString();
                ptlf = dr["tlf"].ToString();
                pruc = dr["ruc"].ToString();
                paux = dr["aux"].ToString();
                ptipopersona = dr["tipopersona"].ToString();
                // A bit column gives "True" or "False" through ToString(); a NULL comes through
                // DBNull as "" and makes Boolean.Parse throw FormatException, which the numeric
                // Parse calls below share.
                pcontribuyente = Boolean.Parse(dr["contribuyente"].ToString());
                pcontribuyenteespecial = Boolean.Parse(dr["contribuyenteespecial"].ToString());
                // Double.Parse uses the current culture, the same culture that produced the text
                // from the row value, so the round trip keeps the number.
                pporcretencion = Double.Parse(dr["porcretencion"].ToString());
                pcorreoelectronico = dr["correoelectronico"].ToString();
                pdetalles = dr["detalles"].ToString();
                pcodciudad = dr["codciudad"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pcodtabuladorislr = dr["codtabuladorislr"].ToString();
                pcodlista = dr["codlista"].ToString();
                pcodtabuladorimun = dr["codtabuladorimun"].ToString();
                ptpidcliente = dr["tpIdCliente"].ToString();
                ptipocliente = dr["tipocliente"].ToString();
                pcredito = int.Parse(dr["credito"].ToString());
                pbloqueo = int.Parse(dr["bloqueo"].ToString());
                pcodalmacen = dr["codalmacen"].ToString();
                pmonto = Double.Parse(dr["monto"].ToString());
                pcat1 = dr["cat1"].ToString();
                pcat2 = dr["cat2"].ToString();
                pdesignacionespecial = int.Parse(dr["DesignacionEspecial"].ToString());
            }
            else
            {
                // The two bools are not set here and keep their default false; saldo stays 0.
                pcodcliente = "";
                pnombre = "";
                prazon = "";
                pdireccion = "";
                pdireccion2 = "";
                ptlf = "";
                pruc = "";
                paux = "";
                ptipopersona = "";
                pporcretencion = 0;
                pcorreoelectronico = "";
                pdetalles = "";
                pcodciudad = "";
                pcodempresa = 0;
                pcodtabuladorislr = "";
                pcodlista = "";
                pcodtabuladorimun = "";
                ptpidcliente = "";
                ptipocliente = "";
                pcredito = 0;
                pbloqueo = 0;
                pcodalmacen = "";
                pmonto = 0;
                pcat1 = "";
                pcat2 = "";
                pdesignacionespecial = 0;
            }
        }
        /// <summary>
        /// Looks the customer up by ruc in the company instead of by code. The first argument is
        /// never read; it only gives this overload a different signature from the two-string
        /// lookup.
        /// </summary>
        public Cliente(String NoAsignarNada, String ruc, int codempresa)
        {
            DBDatos db = new DBDatos();

            // If several customers share the ruc, the one row RegistroTabla returns decides which
            // is loaded.
            DataRow dr = db.RegistroTabla("SELECT codcliente,nombre,razon,direccion,direccion2,tlf,ruc,aux,tipopersona, "+
            "contribuyente,contribuyenteespecial,porcretencion,codempresa,correoelectronico,detalles,codciudad,codtabuladorislr,"+ 
            "codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,codalmacen,monto,bloqueo,cat1,cat2,DesignacionEspecial "+ 
            " FROM Cliente where ruc='"+Escapar(ruc)+"' and codempresa="+codempresa.ToString());
            if (dr != null)
            {
                // Keeps the ruc from the argument and reads the customer code from the row.
                pruc = ruc;
                pcodcliente = dr["codcliente"].ToString();
                pnombre = dr["nombre"].ToString();
                prazon = dr["razon"].ToString();
                pdireccion = dr["direccion"].ToString();
                pdireccion2 = dr["direccion2"].ToString();
                ptlf = dr["tlf"].ToString();
                paux = dr["aux"].ToString();
                ptipopersona = dr["tipopersona"].ToString();
                pcontribuyente = Boolean.Parse(dr["contribuyente"].ToString());
                pcontribuyenteespecial = Boolean.Parse(dr["contribuyenteespecial"].ToString());
                pporcretencion = Double.Parse(dr["porcretencion"].ToString());
                pcorreoelectronico = dr["correoelectronico"].ToString();
                pdetalles = dr["detalles"].ToString();
                pcodciudad = dr["codciudad"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pcodtabuladorislr = dr["codtabuladorislr"].ToString();
                pcodlista = dr["codlista"].ToString();
                pcodtabuladorimun = dr["codtabuladorimun"].ToString();
                ptpidcliente = dr["tpIdCliente"].ToString();
                ptipocliente = dr["tipocliente"].ToString();
                pcredito = int.Parse(dr["credito"].ToString());
                pcodalmacen = dr["codalmacen"].ToString();
                pbloqueo = int.Parse(dr["bloqueo"].ToString());
                pmonto = Double.Parse(dr["monto"].ToString());
                pcat1 = dr["cat1"].ToString();
                pcat2 = dr["cat2"].ToString();
                pdesignacionespecial = int.Parse(dr["DesignacionEspecial"].ToString());
            }
            else
            {
                // Blanks the fields on a miss, leaving pcredito and the two bools at their
                // defaults of zero and false.
                pruc = "";
                pcodcliente = "";
                pnombre = "";
                prazon = "";
                pdireccion = "";
                pdireccion2 = "";
                ptlf = "";
                paux = "";
                ptipopersona = "";
                pporcretencion = 0;
                pcorreoelectronico = "";
                pdetalles = "";
                pcodciudad = "";
                pcodempresa = 0;
                pcodtabuladorislr = "";
                pcodlista = "";
                pcodtabuladorimun = "";
                ptpidcliente = "";
                ptipocliente = "";
                pbloqueo = 0;
                pcodalmacen = "";
                pmonto = 0;
                pcat1 = "";
                pcat2 = "";
                pdesignacionespecial = 0;
            }
        }
        /// <summary>
        /// Loads the customer by code like the two-argument constructor and also computes its open
        /// balance into psaldo. vacio1 and vacio2 are never read; they only select this overload.
        /// </summary>
        public Cliente(String vacio1, String vacio2, String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();

            // The saldo subquery adds saldo from documcc for this customer and company, keeping
            // documents with saldo above zero, status other than 'ANU', and whose tipodoccc
            // operation is '+'. isnull turns "no such documents" into 0. Example: two such
            // documents with 100 and 50.5 give saldo 150.5.
            DataRow dr = db.RegistroTabla("SELECT codcliente,nombre,razon,direccion,direccion2,tlf,ruc,aux,tipopersona, "+
            "contribuyente,contribuyenteespecial,porcretencion,codempresa,correoelectronico,detalles,codciudad,codtabuladorislr,"+ 
            "codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,codalmacen,monto,bloqueo, "+
            " (SELECT isnull(sum(saldo),0) from documcc d where codcliente= '"+Escapar(codcliente)+"' and saldo>0 and  status <> 'ANU' and "+
            "codempresa="+codempresa.ToString()+
            " and (select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc = d.tipodoc)='+' ) as saldo,cat1,cat2,DesignacionEspecial "+          
            " FROM Cliente where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString());
            if (dr != null)
            {
                pcodcliente = codcliente;
                pnombre = dr["nombre"].ToString();
                prazon = dr["razon"].ToString();
                pdireccion = dr["direccion"].ToString();
                pdireccion2 = dr["direccion2"].ToString();
                ptlf = dr["tlf"].ToString();
                pruc = dr["ruc"].ToString();
                paux = dr["aux"].ToString();
                ptipopersona = dr["tipopersona"].ToString();
                pcontribuyente = Boolean.Parse(dr["contribuyente"].ToString());
                pcontribuyenteespecial = Boolean.Parse(dr["contribuyenteespecial"].ToString());
                pporcretencion = Double.Parse(dr["porcretencion"].ToString());
                pmonto = Double.Parse(dr["monto"].ToString());
                pcorreoelectronico = dr["correoelectronico"].ToString();
                pdetalles = dr["detalles"].ToString();
                pcodciudad = dr["codciudad"].ToString();
                pcodempresa = int.Parse(dr["codempresa"].ToString());
                pcodtabuladorislr = dr["codtabuladorislr"].ToString();
                pcodlista = dr["codlista"].ToString();
                pcodtabuladorimun = dr["codtabuladorimun"].ToString();
                ptpidcliente = dr["tpIdCliente"].ToString();
                ptipocliente = dr["tipocliente"].ToString();
                pcredito = int.Parse(dr["credito"].ToString());
                pcodalmacen = dr["codalmacen"].ToString();                
                pbloqueo = int.Parse(dr["bloqueo"].ToString());
                // Parsed like the other doubles; the isnull in the query means a customer with no
                // qualifying documents yields 0, not an empty string.
                psaldo = Double.Parse(dr["saldo"].ToString());
                pcat1 = dr["cat1"].ToString();
                pcat2 = dr["cat2"].ToString();
                pdesignacionespecial = int.Parse(dr["DesignacionEspecial"].ToString());                
            }
            else
            {
                // A miss zeroes psaldo along with the other fields.
                pcodcliente = "";
                pnombre = "";
                prazon = "";
                pdireccion = "";
                pdireccion2 = "";
                ptlf = "";
                pruc = "";
                paux = "";
                ptipopersona = "";
                pporcretencion = 0;
                pcorreoelectronico = "";
                pdetalles = "";
                pcodciudad = "";
                pcodempresa = 0;
                pcodtabuladorislr = "";
                pcodlista = "";
                pcodtabuladorimun = "";
                ptpidcliente = "";
                ptipocliente = "";
                pcredito = 0;
                pcodalmacen = "";
                pmonto = 0;
                pbloqueo = 0;
                psaldo = 0;
                pcat1 = "";
                pcat2 = "";
                pdesignacionespecial = 0;
            }

        }

        /// <summary>
        /// Returns the matching customer as a DataTable instead of filling this object; an unknown
        /// code gives a table with no rows.
        /// </summary>
        public DataTable Top1(string codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente,nombre,direccion,tlf,ruc,aux,tipopersona, contribuyente,contribuyenteespecial,porcretencion,codempresa,correoelectronico,detalles,codciudad,codtabuladorislr,codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,codalmacen,monto,bloqueo,direccion2,cat1,cat2,razon,DesignacionEspecial "+           
            " from Cliente where codcliente='" + Escapar(codcliente) + "' and codempresa="+codempresa.ToString());
        }

        /// <summary>
        /// Count of customers in the company. count(*) always yields one row, so the result is read
        /// without a null check.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos db = new DBDatos();
            int cantreg = int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM cliente where codempresa="+codempresa.ToString())["cantreg"].ToString());
            return cantreg;
        }

        /// <summary>
        /// Like ExisteReg but hands back the single-row, single-column table (cantreg) instead of a
        /// bool.
        /// </summary>
        public DataTable ExisteRegEntero(String cliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select isnull(count(*),0) as cantreg FROM cliente where codcliente='"+Escapar(cliente)+"' and codempresa="+codempresa.ToString());
        }
      
        /// <summary>
        /// All customers of the company ordered by name, with descripcioncliente built as "nombre -
        /// ruc", for example "Acme - 0991234567001".
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente,nombre,direccion,tlf,ruc,aux,tipopersona,contribuyente,contribuyenteespecial,porcretencion, "+
            "nombre + ' - ' +ruc as descripcioncliente,correoelectronico,detalles,codciudad,codtabuladorislr,codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,codalmacen,monto "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+" order by nombre");
        }

        /// <summary>
        /// Customer list whose column aliases carry display headers with accents and spaces.
        /// Categoria is the name of the first Auxiliar row of type 'ctc' whose codigo equals the
        /// customer's cat1, or "" when there is none.
        /// </summary>
        public DataTable ObtenerTodosDEV(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as 'Código'," +
                                               "Nombre," +
                                               "Direccion," +
                                               "tlf as Teléfono," +
                                               "ruc as 'RUC / CI'," +
                                               "correoelectronico AS Correo," +
                                               "monto," +
                                               "isnull((SELECT top 1 Nombre FROM Auxiliar where tipo1='ctc' and codempresa=cliente.codempresa and codigo=cliente.cat1),'') as Categoria" +
                                          " FROM Cliente where  codempresa=" + codempresa.ToString() + " order by nombre");
        }

        /// <summary>
        /// Unblocked customers for a combo box: Codigo, "nombre ruc" as Nombre, and CxC. CxC adds
        /// saldo over the customer's factura rows in this company whose status is not 'ANU' and
        /// saldo is above zero, or 0 when none. With default SQL Server settings a NULL nombre or
        /// ruc makes the combined Nombre NULL.
        /// </summary>
        public DataTable ObtenerTodosCbo(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre + ' ' + ruc as Nombre,"+
            "'CxC'=isnull((select sum(saldo) as Saldo from factura  where codempresa = "+codempresa.ToString()+" and codcliente = cliente.codcliente and [status]<>'ANU' and saldo>0),0) "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+"  and bloqueo=0 order by nombre");
        }

        /// <summary>
        /// Same rows and column shape as ObtenerTodosCbo, but CxC is the constant 0, which skips
        /// the factura subquery.
        /// </summary>
        public DataTable ObtenerTodosCboFacturas(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre + ' ' + ruc as Nombre,"+
            "'CxC'=0 "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+"  and bloqueo=0 order by nombre");
        }

        /// <summary>
        /// As ObtenerTodosCboFacturas, limited further to customers with DesignacionEspecial=1.
        /// </summary>
        public DataTable ObtenerTodosCboFacturasDesignacionEspecial(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre + ' ' + ruc as Nombre,"+
            "'CxC'=0 "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+"  and bloqueo=0 and DesignacionEspecial=1 order by nombre");
        }

        /// <summary>
        /// Builds the same query text as ObtenerTodosCbo, so the two return the same rows and
        /// columns.
        /// </summary>
        public DataTable ObtenerTodosCboFacturasOLD(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre + ' ' + ruc as Nombre,"+
            "'CxC'=isnull((select sum(saldo) as Saldo from factura  where codempresa = "+codempresa.ToString()+" and codcliente = cliente.codcliente and [status]<>'ANU' and saldo>0),0) "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+"  and bloqueo=0 order by nombre");
        }

        /// <summary>
        /// Unblocked customers with Nombre built as "nombre ruc" followed by " - " and the category
        /// name when a 'CTC' Auxiliar row matches cat1; isnull makes an unmatched category add
        /// nothing, and the + '' + adds nothing either.
        /// </summary>
        public DataTable CboConCategoria(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
                                 "Nombre + ' ' + ruc + '' + "+
                                    "isnull((select top 1 ' - ' + nombre from auxiliar where codempresa=Cliente.codempresa and tipo1='CTC' and codigo=Cliente.cat1),'') "+
                                    "as Nombre  FROM Cliente where  codempresa="+codempresa.ToString()+"  and bloqueo=0 order by nombre");
        }

        /// <summary>
        /// Smallest combo list: unblocked customers with code and plain name only.
        /// </summary>
        public DataTable Cbo(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+"  and bloqueo=0 order by nombre");
        }

        /// <summary>
        /// Excludes customers whose ruc is '9999999999999' and does not filter on bloqueo. CxC here
        /// sums every non-'ANU' invoice saldo, including zero and negative ones, unlike
        /// ObtenerTodosCbo.
        /// </summary>
        public DataTable ObtenerTodosCboSinConsumidorFinal(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre + ' ' + ruc as Nombre,"+
            "'CxC'=isnull((select sum(saldo) as Saldo from factura  where codempresa = "+codempresa.ToString()+" and codcliente = cliente.codcliente and [status]<>'ANU'),0) "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+" and ruc<>'9999999999999' order by nombre");
        }

        /// <summary>
        /// Searches for the term anywhere in nombre, ruc or tlf among unblocked customers of the
        /// company, ordered by code. The term is quoted with Replace directly, so a null term
        /// throws NullReferenceException.
        /// </summary>
        public DataTable ObtenerTodosNombre(String nombre, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente,nombre,ruc from cliente where (nombre like '%"+nombre.Replace("'", "''")+"%' or ruc like '%"+nombre.Replace("'", "''")+"%' or tlf like '%"+nombre.Replace("'", "''")+"%') and codempresa="+codempresa.ToString()+" and bloqueo=0 order by codcliente");
        }

        /// <summary>
        /// SqlQuery is pasted verbatim right before "codempresa=", so the caller must pass either
        /// nothing or a condition that ends with a connector such as "... and ". Example: "nombre
        /// like 'A%' and " yields "where nombre like 'A%' and  codempresa=1".
        /// </summary>
        public DataTable ObtenerTodosBusqueda(String SqlQuery, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente,nombre,direccion,tlf,ruc,aux,tipopersona,contribuyente,contribuyenteespecial,porcretencion, "+
            "nombre + ' - ' +ruc as descripcioncliente,correoelectronico,detalles,codciudad,codtabuladorislr,codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,monto "+
            "FROM Cliente where "+SqlQuery+"  codempresa="+codempresa.ToString()+" order by nombre");
        }

        /// <summary>
        /// True when at least one customer in the company has this code.
        /// </summary>
        public bool ExisteReg(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            int reg = int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cliente where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString())["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the customer has at least one factura row in the company; ExistenFacturas runs
        /// the same count.
        /// </summary>
        public bool ExistenMovimientos(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            int reg = int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM factura where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString())["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts a new Cliente row from the current field values. pnombre, pdireccion,
        /// pdireccion2, pcat1, pcat2, ptlf, pruc, paux, ptpidcliente and ptipocliente call Replace
        /// directly and must not be null; fields passed through Escapar are stored as "" when null.
        /// codalmacen is not written.
        /// </summary>
        public void Agregar()
        {
            DBDatos db = new DBDatos();
            // Numbers go in unquoted; porcretencion and monto get their comma turned into a point,
            // so 12,5 in a comma culture is written as 12.5.
            String query = "insert into Cliente(codcliente,nombre,razon,direccion,direccion2,cat1,cat2,tlf,ruc,aux,tipopersona,contribuyente,contribuyenteespecial,porcretencion,correoelectronico,detalles,codciudad,codempresa,codtabuladorislr,codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,monto,bloqueo,DesignacionEspecial) values ('"+Escapar(pcodcliente)+"','"+pnombre.Replace("'", "''")+"','"+Escapar(prazon)+"','"+pdireccion.Replace("'", "''")+"','"+pdireccion2.Replace("'", "''")+"','"+pcat1.Replace("'", "''")+"','"+pcat2.Replace("'", "''")+"','"+ptlf.Replace("'", "''")+"','"+pruc.Replace("'", "''")+"','"+paux.Replace("'", "''")+"','"+Escapar(ptipopersona)+"','"+pcontribuyente.ToString()+"','"+pcontribuyenteespecial.ToString()+"',"+pporcretencion.ToString().Replace(",",".")+",'"+Escapar(pcorreoelectronico)+"','"+Escapar(pdetalles)+"','"+Escapar(pcodciudad)+"',"+pcodempresa.ToString()+",'"+Escapar(pcodtabuladorislr)+"','"+Escapar(pcodlista)+"','"+Escapar(pcodtabuladorimun)+"','"+ptpidcliente.Replace("'", "''")+"','"+ptipocliente.Replace("'", "''")+"',"+pcredito.ToString()+","+pmonto.ToString().Replace(",",".")+","+pbloqueo.ToString()+","+pdesignacionespecial.ToString()+")";
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Adds one auto credit order row for the customer. fecemis is written as yyyyMMdd text, a
        /// date form that SQL Server reads the same way under any language setting, and monto is
        /// written with a point as decimal separator.
        /// </summary>
        public void AgregarOrdenAutomo(String codcliente, String codproveedor, String codvendedor, String entidadFinanciera, String referidopor, String comentario, Double monto, String norden, int codempresa, DateTime fecemis, String score)
        {
            DBDatos db = new DBDatos();
            // The status flags and their dates read by ObtenerAutomo and ObtenerAutomoFechas are
            // not part of this insert.
            String query = " INSERT INTO dbo.ClienteCreditoAutomotriz (codcliente,codproveedor,codvendedor,entidadFinanciera,referidopor,comentario,monto,norden,"+
            "codempresa,fecemis,score)  VALUES ('"+Escapar(codcliente)+"','"+Escapar(codproveedor)+"','"+Escapar(codvendedor)+"','"+Escapar(entidadFinanciera)+"','"+Escapar(referidopor)+"','"+Escapar(comentario)+"', "+monto.ToString().Replace(",", ".")+",'"+Escapar(norden)+"',"+codempresa.ToString()+",'"+fecemis.ToString("yyyyMMdd")+"','"+Escapar(score)+"') ";
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Updates the order identified by company, norden and codcliente; those three are only
        /// matched, never changed, and the status flags are left alone.
        /// </summary>
        public void EditarOrdenAutomo(String codcliente, String codproveedor, String codvendedor, String entidadFinanciera, String referidopor, String comentario, Double monto, String norden, int codempresa, DateTime fecemis, String score)
        {
            DBDatos db = new DBDatos();
            String query = " update ClienteCreditoAutomotriz set codproveedor='"+Escapar(codproveedor)+"',codvendedor='"+Escapar(codvendedor)+"',entidadFinanciera='"+Escapar(entidadFinanciera)+"',"+
            "referidopor='"+Escapar(referidopor)+"',comentario='"+Escapar(comentario)+"',monto="+monto.ToString().Replace(",", ".")+",fecemis='"+fecemis.ToString("yyyyMMdd")+"',score='"+Escapar(score)+"' where codempresa="+codempresa.ToString()+" and norden='"+Escapar(norden)+"' and codcliente='"+Escapar(codcliente)+"' ";
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// True when an order with this number exists for the customer in the company; callers can
        /// use it to choose between AgregarOrdenAutomo and EditarOrdenAutomo.
        /// </summary>
        public bool OrdenExiste(String codcliente, String norden, int codempresa)
        {
            DBDatos db = new DBDatos();
            int reg = int.Parse(db.RegistroTabla("select count(*) as cantreg from ClienteCreditoAutomotriz "+
            " where codempresa="+codempresa.ToString()+" and codcliente='"+Escapar(codcliente)+"' and norden='"+Escapar(norden)+"'")["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every auto credit order of the customer in the company, with its data and the ten status
        /// flags that ActualizaEstados sets.
        /// </summary>
        public DataTable ObtenerAutomo(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codproveedor,codvendedor,entidadFinanciera,referidopor,comentario,monto,norden,fecemis,score,Verificado,Contactado,Recopilando,"+
            "Excepcion,Rechazado,Enviado,Desistido,Aprovado,Desembolsado,Pagado "+
            " FROM ClienteCreditoAutomotriz where codempresa="+codempresa.ToString()+" and codcliente='"+Escapar(codcliente)+"'");
        }

        /// <summary>
        /// Same columns as the two-argument overload, limited to one order number.
        /// </summary>
        public DataTable ObtenerAutomo(String codcliente, String norden, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codproveedor,codvendedor,entidadFinanciera,referidopor,comentario,monto,norden,fecemis,score,Verificado,Contactado,Recopilando,"+
            "Excepcion,Rechazado,Enviado,Desistido,Aprovado,Desembolsado,Pagado "+
            " FROM ClienteCreditoAutomotriz where codempresa="+codempresa.ToString()+" and codcliente='"+Escapar(codcliente)+"' and norden ='"+Escapar(norden)+"' ");
        }

        /// <summary>
        /// Per-order dates, one F-prefixed column per status, plus FFactura, which has no matching
        /// flag column in ObtenerAutomo.
        /// </summary>
        public DataTable ObtenerAutomoFechas(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla(
        "SELECT norden,FVerificado,FContactado,FRecopilando,FExcepcion,FRechazado,FEnviado,FDesistido,FAprovado,FDesembolsado,FFactura,FPagado "+
                " FROM ClienteCreditoAutomotriz where codempresa=" + codempresa.ToString() + " and codcliente='" + Escapar(codcliente) + "'");
        }

        /// <summary>
        /// Insert variant that writes codalmacen but omits razon, direccion2, cat1, cat2, bloqueo
        /// and DesignacionEspecial, which get their column default or NULL. pcodalmacen uses
        /// Replace directly and must be set, besides the fields Agregar already needs.
        /// </summary>
        public void AgregarFM()
        {
            DBDatos db = new DBDatos();
            String query = "insert into Cliente(codcliente,nombre,direccion,tlf,ruc,aux,tipopersona,contribuyente,contribuyenteespecial,porcretencion,correoelectronico,detalles,codciudad,codempresa,codtabuladorislr,codlista,codtabuladorimun,tpIdCliente,tipocliente,credito,codalmacen,monto) values('"+Escapar(pcodcliente)+"','"+pnombre.Replace("'", "''")+"','"+pdireccion.Replace("'", "''")+"','"+ptlf.Replace("'", "''")+"','"+pruc.Replace("'", "''")+"','"+paux.Replace("'", "''")+"','"+Escapar(ptipopersona)+"','"+pcontribuyente.ToString()+"','"+pcontribuyenteespecial.ToString()+"',"+pporcretencion.ToString().Replace(",", ".")+",'"+Escapar(pcorreoelectronico)+"','"+Escapar(pdetalles)+"','"+Escapar(pcodciudad)+"',"+pcodempresa.ToString()+",'"+Escapar(pcodtabuladorislr)+"','"+Escapar(pcodlista)+"','"+Escapar(pcodtabuladorimun)+"','"+ptpidcliente.Replace("'", "''")+"','"+ptipocliente.Replace("'", "''")+"',"+pcredito.ToString()+",'"+pcodalmacen.Replace("'", "''")+"'," + pmonto.ToString().Replace(",", ".")+")";
            db.ActualizarTabla(query);
        }
        
        /// <summary>
        /// Minimal insert with code, name, address, phone, ruc, e-mail, city, company and credito;
        /// every other column gets its default or NULL. pnombre, pdireccion, ptlf and pruc must not
        /// be null.
        /// </summary>
        public void AgregarN()
        {
            DBDatos db = new DBDatos();
            String query = "insert into Cliente(codcliente,nombre,direccion,tlf,ruc,correoelectronico,codciudad,codempresa,credito) values('"+Escapar(pcodcliente)+"','"+pnombre.Replace("'", "''")+"','"+pdireccion.Replace("'", "''")+"','"+ptlf.Replace("'", "''")+"','"+pruc.Replace("'", "''")+"','"+Escapar(pcorreoelectronico)+"','"+Escapar(pcodciudad)+"',"+pcodempresa.ToString()+","+pcredito.ToString()+")";
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Rewrites the row identified by the current pcodcliente and pcodempresa from the fields.
        /// Because the WHERE uses the same values as the SET, this cannot change a customer's code
        /// or company. codalmacen is left unchanged.
        /// </summary>
        public void Modificar()
        {
            DBDatos db = new DBDatos();
            // The Replace on pcredito's text does nothing to an integer; the comma-to-point
            // Replace on porcretencion and monto does the real formatting.
            String query = "update cliente set codcliente='" + Escapar(pcodcliente) + "', " +
                "nombre='" + pnombre.Replace("'", "''") + "'," +
                "direccion='" + pdireccion.Replace("'", "''") + "'," +
                "direccion2='" + Escapar(pdireccion2) + "'," +
                "razon='" + Escapar(prazon) + "'," +
                "tlf='" + ptlf.Replace("'", "''") + "'," +
                "cat1='" + pcat1.Replace("'", "''") + "'," +
                "cat2='" + pcat2.Replace("'", "''") + "'," +
                "ruc='" + pruc.Replace("'", "''") + "'," +
                "aux='" + paux.Replace("'", "''") + "'," +
                "tipopersona='" + Escapar(ptipopersona) + "'," +
                "contribuyente='" + pcontribuyente.ToString() + "'," +
                "contribuyenteespecial='" + pcontribuyenteespecial.ToString() + "'," +
                "porcretencion=" + pporcretencion.ToString().Replace(",", ".") + "," +
                "correoelectronico='" + Escapar(pcorreoelectronico) + "'," +
                "detalles='" + Escapar(pdetalles) + "'," +
                "codciudad='" + Escapar(pcodciudad) + "'," +
                "codempresa=" + pcodempresa.ToString() + "," +
                "codtabuladorislr='" + Escapar(pcodtabuladorislr) + "'," +
                "codlista='" + Escapar(pcodlista) + "' " +
                ",codtabuladorimun='" + Escapar(pcodtabuladorimun) + "' " +
                ",tpIdCliente='" + Escapar(ptpidcliente) + "' " +
                ",tipocliente='" + Escapar(ptipocliente) + "'" +
                ",credito=" + pcredito.ToString().Replace("'", "''") + "" +
                ",monto=" + pmonto.ToString().Replace(",", ".") + "" +
                ",bloqueo=" + pbloqueo.ToString()+","+
                "DesignacionEspecial=" + pdesignacionespecial.ToString() + " " +
                " where codcliente='" + Escapar(pcodcliente) + "' and codempresa=" + pcodempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Update variant that writes codalmacen but leaves direccion2, razon, cat1, cat2, bloqueo
        /// and DesignacionEspecial as they are in the table.
        /// </summary>
        public void ModificarFM()
        {
            DBDatos db = new DBDatos();
            String query = "update cliente set codcliente='"+Escapar(pcodcliente)+"', nombre='"+pnombre.Replace("'", "''")+"',direccion='"+pdireccion.Replace("'", "''")+"',tlf='"+ptlf.Replace("'", "''")+"',ruc='"+pruc.Replace("'", "''")+"',aux='"+paux.Replace("'", "''")+"',tipopersona='"+Escapar(ptipopersona)+"',contribuyente='"+pcontribuyente.ToString()+"',contribuyenteespecial='"+pcontribuyenteespecial.ToString()+"',porcretencion="+pporcretencion.ToString().Replace(",", ".")+",correoelectronico='"+Escapar(pcorreoelectronico)+"',detalles='"+Escapar(pdetalles)+"',codciudad='"+Escapar(pcodciudad)+"',codempresa="+pcodempresa.ToString()+",codtabuladorislr='"+Escapar(pcodtabuladorislr)+"',codlista='"+Escapar(pcodlista)+"' ,codtabuladorimun='"+Escapar(pcodtabuladorimun)+"' ,tpIdCliente='"+Escapar(ptpidcliente)+"' ,tipocliente='"+Escapar(ptipocliente)+"' ,codalmacen='"+Escapar(pcodalmacen)+"',credito="+pcredito.ToString().Replace("'", "''")+",monto="+pmonto.ToString().Replace(",", ".")+" where codcliente='"+Escapar(pcodcliente)+"' and codempresa="+pcodempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Deletes only the Cliente row; accounts in ClienteCuenta are removed separately by
        /// EliminarCuenta.
        /// </summary>
        public void Eliminar(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            String query = "Delete Cliente where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Deletes every ClienteCuenta row for the customer and company.
        /// </summary>
        public void EliminarCuenta(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            String query = "Delete ClienteCuenta where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Returns the customer's ruc, or the text "0" when no customer matches, so callers compare
        /// against "0" rather than null.
        /// </summary>
        public String Obtenerruc(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select ruc from cliente c where c.codcliente= '" + Escapar(codcliente) + "' and codempresa=" + codempresa.ToString());
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Same "0"-on-miss rule as Obtenerruc; a customer whose e-mail column is NULL returns ""
        /// instead, since DBNull gives an empty string.
        /// </summary>
        public String ObtenerCorreo(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select correoelectronico from cliente c where c.codcliente= '" + Escapar(codcliente) + "' and codempresa=" + codempresa.ToString());
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }

        }

        /// <summary>
        /// Returns the name, or "0" when the code is not found in the company.
        /// </summary>
        public String ObtenerNombre(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select nombre from cliente c where c.codcliente= '"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString());
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// isnull turns a NULL designation into 0, and a missing customer also gives 0, so both
        /// read as "not designated".
        /// </summary>
        public int ObtenerDesignacionEspecial(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select isnull(DesignacionEspecial,0) as de from cliente where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString());
            if (dr == null)
            {
                return 0;
            }
            return int.Parse(dr[0].ToString());
        }


        /// <summary>
        /// Hands code, account and company to the spRegistraCtaCliente procedure in that order.
        /// </summary>
        public void AgregarCuenta(String codcliente, String cuenta, int codempresa)
        {
            DBDatos db = new DBDatos();
            String query = "exec spRegistraCtaCliente '"+Escapar(codcliente)+"','"+Escapar(cuenta)+"',"+codempresa.ToString()+" ";
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Returns the lowest code by text order, or "0" for a company with no customers. Text
        /// order puts "10" before "9".
        /// </summary>
        public String ObtenerCliente(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select top 1 codcliente from cliente c where c.codempresa= "+codempresa.ToString()+" order by codcliente asc");
            if (dr == null)
            {
                return "0";
            }
            else
            {
                return dr[0].ToString();
            }
        }

        /// <summary>
        /// Returns the highest code read as a number, or 0 when the company has none. Every code in
        /// the company must convert to int, or SQL Server raises a conversion error. Example: codes
        /// "9" and "10" give 10, where text order would give 9.
        /// </summary>
        public int ObtenerUltnum(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow dr = db.RegistroTabla("select codcliente from cliente where codempresa= "+codempresa.ToString()+" order by convert(int,codcliente) desc");
            if (dr == null)
            {
                return 0;
            }
            else
            {
                return int.Parse(dr[0].ToString());
            }
        }

        /// <summary>
        /// Runs ActualizaTpIdClientes for the company through RegistroTabla; any row it returns is
        /// ignored.
        /// </summary>
        public void CorrigeIdtpCliente(int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.ActualizaTpIdClientes " + codempresa.ToString());
        }

        /// <summary>
        /// True when at least one customer in the company already has this ruc.
        /// </summary>
        public bool ExisteRuc(String ruc, int codempresa)
        {
            DBDatos db = new DBDatos();
            int reg = int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Cliente where ruc='"+Escapar(ruc)+"' and codempresa="+codempresa.ToString())["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// AND binds tighter than OR, so the filter reads (company and name matches) or (ruc
        /// matches and company). Each half keeps the company limit, giving Ruc and Nombre for
        /// customers whose name or ruc contains the text.
        /// </summary>
        public DataTable ObtenerClienteParaFactura(String SqlQuery, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT ruc as Ruc,Nombre FROM Cliente where codempresa="+codempresa.ToString()+" and nombre like '%"+Escapar(SqlQuery)+"%' or ruc like '%"+Escapar(SqlQuery)+"%' and codempresa="+codempresa.ToString()+" order by nombre");
        }

        /// <summary>
        /// Despite its name, this updates tlf, aux, direccion, correoelectronico, credito and monto
        /// of the row for pcodcliente and pcodempresa. ptlf, paux and pdireccion must not be null.
        /// </summary>
        public void ModificarCorreo()
        {
            DBDatos db = new DBDatos();
            String query = "update cliente set tlf='"+ptlf.Replace("'", "''")+"',aux='"+paux.Replace("'", "''")+"',direccion='"+pdireccion.Replace("'", "''")+"',correoelectronico='"+Escapar(pcorreoelectronico)+"',credito="+pcredito.ToString()+",monto="+pmonto.ToString().Replace(",", ".")+" where codcliente='"+Escapar(pcodcliente)+"' and codempresa="+pcodempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Builds the same statement as ModificarCorreo and differs only in sending it through
        /// ActualizarTablaTransaccion.
        /// </summary>
        public void ModificarCorreoConTransaccion()
        {
            DBDatos db = new DBDatos();
            String query = "update cliente set tlf='"+ptlf.Replace("'", "''")+"',aux='"+paux.Replace("'", "''")+"',direccion='"+pdireccion.Replace("'", "''")+"',correoelectronico='"+Escapar(pcorreoelectronico)+"',credito="+pcredito.ToString()+",monto="+pmonto.ToString().Replace(",", ".")+" where codcliente='"+Escapar(pcodcliente)+"' and codempresa="+pcodempresa.ToString();
            db.ActualizarTablaTransaccion(query);
        }

        /// <summary>
        /// Hands address, e-mail, code and company to spActualizaDatosCliente in that order;
        /// vdireccion calls Replace directly and must not be null.
        /// </summary>
        public void ModificarCorreoDirec(string vdireccion, string vcorreoelectronico, string vcodcliente, int vcodempresa)
        {
            DBDatos db = new DBDatos();
            String query = "exec spActualizaDatosCliente '"+vdireccion.Replace("'", "''")+"','"+Escapar(vcorreoelectronico)+"' " +
            ",'"+Escapar(vcodcliente)+"' ,"+vcodempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Sets credito to the day count and monto to the limit. InvariantCulture always writes a
        /// point decimal, so 1500.5 becomes "1500.5" in any culture.
        /// </summary>
        public void HabilitarCredito(String codcliente, int dias, Double monto, int codempresa)
        {
            DBDatos db = new DBDatos();
            String query = "UPDATE Cliente SET credito=" + dias.ToString() + ", monto=" + monto.ToString(System.Globalization.CultureInfo.InvariantCulture)+
                " WHERE codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Counts the customer's factura rows in the company; true when there is at least one.
        /// </summary>
        public bool ExistenFacturas(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            int reg = int.Parse(db.RegistroTabla("select isnull(count(*),0) as cantreg from factura where codcliente='"+Escapar(codcliente)+"' and codempresa="+codempresa.ToString())["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like ObtenerTodosCboSinConsumidorFinal but also excludes ruc '9999999999'. It has the
        /// same CxC sum with no saldo filter and no bloqueo filter.
        /// </summary>
        public DataTable ObtenerTodosCbo_SinConsumidorFinal(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codcliente as Codigo ,"+
            "Nombre + ' ' + ruc as Nombre,"+
            "'CxC'=isnull((select sum(saldo) as Saldo from factura  where codempresa = "+codempresa.ToString()+" and codcliente = cliente.codcliente and [status]<>'ANU'),0) "+
            "FROM Cliente where  codempresa="+codempresa.ToString()+" and  ruc<>'9999999999999' and  ruc<>'9999999999' order by nombre");
        }

        /// <summary>
        /// The registro number is computed inside the same INSERT as the largest existing registro
        /// for this customer and company plus one. Example: existing 1 and 2 give 3, and a customer
        /// with none gets 1.
        /// </summary>
        public void AgregarCorreo(String codcliente, String correo, String destinatario, String motivo, int codempresa)
        {
            DBDatos db = new DBDatos();
            String query = "insert into ClienteEmail ([codcliente],[correo],[destinatario],[motivo],[codempresa],registro) values ('"+Escapar(codcliente)+"' ,'"+Escapar(correo)+"' ,'"+Escapar(destinatario)+"' ,'"+Escapar(motivo)+"' , "+codempresa.ToString()+",(select isnull(max(registro),0) + 1 registro from ClienteEmail where codempresa="+codempresa.ToString()+" and codcliente='"+Escapar(codcliente)+"')) ";
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Lists the stored addresses with the registro number that EliminarCorreo takes.
        /// </summary>
        public DataTable ObtenerCorreos(String codcliente, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT Registro,Destinatario,Correo FROM ClienteEmail where codempresa="+codempresa.ToString()+" and codcliente='"+Escapar(codcliente)+"'");
        }

        /// <summary>
        /// Deletes one stored address, picked by its registro number within the customer and
        /// company.
        /// </summary>
        public void EliminarCorreo(String codcliente, int registro, int codempresa)
        {
            DBDatos db = new DBDatos();
            String query = "Delete ClienteEmail where codcliente='"+Escapar(codcliente)+"' and registro="+registro.ToString()+" and codempresa="+codempresa.ToString();
            db.ActualizarTabla(query);
        }

        /// <summary>
        /// Passes the ten flags, then customer, order number and company, by position to
        /// spActualizaEstadoClienteCredito, so the argument order must match the procedure's
        /// parameter order.
        /// </summary>
        public void ActualizaEstados(int Verificado, int Contactado, int Recopilando, int Excepcion,
            int Rechazado, int Enviado, int Desistido, int Aprovado, int Desembolsado, int Pagado, 
            String codcliente, String norden, int codempresa)
        {
            DBDatos db = new DBDatos();
            db.RegistroTabla("exec dbo.spActualizaEstadoClienteCredito " +
                Verificado.ToString() + "," + Contactado.ToString()+ ","+Recopilando.ToString() + "," + Excepcion.ToString() + "," +
                Rechazado.ToString() + "," + Enviado.ToString()+","+Desistido.ToString() + "," + Aprovado.ToString() + "," +
                Desembolsado.ToString()+","+Pagado.ToString()+" ,'"+Escapar(codcliente)+"','"+Escapar(norden)+"',"+
                codempresa.ToString());
        }

        /// <summary>
        /// Passes e-mail, address, code, company and accion to spActualizaCorreoYDir_Cliente;
        /// direccion calls Replace directly and must not be null.
        /// </summary>
        public void ModificarCorreo(string correo, string direccion, string codcliente, int codempresa, int accion)
        {
            DBDatos db = new DBDatos();
            String query = "exec spActualizaCorreoYDir_Cliente '"+Escapar(correo)+"','"+direccion.Replace("'", "''")+"','"+Escapar(codcliente)+"'," + codempresa.ToString() + "," + accion.ToString();
            db.ActualizarTabla(query);
        }
    }
}
