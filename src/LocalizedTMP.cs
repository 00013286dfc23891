/*
 * Pairs a TMP text with a localization key, looks up translations through I2's LocalizationManager
 * and writes them to the text. The key is localizationPath plus a suffix picked from
 * GenderAndNumber, and a missing translation becomes an empty string.
 */
using System;
using I2.Loc;
using TMPro;

[Serializable]
public class LocalizedTMP
{
    public TMP_Text text;
    public string localizationPath;

    public void UpdateText(GenderAndNumber gender_and_number = GenderAndNumber.None)
    {
        text.text = LocalizationManager.GetTranslation(localizationPath + GetSuffixesFromGenderAndNumber(gender_and_number)) ?? "";
    }

    /// <summary>
    /// The translation acts as the format string and arg fills its placeholder; a translation "{0}
    /// left" with arg "3" shows "3 left".
    /// </summary>
    public void UpdateText(string arg, GenderAndNumber gender_and_number = GenderAndNumber.None)
    {
        text.text = string.Format(LocalizationManager.GetTranslation(localizationPath + GetSuffixesFromGenderAndNumber(gender_and_number)) ?? "", arg);
    }

    /// <summary>
    /// Here the caller's format wraps the translation, which fills its {0}.
    /// </summary>
    public void UpdateTextWithFormat(string format, GenderAndNumber gender_and_number = GenderAndNumber.None)
    {
        text.text = string.Format(format, LocalizationManager.GetTranslation(localizationPath + GetSuffixesFromGenderAndNumber(gender_and_number)) ?? "");
    }

    public string GetTranslation(GenderAndNumber gender_and_number = GenderAndNumber.None)
    {
        return LocalizationManager.GetTranslation(localizationPath + GetSuffixesFromGenderAndNumber(gender_and_number)) ?? "";
    }

    /// <summary>
    /// Maps a variant to its key suffix; for example localizationPath "Menu/Title" with
    /// FemininePlural looks up "Menu/Title_Feminine_Plural". Any value outside the listed cases
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetSuffixesFromGenderAndNumber(GenderAndNumber gender_and_number)
    {
        switch (gender_and_number)
        {
            case GenderAndNumber.None:
                return "";
            case GenderAndNumber.Masculine:
                return "_Masculine";
            case GenderAndNumber.MasculineSingular:
                return "_Masculine_Singular";
            case GenderAndNumber.MasculinePlural:
                return "_Masculine_Plural";
            case GenderAndNumber.Feminine:
                return "_Feminine";
            case GenderAndNumber.FeminineSingular:
                return "_Feminine_Singular";
            case GenderAndNumber.FemininePlural:
                return "_Feminine_Plural";
            case GenderAndNumber.Singular:
                return "_Singular";
            case GenderAndNumber.Plural:
                return "_Plural";
            default:
                throw new ArgumentOutOfRangeException(nameof(gender_and_number), gender_and_number, null);
        }
    }
}
