// Stand-in for the FilenameBuddy library: a content file named by a backslash path relative to the
// Content folder beside the program.
using System;
using System.IO;

namespace FilenameBuddy
{
    public class Filename
    {
        private readonly string m_strRelPath;

        public Filename(string strRelPath)
        {
            m_strRelPath = strRelPath;
        }

        /// <summary>
        /// The full path of the file on this machine.
        /// </summary>
        public string File
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Content", m_strRelPath.Replace('\\', Path.DirectorySeparatorChar)); }
        }

        public string GetRelPathFileNoExt()
        {
            return Path.ChangeExtension(m_strRelPath, null);
        }
    }
}
