namespace CalvaNo.Helpers
{
    /// <summary>
    /// Script the Android notes web view runs after each page load. It starts the editor of
    /// zalvitiaMobileEditor.js, which keeps track of the note box being edited for the format and
    /// highlight toolbars.
    /// </summary>
    public static class Source
    {
        public const string InjectionJS = "zalvitiaMobileEditor.init();";
    }
}
