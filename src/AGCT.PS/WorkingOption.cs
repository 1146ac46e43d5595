/*
 * Job source type and quality settings; _cur_Quality is created with the object.
 */
namespace AGCT.PS
{
    public class WorkingOption
    {
        public JobSourceType _cur_job_type;
        public QualityOption _cur_Quality = new QualityOption();
    }
}
