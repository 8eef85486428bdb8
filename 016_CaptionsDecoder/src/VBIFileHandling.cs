/*
 * Collects VBI data and a text index of byte offsets in two memory buffers, then writes them to
 * "<name>.vbi" and "<name>.idx" on close. Call CreateVBIFile first, then any mix of WriteToVBIFile
 * and WriteOffset, then CloseVBIFile. Writes made before CreateVBIFile, or after closing, do
 * nothing and still report success.
 */
using System;
using System.IO;


namespace Captions_Decoder
{
	public class VBIFileHandling
	{
		private string m_sVBIFileName;
		private string m_sMetaFile;

		private BinaryWriter m_VBIWriter;
		private MemoryStream m_VBIStream;

		private MemoryStream m_MetafileStream;
		private StreamWriter m_MetafileStreamWriter;

		/// <summary>
		/// Kept private so that every instance is created with a base file name.
		/// </summary>
		private VBIFileHandling()
		{
		}

		/// <summary>
		/// The finalizer writes out buffers that were never closed; after an explicit close, it
		/// finds nulls and does nothing.
		/// </summary>
		~VBIFileHandling()
		{
			CloseVBIFile();
		}

		/// <summary>
		/// Both output names come from the same base, so "clip" gives clip.vbi and clip.idx.
		/// </summary>
		public VBIFileHandling(string sFileName)
		{
			m_sVBIFileName = sFileName + ".vbi";
			m_sMetaFile = sFileName + ".idx";
		}

		/// <summary>
		/// The index starts with the filename line, then a blank line caused by the extra "\n",
		/// then offset 0 marking the start of the first record.
		/// </summary>
		public bool CreateVBIFile()
		{
			try
			{
				m_VBIStream = new MemoryStream();
				m_VBIWriter = new BinaryWriter(m_VBIStream);

				m_MetafileStream = new MemoryStream();
				m_MetafileStreamWriter = new StreamWriter(m_MetafileStream);

				if (m_MetafileStreamWriter != null)
				{
					m_MetafileStreamWriter.WriteLine("Filename=" + m_sVBIFileName + "\n");
				}

				WriteOffset();
			}
			catch
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Appends the VBI buffer's current length as a decimal line, marking where the next record
		/// starts; after 48 bytes have been written, it appends "48".
		/// </summary>
		public bool WriteOffset()
		{
			try
			{
				if (m_MetafileStreamWriter != null)
				{
					m_MetafileStreamWriter.WriteLine(m_VBIStream.Length.ToString());
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public bool WriteToVBIFile(Byte[] buffer, int iNumBytes)
		{
			try
			{
				if (m_VBIWriter != null)
				{
					m_VBIWriter.Write(buffer, 0, iNumBytes);
				}
			}
			catch
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// BinaryWriter stores the int as four little-endian bytes.
		/// </summary>
		public bool WriteToVBIFile(int iValue)
		{
			try
			{
				if (m_VBIWriter != null)
				{
					m_VBIWriter.Write(iValue);
				}
			}
			catch
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Both files are created or overwritten only when all four buffers exist; otherwise it
		/// returns true without writing anything.
		/// </summary>
		public bool CloseVBIFile()
		{
			try
			{
				if ((m_VBIWriter != null) &&
					(m_VBIStream != null) &&
					(m_MetafileStream != null) &&
					(m_MetafileStreamWriter != null))
				{
					m_VBIWriter.Flush();

					FileStream VBIFileStream = new FileStream(m_sVBIFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
					m_VBIStream.WriteTo(VBIFileStream);
					VBIFileStream.Close();
					
					m_VBIStream.Close();
					m_VBIWriter.Close();
					
					// Nulling the fields makes a second close, including the finalizer's, do
					// nothing.
					m_VBIWriter = null;
					m_VBIStream = null;
					
					m_MetafileStreamWriter.Flush();

					VBIFileStream = new FileStream(m_sMetaFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
					m_MetafileStream.WriteTo(VBIFileStream);
					VBIFileStream.Close();

					m_MetafileStream.Close();
					m_MetafileStreamWriter.Close();
					
					m_MetafileStream = null;
					m_MetafileStreamWriter = null;
				}
			}
			catch
			{
				return false;
			}

            return true;
		}
	}
}
