using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Data;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics;
using ATL;
using ATL.ATLImplementationDetails;
using std;
using b;
using DataConnect;

internal partial class Module1
{
	/// <summary>
	/// initializedVtables, initializedNative, initializedPerProcess and initializedPerAppDomain
	/// each record one start-up stage as a Progress value. The Reset methods further down set each
	/// one back to Progress.Waiting, and FixedAddressValueType keeps each static at one fixed
	/// address.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress initializedVtables;

	/// <summary>
	/// DomainUnload sets this to 1 through Interlocked.Exchange and goes on only if it was 0
	/// before, so its teardown runs at most once until ResetUninitialized clears it again.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitialized;

	[FixedAddressValueType]
	internal static Progress initializedNative;

	/// <summary>
	/// DomainUnload does nothing while this is 0; ResetInitialized sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int initialized;

	[FixedAddressValueType]
	internal static Progress initializedPerProcess;

	/// <summary>
	/// Cleared by ResetIsDefaultDomain.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	[FixedAddressValueType]
	internal static Progress initializedPerAppDomain;

	/// <summary>
	/// End pointer of the app-domain exit list, stored through EncodePointer like its begin
	/// pointer, so it has to pass through DecodePointer before any use.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void** __onexitend_app_domain;

	/// <summary>
	/// Raw value of a GCHandle whose target is the monitor object used by EnterLock and ExitLock;
	/// null means that no lock object has been created yet.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* lockHandle;

	/// <summary>
	/// Counts the InitLock calls still outstanding; AddLockRef resets it when it creates a new lock
	/// object, and RemoveLockRef frees the handle once it falls back to zero.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static int lockRefCount;

	/// <summary>
	/// Capacity of the app-domain exit list in 4-byte slots. _initatexit_app_domain sets it to 32,
	/// and _atexit_helper raises it whenever the list grows.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin pointer of the app-domain exit list, kept in encoded form; when begin and end decode
	/// to the same address the list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void** __onexitbegin_app_domain;

	/// <summary>
	/// Reverses EncodePointer. Begin and end of each exit list are stored only in encoded form, and
	/// _atexit_helper decodes both before it reads or grows the list.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Used by _initatexit_m, _initatexit_app_domain and _atexit_helper to encode list pointers
	/// before they are stored.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// Returns zero on failure; InitCriticalSection reads GetLastError only in that case and turns
	/// it into an HRESULT.
	/// </summary>
	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* lpCriticalSection, uint dwSpinCount, uint Flags);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CAtlComModule* ConstructComModule(CAtlComModule* module);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void TermComModule(CAtlComModule* module);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DestructComModule(CAtlComModule* module);

	/// <summary>
	/// The no-return form of the invalid-parameter handler, which AllocateAligned calls when the
	/// raw allocation comes back null.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lstrcmpiA(sbyte* lpString1, sbyte* lpString2);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int WideCharToMultiByte(uint CodePage, uint dwFlags, char* lpWideCharStr, int cchWideChar, sbyte* lpMultiByteStr, int cbMultiByte, sbyte* lpDefaultChar, int* lpUsedDefaultChar);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* GetProcessHeap();

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void free(void* _Block);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _CxxThrowException(void* pExceptionObject, _s__ThrowInfo* pThrowInfo);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int HeapDestroy(void* hHeap);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* HeapAlloc(void* hHeap, uint dwFlags, uint dwBytes);

	/// <summary>
	/// Takes the resource name before the type, while FindResourceExW takes the type first; each
	/// GetStringResourceImage overload passes its arguments in the order of the function it calls.
	/// </summary>
	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HRSRC__* FindResourceW(HINSTANCE__* hModule, char* lpName, char* lpType);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LoadResource(HINSTANCE__* hModule, HRSRC__* hResInfo);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HRSRC__* FindResourceExW(HINSTANCE__* hModule, char* lpType, char* lpName, ushort wLanguage);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void RaiseException(uint dwExceptionCode, uint dwExceptionFlags, uint nNumberOfArguments, uint* lpArguments);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* pExceptionPointers);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* pFrameInfo, int fRethrow);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* HeapReAlloc(void* hHeap, uint dwFlags, void* lpMem, uint dwBytes);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int* _errno();

	/// <summary>
	/// Gives a BSTR's length in bytes, not characters. DuplicateBstr copies that exact byte count,
	/// so odd byte lengths and embedded zeros carry over into the copy.
	/// </summary>
	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SysStringByteLen(char* bstr);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* ppExcept, void* pType, int adjectives, void* ppBuffer);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LockResource(void* hResData);

	/// <summary>
	/// Copies the given number of bytes into a new BSTR; DuplicateBstr pairs it with
	/// SysStringByteLen.
	/// </summary>
	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* SysAllocStringByteLen(sbyte* psz, uint len);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetLastError();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrDestroy(void* _Ptr);

	/// <summary>
	/// Returns an HRESULT. CopyVariant and InternalCopyVariant store a failure in the destination
	/// before they throw; VariantCopyFrom only returns it.
	/// </summary>
	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc);

	/// <summary>
	/// Takes the block size as well as the pointer. Each caller passes the fixed size of its own
	/// object: 60 for a SqlRow, 72 for a parameter, and 4 for a CString or an interface instance.
	/// </summary>
	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* _Block, uint _Size);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo();

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint HeapSize(void* hHeap, uint dwFlags, void* lpMem);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_copy(__std_exception_data* _From, __std_exception_data* _To);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* GetHInstanceAt(CAtlBaseModule* module, int i);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReportError(sbyte* message);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrCopy(void* _Dest, void* _Src);

	/// <summary>
	/// Allocates raw native bytes. AllocateAligned and CloneRow test the result for null before
	/// they use it.
	/// </summary>
	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(uint _Size);

	[DllImport("USER32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int UnregisterClassA(sbyte* lpClassName, HINSTANCE__* hInstance);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* pExceptionPointers, void* pFrameInfo);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _mbscmp(byte* _Str1, byte* _Str2);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int HeapFree(void* hHeap, uint dwFlags, void* lpMem);

	/// <summary>
	/// Copies correctly even when the source and destination ranges overlap, which MoveNumerics and
	/// CharMove both depend on.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* memmove(void* _Dst, void* _Src, uint _Size);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SizeofResource(HINSTANCE__* hModule, HRSRC__* hResInfo);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteBuffer(void* _Ptr, uint _Bytes);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __std_exception_destroy(__std_exception_data* _Data);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _getFiberPtrId();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint dwMilliseconds);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* pExPtrs);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_wait(uint timeout);

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_notify();

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_unlock();

	[DllImport("ModuleNative", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _Init_thread_lock();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Placement form: returns _Where unchanged and ignores the size, so an object can be
	/// constructed in storage the caller already owns.
	/// </summary>
	internal unsafe static void* @new(uint _Size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Checks its arguments in a fixed order and returns 0 on success, or the same code it writes
	/// to errno on failure.
	/// </summary>
	internal unsafe static int MemCopySafe(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
	{
		// A zero-length copy succeeds even with null pointers, because this test runs before
		// either null check.
		if (_SourceSize == 0)
		{
			return 0;
		}
		else if (_Destination == null)
		{
			*_errno() = 22;
			// A null destination or source sets errno to 22, calls the invalid-parameter handler
			// and returns 22 without copying.
			_invalid_parameter_noinfo();
			return 22;
		}
		else if (_Source == null)
		{
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		else if (_DestinationSize < _SourceSize)
		{
			*_errno() = 34;
			// A destination smaller than the source, for example 8 bytes for a 10-byte copy, gives
			// 34 and copies nothing.
			_invalid_parameter_noinfo();
			return 34;
		}
		else
		{
			// memmove keeps the copy correct even when the two ranges overlap.
			memmove(_Destination, _Source, _SourceSize);
			return 0;
		}
	}

	internal unsafe static void DestroyExceptionPtr(exception_ptr* h)
	{
		__ExceptionPtrDestroy(h);
	}

	/// <summary>
	/// Copies _Rhs into h and returns h, so assignments can be chained.
	/// </summary>
	unsafe internal static exception_ptr* AssignExceptionPtr(exception_ptr* h, exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy(h, _Rhs);
		return h;
	}

	internal static int MaxInt()
	{
		return int.MaxValue;
	}

	/// <summary>
	/// Counts the bytes before the first zero byte: "abc" gives 3 and an empty string gives 0.
	/// _First is read before any test, so it must not be null; SafeStrLen is the form that accepts
	/// null.
	/// </summary>
	internal unsafe static uint StrLen(sbyte* _First)
	{
		sbyte* end = _First;
		if (*_First != 0)
		{
			do
			{
				++end;
			}
			while (*end != 0);
		}
		return (uint)(end - _First);
	}

	/// <summary>
	/// Returns memmove's result, which is _First, and handles overlapping ranges.
	/// </summary>
	internal unsafe static sbyte* CharMove(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		return (sbyte*)memmove(_First1, _First2, _Count);
	}

	internal unsafe static void CharAssign(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	internal unsafe static void OrphanAll(_Container_base0* h)
	{
	}

	internal unsafe static void AdoptNone(_Iterator_base0* h, void* A_0)
	{
	}

	/// <summary>
	/// Only the first int of h is set to zero; A_0 is never read, so nothing is copied from the
	/// source.
	/// </summary>
	unsafe internal static _Container_base12* AssignContainerBase(_Container_base12* h, _Container_base12* A_0)
	{
		*(int*)h = 0;
		return h;
	}

	/// <summary>
	/// Zeroes both 4-byte fields of the iterator base and returns it for chaining.
	/// </summary>
	internal unsafe static _Iterator_base12* InitIteratorBase(_Iterator_base12* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		return h;
	}

	internal unsafe static void DestroyIteratorBase(_Iterator_base12* h)
	{
	}

	/// <summary>
	/// Copies the parent's first int into the iterator only when a parent is given; with a null
	/// parent the iterator keeps whatever value it had.
	/// </summary>
	internal unsafe static void AdoptContainer(_Iterator_base12* h, _Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			*(int*)h = *(int*)_Parent;
		}
	}

	/// <summary>
	/// Identity helpers such as this one and IdentityLength return their argument unchanged.
	/// </summary>
	internal static uint IdentityCount(uint _Count)
	{
		return _Count;
	}

	internal unsafe static void* Allocate(uint _Bytes)
	{
		return @new(_Bytes);
	}

	internal static uint IdentityLength(uint _Len)
	{
		return _Len;
	}

	internal unsafe static IConnectWrapper* AssignConnectWrapperInterface(IConnectWrapper* h, IConnectWrapper* A_0)
	{
		return h;
	}

	internal unsafe static IConnectWrapper* CopyConnectWrapperInterface(IConnectWrapper* h, IConnectWrapper* A_0)
	{
		return h;
	}

	/// <summary>
	/// Zero and any value that is negative as an int pass through unchanged. A positive value keeps
	/// its low 16 bits under the fixed prefix, so 5 becomes 0x80070005, which is -2147024891.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		return (int)(((int)x <= 0) ? x : ((x & 65535) | 2147942400));
	}

	/// <summary>
	/// Multiplies in 64 bits so an overflowing result can be detected: 65536 × 65536 = 4294967296
	/// exceeds uint.MaxValue, so it returns the error HRESULT and leaves *piResult unchanged.
	/// </summary>
	internal unsafe static int MultiplyUInt32(uint* piResult, uint iLeft, uint iRight)
	{
		ulong product = (ulong)iLeft * iRight;
		if (product > uint.MaxValue)
		{
			return -2147024362;
		}
		*piResult = (uint)product;
		return 0;
	}

	/// <summary>
	/// Same check as MultiplyUInt32: only a product that fits in 32 bits is stored, and in that
	/// case the result is 0.
	/// </summary>
	internal unsafe static int MultiplySize(uint* piResult, uint iLeft, uint iRight)
	{
		ulong product = (ulong)iLeft * iRight;
		if (product > uint.MaxValue)
		{
			return -2147024362;
		}
		*piResult = (uint)product;
		return 0;
	}

	/// <summary>
	/// Always returns 3. ConvertToMultiByte and both GetMultiByteLength overloads pass this value
	/// as the code page to WideCharToMultiByte, so all three convert with the same code page.
	/// </summary>
	internal static uint ThreadCodePage()
	{
		return 3;
	}

	/// <summary>
	/// Raises a structured exception that carries no arguments; GetWideCharAt uses it when an index
	/// is out of range.
	/// </summary>
	internal unsafe static void RaiseError(uint dwExceptionCode, uint dwExceptionFlags)
	{
		RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
	}

	/// <summary>
	/// Stores hr in the first int of the exception object and returns the object.
	/// </summary>
	unsafe internal static CAtlException* InitAtlException(CAtlException* h, int hr)
	{
		*(int*)h = hr;
		return h;
	}

	/// <summary>
	/// Returns 1 for any non-null psz and 0 for null, whatever nMaxLength says.
	/// </summary>
	internal unsafe static int IsValidString(sbyte* psz, uint nMaxLength)
	{
		return (psz != null) ? 1 : 0;
	}

	internal unsafe static void ConstructCriticalSection(CComCriticalSection* h)
	{
	}

	/// <summary>
	/// Returns 0 on success, or the HRESULT form of the thread's last Win32 error.
	/// </summary>
	internal unsafe static int InitCriticalSection(CComCriticalSection* h)
	{
		int result = 0;
		// GetLastError is read only when initialization returned zero, so a success always yields
		// 0.
		if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)h, 0u, 0u) == 0)
		{
			uint lastError = GetLastError();
			result = HRESULT_FROM_WIN32(lastError);
		}
		return result;
	}

	/// <summary>
	/// Deletes the critical section and always reports 0.
	/// </summary>
	internal unsafe static int TermCriticalSection(CComCriticalSection* h)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)h);
		return 0;
	}

	/// <summary>
	/// The resource instance handle is the pointer stored at offset 4 of the base module.
	/// </summary>
	internal unsafe static HINSTANCE__* GetResourceInstance(CAtlBaseModule* h)
	{
		return *(HINSTANCE__**)((byte*)h + 4);
	}

	/// <summary>
	/// String resources are grouped 16 to a block, and the block number is (id &gt;&gt; 4) + 1: ids
	/// 0 to 15 are in block 1, and id 37 is in block 3. Returns null when the block is not found.
	/// </summary>
	unsafe internal static ATLSTRINGRESOURCEIMAGE* GetStringResourceImage(HINSTANCE__* hInstance, uint id)
	{
		// The name and the type are small integers passed as pointer values, not pointers to text.
		HRSRC__* resource = FindResourceW(hInstance, (char*)(ushort)((id >> 4) + 1), (char*)6);
		if (resource == null)
		{
			return null;
		}
		// The full id, not just the block number, is passed on to load the image.
		return LoadStringResourceImage(hInstance, resource, id);
	}

	/// <summary>
	/// Same lookup restricted to wLanguage; FindResourceExW takes the type argument before the
	/// name.
	/// </summary>
	unsafe internal static ATLSTRINGRESOURCEIMAGE* GetStringResourceImage(HINSTANCE__* hInstance, uint id, ushort wLanguage)
	{
		HRSRC__* resource = FindResourceExW(hInstance, (char*)6, (char*)(ushort)((id >> 4) + 1), wLanguage);
		if (resource == null)
		{
			return null;
		}
		return LoadStringResourceImage(hInstance, resource, id);
	}

	/// <summary>
	/// Stores the duplicate in h before it checks for failure, so h holds the null copy when the
	/// throw happens.
	/// </summary>
	unsafe internal static CComBSTR* CopyBstr(CComBSTR* h, CComBSTR* src)
	{
		char* copy = DuplicateBstr(src);
		*(int*)h = (int)copy;
		// A null source gives a null copy without error. Only a non-null source whose copy comes
		// back null throws, with the same HRESULT that ThrowOutOfMemory uses.
		if (*(int*)src != 0 && copy == null)
		{
			AtlThrow(-2147024882);
		}
		return h;
	}

	/// <summary>
	/// Returns null for a null BSTR. Otherwise it allocates a new BSTR of exactly the source's byte
	/// length and copies those bytes.
	/// </summary>
	unsafe internal static char* DuplicateBstr(CComBSTR* h)
	{
		uint bstr = (uint)(*(int*)h);
		if (bstr == 0)
		{
			return null;
		}
		if (bstr != 0)
		{
			return SysAllocStringByteLen((sbyte*)(*(int*)h), SysStringByteLen((char*)bstr));
		}
		return SysAllocStringByteLen(null, 0u);
	}

	/// <summary>
	/// True only for a null BSTR pointer; a non-null BSTR of length zero is not empty here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsBstrEmpty(CComBSTR* h)
	{
		return *(int*)h == 0;
	}

	/// <summary>
	/// Zeroes the 16-bit type tag before VariantCopy, so the copy starts from an empty destination
	/// rather than from whatever bytes h held.
	/// </summary>
	unsafe internal static CComVariant* CopyVariant(CComVariant* h, CComVariant* varSrc)
	{
		*(short*)h = 0;
		int hr = VariantCopy((tagVARIANT*)h, (tagVARIANT*)varSrc);
		// On failure the destination gets type tag 10 and the failing HRESULT at offset 8 before
		// AtlThrow, so the variant still records the error if the exception is caught.
		if (hr < 0)
		{
			*(short*)h = 10;
			*(int*)((byte*)h + 8) = hr;
			AtlThrow(hr);
		}
		return h;
	}

	/// <summary>
	/// Returns VariantCopy's HRESULT without touching the type tag or throwing, unlike CopyVariant
	/// and InternalCopyVariant.
	/// </summary>
	unsafe internal static int VariantCopyFrom(CComVariant* h, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)h, pSrc);
	}

	/// <summary>
	/// Unlike CopyVariant, does not zero the type tag first, so VariantCopy works on whatever h
	/// already holds.
	/// </summary>
	internal unsafe static void InternalCopyVariant(CComVariant* h, tagVARIANT* pSrc)
	{
		int hr = VariantCopy((tagVARIANT*)h, pSrc);
		if (hr < 0)
		{
			*(short*)h = 10;
			*(int*)((byte*)h + 8) = hr;
			AtlThrow(hr);
		}
	}

	/// <summary>
	/// Moves ownership of the handle from h to n. The source is read, then zeroed, then the
	/// destination is written, so calling it with n equal to h keeps the handle.
	/// </summary>
	unsafe internal static CHandle* MoveHandle(CHandle* n, CHandle* h)
	{
		void* handle = *(void**)h;
		*(int*)h = 0;
		*(int*)n = (int)handle;
		return n;
	}

	/// <summary>
	/// Stores h as the owned handle in the first field of n.
	/// </summary>
	internal unsafe static void AttachHandle(CHandle* n, void* h)
	{
		*(int*)n = (int)h;
	}

	/// <summary>
	/// Returns the stored handle and zeroes the field, so the caller becomes its only owner.
	/// </summary>
	internal unsafe static void* DetachHandle(CHandle* h)
	{
		void* result = *(void**)h;
		*(int*)h = 0;
		return result;
	}

	unsafe internal static CAtlReleaseManagedClassFactories* InitReleaseFactories(CAtlReleaseManagedClassFactories* h)
	{
		return h;
	}

	/// <summary>
	/// Adds TermAtlComModule to the managed exit list through _atexit_m.
	/// </summary>
	internal unsafe static void RegisterReleaseFactories()
	{
		_atexit_m(&TermAtlComModule);
	}

	/// <summary>
	/// The key object has three fields: the key handle at 0, the WOW64 access flags at 4 and the
	/// transaction manager pointer at 8. All three are read before the source is cleared, so moving
	/// a key onto itself keeps its values.
	/// </summary>
	unsafe internal static CRegKey* MoveRegKey(CRegKey* h, CRegKey* key)
	{
		HKEY__* hKey = *(HKEY__**)key;
		uint samWOW64 = (uint)(*(int*)((byte*)key + 4));
		CAtlTransactionManager* pTM = (CAtlTransactionManager*)(*(int*)((byte*)key + 8));
		*(int*)key = 0;
		*(int*)((byte*)key + 4) = 0;
		*(int*)((byte*)key + 8) = 0;
		*(int*)h = (int)hKey;
		*(int*)((byte*)h + 4) = (int)samWOW64;
		*(int*)((byte*)h + 8) = (int)pTM;
		return h;
	}

	/// <summary>
	/// Returns the key handle and clears all three fields, so the caller owns the handle from then
	/// on.
	/// </summary>
	unsafe internal static HKEY__* DetachRegKey(CRegKey* h)
	{
		HKEY__* result = *(HKEY__**)h;
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return result;
	}

	/// <summary>
	/// Stores hKey and clears the WOW64 flags and the transaction manager pointer, so the attached
	/// key has neither.
	/// </summary>
	internal unsafe static void AttachRegKey(CRegKey* h, HKEY__* hKey)
	{
		*(int*)h = (int)hKey;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
	}

	/// <summary>
	/// The structure's first int must be 44. A null pointer and a wrong first int both return the
	/// same error HRESULT before anything is written.
	/// </summary>
	internal unsafe static int InitWinModule(_ATL_WIN_MODULE70* pWinModule)
	{
		if (pWinModule == null)
		{
			return -2147024809;
		}
		else if (*(int*)pWinModule != 44)
		{
			return -2147024809;
		}
		else
		{
			*(int*)((byte*)pWinModule + 28) = 0;
			// Zeroes the int at offset 28, then initializes the critical section embedded at
			// offset 4 and returns that HRESULT.
			return InitCriticalSection((CComCriticalSection*)((byte*)pWinModule + 4));
		}
	}

	/// <summary>
	/// The heap handle is the pointer at offset 4 of CWin32Heap. This method and HeapRelease and
	/// HeapGetSize all pass flags 0.
	/// </summary>
	unsafe internal static void* HeapAllocate(CWin32Heap* h, uint nBytes)
	{
		return HeapAlloc(*(void**)((byte*)h + 4), 0u, nBytes);
	}

	/// <summary>
	/// A null pointer is ignored, so releasing nothing never reaches HeapFree.
	/// </summary>
	internal unsafe static void HeapRelease(CWin32Heap* h, void* p)
	{
		if (p != null)
		{
			HeapFree(*(void**)((byte*)h + 4), 0u, p);
		}
	}

	internal unsafe static uint HeapGetSize(CWin32Heap* h, void* p)
	{
		return HeapSize(*(void**)((byte*)h + 4), 0u, p);
	}

	/// <summary>
	/// The characters start 16 bytes after the CStringData header; GetStringData and
	/// AttachStringData use the same 16-byte distance.
	/// </summary>
	internal unsafe static void* GetStringDataBuffer(CStringData* h)
	{
		return (byte*)h + 16;
	}

	/// <summary>
	/// A negative reference count at offset 12 marks the buffer as locked.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsStringLocked(CStringData* h)
	{
		return *(int*)((byte*)h + 12) < 0;
	}

	/// <summary>
	/// A reference count above 1 means more than one string uses this buffer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsStringShared(CStringData* h)
	{
		return *(int*)((byte*)h + 12) > 1;
	}

	/// <summary>
	/// The reference count is set to 2, so IsStringShared is true and PrepareWrite computes 1 - 2
	/// &lt; 0, which always sends a write to ForkString; the shared empty string is never changed
	/// in place. Both length fields are 0, and the two 16-bit zeros at offset 16 form an empty,
	/// terminated buffer. The manager field at 0 is filled in later by SetNilStringManager.
	/// </summary>
	unsafe internal static CNilStringData* InitNilStringData(CNilStringData* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 12) = 2;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		*(short*)((byte*)h + 16) = 0;
		*(short*)((byte*)h + 18) = 0;
		return h;
	}

	/// <summary>
	/// Stores the manager pointer in the first field.
	/// </summary>
	internal unsafe static void SetNilStringManager(CNilStringData* h, IAtlStringMgr* pMgr)
	{
		*(int*)h = (int)pMgr;
	}

	/// <summary>
	/// Returns the manager object itself viewed as its interface.
	/// </summary>
	internal unsafe static IAtlStringMgr* GetStringManager(CAtlStringMgr* h)
	{
		return (IAtlStringMgr*)h;
	}

	internal static void NoOp()
	{
	}

	internal unsafe static void DestroyStringManager(CAtlStringMgr* h)
	{
	}

	/// <summary>
	/// Calls GetStringManagerInstance only for its effect during static initialization, so the
	/// shared manager exists before any CString uses it.
	/// </summary>
	unsafe internal static CAtlStringMgrStaticInitializer* InitStringMgrStaticInitializer(CAtlStringMgrStaticInitializer* h)
	{
		GetStringManagerInstance();
		return h;
	}

	internal unsafe static void EnsureStringManager()
	{
		GetStringManagerInstance();
	}

	/// <summary>
	/// Frees the GCHandle held at offset 4; after this the wrapper no longer keeps its DbConnect
	/// alive.
	/// </summary>
	internal unsafe static void DestroyConnectWrapper(ConnectWrapper* h)
	{
		FreeConnect((DbConnectHandle*)((byte*)h + 4));
	}

	/// <summary>
	/// Retargets h's existing handle to the DbConnect behind _Right, so both wrappers reach the
	/// same object while each keeps its own handle. h's handle must already have been allocated.
	/// </summary>
	unsafe internal static ConnectWrapper* AssignConnectWrapper(ConnectWrapper* h, ConnectWrapper* _Right)
	{
		IntPtr value = new IntPtr(*(int*)((byte*)h + 4));
		GCHandle handle = (GCHandle)value;
		handle.Target = PeekConnect((DbConnectHandle*)((byte*)_Right + 4));
		return h;
	}

	/// <summary>
	/// Does the same as AssignConnectWrapper: no new handle is made, and h's handle must already
	/// exist, for example from AllocConnect.
	/// </summary>
	unsafe internal static ConnectWrapper* CopyConnectWrapper(ConnectWrapper* h, ConnectWrapper* _Right)
	{
		IntPtr value = new IntPtr(*(int*)((byte*)h + 4));
		GCHandle handle = (GCHandle)value;
		handle.Target = PeekConnect((DbConnectHandle*)((byte*)_Right + 4));
		return h;
	}

	/// <summary>
	/// Forwards to the DbConnect behind the handle at offset 4.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool Test(ConnectWrapper* h)
	{
		return GetConnect((DbConnectHandle*)((byte*)h + 4)).Test();
	}

	/// <summary>
	/// The result of BulkExample is cast to int before it is returned.
	/// </summary>
	internal unsafe static int BulkExample(ConnectWrapper* h, int iterations)
	{
		return (int)GetConnect((DbConnectHandle*)((byte*)h + 4)).BulkExample(iterations);
	}

	/// <summary>
	/// Always destroys the row, but frees its 60 bytes only when bit 0 of flags is set. The pointer
	/// is returned either way, so with bit 0 set it points to freed memory.
	/// </summary>
	internal unsafe static void* DeleteSqlRow(SqlRow* h, uint flags)
	{
		DestroySqlRow(h);
		if ((flags & 1) != 0)
		{
			delete(h, 60u);
		}
		return h;
	}

	/// <summary>
	/// Needs a current row, which StartNewRow provides. Without one it sets the connection's
	/// Message and returns false without writing anything.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool AddData(ConnectWrapper* h, sbyte* fieldName, double data)
	{
		if (GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur == null)
		{
			GetConnect((DbConnectHandle*)((byte*)h + 4)).Message = "Current Row is null; cannot add data. Did you forget to StartNewRow()?";
			return false;
		}
		// The column name comes from a zero-terminated byte string. The DataRow indexer throws if
		// the row's table has no such column, and that exception is not caught here, unlike in
		// AddRow.
		string columnName = new string(fieldName);
		GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur[columnName] = data;
		return true;
	}

	/// <summary>
	/// int overload; it follows the same steps as the double version.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool AddData(ConnectWrapper* h, sbyte* fieldName, int data)
	{
		if (GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur == null)
		{
			GetConnect((DbConnectHandle*)((byte*)h + 4)).Message = "Current Row is null; cannot add data. Did you forget to StartNewRow()?";
			return false;
		}
		string columnName = new string(fieldName);
		GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur[columnName] = data;
		return true;
	}

	/// <summary>
	/// Despite its name, this stores an int value, exactly like the int overload of AddData.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool AddDataLong(ConnectWrapper* h, sbyte* fieldName, int data)
	{
		if (GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur == null)
		{
			GetConnect((DbConnectHandle*)((byte*)h + 4)).Message = "Current Row is null; cannot add data. Did you forget to StartNewRow()?";
			return false;
		}
		string columnName = new string(fieldName);
		GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur[columnName] = data;
		return true;
	}

	/// <summary>
	/// Both the field name and the value are converted from zero-terminated byte strings before the
	/// value is stored.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool AddData(ConnectWrapper* h, sbyte* fieldName, sbyte* data)
	{
		if (GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur == null)
		{
			GetConnect((DbConnectHandle*)((byte*)h + 4)).Message = "Current Row is null; cannot add data. Did you forget to StartNewRow()?";
			return false;
		}
		string columnName = new string(fieldName);
		GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur[columnName] = new string(data);
		return true;
	}

	/// <summary>
	/// Returns false only when Rows.Add throws; the exception's message is then left in the
	/// connection's Message.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool AddRow(ConnectWrapper* h)
	{
		// With no current table, nothing is added and the call still returns true.
		if (GetConnect((DbConnectHandle*)((byte*)h + 4)).DataTableCur != null)
		{
			try
			{
				// Rows.Add throws for a null row or for a row that already belongs to a table. The
				// catch turns any exception into Message and false, and DataRowCur then stays set.
				GetConnect((DbConnectHandle*)((byte*)h + 4)).DataTableCur.Rows.Add(GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur);
				// Clearing the current row means the next AddData fails until a new row is
				// started.
				GetConnect((DbConnectHandle*)((byte*)h + 4)).DataRowCur = null;
			}
			catch (Exception ex)
			{
				GetConnect((DbConnectHandle*)((byte*)h + 4)).Message = ex.Message;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Frees the 4-byte interface instance without calling any destructor.
	/// </summary>
	internal unsafe static void DeleteInstance(IConnectWrapper* instance)
	{
		delete(instance, 4u);
	}

	/// <summary>
	/// The count at offset 48 is tested with &lt;= 0, so a negative count also counts as empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsRowEmpty(SqlRow* h)
	{
		return *(int*)((byte*)h + 48) <= 0;
	}

	/// <summary>
	/// Allocates a new 60-byte row, initializes it, then copies h's three string vectors, its
	/// numeric vector and its remaining fields into it. String copies share buffers by reference
	/// count rather than duplicating characters.
	/// </summary>
	unsafe internal static SqlRow* CloneRow(SqlRow* h)
	{
		SqlRow* block = (SqlRow*)@new(60u);
		bool constructed = false;
		SqlRow* result;
		try
		{
			// The finally block frees the block only if InitSqlRow throws. Null from @new gives a null
			// result.
			if (block != null)
			{
				result = InitSqlRow(block);
				constructed = true;
			}
			else
			{
				result = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete(block, 60u);
			}
		}
		int num = 0;
		// Each of the four vectors is copied using the element count at offset 48, so every vector
		// in h must hold at least that many elements.
		if (0 < *(int*)((byte*)h + 48))
		{
			do
			{
				// Element i of the first string vector is found at i × 4 bytes past that vector's
				// first pointer.
				StringEmplaceBack((StringVector*)result, (CString*)(num * 4 + *(int*)h));
				num = num + 1;
			}
			while (num < *(int*)((byte*)h + 48));
		}
		int num2 = 0;
		SqlRow* ptr2;
		if (0 < *(int*)((byte*)h + 48))
		{
			// The second string vector starts at offset 12 in both rows.
			SqlRow* val = (SqlRow*)((byte*)h + 12);
			ptr2 = (SqlRow*)((byte*)result + 12);
			do
			{
				StringEmplaceBack((StringVector*)ptr2, (CString*)(num2 * 4 + *(int*)val));
				num2 = num2 + 1;
			}
			while (num2 < *(int*)((byte*)h + 48));
		}
		int num3 = 0;
		if (0 < *(int*)((byte*)h + 48))
		{
			// The third string vector is at offset 24.
			ptr2 = (SqlRow*)((byte*)h + 24);
			SqlRow* ptr3 = (SqlRow*)((byte*)result + 24);
			do
			{
				StringEmplaceBack((StringVector*)ptr3, (CString*)(num3 * 4 + *(int*)ptr2));
				num3 = num3 + 1;
			}
			while (num3 < *(int*)((byte*)h + 48));
		}
		int num4 = 0;
		if (0 < *(int*)((byte*)h + 48))
		{
			// The numeric vector is at offset 36; its elements are 8 bytes apart.
			ptr2 = (SqlRow*)((byte*)h + 36);
			SqlRow* ptr4 = (SqlRow*)((byte*)result + 36);
			do
			{
				NumericEmplaceBack((NumericVector*)ptr4, (NUMERICDATA*)(num4 * 8 + *(int*)ptr2));
				num4 = num4 + 1;
			}
			while (num4 < *(int*)((byte*)h + 48));
		}
		*(int*)((byte*)result + 48) = *(int*)((byte*)h + 48);
		*(int*)((byte*)result + 56) = *(int*)((byte*)h + 56);
		// The ints at offsets 48 and 56 are copied directly, and the string at offset 52 goes
		// through AssignStringBase.
		AssignStringBase((CSimpleString*)((byte*)result + 52), (CSimpleString*)((byte*)h + 52));
		return result;
	}

	/// <summary>
	/// Two iterators are equal exactly when they point at the same element.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool ConstIteratorNotEquals(ParameterConstIterator* h, ParameterConstIterator* _Right)
	{
		return *(int*)h != *(int*)_Right;
	}

	/// <summary>
	/// Moves ahead by one 72-byte parameter element.
	/// </summary>
	unsafe internal static ParameterIterator* IteratorIncrement(ParameterIterator* h)
	{
		*(int*)h = *(int*)h + 72;
		return h;
	}

	internal unsafe static SimpleDbParameter* IteratorDereference(ParameterIterator* h)
	{
		return *(SimpleDbParameter**)h;
	}

	/// <summary>
	/// Element _Pos lies _Pos × 8 bytes past the first pointer, so position 3 is at byte 24. There
	/// is no bounds check, so _Pos must be below NumericSize.
	/// </summary>
	unsafe internal static NUMERICDATA* NumericAt(NumericVector* h, uint _Pos)
	{
		return (NUMERICDATA*)((int)(_Pos * 8) + *(int*)h);
	}

	/// <summary>
	/// Sets the last pointer back to the first; the elements are plain data, so nothing is
	/// destroyed and the capacity stays.
	/// </summary>
	unsafe internal static void NumericClear(NumericVector* h)
	{
		*(int*)((byte*)h + 4) = *(int*)h;
	}

	internal unsafe static void NumericPushBack(NumericVector* h, NUMERICDATA* _Val)
	{
		NumericEmplaceBack(h, _Val);
	}

	unsafe internal static void NumericDestroy(NumericVector* h)
	{
		NumericTidy(h);
	}

	/// <summary>
	/// A vector with all three pointers null has size 0 and capacity 0.
	/// </summary>
	unsafe internal static NumericVector* NumericInit(NumericVector* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	/// <summary>
	/// Elements are 4 bytes apart, so position 2 is at byte 8; the position is not checked.
	/// </summary>
	unsafe internal static CString* StringAt(StringVector* h, uint _Pos)
	{
		return (CString*)((int)(_Pos * 4) + *(int*)h);
	}

	/// <summary>
	/// Destroys every element from first to last, then sets last back to first. The capacity stays,
	/// so later additions reuse the same storage.
	/// </summary>
	unsafe internal static void StringClear(StringVector* h)
	{
		CString* last = *(CString**)((byte*)h + 4);
		CString* first = *(CString**)h;
		if (first != last)
		{
			do
			{
				DestroyStringBase((CSimpleString*)first);
				first = (CString*)((byte*)first + 4);
			}
			while (first != last);
		}
		*(int*)((byte*)h + 4) = *(int*)h;
	}

	internal unsafe static void StringPushBack(StringVector* h, CString* _Val)
	{
		StringEmplaceBack(h, _Val);
	}

	/// <summary>
	/// Appends n at the end, growing the storage when it is full.
	/// </summary>
	unsafe internal static void StringEmplaceBack(StringVector* h, CString* n)
	{
		// The current end pointer is also the insertion point passed to the reallocating path.
		uint last = (uint)(*(int*)((byte*)h + 4));
		// Emplaces in place while end (offset 4) has not reached capacity (offset 8). Otherwise
		// StringEmplaceReallocate reallocates.
		if (*(int*)((byte*)h + 8) != last)
		{
			StringEmplaceBackInPlace(h, n);
		}
		else
		{
			StringEmplaceReallocate(h, last, n);
		}
	}

	/// <summary>
	/// Requires spare capacity. It writes the shared copy into the slot at the current end, then
	/// moves the end pointer on by one 4-byte element.
	/// </summary>
	internal unsafe static void StringEmplaceBackInPlace(StringVector* h, CString* n)
	{
		CString* slot = *(CString**)((byte*)h + 4);
		// A copy shares the buffer: CloneStringData takes a reference on the string data 16 bytes before the
		// characters.
		CStringData* data = CloneStringData((CStringData*)(*(int*)n - 16));
		*(int*)slot = (int)((byte*)data + 16);
		*(int*)((byte*)h + 4) = *(int*)((byte*)h + 4) + 4;
	}

	unsafe internal static void StringVectorDestroy(StringVector* h)
	{
		StringVectorTidy(h);
	}

	/// <summary>
	/// Nulls the first, last and end-of-storage pointers, which gives an empty vector with no
	/// storage.
	/// </summary>
	unsafe internal static StringVector* StringVectorInit(StringVector* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	/// <summary>
	/// The int at h is a GCHandle value, and its target is returned as DbConnect. A null target
	/// returns null, and after FreeConnect has zeroed the int, converting it back to a GCHandle
	/// throws.
	/// </summary>
	[SecuritySafeCritical]
	unsafe internal static DbConnect GetConnect(DbConnectHandle* h)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		return (DbConnect)handle.Target;
	}

	/// <summary>
	/// Points h's existing handle at r's object without allocating a new handle.
	/// </summary>
	unsafe internal static DbConnectHandle* SetConnect(DbConnectHandle* h, DbConnectHandle* r)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		handle.Target = PeekConnect(r);
		return h;
	}

	/// <summary>
	/// Replaces the object that h's handle keeps alive with t.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	unsafe internal static DbConnectHandle* SetConnect(DbConnectHandle* h, DbConnect t)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		handle.Target = t;
		return h;
	}

	/// <summary>
	/// Frees the handle, then zeroes the stored value so the wrapper no longer holds a handle value
	/// that has been freed.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	unsafe internal static void FreeConnect(DbConnectHandle* h)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		handle.Free();
		*(int*)h = 0;
	}

	/// <summary>
	/// Allocates a second, independent handle to r's target, so freeing either handle leaves the
	/// other one valid.
	/// </summary>
	unsafe internal static DbConnectHandle* AllocConnect(DbConnectHandle* h, DbConnectHandle* r)
	{
		IntPtr value = new IntPtr(*(int*)r);
		GCHandle handle = (GCHandle)value;
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(handle.Target);
		*(int*)h = (int)intPtr.ToPointer();
		return h;
	}

	/// <summary>
	/// Starts with a handle whose target is null; SetConnect supplies the object later.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	unsafe internal static DbConnectHandle* AllocConnect(DbConnectHandle* h)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)h = (int)intPtr.ToPointer();
		return h;
	}

	/// <summary>
	/// A null psz throws through AtlThrow before any comparison. Otherwise it returns _mbscmp's
	/// sign-style result: less than, equal to or greater than zero.
	/// </summary>
	internal unsafe static int CompareString(CString* h, sbyte* psz)
	{
		if (psz == null)
		{
			AtlThrow(-2147467259);
		}
		return _mbscmp(*(byte**)h, (byte*)psz);
	}

	/// <summary>
	/// The length is measured by scanning for the zero byte; a null source gives length 0, which is
	/// passed to SetString together with the null pointer.
	/// </summary>
	unsafe internal static CString* AssignString(CString* h, sbyte* pszSrc)
	{
		int length;
		if (pszSrc != null)
		{
			sbyte* end = pszSrc;
			if (*pszSrc != 0)
			{
				do
				{
					++end;
				}
				while (*end != 0);
			}
			length = (int)(end - pszSrc);
		}
		else
		{
			length = 0;
		}
		SetString((CSimpleString*)h, pszSrc, length);
		return h;
	}

	unsafe internal static CString* AssignString(CString* h, CString* strSrc)
	{
		AssignStringBase((CSimpleString*)h, (CSimpleString*)strSrc);
		return h;
	}

	internal unsafe static void DestroyString(CString* h)
	{
		DestroyStringBase((CSimpleString*)h);
	}

	/// <summary>
	/// Every CString initialized here uses the single manager from GetStringManagerInstance.
	/// </summary>
	unsafe internal static CString* InitString(CString* h)
	{
		IAtlStringMgr* pMgr = GetStringManagerInstance();
		InitStringBase((CSimpleString*)h, pMgr);
		return h;
	}

	/// <summary>
	/// A CSimpleString's only field is the pointer to its characters.
	/// </summary>
	unsafe internal static sbyte* GetStringPointer(CSimpleString* h)
	{
		return *(sbyte**)h;
	}

	unsafe internal static sbyte* GetConstStringPointer(CSimpleString* h)
	{
		return *(sbyte**)h;
	}

	/// <summary>
	/// Elements are 2 bytes wide, and valid indexes are 0 up to but not including the length at
	/// offset 4. With length 5, index 5 or -1 raises the structured exception.
	/// </summary>
	unsafe internal static ushort* GetWideCharAt(TempBuffer* h, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)h + 4))
		{
			return (ushort*)(nIndex * 2 + *(int*)h);
		}
		RaiseError(3221225612u, 1u);
		return null;
	}

	/// <summary>
	/// Frees the buffer only when its pointer is set, then zeroes the fields at 4 and 8. A second
	/// call finds a zero pointer and frees nothing.
	/// </summary>
	unsafe internal static void FreeTempBuffer(TempBuffer* h)
	{
		uint buffer = (uint)(*(int*)h);
		if (buffer != 0)
		{
			free((void*)buffer);
			*(int*)h = 0;
		}
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
	}

	unsafe internal static int GetTempBufferLength(TempBuffer* h)
	{
		return *(int*)((byte*)h + 4);
	}

	unsafe internal static TempBuffer* InitTempBuffer(TempBuffer* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	/// <summary>
	/// The end iterator takes the vector's last pointer at offset 4; ParameterBegin takes the first
	/// pointer at 0.
	/// </summary>
	unsafe internal static ParameterIterator* ParameterEnd(ParameterVector* h, ParameterIterator* n)
	{
		*(int*)n = *(int*)((byte*)h + 4);
		return n;
	}

	unsafe internal static ParameterIterator* ParameterBegin(ParameterVector* h, ParameterIterator* n)
	{
		*(int*)n = *(int*)h;
		return n;
	}

	unsafe internal static void ParameterVectorDestroy(ParameterVector* h)
	{
		ParameterVectorTidy(h);
	}

	/// <summary>
	/// Queue operations forward to the deque that the queue wraps.
	/// </summary>
	unsafe internal static void RowQueuePop(RowQueue* h)
	{
		DequePopFront((RowDeque*)h);
	}

	unsafe internal static SqlRow** RowQueueFront(RowQueue* h)
	{
		return DequeFront((RowDeque*)h);
	}

	/// <summary>
	/// The element count is at offset 16, the same field DequeSize reads.
	/// </summary>
	unsafe internal static uint RowQueueSize(RowQueue* h)
	{
		return (uint)(*(int*)((byte*)h + 16));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsRowQueueEmpty(RowQueue* h)
	{
		return *(int*)((byte*)h + 16) == 0;
	}

	/// <summary>
	/// The string layout keeps the length at offset 16 and the capacity at 20.
	/// </summary>
	unsafe internal static uint StdStringSize(StdString* h)
	{
		return (uint)(*(int*)((byte*)h + 16));
	}

	/// <summary>
	/// A capacity of 16 or more means the characters are on the heap, at the pointer in the first
	/// field. Otherwise they sit in the object's own 16-byte buffer; a fresh string, with capacity
	/// 15, uses that buffer.
	/// </summary>
	unsafe internal static sbyte* StdStringData(StdString* h)
	{
		sbyte* chars = (sbyte*)h;
		if (16u <= (uint)(*(int*)((byte*)h + 20)))
		{
			chars = *(sbyte**)h;
		}
		return chars;
	}

	/// <summary>
	/// _Ptr is read before any test, so it must not be null. Its length is found by scanning for
	/// the zero byte.
	/// </summary>
	unsafe internal static StdString* StdStringAppend(StdString* h, sbyte* _Ptr)
	{
		sbyte* end = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				++end;
			}
			while (*end != 0);
		}
		int length = (int)(end - _Ptr);
		return StdStringAppend(h, _Ptr, (uint)length);
	}

	/// <summary>
	/// _Right's characters are located by the same capacity rule, and its length comes from offset
	/// 16.
	/// </summary>
	unsafe internal static StdString* StdStringAppend(StdString* h, StdString* _Right)
	{
		sbyte* chars = (sbyte*)_Right;
		if (16u <= (uint)(*(int*)((byte*)_Right + 20)))
		{
			chars = *(sbyte**)_Right;
		}
		return StdStringAppend(h, chars, (uint)(*(int*)((byte*)_Right + 16)));
	}

	/// <summary>
	/// Measures _Ptr like StdStringAppend does, then replaces the contents instead of appending.
	/// </summary>
	unsafe internal static StdString* StdStringAssignOperator(StdString* h, sbyte* _Ptr)
	{
		sbyte* end = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				++end;
			}
			while (*end != 0);
		}
		int length = (int)(end - _Ptr);
		return StdStringAssign(h, _Ptr, (uint)length);
	}

	internal unsafe static void DestroyStringStorage(StdStringPair* h)
	{
	}

	internal unsafe static void DestroyStringStorage(StdStringBase* h)
	{
	}

	internal unsafe static void DestroyStringValue(StdStringVal* h)
	{
	}

	/// <summary>
	/// Equal exactly when both iterators hold the same element pointer.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool ConstIteratorEquals(ParameterConstIterator* h, ParameterConstIterator* _Right)
	{
		return *(int*)h == *(int*)_Right;
	}

	/// <summary>
	/// Moves ahead by one 72-byte parameter element.
	/// </summary>
	unsafe internal static ParameterConstIterator* ConstIteratorIncrement(ParameterConstIterator* h)
	{
		*(int*)h = *(int*)h + 72;
		return h;
	}

	internal unsafe static SimpleDbParameter* ConstIteratorDereference(ParameterConstIterator* h)
	{
		return *(SimpleDbParameter**)h;
	}

	/// <summary>
	/// Stores only the element pointer; the container argument is ignored.
	/// </summary>
	unsafe internal static ParameterIterator* InitIterator(ParameterIterator* h, SimpleDbParameter* _Parg, _Container_base0* _Pvector)
	{
		*(int*)h = (int)_Parg;
		return h;
	}

	/// <summary>
	/// The vector base fields are read at fixed offsets: first pointer at 0, last at 4 and end of
	/// storage at 8. The accessors below return the address of one of these fields.
	/// </summary>
	unsafe internal static SimpleDbParameter** ParameterLast(ParameterVectorBase* h)
	{
		return (SimpleDbParameter**)((byte*)h + 4);
	}

	unsafe internal static SimpleDbParameter** ParameterFirst(ParameterVectorBase* h)
	{
		return (SimpleDbParameter**)h;
	}

	unsafe internal static SimpleDbParameterAllocator* ParameterAllocator(ParameterVectorBase* h)
	{
		return (SimpleDbParameterAllocator*)h;
	}

	unsafe internal static NUMERICDATA** NumericLast(NumericVectorBase* h)
	{
		return (NUMERICDATA**)((byte*)h + 4);
	}

	unsafe internal static NUMERICDATA** NumericFirst(NumericVectorBase* h)
	{
		return (NUMERICDATA**)h;
	}

	unsafe internal static NumericDataAllocator* NumericAllocator(NumericVectorBase* h)
	{
		return (NumericDataAllocator*)h;
	}

	internal unsafe static void DestroyNumericVal(NumericVectorBase* h)
	{
	}

	/// <summary>
	/// Zeroes the three pointers, giving an empty numeric vector with no storage.
	/// </summary>
	unsafe internal static NumericVectorBase* InitNumericVal(NumericVectorBase* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal unsafe static void NumericOrphanRange(NumericVector* h, NUMERICDATA* A_0, NUMERICDATA* A_1)
	{
	}

	internal unsafe static void NumericDestroyRange(NumericVector* h, NUMERICDATA* _First, NUMERICDATA* _Last)
	{
	}

	/// <summary>
	/// True while the last pointer has not reached the end of storage, meaning one more element
	/// fits without reallocating.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool NumericHasCapacity(NumericVector* h)
	{
		return *(int*)((byte*)h + 8) != *(int*)((byte*)h + 4);
	}

	unsafe internal static CString** StringLast(StringVectorBase* h)
	{
		return (CString**)((byte*)h + 4);
	}

	unsafe internal static CString** StringFirst(StringVectorBase* h)
	{
		return (CString**)h;
	}

	unsafe internal static CStringAllocator* StringAllocator(StringVectorBase* h)
	{
		return (CStringAllocator*)h;
	}

	internal unsafe static void DestroyStringVectorVal(StringVectorBase* h)
	{
	}

	unsafe internal static StringVectorBase* InitStringVectorVal(StringVectorBase* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal unsafe static void StringOrphanRange(StringVector* h, CString* A_0, CString* A_1)
	{
	}

	/// <summary>
	/// Destroys every CString from _First up to but not including _Last, one 4-byte slot at a time;
	/// an empty range does nothing.
	/// </summary>
	internal unsafe static void StringDestroyRange(StringVector* h, CString* _First, CString* _Last)
	{
		CString* ptr = _First;
		if (_First != _Last)
		{
			do
			{
				DestroyStringBase((CSimpleString*)ptr);
				ptr = (CString*)((byte*)ptr + 4);
			}
			while (ptr != _Last);
		}
	}

	/// <summary>
	/// Same test as NumericHasCapacity, for the 4-byte string vector.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool StringHasCapacity(StringVector* h)
	{
		return *(int*)((byte*)h + 8) != *(int*)((byte*)h + 4);
	}

	/// <summary>
	/// Same lookup as GetConnect: returns the handle's target as DbConnect.
	/// </summary>
	[SecuritySafeCritical]
	unsafe internal static DbConnect PeekConnect(DbConnectHandle* h)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		return (DbConnect)handle.Target;
	}

	/// <summary>
	/// Treats pv as a string resource ID only when it is non-null and fits in the low 16 bits. For
	/// example, a pv of 101 loads string 101, while a real pointer value returns false and leaves h
	/// unchanged.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool LoadStringFromId(CString* h, void* pv)
	{
		bool result = false;
		if (pv != null && ((nint)pv & -65536) == 0)
		{
			ushort id = (ushort)(nint)pv;
			HINSTANCE__* instance = FindStringResourceInstance(id, 0);
			if (instance != null)
			{
				LoadStringResource(h, instance, id);
			}
			// Returns true even when no module holds the string, because pv was still an ID and
			// not a pointer.
			result = true;
		}
		return result;
	}

	unsafe internal static IAtlStringMgr* GetDefaultStringManager()
	{
		return GetStringManagerInstance();
	}

	/// <summary>
	/// Returns the sign-style result of _mbscmp; neither pointer is checked for null.
	/// </summary>
	unsafe internal static int CompareStrings(sbyte* pszA, sbyte* pszB)
	{
		return _mbscmp((byte*)pszA, (byte*)pszB);
	}

	/// <summary>
	/// A null source is passed on with length 0. Otherwise the length is the count of bytes before
	/// the zero byte.
	/// </summary>
	unsafe internal static CSimpleString* SetString(CSimpleString* h, sbyte* pszSrc)
	{
		int length;
		if (pszSrc != null)
		{
			sbyte* end = pszSrc;
			if (*pszSrc != 0)
			{
				do
				{
					++end;
				}
				while (*end != 0);
			}
			length = (int)(end - pszSrc);
		}
		else
		{
			length = 0;
		}
		SetString(h, pszSrc, length);
		return h;
	}

	/// <summary>
	/// Removes the front element by moving the start offset forward; the element itself is not
	/// destroyed.
	/// </summary>
	unsafe internal static void DequePopFront(RowDeque* h)
	{
		*(int*)((byte*)h + 16) = *(int*)((byte*)h + 16) + -1;
		// When the deque becomes empty, the start offset goes back to 0 instead of advancing.
		if (*(int*)((byte*)h + 16) == 0)
		{
			*(int*)((byte*)h + 12) = 0;
		}
		else
		{
			*(int*)((byte*)h + 12) = *(int*)((byte*)h + 12) + 1;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsDequeEmpty(RowDeque* h)
	{
		return *(int*)((byte*)h + 16) == 0;
	}

	unsafe internal static uint DequeSize(RowDeque* h)
	{
		return (uint)(*(int*)((byte*)h + 16));
	}

	internal unsafe static void DestroyStringBuffer(StdStringVal._Bxty* h)
	{
	}

	/// <summary>
	/// Same capacity test as StdStringData: 16 or more means the characters are on the heap.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool IsLargeString(StdStringVal* h)
	{
		return 16u <= (uint)(*(int*)((byte*)h + 20));
	}

	unsafe internal static sbyte* StdStringPointer(StdStringVal* h)
	{
		sbyte* chars = (sbyte*)h;
		if (16u <= (uint)(*(int*)((byte*)h + 20)))
		{
			chars = *(sbyte**)h;
		}
		return chars;
	}

	unsafe internal static sbyte* StdStringConstPointer(StdStringVal* h)
	{
		sbyte* chars = (sbyte*)h;
		if (16u <= (uint)(*(int*)((byte*)h + 20)))
		{
			chars = *(sbyte**)h;
		}
		return chars;
	}

	unsafe internal static CharAllocator* CopyCharAllocator(CharAllocator* h, CharAllocator* _Al)
	{
		return h;
	}

	unsafe internal static StdStringVal* GetStringValue(StdStringPair* h)
	{
		return (StdStringVal*)h;
	}

	unsafe internal static StdStringVal* GetStringValueConst(StdStringPair* h)
	{
		return (StdStringVal*)h;
	}

	unsafe internal static CharAllocator* GetCharAllocator(StdStringPair* h)
	{
		return (CharAllocator*)h;
	}

	unsafe internal static CharAllocator* GetCharAllocatorConst(StdStringPair* h)
	{
		return (CharAllocator*)h;
	}

	internal unsafe static void DestroyStringPair(StdStringPair* h)
	{
	}

	internal unsafe static void InitStringPair(StdStringPair* h, CharAllocator* _Al)
	{
	}

	/// <summary>
	/// Size 0, capacity 15 and a zero first byte make an empty string in the inline buffer, which
	/// holds up to 15 characters plus the terminator.
	/// </summary>
	internal unsafe static void StdStringTidyInit(StdString* h)
	{
		*(int*)((byte*)h + 16) = 0;
		*(int*)((byte*)h + 20) = 15;
		*(sbyte*)h = 0;
	}

	/// <summary>
	/// The maximum string size is fixed at int.MaxValue.
	/// </summary>
	internal unsafe static uint StdStringMaxSize(StdString* h)
	{
		return 2147483647u;
	}

	/// <summary>
	/// Returns whichever pointer refers to the larger value, and _Left when the values are equal: 7
	/// and 7 give _Left.
	/// </summary>
	internal unsafe static uint* MaxOf(uint* _Left, uint* _Right)
	{
		uint* result;
		if (*_Left >= *_Right)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	/// <summary>
	/// Same length scan as StdStringAssignOperator; _Ptr must not be null.
	/// </summary>
	internal unsafe static StdString* StdStringAssign(StdString* h, sbyte* _Ptr)
	{
		sbyte* end = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				++end;
			}
			while (*end != 0);
		}
		int length = (int)(end - _Ptr);
		return StdStringAssign(h, _Ptr, (uint)length);
	}

	unsafe internal static sbyte* AllocateChars(CharAllocator* h, uint _Count)
	{
		if (_Count >= 4096)
		{
			return (sbyte*)AllocateAligned(_Count);
		}
		if (_Count != 0)
		{
			return (sbyte*)@new(_Count);
		}
		return null;
	}

	internal unsafe static void DestroyDequeIterator(RowDequeIterator* h)
	{
	}

	internal unsafe static void DestroyDequeIteratorBase(RowDequeConstIterator* h)
	{
	}

	unsafe internal static SimpleDbParameterAllocator* ParameterAllocatorOf(ParameterVectorPair* h)
	{
		return (SimpleDbParameterAllocator*)h;
	}

	internal unsafe static void CopyConstIterator(ParameterConstIterator* h, ParameterConstIterator* _Right)
	{
	}

	unsafe internal static ParameterConstIterator* InitConstIterator(ParameterConstIterator* h, SimpleDbParameter* _Parg, _Container_base0* _Pvector)
	{
		*(int*)h = (int)_Parg;
		return h;
	}

	unsafe internal static SimpleDbParameter** ParameterEndOfStorage(ParameterVectorBase* h)
	{
		return (SimpleDbParameter**)((byte*)h + 8);
	}

	unsafe internal static SimpleDbParameterElementAllocator* ParameterElementAllocator(ParameterVectorBase* h)
	{
		return (SimpleDbParameterElementAllocator*)h;
	}

	internal unsafe static void DestroyParameterVal(ParameterVectorBase* h)
	{
	}

	unsafe internal static SqlRow** DequeIteratorDereference(RowDequeIterator* h)
	{
		return DequeConstIteratorDereference((RowDequeConstIterator*)h);
	}

	/// <summary>
	/// Deque layout: map pointer at offset 4, map size at 8, start offset at 12 and element count
	/// at 16.
	/// </summary>
	unsafe internal static uint* DequeSizeRef(RowDequeBase* h)
	{
		return (uint*)((byte*)h + 16);
	}

	unsafe internal static uint* DequeSizeRefConst(RowDequeBase* h)
	{
		return (uint*)((byte*)h + 16);
	}

	unsafe internal static uint* DequeOffsetRef(RowDequeBase* h)
	{
		return (uint*)((byte*)h + 12);
	}

	unsafe internal static SqlRow**** DequeMapRef(RowDequeBase* h)
	{
		return (SqlRow****)((byte*)h + 4);
	}

	unsafe internal static RowPointerAllocator* DequeAllocator(RowDequeBase* h)
	{
		return (RowPointerAllocator*)h;
	}

	/// <summary>
	/// Each block holds 4 row pointers, so the block index is (_Off &gt;&gt; 2) masked by map size
	/// minus one. With a map of 8, offset 37 gives 9 &amp; 7 = 1. The mask works only when the map
	/// size is a power of two.
	/// </summary>
	unsafe internal static uint DequeBlock(RowDequeBase* h, uint _Off)
	{
		return (uint)(*(int*)((byte*)h + 8) - 1) & (_Off >> 2);
	}

	unsafe internal static NumericDataAllocator* NumericAllocatorOf(NumericVectorPair* h)
	{
		return (NumericDataAllocator*)h;
	}

	unsafe internal static NUMERICDATA** NumericEndOfStorage(NumericVectorBase* h)
	{
		return (NUMERICDATA**)((byte*)h + 8);
	}

	unsafe internal static NUMERICDATA** NumericEndOfStorageConst(NumericVectorBase* h)
	{
		return (NUMERICDATA**)((byte*)h + 8);
	}

	unsafe internal static NUMERICDATA** NumericLastConst(NumericVectorBase* h)
	{
		return (NUMERICDATA**)((byte*)h + 4);
	}

	unsafe internal static NumericVectorVal* NumericVal(NumericVectorBase* h)
	{
		return (NumericVectorVal*)h;
	}

	/// <summary>
	/// The byte span from first to end of storage divided by 8: 96 bytes give a capacity of 12.
	/// </summary>
	unsafe internal static uint NumericCapacity(NumericVector* h)
	{
		return (uint)(*(int*)((byte*)h + 8) - *(int*)h) >> 3;
	}

	unsafe internal static CStringAllocator* StringAllocatorOf(StringVectorPair* h)
	{
		return (CStringAllocator*)h;
	}

	unsafe internal static CString** StringEndOfStorage(StringVectorBase* h)
	{
		return (CString**)((byte*)h + 8);
	}

	unsafe internal static CString** StringEndOfStorageConst(StringVectorBase* h)
	{
		return (CString**)((byte*)h + 8);
	}

	unsafe internal static CString** StringLastConst(StringVectorBase* h)
	{
		return (CString**)((byte*)h + 4);
	}

	unsafe internal static StringVectorVal* StringVal(StringVectorBase* h)
	{
		return (StringVectorVal*)h;
	}

	/// <summary>
	/// The same calculation for 4-byte CString slots: 96 bytes give a capacity of 24.
	/// </summary>
	unsafe internal static uint StringCapacity(StringVector* h)
	{
		return (uint)(*(int*)((byte*)h + 8) - *(int*)h) >> 2;
	}

	/// <summary>
	/// Returns 0 when no module holds nID. Otherwise it loads the string from the module that was
	/// found.
	/// </summary>
	unsafe internal static int LoadStringResource(CString* h, uint nID)
	{
		HINSTANCE__* instance = FindStringResourceInstance(nID, 0);
		if (instance == null)
		{
			return 0;
		}
		return LoadStringResource(h, instance, nID);
	}

	/// <summary>
	/// The header lies 16 bytes before the character pointer, which is the inverse of
	/// AttachStringData.
	/// </summary>
	unsafe internal static CStringData* GetStringData(CSimpleString* h)
	{
		return (CStringData*)(*(sbyte**)h - 16);
	}

	/// <summary>
	/// Points the string at pData's characters without touching any reference count.
	/// </summary>
	unsafe internal static void AttachStringData(CSimpleString* h, CStringData* pData)
	{
		*(int*)h = (int)((byte*)pData + 16);
	}

	/// <summary>
	/// Same as SetString, but returns nothing.
	/// </summary>
	unsafe internal static void SetStringChars(CSimpleString* h, sbyte* pszSrc)
	{
		int length;
		if (pszSrc != null)
		{
			sbyte* end = pszSrc;
			if (*pszSrc != 0)
			{
				do
				{
					++end;
				}
				while (*end != 0);
			}
			length = (int)(end - pszSrc);
		}
		else
		{
			length = 0;
		}
		SetString(h, pszSrc, length);
	}

	/// <summary>
	/// Destroys each 72-byte parameter from _First up to but not including _Last.
	/// </summary>
	internal unsafe static void ParameterDestroyRange(ParameterVector* h, SimpleDbParameter* _First, SimpleDbParameter* _Last)
	{
		SimpleDbParameter* parameter = _First;
		if (_First != _Last)
		{
			do
			{
				DestroyParameter(parameter);
				parameter = (SimpleDbParameter*)((byte*)parameter + 72);
			}
			while (parameter != _Last);
		}
	}

	/// <summary>
	/// The byte span divided by 72: 144 bytes give a capacity of 2.
	/// </summary>
	unsafe internal static uint ParameterCapacity(ParameterVector* h)
	{
		return (uint)((*(int*)((byte*)h + 8) - *(int*)h) / 72);
	}

	unsafe internal static StdStringVal* GetStringValue(StdStringBase* h)
	{
		return (StdStringVal*)h;
	}

	unsafe internal static StdStringVal* GetStringValueConst(StdStringBase* h)
	{
		return (StdStringVal*)h;
	}

	unsafe internal static CharAllocator* GetCharAllocator(StdStringBase* h)
	{
		return (CharAllocator*)h;
	}

	unsafe internal static CharAllocator* GetCharAllocatorConst(StdStringBase* h)
	{
		return (CharAllocator*)h;
	}

	internal unsafe static uint AllocatorMaxSize(CharAllocator* A_0)
	{
		return uint.MaxValue;
	}

	unsafe internal static SimpleDbParameterElementAllocator* ParameterElementAllocatorOf(ParameterVectorPair* h)
	{
		return (SimpleDbParameterElementAllocator*)h;
	}

	unsafe internal static SimpleDbParameter** ParameterEndOfStorageConst(ParameterVectorBase* h)
	{
		return (SimpleDbParameter**)((byte*)h + 8);
	}

	unsafe internal static SimpleDbParameter** ParameterFirstConst(ParameterVectorBase* h)
	{
		return (SimpleDbParameter**)h;
	}

	unsafe internal static RowPointerAllocator* DequeAllocatorOf(RowDequePair* h)
	{
		return (RowPointerAllocator*)h;
	}

	/// <summary>
	/// Same block calculation as DequeBlock, reading the map size from the value object.
	/// </summary>
	unsafe internal static uint DequeBlockOf(RowDequeVal* h, uint _Off)
	{
		return (uint)(*(int*)((byte*)h + 8) - 1) & (_Off >> 2);
	}

	unsafe internal static RowDequeVal* DequeVal(RowDequeBase* h)
	{
		return (RowDequeVal*)h;
	}

	unsafe internal static RowDequeVal* DequeValConst(RowDequeBase* h)
	{
		return (RowDequeVal*)h;
	}

	unsafe internal static NumericVectorVal* NumericValOf(NumericVectorPair* h)
	{
		return (NumericVectorVal*)h;
	}

	unsafe internal static NUMERICDATA** NumericFirstConst(NumericVectorBase* h)
	{
		return (NUMERICDATA**)h;
	}

	unsafe internal static NumericVectorVal* NumericValConst(NumericVectorBase* h)
	{
		return (NumericVectorVal*)h;
	}

	unsafe internal static StringVectorVal* StringValOf(StringVectorPair* h)
	{
		return (StringVectorVal*)h;
	}

	unsafe internal static CString** StringFirstConst(StringVectorBase* h)
	{
		return (CString**)h;
	}

	unsafe internal static StringVectorVal* StringValConst(StringVectorBase* h)
	{
		return (StringVectorVal*)h;
	}

	unsafe internal static HINSTANCE__* FindResourceInstance(uint nID)
	{
		return FindStringResourceInstance(nID, 0);
	}

	/// <summary>
	/// Throws through AtlThrow with the HRESULT that CopyBstr also uses when a copy fails.
	/// </summary>
	internal static void ThrowOutOfMemory()
	{
		AtlThrow(-2147024882);
	}

	/// <summary>
	/// Unlike StrLen, a null pointer gives 0 instead of being read.
	/// </summary>
	unsafe internal static int SafeStrLen(sbyte* psz)
	{
		if (psz == null)
		{
			return 0;
		}
		sbyte* end = psz;
		if (*psz != 0)
		{
			do
			{
				++end;
			}
			while (*end != 0);
		}
		return (int)(end - psz);
	}

	/// <summary>
	/// MemCopySafe's status is not returned, so a failure shows up only through errno and the
	/// invalid-parameter handler.
	/// </summary>
	unsafe internal static void CopyChars(sbyte* pchDest, uint nDestLen, sbyte* pchSrc, int nChars)
	{
		MemCopySafe(pchDest, nDestLen, pchSrc, (uint)nChars);
	}

	/// <summary>
	/// Used when the ranges may overlap; the byte count is the character count.
	/// </summary>
	unsafe internal static void CopyCharsOverlapped(sbyte* pchDest, uint nDestLen, sbyte* pchSrc, int nChars)
	{
		memmove_s(pchDest, nDestLen, pchSrc, (uint)nChars);
	}

	/// <summary>
	/// Returns a writable buffer of at least nMinBufferLength characters through PrepareWrite.
	/// </summary>
	unsafe internal static sbyte* GetBuffer(CSimpleString* h, int nMinBufferLength)
	{
		return PrepareWrite(h, nMinBufferLength);
	}

	unsafe internal static SimpleDbParameterAllocator* ParameterAllocatorConst(ParameterVectorBase* h)
	{
		return (SimpleDbParameterAllocator*)h;
	}

	unsafe internal static RowDequeVal* DequeOwner(RowDequePair* h)
	{
		return (RowDequeVal*)h;
	}

	unsafe internal static RowDequeVal* DequeOwnerConst(RowDequePair* h)
	{
		return (RowDequeVal*)h;
	}

	unsafe internal static NumericVectorVal* NumericValOfConst(NumericVectorPair* h)
	{
		return (NumericVectorVal*)h;
	}

	unsafe internal static StringVectorVal* StringValOfConst(StringVectorPair* h)
	{
		return (StringVectorVal*)h;
	}

	/// <summary>
	/// Converts with the code page from ThreadCodePage, without default-character reporting; the
	/// written byte count is not returned.
	/// </summary>
	unsafe internal static void ConvertToMultiByte(sbyte* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
	{
		WideCharToMultiByte(ThreadCodePage(), 0u, pszSrc, nSrcLength, pszDest, nDestLength, null, null);
	}

	/// <summary>
	/// With a null destination and size 0, WideCharToMultiByte only reports how many bytes the
	/// conversion needs.
	/// </summary>
	unsafe internal static int GetMultiByteLength(char* pszSource, int nLength)
	{
		return WideCharToMultiByte(ThreadCodePage(), 0u, pszSource, nLength, null, 0, null, null);
	}

	/// <summary>
	/// Returns a buffer the caller may write: it must hold at least nLength characters and be used
	/// by no other string.
	/// </summary>
	unsafe internal static sbyte* PrepareWrite(CSimpleString* h, int nLength)
	{
		// A negative length throws before the header is read.
		if (nLength < 0)
		{
			AtlThrow(-2147024809);
		}
		CStringData* data = (CStringData*)(*(sbyte**)h - 16);
		// The result is negative when the reference count is above 1 or when the allocated length
		// at offset 8 is below nLength. For example, with count 1, capacity 10 and nLength 12, (0)
		// | (-2) < 0 takes the slow path, while a locked, negative count makes 1 - count positive.
		if ((1 - *(int*)((byte*)data + 12) | *(int*)((byte*)data + 8) - nLength) < 0)
		{
			PrepareWriteSlow(h, nLength);
		}
		return *(sbyte**)h;
	}

	unsafe internal static SimpleDbParameterAllocator* ParameterAllocatorOfConst(ParameterVectorPair* h)
	{
		return (SimpleDbParameterAllocator*)h;
	}

	/// <summary>
	/// Copies the deque's first field only when a deque is given; with null the iterator keeps its
	/// value.
	/// </summary>
	unsafe internal static void AdoptDeque(RowDequeConstIterator* h, RowDequeVal* _Pdeque)
	{
		if (_Pdeque != null)
		{
			*(int*)h = *(int*)_Pdeque;
		}
	}

	/// <summary>
	/// Called by PrepareWrite when the buffer is shared or too small.
	/// </summary>
	unsafe internal static void PrepareWriteSlow(CSimpleString* h, int nLength)
	{
		CStringData* data = (CStringData*)(*(sbyte**)h - 16);
		// The request is raised to at least the value at offset 4, so it never asks for less than
		// that: with 20 stored and 5 requested, 20 is used.
		int newLength = *(int*)((byte*)data + 4);
		newLength = ((newLength <= nLength) ? nLength : newLength);
		nLength = newLength;
		// A shared buffer, with ref count above 1, is always copied by ForkString, even if it is large
		// enough.
		if (*(int*)((byte*)data + 12) > 1)
		{
			ForkString(h, nLength);
		}
		else
		{
			// Growth is by half again, so capacity 10 needing 12 grows to 15, and needing 20 uses
			// 20 because 15 is too small. Above 1073741824 it grows by a flat 1048576 instead.
			int allocLength = *(int*)((byte*)data + 8);
			if (allocLength < nLength)
			{
				newLength = allocLength;
				if (newLength > 1073741824)
				{
					newLength = newLength + 1048576;
				}
				else
				{
					newLength = newLength / 2 + newLength;
				}
				newLength = ((newLength >= nLength) ? newLength : nLength);
				ReallocateString(h, newLength);
			}
		}
	}

	/// <summary>
	/// Returns the pointer to the smaller value, and _Left when the two values are equal.
	/// </summary>
	unsafe internal static uint* MinOf(uint* _Left, uint* _Right)
	{
		uint* result;
		if (*_Right >= *_Left)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	/// <summary>
	/// Tests for overflow before adding: MaxValue - tLeft &lt; tRight. With tLeft = uint.MaxValue -
	/// 10 and tRight = 20 it returns the error HRESULT and leaves *ptResult unchanged.
	/// </summary>
	unsafe internal static int AddUInt32Checked(uint* ptResult, uint tLeft, uint tRight)
	{
		if (uint.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}
		*(int*)ptResult = (int)(tLeft + tRight);
		return 0;
	}

	/// <summary>
	/// Returns h without reading the category name; every InitTraceCategory overload below does the
	/// same.
	/// </summary>
	unsafe internal static io* InitTraceCategory(io* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static iq* InitTraceCategory(iq* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static it* InitTraceCategory(it* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static iv* InitTraceCategory(iv* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static ix* InitTraceCategory(ix* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static iz* InitTraceCategory(iz* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jb* InitTraceCategory(jb* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jd* InitTraceCategory(jd* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jf* InitTraceCategory(jf* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jh* InitTraceCategory(jh* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jj* InitTraceCategory(jj* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jl* InitTraceCategory(jl* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jn* InitTraceCategory(jn* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jp* InitTraceCategory(jp* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jr* InitTraceCategory(jr* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jt* InitTraceCategory(jt* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jv* InitTraceCategory(jv* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jx* InitTraceCategory(jx* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static jz* InitTraceCategory(jz* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static kb* InitTraceCategory(kb* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static kd* InitTraceCategory(kd* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static kf* InitTraceCategory(kf* h, sbyte* pszCategoryName)
	{
		return h;
	}

	unsafe internal static kh* InitTraceCategory(kh* h, sbyte* pszCategoryName)
	{
		return h;
	}

	/// <summary>
	/// Same test and result as AddUInt32Checked.
	/// </summary>
	unsafe internal static int AddSizeChecked(uint* ptResult, uint tLeft, uint tRight)
	{
		if (uint.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}
		*(int*)ptResult = (int)(tLeft + tRight);
		return 0;
	}

	unsafe internal static void DestroyTempBuffer(TempBuffer* h)
	{
		FreeTempBuffer(h);
	}

	/// <summary>
	/// Signed form of the checked add; the sum is stored only when int.MaxValue - tLeft is not
	/// below tRight.
	/// </summary>
	unsafe internal static int AddInt32Checked(int* ptResult, int tLeft, int tRight)
	{
		if (int.MaxValue - tLeft < tRight)
		{
			return -2147024362;
		}
		*ptResult = tLeft + tRight;
		return 0;
	}

	/// <summary>
	/// Rounds n up to a multiple of nAlign, which must be a power of two: n 13 with nAlign 8 gives
	/// 20 &amp; ~7 = 16, and n 16 stays 16.
	/// </summary>
	internal static int AlignUp(int n, uint nAlign)
	{
		return (int)nAlign + n - 1 & ~((int)nAlign - 1);
	}

	internal unsafe static NUMERICDATA* UnfancyNumeric(NUMERICDATA* _Arg)
	{
		return _Arg;
	}

	internal unsafe static NUMERICDATA* NumericAddress(NUMERICDATA* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static CString* UnfancyString(CString* _Arg)
	{
		return _Arg;
	}

	internal unsafe static CString* StringAddress(CString* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Writes a CString into _Ptr that shares h's buffer after CloneStringData has taken a
	/// reference.
	/// </summary>
	internal unsafe static void ConstructStringAt(CStringAllocator* __unnamed000, CString* _Ptr, CString* h)
	{
		CStringData* data = CloneStringData((CStringData*)(*(sbyte**)h - 16));
		*(int*)_Ptr = (int)((byte*)data + 16);
	}

	internal unsafe static SimpleDbParameterAllocator* ForwardParameterAllocator(SimpleDbParameterAllocator* _Val)
	{
		return _Val;
	}

	internal unsafe static sbyte* CharAddress(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static StdString* ForwardStdString(StdString* _Val)
	{
		return _Val;
	}

	internal unsafe static StdString* MoveStdString(StdString* _Arg)
	{
		return _Arg;
	}

	internal unsafe static CharAllocator* ForwardCharAllocator(CharAllocator* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Nulls the three vector pointers; the tag argument is ignored.
	/// </summary>
	internal unsafe static NumericVectorPair* InitNumericPair(NumericVectorPair* h, _Zero_then_variadic_args_t A_0)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	internal unsafe static void DestroyNumericRange(NUMERICDATA* _First, NUMERICDATA* _Last, NumericDataAllocator* _Al)
	{
	}

	internal unsafe static StringVectorPair* InitStringVectorPair(StringVectorPair* h, _Zero_then_variadic_args_t A_0)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	/// <summary>
	/// Destroys each CString in the half-open range; the allocator argument is not read.
	/// </summary>
	internal unsafe static void DestroyStringRange(CString* _First, CString* _Last, CStringAllocator* _Al)
	{
		CString* str = _First;
		if (_First != _Last)
		{
			do
			{
				DestroyStringBase((CSimpleString*)str);
				str = (CString*)((byte*)str + 4);
			}
			while (str != _Last);
		}
	}

	unsafe internal static SqlRow** RowPointerAddress(SqlRow** _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void DestroyRowPointer(RowPointerAllocator* __unnamed000, SqlRow** _Ptr)
	{
	}

	internal unsafe static void PropagateCharAllocator(CharAllocator* _Left, CharAllocator* _Right)
	{
	}

	unsafe internal static sbyte** ForwardCharPointer(sbyte** _Val)
	{
		return _Val;
	}

	internal unsafe static void DestroyCharPointer(CharAllocator* __unnamed000, sbyte** _Ptr)
	{
	}

	/// <summary>
	/// Copies the character pointer stored at h into _Ptr.
	/// </summary>
	internal unsafe static void ConstructCharPointer(CharAllocator* __unnamed000, sbyte** _Ptr, sbyte** h)
	{
		*(int*)_Ptr = *(int*)h;
	}

	unsafe internal static StdStringVal* ForwardStringValue(StdStringVal* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Same thresholds as AllocateChars: 4096 bytes or more go through AllocateAligned, and 0
	/// returns null.
	/// </summary>
	unsafe internal static void* AllocateBytes(uint _Bytes)
	{
		if (_Bytes >= 4096)
		{
			return AllocateAligned(_Bytes);
		}
		if (_Bytes != 0)
		{
			return @new(_Bytes);
		}
		return null;
	}

	/// <summary>
	/// Destroys each 72-byte parameter in the half-open range.
	/// </summary>
	internal unsafe static void DestroyParameterRange(SimpleDbParameter* _First, SimpleDbParameter* _Last, SimpleDbParameterElementAllocator* _Al)
	{
		SimpleDbParameter* parameter = _First;
		if (_First != _Last)
		{
			do
			{
				DestroyParameter(parameter);
				parameter = (SimpleDbParameter*)((byte*)parameter + 72);
			}
			while (parameter != _Last);
		}
	}

	unsafe internal static RowDequeVal* ForwardDeque(RowDequeVal* _Val)
	{
		return _Val;
	}

	unsafe internal static NumericVectorVal* InitNumericVector(NumericVectorVal* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	/// <summary>
	/// Grows capacity by half again unless that would pass the maximum count: capacity 10 gives 15,
	/// so a need of 11 gets 15 and a need of 20 gets 20.
	/// </summary>
	unsafe internal static uint NumericCalculateGrowth(NumericVector* h, uint _Newsize)
	{
		uint oldCapacity = (uint)(*(int*)((byte*)h + 8) - *(int*)h) >> 3;
		uint half = oldCapacity >> 1;
		// When capacity plus half would pass 536870911, the requested size is returned as it is.
		if (oldCapacity > 536870911 - half)
		{
			return _Newsize;
		}
		uint geometric = half + oldCapacity;
		uint newCapacity = ((geometric >= _Newsize) ? geometric : _Newsize);
		return newCapacity;
	}

	unsafe internal static void NumericMoveRange(NumericVector* h, NUMERICDATA* _First, NUMERICDATA* _Last, NUMERICDATA* _Dest)
	{
		MoveNumerics(_First, _Last, _Dest, (NumericDataAllocator*)h);
	}

	unsafe internal static NUMERICDATA* NumericMoveRangeResult(NumericVector* h, NUMERICDATA* _First, NUMERICDATA* _Last, NUMERICDATA* _Dest)
	{
		return MoveNumerics(_First, _Last, _Dest, (NumericDataAllocator*)h);
	}

	/// <summary>
	/// 536870911 is the largest count whose size of 8 bytes per element still fits in a uint:
	/// 536870911 × 8 = 4294967288.
	/// </summary>
	internal unsafe static uint NumericMaxSize(NumericVector* h)
	{
		return 536870911u;
	}

	unsafe internal static uint NumericSize(NumericVector* h)
	{
		return (uint)(*(int*)((byte*)h + 4) - *(int*)h) >> 3;
	}

	/// <summary>
	/// Computes count × 8 bytes and allocates with the same thresholds as AllocateBytes.
	/// </summary>
	unsafe internal static NUMERICDATA* AllocateNumerics(NumericDataAllocator* h, uint _Count)
	{
		uint bytes = _Count << 3;
		void* block;
		// A count above the maximum would wrap: 536870912 × 8 is 0 in 32 bits, so uint.MaxValue
		// bytes are requested instead.
		if (536870911 < _Count)
		{
			bytes = uint.MaxValue;
			block = AllocateAligned(bytes);
		}
		else if (bytes >= 4096)
		{
			block = AllocateAligned(bytes);
		}
		else if (bytes != 0)
		{
			block = @new(bytes);
		}
		else
		{
			block = null;
		}
		return (NUMERICDATA*)block;
	}

	unsafe internal static NumericDataAllocator* CopyNumericAllocator(NumericDataAllocator* h)
	{
		return h;
	}

	unsafe internal static StringVectorVal* InitStringVector(StringVectorVal* h)
	{
		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
		return h;
	}

	/// <summary>
	/// Same growth rule as NumericCalculateGrowth, for 4-byte slots capped at 1073741823.
	/// </summary>
	unsafe internal static uint StringCalculateGrowth(StringVector* h, uint _Newsize)
	{
		uint oldCapacity = (uint)(*(int*)((byte*)h + 8) - *(int*)h) >> 2;
		uint half = oldCapacity >> 1;
		if (oldCapacity > 1073741823 - half)
		{
			return _Newsize;
		}
		uint geometric = half + oldCapacity;
		uint newCapacity = ((geometric >= _Newsize) ? geometric : _Newsize);
		return newCapacity;
	}

	unsafe internal static void StringMoveRange(StringVector* h, CString* _First, CString* _Last, CString* _Dest)
	{
		StringUninitializedMove(_First, _Last, _Dest, (CStringAllocator*)h);
	}

	unsafe internal static CString* StringCopyRange(StringVector* h, CString* _First, CString* _Last, CString* _Dest)
	{
		return StringUninitializedCopy(_First, _Last, _Dest, (CStringAllocator*)h);
	}

	/// <summary>
	/// 1073741823 × 4 = 4294967292, the largest byte size that still fits in a uint.
	/// </summary>
	internal unsafe static uint StringMaxSize(StringVector* h)
	{
		return 1073741823u;
	}

	unsafe internal static uint StringSize(StringVector* h)
	{
		return (uint)(*(int*)((byte*)h + 4) - *(int*)h) >> 2;
	}

	/// <summary>
	/// A count above 1073741823 would wrap when multiplied by 4, so it asks for uint.MaxValue bytes
	/// instead.
	/// </summary>
	unsafe internal static CString* AllocateStrings(CStringAllocator* h, uint _Count)
	{
		uint bytes = _Count << 2;
		void* block;
		if (1073741823 < _Count)
		{
			bytes = uint.MaxValue;
			block = AllocateAligned(bytes);
		}
		else if (bytes >= 4096)
		{
			block = AllocateAligned(bytes);
		}
		else if (bytes != 0)
		{
			block = @new(bytes);
		}
		else
		{
			block = null;
		}
		return (CString*)block;
	}

	unsafe internal static CStringAllocator* CopyStringAllocator(CStringAllocator* h)
	{
		return h;
	}

	/// <summary>
	/// The copy shares the source's buffer after CloneStringData has taken a reference; no
	/// characters are copied.
	/// </summary>
	[SpecialName]
	unsafe internal static CString* CopyString(CString* h, CString* strSrc)
	{
		CStringData* data = CloneStringData((CStringData*)(*(sbyte**)strSrc - 16));
		*(int*)h = (int)((byte*)data + 16);
		return h;
	}

	unsafe internal static CharAllocator* SelectCharAllocator(CharAllocator* h)
	{
		return h;
	}

	internal unsafe static uint NumericAllocatorMaxSize(NumericDataAllocator* A_0)
	{
		return 536870911u;
	}

	unsafe internal static NumericDataAllocator* NumericAllocatorConst(NumericVectorBase* h)
	{
		return (NumericDataAllocator*)h;
	}

	internal unsafe static void NumericMoveRangeTagged(NumericVector* h, NUMERICDATA* _First, NUMERICDATA* _Last, NUMERICDATA* _Dest, true_type __unnamed003)
	{
		MoveNumerics(_First, _Last, _Dest, (NumericDataAllocator*)h);
	}

	internal unsafe static uint StringAllocatorMaxSize(CStringAllocator* A_0)
	{
		return 1073741823u;
	}

	unsafe internal static CStringAllocator* StringAllocatorConst(StringVectorBase* h)
	{
		return (CStringAllocator*)h;
	}

	unsafe internal static void StringMoveRangeTagged(StringVector* h, CString* _First, CString* _Last, CString* _Dest, false_type __unnamed003)
	{
		StringUninitializedMove(_First, _Last, _Dest, (CStringAllocator*)h);
	}

	/// <summary>
	/// Passing -1 makes WideCharToMultiByte include the terminating zero in its count, so 1 is
	/// subtracted: "ab" needs 3 bytes and the result is 2.
	/// </summary>
	unsafe internal static int GetMultiByteLength(char* pszSource)
	{
		return WideCharToMultiByte(ThreadCodePage(), 0u, pszSource, -1, null, 0, null, null) - 1;
	}

	/// <summary>
	/// Same reference-sharing copy as CopyString, for the base string type.
	/// </summary>
	[SpecialName]
	unsafe internal static CSimpleString* CopyStringBase(CSimpleString* h, CSimpleString* strSrc)
	{
		CStringData* data = (CStringData*)(*(sbyte**)strSrc - 16);
		*(int*)h = (int)((byte*)CloneStringData(data) + 16);
		return h;
	}

	unsafe internal static StdStringVal._Bxty* InitStringBuffer(StdStringVal._Bxty* h)
	{
		return h;
	}

	unsafe internal static NumericDataAllocator* NumericAllocatorOfConst(NumericVectorPair* h)
	{
		return (NumericDataAllocator*)h;
	}

	unsafe internal static CStringAllocator* StringAllocatorOfConst(StringVectorPair* h)
	{
		return (CStringAllocator*)h;
	}

	internal unsafe static CharAllocator* MoveCharAllocator(CharAllocator* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void DestroyNumericRangeTagged(NUMERICDATA* A_0, NUMERICDATA* A_1, NumericDataAllocator* A_2, true_type A_3)
	{
	}

	/// <summary>
	/// Destroys each CString in the range by moving _First forward 4 bytes at a time.
	/// </summary>
	internal unsafe static void DestroyStringRangeTagged(CString* _First, CString* _Last, CStringAllocator* _Al, false_type __unnamed003)
	{
		if (_First != _Last)
		{
			do
			{
				DestroyStringBase((CSimpleString*)_First);
				_First = (CString*)((byte*)_First + 4);
			}
			while (_First != _Last);
		}
	}

	internal unsafe static void PropagateCharAllocator(CharAllocator* _Left, CharAllocator* _Right, true_type __unnamed002)
	{
	}

	unsafe internal static sbyte** MoveCharPointer(sbyte** _Arg)
	{
		return _Arg;
	}

	unsafe internal static void* AllocateAligned(uint _Bytes)
	{
		// Over-allocates by 35 bytes: 32 for alignment plus 4 to store the raw pointer just below
		// the aligned block. The check on blockSize catches unsigned wrap-around and forces the request
		// to MaxValue so it fails.
		uint blockSize = _Bytes + 35;
		uint size;
		// If adding 35 wrapped past uint.MaxValue, the sum is smaller than _Bytes and
		// uint.MaxValue is requested instead.
		if (blockSize > _Bytes)
		{
			size = blockSize;
		}
		else
		{
			size = uint.MaxValue;
		}
		blockSize = size;
		uint raw = (uint)@new(blockSize);
		if (raw != 0)
		{
			// Adding 35 and clearing the low five bits gives the next 32-byte boundary with at
			// least 4 bytes to spare: raw 4100 gives 4135 & ~31 = 4128, and 4100 is stored at
			// 4124.
			void* aligned = (void*)(raw + 35 & 4294967264u);
			*(int*)((byte*)aligned - 4) = (int)raw;
			return aligned;
		}
		// A null allocation goes to the no-return invalid-parameter handler.
		_invalid_parameter_noinfo_noreturn();
		return null;
	}

	/// <summary>
	/// Destroys each 72-byte parameter in the range.
	/// </summary>
	internal unsafe static void DestroyParameterRangeTagged(SimpleDbParameter* _First, SimpleDbParameter* _Last, SimpleDbParameterElementAllocator* _Al, false_type __unnamed003)
	{
		if (_First != _Last)
		{
			do
			{
				DestroyParameter(_First);
				_First = (SimpleDbParameter*)((byte*)_First + 72);
			}
			while (_First != _Last);
		}
	}

	/// <summary>
	/// Moves the elements as raw bytes with memmove, so the ranges may overlap.
	/// </summary>
	unsafe internal static NUMERICDATA* MoveNumerics(NUMERICDATA* _First, NUMERICDATA* _Last, NUMERICDATA* _Dest, NumericDataAllocator* _Al)
	{
		uint bytes = (uint)(int)((byte*)_Last - (byte*)_First);
		memmove(_Dest, _First, bytes);
		// Returns one past the last element written: the destination plus the bytes moved.
		return (NUMERICDATA*)((int)bytes + (nint)_Dest);
	}

	/// <summary>
	/// Dividing the byte difference by 8 gives the element count: 40 bytes are 5 elements.
	/// </summary>
	unsafe internal static int NumericDistance(NUMERICDATA** _First, NUMERICDATA** _Last)
	{
		return (int)((uint)(*(int*)_Last - *(int*)_First) >> 3);
	}

	/// <summary>
	/// Converts an element count to bytes, or to uint.MaxValue when the count is over 536870911,
	/// since 536870912 × 8 would wrap to 0.
	/// </summary>
	internal static uint NumericBytes(uint _Count)
	{
		uint bytes = _Count << 3;
		uint result;
		if (536870911 >= _Count)
		{
			result = bytes;
		}
		else
		{
			result = uint.MaxValue;
		}
		bytes = result;
		return bytes;
	}

	/// <summary>
	/// Dividing the byte difference by 4 gives the number of CString slots.
	/// </summary>
	unsafe internal static int StringDistance(CString** _First, CString** _Last)
	{
		return (int)((uint)(*(int*)_Last - *(int*)_First) >> 2);
	}

	/// <summary>
	/// Same guard for 4-byte elements: a count of 1073741824 would wrap to 0, so uint.MaxValue is
	/// returned.
	/// </summary>
	internal static uint StringBytes(uint _Count)
	{
		uint bytes = _Count << 2;
		uint result;
		if (1073741823 >= _Count)
		{
			result = bytes;
		}
		else
		{
			result = uint.MaxValue;
		}
		bytes = result;
		return bytes;
	}

	internal unsafe static void DestroyStringAt(CStringAllocator* __unnamed000, CString* _Ptr)
	{
		DestroyStringBase((CSimpleString*)_Ptr);
	}

	internal unsafe static SimpleDbParameter* ParameterAddress(SimpleDbParameter* _Ptr)
	{
		return _Ptr;
	}

	unsafe internal static void DestroyParameterAt(SimpleDbParameterElementAllocator* __unnamed000, SimpleDbParameter* _Ptr)
	{
		DestroyParameter(_Ptr);
	}

	unsafe internal static NUMERICDATA* NumericPointer(NUMERICDATA* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Same as NumericDistance; the iterator tag is ignored.
	/// </summary>
	unsafe internal static int NumericDistanceTagged(NUMERICDATA** _First, NUMERICDATA** _Last, random_access_iterator_tag __unnamed002)
	{
		return (int)((uint)(*(int*)_Last - *(int*)_First) >> 3);
	}

	unsafe internal static NUMERICDATA* NumericSeek(NUMERICDATA* _Src, int __unnamed001)
	{
		return _Src;
	}

	unsafe internal static _Really_trivial_ptr_iterator_tag* InitTrivialTag(_Really_trivial_ptr_iterator_tag* h, NUMERICDATA** A_0, NUMERICDATA** A_1)
	{
		return h;
	}

	/// <summary>
	/// Moves the elements as raw bytes and returns the end of the destination, like MoveNumerics.
	/// </summary>
	unsafe internal static NUMERICDATA* MoveNumericsTagged(NUMERICDATA* _First, NUMERICDATA* _Last, NUMERICDATA* _Dest, NumericDataAllocator* __unnamed003, _Really_trivial_ptr_iterator_tag __unnamed004, true_type __unnamed005)
	{
		uint bytes = (uint)(int)((byte*)_Last - (byte*)_First);
		memmove(_Dest, _First, bytes);
		return (NUMERICDATA*)((int)bytes + (nint)_Dest);
	}

	unsafe internal static _Unused_parameter* InitUnusedParameter(_Unused_parameter* h, true_type* A_0)
	{
		return h;
	}

	unsafe internal static void SetNumericIterator(NUMERICDATA** _It, NUMERICDATA* _UIt)
	{
		*(int*)_It = (int)_UIt;
	}

	internal unsafe static CString* StringPointerOf(CString* _Ptr)
	{
		return _Ptr;
	}

	unsafe internal static int StringDistanceTagged(CString** _First, CString** _Last, random_access_iterator_tag __unnamed002)
	{
		return (int)((uint)(*(int*)_Last - *(int*)_First) >> 2);
	}

	internal unsafe static CString* StringSeek(CString* _Src, int __unnamed001)
	{
		return _Src;
	}

	internal unsafe static void SetStringIterator(CString** _It, CString* _UIt)
	{
		*(int*)_It = (int)_UIt;
	}

	/// <summary>
	/// Always destroys the string, and frees its 4 bytes only when bit 0 of flags is set.
	/// </summary>
	internal unsafe static void* DeleteString(CString* h, uint flags)
	{
		DestroyStringBase((CSimpleString*)h);
		if ((flags & 1) != 0)
		{
			delete(h, 4u);
		}
		return h;
	}

	/// <summary>
	/// Always destroys the parameter, and frees its 72 bytes only when bit 0 of flags is set.
	/// </summary>
	internal unsafe static void* DeleteParameter(SimpleDbParameter* h, uint flags)
	{
		DestroyParameter(h);
		if ((flags & 1) != 0)
		{
			delete(h, 72u);
		}
		return h;
	}

	/// <summary>
	/// Commits the construction by setting the first pointer equal to the last, so
	/// StringBackoutDestroy then has an empty range and destroys nothing.
	/// </summary>
	unsafe internal static CString* StringBackoutRelease(StringBackout* h)
	{
		CString* result = *(CString**)((byte*)h + 4);
		*(int*)h = (int)result;
		return result;
	}

	/// <summary>
	/// Destroys the strings built so far from first to last; if Release ran before, the range is
	/// empty.
	/// </summary>
	unsafe internal static void StringBackoutDestroy(StringBackout* h)
	{
		CString* last = *(CString**)((byte*)h + 4);
		CString* first = *(CString**)h;
		if (first != last)
		{
			do
			{
				DestroyStringBase((CSimpleString*)first);
				first = (CString*)((byte*)first + 4);
			}
			while (first != last);
		}
	}

	/// <summary>
	/// Starts with first and last both at _Dest, an empty range, and keeps the allocator at offset
	/// 8.
	/// </summary>
	internal unsafe static StringBackout* InitStringBackout(StringBackout* h, CString* _Dest, CStringAllocator* _Al_)
	{
		*(int*)h = (int)_Dest;
		*(int*)((byte*)h + 4) = (int)_Dest;
		*(int*)((byte*)h + 8) = (int)_Al_;
		return h;
	}

	internal unsafe static CString* ForwardString(CString* _Arg)
	{
		return _Arg;
	}

	unsafe internal static NUMERICDATA* MoveNumericsPlain(NUMERICDATA* _First, NUMERICDATA* _Last, NUMERICDATA* _Dest)
	{
		uint bytes = (uint)(int)((byte*)_Last - (byte*)_First);
		memmove(_Dest, _First, bytes);
		return (NUMERICDATA*)((int)bytes + (nint)_Dest);
	}

	/// <summary>
	/// Builds a shared copy of n at the current last slot, then advances last, so the new string
	/// falls inside the range that StringBackoutDestroy would undo.
	/// </summary>
	unsafe internal static void StringBackoutEmplace(StringBackout* h, CString* n)
	{
		CString* slot = *(CString**)((byte*)h + 4);
		CStringData* data = CloneStringData((CStringData*)(*(int*)n - 16));
		*(int*)slot = (int)((byte*)data + 16);
		*(int*)((byte*)h + 4) = *(int*)((byte*)h + 4) + 4;
	}

	unsafe internal static void StringBackoutPushBack(StringBackout* h, CString* n)
	{
		CString* slot = *(CString**)((byte*)h + 4);
		CStringData* data = CloneStringData((CStringData*)(*(int*)n - 16));
		*(int*)slot = (int)((byte*)data + 16);
		*(int*)((byte*)h + 4) = *(int*)((byte*)h + 4) + 4;
	}

	unsafe internal static CString* MoveString(CString* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructStringCopy(CStringAllocator* __unnamed000, CString* _Ptr, CString* h)
	{
		CStringData* data = CloneStringData((CStringData*)(*(sbyte**)h - 16));
		*(int*)_Ptr = (int)((byte*)data + 16);
	}

	unsafe internal static CString* ForwardStringRef(CString* _Arg)
	{
		return _Arg;
	}

	unsafe internal static void ConstructStringCopyAlt(CStringAllocator* __unnamed000, CString* _Ptr, CString* h)
	{
		CStringData* data = CloneStringData((CStringData*)(*(sbyte**)h - 16));
		*(int*)_Ptr = (int)((byte*)data + 16);
	}

	/// <summary>
	/// The ParamValue's string lives at offset 4 and starts as an empty inline string.
	/// </summary>
	unsafe internal static ParamValue* InitParamValue(ParamValue* h)
	{
		StdStringTidyInit((StdString*)((byte*)h + 4));
		return h;
	}

	unsafe internal static StdString* StdStringCopyAssign(StdString* h, StdString* _Right)
	{
		// A self-assignment check; StdStringAssign is not called with the string's own buffer.
		if (h != _Right)
		{
			sbyte* chars = (sbyte*)_Right;
			if (16u <= (uint)(*(int*)((byte*)_Right + 20)))
			{
				chars = *(sbyte**)_Right;
			}
			// The source is located by the same capacity rule as StdStringData, and its length
			// comes from offset 16.
			StdStringAssign(h, chars, (uint)(*(int*)((byte*)_Right + 16)));
		}
		return h;
	}

	internal unsafe static void ConstructStringStorage(StdStringPair* h, CharAllocator* _Al)
	{
	}

	unsafe internal static StdString* ForwardStdStringRef(StdString* _Val)
	{
		return _Val;
	}

	internal unsafe static void PropagateCharAllocatorOnMove(CharAllocator* _Left, CharAllocator* _Right)
	{
	}

	internal unsafe static void PropagateCharAllocatorOnMove(CharAllocator* A_0, CharAllocator* A_1, false_type A_2)
	{
	}

	unsafe internal static Util* InitUtil(Util* h)
	{
		return h;
	}

	internal unsafe static void DestroyUtil(Util* h)
	{
	}

	/// <summary>
	/// Any value not listed, including one outside the enum, maps to DbType.AnsiString.
	/// </summary>
	internal static DbType ToDbType(SimpleDbType typenameIn)
	{
		DbType result = DbType.AnsiString;
		switch (typenameIn)
		{
		case SimpleDbType.STRING:
			result = DbType.String;
			break;
		case SimpleDbType.INT:
			result = DbType.Int32;
			break;
		case SimpleDbType.FLOAT:
			result = DbType.Double;
			break;
		case SimpleDbType.DECIMAL:
			result = DbType.Decimal;
			break;
		case SimpleDbType.MONEY:
			result = DbType.Currency;
			break;
		case SimpleDbType.DATE:
			result = DbType.DateTime;
			break;
		case SimpleDbType.BLOB:
			result = DbType.Binary;
			break;
		}
		return result;
	}

	/// <summary>
	/// Drops every part that starts with Key and joins the rest with SplitOn plus a trailing
	/// separator. "a=1;b=2;c=3" with Key "b" and SplitOn ";" gives "a=1;c=3;".
	/// </summary>
	internal static string RemoveKey(string Source, string Key, string SplitOn)
	{
		StringBuilder stringBuilder = new StringBuilder("");
		// An empty SplitOn returns an empty string without reading Source.
		if (SplitOn.Length >= 1)
		{
			// Only the first character of SplitOn is used for splitting, but the whole of SplitOn
			// is appended: with ";;" the text is split on ';' and rejoined with ";;".
			char[] separator = new char[1] { SplitOn[0] };
			string[] array = Source.Split(separator);
			int i = 0;
			if (0 < array.Length)
			{
				do
				{
					// This is a prefix test, so Key "b" also drops "bb=4", and an empty Key drops
					// every part.
					if (!array[i].StartsWith(Key))
					{
						stringBuilder.Append(array[i]);
						stringBuilder.Append(SplitOn);
					}
					++i;
				}
				while (i < array.Length);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Wraps both the exception that stopped loading and the one raised while cleaning up.
	/// </summary>
	internal static void ThrowNestedModuleLoadError(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadError(String errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadError(String errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to the module uninitializer's list; InitializeUninitializer registers
	/// DomainUnload this way.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the native GUID as one 4-byte field, two 2-byte fields and eight single bytes, in
	/// order.
	/// </summary>
	[SecuritySafeCritical]
	unsafe internal static Guid ToGuid(_GUID* guid)
	{
		Guid result = new Guid(*(uint*)guid, *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *(byte*)((byte*)guid + 8), *(byte*)((byte*)guid + 9), *(byte*)((byte*)guid + 10), *(byte*)((byte*)guid + 11), *(byte*)((byte*)guid + 12), *(byte*)((byte*)guid + 13), *(byte*)((byte*)guid + 14), *(byte*)((byte*)guid + 15));
		return result;
	}

	/// <summary>
	/// True only when the stored native DllMain reason value is above 1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		return __scrt_native_dllmain_reason > 1;
	}

	/// <summary>
	/// Does not read cookie and always returns 0.
	/// </summary>
	[SecuritySafeCritical]
	unsafe internal static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeInitRequired()
	{
		// Native start-up is needed when HasPerProcess() holds and defaultDomainInitializedPerProcess is not set, or when HasNative() holds, defaultDomainInitializedNative
		// is not set and native state is still uninitialized.
		return (HasPerProcess() && !defaultDomainInitializedPerProcess) || (HasNative() && !defaultDomainInitializedNative && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDefaultDomainEntered()
	{
		return defaultDomainEntered;
	}

	/// <summary>
	/// Like the other Reset methods below, puts one start-up field back to its initial value: 0,
	/// false or Progress.Waiting.
	/// </summary>
	internal static void ResetInitialized()
	{
		initialized = 0;
	}

	internal static void ResetUninitialized()
	{
		uninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetPerAppDomain()
	{
		initializedPerAppDomain = Progress.Waiting;
	}

	internal static void ResetPerProcess()
	{
		initializedPerProcess = Progress.Waiting;
	}

	internal static void ResetVtables()
	{
		initializedVtables = Progress.Waiting;
	}

	internal static void ResetNative()
	{
		initializedNative = Progress.Waiting;
	}

	/// <summary>
	/// The message is set first, so a failure inside EnterDefaultDomain reports this stage's text.
	/// </summary>
	[SecuritySafeCritical]
	unsafe internal static void InitializeDefaultAppDomain(LanguageSupport* h)
	{
		SetErrorMessage((StringHandle*)h, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		EnterDefaultDomain();
	}

	/// <summary>
	/// Sets the stage message, then registers DomainUnload for the unload events.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	unsafe internal static void InitializeUninitializer(LanguageSupport* h)
	{
		SetErrorMessage((StringHandle*)h, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks and clears the per-process and native flags, so a later start-up
	/// initializes again.
	/// </summary>
	[SecurityCritical]
	unsafe internal static int DefaultDomainExit(void* cookie)
	{
		_exit_callback();
		defaultDomainInitializedPerProcess = false;
		// _cexit runs only when native start-up was done from the static constructor path, and
		// native state is then set back to uninitialized.
		if (defaultDomainInitializedNativeFromCctor)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			defaultDomainInitializedNativeFromCctor = false;
		}
		defaultDomainInitializedNative = false;
		return 0;
	}

	/// <summary>
	/// Runs on unload events registered by InitializeUninitializer.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// Needs a finished initialization and wins the exchange on uninitialized, so a second
		// unload event finds 1 and does nothing.
		if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
		{
			// Only the last module reference, when moduleCount reaches zero, runs UninitializeDefaultDomain. Each unload still
			// runs the app-domain exit callbacks.
			bool last = Interlocked.Decrement(ref moduleCount) == 0;
			RunAppExitCallback();
			if (last)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	/// <summary>
	/// Undoes the module count added in InitializeModule. Any exception raised here is rethrown as
	/// a nested load error together with the original cause.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	unsafe internal static void CleanupModule(LanguageSupport* h, Exception innerException)
	{
		try
		{
			// Only the caller that brings moduleCount to zero tears down the default domain.
			bool last = Interlocked.Decrement(ref moduleCount) == 0;
			RunAppExitCallback();
			if (last)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedModuleLoadError(innerException, ex);
		}
		catch
		{
			ThrowNestedModuleLoadError(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the error-message handle with a null target. It must run before SetErrorMessage,
	/// and DestructLanguageSupport frees it.
	/// </summary>
	[SecurityCritical]
	unsafe internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* h)
	{
		AllocErrorMessage((StringHandle*)h);
		return h;
	}

	[SecurityCritical]
	unsafe internal static void DestructLanguageSupport(LanguageSupport* h)
	{
		FreeErrorMessage((StringHandle*)h);
	}

	/// <summary>
	/// Counts the module, runs the start-up stages, and on any failure undoes the count before it
	/// throws a module load error.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	unsafe internal static void InitializeModule(LanguageSupport* h)
	{
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetErrorMessage((StringHandle*)h, "The C++ module failed to load.\n");
			// The increment sits in the finally block of an empty try inside a constrained region,
			// so a thread abort cannot land between the increment and setting counted.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref moduleCount);
				counted = true;
			}
			// Each stage sets its own error message first, so a failure reports the last stage
			// that was entered.
			InitializeModuleStages(h);
		}
		catch (Exception ex)
		{
			// Cleanup runs only when the count was actually incremented, which keeps moduleCount
			// balanced.
			if (counted)
			{
				CleanupModule(h, ex);
			}
			// Rethrows using the message from the last stage together with the original exception.
			ThrowModuleLoadError(GetErrorMessage((StringHandle*)h), ex);
		}
		catch
		{
			if (counted)
			{
				CleanupModule(h, null);
			}
			ThrowModuleLoadError(GetErrorMessage((StringHandle*)h), null);
		}
	}

	/// <summary>
	/// Returns the handle's target as a string; the handle must have come from AllocErrorMessage.
	/// </summary>
	[SecuritySafeCritical]
	unsafe internal static string GetErrorMessage(StringHandle* h)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		return (string)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static StringHandle* SetErrorMessage(StringHandle* h, string t)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		handle.Target = t;
		return h;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static void FreeErrorMessage(StringHandle* h)
	{
		IntPtr value = new IntPtr(*(int*)h);
		GCHandle handle = (GCHandle)value;
		handle.Free();
		*(int*)h = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	unsafe internal static StringHandle* AllocErrorMessage(StringHandle* h)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)h = (int)intPtr.ToPointer();
		return h;
	}

	/// <summary>
	/// Returns the stored GCHandle boxed as a ValueType, or null when lockHandle is null.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			IntPtr value = new IntPtr(lockHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Clears lockHandle, then has AllocLockHandle store a handle to value.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static void SetLockObject(object value)
	{
		// The old handle value is cleared before AllocLockHandle stores the new object.
		lockHandle = null;
		AllocLockHandle(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		return GetLockObject() != null;
	}

	/// <summary>
	/// The first call creates the lock object and starts the count at 0; every call then adds 1.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void AddLockRef()
	{
		if (!IsLockInitialized())
		{
			// The first reference creates the lock object and resets the count. After that each
			// InitLock adds one, and RemoveLockRef calls FreeLockHandle when the count returns to zero.
			SetLockObject(new object());
			lockRefCount = 0;
		}
		lockRefCount = lockRefCount + 1;
	}

	/// <summary>
	/// The handle is freed only when the count reaches exactly zero.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void RemoveLockRef()
	{
		lockRefCount = lockRefCount - 1;
		if (lockRefCount == 0)
		{
			FreeLockHandle();
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterLock()
	{
		Monitor.Enter(GetLockObject());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLock()
	{
		Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Enters the monitor only if a lock object exists, and reports whether it did.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference and reports whether a lock object now exists.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitLock()
	{
		AddLockRef();
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLock()
	{
		RemoveLockRef();
	}

	/// <summary>
	/// Appends func to the exit list described by the three pointer arguments and returns 0, or -1
	/// if func is null, no lock exists or memory runs out.
	/// </summary>
	[SecurityCritical]
	unsafe internal static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, void*** __ponexitend_e, void*** __ponexitbegin_e)
	{
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		// Without a lock object nothing is registered and the result is -1.
		if (TryEnterLock())
		{
			try
			{
				try
				{
					// The list pointers are stored encoded, so both are decoded before use.
					void** begin = (void**)DecodePointer(*__ponexitbegin_e);
					void** end = (void**)DecodePointer(*__ponexitend_e);
					int usedBytes = (int)((byte*)end - (byte*)begin);
					// Grows only when the list is full: with 32 slots and 32 entries, 31 < 32 is
					// true, while with 31 entries it is false.
					if (*__pexit_list_size - 1 < (uint)usedBytes >> 2)
					{
						try
						{
							// Adds the smaller of the current byte size and 2048 bytes: 32 slots
							// (128 bytes) become 64, and 1024 slots (4096 bytes) become 1536.
							uint oldBytes = *__pexit_list_size * 4;
							uint extraBytes = (oldBytes < 2048) ? oldBytes : 2048u;
							IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(oldBytes + extraBytes)));
							end = (void**)((byte*)block.ToPointer() + usedBytes);
							begin = (void**)block.ToPointer();
							uint oldSize = *__pexit_list_size;
							// The slot count grows by the smaller of the old count and 512, which
							// matches the bytes just added.
							uint extraSlots = (512u < oldSize) ? 512u : oldSize;
							*__pexit_list_size = oldSize + extraSlots;
						}
						catch (OutOfMemoryException)
						{
							// If the large growth runs out of memory, it retries with only 4 extra
							// slots (16 bytes). The end pointer is rebased from its old offset, because
							// the block may have moved.
							IntPtr smaller = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(*__pexit_list_size * 4 + 16)));
							// The end pointer is rebuilt from its old offset, because the block
							// may have moved.
							end = (void**)((byte*)smaller.ToPointer() + ((byte*)end - (byte*)begin));
							begin = (void**)smaller.ToPointer();
							*__pexit_list_size = *__pexit_list_size + 4;
						}
					}
					*end = func;
					// The new entry goes into the first free slot, then the pointers are encoded
					// and written back. If both growth attempts run out of memory, nothing is
					// written back and the stored list is unchanged.
					end = end + 1;
					registered = func;
					*__ponexitbegin_e = (void**)EncodePointer(begin);
					*__ponexitend_e = (void**)EncodePointer(end);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				// The lock is released whether or not the append succeeded.
				TryExitLock();
			}
			// registered is set only after the store, so a failure in both growth attempts leaves
			// it null and the result is -1.
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Allocates 128 bytes, which is 32 four-byte slots, and sets begin equal to end for an empty
	/// list. Returns 1 on success and 0 when InitLock reports no lock.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	unsafe internal static int _initatexit_m()
	{
		int result = 0;
		if (InitLock())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (void**)EncodePointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Builds the app-domain list the same way, but returns 1 even when InitLock fails, in which
	/// case no list is allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	unsafe internal static int _initatexit_app_domain()
	{
		if (InitLock())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (void**)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Forwards to the overload that takes the count as uint.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	unsafe internal static void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
	{
		__ehvec_dtor(ptr, size, (uint)count, destructor);
	}

	/// <summary>
	/// The module handle comes from the module that contains ThisModule.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle ThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer value as a metadata method token, resolves it in this module and returns
	/// that method's native entry point.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	unsafe internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = ThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr intPtr = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)intPtr.ToPointer();
	}
}
