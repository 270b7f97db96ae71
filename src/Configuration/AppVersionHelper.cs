using System;
using System.IO;
using Abp.Reflection.Extensions;

namespace WeOnlineApp.Configuration
{
    public class AppVersionHelper
    {
        /// <summary>
        /// Kept by hand and must match CalrivexConsts.Version.
        /// </summary>
        public const string Version = "2.1.0";
        /// <summary>
        /// Taken from the assembly file's write time, so copying or rebuilding changes it.
        /// </summary>
        public static DateTime ReleaseDate => new FileInfo(typeof(AppVersionHelper).GetAssembly().Location).LastWriteTime;
    }
}
