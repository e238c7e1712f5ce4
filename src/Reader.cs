/*
 * Reads a PDF held in memory and builds output in a growing memory buffer. Opening checks the
 * %PDF- header and puts the file's or caller's bytes into a zero-filled PDI_s. plop_pdi_src_ntok
 * then walks those bytes one token at a time, leaving the token's kind, text and value in the
 * source for the skip, search and copy helpers, each of which moves the reader on. Close optimizes
 * and writes only when PLOP_create_file has set up plop->output, saves the buffer to the named
 * file if there is one, and frees the source. A growable table of fixed-size items and two free
 * helpers finish the file.
 */
using System;
using System.IO;
using System.Text;

internal partial class Module1
{
    /// <summary>
    /// Error number pdi_open reports when the input lacks the PDF header.
    /// </summary>
    const int PDC_E_IO_NOTPDF = 4304;

    // PLOP_open_document
    static unsafe int plop_pl__open_document(PLOP_s* plop, sbyte* filename, int len, sbyte* optlist)
    {
        pdc_set_apiname(plop->pdc, "PLOP_open_document");
        // The converted name becomes the source's fname and is the name given in the not-a-PDF
        // error.
        sbyte* fname = plop_pdc_convert_filename(plop->pdc, filename, len, null, 1);
        pdc_file_s* sfp = plop_pdc_fopen(plop->pdc, fname, null, null, 0, 0);
        // A null handle means the open failed, and the failure goes to plop_pdc_rethrow instead of
        // being read.
        if (sfp == null)
        {
            plop_pdc_rethrow(plop->pdc);
        }

        // The whole file is read into memory first, because the reader works on one contiguous
        // byte range. GetBuffer can be longer than the data, so only data.Length bytes are passed
        // on.
        var data = new MemoryStream();
        pdc_stream(sfp).CopyTo(data);
        plop_pdc_fclose(sfp);
        // The buffer stays pinned only for the pdi_open call.
        fixed (byte* p = data.GetBuffer())
        {
            return pdi_open(plop, p, data.Length, fname);
        }
    }

    // PLOP_open_document_mem
    static unsafe int plop_pl__open_document_mem(PLOP_s* plop, sbyte* data, int len, sbyte* optlist)
    {
        pdc_set_apiname(plop->pdc, "PLOP_open_document_mem");
        // The caller's pointer is passed to pdi_open as it is. len must not exceed the caller's
        // buffer, because pdi_open takes len bytes from it.
        return pdi_open(plop, (byte*)data, len, pdc_strdup(plop->pdc, new byte[0]));
    }

    // The input must be a PDF; the reader starts on its first token.
    static unsafe int pdi_open(PLOP_s* plop, byte* data, long len, sbyte* fname)
    {
        // The length test comes first, so a buffer shorter than five bytes is never read for the
        // header check.
        if (len < 5 || !new ReadOnlySpan<byte>(data, 5).SequenceEqual("%PDF-"u8))
        {
            plop_pdc_error(plop->pdc, PDC_E_IO_NOTPDF, fname, null, null, null);
        }

        // calloc zero-fills, so the token starts as PDI_TOKEN_EOF, pos and nbuf start at 0, and
        // excl, output and redir are unset.
        PDI_s* pi = (PDI_s*)calloc((ulong)sizeof(PDI_s), 1);
        pi->pdc = plop->pdc;
        pi->data = (byte*)pdc_strdup(plop->pdc, data, (ulong)len);
        pi->len = len;
        pi->fname = fname;
        plop->pi = pi;
        plop_PDI_reset_output(pi);
        return 1;
    }

    // PLOP_create_file
    // An empty name keeps the output in memory.
    static unsafe int PLOP_create_file(PLOP_s* plop, sbyte* filename, int len, sbyte* optlist)
    {
        pdc_set_apiname(plop->pdc, "PLOP_create_file");
        pdc_outctl oc;
        // A null or empty name leaves oc.filename null, and close_document then keeps the result
        // in memory only. Any other name is converted first.
        oc.filename = filename == null || *filename == 0 ? null : plop_pdc_convert_filename(plop->pdc, filename, len, null, 1);
        // Zero-filled, so buf is null and cap is 0 until the first write.
        plop->output = (pdc_output_s*)calloc((ulong)sizeof(pdc_output_s), 1);
        return plop_pdc_init_output(plop->pdc, plop->output, 0, &oc);
    }

    // PLOP_pdc_init_output
    static unsafe int plop_pdc_init_output(void* opaque, pdc_output_s* output, int compatibility, pdc_outctl* oc)
    {
        // opaque is the core. len is reset so the buffer starts empty.
        output->pdc = (pdc_core_s*)opaque;
        output->filename = oc->filename;
        output->len = 0;
        return 1;
    }

    static unsafe void plop_pdc_write(pdc_output_s* output, void* data, ulong size)
    {
        // The buffer grows only when the new bytes would pass the capacity. calc_buffer_size
        // starts from 1024 for an empty buffer and must reach at least len + size.
        if (output->len + size > output->cap)
        {
            output->cap = calc_buffer_size(output->cap == 0 ? 1024 : output->cap, 0, output->len + size);
            // realloc may move the buffer, so a pointer into buf cannot be kept across a write.
            output->buf = (byte*)realloc(output->buf, output->cap);
        }

        Buffer.MemoryCopy(data, output->buf + output->len, size, size);
        output->len += size;
    }

    static unsafe void pdc_puts(pdc_output_s* output, string s)
    {
        // Latin1 gives one byte per char, so s.Length is also the number of bytes written.
        fixed (byte* p = Encoding.Latin1.GetBytes(s))
        {
            plop_pdc_write(output, p, (ulong)s.Length);
        }
    }

    // Runs the optimizer on the input, writes the result to the output and closes both.
    static unsafe void plop_pl__close_document(PLOP_s* plop, int optlist)
    {
        PDI_s* pi = plop->pi;
        // No document is open, so a second close returns here.
        if (pi == null)
        {
            return;
        }

        pdc_set_apiname(plop->pdc, "PLOP_close_document");
        pdc_output_s* output = plop->output;
        // Without PLOP_create_file there is no output, and the document is closed without being
        // optimized or written.
        if (output != null)
        {
            // pi->output must be set before optimizing, because pdi_optimize writes into it.
            pi->output = output;
            plop_pl_optimize(pi, 1, 0);
            // The file is written only when a name was given. Fewer bytes written than len counts
            // as a failure and goes to plop_pdc_rethrow.
            if (output->filename != null && plop_pdc_write_file(plop->pdc, output->filename, null, (sbyte*)output->buf, output->len, PDC_FILE_WRITEMODE) != output->len)
            {
                plop_pdc_rethrow(plop->pdc);
            }
        }

        // Only the source is freed. plop->output stays, so PLOP_get_buffer still returns the
        // result after close.
        free(pi->data);
        free(pi);
        plop->pi = null;
    }

    // PLOP_get_buffer
    static unsafe sbyte* PLOP_get_buffer(PLOP_s* plop, int* size)
    {
        *size = plop->output != null ? (int)plop->output->len : 0;
        return plop->output != null ? (sbyte*)plop->output->buf : null;
    }

    /// <summary>
    /// NUL, tab, LF, FF, CR and space count as white space.
    /// </summary>
    static bool pdi_is_space(byte c) => c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;

    static bool pdi_is_delim(byte c) => "()<>[]{}/%".IndexOf((char)c) >= 0;

    /// <summary>
    /// Every other byte, including every byte above 0x7F, belongs to a name, number or keyword.
    /// </summary>
    static bool pdi_is_regular(byte c) => !pdi_is_space(c) && !pdi_is_delim(c);

    // Past white space and comments.
    static unsafe long pdc_skip_space(byte* d, long n, long p)
    {
        // A comment runs from '%' to just before a CR or LF, and that line end is then skipped as
        // white space. For example, two spaces, '% note', a line end and '/A' stop on the '/'.
        while (p < n && (pdi_is_space(d[p]) || d[p] == '%'))
        {
            if (d[p++] == '%')
            {
                while (p < n && d[p] != 10 && d[p] != 13)
                {
                    p++;
                }
            }
        }

        return p;
    }

    /// <summary>
    /// These accessors read what the last plop_pdi_src_ntok call left in the source.
    /// </summary>
    static unsafe pdi_token plop_pdi_src_ctok(PDI_s* pi) => pi->tok;

    static unsafe sbyte* plop_pdi_src_sval(PDI_s* pi) => pi->sval;

    static unsafe int plop_pdi_src_ival(PDI_s* pi) => pi->ival;

    static unsafe sbyte* plop_pdi_src_fname(PDI_s* pi) => pi->fname;

    /// <summary>
    /// c | 32 lowercases ASCII letters, so 'B' and 'b' both give 11. Any byte that is not a hex
    /// digit gives -1.
    /// </summary>
    static unsafe int pdi_hex(byte c) => c >= '0' && c <= '9' ? c - '0' : (c | 32) >= 'a' && (c | 32) <= 'f' ? (c | 32) - 'a' + 10 : -1;

    // Moves to the next token. Its text stays valid for one more step: the two halves of the
    // name buffer take turns. A name's text is decoded; a number's (or a reference's) value is
    // ival, other tokens give their length there.
    static unsafe pdi_token plop_pdi_src_ntok(PDI_s* pi)
    {
        byte* d = pi->data;
        // White space and comments are skipped first, so start is the first byte of the token
        // itself.
        long n = pi->len, p = pdc_skip_space(d, n, pi->pos);
        long start = p;
        pdi_token tok = pdi_token.PDI_TOKEN_OTHER;
        // nbuf flips between 0 and 1 on each call and picks the half of names the previous token
        // did not use, so that token's text survives this call.
        sbyte* text = pi->names + 256 * (pi->nbuf ^= 1);
        int len = 0;
        if (p >= n)
        {
            // At the end of the input the token is EOF, with empty text and toklen 0, and every
            // later call returns EOF again.
            tok = pdi_token.PDI_TOKEN_EOF;
        }
        else if (d[p] == '/')
        {
            tok = pdi_token.PDI_TOKEN_NAME;
            // At most 255 decoded bytes are stored, which leaves room for the closing zero.
            for (p++; p < n && pdi_is_regular(d[p]) && len < 255; p++)
            {
                // A '#' followed by two hex digits becomes one byte: '/A#20B' gives the text 'A B'
                // and ival 3. A '#' without two hex digits is kept as it is.
                if (d[p] == '#' && p + 2 < n && pdi_hex(d[p + 1]) >= 0 && pdi_hex(d[p + 2]) >= 0)
                {
                    text[len++] = (sbyte)(pdi_hex(d[p + 1]) * 16 + pdi_hex(d[p + 2]));
                    p += 2;
                }
                else
                {
                    text[len++] = (sbyte)d[p];
                }
            }
        }
        else if (p + 1 < n && (d[p] == '<' && d[p + 1] == '<' || d[p] == '>' && d[p + 1] == '>'))
        {
            // '<<' and '>>' are tested before a single '<', which starts a hex string.
            tok = d[p] == '<' ? pdi_token.PDI_TOKEN_DICT : pdi_token.PDI_TOKEN_DICT_END;
            p += 2;
        }
        else if (d[p] == '[' || d[p] == ']')
        {
            tok = d[p++] == '[' ? pdi_token.PDI_TOKEN_ARRAY : pdi_token.PDI_TOKEN_ARRAY_END;
        }
        else if (d[p] == '(')
        {
            tok = pdi_token.PDI_TOKEN_STRING;
            // Parentheses nest: depth rises on '(' and falls on ')', and the token ends after the
            // ')' that brings depth back to 0. A backslash skips the next byte, so an escaped ')'
            // does not close the string. For example, '(a(b)c)' is one 7-byte token.
            for (int depth = 0; p < n; p++)
            {
                if (d[p] == '\\')
                {
                    p++;
                }
                else if ((d[p] == '(' ? ++depth : d[p] == ')' ? --depth : depth) == 0)
                {
                    p++;
                    break;
                }
            }
        }
        else if (d[p] == '<')
        {
            tok = pdi_token.PDI_TOKEN_STRING;
            // A hex string runs through the first '>', and that '>' is part of the token.
            while (p < n && d[p++] != '>')
            {
            }
        }
        else if (pdi_is_regular(d[p]))
        {
            while (p < n && pdi_is_regular(d[p]))
            {
                p++;
            }

            string word = Encoding.Latin1.GetString(d + start, (int)(p - start));
            // Any word that parses as a floating-point number is a NUMBER, 'stream' gives
            // CONT_START, and every other word, such as true, null or obj, is an OPERATOR.
            tok = double.TryParse(word, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) ? pdi_token.PDI_TOKEN_NUMBER
                : word == "stream" ? pdi_token.PDI_TOKEN_CONT_START : pdi_token.PDI_TOKEN_OPERATOR;
            if (tok == pdi_token.PDI_TOKEN_NUMBER)
            {
                // ival is the number cut toward zero: '3.7' gives 3 and '-2.5' gives -2.
                len = (int)value;
                // "N G R" is one token, a reference to object N.
                var rest = System.Text.RegularExpressions.Regex.Match(Encoding.Latin1.GetString(d + p, (int)Math.Min(n - p, 32)), @"^\s+\d+\s+R(?![^\s()<>\[\]{}/%])");
                // Only an integer word followed by another integer and a standalone R becomes a
                // REF, and the regex looks at no more than 32 bytes after the word. For example,
                // '12 0 R /Next' gives one REF token, '12 0 R', with ival 12. '1.5 0 R' stays a
                // NUMBER.
                if (int.TryParse(word, System.Globalization.NumberStyles.AllowLeadingSign, null, out _) && rest.Success)
                {
                    tok = pdi_token.PDI_TOKEN_REF;
                    p += rest.Length;
                }
            }
        }
        else
        {
            // Any other byte, such as ')' or '{', is a one-byte OTHER token.
            p++;
        }

        // tokpos and toklen mark the token's raw bytes in data, and the copy code writes those
        // bytes out as they are.
        pi->tokpos = start;
        pi->toklen = (int)(p - start);
        // For every token but a name, text holds the raw token bytes, cut at 255 and ended with a
        // zero. ival is that length, except for numbers and references, which keep their value.
        if (tok != pdi_token.PDI_TOKEN_NAME)
        {
            int copy = Math.Min(pi->toklen, 255);
            Buffer.MemoryCopy(d + start, text, 255, copy);
            len = tok == pdi_token.PDI_TOKEN_NUMBER || tok == pdi_token.PDI_TOKEN_REF ? len : copy;
            text[copy] = 0;
        }
        else
        {
            text[len] = 0;
        }

        pi->sval = text;
        pi->ival = len;
        // pos now points just past this token, where the next call starts scanning.
        pi->pos = p;
        return pi->tok = tok;
    }

    // The current name, of length len, is on the source's exclusion list.
    static unsafe int plop_pdi_src_is_excl(PDI_s* pi, int len)
    {
        // excl is a null-ended list of zero-ended names. With no list at all, the result is 0.
        for (sbyte** excl = pi->excl; excl != null && *excl != null; excl++)
        {
            // Both the length and the bytes must match, so an entry that is only a prefix of the
            // name does not count.
            if (pdc_strlen(*excl) == (ulong)len && new ReadOnlySpan<byte>(*excl, len).SequenceEqual(new ReadOnlySpan<byte>(pi->sval, len)))
            {
                return 1;
            }
        }

        return 0;
    }

    // Past the current object, nested ones included; loc, if given, gets its place.
    static unsafe void plop_pdi_src_skip_obj(PDI_s* pi, pdi_fileloc* loc)
    {
        if (loc != null)
        {
            // The recorded place is the start of the current token, taken before anything is
            // skipped.
            loc->valid = 1;
            loc->offset = pi->tokpos;
        }

        int depth = 0;
        // The loop always runs once, so a plain value takes one step, and a reference such as '5 0
        // R' is a single token. Depth counts open dictionaries and arrays: '<< /A [1 2] >> x' goes
        // 1, 1, 2, 2, 2, 1, 0 and stops on 'x'.
        do
        {
            pdi_token tok = pi->tok;
            if (tok == pdi_token.PDI_TOKEN_EOF)
            {
                // Running out of input ends the skip with the reader on EOF.
                return;
            }

            depth += tok == pdi_token.PDI_TOKEN_DICT || tok == pdi_token.PDI_TOKEN_ARRAY ? 1 : tok == pdi_token.PDI_TOKEN_DICT_END || tok == pdi_token.PDI_TOKEN_ARRAY_END ? -1 : 0;
            plop_pdi_src_ntok(pi);
        }
        while (depth > 0);
    }

    // Past the stream's data and endstream.
    static unsafe void plop_pdi_src_skip_stream(PDI_s* pi, int obj_id)
    {
        // The search starts at pos, just after the current token, and 9 is the length of
        // 'endstream'. The reader ends on the token after 'endstream', or on EOF when there is
        // none.
        int end = new ReadOnlySpan<byte>(pi->data + pi->pos, (int)(pi->len - pi->pos)).IndexOf("endstream"u8);
        pi->pos = end < 0 ? pi->len : pi->pos + end + 9;
        plop_pdi_src_ntok(pi);
    }

    // Stands on the value of the key in the current dictionary; 0 when it isn't there.
    static unsafe int plop_pdi_src_search_dict(PDI_s* pi, sbyte* name)
    {
        // The search works only when the reader stands on '<<'. Otherwise nothing moves and the
        // result is 0.
        if (pi->tok != pdi_token.PDI_TOKEN_DICT)
        {
            return 0;
        }

        plop_pdi_src_ntok(pi);
        while (pi->tok == pdi_token.PDI_TOKEN_NAME)
        {
            // The match is taken before stepping, because the step points sval at the value's
            // text.
            bool found = pdc_str(pi->sval) == pdc_str(name);
            plop_pdi_src_ntok(pi);
            if (found)
            {
                return 1;
            }

            // The value of a key that does not match is skipped whole, so a nested value is never
            // taken for a key. The search ends on the first token that is not a name, such as
            // '>>', and the reader stays there.
            plop_pdi_src_skip_obj(pi, null);
        }

        return 0;
    }

    static unsafe void plop_pdi_src_loc_reset(pdi_fileloc* loc)
    {
        loc->valid = 0;
        loc->offset = 0;
    }

    /// <summary>
    /// Two reset places compare equal, because both have valid 0 and offset 0.
    /// </summary>
    static unsafe int plop_pdi_src_equ_loc(pdi_fileloc* loc1, pdi_fileloc* loc2) =>
        loc1->valid == loc2->valid && loc1->offset == loc2->offset ? 1 : 0;

    // The reader starts over on the input's first token.
    static unsafe void plop_pdi_src_reset_cache(PDI_s* pi)
    {
        pi->pos = 0;
        plop_pdi_src_ntok(pi);
    }

    static unsafe void plop_pdi_src_activate_redir(PDI_s* pi)
    {
        pi->redir = 1;
    }

    static unsafe void plop_pdi_error(PDI_s* pi, int errnum, sbyte* parm1, sbyte* parm2)
    {
        plop_pdc_error(pi->pdc, errnum, parm1, parm2, null, null);
    }

    // A PDF name: '/', then #xx for each byte the syntax does not allow in names.
    static unsafe void plop_pdc_put_pdfname(pdc_output_s* output, sbyte* name, ulong len)
    {
        // Hex digits are uppercase: the bytes 'A B#' are written as '/A#20B#23'.
        var s = new StringBuilder("/");
        for (ulong i = 0; i < len; i++)
        {
            byte c = (byte)name[i];
            s.Append(c < 0x21 || c > 0x7E || c == '#' || pdi_is_delim(c) ? $"#{c:X2}" : ((char)c).ToString());
        }

        pdc_puts(output, s.ToString());
    }

    // Writes the current object as PDF syntax and moves past it.
    static unsafe void plop_pdi_copy_obj(pdc_output_s* output, PDI_s* src, pdi_copy_strategy cs, int level)
    {
        // Every case leaves the reader past the copied object, through the final step.
        switch (src->tok)
        {
            case pdi_token.PDI_TOKEN_NAME:
                plop_pdc_put_pdfname(output, src->sval, (ulong)src->ival);
                break;
            case pdi_token.PDI_TOKEN_DICT:
                pdc_puts(output, "<<");
                plop_pdi_src_ntok(src);
                // While the current token is a name, plop_pdi_copy_pair copies each key together
                // with its value.
                while (src->tok == pdi_token.PDI_TOKEN_NAME)
                {
                    plop_pdi_copy_pair(output, src, cs);
                }

                // A token other than '>>' that ends the pairs goes to plop_pdi_unxtok. '>>' is
                // still written, and the final step moves past the token that ended the pairs.
                if (src->tok != pdi_token.PDI_TOKEN_DICT_END)
                {
                    plop_pdi_unxtok(src);
                }

                pdc_puts(output, ">>");
                break;
            case pdi_token.PDI_TOKEN_ARRAY:
                pdc_puts(output, "[");
                plop_pdi_src_ntok(src);
                // Each element call moves the reader past its own element, so the loop stops on
                // ']', and the final step passes it.
                while (src->tok != pdi_token.PDI_TOKEN_ARRAY_END)
                {
                    plop_pdi_copy_obj(output, src, cs, level + 1);
                }

                pdc_puts(output, "]");
                break;
            case pdi_token.PDI_TOKEN_NUMBER:
            case pdi_token.PDI_TOKEN_REF:
            case pdi_token.PDI_TOKEN_OPERATOR:
            case pdi_token.PDI_TOKEN_STRING:
                // Numbers, references and operators get a leading space so they cannot run into
                // the token before them. Strings begin with '(' or '<' and need none. For example,
                // '/Size 12' comes out as '/Size' followed by ' 12'.
                if (src->tok != pdi_token.PDI_TOKEN_STRING)
                {
                    pdc_puts(output, " ");
                }

                // The raw input bytes are copied, so escapes, the spacing inside '12 0 R' and the
                // original number formats are kept.
                plop_pdc_write(output, src->data + src->tokpos, (ulong)src->toklen);
                break;
            default:
                // EOF, stream starts and OTHER tokens go to plop_pdi_unxtok.
                plop_pdi_unxtok(src);
                break;
        }

        plop_pdi_src_ntok(src);
    }

    // PLOP_pdc_vtr_new
    static unsafe pdc_vtr_s* plop_pdc_vtr_new(pdc_core_s* pdc, pdc_ced* ced, void* context, pdc_vtr_parms* parms)
    {
        // Zero-filled, so the table starts with no items, size 0 and cap 0.
        pdc_vtr_s* v = (pdc_vtr_s*)calloc((ulong)sizeof(pdc_vtr_s), 1);
        v->pdc = pdc;
        // The callbacks are copied into the table by value.
        v->ced = *ced;
        v->context = context;
        return v;
    }

    static unsafe int plop_pdc_vtr_size(pdc_vtr_s* v) => v->size;

    static unsafe void* plop_pdc__vtr_at(pdc_vtr_s* v, int idx) => v->items + (ulong)idx * v->ced.size;

    // A new item at the end, set up by the table's init callback.
    static unsafe void* plop_pdc__vtr_push(pdc_vtr_s* v)
    {
        if (v->size == v->cap)
        {
            // Capacity goes 0, 16, 32, 64, doubling each time the table is full. realloc may move
            // items, so pointers from earlier plop_pdc__vtr_at or push calls can be stale after a
            // push.
            v->cap = v->cap == 0 ? 16 : v->cap * 2;
            v->items = (byte*)realloc(v->items, (ulong)v->cap * v->ced.size);
        }

        void* item = plop_pdc__vtr_at(v, v->size++);
        // realloc leaves the new bytes unset, and init fills each new item before it is returned.
        v->ced.init(item);
        return item;
    }

    static unsafe void plop_pdc_bs_delete(ulong bs)
    {
        // The ulong value is freed as an address.
        free((void*)bs);
    }

    static unsafe void pcos_image_cleanup(pcos_rctx_s* prc, pcos_image_hl* image)
    {
        if (image->data != null)
        {
            plop_pdc_free(prc->pdc, image->data);
            // The pointer is cleared, so a second cleanup finds null and frees nothing.
            image->data = null;
        }
    }
}
