/*
 * Builds text in a StringBuilder, putting one tab per current level before each indented append.
 * Open and Close raise and lower that level, so they must be paired for later lines to return to
 * the right depth. Every append method returns the same instance, so calls can be chained.
 */
using System.Text;

namespace Formator
{
    /// <summary>
    /// text builder that indents with one tab a level.
    /// </summary>
    public class TabFormator
    {
        StringBuilder builder_ = new StringBuilder();
        int level_;

        public TabFormator(int level)
        {
            level_ = level;
        }

        public void Open()
        {
            ++level_;
        }

        public void Close()
        {
            --level_;
        }

        public TabFormator Append(string text, bool indent)
        {
            // A level of zero or below writes no tabs, so an extra Close never makes the repeat
            // count negative; later lines just stay unindented until enough Opens bring the level
            // back above zero.
            if (indent && level_ > 0)
                builder_.Append('\t', level_);
            builder_.Append(text);
            return this;
        }

        public TabFormator AppendLine()
        {
            builder_.AppendLine();
            return this;
        }

        public TabFormator AppendLine(string text, bool indent)
        {
            return Append(text, indent).AppendLine();
        }

        public TabFormator AppendFormat(string format, params object[] args)
        {
            return AppendFormat(format, true, args);
        }

        public TabFormator AppendFormat(string format, bool indent, params object[] args)
        {
            return Append(string.Format(format, args), indent);
        }

        public override string ToString()
        {
            return builder_.ToString();
        }
    }
}
