/*
 * The tests call Module1's layout helpers directly on unmanaged memory: ATL CString assignment,
 * sharing, comparison and buffer growth, std::string with its inline buffer, the string, numeric
 * and parameter vectors, a deque of row pointers, and SqlRow cloning. Results are checked by
 * reading raw fields at fixed byte offsets, such as the CStringData header before the characters
 * or a vector's three pointers. The (int) pointer casts and 4-byte allocations mean a pointer is 4
 * bytes here.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using ATL;
using b;
using Xunit;

// ATL strings, std::string, the vectors, the row queue and SqlRow.
public unsafe class StringTests
{
	internal static sbyte* Ansi(string text)
	{
		// Copies the text into a new ANSI buffer on the unmanaged heap and hands it back as
		// sbyte*.
		return (sbyte*)Marshal.StringToHGlobalAnsi(text);
	}

	private static CString* NewString(string text)
	{
		// A CString is one 4-byte pointer, and it has to be initialized to the empty string before
		// anything is assigned to it.
		CString* s = Module1.InitString((CString*)Marshal.AllocHGlobal(4));
		return Module1.AssignString(s, Ansi(text));
	}

	private static string Text(void* s)
	{
		// new string(sbyte*) reads up to the terminating zero byte.
		return new string(Module1.GetStringPointer((CSimpleString*)s));
	}

	// The CStringData fields before the chars: length, allocated length, references.
	private static int Field(void* s, int offset)
	{
		// The CString's pointer points at its characters, and the 16-byte header ends right before
		// them. So offset 12 reads the 4 bytes just before the first character, and offset 4 reads
		// 12 bytes before it.
		return *(int*)(*(byte**)s - 16 + offset);
	}

	[Fact]
	public void CStringAssignShareCompareAndDestroy()
	{
		CString* empty = Module1.InitString((CString*)Marshal.AllocHGlobal(4));
		Assert.Equal("", Text(empty));
		Assert.Equal(0, Field(empty, 4));
		CString* a = NewString("alpha");
		Assert.Equal("alpha", Text(a));
		Assert.Equal(1, Field(a, 12));
		// Assigning shares the data: both now hold the same pointer, and the reference count rises
		// from 1 to 2.
		Module1.AssignString(empty, a);
		Assert.Equal(*(int*)a, *(int*)empty);
		Assert.Equal(2, Field(a, 12));
		Assert.Equal(0, Module1.CompareString(a, Ansi("alpha")));
		Assert.True(Module1.CompareString(a, Ansi("beta")) < 0);
		Assert.ThrowsAny<Exception>(() => Module1.CompareString(a, null));
		// Destroying one holder drops the count back to 1 and leaves the other string intact.
		Module1.DestroyString(empty);
		Assert.Equal(1, Field(a, 12));
		// A null source with no length empties the string. A null source with length 3 is
		// rejected.
		Module1.SetString((CSimpleString*)a, null);
		Assert.Equal("", Text(a));
		Assert.Throws<ArgumentException>(() => Module1.SetString((CSimpleString*)a, null, 3));
		Assert.True(Module1.GetDefaultStringManager() == Module1.GetStringManagerInstance());
		Module1.EnsureStringManager();
		Assert.True(Module1.GetStringManager(Module1.stringManager) == Module1.GetStringManagerInstance());
	}

	[Fact]
	public void SetStringFromItsOwnChars()
	{
		CString* s = NewString("hello world");
		// The source points 6 characters into the string's own buffer, and the result is "world"
		// with length 5.
		Module1.SetString((CSimpleString*)s, Module1.GetStringPointer((CSimpleString*)s) + 6);
		Assert.Equal("world", Text(s));
		Assert.Equal(5, Field(s, 4));
		CString* shared = NewString("x");
		Module1.AssignString(shared, s);
		// shared holds the same data as s, so setting it from s's characters gives it its own copy
		// while s keeps "world".
		Module1.SetString((CSimpleString*)shared, Module1.GetStringPointer((CSimpleString*)s) + 1);
		Assert.Equal("orld", Text(shared));
		Assert.Equal("world", Text(s));
	}

	[Fact]
	public void GetBufferGrowthAndFork()
	{
		CString* s = Module1.InitString((CString*)Marshal.AllocHGlobal(4));
		// A first request of 100 allocates exactly 100.
		Module1.GetBuffer((CSimpleString*)s, 100);
		Assert.Equal(100, Field(s, 8));
		// A request of 120 after 100 ends at 150, half again the old size.
		Module1.GetBuffer((CSimpleString*)s, 120);
		Assert.Equal(150, Field(s, 8));
		CString* t = Module1.InitString((CString*)Marshal.AllocHGlobal(4));
		Module1.GetBuffer((CSimpleString*)t, 100);
		// A request of 200 after 100 gets exactly 200, which is more than 150.
		Module1.GetBuffer((CSimpleString*)t, 200);
		Assert.Equal(200, Field(t, 8));
		CString* a = NewString("shared");
		CString* b = NewString("");
		Module1.AssignString(b, a);
		// Asking for a buffer on shared data gives b its own copy, and both counts return to 1.
		// The copy keeps all of "shared" even though only 3 characters were asked for.
		sbyte* buffer = Module1.GetBuffer((CSimpleString*)b, 3);
		Assert.NotEqual(*(int*)a, *(int*)b);
		Assert.Equal(1, Field(a, 12));
		Assert.Equal(1, Field(b, 12));
		Assert.Equal("shared", new string(buffer));
		Assert.Throws<ArgumentException>(() => Module1.GetBuffer((CSimpleString*)b, -1));
	}

	[Fact]
	public void StringResourcesByIdAreNotFoundHere()
	{
		CString* s = NewString("kept");
		Assert.False(Module1.LoadStringFromId(s, Ansi("not an id")));
		// The number 101 passed as a pointer is taken as a resource id: true is returned, yet no
		// resource is found and the text stays "kept".
		Assert.True(Module1.LoadStringFromId(s, (void*)101));
		Assert.Equal(0, Module1.LoadStringResource(s, 101));
		Assert.True(Module1.FindResourceInstance(101) == null);
		Assert.Equal("kept", Text(s));
	}

	private static string StdText(StdString* s)
	{
		// Reads by the stored size rather than up to a zero byte.
		return new string(Module1.StdStringData(s), 0, (int)Module1.StdStringSize(s));
	}

	[Fact]
	public void StdStringAssignAppendAndCopy()
	{
		// The std::string object is 24 bytes. TidyInit makes it empty before the first assign.
		StdString* s = (StdString*)Marshal.AllocHGlobal(24);
		Module1.StdStringTidyInit(s);
		Module1.StdStringAssign(s, Ansi("short"));
		// A short value sits in the inline buffer, so its data address is the object itself.
		Assert.True(Module1.StdStringData(s) == (sbyte*)s);
		Module1.StdStringAppend(s, Ansi(" and now past the inline buffer"));
		Assert.Equal("short and now past the inline buffer", StdText(s));
		// Going past the inline buffer moves the data to the heap. It is still zero-terminated at
		// index 36, its length.
		Assert.True(Module1.IsLargeString((StdStringVal*)s));
		Assert.Equal(0, Module1.StdStringData(s)[36]);
		string big = new string('x', 5000);
		Module1.StdStringAssignOperator(s, Ansi(big));
		Assert.Equal(big, StdText(s));
		// Appending the string to itself gives the doubled text even though its own data is the
		// source.
		Module1.StdStringAppend(s, s);
		Assert.Equal(big + big, StdText(s));
		StdString* t = (StdString*)Marshal.AllocHGlobal(24);
		Module1.StdStringTidyInit(t);
		Module1.StdStringCopyAssign(t, s);
		Assert.Equal(big + big, StdText(t));
		Assert.True(Module1.StdStringData(t) != Module1.StdStringData(s));
		// Copy-assigning a string to itself leaves the text unchanged.
		Module1.StdStringCopyAssign(t, t);
		Assert.Equal(big + big, StdText(t));
		Module1.StdStringAssign(t, Ansi("small again"));
		Assert.Equal("small again", StdText(t));
	}

	[Fact]
	public void StringVectorGrowsClearsAndDestroys()
	{
		// The vector is three 4-byte pointers, 12 bytes.
		StringVector* v = Module1.StringVectorInit((StringVector*)Marshal.AllocHGlobal(12));
		CString* source = NewString("item");
		for (int i = 0; i < 10; i++)
		{
			Module1.StringPushBack(v, source);
		}
		Assert.Equal(10u, Module1.StringSize(v));
		// Ten pushes leave a capacity of 13. Each pushed copy adds a reference to the shared data:
		// 1 + 10 = 11.
		Assert.Equal(13u, Module1.StringCapacity(v));
		Assert.Equal(11, Field(source, 12));
		for (uint i = 0; i < 10; i++)
		{
			Assert.Equal(*(int*)source, *(int*)Module1.StringAt(v, i));
		}
		// Clearing releases the references of the elements, bringing the count back to 1.
		Module1.StringClear(v);
		Assert.Equal(0u, Module1.StringSize(v));
		Assert.Equal(1, Field(source, 12));
		Module1.StringPushBack(v, source);
		Module1.StringVectorDestroy(v);
		// Destroying zeroes the begin pointer and releases the one pushed element.
		Assert.Equal(0, *(int*)v);
		Assert.Equal(1, Field(source, 12));
	}

	[Fact]
	public void NumericAndParameterVectors()
	{
		NumericVector* v = Module1.NumericInit((NumericVector*)Marshal.AllocHGlobal(12));
		for (long i = 0; i < 20; i++)
		{
			Module1.NumericPushBack(v, (NUMERICDATA*)&i);
		}
		Assert.Equal(20u, Module1.NumericSize(v));
		// Twenty pushes leave a capacity of 28.
		Assert.Equal(28u, Module1.NumericCapacity(v));
		for (uint i = 0; i < 20; i++)
		{
			Assert.Equal(i, *(long*)Module1.NumericAt(v, i));
		}
		// The pushed value comes from the vector itself, and value 3 lands intact at index 20.
		Module1.NumericPushBack(v, Module1.NumericAt(v, 3));
		Assert.Equal(3, *(long*)Module1.NumericAt(v, 20));
		Module1.NumericDestroy(v);
		Assert.Equal(0u, Module1.NumericCapacity(v));

		CString* name = NewString("@id");
		int* p = (int*)Marshal.AllocHGlobal(12);
		// Two 72-byte parameters are laid out by hand: a CString name at 0, a ParamValue at 8 and
		// a std::string at 12.
		byte* items = (byte*)Module1.AllocateBytes(144);
		for (int i = 0; i < 2; i++)
		{
			SimpleDbParameter* parameter = (SimpleDbParameter*)(items + i * 72);
			Module1.CopyString((CString*)parameter, name);
			Module1.InitParamValue((ParamValue*)((byte*)parameter + 8));
			Module1.StdStringAssign((StdString*)((byte*)parameter + 12), Ansi("a value longer than fifteen chars"));
		}
		// Begin, end and capacity pointers; end and capacity both sit just past the second item.
		p[0] = (int)items; p[1] = (int)(items + 144); p[2] = p[1];
		// The name is held by itself and by its two copies: 3.
		Assert.Equal(3, Field(name, 12));
		// Destroying releases the parameters' names (back to 1) and zeroes the three pointers.
		Module1.ParameterVectorDestroy((ParameterVector*)p);
		Assert.Equal(1, Field(name, 12));
		Assert.Equal(new[] { 0, 0, 0 }, new[] { p[0], p[1], p[2] });
	}

	[Fact]
	public void RowQueueAcrossABlock()
	{
		// deque<SqlRow*>: map at +4, map size at +8, first offset at +12, size at +16; 4 a block.
		int* queue = stackalloc int[5];
		int** map = stackalloc int*[4];
		int* blocks = stackalloc int[16];
		// Four blocks of 4 ints. Values 100 to 105 start at slot 2, so two sit in block 0 and four
		// in block 1.
		for (int i = 0; i < 4; i++) map[i] = blocks + i * 4;
		for (int i = 0; i < 6; i++) blocks[2 + i] = 100 + i;
		// Map pointer, map size 4, first offset 2, size 6. The front is block 0, slot 2.
		queue[1] = (int)map; queue[2] = 4; queue[3] = 2; queue[4] = 6;
		Assert.Equal(6u, Module1.RowQueueSize((RowQueue*)queue));
		for (int i = 0; i < 6; i++)
		{
			Assert.False(Module1.IsRowQueueEmpty((RowQueue*)queue));
			Assert.Equal(100 + i, (int)*Module1.RowQueueFront((RowQueue*)queue));
			// Each pop advances the front, crossing from block 0 into block 1 after two pops. Once
			// the queue is empty the first offset is back to 0.
			Module1.RowQueuePop((RowQueue*)queue);
		}
		Assert.True(Module1.IsRowQueueEmpty((RowQueue*)queue));
		Assert.Equal(0, queue[3]);
	}

	[Fact]
	public void SqlRowCloneAndDelete()
	{
		// The 60-byte row holds three string vectors at 0, 12 and 24, a numeric vector at 36, ints
		// at 48 and 56, and a CString at 52.
		SqlRow* row = Module1.InitSqlRow((SqlRow*)Module1.@new(60u));
		Assert.True(Module1.IsRowEmpty(row));
		for (int i = 0; i < 3; i++)
		{
			for (int column = 0; column < 3; column++)
			{
				Module1.StringPushBack((StringVector*)((byte*)row + column * 12), NewString("c" + column + "r" + i));
			}
			long value = i * 7;
			Module1.NumericPushBack((NumericVector*)((byte*)row + 36), (NUMERICDATA*)&value);
		}
		*(int*)((byte*)row + 48) = 3;
		Module1.AssignString((CString*)((byte*)row + 52), Ansi("table"));
		*(int*)((byte*)row + 56) = 9;
		Assert.False(Module1.IsRowEmpty(row));
		// The clone copies every column value, both numbers and the ints at 48 and 56.
		SqlRow* clone = Module1.CloneRow(row);
		for (uint i = 0; i < 3; i++)
		{
			for (int column = 0; column < 3; column++)
			{
				Assert.Equal("c" + column + "r" + i, Text(Module1.StringAt((StringVector*)((byte*)clone + column * 12), i)));
			}
			Assert.Equal(i * 7, *(long*)Module1.NumericAt((NumericVector*)((byte*)clone + 36), i));
		}
		Assert.Equal(3, *(int*)((byte*)clone + 48));
		Assert.Equal(9, *(int*)((byte*)clone + 56));
		// The first vector's begin pointers differ, so the clone has its own element storage.
		Assert.NotEqual(*(int*)row, *(int*)clone);
		Module1.AssignString((CString*)((byte*)clone + 52), Ansi("other"));
		// Reassigning the clone's CString at 52 leaves the row's "table" unchanged.
		Assert.Equal("table", Text((byte*)row + 52));
		CString* first = Module1.StringAt((StringVector*)row, 0);
		Assert.Equal(3, Field(first, 12)); // its source, the row and the clone
		// Deleting the clone releases its reference to the shared first element, dropping the
		// count to 2.
		Module1.DeleteSqlRow(clone, 1u);
		Assert.Equal(2, Field(first, 12));
		Module1.DeleteSqlRow(row, 1u);
	}
}
