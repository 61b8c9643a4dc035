/*
 * Holds one RhEmpleado row in private fields behind plain properties and moves it to and from the
 * database. The two loading constructors fill the fields from one row, found by codempleado or by
 * ci within a company, or reset them to empty values. Agregar and Modificar then send the current
 * field values back as INSERT or UPDATE, mixing parameters from ParametrosRegistro with numbers
 * and dates written into the SQL text. The list methods return DataTables for one company through
 * DBDatos. Each helper at the end opens and closes its own connection per call, so no connection
 * state is shared between methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace Entidades
{
    public partial class RhEmpleado
    {
        #region ATRIBUTOS

        /// <summary>
        /// These backing fields are shared by the constructors, the properties and the write
        /// methods. With the parameterless constructor the strings stay null and the numeric and
        /// DateTime fields keep their type defaults until set. Texto later sends null strings as
        /// ''.
        /// </summary>
        private string pcodempleado;        
        private string pnombres;
        private string papellidos;
        private string pci;                 
        private string pdireccion;
        private string ptelefono;
        private string ptelefonoFamiliar;
        private string pcorreoelectronico;
        private string psexo;
        private string pestadoCivil;
        private string pgrupoSanguineo;
        private DateTime pfechaNacimiento;
        private DateTime pfechaEntrada;
        private DateTime pfechaSalida;
        private DateTime pfechainc;
        private string pcargo;
        private string parea;
        private string peducacion;
        private string ptitulo;
        private int peducacionIncompleta;
        private string plicencia;
        private double psueldo;
        private string ppais;
        private string pprovincia;
        private string pciudad;
        private int pdiscapacidad;
        private int pporcDiscapacidad;
        private string pcodBanco;
        private string pCtaBco;
        private int pcodempresa;
        private string pstatus;
        private string psalida;
        private string pcomentario;
        private string pcontrato;
        private string pjornada;
        private string psucursal;
        private string paux;
        private int pFond_Res;
        private int pdecimoT;
        private int pdecimoC;
        private double phorasExtras;

        

        //===============================================  

        #endregion

        #region PROPIEDADES

        //-----------------------------
        public double horasExtras
        {
            // Agregar and Modificar write this value as a number inlined in the SQL text, with
            // commas replaced by dots.
            get { return phorasExtras; }
            set { phorasExtras = value; }
        }

        //------------------------------
        public string sucursal
        {
            get { return psucursal; }
            set { psucursal = value; }
        }
        //-----------------------------
        public string aux
        {
            get { return paux; }
            set { paux = value; }
        }

        //----------------------
        public string jornada
        {
            get { return pjornada; }
            set { pjornada = value; }
        }
        //-----------------------------
        public string contrato
        {
            get { return pcontrato; }
            set { pcontrato = value; }
        }
        //-----------------------------
        public string codempleado
        {
            get { return pcodempleado; }
            set { pcodempleado = value; }
        }


        //-----------------------------
        public string nombres
        {
            get { return pnombres; }
            set { pnombres = value; }
        }


        //-----------------------------
        public string apellidos
        {
            get { return papellidos; }
            set { papellidos = value; }
        }

        //-----------------------------
        public string ci
        {
            get { return pci; }
            set { pci = value; }
        }


        //-----------------------------
        public string direccion
        {
            get { return pdireccion; }
            set { pdireccion = value; }
        }


        //-----------------------------
        public string telefono
        {
            get { return ptelefono; }
            set { ptelefono = value; }
        }


        //-----------------------------
        public string telefonoFamiliar
        {
            get { return ptelefonoFamiliar; }
            set { ptelefonoFamiliar = value; }
        }


        //-----------------------------
        public string correoelectronico
        {
            get { return pcorreoelectronico; }
            set { pcorreoelectronico = value; }
        }


        //-----------------------------
        public string sexo
        {
            get { return psexo; }
            set { psexo = value; }
        }

        //-----------------------------
        public string estadoCivil
        {
            get { return pestadoCivil; }
            set { pestadoCivil = value; }
        }


        //-----------------------------
        public string grupoSanguineo
        {
            get { return pgrupoSanguineo; }
            set { pgrupoSanguineo = value; }
        }


        //-----------------------------
        public DateTime fechaNacimiento
        {
            get { return pfechaNacimiento; }
            set { pfechaNacimiento = value; }
        }


        //-----------------------------
        public DateTime fechaEntrada
        {
            get { return pfechaEntrada; }
            set { pfechaEntrada = value; }
        }


        //-----------------------------
        public DateTime fechaSalida
        {
            get { return pfechaSalida; }
            set { pfechaSalida = value; }
        }

        //-----------------------------
        public DateTime fechainc
        {
            get { return pfechainc; }
            set { pfechainc = value; }
        }

        //-----------------------------
        public string cargo
        {
            get { return pcargo; }
            set { pcargo = value; }
        }


        //-----------------------------
        public string area
        {
            get { return parea; }
            set { parea = value; }
        }


        //-----------------------------
        public string educacion
        {
            get { return peducacion; }
            set { peducacion = value; }
        }
        
        //-----------------------------
        public string titulo
        {
            get { return ptitulo; }
            set { ptitulo = value; }
        }


        //-----------------------------
        public int educacionIncompleta
        {
            get { return peducacionIncompleta; }
            set { peducacionIncompleta = value; }
        }


        //-----------------------------
        public string licencia
        {
            get { return plicencia; }
            set { plicencia = value; }
        }


        //-----------------------------
        public double sueldo
        {
            // Stored as a double. Both write methods put it into the SQL through ToString with ','
            // replaced by '.'.
            get { return psueldo; }
            set { psueldo = value; }
        }


        //-----------------------------
        public string pais
        {
            get { return ppais; }
            set { ppais = value; }
        }


        //-----------------------------
        public string provincia
        {
            get { return pprovincia; }
            set { pprovincia = value; }
        }


        //-----------------------------
        public string ciudad
        {
            get { return pciudad; }
            set { pciudad = value; }
        }

        //-----------------------------
        public int discapacidad
        {
            get { return pdiscapacidad; }
            set { pdiscapacidad = value; }
        }


        //-----------------------------
        public int porcDiscapacidad
        {
            get { return pporcDiscapacidad; }
            set { pporcDiscapacidad = value; }
        }
      

        //-----------------------------
        public string codBanco
        {
            get { return pcodBanco; }
            set { pcodBanco = value; }
        }


        //-----------------------------
        public string CtaBco
        {
            get { return pCtaBco; }
            set { pCtaBco = value; }
        }


        //-----------------------------
        public int codempresa
        {
            // Besides being inserted, this value selects the row in Modificar's WHERE, so changing
            // it makes the update look for the code in another company.
            get { return pcodempresa; }
            set { pcodempresa = value; }
        }


        //-----------------------------
        public string status
        {
            get { return pstatus; }
            set { pstatus = value; }
        }


        //-----------------------------
        public string salida
        {
            get { return psalida; }
            set { psalida = value; }
        }


        //-----------------------------
        public string comentario
        {
            get { return pcomentario; }
            set { pcomentario = value; }
        }


        //-----------------------------
        public int Fond_Res
        {
            // Of the write methods, only Modificar sends this value. Agregar's INSERT lists no
            // column for it, nor for decimoT and decimoC.
            get { return pFond_Res; }
            set { pFond_Res = value; }
        }

        //-----------------------------
        public int decimoT
        {
            get { return pdecimoT; }
            set { pdecimoT = value; }
        }

        //-----------------------------
        public int decimoC
        {
            get { return pdecimoC; }
            set { pdecimoC = value; }
        }


        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Every field is left at its type default, so properties must be set before Agregar or
        /// Modificar to send anything other than empty strings and zeros.
        /// </summary>
        public RhEmpleado()
        {

        }
        /// <summary>
        /// Loads one employee by code within codempresa. The company number is inlined as an int,
        /// and the code is passed as a parameter.
        /// </summary>
        public RhEmpleado(string codempleado, int codempresa)
        {
            System.Data.DataRow reg = ConsultarRegistro("SELECT codempleado,nombres,apellidos,ci,direccion,telefono,telefonoFamiliar,correoelectronico,sexo,estadoCivil,grupoSanguineo,fechaNacimiento,fechaEntrada,fechaSalida,fechainc,cargo,area,educacion,titulo,educacionIncompleta,licencia,sueldo,pais,provincia,ciudad,discapacidad,porcDiscapacidad,codBanco,CtaBco,codempresa,status,salida,comentario FROM RhEmpleado where codempleado=@codempleado and codempresa=" + codempresa, Texto("@codempleado", codempleado));
            // When the row exists, each text column is copied through ToString, which gives '' for
            // a NULL column.
            if (reg != null)
            {
                pcodempleado = reg["codempleado"].ToString();
                pnombres = reg["nombres"].ToString();
                papellidos = reg["apellidos"].ToString();
                pci = reg["ci"].ToString();
                pdireccion = reg["direccion"].ToString();
                ptelefono = reg["telefono"].ToString();
                ptelefonoFamiliar = reg["telefonoFamiliar"].ToString();
                pcorreoelectronico = reg["correoelectronico"].ToString();
                psexo = reg["sexo"].ToString();
                pestadoCivil = reg["estadoCivil"].ToString();
                pgrupoSanguineo = reg["grupoSanguineo"].ToString();

                // A NULL date reads as '' through DBNull.ToString and is replaced by a fixed
                // placeholder date parsed from a string literal. Any other value's text is parsed
                // back with Convert.ToDateTime.
                if (reg["fechaNacimiento"].ToString() == "")
                { pfechaNacimiento = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechaNacimiento = Convert.ToDateTime(reg["fechaNacimiento"].ToString()); }

                if (reg["fechaEntrada"].ToString() == "")
                { pfechaEntrada = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechaEntrada = Convert.ToDateTime(reg["fechaEntrada"].ToString()); }

                if (reg["fechaSalida"].ToString() == "")
                { pfechaSalida = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechaSalida = Convert.ToDateTime(reg["fechaSalida"].ToString()); }

                if (reg["fechainc"].ToString() == "")
                { pfechainc = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechainc = Convert.ToDateTime(reg["fechainc"].ToString()); }

                pcargo = reg["cargo"].ToString();
                parea = reg["area"].ToString();
                peducacion = reg["educacion"].ToString();
                ptitulo = reg["titulo"].ToString();
                // These numeric columns are parsed from text, so a NULL column (empty text) or a
                // non-numeric value throws FormatException and the constructor fails.
                peducacionIncompleta = int.Parse(reg["educacionIncompleta"].ToString());
                plicencia = reg["licencia"].ToString();
                psueldo = double.Parse(reg["sueldo"].ToString());
                ppais = reg["pais"].ToString();
                pprovincia = reg["provincia"].ToString();
                pciudad = reg["ciudad"].ToString();
                pdiscapacidad = int.Parse(reg["discapacidad"].ToString());
                pporcDiscapacidad = int.Parse(reg["porcDiscapacidad"].ToString());
                pcodBanco = reg["codBanco"].ToString();
                pCtaBco = reg["CtaBco"].ToString();
                // codempresa is read back from the row rather than kept from the argument. Both
                // agree, because the query filters on it.
                pcodempresa = int.Parse(reg["codempresa"].ToString());
                pstatus = reg["status"].ToString();
                psalida = reg["salida"].ToString();
                pcomentario = reg["comentario"].ToString();


            }
            else
            {
                // When no row is found, every field gets an empty or zero value and the dates get
                // the placeholder, so an empty codempleado shows that nothing was found.
                pcodempleado = "";
                pnombres = "";
                papellidos = "";
                pci = "";
                pdireccion = "";
                ptelefono = "";
                ptelefonoFamiliar = "";
                pcorreoelectronico = "";
                psexo = "";
                pestadoCivil = "";
                pgrupoSanguineo = "";
                pfechaNacimiento = Convert.ToDateTime("01/01/1901");
                pfechaEntrada = Convert.ToDateTime("01/01/1901");
                pfechaSalida = Convert.ToDateTime("01/01/1901");
                pfechainc = Convert.ToDateTime("01/01/1901");
                pcargo = "";
                parea = "";
                peducacion = "";
                ptitulo = "";
                peducacionIncompleta = 0;
                plicencia = "";
                psueldo = 0.0;
                ppais = "";
                pprovincia = "";
                pciudad = "";
                pdiscapacidad = 0;
                pporcDiscapacidad = 0;
                pcodBanco = "";
                pCtaBco = "";
                pcodempresa = 0;
                pstatus = "";
                psalida = "";
                pcomentario = "";


            }
        }

        /// <summary>
        /// Loads the same columns as the code-based constructor but matches on ci. The leading
        /// string parameter only gives this overload a signature distinct from the (string, int)
        /// one. If several employees in the company share a ci, the first row returned is used.
        /// </summary>
        public RhEmpleado(string vacio,string ci, int codempresa)
        {
            System.Data.DataRow reg = ConsultarRegistro("SELECT codempleado,nombres,apellidos,ci,direccion,telefono,telefonoFamiliar,correoelectronico,sexo,estadoCivil,grupoSanguineo,fechaNacimiento,fechaEntrada,fechaSalida,fechainc,cargo,area,educacion,titulo,educacionIncompleta,licencia,sueldo,pais,provincia,ciudad,discapacidad,porcDiscapacidad,codBanco,CtaBco,codempresa,status,salida,comentario FROM RhEmpleado where ci=@ci and codempresa=" + codempresa, Texto("@ci", ci));
            if (reg != null)
            {
                pcodempleado = reg["codempleado"].ToString();
                pnombres = reg["nombres"].ToString();
                papellidos = reg["apellidos"].ToString();
                pci = reg["ci"].ToString();
                pdireccion = reg["direccion"].ToString();
                ptelefono = reg["telefono"].ToString();
                ptelefonoFamiliar = reg["telefonoFamiliar"].ToString();
                pcorreoelectronico = reg["correoelectronico"].ToString();
                psexo = reg["sexo"].ToString();
                pestadoCivil = reg["estadoCivil"].ToString();
                pgrupoSanguineo = reg["grupoSanguineo"].ToString();

                // The same NULL-date placeholder rule applies as in the code-based constructor.
                if (reg["fechaNacimiento"].ToString() == "")
                { pfechaNacimiento = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechaNacimiento = Convert.ToDateTime(reg["fechaNacimiento"].ToString()); }

                if (reg["fechaEntrada"].ToString() == "")
                { pfechaEntrada = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechaEntrada = Convert.ToDateTime(reg["fechaEntrada"].ToString()); }

                if (reg["fechaSalida"].ToString() == "")
                { pfechaSalida = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechaSalida = Convert.ToDateTime(reg["fechaSalida"].ToString()); }

                if (reg["fechainc"].ToString() == "")
                { pfechainc = Convert.ToDateTime("01/01/1901"); }
                else
                { pfechainc = Convert.ToDateTime(reg["fechainc"].ToString()); }

                pcargo = reg["cargo"].ToString();
                parea = reg["area"].ToString();
                peducacion = reg["educacion"].ToString();
                ptitulo = reg["titulo"].ToString();
                peducacionIncompleta = int.Parse(reg["educacionIncompleta"].ToString());
                plicencia = reg["licencia"].ToString();
                psueldo = double.Parse(reg["sueldo"].ToString());
                ppais = reg["pais"].ToString();
                pprovincia = reg["provincia"].ToString();
                pciudad = reg["ciudad"].ToString();
                pdiscapacidad = int.Parse(reg["discapacidad"].ToString());
                pporcDiscapacidad = int.Parse(reg["porcDiscapacidad"].ToString());
                pcodBanco = reg["codBanco"].ToString();
                pCtaBco = reg["CtaBco"].ToString();
                pcodempresa = int.Parse(reg["codempresa"].ToString());
                pstatus = reg["status"].ToString();
                psalida = reg["salida"].ToString();
                pcomentario = reg["comentario"].ToString();


            }
            else
            {
                // The reset is the same as when the code-based constructor finds no row.
                pcodempleado = "";
                pnombres = "";
                papellidos = "";
                pci = "";
                pdireccion = "";
                ptelefono = "";
                ptelefonoFamiliar = "";
                pcorreoelectronico = "";
                psexo = "";
                pestadoCivil = "";
                pgrupoSanguineo = "";
                pfechaNacimiento = Convert.ToDateTime("01/01/1901");
                pfechaEntrada = Convert.ToDateTime("01/01/1901");
                pfechaSalida = Convert.ToDateTime("01/01/1901");
                pfechainc = Convert.ToDateTime("01/01/1901");
                pcargo = "";
                parea = "";
                peducacion = "";
                ptitulo = "";
                peducacionIncompleta = 0;
                plicencia = "";
                psueldo = 0.0;
                ppais = "";
                pprovincia = "";
                pciudad = "";
                pdiscapacidad = 0;
                pporcDiscapacidad = 0;
                pcodBanco = "";
                pCtaBco = "";
                pcodempresa = 0;
                pstatus = "";
                psalida = "";
                pcomentario = "";


            }
        }
        #endregion

        #region MÃˆTODOS ESPECIALES
        public bool ExisteReg(string codempleado, int codempresa)
        {
            string strsql = "";
            // COUNT(*) always returns exactly one row, even with no matches, so the indexer below
            // never sees a null row. Any count above zero means the code exists in the company.
            strsql = "select isnull(count(*),0) as cantreg FROM RhEmpleado where codEmpleado=@codempleado and codempresa=" + codempresa;
            if (int.Parse(ConsultarRegistro(strsql, Texto("@codempleado", codempleado))["cantreg"].ToString()) > 0)
            { return true; }
            else
            { return false; }
        }

        #endregion

        #region MÃˆTODOS VARIOS

        //=========================================================================================
        // CONSULTA COMB
        public System.Data.DataTable ObtenerTodos(int codempresa)
        {
            // Returns every employee of the company, active or not, sorted by surname. codempleado
            // is aliased Codigo and correoelectronico is aliased Email. educacionIncompleta and
            // porcDiscapacidad come back as varchar text rather than numbers.
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            return mObjDB.DatosTabla("SELECT Codempleado as Codigo,Apellidos,Nombres,ci,Direccion,Telefono,TelefonoFamiliar, Correoelectronico as Email, Sexo, estadoCivil, grupoSanguineo, fechaNacimiento,fechaEntrada,fechaSalida,Cargo,Area,educacion,titulo,convert(varchar,educacionIncompleta) as educacionIncompleta,licencia,Sueldo,pais,Provincia,Ciudad,Discapacidad,convert(varchar,porcDiscapacidad) as porcDiscapacidad, codBanco,CtaBco,[status],salida,comentario,rutafoto,Fond_Res,decimoT,decimoC,Contrato,Jornada,sucursal,aux,horasExtras  FROM RhEmpleado where codempresa=" + codempresa + "  order by Apellidos asc ");
        }

        // CONSULTA COMB
        public System.Data.DataTable ObtenerEmpleados(int codempresa)
        {
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            // Lists only status 'A' employees, with surname and name joined by a space into
            // Nombres. Valor (0) and Documento ('') are constant columns added to each row.
            return mObjDB.DatosTabla("select codempleado as Codigo,Apellidos +' '+ Nombres  as Nombres,CI,0 as Valor,'' as Documento from RhEmpleado where [status]='A' and codempresa=" + codempresa + " order by Nombres asc ");
        }

        // CONSULTA COMB
        public System.Data.DataTable ObtenerEmpleadosPagados(int mes, int año, int codempresa)
        {
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            // The procedure call is built as text with the arguments in the order month, year,
            // company, which must match rhListadoEmpleadosPagados' parameters. All three are ints,
            // so only numbers are inlined.
            return mObjDB.DatosTabla(" exec rhListadoEmpleadosPagados " + Convert.ToString(mes) + "," + Convert.ToString(año) + "," + Convert.ToString(codempresa));
        }


        // CONSULTA COMB
        public System.Data.DataTable ObtenerEmpleadosMovimientos(int codempresa)
        {
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            // The company number is the only argument passed to rhListadoEmpleadosMovimientos.
            return mObjDB.DatosTabla(" exec rhListadoEmpleadosMovimientos " + Convert.ToString(codempresa));
        }


        // CONSULTA COMB
        public System.Data.DataTable GeneraRol(int codempresa, int mes, int año)
        {
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            // The argument order here is company, month, year, unlike ObtenerEmpleadosPagados,
            // which passes the company last. For example, codempresa 1 and mes 3 give 'exec
            // RhConsultaRol 1,3,' followed by the year.
            return mObjDB.DatosTabla("exec RhConsultaRol " + codempresa + "," + mes.ToString() + "," + año.ToString() );
        }



        // CONSULTA COMB
        public System.Data.DataTable CboObtenerEmpleados(int codempresa)
        {
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            // Status codes become labels: 'A' is Activo, 'R' is Renuncia Voluntaria, 'D' is
            // Desahucio, and anything else is ''. All employees are listed with Sueldo, sorted by
            // the joined name.
            return mObjDB.DatosTabla("SELECT Codempleado as Codigo,apellidos + ' ' + nombres as Nombre,case when [Status]='A' then 'Activo' when [status]='R' then 'Renuncia Voluntaria' when [status]='D' then 'Desahucio' else '' end as 'Status',Sueldo  FROM RhEmpleado where codempresa=" + codempresa + "  order by nombre asc ");
        }

        // CONSULTA COMB
        public System.Data.DataTable CboObtenerEmpleadosActivos(int codempresa)
        {
            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            // Uses the same label mapping but filters to status 'A', so the Status column always
            // reads 'Activo' here. Sueldo is not included.
            return mObjDB.DatosTabla("SELECT Codempleado as Codigo,apellidos + ' ' + nombres as Nombre,case when [Status]='A' then 'Activo' when [status]='R' then 'Renuncia Voluntaria' when [status]='D' then 'Desahucio' else '' end as 'Status'  FROM RhEmpleado where status='A' and codempresa=" + codempresa + "  order by nombre asc ");
        }

        
        //=========================


        // OBTENER ÚLTIMO NÚMERO
        public string ObtenerUltnum(int codempresa)
        {
            string strconsulta;
            // Only codes that TRY_CONVERT turns into an int count toward the maximum, so
            // non-numeric codes are ignored, and the next number is zero-padded to six characters.
            // For example, codes '000041' and 'X1' give @n = 42 and '000042', and a company with
            // no numeric code gets '000001'. RIGHT keeps only the last six digits, so 1000000
            // would become '000000'.
            strconsulta = "DECLARE @n int = (SELECT ISNULL(MAX(TRY_CONVERT(int, codempleado)), 0) + 1 FROM dbo.RhEmpleado WHERE codempresa = " + codempresa + " AND TRY_CONVERT(int, codempleado) IS NOT NULL);  SELECT RIGHT(REPLICATE('0', 6) +CAST(@n AS varchar(10)), 6) AS siguiente; ";

            DBAccess.DBDatos mObjDB = new DBAccess.DBDatos();
            System.Data.DataRow reg = mObjDB.RegistroTabla(strconsulta);
            // When RegistroTabla returns no row, the method returns '0' instead of a padded code.
            if (reg == null)
            { return "0"; }
            else
            { return reg[0].ToString(); }
        }


        // AGREGAR REGISTRO
        public void Agregar()
        {
            string strsql;
            // Text fields go in as parameters, but dates, integers, sueldo and horasExtras are
            // written into the SQL string. Dates become 'yyyyMMdd' literals, which SQL Server
            // reads the same under any language setting. Doubles pass through ToString with ','
            // replaced by '.', so 1500,5 under a comma-decimal culture becomes 1500.5.
            strsql = "INSERT INTO RhEmpleado (codempleado,nombres,apellidos,ci,direccion,telefono,telefonoFamiliar,correoelectronico,sexo,estadoCivil,grupoSanguineo,fechaNacimiento,fechaEntrada,fechaSalida,cargo,area,educacion,titulo,educacionIncompleta,licencia,sueldo,pais,provincia,ciudad,discapacidad,porcDiscapacidad,codBanco,CtaBco,codempresa,[status],salida,comentario,contrato,jornada,sucursal,aux,horasExtras) values (@codempleado,@nombres,@apellidos,@ci,@direccion,@telefono,@telefonoFamiliar,@correoelectronico,@sexo,@estadoCivil,@grupoSanguineo,'" + pfechaNacimiento.ToString("yyyyMMdd") + "','" + pfechaEntrada.ToString("yyyyMMdd") + "','" + pfechaSalida.ToString("yyyyMMdd") + "',@cargo,@area,@educacion,@titulo," + educacionIncompleta + ",@licencia,'" + psueldo.ToString().Replace(",", ".") + "',@pais,@provincia,@ciudad," + pdiscapacidad + "," + pporcDiscapacidad + ",@codBanco,@CtaBco," + pcodempresa + ",@status,@salida,@comentario,@contrato,@jornada,@sucursal,@aux," + phorasExtras.ToString().Replace(",", ".") + ")";

            // ParametrosRegistro leaves out @codempleado, so it is added here. Without it the
            // statement would fail for an undeclared variable.
            List<SqlParameter> parametros = ParametrosRegistro();
            parametros.Add(Texto("@codempleado", pcodempleado));
            // EjecutarComando runs on its own connection, so the insert commits by itself, and any
            // database error surfaces from here as a SqlException.
            EjecutarComando(strsql, parametros.ToArray());

        }

        // MODIFICAR REGISTRO
        public void Modificar()
        {
            string strsql;
            // Rewrites every listed column of the row matched by codempleado and pcodempresa,
            // including Fond_Res, decimoT and decimoC. The SET uses the same @codempleado value as
            // the WHERE, so the key itself is left unchanged.
            strsql = "update RhEmpleado set codempleado=@codempleado,nombres=@nombres,apellidos=@apellidos,ci=@ci,direccion=@direccion,telefono=@telefono,telefonoFamiliar=@telefonoFamiliar,correoelectronico=@correoelectronico,sexo=@sexo,estadoCivil=@estadoCivil,grupoSanguineo=@grupoSanguineo,fechaNacimiento='" + pfechaNacimiento.ToString("yyyyMMdd") + "',fechaEntrada='" + pfechaEntrada.ToString("yyyyMMdd") + "',fechaSalida='" + pfechaSalida.ToString("yyyyMMdd") + "',cargo=@cargo,area=@area,educacion=@educacion,titulo=@titulo,educacionIncompleta=" + educacionIncompleta + ",licencia=@licencia,sueldo=" + psueldo.ToString().Replace(",", ".") + ",pais=@pais,provincia=@provincia,ciudad=@ciudad,discapacidad=" + pdiscapacidad + ",porcDiscapacidad=" + pporcDiscapacidad + ",codBanco=@codBanco,CtaBco=@CtaBco,[status]=@status,salida=@salida,comentario=@comentario, Fond_Res=" + pFond_Res + ",decimoT=" + decimoT + ",decimoC=" + decimoC + ",contrato=@contrato,jornada=@jornada,sucursal=@sucursal,aux=@aux,horasExtras=" + phorasExtras.ToString().Replace(",", ".") + " where codempleado=@codempleado and codempresa=" + pcodempresa;

            // Uses the same parameter set as Agregar. When no row matches, nothing is updated and
            // no error is raised, because EjecutarComando discards the affected-row count.
            List<SqlParameter> parametros = ParametrosRegistro();
            parametros.Add(Texto("@codempleado", pcodempleado));
            EjecutarComando(strsql, parametros.ToArray());

        }



        /// <summary>
        /// Works from its arguments rather than the fields, so the photo path can be updated
        /// without loading the employee first.
        /// </summary>
        public void ModificarRUta(string ruta,string codempleado, int vcodempresa)
        {
            string strsql;
            strsql = "update RhEmpleado set rutafoto=@ruta where codempleado=@codempleado and codempresa=" + vcodempresa;
            EjecutarComando(strsql, Texto("@ruta", ruta), Texto("@codempleado", codempleado));

        }

        #endregion

        #region ACCESO A DATOS

        /// <summary>
        /// Builds the 27 text parameters shared by Agregar and Modificar, each null turned into ''
        /// by Texto. A new list with new SqlParameter objects is created on every call, because a
        /// SqlParameter already held by one command's collection cannot be added to another.
        /// </summary>
        private List<SqlParameter> ParametrosRegistro()
        {
            return new List<SqlParameter>
            {
                Texto("@nombres", pnombres),
                Texto("@apellidos", papellidos),
                Texto("@ci", pci),
                Texto("@direccion", pdireccion),
                Texto("@telefono", ptelefono),
                Texto("@telefonoFamiliar", ptelefonoFamiliar),
                Texto("@correoelectronico", pcorreoelectronico),
                Texto("@sexo", psexo),
                Texto("@estadoCivil", pestadoCivil),
                Texto("@grupoSanguineo", pgrupoSanguineo),
                Texto("@cargo", pcargo),
                Texto("@area", parea),
                Texto("@educacion", peducacion),
                Texto("@titulo", titulo),
                Texto("@licencia", licencia),
                Texto("@pais", ppais),
                Texto("@provincia", pprovincia),
                Texto("@ciudad", pciudad),
                Texto("@codBanco", pcodBanco),
                Texto("@CtaBco", pCtaBco),
                Texto("@status", pstatus),
                Texto("@salida", psalida),
                Texto("@comentario", pcomentario),
                Texto("@contrato", pcontrato),
                Texto("@jornada", pjornada),
                Texto("@sucursal", psucursal),
                Texto("@aux", paux)
            };
        }

        private static SqlParameter Texto(string nombre, string valor)
        {
            // No size is set, so the provider takes the length from the value. A null value
            // becomes '', so no text column receives NULL through this path.
            return new SqlParameter(nombre, System.Data.SqlDbType.VarChar) { Value = valor ?? "" };
        }

        /// <summary>
        /// Runs a query on its own connection and returns the first row, or null when there are
        /// none. SqlDataAdapter.Fill opens and closes the connection itself. The DataTable outlives
        /// the using block, so the returned row stays readable after the connection is disposed.
        /// </summary>
        private static System.Data.DataRow ConsultarRegistro(string strsql, params SqlParameter[] parametros)
        {
            System.Data.DataTable tabla = new System.Data.DataTable();
            using (SqlConnection cn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(strsql, cn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.Parameters.AddRange(parametros);
                da.Fill(tabla);
            }
            if (tabla.Rows.Count == 0)
            { return null; }
            return tabla.Rows[0];
        }

        private static void EjecutarComando(string strsql, params SqlParameter[] parametros)
        {
            // A new connection is opened for each statement, so Agregar, Modificar and
            // ModificarRUta each run as a separate autocommit statement. The affected-row count
            // from ExecuteNonQuery is discarded.
            using (SqlConnection cn = new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion()))
            using (SqlCommand cmd = new SqlCommand(strsql, cn))
            {
                cmd.Parameters.AddRange(parametros);
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion
    }


}
