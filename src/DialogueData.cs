/*
 * Serializable dialogue records. Each line keeps localization terms and asks I2 Localization for
 * the speaker name and text on every read. A dialogue groups its lines under one key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class DialogueLineData
{
    public string term;
    public string speakerTerm;

    public string speaker => I2.Loc.LocalizationManager.GetTranslation(speakerTerm);
    public string text => I2.Loc.LocalizationManager.GetTranslation(term);

    public string expression = "";
}

[Serializable]
public class DialogueData
{
    public string key;

    public bool IsValid()
    {
        // Only an empty key makes the dialogue invalid; a null key still passes this check.
        return key != "";
    }

    public HashSet<string> speakers = new HashSet<string>();

    public List<DialogueLineData> lines = new List<DialogueLineData>();
}
