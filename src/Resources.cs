/*
 * Maps numeric message ids to the exception texts the Bpp structure parsers throw when given a
 * buffer of the wrong size.
 */
using System.Collections.Generic;

namespace JobParser
{
    internal class Resources
    {
        //Bpp_structures.cs 的异常信息;
        internal static readonly Dictionary<int, string> ResBPPArray = new Dictionary<int, string>()
        {
            { 1080, "BppStartDocumentParam3D needs a buffer of 580 bytes." },
            { 1212, "BppCommand needs a buffer of 12 bytes." },
            { 1322, "BppPageParam and BppPassParam need a buffer of 16 bytes." }
        };
    }
}
