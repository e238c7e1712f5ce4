/*
 * Exercises Module1's core functions one call at a time through M, passing null for the Module1
 * argument. Most tests start from a fresh PLOP_new context and read error numbers and messages
 * from its pdc core. Errors surface as .NET exceptions. plop_jbuf, plop_exit_try and plop_catch
 * show how a try block records those errors and clears them. Native strings are built with M.S and
 * read back with M.Str.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

// The document context and the core: errors, try/catch, files, names, text, formatting.
public unsafe class CoreTests
{
    [Fact]
    public void ContextConvertsUtf8ToUtf16AndBack()
    {
        PLOP_s* p = M.PLOP_new(null);
        int n;
        // "Grüße €" has seven characters, so n becomes 14, the same bytes Encoding.Unicode yields
        // with no byte-order mark.
        sbyte* le = M.plop_pl__utf8_to_utf16(null, p, M.S("Grüße €"), M.S("utf16le"), &n);
        Assert.Equal(Encoding.Unicode.GetBytes("Grüße €"), new Span<byte>(le, n).ToArray());
        // n is read as the input length before the call writes the UTF-8 size back into it.
        Assert.Equal("Grüße €", M.Str(M.plop_pl__utf16_to_utf8(null, p, le, n, &n), n));

        sbyte* be = M.plop_pl__utf8_to_utf16(null, p, M.S("Grüße €"), M.S("utf16be"), &n);
        // The big-endian result has no mark of its own, so one is put in front to check that the
        // reverse conversion reads FE FF as a mark. bom[2..] compares only the converted bytes.
        byte[] bom = [0xFE, 0xFF, .. new Span<byte>(be, n)];
        Assert.Equal(Encoding.BigEndianUnicode.GetBytes("Grüße €"), bom[2..]);
        fixed (byte* b = bom)
        {
            // Str without a length relies on the result being NUL-terminated.
            Assert.Equal("Grüße €", M.Str(M.plop_pl__utf16_to_utf8(null, p, (sbyte*)b, bom.Length, &n)));
        }

        M.plop_pl__close(null, p);
    }

    [Fact]
    public void ErrorInsideTryIsCaughtOnceAndRethrown()
    {
        PLOP_s* p = M.PLOP_new(null);
        Assert.True(M.plop_jbuf(null, p) != null);
        M.plop_exit_try(null, p);
        Assert.Equal(0, M.plop_catch(null, p));

        M.plop_jbuf(null, p);
        // check_number throws before plop_exit_try runs, so the try block stays open and the error
        // waits for plop_catch.
        var e = Assert.ThrowsAny<Exception>(() =>
        {
            M.plop_pdc_check_number(null, p->pdc, M.S("width"), 2e18);
            M.plop_exit_try(null, p);
        });
        // The first catch takes the error; the second finds none.
        Assert.Equal(1, M.plop_catch(null, p));
        Assert.Equal(0, M.plop_catch(null, p));
        Assert.Equal(1106, p->pdc->errnum);
        // The message starts with the number in brackets, then the current API name (here
        // PLOP_new), then the parameter name.
        Assert.StartsWith("[1106] PLOP_new: width", e.Message);
        Assert.Equal("PLOP_new", M.Str(M.plop_pdc_get_apiname(null, p->pdc)));
        Assert.Equal(e.Message, Assert.ThrowsAny<Exception>(() => M.plop_rethrow(null, p)).Message);
        Assert.Equal(0, M.plop_catch(null, null));
    }

    [Fact]
    public void NumbersAndUnsupportedFeatures()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        M.plop_pdc_check_number(null, pdc, M.S("x"), -1e18);
        Assert.ThrowsAny<Exception>(() => M.plop_pdc_check_number(null, pdc, M.S("x"), double.NaN));
        // With warning 1 the number is kept in errnum and nothing is thrown.
        M.plop_pdc_set_unsupp_error(null, pdc, 1500, 1501, 1);
        Assert.Equal(1500, pdc->errnum);
        Assert.Contains("[1501]", Assert.ThrowsAny<Exception>(() => M.plop_pdc_set_unsupp_error(null, pdc, 1501, 1500, 0)).Message);
    }

    [Fact]
    public void FilesAreWrittenAndFailedOpensRecorded()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        string dir = Directory.CreateTempSubdirectory().FullName, file = Path.Combine(dir, "a.txt");
        // All 5 bytes are written, with flags 1024 for a new file.
        Assert.Equal(5UL, M.plop_pdc_write_file(null, pdc, M.S(file), null, M.S("hello"), 5, 1024));
        Assert.Equal("hello", File.ReadAllText(file));

        // The folder "no" does not exist, so nothing is written and 0 comes back; the failure is
        // then seen by plop_pdc_check_fopen_errmsg.
        Assert.Equal(0UL, M.plop_pdc_write_file(null, pdc, M.S(Path.Combine(dir, "no", "a")), null, M.S("x"), 1, 1024));
        Assert.Equal(-1, M.plop_pdc_check_fopen_errmsg(null, pdc, 0));
        Assert.Equal(0, M.plop_pdc_check_fopen_errmsg(null, pdc, 1));

        // Flags 2048 append, so the three bytes land after "hello".
        pdc_file_s* sfp = M.plop_pdc_fopen(null, pdc, M.S(file), null, null, 0, 2048);
        Assert.Equal(3UL, M.plop_pdc_fwrite_direct(null, sfp, M.S("abc"), 3));
        M.plop_pdc_fclose(null, sfp);
        Assert.Equal("helloabc", File.ReadAllText(file));
    }

    [Fact]
    public void FileNamesFromUtf16WithByteOrderMark()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        // len 5 cuts "a.pdfxyz" down to its first five bytes.
        Assert.Equal("a.pdf", M.Str(M.plop_pdc_convert_filename(null, pdc, M.S("a.pdfxyz"), 5, null, 1)));
        // UTF-16BE with its mark, then d and é, then a two-byte terminator, which is found because
        // len is 0.
        byte[] name = [0xFE, 0xFF, 0, (byte)'d', 0, 0xE9, 0, 0];
        fixed (byte* b = name)
        {
            Assert.Equal("dé", M.Str(M.plop_pdc_convert_filename(null, pdc, (sbyte*)b, 0, null, 1)));
            Assert.Equal(0xFE, (byte)*M.plop_pdc_convert_filename(null, pdc, (sbyte*)b, 0, null, 0));
        }
    }

    [Fact]
    public void FormatsLikePrintf()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        sbyte* buf = stackalloc sbyte[4096];
        // One 64-bit slot per argument, in format order: doubles as bit patterns, strings as
        // pointers, and for %*d the width 4 before the value 3, giving "   3".
        long* args = stackalloc long[] { BitConverter.DoubleToInt64Bits(3.14159), 7, 255, 'Z', (long)M.S("str"), -42, BitConverter.DoubleToInt64Bits(12345.678), BitConverter.DoubleToInt64Bits(0.0001234), 5, 8, (long)M.S("abcdef"), -9000000000, BitConverter.DoubleToInt64Bits(1e20), 4, 3 };
        string format = "%5.2f|%-4d|%x|%c|%s|%05d|%e|%g|%+i|%#o|%.3s|%lld|%G|%*d|%%";
        int n = M.plop_pdc_vsprintf(null, pdc, 0, buf, M.S(format), (sbyte*)args);
        // %5.2f rounds 3.14159 to 3.14 and pads it to five characters, %05d puts the sign inside
        // the width as -0042, and %#o writes 8 as 010.
        Assert.Equal(" 3.14|7   |ff|Z|str|-0042|1.234568e+04|0.0001234|+5|010|abc|-9000000000|1E+20|   3|%", M.Str(buf));
        Assert.Equal(n, M.Str(buf).Length);

        args[0] = (long)M.S("hello");
        args[1] = 42;
        // size 6 holds five characters plus the terminator, yet the return is 8, the untruncated
        // length of "hello-42".
        Assert.Equal(8, M.plop_pdc_vsnprintf(null, pdc, buf, 6, M.S("%s-%d"), (sbyte*)args));
        Assert.Equal("hello", M.Str(buf));
    }

    [Fact]
    public void FormattedOutputToAFileAndCoreBuffers()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "f");
        pdc_file_s* sfp = M.plop_pdc_fopen(null, pdc, M.S(file), null, null, 0, 1024);
        long arg = 12;
        Assert.Equal(4, M.plop_pdc_vfprintf(null, pdc, sfp, M.S("n=%u"), (sbyte*)&arg));
        M.plop_pdc_fclose(null, sfp);
        Assert.Equal("n=12", File.ReadAllText(file));

        sbyte** list = (sbyte**)M.pdc_default_malloc(null, null, 16, null);
        list[0] = (sbyte*)M.pdc_default_malloc(null, null, 8, null);
        list = (sbyte**)M.pdc_default_realloc(null, null, list, 32, null);
        M.plop_pdc_cleanup_stringlist(null, pdc, list);
        M.pdc_default_free(null, null, M.pdc_default_malloc(null, null, 1, null));

        pdc_branch_s branch = new() { name = M.S("Kids") };
        Assert.Equal("Kids", M.Str(M.plop_pdc_get_name_treebranch(null, &branch)));
    }

    [Fact]
    public void SystemFilesTimeAndLibraries()
    {
        Assert.True(M.plop_pdc_get_maxfilehandles(null) > 0);
        Assert.Equal(Environment.GetEnvironmentVariable("PATH"), M.Str(M.plop_pdc_getenv(null, M.S("PATH"))));

        // 365 days after the epoch is 1 January 1971, and tm_year counts from 1900, so it is 71.
        long t = 86400 * 365;
        Assert.Equal(71, M.gmtime(null, &t)->tm_year);
        Assert.Equal(3600.0, M.difftime(null, t + 3600, t));
        Assert.True(Math.Abs(M.time(null, null) - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) < 5);
        // tm_isdst -1 leaves daylight saving open. The expected value is midnight on 1 January
        // 2000 in the machine's local zone.
        tm local = new() { tm_year = 100, tm_mday = 1, tm_isdst = -1 };
        Assert.Equal(new DateTimeOffset(new DateTime(2000, 1, 1)).ToUnixTimeSeconds(), M.mktime(null, &local));

        // libz.so.1 is zlib's usual Linux file name, and zlib exports crc32.
        void* zlib = M.pdc_load_library(null, M.S("libz.so.1"));
        Assert.True(M.pdc_get_proc_address(null, zlib, M.S("crc32")) != null);
        Assert.True(M.pdc_get_proc_address(null, zlib, M.S("no_such_function")) == null);
        Assert.True(M.pdc_load_library(null, M.S("no_such_library.so")) == null);
    }
}
