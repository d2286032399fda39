/*
 * Holds the game's display texts and the culture used to format numbers. Awake fills the public
 * fields from a JSON text asset by matching keys to field names. Singleton.Instance adds this
 * component when the scene lacks one, and Awake runs during that AddComponent, so the texts are
 * already loaded when Instance returns.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's texts, read at Awake from Resources/Languages/english, and the culture numbers are
/// shown in.
/// </summary>
public class MultipleLanguageDatabase : Singleton<MultipleLanguageDatabase>
{
    /// <summary>
    /// UIManager formats the balance with this culture; en-US groups thousands with commas and uses
    /// a dot for decimals.
    /// </summary>
    public CultureInfo culture = CultureInfo.GetCultureInfo("en-US");

    /// <summary>
    /// A key missing from the JSON leaves its field unchanged, so it keeps whatever the scene set.
    /// </summary>
    public string stage;
    public string[] nameOfStages;
    public string upgrade;
    public string unlock;
    public string locked;
    public string levelToUnlock;
    public string reset;
    public string full;
    public string trees;
    public string speed;
    public string production;
    public string resetStage;
    public string modalUpgradeStageReset;
    public string stageUnlockMessage;
    public string level;
    public string groceryStore;
    public string levelUp;
    public string levelUpMessage;
    public string offlineTitle;
    public string offlineMessage;
    public string ladybugTitle;
    public string ladybugMessage;
    public string speedBonus;
    public string speedBonusMessage;
    public string[] tutorialBasic;
    public string notificationProdutionTitle;
    public string notificationProdutionMessage;
    public string notificationBackToPlay1Title;
    public string notificationBackToPlay1Message;
    public string notificationBackToPlay2Title;
    public string notificationBackToPlay2Message;
    public string quitTitle;
    public string quitMessage;
    public string yes;
    public string no;

    void Awake()
    {
        // If the asset is absent, Load returns null and reading text throws, leaving every field
        // as it was.
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Languages/english").text, this);
    }
}
