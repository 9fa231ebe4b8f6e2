/* Which fire input a hardpoint answers to */
public enum HardpointType
{
    Primary,
    Secondary
}
