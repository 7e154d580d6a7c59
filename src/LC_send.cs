/*
 * Writes pointer and wheel messages into a named shared-memory block that another process reads,
 * guarded by a mutex named across processes. sendMessageLC and sendWheelLC queue strings, take the
 * mutex and open the mapping if needed. They then call a writer that lays down connection name,
 * domain and method name, followed by queued strings. Strings that are not written stay queued for
 * the next call.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Collections;


namespace WPF_FLASH
{
	public class LC_send
	{
		/// <summary>
		/// Access flags for OpenFileMapping and MapViewOfFile; only FileMapAllAccess is used here.
		/// </summary>
		public enum MapAccess : int
		{
			FileMapCopy = 1,
			FileMapWrite = 2,
			FileMapRead = 4,
			FileMapAllAccess = 31,
		}

		[DllImport("kernel32", CharSet=CharSet.Auto, SetLastError=true)] 
		public static extern IntPtr OpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName );

		[DllImport("kernel32", SetLastError=true)] 
		public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int dwNumBytesToMap);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
		public static extern int GetTickCount();

		private string CONNECTION_NAME;
		private IntPtr hMapFile = IntPtr.Zero;
		private Mutex mut;
		private IntPtr baseMapAddress;
		private unsafe byte* buffer;
		private ArrayList messageQueue = new ArrayList();
		private ArrayList wheelQueue = new ArrayList();
		private long myTime;

		public LC_send(string con)
		{
			// With con "touch" the name written is "localhost:touch".
			this.CONNECTION_NAME = "localhost:"+con;
			createMutex();
		}

		private unsafe void createMutex()
		{
			if(this.mut == null)
				this.mut = new Mutex(false,"MacromediaMutexOmega");
			// Waits up to five seconds for the shared mutex; if it is not obtained nothing is
			// mapped, and each later send retries while baseMapAddress is zero.
			if(mut.WaitOne(5000, false))
			{				
				try
				{					
					hMapFile = OpenFileMapping((int)MapAccess.FileMapAllAccess, false, "MacromediaFMOmega");
					baseMapAddress = MapViewOfFile(hMapFile,(int)MapAccess.FileMapAllAccess,0,0,0);
					buffer = (byte*)(void*)baseMapAddress;
				}
				finally
				{
					mut.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Writes type byte 2, a zero byte and a one-byte length, then the low byte of each char,
		/// and returns the next free offset. For "localhost" at 16 it fills 16 to 27 and returns
		/// 28. Convert.ToByte throws OverflowException past 255 characters.
		/// </summary>
		private unsafe int writeAMFString(byte* buffer,string str,int pos)
		{
			if(pos > 40976)
			{
				MessageBox.Show("alert buffer");
				return pos;
			}
			buffer[pos] = 2;
			pos++;
					
			buffer[pos] = 0;
			pos++;
					
			buffer[pos] = Convert.ToByte(str.Length);
			for(int j=0;j<str.Length;j++)
			{
				pos++;
				buffer[pos]= (byte)str[j];
			}
			pos++;
			return pos;
		}		

		/// <summary>
		/// A nonzero length at offset 12 (a 32-bit integer) means the receiver has not consumed the previous
		/// message yet, so nothing is written; nor is anything while no receiver has created the mapping.
		/// </summary>
		private unsafe bool setStringMessageToMutex()
		{			
			lock(this)
			{
				long* timePos = (long *)(buffer+8);
				int* lengthPos = (int *)(buffer+12);
				
				if(buffer == null || *lengthPos != 0)
					return false;
			
				// The body starts at offset 16, after the time and length fields.
				int currPos = writeAMFString(buffer,CONNECTION_NAME,16);
				currPos = writeAMFString(buffer,"localhost",currPos);
				currPos = writeAMFString(buffer,"extPointMove",currPos);					
				int number = 0;
				bool isComplete = true;
				while(messageQueue.Count > 0)
				{					
					// The limit is checked only once a whole record of three strings is written, so a
					// message ends between records.
					if(number == 3)
					{						
						if(currPos > 40976)
						{
							MessageBox.Show("full buffer");
							isComplete = false;
							break;
						}
						if(currPos > 40000)
						{
							isComplete = false;
							break;
						}						
						number = 0;
					}
					// Remove drops the first equal element, which is the one at index 0, so
					// strings go out in queue order.
					currPos = writeAMFString(buffer,(string)this.messageQueue[0],currPos);
					this.messageQueue.Remove(this.messageQueue[0]);
					number++;
				}
				*timePos = GetTickCount();
				*lengthPos = currPos - 16;

				// False when the size limit left records queued; the stored length still covers
				// what was written.
				return isComplete;
			}			
		}	

		public bool sendMessageLC(params string[] arrStr)
		{
			for(int i=0;i<arrStr.Length;i++)
			{
				this.messageQueue.Add(arrStr[i]);
			}
			// The receiver may create the mapping after this sender, so it is opened until it is there.
			if(this.baseMapAddress == IntPtr.Zero)
				createMutex();
			if(mut.WaitOne(5000, false))
			{
				// On false the unsent strings stay queued, so the next call sends them ahead of
				// its own.
				if(this.setStringMessageToMutex() == false)
				{
					mut.ReleaseMutex();
					return false;
				}
				else
				{
					this.messageQueue.Clear();
					mut.ReleaseMutex();
					return true;
				}
			}
			else return false;
		}

		/// <summary>
		/// Queues an id and delta pair and writes it like sendMessageLC under method name
		/// extPointWheel; no result is returned.
		/// </summary>
		public void sendWheelLC(string id,string delta)
		{
			this.wheelQueue.Add(id);
			this.wheelQueue.Add(delta);
			if(this.baseMapAddress == IntPtr.Zero)
				createMutex();
			if(mut.WaitOne(5000, false))
			{
				if(this.setStringWheelToMutex() == false)
				{
					mut.ReleaseMutex();
				}
				else
				{
					this.wheelQueue.Clear();
					mut.ReleaseMutex();
				}
			}
		}

		private unsafe bool setStringWheelToMutex()
		{			
			lock(this)
			{
				long* timePos = (long *)(buffer+8);
				int* lengthPos = (int *)(buffer+12);
				
				if(buffer == null || *lengthPos != 0)
					return false;
				
				/////// this is the connection name
				int currPos = writeAMFString(buffer,CONNECTION_NAME,16);

				/////// this is the domain - "localhost" means between local files
				currPos = writeAMFString(buffer,"localhost",currPos);
				
				/////// call LC function
				currPos = writeAMFString(buffer,"extPointWheel",currPos);					
				
				int number = 0;
				bool isComplete = true;
				while(wheelQueue.Count > 0)
				{					
					// Wheel records are two strings, so the limit is checked after each pair.
					if(number == 2)
					{						
						if(currPos > 40976)
						{
							MessageBox.Show("full buffer");
							isComplete = false;
							break;
						}
						if(currPos > 40000)
						{
							isComplete = false;
							break;
						}						
						number = 0;
					}
					currPos = writeAMFString(buffer,(string)this.wheelQueue[0],currPos);
					this.wheelQueue.Remove(this.wheelQueue[0]);
					number++;
				}
				*timePos = GetTickCount();
				*lengthPos = currPos - 16;

				return isComplete;
			}			
		}	

	}
}
