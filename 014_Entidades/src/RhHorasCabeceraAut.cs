/*
 * Reads the headers of authorized hour batches from RhHorasCabeceraAut and the hour lines linked
 * to them in RhHoras. The id constructor loads one header into the properties. The other methods
 * return DataTables straight from SQL, looked up by company and period or by header id. No method
 * here writes to the database, so the totals and annulment fields are only ever read.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhHorasCabeceraAut
    {
        public int id { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        public string pc { get; set; }
        public int totalEmpleados { get; set; }
        public decimal totalHorasE { get; set; }
        public decimal totalHorasS { get; set; }
        public int anulado { get; set; }
        public DateTime fechaAnula { get; set; }
        public string usuarioAnula { get; set; }
        public string motivoAnula { get; set; }
        public string observacion { get; set; }

        public RhHorasCabeceraAut()
        {
            // anulado 0 matches the filter ObtenerActivaPorPeriodo uses, and every date field
            // starts at the same fixed early default.
            this.id = 0; this.codempresa = 0; this.mes = 0; this.anio = 0;
            this.fechaDesde = new DateTime(1900, 1, 1); this.fechaHasta = new DateTime(1900, 1, 1);
            this.fechainc = DateTime.Now; this.usuario = ""; this.pc = "";
            this.totalEmpleados = 0; this.totalHorasE = 0; this.totalHorasS = 0;
            this.anulado = 0; this.fechaAnula = new DateTime(1900, 1, 1); this.usuarioAnula = ""; this.motivoAnula = "";
            this.observacion = "";
        }

        public RhHorasCabeceraAut(int pId) : this()
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT id,codempresa,mes,anio,fechaDesde,fechaHasta,fechainc,usuario,pc," +
                "totalEmpleados,totalHorasE,totalHorasS,anulado,fechaAnula,usuarioAnula,motivoAnula,observacion " +
                "FROM RhHorasCabeceraAut WHERE id=" + pId);
            // If the id is not found, the defaults stay in place, including id 0.
            if (loFila == null) return;
            this.id            = Convert.ToInt32(loFila["id"]);
            this.codempresa    = Convert.ToInt32(loFila["codempresa"]);
            this.mes           = Convert.ToInt32(loFila["mes"]);
            this.anio          = Convert.ToInt32(loFila["anio"]);
            this.fechaDesde    = Convert.ToDateTime(loFila["fechaDesde"]);
            this.fechaHasta    = Convert.ToDateTime(loFila["fechaHasta"]);
            this.fechainc      = Convert.ToDateTime(loFila["fechainc"]);
            this.usuario       = loFila["usuario"].ToString();
            this.pc            = loFila["pc"].ToString();
            this.totalEmpleados= Convert.ToInt32(loFila["totalEmpleados"]);
            // The hour totals are read as decimal, so fractional hours survive the conversion.
            this.totalHorasE   = Convert.ToDecimal(loFila["totalHorasE"]);
            this.totalHorasS   = Convert.ToDecimal(loFila["totalHorasS"]);
            this.anulado       = Convert.ToInt32(loFila["anulado"]);
            this.fechaAnula    = Convert.ToDateTime(loFila["fechaAnula"]);
            this.usuarioAnula  = loFila["usuarioAnula"].ToString();
            this.motivoAnula   = loFila["motivoAnula"].ToString();
            this.observacion   = loFila["observacion"].ToString();
        }

        public DataTable ObtenerHistorial(int pCodEmpresa)
        {
            DBDatos loDatos = new DBDatos();
            // anio is returned under the alias Anio, so code that reads this table by column name
            // must use that spelling. Rows come newest year and month first, and within one period
            // the highest id comes first.
            string laSql = "SELECT id, mes, anio AS Anio, fechaDesde, fechaHasta, fechainc, usuario, pc, " +
                           "totalEmpleados, totalHorasE, totalHorasS, anulado, fechaAnula, usuarioAnula, motivoAnula, observacion " +
                           "FROM RhHorasCabeceraAut WHERE codempresa=" + pCodEmpresa + " ORDER BY anio DESC, mes DESC, id DESC";
            return loDatos.DatosTabla(laSql);
        }

        public DataTable ObtenerActivaPorPeriodo(int pCodEmpresa, int pMes, int pAnio)
        {
            DBDatos loDatos = new DBDatos();
            // Among the period's headers with anulado 0, TOP 1 with ORDER BY id DESC keeps only
            // the one with the highest id. The table is empty when no such header exists or every
            // one is annulled.
            string laSql = "SELECT TOP 1 id, mes, anio AS Anio, fechaDesde, fechaHasta, fechainc, usuario, pc, " +
                           "totalEmpleados, totalHorasE, totalHorasS, anulado " +
                           "FROM RhHorasCabeceraAut WHERE codempresa=" + pCodEmpresa +
                           " AND mes=" + pMes + " AND anio=" + pAnio + " AND anulado=0 ORDER BY id DESC";
            return loDatos.DatosTabla(laSql);
        }

        public DataTable ObtenerDetalle(int pId)
        {
            DBDatos loDatos = new DBDatos();
            // Lists the RhHoras lines whose codCabeceraAut equals the given id, including annulled
            // lines, because the query does not filter on anulado. The employee name comes from
            // rhempleado within the same company and becomes '' when nothing matches. Codes E, S,
            // F and A are turned into labels, and any other code is shown as stored.
            string laSql =
                "SELECT h.registro, h.codempleado, " +
                "  isnull((SELECT nombres+' '+apellidos FROM rhempleado e WHERE e.codempresa=h.codempresa AND e.codempleado=h.codempleado),'') AS empleado, " +
                "  CASE h.tipo WHEN 'E' THEN 'H Extras' WHEN 'S' THEN 'H Suplementarias' WHEN 'F' THEN 'Faltas' WHEN 'A' THEN 'Atrasos' ELSE h.tipo END AS tipo, " +
                "  h.horas, h.fecha, h.fechainc, h.anulado, h.fechaAnula, h.usuarioAnula " +
                "FROM RhHoras h WHERE h.codCabeceraAut=" + pId + " ORDER BY h.fecha, h.codempleado, h.tipo";
            return loDatos.DatosTabla(laSql);
        }
    }
}
