/*
 * Wraps one print job for a queue view: it loads the job's document parameters from a file through
 * DataStream, or takes them from a supplied struct, and turns them into display strings, a job
 * size, crop factors and a preview image. Each constructor fills defaults, gets the parameters,
 * assigns a UUID and a Ready status, then refreshes the status text through GetJobStatus. Preview
 * work runs GetPreview to build or load the TIFF thumbnail into originPreview, then
 * GetDisplayPreview to set the displayed and cropped images from the crop factors. Progress values
 * are guarded by progressLock and rebuild PrograssString; a one-second timer builds SpendTime
 * while the job runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Preferences;
using AGCT.PS;

namespace JobParser
{
    /// <summary>
    /// Holds one job's parameters, crop and collage settings, previews and progress, and raises
    /// OnPropertyChanged for the members a view reads.
    /// </summary>
    public class JobItem : BaseBindingNotify
    {
        /// <summary>
        /// These three setters store the value without raising OnPropertyChanged, unlike most other
        /// public properties here.
        /// </summary>
        public uint ZDownLayers { get { return zDownLayers; } set { zDownLayers = value; } }
        public uint LayerThickness { get { return layerThickness; } set { layerThickness = value; } }
        public int CurrentLayer { get { return currentLayer; } set { currentLayer = value; } }

        /// <summary>
        /// Starts at -1 in every constructor, and so does LayerPasses; the setter raises a change
        /// notification.
        /// </summary>
        public int TotalLayers
        {
            get { return this.totalLayers; }
            set
            {
                this.totalLayers = value;
                OnPropertyChanged("TotalLayers");
            }
        }

        public int LayerPasses { get { return layerPasses; } set { layerPasses = value; OnPropertyChanged("LayerPasses"); } }

        public string SpendTime { get { return spendTime; } set { spendTime = value; OnPropertyChanged("SpendTime"); } }

        /// <summary>
        /// Native thumbnail generator, called with the Cdecl convention; strings use the DllImport
        /// default marshalling, and the width is passed by reference so the native side can write
        /// it back. A return of 0 is taken as success by GetPreview.
        /// </summary>
        [DllImport("FlashJetDroplet.dll", EntryPoint = "GenerateThumbnail_For_AGCT_3D_PRT", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GenerateThumbnail_For_AGCT_3D_PRT(string srcPrtFile, string dstThumbnailFilename, ref int thumbnailWidth, IntPtr ptr_height, int num_adjacent_sampling_px, IntPtr progressCallbackfn, int discard_extra_samples, TIFF_COMPRESSION tiff_comp, TIFF_4GLimit tiff_4gb);

        public JobSourceType JobType { get { return jobType; } set { jobType = value; OnPropertyChanged("JobType"); } }
        private string fileName;
        private string uuid;
        private string statusString;
        private float readProgress;
        private float printingProgress;
        private uint totalPasses;
        private int totalLayers;//Number of layer in this job
        private int layerPasses;//How many layer passes
        private BitmapImage originPreview;
        private BitmapImage displayPreview;
        private BitmapImage cropPreview;
        private ImageCollage collage;
        private ImageCrop crop;
        /// <summary>
        /// Guards readProgress and printingProgress, which ReadProgress and PrintingProgress read
        /// and write under this lock.
        /// </summary>
        private object progressLock;
        private JobStatus status;
        private JobProcessor processor;
        /// <summary>
        /// Guards isDoingPreview through the IsDoingPreview property.
        /// </summary>
        private object previewLock;
        private bool isDoingPreview;
        private int currentLayer;
        private uint zDownLayers;
        private uint layerThickness;
        private string readDoneText;
        private string printDoneText;
        /// <summary>
        /// Created by StartTimer on first use and set to null by StopSpendTimer, so null means no
        /// timer exists.
        /// </summary>
        private System.Timers.Timer spendTimer;
        private JobSourceType jobType;
        private BppStartDocumentParam3D docParam;
        private string spendTime;
        /// <summary>
        /// Backing delegate for GetPreviewCompleted; the explicit add and remove only combine and
        /// remove handlers on this field.
        /// </summary>
        private GetPreviewCompletedHandler getPreviewCompleted;
        public event GetPreviewCompletedHandler GetPreviewCompleted
        {
            add
            {
                this.getPreviewCompleted += value;
            }
            remove
            {
                this.getPreviewCompleted -= value;
            }
        }

        /// <summary>
        /// Raises GetPreviewCompleted with this job and its uuid added to the caller's file name
        /// and result; with no subscribers it returns without doing anything.
        /// </summary>
        public void OnGetPreviewCompleted(string preview_file, bool bsuccess)
        {
            if(getPreviewCompleted == null)
            {
                return;
            }
            getPreviewCompleted(this, preview_file, uuid, bsuccess);
        }

        /// <summary>
        /// Read and written under previewLock so that threads share a consistent flag.
        /// </summary>
        public bool IsDoingPreview
        {
            get
            {
                lock(this.previewLock)
                {
                    return this.isDoingPreview;
                }
            }
            set
            {
                lock(this.previewLock)
                {
                    this.isDoingPreview = value;
                }
            }
        }

        public JobProcessor Processor
        {
            get
            {
                return this.processor;
            }
            set
            {
                this.processor = value;
            }
        }

        /// <summary>
        /// The setter stores the value and rebuilds PrograssString while still holding
        /// progressLock, so the text always pairs this value with the current printing progress.
        /// </summary>
        public float ReadProgress
        {
            get
            {
                lock (this.progressLock)
                {
                    return this.readProgress;
                }
            }
            set
            {
                lock (this.progressLock)
                {
                    this.readProgress = value;
                    this.UpdateProgressString();
                }
            }
        }

        /// <summary>
        /// Same locking as ReadProgress: the value and the progress text are updated together
        /// inside progressLock.
        /// </summary>
        public float PrintingProgress
        {
            get
            {
                lock (this.progressLock)
                {
                    return this.printingProgress;
                }
            }
            set
            {
                lock (this.progressLock)
                {
                    this.printingProgress = value;
                    this.UpdateProgressString();
                }
            }
        }

        public string StatusString { get { return statusString; } set { statusString = value; OnPropertyChanged("StatusString"); } }
        /// <summary>
        /// Formatted text of both progress values; UpdateProgressString and GetJobStatus overwrite
        /// it.
        /// </summary>
        public string PrograssString { get { return progressString; } set { progressString = value; OnPropertyChanged("PrograssString"); } }
        private string progressString;
        public string FileName { get { return fileName; } set { fileName = value; OnPropertyChanged("FileName"); } }

        /// <summary>
        /// Derived from fileName each time it is read; the setter stores nothing and only raises
        /// OnPropertyChanged for JobShortName.
        /// </summary>
        public string JobShortName
        {
            get
            {
                return Path.GetFileName(fileName);
            }
            set
            {
                OnPropertyChanged("JobShortName");
            }
        }

        private string previewName;
        /// <summary>
        /// For NSP jobs the getter looks for a TIFF in a ".expand" folder next to the job and, if
        /// that file exists, stores it in previewName and returns it. Example: "jobs\part.prt"
        /// checks "jobs\.expand\part.tif".
        /// </summary>
        public string PreviewName
        {
            get
            {
                if(this.JobType == JobSourceType.NSP)
                {
                    string expandPreview = string.Format(@"{0}\.expand\{1}.tif", Path.GetDirectoryName(this.fileName), Path.GetFileNameWithoutExtension(this.fileName));
                    if(File.Exists(expandPreview))
                    {
                        previewName = expandPreview;
                    }
                }
                return previewName;
            } 
            set 
            {
                previewName = value;
                OnPropertyChanged("PreviewName");
            }
        }

        /// <summary>
        /// Setting the status first stores it, then GetJobStatus updates StatusString,
        /// PrograssString, SpendTime and the timer, and only then raises the Status notification.
        /// </summary>
        public JobStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;

                GetJobStatus();

                OnPropertyChanged("Status");
            }
        }
       
        public string UUID { get { return uuid; } }
        
        public BppStartDocumentParam3D DocParam { get { return docParam; } }
        
        public BitmapImage OriginPreview { get { return originPreview; } }
        
        public BitmapImage DisplayPreview { get { return displayPreview; } }

        public BitmapImage CropPreview { get { return cropPreview; } }

        public ImageCollage Collage { get { return collage; } set { collage = value; } }

        /// <summary>
        /// Assigning a crop recomputes its factors at once; the factors change only when the new
        /// crop is enabled.
        /// </summary>
        public ImageCrop Crop { get { return crop; } set { crop = value; UpdateCropFactors(); } }
        
        public uint TotalPasses { get { return totalPasses; } set { totalPasses = value; OnPropertyChanged("TotalPasses"); } }

        /// <summary>
        /// Falls back to the localized UNKNOWN text and logs the error if reading docParam throws.
        /// </summary>
        public string Resolution
        {
            get
            {
                string s = StringTable.LoadString("UNKNOWN");
                try
                {
					s = string.Format("{0}x{1}", docParam.RipResolutionX, docParam.RipResolutionY);
                }
                catch(Exception e)
                {
                    SysLog.OutputLog(true, e.Message + "--" + e.StackTrace);
                }
                return s;
            }
        }

        public string Bpp
        {
            get
            {
                string s = StringTable.LoadString("UNKNOWN");
                // Same fallback as Resolution, but an exception is swallowed without logging.
                try
                {
					s = string.Format("{0}", docParam.Bpp);
                }
                catch
                {
                }
                return s;
            }
        }

        public string ColorMode
        {
            get
            {
                string s = StringTable.LoadString("UNKNOWN");
                try
                {
                    s = NSPMethods.GetColorMode((int)DocParam.ColorCount);
                }
                catch (Exception e)
                {
                    SysLog.OutputLog(true, e.Message + "--" + e.StackTrace);                    
                }
                return s;
            }
        }

        public string Direction
        {
            get
            {
                string s = StringTable.LoadString("BI_DIRECTION");
                // A BiDirection of 0 gives the uni-directional text; any other value keeps the
                // bi-directional text.
                if (this.DocParam.BiDirection == 0)
                {
                    s = StringTable.LoadString("UNI_DIRECTION");
                }
                return s;
            }
        }

        public string Passes
        {
            get
            {
                return DocParam.PassNumber.ToString();
            }
        }

        public string SizePixel
        {
            get
            {
                return string.Format("{0}x{1}", DocParam.Width, DocParam.Length);
            }
        }

        /// <summary>
        /// Uses the colorCount field set in the constructors, not DocParam, followed by the
        /// localized "_COLORS" suffix; for example a count of 4 gives "4" plus that suffix.
        /// </summary>
        public string ColorCount
        {
            get
            {
                return string.Format("{0}{1}", colorCount, StringTable.LoadString("_COLORS"));
            }
        }

        private int colorCount;
        /// <summary>
        /// Seconds counted by OnSpendTimerElapsed; stopping the timer does not reset it, so a
        /// restarted timer continues the count.
        /// </summary>
        private int elapsedSeconds;

        /// <summary>
        /// Builds a job from a file: defaults first, then Initialize reads the document parameters,
        /// and construction fails with "JOB_NOT_SUPPORT_ERROR" if that read fails.
        /// </summary>
        public JobItem(string file)
        {
            this.fileName = "";
            this.uuid = "";
            this.statusString = "";
            this.totalLayers = -1;
            this.layerPasses = -1;
            this.collage = new ImageCollage();
            this.crop = new ImageCrop();
            this.progressLock = new object();
            this.status = JobParser.JobStatus.UnKnown;
            this.previewLock = new object();
            this.zDownLayers = 1;
            this.readDoneText = StringTable.LoadString("GLOBAL_DONE_READ_JOB");
            this.printDoneText = StringTable.LoadString("GLOBAL_DONE_PRINT_POINT");
            this.jobType = AGCT.PS.JobSourceType.NSP;
            this.spendTime = "";
            this.progressString = "";
            this.previewName = "";
            this.colorCount = 4;

            this.fileName = file;
            this.jobType = AGCT.PS.JobSourceType.NSP;
            if (false == this.Initialize(file))
            {
                throw new Exception("JOB_NOT_SUPPORT_ERROR");
            }
            status = JobStatus.Ready;
            // A new upper-case GUID string identifies this job, for example in
            // OnGetPreviewCompleted.
            this.uuid = Guid.NewGuid().ToString().ToUpper();

            this.colorCount = Convert.ToInt32(this.DocParam.ColorCount);

            // The default crop covers the whole document, in inches: pixel size divided by RIP
            // resolution. Example: Width 3000 at RipResolutionX 300 gives a crop width of 10.
            this.crop._enabled = false;
            this.crop._xpos = 0.0;
            this.crop._ypos = 0.0;
            this.crop._width = this.docParam.Width * 1.0 / this.docParam.RipResolutionX;
            this.crop._height = this.docParam.Length * 1.0 / this.docParam.RipResolutionY;
            this.crop._xfactor = 0.0;
            this.crop._yfactor = 0.0;
            this.crop._wfactor = 1.0;
            this.crop._hfactor = 1.0;

            // The default collage is a single copy with no gaps.
            this.collage._enabled = false;
            this.collage._xcopies = 1;
            this.collage._ycopies = 1;
            this.collage._xgap = 0.0;
            this.collage._ygap = 0.0;

			// The crop is disabled here, so UpdateCropFactors leaves the factors at 0, 0, 1, 1.
			this.UpdateCropFactors();

			this.GetJobStatus();
		}

        /// <summary>
        /// Builds a job from parameters already in memory; nothing is read from disk, and the job
        /// type becomes AGCTPRT.
        /// </summary>
        public JobItem(BppStartDocumentParam3D docParam)
        {
            this.fileName = "";
            this.uuid = "";
            this.statusString = "";
            this.totalLayers = -1;
            this.layerPasses = -1;
            this.collage = new ImageCollage();
            this.crop = new ImageCrop();
            this.progressLock = new object();
            this.status = JobParser.JobStatus.UnKnown;
            this.previewLock = new object();
            this.zDownLayers = 1;
            this.readDoneText = StringTable.LoadString("GLOBAL_DONE_READ_JOB");
            this.printDoneText = StringTable.LoadString("GLOBAL_DONE_PRINT_POINT");
            this.jobType = AGCT.PS.JobSourceType.NSP;
            this.spendTime = "";
            this.progressString = "";
            this.previewName = "";
            this.colorCount = 4;

            this.docParam = docParam;
            // The file name is taken from docParam.Name: bytes are copied up to the first zero
            // byte or 240 bytes, whichever comes first, and decoded as UTF-8.
            byte[] nameBytes = new byte[240];
            int nameLength = 0;
            for (int i = 0; i < 240; i++)
            {
                if (0 == (byte)docParam.Name[i])
                {
                    break;
                }
                nameBytes[i] = (byte)docParam.Name[i];
                nameLength++;
            }
            this.fileName = Encoding.UTF8.GetString(nameBytes, 0, nameLength);
            this.jobType = AGCT.PS.JobSourceType.AGCTPRT;
            status = JobStatus.Ready;
            this.uuid = Guid.NewGuid().ToString().ToUpper();

            this.colorCount = Convert.ToInt32(this.DocParam.ColorCount);

            this.crop._enabled = false;
            this.crop._xpos = 0.0;
            this.crop._ypos = 0.0;
            this.crop._width = this.docParam.Width * 1.0 / this.docParam.RipResolutionX;
            this.crop._height = this.docParam.Length * 1.0 / this.docParam.RipResolutionY;
            this.crop._xfactor = 0.0;
            this.crop._yfactor = 0.0;
            this.crop._wfactor = 1.0;
            this.crop._hfactor = 1.0;

            this.collage._enabled = false;
            this.collage._xcopies = 1;
            this.collage._ycopies = 1;
            this.collage._xgap = 0.0;
            this.collage._ygap = 0.0;

            this.UpdateCropFactors();

            this.GetJobStatus();
        }

		/// <summary>
		/// Rebuilds a job from a file while restoring a previous UUID, crop and collage instead of
		/// the defaults.
		/// </summary>
		public JobItem(string file, string uuid, ImageCrop crop, ImageCollage collage)
		{

			this.fileName = "";
			this.uuid = "";
			this.statusString = "";
			this.totalLayers = -1;
			this.layerPasses = -1;
			this.collage = new ImageCollage();
			this.crop = new ImageCrop();
			this.progressLock = new object();
			this.status = JobParser.JobStatus.UnKnown;
			this.previewLock = new object();
			this.zDownLayers = 1;
			this.readDoneText = StringTable.LoadString("GLOBAL_DONE_READ_JOB");
			this.printDoneText = StringTable.LoadString("GLOBAL_DONE_PRINT_POINT");
			this.jobType = AGCT.PS.JobSourceType.NSP;
			this.spendTime = "";
			this.progressString = "";
			this.previewName = "";
			this.colorCount = 4;

			this.fileName = file;
			this.jobType = AGCT.PS.JobSourceType.NSP;
			if (false == this.Initialize(file))
			{
				throw new Exception("JOB_NOT_SUPPORT_ERROR");
			}
			this.colorCount = Convert.ToInt32(this.DocParam.ColorCount);
			// The restored crop and collage replace the objects created above, so the caller's
			// instances become this job's state.
			this.uuid = uuid;//restore past job uuid
			this.crop = crop;
			this.collage = collage;
			status = JobStatus.Ready;
			// Recomputes the factors from the restored crop against the freshly read document
			// parameters, if the crop is enabled.
			this.UpdateCropFactors();

			this.GetJobStatus();
		}

        /// <summary>
        /// Turns the crop's position and size in inches into fractions of the document. Example:
        /// xpos 1 inch, RipResolutionX 300, Width 3000 gives xfactor = 1 × 300 / 3000 = 0.1. A null
        /// or disabled crop keeps its current factors.
        /// </summary>
        private void UpdateCropFactors()
        {
            if(null == crop)
            {
                return;
            }
            if(false == crop._enabled)
            {
                return;
            }
            this.crop._xfactor = this.crop._xpos * this.DocParam.RipResolutionX / this.DocParam.Width;
            this.crop._yfactor = this.crop._ypos * this.DocParam.RipResolutionY / this.DocParam.Length;
            this.crop._wfactor = this.crop._width * this.DocParam.RipResolutionX / this.DocParam.Width;
            this.crop._hfactor = this.crop._height * this.DocParam.RipResolutionY / this.DocParam.Length;
        }

        /// <summary>
        /// Reports the uncropped document size converted from inches into the given unit; it
        /// returns false and logs the error if anything throws, leaving the outputs as they were.
        /// </summary>
        public bool GetJobSize(AGCT.PS.EUNIT unit, ref double dst_width, ref double dst_length)
        {
            bool rslt = true;
            try
            {
                double width = this.docParam.Width * 1.0 / this.docParam.RipResolutionX;
                double length = this.docParam.Length * 1.0 / this.docParam.RipResolutionY;

                dst_width = NSPMethods.ConvertInch2AnyUnit(unit, width);
                dst_length = NSPMethods.ConvertInch2AnyUnit(unit, length);
            }
            catch (Exception e)
            {
                SysLog.OutputLog(true, e.Message + e.StackTrace);
                rslt = false;
            }
            return rslt;
        }

        /// <summary>
        /// Builds the size text for the whole printed layout, including crop and collage, in the
        /// given unit.
        /// </summary>
        public string GetJobSize(AGCT.PS.EUNIT unit)
        {
            double width = this.docParam.Width * 1.0 / this.docParam.RipResolutionX;
            double length = this.docParam.Length * 1.0 / this.docParam.RipResolutionY;

            double printWidth = NSPMethods.ConvertInch2AnyUnit(unit, width);
            double printHeight = NSPMethods.ConvertInch2AnyUnit(unit, length);
            string unitName = AGCTMethods.GetUnitName(unit);

            // Without a crop the full document size is used, with factors of 1.
            double wf = 1.0;
            double hf = 1.0;
            if (null != crop)
            {
                wf = crop._wfactor;
                hf = crop._hfactor;
            }

            //Collage parameters
            double xcopies = 1;
            double ycopies = 1;
            double xgap = 0;
            double ygap = 0;
            // Collage gaps are stored in inches and are converted to the output unit here, like
            // the width and length.
            if (null != collage)
            {
                xcopies = collage._xcopies;
                ycopies = collage._ycopies;
                xgap = NSPMethods.ConvertInch2AnyUnit(unit, collage._xgap);
                ygap = NSPMethods.ConvertInch2AnyUnit(unit, collage._ygap);
            }

            // Copies are laid side by side, with a gap between each pair. Example: 10 in wide,
            // wfactor 0.5, 2 copies, 0.5 in gap gives 10 × 0.5 × 2 + 0.5 × 1 = 10.5.
            double cw = printWidth * wf * xcopies + xgap * (xcopies - 1);
            double ch = printHeight * hf * ycopies + ygap * (ycopies - 1);
            return string.Format(StringTable.LoadString("JOB_STRING_3"), cw.ToString("F3"), ch.ToString("F3"), unitName);
        }

        /// <summary>
        /// Reads the fields directly; callers hold progressLock. Example: read 0.5 and print 0.25
        /// give "50.0%" and "25.0%" after the two localized labels.
        /// </summary>
        private void UpdateProgressString()
        {
            PrograssString = string.Format("{0}{1}%  {2}{3}%", readDoneText, (this.readProgress * 100).ToString("F1"), printDoneText, (this.printingProgress * 100).ToString("F1"));
        }

        /// <summary>
        /// Reads the document parameters of a file through an unmanaged buffer that is filled by
        /// DataStream.GetDocumentParam. It reports failures in a message box and returns false; on
        /// success docParam holds a managed copy.
        /// </summary>
        public bool Initialize(string file)
        {
            bool res = true;
            try
            {
                BppStartDocumentParam3D param = BppStartDocumentParam3D.CreateDocParam();
                // The buffer is sized from the managed struct layout and is freed on every return
                // path inside the try block.
                IntPtr ptrDocParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                if(IntPtr.Zero == ptrDocParam)
                {
                    MessageBox.Show(string.Format(StringTable.LoadString("FAILED_LOAD_SOMETHING"), StringTable.LoadString("JOB_DOCPARAM_STRUCT"), file), GlobalPreferences.APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    res = false;
                    Marshal.FreeHGlobal(ptrDocParam);
                    return res;
                }
                Marshal.StructureToPtr(param, ptrDocParam, true);
                int v = DataStream.GetDocumentParam(file, ptrDocParam);
                // A return of 0 from GetDocumentParam is treated as failure.
                if(0 == v)
                {
                    MessageBox.Show(string.Format(StringTable.LoadString("FAILED_LOAD_SOMETHING"), StringTable.LoadString("JOB_READPARAM"), file), GlobalPreferences.APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    res = false;
                    Marshal.FreeHGlobal(ptrDocParam);
                    return res;
                }
                //Must copy the parameters to avoid managed memory locations
                this.docParam = (BppStartDocumentParam3D)Marshal.PtrToStructure(ptrDocParam, typeof(BppStartDocumentParam3D));
                // After the struct copy, the first 528 raw bytes are copied too, and Name and
                // Owner are filled from 256-byte slices at offsets 4 and 260.
                byte[] buffer = new byte[528];
                Marshal.Copy(ptrDocParam, buffer, 0, buffer.Length);
                Array.Copy(buffer, 4, docParam.Name, 0, 256);
                Array.Copy(buffer, 4 + 256, docParam.Owner, 0, 256);
                Marshal.FreeHGlobal(ptrDocParam);
            }
            catch(Exception e)
            {
                SysLog.OutputLog(true, e.Message + "--" + e.StackTrace);
                MessageBox.Show(e.Message);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Runs the same parameter read as Initialize but throws the result away; it only tells
        /// whether the file can be read, showing the same message boxes on failure.
        /// </summary>
        public static bool CheckFile(string file)
        {
            bool res = true;
            try
            {
                BppStartDocumentParam3D docParam = BppStartDocumentParam3D.CreateDocParam();
                IntPtr ptrDocParam = Marshal.AllocHGlobal(Marshal.SizeOf(docParam));
                if (IntPtr.Zero == ptrDocParam)
                {
                    MessageBox.Show(string.Format(StringTable.LoadString("FAILED_LOAD_SOMETHING"), StringTable.LoadString("JOB_DOCPARAM_STRUCT"), file), GlobalPreferences.APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    res = false;
                    Marshal.FreeHGlobal(ptrDocParam);
                }
                Marshal.StructureToPtr(docParam, ptrDocParam, true);
                int v = DataStream.GetDocumentParam(file, ptrDocParam);
                if (0 == v)
                {
                    MessageBox.Show(string.Format(StringTable.LoadString("FAILED_LOAD_SOMETHING"), StringTable.LoadString("JOB_READPARAM"), file), GlobalPreferences.APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    res = false;
                    Marshal.FreeHGlobal(ptrDocParam);
                }
                else
                {
                    Marshal.FreeHGlobal(ptrDocParam);
                }
            }
            catch (Exception e)
            {
                SysLog.OutputLog(true, e.Message + e.StackTrace);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Reloads parameters for the current fileName without dialogs: failures go to Trace or
        /// just return false. On success it sets Ready, gives the job a new UUID and resets the
        /// existing crop and collage objects to full-document defaults.
        /// </summary>
        public bool InitializeNoErrorPrompt()
        {
            bool res = true;
            try
            {
                // Waits until the file can be opened, for as long as it stays in use elsewhere.
                if (false == WaitForFileReadable(this.fileName))
                {
                    return false;
                }
                BppStartDocumentParam3D docParam = BppStartDocumentParam3D.CreateDocParam();
                IntPtr ptrDocParam = Marshal.AllocHGlobal(Marshal.SizeOf(docParam));
                if (IntPtr.Zero == ptrDocParam)
                {
                    Trace.WriteLine("FAILED_ALLOC_DOC_PARAM");
                    return false;
                }
                Marshal.StructureToPtr(docParam, ptrDocParam, true);
                int v = DataStream.GetDocumentParam(this.fileName, ptrDocParam);
                if (0 == v)
                {
                    Trace.WriteLine("FAILED_READ_DOC_PARAM");
                    res = false;
                }
                else
                {
                    // Only this branch replaces docParam; on a failed read the earlier parameters
                    // stay.
                    this.docParam = (BppStartDocumentParam3D)Marshal.PtrToStructure(ptrDocParam, typeof(BppStartDocumentParam3D));
                    status = JobStatus.Ready;
                    this.uuid = Guid.NewGuid().ToString().ToUpper();//generate a uuid for this job

                    this.crop._enabled = false;
                    this.crop._xpos = 0.0;
                    this.crop._ypos = 0.0;
                    this.crop._width = this.docParam.Width * 1.0 / this.docParam.RipResolutionX;
                    this.crop._height = this.docParam.Length * 1.0 / this.docParam.RipResolutionY;
                    this.crop._xfactor = 0.0;
                    this.crop._yfactor = 0.0;
                    this.crop._wfactor = 1.0;
                    this.crop._hfactor = 1.0;

                    this.collage._enabled = false;
                    this.collage._xcopies = 1;
                    this.collage._ycopies = 1;
                    this.collage._xgap = 0.0;
                    this.collage._ygap = 0.0;

                    this.UpdateCropFactors();
                }
                Marshal.FreeHGlobal(ptrDocParam);
            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Tries to open the file for reading up to 600 times, 100 ms apart, about one minute in
        /// all. It returns true on the first open that works, which is closed at once, and false if
        /// no attempt succeeds.
        /// </summary>
        private bool WaitForFileReadable(string path)
        {
            bool res = false;
            try
            {
                for (int tries = 0; tries < 600; tries++)//give up after a minute
                {
                    try
                    {
                        FileStream stream = File.OpenRead(path);
                        if(null == stream)
                        {
                            Thread.Sleep(100);
                            continue;
                        }
                        stream.Close();
                        res = true;
                        break;//open file success
                    }
                    catch (Exception e)
                    {
                        // Each failed open is logged, so a locked file writes one log entry per
                        // attempt.
                        SysLog.OutputLog(true, e.Message + e.StackTrace);
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception e)
            {
                SysLog.OutputLog(true, e.Message + e.StackTrace);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Gives a .jpg path with the job's base name in the job's folder. Example: "jobs\part.prt"
        /// gives "jobs\part.jpg".
        /// </summary>
        public string GetPreviewFullName()
        {
            string filePath = Path.GetDirectoryName(fileName);
            return filePath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(fileName) + @".jpg";
        }

        /// <summary>
        /// AGCTPRT jobs never need one; other jobs need one only when the .jpg from
        /// GetPreviewFullName does not exist.
        /// </summary>
        public bool NeedGeneratePreview()
        {
            if(JobType == JobSourceType.AGCTPRT)
            {
                return false;
            }
            if (File.Exists(this.GetPreviewFullName()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Makes sure the preview file exists, generating it natively if needed, then loads it into
        /// originPreview. It returns false when generation fails or an exception occurs.
        /// </summary>
        public bool GetPreview()
        {
            bool res = true;
            try
            {
                // PreviewName is read again at each use, and for NSP jobs its getter checks the
                // ".expand" TIFF each time.
                if(!File.Exists(PreviewName))
                {
                    // Requested thumbnail width; a null height pointer and a null progress
                    // callback are passed, and the output is an LZW-compressed classic TIFF.
                    int ThumbnailWidth = 900;
                    IntPtr ptr_height = IntPtr.Zero;

					int ret_val = JobItem.GenerateThumbnail_For_AGCT_3D_PRT(this.fileName, PreviewName, ref ThumbnailWidth, ptr_height, 10, IntPtr.Zero, 1, TIFF_COMPRESSION.LZW, TIFF_4GLimit.TIFF_Classic);
                    // Both a non-zero return code and a missing output file count as failure.
                    if (ret_val != 0 || !File.Exists(PreviewName))
                    {
                        return false;
                    }
				}
                originPreview = LoadBitmap(PreviewName);
            }
            catch(Exception e)
            {
                SysLog.OutputLogWithTrace(true, e);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Reads the image at PreviewName into memory and builds a BitmapImage from that copy.
        /// </summary>
        private BitmapImage LoadBitmap(string file)
        {
            BitmapImage bitmapImage = new BitmapImage();
            using (FileStream stream = new FileStream(PreviewName, FileMode.Open))
            {
                // The memory stream is not disposed here, because the bitmap keeps it as its
                // StreamSource.
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);

                // init image
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
            }
            return bitmapImage;
        }

        /// <summary>
        /// Builds cropPreview from originPreview using the crop factors; it does nothing without an
        /// origin preview and only logs errors.
        /// </summary>
        public void GetCropPreview()
        {
            if (null == this.originPreview)
            {
                return;
            }
            try 
            {
                // Factors are fractions of the document, so they scale straight onto the preview
                // size. Example: Width 900 and xfactor 0.1 give x = 90.
                float x = (float)(this.originPreview.Width * this.crop._xfactor);
                float w = (float)(this.originPreview.Width * this.crop._wfactor);
                float y = (float)(this.originPreview.Height * this.crop._yfactor);
                float h = (float)(this.originPreview.Height * this.crop._hfactor);
                this.cropPreview = this.CropImage(this.originPreview, x, y, w, h);
            }
            catch(Exception e)
            {
                SysLog.OutputLog(true, e.Message + "--" + e.StackTrace);
            }
        }

        /// <summary>
        /// Sets displayPreview to the origin preview, and cropPreview to either a cropped copy or
        /// the origin itself. It returns false only when there is no crop object.
        /// </summary>
        public bool GetDisplayPreview()
        {
            bool rslt = true;
            try
            {
                if (null == this.crop)
                {
                    return false;
                }
                if (this.crop._enabled)
                {
                    this.displayPreview = originPreview;
                    this.GetCropPreview();
                }
                else
                {
                    this.displayPreview = originPreview;
                    this.cropPreview = originPreview;
                }
            }
            catch (Exception e)
            {
                rslt = true;
                SysLog.OutputLog(true, e.Message + "--" + e.StackTrace);
            }
            return rslt;
        }

        /// <summary>
        /// Crops a region given in the image's Width and Height units and returns it as a new
        /// BitmapImage, encoded to PNG in memory.
        /// </summary>
        public BitmapImage CropImage(BitmapImage srcImg, float xpos, float ypos, float Width, float Height)
        {
            double imgWidth = srcImg.Width;
            double imgHeight = srcImg.Height;

            //the region is in the image's units, CroppedBitmap takes pixels
            double sx = srcImg.PixelWidth / imgWidth;
            double sy = srcImg.PixelHeight / imgHeight;
            // Example: a 1800-pixel image with a Width of 900 gives sx = 2, so x = 90 becomes
            // pixel 180.
            CroppedBitmap cropped = new CroppedBitmap(srcImg, new System.Windows.Int32Rect((int)(xpos * sx), (int)(ypos * sy), (int)(Width * sx), (int)(Height * sy)));
            // Encoding to PNG and decoding again turns the CroppedBitmap into a BitmapImage, the
            // type that cropPreview holds.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(cropped));
            MemoryStream memoryStream = new MemoryStream();
            encoder.Save(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Creates the one-second timer on first use; later calls restart the same timer.
        /// </summary>
        public void StartTimer()
        {
            if(null == spendTimer)
            {
                spendTimer = new System.Timers.Timer();
                spendTimer.Interval = 1000;
                spendTimer.Elapsed += new ElapsedEventHandler(OnSpendTimerElapsed);
            }
            spendTimer.Start();
        }

        /// <summary>
        /// Disposes the timer and clears the field, so the next StartTimer builds a new one;
        /// calling it without a timer does nothing.
        /// </summary>
        public void StopSpendTimer()
        {
            if(null == spendTimer)
            {
                return;
            }
            spendTimer.Stop();
            spendTimer.Close();
            spendTimer = null;
        }

        /// <summary>
        /// Runs on a System.Timers thread, so SpendTime and its notification are raised off the
        /// caller's thread.
        /// </summary>
        private void OnSpendTimerElapsed(object sender, ElapsedEventArgs e)
        {
            elapsedSeconds += 1;
            // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as "0001:02:05".
            int hours = elapsedSeconds / 60 / 60;
            int minutes = elapsedSeconds / 60 % 60;
            int seconds = elapsedSeconds % 60;
            this.SpendTime = string.Format("{0:D4}:{1:D2}:{2:D2}", hours, minutes, seconds);
        }

        /// <summary>
        /// Maps the current status to its localized StatusString and, for some states, resets the
        /// progress text, SpendTime or the timer; the Status setter and every constructor call it.
        /// </summary>
        public void GetJobStatus()
        {
            switch (status)
            {
                // Ready stops the timer and resets progress and time; Waiting and UnKnown reset
                // them without touching the timer.
                case JobStatus.Ready:
                    StatusString = StringTable.LoadString("READY");
                    StopSpendTimer();
                    PrograssString = @"0.0%";
                    SpendTime = "0:0:0";
                    break;
                case JobStatus.Waiting:
                    StatusString = StringTable.LoadString("WAITING");
                    this.PrograssString = "";
                    PrograssString = @"0.0%";
                    SpendTime = "0:0:0";
                    break;
                case JobStatus.UnKnown:
                    StatusString = StringTable.LoadString("UNKNOWN");
                    PrograssString = @"0.0%";
                    SpendTime = "0:0:0";
                    break;
                // Printed and Stop keep the final progress and time and stop the timer.
                case JobStatus.Printed:
                    StatusString = StringTable.LoadString("FINISHED_4");
                    StopSpendTimer();
                    break;
                case JobStatus.Stop:
                    StatusString = StringTable.LoadString("MANUAL_STOP");
                    StopSpendTimer();
                    break;
                // Paused, Pausing and the two printing states change only StatusString.
                case JobStatus.Paused:
                    StatusString = StringTable.LoadString("JOB_STATUS_PAUSING");
                    break;
                case JobStatus.Pausing:
                    StatusString = StringTable.LoadString("JOB_STATUS_COMPETED_PAUSED");
                    break;
                case JobStatus.PrintingOnly:
                    StatusString = StringTable.LoadString("JOB_STATUS_PRINTING");
                    break;
                case JobStatus.Printing:
                    StatusString = StringTable.LoadString("JOB_STATUS_PRINTING");
                    break;
                default:
                    break;
            }
        }
    }
}
