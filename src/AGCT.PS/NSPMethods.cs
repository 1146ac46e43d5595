/*
 * Two static helpers: one converts inches into the chosen unit, the other turns a color count into
 * a mode name.
 */
namespace AGCT.PS
{
    public class NSPMethods
    {
        public static double ConvertInch2AnyUnit(EUNIT unit, double inches)
        {
            if (unit == EUNIT.MM)
            {
                // 25.4 mm per inch, e.g. 2 inches gives 50.8.
                return inches * 25.4;
            }
            return inches;
        }

        public static string GetColorMode(int colorCount)
        {
            switch (colorCount)
            {
                case 1: return "Mono";
                case 4: return "CMYK";
                // Any other count, e.g. 6, comes back as its digits, "6".
                default: return colorCount.ToString();
            }
        }
    }
}
