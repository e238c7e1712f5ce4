/*
 * Reads font data: CMap files, parsed with a small token scanner, and TrueType table directories.
 * plop_fnt_load_cmap_internal finds a CMap file through the core's resources, tokenises it with
 * plop_pdc_scn_next, and stores code space ranges and CID mappings as int triples in a new stack
 * slot. plop_fnt_get_cmap_cid_internal then maps codes through those triples. plop_tt_get_tab
 * reads the directory on first use and returns a table by its four-byte tag.
 */
using System;
using System.IO;
using System.Text;

internal partial class Module1
{
    const int FNT_E_CMAP_NOTFOUND = 5200;

    /// <summary>
    /// Big-endian: bytes 0x01 0x02 give 258.
    /// </summary>
    static unsafe ushort plop_pdc_get_be_ushort(byte* data) => (ushort)(data[0] << 8 | data[1]);

    static unsafe byte* plop_pdc_scn_sval(pdc_scanner_s* sc) => sc->sval;

    static unsafe int plop_pdc_scn_ival(pdc_scanner_s* sc) => sc->ival;

    // The next token of the scanner's bytes: a <..> hex string gives its decoded bytes, every
    // other token its text. 0 at the end.
    static unsafe int plop_pdc_scn_next(pdc_scanner_s* sc)
    {
        byte* d = sc->data;
        // Whitespace is skipped first, so pos marks the start of the token.
        int start = sc->pos = (int)pdc_skip_space(d, sc->len, sc->pos);
        if (start >= sc->len)
        {
            return 0;
        }

        // A single < opens a hex string; << goes to the general path below.
        if (d[start] == '<' && start + 1 < sc->len && d[start + 1] != '<')
        {
            sc->ival = 0;
            for (sc->pos++; sc->pos < sc->len && d[sc->pos] != '>'; sc->pos++)
            {
                // Characters that are not hex digits are skipped. At most 512 digits are kept,
                // which fill at most 256 bytes of buf.
                if (pdi_hex(d[sc->pos]) >= 0 && sc->ival < 512)
                {
                    // Even-numbered digits set the high nibble of their byte and odd-numbered ones
                    // fill the low nibble, so a trailing odd digit leaves a low nibble of 0.
                    sc->buf[sc->ival / 2] = (byte)(sc->ival % 2 == 0 ? pdi_hex(d[sc->pos]) << 4 : sc->buf[sc->ival / 2] | pdi_hex(d[sc->pos]));
                    sc->ival++;
                }
            }

            // Steps past the closing >. ival becomes the byte count, with an odd digit count
            // rounded up: 3 digits give 2 bytes.
            sc->pos++;
            sc->ival = (sc->ival + 1) / 2;
            sc->sval = sc->buf;
            return 1;
        }

        // A token is at least one byte. It grows only while both its first byte and the next byte
        // pass pdi_is_regular.
        sc->pos++;
        while (sc->pos < sc->len && pdi_is_regular(d[sc->pos]) && pdi_is_regular(d[start]))
        {
            sc->pos++;
        }

        sc->sval = d + start;
        sc->ival = sc->pos - start;
        return 1;
    }

    static unsafe string pdc_scn_text(pdc_scanner_s* sc) => Encoding.Latin1.GetString(sc->sval, sc->ival);

    // The CMap file: a "CMap" resource of that name, or the name in a "SearchPath" folder.
    static unsafe string fnt_find_cmap(pdc_core_s* pdc, string name)
    {
        // A named CMap resource takes precedence over the search paths.
        sbyte* file = pdc_find_resource(pdc, "CMap", name);
        if (file != null)
        {
            return pdc_str(file);
        }

        for (pdc_res_s* res = pdc->resources; res != null; res = res->next)
        {
            // A SearchPath entry names its folder by its value, or by its name when it has no
            // value. Newest entries are tried first, and the first folder holding the file wins.
            string folder = pdc_str(res->value) ?? pdc_str(res->name);
            if (pdc_str(res->category) == "SearchPath" && File.Exists(Path.Combine(folder, name)))
            {
                return Path.Combine(folder, name);
            }
        }

        return null;
    }

    // Loads a CMap into the stack and returns its slot: its code space ranges and its cidrange
    // and cidchar mappings.
    static unsafe int plop_fnt_load_cmap_internal(fnt_cmap_stack_s* cmst, sbyte* cmapname, fnt_cmaptype cmaptype)
    {
        pdc_core_s* pdc = cmst->pdc;
        // A CMap already loaded returns its slot without reading the file again.
        for (int slot = 0; slot < cmst->n_cmaps; slot++)
        {
            if (pdc_str(cmst->cmaps[slot].name) == pdc_str(cmapname))
            {
                return slot;
            }
        }

        string path = fnt_find_cmap(pdc, pdc_str(cmapname));
        if (path == null)
        {
            // plop_pdc_error throws, so path is never null below.
            plop_pdc_error(pdc, FNT_E_CMAP_NOTFOUND, cmapname, null, null, null);
        }

        byte[] data = File.ReadAllBytes(path);
        // The slot array grows by one and the new slot is cleared. realloc may move the array, so
        // a pointer to a slot is valid only until the next load.
        cmst->cmaps = (fnt_cmap_s*)realloc(cmst->cmaps, (ulong)(sizeof(fnt_cmap_s) * (cmst->n_cmaps + 1)));
        fnt_cmap_s* cmap = &cmst->cmaps[cmst->n_cmaps];
        *cmap = default;
        pdc_copy_name(cmap->name, cmapname);
        fixed (byte* p = data)
        {
            pdc_scanner_s sc = default;
            sc.data = p;
            sc.len = data.Length;
            while (plop_pdc_scn_next(&sc) != 0)
            {
                string section = pdc_scn_text(&sc);
                // Tokens outside the three sections are skipped. Substring(5) drops "begin", so
                // "begincidrange" ends at "endcidrange".
                if (section != "begincodespacerange" && section != "begincidrange" && section != "begincidchar")
                {
                    continue;
                }

                string end = "end" + section.Substring(5);
                while (plop_pdc_scn_next(&sc) != 0 && pdc_scn_text(&sc) != end)
                {
                    // The byte count of the entry's first hex string gives the width of its codes.
                    int nbytes = plop_pdc_scn_ival(&sc);
                    int lo = scan_code_value(&sc), hi = lo;
                    // Ranges carry a low and a high code; a cidchar entry has one code, used as
                    // both.
                    if (section != "begincidchar")
                    {
                        plop_pdc_scn_next(&sc);
                        hi = scan_code_value(&sc);
                    }

                    if (section == "begincodespacerange")
                    {
                        // Room for 16 ranges.
                        if (cmap->n_spaces == 16)
                        {
                            continue;
                        }

                        // Each code space is stored as a triple: width in bytes, low code, high
                        // code.
                        cmap->spaces[3 * cmap->n_spaces] = nbytes;
                        cmap->spaces[3 * cmap->n_spaces + 1] = lo;
                        cmap->spaces[3 * cmap->n_spaces++ + 2] = hi;
                        continue;
                    }

                    // The next token is the CID. Each mapping is a triple of low, high and first
                    // CID, 12 bytes. Example: <0020> <007e> 1 maps 0x41 to 1 + 0x41 - 0x20 = 34.
                    plop_pdc_scn_next(&sc);
                    cmap->maps = (int*)realloc(cmap->maps, (ulong)(12 * (cmap->n_maps + 1)));
                    cmap->maps[3 * cmap->n_maps] = lo;
                    cmap->maps[3 * cmap->n_maps + 1] = hi;
                    cmap->maps[3 * cmap->n_maps++ + 2] = int.Parse(pdc_scn_text(&sc));
                }
            }
        }

        // The returned index is the slot just filled.
        return cmst->n_cmaps++;
    }

    // One code from codelist at *ic, one byte where a one-byte code space holds it, else two; *ic
    // moves past it. Its CID, or 0 when the CMap doesn't map it.
    static unsafe int plop_fnt_get_cmap_cid_internal(fnt_cmap_stack_s* cmst, fnt_cmap_s* cmap, byte* codelist, int* ic, int len)
    {
        // Two bytes when two remain, one when only one is left.
        int i = *ic, nbytes = i + 1 < len ? 2 : 1;
        for (int s = 0; s < cmap->n_spaces; s++)
        {
            // A one-byte code space holding the first byte forces a one-byte code; spaces of other
            // widths are not consulted.
            if (cmap->spaces[3 * s] == 1 && codelist[i] >= cmap->spaces[3 * s + 1] && codelist[i] <= cmap->spaces[3 * s + 2])
            {
                nbytes = 1;
            }
        }

        // Example: bytes 0x01 0x02 with no matching one-byte space give code 258, and *ic moves on
        // by 2.
        int code = nbytes == 1 ? codelist[i] : plop_pdc_get_be_ushort(codelist + i);
        *ic = i + nbytes;
        // The first mapping in file order whose range holds the code gives the CID, counted from
        // the start of the range.
        for (int m = 0; m < cmap->n_maps; m++)
        {
            if (code >= cmap->maps[3 * m] && code <= cmap->maps[3 * m + 1])
            {
                return cmap->maps[3 * m + 2] + code - cmap->maps[3 * m];
            }
        }

        return 0;
    }

    // PLOP_fnt_read_tt
    // The table directory of the TrueType data.
    static unsafe int plop_fnt_read_tt(tt_file* ttf)
    {
        // The header is 12 bytes: the table count is the big-endian ushort at offset 4, and
        // 16-byte directory entries follow.
        if (ttf->imglen < 12)
        {
            return 0;
        }

        ttf->n_tables = plop_pdc_get_be_ushort(ttf->img + 4);
        // Example: 10 tables need at least 12 + 160 = 172 bytes.
        if (ttf->imglen < 12 + 16 * ttf->n_tables)
        {
            return 0;
        }

        ttf->dir = (tt_dirent*)calloc((ulong)(sizeof(tt_dirent) * ttf->n_tables), 1);
        for (int i = 0; i < ttf->n_tables; i++)
        {
            byte* entry = ttf->img + 12 + 16 * i;
            Buffer.MemoryCopy(entry, ttf->dir[i].tag, 4, 4);
            // Offset and length are 32-bit big-endian values at entry bytes 8 and 12, each built
            // from two ushorts.
            ttf->dir[i].offset = (uint)plop_pdc_get_be_ushort(entry + 8) << 16 | plop_pdc_get_be_ushort(entry + 10);
            ttf->dir[i].length = (uint)plop_pdc_get_be_ushort(entry + 12) << 16 | plop_pdc_get_be_ushort(entry + 14);
        }

        return 1;
    }

    // The table with the tag: copied into core memory when flags ask for it, else pointing into
    // the font's data; null when the font has no such table.
    static unsafe void* plop_tt_get_tab(tt_file* ttf, sbyte* tag, uint flags, int fail, uint* tablen)
    {
        // The directory is read once, on the first lookup.
        if (ttf->dir == null && plop_fnt_read_tt(ttf) == 0)
        {
            return null;
        }

        for (int i = 0; i < ttf->n_tables; i++)
        {
            tt_dirent* t = &ttf->dir[i];
            // A table reaching past the end of the data is not matched. The ulong sum keeps offset
            // + length from wrapping.
            if (new ReadOnlySpan<byte>(t->tag, 4).SequenceEqual(new ReadOnlySpan<byte>(tag, 4)) && t->offset + (ulong)t->length <= (ulong)ttf->imglen)
            {
                if (tablen != null)
                {
                    *tablen = t->length;
                }

                // A copy carries a terminator and must be freed by the caller. A pointer into img
                // is valid only as long as img.
                return flags != 0 ? pdc_strdup(ttf->pdc, ttf->img + t->offset, t->length) : ttf->img + t->offset;
            }
        }

        return null;
    }
}
