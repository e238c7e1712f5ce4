/*
 * Checks Module1's encoding table, glyph-name store and XMP packet builder through M, each test on
 * a fresh context. Encodings are loaded into the context by name. Their code vectors are then
 * looked up by the returned pdc_encoding number. Glyph names and XMP text come back as native
 * strings read with M.Str.
 */
using System;
using Xunit;

// Core encodings, glyph names and XMP packets.
public unsafe class EncodingTests
{
    [Fact]
    public void EncodingsLoadOnceAndMapCodes()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        int cp;
        pdc_encoding winansi = M.plop_pdc_get_encoding(null, pdc, M.S("winansi"), &cp, 1);
        // The first load reports code page 1252.
        Assert.Equal(1252, cp);
        Assert.Equal(winansi, M.plop_pdc_get_encoding(null, pdc, M.S("WinAnsi"), &cp, 1));
        // A second request with different letter case returns the encoding already loaded and
        // reports code page 0.
        Assert.Equal(0, cp);
        // Code 0x80 in WinAnsi is the euro sign, U+20AC.
        Assert.Equal(0x20AC, M.plop_pdc_get_encoding_vector(null, pdc, winansi)->codes[0x80]);

        pdc_encoding latin2 = M.plop_pdc_get_encoding(null, pdc, M.S("iso8859-2"), &cp, 0);
        Assert.NotEqual(winansi, latin2);
        Assert.Equal(0x0104, M.plop_pdc_get_encoding_vector(null, pdc, latin2)->codes[0xA1]);

        // With verbose 0 an unknown name gives pdc_encoding_notdef; with verbose 1 it throws a
        // message naming the encoding.
        Assert.Equal(pdc_encoding.pdc_encoding_notdef, M.plop_pdc_get_encoding(null, pdc, M.S("nonesuch"), &cp, 0));
        // The pointer is made outside the lambda, because a local whose address is taken cannot
        // also be captured by a lambda.
        int* pcp = &cp;
        Assert.Contains("nonesuch", Assert.ThrowsAny<Exception>(() => M.plop_pdc_get_encoding(null, pdc, M.S("nonesuch"), pcp, 1)).Message);
        Assert.True(M.plop_pdc_get_encoding_vector(null, pdc, (pdc_encoding)7) == null);
    }

    [Fact]
    public void HostEncodingIsFoundOnceLoadedAndCleanedUp()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        // The host encoding cannot be found before it is loaded.
        Assert.Equal(pdc_encoding.pdc_encoding_notdef, M.plop_pdc_find_lang_encoding(null, pdc));
        int cp;
        pdc_encoding enc = M.plop_pdc_get_encoding(null, pdc, M.plop_pdc_get_lang_encoding(null, pdc), &cp, 1);
        Assert.Equal(enc, M.plop_pdc_find_lang_encoding(null, pdc));

        pdc_encodingvector_s* ev = M.plop_pdc_get_encoding_vector(null, pdc, enc);
        ev->sortedslots = (ushort*)M.pdc_default_malloc(null, null, 512, null);
        M.plop_pdc_cleanup_encoding(null, pdc, ev);
    }

    [Fact]
    public void GlyphNamesAreRegisteredOrMadeUp()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        Assert.Equal("uni20AC", M.Str(M.plop_pdc_insert_unicode(null, pdc, 0x20AC)));
        // 0x20AD now has a registered name, which is returned in place of uni20AD.
        M.plop_pdc_register_glyphname(null, pdc, M.S("Euro"), 0x20AD, 0);
        Assert.Equal("Euro", M.Str(M.plop_pdc_insert_unicode(null, pdc, 0x20AD)));

        ushort a = 5, b = 9;
        Assert.Equal((-1, 1, 0), (M.pdc_cmp_unicode(null, &a, &b), M.pdc_cmp_unicode(null, &b, &a), M.pdc_cmp_unicode(null, &a, &a)));
        Assert.Equal("ab", M.Str(M.plop_pdc_convert_name(null, pdc, M.S("abc"), 2, 0)));
        // 127 and 159 count as not printable; 160 counts as printable.
        Assert.Equal((1, 0, 0, 1), (M.plop_pdc_logg_isprint(null, 'A'), M.plop_pdc_logg_isprint(null, 127), M.plop_pdc_logg_isprint(null, 159), M.plop_pdc_logg_isprint(null, 160)));
    }

    [Fact]
    public void XmpPacketsFilledAndEmpty()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        string header = M.Str(M.plop_pdc_xmp_get_header(null));
        Assert.Equal("<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>", header);

        xmp_packet_s* xmp = M.plop_pdc_xmp_create_packet(null, pdc, 0, 0, 0, 2, 1);
        string text = M.Str(xmp->text, xmp->len);
        Assert.StartsWith(header, text);
        // The packet ends with 2048 spaces of padding, a newline and the end marker.
        Assert.EndsWith(new string(' ', 2048) + "\n<?xpacket end=\"w\"?>", text);
        Assert.Contains("<x:xmpmeta", text);
        Assert.Equal((2, 1), (xmp->pdfa_status, xmp->validate_text));

        xmp = M.plop_pdc_xmp_create_empty_packet(null, pdc, 0, 0, 0, 3, 0);
        // An empty packet has no text but keeps pdfa_status.
        Assert.True(xmp->text == null && xmp->pdfa_status == 3);

        Assert.Equal(1, M.xmp_is_tagged_type(null, xmp_property_type.ptrm_tagDate));
        Assert.Equal(0, M.xmp_is_tagged_type(null, 0));
    }
}
