/*
 * Client-side entity for a temporary retention record whose properties mirror RetencionpTempDto;
 * every persistence call goes through ServiceLocator.RetencionpTemp with a DTO built by ToDto. A
 * record loads by codRetencion and codempresa, either blocking in the two-argument constructor or
 * asynchronously through CreateAsync. Both paths copy the fetched DTO into the properties and
 * replace null strings with empty ones. Saving methods come as blocking and Task-returning pairs
 * that send the current property values.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Entidades.Client;

namespace Entidades.Client
{
public class RetencionpTemp
{
   public System.Int32 codRetencion {set; get; }
   public System.String nroretencion {set; get; }=""  ;
   public System.String codproveedor {set; get; }=""  ;
   /// <summary>
   /// 1901-01-01 is the date a new or not-found record carries. The parameterless constructor sets
   /// it again.
   /// </summary>
   public System.DateTime fecha {set; get; }= new DateTime(1901,1,1);//fecha
   public System.String descripcion {set; get; }=""  ;
   public System.String tipodocaso {set; get; }=""  ;
   public System.Int32 numerodocaso {set; get; }
   public System.Int32 codpago {set; get; }
   public System.Int32 codempresa {set; get; }
   public System.Double total {set; get; }
   public System.String status {set; get; }=""  ;
   public System.String nroautorizacion {set; get; }=""  ;
   public System.String codcorrelativo {set; get; }=""  ;
   public System.String nrodoc {set; get; }=""  ;
   public System.String claveacc {set; get; }=""  ;
   public System.Int32 provision {set; get; }
      #region "Metodos"
    /// <summary>
    /// Sends the current state as a new record through the same service call as Agregar and
    /// AgregarAsync, awaited with ConfigureAwait(false).
    /// </summary>
    public async Task AgregarLegacyAsync()
      {
          await ServiceLocator.RetencionpTemp
              .Agregar(ToDto())
              .ConfigureAwait(false);
      }
 
      public async Task ModificarAsync()
      {
          await ServiceLocator.RetencionpTemp
              .Modificar(ToDto())
              .ConfigureAwait(false);
      }
 
      /// <summary>
      /// Uses only its arguments, not the instance's fields, and returns the service's number
      /// unchanged.
      /// </summary>
      public async Task<int> ObtenerNumeroLegacyAsync(string tipodoc, int codempresa)
      {
          return await ServiceLocator.RetencionpTemp
              .ObtenerNumero(tipodoc, codempresa)
              .ConfigureAwait(false);
      }
 
      #region "Constructores"

        public RetencionpTemp()
        {
           fecha = new DateTime(1901,1,1);
        nroretencion = "";
        codproveedor = "";
        descripcion = "";
        tipodocaso = "";
        status = "";
        nroautorizacion = "";
        codcorrelativo = "";
        nrodoc = "";
        claveacc = "";
        }
        
          /// <summary>
          /// Blocks the calling thread until Top1 completes. If no record comes back, every
          /// property keeps the defaults from this(). That includes codRetencion and codempresa,
          /// which stay 0 rather than taking the requested keys.
          /// </summary>
          public RetencionpTemp(System.Int32 codRetencion, System.Int32 codempresa)
      : this()
      {
          var dto = ServiceLocator.RetencionpTemp
              .Top1(codRetencion, codempresa)
              .GetAwaiter().GetResult();
 
          if (dto != null)
          {
              this.codRetencion = dto.codRetencion;
              nroretencion = dto.nroretencion ?? "";
              codproveedor = dto.codproveedor ?? "";
              fecha = dto.fecha;
              descripcion = dto.descripcion ?? "";
              tipodocaso = dto.tipodocaso ?? "";
              numerodocaso = dto.numerodocaso;
              codpago = dto.codpago;
              this.codempresa = dto.codempresa;
              total = dto.total;
              status = dto.status ?? "";
              nroautorizacion = dto.nroautorizacion ?? "";
              codcorrelativo = dto.codcorrelativo ?? "";
              nrodoc = dto.nrodoc ?? "";
              claveacc = dto.claveacc ?? "";
              provision = dto.provision;
          }
      }
      /// <summary>
      /// Async twin of the loading constructor with the same null handling. Within this class it is
      /// called from CreateAsync.
      /// </summary>
      private async Task InitializeFromApiAsync1(System.Int32 codRetencion, System.Int32 codempresa)
      {
          var dto = await ServiceLocator.RetencionpTemp.Top1(codRetencion, codempresa).ConfigureAwait(false);
          if (dto != null)
          {
              this.codRetencion = dto.codRetencion;
              nroretencion = dto.nroretencion ?? "";
              codproveedor = dto.codproveedor ?? "";
              fecha = dto.fecha;
              descripcion = dto.descripcion ?? "";
              tipodocaso = dto.tipodocaso ?? "";
              numerodocaso = dto.numerodocaso;
              codpago = dto.codpago;
              this.codempresa = dto.codempresa;
              total = dto.total;
              status = dto.status ?? "";
              nroautorizacion = dto.nroautorizacion ?? "";
              codcorrelativo = dto.codcorrelativo ?? "";
              nrodoc = dto.nrodoc ?? "";
              claveacc = dto.claveacc ?? "";
              provision = dto.provision;
          }
      }
 
      /// <summary>
      /// Builds an instance with defaults and then awaits the load, so no thread is blocked. When
      /// nothing is found it returns the default-valued object, never null.
      /// </summary>
      public static async Task<RetencionpTemp> CreateAsync(System.Int32 codRetencion, System.Int32 codempresa)
      {
          var instance = new RetencionpTemp();
          await instance.InitializeFromApiAsync1(codRetencion, codempresa).ConfigureAwait(false);
          return instance;
      }
        #endregion

        #region "Funciones"

        /// <summary>
        /// Blocking wrapper. GetResult rethrows a service failure, such as a failed HTTP status, as
        /// the original exception rather than an AggregateException.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.RetencionpTemp.Agregar(ToDto()).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Returns the service task directly, so the DTO is captured at call time and any error
        /// surfaces when the caller awaits.
        /// </summary>
        public Task AgregarAsync() => ServiceLocator.RetencionpTemp.Agregar(ToDto());

        public void Modificar()
        {
            ServiceLocator.RetencionpTemp.Modificar(ToDto()).GetAwaiter().GetResult();
        }

       
        public int ObtenerNumero(string tipodoc, int codempresa)
        {
            return ServiceLocator.RetencionpTemp.ObtenerNumero(tipodoc, codempresa).GetAwaiter().GetResult();
        }
        public Task<int> ObtenerNumeroAsync(string tipodoc, int codempresa)
            => ServiceLocator.RetencionpTemp.ObtenerNumero(tipodoc, codempresa);
 
        /// <summary>
        /// Null strings become empty before sending, so the service never receives a null text
        /// field even if a caller assigned null.
        /// </summary>
        private Entidades.Contracts.Dtos.RetencionpTempDto ToDto() => new Entidades.Contracts.Dtos.RetencionpTempDto
        {
            codRetencion = codRetencion,
            nroretencion = nroretencion ?? "",
            codproveedor = codproveedor ?? "",
            fecha = fecha,
            descripcion = descripcion ?? "",
            tipodocaso = tipodocaso ?? "",
            numerodocaso = numerodocaso,
            codpago = codpago,
            codempresa = codempresa,
            total = total,
            status = status ?? "",
            nroautorizacion = nroautorizacion ?? "",
            codcorrelativo = codcorrelativo ?? "",
            nrodoc = nrodoc ?? "",
            claveacc = claveacc ?? "",
            provision = provision
        };
      #endregion
      #endregion
}
}
