/*
 * Holds one GuiaHouse row as typed fields and moves it to and from the database by building SQL
 * text. The constructor taking an id and a company loads a row, or leaves every field at its
 * default when none matches. Agregar sends all fields to sp_GuiaHouse_Guardar and keeps the Id it
 * returns; Modificar writes them back over the row identified by Id and codempresa, so loading or
 * Agregar must run first. Private helpers turn text, numbers and dates into SQL literals, and a
 * date at or before 1901-01-01 is written as NULL.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class GuiaHouseFact
    {
        //Declarar variables
        private int pId;//int(Id de tabla)
        private int pIdAgencia;//int
        /// <summary>
        /// Company key; every query in this class filters by it, alongside Id where one row is
        /// meant.
        /// </summary>
        private int pcodempresa;//int
        private string pAgenciaOrigen;//string
        private int pCartas;//int
        private int pPqtes;//int
        private int pHouses;//int
        /// <summary>
        /// Mirrors the Empty column, which BuscarPorHouse compares with its house argument.
        /// </summary>
        private string pEmpty;//string
        private double pMinLbs;
        private double pPesoLbs;
        private double pPesoKgs;
        private double pCxLbs;
        private double pCxPesoSi;
        private double pIVA;
        private double pCxPesoCi;
        private double pCxHouses;
        private double pCxRetransportacion;
        private double pCxImpuestos;
        private double pCxSeguro;
        private double pCxDomicilio;
        private double pTotal;
        private string pFactura;//string
        private string pObservaciones;//string
        private string pAWB;//string
        private DateTime pFechaHouse;//Datetime
        private DateTime pFechaAWB;//Datetime
        private DateTime pFechaCloseAWB;//Datetime
        private string pAWBCountryDestiny;//string
        private double pInsuredValue;
        private double pValorDeclarado;
        private double pPercentSecure;
        private double pCxVariosCed;
        private double pCxVariosTar;
        private double pCxOtros;
        private DateTime pFechaCreacion;//Datetime
        private int piddestino;//int

        //Public Get and Set
        public int Id { get => pId; set => pId = value; }
        public int IdAgencia { get => pIdAgencia; set => pIdAgencia = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }

        public string AgenciaOrigen { get => pAgenciaOrigen; set => pAgenciaOrigen = value; }

        public int Cartas { get => pCartas; set => pCartas = value; }
        public int Pqtes { get => pPqtes; set => pPqtes = value; }
        public int iddestino { get => piddestino; set => piddestino = value; }

        public int Houses { get => pHouses; set => pHouses = value; }
        public string Empty { get => pEmpty; set => pEmpty = value; }
        public double MinLbs { get => pMinLbs; set => pMinLbs = value; }
        public double PesoLbs { get => pPesoLbs; set => pPesoLbs = value; }
        public double PesoKgs { get => pPesoKgs; set => pPesoKgs = value; }
        public double CxLbs { get => pCxLbs; set => pCxLbs = value; }
        public double CxPesoSi { get => pCxPesoSi; set => pCxPesoSi = value; }
        public double IVA { get => pIVA; set => pIVA = value; }
        public double CxPesoCi { get => pCxPesoCi; set => pCxPesoCi = value; }
        public double CxHouses { get => pCxHouses; set => pCxHouses = value; }
        public double CxRetransportacion { get => pCxRetransportacion; set => pCxRetransportacion = value; }
        public double CxImpuestos { get => pCxImpuestos; set => pCxImpuestos = value; }
        public double CxSeguro { get => pCxSeguro; set => pCxSeguro = value; }
        public double CxDomicilio { get => pCxDomicilio; set => pCxDomicilio = value; }
        public double Total { get => pTotal; set => pTotal = value; }
        public string Factura { get => pFactura; set => pFactura = value; }
        public string Observaciones { get => pObservaciones; set => pObservaciones = value; }
        public string AWB { get => pAWB; set => pAWB = value; }
        public DateTime FechaHouse { get => pFechaHouse; set => pFechaHouse = value; }
        public DateTime FechaAWB { get => pFechaAWB; set => pFechaAWB = value; }
        public DateTime FechaCloseAWB { get => pFechaCloseAWB; set => pFechaCloseAWB = value; }
        public string AWBCountryDestiny { get => pAWBCountryDestiny; set => pAWBCountryDestiny = value; }
        public double InsuredValue { get => pInsuredValue; set => pInsuredValue = value; }
        public double ValorDeclarado { get => pValorDeclarado; set => pValorDeclarado = value; }
        public double PercentSecure { get => pPercentSecure; set => pPercentSecure = value; }
        public double CxVariosCed { get => pCxVariosCed; set => pCxVariosCed = value; }
        public double CxVariosTar { get => pCxVariosTar; set => pCxVariosTar = value; }
        public double CxOtros { get => pCxOtros; set => pCxOtros = value; }
        public DateTime FechaCreacion { get => pFechaCreacion; set => pFechaCreacion = value; }

        /// <summary>
        /// Starts an unsaved record: Id 0, numbers zero, text empty and the three waybill dates at
        /// 1901-01-01, so SqlFecha writes them as NULL. FechaCreacion alone takes the current time;
        /// neither Agregar nor Modificar sends it.
        /// </summary>
        public GuiaHouseFact()
        {
            pId = 0;
            pIdAgencia = 0;
            pcodempresa = 0;
            pAgenciaOrigen = "";
            pCartas = 0;
            pPqtes = 0;
            pHouses = 0;
            pEmpty = "";
            pMinLbs = 0.0;
            pPesoLbs = 0.0;
            pPesoKgs = 0.0;
            pCxLbs = 0.0;
            pCxPesoSi = 0.0;
            pIVA = 0.0;
            pCxPesoCi = 0.0;
            pCxHouses = 0.0;
            pCxRetransportacion = 0.0;
            pCxImpuestos = 0.0;
            pCxSeguro = 0.0;
            pCxDomicilio = 0.0;
            pTotal = 0.0;
            pFactura = "";
            pObservaciones = "";
            pAWB = "";
            pFechaHouse = Convert.ToDateTime("1901-01-01");
            pFechaAWB = Convert.ToDateTime("1901-01-01");
            pFechaCloseAWB = Convert.ToDateTime("1901-01-01");
            pAWBCountryDestiny = "";
            pInsuredValue = 0.0;
            pValorDeclarado = 0.0;
            pPercentSecure = 0.0;
            pCxVariosCed = 0.0;
            pCxVariosTar = 0.0;
            pCxOtros = 0.0;
            piddestino = 0;
            pFechaCreacion = DateTime.Now;
        }

        /// <summary>
        /// Loads the row with this Id and company; callers can check Id, which stays 0 when no row
        /// matches.
        /// </summary>
        public GuiaHouseFact(Int32 id, Int32 codempresa)
        {
            DBDatos xDatos = new DBDatos();
            DataRow xrow;

            xrow = xDatos.RegistroTabla("SELECT Id,IdAgencia,codempresa,AgenciaOrigen,Cartas,Pqtes,Houses,Empty,MinLbs,PesoLbs,PesoKgs,CxLbs,CxPesoSi,IVA,CxPesoCi,CxHouses,CxRetransportacion,CxImpuestos,CxSeguro,CxDomicilio,Total,Factura,Observaciones,AWB,FechaHouse,FechaAWB,FechaCloseAWB,AWBCountryDestiny,InsuredValue,ValorDeclarado,PercentSecure,CxVariosCed,CxVariosTar,CxOtros,FechaCreacion,iddestino FROM GuiaHouse WHERE Id=" + id.ToString() + " AND codempresa=" + codempresa.ToString());

            if (xrow != null)
            {
                pId = Convert.ToInt32(xrow["Id"]);
                pIdAgencia = Convert.ToInt32(xrow["IdAgencia"]);
                pcodempresa = Convert.ToInt32(xrow["codempresa"]);
                pAgenciaOrigen = xrow["AgenciaOrigen"].ToString();
                pCartas = Convert.ToInt32(xrow["Cartas"]);
                pPqtes = Convert.ToInt32(xrow["Pqtes"]);
                pHouses = Convert.ToInt32(xrow["Houses"]);
                pEmpty = xrow["Empty"].ToString();
                pMinLbs = Convert.ToDouble(xrow["MinLbs"]);
                pPesoLbs = Convert.ToDouble(xrow["PesoLbs"]);
                pPesoKgs = Convert.ToDouble(xrow["PesoKgs"]);
                pCxLbs = Convert.ToDouble(xrow["CxLbs"]);
                pCxPesoSi = Convert.ToDouble(xrow["CxPesoSi"]);
                pIVA = Convert.ToDouble(xrow["IVA"]);
                pCxPesoCi = Convert.ToDouble(xrow["CxPesoCi"]);
                pCxHouses = Convert.ToDouble(xrow["CxHouses"]);
                pCxRetransportacion = Convert.ToDouble(xrow["CxRetransportacion"]);
                pCxImpuestos = Convert.ToDouble(xrow["CxImpuestos"]);
                pCxSeguro = Convert.ToDouble(xrow["CxSeguro"]);
                pCxDomicilio = Convert.ToDouble(xrow["CxDomicilio"]);
                pTotal = Convert.ToDouble(xrow["Total"]);
                pFactura = xrow["Factura"].ToString();
                pObservaciones = xrow["Observaciones"].ToString();
                pAWB = xrow["AWB"].ToString();
                // A null date column reads as DBNull, whose ToString is empty, so it becomes
                // 1901-01-01 instead of throwing; any other value is converted as a date.
                pFechaHouse = xrow["FechaHouse"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(xrow["FechaHouse"]);
                pFechaAWB = xrow["FechaAWB"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(xrow["FechaAWB"]);
                pFechaCloseAWB = xrow["FechaCloseAWB"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(xrow["FechaCloseAWB"]);
                pAWBCountryDestiny = xrow["AWBCountryDestiny"].ToString();
                pInsuredValue = Convert.ToDouble(xrow["InsuredValue"]);
                pValorDeclarado = Convert.ToDouble(xrow["ValorDeclarado"]);
                pPercentSecure = Convert.ToDouble(xrow["PercentSecure"]);
                pCxVariosCed = Convert.ToDouble(xrow["CxVariosCed"]);
                pCxVariosTar = Convert.ToDouble(xrow["CxVariosTar"]);
                pCxOtros = Convert.ToDouble(xrow["CxOtros"]);
                pFechaCreacion = xrow["FechaCreacion"].ToString() == "" ? Convert.ToDateTime("1901-01-01") : Convert.ToDateTime(xrow["FechaCreacion"]);
                piddestino = Convert.ToInt32(xrow["iddestino"]);
            }
            else
            {
                // With no matching row every field takes the default-constructor value, except
                // FechaCreacion, which is set to 1901-01-01 rather than the current time.
                pId = 0;
                pIdAgencia = 0;
                pcodempresa = 0;
                pAgenciaOrigen = "";
                pCartas = 0;
                pPqtes = 0;
                pHouses = 0;
                pEmpty = "";
                pMinLbs = 0.0;
                pPesoLbs = 0.0;
                pPesoKgs = 0.0;
                pCxLbs = 0.0;
                pCxPesoSi = 0.0;
                pIVA = 0.0;
                pCxPesoCi = 0.0;
                pCxHouses = 0.0;
                pCxRetransportacion = 0.0;
                pCxImpuestos = 0.0;
                pCxSeguro = 0.0;
                pCxDomicilio = 0.0;
                pTotal = 0.0;
                pFactura = "";
                pObservaciones = "";
                pAWB = "";
                pFechaHouse = Convert.ToDateTime("1901-01-01");
                pFechaAWB = Convert.ToDateTime("1901-01-01");
                pFechaCloseAWB = Convert.ToDateTime("1901-01-01");
                pAWBCountryDestiny = "";
                pInsuredValue = 0.0;
                pValorDeclarado = 0.0;
                pPercentSecure = 0.0;
                pCxVariosCed = 0.0;
                pCxVariosTar = 0.0;
                pCxOtros = 0.0;
                piddestino = 0;
                pFechaCreacion = Convert.ToDateTime("1901-01-01");
            }
        }

        private DateTime ParseFecha(string fecha)
        {
            if (string.IsNullOrWhiteSpace(fecha))
            {
                return Convert.ToDateTime("1901-01-01");
            }

            DateTime resultado;
            if (DateTime.TryParse(fecha, out resultado))
            {
                return resultado;
            }

            return Convert.ToDateTime("1901-01-01");
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote so the value can sit
        /// inside quotes in SQL text: a'b becomes a''b. Callers add the surrounding quotes
        /// themselves.
        /// </summary>
        private string SqlTexto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Formats with the current culture and swaps a comma for a point, so 12,5 under a
        /// comma-decimal culture is sent as 12.5.
        /// </summary>
        private string SqlNumero(double valor)
        {
            return valor.ToString().Replace(",", ".");
        }

        /// <summary>
        /// Dates at or before 1901-01-01 become the literal NULL; later ones become a quoted
        /// yyyyMMdd string, which drops the time of day and is read by SQL Server the same way
        /// under any language setting.
        /// </summary>
        private string SqlFecha(DateTime fecha)
        {
            if (fecha <= Convert.ToDateTime("1901-01-01"))
            {
                return "NULL";
            }

            return "'" + fecha.ToString("yyyyMMdd") + "'";
        }

        /// <summary>
        /// COUNT(*) yields one row even when nothing matches, so a company with no rows gives 0
        /// rather than a missing row.
        /// </summary>
        public int CantReg(int codempresa)
        {
            DBDatos xDatos = new DBDatos();
            DataRow xrow = xDatos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaHouse WHERE codempresa=" + codempresa.ToString());
            return Convert.ToInt32(xrow["cantreg"]);
        }

        /// <summary>
        /// True when at least one row has this Id in this company.
        /// </summary>
        public bool ExisteReg(int id, int codempresa)
        {
            DBDatos xDatos = new DBDatos();
            DataRow xrow = xDatos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM GuiaHouse WHERE Id=" + id.ToString() + " AND codempresa=" + codempresa.ToString());
            return Convert.ToInt32(xrow["cantreg"]) > 0;
        }

        /// <summary>
        /// Returns the listing columns for every row of the company, newest Id first; the cost
        /// breakdown columns are not included.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos xDatos = new DBDatos();
            return xDatos.DatosTabla("SELECT Id,AgenciaOrigen,Cartas,Pqtes,Houses,Empty,MinLbs,PesoLbs,PesoKgs,Total,Factura,AWB,FechaHouse,FechaAWB,FechaCloseAWB,AWBCountryDestiny FROM GuiaHouse WHERE codempresa=" + codempresa.ToString() + " ORDER BY Id DESC");
        }

        /// <summary>
        /// Matches AWB exactly after quote doubling, newest Id first, with the same columns as
        /// ObtenerTodos.
        /// </summary>
        public DataTable BuscarPorAWB(int codempresa, string awb)
        {
            DBDatos xDatos = new DBDatos();
            return xDatos.DatosTabla("SELECT Id,AgenciaOrigen,Cartas,Pqtes,Houses,Empty,MinLbs,PesoLbs,PesoKgs,Total,Factura,AWB,FechaHouse,FechaAWB,FechaCloseAWB,AWBCountryDestiny FROM GuiaHouse WHERE codempresa=" + codempresa.ToString() + " AND AWB='" + SqlTexto(awb) + "' ORDER BY Id DESC");
        }

        /// <summary>
        /// Same listing as BuscarPorAWB plus IdAgencia, filtered by an exact match of the house
        /// argument on the Empty column.
        /// </summary>
        public DataTable BuscarPorHouse(int codempresa, string house)
        {
            DBDatos xDatos = new DBDatos();
            return xDatos.DatosTabla("SELECT Id,IdAgencia,AgenciaOrigen,Cartas,Pqtes,Houses,Empty,MinLbs,PesoLbs,PesoKgs,Total,Factura,AWB,FechaHouse,FechaAWB,FechaCloseAWB,AWBCountryDestiny FROM GuiaHouse WHERE codempresa=" + codempresa.ToString() + " AND Empty='" + SqlTexto(house) + "' ORDER BY Id DESC");
        }

        /// <summary>
        /// Sends every field, including the current Id, to sp_GuiaHouse_Guardar in one exec
        /// statement and takes the first column of the first returned row as the record's Id. That
        /// value is stored in pId so a later Modificar targets the same row; when no row comes
        /// back, 0 is returned and pId is left unchanged.
        /// </summary>
        public int Agregar()
        {
            DBDatos xDatos = new DBDatos();
            // Text fields are quoted after SqlTexto, numbers go through SqlNumero and the three
            // waybill dates through SqlFecha, so default dates reach the procedure as NULL;
            // iddestino is an int widened to double by SqlNumero.
            string cmd = "exec sp_GuiaHouse_Guardar @Id=" + pId.ToString() +
                ",@codempresa=" + pcodempresa.ToString() +
                ",@idAgencia=" + pIdAgencia.ToString() +
                ",@AgenciaOrigen='" + SqlTexto(pAgenciaOrigen) + "'" +
                ",@Cartas=" + pCartas.ToString() +
                ",@Pqtes=" + pPqtes.ToString() +
                ",@Houses=" + pHouses.ToString() +
                ",@Empty='" + SqlTexto(pEmpty) + "'" +
                ",@MinLbs=" + SqlNumero(pMinLbs) +
                ",@PesoLbs=" + SqlNumero(pPesoLbs) +
                ",@PesoKgs=" + SqlNumero(pPesoKgs) +
                ",@CxLbs=" + SqlNumero(pCxLbs) +
                ",@CxPesoSi=" + SqlNumero(pCxPesoSi) +
                ",@IVA=" + SqlNumero(pIVA) +
                ",@CxPesoCi=" + SqlNumero(pCxPesoCi) +
                ",@CxHouses=" + SqlNumero(pCxHouses) +
                ",@CxRetransportacion=" + SqlNumero(pCxRetransportacion) +
                ",@CxImpuestos=" + SqlNumero(pCxImpuestos) +
                ",@CxSeguro=" + SqlNumero(pCxSeguro) +
                ",@CxDomicilio=" + SqlNumero(pCxDomicilio) +
                ",@Total=" + SqlNumero(pTotal) +
                ",@Factura='" + SqlTexto(pFactura) + "'" +
                ",@Observaciones='" + SqlTexto(pObservaciones) + "'" +
                ",@AWB='" + SqlTexto(pAWB) + "'" +
                ",@FechaHouse=" + SqlFecha(pFechaHouse) +
                ",@FechaAWB=" + SqlFecha(pFechaAWB) +
                ",@FechaCloseAWB=" + SqlFecha(pFechaCloseAWB) +
                ",@AWBCountryDestiny='" + SqlTexto(pAWBCountryDestiny) + "'" +
                ",@InsuredValue=" + SqlNumero(pInsuredValue) +
                ",@ValorDeclarado=" + SqlNumero(pValorDeclarado) +
                ",@PercentSecure=" + SqlNumero(pPercentSecure) +
                ",@CxVariosCed=" + SqlNumero(pCxVariosCed) +
                ",@CxVariosTar=" + SqlNumero(pCxVariosTar) +
                ",@CxOtros=" + SqlNumero(pCxOtros) +
                ",@iddestino=" + SqlNumero(piddestino);

            DataRow row = xDatos.RegistroTabla(cmd);
            if (row != null)
            {
                pId = Convert.ToInt32(row[0]);
                return pId;
            }
            return 0;
        }

        private string SqlFechaHora(DateTime? fecha)
        {
            if (fecha == null)
            {
                return "NULL";
            }

            if (fecha.Value <= Convert.ToDateTime("1901-01-01"))
            {
                return "NULL";
            }

            return "'" + fecha.Value.ToString("yyyyMMdd HH:mm:ss") + "'";
        }

        /// <summary>
        /// Overwrites the row matching pId and pcodempresa with the current field values, so the
        /// object must carry a stored Id from the loading constructor or Agregar; with no match
        /// nothing changes and nothing is reported. IdAgencia, FechaCreacion and iddestino are not
        /// among the columns set.
        /// </summary>
        public void Modificar()
        {
            DBDatos xDatos = new DBDatos();
            string cmd = "UPDATE GuiaHouse SET AgenciaOrigen='" + SqlTexto(pAgenciaOrigen) + "',Cartas=" + pCartas.ToString() + ",Pqtes=" + pPqtes.ToString() + ",Houses=" + pHouses.ToString() + ",Empty='" + SqlTexto(pEmpty) + "',MinLbs=" + SqlNumero(pMinLbs) + ",PesoLbs=" + SqlNumero(pPesoLbs) + ",PesoKgs=" + SqlNumero(pPesoKgs) + ",CxLbs=" + SqlNumero(pCxLbs) + ",CxPesoSi=" + SqlNumero(pCxPesoSi) + ",IVA=" + SqlNumero(pIVA) + ",CxPesoCi=" + SqlNumero(pCxPesoCi) + ",CxHouses=" + SqlNumero(pCxHouses) + ",CxRetransportacion=" + SqlNumero(pCxRetransportacion) + ",CxImpuestos=" + SqlNumero(pCxImpuestos) + ",CxSeguro=" + SqlNumero(pCxSeguro) + ",CxDomicilio=" + SqlNumero(pCxDomicilio) + ",Total=" + SqlNumero(pTotal) + ",Factura='" + SqlTexto(pFactura) + "',Observaciones='" + SqlTexto(pObservaciones) + "',AWB='" + SqlTexto(pAWB) + "',FechaHouse=" + SqlFecha(pFechaHouse) + ",FechaAWB=" + SqlFecha(pFechaAWB) + ",FechaCloseAWB=" + SqlFecha(pFechaCloseAWB) + ",AWBCountryDestiny='" + SqlTexto(pAWBCountryDestiny) + "',InsuredValue=" + SqlNumero(pInsuredValue) + ",ValorDeclarado=" + SqlNumero(pValorDeclarado) + ",PercentSecure=" + SqlNumero(pPercentSecure) + ",CxVariosCed=" + SqlNumero(pCxVariosCed) + ",CxVariosTar=" + SqlNumero(pCxVariosTar) + ",CxOtros=" + SqlNumero(pCxOtros) + " WHERE Id=" + pId.ToString() + " AND codempresa=" + pcodempresa.ToString();
            xDatos.ActualizarTabla(cmd);
        }

        /// <summary>
        /// Deletes by the given id and company, not by this object's fields, and leaves the
        /// object's fields as they were.
        /// </summary>
        public void Eliminar(int id, int codempresa)
        {
            DBDatos xDatos = new DBDatos();
            string cmd = "DELETE GuiaHouse WHERE Id=" + id.ToString() + " AND codempresa=" + codempresa.ToString();
            xDatos.ActualizarTabla(cmd);
        }
    }
}
