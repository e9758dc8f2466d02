// Stand-in for the Elravex VR rig's device profile (ElravexDeviceInfo): reads the paired viewer's
// lens profile from <external storage>/Elravex/current_device_params, a Cardboard DeviceParams
// protobuf optionally preceded by the stream sentinel 0x35587a2b and a length.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ElravexDeviceInfo {
    static ElravexDeviceInfo instance;
    public static ElravexDeviceInfo get_instance() => instance ?? (instance = new ElravexDeviceInfo());

    public bool found;
    public string vendor, model;
    public float screen_to_lense_distance, inter_lens_distance, tray_bottom_to_lens_height;
    public bool has_magnet;
    public float fov_0, fov_1, fov_2, fov_3;
    public float distortion_0, distortion_1;

    // Cardboard v1 viewer.
    public void apply_default() {
        found = false;
        vendor = "Google, Inc."; model = "Cardboard v1";
        screen_to_lense_distance = 0.042f; inter_lens_distance = 0.06f; tray_bottom_to_lens_height = 0.035f;
        has_magnet = true;
        fov_0 = fov_1 = fov_2 = fov_3 = 40f;
        distortion_0 = 0.441f; distortion_1 = 0.156f;
    }

    // external_root defaults as the app's file_io_unity does: EXTERNAL_STORAGE, else persistentDataPath/external.
    public void init(string external_root = null) {
        string root = external_root ?? Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
        if (string.IsNullOrEmpty(root)) root = Path.Combine(Application.persistentDataPath, "external");
        string file = Path.Combine(root, "Elravex", "current_device_params");
        found = false;
        try { if (File.Exists(file)) found = parse(File.ReadAllBytes(file)); }
        catch (Exception e) { Debug.LogWarning("ElravexDeviceInfo: " + e.Message); }
    }

    bool parse(byte[] b) {
        int p = 0, end = b.Length;
        if (b.Length >= 8 && be32(b, 0) == 0x35587a2b) { p = 8; end = Math.Min(b.Length, 8 + be32(b, 4)); }
        var fov = new List<float>(); var dist = new List<float>();
        bool any = false;
        while (p < end) {
            ulong key = varint(b, ref p);
            int field = (int)(key >> 3), wire = (int)(key & 7);
            if (wire == 5) {
                float f = BitConverter.ToSingle(b, p); p += 4;
                switch (field) {
                    case 3: screen_to_lense_distance = f; break;
                    case 4: inter_lens_distance = f; break;
                    case 5: fov.Add(f); break;
                    case 6: tray_bottom_to_lens_height = f; break;
                    case 7: dist.Add(f); break;
                }
            } else if (wire == 2) {
                int len = (int)varint(b, ref p);
                if (field == 1) vendor = System.Text.Encoding.UTF8.GetString(b, p, len);
                else if (field == 2) model = System.Text.Encoding.UTF8.GetString(b, p, len);
                else if (field == 5 || field == 7)
                    for (int i = 0; i + 4 <= len; i += 4) (field == 5 ? fov : dist).Add(BitConverter.ToSingle(b, p + i));
                p += len;
            } else if (wire == 0) {
                ulong v = varint(b, ref p);
                if (field == 10) has_magnet = v != 0;
            } else if (wire == 1) p += 8;
            else return false;
            any = true;
        }
        if (fov.Count >= 4) { fov_0 = fov[0]; fov_1 = fov[1]; fov_2 = fov[2]; fov_3 = fov[3]; }
        if (dist.Count >= 2) { distortion_0 = dist[0]; distortion_1 = dist[1]; }
        return any && p == end;
    }

    static int be32(byte[] b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];
    static ulong varint(byte[] b, ref int p) {
        ulong v = 0;
        for (int s = 0; s < 64; s += 7) { byte x = b[p++]; v |= (ulong)(x & 0x7f) << s; if (x < 0x80) break; }
        return v;
    }
}
