/*
 * Maps EUNIT.MM to "mm"; every other value, INCH included, gives "inch".
 */
namespace AGCT.PS
{
    public class AGCTMethods
    {
        public static string GetUnitName(EUNIT unit)
        {
            if (unit == EUNIT.MM)
            {
                return "mm";
            }
            return "inch";
        }
    }
}
