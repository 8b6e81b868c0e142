/*
 * Launcher activity with the splash theme that forwards to MainActivity. OnCreate starts
 * MainActivity at once, copying any launch extras so they reach it. OnResume then starts
 * MainActivity again from a background task, without those extras. NoHistory drops the splash from
 * the back stack once it is left.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.App;
using System;
using System.Threading.Tasks;

namespace MitaRo.Droid
{
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            InvokeMainActivity();
        }

        private void InvokeMainActivity()
        {
            Intent startupIntent = new Intent(this, typeof(MainActivity));
            // Extras are present only when the launching intent carried some; copying them passes
            // them on unchanged.
            if (Intent.Extras != null)
            {
                startupIntent.PutExtras(Intent.Extras);
            }
            startupIntent.AddFlags(ActivityFlags.NoAnimation);
            StartActivity(startupIntent);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The task runs on the default scheduler, so SimulateStartup starts on a thread-pool
            // thread rather than the UI thread.
            Task startupWork = new Task(() =>
            {
                SimulateStartup(); //Normally called after oncreate
            });
            startupWork.Start();
        }

        async void SimulateStartup()
        {
            await Task.Delay(1);
            // Uses the application context and a plain intent, so no launch extras are carried.
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
        
    }
}
