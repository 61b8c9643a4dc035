/*
 * Reads, lists, counts and writes supplier rows of the Proveedor table, always scoped by a
 * codempresa value, through a DBDatos helper created fresh inside each method. Every statement is
 * built as SQL text by concatenation: string arguments pass through EscaparSql or an inline
 * Replace that doubles single quotes, and int arguments go in through ToString. The constructors
 * fill the private fields from one matched row, and Agregar and Modificar write those fields back,
 * so an instance must be loaded or filled through its properties before it is saved. The remaining
 * methods keep no state and return tables, rows or scalars for grids, combo lists, existence
 * checks and stored-procedure calls that maintain supplier accounts.
 */
using DBAccess;
using System.Data;


namespace Entidades
{
    public class Proveedor
    {
        /// <summary>
        /// Backing fields mirror Proveedor columns; pAcuertoM and pSCI come from ProveedorAux
        /// instead and are set only by the four-argument constructor, so the other constructors
        /// leave them null.
        /// </summary>
        private string pcodproveedor;
        private string pnombre;
        private string prazonsocial;
        private string pdireccion;
        private string pdireccion2;
        private string ptlf;
        private string pruc;
        private string paux;
        private string ptipoproveedor;
        /// <summary>
        /// Read with int.Parse, so the column must hold a non-null integer for a found row to load.
        /// </summary>
        private int psujeto;
        /// <summary>
        /// Round-trips through ToString and double.Parse in the current culture on load, and is
        /// written to SQL with any comma turned into a dot.
        /// </summary>
        private double pporcreten;
        private int pcodempresa;
        private string pcodtabuladorislr;
        private string pcorreoelectronico;
        private string pcodtabuladorimun;
        private int pcredito;
        private string pir;
        private string piva;
        private string pcontacto;
        /// <summary>
        /// The combo queries filter on this value as exterior=0, exterior=1, exterior=2 and
        /// exterior&lt;&gt;1, so it acts as a small code rather than a flag.
        /// </summary>
        private int pexterior;
        /// <summary>
        /// Kept as text end to end: loaded with ToString and written as a quoted literal, with no
        /// date parsing in this class.
        /// </summary>
        private string pfechaPago;
        private string pcat1;
        private string pAcuertoM;
        private string pSCI;

        public string fechaPago
        {
            get { return this.pfechaPago; }
            set { this.pfechaPago = value; }
        }

        public string cat1
        {
            get { return this.pcat1; }
            set { this.pcat1 = value; }
        }

        /// <summary>
        /// Neither Agregar nor Modificar writes this value, so changes made through the setter are
        /// not saved by this class.
        /// </summary>
        public string AcuertoM
        {
            get { return this.pAcuertoM; }
            set { this.pAcuertoM = value; }
        }

        /// <summary>
        /// Like AcuertoM, only the four-argument constructor fills it and no write method stores
        /// it.
        /// </summary>
        public string SCI
        {
            get { return this.pSCI; }
            set { this.pSCI = value; }
        }

        /// <summary>
        /// Modificar uses this value in its WHERE clause, so it must still hold the stored code of
        /// the row being updated.
        /// </summary>
        public string codproveedor
        {
            get { return this.pcodproveedor; }
            set { this.pcodproveedor = value; }
        }

        public string nombre
        {
            get { return this.pnombre; }
            set { this.pnombre = value; }
        }

        public string razonsocial
        {
            get { return this.prazonsocial; }
            set { this.prazonsocial = value; }
        }

        public string direccion
        {
            get { return this.pdireccion; }
            set { this.pdireccion = value; }
        }

        public string direccion2
        {
            get { return this.pdireccion2; }
            set { this.pdireccion2 = value; }
        }

        public string tlf
        {
            get { return this.ptlf; }
            set { this.ptlf = value; }
        }

        public string ruc
        {
            get { return this.pruc; }
            set { this.pruc = value; }
        }

        public string aux
        {
            get { return this.paux; }
            set { this.paux = value; }
        }

        public string tipoproveedor
        {
            get { return this.ptipoproveedor; }
            set { this.ptipoproveedor = value; }
        }

        public int sujeto
        {
            get { return this.psujeto; }
            set { this.psujeto = value; }
        }

        public double porcreten
        {
            get { return this.pporcreten; }
            set { this.pporcreten = value; }
        }

        /// <summary>
        /// Modificar matches the row by this value together with codproveedor, and Agregar stores
        /// it as the row's company.
        /// </summary>
        public int codempresa
        {
            get { return this.pcodempresa; }
            set { this.pcodempresa = value; }
        }

        public string codtabuladorislr
        {
            get { return this.pcodtabuladorislr; }
            set { this.pcodtabuladorislr = value; }
        }

        public string codtabuladorimun
        {
            get { return this.pcodtabuladorimun; }
            set { this.pcodtabuladorimun = value; }
        }

        public string correoelectronico
        {
            get { return this.pcorreoelectronico; }
            set { this.pcorreoelectronico = value; }
        }

        public int credito
        {
            get { return this.pcredito; }
            set { this.pcredito = value; }
        }

        public string ir
        {
            get { return this.pir; }
            set { this.pir = value; }
        }

        public string iva
        {
            get { return this.piva; }
            set { this.piva = value; }
        }

        public string contacto
        {
            get { return this.pcontacto; }
            set { this.pcontacto = value; }
        }

        /// <summary>
        /// Stored as an int and compared against 0, 1 and 2 by the combo queries below.
        /// </summary>
        public int exterior
        {
            get { return this.pexterior; }
            set { this.pexterior = value; }
        }

        /// <summary>
        /// Leaves every string field null; Agregar and Modificar call Replace directly on nombre,
        /// razonsocial, direccion, direccion2, cat1, tlf, ruc, aux, ir, iva and contacto, so each
        /// of those must be set before saving.
        /// </summary>
        public Proveedor()
        {
        }

        /// <summary>
        /// Looks a supplier up by codproveedor and codempresa like the two-argument overload, and
        /// also fills AcuertoM and SCI from ProveedorAux.
        /// </summary>
        public Proveedor(string sinvalor, string sinvalor2, string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Each scalar subquery takes detalle from the ProveedorAux row with valido=1 for the
            // same company and supplier, tipo 'A' for AcuertoM and 'S' for SCI; isnull turns a
            // missing row into an empty string, and SQL Server rejects the query if more than one
            // row matches either subquery.
            DataRow dataRow = dBDatos.RegistroTabla("SELECT codproveedor,nombre,razonsocial,direccion,direccion2,tlf,ruc,aux,tipoproveedor,sujeto,porcreten,codempresa,codtabuladorislr,correoelectronico,codtabuladorimun,credito,ir,iva,contacto,exterior,fechaPago,cat1,isnull((select detalle FROM ProveedorAux where codempresa=" + codempresa.ToString() + " and ProveedorAux.codproveedor=Proveedor.codproveedor and valido=1 and tipo='A'),'') as AcuertoM,isnull((select detalle FROM ProveedorAux where codempresa=" + codempresa.ToString() + " and ProveedorAux.codproveedor=Proveedor.codproveedor and valido=1 and tipo='S'),'') as SCI FROM Proveedor where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString());
            // The code treats a null row as no match and falls back to empty values.
            if (dataRow != null)
            {
                // The code is taken from the argument rather than the row, so the instance keeps
                // exactly the text the caller passed.
                this.pcodproveedor = codproveedor;
                this.pnombre = dataRow["nombre"].ToString();
                this.prazonsocial = dataRow["razonsocial"].ToString();
                this.pdireccion = dataRow["direccion"].ToString();
                this.pdireccion2 = dataRow["direccion2"].ToString();
                this.ptlf = dataRow["tlf"].ToString();
                this.pruc = dataRow["ruc"].ToString();
                this.paux = dataRow["aux"].ToString();
                this.ptipoproveedor = dataRow["tipoproveedor"].ToString();
                // int.Parse, double.Parse and Convert.ToInt32 all throw FormatException on the
                // empty string that a DBNull column gives through ToString, so sujeto, porcreten,
                // codempresa, credito and exterior must be non-null in the row.
                this.psujeto = int.Parse(dataRow["sujeto"].ToString());
                this.pporcreten = double.Parse(dataRow["porcreten"].ToString());
                this.pcodempresa = int.Parse(dataRow["codempresa"].ToString());
                this.pcodtabuladorislr = dataRow["codtabuladorislr"].ToString();
                this.pcorreoelectronico = dataRow["correoelectronico"].ToString();
                this.pcodtabuladorimun = dataRow["codtabuladorimun"].ToString();
                this.pcredito = System.Convert.ToInt32(dataRow["credito"].ToString());
                this.pir = dataRow["ir"].ToString();
                this.piva = dataRow["iva"].ToString();
                this.pcontacto = dataRow["contacto"].ToString();
                this.pexterior = int.Parse(dataRow["exterior"].ToString());
                this.pfechaPago = dataRow["fechaPago"].ToString();
                this.pcat1 = dataRow["cat1"].ToString();
                this.pAcuertoM = dataRow["AcuertoM"].ToString();
                this.pSCI = dataRow["SCI"].ToString();
            }
            else
            {
                // Not found: strings become empty and numbers 0, so callers can tell the lookup
                // failed by checking codproveedor for an empty string.
                this.pcodproveedor = "";
                this.pnombre = "";
                this.prazonsocial = "";
                this.pdireccion = "";
                this.pdireccion2 = "";
                this.ptlf = "";
                this.pruc = "";
                this.paux = "";
                this.ptipoproveedor = "";
                this.psujeto = 0;
                this.pporcreten = 0;
                this.pcodempresa = 0;
                this.pcodtabuladorislr = "";
                this.pcorreoelectronico = "";
                this.pcodtabuladorimun = "";
                this.pcredito = 0;
                this.pir = "";
                this.piva = "";
                this.pcontacto = "";
                this.pexterior = 0;
                this.pfechaPago = "";
                this.pcat1 = "";
                this.pAcuertoM = "";
                this.pSCI = "";
            }
        }

        /// <summary>
        /// Same lookup and field mapping as the four-argument constructor but without the
        /// ProveedorAux subqueries, leaving AcuertoM and SCI null.
        /// </summary>
        public Proveedor(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            DataRow dataRow = dBDatos.RegistroTabla("SELECT codproveedor,nombre,razonsocial,direccion,direccion2,tlf,ruc,aux,tipoproveedor,sujeto,porcreten,codempresa,codtabuladorislr,correoelectronico,codtabuladorimun,credito,ir,iva,contacto,exterior,fechaPago,cat1 FROM Proveedor where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString());
            if (dataRow != null)
            {
                this.pcodproveedor = codproveedor;
                this.pnombre = dataRow["nombre"].ToString();
                this.prazonsocial = dataRow["razonsocial"].ToString();
                this.pdireccion = dataRow["direccion"].ToString();
                this.pdireccion2 = dataRow["direccion2"].ToString();
                this.ptlf = dataRow["tlf"].ToString();
                this.pruc = dataRow["ruc"].ToString();
                this.paux = dataRow["aux"].ToString();
                this.ptipoproveedor = dataRow["tipoproveedor"].ToString();
                this.psujeto = int.Parse(dataRow["sujeto"].ToString());
                this.pporcreten = double.Parse(dataRow["porcreten"].ToString());
                this.pcodempresa = int.Parse(dataRow["codempresa"].ToString());
                this.pcodtabuladorislr = dataRow["codtabuladorislr"].ToString();
                this.pcorreoelectronico = dataRow["correoelectronico"].ToString();
                this.pcodtabuladorimun = dataRow["codtabuladorimun"].ToString();
                this.pcredito = System.Convert.ToInt32(dataRow["credito"].ToString());
                this.pir = dataRow["ir"].ToString();
                this.piva = dataRow["iva"].ToString();
                this.pcontacto = dataRow["contacto"].ToString();
                this.pexterior = int.Parse(dataRow["exterior"].ToString());
                this.pfechaPago = dataRow["fechaPago"].ToString();
                this.pcat1 = dataRow["cat1"].ToString();
            }
            else
            {
                this.pcodproveedor = "";
                this.pnombre = "";
                this.prazonsocial = "";
                this.pdireccion = "";
                this.pdireccion2 = "";
                this.ptlf = "";
                this.pruc = "";
                this.paux = "";
                this.ptipoproveedor = "";
                this.psujeto = 0;
                this.pporcreten = 0;
                this.pcodempresa = 0;
                this.pcodtabuladorislr = "";
                this.pcorreoelectronico = "";
                this.pcodtabuladorimun = "";
                this.pcredito = 0;
                this.pir = "";
                this.piva = "";
                this.pcontacto = "";
                this.pexterior = 0;
                this.pfechaPago = "";
                this.pcat1 = "";
            }
        }

        /// <summary>
        /// Looks a supplier up by ruc instead of by code; only the second and third arguments enter
        /// the query.
        /// </summary>
        public Proveedor(string NoAsignarNada, string ruc, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // The query has no ORDER BY, so when several suppliers of one company share a ruc, the
            // database decides which row comes first.
            DataRow dataRow = dBDatos.RegistroTabla("SELECT codproveedor,nombre,razonsocial,direccion,direccion2,tlf,ruc,aux,tipoproveedor,sujeto,porcreten,codempresa,codtabuladorislr,correoelectronico,codtabuladorimun,credito,ir,iva,contacto,exterior,fechaPago,cat1 FROM Proveedor where ruc='" + EscaparSql(ruc) + "' and codempresa=" + codempresa.ToString());
            if (dataRow != null)
            {
                // ruc is kept from the argument, while codproveedor is read from the row, the
                // reverse of the other constructors.
                this.pruc = ruc;
                this.pcodproveedor = dataRow["codproveedor"].ToString();
                this.pnombre = dataRow["nombre"].ToString();
                this.prazonsocial = dataRow["razonsocial"].ToString();
                this.pdireccion = dataRow["direccion"].ToString();
                this.pdireccion2 = dataRow["direccion2"].ToString();
                this.ptlf = dataRow["tlf"].ToString();
                this.paux = dataRow["aux"].ToString();
                this.ptipoproveedor = dataRow["tipoproveedor"].ToString();
                this.psujeto = int.Parse(dataRow["sujeto"].ToString());
                this.pporcreten = double.Parse(dataRow["porcreten"].ToString());
                this.pcodempresa = int.Parse(dataRow["codempresa"].ToString());
                this.pcodtabuladorislr = dataRow["codtabuladorislr"].ToString();
                this.pcorreoelectronico = dataRow["correoelectronico"].ToString();
                this.pcodtabuladorimun = dataRow["codtabuladorimun"].ToString();
                this.pcredito = System.Convert.ToInt32(dataRow["credito"].ToString());
                this.pir = dataRow["ir"].ToString();
                this.piva = dataRow["iva"].ToString();
                this.pcontacto = dataRow["contacto"].ToString();
                this.pexterior = int.Parse(dataRow["exterior"].ToString());
                this.pfechaPago = dataRow["fechaPago"].ToString();
                this.pcat1 = dataRow["cat1"].ToString();
            }
            else
            {
                this.pcodproveedor = "";
                this.pnombre = "";
                this.prazonsocial = "";
                this.pdireccion = "";
                this.pdireccion2 = "";
                this.ptlf = "";
                this.pruc = "";
                this.paux = "";
                this.ptipoproveedor = "";
                this.psujeto = 0;
                this.pporcreten = 0;
                this.pcodempresa = 0;
                this.pcodtabuladorislr = "";
                this.pcorreoelectronico = "";
                this.pcodtabuladorimun = "";
                this.pcredito = 0;
                this.pir = "";
                this.piva = "";
                this.pcontacto = "";
                this.pexterior = 0;
                this.pfechaPago = "";
                this.pcat1 = "";
            }
        }

        /// <summary>
        /// Counts the suppliers of one company.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // COUNT(*) without GROUP BY always yields exactly one row, so the result is indexed
            // directly without a null check.
            return int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM proveedor where codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // descripcionproveedor joins name and code as name + ' - ' + code, so name "Sur" and
            // code "15" give "Sur - 15"; direccion2, fechaPago and cat1 are not selected here.
            return dBDatos.DatosTabla("SELECT codproveedor,nombre,razonsocial,direccion,tlf,ruc,aux,tipoproveedor,sujeto,porcreten,nombre + ' - ' +codproveedor as descripcionproveedor,codtabuladorislr,correoelectronico,codtabuladorimun,credito,ir,iva,contacto,exterior FROM Proveedor where  codempresa=" + codempresa.ToString() + " order by nombre");
        }

        public DataTable ObtenerTodosGridControl(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Column aliases such as 'Razon Social' and 'Fecha de Pago' become the column names of
            // the returned table.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre,razonsocial as 'Razon Social',Direccion,RUC,correoelectronico as Correo,Credito,fechapago as 'Fecha de Pago' FROM Proveedor where  codempresa=" + codempresa.ToString() + " order by nombre");
        }

        public DataTable ObtenerTodosGridControl2(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Unlike the four-argument constructor, the ProveedorAux subqueries correlate on
            // Proveedor.codempresa, so each row's AcuertoM and SCI use that row's own company.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre,razonsocial as 'Razon Social',Direccion,RUC,correoelectronico as Correo, isnull((select detalle FROM ProveedorAux where codempresa=Proveedor.codempresa and ProveedorAux.codproveedor=Proveedor.codproveedor and valido=1 and tipo='A'),'') as AcuertoM,isnull((select detalle FROM ProveedorAux where codempresa=Proveedor.codempresa and ProveedorAux.codproveedor=Proveedor.codproveedor and valido=1 and tipo='S'),'') as SCI FROM Proveedor where  codempresa=" + codempresa.ToString() + " order by nombre");
        }

        public DataTable CboProveedor(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // CxP is the constant 0 so the table has the same Codigo, Nombre, CxP shape as the
            // combo sources that compute a balance; Nombre joins name and ruc with a space, so
            // "Sur" and "123" give "Sur 123".
            string sQLText = @"
                SELECT p.codproveedor AS Codigo, p.Nombre + ' ' + p.ruc            AS Nombre, 0 AS CxP FROM Proveedor p  WHERE p.codempresa = " + codempresa.ToString() + " ORDER BY p.nombre ";
            return dBDatos.DatosTabla(sQLText);
        }

        public DataTable CboProveedorMP(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // CxP sums positive saldo from Compra2 for this supplier, skipping status 'ANU'; SUM
            // over no rows is NULL, which isnull turns into 0.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxP'=isnull((select sum(saldo) as Saldo From Compra2 where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and [status]<>'ANU' and saldo>0),0)  FROM Proveedor where  codempresa=" + codempresa.ToString() + " order by nombre");
        }

        public DataTable CboProveedor(string categoria, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // CxP adds two separate sums, open Compra saldo and open Provision saldo; each has its
            // own isnull, so a supplier with 100 in Compra and no Provision shows 100 + 0 = 100
            // instead of NULL.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxP'=isnull((select sum(saldo) as Saldo From Compra where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and [status]<>'ANU' and saldo>0),0) +  isnull((select sum(saldo) as Saldo From Provision where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and [status]<>'ANU' and saldo>0),0) FROM Proveedor where cat1='" + EscaparSql(categoria) + "' and codempresa=" + codempresa.ToString() + " order by nombre");
        }

        public DataTable CboProveedorNacional(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // CxP comes from Documcp rows of tipodoc 'PROVI' or 'FACT' with positive saldo and
            // status other than 'ANU', and only suppliers with exterior=0 are listed.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxP'=isnull((select sum(saldo) as Saldo  from Documcp  where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and tipodoc in ('PROVI','FACT') and [status]<>'ANU' and saldo>0),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior=0 order by nombre");
        }

        public DataTable CboProveedorNacional_sinCxP(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Same rows as CboProveedorNacional but with only Codigo and Nombre.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior=0 order by nombre");
        }

        public DataTable CboObtenerCajaChica(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Same two columns, restricted to suppliers with exterior=2.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior=2 order by nombre");
        }

        public DataTable CboProveedorNacional_sinCxPCategoria(string categoria, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Adds a cat1 match to the exterior=0 filter; the category passes through EscaparSql,
            // so a null categoria is compared as an empty string.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior=0 and cat1='" + EscaparSql(categoria) + "' order by nombre");
        }

        public DataTable CboProveedorNacional(string categoria, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Same CxP sum as the other CboProveedorNacional overload, further restricted to one
            // cat1 value.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxP'=isnull((select sum(saldo) as Saldo  from Documcp  where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and tipodoc in ('PROVI','FACT') and [status]<>'ANU' and saldo>0),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and cat1='" + EscaparSql(categoria) + "' and exterior=0 order by nombre");
        }

        public DataTable CboProveedorNacional_Cat2(string categoria, string categoria2, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // The two cat1 tests sit in parentheses so the OR does not bypass the codempresa and
            // exterior filters; without them any row with cat1 equal to categoria2 from any
            // company would match.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre FROM Proveedor where  codempresa=" + codempresa.ToString() + " and (cat1='" + EscaparSql(categoria) + "' or cat1='" + EscaparSql(categoria2) + "') and exterior=0 order by nombre");
        }

        public DataTable CboProveedorNacional_Pronosticos(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // UNION ALL appends every Cliente of the company with a CxP of 0; the column names
            // come from the first branch, Cliente names are not joined with a ruc, and the
            // combined result has no ORDER BY.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxP'=isnull((select sum(saldo) as Saldo  from Documcp  where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and tipodoc in ('PROVI','FACT') and [status]<>'ANU' and saldo>0),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior=0 union all select codcliente as Codigo,Nombre,0 from Cliente where codempresa=" + codempresa.ToString());
        }

        public DataTable CboProveedorNacionalCaja(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // exterior<>1 lists suppliers with exterior 0, 2 or any other value except 1, with the
            // same open-document CxP sum.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxP'=isnull((select sum(saldo) as Saldo from Documcp  where codempresa = " + codempresa.ToString() + " and  codproveedor = Proveedor.codproveedor and tipodoc in ('PROVI','FACT') and [status]<>'ANU' and saldo>0),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior<>1 order by nombre");
        }

        public DataTable CboProveedorNacionalCaja_AdelantoOnly(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // The balance column is named CxC here, and there is no saldo>0 filter, so negative
            // balances reduce the total: saldos of 150 and -50 give 100.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxC'=isnull((select sum(saldo) as Saldo from Documcp  where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and tipodoc in ('PROVI','FACT') and [status]<>'ANU'),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior<>1 order by nombre");
        }

        public DataTable CboProveedorNacionalCaja_AdelantoOnly(string cat, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Same as the single-argument overload with an added cat1 filter.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo,Nombre + ' ' + ruc as Nombre,'CxC'=isnull((select sum(saldo) as Saldo from Documcp  where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and tipodoc in ('PROVI','FACT') and [status]<>'ANU'),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior<>1 and cat1='" + EscaparSql(cat) + "' order by nombre");
        }

        public DataTable CboProveedorImporta(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // The '000'/'Vacio' row has a CxP of 0; the trailing ORDER BY applies to the whole
            // union, so it is sorted by the name 'Vacio' among the suppliers instead of staying
            // first; CompraImp saldo is summed without a saldo>0 filter and only exterior=1
            // suppliers are listed.
            return dBDatos.DatosTabla("select '000' as Codigo,'Vacio' as Nombre, 'CxP'=0 union all SELECT codproveedor as Codigo,Nombre,'CxP'=isnull((select sum(saldo) as Saldo from CompraImp  where codempresa = " + codempresa.ToString() + " and codproveedor = Proveedor.codproveedor and [status]<>'ANU'),0) FROM Proveedor where  codempresa=" + codempresa.ToString() + " and exterior=1 order by nombre");
        }

        public DataTable ObtenerCuentasProveedor(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // When codcuentaActivo1 is null, the returned column falls back to the first
            // codcuentainventario of TipoArticuloCuenta with codigo 'v' for the company;
            // codcuentapasivo2 is read from CuentasGenerales.Proveedorext rather than from
            // ProveedorCuenta, with '' when that company has no row.
            return dBDatos.DatosTabla("select codcuentapasivo1,dbo.FNombrecuenta(codcuentapasivo1,ProveedorCuenta.codempresa) as cuentapasivo1,isnull((codcuentaActivo1),(select top 1 codcuentainventario from TipoArticuloCuenta where codempresa=ProveedorCuenta.codempresa AND codigo='v')) as codcuentaActivo1,dbo.FNombrecuenta(codcuentaActivo1,ProveedorCuenta.codempresa) as cuentaActivo1,codcuentaActivo2,dbo.FNombrecuenta(codcuentaActivo2,ProveedorCuenta.codempresa) as cuentaActivo2,isnull((select Proveedorext from CuentasGenerales where codempresa=ProveedorCuenta.codempresa),'') as codcuentapasivo2 from ProveedorCuenta where codempresa=" + codempresa.ToString() + " and codproveedor='" + EscaparSql(codproveedor) + "' ");
        }

        public string ObtenerCuentaCxP(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Returns the two company accounts joined as "proveedores;ProveedorExt", so account
            // values "A" and "B" give "A;B" for the caller to split on ';'.
            DataRow dataRow = dBDatos.RegistroTabla("select proveedores+';'+ProveedorExt from CuentasGenerales where codempresa = " + codempresa.ToString());
            if (dataRow == null)
            {
                // "0" marks a company with no CuentasGenerales row.
                return "0";
            }
            return dataRow[0].ToString();
        }

        public string ObtenerUltimaSerieProvi(int codempresa, string codproveedor)
        {
            DBDatos dBDatos = new DBDatos();
            // Builds "serie;cuenta1;nombre1;cuenta2;nombre2;" from the registro 1 and 2 detail
            // lines; a missing detail line collapses to an empty part, so with neither line
            // present the result is "serie;;;". The serie comes from the Provision with the latest
            // fecemis, while the accounts come from the Provision with the highest codprovision.
            DataRow dataRow = dBDatos.RegistroTabla("select top 1 pr.serie  + ';' +  isnull((select codcuenta + ';' + dbo.FNombrecuenta(codcuenta, " + codempresa.ToString() + ") from detalleProvision where codempresa = " + codempresa.ToString() + " and registro = 1 and  codprovision = (select top 1 codprovision from Provision where codempresa = " + codempresa.ToString() + " and codproveedor = '" + EscaparSql(codproveedor) + "' order by codprovision desc)),'')  +';' +  isnull((select codcuenta + ';' + dbo.FNombrecuenta(codcuenta, " + codempresa.ToString() + ") from detalleProvision where codempresa = " + codempresa.ToString() + " and registro = 2 and  codprovision = (select top 1 codprovision from Provision where codempresa = " + codempresa.ToString() + " and codproveedor = '" + EscaparSql(codproveedor) + "' order by codprovision desc)),'')  +';'  as Cuenta from Provision pr where pr.codempresa=" + codempresa.ToString() + " and pr.codproveedor='" + EscaparSql(codproveedor) + "' order by pr.fecemis desc");
            if (dataRow == null)
            {
                // "0" means the supplier has no Provision rows for this company.
                return "0";
            }
            return dataRow[0].ToString();
        }

        public string ObtenerUltimaSerieProvi_Sinterminar(int codempresa, string codproveedor)
        {
            DBDatos dBDatos = new DBDatos();
            // Same as ObtenerUltimaSerieProvi but each account part also carries ';' + centro,
            // giving "serie;c1;n1;k1;c2;n2;k2;" when both detail lines exist.
            DataRow dataRow = dBDatos.RegistroTabla("select top 1 pr.serie  + ';' +  isnull((select codcuenta + ';' + dbo.FNombrecuenta(codcuenta, " + codempresa.ToString() + ") + ';' + centro from detalleProvision where codempresa = " + codempresa.ToString() + " and registro = 1 and  codprovision = (select top 1 codprovision from Provision where codempresa = " + codempresa.ToString() + " and codproveedor = '" + EscaparSql(codproveedor) + "' order by codprovision desc)),'')  +';' +  isnull((select codcuenta + ';' + dbo.FNombrecuenta(codcuenta, " + codempresa.ToString() + ") + ';' + centro from detalleProvision where codempresa = " + codempresa.ToString() + " and registro = 2 and  codprovision = (select top 1 codprovision from Provision where codempresa = " + codempresa.ToString() + " and codproveedor = '" + EscaparSql(codproveedor) + "' order by codprovision desc)),'')  +';'  as Cuenta from Provision pr where pr.codempresa=" + codempresa.ToString() + " and pr.codproveedor='" + EscaparSql(codproveedor) + "' order by pr.fecemis desc");
            if (dataRow == null)
            {
                return "0";
            }
            return dataRow[0].ToString();
        }

        public string ObtenerUltimaSerieCompr(int codempresa, string codproveedor)
        {
            DBDatos dBDatos = new DBDatos();
            // Returns column 0, the serie of the supplier's compra with the latest fecemis, or "0"
            // when there is none.
            DataRow dataRow = dBDatos.RegistroTabla("select top 1 pr.serie,pr.codcompra from compra pr where pr.codempresa=" + codempresa.ToString() + " and pr.codproveedor='" + EscaparSql(codproveedor) + "' order by pr.fecemis desc");
            if (dataRow == null)
            {
                return "0";
            }
            return dataRow[0].ToString();
        }

        /// <summary>
        /// SqlQuery is inserted as raw SQL just before the codempresa test, so it must be empty or
        /// a condition ending in " and ", for example "nombre like '%sur%' and ".
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            return dBDatos.DatosTabla("SELECT codproveedor,nombre,razonsocial,direccion,tlf,ruc,aux,tipoproveedor,sujeto,porcreten,nombre + ' - ' +codproveedor as descripcionproveedor,codtabuladorislr,correoelectronico,codtabuladorimun,credito,ir,iva,contacto,exterior FROM Proveedor where  " + SqlQuery + " codempresa=" + codempresa.ToString() + " order by nombre");
        }

        public bool ExisteReg(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // True when at least one Proveedor row has this code within the company.
            if (int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Proveedor where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public bool ExistenMovimientos(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Checks Compra rows only; provisions and import purchases have their own checks
            // below.
            if (int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Compra where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public bool ExistenProvisiones(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            if (int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Provision where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public bool ExistenMovimientosImportacion(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Counts rows in CompraImp for this supplier and company.
            if (int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM CompraImp where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts the current field values as a new row; AcuertoM and SCI are not part of the
        /// insert.
        /// </summary>
        public void Agregar()
        {
            DBDatos dBDatos = new DBDatos();
            // porcreten goes through ToString in the current culture and then turns a comma into a
            // dot, so 12.5 formatted as "12,5" is written as 12.5 and stays a single SQL value.
            string sQLText = "insert into proveedor(codproveedor,nombre,razonsocial,direccion,direccion2,cat1,tlf,ruc,aux,tipoproveedor,sujeto,porcreten,codempresa,codtabuladorislr,correoelectronico,codtabuladorimun,credito,ir,iva,contacto,exterior,fechaPago) values('" + EscaparSql(this.pcodproveedor) + "','" + this.pnombre.Replace("'", "''") + "','" + this.prazonsocial.Replace("'", "''") + "','" + this.pdireccion.Replace("'", "''") + "','" + this.pdireccion2.Replace("'", "''") + "','" + this.pcat1.Replace("'", "''") + "','" + this.ptlf.Replace("'", "''") + "','" + this.pruc.Replace("'", "''") + "','" + this.paux.Replace("'", "''") + "','" + EscaparSql(this.ptipoproveedor) + "'," + this.psujeto.ToString() + "," + this.pporcreten.ToString().Replace(",", ".") + "," + this.pcodempresa.ToString() + ",'" + EscaparSql(this.pcodtabuladorislr) + "','" + EscaparSql(this.pcorreoelectronico) + "','" + EscaparSql(this.pcodtabuladorimun) + "'," + this.pcredito.ToString() + ",'" + this.pir.Replace("'", "''") + "','" + this.piva.Replace("'", "''") + "','" + this.pcontacto.Replace("'", "''") + "'," + this.pexterior.ToString() + ",'" + EscaparSql(this.pfechaPago) + "')";
            dBDatos.ActualizarTabla(sQLText);
        }

        /// <summary>
        /// Overwrites every stored column of the row identified by the current codproveedor and
        /// codempresa; the SET list repeats those two key values, so the key columns keep their
        /// values.
        /// </summary>
        public void Modificar()
        {
            DBDatos dBDatos = new DBDatos();
            string sQLText = "update proveedor set codproveedor='" + EscaparSql(this.pcodproveedor) + "', nombre='" + this.pnombre.Replace("'", "''") + "', razonsocial='" + this.prazonsocial.Replace("'", "''") + "',direccion ='" + this.pdireccion.Replace("'", "''") + "',direccion2='" + this.pdireccion2.Replace("'", "''") + "',cat1='" + this.pcat1.Replace("'", "''") + "',tlf='" + this.ptlf.Replace("'", "''") + "',ruc='" + this.pruc.Replace("'", "''") + "',aux='" + this.paux.Replace("'", "''") + "',tipoproveedor='" + EscaparSql(this.ptipoproveedor) + "',sujeto=" + this.psujeto.ToString() + ",porcreten=" + this.pporcreten.ToString().Replace(",", ".") + ",codempresa=" + this.pcodempresa.ToString() + ",codtabuladorislr='" + EscaparSql(this.pcodtabuladorislr) + "' ,correoelectronico='" + EscaparSql(this.pcorreoelectronico) + "' ,codtabuladorimun='" + EscaparSql(this.pcodtabuladorimun) + "',credito=" + this.pcredito.ToString().Replace(",", ".") + ",ir='" + this.pir.Replace("'", "''") + "',iva='" + this.piva.Replace("'", "''") + "',contacto='" + this.pcontacto.Replace("'", "''") + "',exterior=" + this.pexterior.ToString() + ",fechaPago='" + EscaparSql(this.pfechaPago) + "' WHERE codproveedor='" + EscaparSql(this.pcodproveedor) + "' and codempresa=" + this.pcodempresa.ToString();
            dBDatos.ActualizarTabla(sQLText);
        }

        public void ModificarCorreo(string correo, string direccion, string codproveedor, int codempresa, int accion)
        {
            DBDatos dBDatos = new DBDatos();
            // Passes correo, direccion, codproveedor, codempresa and accion to
            // spActualizaCorreoYDir_Proveedor in that order; direccion is escaped with Replace
            // directly, so it must not be null.
            string sQLText = "exec spActualizaCorreoYDir_Proveedor '" + EscaparSql(correo) + "','" + direccion.Replace("'", "''") + "','" + EscaparSql(codproveedor) + "'," + codempresa.ToString() + "," + accion.ToString();
            dBDatos.ActualizarTabla(sQLText);
        }

        public void Eliminar(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Deletes only the Proveedor row; ProveedorCuenta rows for the supplier are removed
            // separately through EliminarCuenta.
            string sQLText = "Delete Proveedor where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString();
            dBDatos.ActualizarTabla(sQLText);
        }

        public void EliminarCuenta(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            string sQLText = "Delete ProveedorCuenta where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString();
            dBDatos.ActualizarTabla(sQLText);
        }

        public DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Substring match: only quotes are doubled, so % or _ in nombre act as LIKE wildcards,
            // and an empty nombre matches every supplier of the company.
            return dBDatos.DatosTabla("SELECT codproveedor,nombre,ruc from proveedor where nombre like '%" + nombre.Replace("'", "''") + "%' and codempresa=" + codempresa.ToString() + " order by codproveedor");
        }

        public DataTable ObtenerTodosCboCatg(string catg, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Same Codigo, Nombre, CxP shape as the combo sources, with CxP fixed at 0 and
            // filtered by cat1.
            return dBDatos.DatosTabla("SELECT codproveedor as Codigo ,Nombre + ' ' + ruc as Nombre,'CxP'=0 FROM pROVEEDOR where cat1='" + EscaparSql(catg) + "' and codempresa=" + codempresa.ToString() + "   order by nombre");
        }

        public void AgregarCuenta(string codproveedor, string cuenta, string cuentaP, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Passes an empty string as the third procedure argument, where
            // RegistrarCuentaProveedor passes the existing codcuentaActivo2.
            string sQLText = " exec spRegistraCtaProveedor '" + EscaparSql(codproveedor) + "','" + EscaparSql(cuenta) + "','','" + EscaparSql(cuentaP) + "'," + codempresa.ToString();
            dBDatos.ActualizarTabla(sQLText);
        }

        public DataRow ObtenerCuentasProvSimple(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            return dBDatos.RegistroTabla("select isnull(codcuentaActivo1,'') as codcuentaActivo1,isnull(codcuentaActivo2,'') as codcuentaActivo2,isnull(codcuentapasivo1,'') as codcuentapasivo1 from ProveedorCuenta where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString());
        }

        public DataTable RegistrarCuentaProveedor(string codproveedor, string cuenta, string cuentaP, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            string text = "";
            // Reads the currently stored codcuentaActivo2 so that re-registering the accounts
            // sends that value back to the procedure.
            DataRow dataRow = dBDatos.RegistroTabla("select isnull(codcuentaActivo2,'') as a2 from ProveedorCuenta where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString());
            if (dataRow != null)
            {
                // With no ProveedorCuenta row, text stays empty, which matches what AgregarCuenta
                // sends.
                text = dataRow["a2"].ToString();
            }
            string sQLText = " exec spRegistraCtaProveedor '" + EscaparSql(codproveedor) + "','" + EscaparSql(cuenta) + "','" + EscaparSql(text) + "','" + EscaparSql(cuentaP) + "'," + codempresa.ToString();
            return dBDatos.DatosTabla(sQLText);
        }

        public DataTable ReasignarCtaPasivo(string codproveedor, string cuentaVieja, string cuentaNueva, int codempresa, int anio, string usuario, int simular)
        {
            DBDatos dBDatos = new DBDatos();
            // simular is passed through unchanged to spReasignarCtaPasivoProveedor, and the
            // procedure's result set is returned as is.
            string sQLText = " exec spReasignarCtaPasivoProveedor '" + EscaparSql(codproveedor) + "','" + EscaparSql(cuentaVieja) + "','" + EscaparSql(cuentaNueva) + "'," + codempresa.ToString() + "," + anio.ToString() + ",'" + EscaparSql(usuario) + "'," + simular.ToString();
            return dBDatos.DatosTabla(sQLText);
        }

        public void RecalcularSaldosAnio(int codempresa, int anio)
        {
            DBDatos dBDatos = new DBDatos();
            // Runs through DatosTabla and discards the returned table, so callers get no result
            // from the procedure.
            dBDatos.DatosTabla(" exec spSaldo_RecalcularAnio " + codempresa.ToString() + "," + anio.ToString());
        }

        public DataTable AnioAnteriorDisponibleCtaProveedor(int codempresa, int anioActual)
        {
            DBDatos dBDatos = new DBDatos();
            return dBDatos.DatosTabla(" exec spProveedorCuentaAnioAnteriorDisponibleV2 " + codempresa.ToString() + "," + anioActual.ToString());
        }

        public DataTable CambiarCuentasProveedorV2(string codproveedor, string cuentaActivo1, string cuentaPasivoAnterior, string cuentaPasivoNueva, int codempresa, int anioActual, int incluirAnioAnterior, int aplicarRetroactivo, string usuario, int simular)
        {
            DBDatos dBDatos = new DBDatos();
            // Escapes with Replace directly rather than EscaparSql, so every string argument must
            // be non-null; the int flags are passed as their numeric text.
            string sQLText = " exec spProveedorCuentaCambiarV2 '" + codproveedor.Replace("'", "''") + "','" + cuentaActivo1.Replace("'", "''") + "','" + cuentaPasivoAnterior.Replace("'", "''") + "','" + cuentaPasivoNueva.Replace("'", "''") + "'," + codempresa.ToString() + "," + anioActual.ToString() + "," + incluirAnioAnterior.ToString() + "," + aplicarRetroactivo.ToString() + ",'" + usuario.Replace("'", "''") + "'," + simular.ToString();
            return dBDatos.DatosTabla(sQLText);
        }

        public DataTable RevertirCambioCuentasProveedorV2(string idtransaccion, string usuario)
        {
            DBDatos dBDatos = new DBDatos();
            // Returns whatever result set spProveedorCuentaRevertirV2 produces for the given
            // idtransaccion and usuario.
            string sQLText = " exec spProveedorCuentaRevertirV2 '" + idtransaccion.Replace("'", "''") + "','" + usuario.Replace("'", "''") + "'";
            return dBDatos.DatosTabla(sQLText);
        }

        public int ObtenerUltnum(int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Ordering by convert(int, codproveedor) ranks "100" above "99", which text order
            // would reverse; SQL Server fails the query if any code of the company is not numeric.
            DataRow dataRow = dBDatos.RegistroTabla("select codproveedor from proveedor where codempresa= " + codempresa.ToString() + " order by convert(int,codproveedor) desc");
            if (dataRow == null)
            {
                // 0 is returned when the company has no suppliers.
                return 0;
            }
            return int.Parse(dataRow[0].ToString());
        }

        public double SaldoAnticipo(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Sums positive ADEL saldo not in status 'ANU', leaving out documents whose tipodoc
            // and numero appear in detallePagodocumcp with codpago -99999.
            DataRow dataRow = dBDatos.RegistroTabla("SELECT sum(isnull((saldo),0)) as Saldo from documcp d where codproveedor= '" + EscaparSql(codproveedor) + "' and saldo>0 and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from detallePagodocumcp d2 where d2.codpago= -99999 and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa) and tipodoc='ADEL' ");
            // SUM over no rows returns one row holding NULL, so the DBNull check is what turns "no
            // open advances" into 0.
            if (dataRow == null || dataRow[0] == System.DBNull.Value)
            {
                return 0;
            }
            return double.Parse(dataRow[0].ToString());
        }

        public bool ExisteRuc(string ruc, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // True when any supplier of the company already uses this ruc.
            if (int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM proveedor where ruc='" + EscaparSql(ruc) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public bool ExistenFacturas(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Runs the same count over compra as ExistenMovimientos.
            if (int.Parse(dBDatos.RegistroTabla("select isnull(count(*),0) as cantreg from compra where codproveedor='" + EscaparSql(codproveedor) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public int ObtenerSaldoAdelanto(string codproveedor, int codempresa)
        {
            DBDatos dBDatos = new DBDatos();
            // Unlike SaldoAnticipo there is no status filter and no detallePagodocumcp exclusion.
            DataRow dataRow = dBDatos.RegistroTabla("select sum(saldo) from documcp where codempresa=" + codempresa.ToString() + " and codproveedor='" + EscaparSql(codproveedor) + "' and tipodoc='ADEL' and saldo>0 ");
            if (dataRow == null || dataRow[0] == System.DBNull.Value)
            {
                return 0;
            }
            // Convert.ToInt32 rounds the summed value to the nearest integer with ties going to
            // even, so 10.5 becomes 10 and 11.5 becomes 12.
            return System.Convert.ToInt32(dataRow[0]);
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote, so d'Or becomes d''Or
        /// inside a quoted SQL literal.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }
}
