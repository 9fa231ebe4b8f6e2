/*
 * Settings submenu that toggles music and sound effects from menu selections and rewrites each
 * item's label to read On or Off. Music shows Off when no Jukebox-tagged object exists.
 */
using UnityEngine;

[RequireComponent(typeof(MenuInputBehavior))]
public class SettingsMenuBehavior : MonoBehaviour
{
	private MenuInputBehavior menuInput;
	private JukeboxBehavior bgm;
	
	private TextMesh bgmText;
	private TextMesh sfxText;
	
	// Use this for initialization
	private void Start () {
		bgmText = transform.FindChild("1 - Music").GetComponent<TextMesh>();
		sfxText = transform.FindChild("2 - Sfx").GetComponent<TextMesh>();
		
		GameObject jukebox = GameObject.FindGameObjectWithTag("Jukebox");
		
		if (jukebox != null)
		{
			bgm = jukebox.GetComponent<JukeboxBehavior>();
		}
		
		menuInput = GetComponent<MenuInputBehavior>();
		menuInput.OnMenuSelect += MenuSelect;
		
		UpdateItems();
	}
	
	private void OnOffItem(TextMesh txt, bool on)
	{
		// The label must contain ": " followed by On or Off. For a label "Music: Off", start
		// becomes 7 and the text there is "Of", so len 3 replaces the whole "Off".
		int start = txt.text.IndexOf(": ");
		
		start += 2;
		int len = 2;
		
		if (txt.text.Substring(start, 2) != "On")
			len = 3;
		
		txt.text = txt.text.Substring(0, start) + (on ? "On" : "Off") + txt.text.Substring(start + len);
	}
	
	private void UpdateItems()
	{
		OnOffItem(bgmText, bgm != null && bgm.isBgmEnabled());
		OnOffItem(sfxText, JukeboxBehavior.isSfxEnabled());
	}
	
	private void MenuSelect(GameObject generator, string item, bool submenu)
	{
		switch (item)
		{
			case "Music":
				if (bgm != null)
					bgm.ToggleMusic();
				UpdateItems();
				break;
			case "Sfx":
				JukeboxBehavior.ToggleSfx();
				UpdateItems();
				break;
			case "Return":
				// Return closes this menu only when a parent menu opened it.
				if (menuInput.parent != null)
				{
					menuInput.PlaySound();
					menuInput.parent.CloseSubmenu();
				}
				break;
		}
	}

	// Update is called once per frame
	private void Update () {
	}
}
