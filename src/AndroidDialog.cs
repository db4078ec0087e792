/*
 * Shows a native Android yes/no dialog from Unity. Start fills the title, message and button
 * labels from the localization manager. ShowDialog later builds an AlertDialog through JNI with
 * those strings. The yes button quits the application, and the no button only closes the dialog.
 * ShowDialog relies on Start having run first, since the four strings are read only there.
 */
using UnityEngine;

public class AndroidDialog : MonoBehaviour
{
    private string mTitle;
    private string mMessage;
    private string mYes;
    private string mNo;

    /// <summary>
    /// A Java-side click listener made from C#: the proxy implements Android's
    /// DialogInterface.OnClickListener, so Android calls onClick on it when the button is pressed.
    /// </summary>
    private class PositiveButtonListner : AndroidJavaProxy
    {
        public PositiveButtonListner(AndroidDialog d) :
        base("android.content.DialogInterface$OnClickListener")
        {
        }
        public void onClick(AndroidJavaObject obj, int value)
        {
            Application.Quit();
        }
    }
    private class NegativeButtonListner : AndroidJavaProxy
    {
        private AndroidDialog mDialog;
        public NegativeButtonListner(AndroidDialog d) :
        base("android.content.DialogInterface$OnClickListener")
        {
        }
        public void onClick(AndroidJavaObject obj, int value)
        { }
    }

    private void Start()
    {
        mTitle = LocalizationManager.instance.GetLocalizedValue("android_dialog_title");
        // The product name fills the first format placeholder of the localized message.
        mMessage = string.Format(LocalizationManager.instance.GetLocalizedValue("android_dialog_message"), Application.productName);
        mYes = LocalizationManager.instance.GetLocalizedValue("yes");
        mNo = LocalizationManager.instance.GetLocalizedValue("no");
    }
    public void ShowDialog()
    {
        Debug.Log("com.unity3d.player.UnityPlayer");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        Debug.Log("currentActivity");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Built and shown on the UI thread, which has the looper that a dialog needs.
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject builder = new AndroidJavaObject("android/app/AlertDialog$Builder", currentActivity);
            builder.Call<AndroidJavaObject>("setTitle", mTitle);
            builder.Call<AndroidJavaObject>("setMessage", mMessage);
            // Cancelable lets the back key dismiss the dialog without pressing either button.
            builder.Call<AndroidJavaObject>("setCancelable", true);
            builder.Call<AndroidJavaObject>("setPositiveButton", mYes,
                new PositiveButtonListner(this));
            builder.Call<AndroidJavaObject>("setNegativeButton", mNo,
                new NegativeButtonListner(this));
            AndroidJavaObject dialog = builder.Call<AndroidJavaObject>("create");
            dialog.Call("show");
        }));
    }
}
