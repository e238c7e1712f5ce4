// Takes a PDF through the document's path: PLOP_new, open, create the output, close the
// document (which optimizes and writes it), close the context.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

unsafe class Example
{
    /// <summary>
    /// UnsafeAccessorKind.StaticMethod binds each extern to the static method of that name on the
    /// type of its first parameter, Module1. The value passed for that parameter is not used, so
    /// Main passes null.
    /// </summary>
    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "PLOP_new")]
    static extern PLOP_s* PLOP_new(Module1 m);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "plop_pl__open_document")]
    static extern int plop_pl__open_document(Module1 m, PLOP_s* plop, sbyte* filename, int len, sbyte* optlist);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "PLOP_create_file")]
    static extern int PLOP_create_file(Module1 m, PLOP_s* plop, sbyte* filename, int len, sbyte* optlist);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "plop_PDI_get_filename")]
    static extern sbyte* plop_PDI_get_filename(Module1 m, PDI_s* pi);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "plop_pl__close_document")]
    static extern void plop_pl__close_document(Module1 m, PLOP_s* plop, int optlist);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "plop_pl__close")]
    static extern void plop_pl__close(Module1 m, PLOP_s* plop);

    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Example IN.pdf OUT.pdf");
            return 2;
        }

        PLOP_s* plop = PLOP_new(null);
        // Each path becomes UTF-8 with a zero appended and stays pinned for the whole block, so
        // the pointers remain valid through every call. The calls then pass a length of 0.
        fixed (byte* input = Encoding.UTF8.GetBytes(args[0] + "\0"), output = Encoding.UTF8.GetBytes(args[1] + "\0"))
        {
            try
            {
                plop_pl__open_document(null, plop, (sbyte*)input, 0, null);
                Console.WriteLine("input:  " + new string(plop_PDI_get_filename(null, plop->pi)));
                PLOP_create_file(null, plop, (sbyte*)output, 0, null);
                plop_pl__close_document(null, plop, 0);
            }
            catch (Exception e)
            {
                // Any exception skips the remaining steps and plop_pl__close, prints its message
                // and ends with exit code 1.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        plop_pl__close(null, plop);
        // FileInfo reads the size of whatever file now sits at the output path.
        Console.WriteLine($"output: {args[1]}, {new FileInfo(args[1]).Length} bytes");
        return 0;
    }
}
