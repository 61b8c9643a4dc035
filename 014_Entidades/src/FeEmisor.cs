/*
 * Maintains the issuer record for each company and reads the documents still waiting to be
 * invoiced electronically. It also clears a document's stored status. As in FeConf, each method
 * builds one SQL string, runs it on a fresh DBDatos and holds no state. Quotes in text arguments
 * are escaped by SqlTexto. MuestraDatos, Agregar and Modificar share one column set. Eliminar
 * removes the status row that ObtenerPendientes joins to each pending document.
 */
using System;
using DBAccess;
using System.Data;

namespace Entidades
{
    public class FeEmisor
    {
        public FeEmisor()
        {
        }

        /// <summary>
        /// Escapes quotes by doubling them, for example it's becomes it''s. Null is returned
        /// unchanged.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns the issuer row of one company. A null emission date is replaced by the server's
        /// current date, and a null signature path or password is replaced by a blank string, so
        /// readers need no null check on those three columns.
        /// </summary>
        public DataTable MuestraDatos(int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla(" SELECT  d_RUC,d_NombreRazonSoc,d_nombreComercial,d_dirmatriz,d_direstablecimiento,d_codestablecimiento,d_codptoemision, "
            + "b_contribuyenteesp,d_numeroespecial,b_obligadoconta,d_logo,n_tiempomaxespera,isnull(f_emision,getdate()) as f_emision, "
            + "isnull(d_RutaFirma,'') as d_RutaFirma, isnull(d_pwdfirma,'') as d_pwdfirma,c_ambiente "
            + " FROM t_facturacionemisor where codempresa=" + codempresa));
        }

        /// <summary>
        /// The LEFT JOIN keeps documents that have no status row yet and shows a blank status and
        /// message for them. Rows with an empty name, RUC or document number are left out.
        /// SqlString is appended word for word after the company filter, so it has to start with a
        /// connector such as AND or with an ORDER BY.
        /// </summary>
        public DataTable ObtenerPendientes(string SqlString, int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla("SELECT viewOpsxFacturar.TipoOp, viewOpsxFacturar.IdDoc, fec, Numdoc, ruc, nombre, IVA, Total, "
            + " d_tipoOp, isnull(d_EstadoComprobante, '') as d_EstadoComprobante, isnull(d_Mensaje, '') as d_Mensaje "
            + " FROM viewOpsxFacturar LEFT JOIN t_facturacionestadodocto  "
            + " ON viewOpsxFacturar.IdDoc = t_facturacionestadodocto.IdDoc  "
            + " AND viewOpsxFacturar.TipoOp = t_facturacionestadodocto.TipoOp  "
            + " WHERE nombre <> '' AND ruc <> '' and numdoc<>'' and empresa=" + codempresa + "  " + SqlString));
        }

        /// <summary>
        /// Finds the operation type from the document id and document number within one company.
        /// The table has no rows when nothing matches, and it can have more than one row.
        /// </summary>
        public DataTable  ObtenTipoOperacion(string pIdDoc, string psNoDoc, int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla(" SELECT TipoOp "
                                          + " FROM viewOpsxFacturar "
                                          + " WHERE IdDoc = '" + SqlTexto(pIdDoc) + "' AND Numdoc='" + SqlTexto(psNoDoc) + "' AND empresa=" + codempresa));
        }

        /// <summary>
        /// No filter, so the result holds the issuer rows of all companies.
        /// </summary>
        public DataTable ObtenerDatos()
        {
            DBDatos MyBD = new DBDatos();
            return (MyBD.DatosTabla(" SELECT d_NombreRazonSoc,d_RUC,c_ambiente "
                + "  FROM t_facturacionemisor"));
        }
        
        /// <summary>
        /// Every text argument is quoted, including the flags iContEsp and iObigaConta, the wait
        /// time and the date string Femision. The server interprets these values by each column's
        /// type. Only iAmbiente and codempresa are written as bare numbers.
        /// </summary>
        public void Agregar(string ruc, string NomRazonSoc,string NomComercial, string DireccionMatriz, string DirEstab, string CdEstablecimiento,
            string CodPuntEmision, string iContEsp,  string NroEspecial, string iObigaConta, string sLogo, string TiempoEspera, string Femision,
            string RutaFirma,string pwdfirma, int codempresa, Int16 iAmbiente)
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = "INSERT INTO t_facturacionemisor(d_RUC,d_NombreRazonSoc,d_nombreComercial,d_dirmatriz,d_direstablecimiento, "
            + "d_codestablecimiento,d_codptoemision,b_contribuyenteesp, d_numeroespecial, b_obligadoconta,d_logo,n_tiempomaxespera, "
            + " f_emision, d_RutaFirma, d_pwdfirma,c_ambiente,codempresa) "
            + " VALUES('" + SqlTexto(ruc) + "','" + SqlTexto(NomRazonSoc) + "','" + SqlTexto(NomComercial) + "','" + SqlTexto(DireccionMatriz) + "','" + SqlTexto(DirEstab) + "','" + SqlTexto(CdEstablecimiento) + "','" + SqlTexto(CodPuntEmision)
            + "','" + SqlTexto(iContEsp) + "','" + SqlTexto(NroEspecial) + "','" + SqlTexto(iObigaConta) + "','" + SqlTexto(sLogo) + "','" + SqlTexto(TiempoEspera) + "','" + SqlTexto(Femision) + "','" + SqlTexto(RutaFirma) + "','" + SqlTexto(pwdfirma) + "'," + iAmbiente +
            "," + codempresa + ")";
            MyBD.ActualizarTabla(psSQL);
        }

        /// <summary>
        /// Overwrites every column, the RUC included, on each issuer row of the company. If there
        /// is no such row nothing is written, because only Agregar creates one.
        /// </summary>
        public void Modificar(string ruc, string NomRazonSoc, string NomComercial, string DireccionMatriz, string DirEstab, string CdEstablecimiento,
            string CodPuntEmision, string iContEsp, string NroEspecial, string iObigaConta, string sLogo, string TiempoEspera, string Femision,
            string RutaFirma, string pwdfirma, int codempresa, Int16 iAmbiente)
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = " UPDATE  t_facturacionemisor" 
                           + " SET d_RUC='" + SqlTexto(ruc) + "',d_NombreRazonSoc='" + SqlTexto(NomRazonSoc) + "',d_nombreComercial='" + SqlTexto(NomComercial) + "', "
                                + "d_dirmatriz='" + SqlTexto(DireccionMatriz) + "',d_direstablecimiento='" + SqlTexto(DirEstab) + "', "
                                + " d_codestablecimiento='" + SqlTexto(CdEstablecimiento) + "',d_codptoemision='" + SqlTexto(CodPuntEmision) + "', " 
                                + " b_contribuyenteesp='" + SqlTexto(iContEsp) + "',d_numeroespecial ='" + SqlTexto(NroEspecial) + "', "
                                + " b_obligadoconta='" + SqlTexto(iObigaConta) + "', "
                                + "d_logo='" + SqlTexto(sLogo) + "',n_tiempomaxespera ='" + SqlTexto(TiempoEspera) + "', f_emision='" + SqlTexto(Femision) + "', "
                                + "d_RutaFirma='" + SqlTexto(RutaFirma) + "', "
                                + "d_pwdfirma='" + SqlTexto(pwdfirma) + "',c_ambiente=" + iAmbiente + " where codempresa=" + codempresa;

            MyBD.ActualizarTabla(psSQL);
        }

        /// <summary>
        /// Removes the stored status of one document. ObtenerPendientes then shows that document
        /// with a blank status and message.
        /// </summary>
        public void Eliminar(string piDocto, int piTipoOp, int codempresa)
        {
            DBDatos MyBD = new DBDatos();
            string psSQL = "DELETE FROM t_facturacionestadodocto WHERE IdDoc='" + SqlTexto(piDocto) + "' AND TipoOp=" + piTipoOp
                + " and codempresa=" + codempresa;
            MyBD.ActualizarTabla(psSQL);
        }
    }
}
