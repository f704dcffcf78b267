/*
 * Android application class that builds the MAUI app by delegating to MauiProgram.CreateMauiApp,
 * which registers App, the toolkit and fonts.
 */
using Android.App;
using Android.Runtime;

namespace App_CyviRix;

[Application]
public class MainApplication : MauiApplication
{
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
