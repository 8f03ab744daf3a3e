/*
 * Relays PostgreSQL notifications from one fixed channel to the Message delegate as UTF-8 bytes
 * plus their length. Listen opens a connection from the PGSQLConnection app setting, attaches the
 * Notification handler, issues LISTEN, then loops on Wait on a pool thread; an exception from
 * opening or waiting ends the loop and is written to the console.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using Npgsql;
using SocketController;
using PostgreSqlController;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace DALBERA.Models
{
    public class NpgsqlHandler : SocketController.WebSocketHandler
    {
        /// <summary>
        /// Callers replace this delegate to receive payloads; the default completes without doing
        /// anything.
        /// </summary>
        public Func<byte[], int, Task> Message = async (bs, c) => await Task.FromResult(false);

        public async void Listen()
        {
            string notification = "ftlalertgruopinfonotification";
            string connString = System.Configuration.ConfigurationManager.AppSettings["PGSQLConnection"];

            try
            {
                await Task.Run(async () =>
                {
                    using (var conn = new NpgsqlConnection(connString))
                    {
                        await conn.OpenAsync();
                        conn.Notification += async (o, e) =>
                        {
                            byte[] bs = Encoding.UTF8.GetBytes(e.Payload);
                            await Message(bs, bs.Length);
                        };
                        using (var cmd = new NpgsqlCommand($"LISTEN {notification};", conn))
                            cmd.ExecuteNonQuery();
                        // Wait blocks until a notification arrives and raises Notification, so
                        // looping keeps receiving them on this connection.
                        while (true)
                            conn.Wait();
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Listen: " + ex.Message + "\n" + ex.StackTrace);
            }
        }
    }
}
