/*
 * Loads, lists, inserts, updates and deletes air waybill rows in the GuiaAerea table, always
 * scoped to one codempresa. Each method builds a SQL string and passes it to a new DBDatos:
 * RegistroTabla for single rows, DatosTabla for result tables and ActualizarTabla for writes. The
 * lookup constructor fills the private fields from one row. Agregar and Modificar write those same
 * fields back, so callers set the properties (or load them through the constructor) before calling
 * either. Text values get doubled single quotes, numbers get a dot decimal separator and dates are
 * written as yyyyMMdd literals.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class GuiaAerea
    {
        private int pcodigo;
        public int codigo { get { return pcodigo; } set { pcodigo = value; } }

        private string pcodaerolinea;
        public string codaerolinea { get { return pcodaerolinea; } set { pcodaerolinea = value; } }

        private string pcodguia;
        public string codguia { get { return pcodguia; } set { pcodguia = value; } }
        private string ptipo;
        public string tipo { get { return ptipo; } set { ptipo = value; } }
        private int pcodempresa;
        public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        private int pimportacion;
        public int importacion { get { return pimportacion; } set { pimportacion = value; } }

        private double plbtotal;
        public double lbtotal { get { return plbtotal; } set { plbtotal = value; } }

        private double plbpendientes;
        public double lbpendientes { get { return plbpendientes; } set { plbpendientes = value; } }

        private double pgastos;
        public double gastos { get { return pgastos; } set { pgastos = value; } }

        private double pingresos;
        public double ingresos { get { return pingresos; } set { pingresos = value; } }

        /// <summary>
        /// Date fields use 1901-01-01 as the "no date" value when loaded from a row with an empty
        /// column or when no row is found.
        /// </summary>
        private DateTime pemision;
        public DateTime emision { get { return pemision; } set { pemision = value; } }

        private DateTime pfinal;
        public DateTime final { get { return pfinal; } set { pfinal = value; } }

        private string pinvoice;
        public string invoice { get { return pinvoice; } set { pinvoice = value; } }

        private string pdestino;
        public string destino { get { return pdestino; } set { pdestino = value; } }

        private DateTime pfechainvoice;
        public DateTime fechainvoice { get { return pfechainvoice; } set { pfechainvoice = value; } }

        public GuiaAerea() { }

        /// <summary>
        /// Looks up one waybill by its codguia text within a company. If several rows match, which
        /// one is used depends on RegistroTabla. If none match, every field is reset to zero, an
        /// empty string or the 1901-01-01 date.
        /// </summary>
        public GuiaAerea(string guia, int codempresa)
        {
            DBDatos Datos = new DBDatos();

            // Single quotes in the guide number are doubled and null becomes an empty string. For
            // example, AB'1 is sent as 'AB''1'.
            DataRow rAerea = Datos.RegistroTabla("SELECT codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes,gastos,ingresos,emision,final,invoice,fechainvoice,tipo,destino,importacion FROM GuiaAerea WHERE codguia='" + (guia ?? "").Replace("'", "''") + "' AND codempresa=" + codempresa.ToString());
            if (rAerea != null)
            {
                pcodigo = Convert.ToInt32(rAerea["codigo"]);
                pcodaerolinea = rAerea["codaerolinea"].ToString();
                pcodguia = rAerea["codguia"].ToString();
                ptipo = rAerea["tipo"].ToString();
                pcodempresa = Convert.ToInt32(rAerea["codempresa"]);
                pimportacion = Convert.ToInt32(rAerea["importacion"]);
                plbtotal = Convert.ToDouble(rAerea["lbtotal"]);
                plbpendientes = Convert.ToDouble(rAerea["lbpendientes"]);
                pgastos = Convert.ToDouble(rAerea["gastos"]);
                pingresos = Convert.ToDouble(rAerea["ingresos"]);
                // A database NULL turns into an empty string through ToString, so a missing
                // emision date becomes 1901-01-01 instead of making Convert.ToDateTime fail. The
                // same check is used for final and fechainvoice.
                pemision = rAerea["emision"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(rAerea["emision"]);
                pfinal = rAerea["final"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(rAerea["final"]);
                pinvoice = rAerea["invoice"].ToString();
                pdestino = rAerea["destino"].ToString();
                pfechainvoice = rAerea["fechainvoice"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(rAerea["fechainvoice"]);
            }
            else
            {
                pcodigo = 0;
                pcodaerolinea = "";
                pcodguia = "";
                ptipo = "";
                pcodempresa = 0;
                pimportacion = 0;
                plbtotal = 0;
                plbpendientes = 0;
                pgastos = 0;
                pingresos = 0;
                pemision = Convert.ToDateTime("1901-01-01");
                pfinal = Convert.ToDateTime("1901-01-01");
                pinvoice = "";
                pdestino = "";
                pfechainvoice = Convert.ToDateTime("1901-01-01");
            }
        }

        /// <summary>
        /// Counts the company's waybills. COUNT(*) returns 0, not NULL, when there are no rows, so
        /// cantreg is always an integer.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos Datos = new DBDatos();

            DataRow rCant = Datos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaAerea WHERE codempresa=" + codempresa.ToString());
            return Convert.ToInt32(rCant["cantreg"]);
        }

        /// <summary>
        /// Reports whether the internal codigo exists for the company. It only checks that the
        /// count is greater than zero.
        /// </summary>
        public bool ExisteReg(int codigo, int codempresa)
        {
            DBDatos Datos = new DBDatos();

            DataRow rCant = Datos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaAerea WHERE codigo=" + codigo.ToString() + " AND codempresa=" + codempresa.ToString());
            return Convert.ToInt32(rCant["cantreg"]) > 0;
        }

        /// <summary>
        /// Hands the guide number and company to the spConsultaGuiaAerea stored procedure and
        /// returns whatever table it produces.
        /// </summary>
        public DataTable ConsultaGuia(string guia, int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataTable dt;
            dt = Datos.DatosTabla("exec spConsultaGuiaAerea '" + (guia ?? "").Replace("'", "''") + "', " + codempresa.ToString());
            return dt;
        }

        /// <summary>
        /// Returns display-ready rows with Spanish column captions. Guia joins airline and guide,
        /// for example 123 and 4567 give 123-4567. Tipo 'I' is shown as Iata and any other value as
        /// Courrier. Rows are ordered newest emission first, with codigo breaking ties.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("SELECT Codigo,codaerolinea+'-'+codguia as Guia,lbtotal as 'Libras Totales',lbpendientes as 'Libras por Facturar',Gastos,Ingresos,Emision,Final,Invoice,fechainvoice as 'Fecha Invoice',codaerolinea,case when tipo='I' then 'Iata' else 'Courrier' end as 'Tipo Guía',destino FROM GuiaAerea WHERE codempresa=" + codempresa.ToString() + " ORDER BY emision DESC, codigo DESC");

        }
        /// <summary>
        /// Same listing without the date and invoice columns, keeping only rows whose lbtotal is
        /// strictly greater than lbpendientes.
        /// </summary>
        public DataTable ObtenerTodosPendientes(int codempresa)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("SELECT Codigo,codaerolinea+'-'+codguia as Guia,lbtotal as 'Libras Totales',lbpendientes as 'Libras por Facturar',Gastos,Ingresos,destino FROM GuiaAerea WHERE codempresa=" + codempresa.ToString() + " and lbTotal>lbpendientes ORDER BY emision DESC, codigo DESC");

        }
        /// <summary>
        /// Reads the airline list from the Auxiliar table (tipo1 'aer'), exposing descripcion as
        /// Codigo so it matches codaerolinea values.
        /// </summary>
        public DataTable ObtenerAereoLineas(int codempresa)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("select descripcion as Codigo,Nombre from Auxiliar where tipo1='aer' and codempresa=" + codempresa.ToString() + " order by descripcion DESC");

        }

        /// <summary>
        /// Returns a one-row, one-column table holding the summed lbtotal for the month and year of
        /// emision. SQL SUM gives NULL, not 0, when no waybill matches.
        /// </summary>
        public DataTable LibrasPorGuias(int mes, int year, int codempresa)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("select sum(lbtotal) from GuiaAerea where month(emision)=" + mes.ToString() + " and year(emision)=" + year.ToString() + " and codempresa=" + codempresa.ToString() + " ");

        }

        /// <summary>
        /// Combo source: Codigo is airline-guide, and Nombre adds the first matching airline name
        /// from Auxiliar, or nothing if there is none. Rows with estado FIN are excluded. The
        /// remaining rows show PEN as En proceso and any other state as Iniciada.
        /// </summary>
        public DataTable Cbo(int codempresa)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("select codaerolinea+'-'+codguia as Codigo, codaerolinea+'-'+codguia + ' ' + isnull((select top 1 nombre from auxiliar where codempresa=GuiaAerea.codempresa and descripcion=GuiaAerea.codaerolinea and tipo1='AER'),'') as Nombre,  (case when estado='FIN' then 'Cerrada' when estado='PEN' then 'En proceso' else 'Iniciada' end) as Estado,destino  from GuiaAerea where codempresa=" + codempresa.ToString() + " and estado<>'FIN'");
        }

        /// <summary>
        /// Same as Cbo but keeps closed waybills, which show as Cerrada, and has no destino column.
        /// </summary>
        public DataTable CboTodas(int codempresa)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("select codaerolinea+'-'+codguia as Codigo, codaerolinea+'-'+codguia + ' ' + isnull((select top 1 nombre from auxiliar where codempresa=GuiaAerea.codempresa and descripcion=GuiaAerea.codaerolinea and tipo1='AER'),'') as Nombre,  (case when estado='FIN' then 'Cerrada' when estado='PEN' then 'En proceso' else 'Iniciada' end) as Estado from GuiaAerea where codempresa=" + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Inserts the current field values. The stored codigo is computed in SQL as the company's
        /// highest codigo plus one, for example 41 becomes 42, or 1 for a company with no rows. The
        /// pcodigo property is not used here and is not updated afterwards.
        /// </summary>
        public void Agregar()
        {
            DBDatos Datos = new DBDatos();

            // Replace(",", ".") keeps numbers valid SQL under cultures with a comma decimal
            // separator. For example, 12,5 is sent as 12.5.
            string cadena = "INSERT INTO GuiaAerea(codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes,gastos,ingresos,emision,final,invoice,fechainvoice,tipo,destino,importacion) VALUES (isnull((select max(codigo) from GuiaAerea where codempresa=" + pcodempresa.ToString() + "),0)+1,'" + (pcodaerolinea ?? "").Replace("'", "''") + "','" + (pcodguia ?? "").Replace("'", "''") + "'," + pcodempresa.ToString() + "," + plbtotal.ToString().Replace(",", ".") + "," + plbpendientes.ToString().Replace(",", ".") + "," + pgastos.ToString().Replace(",", ".") + "," + pingresos.ToString().Replace(",", ".") + ",'" + pemision.ToString("yyyyMMdd") + "','" + pfinal.ToString("yyyyMMdd") + "','" + (pinvoice ?? "").Replace("'", "''") + "','" + pfechainvoice.ToString("yyyyMMdd") + "','" + (ptipo ?? "").Replace("'", "''") + "','" + (pdestino ?? "").Replace("'", "''") + "'," + pimportacion.ToString() + ")";
            Datos.ActualizarTabla(cadena);
        }

        /// <summary>
        /// Updates the row identified by pcodigo and pcodempresa, so both must already hold the
        /// target row's keys. The company itself is not changed.
        /// </summary>
        public void Modificar()
        {
            DBDatos Datos = new DBDatos();

            string cadena = "UPDATE GuiaAerea SET codaerolinea='" + (pcodaerolinea ?? "").Replace("'", "''") + "',codguia='" + (pcodguia ?? "").Replace("'", "''") + "',lbtotal=" + plbtotal.ToString().Replace(",", ".") + ",lbpendientes=" + plbpendientes.ToString().Replace(",", ".") + ",gastos=" + pgastos.ToString().Replace(",", ".") + ",ingresos=" + pingresos.ToString().Replace(",", ".") + ",emision='" + pemision.ToString("yyyyMMdd") + "',final='" + pfinal.ToString("yyyyMMdd") + "',invoice='" + (pinvoice ?? "").Replace("'", "''") + "',tipo='" + (ptipo ?? "").Replace("'", "''") + "',destino='" + (pdestino ?? "").Replace("'", "''") + "',fechainvoice='" + pfechainvoice.ToString("yyyyMMdd") + "' ,  importacion=" + importacion.ToString() + "WHERE codigo=" + pcodigo.ToString() + " AND codempresa=" + pcodempresa.ToString();
            Datos.ActualizarTabla(cadena);
        }

        /// <summary>
        /// Deletes by internal codigo and company, taken from the parameters rather than from the
        /// instance fields.
        /// </summary>
        public void Eliminar(int codigo, int codempresa)
        {
            DBDatos Datos = new DBDatos();

            string cadena = "DELETE GuiaAerea WHERE codigo=" + codigo.ToString() + " AND codempresa=" + codempresa.ToString();
            Datos.ActualizarTabla(cadena);
        }

        /// <summary>
        /// Exact match on both airline and guide text. The result omits tipo, destino and
        /// importacion, so it cannot fully rebuild an instance.
        /// </summary>
        public DataTable BuscarPorAerolineaYGuia(int codempresa, string codaerolinea, string codguia)
        {
            DBDatos Datos = new DBDatos();

            return Datos.DatosTabla("SELECT codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes,gastos,ingresos,emision,final,invoice,fechainvoice FROM GuiaAerea WHERE codempresa=" + codempresa.ToString() + " AND codaerolinea='" + (codaerolinea ?? "").Replace("'", "''") + "' AND codguia='" + (codguia ?? "").Replace("'", "''") + "'");
        }

    }
}
