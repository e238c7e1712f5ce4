internal partial class Module1
{
    // What the module's type initializer did: the first use of Module1 starts the module.
    static unsafe Module1()
    {
        l.LanguageSupport languageSupport;
        ConstructLanguageSupport(&languageSupport);
        try
        {
            Initialize(&languageSupport);
        }
        finally
        {
            DestructLanguageSupport(&languageSupport);
        }
    }
}
