/*
 * Writes a localized string into a TextMesh on the same object, using the same table lookup as the
 * UI Text version. Awake caches the component and Start assigns the text once, so later language
 * or table changes are not reflected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Xml.Serialization;
using Dordevel;

namespace Dordevel
{
    public class LocalizedTextMesh : MonoBehaviour
    {
        private TextMesh text;
		public string sringId;

		public static bool isRussian
		{
			get
			{
				return Application.systemLanguage == SystemLanguage.Russian;
			}
		}

		public static string LocalString(string id)
		{
			if(id != null)
			{
				if(GameController.instance.gameStatic.strings.ContainsKey(id))
				{
					// Every system language other than Russian falls back to the English entry.
					if(Application.systemLanguage == SystemLanguage.Russian)
					{
						return GameController.instance.gameStatic.strings[id].string_ru;
					}
					else
					{
						return GameController.instance.gameStatic.strings[id].string_en;
					}
				}
			}

			// Missing or null ids produce visible "No ..." text.
			return "No " + id;
		}

		private void SetLocalizedText()
		{
			text.text = LocalString(sringId);
		}

        public void Awake()
        {
            text = GetComponent<TextMesh>();
        }

        public void Start()
        {
			SetLocalizedText();
        }
    }
}
