/*
 * Keeps a stack of timed modifiers for each component name and field name. Each frame it rebuilds
 * the field from the value captured at its first modification: multiply entries multiply and the
 * others add, in stack order. Each entry counts down by frame time and is dropped at zero; an
 * empty stack writes the captured value back and is removed. The prefab overload also adds an
 * optional named behaviour and spawns a copy whose slot comes from modifierLayout. activeModifiers
 * is created in Start, so ApplyModifier needs Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModifierReceiver : MonoBehaviour {

    public GUIModifierLayoutBehavior modifierLayout;
    Dictionary<string, ComponentModifierRuntime> activeModifiers;

    public void ApplyModifiers(ComponentModifier[] modifiers)
    {
        foreach ( ComponentModifier modifier in modifiers )
        {
            ApplyModifier(modifier);
        }
    }

    public bool ApplyModifier(GameObject prefab)
    {
        ModifierApplier applier = prefab.GetComponent<ModifierApplier>();
        // Nothing is spawned or added when the stack refuses the modifier.
        bool valid = ApplyModifier(applier.modifier);

        if (! valid) { return false; }

        if ( ! string.IsNullOrEmpty(applier.modifierBehavior))
        {
            CustomModifierBehavior mb = gameObject.AddComponent(applier.modifierBehavior) as CustomModifierBehavior;
            mb.duration = applier.modifier.duration;
            mb.StartEffect();

        }

        GameObject particleObject = Instantiate(prefab) as GameObject;
        ModifierApplier mapp = particleObject.GetComponent<ModifierApplier>();
        // Setting the owner lets ClearModifiers find and destroy this copy.
        mapp.owner = gameObject;
        mapp.finalTarget = modifierLayout.GetSlot(mapp);

        Debug.Log("Apply modifier " + particleObject.name + " to " + name);

        return true;
    }

    public bool ApplyModifier(ComponentModifier modifier)
    {
        ComponentModifierRuntime component;
        if ( ! activeModifiers.TryGetValue(modifier.component, out component) )
        {
            //no such component found -> create one
            component = new ComponentModifierRuntime();
            component.component = GetComponent(modifier.component);
            if (component.component != null) { component.type = component.component.GetType(); }
            component.attributes = new Dictionary<string, ComponentModifierAttributeRuntime>();
            activeModifiers.Add(modifier.component, component);

        }

        ComponentModifierAttributeRuntime attribute;
        if (! component.attributes.TryGetValue(modifier.fieldName, out attribute) )
        {
            //no such attribute->create one
            attribute = new ComponentModifierAttributeRuntime();
            // The field is found by reflection and the component by name; either can be null, and
            // the later steps check the field.
            if (component.type != null) { attribute.field = component.type.GetField(modifier.fieldName); }
            if (attribute.field != null)
            {
                // Captured once, when the field is first modified; the cast needs a float field.
                // Updates overwrite the field from this value while its stack is active.
                attribute.origValue = (float)attribute.field.GetValue(component.component);
            }
            
            attribute.attributeStack = new List<ComponentModifierAttribute>();
            component.attributes.Add(modifier.fieldName, attribute);
        }

        //don't stack same amounts
        int sameStackCount = 0;
        ComponentModifierAttribute oldestSame = null;
        foreach ( ComponentModifierAttribute attr in attribute.attributeStack )
        {
            if (attr.effectName == modifier.effectName)
            {
                sameStackCount++;
                if (oldestSame != null) { oldestSame = attr; }
            }
        }

        // Accepts while fewer entries share this effectName than maxEffectStack allows; e.g. limit
        // 2 with two present returns false.
        if (sameStackCount < modifier.maxEffectStack)
        {
            ComponentModifierAttribute stackObject = CreateStackItemFromModifier(modifier);
            attribute.attributeStack.Add(stackObject);
            return true;
        }

        return false;
    }

    public void ClearModifiers()
    {
        // Drops every stack without writing original values back, then destroys spawned copies
        // owned by this object.
        activeModifiers.Clear();           
        GameObject[] particleObjects = GameObject.FindGameObjectsWithTag("Modifier");
        foreach (GameObject go in particleObjects)
        {
            if (go.GetComponent<ModifierApplier>().owner == gameObject) { Destroy(go); }
        }
    }

    ComponentModifierAttribute CreateStackItemFromModifier(ComponentModifier modifier)
    {
        return new ComponentModifierAttribute
        {
            duration = modifier.duration,
            effectName = modifier.effectName,
            type = modifier.fieldType,
            value = modifier.fieldValue
        };
    }

    void ExecuteModifiers()
    {
        if (activeModifiers == null) { return; }

        //for each component
        foreach ( KeyValuePair<string, ComponentModifierRuntime> kvpComponent in activeModifiers)
        {
            List<string> removeThese = null;
            //for each attribute
            foreach (KeyValuePair<string, ComponentModifierAttributeRuntime> kvp in kvpComponent.Value.attributes)
            {
                // A missing field computes from 0, but its value is never written.
                var origValue = 0f;
                if (kvp.Value.field != null) { //fields sometimes aren't found, prevents error
                    origValue = kvp.Value.origValue;
                }

                float value = origValue;

                //for each modifier in that attribute's stack
                foreach (ComponentModifierAttribute attribute in kvp.Value.attributeStack)
                {
                    if (attribute.type == ModifierType.Multiply)
                    {
                        // Order matters: from 10, [Multiply 2, Add 3] gives 23 and [Add 3,
                        // Multiply 2] gives 26.
                        value *= attribute.value;
                    }
                    else
                    {
                        value += attribute.value;
                    }

                    attribute.duration -= Time.deltaTime;
                    // Clamped to exactly 0 so the RemoveAll below matches it.
                    if (attribute.duration < 0f) { attribute.duration = 0f; }
                }

                //apply stack to attribute
                if (kvp.Value.field != null) { //fields sometimes aren't found, prevents error
                    kvp.Value.field.SetValue(kvpComponent.Value.component, value);
                }

                //kill all expired ones
                kvp.Value.attributeStack.RemoveAll(s => s.duration == 0f);

                //if no attributes are left...
                if (kvp.Value.attributeStack.Count == 0)
                {
                    //...restore the original value...
                    if (kvp.Value.field != null) { //fields sometimes aren't found, prevents error
                        kvp.Value.field.SetValue(kvpComponent.Value.component, origValue);
                    }

                    //...and remove the attribute
                    if (removeThese == null) { removeThese = new List<string>(); }
                    // Deferred until the loop ends because the dictionary cannot change while it
                    // is enumerated; the component entry itself stays.
                    removeThese.Add(kvp.Key);
                }            
            }
           
            if (removeThese != null)
            {   
                foreach (string remove in removeThese)
                {
                    kvpComponent.Value.attributes.Remove(remove);
                }
            }
        }
    }

    void Start()
    {
        activeModifiers = new Dictionary<string, ComponentModifierRuntime>();
    }

    void Update()
    {
        ExecuteModifiers();
    }
}
