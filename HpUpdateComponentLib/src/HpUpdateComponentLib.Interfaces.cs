/*
 * The interop types that the update component's classes name and tlbimp makes beside them: the coclass interfaces
 * HpUpdate and HpuPackages (what a client creates with new), and _IHpUpdateEvents_Event, the managed events of the
 * component's outgoing interface, which the runtime bridges through _IHpUpdateEvents_EventProvider.
 */
namespace HpUpdateComponentLib {
    using System.Runtime.InteropServices;

    [GuidAttribute("41C5E7D4-C45A-4FE8-B4AC-DFED6DDF3B19")]
    [CoClassAttribute(typeof(HpUpdateClass))]
    [ComImportAttribute()]
    public interface HpUpdate : IHpUpdate, _IHpUpdateEvents_Event {
    }

    [GuidAttribute("545CB18A-FFA8-47D9-AAA0-D86C0127000B")]
    [CoClassAttribute(typeof(HpuPackagesClass))]
    [ComImportAttribute()]
    public interface HpuPackages : IHpuPackages {
    }

    [ComEventInterfaceAttribute(typeof(_IHpUpdateEvents), typeof(_IHpUpdateEvents_EventProvider))]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IHpUpdateEvents_Event {

        event _IHpUpdateEvents_OnHpUpdateStatusEventHandler OnHpUpdateStatus;

        event _IHpUpdateEvents_OnQueryLogsCompleteEventHandler OnQueryLogsComplete;
    }

    internal sealed partial class _IHpUpdateEvents_EventProvider {

        event _IHpUpdateEvents_OnHpUpdateStatusEventHandler _IHpUpdateEvents_Event.OnHpUpdateStatus {
            add { add_OnHpUpdateStatus(value); }
            remove { remove_OnHpUpdateStatus(value); }
        }

        event _IHpUpdateEvents_OnQueryLogsCompleteEventHandler _IHpUpdateEvents_Event.OnQueryLogsComplete {
            add { add_OnQueryLogsComplete(value); }
            remove { remove_OnQueryLogsComplete(value); }
        }

        /// <summary>
        /// Unadvises every sink still advised and releases the connection point.
        /// </summary>
        private void Release() {
            lock (this) {
                if (m_ConnectionPoint != null) {
                    foreach (_IHpUpdateEvents_SinkHelper tmp_EventSinkHelper in m_aEventSinkHelpers) {
                        m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
        }

        ~_IHpUpdateEvents_EventProvider() {
            Release();
        }
    }
}
