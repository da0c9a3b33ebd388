/*
 * Calls Module1's low-level helpers directly, on stack buffers laid out as the native types, and
 * checks both the results and the bytes left behind. The areas covered are HRESULTs and
 * overflow-checked arithmetic, vector growth and byte counts, bounded and overlapping copies,
 * aligned allocation, the short-string form, BSTR and VARIANT copies, handle moves, heap and
 * module setup, multibyte conversion and array destruction. Parallel runs are switched off for the
 * assembly, because these tests change shared static state such as errno, destroyed and the
 * DllMain reason.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using ATL;
using b;
using DataConnect;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The module's plain helpers and the Win32 and C runtime functions they reach through the stand-in.
public unsafe class RuntimeTests
{
	/// <summary>
	/// Both are Win32 error codes wrapped as HRESULTs: the top bit is set and the facility is 7.
	/// </summary>
	private const int Overflow = unchecked((int)0x80070216), InvalidArg = unchecked((int)0x80070057);

	[Fact]
	public void HResultsAndCheckedArithmetic()
	{
		// Code 5 becomes 0x80070005 with the failure bit and facility 7 added; zero stays zero,
		// and a value that is already an HRESULT passes through unchanged.
		Assert.Equal(unchecked((int)0x80070005), Module1.HRESULT_FROM_WIN32(5));
		Assert.Equal(0, Module1.HRESULT_FROM_WIN32(0));
		Assert.Equal(InvalidArg, Module1.HRESULT_FROM_WIN32(unchecked((uint)InvalidArg)));
		uint u = 7;
		// 65536 × 65535 = 0xFFFF0000 fits in 32 bits, so it is stored and 0 is returned. 65536 ×
		// 65536 = 2^32 doesn't fit, so Overflow comes back and u keeps its old value.
		Assert.Equal(0, Module1.MultiplyUInt32(&u, 65536, 65535));
		Assert.Equal(0xFFFF0000u, u);
		Assert.Equal(Overflow, Module1.MultiplySize(&u, 65536, 65536));
		Assert.Equal(0xFFFF0000u, u);
		// uint.MaxValue − 1 + 1 reaches the maximum exactly; adding 1 to the maximum is refused.
		Assert.Equal(0, Module1.AddUInt32Checked(&u, uint.MaxValue - 1, 1));
		Assert.Equal(uint.MaxValue, u);
		Assert.Equal(Overflow, Module1.AddSizeChecked(&u, uint.MaxValue, 1));
		int i = 3;
		Assert.Equal(Overflow, Module1.AddInt32Checked(&i, int.MaxValue, 1));
		Assert.Equal(0, Module1.AddInt32Checked(&i, 40, 2));
		Assert.Equal(42, i);
		// Rounds up to a multiple of 8: 9 becomes 16 and 8 stays 8.
		Assert.Equal(16, Module1.AlignUp(9, 8));
		Assert.Equal(8, Module1.AlignUp(8, 8));
	}

	[Fact]
	public void VectorGrowthAndByteCounts()
	{
		int* v = stackalloc int[3];
		// Begin, end and capacity end as addresses: an empty vector with room for 10 eight-byte
		// elements.
		v[0] = 1000; v[1] = 1000; v[2] = 1000 + 10 * 8;
		// Capacity 10 grows by half to 15, which covers 11. A request of 40 exceeds 15 and is
		// returned as is.
		Assert.Equal(15u, Module1.NumericCalculateGrowth((NumericVector*)v, 11));
		Assert.Equal(40u, Module1.NumericCalculateGrowth((NumericVector*)v, 40));
		// With 4-byte CString elements the same 10-element capacity also grows to 15.
		v[2] = 1000 + 10 * 4;
		Assert.Equal(15u, Module1.StringCalculateGrowth((StringVector*)v, 11));
		// A capacity of 1,000,000,000 elements, 4,000,000,000 bytes at 4 bytes each; here growth
		// by half is not used, and the result is exactly the requested count.
		v[2] = unchecked((int)(1000u + 4000000000u));
		Assert.Equal(1000000001u, Module1.StringCalculateGrowth((StringVector*)v, 1000000001));
		// Byte counts are count × element size: 10 × 8 = 80. 536870912 × 8 = 2^32 doesn't fit in
		// 32 bits, so the result is uint.MaxValue; the CString case 1073741824 × 4 likewise.
		Assert.Equal(80u, Module1.NumericBytes(10));
		Assert.Equal(uint.MaxValue, Module1.NumericBytes(536870912));
		Assert.Equal(40u, Module1.StringBytes(10));
		Assert.Equal(uint.MaxValue, Module1.StringBytes(1073741824));
	}

	[Fact]
	public void MemCopySafeAndOverlappedCopy()
	{
		byte* src = stackalloc byte[8];
		byte* dst = stackalloc byte[8];
		for (int i = 0; i < 8; i++) src[i] = (byte)(i + 1);
		Assert.Equal(0, Module1.MemCopySafe(dst, 8, src, 8));
		Assert.Equal(8, dst[7]);
		// A zero count succeeds even with null pointers.
		Assert.Equal(0, Module1.MemCopySafe(null, 0, null, 0));
		*Module1._errno() = 0;
		// A null destination or source with a nonzero count returns 22 and stores 22 in errno; a
		// 3-byte destination for 4 bytes returns 34.
		Assert.Equal(22, Module1.MemCopySafe(null, 8, src, 4));
		Assert.Equal(22, *Module1._errno());
		Assert.Equal(22, Module1.MemCopySafe(dst, 8, null, 4));
		Assert.Equal(34, Module1.MemCopySafe(dst, 3, src, 4));
		Assert.Equal(34, *Module1._errno());
		// Copies 5 bytes from src to src + 2, where the ranges overlap. Values 1 to 5 land intact
		// at indices 2 to 6; a plain forward copy would have read its own writes and repeated 1,
		// 2.
		Module1.CopyCharsOverlapped((sbyte*)src + 2, 6, (sbyte*)src, 5);
		byte[] copied = new byte[8];
		Marshal.Copy((IntPtr)src, copied, 0, 8);
		Assert.Equal(new byte[] { 1, 2, 1, 2, 3, 4, 5, 8 }, copied);
	}

	[Fact]
	public void AllocationBelowAndAbove4096()
	{
		byte* small = (byte*)Module1.AllocateBytes(100);
		Assert.True(small != null);
		Module1.DeleteBuffer(small, 100);
		// Zero bytes, or zero elements, give null rather than a block.
		Assert.True(Module1.AllocateBytes(0) == null);
		Assert.True(Module1.AllocateChars(null, 0) == null);
		foreach (uint bytes in new uint[] { 4096, 10000 })
		{
			// From 4096 bytes up, the block is 32-byte aligned. The 4 bytes just below it hold the
			// address of the underlying allocation, 4 to 35 bytes lower: room for that pointer
			// plus up to 31 bytes of padding.
			byte* big = (byte*)Module1.AllocateAligned(bytes);
			Assert.Equal(0, (int)big & 31);
			uint raw = *(uint*)(big - 4);
			Assert.InRange((uint)big - raw, 4u, 35u);
			// Writing the last byte checks that the whole requested size is usable.
			big[bytes - 1] = 1;
			Module1.DeleteBuffer(big, bytes);
		}
		// 5000 chars take 5000 bytes, above the threshold, so they are aligned too. So are 1000
		// NUMERICDATA and 2000 CStrings, 8000 bytes each; 10 NUMERICDATA, 80 bytes, take the small
		// path.
		byte* chars = (byte*)Module1.AllocateChars(null, 5000);
		Assert.Equal(0, (int)chars & 31);
		Module1.DeleteBuffer(chars, 5000);
		NUMERICDATA* numerics = Module1.AllocateNumerics(null, 1000);
		Assert.Equal(0, (int)numerics & 31);
		Module1.DeleteBuffer(numerics, 8000);
		numerics = Module1.AllocateNumerics(null, 10);
		Module1.DeleteBuffer(numerics, 80);
		CString* strings = Module1.AllocateStrings(null, 2000);
		Assert.Equal(0, (int)strings & 31);
		Module1.DeleteBuffer(strings, 8000);
		Assert.True(Module1.AllocateStrings(null, 0) == null);
	}

	[Fact]
	public void StdStringInlineForm()
	{
		byte* s = stackalloc byte[24];
		// An empty short string: data points at the struct itself, size is 0 and the first byte is
		// the terminator.
		Module1.StdStringTidyInit((StdString*)s);
		Assert.True(Module1.StdStringData((StdString*)s) == (sbyte*)s);
		Assert.Equal(0u, Module1.StdStringSize((StdString*)s));
		Assert.False(Module1.IsLargeString((StdStringVal*)s));
		Assert.Equal(0, s[0]);
		*(int*)(s + 20) = 31;
		*(int*)s = 1234;
		// A capacity of 31 at offset 20 selects the large form, so data is read from the first 4
		// bytes; 1234 is only compared, never dereferenced.
		Assert.True(Module1.IsLargeString((StdStringVal*)s));
		Assert.Equal(1234, (int)Module1.StdStringData((StdString*)s));
	}

	[Fact]
	public void RemoveKeyAndToDbType()
	{
		// The remaining pairs are rebuilt, each followed by the separator, so even an absent key
		// leaves a trailing ';'. Removing the only key with an empty separator leaves nothing.
		Assert.Equal("b=2;", Module1.RemoveKey("a=1;b=2", "a", ";"));
		Assert.Equal("a=1;b=2;", Module1.RemoveKey("a=1;b=2", "c", ";"));
		Assert.Equal("", Module1.RemoveKey("a=1", "a", ""));
		Assert.Equal(DbType.Currency, Module1.ToDbType(SimpleDbType.MONEY));
		Assert.Equal(DbType.Binary, Module1.ToDbType(SimpleDbType.BLOB));
		Assert.Equal(DbType.AnsiString, Module1.ToDbType((SimpleDbType)99));
	}

	[Fact]
	public void BstrCopies()
	{
		// "héllo" is 5 UTF-16 chars, 10 bytes; SysAllocStringByteLen takes the byte count.
		byte[] text = Encoding.Unicode.GetBytes("héllo");
		int source, copy = 5;
		fixed (byte* t = text) source = (int)Module1.SysAllocStringByteLen((sbyte*)t, (uint)text.Length);
		// CopyBstr puts a new BSTR with the same text in the destination, so the pointers differ.
		// Copying a null BSTR leaves null, which counts as empty.
		Module1.CopyBstr((CComBSTR*)&copy, (CComBSTR*)&source);
		Assert.NotEqual(source, copy);
		Assert.Equal("héllo", new string((char*)copy));
		Assert.Equal((uint)text.Length, Module1.SysStringByteLen((char*)copy));
		Assert.False(Module1.IsBstrEmpty((CComBSTR*)&copy));
		int empty = 0;
		Module1.CopyBstr((CComBSTR*)&copy, (CComBSTR*)&empty);
		Assert.Equal(0, copy);
		Assert.True(Module1.IsBstrEmpty((CComBSTR*)&copy));
		Assert.True(Module1.DuplicateBstr((CComBSTR*)&empty) == null);
	}

	[Fact]
	public void VariantCopyAndItsFailure()
	{
		long* src = stackalloc long[2];
		long* dst = stackalloc long[2];
		// Tag 3 with value 77: both the tag and the value are copied.
		src[0] = 3; src[1] = 77; // VT_I4
		Module1.CopyVariant((CComVariant*)dst, (CComVariant*)src);
		Assert.Equal(3, *(short*)dst);
		Assert.Equal(77, *(int*)(dst + 1));
		// On a tag it can't copy, CopyVariant throws with HResult 0x80020008 and leaves the
		// destination as an error variant, tag 10, with that code as its value.
		src[0] = 9; // VT_DISPATCH: not copyable here
		Exception ex = Assert.ThrowsAny<Exception>(() => Module1.CopyVariant((CComVariant*)dst, (CComVariant*)src));
		Assert.Equal(unchecked((int)0x80020008), ex.HResult);
		Assert.Equal(10, *(short*)dst); // VT_ERROR
		Assert.Equal(unchecked((int)0x80020008), *(int*)(dst + 1));
	}

	[Fact]
	public void HandleAndRegKeyMoves()
	{
		int a = 0, c = 0;
		// MoveHandle takes the handle from a and zeroes a; DetachHandle then returns it and zeroes
		// c.
		Module1.AttachHandle((CHandle*)&a, (void*)42);
		Module1.MoveHandle((CHandle*)&c, (CHandle*)&a);
		Assert.Equal(0, a);
		Assert.Equal(42, (int)Module1.DetachHandle((CHandle*)&c));
		Assert.Equal(0, c);
		int* key = stackalloc int[3];
		int* moved = stackalloc int[3];
		key[1] = 5; key[2] = 6;
		// Attaching stores the key in the first int and zeroes the other two. The move carries 9
		// and 5 over and zeroes all three source ints, and detaching zeroes the second int.
		Module1.AttachRegKey((CRegKey*)key, (HKEY__*)9);
		Assert.Equal(new[] { 9, 0, 0 }, new[] { key[0], key[1], key[2] });
		key[1] = 5;
		Module1.MoveRegKey((CRegKey*)moved, (CRegKey*)key);
		Assert.Equal(new[] { 0, 0, 0, 9, 5 }, new[] { key[0], key[1], key[2], moved[0], moved[1] });
		Assert.Equal(9, (int)Module1.DetachRegKey((CRegKey*)moved));
		Assert.Equal(0, moved[1]);
	}

	[Fact]
	public void Win32HeapWinModuleAndCriticalSection()
	{
		int* heap = stackalloc int[3];
		// The heap handle goes in the second int. A 37-byte block reports exactly 37, and
		// releasing null does nothing.
		heap[1] = (int)Module1.GetProcessHeap();
		byte* p = (byte*)Module1.HeapAllocate((CWin32Heap*)heap, 37);
		Assert.Equal(37u, Module1.HeapGetSize((CWin32Heap*)heap, p));
		Module1.HeapRelease((CWin32Heap*)heap, p);
		Module1.HeapRelease((CWin32Heap*)heap, null);
		int* module = stackalloc int[11];
		// The first int is the size, 44. On success InitWinModule zeroes the int at index 7 and
		// sets up the critical section at offset 4, which TermCriticalSection ends; a size of 40
		// or a null pointer returns InvalidArg.
		module[0] = 44; module[7] = 5;
		Assert.Equal(0, Module1.InitWinModule((_ATL_WIN_MODULE70*)module));
		Assert.Equal(0, module[7]);
		Assert.Equal(0, Module1.TermCriticalSection((CComCriticalSection*)(module + 1)));
		module[0] = 40;
		Assert.Equal(InvalidArg, Module1.InitWinModule((_ATL_WIN_MODULE70*)module));
		Assert.Equal(InvalidArg, Module1.InitWinModule(null));
	}

	[Fact]
	public void MultiByteConversion()
	{
		fixed (char* s = "zł€😀")
		{
			// Lengths are UTF-8 byte counts: z 1, ł 2, € 3 and the emoji 4, 10 in all; the first 3
			// chars take 6.
			Assert.Equal(10, Module1.GetMultiByteLength(s));
			Assert.Equal(6, Module1.GetMultiByteLength(s, 3));
			sbyte* buffer = stackalloc sbyte[10];
			// The source length 5 counts UTF-16 units, two of them for the emoji.
			Module1.ConvertToMultiByte(buffer, 10, s, 5);
			Assert.Equal("zł€😀", Encoding.UTF8.GetString((byte*)buffer, 10));
		}
	}

	private static int destroyed;

	private static void Destroy(void* p)
	{
		// Each call appends its element's value as a decimal digit, so the final number records
		// the order.
		destroyed = destroyed * 10 + *(int*)p;
	}

	[Fact]
	public void GuidsFunctionPointersArrayDestructorsAndManagedSafety()
	{
		Guid g = Guid.NewGuid();
		byte[] raw = g.ToByteArray();
		fixed (byte* p = raw) Assert.Equal(g, Module1.ToGuid((_GUID*)p));
		MethodInfo method = typeof(Module1).GetMethod("MaxInt", BindingFlags.NonPublic | BindingFlags.Static);
		// The method's metadata token resolves to the same entry point the runtime reports for
		// MaxInt.
		Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)Module1.ResolveFunctionPointer((delegate*<void*>)method.MetadataToken));
		int* items = stackalloc int[] { 1, 2, 3 };
		destroyed = 0;
		// Elements 1, 2 and 3, destroyed last first, give 321.
		Module1.__ehvec_dtor(items, 4u, 3, &Destroy);
		Assert.Equal(321, destroyed);
		// True while no DllMain reason is set; a reason of 1 makes it false, and the default is
		// put back for the other tests.
		Assert.True(Module1.__scrt_is_safe_for_managed_code());
		Module1.__scrt_native_dllmain_reason = 1;
		Assert.False(Module1.__scrt_is_safe_for_managed_code());
		Module1.__scrt_native_dllmain_reason = uint.MaxValue;
	}
}
