/*
 * Maps the shift schedule rules of RhReglaTurno, keyed by company, area code and shift code. Each
 * rule holds entry and exit times, a days-of-week string, and break and lateness-tolerance
 * minutes. The constructor, Existe, Guardar and Eliminar all build the same three-part WHERE
 * clause, where a null area becomes '' and a null shift code becomes 'D', matching the constructor
 * default. Guardar picks UPDATE or INSERT by asking Existe about the key currently in the
 * properties.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhReglaTurno
    {
        public int codempresa { get; set; }
        public string codArea { get; set; }
        public string codTurno { get; set; }
        public TimeSpan horaEntrada { get; set; }
        public TimeSpan horaSalida { get; set; }
        public string diasSemana { get; set; }
        public int minutosAlmuerzo { get; set; }
        public int minutosMerienda { get; set; }
        public int minutosBreak { get; set; }
        public int toleranciaAtrasoMin { get; set; }

        public RhReglaTurno()
        {
            // 'D' and the diasSemana default "1111100" are also what Agregar and Modificar write
            // when those properties are null.
            this.codempresa = 0; this.codArea = ""; this.codTurno = "D";
            this.horaEntrada = TimeSpan.Zero; this.horaSalida = TimeSpan.Zero;
            this.diasSemana = "1111100"; this.minutosAlmuerzo = 0; this.minutosMerienda = 0; this.minutosBreak = 0;
            this.toleranciaAtrasoMin = 0;
        }

        public RhReglaTurno(int pCodEmpresa, string pCodArea, string pCodTurno) : this()
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT codempresa,codArea,codTurno,horaEntrada,horaSalida,diasSemana,minutosAlmuerzo,minutosMerienda,minutosBreak,toleranciaAtrasoMin " +
                "FROM RhReglaTurno WHERE codempresa=" + pCodEmpresa + " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' AND codTurno='" + (pCodTurno ?? "D").Replace("'", "''") + "'");
            // When nothing matches, the defaults stay, including codTurno 'D' and an empty
            // codArea, rather than the requested key.
            if (loFila == null) return;
            this.codempresa       = Convert.ToInt32(loFila["codempresa"]);
            this.codArea          = loFila["codArea"].ToString();
            this.codTurno         = loFila["codTurno"].ToString();
            // The direct casts require these columns to come back as TimeSpan; any other type,
            // DBNull included, throws InvalidCastException.
            this.horaEntrada      = (TimeSpan)loFila["horaEntrada"];
            this.horaSalida       = (TimeSpan)loFila["horaSalida"];
            this.diasSemana       = loFila["diasSemana"].ToString();
            this.minutosAlmuerzo  = Convert.ToInt32(loFila["minutosAlmuerzo"]);
            this.minutosMerienda  = Convert.ToInt32(loFila["minutosMerienda"]);
            this.minutosBreak     = Convert.ToInt32(loFila["minutosBreak"]);
            this.toleranciaAtrasoMin = Convert.ToInt32(loFila["toleranciaAtrasoMin"]);
        }

        public bool Existe(int pCodEmpresa, string pCodArea, string pCodTurno)
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS c FROM RhReglaTurno WHERE codempresa=" + pCodEmpresa +
                " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' AND codTurno='" + (pCodTurno ?? "D").Replace("'", "''") + "'");
            // COUNT(*) yields a single row, so a count above zero means the three-part key already
            // exists.
            return Convert.ToInt32(loFila["c"]) > 0;
        }

        public DataTable ObtenerPorArea(int pCodEmpresa, string pCodArea)
        {
            DBDatos loDatos = new DBDatos();
            // Returns one area's shifts ordered by shift code, without the area-name lookup that
            // ObtenerTodos adds.
            string laSql = "SELECT codArea, codTurno, horaEntrada, horaSalida, diasSemana, minutosAlmuerzo, minutosMerienda, minutosBreak, toleranciaAtrasoMin " +
                        "FROM RhReglaTurno WHERE codempresa=" + pCodEmpresa +
                        " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' ORDER BY codTurno";
            return loDatos.DatosTabla(laSql);
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos loDatos = new DBDatos();
            string laSql =
                "SELECT t.codArea, " +
                "       isnull((SELECT nombre FROM rhauxiliares WHERE tipo='AREA' AND codigo=t.codArea AND codempresa=t.codempresa),t.codArea) AS nombreArea, " +
                "       t.codTurno, t.horaEntrada, t.horaSalida, t.diasSemana, t.minutosAlmuerzo, t.minutosMerienda, t.minutosBreak, t.toleranciaAtrasoMin " +
                "FROM RhReglaTurno t WHERE t.codempresa=" + pCodEmpresa + " ORDER BY t.codArea, t.codTurno";
            return loDatos.DatosTabla(laSql);
        }

        public void Agregar()
        {
            DBDatos loDatos = new DBDatos();
            // hh\:mm writes only the hours and minutes, so 07:30:45 is stored as '07:30'. A
            // TimeSpan of one day or more loses its days, so 1.02:00 becomes '02:00'.
            string laSql =
                "INSERT INTO RhReglaTurno (codempresa,codArea,codTurno,horaEntrada,horaSalida,diasSemana,minutosAlmuerzo,minutosMerienda,minutosBreak,toleranciaAtrasoMin) VALUES (" +
                codempresa + ",'" + (codArea ?? "").Replace("'", "''") + "','" + (codTurno ?? "D").Replace("'", "''") + "'," +
                "'" + horaEntrada.ToString(@"hh\:mm") + "','" + horaSalida.ToString(@"hh\:mm") + "','" + (diasSemana ?? "1111100").Replace("'", "''") + "'," +
                minutosAlmuerzo + "," + minutosMerienda + "," + minutosBreak + "," + toleranciaAtrasoMin + ")";
            loDatos.ActualizarTabla(laSql);
        }

        public void Modificar()
        {
            DBDatos loDatos = new DBDatos();
            // Only the schedule columns change, and the key fields serve only to find the row.
            // Moving a rule to another area or shift therefore takes Eliminar followed by Agregar.
            string laSql =
                "UPDATE RhReglaTurno SET horaEntrada='" + horaEntrada.ToString(@"hh\:mm") + "',horaSalida='" + horaSalida.ToString(@"hh\:mm") +
                "',diasSemana='" + (diasSemana ?? "1111100").Replace("'", "''") + "',minutosAlmuerzo=" + minutosAlmuerzo +
                ",minutosMerienda=" + minutosMerienda + ",minutosBreak=" + minutosBreak +
                ",toleranciaAtrasoMin=" + toleranciaAtrasoMin +
                " WHERE codempresa=" + codempresa + " AND codArea='" + (codArea ?? "").Replace("'", "''") + "' AND codTurno='" + (codTurno ?? "D").Replace("'", "''") + "'";
            loDatos.ActualizarTabla(laSql);
        }

        public void Guardar()
        {
            if (Existe(codempresa, codArea, codTurno)) Modificar(); else Agregar();
        }

        public void Eliminar(int pCodEmpresa, string pCodArea, string pCodTurno)
        {
            DBDatos loDatos = new DBDatos();
            // Deletes by the arguments passed in, not by this object's properties, so the instance
            // need not be loaded first; a key with no row deletes nothing.
            loDatos.ActualizarTabla("DELETE FROM RhReglaTurno WHERE codempresa=" + pCodEmpresa +
                " AND codArea='" + (pCodArea ?? "").Replace("'", "''") + "' AND codTurno='" + (pCodTurno ?? "D").Replace("'", "''") + "'");
        }
    }
}
