/*
 * Keeps one RetencionpDetalle row in memory and moves it to and from the database through SQL text
 * passed to a new DBDatos in each method. Lines are keyed by registro, codRetencion and
 * codempresa. Some queries also read other tables: Retencionp for the header status, and documcp
 * and tipodoccc for the document a line references. ReemplazarDetalles and
 * ReemplazarDetallesConTransaccion rewrite a whole set: they delete every line of the
 * codRetencion, then insert the given list renumbered from 1 through Agregar or
 * AgregarConTransaccion. The plain and Transaccion methods build identical statements and differ
 * only in the DBDatos method they call, so a column change must be made in both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DBAccess;


namespace Entidades
{
    public class RetencionpDetalle

    {

        //Privados
        private int pcodRetencion;
        private int pcodempresa;
        private string pnroretencion;
        private string ptipodoc;
        private int pnumero;
        private string pnrodoc;
        private string pcodconcepto;
        private double pmontoobjeto;
        private double pmontoretenido;
        private double pporcretenido;
        private double pporcimponible;
        private double pmontosustraendo;
        private double pmontototal;
        /// <summary>
        /// Line number inside the retention. ReemplazarDetalles and its Transaccion form reassign
        /// it from 1 on every rewrite.
        /// </summary>
        private int pregistro;
        private double pvalor;
        private string pretencion;

        //Publicos

        public int codRetencion { get { return pcodRetencion; } set { pcodRetencion = value; } }
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        public string nroretencion { get { return pnroretencion; } set { pnroretencion = value; } }
        public string tipodoc { get { return ptipodoc; } set { ptipodoc = value; } }
        public int numero { get { return pnumero; } set { pnumero = value; } }
        public string nrodoc { get { return pnrodoc; } set { pnrodoc = value; } }
        public string codconcepto { get { return pcodconcepto; } set { pcodconcepto = value; } }
        public double montoobjeto { get { return pmontoobjeto; } set { pmontoobjeto = value; } }
        public double montoretenido { get { return pmontoretenido; } set { pmontoretenido = value; } }
        public double porcretenido { get { return pporcretenido; } set { pporcretenido = value; } }
        public double porcimponible { get { return pporcimponible; } set { pporcimponible = value; } }
        public double montosustraendo { get { return pmontosustraendo; } set { pmontosustraendo = value; } }
        public double montototal { get { return pmontototal; } set { pmontototal = value; } }
        public int registro { get { return pregistro; } set { pregistro = value; } }
        public double valor { get { return pvalor; } set { pvalor = value; } }
        public string retencion { get { return pretencion; } set { pretencion = value; } }

       

        private static string Comillas(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        public RetencionpDetalle()
        {


        }

        /// <summary>
        /// Loads one line. Every field, the keys included, is read back from the row rather than
        /// taken from the arguments. codconcepto is assigned through its property, which stores
        /// into pcodconcepto. When RegistroTabla returns null, the numbers are reset to 0 and the
        /// strings to empty.
        /// </summary>
        public RetencionpDetalle(int registro,int codRetencion,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            DataRow row;
            row = datos.RegistroTabla("SELECT codRetencion,codempresa,nroretencion,tipodoc,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro,valor,retencion FROM RetencionpDetalle where registro=" + registro.ToString() + " and codRetencion=" + codRetencion.ToString()+ " and codempresa=" + codempresa.ToString());
            if (row != null)
            {

                this.pcodRetencion = Int32.Parse(row["codRetencion"].ToString());
                this.pcodempresa = Int32.Parse(row["codempresa"].ToString());
                this.pnroretencion =row["nroretencion"].ToString();
                this.ptipodoc =row["tipodoc"].ToString();
                this.pnumero = Int32.Parse(row["numero"].ToString());
                this.pnrodoc =row["nrodoc"].ToString();
                this.codconcepto =row["codconcepto"].ToString();
                this.pmontoobjeto =Double.Parse( row["montoobjeto"].ToString());
                this.pmontoretenido =Double.Parse( row["montoretenido"].ToString());
                this.pporcretenido =Double.Parse( row["porcretenido"].ToString());
                this.pporcimponible =Double.Parse( row["porcimponible"].ToString());
                this.pmontosustraendo =Double.Parse( row["montosustraendo"].ToString());
                this.pmontototal =Double.Parse( row["montototal"].ToString());
                this.pregistro =Int32.Parse( row["registro"].ToString());
                this.pvalor =Double.Parse( row["valor"].ToString());
                this.pretencion =row["retencion"].ToString();

            }
            else
            {
                this.pcodRetencion = 0;
                this.pcodempresa = 0;
                this.pnroretencion = "";
                this.ptipodoc = "";
                this.pnumero = 0;
                this.pnrodoc = "";
                this.codconcepto = "";
                this.pmontoobjeto = 0;
                this.pmontoretenido = 0;
                this.pporcretenido = 0;
                this.pporcimponible = 0;
                this.pmontosustraendo = 0;
                this.pmontototal = 0;
                this.pregistro = 0;
                this.pvalor = 0;
                this.pretencion = "";
                

            }

        }

        public int CantReg(Int32 codRetencion,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            DataRow row;
            // The aggregate returns one row even when the retention has no lines, so the count is
            // read without a null check.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpDetalle where codRetencion=" + codRetencion.ToString()+ " and codempresa=" + codempresa.ToString());
            return Int32.Parse(row["cantreg"].ToString());
        }


        public DataTable ObtenerTodos(Int32 codRetencion,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // Returns the display columns of every line in registro order. valor and retencion are
            // not included.
            return datos.DatosTabla("SELECT  tipodoc,nroretencion,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,montosustraendo,montototal,registro,porcimponible FROM RetencionpDetalle where  codRetencion= " + codRetencion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        public DataTable ObtenerRetenFuente(Int32 codRetencion, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // Same columns as ObtenerTodos, but lines whose codconcepto is one of the three listed
            // codes are dropped. ObtenerTodosCompra flags the same three codes.
            return datos.DatosTabla("SELECT  tipodoc,nroretencion,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,montosustraendo,montototal,registro,porcimponible FROM RetencionpDetalle where  codRetencion= " + codRetencion.ToString() + "  and codempresa=" + codempresa.ToString() + " and RetencionpDetalle.codconcepto not in ('725','729','731') order by registro");
        }

        public DataTable ObtenerTodosCompra(Int32 codRetencion, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // Returns only codconcepto, the two amounts and registro, plus a tipo column. tipo is
            // 'i' for the three listed concept codes and '0' for any other, so a line with
            // codconcepto 725 gets 'i'.
            return datos.DatosTabla("SELECT  codconcepto,montoobjeto,montoretenido,registro,case when codconcepto in ('725','729','731') then 'i' else '0' end as'tipo' FROM RetencionpDetalle where  codRetencion= " + codRetencion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

        

        
        public DataTable ObtenerTodosPendientes(Int32 codRetencion,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            // Each line is filled in from the documcp row with the same tipodoc, numero and
            // codempresa: saldo, fecemis, fecvenc, and totalneto, which is returned as montototal
            // in place of the line's own montototal. Style 103 turns the two dates into dd/mm/yyyy
            // text. operacion comes from the first tipodoccc row whose coddoc equals the line's
            // tipodoc. A line with no matching document gets nulls in these columns.
            return datos.DatosTabla("SELECT codRetencion,registro,tipodoc,numero,nrodoc,'operacion'=(select top 1 tipodoccc.operacion from tipodoccc where tipodoccc.coddoc=d.tipodoc),'saldo'=(select top 1 saldo from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'montototal'=(select top 1 totalneto from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecemis'=(select top 1 convert(varchar,(CONVERT(date,fecemis,103)),103) from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa),'fecvenc'=(select top 1 convert(varchar,(CONVERT(date,fecvenc,103)),103) from documcp do where d.tipodoc=do.tipodoc and d.numero=do.numero and d.codempresa=do.codempresa) from RetencionpDetalle d where codRetencion= " + codRetencion.ToString() + "  and codempresa=" + codempresa.ToString() + " order by registro");
        }

       


        public Boolean ExisteReg(Int32 registro, String codRetencion,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            Int32 reg;
            DataRow row;
            // codRetencion arrives as text and is quoted through Comillas. The result is true when
            // at least one line has this key.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpDetalle where registro=" + registro.ToString() + " and codRetencion='" + Comillas(codRetencion) + "' and codempresa=" + codempresa.ToString());
            reg = Int32.Parse(row["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public Boolean ExisteDocumReg(String tipodoc, Int32 numero, Int32 codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            Int32 reg;
            DataRow row;
            // Counts lines within the company that reference this tipodoc and numero and belong to
            // a Retencionp header whose status is not 'ANU'. Lines under such headers are ignored,
            // so the method returns true only when a line under any other header references the
            // document.
            row = datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM RetencionpDetalle d, Retencionp r where d.tipodoc='" + Comillas(tipodoc) + "' and d.numero=" + numero.ToString()+ " and d.codempresa=" + codempresa.ToString() + " and d.codRetencion=r.codRetencion and d.codempresa=r.codempresa and  status<>'ANU'");
            reg = Int32.Parse(row["cantreg"].ToString());
            if (reg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public double montodoc(Int32 codRetencion, String tipodoc, Int32 numero,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            Double reg;
            DataRow row;
            // Sums montototal over the lines of this retention that reference the given document.
            // The inner isnull turns an empty sum into 0, and the outer one covers the subquery,
            // so a number always comes back. For example, lines of 100 and 50.5 give 150.5, and no
            // lines give 0.
            row = datos.RegistroTabla("select Isnull((select isnull(sum(montototal),0) as montototal FROM RetencionpDetalle where codRetencion=" + codRetencion.ToString() + " and tipodoc='" + Comillas(tipodoc) + "' and numero=" + numero.ToString()+ " and codempresa=" + codempresa.ToString() + "),0) as montototal"); 
            reg = Double.Parse(row["montototal"].ToString());
            return reg;
        }
        /// <summary>
        /// Inserts the line with the current field values. valor and retencion are written here
        /// and the loading constructor reads them back. pnroretencion and pretencion
        /// call Replace directly, so a null value throws instead of being stored as an empty
        /// string.
        /// </summary>
        public void Agregar()
        {
            // registro 
            DBDatos datos;
            datos = new DBDatos();
            String sentencia;
            // Amounts are written with a point as decimal separator: a value that ToString renders
            // as 0,12 under a comma culture reaches SQL as 0.12.
            sentencia = "insert into RetencionpDetalle(codRetencion,codempresa,nroretencion,tipodoc,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro,valor,retencion) values(" +
           pcodRetencion.ToString() + "," +
           pcodempresa.ToString() + ",'" +
           pnroretencion.Replace("'", "''") + "','" +
           Comillas(ptipodoc) + "'," +
           pnumero.ToString() + ",'" +
           Comillas(pnrodoc) + "','" +
           Comillas(pcodconcepto) + "'," +
           pmontoobjeto.ToString().Replace(",", ".") + "," +
           pmontoretenido.ToString().Replace(",", ".") + "," +
           pporcretenido.ToString().Replace(",", ".") + "," +
           pporcimponible.ToString().Replace(",", ".") + "," +
           pmontosustraendo.ToString().Replace(",", ".") + "," +
           pmontototal.ToString().Replace(",", ".") + "," +
           pregistro.ToString()+ "," +
           pvalor.ToString().Replace(",", ".") + ",'" +
           pretencion.Replace("'", "''")+ "'" +
           ")";

            datos.ActualizarTabla(sentencia);

        }
        public void Modificar()
        {
            DBDatos datos;
            datos = new DBDatos();
            String sentencia;
            // Rewrites every column of the line matched by codRetencion, registro and codempresa.
            // The key columns in SET receive the values they are matched on, so the key cannot
            // change here. As in Agregar, a null pnroretencion or pretencion throws before
            // anything is sent.
            sentencia = "update RetencionpDetalle set codRetencion=" + pcodRetencion.ToString() + ",codempresa=" + pcodempresa.ToString() + ",nroretencion='" + pnroretencion.Replace("'", "''") + "',tipodoc='" + Comillas(ptipodoc) + "',numero=" + pnumero.ToString() + ",nrodoc='" + Comillas(pnrodoc) + "',codconcepto='" + Comillas(pcodconcepto) + "',montoobjeto=" + pmontoobjeto.ToString().Replace(",", ".") + ",montoretenido=" + pmontoretenido.ToString().Replace(",", ".") + ",porcretenido=" + pporcretenido.ToString().Replace(",", ".") + ",porcimponible=" + pporcimponible.ToString().Replace(",", ".") + ",montosustraendo=" + pmontosustraendo.ToString().Replace(",", ".") + ",montototal=" + pmontototal.ToString().Replace(",", ".") + ",registro=" + pregistro.ToString() + ",valor=" + pvalor.ToString().Replace(",", ".") +",retencion='"+ pretencion.Replace("'", "''") + "' where codRetencion=" + pcodRetencion.ToString() + " and registro=" + pregistro.ToString() + " and codempresa=" + codempresa.ToString();

            datos.ActualizarTabla(sentencia);
        }
        public void Eliminar(Int32 codRetencion,int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            String sentencia;
            // Deletes every line of the retention for the company. ReemplazarDetalles depends on
            // this clearing the whole set before it renumbers.
            sentencia = "Delete RetencionpDetalle where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString();
            datos.ActualizarTabla(sentencia);
        }

        /// <summary>
        /// The instance this runs on only supplies the delete, and its own fields are not used.
        /// Each list item is changed in place: its codRetencion, codempresa and registro are
        /// overwritten before its Agregar runs. A null list and an empty list both end with the old
        /// lines deleted and none added.
        /// </summary>
        public void ReemplazarDetalles(int codRetencion, int codempresa, List<RetencionpDetalle> nuevosDetalles)
        {
            // 1. Eliminar detalles anteriores
            this.Eliminar(codRetencion, codempresa);

            // 2. Si no hay nuevos detalles, no hacer nada
            if (nuevosDetalles == null)
                return;

            // 3. Insertar los nuevos con registro autoincremental
            int registro = 1;
            foreach (var detalle in nuevosDetalles)
            {
                // A null entry is skipped without consuming a number. For the list a, null, b, a
                // gets registro 1 and b gets 2.
                if (detalle != null)
                {
                    detalle.codRetencion = codRetencion;
                    detalle.codempresa = codempresa;
                    detalle.registro = registro++;
                    detalle.Agregar();
                }
            }
        }


        /// <summary>
        /// Builds the same insert text as Agregar, with the same null rule on pnroretencion and
        /// pretencion. It differs only in passing the text to ActualizarTablaTransaccion.
        /// </summary>
        public void AgregarConTransaccion()
        {
            // registro 
            DBDatos datos;
            datos = new DBDatos();
            String sentencia;
            sentencia = "insert into RetencionpDetalle(codRetencion,codempresa,nroretencion,tipodoc,numero,nrodoc,codconcepto,montoobjeto,montoretenido,porcretenido,porcimponible,montosustraendo,montototal,registro,valor,retencion) values(" +
           pcodRetencion.ToString() + "," +
           pcodempresa.ToString() + ",'" +
           pnroretencion.Replace("'", "''") + "','" +
           Comillas(ptipodoc) + "'," +
           pnumero.ToString() + ",'" +
           Comillas(pnrodoc) + "','" +
           Comillas(pcodconcepto) + "'," +
           pmontoobjeto.ToString().Replace(",", ".") + "," +
           pmontoretenido.ToString().Replace(",", ".") + "," +
           pporcretenido.ToString().Replace(",", ".") + "," +
           pporcimponible.ToString().Replace(",", ".") + "," +
           pmontosustraendo.ToString().Replace(",", ".") + "," +
           pmontototal.ToString().Replace(",", ".") + "," +
           pregistro.ToString() + "," +
           pvalor.ToString().Replace(",", ".") + ",'" +
           pretencion.Replace("'", "''") + "'" +
           ")";

            datos.ActualizarTablaTransaccion(sentencia);

        }
        public void EliminarConTransaccion(Int32 codRetencion, int codempresa)
        {
            DBDatos datos;
            datos = new DBDatos();
            String sentencia;
            sentencia = "Delete RetencionpDetalle where codRetencion=" + codRetencion.ToString() + " and codempresa=" + codempresa.ToString();
            // Same delete as Eliminar, sent through ActualizarTablaTransaccion instead of
            // ActualizarTabla.
            datos.ActualizarTablaTransaccion(sentencia);
        }

        /// <summary>
        /// Same delete-and-renumber flow as ReemplazarDetalles, with the delete and each insert
        /// routed through the Transaccion variants. Mixing the two families would send the delete
        /// and the inserts through different DBDatos methods.
        /// </summary>
        public void ReemplazarDetallesConTransaccion(int codRetencion, int codempresa, List<RetencionpDetalle> nuevosDetalles)
        {
            // 1. Eliminar detalles anteriores
            this.EliminarConTransaccion(codRetencion, codempresa);

            // 2. Si no hay nuevos detalles, no hacer nada
            if (nuevosDetalles == null)
                return;

            // 3. Insertar los nuevos con registro autoincremental
            int registro = 1;
            foreach (var detalle in nuevosDetalles)
            {
                if (detalle != null)
                {
                    detalle.codRetencion = codRetencion;
                    detalle.codempresa = codempresa;
                    detalle.registro = registro++;
                    detalle.AgregarConTransaccion();
                }
            }
        }

    }

}
