/*
 * Client-side entity for one employee's yearly record, keyed by employee code, year and company,
 * plus a static helper that writes a generated XML file. Instances load through
 * ServiceLocator.RhAtrdep, either blocking in the three-argument constructor or asynchronously
 * through CreateAsync, and Copy moves the DTO values into the properties. Saves send the result of
 * ToDto to the same service. Query methods turn the service's table DTO into a DataTable with
 * ToDt, and Unwrap converts each JsonElement cell into a plain CLR value. Most operations come as
 * a blocking method and a Task-returning twin that call the same service member.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Text;

namespace Entidades.Client
{
public class RhAtrdep
{
   public System.Int32 codempresa {set; get; }
   public System.String codempleado {set; get; }=""  ;
   public System.Int32 anio {set; get; }
   public System.String rucEmpresa {set; get; }=""  ;
   public System.String nombreEmpresa {set; get; }=""  ;
   /// <summary>
   /// A new record carries these text defaults (C, SI, ECU, NO, 001, NA and NO for sisSalNet) into
   /// ToDto unless the caller overwrites them.
   /// </summary>
   public System.String tipoIdRet {set; get; }="C"  ;
   public System.String idRet {set; get; }=""  ;
   public System.String apellidoTrab {set; get; }=""  ;
   public System.String nombreTrab {set; get; }=""  ;
   public System.String residenciaTrab {set; get; }="SI"  ;
   public System.String paisResidencia {set; get; }="ECU"  ;
   public System.String aplicaConvenio {set; get; }="NO"  ;
   public System.String estab {set; get; }="001"  ;
   public System.String tipoTrabajDiscap {set; get; }="NA"  ;
   /// <summary>
   /// Numeric amounts and month counts start at 0 and are sent as 0 unless set.
   /// </summary>
   public System.Double porcentajeDiscap {set; get; }
   public System.String tipoIdDiscap {set; get; }=""  ;
   public System.String idDiscap {set; get; }=""  ;
   public System.Double suelSal {set; get; }
   public System.Double sobSuelComRemu {set; get; }
   public System.Double partUtil {set; get; }
   public System.Double intGrabGen {set; get; }
   public System.Double impRentEmpl {set; get; }
   public System.Double decimTer {set; get; }
   public System.Double decimCuar {set; get; }
   public System.Double fondoReserva {set; get; }
   public System.Double salarioDigno {set; get; }
   public System.Double otrosIngRenGrav {set; get; }
   public System.Double ingGravConEsteEmpl {set; get; }
   public System.String sisSalNet {set; get; }="NO"  ;
   public System.Double apoPerIess {set; get; }
   public System.Double apoPerIessConOtrosEmpls {set; get; }
   public System.Double deducVivienda {set; get; }
   public System.Double deducSalud {set; get; }
   public System.Double deducEduca {set; get; }
   public System.Double deducAlimen {set; get; }
   public System.Double deducVestim {set; get; }
   public System.Double deducTurismo {set; get; }
   public System.Double exoDiscap {set; get; }
   public System.Double exoTerEd {set; get; }
   public System.Double basImp {set; get; }
   public System.Double impRentCaus {set; get; }
   public System.Double valRetAsuOtrosEmpls {set; get; }
   public System.Double valImpAsuEsteEmpl {set; get; }
   public System.Double valRet {set; get; }
   public System.Double remunContrEstEmpl {set; get; }
   public System.Double remunContrOtrEmpl {set; get; }
   public System.Double exonRemunContr {set; get; }
   public System.Double totRemunContr {set; get; }
   public System.Int32 numMesTrabContrEstEmpl {set; get; }
   public System.Int32 numMesTrabContrOtrEmpl {set; get; }
   public System.Int32 totNumMesTrabContr {set; get; }
   public System.Double remunMenPromContr {set; get; }
   public System.Int32 numMesContrGenEstEmpl {set; get; }
   public System.Int32 numMesContrGenOtrEmpl {set; get; }
   public System.Int32 totNumMesContrGen {set; get; }
   public System.Double totContrGen {set; get; }
   public System.Double credTribDonContrOtrEmpl {set; get; }
   public System.Double credTribDonContrEstEmpl {set; get; }
   public System.Double credTribDonContrNOEstEmpl {set; get; }
   public System.Double totCredTribDonContr {set; get; }
   public System.Double contrPag {set; get; }
   public System.Double contrAsuOtrEmpl {set; get; }
   public System.Double contrRetOtrEmpl {set; get; }
   public System.Double contrAsuEstEmpl {set; get; }
   public System.Double contrRetEstEmpl {set; get; }
   /// <summary>
   /// The three flags start false on a new instance and are overwritten by Copy when a record
   /// loads.
   /// </summary>
   public System.Boolean generadoDesdeRol {set; get; }
   public System.Boolean editadoManual {set; get; }
   public System.Boolean enviadoSri {set; get; }
   /// <summary>
   /// 1901-01-01 is the default for all three dates, here and in the parameterless constructor.
   /// </summary>
   public System.DateTime fechaGeneracion {set; get; }= new DateTime(1901,1,1);//fecha
   public System.String observacion {set; get; }=""  ;
   public System.String usr_agr {set; get; }=""  ;
   public System.String usr_cor {set; get; }=""  ;
   public System.DateTime fec_agr {set; get; }= new DateTime(1901,1,1);//fecha
   public System.DateTime fec_cor {set; get; }= new DateTime(1901,1,1);//fecha
      #region "Metodos"
      
      #region "Constructores"

        /// <summary>
        /// Assigns the same defaults as the property initializers. An instance loaded with nothing
        /// found therefore holds exactly these values.
        /// </summary>
        public RhAtrdep()
        {
           fechaGeneracion = new DateTime(1901,1,1);
        fec_agr = new DateTime(1901,1,1);
        fec_cor = new DateTime(1901,1,1);
        codempleado = "";
        rucEmpresa = "";
        nombreEmpresa = "";
        tipoIdRet = "C";
        idRet = "";
        apellidoTrab = "";
        nombreTrab = "";
        residenciaTrab = "SI";
        paisResidencia = "ECU";
        aplicaConvenio = "NO";
        estab = "001";
        tipoTrabajDiscap = "NA";
        tipoIdDiscap = "";
        idDiscap = "";
        sisSalNet = "NO";
        observacion = "";
        usr_agr = "";
        usr_cor = "";
        }
        
          /// <summary>
          /// Blocks until Top1Async returns. On null the object keeps its defaults and the
          /// parameters are not copied in, so codempleado stays empty and anio and codempresa stay
          /// 0.
          /// </summary>
          public RhAtrdep(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
      : this()
      {
          var dto = ServiceLocator.RhAtrdep
              .Top1Async(codempleado, anio, codempresa)
              .GetAwaiter().GetResult();
 
          if (dto != null)
          {
              Copy(dto);
          }
      }
      
      /// <summary>
      /// Async twin of the loading constructor, called from CreateAsync. It shares Copy, so both
      /// load paths fill the same fields.
      /// </summary>
      private async Task InitializeFromApiAsync1(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
      {
          var dto = await ServiceLocator.RhAtrdep.Top1Async(codempleado, anio, codempresa).ConfigureAwait(false);
          if (dto != null)
          {
              Copy(dto);
          }
      }
      /// <summary>
      /// Copies every field verbatim with no null substitution. A null string in the DTO therefore
      /// replaces a default such as estab 001 with null, unlike RetencionpTemp, which falls back to
      /// empty strings.
      /// </summary>
      private void Copy(Entidades.Contracts.Dtos.RhAtrdepDto d)
      {
          codempresa = d.codempresa;
          codempleado = d.codempleado;
          anio = d.anio;
          rucEmpresa = d.rucEmpresa;
          nombreEmpresa = d.nombreEmpresa;
          tipoIdRet = d.tipoIdRet;
          idRet = d.idRet;
          apellidoTrab = d.apellidoTrab;
          nombreTrab = d.nombreTrab;
          residenciaTrab = d.residenciaTrab;
          paisResidencia = d.paisResidencia;
          aplicaConvenio = d.aplicaConvenio;
          estab = d.estab;
          tipoTrabajDiscap = d.tipoTrabajDiscap;
          porcentajeDiscap = d.porcentajeDiscap;
          tipoIdDiscap = d.tipoIdDiscap;
          idDiscap = d.idDiscap;
          suelSal = d.suelSal;
          sobSuelComRemu = d.sobSuelComRemu;
          partUtil = d.partUtil;
          intGrabGen = d.intGrabGen;
          impRentEmpl = d.impRentEmpl;
          decimTer = d.decimTer;
          decimCuar = d.decimCuar;
          fondoReserva = d.fondoReserva;
          salarioDigno = d.salarioDigno;
          otrosIngRenGrav = d.otrosIngRenGrav;
          ingGravConEsteEmpl = d.ingGravConEsteEmpl;
          sisSalNet = d.sisSalNet;
          apoPerIess = d.apoPerIess;
          apoPerIessConOtrosEmpls = d.apoPerIessConOtrosEmpls;
          deducVivienda = d.deducVivienda;
          deducSalud = d.deducSalud;
          deducEduca = d.deducEduca;
          deducAlimen = d.deducAlimen;
          deducVestim = d.deducVestim;
          deducTurismo = d.deducTurismo;
          exoDiscap = d.exoDiscap;
          exoTerEd = d.exoTerEd;
          basImp = d.basImp;
          impRentCaus = d.impRentCaus;
          valRetAsuOtrosEmpls = d.valRetAsuOtrosEmpls;
          valImpAsuEsteEmpl = d.valImpAsuEsteEmpl;
          valRet = d.valRet;
          remunContrEstEmpl = d.remunContrEstEmpl;
          remunContrOtrEmpl = d.remunContrOtrEmpl;
          exonRemunContr = d.exonRemunContr;
          totRemunContr = d.totRemunContr;
          numMesTrabContrEstEmpl = d.numMesTrabContrEstEmpl;
          numMesTrabContrOtrEmpl = d.numMesTrabContrOtrEmpl;
          totNumMesTrabContr = d.totNumMesTrabContr;
          remunMenPromContr = d.remunMenPromContr;
          numMesContrGenEstEmpl = d.numMesContrGenEstEmpl;
          numMesContrGenOtrEmpl = d.numMesContrGenOtrEmpl;
          totNumMesContrGen = d.totNumMesContrGen;
          totContrGen = d.totContrGen;
          credTribDonContrOtrEmpl = d.credTribDonContrOtrEmpl;
          credTribDonContrEstEmpl = d.credTribDonContrEstEmpl;
          credTribDonContrNOEstEmpl = d.credTribDonContrNOEstEmpl;
          totCredTribDonContr = d.totCredTribDonContr;
          contrPag = d.contrPag;
          contrAsuOtrEmpl = d.contrAsuOtrEmpl;
          contrRetOtrEmpl = d.contrRetOtrEmpl;
          contrAsuEstEmpl = d.contrAsuEstEmpl;
          contrRetEstEmpl = d.contrRetEstEmpl;
          generadoDesdeRol = d.generadoDesdeRol;
          editadoManual = d.editadoManual;
          enviadoSri = d.enviadoSri;
          fechaGeneracion = d.fechaGeneracion;
          observacion = d.observacion;
          usr_agr = d.usr_agr;
          usr_cor = d.usr_cor;
          fec_agr = d.fec_agr;
          fec_cor = d.fec_cor;
      }

 
      /// <summary>
      /// Builds a default instance and awaits the load without blocking. It returns the
      /// default-valued object, not null, when no record exists.
      /// </summary>
      public static async Task<RhAtrdep> CreateAsync(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
      {
          var instance = new RhAtrdep();
          await instance.InitializeFromApiAsync1(codempleado, anio, codempresa).ConfigureAwait(false);
          return instance;
      }
        #endregion

        #region "Funciones"

      /// <summary>
      /// Checks by its arguments, not by this instance's key fields, so any instance can answer for
      /// any key. It blocks on the async service call.
      /// </summary>
      public bool ExisteReg(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
      {
          return ServiceLocator.RhAtrdep.ExisteRegAsync(codempleado, anio, codempresa).GetAwaiter().GetResult();
      }

      public async Task<bool> ExisteRegAsync(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
      {
          return await ServiceLocator.RhAtrdep.ExisteRegAsync(codempleado, anio, codempresa).ConfigureAwait(false);
      }

      /// <summary>
      /// A null table from the service becomes an empty DataTable with no columns, so callers can
      /// iterate rows without a null check.
      /// </summary>
      public System.Data.DataTable ObtenerPorAnio(System.Int32 anio, System.Int32 codempresa)
      {
 
          return ToDt(ServiceLocator.RhAtrdep.ObtenerPorAnioAsync(anio, codempresa).GetAwaiter().GetResult());
      }

      public async Task<System.Data.DataTable> ObtenerPorAnioAsync(System.Int32 anio, System.Int32 codempresa)
      {
          return ToDt(await ServiceLocator.RhAtrdep.ObtenerPorAnioAsync(anio, codempresa).ConfigureAwait(false));
      }

      /// <summary>
      /// Same conversion as ObtenerPorAnio, applied to the table of years the service returns for
      /// the company.
      /// </summary>
      public System.Data.DataTable AniosDisponibles(System.Int32 codempresa)
      {
 
          return ToDt(ServiceLocator.RhAtrdep.AniosDisponiblesAsync(codempresa).GetAwaiter().GetResult());
      }

      public async Task<System.Data.DataTable> AniosDisponiblesAsync(System.Int32 codempresa)
      {
          return ToDt(await ServiceLocator.RhAtrdep.AniosDisponiblesAsync(codempresa).ConfigureAwait(false));
      }

      /// <summary>
      /// Returns the service's count for the year and company as is.
      /// </summary>
      public System.Int32 ContarRegistros(System.Int32 anio, System.Int32 codempresa)
      {
          return ServiceLocator.RhAtrdep.ContarRegistrosAsync(anio, codempresa).GetAwaiter().GetResult();
      }

      public async Task<System.Int32> ContarRegistrosAsync(System.Int32 anio, System.Int32 codempresa)
      {
          return await ServiceLocator.RhAtrdep.ContarRegistrosAsync(anio, codempresa).ConfigureAwait(false);
      }

        /// <summary>
        /// ToDto runs before the call starts, so later changes to the properties do not affect what
        /// is sent.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.RhAtrdep.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        }

        public async Task AgregarAsync()
        {
            await ServiceLocator.RhAtrdep.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public void Modificar()
        {
            ServiceLocator.RhAtrdep.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhAtrdep.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Acts on its arguments, not on this instance's fields. The instance state is neither read
        /// nor cleared.
        /// </summary>
        public void Eliminar(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
        {
            ServiceLocator.RhAtrdep.EliminarAsync(codempleado, anio, codempresa).GetAwaiter().GetResult();
        }

        public async Task EliminarAsync(System.String codempleado, System.Int32 anio, System.Int32 codempresa)
        {
            await ServiceLocator.RhAtrdep.EliminarAsync(codempleado, anio, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes only year and company to EliminarPorAnioAsync, with no employee code.
        /// </summary>
        public void EliminarPorAnio(System.Int32 anio, System.Int32 codempresa)
        {
            ServiceLocator.RhAtrdep.EliminarPorAnioAsync(anio, codempresa).GetAwaiter().GetResult();
        }

        public async Task EliminarPorAnioAsync(System.Int32 anio, System.Int32 codempresa)
        {
            await ServiceLocator.RhAtrdep.EliminarPorAnioAsync(anio, codempresa).ConfigureAwait(false);
        }

      /// <summary>
      /// Passes year, company and user to GenerarDesdeRolAsync and converts the returned table with
      /// ToDt.
      /// </summary>
      public System.Data.DataTable GenerarDesdeRol(int anio, int codempresa, string usuario)
      {
          return ToDt(ServiceLocator.RhAtrdep.GenerarDesdeRolAsync(anio, codempresa, usuario).GetAwaiter().GetResult());
      }

      public async Task<System.Data.DataTable> GenerarDesdeRolAsync(int anio, int codempresa, string usuario)
      {
          return ToDt(await ServiceLocator.RhAtrdep.GenerarDesdeRolAsync(anio, codempresa, usuario).ConfigureAwait(false));
      }

 
      /// <summary>
      /// Field-for-field mirror of Copy in the other direction. Nulls pass through unchanged.
      /// </summary>
      private Entidades.Contracts.Dtos.RhAtrdepDto ToDto() => new Entidades.Contracts.Dtos.RhAtrdepDto
      {
          codempresa = codempresa,
          codempleado = codempleado,
          anio = anio,
          rucEmpresa = rucEmpresa,
          nombreEmpresa = nombreEmpresa,
          tipoIdRet = tipoIdRet,
          idRet = idRet,
          apellidoTrab = apellidoTrab,
          nombreTrab = nombreTrab,
          residenciaTrab = residenciaTrab,
          paisResidencia = paisResidencia,
          aplicaConvenio = aplicaConvenio,
          estab = estab,
          tipoTrabajDiscap = tipoTrabajDiscap,
          porcentajeDiscap = porcentajeDiscap,
          tipoIdDiscap = tipoIdDiscap,
          idDiscap = idDiscap,
          suelSal = suelSal,
          sobSuelComRemu = sobSuelComRemu,
          partUtil = partUtil,
          intGrabGen = intGrabGen,
          impRentEmpl = impRentEmpl,
          decimTer = decimTer,
          decimCuar = decimCuar,
          fondoReserva = fondoReserva,
          salarioDigno = salarioDigno,
          otrosIngRenGrav = otrosIngRenGrav,
          ingGravConEsteEmpl = ingGravConEsteEmpl,
          sisSalNet = sisSalNet,
          apoPerIess = apoPerIess,
          apoPerIessConOtrosEmpls = apoPerIessConOtrosEmpls,
          deducVivienda = deducVivienda,
          deducSalud = deducSalud,
          deducEduca = deducEduca,
          deducAlimen = deducAlimen,
          deducVestim = deducVestim,
          deducTurismo = deducTurismo,
          exoDiscap = exoDiscap,
          exoTerEd = exoTerEd,
          basImp = basImp,
          impRentCaus = impRentCaus,
          valRetAsuOtrosEmpls = valRetAsuOtrosEmpls,
          valImpAsuEsteEmpl = valImpAsuEsteEmpl,
          valRet = valRet,
          remunContrEstEmpl = remunContrEstEmpl,
          remunContrOtrEmpl = remunContrOtrEmpl,
          exonRemunContr = exonRemunContr,
          totRemunContr = totRemunContr,
          numMesTrabContrEstEmpl = numMesTrabContrEstEmpl,
          numMesTrabContrOtrEmpl = numMesTrabContrOtrEmpl,
          totNumMesTrabContr = totNumMesTrabContr,
          remunMenPromContr = remunMenPromContr,
          numMesContrGenEstEmpl = numMesContrGenEstEmpl,
          numMesContrGenOtrEmpl = numMesContrGenOtrEmpl,
          totNumMesContrGen = totNumMesContrGen,
          totContrGen = totContrGen,
          credTribDonContrOtrEmpl = credTribDonContrOtrEmpl,
          credTribDonContrEstEmpl = credTribDonContrEstEmpl,
          credTribDonContrNOEstEmpl = credTribDonContrNOEstEmpl,
          totCredTribDonContr = totCredTribDonContr,
          contrPag = contrPag,
          contrAsuOtrEmpl = contrAsuOtrEmpl,
          contrRetOtrEmpl = contrRetOtrEmpl,
          contrAsuEstEmpl = contrAsuEstEmpl,
          contrRetEstEmpl = contrRetEstEmpl,
          generadoDesdeRol = generadoDesdeRol,
          editadoManual = editadoManual,
          enviadoSri = enviadoSri,
          fechaGeneracion = fechaGeneracion,
          observacion = observacion,
          usr_agr = usr_agr,
          usr_cor = usr_cor,
          fec_agr = fec_agr,
          fec_cor = fec_cor
      };
      /// <summary>
      /// Builds a DataTable from the column names and rows of the service DTO. For example, columns
      /// a and b with the row [1, "x"] give one row with a = 1L and b = "x".
      /// </summary>
      private static DataTable ToDt(Entidades.Contracts.Dtos.GalvefenTablaDto dto)
      {
          var dt = new DataTable();
          if (dto == null) return dt;
          // Every column is typed object so a cell can hold whatever Unwrap returns: long, double,
          // DateTime, bool or string. Columns are added through AddDedup.
          foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
          foreach (var fila in dto.Filas)
          {
              var dr = dt.NewRow();
              // The loop stops at the shorter of row and column counts. With 3 columns, a 4-value
              // row drops its last value, and a 2-value row leaves the third cell at its DBNull
              // default. A null from Unwrap is stored as DBNull.Value, the DataTable convention
              // for a missing value.
              for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++) dr[i] = Unwrap(fila[i]) ?? DBNull.Value;
              dt.Rows.Add(dr);
          }
          return dt;
      }
 
      /// <summary>
      /// Values deserialized into object arrive as JsonElement and are converted here. Any other
      /// value passes through unchanged.
      /// </summary>
      private static object Unwrap(object v)
      {
          if (v == null) return null;
          if (v is System.Text.Json.JsonElement je)
          {
              switch (je.ValueKind)
              {
                  case System.Text.Json.JsonValueKind.String:
                      var s = je.GetString();
                      // A string that TryGetDateTime accepts as an ISO 8601 date becomes a
                      // DateTime cell. Any other text stays a string.
                      return je.TryGetDateTime(out var d) ? (object)d : s;
                  case System.Text.Json.JsonValueKind.Number:
                      // An integer comes out as long, so 42 gives 42L. A value like 3.5 fails
                      // TryGetInt64 and becomes the double 3.5, and a number neither call accepts
                      // keeps its raw JSON text.
                      if (je.TryGetInt64(out var l)) return l;
                      if (je.TryGetDouble(out var dbl)) return dbl;
                      return je.GetRawText();
                  case System.Text.Json.JsonValueKind.True: return true;
                  case System.Text.Json.JsonValueKind.False: return false;
                  case System.Text.Json.JsonValueKind.Null: return null;
                  // Objects, arrays and undefined values are returned as their raw JSON text.
                  default: return je.GetRawText();
              }
          }
          return v;
      }
      #endregion
      #endregion
}




    /// <summary>
    /// Static helper that asks ServiceLocator.RhAtrdep for generated XML and writes it to a file.
    /// </summary>
    public static class RhAtrdepXml
    {
        /// <summary>
        /// Returns -1 when the service gives no result and the result's Count otherwise. The
        /// validation message is set before any value is returned and is empty when the service
        /// sends none.
        /// </summary>
        public static int Generar(int codempresa, int anio, string rutaArchivo, out string mensajeValidacion)
        {
            mensajeValidacion = "";
            var res = ServiceLocator.RhAtrdep.GenerarXmlAsync(codempresa, anio).GetAwaiter().GetResult();
            mensajeValidacion = res?.MensajeValidacion ?? "";
            if (res == null) return -1;

            // The file is written only when Count is positive and the XML is non-empty. A count of
            // 0 returns 0 without touching the file system, and a write replaces any existing file
            // at the path.
            if (res.Count > 0 && !string.IsNullOrEmpty(res.Xml))
            {
                // A bare file name has no directory part, so nothing is created and the file is
                // written to the current working directory.
                var dir = Path.GetDirectoryName(rutaArchivo);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // UTF8Encoding(false) writes UTF-8 without a byte-order mark.
                File.WriteAllText(rutaArchivo, res.Xml, new UTF8Encoding(false));
            }
            return res.Count;
        }
    }

}
