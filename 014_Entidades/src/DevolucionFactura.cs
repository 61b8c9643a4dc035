/*
 * Maps rows of the devolucionfactura table to an object and runs that table's queries and updates
 * through DBAccess.DBDatos. The two lookup constructors fill the private fields from one row,
 * found either by code and company or by nroautorizacion and company. When no row matches, they
 * set the fields to zeros, empty strings and a sentinel date. Agregar and Modificar then build an
 * INSERT or UPDATE from those fields, doubling text quotes and writing decimals with a dot. The
 * other methods take codes as arguments and ignore the object's fields. Every statement built here
 * carries a codempresa value, and each method creates its own DBDatos.
 */
using System;

namespace Entidades
{
    /// <summary>
    /// An instance is either loaded by a lookup constructor or built empty and filled through the
    /// properties before Agregar or Modificar. No method reloads the fields after a write, so the
    /// object keeps whatever values it had before the statement ran.
    /// </summary>
    public class DevolucionFactura
    {
        /// <summary>
        /// Backing fields for the public properties, each named after the devolucionfactura column
        /// it mirrors. The constructors, Agregar and Modificar hold the only column-to-field
        /// mappings in the class, so a new column has to be added in each of them.
        /// </summary>
        int pcoddevolucionfactura;
        string pcodcliente;
        string pruccliente;
        string pcodvendedor;
        System.DateTime pfecemis;
        System.DateTime pfecvenc;
        string pfactura;
        int pcondpago;
        string pnrocontrol;
        string pdescripcion;
        double pporcdescuento;
        double pdescuento;
        double psubtotal;
        double pimpuesto;
        double potro;
        double ptotal;
        double psaldo;
        string pimpuestostring;
        string pordencompra;
        int pcodempresa;
        string pstatus;
        double pexento;
        double ptarifaiva;
        double pice;
        double pirbp;
        string pnumeroplanillaexp;
        int pcodnotacredito;
        int pcodcobro;
        string pnroautorizacion;
        /// <summary>
        /// Neither lookup constructor selects codcorrelativo, so after loading this stays null
        /// until it is set through the property. Agregar writes null as an empty string, and
        /// Modificar does not touch the column.
        /// </summary>
        string pcodcorrelativo;
        double pimpuesto5;
        double ptarifaiva5;
        /// <summary>
        /// Both constructors load this field, but neither Agregar nor Modificar writes it. In this
        /// class the column changes only through UPTipo or UPTipoConTransaccion.
        /// </summary>
        string ptipo;

        public string tipo
        {
            get { return ptipo; }
            set { ptipo = value; }
        }
        public int coddevolucionfactura
        {
            get
            {
                return pcoddevolucionfactura;
            }
            set
            {
                pcoddevolucionfactura = value;
            }
        }

        public string codcliente
        {
            get
            {
                return pcodcliente;
            }
            set
            {
                pcodcliente = value;
            }
        }

        public string ruccliente
        {
            get
            {
                return pruccliente;
            }
            set
            {
                pruccliente = value;
            }
        }

        public string codvendedor
        {
            get
            {
                return pcodvendedor;
            }
            set
            {
                pcodvendedor = value;
            }
        }

        public System.DateTime fecemis
        {
            get
            {
                return pfecemis;
            }
            set
            {
                pfecemis = value;
            }
        }

        public System.DateTime fecvenc
        {
            get
            {
                return pfecvenc;
            }
            set
            {
                pfecvenc = value;
            }
        }

        public string factura
        {
            get
            {
                return pfactura;
            }
            set
            {
                pfactura = value;
            }
        }

        public int condpago
        {
            get
            {
                return pcondpago;
            }
            set
            {
                pcondpago = value;
            }
        }

        public string nrocontrol
        {
            get
            {
                return pnrocontrol;
            }
            set
            {
                pnrocontrol = value;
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

        public double porcdescuento
        {
            get
            {
                return pporcdescuento;
            }
            set
            {
                pporcdescuento = value;
            }
        }

        public double descuento
        {
            get
            {
                return pdescuento;
            }
            set
            {
                pdescuento = value;
            }
        }

        public double subtotal
        {
            get
            {
                return psubtotal;
            }
            set
            {
                psubtotal = value;
            }
        }

        public double impuesto
        {
            get
            {
                return pimpuesto;
            }
            set
            {
                pimpuesto = value;
            }
        }

        public double otro
        {
            get
            {
                return potro;
            }
            set
            {
                potro = value;
            }
        }

        public double total
        {
            get
            {
                return ptotal;
            }
            set
            {
                ptotal = value;
            }
        }

        public double saldo
        {
            get
            {
                return psaldo;
            }
            set
            {
                psaldo = value;
            }
        }

        public string impuestostring
        {
            get
            {
                return pimpuestostring;
            }
            set
            {
                pimpuestostring = value;
            }
        }

        public string ordencompra
        {
            get
            {
                return pordencompra;
            }
            set
            {
                pordencompra = value;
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

        public string status
        {
            get
            {
                return pstatus;
            }
            set
            {
                pstatus = value;
            }
        }

        public string numeroplanillaexp
        {
            get
            {
                return pnumeroplanillaexp;
            }
            set
            {
                pnumeroplanillaexp = value;
            }
        }

        public double exento
        {
            get
            {
                return pexento;
            }
            set
            {
                pexento = value;
            }
        }

        public double tarifaiva
        {
            get
            {
                return ptarifaiva;
            }
            set
            {
                ptarifaiva = value;
            }
        }

        public double ice
        {
            get
            {
                return pice;
            }
            set
            {
                pice = value;
            }
        }

        public double irbp
        {
            get
            {
                return pirbp;
            }
            set
            {
                pirbp = value;
            }
        }

        public int codnotacredito
        {
            get
            {
                return pcodnotacredito;
            }
            set
            {
                pcodnotacredito = value;
            }
        }

        public int codcobro
        {
            get
            {
                return pcodcobro;
            }
            set
            {
                pcodcobro = value;
            }
        }

        public string nroautorizacion
        {
            get
            {
                return pnroautorizacion;
            }
            set
            {
                pnroautorizacion = value;
            }
        }

        public string codcorrelativo
        {
            get
            {
                return pcodcorrelativo;
            }
            set
            {
                pcodcorrelativo = value;
            }
        }

        public double impuesto5
        {
            get
            {
                return pimpuesto5;
            }
            set
            {
                pimpuesto5 = value;
            }
        }

        public double tarifaiva5
        {
            get
            {
                return ptarifaiva5;
            }
            set
            {
                ptarifaiva5 = value;
            }
        }
        /// <summary>
        /// Leaves string fields null and numbers and dates at their defaults. Before calling
        /// Agregar or Modificar, set factura, nrocontrol, descripcion, impuestostring, ordencompra,
        /// numeroplanillaexp and nroautorizacion. Those values are passed to Replace without a null
        /// check, so a null one throws NullReferenceException.
        /// </summary>
        public DevolucionFactura()
        {
        }
        /// <summary>
        /// Loads the row that matches both coddevolucionfactura and codempresa. If RegistroTabla
        /// gives back null, every field is reset to an empty value instead of an exception being
        /// thrown.
        /// </summary>
        public DevolucionFactura(int coddevolucionfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            // The integer arguments are written into the SQL as plain digits, so they need no
            // quoting. The column list includes tipo, tarifaiva5 and impuesto5 but not
            // codcorrelativo.
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("SELECT coddevolucionfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,factura,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codnotacredito,codcobro,nroautorizacion,impuesto5,tarifaiva,exento,tarifaiva5,tipo  from devolucionfactura where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString() + " ");
            if (PRW != null)
            {
                pcoddevolucionfactura = Convert.ToInt32(PRW["coddevolucionfactura"]);
                pexento = Convert.ToDouble(PRW["exento"]);
                ptarifaiva = Convert.ToDouble(PRW["tarifaiva"]);
                pcodcliente = PRW["codcliente"].ToString();
                pruccliente = PRW["ruccliente"].ToString();
                pcodvendedor = PRW["codvendedor"].ToString();
                // DBNull.ToString() returns an empty string, so a null fecemis falls back to the
                // sentinel date instead of failing inside Convert.ToDateTime. Day and month are
                // both 01, so the string parses to the same date under any day/month order of the
                // current culture.
                if (PRW["fecemis"].ToString() == "")
                {
                    pfecemis = System.Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecemis = System.Convert.ToDateTime(PRW["fecemis"]);
                }
                if (PRW["fecvenc"].ToString() == "")
                {
                    pfecvenc = System.Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecvenc = System.Convert.ToDateTime(PRW["fecvenc"]);
                }
                pfactura = PRW["factura"].ToString();
                pcondpago = Convert.ToInt32(PRW["condpago"]);
                pnrocontrol = PRW["nrocontrol"].ToString();
                pdescripcion = PRW["descripcion"].ToString();
                pporcdescuento = Convert.ToDouble(PRW["porcdescuento"]);
                pdescuento = Convert.ToDouble(PRW["descuento"]);
                psubtotal = Convert.ToDouble(PRW["subtotal"]);
                pimpuesto = Convert.ToDouble(PRW["impuesto"]);
                potro = Convert.ToDouble(PRW["otro"]);
                ptotal = Convert.ToDouble(PRW["total"]);
                psaldo = Convert.ToDouble(PRW["saldo"]);
                pimpuestostring = PRW["impuestostring"].ToString();
                pordencompra = PRW["ordencompra"].ToString();
                pcodempresa = Convert.ToInt32(PRW["codempresa"]);
                pstatus = PRW["status"].ToString();
                pnumeroplanillaexp = PRW["numeroplanillaexp"].ToString();
                pcodnotacredito = Convert.ToInt32(PRW["codnotacredito"]);
                pcodcobro = Convert.ToInt32(PRW["codcobro"]);
                pnroautorizacion = PRW["nroautorizacion"].ToString();
                // Assigned through the tipo property, which stores the value in ptipo exactly as a
                // direct field write would.
                tipo = PRW["tipo"].ToString();
                ptarifaiva5 = Convert.ToDouble(PRW["tarifaiva5"]);
                pimpuesto5 = Convert.ToDouble(PRW["impuesto5"]);
            }
            else
            {
                // No matching row. Fields get zero, empty strings and the sentinel date, so a miss
                // shows up as coddevolucionfactura being 0. codcorrelativo is not reset here and
                // stays null.
                pcoddevolucionfactura = 0;
                pcodcliente = "";
                pcodvendedor = "";
                // Goes through the ruccliente property, whose setter stores the value in
                // pruccliente.
                ruccliente = "";
                pfecemis = System.Convert.ToDateTime("01/01/1901");
                pfecvenc = System.Convert.ToDateTime("01/01/1901");
                pfactura = "";
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                psubtotal = 0;
                pimpuesto = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pordencompra = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaexp = "";
                pcodnotacredito = 0;
                pcodcobro = 0;
                pnroautorizacion = "";
                tipo = "";
                ptarifaiva5 = 0;
                pimpuesto5 = 0;
            }
        }

        /// <summary>
        /// Loads the same columns as the code-based constructor, but finds the row by
        /// nroautorizacion. A null argument is searched as an empty string, and embedded quotes are
        /// doubled, so O'X becomes 'O''X' in the SQL. The query has no ORDER BY, so if several rows
        /// share the number, this SQL does not decide which one is read.
        /// </summary>
        public DevolucionFactura(string nroautorizacion, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("SELECT coddevolucionfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,factura,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp,codnotacredito,codcobro,nroautorizacion,impuesto5,tarifaiva,exento,tarifaiva5,tipo  from devolucionfactura where nroautorizacion='" + (nroautorizacion ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + " ");
            if (PRW != null)
            {
                pcoddevolucionfactura = Convert.ToInt32(PRW["coddevolucionfactura"]);
                pexento = Convert.ToDouble(PRW["exento"]);
                ptarifaiva = Convert.ToDouble(PRW["tarifaiva"]);
                pcodcliente = PRW["codcliente"].ToString();
                pruccliente = PRW["ruccliente"].ToString();
                pcodvendedor = PRW["codvendedor"].ToString();
                if (PRW["fecemis"].ToString() == "")
                {
                    pfecemis = System.Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecemis = System.Convert.ToDateTime(PRW["fecemis"]);
                }
                if (PRW["fecvenc"].ToString() == "")
                {
                    pfecvenc = System.Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecvenc = System.Convert.ToDateTime(PRW["fecvenc"]);
                }
                pfactura = PRW["factura"].ToString();
                pcondpago = Convert.ToInt32(PRW["condpago"]);
                pnrocontrol = PRW["nrocontrol"].ToString();
                pdescripcion = PRW["descripcion"].ToString();
                pporcdescuento = Convert.ToDouble(PRW["porcdescuento"]);
                pdescuento = Convert.ToDouble(PRW["descuento"]);
                psubtotal = Convert.ToDouble(PRW["subtotal"]);
                pimpuesto = Convert.ToDouble(PRW["impuesto"]);
                potro = Convert.ToDouble(PRW["otro"]);
                ptotal = Convert.ToDouble(PRW["total"]);
                psaldo = Convert.ToDouble(PRW["saldo"]);
                pimpuestostring = PRW["impuestostring"].ToString();
                pordencompra = PRW["ordencompra"].ToString();
                pcodempresa = Convert.ToInt32(PRW["codempresa"]);
                pstatus = PRW["status"].ToString();
                pnumeroplanillaexp = PRW["numeroplanillaexp"].ToString();
                pcodnotacredito = Convert.ToInt32(PRW["codnotacredito"]);
                pcodcobro = Convert.ToInt32(PRW["codcobro"]);
                pnroautorizacion = PRW["nroautorizacion"].ToString();
                tipo = PRW["tipo"].ToString();
                ptarifaiva5 = Convert.ToDouble(PRW["tarifaiva5"]);
                pimpuesto5 = Convert.ToDouble(PRW["impuesto5"]);
            }
            else
            {
                pcoddevolucionfactura = 0;
                pcodcliente = "";
                pcodvendedor = "";
                ruccliente = "";
                pfecemis = System.Convert.ToDateTime("01/01/1901");
                pfecvenc = System.Convert.ToDateTime("01/01/1901");
                pfactura = "";
                pcondpago = 0;
                pnrocontrol = "";
                pdescripcion = "";
                pporcdescuento = 0;
                pdescuento = 0;
                psubtotal = 0;
                pimpuesto = 0;
                potro = 0;
                ptotal = 0;
                psaldo = 0;
                pimpuestostring = "";
                pordencompra = "";
                pcodempresa = 0;
                pstatus = "";
                pnumeroplanillaexp = "";
                pcodnotacredito = 0;
                pcodcobro = 0;
                pnroautorizacion = "";
                tipo = "";
                ptarifaiva5 = 0;
                pimpuesto5 = 0;
            }
        }

        /// <summary>
        /// Returns the number of rows for the company. COUNT(*) yields 0 on an empty match, so a
        /// row with cantreg always comes back and the result is 0, not an error.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucionfactura where codempresa=" + codempresa.ToString() + "")["cantreg"]);
        }

        /// <summary>
        /// Returns all of the company's rows ordered by code. Its column list is narrower than the
        /// constructors': exento, tarifaiva, tipo, impuesto5, tarifaiva5 and codcorrelativo are not
        /// included, so code that reads the table must not expect them.
        /// </summary>
        public System.Data.DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return (OBJDBN.DatosTabla("SELECT coddevolucionfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,factura,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status],numeroplanillaexp, codnotacredito,codcobro,nroautorizacion FROM devolucionfactura where  codempresa=" + codempresa.ToString() + " order by coddevolucionfactura"));
        }

        /// <summary>
        /// Searches rows with status PDE where any of these contains criterio: codfactura,
        /// descripcion, codcliente, the client name, or the emission date as dd/mm/yyyy (CONVERT
        /// style 103). The client name comes from a correlated subquery on cliente, matched by
        /// company and client code. Quotes in criterio are doubled, but % and _ in it still act as
        /// LIKE wildcards. A null criterio throws on Replace. Results run newest date first, then
        /// highest code.
        /// </summary>
        public System.Data.DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return (OBJDBN.DatosTabla("SELECT coddevolucionfactura,fecemis,descripcion,codcliente,total, (select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente) as nombrecliente,codnotacredito,codcobro,nroautorizacion FROM devolucionfactura p where (status='PDE') and (codfactura like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codcliente like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from cliente c where c.codempresa=p.codempresa and c.codcliente=p.codcliente ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by fecemis desc,coddevolucionfactura desc"));
        }

        /// <summary>
        /// Runs spDevolucionFactura with the company code as its only argument and returns the
        /// resulting table. The out parameter totalpaginas is set to 0.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return (OBJDBN.DatosTabla("exec spDevolucionFactura  " + codempresa.ToString() + ""));
        }

        /// <summary>
        /// Runs spDevolucionFacturaPaginadoSucursal with the company code and the branch text.
        /// Quotes in sucursal are doubled, and a null sucursal throws on Replace. totalpaginas is
        /// set to 0.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginadoSucursal(string sucursal, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return (OBJDBN.DatosTabla("exec spDevolucionFacturaPaginadoSucursal  " + codempresa.ToString() + ", '" + sucursal.Replace("'", "''") + "'"));
        }

        /// <summary>
        /// Works in two steps. It first counts matching rows to get the page count, then asks
        /// spDevolucionFacturapaginadobusqueda for one page. strsql is pasted directly in front of
        /// codempresa= in the WHERE clause, so it must be empty or end with a connector such as
        /// "and ". strsql2 is placed as given between single quotes as the procedure's first
        /// argument.
        /// </summary>
        public System.Data.DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            // Ceiling division with integers: (count-1)/registrospagina + 1. With 25 rows and 10
            // per page, 24/10 = 2, plus 1 gives 3 pages. With exactly 10 rows, 9/10 = 0, giving 1
            // page. With no rows, SQL Server truncates -1/10 to 0, so the result is still 1 page.
            // A registrospagina of 0 makes the query fail with a divide-by-zero error.
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM DevolucionFactura where " + strsql + " codempresa=" + codempresa.ToString() + "");
            totalpaginas = Convert.ToInt32(PRW["totalpaginas"]);
            return (OBJDBN.DatosTabla("exec spDevolucionFacturapaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString() + ""));
        }

        /// <summary>
        /// Returns true when at least one row has this code for the company. The count query always
        /// returns a row, so the indexer is read without a null check.
        /// </summary>
        public bool ExisteReg(int coddevolucionfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            bool Existe = false;
            if (Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM DevolucionFactura where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"]) > 0)
            {
                Existe = true;
            }
            return Existe;
        }

        /// <summary>
        /// Matches serie against the codcorrelativo column. Agregar fills that column from the
        /// codcorrelativo property, and ActualizarNCredito fills it from its serie argument. A null
        /// serie is searched as an empty string.
        /// </summary>
        public bool ExisteRegSer(string serie, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            bool Existe = false;
            if (Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM DevolucionFactura where codcorrelativo='" + (serie ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + "")["cantreg"]) > 0)
            {
                Existe = true;
            }
            return Existe;
        }

        public int ExistePorNumeroplanilla(string numeroplanilla, int codempresa)
        {
            // Null, empty or whitespace-only numbers return 0 without querying. A result of 0
            // therefore means either no input or no match.
            if (string.IsNullOrWhiteSpace(numeroplanilla))
            {
                return 0;
            }
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            // Leaves out rows with status ANU; isnull makes a NULL status count as not annulled
            // here. When several rows share the number, the lowest code is returned.
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("select top 1 coddevolucionfactura FROM DevolucionFactura where numeroplanillaexp='" + numeroplanilla.Replace("'", "''") + "' and codempresa=" + codempresa.ToString() + " and isnull([status],'')<>'ANU' order by coddevolucionfactura");
            if (PRW != null)
            {
                int codigo;
                // TryParse returns false for text that is not an integer, including the empty text
                // of DBNull, and the method then falls through to return 0.
                if (int.TryParse(PRW["coddevolucionfactura"].ToString(), out codigo))
                {
                    return codigo;
                }
            }
            return 0;
        }

        /// <summary>
        /// Inserts the current field values as a new row. coddevolucionfactura is written
        /// explicitly, so the code must already be set on the object. tipo is not in the column
        /// list, and UPTipo writes it separately.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            // Dates are formatted yyyyMMdd, a form SQL Server reads the same way under any
            // language setting. Doubles use ToString() under the current culture and then swap a
            // comma for a dot, so 12,5 in a comma-decimal culture becomes the literal 12.5. Text
            // values have single quotes doubled, and codcliente, ruccliente, codvendedor, status
            // and codcorrelativo also turn null into an empty string.
            string STRSQL = "insert into DevolucionFactura(coddevolucionfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,factura,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status], exento,tarifaiva,numeroplanillaexp,codnotacredito,codcobro,nroautorizacion,codcorrelativo,impuesto5,tarifaiva5) values (" + pcoddevolucionfactura.ToString() + ",'" + (pcodcliente ?? "").Replace("'", "''") + "','" + (pruccliente ?? "").Replace("'", "''") + "','" + (pcodvendedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + pfactura.Replace("'", "''") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pordencompra.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") + ", " + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaexp.Replace("'", "''") + "' , " + pcodnotacredito.ToString() + ", " + pcodcobro.ToString() + ",'" + pnroautorizacion.Replace("'", "''") + "','" + (pcodcorrelativo ?? "").Replace("'", "''") + "'," + pimpuesto5.ToString().Replace(",", ".") + "," + ptarifaiva5.ToString().Replace(",", ".") + ")";
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Builds the same INSERT as Agregar but hands it to ActualizarTablaTransaccion instead of
        /// ActualizarTabla. Keep the two statements identical when adding or removing a column.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "insert into DevolucionFactura(coddevolucionfactura,codcliente,ruccliente,codvendedor,fecemis,fecvenc,factura,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,ordencompra,[status], exento,tarifaiva,numeroplanillaexp,codnotacredito,codcobro,nroautorizacion,codcorrelativo,impuesto5,tarifaiva5) values (" + pcoddevolucionfactura.ToString() + ",'" + (pcodcliente ?? "").Replace("'", "''") + "','" + (pruccliente ?? "").Replace("'", "''") + "','" + (pcodvendedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "','" + pfactura.Replace("'", "''") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" + pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," + psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," + psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pordencompra.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") + ", " + ptarifaiva.ToString().Replace(",", ".") + ",'" + pnumeroplanillaexp.Replace("'", "''") + "' , " + pcodnotacredito.ToString() + ", " + pcodcobro.ToString() + ",'" + pnroautorizacion.Replace("'", "''") + "','" + (pcodcorrelativo ?? "").Replace("'", "''") + "'," + pimpuesto5.ToString().Replace(",", ".") + "," + ptarifaiva5.ToString().Replace(",", ".") + ")";
            OBJDBN.ActualizarTablaTransaccion(STRSQL);
        }

        /// <summary>
        /// Returns the first column of the row that spcorreDevolucionFactura produces for the
        /// company. The indexer is applied directly to the result, so a null row would throw
        /// NullReferenceException.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return (Convert.ToInt32(OBJDBN.RegistroTabla("exec spcorreDevolucionFactura " + codempresa.ToString() + " ")[0]));
        }

        /// <summary>
        /// Asks spDevolucionFacturaUbicacionPaginado where a given code falls in the paged list for
        /// a page size. Column 0 of the returned row is read as the page and column 1 as the row
        /// within that page.
        /// </summary>
        public void ObtenerPosicion(int coddevolucionfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("exec dbo.spDevolucionFacturaUbicacionPaginado " + codempresa.ToString() + "," + coddevolucionfactura.ToString() + "," + registrospagina.ToString() + "");
            pagina = Convert.ToInt32(PRW[0]);
            fila = Convert.ToInt32(PRW[1]);
        }

        /// <summary>
        /// Overwrites the row identified by the object's code and company with the field values.
        /// status, codnotacredito, codcobro, codcorrelativo and tipo are not in the SET list, so
        /// those columns keep their stored values. In this class, ActualizarStatusSRI,
        /// ActualizarCobro, ActualizarNCredito and UPTipo are what write status, codcobro,
        /// codcorrelativo and tipo.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            // coddevolucionfactura and codempresa appear in both SET and WHERE with the same field
            // values, so the key is rewritten to itself. This method cannot move a row to a
            // different code. Number and text formatting follow the same rules as in Agregar.
            string STRSQL = "update devolucionfactura set coddevolucionfactura=" + pcoddevolucionfactura.ToString() + ",codcliente='" + (pcodcliente ?? "").Replace("'", "''") + "',ruccliente='" + (pruccliente ?? "").Replace("'", "''") + "',codvendedor='" + (pcodvendedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',factura='" + pfactura.Replace("'", "''") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + ",ordencompra='" + pordencompra.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , numeroplanillaexp='" + pnumeroplanillaexp.Replace("'", "''") + "' ,nroautorizacion='" + pnroautorizacion.Replace("'", "''") + "',impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + ",tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + " where coddevolucionfactura=" + pcoddevolucionfactura.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Builds the same UPDATE as Modificar but sends it through ActualizarTablaTransaccion.
        /// Keep both SET lists in step.
        /// </summary>
        public void ModificarConTransaccion()
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set coddevolucionfactura=" + pcoddevolucionfactura.ToString() + ",codcliente='" + (pcodcliente ?? "").Replace("'", "''") + "',ruccliente='" + (pruccliente ?? "").Replace("'", "''") + "',codvendedor='" + (pcodvendedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',factura='" + pfactura.Replace("'", "''") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "',descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") + ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + ", impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + ", total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + ",ordencompra='" + pordencompra.Replace("'", "''") + "' , exento=" + pexento.ToString().Replace(",", ".") + " , tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") + " , numeroplanillaexp='" + pnumeroplanillaexp.Replace("'", "''") + "' ,nroautorizacion='" + pnroautorizacion.Replace("'", "''") + "',impuesto5=" + pimpuesto5.ToString().Replace(",", ".") + ",tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") + " where coddevolucionfactura=" + pcoddevolucionfactura.ToString() + " and codempresa=" + pcodempresa.ToString() + "";
            OBJDBN.ActualizarTablaTransaccion(STRSQL);
        }

        /// <summary>
        /// Writes only the tipo column of one row. The text arrives in the parameter named seguro,
        /// and null becomes an empty string.
        /// </summary>
        public void UPTipo(string seguro, int cod, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set tipo='" + (seguro ?? "").Replace("'", "''") + "' where coddevolucionfactura=" + cod.ToString() + " and codempresa=" + codempresa.ToString() + "";
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Same statement as UPTipo, run through ActualizarTablaTransaccion.
        /// </summary>
        public void UPTipoConTransaccion(string seguro, int cod, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set tipo='" + (seguro ?? "").Replace("'", "''") + "' where coddevolucionfactura=" + cod.ToString() + " and codempresa=" + codempresa.ToString() + "";
            OBJDBN.ActualizarTablaTransaccion(STRSQL);
        }

        /// <summary>
        /// Sets codmovimientocaja on one row. The constructors do not load this column, so the
        /// object does not reflect it.
        /// </summary>
        public void UPCodMovimientoCaja(int codmovcaja, int cod, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set codmovimientocaja=" + codmovcaja.ToString() + " where coddevolucionfactura=" + cod.ToString() + " and codempresa=" + codempresa.ToString() + "";
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Same statement as UPCodMovimientoCaja, run through ActualizarTablaTransaccion.
        /// </summary>
        public void UPCodMovimientoCajaConTransaccion(int codmovcaja, int cod, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set codmovimientocaja=" + codmovcaja.ToString() + " where coddevolucionfactura=" + cod.ToString() + " and codempresa=" + codempresa.ToString() + "";
            OBJDBN.ActualizarTablaTransaccion(STRSQL);
        }

        /// <summary>
        /// Deletes the row outright rather than going through spAnularDevolucionFactura, which
        /// AnularDevolucionFactura runs instead.
        /// </summary>
        public void Eliminar(int coddevolucionfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "Delete DevolucionFactura where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString() + "";
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Runs the annulment procedure through RegistroTabla and discards whatever row comes back.
        /// The call is made only for its effect in the database.
        /// </summary>
        public void AnularDevolucionFactura(int coddevolucionfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            OBJDBN.RegistroTabla("exec dbo.spAnularDevolucionFactura " + coddevolucionfactura.ToString() + ", " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Looks in invoices, not returns. Returns true when some non-annulled factura of the
        /// company has a DetalleFactura line whose origin type is F and whose origin number is
        /// codfactura. Header and detail are joined on code and company.
        /// </summary>
        public bool ExisteFacturaRelacionado(int codfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            bool Existe = false;
            if (Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM factura f, DetalleFactura d where f.codempresa=" + codempresa.ToString() + " and f.codfactura=d.codfactura and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='F' and d.nroorigen=" + codfactura.ToString() + " and d.codempresa=" + codempresa.ToString() + "")["cantreg"]) > 0)
            {
                Existe = true;
            }
            return Existe;
        }

        /// <summary>
        /// Returns true when a non-annulled return references this cobro code. status&lt;&gt;'ANU'
        /// also leaves out rows whose status is NULL, because that comparison is unknown for NULL
        /// in SQL, unlike the isnull test in ExistePorNumeroplanilla.
        /// </summary>
        public bool ExisteRegCobroRelacionado(int codcobro, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            bool Existe = false;
            if (Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucionfactura where codcobro=" + codcobro.ToString() + " and codempresa=" + codempresa.ToString() + " and status<>'ANU'")["cantreg"]) > 0)
            {
                Existe = true;
            }
            return Existe;
        }

        public double PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            return Convert.ToDouble(OBJDBN.RegistroTabla("select dbo.FPendienteDevolverFactura(" + renglonorigen.ToString() + "," + nroorigen.ToString() + "," + codempresa.ToString() + ")")[0]);
        }

        /// <summary>
        /// Returns true when a non-annulled return carries this codnotacredito. Rows with a NULL
        /// status are not counted, for the same reason as in ExisteRegCobroRelacionado.
        /// </summary>
        public bool ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            bool Existe = false;
            if (Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucionfactura where codnotacredito=" + codnotacredito.ToString() + " and codempresa=" + codempresa.ToString() + " and status<>'ANU'")["cantreg"]) > 0)
            {
                Existe = true;
            }
            return Existe;
        }

        /// <summary>
        /// Joins returns to their detail lines on code and company. It counts non-annulled returns
        /// whose lines come from factura codfactura with tipoorigen F. The count is per joined
        /// line, so one return with three such lines adds 3; only the _2 variant exposes that
        /// number.
        /// </summary>
        public bool ExisteRegDevolucionFacturaRelacionada(int codfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            bool Existe = false;
            if (Convert.ToInt32(OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucionfactura dev, detalledevolucionfactura detdev where detdev.tipoorigen='F' and detdev.nroorigen=" + codfactura.ToString() + " and dev.codempresa=" + codempresa.ToString() + " and status<>'ANU' and detdev.coddevolucionfactura=dev.coddevolucionfactura and detdev.codempresa=dev.codempresa")["cantreg"]) > 0)
            {
                Existe = true;
            }
            return Existe;
        }

        /// <summary>
        /// Same query as ExisteRegDevolucionFacturaRelacionada, but returns the joined-line count
        /// itself, or 0 when no row comes back.
        /// </summary>
        public int ExisteRegDevolucionFacturaRelacionada_2(int codfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("select isnull(count(*),0) as cantreg FROM devolucionfactura dev, detalledevolucionfactura detdev where detdev.tipoorigen='F' and detdev.nroorigen=" + codfactura.ToString() + " and dev.codempresa=" + codempresa.ToString() + " and status<>'ANU' and detdev.coddevolucionfactura=dev.coddevolucionfactura and detdev.codempresa=dev.codempresa");
            if (PRW == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(PRW["cantreg"]);
            }
        }

        /// <summary>
        /// Sets only codarqueo on one return. Other columns and the object's fields are unchanged.
        /// </summary>
        public void ActualizarArqueo(int codarqueo, int coddevolucion, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set codarqueo=" + codarqueo.ToString() + " where coddevolucionfactura= " + coddevolucion.ToString() + " and codempresa=" + codempresa.ToString();
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Sets codcobro, a column that Modificar leaves alone and that ExisteRegCobroRelacionado
        /// searches.
        /// </summary>
        public void ActualizarCobro(int codcobro, int coddevolucion, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set codcobro=" + codcobro.ToString() + " where coddevolucionfactura= " + coddevolucion.ToString() + " and codempresa=" + codempresa.ToString();
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Sets codajustepositivo and codmovimientocaja in one statement, so both change together
        /// or not at all.
        /// </summary>
        public void ActualizarOtros(int codajustepositivo, int codmovimientocaja, int coddevolucion, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update devolucionfactura set codajustepositivo=" + codajustepositivo.ToString() + ",codmovimientocaja=" + codmovimientocaja.ToString() + " where coddevolucionfactura= " + coddevolucion.ToString() + " and codempresa=" + codempresa.ToString();
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Finds the series code configured for a document type and caja in CorreFactModerna, using
        /// only rows with usar = 1 and joining Serie on company and codcorrelativo = codSerie. When
        /// nothing matches, it returns the fixed fallback code instead of null. Null tipodoc or
        /// codcaja are searched as empty strings.
        /// </summary>
        public string ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("select top 1 co.codSerie from CorreFactModerna c, Serie co where c.codempresa= " + codempresa.ToString() + " and c.coddoc= '" + (tipodoc ?? "").Replace("'", "''") + "' and codcaja='" + (codcaja ?? "").Replace("'", "''") + "' and usar = 1 and c.codempresa= co.codempresa and c.codcorrelativo= co.codSerie");
            if (PRW == null)
            {
                return ("001001");
            }
            else
            {
                return (PRW[0].ToString());
            }
        }

        /// <summary>
        /// Returns the largest codnotacredito among the company's returns as text, or "0" when the
        /// company has none. The ordering uses the column's stored type, and only the output is
        /// converted to a string.
        /// </summary>
        public string Obtenerultimonumero(int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            System.Data.DataRow PRW = OBJDBN.RegistroTabla("select top 1 codnotacredito from DevolucionFactura c where c.codempresa = " + codempresa.ToString() + "  order by codnotacredito desc");
            if (PRW == null)
            {
                return ("0");
            }
            else
            {
                return (PRW[0].ToString());
            }
        }

        /// <summary>
        /// Stores the authorization number, series and document number for one return. docum goes
        /// into numeroplanillaexp, the column InfoSerie_TipoFacturacion slices to find the series.
        /// nroautorizacion has no null guard and throws NullReferenceException on null, while serie
        /// and docum turn null into an empty string.
        /// </summary>
        public void ActualizarNCredito(int coddevolucionfactura, int codempresa, string nroautorizacion, string serie, string docum)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update DevolucionFactura set nroautorizacion ='" + nroautorizacion.ToString().Replace("'", "''") + "',codcorrelativo='" + (serie ?? "").Replace("'", "''") + "' ,numeroplanillaexp='" + (docum ?? "").Replace("'", "''") + "' where coddevolucionfactura=" + coddevolucionfactura.ToString() + " and codempresa=" + codempresa.ToString();
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Sets status on one row. The codnotacredito argument is matched against
        /// coddevolucionfactura, not against the codnotacredito column. A null status is stored as
        /// an empty string.
        /// </summary>
        public void ActualizarStatusSRI(string status, int codnotacredito, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            string STRSQL = "update DevolucionFactura set [status]= '" + (status ?? "").Replace("'", "''") + "' where coddevolucionfactura=" + codnotacredito.ToString() + " and codempresa=" + codempresa.ToString();
            OBJDBN.ActualizarTabla(STRSQL);
        }

        /// <summary>
        /// Returns at most one row with nroautorizacion, the tipofacturacion of the series derived
        /// from numeroplanillaexp, and the fechaAutorizacion of the first t_facturacionestadodocto
        /// row whose d_claveAcceso equals nroautorizacion, or an empty value when there is none.
        /// </summary>
        public System.Data.DataTable InfoSerie_TipoFacturacion(int coddevolucionfactura, int codempresa)
        {
            DBAccess.DBDatos OBJDBN = new DBAccess.DBDatos();
            // The series code is characters 1–3 plus characters 5–7 of numeroplanillaexp, skipping
            // the fourth, so a value shaped AAA-BBB-CCCC gives AAABBB. If no Serie row has that
            // code for the company, tipofacturacion comes back NULL.
            return (OBJDBN.DatosTabla(" select nroautorizacion,(select tipofacturacion from serie where codserie=SUBSTRING(numeroplanillaexp,1,3)+SUBSTRING(numeroplanillaexp,5,3) and codempresa=DevolucionFactura.codempresa) as tipofacturacion ,isnull((Select top 1 fechaAutorizacion from t_facturacionestadodocto where d_claveAcceso =DevolucionFactura.nroautorizacion and codempresa=" + codempresa.ToString() + "),'') as fechaAutorizacion from DevolucionFactura where codempresa=" + codempresa.ToString() + " and coddevolucionfactura=" + coddevolucionfactura.ToString() + " "));
        }
    }
}
