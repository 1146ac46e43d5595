/*
 * Root settings object; _workingOption is created with it, so chained access works at once.
 */
namespace AGCT.PS
{
    public class PrintModel
    {
        public WorkingOption _workingOption = new WorkingOption();
    }
}
