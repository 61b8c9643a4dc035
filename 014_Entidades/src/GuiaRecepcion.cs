/*
 * Maps one row of the GuiaRecepcion table, keyed by guide number and company, to an in-memory
 * object and writes it back. Every method creates its own DBDatos and passes it a SQL string built
 * by interpolation. The loading constructor fills the unprefixed properties, while Agregar and
 * Modificar read the p-prefixed ones; because the two sets share storage, a loaded object can be
 * edited and saved directly. Text values pass through Esc before being placed in the SQL, and
 * dates and decimals are formatted inline. The list queries return DataTables rather than objects.
 */
using System;
using System.Data;

using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Guide record keyed by the pair (codguia, codempresa); every read, update and delete filters
    /// on both values.
    /// </summary>
    public class GuiaRecepcion
    {
        #region Constructores

        /// <summary>
        /// Leaves every property at its type default: numbers are 0, strings are null and the
        /// nullable dates are null. This is the starting point for building a new record before
        /// Agregar.
        /// </summary>
        public GuiaRecepcion()
        {
        }

        /// <summary>
        /// Loads the guide matching both keys. When no row matches, the object keeps the same
        /// defaults as the empty constructor, so callers must detect a missing record themselves,
        /// for example by checking for a default value.
        /// </summary>
        public GuiaRecepcion(int codguia, int codempresa)
        {
            DBDatos datos = new DBDatos();
            // Selects the columns one by one, so a new table column is not loaded until it is
            // added to this list and mapped below.
            DataRow registro = datos.RegistroTabla("SELECT codguia, codempresa, fechaemi, fechainc, aguaje, codnatural, codcomprador, codproveedor, centro, codalmacen, descripcion, status, fechapesca, codtransporte, codproveedortrans, tipoguia, coopacking, codtransportista, placa, codproveedorsegurid, piscina, camaronera, puntopart, puntolleg, CTINP, acuerdoministerial, fecini, fecfin, subtotal, neto, " +
                                                   $"total, documento, clave,codllegada FROM GuiaRecepcion WHERE codguia={codguia} AND codempresa={codempresa}");
            // RegistroTabla yields null when nothing matched; only then is the assignment block
            // skipped.
            if (registro != null)
            {
                // The keys come from the arguments rather than the row; both values must match for
                // the row to be found, so the result is the same.
                this.codguia = codguia;
                this.codempresa = codempresa;
                // These two dates are converted without a DBNull check, so a NULL in either column
                // makes Convert.ToDateTime throw.
                this.fechaemi = Convert.ToDateTime(registro["fechaemi"]);
                this.fechainc = Convert.ToDateTime(registro["fechainc"]);
                // Calling ToString on a DBNull value returns an empty string, so NULL text columns
                // load as "" rather than null.
                this.aguaje = registro["aguaje"].ToString();
                this.codnatural = registro["codnatural"].ToString();
                this.codcomprador = registro["codcomprador"].ToString();
                this.codproveedor = registro["codproveedor"].ToString();
                this.centro = registro["centro"].ToString();
                this.codalmacen = registro["codalmacen"].ToString();
                this.descripcion = registro["descripcion"].ToString();
                this.status = registro["status"].ToString();
                // fechapesca, fecini and fecfin are the only nullable dates. A DBNull value
                // becomes a C# null, and the save methods later write that null back as SQL NULL.
                this.fechapesca = registro["fechapesca"] != DBNull.Value ? (DateTime?)Convert.ToDateTime(registro["fechapesca"]) : null;
                this.codtransporte = registro["codtransporte"].ToString();
                this.codproveedortrans = registro["codproveedortrans"].ToString();
                this.tipoguia = registro["tipoguia"].ToString();
                this.coopacking = registro["coopacking"].ToString();
                this.codtransportista = registro["codtransportista"].ToString();
                this.placa = registro["placa"].ToString();
                this.codproveedorsegurid = registro["codproveedorsegurid"].ToString();
                this.piscina = registro["piscina"].ToString();
                this.camaronera = registro["camaronera"].ToString();
                this.puntopart = registro["puntopart"].ToString();
                this.puntolleg = registro["puntolleg"].ToString();
                this.CTINP = registro["CTINP"].ToString();
                this.acuerdoministerial = registro["acuerdoministerial"].ToString();
                this.fecini = registro["fecini"] != DBNull.Value ? (DateTime?)Convert.ToDateTime(registro["fecini"]) : null;
                this.fecfin = registro["fecfin"] != DBNull.Value ? (DateTime?)Convert.ToDateTime(registro["fecfin"]) : null;
                // The amounts and codllegada are converted directly, so a NULL in any of these
                // columns throws instead of loading as 0.
                this.subtotal = Convert.ToDecimal(registro["subtotal"]);
                this.neto = Convert.ToDecimal(registro["neto"]);
                this.total = Convert.ToDecimal(registro["total"]);
                this.codllegada = Convert.ToInt32(registro["codllegada"]);
                this.documento = registro["documento"].ToString();
                this.clave = registro["clave"].ToString();
            }
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// These public auto-properties hold the actual values. The unprefixed properties further
        /// down read and write these same values, so setting codguia or pcodguia changes the same
        /// data.
        /// </summary>
        public int pcodguia { get; set; }
        public int pcodempresa { get; set; }
        public int pcodllegada { get; set; }
        public DateTime pfechaemi { get; set; }
        public DateTime pfechainc { get; set; }
        public string paguaje { get; set; }
        public string pcodnatural { get; set; }
        public string pcodcomprador { get; set; }
        public string pcodproveedor { get; set; }
        public string pcentro { get; set; }
        public string pcodalmacen { get; set; }
        public string pdescripcion { get; set; }
        public string pstatus { get; set; }
        public DateTime? pfechapesca { get; set; }
        public string pcodtransporte { get; set; }
        public string pcodproveedortrans { get; set; }
        public string ptipoguia { get; set; }
        public string pcoopacking { get; set; }
        public string pcodtransportista { get; set; }
        public string pplaca { get; set; }
        public string pcodproveedorsegurid { get; set; }
        public string ppiscina { get; set; }
        public string pcamaronera { get; set; }
        public string ppuntopart { get; set; }
        public string ppuntolleg { get; set; }
        public string pCTINP { get; set; }
        public string pacuerdoministerial { get; set; }
        public DateTime? pfecini { get; set; }
        public DateTime? pfecfin { get; set; }
        public decimal psubtotal { get; set; }
        public decimal pneto { get; set; }
        public decimal ptotal { get; set; }
        public string pdocumento { get; set; }
        public string pclave { get; set; }

        // Propiedades públicas
        public int codguia { get => pcodguia; set => pcodguia = value; }
        public int codempresa { get => pcodempresa; set => pcodempresa = value; }
        public int codllegada { get => pcodllegada; set => pcodllegada = value; }
        public DateTime fechaemi { get => pfechaemi; set => pfechaemi = value; }
        public DateTime fechainc { get => pfechainc; set => pfechainc = value; }
        public string aguaje { get => paguaje; set => paguaje = value; }
        public string codnatural { get => pcodnatural; set => pcodnatural = value; }
        public string codcomprador { get => pcodcomprador; set => pcodcomprador = value; }
        public string codproveedor { get => pcodproveedor; set => pcodproveedor = value; }
        public string centro { get => pcentro; set => pcentro = value; }
        public string codalmacen { get => pcodalmacen; set => pcodalmacen = value; }
        public string descripcion { get => pdescripcion; set => pdescripcion = value; }
        public string status { get => pstatus; set => pstatus = value; }
        public DateTime? fechapesca { get => pfechapesca; set => pfechapesca = value; }
        public string codtransporte { get => pcodtransporte; set => pcodtransporte = value; }
        public string codproveedortrans { get => pcodproveedortrans; set => pcodproveedortrans = value; }
        public string tipoguia { get => ptipoguia; set => ptipoguia = value; }
        public string coopacking { get => pcoopacking; set => pcoopacking = value; }
        public string codtransportista { get => pcodtransportista; set => pcodtransportista = value; }
        public string placa { get => pplaca; set => pplaca = value; }
        public string codproveedorsegurid { get => pcodproveedorsegurid; set => pcodproveedorsegurid = value; }
        public string piscina { get => ppiscina; set => ppiscina = value; }
        public string camaronera { get => pcamaronera; set => pcamaronera = value; }
        public string puntopart { get => ppuntopart; set => ppuntopart = value; }
        public string puntolleg { get => ppuntolleg; set => ppuntolleg = value; }
        public string CTINP { get => pCTINP; set => pCTINP = value; }
        public string acuerdoministerial { get => pacuerdoministerial; set => pacuerdoministerial = value; }
        public DateTime? fecini { get => pfecini; set => pfecini = value; }
        public DateTime? fecfin { get => pfecfin; set => pfecfin = value; }
        public decimal subtotal { get => psubtotal; set => psubtotal = value; }
        public decimal neto { get => pneto; set => pneto = value; }
        public decimal total { get => ptotal; set => ptotal = value; }
        public string documento { get => pdocumento; set => pdocumento = value; }
        public string clave { get => pclave; set => pclave = value; }


        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Builds a SQL string literal body by doubling each single quote and turning null into "".
        /// For example, "O'Neil" becomes "O''Neil", which inside quotes is stored as O'Neil.
        /// </summary>
        private static string Esc(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Inserts a new row using the current property values, including the codguia the caller
        /// has set. The key is not generated here; ObtenerUltimoNumero returns the current maximum
        /// for the company.
        /// </summary>
        public void Agregar()
        {
            DBDatos datos = new DBDatos();
            // Full timestamps use yyyy-MM-dd HH:mm:ss, while fecini and fecfin keep only
            // yyyy-MM-dd, so their time of day is dropped. Null dates emit the bare keyword NULL
            // without quotes. In decimals, any comma is replaced with a dot, so under a
            // comma-decimal culture 12,50 is written as 12.50.
            string sql = $@"
            INSERT INTO GuiaRecepcion (codguia, codempresa, fechaemi, fechainc, aguaje, codnatural, codcomprador, codproveedor, centro, codalmacen, descripcion, status, fechapesca, codtransporte, codproveedortrans, tipoguia, coopacking, codtransportista, placa, codproveedorsegurid, piscina, camaronera, puntopart, puntolleg, CTINP, acuerdoministerial, fecini, fecfin, subtotal, neto, total, documento, clave, codllegada)
            VALUES ({pcodguia}, {pcodempresa}, '{pfechaemi:yyyy-MM-dd HH:mm:ss}', '{pfechainc:yyyy-MM-dd HH:mm:ss}', '{Esc(paguaje)}', '{Esc(pcodnatural)}',
            '{Esc(pcodcomprador)}', '{Esc(pcodproveedor)}', '{Esc(pcentro)}', '{Esc(pcodalmacen)}', '{Esc(pdescripcion)}', '{Esc(pstatus)}',
            {(pfechapesca.HasValue ? $"'{pfechapesca:yyyy-MM-dd HH:mm:ss}'" : "NULL")}, '{Esc(pcodtransporte)}', '{Esc(pcodproveedortrans)}', '{Esc(ptipoguia)}', '{Esc(pcoopacking)}',
            '{Esc(pcodtransportista)}', '{Esc(pplaca)}', '{Esc(pcodproveedorsegurid)}', '{Esc(ppiscina)}', '{Esc(pcamaronera)}',
            '{Esc(ppuntopart)}', '{Esc(ppuntolleg)}', '{Esc(pCTINP)}', '{Esc(pacuerdoministerial)}',
            {(pfecini.HasValue ? $"'{pfecini:yyyy-MM-dd}'" : "NULL")}, {(pfecfin.HasValue ? $"'{pfecfin:yyyy-MM-dd}'" : "NULL")},
            {psubtotal.ToString().Replace(",", ".")}, {pneto.ToString().Replace(",", ".")}, {ptotal.ToString().Replace(",", ".")}, '{Esc(pdocumento)}', '{Esc(pclave)}',{pcodllegada})";
            // ActualizarTabla executes the statement; this method returns nothing and does not
            // check how many rows were affected.
            datos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Overwrites every non-key column of the row identified by pcodguia and pcodempresa.
        /// Properties left unset are written as empty strings, NULL or 0, so callers should load
        /// the record first and then change only the fields they need.
        /// </summary>
        public void Modificar()
        {
            DBDatos datos = new DBDatos();
            // Uses the same date, null and decimal formatting rules as Agregar. The two key
            // columns appear only in the WHERE clause and are never changed.
            string sql = $@"
            UPDATE GuiaRecepcion SET
            fechaemi = '{pfechaemi:yyyy-MM-dd HH:mm:ss}',
            fechainc = '{pfechainc:yyyy-MM-dd HH:mm:ss}',
            aguaje = '{Esc(paguaje)}',
            codnatural = '{Esc(pcodnatural)}',
            codcomprador = '{Esc(pcodcomprador)}',
            codproveedor = '{Esc(pcodproveedor)}',
            centro = '{Esc(pcentro)}',
            codalmacen = '{Esc(pcodalmacen)}',
            descripcion = '{Esc(pdescripcion)}',
            status = '{Esc(pstatus)}',
            fechapesca = {(pfechapesca.HasValue ? $"'{pfechapesca:yyyy-MM-dd HH:mm:ss}'" : "NULL")},
            codtransporte = '{Esc(pcodtransporte)}',
            codproveedortrans = '{Esc(pcodproveedortrans)}',
            tipoguia = '{Esc(ptipoguia)}',
            coopacking = '{Esc(pcoopacking)}',
            codtransportista = '{Esc(pcodtransportista)}',
            placa = '{Esc(pplaca)}',
            codproveedorsegurid = '{Esc(pcodproveedorsegurid)}',
            piscina = '{Esc(ppiscina)}',
            camaronera = '{Esc(pcamaronera)}',
            puntopart = '{Esc(ppuntopart)}',
            puntolleg = '{Esc(ppuntolleg)}',
            CTINP = '{Esc(pCTINP)}',
            acuerdoministerial = '{Esc(pacuerdoministerial)}',
            fecini = {(pfecini.HasValue ? $"'{pfecini:yyyy-MM-dd}'" : "NULL")},
            fecfin = {(pfecfin.HasValue ? $"'{pfecfin:yyyy-MM-dd}'" : "NULL")},
            subtotal = {psubtotal.ToString().Replace(",", ".")},
            neto = {pneto.ToString().Replace(",", ".")},
            total = {ptotal.ToString().Replace(",", ".")},
            documento = '{Esc(pdocumento)}',
            clave = '{Esc(pclave)}',
            codllegada = '{pcodllegada}'
            WHERE codguia = {pcodguia} AND codempresa = {pcodempresa}";
            datos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Deletes using the arguments, not the object's own properties, so it can be called on any
        /// instance, including an empty one.
        /// </summary>
        public void Eliminar(int codguia, int codempresa)
        {
            DBDatos datos = new DBDatos();
            string sql = $"DELETE FROM GuiaRecepcion WHERE codguia={codguia} AND codempresa={codempresa}";
            datos.ActualizarTabla(sql);
        }
        /// <summary>
        /// Returns all of the company's guides, newest codguia first. The column list stops at
        /// clave, so codllegada is not part of this table.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codguia, codempresa, fechaemi, fechainc, aguaje, codnatural, codcomprador, codproveedor, centro, codalmacen, descripcion, status, fechapesca, codtransporte, codproveedortrans, tipoguia, coopacking, codtransportista, placa, codproveedorsegurid, piscina, camaronera, puntopart, puntolleg, CTINP, acuerdoministerial, fecini, fecfin, subtotal, neto, " +
                                   $"total, documento, clave FROM GuiaRecepcion WHERE codempresa={codempresa} ORDER BY codguia DESC");
        }
        /// <summary>
        /// Returns a one-row, one-column table holding the highest codguia for the company. ISNULL
        /// turns an empty set into 0; for example, with guides 3 and 7 the value is 7.
        /// </summary>
        public DataTable ObtenerUltimoNumero(int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla($"select isnull((max(codguia)),0) from GuiaRecepcion where codempresa={codempresa} ");
        }

        /// <summary>
        /// Returns at most the one guide whose codguia equals the first argument within the
        /// company, with the same columns as ObtenerTodos.
        /// </summary>
        public DataTable Top1(int codliquidacion, int codempresa)
        {
            DBDatos datos = new DBDatos();
            return datos.DatosTabla("SELECT codguia, codempresa, fechaemi, fechainc, aguaje, codnatural, codcomprador, codproveedor, centro, codalmacen, descripcion, status, fechapesca, codtransporte, codproveedortrans, tipoguia, coopacking, codtransportista, placa, codproveedorsegurid, piscina, camaronera, puntopart, puntolleg, CTINP, acuerdoministerial, fecini, fecfin, subtotal, neto, " +
                                   $"total, documento, clave FROM GuiaRecepcion WHERE codempresa={codempresa} and codguia=" + codliquidacion.ToString() + " ORDER BY codguia DESC");
        }

        #endregion
    }
}
