/*
 * Thin wrappers over Unity's Debug logging that add a tag, plus ProtoLog, which prints a protocol
 * command number followed by a reflective dump of the message. Dump walks public instance fields
 * and list items recursively. Each step uses up one level of depth, and once depth runs out,
 * objects and lists print only their type name.
 */
using System.Collections;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// 日志
/// </summary>
public static class myDebug
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(string tag, string message)
    {
        Debug.Log(tag + ": " + message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    /// <summary>
    /// The tag is the second argument here, unlike Log, but the output still begins with the tag.
    /// </summary>
    public static void LogError(string message, string tag)
    {
        Debug.LogError(tag + ": " + message);
    }

    /// <summary>
    /// 协议日志：包号和消息的字段（展开到depth层）
    /// </summary>
    public static void ProtoLog(ushort cmd, object message, int depth = 1)
    {
        StringBuilder text = new StringBuilder("proto ").Append(cmd);
        if (message != null)
        {
            text.Append(' ');
            // At depth 1, p_player prints every field value. m_player_get_info_toc prints
            // server_time, but for its nested player it prints only the type name.
            Dump(message, depth, text);
        }
        Debug.Log(text.ToString());
    }

    public static void ProtoLog(ushort cmd)
    {
        ProtoLog(cmd, null);
    }

    private static void Dump(object value, int depth, StringBuilder text)
    {
        // Null, strings, primitives and enums print as values at any depth, so the depth limit
        // stops only objects and lists.
        if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
        {
            text.Append(value);
            return;
        }
        if (depth <= 0)
        {
            text.Append(value.GetType().Name);
            return;
        }
        // Each list item also uses up one level. A list reached at depth 1 prints primitive items
        // in full but only the type name of each object item.
        if (value is IList)
        {
            text.Append('[');
            IList list = (IList)value;
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                    text.Append(", ");
                Dump(list[i], depth - 1, text);
            }
            text.Append(']');
            return;
        }
        text.Append(value.GetType().Name).Append(" {");
        bool first = true;
        // Lists public instance fields only, so properties and non-public fields never appear.
        foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            text.Append(first ? " " : ", ").Append(field.Name).Append('=');
            Dump(field.GetValue(value), depth - 1, text);
            first = false;
        }
        text.Append(" }");
    }
}
