/*
 * The tests drive the module's static start-up and shut-down through Module1 directly. They check
 * the stage flags after the first touch, push function pointers onto the process and app-domain
 * exit lists and run them, unload the domain and restart, force the unload-event registration to
 * fail, and count references on the lock. Module1's state is static and shared by every test. So a
 * test that changes flags, lists, the uninitializer or the lock puts them back by hand, often in a
 * finally block.
 */
using System;
using System.Linq;
using ATL;
using b;
using Xunit;

// The module's start, its exit lists, its shut-down and its lock. Each test leaves the module started.
public unsafe class StartupTests
{
	/// <summary>
	/// One digit is appended per exit function that runs, so the call order can be compared as a
	/// string. Tests set it to empty before registering.
	/// </summary>
	private static string log = "";

	private static void Zero() { log += "0"; }
	private static void One() { log += "1"; }
	private static void Two() { log += "2"; }
	private static void Three() { log += "3"; }
	/// <summary>
	/// Throws so that a failing exit function during clean-up shows up as a nested exception.
	/// </summary>
	private static void Fail() { throw new InvalidOperationException("exit function failed"); }

	/// <summary>
	/// Pins the app-domain list's begin, end and size fields and passes their addresses, so
	/// _atexit_helper can grow the list and write the new values back. It returns the helper's
	/// status, which the tests expect to be 0 for a function and -1 for null.
	/// </summary>
	private static int OnAppDomainList(delegate*<void> func)
	{
		fixed (void*** begin = &Module1.__onexitbegin_app_domain, end = &Module1.__onexitend_app_domain)
		fixed (uint* size = &Module1.__exit_list_size_app_domain)
		{
			return Module1._atexit_helper(func, size, end, begin);
		}
	}

	[Fact]
	public void TouchingTheModuleStartsItOnce()
	{
		// Touching Module1 runs its start-up; these counters show it ran for one instance.
		Assert.Equal(1, Module1.initialized);
		Assert.Equal(1, Module1.moduleCount);
		Assert.Equal(new[] { Progress.Finished, Progress.Finished, Progress.Finished, Progress.Finished },
			new[] { Module1.initializedVtables, Module1.initializedNative, Module1.initializedPerProcess, Module1.initializedPerAppDomain });
		Assert.Equal(AppDomain.CurrentDomain.IsDefaultAppDomain(), Module1.isDefaultDomain);
		Assert.True(Module1.defaultDomainInitializedPerProcess && Module1.defaultDomainInitializedNative && Module1.defaultDomainEntered);
		Assert.Equal(__scrt_native_startup_state.initialized, Module1.__scrt_current_native_startup_state);
		// The process list's begin is stored encoded, so it is checked through DecodePointer. Its
		// size field starts at 32 or more.
		Assert.True(Module1.DecodePointer(Module1.__onexitbegin_m) != null && Module1.__exit_list_size >= 32);
		Assert.True(Module1.DecodePointer(Module1.__onexitbegin_app_domain) != null);
		// Start-up hooks DomainUnload into the uninitializer, which is the path shut-down takes.
		Assert.Contains(ModuleUninitializer._ModuleUninitializer.ToArray(), h => ((EventHandler)h).Method.Name == "DomainUnload");
		Assert.True(Module1.stringManager != null);
	}

	[Fact]
	public void ExitListRunsLastFirstOnceAndGrows()
	{
		log = "";
		// A null function is refused with -1, and nothing is logged for it later.
		Assert.Equal(-1, OnAppDomainList(null));
		Assert.Equal(0, OnAppDomainList(&One));
		Assert.Equal(0, OnAppDomainList(&Two));
		Assert.Equal(0, OnAppDomainList(&Three));
		// Three plus 37 makes 40 entries, more than the 32 the list holds, so it has to grow once.
		for (int i = 0; i < 37; i++)
		{
			Assert.Equal(0, OnAppDomainList(&Zero));
		}
		// Full at 32 entries: 128 bytes grow to 256, the size from 32 to 64.
		Assert.Equal(64u, Module1.__exit_list_size_app_domain);
		// Entries run last-registered first: the 37 Zero calls, then Three, Two, One.
		Module1._app_exit_callback();
		Assert.Equal(new string('0', 37) + "321", log);
		Assert.Equal(0u, Module1.__exit_list_size_app_domain);
		// A second run finds the size at 0 and calls nothing, so the log stays at 40 characters.
		Module1._app_exit_callback();
		Assert.Equal(40, log.Length);
		// Sets the app-domain list up again so later tests can register on it.
		Module1._initatexit_app_domain();
	}

	[Fact]
	public void ShutDownRunsEachListOnceThenTheModuleRestarts()
	{
		log = "";
		Assert.Equal(0, Module1._atexit_m(&One));
		Assert.Equal(0, OnAppDomainList(&Two));
		// Unload runs the app-domain list before the process list, so Two is logged before One.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal("21", log);
		Assert.Equal(0, Module1.moduleCount);
		Assert.False(Module1.defaultDomainInitializedPerProcess || Module1.defaultDomainInitializedNative || Module1.defaultDomainInitializedNativeFromCctor);
		Assert.Equal(__scrt_native_startup_state.uninitialized, Module1.__scrt_current_native_startup_state);
		Assert.True(Module1.IsNativeInitRequired());
		Assert.Equal(0, *(int*)Module1._AtlComModule); // the class factories were released
		// A second unload calls neither list again, so the log is unchanged.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal("21", log);
		// After unload the module is put back to its uninitialized state before StartModule brings
		// the count back to 1.
		Module1.ResetUninitialized();
		Module1.StartModule();
		Assert.Equal(1, Module1.moduleCount);
		Assert.True(Module1.defaultDomainInitializedPerProcess && Module1.defaultDomainInitializedNative && Module1.defaultDomainInitializedNativeFromCctor);
		Assert.False(Module1.IsNativeInitRequired());
	}

	[Fact]
	public void AFailingStageAndAFailingCleanUp()
	{
		Assert.Equal(1, Module1.moduleCount); // started before the failure is set up
		ModuleUninitializer uninitializer = ModuleUninitializer._ModuleUninitializer;
		// With no uninitializer, the registration for unload events throws a
		// NullReferenceException inside StartModule, which wraps it in ModuleLoadException.
		ModuleUninitializer._ModuleUninitializer = null;
		try
		{
			ModuleLoadException failure = Assert.Throws<ModuleLoadException>(() => Module1.StartModule());
			Assert.Equal("The C++ module failed to load during registration for the unload events.\n", failure.Message);
			Assert.IsType<NullReferenceException>(failure.InnerException);
			Assert.Equal(1, Module1.moduleCount);

			// The clean-up of the last instance runs the process list.
			Assert.Equal(0, Module1._atexit_m(&Fail));
			// With the count at 0, this start's failure is treated as the last instance. Its
			// clean-up then calls Fail, and that second exception is carried as NestedException
			// beside the original NullReferenceException.
			Module1.moduleCount = 0;
			ModuleLoadExceptionHandlerException nested = Assert.Throws<ModuleLoadExceptionHandlerException>(() => Module1.StartModule());
			Assert.IsType<NullReferenceException>(nested.InnerException);
			Assert.Equal("exit function failed", nested.NestedException.Message);
			Assert.Equal(0u, Module1.__exit_list_size); // the process list ran and was freed
		}
		finally
		{
			ModuleUninitializer._ModuleUninitializer = uninitializer;
			// The uninitializer is restored and the per-process flag cleared before restarting, so
			// the module ends this test started with moduleCount at 1.
			Module1.defaultDomainInitializedPerProcess = false;
			Module1.StartModule();
		}
		Assert.Equal(1, Module1.moduleCount);
	}

	[Fact]
	public void LockCountsReferences()
	{
		// The lock object and reference count are saved and the handle freed, so the test starts
		// with no lock. The finally block restores both.
		object saved = Module1.GetLockObject();
		int references = Module1.lockRefCount;
		Module1.FreeLockHandle();
		Module1.lockRefCount = 0;
		try
		{
			// With no lock object, both entering and exiting report false.
			Assert.False(Module1.TryEnterLock());
			Assert.False(Module1.TryExitLock());
			Assert.True(Module1.InitLock());
			object lockObject = Module1.GetLockObject();
			// A second InitLock also succeeds and only adds a reference, giving 2.
			Assert.True(Module1.InitLock());
			Assert.Equal(2, Module1.lockRefCount);
			Assert.True(Module1.TryEnterLock());
			Assert.True(Module1.TryExitLock());
			// Dropping one of two references keeps the object. The second release clears it and
			// nulls the handle.
			Module1.ReleaseLock();
			Assert.Same(lockObject, Module1.GetLockObject());
			Module1.ReleaseLock();
			Assert.Null(Module1.GetLockObject());
			Assert.True(Module1.lockHandle == null);
		}
		finally
		{
			Module1.SetLockObject(saved);
			Module1.lockRefCount = references;
		}
	}

	[Fact]
	public void NativeInitFlagsAndResets()
	{
		Assert.False(Module1.IsNativeInitRequired());
		Module1.defaultDomainInitializedPerProcess = false;
		// Clearing the per-process flag alone is enough to make native init required again.
		Assert.True(Module1.IsNativeInitRequired());
		Module1.defaultDomainInitializedPerProcess = true;
		Assert.True(Module1.IsDefaultDomainEntered());
		Module1.ResetVtables();
		Module1.ResetNative();
		Module1.ResetPerProcess();
		Module1.ResetPerAppDomain();
		Module1.ResetIsDefaultDomain();
		Module1.ResetInitialized();
		Assert.Equal(Progress.Waiting, Module1.initializedVtables | Module1.initializedNative | Module1.initializedPerProcess | Module1.initializedPerAppDomain);
		Assert.False(Module1.isDefaultDomain);
		Assert.Equal(0, Module1.initialized);
		// The stage flags are put back to their started values by hand, so later tests see a
		// started module.
		Module1.initializedVtables = Module1.initializedNative = Module1.initializedPerProcess = Module1.initializedPerAppDomain = Progress.Finished;
		Module1.isDefaultDomain = true;
		Module1.initialized = 1;
	}
}
