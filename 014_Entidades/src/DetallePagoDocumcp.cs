/*
 * Represents one payment line in detallepagodocumcp, which links the payment codpago to a
 * document, given by tipodoc and numero, together with the amount montoabono applied to it, scoped
 * by codempresa. The constructors load a line either by registro or by tipodoc. Agregar,
 * AgregarConTransaccion and Modificar write the instance fields back as SQL text. The query
 * methods take their keys as arguments and read the table, in places combined with pago, documcp,
 * compra, Provision and tipodoccc. The ConTransaccion variants build the same statements but send
 * them through ActualizarTablaTransaccion instead of ActualizarTabla.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Entidades
{
    public class DetallePagoDocumcp
    {
        int pregistro, pcodpago;
        int pnumero;
        string ptipodoc, pnumerodocprov;
        double pmontoabono;
        /// <summary>
        /// The constructors do not select this column; when a row is found, they copy it from the
        /// codempresa argument.
        /// </summary>
        int pcodempresa;
        

        public int registro
        {
            set { pregistro = value; }
            get { return pregistro; }
        }
        public int codpago
        {
            set { pcodpago = value; }
            get { return pcodpago; }
        }
        public string tipodoc
        {
            set { ptipodoc = value; }
            get { return ptipodoc; }
        }
        public int numero
        {
            set { pnumero = value; }
            get { return pnumero; }
        }
        public string numerodocprov
        {
            set { pnumerodocprov = value; }
            get { return pnumerodocprov; }
        }
        public double montoabono
        {
            set { pmontoabono = value; }
            get { return pmontoabono; }
        }
        public int codempresa
        {
            set { pcodempresa = value; }
            get { return pcodempresa; }
        }
       

        #region Constructores

        public DetallePagoDocumcp()
        {
        }

      
        /// <summary>
        /// Loads the line with the given registro. When nothing matches, the fields are cleared,
        /// codempresa included, and registro stays at its default 0.
        /// </summary>
        public DetallePagoDocumcp(int registro, int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = clsdatos.RegistroTabla("SELECT codpago,registro,tipodoc,numero,numerodocprov,montoabono FROM detallepagodocumcp where registro=" + registro + "  and codpago=" + codpago + " and codempresa=" + codempresa);
            if (dr != null)
            {
                // DBNull converts to an empty string, so a NULL in codpago, registro, numero or
                // montoabono makes the matching Parse call throw.
                pcodpago = int.Parse(dr["codpago"].ToString());
                pregistro = int.Parse(dr["registro"].ToString());
                ptipodoc = dr["tipodoc"].ToString();
                pnumero = int.Parse(dr["numero"].ToString());
                pnumerodocprov = dr["numerodocprov"].ToString();
                pmontoabono = double.Parse(dr["montoabono"].ToString());
                pcodempresa = codempresa;
                
            }
            else
            {
                pcodpago = 0;
                ptipodoc = "";
                pnumero = 0;
                pnumerodocprov = "";
                pmontoabono = 0;
                pcodempresa = 0;
                
            }
        }
        /// <summary>
        /// Loads the same way as the registro constructor but is keyed on document type, with a
        /// null tipodoc treated as ''. The query has no order by, so when a payment has several
        /// lines of that type, which one fills the object is not fixed.
        /// </summary>
        public DetallePagoDocumcp(string tipodoc, int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            DataRow dr;
            dr = clsdatos.RegistroTabla("SELECT codpago,registro,tipodoc,numero,numerodocprov,montoabono FROM detallepagodocumcp where tipodoc='" + (tipodoc ?? "").Replace("'", "''") + "' and codpago=" + codpago + " and codempresa=" + codempresa);
            if (dr != null)
            {
                pcodpago = int.Parse(dr["codpago"].ToString());
                pregistro = int.Parse(dr["registro"].ToString());
                ptipodoc = dr["tipodoc"].ToString();
                pnumero = int.Parse(dr["numero"].ToString());
                pnumerodocprov = dr["numerodocprov"].ToString();
                pmontoabono = double.Parse(dr["montoabono"].ToString());
                pcodempresa = codempresa;

            }
            else
            {
                pcodpago = 0;
                ptipodoc = "";
                pnumero = 0;
                pnumerodocprov = "";
                pmontoabono = 0;
                pcodempresa = 0;

            }
        }
      

        #endregion

        #region Métodos

        /// <summary>
        /// Counts the lines of one payment; count(*) yields 0 when the payment has none.
        /// </summary>
        public int CantReg(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallepagodocumcp where codpago=" + codpago + " and codempresa=" + codempresa)["cantreg"].ToString());
        }
        /// <summary>
        /// Lists a payment's lines with document data resolved by type. numerodocprov is rebuilt as
        /// serie-nrodoc from compra for FACT and from Provision for PROVI or N/CR_P, read from
        /// documcp for ADEL, and left empty otherwise; the stored numerodocprov column itself is
        /// not returned. operacion comes from tipodoccc, and saldo and montototal come from the
        /// matching documcp row, defaulting to 0 when there is none. Both dates are rendered with
        /// style 103 as day/month/year text.
        /// </summary>
        public DataTable ObtenerTodos(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT codpago,registro,tipodoc,numero,"+
                                       "case when tipodoc ='FACT' then "+
                                       "(select serie +'-'+nrodoc from compra where codempresa=d.codempresa and codcompra=numero) "+
                                       "  when tipodoc ='PROVI' or tipodoc ='N/CR_P' then (select serie +'-'+nrodoc from Provision where codempresa=d.codempresa and codprovision=numero) "+
                                       " when tipodoc ='ADEL' then (select top 1 numerodocprov from documcp where codempresa=d.codempresa and documcp.tipodoc=d.tipodoc and documcp.numero=d.numero) "+
                                       " else '' end AS numerodocprov,montoabono,"+
                                       "'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc), "+
                                       "'saldo'=isnull((select top 1 saldo from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), "+
                                       "'montototal'=isnull((select top 1 totalneto from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), "+
                                       "'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa), "+
                                       "'fecvenc'=(select top 1 convert(varchar,(CONVERT(date,fecvenc,103)),103) "+
                                       "from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa)  "+
                                        " from detallepagodocumcp d where codpago= " + codpago + "  and codempresa=" + codempresa + " order by registro");
        }
        /// <summary>
        /// Returns the same shape as ObtenerTodos, with two differences. N/CR_P falls to the empty
        /// branch. The fecvenc column holds, instead of a due date, the nombre from
        /// TransportistaPlaca reached through TransporteRelacion and detallefactura for the
        /// provision in numero, or '' when there is none.
        /// </summary>
        public DataTable ObtenerTodosPlaca(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT codpago,registro,tipodoc,numero,case " +
                                       "when tipodoc ='FACT' then " +
                                       "(select serie +'-'+nrodoc from compra where codempresa=d.codempresa and codcompra=numero) " +
                                       "  when tipodoc ='PROVI' then (select serie +'-'+nrodoc from Provision where codempresa=d.codempresa and codprovision=numero) " +
                                       " when tipodoc ='ADEL' then (select top 1 numerodocprov from documcp where codempresa=d.codempresa and documcp.tipodoc=d.tipodoc and documcp.numero=d.numero) " +
                                       " else '' end AS numerodocprov,montoabono,"+
                                       "'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc), "+
                                       "'saldo'=isnull((select top 1 saldo from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), " +
                                       "'montototal'=isnull((select top 1 totalneto from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), " +
                                       "'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa), " +
                                       "'fecvenc'=isnull((select  top 1 (select (select nombre from TransportistaPlaca where codempresa=detallefactura.codempresa and codplaca=aux) from detallefactura where codempresa=TransporteRelacion.codempresa  and codfactura=TransporteRelacion.codfactura and registro=TransporteRelacion.registro) from TransporteRelacion where codempresa=d.codempresa and codprovision=d.numero),'')  " +
                                        " from detallepagodocumcp d where codpago= " + codpago + "  and codempresa=" + codempresa + " order by registro");
        }

        /// <summary>
        /// Unlike the other lookups, codpago arrives as a string and is compared as a quoted
        /// literal; null becomes ''.
        /// </summary>
        public bool ExisteReg(int registro, string codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            if (int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallepagodocumcp where registro=" + registro + " and codpago='" + (codpago ?? "").Replace("'", "''") + "' and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when any line of type fact points at purchase numero; there is no join to pago, so
        /// voided payments are counted too.
        /// </summary>
        public bool ExisteRegCompra( int numero, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            if (int.Parse(clsdatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM detallepagodocumcp where tipodoc='fact' and numero=" + numero + " and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Inserts the current fields as a new line. tipodoc must be non-null because ToString is
        /// called on it, while a null numerodocprov is written as ''. montoabono swaps a comma for
        /// a dot, so 150,75 reaches the SQL as 150.75.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "insert into detallepagodocumcp(codpago,registro,tipodoc,numero,numerodocprov,montoabono,codempresa) " +
                            "values(" + pcodpago +
                            "," + pregistro + 
                            ",'" + ptipodoc.ToString().Replace("'", "''") + 
                            "'," + pnumero +
                            ",'" + (pnumerodocprov ?? "").Replace("'", "''") +  
                            "'," + pmontoabono.ToString().Replace(",", "."  )+
                            "," + pcodempresa + 
                            ")";

            
            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Builds the same statement as Agregar but executes it through ActualizarTablaTransaccion;
        /// the two builders must be kept in step when columns change.
        /// </summary>
        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "insert into detallepagodocumcp(codpago,registro,tipodoc,numero,numerodocprov,montoabono,codempresa) " +
                            "values(" + pcodpago +
                            "," + pregistro +
                            ",'" + ptipodoc.ToString().Replace("'", "''") +
                            "'," + pnumero +
                            ",'" + (pnumerodocprov ?? "").Replace("'", "''") +
                            "'," + pmontoabono.ToString().Replace(",", ".") +
                            "," + pcodempresa +
                            ")";


            clsdatos.ActualizarTablaTransaccion(strsql);
        }
        

        /// <summary>
        /// The where clause uses the same fields the set clause writes, so registro, codpago and
        /// codempresa keep their values. Only tipodoc, numero, numerodocprov and montoabono can
        /// change.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "update detallepagodocumcp set " +
                                " codpago=" + pcodpago + 
                                ",registro=" + pregistro + 
                                ",tipodoc='" + ptipodoc.ToString().Replace("'", "''") + 
                                "',numero=" + pnumero + 
                                ",numerodocprov='" + (pnumerodocprov ?? "").Replace("'", "''")  + 
                                "',montoabono=" + pmontoabono.ToString().Replace(",", ".") +
                                ",codempresa=" + pcodempresa +
                                " where registro=" + pregistro + " and codpago=" + pcodpago + " and codempresa=" + pcodempresa;

            clsdatos.ActualizarTabla(strsql);
        }

        /// <summary>
        /// Removes all lines of a payment at once.
        /// </summary>
        public void Eliminar( int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete detallepagodocumcp where codpago=" + codpago + " and codempresa=" + codempresa;
            clsdatos.ActualizarTabla(strsql);
        }
        /// <summary>
        /// Performs the same delete as Eliminar, through ActualizarTablaTransaccion.
        /// </summary>
        public void EliminarConTransaccion(int codpago, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            string strsql = "Delete detallepagodocumcp where codpago=" + codpago + " and codempresa=" + codempresa;
            clsdatos.ActualizarTablaTransaccion(strsql);
        }
        /// <summary>
        /// Sums montoabono over the lines pointing at the document tipodoc/nroorigen whose payment
        /// has anulado=0, yielding 0 when there are none. For example, lines of 100 and 50 on live
        /// payments plus 30 on a voided one give 150. The result column is unnamed, so it is read
        /// by index 0.
        /// </summary>
        public double ObtenerAbonos(string tipodoc,int  nroorigen, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            double abonos = double.Parse(clsdatos.RegistroTabla("select isnull((sum(dt.montoabono)),0) from detallepagodocumcp dt inner join pago pg on pg.codpago=dt.codpago where pg.codempresa=" + codempresa + " and dt.codempresa=" + codempresa  + " and dt.numero=" + nroorigen + " and pg.anulado=0 and dt.tipodoc='" + (tipodoc ?? "").Replace("'", "''") + "'")[0].ToString());
            return abonos;
        }
        /// <summary>
        /// Returns each distinct non-voided payment code that has a line for the document, limited
        /// to payments whose multiplesFacturas flag equals multiFactura.
        /// </summary>
        public DataTable ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            DBAccess.DBDatos clsdatos = new DBAccess.DBDatos();
            return clsdatos.DatosTabla("SELECT distinct pg.codpago " +
                                       "from detallepagodocumcp dco " +
                                       "inner join pago pg on pg.codpago = dco.codpago and pg.codempresa = dco.codempresa " +
                                       "where dco.tipodoc = '" + (tipodoc ?? "").Replace("'", "''") + "'  " +
                                       "and dco.numero = " + numero + " and dco.codempresa =" + codempresa +
                                       " and pg.anulado = 0 and pg.multiplesFacturas = " + multiFactura);
        }

        #endregion



    }

}
