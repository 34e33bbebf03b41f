using System;
using Interop.Sspi;
using Xunit;

public class SspiTests
{
	[Fact]
	public void HexStringReadsEitherCaseAndWritesUpperCase()
	{
		using (SspiData data = new SspiData("7f0aBc"))
		{
			Assert.Equal(3, data.Size);
			Assert.Equal("7F0ABC", data.GetHexString());
		}
	}

	[Fact]
	public void GetBytesIsLengthPrefixedAndReadsBackAtAnOffset()
	{
		using (SspiData data = new SspiData("DEADBEEF"))
		{
			byte[] bytes = data.GetBytes();
			Assert.Equal(4 + 4, bytes.Length);
			Assert.Equal(4, BitConverter.ToInt32(bytes, 0));

			byte[] framed = new byte[2 + bytes.Length];
			bytes.CopyTo(framed, 2);
			using (SspiData read = new SspiData(framed, 2))
				Assert.Equal("DEADBEEF", read.GetHexString());
		}
	}

	[Fact]
	public void NonZeroCodeThrowsOrReturnsFalse()
	{
		ApplicationException e = Assert.Throws<ApplicationException>(() => new SspiClient("NoSuchPackage"));
		Assert.StartsWith("CreateSspiClient Failed: ", e.Message);

		using (SspiClient client = new SspiClient("Negotiate"))
		{
			// No credentials acquired yet, so the package can't be prepared.
			SspiData outboundPackage;
			uint code;
			Assert.False(client.TryPrepareOutboundPackage(null, out outboundPackage, out code));
			Assert.NotEqual(0u, code);
			Assert.Null(outboundPackage);
		}
	}
}
