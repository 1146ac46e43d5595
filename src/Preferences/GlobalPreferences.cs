/*
 * Holds the application name and the keys of the text table. Each STR_ constant's value equals its
 * own name, so it can be passed to StringTable.LoadString unchanged. The string table test finds
 * these keys by reflection and requires non-empty text for every one. Constants must therefore
 * stay public fields whose names start with STR_, or that check will not see them.
 */
namespace Preferences
{
    public class GlobalPreferences
    {
        /// <summary>
        /// Lacks the STR_ prefix, so the test that loads every STR_ field from the string table
        /// skips it.
        /// </summary>
        public const string APPNAME = "JobParser";

        //文本表的键名;
        public const string STR_Unknown = "STR_Unknown";
        public const string STR_E_POINTER = "STR_E_POINTER";
        /// <summary>
        /// Error keys read STR_Err_, then an area such as Print, Data, VA, HALDevice or Job, then
        /// Common and the specific failure.
        /// </summary>
        public const string STR_Err_Print_Common_CreatePrintImageFail = "STR_Err_Print_Common_CreatePrintImageFail";
        public const string STR_Err_Print_Common_GearSetFull = "STR_Err_Print_Common_GearSetFull";
        public const string STR_Err_Print_Common_GearSetNotFull = "STR_Err_Print_Common_GearSetNotFull";
        public const string STR_Err_Data_Common_File_OpenError = "STR_Err_Data_Common_File_OpenError";
        public const string STR_Err_Data_Common_FileMapError = "STR_Err_Data_Common_FileMapError";
        public const string STR_Err_Data_Common_MakeDirectory = "STR_Err_Data_Common_MakeDirectory";
        public const string STR_Err_Data_Common_SDKTranslationDLL = "STR_Err_Data_Common_SDKTranslationDLL";
        public const string STR_Err_Data_Common_SignCredibility = "STR_Err_Data_Common_SignCredibility";
        public const string STR_Err_Data_Common_MakeScanlines = "STR_Err_Data_Common_MakeScanlines";
        public const string STR_Err_VA_Common_JetDropLoadLib = "STR_Err_VA_Common_JetDropLoadLib";
        public const string STR_Err_VA_Common_LoadDataAPIError = "STR_Err_VA_Common_LoadDataAPIError";
        public const string STR_Err_VA_Common_LoadDataFromMainIC = "STR_Err_VA_Common_LoadDataFromMainIC";
        public const string STR_Err_VA_Common_VerifyWaveform = "STR_Err_VA_Common_VerifyWaveform";
        /// <summary>
        /// Keep the key and its value spelled exactly alike, because the value is the lookup key in
        /// the string table.
        /// </summary>
        public const string STR_Err_HALDevice_Common_SDKFunCallFaile = "STR_Err_HALDevice_Common_SDKFunCallFaile";
        public const string STR_Err_Job_Common_FindExistJobIntQueue = "STR_Err_Job_Common_FindExistJobIntQueue";
        public const string STR_Err_Job_Common_SocketError = "STR_Err_Job_Common_SocketError";
        public const string STR_Err_Job_Common_FinishedJobNotRemove = "STR_Err_Job_Common_FinishedJobNotRemove";
    }
}
