/*
 * Wraps a native security-support client library behind two managed types. SspiData owns a size
 * and a pointer to memory obtained from the library's AllocBuffer and releases it through
 * FreeBuffer when disposed or finalized. It converts that memory to and from a
 * 4-byte-length-prefixed byte array or an uppercase hex string. SspiClient holds a native client
 * handle that every native call receives. Its PrepareOutboundPackage methods pass an optional
 * input token's size and pointer to the library and return the produced output buffer as a new
 * SspiData.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Interop.Sspi
{
	public class SspiData : IDisposable
	{
		public int Size;
		public IntPtr Buffer = IntPtr.Zero;
		/// <summary>
		/// Takes over an existing native pointer without copying, so Dispose later frees it through
		/// FreeBuffer.
		/// </summary>
		public SspiData(int p_Size, IntPtr p_Buffer)
		{
			Size = p_Size;
			Buffer = p_Buffer;
		}

		/// <summary>
		/// Reverses GetBytes: reads a 4-byte size at Offset, then copies that many following bytes
		/// into newly allocated native memory; on a little-endian machine {3,0,0,0,x,y,z} gives
		/// Size 3. A size of zero or less allocates nothing.
		/// </summary>
		public SspiData(byte[] Bytes, int Offset)
		{
			Size = BitConverter.ToInt32(Bytes, Offset);
			Offset += Marshal.SizeOf(typeof(int));
			if (Size > 0)
			{
				SspiClient.AllocBuffer(Size, ref Buffer);
				Marshal.Copy(Bytes, Offset, Buffer, Size);
			}
		}

		/// <summary>
		/// Null or empty input leaves Size 0 and Buffer zero; an odd length drops the last
		/// character, so five characters give Size 2.
		/// </summary>
		public SspiData(string HexString)
		{
			if (HexString != null && HexString.Length > 0)
			{
				Size = HexString.Length / 2;
				SspiClient.AllocBuffer(Size, ref Buffer);

				byte[] bytes = new byte[Size];
				for (int i = 0; i < Size * 2; i = i + 2)
				{
					int MSD = 0;
					int LSD = 0;
					// A character outside 0-9, A-F and a-f matches none of these ranges, so that
					// digit stays 0.
					if (HexString[i] >= 'A' && HexString[i] <= 'F')
					{
						MSD = ((int)HexString[i] - (int)'A' + 10);
					}
					if (HexString[i] >= 'a' && HexString[i] <= 'f')
					{
						MSD = ((int)HexString[i] - (int)'a' + 10);
					}
					if (HexString[i] >= '0' && HexString[i] <= '9')
					{
						MSD = ((int)HexString[i] - (int)'0');
					}

					if (HexString[i + 1] >= 'A' && HexString[i + 1] <= 'F')
					{
						LSD = ((int)HexString[i + 1] - (int)'A' + 10);
					}
					if (HexString[i + 1] >= 'a' && HexString[i + 1] <= 'f')
					{
						LSD = ((int)HexString[i + 1] - (int)'a' + 10);
					}
					if (HexString[i + 1] >= '0' && HexString[i + 1] <= '9')
					{
						LSD = ((int)HexString[i + 1] - (int)'0');
					}
					// For "3F", MSD is 3 and LSD is 15, giving 3*16+15 = 63.
					bytes[i / 2] = (byte)(MSD * 16 + LSD);
				}
				Marshal.Copy(bytes, 0, Buffer, Size);
			}
		}

		public byte[] GetBytes()
		{
			// The result always starts with the 4-byte size, so Size 0 yields just those 4 bytes.
			byte[] Bytes = new byte[Marshal.SizeOf(typeof(int)) + Size];
			CopySizeBytes(Bytes);
			if (Size > 0)
			{
				int Offset = Marshal.SizeOf(typeof(int));
				CopyBufferBytes(Bytes, Offset);
			}
			return Bytes;
		}

		public string GetHexString()
		{
			StringBuilder sb = new StringBuilder("");
			if (Size > 0)
			{
				byte[] Bytes = new byte[Size];
				CopyBufferBytes(Bytes, 0);
				for (int i = 0; i < Size; i++)
				{
					int MSD = Bytes[i] >> 4;
					int LSD = Bytes[i] & 0xF;
					// Emits uppercase digits: 0xAB has MSD 10, giving 'A', and LSD 11, giving 'B'.
					char c1 = (char)(MSD < 10 ? MSD + (int)'0' : MSD - 10 + (int)'A');
					char c2 = (char)(LSD < 10 ? LSD + (int)'0' : LSD - 10 + (int)'A');
					sb.AppendFormat("{0}{1}", c1, c2);
				}
			}
			return sb.ToString();
		}

		private void CopyBufferBytes(byte[] Bytes, int Offset)
		{
			Marshal.Copy(Buffer, Bytes, Offset, Size);
		}

		private void CopySizeBytes(byte[] Bytes)
		{
			byte[] SizeBytes = System.BitConverter.GetBytes(this.Size);
			SizeBytes.CopyTo(Bytes, 0);
		}

		~SspiData()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Frees the buffer whatever the value of disposing, since both Dispose and the finalizer
		/// end up here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			SspiClient.FreeBuffer(ref Buffer);
		}
	}

	public class SspiClient : IDisposable
	{
		private const string IMPORT_DLL = "Sspi_CAPIA.dll";

		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		private static extern uint CreateSspiClient(string PackageName, ref int Client);
		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		private static extern uint CreateSspiClientEx(string PackageName, string TargetSPN, ref int Client);
		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		private static extern uint FreeSspiClient(int Client);

		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		private static extern uint AcquireCredentials(int Client);
		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		private static extern uint AcquireAlternateCredentials(int Client, string Domain, string User, string Password);

		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		private static extern uint PrepareOutboundPackage(int Client, int InSize, IntPtr InBuffer, ref int OutSize, ref IntPtr OutBuffer);

		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		public static extern uint AllocBuffer(int Size, ref IntPtr Buffer);
		[DllImport(IMPORT_DLL, CharSet = CharSet.Ansi)]
		public static extern uint FreeBuffer(ref IntPtr Buffer);

		/// <summary>
		/// Native handle that the create calls fill in and every later native call is given.
		/// </summary>
		private int m_Client;
		public SspiClient(string PackageName)
		{
			uint result = CreateSspiClient(PackageName, ref m_Client);
			// A nonzero native result is treated as failure and reported with its numeric code.
			if (result != 0)
				throw new System.ApplicationException(string.Format("CreateSspiClient Failed: {0}", result));
		}

		public SspiClient(string PackageName, string TargetSPN)
		{
			uint result = CreateSspiClientEx(PackageName, TargetSPN, ref m_Client);
			if (result != 0)
				throw new System.ApplicationException(string.Format("CreateSspiClientEx Failed: {0}", result));
		}

		~SspiClient()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the native handle; Dispose suppresses finalization, so a disposed client is not
		/// released a second time by the finalizer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			FreeSspiClient(m_Client);
		}

		public void AcquireCredentials()
		{
			uint result = AcquireCredentials(m_Client);
			if (result != 0)
				throw new System.ApplicationException(string.Format("AcquireCredentials Failed: {0}", result));
		}

		public void AcquireAlternateCredentials(string Domain, string User, string Password)
		{
			uint result = AcquireAlternateCredentials(m_Client, Domain, User, Password);
			if (result != 0)
				throw new System.ApplicationException(string.Format("AcquireAlternateCredentials Failed: {0}", result));
		}

		/// <summary>
		/// Non-throwing form of PrepareOutboundPackage: returns false and leaves outboundPackage
		/// null on a nonzero code, which the caller receives in sspiResultCode. A null In is sent
		/// as size 0 and a null pointer.
		/// </summary>
		public bool TryPrepareOutboundPackage(SspiData In, out SspiData outboundPackage, out uint sspiResultCode)
		{
			int inBufferSize = 0;
			IntPtr inBufferPtr = IntPtr.Zero;
			if (In != null)
			{
				inBufferSize = In.Size;
				inBufferPtr = In.Buffer;
			}

			// The output buffer is created by a call to AllocBuffer which the
			// caller must free by a call to FreeBuffer. 

			IntPtr outBufferPtr = IntPtr.Zero;
			int outBufferSize = 0;
			sspiResultCode = PrepareOutboundPackage(m_Client, inBufferSize, inBufferPtr, ref outBufferSize, ref outBufferPtr);

			if (sspiResultCode == 0)
			{
				// Wrapping the pointer makes the returned SspiData responsible for the FreeBuffer
				// call, which it makes when disposed.
				outboundPackage = new SspiData(outBufferSize, outBufferPtr);
			}
			else
			{
				outboundPackage = null;
			}

			return sspiResultCode == 0;
		}

		/// <summary>
		/// Same native call as TryPrepareOutboundPackage, but a nonzero result throws instead of
		/// being returned.
		/// </summary>
		public SspiData PrepareOutboundPackage(SspiData In)
		{
			int inBufferSize = 0;
			IntPtr inBufferPtr = IntPtr.Zero;
			if (In != null)
			{
				inBufferSize = In.Size;
				inBufferPtr = In.Buffer;
			}
			
			// The output buffer is created by a call to AllocBuffer which the
			// caller must free by a call to FreeBuffer. 
			
			IntPtr outBufferPtr = IntPtr.Zero;
			int outBufferSize = 0;
			uint result = PrepareOutboundPackage(m_Client, inBufferSize, inBufferPtr, ref outBufferSize, ref outBufferPtr);
			if (result != 0)
				throw new System.ApplicationException(string.Format("PrepareOutboundPackage Failed: {0}", result));
			
			return new SspiData(outBufferSize, outBufferPtr);
		}

	}
}
