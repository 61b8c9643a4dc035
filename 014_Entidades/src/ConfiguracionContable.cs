/*
 * Reads and writes the accounting configuration of a company, keyed by codempresa: five level
 * values, a structure code and two result-account codes. The keyed constructor loads a row into
 * the fields, and Agregar and Modificar write those fields back. ObtenerTodos lists configurations
 * together with company names. Each data method opens its own DBDatos and sends a SQL string built
 * from the fields or arguments.
 */
using System;
using System.Linq;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class ConfiguracionContable
    {
        int pcodempresa;
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        int pnivel1;
        public int nivel1
        {
            get { return pnivel1; }
            set { pnivel1 = value; }
        }
        int pnivel2;
        public int nivel2
        {
            get { return pnivel2; }
            set { pnivel2 = value; }
        }
        int pnivel3;
        public int nivel3
        {
            get { return pnivel3; }
            set { pnivel3 = value; }
        }
        int pnivel4;
        public int nivel4
        {
            get { return pnivel4; }
            set { pnivel4 = value; }
        }
        int pnivel5;
        public int nivel5
        {
            get { return pnivel5; }
            set { pnivel5 = value; }
        }
        int pcodestructura;
        public int codestructura
        {
            get { return pcodestructura; }
            set { pcodestructura = value; }
        }
        string pcodcuentaresultados;
        public string codcuentaresultados
        {
            get { return pcodcuentaresultados; }
            set { pcodcuentaresultados = value; }
        }

        string pcodcuentaresultadosanterior;
        public string codcuentaresultadosanterior
        {
            get { return pcodcuentaresultadosanterior; }
            set { pcodcuentaresultadosanterior = value; }
        }

        public ConfiguracionContable() 
        {
        }

        /// <summary>
        /// Loads the company's row. The numeric columns go through int.Parse, so a NULL level or
        /// structure code throws FormatException. When the row is null, all numbers are 0 and both
        /// account codes are empty, and codempresa reads 0 rather than the argument.
        /// </summary>
        public ConfiguracionContable(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            DataRow rw = Datos.RegistroTabla("SELECT codempresa,nivel1,nivel2,nivel3,nivel4,nivel5,codestructura,codcuentaresultados,codcuentaresultadosanterior FROM ConfiguracionContable where codempresa=" + codempresa.ToString());
            if (rw != null)
            {
                pcodempresa = codempresa;
                pnivel1 = int.Parse(rw["nivel1"].ToString());
                pnivel2 = int.Parse(rw["nivel2"].ToString());
                pnivel3 = int.Parse(rw["nivel3"].ToString());
                pnivel4 = int.Parse(rw["nivel4"].ToString());
                pnivel5 = int.Parse(rw["nivel5"].ToString());
                pcodestructura = int.Parse(rw["codestructura"].ToString());
                pcodcuentaresultados = rw["codcuentaresultados"].ToString();
                pcodcuentaresultadosanterior = rw["codcuentaresultadosanterior"].ToString();
            }
            else
            {
                pcodempresa = 0;
                pnivel1 = 0;
                pnivel2 = 0;
                pnivel3 = 0;
                pnivel4 = 0;
                pnivel5 = 0;
                pcodestructura = 0;
                pcodcuentaresultados ="";
                pcodcuentaresultadosanterior ="";
            }
        }

        /// <summary>
        /// Counts configuration rows across all companies.
        /// </summary>
        public int CantReg()
        {
            DBDatos Datos = new DBDatos();
            return int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM Configuracioncontable")["cantreg"].ToString());
        }

        public DataTable ObtenerTodos()
        {
            DBDatos Datos = new DBDatos();
            // Lists configurations only for companies whose empresa.bloquea is 0, adding the
            // company name as nombre. A configuration with no matching empresa row is left out,
            // because comparing NULL with 0 is not true.
            return Datos.DatosTabla("SELECT codempresa,nivel1,nivel2,nivel3,nivel4,nivel5,codestructura,codcuentaresultados,codcuentaresultadosanterior, 'nombre'=(select top 1 nombre from empresa e where codempresa=ConfiguracionContable.codempresa) FROM ConfiguracionContable where (select top 1 bloquea from empresa e where codempresa=ConfiguracionContable.codempresa)=0");
        }

        /// <summary>
        /// Returns true when a configuration row exists for the company.
        /// </summary>
        public bool ExisteReg(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            if (int.Parse(Datos.RegistroTabla("select isnull(count(*),0) as cantreg FROM ConfiguracionContable where codempresa=" + codempresa.ToString())["cantreg"].ToString()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts from the current fields. The integers are written unquoted, and the account
        /// codes use ?., so a null code is stored as an empty string.
        /// </summary>
        public void Agregar()
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "insert into configuracioncontable(codempresa,nivel1,nivel2,nivel3,nivel4,nivel5,codestructura,codcuentaresultados,codcuentaresultadosanterior) values(" + pcodempresa.ToString() + "," + pnivel1.ToString() + "," + pnivel2.ToString() + "," + pnivel3.ToString() + "," + pnivel4.ToString() + "," + pnivel5.ToString() + "," + pcodestructura.ToString() + ",'" + pcodcuentaresultados?.Replace("'", "''") + "','" + pcodcuentaresultadosanterior?.Replace("'", "''") + "')";
            Datos.ActualizarTabla(Consulta);

        }
        /// <summary>
        /// Overwrites the row of the current codempresa, which is also the WHERE key, so the
        /// company itself cannot change here. Null account codes are written as empty strings, as
        /// in Agregar.
        /// </summary>
        public void Modificar()
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "update configuracioncontable set codempresa=" + pcodempresa.ToString() + ", nivel1=" + pnivel1.ToString() + ",nivel2=" + pnivel2.ToString() + ",nivel3=" + pnivel3.ToString() + ",nivel4=" + pnivel4.ToString() + ",nivel5=" + pnivel5.ToString() + ",codestructura=" + pcodestructura.ToString() + ",codcuentaresultados='" + pcodcuentaresultados?.Replace("'", "''") + "',codcuentaresultadosanterior='" + pcodcuentaresultadosanterior?.Replace("'", "''") + "'   where codempresa=" + pcodempresa.ToString();
            Datos.ActualizarTabla(Consulta);
        }

        /// <summary>
        /// Deletes the configuration rows of the given company.
        /// </summary>
        public void Eliminar(int codempresa)
        {
            DBDatos Datos = new DBDatos();
            string Consulta = "Delete configuracioncontable where codempresa=" + codempresa.ToString();
            Datos.ActualizarTabla(Consulta);
        }

    }
}
