/*
 * Checks whether a user holds a given proceso entry for a company by counting matching
 * PermisosContables rows. The constructor only sets empty defaults, and ExisteReg works from its
 * arguments alone, ignoring the properties.
 */
using System;
using System.Data;
using DBAccess;

namespace Entidades
{
    public class PermisosContables
    {
        //propiedades de la Clase
        private int pcodempresa;
        private string pproceso;
        private string pusuario;


        public int codempresa
        {
            get
            {
                return pcodempresa;
            }
            set
            {
                pcodempresa = value;
            }
        }

        public string proceso
        {
            get
            {
                return pproceso;
            }
            set
            {
                pproceso = value;
            }
        }

        public string usuario
        {
            get
            {
                return pusuario;
            }
            set
            {
                pusuario = value;
            }
        }


        public PermisosContables()
        {
            pcodempresa = 0;
            pproceso = "";
            pusuario = "";

        }

        //verifica si el registro ya existe en la base de datos
        public bool ExisteReg(int codempresa, string usuario, string proceso)
        {
            DBDatos objacceso = new DBDatos();
            // A null usuario or proceso is searched as an empty string, and quotes are doubled for
            // the literal. Any count above zero returns true.
            DataRow fila = objacceso.RegistroTabla("select isnull(count(*),0) as cantreg FROM PermisosContables where usuario='" + (usuario ?? "").Replace("'", "''") + "' and proceso='" + (proceso ?? "").Replace("'", "''") + "' and codempresa=" + codempresa + "");
            if (int.Parse(fila["cantreg"].ToString()) > 0)
            {
                //retornar verdadero
                return true;
            }
            else
            {
                //retornar falso
                return false;
            }

        }


    }


}
