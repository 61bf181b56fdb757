/*
 * Where the application is installed: the folder that holds this library, beside the main
 * program (HPSF.exe).
 */
using System.IO;
using System.Reflection;

namespace IXVEVO.SupportFramework.Common.AppProperties
{
    public static class SupportAssistantCommon
    {
        /// <summary>
        /// The application folder, ending with a directory separator.
        /// </summary>
        public static string MainAppPath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
            }
        }
    }
}
