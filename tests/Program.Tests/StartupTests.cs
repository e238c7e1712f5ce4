using System.Runtime.CompilerServices;
using Xunit;

public unsafe class StartupTests
{
    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "plop_pdc_get_pdf_version")]
    static extern int plop_pdc_get_pdf_version(Module1 m, int fullversion);

    [Fact]
    public void Loads()
    {
        Assert.Equal(17, plop_pdc_get_pdf_version(null, 173));
    }
}
