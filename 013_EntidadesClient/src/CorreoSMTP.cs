/*
 * Holds the SMTP settings of one company (host, port, user, password, SSL flag) as settable
 * properties and moves them to and from ServiceLocator.CorreoSMTP, keyed only by codempresa. Each
 * operation has a blocking form and an Async form that call the same service method. Loading
 * copies DTO fields into properties and makes null strings empty, while saving sends a
 * CorreoSMTPDto snapshot built from the current properties. Instances come filled from the int
 * constructor or CreateAsync, or empty from the parameterless constructor.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CorreoSMTP
    {
        // (Async) Total de registros
        public async Task<int> CantRegAsync()
        {
            // No company code is passed here, unlike ObtenerTodos and ExisteReg.
            return await ServiceLocator.CorreoSMTP
                .CantReg()
                .ConfigureAwait(false);
        }

        // (Async) Todos los registros de una empresa en DataTable
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator.CorreoSMTP
                .ObtenerTodos(codempresa)
                .ConfigureAwait(false);

            // Rows are filled by position, so this column order must match the Rows.Add arguments.
            // port is a string column, matching the DTO's port, which is copied as text with ??
            // "".
            var tbl = new DataTable();
            tbl.Columns.AddDedup("host", typeof(string));
            tbl.Columns.AddDedup("port", typeof(string));
            tbl.Columns.AddDedup("username", typeof(string));
            tbl.Columns.AddDedup("password", typeof(string));
            tbl.Columns.AddDedup("enablessl", typeof(int));
            tbl.Columns.AddDedup("codempresa", typeof(int));

            if (list != null)
            {
                foreach (var dto in list)
                {
                    // Null strings become empty strings, and enablessl and codempresa are copied
                    // as ints. A null list gives the six columns and no rows.
                    tbl.Rows.Add(
                        dto.host ?? "",
                        dto.port ?? "",
                        dto.username ?? "",
                        dto.password ?? "",
                        dto.enablessl,
                        dto.codempresa
                    );
                }
            }

            return tbl;
        }

        // (Async) ¿Existe el registro?
        public async Task<bool> ExisteRegAsync(int codempresa)
        {
            return await ServiceLocator.CorreoSMTP
                .ExisteReg(codempresa)
                .ConfigureAwait(false);
        }

        // (Async) Agregar nuevo registro
        public async Task AgregarAsync()
        {
            // The DTO is built from the properties at call time, so they must be set before
            // saving, codempresa included.
            await ServiceLocator.CorreoSMTP
                .Agregar(BuildDto())
                .ConfigureAwait(false);
        }

        // (Async) Modificar registro
        public async Task ModificarAsync()
        {
            await ServiceLocator.CorreoSMTP
                .Modificar(BuildDto())
                .ConfigureAwait(false);
        }

        // (Async) Carga las propiedades desde la API
        private async Task InitializeFromApiAsync(int codempresa)
        {
            var dto = await ServiceLocator.CorreoSMTP
                .Top1(codempresa)
                .ConfigureAwait(false);

            // A null result leaves every default in place. For example, CreateAsync(5) for a
            // company with no row yields codempresa 0, enablessl 0 and empty strings.
            if (dto != null)
            {
                this.host = dto.host ?? "";
                this.port = dto.port ?? "";
                this.username = dto.username ?? "";
                this.password = dto.password ?? "";
                this.enablessl = dto.enablessl;
                this.codempresa = dto.codempresa;
            }
        }

        // (Async) Fábrica para crear instancia ya inicializada
        public static async Task<CorreoSMTP> CreateAsync(int codempresa)
        {
            // Construction and loading are split because a constructor cannot await.
            var instance = new CorreoSMTP();
            await instance.InitializeFromApiAsync(codempresa)
                          .ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// enablessl is an int flag, not a bool, and is sent to the service unchanged.
        /// </summary>
        public int enablessl { get; set; }
        public int codempresa { get; set; }
        public string host { get; set; } = "";
        public string port { get; set; } = "";
        public string username { get; set; } = "";
        public string password { get; set; } = "";

        public CorreoSMTP() { }

        public CorreoSMTP(int codempresa)
        {
            // This blocks the caller until Top1 completes, and GetResult rethrows the service's
            // own exception instead of an AggregateException.
            var dto = ServiceLocator.CorreoSMTP
                .Top1(codempresa)
                .GetAwaiter()
                .GetResult();

            // This mirrors InitializeFromApiAsync, so any change to the mapping belongs in both
            // places.
            if (dto != null)
            {
                this.host = dto.host ?? "";
                this.port = dto.port ?? "";
                this.username = dto.username ?? "";
                this.password = dto.password ?? "";
                this.enablessl = dto.enablessl;
                this.codempresa = dto.codempresa;
            }
        }



        public int CantReg()
        {
            return ServiceLocator.CorreoSMTP
                .CantReg()
                .GetAwaiter()
                .GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            var list = ServiceLocator.CorreoSMTP
                .ObtenerTodos(codempresa)
                .GetAwaiter()
                .GetResult();

            // The layout and positional fill match ObtenerTodosAsync; keep both in step.
            var tbl = new DataTable();
            tbl.Columns.AddDedup("host", typeof(string));
            tbl.Columns.AddDedup("port", typeof(string));
            tbl.Columns.AddDedup("username", typeof(string));
            tbl.Columns.AddDedup("password", typeof(string));
            tbl.Columns.AddDedup("enablessl", typeof(int));
            tbl.Columns.AddDedup("codempresa", typeof(int));

            if (list != null)
            {
                foreach (var dto in list)
                {
                    tbl.Rows.Add(
                        dto.host ?? "",
                        dto.port ?? "",
                        dto.username ?? "",
                        dto.password ?? "",
                        dto.enablessl,
                        dto.codempresa
                    );
                }
            }

            return tbl;
        }
        public bool ExisteReg(int codempresa)
        {
            return ServiceLocator.CorreoSMTP
                .ExisteReg(codempresa)
                .GetAwaiter()
                .GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.CorreoSMTP
                .Agregar(BuildDto())
                .GetAwaiter()
                .GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.CorreoSMTP
                .Modificar(BuildDto())
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Values go out exactly as set, with no null-to-empty replacement, so a property assigned
        /// null is sent as null.
        /// </summary>
        private CorreoSMTPDto BuildDto() =>
            new CorreoSMTPDto
            {
                host = this.host,
                port = this.port,
                username = this.username,
                password = this.password,
                enablessl = this.enablessl,
                codempresa = this.codempresa
            };
        
    }

}
