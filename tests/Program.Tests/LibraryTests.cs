/*
 * Tests the zlib, JPEG and XML code reached through M, and checks some results against the system
 * zlib and libjpeg loaded with DllImport. In the JPEG destination test, output goes through the
 * static callbacks EmptyOutputBuffer and ErrorExit. These record into the static fields written,
 * refuse and errorCode, so state carries from the first half of that test into the second.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xunit;

// zlib, JPEG and XML.
public unsafe class LibraryTests
{
    /// <summary>
    /// The system zlib decompresses what M compressed, which checks M's output against a reference
    /// decoder.
    /// </summary>
    [DllImport("libz.so.1")]
    static extern int uncompress(byte* dest, nuint* destLen, byte* source, nuint sourceLen);

    [DllImport("libz.so.1")]
    static extern int deflateEnd(z_stream_s* strm);

    /// <summary>
    /// The system libjpeg builds the error and memory managers that M's abort and destroy calls
    /// then work on.
    /// </summary>
    [DllImport("libjpeg.so.62")]
    static extern jpeg_error_mgr* jpeg_std_error(jpeg_error_mgr* err);

    [DllImport("libjpeg.so.62")]
    static extern void jinit_memory_mgr(jpeg_common_struct* cinfo);

    [Fact]
    public void ZlibCompressesChecksumsAndInitializes()
    {
        byte[] text = "hello hello hello hello hello"u8.ToArray();
        byte* packed = stackalloc byte[64], back = stackalloc byte[64];
        uint packedLen = M.plop_z_compressBound(null, (uint)text.Length);
        nuint backLen = 64;
        fixed (byte* t = text)
        {
            Assert.Equal(0, M.plop_z_compress(null, packed, &packedLen, t, (uint)text.Length));
            Assert.True(packedLen < text.Length);
            Assert.Equal(0, uncompress(back, &backLen, packed, packedLen));
            Assert.Equal(text, new System.Span<byte>(back, (int)backLen).ToArray());
        }

        fixed (byte* digits = "123456789"u8)
        {
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII digits 1 to 9.
            Assert.Equal(0xCBF43926u, M.plop_z_crc32(null, 0, digits, 9));
        }

        // With a null buffer the test expects the initial value 0, even though 5 is passed as the
        // running CRC.
        Assert.Equal(0u, M.plop_z_crc32(null, 5, null, 0));

        z_stream_s s = default;
        Assert.Equal(0, M.plop_z_deflateInit_(null, &s, 6, M.S("1.2.13"), sizeof(z_stream_s)));
        // Ending the stream releases its state so that s can go to the next init calls.
        deflateEnd(&s);
        // A caller version of 0.9 gives -6, and level 10, above zlib's range of 0–9, gives -2.
        // These are zlib's version error and stream error codes.
        Assert.Equal(-6, M.plop_z_deflateInit_(null, &s, 6, M.S("0.9"), sizeof(z_stream_s)));
        Assert.Equal(-2, M.plop_z_deflateInit_(null, &s, 10, M.S("1.2.13"), sizeof(z_stream_s)));
        Assert.Equal(0, M.plop_z_inflateInit_(null, &s, M.S("1.2.13"), sizeof(z_stream_s)));

        void* p = M.plop_z_zcalloc(null, null, 4, 8);
        M.plop_z_zcfree(null, null, p);
    }

    /// <summary>
    /// written collects the bytes flushed by EmptyOutputBuffer, refuse makes the next flush fail,
    /// and errorCode keeps the message code from the last error exit.
    /// </summary>
    static readonly List<byte> written = new();
    static bool refuse;
    static int errorCode;

    [UnmanagedCallersOnly]
    static int EmptyOutputBuffer(jpeg_compress_struct* cinfo)
    {
        if (refuse)
        {
            // Returning 0 makes no room, and the test expects the compressor to end up in
            // error_exit.
            return 0;
        }

        // The callback runs only after all four bytes are used, so the buffer starts four bytes
        // behind next_output_byte. After saving those bytes it rewinds and frees the whole buffer
        // again.
        byte* start = cinfo->dest->next_output_byte - 4;
        written.AddRange(new System.Span<byte>(start, 4).ToArray());
        cinfo->dest->next_output_byte = start;
        cinfo->dest->free_in_buffer = 4;
        return 1;
    }

    [UnmanagedCallersOnly]
    static void ErrorExit(jpeg_common_struct* cinfo) => errorCode = cinfo->err->msg_code;

    [Fact]
    public void JpegMarkersGoToTheDestinationManager()
    {
        byte* buffer = stackalloc byte[4];
        jpeg_destination_mgr dest = new() { next_output_byte = buffer, free_in_buffer = 4, empty_output_buffer = &EmptyOutputBuffer };
        jpeg_error_mgr err = new() { error_exit = &ErrorExit };
        jpeg_compress_struct cinfo = new() { err = &err, dest = &dest };
        // 0x12, 0x34 and 0xD8 take three bytes. The trailer's 0xFF fills the buffer and flushes
        // all four bytes, then 0xD9 lands at buffer[0] with three bytes left free.
        M.emit_2bytes(null, &cinfo, 0x1234);
        M.emit_marker_byte(null, &cinfo, 0xD8);
        M.write_file_trailer(null, &cinfo);
        Assert.Equal(new byte[] { 0x12, 0x34, 0xD8, 0xFF }, written.ToArray());
        Assert.Equal(0xD9, buffer[0]);
        Assert.Equal(3UL, dest.free_in_buffer);

        refuse = true;
        // 0x56 and 0x78 fit in the three free bytes and 0xD8 fills the buffer. The refused flush
        // then passes code 26 to ErrorExit.
        M.emit_2bytes(null, &cinfo, 0x5678);
        M.emit_marker_byte(null, &cinfo, 0xD8);
        Assert.Equal(26, errorCode);
    }

    [Fact]
    public void JpegObjectsAreDestroyedAndAborted()
    {
        // The blocks are zeroed so that every field not set below starts at 0.
        jpeg_error_mgr* err = (jpeg_error_mgr*)NativeMemory.AllocZeroed(512);
        jpeg_compress_struct* cinfo = (jpeg_compress_struct*)NativeMemory.AllocZeroed(1024);
        cinfo->err = jpeg_std_error(err);
        jinit_memory_mgr((jpeg_common_struct*)cinfo);
        Assert.True(cinfo->mem != null);
        // Abort is expected to move state 103 back to 100 and keep the memory manager. Destroy
        // then releases it and clears both mem and the state.
        cinfo->global_state = 103;
        M.plop_jpeg_abort_compress(null, cinfo);
        Assert.Equal(100, cinfo->global_state);
        M.plop_jpeg_destroy_compress(null, cinfo);
        Assert.True(cinfo->mem == null);
        Assert.Equal(0, cinfo->global_state);
    }

    [Fact]
    public void JpegRowsAndMemory()
    {
        byte* rows = stackalloc byte[] { 1, 2, 0, 0, 9, 9 };
        byte** image = stackalloc byte*[] { rows, rows + 2, rows + 4 };
        // With two columns, input row 0 is copied into rows 1 and 2 so that three output rows are
        // filled.
        M.expand_bottom_edge(null, image, 2, 1, 3);
        Assert.Equal(new byte[] { 1, 2, 1, 2, 1, 2 }, new System.Span<byte>(rows, 6).ToArray());

        byte** output;
        // At full size nothing is resampled, so the output row array is the input array itself.
        M.fullsize_upsample(null, null, null, image, &output);
        Assert.True(output == image);

        byte* small = (byte*)M.plop_jpeg_get_small(null, null, 16);
        Assert.Equal(0, small[15]);
        M.plop_jpeg_free_small(null, null, small, 16);
        // With nothing used yet, the call reports the requested maximum of 500, not the minimum of
        // 100.
        Assert.Equal(500, M.plop_jpeg_mem_available(null, null, 100, 500, 0));
    }

    /// <summary>
    /// Calls the handler that the previous call stored in state, passing the token and null for the
    /// other arguments.
    /// </summary>
    static int Call(prolog_state* state, int tok) => state->handler(state, tok, null, null, null);

    [Fact]
    public void PrologEntryLeavesItsHandlerBehind()
    {
        prolog_state state;
        // Token 12 is accepted with 57 and leaves a handler behind. That handler takes 15 and 12
        // but turns down 29 with -1.
        Assert.Equal(57, M.prolog_entry(null, &state, 12, null, null, null));
        Assert.Equal(0, Call(&state, 15));
        Assert.Equal(-1, Call(&state, 29));
        Assert.Equal(0, Call(&state, 12));

        // A first token that is turned down still leaves a handler in state, and that handler then
        // accepts 12.
        Assert.Equal(-1, M.prolog_entry(null, &state, 29, null, null, null));
        Assert.Equal(0, Call(&state, 12));

        // Carriage return (13) counts as XML white space, but vertical tab (11) does not.
        Assert.Equal((1, 0), (M.is_xml_space(null, 13), M.is_xml_space(null, 11)));
        Assert.Equal(2024, M.plop_XmlSizeOfUnknownEncoding(null));
    }
}
