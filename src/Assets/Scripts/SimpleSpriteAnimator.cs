/*
 * Switches a SpriteRenderer between sprites picked by state name from an inspector-filled list.
 * SetAnimationState looks up the name, then assigns the sprite only when it differs from the
 * current selection.
 */
using UnityEngine;

[System.Serializable]
public class SimpleSpriteAnimationState
{
    public string stateName;
    public Sprite sprite;
}

[RequireComponent(typeof(SpriteRenderer))]
public class SimpleSpriteAnimator : MonoBehaviour
{

    public SimpleSpriteAnimationState[] sprites;

    SpriteRenderer spr;

    /* Selected sprite, if any */
    int stateIdx = -1;

    // Use this for initialization
    void Start()
    {
        spr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    int StateNameToIdx(string stateName)
    {
        int ret = -1;
        // Scans the whole list, so with duplicate names the last match wins, and -1 means there
        // was no match.
        for (int i = 0; i < sprites.Length; ++i)
        {
            if (sprites[i].stateName == stateName)
            {
                ret = i;
            }
        }

        return ret;
    }

    public bool SetAnimationState(string state)
    {
        int idx = StateNameToIdx(state);
        if (idx == -1)
        {
            Debug.Log("Invalid animation state " + state);
            return false;
        }

        // Repeated calls with the current state skip reassigning the sprite.
        if (stateIdx == idx)
        {
            return true;
        }

        stateIdx = idx;
        spr.sprite = sprites[stateIdx].sprite;

        return true;
    }
}
