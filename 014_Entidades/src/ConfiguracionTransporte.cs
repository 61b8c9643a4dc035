/*
 * Reads and saves the transport settings of a company and of one of its branches, which are kept
 * in two tables. The constructor loads the company row and then, if a branch code is given, the
 * branch row. Any value whose row is absent keeps its default of false or 0. GuardarEmpresa and
 * GuardarSucursal are static upserts: each updates the row, or inserts it when none exists, inside
 * one transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    public class ConfiguracionTransporte
    {
        /// <summary>
        /// These are the allowed values of TipoEmpresaTransporte, and GuardarEmpresa rejects
        /// anything outside 0 to 2.
        /// </summary>
        public const int NoAplica = 0;
        public const int Operadora = 1;
        public const int Socio = 2;
        /// <summary>
        /// This is true only when the company row was found; without it, a TipoEmpresaTransporte of
        /// 0 cannot be told apart from a stored NoAplica.
        /// </summary>
        public bool ExisteConfiguracionEmpresa { get; private set; }
        public int TipoEmpresaTransporte { get; private set; }
        public bool PermiteDesactivarCodigoPorSucursal { get; private set; }
        public bool PermiteDesactivarCodigoTransporteSucursal { get; private set; }

        public ConfiguracionTransporte(int codempresa, string codsucursal)
        {
            // A non-positive company code skips both queries, so every property keeps its default.
            if (codempresa <= 0) return;
            DBDatos d = new DBDatos();
            DataRow rec = d.RegistroTabla("SELECT tipoEmpresaTransporte, permiteDesactivarCodigoPorSucursal FROM dbo.EmpresaConfiguracionTransporte WHERE codempresa=" + codempresa);
            if (rec != null)
            {
                ExisteConfiguracionEmpresa = true;
                TipoEmpresaTransporte = Convert.ToInt32(rec["tipoEmpresaTransporte"]);
                PermiteDesactivarCodigoPorSucursal = Convert.ToBoolean(rec["permiteDesactivarCodigoPorSucursal"]);
            }

            // The branch lookup runs even when the company row is missing; a null or blank code
            // stops here and leaves the branch flag false.
            codsucursal = (codsucursal ?? "").Trim();
            if (codsucursal == "") return;

            // Each single quote is doubled so the code stays inside the SQL string literal; for
            // example A'B is sent as 'A''B'.
            codsucursal = codsucursal.Replace("'", "''");
            DataRow recSucursal = d.RegistroTabla("SELECT permiteDesactivarCodigoTransporte FROM dbo.SucursalConfiguracionTransporte WHERE codempresa=" + codempresa +
                " AND codsucursal='" + codsucursal + "'");
            if (recSucursal != null)
            {
                PermiteDesactivarCodigoTransporteSucursal = Convert.ToBoolean(recSucursal["permiteDesactivarCodigoTransporte"]);
            }
        }

        public static void GuardarEmpresa(int codempresa, int tipoEmpresaTransporte, bool permiteDesactivarCodigoPorSucursal)
        {
            if (codempresa <= 0) throw new ArgumentOutOfRangeException("codempresa");
            // This check runs before any database work, so a tipo of 3 throws without any SQL
            // being sent; values 0 to 2 also fit the TinyInt parameter.
            if (tipoEmpresaTransporte < NoAplica || tipoEmpresaTransporte > Socio) throw new ArgumentOutOfRangeException("tipoEmpresaTransporte");

            DBDatos d = new DBDatos();
            // UPDLOCK with HOLDLOCK keeps the key range locked between the UPDATE and the INSERT,
            // so two concurrent calls cannot both see zero rows and both insert. XACT_ABORT and
            // the CATCH block roll back any open transaction and rethrow the error to the caller.
            d.EjecutarSqlParametrizado(
                "SET XACT_ABORT ON; BEGIN TRY BEGIN TRANSACTION; " +
                "UPDATE dbo.EmpresaConfiguracionTransporte WITH (UPDLOCK, HOLDLOCK) " +
                "SET tipoEmpresaTransporte=@tipo, permiteDesactivarCodigoPorSucursal=@permite WHERE codempresa=@codempresa; " +
                "IF @@ROWCOUNT=0 INSERT INTO dbo.EmpresaConfiguracionTransporte (codempresa,tipoEmpresaTransporte,permiteDesactivarCodigoPorSucursal) VALUES(@codempresa,@tipo,@permite); " +
                "COMMIT TRANSACTION; END TRY BEGIN CATCH IF XACT_STATE()<>0 ROLLBACK TRANSACTION; THROW; END CATCH;",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@tipo", SqlDbType.TinyInt) { Value = tipoEmpresaTransporte },
                new SqlParameter("@permite", SqlDbType.Bit) { Value = permiteDesactivarCodigoPorSucursal });
        }

        public static void GuardarSucursal(int codempresa, string codsucursal, bool permiteDesactivarCodigoTransporte)
        {
            if (codempresa <= 0) throw new ArgumentOutOfRangeException("codempresa");
            codsucursal = (codsucursal ?? "").Trim();
            // The code is trimmed first, so a code made only of whitespace is rejected as empty.
            if (codsucursal == "") throw new ArgumentException("La sucursal es obligatoria.", "codsucursal");

            DBDatos d = new DBDatos();
            d.EjecutarSqlParametrizado(
                "SET XACT_ABORT ON; BEGIN TRY BEGIN TRANSACTION; " +
                "UPDATE dbo.SucursalConfiguracionTransporte WITH (UPDLOCK, HOLDLOCK) " +
                "SET permiteDesactivarCodigoTransporte=@permite WHERE codempresa=@codempresa AND codsucursal=@codsucursal; " +
                "IF @@ROWCOUNT=0 INSERT INTO dbo.SucursalConfiguracionTransporte (codempresa,codsucursal,permiteDesactivarCodigoTransporte) VALUES(@codempresa,@codsucursal,@permite); " +
                "COMMIT TRANSACTION; END TRY BEGIN CATCH IF XACT_STATE()<>0 ROLLBACK TRANSACTION; THROW; END CATCH;",
                new SqlParameter("@codempresa", SqlDbType.Int) { Value = codempresa },
                new SqlParameter("@codsucursal", SqlDbType.VarChar, 3) { Value = codsucursal },
                new SqlParameter("@permite", SqlDbType.Bit) { Value = permiteDesactivarCodigoTransporte });
        }
    }
}
