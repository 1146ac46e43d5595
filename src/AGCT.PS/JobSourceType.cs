/*
 * Tells local jobs from network jobs; two aliases share their values.
 */
namespace AGCT.PS
{
    public enum JobSourceType
    {
        JID_Local,
        JID_Network,
        //JobItem中的名称;
        NSP = JID_Local,
        AGCTPRT = JID_Network
    }
}
