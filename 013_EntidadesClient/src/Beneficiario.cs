/*
 * Client-side beneficiary entity scoped by company, which holds code, name, address, phone, ruc,
 * aux and codempresa. Reads call ServiceLocator.Beneficiario and block with
 * GetAwaiter().GetResult(), then reshape the DTO lists into DataTables whose column layouts the
 * awaitable versions repeat. Loading goes through CopyFrom, either in the blocking constructor or
 * in CreateAsync, and both skip the call for a blank code or a company of zero or less. Agregar
 * and Modificar send the current properties through ToWriteDto, while Eliminar takes its key from
 * its arguments.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public partial class Beneficiario
    {


        public Beneficiario()
        {
        }
        /// <summary>
        /// Text fields start as "" and _codempresa as 0, which is what an instance keeps when no
        /// lookup ran or nothing was found.
        /// </summary>
        int _codempresa;
        string _codbeneficiario = "";
        string _nombre = "";
        string _direccion = "";
        string _tlf = "";
        string _ruc = "";
        string _aux = "";
        public string codbeneficiario { get => _codbeneficiario; set => _codbeneficiario = value; }
        public string nombre { get => _nombre; set => _nombre = value; }
        public string direccion { get => _direccion; set => _direccion = value; }
        public string tlf { get => _tlf; set => _tlf = value; }
        public string ruc { get => _ruc; set => _ruc = value; }
        public string aux { get => _aux; set => _aux = value; }
        public int codempresa { get => _codempresa; set => _codempresa = value; }

        public Beneficiario(string  codbeneficiario , int  codempresa )
        {
            // The guard skips the service call for a blank code or a company of zero or less:
            // ("B1", 0) makes no request and leaves codempresa at 0, not at the value passed.
            if (string.IsNullOrWhiteSpace(codbeneficiario) || codempresa <= 0) return;
            // Blocks until the service answers; a null result leaves the defaults, and an
            // exception from the service comes out of the constructor unwrapped.
            BeneficiarioDto? dto = ServiceLocator.Beneficiario.Top1(codbeneficiario, codempresa).GetAwaiter().GetResult();
            if (dto != null) CopyFrom(dto);
        }

        // ============ Métodos síncronos (wrappers sync-over-async) ============

        public DataTable ObtenerTodos(int codempresa)
        {
            // Seven columns in fixed order, with nulls turned into "". ObtenerTodosAsync and
            // Buscar use the same layout, so a caller can switch between them.
            var lista = ServiceLocator.Beneficiario.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbeneficiario", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("direccion", typeof(string));
            tabla.Columns.AddDedup("tlf", typeof(string));
            tabla.Columns.AddDedup("ruc", typeof(string));
            tabla.Columns.AddDedup("aux", typeof(string));
            tabla.Columns.AddDedup("descripcionbeneficiario", typeof(string));
            if (lista != null)
            {
                foreach (BeneficiarioDto row in lista)
                {
                    tabla.Rows.Add(
                        row.codbeneficiario ?? "",
                        row.nombre ?? "",
                        row.direccion ?? "",
                        row.tlf ?? "",
                        row.ruc ?? "",
                        row.aux ?? "",
                        row.descripcionbeneficiario ?? "");
                }
            }
            return tabla;
        }


        /// <summary>
        /// Indica si el beneficiario existe; en UI usar siempre el método asíncrono.
        /// </summary>
        public bool ExisteReg(string codbeneficiario, int codempresa)
        {
            // Passes the arguments straight to the service and blocks until it answers.
            return ServiceLocator.Beneficiario.ExisteReg(codbeneficiario, codempresa).GetAwaiter().GetResult();
        }



        /// <summary>
        /// Búsqueda por término; en UI usar siempre la variante asíncrona: el método síncrono bloquea
        /// el hilo de interfaz (GetAwaiter().GetResult()).
        /// </summary>
        public DataTable Buscar(int codempresa, string termino)
        {
            // Both arguments travel in one input DTO, and the termino text is sent as given.
            var lista = ServiceLocator.Beneficiario.Buscar(
                new BeneficiarioBuscarInputDto { codempresa = codempresa, termino = termino }).GetAwaiter().GetResult();
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbeneficiario", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("direccion", typeof(string));
            tabla.Columns.AddDedup("tlf", typeof(string));
            tabla.Columns.AddDedup("ruc", typeof(string));
            tabla.Columns.AddDedup("aux", typeof(string));
            tabla.Columns.AddDedup("descripcionbeneficiario", typeof(string));
            foreach (BeneficiarioBuscarDto row in lista)
            {
                tabla.Rows.Add(
                    row.codbeneficiario ?? "",
                    row.nombre ?? "",
                    row.direccion ?? "",
                    row.tlf ?? "",
                    row.ruc ?? "",
                    row.aux ?? "",
                    row.descripcionbeneficiario ?? "");
            }
            // Marks every row Unchanged, so the table starts with no pending changes, the same as
            // in BuscarAsync.
            tabla.AcceptChanges();
            return tabla;
        }

        public DataTable ObtenerTodosNombre(string nombre, int codempresa)
        {
            // The name filter and company are passed as given; the result keeps only code, name
            // and ruc.
            var lista = ServiceLocator.Beneficiario.ObtenerTodosNombre(nombre, codempresa).GetAwaiter().GetResult();
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("codbeneficiario", typeof(string));
            tabla.Columns.AddDedup("nombre", typeof(string));
            tabla.Columns.AddDedup("ruc", typeof(string));
            if (lista != null)
            {
                foreach (BeneficiarioNombreDto row in lista)
                {
                    tabla.Rows.Add(
                        row.codbeneficiario ?? "",
                        row.nombre ?? "",
                        row.ruc ?? "");
                }
            }
            return tabla;
        }



        /// <summary>
        /// Lista de clientes y proveedores. Obsoleto: cargaba TODOS los clientes y proveedores.
        /// </summary>
        [Obsolete("Lista completa de proveedores: usar AplicacionContable.Utilidades.BuscadorTercero." +
            "Proveedores/Terceros o BusquedaTercerosApiClient (busqueda en el servidor).", true)]
        public DataTable ObtenerTercerosClienteProveedores(int codempresa)
        {
            // Any direct call to this method is a compile error because Obsolete is set with true;
            // its capitalized Nombre, RUC and Tipo columns differ from the other layouts in this
            // class.
            var lista = ServiceLocator.Beneficiario.ObtenerTercerosClienteProveedores(codempresa).GetAwaiter().GetResult();
            DataTable tabla = new DataTable();
            tabla.Columns.AddDedup("Nombre", typeof(string));
            tabla.Columns.AddDedup("RUC", typeof(string));
            tabla.Columns.AddDedup("Tipo", typeof(string));
            if (lista != null)
            {
                foreach (BeneficiarioTerceroDto row in lista)
                {
                    tabla.Rows.Add(
                        row.Nombre ?? "",
                        row.RUC ?? "",
                        row.Tipo ?? "");
                }
            }
            return tabla;
        }

        /// <summary>
        /// Same guard and fill steps as the blocking constructor, but awaited; it writes into the
        /// instance that CreateAsync has just made.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codbeneficiario, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codbeneficiario) || codempresa <= 0) return;
            BeneficiarioDto? dto = await ServiceLocator.Beneficiario.Top1(codbeneficiario, codempresa).ConfigureAwait(false);
            if (dto != null) CopyFrom(dto);
        }

        /// <summary>Constructor asíncrono: no bloquea el hilo de interfaz.</summary>
        public static async Task<Beneficiario> CreateAsync(string codbeneficiario, int codempresa)
        {
            // The instance exists before the lookup, so with a blank code, a company of zero or
            // less, or no match, it comes back with default values and no exception.
            Beneficiario instance = new Beneficiario();
            await instance.InitializeFromApiAsync1(codbeneficiario, codempresa).ConfigureAwait(false);
            return instance;
        }
/// <summary>
/// Overwrites every field, codempresa included, so after a lookup the company comes from the DTO
/// rather than the constructor argument; a null text becomes "".
/// </summary>
private void CopyFrom(BeneficiarioDto d)
        {
            codbeneficiario = d.codbeneficiario ?? "";
            nombre = d.nombre ?? "";
            direccion = d.direccion ?? "";
            tlf = d.tlf ?? "";
            ruc = d.ruc ?? "";
            aux = d.aux ?? "";
            codempresa = d.codempresa;
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.Beneficiario.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>Las propiedades forman el DTO de escritura.</summary>
        public void Agregar()
        {
            // Sends the current properties through ToWriteDto, so fill them, codempresa included,
            // before calling.
            ServiceLocator.Beneficiario.Agregar(ToWriteDto()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.Beneficiario.Modificar(ToWriteDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses the arguments as the key; the instance's own fields are not read or changed.
        /// </summary>
        public void Eliminar(string codbeneficiario, int codempresa)
        {
            ServiceLocator.Beneficiario.Eliminar(codbeneficiario, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Null text properties become "" so the write DTO carries no null text; codempresa is
        /// copied as is, 0 included.
        /// </summary>
        private BeneficiarioWriteDto ToWriteDto() => new BeneficiarioWriteDto
        {
            codbeneficiario = codbeneficiario ?? "",
            nombre = nombre ?? "",
            direccion = direccion ?? "",
            tlf = tlf ?? "",
            ruc = ruc ?? "",
            aux = aux ?? "",
            codempresa = codempresa
        };

    }
}
