using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace WPF_FLASH.Tests
{
	/// <summary>
	/// The tests take the Flash Player's part: they create the LocalConnection shared memory and read
	/// what LC_send wrote into it.
	/// </summary>
	public class LC_sendTests
	{
		private const string MEMORY = "/dev/shm/MacromediaFMOmega";

		public LC_sendTests()
		{
			write(0, new byte[65536]);
		}

		[Fact]
		public void sendMessageLCWritesPointRecordsAndKeepsThemWhileTheReceiverIsAbsentOrBusy()
		{
			File.Delete(MEMORY);
			LC_send lc = new LC_send("test");
			Assert.False(lc.sendMessageLC("0", "1", "2"));
			write(0, new byte[65536]);
			Assert.True(lc.sendMessageLC("1", "3", "4"));
			Assert.Equal(header("extPointMove").Concat(new[] { "0", "1", "2", "1", "3", "4" }), readMessage());

			byte[] before = File.ReadAllBytes(MEMORY);
			Assert.False(lc.sendMessageLC("0", "5", "6"));
			Assert.Equal(before, File.ReadAllBytes(MEMORY));

			write(0, new byte[65536]);
			Assert.True(lc.sendMessageLC("0", "7", "8"));
			Assert.Equal(header("extPointMove").Concat(new[] { "0", "5", "6", "0", "7", "8" }), readMessage());
		}

		[Fact]
		public void sendWheelLCWritesTheIdAndTheDelta()
		{
			File.Delete(MEMORY);
			LC_send lc = new LC_send("test");
			lc.sendWheelLC("0", "120");
			write(0, new byte[65536]);
			lc.sendWheelLC("0", "-120");
			Assert.Equal(header("extPointWheel").Concat(new[] { "0", "120", "0", "-120" }), readMessage());
		}

		[Fact]
		public void aBacklogGoesOutInWholeRecordsWithTheirLength()
		{
			LC_send lc = new LC_send("test");
			sendBacklog("extPointMove", i => new[] { "id" + i, i.ToString(), (i * 7).ToString() }, r => lc.sendMessageLC(r));
			sendBacklog("extPointWheel", i => new[] { "id" + i, (-i).ToString() }, r => { lc.sendWheelLC(r[0], r[1]); return null; });
		}

		/// <summary>
		/// Queues 5000 records while the receiver is busy, then takes each message until all have
		/// arrived; each send also queues one more record.
		/// </summary>
		private void sendBacklog(string function, Func<int, string[]> record, Func<string[], bool?> send)
		{
			List<string> sent = new List<string>();
			List<string> received = new List<string>();
			write(12, new byte[] { 1 });
			int i;
			for(i = 0; i < 5000; i++)
			{
				string[] queued = record(i);
				sent.AddRange(queued);
				send(queued);
			}
			int messages = 0;
			while(received.Count < sent.Count && messages < 10)
			{
				write(0, new byte[65536]);
				string[] next = record(i++);
				sent.AddRange(next);
				bool? complete = send(next);
				List<string> message = readMessage();
				Assert.Equal(header(function), message.Take(3));
				Assert.Equal(0, (message.Count - 3) % next.Length);
				received.AddRange(message.Skip(3));
				Assert.Equal(complete ?? (received.Count == sent.Count), received.Count == sent.Count);
				messages++;
			}
			Assert.True(messages > 1);
			Assert.Equal(sent, received);
		}

		private static string[] header(string function)
		{
			return new[] { "localhost:test", "localhost", function };
		}

		/// <summary>
		/// Reads the AMF strings from offset 16 (marker 2, a big-endian length, the bytes) and checks
		/// the message's length at offset 12.
		/// </summary>
		private static List<string> readMessage()
		{
			byte[] memory = File.ReadAllBytes(MEMORY);
			List<string> strings = new List<string>();
			int pos = 16;
			while(memory[pos] == 2)
			{
				int length = memory[pos + 1] << 8 | memory[pos + 2];
				strings.Add(Encoding.ASCII.GetString(memory, pos + 3, length));
				pos += 3 + length;
			}
			Assert.Equal(pos - 16, BitConverter.ToInt32(memory, 12));
			return strings;
		}

		/// <summary>
		/// The receiver's writes: a nonzero length marks it busy, and zeros take the message.
		/// </summary>
		private static void write(int offset, byte[] bytes)
		{
			using(FileStream file = new FileStream(MEMORY, FileMode.OpenOrCreate))
			{
				file.Seek(offset, SeekOrigin.Begin);
				file.Write(bytes, 0, bytes.Length);
			}
		}
	}
}
