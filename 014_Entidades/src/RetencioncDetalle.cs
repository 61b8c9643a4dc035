/*
 * Handles the detail lines stored in RetencioncDetalle, each tying a document (tipodoc, numero)
 * and its amounts to a codRetencion, codempresa and registro key. Each method opens its own
 * DBAccess.DBDatos and runs concatenated SQL, using Escapar for text and a comma-to-dot swap for
 * numbers. Lookups join the lines with tipodoccc and documcc to show document type, balance,
 * totals and dates. They also list a client's open documents not yet in the codRetencion and sum
 * the amounts per document. Deleting moves the lines into RetencioncDetalle_ANU and
 * Eliminar_Revertir moves them back, while the Transaccion variants send the same SQL through
 * ActualizarTablaTransaccion.
 */
using System;
using System.Data;
using System.Linq;

namespace Entidades
{
    public class RetencioncDetalle
    {

        private int pcodRetencion;

        public int codRetencion
        {
            get { return pcodRetencion; }
            set { pcodRetencion = value; }
        }
        private int pcodempresa;

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        private string ptipodoc;

        public string tipodoc
        {
            get { return ptipodoc; }
            set { ptipodoc = value; }
        }
        private int pnumero;

        public int numero
        {
            get { return pnumero; }
            set { pnumero = value; }
        }

        private string pcodconcepto;

        public string codconcepto
        {
            get { return pcodconcepto; }
            set { pcodconcepto = value; }
        }
        private double pmontoobjeto;

        public double montoobjeto
        {
            get { return pmontoobjeto; }
            set { pmontoobjeto = value; }
        }
        private double pmontoretenido;

        public double montoretenido
        {
            get { return pmontoretenido; }
            set { pmontoretenido = value; }
        }
        private double pporcretenido;

        public double porcretenido
        {
            get { return pporcretenido; }
            set { pporcretenido = value; }
        }

        private double pporcimponible;

        public double porcimponible
        {
            get { return pporcimponible; }
            set { pporcimponible = value; }
        }


        private double pmontosustraendo;

        public double montosustraendo
        {
            get { return pmontosustraendo; }
            set { pmontosustraendo = value; }
        }
        private double pmontototal;

        public double montototal
        {
            get { return pmontototal; }
            set { pmontototal = value; }
        }
        private int pregistro;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        /// <summary>
        /// Doubles single quotes for SQL literals; null becomes empty text, so a null tipodoc or
        /// codconcepto is written as ''.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public RetencioncDetalle(){}
        /// <summary>
        /// Loads one line by registro, codRetencion and codempresa. Every field, key included, is
        /// parsed from the row, so each numeric column must hold non-NULL text that parses in the
        /// current culture; otherwise int.Parse or double.Parse throws.
        /// </summary>
        public RetencioncDetalle(int registro, int codRetencion, int codempresa) {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            DataRow dr = micon.RegistroTabla("SELECT codRetencion,codempresa,tipodoc,numero,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro FROM RetencioncDetalle where registro="+registro.ToString()+" and codRetencion="+codRetencion.ToString()+" and codempresa="+codempresa.ToString()+"");

            if (dr!=null)
            {
                this.codRetencion = int.Parse( dr["codRetencion"].ToString());
                this.codempresa = int.Parse( dr["codempresa"].ToString());
                tipodoc = dr["tipodoc"].ToString(); 
                numero = int.Parse( dr["numero"].ToString());
                codconcepto = dr["codconcepto"].ToString();
                montoobjeto = double.Parse( dr["montoobjeto"].ToString());
                montoretenido = double.Parse( dr["montoretenido"].ToString());
                porcretenido = double.Parse( dr["porcretenido"].ToString());
                porcimponible = double.Parse( dr["porcimponible"].ToString());
                montosustraendo = double.Parse( dr["montosustraendo"].ToString());
                montototal = double.Parse( dr["montototal"].ToString());
                this.registro = int.Parse(dr["registro"].ToString());
            }
            else
            {
                // Not found: every number is set to 0 and every string to empty.
                this.codRetencion = 0;
                this.codempresa = 0;
                tipodoc = ""; 
                numero = 0;
                codconcepto = "";
                montoobjeto = 0;
                montoretenido = 0;
                porcretenido = 0;
                porcimponible = 0;
                montosustraendo = 0;
                montototal = 0;
                this.registro = 0;
            }
        }
        
        public int CantReg(int codRetencion, int codempresa) {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Number of lines under one codRetencion and company, read from the single cantreg
            // column and parsed as int.
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencioncDetalle where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
            return cantreg;
            
        }

        public DataTable ObtenerTodos(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Lines of one codRetencion in registro order. codRetencion and codempresa are not in
            // the column list.
            DataTable dt = micon.DatosTabla("SELECT  tipodoc,numero,codconcepto,montoobjeto,montoretenido,porcretenido,montosustraendo,montototal,registro,porcimponible FROM RetencioncDetalle where  codRetencion= " + codRetencion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }

        public DataTable ObtenerTodosPendientes(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Each line is filled by correlated subqueries: operacion comes from tipodoccc where
            // coddoc equals tipodoc, and saldo, totalneto, fecemis and fecvenc come from the
            // documcc row with the same tipodoc, numero and codempresa. The montototal column here
            // is the document's totalneto, not the line's own montototal. Dates are converted with
            // style 103 and returned as dd/mm/yyyy text, and each of these values is NULL when no
            // matching documcc row exists.
            DataTable dt = micon.DatosTabla("SELECT codRetencion,registro,tipodoc,numero,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),'saldo'=(select top 1 saldo from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'montototal'=(select top 1 totalneto from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecvenc'=(select top 1 convert(varchar,(CONVERT(date,fecvenc,103)),103) from documcc do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa) from RetencioncDetalle d where codRetencion= " + codRetencion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
            return dt;
        }


        public bool ExisteReg(int registro,string codRetencion,int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // True when a line with this key exists; codRetencion arrives as text and is sent
            // quoted.
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencioncDetalle where registro=" + registro.ToString() + " and codRetencion='" + Escapar(codRetencion) + "' and codempresa=" + codempresa.ToString() + "")["cantreg"].ToString());
            if (cantreg>0)
            {
                return true;
            }
            else { 
                return false;
            }
        }

        public bool ExisteDocumReg(string tipodoc, int numero, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Counts lines for the document across all codRetencion values of the company, joined
            // to Retencionc on codRetencion and codempresa. Rows whose status is 'ANU' are
            // excluded, so a document found only under such rows gives false.
            int cantreg = int.Parse(micon.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencioncDetalle d, Retencionc r where d.tipodoc='"+Escapar(tipodoc)+"' and d.numero="+numero.ToString()+" and d.codempresa=" + codempresa.ToString() + " and d.codRetencion=r.codRetencion and d.codempresa=r.codempresa and  status<>'ANU'")["cantreg"].ToString());
            if (cantreg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public DataTable ObtenerDocumentosPendientesISLR(int codRetencion,string codcliente, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Lists the client's documcc rows that have saldo above 0 and a status other than
            // 'ANU' and are not yet lines of this codRetencion, matched on tipodoc, numero and
            // company. total is totalexento plus totalimponible, so 100 and 400 give 500. fecemis
            // and fecvenc come back as dd/mm/yyyy text, while fecemis2 keeps the raw value for
            // sorting, and operacion descending breaks ties.
            DataTable dt = micon.DatosTabla("SELECT tipodoc,numero,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),saldo,(totalexento+totalimponible) as total,convert(varchar,(CONVERT(date,fecemis,103)),103) as fecemis, fecemis as fecemis2, convert(varchar,(CONVERT(date,fecvenc,103)),103) as fecvenc from documcc d where codcliente= '" + Escapar(codcliente) + "' and saldo>0 and  status <> 'ANU' and codempresa=" + codempresa.ToString() + " and numero not in (select numero from RetencioncDetalle d2 where d2.codRetencion= " + codRetencion.ToString() + " and d.tipodoc=d2.tipodoc and d.numero=d2.numero and d.codempresa=d2.codempresa)   order by fecemis2 ,(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc) DESC");
            return dt;
        }



        public double montodoc(int codRetencion, string tipodoc,int numero, int codempresa)
        {

            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            
            // Sums montototal over this codRetencion's lines for one document. With no lines the
            // sum is NULL and isnull turns it into 0, so double.Parse receives 0 instead of empty
            // text.
            double montodoc = double.Parse(micon.RegistroTabla("select Isnull((select isnull(sum(montototal),0) as montototal FROM RetencioncDetalle where codRetencion=" + codRetencion.ToString() + " and tipodoc='" + Escapar(tipodoc) + "' and numero=" + numero.ToString()+ " and codempresa=" + codempresa.ToString()+ "),0) as montototal")["montototal"].ToString());

            return montodoc;

        }

        public void Agregar()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Numbers become current-culture text with commas swapped for dots, so 1234,56 is
            // written as 1234.56. The value order must match the column list.
            string SQL = "insert into RetencioncDetalle(codRetencion,codempresa,tipodoc,numero,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro) values(" + codRetencion.ToString() + "," + codempresa.ToString() + ",'" + Escapar(tipodoc) + "'," + numero.ToString() + ",'" + Escapar(codconcepto) + "'," + montoobjeto.ToString().Replace(",", ".") + "," + montoretenido.ToString().Replace(",", ".") + "," + porcretenido.ToString().Replace(",", ".") + "," + porcimponible.ToString().Replace(",", ".") + "," + montosustraendo.ToString().Replace(",", ".") + "," + montototal.ToString().Replace(",", ".") + "," + registro.ToString() + ")";
            micon.ActualizarTabla(SQL);
        }


        public void AgregarConTransaccion()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Same statement as Agregar, sent through ActualizarTablaTransaccion instead of
            // ActualizarTabla; the two SQL strings have to be changed together.
            string SQL = "insert into RetencioncDetalle(codRetencion,codempresa,tipodoc,numero,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro) values(" + codRetencion.ToString() + "," + codempresa.ToString() + ",'" + Escapar(tipodoc) + "'," + numero.ToString() + ",'" + Escapar(codconcepto) + "'," + montoobjeto.ToString().Replace(",", ".") + "," + montoretenido.ToString().Replace(",", ".") + "," + porcretenido.ToString().Replace(",", ".") + "," + porcimponible.ToString().Replace(",", ".") + "," + montosustraendo.ToString().Replace(",", ".") + "," + montototal.ToString().Replace(",", ".") + "," + registro.ToString() + ")";
            micon.ActualizarTablaTransaccion(SQL);
        }

        public void Modificar()
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Updates the line keyed by codRetencion, registro and codempresa. The key columns are
            // rewritten with the same values, so only tipodoc, numero, codconcepto and the amounts
            // change.
            string SQL = "update RetencioncDetalle set codRetencion=" + codRetencion.ToString() + ",codempresa=" + codempresa.ToString() + ",tipodoc='" + Escapar(tipodoc) + "',numero=" + numero.ToString() + ",codconcepto='" + Escapar(codconcepto) + "',montoobjeto=" + montoobjeto.ToString().Replace(",", ".") + ",montoretenido=" + montoretenido.ToString().Replace(",", ".") + ",porcretenido=" + porcretenido.ToString().Replace(",", ".") + ",porcimponible=" + porcimponible.ToString().Replace(",", ".") + ",montosustraendo=" + montosustraendo.ToString().Replace(",", ".") + ",montototal=" + montototal.ToString().Replace(",", ".") + ",registro=" + registro.ToString() + " where codRetencion=" + codRetencion.ToString() + " and registro=" + registro.ToString() + " and codempresa=" + codempresa.ToString();
            micon.ActualizarTabla(SQL);
        }
        public void Eliminar(int codRetencion,int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // One batch first copies the lines into RetencioncDetalle_ANU with SELECT *, which
            // needs both tables to share the same columns in the same order, and then deletes them
            // from RetencioncDetalle. The copy runs first so the lines survive the delete.
            string SQL = "INSERT RetencioncDetalle_ANU   SELECT * FROM RetencioncDetalle where codRetencion=" + codRetencion.ToString()+" and codempresa="+codempresa.ToString()+" delete RetencioncDetalle where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            micon.ActualizarTabla(SQL);
        }


        public void EliminarConTransaccion(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Same copy-then-delete batch as Eliminar, run through ActualizarTablaTransaccion.
            string SQL = "INSERT RetencioncDetalle_ANU   SELECT * FROM RetencioncDetalle where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + " delete RetencioncDetalle where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            micon.ActualizarTablaTransaccion(SQL);
        }


        public void Eliminar_Revertir(int codRetencion, int codempresa)
        {
            DBAccess.DBDatos micon = new DBAccess.DBDatos();
            // Reverse of Eliminar: copies this codRetencion's lines from RetencioncDetalle_ANU
            // back into RetencioncDetalle, then removes them from the archive. SELECT * again
            // relies on both tables having matching column order.
            string SQL = "INSERT RetencioncDetalle   SELECT * FROM RetencioncDetalle_ANU where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + " delete RetencioncDetalle_ANU where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString() + "";
            micon.ActualizarTabla(SQL);
        }
    }
}
