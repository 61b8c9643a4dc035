/*
 * Maps one RhGrupoRotacion row to an object and works out which shift, 'D' or 'N', a group has on
 * a given date. The id constructor fills the properties from the database. Guardar writes them
 * back with an INSERT when id is 0 or less and with an UPDATE otherwise. TurnoDelDia uses only the
 * in-memory day counts, anchor date and turnoInicial, so it works the same on a loaded object or
 * an unsaved one.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class RhGrupoRotacion
    {
        public int id { get; set; }
        public int codempresa { get; set; }
        public string nombre { get; set; }
        public string tipoCiclo { get; set; }
        public int diasDiurno { get; set; }
        public int diasNocturno { get; set; }
        public DateTime fechaAncla { get; set; }
        public string turnoInicial { get; set; }
        public int activo { get; set; }
        public DateTime fechainc { get; set; }
        public string usuario { get; set; }
        public string observacion { get; set; }

        public RhGrupoRotacion()
        {
            this.id = 0; this.codempresa = 0; this.nombre = "";
            this.tipoCiclo = "CUSTOM"; this.diasDiurno = 0; this.diasNocturno = 0;
            this.fechaAncla = new DateTime(1900, 1, 1); this.turnoInicial = "D"; this.activo = 1;
            this.fechainc = DateTime.Now; this.usuario = ""; this.observacion = "";
        }

        public RhGrupoRotacion(int pId) : this()
        {
            DBDatos loDatos = new DBDatos();
            DataRow loFila = loDatos.RegistroTabla(
                "SELECT id,codempresa,nombre,tipoCiclo,diasDiurno,diasNocturno,fechaAncla,turnoInicial,activo,fechainc,usuario,observacion " +
                "FROM RhGrupoRotacion WHERE id=" + pId);
            // When no row matches, the defaults from the parameterless constructor stay in place,
            // including id 0, so a later Guardar would insert a new row.
            if (loFila == null) return;
            this.id           = Convert.ToInt32(loFila["id"]);
            this.codempresa   = Convert.ToInt32(loFila["codempresa"]);
            this.nombre       = loFila["nombre"].ToString();
            this.tipoCiclo    = loFila["tipoCiclo"].ToString();
            this.diasDiurno   = Convert.ToInt32(loFila["diasDiurno"]);
            this.diasNocturno = Convert.ToInt32(loFila["diasNocturno"]);
            this.fechaAncla   = Convert.ToDateTime(loFila["fechaAncla"]);
            this.turnoInicial = loFila["turnoInicial"].ToString();
            this.activo       = Convert.ToInt32(loFila["activo"]);
            this.fechainc     = Convert.ToDateTime(loFila["fechainc"]);
            this.usuario      = loFila["usuario"].ToString();
            this.observacion  = loFila["observacion"].ToString();
        }

        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            DBDatos loDatos = new DBDatos();
            // Returns the rows for one company with higher activo values first (1 before 0), then
            // sorted alphabetically by name.
            string laSql = "SELECT id, nombre, tipoCiclo, diasDiurno, diasNocturno, fechaAncla, turnoInicial, activo, fechainc, usuario, observacion " +
                        "FROM RhGrupoRotacion WHERE codempresa=" + pCodEmpresa + " ORDER BY activo DESC, nombre";
            return loDatos.DatosTabla(laSql);
        }

        public int Agregar()
        {
            DBDatos loDatos = new DBDatos();
            // The INSERT and SELECT SCOPE_IDENTITY() run in one batch so the identity created by
            // this insert comes back in the same call. fechainc is set by the server with
            // getdate() rather than from the property, and fechaAncla is written as yyyyMMdd text.
            string laSql =
                "INSERT INTO RhGrupoRotacion (codempresa,nombre,tipoCiclo,diasDiurno,diasNocturno,fechaAncla,turnoInicial,activo,fechainc,usuario,observacion) VALUES (" +
                codempresa + ",'" + (nombre ?? "").Replace("'", "''") + "','" + (tipoCiclo ?? "CUSTOM").Replace("'", "''") + "'," +
                diasDiurno + "," + diasNocturno + ",'" + fechaAncla.ToString("yyyyMMdd") + "','" + (turnoInicial ?? "D").Replace("'", "''") + "'," +
                activo + ",getdate(),'" + (usuario ?? "").Replace("'", "''") + "','" + (observacion ?? "").Replace("'", "''") + "');" +
                "SELECT SCOPE_IDENTITY() AS id;";
            DataRow loFila = loDatos.RegistroTabla(laSql);
            // Storing the new id makes a second Guardar on this object update the row instead of
            // inserting it again; id stays 0 if no row comes back.
            id = loFila != null ? Convert.ToInt32(loFila["id"]) : 0;
            return id;
        }

        public void Modificar()
        {
            DBDatos loDatos = new DBDatos();
            // Only the rotation settings and observacion are written; codempresa, usuario and
            // fechainc keep their stored values.
            string laSql =
                "UPDATE RhGrupoRotacion SET nombre='" + (nombre ?? "").Replace("'", "''") + "',tipoCiclo='" + (tipoCiclo ?? "CUSTOM").Replace("'", "''") +
                "',diasDiurno=" + diasDiurno + ",diasNocturno=" + diasNocturno +
                ",fechaAncla='" + fechaAncla.ToString("yyyyMMdd") + "',turnoInicial='" + (turnoInicial ?? "D").Replace("'", "''") +
                "',activo=" + activo + ",observacion='" + (observacion ?? "").Replace("'", "''") + "' WHERE id=" + id;
            loDatos.ActualizarTabla(laSql);
        }

        public void Guardar()
        {
            if (id > 0) Modificar(); else Agregar();
        }

        /// <summary>
        /// Para el grupo actual, devuelve 'D' o 'N' segun la fecha, a partir del ancla
        /// y la secuencia diurno/nocturno.
        /// </summary>
        public string TurnoDelDia(DateTime fecha)
        {
            int lnCiclo = diasDiurno + diasNocturno;
            // A cycle of zero or less has no position to compute, and returning here also avoids a
            // modulo by zero below.
            if (lnCiclo <= 0) return turnoInicial;
            int lnDif = (int)(fecha.Date - fechaAncla.Date).TotalDays;
            // Example: diasDiurno 4 and diasNocturno 3 give a 7-day cycle. A date 9 days after the
            // anchor gives lnPos 2. A date 2 days before it gives lnDif -2, and C# % keeps the
            // sign, so the result is -2; adding the cycle before the second % turns it into 5.
            int lnPos = ((lnDif % lnCiclo) + lnCiclo) % lnCiclo;
            // Si la secuencia guardada inicia en nocturno, primero van los dias nocturnos.
            bool mostrarD = (turnoInicial == "N") ? lnPos >= diasNocturno : lnPos < diasDiurno;
            // Any turnoInicial other than exactly 'N', including 'D' or lowercase 'n', counts as
            // days-first. With 4 days, 3 nights and 'N', positions 0 to 2 give 'N' and positions 3
            // to 6 give 'D'; with 'D', lnPos 2 gives 'D' and lnPos 5 gives 'N'.
            return mostrarD ? "D" : "N";
        }
    }
}
