/*
 * Client-side entity holding an article's qualities: six string codes, four integer codes, the
 * article code and the company. Loading uses ServiceLocator.ArticuloCualidades.Top1, either
 * awaited in CreateAsync or blocked on in the two-argument constructor. Saving sends ToDto()
 * through Agregar or Modificar, in sync or async form. When nothing is found, both load paths keep
 * the requested codarticulo and codempresa, so the instance can then be inserted with Agregar for
 * that key.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// ArticuloCualidades.cs
    /// </summary>
    public class ArticuloCualidades
    {
        /// <summary>
        /// Both async writes build the DTO from the properties at call time, so changes made after
        /// loading are what get sent.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.ArticuloCualidades.Agregar(ToDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.ArticuloCualidades.Modificar(ToDto()).ConfigureAwait(false);

        // ==================== API FABRICANTE ====================

        private async Task InitializeFromApiAsync1(string codarticulo, int codempresa)
        {
            var dto = await ServiceLocator.ArticuloCualidades.Top1(codarticulo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                codcualidad1 = dto.codcualidad1 ?? "";
                codcualidad2 = dto.codcualidad2 ?? "";
                codcualidad3 = dto.codcualidad3 ?? "";
                codcualidad4 = dto.codcualidad4 ?? "";
                codcualidad5 = dto.codcualidad5 ?? "";
                codcualidad6 = dto.codcualidad6 ?? "";
                // The integer codes are copied as they are; they have no null fallback.
                codcualidad7 = dto.codcualidad7;
                codcualidad8 = dto.codcualidad8;
                codcualidad9 = dto.codcualidad9;
                codcualidad10 = dto.codcualidad10;
                this.codempresa = dto.codempresa;
            }
            else
            {
                // No record was found, so the instance keeps its empty strings and zero codes but
                // takes the requested key. A null codarticulo is stored as empty.
                this.codarticulo = codarticulo ?? "";
                this.codempresa = codempresa;
            }
        }

        public static async Task<ArticuloCualidades> CreateAsync(string codarticulo, int codempresa)
        {
            // new ArticuloCualidades() runs the parameterless constructor, so the string codes
            // start empty before loading.
            var instance = new ArticuloCualidades();
            await instance.InitializeFromApiAsync1(codarticulo, codempresa).ConfigureAwait(false);
            return instance;
        }

        public string codarticulo { get; set; }
        public string codcualidad1 { get; set; }
        public string codcualidad2 { get; set; }
        public string codcualidad3 { get; set; }
        public string codcualidad4 { get; set; }
        public string codcualidad5 { get; set; }
        public string codcualidad6 { get; set; }
        public int codcualidad7 { get; set; }
        public int codcualidad8 { get; set; }
        public int codcualidad9 { get; set; }
        public int codcualidad10 { get; set; }
        public int codempresa { get; set; }

        /// <summary>Instancia cualidades de artículo vacías</summary>
        public ArticuloCualidades()
        {
            // The strings start empty rather than null, and the integer codes default to 0.
            codarticulo = "";
            codcualidad1 = "";
            codcualidad2 = "";
            codcualidad3 = "";
            codcualidad4 = "";
            codcualidad5 = "";
            codcualidad6 = "";
        }

        /// <summary>
        /// Carga cualidades del artículo en esta instancia.
        /// </summary>
        public ArticuloCualidades(string codarticulo, int codempresa)
            : this()
        {
            // this() has already run, so on a null DTO the six string codes stay empty rather than
            // null. The call blocks until Top1 completes.
            var dto = ServiceLocator.ArticuloCualidades.Top1(codarticulo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codarticulo = dto.codarticulo ?? "";
                codcualidad1 = dto.codcualidad1 ?? "";
                codcualidad2 = dto.codcualidad2 ?? "";
                codcualidad3 = dto.codcualidad3 ?? "";
                codcualidad4 = dto.codcualidad4 ?? "";
                codcualidad5 = dto.codcualidad5 ?? "";
                codcualidad6 = dto.codcualidad6 ?? "";
                codcualidad7 = dto.codcualidad7;
                codcualidad8 = dto.codcualidad8;
                codcualidad9 = dto.codcualidad9;
                codcualidad10 = dto.codcualidad10;
                this.codempresa = dto.codempresa;
            }
            else
            {
                this.codarticulo = codarticulo ?? "";
                this.codempresa = codempresa;
            }
        }

        /// <summary>
        /// Agrega registro de cualidades del artículo.
        /// </summary>
        public void Agregar()
        {
            // Blocks until the service finishes, and rethrows any exception without wrapping it.
            ServiceLocator.ArticuloCualidades.Agregar(ToDto()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Modifica registro de cualidades del artículo.
        /// </summary>
        public void Modificar()
        {
            ServiceLocator.ArticuloCualidades.Modificar(ToDto()).GetAwaiter().GetResult();
        }

        private ArticuloCualidadesDto ToDto()
        {
            // The public setters allow null, so every string is turned into empty here. Agregar
            // and Modificar both send the DTO built by this method.
            return new ArticuloCualidadesDto
            {
                codarticulo = codarticulo ?? "",
                codcualidad1 = codcualidad1 ?? "",
                codcualidad2 = codcualidad2 ?? "",
                codcualidad3 = codcualidad3 ?? "",
                codcualidad4 = codcualidad4 ?? "",
                codcualidad5 = codcualidad5 ?? "",
                codcualidad6 = codcualidad6 ?? "",
                codcualidad7 = codcualidad7,
                codcualidad8 = codcualidad8,
                codcualidad9 = codcualidad9,
                codcualidad10 = codcualidad10,
                codempresa = codempresa
            };
        }
    }
}
