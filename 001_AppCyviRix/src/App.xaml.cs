using App_CyviRix.Pages;

namespace App_CyviRix
{
    public partial class App : Application
    {
        /// <summary>
        /// The app starts on AppShell, whose first page is LoginPage; LoginPage pushes MainPage
        /// onto the Shell's navigation stack.
        /// </summary>
        public App()
        {
            InitializeComponent();
            MainPage = new AppShell();
        }
    }
}
