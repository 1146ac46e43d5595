/*
 * Plain field holder with no logic: every uint starts at 0, and the strings, _image_crop and
 * _image_collage start as null until they are set.
 */
namespace AGCT.PS
{
    //交给打印池的作业图像参数;
    public class PrintImage
    {
        public uint _bpp;
        public uint _color_count;
        public string _full_name;
        public uint _length;
        public string _owner;
        public uint _pass_number;
        public uint _resolution_x;
        public uint _resolution_y;
        public uint _resolution_z;
        public uint _feed_resolution;
        public uint _scan_resolution;
        public uint _vert_resolution;
        public uint _mtx_profile;
        public uint _mty_profile;
        public uint _mtz_profile;
        public uint _print_direction;
        public string _uuid;
        public uint _width;
        public ImageCrop _image_crop;
        public ImageCollage _image_collage;
        /// <summary>
        /// Same JobSourceType that Program.Start writes into WorkingOption._cur_job_type.
        /// </summary>
        public JobSourceType _job_type;
        public uint _layers;
        public uint _zdown_layers;
        public uint _zthickness;
        public uint _start_layer_id;
    }
}
