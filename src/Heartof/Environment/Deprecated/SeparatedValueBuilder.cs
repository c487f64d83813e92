/*
 * Builds delimited text line by line: each Append writes the separator before its value unless it
 * is the first value on the current line, and AppendLine ends the line and resets that flag.
 */
using System.Text;

/*
 * カンマとか区切った値作成クラス
 */
public class SeparatedValueBuilder
{
    /// <summary>
    /// Indexed by eSeparateChar, so its order must match the enum: COMMA takes the first entry,
    /// SPACE the second.
    /// </summary>
    static readonly string[] SEPARATE_STRING = new string[]
    {
        ",",
        " ",
    };

    public enum eSeparateChar
    {
        COMMA,
        SPACE,
    };

    // 区切り文字
    string m_separate_string = null;

    StringBuilder m_string_builder = null;

    bool m_is_appended_value_cur_line = false;

    public SeparatedValueBuilder(eSeparateChar _char)
    {
        string separated_string = GetSeparateString(_char);
        Reset(separated_string);
    }

    public SeparatedValueBuilder(string _str)
    {
        Reset(_str);
    }
    public string ToString()
    {
        return m_string_builder.ToString();
    }
    void Reset(string _separated_string)
    {
        m_separate_string = _separated_string;

        m_string_builder = new StringBuilder();

        m_is_appended_value_cur_line = false;

    }
    public void Append(int _val)
    {
        __Append(_val.ToString());
    }
    public void Append(bool _val)
    {
        // Bools are written as 1 or 0.
        int val = _val == true ? 1 : 0;
        Append(val);
    }
    public void Append(string _val)
    {
        __Append(_val);
    }

    public void AppendLine()
    {
        // StringBuilder.AppendLine adds Environment.NewLine.
        m_string_builder.AppendLine();

        m_is_appended_value_cur_line = false;
    }
    void __Append(string _val)
    {
        // Example with COMMA: Append(3), Append(true), Append("a") gives 3,1,a; after AppendLine
        // the next value starts without a separator.
        if (m_is_appended_value_cur_line == true) {
            m_string_builder.Append(m_separate_string);
        }
        else
        {
            m_is_appended_value_cur_line = true;
        }
        m_string_builder.Append(_val);
    }

    static string GetSeparateString(eSeparateChar _char)
    {
        return SEPARATE_STRING[(int)_char];
    }
}
