/*
 * Maps one line of a payment's detail table, which links a payment (codpago) to a document it pays
 * (tipodoc and numero) with an amount in montoabono, and runs all of its SQL through
 * DBAccess.DBDatos. Two constructors load one line into the fields, one keyed by registro and one
 * by tipodoc. Agregar and Modificar write the fields back. The remaining methods take their keys
 * as arguments and query this table alone or joined with pago2, compra, Provision, documcp2 and
 * related tables, returning counts, flags, sums or DataTables. Quoted text values go through
 * EscaparSql first.
 */
using System;
using System.Data;
using System.Linq;


namespace Entidades
{
    public class DetallePagoDocumcp2
    {
        /// <summary>
        /// Backing fields with pass-through properties; nothing checks ranges or nulls when they
        /// are set.
        /// </summary>
        int pregistro;
        int pcodpago;
        string ptipodoc;
        int pnumero;
        double pmontoabono;
        int pcodempresa;
        /// <summary>
        /// Agregar and Modificar store this field as it stands. ObtenerTodos instead derives its
        /// numerodocprov column from the document the line refers to.
        /// </summary>
        string pnumerodocprov;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        public int codpago
        {
            get { return pcodpago; }
            set { pcodpago = value; }
        }

        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }

        public int numero
        {
            get { return pnumero; }
            set { pnumero = value; }
        }

        public string numerodocprov
        {
            get { return pnumerodocprov; }
            set { pnumerodocprov = value; }
        }

        public double montoabono
        {
            get { return pmontoabono; }
            set { pmontoabono = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public DetallePagoDocumcp2()
        {

        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, so a'b becomes a''b. Null
        /// becomes the empty string.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Loads the line with the given registro, payment and company. codpago and registro are
        /// read from the row, and codempresa comes from the argument. With no row, registro keeps
        /// its field default of 0 and the other fields are set to empty or zero.
        /// </summary>
        public DetallePagoDocumcp2(int registro, int codpago, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            DataRow dr = baseDatos.RegistroTabla("SELECT codpago,registro,tipodoc,numero,numerodocprov,montoabono FROM DetallePagoDocumcp2 where registro=" + registro.ToString() + "  and codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
              pcodpago =  int.Parse(dr["codpago"].ToString());
              pregistro = int.Parse(dr["registro"].ToString());
              ptipodoc = dr["tipodoc"].ToString();
              pnumero = int.Parse(dr["numero"].ToString()); 
              pnumerodocprov = dr["numerodocprov"].ToString(); 
              // montoabono round-trips through current-culture text, so a NULL column would make
              // Double.Parse throw. numero and the key columns likewise need values for int.Parse.
              pmontoabono = Double.Parse(dr["montoabono"].ToString());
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
        /// Performs the same load, keyed by tipodoc instead of registro. When several lines of one
        /// payment share the tipodoc, the query itself sets no order among them.
        /// </summary>
        public DetallePagoDocumcp2(string tipodoc, int codpago, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            DataRow dr = baseDatos.RegistroTabla("SELECT codpago,registro,tipodoc,numero,numerodocprov,montoabono FROM DetallePagoDocumcp2 where tipodoc='" + EscaparSql(tipodoc) + "' and codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString());
            if (dr != null)
            {
                pcodpago = int.Parse(dr["codpago"].ToString());
                pregistro = int.Parse(dr["registro"].ToString());
                ptipodoc = dr["tipodoc"].ToString();
                pnumero = int.Parse(dr["numero"].ToString());
                pnumerodocprov = dr["numerodocprov"].ToString();
                pmontoabono = Double.Parse(dr["montoabono"].ToString());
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
        /// Counts the lines of one payment in one company. The result is 0 when there are none.
        /// </summary>
        public int CantReg(int codpago, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (Int32.Parse(baseDatos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                "FROM DetallePagoDocumcp2 where codpago=" + codpago.ToString() + " " +
                                                "and codempresa=" + codempresa.ToString())["cantreg"].ToString()));
        }

        /// <summary>
        /// Returns the lines of one payment ordered by registro. numerodocprov is built per
        /// tipodoc: FACT gives serie-nrodoc from compra, PROVI gives serie-nrodoc from Provision,
        /// ADEL gives the numerodocprov stored in documcp2, and any other type gives an empty
        /// string. saldo and montototal come from documcp2 and default to 0. fecemis and fecvenc
        /// are rendered as dd/mm/yyyy text through style 103.
        /// </summary>
        public DataTable ObtenerTodos(int codpago, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT codpago,registro,tipodoc,numero,"+
                "case when tipodoc ='FACT' then (select serie +'-'+nrodoc from compra where codempresa=d.codempresa and codcompra=numero) " +
                "  when tipodoc ='PROVI' then (select serie +'-'+nrodoc from Provision where codempresa=d.codempresa and codprovision=numero) " +
                " when tipodoc ='ADEL' then (select top 1 numerodocprov from documcp2 where codempresa=d.codempresa and documcp2.tipodoc=d.tipodoc and documcp2.numero=d.numero) " +
                " else '' end " +
                " AS numerodocprov,montoabono,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc), " +
                "'saldo'=isnull((select top 1 saldo from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), " +
                "'montototal'=isnull((select top 1 totalneto from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), " +
                "'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa), " +
                "'fecvenc'=(select top 1 convert(varchar,(CONVERT(date,fecvenc,103)),103) from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa) " +
                " from DetallePagoDocumcp2 d where codpago= " + codpago.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }

        /// <summary>
        /// Returns the same columns as ObtenerTodos except fecvenc. Here that column holds a
        /// codarticulo from detallecompra2 for FACT lines, matched on codcompra = numero. It holds
        /// an empty string for any other tipodoc, or when no purchase line matches.
        /// </summary>
        public DataTable ObtenerTodosPlaca(int codpago, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT codpago,registro,tipodoc,numero," +
                "case when tipodoc ='FACT' then (select serie +'-'+nrodoc from compra where codempresa=d.codempresa and codcompra=numero) " +
                "  when tipodoc ='PROVI' then (select serie +'-'+nrodoc from Provision where codempresa=d.codempresa and codprovision=numero) " +
                " when tipodoc ='ADEL' then (select top 1 numerodocprov from documcp2 where codempresa=d.codempresa and documcp2.tipodoc=d.tipodoc and documcp2.numero=d.numero) " +
                " else '' end " +
                " AS numerodocprov,montoabono,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc), " +
                "'saldo'=isnull((select top 1 saldo from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), " +
                "'montototal'=isnull((select top 1 totalneto from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),0), " +
                "'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcp2 do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa), " +
                "'fecvenc'=isnull((select top 1 codarticulo from detallecompra2 where codempresa=" + codempresa.ToString() + " and codcompra=d.numero and d.tipodoc='FACT'),'')" +
                " from DetallePagoDocumcp2 d where codpago= " + codpago.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro"));
        }

        /// <summary>
        /// Takes codpago as text and quotes it, unlike the int key used elsewhere. It returns true
        /// when a line with that registro, payment and company exists.
        /// </summary>
        public bool ExisteReg(int registro, string codpago, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            Int32 numreg;
            numreg = Int32.Parse(baseDatos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                "FROM DetallePagoDocumcp2 where registro=" + registro.ToString() + " and codpago='" + EscaparSql(codpago) + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            if (numreg > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true when any payment line refers to purchase number numero under tipodoc
        /// 'fact'. It does not check the payment's anulado flag.
        /// </summary>
        public bool ExisteRegCompra(int numero, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            Int32 numreg;
            numreg = Int32.Parse(baseDatos.RegistroTabla("select isnull(count(*),0) as cantreg " +
                                                "FROM DetallePagoDocumcp2 where tipodoc='fact' and numero=" + numero.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
            if (numreg > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Inserts the current fields. ptipodoc.ToString() throws NullReferenceException when
        /// tipodoc was never set, so it must be assigned first. montoabono gets the comma-to-point
        /// swap, so 150,75 is written as 150.75.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            string strSql;
            strSql = "insert into DetallePagoDocumcp2(codpago,registro,tipodoc,numero,numerodocprov,montoabono,codempresa) " +
                                                "values(" + pcodpago.ToString() + "," + pregistro.ToString() + ",'" + EscaparSql(ptipodoc.ToString()) + "'," + pnumero.ToString() + ",'"+EscaparSql(pnumerodocprov)+"'," + pmontoabono.ToString().Replace(",", ".") + "," + pcodempresa.ToString() + ")";
            baseDatos.ActualizarTabla(strSql);

        }

        

        public void Modificar()
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            string strSql;
            // Sets every column, the key ones included, from the fields, and matches the row on
            // those same key fields. It can change tipodoc, numero, numerodocprov or montoabono,
            // but it cannot move a line to another key. tipodoc must be non-null, as in Agregar.
            strSql = "update DetallePagoDocumcp2 set " +
                " codpago=" + pcodpago.ToString() +
                ",registro=" + pregistro.ToString() +
                ",tipodoc='" + EscaparSql(ptipodoc.ToString()) + "',"+
                "numero="+pnumero.ToString()+",numerodocprov='"+EscaparSql(pnumerodocprov)+
                "',montoabono=" + pmontoabono.ToString().Replace(",", ".") +
                ",codempresa=" + pcodempresa.ToString() +     
                            " where registro=" + pregistro.ToString() + " and codpago=" + pcodpago.ToString() + " and codempresa=" + pcodempresa.ToString();
            baseDatos.ActualizarTabla(strSql);

        }

        /// <summary>
        /// Deletes all lines of one payment in the company in one statement.
        /// </summary>
        public void Eliminar(int codpago,int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            string strSql;
            strSql = "Delete DetallePagoDocumcp2 where codpago=" + codpago.ToString() + " and codempresa=" + codempresa.ToString();
            baseDatos.ActualizarTabla(strSql);
        }



         /// <summary>
         /// Sums montoabono over the lines that pay document tipodoc/nroorigen, counting only
         /// payments whose pago2 row has anulado=0. The join is on codpago, with both tables
         /// filtered to the company. For example, lines of 100 and 50, where the 50 belongs to an
         /// anulado payment, give 100. With no lines, isnull makes the result 0. The single unnamed
         /// column is read by index 0.
         /// </summary>
         public double ObtenerAbonos(string tipodoc,int nroorigen,int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            double abonos;
             abonos =Double.Parse(baseDatos.RegistroTabla("select isnull((sum(dt.montoabono)),0) from DetallePagoDocumcp2 dt inner join pago2 pg " +
                                                              "on pg.codpago=dt.codpago where pg.codempresa="+codempresa.ToString()+" and dt.codempresa="+codempresa.ToString()+" and dt.numero="+nroorigen.ToString()+" and pg.anulado=0 and dt.tipodoc='"+EscaparSql(tipodoc)+"'")[0].ToString());
            return abonos;
        }

        /// <summary>
        /// Lists each distinct payment with anulado=0 that has a line for the given document. Only
        /// payments whose multiplesFacturas equals multiFactura are kept, and the join matches both
        /// codpago and company.
        /// </summary>
        public DataTable ObtenerCodPagoporFactura(string tipodoc, int numero, int multiFactura, int codempresa)
        {
            DBAccess.DBDatos baseDatos = new DBAccess.DBDatos();
            return (baseDatos.DatosTabla("SELECT distinct pg.codpago "+
              "from DetallePagoDocumcp2 dco inner join pago2 pg on pg.codpago = dco.codpago and pg.codempresa = dco.codempresa " +
              "where dco.tipodoc = '"+EscaparSql(tipodoc)+"' "  +
              " and dco.numero = "+numero.ToString() +
              " and dco.codempresa = "+codempresa.ToString()+
              " and pg.anulado = 0 and pg.multiplesFacturas = "+multiFactura.ToString()+""
                ));
        }
        
    }
}
