namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Decides whether an item matches the search text.
    /// </summary>
    /// <typeparam name="T">The type of the item.</typeparam>
    /// <param name="search">The search text.</param>
    /// <param name="item">The item that is tested.</param>
    /// <returns>True when the item matches.</returns>
    public delegate bool EditFilterPredicate<T>(string search, T item);
}
