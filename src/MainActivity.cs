/*
 * Serves as the Android launcher activity. It connects the fingerprint and dialog plugins to this
 * activity and keeps a static reference to the latest instance. It passes the title and message
 * extras of launching or new intents to the notification manager service. It also clears focus and
 * hides the keyboard when the user touches outside the focused text field.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Services.LocalNotifications;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Plugin.Fingerprint;
namespace ValviRel.Mobile
{
    /// <summary>
    /// With SingleTop, a notification tap while this activity is on top arrives through OnNewIntent
    /// instead of creating a new activity.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : MauiAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            //Used in FingerPrint Authentication
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            UserDialogs.Init(this);
            base.OnCreate(savedInstanceState);
            // Overwritten each time Android creates this activity, so it refers to the latest
            // instance.
            Instance = this;

            // Handles a notification whose tap started the activity.
            CreateNotificationFromIntent(Intent);

        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // MAUI's platform layer sees the intent before the app-specific notification handling.
            Platform.OnNewIntent(intent);
            CreateNotificationFromIntent(intent);
        }

        static void CreateNotificationFromIntent(Intent intent)
        {
            // Only intents with extras are treated as notifications. A missing title or message
            // key gives null, which is passed on unchanged.
            if (intent?.Extras != null)
            {
                string title = intent.GetStringExtra("title");
                string message = intent.GetStringExtra("message");
                IPlatformApplication.Current.Services.GetService<INotificationManagerService>().ReceiveNotification(title, message);
            }
        }

        /// <summary>
        /// Clears the focus of an edit text and hides the keyboard when the user touches outside of it
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                if (CurrentFocus is EditText editText)
                {
                    int[] location = new int[2];
                    editText.GetLocationOnScreen(location);
                    // Widens the hit area by 100 pixels to the right only. For example, a field at
                    // (50, 300) sized 400 by 80 keeps focus for touches with x from 50 up to about
                    // 550 and y from 300 up to about 380.
                    int tolerance = 100;
                    var viewArea = new Rect(location[0], location[1], editText.Width + tolerance, editText.Height);

                    int x = (int)e.RawX;
                    int y = (int)e.RawY;

                    if (!viewArea.Contains(x, y))
                    {
                        editText.ClearFocus();
                        var imm = GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                        imm?.HideSoftInputFromWindow(editText.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                    }
                }
            }
            // The touch is always dispatched normally, so the tapped view still receives it.
            return base.DispatchTouchEvent(e);
        }
    }
}
