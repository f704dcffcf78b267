namespace App_CyviRix
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// This shell's only route is LoginPage, and App sets MainPage directly without using it.
        /// </summary>
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
