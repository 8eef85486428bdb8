/*
 * Command-line entry point: it builds a CaptionsDecoders from positional arguments and runs one of
 * its TS, MPG or GXF decode passes. With no arguments it decodes a fixed sample file instead. Two
 * standalone hex and byte conversion helpers sit alongside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Captions_Decoder
{
	class Program
	{
		/// <summary>
		/// Parses each pair of hex digits found at even offsets into one byte, so "0A1F" gives
		/// {0x0A, 0x1F}. An odd-length string throws, because the last Substring asks for a
		/// character past the end.
		/// </summary>
		public static byte[] StringToByteArray(string hex)
		{
			return Enumerable.Range(0, hex.Length)
							 .Where(x => x % 2 == 0)
							 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
							 .ToArray();
		}
		
		/// <summary>
		/// Copies the raw UTF-16 code units with no encoding step, two bytes per char in the
		/// machine's byte order, so "AB" yields four bytes.
		/// </summary>
		private static byte[] GetBytes(string str)
		{
			  byte[] bytes = new byte[str.Length * sizeof(char)];
			  System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			  return bytes;
		}

		static void Main(string[] args)
		{
			// With no arguments, runs a fixed MPG decode with debug on and waits for a key so the
			// console stays open.
			if (args.Length == 0)
			{
				CaptionsDecoders decoder = new CaptionsDecoders(@"Z:\Samples\SYTAVIA NYC\PKG - File with Caption position issue\HD_VOD_BETTY_03202019.mpg", true, @"c:\Temp", false, false, false);

				decoder.DecodeMPGStream(29.97, -1, true);

				List<Dorvorio.SubtitleEdit.Logic.Subtitle> subtitles = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
				Console.WriteLine("Press a key to exit");
				Console.ReadKey();
				return;
			}

			// Needs at least eight arguments. A flag counts as set only when its trimmed text is
			// "1", and one to seven arguments do nothing at all.
			if (args.Length > 7)
			{
				bool bDebug = (args[1].Trim() == "1");
				bool bTimeCodesIncorporateMSecs = (args[4].Trim() == "1");
				bool bDropFrame = (args[5].Trim() == "1");
                bool bCompileForBell = (args[6].Trim() == "1");
				
				
                CaptionsDecoders captionsDecoder = new CaptionsDecoders(args[0].Trim(), bDebug, args[2].Trim(), bDropFrame, bCompileForBell, false);

				double dblVideoFramerate = Double.Parse(args[3].Trim());

				// The eighth argument picks the decoder: "1" TS, "2" MPG, "3" GXF; any other value
				// decodes nothing. For MPG and GXF an optional ninth argument gives the ECM
				// service PID, defaulting to -1.
				if (args[7] == "1")
				{
					captionsDecoder.DecodeTSStream(dblVideoFramerate, bTimeCodesIncorporateMSecs);
				}
				
				else if (args[7] == "2")
				{
					int iECMServicePID = -1;

					if (args.Length > 8)
					{
						iECMServicePID = Int32.Parse(args[8].Trim());
					}

					captionsDecoder.DecodeMPGStream(dblVideoFramerate, iECMServicePID, bTimeCodesIncorporateMSecs);
				}
				
				else if (args[7] == "3")
				{
					int iECMServicePID = -1;

					if (args.Length > 8)
					{
						iECMServicePID = Int32.Parse(args[8].Trim());
					}

					captionsDecoder.DecodeGXFStream(dblVideoFramerate, iECMServicePID, bTimeCodesIncorporateMSecs);
				}
			}
		}
    }
}
