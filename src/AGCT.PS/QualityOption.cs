/*
 * Holds the print origin, which is created with the object, so it starts non-null.
 */
namespace AGCT.PS
{
    public class QualityOption
    {
        public PrintOrigin _print_origin = new PrintOrigin();
    }
}
