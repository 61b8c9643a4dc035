/*
 * Holds only the fields that make up an access key and rebuilds that key with the same layout and
 * modulo-11 check digit as ComprobanteGeneral.claveAcceso, without creating any XML. Callers set
 * the fields through the set methods and then call claveAcceso, which returns the key without
 * storing it.
 */
using System;
using DorraVio.Utiles;

namespace DorraVio.TiposComprobantes
{
    public class ComprobantePendiente
    {
        /// <summary>
        /// Both configuration objects are only stored and returned; no method here reads them.
        /// </summary>
        private ConfigAplicacion configAplicacion;
        private ConfigCorreo configCorreo;

        /// <summary>
        /// Every key field must hold digits only, apart from slashes in fechaEmision, because
        /// modulo11 parses each character.
        /// </summary>
        string codDoc;
        string ruc;
        string ambiente;
        string establecimiento;
        string ptoEmision;
        string secuencial;
        string tipoEmision;
        string fechaEmision;
        string alterno;

        //Crear clave de acceso 
        //User para creacion de comprobante
        public string claveAcceso()
        {
            // The order is: date without slashes, codDoc, ruc, ambiente, establecimiento,
            // ptoEmision, secuencial, alterno, tipoEmision, check digit. With equal field values,
            // the result equals the key ComprobanteGeneral.claveAcceso would produce. A null
            // fechaEmision throws on Replace, while other null fields add nothing.
            string clave = getFechaEmision().Replace("/", "");
            clave += getCodDoc();
            clave += getRuc();
            clave += getAmbiente();
            string estabPtoEmi = getEstablecimiento() + getPtoEmision();
            clave += estabPtoEmi;
            clave += getSecuencial();
            clave += getAlterno();
            clave += getTipoEmision();
            clave += modulo11(clave);
            return clave;
        }

        //creacion del codigo
        private string modulo11(string claveAcceso)
        {
            // The check digit is 11 minus the weighted digit sum mod 11, with weights 2 to 7
            // applied from the right. Example for "99": 9*2 + 9*3 = 45; 45 % 11 = 1; 11 - 1 = 10,
            // which maps to "1". A sum of 0, as with an empty key, gives 11, which maps to "0".
            int[] baseMultiplicador = new int[] { 2, 3, 4, 5, 6, 7 };
            int multiplicador = 0;
            int longitud = claveAcceso.Length;
            int aux = 0;
            while (longitud > 0)
            {
                aux = aux + (int.Parse(claveAcceso.Substring(longitud - 1, 1)) * baseMultiplicador[multiplicador]);
                multiplicador++;
                multiplicador %= 6;
                longitud = longitud - 1;
            }
            int verificador = 11 - (aux % 11);
            if (verificador == 11)
            {
                verificador = 0;
            }
            else if (verificador == 10)
            {
                verificador = 1;
            }
            return verificador.ToString();
        }





        #region getters/setters

        /// <summary>
        /// The setters store values unchanged, and nothing is checked until claveAcceso parses
        /// them.
        /// </summary>
        public string getCodDoc()
        {
            return codDoc;
        }

        public void setCodDoc(string codDoc)
        {
            this.codDoc = codDoc;
        }

        public string getRuc()
        {
            return ruc;
        }

        public void setRuc(string ruc)
        {
            this.ruc = ruc;
        }

        public string getAmbiente()
        {
            return ambiente;
        }

        public void setAmbiente(string ambiente)
        {
            this.ambiente = ambiente;
        }

        public string getEstablecimiento()
        {
            return establecimiento;
        }

        public void setEstablecimiento(string establecimiento)
        {
            this.establecimiento = establecimiento;
        }

        public string getPtoEmision()
        {
            return ptoEmision;
        }

        public void setPtoEmision(string ptoEmision)
        {
            this.ptoEmision = ptoEmision;
        }

        public string getSecuencial()
        {
            return secuencial;
        }

        public void setSecuencial(string secuencial)
        {
            this.secuencial = secuencial;
        }

        public string getTipoEmision()
        {
            return tipoEmision;
        }

        public void setTipoEmision(string tipoEmision)
        {
            this.tipoEmision = tipoEmision;
        }

        public string getFechaEmision()
        {
            return fechaEmision;
        }

        public void setFechaEmision(string fechaEmision)
        {
            this.fechaEmision = fechaEmision;
        }

        public string getAlterno()
        {
            return alterno;
        }

        public void setAlterno(string alterno)
        {
            this.alterno = alterno;
        }


        public ConfigAplicacion getConfigAplicacion()
        {
            return configAplicacion;
        }

        public void setConfigAplicacion(ConfigAplicacion configAplicacion)
        {
            this.configAplicacion = configAplicacion;
        }

        public ConfigCorreo getConfigCorreo()
        {
            return configCorreo;
        }

        public void setConfigCorreo(ConfigCorreo configCorreo)
        {
            this.configCorreo = configCorreo;
        }
        #endregion
    }
}
