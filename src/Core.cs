/*
 * Core services for the rest of the code, all reached through a pdc_core_s context:
 * zero-terminated byte strings in calloc/malloc memory, the error and warning record, try state
 * kept as counters, file streams held through GCHandles, name and UTF-16/UTF-8 conversion, and a
 * linked list of resources. plop_pl__new builds the context. plop_pdc_error records a message and
 * throws it as an Exception, while a warning only records it. A try opened with plop_pdc_jbuf ends
 * through plop_pdc_exit_try or through an error, and plop_pdc_catch_extern reports which of the
 * two it was.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

internal partial class Module1
{
    /// <summary>
    /// Bits tested by plop_pdc_fopen and plop_pdc_convert_name_ext. When both file bits are set,
    /// append takes precedence over create.
    /// </summary>
    const int PDC_FILE_WRITEMODE = 1024;
    const int PDC_FILE_APPENDMODE = 2048;
    const int PDC_CONV_WITHBOM = 8;

    /// <summary>
    /// Counts bytes up to the first zero byte. Nothing else bounds the scan, so the string must be
    /// terminated.
    /// </summary>
    static unsafe ulong pdc_strlen(sbyte* s)
    {
        ulong n = 0;
        while (s[n] != 0)
        {
            n++;
        }

        return n;
    }

    // A copy in core memory, zero-terminated.
    static unsafe sbyte* pdc_strdup(pdc_core_s* pdc, byte* s, ulong len)
    {
        // The extra byte holds the terminator, so a source that has no zero of its own, such as a
        // TrueType table, still comes out terminated.
        sbyte* r = (sbyte*)malloc(len + 1);
        Buffer.MemoryCopy(s, r, len, len);
        r[len] = 0;
        return r;
    }

    /// <summary>
    /// Pins the array and copies all of it, so the result owns its own buffer.
    /// </summary>
    static unsafe sbyte* pdc_strdup(pdc_core_s* pdc, byte[] s)
    {
        fixed (byte* p = s)
        {
            return pdc_strdup(pdc, p, (ulong)s.Length);
        }
    }

    /// <summary>
    /// A null pointer becomes a null string, which is how pdc_set_errmsg recognises parameters that
    /// were not given.
    /// </summary>
    static unsafe string pdc_str(sbyte* s) => s == null ? null : Encoding.UTF8.GetString((byte*)s, (int)pdc_strlen(s));

    /// <summary>
    /// pdc_set_errmsg later quotes this name at the start of every message.
    /// </summary>
    static unsafe void pdc_set_apiname(pdc_core_s* pdc, string name)
    {
        byte[] b = Encoding.ASCII.GetBytes(name + "\0");
        Marshal.Copy(b, 0, (nint)plop_pdc_get_apiname(pdc), b.Length);
    }

    // PLOP_new
    static unsafe PLOP_s* plop_pl__new(void* errorhandler, void* opaque)
    {
        // Context and core start zero-filled, so intry, errnum and n_encodings start at 0, and the
        // resource and glyph lists start empty.
        PLOP_s* plop = (PLOP_s*)calloc((ulong)sizeof(PLOP_s), 1);
        plop->pdc = (pdc_core_s*)calloc((ulong)sizeof(pdc_core_s), 1);
        // The private part ends with the API name buffer.
        plop->pdc->pr = (sbyte*)calloc(18476 + 64, 1);
        pdc_set_apiname(plop->pdc, "PLOP_new");
        return plop;
    }

    /// <summary>
    /// 1 only when both the context and its core exist.
    /// </summary>
    static unsafe int plop_pdc_check_context(PLOP_s* plop) =>
        plop != null && plop->pdc != null ? 1 : 0;

    // Records the number and the message: "[number] API name: parameters".
    static unsafe void pdc_set_errmsg(pdc_core_s* pdc, int errnum, sbyte* parm1, sbyte* parm2, sbyte* parm3, sbyte* parm4)
    {
        // Example: errnum 1016, API name PLOP_new and parameters "a.pdf", null, null, null give
        // "[1016] PLOP_new: a.pdf". Null parameters are skipped entirely.
        var msg = new StringBuilder($"[{errnum}] {pdc_str(plop_pdc_get_apiname(pdc))}:");
        foreach (string parm in new[] { pdc_str(parm1), pdc_str(parm2), pdc_str(parm3), pdc_str(parm4) })
        {
            if (parm != null)
            {
                msg.Append(' ').Append(parm);
            }
        }

        byte[] b = Encoding.UTF8.GetBytes(msg.ToString());
        // errmsg takes at most 1023 bytes plus the zero, so a longer message is cut at a byte
        // boundary.
        int n = Math.Min(b.Length, 1023);
        Marshal.Copy(b, 0, (nint)pdc->errmsg, n);
        pdc->errmsg[n] = 0;
        pdc->errnum = errnum;
    }

    // Number -1 throws the recorded error again. An error inside a try leaves the try and waits
    // for plop_pdc_catch_extern.
    static unsafe void plop_pdc_error(pdc_core_s* pdc, int errnum, sbyte* parm1, sbyte* parm2, sbyte* parm3, sbyte* parm4)
    {
        // -1 keeps the earlier number and message, so rethrowing reports the original error.
        if (errnum != -1)
        {
            pdc_set_errmsg(pdc, errnum, parm1, parm2, parm3, parm4);
        }

        if (pdc->intry > 0)
        {
            pdc->intry--;
            pdc->caught = 1;
        }

        // The throw happens whether or not a try is open. Its message is the recorded text, so a
        // catch sees the same string as pdc->errmsg.
        throw new Exception(pdc_str(pdc->errmsg));
    }

    /// <summary>
    /// Records exactly as an error does but returns normally. The caller chooses what follows, as
    /// plop_pdc_fopen does by returning null.
    /// </summary>
    static unsafe void plop_pdc_warning(pdc_core_s* pdc, int errnum, sbyte* parm1, sbyte* parm2, sbyte* parm3, sbyte* parm4)
    {
        pdc_set_errmsg(pdc, errnum, parm1, parm2, parm3, parm4);
    }

    static unsafe int plop_pdc_get_errnum(pdc_core_s* pdc) => pdc->errnum;

    // The try opened here is left by plop_pdc_exit_try or by an error.
    static unsafe void* plop_pdc_jbuf(pdc_core_s* pdc)
    {
        // Tries nest by counting. caught is cleared so that only an error raised after this point
        // is reported. The core's private buffer is returned.
        pdc->intry++;
        pdc->caught = 0;
        return pdc->pr;
    }

    static unsafe void plop_pdc_exit_try(pdc_core_s* pdc)
    {
        // The guard stops the count from going below zero when an error has already left the try.
        if (pdc->intry > 0)
        {
            pdc->intry--;
        }
    }

    static unsafe int plop_pdc_catch_extern(pdc_core_s* pdc)
    {
        // Read-and-clear: a second call after the same error returns 0.
        int caught = pdc->caught;
        pdc->caught = 0;
        return caught;
    }

    static unsafe void plop_pdc_check_number_limits(pdc_core_s* pdc, sbyte* paramname, double dz, double dmin, double dmax)
    {
        // Written as a negated range test so that NaN, which fails both comparisons, is rejected
        // too. Example: dz 2.5 with limits 0 and 1 raises 1106 with the parameter name and "2.5".
        if (!(dz >= dmin && dz <= dmax))
        {
            fixed (byte* value = Encoding.ASCII.GetBytes(dz.ToString("G", System.Globalization.CultureInfo.InvariantCulture) + "\0"))
            {
                plop_pdc_error(pdc, 1106, paramname, (sbyte*)value, null, null);
            }
        }
    }

    static unsafe void plop_pdc_free(pdc_core_s* pdc, void* mem)
    {
        free(mem);
    }

    static unsafe void plop_pdc_free_tmp(pdc_core_s* pdc, void* mem)
    {
        free(mem);
    }

    // When the file can't be opened: null, with the error recorded (1016: it is not there).
    static unsafe pdc_file_s* plop_pdc_fopen(pdc_core_s* pdc, sbyte* filename, sbyte* qualifier, byte* data, ulong size, int flags)
    {
        FileStream fs;
        try
        {
            // Either write bit opens for writing: append keeps the existing content, while Create
            // truncates it or makes a new file. With neither bit, an existing file is opened
            // read-only.
            if ((flags & (PDC_FILE_WRITEMODE | PDC_FILE_APPENDMODE)) != 0)
            {
                fs = new FileStream(pdc_str(filename), (flags & PDC_FILE_APPENDMODE) != 0 ? FileMode.Append : FileMode.Create, FileAccess.Write);
            }
            else
            {
                fs = new FileStream(pdc_str(filename), FileMode.Open, FileAccess.Read);
            }
        }
        catch (Exception e)
        {
            // A missing file or folder records 1016; any other failure, such as access rights or
            // sharing, records 1010. Only a warning is recorded, so the caller gets null and reads
            // the reason from the core.
            plop_pdc_warning(pdc, e is FileNotFoundException || e is DirectoryNotFoundException ? 1016 : 1010, filename, qualifier, null, null);
            return null;
        }

        pdc_file_s* sfp = (pdc_file_s*)calloc((ulong)sizeof(pdc_file_s), 1);
        sfp->pdc = pdc;
        // A GCHandle keeps the FileStream reachable from the unmanaged struct. pdc_stream resolves
        // the handle and plop_pdc_fclose frees it, so each opened file must be closed exactly
        // once.
        sfp->fs = (nint)GCHandle.Alloc(fs);
        return sfp;
    }

    static unsafe Stream pdc_stream(pdc_file_s* sfp) => (Stream)GCHandle.FromIntPtr(sfp->fs).Target;

    static unsafe ulong plop_pdc_fwrite(void* ptr, ulong size, ulong nmemb, pdc_file_s* sfp)
    {
        // size * nmemb is cast to int for the span, so a single write must stay below 2 GiB. The
        // full count is returned because Write either writes everything or throws.
        pdc_stream(sfp).Write(new ReadOnlySpan<byte>(ptr, (int)(size * nmemb)));
        return size * nmemb;
    }

    static unsafe void plop_pdc_fclose(pdc_file_s* sfp)
    {
        // Dispose flushes and closes the stream before the handle and the struct are released. The
        // pointer is invalid afterwards.
        pdc_stream(sfp).Dispose();
        GCHandle.FromIntPtr(sfp->fs).Free();
        free(sfp);
    }

    // Length 0 means up to the terminating zero. A UTF-16 name with a byte order mark becomes
    // UTF-8 when the flags allow it.
    static unsafe sbyte* plop_pdc_convert_name_ext(pdc_core_s* pdc, sbyte* name, int len, pdc_encoding enc, int codepage, int flags)
    {
        if (name == null)
        {
            return null;
        }

        byte* b = (byte*)name;
        // A byte order mark counts only when PDC_CONV_WITHBOM is set; otherwise FE FF is ordinary
        // data.
        bool bom = (flags & PDC_CONV_WITHBOM) != 0 && (b[0] == 0xFE && b[1] == 0xFF || b[0] == 0xFF && b[1] == 0xFE);
        if (len == 0)
        {
            if (bom)
            {
                // A UTF-16 name ends at a zero code unit, so the scan moves two bytes at a time
                // and stops at a pair of zeros. The length includes the mark. Example: FE FF 00 41
                // 00 00 gives len 4.
                while (b[len] != 0 || b[len + 1] != 0)
                {
                    len += 2;
                }
            }
            else
            {
                len = (int)pdc_strlen(name);
            }
        }

        if (!bom)
        {
            // Without a mark the bytes are copied unchanged.
            return pdc_strdup(pdc, b, (ulong)len);
        }

        Encoding utf16 = b[0] == 0xFE ? Encoding.BigEndianUnicode : Encoding.Unicode;
        // The two mark bytes are skipped: FE FF decodes big-endian and FF FE little-endian.
        // Example: FE FF 00 41 with len 4 gives "A".
        return pdc_strdup(pdc, Encoding.UTF8.GetBytes(utf16.GetString(b + 2, len - 2)));
    }

    static unsafe sbyte* plop_pdc_convert_filename_ext(pdc_core_s* pdc, sbyte* filename, int len, sbyte* paramname, pdc_encoding enc, int codepage, int flags)
    {
        return plop_pdc_convert_name_ext(pdc, filename, len, enc, codepage, flags);
    }

    static unsafe void plop_pdc_add_resource_ext(pdc_core_s* pdc, sbyte* category, sbyte* resname, sbyte* resvalue, pdc_encoding enc, int codepage)
    {
        // All three strings are copied up to their zeros with flags 0, so no byte order mark is
        // honoured. The record goes to the head of the list, so lookups see the newest entry
        // first.
        pdc_res_s* res = (pdc_res_s*)calloc((ulong)sizeof(pdc_res_s), 1);
        res->category = plop_pdc_convert_name_ext(pdc, category, 0, enc, codepage, 0);
        res->name = plop_pdc_convert_name_ext(pdc, resname, 0, enc, codepage, 0);
        res->value = plop_pdc_convert_name_ext(pdc, resvalue, 0, enc, codepage, 0);
        res->next = pdc->resources;
        pdc->resources = res;
    }

    // The newest value of a name in a category, or null.
    static unsafe sbyte* pdc_find_resource(pdc_core_s* pdc, string category, string resname)
    {
        for (pdc_res_s* res = pdc->resources; res != null; res = res->next)
        {
            // Category and name must both match exactly, case included.
            if (pdc_str(res->category) == category && pdc_str(res->name) == resname)
            {
                return res->value;
            }
        }

        return null;
    }

    /// <summary>
    /// "utf16be" always gives big-endian and "utf16le" little-endian. Any other format, null
    /// included, follows the machine's order.
    /// </summary>
    static unsafe Encoding pdc_utf16_encoding(string format) =>
        format == "utf16be" || (format != "utf16le" && !BitConverter.IsLittleEndian) ? Encoding.BigEndianUnicode : Encoding.Unicode;

    // A new buffer, with two zero bytes behind its *size bytes.
    static unsafe sbyte* pdc_new_buffer(byte[] b, int* size)
    {
        // The two trailing zeros terminate the result as UTF-16 as well as UTF-8. *size counts
        // only the data bytes.
        sbyte* r = (sbyte*)calloc((ulong)b.Length + 2, 1);
        Marshal.Copy(b, 0, (nint)r, b.Length);
        *size = b.Length;
        return r;
    }

    static unsafe sbyte* plop_pdc_utf8_to_utf16(pdc_core_s* pdc, sbyte* utf8string, sbyte* format, int flags, int* size)
    {
        // No byte order mark is written; the byte order comes from format alone.
        return pdc_new_buffer(pdc_utf16_encoding(pdc_str(format)).GetBytes(pdc_str(utf8string)), size);
    }

    // len is in bytes; a byte order mark decides the order, else the machine's.
    static unsafe sbyte* plop_pdc_utf16_to_utf8(pdc_core_s* pdc, sbyte* utf16string, int len, int flags, int* size)
    {
        byte* b = (byte*)utf16string;
        Encoding utf16 = pdc_utf16_encoding("utf16");
        // A buffer shorter than 2 bytes skips the mark test.
        if (len >= 2 && (b[0] == 0xFE && b[1] == 0xFF || b[0] == 0xFF && b[1] == 0xFE))
        {
            utf16 = b[0] == 0xFE ? Encoding.BigEndianUnicode : Encoding.Unicode;
            b += 2;
            len -= 2;
        }

        return pdc_new_buffer(Encoding.UTF8.GetBytes(utf16.GetString(b, len)), size);
    }
}
