/*
 * Turns raw axis and button input into menu navigation events for one player. On each frame Update
 * either watches for the back input while a spawned submenu is open, or reads the vertical and
 * horizontal axes and the select button. Two InputTimer countdowns, ticked in real time, limit
 * moves and selects to one per inputTime. With autoCreateFromChildren the menu builds its item
 * list from child TextMeshes, highlights the current item and can spawn submenu prefabs. Listeners
 * get OnMenuMove, OnMenuSelect and OnMenuReturn.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// A countdown that blocks input while positive; Tick lowers it by the elapsed time and clamps it
/// at zero, so Activate(0.25f) blocks for a quarter second.
/// </summary>
public struct InputTimer
{
	public float counter;
	
	public bool isBlocked()
	{
		return counter > 0f;
	}
	
	public void Activate(float t)
	{
		counter = t;
	}
	
	public void Tick(float delta)
	{
		if(counter > 0f)
		{
			counter -= delta;
			
			if(counter <= 0f)
				counter = 0f;
		}
	}
}

public struct MenuInputItem
{
	public TextMesh textMesh;
	public MenuItemBehavior item;

	public MenuInputItem(TextMesh tm, MenuItemBehavior i)
	{
		textMesh = tm;
		item = i;
	}
}

public class MenuInputBehavior : MonoBehaviour 
{
	public static readonly float inputTime = 0.25f;
	public static readonly float deadband = 0.3f;
	
	public bool autoCreateFromChildren;

	public string disableWhenTagActive;

	public string verticalInput = "Vertical";
	public string horizontalInput = "Horizontal";
	public string backInput = "Back";
	public string selectInput = "FirePrimary";
	public int playerNumber = 1;

	public bool disableAutoSelectSound = false;
	public bool disableSelect = false;
	public bool disableMove = false;

	float lastTime;

	InputTimer moveInput;
	InputTimer selectedInput;
	
	int index;

	[HideInInspector]
	public MenuInputItem[] menuItems;
	
	GameObject submenuItem;

	[HideInInspector]
	public MenuInputBehavior parent;
	
	public delegate void MenuSelect(GameObject generator, string item, bool submenu);
	public event MenuSelect OnMenuSelect;
	
	public delegate void MenuMove(GameObject generator, MenuMovement direction);
	public event MenuMove OnMenuMove;

	public delegate void MenuReturn(GameObject generator);
	public event MenuReturn OnMenuReturn;

	public enum MenuMovement
	{
		None,
		Up,
		Down,
		Left,
		Right
	}

	// Use this for initialization
	void Start () 
	{
		InputManager.ResetInputAxes();

		lastTime = Time.realtimeSinceStartup;

		if(autoCreateFromChildren)
		{
			GetMenuItems();
			ItemOn();
		}
		
		// Both inputs start blocked, so input in the first inputTime seconds is ignored.
		selectedInput.Activate(inputTime);
		moveInput.Activate(inputTime);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// CheckSubmenu returns true while a submenu is open and select is unblocked, which skips
		// navigation for that frame; the timers are ticked either way.
		if(!CheckSubmenu())
		{
			CheckAxis();
			
			CheckSelect();
		}
		
		UpdateTick();
	}

	void GetMenuItems()
	{
		// Items are the children whose name has '-' as its third character, sorted by name, which
		// sets their top-to-bottom order; children without a TextMesh are dropped and the array is
		// trimmed to the ones kept.
		var tr = transform.Cast<Transform>().Where(t => t.name[2] == '-').OrderBy(t => t.name).ToArray();

		menuItems = new MenuInputItem[tr.Length];

		var i = 0;

		foreach(var t in tr)
		{
			var tm = t.GetComponent<TextMesh>();
			if(tm != null)
			{
				menuItems[i++] = new MenuInputItem(tm, t.GetComponent<MenuItemBehavior>());
			}
		}

		System.Array.Resize(ref menuItems, i);
	}

	public void Show(bool enable)
	{
		Debug.Log("Menu " + name + " show = " + enable);

		foreach(Transform child in transform)
		{
			if(child.renderer != null) 
			{	
				child.renderer.enabled = enable;
			}
		}
	}

	public void ShowMenuItems(bool enable)
	{
		Debug.Log("Menu " + name + " show items = " + enable);

		foreach(var mi in menuItems)
		{
			var tm = mi.textMesh;

			if(tm.renderer != null) 
			{	
				tm.renderer.enabled = enable;
			}
		}
	}
	
	void ItemOn()
	{
		var item = menuItems[index];
		// The highlight wraps the text in "> " and " <", and ItemOff strips exactly two characters
		// from each end, so the two calls must stay paired on the same index.
		item.textMesh.text = "> " + item.textMesh.text + " <";
		item.textMesh.color = Color.white;
	}
	
	void ItemOff()
	{
		var item = menuItems[index];
		item.textMesh.text = item.textMesh.text.Substring(2, item.textMesh.text.Length-4);
		item.textMesh.color = Color.grey;
	}
	
	bool MenuStep(int step)
	{
		var idx = FindNextValidItem(step);

		if(idx != -1)
		{
			ItemOff();
			index = idx;
			ItemOn();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Walks from the current index in direction dir, skipping items whose MenuItemBehavior is
	/// disabled (items without one count as valid). It returns -1 at either end, so navigation does
	/// not wrap.
	/// </summary>
	int FindNextValidItem(int dir)
	{
		var idx = index;
		idx += dir;
		
		while(idx > -1 && idx < menuItems.Length)
		{
			if(menuItems[idx].item == null || !menuItems[idx].item.disabled)
				return idx;

			idx += dir;
		}

		return -1;
	}

	void CheckMenuItemHiding(bool enable)
	{
		switch(menuItems[index].item.hideWhenOpening)
		{
			case SubmenuItemHiding.All:
				Show(enable);
				break;
			
			case SubmenuItemHiding.Items:
				ShowMenuItems(enable);
				break;
		}
	}

	public void CloseSubmenu()
	{
		if(submenuItem == null)
			return;
			
		Debug.Log("Return from submenu");
		
		Destroy(submenuItem);
		submenuItem = null;
		
		disableMove = false;
		disableSelect = false;
		CheckMenuItemHiding(true);
		
		selectedInput.Activate(inputTime);

		FireOnMenuReturn();
	}
	
	/// <summary>
	/// While select is still blocked this returns false and lets CheckAxis and CheckSelect run, but
	/// the disableMove and disableSelect flags set when the submenu opened make them return at
	/// once.
	/// </summary>
	bool CheckSubmenu()
	{
		if(submenuItem == null || selectedInput.isBlocked())
			return false;
		
		var input = false;
		
		if(menuItems[index].item != null && menuItems[index].item.returnOnAnyKey)
		{
			input = InputManager.anyKey;
		}
		else
		{
			input = InputManager.GetButton(backInput, playerNumber);
		}
		
		if(input)
		{
			CloseSubmenu();
		}
		
		return true;
	}

	void CheckAxis()
	{
		if(moveInput.isBlocked() || disableMove)
			return;
		
		MenuMovement dir = MenuMovement.None;
		var v = InputManager.GetAxisRaw(verticalInput, playerNumber);
		var h = InputManager.GetAxisRaw(horizontalInput, playerNumber);
		// Vertical input takes priority over horizontal. Positive vertical means Up, which moves
		// to the previous item; on an auto-built menu a step past either end cancels the move, so
		// no sound or event follows.
		if(v > deadband)
		{
			dir = MenuMovement.Up;
			
			if(autoCreateFromChildren)
			{
				if(!MenuStep(-1))
					dir = MenuMovement.None;
			}
		}
		else if(v < -deadband)
		{
			dir = MenuMovement.Down;
			
			if(autoCreateFromChildren)
			{
				if(!MenuStep(1))
					dir = MenuMovement.None;
			}
		}
		else if(h > deadband)
		{
			dir = MenuMovement.Right;
		}
		else if(h < -deadband)
		{
			dir = MenuMovement.Left;
		}
		
		if(dir != MenuMovement.None)
		{
			PlaySound();
			
			// Holding the stick repeats the move every inputTime seconds.
			moveInput.Activate(inputTime);
			
			Debug.Log("Menu Move " + dir);
			
			FireOnMenuMove(dir);
		}
	}

	void FireOnMenuMove(MenuMovement move)
	{
		if(OnMenuMove != null) 
			OnMenuMove(gameObject, move);
	}
	
	bool CheckItemForSubmenu()
	{
		if(!autoCreateFromChildren)
			return false;
		
		var menuItem = menuItems[index];
		
		if(menuItem.item != null && menuItem.item.spawnPrefab != null)
		{
			Debug.Log("Show submenu");
			
			submenuItem = Instantiate(menuItem.item.spawnPrefab) as GameObject;
			// The submenu becomes a sibling of this menu, placed at its parent's origin offset by
			// zOffset, and learns which menu opened it.
			submenuItem.transform.parent = transform.parent;
			submenuItem.transform.localPosition = new Vector3(0f, 0f, menuItem.item.zOffset);
			
			var submnu = submenuItem.GetComponent<MenuInputBehavior>();
			
			if(submnu != null)
			{
				submnu.parent = GetComponent<MenuInputBehavior>();
			}
			
			disableMove = true;
			disableSelect = true;
			CheckMenuItemHiding(false);
			
			return true;
		}

		return false;
	}

	void FireOnMenuReturn()
	{
		if(OnMenuReturn != null) 
			OnMenuReturn(gameObject);
	}

	void CheckSelect()
	{
		if(selectedInput.isBlocked() || disableSelect) 
			return;
		
		if(!string.IsNullOrEmpty(disableWhenTagActive))
		{
			var objs = GameObject.FindGameObjectsWithTag(disableWhenTagActive);

			// Select is ignored if any tagged object lacks a !ShipName child or has that child
			// visible; it goes ahead only when no tagged objects exist or every tagged object's
			// !ShipName renderer is disabled.
			foreach(var o in objs)
			{
				var t = o.transform.FindChild("!ShipName");
				if(t != null && t.renderer.enabled)
				{
					return;
				}
				else
				if(t == null)
				{
					return;
				}
			}
		}
		
		// Acts on button release. The timer is set before and again after the handlers run, so the
		// block counts from the end of the select.
		if(InputManager.GetButtonUp(selectInput, playerNumber)) 
		{
			if(!disableAutoSelectSound)
				PlaySound();
			
			selectedInput.Activate(inputTime);
			
			var submenu = CheckItemForSubmenu();
			
			Debug.Log("Menu Select");

			FireOnMenuSelect(submenu);
			
			selectedInput.Activate(inputTime);
		}
	}

	void FireOnMenuSelect(bool submenu)
	{
		if(OnMenuSelect != null) 
		{
			string item = null;

			if(autoCreateFromChildren)
			{
				// The reported item is the child's name from its fifth character on; menus that
				// are not auto-built report null.
				item = menuItems[index].textMesh.name.Substring(4);
			}

			OnMenuSelect(gameObject, item, submenu);
		}
	}

	public void PlaySound()
	{
		if(audio != null) 
		{
			audio.Play();
		}
	}

	float UpdateTick()
	{
		// Uses real time, which Time.timeScale does not affect, so the timers keep counting while
		// the game is paused by a zero time scale.
		var delta = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		moveInput.Tick(delta);
		selectedInput.Tick(delta);
		
		return delta;
	}
}
