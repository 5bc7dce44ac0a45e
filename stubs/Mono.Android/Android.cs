// Stand-in for the Android platform (Mono.Android and the Material binding): the members the Android
// head calls, and the app's process (ActivityThread) that starts and finishes its activities on the
// main thread. The display is a phone's in portrait. Nothing renders, so views have no children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }

    public static class ResourceIdManager
    {
        /// <summary>Android would renumber the resource ids of libraries here; the head has none.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public class Object : IJavaObject
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        /// <summary>"window" gives the window manager; other services are not on this phone.</summary>
        public Java.Lang.Object GetSystemService(string name) => name == "window" ? new WindowManager() : null;

        class WindowManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        internal readonly Type ActivityType;
        internal ActivityFlags Flags;

        public Intent(Context packageContext, Type type) => ActivityType = type;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0,
        Rotation90,
        Rotation180,
        Rotation270,
    }

    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class View : Java.Lang.Object
    {
    }

    public class ViewGroup : View
    {
        public View GetChildAt(int index) => null;
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public static class LabelVisibilityMode
    {
        public const int LabelVisibilityLabeled = 1;
    }

    public class BottomNavigationView : ViewGroup
    {
        public int LabelVisibilityMode { get; set; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        internal ActivityThread Process;

        public bool IsFinishing { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create() => OnCreate(null);

        /// <summary>The system back button: by default it finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>Creates and starts the intent's activity once the work now on the main thread is done.</summary>
        public void StartActivity(Intent intent) => Process.Looper.Post(() => Process.Start(intent));

        public void Finish() => Process.Finish(this);
    }

    /// <summary>
    /// The app's process: its main thread and its activities. Starting one ends the one before, as
    /// if Android had killed it: its main thread stops and its activities are dropped.
    /// </summary>
    public sealed class ActivityThread
    {
        readonly List<Activity> _activities = new List<Activity>();

        ActivityThread() => Looper = new Looper();

        public static ActivityThread Current { get; private set; }

        public Looper Looper { get; }

        /// <summary>The running activities, the one on screen last. Read it on the main thread.</summary>
        public IReadOnlyList<Activity> Activities => _activities;

        /// <summary>Starts a new process for the app.</summary>
        public static ActivityThread Start()
        {
            Current?.Looper.Quit();
            return Current = new ActivityThread();
        }

        /// <summary>Creates and starts the activity on the main thread.</summary>
        public void Launch(Type activityType) => Looper.Post(() => Create(activityType));

        internal void Start(Intent intent)
        {
            var running = _activities.FindLastIndex(a => a.GetType() == intent.ActivityType);
            if (running >= 0 && intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                while (_activities.Count > running + 1)
                    Finish(_activities[_activities.Count - 1]);
                if (intent.Flags.HasFlag(ActivityFlags.SingleTop))
                    return;
                Finish(_activities[running]);
            }
            Create(intent.ActivityType);
        }

        void Create(Type activityType)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Process = this;
            _activities.Add(activity);
            activity.Create();
        }

        internal void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            _activities.Remove(activity);
        }
    }
}
