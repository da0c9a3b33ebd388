/*
 * Declares field-less structs of fixed size for the native types, so pointers to them can be typed
 * and allocations sized. Code that uses them reads and writes their contents at byte offsets,
 * described in the comments here and exercised by the tests. Sizes follow a 32-bit layout, with
 * 4-byte pointers and handles.
 */
using System.Runtime.InteropServices;

// The native types the module names, sized as their Win32 layouts; the code reaches their fields
// by byte offset, so only the sizes matter here.

namespace b
{
	/// <summary>
	/// The 12 bytes are three addresses, as the growth tests build them: begin, end and end of
	/// capacity.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct StringVector { } // vector<CString>
	/// <summary>
	/// With 8-byte NUMERICDATA, a capacity end 80 bytes past begin means room for 10 elements.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct NumericVector { } // vector<NUMERICDATA>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ParameterVector { } // vector<SimpleDbParameter>
	/// <summary>
	/// An iterator here is one 4-byte position and nothing else.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ParameterIterator { } // vector iterator
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ParameterConstIterator { } // vector const iterator
	/// <summary>
	/// One 4-byte value: the handle that leads to the DbConnect. Each slot owns its handle, so two
	/// slots can reach one object through different values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct DbConnectHandle { } // GCHandle slot of a DbConnect
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct StringHandle { } // GCHandle slot of a String
	/// <summary>
	/// The 24 bytes are a 16-byte buffer, then two ints. A capacity above 15 in the int at offset
	/// 20 marks the large form, in which the first 4 bytes hold the pointer to the text.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct StdString { } // std::string, its pair and its base
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct StdStringPair { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct StdStringBase { }
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct StdStringVal
	{
		/// <summary>
		/// The 16 inline bytes, which hold the text itself while the string is short.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Bxty { }
	}
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct RowQueue { } // queue<SqlRow*> over a deque
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct RowDeque { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct RowDequeBase { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct RowDequePair { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct RowDequeVal { }
	/// <summary>
	/// Twelve bytes, three 4-byte fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct RowDequeIterator { } // deque iterator: container proxy, next, offset
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct RowDequeConstIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct TempBuffer { } // wide chars, length, capacity
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ParameterVectorBase { } // the vectors' bases, pairs and values
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct NumericVectorBase { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct StringVectorBase { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ParameterVectorPair { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct NumericVectorPair { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct NumericVectorVal { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct StringVectorPair { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct StringVectorVal { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct StringBackout { } // backout of a CString range
	/// <summary>
	/// Size = 1 is the smallest size a struct can have; these types carry no data and serve only as
	/// distinct pointer types.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct SimpleDbParameterAllocator { } // allocators
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct NumericDataAllocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CStringAllocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CharAllocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct SimpleDbParameterElementAllocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct RowPointerAllocator { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct io { } // trace categories
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct iq { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct it { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct iv { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct ix { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct iz { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jb { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jd { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jf { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jh { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jj { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jl { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jn { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jp { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jr { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jt { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jv { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jx { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct jz { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct kb { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct kd { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct kf { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct kh { }
}

namespace ATL
{
	/// <summary>
	/// A CString is one 4-byte pointer, so a vector of n CStrings takes n × 4 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CString { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CSimpleString { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CStringData { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CNilStringData { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IAtlStringMgr { }
	/// <summary>
	/// Its 28 bytes are the three parts named beside it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CAtlStringMgr { } // vtable, heap, nil data
	/// <summary>
	/// The tests store the heap handle in the second int, at offset 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CWin32Heap { } // vtable, heap handle, own flag
	/// <summary>
	/// The registry key handle is the first int. Attaching zeroes the other two; moving carries the
	/// first two over and zeroes the source.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CRegKey { }
	/// <summary>
	/// A VARIANT: the type tag is the short at offset 0 and the value starts at offset 8.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CComVariant { }
	/// <summary>
	/// A single BSTR pointer; zero is the empty string.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComBSTR { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CHandle { }
	/// <summary>
	/// Same size as _RTL_CRITICAL_SECTION, which it holds.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
	/// <summary>
	/// Module1's constructor writes this size into the first int of a zeroed block of the same
	/// size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CAtlComModule { }
	/// <summary>
	/// Like CAtlComModule, its first int is set to its own size, 56.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct CAtlBaseModule { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlException { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CAtlTransactionManager { }
	/// <summary>
	/// The first int must be 44, the structure's size, or InitWinModule returns an invalid-argument
	/// result. A critical section starts at offset 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 44)] internal struct _ATL_WIN_MODULE70 { }
	[StructLayout(LayoutKind.Sequential, Size = 2)] internal struct ATLSTRINGRESOURCEIMAGE { } // length, then the chars
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CAtlStringMgrStaticInitializer { }

	namespace ATLImplementationDetails
	{
		[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CAtlReleaseManagedClassFactories { }
	}
}

namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct true_type { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct false_type { }
	/// <summary>
	/// Eight bytes: two pointers.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct exception_ptr { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Container_base0 { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Container_base12 { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Iterator_base0 { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Iterator_base12 { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct random_access_iterator_tag { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Zero_then_variadic_args_t { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Really_trivial_ptr_iterator_tag { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Unused_parameter { }
}

namespace DataConnect
{
	/// <summary>
	/// STRING is 0 and BLOB is 6. ToDbType maps these to DbType and falls back to AnsiString for
	/// any value outside them.
	/// </summary>
	internal enum SimpleDbType { STRING, INT, FLOAT, DECIMAL, MONEY, DATE, BLOB }
}

// SqlRow: three CString vectors at 0, 12 and 24, a numeric vector at 36, the count at 48, a CString
// at 52 and an int at 56.
[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct SqlRow { }
// SimpleDbParameter: its name (a CString) at 0, its SimpleDbType at 4, its ParamValue at 8.
[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct SimpleDbParameter { }
// ParamValue: a std::string 4 bytes in, then the numeric value.
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct ParamValue { }
/// <summary>
/// Eight bytes per value, which NumericBytes uses: 10 take 80 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct NUMERICDATA { }
// ConnectWrapper: the interface's vtable, then the GCHandle of its DbConnect at +4.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ConnectWrapper { }
/// <summary>
/// Four bytes, the vtable pointer that opens ConnectWrapper.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IConnectWrapper { }
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct Util { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LanguageSupport { } // GCHandle of the error message
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HRSRC__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HKEY__ { }
/// <summary>
/// Twenty-four bytes in the 32-bit Win32 layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
/// <summary>
/// Same 16 bytes as CComVariant.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
/// <summary>
/// The 16 bytes of a Guid in its byte-array order, which ToGuid reads back.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _GUID { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _s__ThrowInfo { }
/// <summary>
/// Two 4-byte pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _EXCEPTION_POINTERS { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct __std_exception_data { }

/// <summary>
/// Each start-up stage moves from Started to Finished. Waiting, the zero value, is what a stage
/// holds before it begins.
/// </summary>
internal enum Progress { Waiting, Started, Finished }
/// <summary>
/// EnterDefaultDomain steps through initializing to initialized.
/// </summary>
internal enum __scrt_native_startup_state { uninitialized, initializing, initialized }
