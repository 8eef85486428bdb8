/*
 * Pulls closed-caption data out of MPEG transport streams and MPEG video elementary streams,
 * replays it through the 608/708 caption decoding shared by the partial class, and writes the
 * results as AST files. DecodeTSStream and DecodeMPGStream each run a resumable byte-scanning
 * state machine that carries unread bytes across reads and collects one record per picture. Only
 * after the whole file is read are those records sorted and fed to ProcessCCDataPacket or
 * ProcessCCDataPacketSCTE20. The 708 packet assembly keeps its progress in fields between calls,
 * so triplets must arrive in order, and each new packet start resets that progress.
 */
using System;
using System.IO;
using Dorvorio.SubtitleEdit.Logic.TransportStream;
using System.Collections.Generic;
using SubtitleConverter;
using SubtitleConverter.Converters;

namespace Captions_Decoder
{
	using System.Linq;

	public partial class CaptionsDecoders
	{
		/// <summary>
		/// Groups consecutive entries whose BeginTime and EndTime both equal those of the entry
		/// just before, hands each finished run to MergeProperties and appends what it returns; a
		/// null result drops that run. The last run is appended as it stands, without
		/// MergeProperties. Example: times A, A, B give MergeProperties([p0, p1]) followed by p2
		/// unchanged. A null list yields an empty list.
		/// </summary>
		List<ASTSubtitleProperty> MergeASTOnSameLine(List<ASTSubtitleProperty> astPropertyList)
		{
			List<ASTSubtitleProperty> asTSubtitleProperties = new List<ASTSubtitleProperty>();
			List<ASTSubtitleProperty> properties = new List<ASTSubtitleProperty>();

			if (astPropertyList != null)
			{					
				ASTSubtitleProperty prevProp = null;
				for (int i = 0; i < astPropertyList.Count; i++)
				{
					var sProp1BeginTime = astPropertyList[i].BeginTime;
					var sProp1EndTime = astPropertyList[i].EndTime;

					if (i == 0)
					{
						properties.Add(astPropertyList[i]);
					}
					else
					{
						// prevProp is set at the end of each pass, so from the second element on
						// it is the entry just before i.
						if (prevProp.BeginTime == sProp1BeginTime && prevProp.EndTime == sProp1EndTime)
						{
							properties.Add(astPropertyList[i]);
						}
						else
						{
							List<ASTSubtitleProperty> asTSubtitleProperties1 = MergeProperties(properties);
							if (asTSubtitleProperties1 != null)
							{
								foreach (ASTSubtitleProperty prop in asTSubtitleProperties1)
								{
									asTSubtitleProperties.Add(prop);
								}
							}
							properties = new List<ASTSubtitleProperty>();
							properties.Add(astPropertyList[i]);
						}
					}
					prevProp = astPropertyList[i];
				}
				
				foreach (ASTSubtitleProperty prop in properties)
				{
					asTSubtitleProperties.Add(prop);
				}
			}

			return asTSubtitleProperties;
		}

		/// <summary>
		/// Finishes the field 1 608 track collected from SCTE 20 data and writes it as
		/// 608CCSD20.ast in sFolder, or in m_sOutDirectory when sFolder is null; the path is joined
		/// with a backslash. Nothing is written when no subtitle was collected.
		/// </summary>
		public void WriteSCTE20CaptionsToASTFiles(string sFolder = null)
		{
			string sOutFolder = sFolder == null ? m_sOutDirectory : sFolder;

			//Update MAX_COL to 32 so that ASTWriter will not insert new line characters
			astSubtitle608_Field1[0].MaxCols = m_i608MaxCols;
			//Set begin time of last subtitle assumed to be the last frame.
			if (astSubtitle608_Field1[0].properties.Count > 0 && astSubtitle608_Field1[0].properties[astSubtitle608_Field1[0].properties.Count - 1].BeginTime == null)
			{
				astSubtitle608_Field1[0].properties[astSubtitle608_Field1[0].properties.Count - 1].BeginTime = ConvertFrameToTime(m_iCurrentFrame);
			}
			// SetEndTime runs even on an empty track; only the write below is guarded by the
			// count.
			SetEndTime(astSubtitle608_Field1[0], m_iNum608Text_Field1[0]);

			if (astSubtitle608_Field1[0].properties.Count > 0)
			{
				new ASTFileWriter(sOutFolder + "\\608CCSD20.ast").ConvertToAST(astSubtitle608_Field1[0], 0, m_bIgnorePositioning, false);
			}
		}

		/// <summary>
		/// Reads the playlist as UTF-8 and returns every trimmed line not starting with '#', joined
		/// to the playlist's own folder; Path.Combine returns a rooted line unchanged. Any
		/// exception is swallowed and the entries gathered so far are returned, so an unreadable
		/// file gives an empty list.
		/// </summary>
		List<string> GetFilesInM3U8(string sFile)
		{
			List<string> sVideoFiles = new List<string>();
			try
			{
				string sFolderName = Path.GetDirectoryName(sFile);
				StreamReader sReader = new StreamReader(sFile, System.Text.Encoding.UTF8);

				while (!sReader.EndOfStream)
				{
					string sFileName = sReader.ReadLine().Trim();
					if (!sFileName.StartsWith("#"))
						sVideoFiles.Add(Path.Combine(sFolderName, sFileName));
				}
				sReader.Close();
			}
			catch (Exception ce)
			{
			}
			return sVideoFiles;
		}

		/// <summary>
		/// Reads m_sFilename in blocks of TS_PACKETS_BLOCK bytes, cuts each block into
		/// TS_PACKET_SIZE packets and joins video payloads into a running buffer that a GA_94 /
		/// USER_DATA_TYPE_CODE / CDP state machine scans. Each video packet that starts a payload
		/// unit opens a new CDP, timed by its PTS, and cc_data found afterwards is added to it.
		/// After the file, ProcessCDPList replays the CDPs in PTS order and the 708 track is
		/// written; exceptions reach the caller.
		/// </summary>
		public void DecodeTSStream(double dblFrameRate, bool bOutputProgress = false)
		{
			m_dblFramRate = dblFrameRate;

			List<CDP> CDPList = new List<CDP>();
			int progressPercentage = 0;
			try
			{
				byte[] buf = new byte[TS_PACKETS_BLOCK];
				int read;

				TSReadStage eReadStage = TSReadStage.GA_94;

				bool em_data_flag = false;
				int cc_count = 0;
				bool isVideo = false;
				CDP b = null;
				// The marker searched for at the GA_94 stage; the later stages only look at bytes
				// after it.
				byte[] gaSeq = new byte[] { 0x47, 0x41, 0x39, 0x34 };
				// leftover counts the unread bytes at the end of the previous payload that a stage
				// could not finish; q2 is the length of the data in packetbuffer, so those bytes
				// sit at packetbuffer[q2 - leftover .. q2).
				int leftover = 0;
				int q2 = 0;
				byte[] packetbuffer = new byte[EXTRA_LEADING_BUFFER_BYTES];
				byte[] data = new byte[TS_PACKET_SIZE];

				long iFullSize = new FileInfo(m_sFilename).Length;
				long iProgress = 0;

				using (Stream src = File.OpenRead(m_sFilename))
				{
					while ((read = src.Read(buf, 0, buf.Length)) > 0)
					{
						iProgress += read;
						if (bOutputProgress)
						{
							progressPercentage = (int)(((double)iProgress / (double)iFullSize) * 100);
							Console.WriteLine("Packet decoding=" + progressPercentage.ToString() + "%");
						}

						for (int i = 0; i < read; i += TS_PACKET_SIZE)
						{
							Buffer.BlockCopy(buf, i, data, 0, Math.Min(TS_PACKET_SIZE, read - i));
							var p = new Packet(data);
							int payloadLength = 0;
							if (p.Payload != null)
							{
								payloadLength = p.Payload.Length;
								// Builds the new buffer as the carried bytes followed by this
								// payload, so stages keep indexing from 0 across a packet
								// boundary; both copies read the old packetbuffer, which is
								// replaced only afterwards. Example: leftover 2 and a 184-byte
								// payload put the old tail at 0..1 and the payload from 2.
								// leftover must stay within EXTRA_LEADING_BUFFER_BYTES.
								byte[] newbuffer = new byte[payloadLength + EXTRA_LEADING_BUFFER_BYTES];
								Buffer.BlockCopy(p.Payload, 0, newbuffer, leftover, payloadLength);
								Buffer.BlockCopy(packetbuffer, q2 - leftover, newbuffer, 0, leftover);
								packetbuffer = newbuffer;
							}

							// A video packet sets isVideo; a non-video packet clears it only when
							// it starts a payload unit, so packets without that flag keep the
							// previous decision.
							if (p.IsVideoStream)
							{
								isVideo = true;
								var iContinuityCounter = p.ContinuityCounter;
							}

							else if (p.PayloadUnitStartIndicator && !p.IsVideoStream)
							{
								isVideo = false;
							}
								
							if (isVideo && p.Payload != null)
							{
								// The PES header begins at the new payload, which sits leftover
								// bytes into packetbuffer, hence the + leftover on each index. The
								// top two bits of header byte 7 are the PTS_DTS flags; 2 or 3
								// means a PTS follows at byte 9.
								if (p.PayloadUnitStartIndicator)
								{
									b = new CDP();
									CDPList.Add(b);
									//Extract PTS
									int iPTSVal = packetbuffer[7 + leftover] >> 6;

									ulong pts;
									int ctr = 9 + leftover;

									//if PTS included
									if (iPTSVal == 2 || iPTSVal == 3)
									{
										// The 33-bit PTS is spread over five bytes with marker
										// bits; the masks and shifts drop the markers, and (pts +
										// 45) / 90 rounded turns 90 kHz ticks into milliseconds.
										// Example: 3003 ticks give 3048 / 90 = 33.87, stored as
										// 34.
										pts = (ulong)(packetbuffer[ctr + 4] >> 1);
										pts += (ulong)packetbuffer[ctr + 3] << 7;
										pts += (ulong)(packetbuffer[ctr + 2] & 0xFE) << (14);
										pts += (ulong)packetbuffer[ctr + 1] << 22;
										pts += (ulong)(packetbuffer[ctr] & 0xE) << 29;
										pts = (ulong)Math.Round((pts + 45.0) / 90.0);
										b.PTS = pts;
									}
								}
								// p2 is the scan position; the loop ends when the buffer is used
								// up or a stage sets leftover, noting the unread bytes for the
								// next packet.
								int p2 = 0;
								q2 = payloadLength + leftover;
								leftover = 0;
								while (leftover == 0 && p2 < q2)
								{
									switch (eReadStage)
									{
										case TSReadStage.GA_94:
											// findPattern leaves p2 just past the marker, or at q2
											// when there is none; no bytes are carried in that
											// case.
											if (findPattern(packetbuffer, q2, gaSeq, ref p2))
											{
												eReadStage = TSReadStage.USER_DATA_TYPE_CODE;
											}

											break;
										case TSReadStage.USER_DATA_TYPE_CODE:

											// Three bytes are needed: the type code, the byte
											// whose low five bits give cc_count, and the flags
											// byte. With fewer, they are carried and this stage
											// resumes with the next payload.
											if (q2 - p2 < 3)
											{
												leftover = q2 - p2;
												p2 = q2;
											}
											//user_data_type_code == 0x03 -- only interested in cc data, not bar data, etc.
											else if (packetbuffer[p2++] == 0x03)
											{

												// cc_count becomes a byte count, three per triplet:
												// a five-bit value of 20 gives 60 bytes.
												cc_count = (packetbuffer[p2++] & 0x1F) * 3;
												bool process_cc_data_flag = Helper.IsBitSet(packetbuffer[p2], 7);
												em_data_flag = Helper.IsBitSet(packetbuffer[p2], 6);
												bool additional_data_flag = Helper.IsBitSet(packetbuffer[p2], 5);
												p2++;
												eReadStage = TSReadStage.CDP;

											}
											else
											{
												eReadStage = TSReadStage.GA_94;
											}

											break;
										case TSReadStage.CDP:
											// The cc_count bytes are copied only when em_data_flag
											// is set; otherwise the scan looks for the marker
											// again. If the payload ends first, the rest is
											// carried and the copy happens once the next payload
											// completes it.
											if (em_data_flag)
											{
												if (q2 - p2 < cc_count)
												{
													leftover = q2 - p2;
													p2 = q2;
												}
												else
												{
													byte[] newcc_data = new byte[cc_count];
													Buffer.BlockCopy(packetbuffer, p2, newcc_data, 0, cc_count);
													// b is null until the first video payload unit
													// start, so bytes found before that are dropped.
													if (b != null)
													{
														b.CDPList.Add(newcc_data);
													}

													p2 += cc_count;
													eReadStage = TSReadStage.GA_94;
												}
											}
											else
											{
												eReadStage = TSReadStage.GA_94;
											}

											break;
									}
								}
							}

						}
					}
				}
				ProcessCDPList(CDPList);
				//Write 708CCData into AST file
				WriteSCTE128CaptionsToASTFiles(null, null);
			}
			catch (ArgumentException ae)
			{
				throw;
			}
			catch (OverflowException oe)
			{
				throw;
			}
			catch (Exception ce)
			{
				throw;
			}
		}

		/// <summary>
		/// Decodes one SCTE 20 record as built by DecodeMPGStream: byte 0 is the kept count byte
		/// whose top five bits give the number of blocks, and the blocks follow as a bit stream
		/// starting five bits in. Each block takes 26 bits: 2 ignored, 2 for the field, 5 skipped,
		/// two 8-bit caption bytes and 1 marker bit. Fields 1 and 2 become cc_type 0 and 1, the
		/// values ProcessCCDataPacket passes to ProcessCCData, and every pair is treated as valid.
		/// </summary>
		public void ProcessCCDataPacketSCTE20(byte[] packet)
		{
			//ANSI/SCTE 20 Digital TV Closed Captioning
			UInt32 k = (uint)(packet[0] >> 3);
			int iOffset = 5;

			for (int i = 0; i < k; i++)
			{
				Helper.GetBitsFromByteArray(packet, iOffset, iOffset + 1);
				iOffset += 2;
				int iByteType = Helper.GetBitsFromByteArray(packet, iOffset, iOffset + 1);
				iOffset += 2;
				//Skip marker bits
				Helper.GetBitsFromByteArray(packet, iOffset, iOffset + 4);
				iOffset += 5;

				byte b1 = (byte)Helper.GetBitsFromByteArray(packet, iOffset, iOffset + 7);
				iOffset += 8;
				byte b2 = (byte)Helper.GetBitsFromByteArray(packet, iOffset, iOffset + 7);
				iOffset += 8;

				b1 = Helper.ReverseBits(b1);
				b2 = Helper.ReverseBits(b2);

				ProcessCCData(iByteType - 1, b1, b2, true);

				//Marker bits
				Helper.GetBitsFromByteArray(packet, iOffset, iOffset);
				iOffset++;
			}
		}

		/// <summary>
		/// Takes the service number from the top three bits of a service block header byte.
		/// </summary>
		private void UpdateServiceNumber(byte[] packet, int iOffset)
		{
			int iServiceNumber = (packet[iOffset] & 0xE0) >> 5;
			UpdateServiceNumber(iServiceNumber);
		}

		/// <summary>
		/// Turns a 1-based service number into the 0-based m_iCurrentServiceNumber, treating 0 as
		/// service 1, and grows captionsData708Service until that index exists. Example: service 3
		/// selects index 2 and ensures at least three entries; extended service 63 selects index
		/// 62.
		/// </summary>
		private void UpdateServiceNumber(int iServiceNumber)
		{
			m_iCurrentServiceNumber = iServiceNumber - 1;
			if (m_iCurrentServiceNumber < 0)
				m_iCurrentServiceNumber = 0;

			while (m_iCurrentServiceNumber >= captionsData708Service.Count)
				captionsData708Service.Add(new CaptionsData708());
		}

		/// <summary>
		/// Low five bits of a service block header byte: the block size in bytes.
		/// </summary>
		private int GetBlockSize(byte[] packet, int iOffset)
		{
			return (packet[iOffset] & 0x1F);
		}

		/// <summary>
		/// Walks packet as three-byte triplets: a header byte whose top five bits must all be set,
		/// then two data bytes; the first header that fails this ends the walk. Types 0 and 1 go to
		/// ProcessCCData as 608 pairs, type 3 starts a DTVCC packet and type 2 continues one,
		/// feeding bytes one at a time to Process708PacketDataByte. Passing iFrameNumber or
		/// dblFrameRate overrides the shared frame counter and rate; the defaults keep them.
		/// </summary>
		public void ProcessCCDataPacket(byte[] packet, int iFrameNumber = -1, double dblFrameRate = -1.0)
		{
			int iLen = packet.Length;
			int iOffset = 0;
			int iPktSize = 0; //Packet size in blocks
			if (iFrameNumber > -1) m_iCurrentFrame = iFrameNumber;
			if (dblFrameRate > -1.0) m_dblFramRate = dblFrameRate;

			// Trailing bytes that do not fill a triplet are ignored.
			for (int j = 0; j < iLen / 3; j++)
			{
				byte ccHeader = packet[iOffset];
				iOffset++;
				if ((ccHeader & 0xF8) != 0xF8) break;

				bool cc_valid = Helper.IsBitSet(ccHeader, 2);
				int cc_type = ccHeader & 0x03;

				byte b1 = packet[iOffset];
				byte b2 = packet[iOffset + 1];

				if (cc_type == 0 || cc_type == 1)
				{
					ProcessCCData(cc_type, b1, b2, cc_valid);
				}
				else if (cc_type == 3)
				{
					m_iPrevSequence = m_iSequence;
					//Get sequence number - for STARTing a packet, not the contained packet sequence
					m_iSequence = (b1 & 0xC0) >> 6; //2 bits for sequence number
								   //Get packet size in blocks (1 = 2 bytes). Max = (6 MSbits b1) 0x3e * 2
					iPktSize = b1 & 0x3F; //6 bits for size
					// A size field of 0 stands for 64 blocks, 128 bytes.
					if (iPktSize == 0) iPktSize = 64;
					iPrevPktSize = iPktSize;
					//Set length packet data counter - note i have excluded the first block - I process that separately
					m_i708PacketDataBytesRemaining = (iPktSize * 2) - 1;
					// Starting a packet drops any unfinished service block state left by the
					// packet before.
					m_i708ServiceBlockBytesRemaining = 0;
					m_i708PendingExtendedBlockSize = 0;
					m_b708ExpectServiceBlockHeader = true;
					m_b708ExpectExtendedServiceNumber = false;
					m_b708SkipServiceBlock = false;
					Process708PacketDataByte(b2, cc_valid);
				}
				else if (cc_type == 2)
				{
					Process708PacketDataByte(b1, cc_valid);
					Process708PacketDataByte(b2, cc_valid);
				}

				iOffset += 2;
			}
		}

		/// <summary>
		/// Consumes one DTVCC packet byte while tracking service blocks: a block begins with a
		/// header holding a 3-bit service number and a 5-bit size, and the next size bytes go to
		/// Process708CommandByte for that service. Invalid bytes and bytes past the packet's
		/// declared length are ignored and not counted. Example: header 0x23 selects service 1 with
		/// 3 bytes, which are decoded, and the byte after them is read as the next header.
		/// </summary>
		private void Process708PacketDataByte(byte bPacketData, bool bCCValid)
		{
			if (!bCCValid || m_i708PacketDataBytesRemaining <= 0)
				return;

			m_i708PacketDataBytesRemaining--;

			if (m_b708ExpectExtendedServiceNumber)
			{
				// A header with service number 7 means the real number comes in the low six bits
				// of this byte; the block size was kept from that header.
				UpdateServiceNumber(bPacketData & 0x3F);
				m_i708ServiceBlockBytesRemaining = m_i708PendingExtendedBlockSize;
				m_i708PendingExtendedBlockSize = 0;
				m_b708ExpectExtendedServiceNumber = false;
				// A block of size 0 has no data, so the next byte is a header again.
				m_b708ExpectServiceBlockHeader = (m_i708ServiceBlockBytesRemaining == 0);
				m_b708SkipServiceBlock = false;
				Finish708PacketIfComplete();
				return;
			}

			if (m_b708ExpectServiceBlockHeader)
			{
				int iHeaderServiceNumber = (bPacketData & 0xE0) >> 5;
				int iServiceBlockSize = bPacketData & 0x1F;

				if (iHeaderServiceNumber == 7)
				{
					m_i708PendingExtendedBlockSize = iServiceBlockSize;
					m_b708ExpectExtendedServiceNumber = true;
					m_b708ExpectServiceBlockHeader = false;
				}
				else
				{
					if (iHeaderServiceNumber == 0)
					{
						// Service 0 carries no captions; its data bytes, if any, are counted off
						// without decoding.
						m_b708SkipServiceBlock = iServiceBlockSize > 0;
					}
					else
					{
						UpdateServiceNumber(iHeaderServiceNumber);
						m_b708SkipServiceBlock = false;
					}

					m_i708ServiceBlockBytesRemaining = iServiceBlockSize;
					m_b708ExpectServiceBlockHeader = (iServiceBlockSize == 0);
				}

				Finish708PacketIfComplete();
				return;
			}

			if (!m_b708SkipServiceBlock)
				Process708CommandByte(bPacketData, 2, bCCValid);
			m_i708ServiceBlockBytesRemaining--;
			if (m_i708ServiceBlockBytesRemaining <= 0)
			{
				m_i708ServiceBlockBytesRemaining = 0;
				m_b708ExpectServiceBlockHeader = true;
				m_b708SkipServiceBlock = false;
			}
			Finish708PacketIfComplete();
		}

		/// <summary>
		/// Once the packet's declared length is used up, clears all block state so the next packet
		/// starts at a header, even when a service block claimed more bytes than the packet held.
		/// </summary>
		private void Finish708PacketIfComplete()
		{
			if (m_i708PacketDataBytesRemaining == 0)
			{
				m_i708ServiceBlockBytesRemaining = 0;
				m_i708PendingExtendedBlockSize = 0;
				m_b708ExpectServiceBlockHeader = true;
				m_b708ExpectExtendedServiceNumber = false;
				m_b708SkipServiceBlock = false;
			}
		}

		/// <summary>
		/// Replays CDPs sorted by PTS, with OrderBy keeping file order for equal values, decoding
		/// only the last cc_data block each one collected. m_iCurrentFrame starts at 0 and advances
		/// once per CDP, including those with no cc_data, so each CDP counts as one frame.
		/// </summary>
		private void ProcessCDPList(List<CDP> CDPList)
		{
			var sortedList = CDPList.OrderBy(o => o.PTS).ToList();
			m_iCurrentFrame = 0;

			foreach (var vCCPacket in sortedList)
			{
				if (vCCPacket.CDPList.Count > 0)
				{

					ProcessCCDataPacket(vCCPacket.CDPList[vCCPacket.CDPList.Count - 1]);
				}
				m_iCurrentFrame++;
			}
		}

		//Decodes video PID
		public void DecodePayload(byte[] buffer)
		{
			// Finds the first marker followed by 0x03, reads the next byte into
			// user_data_type_code without using it, takes count and flags from the byte after, and
			// passes each triplet's data bytes straight to ProcessCCData with its cc_type, without
			// DTVCC packet assembly. It returns after the first marker whatever follows, so later
			// markers in the buffer are not examined.
			int i = 0;
			byte[] cc_data = null;

			while (i < buffer.Length)
			{
				// Keeps the marker, the 0x03 and the two bytes after it inside the buffer.
				if (i < (buffer.Length - 6))
				{
					if (buffer[i] == 0x47 && buffer[i + 1] == 0x41 && buffer[i + 2] == 0x39 && buffer[i + 3] == 0x34)
					{
						i += 4;
						if (buffer[i] == 0x03)
						{
							i++;
							byte user_data_type_code = buffer[i];
							i++;
							int cc_count = (buffer[i] & 0x1F);
							bool process_cc_data_flag = Helper.IsBitSet(buffer[i], 7);
							bool em_data_flag = Helper.IsBitSet(buffer[i], 6);
							bool additional_data_flag = Helper.IsBitSet(buffer[i], 5);
							i++;
							// cc_data is filled only when the em flag is set and the data starts
							// below index 184; at most buffer.Length - i - 1 bytes are copied, and
							// any zero bytes left at the end fail the header test and stop the
							// loop.
							if (em_data_flag && i < 184)
							{
								cc_data = new byte[cc_count * 3];
								Buffer.BlockCopy(buffer, i, cc_data, 0, Math.Min(cc_count * 3, buffer.Length - i - 1));

								int j = 0;
								for (int n = 0; n < cc_count; n++)
								{
									byte cc_valid_data = cc_data[j];
									j++;

									if ((cc_valid_data & 0xF8) != 0xF8)
									{
										break;
									}

									bool cc_valid = Helper.IsBitSet(cc_valid_data, 2);
									int cc_type = cc_valid_data & 0x03;
									if (j < cc_data.Length)
									{
										byte b1 = cc_data[j];
										byte b2 = cc_data[j + 1];


										ProcessCCData(cc_type, cc_data[j], cc_data[j + 1], cc_valid);
									}
									j += 2;
								}

								i += j;

								return;
							}
						}

						return;
					}
					else
					{
						i++;
					}
				}
				else
				{
					i++;
				}
			}
		}


		/// <summary>
		/// Steps a running match of pattern by one byte: on a match iIndex advances and true is
		/// returned. On a mismatch during a partial match, true is still returned with iIndex
		/// unchanged when every already matched pattern byte equals the new byte, so a longer run
		/// of a repeated leading byte keeps the partial match. Example: pattern 00 00 01 with
		/// iIndex 2 and byte 00 returns true and iIndex stays 2.
		/// </summary>
		bool bytePatternMatch(byte[] pattern, ref int iIndex, byte byteMatch)
		{
			if (pattern[iIndex] == byteMatch)
			{
				iIndex++;
				return true;
			}
			else if (iIndex > 0 && iIndex < pattern.Length)
			{
				bool bPatternMatch = true;
				for (int i = 0; (i < iIndex) && bPatternMatch; i++)
				{
					if (pattern[i] != byteMatch)
					{
						bPatternMatch = false;
					}
				}
				return bPatternMatch;
			}
			else return false;
		}

		/// <summary>
		/// Searches buffer[iIndex .. iBufSize) for the whole pattern; on a match iIndex is set just
		/// past it and true is returned, otherwise iIndex becomes iBufSize. A pattern cut off by
		/// iBufSize does not count. Example: 00 00 01 found at index 10 sets iIndex to 13.
		/// </summary>
		bool findPattern(byte[] buffer, int iBufSize, byte[] pattern, ref int iIndex)
		{
			int j;
			for (int i = iIndex; i < iBufSize; i++)
			{
				if (buffer[i] == pattern[0])
				{
					for (j = 1; (i + j < iBufSize) && (j < pattern.Length); j++)
					{
						if (buffer[i + j] != pattern[j])
						{
							break;
						}
					}
					if (j == pattern.Length)
					{   //Match
						iIndex = i + pattern.Length;
						return true;
					}
				}

			}
			iIndex = iBufSize;
			return false;
		}

		/// <summary>
		/// Same search for two patterns at once: the earliest position where either fully matches
		/// wins, pattern1 is tried first at any position, and the result is 1 or 2, or 0 with
		/// iIndex at iBufSize.
		/// </summary>
		int findFirstPattern(byte[] buffer, int iBufSize, byte[] pattern1, byte[] pattern2, ref int iIndex)
		{
			int j;
			for (int i = iIndex; i < iBufSize; i++)
			{
				if (buffer[i] == pattern1[0])
				{
					for (j = 1; (i + j < iBufSize) && (j < pattern1.Length); j++)
					{
						if (buffer[i + j] != pattern1[j])
						{
							break;
						}
					}
					if (j == pattern1.Length)
					{   //Match
						iIndex = i + pattern1.Length;
						return 1;
					}
				}
				if (buffer[i] == pattern2[0])
				{
					for (j = 1; (i + j < iBufSize) && (j < pattern2.Length); j++)
					{
						if (buffer[i + j] != pattern2[j])
						{
							break;
						}
					}
					if (j == pattern2.Length)
					{   //Match
						iIndex = i + pattern2.Length;
						return 2;
					}
				}
			}
			iIndex = iBufSize;
			return 0;
		}


		/// <summary>
		/// Scans an MPEG video elementary stream by start codes: each accepted picture header opens
		/// an MPEGCDP with temporal reference and frame_type, and later user data is stored in the
		/// latest one, triplets in SCTE128CTP and SCTE 20 records in SCTE20CTP. With iTimeOutSecs
		/// -1 the file is read once; otherwise reading goes on until no new bytes arrive for
		/// iTimeOutSecs seconds, for a file still being written. The list is then decoded in two
		/// passes, each written to its own AST output, and returned.
		/// </summary>
		public List<MPEGCDP> DecodeMPGStream(double dblFrameRate, int iTimeOutSecs = -1, bool bOutputProgress = false)
		{
			m_dblFramRate = dblFrameRate;

			List<MPEGCDP> cdpList = new List<MPEGCDP>();
			int progressPercentage = 0;
			try
			{
				long iFullSize = new FileInfo(m_sFilename).Length;

				using (FileStream FS = File.Open(m_sFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					// Each Read appends up to BUF_SIZE bytes after the carried bytes, so
					// bufLeftOver may not exceed EXTRA_LEADING_BUFFER_BYTES.
					byte[] packetbuffer = new byte[BUF_SIZE + EXTRA_LEADING_BUFFER_BYTES];
					int iBytesRead;
					int dataIndex = 0;
					Int64 totalBytesRead = 0;

					bool m_em_data_flag708 = false;
					Int32 cc_count708 = 0;
					int iSize = 0;

					var eReadStage = MPEGElementaryReadStage.HEADER;
					MPEGCDP b = null;
					int iBufferSize = 0;
					DateTime dt = DateTime.Now;

					DateTime oLastRead = dt; //Last read from file

					byte[] headerSeq = new byte[] { 0x00, 0x00, 0x01 };
					byte[] headerSEMinSeq = new byte[] { 0x47, 0x41, 0x39, 0x34 };
					byte[] headerPictureSeq = new byte[] { 0x00, 0x00, 0x01, 0x00 };

					int bufLeftOver = 0;
					bool bExitOnTimeOut = false;

					// With -1 the flag lets the outer loop run once; it is cleared after the file
					// is drained, and the time test against -1000 ms is then false. With a
					// timeout, dt is reset on every successful read, so the wait counts from the
					// last data.
					if (iTimeOutSecs == -1) bExitOnTimeOut = true;

					while (DateTime.Now.Subtract(dt).TotalMilliseconds < (1000 * iTimeOutSecs) || bExitOnTimeOut)
					{
						while ((iBytesRead = FS.Read(packetbuffer, bufLeftOver, BUF_SIZE)) > 0)
						{
							if (iTimeOutSecs != -1) dt = DateTime.Now;

							totalBytesRead += iBytesRead;
							if (bOutputProgress)
							{
								progressPercentage = (int)(((double)totalBytesRead / (double)iFullSize) * 100);
								if (iTimeOutSecs == -1)
								{
									Console.WriteLine("Decoding=" + progressPercentage.ToString() + "%");
								}
								else
								{
									// In timed mode the file size is read again; once it has not
									// grown for over 5 seconds percentages are printed, otherwise
									// the byte count with Streaming.
									Int64 prevFLen = iFullSize;
									iFullSize = new FileInfo(m_sFilename).Length;
									if (iFullSize == prevFLen)
									{
										var vDiff = DateTime.Now.Subtract(oLastRead).TotalMilliseconds;
										if (vDiff > 5000)
										{
											Console.WriteLine("Decoding=" + progressPercentage.ToString() + "%");
										}
										else
											Console.WriteLine(totalBytesRead.ToString() + " Streaming");
									}
									else
									{
										oLastRead = DateTime.Now;
										Console.WriteLine(totalBytesRead.ToString() + " Streaming");
									}
								}
							}

							dataIndex = 0;
							iBufferSize = iBytesRead + bufLeftOver;
							bufLeftOver = 0;
							while ((bufLeftOver == 0) && (dataIndex < iBufferSize))
							{
								switch (eReadStage)
								{
									case MPEGElementaryReadStage.HEADER:
										if (findPattern(packetbuffer, iBufferSize, headerSeq, ref dataIndex))
										{
											eReadStage = MPEGElementaryReadStage.HEADER_TYPE;
										}
										else
										{
											// Keeps the last three bytes so a start code split
											// across two reads is still found after the next read.
											bufLeftOver = 3;
										}
										break;
									case MPEGElementaryReadStage.HEADER_TYPE:
										// The byte after 00 00 01 is the start code value: 0x00
										// picture, 0xB8 group of pictures, 0xB2 user data; any
										// other value returns to the search.
										byte byteNext = packetbuffer[dataIndex++];
										if (byteNext == 0x00)
										{
											eReadStage = MPEGElementaryReadStage.READ_PICTURE_HEADER;
										}
										else if (byteNext == 0xB8)
										{
											eReadStage = MPEGElementaryReadStage.FRAME_TYPE;
										}
										else if (byteNext == 0xB2)
										{
											eReadStage = MPEGElementaryReadStage.GA_94;
										}
										else
										{
											eReadStage = MPEGElementaryReadStage.HEADER;
										}
										break;
									case MPEGElementaryReadStage.FRAME_TYPE:
										// After a group of pictures header the scan jumps straight
										// to the next picture start code.
										if (findPattern(packetbuffer, iBufferSize, headerPictureSeq, ref dataIndex))
										{
											eReadStage = MPEGElementaryReadStage.READ_PICTURE_HEADER;
										}
										else
										{
											bufLeftOver = 3;
										}
										break;
									case MPEGElementaryReadStage.READ_PICTURE_HEADER:
										if (iBufferSize - dataIndex > 1)
										{
											// The 10-bit temporal reference is the first byte plus
											// the top two bits of the second; frame_type is read
											// from the bits masked by 0x1C. A picture is recorded
											// only for frame_type 1 to 4 and a reference below 20;
											// otherwise b keeps pointing at the previous picture.
											// Example: bytes 01 48 give reference 5 and frame_type
											// 1.
											int tmpTR = (int)packetbuffer[dataIndex] << 2;
											int pictureType = (int)packetbuffer[dataIndex + 1] >> 6;
											tmpTR = tmpTR | pictureType;
											int frame_type = (0x1C & packetbuffer[dataIndex + 1]) >> 3;
											if (frame_type >= 0x01 && frame_type <= 4 && tmpTR < 20)
											{
												eReadStage = MPEGElementaryReadStage.HEADER;
												b = new MPEGCDP();
												b.SequenceNumber = tmpTR;
												b.FrameType = frame_type;
												cdpList.Add(b);
											}
											dataIndex += 2;
										}
										else
										{
											bufLeftOver = 1;
											dataIndex++;
										}
										break;
									case MPEGElementaryReadStage.GA_94:

										if (iBufferSize - dataIndex < headerSEMinSeq.Length) //Do not have enough bytes in the buffer
										{
											bufLeftOver = iBufferSize - dataIndex;
											dataIndex = iBufferSize;
										}

										else if ((iBufferSize - dataIndex) >= 2 && packetbuffer[dataIndex] == 0x03 && (packetbuffer[dataIndex + 1] & 0x7F) == 0x01)
										{
											//SCTE 20 header is 03 81 
											dataIndex++;
											eReadStage = MPEGElementaryReadStage.SCTE20CDPCOUNT;
											break;
										}
										else if ((iBufferSize - dataIndex) >= headerSEMinSeq.Length && packetbuffer[dataIndex] == headerSEMinSeq[0] && packetbuffer[dataIndex + 1] == headerSEMinSeq[1] && packetbuffer[dataIndex + 2] == headerSEMinSeq[2] && packetbuffer[dataIndex + 3] == headerSEMinSeq[3])
										{
											dataIndex += 4;
											eReadStage = MPEGElementaryReadStage.USER_DATA_TYPE_CODE;
											break;
										}
										// Neither SCTE 20 data nor the marker: back to the start
										// code search without consuming a byte.
										eReadStage = MPEGElementaryReadStage.HEADER;
										break;

									case MPEGElementaryReadStage.SCTE20CDPCOUNT:
										// dataIndex is on the vbi_data_flag byte (0x81); the next byte
										// holds cc_count in its top five bits and is kept whole.
										cc_count708 = packetbuffer[++dataIndex];
										// The record length is worked out from the block count:
										// NUM_BITS_IN_SCTE20_CC_BLOCK bits per block plus the 5
										// count bits, rounded up to whole bytes, less the count
										// byte already read. The 5 matches the bit offset where
										// ProcessCCDataPacketSCTE20 starts.
										var iBits = (NUM_BITS_IN_SCTE20_CC_BLOCK * (cc_count708 >> 3)) + 5;
										iSize = (iBits / 8) + (((iBits % 8) > 0) ? 1 : 0) - 1;
										dataIndex++;
										eReadStage = MPEGElementaryReadStage.SCTE20CDP;
										break;
									case MPEGElementaryReadStage.SCTE20CDP:
										if (iBufferSize - dataIndex < iSize)
										{
											bufLeftOver = iBufferSize - dataIndex;
											dataIndex = iBufferSize;
										}
										else
										{
											// The count byte goes first so
											// ProcessCCDataPacketSCTE20 can read the block count
											// from byte 0; a later record for the same picture
											// replaces this one.
											var cc_new_data = new byte[iSize + 1];
											Buffer.BlockCopy(packetbuffer, dataIndex, cc_new_data, 1, iSize);
											cc_new_data[0] = (byte)cc_count708;
											if (b != null)
											{
												b.SCTE20CTP = cc_new_data;
											}
											eReadStage = MPEGElementaryReadStage.HEADER;
										}
										break;
									case MPEGElementaryReadStage.USER_DATA_TYPE_CODE:
										//user_data_type_code == 0x03 -- only interested in cc data, not bar data, etc.
										if (packetbuffer[dataIndex++] == 0x03)
										{
											eReadStage = MPEGElementaryReadStage.COUNT_AND_FLAGS;
										}
										else
										{
											eReadStage = MPEGElementaryReadStage.HEADER;
										}
										break;
									case MPEGElementaryReadStage.COUNT_AND_FLAGS:
										// cc_count708 is reused as a byte count, three per
										// triplet.
										cc_count708 = (packetbuffer[dataIndex] & 0x1F) * 3;
										bool process_cc_data_flag708 = Helper.IsBitSet(packetbuffer[dataIndex], 7);
										m_em_data_flag708 = Helper.IsBitSet(packetbuffer[dataIndex], 6);
										bool additional_data_flag708 = Helper.IsBitSet(packetbuffer[dataIndex], 5);
										dataIndex++;
										eReadStage = MPEGElementaryReadStage.EM_DATA;
										break;
									case MPEGElementaryReadStage.EM_DATA:
										// One byte after count and flags is passed over before the
										// triplets.
										dataIndex++;
										eReadStage = MPEGElementaryReadStage.CDP;
										break;
									case MPEGElementaryReadStage.CDP:
										if (m_em_data_flag708)
										{
											//push all tuples into a buffer
											//cc_valid == 1 (first in tuple, then pair) is first MSB of the 2-byte sequence of CCs
											//Each tuple is a 3-byte entry
											if ((iBufferSize - dataIndex) < cc_count708)
											{
												bufLeftOver = iBufferSize - dataIndex;
												dataIndex = iBufferSize;
											}
											else
											{
												// Each picture keeps one block of triplets, a later
												// block replacing it; when the data runs past the
												// buffer, the unread bytes are carried and this
												// stage resumes after the next read.
												var newcc_data708 = new byte[cc_count708];
												Buffer.BlockCopy(packetbuffer, dataIndex, newcc_data708, 0, cc_count708);
												if (b != null)
												{
													b.SCTE128CTP = newcc_data708;
												}
												dataIndex += cc_count708;
												eReadStage = MPEGElementaryReadStage.HEADER;
											}
										}
										else
										{
											eReadStage = MPEGElementaryReadStage.HEADER;
										}
										break;
								}//switch

								if (bufLeftOver > 0)
								{
									// Moves the unread tail to the front; the next Read writes
									// right after it.
									Buffer.BlockCopy(packetbuffer, iBufferSize - bufLeftOver, packetbuffer, 0, bufLeftOver);
								}
							}//inner while

						}//while((iBytesRead = FS.Read(packetbuffer, bufLeftOver, BUF_SIZE)) > 0)
						if (iTimeOutSecs == -1) bExitOnTimeOut = false;
					}
				}//using (FileStream FS = File.Open(m_sFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))

				// Pass 1 decodes only triplets and writes the 708 output; Reset runs between the
				// passes, and pass 2 decodes only SCTE 20 records into the 608 track that
				// WriteSCTE20CaptionsToASTFiles writes.
				ProcessMPGCDPListSCTE128(cdpList, 1);

				WriteSCTE128CaptionsToASTFiles(null, null);

				Reset(m_bAspectRatio169);

				ProcessMPGCDPListSCTE128(cdpList, 2);

				WriteSCTE20CaptionsToASTFiles();
			}
			catch (System.Exception e)
			{
				throw;
			}

			return cdpList;
		}

		/// <summary>
		/// Splits the pictures into groups, each starting at a frame_type 1 picture, and decodes
		/// each group sorted by temporal reference, turning file order into display order within
		/// it. Bit 0x01 of iOptions selects SCTE128CTP triplets, bit 0x02 SCTE20CTP records. While
		/// a group is decoded, m_iCurrentFrame holds the index of the picture that closed it, or
		/// the total count for the last group.
		/// </summary>
		private void ProcessMPGCDPListSCTE128(List<MPEGCDP> CDPList, int iOptions)
		{
			List<MPEGCDP> currentIPFrameCCList = new List<MPEGCDP>();
			m_iCurrentFrame = 0;

			foreach (var vCCPacket in CDPList)
			{
				if (vCCPacket.FrameType == 1)
				{
					//Process CCData
					if (currentIPFrameCCList != null)
					{
						ProcessGroup(currentIPFrameCCList);
					}
					//Reset list
					currentIPFrameCCList = new List<MPEGCDP>();
				}

				currentIPFrameCCList.Add(vCCPacket);
				m_iCurrentFrame++;
			}

			// The last group has no following type 1 picture to close it.
			ProcessGroup(currentIPFrameCCList);

			void ProcessGroup(List<MPEGCDP> ccList)
			{
				// OrderBy keeps file order for equal temporal references.
				ccList = ccList.OrderBy(o => o.SequenceNumber).ToList();
				foreach (var vCCPacket2 in ccList)
				{
					if ((((iOptions & 0x01) == 0x01)) && (vCCPacket2.SCTE128CTP != null))
					{
						ProcessCCDataPacket(vCCPacket2.SCTE128CTP);
					}
					if ((((iOptions & 0x02) == 0x02)) && (vCCPacket2.SCTE20CTP != null))
					{
						ProcessCCDataPacketSCTE20(vCCPacket2.SCTE20CTP);
					}
				}
			}
		}
	}
}
