/*
 * Parses and builds Core Audio Format containers held in memory, reading and writing big-endian
 * values. ParseCaf checks the file signature and walks the chunks in order. It copies the 'desc'
 * chunk fields into a new CafAudioFormat and stops at the first 'data' chunk, noting where the
 * audio bytes start and how many there are. CreateCaf does the reverse: a fixed header, then the
 * raw audio.
 */
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Core.Util
{
	public class CafAudioFormat
	{
		/// <summary>
		/// The whole buffer passed to ParseCaf, headers included, so DataOffset indexes into it.
		/// </summary>
		public byte[] RawData;
		public double SampleRate;
		public int FormatId;
		public int FormatFlags;
		public int BytesPerPacket;
 		public int FramesPerPacket; 
		public int ChannelsPerFrame;
		public int BitsPerChannel;
		public long DataOffset;
		public long DataLength;

		public CafAudioFormat ()
		{
		}

		public override string ToString ()
		{
			return string.Format ("[caff: {0} {1} {2} {3} {4} {5} {6}, head={7},size={8}]",
				SampleRate, FormatId, FormatFlags, BytesPerPacket, FramesPerPacket, ChannelsPerFrame, BitsPerChannel,
				DataOffset, DataLength
			);
		}

		public static CafAudioFormat ParseCaf (byte[] audioData)
		{
			var ms = new MemoryStream (audioData);
			using (var reader = new EndianBinaryReader (EndianBitConverter.Big, ms)) {
				var sig = reader.ReadInt32 ();
				var ver = reader.ReadInt16 ();
				var flags = reader.ReadInt16 ();
				// Version and flags are read only to advance the stream; only the signature is
				// checked.
				if (sig != (('c' << 24) | ('a' << 16) | ('f' << 8) | 'f')) {
					Logger.WriteLine ("Not a CAFF file");
					return null;
				}
				CafAudioFormat format = new CafAudioFormat ();
				format.RawData = audioData;
				// Each pass reads a 12-byte chunk header, a 4-byte id and an 8-byte size, leaving
				// the stream at the chunk body.
				while (true) {
					int id = reader.ReadInt32 ();
					long size = reader.ReadInt64 ();
					switch (id) {
					case (('d' << 24) | ('e' << 16) | ('s' << 8) | 'c'): 
						int pos = (int)ms.Position;
						format.SampleRate = reader.ReadDouble ();
						format.FormatId = reader.ReadInt32 ();
						format.FormatFlags = reader.ReadInt32 ();
						format.BytesPerPacket = reader.ReadInt32 ();
						format.FramesPerPacket = reader.ReadInt32 ();
						format.ChannelsPerFrame = reader.ReadInt32 ();
						format.BitsPerChannel = reader.ReadInt32 ();
						// Rewinds to the body start so the shared skip below moves past the whole
						// chunk by its declared size.
						reader.Seek (pos, SeekOrigin.Begin);
					break;
					case (('d' << 24) | ('a' << 16) | ('t' << 8) | 'a'): 
						if (format == null) {
							Logger.WriteLine ("no caff description");
							return null;
						}
						// The first 4 body bytes are not audio, so both values step past them. For
						// example, size 1004 gives DataLength 1000, and DataOffset is 4 past the
						// body start. A negative size is kept as -1.
						format.DataLength = size >= 0 ? size - 4 : -1;
						format.DataOffset = ms.Position + 4;
						return format;
					// Known and unknown ids alike fall through to be skipped.
					case (('i' << 24) | ('n' << 16) | ('f' << 8) | 'o'):
					case (('p' << 24) | ('a' << 16) | ('k' << 8) | 't'):
					case (('c' << 24) | ('h' << 16) | ('a' << 8) | 'n'):
					case (('k' << 24) | ('u' << 16) | ('k' << 8) | 'i'):
					case (('s' << 24) | ('t' << 16) | ('r' << 8) | 'g'):
					case (('m' << 24) | ('a' << 16) | ('r' << 8) | 'k'):
					case (('r' << 24) | ('e' << 16) | ('g' << 8) | 'n'):
					case (('u' << 24) | ('m' << 16) | ('i' << 8) | 'd'):
					case (('o' << 24) | ('v' << 16) | ('v' << 8) | 'w'):
					case (('p' << 24) | ('e' << 16) | ('a' << 8) | 'k'):
					case (('m' << 24) | ('i' << 16) | ('d' << 8) | 'i'):
					case (('i' << 24) | ('n' << 16) | ('s' << 8) | 't'):
					case (('e' << 24) | ('d' << 16) | ('c' << 8) | 't'):
					case (('u' << 24) | ('u' << 16) | ('i' << 8) | 'd'):
					case (('f' << 24) | ('r' << 16) | ('e' << 8) | 'e'):
					break;
					}
					// A size must fit in the bytes left, which also keeps the int cast in the seek
					// from going negative.
					if (size < 0 || size > ms.Length - ms.Position) {
						Logger.WriteLine ("Invalid CAFF chunk size");
						return null;
					}
					reader.Seek ((int)size, SeekOrigin.Current);
				}

			}
		}

		public static byte[] CreateCaf (byte[] raw, double sampleRate, int formatId, int formatFlags, int bytesPerPacket,
			                              int framesPerPacket, int channelsPerFrame, int bitsPerChannel)
		{
			// 68 = 8 file header + 12 desc header + 32 desc body + 12 data header + 4 zero bytes.
			byte[] buf = new byte[raw.Length + 68];
			using (var ms = new MemoryStream (buf)) {
				using (var writer = new EndianBinaryWriter (EndianBitConverter.Big, ms)) {
					writer.Write ((('c' << 24) | ('a' << 16) | ('f' << 8) | 'f'));
					writer.Write ((short)1);
					writer.Write ((short)0);

					writer.Write ((('d' << 24) | ('e' << 16) | ('s' << 8) | 'c'));
					writer.Write ((long)32);
					writer.Write (sampleRate);
					writer.Write (formatId);
					writer.Write (formatFlags);
					writer.Write (bytesPerPacket);
					writer.Write (framesPerPacket);
					writer.Write (channelsPerFrame);
					writer.Write (bitsPerChannel);

					writer.Write ((('d' << 24) | ('a' << 16) | ('t' << 8) | 'a'));
					// Counts the 4 zero bytes written next, matching the 4 that ParseCaf
					// subtracts.
					writer.Write ((long)(raw.Length + 4));
					writer.Write (0);
					writer.Write (raw);
				}
			}
			// Parsing this buffer gives DataOffset 68 and DataLength equal to raw.Length.
			return buf;
		}
	}
}
