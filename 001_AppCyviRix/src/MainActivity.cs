/*
 * Android launcher activity that hosts the MAUI app; the listed configuration changes, such as
 * rotation, are handled without recreating the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace App_CyviRix;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
