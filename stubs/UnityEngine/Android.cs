// Stand-in for the Unity engine (UnityEngine): the Android Java bridge over a small simulated Java world.
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        static bool onUiThread;                     // the player's own thread has no looper, the UI thread has
        internal readonly string className;
        internal string package;                    // an intent's package
        internal string title, message, positive, negative;
        internal AndroidJavaProxy positiveProxy, negativeProxy;

        public AndroidJavaObject(string className, params object[] args) { this.className = className.Replace('/', '.'); }

        public void Call(string methodName, params object[] args) => Call<AndroidJavaObject>(methodName, args);
        public T Call<T>(string methodName, params object[] args)
        {
            object r = null;
            string Arg(int i) => args != null && args.Length > i ? args[i]?.ToString() : null;
            // Any call not listed below does nothing and returns default in this stub, while Unity
            // calls into Java and throws AndroidJavaException when the method does not exist.
            switch (className + "." + methodName)
            {
                case "android.app.Activity.getPackageManager": r = new AndroidJavaObject("android.content.pm.PackageManager"); break;
                case "android.content.pm.PackageManager.getLaunchIntentForPackage":
                    if (Arg(0) != null && Host.InstalledPackages.Contains(Arg(0))) r = new AndroidJavaObject("android.content.Intent") { package = Arg(0) };
                    break;
                case "android.app.Activity.startActivity":
                    if (args.Length > 0 && args[0] is AndroidJavaObject intent) Host.Report("app", "launched " + intent.package);
                    break;
                case "android.app.AlertDialog$Builder.setTitle": title = Arg(0); r = this; break;
                case "android.app.AlertDialog$Builder.setMessage": message = Arg(0); r = this; break;
                case "android.app.AlertDialog$Builder.setCancelable": r = this; break;
                case "android.app.AlertDialog$Builder.setPositiveButton": positive = Arg(0); positiveProxy = args.ElementAtOrDefault(1) as AndroidJavaProxy; r = this; break;
                case "android.app.AlertDialog$Builder.setNegativeButton": negative = Arg(0); negativeProxy = args.ElementAtOrDefault(1) as AndroidJavaProxy; r = this; break;
                case "android.app.Activity.runOnUiThread":
                    onUiThread = true;
                    // The runnable runs at once on the caller's thread in this stub, while Android
                    // queues it for the UI thread and runOnUiThread returns before it runs.
                    try { (args[0] as AndroidJavaRunnable)?.Invoke(); } finally { onUiThread = false; }
                    break;
                case "android.app.AlertDialog$Builder.create":
                    if (!onUiThread) throw new System.Exception("java.lang.RuntimeException: Can't create handler inside thread that has not called Looper.prepare()");
                    r = new AndroidJavaObject("android.app.AlertDialog") { title = title, message = message, positive = positive, negative = negative, positiveProxy = positiveProxy, negativeProxy = negativeProxy };
                    break;
                case "android.app.AlertDialog.show":
                    Host.Dialog = new AndroidDialogRecord { Title = title, Message = message, Positive = positive, Negative = negative, dialog = this };
                    Host.Report("dialog", title + " | " + message + " | " + positive + " / " + negative);
                    break;
            }
            return r is T t ? t : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName)
        {
            object r = className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity") : null;
            return r is T t ? t : default;
        }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }

    public class AndroidDialogRecord
    {
        public string Title, Message, Positive, Negative;
        internal AndroidJavaObject dialog;
        // Presses a button, which closes the dialog: the proxy's onClick(dialog, which) as Android would call it (-1 positive, -2 negative).
        public void Press(bool positive)
        {
            if (Host.Dialog == this) Host.Dialog = null;
            var proxy = positive ? dialog.positiveProxy : dialog.negativeProxy;
            var m = proxy?.GetType().GetMethod("onClick", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            try { m?.Invoke(proxy, new object[] { dialog, positive ? -1 : -2 }); }
            catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
        }
    }
}
