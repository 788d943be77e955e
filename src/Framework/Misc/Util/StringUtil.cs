/*
 * Wraps text to a width in columns, counting characters above 0xFF as two columns. Every public
 * method splits on newline and goes through Wrap, which joins both the original lines and the
 * added breaks with the separator and counts the output lines.
 */
using System.Text;

/// <summary>
/// 文本折行：每行不超过width列（汉字等全角字符占两列），保留原有的换行
/// </summary>
public static class StringUtil
{
    public static string WarpWord(this string text, int width)
    {
        return WarpWord(text.Split('\n'), width);
    }

    public static string WarpWord(string[] lines, int width)
    {
        int count;
        return Wrap(lines, width, "\n", out count);
    }

    /// <summary>
    /// 折行，行之间用separator分隔
    /// </summary>
    public static string Seperate(this string text, int width, string separator)
    {
        int lines;
        return Seperate(text, width, separator, out lines);
    }

    public static string Seperate(this string text, int width, string separator, out int lines)
    {
        return Wrap(text.Split('\n'), width, separator, out lines);
    }

    private static string Wrap(string[] lines, int width, string separator, out int count)
    {
        StringBuilder builder = new StringBuilder();
        count = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
                builder.Append(separator);
            count++;
            int column = 0;
            // A trailing \r is stripped, so CRLF text wraps the same as LF text.
            foreach (char c in lines[i].TrimEnd('\r'))
            {
                int w = c > 0xff ? 2 : 1;
                // The column > 0 test stops an empty line in front of a character wider than the
                // width. Example with width 4: "ab中文" gives "ab中", then the separator, then "文",
                // and count is 2.
                if (column + w > width && column > 0)
                {
                    builder.Append(separator);
                    count++;
                    column = 0;
                }
                builder.Append(c);
                column += w;
            }
        }
        return builder.ToString();
    }
}
