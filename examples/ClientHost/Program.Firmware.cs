// ClientHost commands for the client firmware SDK (hotkeys, privacy panel, platform, power, battery, BIOS events) and its COM server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixvevo.Bridge.Client.SDKs.CaslSDK;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Commands;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Events;
using Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper;
using IXVEVO.HotKeySupportUWP.CalraRio;

namespace ClientHost
{
    public static partial class Program
    {
        private const string FirmwareUsage =
            "  hotkey-get | hotkey-last                the single scan code; the last hotkey pressed\n" +
            "  hotkey-set <scan code>                  write the single scan code (decimal)\n" +
            "  privacy-get                             the privacy panel's support and state\n" +
            "  privacy-set <state> [adjustment]        write its state (On, Off, None) and adjustment (Increase, Decrease)\n" +
            "  platform | usbc | adapter               manufacturer, model, USB Type-C support; the USB Type-C ports; the smart adapter\n" +
            "  warranty-get | warranty-set <date>      the BIOS warranty date; write it\n" +
            "  charge-get [override]                   the battery charge control word (or its override)\n" +
            "  charge-set <word> [override]            write it: battery index | charge state << 8 (decimal)\n" +
            "  battery-test <index>                    the battery health test's verdicts (takes over 10 s)\n" +
            "  event-register <battery|privacy>        listen for the BIOS event; event-wait shows the next one (5 s)\n" +
            "  event-unregister <battery|privacy>      stop listening\n" +
            "  casl <method> [args]                    call the COM server's ICaslSdkHandler method (ref arguments are shown after the result)\n" +
            "  redirect <config> <assembly name>       the COM server's AssemblyBindingRedirector over the config, then load the assembly\n";

        private static readonly BatteryEvent batteryEvent = new BatteryEvent();
        private static readonly PrivacyPanelEvent privacyPanelEvent = new PrivacyPanelEvent();
        private static readonly BlockingCollection<string> firmwareEvents = new BlockingCollection<string>();
        private static readonly EventHandler<CaslEventArgs<int>> batteryHandler = (sender, e) => firmwareEvents.Add("BatteryEvent: " + e.Data);
        private static readonly EventHandler<CaslEventArgs<string>> privacyPanelHandler = (sender, e) => firmwareEvents.Add("PrivacyPanelEvent: " + e.Data);

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunFirmware(List<string> words)
        {
            bool ok, supported = false;
            ulong word = 0;
            string text = null;
            bool overrides = words.Count > 2 && words[2].ToLower() == "override";
            switch (words[0].ToLower())
            {
                case "redirect":
                    new AssemblyBindingRedirector(words[1]);
                    try
                    {
                        Assembly loaded = Assembly.Load(words[2]);
                        return "Load: " + loaded.FullName + " from " + loaded.Location;
                    }
                    catch (FileNotFoundException ex)
                    {
                        return "Load: refused (" + ex.Message + ")";
                    }
                case "hotkey-get":
                    ok = new HotKeys().GetSingleScanCode(ref word);
                    return "GetSingleScanCode: " + ok + ", " + word;
                case "hotkey-last":
                    ok = new HotKeys().GetLastHotKey(ref word);
                    return "GetLastHotKey: " + ok + ", " + word;
                case "hotkey-set":
                    return "SetSingleScanCode: " + new HotKeys().SetSingleScanCode(ulong.Parse(words[1]));
                case "privacy-get":
                    PrivacyPanel panel = new PrivacyPanel();
                    ok = panel.GetSupported(ref supported);
                    string support = "GetSupported: " + ok + ", " + supported;
                    ok = panel.GetState(ref text);
                    return support + "\nGetState: " + ok + ", " + text;
                case "privacy-set":
                    return "SetState: " + new PrivacyPanel().SetState("<SetPrivacyPanelStateInput xmlns=\"schemas-hp-com.casl\"><Input><Data><State>"
                        + words[1] + "</State>" + (words.Count > 2 ? "<Adjustment>" + words[2] + "</Adjustment>" : "") + "</Data></Input></SetPrivacyPanelStateInput>");
                case "platform":
                    Platform platform = new Platform();
                    string model = null;
                    ok = platform.GetManufacturer(ref text);
                    string manufacturer = "GetManufacturer: " + ok + ", " + text;
                    ok = platform.GetModelName(ref model);
                    string modelName = "GetModelName: " + ok + ", " + model;
                    ok = platform.GetUsbcSupported(ref supported);
                    return manufacturer + "\n" + modelName + "\nGetUsbcSupported: " + ok + ", " + supported;
                case "usbc":
                    USBTypeCInfo usbTypeCInfo = new USBTypeCInfo();
                    ok = new Platform().GetUSBCConfiguration(ref usbTypeCInfo);
                    return "GetUSBCConfiguration: " + ok + ", " + string.Join(", ", typeof(USBTypeCInfo).GetProperties().Select(p => p.Name + " " + p.GetValue(usbTypeCInfo)));
                case "adapter":
                    ok = new SmartAdapter().GetStatus(ref word);
                    return "GetStatus: " + ok + ", " + word;
                case "warranty-get":
                    using (Diagnostics diagnostics = new Diagnostics())
                    {
                        ok = diagnostics.GetWarranty(ref text);
                        return "GetWarranty: " + ok + ", " + text;
                    }
                case "warranty-set":
                    using (Diagnostics diagnostics = new Diagnostics())
                    {
                        return "SetWarranty: " + diagnostics.SetWarranty(words[1]);
                    }
                case "charge-get":
                    using (Diagnostics diagnostics = new Diagnostics())
                    {
                        ok = words.Count > 1 && words[1].ToLower() == "override"
                            ? diagnostics.GetBatteryChargeControlOverride(ref word) : diagnostics.GetBatteryChargeControl(ref word);
                        return "GetBatteryChargeControl: " + ok + ", " + word;
                    }
                case "charge-set":
                    using (Diagnostics diagnostics = new Diagnostics())
                    {
                        return "SetBatteryChargeControl: " + (overrides ? diagnostics.SetBatteryChargeControlOverride(ulong.Parse(words[1]))
                            : diagnostics.SetBatteryChargeControl(ulong.Parse(words[1])));
                    }
                case "battery-test":
                    HPBatteryResults results = new HPBatteryResults();
                    HPBatteryProperties properties = new HPBatteryProperties();
                    HPBatteryVariables variables = new HPBatteryVariables();
                    using (Diagnostics diagnostics = new Diagnostics())
                    {
                        ok = diagnostics.GetBatteryTest(byte.Parse(words[1]), ref results, ref properties, ref variables);
                    }
                    return "GetBatteryTest: " + ok + ", overall " + results.uiOverallTestResult + ", logic " + results.uiLogicTestResult
                        + ", charge " + results.uiChargeTestResult + ", charge capacity " + variables.ChargeCapacity + "%, cycles "
                        + properties.CycleCount + ", serial number " + properties.SerialNumber;
                case "event-register":
                    while (firmwareEvents.TryTake(out text))
                    {
                    }
                    ok = words[1].ToLower() == "battery" ? batteryEvent.Register(batteryHandler) : privacyPanelEvent.Register(privacyPanelHandler);
                    // Register starts listening in the background and does not wait for it.
                    Thread.Sleep(500);
                    return "Register: " + ok;
                case "event-wait":
                    return firmwareEvents.TryTake(out text, 5000) ? text : "no event";
                case "event-unregister":
                    return "UnRegister: " + (words[1].ToLower() == "battery" ? batteryEvent.UnRegister(batteryHandler) : privacyPanelEvent.UnRegister(privacyPanelHandler));
                case "casl":
                    // A COM client holds the interface only and calls its methods.
                    ICaslSdkHandler handler = new CaslSdkHandler();
                    MethodInfo method = typeof(ICaslSdkHandler).GetMethod(words[1]);
                    ParameterInfo[] parameters = method.GetParameters();
                    object[] arguments = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        Type type = parameters[i].ParameterType;
                        arguments[i] = type.IsByRef ? Activator.CreateInstance(type.GetElementType()) : Convert.ChangeType(words[i + 2], type);
                    }
                    object result = method.Invoke(handler, arguments);
                    return words[1] + ": " + result + string.Concat(parameters.Where(p => p.ParameterType.IsByRef).Select(p => ", " + arguments[p.Position]));
                default:
                    return null;
            }
        }
    }
}
