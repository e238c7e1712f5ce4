// The types that Module1 uses, with only the members its code and the code beside it read. The
// layouts follow the pointer arithmetic in Module1 and, for zlib and libjpeg, their headers here.
using System;

namespace l
{
    // An 8-byte slot that holds a GCHandle.
    unsafe struct LanguageSupport { long handle; }
    /// <summary>
    /// Eight bytes, like LanguageSupport. aahw stores a new GCHandle's value into these bytes.
    /// </summary>
    unsafe struct xp { long handle; }
    struct ThisModule { }
    /// <summary>
    /// Unready is 0, so a field of this type starts there. aagv moves the process state to Started
    /// and then to Completed, and aagh sets the default domain's state to Completed.
    /// </summary>
    struct Progress { internal enum State { Unready, Started, Completed } }
}

namespace std
{
    /// <summary>
    /// Types with no fields, here and below, have a size of 1, and reading through a pointer to one
    /// reads no data.
    /// </summary>
    struct ag { }
    struct dh { }
    struct de { }
    struct dv { }
    struct _Lockit { }
    struct exception { }
}

unsafe struct xk { long handle; }
/// <summary>
/// Only the record pointer is declared, so it sits at offset 0, and ExceptionCode sits at offset 0
/// of the record.
/// </summary>
unsafe struct _EXCEPTION_POINTERS { public EHExceptionRecord* ExceptionRecord; }
struct EHExceptionRecord { public int ExceptionCode; }
struct _iobuf { }
struct x509_st { }
struct pkcs7_st { }
struct bio_st { }
struct rsa_st { }
struct stack_st { }
struct pcos_getter_parms { }
struct evp_pkey_st { }
struct PKCS12 { }
struct HDC__ { }
struct asn1_string_st { }
struct _CERT_CONTEXT { }
struct HKEY__ { }
struct pencoding { }
struct env_md_st { }
struct buf_mem_st { }
struct X509_sig_st { }
struct SHAstate_st { }
struct rsa_meth_st { }
struct pkcs7_signer_info_st { }
struct jpeg_component_info { }
struct bio_method_st { }
struct asn1_object_st { }
struct _CRYPTOAPI_BLOB { }
struct X509_name_st { }
struct HWND__ { }
struct tagLOGFONTW { }
struct plop_jmpbuf { }
struct pdi_pcos_s { }
struct pdc_vtr_parms { }
struct pdc_resopt_s { }
struct pdc_digsig_parms { }
struct pcos_getter { }
struct fnt_font_s { }
struct bignum_st { }
struct asn1_type_st { }
struct _cpinfo { }
struct _SETJMP_FLOAT128 { }
struct _SECURITY_ATTRIBUTES { }
struct _OSVERSIONINFOA { }
struct _CRYPT_SIGN_MESSAGE_PARA { }
struct X509_extension_st { }
struct PKCS12_SAFEBAG { }
struct HINSTANCE__ { }
struct HFONT__ { }

// The core: the first field points to the private part, whose API name buffer is at byte 18476.
unsafe struct pdc_core_s
{
    public sbyte* pr;
    public int errnum;
    public int intry;
    public int caught;
    /// <summary>
    /// Fixed buffers lie inline: errmsg takes 1024 bytes and langenc 16. Resizing or reordering
    /// them moves every field after them.
    /// </summary>
    public fixed sbyte errmsg[1024];
    public fixed sbyte langenc[16];
    public pdc_res_s* resources;
    public pdc_glyph_s* glyphnames;
    public pdc_encoding_info_s* encodings;
    public int n_encodings;
}

/// <summary>
/// Each record points through next to another of the same type.
/// </summary>
unsafe struct pdc_res_s { public pdc_res_s* next; public sbyte* category; public sbyte* name; public sbyte* value; }
unsafe struct pdc_glyph_s { public pdc_glyph_s* next; public ushort uv; public sbyte* name; }
unsafe struct pdc_encoding_info_s { public pdc_encodingvector_s* vector; }

// An 8-bit encoding: the Unicode value of each code.
unsafe struct pdc_encodingvector_s
{
    public fixed sbyte apiname[64];
    /// <summary>
    /// codes is indexed by the 8-bit code: codes[0x41] holds the 16-bit Unicode value of code 0x41.
    /// </summary>
    public fixed ushort codes[256];
    public ushort* sortedslots;
}

/// <summary>
/// -1 is the only named value, but any int can still be stored.
/// </summary>
enum pdc_encoding { pdc_encoding_notdef = -1 }
enum pdc_text_format { }
/// <summary>
/// The values run from 0 to 4 in the order listed.
/// </summary>
enum pdc_stat { pdc_not_exist, pdc_is_file, pdc_is_dir, pdc_is_special, pdc_err_access }
enum pdc_limitkind { pdc_limit_none, pdc_limit_sprintf, pdc_limit_snprintf }

unsafe struct pdc_file_s { public pdc_core_s* pdc; public nint fs; }
unsafe struct pdc_cryptctx_s { public pdc_core_s* pdc; }
unsafe struct pdc_branch_s { public sbyte* name; }

// The output of a document: bytes gathered in memory, written to the file named on close.
unsafe struct pdc_output_s { public pdc_core_s* pdc; public byte* buf; public ulong len; public ulong cap; public sbyte* filename; }
/// <summary>
/// Carries only the file name from PLOP_create_file to plop_pdc_init_output.
/// </summary>
unsafe struct pdc_outctl { public sbyte* filename; }

// A lookup table of fixed-size items with the callbacks of pdc_ced.
unsafe struct pdc_ced
{
    /// <summary>
    /// Bytes per item. plop_pdc__vtr_at multiplies the index by this.
    /// </summary>
    public ulong size;
    /// <summary>
    /// A managed function pointer, so it must point to a static method. Push calls it once for each
    /// new item.
    /// </summary>
    public delegate*<void*, void> init;
}

/// <summary>
/// size counts the items in use and cap the items allocated.
/// </summary>
unsafe struct pdc_vtr_s { public pdc_core_s* pdc; public pdc_ced ced; public void* context; public byte* items; public int size; public int cap; }

unsafe struct pdc_scanner_s { public byte* data; public int len; public int pos; public byte* sval; public int ival; public fixed byte buf[256]; }

// The document layer.
unsafe struct PLOP_s { public pdc_core_s* pdc; public PDI_s* pi; public pdc_output_s* output; }

// A PDF source: the input's bytes and the reader's current token.
unsafe struct PDI_s
{
    public pdc_core_s* pdc;
    public byte* data;
    public long len;
    /// <summary>
    /// Where the scan for the next token starts, just past the current token.
    /// </summary>
    public long pos;
    public pdi_token tok;
    /// <summary>
    /// Offset in data of the current token's raw bytes, with toklen as their length.
    /// </summary>
    public long tokpos;
    public int toklen;
    /// <summary>
    /// Points into names, not into data.
    /// </summary>
    public sbyte* sval;
    public int ival;
    /// <summary>
    /// Either 0 or 1. It flips on every token to pick a half of names.
    /// </summary>
    public int nbuf;
    /// <summary>
    /// Two 256-byte halves, each holding up to 255 text bytes and a closing zero.
    /// </summary>
    public fixed sbyte names[512];
    public sbyte* fname;
    /// <summary>
    /// Either null or a null-ended list that plop_pdi_src_is_excl reads.
    /// </summary>
    public sbyte** excl;
    public int redir;
    /// <summary>
    /// Close sets this before optimizing, and pdi_optimize writes here.
    /// </summary>
    public pdc_output_s* output;
}

/// <summary>
/// PDI_TOKEN_EOF is 0, so a zero-filled source reports EOF until a token is read.
/// </summary>
enum pdi_token { PDI_TOKEN_EOF, PDI_TOKEN_NAME, PDI_TOKEN_NUMBER, PDI_TOKEN_STRING, PDI_TOKEN_REF, PDI_TOKEN_DICT, PDI_TOKEN_DICT_END, PDI_TOKEN_ARRAY, PDI_TOKEN_ARRAY_END, PDI_TOKEN_OPERATOR, PDI_TOKEN_CONT_START, PDI_TOKEN_OTHER }
enum pdi_nameid { PDI_NAME_Text, PDI_NAME_Font, PDI_NAME_XObject, PDI_NAME_Metadata }
enum pdi_copy_strategy { }
enum pdi_repair { }

/// <summary>
/// valid 0 means no place was recorded.
/// </summary>
unsafe struct pdi_fileloc { public int valid; public long offset; }
unsafe struct pdi_istream_s { public int state; }
unsafe struct pcos_image_hl { public void* data; }
unsafe struct pcos_rctx_s { public pdc_core_s* pdc; }

// XMP
enum xmp_owner { }
enum xmp_version { }
enum xmp_validation_mode { }
[System.Flags]
enum xmp_property_type { ptrm_tagLanguage = 1, ptrm_tagDate = 2, ptrm_tagBoolean = 4 }
unsafe struct xmp_packet_s
{
    public pdc_core_s* pdc;
    public xmp_owner owner;
    public xmp_version version;
    public xmp_validation_mode xmpvalidate;
    public int pdfa_status;
    public int validate_text;
    public sbyte* text;
    public int len;
}

// Fonts
enum fnt_cmaptype { }
/// <summary>
/// spaces holds 48 ints inline, and name 64 bytes.
/// </summary>
unsafe struct fnt_cmap_s { public int n_spaces; public fixed int spaces[48]; public int n_maps; public int* maps; public fixed sbyte name[64]; }
unsafe struct fnt_cmap_stack_s { public pdc_core_s* pdc; public int n_cmaps; public fnt_cmap_s* cmaps; }
unsafe struct fnt_font_metrics_s { public void* widths; }
unsafe struct tt_file { public pdc_core_s* pdc; public byte* img; public long imglen; public int n_tables; public tt_dirent* dir; }
unsafe struct tt_dirent { public fixed sbyte tag[5]; public uint offset; public uint length; }

// C runtime (glibc's struct tm)
struct tm { public int tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year, tm_wday, tm_yday, tm_isdst; public long tm_gmtoff; public nint tm_zone; }

// zlib.h's z_stream on this machine
unsafe struct z_stream_s
{
    /// <summary>
    /// The init calls take a stream_size, and zlib refuses one that differs from its own z_stream,
    /// so fields must not be added, removed or reordered.
    /// </summary>
    public byte* next_in;
    public uint avail_in;
    /// <summary>
    /// uLong is 64 bits on this machine. total_in, total_out and adler each follow a 4-byte field
    /// and start on the next 8-byte boundary, as in C.
    /// </summary>
    public ulong total_in;
    public byte* next_out;
    public uint avail_out;
    public ulong total_out;
    public sbyte* msg;
    public void* state;
    public void* zalloc;
    public void* zfree;
    public void* opaque;
    public int data_type;
    public ulong adler;
    public ulong reserved;
}

// jpeglib.h's leading fields
unsafe struct jpeg_common_struct { public jpeg_error_mgr* err; public void* mem; public void* progress; public void* client_data; public int is_decompressor; public int global_state; }
/// <summary>
/// The first six fields repeat jpeg_common_struct, so a pointer to this struct can be cast to the
/// common one, as emit_byte does for error_exit. dest comes after them.
/// </summary>
unsafe struct jpeg_compress_struct { public jpeg_error_mgr* err; public void* mem; public void* progress; public void* client_data; public int is_decompressor; public int global_state; public jpeg_destination_mgr* dest; }
unsafe struct jpeg_decompress_struct { public jpeg_error_mgr* err; public void* mem; public void* progress; public void* client_data; public int is_decompressor; public int global_state; }
unsafe struct jpeg_error_mgr
{
    /// <summary>
    /// emit_byte calls this after setting msg_code to JERR_CANT_SUSPEND.
    /// </summary>
    public delegate* unmanaged<jpeg_common_struct*, void> error_exit;
    public void* emit_message;
    public void* output_message;
    public void* format_message;
    public void* reset_error_mgr;
    public int msg_code;
}
unsafe struct jpeg_destination_mgr
{
    public byte* next_output_byte;
    /// <summary>
    /// size_t in C, so 64 bits. emit_byte counts it down and calls empty_output_buffer when it
    /// reaches 0.
    /// </summary>
    public ulong free_in_buffer;
    public void* init_destination;
    /// <summary>
    /// emit_byte treats a return of 0 as a failure to empty the buffer.
    /// </summary>
    public delegate* unmanaged<jpeg_compress_struct*, int> empty_output_buffer;
    public void* term_destination;
}
/// <summary>
/// emit_marker writes 0xFF and then this code, so M_EOI gives the bytes FF D9.
/// </summary>
enum JPEG_MARKER { M_EOI = 0xd9 }

// expat's prolog state starts with its handler
unsafe struct prolog_state { public delegate*<prolog_state*, int, sbyte*, sbyte*, pencoding*, int> handler; }
