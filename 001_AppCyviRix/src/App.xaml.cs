using App_CyviRix.Pages;

namespace App_CyviRix
{
    public partial class App : Application
    {
        /// <summary>
        /// NavigationPage wraps MainPage so pages can be pushed onto a stack, and AppShell is not
        /// used at startup.
        /// </summary>
        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new MainPage());
        }
    }
}
