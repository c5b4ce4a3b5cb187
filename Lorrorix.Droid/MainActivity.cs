/*
 * Launcher activity that starts the Xamarin.Forms app in portrait with forced night mode. OnCreate
 * checks Google Play services, starts Firebase and sends pending Crashlytics reports. It then
 * initialises Forms, Essentials, ads, popups, image caching, effects, dependency services and
 * LibVLC, loads App, and makes the soft keyboard resize the window. Permission results go to
 * Essentials before the base class, and Back presses go through the popup library first.
 */
using System;
using Xamarin.Forms.Platform.Android;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Essentials;
using Android.Views;
using Lorrorix.Services;
using Xamarin.Forms;
using Lorrorix.Helpers;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using Android.Preferences;
using Lorrorix;
using Akavache;
using LibVLCSharp;
using Android.Gms.Ads;
using Android.Gms.Common;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Rg.Plugins.Popup.Services;
using Lorrorix.Api;
using Android.Gms.Ads.Identifier;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Java.IO;
using Plugin.FirebaseCrashlytics;
using XamEffects.Droid;
using FFImageLoading.Forms.Platform;
using LibVLCSharp.Forms.Platforms.Android;
using Plugin.MtAdmob;

namespace Lorrorix.Droid
{
    /// <summary>
    /// Changes listed in ConfigurationChanges are handled by the running activity instead of
    /// recreating it, so rotating, resizing or switching UI mode does not rerun OnCreate.
    /// </summary>
    [Activity(Label = "Lorrorix", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ResizeableActivity = false, WindowSoftInputMode = SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize )]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Set on each OnCreate and never cleared here, so it holds the most recently created
        /// activity, even after that activity is destroyed.
        /// </summary>
        public static MainActivity Instance;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Instance = this;
            // Forces night mode whatever the system setting is.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;          

            // The theme is applied before base.OnCreate, so the window is built with it.
            SetTheme(Resource.Style.MainTheme);
            // Both layouts are assigned before base.OnCreate, because FormsAppCompatActivity uses
            // them while it creates its views.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            // The result is discarded. Even when the check calls Finish, OnCreate goes on through
            // all of its remaining steps.
            IsPlayServicesAvailable();
            // Firebase is initialised first, because the next line uses the Crashlytics instance.
            FirebaseApp.InitializeApp(this);            
            FirebaseCrashlytics.Instance.SendUnsentReports();
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            MobileAds.Initialize(ApplicationContext);

            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            Effects.Init();
            DependencyService.Register<IDeviceService>();
            DependencyService.Register<IToastService>();
            LibVLCSharp.Forms.Platforms.Android.Platform.Init(this);
            // Runs after every library Init above, so App is constructed with all of them ready.
            LoadApplication(new App());
            
            // Must follow LoadApplication, because Application.Current is only set once App has
            // been loaded.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), WindowSoftInputModeAdjust.Resize);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials gets the result first, so its pending permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        }
        public override void OnBackPressed()
        {
            // Without open popups the handler runs the normal Back; otherwise the popup library
            // closes the top popup itself.
            Rg.Plugins.Popup.Popup.SendBackPressed(() => { base.OnBackPressed(); });
        }
        /// <summary>
        /// Returns true only when the check reports Success. A user-resolvable error is logged with
        /// the library's message and returns false. Any other error logs a fixed message, finishes
        /// the activity and returns false. An exception is logged and returns false.
        /// </summary>
        private bool IsPlayServicesAvailable()
        {
            try
            {
                int resultCode = GoogleApiAvailabilityLight.Instance.IsGooglePlayServicesAvailable(this);
                if (resultCode != ConnectionResult.Success)
                {
                    if (GoogleApiAvailabilityLight.Instance.IsUserResolvableError(resultCode))
                    {
                        string errorString = GoogleApiAvailabilityLight.Instance.GetErrorString(resultCode);
                        App.LogInfo(MethodBase.GetCurrentMethod().Name + ":  " + errorString);
                    }
                    else
                    {
                        string err = "Google Play Service: This device is not supported";
                        App.LogInfo(MethodBase.GetCurrentMethod().Name + ":  " + err);
                        // Finish only asks for the activity to close. Control still returns to
                        // OnCreate, which keeps going.
                        Finish();
                    }
                    return false;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ":  " + ex.Message, ex);
                return false;
            }

        }
    }
}
