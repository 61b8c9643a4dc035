/*
 * Keeps one row of the Houses table per object, scoped by company through codempresa, and reads
 * and writes it with SQL strings that each method passes to its own DBDatos. Both constructors
 * either load a row or reset every field to a fixed set of defaults. Inserts go through the stored
 * procedure spHouses_Upsert, which returns the new id, while updates and deletes use plain
 * statements keyed on HouseId and codempresa. The counting and listing methods are independent of
 * the object's state and take the company as an argument.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Each field has exactly one public property that reads and writes it; none of the properties
    /// applies any logic.
    /// </summary>
    public class Houses
    {
        private int pHouseId;
        private string pHouse;
        private string pAgencyOriginName;
        private int pAgencyOriginId;
        private string pTypeSentName;
        private int pTypeSentId;
        private string pStatus;
        private int pAwbId;
        private string pAwb;
        private decimal pPounds;
        private decimal pKgs;
        private decimal pAmountClient;
        private decimal pAmountAgency;
        private decimal pAmountMatriz;
        private DateTime pFechaCreacion;
        private int pcodempresa;


        // ================================
        // PROPIEDADES
        // ================================
        public int HouseId { get => pHouseId; set => pHouseId = value; }
        public string House { get => pHouse; set => pHouse = value; }
        public string AgencyOriginName { get => pAgencyOriginName; set => pAgencyOriginName = value; }
        public int AgencyOriginId { get => pAgencyOriginId; set => pAgencyOriginId = value; }
        public string TypeSentName { get => pTypeSentName; set => pTypeSentName = value; }
        public int TypeSentId { get => pTypeSentId; set => pTypeSentId = value; }
        public string Status { get => pStatus; set => pStatus = value; }
        public int AwbId { get => pAwbId; set => pAwbId = value; }
        public string Awb { get => pAwb; set => pAwb = value; }
        public decimal Pounds { get => pPounds; set => pPounds = value; }
        public decimal Kgs { get => pKgs; set => pKgs = value; }
        public decimal AmountClient { get => pAmountClient; set => pAmountClient = value; }
        public decimal AmountAgency { get => pAmountAgency; set => pAmountAgency = value; }
        public decimal AmountMatriz { get => pAmountMatriz; set => pAmountMatriz = value; }
        public DateTime FechaCreacion { get => pFechaCreacion; set => pFechaCreacion = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }


        // ================================
        // CONSTRUCTORES
        // ================================
        public Houses()
        {
            pHouseId = 0;
            pHouse = "";
            pAgencyOriginName = "";
            pAgencyOriginId = 0;
            pTypeSentName = "";
            pTypeSentId = 0;
            pStatus = "";
            pAwbId = 0;
            pAwb = "";
            pPounds = 0;
            pKgs = 0;
            pAmountClient = 0;
            pAmountAgency = 0;
            pAmountMatriz = 0;
            // 1901-01-01 is the placeholder date used for both new and not-found records, so
            // callers can tell them apart from real rows by this value.
            pFechaCreacion = Convert.ToDateTime("1901-01-01");
            pcodempresa = 0;
        }

        /// <summary>
        /// Loads the house matching both arguments; codempresa is read back from the row itself.
        /// </summary>
        public Houses(int houseId, int codempresa)
        {
            DBDatos datos = new DBDatos();
            var registro = datos.RegistroTabla(
                "SELECT HouseId,House,AgencyOriginName,AgencyOriginId,TypeSentName,TypeSentId,Status,AwbId,Awb,Pounds,Kgs,AmountClient,AmountAgency,AmountMatriz,FechaCreacion,codempresa " +
                "FROM Houses WHERE HouseId=" + houseId + " AND codempresa=" + codempresa);
            // RegistroTabla yields null when nothing matched, in which case the else branch
            // applies the same defaults as the empty constructor.
            if (registro != null)
            {
                // Every numeric and date column is converted without a DBNull check, so a NULL in
                // any of them makes the conversion throw.
                pHouseId = Convert.ToInt32(registro["HouseId"]);
                pHouse = registro["House"].ToString();
                pAgencyOriginName = registro["AgencyOriginName"].ToString();
                pAgencyOriginId = Convert.ToInt32(registro["AgencyOriginId"]);
                pTypeSentName = registro["TypeSentName"].ToString();
                pTypeSentId = Convert.ToInt32(registro["TypeSentId"]);
                pStatus = registro["Status"].ToString();
                pAwbId = Convert.ToInt32(registro["AwbId"]);
                pAwb = registro["Awb"].ToString();
                pPounds = Convert.ToDecimal(registro["Pounds"]);
                pKgs = Convert.ToDecimal(registro["Kgs"]);
                pAmountClient = Convert.ToDecimal(registro["AmountClient"]);
                pAmountAgency = Convert.ToDecimal(registro["AmountAgency"]);
                pAmountMatriz = Convert.ToDecimal(registro["AmountMatriz"]);
                pFechaCreacion = Convert.ToDateTime(registro["FechaCreacion"]);
                pcodempresa = Convert.ToInt32(registro["codempresa"]);
            }
            else
            {
                // The not-found path repeats the empty constructor's values, so HouseId 0 signals
                // that no row was loaded.
                pHouseId = 0;
                pHouse = "";
                pAgencyOriginName = "";
                pAgencyOriginId = 0;
                pTypeSentName = "";
                pTypeSentId = 0;
                pStatus = "";
                pAwbId = 0;
                pAwb = "";
                pPounds = 0;
                pKgs = 0;
                pAmountClient = 0;
                pAmountAgency = 0;
                pAmountMatriz = 0;
                pFechaCreacion = Convert.ToDateTime("1901-01-01");
                pcodempresa = 0;
            }
        }


        // ================================
        // METODOS
        // ================================
        public int CantReg(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return Convert.ToInt32(datos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM Houses WHERE codempresa=" + codempresa)["cantreg"]);
        }

        /// <summary>
        /// Returns true only when a row matches both HouseId and codempresa. Because HouseId is
        /// part of the filter, the count is 0 or more and the method tests for greater than zero.
        /// </summary>
        public bool ExisteReg(int houseId, int codempresa)
        {
            DBDatos datos = new DBDatos();
            var cantreg = Convert.ToInt32(datos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM Houses WHERE HouseId=" + houseId + " AND codempresa=" + codempresa)["cantreg"]);
            return cantreg > 0;
        }

        /// <summary>
        /// Returns all of the company's houses, with the highest HouseId first.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla(
                "SELECT HouseId,House,AgencyOriginName,AgencyOriginId,TypeSentName,TypeSentId,Status,AwbId,Awb,Pounds,Kgs,AmountClient,AmountAgency,AmountMatriz,FechaCreacion,codempresa " +
                "FROM Houses WHERE codempresa=" + codempresa + " ORDER BY HouseId DESC");
        }

        /// <summary>
        /// Matches the criterion as a substring of House, AgencyOriginName, TypeSentName, Status or
        /// Awb. A null or empty criterion becomes '%%', which returns every row that has a non-null
        /// value in at least one of those five columns.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Doubles single quotes so the criterion can sit inside a SQL string literal, using
            // the same approach as the text values in AgregarSP.
            string c = (criterio ?? "").Replace("'", "''");
            return datos.DatosTabla(
                "SELECT HouseId,House,AgencyOriginName,AgencyOriginId,TypeSentName,TypeSentId,Status,AwbId,Awb,Pounds,Kgs,AmountClient,AmountAgency,AmountMatriz,FechaCreacion,codempresa " +
                "FROM Houses WHERE codempresa=" + codempresa + " AND (House LIKE '%" + c + "%' OR AgencyOriginName LIKE '%" + c + "%' OR TypeSentName LIKE '%" + c + "%' OR Status LIKE '%" + c + "%' OR Awb LIKE '%" + c + "%') ORDER BY HouseId DESC");
        }

        /// <summary>
        /// Exact match on the Awb text, not on AwbId; several houses can share one Awb, so this
        /// method can return many rows.
        /// </summary>
        public DataTable ObtenerPorAwb(string awb, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string a = (awb ?? "").Replace("'", "''");
            return datos.DatosTabla(
                "SELECT HouseId,House,AgencyOriginName,AgencyOriginId,TypeSentName,TypeSentId,Status,AwbId,Awb,Pounds,Kgs,AmountClient,AmountAgency,AmountMatriz,FechaCreacion,codempresa " +
                "FROM Houses WHERE codempresa=" + codempresa + " AND Awb='" + a + "' ORDER BY HouseId DESC");
        }

        public int AgregarSP()
        {
            DBDatos datos = new DBDatos();
            // FechaCreacion and pHouseId are not passed to the procedure; all other fields are
            // sent, with text quotes doubled and decimal commas turned into dots.
            string sql =
                "DECLARE @HouseIdOut INT; " +
                "EXEC dbo.spHouses_Upsert " +
                "@HouseId = 0, " +
                "@House = '" + (pHouse ?? "").Replace("'", "''") + "', " +
                "@AgencyOriginName = '" + (pAgencyOriginName ?? "").Replace("'", "''") + "', " +
                "@AgencyOriginId = " + pAgencyOriginId + ", " +
                "@TypeSentName = '" + (pTypeSentName ?? "").Replace("'", "''") + "', " +
                "@TypeSentId = " + pTypeSentId + ", " +
                "@Status = '" + (pStatus ?? "").Replace("'", "''") + "', " +
                "@AwbId = " + pAwbId + ", " +
                "@Awb = '" + (pAwb ?? "").Replace("'", "''") + "', " +
                "@Pounds = " + pPounds.ToString().Replace(",", ".") + ", " +
                "@Kgs = " + pKgs.ToString().Replace(",", ".") + ", " +
                "@AmountClient = " + pAmountClient.ToString().Replace(",", ".") + ", " +
                "@AmountAgency = " + pAmountAgency.ToString().Replace(",", ".") + ", " +
                "@AmountMatriz = " + pAmountMatriz.ToString().Replace(",", ".") + ", " +
                "@codempresa = " + pcodempresa + ", " +
                "@HouseIdOut = @HouseIdOut OUTPUT; " +
                "SELECT @HouseIdOut AS HouseIdOut;";

            // The trailing SELECT makes the output parameter available as a row. If no row comes
            // back, the id is treated as 0.
            var res = datos.RegistroTabla(sql);
            int id = res != null ? Convert.ToInt32(res["HouseIdOut"]) : 0;
            // Stores the returned id on the object, so a following call to Modificar updates the
            // row that was just created.
            pHouseId = id;
            return id;
        }

        /// <summary>
        /// Rewrites every editable column of the row identified by pHouseId and pcodempresa.
        /// HouseId, codempresa and FechaCreacion are not changed here.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            string sql =
                "UPDATE Houses SET " +
                "House='" + (pHouse ?? "").Replace("'", "''") + "'," +
                "AgencyOriginName='" + (pAgencyOriginName ?? "").Replace("'", "''") + "'," +
                "AgencyOriginId=" + pAgencyOriginId + "," +
                "TypeSentName='" + (pTypeSentName ?? "").Replace("'", "''") + "'," +
                "TypeSentId=" + pTypeSentId + "," +
                "Status='" + (pStatus ?? "").Replace("'", "''") + "'," +
                "AwbId=" + pAwbId + "," +
                "Awb='" + (pAwb ?? "").Replace("'", "''") + "'," +
                "Pounds=" + pPounds.ToString().Replace(",", ".") + "," +
                "Kgs=" + pKgs.ToString().Replace(",", ".") + "," +
                "AmountClient=" + pAmountClient.ToString().Replace(",", ".") + "," +
                "AmountAgency=" + pAmountAgency.ToString().Replace(",", ".") + "," +
                "AmountMatriz=" + pAmountMatriz.ToString().Replace(",", ".") +
                " WHERE HouseId=" + pHouseId + " AND codempresa=" + pcodempresa;
            datos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes using the arguments rather than the object's fields. SQL Server accepts DELETE
        /// without FROM, so "DELETE Houses" works as a plain delete.
        /// </summary>
        public void Eliminar(int houseId, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string sql = "DELETE Houses WHERE HouseId=" + houseId + " AND codempresa=" + codempresa;
            datos.ActualizarTabla(sql);
        }
    }
}
