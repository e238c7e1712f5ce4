using System.Runtime.InteropServices;

internal partial class Module1
{
    // zlib, from the machine's libz. Its uLong is 64 bits here, the module's 32.
    [DllImport("libz.so.1", EntryPoint = "compress2")]
    static extern unsafe int compress2(byte* dest, nuint* destLen, byte* source, nuint sourceLen, int level);

    static unsafe int plop_z_compress2(byte* dest, uint* destLen, byte* source, uint sourceLen, int level)
    {
        nuint len = *destLen;
        int err = compress2(dest, &len, source, sourceLen, level);
        *destLen = (uint)len;
        return err;
    }

    [DllImport("libz.so.1", EntryPoint = "crc32")]
    static extern unsafe uint crc32(nuint crc, byte* buf, uint len);

    [DllImport("libz.so.1", EntryPoint = "deflateInit2_")]
    static extern unsafe int plop_z_deflateInit2_(z_stream_s* strm, int level, int method, int windowBits, int memLevel, int strategy, sbyte* version, int stream_size);

    [DllImport("libz.so.1", EntryPoint = "inflateInit2_")]
    static extern unsafe int plop_z_inflateInit2_(z_stream_s* strm, int windowBits, sbyte* version, int stream_size);

    // libjpeg, from the machine's libjpeg.
    [DllImport("libjpeg.so.62", EntryPoint = "jpeg_destroy")]
    static extern unsafe void plop_jpeg_destroy(jpeg_common_struct* cinfo);

    [DllImport("libjpeg.so.62", EntryPoint = "jpeg_abort")]
    static extern unsafe void plop_jpeg_abort(jpeg_common_struct* cinfo);

    [DllImport("libjpeg.so.62", EntryPoint = "jcopy_sample_rows")]
    static extern unsafe void plop_jcopy_sample_rows(byte** input_array, int source_row, byte** output_array, int dest_row, int num_rows, uint num_cols);

    const int JERR_CANT_SUSPEND = 26;

    // One byte to the destination manager, which empties its buffer when it is full.
    static unsafe void emit_byte(jpeg_compress_struct* cinfo, int val)
    {
        jpeg_destination_mgr* dest = cinfo->dest;
        *dest->next_output_byte++ = (byte)val;
        if (--dest->free_in_buffer == 0 && dest->empty_output_buffer(cinfo) == 0)
        {
            cinfo->err->msg_code = JERR_CANT_SUSPEND;
            cinfo->err->error_exit((jpeg_common_struct*)cinfo);
        }
    }

    // A marker: 0xFF, then its code.
    static unsafe void emit_marker(jpeg_compress_struct* cinfo, JPEG_MARKER mark)
    {
        emit_byte(cinfo, 0xFF);
        emit_byte(cinfo, (int)mark);
    }

    // expat's prolog: after the XML declaration only white space (token 15) keeps the prolog
    // going here; what the prolog does not take is an error.
    static readonly unsafe delegate*<prolog_state*, int, sbyte*, sbyte*, pencoding*, int> prolog1_handler = &prolog1;

    static unsafe int prolog1(prolog_state* state, int tok, sbyte* ptr, sbyte* end, pencoding* enc)
    {
        return tok == 15 ? 0 : common(state, tok, ptr, end, enc);
    }

    static unsafe int common(prolog_state* state, int tok, sbyte* ptr, sbyte* end, pencoding* enc)
    {
        state->handler = &prolog_error;
        return -1;
    }
}
