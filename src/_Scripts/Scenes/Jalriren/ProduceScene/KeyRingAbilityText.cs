/*
 * Plain holder pairing a numeric ability value with its unit text.
 */
namespace Scenes.Produce
{
    public class KeyRingAbilityText
    {
        public float value = 0;
        public string unit = string.Empty;
    }
}
