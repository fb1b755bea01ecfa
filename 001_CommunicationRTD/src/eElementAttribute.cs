/// <summary>
/// A unit's element as the unit master's attribute holds it, in the order of its values (0 none,
/// then fire, water, wind and light); the book colours its class label by it.
/// </summary>
public enum eElementAttribute
{
	NON = 0,
	FIRE,
	WATER,
	WIND,
	HIKARI,
}
