using UnityEngine;

public class GUIModifierLayoutBehavior : MonoBehaviour
{
	Transform[] slots;
	ModifierApplier[] activeObjects;
	
	public int maxSlots = 10;
	public float padding = 1.0f;
	
	void InitSlots()
	{
		slots = new Transform[maxSlots];
		activeObjects = new ModifierApplier[maxSlots];
		
		for(int i=0; i<maxSlots; i++)
		{
			var obj = new GameObject();
			obj.layer = LayerMask.NameToLayer("GUI");
			obj.transform.parent = transform;
			// Slots sit in a row along local x, padding apart.
			obj.transform.localPosition = new Vector3(padding *i, 0,0);
			slots[i] = obj.transform;
		}
	}
	
	// When running out of slots, re-use slot 0;
	public Transform GetSlot(ModifierApplier target)
	{
		var slot = 0;
		for(; slot<maxSlots; slot++)
		{
			// A slot is free if it is empty or its applier's timeline has reached 0 or below.
			if(activeObjects[slot] == null || activeObjects[slot].timeline <= 0f)
			{
				break;
			}
		}
		
		// When every slot is busy, slot 0 is handed out and its previous applier is no longer
		// tracked.
		if(slot == maxSlots)
			slot = 0;
		
		var t = slots[slot];
		
		activeObjects[slot] = target;
		
		return t;
	}
	
	// Use this for initialization
	void Awake () 
	{
		InitSlots();
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
