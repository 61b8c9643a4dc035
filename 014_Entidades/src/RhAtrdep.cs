/*
 * Maps one row of the RhAtrdep table, keyed by company, employee and year, to a flat object, and
 * runs every query and command the table needs. Each method opens its own DBDatos and builds SQL
 * text by concatenation, so nothing is shared between calls beyond the object's own properties.
 * FromRow fills the properties from a DataRow using small null-tolerant readers. Agregar and
 * Modificar write the properties back, with text escaped by Esc and decimals formatted by N. The
 * remaining methods read grids, years and counts, delete rows, or run the stored procedure that
 * builds the year's rows from payroll.
 */
using System;
using System.Data;
using System.Globalization;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Holds one employee's yearly record; defaults come from the parameterless constructor and
    /// stored values from FromRow.
    /// </summary>
    public class RhAtrdep
    {
        #region Propiedades
        /// <summary>
        /// codempresa, codempleado and anio together form the key that every WHERE clause here
        /// matches on.
        /// </summary>
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public int anio { get; set; }                       // columna SQL 'año'

        /// <summary>
        /// Identification and residence text fields; Agregar and Modificar escape each one with Esc
        /// before writing it.
        /// </summary>
        public string rucEmpresa { get; set; }
        public string nombreEmpresa { get; set; }
        public string tipoIdRet { get; set; }
        public string idRet { get; set; }
        public string apellidoTrab { get; set; }
        public string nombreTrab { get; set; }
        public string residenciaTrab { get; set; }
        public string paisResidencia { get; set; }
        public string aplicaConvenio { get; set; }
        public string estab { get; set; }
        public string tipoTrabajDiscap { get; set; }
        /// <summary>
        /// Stored through N, so only two decimals survive a save: 12.345 is written as 12.35.
        /// </summary>
        public double porcentajeDiscap { get; set; }
        public string tipoIdDiscap { get; set; }
        public string idDiscap { get; set; }

        /// <summary>
        /// Income amounts are doubles, read with D, where NULL becomes 0, and written with two
        /// invariant decimals by N.
        /// </summary>
        public double suelSal { get; set; }
        public double sobSuelComRemu { get; set; }
        public double partUtil { get; set; }
        public double intGrabGen { get; set; }
        public double impRentEmpl { get; set; }
        public double decimTer { get; set; }
        public double decimCuar { get; set; }
        public double fondoReserva { get; set; }
        public double salarioDigno { get; set; }
        public double otrosIngRenGrav { get; set; }
        public double ingGravConEsteEmpl { get; set; }

        /// <summary>
        /// Text flag written in quotes like the other strings, not as a bit like the bool
        /// properties below.
        /// </summary>
        public string sisSalNet { get; set; }

        /// <summary>
        /// Deduction and exemption amounts, handled the same way as the income amounts above.
        /// </summary>
        public double apoPerIess { get; set; }
        public double apoPerIessConOtrosEmpls { get; set; }
        public double deducVivienda { get; set; }
        public double deducSalud { get; set; }
        public double deducEduca { get; set; }
        public double deducAlimen { get; set; }
        public double deducVestim { get; set; }
        public double deducTurismo { get; set; }
        public double exoDiscap { get; set; }
        public double exoTerEd { get; set; }

        /// <summary>
        /// Tax base, tax and withholding amounts; this class computes none of them and only stores
        /// what the caller or the stored procedure sets.
        /// </summary>
        public double basImp { get; set; }
        public double impRentCaus { get; set; }
        public double valRetAsuOtrosEmpls { get; set; }
        public double valImpAsuEsteEmpl { get; set; }
        public double valRet { get; set; }

        public double remunContrEstEmpl { get; set; }
        public double remunContrOtrEmpl { get; set; }
        public double exonRemunContr { get; set; }
        public double totRemunContr { get; set; }
        /// <summary>
        /// Month counts are ints concatenated into the SQL as they are, without N formatting.
        /// </summary>
        public int numMesTrabContrEstEmpl { get; set; }
        public int numMesTrabContrOtrEmpl { get; set; }
        public int totNumMesTrabContr { get; set; }
        public double remunMenPromContr { get; set; }
        public int numMesContrGenEstEmpl { get; set; }
        public int numMesContrGenOtrEmpl { get; set; }
        public int totNumMesContrGen { get; set; }
        public double totContrGen { get; set; }
        public double credTribDonContrOtrEmpl { get; set; }
        public double credTribDonContrEstEmpl { get; set; }
        public double credTribDonContrNOEstEmpl { get; set; }
        public double totCredTribDonContr { get; set; }

        public double contrPag { get; set; }
        public double contrAsuOtrEmpl { get; set; }
        public double contrRetOtrEmpl { get; set; }
        public double contrAsuEstEmpl { get; set; }
        public double contrRetEstEmpl { get; set; }

        /// <summary>
        /// Bools are written as 1 or 0; Modificar never updates generadoDesdeRol, so it keeps the
        /// value set at insert.
        /// </summary>
        public bool generadoDesdeRol { get; set; }
        public bool editadoManual { get; set; }
        public bool enviadoSri { get; set; }
        /// <summary>
        /// Agregar ignores this property and stores the database's getdate() instead; Modificar
        /// leaves the column untouched.
        /// </summary>
        public DateTime fechaGeneracion { get; set; }
        public string observacion { get; set; }
        /// <summary>
        /// usr_agr is written only by Agregar and usr_cor is written by Modificar.
        /// </summary>
        public string usr_agr { get; set; }
        public string usr_cor { get; set; }
        /// <summary>
        /// Both columns get the database server's getdate(), not these property values, whenever
        /// Agregar or Modificar runs.
        /// </summary>
        public DateTime fec_agr { get; set; }
        public DateTime fec_cor { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the defaults that a new record keeps unless the caller changes them. Amount and
        /// month properties are not assigned here and stay at 0.
        /// </summary>
        public RhAtrdep()
        {
            // 1901-01-01 stands for no date; DT returns the same value for NULL columns, so the
            // two must stay equal.
            DateTime fechaMinima = new DateTime(1901, 1, 1);
            codempresa = 0;
            codempleado = "";
            anio = 0;
            rucEmpresa = "";
            nombreEmpresa = "";
            // These defaults go straight into the INSERT if the caller leaves them, for example
            // residenciaTrab "SI" and estab "001".
            tipoIdRet = "C";
            idRet = "";
            apellidoTrab = "";
            nombreTrab = "";
            residenciaTrab = "SI";
            paisResidencia = "ECU";
            aplicaConvenio = "NO";
            estab = "001";
            tipoTrabajDiscap = "NA";
            porcentajeDiscap = 0;
            tipoIdDiscap = "";
            idDiscap = "";
            sisSalNet = "NO";
            generadoDesdeRol = false;
            editadoManual = false;
            enviadoSri = false;
            fechaGeneracion = fechaMinima;
            observacion = "";
            usr_agr = "";
            usr_cor = "";
            fec_agr = fechaMinima;
            fec_cor = fechaMinima;
        }

        /// <summary>
        /// Runs this() first so the defaults are set, then overwrites them from the stored row if
        /// one exists.
        /// </summary>
        public RhAtrdep(string codempleado, int anio, int codempresa)
            : this()
        {
            DBDatos dbo = new DBDatos();
            // Doubles single quotes so the value fits inside the quoted literal: O'Neil becomes
            // O''Neil, and null becomes an empty string.
            string ce = (codempleado ?? "").Replace("'", "''");
            DataRow reg = dbo.RegistroTabla(
                "SELECT * FROM RhAtrdep WHERE codempleado='" + ce
                + "' AND [año]=" + anio + " AND codempresa=" + codempresa);
            // When RegistroTabla returns null, the object keeps only the defaults, so codempresa,
            // codempleado and anio stay 0, "" and 0 rather than the arguments passed in.
            if (reg != null) FromRow(reg);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Readers used by FromRow. Each maps null or DBNull to a default: 0, "", false or
        /// 1901-01-01. Otherwise the value is converted with Convert, which throws if the stored
        /// value cannot be converted. The DataRow indexer throws if the column name is not in the
        /// row's table.
        /// </summary>
        private double D(DataRow r, string c)
        { object v = r[c]; return (v != null && v != DBNull.Value) ? Convert.ToDouble(v) : 0; }
        private int I(DataRow r, string c)
        { object v = r[c]; return (v != null && v != DBNull.Value) ? Convert.ToInt32(v) : 0; }
        private string S(DataRow r, string c)
        { object v = r[c]; return (v != null && v != DBNull.Value) ? v.ToString() : ""; }
        private bool B(DataRow r, string c)
        { object v = r[c]; return v != null && v != DBNull.Value && Convert.ToBoolean(v); }
        /// <summary>
        /// The fallback date matches the constructor's sentinel, so a reloaded record compares the
        /// same as a new one.
        /// </summary>
        private DateTime DT(DataRow r, string c)
        { object v = r[c]; return (v != null && v != DBNull.Value) ? Convert.ToDateTime(v) : new DateTime(1901, 1, 1); }

        /// <summary>
        /// Copies every column into the matching property. The row must carry the raw column names,
        /// so rows from ObtenerPorAnio, whose columns are renamed for display, cannot be passed
        /// here.
        /// </summary>
        public void FromRow(DataRow r)
        {
            codempresa = I(r, "codempresa");
            codempleado = S(r, "codempleado");
            // The column is named año, which the readers index by that exact name, while the
            // property is anio.
            anio = I(r, "año");
            rucEmpresa = S(r, "rucEmpresa");
            nombreEmpresa = S(r, "nombreEmpresa");
            tipoIdRet = S(r, "tipoIdRet");
            idRet = S(r, "idRet");
            apellidoTrab = S(r, "apellidoTrab");
            nombreTrab = S(r, "nombreTrab");
            residenciaTrab = S(r, "residenciaTrab");
            paisResidencia = S(r, "paisResidencia");
            aplicaConvenio = S(r, "aplicaConvenio");
            estab = S(r, "estab");
            tipoTrabajDiscap = S(r, "tipoTrabajDiscap");
            porcentajeDiscap = D(r, "porcentajeDiscap");
            tipoIdDiscap = S(r, "tipoIdDiscap");
            idDiscap = S(r, "idDiscap");
            suelSal = D(r, "suelSal");
            sobSuelComRemu = D(r, "sobSuelComRemu");
            partUtil = D(r, "partUtil");
            intGrabGen = D(r, "intGrabGen");
            impRentEmpl = D(r, "impRentEmpl");
            decimTer = D(r, "decimTer");
            decimCuar = D(r, "decimCuar");
            fondoReserva = D(r, "fondoReserva");
            salarioDigno = D(r, "salarioDigno");
            otrosIngRenGrav = D(r, "otrosIngRenGrav");
            ingGravConEsteEmpl = D(r, "ingGravConEsteEmpl");
            sisSalNet = S(r, "sisSalNet");
            apoPerIess = D(r, "apoPerIess");
            apoPerIessConOtrosEmpls = D(r, "apoPerIessConOtrosEmpls");
            deducVivienda = D(r, "deducVivienda");
            deducSalud = D(r, "deducSalud");
            deducEduca = D(r, "deducEduca");
            deducAlimen = D(r, "deducAlimen");
            deducVestim = D(r, "deducVestim");
            deducTurismo = D(r, "deducTurismo");
            exoDiscap = D(r, "exoDiscap");
            exoTerEd = D(r, "exoTerEd");
            basImp = D(r, "basImp");
            impRentCaus = D(r, "impRentCaus");
            valRetAsuOtrosEmpls = D(r, "valRetAsuOtrosEmpls");
            valImpAsuEsteEmpl = D(r, "valImpAsuEsteEmpl");
            valRet = D(r, "valRet");
            remunContrEstEmpl = D(r, "remunContrEstEmpl");
            remunContrOtrEmpl = D(r, "remunContrOtrEmpl");
            exonRemunContr = D(r, "exonRemunContr");
            totRemunContr = D(r, "totRemunContr");
            numMesTrabContrEstEmpl = I(r, "numMesTrabContrEstEmpl");
            numMesTrabContrOtrEmpl = I(r, "numMesTrabContrOtrEmpl");
            totNumMesTrabContr = I(r, "totNumMesTrabContr");
            remunMenPromContr = D(r, "remunMenPromContr");
            numMesContrGenEstEmpl = I(r, "numMesContrGenEstEmpl");
            numMesContrGenOtrEmpl = I(r, "numMesContrGenOtrEmpl");
            totNumMesContrGen = I(r, "totNumMesContrGen");
            totContrGen = D(r, "totContrGen");
            credTribDonContrOtrEmpl = D(r, "credTribDonContrOtrEmpl");
            credTribDonContrEstEmpl = D(r, "credTribDonContrEstEmpl");
            credTribDonContrNOEstEmpl = D(r, "credTribDonContrNOEstEmpl");
            totCredTribDonContr = D(r, "totCredTribDonContr");
            contrPag = D(r, "contrPag");
            contrAsuOtrEmpl = D(r, "contrAsuOtrEmpl");
            contrRetOtrEmpl = D(r, "contrRetOtrEmpl");
            contrAsuEstEmpl = D(r, "contrAsuEstEmpl");
            contrRetEstEmpl = D(r, "contrRetEstEmpl");
            generadoDesdeRol = B(r, "generadoDesdeRol");
            editadoManual = B(r, "editadoManual");
            enviadoSri = B(r, "enviadoSri");
            fechaGeneracion = DT(r, "fechaGeneracion");
            observacion = S(r, "observacion");
            usr_agr = S(r, "usr_agr");
            usr_cor = S(r, "usr_cor");
            fec_agr = DT(r, "fec_agr");
            fec_cor = DT(r, "fec_cor");
        }

        /// <summary>
        /// Returns true when a row with this key exists; it matches the same three columns that
        /// Modificar and Eliminar use.
        /// </summary>
        public bool ExisteReg(string codempleado, int anio, int codempresa)
        {
            DBDatos dbo = new DBDatos();
            string ce = (codempleado ?? "").Replace("'", "''");
            // COUNT always yields exactly one row, so f is read below without a null check.
            // Brackets delimit the año identifier.
            DataRow f = dbo.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS n FROM RhAtrdep WHERE codempleado='" + ce
                + "' AND [año]=" + anio + " AND codempresa=" + codempresa);
            return Convert.ToInt32(f["n"]) > 0;
        }

        /// <summary>DataTable para el grid de la pantalla.</summary>
        public DataTable ObtenerPorAnio(int anio, int codempresa)
        {
            // Columns are renamed to display headers, and the two name parts are trimmed and
            // joined with one space. Rows are sorted by surname, then first name.
            DBDatos dbo = new DBDatos();
            string sql =
                "SELECT codempleado AS 'Código', idRet AS 'Cédula/RUC', " +
                "(LTRIM(RTRIM(apellidoTrab)) + ' ' + LTRIM(RTRIM(nombreTrab))) AS 'Trabajador', " +
                "suelSal AS 'Sueldo', sobSuelComRemu AS 'Comisiones', " +
                "decimTer AS 'D.Tercero', decimCuar AS 'D.Cuarto', fondoReserva AS 'Fondo Res.', " +
                "apoPerIess AS 'IESS Pers.', basImp AS 'Base Imp.', impRentCaus AS 'Imp.Causado', " +
                "valRet AS 'Retenido', generadoDesdeRol AS 'Auto', editadoManual AS 'Editado', " +
                "enviadoSri AS 'Enviado' " +
                "FROM RhAtrdep WHERE [año]=" + anio + " AND codempresa=" + codempresa +
                " ORDER BY apellidoTrab, nombreTrab";
            // Returns an empty table when the company has no rows for that year.
            return dbo.DatosTabla(sql);
        }

        /// <summary>
        /// Lists each year once, newest first. The alias Anio gives callers a column name without
        /// the ñ.
        /// </summary>
        public DataTable AniosDisponibles(int codempresa)
        {
            DBDatos dbo = new DBDatos();
            return dbo.DatosTabla(
                "SELECT DISTINCT [año] AS Anio FROM RhAtrdep WHERE codempresa=" + codempresa +
                " ORDER BY [año] DESC");
        }

        /// <summary>
        /// Counts the rows for one company and year; the result is 0, not null, when there are
        /// none.
        /// </summary>
        public int ContarRegistros(int anio, int codempresa)
        {
            DBDatos dbo = new DBDatos();
            DataRow f = dbo.RegistroTabla(
                "SELECT ISNULL(COUNT(*),0) AS n FROM RhAtrdep WHERE [año]=" + anio +
                " AND codempresa=" + codempresa);
            return Convert.ToInt32(f["n"]);
        }

        /// <summary>
        /// Esc prepares text for a quoted SQL literal, and N renders a double with a dot separator
        /// in any culture, so 1234.5 becomes 1234.50 rather than 1234,50.
        /// </summary>
        private string Esc(string s) { return (s ?? "").Replace("'", "''"); }
        private string N(double v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }
        #endregion

        #region Mantenimiento
        /// <summary>
        /// Inserts the current properties as a new row under the key they hold. The column list and
        /// the VALUES list are matched only by position, so adding a column means inserting its
        /// value at the same place in both.
        /// </summary>
        public void Agregar()
        {
            DBDatos dbo = new DBDatos();
            // Text values are wrapped in quotes around Esc output, amounts go through N, and ints
            // and bools are concatenated bare.
            string sql =
                "INSERT INTO RhAtrdep (" +
                "codempresa,codempleado,[año]," +
                "rucEmpresa,nombreEmpresa,tipoIdRet,idRet,apellidoTrab,nombreTrab,residenciaTrab," +
                "paisResidencia,aplicaConvenio,estab,tipoTrabajDiscap,porcentajeDiscap," +
                "tipoIdDiscap,idDiscap,suelSal,sobSuelComRemu,partUtil,intGrabGen,impRentEmpl," +
                "decimTer,decimCuar,fondoReserva,salarioDigno,otrosIngRenGrav,ingGravConEsteEmpl," +
                "sisSalNet,apoPerIess,apoPerIessConOtrosEmpls,deducVivienda,deducSalud,deducEduca," +
                "deducAlimen,deducVestim,deducTurismo,exoDiscap,exoTerEd,basImp,impRentCaus," +
                "valRetAsuOtrosEmpls,valImpAsuEsteEmpl,valRet,remunContrEstEmpl,remunContrOtrEmpl," +
                "exonRemunContr,totRemunContr,numMesTrabContrEstEmpl,numMesTrabContrOtrEmpl," +
                "totNumMesTrabContr,remunMenPromContr,numMesContrGenEstEmpl,numMesContrGenOtrEmpl," +
                "totNumMesContrGen,totContrGen,credTribDonContrOtrEmpl,credTribDonContrEstEmpl," +
                "credTribDonContrNOEstEmpl,totCredTribDonContr,contrPag,contrAsuOtrEmpl,contrRetOtrEmpl,contrAsuEstEmpl,contrRetEstEmpl," +
                "generadoDesdeRol,editadoManual,enviadoSri,fechaGeneracion,observacion,usr_agr,usr_cor,fec_agr,fec_cor) " +
                "VALUES (" +
                codempresa + ",'" + Esc(codempleado) + "'," + anio + "," +
                "'" + Esc(rucEmpresa) + "','" + Esc(nombreEmpresa) + "'," +
                "'" + Esc(tipoIdRet) + "','" + Esc(idRet) + "'," +
                "'" + Esc(apellidoTrab) + "','" + Esc(nombreTrab) + "'," +
                "'" + Esc(residenciaTrab) + "','" + Esc(paisResidencia) + "'," +
                "'" + Esc(aplicaConvenio) + "','" + Esc(estab) + "'," +
                "'" + Esc(tipoTrabajDiscap) + "'," + N(porcentajeDiscap) + "," +
                "'" + Esc(tipoIdDiscap) + "','" + Esc(idDiscap) + "'," +
                N(suelSal) + "," + N(sobSuelComRemu) + "," + N(partUtil) + "," +
                N(intGrabGen) + "," + N(impRentEmpl) + "," +
                N(decimTer) + "," + N(decimCuar) + "," + N(fondoReserva) + "," + N(salarioDigno) + "," +
                N(otrosIngRenGrav) + "," + N(ingGravConEsteEmpl) + ",'" + Esc(sisSalNet) + "'," +
                N(apoPerIess) + "," + N(apoPerIessConOtrosEmpls) + "," +
                N(deducVivienda) + "," + N(deducSalud) + "," + N(deducEduca) + "," +
                N(deducAlimen) + "," + N(deducVestim) + "," + N(deducTurismo) + "," +
                N(exoDiscap) + "," + N(exoTerEd) + "," +
                N(basImp) + "," + N(impRentCaus) + "," +
                N(valRetAsuOtrosEmpls) + "," + N(valImpAsuEsteEmpl) + "," + N(valRet) + "," +
                N(remunContrEstEmpl) + "," + N(remunContrOtrEmpl) + "," +
                N(exonRemunContr) + "," + N(totRemunContr) + "," +
                numMesTrabContrEstEmpl + "," + numMesTrabContrOtrEmpl + "," + totNumMesTrabContr + "," +
                N(remunMenPromContr) + "," +
                numMesContrGenEstEmpl + "," + numMesContrGenOtrEmpl + "," + totNumMesContrGen + "," +
                N(totContrGen) + "," +
                N(credTribDonContrOtrEmpl) + "," + N(credTribDonContrEstEmpl) + "," +
                N(credTribDonContrNOEstEmpl) + "," + N(totCredTribDonContr) + "," +
                N(contrPag) + "," + N(contrAsuOtrEmpl) + "," + N(contrRetOtrEmpl) + "," + N(contrAsuEstEmpl) + "," + N(contrRetEstEmpl) + "," +
                (generadoDesdeRol ? 1 : 0) + "," + (editadoManual ? 1 : 0) + "," + (enviadoSri ? 1 : 0) + "," +
                "getdate(),'" + Esc(observacion) + "'," +
                "'" + Esc(usr_agr) + "','" + Esc(usr_agr) + "',getdate(),getdate())";
            // Any database error raised by ActualizarTabla reaches the caller; nothing here
            // catches it.
            dbo.ActualizarTabla(sql);
        }

        /// <summary>
        /// Rewrites every data column of the row that matches the current key. The key itself,
        /// generadoDesdeRol, fechaGeneracion, usr_agr and fec_agr are not changed, so one record's
        /// key cannot be changed through this method.
        /// </summary>
        public void Modificar()
        {
            DBDatos dbo = new DBDatos();
            // If no row matches the key, the UPDATE changes nothing and no error is raised here.
            string sql =
                "UPDATE RhAtrdep SET " +
                "rucEmpresa='" + Esc(rucEmpresa) + "',nombreEmpresa='" + Esc(nombreEmpresa) + "'," +
                "tipoIdRet='" + Esc(tipoIdRet) + "',idRet='" + Esc(idRet) + "'," +
                "apellidoTrab='" + Esc(apellidoTrab) + "',nombreTrab='" + Esc(nombreTrab) + "'," +
                "residenciaTrab='" + Esc(residenciaTrab) + "',paisResidencia='" + Esc(paisResidencia) + "'," +
                "aplicaConvenio='" + Esc(aplicaConvenio) + "',estab='" + Esc(estab) + "'," +
                "tipoTrabajDiscap='" + Esc(tipoTrabajDiscap) + "',porcentajeDiscap=" + N(porcentajeDiscap) + "," +
                "tipoIdDiscap='" + Esc(tipoIdDiscap) + "',idDiscap='" + Esc(idDiscap) + "'," +
                "suelSal=" + N(suelSal) + ",sobSuelComRemu=" + N(sobSuelComRemu) + "," +
                "partUtil=" + N(partUtil) + ",intGrabGen=" + N(intGrabGen) + ",impRentEmpl=" + N(impRentEmpl) + "," +
                "decimTer=" + N(decimTer) + ",decimCuar=" + N(decimCuar) + ",fondoReserva=" + N(fondoReserva) + "," +
                "salarioDigno=" + N(salarioDigno) + ",otrosIngRenGrav=" + N(otrosIngRenGrav) + "," +
                "ingGravConEsteEmpl=" + N(ingGravConEsteEmpl) + ",sisSalNet='" + Esc(sisSalNet) + "'," +
                "apoPerIess=" + N(apoPerIess) + ",apoPerIessConOtrosEmpls=" + N(apoPerIessConOtrosEmpls) + "," +
                "deducVivienda=" + N(deducVivienda) + ",deducSalud=" + N(deducSalud) + "," +
                "deducEduca=" + N(deducEduca) + ",deducAlimen=" + N(deducAlimen) + ",deducVestim=" + N(deducVestim) + "," +
                "deducTurismo=" + N(deducTurismo) + ",exoDiscap=" + N(exoDiscap) + ",exoTerEd=" + N(exoTerEd) + "," +
                "basImp=" + N(basImp) + ",impRentCaus=" + N(impRentCaus) + "," +
                "valRetAsuOtrosEmpls=" + N(valRetAsuOtrosEmpls) + ",valImpAsuEsteEmpl=" + N(valImpAsuEsteEmpl) + "," +
                "valRet=" + N(valRet) + "," +
                "remunContrEstEmpl=" + N(remunContrEstEmpl) + ",remunContrOtrEmpl=" + N(remunContrOtrEmpl) + "," +
                "exonRemunContr=" + N(exonRemunContr) + ",totRemunContr=" + N(totRemunContr) + "," +
                "numMesTrabContrEstEmpl=" + numMesTrabContrEstEmpl + ",numMesTrabContrOtrEmpl=" + numMesTrabContrOtrEmpl + ",totNumMesTrabContr=" + totNumMesTrabContr + "," +
                "remunMenPromContr=" + N(remunMenPromContr) + "," +
                "numMesContrGenEstEmpl=" + numMesContrGenEstEmpl + ",numMesContrGenOtrEmpl=" + numMesContrGenOtrEmpl + "," +
                "totNumMesContrGen=" + totNumMesContrGen + ",totContrGen=" + N(totContrGen) + "," +
                "credTribDonContrOtrEmpl=" + N(credTribDonContrOtrEmpl) + "," +
                "credTribDonContrEstEmpl=" + N(credTribDonContrEstEmpl) + "," +
                "credTribDonContrNOEstEmpl=" + N(credTribDonContrNOEstEmpl) + "," +
                "totCredTribDonContr=" + N(totCredTribDonContr) + "," +
                "contrPag=" + N(contrPag) + "," +
                "contrAsuOtrEmpl=" + N(contrAsuOtrEmpl) + ",contrRetOtrEmpl=" + N(contrRetOtrEmpl) + "," +
                "contrAsuEstEmpl=" + N(contrAsuEstEmpl) + ",contrRetEstEmpl=" + N(contrRetEstEmpl) + "," +
                "editadoManual=" + (editadoManual ? 1 : 0) + ",enviadoSri=" + (enviadoSri ? 1 : 0) + ",observacion='" + Esc(observacion) + "'," +
                "usr_cor='" + Esc(usr_cor) + "',fec_cor=getdate() " +
                "WHERE codempleado='" + Esc(codempleado) + "' AND [año]=" + anio + " AND codempresa=" + codempresa;
            dbo.ActualizarTabla(sql);
        }

        /// <summary>
        /// Deletes by the arguments given, not by this object's properties, so it works on a
        /// freshly built instance.
        /// </summary>
        public void Eliminar(string codempleado, int anio, int codempresa)
        {
            DBDatos dbo = new DBDatos();
            string sql = "DELETE RhAtrdep WHERE codempleado='" + Esc(codempleado) +
                         "' AND [año]=" + anio + " AND codempresa=" + codempresa;
            dbo.ActualizarTabla(sql);
        }

        /// <summary>
        /// Removes every employee's row for that company and year in one statement.
        /// </summary>
        public void EliminarPorAnio(int anio, int codempresa)
        {
            DBDatos dbo = new DBDatos();
            string sql = "DELETE RhAtrdep WHERE [año]=" + anio + " AND codempresa=" + codempresa;
            dbo.ActualizarTabla(sql);
        }

        /// <summary>Ejecuta el SP que genera el anexo desde los roles del año.</summary>
        public DataTable GenerarDesdeRol(int anio, int codempresa, string usuario)
        {
            // Passes the arguments by name to the stored procedure, with the user name
            // quote-escaped and null turned into an empty string. The result set the procedure
            // returns, if any, is handed back unchanged as a DataTable.
            DBDatos dbo = new DBDatos();
            string u = (usuario ?? "").Replace("'", "''");
            string sql = "EXEC dbo.spRhAtrdep_GenerarDesdeRol @codempresa=" + codempresa +
                         ", @anio=" + anio + ", @usuario='" + u + "'";
            return dbo.DatosTabla(sql);
        }
        #endregion
    }
}
