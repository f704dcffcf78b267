using System.Threading.Tasks;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Networking;
using System;

namespace App_CyviRix
{
    class cVariables
    {
        // busqueda del archivo del acceso directo a las imagenes/fotos //
        public static string pathIni = Path.Combine(FileSystem.AppDataDirectory, "paths.ini");   
        public static string pathCsv = Path.Combine(FileSystem.AppDataDirectory, "dir_censo");
        public static string pathImgs;
        public static string user_email;  // usuario que lanza app

        public static string fileCsv;
        public static int ciclo;
        public static int perMon = 1;

        // inf para alerta popup //
        public static bool alertIsSimple;
        public static string alertMsgDisplay;

        // validacion del archivo .ini //
        public static bool valida_ArchIni()
        {
            if (File.Exists(pathIni))
            {
                // lee ruta del archivo con el acceso directo a la carpeta de imagenes/fotos //
                string[] fileBuf = File.ReadAllLines(pathIni);       // lee archivo
                // Only the first line is read, and an empty file makes this index throw.
                pathImgs = fileBuf[0];

                return true;
            }

            return false;
        }

        // seleccion del folder de imagenes //
        public static async Task<string> seleccion_Carpeta()
        {
            // muestra pantalla de windows/android con el ambiente de trabajo (default: escritorio/MisPropiedades) //
            var fpr = await FolderPicker.PickAsync(CancellationToken.None);

            // On cancel or failure pathImgs stays unchanged and the caller gets "Vacio".
            if (fpr.IsSuccessful)
            {
                // ruta seleccionada del folder de imagenes (default: escritorio/MisPropiedades/CyviRix/dir_imagenes) //
                pathImgs = Path.Combine(fpr.Folder.Path, "cyvirix", "dir_imagenes");  // variable global con la ruta del folder de imagenes //

                // This returns the picked root, not pathImgs.
                return fpr.Folder.Path;
            }
            else
                return "Vacio";
        }

        // creacion del archivo con la ruta del acceso directo a las imágenes (fotos) de los asistentes //
        public static void crea_ArchIni()
        {
            // crea archivo ini //
            File.WriteAllText(pathIni, pathImgs);   // nombre ruta archivo, texto a escribir (accesos directos a imagenes/fotos) //
        }

        // valida la existencia de la carpeta raiz del archivo .csv y de la carpeta donde se escribiran las fotos para asistencia personal (en caso de existir)//
        public static void valida_CarpetasImgs()
        {
            // dir_censo //
            if (!Directory.Exists(pathCsv))
            {
                Directory.CreateDirectory(pathCsv);
            }

            // dir_imagenes //
            if (!Directory.Exists(pathImgs))
            {
                Directory.CreateDirectory(pathImgs);
            }
        }

        // alerta //
        public static void param_AlertPopup(bool _isSimple, string _msgDisplay)
        {
            alertIsSimple = _isSimple;
            alertMsgDisplay = _msgDisplay;
        }

        // validacion conexion //
        public static bool valida_Conexion()
        {
            var access = Connectivity.Current.NetworkAccess;
            bool hayConexion = true;

            // Only None counts as offline, so Local or ConstrainedInternet access returns true.
            if (access == NetworkAccess.None)
            {
                // no hay conexion //
                hayConexion = false;
            }
            return hayConexion;
        }

        // calcula ciclos //
        public static int calcula_Ciclo(DateTime hora)
        {
            int ret_ciclo;

            if (perMon == 1)      // mensual //
            {
                int d = 1;
                ret_ciclo = (hora.Month * 2 - d) * 2;
            }
            else      // quincenal //
            {
                int d = (hora.Day <= 15) ? 1 : 0;
                ret_ciclo = (hora.Month * 2 - d) * 2;
            }

            return ret_ciclo;
        }

        // efecto de click en frame //
        public static async void frame_TouchEffect(Frame fme)
        {
            int taskDelay = 20;

            { 
				// The fade runs from 0.9 down toward 0.5, and the next loop brings it back up to
				// 1.0 in 0.1 steps.
				for (double effect = 0.90; effect >= 0.5; effect -= 0.10)
				{
					await fme.Dispatcher.DispatchAsync(() => fme.Opacity = effect);

					if (effect > 0.5)
						System.Threading.Thread.Sleep(taskDelay);
				}
			}

            {
                for (double effect = 0.60; effect <= 1.0; effect += 0.10)
                {
                    await fme.Dispatcher.DispatchAsync(() => fme.Opacity = effect);

                    if (effect < 1.0)
                        System.Threading.Thread.Sleep(taskDelay);
                }
            }
        }
    }
}
