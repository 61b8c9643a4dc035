using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Clase que representa la entidad RhRol y maneja el acceso a datos del lado del cliente.
    /// El acceso a datos se realiza exclusivamente a través del API (ServiceLocator.RhRol).
    ///
    /// Cada operación existe en versión asíncrona (sufijo Async) y en versión síncrona para mantener compatibilidad con el código existente.
    /// </summary>
    public class RhRol
    {
        #region PropertyAndInstanceMethods

        public int codRol { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
        public int contabilizado { get; set; }
        public string tipo { get; set; }

        public RhRol() { fecha = new DateTime(1901, 1, 1); tipo = ""; }

        ///<summary>
        /// Carga un registro existente buscando por mes, año y empresa (constructor sincrono uso compatibilidad legacy, preferir CreateAsync).
        /// </summary>
        ///<param name="mes"></param> <param name="año"></param> <param name="codempresa"></param>
        public RhRol(int mes, int año, int codempresa)
            : this()
        {
            var dto = ServiceLocator.RhRol.Top1ByMesAnioAsync(mes, año, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Carga un registro existente por codRol (constructor sincrono uso compatibilidad legacy, preferir CreateAsync).
        /// </summary>
        ///<param name="codRol"></param> <param name="codempresa"></param>
        public RhRol(int codRol, int codempresa)
            : this()
        {
            var dto = ServiceLocator.RhRol.Top1ByCodRolAsync(codRol, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Copia los valores del Dto recibido del API a la instancia.
        /// </summary>
        private void Copy(RhRolDto d)
        {
            codRol = d.codRol;
            codempresa = d.codempresa;
            mes = d.mes;
            anio = d.anio;
            fecha = d.fecha;
            total = d.total;
            contabilizado = d.contabilizado;
            tipo = d.tipo;
        }

        /// <summary>
        /// Obtiene del API el rol por mes, año y empresa y copia sus valores a la instancia.
        /// </summary>
        /// <param name="mes">The month for which the role is being retrieved.</param>
        /// <param name="año">The year for which the role is being retrieved.</param>
        /// <param name="codempresa">The company code associated with the role.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task InitializeFromApiAsync(int mes, int año, int codempresa)
        {
            var dto = await ServiceLocator.RhRol.Top1ByMesAnioAsync(mes, año, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Factory method for creating an instance of the RhRol class and carga uno existente buscando por mes, año y empresa.
        /// </summary>
        /// <param name="mes">Mes</param>
        /// <param name="año">Año</param>
        /// <param name="codempresa">Código de la empresa</param>
        /// <returns>An asynchronous task that returns an instance of the RhRol class.</returns>
        public static async Task<RhRol> CreateAsync(int mes, int año, int codempresa)
        {
            var instance = new RhRol();
            await instance.InitializeFromApiAsync(mes, año, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Obtiene del API el rol por codRol y empresa y copia sus valores a la instancia.
        /// </summary>
        /// <param name="codRol">The unique identifier of the role being retrieved.</param>
        /// <param name="codempresa">The company code associated with the role.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task InitializeFromApiAsync(int codRol, int codempresa)
        {
            var dto = await ServiceLocator.RhRol.Top1ByCodRolAsync(codRol, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Factory method for creating an instance of the RhRol class and carga uno existente por codRol.
        /// </summary>
        /// <param name="codRol">Código del rol</param>
        /// <param name="codempresa">Código de la empresa</param>
        /// <returns>An asynchronous task that returns an instance of the RhRol class.</returns>
        public static async Task<RhRol> CreateAsync(int codRol, int codempresa)
        {
            var instance = new RhRol();
            await instance.InitializeFromApiAsync(codRol, codempresa).ConfigureAwait(false);
            return instance;
        }
        #endregion ================================================ / PropertyAndInstanceMethods =============
        #region OperacionesAtomicas ================================================ /// 
        /// <summary>
        /// Marca como aplicada una operación atómica en el cliente del API. Retorna false si el cliente actual no es un RhRolApiClient o si la operación no pudo marcarse.
        /// </summary>
        /// <param name="operationId"></param>
        /// <returns></returns>
        public static bool ConfirmarOperacionAplicada(string operationId)
        {
            if (!(ServiceLocator.RhRol is RhRolApiClient apiClient))
                return false;

            return apiClient.MarkAtomicOperationApplied(operationId);
        }
        #endregion ================================================ / OperacionesAtomicas =============
        #region SentenciasGenerales
        #region    CantReg - ObtenerTodos - ObtenerUltimo - CalculaDescuentoCuotas - VerificarCuotasPrestamo - CalculaDescuentoCuotasRetroactiva - ContabilizaRol - ContabilizaRolxEmpleado - MarcarAdelantosDescontados - EliminaRol - RecalcularIRMensual - ObtenerProvisionVsPagado - ObtenerTodosPaginado - ObtenerPosicion - ExisteReg - Agregar - Modificar - Eliminar
        /// <summary>
        /// Cuenta el número de roles registrados de la empresa
        /// </summary>
        /// <returns></returns>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.RhRol.CantRegAsync(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Retorna todos los roles de la empresa como DataTable
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Retorna el ultimo codigo de la tabla en un DataTable de una fila y una columna
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> ObtenerUltimoAsync(int codempresa)
        {
            var id = await ServiceLocator.RhRol.ObtenerUltimoAsync(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("", typeof(int));
            dt.Rows.Add(id);
            return dt;
        }

        /// <summary>
        /// Calcula el descuento de cuotas de préstamo del rol vía API.
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> CalculaDescuentoCuotasAsync(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(await ServiceLocator.RhRol.CalculaDescuentoCuotasAsync(codempresa, mes, año, codrol, comentario).ConfigureAwait(false));
        }
        /// <summary>
        /// Lista las cuotas de préstamo que el rol mensual descontaría.
        /// </summary>
        public async Task<DataTable> VerificarCuotasPrestamoAsync(int codempresa, int mes, int año)
        {
            return ToDtTipado(await ServiceLocator.RhRol.VerificarCuotasPrestamoAsync(codempresa, mes, año).ConfigureAwait(false));
        }
        /// <summary>
        /// Calcula el descuento de cuotas de préstamo retroactivas del rol vía API.
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> CalculaDescuentoCuotasRetroactivaAsync(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(await ServiceLocator.RhRol.CalculaDescuentoCuotasRetroactivaAsync(codempresa, mes, año, codrol, comentario).ConfigureAwait(false));
        }

        /// <summary>
        /// Contabiliza el rol vía API.
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> ContabilizaRolAsync(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ContabilizaRolAsync(codempresa, mes, año, codrol, comentario).ConfigureAwait(false));
        }
        /// <summary>
        /// Contabiliza el rol por empleado vía API.
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> ContabilizaRolxEmpleadoAsync(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ContabilizaRolxEmpleadoAsync(codempresa, mes, año, codrol, comentario).ConfigureAwait(false));
        }

        /// <summary>
        /// Marca los adelantos de quincena como descontados al contabilizar el rol.
        /// </summary>
        /// <returns>Cantidad de adelantos marcados en esta invocación.</returns>
        public async Task<int> MarcarAdelantosDescontadosAsync(int codempresa, int mes, int año, int codrol)
        {
            return await ServiceLocator.RhRol.MarcarAdelantosDescontadosAsync(codempresa, mes, año, codrol).ConfigureAwait(false);
        }

        public async Task<DataTable> EliminaRolAsync(int codempresa, int mes, int año, int codrol, int solosicoincide)
        {
            return ToDtTipado(await ServiceLocator.RhRol.EliminaRolAsync(codempresa, mes, año, codrol, solosicoincide).ConfigureAwait(false));
        }
        /// <summary>
        /// Recalcula el IR mensual del periodo vía API.
        /// </summary>
        public async Task<DataTable> RecalcularIRMensualAsync(int codempresa, int mes, int año)
        {
            return ToDtTipado(await ServiceLocator.RhRol.RecalcularIRMensualAsync(codempresa, mes, año).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerProvisionVsPagadoAsync(int codempresa, int año)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ObtenerProvisionVsPagadoAsync(codempresa, año, null).ConfigureAwait(false));
        }
        /// <summary>
        /// Sobrecarga por empleado. `codempleado` null (o <see cref="ObtenerProvisionVsPagadoAsync(int,int)"/>) = todos los empleados;
        /// con valor, solo ese empleado.
        /// </summary>
        public async Task<DataTable> ObtenerProvisionVsPagadoAsync(int codempresa, int año, string codempleado)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ObtenerProvisionVsPagadoAsync(codempresa, año, codempleado).ConfigureAwait(false));
        }
        /// <summary>
        /// Lee el resumen contable del rol.
        /// </summary>
        public async Task<DataTable> ObtenerResumenContableAsync(int codempresa, int codrol, int mes, int año)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ObtenerResumenContableAsync(codempresa, codrol, mes, año).ConfigureAwait(false));
        }

        /// <summary>
        /// Mayor de una cuenta en un mes. Solo lectura.
        /// </summary>
        public async Task<DataTable> ObtenerMayorCuentaMesAsync(int codempresa, string codcuenta, int mes, int año)
        {
            return ToDtTipado(await ServiceLocator.RhRol.ObtenerMayorCuentaMesAsync(codempresa, codcuenta, mes, año).ConfigureAwait(false));
        }

        /// <summary>
        /// Obtiene los registros de la tabla paginando en el servidor
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var page = ServiceLocator.RhRol.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            totalpaginas = page?.TotalPaginas ?? 0;
            return ToDtTipado(page?.Grid);
        }

        /// <summary>
        /// Calcula en qué pagina y fila cae un registro ya guardado
        /// </summary>
        public void ObtenerPosicion(int codRol, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var pos = ServiceLocator.RhRol.ObtenerPosicionAsync(codRol, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = pos?.Pagina ?? 0;
            fila = pos?.Fila ?? 0;
        }

        /// <summary>
        /// Valida si existe un rol por su código.
        /// </summary>
        /// <returns>
        /// True si existe el rol, y false si no existe.
        /// </returns>
        /// <param name="codRol">set int</param>
        /// <param name="codempresa">set code empresa</param>
        public async Task<bool> ExisteRegAsync(int codRol, int codempresa)
        {
            return await ServiceLocator.RhRol.ExisteRegAsync(codRol, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Agrega un nuevo registro a la tabla de roles (RhRol):
        /// todos los campos → RhRolAgregarInputDto → AgregarAsync del API
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.RhRol.AgregarAsync(ToInputDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhRol.ModificarAsync(ToInputDto()).ConfigureAwait(false);
        }

        /// <summary>
        /// Elimina un registro de la tabla de roles (RhRol).
        /// </summary>
        public async Task EliminarAsync(int codRol, int codempresa)
        {
            await ServiceLocator.RhRol.EliminarAsync(codRol, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Ejecuta la contabilización mensual del rol en forma atómica.
        /// </summary>
        /// <param name="codempresa">Empresa activa.</param>
        /// <param name="codrol">Rol a procesar.</param>
        /// <param name="usarCuotasRetroactivas">True usa el cálculo retroactivo de cuotas.</param>
        /// <returns>Resultado estructurado del proceso mensual.</returns>
        public async Task<RhRolMensualProcesoResultDto> ContabilizarMensualAtomicoAsync(int codempresa, int codrol, bool usarCuotasRetroactivas)
        {
            return await ServiceLocator.RhRol.ContabilizarMensualAtomicoAsync(codempresa, codrol, usarCuotasRetroactivas).ConfigureAwait(false);
        }

        /// <summary>
        /// Ejecuta el delete atómico completo del rol mensual.
        /// </summary>
        /// <param name="codRol">Rol a eliminar.</param>
        /// <param name="codempresa">Empresa actual.</param>
        /// <returns>Resultado estructurado del borrado completo.</returns>
        public async Task<RhRolEliminarMensualResultDto> EliminarMensualAtomicoAsync(int codRol, int codempresa)
        {
            return await ServiceLocator.RhRol.EliminarMensualAtomicoAsync(codRol, codempresa).ConfigureAwait(false);
        }

        public async Task<RhRolEliminarMensualResultDto> AnularMensualAtomicoAsync(int codRol, int codempresa, string comentario)
        {
            return await ServiceLocator.RhRol.AnularMensualAtomicoAsync(codRol, codempresa, comentario ?? "").ConfigureAwait(false);
        }
        #endregion
        ///<summary>
        /// Guarda un rol con sus líneas en un solo request atómico. Stateless: opera sobre el parámetro header y detalles explícitos.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="detalles"></param>
        /// <param name="usarCuotasRetroactivas"></param>
        /// <returns></returns>
        public static async Task<RhRolMensualProcesoResultDto> GuardarRolAtomicoAsync(RhRol header, List<RhRolGeneral> detalles, bool usarCuotasRetroactivas = false)
        {
            var req = new RhRolGuardarAtomicoInputDto
            {
                codempresa = header?.codempresa ?? 0,
                mes = header?.mes ?? 0,
                anio = header?.anio ?? 0,
                fecha = header?.fecha ?? new DateTime(1901, 1, 1),
                total = header?.total ?? 0,
                usarCuotasRetroactivas = usarCuotasRetroactivas,
                contabilizarAlGuardar = true,
                detalles = new List<RhRolGeneralDto>()
            };

            if (detalles != null)
            {
                foreach (var d in detalles)
                    req.detalles.Add(d.BuildDto());
            }

            return await ServiceLocator.RhRol.GuardarRolAtomicoAsync(req).ConfigureAwait(false);
        }
        #region Mixed
        /// <summary>
        /// Obtener el estado del mes buscando por mes, año y empresa.
        /// </summary>
        /// <param name="anio"></param>
        /// <param name="mes"></param>
        /// <param name="codempresa"></param>
        /// <returns></returns>
        public static Task<RhRolEstadoMesDto> ObtenerEstadoMesAsync(int anio, int mes, int codempresa)
            => ServiceLocator.RhRol.ObtenerEstadoMesAsync(codempresa, anio, mes);

        /// <summary>
        /// Obtener el estado de pago de un rol específico por rol.
        /// </summary>
        public static Task<RhRolEstadoMesDto> ObtenerEstadoPagoRolAsync(int codRol, int codempresa)
            => ServiceLocator.RhRol.ObtenerEstadoPagoRolAsync(codempresa, codRol);
        /// <summary>
        /// Variante de <see cref="GuardarRolAtomicoAsync"/> que envía además las fechas desde y de corte de horas extras (solo la parte de fecha).
        /// </summary>
        public static async Task<RhRolMensualProcesoResultDto> GuardarRolAtomicoConCorteAsync(RhRol header, List<RhRolGeneral> detalles, DateTime fechaDesdeHorasExtras, DateTime fechaCorteHorasExtras, bool usarCuotasRetroactivas = false)
        {
            var req = new RhRolGuardarAtomicoInputDto
            {
                codempresa = header?.codempresa ?? 0,
                mes = header?.mes ?? 0,
                anio = header?.anio ?? 0,
                fecha = header?.fecha ?? new DateTime(1901, 1, 1),
                total = header?.total ?? 0,
                usarCuotasRetroactivas = usarCuotasRetroactivas,
                contabilizarAlGuardar = true,
                fechaDesdeHorasExtras = fechaDesdeHorasExtras.Date,
                fechaCorteHorasExtras = fechaCorteHorasExtras.Date,
                detalles = new List<RhRolGeneralDto>()
            };

            if (detalles != null)
            {
                foreach (var d in detalles)
                    req.detalles.Add(d.BuildDto());
            }

            return await ServiceLocator.RhRol.GuardarRolAtomicoAsync(req).ConfigureAwait(false);
        }
        #endregion Mixed
        /// <summary>
        /// Guarda el rol según la orden recibida.
        /// </summary>
        /// <param name="orden"></param>
        /// <returns></returns>
        public static Task<RhRolMensualProcesoResultDto> GuardarRolPorOrdenAsync(RhRolGuardarPorOrdenInputDto orden) => ServiceLocator.RhRol.GuardarRolPorOrdenAsync(orden);
        #endregion SentenciasGenerales

        #region Sincronos
        public int CantReg(int codempresa)
        {
            return ServiceLocator.RhRol.CantRegAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhRol.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerUltimo(int codempresa)
        {
            var id = ServiceLocator.RhRol.ObtenerUltimoAsync(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("", typeof(int));
            dt.Rows.Add(id);
            return dt;
        }

        public DataTable CalculaDescuentoCuotas(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(ServiceLocator.RhRol.CalculaDescuentoCuotasAsync(codempresa, mes, año, codrol, comentario).GetAwaiter().GetResult());
        }

        public DataTable VerificarCuotasPrestamo(int codempresa, int mes, int año)
        {
            return ToDtTipado(ServiceLocator.RhRol.VerificarCuotasPrestamoAsync(codempresa, mes, año).GetAwaiter().GetResult());
        }

        public DataTable CalculaDescuentoCuotasRetroactiva(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(ServiceLocator.RhRol.CalculaDescuentoCuotasRetroactivaAsync(codempresa, mes, año, codrol, comentario).GetAwaiter().GetResult());
        }

        public DataTable ContabilizaRol(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(ServiceLocator.RhRol.ContabilizaRolAsync(codempresa, mes, año, codrol, comentario).GetAwaiter().GetResult());
        }

        public DataTable ContabilizaRolxEmpleado(int codempresa, int mes, int año, int codrol, string comentario)
        {
            return ToDtTipado(ServiceLocator.RhRol.ContabilizaRolxEmpleadoAsync(codempresa, mes, año, codrol, comentario).GetAwaiter().GetResult());
        }

        public int MarcarAdelantosDescontados(int codempresa, int mes, int año, int codrol)
        {
            return ServiceLocator.RhRol.MarcarAdelantosDescontadosAsync(codempresa, mes, año, codrol).GetAwaiter().GetResult();
        }

        public DataTable EliminaRol(int codempresa, int mes, int año, int codrol, int solosicoincide)
        {
            return ToDtTipado(ServiceLocator.RhRol.EliminaRolAsync(codempresa, mes, año, codrol, solosicoincide).GetAwaiter().GetResult());
        }

        public DataTable RecalcularIRMensual(int codempresa, int mes, int año)
        {
            return ToDtTipado(ServiceLocator.RhRol.RecalcularIRMensualAsync(codempresa, mes, año).GetAwaiter().GetResult());
        }

        public DataTable ObtenerProvisionVsPagado(int codempresa, int año)
        {
            return ToDtTipado(ServiceLocator.RhRol.ObtenerProvisionVsPagadoAsync(codempresa, año, null).GetAwaiter().GetResult());
        }

        public DataTable ObtenerProvisionVsPagado(int codempresa, int año, string codempleado)
        {
            return ToDtTipado(ServiceLocator.RhRol.ObtenerProvisionVsPagadoAsync(codempresa, año, codempleado).GetAwaiter().GetResult());
        }

        public DataTable ObtenerResumenContable(int codempresa, int codrol, int mes, int año)
        {
            return ToDtTipado(ServiceLocator.RhRol.ObtenerResumenContableAsync(codempresa, codrol, mes, año).GetAwaiter().GetResult());
        }

        public DataTable ObtenerMayorCuentaMes(int codempresa, string codcuenta, int mes, int año)
        {
            return ToDtTipado(ServiceLocator.RhRol.ObtenerMayorCuentaMesAsync(codempresa, codcuenta, mes, año).GetAwaiter().GetResult());
        }

        public bool ExisteReg(int codRol, int codempresa)
        {
            return ServiceLocator.RhRol.ExisteRegAsync(codRol, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.RhRol.AgregarAsync(ToInputDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.RhRol.ModificarAsync(ToInputDto()).GetAwaiter().GetResult();
        }

        public void Eliminar(int codRol, int codempresa)
        {
            ServiceLocator.RhRol.EliminarAsync(codRol, codempresa).GetAwaiter().GetResult();
        }

        public RhRolMensualProcesoResultDto ContabilizarMensualAtomico(int codempresa, int codrol, bool usarCuotasRetroactivas)
        {
            return ServiceLocator.RhRol.ContabilizarMensualAtomicoAsync(codempresa, codrol, usarCuotasRetroactivas).GetAwaiter().GetResult();
        }

        public RhRolEliminarMensualResultDto EliminarMensualAtomico(int codRol, int codempresa)
        {
            return ServiceLocator.RhRol.EliminarMensualAtomicoAsync(codRol, codempresa).GetAwaiter().GetResult();
        }

        public RhRolEliminarMensualResultDto AnularMensualAtomico(int codRol, int codempresa, string comentario)
        {
            return ServiceLocator.RhRol.AnularMensualAtomicoAsync(codRol, codempresa, comentario ?? "").GetAwaiter().GetResult();
        }

        public static RhRolMensualProcesoResultDto GuardarRolAtomico(RhRol header, List<RhRolGeneral> detalles, bool usarCuotasRetroactivas = false)
        {
            var req = new RhRolGuardarAtomicoInputDto
            {
                codempresa = header?.codempresa ?? 0,
                mes = header?.mes ?? 0,
                anio = header?.anio ?? 0,
                fecha = header?.fecha ?? new DateTime(1901, 1, 1),
                total = header?.total ?? 0,
                usarCuotasRetroactivas = usarCuotasRetroactivas,
                contabilizarAlGuardar = true,
                detalles = new List<RhRolGeneralDto>()
            };

            if (detalles != null)
            {
                foreach (var d in detalles)
                    req.detalles.Add(d.BuildDto());
            }

            return ServiceLocator.RhRol.GuardarRolAtomicoAsync(req).GetAwaiter().GetResult();
        }
        #endregion Sincronos

        #region Mappers

        /// <summary>
        /// Convierte la instancia al Dto de entrada usado por AgregarAsync y ModificarAsync del API.
        /// </summary>
        private RhRolAgregarInputDto ToInputDto() => new RhRolAgregarInputDto
        {
            codRol = codRol,
            codempresa = codempresa,
            mes = mes,
            anio = anio,
            fecha = fecha,
            total = total
        };

        /// <summary>
        /// Convierte el GalvefenTablaDto genérico del API a un DataTable con columnas de tipo object. Los valores nulos quedan como DBNull.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var r = dt.NewRow();
                for (var i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// Versión tipada de <see cref="ToDt(GalvefenTablaDto)"/>: una columna cuyo primer valor no nulo
        /// es texto, o que no tiene valores, se crea como string; las demás como object.
        /// Los valores nulos quedan como DBNull y el DataTable se devuelve con los cambios aceptados.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            var nCols = src.Columnas.Count;
            var rowsRaw = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var row = new object[nCols];
                for (var i = 0; i < nCols && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]);
                rowsRaw.Add(row);
            }
            for (var i = 0; i < nCols; i++)
            {
                var any = false;
                var decideStr = false;
                foreach (var r in rowsRaw)
                {
                    if (r[i] != null) { any = true; decideStr = r[i] is string; break; }
                }
                dt.Columns.AddDedup(src.Columnas[i], decideStr || !any ? typeof(string) : typeof(object));
            }
            foreach (var rowVals in rowsRaw)
            {
                var r = dt.NewRow();
                for (var i = 0; i < nCols; i++)
                    r[i] = rowVals[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Convierte un <see cref="System.Text.Json.JsonElement"/> a su valor CLR natural:
        /// <c>String</c> (como <see cref="System.DateTime"/> si es una fecha ISO 8601),
        /// <c>Number</c> (long o double), <c>True</c>/<c>False</c> y <c>Null</c>;
        /// cualquier otro token se devuelve como texto crudo. Otros valores pasan sin cambios.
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
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case System.Text.Json.JsonValueKind.Number:
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    default: return je.GetRawText();
                }
            }
            return v;
        }
        #endregion Mappers
    }
}
