/*
 * Tells a catalogue entry apart as a product or a category.
 */
namespace ResourceManager
{
    public enum ProductInfoType
    {
        product = 0,
        category = 1
    }
}
