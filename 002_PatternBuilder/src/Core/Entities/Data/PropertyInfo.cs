namespace PatternBuilder.Core.Entities.Data
{
    /// <summary>
    /// An attribute of a category: the same record as PropertyItem.
    /// </summary>
    public class PropertyInfo : PropertyItem
    {
    }
}
