/*
 * Holds the core's tables of 8-bit encodings and glyph names and builds XMP packets.
 * plop_pdc_insert_encoding builds a 256-entry vector from a runtime code page and appends it to
 * pdc->encodings; the entry's index becomes the encoding's number. plop_pdc_find_encoding looks a
 * name up in that table, and plop_pdc_get_encoding_info turns a number back into its entry. Glyph
 * names live in a list that plop_pdc_register_glyphname pushes onto and plop_pdc_unicode2glyphname
 * searches, newest entry first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

internal partial class Module1
{
    // The number of an encoding the core holds, by name.
    static unsafe pdc_encoding plop_pdc_find_encoding(pdc_core_s* pdc, sbyte* encoding)
    {
        for (int i = 0; i < pdc->n_encodings; i++)
        {
            // Case is ignored, so "WinAnsi" finds "winansi". The lowest matching index wins, and
            // notdef comes back when nothing matches.
            if (string.Equals(pdc_str(pdc->encodings[i].vector->apiname), pdc_str(encoding), StringComparison.OrdinalIgnoreCase))
            {
                return (pdc_encoding)i;
            }
        }

        return pdc_encoding.pdc_encoding_notdef;
    }

    // Loads an 8-bit encoding from the runtime's code pages: winansi, macroman, iso8859-N, cpNNNN.
    static unsafe pdc_encoding plop_pdc_insert_encoding(pdc_core_s* pdc, sbyte* encoding, int* codepage, int verbose)
    {
        string name = pdc_str(encoding).ToLowerInvariant();
        // Examples: iso8859-2 gives 28592, cp1250 gives 1250 and macroman gives 10000. iso8859-16
        // and unknown names keep 0 and fail below.
        int cp = name == "winansi" ? 1252 : name == "macroman" ? 10000 : 0;
        if (name.StartsWith("iso8859-") && int.TryParse(name.Substring(8), out int part) && part >= 1 && part <= 15)
        {
            cp = 28590 + part;
        }
        else if (name.StartsWith("cp") && int.TryParse(name.Substring(2), out int number))
        {
            cp = number;
        }

        // The code-pages provider makes legacy pages such as 1252 and 10000 available. GetEncoding
        // throws for an unknown number, and the empty catch turns that into null.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Encoding e = null;
        try
        {
            // A byte with no character decodes to "\0", so its slot in the vector holds 0.
            e = cp == 0 ? null : Encoding.GetEncoding(cp, EncoderFallback.ReplacementFallback, new DecoderReplacementFallback("\0"));
        }
        catch (Exception)
        {
        }

        // Multi-byte code pages are refused as well, because the vector maps single bytes.
        if (e == null || !e.IsSingleByte)
        {
            // Recorded for plop_pdc_get_encoding to throw.
            if (verbose != 0)
            {
                plop_pdc_warning(pdc, 1204, encoding, null, null, null);
            }

            return pdc_encoding.pdc_encoding_notdef;
        }

        pdc_encodingvector_s* ev = (pdc_encodingvector_s*)calloc((ulong)sizeof(pdc_encodingvector_s), 1);
        // Each byte is decoded on its own, and the first resulting char fills its slot. For
        // example, in code page 1252 byte 0x80 gives U+20AC.
        for (int code = 0; code < 256; code++)
        {
            ev->codes[code] = e.GetString(new[] { (byte)code })[0];
        }

        plop_pdc_refresh_encoding(pdc, ev, encoding);
        pdc->encodings = (pdc_encoding_info_s*)realloc(pdc->encodings, (ulong)(sizeof(pdc_encoding_info_s) * (pdc->n_encodings + 1)));
        pdc->encodings[pdc->n_encodings].vector = ev;
        *codepage = cp;
        // The table grows by one entry per insert, and that entry's index is the encoding's
        // number. *codepage is set only on this path.
        return (pdc_encoding)pdc->n_encodings++;
    }

    /// <summary>
    /// A number outside 0 to n_encodings - 1 gives null.
    /// </summary>
    static unsafe pdc_encoding_info_s* plop_pdc_get_encoding_info(pdc_core_s* pdc, pdc_encoding enc) =>
        enc >= 0 && (int)enc < pdc->n_encodings ? &pdc->encodings[(int)enc] : null;

    // Drops what was derived from the vector and takes the new name, if one is given.
    static unsafe void plop_pdc_refresh_encoding(pdc_core_s* pdc, pdc_encodingvector_s* ev, sbyte* name)
    {
        // The derived slot table is freed and cleared, so nothing computed from the old codes
        // remains.
        free(ev->sortedslots);
        ev->sortedslots = null;
        if (name != null)
        {
            pdc_copy_name(ev->apiname, name);
        }
    }

    // Into a 64-byte name field.
    static unsafe void pdc_copy_name(sbyte* dest, sbyte* name)
    {
        // At most 63 bytes plus the zero fit; a longer name is cut.
        ulong n = Math.Min(pdc_strlen(name), 63);
        Buffer.MemoryCopy(name, dest, 63, n);
        dest[n] = 0;
    }

    // The host's 8-bit encoding, from its ANSI code page.
    static unsafe sbyte* plop_pdc_get_lang_encoding(pdc_core_s* pdc)
    {
        // Example: code page 1252 becomes "winansi" and 1250 becomes "cp1250", the forms
        // plop_pdc_insert_encoding parses. The string lives in pdc->langenc and is overwritten by
        // the next call.
        uint acp = GetACP();
        byte[] name = Encoding.ASCII.GetBytes((acp == 1252 ? "winansi" : "cp" + acp) + "\0");
        Marshal.Copy(name, 0, (nint)pdc->langenc, name.Length);
        return pdc->langenc;
    }

    static unsafe sbyte* plop_pdc_unicode2glyphname(pdc_core_s* pdc, ushort uv)
    {
        // Registrations are pushed to the head of the list, so the newest one for a value is found
        // first.
        for (pdc_glyph_s* g = pdc->glyphnames; g != null; g = g->next)
        {
            if (g->uv == uv)
            {
                return g->name;
            }
        }

        return null;
    }

    // A null name records the standard "uniXXXX" form.
    static unsafe void plop_pdc_register_glyphname(pdc_core_s* pdc, sbyte* glyphname, ushort uv, int forcepdfname)
    {
        pdc_glyph_s* g = (pdc_glyph_s*)calloc((ulong)sizeof(pdc_glyph_s), 1);
        g->uv = uv;
        // A given name is copied as plain bytes. Without one, uv 0x41 gives "uni0041".
        g->name = glyphname != null ? plop_pdc_convert_name_ext(pdc, glyphname, 0, pdc_encoding.pdc_encoding_notdef, 0, 0) : pdc_strdup(pdc, Encoding.ASCII.GetBytes($"uni{uv:X4}"));
        g->next = pdc->glyphnames;
        pdc->glyphnames = g;
    }

    // The processing instruction that starts an XMP packet.
    static unsafe byte* pjl => (byte*)Unsafe.AsPointer(ref MemoryMarshal.GetReference("<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\0"u8));

    // A filled packet holds the header, an empty body, the padding and the trailer.
    static unsafe xmp_packet_s* pdc_xmp_new_packet(pdc_core_s* pdc, xmp_owner owner, xmp_version version, xmp_validation_mode xmpvalidate, int pdfa_status, int filled, int validate_text)
    {
        xmp_packet_s* xmp = (xmp_packet_s*)calloc((ulong)sizeof(xmp_packet_s), 1);
        xmp->pdc = pdc;
        xmp->owner = owner;
        xmp->version = version;
        xmp->xmpvalidate = xmpvalidate;
        xmp->pdfa_status = pdfa_status;
        xmp->validate_text = validate_text;
        // An unfilled packet keeps text null and len 0.
        if (filled != 0)
        {
            // The header text and the number of padding spaces come from the two calls. end="w"
            // marks the packet as writable in place. len counts the UTF-8 bytes, not the
            // terminator.
            string text = pdc_str(plop_pdc_xmp_get_header()) + "\n<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">\n<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n</rdf:RDF>\n</x:xmpmeta>\n"
                + new string(' ', plop_pdc_xmp_get_padding_len()) + "\n<?xpacket end=\"w\"?>";
            byte[] b = Encoding.UTF8.GetBytes(text);
            xmp->text = pdc_strdup(pdc, b);
            xmp->len = b.Length;
        }

        return xmp;
    }
}
