#define DISPLAY_VERBOSE_INFO
using System;
using System.Runtime.InteropServices;

namespace JobParser
{
    /// <summary>
    /// Static P/Invoke bindings to DataStream.dll. Every entry point uses the Cdecl convention, so
    /// each signature must match the native export exactly. Delegates passed to the Register calls
    /// and LauchMonitor must stay referenced from managed code for as long as native code may call
    /// them, or the garbage collector can reclaim them. GetDocumentParam alone uses CharSet.Auto,
    /// so its string goes as UTF-16 on Windows while the others default to Ansi.
    /// </summary>
    public class DataStream
    {
        /// <summary>
        /// Returns the spooler handle that the per-job calls take. The native error code comes back
        /// through errc, and ref makes the caller assign it before the call. pds_len and pis_len
        /// travel apart from the arrays and must not exceed their lengths, because native code
        /// cannot see managed array bounds.
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "OpenSpooler", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenSpooler(string ip_address,
               byte[] pds, UInt32 pds_len, byte[] pis, UInt32 pis_len,
               ref int errc);

        /// <summary>
        /// Takes a handle from OpenSpooler. Once it is closed, that handle must not be passed to
        /// BeginJob, EndJob or any other call here.
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "CloseSpooler", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseSpooler(IntPtr hSpooler);

        /// <summary>
        /// \brief	 根据读到的文档参数，做一些前期的工作;
        ///		 比如：开启打印池的通道，配置初始的导纸方式;
        ///       如果　wait_event　当非低端之间打印时将返回0;
        /// \return	 成功,返回true,失败返回false;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "BeginJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool BeginJob(IntPtr hSpooler);

        /// <summary>
        /// \brief	针对Monitor模式没有tcp_listener_run;
        ///		 结束工作;比如：关闭打印池的通道;		
        /// \param	hSpooler     打印池的句柄;
        /// \return	成功,返回true,失败返回false;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "EndJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool EndJob(IntPtr hSpooler);

        //stop job;
        [DllImport("DataStream.dll", EntryPoint = "StopJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool StopJob(IntPtr hSpooler);

        //pause job;
        [DllImport("DataStream.dll", EntryPoint = "PauseJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool PauseJob(IntPtr hSpooler);

        /// <summary>
        /// \brief	恢复任务;
        /// \param	hSpooler     打印池的句柄;
        /// \return	成功,返回true,失败返回false;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "ResumeJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResumeJob(IntPtr hSpooler);

        /// <summary>
        /// \brief	从媒体说明的十六进制字符串中读取文档相关参数
        /// \param	file          文档说明;
        /// \param	out_param     读取到的参数信息;
        /// \return	([0,10])      读取成功并对第二个参数赋值,当后面的几个字符
        ///				      不能被读取时,保存前面的参数信息;
        ///		([-15, 11]]) 读取时出现异常;
        ///		(-15) 第一个参数指向的字符串不是有效的文档说明;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "GetDocumentParam", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDocumentParam(
          [MarshalAs(UnmanagedType.LPTStr)]string file,
           IntPtr pDocParam);

        /// <summary>
        /// \brief	监视打印池的读文件的进度;
        /// \param	hSpooler     打印池的句柄;
        /// \param	reportFun    回调函数
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "RegisterReadFileProgressCallBack", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterReadFileProgressCallBack(IntPtr hSpooler, ReportProgressHandler reportFun);

        /// <summary>
        /// \brief	监视打印池向驱动写数据的进度;
        /// \param	hSpooler     打印池的句柄;
        /// \param	reportFun    回调函数
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "RegisterPrintingProgressCallBack", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterPrintingProgressCallBack(IntPtr hSpooler, ReportProgressHandler reportFun);

        /// <summary>
        ///  registery start print callback function;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "RegisterStartPrintCallBack", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterStartPrintCallBack(IntPtr hSpooler, ReportStartPrintHandler reportFun);

        /// <summary>
        /// stop calibration;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "StopCalibration", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool StopCalibration();

        /// <summary>
        /// 开启运动测试;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "StartMotionTest", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool StartMotionTest(byte[] pds, UInt32 pds_len);

        /// <summary>
        /// 终止运动测试;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "StopDoMotionTest", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopDoMotionTest();

        /// <summary>
        /// 启动一个标记板模拟器;
        /// 参考：Enum.ErrorReport define
        ///	-1          表示用于启动侦听监听套接口错误;
        ///	-2			表示输入的参数出错,侦听端口只能取值0~65534;
        /// -3			初始化WinSock失败;
        ///  1			socket 被初始化.请关闭socket后重试;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "LauchMonitor",
           CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 LauchMonitor(NotifyMonitorGetDocParam notify_fun,
           NotifyMonitorStopJob notify_stop, UInt32 listen_port, bool is_lb_addr);

        /// <summary>
        ///  setting fifo read thread  event,
        ///  this event will be set when fifo status is not EMPTY after call receive,
        ///  notice once user;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "SetTcpMonitorReadEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SetTcpMonitorReadEvent();

        /// <summary>
        /// 释放程序中有关打印池的资源,建议当退出程序前调用;
        /// </summary>
        [DllImport("DataStream.dll", EntryPoint = "ReleaseKernelResource", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseKernelResource();
    }
}
