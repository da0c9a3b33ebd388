using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class RuntimeTests
{
	[Fact]
	public void Smoke()
	{
		Assert.Equal(unchecked((int)0x80070005), Module1.HRESULT_FROM_WIN32(5));
		Assert.Equal(4, IntPtr.Size);
	}
}
