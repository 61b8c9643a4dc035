using System;
using System.Data.SqlClient;
using System.Globalization;

namespace Entidades.Client
{
    /// <summary>
    /// Resultado de traer los catalogos por la fachada, con el origen del
    /// acceso y sus tiempos.
    /// </summary>
    public sealed class MovimientoBancoCatalogosResultado
    {
        internal MovimientoBancoCatalogosResultado(
            MovimientoBancoCatalogosTablas tablas,
            MovimientoBancoCatalogosOrigen origen,
            double httpMs,
            double materializacionMs,
            double copiaMs,
            int peticiones,
            int reintentos,
            DateTime venceUtc,
            string medicionServidor1,
            string medicionServidor2)
        {
            Tablas = tablas;
            Origen = origen;
            HttpMs = httpMs;
            MaterializacionMs = materializacionMs;
            CopiaMs = copiaMs;
            Peticiones = peticiones;
            Reintentos = reintentos;
            VenceUtc = venceUtc;
            MedicionServidorGrupo1 = medicionServidor1 ?? "";
            MedicionServidorGrupo2 = medicionServidor2 ?? "";
        }

        public MovimientoBancoCatalogosTablas Tablas { get; }

        /// <summary>
        /// Origen del acceso a los catalogos.
        /// </summary>
        public MovimientoBancoCatalogosOrigen Origen { get; }

        /// <summary>Tiempo HTTP: espera, servidor y red.</summary>
        public double HttpMs { get; }

        /// <summary>Materializacion de las tablas.</summary>
        public double MaterializacionMs { get; }

        /// <summary>Copia hasta la cache de sesion.</summary>
        public double CopiaMs { get; }

        public int Peticiones { get; }
        public int Reintentos { get; }
        public DateTime VenceUtc { get; }

        /// <summary>
        /// Cabeceras de medicion de los dos grupos por separado (vacias si
        /// no llegaron).
        /// </summary>
        public string MedicionServidorGrupo1 { get; }

        /// <summary>Ver <see cref="MedicionServidorGrupo1"/>.</summary>
        public string MedicionServidorGrupo2 { get; }
    }

    /// <summary>
    /// Identidad del dataset de catalogos de la pantalla. Dos claves iguales
    /// por valor comparten el mismo resultado; con algun campo distinto lo
    /// reciben por separado.
    /// </summary>
    public sealed class MovimientoBancoCatalogosClave : IEquatable<MovimientoBancoCatalogosClave>
    {
        public MovimientoBancoCatalogosClave(
            string servidor,
            string baseAlias,
            int codempresa,
            string usuario,
            int codempresaSesion,
            bool permiteGlobal,
            long generacionSesion)
        {
            Servidor = (servidor ?? "").Trim().TrimEnd('/').ToLowerInvariant();
            BaseAlias = (baseAlias ?? "").Trim().ToUpperInvariant();
            CodEmpresa = codempresa;
            Usuario = (usuario ?? "").Trim().ToUpperInvariant();
            CodEmpresaSesion = codempresaSesion;
            PermiteGlobal = permiteGlobal;
            GeneracionSesion = generacionSesion;
        }

        public string Servidor { get; }
        public string BaseAlias { get; }
        public int CodEmpresa { get; }
        public string Usuario { get; }
        public int CodEmpresaSesion { get; }
        public bool PermiteGlobal { get; }
        public long GeneracionSesion { get; }

        /// <summary>
        /// Construye la clave desde la sesion activa de esta instancia:
        /// servidor, base de datos (alias) y generacion de sesion. El
        /// llamador aporta los campos que son de su pantalla.
        /// </summary>
        public static MovimientoBancoCatalogosClave DeSesionActual(int codempresa, string usuario)
        {
            HttpFactory.ContextoSesionParaCache(out string baseAlias, out int codempresaSesion,
                out bool permiteGlobal, out long generacion);
            return new MovimientoBancoCatalogosClave(
                HttpFactory.BaseUrl, baseAlias, codempresa, usuario,
                codempresaSesion, permiteGlobal, generacion);
        }

        public bool Equals(MovimientoBancoCatalogosClave o)
            => o != null
               && Servidor == o.Servidor
               && BaseAlias == o.BaseAlias
               && CodEmpresa == o.CodEmpresa
               && Usuario == o.Usuario
               && CodEmpresaSesion == o.CodEmpresaSesion
               && PermiteGlobal == o.PermiteGlobal
               && GeneracionSesion == o.GeneracionSesion;

        public override bool Equals(object obj) => Equals(obj as MovimientoBancoCatalogosClave);

        public override int GetHashCode()
        {
            unchecked
            {
                int h = 17;
                h = h * 31 + Servidor.GetHashCode();
                h = h * 31 + BaseAlias.GetHashCode();
                h = h * 31 + CodEmpresa;
                h = h * 31 + Usuario.GetHashCode();
                h = h * 31 + CodEmpresaSesion;
                h = h * 31 + (PermiteGlobal ? 1 : 0);
                h = h * 31 + GeneracionSesion.GetHashCode();
                return h;
            }
        }

        public override string ToString()
            => string.Format(CultureInfo.InvariantCulture,
                "empresa={0};gen={1}", CodEmpresa, GeneracionSesion);
    }
}
