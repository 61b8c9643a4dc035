/*
 * Maps one row of the orden table to a mutable object and provides the reads, listings, paging,
 * inserts, updates, status changes and deletes for those rows, each scoped by a company code.
 * Every method builds its SQL text by string concatenation and hands it to a new DBDatos instance:
 * RegistroTabla for single-row reads, DatosTabla for tables and ActualizarTabla for writes. The
 * two-argument constructor fills the private fields from the database, or resets them to empty
 * defaults when no row matches. Agregar and Modificar write the current field values back, so
 * callers set the properties before calling them. Several listing, numbering and status operations
 * run stored procedures named inline.
 */
using System;
using System.Data;
using DBAccess;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Each property wraps a private field prefixed with p, and the methods below read and write
    /// those fields directly rather than through the properties.
    /// </summary>
    public class Orden
    {
        /// <summary>
        /// Order number; together with pcodempresa it identifies the row in the constructor lookup,
        /// in Modificar's where clause and in the delete and status methods.
        /// </summary>
        private int pcodorden;
        public int codorden
        {
            get{return pcodorden;}
            set{pcodorden=value;}
        }


        private string pcodproveedor;
        public string codproveedor
        {
            get{return pcodproveedor;}
            set{pcodproveedor=value;}
        }


        private DateTime pfecemis;
        public DateTime fecemis
        {
            get{return pfecemis;}
            set{pfecemis=value;}
        }


        private DateTime pfecvenc;
        public DateTime fecvenc
        {
            get{return pfecvenc;}
            set{pfecvenc=value;}
        }

        private DateTime pfecharegistro;
        public DateTime fecharegistro
        {
            get{return pfecharegistro;}
            set{pfecharegistro=value;}
        }

        /// <summary>
        /// Integer payment term, shown as the Plazo column in ObtenerTodosGrid.
        /// </summary>
        private int pcondpago;
        public int condpago
        {
            get{return pcondpago;}
            set{pcondpago=value;}
        }


        private string pnrocontrol;
        public string nrocontrol
        {
            get{return pnrocontrol;}
            set{pnrocontrol=value;}
        }

        private string pdescripcion;
        public string descripcion
        {
            get{return pdescripcion;}
            set{pdescripcion=value;}
        }

        private double pporcdescuento;
        public double porcdescuento
        {
            get{return pporcdescuento;}
            set{pporcdescuento=value;}
        }


        private double pdescuento;
        public double descuento
        {
            get{return pdescuento;}
            set{pdescuento=value;}
        }


        private double psubtotal;
        public double subtotal
        {
            get{return psubtotal;}
            set{psubtotal=value;}
        }



        /// <summary>
        /// ObtenerTodosGrid reports impuesto plus impuesto5 as a single Impuesto column, so both
        /// tax amounts must be kept current for that total to be right.
        /// </summary>
        private double pimpuesto;
        public double impuesto
        {
            get{return pimpuesto;}
            set{pimpuesto=value;}
        }

        private double pimpuesto5;
        public double impuesto5
        {
            get { return pimpuesto5; }
            set { pimpuesto5 = value; }
        }


	
        private double potro;
        public double otro
        {
            get{return potro;}
            set{potro=value;}
        }


        private double ptotal;
        public double total
        {
            get{return ptotal;}
            set{ptotal=value;}
        }


        private double psaldo;
        public double saldo
        {
            get{return psaldo;}
            set{psaldo=value;}
        }

        private string pimpuestostring;

        public string impuestostring
        {
            get { return pimpuestostring; }
            set { pimpuestostring = value; }
        }

        private string pserie;
        public string serie
        {
            get { return pserie; }
            set { pserie = value; }
        }

        private string pnrodoc;
        public string nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc = value; }
        }


        /// <summary>
        /// Company code that every query in this class filters on, so the same codorden can exist
        /// as separate rows under different companies.
        /// </summary>
        private int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }

        }
        
        /// <summary>
        /// Loaded trimmed so that padded values still compare equal to the codes used in the
        /// queries here ('APR', 'ANU' or empty); Modificar does not write this column,
        /// CambiarEstadoOC does.
        /// </summary>
        private string pstatus;
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }


        private string pnumeroplanillaimp;
        public string numeroplanillaimp
        {
            get { return pnumeroplanillaimp; }
            set { pnumeroplanillaimp = value; }
        }

        private double pexento;
        public double exento
        {
            get { return pexento; }
            set { pexento = value; }
        }


        private double ptarifaiva;
        public double tarifaiva
        {
            get { return ptarifaiva; }
            set { ptarifaiva = value; }
        }

        private double ptarifaiva5;
        public double tarifaiva5
        {
            get { return ptarifaiva5; }
            set { ptarifaiva5 = value; }
        }


        private double pice;
        public double ice
        {
            get { return pice; }
            set { pice = value; }
        }

        private double pirbp;
        public double irbp
        {
            get { return pirbp; }
            set { pirbp = value; }
        }


        private string pcodsustento;
        public string codsustento
        {
            get { return pcodsustento; }
            set { pcodsustento = value; }
        }

        private string ptipodoc;
        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }

        private string pformadepago1;
        public string formadepago1
        {
            get { return pformadepago1; }
            set { pformadepago1 = value; }
        }


        private int pretencion;
        public int retencion
        {
            get { return pretencion; }
            set { pretencion = value; }
        }

        private int pGALVEFEN;
        public int GALVEFEN
        {
            get { return pGALVEFEN; }
            set { pGALVEFEN = value; }
        }




        #region constructores

        //constructor vacio
        public Orden()
        {

        }
        //constructor con parametros
        public Orden(int codorden,int codempresa)
        {
            // Loads the row for the given order and company; when no row comes back, every field
            // is reset instead so the object can still be used.
            DBDatos laconexion = new DBDatos();

            // Both keys are integers turned into text, so the where clause needs no quoting.
            DataRow laconsulta = laconexion.RegistroTabla("SELECT " +
            "codorden,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion," +
            "porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa," +
            "serie,nrodoc,status,descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,GALVEFEN " +
            ",impuesto5,tarifaiva5,fechaautorizacion from orden where codorden=" + codorden.ToString() + " and codempresa=" + codempresa.ToString());

            // A null row means no order matched, and control falls through to the reset block
            // after this branch.
            if (laconsulta!=null)
            {
                // Numeric columns are read through ToString and then parsed, and a database null
                // reads as empty text, so a null in any numeric column makes int.Parse or
                // double.Parse throw FormatException here; only the three date columns are
                // guarded.
                pcodorden = int.Parse(laconsulta["codorden"].ToString());
                pcodproveedor = laconsulta["codproveedor"].ToString();
                // A null date column reads as empty text and is replaced by a fixed default date;
                // the same pattern repeats for fecvenc and fecharegistro.
                if (laconsulta["fecemis"].ToString() == "")
                {
                    pfecemis = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    // Non-empty dates are parsed again from their text form using the current
                    // culture.
                    pfecemis = Convert.ToDateTime(laconsulta["fecemis"].ToString());
                }

                if (laconsulta["fecvenc"].ToString() == "")
                {

                    pfecvenc = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecvenc = Convert.ToDateTime(laconsulta["fecvenc"].ToString());
                }

                if (laconsulta["fecharegistro"].ToString() == "")
                {

                    pfecharegistro = Convert.ToDateTime("01/01/1901");
                }
                else
                {
                    pfecharegistro = Convert.ToDateTime(laconsulta["fecharegistro"].ToString());
                }

                pcondpago = int.Parse(laconsulta["condpago"].ToString());
                pnrocontrol = laconsulta["nrocontrol"].ToString();
                pdescripcion = laconsulta["descripcion"].ToString();
                // ToString and double.Parse both use the current culture, so the round trip agrees
                // on the decimal separator.
                pporcdescuento =double.Parse(laconsulta["porcdescuento"].ToString());
                pdescuento = double.Parse(laconsulta["descuento"].ToString());
                pexento = double.Parse(laconsulta["exento"].ToString());
                psubtotal =double.Parse(laconsulta["subtotal"].ToString());
                pimpuesto = double.Parse(laconsulta["impuesto"].ToString());
                pimpuesto5 = double.Parse(laconsulta["impuesto5"].ToString());
                ptarifaiva = double.Parse(laconsulta["tarifaiva"].ToString());
                ptarifaiva5 = double.Parse(laconsulta["tarifaiva5"].ToString());
                potro =double.Parse(laconsulta["otro"].ToString());
                ptotal =double.Parse(laconsulta["total"].ToString());
                psaldo =double.Parse(laconsulta["saldo"].ToString());
                pimpuestostring = laconsulta["impuestostring"].ToString();
                pserie = laconsulta["serie"].ToString();
                pnrodoc = laconsulta["nrodoc"].ToString();
                pcodempresa = int.Parse(laconsulta["codempresa"].ToString());
                // Trim is applied only to status; other text columns keep any padding the database
                // returns.
                pstatus = laconsulta["status"].ToString().Trim();
                pnumeroplanillaimp = laconsulta["numeroplanillaimp"].ToString();
                pcodsustento = laconsulta["codsustento"].ToString();
                ptipodoc = laconsulta["tipodoc"].ToString();
                pretencion = int.Parse(laconsulta["retencion"].ToString());
                pGALVEFEN= int.Parse(laconsulta["GALVEFEN"].ToString());
                pformadepago1 = laconsulta["formadepago1"].ToString();



                // Returning here skips the reset block, which therefore runs only when no row was
                // found.
                return;
            }

            // The defaults mirror the null-date handling above: zero numbers, empty strings and
            // the same fixed date, so Agregar and Modificar can call Replace on these strings
            // afterwards.
            pcodorden = 0;
            pcodproveedor = "";
            pfecemis = Convert.ToDateTime("01/01/1901");
            pfecvenc = Convert.ToDateTime("01/01/1901");
            pfecharegistro = Convert.ToDateTime("01/01/1901");
            pcondpago = 0;
            pnrocontrol = "";
            pdescripcion = "";
            pporcdescuento = 0;
            pdescuento = 0;
            psubtotal = 0;
            pimpuesto = 0;
            pimpuesto5 = 0;
            ptarifaiva = 0;
            ptarifaiva5 = 0;
            potro = 0;
            ptotal = 0;
            psaldo = 0;
            pimpuestostring = "";
            pserie = "";
            pnrodoc = "";
            pcodempresa = 0;
            pstatus = "";
            pnumeroplanillaimp = "";
            pcodsustento = "";
            ptipodoc = "";
            pretencion = 0;
            pGALVEFEN = 0;
            pformadepago1 = "";
        }
        #endregion

        //cantidad de registros totales en la tabla
        public int CantReg(int codempresa)
        {
            DBDatos laconexion = new DBDatos();

            // An aggregate with no group by always returns exactly one row, so lafila can be
            // indexed directly and the count is zero or more.
            DataRow lafila = laconexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM orden where codempresa=" + codempresa.ToString());

            return int.Parse(lafila["cantreg"].ToString());
        }

        //obtener todos
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos laconexion = new DBDatos();

                // Returns a subset of columns for every order of the company, in ascending order
                // number.
                return laconexion.DatosTabla("SELECT " +
                "codorden,codproveedor,fecemis,fecvenc,condpago,nrocontrol,descripcion," +
                "porcdescuento,descuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa," +
                "nrodoc,[status],numeroplanillaimp FROM orden where  codempresa=" + codempresa.ToString() + " order by codorden");
            
          
        }

        /// <summary>
        /// Returns the row for one order of the company, codcompra being its order number. The
        /// select list ends with an empty string literal and a second copy of ice and irbp after
        /// the constructor's columns.
        /// </summary>
        public DataTable Top2(int codcompra, int codempresa)
        {

            DBDatos laconexion = new DBDatos();

            return laconexion.DatosTabla("select " +
            "codorden,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion," +
            "porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa," +
            "serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,GALVEFEN " +
            " ,impuesto5,tarifaiva5,'',ice,irbp  FROM orden where  codempresa=" + codempresa.ToString() + " and codorden= " + codcompra.ToString());
        }

     


        public DataTable IniciaOrden(int codempresa)
        {
            DBDatos laconexion = new DBDatos();

            // Returns at most one row holding the company's highest order number; an empty table
            // means the company has no orders.
            return laconexion.DatosTabla("select top 1 codOrden from Orden where codempresa=" + codempresa.ToString() + " order by codOrden desc");
           
        }



        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            //obteniendo los datos paginados
            DBDatos laconexion = new DBDatos();

            // Pages are computed in SQL with integer division as (count - 1) / registrospagina +
            // 1. For example, 25 orders at 10 per page give 24/10 + 1 = 3 pages, and 0 orders give
            // -1/10 + 1 = 1 page because the division truncates toward zero. registrospagina must
            // not be zero.
            DataRow lafila = laconexion.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM orden where  codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(lafila["totalpaginas"].ToString());
            // The rows of the requested page come from a stored procedure that takes company, page
            // number and page size in that order; the page count above is computed separately from
            // it.
            return laconexion.DatosTabla("exec spOrdenCompraPaginado  " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());

    

        }


        /// <summary>
        /// Filtered variant of the paging above. strsql is pasted directly in front of the company
        /// condition, so it must be empty or end with a connective such as 'and'. strsql2 goes to
        /// the search procedure as one argument enclosed in single quotes.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos laconexion = new DBDatos();

            // The count applies strsql, so totalpaginas reflects the filtered rows: 7 matches at 5
            // per page give (7 - 1)/5 + 1 = 2 pages.
            DataRow lafila = laconexion.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina.ToString() + " + 1 as totalpaginas  FROM Orden where " + strsql + " codempresa=" + codempresa.ToString());
            totalpaginas = int.Parse(lafila["totalpaginas"].ToString());

            return laconexion.DatosTabla("exec spOrdenComprapaginadobusqueda '" + strsql2 + "', " + codempresa.ToString() + "," + paginasolicitada.ToString() + "," + registrospagina.ToString());




        }

        public DataTable ObtenerTodosGrid(int codempresa)
        {
            DBDatos laconexion = new DBDatos();


            // Grid listing, newest first. Status codes become Spanish labels: 'APR' shows as
            // APROBADO, 'ANU' as ANULADO and empty as PENDIENTE, while any other code shows as
            // empty. The Impuesto column is impuesto plus impuesto5.
            return laconexion.DatosTabla("select codorden as Codigo,  codproveedor as Proveedor ,nrodoc as Documento, fecemis as Fecha,condpago as Plazo,(Impuesto+Impuesto5) as Impuesto,Total,Descripcion, CASE WHEN [STATUS]='APR' THEN 'APROBADO' WHEN [STATUS]='ANU' THEN 'ANULADO' WHEN [STATUS]='' THEN 'PENDIENTE' ELSE '' END AS Estado  From orden where codempresa = " + codempresa.ToString() + " order by codorden desc");





         
        }


        public DataTable ObtenerTodosCriterio(String criterio, int codempresa)
        {
            DBDatos laconexion = new DBDatos();

            // The criterion, with single quotes doubled, is matched as a substring of the order
            // number, the description, the supplier code, the supplier's name looked up in
            // proveedor, or the issue date rendered in style 103 (day/month/year). The added
            // status='APR' condition means only approved orders are returned, newest first, and
            // each row is tagged 'C' in Tipo.
            return laconexion.DatosTabla("SELECT 'C' as Tipo, codorden as codcompra,codproveedor,fecemis,nrodoc as Documento,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM orden p where (status<>'ANU') and (codorden like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'" + " or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " and [status]='APR' order by codorden desc ");
        }

        public DataTable ObtenerTodosCriterioProvision(String criterio, int codempresa)
        {
            DBDatos laconexion = new DBDatos();

            // Same search as ObtenerTodosCriterio without the approved-only condition, so orders
            // with any status other than 'ANU', pending ones included, are returned.
            return laconexion.DatosTabla("SELECT 'C' as Tipo, codorden as codcompra,codproveedor,fecemis,nrodoc as Documento,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM orden p where (status<>'ANU') and (codorden like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'" + " or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " order by codorden desc ");
        }


        //verifica si existe el registro
        public bool ExisteReg(int codorden, int codempresa)
        {
            //verificando si existe el registro
            DBDatos laconexion = new DBDatos();
            // The count always comes back as one row, and any positive value, even from duplicate
            // rows, reports the order as existing.
            DataRow lafila = laconexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM Orden where codorden=" + codorden.ToString() + " and codempresa=" + codempresa.ToString());
            int cantidad = int.Parse(lafila["cantreg"].ToString());

            if (cantidad > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts the current field values as a new row; codorden and codempresa must already be
        /// set, because they are written as given.
        /// </summary>
        public void Agregar()
        {
            DBDatos laconexion = new DBDatos();
            string textosql;

            // Dates are written as unseparated yyyyMMdd text, which SQL Server reads the same
            // under any language setting. Doubles are formatted in the current culture and any
            // comma is swapped for a dot, so 12,5 becomes 12.5. Text values are single-quoted with
            // inner quotes doubled. codproveedor, status and tipodoc fall back to empty when null,
            // but nrocontrol, descripcion, impuestostring, nrodoc and numeroplanillaimp must be
            // non-null or Replace throws.
            textosql = "insert into Orden(codorden,codproveedor,fecemis,fecharegistro,fecvenc,condpago,nrocontrol,descripcion,porcdescuento,descuento,subtotal,impuesto,tarifaiva,otro," +
            "total,saldo,impuestostring,codempresa,nrodoc,[status], exento,numeroplanillaimp,tipodoc,impuesto5,tarifaiva5,retencion) values (" +
                pcodorden.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" + pfecemis.ToString("yyyyMMdd") + "','" + pfecharegistro.ToString("yyyyMMdd") + "','" + pfecvenc.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + pnrocontrol.Replace("'", "''") + "','" +
                pdescripcion.Replace("'", "''") + "'," + pporcdescuento.ToString().Replace(",", ".") + "," + pdescuento.ToString().Replace(",", ".") + "," +
                psubtotal.ToString().Replace(",", ".") + "," + pimpuesto.ToString().Replace(",", ".") + "," + ptarifaiva.ToString().Replace(",", ".") + "," + potro.ToString().Replace(",", ".") + "," + ptotal.ToString().Replace(",", ".") + "," +
                psaldo.ToString().Replace(",", ".") + ",'" + pimpuestostring.Replace("'", "''") + "', " + pcodempresa.ToString() + ",'" + pnrodoc.Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pexento.ToString().Replace(",", ".") +
                ",'" + pnumeroplanillaimp.Replace("'", "''") + "','" + (ptipodoc ?? "").Replace("'", "''") + "'," + pimpuesto5.ToString().Replace(",", ".") + "," + ptarifaiva5.ToString().Replace(",", ".") + "," + pretencion.ToString() + ")";

            laconexion.ActualizarTabla(textosql);
        }


        /// <summary>
        /// Rewrites the row matched by pcodorden and pcodempresa, using the same date, number and
        /// quoting rules as Agregar. It leaves fecharegistro, status and retencion as they are;
        /// status changes go through CambiarEstadoOC or the annul and activate procedures.
        /// </summary>
        public void Modificar()
        {
            DBDatos laconexion = new DBDatos();
            string textosql;

            textosql = "update Orden set " +
                       "codorden=" + pcodorden.ToString() + ",codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "'," +
                       "fecvenc='" + pfecvenc.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + pnrocontrol.Replace("'", "''") + "'," +
                       "descripcion='" + pdescripcion.Replace("'", "''") + "', porcdescuento=" + pporcdescuento.ToString().Replace(",", ".") +
                       ", descuento=" + pdescuento.ToString().Replace(",", ".") + ", subtotal=" + psubtotal.ToString().Replace(",", ".") + "," + 
                       "impuesto=" + pimpuesto.ToString().Replace(",", ".") + ", otro=" + potro.ToString().Replace(",", ".") + "," +
                       "total=" + ptotal.ToString().Replace(",", ".") + ", saldo=" + psaldo.ToString().Replace(",", ".") + ",impuestostring= '" + pimpuestostring.Replace("'", "''") + "', codempresa=  " + pcodempresa.ToString() + "" +
                       ",nrodoc='" + pnrodoc.Replace("'", "''") + "'" +
                       ", exento=" + pexento.ToString().Replace(",", ".") +
                       " , numeroplanillaimp='" + pnumeroplanillaimp.Replace("'", "''") + "'" +
                       ", tarifaiva=" + ptarifaiva.ToString().Replace(",", ".") +
                       ", impuesto5=" + pimpuesto5.ToString().Replace(",", ".") +
                       ", tarifaiva5=" + ptarifaiva5.ToString().Replace(",", ".") +
                       ", tipodoc='" + (ptipodoc ?? "").Replace("'", "''") + "'" +
                       " where codorden=" + pcodorden.ToString() + " and codempresa=" + pcodempresa.ToString(); 

           
            laconexion.ActualizarTabla(textosql);
        }

        public int ObtenerNumero(int codempresa)
        {
            DBDatos laconexion = new DBDatos();

            // Runs the numbering procedure and parses the first column of its returned row as an
            // integer; a null row or a non-numeric value throws here.
            return int.Parse(laconexion.RegistroTabla("exec spcorreOrdenCompra "+codempresa.ToString()+" ")[0].ToString()); 
        }

        public void ObtenerPosicion(int codorden, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            DBDatos laconexion = new DBDatos();
            // The procedure returns the page that holds the order and the order's row within that
            // page, read from columns 0 and 1 in that order.
            DataRow lafila = laconexion.RegistroTabla("exec dbo.spOrdenCompraUbicacionPaginado " + codempresa.ToString() + "," + codorden.ToString() + "," + registrospagina.ToString() + "");
            pagina = int.Parse(lafila[0].ToString());
            fila= int.Parse(lafila[1].ToString());
        }


        public void CambiarEstadoOC(string estado, int oc, int codempresa)
        {
            DBDatos laconexion = new DBDatos();
            string textosql;
           
            // Sets the status code and stamps fechaautorizacion with getdate(), so the time comes
            // from the database server's clock rather than the client's.
            textosql = "update Orden set [status]='" + (estado ?? "").Replace("'", "''") + "',fechaautorizacion=getdate() where codorden=" + oc.ToString() + " and codempresa=" + codempresa.ToString();

            laconexion.ActualizarTabla(textosql);
        }


        public void Eliminar(int codorden, int codempresa)
        {

            //creando la conexion
            DBDatos laconexion = new DBDatos();

            string textosql;

            //creando el texto del sql
            textosql = "Delete Orden where" +
                        " codorden=" + codorden.ToString() +
                        " and codempresa=" + codempresa.ToString();

            // Removes the row that matches both the order number and the company.
            laconexion.ActualizarTabla(textosql);
        }

        public void AnularOrden(int codorden, int codempresa)
        {
            //creando la conexion
            DBDatos laconexion = new DBDatos();

            // Annulment is carried out by the stored procedure, run through RegistroTabla; any row
            // it returns is discarded.
            laconexion.RegistroTabla("exec dbo.spAnularOrdenCompra "+codorden.ToString()+", "+codempresa.ToString()+" ");
        }

        public void ActivarOrden(int codorden, int codempresa)
        {
            //creando la conexion
            DBDatos laconexion = new DBDatos();

            // Counterpart of AnularOrden, run the same way, with any returned row discarded.
            laconexion.RegistroTabla("exec dbo.spActivarOrdenCompra " + codorden.ToString() + ", " + codempresa.ToString() + " ");
        }


        //verifica si existe el registro
        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa)
        {
            //verificando si existe el registro
            DBDatos laconexion = new DBDatos();
            // Joins orders to their detail lines on both keys and counts the lines of orders not
            // marked 'ANU' whose origin type is 'Q' and whose origin number equals the
            // requisition. The count is per line, so two such lines in one order give 2, and any
            // positive count returns true.
            DataRow lafila = laconexion.RegistroTabla("select isnull(count(*),0) as cantreg FROM Orden f, DetalleOrden d where f.codempresa=" + codempresa.ToString() + " and f.codorden=d.codorden and f.codempresa=d.codempresa and f.status<>'ANU' and d.tipoorigen='Q' and d.nroorigen=" + codrequisicion.ToString() + " and d.codempresa=" + codempresa.ToString());

            int cantidad = int.Parse(lafila["cantreg"].ToString());

            if (cantidad > 0)
            {
                return true;
            }

            return false;
        }

 


        }
}
