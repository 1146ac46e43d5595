/*
 * Plain data with public fields only; nothing here checks copy counts or gaps.
 */
namespace AGCT.PS
{
    //拼版: 份数与间距(英寸);
    public class ImageCollage
    {
        public bool _enabled;
        public int _xcopies;
        public int _ycopies;
        public double _xgap;
        public double _ygap;
    }
}
