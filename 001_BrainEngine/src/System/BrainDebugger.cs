using System;
using Microsoft.Xna.Framework;

namespace System
{
    static public class BrainDebugger
    {
        static string m_LogFile;

        private static bool m_EnableLogging = false;

        static string m_Filetosave;

        /// <summary>
        /// Every logging entry point is an empty body, so calls have no effect.
        /// </summary>
        static public void Initialize(string savefile)
        {
        }

        static public void Log(Exception e)
        {

        }

        static public void Log(string s)
        {
            
        }

        static public void Dumptofile()
        {
            
        }
        
    }
}
