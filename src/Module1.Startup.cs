using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ATL;
using b;

internal partial class Module1
{
	[FixedAddressValueType]
	internal static bool defaultDomainInitializedPerProcess; // per-process start done

	[FixedAddressValueType]
	internal static bool defaultDomainInitializedNative; // native start done

	[FixedAddressValueType]
	internal static bool defaultDomainInitializedNativeFromCctor; // native start done from the module constructor

	[FixedAddressValueType]
	internal static bool defaultDomainEntered; // the default domain was entered

	[FixedAddressValueType]
	internal static int moduleCount; // live module instances

	[FixedAddressValueType]
	internal unsafe static void** __onexitbegin_m; // the process exit list: begin, end and size

	[FixedAddressValueType]
	internal unsafe static void** __onexitend_m;

	[FixedAddressValueType]
	internal static uint __exit_list_size;

	// No DllMain runs here, so the reason is none of attach or detach.
	internal static uint __scrt_native_dllmain_reason = uint.MaxValue;

	internal static __scrt_native_startup_state __scrt_current_native_startup_state;

	// The ATL module globals, zeroed but for their sizes.
	internal unsafe static readonly CAtlComModule* _AtlComModule = (CAtlComModule*)HeapAlloc(GetProcessHeap(), 8u, 40u);

	internal unsafe static readonly CAtlBaseModule* _AtlBaseModule = (CAtlBaseModule*)HeapAlloc(GetProcessHeap(), 8u, 56u);

	// The module constructor.
	unsafe static Module1()
	{
		*(int*)_AtlComModule = 40;
		*(int*)_AtlBaseModule = 56;
		StartModule();
	}

	// The module's start: a LanguageSupport that lives for the one call of InitializeModule.
	internal unsafe static void StartModule()
	{
		LanguageSupport languageSupport;
		ConstructLanguageSupport(&languageSupport);
		try
		{
			InitializeModule(&languageSupport);
		}
		finally
		{
			DestructLanguageSupport(&languageSupport);
		}
	}

	internal static bool HasPerProcess()
	{
		// The per-process initializers: the string manager's and the class factories' release.
		return true;
	}

	internal static bool HasNative()
	{
		// The native start: the C runtime's start-up state.
		return true;
	}

	internal static void EnterDefaultDomain()
	{
		// Enters the default domain and runs the native start when it is needed; the per-process
		// start follows in its own stage.
		defaultDomainEntered = true;
		if (IsNativeInitRequired() && !defaultDomainInitializedNative)
		{
			__scrt_current_native_startup_state = __scrt_native_startup_state.initializing;
			__scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
			defaultDomainInitializedNative = true;
			defaultDomainInitializedNativeFromCctor = true;
		}
	}

	internal unsafe static void InitializeModuleStages(LanguageSupport* h)
	{
		isDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
		if (isDefaultDomain)
		{
			InitializeDefaultAppDomain(h);
		}
		SetErrorMessage((StringHandle*)h, "The C++ module failed to load during vtable initialization.\n");
		initializedVtables = Progress.Started;
		initializedVtables = Progress.Finished;
		SetErrorMessage((StringHandle*)h, "The C++ module failed to load during native initialization.\n");
		initializedNative = Progress.Started;
		if (!isDefaultDomain)
		{
			EnterDefaultDomain();
		}
		initializedNative = Progress.Finished;
		SetErrorMessage((StringHandle*)h, "The C++ module failed to load during process initialization.\n");
		initializedPerProcess = Progress.Started;
		if (!defaultDomainInitializedPerProcess)
		{
			_initatexit_m();
			EnsureStringManager();
			RegisterReleaseFactories();
			defaultDomainInitializedPerProcess = true;
		}
		initializedPerProcess = Progress.Finished;
		SetErrorMessage((StringHandle*)h, "The C++ module failed to load during appdomain initialization.\n");
		initializedPerAppDomain = Progress.Started;
		_initatexit_app_domain();
		initializedPerAppDomain = Progress.Finished;
		initialized = 1;
		InitializeUninitializer(h);
	}

	internal unsafe static void UninitializeDefaultDomain()
	{
		if (defaultDomainEntered)
		{
			DefaultDomainExit(null);
		}
	}

	// Runs an exit list last registered first, each entry once (functions registered meanwhile
	// included), then frees it.
	private unsafe static void RunExitList(void*** begin, void*** end, uint* size)
	{
		void** first = (void**)DecodePointer(*begin);
		void** last = (void**)DecodePointer(*end);
		if (first == null || *size == 0)
		{
			return;
		}
		void** seen = last;
		try
		{
			while (last > first)
			{
				void* func = *--last;
				*last = null;
				if (func != null)
				{
					((delegate*<void>)func)();
				}
				// A function registered meanwhile may have moved the list: go on from its new end.
				if ((void**)DecodePointer(*begin) != first || (void**)DecodePointer(*end) != seen)
				{
					first = (void**)DecodePointer(*begin);
					last = seen = (void**)DecodePointer(*end);
				}
			}
		}
		finally
		{
			Marshal.FreeHGlobal(new IntPtr(first));
			*begin = *end = (void**)EncodePointer(null);
			*size = 0;
		}
	}

	internal unsafe static void _app_exit_callback()
	{
		fixed (void*** begin = &__onexitbegin_app_domain, end = &__onexitend_app_domain)
		fixed (uint* size = &__exit_list_size_app_domain)
		{
			RunExitList(begin, end, size);
		}
	}

	internal unsafe static void _exit_callback()
	{
		fixed (void*** begin = &__onexitbegin_m, end = &__onexitend_m)
		fixed (uint* size = &__exit_list_size)
		{
			RunExitList(begin, end, size);
		}
	}

	internal unsafe static int _atexit_m(delegate*<void> func)
	{
		fixed (void*** begin = &__onexitbegin_m, end = &__onexitend_m)
		fixed (uint* size = &__exit_list_size)
		{
			return _atexit_helper(func, size, end, begin);
		}
	}

	internal unsafe static void TermAtlComModule()
	{
		TermComModule(_AtlComModule);
	}

	internal unsafe static void AllocLockHandle(object value)
	{
		lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	internal unsafe static object GetLockObject()
	{
		return lockHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(lockHandle)).Target;
	}

	internal unsafe static void FreeLockHandle()
	{
		if (lockHandle != null)
		{
			GCHandle.FromIntPtr(new IntPtr(lockHandle)).Free();
			lockHandle = null;
		}
	}
}

// Runs the handlers added to it, last added first, when the domain unloads or the process exits.
internal class ModuleUninitializer : Stack
{
	internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

	private ModuleUninitializer()
	{
		AppDomain.CurrentDomain.DomainUnload += Unload;
		AppDomain.CurrentDomain.ProcessExit += Unload;
	}

	internal void AddHandler(EventHandler handler)
	{
		lock (this)
		{
			Push(handler);
		}
	}

	private void Unload(object source, EventArgs arguments)
	{
		lock (this)
		{
			while (Count != 0)
			{
				((EventHandler)Pop())(source, arguments);
			}
		}
	}
}

internal class ModuleLoadException : Exception
{
	internal ModuleLoadException(string message) : base(message) { }

	internal ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
}

internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
	internal Exception NestedException { get; }

	internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
		: base(message, innerException)
	{
		NestedException = nestedException;
	}
}

// A type of this module, for its handle.
internal class ThisModule
{
}
