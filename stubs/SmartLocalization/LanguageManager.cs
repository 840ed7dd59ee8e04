// Stands in for SmartLocalization here: language files (KEY=Text a line) loaded through Resources,
// and a Text that shows its key in the current language.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager instance;
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get { return instance ?? (instance = new LanguageManager()); }
        }

        public string CurrentLanguage { get; private set; }

        public void ChangeLanguage(string languageCode)
        {
            var file = Resources.Load<TextAsset>("Localization/Language." + languageCode);
            if (file == null)
            {
                Debug.Log("SmartLocalization: no language " + languageCode + ", keeping " + CurrentLanguage);
                return;
            }
            texts.Clear();
            foreach (var line in file.text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0) texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            CurrentLanguage = languageCode;
        }

        public string GetTextValue(string key)
        {
            return texts.TryGetValue(key, out var text) ? text : null;
        }
    }
}

namespace SmartLocalization.Editor
{
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey;
        public Text textObject;
        private string shownLanguage;
        private string shownKey;

        private void Start()
        {
            Show();
        }

        private void Update()
        {
            if (shownLanguage != LanguageManager.Instance.CurrentLanguage || shownKey != localizedKey) Show();
        }

        private void Show()
        {
            shownLanguage = LanguageManager.Instance.CurrentLanguage;
            shownKey = localizedKey;
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
