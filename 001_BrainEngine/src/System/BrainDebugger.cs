/*
 * In-memory logger: after Initialize, each Log call appends a line to one string, and Dumptofile
 * writes the whole string to the chosen file, replacing its contents. Before Initialize, Log and
 * Dumptofile do nothing.
 */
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
        /// Enables logging: lines are kept in memory until Dumptofile writes them to savefile.
        /// </summary>
        static public void Initialize(string savefile)
        {
            m_Filetosave = savefile;
            // Initialize empties the buffer, so lines from an earlier session are discarded.
            m_LogFile = "";
            m_EnableLogging = true;
        }

        static public void Log(Exception e)
        {
            Log(e.ToString());
        }

        static public void Log(string s)
        {
            if (m_EnableLogging)
                m_LogFile += s + Environment.NewLine;
        }

        static public void Dumptofile()
        {
            if (m_EnableLogging)
                IO.File.WriteAllText(m_Filetosave, m_LogFile);
        }
        
    }
}
