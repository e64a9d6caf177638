/*
 * Fills a UI Text component once at startup from the shared string table on GameController, taking
 * the Russian entry when the system language is Russian and the English entry otherwise. Awake
 * caches the Text and Start writes it, so the table must be loaded before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Xml.Serialization;
using Dordevel;

namespace Dordevel
{
    public class LocalizedText : MonoBehaviour
    {
        private Text text;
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

			// An id that is null or absent from the table shows as "No " plus the id, so a missing
			// "title" displays "No title".
			return "No " + id;
		}

		private void SetLocalizedText()
		{
			// This id is answered here and never looked up in the table.
			if(sringId == "restore")
			{
				text.text = isRussian ? "ВОССТАНОВИТЬ ПОКУПКИ" : "RESTORE PURCHASES";
			}
			else
			{
				text.text = LocalString(sringId);
			}
		}

        public void Awake()
        {
            text = GetComponent<Text>();
        }

        public void Start()
        {
			SetLocalizedText();
        }
    }
}
