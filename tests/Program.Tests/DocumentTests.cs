/*
 * Drives the document path and the PDF token reader through M. Open builds a context from an
 * in-memory PDF with plop_pl__open_document_mem, then calls PLOP_create_file with an empty name so
 * that output goes to memory. This leaves the reader on the body's first token. Tests then step
 * the reader, copy or skip dictionary pairs, and check positions, error numbers and the bytes
 * written to p->output.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

// Open, optimize and write a document; the PDF reader.
public unsafe class DocumentTests
{
    /// <summary>
    /// The smallest file used, with a catalog object and a trailer. Copied unchanged, it must come
    /// back byte for byte.
    /// </summary>
    const string Pdf = "%PDF-1.4\n1 0 obj\n<</Type/Catalog/Pages 2 0 R>>\nendobj\ntrailer\n<</Root 1 0 R>>\n%%EOF\n";

    // A context whose reader stands on the first token of "%PDF-1.4\n" + body.
    static PLOP_s* Open(string body)
    {
        PLOP_s* p = M.PLOP_new(null);
        // Latin1 keeps each character to one byte, so a body position plus 9 for the header is its
        // byte offset.
        byte[] data = Encoding.Latin1.GetBytes("%PDF-1.4\n" + body);
        fixed (byte* d = data)
        {
            M.plop_pl__open_document_mem(null, p, (sbyte*)d, data.Length, null);
        }

        // An empty name with length 0 keeps the output in memory, which plop_pl__close then
        // completes.
        M.PLOP_create_file(null, p, M.S(""), 0, null);
        return p;
    }

    static string Text(PDI_s* pi) => M.Str(pi->sval);

    [Fact]
    public void DocumentGoesToAFileAndToMemory()
    {
        string dir = Directory.CreateTempSubdirectory().FullName, input = Path.Combine(dir, "in.pdf"), output = Path.Combine(dir, "out.pdf");
        File.WriteAllText(input, Pdf);
        PLOP_s* p = M.PLOP_new(null);
        Assert.Equal(1, M.plop_pl__open_document(null, p, M.S(input), 0, null));
        Assert.Equal(input, M.Str(M.plop_PDI_get_filename(null, p->pi)));
        Assert.Equal(1, M.PLOP_create_file(null, p, M.S(output), 0, null));
        M.plop_pl__close(null, p);
        Assert.Equal(Pdf, File.ReadAllText(output));

        // Substring(9) drops "%PDF-1.4\n", which Open puts back.
        p = Open(Pdf.Substring(9));
        M.plop_pl__close(null, p);
        int size;
        sbyte* buf = M.PLOP_get_buffer(null, p, &size);
        Assert.Equal(Pdf, Encoding.Latin1.GetString((byte*)buf, size));
        // Closing clears p->pi, but the buffer stays readable.
        Assert.True(p->pi == null);
    }

    [Fact]
    public void InputThatIsNotAPdfIsReportedByCatch()
    {
        PLOP_s* p = M.PLOP_new(null);
        M.plop_jbuf(null, p);
        Assert.ThrowsAny<Exception>(() =>
        {
            M.plop_pl__open_document_mem(null, p, M.S("hello"), 5, null);
            M.plop_exit_try(null, p);
        });
        Assert.Equal(1, M.plop_catch(null, p));
        // "hello" is not a PDF, so error 4304 is left for plop_catch, with a message led by the
        // API name.
        Assert.StartsWith("[4304] PLOP_open_document_mem", M.Str(p->pdc->errmsg));
        // With no try block open, the missing file throws at once and sets errnum to 1016.
        Assert.ThrowsAny<Exception>(() => M.plop_pl__open_document(null, p, M.S("/no/such.pdf"), 0, null));
        Assert.Equal(1016, p->pdc->errnum);
    }

    [Fact]
    public void CopyPairWritesKeyValuePairs()
    {
        PLOP_s* p = Open("<</A/Name/B#20C -12/C(s (t\\)))/D[1 2 0 R]/E<</F 3.5>>/G 5 0 R/H/Skip/I true>>");
        PDI_s* pi = p->pi;
        // The exclusion list ends with null.
        sbyte** excl = stackalloc sbyte*[] { M.S("Skip"), null };
        pi->excl = excl;
        // Open stops on <<, and this step moves the reader to the first key.
        M.plop_pdi_src_ntok(null, pi);
        while (pi->tok == pdi_token.PDI_TOKEN_NAME)
        {
            M.plop_pdi_copy_pair(null, p->output, pi, 0);
        }

        Assert.Equal(pdi_token.PDI_TOKEN_DICT_END, pi->tok);
        // /H/Skip is gone and the array gains a space after its bracket. Everything else,
        // including #20 and the escaped parenthesis, is copied as written.
        Assert.Equal("/A/Name/B#20C -12/C(s (t\\)))/D[ 1 2 0 R]/E<</F 3.5>>/G 5 0 R/I true", M.Str(p->output->buf, (int)p->output->len));
    }

    [Fact]
    public void SkipsDictionaryPairsAndStreamObjects()
    {
        PDI_s* pi = Open("<</A 1/B[2]/C 3>> rest")->pi;
        // Skips /A 1 and /B[2], then stops on key C.
        Assert.Equal(1, M.skip_dict_pairs(null, pi, 2));
        Assert.Equal("C", Text(pi));
        M.plop_PDI_reset_output(null, pi);
        // Asks for five pairs where one remains, so the result is 0 with the reader on >>.
        Assert.Equal(0, M.skip_dict_pairs(null, pi, 5));
        Assert.Equal(pdi_token.PDI_TOKEN_DICT_END, pi->tok);

        // Length 6 covers "he>>o\n", so the >> inside the data ends nothing and the reader lands
        // on endobj.
        pi = Open("<</Length 6/Filter/X>>stream\nhe>>o\nendstream\nendobj")->pi;
        M.skip_stream_object(null, pi, 1);
        Assert.Equal("endobj", Text(pi));
        // No stream keyword follows, so only the dictionary is skipped, and 7 is next.
        pi = Open("<<>> 7")->pi;
        M.skip_stream_object(null, pi, 1);
        Assert.Equal(7, pi->ival);
        pi = Open("[1 [2]] next")->pi;
        M.skip_stream_object(null, pi, 1);
        Assert.Equal("next", Text(pi));
    }

    [Fact]
    public void UnexpectedTokensAndDictionarySearch()
    {
        PLOP_s* p = Open(")");
        Assert.ThrowsAny<Exception>(() => M.plop_pdi_unxtok(null, p->pi));
        Assert.Equal(4362, p->pdc->errnum);
        p = Open("foo");
        Assert.Contains("foo", Assert.ThrowsAny<Exception>(() => M.plop_pdi_unxtok(null, p->pi)).Message);
        Assert.Equal(4364, p->pdc->errnum);

        // C appears nested with value 2 and at the top level with value 3; the search gives the
        // top-level 3.
        PDI_s* pi = Open("<</A 1/B<</C 2>>/C 3>>")->pi;
        Assert.Equal(1, M.plop_pdi_src_search_dict_native(null, pi, M.S("C")));
        Assert.Equal(3, pi->ival);
        M.plop_PDI_reset_output(null, pi);
        Assert.Equal(0, M.plop_pdi_src_search_dict_native(null, pi, M.S("Z")));
    }

    /// <summary>
    /// Static methods, so their addresses can fill pdc_ced.init as function pointers.
    /// </summary>
    static void LocInit(void* item) => M.redir_item_init(null, item);

    static void IntInit(void* item) => M.int_item_init(null, item);

    [Fact]
    public void TablesFindLocationsAndResourceIds()
    {
        PLOP_s* p = Open("1 [2] 3");
        pdc_ced ced = new() { size = (ulong)sizeof(pdi_fileloc), init = &LocInit };
        pdc_vtr_s* locs = M.plop_pdc_vtr_new(null, p->pdc, &ced, null, null);
        pdi_fileloc* first = (pdi_fileloc*)M.plop_pdc__vtr_push(null, locs);
        Assert.Equal(0, M.plop_pdi_src_loc_valid(null, first));
        M.plop_pdi_src_skip_obj(null, p->pi, first);
        M.plop_pdi_src_skip_obj(null, p->pi, (pdi_fileloc*)M.plop_pdc__vtr_push(null, locs));
        Assert.Equal(1, M.plop_pdi_src_loc_valid(null, first));
        // The body "1 [2] 3" starts at byte 9, so the array recorded second begins at 11 and is
        // found at index 1. Offset 15, the 3, was never recorded, so the result is -1.
        pdi_fileloc loc = new() { valid = 1, offset = 11 };
        Assert.Equal(1, M.find_loc(null, locs, &loc));
        loc.offset = 15;
        Assert.Equal(-1, M.find_loc(null, locs, &loc));

        ced = new() { size = 4, init = &IntInit };
        pdc_vtr_s* ids = M.plop_pdc_vtr_new(null, p->pdc, &ced, null, null);
        *(int*)M.plop_pdc__vtr_push(null, ids) = 7;
        M.plop_pdc__vtr_push(null, ids);
        // 7 sits at index 0. The second push was only initialised and matches -1 at index 1. 9 is
        // absent.
        Assert.Equal((0, 1, -1), (M.find_res_id(null, ids, 7), M.find_res_id(null, ids, -1), M.find_res_id(null, ids, 9)));
    }

    [Fact]
    public void ItemCallbacksAndReaderRules()
    {
        pdc_core_s* pdc = M.PLOP_new(null)->pdc;
        // Set nonzero first, so the test can see ptr_item_init clear it.
        void* item = (void*)1;
        M.ptr_item_init(null, &item);
        Assert.True(item == null);
        // The first release is of a null item; the second frees a real block.
        M.ptr_item_release(null, pdc, &item);
        item = M.pdc_default_malloc(null, null, 8, null);
        M.ptr_item_release(null, pdc, &item);
        ulong bs = (ulong)M.pdc_default_malloc(null, null, 8, null);
        M.bstr_item_release(null, null, &bs);
        pcos_image_hl image = new() { data = M.pdc_default_malloc(null, null, 8, null) };
        pcos_rctx_s prc = new() { pdc = pdc };
        M.image_item_cleanup(null, &prc, &image);
        Assert.True(image.data == null);

        Assert.Equal((1, 0), (M.is_special_name(null, pdi_nameid.PDI_NAME_Metadata), M.is_special_name(null, (pdi_nameid)9)));
        pdi_istream_s s;
        Assert.Equal(2, M.istream_set_state(null, &s)->state);
    }
}
