// Module1's private statics, reached as the design says: [UnsafeAccessor] externs with Module1 first.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using A = System.Runtime.CompilerServices.UnsafeAccessorAttribute;

/// <summary>
/// Gives the tests typed entry points into Module1's private static functions and fields without
/// reflection. Each extern carries an [UnsafeAccessor] attribute of kind StaticMethod (K) or
/// StaticField (F). The runtime binds it to the Module1 member with the same name and matching
/// parameters after the leading Module1, whose value is ignored for statics, so callers pass null.
/// Field accessors return a ref, so a test can read or overwrite the start-up state in place. S and
/// the two Str overloads carry strings across as UTF-8 bytes for the sbyte* parameters and results.
/// </summary>
static unsafe class M
{
    /// <summary>
    /// Used for every method accessor below. No Name is given in the attribute, so each extern's
    /// own name must equal the Module1 method's name, or the first call fails with
    /// MissingMethodException.
    /// </summary>
    const UnsafeAccessorKind K = UnsafeAccessorKind.StaticMethod;
    /// <summary>
    /// Used for the four start-up fields. A field accessor must return a ref of the field's exact
    /// type, and a wrong name fails at call time with MissingFieldException.
    /// </summary>
    const UnsafeAccessorKind F = UnsafeAccessorKind.StaticField;

    /// <summary>
    /// Copies s into a NUL-terminated UTF-8 block from the COM task allocator, so pointers handed
    /// to Module1 do not move under the GC. The caller owns the block until it is passed to
    /// Marshal.FreeCoTaskMem. For "é" the block is C3 A9 00.
    /// </summary>
    public static sbyte* S(string s) => (sbyte*)Marshal.StringToCoTaskMemUTF8(s);
    /// <summary>
    /// Reads UTF-8 up to the first zero byte. A null pointer gives null, so Assert.Equal against a
    /// string then fails instead of throwing.
    /// </summary>
    public static string Str(void* s) => Marshal.PtrToStringUTF8((nint)s);
    /// <summary>
    /// Reads exactly len bytes and ignores any terminator, for results that come with a size, such
    /// as UTF-16 text and the output buffer.
    /// </summary>
    public static string Str(void* s, int len) => Marshal.PtrToStringUTF8((nint)s, len);

    // start-up
    [A(F)] public static extern ref int isModuleLoaded(Module1 m);
    /// <summary>
    /// The three init-state fields come back by ref, so assigning through the returned reference
    /// changes Module1's own static.
    /// </summary>
    [A(F)] public static extern ref l.Progress.State processInitState(Module1 m);
    [A(F)] public static extern ref l.Progress.State defaultDomainInitState(Module1 m);
    [A(F)] public static extern ref l.Progress.State appDomainInitState(Module1 m);
    /// <summary>
    /// Only a static method taken with &amp; fits delegate*&lt;void&gt;, a function with no
    /// arguments and no result.
    /// </summary>
    [A(K)] public static extern int _atexit_m_appdomain(Module1 m, delegate*<void> f);
    /// <summary>
    /// Has the event-handler shape, source then arguments, so a test can call the unload handler
    /// directly.
    /// </summary>
    [A(K)] public static extern void DomainUnload(Module1 m, object source, System.EventArgs arguments);

    // core
    [A(K)] public static extern PLOP_s* PLOP_new(Module1 m);
    /// <summary>
    /// DocumentTests still reads the memory output through PLOP_get_buffer after this call, and
    /// finds p-&gt;pi cleared by it.
    /// </summary>
    [A(K)] public static extern void plop_pl__close(Module1 m, PLOP_s* plop);
    /// <summary>
    /// Converts a NUL-terminated UTF-8 string to UTF-16 in the byte order named by format
    /// ("utf16le" or "utf16be" in the tests). It writes the result's length in bytes, not
    /// characters, to *size.
    /// </summary>
    [A(K)] public static extern sbyte* plop_pl__utf8_to_utf16(Module1 m, PLOP_s* plop, sbyte* utf8string, sbyte* format, int* size);
    /// <summary>
    /// Takes an explicit byte length. CoreTests feeds it a buffer led by FE FF and gets the plain
    /// text back, so a leading FE FF is read as a byte-order mark, not as text.
    /// </summary>
    [A(K)] public static extern sbyte* plop_pl__utf16_to_utf8(Module1 m, PLOP_s* plop, sbyte* utf16string, int len, int* size);
    /// <summary>
    /// Opens a try block by returning its jump buffer. CoreTests pairs each call with plop_exit_try
    /// on success or with plop_catch after an error.
    /// </summary>
    [A(K)] public static extern plop_jmpbuf* plop_jbuf(Module1 m, PLOP_s* plop);
    [A(K)] public static extern void plop_exit_try(Module1 m, PLOP_s* plop);
    /// <summary>
    /// Returns 1 once for a pending error, and 0 afterwards or when nothing failed. A null context
    /// also gives 0.
    /// </summary>
    [A(K)] public static extern int plop_catch(Module1 m, PLOP_s* plop);
    /// <summary>
    /// Raises the recorded error again as a .NET exception with the same message as the first
    /// throw.
    /// </summary>
    [A(K)] public static extern void plop_rethrow(Module1 m, PLOP_s* plop);
    [A(K)] public static extern sbyte* plop_pdc_get_apiname(Module1 m, pdc_core_s* pdc);
    /// <summary>
    /// Rejects a value with error 1106 naming paramname. In the tests 2e18 and NaN fail while -1e18
    /// passes.
    /// </summary>
    [A(K)] public static extern void plop_pdc_check_number(Module1 m, pdc_core_s* pdc, sbyte* paramname, double dz);
    /// <summary>
    /// With warning nonzero the err_config number is only stored in errnum; with warning 0 the call
    /// throws.
    /// </summary>
    [A(K)] public static extern void plop_pdc_set_unsupp_error(Module1 m, pdc_core_s* pdc, int err_config, int err_lite, int warning);
    [A(K)] public static extern int plop_pdc_check_permissions(Module1 m, int fullversion, int permissions);
    [A(K)] public static extern int plop_pdc_get_pdf_version(Module1 m, int fullversion);
    [A(K)] public static extern int plop_pdc_get_pdf_extensionlevel(Module1 m, int fullversion);
    [A(K)] public static extern int plop_pdc_check_fopen_errmsg(Module1 m, pdc_core_s* pdc, int requested);
    /// <summary>
    /// Writes len bytes of content to filename and returns the count written, or 0 when the file
    /// cannot be created. The tests use flags 1024 for a fresh file.
    /// </summary>
    [A(K)] public static extern ulong plop_pdc_write_file(Module1 m, pdc_core_s* pdc, sbyte* filename, sbyte* qualifier, sbyte* content, ulong len, int flags);
    /// <summary>
    /// With flags 2048 the tests see writes appended to existing content; with 1024 they get a new
    /// file. The tests pass null data and size 0 when a path is given.
    /// </summary>
    [A(K)] public static extern pdc_file_s* plop_pdc_fopen(Module1 m, pdc_core_s* pdc, sbyte* filename, sbyte* qualifier, byte* data, ulong size, int flags);
    [A(K)] public static extern void plop_pdc_fclose(Module1 m, pdc_file_s* sfp);
    /// <summary>
    /// Writes size raw bytes with no formatting and returns the number written.
    /// </summary>
    [A(K)] public static extern ulong plop_pdc_fwrite_direct(Module1 m, pdc_file_s* sfp, void* ptr, ulong size);
    /// <summary>
    /// Returns the stat record by value, so the caller needs no buffer and frees nothing.
    /// </summary>
    [A(K)] public static extern pdc_stat plop_pdc_path_stat(Module1 m, pdc_core_s* pdc, sbyte* path);
    /// <summary>
    /// len is a byte count, or 0 to read up to the terminator. With withbom 1, a UTF-16BE name
    /// behind FE FF comes back as UTF-8; with 0, the result still begins with FE.
    /// </summary>
    [A(K)] public static extern sbyte* plop_pdc_convert_filename(Module1 m, pdc_core_s* pdc, sbyte* filename, int len, sbyte* paramname, int withbom);
    [A(K)] public static extern int plop_pdc_get_maxfilehandles(Module1 m);
    /// <summary>
    /// Returns the variable as a NUL-terminated string. CoreTests checks it against
    /// Environment.GetEnvironmentVariable for PATH.
    /// </summary>
    [A(K)] public static extern sbyte* plop_pdc_getenv(Module1 m, sbyte* name);
    /// <summary>
    /// These C-runtime style helpers use 64-bit seconds. time accepts a null output pointer, and
    /// gmtime fills a tm whose tm_year counts from 1900.
    /// </summary>
    [A(K)] public static extern long time(Module1 m, long* t);
    [A(K)] public static extern tm* gmtime(Module1 m, long* t);
    [A(K)] public static extern long mktime(Module1 m, tm* t);
    [A(K)] public static extern double difftime(Module1 m, long t1, long t2);
    /// <summary>
    /// Returns an opaque handle, or null when the load fails. pdc_get_proc_address on that handle
    /// gives null for a name the library does not export.
    /// </summary>
    [A(K)] public static extern void* pdc_load_library(Module1 m, sbyte* filename);
    [A(K)] public static extern void* pdc_get_proc_address(Module1 m, void* handle, sbyte* funcname);
    [A(K)] public static extern int plop_pdc_is_linebreaking_relchar(Module1 m, ushort uv);
    [A(K)] public static extern int plop_pdc_is_katakana_char(Module1 m, ushort uv);
    /// <summary>
    /// A comparison callback over two ushort code points that gives -1, 1 or 0.
    /// </summary>
    [A(K)] public static extern int pdc_cmp_unicode(Module1 m, void* a, void* b);
    [A(K)] public static extern int plop_pdc_logg_isprint(Module1 m, int c);
    [A(K)] public static extern sbyte* plop_pdc_convert_name(Module1 m, pdc_core_s* pdc, sbyte* name, int len, int flags);
    /// <summary>
    /// args points at consecutive 64-bit slots, one per conversion plus one per * width. Doubles
    /// travel as their bit pattern and strings as pointers. The result is the length of the
    /// formatted text.
    /// </summary>
    [A(K)] public static extern int plop_pdc_vsprintf(Module1 m, pdc_core_s* pdc, int flags, sbyte* buf, sbyte* format, sbyte* args);
    /// <summary>
    /// size bounds the bytes stored, terminator included, while the result is the full length the
    /// text needs. For example, size 6 with "hello-42" keeps "hello" and returns 8.
    /// </summary>
    [A(K)] public static extern int plop_pdc_vsnprintf(Module1 m, pdc_core_s* pdc, sbyte* buf, ulong size, sbyte* format, sbyte* args);
    [A(K)] public static extern int plop_pdc_vfprintf(Module1 m, pdc_core_s* pdc, pdc_file_s* sfp, sbyte* format, sbyte* args);
    [A(K)] public static extern ulong calc_buffer_size(Module1 m, ulong buf_size, ulong xcs, ulong newlen);
    /// <summary>
    /// The tests hand it a list that was allocated and grown through the pdc_default_* functions.
    /// </summary>
    [A(K)] public static extern void plop_pdc_cleanup_stringlist(Module1 m, pdc_core_s* pdc, sbyte** stringlist);
    [A(K)] public static extern void plop_pdc_add_resource(Module1 m, pdc_core_s* pdc, sbyte* category, sbyte* resname, sbyte* resvalue);
    [A(K)] public static extern sbyte* plop_pdc_get_name_treebranch(Module1 m, pdc_branch_s* branch);
    /// <summary>
    /// The default allocators take an opaque pointer and a caller name, both null in the tests, as
    /// well as the size.
    /// </summary>
    [A(K)] public static extern void* pdc_default_malloc(Module1 m, void* opaque, ulong size, sbyte* caller);
    [A(K)] public static extern void* pdc_default_realloc(Module1 m, void* opaque, void* mem, ulong size, sbyte* caller);
    [A(K)] public static extern void pdc_default_free(Module1 m, void* opaque, void* mem);
    [A(K)] public static extern void plop_pdc_fit_stampbox(Module1 m, double w, double h, double asprat, double* o_wbox, double* o_hbox, double* o_w1, double* o_h1);

    // encodings, glyph names, XMP
    [A(K)] public static extern pdc_encoding plop_pdc_get_encoding(Module1 m, pdc_core_s* pdc, sbyte* encoding, int* codepage, int verbose);
    /// <summary>
    /// Returns the code-to-Unicode table of a loaded encoding, or null for a number not loaded,
    /// such as 7 in EncodingTests.
    /// </summary>
    [A(K)] public static extern pdc_encodingvector_s* plop_pdc_get_encoding_vector(Module1 m, pdc_core_s* pdc, pdc_encoding enc);
    /// <summary>
    /// Gives pdc_encoding_notdef until the host encoding named by plop_pdc_get_lang_encoding has
    /// been loaded through plop_pdc_get_encoding.
    /// </summary>
    [A(K)] public static extern pdc_encoding plop_pdc_find_lang_encoding(Module1 m, pdc_core_s* pdc);
    [A(K)] public static extern sbyte* plop_pdc_get_lang_encoding(Module1 m, pdc_core_s* pdc);
    /// <summary>
    /// EncodingTests allocates sortedslots before this call, so the vector's own allocations are
    /// what it releases.
    /// </summary>
    [A(K)] public static extern void plop_pdc_cleanup_encoding(Module1 m, pdc_core_s* pdc, pdc_encodingvector_s* ev);
    /// <summary>
    /// Returns a registered glyph name for the code point if there is one, otherwise "uni" plus
    /// four upper-case hex digits, for example uni20AC.
    /// </summary>
    [A(K)] public static extern sbyte* plop_pdc_insert_unicode(Module1 m, pdc_core_s* pdc, ushort uv);
    [A(K)] public static extern void plop_pdc_register_glyphname(Module1 m, pdc_core_s* pdc, sbyte* glyphname, ushort uv, int forcepdfname);
    [A(K)] public static extern sbyte* plop_pdc_xmp_get_header(Module1 m);
    /// <summary>
    /// pdfa_status and validate_text are stored in the packet unchanged, as EncodingTests checks.
    /// </summary>
    [A(K)] public static extern xmp_packet_s* plop_pdc_xmp_create_packet(Module1 m, pdc_core_s* pdc, xmp_owner owner, xmp_version version, xmp_validation_mode xmpvalidate, int pdfa_status, int validate_text);
    /// <summary>
    /// Same parameters as plop_pdc_xmp_create_packet, but the packet comes back with null text.
    /// </summary>
    [A(K)] public static extern xmp_packet_s* plop_pdc_xmp_create_empty_packet(Module1 m, pdc_core_s* pdc, xmp_owner owner, xmp_version version, xmp_validation_mode xmpvalidate, int pdfa_status, int validate_text);
    [A(K)] public static extern int xmp_is_tagged_type(Module1 m, xmp_property_type type);

    // document and reader
    [A(K)] public static extern int plop_pl__open_document(Module1 m, PLOP_s* plop, sbyte* filename, int len, sbyte* optlist);
    /// <summary>
    /// Opens a PDF held in memory. len is its byte count, and optlist may be null.
    /// </summary>
    [A(K)] public static extern int plop_pl__open_document_mem(Module1 m, PLOP_s* plop, sbyte* data, int len, sbyte* optlist);
    /// <summary>
    /// An empty filename keeps the output in memory, which PLOP_get_buffer returns with its length
    /// after the context is closed.
    /// </summary>
    [A(K)] public static extern int PLOP_create_file(Module1 m, PLOP_s* plop, sbyte* filename, int len, sbyte* optlist);
    [A(K)] public static extern sbyte* PLOP_get_buffer(Module1 m, PLOP_s* plop, int* size);
    [A(K)] public static extern sbyte* plop_PDI_get_filename(Module1 m, PDI_s* pi);
    [A(K)] public static extern void plop_PDI_reset_output(Module1 m, PDI_s* pi);
    /// <summary>
    /// Moves the reader one token forward and leaves the token's kind in pi-&gt;tok and its value
    /// in sval or ival.
    /// </summary>
    [A(K)] public static extern pdi_token plop_pdi_src_ntok(Module1 m, PDI_s* pi);
    /// <summary>
    /// Copies one key and its value from src to dst and leaves src on the next token. Keys listed
    /// in src-&gt;excl are dropped together with their values.
    /// </summary>
    [A(K)] public static extern void plop_pdi_copy_pair(Module1 m, pdc_output_s* dst, PDI_s* src, pdi_copy_strategy cs);
    /// <summary>
    /// Skips n key/value pairs. Returns 1 when all were present, or 0 when the dictionary ended
    /// first.
    /// </summary>
    [A(K)] public static extern int skip_dict_pairs(Module1 m, PDI_s* pi, int n);
    /// <summary>
    /// Skips a dictionary plus any following stream, whose size comes from Length, or an array, and
    /// stops on the token after it.
    /// </summary>
    [A(K)] public static extern void skip_stream_object(Module1 m, PDI_s* pi, int obj_id);
    [A(K)] public static extern void plop_pdi_unxtok(Module1 m, PDI_s* pi);
    /// <summary>
    /// Finds name at the current dictionary's own level only and leaves the reader on its value.
    /// Returns 1 if found, 0 if not.
    /// </summary>
    [A(K)] public static extern int plop_pdi_src_search_dict_native(Module1 m, PDI_s* pi, sbyte* name);
    /// <summary>
    /// Makes a growable table of ced-&gt;size-byte items prepared by ced-&gt;init. context and
    /// parms may be null.
    /// </summary>
    [A(K)] public static extern pdc_vtr_s* plop_pdc_vtr_new(Module1 m, pdc_core_s* pdc, pdc_ced* ced, void* context, pdc_vtr_parms* parms);
    /// <summary>
    /// Appends one item and returns its address, already passed through ced-&gt;init.
    /// </summary>
    [A(K)] public static extern void* plop_pdc__vtr_push(Module1 m, pdc_vtr_s* v);
    /// <summary>
    /// Both lookups return the index of the matching item, or -1 if there is none.
    /// </summary>
    [A(K)] public static extern int find_loc(Module1 m, pdc_vtr_s* table, pdi_fileloc* loc);
    [A(K)] public static extern int find_res_id(Module1 m, pdc_vtr_s* table, int res_id);
    [A(K)] public static extern void plop_pdi_src_skip_obj(Module1 m, PDI_s* pi, pdi_fileloc* loc);
    /// <summary>
    /// Gives 1 once plop_pdi_src_skip_obj has filled the location, and 0 for a freshly initialised
    /// one.
    /// </summary>
    [A(K)] public static extern int plop_pdi_src_loc_valid(Module1 m, pdi_fileloc* loc);
    [A(K)] public static extern void redir_item_init(Module1 m, void* item);
    [A(K)] public static extern void int_item_init(Module1 m, void* item);
    [A(K)] public static extern void ptr_item_init(Module1 m, void* item);
    [A(K)] public static extern void ptr_item_release(Module1 m, void* ctx, void* item);
    [A(K)] public static extern void bstr_item_release(Module1 m, void* ctx, void* item);
    [A(K)] public static extern void image_item_cleanup(Module1 m, pcos_rctx_s* prc, void* item);
    [A(K)] public static extern int is_special_name(Module1 m, pdi_nameid filter);
    /// <summary>
    /// Returns its argument, so the call can be chained to read the new state.
    /// </summary>
    [A(K)] public static extern pdi_istream_s* istream_set_state(Module1 m, pdi_istream_s* @is);
    [A(K)] public static extern int paeth_predictor(Module1 m, int a, int b, int c);
    [A(K)] public static extern int bit_length(Module1 m, long n);
    [A(K)] public static extern int bits_to_bytes(Module1 m, int n_bits);

    // zlib, JPEG, XML
    [A(K)] public static extern int plop_z_compress(Module1 m, byte* dest, uint* destLen, byte* source, uint sourceLen);
    /// <summary>
    /// An upper bound on the compressed size of sourceLen bytes, used to size dest before
    /// plop_z_compress.
    /// </summary>
    [A(K)] public static extern uint plop_z_compressBound(Module1 m, uint sourceLen);
    /// <summary>
    /// crc is the running value carried from one buffer to the next.
    /// </summary>
    [A(K)] public static extern uint plop_z_crc32(Module1 m, uint crc, byte* buf, uint len);
    [A(K)] public static extern uint plop_z_adler32_combine(Module1 m, uint adler1, uint adler2, int len2);
    /// <summary>
    /// Keeps the parameters of zlib's deflateInit_: a version string and the caller's
    /// sizeof(z_stream_s).
    /// </summary>
    [A(K)] public static extern int plop_z_deflateInit_(Module1 m, z_stream_s* strm, int level, sbyte* version, int stream_size);
    [A(K)] public static extern int plop_z_inflateInit_(Module1 m, z_stream_s* strm, sbyte* version, int stream_size);
    [A(K)] public static extern uint bi_reverse(Module1 m, uint code, int len);
    [A(K)] public static extern void* plop_z_zcalloc(Module1 m, void* opaque, uint items, uint size);
    [A(K)] public static extern void plop_z_zcfree(Module1 m, void* opaque, void* ptr);
    [A(K)] public static extern void emit_2bytes(Module1 m, jpeg_compress_struct* cinfo, int value);
    [A(K)] public static extern void emit_marker_byte(Module1 m, jpeg_compress_struct* cinfo, int val);
    [A(K)] public static extern void write_file_trailer(Module1 m, jpeg_compress_struct* cinfo);
    [A(K)] public static extern void plop_jpeg_destroy_compress(Module1 m, jpeg_compress_struct* cinfo);
    [A(K)] public static extern void plop_jpeg_abort_compress(Module1 m, jpeg_compress_struct* cinfo);
    [A(K)] public static extern int plop_jpeg_quality_scaling(Module1 m, int quality);
    [A(K)] public static extern void expand_bottom_edge(Module1 m, byte** image_data, uint num_cols, int input_rows, int output_rows);
    [A(K)] public static extern void fullsize_upsample(Module1 m, jpeg_decompress_struct* cinfo, jpeg_component_info* compptr, byte** input_data, byte*** output_data_ptr);
    [A(K)] public static extern void* plop_jpeg_get_small(Module1 m, jpeg_common_struct* cinfo, ulong sizeofobject);
    [A(K)] public static extern void plop_jpeg_free_small(Module1 m, jpeg_common_struct* cinfo, void* @object, ulong sizeofobject);
    [A(K)] public static extern int plop_jpeg_mem_available(Module1 m, jpeg_common_struct* cinfo, int min_bytes_needed, int max_bytes_needed, int already_allocated);
    [A(K)] public static extern int output_value(Module1 m, jpeg_decompress_struct* cinfo, int ci, int j, int maxj);
    [A(K)] public static extern int largest_input_value(Module1 m, jpeg_decompress_struct* cinfo, int ci, int j, int maxj);
    [A(K)] public static extern int plop_jdiv_round_up(Module1 m, int a, int b);
    [A(K)] public static extern int plop_jround_up(Module1 m, int a, int b);
    [A(K)] public static extern int prolog_entry(Module1 m, prolog_state* state, int tok, sbyte* ptr, sbyte* end, pencoding* enc);
    [A(K)] public static extern int utf16_byte_type(Module1 m, sbyte hi, sbyte lo);
    [A(K)] public static extern int is_xml_space(Module1 m, int c);
    [A(K)] public static extern int plop_XmlSizeOfUnknownEncoding(Module1 m);

    // fonts
    [A(K)] public static extern int plop_fnt_load_cmap(Module1 m, fnt_cmap_stack_s* cmst, sbyte* cmapname, fnt_cmaptype cmaptype);
    [A(K)] public static extern int plop_fnt_get_cmap_cid(Module1 m, fnt_cmap_stack_s* cmst, fnt_cmap_s* cmap, byte* codelist, int* ic, int len);
    [A(K)] public static extern void* plop_tt_read_tab(Module1 m, tt_file* ttf, sbyte* tag, int copytable);
    [A(K)] public static extern int plop_fnt_check_weight(Module1 m, int weight);
    [A(K)] public static extern int plop_fnt_get_maxcid(Module1 m, int charcoll, int supplement);
    [A(K)] public static extern int plop_fnt_weight2stemv(Module1 m, int weight);
    [A(K)] public static extern int plop_fnt_stemv2weight(Module1 m, int stemv);
    [A(K)] public static extern int plop_fnt_macfontstyle2weight(Module1 m, int macfontstyle);
    [A(K)] public static extern void fnt_metrics_cleanup(Module1 m, pdc_core_s* pdc, fnt_font_metrics_s* metrics);
    /// <summary>
    /// A qsort-style comparison over ints passed by address.
    /// </summary>
    [A(K)] public static extern int cmp_int(Module1 m, void* a, void* b);
}
