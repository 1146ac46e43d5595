/*
 * Plain data: a rectangle in position and size, plus four matching factors; nothing here keeps the
 * two sets in step.
 */
namespace AGCT.PS
{
    //裁剪区域, 单位: 英寸; 比例相对于整幅图像;
    public class ImageCrop
    {
        public bool _enabled;
        public double _xpos;
        public double _ypos;
        public double _width;
        public double _height;
        public double _xfactor;
        public double _yfactor;
        public double _wfactor;
        public double _hfactor;
    }
}
