/*
 * Handles agency rows in GuiaAgencias for a company and the master air guides assigned to agents.
 * Two constructors load an agency by Id or by codcliente and fall back to empty or zero fields
 * when nothing matches. Agregar, Modificar and VincularCliente write the loaded fields. The other
 * methods run selects or stored procedures and return DataTables. Each method builds SQL text with
 * single quotes doubled and runs it on a new DBDatos. The instance methods that target a row
 * (Modificar, VincularCliente, VincularCliente_Sp) use the pId and pcodempresa already held, so a
 * constructor or the setters must fill them first.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class GuiaAgencias
    {
        private int pId;            // int
        private string pName;       // nvarchar
        private string pCity;       // nvarchar
        private string pStatus;     // nvarchar
        private string pcodcliente;
        private int pcodempresa;    // int

        public int Id { get => pId; set => pId = value; }
        public string Name { get => pName; set => pName = value; }
        public string City { get => pCity; set => pCity = value; }
        public string Status { get => pStatus; set => pStatus = value; }
        public string codcliente { get => pcodcliente; set => pcodcliente = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }

        /// <summary>
        /// pcodcliente is not set here and stays null.
        /// </summary>
        public GuiaAgencias()
        {
            pId = 0;
            pName = string.Empty;
            pCity = string.Empty;
            pStatus = string.Empty;
            pcodempresa = 0;
        }

        /// <summary>
        /// A missing City or codempresa is read as "" or 0.
        /// </summary>
        public GuiaAgencias(int id, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            DataRow r = dBDatos.RegistroTabla(
                "SELECT Id,[name],City,[Status],codempresa,codcliente " +
                "FROM GuiaAgencias " +
                "WHERE Id=" + id.ToString() + " AND codempresa=" + codEmpresa.ToString()
            );

            // Status and name use plain ToString, which also gives "" for a NULL column.
            if (r != null)
            {
                pId = Convert.ToInt32(r["Id"]);
                pName = r["name"].ToString();
                pCity = (r["City"] == DBNull.Value) ? "" : r["City"].ToString();
                pStatus = r["Status"].ToString();
                pcodcliente = r["codcliente"].ToString();
                pcodempresa = (r["codempresa"] == DBNull.Value) ? 0 : Convert.ToInt32(r["codempresa"]);
            }
            else
            {
                pId = 0;
                pName = string.Empty;
                pCity = string.Empty;
                pStatus = string.Empty;
                pcodcliente = string.Empty;
                pcodempresa = 0;
            }
        }
        /// <summary>
        /// codcliente is not in the select list. The field keeps the argument passed in, not the
        /// stored value.
        /// </summary>
        public GuiaAgencias(string codcliente, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            DataRow r = dBDatos.RegistroTabla(
                "SELECT Id,[name],City,[Status],codempresa " +
                "FROM GuiaAgencias " +
                "WHERE codcliente='" + codcliente?.Replace("'", "''") + "' AND codempresa=" + codEmpresa.ToString()
            );

            if (r != null)
            {
                pId = Convert.ToInt32(r["Id"]);
                pName = r["name"].ToString();
                pCity = (r["City"] == DBNull.Value) ? "" : r["City"].ToString();
                pStatus = r["Status"].ToString();
                pcodcliente = codcliente;
                pcodempresa = (r["codempresa"] == DBNull.Value) ? 0 : Convert.ToInt32(r["codempresa"]);
            }
            else
            {
                // pcodcliente is not assigned in this branch and stays null, whereas the Id
                // constructor sets it to empty.
                pId = 0;
                pName = string.Empty;
                pCity = string.Empty;
                pStatus = string.Empty;
                pcodempresa = 0;
            }
        }


        public int CantReg(int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            DataRow r = dBDatos.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaAgencias WHERE codempresa=" + codEmpresa.ToString()
            );

            // COUNT(*) yields one row even for an empty company, so r is read directly.
            return Convert.ToInt32(r["cantreg"]);
        }

        public bool ExisteReg(int id, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            DataRow r = dBDatos.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg " +
                "FROM GuiaAgencias " +
                "WHERE Id=" + id.ToString() + " AND codempresa=" + codEmpresa.ToString()
            );

            return Convert.ToInt32(r["cantreg"]) > 0;
        }

        public DataTable ObtenerTodos(int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Id is returned as Codigo and codcliente as Cliente, sorted alphabetically by name.
            return dBDatos.DatosTabla(
                "SELECT Id as Codigo,[name] as Nombre,City,codcliente as Cliente " +
                "FROM GuiaAgencias " +
                "WHERE codempresa=" + codEmpresa.ToString() + " " +
                "ORDER BY [name] asc"
            );
        }
        /// <summary>
        /// The column set comes from spListarAgenciasGuias, not from this class.
        /// </summary>
        public DataTable ObtenerTodosSP(int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            return dBDatos.DatosTabla(
                "exec spListarAgenciasGuias " +codEmpresa.ToString()
            );
        }

        /// <summary>
        /// codcliente is required, because unlike the other strings it is escaped without a null
        /// guard.
        /// </summary>
        public int Agregar(string codcliente)
        {
            DBDatos dBDatos = new DBDatos();

            string name = (Name ?? "").Replace("'", "''");
            string city = (City ?? "").Replace("'", "''");
            string status = (Status ?? "").Replace("'", "''");

            // Declares an output variable, runs spGuiaAgencias with the current fields and selects
            // the variable, so DatosTabla receives one row with the procedure's @Insertado value.
            // A codempresa of 0 is sent as NULL.
            string sql =
                "DECLARE @Insertado INT; " +
                "EXEC spGuiaAgencias " +
                "@Id=" + Id.ToString() + ", " +
                "@Name='" + name + "', " +
                "@City='" + city + "', " +
                "@Status='" + status + "', " +
                "@codempresa=" + (codempresa == 0 ? "NULL" : codempresa.ToString()) + ", " +
                "@codcliente='" + codcliente.Replace("'", "''") + "', " +
                "@Insertado=@Insertado OUTPUT; " +
                "SELECT @Insertado;";

            DataTable dt = dBDatos.DatosTabla(sql);

            // An empty or null result returns 0. Otherwise the first cell is returned as an int.
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }

            return 0; // error / no insertó
        }

        public void Modificar()
        {
            DBDatos dBDatos = new DBDatos();

            // Evitar inyección básica y caracteres raros
            string nm = (pName ?? "").Replace("'", "''");
            // Blank or whitespace-only City is stored as NULL, not as an empty string.
            string ct = (string.IsNullOrWhiteSpace(pCity) ? "NULL" : "'" + pCity.Replace("'", "''") + "'");
            string stv = (pStatus ?? "").Replace("'", "''");

            // The row is located by pId and the current pcodempresa. A pcodempresa of 0 writes
            // NULL but still filters on codempresa=0.
            string sql =
                "UPDATE GuiaAgencias SET " +
                "[name]='" + nm + "'," +
                "City=" + ct + "," +
                "[Status]='" + stv + "'," +
                "codempresa=" + (pcodempresa == 0 ? "NULL" : pcodempresa.ToString()) + " " +
                "WHERE Id=" + pId.ToString() + " AND codempresa=" + pcodempresa.ToString();

            dBDatos.ActualizarTabla(sql);
        }

        public void VincularCliente(string codcliente)
        {
            DBDatos dBDatos = new DBDatos();

            // Only codcliente changes. A null argument produces an empty quoted value.
            string sql =
                "UPDATE GuiaAgencias SET codcliente='" + codcliente?.Replace("'", "''") + "' " +
                "WHERE Id=" + this.pId.ToString() + " AND codempresa=" + this.pcodempresa.ToString();

            dBDatos.ActualizarTabla(sql);
        }

        public (bool ok, string mensaje) VincularCliente_Sp(string codCliente)
        {
            var db = new DBAccess.DBDatos();
            // Delegates to DBDatos.ActualizarClienteSP with the loaded Id and company, and returns
            // its success flag and message unchanged.
            return db.ActualizarClienteSP(pId, pcodempresa, codCliente);
        }

        public void Eliminar(int id, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            string sql =
                "DELETE FROM GuiaAgencias " +
                "WHERE Id=" + id.ToString() + " AND codempresa=" + codEmpresa.ToString();

            dBDatos.ActualizarTabla(sql);
        }
        public void AgregarGuiaMasterPorAgente(int agente, int master,int codempresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Positional arguments are agent, master and company, in that order.
            string sql =
                "exec spGuardarMastersxAgente " + agente.ToString() + ", " + master.ToString() + ", "+ codempresa.ToString() ;

            dBDatos.ActualizarTabla(sql);
        }
        public void AgregarGuiaMasterFull(
          int IdAWB,
          int isClose,
          string Awb,
          string Country_Origin,
          string Country_Destiny,
          string status,
          string Airline,
          DateTime DateCreated,
          DateTime DateClosed,
          double Kgs,
          double Pounds,
          int QtyHouses,
          int codempresa,
          string IdAgente)
        {
            DBDatos dBDatos = new DBDatos();

            // Values are passed positionally in the procedure's order, which differs from this
            // method's parameter order. isClose follows DateCreated, and IdAgente comes last after
            // codempresa. Kgs and Pounds get a period as their decimal separator.
            string sql =
                "exec spAwbFullByAgent_Insert " +
                IdAWB.ToString() + ", " +
                "'" + Awb?.Replace("'", "''") + "', " +
                "'" + Country_Origin?.Replace("'", "''") + "', " +
                "'" + Country_Destiny?.Replace("'", "''") + "'," +
                 "'" + status?.Replace("'", "''") + "'," +
                "'" + Airline?.Replace("'", "''") + "'," +
                "'" + DateCreated.ToString("yyyyMMdd") + "'," +
                isClose.ToString() + "," +
                "'" + DateClosed.ToString("yyyyMMdd") + "', " +
                Kgs.ToString().Replace(",", ".") + ", " +
                Pounds.ToString().Replace(",", ".") + ", " +
                QtyHouses.ToString() + ", " +
                codempresa.ToString() + ",'" +
                IdAgente?.Replace("'", "''") + "'";

            dBDatos.ActualizarTabla(sql);
        }

        public DataTable ObtenerGuias(int agente, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Lists MasterxAgente rows for the company, sorted by idMaster.
            return dBDatos.DatosTabla(
                "select idagent,idMaster,FechaRegistro " +
                "from MasterxAgente " +
                "where codempresa=" + codEmpresa.ToString() + " " +
                "ORDER BY idMaster asc"
            );
        }
        public DataTable ObtenerGuias_Awb(int agente, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Company goes first and agent second.
            return dBDatos.DatosTabla(
                "exec spConsultaGuias " + codEmpresa.ToString() + "," + agente.ToString()
            );
        }
        public DataTable ObtenerGuias_Agente(int agente, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Same procedure and arguments as ObtenerGuias_AgenteFecha with two parameters.
            return dBDatos.DatosTabla(
                "exec spObtenerGuiasH_porAgente " + codEmpresa.ToString() + "," + agente.ToString()
            );
        }
        public DataTable ObtenerGuias_AgenteFecha(int agente, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            return dBDatos.DatosTabla(
                "exec spObtenerGuiasH_porAgente " + codEmpresa.ToString() + "," + agente.ToString()
            );
        }
        public DataTable ObtenerGuias_AgenteFecha(int agente, int codEmpresa, DateTime fecha1, DateTime fecha2)
        {
            DBDatos dBDatos = new DBDatos();

            // Both dates are sent as yyyyMMdd text and bound the range given to
            // spObtenerGuiasH_porAgenteFecha.
            return dBDatos.DatosTabla(
                "exec spObtenerGuiasH_porAgenteFecha " + codEmpresa.ToString() + "," + agente.ToString() + ",'" + fecha1.ToString("yyyyMMdd") + "','" + fecha2.ToString("yyyyMMdd") + "'"
            );
        }

        public DataTable ObtenerGuias_Fact_Awb(int agente, int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Runs the same spConsultaGuias call as ObtenerGuias_Awb.
            return dBDatos.DatosTabla(
                "exec spConsultaGuias " + codEmpresa.ToString() + "," + agente.ToString()
            );
        }

        public DataTable UltimaMaster()
        {
            DBDatos dBDatos = new DBDatos();

            // Takes no company or agent. The result depends only on spUltimaMAster.
            return dBDatos.DatosTabla(
                "exec spUltimaMAster "
            );
        }

        public DataTable ObtenerGuiasId(int codEmpresa)
        {
            DBDatos dBDatos = new DBDatos();

            // Returns only the idawb column of AwbFullByAgent for the company.
            return dBDatos.DatosTabla(
                "select idawb from AwbFullByAgent where codempresa=" + codEmpresa.ToString() 
            );
        }

    }
}
