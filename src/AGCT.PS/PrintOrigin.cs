/*
 * A class wrapping one public field, so every holder of a reference sees the same value.
 */
namespace AGCT.PS
{
    public class PrintOrigin
    {
        //开始打印的层;
        public uint _z_start;
    }
}
