/*
 * Maps one row of LlegadaPesca, keyed by arrival number and company, to five properties, and
 * reads, writes and lists those rows through DBDatos. Agregar ignores codllegada and lets the
 * INSERT choose the next number per company, without writing that number back to the object. Both
 * constructors fall back to a fixed date and an empty provider, so neither leaves codproveedor
 * null. Eliminar and ExisteReg take the number as text and parse it; the list queries return
 * DataTables and leave the fields alone.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;
using System.Windows.Forms;



namespace Entidades
{
    public class LlegadaPesca
    {
        #region Atributos y Propiedades
        int pcodllegada; public int codllegada { get { return pcodllegada; } set { pcodllegada = value; } }
        DateTime pfecha; public DateTime fecha { get { return pfecha; } set { pfecha = value; } }
        DateTime pfechainc; public DateTime fechainc { get { return pfechainc; } set { pfechainc = value; } }
        int pcodempresa; public int codempresa { get { return pcodempresa; } set { pcodempresa = value; } }
        string pcodproveedor; public string codproveedor { get { return pcodproveedor; } set { pcodproveedor = value; } }
        #endregion

        #region Constructores
        public LlegadaPesca()
        {
            pcodllegada = 0; pfecha = new DateTime(2000, 1, 1); pfechainc = new DateTime(2000, 1, 1); pcodempresa = 0; pcodproveedor = "";
        }

        public LlegadaPesca(int codllegada, int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataRow drw = dp.RegistroTabla("SELECT codllegada,fecha,fechainc,codempresa,codproveedor FROM LlegadaPesca WHERE codllegada=" + codllegada.ToString() +
                " AND codempresa=" + codempresa.ToString());
            if (drw != null)
            {
                // Unlike the settlement classes, the key fields are read back from the row rather
                // than copied from the arguments.
                pcodllegada = Convert.ToInt32(drw["codllegada"].ToString());
                pfecha = Convert.ToDateTime(drw["fecha"]);
                pfechainc = Convert.ToDateTime(drw["fechainc"]);
                pcodempresa = Convert.ToInt32(drw["codempresa"]);
                pcodproveedor = drw["codproveedor"].ToString();
            }
            else
            {
                // An unknown key leaves the same values as the default constructor, so codllegada
                // 0 marks an object that was not found.
                pcodllegada = 0; pfecha = new DateTime(2000, 1, 1); pfechainc = new DateTime(2000, 1, 1); pcodempresa = 0; pcodproveedor = "";
            }
        }
        #endregion

        #region Metodos Publicos
        public void Agregar()
        {
            DBDatos dp = new DBDatos();
            // The new number is computed inside the INSERT as the company's highest codllegada
            // plus one, or 1 when the company has none; e.g. with highest 7 the row gets 8. Dates
            // use yyyyMMdd HH:mm:ss. codproveedor must not be null, since Replace is called on it
            // directly.
            string strSQL =
            "INSERT INTO LlegadaPesca(codllegada,fecha,fechainc,codempresa,codproveedor) " +
            "VALUES (isnull((SELECT max(codllegada)+1 FROM LlegadaPesca WHERE codempresa=" + codempresa.ToString() + "),1),'" +
            pfecha.ToString("yyyyMMdd HH:mm:ss") + "','" +
            pfechainc.ToString("yyyyMMdd HH:mm:ss") + "'," +
            pcodempresa.ToString() + ",'" + pcodproveedor.Replace("'", "''") + "')";
            dp.ActualizarTabla(strSQL);
        }

        public void Modificar()
        {
            DBDatos dp = new DBDatos();
             // Changes only fecha, fechainc and codproveedor; a key that matches no row updates
             // nothing.
             string strSQL =
                "UPDATE LlegadaPesca SET " +
                "fecha='" + pfecha.ToString("yyyyMMdd HH:mm:ss") + "'," +
                "fechainc='" + pfechainc.ToString("yyyyMMdd HH:mm:ss") + "'," +
                "codproveedor='" + pcodproveedor.Replace("'", "''") + "' " +
                "WHERE codllegada=" + pcodllegada.ToString() + " AND codempresa=" + pcodempresa.ToString();
            dp.ActualizarTabla(strSQL);
        }

        public void Eliminar(string codllegada, int codempresa)
        {
            DBDatos dp = new DBDatos();
            int numero;
            // Text that is not an integer leaves numero at 0, so the DELETE then targets
            // codllegada 0; leading zeros are accepted, e.g. 00012 gives 12.
            int.TryParse(codllegada, out numero);
            string strSQL = "DELETE LlegadaPesca WHERE codllegada=" + numero.ToString() + " AND codempresa=" + codempresa.ToString();
            dp.ActualizarTabla(strSQL);
        }

        public bool ExisteReg(string codllegada, int codempresa)
        {
            DBDatos dp = new DBDatos();
            int numero;
            int.TryParse(codllegada, out numero);
            // Reads the single count row and returns true when at least one arrival has this key;
            // the number is parsed as in Eliminar.
            return Convert.ToInt32(dp.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS c FROM LlegadaPesca WHERE codllegada=" + numero.ToString() +
                " AND codempresa=" + codempresa.ToString())["c"]) > 0;
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos dp = new DBDatos();
            return dp.DatosTabla(
                "SELECT codllegada,fecha,fechainc,codempresa,codproveedor FROM LlegadaPesca WHERE codempresa=" + codempresa.ToString() +
                " ORDER BY fecha DESC ");
        }

        public DataTable ObtenerTodosSinGuia(int codempresa)
        {
            DBDatos dp = new DBDatos();
            // Lists only arrivals with codguia 0, adding the provider's name from proveedor for
            // the same company, or '' when no provider matches.
            return dp.DatosTabla(
                "SELECT codllegada,fecha,codproveedor, isnull((select nombre from proveedor where codempresa=LlegadaPesca.codempresa and codproveedor=LlegadaPesca.codproveedor),'') as proveedor FROM LlegadaPesca WHERE codempresa=" + codempresa.ToString() + " and codguia=0" +
                " ORDER BY fecha DESC ");
        }
        public DataTable ObtenerTodos2(int codempresa)
        {
            DBDatos dp = new DBDatos();
            // Shows fechainc under the heading Fecha but orders by fecha, newest first.
            return dp.DatosTabla(
                "SELECT codllegada as Llegada,fechainc as Fecha, isnull((select nombre from proveedor where codempresa=LlegadaPesca.codempresa and codproveedor=LlegadaPesca.codproveedor),'') as Proveedor FROM LlegadaPesca WHERE codempresa=" + codempresa.ToString() +
                " ORDER BY fecha DESC ");
        }

        public DataTable BuscarPorFechaRango(DateTime desde, DateTime hasta, int codempresa)
        {
            DBDatos dp = new DBDatos();
            return dp.DatosTabla(
                "SELECT codllegada,fecha,fechainc,codempresa,codproveedor FROM LlegadaPesca WHERE codempresa=" + codempresa.ToString() +
                " AND fecha BETWEEN '" + desde.ToString("yyyyMMdd") + "' AND '" + hasta.ToString("yyyyMMdd 23:59:59") +
                "' ORDER BY fecha, codllegada");
        }

        public string CodigoSiguiente(int codempresa)
        {
            DBDatos dp = new DBDatos();
            DataRow drw = dp.RegistroTabla(
                "SELECT RIGHT('00000' + CAST(ISNULL(MAX(CAST(codllegada AS INT)),0) + 1 AS VARCHAR(5)), 5) " +
                "FROM LlegadaPesca WHERE codempresa=" + codempresa.ToString());
            return drw == null ? "00001" : drw[0].ToString();
        }
        #endregion
    }
}
