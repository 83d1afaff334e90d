using UnityEngine;

/// <summary>
/// This script should be attached next to any UIPopupList that has been tagged for localization.
/// The list is filled with the names of the languages known to the localization class.
/// Additionally, your localization class should be initialized before this script so it catches the correct message.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		if (Localization.instance != null)
		{
			if (Localization.instance.languages != null && Localization.instance.languages.Length > 0)
			{
				// The list is replaced only when languages exist. Otherwise the inspector items
				// stay.
				mList.items.Clear();

				for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
				{
					TextAsset asset = Localization.instance.languages[i];
					// Null assets are skipped, so list positions may not match the languages
					// array.
					if (asset != null) mList.items.Add(asset.name);
				}

				mList.value = Localization.instance.currentLanguage;
			}
		}

		// Added after value is set, so the initial selection is not written back.
		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange ()
	{
		if (Localization.instance != null)
			Localization.instance.currentLanguage = UIPopupList.current.value;
	}
}
