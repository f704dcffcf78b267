// Stand-in for CommunityToolkit.Maui's builder extensions: the app calls them while it is built,
// and nothing needs registering for the popup and folder picker stand-ins.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }

        public static MauiAppBuilder UseMauiCommunityToolkitMediaElement(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}
