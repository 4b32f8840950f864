using System;

/// <summary>
/// A kind of gem: its colour and its level (1 to RingShopModel.maxGemLevel). Gems are counted by
/// kind, so two gems of the same colour and level are equal; as a struct with its own equality it
/// keys the gem dictionaries without making garbage, and an unset slot is a blank gem, not null.
/// </summary>
public struct Gem : IEquatable<Gem>
{
	public readonly int level;
	public readonly GemColor color;
	
	public Gem(int level, GemColor color)
	{
		this.level = level;
		this.color = color;
	}
	
	public bool Equals(Gem other)
	{
		return level == other.level && color == other.color;
	}
	
	public override bool Equals(object obj)
	{
		return obj is Gem && Equals((Gem)obj);
	}
	
	public override int GetHashCode()
	{
		return (int)color * 16 + level;
	}
	
	public override string ToString()
	{
		return color.ToString() + " gem Lv" + level;
	}
}
