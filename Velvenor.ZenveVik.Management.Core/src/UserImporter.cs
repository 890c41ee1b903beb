/*
 * Keeps the database's users and user-to-device relations in step with an SCCM user provider, on a
 * background thread. Start launches the worker thread and blocks until it signals that it is
 * running, and Stop sets the termination flag, cancels the token source and joins the thread. Each
 * round, Execute calls RefreshCache, which lists the user items once and then syncs the User table
 * and then the UserDeviceRelation table. Each table is synced in its own context by comparing the
 * incoming set with the stored rows and saving the adds, updates and deletes together. A failed
 * round is logged, and the next one starts after the error interval instead of the normal
 * interval.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
  internal class UserImporter : IDisposable
  {
    #region Fields

    /// <summary>
    /// Seconds used for the error interval when the supplied checkInterval is zero or negative.
    /// </summary>
    private const int DefaultCheckInterval = 60;

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #endregion

    #region Private properties

    private readonly TimeSpan intervalTime;
    private readonly TimeSpan intervalTimeOnError;

    private bool disposed;

    #endregion

    #region Private Fields

    private string databaseConnection;

    private ISccmUserProvider sccmUserProvider;

    private CancellationTokenSource cancellationTokenSource;

    private ManualResetEvent eventStarted;

    /// <summary>
    /// Polled by the worker loop and its sleep loop; setting it true ends Execute at the next
    /// check.
    /// </summary>
    private bool terminated;

    private Thread thread;

    #endregion

    #region Constructors

    public UserImporter(string databaseConnection, ISccmUserProvider sccmUserProvider, int checkInterval)
    {
      if (databaseConnection == null)
      {
        throw new ArgumentNullException("dbConnection");
      }

      if (sccmUserProvider == null)
      {
        throw new ArgumentNullException("sccmUserProvider");
      }

      this.databaseConnection = databaseConnection;
      this.sccmUserProvider = sccmUserProvider;

      // Only the error interval falls back to the default. A checkInterval of 0 or less still
      // becomes intervalTime as given, so its sleep loop is skipped and successful rounds run back
      // to back.
      var intervalTimeOnError = checkInterval > 0 ? checkInterval : DefaultCheckInterval;

      this.intervalTime = new TimeSpan(0, 0, checkInterval);
      this.intervalTimeOnError = new TimeSpan(0, 0, intervalTimeOnError);

      this.cancellationTokenSource = null;
      this.eventStarted = null;

      this.terminated = false;

      this.thread = null;
    }

    #endregion

    #region Public methods

    public void Start()
    {
      // A second Start while a thread exists does nothing.
      if (this.thread == null)
      {
        Log.Debug("Start");

        this.cancellationTokenSource = new CancellationTokenSource();
        this.eventStarted = new ManualResetEvent(false);

        this.terminated = false;
        this.thread = new Thread(Execute)
        {
          Name = "UserReaderThread",
          Priority = ThreadPriority.Normal
        };
        Log.DebugFormat("IntervalTime='{0}', IntervalTimeOnError='{1}'", this.intervalTime, this.intervalTimeOnError);

        this.thread.Start();

        // Start returns only after Execute has set the event, and the event is disposed once that
        // wait is over.
        this.eventStarted.WaitOne();
        this.eventStarted.Dispose();
        this.eventStarted = null;

        Log.Info("Started");
      }
    }

    public void Stop()
    {
      if (this.thread != null)
      {
        Log.Debug("Stop");

        var threadName = this.thread.Name;

        // Stop does not return until the current round, including any refresh in progress, has
        // finished and the thread has exited.
        this.cancellationTokenSource.Cancel();
        this.terminated = true;

        this.thread.Join();
        this.thread = null;

        this.terminated = false;

        this.cancellationTokenSource.Dispose();
        this.cancellationTokenSource = null;

        Log.InfoFormat("Thread '{0}' stopped.", threadName);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Protected methods

    protected virtual void Dispose(bool disposing)
    {
      if (this.disposed)
      {
        return;
      }

      if (disposing)
      {
        // Stops the worker before the fields it uses are cleared; the disposed flag makes repeated
        // calls do nothing.
        this.Stop();

        this.databaseConnection = null;
        this.sccmUserProvider = null;
        this.cancellationTokenSource = null;
        this.eventStarted = null;
        this.thread = null;
      }

      this.disposed = true;
    }

    #endregion

    #region Private methods

    private void Execute()
    {
      this.eventStarted.Set();

      while (!this.terminated)
      {
        int sleepTime;

        // Exceptions from either refresh are caught here, so the thread keeps looping. If the user
        // sync throws, the relation sync is skipped for that round.
        try
        {
          this.RefreshCache();

          sleepTime = (int)this.intervalTime.TotalMilliseconds;
        }
        catch (Exception)
        {
          Log.Error("Execute of user cache refresh failed.");

          sleepTime = (int)this.intervalTimeOnError.TotalMilliseconds;
        }

        // The wait is spent in 500 ms naps so that Stop is noticed quickly. For example, 60 s
        // gives 60000 ms, which is 120 naps, and the thread sees terminated within about 500 ms.
        while (!this.terminated && sleepTime > 0)
        {
          Thread.Sleep(500);
          sleepTime -= 500;
        }
      }
    }

    private void RefreshCache()
    {
      // Users are saved before relations are built, so a relation for a user added in this round
      // is written after that user.
      var currentUserItems = this.sccmUserProvider.ListUserItems();
      this.RefreshCachedUsers(currentUserItems);
      this.RefreshCachedRelations(currentUserItems);
    }

    private void RefreshCachedUsers(ICollection<Sccm.UserItem> currentUserItems)
    {
      try
      {
        var userComparer = new UserIdentifierEqualityComparer();
        var userRDCComparer = new UserEqualityComparer();

        // The ordering lost through AsParallel does not matter, because only set operations
        // follow. Group names are stored as one comma-joined string.
        var infoUsers = currentUserItems
          .AsParallel()
          .Select(userItem => new DataAccess.User
          {
            ResourceID = userItem.ResourceID,
            FullName = userItem.FullName,
            UserName = userItem.UserName,
            DomainName = userItem.DomainName,
            UniqueUserName = userItem.UniqueUserName,
            OUPath = userItem.UserOUPath,
            GroupMembershipNames = string.Join(",", userItem.GroupMembershipNames)
          }).ToList();

        using (var context = new ZenveVikEntities(this.databaseConnection))
        {
          var existingUsers = context.User.ToList();

          // Example: stored {A, B} and incoming {B', C}, where B' matches B under the identifier
          // comparer but differs under UserEqualityComparer. This gives add {C}, delete {A} and
          // change {B'}. Except also collapses incoming duplicates that the comparer treats as
          // equal.
          var addUsers = infoUsers.Except(existingUsers, userComparer).ToList();
          var deleteUsers = existingUsers.Except(infoUsers, userComparer);
          // The change set keeps incoming users that already exist but whose fields differ;
          // unchanged users drop out.
          var changeUsers = infoUsers.Except(addUsers, userComparer).Except(existingUsers, userRDCComparer);
          UpdateUsers(context, changeUsers);

          context.User.RemoveRange(deleteUsers);
          context.User.AddRange(addUsers);

          context.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        Log.Error("Error while refreshing user cache.", ex);
        throw new Exception("Error while refreshing user cache.", ex);
      }
    }
    private void UpdateUsers(ZenveVikEntities context, IEnumerable<User> changedUsers)
    {
      foreach (var changedUser in changedUsers)
      {
        // Find looks up the entity by ResourceID among the users already loaded into this context.
        // Setting its properties marks it modified, so SaveChanges writes the update.
        var existingUser = context.User.Find(changedUser.ResourceID);

        existingUser.FullName = changedUser.FullName;
        existingUser.UserName = changedUser.UserName;
        existingUser.DomainName = changedUser.DomainName;
        existingUser.UniqueUserName = changedUser.UniqueUserName;
        existingUser.OUPath = changedUser.OUPath;
        existingUser.GroupMembershipNames = changedUser.GroupMembershipNames;
      }
    }

    private void RefreshCachedRelations(ICollection<Sccm.UserItem> currentUserItems)
    {
      try
      {
        var relationComparer = new UserDeviceRelationEqualityComparer();

        using (var context = new ZenveVikEntities(this.databaseConnection))
        {
          // Device names are upper-cased so that matching ignores case. Two devices whose names
          // differ only in case make ToDictionary throw, which fails the round.
          var existingDevices = context.Device
            .ToDictionary(key => key.Name.ToUpper(), value => value.ID);

          var infoRelations = new HashSet<UserDeviceRelation>(relationComparer);

          foreach (var userItem in currentUserItems)
          {
            foreach (var deviceName in userItem.PrimaryDeviceNames)
            {
              var deviceNameUpper = deviceName.ToUpper();
              // Primary device names with no stored device are skipped, so no relation is created
              // for them.
              if (existingDevices.ContainsKey(deviceNameUpper))
              {
                infoRelations.Add(new UserDeviceRelation
                {
                  UserResourceID = userItem.ResourceID,

                  DeviceID = existingDevices[deviceNameUpper]
                });
              }
            }
          }

          var existingRelations = context.UserDeviceRelation.ToList();

          // Both difference sets use the relation comparer, and the HashSet has already merged
          // duplicate pairs.
          var addRelations = infoRelations.Except(existingRelations, relationComparer);
          var deleteRelations = existingRelations.Except(infoRelations, relationComparer).ToList();

          context.UserDeviceRelation.RemoveRange(deleteRelations);
          context.UserDeviceRelation.AddRange(addRelations);

          context.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        Log.Error("Error while refreshing user relation cache.", ex);
        // The exception is rethrown wrapped, so Execute sees the failure and waits for the error
        // interval.
        throw new Exception("Error while refreshing user relation cache.", ex);
      }
    }

    #endregion
  }
}
