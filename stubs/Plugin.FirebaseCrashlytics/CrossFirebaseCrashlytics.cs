// Stand-in for Plugin.FirebaseCrashlytics (crash logs): logs and recorded exceptions go to standard error.
using System;

namespace Plugin.FirebaseCrashlytics
{
    public static class CrossFirebaseCrashlytics
    {
        public static FirebaseCrashlytics Current { get; } = new FirebaseCrashlytics();
    }

    public class FirebaseCrashlytics
    {
        public void Log(string message) => Console.Error.WriteLine("crashlytics: " + message);

        public void RecordException(Exception exception) => Console.Error.WriteLine("crashlytics: " + exception);
    }
}
