/*
 * Wraps one correo-formulario-detalle record, keyed by form code and company, as a mutable object
 * whose properties mirror the DTO fields, with each operation in a blocking and an Async form.
 * Every call goes through ServiceLocator.CorreoFormularioDetalle. Reads copy DTO fields into
 * properties and turn null strings into empty ones, while writes send a snapshot that BuildDto
 * takes from the current properties. An instance is filled either by the two-argument constructor,
 * which waits on Top1, or by CreateAsync, which awaits the same lookup. The parameterless
 * constructor leaves all defaults, and list reads are reshaped into a DataTable.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CorreoFormularioDetalle
    {
        // (Async) Cantidad de registros
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator
                .CorreoFormularioDetalle
                .CantReg(codempresa)
                .ConfigureAwait(false);
        }

        // (Async) Todos los registros en DataTable
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator
                .CorreoFormularioDetalle
                .ObtenerTodos(codempresa)
                .ConfigureAwait(false);

            // Columns are defined in the same order as the Rows.Add arguments below, because rows
            // are filled by position: the eighth value, dto.codempresa, lands in the int column
            // codempresa. Reordering one list without the other misplaces or mistypes values.
            var tbl = new DataTable();
            tbl.Columns.AddDedup("asunto", typeof(string));
            tbl.Columns.AddDedup("cc", typeof(string));
            tbl.Columns.AddDedup("detalle", typeof(string));
            tbl.Columns.AddDedup("firma", typeof(string));
            tbl.Columns.AddDedup("reportepredet", typeof(string));
            tbl.Columns.AddDedup("rutaguardararchivo", typeof(string));
            tbl.Columns.AddDedup("codformulario", typeof(string));
            tbl.Columns.AddDedup("codempresa", typeof(int));
            tbl.Columns.AddDedup("html", typeof(int));

            // A null list gives a table with the nine columns and no rows, the same result as an
            // empty list.
            if (list != null)
            {
                foreach (var dto in list)
                {
                    // Null strings become empty strings so no text cell ends up as DBNull; the two
                    // int fields are copied as they are.
                    tbl.Rows.Add(
                        dto.asunto ?? "",
                        dto.cc ?? "",
                        dto.detalle ?? "",
                        dto.firma ?? "",
                        dto.reportepredet ?? "",
                        dto.rutaguardararchivo ?? "",
                        dto.codformulario ?? "",
                        dto.codempresa,
                        dto.html
                    );
                }
            }

            return tbl;
        }

        // (Async) ¿Existe el registro?
        public async Task<bool> ExisteRegAsync(string codformulario, int codempresa)
        {
            return await ServiceLocator
                .CorreoFormularioDetalle
                .ExisteReg(codformulario, codempresa)
                .ConfigureAwait(false);
        }

        // (Async) Agregar nuevo registro
        public async Task AgregarAsync()
        {
            // BuildDto reads the properties at call time, so set them before calling; the same DTO
            // type is sent for both adding and modifying.
            await ServiceLocator
                .CorreoFormularioDetalle
                .Agregar(BuildDto())
                .ConfigureAwait(false);
        }

        // (Async) Modificar registro existente
        public async Task ModificarAsync()
        {
            await ServiceLocator
                .CorreoFormularioDetalle
                .Modificar(BuildDto())
                .ConfigureAwait(false);
        }

        // (Async) Carga las propiedades desde la API
        private async Task InitializeFromApiAsync(string codformulario, int codempresa)
        {
            var dto = await ServiceLocator
                .CorreoFormularioDetalle
                .Top1(codformulario, codempresa)
                .ConfigureAwait(false);

            // When Top1 yields null, every property keeps its default. For example, if the service
            // is the API client and the server answers 404, CreateAsync("F01", 3) returns
            // codempresa 0 and empty strings, not the requested keys.
            if (dto != null)
            {
                this.codempresa = dto.codempresa;
                this.asunto = dto.asunto ?? "";
                this.cc = dto.cc ?? "";
                this.detalle = dto.detalle ?? "";
                this.firma = dto.firma ?? "";
                this.reportepredet = dto.reportepredet ?? "";
                this.rutaguardararchivo = dto.rutaguardararchivo ?? "";
                this.codformulario = dto.codformulario ?? "";
                this.html = dto.html;
            }
        }

        // (Async) Fábrica para crear una instancia ya inicializada
        public static async Task<CorreoFormularioDetalle> CreateAsync(
            string codformulario,
            int codempresa)
        {
            // The instance is created first and filled afterwards because a constructor cannot
            // await; callers get it only after the lookup finishes.
            var instance = new CorreoFormularioDetalle();
            await instance.InitializeFromApiAsync(codformulario, codempresa)
                          .ConfigureAwait(false);
            return instance;
        }
        public int codempresa { get; set; }
        public int html { get; set; }

        /// <summary>
        /// String properties start as empty strings, so an instance that was never loaded still
        /// sends non-null text through BuildDto.
        /// </summary>
        public string asunto { get; set; } = "";
        public string cc { get; set; } = "";
        public string detalle { get; set; } = "";
        public string firma { get; set; } = "";
        public string reportepredet { get; set; } = "";
        public string rutaguardararchivo { get; set; } = "";
        public string codformulario { get; set; } = "";

        public CorreoFormularioDetalle() { }

        public CorreoFormularioDetalle(string codformulario, int codempresa)
        {
            // GetAwaiter().GetResult() blocks the calling thread until Top1 finishes and rethrows
            // the service's own exception rather than wrapping it in an AggregateException.
            var dto = ServiceLocator
                .CorreoFormularioDetalle
                .Top1(codformulario, codempresa)
                .GetAwaiter()
                .GetResult();

            // This is the same field copy as InitializeFromApiAsync, so a change to the mapping
            // has to be made in both places.
            if (dto != null)
            {
                this.codempresa = dto.codempresa;
                this.asunto = dto.asunto ?? "";
                this.cc = dto.cc ?? "";
                this.detalle = dto.detalle ?? "";
                this.firma = dto.firma ?? "";
                this.reportepredet = dto.reportepredet ?? "";
                this.rutaguardararchivo = dto.rutaguardararchivo ?? "";
                this.codformulario = dto.codformulario ?? "";
                this.html = dto.html;
            }
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator
                .CorreoFormularioDetalle
                .CantReg(codempresa)
                .GetAwaiter()
                .GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            var list = ServiceLocator
                .CorreoFormularioDetalle
                .ObtenerTodos(codempresa)
                .GetAwaiter()
                .GetResult();

            // The column layout and positional row fill match ObtenerTodosAsync; keep the two in
            // step.
            var tbl = new DataTable();
            tbl.Columns.AddDedup("asunto", typeof(string));
            tbl.Columns.AddDedup("cc", typeof(string));
            tbl.Columns.AddDedup("detalle", typeof(string));
            tbl.Columns.AddDedup("firma", typeof(string));
            tbl.Columns.AddDedup("reportepredet", typeof(string));
            tbl.Columns.AddDedup("rutaguardararchivo", typeof(string));
            tbl.Columns.AddDedup("codformulario", typeof(string));
            tbl.Columns.AddDedup("codempresa", typeof(int));
            tbl.Columns.AddDedup("html", typeof(int));

            if (list != null)
            {
                foreach (var dto in list)
                {
                    tbl.Rows.Add(
                        dto.asunto ?? "",
                        dto.cc ?? "",
                        dto.detalle ?? "",
                        dto.firma ?? "",
                        dto.reportepredet ?? "",
                        dto.rutaguardararchivo ?? "",
                        dto.codformulario ?? "",
                        dto.codempresa,
                        dto.html
                    );
                }
            }

            return tbl;
        }
        public bool ExisteReg(string codformulario, int codempresa)
        {
            return ServiceLocator
                .CorreoFormularioDetalle
                .ExisteReg(codformulario, codempresa)
                .GetAwaiter()
                .GetResult();
        }

        public void Agregar()
        {
            ServiceLocator
                .CorreoFormularioDetalle
                .Agregar(BuildDto())
                .GetAwaiter()
                .GetResult();
        }

        public void Modificar()
        {
            ServiceLocator
                .CorreoFormularioDetalle
                .Modificar(BuildDto())
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Every property is copied as it is, without the null-to-empty replacement used when
        /// reading, so a property set to null is sent as null.
        /// </summary>
        private CorreoFormularioDetalleAgregarDto BuildDto() =>
            new CorreoFormularioDetalleAgregarDto
            {
                asunto = this.asunto,
                cc = this.cc,
                detalle = this.detalle,
                firma = this.firma,
                reportepredet = this.reportepredet,
                rutaguardararchivo = this.rutaguardararchivo,
                codformulario = this.codformulario,
                codempresa = this.codempresa,
                html = this.html
            };
        
    }

}
