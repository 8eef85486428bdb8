using System;
using System.Linq;

using System.IO;

namespace SubtitleConverter
{
    /// <summary>
    /// Reads a text file one line at a time. OpenFile must succeed before ReadNextLine is called.
    /// </summary>
    public class TextFileReader
    {
        private StreamReader m_file;
        private string m_sFileName;

        private TextFileReader()
        {

        }
        public TextFileReader(string sFileName)
        {
            m_sFileName = sFileName;
        }

        /// <summary>
        /// The reader is closed when the end of the file is reached; the finalizer closes it
        /// if the file was not read to the end.
        /// </summary>
        ~TextFileReader()
        {
            if (m_file != null)
                m_file.Close();
        }

        public bool OpenFile()
        {
            bool bRetValue = true;
            try
            {
                // Any failure to open, such as a missing file or a bad path, is reported as false
                // rather than as an exception.
                m_file = new StreamReader(m_sFileName);
            }
            catch (Exception)
            {
                bRetValue = false;
            }
            return bRetValue;
        }

        /// <summary>
        /// Reads the next line from the .txt file. Returns null on End Of File
        /// </summary>
        /// <returns></returns>
        public string ReadNextLine()
        {
            string sLine = m_file.ReadLine();
            if (sLine == null)
            {
                m_file.Close();
                m_file = StreamReader.Null;
            }
            return sLine;
        }


    }
}
