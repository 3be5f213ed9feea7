/*
 * Saves game state on every wake-up and loads it on request, holding a v1 and a v2 data object in
 * static fields that the systems fill and read. Saving builds fresh objects, raises OnSave, calls
 * each system's Save, then writes each object to two paths: one under the game's data folder and
 * one under persistent storage. Loading reads both copies of each version, keeps the one with the
 * later day and, if v1 data exists, applies it to the systems in a fixed order before raising
 * OnLoaded. Files hold JSON XORed with a fixed key and then Base64-encoded.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Steamworks;
using UnityEngine;

public class SaveSystem : MonoBehaviour {
    public static SaveSystem Instance;

    /// <summary>
    /// Static so systems can reach them directly. Both objects are replaced on each save and each
    /// load.
    /// </summary>
    public static SaveData            Data   = new();
    public static SaveDataV2          DataV2 = new();
    private       string              v1CloudPath;
    private       string              v1LocalPath;
    private       string              v2CloudPath;
    private       string              v2LocalPath;
    private const string              xorKey = "myXorKey123";
    [SerializeField] private MarketUiController _marketUiController;

    [SerializeField] private NewGroupOpenNotifier _newGroupOpenNotifier;
    [SerializeField] private MiniatureMenuSystem  _miniatureMenuSystem;
    [SerializeField] private AchievementManager   _achievementManager;
    [SerializeField] private AlarmController      _alarmController;

    private void Awake() {
        Instance = this;

        UpdatePaths();
    }

    private void UpdatePaths() {
        v1CloudPath = Path.Combine(Application.persistentDataPath, "miniSave.json");
        // Each version is written to two locations, and the file name tells the versions apart.
        v1LocalPath = Path.Combine(Application.dataPath,           "miniSave.json");

        v2CloudPath = Path.Combine(Application.persistentDataPath,      "miniSave_v2.json");
        v2LocalPath = Path.Combine(Application.dataPath,                "miniSave_v2.json");
    }

    private void Start() {
        // Subscription waits one second, and ActionController.Instance with its SleepActionSystem
        // must exist by then.
        Invoke(nameof(SubsctibeToAwake), 1f);
    }

    private void SubsctibeToAwake() {
        ActionController.Instance.SleepActionSystem.OnWakeUp += AwakeHandler;
    }

    private void OnDestroy() {
        ActionController.Instance.SleepActionSystem.OnWakeUp -= AwakeHandler;
    }

    /// <summary>
    /// Every wake-up triggers a full save of all systems and all four files.
    /// </summary>
    private void AwakeHandler() {
        Save();
    }

    public event Action OnSave;
    public event Action OnLoaded;

    private void Save() {
        // New objects ensure no fields from an earlier save or load carry over.
        Data   = new SaveData();
        DataV2 = new SaveDataV2();

        // OnSave subscribers write before any of the system Save calls below.
        OnSave?.Invoke();

        // Read back in ApplyLoadedData to decide whether to call ForceWorkFromLoad.
        Data.isForcedWork = ActionController.Instance.SleepActionSystem.IsInterruptFromWork;

        MoneyService.Instance.Save();

        FurnitureManager.Instance.Save();

        FreshSystem.Instance.Save();
        MiniatureSaveSystem.Instance.Save();
        MiniaturePaintSystem.Instance.Save();

        ActionController.Instance.WorkActionSystem.Save();
        ActionController.Instance.AnyActionSystem.Save();
        ActionController.Instance.WatchTVActionSystem.Save();

        GameTimeSystem.Instance.Save();
        MiniaturesSystem.Instance.Save();

        PlayerStatsSystem.Instance.Save();

        BurnOutSystem.Instance.Save();

        Tutorial.Instance.Save();

        _newGroupOpenNotifier.Save();

        FinalSystem.Instance.Save();

        // A copy that cannot be written is logged and skipped, so the other copies are still
        // written.
        SaveToJson(Data,   v1LocalPath);
        SaveToJson(Data,   v1CloudPath);
        SaveToJson(DataV2, v2LocalPath);
        SaveToJson(DataV2, v2CloudPath);
    }

    /// <summary>
    /// Systems load in a fixed order that differs from Save's. Forced work is restored after the
    /// achievements and before the alarm, and FinalSystem loads last.
    /// </summary>
    private void ApplyLoadedData() {
        _newGroupOpenNotifier.Load();

        PlayerStatsSystem.Instance.Load();

        Tutorial.Instance.Load();

        ActionController.Instance.WorkActionSystem.Load();
        ActionController.Instance.AnyActionSystem.Load();
        ActionController.Instance.WatchTVActionSystem.Load();

        MoneyService.Instance.Load();
        FurnitureManager.Instance.Load();

        FreshSystem.Instance.Load();
        MiniatureSaveSystem.Instance.Load();
        MiniaturePaintSystem.Instance.Load();

        GameTimeSystem.Instance.Load();
        MiniaturesSystem.Instance.Load();

        // Forwards to the statistics panel's Load.
        MenuWindowsController.Instance.InfoUiController.Load();

        BurnOutSystem.Instance.Load();

        _marketUiController.Load();

        _miniatureMenuSystem.Load();

        _achievementManager.Load();

        if (Data.isForcedWork) {
            WorkButtonController.Instance.ForceWorkFromLoad();
        }

        _alarmController.Load();

        FinalSystem.Instance.Load();
    }

    public void Load() {
        var localDataV1 = LoadFromJson<SaveData>(v1LocalPath);
        var cloudDataV1 = LoadFromJson<SaveData>(v1CloudPath);
        Data = MergeOrFallback(localDataV1, cloudDataV1);

        var localDataV2 = LoadFromJson<SaveDataV2>(v2LocalPath);
        var cloudDataV2 = LoadFromJson<SaveDataV2>(v2CloudPath);
        // The versions merge independently. Local v1 at day 5 beats persistent v1 at day 3, while
        // persistent v2 at day 4 beats local v2 at day 2, so Data and DataV2 can come from
        // different locations.
        DataV2 = MergeOrFallback(localDataV2, cloudDataV2);

        // Without the v1 data there is nothing to apply; a missing DataV2 is read as an older
        // save.
        if (Data == null) {
            Debug.Log("No save files found.");
            return;
        }

        ApplyLoadedData();
        OnLoaded?.Invoke();
    }

    private T MergeOrFallback<T>(T local, T cloud) where T : class {
        // If one copy is missing the other is used as-is, and both missing gives null.
        if (cloud == null) return local;
        if (local == null) return cloud;

        int localDay = GetCurrentDay(local);
        int cloudDay = GetCurrentDay(cloud);

        // Ties favour the local copy: both at day 7 returns local.
        return cloudDay > localDay ? cloud : local;
    }

    /// <summary>
    /// Any type other than the two save classes counts as day 0.
    /// </summary>
    private int GetCurrentDay<T>(T data) {
        switch (data) {
            case SaveData v1:   return v1.currentDay;
            case SaveDataV2 v2: return v2.currentDay;
            default:            return 0;
        }
    }


    private void SaveToJson<T>(T data, string path) {
        var json      = JsonConvert.SerializeObject(data);
        var encrypted = EncryptXOR(json, xorKey);
        try {
            // Only the write sits in the try; serialization and encoding run before it, outside
            // the catch.
            File.WriteAllText(path, encrypted);
        }
        catch (Exception e) {
            Debug.LogError($"[SaveSystem] Failed to save: {path} : {e.Message}");
        }
    }

    private T LoadFromJson<T>(string path) where T : class {
        // A missing file and a failed read both return null, so MergeOrFallback treats them alike.
        if (!File.Exists(path)) {
            return null;
        }

        try {
            var encrypted = File.ReadAllText(path);
            var json      = DecryptXOR(encrypted, xorKey);
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (Exception e) {
            Debug.LogError($"[SaveSystem] Failed to load or decrypt: {path} : {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// XORs each UTF-16 character with the key character at index i mod key length, so with an
    /// 11-character key, index 12 uses key[1]. It then UTF-8-encodes the result and Base64-encodes
    /// the bytes.
    /// </summary>
    private string EncryptXOR(string data, string key) {
        var sb = new StringBuilder(data.Length);
        for (int i = 0; i < data.Length; i++) {
            char encryptedChar = (char)(data[i] ^ key[i % key.Length]);
            sb.Append(encryptedChar);
        }

        return Convert.ToBase64String(Encoding.UTF8.GetBytes(sb.ToString()));
    }

    private string DecryptXOR(string base64, string key) {
        // Undoes the Base64 and UTF-8 steps, then applies the same XOR, since XOR with the same
        // value twice restores the input: 0x41 ^ 0x03 = 0x42, and 0x42 ^ 0x03 = 0x41.
        var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        var sb      = new StringBuilder(decoded.Length);

        for (int i = 0; i < decoded.Length; i++) {
            char decryptedChar = (char)(decoded[i] ^ key[i % key.Length]);
            sb.Append(decryptedChar);
        }

        return sb.ToString();
    }
    
    /// <summary>
    /// Exposed in the inspector's context menu for deleting every save copy.
    /// </summary>
    [ContextMenu("ClearSaves")]
    private void ClearSaves() {
        // Paths are rebuilt here because the menu can be used when Awake has not run.
        UpdatePaths();

        string[] pathsToDelete = {
            v1LocalPath, v1CloudPath,
            v2LocalPath, v2CloudPath
        };

        foreach (var path in pathsToDelete) {
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }

        Debug.Log("All local and cloud save versions deleted");
    }
}
