// Stand-in for Easy Save 3's ES3: really writes and reads files under Application.persistentDataPath.
// A file is one JSON object: key -> {"__type": type name, "value": value} (System.Text.Json). With
// ES3.Location.Cache writes go to an in-memory copy of the file until StoreCachedFile writes it out.
using System;
using System.Collections.Generic;
using System.IO;
using ES3Internal;

public static class ES3
{
    /// <summary>
    /// Only File and Cache are defined in this stub. Easy Save 3's ES3.Location also has
    /// PlayerPrefs, InternalMS and Resources, which take the values 1 to 3 between these two.
    /// </summary>
    public enum Location { File = 0, Cache = 4 }
    public static void Save<T>(string key, T value, string filePath) => Save(key, value, new ES3Settings(filePath));
    public static void Save<T>(string key, T value, string filePath, ES3Settings settings) => Save(key, value, Settings(filePath, settings));

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        ES3File file = ES3File.Open(settings, settings.location == Location.Cache);
        file.Set(key, value, typeof(T));
        if (settings.location != Location.Cache) file.Write();
    }
    public static T Load<T>(string key, string filePath) => Load<T>(key, new ES3Settings(filePath));

    public static T Load<T>(string key, ES3Settings settings)
    {
        ES3File file = ES3File.Read(settings);
        if (file == null) throw new FileNotFoundException("File \"" + settings.FullPath + "\" could not be found.", settings.FullPath);
        if (!file.Has(key)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.FullPath + "\".");
        return file.Get<T>(key);
    }
    public static bool KeyExists(string key, string filePath) => KeyExists(key, new ES3Settings(filePath));

    public static bool KeyExists(string key, ES3Settings settings)
    {
        ES3File file = ES3File.Read(settings);
        return file != null && file.Has(key);
    }

    public static bool FileExists(string filePath) => FileExists(new ES3Settings(filePath));

    public static bool FileExists(ES3Settings settings)
    {
        if (settings.location == Location.Cache) return ES3File.IsCached(settings.FullPath);
        return File.Exists(settings.FullPath);
    }

    public static void DeleteFile(string filePath) => DeleteFile(new ES3Settings(filePath));

    public static void DeleteFile(ES3Settings settings)
    {
        if (settings.location == Location.Cache) ES3File.Uncache(settings.FullPath);
        else if (File.Exists(settings.FullPath)) File.Delete(settings.FullPath);
    }
    public static void DeleteKey(string key, string filePath) => DeleteKey(key, new ES3Settings(filePath));

    public static void DeleteKey(string key, ES3Settings settings)
    {
        ES3File file = settings.location == Location.Cache ? ES3File.Open(settings, true) : ES3File.Read(settings);
        if (file == null || !file.Remove(key)) return;
        if (settings.location != Location.Cache) file.Write();
    }

    // ---- cache ----
    public static void StoreCachedFile(string filePath) => StoreCachedFile(new ES3Settings(filePath));

    public static void StoreCachedFile(ES3Settings settings)
    {
        ES3File cached = ES3File.GetCached(settings.FullPath);
        if (cached == null) throw new FileNotFoundException("The file \"" + settings.path + "\" could not be stored because it could not be found in the cache.");
        cached.Write();
    }

    static ES3Settings Settings(string filePath, ES3Settings settings)
    {
        return settings == null ? new ES3Settings(filePath) : settings.WithPath(filePath);
    }
}
