/*
 * Brings the billing schema up to date on the configured database and returns the problems found
 * as text. Asegurar opens one connection and installs the schema procedure only when it is absent,
 * first as an empty stub and then with its full body. It runs that procedure and keeps its ERROR
 * rows, then passes the same connection and error list to CrearSpSiFalta, which installs the
 * article search procedure the same way. Both procedure bodies reach the server only when the
 * procedure does not exist yet, so editing these strings changes nothing on a database that
 * already has them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBAccess;

namespace Entidades
{
    // Aseguramiento del esquema de Facturacion: se corre dbo.spLegacyAsegurarEsquemaFacturacion,
    // que crea la columna cajachica y las demas columnas que falten y, si falta, el
    // esqueleto de transporte y sus dos tablas.
    public static class EsquemaFacturacion
    {
        // 1) Garantiza que el SP exista (placeholder vacio) ANTES del ALTER de abajo. Debe
        //    ir en una batch propia.
        private const string CrearStub =
            "IF OBJECT_ID('dbo.spLegacyAsegurarEsquemaFacturacion','P') IS NULL " +
            "EXEC ('CREATE PROCEDURE dbo.spLegacyAsegurarEsquemaFacturacion AS RETURN 0;');";

        // 2) Definicion real (ALTER). Cada bloque tolera columna/tabla/constraint ya
        //    existente. El SELECT final devuelve (objeto, accion, detalle).
        private const string AlterSp =
"\n" +
"ALTER PROCEDURE dbo.spLegacyAsegurarEsquemaFacturacion\n" +
"AS\n" +
"BEGIN\n" +
"    SET NOCOUNT ON;\n" +
"\n" +
"    DECLARE @r TABLE (objeto varchar(200), accion varchar(20), detalle nvarchar(2000));\n" +
"    DECLARE @lock int;\n" +
"\n" +
"    EXEC @lock = sp_getapplock @Resource = 'spLegacyAsegurarEsquemaFacturacion',\n" +
"                               @LockMode = 'Exclusive', @LockOwner = 'Session',\n" +
"                               @LockTimeout = 30000;\n" +
"\n" +
"    DECLARE @tareas TABLE (orden int, objeto varchar(200), existe bit, ddl nvarchar(max));\n" +
"\n" +
"    INSERT @tareas (orden, objeto, existe, ddl)\n" +
"    SELECT orden, objeto, existe, ddl FROM (VALUES\n" +
"     (10, 'Caja.cajachica',\n" +
"      CASE WHEN COL_LENGTH('dbo.Caja','cajachica') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Caja ADD cajachica int NOT NULL CONSTRAINT DF_Caja_cajachica DEFAULT ((0));')\n" +
"    ,(20, 'DetalleFactura.precio2',\n" +
"      CASE WHEN COL_LENGTH('dbo.DetalleFactura','precio2') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.DetalleFactura ADD precio2 decimal(18,4) NOT NULL CONSTRAINT DF_detallefactura_precio2 DEFAULT ((0));')\n" +
"    ,(21, 'DetalleFactura.total2',\n" +
"      CASE WHEN COL_LENGTH('dbo.DetalleFactura','total2') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.DetalleFactura ADD total2 decimal(18,4) NOT NULL CONSTRAINT DF_detallefactura_total2 DEFAULT ((0));')\n" +
"    ,(30, 'Serie.formatoFactura',\n" +
"      CASE WHEN COL_LENGTH('dbo.Serie','formatoFactura') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Serie ADD formatoFactura int NOT NULL CONSTRAINT DF_Serie_formatoFactura DEFAULT ((0));')\n" +
"    ,(31, 'Serie.copiasFactura',\n" +
"      CASE WHEN COL_LENGTH('dbo.Serie','copiasFactura') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Serie ADD copiasFactura int NOT NULL CONSTRAINT DF_Serie_copiasFactura DEFAULT ((1));')\n" +
"    ,(32, 'Serie.CK_Serie_copiasFactura',\n" +
"      CASE WHEN OBJECT_ID('dbo.CK_Serie_copiasFactura','C') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Serie ADD CONSTRAINT CK_Serie_copiasFactura CHECK ([copiasFactura]>=(1) AND [copiasFactura]<=(3));')\n" +
"    ,(40, 'Factura_info_adicional.placa',\n" +
"      CASE WHEN COL_LENGTH('dbo.Factura_info_adicional','placa') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Factura_info_adicional ADD placa varchar(10) NOT NULL CONSTRAINT DF_Factura_info_adicional_placa DEFAULT ('''');')\n" +
"    ,(41, 'Factura_info_adicional.codauxiliarTransporte',\n" +
"      CASE WHEN COL_LENGTH('dbo.Factura_info_adicional','codauxiliarTransporte') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Factura_info_adicional ADD codauxiliarTransporte int NOT NULL CONSTRAINT DF_Factura_info_adicional_codauxiliarTransporte DEFAULT ((0));')\n" +
"    ,(42, 'Factura_info_adicional.codigoAuxiliarTransporte',\n" +
"      CASE WHEN COL_LENGTH('dbo.Factura_info_adicional','codigoAuxiliarTransporte') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'ALTER TABLE dbo.Factura_info_adicional ADD codigoAuxiliarTransporte varchar(25) NOT NULL CONSTRAINT DF_Factura_info_adicional_codigoAuxiliarTransporte DEFAULT ('''');')\n" +
"    ,(50, 'EmpresaConfiguracionTransporte',\n" +
"      CASE WHEN OBJECT_ID('dbo.EmpresaConfiguracionTransporte','U') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'CREATE TABLE dbo.EmpresaConfiguracionTransporte\n" +
"        (\n" +
"            codempresa int NOT NULL,\n" +
"            tipoEmpresaTransporte tinyint NOT NULL CONSTRAINT DF_EmpresaConfiguracionTransporte_tipo DEFAULT ((0)),\n" +
"            permiteDesactivarCodigoPorSucursal bit NOT NULL CONSTRAINT DF_EmpresaConfiguracionTransporte_permite DEFAULT ((0)),\n" +
"            CONSTRAINT PK_EmpresaConfiguracionTransporte PRIMARY KEY CLUSTERED (codempresa),\n" +
"            CONSTRAINT CK_EmpresaConfiguracionTransporte_tipo CHECK ([tipoEmpresaTransporte]=(2) OR [tipoEmpresaTransporte]=(1) OR [tipoEmpresaTransporte]=(0))\n" +
"        );')\n" +
"    ,(51, 'SucursalConfiguracionTransporte',\n" +
"      CASE WHEN OBJECT_ID('dbo.SucursalConfiguracionTransporte','U') IS NULL THEN 0 ELSE 1 END,\n" +
"      N'CREATE TABLE dbo.SucursalConfiguracionTransporte\n" +
"        (\n" +
"            codempresa int NOT NULL,\n" +
"            codsucursal varchar(3) NOT NULL,\n" +
"            permiteDesactivarCodigoTransporte bit NOT NULL CONSTRAINT DF_SucursalConfiguracionTransporte_permite DEFAULT ((0)),\n" +
"            CONSTRAINT PK_SucursalConfiguracionTransporte PRIMARY KEY CLUSTERED (codempresa, codsucursal)\n" +
"        );')\n" +
"    ) AS v(orden, objeto, existe, ddl);\n" +
"\n" +
"    DECLARE @orden int, @objeto varchar(200), @ddl nvarchar(max);\n" +
"\n" +
"    DECLARE cur CURSOR LOCAL FAST_FORWARD FOR\n" +
"        SELECT orden, objeto, ddl FROM @tareas WHERE existe = 0 ORDER BY orden;\n" +
"    OPEN cur;\n" +
"    FETCH NEXT FROM cur INTO @orden, @objeto, @ddl;\n" +
"    WHILE @@FETCH_STATUS = 0\n" +
"    BEGIN\n" +
"        BEGIN TRY\n" +
"            EXEC sp_executesql @ddl;\n" +
"            INSERT @r VALUES (@objeto, 'CREADO', N'');\n" +
"        END TRY\n" +
"        BEGIN CATCH\n" +
"            INSERT @r VALUES (@objeto, 'ERROR', ERROR_MESSAGE());\n" +
"        END CATCH;\n" +
"        FETCH NEXT FROM cur INTO @orden, @objeto, @ddl;\n" +
"    END;\n" +
"    CLOSE cur;\n" +
"    DEALLOCATE cur;\n" +
"\n" +
"    IF @lock >= 0\n" +
"        EXEC sp_releaseapplock @Resource = 'spLegacyAsegurarEsquemaFacturacion', @LockOwner = 'Session';\n" +
"\n" +
"    SELECT objeto, accion, detalle FROM @r;\n" +
"END";

        // ---------------------------------------------------------------------
        // Definicion del SP de busqueda de articulos. Solo se aplica si el SP
        // todavia no existe.
        // ---------------------------------------------------------------------
        private const string AlterSpArticuloBuscar =
"\n" +
"ALTER PROCEDURE dbo.spArticulo_Buscar\n" +
"    @nombre      varchar(250),\n" +
"    @codempresa  int,\n" +
"    @codalmacen  varchar(6) = NULL\n" +
"AS\n" +
"BEGIN\n" +
"    SET NOCOUNT ON;\n" +
"\n" +
"    DECLARE @patron  varchar(252) = '%' + ISNULL(@nombre, '') + '%';\n" +
"    DECLARE @prefijo varchar(251) =       ISNULL(@nombre, '') + '%';\n" +
"    DECLARE @almacen varchar(6)   = NULLIF(@codalmacen, '');\n" +
"\n" +
"    ;WITH Hits AS (\n" +
"        SELECT codarticulo, prioridad FROM (\n" +
"            SELECT art.codarticulo, 0 AS prioridad\n" +
"              FROM dbo.Articulo art\n" +
"             WHERE art.codigobarra LIKE @prefijo\n" +
"               AND art.codempresa  = @codempresa\n" +
"               AND art.codarticulo <> '_'\n" +
"               AND art.estado NOT IN ('I','X')\n" +
"            UNION ALL\n" +
"            SELECT art.codarticulo, 1 AS prioridad\n" +
"              FROM dbo.Articulo art\n" +
"             WHERE art.codarticulo LIKE @patron\n" +
"               AND art.codempresa  = @codempresa\n" +
"               AND art.codarticulo <> '_'\n" +
"               AND art.estado NOT IN ('I','X')\n" +
"            UNION ALL\n" +
"            SELECT art.codarticulo, 2 AS prioridad\n" +
"              FROM dbo.Articulo art\n" +
"             WHERE art.nombre LIKE @patron\n" +
"               AND art.codempresa  = @codempresa\n" +
"               AND art.codarticulo <> '_'\n" +
"               AND art.estado NOT IN ('I','X')\n" +
"        ) u\n" +
"    ), HitsDedup AS (\n" +
"        SELECT codarticulo, MIN(prioridad) AS prioridad\n" +
"          FROM Hits\n" +
"         GROUP BY codarticulo\n" +
"    )\n" +
"    SELECT TOP 250\n" +
"           art.codarticulo\n" +
"         , art.nombre\n" +
"         , art.codmedida\n" +
"         , art.stockactual\n" +
"         , art.codimp\n" +
"         , 'Marca'           = ISNULL(m.nombre, '')\n" +
"         , 'stockalmacen'    = CASE\n" +
"                                  WHEN @almacen IS NULL THEN ISNULL(art.stockactual, 0)\n" +
"                                  ELSE                       ISNULL(sa.stockactual, 0)\n" +
"                               END\n" +
"         , 'stockmin'        = ISNULL(art.stockmin, 0)\n" +
"         , 'stockreposicion' = ISNULL(art.stockreposicion, 0)\n" +
"      FROM HitsDedup h\n" +
"      INNER JOIN dbo.Articulo art\n" +
"        ON art.codempresa  = @codempresa\n" +
"       AND art.codarticulo = h.codarticulo\n" +
"      OUTER APPLY (\n" +
"          SELECT TOP 1 mk.nombre\n" +
"            FROM dbo.Marca mk\n" +
"           WHERE mk.codempresa = art.codempresa\n" +
"             AND mk.codmarca   = art.codmarca\n" +
"      ) m\n" +
"      LEFT JOIN dbo.STAlma sa\n" +
"        ON sa.codempresa  = art.codempresa\n" +
"       AND sa.codarticulo = art.codarticulo\n" +
"       AND sa.codalmacen  = @almacen\n" +
"     ORDER BY h.prioridad, art.nombre\n" +
"    OPTION (RECOMPILE);\n" +
"END";

        /// <summary>
        /// Installs a procedure only when none of that name exists: check, create an empty stub,
        /// then ALTER it with alterSql, each as its own command. With nombre "spArticulo_Buscar"
        /// the check runs OBJECT_ID('dbo.spArticulo_Buscar','P'). Any failure is added to errores
        /// as "nombre: message" and is never thrown, so the caller carries on.
        /// </summary>
        private static void CrearSpSiFalta(SqlConnection cn, string nombre, string alterSql,
                                           List<string> errores)
        {
            try
            {
                using (SqlCommand x = new SqlCommand(
                    "SELECT CASE WHEN OBJECT_ID('dbo." + nombre + "','P') IS NULL THEN 0 ELSE 1 END", cn))
                {
                    // An existing procedure is left as it is; alterSql is neither compared with
                    // its body nor applied again.
                    if (Convert.ToInt32(x.ExecuteScalar()) == 1) return;
                }
                // The stub only has to exist so the ALTER below has a target; wrapping it in EXEC
                // gives the CREATE a batch of its own.
                using (SqlCommand c = new SqlCommand(
                    "EXEC ('CREATE PROCEDURE dbo." + nombre + " AS RETURN 0;');", cn))
                    c.ExecuteNonQuery();
                // For the article search body, the installed procedure ranks barcode prefix hits
                // 0, code substring hits 1 and name substring hits 2. It keeps each article's
                // lowest rank and returns at most 250 rows ordered by rank, then name.
                // stockalmacen reads STAlma only when a non-empty codalmacen is given; otherwise
                // it repeats the article's stockactual.
                using (SqlCommand b = new SqlCommand(alterSql, cn))
                    b.ExecuteNonQuery();
            }
            catch (Exception eSp)
            {
                // The connection belongs to the caller and stays open here.
                errores.Add(nombre + ": " + eSp.Message);
            }
        }

        /// <summary>
        /// Returns an empty list when every step worked. Each entry is one of three things: an
        /// "objeto: detalle" line from the schema procedure, a "nombre: message" line from
        /// CrearSpSiFalta, or the bare message of an exception that stopped the run.
        /// </summary>
        public static List<string> Asegurar()
        {
            List<string> errores = new List<string>();
            // An exception while opening the connection, or while installing or running the schema
            // procedure, lands in the catch below. Because both steps share this try, it also
            // skips the article search step.
            try
            {
                using (SqlConnection cn = new SqlConnection(DBDatos.ObtenerCadenaConexion()))
                {
                    cn.Open();

                    // Crear el SP si no existe y definirlo en batches separadas.
                    bool existe;
                    // Same existence test as in CrearSpSiFalta, kept inline because the schema
                    // procedure must be executed and its rows read afterwards.
                    using (SqlCommand q = new SqlCommand(
                        "SELECT CASE WHEN OBJECT_ID('dbo.spLegacyAsegurarEsquemaFacturacion','P') IS NULL THEN 0 ELSE 1 END",
                        cn))
                        existe = Convert.ToInt32(q.ExecuteScalar()) == 1;
                    if (!existe)
                    {
                        // CrearStub and AlterSp are sent as two commands because ALTER PROCEDURE
                        // must be the first statement of its batch; a single combined command
                        // would be rejected.
                        using (SqlCommand c = new SqlCommand(CrearStub, cn)) c.ExecuteNonQuery();
                        // Inside the procedure, each task records whether its object existed when
                        // the list was built, and the cursor runs only the missing ones in orden.
                        // This puts column 31 (Serie.copiasFactura) before constraint 32, whose
                        // CHECK reads that column. A failing DDL is caught for its row and
                        // reported as ERROR with ERROR_MESSAGE(), and the later rows still run.
                        using (SqlCommand a = new SqlCommand(AlterSp, cn)) a.ExecuteNonQuery();
                    }

                    // The procedure requests an exclusive session app lock, waiting up to 30
                    // seconds, and releases it only when sp_getapplock returned a non-negative
                    // code, that is, when the lock was granted.
                    using (SqlCommand cmd = new SqlCommand("dbo.spLegacyAsegurarEsquemaFacturacion", cn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // 600 seconds instead of the 30-second default leaves room for the lock
                        // wait plus every DDL step.
                        cmd.CommandTimeout = 600;
                        using (SqlDataReader rd = cmd.ExecuteReader())
                        {
                            // Only rows with accion ERROR are kept, so CREADO rows and objects
                            // that already existed add nothing. Example: the row
                            // ('Serie.copiasFactura', 'ERROR', msg) becomes "Serie.copiasFactura:
                            // msg".
                            while (rd.Read())
                                if (Convert.ToString(rd["accion"]) == "ERROR")
                                    errores.Add(Convert.ToString(rd["objeto"]) + ": " + Convert.ToString(rd["detalle"]));
                        }
                    }

                    // SP de busqueda de articulos (solo si no existe).
                    CrearSpSiFalta(cn, "spArticulo_Buscar", AlterSpArticuloBuscar, errores);
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept, and entries collected before the failure remain in the
                // list.
                errores.Add(ex.Message);
            }
            return errores;
        }
    }
}
