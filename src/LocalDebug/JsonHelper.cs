/*
 * Pretty-prints a JSON string in a single character scan, adding line breaks and four-space
 * indentation around brackets and commas outside string literals. It neither parses nor validates
 * the input.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal class JsonHelper {
    const string INDENT_STRING = "    ";

    public static string FormatJson(string str) {
        var indent = 0;
        var quoted = false;
        var sb = new StringBuilder();
        // Existing whitespace is copied unchanged. Example: {"a":[1,2]} becomes { alone, then "a":
        // [ indented once, then 1, and 2 indented twice, then ] and } on their own lines at
        // falling depth.
        for (var i = 0; i < str.Length; i++) {
            var ch = str[i];
            switch (ch) {
                case '{':
                case '[':
                    sb.Append(ch);
                    if (!quoted) {
                        sb.AppendLine(); Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    break;

                case '}':
                case ']':
                    if (!quoted) {
                        // A closer with no matching opener drives indent to -1, and
                        // Enumerable.Range then throws ArgumentOutOfRangeException.
                        sb.AppendLine(); Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    sb.Append(ch);
                    break;

                case '"':
                    sb.Append(ch);
                    bool escaped = false;
                    var index = i;
                    // Counts the backslashes directly before the quote. An odd count means the
                    // quote is escaped, so "a\"b" stays one literal, while in "a\\" the final
                    // quote still closes it.
                    while (index > 0 && str[--index] == '\\')
                        escaped = !escaped;
                    if (!escaped)
                        quoted = !quoted;
                    break;

                case ',':
                    sb.Append(ch);
                    if (!quoted) {
                        sb.AppendLine(); Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    break;

                case ':':
                    sb.Append(ch);
                    if (!quoted)
                        sb.Append(" ");
                    break;

                default:
                    sb.Append(ch);
                    break;
            }
        }
        return sb.ToString();
    }
}

static class Extensions {
    /// <summary>
    /// Runs the action on each item in enumeration order.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action) {
        foreach (var item in ie) {
            action(item);
        }
    }
}
