namespace App_CyviRix
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// This shell's only route is LoginPage; App starts on it.
        /// </summary>
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
