/*
 * Drives one print job at a time through the native DataStream spooler and relays its progress to
 * subscribers. A monitor thread started by StartMonitor hands network document parameters to
 * HandleMonitorGetDocParam. That handler converts them to host byte order and raises
 * NotifyGetDocParamFromNetworkJob, while a stop request from the server stops the job and reopens
 * the start gate. OnStartJobProcess first passes the static s_StartJob gate; then a worker thread
 * serializes the settings and image description, opens and begins a spooler job, and blocks on
 * m_Job_Completed. That event is set either by the printing-progress callback on completion or by
 * OnStopJobProcess, after which the worker ends the job, shows a finish dialog, clears the handle
 * and raises NotifyCompleted with its failure flag.
 */
using System;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Preferences;
using AGCT.PS;
using CoreResources;

namespace JobParser
{
    public partial class JobProcessor : IDisposable
    {
        #region Private Member

        /// <summary>
        /// Job being driven; the CurJob setter and the job constructor also point its Processor
        /// back at this instance.
        /// </summary>
        JobItem m_job;

        /// <summary>
        /// Scratch result of IsPrinting, rewritten on every read of that property.
        /// </summary>
        bool m_is_print_executing = false;
        /// <summary>
        /// Set by ReportFileProgressCallback once file reading reports completion.
        /// </summary>
        ManualResetEvent m_re_start_print_signal = new ManualResetEvent(false);
        ManualResetEvent m_notStop_signal = new ManualResetEvent(false);
        /// <summary>
        /// These three counts are filled by StartPrintCallBack; -1 means the native side has not
        /// yet reported passes and layers for this instance.
        /// </summary>
        int m_totalpasses = -1;
        int m_total_layers = -1;
        int m_layer_passes = -1;
        /// <summary>
        /// Native spooler handle; zero means no job is open, and OnStopJobProcess only calls
        /// StopJob when it is non-zero. The worker resets it to zero at the end of every run.
        /// </summary>
        IntPtr m_job_Handle = System.IntPtr.Zero;
        /// <summary>
        /// Starts signalled and is set again, under its own lock, at the end of each worker run.
        /// </summary>
        ManualResetEvent m_reStop_signal = new ManualResetEvent(true);
        /// <summary>
        /// The worker blocks on this after BeginJob; it is released by the completion report from
        /// the printing callback or by OnStopJobProcess.
        /// </summary>
        ManualResetEvent m_Job_Completed = new ManualResetEvent(false);

        /// <summary>
        /// Dispose only sets this flag; it releases none of the events or the spooler handle.
        /// </summary>
        private bool disposed = false;   // Flag: Has Dispose already been called? 

        //回调函数
        private ReportProgressHandler m_readfileprogress;              //解析文件回调
        /// <summary>
        /// These delegates are held in fields and those same objects are passed to DataStream on
        /// registration, so what the native side calls stays reachable as long as this processor
        /// does.
        /// </summary>
        private ReportProgressHandler m_printingprogress;              //打印过程回调
        private ReportStartPrintHandler m_startprint;                  //打印过程回调

        #endregion
    }

    public partial class JobProcessor : IDisposable
    {
        #region Public Member: Field&&Property

        /// <summary>
        /// Returns -1 until StartPrintCallBack has run, as do TotalLayers and LayerPasses.
        /// </summary>
        public int TotalPasses
        {
            get { return m_totalpasses; }
        }

        public int TotalLayers
        {
            get { return m_total_layers; }
        }

        public int LayerPasses
        {
            get { return m_layer_passes; }
        }

        public JobItem CurJob
        {
            get { return m_job; }
            // Assigning null throws NullReferenceException at the back-reference assignment.
            set
            {
                m_job = value;
                m_job.Processor = this;
            }
        }

        /// <summary>
        /// True only when a job exists and its status is none of Ready, Printed and Stop, so
        /// Printing, Paused and any other state count as printing.
        /// </summary>
        public bool IsPrinting
        {
            get
            {
                m_is_print_executing = false;
                if (m_job == null)
                {
                    return m_is_print_executing;
                }
                else
                {
                    if(m_job.Status != JobStatus.Ready 
                       && m_job.Status != JobStatus.Printed
                       && m_job.Status != JobStatus.Stop) 
                    {
                        m_is_print_executing = true;
                    }
                    return m_is_print_executing;
                }
            }
        }

        #endregion
    }

    public partial class JobProcessor : IDisposable
    {
        #region Public Evnet Handler

        //解析文件进度
        public event NotifyProgressHandler ReadFileNotifyProgress;              
        //打印进度
        public event NotifyProgressHandler PrintingNotifyProgress;
        //通知开始打印
        public event NotifyStartPrintHandler NotifyStartPrint;
        //通知打印完成
        public event NotifyCompletedPrintHandler NotifyCompleted;
        //下位机查询文档参数
        public event NotifyGetDocParamFromNetworkJobHandler NotifyGetDocParamFromNetworkJob;

        /// <summary>
        /// Each of these helpers raises its event with this processor as sender and does nothing
        /// when no handler is attached.
        /// </summary>
        private void OnReadFileNotifyProgress(float percentage, int layer_id)
        {
            if (ReadFileNotifyProgress != null)
            {
                ReadFileNotifyProgress(this, percentage, layer_id);
            }
        }

        private void OnPrintingNotifyProgress(float percentage, int layer_id)
        {
            if (PrintingNotifyProgress != null)
            {
                PrintingNotifyProgress(this, percentage, layer_id);
            }
        }

        private void OnNotifyStartPrint(uint total_passes, uint layers, uint passes_in_layer)
        {
            if (NotifyStartPrint != null)
            {
                NotifyStartPrint(this, total_passes, layers, passes_in_layer);
            }
        }

        private void OnNotifyCompleted(Object args)
        {
            if (NotifyCompleted != null)
            {
                NotifyCompleted(this, args);
            }
        }

        /// <summary>
        /// args carries the converted BppStartDocumentParam3D, boxed.
        /// </summary>
        private void OnNotifyGetDocParamFromNetworkJob(Object args, uint start_layer, uint down_layers, uint layer_thickness)
        {
            if (NotifyGetDocParamFromNetworkJob != null)
            {
                NotifyGetDocParamFromNetworkJob(this, args, start_layer, down_layers, layer_thickness);
            }
        }
        #endregion

        #region Start Job
        /// <summary>
        /// Static, so all instances share one pair of monitor callbacks. The first StartMonitorWork
        /// to run binds them to its own instance's handlers, later runs reuse them, and the static
        /// reference keeps the delegates reachable.
        /// </summary>
        public static NotifyMonitorGetDocParam s_Monitor_CallBack = null;
        public static NotifyMonitorStopJob s_Monitor_StopJob = null;
        /// <summary>
        /// Start gate shared by all instances: created open, closed by StartJobEventWaitOne and
        /// reopened by StartJobEventSet.
        /// </summary>
        public static ManualResetEvent s_StartJob = new ManualResetEvent(true);
        public static object s_StartJobLock = new object();

        /// <summary>
        /// Waits for the gate and closes it in one step; the lock makes concurrent callers take
        /// turns, so only one of them passes per Set.
        /// </summary>
        public static void StartJobEventWaitOne()
        {
            lock (s_StartJobLock)
            {
                s_StartJob.WaitOne();
                s_StartJob.Reset();
            }

        }

        public static void StartJobEventSet()
        {
            s_StartJob.Set();
        }

        /// <summary>
        /// Waits for the gate to be open without closing it, so any number of waiters pass once it
        /// is set.
        /// </summary>
        public static void WaittingForStopJob()
        {
            s_StartJob.WaitOne();
        }

        #endregion

        #region Construct / Destructor

        /// <summary>
        /// Built without a job; CurJob must be assigned before a job is started, or the worker
        /// fails its null check.
        /// </summary>
        public JobProcessor()
        {
            m_job = null;
            m_readfileprogress = new ReportProgressHandler(ReportFileProgressCallback);
            m_printingprogress = new ReportProgressHandler(ReportPrintingProgressCallback);
            m_startprint = new ReportStartPrintHandler(StartPrintCallBack);
        }

        /// <summary>
        /// job must not be null, since its Processor is set to this instance.
        /// </summary>
        public JobProcessor(JobItem job)
        {
            m_job = job;
            m_readfileprogress = new ReportProgressHandler(ReportFileProgressCallback);
            m_printingprogress = new ReportProgressHandler(ReportPrintingProgressCallback);
            m_startprint = new ReportStartPrintHandler(StartPrintCallBack);
            m_job.Processor = this;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion

        #region Monitor Job

        /// <summary>
        /// Runs DataStream.LauchMonitor with the port and the loopback flag on a new thread, so
        /// this method returns right away.
        /// </summary>
        public void StartMonitor(uint listen_port, bool is_lb_addr)
        {
            StartMonitorParam param = new StartMonitorParam(listen_port, is_lb_addr);
            Thread monitorWorkThread = new Thread(StartMonitorWork);
            monitorWorkThread.Start(param);
        }
        /// <summary>
        /// Exceptions from LauchMonitor are logged and not rethrown, so a failed launch shows only
        /// in the log.
        /// </summary>
        private void StartMonitorWork(object param)
        {
            //初始化监听状态
            if (s_Monitor_CallBack == null)
            {
                s_Monitor_CallBack = new NotifyMonitorGetDocParam(HandleMonitorGetDocParam);
            }
            if (s_Monitor_StopJob == null)
            {
                s_Monitor_StopJob = new NotifyMonitorStopJob(MonitorStopJobCallback);
            }

            try
            {
                StartMonitorParam monitorParam = (StartMonitorParam)param;
                DataStream.LauchMonitor(s_Monitor_CallBack, s_Monitor_StopJob, monitorParam.ListenPort, monitorParam.IsLoopbackAddr);
            }
            catch (Exception ex)
            {
                SysLog.OutputLog(true, "Launch Monitor Exception!");
                SysLog.OutputLog(true, ex);
            }
        }

        /// <summary>
        /// ptr points at the native struct in network byte order. After marshaling, the 512 bytes
        /// starting 4 bytes past ptr are copied out: the first 256 go into Name and the next 252
        /// into Owner. Each numeric field is then swapped to host order. Example: on a
        /// little-endian host, a PassNumber sent as bytes 00 00 00 04 reads as 0x04000000, and
        /// NetworkToHostOrder turns it back into 4.
        /// </summary>
        private void HandleMonitorGetDocParam(IntPtr ptr, uint start_layer, uint down_layers, uint layer_thickness)
        {
            BppStartDocumentParam3D docParam = (BppStartDocumentParam3D)Marshal.PtrToStructure(ptr, typeof(BppStartDocumentParam3D));
            byte[] byDocbuff = new byte[512];
            System.Runtime.InteropServices.Marshal.Copy(ptr + 4, byDocbuff, 0, byDocbuff.Length);
            Array.Copy(byDocbuff, 0, docParam.Name, 0, 256);
            Array.Copy(byDocbuff, 256, docParam.Owner, 0, 252);
            // In the default unchecked context the uint-to-int casts keep the 32-bit pattern, so
            // values above int.MaxValue survive the round trip.
            docParam.ColorCount = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.ColorCount);
            docParam.Bpp = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.Bpp);
            docParam.PassNumber = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.PassNumber);
            docParam.BiDirection = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.BiDirection);
            docParam.Width = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.Width);
            docParam.Length = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.Length);
            docParam.RipResolutionX = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.RipResolutionX);
            docParam.RipResolutionY = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.RipResolutionY);
            docParam.RipResolutionZ = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.RipResolutionZ);
            docParam.PhyResolutionX = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.PhyResolutionX);
            docParam.PhyResolutionY = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.PhyResolutionY);
            docParam.PhyResolutionZ = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.PhyResolutionZ);
            docParam.MotionProfileX = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.MotionProfileX);
            docParam.MotionProfileY = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.MotionProfileY);
            docParam.MotionProfileZ = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.MotionProfileZ);
            docParam.PageCount = (uint)System.Net.IPAddress.NetworkToHostOrder((int)docParam.PageCount);
            //调用实际的处理接口
            OnNotifyGetDocParamFromNetworkJob(docParam, start_layer, down_layers, layer_thickness);
        }

        /// <summary>
        /// Byte-swaps each numeric field itself, so it expects the struct still in network order; a
        /// struct already converted by HandleMonitorGetDocParam would be shown with its values
        /// swapped back.
        /// </summary>
        private void ShowUDPBppStartDocumentParam3D(BppStartDocumentParam3D param3d)
        {
            string owner, name;
            owner = new string(param3d.Owner);
            name = new string(param3d.Name);

            MessageBox.Show(string.Format("Owner:{0}\r\nName:{1}\r\nColor Count:{2}\r\nBpp:{3}\r\nPass Number:{4}\r\nIs Bi Direction:{5}\r\nWidth:{6}\r\nLength:{7}\r\nRIP Resolution X:{8}\r\nRIP Resolution Y:{9}\r\nPhy Resolution X:{10}\r\nPhy Resolution Y:{11}", owner, name, (uint)IPAddress.NetworkToHostOrder((int)param3d.ColorCount), (uint)IPAddress.NetworkToHostOrder((int)param3d.Bpp), (uint)IPAddress.NetworkToHostOrder((int)param3d.PassNumber), (uint)IPAddress.NetworkToHostOrder((int)param3d.BiDirection), (uint)IPAddress.NetworkToHostOrder((int)param3d.Width), (uint)IPAddress.NetworkToHostOrder((int)param3d.Length), (uint)IPAddress.NetworkToHostOrder((int)param3d.RipResolutionX), (uint)IPAddress.NetworkToHostOrder((int)param3d.RipResolutionY), (uint)IPAddress.NetworkToHostOrder((int)param3d.PhyResolutionX), (uint)IPAddress.NetworkToHostOrder((int)param3d.PhyResolutionY)));
        }
        
        /// <summary>
        /// Stops the current job first, then reopens the start gate so a waiting OnStartJobProcess
        /// can continue.
        /// </summary>
        private void MonitorStopJobCallback()
        {
            SysLog.OutputLog(true, "Recv Stop Job Notify From Server, Now To Stop Current Job");
            OnStopJobProcess();
            StartJobEventSet();
        }

        #endregion

        #region Process Job

        /// <summary>
        /// The calling thread blocks here until the start gate is open and closes it, then hands
        /// config to a worker thread.
        /// </summary>
        public void OnStartJobProcess(PrintModel config)
        {
            //job start parser signal
            StartJobEventWaitOne();
            ParameterizedThreadStart pproc = new ParameterizedThreadStart(OnStartJobProcessWork);
            Thread pthread = new Thread(pproc);
            pthread.Start(config);
        }

        /// <summary>
        /// Takes the same path as OnStartJobProcess, with the same gate and worker.
        /// </summary>
        public void OnStartRunMtTest(PrintModel config)
        {
            //job start parser signal
            StartJobEventWaitOne();
            ParameterizedThreadStart pproc = new ParameterizedThreadStart(OnStartJobProcessWork);
            Thread pthread = new Thread(pproc);
            pthread.Start(config);
        }

        /// <summary>
        /// do/while(false) gives one exit: each failed check breaks with bErrorProc true, and the
        /// code after the loop runs for success and failure alike.
        /// </summary>
        private void OnStartJobProcessWork(object param)
        {
            bool bErrorProc = false;
            do
            {
                if (null == param || null == m_job)
                {
                    bErrorProc = true;
                    SysLog.OutputLogWithTrace(true, "Invalid Param, OnStartJobProcessWork break");
                    break;
                }

                // 任务队列已经开始打印, 无需再次启动任务
                if (m_job.Status == JobStatus.Printing ||
                    m_job.Status == JobStatus.Stop ||
                    m_job.Status == JobStatus.UnKnown)
                {
                    // A job left in Stop by OnStopJobProcess lands here on its next start: the
                    // status goes back to Ready and this attempt is reported as failed, so a later
                    // attempt can proceed.
                    string sInfo = string.Format("Already Started Job, current status: {0}", m_job.StatusString);

                    SysLog.OutputLogWithTrace(true, sInfo);


                    m_job.Status = JobStatus.Ready;
                    bErrorProc = true;
                    break;
                }

                PrintModel work_param = (PrintModel)param;
                // Only local jobs need the file on disk; network jobs skip this check.
                if(work_param._workingOption._cur_job_type == JobSourceType.JID_Local && false == File.Exists(m_job.FileName))
                {
                    SysLog.OutputLogWithTrace(true, "File isn't exist!!!");
                    bErrorProc = true;
                    break;
                }

                //prepare transmit parameter
                byte[] buffConfig = DeviceSerializer.Serialize(work_param);
                uint uiBuffConfigLen = Convert.ToUInt32(buffConfig.Length);
                // Physical Y becomes the feed resolution, X the scan and Z the vertical; the start
                // layer comes from the quality settings' print-origin z start, not from the job.
                PrintImage image = new PrintImage()
                {
                    _bpp = Convert.ToUInt32(m_job.Bpp),
                    _color_count = Convert.ToUInt32(m_job.DocParam.ColorCount),
                    _full_name = m_job.FileName,
                    _length = Convert.ToUInt32(m_job.DocParam.Length),
                    _owner = new string(m_job.DocParam.Owner),
                    _pass_number = Convert.ToUInt32(m_job.DocParam.PassNumber),
                    _resolution_x = Convert.ToUInt32(m_job.DocParam.RipResolutionX),
                    _resolution_y = Convert.ToUInt32(m_job.DocParam.RipResolutionY),
                    _resolution_z = Convert.ToUInt32(m_job.DocParam.RipResolutionZ),
                    _feed_resolution = Convert.ToUInt32(m_job.DocParam.PhyResolutionY),
                    _scan_resolution = Convert.ToUInt32(m_job.DocParam.PhyResolutionX),
                    _vert_resolution = Convert.ToUInt32(m_job.DocParam.PhyResolutionZ),
                    _mtx_profile = Convert.ToUInt32(m_job.DocParam.MotionProfileX),
                    _mty_profile = Convert.ToUInt32(m_job.DocParam.MotionProfileY),
                    _mtz_profile = Convert.ToUInt32(m_job.DocParam.MotionProfileZ),
                    _print_direction = Convert.ToUInt32(m_job.DocParam.BiDirection),
                    _uuid = m_job.UUID,
                    _width = Convert.ToUInt32(m_job.DocParam.Width),
                    _image_crop = m_job.Crop,
                    _image_collage = m_job.Collage,
                    _job_type = work_param._workingOption._cur_job_type,
                    _layers = Convert.ToUInt32(m_job.DocParam.PageCount),
                    _zdown_layers = m_job.ZDownLayers,
                    _zthickness = m_job.LayerThickness, 
                    _start_layer_id = Convert.ToUInt32(work_param._workingOption._cur_Quality._print_origin._z_start)
                };
                byte[] buffImage = DeviceSerializer.Serialize(image);
                uint uiBuffImageLen = Convert.ToUInt32(buffImage.Length);

                //open job pipe
                int errorcode = 0;
                // A handle left from an earlier run is closed before a new one is opened.
                if (m_job_Handle != System.IntPtr.Zero)
                {
                    DataStream.CloseSpooler(m_job_Handle);
                }

                m_job_Handle = DataStream.OpenSpooler("WorkThreadOpenJobHandle", buffConfig, uiBuffConfigLen, buffImage, uiBuffImageLen, ref errorcode);
                if (m_job_Handle == System.IntPtr.Zero)
                {
                    bErrorProc = true;
                    break;
                }
                // The native side reports success as 1; any other code is shown through
                // ErrorCode2String and ends the run.
                if (errorcode != 1)
                {
                    MessageBox.Show(StringTable.LoadString("Err_OpenSpoolerJob") + ErrorCode2String(errorcode), GlobalPreferences.APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bErrorProc = true;
                    break;
                }

                //Register Callback Function
                DataStream.RegisterPrintingProgressCallBack(m_job_Handle, m_printingprogress);
                // All three callbacks are registered before BeginJob, so progress and start-print
                // reports from the job reach this instance.
                DataStream.RegisterReadFileProgressCallBack(m_job_Handle, m_readfileprogress);
                DataStream.RegisterStartPrintCallBack(m_job_Handle, m_startprint);

                //做打印前的准备工作, 包括建立socket
                if (false == DataStream.BeginJob(m_job_Handle))
                {
                    bErrorProc = true;
                    break;
                }
                
                // Cleared before the status becomes Printing and the wait starts, so a Set left
                // from an earlier run or stop cannot release the wait at once.
                m_Job_Completed.Reset();

                //通知其他view
                m_job.Status = JobStatus.Printing;
                // Blocks this worker until the printing callback reports completion or
                // OnStopJobProcess sets the event.
                m_Job_Completed.WaitOne();

                //end of job status notify
                DataStream.EndJob(m_job_Handle);

                // Invoke runs the dialog on the WPF UI thread and waits for it to close, so
                // cleanup and NotifyCompleted happen only after the user dismisses it. The dialog
                // also appears after a stop, since a stop releases the same wait.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    CommonMessageBox msgBox = new CommonMessageBox(EMsgType.Info, GlobalPreferences.APPNAME, CommonStringTable.LoadString("PrintFinished"), System.Windows.MessageBoxButton.OK);
                    msgBox.ShowDialog();
                }));
            } while (false);

            // Only a failed network job calls SetTcpMonitorReadEvent; successful runs and local
            // jobs skip it.
            if (bErrorProc && null != m_job && m_job.JobType == JobSourceType.JID_Network)
            {
                DataStream.SetTcpMonitorReadEvent();
            }
            // Cleared whether or not the job ran, so a later OnStopJobProcess skips StopJob.
            m_job_Handle = System.IntPtr.Zero;
            if (m_reStop_signal != null)
            {
                lock (m_reStop_signal)
                {
                    m_reStop_signal.Set();
                }
            }
            // Subscribers receive the boxed failure flag: true after any early break, false after
            // the completion wait returned.
            OnNotifyCompleted(bErrorProc);
        }

        /// <summary>
        /// Maps native error codes to string-table keys and loads the localized text. Unlisted
        /// codes, the success code 1 among them, fall back to STR_Unknown; for example -2001 yields
        /// the file-open error text.
        /// </summary>
        private string ErrorCode2String(int code)
        {
            string errorinfo = GlobalPreferences.STR_Unknown;
            switch (code)
            {
                case -101: errorinfo = GlobalPreferences.STR_E_POINTER; break;

                case -1001: errorinfo = GlobalPreferences.STR_Err_Print_Common_CreatePrintImageFail; break;
                case -1002: errorinfo = GlobalPreferences.STR_Err_Print_Common_GearSetFull; break;
                case -1003: errorinfo = GlobalPreferences.STR_Err_Print_Common_GearSetNotFull; break;

                case -2001: errorinfo = GlobalPreferences.STR_Err_Data_Common_File_OpenError; break;
                case -2002: errorinfo = GlobalPreferences.STR_Err_Data_Common_FileMapError; break;
                case -3001: errorinfo = GlobalPreferences.STR_Err_Data_Common_MakeDirectory; break;
                case -3002: errorinfo = GlobalPreferences.STR_Err_Data_Common_SDKTranslationDLL; break;
                case -4001: errorinfo = GlobalPreferences.STR_Err_Data_Common_SignCredibility; break;
                case -6001: errorinfo = GlobalPreferences.STR_Err_Data_Common_MakeScanlines; break;
                case -10001: errorinfo = GlobalPreferences.STR_Err_VA_Common_JetDropLoadLib; break;
                case -10002: errorinfo = GlobalPreferences.STR_Err_VA_Common_LoadDataAPIError; break;
                case -10003: errorinfo = GlobalPreferences.STR_Err_VA_Common_LoadDataFromMainIC; break;
                case -10004: errorinfo = GlobalPreferences.STR_Err_VA_Common_VerifyWaveform; break;
                case -20001: errorinfo = GlobalPreferences.STR_Err_HALDevice_Common_SDKFunCallFaile; break;
                case -60001: errorinfo = GlobalPreferences.STR_Err_Job_Common_FindExistJobIntQueue; break;
                case -60002: errorinfo = GlobalPreferences.STR_Err_Job_Common_SocketError; break;
                case -60003: errorinfo = GlobalPreferences.STR_Err_Job_Common_FinishedJobNotRemove; break;
            }
            return StringTable.LoadString(errorinfo);
        }

        #endregion

        #region Private Thread Work Handle

        //print parser progress
        private void ReportFileProgressCallback(float percentage, int layer_id, bool isCompleted)
        {
            // Forwards every report to subscribers; only the final one also sets
            // m_re_start_print_signal.
            OnReadFileNotifyProgress(percentage, layer_id);
            if (isCompleted)
            {
                m_re_start_print_signal.Set();
            }
        }

        //print print progress
        private void ReportPrintingProgressCallback(float percentage, int layer_id, bool isCompleted)
        {
            // Completion releases the worker's wait before the last progress report is raised, so
            // subscribers may get the final percentage while the worker is already ending the job.
            if (isCompleted)
            {
                //printing is done, reset print thread
                m_Job_Completed.Set();
            }
            OnPrintingNotifyProgress(percentage, layer_id);
        }

        //report start print
        private void StartPrintCallBack(uint total_passes, uint layers, uint passes_in_layer)
        {
            // Convert.ToInt32 throws OverflowException for counts above int.MaxValue. The counts
            // are stored before the event is raised, so the properties already hold them inside
            // handlers.
            m_total_layers = System.Convert.ToInt32(layers);
            m_totalpasses = System.Convert.ToInt32(total_passes);
            m_layer_passes = System.Convert.ToInt32(passes_in_layer);

            SysLog.OutputLogWithTrace(true, string.Format("Total Layers:{0} Total Passes:{1} Repetitions per Layer: {2}", m_total_layers, m_totalpasses, m_layer_passes));
            OnNotifyStartPrint(total_passes, layers, passes_in_layer);
        }
        #endregion

        #region Pause Job
        /// <summary>
        /// Only changes the job status; nothing is sent to the spooler here, and IsPrinting stays
        /// true while the job is Paused.
        /// </summary>
        public void OnPauseJobProcess()
        {
            if (null != m_job)
            {
                m_job.Status = JobStatus.Paused;
            }

        }
        #endregion

        #region Stop Job
        /// <summary>
        /// With no job, the status assignment throws and the exception is only logged. When a
        /// handle is open, StopJob is called and m_Job_Completed is set, so the worker leaves its
        /// wait and finishes its run.
        /// </summary>
        public void OnStopJobProcess()
        {
            try
            {
                m_job.Status = JobStatus.Stop;
                if (System.IntPtr.Zero != m_job_Handle)
                {
                    DataStream.StopJob(m_job_Handle);
                    m_Job_Completed.Set();
                }
            }
            catch (Exception ex)
            {
                SysLog.OutputLog(true, ex.Message + ex.StackTrace);
            }
        }
        #endregion
    }
}
