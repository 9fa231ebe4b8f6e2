/* What a menu hides while the submenu of one of its items is open */
public enum SubmenuItemHiding
{
	None,
	All,
	Items
}
