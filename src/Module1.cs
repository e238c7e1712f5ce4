/*
 * Declares native functions from the C runtime, Win32 DLLs, libcrypto.so.3 and a native library
 * named Program, then supplies small helpers built on them. The helpers cover allocator and time
 * wrappers, encoding and glyph lookups, file status and writing, geometry and buffer-growth
 * arithmetic, PDF token skipping, zlib checksum and bit helpers, font weight and CID limits, JPEG
 * memory and quality hooks, and XML byte classification. Many helpers only forward to an import or
 * another method with some arguments fixed. The last part handles module startup and shutdown:
 * ConstructLanguageSupport allocates a GC handle that SetRoot fills with an error message,
 * Initialize increments the shared counter yml and calls aagv, and DomainUnload or Cleanup
 * decrements yml, runs the app exit callback and calls aagy once the count reaches zero. Static
 * fields marked FixedAddressValueType hold the progress states and exit-list pointers that these
 * steps read and reset.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Progress flag for process-wide initialization; ResetProcessInitState puts it back to
    /// Unready. FixedAddressValueType keeps this static at one address for its whole lifetime, so a
    /// pointer taken to it stays valid, and the same holds for every field below.
    /// </summary>
    [FixedAddressValueType]
    internal static l.Progress.State processInitState;
    /// <summary>
    /// Cleared to false by ResetTerminating.
    /// </summary>
    [FixedAddressValueType]
    internal static bool isTerminating;
    /// <summary>
    /// Progress flag reset to Unready by ResetVtableInitState.
    /// </summary>
    [FixedAddressValueType]
    internal static l.Progress.State vtableInitState;
    /// <summary>
    /// Progress flag reset to Unready by ResetDefaultDomainInitState.
    /// </summary>
    [FixedAddressValueType]
    internal static l.Progress.State defaultDomainInitState;
    /// <summary>
    /// Becomes 1 the first time DomainUnload runs its body. It is an int rather than a bool because
    /// Interlocked.Exchange swaps it atomically, so only one caller sees the old value 0.
    /// ResetDomainUnloaded sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int isDomainUnloaded;
    /// <summary>
    /// While this is 0, DomainUnload returns at once without touching yml or running exit
    /// callbacks; ResetModuleLoaded writes 0 here.
    /// </summary>
    [FixedAddressValueType]
    internal static int isModuleLoaded;
    /// <summary>
    /// Progress flag reset to Unready by ResetAppDomainInitState.
    /// </summary>
    [FixedAddressValueType]
    internal static l.Progress.State appDomainInitState;
    /// <summary>
    /// Capacity, in entries, of the app-domain exit table. _initatexit_app_domain sets it to 32,
    /// which matches the 256 bytes it allocates when each entry is 8 bytes.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the unmanaged app-domain exit table, allocated with Marshal.AllocHGlobal in
    /// _initatexit_app_domain.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// One past the last used entry of the app-domain exit table. It starts equal to
    /// __onexitbegin_app_domain, and that equality marks the table as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Root slot of the type that InitValueRoot and GetValueRoot work on. Its first 8 bytes hold
    /// either 0 or the integer value of a GCHandle whose target is a boxed value type.
    /// </summary>
    [FixedAddressValueType]
    internal static l.xp moduleRoot;

    #region references

    /// <summary>
    /// Most libc imports and all Win32 imports below name their native export in EntryPoint, so the
    /// C# name, often a short code like aahz, can differ from the symbol. SetLastError lets
    /// Marshal.GetLastWin32Error read the error code set by the call. The libcrypto imports and
    /// most Program imports give no EntryPoint, so the runtime looks up the C# name itself.
    /// </summary>
    [DllImport("libc", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe std.ag* aahz(std.ag* p0, std.ag* p1); // operator new(unsigned int)
    [DllImport("libc", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void aaia(std.ag* p0); // operator delete(void*)
    [DllImport("libc", EntryPoint = "?strchr@@YAPADQADH@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* aaib(std.ag* p0); // strchr(char *,int)
    [DllImport("libc", EntryPoint = "??2@YAPAXIHPBDH@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe std.dh* aaic(std.dh* p0, std.dh* p1); // operator new(unsigned int,int,char const *,int)
    [DllImport("libc", EntryPoint = "??_U@YAPAXI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe std.de* aaid(std.de* p0, std.de* p1); // operator new[](unsigned int)
    [DllImport("libc", EntryPoint = "??_V@YAXPAX@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe std.dv* aaie(std.dv* p0, std.dv* p1); // operator delete[](void*)

    /// <summary>
    /// delete and aaif below bind the same entry point, so both names call one native function with
    /// one pointer argument.
    /// </summary>
    [DllImport("libc", EntryPoint = "?delete@@YAXQAX@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void delete(void* p0); // delete(void *)

    [DllImport("libc", EntryPoint = "?delete@@YAXQAX@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void aaif(void* p0); // delete(void *)

    // PLOP_close_document
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void PLOP_close_document(PLOP_s* p0, int p1);

    // PLOP_close
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void PLOP_close(PLOP_s* p0);

    // _Lockit_Lockit
    [DllImport("libc", EntryPoint = "??0_Lockit@std@@QAE@H@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe std._Lockit* aaig(std._Lockit* p0, int p1); // std::_Lockit::_Lockit(int)

    // _Lockit__Lockit
    [DllImport("libc", EntryPoint = "??1_Lockit@std@@QAE@XZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void aaih(std._Lockit* p0); // std::_Lockit::~_Lockit(void)

    // exception_exception
    [DllImport("libc", EntryPoint = "??0exception@std@@QAE@ABQBD@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe std.exception* aaii(std.exception* p0, std.exception* p1); // std::exception::exception(char const * const &)

    // exception__exception
    [DllImport("libc", EntryPoint = "??1exception@std@@UAE@XZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void aaij(std.exception* p0); // std::exception::~exception(void)

    // wcscpy
    [DllImport("libc", EntryPoint = "?wcscpy@@YAPA_WPA_WPB_W@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void aaik(char* p0, char* p1, uint p2); // wcscpy(wchar_t *,wchar_t const *)

    // strncpy
    [DllImport("libc", EntryPoint = "?strncpy@@YAPADQADPBDI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* strncpy(sbyte* p0, sbyte* p1, ulong p2); // strncpy(char *,char const *,unsigned int)

    // strncmp
    [DllImport("libc", EntryPoint = "?strncmp@@YAHPBD0I@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int strncmp(sbyte* p0, sbyte* p1, ulong p2); // strncmp(char const *,char const *,unsigned int)

    // exit
    [DllImport("libc", EntryPoint = "?exit@@YAXH@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static void exit(int p0); // exit(int)

    // realloc
    [DllImport("libc", EntryPoint = "realloc", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* realloc(void* p0, ulong p1); // realloc(void *,unsigned int)

    // longjmp
    [DllImport("libc", EntryPoint = "?longjmp@@YAXPAXH@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void longjmp(_SETJMP_FLOAT128* p0, int p1); // longjmp(void *,int)

    // strchr
    [DllImport("libc", EntryPoint = "strchr", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* abbt(sbyte* p0, int p1); // strchr(char *,int)

    // __iob_func
    [DllImport("libc", EntryPoint = "__iob_func", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe _iobuf* __iob_func();

    // malloc
    [DllImport("libc", EntryPoint = "malloc", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* malloc(ulong p0); // malloc(unsigned int)

    // free
    [DllImport("libc", EntryPoint = "free", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void free(void* p0); // free(void *)

    // PLOP_pdc_convert_string
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int plop_pdc_convert_string(pdc_core_s* p0, pdc_text_format p1, int p2, pdc_encodingvector_s* p3, byte* p4, int p5, pdc_text_format* p6, pdc_encodingvector_s* p7, byte** p8, int* p9, int p10, int p11);

    /// <summary>
    /// aaim has no EntryPoint, so it is looked up in Program under its own name. No
    /// CallingConvention is set either, so it is called with the platform's default convention.
    /// </summary>
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe long aaim(long* p0);

    /// <summary>
    /// Same lookup rule as aaim; the export searched for is aain.
    /// </summary>
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int aain(pdc_core_s* p0, pdc_digsig_parms* p1);

    // LocalFree
    [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* LocalFree(void* p0); // LocalFree(HLOCAL__ *)

    // CryptHashData
    [DllImport("advapi32.dll", EntryPoint = "CryptHashData", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int CryptHashData(ulong p0, byte* p1, uint p2, uint p3); // CryptHashData(unsigned __int64,unsigned char *,unsigned int,unsigned int)

    // PKCS7_add_signed_attribute
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int PKCS7_add_signed_attribute(pkcs7_signer_info_st* p0, int p1, int p2, void* p3);

    // X509_get_subject_name
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe X509_name_st* X509_get_subject_name(x509_st* p0);

    // PKCS12_unpack_p7data
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe stack_st* PKCS12_unpack_p7data(pkcs7_st* p0);

    // BUF_MEM_new
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe buf_mem_st* BUF_MEM_new();

    // CryptDestroyHash
    [DllImport("advapi32.dll", EntryPoint = "CryptDestroyHash", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int CryptDestroyHash(ulong p0); // CryptDestroyHash(unsigned __int64)

    // BIO_s_mem
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe bio_method_st* BIO_s_mem();

    // EVP_PKEY_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void EVP_PKEY_free(evp_pkey_st* p0);

    // PKCS7_new
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe pkcs7_st* PKCS7_new();

    // ERR_reason_error_string
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe sbyte* ERR_reason_error_string(uint p0);

    // X509_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void X509_free(x509_st* p0);

    // SHA1_Init
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int SHA1_Init(SHAstate_st* p0);

    // BIO_ctrl
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int BIO_ctrl(bio_st* p0, int p1, int p2, void* p3);

    // PKCS7_content_new
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int PKCS7_content_new(pkcs7_st* p0, int p1);

    // ERR_get_error
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static uint ERR_get_error();

    // BIO_new
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe bio_st* BIO_new(bio_method_st* p0);

    // OBJ_nid2obj
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe asn1_object_st* OBJ_nid2obj(int p0);

    // PKCS12_certbag2x509
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe x509_st* PKCS12_certbag2x509(PKCS12_SAFEBAG* p0);

    // CryptCreateHash
    [DllImport("advapi32.dll", EntryPoint = "CryptCreateHash", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int CryptCreateHash(ulong p0, uint p1, ulong p2, uint p3, ulong* p4); // CryptCreateHash(unsigned __int64,unsigned int,unsigned __int64,unsigned int,unsigned __int64 *)

    // d2i_PKCS12_bio
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe PKCS12* d2i_PKCS12_bio(bio_st* p0, PKCS12** p1);

    // CertEnumCertificatesInStore
    [DllImport("crypt32.dll", EntryPoint = "CertEnumCertificatesInStore", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe _CERT_CONTEXT* CertEnumCertificatesInStore(void* p0, _CERT_CONTEXT* p1); // CertEnumCertificatesInStore(void *,struct _CERT_CONTEXT const *)

    // ERR_free_strings
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static void ERR_free_strings();

    // PKCS12_unpack_authsafes
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe stack_st* PKCS12_unpack_authsafes(PKCS12* p0);

    // PFXImportCertStore
    [DllImport("crypt32.dll", EntryPoint = "PFXImportCertStore", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* PFXImportCertStore(_CRYPTOAPI_BLOB* p0, char* p1, uint p2); // PFXImportCertStore(struct _CRYPTOAPI_BLOB const *,wchar_t const *,unsigned int)

    // MultiByteToWideChar
    [DllImport("kernel32.dll", EntryPoint = "MultiByteToWideChar", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5); // MultiByteToWideChar(unsigned int,unsigned int,char const *,int,wchar_t *,int)

    // CryptAcquireContextA
    [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextA", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int CryptAcquireContextA(ulong* p0, sbyte* p1, sbyte* p2, uint p3, uint p4); // CryptAcquireContextA(unsigned __int64 *,char const *,char const *,unsigned int,unsigned int)

    // CertFindCertificateInStore
    [DllImport("crypt32.dll", EntryPoint = "CertFindCertificateInStore", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe _CERT_CONTEXT* CertFindCertificateInStore(void* p0, uint p1, uint p2, uint p3, void* p4, _CERT_CONTEXT* p5); // CertFindCertificateInStore(void *,unsigned int,unsigned int,unsigned int,void const *,struct _CERT_CONTEXT const *)

    // BIO_write
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int BIO_write(bio_st* p0, void* p1, int p2);

    // X509_NAME_get_text_by_NID
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int X509_NAME_get_text_by_NID(X509_name_st* p0, int p1, sbyte* p2, int p3);

    // ERR_lib_error_string
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe sbyte* ERR_lib_error_string(uint p0);

    // RAND_seed
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void RAND_seed(void* p0, int p1);

    // ERR_peek_error
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static uint ERR_peek_error();

    // sk_num
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int sk_num(stack_st* p0);

    // ERR_func_error_string
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe sbyte* ERR_func_error_string(uint p0);

    // PLOP_pdc_fsearch_fopen
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe pdc_file_s* plop_pdc_fsearch_fopen(pdc_core_s* p0, sbyte* p1, sbyte* p2, sbyte* p3, int p4);

    // ERR_load_crypto_strings
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static void ERR_load_crypto_strings();

    // d2i_X509
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe x509_st* d2i_X509(x509_st** p0, byte** p1, int p2);

    // CryptReleaseContext
    [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int CryptReleaseContext(ulong p0, uint p1); // CryptReleaseContext(unsigned __int64,unsigned int)

    // sk_value
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe sbyte* sk_value(stack_st* p0, int p1);

    // PKCS12_parse
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int PKCS12_parse(PKCS12* p0, sbyte* p1, evp_pkey_st** p2, x509_st** p3, stack_st** p4);

    // CertOpenStore
    [DllImport("crypt32.dll", EntryPoint = "CertOpenStore", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* CertOpenStore(sbyte* p0, uint p1, ulong p2, uint p3, void* p4); // CertOpenStore(char const *,unsigned int,unsigned __int64,unsigned int,void const *)

    // CryptSignMessage
    [DllImport("crypt32.dll", EntryPoint = "CryptSignMessage", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int CryptSignMessage(_CRYPT_SIGN_MESSAGE_PARA* p0, int p1, uint p2, byte** p3, uint* p4, byte* p5, uint* p6); // CryptSignMessage(struct _CRYPT_SIGN_MESSAGE_PARA *,int,unsigned int,unsigned char const * *,unsigned int *,unsigned char *,unsigned int *)

    // PKCS7_set_type
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int PKCS7_set_type(pkcs7_st* p0, int p1);

    // PKCS12_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void PKCS12_free(PKCS12* p0);

    // PKCS12_unpack_p7encdata
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe stack_st* PKCS12_unpack_p7encdata(pkcs7_st* p0, sbyte* p1, int p2);

    // PKCS7_add_signature
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe pkcs7_signer_info_st* PKCS7_add_signature(pkcs7_st* p0, x509_st* p1, evp_pkey_st* p2, env_md_st* p3);

    // PKCS7_ctrl
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int PKCS7_ctrl(pkcs7_st* p0, int p1, int p2, sbyte* p3);

    // strstr
    [DllImport("libc", EntryPoint = "strstr", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* abbs(sbyte* p0, sbyte* p1); // strstr(char const *,char const *)

    // PKCS12_PBE_add
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static void PKCS12_PBE_add();

    // OBJ_obj2nid
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int OBJ_obj2nid(asn1_object_st* p0);

    // SHA1_Final
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int SHA1_Final(byte* p0, SHAstate_st* p1);

    // PKCS7_add_certificate
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int PKCS7_add_certificate(pkcs7_st* p0, x509_st* p1);

    // SHA1_Update
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int SHA1_Update(SHAstate_st* p0, void* p1, ulong p2);

    // EVP_sha1
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe env_md_st* EVP_sha1();

    // PKCS7_dataInit
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe bio_st* PKCS7_dataInit(pkcs7_st* p0, bio_st* p1);

    // BIO_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int BIO_free(bio_st* p0);

    // EVP_add_digest
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int EVP_add_digest(env_md_st* p0);

    // PFXIsPFXBlob
    [DllImport("crypt32.dll", EntryPoint = "PFXIsPFXBlob", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int PFXIsPFXBlob(_CRYPTOAPI_BLOB* p0); // PFXIsPFXBlob(struct _CRYPTOAPI_BLOB const *)

    // BUF_MEM_grow
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int BUF_MEM_grow(buf_mem_st* p0, int p1);

    // BUF_MEM_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void BUF_MEM_free(buf_mem_st* p0);

    // RAND_status
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static int RAND_status();

    // PKCS7_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void PKCS7_free(pkcs7_st* p0);

    // CryptGetHashParam
    [DllImport("advapi32.dll", EntryPoint = "CryptGetHashParam", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int CryptGetHashParam(ulong p0, uint p1, byte* p2, uint* p3, uint p4); // CryptGetHashParam(unsigned __int64,unsigned int,unsigned char *,unsigned int *,unsigned int)

    // GetCPInfo
    [DllImport("kernel32.dll", EntryPoint = "GetCPInfo", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int GetCPInfo(uint p0, _cpinfo* p1); // GetCPInfo(unsigned int,_cpinfo *)

    // memmove
    [DllImport("libc", EntryPoint = "?memmove@@YAPAXPAX0I@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* memmove(void* p0, void* p1, ulong p2); // memmove(void *,void *,unsigned int)

    // PLOP_pdc_get_fopen_errnum
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int plop_pdc_get_fopen_errnum(pdc_core_s* p0, int p1);

    // _time64
    [DllImport("libc", EntryPoint = "time", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe long _time64(long* p0); // _time64(__time64_t *)

    // fclose
    [DllImport("libc", EntryPoint = "?fclose@@YAHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int fclose(_iobuf* p0); // fclose(struct _iobuf *)

    // getenv
    [DllImport("libc", EntryPoint = "getenv", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* getenv(sbyte* p0); // getenv(char const *)

    // _setmaxstdio
    [DllImport("libc", EntryPoint = "_setmaxstdio", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int _setmaxstdio(int p0); // _setmaxstdio(int)

    // fwrite
    [DllImport("libc", EntryPoint = "?fwrite@@YAIPBXIIPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe ulong fwrite(void* p0, ulong p1, ulong p2, _iobuf* p3); // fwrite(void const *,unsigned int,unsigned int,struct _iobuf *)

    // _telli64
    [DllImport("libc", EntryPoint = "_telli64", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static long _telli64(int p0); // _telli64(int)

    // _fileno
    [DllImport("libc", EntryPoint = "_fileno", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int _fileno(_iobuf* p0); // _fileno(struct _iobuf *)

    // CreateDirectoryA
    [DllImport("kernel32.dll", EntryPoint = "CreateDirectoryA", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int CreateDirectoryA(sbyte* p0, _SECURITY_ATTRIBUTES* p1); // CreateDirectoryA(char const *,struct _SECURITY_ATTRIBUTES *)

    // fread
    [DllImport("libc", EntryPoint = "?fread@@YAIPAXII0PAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe ulong fread(void* p0, ulong p1, ulong p2, _iobuf* p3); // fread(void *,unsigned int,unsigned int,struct _iobuf *)

    // fopen
    [DllImport("libc", EntryPoint = "?fopen@@YAPAU_iobuf@@PBD0@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe _iobuf* fopen(sbyte* p0, sbyte* p1); // fopen(char const *,char const *)

    // fsetpos
    [DllImport("libc", EntryPoint = "?fsetpos@@YAHPAU_iobuf@@PBI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int fsetpos(_iobuf* p0, long* p1); // fsetpos(struct _iobuf *,long long const *)

    // fgetc
    [DllImport("libc", EntryPoint = "?fgetc@@YAHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int fgetc(_iobuf* p0); // fgetc(struct _iobuf *)

    // errno
    [DllImport("libc", EntryPoint = "?errno@@YAPAHXZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int* _errno(); // errno(void)

    // _wfopen
    [DllImport("libc", EntryPoint = "_wfopen", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe _iobuf* _wfopen(char* p0, char* p1); // _wfopen(wchar_t const *,wchar_t const *)

    // _getpid
    [DllImport("libc", EntryPoint = "_getpid", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int _getpid(); // _getpid()

    // fgetpos
    [DllImport("libc", EntryPoint = "?fgetpos@@YAHPAU_iobuf@@PAI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int fgetpos(_iobuf* p0, long* p1); // fgetpos(struct _iobuf *,long long *)

    // ungetc
    [DllImport("libc", EntryPoint = "?ungetc@@YAHHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int ungetc(int p0, _iobuf* p1); // ungetc(int,struct _iobuf *)

    // strerror
    [DllImport("libc", EntryPoint = "?strerror@@YAPADH@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* strerror(int p0); // strerror(int)

    // _getmaxstdio
    [DllImport("libc", EntryPoint = "getdtablesize", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int _getmaxstdio(); // _getmaxstdio()

    // _lseeki64
    [DllImport("libc", EntryPoint = "_lseeki64", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static long _lseeki64(int p0, long p1, int p2); // _lseeki64(int,__int64,int)

    // feof
    [DllImport("libc", EntryPoint = "?feof@@YAHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int feof(_iobuf* p0); // feof(struct _iobuf *)

    // RegCloseKey
    [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int RegCloseKey(HKEY__* p0); // RegCloseKey(HKEY__ *)

    // RegOpenKeyExA
    [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyExA", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int RegOpenKeyExA(HKEY__* p0, sbyte* p1, uint p2, uint p3, HKEY__** p4); // RegOpenKeyExA(HKEY__ *,char const *,unsigned int,unsigned int,HKEY__ * *)

    // remove
    [DllImport("libc", EntryPoint = "?remove@@YAHPBD@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int @remove(sbyte* p0); // remove(char const *)

    // RegQueryValueExA
    [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExA", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int RegQueryValueExA(HKEY__* p0, sbyte* p1, uint* p2, uint* p3, byte* p4, uint* p5); // RegQueryValueExA(HKEY__ *,char const *,unsigned int *,unsigned int *,unsigned char *,unsigned int *)

    // fflush
    [DllImport("libc", EntryPoint = "?fflush@@YAHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int fflush(_iobuf* p0); // fflush(struct _iobuf *)

    // GetVersionExA
    [DllImport("kernel32.dll", EntryPoint = "GetVersionExA", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int GetVersionExA(_OSVERSIONINFOA* p0); // GetVersionExA(_OSVERSIONINFOA *)

    /// <summary>
    /// Same lookup rule; the Program export searched for is aaio.
    /// </summary>
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe long aaio(long* p0);

    // ASN1_BIT_STRING_get_bit
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int ASN1_BIT_STRING_get_bit(asn1_string_st* p0, int p1);

    // RSA_set_method
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int RSA_set_method(rsa_st* p0, rsa_meth_st* p1);

    // RSA_set_ex_data
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int RSA_set_ex_data(rsa_st* p0, int p1, void* p2);

    // CRYPTO_malloc
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void* CRYPTO_malloc(int p0, sbyte* p1, int p2);

    // X509_get_pubkey
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe evp_pkey_st* X509_get_pubkey(x509_st* p0);

    // OPENSSL_cleanse
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void OPENSSL_cleanse(void* p0, ulong p1);

    // CRYPTO_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void CRYPTO_free(void* p0);

    // X509_SIG_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void X509_SIG_free(X509_sig_st* p0);

    // ASN1_BIT_STRING_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void ASN1_BIT_STRING_free(asn1_string_st* p0);

    // X509_get_ext
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe X509_extension_st* X509_get_ext(x509_st* p0, int p1);

    // RSA_size
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int RSA_size(rsa_st* p0);

    // RSA_get_ex_data
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void* RSA_get_ex_data(rsa_st* p0, int p1);

    // d2i_ASN1_BIT_STRING
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe asn1_string_st* d2i_ASN1_BIT_STRING(asn1_string_st** p0, byte** p1, int p2);

    // BN_print
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int BN_print(bio_st* p0, bignum_st* p1);

    // ASN1_TYPE_get
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int ASN1_TYPE_get(asn1_type_st* p0);

    // EVP_PKEY_get1_RSA
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe rsa_st* EVP_PKEY_get1_RSA(evp_pkey_st* p0);

    // RSA_get_default_method
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe rsa_meth_st* RSA_get_default_method();

    // d2i_X509_SIG
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe X509_sig_st* d2i_X509_SIG(X509_sig_st** p0, byte** p1, int p2);

    // RSA_free
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void RSA_free(rsa_st* p0);

    // X509_get_ext_by_NID
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int X509_get_ext_by_NID(x509_st* p0, int p1, int p2);

    // RSA_public_decrypt
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int RSA_public_decrypt(int p0, byte* p1, byte* p2, rsa_st* p3, int p4);

    // difftime64
    [DllImport("libc", EntryPoint = "difftime", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static double _difftime64(long p0, long p1); // _difftime64(__time64_t,__time64_t)

    // localtime64
    [DllImport("libc", EntryPoint = "localtime", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe tm* _localtime64(long* p0); // _localtime64(__time64_t const *)

    // strcspn
    [DllImport("libc", EntryPoint = "?strcspn@@YAIPBD0@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe ulong strcspn(sbyte* p0, sbyte* p1); // strcspn(char const *,char const *)

    // _finite
    [DllImport("libc", EntryPoint = "_finite", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int _finite(double p0); // _finite(double)

    // strspn
    [DllImport("libc", EntryPoint = "?strspn@@YAIPBD0@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe ulong strspn(sbyte* p0, sbyte* p1); // strspn(char const *,char const *)

    // modf
    [DllImport("libc", EntryPoint = "modf", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe double modf(double p0, double* p1); // modf(double,double *)

    // gmtime64
    [DllImport("libc", EntryPoint = "gmtime", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe tm* _gmtime64(long* p0); // _gmtime64(__time64_t const *)

    // mktime64
    [DllImport("libc", EntryPoint = "mktime", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe long _mktime64(tm* p0); // _mktime64(tm *)

    // strncat
    [DllImport("libc", EntryPoint = "?strncat@@YAPADQADPBDI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* strncat(sbyte* p0, sbyte* p1, ulong p2); // strncat(char *,char const *,unsigned int)

    /// <summary>
    /// aais, aait and aaiu each take a PLOP_s pointer first, like PLOP_close and
    /// PLOP_close_document, and are resolved by name in Program.
    /// </summary>
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void aais(PLOP_s* p0, sbyte* p1, sbyte* p2, int p3);

    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void aait(PLOP_s* p0);

    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void aaiu(PLOP_s* p0, long p1);

    // PLOP_pdc_check_scope_core
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int plop_pdc_check_scope_core(pdc_core_s* p0, int p1, int p2, int p3, sbyte* p4, sbyte* p5, sbyte p6, uint* p7, uint* p8, uint* p9, uint* p10, sbyte* p11);

    // BIO_free_all
    [DllImport("libcrypto.so.3"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void BIO_free_all(bio_st* p0);

    /// <summary>
    /// aaix, aaiy and aaiz are resolved by name in Program; aaiy and aaiz take a PDI_s pointer
    /// first.
    /// </summary>
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void aaix(pdi_pcos_s* p0, pcos_getter p1, double* p2, sbyte** p3, int p4, sbyte* p5, sbyte* p6);

    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void aaiy(PDI_s* p0, sbyte* p1, pdi_repair p2);

    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void aaiz(PDI_s* p0, xmp_validation_mode p1);

    // putc
    [DllImport("libc", EntryPoint = "?putc@@YAHHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int putc(int p0, _iobuf* p1); // putc(int,struct _iobuf *)

    // DeleteObject
    [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int DeleteObject(void* p0); // DeleteObject(HGDIOBJ__ *)

    // ReleaseDC
    [DllImport("user32.dll", EntryPoint = "ReleaseDC", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int ReleaseDC(HWND__* p0, HDC__* p1); // ReleaseDC(HWND__ *,HDC__ *)

    // lstrcpyW
    [DllImport("kernel32.dll", EntryPoint = "lstrcpyW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe char* lstrcpyW(char* p0, char* p1); // lstrcpyW(wchar_t *,wchar_t const *)

    // CreateFontIndirectW
    [DllImport("gdi32.dll", EntryPoint = "CreateFontIndirectW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe HFONT__* CreateFontIndirectW(tagLOGFONTW* p0); // CreateFontIndirectW(tagLOGFONTW const *)

    // SelectObject
    [DllImport("gdi32.dll", EntryPoint = "SelectObject", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* SelectObject(HDC__* p0, void* p1); // SelectObject(HDC__ *,void *)

    // GetDC
    [DllImport("user32.dll", EntryPoint = "GetDC", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe HDC__* GetDC(HWND__* p0); // GetDC(HWND__ *)

    // lstrlenW
    [DllImport("kernel32.dll", EntryPoint = "lstrlenW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int lstrlenW(char* p0); // lstrlenW(wchar_t const *)

    // lstrcmpW
    [DllImport("kernel32.dll", EntryPoint = "lstrcmpW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int lstrcmpW(char* p0, char* p1); // lstrcmpW(wchar_t const *,wchar_t const *)

    // GetTextFaceW
    [DllImport("gdi32.dll", EntryPoint = "GetTextFaceW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int GetTextFaceW(HDC__* p0, int p1, char* p2); // GetTextFaceW(HDC__ *,int,wchar_t *)

    // GetFontData
    [DllImport("gdi32.dll", EntryPoint = "GetFontData", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe uint GetFontData(HDC__* p0, uint p1, uint p2, void* p3, uint p4); // GetFontData(HDC__ *,unsigned int,unsigned int,void *,unsigned int)

    // PLOP_fnt_read_CFF
    [DllImport("Program"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe int plop_fnt_read_CFF(tt_file* p0);

    // strrchr
    [DllImport("libc", EntryPoint = "?strrchr@@YAPADQADH@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe sbyte* strrchr(sbyte* p0, int p1); // strrchr(char const *,int)

    // ferror
    [DllImport("libc", EntryPoint = "?ferror@@YAHPAU_iobuf@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int ferror(_iobuf* p0); // ferror(struct _iobuf *)

    // calloc
    [DllImport("libc", EntryPoint = "calloc", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void* calloc(ulong p0, ulong p1); // calloc(unsigned int,unsigned int)

    // _wassert
    [DllImport("libc", EntryPoint = "_wassert", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe void _wassert(char* p0, char* p1, uint p2); // _wassert(wchar_t const *,wchar_t const *,unsigned int)

    // _getFiberPtrId
    [DllImport("libc"), SuppressUnmanagedCodeSecurity]
    extern public static unsafe void* _getFiberPtrId();

    // _amsg_exit
    [DllImport("libc", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static void _amsg_exit(int p0); // _amsg_exit(int)

    // __security_init_cookie
    [DllImport("libc"), SuppressUnmanagedCodeSecurity]
    extern public static void __security_init_cookie();

    // Sleep
    [DllImport("kernel32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static void Sleep(uint p0); // Sleep(unsigned int)

    // <CLR>$$<MVFX1> <CLR>$$<MV>_pinvoke_init1_double__void____body
    [DllImport("Program", EntryPoint = "?_pinvoke_init1_double__void____body@l@@$$FSMXXZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static void aaja(string p0);

    // <CLR>$$<MVFX2> <CLR>$$<MV>_pcollapse_double
    [DllImport("Program", EntryPoint = "?_pcollapse_double@l@@$$FSMXXZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static void aajb();

    // __FrameUnwindFilter
    [DllImport("libc", EntryPoint = "?__FrameUnwindFilter@@YAHPAU_EXCEPTION_POINTERS@@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0); // __FrameUnwindFilter(struct _EXCEPTION_POINTERS *)

    // terminate
    [DllImport("libc", EntryPoint = "abort", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl), System.Security.SuppressUnmanagedCodeSecurity]
    public extern static void terminate();

    #endregion  // references

    // plop_pdc_is_linebreaking_relchar
    static int plop_pdc_is_linebreaking_relchar(ushort uv)
    {
        // Returns 1 for exactly the nine code values listed in the cases and 0 for every other
        // ushort. For example, uv 10 gives 1 and uv 32 gives 0.
        switch (uv)
        {
            case 173:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 133:
            case 8232:
            case 8233:
                return 1;
        }

        return 0;
    }

    // plop_pdc_is_katakana_char
    static int plop_pdc_is_katakana_char(ushort uv) =>
        (ushort)((uint)uv - 12449u) <= 89u || (ushort)((uint)uv - 12541u) <= 2u || (ushort)((uint)uv - 12784u) <= 15u || (ushort)((uint)uv - 65382u) <= 9u || (ushort)((uint)uv - 65393u) <= 44u ? 1 : 0;

    /// <summary>
    /// Ignores opaque and caller and asks libc malloc for size bytes, so a failed allocation shows
    /// up as a null return. pdc_default_realloc and pdc_default_free share this opaque-first shape,
    /// so the three fit one allocator interface.
    /// </summary>
    static unsafe void* pdc_default_malloc(void* opaque, ulong size, sbyte* caller)
    {
        return malloc(size);
    }

    /// <summary>
    /// Forwards to libc realloc. By the C standard, a null mem acts like malloc, and on failure
    /// null is returned while the old block stays valid.
    /// </summary>
    static unsafe void* pdc_default_realloc(void* opaque, void* mem, ulong size, sbyte* caller)
    {
        return realloc(mem, size);
    }

    /// <summary>
    /// Forwards to libc free; a null mem does nothing.
    /// </summary>
    static unsafe void pdc_default_free(void* opaque, void* mem)
    {
        free(mem);
    }
    // plop_pdc_rethrow
    static unsafe void plop_pdc_rethrow(pdc_core_s* pdc)
    {
        // Re-raises through plop_pdc_error with error number -1 and no message parameters.
        // plop_pdc_get_encoding calls this after a failed insert, and plop_rethrow calls it for a
        // checked PLOP_s.
        plop_pdc_error(pdc, -1, null, null, null, null);
    }
    // plop_pdc_get_apiname
    static unsafe sbyte* plop_pdc_get_apiname(pdc_core_s* pdc)
    {
        // Reads the pointer stored in the first 8 bytes of pdc and returns that address plus 18476
        // bytes. Nothing is copied, so the result points into the block that the first field
        // refers to, and that field must be a valid pointer.
        return (sbyte*)(*(long*)pdc + 18476L);
    }
    // plop_pdc_cryptctx_delete
    static unsafe void plop_pdc_cryptctx_delete(pdc_cryptctx_s* ctx)
    {
        // ctx->pdc is evaluated as an argument before plop_pdc_free releases ctx, so the core
        // pointer is read while ctx is still live.
        plop_pdc_free(ctx->pdc, ctx);
    }
    // plop_pdc_check_permissions
    static int plop_pdc_check_permissions(int fullversion, int permissions)
    {
        // Returns 0 when the permission bits are not allowed for the given fullversion, else 1.
        // Below 150, bit 1073741824 alone makes the check fail; below 140, the combinations tested
        // next also fail. Example: fullversion 145 with permissions 512 passes both tests and
        // gives 1, while the same permissions with fullversion 130 give 0.
        if (fullversion < 150 && (permissions & 1073741824) != 0)
        {
            return 0;
        }

        if (fullversion < 140)
        {
            // Fails if 256 and 32 are both set, if 1024 and 8 are both set, or if 512 or 2048 is
            // set on its own. For example, permissions 256 alone pass, but 256 + 32 = 288 fails.
            if ((permissions & 256) != 0 && (permissions & 32) != 0 || ((permissions & 1024) != 0 && (permissions & 8) != 0 || ((permissions & 512) != 0 || (permissions & 2048) != 0)))
            {
                return 0;
            }
        }

        return 1;
    }
    // strstr
    static unsafe sbyte* strstr(sbyte* _Str, sbyte* _SubStr)
    {
        // Forwards to abbs, the import bound to libc strstr. As the C standard defines, it returns
        // null when _SubStr is absent and _Str itself when _SubStr is empty.
        return abbs(_Str, _SubStr);
    }
    // FormatMessage
    static unsafe uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, sbyte* lpBuffer, uint nSize, sbyte** Arguments)
    {
        // Passes every argument unchanged to FormatMessageA, the ANSI form.
        return FormatMessageA(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
    }
    // strchr
    static unsafe sbyte* strchr(sbyte* _Str, int _Ch)
    {
        // Forwards to abbt, the import bound to libc strchr. The search includes the terminating
        // zero, so a _Ch of 0 returns a pointer to the end of the string.
        return abbt(_Str, _Ch);
    }
    // plop_pdc_cleanup_encoding
    static unsafe void plop_pdc_cleanup_encoding(pdc_core_s* pdc, pdc_encodingvector_s* ev)
    {
        // Refreshes ev with a null third argument before freeing it. The order matters:
        // plop_pdc_refresh_encoding still reads ev, which would be freed memory if the two calls
        // were swapped.
        plop_pdc_refresh_encoding(pdc, ev, null);
        plop_pdc_free(pdc, ev);
    }

    /// <summary>
    /// Comparator over elements whose first two bytes are a ushort. Only that leading value is
    /// compared, and the result is -1, 0 or 1 in the style of C comparators. For example, 65
    /// against 66 gives -1.
    /// </summary>
    static unsafe int pdc_cmp_unicode(void* a, void* b)
    {
        ushort uvA = (*(ushort*)a);
        ushort uvB = *(ushort*)b;

        return uvA < uvB ? -1 : uvA > uvB ? 1 : 0;
    }
    // plop_pdc_find_lang_encoding
    static unsafe pdc_encoding plop_pdc_find_lang_encoding(pdc_core_s* pdc)
    {
        // Takes the encoding name from plop_pdc_get_lang_encoding and resolves it with
        // plop_pdc_find_encoding. Unlike plop_pdc_get_encoding, it attempts no insertion.
        sbyte* encoding = plop_pdc_get_lang_encoding(pdc);
        return plop_pdc_find_encoding(pdc, encoding);
    }
    // plop_pdc_get_encoding
    static unsafe pdc_encoding plop_pdc_get_encoding(pdc_core_s* pdc, sbyte* encoding, int* codepage, int verbose)
    {
        *codepage = 0;
        // codepage was zeroed first, so a name found by lookup reports codepage 0; only
        // plop_pdc_insert_encoding can write another value.
        pdc_encoding enc = plop_pdc_find_encoding(pdc, encoding);
        if (enc == pdc_encoding.pdc_encoding_notdef)
        {
            enc = plop_pdc_insert_encoding(pdc, encoding, codepage, verbose);
            // A failed insert raises through plop_pdc_rethrow only when verbose is nonzero. With
            // verbose 0 the caller receives pdc_encoding_notdef and has to check for it.
            if (enc == pdc_encoding.pdc_encoding_notdef && verbose != 0)
            {
                plop_pdc_rethrow(pdc);
            }
        }

        return enc;
    }
    // plop_pdc_get_encoding_vector
    static unsafe pdc_encodingvector_s* plop_pdc_get_encoding_vector(pdc_core_s* pdc, pdc_encoding enc)
    {
        // Returns null when there is no info record for enc; otherwise it returns the record's
        // vector field, which can itself be null.
        pdc_encoding_info_s* encinfo = plop_pdc_get_encoding_info(pdc, enc);
        return encinfo != null ? encinfo->vector : null;
    }
    // plop_pdc_insert_unicode
    static unsafe sbyte* plop_pdc_insert_unicode(pdc_core_s* pdc, ushort uv)
    {
        // Tries the existing mapping first. On a miss it registers uv with a null glyph name and
        // looks it up again, so the result is the name the registration produced, or null if the
        // second lookup also misses.
        sbyte* glyphname = plop_pdc_unicode2glyphname(pdc, uv);
        if (glyphname == null)
        {
            plop_pdc_register_glyphname(pdc, null, uv, 0);
            glyphname = plop_pdc_unicode2glyphname(pdc, uv);
        }

        return glyphname;
    }

    /// <summary>
    /// core_time, util_time and time all forward to _time64, whose entry point is libc time. A
    /// non-null _Time also receives the value.
    /// </summary>
    static unsafe long core_time(long* _Time)
    {
        return _time64(_Time);
    }
    // plop_pdc_get_maxfilehandles
    static int plop_pdc_get_maxfilehandles()
    {
        // The import named _getmaxstdio binds the entry point getdtablesize, so this returns that
        // function's value.
        return _getmaxstdio();
    }
    // plop_pdc_get_pdcptr
    static unsafe pdc_core_s* plop_pdc_get_pdcptr(pdc_file_s* sfp)
    {
        // Gives the same result as plop_pdc_file_getpdc: the core pointer stored in the file
        // record.
        return sfp->pdc;
    }
    // plop_pdc_check_fopen_errmsg
    static unsafe int plop_pdc_check_fopen_errmsg(pdc_core_s* pdc, int requested)
    {
        // Returns -1 only when requested is 0 and the last error number is 1016; every other
        // combination gives 0.
        if (requested == 0 && plop_pdc_get_errnum(pdc) == 1016)
        {
            return -1;
        }

        return 0;
    }
    // plop_pdc_check_filename
    static unsafe sbyte* plop_pdc_check_filename(pdc_core_s* pdc, sbyte* filename)
    {
        // Returns filename unchanged.
        return filename;
    }
    // plop_pdc_convert_filename
    static unsafe sbyte* plop_pdc_convert_filename(pdc_core_s* pdc, sbyte* filename, int len, sbyte* paramname, int withbom)
    {
        // Starts from flag 8192 and adds 8 when withbom is nonzero, so withbom 1 yields 8200. The
        // conversion runs with pdc_encoding_notdef and codepage 0.
        int flags = 8192;
        flags |= (withbom) != 0 ? 8 : 0;
        return plop_pdc_convert_filename_ext(pdc, filename, len, paramname, pdc_encoding.pdc_encoding_notdef, 0, flags);
    }
    // plop_pdc_file_getpdc
    static unsafe pdc_core_s* plop_pdc_file_getpdc(pdc_file_s* sfp)
    {
        return sfp->pdc;
    }
    // plop_pdc_fwrite_direct
    static unsafe ulong plop_pdc_fwrite_direct(pdc_file_s* sfp, void* ptr, ulong size)
    {
        // Uses an item size of 1, so the return value counts bytes written rather than items.
        return plop_pdc_fwrite(ptr, 1, size, sfp);
    }
    // plop_pdc_write_file
    static unsafe ulong plop_pdc_write_file(pdc_core_s* pdc, sbyte* filename, sbyte* qualifier, sbyte* content, ulong len, int flags)
    {
        // Returns 0 when plop_pdc_fopen yields null. Otherwise it writes len bytes as 1-byte items
        // and closes the file before returning. The count can be below len after a short write.
        ulong n_written = 0;
        pdc_file_s* fp = plop_pdc_fopen(pdc, filename, qualifier, null, 0, flags);
        if (fp != null)
        {
            n_written = plop_pdc_fwrite(content, 1, len, fp);
            plop_pdc_fclose(fp);
        }

        return n_written;
    }
    // plop_pdc_path_stat
    static unsafe pdc_stat plop_pdc_path_stat(pdc_core_s* pdc, sbyte* path)
    {
        // Maps GetFileAttributesA onto pdc_stat. A result of uint.MaxValue means failure; in that
        // case only last errors 2 and 3 mean pdc_not_exist, and every other error becomes
        // pdc_err_access.
        uint attrs = GetFileAttributesA(path);
        if (attrs == uint.MaxValue)
        {
            uint lastErr = GetLastError();

            switch (lastErr)
            {
                case 2:
                case 3:
                    return pdc_stat.pdc_not_exist;
                default:
                    return pdc_stat.pdc_err_access;
            }
        }
        else
        {
            // Bit 16 is tested before bit 64, so an entry with both bits set reports pdc_is_dir.
            // Example: attrs 48 has bit 16 set and gives pdc_is_dir, attrs 64 gives
            // pdc_is_special, and attrs 32 gives pdc_is_file.
            if ((attrs & 16) != 0)
            {
                return pdc_stat.pdc_is_dir;
            }
            else
            {
                return (attrs & 64) != 0 ? pdc_stat.pdc_is_special : pdc_stat.pdc_is_file;
            }
        }
    }
    // plop_pdc_fit_stampbox
    static unsafe void plop_pdc_fit_stampbox(double w, double h, double asprat, double* o_wbox, double* o_hbox, double* o_w1, double* o_h1)
    {
        // Fits a box with aspect ratio asprat into a w by h area. If asprat is at most w/h, with a
        // 1E-06 tolerance, the box is the whole area upright. If it is at most h/w, the box is the
        // area turned a quarter, with width and height swapped. Example: w 4, h 2, asprat 1.5
        // gives 1.5 <= 2 and outputs wbox 4, hbox 2, w1 0, h1 2.
        if (asprat <= w / h + 1E-06)
        {
            *o_wbox = w;
            *o_hbox = h;
            *o_w1 = 0;
            *o_h1 = h;
        }
        else if (asprat <= h / w + 1E-06)
        {
            *o_wbox = h;
            *o_hbox = w;
            *o_w1 = w;
            *o_h1 = 0;
        }
        else
        {
            double w1;
            double h1;

            // This branch is reached only when asprat exceeds both w/h and h/w. For positive w and
            // h one of those ratios is at least 1, so asprat is above 1 here and c is positive.
            // Example: w 3, h 2, asprat 2 gives c 3, h1 4/3 and w1 1/3.
            double c = ((asprat * asprat) - 1);
            h1 = ((w * asprat) - h) / c;
            w1 = ((h * asprat) - w) / c;
            double t1;
            double t2;
            // The box sides are the hypotenuses of (w - w1, h - h1) and of (w1, h1). Continuing
            // the example, t2 = 8/3 and t1 = 2/3, so wbox = sqrt(68/9) ≈ 2.749 and hbox =
            // sqrt(17/9) ≈ 1.374. Their ratio is exactly asprat, 2.
            t2 = w - w1;
            t1 = h - h1;
            *o_wbox = System.Math.Sqrt((t1 * t1) + (t2 * t2));
            *o_hbox = System.Math.Sqrt((h1 * h1) + (w1 * w1));
            *o_w1 = w1;
            *o_h1 = h1;
        }
    }

    // plop_pdc_cleanup_optionlist
    static unsafe void plop_pdc_cleanup_optionlist(pdc_core_s* pdc, pdc_resopt_s* resopt)
    {
        // A null resopt is ignored. Otherwise it is released with plop_pdc_free_tmp, not
        // plop_pdc_free.
        if (resopt != null)
        {
            plop_pdc_free_tmp(pdc, resopt);
        }
    }

    static unsafe long util_time(long* _Time)
    {
        return _time64(_Time);
    }
    // plop_pdc_get_pdf_version
    static int plop_pdc_get_pdf_version(int fullversion)
    {
        // Integer division drops the last decimal digit: fullversion 173 gives 17.
        return fullversion / 10;
    }
    // plop_pdc_get_pdf_extensionlevel
    static int plop_pdc_get_pdf_extensionlevel(int fullversion)
    {
        // Keeps only the last decimal digit, the same as fullversion % 10: 173 gives 3.
        return fullversion - fullversion / 10 * 10;
    }
    // plop_pdc_add_resource
    static unsafe void plop_pdc_add_resource(pdc_core_s* pdc, sbyte* category, sbyte* resname, sbyte* resvalue)
    {
        // Adds the resource with pdc_encoding_notdef and codepage 0 fixed.
        plop_pdc_add_resource_ext(pdc, category, resname, resvalue, pdc_encoding.pdc_encoding_notdef, 0);
    }

    static unsafe void* pdc_load_library(sbyte* filename)
    {
        // Returns the module handle from LoadLibraryA, or null if loading fails, as an untyped
        // pointer for pdc_get_proc_address.
        return LoadLibraryA(filename);
    }

    static unsafe void* pdc_get_proc_address(void* handle, sbyte* funcname)
    {
        // Casts the untyped handle back to HINSTANCE__* for GetProcAddress, which returns null
        // when funcname is not exported.
        return GetProcAddress((HINSTANCE__*)handle, funcname);
    }

    /// <summary>
    /// Computes the new capacity when a buffer of buf_size bytes must hold newlen bytes. With xcs
    /// 0, growth doubles up to 32768 bytes and then goes linear in 16384-byte steps. With a nonzero
    /// xcs, it grows by whole multiples of xcs.
    /// </summary>
    static ulong calc_buffer_size(ulong buf_size, ulong xcs, ulong newlen)
    {
        if (xcs == 0)
        {
            if (newlen <= 32768)
            {
                // Doubling happens only when the buffer is too small. Example: buf_size 1024 and
                // newlen 3000 double to 2048 and then 4096, while buf_size 4096 with newlen 3000
                // stays 4096.
                if (buf_size < newlen)
                {
                    do
                    {
                        buf_size *= 2;
                    }
                    while (buf_size < newlen);
                }
            }
            else /* linear phase */
            {
                // The result ignores buf_size and is the smallest multiple of 16384 that is at
                // least newlen. Example: newlen 40000 gives (40000 - 32768 - 1) / 16384 = 0, plus
                // 3 is 3, so 49152. Newlen 49153 gives 1 + 3 = 4, so 65536.
                buf_size = ((newlen - 32768 - 1) / 16384 + 3) * 16384;
            }
        }
        else
        {
            unchecked
            {
                // Rounds the shortfall newlen - buf_size up to whole multiples of xcs and adds
                // them to buf_size. Example: buf_size 1000, xcs 100, newlen 1250 gives (249 / 100
                // + 1) * 100 = 300, so the result is 1300.
                buf_size = ((newlen - buf_size - 1) / xcs + 1) * xcs + buf_size;
            }
        }

        return buf_size;
    }

    // plop_pdc_convert_name
    static unsafe sbyte* plop_pdc_convert_name(pdc_core_s* pdc, sbyte* name, int len, int flags)
    {
        // Converts the name with pdc_encoding_notdef and codepage 0 fixed.
        return plop_pdc_convert_name_ext(pdc, name, len, pdc_encoding.pdc_encoding_notdef, 0, flags);
    }
    // plop_pdc_check_number
    static unsafe void plop_pdc_check_number(pdc_core_s* pdc, sbyte* paramname, double dz)
    {
        // Checks dz against the fixed range -1E+18 to 1E+18.
        plop_pdc_check_number_limits(pdc, paramname, dz, -1E+18, 1E+18);
    }
    // plop_pdc_set_unsupp_error
    static unsafe void plop_pdc_set_unsupp_error(pdc_core_s* pdc, int err_config, int err_lite, int warning)
    {
        // err_config is the number reported either way. A nonzero warning sends it to
        // plop_pdc_warning; otherwise plop_pdc_error raises it.
        if (warning != 0)
        {
            plop_pdc_warning(pdc, err_config, null, null, null, null);
        }
        else
        {
            plop_pdc_error(pdc, err_config, null, null, null, null);
        }
    }

    /// <summary>
    /// difftime, gmtime, localtime, mktime and time forward to imports whose names carry a 64
    /// suffix but whose entry points are the plain libc functions with the same base name.
    /// </summary>
    static double difftime(long _Time1, long _Time2)
    {
        return _difftime64(_Time1, _Time2);
    }

    /// <summary>
    /// By the C standard, gmtime, like localtime below, returns a pointer to a shared static tm
    /// that later calls can overwrite. Its fields therefore have to be read or copied before the
    /// next such call.
    /// </summary>
    static unsafe tm* gmtime(long* _Time)
    {
        return _gmtime64(_Time);
    }

    static unsafe tm* localtime(long* _Time)
    {
        return _localtime64(_Time);
    }

    /// <summary>
    /// By the C standard, mktime normalizes the fields of *_Tm in place and returns -1 when the
    /// time cannot be represented.
    /// </summary>
    static unsafe long mktime(tm* _Tm)
    {
        return _mktime64(_Tm);
    }

    static unsafe long time(long* _Time)
    {
        return _time64(_Time);
    }
    // plop_pdc_getenv
    static unsafe sbyte* plop_pdc_getenv(sbyte* name)
    {
        // Returns libc getenv's pointer into the environment, or null when name is unset; the text
        // is not copied.
        return getenv(name);
    }
    // plop_pdc_logg_isprint
    static int plop_pdc_logg_isprint(int c)
    {
        // Counts 32 to 126, and 160 and above, as printable. Values 127 to 159 and everything
        // below 32, including negatives, are not. Example: 65 gives 1, 127 gives 0 and 200 gives
        // 1.
        if (c >= 32)
        {
            if (c < 127 || c >= 160)
            {
                return 1;
            }
        }

        return 0;
    }
    // plop_pdc_cleanup_stringlist
    static unsafe void plop_pdc_cleanup_stringlist(pdc_core_s* pdc, sbyte** stringlist)
    {
        // A null list is ignored. Only the block that the first slot points to is freed, followed
        // by the pointer array; this call does not release memory behind any further slots.
        if (stringlist != null)
        {
            sbyte* gptr = *stringlist;
            if (gptr != null)
            {
                plop_pdc_free(pdc, gptr);
            }

            plop_pdc_free(pdc, stringlist);
        }
    }
    // plop_pdc_vfprintf
    static unsafe int plop_pdc_vfprintf(pdc_core_s* pdc, pdc_file_s* sfp, sbyte* format, sbyte* args)
    {
        // The three formatters all go through pdc_vxprintf and differ only in the limit. This one
        // writes to sfp with pdc_limit_none and no buffer.
        return pdc_vxprintf(pdc, 0, pdc_limitkind.pdc_limit_none, (sbyte*)0, 0, sfp, format, args);
    }
    // plop_pdc_vsprintf
    static unsafe int plop_pdc_vsprintf(pdc_core_s* pdc, int flags, sbyte* buf, sbyte* format, sbyte* args)
    {
        // Writes into buf under pdc_limit_sprintf with a fixed limit of 4096, so buf needs room
        // for that limit; flags is passed through.
        return pdc_vxprintf(pdc, flags, pdc_limitkind.pdc_limit_sprintf, buf, 4096, (pdc_file_s*)0, format, args);
    }
    // plop_pdc_vsnprintf
    static unsafe int plop_pdc_vsnprintf(pdc_core_s* pdc, sbyte* buf, ulong size, sbyte* format, sbyte* args)
    {
        // Writes into buf under pdc_limit_snprintf with the caller's size as the limit; no file is
        // involved.
        return pdc_vxprintf(pdc, 0, pdc_limitkind.pdc_limit_snprintf, buf, size, (pdc_file_s*)0, format, args);
    }
    // plop_pdc_get_name_treebranch
    static unsafe sbyte* plop_pdc_get_name_treebranch(pdc_branch_s* branch)
    {
        // Returns the branch's stored name pointer, not a copy.
        return (*branch).name;
    }
    // plop_pdc_xmp_get_padding_len
    static int plop_pdc_xmp_get_padding_len() =>
        2048;

    // plop_pdc_xmp_get_header
    static unsafe sbyte* plop_pdc_xmp_get_header()
    {
        // Returns the address of pjl as a string pointer.
        return (sbyte*)pjl;
    }
    // plop_pdc_xmp_create_packet
    static unsafe xmp_packet_s* plop_pdc_xmp_create_packet(pdc_core_s* pdc, xmp_owner owner, xmp_version version, xmp_validation_mode xmpvalidate, int pdfa_status, int validate_text)
    {
        // Create and create-empty differ only in the sixth argument to pdc_xmp_new_packet: 1 here,
        // 0 in plop_pdc_xmp_create_empty_packet.
        return pdc_xmp_new_packet(pdc, owner, version, xmpvalidate, pdfa_status, 1, validate_text);
    }
    // plop_pdc_xmp_create_empty_packet
    static unsafe xmp_packet_s* plop_pdc_xmp_create_empty_packet(pdc_core_s* pdc, xmp_owner owner, xmp_version version, xmp_validation_mode xmpvalidate, int pdfa_status, int validate_text)
    {
        return pdc_xmp_new_packet(pdc, owner, version, xmpvalidate, pdfa_status, 0, validate_text);
    }

    /// <summary>
    /// Returns 1 when type contains all bits of ptrm_tagLanguage, of ptrm_tagDate or of
    /// ptrm_tagBoolean, and 0 when none of the three is fully present.
    /// </summary>
    static int xmp_is_tagged_type(xmp_property_type type) =>
            (type & xmp_property_type.ptrm_tagLanguage) != xmp_property_type.ptrm_tagLanguage && (type & xmp_property_type.ptrm_tagDate) != xmp_property_type.ptrm_tagDate && (type & xmp_property_type.ptrm_tagBoolean) != xmp_property_type.ptrm_tagBoolean ? 0 : 1;

    /// <summary>
    /// Character-data callback that discards what it receives.
    /// </summary>
    static unsafe void xml_data_handler(void* userData, sbyte* data)
    {
    }

    /// <summary>
    /// Counts how many right shifts empty the value, which is the position of its highest set bit.
    /// n is first cut to its low 32 bits: 5 gives 3, 0 gives 0 and -1 gives 32.
    /// </summary>
    static int bit_length(long n)
    {
        uint value = (uint)n;
        int bits = 0;

        while (value != 0)
        {
            value >>= 1;
            bits++;
        }

        return bits;
    }

    /// <summary>
    /// Rounds a bit count up to whole bytes: 9 bits give 2, 8 give 1 and 0 give 0.
    /// </summary>
    static int bits_to_bytes(int n_bits) =>
        (n_bits + 7) / 8;

    // plop_pl_optimize
    static unsafe void plop_pl_optimize(PDI_s* pi, int optim, int make_sltab)
    {
        // Runs pdi_optimize with the caller's options first, then calls
        // plop_pdi_src_activate_redir on the same PDI_s.
        pdi_optimize(pi, optim, make_sltab);
        plop_pdi_src_activate_redir(pi);
    }
    // PLOP_utf16_to_utf8
    static unsafe sbyte* plop_pl__utf16_to_utf8(PLOP_s* plop, sbyte* utf16string, int len, int* size)
    {
        // Converts through plop's core object with the fixed flag value 1056778; size is passed
        // through to the conversion.
        return plop_pdc_utf16_to_utf8(plop->pdc, utf16string, len, 1056778, size);
    }
    // PLOP_utf8_to_utf16
    static unsafe sbyte* plop_pl__utf8_to_utf16(PLOP_s* plop, sbyte* utf8string, sbyte* format, int* size)
    {
        // Same pattern as plop_pl__utf16_to_utf8, but with flag value 1056768 and a format given
        // by the caller.
        return plop_pdc_utf8_to_utf16(plop->pdc, utf8string, format, 1056768, size);
    }
    // PLOP_close
    static unsafe void plop_pl__close(PLOP_s* plop)
    {
        // Closing consists of closing the current document with option 0.
        plop_pl__close_document(plop, 0);
    }
    // PLOP_new
    static unsafe PLOP_s* PLOP_new()
    {
        // Creates an instance with both arguments null.
        return plop_pl__new(null, null);
    }
    // PLOP_jbuf
    static unsafe plop_jmpbuf* plop_jbuf(PLOP_s* plop)
    {
        // plop_jbuf, plop_exit_try, plop_catch and plop_rethrow all call plop_pdc_check_context
        // first. When the check fails they fall back to, respectively, null, doing nothing, 0 and
        // doing nothing, so a handle that fails the check never reaches the core.
        if (plop_pdc_check_context(plop) != 0)
        {
            return (plop_jmpbuf*)plop_pdc_jbuf(plop->pdc);
        }
        else
        {
            return null;
        }
    }
    // PLOP_exit_try
    static unsafe void plop_exit_try(PLOP_s* plop)
    {
        if (plop_pdc_check_context(plop) != 0)
        {
            plop_pdc_exit_try(plop->pdc);
        }
    }
    // PLOP_catch
    static unsafe int plop_catch(PLOP_s* plop)
    {
        return plop_pdc_check_context(plop) != 0 ? plop_pdc_catch_extern(plop->pdc) : 0;
    }
    // PLOP_rethrow
    static unsafe void plop_rethrow(PLOP_s* plop)
    {
        if (plop_pdc_check_context(plop) != 0)
        {
            plop_pdc_rethrow(plop->pdc);
        }
    }
    // PLOP_PDI_reset_output
    static unsafe void plop_PDI_reset_output(PDI_s* pi)
    {
        // Resets the source cache of pi.
        plop_pdi_src_reset_cache(pi);
    }

    // PLOP_PDI_get_filename
    static unsafe sbyte* plop_PDI_get_filename(PDI_s* pi)
    {
        // Returns the source file name pointer from plop_pdi_src_fname.
        return plop_pdi_src_fname(pi);
    }

    // plop_pdi_copy_pair
    static unsafe void plop_pdi_copy_pair(pdc_output_s* dst, PDI_s* src, pdi_copy_strategy cs)
    {
        // svalue and len are captured before the condition below advances the source, so the name
        // written in the copy branch is the one that was current on entry.
        sbyte* svalue = plop_pdi_src_sval(src);
        int len = plop_pdi_src_ival(src);
        // plop_pdi_src_ntok runs as part of this test, so the source moves one token before either
        // branch. Because && short-circuits, is_excl is consulted only when that token is a name.
        // An excluded pair advances one further token instead of being copied.
        if (plop_pdi_src_ntok(src) == pdi_token.PDI_TOKEN_NAME && plop_pdi_src_is_excl(src, plop_pdi_src_ival(src)) != 0)
        {
            _ = plop_pdi_src_ntok(src);
        }
        else
        {
            // Writes the key name with its length, then copies the following object with a last
            // argument of 1.
            plop_pdc_put_pdfname(dst, svalue, (ulong)len);
            plop_pdi_copy_obj(dst, src, cs, 1);
        }
    }

    /// <summary>
    /// Writes 2 into the first int of the stream and returns the same pointer so the call can be
    /// chained.
    /// </summary>
    static unsafe pdi_istream_s* istream_set_state(pdi_istream_s* @is)
    {
        *(int*)@is = 2;
        return @is;
    }

    /// <summary>
    /// Empty source init and term hooks that fill callback slots with no work.
    /// </summary>
    static unsafe void source_init_noop(jpeg_decompress_struct* dc_info)
    {
    }

    static unsafe void source_term_noop(jpeg_decompress_struct* dc_info)
    {
    }

    /// <summary>
    /// Returns whichever of a, b and c is closest to the estimate a + b - c, which is the PNG Paeth
    /// rule.
    /// </summary>
    static int paeth_predictor(int a, int b, int c)
    {
        int p;
        int pa;
        int pb;
        int pc;

        // The unchecked block keeps the estimate from throwing if the arithmetic overflows.
        p = unchecked((int)((uint)a - (uint)c + (uint)b));
        pa = p - a;
        if (pa < 0)
        {
            pa = -pa;
        }

        pb = p - b;
        if (pb < 0)
        {
            pb = -pb;
        }

        pc = p - c;
        if (pc < 0)
        {
            pc = -pc;
        }

        // Ties go to a, then b, then c. Example: a 10, b 20, c 15 gives p 15 and distances 5, 5
        // and 0, so c wins; with all three inputs equal every distance is 0 and a wins.
        if (pa <= pb && pa <= pc)
        {
            return a;
        }
        else if (pb <= pc)
        {
            return b;
        }
        else
        {
            return c;
        }
    }

    /// <summary>
    /// Returns 1 only for the Text, Font, XObject and Metadata names.
    /// </summary>
    static int is_special_name(pdi_nameid filter)
    {
        switch (filter)
        {
            case pdi_nameid.PDI_NAME_Text:
            case pdi_nameid.PDI_NAME_Font:
            case pdi_nameid.PDI_NAME_XObject:
            case pdi_nameid.PDI_NAME_Metadata:
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Skips n key/value pairs. The first plop_pdi_src_ntok call advances one token, and n is
    /// doubled because each pair is two objects. The loop stops early at the dictionary end, and
    /// the method then returns 0. It returns 1 when all 2n objects were skipped; n 0 returns 1 at
    /// once.
    /// </summary>
    static unsafe int skip_dict_pairs(PDI_s* pi, int n)
    {
        pdi_token tok;

        _ = plop_pdi_src_ntok(pi);

        n += n;

        while (n > 0)
        {
            tok = plop_pdi_src_ctok(pi);

            if (tok == pdi_token.PDI_TOKEN_DICT_END)
            {
                break;
            }

            plop_pdi_src_skip_obj(pi, null);
            n--;
        }

        if (n <= 0)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// The location items reset their pdi_fileloc on init, have nothing to clean up and report 0
    /// from get. The redir, scaled, rounded, iattr and max items all follow this pattern.
    /// </summary>
    static unsafe void redir_item_init(void* item)
    {
        plop_pdi_src_loc_reset((pdi_fileloc*)item);
    }

    static unsafe void redir_item_cleanup(pcos_rctx_s* prc, void* item)
    {
    }

    static unsafe int redir_item_get(void* item, pcos_getter_parms* gp, sbyte* scan)
    {
        return 0;
    }

    static unsafe void scaled_item_init(void* item)
    {
        plop_pdi_src_loc_reset((pdi_fileloc*)item);
    }

    static unsafe void scaled_item_cleanup(pcos_rctx_s* prc, void* item)
    {
    }

    static unsafe int scaled_item_get(void* item, pcos_getter_parms* gp, sbyte* scan)
    {
        return 0;
    }

    static unsafe void rounded_item_init(void* item)
    {
        plop_pdi_src_loc_reset((pdi_fileloc*)item);
    }

    static unsafe void rounded_item_cleanup(pcos_rctx_s* prc, void* item)
    {
    }

    static unsafe int rounded_item_get(void* item, pcos_getter_parms* gp, sbyte* scan)
    {
        return 0;
    }

    /// <summary>
    /// Unlike the location items, image items pass their data to pcos_image_cleanup.
    /// </summary>
    static unsafe void image_item_cleanup(pcos_rctx_s* prc, void* item)
    {
        pcos_image_cleanup(prc, (pcos_image_hl*)item);
    }

    static unsafe void iattr_item_init(void* item)
    {
        plop_pdi_src_loc_reset((pdi_fileloc*)item);
    }

    static unsafe void iattr_item_cleanup(pcos_rctx_s* prc, void* item)
    {
    }

    static unsafe int iattr_item_get(void* item, pcos_getter_parms* gp, sbyte* scan)
    {
        return 0;
    }

    static unsafe void max_item_init(void* item)
    {
        plop_pdi_src_loc_reset((pdi_fileloc*)item);
    }

    static unsafe void max_item_cleanup(pcos_rctx_s* prc, void* item)
    {
    }

    static unsafe int max_item_get(void* item, pcos_getter_parms* gp, sbyte* scan)
    {
        return 0;
    }

    /// <summary>
    /// int items also have an empty cleanup and report 0 from get; int_item_init starts them at -1.
    /// </summary>
    static unsafe void int_item_cleanup(pcos_rctx_s* prc, void* item)
    {
    }

    static unsafe int int_item_get(void* item, pcos_getter_parms* gp, sbyte* scan)
    {
        return 0;
    }

    /// <summary>
    /// Linear scan that returns the index of the first entry that plop_pdi_src_equ_loc reports
    /// equal to loc. It returns -1 when nothing matches or the table is empty.
    /// </summary>
    static unsafe int find_loc(pdc_vtr_s* table, pdi_fileloc* loc)
    {
        int i;
        int n = plop_pdc_vtr_size(table);

        for (i = 0; i < n; i++)
        {
            if (plop_pdi_src_equ_loc(loc, (pdi_fileloc*)plop_pdc__vtr_at(table, i)) != 0)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same scan, keyed on the int at the start of each entry; the first match wins, and -1 means
    /// absent.
    /// </summary>
    static unsafe int find_res_id(pdc_vtr_s* table, int res_id)
    {
        int i;
        int n = plop_pdc_vtr_size(table);

        for (i = 0; i < n; i++)
        {
            if (*(int*)plop_pdc__vtr_at(table, i) == res_id)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Each item is a 64-bit handle, and 0 means there is nothing to delete.
    /// </summary>
    static unsafe void bstr_item_release(void* ctx, void* item)
    {
        ulong bs = *(ulong*)item;
        if (bs != 0)
        {
            plop_pdc_bs_delete(bs);
        }
    }

    /// <summary>
    /// Forwards to plop_pdi_src_search_dict unchanged.
    /// </summary>
    static unsafe int plop_pdi_src_search_dict_native(PDI_s* pi, sbyte* name)
    {
        return plop_pdi_src_search_dict(pi, name);
    }

    /// <summary>
    /// A location counts as valid when its first int is nonzero.
    /// </summary>
    static unsafe int plop_pdi_src_loc_valid(pdi_fileloc* loc) =>
        (*(int*)loc) != 0 ? 1 : 0;

    // plop_pdi_unxtok
    static unsafe void plop_pdi_unxtok(PDI_s* pi)
    {
        // Reports an unexpected token. A TOKEN_OTHER gives error 4362 with no parameter; any other
        // token gives 4364 with the token's string value.
        if (plop_pdi_src_ctok(pi) == pdi_token.PDI_TOKEN_OTHER)
        {
            plop_pdi_error(pi, 4362, null, null);
        }
        else
        {
            plop_pdi_error(pi, 4364, plop_pdi_src_sval(pi), null);
        }
    }

    /// <summary>
    /// Skips one object. When that object is a dictionary followed by stream content, the stream
    /// for obj_id is skipped as well.
    /// </summary>
    static unsafe void skip_stream_object(PDI_s* pi, int obj_id)
    {
        // Anything that is not a dictionary is skipped as a single object.
        if (plop_pdi_src_ctok(pi) != pdi_token.PDI_TOKEN_DICT)
        {
            plop_pdi_src_skip_obj(pi, null);
            return;
        }

        // Steps past the dictionary opening so that the first key becomes current.
        _ = plop_pdi_src_ntok(pi);

        // Each key is a name: the source steps to its value and skips it.
        if (plop_pdi_src_ctok(pi) == pdi_token.PDI_TOKEN_NAME)
        {
            // Each pass moves from a key to its value and skips the value; the loop ends at the
            // first token that is not a name.
            do
            {
                _ = plop_pdi_src_ntok(pi);
                plop_pdi_src_skip_obj(pi, null);
            }
            while (plop_pdi_src_ctok(pi) == pdi_token.PDI_TOKEN_NAME);
        }

        // This ntok consumes the token after the dictionary. If that token does not start stream
        // content, the object has no stream and the method returns.
        if (plop_pdi_src_ntok(pi) != pdi_token.PDI_TOKEN_CONT_START)
        {
            return;
        }

        plop_pdi_src_skip_stream(pi, obj_id);
    }

    /// <summary>
    /// Starts an int item at -1 rather than 0.
    /// </summary>
    static unsafe void int_item_init(void* item)
    {
        *(int*)item = -1;
    }

    /// <summary>
    /// Combines the Adler-32 checksums of two pieces into the checksum of their concatenation,
    /// given the length of the second piece. All sums are kept modulo 65521, the Adler-32 modulus;
    /// both halves of each input are expected to be already reduced.
    /// </summary>
    static uint plop_z_adler32_combine(uint adler1, uint adler2, int len2)
    {
        uint sum1;
        uint sum2;
        uint rem;

        unchecked
        {
            // Example: adler1 1, the checksum of empty input, makes sum1 1 and sum2 rem. The later
            // additions cancel rem, so the result equals adler2, as joining an empty first piece
            // should.
            rem = (uint)len2 % 65521u;
            sum1 = adler1 & 65535u;
            sum2 = rem * sum1;
            sum2 %= 65521u;
            // 65521 - 1 and 65521 - rem are added so the unsigned sums never drop below zero. The
            // conditional subtractions below bring them back under the modulus.
            sum1 += (adler2 & 65535u) + 65521 - 1;
            sum2 += (adler1 >> 16) + (adler2 >> 16) + 65521u - rem;

            // sum1 is below 3 * 65521 at this point, so two subtractions are enough.
            if (sum1 >= 65521u)
            {
                sum1 -= 65521;

                if (sum1 >= 65521u)
                {
                    sum1 -= 65521;
                }
            }

            // sum2 is below 4 * 65521 at this point, so subtracting twice the modulus and then
            // once more covers every case.
            if (sum2 >= 65521u * 2)
            {
                sum2 -= 65521 * 2;
            }

            if (sum2 >= 65521u)
            {
                sum2 -= 65521;
            }

            // sum2 goes into the high 16 bits and sum1 into the low 16.
            return (sum2 << 16) | sum1;
        }
    }

    // plop_z_compress
    static unsafe int plop_z_compress(byte* dest, uint* destLen, byte* source, uint sourceLen)
    {
        // destLen carries the buffer size in and the compressed size out, as in zlib's compress.
        return plop_z_compress2(dest, destLen, source, sourceLen, -1 /*Z_DEFAULT_COMPRESSION*/);
    }

    // plop_z_compressBound
    static uint plop_z_compressBound(uint sourceLen)
    {
        // Upper bound on the compressed size. 4096 bytes give 4096 + 1 + 0 + 11 = 4108, and 16384
        // give 16384 + 4 + 1 + 11 = 16400.
        return sourceLen + (sourceLen >> 12) + (sourceLen >> 14) + 11;
    }

    // plop_z_crc32
    static unsafe uint plop_z_crc32(uint crc, byte* buf, uint len)
    {
        // A null buf returns 0 whatever crc is, which gives the starting checksum value.
        if (buf == null)
        {
            return 0;
        }

        return crc32(crc, buf, len);
    }

    // plop_z_deflateInit_
    static unsafe int plop_z_deflateInit_(z_stream_s* strm, int level, sbyte* version, int stream_size)
    {
        // Fixes every argument of plop_z_deflateInit2_ except level, version and stream_size.
        return plop_z_deflateInit2_(strm, level, 8, 15, 8, 0, version, stream_size);
    }

    // plop_z_inflateInit_
    static unsafe int plop_z_inflateInit_(z_stream_s* strm, sbyte* version, int stream_size)
    {
        // Passes 15 as the only fixed argument to plop_z_inflateInit2_.
        return plop_z_inflateInit2_(strm, 15, version, stream_size);
    }

    static void z_noop()
    {
    }

    // Reverse the first len bits of a code
    static uint bi_reverse(uint code, int len)
    {
        // Each step moves the low bit of code into res and shifts res left, which leaves one extra
        // shift that the final >>= 1 undoes. Example: code 6 (110) with len 3 takes res through 0,
        // 2 and 6, then 3 (011). Because the loop is do-while, a len of 0 or less still processes
        // one bit.
        unchecked
        {
            uint res = 0;
            do
            {
                res |= code & 1;
                code >>= 1;
                res <<= 1;
            }
            while (--len > 0);

            res >>= 1;
            return res;
        }
    }

    // plop_z_zlibCompileFlags
    static uint plop_z_zlibCompileFlags()
    {
        // Reports the fixed flag word 357.
        return 357;
    }

    // plop_z_zcalloc
    static unsafe void* plop_z_zcalloc(void* opaque, uint items, uint size)
    {
        // Takes items * size bytes from malloc, so the block's contents start undefined; opaque is
        // ignored.
        return malloc(items * size);
    }

    // plop_z_zcfree
    static unsafe void plop_z_zcfree(void* opaque, void* ptr)
    {
        // Frees with libc free; opaque is ignored.
        free(ptr);
    }

    /// <summary>
    /// Starts a pointer item as null.
    /// </summary>
    static unsafe void ptr_item_init(void* item)
    {
        *(long*)item = (long)((sbyte*)null);
    }

    /// <summary>
    /// Frees the stored pointer through plop_pdc_free, with ctx used as the core, and skips a null
    /// pointer. The slot itself is not cleared.
    /// </summary>
    static unsafe void ptr_item_release(void* ctx, void* item)
    {
        void* gptr = *(void**)item;
        if (gptr != null)
        {
            plop_pdc_free((pdc_core_s*)ctx, gptr);
        }
    }

    // plop_fnt_get_maxcid
    static int plop_fnt_get_maxcid(int charcoll, int supplement)
    {
        // Returns the highest CID for a character collection and supplement. Collections 1 to 4
        // each have a table in which unlisted supplements, negative ones included, fall to the
        // default. Collections 5 and 6 share 30000, and any other collection gives 0. Example:
        // charcoll 2 with supplement 5 reaches the default and, since 5 is not 3, returns 29063.
        switch (charcoll)
        {
            case 1:
                switch (supplement)
                {
                    case 0:
                        return 8283;
                    case 1:
                        return 8358;
                    case 2:
                        return 8719;
                    case 3:
                        return 9353;
                    case 4:
                        return 15443;
                    case 5:
                        return 20316;
                    default:
                        return 23057;
                }

            case 2:
                switch (supplement)
                {
                    case 0:
                        return 7716;
                    case 1:
                        return 9896;
                    case 2:
                        return 22126;
                    default:
                        return supplement == 3 ? 22352 : 29063;
                }

            case 3:
                switch (supplement)
                {
                    case 0:
                        return 14098;
                    case 1:
                        return 17407;
                    case 2:
                        return 17600;
                    default:
                        return supplement == 3 ? 18845 : 18964;
                }

            case 4:
                switch (supplement)
                {
                    case 0:
                        return 9332;
                    case 1:
                        return 18154;
                    default:
                        return 18351;
                }

            case 5:
            case 6:
                return 30000;
        }

        return 0;
    }

    /// <summary>
    /// A one-byte token yields that byte; any other length reads the first two bytes big-endian, so
    /// the result lies between 0 and 65535.
    /// </summary>
    static unsafe int scan_code_value(pdc_scanner_s* sc)
    {
        unchecked
        {
            byte* gptr = plop_pdc_scn_sval(sc);

            return (ushort)(plop_pdc_scn_ival(sc) == 1 ? *gptr : plop_pdc_get_be_ushort(gptr));
        }
    }

    /// <summary>
    /// Forwards to plop_fnt_load_cmap_internal unchanged; plop_fnt_get_cmap_cid does the same with
    /// plop_fnt_get_cmap_cid_internal.
    /// </summary>
    static unsafe int plop_fnt_load_cmap(fnt_cmap_stack_s* cmst, sbyte* cmapname, fnt_cmaptype cmaptype)
    {
        return plop_fnt_load_cmap_internal(cmst, cmapname, cmaptype);
    }

    static unsafe int plop_fnt_get_cmap_cid(fnt_cmap_stack_s* cmst, fnt_cmap_s* cmap, byte* codelist, int* ic, int len)
    {
        return plop_fnt_get_cmap_cid_internal(cmst, cmap, codelist, ic, len);
    }

    /// <summary>
    /// The first field of metrics is a pointer that is freed and then set to null, so a second call
    /// finds null and does nothing.
    /// </summary>
    static unsafe void fnt_metrics_cleanup(pdc_core_s* pdc, fnt_font_metrics_s* metrics)
    {
        void* gptr = *(void**)metrics;

        if (gptr != null)
        {
            plop_pdc_free(pdc, gptr);
            *(void**)metrics = null;
        }
    }

    /// <summary>
    /// Compares instead of subtracting, so extreme pairs such as int.MinValue and 1 cannot wrap;
    /// the result is -1, 0 or 1.
    /// </summary>
    static unsafe int cmp_int(void* a, void* b)
    {
        unchecked
        {
            int i1;
            int i2;

            i1 = *(int*)a;
            i2 = *(int*)b;

            return i1 < i2 ? -1 : i1 > i2 ? 1 : 0;
        }
    }

    /// <summary>
    /// Normalizes a weight. -1234567890 becomes 400, values above 1000 become 1000, and values of
    /// 10 or less are read as hundreds and returned at once. Everything else is cut down to whole
    /// hundreds. Examples: 450 gives 400, 1500 gives 1000, 7 gives 700 and 0 gives 0.
    /// </summary>
    static int plop_fnt_check_weight(int weight)
    {
        unchecked
        {
            if (weight == -1234567890)
            {
                weight = 400;
            }
            else if (weight > 1000)
            {
                weight = 1000;
            }
            else if (weight <= 10)
            {
                return weight * 100;
            }

            weight = weight / 100 * 100;
            return weight;
        }
    }

    /// <summary>
    /// Only bit 0 matters: set gives 700, clear gives 400.
    /// </summary>
    static int plop_fnt_macfontstyle2weight(int macfontstyle) =>
        (macfontstyle & 1) == 0 ? 400 : 700;

    /// <summary>
    /// stemv is (weight / 65)^2 + 50, rounded. Weight 400 gives about 37.87 + 50.5, so 88.
    /// </summary>
    static int plop_fnt_weight2stemv(int weight)
    {
        unchecked
        {
            double t = weight / 65.0;

            return (int)(t * t + 50.0 + 0.5);
        }
    }

    /// <summary>
    /// Inverts plop_fnt_weight2stemv with rounding. stemv 88 gives sqrt(38) * 65 + 0.5 ≈ 401, so
    /// the round trip from 400 ends 1 higher. A stemv of 50 or less gives 0.
    /// </summary>
    static int plop_fnt_stemv2weight(int stemv)
    {
        unchecked
        {
            int weight = 0;
            double t;

            t = stemv - 50.0;
            if (t > 0)
            {
                weight = (int)(System.Math.Sqrt(t) * 65.0 + 0.5);
            }

            return weight;
        }
    }
    // plop_fnt_get_hostfontfile
    static unsafe sbyte* plop_fnt_get_hostfontfile(fnt_font_s* font)
    {
        // Always returns null.
        return null;
    }

    /// <summary>
    /// flags has all bits set when copytable is nonzero and is 0 when copytable is 0, since
    /// ~uint.MaxValue is 0. The table itself comes from plop_tt_get_tab.
    /// </summary>
    static unsafe void* plop_tt_read_tab(tt_file* ttf, sbyte* tag, int copytable)
    {
        unchecked
        {
            uint flags;

            flags = uint.MaxValue;
            if (copytable == 0)
            {
                flags = ~(uint)flags;
            }

            return plop_tt_get_tab(ttf, tag, flags, 0, null);
        }
    }

    /// <summary>
    /// Compress and decompress structs are passed to the shared plop_jpeg_destroy and
    /// plop_jpeg_abort as jpeg_common_struct; the three similar wrappers below do the same.
    /// </summary>
    static unsafe void plop_jpeg_destroy_compress(jpeg_compress_struct* cinfo)
    {
        plop_jpeg_destroy((jpeg_common_struct*)cinfo);
    }

    static unsafe void plop_jpeg_abort_compress(jpeg_compress_struct* cinfo)
    {
        plop_jpeg_abort((jpeg_common_struct*)cinfo);
    }

    /// <summary>
    /// Empty hook. write_tables_noop, finish_noop, compress_noop and the decompress no-ops below
    /// all fill their slots with no work.
    /// </summary>
    static unsafe void write_tables_noop(jpeg_compress_struct* cinfo)
    {
    }

    /// <summary>
    /// Example: value 4660 emits 18 and then 52.
    /// </summary>
    static unsafe void emit_2bytes(jpeg_compress_struct* cinfo, int value)
    {
        /* Emit value in motorola byte order */
        emit_byte(cinfo, unchecked((value >> 8) & 255));
        emit_byte(cinfo, unchecked(value & 255));
    }

    static unsafe void finish_noop(jpeg_compress_struct* cinfo)
    {
        /* do nothing */
    }

    /// <summary>
    /// Sends the marker code as a single byte.
    /// </summary>
    static unsafe void emit_marker_byte(jpeg_compress_struct* cinfo, int val)
    {
        emit_byte(cinfo, val);
    }

    /// <summary>
    /// The trailer consists of the M_EOI marker alone.
    /// </summary>
    static unsafe void write_file_trailer(jpeg_compress_struct* cinfo)
    {
        emit_marker(cinfo, JPEG_MARKER.M_EOI);
    }

    // plop_jpeg_quality_scaling
    static int plop_jpeg_quality_scaling(int quality)
    {
        /* Safety limit on quality factor.  Convert 0 to 1 to avoid zero divide. */
        if (quality <= 0)
        {
            quality = 1;
        }

        if (quality > 100)
        {
            quality = 100;
        }

        // Below 50 the factor is 5000 / quality; from 50 on it is (100 - quality) * 2. So 1 gives
        // 5000, 25 gives 200, 50 gives 100, 75 gives 50 and 100 gives 0.
        if (quality < 50)
        {
            quality = 5000 / quality;
        }
        else
        {
            quality = (100 - quality) * 2;
        }

        return quality;
    }

    /// <summary>
    /// Fills rows input_rows through output_rows - 1 with copies of row input_rows - 1. Example:
    /// with 6 input rows and 8 output rows, rows 6 and 7 copy row 5. When output_rows is not above
    /// input_rows, nothing is copied.
    /// </summary>
    static unsafe void expand_bottom_edge(byte** image_data, uint num_cols, int input_rows, int output_rows)
    {
        /* Duplicate the last real sample row in each output slot */
        int row;

        for (row = input_rows; row < output_rows; row++)
        {
            plop_jcopy_sample_rows(image_data, input_rows - 1, image_data, row, 1, num_cols);
        }
    }

    static unsafe void compress_noop(jpeg_compress_struct* cinfo)
    {
        /* do nothing */
    }

    // plop_jpeg_destroy_decompress
    static unsafe void plop_jpeg_destroy_decompress(jpeg_decompress_struct* cinfo)
    {
        plop_jpeg_destroy((jpeg_common_struct*)cinfo);
    }

    // plop_jpeg_abort_decompress
    static unsafe void plop_jpeg_abort_decompress(jpeg_decompress_struct* cinfo)
    {
        plop_jpeg_abort((jpeg_common_struct*)cinfo);
    }

    static unsafe void start_pass_noop(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Reports 0 on every call.
    /// </summary>
    static unsafe int consume_noop(jpeg_decompress_struct* cinfo)
    {
        return 0;
    }

    static unsafe void color_noop(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Passes the input rows on as the output without copying; noop_upsample instead sets the
    /// output to null.
    /// </summary>
    static unsafe void fullsize_upsample(jpeg_decompress_struct* cinfo, jpeg_component_info* compptr, byte** input_data, byte*** output_data_ptr)
    {
        *output_data_ptr = input_data;
    }

    static unsafe void noop_upsample(jpeg_decompress_struct* cinfo, jpeg_component_info* compptr, byte** input_data, byte*** output_data_ptr)
    {
        *output_data_ptr = null;
    }

    /// <summary>
    /// Small and large requests both use calloc with one element of sizeofobject bytes, so the
    /// memory starts zeroed; the matching free functions ignore the size.
    /// </summary>
    static unsafe void* plop_jpeg_get_small(jpeg_common_struct* cinfo, ulong sizeofobject)
    {
        return calloc(sizeofobject, 1);
    }

    static unsafe void plop_jpeg_free_small(jpeg_common_struct* cinfo, void* @object, ulong sizeofobject)
    {
        free(@object);
    }

    static unsafe void* plop_jpeg_get_large(jpeg_common_struct* cinfo, ulong sizeofobject)
    {
        return calloc(sizeofobject, 1);
    }

    static unsafe void plop_jpeg_free_large(jpeg_common_struct* cinfo, void* @object, ulong sizeofobject)
    {
        free(@object);
    }

    /// <summary>
    /// Reports the full max_bytes_needed as available, so the caller never has to scale its request
    /// down for lack of memory.
    /// </summary>
    static unsafe int plop_jpeg_mem_available(jpeg_common_struct* cinfo, int min_bytes_needed, int max_bytes_needed, int already_allocated)
    {
        return max_bytes_needed;
    }

    static unsafe int plop_jpeg_mem_init(jpeg_common_struct* cinfo)
    {
        return 0; /* just set max_memory_to_use to 0 */
    }

    static unsafe void plop_jpeg_mem_term(jpeg_common_struct* cinfo)
    {
        /* no work */
    }

    /// <summary>
    /// Maps step j of 0..maxj onto 0..255 with rounding; maxj must be positive. Example with maxj
    /// 4: j 1 gives 257 / 4 = 64, j 2 gives 512 / 4 = 128 and j 4 gives 255.
    /// </summary>
    static unsafe int output_value(jpeg_decompress_struct* cinfo, int ci, int j, int maxj)
    {
        return (j * 255 + (maxj / 2)) / maxj;
    }

    /// <summary>
    /// Example: maxj 4 and j 1 give 769 / 8 = 96, halfway between the outputs 64 and 128 for steps
    /// 1 and 2.
    /// </summary>
    static unsafe int largest_input_value(jpeg_decompress_struct* cinfo, int ci, int j, int maxj)
    {
        return (j * 510 + (maxj + 255)) / (maxj * 2);
    }

    static unsafe void quantize_noop(jpeg_decompress_struct* cinfo)
    {
        /* do nothing */
    }

    static unsafe void finish_pass_noop(jpeg_decompress_struct* cinfo)
    {
        /* no work for now */
    }

    /// <summary>
    /// Integer division rounded up, for positive a and b: 10 and 4 give 3.
    /// </summary>
    static int plop_jdiv_round_up(int a, int b) =>
        (a + b - 1) / b;

    /* Compute a rounded up to next multiple of b, i.e., ceil(a/b)*b */
    /* Assumes a >= 0, b > 0 */
    static int plop_jround_up(int a, int b)
    {
        // Example: a 10 and b 4 make a 13, and 13 - 1 = 12.
        a += b - 1;
        return a - a % b;
    }

    /// <summary>
    /// Stores prolog1_handler in the first field of state so that the next token goes to that handler. Token 12
    /// returns 57 at once, and any other token goes to common.
    /// </summary>
    static unsafe int prolog_entry(prolog_state* state, int tok, sbyte* ptr, sbyte* end, pencoding* enc)
    {
        unchecked
        {
            *(long*)state = (long)prolog1_handler;
            return tok == 12 ? 57 : common(state, tok, ptr, end, enc);
        }
    }

    /// <summary>
    /// Returns 0 for every token.
    /// </summary>
    static unsafe int prolog_error(prolog_state* state, int tok, sbyte* ptr, sbyte* end, pencoding* enc)
    {
        return 0;
    }

    /// <summary>
    /// Returns 0 for every input.
    /// </summary>
    static unsafe int is_nmstrt_char(pencoding* enc, sbyte* p)
    {
        return 0;
    }

    /// <summary>
    /// Classifies a UTF-16 unit by its bytes. High byte 216 to 219 returns 7, 220 to 223 returns 8,
    /// and 255 followed by 254 or 255 returns 0; any other pair returns 29. Example: hi 255 with lo
    /// 254 gives 0, while hi 255 with lo 253 gives 29.
    /// </summary>
    static int utf16_byte_type(sbyte hi, sbyte lo)
    {
        int high = unchecked((byte)hi);

        if (high >= 216 && high <= 219)
        {
            return 7;
        }

        if (high >= 220 && high <= 223)
        {
            return 8;
        }

        if (high == 255)
        {
            switch (unchecked((byte)lo))
            {
                case 254:
                case 255:
                    return 0;
            }
        }

        return 29;
    }

    /// <summary>
    /// Returns 1 for the four values 9, 10, 13 and 32 only.
    /// </summary>
    static int is_xml_space(int c) =>
        c == 9 || c == 10 || c == 13 || c == 32 ? 1 : 0;

    // XmlSizeOfUnknownEncoding
    static int plop_XmlSizeOfUnknownEncoding()
    {
        // Returns the fixed size 2024.
        return 2024;
    }

    /// <summary>
    /// A value of uint.MaxValue in __native_dllmain_reason means no native entry reason was
    /// recorded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static bool IsNativeDllMainCalled()
    {
        bool retval = (__native_dllmain_reason != uint.MaxValue) ? true : false;
        return retval;
    }

    /// <summary>
    /// True only when the recorded reason is 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static bool IsProcessAttach()
    {
        bool retval = (__native_dllmain_reason == 1) ? true : false;
        return retval;
    }

    /// <summary>
    /// True only when the recorded reason is 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static bool IsProcessDetach()
    {
        return (__native_dllmain_reason == 0) ? true : false;
    }

    /// <summary>
    /// __native_vcclrit_reason uses the same uint.MaxValue mark.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static bool IsVcclritCalled()
    {
        bool retval = (__native_vcclrit_reason != uint.MaxValue) ? true : false;
        return retval;
    }

    /// <summary>
    /// Managed init is needed when no native reason was recorded, when a vcclrit reason was
    /// recorded, or when the reason is neither 1 nor 0. Example: reason 1 with no vcclrit reason
    /// gives false, while reason 2 gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static bool NeedsManagedInit()
    {
        bool retval;
        retval = !IsNativeDllMainCalled() || IsVcclritCalled() || (!IsProcessAttach() && !IsProcessDetach());
        return retval;
    }

    /// <summary>
    /// Boxes int.MaxValue into GC.KeepAlive and returns 0.
    /// </summary>
    static unsafe int DefaultDomainCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        int result = 0;
        return result;
    }

    /// <summary>
    /// Gives true when aagd() holds and ymh is false, or when aage() holds, ymk is false and
    /// __native_startup_state is 0; the test below is the negation of this.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static bool NeedsNativeInit()
    {
        int v1;

        if ((!aagd() || ymh) && (!aage() || ymk || (int)__native_startup_state != 0))
        {
            v1 = 0;
        }
        else
        {
            v1 = 1;
        }

        return v1 == 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    static bool IsInitialized()
    {
        // Reports ymj.
        return ymj;
    }

    /// <summary>
    /// The Reset methods below put each flag back to its starting value: 0 for the two int flags,
    /// false for isTerminating and Unready for the four progress states.
    /// </summary>
    static void ResetModuleLoaded()
    {
        isModuleLoaded = 0;
    }

    static void ResetDomainUnloaded()
    {
        isDomainUnloaded = 0;
    }

    static void ResetTerminating()
    {
        isTerminating = false;
    }

    static void ResetProcessInitState()
    {
        processInitState = l.Progress.State.Unready;
    }

    static void ResetDefaultDomainInitState()
    {
        defaultDomainInitState = l.Progress.State.Unready;
    }

    static void ResetAppDomainInitState()
    {
        appDomainInitState = l.Progress.State.Unready;
    }

    static void ResetVtableInitState()
    {
        vtableInitState = l.Progress.State.Unready;
    }

    /// <summary>
    /// Stores the failure message in the handle before calling aagh, so a later GetRoot, such as
    /// the one in Initialize's catch blocks, reads this text.
    /// </summary>
    static unsafe void InitializeDefaultAppDomain(l.LanguageSupport* a)
    {
        SetRoot((xk*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        aagh();
    }

    [DebuggerStepThrough]
    static unsafe void RegisterUnloadEvents(l.LanguageSupport* a)
    {
        // Replaces the stored message, then passes DomainUnload as an EventHandler to aajd.
        System.EventHandler handler = null;
        SetRoot((xk*)a, "The C++ module failed to load during registration for the unload events.\n");
        handler = DomainUnload;
        aajd(handler);
    }

    static void RunAppExitCallback()
    {
        // Runs _app_exit_callback. DomainUnload and Cleanup call it after decrementing yml and
        // before aagy.
        _app_exit_callback();
    }

    static unsafe int NativeExitCallback(void* cookie)
    {
        // Runs _exit_callback and then clears ymh. If ymt is set, it runs _cexit and resets
        // __native_startup_state to 0 and ymt to false. ymk is cleared last, and 0 is returned.
        System.Diagnostics.Debug.Assert(System.AppDomain.CurrentDomain.IsDefaultAppDomain(),
                                    "This function must be called in the default domain");

        _exit_callback();
        ymh = false;
        if (ymt)
        {
            _cexit();
            __native_startup_state = 0;
            ymt = false;
        }

        ymk = false;
        int result = 0;
        return result;
    }

    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    static void DomainUnload(object source, System.EventArgs arguments)
    {
        // Runs its body at most once until ResetDomainUnloaded, and only while isModuleLoaded is
        // nonzero. Interlocked.Exchange sets isDomainUnloaded to 1, and only the caller that saw 0
        // continues.
        if (isModuleLoaded != 0 && System.Threading.Interlocked.Exchange(ref isDomainUnloaded, 1) == 0)
        {
            // Whether yml reached zero is read before the exit callback runs, and aagy follows
            // only for that last reference.
            bool flag = System.Threading.Interlocked.Decrement(ref yml) == 0;
            RunAppExitCallback();
            if (flag)
            {
                aagy();
            }
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [DebuggerStepThrough]
    static unsafe void Cleanup(l.LanguageSupport* a, System.Exception innerException)
    {
        // Releases the reference that Initialize took: it decrements yml, runs the app exit
        // callback and calls aagy when the count reaches zero. An exception from these steps is
        // passed to aajc together with innerException; a thrown object that is not an Exception
        // passes null as the second argument.
        System.Exception currentException = null;
        bool flag;
        try
        {
            flag = System.Threading.Interlocked.Decrement(ref yml) == 0;
            RunAppExitCallback();
            if (flag)
            {
                aagy();
            }
        }
        catch (System.Exception newException)
        {
            currentException = newException;
            aajc(innerException, currentException);
        }
        catch
        {
            aajc(innerException, null);
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [DebuggerStepThrough]
    static unsafe void Initialize(l.LanguageSupport* a)
    {
        // flag records whether yml was incremented, so Cleanup only undoes an increment that
        // really happened.
        bool flag;
        System.Exception currentException = null;
        flag = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetRoot((xk*)a, "The C++ module failed to load.\n");
            // The increment sits in the finally block of an empty try inside a constrained region,
            // so it runs without interruption even under a thread abort, and flag always matches
            // yml.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref yml);
                flag = true;
            }

            // aagv runs only after the reference has been counted.
            aagv(a);
        }
        catch (System.Exception newException)
        {
            // On failure the reference is released first, then aaja receives the stored message
            // and the exception.
            currentException = newException;
            if (flag)
            {
                Cleanup(a, currentException);
            }

            aaja(GetRoot((xk*)a), currentException);
        }
        catch
        {
            if (flag)
            {
                Cleanup(a, null);
            }

            aaja(GetRoot((xk*)a), (System.Exception)null);
        }
    }

    static unsafe l.LanguageSupport* ConstructLanguageSupport(l.LanguageSupport* a)
    {
        // Allocates the handle slot in a and returns a; DestructLanguageSupport later frees it
        // with FreeRoot.
        AllocRoot((xk*)a);
        return a;
    }

    static unsafe void DestructLanguageSupport(l.LanguageSupport* a)
    {
        FreeRoot((xk*)a);
    }

    [DebuggerStepThrough]
    static unsafe xk* AllocRoot(xk* a)
    {
        // Allocates a normal GCHandle with no target and stores its integer value in the first 8
        // bytes of a, so SetRoot and GetRoot can rebuild the handle from that slot.
        System.Runtime.InteropServices.GCHandle _ObjectHandle = System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)a = (nint)_ObjectHandle;
        return a;
    }

    [DebuggerStepThrough]
    static unsafe void FreeRoot(xk* a)
    {
        // Rebuilds the handle from the slot, frees it and writes 0, so the slot no longer refers
        // to a live handle.
        System.Runtime.InteropServices.GCHandle _ObjectHandle = (System.Runtime.InteropServices.GCHandle)(nint)(*(long*)a);
        _ObjectHandle.Free();
        *(long*)a = 0;
    }

    [DebuggerStepThrough]
    static unsafe xk* SetRoot(xk* a, string t)
    {
        xk* result;
        // Sets the handle's target to t and returns a for chaining; the slot value itself is
        // unchanged.
        System.Runtime.InteropServices.GCHandle _ObjectHandle = (System.Runtime.InteropServices.GCHandle)(nint)(*(long*)a);
        _ObjectHandle.Target = t;
        result = a;
        return result;
    }

    static unsafe string GetRoot(xk* a)
    {
        string result;
        // Casts the target to string, so a null target yields null.
        System.Runtime.InteropServices.GCHandle _ObjectHandle = (System.Runtime.InteropServices.GCHandle)(nint)(*(long*)a);
        result = (string)_ObjectHandle.Target;
        return result;
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    static unsafe int ExceptionFilter(_EXCEPTION_POINTERS* pExPtrs)
    {
        int result;

        // The first field of _EXCEPTION_POINTERS points to the exception record. Code -529697949
        // ends the process through terminate, whose entry point is abort; any other exception gets
        // 0 from this filter.
        EHExceptionRecord* v1 = *(EHExceptionRecord**)pExPtrs;
        if (v1->ExceptionCode == -529697949)
        {
            terminate();
        }

        result = 0;
        return result;
    }

    static unsafe void RegisterAppDomainExit()
    {
        // Registers aaho by address with _atexit_m_appdomain.
        _atexit_m_appdomain(&aaho);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    static bool TryRunExitList()
    {
        // Runs aahl only when aahk() reports true and returns whether it ran;
        // TryRunAppDomainExitList does the same with aahm.
        bool retVal = false;
        if (aahk())
        {
            aahl();
            retVal = true;
        }

        return retVal;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    static bool TryRunAppDomainExitList()
    {
        bool retVal = false;
        if (aahk())
        {
            aahm();
            retVal = true;
        }

        return retVal;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    static bool EnsureInitialized()
    {
        // Calls aahj when aahk() is false, then returns a fresh aahk() result, so a failed aahj
        // shows up as false.
        if (!aahk())
        {
            aahj();
        }

        return aahk();
    }

    [DebuggerStepThrough]
    static unsafe int _initatexit_m()
    {
        // When EnsureInitialized succeeds, it allocates 256 unmanaged bytes, which is 32 entries
        // of 8-byte function pointers. It sets yol and yok to the start to mark an empty list,
        // records 32 in yoj and returns 1; otherwise it returns 0 and allocates nothing.
        int retVal = 0;
        bool __is_empty_param1 = true;

        System.Diagnostics.Debug.Assert(System.AppDomain.CurrentDomain.IsDefaultAppDomain(),
                                    "This function must be called in the default domain");

        if (EnsureInitialized() == __is_empty_param1)
        {
            var heapHandle = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            yol = (delegate*<void>*)heapHandle;
            yok = yol;
            yoj = 32;

            retVal = 1;
        }

        return retVal;
    }

    [DebuggerStepThrough]
    static unsafe int _initatexit_app_domain()
    {
        // Same setup for the app-domain exit table, except that it returns 1 even when
        // EnsureInitialized fails and nothing was allocated.
        var __is_empty_param1 = true;

        if (EnsureInitialized() == __is_empty_param1)
        {
            var heapHandle = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)heapHandle;
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }

        return 1;
    }

    [DebuggerStepThrough]
    static unsafe void InitValueRoot(l.xp* a, object value)
    {
        *(long*)a = 0;
        // The slot is zeroed first, so aahw starts from an empty slot; value is passed on as an
        // object.
        aahw(a, value);
    }

    [DebuggerStepThrough]
    static unsafe ValueType GetValueRoot(l.xp* a)
    {
        ValueType result;
        // A zero slot means there is no handle and yields null; otherwise the handle's target is
        // cast to ValueType.
        if (*(long*)a != 0)
        {
            System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)(nint)(*(long*)a);

            result = (ValueType)h.Target;
        }
        else
        {
            result = null;
        }

        return result;
    }

    [DebuggerStepThrough]
    static System.ModuleHandle GetThisModuleHandle()
    {
        // Module handle of the module that defines l.ThisModule.
        System.ModuleHandle handle = (typeof(l.ThisModule).Module.ModuleHandle);
        return handle;
    }

    [DebuggerStepThrough]
    static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        delegate*<void*> functionPointer;
        System.ModuleHandle module = GetThisModuleHandle();
        // The incoming pointer value is really a metadata token. It is cut to int and resolved to
        // a method in this module, and the method's native entry address is returned as a function
        // pointer.
        System.RuntimeMethodHandle methodHandle = module.ResolveMethodHandle((int)(nint)methodToken);
        System.IntPtr address = methodHandle.GetFunctionPointer();
        functionPointer = (delegate*<void*>)address.ToPointer();
        return functionPointer;
    }
}
