/*
 * Data shapes for the gateway: the server list, with its rules array and a client-filled section
 * list; an empty serializable UpdateUtil; and an attribute that tags fields with a bundle, an
 * asset and an asset type.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 服务器列表（网关包里的文本）：rules 是服务器，list 由客户端按分区（type）整理
/// </summary>
public class GatewayJsonData
{
    public GatewayConfig[] rules;
    public List<GatewaySectionConfig> list = new List<GatewaySectionConfig>();
}

/// <summary>
/// 更新工具（网关界面上的资源更新设置）
/// </summary>
[Serializable]
public class UpdateUtil
{
}

/// <summary>
/// 标记字段对应的资源包和资源
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AssetBundleAttribute : Attribute
{
    public enum AssetType
    {
        UNITYOBJECT,
    }

    public AssetBundleAttribute(string bundle, string asset, AssetType type)
    {
    }
}
