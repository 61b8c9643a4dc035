/*
 * Maps one row of the Empresa table onto a settings object and wraps the SQL that reads, inserts,
 * updates and deletes such rows through DBDatos. The object holds text fields, a logo image, many
 * integer counters and one long counter. The int constructor loads a row by code into the private
 * fields, and the properties expose those fields. Agregar and Modificar write the fields back,
 * passing the logo as PNG bytes through the @logo parameter. The remaining methods are thin
 * wrappers that build a SQL string and return a DataTable, DataRow value or DataSet: listings,
 * pending-document procedures, the EmpresaTrib tax data, error logging, and batch or connection
 * calls handed to DBDatos.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using DBAccess;

namespace Entidades
{
    /// <summary>
    /// Instances keep no connection of their own; every method creates a fresh DBDatos. An object
    /// can therefore be built with the empty constructor and filled through its properties before
    /// Agregar, or loaded by code before Modificar. Text goes into SQL with each single quote
    /// doubled, and numbers go in through ToString.
    /// </summary>
    public class Empresa
    {
        /// <summary>
        /// Row key. The constructor, Modificar and the leu update filter on it. Modificar also
        /// assigns codempresa to this same value, so the row keeps its code.
        /// </summary>
        int pcodempresa;
        string pnombre;
        string pdireccion;
        string ptlf;
        string pruc;
        string paux;
        string pdtnm;
        string pdtnm1;
        string pleu;
        /// <summary>
        /// Null when the column is DBNull, or when Bytes2Image cannot decode the stored bytes.
        /// Agregar and Modificar then store a blank 100x100 PNG, so they never write NULL to the
        /// logo column.
        /// </summary>
        Image plogo;
        /// <summary>
        /// Each int field from here mirrors an integer column of the same name. The NDB and NCR
        /// fields map to [correcxcN/DB], [correcxcN/CR] and their cxp twins, which need brackets in
        /// SQL because of the slash.
        /// </summary>
        int pcorrecxcISLR;
        int pcorrecxcFACT;
        int pcorrecxcIMUN;
        int pcorrecxcRIVA;
        int pcorrecxcNDB;
        int pcorrecxcNCR;
        int pcorrecxcAJNM;
        int pcorrecxcAJPM;
        int pcorrecxpISLR;
        int pcorrecxpFACT;
        int pcorrecxpIMUN;
        int pcorrecxpRIVA;
        int pcorrecxpNDB;
        int pcorrecxpNCR;
        int pcorrecxpAJNM;
        int pcorrecxpAJPM;
        int pcorreinvAJUSTE;
        int pcorrecxcADEL;
        int pcorrecxpADEL;
        int pcorrecxcCOBR;
        int pcorrecxpCOMP;
        int pcorrecxpPAGO;
        int pcorrecxcCOTI;
        int pcorrecxcDEVO;
        int pcorrecxpDEVO;
        int pcorremovBANC;
        int pcorremovCAJA;
        int pcorremovORDEN;
        int pcorrecxcPEDI;
        int pcorrecxcDESP;
        int pcorrecxpORDE;
        /// <summary>
        /// Written by Agregar and Modificar as quoted text; a null value is stored as an empty
        /// string.
        /// </summary>
        string ptitulotributario1;
        string ptitulotributario2;
        int pcorrecxpPREV;
        int pcorrecxpIMP;
        /// <summary>
        /// Text column; a null value reaches the database as an empty quoted literal, not as NULL.
        /// </summary>
        string pcodmoneda;
        int pcorrecxcENT;
        int pcorreTOMA;
        string pcorreoelectronico;
        /// <summary>
        /// Modificar writes this with ?.Replace, so unlike nombre or direccion it may be null there
        /// and is stored as empty text.
        /// </summary>
        string pGarantiaInfoAdicional;
        int pcorreARQUEO;
        int paplicaarqueo;
        int pcorrerequi;
        int pcorrerecepcion;
        int pcorretraslado;
        int pcorreConciliacion;
        /// <summary>
        /// The only counter kept as long. long.Parse reads it, so a value above int range still
        /// loads.
        /// </summary>
        long pcorreremision;
        int pcontabilidadenlinea;

        //Propiedades
        public int codempresa
        {
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }

        public string nombre
        {
            get { return pnombre; }
            set { pnombre = value; }
        }
        public string direccion
        {
            get { return pdireccion; }
            set { pdireccion = value; }
        }
        public string tlf
        {
            get { return ptlf; }
            set { ptlf = value; }
        }
        public string ruc
        {
            get { return pruc; }
            set { pruc = value; }
        }
        public string aux
        {
            get { return paux; }
            set { paux = value; }
        }
        /// <summary>
        /// Modificar writes leu in a second update, and only when the value is not exactly the
        /// empty string. Assigning "" keeps the stored value.
        /// </summary>
        public string leu
        {
            get { return pleu; }
            set { pleu = value; }
        }
        public string dtnm
        {
            get { return pdtnm; }
            set { pdtnm = value; }
        }
        public string dtnm1
        {
            get { return pdtnm1; }
            set { pdtnm1 = value; }
        }

        public string GarantiaInfoAdicional
        {
            get { return pGarantiaInfoAdicional; }
            set { pGarantiaInfoAdicional = value; }
        }
        /// <summary>
        /// Assigning null does not clear the stored logo. Agregar and Modificar then write a blank
        /// bitmap instead.
        /// </summary>
        public Image logo
        {
            get { return plogo; }
            set { plogo = value; }
        }

        public int correcxcISLR
        {
            get { return pcorrecxcISLR; }
            set { pcorrecxcISLR = value; }
        }
        public int correcxcFACT
        {
            get { return pcorrecxcFACT; }
            set { pcorrecxcFACT = value; }
        }
        public int correcxcIMUN
        {
            get { return pcorrecxcIMUN; }
            set { pcorrecxcIMUN = value; }
        }
        public int correcxcRIVA
        {
            get { return pcorrecxcRIVA; }
            set { pcorrecxcRIVA = value; }
        }
        public int correcxcNDB
        {
            get { return pcorrecxcNDB; }
            set { pcorrecxcNDB = value; }
        }
        public int correcxcNCR
        {
            get { return pcorrecxcNCR; }
            set { pcorrecxcNCR = value; }
        }
        public int correcxcAJNM
        {
            get { return pcorrecxcAJNM; }
            set { pcorrecxcAJNM = value; }
        }
        public int correcxcAJPM
        {
            get { return pcorrecxcAJPM; }
            set { pcorrecxcAJPM = value; }
        }
        public int correcxpISLR
        {
            get { return pcorrecxpISLR; }
            set { pcorrecxpISLR = value; }
        }
        public int correcxpFACT
        {
            get { return pcorrecxpFACT; }
            set { pcorrecxpFACT = value; }
        }
        public int correcxpIMUN
        {
            get { return pcorrecxpIMUN; }
            set { pcorrecxpIMUN = value; }
        }
        public int correcxpRIVA
        {
            get { return pcorrecxpRIVA; }
            set { pcorrecxpRIVA = value; }
        }
        public int correcxpNDB
        {
            get { return pcorrecxpNDB; }
            set { pcorrecxpNDB = value; }
        }
        public int correcxpNCR
        {
            get { return pcorrecxpNCR; }
            set { pcorrecxpNCR = value; }
        }
        public int correcxpAJNM
        {
            get { return pcorrecxpAJNM; }
            set { pcorrecxpAJNM = value; }
        }
        public int correcxpAJPM
        {
            get { return pcorrecxpAJPM; }
            set { pcorrecxpAJPM = value; }
        }
        public int correinvAJUSTE
        {
            get { return pcorreinvAJUSTE; }
            set { pcorreinvAJUSTE = value; }
        }
        public int correcxcADEL
        {
            get { return pcorrecxcADEL; }
            set { pcorrecxcADEL = value; }
        }
        public int correcxpADEL
        {
            get { return pcorrecxpADEL; }
            set { pcorrecxpADEL = value; }
        }
        public int correcxcCOBR
        {
            get { return pcorrecxcCOBR; }
            set { pcorrecxcCOBR = value; }
        }
        public int correcxpCOMP
        {
            get { return pcorrecxpCOMP; }
            set { pcorrecxpCOMP = value; }
        }
        public int correcxpPAGO
        {
            get { return pcorrecxpPAGO; }
            set { pcorrecxpPAGO = value; }
        }
        public int correcxcCOTI
        {
            get { return pcorrecxcCOTI; }
            set { pcorrecxcCOTI = value; }
        }
        public int correcxcDEVO
        {
            get { return pcorrecxcDEVO; }
            set { pcorrecxcDEVO = value; }
        }
        public int correcxpDEVO
        {
            get { return pcorrecxpDEVO; }
            set { pcorrecxpDEVO = value; }
        }
        public int corremovBANC
        {
            get { return pcorremovBANC; }
            set { pcorremovBANC = value; }
        }
        public int corremovCAJA
        {
            get { return pcorremovCAJA; }
            set { pcorremovCAJA = value; }
        }
        public int corremovORDEN
        {
            get { return pcorremovORDEN; }
            set { pcorremovORDEN = value; }
        }
        public int correcxcPEDI
        {
            get { return pcorrecxcPEDI; }
            set { pcorrecxcPEDI = value; }
        }
        public int correcxcDESP
        {
            get { return pcorrecxcDESP; }
            set { pcorrecxcDESP = value; }
        }
        public int correcxpORDE
        {
            get { return pcorrecxpORDE; }
            set { pcorrecxpORDE = value; }
        }

        public string titulotributario1
        {
            get { return ptitulotributario1; }
            set { ptitulotributario1 = value; }
        }
        public string titulotributario2
        {
            get { return ptitulotributario2; }
            set { ptitulotributario2 = value; }
        }
        public int correcxpIMP
        {
            get { return pcorrecxpIMP; }
            set { pcorrecxpIMP = value; }
        }
        public int correcxpPREV
        {
            get { return pcorrecxpPREV; }
            set { pcorrecxpPREV = value; }
        }
        public string codmoneda
        {
            get { return pcodmoneda; }
            set { pcodmoneda = value; }
        }
        public int correcxcENT
        {
            get { return pcorrecxcENT; }
            set { pcorrecxcENT = value; }
        }
        public int correTOMA
        {
            get { return pcorreTOMA; }
            set { pcorreTOMA = value; }
        }
        public int correArqueo
        {
            get { return pcorreARQUEO; }
            set { pcorreARQUEO = value; }
        }
        public string correoelectronico
        {
            get { return pcorreoelectronico; }
            set { pcorreoelectronico = value; }
        }
        public int aplicaarqueo
        {
            get { return paplicaarqueo; }
            set { paplicaarqueo = value; }
        }
        public int correrequi
        {
            get { return pcorrerequi; }
            set { pcorrerequi = value; }
        }
        public int correrecepcion
        {
            get { return pcorrerecepcion; }
            set { pcorrerecepcion = value; }
        }
        public int corretraslado
        {
            get { return pcorretraslado; }
            set { pcorretraslado = value; }
        }
        public int correConciliacion
        {
            get { return pcorreConciliacion; }
            set { pcorreConciliacion = value; }
        }
        /// <summary>
        /// Long, unlike the other counters, matching its field and the long.Parse in the loading
        /// constructor.
        /// </summary>
        public long correremision
        {
            get { return pcorreremision; }
            set { pcorreremision = value; }
        }
        public int contabilidadenlinea
        {
            get { return pcontabilidadenlinea; }
            set { pcontabilidadenlinea = value; }
        }



        /// <summary>
        /// Leaves every int at 0 and every string and the logo null. With Agregar, a null string
        /// becomes an empty SQL literal: ?. yields null, and concatenation turns "'" + null + "'"
        /// into ''.
        /// </summary>
        public Empresa() { }
        /// <summary>
        /// Loads the row with the given code. When RegistroTabla returns null, the else branch
        /// resets the fields to empty values instead of throwing.
        /// </summary>
        public Empresa(int codempresa)
        {
            DBDatos db = new DBDatos();
            // Every column the block below reads must appear in this select. The DataRow indexer
            // throws ArgumentException for a column name the row lacks.
            DataRow row = db.RegistroTabla("SELECT codempresa,nombre,direccion,tlf,ruc,leu,aux,dtnm,dtnm1,logo,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2,correcxpIMP,correcxpPREV,codmoneda,correcxcENT,correTOMA, correoelectronico,correARQUEO,aplicaarqueo,correrequi,correrecepcion,corretraslado,correremision,correConciliacion,contabilidadenlinea,GarantiaInfoAdicional FROM Empresa where codempresa=" + codempresa.ToString() + "");
            if (row != null)
            {
                // The code comes from the argument, not from the row. It equals the row's value
                // because of the WHERE filter.
                pcodempresa = codempresa;
                pnombre = row["nombre"].ToString();
                pdireccion = row["direccion"].ToString();
                ptlf = row["tlf"].ToString();
                pruc = row["ruc"].ToString();
                paux = row["aux"].ToString();
                pdtnm = row["dtnm"].ToString();
                pleu = row["leu"].ToString();
                pdtnm1 = row["dtnm1"].ToString();
                // This check guards the byte[] cast. With a DBNull logo, plogo keeps its prior
                // value, which is null for a new object.
                if (row["logo"] != System.DBNull.Value)
                {
                    plogo = Bytes2Image((byte[])row["logo"]);
                }
                // Each integer column goes through ToString and then int.Parse. A NULL column
                // turns into "" and makes int.Parse throw FormatException, so these columns must
                // hold numbers for the load to succeed.
                pcorrecxcAJNM = int.Parse(row["correcxcAJNM"].ToString());
                pcorrecxcAJPM = int.Parse(row["correcxcAJPM"].ToString());
                pcorrecxcFACT = int.Parse(row["correcxcFACT"].ToString());
                pcorrecxcRIVA = int.Parse(row["correcxcRIVA"].ToString());
                pcorrecxcIMUN = int.Parse(row["correcxcIMUN"].ToString());
                // The indexer takes the raw name with the slash; the brackets in the select are
                // only SQL syntax.
                pcorrecxcNDB = int.Parse(row["correcxcN/DB"].ToString());
                pcorrecxcNCR = int.Parse(row["correcxcN/CR"].ToString());
                pcorrecxcISLR = int.Parse(row["correcxcISLR"].ToString());
                pcorrecxpAJNM = int.Parse(row["correcxpAJNM"].ToString());
                pcorrecxpAJPM = int.Parse(row["correcxpAJPM"].ToString());
                pcorrecxpFACT = int.Parse(row["correcxpFACT"].ToString());
                pcorrecxpRIVA = int.Parse(row["correcxpRIVA"].ToString());
                pcorrecxpIMUN = int.Parse(row["correcxpIMUN"].ToString());
                pcorrecxpNDB = int.Parse(row["correcxpN/DB"].ToString());
                pcorrecxpNCR = int.Parse(row["correcxpN/CR"].ToString());
                pcorrecxpISLR = int.Parse(row["correcxpISLR"].ToString());

                pcorreinvAJUSTE = int.Parse(row["correinvAJUSTE"].ToString());
                pcorrecxcADEL = int.Parse(row["correcxcADEL"].ToString());
                pcorrecxpADEL = int.Parse(row["correcxpADEL"].ToString());
                pcorrecxcCOBR = int.Parse(row["correcxcCOBR"].ToString());
                pcorrecxpCOMP = int.Parse(row["correcxpCOMP"].ToString());
                pcorrecxpPAGO = int.Parse(row["correcxpPAGO"].ToString());
                // Goes through the correcxcCOTI property instead of the field. The setter only
                // stores the value, so the result is the same.
                correcxcCOTI = int.Parse(row["correcxcCOTI"].ToString());
                pcorrecxcDEVO = int.Parse(row["correcxcDEVO"].ToString());
                pcorrecxpDEVO = int.Parse(row["correcxpDEVO"].ToString());
                pcorremovBANC = int.Parse(row["corremovBANC"].ToString());
                pcorremovCAJA = int.Parse(row["corremovCAJA"].ToString());
                pcorremovORDEN = int.Parse(row["corremovORDEN"].ToString());
                pcorrecxcPEDI = int.Parse(row["correcxcPEDI"].ToString());
                pcorrecxcDESP = int.Parse(row["correcxcDESP"].ToString());
                pcorrecxpORDE = int.Parse(row["correcxpORDE"].ToString());
                pcorreTOMA = int.Parse(row["correTOMA"].ToString());
                ptitulotributario1 = row["titulotributario1"].ToString();
                ptitulotributario2 = row["titulotributario2"].ToString();
                pcorrecxpIMP = int.Parse(row["correcxpIMP"].ToString());
                pcorrecxpPREV = int.Parse(row["correcxpPREV"].ToString());
                pcodmoneda = row["codmoneda"].ToString();
                pcorrecxcENT = int.Parse(row["correcxcENT"].ToString());
                pcorreoelectronico = row["correoelectronico"].ToString();
                pGarantiaInfoAdicional = row["GarantiaInfoAdicional"].ToString();
                pcorreARQUEO = int.Parse(row["correARQUEO"].ToString());
                paplicaarqueo = int.Parse(row["aplicaarqueo"].ToString());
                pcorrerequi = int.Parse(row["correrequi"].ToString());
                pcorrerecepcion = int.Parse(row["correrecepcion"].ToString());
                pcorretraslado = int.Parse(row["corretraslado"].ToString());
                // Parsed as long to match the field; values that fit in int parse the same way.
                pcorreremision = long.Parse(row["correremision"].ToString());
                pcorreConciliacion = int.Parse(row["correConciliacion"].ToString());
                pcontabilidadenlinea = int.Parse(row["contabilidadenlinea"].ToString());

            }
            else
            {
                // No matching row: code 0, empty strings and zero counters. dtnm, dtnm1 and plogo
                // are not assigned here and stay null, so readers of those properties must allow
                // null.
                pcodempresa = 0;
                pnombre = "";
                pdireccion = "";
                ptlf = "";
                pruc = "";
                paux = "";
                pleu = "";

                pcorrecxcAJNM = 0;
                pcorrecxcAJPM = 0;
                pcorrecxcFACT = 0;
                pcorrecxcRIVA = 0;
                pcorrecxcIMUN = 0;
                pcorrecxcNDB = 0;
                pcorrecxcNCR = 0;
                pcorrecxcISLR = 0;
                pcorrecxpAJNM = 0;
                pcorrecxpAJPM = 0;
                pcorrecxpFACT = 0;
                pcorrecxpRIVA = 0;
                pcorrecxpIMUN = 0;
                pcorrecxpNDB = 0;
                pcorrecxpNCR = 0;
                pcorrecxpISLR = 0;
                pcorreinvAJUSTE = 0;
                pcorrecxcADEL = 0;
                pcorrecxpADEL = 0;
                pcorrecxcCOBR = 0;
                pcorrecxpCOMP = 0;
                pcorrecxpPAGO = 0;
                pcorrecxcCOTI = 0;
                pcorrecxcDEVO = 0;
                pcorrecxpDEVO = 0;
                pcorremovBANC = 0;
                pcorremovCAJA = 0;
                pcorremovORDEN = 0;
                pcorrecxcPEDI = 0;
                pcorrecxcDESP = 0;
                pcorrecxpORDE = 0;
                ptitulotributario1 = "";
                ptitulotributario2 = "";
                pcorrecxpIMP = 0;
                pcorrecxpPREV = 0;
                pcodmoneda = "";
                pcorrecxcENT = 0;
                pcorreTOMA = 0;
                pcorreoelectronico = "";
                pGarantiaInfoAdicional = "";
                pcorreARQUEO = 0;
                paplicaarqueo = 0;
                pcorrerequi = 0;
                pcorrerecepcion = 0;
                pcorretraslado = 0;
                pcorreremision = 0;
                pcorreConciliacion = 0;
                pcontabilidadenlinea = 0;
            }
        }

        //Metodos
        public int CantReg()
        {
            // count(*) yields 0 on an empty table, so the parse receives "0" rather than a null.
            // The count covers every row, blocked or not, unlike the listing methods filtered on
            // bloquea=0.
            DBDatos db = new DBDatos();
            DataRow rowAux = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Empresa");
            return int.Parse(rowAux["cantreg"].ToString());
        }
        public DataTable ObtenerTodos()
        {
            DBDatos db = new DBDatos();
            // Only rows with bloquea=0. nombrecompuesto joins name and code: name Norte with code
            // 12 gives "Norte (12)". dtnm and dtnm1 are not in this column list.
            return db.DatosTabla("SELECT codempresa,nombre,direccion,tlf,ruc,aux,nombre+ ' ('+ convert(varchar(10),codempresa)+')' as nombrecompuesto, logo ,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2, correcxpIMP,correcxpPREV, codmoneda,correcxcENT,correTOMA,correoelectronico,correARQUEO,aplicaarqueo,correrequi,correrecepcion,corretraslado,correremision,contabilidadenlinea,leu,GarantiaInfoAdicional  FROM Empresa where bloquea=0 ");
        }

        /// <summary>
        /// Builds a DBDatos with the argument 1 and drops it, so any effect comes from that
        /// constructor. The method returns "1" in every case, so its result reports nothing about
        /// the outcome.
        /// </summary>
        public string Limpiar()
        {
            DBDatos db = new DBDatos(1);
            return "1";
        }
        /// <summary>
        /// Same columns and bloquea filter as the parameterless overload, limited to codes whose
        /// dtnm1 equals licencia. A quote is doubled, so O'Ro becomes O''Ro; a null licencia
        /// becomes '' and matches only empty dtnm1.
        /// </summary>
        public DataTable ObtenerTodos(string licencia)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa,nombre,direccion,tlf,ruc,aux,nombre+ ' ('+ convert(varchar(10),codempresa)+')' as nombrecompuesto, logo ,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2, correcxpIMP,correcxpPREV, codmoneda,correcxcENT,correTOMA,correoelectronico,correARQUEO,aplicaarqueo,correrequi,correrecepcion,corretraslado,correremision,contabilidadenlinea,leu,GarantiaInfoAdicional  FROM Empresa where bloquea=0 and codempresa in (select codempresa from Empresa where dtnm1='" + licencia?.Replace("'", "''") + "')");
        }
        /// <summary>
        /// Despite its name, this filters by one code. It returns an empty table for a missing or
        /// blocked company and otherwise the row for that code, with dtnm1 added to the
        /// ObtenerTodos columns.
        /// </summary>
        public DataTable Top1(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa,nombre,direccion,tlf,ruc,dtnm1,aux,nombre+ ' ('+ convert(varchar(10),codempresa)+')' as nombrecompuesto, logo ,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2, correcxpIMP,correcxpPREV, codmoneda,correcxcENT,correTOMA,correoelectronico,correARQUEO,aplicaarqueo,correrequi,correrecepcion,corretraslado,correremision,contabilidadenlinea,leu,GarantiaInfoAdicional FROM Empresa where bloquea=0 and codempresa=" + codempresa.ToString() + "");
        }
        /// <summary>
        /// Returns only dtnm and nombre for the code. The table is empty when the company is
        /// blocked or absent.
        /// </summary>
        public DataTable Top2(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT dtnm,nombre FROM Empresa where bloquea=0 and codempresa=" + codempresa.ToString() + "");
        }
        /// <summary>
        /// Codigo/Nombre pairs for unblocked companies. Nombre is the code, two spaces and the
        /// name, so code 12 named Norte gives "12  Norte".
        /// </summary>
        public DataTable ObtenerAcceso()
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa as Codigo, convert(varchar,codempresa) + '  ' + nombre as Nombre FROM Empresa where bloquea=0");
        }
        /// <summary>
        /// Reads a static DBDatos field, so it does not depend on this instance or run a query.
        /// </summary>
        public string ObtenerNombreDB()
        {
            return DBDatos.vnombrebasededatos;
        }

        /// <summary>
        /// Same as ObtenerAcceso, plus dtnm and ruc per row.
        /// </summary>
        public DataTable ObtenerAcceso2()
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa as Codigo, convert(varchar,codempresa) + '  ' + nombre as Nombre,dtnm,ruc FROM Empresa where bloquea=0");
        }

        /// <summary>
        /// Unlike the parameterless overload, Nombre here is the bare column without the code
        /// prefix. Rows are limited to dtnm1 equal to licencia, with quotes doubled.
        /// </summary>
        public DataTable ObtenerAcceso(string licencia)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa as Codigo, Nombre FROM Empresa where bloquea=0 and dtnm1='" + licencia?.Replace("'", "''") + "'");
        }
        /// <summary>
        /// Licence-filtered version of ObtenerAcceso2; Nombre is again the bare name.
        /// </summary>
        public DataTable ObtenerAcceso2(string licencia)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa as Codigo, Nombre,dtnm,ruc FROM Empresa where bloquea=0 and dtnm1='" + licencia?.Replace("'", "''") + "'");
        }
        /// <summary>
        /// SqlQuery is inserted verbatim between WHERE and 1=1. It must be empty or a condition
        /// ending in AND: "bloquea=0 and " gives "where bloquea=0 and 1=1", and "" gives "where
        /// 1=1", which returns every row including blocked ones.
        /// </summary>
        public DataTable ObtenerTodosBusqueda(string SqlQuery, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa,nombre,direccion,tlf,ruc,aux,nombre+ ' ('+ convert(varchar(10),codempresa)+')' as nombrecompuesto, logo ,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2, correcxpIMP,correcxpPREV,codmoneda,correcxcENT,correTOMA,correoelectronico,correARQUEO,aplicaarqueo,correrequi,correrecepcion,corretraslado,correremision,contabilidadenlinea FROM Empresa where " + SqlQuery + " 1=1");
        }
        /// <summary>
        /// Runs spDocumentosPendientes with the code as its only argument and returns the result
        /// through DatosTabla_NoAcum.
        /// </summary>
        public DataTable ObteberPendientes(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla_NoAcum("exec spDocumentosPendientes " + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Same call shape as ObteberPendientes(int), against spDocumentosPendientesConteo.
        /// </summary>
        public DataTable ObtenerPendientesConteo(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla_NoAcum("exec spDocumentosPendientesConteo " + codempresa.ToString() + " ");
        }


        /// <summary>
        /// Arguments go code first, then tipo as a quoted literal with quotes doubled; a null tipo
        /// is sent as ''.
        /// </summary>
        public DataTable ObteberPendientes(string tipo, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla_NoAcum("exec spDocumentosPendientesFE " + codempresa.ToString() + ", '" + tipo?.Replace("'", "''") + "'");
        }
        /// <summary>
        /// Argument order sent to spDocumentosPendientes_U is coddoc, codempresa, tipo, which
        /// differs from this method's parameter order.
        /// </summary>
        public DataTable ObtenerPendientes(int coddoc, string tipo, int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla_NoAcum("exec spDocumentosPendientes_U " + coddoc.ToString() + "," + codempresa.ToString() + ", '" + tipo?.Replace("'", "''") + "'");
        }
        /// <summary>
        /// True when at least one row has the code, whether or not it is blocked. A missing code
        /// gives a count of 0 and returns false.
        /// </summary>
        public bool ExisteReg(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow rowAux = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM Empresa where codempresa=" + codempresa.ToString());
            if (int.Parse(rowAux["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public void Agregar()
        {
            // Blank 100x100 bitmap, used by the else branch when no logo is set.
            Image img = new Bitmap(100, 100);
            DBDatos db = new DBDatos();
            string _SQLCommand;
            if (plogo != null)
            {

                // Columns and values must stay in the same order. For example, correTOMA,
                // correARQUEO, correrequi, codmoneda pair with pcorreTOMA, pcorreARQUEO,
                // pcorrerequi, pcodmoneda. Moving one without the other shifts every later value
                // into the wrong column.
                _SQLCommand = "insert into empresa" +
                    "(codempresa,nombre,direccion,tlf,aux,leu,GarantiaInfoAdicional,ruc,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2, correcxpIMP,correcxpPREV,correcxcENT,correTOMA, correARQUEO,correrequi,codmoneda,correoelectronico,aplicaarqueo,correrecepcion,corretraslado,correremision,contabilidadenlinea,logo) " +
                    "values(" + pcodempresa.ToString() + ",'" + pnombre?.Replace("'", "''") + "','" + pdireccion?.Replace("'", "''") + "','" + ptlf?.Replace("'", "''") + "','" + paux?.Replace("'", "''") + "','" + pleu?.Replace("'", "''") + "','" + pGarantiaInfoAdicional?.Replace("'", "''") + "','" + pruc?.Replace("'", "''") + "', " + pcorrecxcISLR.ToString() + ", " + pcorrecxcFACT.ToString() + ", " + pcorrecxcIMUN.ToString() + ", " + pcorrecxcRIVA.ToString() + ", " + pcorrecxcNDB.ToString() + ", " + pcorrecxcNCR.ToString() + ", " + pcorrecxcAJNM.ToString() + ", " + pcorrecxcAJPM.ToString() + ", " + pcorrecxpISLR.ToString() + ", " + pcorrecxpFACT.ToString() + ", " + pcorrecxpIMUN.ToString() + ", " + pcorrecxpRIVA.ToString() + ", " + pcorrecxpNDB.ToString() + ", " + pcorrecxpNCR.ToString() + ", " + pcorrecxpAJNM.ToString() + ", " + pcorrecxpAJPM.ToString() + ", " + pcorreinvAJUSTE.ToString() + ", " + pcorrecxcADEL.ToString() + ", " + pcorrecxpADEL.ToString() + ", " + pcorrecxcCOBR.ToString() + ", " + pcorrecxpCOMP.ToString() + ", " + pcorrecxpPAGO.ToString() + ", " + pcorrecxcCOTI.ToString() + ", " + pcorrecxcDEVO.ToString() + ", " + pcorrecxpDEVO.ToString() + ", " + pcorremovBANC.ToString() + ", " + pcorremovCAJA.ToString() + ", " + pcorremovORDEN.ToString() + ", " + pcorrecxcPEDI.ToString() + ", " + pcorrecxcDESP.ToString() + ", " + pcorrecxpORDE.ToString() + ",'" + ptitulotributario1?.Replace("'", "''") + "','" + ptitulotributario2?.Replace("'", "''") + "', " + pcorrecxpIMP.ToString() + ", " + pcorrecxpPREV.ToString() + ", " + pcorrecxcENT.ToString() + "," + pcorreTOMA.ToString() + "," + pcorreARQUEO.ToString() + "," + pcorrerequi.ToString() + ",'" + pcodmoneda?.Replace("'", "''") + "','" + pcorreoelectronico?.Replace("'", "''") + "'," + paplicaarqueo.ToString() + "," + pcorrerecepcion.ToString() + "," + pcorretraslado.ToString() + "," + pcorreremision.ToString() + ", " + pcontabilidadenlinea.ToString() + ",@logo)";

                // Binds the PNG bytes of plogo to @logo; this is the only value passed as a
                // parameter instead of being inlined.
                db.ActualizarTabla(_SQLCommand, Image2Bytes(plogo), "logo");
            }
            else
            {
                // Same statement as above; the logo bytes come from the blank bitmap.
                _SQLCommand = "insert into empresa" +
                    "(codempresa,nombre,direccion,tlf,aux,leu,GarantiaInfoAdicional,ruc,correcxcISLR,correcxcFACT,correcxcIMUN,correcxcRIVA,[correcxcN/DB],[correcxcN/CR],correcxcAJNM,correcxcAJPM,correcxpISLR,correcxpFACT,correcxpIMUN,correcxpRIVA,[correcxpN/DB],[correcxpN/CR],correcxpAJNM,correcxpAJPM,correinvAJUSTE,correcxcADEL,correcxpADEL,correcxcCOBR,correcxpCOMP,correcxpPAGO,correcxcCOTI,correcxcDEVO,correcxpDEVO,corremovBANC,corremovCAJA,corremovORDEN,correcxcPEDI,correcxcDESP,correcxpORDE,titulotributario1,titulotributario2, correcxpIMP,correcxpPREV,correcxcENT,correTOMA,correARQUEO,correrequi,codmoneda,correoelectronico,aplicaarqueo,correrecepcion,corretraslado,correremision,contabilidadenlinea,logo) " +
                    "values(" + pcodempresa.ToString() + ",'" + pnombre?.Replace("'", "''") + "','" + pdireccion?.Replace("'", "''") + "','" + ptlf?.Replace("'", "''") + "','" + paux?.Replace("'", "''") + "','" + pleu?.Replace("'", "''") + "','" + pGarantiaInfoAdicional?.Replace("'", "''") + "','" + pruc?.Replace("'", "''") + "', " + pcorrecxcISLR.ToString() + ", " + pcorrecxcFACT.ToString() + ", " + pcorrecxcIMUN.ToString() + ", " + pcorrecxcRIVA.ToString() + ", " + pcorrecxcNDB.ToString() + ", " + pcorrecxcNCR.ToString() + ", " + pcorrecxcAJNM.ToString() + ", " + pcorrecxcAJPM.ToString() + ", " + pcorrecxpISLR.ToString() + ", " + pcorrecxpFACT.ToString() + ", " + pcorrecxpIMUN.ToString() + ", " + pcorrecxpRIVA.ToString() + ", " + pcorrecxpNDB.ToString() + ", " + pcorrecxpNCR.ToString() + ", " + pcorrecxpAJNM.ToString() + ", " + pcorrecxpAJPM.ToString() + ", " + pcorreinvAJUSTE.ToString() + ", " + pcorrecxcADEL.ToString() + ", " + pcorrecxpADEL.ToString() + ", " + pcorrecxcCOBR.ToString() + ", " + pcorrecxpCOMP.ToString() + ", " + pcorrecxpPAGO.ToString() + ", " + pcorrecxcCOTI.ToString() + ", " + pcorrecxcDEVO.ToString() + ", " + pcorrecxpDEVO.ToString() + ", " + pcorremovBANC.ToString() + ", " + pcorremovCAJA.ToString() + ", " + pcorremovORDEN.ToString() + ", " + pcorrecxcPEDI.ToString() + ", " + pcorrecxcDESP.ToString() + ", " + pcorrecxpORDE.ToString() + ",'" + ptitulotributario1?.Replace("'", "''") + "','" + ptitulotributario2?.Replace("'", "''") + "', " + pcorrecxpIMP.ToString() + ", " + pcorrecxpPREV.ToString() + ", " + pcorrecxcENT.ToString() + ", " + pcorreTOMA.ToString() + "," + pcorreARQUEO.ToString() + "," + pcorrerequi.ToString() + ",'" + pcodmoneda?.Replace("'", "''") + "','" + pcorreoelectronico?.Replace("'", "''") + "'," + paplicaarqueo.ToString() + "," + pcorrerecepcion.ToString() + "," + pcorretraslado.ToString() + "," + pcorreremision.ToString() + ", " + pcontabilidadenlinea.ToString() + ",@logo)";
                db.ActualizarTabla(_SQLCommand, Image2Bytes(img), "logo");
            }
        }

        /// <summary>
        /// Rewrites the row whose code is pcodempresa from the fields, then updates leu separately.
        /// pnombre, pdireccion, ptlf, paux and pruc are used with Replace directly, so they must be
        /// non-null. An object from either branch of the int constructor meets this; one from the
        /// empty constructor needs those properties set first.
        /// </summary>
        public void Modificar()
        {
            Image img = new Bitmap(100, 100);

            DBDatos db = new DBDatos();
            string _SQLCommand;
            if (plogo != null)
            {
                // The logo is overwritten on every call, with plogo's PNG here and the blank
                // bitmap in the else branch. The WHERE clause uses pcodempresa, so a changed code
                // matches no row.
                _SQLCommand = "update empresa set codempresa=" + pcodempresa.ToString() + ", nombre='" + pnombre.Replace("'", "''") + "',direccion='" + pdireccion.Replace("'", "''") + "',GarantiaInfoAdicional='" + pGarantiaInfoAdicional?.Replace("'", "''") + "',tlf='" + ptlf.Replace("'", "''") + "',aux='" + paux.Replace("'", "''") + "',ruc='" + pruc.Replace("'", "''") + "',correcxcISLR=" + pcorrecxcISLR.ToString() + ",correcxcFACT=" + pcorrecxcFACT.ToString() + ",correcxcIMUN=" + pcorrecxcIMUN.ToString() + ",correcxcRIVA=" + pcorrecxcRIVA.ToString() + ",[correcxcN/DB]=" + pcorrecxcNDB.ToString() + ",[correcxcN/CR]=" + pcorrecxcNCR.ToString() + ",correcxcAJNM=" + pcorrecxcAJNM.ToString() + ",correcxcAJPM=" + pcorrecxcAJPM.ToString() + ",correcxpISLR=" + pcorrecxpISLR.ToString() + ",correcxpFACT=" + pcorrecxpFACT.ToString() + ",correcxpIMUN=" + pcorrecxpIMUN.ToString() + ",correcxpRIVA=" + pcorrecxpRIVA.ToString() + ",[correcxpN/DB]=" + pcorrecxpNDB.ToString() + ",[correcxpN/CR]=" + pcorrecxpNCR.ToString() + ",correcxpAJNM=" + pcorrecxpAJNM.ToString() + ",correcxpAJPM=" + pcorrecxpAJPM.ToString() + ",correinvAJUSTE=" + pcorreinvAJUSTE.ToString() + ",correcxcADEL=" + pcorrecxcADEL.ToString() + ",correcxpADEL=" + pcorrecxpADEL.ToString() + ",  correcxcCOBR=" + pcorrecxcCOBR.ToString() + ",  correcxpCOMP=" + pcorrecxpCOMP.ToString() + ",  correcxpPAGO=" + pcorrecxpPAGO.ToString() + ",  correcxcCOTI=" + pcorrecxcCOTI.ToString() + ",  correcxcDEVO=" + pcorrecxcDEVO.ToString() +
                    ",  correcxpDEVO=" + pcorrecxpDEVO.ToString() + ",  corremovBANC=" + pcorremovBANC.ToString() + ",  corremovCAJA=" + pcorremovCAJA.ToString() + ",  corremovORDEN=" + pcorremovORDEN.ToString() + ",  correcxcPEDI=" + pcorrecxcPEDI.ToString() + ",correcxcDESP=" + pcorrecxcDESP.ToString() + ",correcxpORDE=" + pcorrecxpORDE.ToString() + " , titulotributario1='" + ptitulotributario1?.Replace("'", "''") + "',titulotributario2='" + ptitulotributario2?.Replace("'", "''") + "',correcxpIMP=" + pcorrecxpIMP.ToString() + " ,correcxpPREV=" + pcorrecxpPREV.ToString() + " ,correcxcENT=" + pcorrecxcENT.ToString() + ",correTOMA=" + pcorreTOMA.ToString() + " ,codmoneda='" + pcodmoneda?.Replace("'", "''") + "',correARQUEO=" + pcorreARQUEO.ToString() + ",correoelectronico='" + pcorreoelectronico?.Replace("'", "''") + "',aplicaarqueo=" + paplicaarqueo.ToString() + ",correrequi=" + pcorrerequi.ToString() + ",correrecepcion=" + pcorrerecepcion.ToString() + ",corretraslado=" + pcorretraslado.ToString() + ",correremision=" + pcorreremision.ToString() + ", logo= @logo where codempresa=" + pcodempresa.ToString() + "";

                db.ActualizarTabla(_SQLCommand, Image2Bytes(plogo), "logo");

                // null also passes this test; ?. then yields null, and leu is set to ''. Only an
                // exact empty string skips the second update.
                if (pleu != "")
                {
                    // Uses the codempresa property, which returns pcodempresa, so it targets the
                    // same row as the main update.
                    string _SQLCommand2 = " update empresa set leu='" + pleu?.Replace("'", "''") + "' where codempresa=" + codempresa.ToString() + "";
                   
                    db.ActualizarTabla(_SQLCommand2);
                }


            }
            else
            {
                // Same update as the branch above; only the bytes bound to @logo differ.
                _SQLCommand = "update empresa set codempresa=" + pcodempresa.ToString() + ", nombre='" + pnombre.Replace("'", "''") + "',direccion='" + pdireccion.Replace("'", "''") + "',GarantiaInfoAdicional='" + pGarantiaInfoAdicional?.Replace("'", "''") + "',tlf='" + ptlf.Replace("'", "''") + "',aux='" + paux.Replace("'", "''") + "',ruc='" + pruc.Replace("'", "''") + "',correcxcISLR=" + pcorrecxcISLR.ToString() + ",correcxcFACT=" + pcorrecxcFACT.ToString() + ",correcxcIMUN=" + pcorrecxcIMUN.ToString() + ",correcxcRIVA=" + pcorrecxcRIVA.ToString() + ",[correcxcN/DB]=" + pcorrecxcNDB.ToString() + ",[correcxcN/CR]=" + pcorrecxcNCR.ToString() + ",correcxcAJNM=" + pcorrecxcAJNM.ToString() + ",correcxcAJPM=" + pcorrecxcAJPM.ToString() + ",correcxpISLR=" + pcorrecxpISLR.ToString() + ",correcxpFACT=" + pcorrecxpFACT.ToString() + ",correcxpIMUN=" + pcorrecxpIMUN.ToString() + ",correcxpRIVA=" + pcorrecxpRIVA.ToString() + ",[correcxpN/DB]=" + pcorrecxpNDB.ToString() + ",[correcxpN/CR]=" + pcorrecxpNCR.ToString() + ",correcxpAJNM=" + pcorrecxpAJNM.ToString() + ",correcxpAJPM=" + pcorrecxpAJPM.ToString() + ",correinvAJUSTE=" + pcorreinvAJUSTE.ToString() + ",correcxcADEL=" + pcorrecxcADEL.ToString() + ",correcxpADEL=" + pcorrecxpADEL.ToString() + ",  correcxcCOBR=" + pcorrecxcCOBR.ToString() + ",  correcxpCOMP=" + pcorrecxpCOMP.ToString() + ",  correcxpPAGO=" + pcorrecxpPAGO.ToString() + ",  correcxcCOTI=" + pcorrecxcCOTI.ToString() + ",  correcxcDEVO=" + pcorrecxcDEVO.ToString() +
                    ",  correcxpDEVO=" + pcorrecxpDEVO.ToString() + ",  corremovBANC=" + pcorremovBANC.ToString() + ",  corremovCAJA=" + pcorremovCAJA.ToString() + ",  corremovORDEN=" + pcorremovORDEN.ToString() + ",  correcxcPEDI=" + pcorrecxcPEDI.ToString() + ",  correcxcDESP=" + pcorrecxcDESP.ToString() + ",correcxpORDE=" + pcorrecxpORDE.ToString() + ", titulotributario1='" + ptitulotributario1?.Replace("'", "''") + "',titulotributario2='" + ptitulotributario2?.Replace("'", "''") + "',correcxpIMP=" + pcorrecxpIMP.ToString() + " ,correcxpPREV=" + pcorrecxpPREV.ToString() + ",correcxcENT=" + pcorrecxcENT.ToString() + ",correTOMA=" + pcorreTOMA.ToString() + ",codmoneda='" + pcodmoneda?.Replace("'", "''") + "' ,correARQUEO=" + pcorreARQUEO.ToString() + ",correoelectronico='" + pcorreoelectronico?.Replace("'", "''") + "',aplicaarqueo=" + paplicaarqueo.ToString() + ",correrequi=" + pcorrerequi.ToString() + ",correrecepcion=" + pcorrerecepcion.ToString() + ",corretraslado=" + pcorretraslado.ToString() + ",correremision=" + pcorreremision.ToString() + ", logo= @logo where codempresa=" + pcodempresa.ToString() + "";
                db.ActualizarTabla(_SQLCommand, Image2Bytes(img), "logo");

                if (pleu != "")
                {
                    string _SQLCommand2 = " update empresa set leu='" + pleu?.Replace("'", "''") + "' where codempresa=" + codempresa.ToString() + "";
                    db.ActualizarTabla(_SQLCommand2);
                }
            }
       
        }

        /// <summary>
        /// Deletes by the argument, not by this instance's pcodempresa. No EmpresaTrib statement is
        /// issued here.
        /// </summary>
        public void Eliminar(int codempresa)
        {
            DBDatos db = new DBDatos();
            string _SQLCommand = "Delete empresa where codempresa=" + codempresa.ToString() + "";
            db.ActualizarTabla(_SQLCommand);
        }
        /// <summary>
        /// Saves the image as PNG into a file named by Path.GetTempFileName, rewinds to position 0
        /// and reads the whole length into a new array. img must not be null; Agregar and Modificar
        /// pass plogo only when it is not null. A length above int.MaxValue makes Convert.ToInt32
        /// throw OverflowException.
        /// </summary>
        public static byte[] Image2Bytes(Image img)
        {
            FileStream fs = new FileStream(System.IO.Path.GetTempFileName(), FileMode.OpenOrCreate, FileAccess.ReadWrite);
            img.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
            fs.Position = 0;

            int imgLength = Convert.ToInt32(fs.Length);
            byte[] bytes = new byte[imgLength];
            fs.Read(bytes, 0, imgLength);
            fs.Close();
            return bytes;
        }
        /// <summary>
        /// Null input returns null. Bytes that GDI+ cannot decode raise an exception that is
        /// caught, so the result is null as well. The MemoryStream is left open because a Bitmap
        /// built from a stream needs that stream for its lifetime.
        /// </summary>
        public static Image Bytes2Image(byte[] bytes)
        {
            if (bytes == null) return null;
            MemoryStream fs = new MemoryStream(bytes);
            Bitmap bm = null;
            try
            {
                bm = new Bitmap(fs);
            }
            catch (Exception)
            {
            }

            return bm;
        }
        /// <summary>
        /// Calls spLogError2 with Unicode literals after doubling quotes. A null mensaje is still
        /// quoted and sent as N'', while null stack, app or origen become SQL NULL. For example,
        /// stack null, app "Pos", origen "ui", severidad 3 gives N'msg', NULL, N'Pos', N'ui', 3,
        /// NULL, NULL.
        /// </summary>
        public void LogError(string mensaje, string stack, string app, string origen, byte severidad)
        {
            DBDatos db = new DBDatos();
            mensaje = mensaje?.Replace("'", "''");
            stack = stack?.Replace("'", "''");
            app = app?.Replace("'", "''");
            origen = origen?.Replace("'", "''");

            string query = $"EXEC dbo.spLogError2 N'{mensaje}', " +
                           $"{(stack == null ? "NULL" : $"N'{stack}'")}, " +
                           $"{(app == null ? "NULL" : $"N'{app}'")}, " +
                           $"{(origen == null ? "NULL" : $"N'{origen}'")}, " +
                           $"{severidad}, NULL, NULL";

            // Sent through RegistroTablaSilencioso rather than RegistroTabla, and any row it
            // returns is not used.
            db.RegistroTablaSilencioso(query);
        }
        /// <summary>
        /// Runs spcrearempresa with 24 arguments in parameter order and returns the first column of
        /// the returned row as text. nombre, direccion, telefono and ruc must be non-null because
        /// Replace is called on them directly; serie, tipofactura and their 2 and 3 variants may be
        /// null and are sent as ''.
        /// </summary>
        public string CrearEmpresa(int codempresanueva, string nombre, string direccion, string telefono, string ruc, int codempresaorigen, int copiarplan, int copiarconfi, int copiarcentro, int copiartipo, int crearejercicio, int ano1, int ano2, string serie, int numero, string tipofactura, int uso_serie2, int uso_serie3, int numerofact2, int numerofact3, string serie2, string serie3, string tipofactura2, string tipofactura3)
        {

            DBDatos db = new DBDatos();
            return db.RegistroTabla("exec spcrearempresa " + codempresanueva.ToString() + ",'" + nombre.Replace("'", "''") + "','" + direccion.Replace("'", "''") + "','" + telefono.Replace("'", "''") + "','" + ruc.Replace("'", "''") + "'," + codempresaorigen.ToString() + "," + copiarplan.ToString() + "," + copiarconfi.ToString() + "," + copiarcentro.ToString() + "," + copiartipo.ToString() + "," + crearejercicio.ToString() + "," + ano1.ToString() + "," + ano2.ToString() + ", '" + serie?.Replace("'", "''") + "'," + numero.ToString() + ",'" + tipofactura?.Replace("'", "''") + "', " + uso_serie2.ToString() + ", " + uso_serie3.ToString() + ", " + numerofact2.ToString() + ", " + numerofact3.ToString() + ", '" + serie2?.Replace("'", "''") + "','" + serie3?.Replace("'", "''") + "','" + tipofactura2?.Replace("'", "''") + "','" + tipofactura3?.Replace("'", "''") + "'")[0].ToString();
        }
        /// <summary>
        /// Reads ruc by position 0 for the code, with no bloquea filter. When RegistroTabla gives
        /// null, the method returns the text "0" instead of an empty value.
        /// </summary>
        public string Obtenerruc(int codempresa)
        {
            DBAccess.DBDatos db = new DBAccess.DBDatos();
            DataRow rowAux = db.RegistroTabla("select ruc from empresa c where c.codempresa= " + codempresa.ToString() + "");

            if (rowAux == null)
            {
                return "0";
            }
            else
            {
                return rowAux[0].ToString();
            }
        }
        /// <summary>
        /// Always inserts; whether a second row for the same code is rejected depends on the table.
        /// Calling ExisteDatosTrib first chooses between this method and ModificarDatosTrib.
        /// Integers go in unquoted and text goes in quoted with quotes doubled, so null text is
        /// stored as ''.
        /// </summary>
        public void AgregarDatosTrib(string rucRepresentante, string Representante, string rucContador, string Contador, int contribuyente, string nroContribuyente, string AgenteRetencion, int pequeñaEmpresa, string obligadocontabilidad, int rimpePopular, int rimpeEmprendedor,
            string Artesano, string gerente,
            int codempresa)
        {
            DBDatos db = new DBDatos();
            string _SQLCommand = "insert into EmpresaTrib(codempresa,rucRepresentante,Representante,rucContador,Contador,contribuyente,nroContribuyente,AgenteRetencion,pequeñaEmpresa,obligadocontabilidad,rimpePopular,rimpeEmprendedor,Artesano,gerente) " +
                                                        "values (" + codempresa.ToString() + ",'" + rucRepresentante?.Replace("'", "''") + "','" + Representante?.Replace("'", "''") + "','" + rucContador?.Replace("'", "''") + "','" + Contador?.Replace("'", "''") + "'," + contribuyente.ToString() + ",'" + nroContribuyente?.Replace("'", "''") + "','" + AgenteRetencion?.Replace("'", "''") + "'," + pequeñaEmpresa.ToString() + ",'" + obligadocontabilidad?.Replace("'", "''") + "'," + rimpePopular.ToString() + "," + rimpeEmprendedor.ToString() + ",'" + Artesano?.Replace("'", "''") + "','" + gerente?.Replace("'", "''") + "')";
            db.ActualizarTabla(_SQLCommand);
        }
        /// <summary>
        /// Overwrites every listed column of the EmpresaTrib rows for the code. An UPDATE that
        /// matches no row changes nothing, so a company without tax data still needs
        /// AgregarDatosTrib.
        /// </summary>
        public void ModificarDatosTrib(string rucRepresentante, string Representante, string rucContador, string Contador, int contribuyente, string nroContribuyente, string AgenteRetencion, int pequeñaEmpresa, string obligadocontabilidad, int rimpePopular, int rimpeEmprendedor,
             string Artesano, string gerente,
            int codempresa)
        {

            DBDatos db = new DBDatos();
            string _SQLCommand = "update EmpresaTrib set rucRepresentante='" + rucRepresentante?.Replace("'", "''") + "',Representante='" + Representante?.Replace("'", "''") + "',rucContador='" + rucContador?.Replace("'", "''") + "',Contador='" + Contador?.Replace("'", "''") + "',contribuyente=" + contribuyente.ToString() + ",nroContribuyente='" + nroContribuyente?.Replace("'", "''") + "',AgenteRetencion='" + AgenteRetencion?.Replace("'", "''") + "',pequeñaEmpresa=" + pequeñaEmpresa.ToString() + ",obligadocontabilidad='" + obligadocontabilidad?.Replace("'", "''") + "',rimpePopular=" + rimpePopular.ToString() + ",rimpeEmprendedor=" + rimpeEmprendedor.ToString() + ",Artesano='" + Artesano?.Replace("'", "''") + "',gerente='" + gerente?.Replace("'", "''") + "' where codempresa=" + codempresa.ToString();
            db.ActualizarTabla(_SQLCommand);
        }

        /// <summary>
        /// Same count test as ExisteReg, against EmpresaTrib: a count above 0 returns true.
        /// </summary>
        public bool ExisteDatosTrib(int codempresa)
        {
            DBDatos db = new DBDatos();
            DataRow rowAux = db.RegistroTabla("select isnull(count(*),0) as cantreg FROM EmpresaTrib where codempresa=" + codempresa.ToString());
            if (int.Parse(rowAux["cantreg"].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Returns the tax data row, if any, for the code. The columns must match what callers read
        /// by name.
        /// </summary>
        public DataTable ObtenerDatosTrib(int codempresa)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("SELECT codempresa,rucRepresentante,Representante,rucContador,Contador,contribuyente,nroContribuyente,AgenteRetencion,pequeñaEmpresa,obligadocontabilidad, rimpePopular, rimpeEmprendedor,gerente FROM EmpresaTrib where codempresa=" + codempresa.ToString() + " ");
        }

        /// <summary>
        /// Runs spActivarDocumentoccAso2 with three quoted arguments and returns the first column
        /// of the returned row. The code is sent as text. nombre and direccion must be non-null;
        /// codempresanueva may be null and becomes ''.
        /// </summary>
        public string CrearRespaldp(string codempresanueva, string nombre, string direccion)
        {
            DBDatos db = new DBDatos();
            return db.RegistroTabla("exec spActivarDocumentoccAso2 '" + codempresanueva?.Replace("'", "''") + "','" + nombre.Replace("'", "''") + "','" + direccion.Replace("'", "''") + "'")[0].ToString();
        }

        /// <summary>
        /// Passes the script path and an empty second argument to runSqlScriptFile and returns its
        /// boolean result unchanged.
        /// </summary>
        public bool ActualizaDB(string path)
        {
            DBDatos db = new DBDatos();
            return db.runSqlScriptFile(path, "");

        }
        /// <summary>
        /// A static DBDatos call, so it does not depend on this instance's fields.
        /// </summary>
        public System.Data.DataSet DartSetBatch()
        {
            return DBDatos.EjecutarBatchCompleto();
        }

        /// <summary>
        /// Also static, like DartSetBatch; the instance plays no part.
        /// </summary>
        public void IniciarBatch()
        {
            DBDatos.IniciarBatch();
        }

        /// <summary>
        /// ds starts as null and is filled through the ref argument with the arguments "" and 3. If
        /// DatosTabla_Secundario leaves it unassigned, null is returned.
        /// </summary>
        public System.Data.DataSet DataSetBuff()
        {
            DBDatos db = new DBDatos();
            System.Data.DataSet ds = null;
            db.DatosTabla_Secundario("", 3, ref ds);
            return ds;
        }

        /// <summary>
        /// condicion goes in empty by ref and whatever ProbarConexion writes to it is discarded.
        /// Only the returned string reaches the caller.
        /// </summary>
        public string DartSet_pr()
        {
            DBDatos db = new DBDatos();
            string condicion = "";
            string rr = db.ProbarConexion("", 0, ref condicion);
            return rr;
        }

        /// <summary>
        /// Awaits RegistroTabla_Async with "" and 0 on a new DBDatos and returns its DataSet.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> DartSet2Async()
        {
            DBDatos db = new DBDatos();
            return await db.RegistroTabla_Async("", 0);
        }

        /// <summary>
        /// Same shape as DartSet2Async, calling RegistroTabla_2Async.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> DartSet_async()
        {
            DBDatos db = new DBDatos();
            return await db.RegistroTabla_2Async("", 0);
        }

        /// <summary>
        /// Static pass-through; mensaje receives whatever text DBDatos sets, along with its boolean
        /// result.
        /// </summary>
        public static bool CambiarConexionPorAlias(string alias, out string mensaje)
        {
            return DBAccess.DBDatos.CambiarConexionPorAlias(alias, out mensaje);
        }

        /// <summary>
        /// Runs the caller's text as given, with no quoting or filtering added.
        /// </summary>
        public System.Data.DataTable ConsultaTrivial(string trivial)
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla(trivial);
        }

        /// <summary>
        /// Returns only the codes of unblocked companies, one row per company.
        /// </summary>
        public System.Data.DataTable ObtenerEmpresas()
        {
            DBDatos db = new DBDatos();
            return db.DatosTabla("select codempresa from empresa where bloquea=0");
        }
    }
}
