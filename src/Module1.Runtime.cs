using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static void AtlThrow(int hr)
	{
		// Raises the failure hr as an exception whose HResult is hr.
		Marshal.ThrowExceptionForHR(hr);
	}

	internal unsafe static int memmove_s(void* _Destination, uint _DestinationSize, void* _Source, uint _Count)
	{
		// memmove_s: MemCopySafe already copies through memmove, so overlapping ranges are safe.
		return MemCopySafe(_Destination, _DestinationSize, _Source, _Count);
	}

	internal unsafe static void __ehvec_dtor(void* ptr, uint size, uint count, delegate*<void*, void> destructor)
	{
		// Destroys an array's elements, last first.
		byte* p = (byte*)ptr + size * count;
		while (count-- != 0)
		{
			p -= size;
			destructor(p);
		}
	}
}
