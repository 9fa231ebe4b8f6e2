/*
 * Data types for modifiers on component fields. ComponentModifier is the serializable definition,
 * and the runtime classes pair a component and its Type with per-field FieldInfo, original value
 * and a stack of active attributes.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

 [Serializable]
public class ComponentModifier
{
    public string effectName;
    public string component;
    public float duration;
    public string fieldName;
    public ModifierType fieldType;
    public float fieldValue;
    public int maxEffectStack = 1;
}

public class ComponentModifierRuntime
{
    public UnityEngine.Component component;
    public Type type;
    public Dictionary<string, ComponentModifierAttributeRuntime> attributes;
}

public class ComponentModifierAttributeRuntime
{
    public float origValue;
    public FieldInfo field;
    public List<ComponentModifierAttribute> attributeStack;
}

public class ComponentModifierAttribute
{
    public string name;
    public string effectName;
    public ModifierType type;
    public float value;
    public float duration;
}
