/*
 * Tests module start-up and shutdown, then a set of rules in M that need no setup: path stat,
 * stamp fitting, buffer sizes, PDF permissions, character classes, and the zlib, font, JPEG and
 * reader helpers. The first test relies on its order of calls. Its first call into M starts the
 * module, and DomainUnload runs the registered exit functions and resets the start-up state.
 */
using System.IO;
using Xunit;

// The start-up, and the self-contained rules of the first commit.
public unsafe class StartupTests
{
    /// <summary>
    /// Counts runs of Ran across both unloads.
    /// </summary>
    static int ran;

    static void Ran() => ran++;

    [Fact]
    public void FirstUseStartsTheModuleAndUnloadRunsTheExitListOnce()
    {
        // The first call into M is expected to complete process, default-domain and app-domain
        // start-up together.
        Assert.Equal(17, M.plop_pdc_get_pdf_version(null, 173));
        Assert.Equal(1, M.isModuleLoaded(null));
        Assert.Equal(l.Progress.State.Completed, M.processInitState(null));
        Assert.Equal(l.Progress.State.Completed, M.defaultDomainInitState(null));
        Assert.Equal(l.Progress.State.Completed, M.appDomainInitState(null));

        // More than the 32 slots the list starts with.
        for (int i = 0; i < 40; i++)
        {
            M._atexit_m_appdomain(null, &Ran);
        }

        M.DomainUnload(null, null, null);
        // The second unload must not run the list again, so 40 registrations give exactly 40 runs.
        M.DomainUnload(null, null, null);
        Assert.Equal(40, ran);
        Assert.Equal(0, M.isModuleLoaded(null));
        Assert.Equal(l.Progress.State.Unready, M.processInitState(null));
    }

    [Fact]
    public void PathStatTellsFileFolderAndWhatIsMissing()
    {
        string dir = Directory.CreateTempSubdirectory().FullName, file = Path.Combine(dir, "f");
        File.WriteAllText(file, "x");
        Assert.Equal(pdc_stat.pdc_is_file, M.plop_pdc_path_stat(null, null, M.S(file)));
        Assert.Equal(pdc_stat.pdc_is_dir, M.plop_pdc_path_stat(null, null, M.S(dir)));
        // A missing file and a file under a missing folder are both reported as not existing.
        Assert.Equal(pdc_stat.pdc_not_exist, M.plop_pdc_path_stat(null, null, M.S(file + "2")));
        Assert.Equal(pdc_stat.pdc_not_exist, M.plop_pdc_path_stat(null, null, M.S(Path.Combine(dir, "no", "f"))));
    }

    [Fact]
    public void StampboxFitsUprightTurnedAndTilted()
    {
        double wbox, hbox, w1, h1;
        // With 2, a 100×50 area is filled exactly, and 50×100 gives the same box turned, with w1
        // and h1 swapped. With 3 the fit is tilted, and the box still keeps a width three times
        // its height.
        M.plop_pdc_fit_stampbox(null, 100, 50, 2, &wbox, &hbox, &w1, &h1);
        Assert.Equal((100.0, 50.0, 0.0, 50.0), (wbox, hbox, w1, h1));
        M.plop_pdc_fit_stampbox(null, 50, 100, 2, &wbox, &hbox, &w1, &h1);
        Assert.Equal((100.0, 50.0, 50.0, 0.0), (wbox, hbox, w1, h1));
        M.plop_pdc_fit_stampbox(null, 100, 50, 3, &wbox, &hbox, &w1, &h1);
        Assert.Equal((6.25, 31.25), (w1, h1));
        Assert.Equal(3.0, wbox / hbox, 9);
    }

    [Fact]
    public void CoreRules()
    {
        // 40000 gives 49152, but one byte more than that, 49153, jumps to 65536.
        Assert.Equal(8000UL, M.calc_buffer_size(null, 1000, 0, 5000));
        Assert.Equal(49152UL, M.calc_buffer_size(null, 1000, 0, 40000));
        Assert.Equal(65536UL, M.calc_buffer_size(null, 1000, 0, 49153));
        Assert.Equal(356UL, M.calc_buffer_size(null, 100, 64, 300));

        // Bit 1 << 30 passes at 150 but not at 140. 512 passes at 140 but not at 130.
        Assert.Equal(0, M.plop_pdc_check_permissions(null, 140, 1 << 30));
        Assert.Equal(1, M.plop_pdc_check_permissions(null, 150, 1 << 30));
        Assert.Equal(0, M.plop_pdc_check_permissions(null, 130, 512));
        Assert.Equal(0, M.plop_pdc_check_permissions(null, 130, 256 | 32));
        Assert.Equal(1, M.plop_pdc_check_permissions(null, 140, 512));
        Assert.Equal(3, M.plop_pdc_get_pdf_extensionlevel(null, 173));

        // Soft hyphen (173) and paragraph separator (8233) allow a line break, but the space (32)
        // does not.
        Assert.Equal(1, M.plop_pdc_is_linebreaking_relchar(null, 173));
        Assert.Equal(1, M.plop_pdc_is_linebreaking_relchar(null, 8233));
        Assert.Equal(0, M.plop_pdc_is_linebreaking_relchar(null, 32));
        // U+30A1 and the half-width U+FF9D count as katakana, but U+30A0, just below the block,
        // does not.
        Assert.Equal(1, M.plop_pdc_is_katakana_char(null, 12449));
        Assert.Equal(0, M.plop_pdc_is_katakana_char(null, 12448));
        Assert.Equal(1, M.plop_pdc_is_katakana_char(null, 65437));
    }

    [Fact]
    public void ZlibRules()
    {
        Assert.Equal(65567u, M.plop_z_compressBound(null, 65536));
        // adler32("abc") = 0x024d0127, adler32("de") = 0x012f00ca; "abcde" gives sums 0x01f0 and
        // 0x05c8: 0x0127 + 0x00ca - 1, and 0x024d + 0x012f + 2 * 0x0126.
        Assert.Equal(0x05c801f0u, M.plop_z_adler32_combine(null, 0x024d0127, 0x012f00ca, 2));
        // The low n bits are reversed, so 110 becomes 011 and a single bit stays as it is.
        Assert.Equal(0b011u, M.bi_reverse(null, 0b110, 3));
        Assert.Equal(0b1u, M.bi_reverse(null, 0b1, 1));
    }

    [Fact]
    public void FontRules()
    {
        Assert.Equal(400, M.plop_fnt_check_weight(null, -1234567890));
        Assert.Equal(1000, M.plop_fnt_check_weight(null, 1200));
        Assert.Equal(500, M.plop_fnt_check_weight(null, 5));
        Assert.Equal(400, M.plop_fnt_check_weight(null, 450));
        // 400 maps to a stem width of 88, but 88 maps back to 401, so the two conversions are not
        // exact inverses.
        Assert.Equal(88, M.plop_fnt_weight2stemv(null, 400));
        Assert.Equal(401, M.plop_fnt_stemv2weight(null, 88));
        Assert.Equal(0, M.plop_fnt_stemv2weight(null, 50));
        Assert.Equal(700, M.plop_fnt_macfontstyle2weight(null, 1));
        Assert.Equal(8283, M.plop_fnt_get_maxcid(null, 1, 0));
        Assert.Equal(23057, M.plop_fnt_get_maxcid(null, 1, 9));
        Assert.Equal(22352, M.plop_fnt_get_maxcid(null, 2, 3));
        Assert.Equal(29063, M.plop_fnt_get_maxcid(null, 2, 4));
        Assert.Equal(30000, M.plop_fnt_get_maxcid(null, 6, 0));
        // An unknown first argument, 7, gives 0.
        Assert.Equal(0, M.plop_fnt_get_maxcid(null, 7, 0));
    }

    [Fact]
    public void JpegRules()
    {
        // Quality is clamped to 1–100, then gives 5000 / q below 50 and 200 - 2q otherwise. So 0
        // becomes 1 and gives 5000, 75 gives 50, and 200 becomes 100 and gives 0.
        Assert.Equal(5000, M.plop_jpeg_quality_scaling(null, 0));
        Assert.Equal(500, M.plop_jpeg_quality_scaling(null, 10));
        Assert.Equal(50, M.plop_jpeg_quality_scaling(null, 75));
        Assert.Equal(0, M.plop_jpeg_quality_scaling(null, 200));
        Assert.Equal(3, M.plop_jdiv_round_up(null, 10, 4));
        // 10 rounded up to a multiple of 4 is 12, and 12 is already a multiple, so it stays.
        Assert.Equal(12, M.plop_jround_up(null, 10, 4));
        Assert.Equal(12, M.plop_jround_up(null, 12, 4));
        // With 3 levels, level 1 outputs (255 + 1) / 3 = 85, and the inputs mapped to it end at (3
        // * 255 + 3) / 6 = 128.
        Assert.Equal(85, M.output_value(null, null, 0, 1, 3));
        Assert.Equal(128, M.largest_input_value(null, null, 0, 1, 3));
    }

    [Fact]
    public void ReaderAndXmlRules()
    {
        // High bytes 0xD8 and 0xDF both lie in the surrogate range D800–DFFF, yet they get
        // different types.
        Assert.Equal(7, M.utf16_byte_type(null, unchecked((sbyte)0xD8), 0));
        Assert.Equal(8, M.utf16_byte_type(null, unchecked((sbyte)0xDF), 0));
        Assert.Equal(0, M.utf16_byte_type(null, -1, -2));
        Assert.Equal(29, M.utf16_byte_type(null, -1, 0));
        // p = a + b - c, and the nearest of a, b and c wins, with ties going first to a and then
        // to b. For 10, 20, 15, p is 15 and c wins. For 10, 20, 10, p is 20 and b wins.
        Assert.Equal(15, M.paeth_predictor(null, 10, 20, 15));
        Assert.Equal(10, M.paeth_predictor(null, 10, 10, 10));
        Assert.Equal(20, M.paeth_predictor(null, 10, 20, 10));
        Assert.Equal(3, M.bit_length(null, 5));
        // -1 has all 32 bits set.
        Assert.Equal(32, M.bit_length(null, -1));
        // 9 bits round up to 2 bytes.
        Assert.Equal(2, M.bits_to_bytes(null, 9));
        Assert.Equal(0, M.bits_to_bytes(null, 0));
    }
}
