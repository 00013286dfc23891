// Plain stand-in of I2 Localization's Localize and LocalizationParamsManager components for running the game without Unity.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>Writes its term's translation, parameters applied, into the TMP_Text on its object.</summary>
    public class Localize : MonoBehaviour
    {
        public string mTerm = "";

        public string Term
        {
            get => mTerm;
            set => SetTerm(value);
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public void OnLocalize(bool Force = false)
        {
            TMP_Text target = GetComponent<TMP_Text>();
            string translation = LocalizationManager.GetTranslation(mTerm, applyParameters: true, localParametersRoot: gameObject);
            if (target && translation != null) target.text = translation;
        }

        private void OnEnable() => OnLocalize();
    }

    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name, Value;
        }

        public List<ParamValue> _Params = new List<ParamValue>();
        public bool _IsGlobalManager;

        public string GetParameterValue(string ParamName) => _Params.Find(param => param.Name == ParamName).Value;
    }
}
