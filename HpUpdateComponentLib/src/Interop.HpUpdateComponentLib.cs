/*
 * Declares the managed COM interop surface of an update component: creatable classes whose extern
 * methods the runtime forwards to a native object, the dispatch interfaces those calls go through,
 * a sink that relays the component's callbacks to delegates, and enumerations of update, package
 * and connection states. Calls flow from a client through HpUpdateClass to the native object by
 * DispId, and status and log-query results flow back through the two _IHpUpdateEvents callbacks.
 * Package lists are edited by index through HpuPackagesClass.
 */
namespace HpUpdateComponentLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("A984F2E6-4987-40A1-AA4E-22AECAC00233")]
    [ComSourceInterfacesAttribute("HpUpdateComponentLib._IHpUpdateEvents\0\0")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImportAttribute()]
    public class HpUpdateClass : IHpUpdate, HpUpdate, _IHpUpdateEvents_Event {
        
        /// <summary>
        /// InternalCall with extern leaves the body to the runtime, which forwards the call to the
        /// wrapped COM object and turns a failing HRESULT into an exception.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        public virtual extern void GetPackagesFromServer();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(2)]
        public virtual extern void LoadSession();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        public virtual extern void SaveSession();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(4)]
        public virtual extern void ClearSession();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(5)]
        public virtual extern void DownloadAndExecute();
        
        /// <summary>
        /// Name crosses as a BSTR and Value as a VARIANT, so Value must be a type COM automation
        /// can hold, such as a string, number or bool; GetRuleVariable hands back the same VARIANT
        /// form as a plain object.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(7)]
        public virtual extern void SetRuleVariable([MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.Struct)] object Value);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetRuleVariable([MarshalAs(UnmanagedType.BStr)] string Name);
        
        /// <summary>
        /// PauseDownload, ResumeDownload and AbortDownload pass back the component's int result
        /// unchanged; this wrapper attaches no meaning to it, so callers must check it themselves.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(9)]
        public virtual extern int PauseDownload();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(10)]
        public virtual extern int ResumeDownload();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(11)]
        public virtual extern int AbortDownload();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(12)]
        public virtual extern void QueryLogs();
        
        /// <summary>
        /// Like QueryLogs, SendLogs returns nothing here, so any outcome reaches the caller only as
        /// an exception or through the event callbacks.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(13)]
        public virtual extern void SendLogs();
        
        public virtual extern event _IHpUpdateEvents_OnHpUpdateStatusEventHandler OnHpUpdateStatus;
        
        public virtual extern event _IHpUpdateEvents_OnQueryLogsCompleteEventHandler OnQueryLogsComplete;
    }
    
    [GuidAttribute("14160CD3-EC2D-4E01-9D3F-9F8F091B646D")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImportAttribute()]
    public class HpuPackagesClass : IHpuPackages, HpuPackages {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        public virtual extern void RemoveAt([In()] uint Index);
        
        /// <summary>
        /// Maps a package id to the index RemoveAt expects, so removing package 42 is
        /// RemoveAt(GetPackageIndexFromId(42)); both values are uint, so a negative index cannot be
        /// passed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(4)]
        public virtual extern uint GetPackageIndexFromId([In()] uint PackageId);
    }
    
    [GuidAttribute("41C5E7D4-C45A-4FE8-B4AC-DFED6DDF3B19")]
    [TypeLibTypeAttribute((System.Int16)(4288))]
    [ComImportAttribute()]
    public interface IHpUpdate {
        
        [DispIdAttribute(1)]
        void GetPackagesFromServer();
        
        [DispIdAttribute(2)]
        void LoadSession();
        
        [DispIdAttribute(3)]
        void SaveSession();
        
        [DispIdAttribute(4)]
        void ClearSession();
        
        [DispIdAttribute(5)]
        void DownloadAndExecute();
        
        [DispIdAttribute(7)]
        void SetRuleVariable([MarshalAs(UnmanagedType.BStr)] string Name, [MarshalAs(UnmanagedType.Struct)] object Value);
        
        [DispIdAttribute(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRuleVariable([MarshalAs(UnmanagedType.BStr)] string Name);
        
        [DispIdAttribute(9)]
        int PauseDownload();
        
        [DispIdAttribute(10)]
        int ResumeDownload();
        
        [DispIdAttribute(11)]
        int AbortDownload();
        
        [DispIdAttribute(12)]
        void QueryLogs();
        
        [DispIdAttribute(13)]
        void SendLogs();
    }
    
    [GuidAttribute("545CB18A-FFA8-47D9-AAA0-D86C0127000B")]
    [TypeLibTypeAttribute((System.Int16)(4288))]
    [ComImportAttribute()]
    public interface IHpuPackages {
        
        [DispIdAttribute(3)]
        void RemoveAt([In()] uint Index);
        
        [DispIdAttribute(4)]
        uint GetPackageIndexFromId([In()] uint PackageId);
    }
    
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public sealed class _IHpUpdateEvents_SinkHelper
            : _IHpUpdateEvents {
        
        public int m_dwCookie;
        
        public _IHpUpdateEvents_OnHpUpdateStatusEventHandler m_OnHpUpdateStatusDelegate;
        
        public _IHpUpdateEvents_OnQueryLogsCompleteEventHandler m_OnQueryLogsCompleteDelegate;
        
        /// <summary>
        /// Being internal, only code in this assembly can create the sink, and it starts with no
        /// delegates, so callbacks that arrive before a delegate is assigned are dropped by the
        /// null checks below.
        /// </summary>
        internal _IHpUpdateEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnHpUpdateStatusDelegate = null;
            this.m_OnQueryLogsCompleteDelegate = null;
        }
        
        /// <summary>
        /// StatusObj arrives as an object converted from a VARIANT and is passed on unchanged, so
        /// the handler has to cast it itself.
        /// </summary>
        public void OnHpUpdateStatus(object StatusObj) {
            if ((this.m_OnHpUpdateStatusDelegate != null)) {
                this.m_OnHpUpdateStatusDelegate(StatusObj);
                return;
            }
        }
        
        /// <summary>
        /// With a null delegate the call simply returns, so an unhandled event raises no error back
        /// to the component.
        /// </summary>
        public void OnQueryLogsComplete(string LocalFileList) {
            if ((this.m_OnQueryLogsCompleteDelegate != null)) {
                this.m_OnQueryLogsCompleteDelegate(LocalFileList);
                return;
            }
        }
    }
    
    [ComImportAttribute()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute((System.Int16)(4096))]
    [GuidAttribute("101A0677-6AEF-49DE-A595-54A59DBA9260")]
    public interface _IHpUpdateEvents {
        
        [TypeLibFuncAttribute((System.Int16)(2))]
        [DispIdAttribute(1)]
        void OnHpUpdateStatus([In()] [MarshalAs(UnmanagedType.Struct)] object StatusObj);
        
        [TypeLibFuncAttribute((System.Int16)(2))]
        [DispIdAttribute(2)]
        void OnQueryLogsComplete([In()] [MarshalAs(UnmanagedType.BStr)] string LocalFileList);
    }
    
    /// <summary>
    /// Both delegates repeat the event method signatures exactly, and ComVisible(false) keeps them
    /// out of what COM sees.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IHpUpdateEvents_OnHpUpdateStatusEventHandler([In()] [MarshalAs(UnmanagedType.Struct)] object StatusObj);
    
    [ComVisible(false)]
    public delegate void _IHpUpdateEvents_OnQueryLogsCompleteEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string LocalFileList);
    
    public enum tagINTERNET_CONNECTION_TYPE {
        
        BROADBAND_CONNECTION = 0,
        
        MODEM_CONNECTION = 1,
    }
    
    /// <summary>
    /// The values rise through detect, OID, package, retrieve, transfer and execution states and
    /// then the log query and log upload states; they jump from 28 to 31, so range checks or array
    /// lookups by value must not assume a contiguous range.
    /// </summary>
    public enum tagHPU_STATE {
        
        HS_NOT_STARTED = 0,
        
        HS_DETECT_IN_PROGRESS = 1,
        
        HS_DETECT_INTERNAL = 2,
        
        HS_DETECT_ERROR = 3,
        
        HS_DETECT_COMPLETED = 4,
        
        HS_OID_IN_PROGRESS = 5,
        
        HS_OID_INTERNAL = 6,
        
        HS_OID_ERROR = 7,
        
        HS_OID_COMPLETED = 8,
        
        HS_PACKAGE_IN_PROGRESS = 9,
        
        HS_PACKAGE_ERROR = 10,
        
        HS_PACKAGE_COMPLETED = 11,
        
        HS_RETRIEVE_SUSPENDED = 12,
        
        HS_RETRIEVE_IN_PROGRESS = 13,
        
        HS_RETRIEVE_ERROR = 14,
        
        HS_RETRIEVE_COMPLETED = 15,
        
        HS_TRANSFER_SUSPENDED = 16,
        
        HS_TRANSFER_IN_PROGRESS = 17,
        
        HS_TRANSFER_ERROR = 18,
        
        HS_TRANSFER_ABORT = 19,
        
        HS_TRANSFER_COMPLETED = 20,
        
        HS_TRANSFER_VERIFIED = 21,
        
        HS_EXECUTION_SUSPENDED = 22,
        
        HS_EXECUTION_IN_PROGRESS = 23,
        
        HS_EXECUTION_ERROR = 24,
        
        HS_EXECUTION_IMMEDIATEREBOOTNEEDED = 25,
        
        HS_EXECUTION_REBOOTNEEDED = 26,
        
        HS_EXECUTION_COMPLETED = 27,
        
        HS_EXECUTION_VERIFIED = 28,
        
        HS_LOG_QUERY_IN_PROGRESS = 31,
        
        HS_LOG_QUERY_ERROR = 32,
        
        HS_LOG_QUERY_COMPLETED = 33,
        
        HS_LOG_UPLOAD_IN_PROGRESS = 34,
        
        HS_LOG_UPLOAD_ERROR = 35,
        
        HS_LOG_UPLOAD_COMPLETED = 36,
    }
    
    /// <summary>
    /// Negative values mark selection and non-negative ones mark download, install and log-upload
    /// progress; HIDDEN (-8) is declared after NOT_SELECTED (-7), and no member uses 4 or -6, so
    /// code must not assume the declaration order is sorted or that the values are contiguous.
    /// </summary>
    public enum tagPACKAGE_STATE {
        
        NOT_SELECTED = -7,
        
        HIDDEN = -8,
        
        SELECTED = -5,
        
        DOWNLOAD_SUCCESS = 0,
        
        DOWNLOAD_FAILED = 1,
        
        DOWNLOAD_CANCELLED = 2,
        
        DOWNLOAD_STARTED = 3,
        
        INSTALL_FAILED = 5,
        
        INSTALL_CANCELLED = 6,
        
        INSTALL_STARTED = 7,
        
        INSTALL_SUCCESS = 8,
        
        INSTALL_REBOOT_NEEDED = 9,
        
        UPLOAD_LOGS_STARTED = 10,
        
        UPLOAD_LOGS_CANCELLED = 11,
        
        UPLOAD_LOGS_COMPLETE = 12,
        
        UPLOAD_LOGS_ERROR = 13,
    }
}
