/*
 * Consumable shop items whose counts are kept in PlayerPrefs under each item's Id. An Item reads
 * the stored count when it is constructed and falls back to its start quantity if the key is
 * absent. Add and Use re-read the count, change it and save it at once. ItemsManager builds the
 * fixed set of items once and hands them out by ItemType.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item 
{
	public Item(string id, ItemType itemType, string name, IList<float> prices, IList<int> quantities, int startQuantity)
	{
		Id = id;
		ItemType = itemType;
		Name = name;
		Prices = prices;
		Quantities = quantities;
		StartQuantity = startQuantity;
		Quantity = PlayerPrefs.GetInt(Id, StartQuantity);
	}
	
	public string Id { get; private set; }
	public ItemType ItemType { get; private set; }
	public string Name { get; private set; }
	
	public IList<int> PriceByPoints { get; private set; }
	public int Quantity { get; private set; }
	public IList<float> Prices { get; private set; }
	public IList<int> Quantities { get; private set; }
	
	private int StartQuantity { get; set; }

	public void Add(int quantity)
	{
		// Re-reading first means a change written by another Item with the same Id is not
		// overwritten with a stale count.
		Quantity = PlayerPrefs.GetInt(Id, StartQuantity);
		Quantity = Quantity + quantity;
		PlayerPrefs.SetInt(Id, Quantity);
		PlayerPrefs.Save();
	}
	
	public bool Use(int quantity)
	{
		Quantity = PlayerPrefs.GetInt(Id, StartQuantity);
		// When stock is short, Use returns false and leaves the stored count untouched; for
		// example, Use(3) with 2 left.
		if (Quantity < quantity)
		{
			return false;
		}
		Quantity = Quantity - quantity;
		PlayerPrefs.SetInt(Id, Quantity);
		PlayerPrefs.Save();
		return true;
	}
}

public class ItemsManager
{
	private IDictionary<ItemType, Item> Items { get; set; }
	
	public ItemsManager()
	{
		RegisterItems();
	}
	
	private void RegisterItems()
	{
		Items = new Dictionary<ItemType, Item>();
		int startQuantity = 500;

		// Prices and quantities are listed in matching order, so Nut offers 800 for 4.99.
		// GoldenNut has no offers and starts at 0.
		Items[ItemType.GoldenNut] = new Item(
			Constants.VirtualItemId(ItemType.GoldenNut),
			ItemType.GoldenNut,
			Strings.Get(StringsKeys.GoldenNutDisplayName),
			new float[]{},
			new int[]{},
			0);

		Items[ItemType.Nut] = new Item(
			Constants.VirtualItemId(ItemType.Nut),
			ItemType.Nut,
			Strings.Get(StringsKeys.NutDisplayName),
			new float[]{ 1.99f, 4.99f, 9.99f, 19.99f },
			new int[]{ 200, 800, 2000, 10000 },
			startQuantity);

		Items[ItemType.Shield] = new Item(
			Constants.VirtualItemId(ItemType.Shield),
			ItemType.Shield,
			Strings.Get(StringsKeys.ShieldDisplayName),
			new float[]{ 50f, 100f, 250f },
			new int[]{ 3, 10, 50 },
			1);

		Items[ItemType.Checkpoint] = new Item(
			Constants.VirtualItemId(ItemType.Checkpoint),
			ItemType.Checkpoint,
			Strings.Get(StringsKeys.CheckpointDisplayName),
			new float[]{ 70f, 140f, 400f },
			new int[]{ 3, 10, 50 },
			1);

		Items[ItemType.Skip] = new Item(
			Constants.VirtualItemId(ItemType.Skip),
			ItemType.Skip,
			Strings.Get(StringsKeys.SkipDisplayName),
			new float[]{ 125f, 250f, 850f },
			new int[]{ 3, 10, 50 },
			0);
	}
	
	/// <summary>
	/// Both lookups throw KeyNotFoundException for an ItemType not registered above.
	/// </summary>
	public Item GetItem(ItemType itemType)
	{
		return Items[itemType];
	}
	
	public Item this[ItemType itemType]
	{
		get
		{
			return Items[itemType];
		}
	}
}
