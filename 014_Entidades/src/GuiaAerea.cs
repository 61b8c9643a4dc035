/*
 * Represents one air waybill row of GuiaAerea for a company, with a private field for each column.
 * The constructor loads a row by its combined "airline-guide" text. Agregar and Modificar write
 * the current field values back. The remaining methods run selects or stored procedures and return
 * DataTables for grids and combo boxes. Every call builds its SQL as text and runs it on a new
 * DBDatos: RegistroTabla for one row, DatosTabla for tables and ActualizarTabla for writes. Text
 * is quoted with single quotes doubled, decimals are written with a period and dates as yyyyMMdd.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class GuiaAerea
    {
        private int pcodigo;
        private string pcodaerolinea;
        private string pcodguia;
        private string ptipo;
        private int pcodempresa;
        private int pimportacion;
        /// <summary>
        /// Pound figures. ObtenerTodos labels lbtotal as 'Libras Totales' and lbpendientes as
        /// 'Libras por Facturar'.
        /// </summary>
        private double plbtotal;
        private double plbpendientes;
        private double pgastos;
        private double pingresos;
        /// <summary>
        /// When the column is NULL or no row was found, the date fields hold 1901-01-01.
        /// </summary>
        private DateTime pemision;
        private DateTime pfinal;
        private string pinvoice;
        private string pdestino;
        private DateTime pfechainvoice;

        public int codigo { get => pcodigo; set => pcodigo = value; }
        public string codaerolinea { get => pcodaerolinea; set => pcodaerolinea = value; }
        public string codguia { get => pcodguia; set => pcodguia = value; }
        public string tipo { get => ptipo; set => ptipo = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public int importacion { get => pimportacion; set => pimportacion = value; }
        public double lbtotal { get => plbtotal; set => plbtotal = value; }
        public double lbpendientes { get => plbpendientes; set => plbpendientes = value; }
        public double gastos { get => pgastos; set => pgastos = value; }
        public double ingresos { get => pingresos; set => pingresos = value; }
        public DateTime emision { get => pemision; set => pemision = value; }
        public DateTime final { get => pfinal; set => pfinal = value; }
        public string invoice { get => pinvoice; set => pinvoice = value; }
        public string destino { get => pdestino; set => pdestino = value; }
        public DateTime fechainvoice { get => pfechainvoice; set => pfechainvoice = value; }

        public GuiaAerea() { }

        /// <summary>
        /// Matches on the concatenated text, so guia "123-4567" finds codaerolinea "123" with
        /// codguia "4567" for that company.
        /// </summary>
        public GuiaAerea(string guia, int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            DataRow r = objDBDatos.RegistroTabla("SELECT codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes,gastos,ingresos,emision,final,invoice,fechainvoice,tipo,destino,importacion FROM GuiaAerea WHERE codaerolinea+'-'+ codguia='" + guia?.Replace("'", "''") + "' AND codempresa=" + codempresa.ToString());
            // When no row matches, every field is reset to 0, "" or 1901-01-01, so codigo stays 0.
            if (r != null)
            {
                pcodigo = Convert.ToInt32(r["codigo"]);
                pcodaerolinea = r["codaerolinea"].ToString();
                pcodguia = r["codguia"].ToString();
                ptipo = r["tipo"].ToString();
                pcodempresa = Convert.ToInt32(r["codempresa"]);
                pimportacion = Convert.ToInt32(r["importacion"]);
                plbtotal = Convert.ToDouble(r["lbtotal"]);
                plbpendientes = Convert.ToDouble(r["lbpendientes"]);
                pgastos = Convert.ToDouble(r["gastos"]);
                pingresos = Convert.ToDouble(r["ingresos"]);
                // A NULL column converts to "" through ToString, and that case is mapped to the
                // 1901-01-01 placeholder date instead of failing in Convert.ToDateTime.
                pemision = r["emision"].ToString()=="" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(r["emision"]);
                pfinal = r["final"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(r["final"]);
                pinvoice = r["invoice"].ToString();
                pdestino = r["destino"].ToString();
                pfechainvoice = r["fechainvoice"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(r["fechainvoice"]);
            }
            else
            {
                pcodigo   = 0;
                pcodaerolinea = "";
                pcodguia = "";
                ptipo = "";
                pcodempresa = 0;
                pimportacion = 0;
                plbtotal = 0;
                plbpendientes = 0;
                pgastos = 0;
                pingresos = 0;
                pemision= Convert.ToDateTime("1901-01-01");
                pfinal= Convert.ToDateTime("1901-01-01");
                pinvoice = "";
                pdestino = "";
                pfechainvoice = Convert.ToDateTime("1901-01-01");
        }
        }

        public int CantReg(int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            // COUNT(*) always returns one row, giving 0 for a company with no guides.
            DataRow r = objDBDatos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaAerea WHERE codempresa=" + codempresa.ToString());

            return Convert.ToInt32(r["cantreg"]);
        }

        public bool ExisteReg(int codigo, int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            DataRow r = objDBDatos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaAerea WHERE codigo=" + codigo.ToString() + " AND codempresa=" + codempresa.ToString());

            return Convert.ToInt32(r["cantreg"]) > 0 ? true : false;
        }

        public DataTable ConsultaGuia(string guia, int codempresa)
        {
            DBDatos objDBDatos = new DBAccess.DBDatos();
            // Passes the guide text and the company to spConsultaGuiaAerea and returns whatever
            // table it produces.
            return objDBDatos.DatosTabla("exec spConsultaGuiaAerea '" + guia?.Replace("'", "''") +"', " + codempresa.ToString());
        }


        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            // Tipo 'I' displays as Iata and any other value as Courrier. The newest emission comes
            // first, with ties broken by codigo descending.
            return objDBDatos.DatosTabla("SELECT Codigo,codaerolinea+'-'+codguia as Guia,lbtotal as 'Libras Totales',lbpendientes as 'Libras por Facturar',Gastos,Ingresos,Emision,Final,Invoice,fechainvoice as 'Fecha Invoice',codaerolinea,case when tipo='I' then 'Iata' else 'Courrier' end as 'Tipo Guía',destino FROM GuiaAerea WHERE codempresa=" + codempresa.ToString() + " ORDER BY emision DESC, codigo DESC");
        }

        public DataTable ObtenerTodosPendientes(int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            // Keeps only guides where lbTotal is greater than lbpendientes, newest first.
            return objDBDatos.DatosTabla("SELECT Codigo,codaerolinea+'-'+codguia as Guia,lbtotal as 'Libras Totales',lbpendientes as 'Libras por Facturar',Gastos,Ingresos,destino FROM GuiaAerea WHERE codempresa=" + codempresa.ToString() + " and lbTotal>lbpendientes ORDER BY emision DESC, codigo DESC");
        }

        public DataTable ObtenerAereoLineas(int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            // Airlines are Auxiliar rows with tipo1 'aer'. Their descripcion is returned as
            // Codigo, which is the value stored in codaerolinea.
            return objDBDatos.DatosTabla("select descripcion as Codigo,Nombre from Auxiliar where tipo1='aer' and codempresa=" + codempresa.ToString() + " order by descripcion DESC");
        }

        public DataTable LibrasPorGuias(int mes,int year, int codempresa, string estado)
        {
            DBDatos objDBDatos = new DBDatos();

            // Returns a single cell with the lbtotal sum for the given emission month (1–12), year
            // and estado. SQL SUM yields NULL when no row matches.
            return objDBDatos.DatosTabla("select sum(lbtotal) from GuiaAerea where month(emision)="+mes+" and year(emision)="+year+" and codempresa="+codempresa+" and estado='"+estado?.Replace("'", "''")+"'");
        }
        public DataTable Cbo(int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            // Codigo is "airline-guide". Nombre appends the first matching airline name from
            // Auxiliar, or nothing when none exists. Estado FIN shows Cerrada, PEN shows En
            // proceso and anything else Iniciada, and FIN guides are left out. estado is not among
            // the columns Agregar or Modificar write.
            return objDBDatos.DatosTabla("select codaerolinea+'-'+codguia as Codigo, codaerolinea+'-'+codguia + ' ' + isnull((select top 1 nombre from auxiliar where codempresa=GuiaAerea.codempresa and descripcion=GuiaAerea.codaerolinea and tipo1='AER'),'') as Nombre, " +
                                         " (case when estado='FIN' then 'Cerrada' when estado='PEN' then 'En proceso' else 'Iniciada' end) as Estado,destino " +
                                         " from GuiaAerea where codempresa=" + codempresa.ToString()+" and estado<>'FIN'");
        }
        public DataTable CboTodas(int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();

            // Same lookup as Cbo, but it includes closed guides and omits destino.
            return objDBDatos.DatosTabla("select codaerolinea+'-'+codguia as Codigo, codaerolinea+'-'+codguia + ' ' + isnull((select top 1 nombre from auxiliar where codempresa=GuiaAerea.codempresa and descripcion=GuiaAerea.codaerolinea and tipo1='AER'),'') as Nombre, " +
                                         " (case when estado='FIN' then 'Cerrada' when estado='PEN' then 'En proceso' else 'Iniciada' end) as Estado " +
                                         " from GuiaAerea where codempresa=" + codempresa.ToString()+" ");
        }

        public void Agregar()
        {
            DBDatos objDBDatos = new DBDatos();
            // The new codigo is computed in SQL as the company's highest codigo plus one, or 1 for
            // its first guide. The generated value is not read back into pcodigo.
            string sql = "INSERT INTO GuiaAerea(codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes,gastos,ingresos,emision,final,invoice,fechainvoice,tipo,destino,importacion) " +
               "VALUES (isnull((select max(codigo) from GuiaAerea where codempresa=" + pcodempresa.ToString() + "),0)+1," +
               "'" + pcodaerolinea?.Replace("'", "''") + "'," +
               "'" + pcodguia?.Replace("'", "''") + "'," +
               pcodempresa.ToString() + "," +
               plbtotal.ToString().Replace(",", ".") + "," +
               plbpendientes.ToString().Replace(",", ".") + "," +
               pgastos.ToString().Replace(",", ".") + "," +
               pingresos.ToString().Replace(",", ".") + "," +
               "'" + pemision.ToString("yyyyMMdd") + "'," +
               "'" + pfinal.ToString("yyyyMMdd") + "'," +
               "'" + pinvoice?.Replace("'", "''") + "'," +
               "'" + pfechainvoice.ToString("yyyyMMdd") + "'," +
               "'" + ptipo?.Replace("'", "''") + "','"+pdestino?.Replace("'", "''")+"'," + pimportacion.ToString() +")";



            objDBDatos.ActualizarTabla(sql);
        }


        public void Modificar()
        {
            DBDatos objDBDatos = new DBDatos();
            // Overwrites every column except codigo and codempresa, which identify the row. Load
            // or set all fields first, or blank values are written back.
            string sql = "UPDATE GuiaAerea SET " +
                "codaerolinea='" + pcodaerolinea?.Replace("'", "''") + "'," +
                "codguia='" + pcodguia?.Replace("'", "''") + "'," +
                "lbtotal=" + plbtotal.ToString().Replace(",", ".") + "," +
                "lbpendientes=" +  plbpendientes.ToString().Replace(",", ".") + "," +
                "gastos=" +  pgastos.ToString().Replace(",", ".") + "," +
                "ingresos=" +  pingresos.ToString().Replace(",", ".") + "," +
                "emision='" + pemision.ToString("yyyyMMdd") + "'," +
                "final='" + pfinal.ToString("yyyyMMdd") + "'," +
                "invoice='" + pinvoice?.Replace("'", "''") + "'," +
                "tipo='"+ptipo?.Replace("'", "''")+"',"+
                "destino='"+pdestino?.Replace("'", "''")+"',"+
                "fechainvoice='" + pfechainvoice.ToString("yyyyMMdd") + "' "+
               " ,  importacion=" + importacion.ToString() +
                "WHERE codigo=" + pcodigo.ToString() + " AND codempresa=" + pcodempresa.ToString();



            objDBDatos.ActualizarTabla(sql);
        }

        public void Eliminar(int codigo, int codempresa)
        {
            DBDatos objDBDatos = new DBDatos();
            // Deletes by the numeric codigo, not by airline and guide.
            string sql = "DELETE GuiaAerea WHERE codigo=" + codigo.ToString() + " AND codempresa=" + codempresa.ToString();

            objDBDatos.ActualizarTabla(sql);
        }

        public DataTable BuscarPorAerolineaYGuia(int codempresa, string codaerolinea, string codguia)
        {
            DBDatos objDBDatos = new DBDatos();
            // Matches airline and guide as separate columns, unlike the constructor's combined
            // text. It returns every match without tipo, destino or importacion.
            string sql = "SELECT codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes,gastos,ingresos,emision,final,invoice,fechainvoice " +
                         "FROM GuiaAerea " +
                         "WHERE codempresa=" + codempresa + " " +
                         "AND codaerolinea='" + codaerolinea?.Replace("'", "''") + "' " +
                         "AND codguia='" + codguia?.Replace("'", "''") + "'";

            return objDBDatos.DatosTabla(sql);
        }

    }

}
