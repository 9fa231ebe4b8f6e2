/*
 * Runs a level-selection screen from its sibling MenuInputBehavior's events. Up and down cycle
 * through the levels in levelListPrefab with wraparound and show each level's name, description,
 * size and hostility bars and a spawned preview model. Left or right switches a best-of setting
 * between 3 and 5 in PlayerPrefs, and select loads the scene named by the shown level.
 */
using UnityEngine;

[RequireComponent(typeof(MenuInputBehavior))]
public class LevelSelectorBehavior : MonoBehaviour 
{
	public LevelListContainer levelListPrefab;

	private MenuInputBehavior menuInput;

	private GUIBarBehavior barSize;
	private GUIBarBehavior barHostility;
	
	private TextMesh levelNameText;
	private TextMesh levelDescription;
	private TextMesh bestOf;
	private LevelData[] levelList;
	
	private GameObject current;

	private int index;

	// Use this for initialization
	void Start () 
	{
		// Clears any stored best-of choice, so the key stays absent until the player toggles it.
		PlayerPrefs.DeleteKey(ScoreController.KEY_BESTOF);

		menuInput = GetComponent<MenuInputBehavior>();
		menuInput.OnMenuMove += MenuMove;
		menuInput.OnMenuSelect += MenuSelect;
		
		levelNameText = transform.FindChild("!LevelName").GetComponent<TextMesh>();
		levelDescription = transform.FindChild("Description").GetComponent<TextMesh>();
		bestOf = transform.FindChild("BestOf").GetComponent<TextMesh>();
		
		barSize = transform.FindChild("LevelSizeBar").GetComponent<GUIBarBehavior>();
		barHostility = transform.FindChild("LevelHostilityBar").GetComponent<GUIBarBehavior>();

		levelList = levelListPrefab.levels;

		ShowLevel();
	}

	void MenuSelect(GameObject generator, string item, bool submenu)
	{
		// Loads the scene by the displayed name, so each levelName has to match a scene name.
		Application.LoadLevel(levelNameText.text);
	}

	void MenuMove(GameObject generator, MenuInputBehavior.MenuMovement direction)
	{
		switch(direction)
		{
			case MenuInputBehavior.MenuMovement.Up:
				index--;
				if(index < 0)
					index = levelList.Length-1;
				ShowLevel();
				break;
			
			case MenuInputBehavior.MenuMovement.Down:
				index++;
				if(index >= levelList.Length)
					index = 0;
				ShowLevel();
				break;
			
			case MenuInputBehavior.MenuMovement.Left:
				ToggleBestOf();
				break;

			case MenuInputBehavior.MenuMovement.Right:
				ToggleBestOf();
				break;
		}
	}

	void ToggleBestOf()
	{
		var num = 5;
		// Picks 3 if the label ends in "5" and otherwise 5, then replaces that last character:
		// "Best of 5" becomes "Best of 3".
		if(bestOf.text.EndsWith("5"))
			num = 3;

		PlayerPrefs.SetInt(ScoreController.KEY_BESTOF, num);
		bestOf.text = bestOf.text.Substring(0, bestOf.text.Length-1) + num.ToString();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void ShowLevel()
	{
		// Only one preview exists at a time; the old one is destroyed before the next is spawned.
		if(current != null)
			Destroy(current);
		
		var dat = levelList[index];
		
		levelNameText.text = dat.levelName;
		levelDescription.text = dat.description;
		barSize.SetValue(dat.size);
		barHostility.SetValue(dat.hostility);
		
		var g = Instantiate(dat.levelPrefab) as GameObject;

		var v = transform.FindChild("SelectorSpot").position;
		g.transform.position = v;

		g.transform.parent = gameObject.transform;
		g.layer = gameObject.layer;
		foreach(Transform t in g.transform) 
			t.gameObject.layer = gameObject.layer;
		
		current = g;
	}
}
