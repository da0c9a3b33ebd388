using System.Runtime.InteropServices;

// The native types the module names, sized as their Win32 layouts; the code reaches their fields
// by byte offset, so only the sizes matter here.

namespace b
{
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct es { } // CString
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ez { } // CSimpleString
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ex { } // vector<CString>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ew { } // vector<NUMERICDATA>
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct et { } // vector<SimpleDbParameter>
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct eu { } // vector iterator
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ev { } // vector const iterator
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ey { } // GCHandle slot of a DbConnect
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct rd { } // GCHandle slot of a String
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct df { } // std::string
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct gu { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct gy { }
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct hc
	{
		[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Bxty { }
	}
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct er { } // deque<SqlRow*>
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct hl { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct hw { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct ij { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct ik { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hs { } // deque iterator: container proxy, next, offset
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ht { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct fo { } // temporary buffer
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hd { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hf { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hh { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hu { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hy { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct hz { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ia { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ib { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ky { } // backout of a CString range
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct he { } // allocators and tags
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct hg { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct hi { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct ho { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct hv { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct hx { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct bv { }
	[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct cl { }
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
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CStringData { }
	[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CNilStringData { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IAtlStringMgr { }
	[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CAtlStringMgr { } // vtable, heap, nil data
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CWin32Heap { } // vtable, heap handle, own flag
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CRegKey { }
	[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CComVariant { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComBSTR { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
	[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CAtlComModule { }
	[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct CAtlBaseModule { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlException { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CAtlTransactionManager { }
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
	internal enum SimpleDbType { STRING, INT, FLOAT, DECIMAL, MONEY, DATE, BLOB }
}

// SqlRow: three CString vectors at 0, 12 and 24, a numeric vector at 36, the count at 48, a CString
// at 52 and an int at 56.
[StructLayout(LayoutKind.Sequential, Size = 60)] internal struct SqlRow { }
// SimpleDbParameter: its name (a CString) at 0, its SimpleDbType at 4, its ParamValue at 8.
[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct SimpleDbParameter { }
// ParamValue: a std::string 4 bytes in, then the numeric value.
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct ParamValue { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct NUMERICDATA { }
// ConnectWrapper: the interface's vtable, then the GCHandle of its DbConnect at +4.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ConnectWrapper { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IConnectWrapper { }
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct Util { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LanguageSupport { } // GCHandle of the error message
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HRSRC__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HKEY__ { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _GUID { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _EXCEPTION_POINTERS { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct __std_exception_data { }

internal enum Progress { Waiting, Started, Finished }
internal enum __scrt_native_startup_state { uninitialized, initializing, initialized }
