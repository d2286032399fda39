///////////////////////////////////////////////////////
/////
/////   PlayerDataManager.cs
/////
///////////////////////////////////////////////////////

using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Persistent singleton holding the player's progress; the fields are the live values, and
/// GetPlayerData and SetPlayerData move them to and from an encrypted JSON string kept under the
/// ObscuredPrefs key "data".
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
    //
    // Singleton
    //
    public static PlayerDataManager instance; // Reference to instance

    /// <summary>
    /// Awake fills this with twenty entries, the first marked bought, before any save is loaded
    /// over them.
    /// </summary>
    public List<StagePlayerData> stages = new List<StagePlayerData>();

    // STORE
    public ObscuredInt groceryStoreLevel = 1;
    public BigDouble groceryStoryCapacityAndProfit = 4;

    // The player
    public ObscuredInt level = 1;
    public BigDouble balanceToLevelUp;
    public BigDouble balance = 0;
    public BigDouble balanceLifetime;
    public BigDouble balanceGroceryStore;

    // The play store and ad
    public DateTime dateTimeSaved = new DateTime();
    public DateTime dateTimeAdBonusFinish = DateTime.UtcNow.AddMinutes(-10);
    public DateTime dateTimeAdBonusSpeedFinish = DateTime.UtcNow.AddMinutes(-10);
    public DateTime dateTimeAdBonusSpeedFinishAd = DateTime.UtcNow.AddMinutes(-10);
    public int adsSkipped = 0;

    /// <summary>
    /// Accumulated play time across sessions; UpdateTotalPlaytime advances it, and SetPlayerData
    /// compares it with a save's value to decide which is newer.
    /// </summary>
    public TimeSpan totalPlaytime = TimeSpan.FromSeconds(0);
    /// <summary>
    /// Time.realtimeSinceStartup reading at the last UpdateTotalPlaytime call, so each call adds
    /// only the time since then.
    /// </summary>
    private float totalPlaytimeOffset;

    public DateTime rateUs = DateTime.Now.AddDays(1);

    void Awake()
    {
        // The first manager survives scene loads; a duplicate is destroyed and returns before
        // touching stages or loading, so the list is built and loaded once.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // Defaults are set here so that with no save the game starts fresh; LoadPlayerData then
        // overwrites them if a newer save exists.
        groceryStoryCapacityAndProfit = 4;
        balance = 0;
        balanceGroceryStore = 0;
        balanceLifetime = 0;
        balanceToLevelUp = 0;

        stages.Add(new StagePlayerData(1));
        for (int i = 0; i < 19; i++)
        {
            stages.Add(new StagePlayerData(0));
        }

        // Must run after the stage list is built, because CheckListData merges the saved stages
        // into it by index.
        LoadPlayerData();
    }


    public void SavePlayerData() // This should only be called in game or away from game
    {
        string saveGameData = GetPlayerData();
        ObscuredPrefs.SetString("data", saveGameData);
    }

    public void LoadPlayerData() // This should only be called from start
    {
        if (ObscuredPrefs.HasKey("data"))
        {
            string saveGameData = ObscuredPrefs.GetString("data");
            SetPlayerData(saveGameData, false);
        }
    }

    public string GetPlayerData()
    {

        // p.stages is the live list itself, not a copy; it is serialized before this method
        // returns.
        PlayerData p = new PlayerData();

        p.stages = stages;

        p.groceryStoreLevel = groceryStoreLevel;
        p.groceryStoryCapacityAndProfit = groceryStoryCapacityAndProfit;

        p.level = level;
        p.balanceToLevelUp = balanceToLevelUp;
        p.balance = balance;
        p.balanceLifetime = balanceLifetime;
        p.balanceGroceryStore = balanceGroceryStore;
        // The save time is taken now in UTC, not from the dateTimeSaved field; ToBinary keeps the
        // DateTimeKind, so FromBinary restores it.
        p.dateTimeSaved = DateTime.UtcNow.ToBinary();
        p.dateTimeAdBonusFinish = dateTimeAdBonusFinish.ToBinary();
        p.dateTimeAdBonusSpeedFinish = dateTimeAdBonusSpeedFinish.ToBinary();
        p.dateTimeAdBonusSpeedFinishAd = dateTimeAdBonusSpeedFinishAd.ToBinary();
        p.adsSkipped = adsSkipped;
        p.rateUs = rateUs.ToBinary();

        // Playtime is brought up to date before it is read, so the saved value includes the
        // current session; this also moves the offset forward.
        UpdateTotalPlaytime();
        p.totalPlaytime = totalPlaytime.TotalMilliseconds;
        dateTimeSaved = DateTime.UtcNow;

        string data = JsonConvert.SerializeObject(p);

        // The JSON text is passed through AES.Encrypt, and SetPlayerData calls AES.Decrypt on this
        // form before parsing.
        data = AES.Encrypt(data);

        return data;
    }

    public void SetPlayerData(string saveGameData, bool saveData = true)
    {
        string decryptedData;
        PlayerData p;
        try
        {
            decryptedData = AES.Decrypt(saveGameData);
            p = JsonConvert.DeserializeObject<PlayerData>(decryptedData);
        }
        catch (System.Exception)
        {
            SavePlayerData();
            decryptedData = AES.Decrypt(saveGameData);
            p = JsonUtility.FromJson<PlayerData>(decryptedData);
        }

        // A save is applied only when its playtime is strictly larger: local 5000 ms against saved
        // 8000 ms applies it, while an equal or smaller value leaves every field unchanged.
        bool newer = totalPlaytime.TotalMilliseconds < p.totalPlaytime;
        if (newer)
        {
            // When the counts differ, this merges by index rather than replacing, so the list
            // built in Awake is kept.
            stages = CheckListData<StagePlayerData>(stages, p.stages);

            groceryStoreLevel = p.groceryStoreLevel;
            groceryStoryCapacityAndProfit = p.groceryStoryCapacityAndProfit;

            level = p.level;

            balanceToLevelUp = p.balanceToLevelUp;
            balance = p.balance;
            balanceLifetime = p.balanceLifetime;
            balanceGroceryStore = p.balanceGroceryStore;

            dateTimeSaved = DateTime.FromBinary(p.dateTimeSaved);
            dateTimeAdBonusFinish = DateTime.FromBinary(p.dateTimeAdBonusFinish);
            dateTimeAdBonusSpeedFinish = DateTime.FromBinary(p.dateTimeAdBonusSpeedFinish);
            dateTimeAdBonusSpeedFinishAd = DateTime.FromBinary(p.dateTimeAdBonusSpeedFinishAd);
            adsSkipped = p.adsSkipped;
            rateUs = DateTime.FromBinary(p.rateUs);

            totalPlaytime = TimeSpan.FromMilliseconds(p.totalPlaytime);

            ObscuredPrefs.SetString("data", saveGameData);
        }

        // An older save that was not applied is not stored either, so it cannot overwrite newer
        // progress.
        if (saveData && newer)
        {
            ObscuredPrefs.SetString("data", saveGameData);
        }
    }

    /// <summary>
    /// Returns arrayB when the lengths match; otherwise copies arrayB into arrayA by index and
    /// returns arrayA. If arrayB is longer, the copy throws past arrayA's end, and the catch
    /// returns arrayA with its leading entries already replaced; a null argument also ends in the
    /// catch.
    /// </summary>
    public T[] CheckArrayData<T>(T[] arrayA, T[] arrayB)
    {
        try
        {
            if (arrayA.Length == arrayB.Length)
            {
                return arrayB;
            }
            else
            {
                for (int i = 0; i < arrayB.Length; i++)
                {
                    arrayA[i] = arrayB[i];
                }
                return arrayA;
            }
        }
        catch (System.Exception)
        {
            return arrayA;
        }
    }

    /// <summary>
    /// List form of CheckArrayData with the same rules: a saved list of 15 entries merged into 20
    /// overwrites the first 15 and keeps the last 5 defaults.
    /// </summary>
    public List<T> CheckListData<T>(List<T> listA, List<T> listB)
    {
        try
        {
            if (listA.Count == listB.Count)
            {
                return listB;
            }
            else
            {
                for (int i = 0; i < listB.Count; i++)
                {
                    listA[i] = listB[i];
                }
                return listA;
            }
        }
        catch (System.Exception)
        {
            return listA;
        }
    }

    public void UpdateTotalPlaytime()
    {

        // A reading below the offset resets the offset to zero, so the whole reading is added
        // instead of a negative span.
        if (Time.realtimeSinceStartup < totalPlaytimeOffset)
        {
            totalPlaytimeOffset = 0;
        }

        // Example: with an offset of 30 s and a reading of 90 s, this adds 60 s and stores 90 as
        // the new offset.
        totalPlaytime = totalPlaytime.Add(TimeSpan.FromSeconds(Time.realtimeSinceStartup - totalPlaytimeOffset));
        totalPlaytimeOffset = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Quitting writes the current state, including the playtime gained this session.
    /// </summary>
    void OnApplicationQuit()
    {
        SavePlayerData();
    }

    /// <summary>
    /// Serialized shape of a save; the constructor's defaults remain for any field the JSON lacks,
    /// since Json.NET fills only the members present.
    /// </summary>
    [Serializable]
    class PlayerData
    {
        public PlayerData()
        {
            stages = new List<StagePlayerData>();
            groceryStoreLevel = 1;
            groceryStoryCapacityAndProfit = 4;
            level = 1;
            balance = 0;
            dateTimeSaved = new DateTime().ToBinary();
            dateTimeAdBonusFinish = DateTime.UtcNow.AddMinutes(-10).ToBinary();
            dateTimeAdBonusSpeedFinish = DateTime.UtcNow.AddMinutes(-10).ToBinary();
            dateTimeAdBonusSpeedFinishAd = DateTime.UtcNow.AddMinutes(-10).ToBinary();
            totalPlaytime = TimeSpan.FromSeconds(0).TotalMilliseconds;
            rateUs = DateTime.UtcNow.AddDays(1).ToBinary();
        }

        [JsonProperty]
        public List<StagePlayerData> stages;

        // STORE
        public ObscuredInt groceryStoreLevel;
        public BigDouble groceryStoryCapacityAndProfit;

        // The player
        public ObscuredInt level;
        public BigDouble balanceToLevelUp;

        public BigDouble balance;
        public BigDouble balanceLifetime;
        public BigDouble balanceGroceryStore;

        /// <summary>
        /// The date fields hold DateTime.ToBinary values and are turned back with
        /// DateTime.FromBinary.
        /// </summary>
        public ObscuredLong dateTimeSaved;

        // ad
        public ObscuredLong dateTimeAdBonusFinish;
        public ObscuredLong dateTimeAdBonusSpeedFinish;
        public ObscuredLong dateTimeAdBonusSpeedFinishAd;
        public int adsSkipped;

        /// <summary>
        /// Stored in milliseconds; SetPlayerData compares this value to pick the newer save.
        /// </summary>
        public double totalPlaytime;

        // Rate us
        public long rateUs;
    }
}

[Serializable]
public class StagePlayerData
{
    /// <summary>
    /// Parameterless constructor for deserializers; the fields keep their zero initializers.
    /// </summary>
    public StagePlayerData()
    {

    }

    public StagePlayerData(int bought)
    {
        this.bought = bought;
    }

    [JsonProperty]
    public ObscuredInt bought = 0;
    [JsonProperty]
    public ObscuredInt reset = 0;
}
