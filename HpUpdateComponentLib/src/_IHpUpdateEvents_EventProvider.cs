/*
 * Bridges managed delegates to a COM component's outgoing event interface for two events: status
 * updates and log-query completion. Each subscription creates its own sink helper, advises it on
 * the shared connection point, and keeps it with its cookie in one list. Removal finds the helper
 * by delegate equality and unadvises it. The connection point is resolved lazily on the first add;
 * when the list empties it is released and both fields are nulled, so the next add runs Init
 * again. All add and remove calls are serialized on the instance lock.
 */
using HpUpdateComponentLib;

namespace HpUpdateComponentLib {

    using System;
    using System.Runtime.InteropServices.ComTypes;
    using IConnectionPoint = System.Runtime.InteropServices.ComTypes.IConnectionPoint;
    using IConnectionPointContainer = System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
    using Guid = System.Guid;
    using System.Collections;
    using System.Runtime.InteropServices;

    internal sealed partial class _IHpUpdateEvents_EventProvider : _IHpUpdateEvents_Event, IDisposable {

        /// <summary>
        /// Set by the constructor and kept for the object's lifetime, so Init can look up the
        /// connection point again after a full release.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds sink helpers for both event kinds in one list, and is null whenever no connection
        /// point is held.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Called only under the lock while the connection point is null; it resolves the
        /// connection point by a fixed interface identifier and starts a fresh, empty helper list.
        /// </summary>
        private void Init() {
            IConnectionPoint tmp_ConnectionPoint = null;
            Guid tmp_uuid = new Guid(new byte[] { 0x77, 0x6, 0x1a, 0x10, 0xef, 0x6a, 0xde, 0x49, 0xa5, 0x95, 0x54, 0xa5, 0x9d, 0xba, 0x92, 0x60 });
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp_uuid, out tmp_ConnectionPoint);
            m_ConnectionPoint = (IConnectionPoint) tmp_ConnectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }
        public void add_OnHpUpdateStatus(_IHpUpdateEvents_OnHpUpdateStatusEventHandler handler) {
            lock (this) {
                if (m_ConnectionPoint == null) Init();
                _IHpUpdateEvents_SinkHelper tmp_EventSinkHelper = new _IHpUpdateEvents_SinkHelper();
                int tmp_Cookie = 0;
                // If Advise throws, the helper is never added, so the list only holds helpers that
                // have a valid cookie.
                m_ConnectionPoint.Advise((object) tmp_EventSinkHelper, out tmp_Cookie);
                tmp_EventSinkHelper.m_dwCookie = tmp_Cookie;
                tmp_EventSinkHelper.m_OnHpUpdateStatusDelegate = handler;
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
        }
        public void remove_OnHpUpdateStatus(_IHpUpdateEvents_OnHpUpdateStatusEventHandler handler) {
            lock (this) {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Size = m_aEventSinkHelpers.Count;
                    for (int tmp_Index = 0; tmp_Index < tmp_Size; tmp_Index++) {
                        _IHpUpdateEvents_SinkHelper tmp_EventSinkHelper = (_IHpUpdateEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        // Only the first helper whose delegate equals the handler is removed, so a
                        // handler added twice needs two removals.
                        if (tmp_EventSinkHelper.m_OnHpUpdateStatusDelegate != null && tmp_EventSinkHelper.m_OnHpUpdateStatusDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            // tmp_Size was counted before RemoveAt, so a value of 1 means the list
                            // is now empty, whichever event its entries served.
                            if (tmp_Size == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }
        public void add_OnQueryLogsComplete(_IHpUpdateEvents_OnQueryLogsCompleteEventHandler handler) {
            lock (this) {
                if (m_ConnectionPoint == null) Init();
                _IHpUpdateEvents_SinkHelper tmp_EventSinkHelper = new _IHpUpdateEvents_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise((object) tmp_EventSinkHelper, out tmp_Cookie);
                tmp_EventSinkHelper.m_dwCookie = tmp_Cookie;
                tmp_EventSinkHelper.m_OnQueryLogsCompleteDelegate = handler;
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
        }
        public void remove_OnQueryLogsComplete(_IHpUpdateEvents_OnQueryLogsCompleteEventHandler handler) {
            lock (this) {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Size = m_aEventSinkHelpers.Count;
                    for (int tmp_Index = 0; tmp_Index < tmp_Size; tmp_Index++) {
                        _IHpUpdateEvents_SinkHelper tmp_EventSinkHelper = (_IHpUpdateEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        // Helpers created for the status event leave this delegate null, so the
                        // null check skips them here.
                        if (tmp_EventSinkHelper.m_OnQueryLogsCompleteDelegate != null && tmp_EventSinkHelper.m_OnQueryLogsCompleteDelegate.Equals(handler)) {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            if (tmp_Size == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }
        public _IHpUpdateEvents_EventProvider(object container) {
            m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }
        /// <summary>
        /// Does the finalizer's release, then suppresses the finalizer so the garbage collector does not
        /// run it a second time.
        /// </summary>
        public void Dispose() {
            Release();
            GC.SuppressFinalize(this);
        }
    }
}
