namespace JobParser
{
    /// <summary>
    /// Immutable pair of listening port and loopback flag. The constructor is the only place that
    /// sets both values.
    /// </summary>
    public class StartMonitorParam
    {
        //!!!!value match with c++ contents;
        /// 侦听回环地址;
        private bool listen_loopback_addr = true;
        /// <summary>
        /// 起始不会取值65535
        /// </summary>
        private uint _listen_port = 9100u;


        public bool IsLoopbackAddr
        {
            get {
                return listen_loopback_addr;
            }
        }

        public uint ListenPort
        {
            get {
                return _listen_port;
            }
        }

        /// <summary>
        /// 开始标记配置文件选项;
        /// 必须在这二项中选择一个;
        /// </summary>
        /// <param name="port">端口号,参考：9100端口保留给桌面打印机 9200端口保留给生产型打印机
        /// 9300端口保留给条码打印机
        /// －9500端口保留给影像打印机等(一个16位长度的数值,0～65535之间的数值)</param>
        /// <param name="blb">是否侦听回环地址</param>
        public StartMonitorParam(uint port, bool blb)
        {
            this.listen_loopback_addr = blb;
            // The port is stored as given, with no range check here.
            this._listen_port = port;
        }
    }
}
