/*
 * Finds agent air waybills that have no matching GuiaAerea row yet and registers a chosen one as a
 * new GuiaAerea row. ObtenerPendientes reads AwbFullByAgent for one company. It splits each
 * waybill into a three-digit airline prefix and a number, looks up a destination code by country
 * name, and drops waybills already linked by idAWB2 or by prefix-number text. RegistrarEnGuiaAerea
 * takes those derived values back and inserts them in one transaction that repeats the same
 * duplicate test, so a row listed as pending is skipped if another call registered it first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class AwbFullPendienteGuiaAerea
    {
        /// <summary>
        /// Returns the pending waybills of one company with display aliases, a constant false
        /// Seleccionar bit column and the derived CodigoAerolinea, NumeroGuia and CodigoDestino.
        /// CodigoDestino is the trimmed codpais of the first RhPais row whose trimmed name equals
        /// the trimmed Country_Destiny, or empty when none matches.
        /// </summary>
        public DataTable ObtenerPendientes(int codempresa)
        {
            DBDatos xDatos = new DBDatos();

            // The leading semicolon ends any statement that might precede this one, since a WITH
            // for a common table expression must start its statement. Fuente trims Awb and splits
            // it only when the first three characters are all digits and the fourth is a hyphen: '
            // 123-4567 ' gives CodigoAerolinea '123' and NumeroGuia '4567', while 'AB-4567' gives
            // an empty CodigoAerolinea and NumeroGuia 'AB-4567'. Rows whose Awb is null or blank
            // are filtered out.
            string cmd =
                "; " +
                "WITH Fuente AS ( " +
                "SELECT " +
                "a.IdAWB, " +
                "a.Awb, " +
                "a.Country_Origin, " +
                "a.Country_Destiny, " +
                "a.Status, " +
                "a.Airline, " +
                "a.DateCreated, " +
                "a.IsClosed, " +
                "a.DateClose, " +
                "a.QtyHouses, " +
                "a.Kgs, " +
                "a.Pounds, " +
                "a.codempresa, " +
                "CASE " +
                "WHEN LEN(LTRIM(RTRIM(a.Awb)))>=4 " +
                "AND SUBSTRING(LTRIM(RTRIM(a.Awb)),4,1)='-' " +
                "AND LEFT(LTRIM(RTRIM(a.Awb)),3) NOT LIKE '%[^0-9]%' " +
                "THEN LEFT(LTRIM(RTRIM(a.Awb)),3) ELSE '' END AS CodigoAerolinea, " +
                "CASE " +
                "WHEN LEN(LTRIM(RTRIM(a.Awb)))>=4 " +
                "AND SUBSTRING(LTRIM(RTRIM(a.Awb)),4,1)='-' " +
                "AND LEFT(LTRIM(RTRIM(a.Awb)),3) NOT LIKE '%[^0-9]%' " +
                "THEN SUBSTRING(LTRIM(RTRIM(a.Awb)),5,LEN(LTRIM(RTRIM(a.Awb)))) " +
                "ELSE LTRIM(RTRIM(a.Awb)) END AS NumeroGuia, " +
                "ISNULL((SELECT TOP 1 LTRIM(RTRIM(rp.codpais)) FROM RhPais rp WHERE LTRIM(RTRIM(rp.nombre))=LTRIM(RTRIM(a.Country_Destiny))),'') AS CodigoDestino " +
                "FROM AwbFullByAgent a " +
                "WHERE a.codempresa=" + codempresa +
                " AND NULLIF(LTRIM(RTRIM(a.Awb)),'') IS NOT NULL " +
                ") " +
                "SELECT " +
                "CAST(0 AS bit) AS Seleccionar, " +
                "IdAWB, " +
                "Awb AS Guia, " +
                "Airline AS Aerolinea, " +
                "Country_Origin AS Origen, " +
                "Country_Destiny AS Destino, " +
                "Status AS Estado, " +
                "DateCreated AS FechaCreacion, " +
                "DateClose AS FechaCierre, " +
                "IsClosed AS Cerrada, " +
                "QtyHouses AS Houses, " +
                "Kgs, " +
                "Pounds AS Libras, " +
                "CodigoAerolinea, " +
                "NumeroGuia, " +
                "CodigoDestino " +
                "FROM Fuente f " +
                "WHERE NOT EXISTS ( " +
                "SELECT 1 FROM GuiaAerea g " +
                "WHERE g.codempresa=f.codempresa " +
                "AND (ISNULL(g.idAWB2,0)=f.IdAWB " +
                "OR LTRIM(RTRIM(g.codaerolinea))+'-'+LTRIM(RTRIM(g.codguia))=LTRIM(RTRIM(f.Awb)))) " +
                "ORDER BY DateCreated DESC,IdAWB DESC";

            // A waybill is left out when a GuiaAerea row of the same company has idAWB2 equal to
            // its IdAWB, or has trimmed codaerolinea, a hyphen and trimmed codguia equal to its
            // trimmed Awb, so '123' and '4567' hide '123-4567'. Results come newest DateCreated
            // first, then highest IdAWB.
            return xDatos.DatosTabla(cmd);
        }

        /// <summary>
        /// Inserts one GuiaAerea row for a waybill unless the company already has one with the same
        /// idAWB2 or the same trimmed airline code and guide number. Text inputs are trimmed and
        /// null becomes empty; the VarChar parameter sizes of 9, 120 and 5 bound what is sent.
        /// </summary>
        public bool RegistrarEnGuiaAerea(
            int idAwb,
            string codigoAerolinea,
            string numeroGuia,
            double libras,
            DateTime fechaCreacion,
            DateTime? fechaCierre,
            string codigoDestino,
            int codempresa)
        {
            DBDatos xDatos =
                new DBDatos();

            // The final date falls back to the creation date when no closing date is given or its
            // year is 1901 or earlier, so a closing value holding the 1901 default yields
            // fechaFinal equal to fechaCreacion.
            DateTime fechaFinal =
                fechaCierre != null &&
                fechaCierre.Value.Year > 1901

                    ? fechaCierre.Value
                    : fechaCreacion;

            // Libras is converted from double to decimal and sent as decimal(18,3); the insert
            // writes that same value to both lbtotal and lbpendientes.
            SqlParameter[] parametros =
            {
                new SqlParameter(
                    "@idAWB",
                    SqlDbType.Int)
                {
                    Value=idAwb
                },
                new SqlParameter(
                    "@codaerolinea",
                    SqlDbType.VarChar,
                    9)
                {
                    Value=(codigoAerolinea??string.Empty).Trim()
                },
                new SqlParameter(
                    "@codguia",
                    SqlDbType.VarChar,
                    120)
                {
                    Value=(numeroGuia??string.Empty).Trim()
                },
                new SqlParameter(
                    "@libras",
                    SqlDbType.Decimal)
                {
                    Precision=18,
                    Scale=3,
                    Value=Convert.ToDecimal(libras)
                },
                new SqlParameter(
                    "@emision",
                    SqlDbType.SmallDateTime)
                {
                    Value=fechaCreacion
                },
                new SqlParameter(
                    "@final",
                    SqlDbType.SmallDateTime)
                {
                    Value=fechaFinal
                },
                new SqlParameter(
                    "@destino",
                    SqlDbType.VarChar,
                    5)
                {
                    Value=(codigoDestino??string.Empty).Trim()
                },
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value=codempresa
                }
            };

            // XACT_ABORT makes any runtime error roll back the whole transaction. UPDLOCK with
            // HOLDLOCK keeps the locks from the existence check and from the MAX(codigo) read
            // until COMMIT, so two concurrent calls cannot both pass the check or compute the same
            // next codigo for one company. Codigo is one more than the company's highest, or 1
            // when it has none; fechainvoice is copied from emision.
            string cmd =
                "SET XACT_ABORT ON; " +
                "BEGIN TRAN; " +

                "IF NOT EXISTS ( " +
                "SELECT 1 FROM GuiaAerea WITH (UPDLOCK,HOLDLOCK) " +
                "WHERE codempresa=@codempresa " +
                "AND (ISNULL(idAWB2,0)=@idAWB " +
                "OR (LTRIM(RTRIM(codaerolinea))=LTRIM(RTRIM(@codaerolinea)) " +
                "AND LTRIM(RTRIM(codguia))=LTRIM(RTRIM(@codguia))))) " +

                "BEGIN " +
                "DECLARE @codigo INT; " +

                "SELECT @codigo=ISNULL(MAX(codigo),0)+1 " +
                "FROM GuiaAerea WITH (UPDLOCK,HOLDLOCK) " +
                "WHERE codempresa=@codempresa; " +

                "INSERT INTO GuiaAerea ( " +
                "codigo,codaerolinea,codguia,codempresa,lbtotal,lbpendientes, " +
                "gastos,ingresos,emision,final,invoice,fechainvoice,estado,tipo, " +
                "destino,importacion,idAWB2) " +

                "VALUES ( " +
                "@codigo,@codaerolinea,@codguia,@codempresa,@libras,@libras, " +
                "0,0,@emision,@final,'',@emision,'P','C',@destino,0,@idAWB); " +
                "END " +

                "COMMIT;";

            // Returns true only when EjecutarSqlParametrizado reports a value above zero; when the
            // existence check matches, the batch commits without inserting anything.
            return xDatos.EjecutarSqlParametrizado(
                cmd,
                parametros)>0;
        }
    }
}
