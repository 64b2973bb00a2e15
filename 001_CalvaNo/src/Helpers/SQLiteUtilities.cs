using System.Text;

namespace CalvaNo.Helpers
{
    public static class SQLiteUtilities
    {
        /// <summary>
        /// Although not realy necessry, encapsullating this function will provide an alternative in the future
        /// instead of adding a comma to the end of the fldNm.
        /// </summary>
        public static void AddFldNm(this StringBuilder sb, string fldNm, bool prependComma = true)
        {
            sb.Append((prependComma ? "," : "") + fldNm);
        }

        public static void AddStringValue(this StringBuilder sb, string value, bool prependComma = true)
        {
            if (value != null)
            {
                // Single quotes are doubled to stay inside the SQL literal, e.g. O'Neil becomes
                // 'O''Neil'. A null value appends nothing, not even the comma, so the matching
                // field name must be skipped too.
                value = value.Replace("'", "''");
                sb.Append((prependComma ? ",'" : "'") + value + "'");
            }
        }

        public static void AddIntValue(this StringBuilder sb, long value, bool prependComma = true)
        {
            sb.Append((prependComma ? "," : "") + value.ToString());
        }
    }
}
