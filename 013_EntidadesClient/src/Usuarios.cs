/*
 * Wraps a remote user service reached through ServiceLocator.Usuarios and offers each operation
 * twice: as an async method and as a blocking twin that waits on the same task with
 * GetAwaiter().GetResult(). Query results arrive as DTOs or DTO lists and are copied into new
 * DataTables built column by column with AddDedup, with null strings replaced by "" and
 * AcceptChanges called before the table is returned. An instance also serves as an editable user
 * record: CreateAsync or the string constructor fill its properties through CopyFrom, callers
 * change them, and the Agregar and Modificar methods (plain and ConPermisos) send them back
 * through ToDto and ToPermisosDto. The six permission properties are filled only by
 * CargarPermisos, which reads the instance's usuario, so it has to run after usuario is set and
 * before a ConPermisos save if the stored permissions should survive unchanged.
 */
using System;
using System.Data;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Usuarios
    {
        /// <summary>
        /// Awaits the same service call that ClaveCorrectaAsync returns directly. Like
        /// ClaveCorrecta, it passes usuario and password through as given, without the null-to-""
        /// replacement most other methods here apply.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ClaveCorrectaLegacyAsync(string usuario, string password)
        {
            return await ServiceLocator.Usuarios.ClaveCorrecta(usuario, password).ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task<int> CantRegAsync() { return await ServiceLocator.Usuarios.CantReg().ConfigureAwait(false); }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTop1Async(string usuario)
        {
            // A null usuario is sent as "". If the service returns null, the table still gets all
            // twelve columns but no rows, so callers should test Rows.Count rather than null.
            var d = await ServiceLocator.Usuarios.ObtenerTop1(usuario ?? "").ConfigureAwait(false);
            var dt = new DataTable();
            // Rows.Add with an object array fills columns by position, so this column order has to
            // match the value order on the Rows.Add line below. For example, moving "clave" after
            // "nombre" without changing the array would put d.clave under the wrong header or fail
            // the DateTime type check.
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("nombre", typeof(string)); dt.Columns.AddDedup("clave", typeof(string));
            dt.Columns.AddDedup("fecha1", typeof(DateTime)); dt.Columns.AddDedup("hora1", typeof(string)); dt.Columns.AddDedup("fecha2", typeof(DateTime));
            dt.Columns.AddDedup("hora2", typeof(string)); dt.Columns.AddDedup("condicion", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("autorizacion", typeof(string)); dt.Columns.AddDedup("enlinea", typeof(int)); dt.Columns.AddDedup("notificacion", typeof(string));
            // fecha1, fecha2 and enlinea are value fields copied as they are; only the string
            // fields get "" in place of null.
            if (d != null) dt.Rows.Add(new object[] { d.usuario ?? "", d.nombre ?? "", d.clave ?? "", d.fecha1, d.hora1 ?? "", d.fecha2, d.hora2 ?? "", d.condicion ?? "", d.perfil ?? "", d.autorizacion ?? "", d.enlinea, d.notificacion ?? "" });
            // AcceptChanges marks the freshly added rows Unchanged, so GetChanges on the returned
            // table reports only edits the caller makes afterwards.
            dt.AcceptChanges(); return dt;
        }

        /// <summary>
        /// Each of these six overloads picks a different service query by its arguments but shares
        /// AccesoToDt, so each returns the same one-column "Usuario" table.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerAccesoAsync() { var list = await ServiceLocator.Usuarios.ObtenerAcceso().ConfigureAwait(false); return AccesoToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerAccesoAsync(string licencia) { var list = await ServiceLocator.Usuarios.ObtenerAccesoPorLicencia(licencia ?? "").ConfigureAwait(false); return AccesoToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerAcceso_AAsync(int codempresa) { var list = await ServiceLocator.Usuarios.ObtenerAccesoPorEmpresa(codempresa).ConfigureAwait(false); return AccesoToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerCboAsync() { var list = await ServiceLocator.Usuarios.ObtenerCbo().ConfigureAwait(false); return AccesoToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerCboAsync(string perfil, int codempresa) { var list = await ServiceLocator.Usuarios.ObtenerCboPorPerfil(perfil ?? "", codempresa).ConfigureAwait(false); return AccesoToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerUsersXperfilAsync(string perfil) { var list = await ServiceLocator.Usuarios.ObtenerUsersXperfil(perfil ?? "").ConfigureAwait(false); return AccesoToDt(list); }

        /// <summary>
        /// Both overloads map through ListaToDt and return the same eleven-column layout; the
        /// codempresa overload only narrows the service query.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync() { var list = await ServiceLocator.Usuarios.ObtenerTodos().ConfigureAwait(false); return ListaToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa) { var list = await ServiceLocator.Usuarios.ObtenerTodosPorEmpresa(codempresa).ConfigureAwait(false); return ListaToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodos2Async()
        {
            var list = await ServiceLocator.Usuarios.ObtenerTodos2().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("clave", typeof(string));
            // A null list yields an empty two-column table instead of an exception.
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.usuario ?? "", x.clave ?? "" });
            dt.AcceptChanges(); return dt;
        }
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPermisoAlmacenAsync() { var list = await ServiceLocator.Usuarios.ObtenerTodosPermisoAlmacen().ConfigureAwait(false); return PermisoAlmacenToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPermisoAlmacenAsync(int codempresa) { var list = await ServiceLocator.Usuarios.ObtenerTodosPermisoAlmacenPorEmpresa(codempresa).ConfigureAwait(false); return PermisoAlmacenToDt(list); }
        /// <summary>
        /// The perfil filter is sent as "" when null, and the result uses the Codigo/Nombre layout
        /// of CboNombreToDt.
        /// </summary>
        public async System.Threading.Tasks.Task<DataTable> ObtenerCboExceptoAsync(string perfil, int codempresa) { var list = await ServiceLocator.Usuarios.ObtenerCboExcepto(perfil ?? "", codempresa).ConfigureAwait(false); return CboNombreToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerCboNombreAsync() { var list = await ServiceLocator.Usuarios.ObtenerCboNombre().ConfigureAwait(false); return CboNombreToDt(list); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerPerfilUsersAsync(string usuario)
        {
            var list = await ServiceLocator.Usuarios.ObtenerPerfilUsers(usuario ?? "").ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("tipo", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.tipo ?? "", x.perfil ?? "" });
            dt.AcceptChanges(); return dt;
        }
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string usuario) { return await ServiceLocator.Usuarios.ExisteReg(usuario ?? "").ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<bool> EstaActivoAsync(string usuario) { return await ServiceLocator.Usuarios.EstaActivo(usuario ?? "").ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<bool> ClaveAutorizacionAsync(string password) { return await ServiceLocator.Usuarios.ClaveAutorizacion(password ?? "").ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<bool> ClaveAutorizacionVendedorAsync(int codempresa, string codvendedor, string password) { return await ServiceLocator.Usuarios.ClaveAutorizacionVendedor(codempresa, codvendedor ?? "", password ?? "").ConfigureAwait(false); }
        /// <summary>
        /// Sends the instance's current property values through ToDto. Nothing is checked locally
        /// first, so a new record goes out with whatever defaults the initializers left.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync() { await ServiceLocator.Usuarios.Agregar(ToDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task ModificarAsync() { await ServiceLocator.Usuarios.Modificar(ToDto()).ConfigureAwait(false); }
        /// <summary>
        /// The lookup is keyed on this instance's usuario, not on a parameter. A null response sets
        /// all six permission properties to 0 or false, so a missing permission record clears
        /// values the caller had set.
        /// </summary>
        public async System.Threading.Tasks.Task CargarPermisosAsync(int codempresa) { var p = await ServiceLocator.Usuarios.ObtenerPermisos(usuario ?? "", codempresa).ConfigureAwait(false); retencionesCliente = p?.retencionesCliente ?? 0; retencionesProveedorPendientes = p?.retencionesProveedorPendientes ?? false; gestionaComprasRetenciones = p?.gestionaComprasRetenciones ?? false; gestionaBancosTesoreria = p?.gestionaBancosTesoreria ?? false; accesoWeb = p?.accesoWeb ?? false; accesoMovil = p?.accesoMovil ?? false; }
        /// <summary>
        /// The user DTO and the permission DTO are both built from this same instance's state in
        /// one call, so any permission edits must be made before this runs.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarConPermisosAsync() { await ServiceLocator.Usuarios.AgregarConPermisos(ToDto(), ToPermisosDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task ModificarConPermisosAsync() { await ServiceLocator.Usuarios.ModificarConPermisos(ToDto(), ToPermisosDto()).ConfigureAwait(false); }
        public async System.Threading.Tasks.Task EliminarAsync(string usuario) { await ServiceLocator.Usuarios.Eliminar(usuario ?? "").ConfigureAwait(false); }
        /// <summary>
        /// Returns an already faulted task instead of throwing, so the NotSupportedException
        /// appears only when the task is awaited; the sync ModificaClaveLimite throws at the call
        /// itself.
        /// </summary>
        [Obsolete("El reset global fue retirado. Use ResetClave para una sola identidad.")]
        public System.Threading.Tasks.Task ModificaClaveLimiteAsync(string nclave) => System.Threading.Tasks.Task.FromException(new NotSupportedException("El reset global de claves fue retirado."));
        public async System.Threading.Tasks.Task EnLineaAsync(int estado, string usuario) { await ServiceLocator.Usuarios.EnLinea(estado, usuario ?? "").ConfigureAwait(false); }
        public async System.Threading.Tasks.Task NotificacionAsync(string notificacion, string usuario) { await ServiceLocator.Usuarios.Notificacion(notificacion ?? "", usuario ?? "").ConfigureAwait(false); }
        public async System.Threading.Tasks.Task<DataTable> ObtenerEnLineaAsync()
        {
            var list = await ServiceLocator.Usuarios.ObtenerEnLinea().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Usuario", typeof(string)); dt.Columns.AddDedup("EnLinea", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.Usuario ?? "", x.EnLinea ?? "" });
            dt.AcceptChanges(); return dt;
        }
        public async System.Threading.Tasks.Task<DataTable> BuscarAsync(string termino)
        {
            // termino is passed as given, without the "" replacement used for the other string
            // arguments.
            var list = await ServiceLocator.Usuarios.Buscar(new UsuariosBuscarInputDto { termino = termino }).ConfigureAwait(false);
            var dt = new DataTable();
            // Only seven columns are built here; nombre, clave and autorizacion are not part of
            // the search result layout.
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("fecha1", typeof(DateTime)); dt.Columns.AddDedup("hora1", typeof(string));
            dt.Columns.AddDedup("fecha2", typeof(DateTime)); dt.Columns.AddDedup("hora2", typeof(string)); dt.Columns.AddDedup("condicion", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.usuario ?? "", x.fecha1, x.hora1 ?? "", x.fecha2, x.hora2 ?? "", x.condicion ?? "", x.perfil ?? "" });
            dt.AcceptChanges(); return dt;
        }

        /// <summary>
        /// On a null response only usuario is set to "". The other properties keep their
        /// initializer defaults because the instance is new, so an empty usuario is the signal that
        /// no user was found.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(string usuario)
        {
            var d = await ServiceLocator.Usuarios.PorUsuario(usuario).ConfigureAwait(false);
            if (d != null)
            {
                CopyFrom(d);
            }
            else
            {
                this.usuario = "";
            }
        }

        /// <summary>
        /// Async counterpart of the string constructor, which blocks instead. Constructors cannot
        /// await, so this factory creates an empty instance and then loads it.
        /// </summary>
        public static async System.Threading.Tasks.Task<Usuarios> CreateAsync(string usuario)
        {
            var instance = new Usuarios();
            await instance.InitializeFromApiAsync1(usuario).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// cambiarClave, nuevaClave, cambiarAutorizacion, eliminarAutorizacion and
        /// nuevaAutorizacion carry pending edits. CopyFrom clears them on every load, and only
        /// ToDto sends them to the service.
        /// </summary>
        public bool cambiarClave { get; set; }
        public bool tieneClave { get; set; }
        /// <summary>
        /// CopyFrom never assigns this, so after a load it keeps its previous value (0 on a new
        /// instance). It is still sent by ToDto.
        /// </summary>
        public int protocoloCredencial { get; set; }
        public bool cambiarAutorizacion { get; set; }
        public bool eliminarAutorizacion { get; set; }
        public bool tieneAutorizacion { get; set; }
        public int enlinea { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// An int here, but ToPermisosDto sends it as 1 or 0 only. CargarPermisos sets it to 0 when
        /// no permission record exists.
        /// </summary>
        public int retencionesCliente { get; set; }
        /// <summary>
        /// These five flags and retencionesCliente are not set by CopyFrom; only CargarPermisos or
        /// the caller fills them.
        /// </summary>
        public bool retencionesProveedorPendientes { get; set; }
        public bool gestionaComprasRetenciones { get; set; }
        public bool gestionaBancosTesoreria { get; set; }
        public bool accesoWeb { get; set; }
        public bool accesoMovil { get; set; }
        public string usuario { get; set; } = "";
        public string nombre { get; set; } = "";
        public string clave { get; set; } = "";
        public string nuevaClave { get; set; } = "";
        /// <summary>
        /// The 1901-01-01 default stays in place when nothing is loaded. ToDto sends it unchanged,
        /// and a "not found" load keeps it as well.
        /// </summary>
        public DateTime fecha1 { get; set; } = new DateTime(1901, 1, 1);
        public string hora1 { get; set; } = "";
        public DateTime fecha2 { get; set; } = new DateTime(1901, 1, 1);
        public string hora2 { get; set; } = "";
        /// <summary>
        /// Defaults to "A", and CopyFrom falls back to "A" when the service sends null. ToDto,
        /// however, sends "" if the property itself has been set to null.
        /// </summary>
        public string condicion { get; set; } = "A";
        public string perfil { get; set; } = "";
        public string autorizacion { get; set; } = "";
        public string nuevaAutorizacion { get; set; } = "";
        public string notificacion { get; set; } = "";
        public string correo { get; set; } = "";
        public string sucursal { get; set; } = "";

        public Usuarios() { }
        /// <summary>
        /// Same loading logic as CreateAsync, but it blocks the calling thread until the service
        /// call completes. It falls back to an empty usuario when the user is missing.
        /// </summary>
        public Usuarios(string usuario)
        {
            var d = ServiceLocator.Usuarios.PorUsuario(usuario).GetAwaiter().GetResult();
            if (d != null)
            {
                CopyFrom(d);
            }
            else
            {
                this.usuario = "";
            }
        }

        /// <summary>
        /// This and the other non-async members below wrap the same service tasks as their async
        /// twins and block on GetAwaiter().GetResult(). That call rethrows the task's original
        /// exception, not an AggregateException.
        /// </summary>
        public bool ClaveCorrecta(string usuario, string password) { return ServiceLocator.Usuarios.ClaveCorrecta(usuario, password).GetAwaiter().GetResult(); }
        public System.Threading.Tasks.Task<bool> ClaveCorrectaAsync(string usuario, string password) { return ServiceLocator.Usuarios.ClaveCorrecta(usuario, password); }
        public int CantReg() { return ServiceLocator.Usuarios.CantReg().GetAwaiter().GetResult(); }

        /// <summary>
        /// Builds the same twelve-column, zero-or-one-row table as ObtenerTop1Async.
        /// </summary>
        public DataTable ObtenerTop1(string usuario)
        {
            var d = ServiceLocator.Usuarios.ObtenerTop1(usuario ?? "").GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("nombre", typeof(string)); dt.Columns.AddDedup("clave", typeof(string));
            dt.Columns.AddDedup("fecha1", typeof(DateTime)); dt.Columns.AddDedup("hora1", typeof(string)); dt.Columns.AddDedup("fecha2", typeof(DateTime));
            dt.Columns.AddDedup("hora2", typeof(string)); dt.Columns.AddDedup("condicion", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("autorizacion", typeof(string)); dt.Columns.AddDedup("enlinea", typeof(int)); dt.Columns.AddDedup("notificacion", typeof(string));
            if (d != null) dt.Rows.Add(new object[] { d.usuario ?? "", d.nombre ?? "", d.clave ?? "", d.fecha1, d.hora1 ?? "", d.fecha2, d.hora2 ?? "", d.condicion ?? "", d.perfil ?? "", d.autorizacion ?? "", d.enlinea, d.notificacion ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public DataTable ObtenerAcceso() { var list = ServiceLocator.Usuarios.ObtenerAcceso().GetAwaiter().GetResult(); return AccesoToDt(list); }
        public DataTable ObtenerAcceso(string licencia) { var list = ServiceLocator.Usuarios.ObtenerAccesoPorLicencia(licencia ?? "").GetAwaiter().GetResult(); return AccesoToDt(list); }
        public DataTable ObtenerAcceso_A(int codempresa) { var list = ServiceLocator.Usuarios.ObtenerAccesoPorEmpresa(codempresa).GetAwaiter().GetResult(); return AccesoToDt(list); }
        public DataTable ObtenerCbo() { var list = ServiceLocator.Usuarios.ObtenerCbo().GetAwaiter().GetResult(); return AccesoToDt(list); }
        public DataTable ObtenerCbo(string perfil, int codempresa) { var list = ServiceLocator.Usuarios.ObtenerCboPorPerfil(perfil ?? "", codempresa).GetAwaiter().GetResult(); return AccesoToDt(list); }
        public DataTable ObtenerUsersXperfil(string perfil) { var list = ServiceLocator.Usuarios.ObtenerUsersXperfil(perfil ?? "").GetAwaiter().GetResult(); return AccesoToDt(list); }

        /// <summary>
        /// Shared by the six acceso/cbo queries. Each DTO contributes one row holding only its
        /// Usuario value, with null turned into "".
        /// </summary>
        private static DataTable AccesoToDt(System.Collections.Generic.List<UsuarioAccesoDto> list)
        {
            var dt = new DataTable(); dt.Columns.AddDedup("Usuario", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.Usuario ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public DataTable ObtenerTodos() { var list = ServiceLocator.Usuarios.ObtenerTodos().GetAwaiter().GetResult(); return ListaToDt(list); }
        public DataTable ObtenerTodos(int codempresa) { var list = ServiceLocator.Usuarios.ObtenerTodosPorEmpresa(codempresa).GetAwaiter().GetResult(); return ListaToDt(list); }

        /// <summary>
        /// Eleven columns. Unlike the Top1 table it adds correo and omits enlinea and notificacion,
        /// so code switching between these tables cannot assume a common layout.
        /// </summary>
        private static DataTable ListaToDt(System.Collections.Generic.List<UsuariosListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("nombre", typeof(string)); dt.Columns.AddDedup("clave", typeof(string));
            dt.Columns.AddDedup("fecha1", typeof(DateTime)); dt.Columns.AddDedup("hora1", typeof(string)); dt.Columns.AddDedup("fecha2", typeof(DateTime));
            dt.Columns.AddDedup("hora2", typeof(string)); dt.Columns.AddDedup("condicion", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            dt.Columns.AddDedup("autorizacion", typeof(string)); dt.Columns.AddDedup("correo", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.usuario ?? "", x.nombre ?? "", x.clave ?? "", x.fecha1, x.hora1 ?? "", x.fecha2, x.hora2 ?? "", x.condicion ?? "", x.perfil ?? "", x.autorizacion ?? "", x.correo ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public DataTable ObtenerTodos2()
        {
            var list = ServiceLocator.Usuarios.ObtenerTodos2().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("clave", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.usuario ?? "", x.clave ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public DataTable ObtenerTodosPermisoAlmacen() { var list = ServiceLocator.Usuarios.ObtenerTodosPermisoAlmacen().GetAwaiter().GetResult(); return PermisoAlmacenToDt(list); }
        public DataTable ObtenerTodosPermisoAlmacen(int codempresa) { var list = ServiceLocator.Usuarios.ObtenerTodosPermisoAlmacenPorEmpresa(codempresa).GetAwaiter().GetResult(); return PermisoAlmacenToDt(list); }

        /// <summary>
        /// Eight columns. The clave column comes before the dates, so the object array order here
        /// differs from the one in ListaToDt.
        /// </summary>
        private static DataTable PermisoAlmacenToDt(System.Collections.Generic.List<UsuariosPermisoAlmacenDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("clave", typeof(string));
            dt.Columns.AddDedup("fecha1", typeof(DateTime)); dt.Columns.AddDedup("hora1", typeof(string)); dt.Columns.AddDedup("fecha2", typeof(DateTime));
            dt.Columns.AddDedup("hora2", typeof(string)); dt.Columns.AddDedup("condicion", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.usuario ?? "", x.clave ?? "", x.fecha1, x.hora1 ?? "", x.fecha2, x.hora2 ?? "", x.condicion ?? "", x.perfil ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public DataTable ObtenerCboExcepto(string perfil, int codempresa) { var list = ServiceLocator.Usuarios.ObtenerCboExcepto(perfil ?? "", codempresa).GetAwaiter().GetResult(); return CboNombreToDt(list); }
        public DataTable ObtenerCboNombre() { var list = ServiceLocator.Usuarios.ObtenerCboNombre().GetAwaiter().GetResult(); return CboNombreToDt(list); }

        /// <summary>
        /// Two string columns, Codigo and Nombre, which is the shape the Excepto and Nombre queries
        /// return.
        /// </summary>
        private static DataTable CboNombreToDt(System.Collections.Generic.List<UsuariosCboNombreDto> list)
        {
            var dt = new DataTable(); dt.Columns.AddDedup("Codigo", typeof(string)); dt.Columns.AddDedup("Nombre", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.Codigo ?? "", x.Nombre ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public DataTable ObtenerPerfilUsers(string usuario)
        {
            var list = ServiceLocator.Usuarios.ObtenerPerfilUsers(usuario ?? "").GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("tipo", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.tipo ?? "", x.perfil ?? "" });
            dt.AcceptChanges(); return dt;
        }

        public bool ExisteReg(string usuario) { return ServiceLocator.Usuarios.ExisteReg(usuario ?? "").GetAwaiter().GetResult(); }
        public bool EstaActivo(string usuario) { return ServiceLocator.Usuarios.EstaActivo(usuario ?? "").GetAwaiter().GetResult(); }
        public bool ClaveAutorizacion(string password) { return ServiceLocator.Usuarios.ClaveAutorizacion(password ?? "").GetAwaiter().GetResult(); }
        public bool ClaveAutorizacionVendedor(int codempresa, string codvendedor, string password) { return ServiceLocator.Usuarios.ClaveAutorizacionVendedor(codempresa, codvendedor ?? "", password ?? "").GetAwaiter().GetResult(); }
        public void Agregar() { ServiceLocator.Usuarios.Agregar(ToDto()).GetAwaiter().GetResult(); }
        public void Modificar() { ServiceLocator.Usuarios.Modificar(ToDto()).GetAwaiter().GetResult(); }
        public void CargarPermisos(int codempresa) { var p = ServiceLocator.Usuarios.ObtenerPermisos(usuario ?? "", codempresa).GetAwaiter().GetResult(); retencionesCliente = p?.retencionesCliente ?? 0; retencionesProveedorPendientes = p?.retencionesProveedorPendientes ?? false; gestionaComprasRetenciones = p?.gestionaComprasRetenciones ?? false; gestionaBancosTesoreria = p?.gestionaBancosTesoreria ?? false; accesoWeb = p?.accesoWeb ?? false; accesoMovil = p?.accesoMovil ?? false; }
        public void AgregarConPermisos() { ServiceLocator.Usuarios.AgregarConPermisos(ToDto(), ToPermisosDto()).GetAwaiter().GetResult(); }
        public void ModificarConPermisos() { ServiceLocator.Usuarios.ModificarConPermisos(ToDto(), ToPermisosDto()).GetAwaiter().GetResult(); }

        /// <summary>
        /// Builds the permission payload from the instance's current properties, with usuario sent
        /// as "" when null.
        /// </summary>
        private UsuarioPermisosDto ToPermisosDto()
        {
            // retencionesCliente is squeezed to a flag: 5 becomes 1, -2 becomes 1, 0 stays 0. Any
            // other stored value is therefore lost on save.
            return new UsuarioPermisosDto
            {
                usuario = usuario ?? "",
                codempresa = codempresa,
                retencionesCliente = retencionesCliente != 0 ? 1 : 0,
                retencionesProveedorPendientes = retencionesProveedorPendientes,
                gestionaComprasRetenciones = gestionaComprasRetenciones,
                gestionaBancosTesoreria = gestionaBancosTesoreria,
                accesoWeb = accesoWeb,
                accesoMovil = accesoMovil,
            };
        }
        public void Eliminar(string usuario) { ServiceLocator.Usuarios.Eliminar(usuario ?? "").GetAwaiter().GetResult(); }
        [Obsolete("El reset global fue retirado. Use ResetClave para una sola identidad.")]
        public void ModificaClaveLimite(string nclave) => throw new NotSupportedException("El reset global de claves fue retirado.");
        public void EnLinea(int estado, string usuario) { ServiceLocator.Usuarios.EnLinea(estado, usuario ?? "").GetAwaiter().GetResult(); }
        /// <summary>
        /// Both strings are sent as "" when null, so a null notificacion reaches the service as an
        /// empty value.
        /// </summary>
        public void Notificacion(string notificacion, string usuario) { ServiceLocator.Usuarios.Notificacion(notificacion ?? "", usuario ?? "").GetAwaiter().GetResult(); }
        public DataTable ObtenerEnLinea()
        {
            // Maps each entry to a Usuario/EnLinea pair of strings. Here EnLinea is a string
            // column, while the enlinea property and the Top1 table use an int.
            var list = ServiceLocator.Usuarios.ObtenerEnLinea().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Usuario", typeof(string)); dt.Columns.AddDedup("EnLinea", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.Usuario ?? "", x.EnLinea ?? "" });
            dt.AcceptChanges(); return dt;
        }
        public DataTable Buscar(string termino)
        {
            var list = ServiceLocator.Usuarios.Buscar(new UsuariosBuscarInputDto { termino = termino }).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string)); dt.Columns.AddDedup("fecha1", typeof(DateTime)); dt.Columns.AddDedup("hora1", typeof(string));
            dt.Columns.AddDedup("fecha2", typeof(DateTime)); dt.Columns.AddDedup("hora2", typeof(string)); dt.Columns.AddDedup("condicion", typeof(string)); dt.Columns.AddDedup("perfil", typeof(string));
            if (list != null) foreach (var x in list) dt.Rows.Add(new object[] { x.usuario ?? "", x.fecha1, x.hora1 ?? "", x.fecha2, x.hora2 ?? "", x.condicion ?? "", x.perfil ?? "" });
            dt.AcceptChanges(); return dt;
        }

        /// <summary>
        /// Every string property is sent as "" when null, and value fields are copied as they are.
        /// The pending-edit flags and values reach the service only through this method.
        /// </summary>
        private UsuariosDto ToDto()
        {
            return new UsuariosDto
            {
                usuario = usuario ?? "",
                nombre = nombre ?? "",
                clave = clave ?? "",
                cambiarClave = cambiarClave,
                nuevaClave = nuevaClave ?? "",
                tieneClave = tieneClave,
                fecha1 = fecha1,
                protocoloCredencial = protocoloCredencial,
                hora1 = hora1 ?? "",
                fecha2 = fecha2,
                hora2 = hora2 ?? "",
                condicion = condicion ?? "",
                perfil = perfil ?? "",
                autorizacion = autorizacion ?? "",
                cambiarAutorizacion = cambiarAutorizacion,
                eliminarAutorizacion = eliminarAutorizacion,
                nuevaAutorizacion = nuevaAutorizacion ?? "",
                tieneAutorizacion = tieneAutorizacion,
                enlinea = enlinea,
                codempresa = codempresa,
                notificacion = notificacion ?? "",
                correo = correo ?? "",
                sucursal = sucursal ?? "",
            };
        }

        /// <summary>
        /// Copies stored fields from the service DTO and resets every pending-edit flag and value,
        /// so a freshly loaded record never carries a leftover password or authorization change.
        /// codempresa comes from the DTO, while protocoloCredencial and the permission properties
        /// keep their current values.
        /// </summary>
        private void CopyFrom(UsuariosDto d)
        {
            usuario = d.usuario ?? "";
            nombre = d.nombre ?? "";
            clave = d.clave ?? "";
            cambiarClave = false;
            nuevaClave = "";
            tieneClave = d.tieneClave;
            fecha1 = d.fecha1;
            hora1 = d.hora1 ?? "";
            fecha2 = d.fecha2;
            hora2 = d.hora2 ?? "";
            // A null condicion is loaded as "A", the same value as the property initializer, so
            // new and loaded records agree on the default.
            condicion = d.condicion ?? "A";
            perfil = d.perfil ?? "";
            autorizacion = d.autorizacion ?? "";
            cambiarAutorizacion = false;
            eliminarAutorizacion = false;
            nuevaAutorizacion = "";
            tieneAutorizacion = d.tieneAutorizacion;
            enlinea = d.enlinea;
            codempresa = d.codempresa;
            notificacion = d.notificacion ?? "";
            correo = d.correo ?? "";
            sucursal = d.sucursal ?? "";
        }
    }
}
