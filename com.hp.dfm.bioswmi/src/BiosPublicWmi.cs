// com.hp.dfm.bioswmi.BiosPublicWmi: the public WMI interface that BiosConfigurationWmi holds; no caller uses a member of it.
namespace com.hp.dfm.bioswmi
{
    public class BiosPublicWmi
    {
    }
}
