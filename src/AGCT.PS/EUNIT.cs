/*
 * Two length units; INCH is 0 and the default, MM is 1.
 */
namespace AGCT.PS
{
    public enum EUNIT
    {
        INCH,
        MM
    }
}
