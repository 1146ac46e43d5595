/*
 * Defines shared types for a print-job pipeline: enums for TIFF output, job state, errors and band
 * data kinds, a band record laid out for native code, and delegates. The Notify handlers are
 * managed events that carry a sender. The Cdecl delegates give the signatures of native callbacks,
 * through which unmanaged code reports start, progress, stop and document parameters.
 */
using System;
using System.Runtime.InteropServices;
using Preferences;
using CoreResources;
using System.Collections.Concurrent;

namespace JobParser
{
    public enum TIFF_COMPRESSION
    {
        /// <summary>
        /// The values follow TIFF compression tag codes. DEFLATE and ZIP share 32946, so converting
        /// that value to a name may yield either.
        /// </summary>
        NONE = 1, DEFLATE = 32946, ZIP = 32946, LZW = 5
    }

    public enum TIFF_4GLimit
    {
        TIFF_Classic = 0,
        TIFF_BigTIFF = 1,
        TIFF_Auto = 2
    }

    public enum JobStatus
    {
        Ready, Waiting, Printing, PrintingOnly, Printed, Stop, Pausing, Paused, UnKnown
    }

    public enum PrtError
    {
        NoError, FormatError, FileLengthError, FileStreamNull, UnKnownError
    }

    public enum EDATATYPE
    {
        DOC_START_CMD = 0,
        DOC_START_PARAM = 1,
        PAGE_START_CMD = 2,
        PAGE_PARAM =3,
        PAGE_DATA_BLOCK = 4,
        DOC_TAIL = 5
    }
    public struct BandData
    {
        /// <summary>
        /// Marshals as a one-byte bool, not the default four-byte BOOL, so the native struct needs
        /// a one-byte flag here.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool _isCompleted;
        public int _bandIndex;
        public EDATATYPE _dataType;
        public uint _bpp;
        public uint _colors;
        public uint _dwDataSize;
        public uint _dwStartLine;
        public uint _dwBandLines;
        public IntPtr _pData;
        public IntPtr _pObj;
        public IntPtr _pOverlapped;
    };

    public delegate void GetPreviewCompletedHandler(JobItem job, string preview_file, string guid, bool success);
    public delegate void NotifyStartPrintHandler(object sender, uint total_passes, uint layers, uint passes_in_layer);
    public delegate void NotifyProgressHandler(object sender, float fVal, int layer_id);
    public delegate void NotifyFinishLayerHandler(object sender, int layer);
    public delegate void NotifyCompletedPrintHandler(object sender, object args);
    public delegate void NotifyGetDocParamFromNetworkJobHandler(object sender, object args, uint start_layer, uint down_layers, uint layer_thickness);

    /// <summary>
    /// A delegate instance passed to native code must stay referenced while native code may still
    /// call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ReportStartPrintHandler(uint total_passes, uint layers, uint passes_in_layer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ReportProgressHandler(float progVal, int layer_id, bool isCompleted);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifyMonitorStopJob();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifyMonitorGetDocParam(IntPtr pDocParam, uint start_layer, uint down_layers, uint layer_thickness);
}
