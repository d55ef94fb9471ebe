/*
 * Holds fixed node name texts as compile-time string constants for use elsewhere.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.SureStart
{
   internal static class NodeName
   {
      /// <summary>
      /// Const values are copied into calling code at build time, so callers need recompiling after
      /// edits.
      /// </summary>
      public const string StartPage = "IXVEVO Sure Start";
      public const string BiosSecurity = "BIOS Security Settings";
      public const string EventsAndRecovery = "Events and Recovery Settings";
      public const string AuditLog = "Audit log";
   }
}
