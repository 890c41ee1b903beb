/*
 * Creates a uniquely named SQLite file in the temp directory and runs the schema script on it. It
 * then returns the App.config entity connection string, rewritten to point at that file, so each
 * call yields a new database of its own.
 */
using System;
using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Data.SQLite;
using System.IO;

namespace Velvenor.ZenveVik.Tests.DataAccess
{
    /// <summary>
    /// Makes a fresh product database file from the shipped schema script (Database/ZenveVik.sql,
    /// revision 144) and returns the ZenveVikEntities connection string of App.config pointed at it.
    /// </summary>
    public static class TestDatabase
    {
        public static string Create()
        {
            var path = Path.Combine(Path.GetTempPath(), "zenvevik-test-" + Guid.NewGuid().ToString("N") + ".db");
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "ZenveVik.sql"));

            var entityBuilder = new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings["ZenveVikEntities"].ConnectionString);
            // Only the provider part's DataSource is replaced, so other SQLite settings and the
            // entity metadata from App.config are kept.
            var sqliteBuilder = new SQLiteConnectionStringBuilder(entityBuilder.ProviderConnectionString) { DataSource = path };
            entityBuilder.ProviderConnectionString = sqliteBuilder.ConnectionString;

            using (var connection = new SQLiteConnection(sqliteBuilder.ConnectionString))
            {
                connection.Open();
                // The whole script goes through one ExecuteNonQuery, and SQLite runs its
                // statements in turn.
                using (var command = new SQLiteCommand(script, connection))
                    command.ExecuteNonQuery();
            }

            return entityBuilder.ConnectionString;
        }
    }
}
