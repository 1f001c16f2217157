/*
 * Caches downloaded files on disk under persistentDataPath/FileCache, with a JSON map from URL to
 * GUID file name in fileDir and the bytes in the files folder. Get looks the URL up and hands back
 * the cached path when that file exists; otherwise it downloads through UnityWebRequestHelper,
 * stores the bytes with Set and hands back the new path. The byte, Texture2D and Sprite overloads
 * each build on the previous overload's result. The map is read from disk on every access, and
 * saving it also deletes every file in the files folder that it does not name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

// 文件缓存类
public class FileCache : MonoBehaviour
{
    // 文件缓存根目录
    static string fileCacheRoot {
        get {
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/FileCache");
            if(!di.Exists) di.Create();
            return di.FullName;
        }
    }

    // 缓存文件的对照表
    static FileInfo fileDir { get { return new FileInfo(fileCacheRoot + "/fileDir"); } }
    // 缓存文件的文件夹
    static string filesRoot {
        get {
            DirectoryInfo di = new DirectoryInfo(fileCacheRoot + "/files");
            if(!di.Exists) di.Create();
            return di.FullName;
        }
    }
    // 文件缓存字典
    static Dictionary<string, string> fileDic {
        get {
            // 读取字典
            Dictionary<string, string> dic = null;
            // A missing map file, or one that deserializes to null such as an empty file, yields
            // an empty dictionary.
            if(fileDir.Exists) {
                using(StreamReader sr = fileDir.OpenText())
                    dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(sr.ReadToEnd());
            }
            if(dic == null) {
                dic = new Dictionary<string, string>();
            }
            return dic;
        }
        set {
            // 保存字典
            using(StreamWriter sw = fileDir.CreateText())
                sw.Write(JsonConvert.SerializeObject(value));

            // 清理无用文件
            DirectoryInfo df = new DirectoryInfo(filesRoot);
            // Collects every file name, strips those still referenced by a map value, and deletes
            // the rest, so an older GUID file for a URL that was just re-cached is removed here.
            List<string> fl = new List<string>();
            foreach(FileInfo fi in df.GetFiles()) fl.Add(fi.Name);
            foreach(var dic in value) fl.Remove(dic.Value);
            foreach(string s in fl) File.Delete(filesRoot + "/" + s);
        }
    }

    // 设置文件缓存
    static string Set(string key, byte[] bytes)
    {
        // 保存到目的路径
        string id = Guid.NewGuid().ToString();
        string ff = filesRoot + "/" + id;
        File.WriteAllBytes(ff, bytes);
        // A zero-length download is written but not recorded, so the next map save deletes it and
        // a later Get for that URL downloads again.
        if(bytes.Length > 0) {
            // 更新字典
            var dic = fileDic;
            dic[key] = id;
            fileDic = dic;
        }
        return ff;
    }

    // 获取文件缓存路径
    public static void Get(string url, Action<string> action)
    {
        var dic = fileDic;
        string path = filesRoot + "/";
        // For an empty or unknown url the path stays the files folder itself; File.Exists is false
        // for a directory, so the download branch runs.
        if(!string.IsNullOrEmpty(url) && dic.ContainsKey(url))
            path += dic[url];
        if(File.Exists(path)) {
            // 有缓存
            if(action != null) action(path);
        } else {
            // 没缓存
            UnityWebRequestHelper.Get(url, (res) => {
                // The callback receives the full path of the newly written GUID file.
                if(action != null) action(Set(url, res.downloadHandler.data));
            });
        }
    }

    public static void Get(string url, Action<byte[]> action)
    {
        // 从文件读取字节数据
        Get(url, (path) => {
            if(action != null) action(File.ReadAllBytes(path));
        });
    }

    public static void Get(string url, Action<Texture2D> action)
    {
        // 从文件读取贴图数据
        Get(url, (bytes) => {
            if(action != null) {
                // LoadImage resizes the 0x0 texture to the decoded image's size.
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(bytes);
                action(texture);
            }
        });
    }

    public static void Get(string url, Action<Sprite> action)
    {
        // 从文件读取精灵数据
        Get(url, (texture) => {
            // The sprite covers the whole texture, and pivot Vector2.zero puts its origin at the
            // bottom-left corner.
            if(action != null) action(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero));
        });
    }
}
