/*
 * Keeps the player's persistent state in the static Data and stores it with BinaryFormatter in
 * save.gd under Application.persistentDataPath. Awake loads the file or falls back to defaults. It
 * then picks the UI language from the saved ID or, when none is saved, from the system language,
 * and saves so the file exists from the first launch. Other scripts read and change Data directly
 * and call the static Save to persist it.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake only.
    /// </summary>
    public static PlayerController PlayerInstance;
    /// <summary>
    /// Shared by every script that reads player state; it stays null until Awake has loaded or
    /// created it.
    /// </summary>
    public static PlayerData Data;

    [Serializable]
    public class PlayerData
    {
        public int coins;
        public int maxScore;
        public int runID;

        public int livesUpgradeLevel;
        public int doubleCoinsUpgradeLevel;
        public int immortalityUpgradeLevel;

        public List<AchievementsController.Achievement> achievements;
        public int achievementsLevel;

        public bool sounds;

        public int lang;

        public bool firstStart;

        public PlayerData()
        {
            coins = 0;
            maxScore = 0;
            runID = 0;
            // Lives start at level 1, not 0, which is why the menu subtracts 1 when testing for a
            // maxed upgrade.
            livesUpgradeLevel = 1;
            doubleCoinsUpgradeLevel = 0;
            immortalityUpgradeLevel = 0;
            achievements = AchievementsController.createAchievementList();
            achievementsLevel = 1;
            sounds = true;
            // -1 means no language has been chosen yet, which makes Awake detect one.
            lang = -1;
            firstStart = true;
        }

        /// <summary>
        /// Copies every scalar field from pd, but rebuilds achievements as a fresh list from
        /// createAchievementList instead of taking pd's list.
        /// </summary>
        public void insertResetValues(PlayerData pd)
        {
            coins = pd.coins;
            maxScore = pd.maxScore;
            runID = pd.runID;
            livesUpgradeLevel = pd.livesUpgradeLevel;
            doubleCoinsUpgradeLevel = pd.doubleCoinsUpgradeLevel;
            immortalityUpgradeLevel = pd.immortalityUpgradeLevel;
            achievements.Clear();
            achievements = AchievementsController.createAchievementList();            
            achievementsLevel = pd.achievementsLevel;
            sounds = pd.sounds;
            lang = pd.lang;
            firstStart = pd.firstStart;
        }

    }

    void Awake()
    {
        if(PlayerInstance == null)
        {
            PlayerInstance = this;
        }

        // Load leaves Data as it was when the file is missing or fails to deserialize, so defaults
        // replace it here.
        if (!Load())
        {
            Debug.Log("Save Game Missing");
            Data = new PlayerData();
        }
        else
        {
            Debug.Log("Save Game Loaded");
        }

        // A stored ID wins; otherwise English, German, French, Spanish and Italian system
        // languages map directly.
        if(Data.lang != -1)
        {
            setLangByID(Data.lang);
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.English)
            {
                LanguageManager.Instance.ChangeLanguage("en");
            }
            else if(Application.systemLanguage == SystemLanguage.German)
            {
                LanguageManager.Instance.ChangeLanguage("de");
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                LanguageManager.Instance.ChangeLanguage("fr");
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                LanguageManager.Instance.ChangeLanguage("es");
            }
            else if (Application.systemLanguage == SystemLanguage.Italian)
            {
                LanguageManager.Instance.ChangeLanguage("it");
            }
            else
            {
                // Other system languages read the Android default Locale string. pt_BR must match
                // exactly, while the other codes match as substrings, so de_AT gives de; anything
                // else falls back to en.
                var ajc = new AndroidJavaClass("java/util/Locale");
                var locale = ajc.CallStatic<AndroidJavaObject>("getDefault");
                var curlang = locale.Call<string>("toString");

                if (curlang.Equals("pt_BR")) LanguageManager.Instance.ChangeLanguage("pt-BR");
                else if (curlang.Contains("de")) LanguageManager.Instance.ChangeLanguage("de");
                else if (curlang.Contains("fr")) LanguageManager.Instance.ChangeLanguage("fr");
                else if (curlang.Contains("es")) LanguageManager.Instance.ChangeLanguage("es");
                else if (curlang.Contains("it")) LanguageManager.Instance.ChangeLanguage("it");
                else LanguageManager.Instance.ChangeLanguage("en");
                
            }
            
        }

        Save();
    }

    public void setLangByID(int langID)
    {
        // IDs 0–5 map to en, de, pt-BR, fr, es and it; any other ID loads en but is still stored
        // as given.
        if (langID == 0)
            LanguageManager.Instance.ChangeLanguage("en");
        else if (langID == 1)
            LanguageManager.Instance.ChangeLanguage("de");
        else if (langID == 2)
            LanguageManager.Instance.ChangeLanguage("pt-BR");
        else if (langID == 3)
            LanguageManager.Instance.ChangeLanguage("fr");
        else if (langID == 4)
            LanguageManager.Instance.ChangeLanguage("es");
        else if (langID == 5)
            LanguageManager.Instance.ChangeLanguage("it");
        else
            LanguageManager.Instance.ChangeLanguage("en");

        Data.lang = langID;
        Save();
    }

    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates an existing file, so each save replaces the whole previous one.
        FileStream file = File.Create(Application.persistentDataPath + "/save.gd");
        bf.Serialize(file, Data);
        file.Close();
    }

    public static bool Load()
    {
        if (File.Exists(Application.persistentDataPath + "/save.gd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/save.gd", FileMode.Open);
            // A deserialize failure is treated like a missing save: the stream is closed and false
            // is returned, leaving Data unchanged.
            try
            {
                Data = (PlayerData)bf.Deserialize(file);
            }
            catch (Exception)
            {
                file.Close();
                return false;
            }
            file.Close();

            return true;
        }
        return false;
    }

    public List<AchievementsController.Achievement> getAchievements()
    {
        // Returns the same list object held in Data, not a copy.
        return Data.achievements;
    }
    
}
