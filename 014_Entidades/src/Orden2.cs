/*
 * Maps rows of the Orden2 table to an object and back, one row per codOrden2 within a company
 * (codempresa). The two-argument constructor loads one row through DBDatos.RegistroTabla into the
 * private fields, Agregar inserts the current field values, and Modificar rewrites the row matched
 * by pcodOrden2 and pcodempresa, so both must be set before saving. The other methods run
 * company-filtered queries and hand back a DataTable, a count or a flag. Every statement is built
 * by string concatenation: text values have single quotes doubled, dates go out as yyyyMMdd, and
 * doubles use the invariant culture. Each method creates its own DBDatos instance, so no
 * connection state is shared between calls.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Each instance mirrors one Orden2 row; the public properties read and write the p-prefixed
    /// fields directly with no validation.
    /// </summary>
    public class Orden2
    {
        #region Atributos
        /// <summary>
        /// Together with pcodempresa this identifies the row; Modificar uses both only in its WHERE
        /// clause and never changes them.
        /// </summary>
        private int pcodOrden2;
        private string pcodproveedor;
        /// <summary>
        /// When the loaded column is NULL, the constructor stores 1901-01-01 here instead of
        /// leaving DateTime.MinValue.
        /// </summary>
        private DateTime pfecemis;
        private DateTime pfecvenc;
        private DateTime pfecharegistro;
        private int pcondpago;
        private string pnrocontrol;
        private string pdescripcion;
        private double pporcdescuento;
        private double psubtotal;
        private double pimpuesto;
        private double potro;
        private double ptotal;
        private double psaldo;
        private string pimpuestostring;
        private int pcodempresa;
        private string pserie;
        private string pnrodoc;
        private string pstatus;
        private double pdescuento;
        private double pexento;
        private double ptarifaiva;
        private double pice;
        private double pirbp;
        private string pnumeroplanillaimp;
        /// <summary>
        /// Agregar leaves this column out of its INSERT; only Modificar writes it.
        /// </summary>
        private DateTime pfechainc;
        private string pcodsustento;
        private string ptipodoc;
        private string pformadepago1;
        private string pformadepago2;
        private int pretencion;
        /// <summary>
        /// ObtenerTodosGrid adds this to impuesto to show a single Impuesto column.
        /// </summary>
        private double pimpuesto5;
        private double ptarifaiva5;
        #endregion

        #region Propiedades
        public int codOrden2 { get => pcodOrden2; set => pcodOrden2 = value; }
        public string codproveedor { get => pcodproveedor; set => pcodproveedor = value; }
        public DateTime fecemis { get => pfecemis; set => pfecemis = value; }
        public DateTime fecvenc { get => pfecvenc; set => pfecvenc = value; }
        public DateTime fecharegistro { get => pfecharegistro; set => pfecharegistro = value; }
        public int condpago { get => pcondpago; set => pcondpago = value; }
        public string nrocontrol { get => pnrocontrol; set => pnrocontrol = value; }
        public string descripcion { get => pdescripcion; set => pdescripcion = value; }
        public double porcdescuento { get => pporcdescuento; set => pporcdescuento = value; }
        public double subtotal { get => psubtotal; set => psubtotal = value; }
        public double impuesto { get => pimpuesto; set => pimpuesto = value; }
        public double otro { get => potro; set => potro = value; }
        public double total { get => ptotal; set => ptotal = value; }
        public double saldo { get => psaldo; set => psaldo = value; }
        public string impuestostring { get => pimpuestostring; set => pimpuestostring = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public string serie { get => pserie; set => pserie = value; }
        public string nrodoc { get => pnrodoc; set => pnrodoc = value; }
        public string status { get => pstatus; set => pstatus = value; }
        public double descuento { get => pdescuento; set => pdescuento = value; }
        public double exento { get => pexento; set => pexento = value; }
        public double tarifaiva { get => ptarifaiva; set => ptarifaiva = value; }
        public double ice { get => pice; set => pice = value; }
        public double irbp { get => pirbp; set => pirbp = value; }
        public string numeroplanillaimp { get => pnumeroplanillaimp; set => pnumeroplanillaimp = value; }
        public DateTime fechainc { get => pfechainc; set => pfechainc = value; }
        public string codsustento { get => pcodsustento; set => pcodsustento = value; }
        public string tipodoc { get => ptipodoc; set => ptipodoc = value; }
        public string formadepago1 { get => pformadepago1; set => pformadepago1 = value; }
        public string formadepago2 { get => pformadepago2; set => pformadepago2 = value; }
        public int retencion { get => pretencion; set => pretencion = value; }
        public double impuesto5 { get => pimpuesto5; set => pimpuesto5 = value; }
        public double tarifaiva5 { get => ptarifaiva5; set => ptarifaiva5 = value; }
        #endregion

        #region Constructores
        /// <summary>
        /// Leaves CLR defaults: null strings, zero numbers and DateTime.MinValue dates. Agregar
        /// writes null strings as '' and turns a MinValue pfecvenc into 19010101.
        /// </summary>
        public Orden2() { }

        /// <summary>
        /// Loads the order with this code for this company. When no row comes back, every field is
        /// reset to '', 0 or 1901-01-01, so codOrden2 reads 0 afterwards.
        /// </summary>
        public Orden2(int codOrden2, int codEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            DataRow registro = objDatos.RegistroTabla(
                "SELECT codOrden2,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,impuesto5,tarifaiva5 " +
                "FROM Orden2 WHERE codOrden2=" + codOrden2.ToString() + " AND codempresa=" + codEmpresa.ToString());

            if (registro != null)
            {
                pcodOrden2 = Convert.ToInt32(registro["codOrden2"]);
                pcodproveedor = registro["codproveedor"].ToString();
                // A NULL column arrives as DBNull, whose ToString() is "", so a missing emission
                // date becomes 1901-01-01 rather than making Convert throw.
                pfecemis = registro["fecemis"].ToString() == "" ? DateTime.Parse("1901-01-01") : Convert.ToDateTime(registro["fecemis"]);
                pfecvenc = registro["fecvenc"].ToString() == "" ? DateTime.Parse("1901-01-01") : Convert.ToDateTime(registro["fecvenc"]);
                // Unlike fecemis and fecvenc, this date is converted without the empty check, so a
                // NULL here makes Convert.ToDateTime throw and the load expects the column to be
                // filled.
                pfecharegistro = Convert.ToDateTime(registro["fecharegistro"]);
                // Same empty check as the dates; a NULL condpago becomes 0.
                pcondpago = registro["condpago"].ToString() == "" ? 0 : Convert.ToInt32(registro["condpago"]);
                pnrocontrol = registro["nrocontrol"].ToString();
                pdescripcion = registro["descripcion"].ToString();
                pporcdescuento = registro["porcdescuento"].ToString() == "" ? 0 : Convert.ToDouble(registro["porcdescuento"]);
                psubtotal = registro["subtotal"].ToString() == "" ? 0 : Convert.ToDouble(registro["subtotal"]);
                pimpuesto = registro["impuesto"].ToString() == "" ? 0 : Convert.ToDouble(registro["impuesto"]);
                potro = registro["otro"].ToString() == "" ? 0 : Convert.ToDouble(registro["otro"]);
                ptotal = registro["total"].ToString() == "" ? 0 : Convert.ToDouble(registro["total"]);
                psaldo = registro["saldo"].ToString() == "" ? 0 : Convert.ToDouble(registro["saldo"]);
                pimpuestostring = registro["impuestostring"].ToString();
                // Converted directly; the WHERE clause already matched codempresa, so the column
                // holds the requested company code.
                pcodempresa = Convert.ToInt32(registro["codempresa"]);
                pserie = registro["serie"].ToString();
                pnrodoc = registro["nrodoc"].ToString();
                pstatus = registro["status"].ToString();
                // From descuento to tarifaiva5, numeric and date columns are converted without the
                // empty check, so a NULL in any of them raises an exception instead of giving 0.
                pdescuento = Convert.ToDouble(registro["descuento"]);
                pexento = Convert.ToDouble(registro["exento"]);
                ptarifaiva = Convert.ToDouble(registro["tarifaiva"]);
                pice = Convert.ToDouble(registro["ice"]);
                pirbp = Convert.ToDouble(registro["irbp"]);
                pnumeroplanillaimp = registro["numeroplanillaimp"].ToString();
                pfechainc = Convert.ToDateTime(registro["fechainc"]);
                pcodsustento = registro["codsustento"].ToString();
                ptipodoc = registro["tipodoc"].ToString();
                pformadepago1 = registro["formadepago1"].ToString();
                pformadepago2 = registro["formadepago2"].ToString();
                pretencion = Convert.ToInt32(registro["retencion"]);
                pimpuesto5 = Convert.ToDouble(registro["impuesto5"]);
                ptarifaiva5 = Convert.ToDouble(registro["tarifaiva5"]);
            }
            else
            {
                // Not-found branch: same defaults as the empty checks above, applied to every
                // field, including codempresa, which becomes 0 rather than the requested company.
                pcodOrden2 = 0; pcodproveedor = ""; pfecemis = DateTime.Parse("1901-01-01"); pfecvenc = DateTime.Parse("1901-01-01");
                pfecharegistro = DateTime.Parse("1901-01-01"); pcondpago = 0; pnrocontrol = ""; pdescripcion = "";
                pporcdescuento = 0; psubtotal = 0; pimpuesto = 0; potro = 0; ptotal = 0; psaldo = 0; pimpuestostring = "";
                pcodempresa = 0; pserie = ""; pnrodoc = ""; pstatus = ""; pdescuento = 0; pexento = 0; ptarifaiva = 0;
                pice = 0; pirbp = 0; pnumeroplanillaimp = ""; pfechainc = DateTime.Parse("1901-01-01"); pcodsustento = "";
                ptipodoc = ""; pformadepago1 = ""; pformadepago2 = ""; pretencion = 0; pimpuesto5 = 0; ptarifaiva5 = 0;
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Runs the stored procedure spcorreOrdenCompra2 for the company and parses the first
        /// column of the returned row as an int. int.Parse throws if that value is not an integer
        /// string, and indexing fails if RegistroTabla returns null.
        /// </summary>
        public int ObtenerNumero(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            return int.Parse(objDatos.RegistroTabla("exec spcorreOrdenCompra2 " + codempresa.ToString() + " ")[0].ToString());
        }
        /// <summary>
        /// COUNT(*) always yields one row, so this returns 0 for a company with no orders rather
        /// than failing.
        /// </summary>
        public int CantReg(int codEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            return Convert.ToInt32(objDatos.RegistroTabla("SELECT ISNULL(COUNT(*),0) AS cantreg FROM Orden2 WHERE codempresa=" + codEmpresa.ToString())["cantreg"]);
        }
        /// <summary>
        /// Same count query narrowed to one code; true when at least one row matches, which
        /// ExisteReg checks before any load.
        /// </summary>
        public bool ExisteReg(int codOrden2, int codEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            DataRow registro = objDatos.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS cantreg FROM Orden2 WHERE codOrden2=" + codOrden2.ToString() + " AND codempresa=" + codEmpresa.ToString());
            return Convert.ToInt32(registro["cantreg"]) > 0;
        }
        /// <summary>
        /// Same column list as the constructor, newest first by descending codOrden2.
        /// </summary>
        public DataTable ObtenerTodos(int codEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla("SELECT codOrden2,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,impuesto5,tarifaiva5 FROM Orden2 WHERE codempresa=" + codEmpresa.ToString() + " ORDER BY codOrden2 DESC");
        }
        /// <summary>
        /// Returns the single matching row as a table with 36 columns: the 33 usual ones, then an
        /// empty-string literal, then ice and irbp again. Callers reading by position rely on this
        /// order.
        /// </summary>
        public DataTable Top2(int codcompra, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla("select codOrden2,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,fechainc,codsustento,tipodoc,formadepago1,formadepago2,retencion,impuesto5,tarifaiva5,'',ice,irbp  FROM orden2 where  codempresa=" + codempresa.ToString() + " and codOrden2= " + codcompra.ToString());
        }

        /// <summary>
        /// At most one row holding the highest codOrden2 of the company; an empty table when the
        /// company has no orders. IniciaOrden2 runs the same query.
        /// </summary>
        public DataTable IniciaOrden(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla("select top 1 codOrden2 from Orden2 where codempresa=" + codempresa.ToString() + " order by codOrden2 desc");
        }
        /// <summary>
        /// Sets only the status and stamps fechaautorizacion with the server clock (getdate()). A
        /// null estado is stored as '', which ObtenerTodosGrid shows as PENDIENTE.
        /// </summary>
        public void CambiarEstadoOC(string estado, int oc, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            string sql = "update Orden2 set [status]='" + (estado ?? "").Replace("'", "''") + "',fechaautorizacion=getdate() where codorden2=" + oc.ToString() + " and codempresa=" + codempresa.ToString() + "";
            objDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Builds display columns with Spanish headers. Status codes map as APR to APROBADO, ANU to
        /// ANULADO and '' to PENDIENTE; any other code shows ''. Impuesto is the SQL sum, e.g. 12
        /// plus 3 gives 15, and the sum is NULL if either column is NULL.
        /// </summary>
        public DataTable ObtenerTodosGrid(int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla("select codorden2 as Codigo,  codproveedor as Proveedor ,nrodoc as Documento, fecemis as Fecha,condpago as Plazo,(Impuesto+Impuesto5) as Impuesto,Total,  CASE WHEN [STATUS]='APR' THEN 'APROBADO' WHEN [STATUS]='ANU' THEN 'ANULADO' WHEN [STATUS]='' THEN 'PENDIENTE' ELSE '' END AS Estado From orden2 where codempresa = " + codempresa.ToString() + " order by codorden2 desc");
        }

        /// <summary>
        /// Matches criterio as a substring of the order code, description, supplier code, supplier
        /// name (looked up per row) or fecemis in style 103 (dd/mm/yyyy). Only orders with status
        /// APR are returned. % and _ in criterio still act as LIKE wildcards, and a null criterio
        /// throws on Replace.
        /// </summary>
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla("SELECT 'C' as Tipo, codorden2 as codcompra,codproveedor,fecemis,nrodoc as Documento,total,(select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor) as nombreproveedor FROM orden2 p where (status<>'ANU') and (codorden2 like '%" + criterio.Replace("'", "''") + "%' or descripcion like '%" + criterio.Replace("'", "''") + "%' or codproveedor like '%" + criterio.Replace("'", "''") + "%'  or ((select top 1 nombre from proveedor c where c.codempresa=p.codempresa and c.codproveedor=p.codproveedor ) like '%" + criterio.Replace("'", "''") + "%' ) or CONVERT(VARCHAR, fecemis, 103) like '%" + criterio.Replace("'", "''") + "%' ) and codempresa=" + codempresa.ToString() + " and [status]='APR' order by codorden2 desc ");
        }

        /// <summary>
        /// Inserts the current fields as a new row. codOrden2 is taken from the field, so it must
        /// be assigned before the call and must not collide with an existing order of the company.
        /// </summary>
        public void Agregar()
        {
            DBDatos objDatos = new DBDatos();
            // With the invariant culture, 12.5 is written as 12.5. A culture that used 12,5 would
            // add an extra comma and shift every following value in the list.
            var culture = CultureInfo.InvariantCulture;
            string sql = "INSERT INTO Orden2(codOrden2,codproveedor,fecemis,fecvenc,fecharegistro,condpago,nrocontrol,descripcion,porcdescuento,subtotal,impuesto,otro,total,saldo,impuestostring,codempresa,serie,nrodoc,[status],descuento,exento,tarifaiva,ice,irbp,numeroplanillaimp,codsustento,tipodoc,formadepago1,formadepago2,retencion,impuesto5,tarifaiva5) " +
                "VALUES (" + pcodOrden2.ToString() + ",'" + (pcodproveedor ?? "").Replace("'", "''") + "','" +
                pfecemis.ToString("yyyyMMdd") + "','" + (pfecvenc == default(DateTime) ? "19010101" : pfecvenc.ToString("yyyyMMdd")) + "','" +
                pfecharegistro.ToString("yyyyMMdd") + "'," + pcondpago.ToString() + ",'" + (pnrocontrol ?? "").Replace("'", "''") + "','" + (pdescripcion ?? "").Replace("'", "''") + "'," +
                pporcdescuento.ToString(culture) + "," + psubtotal.ToString(culture) + "," + pimpuesto.ToString(culture) + "," + potro.ToString(culture) + "," + ptotal.ToString(culture) + "," + psaldo.ToString(culture) + ",'" + (pimpuestostring ?? "").Replace("'", "''") + "'," +
                pcodempresa.ToString() + ",'" + (pserie ?? "").Replace("'", "''") + "','" + (pnrodoc ?? "").Replace("'", "''") + "','" + (pstatus ?? "").Replace("'", "''") + "'," + pdescuento.ToString(culture) + "," + pexento.ToString(culture) + "," + ptarifaiva.ToString(culture) + "," +
                pice.ToString(culture) + "," + pirbp.ToString(culture) + ",'" + (pnumeroplanillaimp ?? "").Replace("'", "''") + "','" + (pcodsustento ?? "").Replace("'", "''") + "','" + (ptipodoc ?? "").Replace("'", "''") + "','" +
                (pformadepago1 ?? "").Replace("'", "''") + "','" + (pformadepago2 ?? "").Replace("'", "''") + "'," + pretencion.ToString() + "," + pimpuesto5.ToString(culture) + "," + ptarifaiva5.ToString(culture) + ")";
            // The statement is executed immediately; the object keeps no record that it has been
            // saved.
            objDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Overwrites every column except the key pair, using the same quoting and number
        /// formatting as Agregar. If no row matches pcodOrden2 and pcodempresa, nothing changes and
        /// no error is raised here.
        /// </summary>
        public void Modificar()
        {
            DBDatos objDatos = new DBDatos();
            var culture = CultureInfo.InvariantCulture;
            string sql = "UPDATE Orden2 SET " +
                "codproveedor='" + (pcodproveedor ?? "").Replace("'", "''") + "',fecemis='" + pfecemis.ToString("yyyyMMdd") + "',fecvenc='" + pfecvenc.ToString("yyyyMMdd") +
                "',fecharegistro='" + pfecharegistro.ToString("yyyyMMdd") + "',condpago=" + pcondpago.ToString() + ",nrocontrol='" + (pnrocontrol ?? "").Replace("'", "''") + "',descripcion='" + (pdescripcion ?? "").Replace("'", "''") + "'," +
                "porcdescuento=" + pporcdescuento.ToString(culture) + ",subtotal=" + psubtotal.ToString(culture) + ",impuesto=" + pimpuesto.ToString(culture) + ",otro=" + potro.ToString(culture) + ",total=" + ptotal.ToString(culture) + ",saldo=" + psaldo.ToString(culture) + ",impuestostring='" + (pimpuestostring ?? "").Replace("'", "''") + "'," +
                "serie='" + (pserie ?? "").Replace("'", "''") + "',nrodoc='" + (pnrodoc ?? "").Replace("'", "''") + "',[status]='" + (pstatus ?? "").Replace("'", "''") + "',descuento=" + pdescuento.ToString(culture) + ",exento=" + pexento.ToString(culture) + ",tarifaiva=" +
                ptarifaiva.ToString(culture) + ",ice=" + pice.ToString(culture) + ",irbp=" + pirbp.ToString(culture) + ",numeroplanillaimp='" + (pnumeroplanillaimp ?? "").Replace("'", "''") + "',fechainc='" + pfechainc.ToString("yyyyMMdd") + "',codsustento='" +
                (pcodsustento ?? "").Replace("'", "''") + "',tipodoc='" + (ptipodoc ?? "").Replace("'", "''") + "',formadepago1='" + (pformadepago1 ?? "").Replace("'", "''") + "',formadepago2='" + (pformadepago2 ?? "").Replace("'", "''") +
                "',retencion=" + pretencion.ToString() + ",impuesto5=" + pimpuesto5.ToString(culture) + ",tarifaiva5=" + ptarifaiva5.ToString(culture) + " WHERE codOrden2=" + pcodOrden2.ToString() + " AND codempresa=" + pcodempresa.ToString();
            objDatos.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes by the parameters, not the object's fields, so it works on any instance; a
        /// missing row deletes nothing.
        /// </summary>
        public void Eliminar(int codOrden2, int codEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            objDatos.ActualizarTabla("DELETE FROM Orden2 WHERE codOrden2=" + codOrden2.ToString() + " AND codempresa=" + codEmpresa.ToString());
        }

        /// <summary>
        /// Same query as IniciaOrden: the top row of codes in descending order, or an empty table.
        /// </summary>
        public DataTable IniciaOrden2(int codEmpresa)
        {
            DBDatos objDatos = new DBDatos();
            return objDatos.DatosTabla("SELECT TOP 1 codOrden2 FROM Orden2 WHERE codempresa=" + codEmpresa.ToString() + " ORDER BY codOrden2 DESC");
        }
        #endregion
    }
}
