/*
 * Holds the mail settings of one form for one company (subject, cc, body, signature, default
 * report, save path and an integer html value) and reads or writes them in
 * CorreoFormularioDetalle, keyed by codformulario plus codempresa. The keyed constructor loads one
 * row into the private fields, and Agregar and Modificar build their INSERT and UPDATE text from
 * those same fields, so the properties must be filled before either is called. CantReg, ExisteReg
 * and ObtenerTodos work from their arguments instead and never touch the fields. Every method
 * opens its own DBAccess.DBDatos, and text values have null turned into "" and single quotes
 * doubled before going into SQL literals.
 */
using System;
using System.Data;


namespace Entidades
{
   public class CorreoFormularioDetalle
    {
        #region Variables
        string pasunto;
        string pcc;
        string pdetalle;
        string pfirma;
        string preportepredet;
        string prutaguardararchivo;
        string pcodformulario;
        int pcodempresa;
        /// <summary>
        /// Written into SQL as a bare integer; the constructor reads it with int.Parse, so a NULL
        /// html column, whose DBNull text is empty, makes construction throw.
        /// </summary>
        int phtml;
        #endregion

        #region Atributos
        public string asunto
        {
            get { return pasunto; }
            set { pasunto = value; }
        }
        public string cc
        {
            get { return pcc; }
            set { pcc = value; }
        }
        public string detalle
        {
            get { return pdetalle; }
            set { pdetalle = value; }
        }
        public string firma
        {
            get { return pfirma; }
            set { pfirma = value; }
        }
        public string reportepredet
        {
            get { return preportepredet; }
            set { preportepredet = value; }
        }
        public string rutaguardararchivo
        {
            get { return prutaguardararchivo; }
            set { prutaguardararchivo = value; }
        }
        public string codformulario
        {
            get { return pcodformulario; }
            set { pcodformulario = value; }
        }
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }
        public int html
        {
            get { return phtml; }
            set { phtml = value; }
        }
        #endregion
        #region Constructor
        public CorreoFormularioDetalle()
        {
        }
        /// <summary>
        /// On a hit, codempresa comes from the argument and every other field from the row; on a
        /// miss every string becomes "" and both integers 0, so codempresa == 0 marks not found
        /// even when a nonzero company was passed in.
        /// </summary>
        public CorreoFormularioDetalle(string codformulario, int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("SELECT asunto,cc,detalle,firma,reportepredet,rutaguardararchivo,codformulario,codempresa,html FROM CorreoFormularioDetalle where codempresa=" + codempresa.ToString() + " and codformulario='" + (codformulario ?? "").Replace("'", "''") + "'");

            if (registro != null)
            {
                this.pcodempresa = codempresa;
                this.pasunto = registro["asunto"].ToString();
                this.pcc = registro["cc"].ToString();
                this.pdetalle = registro["detalle"].ToString();
                this.pfirma = registro["firma"].ToString();
                this.preportepredet = registro["reportepredet"].ToString();
                this.prutaguardararchivo = registro["rutaguardararchivo"].ToString();
                this.pcodformulario = registro["codformulario"].ToString();
                this.phtml = int.Parse(registro["html"].ToString());
            }
            else
            {
                this.pcodempresa = 0;
                this.pasunto = "";
                this.pcc = "";
                this.pdetalle = "";
                this.pfirma = "";
                this.preportepredet = "";
                this.prutaguardararchivo = "";
                this.pcodformulario = "";
                this.phtml = 0;
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// The query always yields one row with a cantreg column, which is parsed to int; a company
        /// with three configured forms gives 3, one with none gives 0.
        /// </summary>
        public int CantReg(int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM correoformulariodetalle where codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            return cantReg;
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            return accesoDatos.DatosTabla("SELECT asunto,cc,detalle,firma,reportepredet,rutaguardararchivo,codformulario,codempresa,html FROM CorreoFormularioDetalle where  codempresa=" + codempresa.ToString() + " order by codformulario");
        }
        /// <summary>
        /// True only when the count for this form code and company is at least 1; a null code is
        /// searched as "".
        /// </summary>
        public bool ExisteReg(string codformulario, int codempresa)
        {
            int cantReg;
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            DataRow registro;
            registro = accesoDatos.RegistroTabla("select isnull(count(*),0) as cantreg FROM correoformulariodetalle where codformulario='" + (codformulario ?? "").Replace("'", "''") + "' and codempresa=" + codempresa.ToString());
            cantReg = int.Parse(registro["cantreg"].ToString());
            if (cantReg > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts the current field values as a new row without calling ExisteReg first, so it
        /// relies on the caller to know the pair codformulario/codempresa is new.
        /// </summary>
        public void Agregar()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "insert into correoformulariodetalle(asunto,cc,detalle,firma,reportepredet,rutaguardararchivo,codformulario,codempresa,html) values('" + (this.pasunto ?? "").Replace("'", "''") + "','" + (this.pcc ?? "").Replace("'", "''") + "','" + (this.pdetalle ?? "").Replace("'", "''") + "','" + (this.pfirma ?? "").Replace("'", "''") + "','" + (this.preportepredet ?? "").Replace("'", "''") + "','" + (this.prutaguardararchivo ?? "").Replace("'", "''") + "','" + (pcodformulario ?? "").Replace("'", "''") + "'," + pcodempresa.ToString() + "," + phtml.ToString() + ")";
            accesoDatos.ActualizarTabla(sql);
        }
        /// <summary>
        /// The WHERE clause uses the same pcodformulario and pcodempresa that SET writes, so the
        /// key columns cannot change through this method: if codformulario was edited, the
        /// statement targets the row carrying the new code and updates nothing when there is none.
        /// </summary>
        public void Modificar()
        {
            DBAccess.DBDatos accesoDatos = new DBAccess.DBDatos();
            string sql = "update correoformulariodetalle set asunto='" + (this.pasunto ?? "").Replace("'", "''") + "',cc='" + (this.pcc ?? "").Replace("'", "''") + "',detalle='" + (this.pdetalle ?? "").Replace("'", "''") + "',firma='" + (this.pfirma ?? "").Replace("'", "''") + "',reportepredet='" + (this.preportepredet ?? "").Replace("'", "''") + "',rutaguardararchivo='" + (this.prutaguardararchivo ?? "").Replace("'", "''") + "',codformulario='" + (this.pcodformulario ?? "").Replace("'", "''") + "',codempresa=" + this.pcodempresa.ToString() + ",html=" + this.phtml.ToString() + " where codformulario='" + (this.pcodformulario ?? "").Replace("'", "''") + "' and codempresa=" + this.pcodempresa.ToString();
            accesoDatos.ActualizarTabla(sql);
        }

        #endregion
    }
}
