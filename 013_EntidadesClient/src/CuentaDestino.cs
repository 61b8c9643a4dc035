/*
 * Holds an origin account and a destination account keyed by country code and company, and cleans
 * its string properties on assignment. Reads and writes are passed to ServiceLocator.CuentaDestino
 * in both async and blocking forms. List results become a four-column DataTable through ListaToDt,
 * and each write sends a DTO built from the current properties by BuildDto. Upsert picks between
 * update and insert by first asking the service whether a record exists for the country code and
 * company.
 */
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CuentaDestino
    {
        /// <summary>
        /// The backing fields start empty, so the getters never return null even before any setter
        /// runs.
        /// </summary>
        private string _codpais = "";
        private string _cuentaDestino = "";
        private string _cuentaOrigen = "";

        public CuentaDestino() { }

        //MARK: Async methods - Direct client usage

        public async Task<System.Data.DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.CuentaDestino.ObtenerTodos(codempresa).ConfigureAwait(false);
            return ListaToDt(lista);
        }

        public async Task<System.Data.DataTable> ObtenerPorPaisAsync(string codpais, int codempresa)
        {
            var lista = await ServiceLocator.CuentaDestino.ObtenerPorPais(codpais, codempresa).ConfigureAwait(false);
            return ListaToDt(lista);
        }

        public async Task<bool> ExisteAsync(string codpais, int codempresa)
        {
            return await ServiceLocator.CuentaDestino.Existe(codpais, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes go through BuildDto, so the service receives the trimmed, uppercased property
        /// values.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.CuentaDestino.Agregar(BuildDto()).ConfigureAwait(false);
        }
        public async Task ActualizarAsync()
        {
            await ServiceLocator.CuentaDestino.Actualizar(BuildDto()).ConfigureAwait(false);
        }
        public async Task EliminarAsync(string codpais, int codempresa)
        {
            await ServiceLocator.CuentaDestino.Eliminar(codpais, codempresa).ConfigureAwait(false);
        }
        public async Task EliminarTodosAsync(int codempresa)
        {
            await ServiceLocator.CuentaDestino.EliminarTodos(codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Passes the caller's input DTO through unchanged, without reading the instance's
        /// properties.
        /// </summary>
        public async Task<Entidades.Contracts.Dtos.CuentaDestinoGuardarAtomicoResultDto> GuardarAtomicoAsync(Entidades.Contracts.Dtos.CuentaDestinoGuardarAtomicoInputDto input)
        {
            return await ServiceLocator.CuentaDestino.GuardarAtomico(input).ConfigureAwait(false);
        }

        //MARK: Properties
        public string codpais
        {
            get => _codpais;
            set
            {
                // Null becomes empty, then surrounding whitespace is removed and letters are
                // uppercased. For example, " ar " is stored as "AR". ToUpper uses the current
                // culture.
                _codpais = (value ?? "").Trim().ToUpper();
            }
        }
        public string cuentaDestino
        {
            get => _cuentaDestino;
            // Trimmed but keeps its case, unlike codpais.
            set { _cuentaDestino = (value ?? "").Trim(); }
        }
        public string cuentaOrigen
        {
            get => _cuentaOrigen;
            set { _cuentaOrigen = (value ?? "").Trim(); }
        }
        public int codempresa { get; set; }

        //MARK: Wrappers API
        public System.Data.DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.CuentaDestino.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            return ListaToDt(lista);
        }

        public System.Data.DataTable ObtenerPorPais(string codpais, int codempresa)
        {
            var lista = ServiceLocator.CuentaDestino.ObtenerPorPais(codpais, codempresa).GetAwaiter().GetResult();
            return ListaToDt(lista);
        }

        public bool Existe(string codpais, int codempresa)
        {
            return ServiceLocator.CuentaDestino.Existe(codpais, codempresa).GetAwaiter().GetResult();
        }

        public void Agregar()
        {
            ServiceLocator.CuentaDestino.Agregar(BuildDto()).GetAwaiter().GetResult();
        }

        public void Actualizar()
        {
            ServiceLocator.CuentaDestino.Actualizar(BuildDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Makes two round trips: the existence check by codpais and codempresa, then either
        /// Actualizar or Agregar with the full DTO.
        /// </summary>
        public void Upsert()
        {
            if (Existe(codpais, codempresa))
                Actualizar();
            else
                Agregar();
        }

        public void Eliminar(string codpais, int codempresa)
        {
            ServiceLocator.CuentaDestino.Eliminar(codpais, codempresa).GetAwaiter().GetResult();
        }

        public void EliminarTodos(int codempresa)
        {
            ServiceLocator.CuentaDestino.EliminarTodos(codempresa).GetAwaiter().GetResult();
        }

        public Entidades.Contracts.Dtos.CuentaDestinoGuardarAtomicoResultDto GuardarAtomico(Entidades.Contracts.Dtos.CuentaDestinoGuardarAtomicoInputDto input)
        {
            return ServiceLocator.CuentaDestino.GuardarAtomico(input).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies the already cleaned property values, so no further trimming is needed here.
        /// </summary>
        private Entidades.Contracts.Dtos.CuentaDestinoDto BuildDto()
        {
            return new Entidades.Contracts.Dtos.CuentaDestinoDto
            {
                codpais = codpais,
                cuentaDestino = cuentaDestino,
                cuentaOrigen = cuentaOrigen,
                codempresa = codempresa
            };
        }

        /// <summary>
        /// Four columns: three strings that default to empty, plus codempresa as int. A null list
        /// returns the table with its columns and no rows.
        /// </summary>
        private static System.Data.DataTable ListaToDt(
            System.Collections.Generic.List<Entidades.Contracts.Dtos.CuentaDestinoDto> lista)
        {
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("codpais", typeof(string));
            dt.Columns.AddDedup("cuentaDestino", typeof(string));
            dt.Columns.AddDedup("cuentaOrigen", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));

            if (lista != null)
                foreach (var item in lista)
                    dt.Rows.Add(
                        item.codpais ?? "",
                        item.cuentaDestino ?? "",
                        item.cuentaOrigen ?? "",
                        item.codempresa);
            return dt;
        }
    }
}
