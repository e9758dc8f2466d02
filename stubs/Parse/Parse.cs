// Stand-in for the Parse Unity SDK (namespace Parse): objects keep their fields in memory and
// SaveAsync writes them as JSON to <persistentDataPath>/parse/<class>/<objectId>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse {

public class ParseObject {
    readonly Dictionary<string, object> fields = new Dictionary<string, object>();
    readonly object gate = new object();
    public string ClassName { get; private set; }
    public string ObjectId { get; internal set; }
    public DateTime? CreatedAt { get; private set; }

    public ParseObject(string className) { ClassName = className; }

    /// <summary>
    /// Set-only here; the Parse SDK's indexer also reads values back.
    /// </summary>
    public object this[string key] {
        set { lock (gate) fields[key] = value; }
    }

    internal static string directory(string class_name) => Path.Combine(Application.persistentDataPath, "parse", class_name);

    // Saves at once (nested unsaved objects first) and returns a completed task, faulted on an IO error.
    public Task SaveAsync() {
        try { save(); return Task.CompletedTask; } catch (Exception e) { return Task.FromException(e); }
    }

    internal virtual void save() {
        var doc = new Dictionary<string, object>();
        lock (gate) {
            var now = DateTime.UtcNow;
            if (ObjectId == null) { ObjectId = new_id(); CreatedAt = now; }
            doc["objectId"] = ObjectId; doc["className"] = ClassName;
            doc["createdAt"] = iso(CreatedAt.Value); doc["updatedAt"] = iso(now);
            foreach (var kv in new List<KeyValuePair<string, object>>(fields)) doc[kv.Key] = kv.Value;
        }
        foreach (var k in new List<string>(doc.Keys)) doc[k] = encode(doc[k]);
        string dir = directory(ClassName);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, ObjectId + ".json"), System.Text.Json.JsonSerializer.Serialize(doc));
    }

    // Values as the Parse REST format writes them: pointers, bytes and dates as typed objects.
    object encode(object v) {
        switch (v) {
            case ParseObject p:
                if (p.ObjectId == null && p != this) p.save();
                return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", p.ClassName }, { "objectId", p.ObjectId } };
            case byte[] b: return new Dictionary<string, object> { { "__type", "Bytes" }, { "base64", Convert.ToBase64String(b) } };
            case DateTime d: return new Dictionary<string, object> { { "__type", "Date" }, { "iso", iso(d) } };
            default: return v;
        }
    }

    static string iso(DateTime d) => d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
    /// <summary>
    /// The Parse server assigns objectIds; this stub makes a random 10-character one locally on
    /// first save.
    /// </summary>
    static string new_id() {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        var c = new char[10];
        for (int i = 0; i < c.Length; i++) c[i] = chars[System.Security.Cryptography.RandomNumberGenerator.GetInt32(chars.Length)];
        return new string(c);
    }
}

// The app's one installation; its objectId is kept in <persistentDataPath>/parse/_Installation/current.
public class ParseInstallation : ParseObject {
    static ParseInstallation current;
    static readonly object lock_current = new object();
    ParseInstallation() : base("_Installation") { }

    public static ParseInstallation CurrentInstallation {
        get {
            lock (lock_current) {
                if (current == null) {
                    current = new ParseInstallation();
                    string id_file = Path.Combine(directory("_Installation"), "current");
                    if (File.Exists(id_file)) current.ObjectId = File.ReadAllText(id_file).Trim();
                }
                return current;
            }
        }
    }

    internal override void save() {
        base.save();
        File.WriteAllText(Path.Combine(directory("_Installation"), "current"), ObjectId);
    }
}

public class ParsePushNotificationEventArgs : EventArgs {
    /// <summary>
    /// Never set, so always null here; in the Parse SDK it holds the push's JSON payload.
    /// </summary>
    public string StringPayload { get; }
}

public static class ParsePush {
    /// <summary>
    /// Nothing here raises it; the Parse SDK raises it when a push arrives.
    /// </summary>
    public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;
}

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public sealed class ParseClassNameAttribute : Attribute {
    /// <summary>
    /// The name is dropped; the Parse SDK's attribute keeps it for subclass registration.
    /// </summary>
    public ParseClassNameAttribute(string className) { }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class ParseFieldNameAttribute : Attribute {
    public ParseFieldNameAttribute(string fieldName) { }
}
}
