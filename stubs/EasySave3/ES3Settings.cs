// Stand-in for Easy Save 3's ES3Settings: where a save goes (file path, File or Cache location).
using System;
using System.IO;
using UnityEngine;

public class ES3Settings
{
    public const string DefaultPath = "SaveFile.es3";

    public string path = DefaultPath;
    public ES3.Location location = ES3.Location.File;

    public ES3Settings(params Enum[] enums)
    {
        Apply(enums);
    }

    public ES3Settings(string path, params Enum[] enums)
    {
        if (path != null) this.path = path;
        Apply(enums);
    }

    void Apply(Enum[] enums)
    {
        if (enums == null) return;
        foreach (Enum e in enums)
            if (e is ES3.Location loc) location = loc;
    }

    // Relative paths are relative to Application.persistentDataPath ("../x/y.sav" allowed); absolute paths stay.
    public string FullPath
    {
        get
        {
            if (Path.IsPathRooted(path)) return Path.GetFullPath(path);
            return Path.GetFullPath(Path.Combine(Application.persistentDataPath, path));
        }
    }

    internal ES3Settings WithPath(string filePath)
    {
        return new ES3Settings(filePath) { location = location };
    }
}
