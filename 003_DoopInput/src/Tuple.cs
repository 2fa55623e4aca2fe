/// <summary>
/// Read-only pair. The setters are private, so values are fixed at creation.
/// </summary>
public class Tuple<ItemType1, ItemType2>
{
    public ItemType1 Item1 { get; private set; } // Item1 is a copy of first
    public ItemType2 Item2 { get; private set; } // Item2 is a copy of second
    /// <summary>
    /// Internal, so code outside this assembly must build pairs through Tuple.New.
    /// </summary>
    internal Tuple(ItemType1 first, ItemType2 second)
    {
        Item1 = first;
        Item2 = second;
    }
}
public static class Tuple
{
    // This is a convenience method that allows you to skip explicitly
    // declaring the types using the form:
    // Tuple<string,double> pair = Tuple.New("string", 32.0)
    // Instead, you can use the shorter form:
    // var pair = Tuple.New("string", 32.0);
    public static Tuple<ItemType1, ItemType2> New<ItemType1, ItemType2>(ItemType1 first, ItemType2 second)
    {
        return new Tuple<ItemType1, ItemType2>(first, second);
    }
}
