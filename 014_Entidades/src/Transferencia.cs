/*
 * Maps one row of the Transferencia table, keyed by codtransferencia and codempresa, between the
 * database and an object. The (int, int) constructor fills the fields from the row, and Agregar,
 * Modificar and Update write them back with concatenated SQL. Listing, paging and search methods
 * return DataTables for a company, while annulment, processing and confirmation are handed to
 * stored procedures. ConfirmarTransferenciaDet differs from the rest: it sends typed SqlParameters
 * and packs the received-item details into a table-valued parameter.
 */
using System;
using System.Linq;

using DBAccess;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    public class Transferencia
    {

        private int pcodtransferencia;
        private DateTime pfecemis;
        private String pdescripcion;
        private int pcodempresa;
        private String pcodalmacenorigen;
        private String pcodalmacendestino;
        /// <summary>
        /// Status code. The listings translate CON, PEN and ANU into readable names and show any
        /// other value as empty.
        /// </summary>
        private String pstatus;
        private String pcodop;
        

        public int codtransferencia
        {
            get { return pcodtransferencia; }
            set { pcodtransferencia = value; }
        }

        public DateTime fecemis
        {
            get { return pfecemis; }
            set { pfecemis = value; }
        }

        public String descripcion
        {
            get { return pdescripcion; }
            set { pdescripcion = value; }
        }

        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public String codalmacenorigen
        {
            get { return pcodalmacenorigen; }
            set { pcodalmacenorigen = value; }
        }

        public String codalmacendestino
        {
            get { return pcodalmacendestino; }
            set { pcodalmacendestino = value; }
        }

        public String status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }

        public String codop
        {
            get { return pcodop; }
            set { pcodop = value; }
        }

        

        public Transferencia() { }

        /// <summary>
        /// Loads the matching record. When none exists, every text field is empty, the numbers are
        /// zero and the date is a fixed literal, so a miss shows as codtransferencia 0.
        /// </summary>
        public Transferencia(int codtransferencia, int codempresa) {

            DBDatos mydatos = new DBDatos();
            DataRow myrow = mydatos.RegistroTabla("SELECT codtransferencia,fecemis,descripcion,codempresa,codalmacenorigen,codalmacendestino,status,codop from Transferencia " +
                " where codtransferencia=" + codtransferencia + " and codempresa=" + codempresa);

            if (myrow != null) {
                
                this.pcodtransferencia = int.Parse(myrow["codtransferencia"].ToString());
                // ToString of a database NULL is empty, so NULL dates take the fixed date instead
                // of failing in Convert.ToDateTime.
                if (myrow["fecemis"].ToString().Equals(""))
                    this.pfecemis = Convert.ToDateTime("01/01/1901");
                else
                    this.pfecemis = Convert.ToDateTime(myrow["fecemis"].ToString());
                this.pdescripcion = myrow["descripcion"].ToString();
                this.pcodempresa = int.Parse(myrow["codempresa"].ToString());
                this.pcodalmacenorigen = myrow["codalmacenorigen"].ToString();
                this.pcodalmacendestino = myrow["codalmacendestino"].ToString();
                this.pstatus = myrow["status"].ToString();
                this.pcodop = myrow["codop"].ToString();
                
            }else {
                
                this.pcodtransferencia = 0;
                this.pfecemis = Convert.ToDateTime("01/01/1901");
                this.pdescripcion = "";
                this.pcodempresa = 0;
                this.pcodalmacenorigen = "";
                this.pcodalmacendestino = "";
                this.pstatus = "";
                this.pcodop = "";
                
            }        
        }

        /// <summary>
        /// Doubles single quotes for use inside a T-SQL literal and maps null to an empty string;
        /// for example a'b becomes a''b.
        /// </summary>
        private static string Escapar(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        public int CantReg(int codempresa){
            
            DBDatos mydatos = new DBDatos();
            return int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Transferencia where codempresa="+codempresa)["cantreg"].ToString());
        }

        public DataTable Top1(int codtransfer,int codempresa){

            DBDatos mydatos = new DBDatos();
            // Returns at most one row. Guia is the codremision of a DetalleRemision whose
            // tipoorigen is 'T' and whose nroorigen equals this transfer, or 0 when no such detail
            // exists.
            return mydatos.DatosTabla("SELECT top 1 codtransferencia,fecemis,descripcion,codalmacenorigen,codalmacendestino,[status]," +
                " isnull((select codremision from DetalleRemision where tipoorigen='T' and nroorigen=codTransferencia),0) as Guia" +
                " from Transferencia where " +
                " codempresa=" + codempresa + " and codtransferencia="+codtransfer+
                " order by codtransferencia desc");
        }

        public DataTable ObtenerTodosCriterio2(int codempresa) {
            DBDatos mydatos = new DBDatos();
            // Lists the 200 newest transfers with their origin and destination names looked up per
            // company in Almacen, and the status mapped to CONFIRMADA, PENDIENTE or ANULADA. The
            // Fecha column comes from fechainc, not fecemis.
            return mydatos.DatosTabla("select top 200 codTransferencia,fechainc AS Fecha,(select top 1 nombre from Almacen where codempresa=Transferencia.codempresa and codalmacen=Transferencia.codalmacenorigen) as Origen, (select top 1 nombre from Almacen where codempresa = Transferencia.codempresa and codalmacen = Transferencia.codalmacendestino) as Destino,case when [status] = 'CON' then 'CONFIRMADA' WHEN [status] = 'PEN' then 'PENDIENTE' WHEN [status] = 'ANU' then 'ANULADA' ELSE '' END AS Estado from Transferencia " +
                " Where codempresa=" + codempresa + " order by codTransferencia desc");
        }
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina,int inicio) {
            DBDatos mydatos = new DBDatos();
            return mydatos.DatosTabla("exec spTransferenciapaginado  " + codempresa);
        }
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            totalpaginas = 0;
            DBDatos mydatos = new DBDatos();
            // Ceiling division on the server: 25 rows at 10 per page give (25-1)/10 + 1 = 3 pages,
            // and zero rows give 1 because -1/10 truncates to 0. strsql sits right before
            // codempresa, so it must be empty or end in a connector such as "and ".
            DataRow myrow = mydatos.RegistroTabla("select  (isnull(count(*),0)-1)/" + registrospagina + " + 1 as totalpaginas " +
                " FROM Transferencia where " + strsql + " codempresa=" + codempresa);
            totalpaginas = int.Parse(myrow["totalpaginas"].ToString());

            // strsql2 is passed as a quoted argument to the search procedure. The page count above
            // matches the returned rows only if strsql2 selects the same records as strsql.
            return mydatos.DatosTabla("exec spTransferenciapaginadobusqueda '" + strsql2 + "', " + codempresa + "," + paginasolicitada + "," + registrospagina);
        }

        public bool ExisteReg(int codtransferencia,int codempresa) {

            DBDatos mydatos = new DBDatos();
            if (int.Parse(mydatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Transferencia where codtransferencia="+codtransferencia+" and codempresa=" + codempresa)["cantreg"].ToString()) > 0)
                return true;
            else
                return false;
        }

        public void Agregar() {
            DBDatos mydatos = new DBDatos();
            // fecemis is written as yyyyMMdd, which the server reads identically whatever its
            // language setting. descripcion is escaped with Replace directly, so it must hold a
            // non-null string first; the other text fields go through Escapar.
            string strsql = "insert into Transferencia(codtransferencia,fecemis,descripcion,codempresa,codalmacenorigen,codalmacendestino,[status],codop) " +
                "values (" +  pcodtransferencia + ",'" + pfecemis.ToString("yyyyMMdd") + "','" + pdescripcion.Replace("'", "''")  + "', " + pcodempresa + 
                ", '" + Escapar(pcodalmacenorigen) + "','" + Escapar(pcodalmacendestino) + "','" + Escapar(pstatus) + "','" + Escapar(pcodop) + "')";
            mydatos.ActualizarTabla(strsql);
        }

        public int ObtenerNumero(int codempresa) {
            DBDatos mydatos = new DBDatos();
            // The next number is the company's highest codtransferencia plus one, computed in a
            // single batch. With 57 as the highest it returns 58; with no transfers, isnull gives
            // 0, so it returns 1.
            return int.Parse(mydatos.RegistroTabla("declare @numero int=0 set @numero= isnull((select top 1 codtransferencia from Transferencia where codempresa= " + codempresa + "  order by codtransferencia desc),0) select @numero+1 ")[0].ToString());
           
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) {
            DBDatos mydatos = new DBDatos();
            // Lists up to 150 non-annulled transfers, newest first, whose number or fecemis
            // contains criterio. The date is formatted with style 103 (dd/mm/yyyy), so a fragment
            // of a day/month/year string matches. criterio must not be null because Replace is
            // called on it.
            return mydatos.DatosTabla("SELECT top 150  codTransferencia,fecemis,'Origen'=(select  nombre from almacen where codempresa=Transferencia.codempresa and codalmacen=Transferencia.codalmacenorigen) " +
                ",'Destino'=(select  nombre from almacen where codempresa=Transferencia.codempresa and codalmacen=Transferencia.codalmacendestino) " +
                ",case when [status]='CON' then 'CONFIRMADA' WHEN [status]='PEN' THEN 'PENDIENTE' WHEN [status]='ANU' THEN 'ANULADA' ELSE '' END AS 'Estado' "+
                " FROM Transferencia " +
                " where (status<>'ANU') and (codTransferencia like '%" + criterio.Replace("'", "''") + "%' or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) "
                + " and codempresa=" + codempresa + " order by codTransferencia desc");
        }

        public void ObtenerPosicion(int codtralado,int codempresa,int registrospagina,out int pagina,out int fila)
        {
            DBDatos mydatos = new DBDatos();
            // The procedure returns the page in column 0 and the row within it in column 1, for
            // the transfer and page size.
            DataRow myrow = mydatos.RegistroTabla("exec dbo.spTransferenciaUbicacionPaginado " + codempresa + "," + codtralado + "," + registrospagina);
            pagina = int.Parse(myrow[0].ToString());
            fila = int.Parse(myrow[1].ToString());
        }

        public void Modificar() {
            DBDatos mydatos = new DBDatos();
            // The WHERE clause reuses the pcodtransferencia and pcodempresa written in SET, so the
            // loaded record is updated in place and its key cannot change through this method.
            string strsql = "update Transferencia set codtransferencia=" + pcodtransferencia + ",fecemis='" + pfecemis.ToString("yyyyMMdd") + "'," +
                "descripcion='" + pdescripcion.Replace("'", "''") + "', codempresa=  " + pcodempresa + ",codalmacenorigen='" + Escapar(pcodalmacenorigen) + "'," +
                "codalmacendestino='" + Escapar(pcodalmacendestino) + "',[status]='" + Escapar(pstatus) + "',codop='"+ Escapar(pcodop) +"' " +
                " where codtransferencia='" + pcodtransferencia + "' and codempresa=" + pcodempresa;
            mydatos.ActualizarTabla(strsql);
        }

        public void Eliminar(int codtransferencia,int codempresa) {
            DBDatos mydatos = new DBDatos();
            string strsql = "Delete Transferencia where codtransferencia=" + codtransferencia + " and codempresa=" + codempresa;
            mydatos.ActualizarTabla(strsql);
        }

        public void AnularTransferencia(int codtransferencia,int codempresa) {
            DBDatos mydatos = new DBDatos();
            // The annulment work happens inside the procedure. RegistroTabla only runs it, and any
            // returned row is discarded.
            mydatos.RegistroTabla("exec dbo.spAnularTransferencia " + codtransferencia + ", " + codempresa + " ");
        }
        

        public void Update(String status, int codtransferencia, int codempresa) {
            DBDatos mydatos = new DBDatos();
            // Changes only the status column of one transfer and leaves the other stored fields as
            // they are.
            string strsql = "update Transferencia set [status]='" + Escapar(status) + "' where codtransferencia='" + codtransferencia + "' and codempresa=" + codempresa;
            mydatos.ActualizarTabla(strsql);
        }
        public DataTable TransferenciaAutomatica(String bodgaori,string bodegades, int codempresa, int dias)
        {
            DBDatos mydatos = new DBDatos();
            // Both warehouse codes are escaped, and dias goes to the procedure as an integer. The
            // procedure's result comes back as a table.
            return mydatos.DatosTabla("exec dbo.spTransferenciaAutomatica '" + Escapar(bodgaori) + "', '" + Escapar(bodegades) + "', " + codempresa + ", " + dias + " ");
        }

        public void ProcesarTransferencia(int codtransferencia, int codempresa)
        {
            DBDatos mydatos = new DBDatos();
            // Argument order here is company first, then transfer, the reverse of
            // AnularTransferencia, which sends the transfer first.
            mydatos.RegistroTabla("exec dbo.spAutorizacionTransferencia " + codempresa + "," + codtransferencia);
        }
        public DataTable ConfirmarTransferenciaDet(int codempresa, int codtransferencia, DataTable detalles, string usuario, string pc)
        {
            // Builds the table-valued argument. A DataTable passed as a structured parameter is
            // matched to the server table type by column position, so this column order matters.
            var dt = new DataTable();
            dt.Columns.Add("registro", typeof(int));
            dt.Columns.Add("cantidad_recibida", typeof(decimal));
            dt.Columns.Add("recibido", typeof(bool));
            dt.Columns.Add("observacion", typeof(string));

            foreach (DataRow r in detalles.Rows)
            {
                // registro and recibido must hold convertible values, because Convert throws on
                // DBNull for them.
                int registro = Convert.ToInt32(r["registro"]);
                bool recibido = Convert.ToBoolean(r["recibido"]);
                // A line that is not marked received is sent with quantity 0, whatever its
                // cantidad_recibida holds.
                decimal cantRec = recibido ? Convert.ToDecimal(r["cantidad_recibida"]) : 0;
                // observacion is optional in the incoming table; a missing column and a DBNull
                // value both become an empty string.
                string obs = r.Table.Columns.Contains("observacion") && r["observacion"] != DBNull.Value ? r["observacion"].ToString() : "";
                dt.Rows.Add(registro, cantRec, recibido, obs);
            }

            // These values travel as typed parameters. A null usuario or pc becomes an empty
            // string, and the detail table is declared as dbo.TipoConfirmacionTransferencia.
            var parametros = new SqlParameter[]
            {
                new SqlParameter("@codempresa", SqlDbType.Int){ Value = codempresa },
                new SqlParameter("@codtransferencia", SqlDbType.Int){ Value = codtransferencia },
                new SqlParameter("@detalles", SqlDbType.Structured){ TypeName = "dbo.TipoConfirmacionTransferencia", Value = dt },
                new SqlParameter("@usuario", SqlDbType.VarChar, 50){ Value = usuario ?? "" },
                new SqlParameter("@pc", SqlDbType.VarChar, 50){ Value = pc ?? "" },
            };

            DBDatos mydatos = new DBDatos();
            // Returns the table the procedure produces for the confirmation.
            return mydatos.EjecutarSPTabla("dbo.spAutorizacionTransferenciaDet", parametros);
        }
    }
}
