/* How a modifier's value is applied to its field */
public enum ModifierType
{
    Multiply,
    Add
}
