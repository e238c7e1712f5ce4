/*
 * Tests the font code reached through M in two parts. The CMap test registers one CMap file by
 * name and a folder as a search path, loads CMaps into one stack and decodes a byte string into
 * CIDs. The TrueType test reads tables from a small font image built in place. Checks on metrics
 * cleanup and on integer comparison close the file.
 */
using System;
using System.IO;
using Xunit;

// Fonts: CMaps and TrueType tables.
public unsafe class FontTests
{
    /// <summary>
    /// Codes 00–80 take one byte and 8140–FFFF take two. One-byte codes 20–7E map to CIDs counting
    /// up from 1, and 8140 and 8141 map to 633 and 634.
    /// </summary>
    const string CMap = "%!PS-Adobe-3.0 Resource-CMap\n/CIDInit /ProcSet findresource begin\nbegincmap\n/CMapName /Test-H def\n"
        + "2 begincodespacerange\n<00> <80>\n<8140> <FFFF>\nendcodespacerange\n1 begincidrange\n<20> <7e> 1\nendcidrange\n"
        + "2 begincidchar\n<8140> 633\n<8141> 634\nendcidchar\nendcmap\n";

    [Fact]
    public void CMapsMapCodesToCids()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "Test-H"), CMap);
        File.WriteAllText(Path.Combine(dir, "Other-V"), CMap);
        M.plop_pdc_add_resource(null, pdc, M.S("CMap"), M.S("Test-H"), M.S(Path.Combine(dir, "Test-H")));
        M.plop_pdc_add_resource(null, pdc, M.S("SearchPath"), null, M.S(dir));
        fnt_cmap_stack_s cmst = new() { pdc = pdc };
        // Test-H is found through its own resource entry and Other-V only through the search path.
        // Loading Test-H a second time is expected to give index 0 again.
        Assert.Equal(0, M.plop_fnt_load_cmap(null, &cmst, M.S("Test-H"), 0));
        Assert.Equal(1, M.plop_fnt_load_cmap(null, &cmst, M.S("Other-V"), 0));
        Assert.Equal(0, M.plop_fnt_load_cmap(null, &cmst, M.S("Test-H"), 0));

        byte* codes = stackalloc byte[] { 0x41, 0x81, 0x41, 0x10 };
        int ic = 0;
        // 0x41 is a one-byte code and gives 1 + (0x41 - 0x20) = 34. ic then points at 0x81, which
        // starts the two-byte code 8141.
        Assert.Equal(34, M.plop_fnt_get_cmap_cid(null, &cmst, cmst.cmaps, codes, &ic, 4));
        Assert.Equal(1, ic);
        Assert.Equal(634, M.plop_fnt_get_cmap_cid(null, &cmst, cmst.cmaps, codes, &ic, 4));
        Assert.Equal(3, ic);
        // 0x10 lies in the one-byte space but in no range, so it gives CID 0 and ic still moves
        // past it.
        Assert.Equal(0, M.plop_fnt_get_cmap_cid(null, &cmst, cmst.cmaps, codes, &ic, 4));
        Assert.Equal(4, ic);

        fnt_cmap_stack_s* stack = &cmst;
        Assert.Contains("Missing-H", Assert.ThrowsAny<Exception>(() => M.plop_fnt_load_cmap(null, stack, M.S("Missing-H"), 0)).Message);
    }

    [Fact]
    public void TrueTypeTablesAreCopiedOrPointedTo()
    {
        // The offset table lists two tables, followed by the head data 1–4 at offset 44 and the
        // name data 5–7 at offset 48.
        byte[] font = [0, 1, 0, 0, 0, 2, 0, 32, 0, 1, 0, 0,
            (byte)'h', (byte)'e', (byte)'a', (byte)'d', 0, 0, 0, 0, 0, 0, 0, 44, 0, 0, 0, 4,
            (byte)'n', (byte)'a', (byte)'m', (byte)'e', 0, 0, 0, 0, 0, 0, 0, 48, 0, 0, 0, 3,
            1, 2, 3, 4, 5, 6, 7];
        fixed (byte* img = font)
        {
            tt_file ttf = new() { pdc = M.PLOP_new(null)->pdc, img = img, imglen = font.Length };
            byte* head = (byte*)M.plop_tt_read_tab(null, &ttf, M.S("head"), 1);
            // With 1 the table comes back as a copy and with 0 as a pointer into the image. A
            // table that is absent gives null.
            Assert.True(head != img + 44);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new Span<byte>(head, 4).ToArray());
            Assert.True(M.plop_tt_read_tab(null, &ttf, M.S("name"), 0) == img + 48);
            Assert.True(M.plop_tt_read_tab(null, &ttf, M.S("glyf"), 1) == null);
        }

        fnt_font_metrics_s metrics = new() { widths = M.pdc_default_malloc(null, null, 8, null) };
        M.fnt_metrics_cleanup(null, null, &metrics);
        // The second cleanup finds widths already null and must do nothing.
        M.fnt_metrics_cleanup(null, null, &metrics);
        Assert.True(metrics.widths == null);
        int a = int.MinValue, b = 1;
        // int.MinValue against 1 checks that the comparison keeps its sign in the case where a
        // subtraction would overflow.
        Assert.Equal((-1, 1), (M.cmp_int(null, &a, &b), M.cmp_int(null, &b, &a)));
    }
}
