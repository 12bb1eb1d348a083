/*
 * Keeps a QA-chosen language index that NextLanguage cycles, and static accessors read the
 * language code and display name at that index from the instance registered in Awake, falling back
 * to an empty code and "System Default" when none exists.
 */
using UnityEngine;


public class QALocalisation : MonoBehaviour
{
    int currentLanguage;
    static QALocalisation Instance;
    /// <summary>
    /// Parallel to displayLanguageExtensions: each index pairs a code with its display name, with
    /// index 0 as the empty code.
    /// </summary>
    string[] languageExtensions = { "", "en", "pt-PT", "da", "fi", "fr", "de", "id", "it", "ko", "nb", "ru", "zh-Hans", "es", "sv", "th", "zh-Hant", "tr", "pt-BR", "ja", "ar", "nl" };
    string[] displayLanguageExtensions = { "System Default", "English", "Portuguese", "Danish", "Finnish", "French", "German", "Indonesian", "Italian", "Korean", "Norwegian", "Russian", "Chinese (simplified)", "Spanish", "Swedish", "Thai", "Chinese (traditional)", "Turkish", "Brazilian Portuguese", "Japanese", "Arabic", "Dutch" };
    void Awake()
    {
        Instance = this;
    }
    public void NextLanguage()
    {
        currentLanguage++;
        // Wraps from the last entry back to 0: with 22 entries, index 21 steps to 22 and resets.
        if (currentLanguage == languageExtensions.Length)
        {
            currentLanguage = 0;
        }
    }
    public static string CurrentLanguage()
    {
        if (Instance != null)
        {
            return Instance.languageExtensions[Instance.currentLanguage];
        }
        return "";
    }
    public static string CurrentDisplayLanguage()
    {
        if (Instance != null)
        {
            return Instance.displayLanguageExtensions[Instance.currentLanguage];
        }
        return "System Default";
    }
}
