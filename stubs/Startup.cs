// Stand-in for the C++/CLI start-up helpers of the module (the runtime's own code in a mixed-mode
// module). They run the stages that Module1 holds, keep its exit lists and register its unload.
using System;
using System.Runtime.InteropServices;

enum __enative_startup_state { __uninitialized, __initializing, __initialized }

internal partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool ymh, ymk, ymj, ymt;
    internal static int yml;
    internal static unsafe delegate*<void>* yol;
    internal static unsafe delegate*<void>* yok;
    internal static ulong yoj;

    // There is no native part here, so nothing asks for native set-up.
    static bool aagd() => false;

    static bool aage() => false;

    // The default domain's initializers.
    static void aagh()
    {
        defaultDomainInitState = l.Progress.State.Completed;
    }

    // Runs the start-up stages and marks the module loaded.
    static unsafe void aagv(l.LanguageSupport* a)
    {
        processInitState = l.Progress.State.Started;
        InitializeDefaultAppDomain(a);
        _initatexit_m();
        _initatexit_app_domain();
        RegisterAppDomainExit();
        appDomainInitState = l.Progress.State.Completed;
        RegisterUnloadEvents(a);
        processInitState = l.Progress.State.Completed;
        isModuleLoaded = 1;
    }

    // The last domain is gone: the process exit list runs.
    static unsafe void aagy()
    {
        NativeExitCallback(null);
    }

    static void aahj()
    {
        ymj = true;
    }

    static bool aahk() => ymj;

    static unsafe void run_exit_list(delegate*<void>* begin, delegate*<void>* end)
    {
        // Newest first.
        while (end > begin)
        {
            (*--end)();
        }
    }

    static unsafe void aahl()
    {
        run_exit_list(yol, yok);
        yok = yol;
    }

    static unsafe void aahm()
    {
        run_exit_list(__onexitbegin_app_domain, __onexitend_app_domain);
        __onexitend_app_domain = __onexitbegin_app_domain;
    }

    // What the domain's exit list does last: the module's states start over.
    static void aaho()
    {
        ResetModuleLoaded();
        ResetDomainUnloaded();
        ResetTerminating();
        ResetProcessInitState();
        ResetDefaultDomainInitState();
        ResetAppDomainInitState();
        ResetVtableInitState();
    }

    static unsafe void aahw(l.xp* a, object value)
    {
        *(long*)a = (nint)GCHandle.Alloc(value);
    }

    static void _app_exit_callback()
    {
        TryRunAppDomainExitList();
    }

    static void _exit_callback()
    {
        TryRunExitList();
    }

    // Adds f to the per-domain exit list, growing the list when it is full.
    static unsafe int _atexit_m_appdomain(delegate*<void> f)
    {
        ulong n = (ulong)(__onexitend_app_domain - __onexitbegin_app_domain);
        if (n == __exit_list_size_app_domain)
        {
            __exit_list_size_app_domain *= 2;
            __onexitbegin_app_domain = (delegate*<void>*)Marshal.ReAllocHGlobal((nint)__onexitbegin_app_domain, (nint)(__exit_list_size_app_domain * 8));
            __onexitend_app_domain = __onexitbegin_app_domain + n;
        }

        *__onexitend_app_domain++ = f;
        return 0;
    }

    // <CLR>$$<MVFX1> <CLR>$$<MV>_pinvoke_init1_double__exception____body
    static void aaja(string p0, System.Exception p1)
    {
        throw new Exception(p0, p1);
    }

    // <CLR>$$<MVFX2> <CLR>$$<MV>_pguarded_copy_constructor_sentinel<double,std::exception>
    static void aajc(System.Exception p0, System.Exception p1)
    {
        throw new Exception(p1?.Message ?? "The C++ module failed to clean up.\n", p0);
    }

    // <CLR>$$<MVFX2> <CLR>$$<MV>_pinvoke_init2_double__void__StaticEventHandler
    static void aajd(System.EventHandler p0)
    {
        AppDomain.CurrentDomain.ProcessExit += p0;
    }
}
