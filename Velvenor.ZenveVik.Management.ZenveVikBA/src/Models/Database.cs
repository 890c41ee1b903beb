using System;
using System.Threading.Tasks;
using Velvenor.Util.DatabaseTool.Library;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    /// <summary>
    /// Checks the product database chosen in the wizard with the database tool: a missing or empty
    /// database is created, a database with a revision table is updated, anything else is refused.
    /// The check runs in the background and reports through its events.
    /// </summary>
    public class Database
    {
        public delegate void DatabaseValidationStartedEventHandler(object sender);

        public delegate void DatabaseValidationCompletedEventHandler(object sender, bool isValid, bool isUpdate, string message);

        public event DatabaseValidationStartedEventHandler DatabaseValidationStarted;

        public event DatabaseValidationCompletedEventHandler DatabaseValidationCompleted;

        /// <summary>
        /// Connects with the Windows account running the setup, as the database tool does when no
        /// user is given.
        /// </summary>
        public void Validate(string server, string database)
        {
            OnDatabaseValidationStarted();

            Task.Run(() =>
            {
                bool isValid = false;
                bool isUpdate = false;
                string message;
                try
                {
                    DatabaseInfo info = new DatabaseToolCore().ReadDatabaseInfo(new DatabaseConnectionInfo(server, database, null, null));
                    if (info.DatabaseState == DatabaseState.NotExisting)
                    {
                        isValid = true;
                        message = string.Format("Database \"{0}\" does not exist and will be created.", database);
                    }
                    else if (info.RevisionTableExists)
                    {
                        isValid = true;
                        isUpdate = true;
                        message = string.Format("Database \"{0}\" exists at revision {1} and will be updated.", database, info.RevisionNumber);
                    }
                    else if (info.DatabaseIsEmpty)
                    {
                        isValid = true;
                        message = string.Format("Database \"{0}\" exists and is empty; its tables will be created.", database);
                    }
                    else
                    {
                        message = string.Format("Database \"{0}\" exists but holds no revision table, so it is no zenveVik database.", database);
                    }
                }
                catch (Exception ex)
                {
                    message = string.Format("Database \"{0}\" on \"{1}\" could not be checked. {2}", database, server, ex.Message);
                }

                OnDatabaseValidationCompleted(isValid, isUpdate, message);
            });
        }

        protected void OnDatabaseValidationStarted()
        {
            var handler = DatabaseValidationStarted;
            if (handler != null)
            {
                handler(this);
            }
        }

        protected void OnDatabaseValidationCompleted(bool isValid, bool isUpdate, string message)
        {
            var handler = DatabaseValidationCompleted;
            if (handler != null)
            {
                handler(this, isValid, isUpdate, message);
            }
        }
    }
}
