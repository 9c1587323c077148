/*
 * Gets a pin's integer ID from its name, so "Pin#12" yields 12.
 */
namespace Assets.Scripts
{
    public static class PointAndClickPinExtension
    {
        public static int GetID(this PointAndClickPin pin)
        {
            return int.Parse(pin.name.Split(new[] { '#' })[1]);
        }
    }
}
