/*
 * Runs an executable with the given arguments without the shell and returns everything it wrote to
 * standard output.
 */
using System.Diagnostics;

namespace WelvoRix
{
    public class OSProcesos
    {
        public static string EjecutarProceso(string archivoPrograma, string cmd)
        {

            using var process = Process.Start(new ProcessStartInfo
            {

                FileName = archivoPrograma,
                Arguments = cmd,
                WindowStyle = ProcessWindowStyle.Normal,                
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });

            // Output is read to the end before WaitForExit, so a child that fills the redirected
            // pipe cannot block both processes.
            string salida = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            return salida;

        }

    }
}
