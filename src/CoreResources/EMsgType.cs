/*
 * Message kinds for CommonMessageBox; Info is the only value and equals 0.
 */
namespace CoreResources
{
    public enum EMsgType
    {
        Info
    }
}
