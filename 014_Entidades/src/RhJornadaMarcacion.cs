/*
 * Returns the non-voided punches of one detected workday, sorted by their stored order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Entidades
{
    public class RhJornadaMarcacion
    {
        public DataTable ObtenerPorJornada(long idJornada)
        {
            return (new DBAccess.DBDatos()).DatosTabla("SELECT orden,fechaHora,funcion,MarcacionId FROM RhJornadaMarcacion WHERE idJornada=" + idJornada.ToString() + " AND anulado=0 ORDER BY orden");
        }
    }
}
