namespace MultiLang
{
    /// <summary>
    /// Text lookup of the multi-language tool: each text has a number and its original wording.
    /// The project holds no translations, so the original wording is returned.
    /// </summary>
    static class ml
    {
        public static string ml_string(int StringID, string Text)
        {
            return Text;
        }
    }
}
