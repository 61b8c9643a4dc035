/*
 * Turns chat data from ServiceLocator.Chat into DataTables of string columns and forwards new
 * messages to the same service. Each async method does the work itself. The sync methods below
 * block on them with GetAwaiter().GetResult(), which rethrows the original exception rather than
 * an AggregateException.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Holds no state; every call goes through ServiceLocator.Chat.
    /// </summary>
    public class Chat
    {
        // -------- Async --------

        public async Task<DataTable> ObtenerTodosAsync(string destinatario, string tipo, int codempresa)
        {
            var items = await ServiceLocator.Chat.ObtenerTodos(destinatario, tipo, codempresa).ConfigureAwait(false);

            // Columns are added before any row so that each row's values line up by position:
            // emisor, mensaje, fecha.
            var t = new DataTable();
            t.Columns.AddDedup("emisor", typeof(string));
            t.Columns.AddDedup("mensaje", typeof(string));
            t.Columns.AddDedup("fecha", typeof(string));

            // A null result gives a table with its columns and no rows.
            if (items != null)
            {
                foreach (var m in items)
                {
                    // Null fields are stored as empty strings, so readers of the table do not meet
                    // DBNull in these columns.
                    t.Rows.Add(m.emisor ?? "", m.mensaje ?? "", m.fecha ?? "");
                }
            }

            return t;
        }

        public async Task<DataTable> ObtenerTodos2Async(string emisor, string perfil, string tipo, int codempresa)
        {
            var items = await ServiceLocator.Chat.ObtenerTodos2(emisor, perfil, tipo, codempresa).ConfigureAwait(false);

            var t = new DataTable();
            t.Columns.AddDedup("emisor", typeof(string));
            t.Columns.AddDedup("mensaje", typeof(string));
            t.Columns.AddDedup("fecha", typeof(string));
            // Adds a fourth column, tipo, so the rows here also carry the message type.
            t.Columns.AddDedup("tipo", typeof(string));

            if (items != null)
            {
                foreach (var m in items)
                {
                    t.Rows.Add(m.emisor ?? "", m.mensaje ?? "", m.fecha ?? "", m.tipo ?? "");
                }
            }

            return t;
        }

        public async Task AgregarChatAsync(string emisor, string destinatario, string mensaje, string equipo, string tipo, int codempresa)
        {
            // Packs the arguments into a ChatAgregarDto and awaits the call; nothing is returned.
            await ServiceLocator.Chat.AgregarChat(new ChatAgregarDto
            {
                emisor = emisor,
                destinatario = destinatario,
                mensaje = mensaje,
                equipo = equipo,
                tipo = tipo,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Envía un chat y la notificación asociada en una sola llamada.
        /// </summary>
        public async Task EnviarChatAtomicoAsync(string emisor, string destinatario, string mensaje,
                                                  string equipo, string tipoNotif, int codempresa)
        {
            // tipoNotif is sent as the DTO's tipo, and notificacion is always the fixed text
            // "Mensaje".
            await ServiceLocator.Chat.EnviarChatAtomico(new ChatEnvioAtomicoDto
            {
                emisor = emisor,
                destinatario = destinatario,
                mensaje = mensaje,
                equipo = equipo,
                tipo = tipoNotif,
                codempresa = codempresa,
                notificacion = "Mensaje"
            }).ConfigureAwait(false);
        }

        // -------- Sync --------

        public Chat()
        {
        }

        public DataTable ObtenerTodos(string destinatario, string tipo, int codempresa)
        {
            // Blocks the calling thread until the async version finishes.
            return ObtenerTodosAsync(destinatario, tipo, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos2(string emisor, string perfil, string tipo, int codempresa)
        {
            return ObtenerTodos2Async(emisor, perfil, tipo, codempresa).GetAwaiter().GetResult();
        }

        public void AgregarChat(string emisor, string destinatario, string mensaje, string equipo, string tipo, int codempresa)
        {
            // Follows the same blocking pattern as the readers; exceptions from the service
            // surface here directly.
            AgregarChatAsync(emisor, destinatario, mensaje, equipo, tipo, codempresa).GetAwaiter().GetResult();
        }

        public void EnviarChatAtomico(string emisor, string destinatario, string mensaje,
                                       string equipo, string tipoNotif, int codempresa)
        {
            EnviarChatAtomicoAsync(emisor, destinatario, mensaje, equipo, tipoNotif, codempresa)
                .GetAwaiter().GetResult();
        }
    }
}
