/*
 * Supplies display texts from two lookups that are each built on first use. System texts come from
 * key=value lines in a text resource and are returned with escape sequences turned into real
 * characters. They can also be returned split at commas, or as one random entry of that split.
 * Server error texts map numeric ids to descriptions taken from the "system" config collection the
 * first time a server notice is asked for. Missing keys give an empty string, and an empty key is
 * never looked up.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class MyLanguageManager : mySingleton<MyLanguageManager>
{
    private Dictionary<string, string> _SystemTexts;
    private Dictionary<int, string> _ServerErrorTexts;

    /// <summary>
    /// load system texts (other than server error and local error)
    /// </summary>
    public void InitSysText()
    {
        _SystemTexts = new Dictionary<string, string>();
        TextAsset text_asset = Resources.Load<TextAsset>(NativePath.Pkg_ConfigPath + "language");
        StringReader reader = new StringReader(text_asset.text);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            // Only the first '=' splits the line, so "a=b=c" gives key "a" and value "b=c"; lines
            // with no '=' are skipped.
            int i = line.IndexOf('=');
            if (i < 0) continue;
            string key = line.Substring(0, i);
            string value = line.Substring(i + 1);
            // Dictionary.Add throws on a repeated key, so each key may appear only once in the
            // resource.
            _SystemTexts.Add(key, value);
        }
    }

    /// <summary>
    /// 获取系统语言配置表的信息，比如特殊的提示
    /// </summary>
    /// <param name="key">文本的key</param>
    /// <returns>validated</returns>
    public string GetSysText(string key)
    {
        if (_SystemTexts == null)
        {
            // When texts are asked for before loading, the language is set to "cn" before the
            // resource is read.
            NativePath.Language = "cn";
            InitSysText();
        }
        if (!string.IsNullOrEmpty(key) && _SystemTexts.ContainsKey(key))
            return Regex.Unescape(_SystemTexts[key]);
        return  string.Empty;
    }

    /// <summary>
    /// 获取系统语言配置表中一条以逗号分割的信息，比如语速
    /// 返回一个字符串数组
    /// </summary>
    /// <param name="key">文本的key</param>
    /// <returns>validated</returns>
    public string[] GetSysTextArray(string key)
    {
        string[] words = null;
        string vals = GetSysText(key); ;
        // A missing key yields an empty string, so the result stays null instead of an empty
        // array.
        if (!string.IsNullOrEmpty(vals))
            words = vals.Split(',');
        return words;
    }

    /// <summary>
    /// 获取系统语言配置表中语气数组，比如语气配置
    /// 返回一个字符串
    /// </summary>
    /// <param name="key">文本的key</param>
    /// <returns>validated</returns>
    public string GetRandomText(string key)
    {
        string[] words = GetSysTextArray(key);
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        // Length - 1.
        return words[UnityEngine.Random.Range(0, words.Length)];
    }


    // 系统错误信息
    public void InitServerErrors()
    {
        // The map is built only once; when the "system" collection is null it stays null and the
        // build is tried again on the next call.
        if (_ServerErrorTexts == null)
        {
            SystemConfigCollection config = mySingleton<MyConfigManager>.Instance.GetCollection<SystemConfigCollection>("system");
            if (config != null)
            {
                _ServerErrorTexts = new Dictionary<int, string>();
                int count = config.SystemErrorList.Length;
                for (int i = 0; i < count; ++i)
                {
                    var one = config.SystemErrorList[i];
                    // Indexer assignment means a later entry with the same id replaces an earlier
                    // one.
                    _ServerErrorTexts[one.id] = one.desc;
                }
            }
        }
    }

    public string GetServerNotice(int key)
    {
        InitServerErrors();
        string str = string.Empty;
        if (_ServerErrorTexts.TryGetValue(key, out str))
        {
            str = Regex.Unescape(str);
        }
        // TryGetValue sets str to null on a miss, so the ?? turns an unknown id into an empty
        // string.
        return str ?? string.Empty;
    }

    // 客户端错误提示
    public string GetClientNotice(uint key)
    {
        return string.Empty;
    }
}

/// <summary>
/// 系统提示
/// </summary>
public class ServerErrorJSON
{
    /// <summary>
    /// Holds an array of id and description pairs for system notices.
    /// </summary>
    public ServerErrorConfig[] errors;
}

[Serializable]
public class ServerErrorConfig
{
    public int id;
    public string desc;
}
