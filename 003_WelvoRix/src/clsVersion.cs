/*
 * Exposes a constant version string through a static read-only property.
 */
using System;

namespace WelvoRix
{
    public class clsVersion
    {

        public static string Version
        {
            get
            {
                return "3.1";
            }
        }

    }
}
