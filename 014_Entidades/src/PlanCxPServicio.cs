/*
 * Saves, loads, edits and settles a payment plan made of a header and its numbered installments,
 * with all the work done by SQL Server stored procedures. Each public method builds named
 * parameters through ParametroTexto and ParametroDecimal, and sends installment lists as
 * table-valued parameters built by the CrearTvp helpers. The call then runs through EjecutarTabla
 * or EjecutarDataSet. Those helpers join the caller's connection and transaction when
 * TransaccionAmbiente supplies both, and otherwise open and dispose a connection of their own.
 * Write operations turn the first row of the first result set into a PlanCxPResultado through
 * LeerResultado.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Entidades
{
    /// <summary>
    /// Holds no fields, so instances keep no state between calls; the only shared state it reads is
    /// the ambient connection and transaction in TransaccionAmbiente.
    /// </summary>
    public sealed class PlanCxPServicio
    {
        /// <summary>
        /// Sends the header and the full installment list in a single procedure call, so the
        /// database receives them together, and returns the status row the procedure produces.
        /// </summary>
        public PlanCxPResultado GuardarAtomico(
            PlanCxPCabeceraGuardar cabecera,
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            if (cabecera == null)
            {
                throw new ArgumentNullException("cabecera");
            }

            // Runs before any parameter is built, so a schedule this call rejects never reaches
            // the database.
            PlanCxPCronogramaService.Validar(
                cabecera.SaldoFactura,
                cabecera.NumeroCuotas,
                cuotas);

            // The structured parameter's TypeName must name an existing table type, and SQL Server
            // matches the DataTable's columns to it by position, so the column order in
            // CrearTvpCuotas has to follow that type's definition.
            var detalles = new SqlParameter("@detalles", SqlDbType.Structured);
            detalles.TypeName = "dbo.PlanCxPCuotaTypeV2";
            detalles.Value = CrearTvpCuotas(cuotas);

            // Parameters are bound by name because the command is a stored procedure; the text
            // sizes of 2, 6, 20 and 500 set how much of each string SqlClient sends.
            var dt = EjecutarTabla(
                "dbo.spPlanCxPGuardarAtomicoV2",
                ParametroTexto("@tipo", SqlDbType.VarChar, 2, cabecera.Tipo),
                new SqlParameter(
                    "@codcompra",
                    SqlDbType.Int)
                {
                    Value = cabecera.CodCompra
                },
                ParametroTexto(
                    "@codproveedor",
                    SqlDbType.VarChar,
                    6,
                    cabecera.CodProveedor),
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = cabecera.CodEmpresa
                },
                new SqlParameter(
                    "@fechaCompra",
                    SqlDbType.SmallDateTime)
                {
                    Value = cabecera.FechaCompra
                },
                new SqlParameter(
                    "@plazo",
                    SqlDbType.Int)
                {
                    Value = cabecera.Plazo
                },
                ParametroTexto(
                    "@factura",
                    SqlDbType.VarChar,
                    20,
                    cabecera.Factura),
                ParametroDecimal(
                    "@Retencion",
                    cabecera.Retencion),
                ParametroDecimal(
                    "@Ncredito",
                    cabecera.NotaCredito),
                ParametroDecimal(
                    "@totalfactura",
                    cabecera.TotalFactura),
                ParametroDecimal(
                    "@saldofactura",
                    cabecera.SaldoFactura),
                new SqlParameter(
                    "@nCuotas",
                    SqlDbType.Int)
                {
                    Value = cabecera.NumeroCuotas
                },
                ParametroTexto(
                    "@comentario",
                    SqlDbType.VarChar,
                    500,
                    cabecera.Comentario),
                detalles);

            // Throws when the procedure returns no row, so a silent empty result is never reported
            // as success.
            return LeerResultado(dt);
        }

        /// <summary>
        /// Expects two result sets from the procedure, the plan header first and its installments
        /// second, and copies them into a PlanCxPEdicion ready for editing.
        /// </summary>
        public PlanCxPEdicion ObtenerParaEditar(
            string tipo,
            int codcompra,
            int codempresa)
        {
            var datos = EjecutarDataSet(
                "dbo.spPlanCxPObtenerEdicionV2",
                ParametroTexto("@tipo", SqlDbType.VarChar, 2, tipo),
                new SqlParameter(
                    "@codcompra",
                    SqlDbType.Int)
                {
                    Value = codcompra
                },
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = codempresa
                });

            // A missing second table or an empty header table counts as "not found"; an
            // installment table with no rows still gives a plan with an empty Cuotas list.
            if (datos.Tables.Count < 2 ||
                datos.Tables[0].Rows.Count == 0)
            {
                throw new InvalidOperationException(
                    "No se encontró el plan de pagos solicitado.");
            }

            var cabecera = datos.Tables[0].Rows[0];

            // Comentario and ComentarioOriginal both start from the same column, so later edits
            // can be sent alongside the loaded value; a NULL comment becomes "" through
            // DBNull.ToString, while a NULL in a numeric column makes Convert throw.
            var plan = new PlanCxPEdicion
            {
                Tipo = cabecera["tipo"].ToString(),
                CodCompra = Convert.ToInt32(cabecera["codcompra"]),
                CodEmpresa = Convert.ToInt32(cabecera["codempresa"]),
                Proveedor = cabecera["Proveedor"].ToString(),
                Factura = cabecera["factura"].ToString(),
                SaldoFactura = Convert.ToDecimal(cabecera["saldofactura"]),
                NumeroCuotas = Convert.ToInt32(cabecera["nCuotas"]),
                Comentario = cabecera["comentario"].ToString(),
                ComentarioOriginal = cabecera["comentario"].ToString(),
                Cuotas = new List<PlanCxPCuotaProgramada>()
            };

            // Installments are added in the order the procedure returns them, and Fecha and
            // FechaOriginal start equal so the edit tables can send the old date next to the new
            // one.
            foreach (DataRow row in datos.Tables[1].Rows)
            {
                DateTime fecha = Convert.ToDateTime(row["fecha"]);

                plan.Cuotas.Add(new PlanCxPCuotaProgramada
                {
                    Numero = Convert.ToInt32(row["nCuota"]),
                    Fecha = fecha,
                    FechaOriginal = fecha,
                    Cuota = Convert.ToDecimal(row["cuota"]),
                    Saldo = Convert.ToDecimal(row["saldo"]),
                    Comentario = row["comentario"].ToString(),
                    ComentarioOriginal = row["comentario"].ToString(),
                    Pagada = Convert.ToBoolean(row["pagada"])
                });
            }

            return plan;
        }

        /// <summary>
        /// Sends new dates and comments for every installment, together with the plan comment, and
        /// returns the procedure's status row.
        /// </summary>
        public PlanCxPResultado ModificarFechasAtomico(
            PlanCxPEdicion plan,
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            if (plan == null)
            {
                throw new ArgumentNullException("plan");
            }

            // Only the count is checked against the loaded NumeroCuotas; for example, a plan
            // loaded with 3 installments and a list of 2 throws here before any database work, but
            // matching counts with different numbers pass.
            if (cuotas == null ||
                cuotas.Count != plan.NumeroCuotas)
            {
                throw new InvalidOperationException(
                    "La cantidad de cuotas a editar es inválida.");
            }

            // Uses a different table type from GuardarAtomico, with columns nCuota, fechaOriginal,
            // fechaNueva and comentario in that order.
            var detalles = new SqlParameter("@detalles", SqlDbType.Structured);
            detalles.TypeName = "dbo.PlanCxPEdicionCuotaTypeV2";
            detalles.Value = CrearTvpEdicion(cuotas);

            // Unlike the pending-only variant, only the current plan comment is sent, not the one
            // originally loaded.
            var dt = EjecutarTabla(
                "dbo.spPlanCxPModificarAtomicoV2",
                ParametroTexto("@tipo", SqlDbType.VarChar, 2, plan.Tipo),
                new SqlParameter(
                    "@codcompra",
                    SqlDbType.Int)
                {
                    Value = plan.CodCompra
                },
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = plan.CodEmpresa
                },
                ParametroTexto(
                    "@comentario",
                    SqlDbType.VarChar,
                    500,
                    plan.Comentario),
                detalles);

            return LeerResultado(dt);
        }

        /// <summary>
        /// Same count rule as ModificarFechasAtomico, but the table type also carries the original
        /// and new comment and whether each installment was paid, and the plan-level original
        /// comment is sent beside the new one.
        /// </summary>
        public PlanCxPResultado ModificarSoloPendientesAtomico(
            PlanCxPEdicion plan,
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            if (plan == null)
            {
                throw new ArgumentNullException("plan");
            }

            if (cuotas == null ||
                cuotas.Count != plan.NumeroCuotas)
            {
                throw new InvalidOperationException(
                    "La cantidad de cuotas a editar es inválida.");
            }

            var detalles = new SqlParameter("@detalles", SqlDbType.Structured);
            detalles.TypeName = "dbo.PlanCxPEdicionPendienteTypeV3";
            detalles.Value = CrearTvpEdicionPendientes(cuotas);

            var dt = EjecutarTabla(
                "dbo.spPlanCxPModificarPendientesV3",
                ParametroTexto("@tipo", SqlDbType.VarChar, 2, plan.Tipo),
                new SqlParameter(
                    "@codcompra",
                    SqlDbType.Int)
                {
                    Value = plan.CodCompra
                },
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = plan.CodEmpresa
                },
                ParametroTexto(
                    "@comentarioOriginal",
                    SqlDbType.VarChar,
                    500,
                    plan.ComentarioOriginal),
                ParametroTexto(
                    "@comentarioNuevo",
                    SqlDbType.VarChar,
                    500,
                    plan.Comentario),
                detalles);

            return LeerResultado(dt);
        }

        /// <summary>
        /// Applies one payment amount to the plan identified by tipo, codcompra and codempresa; the
        /// result row may report how much was applied and how much was left over.
        /// </summary>
        public PlanCxPResultado AplicarPago(
            string tipo,
            int codcompra,
            decimal monto,
            int codpago,
            int pagoDet,
            int codempresa,
            string origen)
        {
            // The order here differs from the other calls, which is harmless because stored
            // procedure parameters are matched by name.
            var dt = EjecutarTabla(
                "dbo.spPlanCxPAplicarPagoV2",
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = codempresa
                },
                ParametroTexto("@tipo", SqlDbType.VarChar, 2, tipo),
                new SqlParameter(
                    "@codcompra",
                    SqlDbType.Int)
                {
                    Value = codcompra
                },
                ParametroDecimal("@monto", monto),
                new SqlParameter(
                    "@codpago",
                    SqlDbType.Int)
                {
                    Value = codpago
                },
                new SqlParameter(
                    "@pagoDet",
                    SqlDbType.Int)
                {
                    Value = pagoDet
                },
                ParametroTexto(
                    "@origen",
                    SqlDbType.VarChar,
                    10,
                    origen));

            return LeerResultado(dt);
        }

        /// <summary>
        /// The payment to undo is identified only by company, payment code and origin, not by the
        /// purchase.
        /// </summary>
        public PlanCxPResultado RevertirPago(
            int codempresa,
            int codpago,
            string origen)
        {
            var dt = EjecutarTabla(
                "dbo.spPlanCxPRevertirPagoV2",
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = codempresa
                },
                new SqlParameter(
                    "@codpago",
                    SqlDbType.Int)
                {
                    Value = codpago
                },
                ParametroTexto(
                    "@origen",
                    SqlDbType.VarChar,
                    10,
                    origen));

            return LeerResultado(dt);
        }

        /// <summary>
        /// Returns the procedure's first result set unchanged, or null if it returns none; no
        /// LeerResultado check is applied.
        /// </summary>
        public DataTable ObtenerFormasPago(
            string tipo,
            int codcompra,
            int codempresa)
        {
            return EjecutarTabla(
                "dbo.spPlanCxPObtenerFormasPagoV2",
                new SqlParameter(
                    "@codempresa",
                    SqlDbType.Int)
                {
                    Value = codempresa
                },
                ParametroTexto("@tipo", SqlDbType.VarChar, 2, tipo),
                new SqlParameter(
                    "@codcompra",
                    SqlDbType.Int)
                {
                    Value = codcompra
                });
        }

        /// <summary>
        /// Builds the installment table for GuardarAtomico; Fecha.Date drops the time part, so
        /// 2024-03-15 14:30 is sent as 2024-03-15 00:00, and a null comment is sent as "".
        /// </summary>
        private static DataTable CrearTvpCuotas(
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            var tabla = new DataTable();
            tabla.Columns.Add("nCuota", typeof(int));
            tabla.Columns.Add("fecha", typeof(DateTime));
            tabla.Columns.Add("saldo", typeof(decimal));
            tabla.Columns.Add("cuota", typeof(decimal));
            tabla.Columns.Add("comentario", typeof(string));

            foreach (var cuota in cuotas)
            {
                tabla.Rows.Add(
                    cuota.Numero,
                    cuota.Fecha.Date,
                    cuota.Saldo,
                    cuota.Cuota,
                    cuota.Comentario ?? "");
            }

            return tabla;
        }

        /// <summary>
        /// Pairs each installment's loaded date with its edited date so the procedure can see which
        /// ones changed.
        /// </summary>
        private static DataTable CrearTvpEdicion(
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            var tabla = new DataTable();

            tabla.Columns.Add("nCuota", typeof(int));
            tabla.Columns.Add("fechaOriginal", typeof(DateTime));
            tabla.Columns.Add("fechaNueva", typeof(DateTime));
            tabla.Columns.Add("comentario", typeof(string));

            foreach (var cuota in cuotas)
            {
                tabla.Rows.Add(
                    cuota.Numero,
                    cuota.FechaOriginal.Date,
                    cuota.Fecha.Date,
                    cuota.Comentario ?? "");
            }

            return tabla;
        }

        /// <summary>
        /// Adds both comment versions and the paid flag, so the procedure receives each
        /// installment's before and after state.
        /// </summary>
        private static DataTable CrearTvpEdicionPendientes(
            IList<PlanCxPCuotaProgramada> cuotas)
        {
            var tabla = new DataTable();

            tabla.Columns.Add("nCuota", typeof(int));
            tabla.Columns.Add("fechaOriginal", typeof(DateTime));
            tabla.Columns.Add("fechaNueva", typeof(DateTime));
            tabla.Columns.Add("comentarioOriginal", typeof(string));
            tabla.Columns.Add("comentarioNuevo", typeof(string));
            // Filled from Pagada as it was read in ObtenerParaEditar or set by the caller.
            tabla.Columns.Add("teniaPago", typeof(bool));

            foreach (var cuota in cuotas)
            {
                tabla.Rows.Add(
                    cuota.Numero,
                    cuota.FechaOriginal.Date,
                    cuota.Fecha.Date,
                    cuota.ComentarioOriginal ?? "",
                    cuota.Comentario ?? "",
                    cuota.Pagada);
            }

            return tabla;
        }

        /// <summary>
        /// Turns a null string into "", so these parameters never send NULL to the procedure.
        /// </summary>
        private static SqlParameter ParametroTexto(
            string nombre,
            SqlDbType tipo,
            int longitud,
            string valor)
        {
            return new SqlParameter(nombre, tipo, longitud)
            {
                Value = valor ?? ""
            };
        }

        /// <summary>
        /// Fixes every amount as decimal(18,2); for example, 1500.75 is sent with precision 18 and
        /// scale 2 whatever the CLR value's own scale.
        /// </summary>
        private static SqlParameter ParametroDecimal(
            string nombre,
            decimal valor)
        {
            return new SqlParameter(nombre, SqlDbType.Decimal)
            {
                Precision = 18,
                Scale = 2,
                Value = valor
            };
        }

        /// <summary>
        /// Reads only the first row. A column that is absent falls back to 0 or "", so a table with
        /// just Codigo and Mensaje gives empty Estado and zero amounts; a present column holding
        /// NULL makes Convert throw for the numeric fields.
        /// </summary>
        private static PlanCxPResultado LeerResultado(DataTable tabla)
        {
            if (tabla == null || tabla.Rows.Count == 0)
            {
                throw new InvalidOperationException(
                    "La operación no devolvió un resultado verificable.");
            }

            DataRow row = tabla.Rows[0];

            return new PlanCxPResultado
            {
                Codigo = tabla.Columns.Contains("Codigo")
                    ? Convert.ToInt32(row["Codigo"]) : 0,
                Estado = tabla.Columns.Contains("Estado")
                    ? row["Estado"].ToString() : "",
                Mensaje = tabla.Columns.Contains("Mensaje")
                    ? row["Mensaje"].ToString() : "",
                MontoAplicado = tabla.Columns.Contains("MontoAplicado")
                    ? Convert.ToDecimal(row["MontoAplicado"]) : 0m,
                MontoNoAplicado = tabla.Columns.Contains("MontoNoAplicado")
                    ? Convert.ToDecimal(row["MontoNoAplicado"]) : 0m
            };
        }

        /// <summary>
        /// Returns null when the procedure produces no result set; the write methods then fail in
        /// LeerResultado.
        /// </summary>
        private static DataTable EjecutarTabla(
            string procedimiento,
            params SqlParameter[] parametros)
        {
            var datos = EjecutarDataSet(procedimiento, parametros);
            return datos.Tables.Count > 0 ? datos.Tables[0] : null;
        }

        /// <summary>
        /// Runs a stored procedure and loads every result set into one DataSet, in order, as
        /// Tables[0], Tables[1] and so on.
        /// </summary>
        private static DataSet EjecutarDataSet(
            string procedimiento,
            params SqlParameter[] parametros)
        {
            var conexionAmbiente = TransaccionAmbiente.Conexion;
            var transaccionAmbiente = TransaccionAmbiente.Transaccion;

            // Both values must be present to join the ambient work; a connection without a
            // transaction falls back to a new connection outside it.
            bool usarTransaccionExterna =
                conexionAmbiente != null &&
                transaccionAmbiente != null;

            SqlConnection conexion = usarTransaccionExterna
                ? conexionAmbiente
                : new SqlConnection(DBAccess.DBDatos.ObtenerCadenaConexion());

            try
            {
                // The ambient connection is used as it is and is expected to be open already.
                if (!usarTransaccionExterna)
                {
                    conexion.Open();
                }

                using (var cmd = new SqlCommand(procedimiento, conexion))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Sixty seconds per command, counted in seconds by SqlCommand.
                    cmd.CommandTimeout = 60;

                    if (usarTransaccionExterna)
                    {
                        // SqlClient rejects a command on a connection with an open transaction
                        // unless this property names that transaction.
                        cmd.Transaction = transaccionAmbiente;
                    }

                    if (parametros != null)
                    {
                        // Each caller creates new SqlParameter objects, which matters because a
                        // parameter cannot belong to two commands' collections.
                        cmd.Parameters.AddRange(parametros);
                    }

                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var datos = new DataSet();
                        // Fill reads each result set the procedure returns into its own table,
                        // which ObtenerParaEditar relies on for the header and installments.
                        adapter.Fill(datos);
                        return datos;
                    }
                }
            }
            finally
            {
                // Only a connection created here is disposed; the ambient one belongs to whoever
                // set up TransaccionAmbiente and stays open for its later calls.
                if (!usarTransaccionExterna)
                {
                    conexion.Dispose();
                }
            }
        }
    }
}
