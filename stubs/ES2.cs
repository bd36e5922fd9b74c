// Replacement of the Easy Save 2 plug-in, written from its callers (SaveLoadController, ES2_AudioClip).
// File format: a sequence of entries, each the tag (BinaryWriter string), the value's length in bytes (Int32) and
// the value. A list or array is its count (Int32) followed by its items; each item is written by its ES2Type.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Static file helpers.
/// </summary>
public static class ES2
{
    /// <summary>
    /// Returns the names (not paths) of the files in folder matching pattern; throws DirectoryNotFoundException for
    /// a missing folder.
    /// </summary>
    public static string[] GetFiles(string folder, string pattern)
    {
        string[] files = Directory.GetFiles(folder, pattern);
        for (int i = 0; i < files.Length; i++)
        {
            files[i] = Path.GetFileName(files[i]);
        }
        return files;
    }
}

public static class ES2File
{
    public static void Delete(string path)
    {
        File.Delete(path);
    }
}

/// <summary>
/// Writes and reads the values of one type. Every non-abstract subclass in this assembly is found by ES2TypeManager.
/// </summary>
public abstract class ES2Type
{
    public Type type;
    public byte key;

    public ES2Type(Type type)
    {
        this.type = type;
    }

    public abstract void Write(object data, ES2Writer writer);

    public abstract object Read(ES2Reader reader);
}

/// <summary>
/// Maps each type to its ES2Type, found by reflection.
/// </summary>
public static class ES2TypeManager
{
    private static Dictionary<Type, ES2Type> types;

    public static ES2Type Get(Type type)
    {
        if (types == null)
        {
            types = new Dictionary<Type, ES2Type>();
            foreach (Type t in typeof(ES2Type).Assembly.GetTypes())
            {
                if (t.IsSubclassOf(typeof(ES2Type)) && !t.IsAbstract)
                {
                    ES2Type es2Type = (ES2Type)Activator.CreateInstance(t);
                    types[es2Type.type] = es2Type;
                }
            }
        }

        ES2Type result;
        if (!types.TryGetValue(type, out result))
        {
            throw new NotSupportedException("ES2: no ES2Type for " + type);
        }
        return result;
    }
}

public class ES2Writer : IDisposable
{
    public BinaryWriter writer;

    private string path;
    private MemoryStream stream;

    private ES2Writer(string path)
    {
        this.path = path;
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public static ES2Writer Create(string path)
    {
        return new ES2Writer(path);
    }

    public void Write<T>(T value, string tag)
    {
        long lengthPosition = BeginEntry(tag);
        ES2TypeManager.Get(typeof(T)).Write(value, this);
        EndEntry(lengthPosition);
    }

    public void Write<T>(List<T> list, string tag)
    {
        long lengthPosition = BeginEntry(tag);
        Write(list.ToArray());
        EndEntry(lengthPosition);
    }

    /// <summary>
    /// Writes an array without a tag: its count, then its items.
    /// </summary>
    public void Write<T>(T[] array)
    {
        ES2Type es2Type = ES2TypeManager.Get(typeof(T));
        writer.Write(array.Length);
        foreach (T item in array)
        {
            es2Type.Write(item, this);
        }
    }

    /// <summary>
    /// Writes the file, creating its folder. The flag has no effect in this replacement.
    /// </summary>
    public void Save(bool flag)
    {
        writer.Flush();
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllBytes(path, stream.ToArray());
    }

    public void Dispose()
    {
        writer.Close();
    }

    private long BeginEntry(string tag)
    {
        writer.Write(tag);
        long lengthPosition = stream.Position;
        writer.Write(0);
        return lengthPosition;
    }

    private void EndEntry(long lengthPosition)
    {
        long end = stream.Position;
        stream.Position = lengthPosition;
        writer.Write((int)(end - lengthPosition - 4));
        stream.Position = end;
    }
}

public class ES2Reader : IDisposable
{
    public BinaryReader reader;

    /// <summary>
    /// Start of each tag's value in the file
    /// </summary>
    private Dictionary<string, long> offsets = new Dictionary<string, long>();

    private ES2Reader(string path)
    {
        reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)));
        Stream stream = reader.BaseStream;
        while (stream.Position < stream.Length)
        {
            string tag = reader.ReadString();
            int length = reader.ReadInt32();
            offsets[tag] = stream.Position;
            stream.Position += length;
        }
    }

    public static ES2Reader Create(string path)
    {
        return new ES2Reader(path);
    }

    public T Read<T>(string tag)
    {
        Seek(tag);
        return (T)ES2TypeManager.Get(typeof(T)).Read(this);
    }

    public List<T> ReadList<T>(string tag)
    {
        Seek(tag);
        return new List<T>(ReadArray<T>(ES2TypeManager.Get(typeof(T))));
    }

    public T[] ReadArray<T>(ES2Type type)
    {
        T[] array = new T[reader.ReadInt32()];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = (T)type.Read(this);
        }
        return array;
    }

    public void Dispose()
    {
        reader.Close();
    }

    private void Seek(string tag)
    {
        long offset;
        if (!offsets.TryGetValue(tag, out offset))
        {
            throw new KeyNotFoundException("ES2: tag \"" + tag + "\" not found");
        }
        reader.BaseStream.Position = offset;
    }
}

#region types

public sealed class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int)) { }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((int)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadInt32();
    }
}

public sealed class ES2_float : ES2Type
{
    public ES2_float() : base(typeof(float)) { }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((float)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadSingle();
    }
}

public sealed class ES2_string : ES2Type
{
    public ES2_string() : base(typeof(string)) { }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((string)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadString();
    }
}

public sealed class ES2_Vector3 : ES2Type
{
    public ES2_Vector3() : base(typeof(Vector3)) { }

    public override void Write(object data, ES2Writer writer)
    {
        Vector3 v = (Vector3)data;
        writer.writer.Write(v.x);
        writer.writer.Write(v.y);
        writer.writer.Write(v.z);
    }

    public override object Read(ES2Reader reader)
    {
        return new Vector3(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

public sealed class ES2_Quaternion : ES2Type
{
    public ES2_Quaternion() : base(typeof(Quaternion)) { }

    public override void Write(object data, ES2Writer writer)
    {
        Quaternion q = (Quaternion)data;
        writer.writer.Write(q.x);
        writer.writer.Write(q.y);
        writer.writer.Write(q.z);
        writer.writer.Write(q.w);
    }

    public override object Read(ES2Reader reader)
    {
        return new Quaternion(reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle(), reader.reader.ReadSingle());
    }
}

#endregion
