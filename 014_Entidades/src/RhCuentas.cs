/*
 * Stores two account codes, cuenta1 and cuentaProvision, in the RhCuentas table for each pair of
 * company and tipo. The loading constructor and ExisteReg look up one pair by company and tipo.
 * Cuentas lists a company's pairs for display with names from dbo.FNombrecuenta. Agregar,
 * Modificar and Eliminar write rows through SQL strings whose text values have single quotes
 * doubled.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    
    /// <summary>
    /// Company and tipo form the key; the two account strings are the only columns Modificar
    /// changes.
    /// </summary>
    public class RhCuentas
    {
        #region "Campos"
        private int pCodEmpresa;
        private string pTipo;
        private string pCuenta1;
        private string pCuentaProvision;
        #endregion

        #region "Propiedades"
        public int codempresa
        {
            get { return pCodEmpresa; }
            set { pCodEmpresa = value; }
        }
        public string tipo
        {
            get { return pTipo; }
            set { pTipo = value; }
        }
        public string cuenta1
        {
            get { return pCuenta1; }
            set { pCuenta1 = value; }
        }
        public string cuentaProvision
        {
            get { return pCuentaProvision; }
            set { pCuentaProvision = value; }
        }
        #endregion

        #region "Constructores"
        public RhCuentas()
        {
            pCodEmpresa = 0;
            pTipo = "";
            pCuenta1 = "";
            pCuentaProvision = "";
        }

        /// <summary>
        /// Loads the row for tipo t in company codEmp. codempresa is copied from the argument
        /// rather than the row. When no row matches, every field is reset to zero or empty, so an
        /// empty tipo afterwards means not found.
        /// </summary>
        public RhCuentas(string t, int codEmp)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT codempresa,tipo,cuenta1,cuentaProvision " +
                          "FROM RhCuentas WHERE codempresa =" + codEmp.ToString() + " " +
                          "AND tipo='" + (t ?? "").Replace("'", "''") + "'";
            DataRow myRegistro;
            myRegistro = obj.RegistroTabla(sSQL);
            if (myRegistro != null)
            {
                pCodEmpresa = codEmp;
                pTipo = myRegistro["tipo"].ToString();
                pCuenta1 = myRegistro["cuenta1"].ToString();
                pCuentaProvision = myRegistro["cuentaProvision"].ToString();
            }
            else
            {
                pCodEmpresa = 0;
                pTipo = "";
                pCuenta1 = "";
                pCuentaProvision = "";

            }
        }
        #endregion

        #region "Métodos"
        /// <summary>
        /// True when a row exists for the pair. The arguments come company first, then tipo, the
        /// reverse of the constructor and Eliminar.
        /// </summary>
        public bool ExisteReg(int codEmp, string t)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "SELECT ISNULL(COUNT(*),0) AS cantreg " +
                          "FROM RhCuentas WHERE codempresa =" + codEmp.ToString() + " " +
                          "AND tipo='" + (t ?? "").Replace("'", "''") + "'";
            DataRow reg = obj.RegistroTabla(sSQL);
            return (Convert.ToInt32(reg["cantreg"]) > 0);
        }

        public DataTable Cuentas(int codEmp)
        {
            DBDatos obj = new DBDatos();
            // Each row has tipo, then a constant '...' column named boton1 before the cuenta1 code
            // and its name, then another named boton2 before the provision code and its name. Rows
            // come in descending tipo order.
            string sSQL = "SELECT Tipo, 'boton1'='...', 'codcuenta1'=cuenta1," +
                        "'nombrecuenta1'=(dbo.FNombrecuenta(cuenta1,codempresa))," +
                        "'boton2'='...','codcuenta2'=cuentaProvision, " +
                        "'nombrecuenta2'=(dbo.FNombrecuenta(cuentaProvision,codempresa)) " +
                        "from rhcuentas  where codempresa=" + codEmp.ToString() + " order by tipo desc ";                       
            return obj.DatosTabla(sSQL);
        }

      

        /// <summary>
        /// Inserts the four current property values without first checking for an existing company
        /// and tipo pair; ExisteReg can be called beforehand.
        /// </summary>
        public void Agregar()
        {
            DBDatos obj = new DBDatos();
            string sSQL = "INSERT INTO RhCuentas (" +
                                    "codempresa,tipo,cuenta1,cuentaProvision" +
                                    ") VALUES (" +
                                    "" + codempresa.ToString() + "," +                                      
                                    "'" + (tipo ?? "").Replace("'", "''") + "'," +
                                    "'" + (cuenta1 ?? "").Replace("'", "''") + "'," +
                                   "'" + (cuentaProvision ?? "").Replace("'", "''") + "')";
            obj.ActualizarTabla(sSQL);
        }

        /// <summary>
        /// Changes both account codes of the row found by codempresa and tipo; tipo itself cannot
        /// be changed here.
        /// </summary>
        public void Modificar()
        {
            DBDatos obj = new DBDatos();            
            string sSQL = "UPDATE RhCuentas SET " +
                                    "cuenta1=" + "'" + (cuenta1 ?? "").Replace("'", "''") + "'," +
                                    "cuentaProvision=" + "'" + (cuentaProvision ?? "").Replace("'", "''") + "' " +
                          "WHERE codempresa=" + codempresa.ToString() + " " +
                          "AND tipo='" + (tipo ?? "").Replace("'", "''") + "'";
            obj.ActualizarTabla(sSQL);
        }

        /// <summary>
        /// Takes tipo before company, unlike ExisteReg.
        /// </summary>
        public void Eliminar(string t, int codEmp)
        {
            DBDatos obj = new DBDatos();
            string sSQL = "DELETE RhCuentas WHERE codempresa=" + codEmp.ToString() + " " +
                          "AND tipo='" + (t ?? "").Replace("'", "''") + "'";
            obj.ActualizarTabla(sSQL);
        }
        #endregion
    }
}
