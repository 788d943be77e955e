/*
 * Serializes and deserializes message objects with protobuf-net's default RuntimeTypeModel.
 */
using System;
using System.IO;
using ProtoBuf.Meta;

/// <summary>
/// 协议消息的protobuf序列化
/// </summary>
public class ProtoModelSerializerCreator
{
    public void Serialize(Stream dest, object value)
    {
        RuntimeTypeModel.Default.Serialize(dest, value);
    }

    /// <summary>
    /// Fields are read into the given instance; models pass a new message and its type.
    /// </summary>
    public object Deserialize(Stream source, object value, Type type)
    {
        return RuntimeTypeModel.Default.Deserialize(source, value, type);
    }
}
