/*
 * Keeps one lazily built string manager and uses it for reference-counted string buffers on the
 * process heap. It also provides the growth and teardown steps for std::string, for vectors of
 * CStrings, numerics and parameters, and for a deque of rows, plus string resource loading. Every
 * record is reached through fixed byte offsets. A string's data header holds its manager at 0, its
 * length at +4, its allocated chars at +8 and its reference count at +12. Allocate, reallocate and
 * the nil string fill that header, while SetString, ForkString, CloneStringData and
 * AssignStringBase decide between sharing a buffer and copying chars.
 */
using System.Runtime.InteropServices;
using System.Threading;
using ATL;
using b;

internal partial class Module1
{
	// The one string manager: a CAtlStringMgr (vtable, its CWin32Heap at +4, nil data at +8) over a
	// CWin32Heap (vtable, the process heap at +4, own flag at +8). The module's start creates it.
	internal unsafe static CAtlStringMgr* stringManager;

	/// <summary>
	/// The first call allocates the 12-byte heap record and the 28-byte manager from the global
	/// heap, then sets up the nil data inside the manager and hooks it to the manager. Every call
	/// returns the interface of the cached manager.
	/// </summary>
	internal unsafe static IAtlStringMgr* GetStringManagerInstance()
	{
		if (stringManager == null)
		{
			CWin32Heap* heap = (CWin32Heap*)Marshal.AllocHGlobal(12);
			*(int*)heap = 0;
			*(int*)((byte*)heap + 4) = (int)GetProcessHeap();
			*(int*)((byte*)heap + 8) = 0;
			CAtlStringMgr* mgr = (CAtlStringMgr*)Marshal.AllocHGlobal(28);
			*(int*)mgr = 0;
			*(int*)((byte*)mgr + 4) = (int)heap;
			SetNilStringManager(InitNilStringData((CNilStringData*)((byte*)mgr + 8)), GetStringManager(mgr));
			stringManager = mgr;
		}
		return GetStringManager(stringManager);
	}

	// The manager's operations. A buffer holds nChars plus the terminator, rounded up to 8.
	unsafe internal static CStringData* StringMgrAllocate(IAtlStringMgr* mgr, int nChars)
	{
		// For nChars = 5, the count 5 + 1 = 6 rounds up to 8, and with the 16-byte header that
		// gives 24 bytes. The new header starts with length 0, allocated chars nChars and one
		// reference.
		CStringData* data = (CStringData*)HeapAllocate(*(CWin32Heap**)((byte*)mgr + 4), (uint)(16 + AlignUp(nChars + 1, 8)));
		if (data != null)
		{
			*(int*)data = (int)mgr;
			*(int*)((byte*)data + 4) = 0;
			*(int*)((byte*)data + 8) = nChars;
			*(int*)((byte*)data + 12) = 1;
		}
		return data;
	}

	unsafe internal static CStringData* StringMgrReallocate(CStringData* data, int nChars)
	{
		// The heap is found through the manager pointer at offset 0 of the data, and HeapReAlloc
		// is given the heap handle that the CWin32Heap keeps at +4.
		CWin32Heap* heap = *(CWin32Heap**)(*(int*)data + 4);
		CStringData* result = (CStringData*)HeapReAlloc(*(void**)((byte*)heap + 4), 0u, data, (uint)(16 + AlignUp(nChars + 1, 8)));
		// Only the allocated count is rewritten; the length and the reference count move with the
		// block.
		if (result != null)
		{
			*(int*)((byte*)result + 8) = nChars;
		}
		return result;
	}

	unsafe internal static CStringData* StringMgrNilString(IAtlStringMgr* mgr)
	{
		CStringData* nil = (CStringData*)((byte*)mgr + 8);
		// Each user of the shared nil data adds a reference, which StringRelease later takes back.
		Interlocked.Increment(ref *(int*)((byte*)nil + 12));
		return nil;
	}

	unsafe internal static void StringRelease(CStringData* data)
	{
		// The block is freed once the count, after decrementing, is at or below zero. Its heap is
		// reached through the manager pointer in the header.
		if (Interlocked.Decrement(ref *(int*)((byte*)data + 12)) <= 0)
		{
			HeapRelease(*(CWin32Heap**)(*(int*)data + 4), data);
		}
	}

	unsafe internal static void StringSetLength(CSimpleString* h, int nLength)
	{
		*(int*)((byte*)GetStringData(h) + 4) = nLength;
		// The terminator goes at index nLength, so nLength must be within the allocated chars.
		GetStringPointer(h)[nLength] = 0;
	}

	unsafe internal static void StringEmpty(CSimpleString* h)
	{
		CStringData* data = GetStringData(h);
		// A string that is already empty is left alone.
		if (*(int*)((byte*)data + 4) == 0)
		{
			return;
		}
		// A locked buffer is kept and only cut to zero length, so it is never swapped for the nil
		// data.
		if (IsStringLocked(data))
		{
			StringSetLength(h, 0);
			return;
		}
		// The manager is read before the release, because the release may free the header that
		// holds it.
		IAtlStringMgr* mgr = *(IAtlStringMgr**)data;
		StringRelease(data);
		AttachStringData(h, StringMgrNilString(mgr));
	}

	unsafe internal static CSimpleString* InitStringBase(CSimpleString* h, IAtlStringMgr* mgr)
	{
		AttachStringData(h, StringMgrNilString(mgr));
		return h;
	}

	unsafe internal static void DestroyStringBase(CSimpleString* h)
	{
		StringRelease(GetStringData(h));
	}

	unsafe internal static CStringData* CloneStringData(CStringData* data)
	{
		// An unlocked buffer is shared by adding a reference. A locked one gets a private copy of
		// length + 1 chars, terminator included.
		if (!IsStringLocked(data))
		{
			Interlocked.Increment(ref *(int*)((byte*)data + 12));
			return data;
		}
		int length = *(int*)((byte*)data + 4);
		CStringData* copy = StringMgrAllocate(*(IAtlStringMgr**)data, length);
		if (copy == null)
		{
			ThrowOutOfMemory();
		}
		*(int*)((byte*)copy + 4) = length;
		CopyChars((sbyte*)GetStringDataBuffer(copy), (uint)(length + 1), (sbyte*)GetStringDataBuffer(data), length + 1);
		return copy;
	}

	unsafe internal static CSimpleString* AssignStringBase(CSimpleString* h, CSimpleString* strSrc)
	{
		CStringData* src = GetStringData(strSrc);
		CStringData* old = GetStringData(h);
		if (src != old)
		{
			// A locked buffer, or one from another manager, takes a copy of the chars.
			if (IsStringLocked(old) || *(int*)src != *(int*)old)
			{
				SetString(h, GetStringPointer(strSrc), *(int*)((byte*)src + 4));
			}
			else
			{
				// The source gains its reference before the old data loses one.
				CStringData* data = CloneStringData(src);
				StringRelease(old);
				AttachStringData(h, data);
			}
		}
		return h;
	}

	unsafe internal static void SetString(CSimpleString* h, sbyte* pszSrc, int nLength)
	{
		// A zero length empties the string instead of copying anything.
		if (nLength == 0)
		{
			StringEmpty(h);
			return;
		}
		if (pszSrc == null)
		{
			// A null source with a nonzero length is raised through AtlThrow.
			AtlThrow(-2147024809);
		}
		// The offset is taken before the buffer may move: chars inside the string are found again.
		uint oldLength = (uint)(*(int*)((byte*)GetStringData(h) + 4));
		// The offset is unsigned, so a source before this buffer wraps to a large value and takes
		// the plain copy. For example, with "hello world" (length 11) and pszSrc six chars in, the
		// offset is 6, which is at most 11, so the chars are copied overlapped from buffer + 6.
		uint offset = (uint)(pszSrc - GetStringPointer(h));
		sbyte* buffer = PrepareWrite(h, nLength);
		uint allocLength = (uint)(*(int*)((byte*)GetStringData(h) + 8));
		if (offset <= oldLength)
		{
			CopyCharsOverlapped(buffer, allocLength, buffer + offset, nLength);
		}
		else
		{
			CopyChars(buffer, allocLength, pszSrc, nLength);
		}
		StringSetLength(h, nLength);
	}

	unsafe internal static void ForkString(CSimpleString* h, int nLength)
	{
		CStringData* old = GetStringData(h);
		int oldLength = *(int*)((byte*)old + 4);
		CStringData* data = StringMgrAllocate(*(IAtlStringMgr**)old, nLength);
		if (data == null)
		{
			ThrowOutOfMemory();
		}
		// Copies the shorter of the two lengths plus the terminator: with oldLength 10 and nLength
		// 4, count is 5.
		int count = ((oldLength < nLength) ? oldLength : nLength) + 1;
		CopyChars((sbyte*)GetStringDataBuffer(data), (uint)count, (sbyte*)GetStringDataBuffer(old), count);
		*(int*)((byte*)data + 4) = oldLength;
		StringRelease(old);
		AttachStringData(h, data);
	}

	unsafe internal static void ReallocateString(CSimpleString* h, int nLength)
	{
		CStringData* old = GetStringData(h);
		// Only real growth is accepted. A target that the allocated count already covers, or one
		// that is zero or negative, throws.
		if (*(int*)((byte*)old + 8) >= nLength || nLength <= 0)
		{
			ThrowOutOfMemory();
		}
		CStringData* data = StringMgrReallocate(old, nLength);
		if (data == null)
		{
			ThrowOutOfMemory();
		}
		AttachStringData(h, data);
	}

	// std::string: a new buffer of at least newSize chars, holding the first keep chars and then n
	// chars from ptr (which may lie in the old buffer). Capacity grows by half, at least to newSize|15.
	unsafe internal static StdString* StdStringReallocate(StdString* h, uint newSize, uint keep, sbyte* ptr, uint n)
	{
		uint oldCapacity = (uint)(*(int*)((byte*)h + 20));
		uint max = StdStringMaxSize(h);
		// The capacity is newSize with its low four bits set, and at least 1.5 times the old
		// capacity. From 15, a newSize of 20 gives 31 (15 + 7 = 22 is smaller). From 47, a newSize
		// of 50 gives 63, but 47 + 23 = 70 wins.
		uint capacity = newSize | 15;
		// If the 1.5 times growth would pass the maximum, the capacity is capped at the maximum.
		if (capacity > max || oldCapacity > max - oldCapacity / 2)
		{
			capacity = max;
		}
		else if (capacity < oldCapacity + oldCapacity / 2)
		{
			capacity = oldCapacity + oldCapacity / 2;
		}
		// One extra char is allocated for the terminator.
		sbyte* buffer = AllocateChars(null, capacity + 1);
		sbyte* old = StdStringData(h);
		// The new chars are copied before the old buffer is freed, because ptr may point into it.
		CharMove(buffer, old, keep);
		CharMove(buffer + keep, ptr, n);
		buffer[keep + n] = 0;
		// A capacity below 16 means the chars sat in the string's own small buffer, which is not
		// freed.
		if (oldCapacity >= 16)
		{
			DeleteBuffer(old, oldCapacity + 1);
		}
		*(int*)h = (int)buffer;
		*(int*)((byte*)h + 16) = (int)newSize;
		*(int*)((byte*)h + 20) = (int)capacity;
		return h;
	}

	unsafe internal static StdString* StdStringAssign(StdString* h, sbyte* _Ptr, uint _Count)
	{
		// When the count fits the capacity at +20, the chars are copied in place; otherwise a new
		// buffer is built.
		if (_Count > (uint)(*(int*)((byte*)h + 20)))
		{
			return StdStringReallocate(h, _Count, 0u, _Ptr, _Count);
		}
		sbyte* data = StdStringData(h);
		CharMove(data, _Ptr, _Count);
		data[_Count] = 0;
		*(int*)((byte*)h + 16) = (int)_Count;
		return h;
	}

	unsafe internal static StdString* StdStringAppend(StdString* h, sbyte* _Ptr, uint _Count)
	{
		uint size = StdStringSize(h);
		// Grows only when the free room, capacity minus size, is smaller than the count to append.
		if (_Count > (uint)(*(int*)((byte*)h + 20)) - size)
		{
			return StdStringReallocate(h, size + _Count, size, _Ptr, _Count);
		}
		sbyte* data = StdStringData(h);
		CharMove(data + size, _Ptr, _Count);
		data[size + _Count] = 0;
		*(int*)((byte*)h + 16) = (int)(size + _Count);
		return h;
	}

	unsafe internal static void NumericEmplaceBack(NumericVector* h, NUMERICDATA* _Val)
	{
		// Fast path: the 8-byte value is written at the last pointer (+4) and the pointer moves on
		// by 8.
		if (NumericHasCapacity(h))
		{
			*(long*)(*(int*)((byte*)h + 4)) = *(long*)_Val;
			*(int*)((byte*)h + 4) = *(int*)((byte*)h + 4) + 8;
			return;
		}
		uint size = NumericSize(h);
		uint capacity = NumericCalculateGrowth(h, size + 1);
		NUMERICDATA* buffer = AllocateNumerics(null, capacity);
		// The new element goes in first: _Val may lie in the old block.
		*(long*)((byte*)buffer + size * 8) = *(long*)_Val;
		NUMERICDATA* first = *(NUMERICDATA**)h;
		if (first != null)
		{
			// The old elements move to the front of the new block, after which the old block of
			// capacity × 8 bytes is freed.
			MoveNumerics(first, *(NUMERICDATA**)((byte*)h + 4), buffer, null);
			DeleteBuffer(first, NumericCapacity(h) << 3);
		}
		*(int*)h = (int)buffer;
		*(int*)((byte*)h + 4) = (int)buffer + (int)(size + 1) * 8;
		*(int*)((byte*)h + 8) = (int)buffer + (int)capacity * 8;
	}

	unsafe internal static void StringEmplaceReallocate(StringVector* h, uint _Whereptr, CString* _Val)
	{
		CString* first = *(CString**)h;
		CString* last = *(CString**)((byte*)h + 4);
		CString* where = (CString*)_Whereptr;
		uint size = StringSize(h);
		uint capacity = StringCalculateGrowth(h, size + 1);
		CString* buffer = AllocateStrings(null, capacity);
		// The new element's slot sits at the same byte offset from the new block's start as where
		// sits from first.
		CString* at = (CString*)((byte*)buffer + ((byte*)where - (byte*)first));
		ConstructStringCopy(null, at, _Val);
		StringUninitializedMove(first, where, buffer, null);
		// The elements after where are moved in behind the new 4-byte element.
		StringUninitializedMove(where, last, (CString*)((byte*)at + 4), null);
		if (first != null)
		{
			// The old elements are destroyed only after the moves, so each shared buffer keeps its
			// reference in the new block.
			StringDestroyRange(h, first, last);
			DeleteBuffer(first, StringCapacity(h) << 2);
		}
		*(int*)h = (int)buffer;
		*(int*)((byte*)h + 4) = (int)buffer + (int)(size + 1) * 4;
		*(int*)((byte*)h + 8) = (int)buffer + (int)capacity * 4;
	}

	// Constructs CStrings at _Dest from [_First, _Last); moving a CString shares its buffer as a copy
	// does. What was constructed is destroyed if one fails.
	unsafe internal static CString* StringUninitializedMove(CString* _First, CString* _Last, CString* _Dest, CStringAllocator* _Al)
	{
		StringBackout backout;
		// The backout tracks how many elements have been built at _Dest. Release returns the end
		// and clears that record; the Destroy in finally destroys whatever is still recorded,
		// which is something only after a failure.
		InitStringBackout(&backout, _Dest, _Al);
		try
		{
			for (; _First != _Last; _First = (CString*)((byte*)_First + 4))
			{
				StringBackoutEmplace(&backout, _First);
			}
			return StringBackoutRelease(&backout);
		}
		finally
		{
			StringBackoutDestroy(&backout);
		}
	}

	unsafe internal static CString* StringUninitializedCopy(CString* _First, CString* _Last, CString* _Dest, CStringAllocator* _Al)
	{
		return StringUninitializedMove(_First, _Last, _Dest, _Al);
	}

	unsafe internal static void StringVectorTidy(StringVector* h)
	{
		CString* first = *(CString**)h;
		if (first != null)
		{
			StringDestroyRange(h, first, *(CString**)((byte*)h + 4));
			DeleteBuffer(first, StringCapacity(h) << 2);
			// After the free, the pointers are reset so a second tidy finds nothing to do.
			StringVectorInit(h);
		}
	}

	unsafe internal static void NumericTidy(NumericVector* h)
	{
		NUMERICDATA* first = *(NUMERICDATA**)h;
		if (first != null)
		{
			DeleteBuffer(first, NumericCapacity(h) << 3);
			NumericInit(h);
		}
	}

	unsafe internal static void ParameterVectorTidy(ParameterVector* h)
	{
		SimpleDbParameter* first = *(SimpleDbParameter**)h;
		if (first != null)
		{
			ParameterDestroyRange(h, first, *(SimpleDbParameter**)((byte*)h + 4));
			// Each parameter takes 72 bytes.
			DeleteBuffer(first, ParameterCapacity(h) * 72);
			*(int*)h = 0;
			*(int*)((byte*)h + 4) = 0;
			*(int*)((byte*)h + 8) = 0;
		}
	}

	// The deque element at offset _Off: map at +4, four pointers a block.
	unsafe internal static SqlRow** DequeAt(RowDeque* h, uint _Off)
	{
		// DequeBlock picks the entry in the map of blocks, and the low two bits pick the slot in
		// it: offset 6 gives slot 2.
		SqlRow** block = *(SqlRow***)(*(int*)((byte*)h + 4) + (int)DequeBlock((RowDequeBase*)h, _Off) * 4);
		return block + (_Off & 3);
	}

	unsafe internal static SqlRow** DequeFront(RowDeque* h)
	{
		// The front is the element at the first offset, stored at +12.
		return DequeAt(h, (uint)(*(int*)((byte*)h + 12)));
	}

	unsafe internal static SqlRow** DequeConstIteratorDereference(RowDequeConstIterator* h)
	{
		// The iterator's proxy (at 0) names its deque; its offset is at +8.
		return DequeAt(*(RowDeque**)(*(int*)h), (uint)(*(int*)((byte*)h + 8)));
	}

	unsafe internal static SqlRow* InitSqlRow(SqlRow* h)
	{
		// The row holds three string vectors at 0, 12 and 24, a numeric vector at 36, an int at
		// 48, a CString at 52 and an int at 56.
		StringVectorInit((StringVector*)h);
		StringVectorInit((StringVector*)((byte*)h + 12));
		StringVectorInit((StringVector*)((byte*)h + 24));
		NumericInit((NumericVector*)((byte*)h + 36));
		*(int*)((byte*)h + 48) = 0;
		InitString((CString*)((byte*)h + 52));
		*(int*)((byte*)h + 56) = 0;
		return h;
	}

	unsafe internal static void DestroySqlRow(SqlRow* h)
	{
		// The members are torn down in the reverse of the order InitSqlRow builds them.
		DestroyStringBase((CSimpleString*)((byte*)h + 52));
		NumericTidy((NumericVector*)((byte*)h + 36));
		StringVectorTidy((StringVector*)((byte*)h + 24));
		StringVectorTidy((StringVector*)((byte*)h + 12));
		StringVectorTidy((StringVector*)h);
	}

	unsafe internal static void DestroyParameter(SimpleDbParameter* h)
	{
		// The ParamValue at +8 holds a std::string 4 bytes in; the name is a CString at 0.
		StdString* value = (StdString*)((byte*)h + 12);
		// A large string's heap buffer of capacity + 1 chars is freed, then the value goes back to
		// the empty small form.
		if (IsLargeString((StdStringVal*)value))
		{
			DeleteBuffer(*(void**)value, (uint)(*(int*)((byte*)value + 20) + 1));
		}
		StdStringTidyInit(value);
		DestroyStringBase((CSimpleString*)h);
	}

	unsafe internal static HINSTANCE__* FindStringResourceInstance(uint id, ushort wLanguage)
	{
		// Walks the module's instances in order and stops at the first that holds the string, or
		// at a null that ends the list, which is then returned.
		for (int i = 0; ; i++)
		{
			HINSTANCE__* instance = GetHInstanceAt(_AtlBaseModule, i);
			if (instance == null || GetStringResourceImage(instance, id, wLanguage) != null)
			{
				return instance;
			}
		}
	}

	unsafe internal static ATLSTRINGRESOURCEIMAGE* LoadStringResourceImage(HINSTANCE__* hInstance, HRSRC__* hResource, uint id)
	{
		void* global = LoadResource(hInstance, hResource);
		byte* image = (byte*)(global == null ? null : LockResource(global));
		if (image == null)
		{
			return null;
		}
		// Each entry is its length in chars, then the UTF-16 chars.
		byte* end = image + SizeofResource(hInstance, hResource);
		// The entry is picked by the low four bits of the id, so id 37 skips five entries, each 2
		// + length × 2 bytes.
		for (uint i = id & 15; i > 0 && image < end; i--)
		{
			image += 2 + *(ushort*)image * 2;
		}
		// Running past the end of the resource, or landing on a zero-length entry, yields null.
		if (image >= end || *(ushort*)image == 0)
		{
			return null;
		}
		return (ATLSTRINGRESOURCEIMAGE*)image;
	}

	unsafe internal static int LoadStringResource(CString* h, HINSTANCE__* hInstance, uint id)
	{
		ATLSTRINGRESOURCEIMAGE* image = GetStringResourceImage(hInstance, id);
		if (image == null)
		{
			return 0;
		}
		char* chars = (char*)((byte*)image + 2);
		int count = *(ushort*)image;
		// The multibyte length is measured first, so GetBuffer can size the buffer before the
		// conversion and the length is set afterwards.
		int length = GetMultiByteLength(chars, count);
		ConvertToMultiByte(GetBuffer((CSimpleString*)h, length), length, chars, count);
		StringSetLength((CSimpleString*)h, length);
		return 1;
	}
}
