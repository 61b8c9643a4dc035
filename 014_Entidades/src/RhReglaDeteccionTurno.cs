/*
 * Lists every shift-detection rule of one company, active or not, sorted by area and then shift.
 * Each rule carries its expected times, windows for entry, two pauses and exit, pause duration
 * limits and tolerance.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhReglaDeteccionTurno
    {
        public DataTable ObtenerTodos(int codempresa)
        {
            return (new DBAccess.DBDatos()).DatosTabla("SELECT id,codArea,codTurno,horaEntradaEsperada,horaSalidaEsperada,entradaDesde,entradaHasta,pausa1Desde,pausa1Hasta,pausa2Desde,pausa2Hasta,salidaDesde,salidaHasta,minDuracionPausa,maxDuracionPausa,pausasRequeridas,minutosJornadaOrdinaria,toleranciaAtrasoMin,activo,usuario FROM RhReglaDeteccionTurno WHERE codempresa=" + codempresa.ToString() + " ORDER BY codArea,codTurno");
        }
    }
}
