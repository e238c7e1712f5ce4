// Stand-in for the optimizing engine (pdi_optimize), which is not rebuilt here: the document is
// written to the source's output as it was read.
internal partial class Module1
{
    static unsafe void pdi_optimize(PDI_s* pi, int optim, int make_sltab)
    {
        plop_pdc_write(pi->output, pi->data, (ulong)pi->len);
    }
}
