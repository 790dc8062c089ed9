using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;

namespace Core
{
  public static partial class MigrationUtils
  {
    /// <summary>
    /// Moves the old Yeouiju database's data into the current one, each step before the ones that
    /// refer to what it moves (the account, the identities, the feeds, the blobs, then the
    /// objects), then deletes the old database. The migration status moves to 100 (data moved, the
    /// account still to be confirmed, BlockForMigration). A failure is logged and leaves the old
    /// database for the next start to try again.
    /// </summary>
    private static async Task RunMigration()
    {
      _RanMigration = true;
      try {
        using (var yj = new SQLiteConnection(YeouijuDatabasePath)) {
          MigrateYeouijuAuthentication(yj);
          await MigrateYeouijuIdentities(yj);
          await MigrateYeouijuFeeds(yj);
          await MigrateYeouijuBlobs(yj);
          await MigrateYeouijuObjects(yj);
        }
        File.Delete(YeouijuDatabasePath);
        MigrationStatus = 100;
        _MigrationCompletionSource.TrySetResult(true);
      } catch (Exception e) {
        Logger.WriteLine("Migration failed: {0}", e);
        _MigrationCompletionSource.TrySetResult(false);
      }
    }
  }
}
