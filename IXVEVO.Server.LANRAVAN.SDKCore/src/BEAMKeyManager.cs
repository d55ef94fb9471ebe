using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Holds the BIOS authentication anti-replay counters of the site, read from the site control
    /// file when the manager is first asked for, and saves them back.
    /// </summary>
    public class BEAMKeyManager
    {
        private const string sARCounterKey = "BEAMARCounter";
        private static BEAMKeyManager instance;
        private static ILogger log;
        private MIKSCCM m_MIKSCCM;
        public uint nextCounter;
        public uint lastCounter;

        private BEAMKeyManager(MIKSCCM lanravanSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = lanravanSCCM;
            try
            {
                m_MIKSCCM.RetriveARCounter(sARCounterKey, ref nextCounter, ref lastCounter);
            }
            catch (LANRAVANInSufficientPrivilegesException)
            {
                log.Info("No anti-replay counters stored yet");
            }
        }

        public static BEAMKeyManager Instance(MIKSCCM lanravanSCCM)
        {
            if (instance == null)
            {
                instance = new BEAMKeyManager(lanravanSCCM);
            }
            return instance;
        }

        public static void Reset()
        {
            instance = null;
        }

        public void SaveCounters()
        {
            log.Info("Saving the anti-replay counters");
            m_MIKSCCM.StoreARCounter(sARCounterKey, nextCounter.ToString(), lastCounter.ToString());
        }
    }
}
