/*
 * Maps rows of the RetencionpDetalleTemp table to an object and runs every read and write against
 * that table through a new DBDatos created inside each method. The three-argument constructor
 * loads one row into the private fields; Agregar and Modificar later turn those fields back into
 * INSERT or UPDATE text. SQL is built by concatenation: integers go in as they are, strings have
 * single quotes doubled and null turned into an empty string, and doubles have commas swapped for
 * dots. The query methods return DataTables ordered by registro, or counts and sums read from a
 * single-row result.
 */
using DBAccess;
using System;
using System.Linq;
using System.Data;




namespace Entidades
{
    /// <summary>
    /// One instance holds one detail line; registro, codRetencion and codempresa together are the
    /// key used by the loading constructor and by Modificar.
    /// </summary>
    public class RetencionpDetalleTemp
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

        private string pnroretencion;

        public string nroretencion
        {
            get { return pnroretencion; }
            set { pnroretencion = value; }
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

        private string pnrodoc;

        public string nrodoc
        {
            get { return pnrodoc; }
            set { pnrodoc = value; }
        }

        /// <summary>
        /// ObtenerRetenFuente and ObtenerTodosCompra treat the codes '725', '729' and '731' apart
        /// from every other value.
        /// </summary>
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



        /// <summary>
        /// montodoc adds this column over all lines of one document within one retention.
        /// </summary>
        private double pmontototal;

        public double montototal
        {
            get { return pmontototal; }
            set { pmontototal = value; }
        }

        /// <summary>
        /// Line number within a retention; every list query sorts by it.
        /// </summary>
        private int pregistro;

        public int registro
        {
            get { return pregistro; }
            set { pregistro = value; }
        }

        /// <summary>
        /// valor and retencion are read by the constructor and written by Agregar and Modificar,
        /// but none of the DataTable queries return them.
        /// </summary>
        private double pvalor;
        public double valor
        {
            get { return pvalor; }
            set { pvalor = value; }
        }


        private string pretencion;
        public string retencion
        {
            get { return pretencion; }
            set { pretencion = value; }
        }




        //Metodos
        //constructores
        public RetencionpDetalleTemp()
        {

        }

        /// <summary>
        /// Loads the row matching all three keys; the arguments are ints, so they go into the WHERE
        /// text unquoted.
        /// </summary>
        public RetencionpDetalleTemp(int registro, int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            DataRow registros = _base.RegistroTabla("SELECT codRetencion,codempresa,nroretencion,tipodoc,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro,valor,retencion FROM RetencionpDetalleTemp where registro=" + registro.ToString() + " and codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString());
            // RegistroTabla gives null when no row matches, which sends control to the reset
            // branch.
            if (registros != null)
            {
                //existe
                this.codRetencion = int.Parse(registros["codRetencion"].ToString());
                // Each column read with Parse must hold a value: a NULL becomes an empty string
                // through ToString, and Parse throws FormatException on it. double.Parse reads the
                // text with the current culture.
                this.codempresa = int.Parse(registros["codempresa"].ToString());
                nroretencion = registros["nroretencion"].ToString();
                tipodoc = registros["tipodoc"].ToString();
                numero = int.Parse(registros["numero"].ToString());
                nrodoc = registros["nrodoc"].ToString();
                codconcepto = registros["codconcepto"].ToString();
                montoobjeto = double.Parse(registros["montoobjeto"].ToString());
                montoretenido = double.Parse(registros["montoretenido"].ToString());
                porcretenido = double.Parse(registros["porcretenido"].ToString());
                porcimponible = double.Parse(registros["porcimponible"].ToString());
                montosustraendo = double.Parse(registros["montosustraendo"].ToString());
                montototal = double.Parse(registros["montototal"].ToString());
                this.registro = int.Parse(registros["registro"].ToString());
                valor = double.Parse(registros["valor"].ToString());
                retencion = registros["retencion"].ToString();

                //Fin
            }
            else
            {
                //no existe
                this.codRetencion = 0;
                // With no matching row, every property ends as 0 or an empty string rather than
                // keeping the constructor arguments.
                this.codempresa = 0;
                nroretencion = "";
                tipodoc = "";
                numero = 0;
                nrodoc = "";
                codconcepto = "";
                montoobjeto = 0;
                montoretenido = 0;
                porcretenido = 0;
                porcimponible = 0;
                montosustraendo = 0;
                montototal = 0;
                this.registro = 0;
                valor = 0;
                retencion = "";
                //fin

            }

        }



        //Otros
        public int CantReg(int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // count(*) always yields one row, so the indexer never sees a null DataRow; three
            // matching lines return 3, none returns 0.
            return int.Parse(_base.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpDetalleTemp where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString())["cantreg"].ToString());
        }


        public DataTable ObtenerTodos(int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // Leaves out valor and retencion; porcimponible comes last in the column order.
            return _base.DatosTabla("SELECT  tipodoc,nroretencion,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,montosustraendo,montototal,registro,porcimponible FROM RetencionpDetalleTemp where  codRetencion= " + codRetencion + "  and codempresa=" + codempresa + " order by registro");

        }

        public DataTable ObtenerRetenFuente(int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // Same columns as ObtenerTodos, without lines whose codconcepto is '725', '729' or
            // '731'.
            return _base.DatosTabla("SELECT  tipodoc,nroretencion,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,montosustraendo,montototal,registro,porcimponible FROM RetencionpDetalleTemp where  codRetencion= " + codRetencion + "  and codempresa=" + codempresa + " and RetencionpDetalleTemp.codconcepto not in ('725','729','731') order by registro");

        }

        public DataTable ObtenerTodosCompra(int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // The tipo column marks lines: codconcepto '729' gives 'i', a code such as '101' gives
            // '0'.
            return _base.DatosTabla("SELECT  codconcepto,montoobjeto,montoretenido,registro,case when codconcepto in ('725','729','731') then 'i' else '0' end as'tipo' FROM RetencionpDetalleTemp where  codRetencion= " + codRetencion + "  and codempresa=" + codempresa + " order by registro");
        }



        public DataTable ObtenerTodosPendientes(int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // For each detail line, correlated subqueries look up documcp by tipodoc, numero and
            // codempresa. Here montototal is the document's totalneto, not the detail column of
            // the same name. The two dates come back as dd/mm/yyyy text (style 103). If no
            // document or tipodoccc row matches, that column is NULL.
            return _base.DatosTabla("SELECT codRetencion,registro,tipodoc,numero,nrodoc,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),'saldo'=(select top 1 saldo from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'montototal'=(select top 1 totalneto from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecvenc'=(select top 1 convert(varchar,(CONVERT(date,fecvenc,103)),103) from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa) from RetencionpDetalleTemp d where codRetencion= " + codRetencion + "  and codempresa=" + codempresa + " order by registro");
        }


        /// <summary>
        /// Unlike the other methods, codRetencion arrives as a string, so it is quoted with its
        /// quotes doubled and null becomes ''.
        /// </summary>
        public bool ExisteReg(int registro, string codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // True as soon as one row matches the three keys.
            if (int.Parse(_base.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpDetalleTemp where registro=" + registro + " and codRetencion='" + (codRetencion ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }


        public bool ExisteDocumReg(string tipodoc, int numero, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // Joins each detail line to its Retencionp row on codRetencion and codempresa. Rows
            // with status 'ANU' are not counted. This is the only check here that spans all
            // retentions of the company.
            if (int.Parse(_base.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpDetalleTemp d, Retencionp r where d.tipodoc='" + (tipodoc ?? "").Replace("'", "''") + "' and d.numero=" + numero + " and d.codempresa=" + codempresa.ToString() + " and d.codRetencion=r.codRetencion and d.codempresa=r.codempresa and  status<>'ANU'")["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        public double montodoc(int codRetencion, string tipodoc, int numero, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // SUM over no rows is NULL; the inner isnull turns it into 0, and the outer select
            // makes sure there is one row to read. Lines of 100.5 and 50 return 150.5.
            return double.Parse(_base.RegistroTabla("select Isnull((select isnull(sum(montototal),0) as montototal FROM RetencionpDetalleTemp where codRetencion=" + codRetencion.ToString() + " and tipodoc='" + (tipodoc ?? "").Replace("'", "''") + "' and numero=" + numero + " and codempresa=" + codempresa.ToString() + "),0) as montototal")["montototal"].ToString());
        }

        public void Agregar()
        {
            DBDatos _base = new DBDatos();
            // Writes all sixteen columns from the fields. Under a culture that writes 12,5 for a
            // double, the Replace makes it 12.5, so the comma is not read as a separator between
            // values.
            string sql = "insert into RetencionpDetalleTemp(codRetencion,codempresa,nroretencion,tipodoc,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro,valor,retencion) values(" + pcodRetencion + "," + pcodempresa + ",'" + (pnroretencion ?? "").Replace("'", "''") + "','" + (ptipodoc ?? "").Replace("'", "''") + "'," + pnumero + ",'" + (pnrodoc ?? "").Replace("'", "''") + "','" + (pcodconcepto ?? "").Replace("'", "''") + "'," + pmontoobjeto.ToString().Replace(',', '.') + "," + pmontoretenido.ToString().Replace(',', '.') + "," + pporcretenido.ToString().Replace(',', '.') + "," + pporcimponible.ToString().Replace(',', '.') + "," + pmontosustraendo.ToString().Replace(',', '.') + "," + pmontototal.ToString().Replace(',', '.') + "," + pregistro + "," + pvalor.ToString().Replace(',', '.') + ",'" + (pretencion ?? "").Replace("'", "''") + "')";
            _base.ActualizarTabla(sql);
        }

        public void Modificar()
        {
            DBDatos _base = new DBDatos();
            // The WHERE clause takes codRetencion, registro and codempresa from the same fields
            // the SET clause writes. These fields must therefore already hold the key of an
            // existing row, and this statement cannot change a line's key. If no row has that key,
            // nothing is updated.
            string sql = "update RetencionpDetalleTemp set codRetencion=" + pcodRetencion + ",codempresa=" + pcodempresa + ",nroretencion='" + (pnroretencion ?? "").Replace("'", "''") + "',tipodoc='" + (ptipodoc ?? "").Replace("'", "''") + "',numero=" + pnumero + ",nrodoc='" + (pnrodoc ?? "").Replace("'", "''") + "',codconcepto='" + (pcodconcepto ?? "").Replace("'", "''") + "',montoobjeto=" + pmontoobjeto.ToString().Replace(',', '.') + ",montoretenido=" + pmontoretenido.ToString().Replace(',', '.') + ",porcretenido=" + pporcretenido.ToString().Replace(',', '.') + ",porcimponible=" + pporcimponible.ToString().Replace(',', '.') + ",montosustraendo=" + pmontosustraendo.ToString().Replace(',', '.') + ",montototal=" + pmontototal.ToString().Replace(',', '.') + ",registro=" + pregistro + ",valor=" + pvalor.ToString().Replace(',', '.') + ",retencion='" + (pretencion ?? "").Replace("'", "''") + "' where codRetencion=" + pcodRetencion + " and registro=" + pregistro + " and codempresa=" + codempresa;
            _base.ActualizarTabla(sql);
        }


        public void Eliminar(int codRetencion, int codempresa)
        {
            DBDatos _base = new DBDatos();
            // Removes every line of the retention for that company, whatever its registro.
            string sql = "Delete RetencionpDetalleTemp where codRetencion=" + codRetencion + " and codempresa=" + codempresa;
            _base.ActualizarTabla(sql);
        }

    }
}
